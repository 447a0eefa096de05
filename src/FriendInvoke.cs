/*
 * A popup for inviting players. Open shows the invite count and the player's invite code, shows
 * share buttons only for services that are usable, and grows the background from nothing. Close
 * works only once, from MAIN: it shrinks the background, calls the stored callback and destroys
 * the popup. Each share button builds a message from the invite code and the two store URLs.
 */
using UnityEngine;

public class FriendInvoke : MonoBehaviour {

	public enum STATE
	{
		MAIN,
		CLOSE,
	}

	[SerializeField] private exSpriteFont text_num;
	[SerializeField] private SysFontText text_userId;

	[SerializeField] private exSprite m_BG;

	[SerializeField] private EX2D_Button m_ButtonMail;
	[SerializeField] private EX2D_Button m_ButtonLine;
	[SerializeField] private EX2D_Button m_ButtonWhatsApp;
	[SerializeField] private EX2D_Button m_ButtonTwitter;

	/// <summary>
	/// Set by Open and called at most once, at the end of the close animation.
	/// </summary>
	private System.Action m_OnCloseCompleteHandle;
	/// <summary>
	/// Starts at MAIN by default; Close moves it to CLOSE and nothing moves it back.
	/// </summary>
	private STATE state;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}


	public void Open(int invoke_user_num , System.Action onCloseCompleteHandle = null){
		m_OnCloseCompleteHandle = onCloseCompleteHandle;

		text_num.text = string.Format(GameString.GetString("FRIEND_INVOKE_NUM") , invoke_user_num);
		text_num.Commit();

		//既に参加している方から記入する必要があるIDを取得
		//nullの場合は不正な値
		text_userId.Text = EL_Singleton<PlayersStatus>.GetInstance().InviteCode;

		// The mail button is always shown; the others appear only when their service reports it
		// can be used.
		m_ButtonLine.gameObject.SetActive(SNS.Line.IsUseEnable());
		m_ButtonWhatsApp.gameObject.SetActive(SNS.WhatsApp.IsUseEnable());
		m_ButtonTwitter.gameObject.SetActive(SNS.Twitter.IsUseEnable());

		//BG拡大
		m_BG.gameObject.transform.localScale = Vector3.forward;
		iTween.ScaleTo(m_BG.gameObject, iTween.Hash(
			"x" , 1,
			"y" , 1,
			"islocal" , true,
			"time",0.25f
		));
	}

	public void Close(){
		if(state != STATE.MAIN){return;}

		state = STATE.CLOSE;

		//BG縮小
		iTween.ScaleTo(m_BG.gameObject, iTween.Hash(
			"x" , 0,
			"y" , 0,
			"islocal" , true,
			"time",0.25f,
			"oncompletetarget", gameObject,
			"oncomplete", new System.Action(()=>{
				if(m_OnCloseCompleteHandle != null){
					m_OnCloseCompleteHandle();
					m_OnCloseCompleteHandle = null;
				}

				Destroy(gameObject);
			})
		));
	}

	private void OnPressedClose(EX2D_Button button)
	{
		Close();
	}

	private void OnPressedMail(EX2D_Button button)
	{
		// Mail uses the code as shown in the label, set by Open.
		Native.ShowInvitationCodeView(text_userId.Text);
	}
	private void OnPressedWhatsApp(EX2D_Button button)
	{
		string code = EL_Singleton<PlayersStatus>.GetInstance().InviteCode;
		string message_ = GameString.GetString("SNS_MESSAGE_LONG");
		// Format arguments are the invite code, the Android URL and the iOS URL, in that order.
		string message = string.Format(message_, code, GameString.GetString("SNS_URL_ANDROID"), GameString.GetString("SNS_URL_IOS"));
		
		SNS.WhatsApp.PostMessage(message);
	}
	private void OnPressedLine(EX2D_Button button)
	{
		string code = EL_Singleton<PlayersStatus>.GetInstance().InviteCode;
		string message_ = GameString.GetString("SNS_MESSAGE_LONG");
		string message = string.Format(message_, code, GameString.GetString("SNS_URL_ANDROID"), GameString.GetString("SNS_URL_IOS"));
		
		SNS.Line.PostMessage(message);
	}
	private void OnPressedTwitter(EX2D_Button button)
	{
		string code = EL_Singleton<PlayersStatus>.GetInstance().InviteCode;
		// Twitter uses the shorter message, with both URLs joined by a newline as one argument and
		// a hashtag as the third.
		string url = GameString.GetString("SNS_URL_ANDROID") + "\n" + GameString.GetString("SNS_URL_IOS");
		string hashtag = GameString.GetString("SNS_TWITTER_HASHTAG");
		string message_ = GameString.GetString("SNS_MESSAGE");
		string message = string.Format(message_, code, url, hashtag);
		
		SNS.Twitter.PostMessage(message);
	}
}
