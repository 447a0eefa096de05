/*
 * Runs the name and invite-code entry panel. Open seeds both values, and pressing a field opens an
 * on-screen keyboard whose result replaces that value. OK either warns about an empty name or
 * closes the panel and reports both values to the caller. Private string fields hold the current
 * values, while the labels only mirror them. ChangeState locks all three buttons while a keyboard
 * or dialog is up and unlocks them on return to MAIN, so only one input can be open at a time.
 */
using UnityEngine;

public class NickName : MonoBehaviour {
	public delegate void OnCloseCompleteDelegate( string name, string invite );

	[SerializeField]
	private GameObject obj_banner = null;
	/// <summary>
	/// Not serialized; holds the keyboard instance only while one is open.
	/// </summary>
	private GameObject obj_keyboard = null;

	private OnCloseCompleteDelegate onCloseCompleteDelegate;

	// -------------------------------------------------- //
	// Inspecter変数
	// -------------------------------------------------- //
	[SerializeField]
	private SysFontText text_name = null;
	[SerializeField]
	private SysFontText text_invite = null;

	[SerializeField]
	private EX2D_Button button_name = null;
	[SerializeField]
	private EX2D_Button button_invite = null;
	[SerializeField]
	private EX2D_Button button_ok = null;
	
	[SerializeField]
	private GameObject m_objName = null;

	// -------------------------------------------------- //
	// MonoBehaviour
	// -------------------------------------------------- //
	void Start () {
		//-----------------------------------
		// 招待コード用テキストを一旦無効にしとく
		//-----------------------------------
		button_invite.transform.parent.gameObject.SetActive(false);
		
		//-----------------------------------
		// 名前をセンタリング
		//-----------------------------------
		Vector3 vPos = m_objName.transform.localPosition;
		// The invite row is hidden by deactivating the invite button's parent, and the name entry
		// is moved to a fixed local y of 110.
		vPos.y = 110;
		m_objName.transform.localPosition = vPos;
	}

	// -------------------------------------------------- //
	// MonoBehaviour
	// -------------------------------------------------- //
	void Update () {
	}

	// -------------------------------------------------- //
	// publicメソッド
	// -------------------------------------------------- //
	public void Open( string name, string invite, OnCloseCompleteDelegate handle = null ) {
		text_name.Text = name;
		// Label and field are set together; Close and OK read the fields, not the labels.
		text_field_name = name;
		text_invite.Text = invite;
		text_field_invite = invite;
		onCloseCompleteDelegate = handle;
	}
	
	// -------------------------------------------------- //
	// publicメソッド
	// -------------------------------------------------- //
	public void Close() {
		// Unity defers Destroy to the end of the frame, so the handler still runs afterwards with
		// the final field values.
		Destroy( gameObject );
		if ( onCloseCompleteDelegate != null ) {
			onCloseCompleteDelegate.Invoke( text_field_name, text_field_invite );
		}
	}

	private string text_field_name = string.Empty;
	private string text_field_invite = string.Empty;

	// ボタンイベント
	private void OnPressedOK( EX2D_Button button ) {
		// An empty name shows an error dialog instead of closing. Buttons stay locked until the
		// dialog closes and MAIN re-enables them.
		if ( text_field_name.Length <= 0 ) {
			ChangeState( STATE.DIALOG );

			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("TUTORIAL_NAME_ERROR"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result)=>{
				ChangeState( STATE.MAIN );
			});
		} else {
			Close();
		}
	}

	private void OnPressedName( EX2D_Button button ) {
		ChangeState( STATE.INPUT );

		// The keyboard is parented to this panel at its local origin, so it is destroyed along
		// with the panel.
		obj_keyboard = (GameObject)Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) );
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		Keyboard.OpenInfo _info = new Keyboard.OpenInfo();
		_info.default_text = text_field_name;
		_info.text_length_max = 10;
		// The result code is not examined: whatever text comes back replaces the name, then the
		// keyboard is destroyed and the buttons unlock. Names are limited to 10 characters.
		obj_keyboard.GetComponent<Keyboard>().Open( _info, (Keyboard.RESULT result, string _text)=>{
			text_field_name = _text;
			text_name.Text = _text;
			
			Destroy(obj_keyboard);
			obj_keyboard = null;
			ChangeState( STATE.MAIN );
		});
    }

	private void OnPressedInvite( EX2D_Button button ) {
		ChangeState( STATE.INPUT );

        obj_keyboard = (GameObject)Instantiate(Resources.Load("Prefabs/System/Keyboard"));
        obj_keyboard.transform.parent = transform;
        obj_keyboard.transform.localPosition = Vector3.zero;

        Keyboard.OpenInfo _info = new Keyboard.OpenInfo();
        _info.default_text = text_field_invite;
        // Invite codes are shorter (8) and use an ASCII-capable keyboard.
        _info.text_length_max = 8;
        _info.type = TouchScreenKeyboardType.ASCIICapable;
        obj_keyboard.GetComponent<Keyboard>().Open(_info, (Keyboard.RESULT result, string _text) =>
        {
            text_field_invite = _text;
            text_invite.Text = _text;

            Destroy(obj_keyboard);
            obj_keyboard = null;
            ChangeState(STATE.MAIN);
        });
    }

	private void OnPressedBanner( EX2D_Button button ) {
		Native.launchBrinonoHomeMarket();
	}

	// -------------------------------------------------- //
	// privateメソッド
	// -------------------------------------------------- //
	private STATE state;
	public enum STATE {
		MAIN,
		INPUT,
		DIALOG,
	}
	/// <summary>
	/// MAIN enables the name, invite and OK buttons; INPUT and DIALOG both fall to default and
	/// disable them.
	/// </summary>
	private void ChangeState( STATE _state ) {
		state = _state;
		switch ( state ) {
		case STATE.MAIN:
			button_name.ButtonEnable = true;
			button_invite.ButtonEnable = true;
			button_ok.ButtonEnable = true;
			break;

		default:
			button_name.ButtonEnable = false;
			button_invite.ButtonEnable = false;
			button_ok.ButtonEnable = false;
			break;
		}
	}
}
