/*
 * Asks for one password through a secure keyboard and returns it to the handler given to Open once
 * OK is pressed with a non-empty value. Back instead closes with null, then closes the
 * SafetyCheckManager singleton if one exists. Button presses are throttled by a 1.5-second flag
 * set by a coroutine, and only one keyboard can be open at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SafetyCheck : MonoBehaviour
{
	private GameObject obj_keyboard;

	public delegate void OnCloseCompleteDelegate( string password );
	private OnCloseCompleteDelegate onCloseCompleteDelegate;

	[SerializeField]
	private SysFontText text_password;
	
	public EX2D_Button BackButton;
	public EX2D_Button SubmitButton;

	bool IsButtonPress = false;
	
	private string text_field_password	= string.Empty;

	public enum STATE
	{
		MAIN,
		DIALOG,
	}
	private STATE state;

	void Start()
	{
	}

	void Update()
	{
	}
	
	public void Open( string password, OnCloseCompleteDelegate handle = null )
	{
		text_password.Text	= password;
		text_field_password	= password;

		onCloseCompleteDelegate = handle;
	}	
	
	public void Close( string result )
	{
		// Destroy takes effect at the end of the frame, so the handler below still runs; it is
		// then cleared so it fires at most once.
		Destroy( gameObject );

		if( onCloseCompleteDelegate != null )
		{
			onCloseCompleteDelegate( result );
			onCloseCompleteDelegate	= null;
		}
	}
	
	/// <summary>
	/// Turns the back button's press, scale animation and click sound on or off together.
	/// </summary>
	void BackButtonStatus(bool _param)
	{
		BackButton.GetComponent<EX2D_Button>().ButtonEnable	= _param;
		BackButton.GetComponent<EX2D_Button>().ButtonScaleAction	= _param;
		BackButton.GetComponent<EX2D_Button>().UseClickSound	= _param;
	}

	private void OnPressedOK( EX2D_Button button )
	{
		if( IsButtonPress == true ) return;

		StartCoroutine( "OnButtonPressTimer" );

		// Only an empty value is rejected here; any length up to the keyboard's cap of 4 passes.
		if( text_field_password.Length <= 0 )
		{
			state	= STATE.DIALOG;

			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1
										 , null
										 , GameString.GetString( "SAFETY_ERROR_PASSWORD_0001" )
										 );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int result )
				{
					state	= STATE.MAIN;
				} );

			return;
		}

		Close( text_field_password );
	}

	private void OnPressedPassword( EX2D_Button button )
	{
		// Only one keyboard at a time; obj_keyboard is cleared again in the keyboard callback.
		if( obj_keyboard != null )
		{
			return;
		}
		if( IsButtonPress == true ) return;
		StartCoroutine( "OnButtonPressTimer" );

		obj_keyboard	= (GameObject)Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) );

		obj_keyboard.transform.parent		= this.transform;
		obj_keyboard.transform.localPosition	= Vector3.zero;

		Keyboard.OpenInfo info	= new Keyboard.OpenInfo();
		info.default_text	= text_field_password;
		info.text_length_max	= 4;
		info.type		= TouchScreenKeyboardType.ASCIICapable;
		info.secure		= true;

		obj_keyboard.GetComponent<Keyboard>().Open( info,
							    delegate ( Keyboard.RESULT result, string _text )
							    {
								    text_field_password	= _text;
								    text_password.Text	= _text;

								    Destroy( obj_keyboard );
								    obj_keyboard	= null;
							    }
							    );
	}

	private void OnBackButton( EX2D_Button button )
	{
		if( IsButtonPress == true ) return;
		StartCoroutine( "OnButtonPressTimer" );
		Debug.Log( "SafetyCheck Close" );
		SubmitButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		// Null is passed so that the manager's callback treats this as a cancel, since it ignores
		// null or empty values.
		Close( null );

		SafetyCheckManager safety_check_manager = EL_Singleton<SafetyCheckManager>.GetInstance();
		if (safety_check_manager != null)
		{
			safety_check_manager.Close();
		}

	}

	//ボタン連打防止用
	IEnumerator OnButtonPressTimer()
	{

		IsButtonPress = true;
		yield return new WaitForSeconds( 1.5f );
		Debug.Log ("OnButtonPressTimer  END");

		IsButtonPress = false;

	}
}
