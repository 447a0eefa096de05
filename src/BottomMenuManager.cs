/*
 * Drives the bottom navigation bar. It highlights the button for the current menu and greys out or
 * enables buttons according to the player's tutorial step. It also places count and status badges
 * on the buttons and points a tutorial finger at the button the tutorial step maps to.
 * ChangeButtonState must run before RefreshBottomMenuBadge, because it sets each button's
 * ButtonEnable flag and the badge pass only decorates enabled buttons. Pressing a button stores
 * the new menu, asks GameManager for the matching scene and redraws the button sprites, while a
 * mask object follows the network connecting state every frame.
 */
using UnityEngine;
public class BottomMenuManager : EL_Singleton<BottomMenuManager>
{
	protected override void Initialize()
	{
		// CurrentMenu starts as QUEST until Init is called with the menu of the scene that is
		// open.
		CurrentMenu = ID.QUEST;
	}
	/// <summary>
	/// The first six values are used directly as indices into Button and ButtonName, so their order
	/// has to match the serialized Button array; NONE means no target, as in InvokeFinger.
	/// </summary>
	public enum ID
	{
		QUEST,
		TOURNAMENT,
		CARD,
		GACHA,
		FRIEND,
		SHOP,
		NONE,
	}
	public enum BADGE_TYPE
	{
		GACHA,
		FRIEND,
		MAX,
	}

	/// <summary>
	/// Indexed by (int)ID; ChangeButtonState walks its whole length and reads ButtonName at the
	/// same index, so it can hold at most the six entries ButtonName has.
	/// </summary>
	public GameObject[] Button; 	//!< ボタン

	/// <summary>
	/// Base sprite names; "_on" or "_off" is appended to pick the highlighted or normal frame from
	/// each button's own atlas.
	/// </summary>
	private string[] ButtonName = new string[]{ "btn_quest",
												"btn_tournament",
												"btn_card",
												"btn_gacha",
												"btn_friend",
												"btn_shop"
												};			//!< ボタンの名前(アトラス参照用とか)
	/// <summary>
	/// Slot 0 holds the gacha count badge and slot 1 the friend request badge; either stays null
	/// when no badge is due, and both are rebuilt on every refresh.
	/// </summary>
	private GameObject[] Badge;							//!< バッジ

	/// <summary>
	/// At most one finger instance exists; it is destroyed and recreated on each InvokeFinger call.
	/// </summary>
	private GameObject	finger;							//!< チュートリアル用の指

	private ID CurrentMenu;								//!< 現在のメニュー
	
	/// <summary>
	/// Shown and hidden by Update to match NetworkRequestManager's connecting state.
	/// </summary>
	[SerializeField] private GameObject obj_mask;
	////////////////////////////////   guild   ////////////////////////////////
	[SerializeField] private exSprite m_TournamentBadge;
	////////////////////////////////   guild   ////////////////////////////////

	//!< ショップ契約確認画面のバッジ
	[SerializeField] private exSprite[] shopBadge;

	//!< ガチャイベント限定ガチャバッジ
	[SerializeField] private exSprite[] gachaEventBadge;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="_CurrentMenu">現在のシーン</param>
	public void Init( ID _CurrentMenu )
	{
		// The menu is stored first so the right button gets the "_on" frame, and buttons are
		// enabled or disabled before the badge pass, which reads ButtonEnable.
		CurrentMenu = _CurrentMenu;
		ChangeButtonState();
		RefreshBottomMenuBadge();

		// チュートリアル用の指
		RefreshTutorialFinger();
	}

	void Start()
	{
		// できるだけページの下部にボトムメニューを配置する
		if( EL_Singleton<PlayersStatus>.GetInstance().newUI>=1 ){
			Camera UICamera		= EL_Singleton<GameManager>.GetInstance().UICamera;	// UI用カメラ
			Vector3 pos;
			pos				= new Vector3();
			pos.x			= this.transform.localPosition.x;
			pos.y			= -UICamera.orthographicSize + 40.0f;
			pos.y			= Mathf.Max( -362.0f, pos.y );
			pos.z			= this.transform.localPosition.z;
			this.transform.localPosition		= pos;
		}
	}

	void Update()
	{
		// Polled every frame so the mask appears and disappears together with the connection
		// state.
		bool isConecting	= NetworkRequestManager.GetInstance().isConnecting();
		obj_mask.SetActive(isConecting);
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void Refresh()
	{
		// Same as Init without changing the current menu or touching the tutorial finger.
		ChangeButtonState();
		RefreshBottomMenuBadge();
	}

	/// <summary>
	/// バッジ更新
	/// </summary>
	public void RefreshBottomMenuBadge()
	{
		//一度全バッジを削除
		if( Badge != null ){
			// Badges from the previous pass are destroyed so repeated refreshes do not stack
			// duplicates on the buttons.
			for( int i=0; i<Badge.Length; ++i ){
				Destroy( Badge[i] );
				Badge[i] = null;
			}
		}
		
		// Fresh two-slot array, index 0 for gacha and index 1 for friend.
		Badge = new GameObject[2];
		////////////////////////////////   guild   ////////////////////////////////

		//ガチャ
		int FriendPoint		= EL_Singleton<PlayersStatus>.GetInstance().FriendPoint;
		int FriendPointMax = 200;
		// Integer division: 450 friend points give 2, and anything under 200 gives 0, so no gacha
		// badge.
		int	badgeCount		= FriendPoint / FriendPointMax;
		////////////////////////////////////////////////////////////////////
		///// ガチャイベントのガチャ可能なら (現在時刻が限定ガチャ受け付け時間内)
		bool isGachaEvent = false;
		// True only while server time has not passed the event end, the event status is positive
		// and the status is no larger than the number of event badges, so the status can act as a
		// 1-based index into gachaEventBadge.
		if( EL_Singleton<PlayersStatus>.GetInstance().GetServerTimeWithUnixTime() <= EL_Singleton<PlayersStatus>.GetInstance().gachaEventStatusEnd &&
			EL_Singleton<PlayersStatus>.GetInstance().gachaEventStatus > 0 && gachaEventBadge.Length >= EL_Singleton<PlayersStatus>.GetInstance().gachaEventStatus
			  && gachaEventBadge != null && gachaEventBadge.Length>0 ){
			isGachaEvent = true;
		}
		// Relies on ChangeButtonState having set ButtonEnable; a locked gacha button gets no
		// badge.
		if( badgeCount > 0 && Button[(int)ID.GACHA].GetComponent<EX2D_Button>().ButtonEnable )
		{
			Badge[0]						= (GameObject)Instantiate( Resources.Load( "Prefabs/System/Badge" ) );
			Badge[0].transform.parent		= Button[(int)ID.GACHA].transform;
			// When an event gacha badge also sits on the gacha button, the count badge goes to a
			// smaller (0.7) offset spot instead of the usual one above the button.
			if( isGachaEvent )
			{
				Badge[0].transform.localPosition = new Vector3( 22.0f, 23.0f, -10.0f );
				Badge[0].transform.localScale = new Vector3( 0.7f, 0.7f, 1.0f ); ;
			}
			else
			{
				Badge[0].transform.localPosition = new Vector3( 0, 40, -10 );
			}
			// Passes the count and 99 to Badge.SetNumber; Commit on the child sprite font then
			// applies the changed text.
			Badge[0].GetComponent<Badge>().SetNumber( badgeCount, 99 );
			Badge[0].GetComponentInChildren<exSpriteFont>().Commit();
		}

		//友達
		////////////////////////////////////////////////////////////////////
		///// フレンド申請
		int requestNum		= EL_Singleton<PlayersStatus>.GetInstance().MessageTotalNum;
		// MessageTotalNum is the friend badge count; a locked friend button gets none.
		if( requestNum > 0 && Button[(int)ID.FRIEND].GetComponent<EX2D_Button>().ButtonEnable ){
			Badge[1]						= (GameObject)Instantiate( Resources.Load( "Prefabs/System/Badge" ) );
			Badge[1].transform.parent		= Button[(int)ID.FRIEND].transform;
			Badge[1].transform.localPosition		= new Vector3( 0, 40, -10 );
			Badge[1].GetComponent<Badge>().SetNumber( requestNum, 99 );
			Badge[1].GetComponentInChildren<exSpriteFont>().Commit();
		}
	////////////////////////////////   guild   ////////////////////////////////

		// トーナメント
		bool isTournamentEvent		= EL_Singleton<PlayersStatus>.GetInstance().isTournamentEvent;
		bool isButtonEnable			= Button[(int)ID.TOURNAMENT].GetComponent<EX2D_Button>().ButtonEnable;
		// The tournament badge is a pre-placed sprite that is only toggled, not instantiated, and
		// it shows only while a tournament event runs and the button is enabled.
		m_TournamentBadge.gameObject.SetActive( isTournamentEvent && isButtonEnable );

		// ショップ
		if( shopBadge != null && shopBadge.Length>0 ){
			int status		= EL_Singleton<PlayersStatus>.GetInstance().shopStatus;
			// 有効なstatus
			if( 0 < status && status <= shopBadge.Length ){
				for( int i=0; i<shopBadge.Length; i++ ){
					int index			= status - 1;	// ステータスはインデックスに＋１で連番になっているので、代替処理
					if( i==index ){
						shopBadge[i].enabled	= true;
					}
					else{
						shopBadge[i].enabled	= false;
					}
				}
			}
			// 無効なstatus
			else{
				for( int i=0; i<shopBadge.Length; i++ ){
					shopBadge[i].enabled	= false;
				}
			}
		}
		
		// ガチャイベント限定ガチャ
		int gachaStatus		= EL_Singleton<PlayersStatus>.GetInstance().gachaEventStatus;
		// Same 1-based scheme as the shop badges: gachaStatus 1 lights gachaEventBadge[0] and
		// hides the others.
		if( isGachaEvent == true && gachaStatus <= gachaEventBadge.Length ){
			for( int i=0; i<gachaEventBadge.Length; i++ ){
				int index			= gachaStatus - 1;	// ステータスはインデックスに＋１で連番になっているので、代替処理
				if( i==index ){
					gachaEventBadge[i].enabled	= true;
				}
				else{
					gachaEventBadge[i].enabled	= false;
				}
			}
		}
		else{
			for( int i=0; i<gachaEventBadge.Length; i++ ){
				gachaEventBadge[i].enabled	= false;
			}
		}
	////////////////////////////////   guild   ////////////////////////////////
	}

	/// <summary>
	/// チュートリアル用の指
	/// </summary>
	private void RefreshTutorialFinger()
	{
		Destroy( finger );
		finger				= null;

		// Tutorial steps not listed in the switch leave NONE, so no finger is shown.
		ID	id				= ID.NONE;
		Consts.TUTORIAL_ID	tutorialId	= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		int	tutorialIdSub	= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();
		switch( tutorialId )
		{
		// クエスト
		case Consts.TUTORIAL_ID.AREA_OPEN:
		case Consts.TUTORIAL_ID.AREA:
		case Consts.TUTORIAL_ID.BATTLE_1:
		case Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE:
		case Consts.TUTORIAL_ID.EVENT_WIZ_CAT:
			id		= ID.QUEST;
			break;
		// カード
		case Consts.TUTORIAL_ID.CARD_1:
		case Consts.TUTORIAL_ID.CARD_2:
		case Consts.TUTORIAL_ID.CARD_DECK:
		case Consts.TUTORIAL_ID.CARD_POWERUP:
		case Consts.TUTORIAL_ID.CARD_SALE:
		// カード強化追加
		case Consts.TUTORIAL_ID.CARD_EVOL_1:
		case Consts.TUTORIAL_ID.CARD_EVOL_2:
			id		= ID.CARD;
			break;
		// 友達
		case Consts.TUTORIAL_ID.FRIEND:
			id		= ID.FRIEND;
			break;
		// トーナメント
		case Consts.TUTORIAL_ID.TOURNAMENT:
			id		= ID.TOURNAMENT;
			break;
		// トーナメント報酬を受け取ったら、ガチャ
		case Consts.TUTORIAL_ID.TOURNAMENT_CLEAR:
			// ジェム受け取る
			if( tutorialIdSub == 0 ){
				id		= ID.TOURNAMENT;
			}
			// ガチャをする
			else{
				id		= ID.GACHA;
			}
			break;
		}

		// カードの合成操作時
		if( EL_Singleton<EditCardManager>.GetInstance() != null && EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.MIX ){
			id = ID.NONE;
		}

		// 表示
		InvokeFinger( id );
	}

	/// <summary>
	/// 指を付ける
	/// </summary>
	/// <param name="_id"></param>
	public void InvokeFinger( ID _id )
	{
		// 既に指があれば削除
		Destroy( finger );
		finger				= null;

		// 必要なければ、なし
		if( _id == ID.NONE ){
			return;
		}
		// 自分のidなら、なし
		if( _id == CurrentMenu ){
			return;
		}

		// プレハブから指生成
		finger				= (GameObject)Instantiate( Resources.Load( "Prefabs/Tutorial/Finger" ) );

		// idから対象ボタン追跡
		GameObject gameObj			= GetButton( _id );
		// GetButton indexes Button directly, so only the six button IDs can reach this point; NONE
		// has already returned.
		finger.transform.parent		= gameObj.transform;
		finger.transform.localPosition	= new Vector3( 0, 0, -5.0f );
	}

	/// <summary>
	/// ボタンの状態を切り替える
	/// </summary>
	private void ChangeButtonState()
	{
		exSprite pButton;
		for( int i = 0; i < Button.Length;i++ )
		{
			pButton			= Button[i].GetComponent<exSprite>();
			// Only the current menu's button gets "_on": with CurrentMenu CARD (2) it shows
			// "btn_card_on" and the rest "_off"; with NONE every button is "_off".
			if( i == (int)CurrentMenu )
			{
				pButton.SetSprite( pButton.atlas, pButton.atlas.GetIndexByName( ButtonName[i]+"_on"	),false);
				pButton.Commit();
			}
			else
			{	
				pButton.SetSprite( pButton.atlas, pButton.atlas.GetIndexByName( ButtonName[i]+"_off"	),false);
				pButton.Commit();

			}
		}

		// 解放条件記述(書き方がかなり雑なので注意)

		// 『ぼうけん』
		SetButtonEnable( ID.QUEST,				CheckButtonEnableQuest() );
		// 『トーナメント』(トーナメント解放は２段階)
		SetButtonEnable( ID.TOURNAMENT,			CheckButtonEnableTournament() );
		// 『カード』
		SetButtonEnable( ID.CARD,				CheckButtonEnableCard() );
		// 『ガチャ』
		SetButtonEnable( ID.GACHA,				CheckButtonEnableGacha() );
		// 『仲間』
		SetButtonEnable( ID.FRIEND,				CheckButtonEnableFriend() );
	}

	////////////////////////////////////////////////////////////////////
	/// ボトムメニューの解放条件
	////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 『ぼうけん』ボタンが開放されるか
	/// </summary>
	public bool CheckButtonEnableQuest()
	{
		Consts.TUTORIAL_ID id	= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();

		// 解放条件
		if( Consts.TUTORIAL_ID.CARD_1 <= id && id <= Consts.TUTORIAL_ID.CARD_SALE ){
			return false;
		}
		// 解放条件
		if( Consts.TUTORIAL_ID.FRIEND == id ){
			return false;
		}
		// 解放条件
		if( Consts.TUTORIAL_ID.TOURNAMENT == id ){
			return false;
		}
		// 解放条件
		if( Consts.TUTORIAL_ID.TOURNAMENT_CLEAR == id ){
			return false;
		}
		return true;
	}

	/// <summary>
	/// 『トーナメント』ボタンが開放されるか
	/// </summary>
	public bool CheckButtonEnableTournament()
	{
		Consts.TUTORIAL_ID id	= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		int	idSub				= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();

		// チュートリアルが、トーナメントの前
		if( id <= Consts.TUTORIAL_ID.TOURNAMENT_OPEN ){
			return false;
		}
		// 解放条件
		if( Consts.TUTORIAL_ID.CARD_1 <= id && id <= Consts.TUTORIAL_ID.CARD_SALE ){
			return false;
		}
		// 解放条件
		if( Consts.TUTORIAL_ID.FRIEND == id ){
			return false;
		}
		// 解放条件
		if( Consts.TUTORIAL_ID.TOURNAMENT_CLEAR == id && idSub != 0 ){
			return false;
		}
		return true;
	}

	/// <summary>
	/// 『カード』ボタンが開放されるか
	/// </summary>
	public bool CheckButtonEnableCard()
	{
		Consts.TUTORIAL_ID id	= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();

		// 解放条件
		if( id < Consts.TUTORIAL_ID.CARD_OPEN ){
			return false;
		}
		// 解放条件
		if( Consts.TUTORIAL_ID.FRIEND == id ){
			return false;
		}
		return true;
	}

	/// <summary>
	/// 『ガチャ』ボタンが開放されるか
	/// </summary>
	public bool CheckButtonEnableGacha()
	{
		Consts.TUTORIAL_ID id	= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();

		// 解放条件
		if( id <= Consts.TUTORIAL_ID.TOURNAMENT ){
			return false;
		}
		return true;
	}

	/// <summary>
	/// 『仲間』ボタンが開放されるか
	/// </summary>
	public bool CheckButtonEnableFriend()
	{
		Consts.TUTORIAL_ID id	= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		// 解放条件
		if( id <= Consts.TUTORIAL_ID.AREA ){
			return false;
		}
		// 解放条件
		if( Consts.TUTORIAL_ID.CARD_1 <= id && id <= Consts.TUTORIAL_ID.CARD_SALE ){
			return false;
		}
		return true;
	}

	////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////

	/// <summary>
	/// ボタンの開放設定済み
	/// </summary>
	/// <param name="id"></param>
	/// <param name="isEnable"></param>
	public void SetButtonEnable( ID id, bool isEnable )
	{
		// ButtonEnable is the flag RefreshBottomMenuBadge reads, while the grey tint is only the
		// visual side.
		Button[(int)id].GetComponent<EX2D_Button>().ButtonEnable	= isEnable;
		Button[(int)id].GetComponent<exSprite>().color				= isEnable ? Color.white : Color.gray;
		Button[(int)id].GetComponent<exSprite>().Commit();
	}

	/// <summary>
	/// メニューが押されたとき
	/// </summary>
	/// <param name="button"></param>
	private void OnMenuPressed( EX2D_Button button )
	{
		// Matches on the pressed button's GameObject name, so renaming a button in the scene stops
		// its press from changing scene; unknown names only redraw the buttons.
		switch( button.name )
		{
		case "Quest":		//!< ｸｴｽﾄ
			CurrentMenu	= ID.QUEST;
			EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.WORLD );
			break;
		case "Tournament":		//!< ﾄｳﾅﾒﾝﾄ
			CurrentMenu	= ID.TOURNAMENT;
			// The tournament button opens the GUILD_MAIN scene.
			EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.GUILD_MAIN );
			break;
		case "Card":		//!< Card
			CurrentMenu	= ID.CARD;
			EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.CARD_MAIN );
			break;
		case "Gacha":		//!< ｶﾞﾁｬ
			CurrentMenu	= ID.GACHA;
			EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.GACHA_MAIN );
			break;
		case "Friend":		//!< Friend
			CurrentMenu	= ID.FRIEND;
			EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FRIEND_MAIN );
			break;
		case "Shop":		//!< Shop
			CurrentMenu	= ID.SHOP;
			EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.SHOP_MAIN );
			break;
		default:
			break;
		}
		// Redraws the sprites so the new menu shows "_on"; badges and the finger are not refreshed
		// here.
		ChangeButtonState();
	}

	private GameObject GetButton( ID id )
	{
		return Button[(int)id];
	}
	
}
