/*
 * Shows a form for collecting a nickname, level, mail address and secret question and answer, then
 * either shows an error dialog or passes the fields to the Utils mailer helpers. Open fills two
 * EX2D_Select controls, stores the caller's handler and enters MAIN. Each field button opens a
 * keyboard under INPUT, writes the returned text back and returns to MAIN. ChangeState is the
 * single gate for button input: every child button is enabled only in MAIN, and the two SELECT
 * states re-enable just the matching selector. Close runs the handler once and destroys the form.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhoneChangeHelp : MonoBehaviour 
{
	// ==============================
	// 定数
	// ==============================
	public enum STATE
	{
		/// <summary>
		/// The only state in which ChangeState leaves every child button enabled.
		/// </summary>
		MAIN,
		INPUT,
		DIALOG,
		/// <summary>
		/// This state and SELECT_SECRET_QUESTION also re-enable the buttons inside the matching
		/// selector and move it to z -10.
		/// </summary>
		SELECT_ACCOUNT_KIND,
		SELECT_MAIL_DOMAIN,
		SELECT_SECRET_QUESTION,
		EXIT,
	}
	
	/// <summary>
	/// Close passes this to the Open handler; within this class only BACK is sent, from
	/// OnPressedBack.
	/// </summary>
	public enum RESULT
	{
		BACK,
		COMPLETE,
	}

	// ==============================
	// 変数(SerializeField)
	// ==============================
	[SerializeField] private EX2D_Select					m_AccountKind;
	[SerializeField] private SysFontText					m_TextNickName;
	[SerializeField] private SysFontText					m_TextLevel;
	[SerializeField] private SysFontText					m_TextMail;
	[SerializeField] private EX2D_Select					m_SecretQuestion;
	[SerializeField] private SysFontText					m_TextSecretAnswer;
	/// <summary>
	/// Shown only while the account-kind callback receives a negative index, together with
	/// m_GloupSecretAnswer.
	/// </summary>
	[SerializeField] private GameObject						m_GloupMail;
	[SerializeField] private GameObject						m_GloupSecretAnswer;
	[SerializeField] private SysFontText					m_TextGmailDescription;


	// ==============================
	// 変数
	// ==============================
	private System.Action<RESULT>							m_OnCompleteHandle;


	// ==============================
	// public
	// ==============================
	public void Open( System.Action<RESULT> onCompleteHandle )
	{
		// Kept until Close invokes it.
		m_OnCompleteHandle = onCompleteHandle;
		m_TextGmailDescription.Text = GameString.GetString( "ADVANCED_LOGIN_PASSWORD_FORGET_GOOGLE_DESC" );
		// Hidden at first; the account-kind callback shows it only for a non-negative index.
		m_TextGmailDescription.gameObject.SetActive( false );

		// アカウント種別
		List< string > itemList_accountKind = new List< string >();
		// The account-kind list holds a single entry at index 0.
		itemList_accountKind.Add( GameString.GetString( "ADVANCED_LOGIN_PASSWORD_FORGET_ACCOUNT_KIND_GOOGLE" ) );
		m_AccountKind.Setup(
			GameString.GetString( "ADVANCED_LOGIN_PASSWORD_FORGET_ACCOUNT_KIND_QUIZ" ),
			itemList_accountKind,
			( int index, string text ) =>
			{ 
				// A negative index shows the mail and secret-answer groups and hides the
				// description; index 0 does the reverse; both then return to MAIN.
				m_GloupMail.SetActive( index < 0 );
				m_GloupSecretAnswer.SetActive( index < 0 );
				m_TextGmailDescription.gameObject.SetActive( index >= 0 ); 
				ChangeState( STATE.MAIN );
			},
			( int index, string text ) => { ChangeState( STATE.SELECT_ACCOUNT_KIND ); } );

		// 秘密の質問
		List< string > itemList_secretQuestion = new List< string >();
		// Four questions at indices 0 to 3; OnPressedSend needs SelectedIndex >= 0 when the
		// account-kind index is negative.
		itemList_secretQuestion.Add( GameString.GetString( "ADVANCED_SECRET_Q1" ) );
		itemList_secretQuestion.Add( GameString.GetString( "ADVANCED_SECRET_Q2" ) );
		itemList_secretQuestion.Add( GameString.GetString( "ADVANCED_SECRET_Q3" ) );
		itemList_secretQuestion.Add( GameString.GetString( "ADVANCED_SECRET_Q4" ) );
		m_SecretQuestion.Setup(
			GameString.GetString( "ADVANCED_SECRET_Q" ),
			itemList_secretQuestion,
			( int index, string text ) => { ChangeState( STATE.MAIN ); },
			( int index, string text ) => { ChangeState( STATE.SELECT_SECRET_QUESTION ); } );

		// Enables every button once both selectors are set up.
		ChangeState( STATE.MAIN );
	}

	public void Close( RESULT result )
	{
		// EXIT disables all child buttons before the handler runs and the object is destroyed.
		ChangeState( STATE.EXIT );

		if( m_OnCompleteHandle != null )
		{
			m_OnCompleteHandle( result );
			// Cleared after the call, so the handler runs at most once.
			m_OnCompleteHandle = null;
		}

		Destroy( gameObject );
	}
	
	// ==============================
	// コールバック
	// ==============================
	private void OnPressedNickName( EX2D_Button button )
	{
		// INPUT disables the form's buttons until the keyboard callback restores MAIN.
		ChangeState( STATE.INPUT );
		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		// Vector3.back * 100 puts the keyboard at local z -100, further along negative z than the
		// selectors at -1 or -10.
		obj_keyboard.transform.localPosition = Vector3.back * 100.0f;
		
		Keyboard.OpenInfo		openInfo = new Keyboard.OpenInfo();
		// A null Text becomes an empty default.
		openInfo.default_text = m_TextNickName.Text ?? string.Empty;
		// Nickname: up to 10 characters on an ASCII-capable keyboard.
		openInfo.text_length_max = 10;
		openInfo.type = TouchScreenKeyboardType.ASCIICapable;

		obj_keyboard.GetComponent< Keyboard >().Open( openInfo,
			( Keyboard.RESULT result, string text ) =>
			{
				// Writes the returned text, destroys the keyboard and then re-enables the form.
				m_TextNickName.Text = text;
				Destroy( obj_keyboard );
				ChangeState( STATE.MAIN );
			} );
	}

	private void OnPressedLevel( EX2D_Button button )
	{
		ChangeState( STATE.INPUT );
		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.back * 100.0f;
		
		Keyboard.OpenInfo		openInfo = new Keyboard.OpenInfo();
		openInfo.default_text = m_TextLevel.Text ?? string.Empty;
		// Level: up to 4 characters on a number pad.
		openInfo.text_length_max = 4;
		openInfo.type = TouchScreenKeyboardType.NumberPad;

		obj_keyboard.GetComponent< Keyboard >().Open( openInfo,
			( Keyboard.RESULT result, string text ) =>
			{
				m_TextLevel.Text = text;
				Destroy( obj_keyboard );
				ChangeState( STATE.MAIN );
			} );
	}

	private void OnPressedMail( EX2D_Button button )
	{
		ChangeState( STATE.INPUT );
		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.back * 100.0f;
		
		Keyboard.OpenInfo		openInfo = new Keyboard.OpenInfo();
		openInfo.default_text = m_TextMail.Text ?? string.Empty;
		// Mail: up to 50 characters on an email keyboard.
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

	private void OnPressedSecretAnswer( EX2D_Button button )
	{
		ChangeState( STATE.INPUT );
		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.back * 100.0f;
		
		Keyboard.OpenInfo		openInfo = new Keyboard.OpenInfo();
		openInfo.default_text = m_TextSecretAnswer.Text ?? string.Empty;
		openInfo.text_length_max = 50;
		// Secret answer: up to 50 ASCII-capable characters.
		openInfo.type = TouchScreenKeyboardType.ASCIICapable;

		obj_keyboard.GetComponent< Keyboard >().Open( openInfo,
			( Keyboard.RESULT result, string text ) =>
			{
				m_TextSecretAnswer.Text = text;
				Destroy( obj_keyboard );
				ChangeState( STATE.MAIN );
			} );
	}

	private void OnPressedSend( EX2D_Button button )
	{
		// True for a negative account-kind index, the same case in which Open shows the mail and
		// secret-answer groups.
		bool isGoogle = m_AccountKind.SelectedIndex < 0;
		// In that case all five inputs are required: three texts, a chosen question and an answer.
		bool isFillAll = 
			m_TextNickName.Text.Length > 0 &&
			m_TextLevel.Text.Length > 0 &&
			m_TextMail.Text.Length > 0 &&
			m_SecretQuestion.SelectedIndex >= 0 &&
			m_TextSecretAnswer.Text.Length > 0;
		
		// Example: negative index, nickname "abc", level "12", empty mail gives isFillAll false
		// and the error dialog; with index 0 only nickname and level are checked, so the same
		// input reaches the last branch.
		if( ( isGoogle && !isFillAll ) ||
		    ( !isGoogle && ( m_TextNickName.Text.Length <= 0 || m_TextLevel.Text.Length <= 0 ) ) )
		{
			// DIALOG disables the form's buttons until the dialog's close callback restores MAIN.
			ChangeState( STATE.DIALOG );
			// The Dialog prefab is created first, then the shared DialogManager gets its OK type,
			// message, auto-destroy flag and close callback.
			GameObject confirmDialog = Instantiate( Resources.Load( "Prefabs/System/Dialog" ) ) as GameObject;
			
			DialogManager dialogManager = EL_Singleton< DialogManager >.GetInstance();
			
			dialogManager.SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "ADVANCED_LOGIN_PASSWORD_FORGET_ERROR" ) );
			dialogManager.SetAutoDestroy( true );
			dialogManager.SetOnCloseCompleteDelegate ( ( int result ) => { ChangeState( STATE.MAIN ); } );
		}
		else if( isGoogle )
		{
			// The question text and answer are joined with one space into the fourth argument; no
			// state change or Close follows.
			Utils.OpenMailerLoginPasswordForget(
				m_TextNickName.Text,
				m_TextLevel.Text,
				m_TextMail.Text,
				m_SecretQuestion.SelectedString + " " + m_TextSecretAnswer.Text );
		}
		else
		{
			// Only nickname and level are passed in this branch.
			Utils.OpenMailerLoginPasswordForgetGoogleAccount( m_TextNickName.Text, m_TextLevel.Text );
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
		// This also finds the buttons inside both selectors, so this pass disables them unless the
		// state is MAIN.
		EX2D_Button[] buttons = GetComponentsInChildren< EX2D_Button >();
		if( buttons != null )
		{
			foreach( var button in buttons )
			{
				button.ButtonEnable = ( state == STATE.MAIN );
			}
		}
		
		Vector3 pos;
		
		// Both selectors are reset to z -1 on every call, so leaving a SELECT state drops the
		// raised selector back.
		pos = m_AccountKind.transform.localPosition;
		pos.z = -1.0f;
		m_AccountKind.transform.localPosition = pos;
		pos = m_SecretQuestion.transform.localPosition;
		pos.z = -1.0f;
		m_SecretQuestion.transform.localPosition = pos;
		
		if( state == STATE.SELECT_ACCOUNT_KIND )
		{
			// Runs after the blanket disable, so in this state only the account-kind selector's
			// own buttons are enabled.
			EX2D_Button[] selectButtons = m_AccountKind.GetComponentsInChildren< EX2D_Button >();
			if( selectButtons != null )
			{
				foreach( var button in selectButtons )
				{
					button.ButtonEnable = true;
				}
			}
			
			pos = m_AccountKind.transform.localPosition;
			// z -10 places it ahead of the other selector, which stays at -1, along negative z.
			pos.z = -10.0f;
			m_AccountKind.transform.localPosition = pos;
		}
		
		if( state == STATE.SELECT_SECRET_QUESTION )
		{
			// Same pattern for the secret-question selector.
			EX2D_Button[] selectButtons = m_SecretQuestion.GetComponentsInChildren< EX2D_Button >();
			if( selectButtons != null )
			{
				foreach( var button in selectButtons )
				{
					button.ButtonEnable = true;
				}
			}
			
			pos = m_SecretQuestion.transform.localPosition;
			pos.z = -10.0f;
			m_SecretQuestion.transform.localPosition = pos;
		}
	}
}
