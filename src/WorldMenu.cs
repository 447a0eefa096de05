/*
 * Drives the world map menu. Start builds a pressable area object per area when quests are
 * enabled, and sets up a cloth banner with its own 2D and 3D cameras when the banner data lines
 * up. It also chooses the tutorial behaviour. Update runs a small state machine: INIT shows
 * pending event dialogs via the dialog manager or moves to MAIN, and TUTORIAL opens a talk once
 * fading ends. ChangeState turns area buttons on in MAIN and off in every other state except EXIT,
 * which instead hides the login quiz button. Area and banner presses move to EXIT or BANNER_SHOP
 * and hand off to WorldManager, a scene change or the shop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Game.World.Event;

public class WorldMenu : MonoBehaviour
{
	private const float			BG_LIMIT_LEFT = -240.0f;
	private const float			BG_LIMIT_RIGHT = 240.0f;

	[SerializeField]
	GameObject					BG;
	[SerializeField]
	GameObject					WorldMap;
	[SerializeField]
	GameObject					Cloud;

	/// <summary>
	/// Stays empty when quests are disabled. SetTutorialFinger reads element 0, so the finger needs
	/// at least one area.
	/// </summary>
	private List<GameObject>	obj_world_area = new List<GameObject>();
	private GameObject			obj_banner = null;
	private Renderer			renderer_banner_cloth = null;
	private Renderer			renderer_banner_frame = null;
	[SerializeField]
	private EX2D_Button			obj_banner_button = null;
	[SerializeField]
	EX2D_Button					m_loginQuizBtn = null;

	private Camera				camera_banner_2d = null;
	private Camera				camera_banner_3d = null;

	private GameObject			finger = null;

	private Texture2D			m_BannerTexture = null;
	
	private GuildEventDialog m_rankResult = null;

	// イベントダイアログ管理
	Manager m_worldDialogManager = new Manager();

	void Start()
	{
		// BGM変更
		SoundManager soundMan = EL_Singleton<SoundManager>.GetInstance();
		soundMan.Play(SoundManager.BGM.Main);
		
		// エリアボタン生成
		Consts.TUTORIAL_ID			tutorial_id = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		
		bool EnableQuest = EL_Singleton<BottomMenuManager>.GetInstance().CheckButtonEnableQuest();
		if( EnableQuest )
		{
			ArrayList area_list = EL_Singleton<GameManager>.GetInstance().GetAreaDataList();
			for(int i = 0; i < area_list.Count; i++)
			{
				AreaData area_data = (AreaData)area_list[i];
				GameObject area_obj = (GameObject)Instantiate(Resources.Load("Prefabs/World/WorldArea"));
				area_obj.transform.parent = BG.transform;
				area_obj.GetComponent<WorldArea>().SetInfo(i, area_data, OnPressedWorldArea);
				obj_world_area.Add(area_obj);
			}
		}
		
		// バナー表示
		activeBannerIndex            = 0;
		// Banners are only requested once the tutorial has reached COMPLETE. Before that the list is
		// null, so the banner stays hidden.
		List<BannerData> bannerList = ((int)tutorial_id >= (int)Consts.TUTORIAL_ID.COMPLETE) ? EL_Singleton<GameManager>.GetInstance().GetEventBannerList() : null;
		Texture2D[] bannerTextureList = EL_Singleton<GameManager>.GetInstance().GetEventBannerTexture();
		// All four conditions must hold; for example, two banners with only one texture gives
		// false, and the banner button is hidden.
		bool isEventExistence         = EnableQuest && null != bannerList && null != bannerTextureList && bannerTextureList.Length == bannerList.Count;
		if(isEventExistence)
		{
			camera_banner_2d = ((GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"))).GetComponent<Camera>();
			camera_banner_3d = ((GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera3D"))).GetComponent<Camera>();
			SimpleEvent simple_event = camera_banner_3d.gameObject.AddComponent<SimpleEvent>();
			// The banner itself is built only when the SimpleEvent on the 3D camera starts. It
			// sits at the button's viewport height and the right edge of the 3D view, at a depth
			// of minus the camera's z.
			simple_event.onStart += delegate () {
				// ボタンと同じ高さ
				Vector3 screen_pos_ort = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToViewportPoint(obj_banner_button.gameObject.transform.position);
				Vector3 Pos_per = camera_banner_3d.ViewportToWorldPoint(new Vector3(1.0f, screen_pos_ort.y, -camera_banner_3d.transform.position.z));

				// 画角によって見きれないようにxを制限する
				float FIXED_POS_X = 3.8f;
				// Caps x so the banner stays in view; a right edge at 5.2 becomes 3.8, while 3.0
				// is kept.
				Vector3 disp_pos = new Vector3(Mathf.Min(Pos_per.x, FIXED_POS_X), Pos_per.y, 0.0f);

				obj_banner = (GameObject)Instantiate(Resources.Load("Prefabs/World/WorldEventBanner"), disp_pos, Quaternion.identity);
				obj_banner.transform.parent = this.transform;
				renderer_banner_cloth = obj_banner.GetComponentInChildren<ClothRenderer>();
				renderer_banner_frame = obj_banner.GetComponentInChildren<MeshRenderer>();

				// Frees any earlier copy before a new one replaces it, so at most one copy is
				// held.
				Utils.DestroyTexture( ref m_BannerTexture );

				var texture = bannerTextureList[activeBannerIndex];
				m_BannerTexture = (Texture2D)Texture2D.Instantiate( texture ); // アドレスのコピー対策
				renderer_banner_cloth.material.mainTexture                  = m_BannerTexture;
				// The wrap mode is set on the copy, not on the source texture.
				renderer_banner_cloth.material.mainTexture.wrapMode         = TextureWrapMode.Clamp;
			};
		}
		obj_banner_button.gameObject.SetActive(isEventExistence);

		// ログインミッションボタン表示
		m_loginQuizBtn.gameObject.SetActive( false );
		
		// tutorial
		switch(tutorial_id)
		{
			// AREA_OPEN defers to Update, which waits for the fade and then opens a talk. The
			// other listed steps show the finger at once.
			case Consts.TUTORIAL_ID.AREA_OPEN:	// 最初のエリアが解放された
				ChangeState(STATE.TUTORIAL);
				break;
			case Consts.TUTORIAL_ID.AREA:		// エリアを押す
			case Consts.TUTORIAL_ID.BATTLE_1:	// 1戦目終了後
			case Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE:  // ボスとのバトル終了後
				SetTutorialFinger();
				break;
		}
		// ボスイベントダイアログ初期化
		m_worldDialogManager.Initialize();
	}
	void OnDestroy()
	{
		// Both banner cameras were instantiated separately, so they are destroyed here along with
		// the texture copy.
		if(camera_banner_2d != null) Destroy(camera_banner_2d.gameObject);
		if(camera_banner_3d != null) Destroy(camera_banner_3d.gameObject);
		
		Utils.DestroyTexture( ref m_BannerTexture );
	}
	void Update()
	{
		switch(state)
		{
		// When execute returns false, the state goes back to INIT and the check repeats on the
		// next frame. Once no dialogs remain, the menu enters MAIN, which turns on the area
		// buttons.
		case STATE.INIT:
			{
				// ボスイベント確認
				if( m_worldDialogManager.checkRest() )
				{
					// ステートを外部ダイアログ中にする(各メニューボタンを押させないようにする)
					ChangeState( STATE.EXTERNAL_DIALOG );

					// ボスイベント以外は発生前に制限をかける
					if(!m_worldDialogManager.execute(this.gameObject, onDialogExit))
					{
						// ステートを元に戻す
						ChangeState( STATE.INIT );
					}
				}
				else
				{
					ChangeState(STATE.MAIN);
				}
			}
			break;
		case STATE.TUTORIAL:
			// Stays in TUTORIAL each frame until the master fade ends.
			if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
			{
				break;
			}
			// Switching state first keeps later frames from spawning a second talk.
			ChangeState(STATE.TUTORIAL_EXEC);

			GameObject talk = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			talk.transform.parent = transform;
			talk.transform.localPosition = new Vector3(0.0f, 0.0f, -410.0f);

			EL_Singleton<TalkManager>.GetInstance().Open("area_open", gameObject, delegate(){
				SetTutorialFinger();
				
				// Advances the tutorial id by one, then returns to INIT once the progress callback
				// fires.
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId()+1, 0, delegate() {
					ChangeState(STATE.INIT);
				});
			});
		break;
		}
		
		// Banner visibility is recomputed every frame. It shows only when the top menu is DISABLE
		// and m_rankResult is null, and is forced off in EXTERNAL_DIALOG, INIT and LOGIN_QUIZ.
		if(obj_banner != null)
		{
			TopMenu.MENU_MODE top_menu_mode = EL_Singleton<TopMenu>.GetInstance().GetMenuMode();
			renderer_banner_cloth.enabled = (top_menu_mode == TopMenu.MENU_MODE.DISABLE && m_rankResult == null);
			renderer_banner_frame.enabled = (top_menu_mode == TopMenu.MENU_MODE.DISABLE && m_rankResult == null);

			bool isShopShowing = EL_Singleton<ShopManager>.GetInstance() != null;
			if ( (state == STATE.EXTERNAL_DIALOG) || (state == STATE.INIT) || (state==STATE.LOGIN_QUIZ) )
			{
				renderer_banner_cloth.enabled = false;
				renderer_banner_frame.enabled = false;
			}
		}
	}
	private void onDialogExit()
	{
		ChangeState( STATE.INIT );
	}
	
	// tutorial
	private void SetTutorialFinger()
	{
		// Removes any earlier finger so repeated calls leave only one.
		Destroy(finger);
		finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
		
		GameObject area_obj = obj_world_area[0];
		
		finger.transform.parent = area_obj.gameObject.transform;
		finger.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
	}
	
	public enum STATE
	{
		INIT,
		MAIN,
		TUTORIAL,
		TUTORIAL_EXEC,
		EXTERNAL_DIALOG,
		EVENT_DIALOG,
		LOGIN_QUIZ,
		BANNER_SHOP,
		EXIT
	}
	/// <summary>
	/// Starts in INIT, so the first Update checks for pending dialogs.
	/// </summary>
	private STATE state = STATE.INIT;

	/// <summary>
	/// Indexes both the banner texture list and the banner list, which is why Start requires the
	/// two to have equal length.
	/// </summary>
	int activeBannerIndex;
	void OnPressedBanner(EX2D_Button button)
	{
		Debug.Log("OnPressedBanner");

		List<BannerData> bannerList = EL_Singleton<GameManager>.GetInstance().GetEventBannerList();

		switch( bannerList[activeBannerIndex].type)
		{
		case BannerData.LinkType.EventDungeon:
		{
			ArrayList area_list = EL_Singleton<GameManager>.GetInstance().GetAreaDataList();
			if(area_list == null) return;
			// currentAreaId counts from 1, so id 1 selects index 0. Each early return happens
			// before any state change, leaving the menu as it was.
			int Area_id = EL_Singleton<PlayersStatus>.GetInstance().currentAreaId - 1;
			if( area_list.Count <= Area_id ) return;
			AreaData area_data = (AreaData)area_list[ Area_id ];
			if(area_data == null) return;

			ChangeState(STATE.EXIT);

			// Set before InvokeArea, so it is already in place when the area is entered.
			EL_Singleton<GameManager>.GetInstance().immediateOpenEventDungeonId = 1;

			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
			EL_Singleton<WorldManager>.GetInstance().InvokeArea(area_data);
		}
			break;
		case BannerData.LinkType.Gacha:
			ChangeState(STATE.EXIT);

			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
			break;
		case BannerData.LinkType.Tournament:
			ChangeState(STATE.EXIT);

			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
			break;

		case BannerData.LinkType.Shop:
			// BANNER_SHOP falls into ChangeState's default branch and disables the area buttons.
			// The shop's close callback returns to INIT, which checks for dialogs again.
			ChangeState( STATE.BANNER_SHOP );

			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide );

			{
				GameObject dialog = (GameObject)Instantiate( Resources.Load("Prefabs/Shop/ShopContainer") );
				dialog.transform.parent        = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
				dialog.transform.localPosition = new Vector3(0.0f, 0.0f, -450.0f );

				EL_Singleton<ShopManager>.GetInstance().Init(() =>
				{
					ChangeState( STATE.INIT );
				});
			}
			break;
		case BannerData.LinkType.Friend:
			ChangeState(STATE.EXIT);

			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FRIEND_MAIN);
			break;
		}
	}

	void OnPressedWorldArea(AreaData _area_data)
	{
		Debug.Log("OnPressedWorldArea");
		switch((Consts.PROGRESS)_area_data.state)
		{
		case Consts.PROGRESS.LOCKED:
			// なにもしない
			break;
		case Consts.PROGRESS.NEW:
			// A NEW area is set to NORMAL when pressed, and then entered like any other open
			// area.
			_area_data.state = (int)Consts.PROGRESS.NORMAL;
			goto default;
		default:
			if(obj_banner != null)
			{
				obj_banner.SetActive(false);
			}
			iTween.ScaleTo(BG.gameObject, iTween.Hash("scale", Vector3.one * 1.25f, "time", 1.5f) );
			// The target is minus BG's x minus the area's x, and BG's y minus the area's y; BG at
			// (0,0) with an area at (100,50) heads for (-100,-50).
			iTween.MoveTo(BG.gameObject, iTween.Hash("position", new Vector3(-BG.transform.position.x - _area_data.x, BG.transform.position.y - _area_data.y, BG.transform.position.z), "time", 10.0f));
			ChangeState(STATE.EXIT);

			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
			EL_Singleton<WorldManager>.GetInstance().InvokeArea(_area_data);
			break;
		}
	}
	
	void OnPressLoginQuiz()
	{
	        // Keeps the prefab's own y, centres x, and uses z -400.
	        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginQuiz/LoginQuizManager") );
		Vector3 pos    = obj.transform.localPosition;
		obj.transform.parent        = this.transform;
		obj.transform.localPosition = new Vector3(0.0f, pos.y, -400.0f);
		obj.GetComponent<LoginQuizManager>().Setup(OnStartLoginQuiz,OnCompleteLoginQuiz);
	}
	/// <summary>
	/// Entering LOGIN_QUIZ disables the area buttons and hides the banner until the quiz completes
	/// and MAIN is restored.
	/// </summary>
	void OnStartLoginQuiz()
	{
		UpdateLoginQuizBtn();
		ChangeState(STATE.LOGIN_QUIZ);
	}
	void OnCompleteLoginQuiz()
	{
		ChangeState(WorldMenu.STATE.MAIN);
	}
	void UpdateLoginQuizBtn()
	{
		// Shown only when the quiz is active, held and playable. Because visibility already
		// requires playable, the button enabled below is always on whenever it is shown.
		m_loginQuizBtn.gameObject.SetActive( 
					EL_Singleton<PlayersStatus>.GetInstance().IsActiveLoginQuiz && ( 
					EL_Singleton<PlayersStatus>.GetInstance().IsHoldLoginQuiz && 
					EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz 
					));

		bool isPlayable = EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz;
		m_loginQuizBtn.ButtonEnable = isPlayable;

	}
	private void ChangeState(STATE _state)
	{
		// The new state is stored before the side effects, so Update sees it on the next frame.
		state = _state;
		switch(state)
		{
		case STATE.MAIN:
			foreach(GameObject obj in obj_world_area)
			{
				obj.GetComponent<WorldArea>().SetButtonEnable(true);
			}
			UpdateLoginQuizBtn();
			break;
		case STATE.EXIT:
			m_loginQuizBtn.gameObject.SetActive(false);
			break;
		default:
			foreach(GameObject obj in obj_world_area)
			{
				obj.GetComponent<WorldArea>().SetButtonEnable(false);
			}
			break;
		}
	}
}
