/*
 * Collects a birth year and month through two on-screen number pads and passes them to the
 * caller's callback. Open stores the callback. The year and month buttons each spawn a keyboard,
 * whose returned text is copied into a text field and its label. OK parses both fields, rejects
 * unparseable, invalid or future dates with an error dialog, and otherwise calls Close(1), while
 * back calls Close(-1). ChangeState turns all four buttons on or off so nothing can be pressed
 * while a keyboard or dialog is up.
 */
using UnityEngine;
using System;

public class Age : MonoBehaviour
{
	public delegate void OnCloseCompleteDelegate( int result, int _year, int _month );
    private OnCloseCompleteDelegate onCloseCompleteDelegate;
    
    [SerializeField] SysFontText text_year;
    [SerializeField] SysFontText text_month;

    [SerializeField] EX2D_Button button_back;
	[SerializeField] EX2D_Button button_year;
	[SerializeField] EX2D_Button button_month;
	[SerializeField] EX2D_Button button_ok;
	
	string text_field_year = string.Empty;
	string text_field_month = string.Empty;
	
	int year;
	int month = 1;
	
	GameObject obj_keyboard;
	
	public enum STATE
	{
		MAIN,
		INPUT,
		DIALOG
	};

	Age.STATE state;
    
    // Use this for initialization
	void Start ()
	{
   	}
    
    // Update is called once per frame
	void Update ()
	{
	    
	}
    
    /// <summary>
    /// The handle may be null, in which case Close only destroys the object.
    /// </summary>
    public void Open( OnCloseCompleteDelegate handle = null )
    {
        onCloseCompleteDelegate = handle;
	}
    
    /// <summary>
    /// Destroy takes effect at the end of the frame, so the callback still runs on a live
    /// component. It receives the last parsed year and month; on back these are 0 and 1 unless an
    /// earlier OK attempt parsed other values.
    /// </summary>
    public void Close( int result )
    {
		Destroy( gameObject );
		
		if( onCloseCompleteDelegate != null )
        {
            onCloseCompleteDelegate( result, year, month );
        }
    }
    
    void OnPressedOK( EX2D_Button button )
    {
		bool isOK = true;
		
		try
		{
			// A failed TryParse sets its out value to 0, so the DateTime step below throws on the
			// zero and the input is rejected either way.
			if( ! int.TryParse( text_field_year, out year ) ) isOK = false;
			if( ! int.TryParse( text_field_month, out month ) ) isOK = false;
		}
		catch( System.Exception e )
		{
			Debug.Log( e );
			isOK = false;
		}
		
		
		try
		{
			// Out-of-range parts throw and are caught here: month "13" parses fine but makes this
			// constructor throw, as does year 0. Comparing the first day of the entered month with
			// now rejects any month after the current one.
			DateTime input = new DateTime( year, month, 1 );
			DateTime now = DateTime.Now;
			if( input > now ) isOK = false;
		}
		catch( System.Exception e )
		{
			Debug.Log( e );
			isOK = false;
		}

		
		if( isOK )
		{
			Close( 1 );
		}
		else
		{
			// The buttons stay disabled until the dialog closes and its callback switches back to
			// MAIN.
			ChangeState( Age.STATE.DIALOG );
			Instantiate( Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1, null, GameString.GetString("TUTORIAL_AGE_ERROR") );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				delegate( int result ){
					ChangeState( Age.STATE.MAIN );
				}
			);
		}
	}
	
	void OnBackButton( EX2D_Button button )
	{
		Close( -1 );
	}
	
	void OnPressedYear( EX2D_Button button )
	{
		ChangeState( Age.STATE.INPUT );
		obj_keyboard = (GameObject)Instantiate( Resources.Load("Prefabs/System/Keyboard") );
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = text_field_year;
		// The year pad is limited to four digits; the month pad below is limited to two.
		info.text_length_max = 4;
		info.type = TouchScreenKeyboardType.NumberPad;
		obj_keyboard.GetComponent<Keyboard>().Open( info,
			delegate( Keyboard.RESULT result, string _text ){
				ChangeState( Age.STATE.MAIN );
				text_field_year = _text;
				text_year.Text = _text;
				Destroy( obj_keyboard );
				obj_keyboard = null;
			}
		);
	}
	
	void OnPressedMonth( EX2D_Button button )
	{
		ChangeState( Age.STATE.INPUT );
		obj_keyboard = (GameObject)Instantiate( Resources.Load("Prefabs/System/Keyboard") );
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = text_field_month;
		info.text_length_max = 2;
		info.type = TouchScreenKeyboardType.NumberPad;
		obj_keyboard.GetComponent<Keyboard>().Open( info,
			delegate( Keyboard.RESULT result, string _text ){
				ChangeState( Age.STATE.MAIN );
				text_field_month = _text;
				text_month.Text = _text;
				Destroy( obj_keyboard );
				obj_keyboard = null;
			}
		);
	}
	
	/// <summary>
	/// MAIN enables all four buttons. INPUT and DIALOG both fall to default and disable them.
	/// </summary>
	void ChangeState( Age.STATE _state )
	{
		state = _state;
		switch( state )
		{
		case Age.STATE.MAIN:
			button_back.ButtonEnable = true;
			button_year.ButtonEnable = true;
			button_month.ButtonEnable = true;
			button_ok.ButtonEnable = true;
			break;
			
		default:
			button_back.ButtonEnable = false;
			button_year.ButtonEnable = false;
			button_month.ButtonEnable = false;
			button_ok.ButtonEnable = false;
			break;
		}
	}
}
