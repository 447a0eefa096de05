/*
 * Shows an invite dialog with an invite count and Facebook login, logout and invite buttons,
 * choosing which buttons are visible from whether the player has a stored Facebook id. Open fills
 * the count text, hides the buttons that do not fit the current login state and grows the
 * background from zero. Close shrinks the background, runs the caller's handler once and destroys
 * the dialog object. Each button handler disables its button while a FacebookConnectHelper call is
 * pending and re-enables it in every callback. Each callback shows the returned message through
 * ShowDialog, and callbacks that change the login state also swap which buttons are visible.
 */
using System;
using UnityEngine;

/// <summary>
/// FaceBook招待画面.
/// </summary>
public class FriendFbInvite : MonoBehaviour
{
	/// <summary>
	/// 状態.
	/// </summary>
	public enum STATE
	{
		MAIN = 0,   // 表示.
		CLOSE,      // 閉じ中.
	}
	
	[SerializeField] private exSpriteFont text_num;         // 人数.
	[SerializeField] private exSprite     m_BG;             // BG.
	[SerializeField] private EX2D_Button  m_ButtonFbInvite; // FB招待.
	[SerializeField] private EX2D_Button  m_ButtonFbLogout; // FBログアウト.
	[SerializeField] private EX2D_Button  m_ButtonFbLogin;  // FBログイン.

	/// <summary>
	/// Kept until the close animation finishes, then called once and cleared.
	/// </summary>
	private Action m_OnCloseCompleteHandle;     // 終了時の処理ハンドル.
	/// <summary>
	/// Stays MAIN until Close starts; CLOSE makes later Close calls return at once, so repeated
	/// presses cannot schedule a second shrink or destroy.
	/// </summary>
	private STATE state = STATE.MAIN;
	
	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start ()
	{
	}
	
	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update ()
	{
	}
	
	/// <summary>
	/// ダイアログを開く.
	/// </summary>
	/// <param name="invoke_user_num">招待ユーザー数.</param>
	public void Open(int invoke_user_num, Action onCloseCompleteHandle = null)
	{
		m_OnCloseCompleteHandle = onCloseCompleteHandle;

		text_num.text = string.Format(GameString.GetString("FRIEND_INVOKE_NUM"), invoke_user_num);
		text_num.Commit();

		// An empty id is treated as logged out: the invite and logout buttons are hidden and login
		// stays visible. Otherwise only the login button is hidden.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetFacebookId() == string.Empty) {
			m_ButtonFbInvite.gameObject.SetActive(false);
			m_ButtonFbLogout.gameObject.SetActive(false);
		} else {
			m_ButtonFbLogin.gameObject.SetActive(false);
		}

		// Vector3.forward is (0,0,1), so x and y start at 0 while z stays 1; the tween then grows
		// x and y to 1 over 0.25 seconds.
		m_BG.gameObject.transform.localScale = Vector3.forward;
		iTween.ScaleTo(m_BG.gameObject, iTween.Hash(
			"x", 1,
			"y", 1,
			"islocal", true,
			"time", 0.25f));
	}
	
	/// <summary>
	/// ダイアログを閉じる.
	/// </summary>
	public void Close()
	{
		// 表示状態じゃない時は、アニメーション中.
		if (state != STATE.MAIN) {
			return;
		}
		
		// Set before the tween starts, so a second call stops at the guard above.
		state = STATE.CLOSE;
		// スケーリングアニメーションで閉じる.
		iTween.ScaleTo(m_BG.gameObject, iTween.Hash(
			"x", 0,
			"y", 0,
			"islocal", true,
			"time", 0.25f,
			"oncompletetarget", gameObject,
			"oncomplete", new System.Action(()=>{
 				// on complete.
            	// 終了Handler処理.
            	if (m_OnCloseCompleteHandle != null) {
            		// The handler runs before Destroy, so the caller is notified while this object
            		// still exists.
            		m_OnCloseCompleteHandle();
            		m_OnCloseCompleteHandle = null;	// 一度しか呼び出さないので、終わったらnull.
            	}
            	// ダイアログ終了.
            	Destroy(gameObject);
            })));
	}

	/// <summary>
	/// ボタン押下(閉じる).
	/// </summary>
	private void OnPressedClose(EX2D_Button button)
	{
		Close();
	}

	/// <summary>
	/// ボタン押下(FBログイン).
	/// </summary>
	private void OnPressedFbLogin(EX2D_Button button)
	{
		// Disabled so repeat presses cannot start a second login while one is pending; both
		// callbacks re-enable it.
		m_ButtonFbLogin.GetComponent<EX2D_Button>().ButtonEnable = false;

		// FacebookのLoginを開始.
		FacebookConnectHelper.LoginFacebook ((string msg) => {
			// ログイン完了.
			ShowDialog(msg);
			m_ButtonFbLogin.GetComponent<EX2D_Button>().ButtonEnable = true;
			// A successful login switches to the logged-in layout that Open uses for a non-empty
			// id.
			m_ButtonFbLogin.gameObject.SetActive(false);
			m_ButtonFbInvite.gameObject.SetActive(true);
			m_ButtonFbLogout.gameObject.SetActive(true);
		}, (string msg) => {
			// ログインキャンセル or エラー発生.
			ShowDialog(msg);
			m_ButtonFbLogin.GetComponent<EX2D_Button>().ButtonEnable = true;
		});
	}
	
	/// <summary>
	/// ボタン押下(FB招待).
	/// </summary>
	private void OnPressedFbInvite(EX2D_Button button)
	{
		// 友達を招待した時のリワード数.
		int enableRewardNum = EL_Singleton<PlayersStatus>.GetInstance().enableFacebookInviteReward;
		// A reward count of 0 or less shows the no-friend message and returns before the button is
		// disabled or any request is made.
		if (enableRewardNum < 1) {
			// 参加できる友達がいないダイアログを表示.
			ShowDialog(GameString.GetString("FB_INVITE_NO_FRIEND"));
			return;
		}
		m_ButtonFbInvite.GetComponent<EX2D_Button>().ButtonEnable = false;

		// FB招待.
		FacebookConnectHelper.InviteFriends ((string msg) => {
			// 完了.
			ShowDialog(msg);
			m_ButtonFbInvite.GetComponent<EX2D_Button>().ButtonEnable = true;
		}, (string msg) => {
			// リクエストキャンセル or エラー発生.
			if(msg != string.Empty) {
				ShowDialog(msg);
			}
			m_ButtonFbInvite.GetComponent<EX2D_Button>().ButtonEnable = true;
		}, (string msg) => {
			// session error トークン期限切れ.
			ShowDialog(msg);
			// On a session error the stored id is cleared, so a later Open treats the player as
			// logged out, and the invite button is swapped for login.
			EL_Singleton<PlayersStatus>.GetInstance().SetFacebookId(string.Empty);
			m_ButtonFbInvite.GetComponent<EX2D_Button>().ButtonEnable = true;
			m_ButtonFbInvite.gameObject.SetActive(false);
			m_ButtonFbLogin.gameObject.SetActive(true);
		});
	}

	/// <summary>
	/// Instantiates the dialog prefab, then configures it through the DialogManager singleton as an
	/// OK dialog showing msg, with auto destroy turned on.
	/// </summary>
	private void ShowDialog(string msg) {
		// ダイアログの生成
		Instantiate(Resources.Load ("Prefabs/System/Dialog"));
		
		// ダイアログボックスを表示
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
			DialogManager.TYPE_OK, null, msg);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy (true);
	}

	/// <summary>
	/// ボタン押下(FBログアウト).
	/// </summary>
	private void OnPressedFbLogout(EX2D_Button button)
	{
		// Same pattern as login: disabled while the logout request is pending and re-enabled in
		// both callbacks.
		m_ButtonFbLogout.GetComponent<EX2D_Button>().ButtonEnable = false;
		
		// FacebookのLogoutを開始.
		FacebookConnectHelper.LogoutFacebook ((string msg) => {
			// ログアウト完了.
			ShowDialog(msg);
			m_ButtonFbLogout.GetComponent<EX2D_Button>().ButtonEnable = true;
			// A successful logout restores the logged-out layout that Open uses for an empty id.
			m_ButtonFbLogin.gameObject.SetActive(true);
			m_ButtonFbInvite.gameObject.SetActive(false);
			m_ButtonFbLogout.gameObject.SetActive(false);
		}, (string msg) => {
			// ログアウトキャンセル or エラー発生.
			ShowDialog(msg);
			m_ButtonFbLogout.GetComponent<EX2D_Button>().ButtonEnable = true;
		});
	}
}
