/*
 * Shows a panel that unfolds and folds with iTween and lets the user start a pre-filled mail to
 * the address shown in text_mailto. Open stores an optional close callback and starts the unfold.
 * Close, or the close button, runs the fold, whose completion calls OnCloseComplete; that invokes
 * the callback once and destroys the panel. The mail button gathers the user agent, player data,
 * current time and app version into a mailto URL that is handed to the OS.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// BANパネルインスタンス
////////////////////////////////////////////////////////////////////////////////
public class BAN : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////////////////
	// 変数宣言
	//////////////////////////////////////////////////////////////////////////////

	// ハンドル
	public delegate void OnCloseCompleteDelegate();

	// プレハブ
	[SerializeField]
	private GameObject obj_window;
	[SerializeField]
	private SysFontText text_mailto;

	// ロード後に処理を任せる子供用
	private OnCloseCompleteDelegate onCloseCompleteDelegate;


	//////////////////////////////////////////////////////////////////////////////
	// コードはここから！
	//////////////////////////////////////////////////////////////////////////////
	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	// 共通Dialogを開く
	public void Open(OnCloseCompleteDelegate _handle = null)
	{
		// 処理任せる
		onCloseCompleteDelegate = _handle;


		// 開く処理
		obj_window.transform.localScale = new Vector3(1, 0, 1);
		// The Y scale was zeroed just above, so the window grows vertically from a flat line to
		// full height in 0.25 s.
		iTween.ScaleTo(obj_window, iTween.Hash("y", 1, "islocal", true, "time", 0.25f));
	}

	// 閉じる
	public void Close()
	{
		// 閉じる処理
		obj_window.transform.localScale = Vector3.one;
		// iTween calls OnCloseComplete on this panel's GameObject by method name, so that method
		// must keep this name.
		iTween.ScaleTo(obj_window, iTween.Hash("y", 0, "islocal", true, "time", 0.25f, "oncomplete", "OnCloseComplete", "oncompletetarget", gameObject));
	}

	private void OnCloseComplete()
	{
		if (onCloseCompleteDelegate != null)
		{
			onCloseCompleteDelegate.Invoke();
			onCloseCompleteDelegate = null;
		}
		Destroy(gameObject);
	}

	private void OnPressedClose(EX2D_Button button)
	{
		// 重複しないようにボタン無効化
		button.ButtonEnable = false;
		Close();
	}

	private void OnPressedMail(EX2D_Button button)
	{
		// ユーザーエージェント 
		string userAgent = NetworkNative.getDefaultUserAgent();

		// プレイヤー
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();

		// 現在時刻 
		System.DateTime nowTime = System.DateTime.Now;

		// バージョン 
		string appVersion = NetworkNative.getNativeVersionName();

		// 送信先
		string mailTo = text_mailto.Text;

		// 件名
		string subject = System.Uri.EscapeDataString(string.Format(GameString.GetString("SYS_BAN_MAIL_SUBJECT"), AbstractNetworkAction.userId));
		string body = string.Empty;
		string version = string.Empty;

		// The user agent, player name and date are escaped before going into the URL.
		userAgent = System.Uri.EscapeDataString(userAgent);
		// Format arguments 0 to 4 are the name, level, time, account and user agent, in that
		// order; a null player name becomes empty.
		body = string.Format(GameString.GetString("SYS_BAN_MAIL_BODY"), System.Uri.EscapeDataString(playerStatus.UserName ?? string.Empty), playerStatus.Level, System.Uri.EscapeDataString(nowTime.ToString()), playerStatus.GetAdvancedUserAccount(true), userAgent);
		// The version text is placed in the URL after the body. There %0D%0A is an escaped CR LF
		// pair, so the mail body opens with two empty lines before the formatted text.
		version = GameString.GetString("SYS_APP_VERSION") + appVersion;

		// 「mailto:」から始める事でメールAppにパラメータを渡し、起動させる
		Application.OpenURL("mailto:" + mailTo + "?subject=" + subject + "&body=%0D%0A%0D%0A" + body + "%0D%0A" + version);
	}
}
