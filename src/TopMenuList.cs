/*
 * Drives the top menu's button panel. Start first calls FixButtonParam, which reads the
 * serial-code flag and fills m_ButtonPosition with one position per BUTTON value. Start then
 * places each button from that list, shows or hides the serial and login-quiz buttons, adds a
 * present badge, and disables swiping until OnDestroy restores it. Most handlers disable the main
 * buttons and then open a notification, scene, overlay or network request. They re-enable the
 * buttons either right away or from a completion callback they register. The present, serial and
 * close handlers go through TopMenu, which destroys its menu panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TopMenuList : MonoBehaviour
{
    /// <summary>
    /// These are the bottom window heights; the long one is used when the login-quiz reward button
    /// is shown.
    /// </summary>
    private const float WINDOW_HEIGHT_SHORT = 220f;
    private const float WINDOW_HEIGHT_LONG  = 280f;

    // メニュー設定切り替えボタン.
    public GameObject MenuSetContainer;
	private GameObject shop_obj;
	private GameObject option_obj;
	
	public GameObject ListPresent;
	
	public EX2D_Button button_back;
	public EX2D_Button button_infomation;
	public EX2D_Button button_status;
	public EX2D_Button button_present;
	public EX2D_Button button_shop;
	public EX2D_Button button_option;
    public EX2D_Button button_help;
    public EX2D_Button button_loginQuizReward;
    public EX2D_Button button_serial;
    public EX2D_Button button_google;

    public exSprite topWindow;
    public exSprite bottomWindow;


	/// <summary>
	/// The values double as indices into m_ButtonPosition, so SetMenuPosition_us must add positions
	/// in exactly this order. MAX is the count, 9, and is used as the list's capacity.
	/// </summary>
	[System.Serializable]
	public enum BUTTON
	{
		INFOMATION		= 0,
		STATUS			= 1,
		PRESENT			= 2,
		SHOP			= 3,
		OPTION			= 4,
        HELP            = 5,
        SERIAL          = 6,
        GOOGLE          = 7,
        LOGIN_QUIZ_REWARD = 8,
        MAX             = 9,
	}

    /// <summary>
    /// ボタンポジション、設定用リスト
    /// </summary> 
    private List<Vector3> m_ButtonPosition;

    /// <summary>
    /// シリアルコードを利用できるか否か
    /// </summary>
    private bool mIsEnableSerialCode;
    
    /// <summary>
    /// True only when the player status reports the login quiz as both active and held. It is read
    /// again at each use, so layout and visibility follow the status at the moment they are
    /// computed.
    /// </summary>
    private bool ShouldShowLoginQuizBtn
    {
        get
        {
            return EL_Singleton<PlayersStatus>.GetInstance().IsActiveLoginQuiz && EL_Singleton<PlayersStatus>.GetInstance().IsHoldLoginQuiz;
        }
    }

    /// <summary>
    /// ボタンポジションを決める
    /// </summary>
    private void FixButtonParam()
    {
        mIsEnableSerialCode = CheckRegisterAction.IsEnableSerialCode();
        // The argument is only the capacity, so the list stays empty until SetMenuPosition_us adds
        // its nine entries. Start indexes the list by enum value, so this method must run before
        // any button is placed.
        this.m_ButtonPosition = new List<Vector3>((int)TopMenuList.BUTTON.MAX);

        SetMenuPosition_us();
    }


    /// <summary>
    /// メニューポジション変更
    /// </summary>
    private void SetMenuPosition_us()
    {
        bool isEnableGoogleAuth = true;

        // Lays out a two-column grid at x -105 and 105 with rows at y 180, 60, -60 and -165. In
        // enum order these hold information, status, present, shop, option, help, serial and
        // Google. The ninth entry, the login-quiz reward, sits centred below at y -250.
        if (isEnableGoogleAuth || mIsEnableSerialCode ||  ShouldShowLoginQuizBtn)
        {// Google認証を使用できる状態

            this.m_ButtonPosition.Add(new Vector3(-105.0f, 180.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(105.0f, 180.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(-105.0f, 60.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(105.0f, 60.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(-105.0f, -60.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(105.0f, -60.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(-105.0f, -165.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(105.0f, -165.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(0.0f, -250.0f, 0.0f));

            if (isEnableGoogleAuth)
            {// Google認証を使用できる状態

                // When the login-quiz button is visible, the bottom window grows to 280 to hold
                // that extra centred row; otherwise it stays at 220.
                if (this.ShouldShowLoginQuizBtn)
                {
                    bottomWindow.height = WINDOW_HEIGHT_LONG;
                }
                else
                {
                    bottomWindow.height = WINDOW_HEIGHT_SHORT;
                }
                
            }
        }
        else
        {
            this.m_ButtonPosition.Add(new Vector3(-105.0f, 130.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(105.0f, 130.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(-105.0f, 0.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(105.0f, 0.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(-105.0f, -130.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(105.0f, -130.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(0.0f, 0.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(0.0f, 0.0f, 0.0f));
            this.m_ButtonPosition.Add(new Vector3(0.0f, 0.0f, 0.0f));
            this.topWindow.height = WINDOW_HEIGHT_SHORT;
            this.bottomWindow.height = WINDOW_HEIGHT_SHORT;
        }
        
    }

    // Use this for initialization
    void Start()
    {
        // Must come first, because every localPosition assignment below reads from the list it
        // builds.
        this.FixButtonParam();

		// プレゼント
		if( EL_Singleton<PlayersStatus>.GetInstance().PresentNum > 0 )
		{
			GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/System/Badge") );
			obj.transform.parent = ListPresent.transform;
			// The badge is placed at (-90, 40) relative to the present item, one unit in front,
			// and shows PresentNum with 99 passed as the second argument.
			obj.transform.localPosition = new Vector3( -90, 40, -1 );
			obj.transform.localScale = Vector3.one;
			obj.GetComponent<Badge>().SetNumber( EL_Singleton<PlayersStatus>.GetInstance().PresentNum, 99 );
		}
		
		// Swipe input stays off while this panel exists and is turned back on in OnDestroy.
		EX2D_SwipeController.SetEnable( false, gameObject );


        this.button_infomation.transform.localPosition = this.m_ButtonPosition[(int)TopMenuList.BUTTON.INFOMATION];
        this.button_status.transform.localPosition = this.m_ButtonPosition[(int)TopMenuList.BUTTON.STATUS];
        this.button_present.transform.localPosition = this.m_ButtonPosition[(int)TopMenuList.BUTTON.PRESENT];
        this.button_shop.transform.localPosition = this.m_ButtonPosition[(int)TopMenuList.BUTTON.SHOP];
        this.button_option.transform.localPosition = this.m_ButtonPosition[(int)TopMenuList.BUTTON.OPTION];
        this.button_help.transform.localPosition = this.m_ButtonPosition[(int)TopMenuList.BUTTON.HELP];
        this.button_loginQuizReward.transform.localPosition = this.m_ButtonPosition[(int)TopMenuList.BUTTON.LOGIN_QUIZ_REWARD];
        // The login-quiz button gets its centred position even when hidden; only its active flag
        // depends on ShouldShowLoginQuizBtn. The serial button below is handled the same way with
        // mIsEnableSerialCode.
        this.button_loginQuizReward.gameObject.SetActive(ShouldShowLoginQuizBtn);

        this.button_serial.transform.localPosition = this.m_ButtonPosition[(int)TopMenuList.BUTTON.SERIAL];
        this.button_serial.gameObject.SetActive(mIsEnableSerialCode);
        
        // Google認証ボタン.
        this.SetGoogButton_us();
    }

    /// <summary>
    /// グーグル認証ボタンのポジションを設定
    /// </summary>
    private void SetGoogButton_us()
    {
        this.button_google.transform.localPosition = this.m_ButtonPosition[(int)TopMenuList.BUTTON.GOOGLE];
        // The Google button is placed at index 7 and activated without any condition.
        this.button_google.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
		// Restores the swiping that Start disabled for this object.
		EX2D_SwipeController.SetEnable( true, gameObject );
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnButtonPressed(Vector3 dest)
	{
		
    }

    void OnButtonMoved(Vector3 dest)
    {
		
    }

    void OnButtonReleased(Vector3 dest)
    {

    }

	void OnInfomationButton( EX2D_Button button )
	{
		Debug.Log( "|--OnTopMenuButton_Infomation--|" );
		// The buttons remain disabled until the notification's close delegate fires, whether or
		// not that close changes scene.
		SetButtonEnable( false );
		Instantiate( Resources.Load("Prefabs/System/Notification") );
		EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + "/news/show/", GameString.GetString("NOTIFY_NEWS") );
		EL_Singleton<NotificationManager>.GetInstance().SetCloseCompleteDelegate(
			delegate(string result, bool isChangeScene){
				SetButtonEnable( true );
			}
		);
	}

    void OnStatusButton(EX2D_Button button)
    {
        Debug.Log("|--OnTopMenuButton_PlayerStatus--|");
        SetButtonEnable(false);

        // The buttons are re-enabled only inside OnFriendDetailComplete, on both the error path
        // and when the profile view closes.
        NetworkRequestManager.GetInstance().requestFriendDetail(AbstractNetworkAction.userId, new NetworkRequestManager.FriendDetailDelegate(OnFriendDetailComplete));
    }

	void OnPresentButton( EX2D_Button button )
	{
		Debug.Log( "|--OnTopMenuButton_presentBox--|" );
		SetButtonEnable( false );
		// After the scene change, TopMenu destroys its menu panel and resets its mode to DISABLE.
		EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.PRESENT_MAIN );
		EL_Singleton<TopMenu>.GetInstance().TopMenuList_Button_PushBack();
	}

    void OnSerialButton(EX2D_Button button)
    {
        Debug.Log("|--OnTopMenuButton_serial--|");
        this.SetButtonEnable(false);

        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.SERIAL_CODE);
        EL_Singleton<TopMenu>.GetInstance().TopMenuList_Button_PushBack();
    }
	
	void OnShopButton( EX2D_Button button )
	{
		Debug.Log( "|--OnTopMenuButton_Shop--|" );
		SetButtonEnable( false );
		shop_obj = (GameObject)Instantiate( Resources.Load("Prefabs/Shop/ShopContainer") );
		// The shop is parented two levels up, which the trailing note labels the top-menu root,
		// and set at z -450 so it draws over the list. The buttons are re-enabled right after Init
		// returns, not when the shop closes.
		shop_obj.transform.parent = gameObject.transform.parent.parent.gameObject.transform;	//Top_Menu
		shop_obj.transform.localPosition = new Vector3(0f, 0f, -450f);
		EL_Singleton<ShopManager>.GetInstance().Init( null );
		SetButtonEnable( true );
	}
	
	void OnOptionButton( EX2D_Button button )
	{
		Debug.Log( "|--OnTopMenuButton_Option--|" );
		SetButtonEnable( false );
		option_obj = (GameObject)Instantiate( Resources.Load("Prefabs/TopMenu/Config") );
		option_obj.transform.parent = gameObject.transform.parent.parent.gameObject.transform;	//Top_Menu
		option_obj.transform.localPosition = new Vector3(0f, 0f, -450f);
		// Same pattern as the shop: the config overlay goes under the same root at z -450, and the
		// buttons come back as soon as Init returns.
		EL_Singleton<ConfigManager>.GetInstance().Init();
		SetButtonEnable( true );
	}
	
	void OnHelpButton( EX2D_Button button )
	{
		Debug.Log( "|--OnTopMenuButton_Help--|" );
		SetButtonEnable( false );
		Instantiate( Resources.Load("Prefabs/System/Notification") );
		EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + "/help/list", GameString.GetString("NOTIFY_HELP") );
		EL_Singleton<NotificationManager>.GetInstance().SetCloseCompleteDelegate(
			delegate(string result, bool isChangeScene){
				SetButtonEnable( true );
			}
		);
	}

    void OnLoginQuizRewardButton(EX2D_Button button)
    {
        Debug.Log("|--OnTopMenuButton_LoginQuizReward--|");
        SetButtonEnable(false);
        GameObject loginQuizRewardBanner = Instantiate(Resources.Load("Prefabs/LoginQuiz/LoginQuizRewardManager")) as GameObject;
        loginQuizRewardBanner.transform.parent = gameObject.transform.parent.parent.gameObject.transform; //Top_Menu
        loginQuizRewardBanner.transform.localPosition = new Vector3(0f, 0f, -450f);

        // Show is called after the prefab has been instantiated under the root, and the buttons
        // are re-enabled immediately afterwards.
        EL_Singleton<LoginQuizRewardManager>.GetInstance().Show();

        SetButtonEnable(true);
    }
	
	void TopMenuList_CompleteHandler()
	{
	}
	
	void OnMenuSet( EX2D_Button button )
	{
		Debug.Log( "|--OnMenuSet--|" );
	}
	
	void OnCloseButton( EX2D_Button button )
	{
		Debug.Log( "|--OnCloseButton--|" );
		// Closing goes through TopMenu so that destroying the panel and resetting menu_mode to
		// DISABLE happen together.
		EL_Singleton<TopMenu>.GetInstance().TopMenuList_Button_PushBack();
	}

    /**
	 * ユーザーの詳細情報を取得した時に呼び出される。
	 * @param userData ユーザ基本情報。
	 */
    private void OnFriendDetailComplete(int result, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData,
                                            int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, int bestGenreId)
    {
        // A negative result means the request failed. An OK-only network error dialog is shown,
        // the buttons come back when it is dismissed, and no profile is opened.
        if (result < 0)
        {
            Debug.LogError("Fatal error:" + result);
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result,
                (int _result) =>
                {      // ネットワークエラーの場合に呼び出されるデリゲート
                    SetButtonEnable(true);
                }
            );

            return;
        }

        // The profile prefab is instantiated before ProfileManager.Open receives the fetched data.
        // The trailing callback re-enables the buttons when the profile closes.
        GameObject profile = (GameObject)Instantiate(Resources.Load("Prefabs/System/ProfileSelf"));

        EL_Singleton<ProfileManager>.GetInstance().Open(EL_Singleton<PlayersStatus>.GetInstance(), EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData(),
            userData, userStatusData, userQuizRecordDataList, userBattleRecordData, friendFollowingNum, isFollowing, isFollower, pvnRecordDataList, messagePossibility,
                bestGenreId,
            () =>
            {
                SetButtonEnable(true);
            }
        );
    }

	/// <summary>
	/// Covers the back button and six menu buttons. The serial, Google and login-quiz buttons keep
	/// whatever state they already have.
	/// </summary>
	void SetButtonEnable( bool isEnable )
	{
		button_back.ButtonEnable = isEnable;
		button_infomation.ButtonEnable = isEnable;
		button_status.ButtonEnable = isEnable;
		button_present.ButtonEnable = isEnable;
		button_shop.ButtonEnable = isEnable;
		button_option.ButtonEnable = isEnable;
		button_help.ButtonEnable = isEnable;
	}
	
	void OnPressedAchievement( EX2D_Button button )
	{
		// Opens the achievements view straight through the Google Play Games service singleton,
		// without disabling any buttons.
		EL_Singleton<GooglePlayGameService>.GetInstance().ShowAchievements();
	}
}
