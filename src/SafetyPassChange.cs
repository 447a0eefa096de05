/*
 * A window for changing the parent password, with fields for the current password, a confirmation
 * and the new password. Open seeds the three strings and the callback. Each field button opens a
 * Keyboard prefab limited to 4 secure characters and writes the text back to both the stored
 * string and its label. The OK button needs each field to have at least 4 characters and shows a
 * dialog for the first field that is too short. Otherwise it calls Close, which hands the three
 * strings to the SafetyManager callback. A 1.5-second press flag and the obj_keyboard check stop
 * taps from stacking.
 */
using UnityEngine;
using System.Collections;

public class SafetyPassChange : MonoBehaviour {

	// Types
	public delegate void OnCloseCompleteDelegate(string password,string password2, string New_password);
	
	// STATE
	public enum STATE {
		MAIN,
		DIALOG,
	}
	
	// GameObjects
	GameObject obj_keyboard;
	
	//Callback
	OnCloseCompleteDelegate onCloseCompleteDelegate;
	
	//Button
	[SerializeField] SysFontText 	text_password;
	[SerializeField] SysFontText 	text_password2;
	[SerializeField] SysFontText 	text_New_password;
	public				EX2D_Button	BackButton;
	public				EX2D_Button	SubmitButton;
	/// <summary>
	/// True for 1.5 seconds after any accepted press, set by OnButtonPressTimer. Every button
	/// handler returns early while it is set.
	/// </summary>
	bool									IsButtonPress = false;

		
	/// <summary>
	/// Set to DIALOG while a validation dialog is open, and back to MAIN when that dialog closes.
	/// </summary>
	STATE					state = STATE.MAIN;
	/// <summary>
	/// These strings, not the labels, are what the close callback receives.
	/// </summary>
	string					text_field_password		= string.Empty;
	string					text_field_password2	= string.Empty;
	string					text_field_New_password = string.Empty;
	
	void  Start()
	{
	}
	
	void  Update()
	{
	}
	
	public void  Open (string password, string password2, string New_password,OnCloseCompleteDelegate handle = null)
	{
		text_password.Text = password;
        text_field_password = password;
		text_password2.Text = password2;
        text_field_password2 = password2;
		text_New_password.Text = New_password;
        text_field_New_password      = New_password;
		onCloseCompleteDelegate = handle;
	}
	
	public void  Close()
	{
		EL_Singleton<ConfigManager>.GetInstance().ButtonItemChange();
		// Unity's Destroy takes effect at the end of the frame, so the callback below still runs
		// and can reopen or replace this window.
		Destroy (gameObject);
		// callback
		if( onCloseCompleteDelegate != null )
		{
            onCloseCompleteDelegate(text_field_password, text_field_password2, text_field_New_password);
		}
	}
	
	void  OnPressedOK (EX2D_Button button)
	{
		if (IsButtonPress) {
			return;
		}
		StartCoroutine("OnButtonPressTimer");
		
        // Fields are checked in the order current, new, confirmation, and only the first failure
        // is reported. For example, "1234", "", "12" shows the SAFETY_ERROR_PASSWORD_0003 message
        // for the new password.
        if (text_field_password.Length <= 3)
        {
            state = STATE.DIALOG;
			GameObject.Instantiate (Resources.Load ("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance ().SetDialogInfo (1, null, GameString.GetString ("SAFETY_ERROR_PASSWORD_0001"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate
			( 
				(result) =>
				{
					this.state = STATE.MAIN;
				}
			);
        }
		else if (text_field_New_password.Length <= 3)
        {
            state = STATE.DIALOG;
			GameObject.Instantiate (Resources.Load ("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance ().SetDialogInfo (1, null, GameString.GetString ("SAFETY_ERROR_PASSWORD_0003"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate
			( 
				(result) =>
				{
					this.state = STATE.MAIN;
				}
			);
        }
		else if (text_field_password2.Length <= 3)
        {
            state = STATE.DIALOG;
			GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1, null, GameString.GetString( "SAFETY_ERROR_PASSWORD_0002" ) );
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate
			( 
				(result) =>
				{
					this.state = STATE.MAIN;
				}
			);
        }
        else
        {
            // When all three have at least 4 characters, SafetyManager makes its own checks after
            // Close.
            Close();
        }
	}
	
	void  OnPressedPassword (EX2D_Button button)
	{
		// Only one keyboard may be open at a time. The check comes before the press timer, so a
		// tap while the keyboard is up does not restart the timer.
		if( obj_keyboard != null )
		{
	return;
	}
		if (IsButtonPress) {
			return;
		}
		StartCoroutine("OnButtonPressTimer");

		obj_keyboard = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Keyboard"));
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo info  = new Keyboard.OpenInfo();
		info.default_text       = text_field_password;
		// Input is capped at 4 characters and masked.
		info.text_length_max    = 4;
		info.type               = TouchScreenKeyboardType.ASCIICapable;
		info.secure             = true;
		
		// The result code is not checked: the returned text replaces the field. Clearing
		// obj_keyboard lets another field open a keyboard.
		obj_keyboard.GetComponent<Keyboard>().Open( info, (result, _text) =>{
            text_field_password = _text;
			text_password.Text = _text;
			Destroy(obj_keyboard);
			obj_keyboard = null;
		});
	}
	
	void  OnPressedPassword2 (EX2D_Button button)
	{
		if( obj_keyboard != null )
		{
	return;
	}
		if (IsButtonPress) {
			return;
		}
		StartCoroutine("OnButtonPressTimer");

		obj_keyboard = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Keyboard"));
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo info  = new Keyboard.OpenInfo();
		// Same as OnPressedPassword, but for the confirmation field.
		info.default_text       = text_field_password2;
		info.text_length_max    = 4;
		info.type               = TouchScreenKeyboardType.ASCIICapable;
		info.secure             = true;
		
		obj_keyboard.GetComponent<Keyboard>().Open( info, (result, _text) =>{
            text_field_password2 = _text;
			text_password2.Text = _text;
			Destroy(obj_keyboard);
			obj_keyboard = null;
		});
	}
	
	void  OnPressedPassword3 (EX2D_Button button)
	{
		if( obj_keyboard != null )
		{
	return;
	}
		if (IsButtonPress) {
			return;
		}
		StartCoroutine("OnButtonPressTimer");

		obj_keyboard = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Keyboard"));
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo info  = new Keyboard.OpenInfo();
		// Same as OnPressedPassword, but for the new-password field.
		info.default_text       = text_field_New_password;
		info.text_length_max    = 4;
		info.type               = TouchScreenKeyboardType.ASCIICapable;
		info.secure             = true;
		
		obj_keyboard.GetComponent<Keyboard>().Open( info, (result, _text) =>{
            text_field_New_password = _text;
			text_New_password.Text = _text;
			Destroy(obj_keyboard);
			obj_keyboard = null;
		});
	}
	
	void OnBackButton (EX2D_Button button)
	{
		if (IsButtonPress) {
			return;
		}
		StartCoroutine("OnButtonPressTimer");
		// Disabling submit stops an OK press from going through before the Destroy calls take
		// effect.
		SubmitButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		EL_Singleton<ConfigManager>.GetInstance().ButtonItemChange();
		Destroy (gameObject);
		// The window is torn down without calling its callback, so no password request is sent.
		// SafetyManager then refreshes the buttons again and destroys itself.
		EL_Singleton<SafetyManager>.GetInstance().Close();
	}
	IEnumerator OnButtonPressTimer()
	{
		// Started by name through StartCoroutine("OnButtonPressTimer").
		IsButtonPress = true;
		yield return new WaitForSeconds(1.5f);
		Debug.Log ("OnButtonPressTimer  END");
		IsButtonPress = false;
	}
}
