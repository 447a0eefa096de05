/*
 * Runs the title screen as a small state machine. Update acts on m_State every frame, and
 * ChangeState sets the state, resets the sub-step counter m_StateSub to 0 and enables the three
 * buttons only in STANDBY. Login starts with a register check: unregistered users go to STANDBY
 * with the prologue as the next scene, while registered users fetch their status and multi-deck
 * data, load deck textures, may pass through the advanced-user panels, then wait in STANDBY. A
 * press in STANDBY takes registered users through LOGINBONUS, NOTIFICATION and VERSION_UP, and
 * unregistered users straight to EXIT. EXIT fades out and, two seconds later, changes scene and
 * destroys this object; error dialogs send the flow back to LOGIN to retry.
 */
using System.Collections;
using System;
using UnityEngine;

public class TitleManager : EL_Singleton<TitleManager>
{
	protected override void Initialize()
	{
	}

	public void Init()
	{
	}

	/// <summary>
	/// Status from the register check that marks a device with no account. OnCheckRegisterComplete
	/// tests for it before its generic negative-status branch.
	/// </summary>
	public const int ERROR_NOT_REGISTER = -2;	// 未登録

	public GameObject TitleLogo;
	private Vector3 m_TitleLogoDefaultPos;
	/// <summary>
	/// Guards EXIT so the sound, the fade and the scene-change coroutine start once, although
	/// Update keeps running while the state stays EXIT.
	/// </summary>
	private bool	m_IsGameStart = false;
	/// <summary>
	/// Chooses where a STANDBY press goes: true leads to LOGINBONUS, false leads straight to EXIT.
	/// </summary>
	private bool	m_IsRegisterUser = false;
	public exSpriteFont TitleVersion;
	public exSpriteFont TitleSerialCode;
	public exSpriteFont m_ServerURL;
	private State m_State = State.LOGIN;
	/// <summary>
	/// Sub-step inside the current state. LOGIN, NOTIFICATION and VERSION_UP raise it to 1 once
	/// they have sent their request or opened their dialog, so each entry into the state fires that
	/// work once.
	/// </summary>
	private int m_StateSub = 0;

	/// <summary>
	/// Scene that OnButtonPressTimer loads: PROLOGUE for unregistered users and WORLD for
	/// registered ones.
	/// </summary>
	private GameManager.SceneState m_NextScene;
	private GameObject m_LoginBonusObj;
	private Vector3	m_LoginBonusObjPos;
	private GameObject m_LoginBonusMainObj;
	private GameObject m_LoginCamera = null;
	private GameObject m_LoginCamera2D = null;
	private GameObject m_LoginBonusShadow = null;
	private GameObject m_LoginLightObj = null;
	private GameObject m_LoginBonusUI = null;

	[SerializeField]
	private EX2D_Button m_ButtonNext;

	[SerializeField]
	private EX2D_Button m_ButtonKishuhen;

	[SerializeField]
	private EX2D_Button m_ButtonQuit;
		
	private bool m_IsTitleLogoSetting = false;

	/// <summary>
	/// The four login-bonus flags are not reset by ChangeState. The 0.2 s wait and the
	/// LoginBonusCtrl creation therefore happen once per instance of this component.
	/// </summary>
	private bool m_IsOnLogin;
	private bool m_LoginEnd = false;
	private bool m_IsInterval = false;
	private bool m_IntervalStart = false;

	/// <summary>
	/// Values are consecutive because several handlers advance with (int)m_State + 1. The chain
	/// LOGINBONUS → NOTIFICATION → VERSION_UP → EXIT depends on this order.
	/// </summary>
	private enum State
	{
		LOGIN = 0,
		STANDBY = 1,
		PHONE_CHANGE = 2,
		ADVANCED = 3,
		LOGINBONUS = 4,
		NOTIFICATION = 5,
		VERSION_UP = 6,		// バージョンアップ有り（新アプリがapkにあるかどうかで確認する）
		EXIT = 7,
	}

	void Start()
	{
		// Saves the player status and clears ProductPriceDic before entering LOGIN. The
		// phone-change button stays hidden until the register check reports an unregistered user.
		EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
		EL_Singleton<PlayersStatus>.GetInstance().ProductPriceDic = null;
		TitleLogoSetting();
		ChangeState(State.LOGIN);
		m_ButtonKishuhen.gameObject.SetActive(false);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Title);
		string str = "Version ";
		// Adds "STG " when the build is not a release build or when either host string contains
		// "stg". The label then reads "Version STG " followed by the native version name.
		if(!Property.release||AbstractNetworkAction.HOST.Contains("stg")||AbstractNetworkAction.IMGHOST.Contains("stg"))
		{
			str += "STG ";
		}
		TitleSerialCode.text = string.Empty;
		TitleSerialCode.Commit();
		string versionName = NetworkNative.getNativeVersionName();
		TitleVersion.text = str + versionName;
		TitleVersion.Commit();
		Debug.Log("Version:" + versionName);
		m_ServerURL.text = string.Empty;
		m_ServerURL.Commit();
	}

	/// <summary>
	/// States with empty cases do nothing per frame; they wait for a callback or a button press to
	/// call ChangeState.
	/// </summary>
	void Update()
	{
		switch(m_State)
		{
		case State.LOGIN:			CheckRegister();		break;
		case State.STANDBY:																break;
		case State.PHONE_CHANGE:														break;
		case State.ADVANCED:																break;
		case State.LOGINBONUS:		OnLoginBonus();											break;
		case State.NOTIFICATION:	OnNotification();										break;
		case State.VERSION_UP:		OnVersionUp();											break;
		case State.EXIT:
			if(!m_IsGameStart)
			{
				m_IsGameStart = true;
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Good, -1);
				EL_Singleton<SoundManager>.GetInstance().StopBGM();
				StartCoroutine("OnButtonPressTimer");
				EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(null);
			}
			break;
		}
	}

	/// <summary>
	/// At sub-step 0, raises the counter before sending the request, so later frames in LOGIN stay
	/// idle. A callback that calls ChangeState(LOGIN) resets the counter to 0, and the check is
	/// sent again.
	/// </summary>
	private void CheckRegister()
	{
		switch(m_StateSub)
		{
		case 0:
			m_StateSub++;
			NetworkRequestManager.GetInstance().checkRegister(OnCheckRegisterComplete);
			break;
		}
	}
	
	/// <summary>
	/// Every status from -2, -60000 and -999 is also below zero, so these cases must be tested
	/// before the generic status &lt; 0 branch. A status of zero or more counts as registered.
	/// </summary>
	private void OnCheckRegisterComplete(int status ,int userId, AdvancedUserData advancedUserData)
	{
		Debug.Log("OnCheckRegisterComplete:" + status + "," + userId);

		EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(advancedUserData);

		// 新規
		if (status == ERROR_NOT_REGISTER) {
			m_ButtonKishuhen.gameObject.SetActive(true);
			// 未登録
			m_NextScene = GameManager.SceneState.PROLOGUE;
			m_IsRegisterUser = false;
			ChangeState(State.STANDBY);

		}
		else if(status == -60000) {

			// The dialog prefab is only instantiated here; it is set up through the DialogManager
			// singleton, and the local variable is not used again.
			GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));

			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("NETWORK_ERROR_VERSION"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			// Both answers return to LOGIN and so send a fresh register check; Yes also opens the
			// store page.
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => {
				int dialogResult = result;
				if (dialogResult == DialogManager.RESULT_YES) {
					//マーケットへ飛ばす
					ChangeState(State.LOGIN);
					Native.launchMyselfMarket();
				} else {
					//再ログイン
					ChangeState(State.LOGIN);
				}
			});
		}
		//メンテ中
		else if(status == -999){

			GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("MAINTENANCE"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result)=>{
			
				ChangeState( State.LOGIN );

			});
		}
		else if (status < 0)
		{
			//ログイン通信失敗
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK,status,
			                                                                   (result)=>{ //エラーの場合もリトライ
				ChangeState( State.LOGIN );		//二重通信しない為にLOGIN
			});
		}
		else // 登録済み
		{
			m_ButtonKishuhen.gameObject.SetActive(false);
			// Registered path: the flow continues in OnUserStatusDataComplete.
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnUserStatusDataComplete);
		}
	}

	private void OnUserStatusDataComplete(int result)
	{
		// A negative result shows an error dialog and retries from LOGIN. A banned user gets the
		// BAN panel, placed at local z -100, and returns to LOGIN after it closes. Anyone else is
		// marked registered with WORLD as the next scene, and the deck data is requested.
		PlayersStatus p = EL_Singleton<PlayersStatus>.GetInstance();
			// ネットワークエラー
				if (result < 0)
				{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK , result, 
				                                                                   (_result) =>
				{
					ChangeState( State.LOGIN );
				});
			}
		else if (p.isBAN())
		{
			GameObject ban = (GameObject)Instantiate(Resources.Load("Prefabs/System/BAN"));
			ban.transform.parent = this.gameObject.transform;
			ban.transform.localPosition = new Vector3(0, 0, -100);
			ban.GetComponent<BAN>().Open(delegate()
			{
				ChangeState(State.LOGIN);
			});
		}
		else 
		{
			// 登録ユーザー
			m_NextScene = GameManager.SceneState.WORLD;
			m_IsRegisterUser = true;
			if (p.TutorialId >= Consts.TUTORIAL_ID.COMPLETE)
			{
				EL_Singleton<AchievementManager>.GetInstance().UnlockTutorialClearAchievement();
			}
			NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, OnUserMultiDeckDataComplete);
		}
	}

	private void OnUserMultiDeckDataComplete(int result, int mainDeckNo, UserDeckData[][] decks)
	{
		// Any negative result, negative main deck number, or null or empty deck array counts as a
		// failure.
		if (result < 0 || mainDeckNo < 0 || decks == null || decks.Length <= 0)
		{
			Debug.LogError("Fatal error:" + result + " mainDeckNo:" + mainDeckNo + " decks:" + (decks == null));
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, 
			                      (_result)=>{
					// A dialog result of 0 goes back to LOGIN; any other value repeats the deck
					// request with this same callback.
					if (_result == 0)
					{
						ChangeState(State.LOGIN);
					}
					else
					{
						NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, OnUserMultiDeckDataComplete);
					}
			});
			return;
		}


		GameManager g = EL_Singleton<GameManager>.GetInstance();
		g.SetUserMultiDeckData(decks);

		g.SetMainDeckNo(mainDeckNo);
		// The deck count is the length of the outer array, so three deck groups give a maximum of
		// 3.
		g.SetMaxDeckNum(decks.Length);
		// The callbacks are nested, so OnInitComplete runs only after the deck textures are
		// downloaded and the leader-card textures are loaded.
		g.DownloadUserDeckSmallTextures(() => { 
			g.LoadUserDeckSmallTexturesOfLeaderCards(() => { 
				OnInitComplete();
			});
		});
	}

	private void OnInitComplete()
	{
		// Users who have finished the tutorial but are not yet advanced users enter ADVANCED,
		// which disables the buttons, and see the AdvancedInfo panel; everyone else goes to
		// STANDBY.
		if (!EL_Singleton<PlayersStatus>.GetInstance().IsAdvancedUser() && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() >= Consts.TUTORIAL_ID.COMPLETE)
		{
			ChangeState(State.ADVANCED);
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/AdvancedInfo0002"));
			obj.transform.parent = this.gameObject.transform;
			obj.transform.localPosition = new Vector3(0, 0, -30);
			obj.GetComponent<AdvancedInfo>().Open(delegate(AdvancedInfo.RESULT result)
				{
					OpenAdvancedManager_us(result);
				});
		}
		else
		{
			ChangeState(State.STANDBY);
		}
	}

	/// <summary>
	/// BACK goes straight to STANDBY. Any other result opens AdvancedManager, passing isAdult as
	/// true only for OK_13UNDER. Every path ends in STANDBY.
	/// </summary>
	private void OpenAdvancedManager_us(AdvancedInfo.RESULT result)
	{
		if (result != AdvancedInfo.RESULT.BACK)
		{
			GameObject objM = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/AdvancedManager"));
			objM.transform.parent = this.gameObject.transform;
			objM.transform.localPosition = new Vector3(0, 0, -30);
			bool isAdult = false;
			if (result == AdvancedInfo.RESULT.OK_13UNDER)
			{
				isAdult = true;
			}
			objM.GetComponent<AdvancedManager>().Open(delegate(AdvancedManager.RESULT _result)
				{
					ChangeState(State.STANDBY);
				}, isAdult);
		}
		else
		{
			ChangeState(State.STANDBY);
		}
	}

	private void TitleLogoSetting()
	{
		// The flag makes the intro tween run once even if this method is called again.
		if (m_IsTitleLogoSetting)
		{
			return;
		}
		m_IsTitleLogoSetting = true;

		m_TitleLogoDefaultPos = TitleLogo.transform.position;

		// Records the logo's world position, snaps the logo to local x,y 0 while keeping its z,
		// then tweens it back to the recorded position over 0.9 s.
		TitleLogo.transform.localPosition = new Vector3(0, 0, TitleLogo.transform.localPosition.z);
		
		iTween.MoveTo(TitleLogo.gameObject, iTween.Hash("position", m_TitleLogoDefaultPos, "time", 0.9f, "easeType", iTween.EaseType.easeOutQuad, "oncomplete", "TitleLogoSettingEnd", "oncompletetarget", this.gameObject));
	}

	private void TitleLogoSettingEnd()
	{
		
	}

	public void ChangeLoginEnd()
	{
		m_LoginEnd = true;
	}

	IEnumerator intervalWait()
	{
		yield return new WaitForSeconds(0.2f);
		m_IsInterval = true;
	}

	/// <summary>
	/// Runs each frame in LOGINBONUS in three phases: start the 0.2 s wait once, then create
	/// LoginBonusCtrl once, then advance to NOTIFICATION when m_LoginEnd turns true.
	/// </summary>
	private void OnLoginBonus()
	{
		if (!m_IsInterval)
		{
			if (!m_IntervalStart)
			{
				StopCoroutine("intervalWait");
				m_IntervalStart = true;
				StartCoroutine("intervalWait");
			}
		}
		else if (!m_IsOnLogin)
		{
			//ログインボーナス
			m_IsOnLogin = true;

			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginBonusCtrl"));
			Vector3 loginbonusYpos = obj.transform.localPosition;
			obj.transform.parent = this.gameObject.transform;
			// Keeps the prefab's own local y, centres x at 0 and sets z to -500.
			obj.transform.localPosition = new Vector3(0.0f, loginbonusYpos.y, -500.0f);
			obj.GetComponent<LoginBonusCtrl>().initialize(new LoginBonusCtrl.OnLoginBonusExit(OnLoginBonusComplete));
		}
		else if (m_LoginEnd == true)
		{
			ChangeState((State)((int)m_State + 1));
			// ChangeState has just disabled every button, so Next must be re-enabled after it, not
			// before.
			m_ButtonNext.ButtonEnable = true;
		}
	}

	private void OnLoginBonusComplete(bool isBonus)
	{
		// Without a bonus the state moves on at once. With one, m_LoginEnd is set, and
		// OnLoginBonus advances on a later frame.
		if (!isBonus)
		{
			ChangeState((State)((int)m_State + 1));
		}
		else
		{
			ChangeLoginEnd();
		}
	}

	/// <summary>
	/// Stamp values are stored by stampGetDelegate and read through the getters below.
	/// </summary>
	private int m_StampDay;
	private int m_TotalStampDay;
	private System.Collections.ArrayList m_StampPresentDataList;
	private System.Collections.ArrayList m_StampItemListDataList;

	public int getStampDay()
	{
		return m_StampDay;
	}
	public int getTotalStampDay()
	{
		return m_TotalStampDay;
	}
	public System.Collections.ArrayList GetstampPresentData_List()
	{
		return m_StampPresentDataList;
	}

	public System.Collections.ArrayList GetstampItemListData_List()
	{
		return m_StampItemListDataList;
	}

	private void stampGetDelegate(int result, int stampOrder, int stampDay, System.Collections.ArrayList stampPresentDataList, System.Collections.ArrayList stampItemListDataList,int stampGoAround)
	{
		// A stampOrder of 0 skips the whole display and advances the state. Otherwise stampOrder
		// goes into m_StampDay and stampDay into m_TotalStampDay.
		if (stampOrder != 0)
		{
            m_StampPresentDataList = stampPresentDataList;
            m_StampItemListDataList = stampItemListDataList;
            m_StampDay = stampOrder;
			Debug.Log("m_StampDay:"+ m_StampDay);
			m_TotalStampDay = stampDay;
			Debug.Log("m_TotalStampDay:" + m_TotalStampDay);

			m_LoginBonusShadow = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/Shadow"));
			m_LoginBonusShadow.transform.parent = this.gameObject.transform;
			// The shadow sits 50 units nearer the camera in z than this object.
			m_LoginBonusShadow.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, this.gameObject.transform.position.z - 50.0f);
			m_LoginCamera = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/m_LoginCamera"));
			m_LoginCamera.transform.parent = this.transform;

			m_LoginBonusObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/Ita"));
			m_LoginBonusObj.transform.parent = this.transform;
			m_LoginBonusObjPos = m_LoginBonusObj.transform.position;
			// The board starts 5 units to the right and slides back to its prefab position in 0.5
			// s; loginbonus_obj_Init runs when the slide ends.
			m_LoginBonusObj.transform.position = new Vector3(m_LoginBonusObj.transform.position.x + 5.0f, m_LoginBonusObj.transform.position.y, m_LoginBonusObj.transform.position.z);
			m_LoginCamera2D = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginCamera2D"));
			m_LoginCamera2D.transform.parent = this.transform;
			// The 2D camera and the UI are each shifted down by 600 in local y.
			m_LoginCamera2D.transform.localPosition = new Vector3(m_LoginCamera2D.transform.localPosition.x, m_LoginCamera2D.transform.localPosition.y - 600.0f, m_LoginCamera2D.transform.localPosition.z);

			m_LoginBonusUI = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginBonusUI"));
			m_LoginBonusUI.transform.parent = this.transform;
			m_LoginBonusUI.transform.localPosition = new Vector3(m_LoginBonusUI.transform.localPosition.x, m_LoginBonusUI.transform.localPosition.y - 600.0f, m_LoginBonusUI.transform.localPosition.z);
			m_LoginBonusUI.GetComponent<LoginBonusUI>().Open(stampGoAround);

			iTween.MoveTo(m_LoginBonusObj, iTween.Hash(
					"position", m_LoginBonusObjPos,
					"time", 0.5f,
					"easeType", iTween.EaseType.easeOutCirc,
					"oncomplete", "loginbonus_obj_Init",
					"oncompletetarget", this.gameObject));
		}
		else
		{
			ChangeState((State)((int)m_State + 1));
		}
	}

	private void loginbonus_obj_Init()
	{
		m_LoginLightObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/lightita"));
		m_LoginLightObj.transform.parent = this.transform;
		m_LoginBonusMainObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginManager"));
		m_LoginBonusMainObj.transform.parent = this.transform;
		// The board is swapped for the light and the LoginManager object. The one-second ValueTo
		// serves only as a timer whose completion enables Next.
		Destroy(m_LoginBonusObj);

		iTween.ValueTo(this.gameObject, iTween.Hash(
				 "from", 0,
				"to", 1,
				"time", 1,
				"onupdate", "dummy",
				"oncomplete", "OnLoginbonusWaitTimeComplete"));
	}

	private void OnLoginbonusWaitTimeComplete()
	{
		m_ButtonNext.ButtonEnable = true;
	}

	private void OnNotification()
	{
		// At sub-step 0, opens the news page at HOST + "/news/show/" once per entry into
		// NOTIFICATION.
		switch(m_StateSub)
		{
		case 0:
			m_StateSub++;
			Instantiate(Resources.Load("Prefabs/System/Notification"));
			EL_Singleton<NotificationManager>.GetInstance().SetCloseCompleteDelegate(OnNotificationCloseComplete);
			EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/news/show/", GameString.GetString("NOTIFY_NEWS"));
			break;
		}
	}

	private void OnNotificationCloseComplete(string msg, bool isChangeScene)
	{
		// Advances only when closing the notice did not change the scene.
		if (!isChangeScene)
		{
			ChangeState((State)((int)m_State + 1));
		}
	}

	private void OnVersionUp()
	{
		switch(m_StateSub)
		{
		case 0:
			// With no newer app, the state moves straight on to EXIT. Otherwise either answer
			// advances; Yes opens the store first.
			if (!NetworkNative.IsNewVersionAppExists())
			{
				ChangeState((State)((int)m_State + 1));
				return;
			}
			m_StateSub++;
			GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));

			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("SYS_NEW_VERSION"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result)=>{
				
				int dialogResult = result;
				
				if (dialogResult == DialogManager.RESULT_YES) {
					//バージョンアップ有り
					Native.launchMyselfMarket();
				} 
				ChangeState((State)((int)m_State + 1));
			});
			break;
		}
	}

	private IEnumerator OnButtonPressTimer()
	{
		// The two-second wait leaves time for the sound effect and the fade started in EXIT before
		// the scene changes and this object is destroyed.
		yield return new WaitForSeconds(2.0f);
		EL_Singleton<GameManager>.GetInstance().ChangeScene(m_NextScene);
		Destroy(this.gameObject);
	}
	
	private void OnButtonPressed(EX2D_Button button)
	{
		Debug.Log("TitleManager OnButtonPressed");
		// Only STANDBY reacts to a press; presses in any other state do nothing.
		switch(m_State)
		{
		case State.LOGINBONUS:
			break;
		case State.STANDBY:
			if (m_IsRegisterUser)
			{
				ChangeState(State.LOGINBONUS);
			}
			else
			{
				ChangeState(State.EXIT);
			}
			break;
		}
	}

	/// <summary>
	/// PHONE_CHANGE disables the buttons while the manager is open. On close, the button stays
	/// visible unless the user is now an advanced user; COMPLETE re-runs the register check through
	/// LOGIN, and any other result returns to STANDBY.
	/// </summary>
	private void OnPhoneChangeButton(EX2D_Button button)
	{
		Debug.Log("OnPhoneChangeButton");
		ChangeState(State.PHONE_CHANGE);
		GameObject phoneChangeManager = Instantiate(Resources.Load("Prefabs/Advanced/PhoneChangeManager")) as GameObject;
		phoneChangeManager.transform.parent = this.gameObject.transform;
		phoneChangeManager.transform.localPosition = new Vector3(0, 0, -30);
		phoneChangeManager.GetComponent<PhoneChangeManager>().Open(delegate(PhoneChangeManager.RESULT result)
		{
			m_ButtonKishuhen.gameObject.SetActive(!EL_Singleton<PlayersStatus>.GetInstance().IsAdvancedUser());
			if (result == PhoneChangeManager.RESULT.COMPLETE)
			{
				ChangeState(State.LOGIN);
			}
			else
			{
				ChangeState(State.STANDBY);
			}
		});
	}

	private void OnPressedQuit(EX2D_Button button)
	{

		Native.applicationQuit();

	}

	/// <summary>
	/// Every transition resets the sub-step to 0. Only STANDBY enables Next, phone change and Quit;
	/// every other state disables all three.
	/// </summary>
	private void ChangeState(State _state)
	{
		m_State = _state;
		m_StateSub = 0;

		switch(m_State)
		{

		case State.STANDBY:
			m_ButtonNext.ButtonEnable = true;
			m_ButtonKishuhen.ButtonEnable = true;
			m_ButtonQuit.ButtonEnable= true;
			break;
		default:
			m_ButtonNext.ButtonEnable = false;
			m_ButtonKishuhen.ButtonEnable = false;
			m_ButtonQuit.ButtonEnable= false;
			break;
		}
	}
}
