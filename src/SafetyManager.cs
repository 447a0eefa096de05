/*
 * Runs the parent-password flow as a singleton. On Start it opens either a two-field set window,
 * when no parent password exists yet, or a three-field change window. The window's close callback
 * stores the entered strings and checks their lengths, then sends them through
 * requestSetParentPassword. SetParentPassword_CompleteDelegate turns the server status into a
 * success dialog, a reopen of the window, a network retry, or destruction of this object.
 * m_inputType records which window was used, so a retry resends along the same path.
 */
using UnityEngine;

public class SafetyManager : EL_Singleton<SafetyManager>
{
	enum InputType
	{
		INPUT_TWO,
		INPUT_THREE,
	}
	
	enum SafetyStatus
	{
		NONE,
		SET_INFO,
		INFO_CONFIRM,
		SET_DIALOG,
		DIALOG_CONFIRM,
	}
	
	/// <summary>
	/// Holds a SafetyStatus value cast to int.
	/// </summary>
	int SafetyState;
	private InputType m_inputType;
	/// <summary>
	/// The last entered strings are kept so that a network retry or a reopened window can reuse
	/// them.
	/// </summary>
	private string m_pass = string.Empty;
	private string m_newPass = string.Empty;
	private string m_confirmPass = string.Empty;
	/// <summary>
	/// The server status that means a password mismatch. It gets its own dialog, while other
	/// negative codes get the network error dialog.
	/// </summary>
	private const int PASSWORD_ERROR = -1;
	
	protected override void Initialize()
	{
	}

	/// <summary>
	/// Refreshes the config buttons before destroying the manager. SafetyPassChange's back button
	/// calls this.
	/// </summary>
	public void Close()
	{
		EL_Singleton<ConfigManager>.GetInstance().ButtonItemChange();
		Destroy (gameObject);
	}

	void Start()
	{
		Open ();
	}
	
	void  Open()
	{
		Debug.Log("UserParentStatus:"+EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus);
		// Without an existing parent password the user sets one; otherwise the user changes it.
		if (!EL_Singleton<PlayersStatus>.GetInstance().HasParentPass) {
			Debug.Log("PASS SET FORM");
			m_inputType = InputType.INPUT_TWO;
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Advanced/SafetyWindow"));
			// The window is attached to this manager's parent, not to the manager, and placed at
			// local z -30.
			obj.transform.parent = this.gameObject.transform.parent.gameObject.transform;
			obj.transform.localPosition = new Vector3(0, 0, -30);
			// The stored entries are passed in. When Open runs again after a mismatch, they are
			// the previous input rather than empty strings.
			obj.GetComponent<Safety> ().Open(m_pass, m_confirmPass, new Safety.OnCloseCompleteDelegate(OnSafetyInputNameCloseComplete));
			SafetyState = (int)SafetyStatus.DIALOG_CONFIRM;
		} else {
			Debug.Log("PASS CHANGE FORM");
			m_inputType = InputType.INPUT_THREE;
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Advanced/SafetyPassChangeWindow"));
			obj.transform.parent = this.gameObject.transform.parent.gameObject.transform;
			obj.transform.localPosition = new Vector3(0, 0, -30);
			obj.GetComponent<SafetyPassChange>().Open(m_pass, m_confirmPass, m_newPass, new SafetyPassChange.OnCloseCompleteDelegate(OnSafetyChangePassCloseComplete));
			SafetyState = (int)SafetyStatus.DIALOG_CONFIRM;
		}
	}
	
	void  Update()
	{
		SafetyStateCheck();
	}
	
	public void  setStateDialog()
	{
		SafetyState = (int)SafetyStatus.SET_DIALOG;
	}
	
	void  SafetyStateCheck()
	{
		if (SafetyState == (int)SafetyStatus.DIALOG_CONFIRM) {
		}
	}

	/// PARENT_PASS CHANGE
	void OnSafetyChangePassCloseComplete(string _password, string _password2, string _new_password)
	{
		// The strings are stored before validation so that the retry branch in
		// SetParentPassword_CompleteDelegate can resend them.
		m_pass		  = _password;
		m_newPass     = _new_password;
		m_confirmPass = _password2;
		ChangeParentPassword(_password,_password2,_new_password);
	}
	
	void ChangeParentPassword(string pass_text,string pass_text_2, string _new_password)
	{
		Debug.Log("SetParentPassword");
		// The change path requires the current and new passwords to be exactly 4 characters. The
		// confirmation string is not checked here. For example, "1234", "", "5678" is sent.
		if (pass_text != string.Empty && pass_text.Length == 4 && _new_password.Length == 4) {
			NetworkRequestManager.GetInstance ().requestSetParentPassword (pass_text, pass_text_2, _new_password, 1, SetParentPassword_CompleteDelegate);
		} else {
			string title   = GameString.GetString( "SAFETY_TITLE" );
			string message = GameString.GetString( "SAFETY_ERROR_PASSWORD" );
			// The dialog prefab is created first and then configured through the DialogManager
			// singleton. Closing it ends the flow through
			// onConfirmCompleteDelegate_PassLengthError.
			GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1,title, message );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (result) => {
				onConfirmCompleteDelegate_PassLengthError( result );
			} );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		}
	}

	// PARANT_PASS_SET
	void OnSafetyInputNameCloseComplete(string _password, string _password2)
	{
		m_pass = _password;
		m_confirmPass = _password2;
		SetParentPassword(_password,_password2);
	}

	void SetParentPassword(string pass_text,string pass_text_2)
	{
		Debug.Log("SetParentPassword");
		// The set path requires both entries to match and to be exactly 4 characters. For example,
		// "1234"/"1243" or "123"/"123" shows the error dialog.
		if (pass_text != string.Empty && pass_text == pass_text_2 && pass_text.Length == 4) {
			// The new-password argument is null because the set window has only two fields.
			NetworkRequestManager.GetInstance ().requestSetParentPassword (pass_text, pass_text_2, null, 1, SetParentPassword_CompleteDelegate);
		} else {
			string title   = GameString.GetString( "SAFETY_TITLE" );
			string message = GameString.GetString( "SAFETY_ERROR_PASSWORD" );
			GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1,title, message );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (result) => {
				onConfirmCompleteDelegate_PassLengthError( result );
			} );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		}
	}
	/// <summary>
	/// Closing a length or format error dialog destroys this manager, so the flow ends without any
	/// request.
	/// </summary>
	void onConfirmCompleteDelegate_PassLengthError(int result) {
		Debug.Log("not send");
		SafetyState = (int)SafetyStatus.NONE;
		Destroy (gameObject);
	}

	void SetParentPassword_CompleteDelegate( int status, UserStatusData userStatusData  )
	{
		// OK
		if( status == 1 )
		{
			// Status 1 is success. The manager shows SAFETY_ON, marks UserParentStatus true and
			// refreshes the config buttons. This object is not destroyed here.
			string title = GameString.GetString( "SAFETY_TITLE" );
			string message = GameString.GetString( "SAFETY_ON" );
			GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1,title, message );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (result) =>
            {
                this.onConfirmCompleteDelegate_OK(result);
            }
            );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus = true;
			EL_Singleton<ConfigManager>.GetInstance().ButtonItemChange();
		}
		else if( status < 0 )
		{
			// NG
			GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			// On a mismatch, closing the dialog calls Open again, which shows the window once more
			// with the stored strings.
			if( status == PASSWORD_ERROR )
			{
				string title = GameString.GetString( "SAFETY_TITLE" );
				string message = GameString.GetString( "SAFETY_ERROR_PASSWORD_COMPARE" );
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1,title, message );
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (result) =>
                {
                    this.Open();
                }
                );
			}
			else
			{
				// For other negative codes, result 1 retries with the stored strings through the
				// path m_inputType selects. Any other result resets the state and destroys this
				// object.
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( 2, status, (result) => 
				{
					// Retry
					if( result == 1 )
					{
						if(m_inputType == InputType.INPUT_THREE)
						{
							ChangeParentPassword (m_pass,m_confirmPass,m_newPass);
						}else{
							SetParentPassword (m_pass,m_confirmPass);
						}
					}
					// Quit
					else
					{
						SafetyState = (int)SafetyStatus.NONE;
						Destroy (gameObject);
					}
				}
				);
			}
		}
		else
		{
			// Non-negative statuses other than 1 apply any returned user data and then end the
			// flow.
			if (userStatusData != null) {
				EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData (userStatusData, true);
			} 
			SafetyState = (int)SafetyStatus.NONE;
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Closing the success dialog only resets the state.
	/// </summary>
	void onConfirmCompleteDelegate_OK(int result) {
		SafetyState = (int)SafetyStatus.NONE;
	}
}
