/*
 * Edits three URL strings through an on-screen keyboard and reports the outcome to a caller. Open
 * seeds the strings and labels and stores the completion callback, and each field button opens a
 * keyboard prefab whose result overwrites that string. OK checks that the app and graphic URLs are
 * non-empty and shows an error dialog otherwise; Close calls the callback once and destroys the
 * object. ChangeState enables the child buttons only in MAIN, so they stay locked while a keyboard
 * or dialog is up.
 */
using UnityEngine;
using System;

public class InputServerURL : MonoBehaviour {
	
	[SerializeField]
	SysFontText m_textAppURL;
	[SerializeField]
	SysFontText m_textGraphURL;
	[SerializeField]
	SysFontText m_textURLParam;
	/// <summary>
	/// Character limit handed to the keyboard for every field.
	/// </summary>
	private readonly int TEXT_MAX = 512;

	System.Action<RESULT> m_OnCompleteHandle = null;
	System.Action<string> m_onInputComplete;

	string m_appUrl = string.Empty;
	string m_graphUrl = string.Empty;
	string m_urlParam = string.Empty;

	public enum RESULT
	{
		OK = 0,		// OK
		BACK,		// BACK
	}
	public enum STATE
	{
		MAIN,
		INPUT,
		REQ,
		DIALOG,
		HELP,
		EXIT,
	};

	public string GetAppURL()
	{
		return m_appUrl;
	}
	public string GetGraphURL()
	{
		return m_graphUrl;
	}
	public string GetURLParam()
	{
		return m_urlParam;
	}

	public void Open( string _app, string _graph, string _param, System.Action<RESULT> onCompleteHandle )
	{
		m_appUrl = _app;
		m_graphUrl = _graph;
		m_urlParam = _param;
		m_OnCompleteHandle = onCompleteHandle;
		m_textAppURL.Text = m_appUrl;
		m_textGraphURL.Text = m_graphUrl;
		m_textURLParam.Text = m_urlParam;
		ChangeState( STATE.MAIN );
	}

	public void Close( RESULT result )
	{
		ChangeState( STATE.EXIT );

		if( m_OnCompleteHandle != null )
		{
			// Invoked once and then cleared, so a second Close cannot repeat the report.
			m_OnCompleteHandle( result );
			m_OnCompleteHandle = null;
		}

		// Unity defers Destroy to the end of the frame, so the callback can still read the
		// getters.
		GameObject.Destroy( gameObject );
	}

	private void BootInputText( string defaultText, System.Action<string> onInputComplete )
	{
		// Set before the keyboard is instantiated, so only buttons already under this object are
		// disabled, not the keyboard's own.
		ChangeState( STATE.INPUT );
		
		GameObject obj_keyboard = Instantiate( Resources.Load("Prefabs/System/Keyboard") ) as GameObject;
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		
		info.default_text = defaultText;
		info.text_length_max = TEXT_MAX;
		info.type = TouchScreenKeyboardType.URL;
		
		obj_keyboard.GetComponent<Keyboard>().Open( info,
		                                          (Keyboard.RESULT result, string _text ) =>
		                                          {
		                                              // The text is applied whatever Keyboard.RESULT is
		                                              // reported, and the buttons unlock again afterwards.
		                                              onInputComplete( _text );
		                                              GameObject.Destroy( obj_keyboard );
		                                              ChangeState( STATE.MAIN );
		                                          } );
	}

	private void OnPressedApp( EX2D_Button button )
	{
		// AppServerURL
		BootInputText( m_appUrl, ( string _text ) => {
			m_appUrl = _text;
			m_textAppURL.Text = _text;
		} );
	}

	private void OnPressedGraph( EX2D_Button button )
	{
		// GraphicServerURL
		BootInputText( m_graphUrl, ( string _text ) => {
			m_graphUrl = _text;
			m_textGraphURL.Text = _text;
		} );
	}

	private void OnPressedParam( EX2D_Button button )
	{
		// URLParam
		BootInputText( m_urlParam, ( string _text ) => {
			m_urlParam = _text;
			m_textURLParam.Text = _text;
		} );
	}

	private void OnPressedOK( EX2D_Button button )
	{
		if( string.IsNullOrEmpty( m_appUrl ) )
		{
			ChangeState( STATE.DIALOG );

			// エラー
			GameObject obj_dialog = Instantiate( Resources.Load("Prefabs/System/Dialog") ) as GameObject;
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null,"app server string is null or empty");
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) =>
			{
				// Closing the error dialog returns to MAIN, which unlocks the buttons.
				ChangeState( STATE.MAIN );
			});

		}
		else if( string.IsNullOrEmpty( m_graphUrl ) )
		{
			ChangeState( STATE.DIALOG );
			
			// エラー
			GameObject obj_dialog = Instantiate( Resources.Load("Prefabs/System/Dialog") ) as GameObject;
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null,"graphic server string is null or empty");
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) =>
			{
				ChangeState( STATE.MAIN );
			});
            
		}
		else
		{
			// Reached only when both URLs are non-empty; the parameter string may stay empty.
			Close( RESULT.OK );
		}
	}

	private void OnPressedBack( EX2D_Button button )
	{
		Close( RESULT.BACK );
	}

	private void ChangeState( STATE state )
	{
		EX2D_Button[] buttons = gameObject.GetComponentsInChildren<EX2D_Button>();

		if( buttons != null )
		{
			foreach( EX2D_Button b in buttons )
			{
				b.ButtonEnable = ( state == STATE.MAIN );
			}
		}
	}
}
