/*
 * Collects an old mail address and a password, then sends them with the device's unique id to
 * NetworkRequestManager.googleAuthForIos. Each field button opens a keyboard that writes back into
 * the form; the password is kept in m_Password while the screen shows only asterisks.
 * OnPressedSend checks the mail and the password length, OnGoogleAuthForIosComplete stores the
 * returned user data or shows an error, and OnPressedHelp opens a PhoneChangeHelp form on top.
 * ChangeState enables every child button only in MAIN, and Close runs the caller's handler once
 * before destroying the object.
 */
using UnityEngine;

public class PhoneChangeInputGoogle_iOS : MonoBehaviour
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
		HELP,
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
	[SerializeField] private SysFontText		m_TextMail;
	[SerializeField] private SysFontText		m_TextPassword;
	/// <summary>
	/// Instantiated by OnPressedHelp, which expects a PhoneChangeHelp component on it.
	/// </summary>
	[SerializeField] private Object				m_PrefabHelp;


	// ==============================
	// 変数
	// ==============================
	private System.Action<RESULT>				m_OnCompleteHandle;
	/// <summary>
	/// Holds the real password; m_TextPassword is only written with asterisks here.
	/// </summary>
	private string								m_Password = string.Empty;


	// ==============================
	// public
	// ==============================
	public void Open( System.Action<RESULT> onCompleteHandle )
	{
		m_OnCompleteHandle = onCompleteHandle;
		ChangeState( STATE.MAIN );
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
	private void OnPressedMail( EX2D_Button button )
	{
		ChangeState( STATE.INPUT );
		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		// The keyboard sits at the local origin here, unlike in PhoneChangeHelp, which offsets it
		// to z -100.
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo		openInfo = new Keyboard.OpenInfo();
		openInfo.default_text = m_TextMail.Text ?? string.Empty;
		openInfo.text_length_max = 50;
		openInfo.type = TouchScreenKeyboardType.EmailAddress;

		obj_keyboard.GetComponent< Keyboard >().Open( openInfo,
			( Keyboard.RESULT result, string text ) =>
			{
				m_TextMail.Text = text;
				Destroy( obj_keyboard );
				ChangeState( STATE.MAIN );
			} );
	}

	private void OnPressedPassword( EX2D_Button button )
	{
		ChangeState( STATE.INPUT );
		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo		openInfo = new Keyboard.OpenInfo();
		// Re-editing starts from the stored password, not from the masked text.
		openInfo.default_text = m_Password;
		openInfo.text_length_max = 16;
		openInfo.type = TouchScreenKeyboardType.ASCIICapable;
		// Secure entry is used only for the password, limited to 16 characters.
		openInfo.secure = true;

		obj_keyboard.GetComponent< Keyboard >().Open( openInfo,
			( Keyboard.RESULT result, string text ) =>
			{
				m_Password = text;
				// Rebuilds the mask with one "*" per character, e.g. "abc123" (6 characters) shows
				// "******".
				m_TextPassword.Text = string.Empty;
				for( int i = 0; i < text.Length; i++ )
				{
					m_TextPassword.Text += "*";
				}
				Destroy( obj_keyboard );
				ChangeState( STATE.MAIN );
			} );
	}

	private void OnPressedSend( EX2D_Button button )
	{
		// Only an empty mail is rejected; its format is not checked.
		if( m_TextMail.Text.Length <= 0 )
		{
			ChangeState( STATE.DIALOG );
			
			GameObject confirmDialog = Instantiate( Resources.Load( "Prefabs/System/Dialog" ) ) as GameObject;
			
			string text = Utils.MakeAccountEmptyErrorText_us(true);
			
			DialogManager dialogManager = EL_Singleton< DialogManager >.GetInstance();
			
			dialogManager.SetDialogInfo( DialogManager.TYPE_OK, null, text );
			dialogManager.SetAutoDestroy( true );
			dialogManager.SetOnCloseCompleteDelegate ( ( int result ) => { ChangeState( STATE.MAIN ); } );
		}
		else if( m_Password.Length < 6 )
		{
			// Reached for a password under 6 characters: 5 fails here, 6 goes on to the request.
			ChangeState( STATE.DIALOG );
			GameObject confirmDialog = Instantiate( Resources.Load( "Prefabs/System/Dialog" ) ) as GameObject;
			
			DialogManager dialogManager = EL_Singleton< DialogManager >.GetInstance();
			
			dialogManager.SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "ADVANCED_ERROR_PASSWORD" ) );
			dialogManager.SetAutoDestroy( true );
			dialogManager.SetOnCloseCompleteDelegate ( ( int result ) => { ChangeState( STATE.MAIN ); } );
		}
		else
		{
			// REQ keeps the buttons disabled until the completion dialog closes.
			ChangeState( STATE.REQ );
			// 「旧メールアドレス」「パスワード」「端末ユニークID」を引数に渡してアカウント引き継ぎ要求を送る
			NetworkRequestManager.GetInstance().googleAuthForIos( m_TextMail.Text, m_Password, NetworkNative.getUniqueDeviceId(), OnGoogleAuthForIosComplete );
		}
	}
	private void OnGoogleAuthForIosComplete( int result, AdvancedUserData advancedUserData )
	{
		// On failure the state stays REQ until the error dialog closes and restores MAIN.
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
			// User data is stored on PlayersStatus before the success dialog; closing it ends this
			// form with COMPLETE.
			EL_Singleton< PlayersStatus >.GetInstance().SetAdvancedUserInfo( advancedUserData );
			
			GameObject confirmDialog = Instantiate( Resources.Load( "Prefabs/System/Dialog" ) ) as GameObject;
			
			DialogManager dialogManager = EL_Singleton< DialogManager >.GetInstance();
			
			dialogManager.SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "ADVANCED_LOGIN_OK" ) );
			dialogManager.SetAutoDestroy( true );
			dialogManager.SetOnCloseCompleteDelegate ( ( int _result ) => { Close( RESULT.COMPLETE ); } );
		}
	}

	private void OnPressedHelp( EX2D_Button button )
	{
		// HELP is set before the prefab is created, so only this form's existing buttons are
		// disabled.
		ChangeState( STATE.HELP );
		GameObject  obj =  Instantiate( m_PrefabHelp ) as GameObject;
		obj.transform.parent = this.transform;
		// Local z -10 places the help form ahead of this form's controls along negative z.
		obj.transform.localPosition = Vector3.back * 10.0f;
		// Whatever result PhoneChangeHelp returns, this form goes back to MAIN; the help form
		// destroys itself in its own Close.
		obj.GetComponent< PhoneChangeHelp >().Open( ( PhoneChangeHelp.RESULT result ) => { ChangeState( STATE.MAIN ); } );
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
