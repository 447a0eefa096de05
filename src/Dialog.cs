/*
 * Runs one modal message box in two layouts, with and without a header, chosen by whether header
 * text is given. Awake parents it under the GUI manager and registers it with DialogManager. Open
 * fills in the texts, shows the OK or Yes/No buttons for that layout and tweens the window open,
 * after which state WAIT enables the buttons. A press calls Close with a result, which disables
 * the buttons and shrinks the window; OnCloseComplete then destroys the object, passes the result
 * to the close callback and tells DialogManager. Swiping stays disabled from Open until the close
 * finishes.
 */
using System;
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// 共通Dialogのインスタンス
////////////////////////////////////////////////////////////////////////////////
public class Dialog : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////////////////
	// ステート定義
	//////////////////////////////////////////////////////////////////////////////
	public const int STATE_INIT = 0;
	public const int STATE_OPEN = 1;
	public const int STATE_CLOSE = 2;
	/// <summary>
	/// Buttons respond only in WAIT or INIT, and ChangeState enables them only in WAIT.
	/// </summary>
	public const int STATE_WAIT = 3;

	//////////////////////////////////////////////////////////////////////////////
	// 変数宣言
	//////////////////////////////////////////////////////////////////////////////

	// プレハブ
	[SerializeField]
	private GameObject window;
	[SerializeField]
	private GameObject buttonYes;
	[SerializeField]
	private GameObject buttonNo;
	[SerializeField]
	private GameObject buttonOK;
	[SerializeField]
	private GameObject Header_BG;
	[SerializeField]
	private SysFontText Header;
	[SerializeField]
	private SysFontText Text;

	[SerializeField]
	private GameObject window_no_header;
	[SerializeField]
	private GameObject buttonYes_no_header;
	[SerializeField]
	private GameObject buttonNo_no_header;
	[SerializeField]
	private GameObject buttonOK_no_header;
	[SerializeField]
	private SysFontText Text_no_header;

	// ロード後に処理を任せる子供用
	private Action<int> m_OnCloseCompleteHandle;

	// ステート
	private int state;

	// ヘッダーの有無判定の値
	private bool isHeaderEnable;

	// 結果格納用
	int result;

	//////////////////////////////////////////////////////////////////////////////
	// コードはここから！
	//////////////////////////////////////////////////////////////////////////////

	//--------------------------------
	// 初期化
	//--------------------------------
	private void Awake()
	{
		// Awake runs during Instantiate, so the dialog is parented and registered before its
		// creator opens it through DialogManager. Registering closes any previous dialog with
		// RESULT_NO.
		gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		gameObject.transform.localPosition = new Vector3(0, 0, -570);

		// マネージャーにアタッチ
		EL_Singleton<DialogManager>.GetInstance().Attach(this);
	}

	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	// 共通Dialogを開く
	public void Open(int _type, string _header, string _text)
	{
		// 初期化
		ChangeState(STATE_OPEN);
		// A null or empty header selects the header-less layout, and every later visibility switch
		// keys off this flag.
		isHeaderEnable = _header != null && _header.Length > 0;

		// デフォルトボタン/セレクト系共に非表示
		buttonOK.SetActive(false);
		buttonOK_no_header.SetActive(false);
		buttonYes.SetActive(false);
		buttonYes_no_header.SetActive(false);
		buttonNo.SetActive(false);
		buttonNo_no_header.SetActive(false);

		// _type matches DialogManager.TYPE_OK, TYPE_YESNO and TYPE_NETWORK. Any other value leaves
		// all buttons hidden but still opens the window.
		switch (_type)
		{
		case 1: // OK 
			buttonOK.SetActive(isHeaderEnable);
			buttonOK_no_header.SetActive(!isHeaderEnable);
			break;
		case 2: // YESNO
			buttonYes.SetActive(isHeaderEnable);
			buttonYes_no_header.SetActive(!isHeaderEnable);
			buttonNo.SetActive(isHeaderEnable);
			buttonNo_no_header.SetActive(!isHeaderEnable);
			break;
		case 3: // ネットワークローディング
			// Type 3 removes the dialog at once, with no animation. State stays at OPEN and the
			// close callback never runs.
			Destroy(gameObject);
			return;
		}

		// ヘッダー有無によって表示
		Header_BG.gameObject.SetActive(isHeaderEnable);
		Header.gameObject.SetActive(isHeaderEnable);
		Text.gameObject.SetActive(isHeaderEnable);
		Text_no_header.gameObject.SetActive(!isHeaderEnable);

		// 文字設定
		if (isHeaderEnable)
		{
			// ヘッダ
			Header.Text = _header;
		}

		// 本文
		SysFontText target_json_text = isHeaderEnable ? Text : Text_no_header;
		target_json_text.Text = _text == null ? string.Empty : _text;

		// ウィンドウ
		window.SetActive(isHeaderEnable);
		window_no_header.SetActive(!isHeaderEnable);

		// アニメーション対象を保持
		GameObject target_window = isHeaderEnable ? window : window_no_header;

		// アニメーション
		target_window.transform.localScale = new Vector3(1, 0, 1);
		// On completion iTween calls OnOpenComplete on this object by name, which moves to WAIT,
		// so buttons enable only once the window is fully open.
		iTween.ScaleTo(target_window, iTween.Hash(
			"y", 1f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutQuad,
			"time", 0.3f,
			"oncomplete", "OnOpenComplete",
			"oncompletetarget", gameObject));

		// スワイプ無効化
		EX2D_SwipeController.SetEnable(false, gameObject);
	}

	// 表示完了時処理
	private void OnOpenComplete()
	{
		ChangeState(STATE_WAIT);
	}

	public void SetOnCloseCompleteDelegate(System.Action<int> handle)
	{
		m_OnCloseCompleteHandle = handle;
	}

	// Dialogを閉じる
	public void Close(int _result)
	{
		// Entering CLOSE disables every button first, so presses during the shrink are ignored.
		ChangeState(STATE_CLOSE);
		result = _result;

		// アニメーション対象を保持
		GameObject target_window = isHeaderEnable ? window : window_no_header;


		iTween.ScaleTo(target_window, iTween.Hash(
			"scale", Vector3.zero,
			"islocal", true,
			"time", 0.2f,
			"oncomplete", "OnCloseComplete",
			"oncompletetarget", gameObject));
	}

	//--------------------------------
	// 解放
	//--------------------------------
	void OnCloseComplete()
	{
		// Destroy takes effect at the end of the frame, so the callback and notifications below
		// still run on this object.
		Destroy(gameObject);

		if (m_OnCloseCompleteHandle != null)
		{
			m_OnCloseCompleteHandle(result);
			m_OnCloseCompleteHandle = null;
		}

		EX2D_SwipeController.SetEnable(true, gameObject);
		// Lets DialogManager raise OnCloseDialogEvent after the caller has received the result.
		EL_Singleton<DialogManager>.GetInstance().OnDialogClosed();
	}

	//--------------------------------
	// 強制的に削除
	//--------------------------------
	public void ForceClose()
	{
		// This skips the animation, the close callback, swipe re-enabling and the manager
		// notification.
		Destroy(gameObject);
	}

	//--------------------------------
	//YES側のボタン効果音設定
	//--------------------------------
	public void SetYesButtonSE(SoundManager.SE se_no)
	{
		// These are Unity object checks. A missing Yes button, or one without an EX2D_Button,
		// leaves the sound unchanged. The header-less Yes button is not touched.
		if (buttonYes)
		{
			EX2D_Button button_no = buttonYes.GetComponent<EX2D_Button>();
			if (button_no)
			{
				button_no.ClickSoundIndex = se_no;
			}
		}
	}

	//--------------------------------
	// イベント
	//--------------------------------
	private void OnOKButtonPressed(EX2D_Button button)
	{
		// INIT is accepted as well, which covers a press before Open has changed the state.
		if (state == STATE_WAIT || state == STATE_INIT)
			Close(DialogManager.RESULT_YES);
	}

	private void OnYesButtonPressed(EX2D_Button button)
	{
		if (state == STATE_WAIT || state == STATE_INIT)
		{
			Close(DialogManager.RESULT_YES);
		}
	}

	private void OnNoButtonPressed(EX2D_Button button)
	{
		if (state == STATE_WAIT || state == STATE_INIT)
		{
			Close(DialogManager.RESULT_NO);
		}
	}

	//--------------------------------
	// ステート切替
	//--------------------------------
	private void ChangeState(int _state)
	{
		state = _state;

		// All six buttons are toggled, whichever layout is visible.
		switch (state)
		{
		case STATE_WAIT:
			buttonYes.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonNo.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonOK.GetComponent<EX2D_Button>().ButtonEnable = true;

			buttonYes_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonNo_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonOK_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
			break;
		default:
			buttonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonOK.GetComponent<EX2D_Button>().ButtonEnable = false;

			buttonYes_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonNo_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonOK_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
			break;
		}
	}
}
