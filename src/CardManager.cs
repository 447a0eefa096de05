/*
 * Runs the card-list scene as a singleton: it holds the player's cards, the current screen mode
 * (list, deck, mix, evolve, sell) and the per-mode selection arrays, and it loads card images in
 * stages. Init builds the scene once and later calls only reset the mode and limits.
 * CardManagerNetworkRequest_UserCardData fetches the card list once; later calls rebuild from the
 * cached list. DelegateUserCardList stores the list and calls InitCardIconPage(true), which sets a
 * load range and starts the small-image pass. The small-image pass then chains to
 * loadMiddleImageDeck or the middle-image pass, whose callback finally runs the stored completion
 * action. Each pass drops textures outside the kept set so memory stays bounded, and each network
 * failure offers a retry or a jump to the fatal scene.
 */
using System;
using System.Collections;
using UnityEngine;
//using CardData;


/// <summary>
/// カードリストシーンのマネージャークラス
/// </summary>
public partial class CardManager : EL_Singleton<CardManager>
{
	/// <summary>
	/// Sizes m_newDeckImage and m_deckSet, so the deck holds exactly this many slots.
	/// </summary>
	private static readonly int		DECK_CARD_LIMIT	= 5;				//デッキの枚数

	private System.Action			m_loadImageDelegate			= null;
	private int						m_cardPageMoveLR			= 0;	// ページスクロール方向
	/// <summary>
	/// Set true by both page-move methods and read through isTouchLocked; the shown code never
	/// clears it.
	/// </summary>
	private bool					m_touchLock					= false;// タッチロックフラグ
	private GameObject				cardsHitShadow				= null;	//重複カードの選択解除Window
	private GameObject[]			DropBoxHeaderfont			= null;	//ドロップボックスのヘッダー文字GameObject
	private GameObject				DropBoxBackObj				= null;	//カードスクリーン(白)
	private bool					isCardSortInit				= false;

	///------------------------------------------------------
	/// 外部にアクセスさせないデータ構造群
	///------------------------------------------------------
	private bool					CARDLIST_IsACTION			= true;		// 【Action検知】カードリストの通信が通っているかの判定フラグ
	/// <summary>
	/// Only set, by MenuAction; no shown code reads it.
	/// </summary>
	private bool					IsForMenuAction;						// 【強制Action】カードの状態を初期化
	/// <summary>
	/// Holds one of the CARD_MODE_* values below and is written only through SetMode.
	/// </summary>
	private int						CARD_MODE;								// カードシーンの現在のモード
	
	/// <summary>
	/// カードのモード
	/// </summary>
	public const	int			CARD_MODE_MENULIST		= 0;				   // リスト画面のモード
	public const	int			CARD_MODE_SETDECK		= 1;				   // デッキ登録画面のモード
	public const	int			CARD_MODE_MIX			= 2;				   // 合成画面のモード
	public const	int			CARD_MODE_EVOL			= 3;				   // 進化画面のモード
	public const	int			CARD_MODE_SELL			= 4;				   // 売却画面のモード

	/// <summary>
	/// 各画面で扱えるカードの枚数
	/// </summary>
	private const	int			MIX_CARD_LIMIT			= 9;				   // 合成
	private const	int			EVOL_CARD_LIMIT			= 9;				   // 進化
	private const	int			SELL_CARD_LIMIT			= 10;				   // 売却
	
	/// <summary>
	/// カードシーンのUI階層
	/// </summary>
	private const	float		LAYER_5	= -200.0f;							// 前面
	/// <summary>
	/// Z depths returned by GetImageLayer; negative values are labelled front and positive ones
	/// back, and CardBackObj sits at 400, behind all of them.
	/// </summary>
	private const	float		LAYER_4	= -100.0f;							// 前面
	private const	float		LAYER_3	=	   0.0f;							// 標準
	private const	float		LAYER_2	=  100.0f;							// 背面
	private const	float		LAYER_1	=  200.0f;							// 背面
	private const	float		LAYER_0	=  300.0f;							// 背面

	/// <summary>
	/// シーンの各GameObject
	/// </summary>

	/// <summary>
	/// カードスクリーン(白)
	/// </summary>
	public	GameObject		CardBack;
	private GameObject		CardBackObj;

	/// <summary>
	/// カードメニュー
	/// </summary>
	public	GameObject		CardMenuList;
	private GameObject		CMLobj;

	/// <summary>
	/// カードメニューコンテナ
	/// </summary>
	public	GameObject		CardMenuListContainer;
	private GameObject		CMLContainerObj;

	/// <summary>
	/// リストアイコン
	/// </summary>
	public	GameObject		CardListCards;
	private GameObject		CardListCardsObj;
	/// <summary>
	/// The two icon pages that InitCardIconPage fills side by side and offsets by 600 units when
	/// the current page is odd.
	/// </summary>
	private GameObject[]	m_cardListPage	= new GameObject[2];					//カードリストアイコン

	/// <summary>
	/// カードの状態
	/// </summary>
	private readonly int	SKILL_TYPE_INVALID		= 20;						// カードのスキルタイプ非選択時の値

	// カード
	private GameObject[]	cards					= null;						// カードData格納変数
	private bool			IsListMove				= false;					// リストの動き判定
	private int     		CardsLimit				= 999;						// カードの最大所持枚数
	/// <summary>
	/// Returned by getCardsCount and used by GetPagerLimit and the deck-order sync loop as the
	/// highest valid m_cardInfoList index.
	/// </summary>
	private int 			CardsCount				= 0;						// 現在のカード所持枚数

	// アイコンの読み込みをページ単位から複数ページ単位に変更（引数）
	private readonly int	LOAD_ICON_PAGES			= 4;						// 一度に読み込むページの数
	
	// カード送りのページ
	private int				ListPage				= 0;
	/// <summary>
	/// The small-image pass keeps small textures for the whole block of LOAD_ICON_PAGES pages that
	/// contains this page.
	/// </summary>
	private int				m_prevListPage			= 0;
	/// <summary>
	/// Cards per page; several offsets in InitCardIconPage use the literal 15 for the same size.
	/// </summary>
	private int				PageCardsLimit			= 15;						// カードの最大両スロット数
	
	private int				UserMoney				= 0;						// ユーザの今の所持金

	/// <summary>
	/// カードテクスチャ配列
	/// </summary>
	public Texture2D[]		evol_sozai_textureArray					= new Texture2D[8];
	private Texture2D[]		evolafter_middle_textureArray			= new Texture2D[1];
	private Texture2D[]		evolafter_big_textureArray				= new Texture2D[1];
	private Texture2D[]		CardsMiddleTex_Dump 					= new Texture2D[9];
	private int[]			CardsRaceDump = new int[9];

	/// <summary>
	/// Set before each middle-image request so imageDelegate_M2 can repeat that request after an
	/// error.
	/// </summary>
	private System.Action	m_retryLoadMiddleImage					= null;

	/// <summary>
	/// Card info indexed from 1 in the sync loop and in every load-range loop; CheckIndex rejects
	/// index 0.
	/// </summary>
	public CardInfo[]		m_cardInfoList							= null;

	/// <summary>
	/// カードデータ配列
	/// </summary>
	private int				m_loadCardID							= 0;	// カード画像読み込み用ID
	private bool			m_refreshIcon							= false;// 一覧画面に戻ったときのカード画像更新リクエストフラグ

	private MiddleImageLoadType	m_middleLoadType;								// カード詳細画像の読み込みタイプ

	private TextureLocalCache	m_mixBaseTexture						= null;	// 合成ベース画像
	private TextureLocalCache	m_evolBaseTexture						= null;	// 進化ベース画像

	LocalTexture[]		 m_newDeckImage = new LocalTexture[DECK_CARD_LIMIT];	// デッキのカード画像
	
	private bool				IsSortStart			 = false;					//ソートするか否か
	private bool				m_isSortStart		 = false;					//ソートするか否か
	private GameObject			m_sortDialog		 = null;					//ソートダイアログ
	private bool				m_ascending			 = false;					//昇順/降順
	
	//int sort用定数
	private int					m_sortMode			= 0;
	
	private GameObject			m_pictBookMain		= null;					//詳細画像GameObject

	private GameObject[]		dropbox_parts;
	private Vector3[]			dropbox_pos_before	= new Vector3[5];
	private Vector3[]			dropbox_pos_after	= new Vector3[5];
	private int					dropbox_remove_pos	= 0;
	
	/// <summary>
	/// カードページャー
	/// </summary>	
	private GameObject		PagerArrowL;
	private GameObject		PagerArrowR;
	public  GameObject		PagerContainer;
	private GameObject		PagerContainerObj;
	private PagerButtonContainer m_pagerContainerCtrl = null;
	
	/// <summary>
	/// ドロップボックス更新ボタン
	/// </summary>
	private GameObject		SubmitButtonObj;
	private GameObject		SubmitButtonGUIObj;

	/// <summary>
	/// デッキのドロップボックス
	/// </summary>
	public GameObject		DropBox;
	private GameObject		DropBoxObj;
	public GameObject		DropBoxContainer;
	private GameObject		DropBoxContainerObj;
	private GameObject[]	DropBoxcards;
	private GameObject[]	DropBoxcards_back;
	
	/// <summary>
	/// ロード時のパーティクル
	/// </summary>
	private GameObject[]	Particles;

	// 初期化after実行フラグ
	private bool			IstInitExec = false;

	// カードデータ
	private ArrayList		userCardList;

	// 合成シーンのベース用カードデータ
	private ArrayList		BeforeMixCardData;
	
	// 合成結果のカードデータ
	private ArrayList		AfterMixCardData;
	/// <summary>
	/// Start index, count and direction of the image load window, written only by setLoadImageRange
	/// and read by both image passes.
	/// </summary>
	private int				m_loadImageTop = 0;
	private int				m_loadImageNum = 30;
	private bool			m_loadPageNext = true;

	// 進化結果のカードデータ
	private ArrayList		afterlevelData;

	// 進化後の大きい画像
	private Texture2D		afterEvoltex_big;

	// 進化後の普通の画像
	private Texture2D		afterEvoltex_middle;

	// 売却した際の音フラグ
	private bool			SELL_SOUND				= false;

	// リストの背景
	private GameObject		CardListBack_Obj		= null;

	// 送信ボタンの状態定数
	private int m_submitButtonState = 0;

	// DropBoxに置いたパラメータ格納用
	private GameObject		param_text	= null;

	// 強化でレベルが上がる前のパラメータObj
	private GameObject		mix_exp_param_text	= null;

	// 進化開始時に、全体を隠す暗転処理用
	private bool			IsRedTrans			= false;

	// 【画像のないシーン番号】
	// 背景カード 2000〜2999
	// 進化前カード 3000〜4000
	private GameObject		scene_obj 			= null;

	//別サーバーにいってるかどうか
	private bool			IsSubmitAndBack		= false;

	//別サーバーにいく前に見てたのがカードリストだったかどうか
	public int				MenuModeDump		= 0;

	// M1~M3のいずれのロードをするか
	private	int				m_loadMode			= 0;

	// |-------------ページ送りで使用
	// total = count / pageMax
	// pageMax <= listPage チェック

	// 今すでにあるアイコン画像を維持し、もう一つのCardListCards（Pager）に新しいアイコンを読み込む
	private bool							ListPageUpdate						= false;			// CardListCards（次ページ）の生成フラグ
	private bool							IsCardListMove						= false;			// ページのスクロール中のフラグ
	
	// |--------------カードステータス画面で使用
	private GameObject				cardStatusWindow			= null;		// カードの状態画面

	public Texture2D[]				StatusView_textureArrayBig		= new Texture2D[1];
	public Texture2D[]				StatusView_textureArrayMiddle	= new Texture2D[1];
	
	private int						status_view_id				= 0;							// カードステータス画面で使用するカードのID
	private bool					IS_CARDSTATUSVIEW			= false;						// ステータス画面表示中フラグ
	
	// |--------------三連タップ防止処理変数格納用
	private bool					IsRendaSafe = false;			// 三連タップを防止するための

	// |--------------カードが動いているか否か
	public	bool					IsCardMove					= false;

	// |--------------ドキュメントの変数格納用
	public	bool					IsParticles					= false;	// パーティクル
	// |----------------------------------------------

	// ドロップボックスの座標指定
	private Vector3			m_deckCardDropBoxPos = new Vector3();

	// --- デッキ編成シーン専用 ---
	private int				m_curDeckNo = 0;
	/// <summary>
	/// Checked by cardId against m_cardInfoList[i].id in the small-image pass, so cards placed in
	/// the local deck keep or load their icons.
	/// </summary>
	private LocalDeckSet[]	m_deckSet = new LocalDeckSet[DECK_CARD_LIMIT];

	private bool			m_isLocalDeckChange = false;
	private bool			m_isDeckCostOver	= false;
	private bool			m_isBackEnable		= true;

	private int				m_deckCostLimit		= 0;



	// --- 進化用 ---
	//ドロップボックス用
	private int[]				EvolSet							= new int[9];
	private string[]			beforeEvolCardsMiddleName_dump	= new string [9];
	/// <summary>
	/// Slot 0 marks the evolve base card, whose middle texture the middle-image pass never drops.
	/// </summary>
	private int[]				EvolSetCardID					= new int[9];
	private int					EvolBase_CardID					= 0;

	//ベースカード用
	private ArrayList			EvolSozaiList_CardID;
	
	//進化後のカードのコスト
	private int					evol_base_cost;
	private EvolCardParam[]		EvolSetCardParam				= new EvolCardParam[9];

	//クエストの暗転フェード関係
	//(進化素材や進化カード絵の画像の読み込み判定)
	public bool					EVOL_IMAGE_LOAD_COMPLETE;

	//進化用ページ変数							(ex.クルアーンインクルー/Lv.5/HP:323/ATK:123)
	private string				after_evol_cardname				= string.Empty;
	
	//進化Effect再生中フラグ
	private int					dump_evol_before_count;
	private bool				IsCardEvolEffect;										// 進化エフェクト再生の判定フラグ
	
	//進化用画像読み込み用判定
	private bool				IS_EVOL_SUBMIT_OK								= false;
	private bool				Is_BEFORE_EVOL_IMAGE_MIDDLE_REQUEST				= false;
	private bool				BEFORE_EVOL_IMAGE_MIDDLE_COMPLETE				= false;
	private bool				AFTER_EVOL_IMAGE_MIDDLE_COMPLETE				= false;
	private bool				AFTER_EVOL_IMAGE_BIG_COMPLETE					= false;
	private bool				Is_AFTER_EVOL_IMAGE_BIG_REQUEST					= false;
	private int					m_evolCardID									= 0;

	//進化前　＆　進化後のカードの名前受け取りdump用変数
	private string				evolbigImagename_dump							= string.Empty;
	private string				evolMiddleImagename_dump						= string.Empty;

	//進化合成のカードの最大枚数
	private int					evol_subcount_full_dump;




	// 合成用 -----------------------------------------------------------
	private int[]			MixSet								= new int[9];
	/// <summary>
	/// Slot 0 marks the mix base card; the middle-image pass compares it with the card's id field,
	/// not cardID.
	/// </summary>
	private int[]			MixSetCardID						= new int[9];
	private int				MixBase_CardID 						= 0;
	
	//ベースカード用
	private ArrayList		MixSozaiList_CardID;

	//ベースカードのコスト
	private	int				mix_base_cost;

	//ドロップボックスに置くボタンの状態。素材をおいたら素材追加。ベースカードたたいたら解除。
	private bool			IsMixAction;

	//カードを1枚でも素材として使用したかどうかの判定
	private int				subcount_dump;

	//素材の経験値総計
	private int				mix_sozai_total_exp;

	//合成用ページ変数
	private int				dump_mix_before_count;
	public string[]			beforeMixCardsMiddleName_dump		= new string [9];

	// 合成方法
	private int				MIX_MODE;



	// 売却用 -----------------------------------------------------------
	//ドロップボックス用
	private int[]			SellSet							= new int[SELL_CARD_LIMIT];
	private int[]			SellSetCardID					= new int[SELL_CARD_LIMIT];

	//売却ボタン用
	private ArrayList		SellCardList_CardID;

	//ドロップボックスから1枚でもカードを外すと自分で押す押さないを選択。売却ボタン使用可能。ベースカードたたいても解除
	private bool			IsSellAction;

	//売却額の合計
	private int				totalCardsSellPrice;



	/// <summary>
	/// タッチロック中かどうか
	/// </summary>
	public bool isTouchLocked()
	{
		// Becomes true once a page move starts.
		return m_touchLock;
	}

	/// <summary>
	/// メニューからの強制Action
	/// </summary>
	public void MenuAction()
	{
		IsForMenuAction = true;
	}

	// userの最大所持カードを設定
	public int setCardsLimit()
	{
		// Pulls the limit from PlayersStatus on every call, so the cached value follows the
		// player's current maximum.
		CardsLimit = EL_Singleton<PlayersStatus>.GetInstance().UserMaxCard;
		return CardsLimit;
	}

	// 現在のカード所持枚数
	public int getCardsCount()
	{
		return CardsCount;
	}

	// ユーザの所持金を設定
	private int setUserMoney()
	{
		UserMoney = EL_Singleton<PlayersStatus>.GetInstance().Money;
		return UserMoney;
	}

	// カードのインデックスが有効か
	public bool CheckIndex(int no)
	{
		// Rejects index 0 and anything at or past the array end, which matches the loops that
		// treat slot 0 as unused; a null m_cardInfoList throws here.
		if(m_cardInfoList.Length <= no || no == 0)
		{
			return false;
		}
		return true;
	}

	public int GetCardsUniqueID(int no)
	{
		// This and the getters below index m_cardInfoList directly, so callers must pass an index
		// that CheckIndex or isEnableIndex accepts; an out-of-range index throws
		// IndexOutOfRangeException.
		return m_cardInfoList[no].id;
	}

	public int GetCardsTypes(int no)
	{
		return m_cardInfoList[no].type;
	}

	public int GetCardsRaritys(int no)
	{
		return m_cardInfoList[no].rarity;
	}

	public int getCardsCosts(int no)
	{
		return m_cardInfoList[no].cost;
	}

	public int GetCardsRace(int no)
	{
		return m_cardInfoList[no].race;
	}

	public int getCardsNEWs(int no)
	{
		return m_cardInfoList[no].isNew;
	}

	public int getCardsNowLvExp(int no)
	{
		return m_cardInfoList[no].nowExp;
	}

	public int getCardsLVs(int no)
	{
		return m_cardInfoList[no].nowLv;
	}

	public int getCardsMaxLVs(int no)
	{
		return m_cardInfoList[no].maxLv;
	}

	public int getCardsATKs(int no)
	{
		return m_cardInfoList[no].attack;
	}

	public int getCardsHPs(int no)
	{
		return m_cardInfoList[no].nowHp;
	}

	public int getCardsFavorite(int no)
	{
		return m_cardInfoList[no].favorite;
	}

	public int GetCardsSkillTypes(int no)
	{
		return m_cardInfoList[no].skillTypeSP;
	}

	public int getCardsEvolNextID(int no)
	{
		return m_cardInfoList[no].evolNextID;
	}

	public int getCardsEvolMax(int no)
	{
		return m_cardInfoList[no].evolMax;
	}

	public int getCardsEvolNum(int no)
	{
		return m_cardInfoList[no].evolNo;
	}

	public int getCardsEvolPalam(int no)
	{
		return m_cardInfoList[no].evolParam;
	}

	public int getCardsSellPalam(int no)
	{
		return m_cardInfoList[no].sellParam;
	}

	public int getCardsMixParam(int no)
	{
		return m_cardInfoList[no].mixParam;
	}

	public int GetDeckParam(int no)
	{
		// Reads deck order slot 0 only; the sync loop in CardManagerNetworkRequest_UserCardData
		// writes the same slot.
		return m_cardInfoList[no].getDeckOrder(0);
	}

	public bool isEnableIndex(int no)
	{
		// Unlike CheckIndex this accepts index 0.
		return m_cardInfoList.Length > no;
	}

	// 次のレベルまでの残り経験値
	private int getNextRestExp(int no)
	{
		// Experience still needed to level up, or 0 at max level; e.g. nextExp 500 and totalExp
		// 420 give 80.
		int exp = 0;
		if(getCardsLVs(no) < getCardsMaxLVs(no))
		{
			exp = m_cardInfoList[no].nextExp - m_cardInfoList[no].totalExp;
		}
		return exp;
	}

	// 現在のレベルで得た経験値
	private int getNextTotalExp(int no)
	{
		int exp = 0;
		if(getCardsLVs(no) < getCardsMaxLVs(no))
		{
			// Experience gained inside the current level, or 0 at max level; e.g. totalExp 420 and
			// nowExp 300 give 120.
			exp = m_cardInfoList[no].totalExp - m_cardInfoList[no].nowExp;
		}
		return exp;
	}

	// 現在のレベルで必要な経験値
	private int getNextMaxExp(int no)
	{
		int exp = 0;
		if(getCardsLVs(no) < getCardsMaxLVs(no))
		{
			// Experience span of the current level, or 0 at max level; with the numbers above, 500
			// − 300 = 200, so progress reads 120 of 200.
			exp = m_cardInfoList[no].nextExp - m_cardInfoList[no].nowExp;
		}
		return exp;
	}

	private bool getSortButton()
	{
		return m_isSortStart;
	}

	public void setSortButton(bool isSort)
	{
		m_isSortStart = isSort;
	}

	private void OnDestroy()
	{
		// Releases non-deck card textures first, then drops the references to deck and base images
		// so they can be collected.
		ReleaseAllTexture();
		for(int i=0; i<m_newDeckImage.Length; i++)
		{
			m_newDeckImage[i] = null;
		}
		m_mixBaseTexture = null;
		m_evolBaseTexture = null;
	}

	/// <summary>
	/// デッキに入っていないカードの画像を解放
	/// </summary>
	public void ReleaseAllTexture()
	{
		// Returns without doing anything before the card list has been received.
		if(userCardList == null)
		{
			return;
		}

		// デッキに入っているカードID
		ArrayList deckIds = new ArrayList();
		// First gathers the cardId of every card in a deck, because several list entries can share
		// one cardId.
		foreach(UserCardData ud in userCardList)
		{
			if(ud.deckOrder != 0)
			{
				deckIds.Add(ud.cardId);
			}
		}

		foreach(UserCardData ud in userCardList)
		{
			bool isDeck = false;
			if(ud == null)
			{
				continue;
			}
			if(ud.deckOrder != 0)
			{
				continue;
			}
			// Skips a non-deck entry whose cardId matches a deck card, since that texture may
			// still be shown in the deck.
			for(int i=0; i<deckIds.Count; i++)
			{
				if(ud.cardId == (int)deckIds[i])
				{
					isDeck = true;
					break;
				}
			}
			if(isDeck)
			{
				continue;
			}
			ud.ReleaseAllTexture();
		}
	}

	public Texture2D getMiddleTexDump(int in_num)
	{
		// Indexes a 9-slot array, so in_num must be 0–8.
		Debug.Log("in_num : " + in_num.ToString());
		return CardsMiddleTex_Dump[in_num];
	}

	public int getCardsRaceDump(int in_num)
	{
		return CardsRaceDump[in_num];
	}

	/// <summary>
	/// UI階層のZ座標を取得
	/// </summary>
	public float GetImageLayer(int in_layerLevel)
	{
		// Maps levels 0–5 to LAYER_0…LAYER_5; any other level returns 0.0f, which is the same
		// depth as LAYER_3.
		float layer = 0.0f;
		if(in_layerLevel == 0)
		{
			layer = LAYER_0;
		}
		if(in_layerLevel == 1)
		{
			layer = LAYER_1;
		}
		if(in_layerLevel == 2)
		{
			layer = LAYER_2;
		}
		if(in_layerLevel == 3)
		{
			layer = LAYER_3;
		}
		if(in_layerLevel == 4)
		{
			layer = LAYER_4;
		}
		if(in_layerLevel == 5)
		{
			layer = LAYER_5;
		}
		return layer;
	}

	public void setInitExec(bool _param)
	{
		IstInitExec = _param;
	}

	/// <summary>
	/// カードデータ初期化処理
	/// </summary>
	public void Init()
	{
		// Unloads unused assets first, so assets no longer referenced are freed before the scene
		// is rebuilt.
		Debug.Log("CardManager Init");

		// 不要なキャッシュを切る
		Resources.UnloadUnusedAssets();

		// BGM
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);

		// カード画面初期化
		if(IstInitExec == false)
		{
			// Set before building, so a second Init only resets the mode until setInitExec(false)
			// is called.
			IstInitExec = true;
			
			// アクションバー（トップメニュー）を開いた状態での初期化だった場合を想定
			EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(false);

			// Clears local deck changes and destroys any old list and drop box before the new
			// container is instantiated.
			LocalDeckChangeParamClear();
			CardList_Destroy();
			DropBox_Destroy();

			// カードモードの登録
			SetMode(CARD_MODE_MENULIST);
			Debug.Log("Mode:"+GetMode());
			
			CMLContainerObj = (GameObject)Instantiate(CardMenuListContainer);
			CMLContainerObj.transform.position = this.gameObject.transform.position;
			CMLContainerObj.transform.parent = this.gameObject.transform;
			// The white background is created only once and is reused by later rebuilds.
			if(CardBackObj == null)
			{
				CardBackObj = (GameObject)Instantiate(CardBack);
				// Z of 400 places the background behind every LAYER_* depth.
				CardBackObj.transform.position = new Vector3(
					this.gameObject.transform.position.x,
					this.gameObject.transform.position.y,
					400.0f
				);
				CardBackObj.transform.parent = this.gameObject.transform;
			}
			createMenu();

			// CardTutorialの開始
			EL_Singleton<CardTutorial>.GetInstance().TutorialStartCheck();

		}
		else
		{
			// Skips all object creation; the resets below still run on both paths.
			SetMode(CARD_MODE_MENULIST);
		}

		// Runs on every Init, so sell selections, the duplicate-card window, money and the card
		// and cost limits are refreshed each time.
		SellParamInit();
		DeleteCardsHitShadow();

		// ユーザの所持金取得 
		setUserMoney();
		
		// userの最大所持カードを取得
		setCardsLimit();
		setDeckCostLimit();
	
	}


	private void SetMode(int in_mode)
	{
		// Callers are expected to pass one of the CARD_MODE_* constants; the value is not checked.
		CARD_MODE = in_mode;
	}

	// カードシーンのモード取得
	public int GetMode()
	{
		return CARD_MODE;
	}

	public int GetPagerLimit()
	{
		//5枚目のカードは空スロットを表示しないため、5枚はもったいなので出さないようにする。
		int no = getCardsCount();
		// Counts one card fewer when there are more than 5; the division happens in integers
		// before Ceil, so 32 cards give 31 / 15 = 2.
		if (getCardsCount() > 5) no--;

		//デッキの5枚分を引いた状態で、残りのリスト枚数を算出し、切り替えを求める。
		float	cardsNum = Mathf.Ceil((float)(no/PageCardsLimit));
		int		pager = (int)cardsNum;
		return pager;
	}

	/// <summary>
	/// ページカード送り：次
	/// </summary>
	public void CardList_NextPage()
	{
		// Locks touch, then passes the pager limit as the list page before starting the forward
		// move.
		m_touchLock = true;
		setListPage(GetPagerLimit());
		movePageNext(1);
	}

	/// <summary>
	/// ページカード送り：前
	/// </summary>
	public void CardList_BackPage()
	{
		m_touchLock = true;
		// Page 0 is passed as the list page before starting the backward move.
		setListPage(0);
		movePageNext(0);
	}

	// カードリストの破壊
	private void CardList_Destroy()
	{
		// Destroy accepts a null reference, so this also runs before any container exists.
		Destroy(CMLContainerObj);
	}

	// 画像の読み込み範囲を設定
	private void setLoadImageRange(int top, int num, bool isNext)
	{
		// The window is read later by both image passes, so it must be set before a pass starts.
		m_loadImageTop = top;
		m_loadImageNum = num;
		m_loadPageNext = isNext;
	}

	/// <summary>
	/// ユーザーカードデータの初期化
	/// </summary>
	public void InitCardIconPage(bool isLoad = false)
	{
		// 画像を貼りたいページ
		int page = ListPage > GetPagerLimit() ? GetPagerLimit() : ListPage;

		// The page is clamped to GetPagerLimit. With isLoad the icons are sorted and loaded;
		// otherwise even pages fill slot 0 with themselves, and odd pages fill slot 0 with the
		// page before.
		if(isLoad)
		{
			sortObject();
			isCardSortInit = true;
			// M1:現在のCardListCardsの画像を先読みし、PagerContainerは空表示
			setLoadImageRange((page/LOAD_ICON_PAGES)*LOAD_ICON_PAGES * 15, PageCardsLimit * LOAD_ICON_PAGES, true);
			// The window starts at the first card of the 4-page block; e.g. page 5 gives
			// (5/4)*4*15 = 60 with 60 cards, and GoCardListInit runs after the whole load chain
			// ends.
			CardManagerNetworkRequest_UserCardImageData_S(GoCardListInit);
		}
		else if(page%2 == 0)
		{
			// 通常の
			setCardIconPage(0, (page + 0) * 15);
			// E.g. page 2 puts cards from index 30 in slot 0 and from 45 in slot 1.
			setCardIconPage(1, (page + 1) * 15);

		}
		else
		{
			// 今いるページの1つ前から取ってくる
			setCardIconPage(0, (page - 1) * 15);
			// E.g. page 3 puts cards from index 30 in slot 0 and from 45 in slot 1.
			setCardIconPage(1, (page - 0) * 15);

			// カードのアイコンを左へ600移動
			m_cardListPage[0].transform.localPosition
				= new Vector3(-600.0f, m_cardListPage[0].transform.localPosition.y, m_cardListPage[0].transform.localPosition.z);
			// Slot 0 moves to −600 and slot 1 to 0, so the current odd page is the one shown.
			m_cardListPage[1].transform.localPosition
				= new Vector3(  0.0f, m_cardListPage[1].transform.localPosition.y, m_cardListPage[1].transform.localPosition.z);
		}
	}

	public void CardManagerNetworkRequest_UserCardData()
	{
		// False only after DelegateUserCardList has succeeded once, so later calls copy deck order
		// from userCardList by id and rebuild without a request.
		if(CARDLIST_IsACTION == false)
		{
			for(int i=1;i<=getCardsCount();i++)
			{
				foreach(UserCardData d in userCardList)
				{
					if(m_cardInfoList[i].id == d.id)
					{
						m_cardInfoList[i].setDeckOrder(d.deckOrder, 0);
						break;
					}
				}
			}
			GoCardListInit();

			InitCardIconPage();
			return;
		}
		// First call: request the card list from the network; the result arrives in
		// DelegateUserCardList.
		NetworkRequestManager.GetInstance().requestUserCardList(AbstractNetworkAction.userId, new NetworkRequestManager.UserCardListDelegate(DelegateUserCardList));
	}


	/// <summary>
	/// カード一覧取得リクエスト
	/// </summary>
	private void DelegateUserCardList(int result, ArrayList list)
	{	
		// A negative result opens the error dialog; GOTOP moves to the fatal scene and any other
		// button repeats the whole request.
		if(result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog
			(
				(int)DialogManager.NETWORK_REQUEST_MESSAGE.REQUEST_CARD_INFO,			// 通信のメッセージタイプ
				result,																	// レスポンスリザルト
				(_result) =>															// リトライするか選択する
				{
					if(_result == (int)DialogManager.NETWORK_RESULT_BUTTON.GOTOP)
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
					else
					{
						CardManagerNetworkRequest_UserCardData();
					}
				}
			);
			return;
		}

		Debug.Log("|--DelegateUserCardList--|");

		// Cleared only on success, so a failed request keeps the next call on the network path.
		CARDLIST_IsACTION = false;

		// userCardListのインスタンスを取得
		NetWorkRequestDelegateToUserCardListSet(list);

		// ユーザーのカード情報の初期化
		UserCardData_Set();

		// カードアイコンデータのUV座標を設定
		InitCardIconPage(true);
		
		Debug.Log("Ccount:" + getCardsCount());
	}

	/// <summary>
	///	カード画像の取得リクエスト
	/// S:画像を読み込む
	/// InitCardIconPage()から起動
	/// </summary>
	
	private void CardManagerNetworkRequest_UserCardImageData_S(System.Action _func)
	{
		// load_list collects cards whose small image must be fetched, and ids collects cardIDs
		// whose small texture is kept; anything left out of ids loses its texture below.
		ArrayList load_list		= new ArrayList();
		ArrayList ids			= new ArrayList();

		// 読み込み範囲
		int top = m_loadImageTop;
		int num = m_loadImageNum;

		// Stored here and invoked at the end of the middle-image pass, not when this pass ends.
		m_loadImageDelegate = _func;

		// Small画像が読み込み済みのカード
		ArrayList datalist = new ArrayList();

		if(m_cardInfoList != null)
		{
			// Snapshot of cards that already hold a small texture, used later so those in the load
			// window are kept instead of fetched again.
			for(int i=0; i<m_cardInfoList.Length; i++)
			{
				// CardinfoList.smallTexを参照しなくなったので手動
				if(m_cardInfoList[i].smallTex != null)
				{
					datalist.Add(m_cardInfoList[i].cardID);
					
				}
			}
		}
		//ロード列を追加
		for(int i=0; i<m_cardInfoList.Length; i++)
		{
			// デッキにいれている場合
			if((m_cardInfoList[i].getDeckOrder(0) != 0)
				|| (m_cardInfoList[i].mixParam != 0)
				|| (m_cardInfoList[i].sellParam != 0)
				|| (m_cardInfoList[i].evolParam != 0)
				)
			{
				if(m_cardInfoList[i].smallTex != null)
				{
					ids.Add(m_cardInfoList[i].cardID);
				}
				else
				{
					foreach(UserCardData ud in userCardList)
					{
						if(m_cardInfoList[i].cardID == ud.cardId)
						{
							load_list.Add(ud);
						}
					}
				}
			}
			else
			{
				
				// Cards not in a deck or selection are still kept when the local deck set holds
				// them, matched by id rather than cardID.
				for (int j=0; j<m_deckSet.Length; j++)
				{
					if (m_deckSet[j].cardID == m_cardInfoList[i].id)
					{
						if(m_cardInfoList[i].smallTex != null)
						{
							ids.Add(m_cardInfoList[i].cardID);
						}
						else
						{
							foreach(UserCardData ud in userCardList)
							{
								if(m_cardInfoList[i].cardID == ud.cardId)
								{
									load_list.Add(ud);
								}
							}
						}
					}
				}
			}
		}

		// Keeps loaded icons for the 4-page block around the previous page; e.g. m_prevListPage 5
		// gives indexes 61–120.
		int pageTop = (m_prevListPage/LOAD_ICON_PAGES)*LOAD_ICON_PAGES * PageCardsLimit;
		int pageBtm = pageTop + (PageCardsLimit*LOAD_ICON_PAGES);
		if(pageBtm > 0)
		{
			for(int i=pageTop+1; i<pageBtm+1 && i<m_cardInfoList.Length; i++)
			{
				bool b_flag = false;
				if(m_cardInfoList[i].smallTex != null)
				{
					for(int j=0; j<ids.Count; j++)
					{
						if(m_cardInfoList[i].cardID == (int)ids[j])
						{
							b_flag = true;
							break;
						}
					}
					if(!b_flag)
					{
						ids.Add(m_cardInfoList[i].cardID);
					}
				}
			}
		}

		// Walks num entries starting after top; an entry already kept or already loaded is
		// skipped, otherwise its first matching user card is queued once.
		for(int i=top+1, j=0; i<m_cardInfoList.Length && j<num; i++, j++)
		{
			bool b_flag = false;
			for(int k=0; k<ids.Count; k++)
			{
				if(m_cardInfoList[i].cardID == (int)ids[k])
				{
					b_flag = true;
					break;
				}
			}

			for(int y=0; y<datalist.Count; y++)
			{
				if(m_cardInfoList[i].cardID == (int)datalist[y])
				{
					ids.Add(m_cardInfoList[i].cardID);
					b_flag = true;
					break;
				}
			}

			
			
			if(b_flag)
			{
				continue;
			}
			
			foreach(UserCardData cl in userCardList)
			{
				if(m_cardInfoList[i].cardID == cl.cardId)
				{
						load_list.Add(cl);
						ids.Add(m_cardInfoList[i].cardID);
					break;
				}
			}

		}
		
		// Drops small textures from every info entry not in ids, so only the deck, selections,
		// previous block and load window keep icons.
		if(m_cardInfoList != null)
		{
			for(int i=0; i<m_cardInfoList.Length; i++)
			{
				bool isdata = false;

				if(m_cardInfoList[i].smallTex == null)
				{
					continue;
				}

				for(int j=0; j<ids.Count; j++)
				{
					if(m_cardInfoList[i].cardID == (int)ids[j])
					{
						isdata = true;
						break;
					}
				}

				if(isdata == false)
				{
					m_cardInfoList[i].smallTex = null;
				}
			}
		}

		// The same pruning for user card entries, keyed by cardId.
		foreach(UserCardData cl in userCardList)
		{
			bool isdata = false;
			for(int j=0; j<ids.Count; j++)
			{
				if(cl.cardId == (int)ids[j])
				{
					isdata = true;
					break;
				}
			}

			if(isdata == false)
			{
				cl.smallTexture = null;
			}
		}
		// システムで実行しているAPIキャッシュの切り離し
		Resources.UnloadUnusedAssets();
		// Fetches with image type 0 when anything is missing; otherwise continues at once along
		// the same route imageDelegate_S takes.
		if(load_list.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestUserCardImage(load_list, 0, imageDelegate_S);
		}
		else
		{
			// Load modes 1–4 go to loadMiddleImageDeck and any other mode goes to the list's
			// middle-image pass.
			setSmallImageToCardDataList();
	
			// 一覧画面読み込みだったらそのまま
			// 細かい画像の制御
			if(m_loadMode == 2 || m_loadMode == 3 || m_loadMode == 4)
			{
				loadMiddleImageDeck();
			}
			// デッキセットの場合
			else if(m_loadMode == 1)
			{
				loadMiddleImageDeck();
			}
			// リストの場合
			else
			{
				CardManagerNetworkRequest_UserCardImageData_M2();
			}
		}

	}

	

	/// <summary>
	/// カード画像取得リクエストコールバック
	/// </summary>
	public void imageDelegate_S(int status)
	{
		Debug.Log("imageDelegate_S:"+status);
		// On failure the retry restarts the small-image pass with GoCardListInit as its completion
		// action, whatever action the first call got.
		if(status < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog
			(
				(int)DialogManager.NETWORK_REQUEST_MESSAGE.REQUEST_CARD_INFO,			// 通信のメッセージタイプ
				status,																	// レスポンスリザルト
				(result) =>																// リトライするか選択する
				{
					if(result == (int)DialogManager.NETWORK_RESULT_BUTTON.GOTOP)
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
					else
					{
						// Reuses the current m_loadImageTop and m_loadImageNum, so the retry
						// covers the same window.
						CardManagerNetworkRequest_UserCardImageData_S(GoCardListInit);
					}
				}
			);
		}
		else
		{
			// スモールリストに反映する
			setSmallImageToCardDataList();

			// 一覧画面読み込みだったらそのまま
			// 細かい画像の制御
			if(m_loadMode == 2 || m_loadMode == 3 || m_loadMode == 4)
			{
				loadMiddleImageDeck();
			}
			// デッキセットの場合
			else if(m_loadMode == 1)
			{
				loadMiddleImageDeck();
			}
			// リストの場合
			else
			{
				CardManagerNetworkRequest_UserCardImageData_M2();
			}
		}

		Debug.Log("IMAGEDELEGATE HANDLING: " + status);
	}

	/// <summary>
	/// カード画像をライブラリにセット
	/// </summary>
	private void setSmallImageToCardDataList()
	{
		// Copies each loaded small texture to every info entry with the same cardID.
		for(int i=0; i<userCardList.Count; i++)
		{
			UserCardData cd = (UserCardData)userCardList[i];

			if(cd.smallTexture != null)
			{
				for(int j=0; j<m_cardInfoList.Length; j++)
				{
					if(cd.cardId == m_cardInfoList[j].cardID)
					{
						m_cardInfoList[j].smallTex = cd.smallTexture;
					}
				}
				// Also gives the texture to later duplicates of the card that still lack one, so
				// identical cards share one texture.
				for(int j=i+1; j<userCardList.Count; j++)
				{
					UserCardData ud = userCardList[j] as UserCardData;
					if(ud == null || ud.smallTexture != null) continue;
					if(ud.cardId != cd.cardId) continue;

					ud.smallTexture = cd.smallTexture;
				}
			}
		}
	}

	//	  |------ CS : カードリスト用Small画像の読み込みリクエストロジック
	//	  |------ CL : 上ALLからカードリストスクロール中のアイコン画像が優先読み込みの処理
	//	  |------ EO : ロード読み込みデータ
	//	  |------ EL : 読み込む
	/// <summary>
	/// UserCardData.middleTexture
	/// </summary>
	private void CardManagerNetworkRequest_UserCardImageData_M2()
	{
		int i, j, k;

		int top = m_loadImageTop;
		int num = m_loadImageNum;

		int load_top;
		int load_num;
		// デッキセットの時
		if(m_loadPageNext)
		{
			// Forward case; e.g. top 60, num 60 give load_top 0 and load_num 60, while top 90
			// gives 30 and 60; load_num works as an inclusive upper index.
			load_top = Mathf.Max((top - num), 0);
			load_num = (load_top + num < top) ? load_top + num : top - load_top;
		}
		else
		{
			// Backward case; e.g. top 60, num 60 give load_top 120 and load_num 180.
			load_top = (top + num);
			load_num = (load_top + num);
		}

		ArrayList ids = new ArrayList();

		// デッキにいれてるカード or のっけているカード
		ArrayList deckcards = new ArrayList();

		// カードデータの中で詳細画像が存在するページ以外のカードの画像を外す
		if(m_cardInfoList != null)
		{
			for(i=0; i<m_cardInfoList.Length; i++)
			{
				// Loaded middle textures inside the window are kept; outside it they are dropped
				// unless the card is in a deck or is the evolve or mix base in slot 0.
				if(i >= load_top &&
				   i <= load_num &&
				   m_cardInfoList[i].middleTex != null)
				{
					ids.Add(m_cardInfoList[i].cardID);
				}
				else if
				(
					m_cardInfoList[i].getDeckOrder(0) == 0 &&
					EvolSetCardID[0] != m_cardInfoList[i].cardID &&
					MixSetCardID[0] != m_cardInfoList[i].id)
				{
					m_cardInfoList[i].middleTex = null;
				}
			}
		}

		// カードデータの中で詳細画像が存在しないカードリストを作る
		foreach(UserCardData userCardData in userCardList)
		{
			// User cards already kept are skipped; other non-deck, non-base cards lose
			// middle2Texture, and deck cards still missing it are queued in deckcards.
			bool b_flag = false;
			for(i=0; i<ids.Count; i++)
			{
				if(userCardData.cardId == (int)ids[i])
				{
					b_flag = true;
					break;
				}
			}
			if(b_flag)
			{
				continue;
			}
			else if
			(
				userCardData.deckOrder == 0 &&
				EvolSetCardID[0] != userCardData.cardId &&
				MixSetCardID[0] != userCardData.id
			)
			{
				// 合成ベース用カードと、合成素材用カードの四枚、
				// スクロールのみのカードの中のいずれかを選択したカードの画像は削除させない
				// ちょん押ししただけでも素材に追加できるようにしておく
				userCardData.middle2Texture = null;
			}
			// ただし、デッキセットのカードは読み込むので除く
			else if
			(
				userCardData.deckOrder != 0 &&
				userCardData.middle2Texture == null
			)
			{
				deckcards.Add(userCardData);
			}
		}


		// 内蔵セットしているカードから、大体今のページに表示しているページぐらいの数を引く
		// デッキセットのカードは保持し、
		// 画像のURLを取得・キャッシュに保存
		ArrayList load_id = new ArrayList();
			
		// カードデータにセットされているmiddleTexを、詳細画像が存在する場合
		// リクエストリストから除く
		i = top+1;
		j = 0;
		// Cards in the load window that already have a middle texture are added to load_id so they
		// are not requested again.
		for(; i<m_cardInfoList.Length && j<num; i++, j++)
		{
			if(m_cardInfoList[i].middleTex != null)
			{
				load_id.Add(m_cardInfoList[i].cardID);
			}
		}

		for(i=0; i<ids.Count; i++)
		{
			load_id.Add(ids[i]);
		}

		// 座標移動でよむ箇所
		ArrayList ids_ul = new ArrayList();
		ArrayList loadcards = new ArrayList();

		i = top+1;
		j = 0;
		// Queues the first user card for each window entry not already loaded or queued.
		for(; i<m_cardInfoList.Length && j<num; i++, j++)
		{
			bool b_flag = false;

			for(int v=0; v<ids_ul.Count; v++)
			{
				if(m_cardInfoList[i].cardID == (int)ids_ul[v])
				{
					b_flag = true;
					break;
				}
			}

			for(k=0; k<load_id.Count; k++)
			{
				if(m_cardInfoList[i].cardID == (int)load_id[k])
				{
					b_flag = true;
					break;
				}
			}

			if(b_flag)
			{
				continue;
			}

			foreach(UserCardData ud in userCardList)
			{
				if(ud.cardId == m_cardInfoList[i].cardID)
				{
					loadcards.Add(ud);
					ids_ul.Add(m_cardInfoList[i].cardID);
					break;
				}
			}
		}

		// 置いたカードリスト
		for(i=0; i<deckcards.Count; i++)
		{
			// Deck cards are appended after the window cards unless a card with the same cardId is
			// already queued.
			bool b_flag = true;
			for(j=0; j<loadcards.Count; j++)
			{
				// すでに読み込みしかけている場合は、
				// 重複して読み込みをかけない
				if(((UserCardData)loadcards[j]).cardId == ((UserCardData)deckcards[i]).cardId)
				{
					b_flag = false;
					continue;
				}
			}

			if(b_flag)
			{
				loadcards.Add((UserCardData)deckcards[i]);
				ids_ul.Add(((UserCardData)deckcards[i]).cardId);
			}
		}

		// iPadでメモリ死ぬ前に実行しているAPIキャッシュを切り離すことができる
		Resources.UnloadUnusedAssets();

		// リクエストを投げる前に配列が0件だった場合は
		if(loadcards.Count > 0)
		{
			// Stores this method as the retry target before sending, so imageDelegate_M2 repeats
			// this pass.
			m_retryLoadMiddleImage = CardManagerNetworkRequest_UserCardImageData_M2;
			NetworkRequestManager.GetInstance().requestUserCardImage(loadcards, 3, imageDelegate_M2);
		}
		else
		{
			setMiddleImageToCardDataList();
			//列を作って移動と何のボタン選択してたかをチェックして読み込みをかける
			if(m_loadImageDelegate != null)
			{
				// With nothing to fetch, the completion action stored by the small-image pass runs
				// here.
				m_loadImageDelegate.Invoke();
			}
		}
	}
	

	//	  |------ CL : 上ALLからカードリストスクロール中のアイコン画像が優先読み込みの処理
	//	  |------ EO : ロード読み込みデータ
	//	  |------ EL : 読み込み完了
	/// <summary>
	/// カード画像取得リクエストコールバック
	/// </summary>
	private void imageDelegate_M2(int status)
	{
		Debug.Log("imageDelegate_M2:"+status);
		// On failure GOTOP goes to the fatal scene; otherwise the stored retry runs, and if none
		// is stored an error is only logged.
		if(status < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog
			(
				(int)DialogManager.NETWORK_REQUEST_MESSAGE.REQUEST_CARD_INFO,			// 通信のメッセージタイプ
				status,																	// レスポンスリザルト
				(result) =>																// リトライするか選択する
				{
					if(result == (int)DialogManager.NETWORK_RESULT_BUTTON.GOTOP)
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
					else if(m_retryLoadMiddleImage != null)
					{
						m_retryLoadMiddleImage.Invoke();
					}
					else
					{
						Debug.LogError("Delegate is not set!");
					}
				}
			);
		}
		else
		{
			// mediumTex格納したよ
			setMiddleImageToCardDataList();

			//列を作って移動と何のボタン選択してたかをチェックして読み込みをかける

			if(m_loadImageDelegate != null)
			{
				// Runs the completion action after the middle textures are copied, which ends the
				// load chain started in InitCardIconPage.
				m_loadImageDelegate.Invoke();
			}
		}


		Debug.Log("IMAGEDELEGATE HANDLING: " + status);
	}
}
