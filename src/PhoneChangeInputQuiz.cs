/*
 * Collects a mail address and password for a quiz account, sends them to the server for
 * authentication, and reports BACK or COMPLETE to the handler given to Open. Each button handler
 * opens a child keyboard, a help panel or a dialog and moves the form out of MAIN, which disables
 * every child button; each overlay's close callback then returns the form to MAIN. Send checks
 * both inputs locally, then waits in REQ for the server's reply. On success the player's account
 * data is stored, and the form closes once the success dialog is dismissed.
 */
using UnityEngine;
using System;

public class PhoneChangeInputQuiz : MonoBehaviour
{
	public enum RESULT
	{
		BACK,
		COMPLETE,
	}

	//--------------------------------------------------
	// public variable

	[SerializeField]
	SysFontText		m_TextMail;
	[SerializeField]
	SysFontText		m_TextPassword;
	[SerializeField]
	UnityEngine.Object	m_PrefabHelp;
	
	//--------------------------------------------------
	// private variable
	public enum STATE
	{
		MAIN,
		INPUT,
		REQ,
		DIALOG,
		HELP,
		EXIT,
	}

	/// <summary>
	/// Set by Open and cleared after its first use in Close, so the caller is notified at most
	/// once.
	/// </summary>
	Action<RESULT>		m_OnCompleteHandle	= null;
	/// <summary>
	/// The real password; the label only ever shows asterisks, so this field is what gets sent and
	/// what is offered back to the keyboard.
	/// </summary>
	string			m_Password		= string.Empty;

	//--------------------------------------------------
	// public function

	public void Open( Action<RESULT> onCompleteHandle )
	{
		m_OnCompleteHandle	= onCompleteHandle;

		ChangeState( STATE.MAIN );
	}
	public void Close( RESULT result )
	{
		// Buttons are disabled before the handler runs and before the deferred Destroy, so no
		// further press reaches this form in between.
		ChangeState( STATE.EXIT );

		if( m_OnCompleteHandle != null )
		{
			m_OnCompleteHandle( result );
			m_OnCompleteHandle	= null;
		}

		Destroy( this.gameObject );
	}
	
	//--------------------------------------------------
	// private function
	
	void OnPressedMail( EX2D_Button button )
	{
		// The state changes before the keyboard is parented here, so any EX2D_Button inside the
		// keyboard is not among the buttons disabled.
		ChangeState( STATE.INPUT );

		GameObject obj_keyboard			= Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent		= this.transform;
		obj_keyboard.transform.localPosition	= Vector3.zero;

		Keyboard.OpenInfo info	= new Keyboard.OpenInfo();
		// A null label text is passed to the keyboard as an empty string.
		info.default_text	= m_TextMail.Text == null ? string.Empty : m_TextMail.Text;
		info.text_length_max	= 50;
		info.type		= TouchScreenKeyboardType.EmailAddress;

		obj_keyboard.GetComponent<Keyboard>().Open( info,
								delegate ( Keyboard.RESULT result, string text )
								{
									m_TextMail.Text	= text;
									
									Destroy( obj_keyboard );

									ChangeState( STATE.MAIN );
								}
								);
	}
	void OnPressedPassword( EX2D_Button button )
	{
		ChangeState( STATE.INPUT );

		GameObject obj_keyboard			= Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent		= this.transform;
		obj_keyboard.transform.localPosition	= Vector3.zero;

		Keyboard.OpenInfo info	= new Keyboard.OpenInfo();
		info.default_text	= m_Password;
		info.text_length_max	= 16;
		// Entry is capped at 16 characters and uses secure mode; OnPressedSend later requires at
		// least 6.
		info.type		= TouchScreenKeyboardType.ASCIICapable;
		info.secure		= true;

		obj_keyboard.GetComponent<Keyboard>().Open( info,
								delegate ( Keyboard.RESULT result, string text )
								{
									m_Password		= text;
									m_TextPassword.Text	= string.Empty;
									// One asterisk is appended per character, so a 7-character
									// password shows as *******.
									for( int i = 0; i < text.Length; ++i )
									{
										m_TextPassword.Text	+= "*";
									}
									
									Destroy( obj_keyboard );

									ChangeState( STATE.MAIN );
								}
								);
	}
	
	void OnPressedSend( EX2D_Button button )
	{
		// The checks run in order, so an empty mail address is reported before a short password;
		// either failure returns to MAIN when its dialog closes, without contacting the server.
		if( m_TextMail.Text.Length <= 0 )
		{
			ChangeState( STATE.DIALOG );

			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK
										 , null
										 , GameString.GetString( "ADVANCED_ERROR_MAIL" )
										 );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int result )
									   		      {
													ChangeState( STATE.MAIN );
												      } );

			return;
		}
		else if( m_Password.Length < 6 )
		{
			ChangeState( STATE.DIALOG );

			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK
										 , null
										 , GameString.GetString( "ADVANCED_ERROR_PASSWORD" )
										 );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int result )
									   		      {
													ChangeState( STATE.MAIN );
												      } );

			return;
		}

		// REQ keeps all buttons disabled until OnAuthQuizAccountComplete shows its dialog.
		ChangeState( STATE.REQ );

		NetworkRequestManager.GetInstance().authQuizAccount( m_TextMail.Text, m_Password, OnAuthQuizAccountComplete );
	}
	void OnAuthQuizAccountComplete( int result, AdvancedUserData advancedUserData )
	{
		// Any negative result counts as a failed login; zero and above are treated as success.
		if( result < 0 )
		{
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK
										 , null
										 , GameString.GetString( "ADVANCED_LOGIN_ERROR" )
										 );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int _result )
									   		      {
													ChangeState( STATE.MAIN );
												      } );

			return;
		}

		// The account data is stored before the success dialog appears, so it is already in place
		// when the player dismisses it.
		EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo( advancedUserData );

		Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK
									 , null
									 , GameString.GetString( "ADVANCED_LOGIN_OK" )
									 );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		// The form stays in REQ with its buttons disabled until this dialog closes, and then Close
		// reports COMPLETE.
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int _result )
								   		      {
												Close( RESULT.COMPLETE );
											      } );
	}
	
	void OnPressedHelp( EX2D_Button button )
	{
		ChangeState( STATE.HELP );

		GameObject obj_adjustment_help		= Instantiate( m_PrefabHelp ) as GameObject;
		obj_adjustment_help.transform.parent	= this.transform;
		// Vector3.back * 10 places the help panel at local z = -10 relative to this form.
		obj_adjustment_help.transform.localPosition	= Vector3.back * 10.0f;
		obj_adjustment_help.GetComponent<PhoneChangeHelp>().Open( delegate ( PhoneChangeHelp.RESULT result )
									  {
										  ChangeState( STATE.MAIN );
									  }
									  );
	}
	
	void OnPressedBack( EX2D_Button button )
	{
		Close( RESULT.BACK );
	}
	
	void ChangeState( STATE state )
	{
		// Every EX2D_Button under this object is enabled only in MAIN; any other state disables
		// all of them.
		EX2D_Button[] button_array	= GetComponentsInChildren<EX2D_Button>();
		if( button_array == null )
		{
			return;
		}
		
		foreach( var b in button_array )
		{
			b.ButtonEnable	= state == STATE.MAIN;
		}
	}
}
