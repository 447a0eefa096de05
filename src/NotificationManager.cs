/*
 * Shows a web page in a native web view, inset from the screen edges, with a sprite frame, title
 * and close button sized around it. The page sends '|'-separated messages to OnEvent. The first
 * field selects a scene change, a prefilled mail, an external browser or a purchase restore. Close
 * only marks the state, and the next Update destroys the web view and this object, re-enables
 * swiping and reports the result once through the close delegate. Swiping is disabled from Open
 * until that teardown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// NotificationManager.
/// </summary>
public class NotificationManager : EL_Singleton<NotificationManager>,IPurchase 
{
	/// <summary>
	/// 状態.
	/// </summary>
	public enum STATE
	{
		/// 無し.
		NONE
			
		/// 表示.
		,OPENED
	
		/// 閉じる.
		,CLOSE
			
		/// 閉じた.
		,CLOSED
	}
	
	/// <summary>
	/// 現在の状態.
	/// </summary>
	private STATE state = STATE.NONE;

	/// <summary>
	/// Created in Open and destroyed by Update in the CLOSE state.
	/// </summary>
	private WebViewObject		webViewObject;
	[SerializeField]
	private exSpriteBorder		obj_BG;
	[SerializeField]
	private GameObject			obj_button;
	
	[SerializeField]
	private GameObject			obj_title;		/// 親
	[SerializeField]
	private exSpriteFont		text_title;
	[SerializeField]
	private GameObject			obj_questLink;
	
	/// <summary>
	/// Margins as fractions of screen size. For example, a rate of 0.05 on a 640-pixel-wide screen
	/// gives a 32-pixel left margin.
	/// </summary>
	public float	margine_rate_l;
	public float	margine_rate_t;
	public float	margine_rate_r;
	public float	margine_rate_b;
	
	/// <summary>
	/// Pixel margins computed in Open from the rates and passed to the web view.
	/// </summary>
	private int		margine_l;
	private int		margine_t;
	private int		margine_r;
	private int		margine_b;

	public int window_offset_w;
	public int window_offset_h;

	private string result_message = string.Empty;

	/// <summary>
	/// Only one handler is kept. It is cleared after it is called, so it fires at most once.
	/// </summary>
	private Action<string, bool> onCloseCompleteDelegate = null;
	private bool m_isChangeScene = false;
	
	public void SetCloseCompleteDelegate(Action<string, bool> handle)
	{
		onCloseCompleteDelegate = handle;
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	protected override void Initialize ()
	{
	}
	
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		switch ( state )
		{
	
		// Moving to CLOSED first makes this teardown run only once, even though Destroy takes
		// effect at the end of the frame.
		case STATE.CLOSE:
			state = STATE.CLOSED;
			GameObject.Destroy(webViewObject.gameObject);
			webViewObject = null;
	
			GameObject.Destroy(gameObject);
			// Undoes the swipe lock set by Open.
			EX2D_SwipeController.SetEnable(true, gameObject);
			if(onCloseCompleteDelegate != null) {
				// Passes the first message field of the event that closed the window, and whether
				// a scene change was started.
				onCloseCompleteDelegate(result_message, m_isChangeScene);
				onCloseCompleteDelegate = null;
			}
			break;
		}

	}

	/// <summary>
	/// Open the specified _url and _title.
	/// </summary>
	/// <param name="_url">URL.</param>
	/// <param name="_title">Title.</param>
	public void Open( string _url, string _title )
	{
		state = STATE.OPENED;

		// Every message from the page goes to OnEvent.
		webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
		webViewObject.Init((msg) => {
			OnEvent( msg );
		});
		_url = Utils.AddOSTypeAndVersionToURL(_url);
		webViewObject.LoadURL(_url);
		webViewObject.SetVisibility(true);

		margine_l = (int)( Screen.width * margine_rate_l );
		margine_t = (int)( Screen.height * margine_rate_t );
		margine_r = (int)( Screen.width * margine_rate_r );
		margine_b = (int)( Screen.height* margine_rate_b );

		webViewObject.SetMargins( margine_l, margine_t, margine_r, margine_b );
		
		// Screen coordinates start at the bottom-left, so v1 is the web view's lower-left corner,
		// v2 its upper-right corner and v3 its centre.
		Vector3 v1 = new Vector3( margine_l, margine_b, 0.0f );
		Vector3 v2 = new Vector3( Screen.width - margine_r, Screen.height - margine_t, 0.0f );
		Vector3 v3 = (v1 + v2) / 2;
		
		Vector3 V1 = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint( v1 );
		Vector3 V2 = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint( v2 );
		Vector3 V3 = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint( v3 );

		// The frame spans the web view's size in UI-camera world units, enlarged by the offsets.
		obj_BG.width	= V2.x - V1.x + window_offset_w;
		obj_BG.height	= V2.y - V1.y + window_offset_h;
		
		Vector3 V = obj_BG.transform.localPosition;
		V.y				= V3.y ;
		obj_BG.transform.localPosition =V;
		
		V				= obj_button.transform.localPosition;
		// The button sits at the frame's top-left edge and the title at its top edge, both lowered
		// by half the height offset.
		V.y				= ( (float)obj_BG.height / 2 ) - ( window_offset_h / 2 );
		V.x				= -( (float)obj_BG.width / 2 );
		obj_button.transform.localPosition = V;
		
		V				= obj_title.transform.localPosition;
		V.y				= ( (float)obj_BG.height / 2 ) - ( window_offset_h / 2 );
		obj_title.transform.localPosition =V;

		obj_BG.Commit();

		text_title.text = _title;
		text_title.Commit();

		// Swiping stays disabled until Update handles the CLOSE state.
		EX2D_SwipeController.SetEnable(false, gameObject);
	}

	/// <summary>
	/// Close this instance.
	/// </summary>
	public void Close()
	{
		// Repeated calls, or calls before Open, change nothing; only the OPENED state can move to
		// CLOSE.
		if ( state != STATE.OPENED )
		{
			return;
		}

		state = STATE.CLOSE;
	}

	private bool CheckRetryGacha_us()
	{		
		// This check runs before any message is parsed. When it passes, the page's message is
		// ignored and the gacha scene opens.
		if(CheckRegisterAction.IsGachaRetry_us()){
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide, -1 );
			result_message = "goto_gacha";
			m_isChangeScene = true;
			Close();
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN );
			return true;
		}
		return false;
		
	}

	/// <summary>
	/// イベントが飛んできた時のコールバック.
	/// </summary>
	/// <param name="msg">[0] : 遷移先
	///						  [1] : emailの件名
	/// 					  [2] : emailの本文(ユーザーネームを取得する直前に挿入されます)<para></para>
	///						  [3] : 項目名_1
	///						  [4] : 内容_1
	/// 					  [5] : 項目名_2
	///						  [6] : 内容_2
	/// 					  [7] : 項目名_3
	///						  [8] : 内容_3
	/// 					  [9] : 項目名_4
	///						  [10] : 内容_4
	///						  [11] : 項目名_5
	///						  [12] : 内容_5</param>
	void OnEvent(string msg)
	{
		//ガチャのリトライができれば、ガチャに飛ばす
		if(CheckRetryGacha_us()){
			return;
		}

		string message = string.Empty;
		message = msg;

		// The first field picks the action, and later fields are its arguments.
		string[] split_message = message.Split('|');

		Native.TrackPageView( "/notification/" + split_message[0] );

		// Reset for each event, so closing or other events that do not set it report no scene
		// change.
		m_isChangeScene = false;
		
		string userId = string.Empty;
		string userAgent = string.Empty;
		string version = string.Empty;
		string mailSubject = string.Empty;
		string mail = string.Empty;
		
		switch( split_message[0] )
		{
		case "close_window":
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Cancel, -1 );			
			result_message = split_message[ 0 ];
			Close();
			break;
		case "goto_gacha":
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide, -1 );
			result_message = split_message[ 0 ];
			m_isChangeScene = true;
			Close();
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN );
			// goto_gacha and buy_crystal differ only in this flag.
			EL_Singleton<GameManager>.GetInstance().GachaOnShop = false;
			break;
		case "buy_crystal":
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide, -1 );
			result_message = split_message[ 0 ];
			m_isChangeScene = true;
			Close();
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN );
			EL_Singleton<GameManager>.GetInstance().GachaOnShop = true;
			break;
		case "goto_friend":
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide, -1 );
			result_message = split_message[ 0 ];
			m_isChangeScene = true;
			Close();
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FRIEND_MAIN );
			break;
		case "goto_guild":
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide, -1 );
			result_message = split_message[ 0 ];
			m_isChangeScene = true;
			Close();
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN );
			break;
		case "goto_eventquest":
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide, -1 );

			// The spawned link object opens the event area after the scene is ready. This case
			// leaves result_message and the scene flag unchanged.
			GameObject obj = (GameObject)Resources.Load("Prefabs/System/NotificationAreaLink");
			GameObject.Instantiate(obj, new Vector3(0.0f, 2000.0f, 0.0f), Quaternion.identity);
			Close();
			break;
		case "support@mail.example":
		case "support-us@mail.example":
			
			// IDとUA情報取得
			userId = AbstractNetworkAction.userId.ToString();
			userAgent = NetworkNative.getDefaultUserAgent();
			version = NetworkNative.getNativeVersionName();

			// uri-encodeしたUAを生成
			userAgent = System.Uri.EscapeDataString( userAgent );
			
			// メールの件名を生成
			mailSubject = split_message[ 1 ];
			// メール本文を生成
			mail = getMailParCode( 3 ) + split_message[ 2 ]
					+ getMailParCode( 1 ) + userAgent;
			// The mail body is three line breaks, field 2, a line break and the escaped user
			// agent, then a line break, the version label and the version. The subject is the user
			// id followed directly by field 1.
			mail = mail + getMailParCode( 1 ) + GameString.GetString("SYS_APP_VERSION") + version;
			// メーラーを起動
			Application.OpenURL( "mailto:" + split_message[ 0 ]
					+ "?subject=" + userId + mailSubject + "&body=" + mail );
			break;
	
		case "billing@mail.example":
		case "billing-us@mail.example":
			// IDとUA情報取得
			userId = AbstractNetworkAction.userId.ToString();
			userAgent = NetworkNative.getDefaultUserAgent();
			version = NetworkNative.getNativeVersionName();
			
			// uri-encodeしたUAを生成
			userAgent = System.Uri.EscapeDataString( userAgent );
			
			string itemInfo = string.Empty;
			string statusInfo = string.Empty;
			string messageForCsInfo = string.Empty;
			
			// Fields 1 to 7 and field 12 are read, so the message needs at least 13 fields; fewer
			// throw IndexOutOfRangeException.
			mailSubject = split_message[ 1 ];
			itemInfo = split_message[ 2 ]
					+ getMailParCode( 1 ) + userAgent;
			
			statusInfo = GameString.GetString("SYS_APP_VERSION") + version;
			
			// The mail body starts with field 12 and six line breaks. Fields 3 to 7 follow, each
			// with two line breaks, then field 2 with the user agent, and last the version line.
			messageForCsInfo = split_message[ 12 ]
					+ getMailParCode( 6 );
			
			messageForCsInfo += split_message[ 3 ]
					+ getMailParCode( 2 ) + split_message[ 4 ]
					+ getMailParCode( 2 ) + split_message[ 5 ]
					+ getMailParCode( 2 ) + split_message[ 6 ]
					+ getMailParCode( 2 ) + split_message[ 7 ]
					+ getMailParCode( 2 );
			
			mail = messageForCsInfo;	
			mail += itemInfo;
			mail = mail + getMailParCode(1) + statusInfo;
	
			// メーラーを起動
			Application.OpenURL( "mailto:" + split_message[ 0 ]
					+ "?subject=" + userId + mailSubject + "&body=" + mail );
			break;
		case "goto_browser":
			Debug.Log( "OnEvent:" + split_message[ 1 ] );
			// Field 1 is the page to open, so this message needs at least two fields.
			Native.BootBrowser( split_message[ 1 ] );
			break;
		case "kakincheck":
			Native.RestorePurchasedItem( true );
			break;

		default:
			break;
		}
	}
	
	private void OnPressedClose(EX2D_Button button)
	{
		// The close button goes through OnEvent, so it gets the same gacha-retry check, page
		// tracking and cancel sound as the page's own close message.
		OnEvent("close_window");
	}

	/// <summary>
	/// メールの改行コードを作成
	/// </summary>
	/// <returns>改行コード</returns>
	/// <param name="num">改行回数</param>
	string getMailParCode( int num )
	{
		// "%0D%0A" is a URL-encoded CR LF pair, repeated num times, so 3 gives six escapes. Zero
		// or less returns an empty string.
		string retCode = string.Empty;
		for( int i = 0; i < num; i++ )
		{
			retCode += "%0D%0A";
		}
		return retCode;
	}

	public void BuyItemComplete(string itemId) {
		// Called after a purchase completes, to reload the player's status from the server.
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData();
	}

	public void ShowItemListComplete(Dictionary<string, string> priceDic) {
	}
}
