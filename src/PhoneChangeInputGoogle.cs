/*
 * Lets the player pick one of the device's Google accounts and authenticate it with the server.
 * Open fills a selector with account names from NetworkNative.getGoogleAccounts in array order, so
 * the selector's index also indexes m_GoogleAccounts. OnPressedSend checks the choice and sends
 * name, key and device id; OnAuthGoogleAccount reports the outcome in a dialog. ChangeState
 * enables the buttons only in MAIN, and Close calls the caller's handler once before destroying
 * the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhoneChangeInputGoogle : MonoBehaviour
{
	// ==============================
	// 定数
	// ==============================
	public enum STATE
	{
		MAIN,
		INPUT,
		REQ,
		DIALOG,
		EXIT,
	}
	
	public enum RESULT
	{
		BACK,
		COMPLETE,
	}

	// ==============================
	// 変数(SerializeField)
	// ==============================
	[SerializeField]
	public EX2D_Select							m_GoogleAccountSelect;


	// ==============================
	// 変数
	// ==============================
	private System.Action<RESULT>				m_OnCompleteHandle;
	/// <summary>
	/// Kept from Open so OnPressedSend can read the name and key of the selected entry.
	/// </summary>
	private NetworkNative.GoogleAccount[]		m_GoogleAccounts;


	// ==============================
	// public
	// ==============================
	public void Open( System.Action<RESULT> onCompleteHandle )
	{
		m_OnCompleteHandle = onCompleteHandle;
		ChangeState( STATE.MAIN );
		
		// アカウント情報取得
		m_GoogleAccounts = NetworkNative.getGoogleAccounts();
		List< string > items = new List< string >();
		foreach( var googleAccunt in m_GoogleAccounts )
		{
			items.Add( googleAccunt.name );
		}
		
		// Both callbacks are null, unlike the selectors in PhoneChangeHelp.
		m_GoogleAccountSelect.Setup(
			GameString.GetString( "ADVANCED_GOOGLE_ACCOUNT_DEFAULT" ),
			items,
			null,
			null );
	}

	public void Close( RESULT result )
	{
		ChangeState( STATE.EXIT );

		if( m_OnCompleteHandle != null )
		{
			m_OnCompleteHandle( result );
			m_OnCompleteHandle = null;
		}
		
		Destroy( gameObject );
	}
	
	// ==============================
	// コールバック
	// ==============================
	private void OnPressedSend( EX2D_Button button )
	{
		// A negative index is rejected with an error dialog that returns to MAIN on close.
		if( m_GoogleAccountSelect.SelectedIndex < 0 )
		{
			ChangeState( STATE.DIALOG );
			GameObject confirmDialog = Instantiate( Resources.Load( "Prefabs/System/Dialog" ) ) as GameObject;
			
			string text = Utils.MakeAccountEmptyErrorText_us(true);
			DialogManager dialogManager = EL_Singleton< DialogManager >.GetInstance();
			
			dialogManager.SetDialogInfo( DialogManager.TYPE_OK, null, text );
			dialogManager.SetAutoDestroy( true );
			dialogManager.SetOnCloseCompleteDelegate ( ( int result ) => { ChangeState( STATE.MAIN ); } );
		}
		else
		{
			// REQ disables all buttons while the request is out.
			ChangeState( STATE.REQ );
			string uniqueDeviceId = NetworkNative.getUniqueDeviceId();
			NetworkRequestManager.GetInstance().authGoogleAccount(
				m_GoogleAccounts[ m_GoogleAccountSelect.SelectedIndex ].name,
				m_GoogleAccounts[ m_GoogleAccountSelect.SelectedIndex ].key,
				uniqueDeviceId,
				OnAuthGoogleAccount );
		}
	}
	
	private void OnAuthGoogleAccount( int result, AdvancedUserData advancedUserData )
	{
		// No state change here: buttons stay disabled from REQ until the error dialog's close
		// callback restores MAIN.
		if( result < 0 )
		{
			GameObject confirmDialog = Instantiate( Resources.Load( "Prefabs/System/Dialog" ) ) as GameObject;
			
			DialogManager dialogManager = EL_Singleton< DialogManager >.GetInstance();
			
			dialogManager.SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "ADVANCED_LOGIN_ERROR" ) );
			dialogManager.SetAutoDestroy( true );
			dialogManager.SetOnCloseCompleteDelegate ( ( int _result ) => { ChangeState( STATE.MAIN ); } );
		}
		else
		{
			// User data is stored before the success dialog, whose close callback ends the form
			// with COMPLETE.
			EL_Singleton< PlayersStatus >.GetInstance().SetAdvancedUserInfo( advancedUserData );
			
			GameObject confirmDialog = Instantiate( Resources.Load( "Prefabs/System/Dialog" ) ) as GameObject;
			
			DialogManager dialogManager = EL_Singleton< DialogManager >.GetInstance();
			
			dialogManager.SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "ADVANCED_LOGIN_OK" ) );
			dialogManager.SetAutoDestroy( true );
			dialogManager.SetOnCloseCompleteDelegate ( ( int _result ) => { Close( RESULT.COMPLETE ); } );
		}
	}

	private void OnPressedBack( EX2D_Button button )
	{
		Close( RESULT.BACK );
	}
	
	// ==============================
	// private
	// ==============================
	private void ChangeState( STATE state )
	{
		EX2D_Button[] buttons = GetComponentsInChildren< EX2D_Button >();
		if( buttons != null )
		{
			foreach( var button in buttons )
			{
				button.ButtonEnable = ( state == STATE.MAIN );
			}
		}
	}
}
