/*
 * Collects two passwords through secure on-screen keyboards. On submit it checks that each has
 * more than three characters, then closes and passes both to the handler given to Open. Every
 * button handler is throttled by a 1.5-second coroutine flag, and the password buttons also refuse
 * to open a second keyboard while one exists. Back skips the handler and closes through the
 * SafetyManager singleton instead, while Close notifies ConfigManager before returning the values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Safety : MonoBehaviour
{
	/// <summary>
	/// The keyboard currently open, if any; while it is non-null both password buttons do nothing,
	/// and the keyboard callback clears it.
	/// </summary>
	private GameObject obj_keyboard;

	public delegate void OnCloseCompleteDelegate( string password, string password2 );
	private OnCloseCompleteDelegate onCloseCompleteDelegate;

	[SerializeField]
	private SysFontText text_password;
	[SerializeField]
	private SysFontText text_password2;

	public EX2D_Button BackButton;
	public EX2D_Button SubmitButton;

	/// <summary>
	/// Set true for 1.5 seconds by OnButtonPressTimer; while it is set, every button handler
	/// returns at once.
	/// </summary>
	bool IsButtonPress = false;
	
	/// <summary>
	/// Hold the entered passwords; the labels show the same text, and these values are what Close
	/// hands to the handler.
	/// </summary>
	private string text_field_password	= string.Empty;
	private string text_field_password2	= string.Empty;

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
	
	public void Open( string password, string password2, OnCloseCompleteDelegate handle = null )
	{
		text_password.Text	= password;
		text_field_password	= password;

		text_password2.Text	= password2;
		text_field_password2	= password2;


		onCloseCompleteDelegate = handle;
	}	
	
	public void Close()
	{
		EL_Singleton<ConfigManager>.GetInstance().ButtonItemChange();
		// Unity defers Destroy to the end of the frame, so the handler below still runs with the
		// stored values.
		Destroy( gameObject );

		if( onCloseCompleteDelegate != null )
		{
			onCloseCompleteDelegate( text_field_password, text_field_password2 );
		}
	}

	private void OnPressedOK( EX2D_Button button )
	{
		if( IsButtonPress == true ) return;

		// The timer starts before validation, so even a rejected submit blocks presses for 1.5
		// seconds.
		StartCoroutine( "OnButtonPressTimer" );

		// A length of 3 or less fails, and the keyboard allows at most 4 characters, so only a
		// 4-character entry typed there passes: "123" shows the error, while "1234" goes on.
		if( text_field_password.Length <= 3 )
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
		else if( text_field_password2.Length <= 3 )
		{
			state	= STATE.DIALOG;

			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1
							 , null
										 , GameString.GetString( "SAFETY_ERROR_PASSWORD_0002" )
							 );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int result )
				{
					state	= STATE.MAIN;
				} );

			return;
		}



		Close();
	}

	void OnPressedPassword( EX2D_Button button )
	{
		if( obj_keyboard != null )
		{
			return;
		}
		if( IsButtonPress == true ) return;
		StartCoroutine( "OnButtonPressTimer" );

		obj_keyboard	= (GameObject)Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) );

		obj_keyboard.transform.parent	= this.transform;
		obj_keyboard.transform.localPosition	= Vector3.zero;
		
		Keyboard.OpenInfo info	= new Keyboard.OpenInfo();
		info.default_text	= text_field_password;
		// Four characters at most, matching the length check in OnPressedOK.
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
	
	void OnPressedPassword2( EX2D_Button button )
	{
		if( obj_keyboard != null )
		{
			return;
		}
		if( IsButtonPress == true ) return;
		StartCoroutine( "OnButtonPressTimer" );

		obj_keyboard	= (GameObject)Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) );

		obj_keyboard.transform.parent	= this.transform;
		obj_keyboard.transform.localPosition	= Vector3.zero;
		
		Keyboard.OpenInfo info	= new Keyboard.OpenInfo();
		info.default_text	= text_field_password2;
		info.text_length_max	= 4;
		info.type		= TouchScreenKeyboardType.ASCIICapable;
		info.secure		= true;
		
		obj_keyboard.GetComponent<Keyboard>().Open( info,
							    delegate ( Keyboard.RESULT result, string _text )
							    {
								    text_field_password2	= _text;
								    text_password2.Text	= _text;
								    
								    Destroy( obj_keyboard );
								    obj_keyboard	= null;
							    }
							    );
	}

	void OnBackButton( EX2D_Button button )
	{
		if( IsButtonPress == true ) return;
		StartCoroutine( "OnButtonPressTimer" );
		// The submit button is disabled so that it stays inactive while this object is being
		// removed.
		SubmitButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		EL_Singleton<ConfigManager>.GetInstance().ButtonItemChange();
		Destroy(gameObject);

		// Back leaves without calling the Open handler; the SafetyManager singleton is told to
		// close instead.
		EL_Singleton<SafetyManager>.GetInstance().Close();




	}


	//ボタン連打防止用
	IEnumerator OnButtonPressTimer(){

		IsButtonPress = true;
		// The flag stays set for 1.5 seconds of scaled game time and is then cleared.
		yield return new WaitForSeconds( 1.5f );
		Debug.Log ("OnButtonPressTimer  END");

		IsButtonPress = false;

	}



}
