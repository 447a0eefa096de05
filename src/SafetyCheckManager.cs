/*
 * Runs a parental-password check as a singleton. On its first Update it opens a SafetyCheckWindow
 * and sends the entered password to the server; if the password matches, it requests that the
 * parental flag be cleared. SafetyState is polled every frame, and moving to DIALOG_CONFIRM right
 * after creating the window keeps it to a single window. Most outcomes show a dialog and destroy
 * the manager, but a network error offers a retry with the stored password.
 */
using UnityEngine;
using System;

public class SafetyCheckManager : EL_Singleton<SafetyCheckManager>
{
	/// <summary>
	/// Kept so that a network-error retry can resend the same password.
	/// </summary>
	string m_pass;

	private int SafetyState;

	private enum SafetyStatus
	{
		NONE,
		SET_DIALOG,
		DIALOG_CONFIRM,
	}

	protected override void Initialize()
	{
	}

	void Start()
	{
		Open( );
	}
	
	void Open( )
	{
		SafetyState      	= (int)SafetyStatus.SET_DIALOG;
	}

	void Update()
	{
		SafetyStateCheck();
	}

	void SafetyStateCheck()
	{
		if(SafetyState == (int)SafetyStatus.SET_DIALOG)
		{
			Debug.Log( "SafetyCheckWindow" );

			GameObject passwordwindow = (GameObject)Instantiate( Resources.Load( "Prefabs/Advanced/SafetyCheckWindow" ) );
			// The window is parented to this object's parent, not to this object, and placed at
			// local z = -30.
			passwordwindow.transform.parent = this.gameObject.transform.parent.gameObject.transform;
			passwordwindow.transform.localPosition = new Vector3( 0.0f, 0.0f, -30.0f );
			passwordwindow.GetComponent<SafetyCheck>().Open( string.Empty, OnSafetyInputNameCloseComplete );

			SafetyState      	= (int)SafetyStatus.DIALOG_CONFIRM;


		}
	}

	private void OnSafetyInputNameCloseComplete( string _password )
	{
		Debug.Log( "OnSafetyInputNameCloseComplete" );
		
		// A null or empty value, as sent by the window's Back button, ends here without any
		// request.
		if( string.IsNullOrEmpty( _password )==true ) 
		{
			return;
		}

		m_pass = _password;
		SetParentPassword( _password );

	}

	void SetParentPassword( string pass_text )
	{
		Debug.Log( "SetParentPassword" );
		NetworkRequestManager.GetInstance().requestCheckParentPassword( pass_text, SetParentPassword_CompleteDelegate );
	}
	void SetParentPassword_CompleteDelegate( int status, UserStatusData userStatusData )
	{
		Debug.Log( "SetParentPassword_CompleteDelegate" );
		Debug.Log( "status :" + status );

		// 1 means the password matched and -1 means it did not; -1 is tested before the general
		// negative case, so it never offers a retry. Other negative values count as network
		// errors, and zero or values above 1 cause no action.
		if( status == 1 )
		{
			NetworkRequestManager.GetInstance().requestSetParentalPassFlag( 0, SetOptionSettingsComplete );
		}
		else if( status == -1 )
		{
			String textTitle = GameString.GetString( "SAFETY_TITLE" );
			String textInfo  = GameString.GetString( "SAFETY_ERROR_PASSWORD" );

			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1, textTitle, textInfo );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int result ) { onConfirmCompleteDelegate_OK( result ); } );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);

			SafetyState  = (int)SafetyStatus.NONE;
			Destroy( gameObject );
		}
		else if( status < 0 )
		{
			// A result of 1 from the error dialog resends m_pass; any other result gives up and
			// removes the manager.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( 2, status, delegate ( int result )
												    {
													    if( result == 1 )
													    {
														    SetParentPassword( m_pass );
													    }
													    else
													    {
														    SafetyState		= (int)SafetyStatus.NONE;
														    Destroy( gameObject );
													    }
												    } );
		}

	}

	void SetOptionSettingsComplete( int status )
	{
		Debug.Log( "SetOptionSettingsComplete" );

		if( status == 1 )
		{
			String textTitle = GameString.GetString( "SAFETY_TITLE" );
			String textInfo  = GameString.GetString( "SAFETY_OFF" );

			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1, textTitle, textInfo );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int result ) { onConfirmCompleteDelegate_OK( result ); } );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);

			// Recorded locally only after the server reports success.
			EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus = false;
		}
		else //失敗
		{
			Debug.LogWarning( "ERROR:" + status );
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( 1, status, delegate ( int result ) { onConfirmCompleteDelegate_OK( result ); } );
		}

		// Reached on both success and failure, so the manager is removed either way.
		SafetyState  = (int)SafetyStatus.NONE;
		Destroy( gameObject );

	}

	void onConfirmCompleteDelegate_OK( int result )
	{
		Debug.Log( "onConfirmCompleteDelegate_OK" );
		SafetyState  = (int)SafetyStatus.NONE;
	}

	public void Close()
	{
		Debug.Log( "SafetyCheckManager Close" );
		Destroy( gameObject );
	}
}
