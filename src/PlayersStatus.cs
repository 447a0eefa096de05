/*
 * Keeps the signed-in player's status as a singleton and writes game progress to Game.SaveData so
 * an interrupted quest or battle can be resumed. Server data comes in through
 * NetworkRequest_UserStatusData and DelegateUserData into SetUserStatusData. That method copies
 * the fields, restarts the TimeStamp coroutine that counts seconds since the server timestamp, and
 * reschedules Android local notifications; Update then works out the shown stamina and the time to
 * the next point every frame. On pause or quit, SaveAllPlayerStatus writes a resume code to
 * HAS_SAVEDATA and, depending on the scene, calls SaveQuestData or SaveBattleData, which flatten
 * quiz, deck, quest, enemy, buff, helper, drop and PVN state into indexed JSON keys. At boot
 * CheckSaveData reads that code back, and LoadQuestData, LoadBattleData and LoadBattleBuffData
 * rebuild the managers from the same keys, so each writer and its reader must keep key names and
 * index ranges matched.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Ionic.Zlib;


/// <summary>
/// Singleton through EL_Singleton; the framework calls Initialize, which seeds default values and
/// loads the small set of settings shared across sessions before anything else reads them.
/// </summary>
public class PlayersStatus : EL_Singleton<PlayersStatus> {

	public const int TYPE_NONE = 0; 	//ステータスなし
	public const int TYPE_QUEST = 1; 	//クエスト中
	public const int TYPE_BATTLE = 2;	//バトル中
	public const int TYPE_PVN_RANKING = 3;	//Pvnランニング中
	/// <summary>
	/// Enum order fixes what a stored integer means: BGM, SE and ZOKUSEI list ON first, so a stored
	/// 0 means on; STOPPER and both notification enums list OFF first, so 0 means off. The getters
	/// below default to 0, so an unset value is on for sound and off for notifications.
	/// </summary>
	public enum BGM_ENABLE{ON,OFF};
	public enum SE_ENABLE{ON,OFF};
	public enum ZOKUSEI_ENABLE{ON,OFF};
	public enum STOPPER_ENABLE{OFF,ON};
	public enum NOTIFACTIONFULL_ENABLE{OFF,ON};
	public enum NOTIFGRIMORE_ENABLE{OFF,ON};

	/// <summary>
	/// Resume code written by SaveAllPlayerStatus and read by CheckSaveData: 0 nothing to resume, 1
	/// quest, 2 battle, 3 PVN battle in the guild scene.
	/// </summary>
	private const string HAS_SAVEDATA = "HAS_SAVEDATA";
	private const string QUIZ_DATA = "QUIZ_DATA";					//問題データ
	public  const string GOOD_GENRE_QUIZ_DATA = "GOOD_GENRE_QUIZ_DATA";	//得意ジャンル問題
	private const string DECK_DATA = "DECK_DATA";					//現在のユーザ情報データ、玉、カード
	private const string MULTI_DECK_DATA = "MULTI_DECK_DATA";		//デッキ状態のカード
	private const string MAIN_DECK_NO_DATA = "MAIN_DECK_NO_DATA";
	private const string MAX_DECK_NUM_DATA = "MAX_DECK_NUM_DATA";
	private const string DECK_START = "DECK_START";					//初期状態のマイデッキ
	private const string QUEST_DATA = "QUEST_DATA";					//クエスト状態
	private const string QUESTSTEP_DATA = "QUESTSTEP_DATA";			//QuestStepData
	private const string QUEST_PROG = "QUEST_PROG";					//クエスト状態
	private const string QUEST_STATE = "QUEST_STATE";				//戦闘状態
	private const string QUEST_STEP = "QUEST_STEP";					//クエストステップ
	private const string QUEST_START_VER = "QUEST_START_VER";
	private const string QUEST_MODE = "QUEST_MODE";					//クエストモード
	private const string QUEST_COMBO = "QUEST_COMBO";				//コンボ
	private const string QUEST_TOTALCORRECTNUM = "QUEST_TOTALCORRECTNUM";	//正解数
	private const string QUEST_BATTLENUM = "QUEST_BATTLENUM";		//分岐戦闘数
	private const string DROP_DATA = "DROP_DATA";					//持ち越しデータ
	private const string TREASURE_DATA = "TREASURE_DATA";			//宝箱 結果データ
	private const string PVN_DATA = "PVN_DATA";						//Pvnデータ
	private const string QUIZ_LOG = "QUEST_LOG";					//解答ログ
	public  const string USER_ID = "USER_ID";						//回答ユーザID
	private const string HELPER_USER_CARD = "HELPER_USER_CARD";		//ヘルパーデータ
	private const string HELPER_USER_STATUS= "HELPER_USER_STATUS";	// 助っ人ユーザ情報
	public	const string SINGLE_COLOR_STACK = "SINGLE_COLOR_STACK";//同色回答スタック

	private const string NEXT_AREA = "NEXT_AREA";					//クエストマップ、次へ遷移用
	private const string CURRENT_AREA = "CURRENT_AREA";				// 現在エリア

	private const string BATTLE_QUIZ_NUM = "QUIZ_NUM";				//戦闘中の問題数

	private const string APP_VERSION_NAME = "APP_VERSION_NAME";
	private const string EXP = "EXP";
	private const string LAST_EXP = "LAST_EXP";
	private const string LAST_MAX_EXP = "LAST_MAX_EXP";
	private const string LAST_NOW_LEVEL_START_EXP = "LAST_NOW_LEVEL_START_EXP";

	private const string QUESTSTEPACTION_STEPID = "QUESTSTEPACTION_STEPID";

	private const string FIRST = "KEY_FIRST";						// 初回かどうか
	private const string CURRENT_WORLD_ID = "CURRENT_WORLD_ID";
	private const string CURRENT_AREA_ID = "CURRENT_AREA_ID";
	private const string FACEBOOK_ID = "FACEBOOK_ID";
	private const string COMING_SOON_VIEWED = "COMING_SOON_VIEWED";		// coming soonを既読したか
	private const string IS_REVIEW = "IS_REVIEW";						// 審査のための処理をするかしないか

	/// <summary>
	/// Slot index for the helper card inside the deck JSON; deck entries use indices from 0 upward
	/// with the same key forms, so a deck entry at index 5 would write the same keys as the helper.
	/// </summary>
	private const int HELPER_INDEX = 5;

	public int UserId;						// ユーザーID
	public int UserStatus;					// ユーザステータス	1:通常		2:退会	3:利用停止
	public int continueValue;				// ログイン日数
	private bool isPasswordSet;  			// パスワード設定の有無（サーバと同期）
	private int secretQuestionType;			// 秘密の質問のタイプ（サーバと同期）
	private string googleAccount = string.Empty;		// グーグルアカウント（サーバと同期）
	private string quizAccount = string.Empty;
	private string secretQuestionAnswer = string.Empty;	// 秘密の質問の解答（サーバと同期）

	public string UserName;					// ユーザ名
	public int Stamina;						// スタミナ
	public int StaminaView;					// スタミナ
	public int MaxStamina;					// スタミナMAX値
	public int FriendPoint;					// ユーザー力(友情ポイント)
	public int Crystal;						// クリスタル
	public int Level;						// レベル
	public int GuildRank;					// ギルドランク
	public int GuildRankPoint;				// ランク力
	public int Money;						// 所持金
	public int Exp;							// 経験値
	public int MaxExp;						// 全部合わせて経験値
	public int NowLevelStartExp;			// 現在レベルで入手していい開始値
	public int Last_Exp;					// 直近の経験値
	public int Last_MaxExp;					// 直近の経験値
	public int Last_NowLevelStartExp;		// 直近の経験値

	public int currentWorldId;				// 現在ワールドID
	public int currentAreaId;				// 現在エリアID
	public int currentStageId;				// 現在ステージID
	public string Comment;					// コメント

	public string InviteCode;				// 招待コード
	public int EnableInviteReward ;			// 招待報酬の表示、非表示の制御
	public int enableFacebookInviteReward;	// FB招待報酬
	public int MessageTotalNum;				// メッセージの数
	public int PresentNum;					// プレゼントの数
	public bool FriendMask = false;			// 13歳未満フィルター
	public int isAgeLimitOver;				// 18歳未満フィルター解除

	// player現在コスト
	public int UserCostNow;
	// player総コスト
	public int UserCostMax;
	// player現在カード数
	public int UserNowCard;
	// player総カード数
	public int UserMaxCard;

	public string UserRankName;				// ランク名
	public int UserCardLimitNum;			// 所持カード上限数

	/// <summary>
	/// Server clock at the last status response; GetServerTime and life_view_update add t_time to
	/// it, so it is only current while the TimeStamp coroutine is counting.
	/// </summary>
	public DateTime ServerTime;				// サーバーから来たタイムスタンプ

	/// <summary>
	/// Upper bound of the Android alarm ids cancelled in setUserLocalNotifications before new ones
	/// are registered.
	/// </summary>
	public int maxLocalNotificationId;
	private List<UserStatusData.UserLocalNotification> userLocalNotifications;

	public bool IsSimpleCardTutorial = false;

	private DateTime dtNow;					// タイムのNowTime
	/// <summary>
	/// Time the server last recalculated stamina; life_view_update counts heals from this point,
	/// and a change of this value restarts the TimeStamp coroutine.
	/// </summary>
	public DateTime refreshTime;			// リフレッシュを始めた時間
	public DateTime FullHealingTime;		// フルになる時間
	/// <summary>
	/// Countdown text built by life_view_update as mm:ss until the next stamina point; empty at
	/// full stamina or when no countdown applies.
	/// </summary>
	public string FullHealingTimeStr;		// フルになる時間

	public int QuestMoney;					// クエストでゲットする所持金
	public int[] QuestCard;					// クエストでゲットするカード

	public Consts.TUTORIAL_ID TutorialId;		// チュートリアルID
	public int TutorialIdSub;					// チュートリアルIDサブ（クエスト1を5段階に分けてるため）
	/// <summary>
	/// Scratch slot shared by SetUserStatusData (previous tutorial id) and SetTutorialProgress
	/// (requested id, applied in OnFinishedTutorialStepComplete), so a status update during a
	/// pending tutorial request overwrites the requested value.
	/// </summary>
	private Consts.TUTORIAL_ID TutorialId_Temp;
	private int TutorialIdSub_Temp;

	// PVNデータ
	public int pvnBattleCnt;					// 戦闘回数
	public int pvnMyTotalTurn;					// 自分の合計ターン
	public float pvnMyTotalTime;				// 自分の合計回答時間
	/// <summary>
	/// Both logs use "," between answers in one battle and "|" between battles, built by
	/// AddUserPvnLog and SetPvnBattleCnt; for example "1.23,4.50|2.00".
	/// </summary>
	public string pvnSendLogCollect;			// 現在の送っていくログ collectデータ
	public string pvnSendLogTime;				// 現在の送っていくログ timeデータ
	public int pvnPlayerNum;					// 近くのプレイヤーの数
	/// <summary>
	/// Per-player totals indexed by player position; sized to pvnPlayerNum by InitPvnData, and
	/// AddPvnData and SaveQuestData assume that length.
	/// </summary>
	public int[] pvnTotalTurn;					// ターン合計
	public float[] pvnTotalTime;				// 回答時間合計

	// エナジー回復時間
	public int TIME_CYCLE;

	/// <summary>
	/// Answer log of QuizLogData entries; SaveQuestData stores it under QUIZ_LOG and LoadQuestData
	/// replaces the list with the stored copy.
	/// </summary>
	public ArrayList quizLog = new ArrayList();

	public int dropCardNum; // 入手したカード数
	public int dropMoneyNum; // 入手金額
	public List<int> dropCardList; // 入手したカードリスト

	/// <summary>
	/// Helper position id; -1 means none chosen, and it is both the initial value and the load
	/// default.
	/// </summary>
	public int saversIndex = -1;	// 選んだ助っ人のposid
	public int isSaverFollow;								// 現在選んでいる仲間が現在着いているかのフラグ
	public int isSaverFollower;								// 現在選んでいる仲間が何かしらの仲間についている

	/// <summary>
	/// Stays false until the first accepted status response, which keeps life_view_update from
	/// computing stamina from zeroed fields.
	/// </summary>
	private bool IsSetUserStatusData = false;

	/// <summary>
	/// Seconds counted by the TimeStamp coroutine since ServerTime was last set; SetUserStatusData
	/// resets it to 0 with every new server timestamp.
	/// </summary>
	private int t_time;								// サーバー時刻からの経過秒数
	/// <summary>
	/// Time of the last pause; ApplicationPauseFalseAction subtracts it from the current time to
	/// get the length of the pause.
	/// </summary>
	private DateTime pauseTimer = DateTime.Now;		// ポーズした時刻

	/// <summary>
	/// Result codes passed to this callback come unchanged from the network layer; DelegateUserData
	/// treats values above 0 as success.
	/// </summary>
	public delegate void OnUserStatusDataCompleteDelegate( int result );
	public delegate void OnTutorialProgressCompleteDelegate();

	/// <summary>
	/// 親の暴走を防止
	/// </summary>
	private bool m_UserParentStatus;
	/// <summary>
	/// Mirrors isParentPassSet from the server as a bool; SetUserStatusData writes the backing
	/// field directly, bypassing this setter.
	/// </summary>
	public bool UserParentStatus {
		get {
			return m_UserParentStatus;
		}
		set {
			m_UserParentStatus = value;
		}
	}
	
	/// <summary>
	/// 親の暴走を防止（親設定済みかどうか）
	/// </summary>
	private bool m_HasParentPass;
	public bool HasParentPass {
		get {
			return m_HasParentPass;
		}
	}
	/// <summary>
	/// ストッパーステータス
	/// </summary>
	public int UserStopperStatus;
	/// <summary>
	/// トーナメント(ぱわちゃれ)イベント中フラグ
	/// </summary>
	public bool isTournamentEvent = false;
	/// <summary>
	/// バナーフレーム（ComingSoon）表示必要状態確認用フラグ
	/// こちらはセーブ対象
	/// </summary>
	public int m_ComingSoonViewed;
	/// <summary>
	/// 審査中かどうかのフラグ
	/// こちらはセーブ対象
	/// </summary>
	public bool isReview;
	
	// プロダクトプライスディクショナリプロパティ
	private Dictionary<string, string> m_ProductPriceDic;
	public Dictionary<string, string> ProductPriceDic
	{
		get
		{
			return this.m_ProductPriceDic;
		}
		set
		{
			this.m_ProductPriceDic = value;
		}
	}

	/// <summary>
	/// Registration input gathered before the user exists on the server; Initialize clears only its
	/// name and invite strings.
	/// </summary>
	public struct RegisterUserParam {
		public string name;
		public string invite;
		public bool isAgreement;
		public bool isOverAge;
		public int year;
		public int month;
		public int card_id;
	}
	public RegisterUserParam register_user_param;


	/// <summary>
	/// Plain copies of server flags, refreshed on each SetUserStatusData and zeroed by Initialize.
	/// </summary>
	public int shopStatus;
	public int gachaEventStatus;
	public int gachaEventStatusEnd;
	/// <summary>
	/// 新body UIフラグ
	/// </summary>
	public int newUI;
	/// <summary>
	/// 覚醒フラグ
	/// </summary>
	public int isAwake;

	/// <summary>
	/// Single pending callbacks; a new request replaces the stored one, so only the latest caller
	/// is notified.
	/// </summary>
	private OnUserStatusDataCompleteDelegate onUserStatusDataCompleteDelegate = null;
	private OnTutorialProgressCompleteDelegate onTutorialProgressCompleteDelegate = null;

	/// <summary>
	/// ステータスレスポンスからユーザデータを取得しセットする
	/// </summary>
	/// <param name="result"></param>
	/// <param name="userStatusData"></param>
	private void DelegateUserData( int result, UserStatusData userStatusData ) {
		// Only a positive result overwrites local status; the stored callback is invoked either
		// way, so callers must check the result themselves.
		if( result > 0 ) {
			SetUserStatusData( userStatusData );
		}
		
		if( onUserStatusDataCompleteDelegate != null ) {
			onUserStatusDataCompleteDelegate.Invoke(result);
		}
	}
	
	/// <summary>
	/// ユーザーステータスリクエスト通信
	/// </summary>
	public void NetworkRequest_UserStatusData( OnUserStatusDataCompleteDelegate handle = null ) {
		// The handler goes into one shared field, so if a second request starts before the first
		// answers, both responses go to the second handler, and a null handle clears any handler
		// still waiting.
		onUserStatusDataCompleteDelegate = handle;
		NetworkRequestManager.GetInstance().requestUserStatus(AbstractNetworkAction.userId, DelegateUserData);
	}
	
	/// <summary>
	/// The string argument is ignored; this requests a fresh status with no callback, which also
	/// drops any handler still waiting from NetworkRequest_UserStatusData.
	/// </summary>
	public void RefreshUserFromNative(string dummy ) {
		NetworkRequest_UserStatusData();
	}

	/// <summary>
	/// Singleton setup hook: zeros the core status fields so nothing reads stale values before the
	/// first server response arrives.
	/// </summary>
	protected override void Initialize() {

		Debug.Log("P status Initialize");

		UserName = string.Empty;		// ユーザ名
		Stamina = 0;					// スタミナ
		MaxStamina = 0;					// スタミナMAX値
		Crystal = 0;					// クリスタル
		Level = 0;						// レベル
		GuildRank = 0;					// ギルドランク
		Money = 0;						// 所持金
		Exp = 0;						// 経験値
		MaxExp = 0;						// 最大贈呈経験値

		register_user_param.name = string.Empty;	// プレイヤーの名前
		register_user_param.invite = string.Empty;	// 招待コード
		shopStatus = 0;
		gachaEventStatus = 0;
		gachaEventStatusEnd = 0;
		newUI = 0;
		isAwake = 0;

		saversIndex = -1;	// 選んだ助っ人のposid

		// Must run after the resets above, since it restores world, area, coming-soon and review
		// flags from the previous session.
		LoadCommonData();
	}
	

	public void Init() {
	}

	private void Start() {
	}

	/// <summary>
	/// Runs every frame: refreshes the shown stamina countdown from the cached server fields and
	/// applies the native audio pause state.
	/// </summary>
	private void Update() {
		life_view_update();

		CheckAudioState();
	}

	/// <summary>
	/// Copies a server status response into the fields; with isRefreshMenu false the menus are not
	/// redrawn, for callers that update them later themselves.
	/// </summary>
	public void SetUserStatusData(UserStatusData userStatusData, bool isRefreshMenu = true)
	{
		Debug.Log("SetUserStatusData");
		// A null response changes nothing, and IsSetUserStatusData keeps its old value.
		if(userStatusData == null)
		{
			return;
		}

		// A missing or empty name is treated as an unusable response, and every field keeps its
		// previous value.
		if(userStatusData.name == null || userStatusData.name.Length <= 0){
			return;
		}

		// ユーザーのデータを記録する
		UserId = AbstractNetworkAction.userId;

		// UserId comes from the network layer's session id rather than from the response; Level
		// and Exp are assigned more than once below with the same values.
		UserStatus = userStatusData.status;					// ユーザステータス	1:通常		2:退会	3:利用停止
		continueValue = userStatusData.continueValue; // ログイン日数
		Level = userStatusData.level;						// レベル
		FriendPoint = userStatusData.friendPoint; // ユーザー力(友情ポイント)
		Crystal = userStatusData.crystal;				// クリスタル

		Level = userStatusData.level;						// レベル
		Comment = userStatusData.appealComment;				// いいねワード

		// 招待プレゼント
		InviteCode = userStatusData.inviteCode;
		EnableInviteReward = userStatusData.enableInviteReward;
		enableFacebookInviteReward = userStatusData.enableFacebookInviteReward;

		// ぎる容量
		GuildRank = userStatusData.pvnRank;
		GuildRankPoint = userStatusData.battlePoint;

		Money = userStatusData.money;						// 所持金
		Exp = userStatusData.experience;					// 経験値
		Level = userStatusData.level;						// レベル
		Stamina = userStatusData.action;					// スタミナ
		MaxStamina = userStatusData.actionMax;				// スタミナMAX値
		Exp = userStatusData.experience;					// 経験値
		MaxExp = userStatusData.nextExp;					// 最大贈呈経験値

		NowLevelStartExp = userStatusData.nowLvStartExp;	// 現在レベルで入手していい開始値

		UserName = userStatusData.name;						// ユーザ名

		MessageTotalNum = userStatusData.messageTotalNum;	// メッセージ未読の数
		PresentNum = userStatusData.presentNum;				// アイテム受け取っていないプレゼントの数
		FriendMask = userStatusData.under13;				// 13歳未満フィルター

		// チュートリアル進捗
		TutorialId_Temp = TutorialId;
		// The sub-step counter only applies within one tutorial step, so it restarts at 0 whenever
		// the server reports a different step than the one held locally.
		TutorialId = (Consts.TUTORIAL_ID)userStatusData.tutorialStep;
		if (TutorialId_Temp != TutorialId)
		{
			TutorialIdSub = 0;
		}

		UserCostNow = userStatusData.costNow;	// player現在コスト
		UserCostMax = userStatusData.costMax;	// player総コスト
		UserNowCard = userStatusData.nowCard;	// player現在カード
		UserMaxCard = userStatusData.maxCard;	// player総カード

		UserCardLimitNum = userStatusData.cardLimitNum;

		// 親の暴走を防止
		m_UserParentStatus = userStatusData.isParentPassSet == 0 ? false : true;
		// ストッパー状態の保持
		UserStopperStatus = userStatusData.isStopperSet;
		// 親設定済みか
		m_HasParentPass = userStatusData.hasParentPass == 0 ? false : true;
		// The parent-lock and stopper fields above come from ints; any non-zero value counts as
		// set.
		UserRankName = userStatusData.pvnRankName;			// ランク名

		isAgeLimitOver = userStatusData.above18;			// 18歳超えフィルター解除

		// A new recovery interval takes effect on the next frame's life_view_update.
		TIME_CYCLE = userStatusData.actionRecoverySec;


		// The coroutine is restarted only when the refresh time has changed; otherwise it keeps
		// counting and only t_time is reset below.
		if(userStatusData.refreshedActionAt != refreshTime){
			StopCoroutine("TimeStamp");
			StartCoroutine("TimeStamp");
		}

		refreshTime = userStatusData.refreshedActionAt;			//リフレッシュ時刻save
		ServerTime = userStatusData.nowTimeAt;				//サーバーから来たタイムスタンプ
		// Restarting the count here keeps ServerTime plus t_time equal to the current server time;
		// the coroutine's first increment comes one second after this.
		t_time = 0;
		
		isTournamentEvent = userStatusData.pef; //トーナメントイベント中フラグ

		shopStatus = userStatusData.shopStatus;
		gachaEventStatus = userStatusData.gachaEventStatus;
		gachaEventStatusEnd = userStatusData.gachaEventStatusEnd;
		newUI = userStatusData.newUI;
		isAwake = userStatusData.isAwake;

		// From here on life_view_update will compute StaminaView each frame.
		IsSetUserStatusData = true;

		// メニューの有効性を評価
		if(isRefreshMenu){
			// Redraws the top menu and the bottom menu badges only if those singletons exist.
			RefreshMenu();
		}

		// Android用通知IDの数で、全件破棄に使う
		maxLocalNotificationId = userStatusData.maxLocalNotificationId;
		// Stores the server's notification list and at once rebuilds the Android alarms from it.
		userLocalNotifications = userStatusData.userLocalNotifications;
		setUserLocalNotifications();
	}

	/// <summary>
	/// Rebuilds native alarms: cancels every id from 1 to maxLocalNotificationId, then registers
	/// each eligible entry from the server list with new ids counted from 1. Any exception,
	/// including one from the Java bridge, is caught and logged, and entries not yet registered are
	/// left out.
	/// </summary>
	public void setUserLocalNotifications() {
		try {
			Debug.Log ("setUserLocalNotifications");
			if (userLocalNotifications == null) {
				return;
			}

			// The helper class name is built from the bundle identifier, so the native plugin must
			// live under the app's own package.
			AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
			if (cls != null) {
				// Cancels ids 1 through maxLocalNotificationId inclusive; with a value of 0
				// nothing is cancelled.
				for (int i = 1; i <= this.maxLocalNotificationId; i++) {
					cls.CallStatic("cancelNotificationAlarm", new object[] { i });
				}
			} else {
				Debug.Log("ERR: class not found");
			}

			// Flags read from local settings; 0 is OFF for these two, and since 0 is also the
			// default, a user who never set them gets neither notification type.
			int notifActionFullFlag = GetConfigStatus_NOTIFACTIONFULL();
			int notifGrimoreFlag = GetConfigStatus_NOTIFGRIMORE();
			DateTime now = DateTime.Now;

			// Counted only for registered entries, so registered ids are contiguous from 1 even
			// when entries are skipped.
			int seqId = 0;	// only valid notification is incremented from 0

			foreach (UserStatusData.UserLocalNotification userLN in userLocalNotifications) {

				if (userLN.body == null || userLN.subject == null) {
					Debug.Log ("Err: LocalNotification data empty");
					continue;
				}

				// Entries of a type the user has switched off are skipped before any time check.
				if (userLN.type == UserStatusData.LOCAL_NOTIFICATION_TYPE.ACTIONFULL && notifActionFullFlag == 0) {
					Debug.Log ("Action Full LocalNotification is disabled.");
					continue;

				} else if (userLN.type == UserStatusData.LOCAL_NOTIFICATION_TYPE.GRIMORE && notifGrimoreFlag == 0) {
					Debug.Log ("Grimore LocalNotification is disabled.");
					continue;
				}

				// The fire time is turned into a delay in whole seconds from the device's clock,
				// not the server clock, and the fraction is cut off by the int cast.
				TimeSpan dateDelta = userLN.dateTimeToFire - now;
				int dateDeltaSec = (int)dateDelta.TotalSeconds;
				// Past times are skipped; a delay of exactly 0 is still registered.
				if (dateDeltaSec < 0) continue;

				string subject = userLN.subject;
				string body = userLN.body;
				string tag = userLN.tag;
				Debug.Log ("registering LocalNotification time:" + dateDeltaSec
				           + ", body:" + body + ", subject:" + subject + ", tag:" + tag);

				// Incremented before use, so the first registered alarm gets id 1.
				seqId++;
				if (cls != null) {
					cls.CallStatic("setNotificationAlarm", new object[] { seqId, dateDeltaSec, subject, body, tag});
				}
			}

		} catch (Exception e) {
			// Errors are only logged; the status update that called this still completes.
			Debug.LogError("setUserLocalNotifications failed.");
			Debug.LogError(e);
		}
	}
	
	/// <summary>
	/// 現在のワールドIDを記憶する
	/// </summary>
	/// <param name="_index"></param>
	public void SetWorldId (int _index)
	{
		currentWorldId = _index;
	}

	public void SetAreaId (int _index)
	{
		currentAreaId = _index;
	}

	public void SetStageId (int _index)
	{
		currentStageId = _index;
	}

	/// <summary>
	/// Stores the reward totals; the array reference is kept as passed, not copied.
	/// </summary>
	public void SetQuestDrops(int _money, int[] _card)
	{
		QuestMoney = _money;
		QuestCard = _card;
	}

	/// <summary>
	/// Counts seconds since the last server timestamp and mirrors the count to save data; IsGoInit
	/// is never set true inside, so it runs until SetUserStatusData stops it by name or the object
	/// goes away.
	/// </summary>
	IEnumerator TimeStamp()
	{
		bool IsGoInit = false;
		while(!IsGoInit)
		{
			if(!IsGoInit)
			{
				yield return new WaitForSeconds(1);
				// WaitForSeconds depends on frame timing and game time, so t_time follows real
				// time only roughly and is corrected on the next status response.
				this.t_time ++;

				// Written unencrypted under TIME_STAMP once a second.
				SetTimeStamp(this.t_time);
			}
		}
	}

	/// <summary>
	/// Logs the stamina math against the device clock and fills FullHealingTimeStr as hh:mm:ss
	/// until full stamina, unlike life_view_update which uses the server clock and shows time to
	/// the next point.
	/// </summary>
	private void refreshTimeDebug()
	{
		this.FullHealingTimeStr = string.Empty;
		
		Debug.Log("TIME_CYCLE:" + this.TIME_CYCLE);
		// Elapsed seconds since the server refresh, measured with DateTime.Now; for example 1000.
		TimeSpan ts = System.DateTime.Now - refreshTime;
		int tp = (int)ts.TotalSeconds;
		Debug.Log("tp:" + tp);
		
		int ls = refreshTime.Second;
		int lm = refreshTime.Minute;
		int lh = refreshTime.Hour;
		Debug.Log("refreshTime:" + string.Format("{0,0:d2}",lh)
		          + ":" + string.Format("{0,0:d2}",lm)
		          + ":" + string.Format("{0,0:d2}",ls));
		
		ls = System.DateTime.Now.Second;
		lm = System.DateTime.Now.Minute;
		lh = System.DateTime.Now.Hour;
		Debug.Log("NowTime:" + string.Format("{0,0:d2}",lh)
		          + ":" + string.Format("{0,0:d2}",lm)
		          + ":" + string.Format("{0,0:d2}",ls));

		// Whole points recovered: with tp 1000 and TIME_CYCLE 300, floor(3.33) gives 3. No guard
		// here, so a TIME_CYCLE of 0 divides by zero in float.
		int heals = (int)Mathf.Floor((float)tp/(float)TIME_CYCLE);

		Debug.Log("heals:" + heals);
		
		int sv = (int)Stamina + heals;
		Debug.Log("sv:" + sv);
		
		// Shown stamina is capped at MaxStamina; with Stamina 5 and 3 heals, sv is 8 and, for a
		// max of 10, is shown as 8.
		if(sv >= this.MaxStamina)
		{
			Debug.Log("Over");
			StaminaView = MaxStamina;
		}else{
			StaminaView = sv;
		}
		
		Debug.Log("this.MaxStamina:" + this.MaxStamina);
		Debug.Log("this.StaminaView:" + this.StaminaView);
		
		// Points still missing after the recovered ones: 10 - 8 = 2 in the running example.
		int nlife = this.MaxStamina - sv;
		
		Debug.Log("nlife:" + nlife);
		
		// Seconds from the refresh time until full: 300 × (2 + 3) = 1500.
		int lmSeconds = this.TIME_CYCLE * (nlife + heals);
		
		Debug.Log("lmSeconds:" + lmSeconds);
		
		System.DateTime newtime = this.refreshTime.AddSeconds((double)lmSeconds);
		
		ls = newtime.Second;
		lm = newtime.Minute;
		lh = newtime.Hour;
		Debug.Log("FullTime:" + string.Format("{0,0:d2}",lh)
		          + ":" + string.Format("{0,0:d2}",lm)
		          + ":" + string.Format("{0,0:d2}",ls));

		// newtime minus tp, so the span in ts2 below equals tp again, 1000 seconds in the example.
		DateTime newtime2 = newtime.AddSeconds((double)-tp);
		
		ls = newtime2.Second;
		lm = newtime2.Minute;
		lh = newtime2.Hour;
		Debug.Log("FullTime:" + string.Format("{0,0:d2}",lh)
		          + ":" + string.Format("{0,0:d2}",lm)
		          + ":" + string.Format("{0,0:d2}",ls));
		
		// This span is always the elapsed time tp itself; its components are logged as ATOX.
		TimeSpan ts2 = newtime.Subtract(newtime2);
		
		ls = ts2.Seconds;
		lm = ts2.Minutes;
		lh = ts2.Hours;
		Debug.Log("ATOX:" + string.Format("{0,0:d2}",lh)
		          + ":" + string.Format("{0,0:d2}",lm)
		          + ":" + string.Format("{0,0:d2}",ls));
		
		int tp2 = (int)ts2.TotalSeconds;
		Debug.Log("tp2:" + tp2);
		
		// Seconds left until full: 1500 - 1000 = 500, which is 00:08:20.
		int ATOSeconds = lmSeconds - tp2;
		Debug.Log("ATOSeconds:" + ATOSeconds);
		
		// When the result is negative the TimeSpan step is skipped, and the string below reuses
		// the hour, minute and second values left over from ts2.
		if(ATOSeconds >= 0)
		{
			System.TimeSpan ATOX2 = new System.TimeSpan(0,0,ATOSeconds);
			
			ls = ATOX2.Seconds;
			lm = ATOX2.Minutes;
			lh = ATOX2.Hours;
			Debug.Log("ATOX2:" + string.Format("{0,0:d2}",lh)
			       + ":" + string.Format("{0,0:d2}",lm)
			       + ":" + string.Format("{0,0:d2}",ls));
		}
		
		// The hours field wraps at 24, because TimeSpan.Hours is used rather than the total hours.
		this.FullHealingTimeStr = string.Format("{0,0:d2}",lh)
				+ ":" + string.Format("{0,0:d2}",lm)
				+ ":" + string.Format("{0,0:d2}",ls);
	}

	
	/// <summary>
	/// メニューの有効性を評価
	/// </summary>
	public void RefreshMenu(){
		// Each menu is refreshed only if its singleton currently exists, so this can be called
		// from scenes without menus.
		if(TopMenuManager.GetInstance()){
			TopMenuManager.GetInstance().RefreshTopMenu();
		}
		
		if(BottomMenuManager.GetInstance()){
			BottomMenuManager.GetInstance().RefreshBottomMenuBadge();
		}
	}

	/// <summary>
	/// 現在のレベルタイプを取得
	/// </summary>
	/// <returns>現在のレベルタイプ</returns>
	public int GetLevelType(){
		// Returns the raw level; no separate level-type mapping exists here.
		return Level;
	}

	/// <summary>
	/// 戦闘前に保存しておいた経験値などのデータをセット
	/// </summary>
	public void SetupLastExpData(){
		// Snapshot taken before a battle so the result screen can compare old and new experience;
		// SaveQuestData stores these three values and LoadQuestData restores them.
		Last_Exp = Exp;
		Last_MaxExp = MaxExp;
		Last_NowLevelStartExp = NowLevelStartExp;
	}



	/// <summary>
	/// データ初期化
	/// </summary>
	/// <param name="_num">プレイヤー数</param>
	public void InitPvnData(int _num,bool is_resume){
		// On resume, the player count is taken from GameManager's match list rather than from
		// _num, and each player's totals come from the PVN_TOTAL_TURN/PVN_TOTAL_TIME keys that
		// SaveQuestData writes for tournaments.
		if(is_resume){
			// データ復元
			this.pvnPlayerNum = EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserDataList().Count;

			// Own totals and logs restored with zero or empty defaults, so a missing save restarts
			// them.
			this.pvnBattleCnt = Game.SaveData.GetInt("PVN_BATTLE_NUM",0);
			this.pvnMyTotalTurn = Game.SaveData.GetInt("PVN_MY_TURN",0);
			this.pvnMyTotalTime = Game.SaveData.GetFloat("PVN_MY_TIME",0);
			this.pvnSendLogTime = Game.SaveData.GetString("PVN_LOG_TIME",string.Empty);
			this.pvnSendLogCollect = Game.SaveData.GetString("PVN_LOG_COLLECT",string.Empty);

			// Arrays are rebuilt at the restored count before the loop fills them; a saved index
			// beyond that count is never read.
			this.pvnTotalTurn = new int[this.pvnPlayerNum];
			this.pvnTotalTime = new float[this.pvnPlayerNum];
			for(int i=0;i<this.pvnPlayerNum;i++){
				this.pvnTotalTurn[i] = Game.SaveData.GetInt("PVN_TOTAL_TURN" + i,0);
				this.pvnTotalTime[i] = Game.SaveData.GetFloat("PVN_TOTAL_TIME" + i,0);
			}
		}else{
			// 初期データ作成
			this.pvnPlayerNum = _num;
			// On a fresh start the per-player arrays start at zero and are not written to save
			// data until SaveQuestData runs.
			this.pvnTotalTurn = new int[this.pvnPlayerNum];
			this.pvnTotalTime = new float[this.pvnPlayerNum];

			// Also writes the zeroed own values to save data at once, so a resume after a crash
			// starts from an empty log.
			ResetPvnMySaveData();
		}
	}
	/// <summary>
	/// 自分のPvnセーブデータをリセット
	/// </summary>
	public void ResetPvnMySaveData(){
		// Clears only the player's own totals and logs; the per-player arrays are left as they
		// are.
		this.pvnBattleCnt = 0;
		this.pvnMyTotalTurn = 0;
		this.pvnMyTotalTime = 0;
		this.pvnSendLogTime = string.Empty;
		this.pvnSendLogCollect = string.Empty;

		// Each value is written at once so a later resume reads the cleared state.
		Game.SaveData.SetInt("PVN_BATTLE_NUM",this.pvnBattleCnt);
		Game.SaveData.SetInt("PVN_MY_TURN",this.pvnMyTotalTurn);
		Game.SaveData.SetFloat("PVN_MY_TIME",this.pvnMyTotalTime);
		Game.SaveData.SetString("PVN_LOG_TIME",this.pvnSendLogTime);
		Game.SaveData.SetString("PVN_LOG_COLLECT",this.pvnSendLogCollect);
	}

	/// <summary>
	/// Pvn戦闘回数セット
	/// </summary>
	/// <param name="_cnt">戦闘数</param>
	public void SetPvnBattleCnt(int _cnt){
		// Sets the battle counter and opens a new log segment.
		this.pvnBattleCnt = _cnt;
		
		//戦闘ごとの区切り文字をつける
		if(pvnBattleCnt != 0){
			// For every count except 0 a "|" is appended to both logs, so "1.23,4.50" becomes
			// "1.23,4.50|" before the next battle's answers; calling with the same non-zero count
			// twice appends two separators.
			this.pvnSendLogTime += "|";
			this.pvnSendLogCollect += "|";
		}

		// Only the count is saved here; the logs with their new separators are saved by the next
		// AddUserPvnLog or SaveQuestData.
		Game.SaveData.SetInt("PVN_BATTLE_NUM",this.pvnBattleCnt);
	}
	
	/// <summary>
	/// 自分の先頭に積まれるログに加算
	/// </summary>
	/// <param name="_turn">ターン数</param>
	/// <param name="_cllect">正解数</param>
	/// <param name="_time">解答時間</param>
	public void AddUserPvnLog(int _turn,int _collect,float _time){
		// Adds one answer to the player's totals and both logs, saving all four values at once.
		this.pvnMyTotalTurn += _turn;
		float f_time = 0;
		// The time is rounded to two decimals through a string round trip, so the total matches
		// the values written to the log; 4.499 adds 4.50.
		if(float.TryParse(_time.ToString("F2"),out f_time)){
			this.pvnMyTotalTime += f_time;
		}
		
		//ログの区切り文字
		if(this.pvnSendLogCollect != string.Empty 
		   && this.pvnSendLogCollect.Substring(this.pvnSendLogCollect.Length-1) != "|"){
			// A "," goes in only when the collect log is non-empty and does not end with "|", so
			// the first entry of a battle has no leading comma; the collect log alone decides this
			// for both strings.
			this.pvnSendLogTime += ",";//区切り文字
			this.pvnSendLogCollect += ",";//区切り文字
		}
		
		// Time goes in with two decimals and the correct count as a plain integer, in the same
		// positions in both logs.
		this.pvnSendLogTime += _time.ToString("F2");
		this.pvnSendLogCollect += _collect.ToString();
		
		// All four values are saved after each answer, so a resume loses at most the answer in
		// progress.
		Game.SaveData.SetInt("PVN_MY_TURN",this.pvnMyTotalTurn);
		Game.SaveData.SetFloat("PVN_MY_TIME",this.pvnMyTotalTime);
		Game.SaveData.SetString("PVN_LOG_TIME",this.pvnSendLogTime);
		Game.SaveData.SetString("PVN_LOG_COLLECT",this.pvnSendLogCollect);

		Debug.Log("PvnTimeLog:" + this.pvnSendLogTime);
		Debug.Log("PvnCollectLog:" + this.pvnSendLogCollect);
	}
	
	/// <summary>
	/// 回答結果を保存
	/// </summary>
	/// <param name="_index">ユーザID</param>
	/// <param name="_turn">今戦闘のターン数</param>
	/// <param name="_time">今戦闘かかった時間</param>
	public void AddPvnData(int _index,int _turn,float _time){
		// Adds an opponent's turn count and time at the given player index; the index must be
		// below the length set by InitPvnData, or the array access throws.
		this.pvnTotalTime[_index] += _time;
		this.pvnTotalTurn[_index] += _turn;
	}

	/// <summary>
	/// ライフの増加をview反映
	/// </summary>
	void life_view_update(){

		// Does nothing until the first accepted status response, since the stamina fields would
		// still be zero.
		if(IsSetUserStatusData){
			// Elapsed seconds measured on the server clock: the server's own gap from refresh to
			// timestamp plus the seconds counted locally since then.
			TimeSpan ts = this.ServerTime - refreshTime;
			int tp = (int)ts.TotalSeconds + t_time;
			
			// Skips the update when no time has passed or the cycle is unset, leaving the last
			// StaminaView and FullHealingTimeStr in place.
			if(tp > 0 && TIME_CYCLE > 0){
				// Points recovered since the refresh: with TIME_CYCLE 300 and tp 1000 this is 3.
				int heals = (int)Mathf.Floor((float)tp/(float)TIME_CYCLE);
				
				int sv = (int)Stamina + heals;
				
				// Caps the shown stamina at the maximum, so long absences cannot show more than
				// MaxStamina.
				if(sv >= MaxStamina){
					StaminaView = MaxStamina;
				}else{
					StaminaView = sv;
				}
				
				// The countdown is only shown while stamina is below maximum.
				if(StaminaView < MaxStamina){
					// Seconds from the refresh time to the next point: 300 × (3 + 1) = 1200.
					int ntps = TIME_CYCLE*(heals + 1) ;
					DateTime newtime = refreshTime.AddSeconds(ntps);
					// Subtracting tp and then taking the span back makes tp2 equal to tp, 1000 in
					// the example.
					DateTime newtime2 = newtime.AddSeconds((double)-tp);
					TimeSpan ts3 = newtime.Subtract(newtime2);
					int tp2 = (int)ts3.TotalSeconds;
					
					// Seconds left to the next point: 1200 - 1000 = 200.
					int ATOSeconds = ntps - tp2;
					if(ATOSeconds >= 0){
						System.TimeSpan ATOX2 = new System.TimeSpan(0,0,ATOSeconds);
						int ls3 = ATOX2.Seconds;
						int lm3 = ATOX2.Minutes;
						
						// Only minutes and seconds are shown, so 200 seconds reads 03:20; a wait
						// of an hour or more would lose its hours part.
						FullHealingTimeStr = string.Format("{0,0:d2}",lm3) + ":" + string.Format("{0,0:d2}",ls3);
					}else{
						FullHealingTimeStr = string.Empty;
					}
				}else{
					FullHealingTimeStr = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// 初回かどうか
	/// </summary>
	/// <returns>初回フラグ</returns>
	public bool IsFirstBoot()
	{
		// Stored unencrypted; a missing key reads as 0, so a fresh install counts as first boot
		// until SetBooted runs.
		return (Game.SaveData.GetIntNotEncrypt(FIRST, 0) == 0) ? true : false;
	}
	
	/// <summary>
	/// 起動済みフラグをセットする
	/// </summary>
	public void SetBooted()
	{
		// Saved at once so the flag survives a crash right after the first launch.
		Game.SaveData.SetIntNotEncrypt(FIRST, 1);
		Game.SaveData.Save();
	}

	public void SetDisableResume()
	{
		// Clears the resume code so CheckSaveData returns NONE on the next boot.
		Game.SaveData.SetInt(HAS_SAVEDATA, 0);
		Game.SaveData.Save();
	}

	public void SaveCurrentVersion()
	{
		// Records the app version that wrote the save; CheckSaveData compares against it.
		Game.SaveData.SetString(APP_VERSION_NAME, NetworkNative.getNativeVersionName());
		Game.SaveData.Save();
	}


	public GameManager.SceneState CheckSaveData() {
		// Decides which scene to resume into from HAS_SAVEDATA, after rejecting saves from an
		// unsupported or newer version.
		int hasSaveData = Game.SaveData.GetInt(HAS_SAVEDATA, 0);
		Debug.Log("hasSaveData:" + hasSaveData);

		// A save without a version reads as 1.0.0 and is rejected by the check below;
		// System.Version throws on a string it cannot parse.
		string saveDataVersionName = Game.SaveData.GetString(APP_VERSION_NAME, "1.0.0");
		string currVersionName = NetworkNative.getNativeVersionName();
		System.Version saveDataVer = new System.Version(saveDataVersionName);
		System.Version currVer = new System.Version(currVersionName);

		// Saves written before 1.2.7 are not resumed; for example a save marked 1.2.6 returns
		// NONE.
		if (saveDataVer < new System.Version("1.2.7")) {
			Debug.LogError("saveDataVersion is not supported. " + saveDataVer.ToString());
			return GameManager.SceneState.NONE;
		}

		// A save from a newer app version than the one running, as after a downgrade, is also not
		// resumed.
		if (currVer < saveDataVer) {
			Debug.LogError("saveDataVersion is larger than currentVersion. " + currVer.ToString() + "," + saveDataVer.ToString());
			return GameManager.SceneState.NONE;
		}

		// Maps the codes written by SaveAllPlayerStatus: 1 to QUEST, 2 to BATTLE, 3 to GUILD_MAIN;
		// 0 and any other value fall through to NONE.
		if (hasSaveData == 1) {
			return GameManager.SceneState.QUEST;
		} else if (hasSaveData == 2) {
			return GameManager.SceneState.BATTLE;
		}else if(hasSaveData == 3){
			return GameManager.SceneState.GUILD_MAIN;
		}

		return GameManager.SceneState.NONE;
	}

	/// <summary>
	/// True while audio is paused; starts true so the first frame with a resume signal of 0
	/// unmutes.
	/// </summary>
	bool soundResumeFlag = true;
	private void CheckAudioState(){
		// Native reports 0 when sound may play; the flag makes each transition apply once instead
		// of every frame.
		int soundResume = Native.getSoundResume();
		if (soundResume == 0 && this.soundResumeFlag) {
			Debug.Log ("CheckAudioState volume = 1");
			AudioListener.pause = false;
			AudioListener.volume = 1.0f;
			this.soundResumeFlag = false;
		} else if (soundResume != 0 && !this.soundResumeFlag) {
			Debug.Log("CheckAudioState volume = 0");
			AudioListener.pause = true;
			AudioListener.volume = 0.0f;
			this.soundResumeFlag = true;
		}
	}
	/// <summary>
	/// Saves status before asking native code to end the process.
	/// </summary>
	private void ApplicationTerminate(){
		Debug.Log ("ApplicationTerminate");
		
		// Saving must finish before the kill command, since nothing runs after it.
		OnApplicationQuit();
		Native.ProcessKillCommit();
	}

	/// <summary>
	/// Unity calls this with true on pause and false on resume.
	/// </summary>
	void OnApplicationPause(bool iPaused){
		Debug.Log("Pause:" + iPaused);
		if (iPaused){
			Debug.Log ("Paused");
			//一時停止になったときの処理
			this.pauseTimer = DateTime.Now;

			// Pausing saves everything, the same as quitting, because the process may be killed
			// while in the background.
			this.OnApplicationQuit ();
		}else{
			Debug.Log ("Resume");
			// Resume work runs in ApplicationPauseFalseAction using pauseTimer set above.
			this.ApplicationPauseFalseAction ();
		}
	}

	void ApplicationPauseFalseAction()
	{
		Debug.Log ("ApplicationPauseFalseAction");
		// Length of the background stay in seconds, passed to the quiz timer if a quiz manager
		// exists.
		float pausedSeconds = (float)(DateTime.Now - this.pauseTimer).TotalSeconds;
		if (EL_Singleton<QuizManager>.GetInstance() != null) {
			EL_Singleton<QuizManager>.GetInstance().SetBootDeltaTime(pausedSeconds);
		}

		// 復帰時にテキストを再描画
		SysFontText[] sysFontTexts = (SysFontText[])UnityEngine.Object.FindSceneObjectsOfType(typeof(SysFontText));
		foreach (SysFontText sysFontText in sysFontTexts) {
			if (sysFontText.gameObject.activeInHierarchy) {
				sysFontText.Redraw();
			}
		}

		// Every web view found is refreshed, active or not.
		WebViewObject[] webViews = (WebViewObject[])UnityEngine.Object.FindSceneObjectsOfType(typeof(WebViewObject));
		foreach (WebViewObject webView in webViews) {
			webView.Refresh();
		}
	}

	/// <summary>
	/// すべてのプレイヤーステータスセーブデータを保存する
	/// </summary>
	public void SaveAllPlayerStatus( bool isPause = false )
	{
		//クエスト側の情報を保存
		Game.SaveData.SetInt(CURRENT_WORLD_ID, currentWorldId);
		// World, area, coming-soon and review flags are written on every save, whatever the scene.
		Game.SaveData.SetInt(CURRENT_AREA_ID, currentAreaId);

		Game.SaveData.SetInt(COMING_SOON_VIEWED, m_ComingSoonViewed);
		Game.SaveData.SetInt(IS_REVIEW, isReview ? 1 : 0);

		// Collects the scene and transition flags that decide below which data set and resume code
		// to save.
		GameManager.SceneState nState = EL_Singleton<GameManager>.GetInstance().GetCurrentScene();
		QuestManager q = EL_Singleton<QuestManager>.GetInstance();
		bool isEventBoss = (q != null && q.isEventBossState());
		bool isGoInGame = EL_Singleton<GameManager>.GetInstance().IsGotoInGame();

		bool isGotoOutGame = EL_Singleton<GameManager>.GetInstance().IsGotoOutGame();
		bool isResumeGame = EL_Singleton<GameManager>.GetInstance().IsResumeGame();
		bool isPvn = (EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN);

		// Branch order sets priority: leaving the game clears the resume code; a resume in
		// progress writes nothing and keeps the old code; quest, event boss or entering battle
		// save quest data with code 1; battle saves battle data with code 2; PVN in the guild
		// scene saves battle data with code 3; anything else clears the code.
		if (isGotoOutGame) {
			Game.SaveData.SetInt(HAS_SAVEDATA, 0);
		} else if (isResumeGame) {
			// NOP
		} else if (nState == GameManager.SceneState.QUEST			// クエストにいる
			|| isEventBoss											// イベント戦闘中
			|| isGoInGame) {										// クエストから戦闘前

			// Covers the moment between the quest map and battle as a quest resume.
			this.SaveQuestData(); // クエストに保存
			Game.SaveData.SetInt(HAS_SAVEDATA, 1);

		} else if (nState == GameManager.SceneState.BATTLE){

			// Battle saves include the quest data as well, since SaveBattleData calls
			// SaveQuestData first.
			this.SaveBattleData(isPause); // 戦闘に保存
			Game.SaveData.SetInt(HAS_SAVEDATA, 2);

		} else if(isPvn && nState == GameManager.SceneState.GUILD_MAIN){

			// PVN battles use the same battle save but their own code 3 so CheckSaveData resumes
			// into GUILD_MAIN.
			this.SaveBattleData(isPause); // 戦闘に保存
			Game.SaveData.SetInt(HAS_SAVEDATA, 3);
			
		} else {

			// Any other scene is saved with code 0, so the next boot does not resume.
			Game.SaveData.SetInt(HAS_SAVEDATA, 0);
		}

		// All writes above go to storage in this one call.
		Game.SaveData.Save();

	}

	private void LoadCommonData() {
		// World and area default to 1 when nothing was saved.
		this.currentWorldId = Game.SaveData.GetInt(CURRENT_WORLD_ID, 1);
		this.currentAreaId = Game.SaveData.GetInt(CURRENT_AREA_ID, 1);

		this.m_ComingSoonViewed = Game.SaveData.GetInt(COMING_SOON_VIEWED, 0);
		this.isReview = Game.SaveData.GetInt(IS_REVIEW, 0) == 1 ? true : false;
		
		// Minimum app version per area id: area 3 needs 1.1.6 and area 4 needs 1.2.8.
		Dictionary<int, string> responsedVersionsDic = new Dictionary<int, string>();
		responsedVersionsDic.Add(3, "1.1.6");
		responsedVersionsDic.Add(4, "1.2.8");

		string currVersionName = NetworkNative.getNativeVersionName();

		// A saved area that the running version cannot show falls back to area 1; for example area
		// 4 saved and version 1.2.7 running resets to 1.
		if (responsedVersionsDic.ContainsKey(this.currentAreaId)) {
			if (new System.Version(currVersionName) < new System.Version(responsedVersionsDic[this.currentAreaId])) {
				this.currentAreaId = 1;
			}
		}
	}


	private void OnApplicationQuit () 
	{
		// Always saves with isPause false, both at quit and when called from OnApplicationPause.
		Debug.Log ("OnApplicationQuit");
		
		// ポーズされた場合はポーズフラグを渡す
		SaveAllPlayerStatus(false);
	}

	private void ApplicationQuitAction(bool isPause = false) 
	{
		// Passes the pause flag through to SaveAllPlayerStatus.
		SaveAllPlayerStatus(isPause); // ポーズされた場合はポーズフラグを渡す
	}

	public int GetQuizNum() {
		// Quiz progress saved by SaveBattleData; 0 when no battle was saved.
		return Game.SaveData.GetInt(BATTLE_QUIZ_NUM, 0);
	}

	public bool IsDoneAwakeSkillRecoverHp() {
		// Stored as 1 or 0 by SaveBattleData.
		return Game.SaveData.GetInt("DONE_AWAKESKILL_RECOVERHP", 0) == 1;
	}

	public int GetTreasureState() {
		return Game.SaveData.GetInt("TREASURE_STATE", 0);
	}

	public int GetTreasureDroppedEnemyIndex() {
		// -1 means no enemy dropped a treasure; SaveQuestData resets it to -1.
		return Game.SaveData.GetInt("TREASURE_DROPPED_ENEMY_INDEX", -1);
	}

	/// <summary>
	/// 戦闘セーブデータを保存する
	/// </summary>
	private void SaveBattleData(bool isPause = false) {
		
		// クエストセーブデータを保存する
		SaveQuestData();

		// 助っ人セーブデータを保存する
		// ここでヘルパーを更新しない

		if (EL_Singleton<QuizManager>.GetInstance() == null) {
			// Quest data has already been saved by this point; without a quiz manager the
			// battle-specific keys are not touched, and the treasure keys stay at the reset values
			// SaveQuestData just wrote.
			return;
		}
		// The helper position is saved here too, since SaveHelperData is not called on this path
		// for PVN.
		Game.SaveData.SetInt("SAVERS_INDEX", this.saversIndex);

		// 問題進行
		Game.SaveData.SetInt(BATTLE_QUIZ_NUM, EL_Singleton<QuizManager>.GetInstance().QuizNum);
		// Stored as 1 or 0 for IsDoneAwakeSkillRecoverHp.
		Game.SaveData.SetInt("DONE_AWAKESKILL_RECOVERHP", EL_Singleton<QuizManager>.GetInstance().isDoneAwakeSkillRecoverHp ? 1 : 0);
		
		// バトルのステータスを保存
		if (EL_Singleton<DeckManager>.GetInstance() != null) {
			// Deck state is stored as its enum integer, and LoadBattleData casts it back.
			Game.SaveData.SetInt("DECKMANAGER_STATE", (int)EL_Singleton<DeckManager>.GetInstance().state);
			
			// Index follows the slot position, including empty slots, so saved buffs match the
			// slots that LoadBattleBuffData reads back.
			int index = 0;
			// A saved slot index from 5 up would not be read back, since LoadBattleBuffData reads
			// card slots 0 to 4.
			foreach(Card card in EL_Singleton<DeckManager>.GetInstance().cards) {
				// Null slots write nothing, so keys left from an earlier save can remain for that
				// slot unless ClearBuffData ran.
				if (card != null) {
					// Every buff type gets its own key group, such as CARD<TYPE>0TURN, with the
					// type name in upper case.
					foreach(Card.BuffType buffType in Enum.GetValues(typeof(Card.BuffType))) {
						Card.Buff buff = card.GetBuff(buffType);
						string header = "CARD" + buffType.ToString().ToUpper();

						if (buff != null) {
							
							// Stores turns, value, value type and attribute; LoadBattleBuffData
							// restores a buff only when TURN is above 0.
							Game.SaveData.SetInt(header + index.ToString() + "TURN", buff.turn);
							Game.SaveData.SetFloat(header + index.ToString() + "VALUE", buff.value);
							Game.SaveData.SetInt(header + index.ToString() + "VALUETYPE", buff.valueType);
							Game.SaveData.SetInt(header + index.ToString() + "ATTR", buff.attr);

						} else {
	
							// Missing buffs are marked with TURN -1 so the loader skips them; the
							// other three keys are left as they were.
							Game.SaveData.SetInt(header + index.ToString() + "TURN", -1); // 無効なデータをセットする

						}
					}
				}
				// Incremented for null slots too, keeping index equal to slot position.
				index++;
			}
		}
		
		// バトルのステータスを保存
		if (EL_Singleton<QuizManager>.GetInstance() != null) {
			// Quiz state is stored as an integer and cast back in LoadBattleData.
			Game.SaveData.SetInt("QUIZMANAGER_STATE", (int)EL_Singleton<QuizManager>.GetInstance().state);

			// Stores kDefaultQuizTime minus the current quiz time rather than the raw time.
			Game.SaveData.SetFloat("QUIZ_SAVE_TIME", QuizManager.kDefaultQuizTime - EL_Singleton<QuizManager>.GetInstance().time);

			//クイズに回答済みフラグ
			Game.SaveData.SetInt("QUIS_ISANSWERD",(
				EL_Singleton<QuizManager>.GetInstance().isAnswered
				)
				? 1 : 0);

			//得意ジャンル問題
			ArrayList goodGenreQuizData = EL_Singleton<QuizManager>.GetInstance().GetGoodGenreQuizData();
			// A null list is saved as an empty string instead of leaving the previous list in
			// place.
			if( goodGenreQuizData != null ){
				
				// Each quiz is serialized with its own QuizDataToJson into a JSON array.
				JSONObject arrayJsonObject = new JSONObject(JSONObject.Type.ARRAY);
				
				foreach( QuizData quizData in goodGenreQuizData ){
					JSONObject quizDataJsonObject = quizData.QuizDataToJson();
					arrayJsonObject.Add( quizDataJsonObject );
				}
				//データを保存
				Game.SaveData.SetString( GOOD_GENRE_QUIZ_DATA, arrayJsonObject.print() );
			} else {
				Game.SaveData.SetString( GOOD_GENRE_QUIZ_DATA, string.Empty );
			}
			
			//同色回答得点用スタックを保存
			JSONObject singleColorStackJsonObject = EL_Singleton<QuizManager>.GetInstance().SingleColorStackToJson();
			// The single-color answer stack is always rewritten while a quiz manager exists.
			Game.SaveData.SetString( SINGLE_COLOR_STACK, singleColorStackJsonObject.print() );
		}
		
		// Treasure state and index overwrite the reset values SaveQuestData wrote; without an
		// enemy manager the reset values are written again below.
		if (EL_Singleton<EnemyManager>.GetInstance() != null) {
			// Treasure values are stored as ints, read back by GetTreasureState and
			// GetTreasureDroppedEnemyIndex.
			Game.SaveData.SetInt("TREASURE_STATE", (int) EL_Singleton<EnemyManager>.GetInstance().treasureState);
			Game.SaveData.SetInt("TREASURE_DROPPED_ENEMY_INDEX", (int) EL_Singleton<EnemyManager>.GetInstance().treasureDroppedEnemyIndex);

			// Same per-slot layout as the cards, under ENEMY<TYPE><index> keys; LoadBattleBuffData
			// reads enemy slots 0 to 2.
			int index = 0;
			foreach(Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys) {
				if (enemy != null) {
					foreach(Enemy.BuffType buffType in Enum.GetValues(typeof(Enemy.BuffType))) {
						Enemy.Buff buff = enemy.GetBuff(buffType);
						string header = "ENEMY" + buffType.ToString().ToUpper();
						
						if (buff != null) {

							Game.SaveData.SetInt(header + index.ToString() + "TURN", buff.turn);
							Game.SaveData.SetFloat(header + index.ToString() + "VALUE", buff.value);
							Game.SaveData.SetInt(header + index.ToString() + "VALUETYPE", buff.valueType);
							Game.SaveData.SetInt(header + index.ToString() + "ATTR", buff.attr);
							
						} else {
							
							Game.SaveData.SetInt(header + index.ToString() + "TURN", -1); // 無効なデータをセットする
							
						}
					}
					// In defender mode the first enemy's maximum turn count is saved once, under
					// DEF_MAX_TURN.
					if (EL_Singleton<GameManager>.GetInstance().IsDefender() && index == 0) {
						Game.SaveData.SetInt("DEF_MAX_TURN", EL_Singleton<EnemyManager>.GetInstance().enemys[0].param.maxTurn);
					}
				}
				index++;
			}
			
		} else {

			// No enemy manager means no treasure to resume, so the state goes back to defaults.
			Game.SaveData.SetInt("TREASURE_STATE", 0);
			Game.SaveData.SetInt("TREASURE_DROPPED_ENEMY_INDEX", -1);
		}
	}

	public bool LoadBattleData() {
		// Battle resume needs the quest data first; if that fails, nothing battle-specific is
		// restored.
		if (!LoadQuestData()) return false;

		try {
			if (EL_Singleton<DeckManager>.GetInstance() != null) {
				// A missing key restores Idle for the deck and Pre for the quiz below.
				EL_Singleton<DeckManager>.GetInstance().state = (DeckManager.State)Game.SaveData.GetInt("DECKMANAGER_STATE", (int)DeckManager.State.Idle );
			}
			
			// バトルのステータスを保存
			if (EL_Singleton<QuizManager>.GetInstance() != null) {
				EL_Singleton<QuizManager>.GetInstance().state = (QuizManager.State)Game.SaveData.GetInt("QUIZMANAGER_STATE", (int)QuizManager.State.Pre );
			}
			
			// The PVN branch depends on the saved quest mode, not on the current GameManager mode.
			if (Game.SaveData.GetInt(QUEST_MODE, (int)GameManager.QUEST_MODE.NORMAL) == (int)GameManager.QUEST_MODE.PVN) {

				// Rebuilds the match user list and PVN logs in GameManager from the stored JSON.
				EL_Singleton<GameManager>.GetInstance().SetPvnData_JSON(new JSONObject(Game.SaveData.GetString(PVN_DATA, string.Empty))); // pvnMatchUserDataList, userPvnLogDataList

				//Pvnバトルデータ
				this.pvnBattleCnt 			= Game.SaveData.GetInt("PVN_BATTLE_NUM",0);
				this.pvnMyTotalTurn 		= Game.SaveData.GetInt("PVN_MY_TURN",0);
				this.pvnMyTotalTime 		= Game.SaveData.GetFloat("PVN_MY_TIME",0);
				this.pvnSendLogTime 		= Game.SaveData.GetString("PVN_LOG_TIME",string.Empty);
				this.pvnSendLogCollect 		= Game.SaveData.GetString("PVN_LOG_COLLECT",string.Empty);
			}

			// Buffs are restored separately by LoadBattleBuffData, which callers run once the
			// cards and enemies exist.
			return true;
		} catch (Exception e) {
			Debug.LogError("LoadBattleData failed.");
			Debug.LogError(e);
			// Any exception gives false after logging; values already applied before the failure
			// stay in place.
			return false;
		}
	}

	public void ClearBuffData() {
		// Marks every card and enemy buff slot empty so old buffs are not restored into a new
		// battle.
		foreach(Card.BuffType buffType in Enum.GetValues(typeof(Card.BuffType))) {
			string header = "CARD" + buffType.ToString().ToUpper();
			// Five card slots, the same range LoadBattleBuffData reads.
			for (int i = 0; i < 5; ++i) {
				Game.SaveData.SetInt(header + i.ToString() + "TURN", -1);
				Game.SaveData.SetFloat(header + i.ToString() + "VALUE", 0);
				Game.SaveData.SetInt(header + i.ToString() + "VALUETYPE", 0);
				Game.SaveData.SetInt(header + i.ToString() + "ATTR", 0);
			}
		}

		// Also clears enemy buffs; ClearEnemyBuffData alone leaves card buffs in place.
		ClearEnemyBuffData();
	}

	public void ClearEnemyBuffData() {
		// Three enemy slots, matching LoadBattleBuffData.
		foreach(Enemy.BuffType buffType in Enum.GetValues(typeof(Enemy.BuffType))) {
			string header = "ENEMY" + buffType.ToString().ToUpper();
			for (int i = 0; i < 3; ++i) {
				Game.SaveData.SetInt(header + i.ToString() + "TURN", -1);
				Game.SaveData.SetFloat(header + i.ToString() + "VALUE", 0);
				Game.SaveData.SetInt(header + i.ToString() + "VALUETYPE", 0);
				Game.SaveData.SetInt(header + i.ToString() + "ATTR", 0);
			}
		}
	}

	public void LoadBattleBuffData() {
		// Restores buffs onto existing cards and enemies; the managers must already hold their
		// lists, since slots are looked up by index.
		if (EL_Singleton<DeckManager>.GetInstance() != null) {
			foreach(Card.BuffType buffType in Enum.GetValues(typeof(Card.BuffType))) {
				string header = "CARD" + buffType.ToString().ToUpper();
				for (int i = 0; i < 5; ++i) {
					int turn = Game.SaveData.GetInt(header + i.ToString() + "TURN", 0);
					// Only TURN above 0 restores a buff; the -1 marker and a missing key (read as
					// 0) are skipped.
					if (turn > 0) {
						float param = Game.SaveData.GetFloat(header + i.ToString() + "VALUE", 0);
						int valueType = Game.SaveData.GetInt(header + i.ToString() + "VALUETYPE", 0);
						int attr = Game.SaveData.GetInt(header + i.ToString() + "ATTR", 0);

						Card card = EL_Singleton<DeckManager>.GetInstance().cards[i];
						if (card != null) {
							// The float value is cut to an int on restore, so 2.5 becomes 2.
							card.SetupBuff(buffType, (int)param, valueType, attr, turn);
						}
					}
				}
			}
		}

		if (EL_Singleton<EnemyManager>.GetInstance() != null) {
			foreach(Enemy.BuffType buffType in Enum.GetValues(typeof(Enemy.BuffType))) {
				string header = "ENEMY" + buffType.ToString().ToUpper();
				// Enemy slots 0 to 2; a list with fewer than three entries throws once a saved
				// turn is found for a missing index.
				for (int i = 0; i < 3; ++i) {
					int turn = Game.SaveData.GetInt(header + i.ToString() + "TURN", 0);
					if (turn > 0) {
						float param = Game.SaveData.GetFloat(header + i.ToString() + "VALUE", 0);
						int valueType = Game.SaveData.GetInt(header + i.ToString() + "VALUETYPE", 0);
						int attr = Game.SaveData.GetInt(header + i.ToString() + "ATTR", 0);
				
						Enemy enemy = EL_Singleton<EnemyManager>.GetInstance().enemys[i];
						if (enemy != null) {
							enemy.SetupBuff(buffType, (int)param, valueType, attr, turn);
						}
					}
				}
			}
		}


	}

	/// <summary>
	/// 助っ人データを読み込む
	/// </summary>
	public void LoadHelperData() {

		// Rebuilds the helper card from HELPER_USER_CARD, with an empty JSON object when nothing
		// was saved.
		EL_Singleton<GameManager>.GetInstance().currentHelperJSONObject = new JSONObject(Game.SaveData.GetString(HELPER_USER_CARD, string.Empty));
		if( EL_Singleton<GameManager>.GetInstance().currentHelperJSONObject != null ){
			UserCardData helper = new UserCardData();
			helper.json2UserCard( EL_Singleton<GameManager>.GetInstance().currentHelperJSONObject );
			EL_Singleton<GameManager>.GetInstance().currentHelper = helper;
			
			if(helper != null){
				// Battle values saved by SaveHelperData override those in the card JSON.
				EL_Singleton<GameManager>.GetInstance().currentHelper.currentHp = (XorInt)Game.SaveData.GetInt( "HELPER_CURRENT_HP", 0 );
				EL_Singleton<GameManager>.GetInstance().currentHelper.currentSPTurn = (XorInt)Game.SaveData.GetInt( "HELPER_CURRENT_TURN", 0 );
				EL_Singleton<GameManager>.GetInstance().currentHelper.specialSkillUsageCount = (XorInt)Game.SaveData.GetInt( "HELPER_SPECIAL_SKILL_USAGE_COUNT", 0 );
			}
		}

		EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusJSONObject = new JSONObject(Game.SaveData.GetString(HELPER_USER_STATUS, string.Empty));
		// The helper's status is parsed from the loaded JSON whenever that JSON is non-null.
		if( EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusJSONObject != null ){
			UserStatusData tmpHelpUserStatus = new UserStatusData();
			tmpHelpUserStatus.json2User( EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusJSONObject );
			EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusData = tmpHelpUserStatus;
		}
		
		// Follow flags and helper position use 0 and -1 as defaults.
		this.isSaverFollow			= Game.SaveData.GetInt("IS_SAVER_FOLLOW",0);
		this.isSaverFollower		= Game.SaveData.GetInt("IS_SAVER_FOLLOWER",0);

		this.saversIndex = Game.SaveData.GetInt("SAVERS_INDEX", -1);

		// Set to 1 so the quest start does not load the helper again.
		Game.SaveData.SetInt("HELPER_HAS_SAVE", 1); // クエスト開始時には読み込まないようにする
	}

	/// <summary>
	/// 助っ人を保存
	/// QuestStepDataToJsonにヘルパーが混ざるのでクエスト遷移の前後でセーブをするときはヘルパーを更新しなくてはいけない
	/// </summary>
	private void SaveHelperData() {

		// Battle-changing helper values are saved separately from the card JSON, which keeps the
		// values from the quest start.
		UserCardData helper = EL_Singleton<GameManager>.GetInstance().currentHelper;
		if( helper != null ){
			Game.SaveData.SetInt( "HELPER_CURRENT_HP", (int)EL_Singleton<GameManager>.GetInstance().currentHelper.currentHp );
			Game.SaveData.SetInt( "HELPER_CURRENT_TURN", (int)EL_Singleton<GameManager>.GetInstance().currentHelper.currentSPTurn );
			Game.SaveData.SetInt( "HELPER_SPECIAL_SKILL_USAGE_COUNT", (int)EL_Singleton<GameManager>.GetInstance().currentHelper.specialSkillUsageCount );
		}
		
		Game.SaveData.SetInt("IS_SAVER_FOLLOW",this.isSaverFollow);
		Game.SaveData.SetInt("IS_SAVER_FOLLOWER",this.isSaverFollower);

		Game.SaveData.SetInt("SAVERS_INDEX", this.saversIndex);
		
		// JSON objects are saved only when present, so keys from an earlier helper are kept
		// otherwise.
		if(EL_Singleton<GameManager>.GetInstance().currentHelperJSONObject != null){
			Game.SaveData.SetString(HELPER_USER_CARD, EL_Singleton<GameManager>.GetInstance().currentHelperJSONObject.print());
		}
		
		if(EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusJSONObject){
			Game.SaveData.SetString(HELPER_USER_STATUS, EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusJSONObject.print());
		}
	}

	/// <summary>
	/// クエストセーブデータを保存する
	/// </summary>
	private void SaveQuestData() {
		// Writes the whole quest resume set; works when QuestManager is missing by saving zeros,
		// but GameManager and its current quest data must exist.
		int	mode = (int)EL_Singleton<GameManager>.GetInstance().GetQuestMode();
		QuestManager questMgr = EL_Singleton<QuestManager>.GetInstance();
		Game.SaveData.SetInt(QUEST_MODE,mode);

		// クエストステップ
		int step 		= questMgr == null ? 0 : questMgr.currentStep;
		// Step 0 means quest start and triggers the start-of-quest deck snapshot below.
		Game.SaveData.SetInt(QUEST_STEP,step);

		// カードデータを保存
		JSONObject tmp = null;

		// クエスト開始時、userDeckList を保存する
		if(step == 0){
			// Records which app version started the quest, read by GetQuestStartVersionID.
			Game.SaveData.SetString(QUEST_START_VER, NetworkNative.getNativeVersionName());

			// The start snapshot is written with GetEncryptionInt applied to HEALTH and ATTACK,
			// unlike DECK_DATA below.
			tmp = this.UserDeckDataListToJSON(true);
			if(tmp != null){
				Game.SaveData.SetString(DECK_START,tmp.print());
				// GameManager gets the start deck parsed from that same JSON, so its HEALTH and
				// ATTACK hold the transformed values.
				EL_Singleton<GameManager>.GetInstance().SetUserDeckQuestStart( this.JsonToUserDeckDataList( tmp.print() ) );
			}
		}
		// A negative step is only logged; saving goes on with it.
		if( questMgr != null && questMgr.currentStep < 0 ) {
			Debug.LogError( "Invalid Step Value!!!" );
		}

		// Quest manager counters are saved as 0 when there is no quest manager.
		Game.SaveData.SetInt(QUEST_STATE,questMgr == null ? 0:questMgr.state);
		Game.SaveData.SetInt(QUEST_PROG,questMgr == null ? 0:questMgr.progress);
		Game.SaveData.SetInt(QUEST_COMBO,questMgr == null ? 0:questMgr.comboNum);
		Game.SaveData.SetInt(QUEST_TOTALCORRECTNUM,questMgr == null ? 0:questMgr.totalCorrectNum);
		Game.SaveData.SetInt(QUEST_BATTLENUM,questMgr == null ? 0:questMgr.battleNum);

		tmp = QuizDataListToJson();
		if(tmp != null){
			Game.SaveData.SetString(QUIZ_DATA,tmp.print());
		}

		tmp = UserDeckDataListToJSON(false);
		if(tmp != null){
			Game.SaveData.SetString(DECK_DATA,tmp.print());
		}

		tmp = QuestDataToJson();
		if(tmp != null){
			Game.SaveData.SetString(QUEST_DATA,tmp.print());
		}

		tmp = QuestStepDataToJson();
		if(tmp != null){
			Game.SaveData.SetString(QUESTSTEP_DATA,tmp.print());
		}

		// Drop, quiz log and treasure data are always written, possibly as empty sets.
		Game.SaveData.SetString(DROP_DATA,this.DropDataToJson().print());

		Game.SaveData.SetString(QUIZ_LOG,this.QuizLogToJson().print());

		Game.SaveData.SetString(TREASURE_DATA,this.TreasureDataToJson().print());

		// Only set to 1 here; nothing in this method clears it when no treasures remain.
		if (questMgr != null && questMgr.treasureArrayList.Count > 0) {
			Game.SaveData.SetInt( "TREASURE_HAS_SAVE",1);
		}

		// GameManager must hold current and next area data, since AreaDataToJson reads their
		// fields.
		Game.SaveData.SetString(CURRENT_AREA, this.AreaDataToJson( EL_Singleton<GameManager>.GetInstance().GetCurrentAreaData() ).print());
		Game.SaveData.SetString(NEXT_AREA, this.AreaDataToJson( EL_Singleton<GameManager>.GetInstance().GetNextAreaData() ).print());

		// Tournaments save PVN data and per-player totals; other quests save the helper, so the
		// two never share a save.
		if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
			tmp = EL_Singleton<GameManager>.GetInstance().GetPvnData_JSON();
			if(tmp != null){
				Game.SaveData.SetString(PVN_DATA, tmp.print());
			}
			//Pvnバトルデータ
			Game.SaveData.SetInt("PVN_BATTLE_NUM",this.pvnBattleCnt);
			Game.SaveData.SetInt("PVN_MY_TURN",this.pvnMyTotalTurn);
			Game.SaveData.SetFloat("PVN_MY_TIME",this.pvnMyTotalTime);
			Game.SaveData.SetString("PVN_LOG_TIME",this.pvnSendLogTime);
			Game.SaveData.SetString("PVN_LOG_COLLECT",this.pvnSendLogCollect);
			
			// Loops over pvnPlayerNum; the arrays must be at least that long, as InitPvnData makes
			// them.
			for(int i=0;i<this.pvnPlayerNum;i++){
				Game.SaveData.SetInt("PVN_TOTAL_TURN" + i,this.pvnTotalTurn[i]);
				Game.SaveData.SetFloat("PVN_TOTAL_TIME" + i,this.pvnTotalTime[i]);
			}
		}else{
			// SaveHelperData also writes the follow flags and helper position.
			this.SaveHelperData();
		}

		// Experience snapshot from SetupLastExpData, so the result screen survives a resume.
		Game.SaveData.SetInt(LAST_EXP, Last_Exp);
		Game.SaveData.SetInt(LAST_MAX_EXP, Last_MaxExp);
		Game.SaveData.SetInt(LAST_NOW_LEVEL_START_EXP, Last_NowLevelStartExp);

		Game.SaveData.SetInt(QUESTSTEPACTION_STEPID, QuestStepAction.stepId);

		// Treasure values reset here; SaveBattleData runs after this and writes the real values
		// when an enemy manager exists.
		Game.SaveData.SetInt("TREASURE_STATE", 0);
		Game.SaveData.SetInt("TREASURE_DROPPED_ENEMY_INDEX", -1);
	}

	/// <summary>
	/// AreaDataをJSONへ変換する
	/// </summary>
	/// <param name="iAreaData">i area data.</param>
	private JSONObject AreaDataToJson(AreaData iAreaData){
		
		// Flat field copy; rewardCard is nested only when present, and JsonToAreaData checks for
		// it.
		JSONObject areaDataJson = new JSONObject(JSONObject.Type.OBJECT);
		areaDataJson.AddField("id", iAreaData.id);
		areaDataJson.AddField("worldId", iAreaData.worldId);
		areaDataJson.AddField("name", iAreaData.name);
		areaDataJson.AddField("prevArea", iAreaData.prevArea);
		areaDataJson.AddField("cardId", iAreaData.cardId);
		areaDataJson.AddField("crystal", iAreaData.crystal);
		areaDataJson.AddField("state", iAreaData.state);
		areaDataJson.AddField("imgName", iAreaData.imgName);
		areaDataJson.AddField("x", iAreaData.x);
		areaDataJson.AddField("y", iAreaData.y);
		areaDataJson.AddField("guildX", iAreaData.guildX);
		areaDataJson.AddField("guildY", iAreaData.guildY);
		if(iAreaData.rewardCard != null){
			areaDataJson.AddField ("rewardCard", iAreaData.rewardCard.CardDataToJson ());
		}
		return areaDataJson;
	}
	
	/// <summary>
	/// AreaDataをシリアライズする
	/// </summary>
	/// <returns>The to json.</returns>
	/// <param name="serializedQuestData">Serialized quest data.</param>
	private AreaData JsonToAreaData(string iJsonString){
		// Missing fields fall back to 0 or an empty string through the JsonTo helpers, so a
		// partial or empty save still yields an AreaData.
		JSONObject areaDataJson = new JSONObject(iJsonString);
		AreaData areaData = new AreaData();
		// Coordinates below are read as floats, the rest as ints or strings.
		areaData.id = JsonToInt(areaDataJson.GetField("id"), 0);
		areaData.worldId = JsonToInt(areaDataJson.GetField("worldId"), 0);
		areaData.name = JsonToString(areaDataJson.GetField("name"), string.Empty);
		areaData.prevArea =  JsonToInt(areaDataJson.GetField("prevArea"), 0);
		areaData.cardId = JsonToInt(areaDataJson.GetField("cardId"), 0);
		areaData.crystal = JsonToInt(areaDataJson.GetField("crystal"), 0);
		areaData.state = JsonToInt(areaDataJson.GetField("state"), 0);
		areaData.imgName = JsonToString(areaDataJson.GetField("imgName"), string.Empty);
		areaData.x = JsonToFloat(areaDataJson.GetField("x"), 0);
		areaData.y = JsonToFloat(areaDataJson.GetField("y"), 0);
		areaData.guildX = JsonToFloat(areaDataJson.GetField("guildX"), 0);
		areaData.guildY = JsonToFloat(areaDataJson.GetField("guildY"), 0);
		// rewardCard stays unset when absent.
		if(areaDataJson.HasField("rewardCard")){
			JSONObject json = areaDataJson.GetField("rewardCard");
			CardData rewardCard = new CardData();
			rewardCard.json2CardData(json);
			areaData.rewardCard = rewardCard;
		}
		
		return areaData;
	}

	/// <summary>
	/// クエストデータを読み込む
	/// </summary>
	public bool LoadQuestData() {
		// Restores GameManager from the quest keys in the order written by SaveQuestData; any
		// exception returns false, with the earlier setters already applied.
		try {

			GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();

				// Quiz list, start deck, current deck, quest, step data, areas and mode are
				// restored before the tournament check, which depends on the mode set here.
				gameMgr.SetCurrentQuizDataList( this.JsonToQuizDataList(Game.SaveData.GetString(QUIZ_DATA,string.Empty)) );
				gameMgr.SetUserDeckQuestStart( JsonToUserDeckDataList(Game.SaveData.GetString(DECK_START,string.Empty)) );
				gameMgr.SetUserDeckDataList( JsonToUserDeckDataList(Game.SaveData.GetString(DECK_DATA,string.Empty)) );
				gameMgr.SetCurrentQuestData( JsonToQuestData(Game.SaveData.GetString(QUEST_DATA,string.Empty)) );
				gameMgr.SetCurrentQuestStepData( JsonToQuestStepData(Game.SaveData.GetString(QUESTSTEP_DATA,string.Empty)) );
				gameMgr.SetNextAreaData( JsonToAreaData(Game.SaveData.GetString(NEXT_AREA,string.Empty)));
				gameMgr.SetCurrentAreaData( JsonToAreaData(Game.SaveData.GetString(CURRENT_AREA,string.Empty)));
				gameMgr.SetQuestMode( (GameManager.QUEST_MODE) GetQuestMode() );
			// Tournaments restore PVN JSON; other quests restore the helper, matching the branch
			// in SaveQuestData.
			if(gameMgr.IsTournament()){
				gameMgr.SetPvnData_JSON(new JSONObject(Game.SaveData.GetString(PVN_DATA, string.Empty)));
			}else{
				this.LoadHelperData();
				this.isSaverFollow			= Game.SaveData.GetInt("IS_SAVER_FOLLOW",0);
				this.isSaverFollower		= Game.SaveData.GetInt("IS_SAVER_FOLLOWER",0);
				this.saversIndex = Game.SaveData.GetInt("SAVERS_INDEX", -1);
			}
				// Quiz log and drops are restored in both cases.
				this.quizLog = JsonToQuizLog(Game.SaveData.GetString(QUIZ_LOG,string.Empty));
				this.JsonToDropData(Game.SaveData.GetString(DROP_DATA,string.Empty));

			//経験値情報の復旧
			Last_Exp = Game.SaveData.GetInt(LAST_EXP,0);
			Last_MaxExp = Game.SaveData.GetInt(LAST_MAX_EXP,0);
			Last_NowLevelStartExp = Game.SaveData.GetInt(LAST_NOW_LEVEL_START_EXP,0);

			// Restores the shared static step id saved by SaveQuestData.
			QuestStepAction.stepId = Game.SaveData.GetInt(QUESTSTEPACTION_STEPID, 0);

			// Multi-deck data is optional; nothing changes when none was saved.
			this.LoadMultiDeckData();

			return true;
		} catch (Exception e) {
			// Callers such as LoadBattleData treat false as a resume failure.
			Debug.LogError("LoadQuestData failed.");
			Debug.LogError(e);
			return false;
		}
	}

	/// <summary>
	/// クエストモードセーブ取得
	/// </summary>
	/// <returns></returns>
	public int GetQuestMode() {
		// Raw saved mode; 0 when nothing was saved.
		return Game.SaveData.GetInt(QUEST_MODE,0);
	}

	/// <summary>
	/// 現在のステップセーブ取得
	/// </summary>
	/// <returns></returns>
	public int GetCurrentStep() {
		return Game.SaveData.GetInt(QUEST_STEP,0);
	}

	/// <summary>
	/// 現在のクエスト状態取得
	/// </summary>
	/// <returns></returns>
	public int GetQuestState() {
		return Game.SaveData.GetInt(QUEST_STATE,0);
	}

	/// <summary>
	/// 現在のコンボ数取得
	/// </summary>
	/// <returns></returns>
	public int GetQuestComboNum() {
		return Game.SaveData.GetInt(QUEST_COMBO,0);
	}

	/// <summary>
	/// クエストデータのバージョン取得
	/// </summary>
	public string GetQuestStartVersionID() {
		// Empty string when no quest start was recorded.
		return Game.SaveData.GetString (QUEST_START_VER, string.Empty);
	}

	/// <summary>
	/// 現在の正解数取得
	/// </summary>
	public int GetQuestTotalCorrectNum() {
		return Game.SaveData.GetInt(QUEST_TOTALCORRECTNUM, 0);
	}

	/// <summary>
	/// 現在の想定戦闘数取得
	/// </summary>
	/// <returns></returns>
	public int GetQuestBattleNum() {
		return Game.SaveData.GetInt(QUEST_BATTLENUM,0);
	}
	
	/// <summary>
	/// 現在のクエスト進捗状態取得
	/// </summary>
	/// <returns></returns>
	public int GetQuestProgress() {
		return Game.SaveData.GetInt(QUEST_PROG,0);
	}
	
	/// <summary>
	/// Treasure"TreasureResultData"-Serialize
	/// </summary>
	/// <returns></returns>
	private JSONObject TreasureDataToJson(){
		// Serializes the quest manager's treasure list; without a quest manager the count is 0 and
		// the array is empty.
		QuestManager q = EL_Singleton<QuestManager>.GetInstance();
		int treasureNum = q!=null?q.treasureArrayList.Count:0;
		JSONObject treasureDatasJsonObject = new JSONObject(JSONObject.Type.OBJECT);
		treasureDatasJsonObject.AddField("TREASURE_COUNT",treasureNum);
		JSONObject treasureArrayJsonObject = new JSONObject(JSONObject.Type.ARRAY);
		// Each entry is cast to TreasureResultData, so the list must hold only that type.
		for( int i = 0; i < treasureNum; i++ ){
			//各データをJsonへ変換
			JSONObject treasureDataJsonObject = this.CreateTreasureResultDataJson((TreasureResultData)q.treasureArrayList[i]);
			treasureArrayJsonObject.Add(treasureDataJsonObject);
		}
		treasureDatasJsonObject.AddField("TREASURE_ARRAY", treasureArrayJsonObject);
		return treasureDatasJsonObject;
	}
	
	/// <summary>
	/// TreasureResultDataをSerialize
	/// </summary>
	/// <returns></returns>
	private JSONObject CreateTreasureResultDataJson(TreasureResultData treasureResultData){
		// Short keys stpnum and r, matching JsonToTreasureData.
		JSONObject treasureDataJsonObject =new JSONObject(JSONObject.Type.OBJECT);
		treasureDataJsonObject.AddField("stpnum",treasureResultData.stepNum);
		treasureDataJsonObject.AddField("r",treasureResultData.result);
		return treasureDataJsonObject;
	}
	
	public ArrayList JsonToTreasureData(string jsonstr){
		// Rebuilds treasure results from the format TreasureDataToJson writes.
		JSONObject json = new JSONObject(jsonstr);
		ArrayList returnlist = new ArrayList();
		Debug.Log(jsonstr);
		// TREASURE_COUNT decides the loop length, so the array must hold at least that many
		// entries.
		int num = Convert.ToInt32(json.GetField("TREASURE_COUNT").n);
		ArrayList arr = json.GetField("TREASURE_ARRAY").list;
		// Each entry becomes a TreasureResultData with its step number and result.
		for(int i=0;i<num;i++){
			JSONObject IndividualJson = (JSONObject)arr[i];
			int _stepNumData = Convert.ToInt32(IndividualJson.GetField("stpnum").n);
			int _rvalue = Convert.ToInt32(IndividualJson.GetField("r").n);
			Debug.Log("stpnum=" + _stepNumData+"  r="+_rvalue);
			TreasureResultData TreasureData = new TreasureResultData(_stepNumData,_rvalue);
			returnlist.Add(TreasureData);
		}
		Debug.Log(returnlist.Count);
		return returnlist;
	}

	private JSONObject DropDataToJson() {

		// Drop counts plus one CARDi key per dropped card; without a drop manager the count is 0
		// and the card list is never read.
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		
		DropManager drop = EL_Singleton<DropManager>.GetInstance();
		// cardNum also decides how many cardList entries are read, so the list must be at least
		// that long.
		int cardNum = drop == null ? 0:drop.cardNum;
		int moneyNum = drop == null ? 0:drop.moneyNum;

		json.AddField("CARDNUM",cardNum);
		json.AddField("MONEY",moneyNum);
		// For example, three cards give keys CARD0, CARD1 and CARD2.
		for(int i = 0;i < cardNum;i++){
			json.AddField("CARD" + i,drop.cardList[i]);
		}

		return json;
	}

	private void JsonToDropData(string str) {

		// Fills dropCardNum, dropMoneyNum and dropCardList; a missing CARDNUM or MONEY field
		// throws and LoadQuestData reports failure.
		JSONObject json = new JSONObject(str);
		this.dropCardNum = (int)json.GetField("CARDNUM").n;
		this.dropMoneyNum = (int)json.GetField("MONEY").n;
		// Capacity is set from the count, and the loop reads exactly that many CARDi keys.
		this.dropCardList = new List<int>(this.dropCardNum);
		for(int i = 0;i < this.dropCardNum;i++){
			this.dropCardList.Add((int)json.GetField("CARD" + i).n);
		}

	}

	private QuestStepData JsonToQuestStepData(string str) {
		
		// Rebuilds quest steps from the keys QuestStepDataToJson writes; TYPE, VAL, ENEMY_NUM and
		// TREASUREQUIZ are needed for every step.
		JSONObject json  = new JSONObject(str);
		
		QuestStepData tmpData = new QuestStepData();
		
		// The saved step count decides how many indexed key groups are read.
		tmpData.stepNum = (int)json.GetField("QUESTSTEP_NUM").n;
		tmpData.questStepList = new ArrayList(tmpData.stepNum);
		
		for(int i = 0; i < tmpData.stepNum;i++){
			QuestStep queststep = new QuestStep();
			queststep.type = (int)json.GetField("QUESTSTEP_TYPE"+i).n;
			queststep.val = (int)json.GetField("QUESTSTEP_VAL"+i).n;
			
			// 分岐戦闘情報取得
			int enemyNum = (int)json.GetField("ENEMY_NUM"+i).n;
			// Enemy count 0 means a step with no battle, and DROP_ENEMYID is read only when
			// enemies exist, as the writer saves it.
			if(enemyNum != 0){
				queststep.battleEnemyData = new BattleEnemyData();
				queststep.battleEnemyData.enemyDataList = new ArrayList(enemyNum);
				// Drop enemy id is read once per step.
				queststep.dropEnemyId = (int)json.GetField("DROP_ENEMYID"+i).n;
				
				for(int k = 0;k < enemyNum;k++){
					// Enemy keys combine step and slot, such as 2ENEMY0ID for step 2, enemy 0.
					queststep.battleEnemyData.enemyDataList.Add(GetEnemyDataByJson(json, i+"ENEMY"+k));
				}
			}else{
				queststep.battleEnemyData = null;
			}
			// 1 means the step holds a treasure quiz saved with the same step index.
			var treasureQuizflg = (int)json.GetField("TREASUREQUIZ" + i).n;
			// 宝箱時のクイズデータ
			if( treasureQuizflg == 1 ) {
				QuizData quizData = new QuizData();
				// Quiz fields share this JSON, under keys such as ID2 and TEXT2 for step 2.
				GetQuizDataByJson( json, ref quizData, i );
				queststep.treasureQuizData = quizData;
			} else {
				queststep.treasureQuizData = null;
			}
			
			tmpData.questStepList.Add(queststep);
		}
		
		return tmpData;
	}
	/// <summary>
	/// 現在のセーブ用クエストステップデータをjsonへ変換する
	/// </summary>
	private JSONObject QuestStepDataToJson(){

		// Returns null when there is no step data; SaveQuestData then keeps the previous
		// QUESTSTEP_DATA.
		QuestStepData quest = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
		// A null result leaves the earlier save in place.
		if(quest == null){
			return null;
		}

		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		
		json.AddField("QUESTSTEP_NUM",quest.questStepList.Count);
		
		for(int i = 0;i < quest.questStepList.Count;i++){
			QuestStep questItem = (QuestStep)quest.questStepList[i];
			
			json.AddField("QUESTSTEP_TYPE"+i,questItem.type);
			json.AddField("QUESTSTEP_VAL"+i,questItem.val);
			
			if(questItem.battleEnemyData != null){
				json.AddField("ENEMY_NUM"+i,questItem.battleEnemyData.enemyDataList.Count);
				json.AddField("DROP_ENEMYID"+i,questItem.dropEnemyId);
				for(int j = 0;j < questItem.battleEnemyData.enemyDataList.Count;j++){
					EnemyData enemyItem = (EnemyData)questItem.battleEnemyData.enemyDataList[j];
					// Each enemy is flattened under a step-and-slot prefix so all steps fit in one
					// object.
					this.SetEnemyDataToJson(json,enemyItem,i+"ENEMY"+j);
				}
			}else{
				// Writes 0 so the reader knows to skip enemies for this step.
				json.AddField("ENEMY_NUM"+i, 0);
			}
			if( questItem.treasureQuizData != null ) {
				json.AddField("TREASUREQUIZ" + i, 1);
				// The quiz goes under the step index; the quiz keys do not collide with the
				// QUESTSTEP_ and ENEMY keys.
				this.SetQuizDataToJson(json, questItem.treasureQuizData, i);
			} else {
				json.AddField("TREASUREQUIZ" + i, 0);
			}

		}
		return json;
	}
	
	/// <summary>
	/// 与えられたエネミーデータをjsonへ変換する
	/// </summary>
	/// <returns>The enemy data to json.</returns>
	private void SetEnemyDataToJson(JSONObject json, EnemyData enemy,string key){
		
		// Writes every enemy field under the given prefix; skill and AI are optional nested
		// objects.
		json.AddField(key+"ID",enemy.id);
		json.AddField(key+"NAME",enemy.name);
		json.AddField(key+"MAXHP",enemy.hp);
		// Negative HP and current turn are saved as 0; an enemy at -30 HP resumes at 0.
		json.AddField(key+"HP",Mathf.Max(enemy.currentHp, 0));
		json.AddField(key+"TURN",enemy.turn);
		json.AddField(key+"CTURN",Mathf.Max(enemy.currentTurn, 0));
		json.AddField(key+"ATTR",enemy.attr);
		json.AddField(key+"ATTACK",enemy.attack);
		json.AddField(key+"TEXNAME",enemy.middleImg);
		json.AddField(key+"BREEDNUM",enemy.breedNum);
		json.AddField(key+"BREEDNAME",enemy.breedName);
		json.AddField(key + "TARGET", enemy.target);
		json.AddField(key + "STATUS", (int) enemy.status);
		// Skill and AI are written only when present, and the reader checks for them.
		if(enemy.skill != null){
			json.AddField(key+"SKILL",enemy.skill.ToJson());
		}
		if(enemy.ai != null){
			json.AddField(key+"AI",enemy.ai.ToJson());
		}
		json.AddField(key+"PREEMPTIVEATTACK",enemy.preemptiveAttack);
	}
	
	/// <summary>
	/// jsonに与えられたエネミーデータ(戦闘ごと)を取得する
	/// </summary>
	/// <returns>The enemy data by json.</returns>
	private EnemyData GetEnemyDataByJson(JSONObject json,string key){
		
		// Reads required fields directly, so a missing ID, NAME, HP or TURN key throws; later
		// fields have fallbacks.
		EnemyData enemy = new EnemyData();
		enemy.id = (int)json.GetField(key+"ID").n;
		enemy.name = json.GetField(key+"NAME").str;
		enemy.hp = (int)json.GetField(key+"MAXHP").n;
		enemy.currentHp = (int)json.GetField(key+"HP").n;
		enemy.turn = (int)json.GetField(key+"TURN").n;
		enemy.currentTurn = (int)json.GetField(key+"CTURN").n;
		enemy.attr = (int)json.GetField(key+"ATTR").n;
		enemy.attack = (int)json.GetField(key+"ATTACK").n;
		enemy.middleImg = json.GetField(key+"TEXNAME").str;
		// STATUS is optional and defaults to None.
		if (json.HasField(key + "STATUS")) {
			enemy.status = (Enemy.Status)(int)json.GetField(key + "STATUS").n;
		} else {
			enemy.status = Enemy.Status.None;
		}
		if(json.HasField(key+"SKILL")){
			enemy.skill = new EnemySkillData();
			enemy.skill.json2Skill(json.GetField(key+"SKILL"));
		}
		if(json.HasField(key+"AI")){
			enemy.ai = new EnemyAIData();
			enemy.ai.json2EnemyAIData(json.GetField(key+"AI"));
		}
		// Preemptive attack defaults to false when absent.
		enemy.preemptiveAttack = json.GetBool(key + "PREEMPTIVEATTACK", false);
		if (json.HasField(key+"BREEDNUM")) {
			enemy.breedNum = (int)json.GetField(key+"BREEDNUM").n;
		}
		if (json.HasField(key + "BREEDNAME")) {
			enemy.breedName =json.GetField(key+"BREEDNAME").str;
		}
		// If reading TARGET throws, for example when it is absent, the error is logged and target
		// falls back to 0.
		try {
			enemy.target = (int)json.GetField(key + "TARGET").n;
		} catch (Exception e) {
			Debug.LogError(e.Message);
			enemy.target = 0;
		}

		return enemy;
	}

	private QuestData JsonToQuestData(string str) {
		
		// Rebuilds QuestData from QuestDataToJson's keys; the core fields are required, while boss
		// type, time and weather use defaults.
		JSONObject json = new JSONObject(str);
		
		QuestData quest = new QuestData();
		
		quest.id 			= (int)json.GetField("QUEST_ID").n;
		quest.title			= json.GetField("QUEST_TITLE").str;
		quest.progressMsg1 	= (int)json.GetField("QUEST_PROGRESS1").n;
		quest.progressMsg2 	= (int)json.GetField("QUEST_PROGRESS2").n;
		quest.msg1 			= json.GetField("QUEST_PROMES1").str;
		quest.msg2 			= json.GetField("QUEST_PROMES2").str;
		quest.b_modelType	= (int)json.GetField("QUEST_BMODEL").n;
		quest.d_modelType	= (int)json.GetField("QUEST_DMODEL").n;
		quest.stageTitle	= json.GetField("STAGE_TITLE").str;
		quest.bgmId			= (int)json.GetField("QUEST_BGMID").n;
		// Boss type is read with a 0 default.
		quest.bossType		= json.GetInt("QUEST_BOSS_TYPE", 0);
		quest.dungeonType   = (int)json.GetField("DUNGEON_TYPE").n;
		
		quest.bTexNum		= (int)json.GetField("QUEST_BTNUM").n;
		
		// Texture names go into b_texture by index, up to the saved count.
		for(int i = 0; i < quest.bTexNum; i++) {
			quest.b_texture[i] = json.GetField("QUEST_BTEX" + i).str;
		}
		
		// Time zone and weather are stored as ints and cast back, 0 when absent.
		quest.b_TimeZone	= (QuestData.TimeZone)json.GetInt("QUEST_BTIME", 0);
		quest.b_Weather		= (QuestData.Weather)json.GetInt("QUEST_BWEATHER", 0);
		
		quest.dTexNum		= (int)json.GetField("QUEST_DTNUM").n;
		
		for(int i = 0; i < quest.dTexNum; i++) {
			quest.d_texture[i] = json.GetField("QUEST_DTEX" + i).str;
		}
		
		quest.d_TimeZone	= (QuestData.TimeZone)json.GetInt("QUEST_DTIME", 0);
		quest.d_Weather		= (QuestData.Weather)json.GetInt("QUEST_DWEATHER", 0);
		// Talk fields are optional; absent ones leave the QuestData's initial value.
		if(json.HasField("QUEST_TALK_TEXT1")){
			quest.talkText1 = json.GetField("QUEST_TALK_TEXT1").str;
		}
		if(json.HasField("QUEST_TALK_IMG1")){
			quest.talkImg1 = json.GetField("QUEST_TALK_IMG1").str;
		}
		if(json.HasField("QUEST_TALK_TEXT2")){
			quest.talkText2 = json.GetField("QUEST_TALK_TEXT2").str;
		}
		if(json.HasField("QUEST_TALK_IMG2")){
			quest.talkImg2 = json.GetField("QUEST_TALK_IMG2").str;
		}
		if(json.HasField("QUEST_TALK_TEXT3")){
			quest.talkText3 = json.GetField("QUEST_TALK_TEXT3").str;
		}
		if(json.HasField("QUEST_TALK_IMG3")){
			quest.talkImg3 = json.GetField("QUEST_TALK_IMG3").str;
		}
		if(json.HasField("QUEST_TALK_TEXT4")){
			quest.talkText4 = json.GetField("QUEST_TALK_TEXT4").str;
		}
		if(json.HasField("QUEST_TALK_IMG4")){
			quest.talkImg4 = json.GetField("QUEST_TALK_IMG4").str;
		}
		return quest;
	}
	
	private JSONObject QuestDataToJson(){
		
		// Requires GetCurrentQuestData to be non-null, since its fields are read without a check.
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		
		// Serializes the current quest from GameManager into flat keys.
		QuestData quest = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		
		json.AddField("QUEST_ID",quest.id);
		json.AddField("QUEST_TITLE",quest.title);
		json.AddField("QUEST_PROGRESS1",quest.progressMsg1);
		json.AddField("QUEST_PROGRESS2",quest.progressMsg2);
		json.AddField("QUEST_PROMES1",quest.msg1);
		json.AddField("QUEST_PROMES2",quest.msg2);
		json.AddField("QUEST_BMODEL",quest.b_modelType);
		json.AddField("QUEST_DMODEL",quest.d_modelType);
		json.AddField("STAGE_TITLE",quest.stageTitle);
		json.AddField("QUEST_BGMID",quest.bgmId);
		json.AddField("QUEST_BOSS_TYPE", quest.bossType);
		json.AddField("DUNGEON_TYPE",quest.dungeonType);
		
		json.AddField("QUEST_BTNUM",quest.bTexNum);
		
		for(int i = 0; i < quest.bTexNum; i++) {
			json.AddField("QUEST_BTEX" + i, quest.b_texture[i]);
		}
		
		json.AddField("QUEST_BTIME",(int)quest.b_TimeZone);
		json.AddField("QUEST_BWEATHER",(int)quest.b_Weather);
		
		json.AddField("QUEST_DTNUM",quest.dTexNum);
		
		for(int i = 0; i < quest.dTexNum; i++) {
			json.AddField("QUEST_DTEX" + i, quest.d_texture[i]);
		}
		
		json.AddField("QUEST_DTIME",(int)quest.d_TimeZone);
		json.AddField("QUEST_DWEATHER",(int)quest.d_Weather);

		// Null talk strings become empty so every talk key is always written.
		string text1 = quest.talkText1;
		if(text1 == null){
			text1 = string.Empty;
		} 
		string text2 = quest.talkText2;
		if(text2 == null){
			text2 = string.Empty;
		}
		string text3 = quest.talkText3;
		if(text3 == null){
			text3 = string.Empty;
		}
		string text4 = quest.talkText4;
		if(text4 == null){
			text4 = string.Empty;
		}
		string img1 = quest.talkImg1;
		if(img1 == null){
			img1 = string.Empty;
		}
		string img2 = quest.talkImg2;
		if(img2 == null){
			img2 = string.Empty;
		}
		string img3 = quest.talkImg3;
		if(img3 == null){
			img3 = string.Empty;
		}
		string img4 = quest.talkImg4;
		if(img4 == null){
			img4 = string.Empty;
		}
		
		// All eight talk keys are written, so the loader's HasField checks succeed for data saved
		// here.
		json.AddField( "QUEST_TALK_TEXT1", text1 );
		json.AddField( "QUEST_TALK_IMG1", img1 );
		json.AddField( "QUEST_TALK_TEXT2", text2 );
		json.AddField( "QUEST_TALK_IMG2", img2 );
		json.AddField( "QUEST_TALK_TEXT3", text3 );
		json.AddField( "QUEST_TALK_IMG3", img3 );
		json.AddField( "QUEST_TALK_TEXT4", text4 );
		json.AddField( "QUEST_TALK_IMG4", img4 );
		
		return json;
	}

	private ArrayList JsonToQuizLog(string str) {
		
		// Reads LOG_NUM entries, each needing all five indexed fields, such as USER_ID0 and
		// QUIZ_ID0.
		JSONObject json = new JSONObject(str);
		
		int size = (int)json.GetField("LOG_NUM").n;
		ArrayList returnlist = new ArrayList();
		for(int i = 0;i < size;i++){
			QuizLogData tmp = new QuizLogData(	(int)json.GetField(USER_ID+i).n,
			                                  	(int)json.GetField("QUIZ_ID"+i).n,
			                                 	(int)json.GetField("QUIZ_TYPE"+i).n,
			                                 	(int)json.GetField("QUIZ_GENRE"+i).n,
			                                 	(int)json.GetField("QUIZ_RESULT"+i).n);
			returnlist.Add(tmp);
		}
		return returnlist;
	}
	
	private JSONObject QuizLogToJson(){

		// One group of five keys per entry plus the count; every entry must be a QuizLogData.
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("LOG_NUM",quizLog.Count);
		for(int i = 0;i < quizLog.Count;i++){
			QuizLogData tmp = (QuizLogData)quizLog[i];
			// The user id key prefix reuses the public USER_ID constant.
			json.AddField(USER_ID+i,tmp.userId);
			json.AddField("QUIZ_ID"+i,tmp.quizId);
			json.AddField("QUIZ_TYPE"+i,tmp.quizType);
			json.AddField("QUIZ_GENRE"+i,tmp.genre);
			json.AddField("QUIZ_RESULT"+i,tmp.result);
		}

		return json;
	}

	/// <summary>
	/// マルチデッキデータを保存する
	/// </summary>
	public void SaveMultiDeckData() {
		// Serializes every deck, compresses the text with zlib and stores it as Base64; when
		// GameManager has no decks nothing is written.
		JSONObject deckJson = UserMultiDeckDataToJson();
		
		if (deckJson != null) {
			// Compressing keeps the stored string short; LoadMultiDeckData undoes Base64 and zlib
			// in reverse order.
			byte[] compressed = ZlibStream.CompressString( deckJson.print() );
			string ret = Convert.ToBase64String(compressed);

			Game.SaveData.SetString( MULTI_DECK_DATA, ret );
			// Main deck number and deck count are saved only together with the deck data.
			Game.SaveData.SetInt( MAIN_DECK_NO_DATA, EL_Singleton<GameManager>.GetInstance().GetMainDeckNo() );
			Game.SaveData.SetInt( MAX_DECK_NUM_DATA, EL_Singleton<GameManager>.GetInstance().GetMaxDeckNum() );
		}
	}
	
	private void LoadMultiDeckData() {
		// Restores decks, main deck number and deck count; an empty or missing string changes
		// nothing.
		string compressedString = Game.SaveData.GetString(MULTI_DECK_DATA,string.Empty);

		// Bad Base64 or zlib data throws, which LoadQuestData catches as a load failure.
		if (!string.IsNullOrEmpty(compressedString)) {
			byte[] compressed = Convert.FromBase64String(compressedString);
			string decompressed = ZlibStream.UncompressString( compressed );

			UserDeckData[][] deckData = JsonToUserMultiDeckData( new JSONObject( decompressed ) );
			EL_Singleton<GameManager>.GetInstance().SetUserMultiDeckData( deckData );
			EL_Singleton<GameManager>.GetInstance().SetMainDeckNo( Game.SaveData.GetInt(MAIN_DECK_NO_DATA,0) );
			EL_Singleton<GameManager>.GetInstance().SetMaxDeckNum( Game.SaveData.GetInt(MAX_DECK_NUM_DATA,0) );
		}
	}
	
	private JSONObject UserMultiDeckDataToJson () {
		// Array of arrays, one inner array per deck, in GameManager's order.
		JSONObject json = new JSONObject( JSONObject.Type.ARRAY );
		UserDeckData[][] decks = EL_Singleton<GameManager>.GetInstance().GetUserMultiDeckData();
		// null tells SaveMultiDeckData to skip saving.
		if( decks == null ) {
			return null;
		}
		foreach( UserDeckData[] userDeckDataList in decks ) {
			JSONObject itemJson = new JSONObject( JSONObject.Type.ARRAY );
			foreach( UserDeckData userDeckData in userDeckDataList ) {
				itemJson.Add( userDeckData.UserDeckDataToJson() );
			}
			json.Add( itemJson );
		}
		return json;
	}
	
	private UserDeckData[][] JsonToUserMultiDeckData( JSONObject decksJson ) {
		// Every entry of the outer and inner lists must be a JSONObject; decks come back in saved
		// order.
		ArrayList decks = decksJson.list;
		List<UserDeckData[]> returnDecksList = new List<UserDeckData[]>();
		foreach( JSONObject deckJson in decks ) {
			ArrayList cards = deckJson.list;
			List<UserDeckData> returnDeckList = new List<UserDeckData>();
			foreach( JSONObject cardJson in cards ) {
				UserDeckData card = new UserDeckData();
				card.json2UserDeck( cardJson );
				returnDeckList.Add( card );
			}
			returnDecksList.Add( returnDeckList.ToArray() );
		}
		return returnDecksList.ToArray();
	}
	
	private ArrayList JsonToUserDeckDataList(string str) {
		// Reads USER_DECK_LENGTH entries; a missing length gives an empty list. HEALTH and ATTACK
		// are used as read, so the start snapshot keeps its transformed values.
		JSONObject json = new JSONObject(str);
		
		if( json == null ){
			return null;
		}

		// A missing length counts as 0.
		int length = JsonToInt(json.GetField("USER_DECK_LENGTH"), 0);
		ArrayList tmpUDDlist = new ArrayList(length);
		for( int i = 0;i < length;i++ ){
			tmpUDDlist.Add( this.GetUserDeckDataByJson( i, json ) );
		}
		return tmpUDDlist;
	}

	private UserDeckData JsonToHelperData(string str) {
		// Returns the card at HELPER_INDEX when the HELPER flag is 1, otherwise null.
		JSONObject json = new JSONObject(str);
		// The HELPER field must exist, or its access throws.
		if( json.GetField( "HELPER" ).n == 1 ) {
			return this.GetUserDeckDataByJson( HELPER_INDEX, json );
		}
		return null;
	}
	
	private UserDeckData GetUserDeckDataByJson( int i, JSONObject json ) {
		// Reads one card at index i; core fields are required, while usage count, combo, condition
		// and extra params fall back to 0.
		UserDeckData tmp = new UserDeckData();
		tmp.id = (int)json.GetField( "ID" + i ).n;
		// Values go through XorInt wrappers, as in UserDeckData.
		tmp.health = (XorInt)(int)json.GetField( "HEALTH" + i ).n;
		tmp.currentHp = (XorInt)(int)json.GetField( "HP" + i ).n;
		tmp.attack = (XorInt)(int)json.GetField( "ATTACK" + i ).n;
		tmp.attr = (int)json.GetField( "ATTR" + i ).n;
		tmp.currentSPTurn = (XorInt)(int)json.GetField( "SP_TURN" + i ).n;
		// Tolerates saves without this key, with 0 as the default.
		tmp.specialSkillUsageCount = (XorInt)this.JsonToInt( json.GetField( "SP_USAGE_COUNT" + i ), 0 );
		tmp.smallImg = json.GetField( "STEX_NAME" + i ).str;
		tmp.bigImg = json.GetField( "BTEX_NAME" + i ).str;
		tmp.breedName = json.GetString("BREED_NAME" + i, string.Empty);
		tmp.breedNum = json.GetInt("BREED_NUM" + i, 0);
		tmp.rarity = json.GetInt("RARITY" + i, 0);
		tmp.isEnableHaste = json.GetBool("ENABLE_HASTE" + i, false);
		// Skill flag 1 means the skill keys were written; otherwise the skill stays null.
		if( json.GetField( "ANSWERSKILL" + i ).n == 1 ) {
			tmp.answerSkillData = new SkillData();
			tmp.answerSkillData.id = (int)json.GetField( "AS_ID" + i ).n;
			tmp.answerSkillData.name = json.GetField( "AS_NAME" + i ).str;
			tmp.answerSkillData.text = json.GetField( "AS_TEXT" + i ).str;
			tmp.answerSkillData.type = (int)json.GetField( "AS_TYPE" + i ).n;
			tmp.answerSkillData.comboNum = this.JsonToInt( json.GetField( "AS_COMBONUM" + i ), 0 );
			tmp.answerSkillData.condition = this.JsonToInt( json.GetField( "AS_CONDITION" + i ), 0 );
			tmp.answerSkillData.conditionParam = this.JsonToInt( json.GetField( "AS_CONDITION_PARAM" + i ), 0 );
			tmp.answerSkillData.paramType = (int)json.GetField( "AS_PARAMTYPE" + i ).n;
			tmp.answerSkillData.param = (int)json.GetField( "AS_PARAM" + i ).n;
			tmp.answerSkillData.param2 = this.JsonToInt( json.GetField( "AS_PARAM_2_" + i ), 0 );
			tmp.answerSkillData.param3 = this.JsonToInt( json.GetField( "AS_PARAM_3_" + i ), 0 );
			tmp.answerSkillData.param4 = this.JsonToInt( json.GetField( "AS_PARAM_4_" + i ), 0 );
			tmp.answerSkillData.param5 = this.JsonToInt( json.GetField( "AS_PARAM_5_" + i ), 0 );
			tmp.answerSkillData.param6 = this.JsonToInt( json.GetField( "AS_PARAM_6_" + i ), 0 );
			tmp.answerSkillData.target = (int)json.GetField( "AS_TARGET" + i ).n;
			tmp.answerSkillData.fire = (int)json.GetField( "AS_FIRE" + i ).n;
			tmp.answerSkillData.water = (int)json.GetField( "AS_WATER" + i ).n;
			tmp.answerSkillData.thunder = (int)json.GetField( "AS_THUNDER" + i ).n;
			tmp.answerSkillData.timing = (XorInt)(int)json.GetField( "AS_TIME" + i ).n;
		} else {
			tmp.answerSkillData = null;
		}
		if( (int)json.GetField( "SPECIALSKILL" + i ).n == 1 ) {
			tmp.spSkillData = new SkillData();
			tmp.spSkillData.id = (int)json.GetField( "SS_ID" + i ).n;
			tmp.spSkillData.name = json.GetField( "SS_NAME" + i ).str;
			tmp.spSkillData.text = json.GetField( "SS_TEXT" + i ).str;
			tmp.spSkillData.type = (int)json.GetField( "SS_TYPE" + i ).n;
			tmp.spSkillData.comboNum = this.JsonToInt( json.GetField( "SS_COMBONUM" + i ), 0 );
			tmp.spSkillData.condition = this.JsonToInt( json.GetField( "SS_CONDITION" + i ), 0 );
			tmp.spSkillData.conditionParam = this.JsonToInt( json.GetField( "SS_CONDITION_PARAM" + i ), 0 );
			tmp.spSkillData.paramType = (int)json.GetField( "SS_PARAMTYPE" + i ).n;
			tmp.spSkillData.param = (int)json.GetField( "SS_PARAM" + i ).n;
			tmp.spSkillData.param2 = this.JsonToInt( json.GetField( "SS_PARAM_2_" + i ), 0 );
			tmp.spSkillData.param3 = this.JsonToInt( json.GetField( "SS_PARAM_3_" + i ), 0 );
			tmp.spSkillData.param4 = this.JsonToInt( json.GetField( "SS_PARAM_4_" + i ), 0 );
			tmp.spSkillData.param5 = this.JsonToInt( json.GetField( "SS_PARAM_5_" + i ), 0 );
			tmp.spSkillData.param6 = this.JsonToInt( json.GetField( "SS_PARAM_6_" + i ), 0 );
			tmp.spSkillData.target = (int)json.GetField( "SS_TARGET" + i ).n;
			tmp.spSkillData.fire = (int)json.GetField( "SS_FIRE" + i ).n;
			tmp.spSkillData.water = (int)json.GetField( "SS_WATER" + i ).n;
			tmp.spSkillData.thunder = (int)json.GetField( "SS_THUNDER" + i ).n;
			tmp.spSkillData.timing = (XorInt)(int)json.GetField( "SS_TIME" + i ).n;
		} else {
			tmp.spSkillData = null;
		}

		// Cleared first so a card without saved awake skills never keeps old ones.
		tmp.AwakeSkills = null;
		// Checks that the key exists before reading, so older saves without it still load.
		if (json.HasField("HASAWAKESKILLS" + i) && (int)json.GetField("HASAWAKESKILLS" + i).n == 1) {
			var tmpAwakeJson = json.GetField("AWAKESKILLS" + i).list;
			var tmpAwakeSkills = new List<SkillData>();

			foreach (JSONObject skillJson in tmpAwakeJson) {
				SkillData skillData = new SkillData();
				skillData.json2Skill(skillJson);
				tmpAwakeSkills.Add(skillData);
			}
			tmp.AwakeSkills = tmpAwakeSkills.ToArray();
			tmp.awakeSkillLevel = json.GetInt("AWAKESKILLLEVEL" + i, 0);
		}
		
		return tmp;
	}

	private JSONObject UserDeckDataListToJSON( bool is_quest_start_save ) {
		// Current deck as flat indexed keys plus the helper at HELPER_INDEX; returns null when
		// GameManager has no deck list.
		ArrayList userDeckList = EL_Singleton<GameManager>.GetInstance().GetUserDeckDataList();
		if( userDeckList == null ){
			return null;
		}
		JSONObject json = new JSONObject( JSONObject.Type.OBJECT );
		json.AddField( "USER_DECK_LENGTH", userDeckList.Count );
		
		for( int i = 0;i < userDeckList.Count;i++ ){
			UserDeckData tmp = (UserDeckData)userDeckList[i];
			this.SetDeckCardToJSon( json, i, tmp, is_quest_start_save );
		}
		
		// Helper flag 1 or 0 tells JsonToHelperData whether index 5 is filled.
		UserCardData helper = EL_Singleton<GameManager>.GetInstance().currentHelper;
		if( helper != null ){
			json.AddField( "HELPER", 1 );
			this.SetDeckCardToJSon( json, HELPER_INDEX, helper, is_quest_start_save );
		} else {
			json.AddField( "HELPER", 0 );
		}
		
		return json;
	}
	
	private void SetDeckCardToJSon( JSONObject json, int i, UserDeckData tmp, bool is_encryption ) {
		// Writes one card under index i; with is_encryption true, HEALTH and ATTACK go through
		// GetEncryptionInt, which JsonToUserDeckDataList does not reverse.
		json.AddField( "ID" + i, tmp.id );
		// クエスト開始時のみ暗号化
		json.AddField( "HEALTH" + i, is_encryption ? PlayersStatus.GetEncryptionInt((int)tmp.health) : (int)tmp.health );
		// HP, SP turn and usage count are always written as plain values.
		json.AddField( "HP" + i, (int)tmp.currentHp );
		json.AddField( "ATTACK" + i, is_encryption ? PlayersStatus.GetEncryptionInt((int)tmp.attack) : (int)tmp.attack );
		json.AddField( "ATTR" + i, tmp.attr );
		json.AddField( "SP_TURN" + i, (int)tmp.currentSPTurn );
		json.AddField( "SP_USAGE_COUNT" + i, (int)tmp.specialSkillUsageCount );
		json.AddField( "STEX_NAME" + i, tmp.smallImg );
		json.AddField( "BTEX_NAME" + i, tmp.bigImg );
		json.AddField( "BREED_NAME" + i, tmp.breedName );
		json.AddField( "BREED_NUM" + i, tmp.breedNum );
		json.AddField( "RARITY" + i, tmp.rarity );
		json.AddField( "ENABLE_HASTE" + i, tmp.isEnableHaste );
		// The skill flag goes first so the reader knows whether the skill keys exist.
		if( tmp.answerSkillData != null ) {
			json.AddField( "ANSWERSKILL" + i, 1 );
			json.AddField( "AS_ID" + i, tmp.answerSkillData.id );
			json.AddField( "AS_NAME" + i, tmp.answerSkillData.name );
			json.AddField( "AS_TEXT" + i, tmp.answerSkillData.text );
			json.AddField( "AS_TYPE" + i, tmp.answerSkillData.type );
			json.AddField( "AS_COMBONUM" + i, tmp.answerSkillData.comboNum );
			json.AddField( "AS_CONDITION" + i, tmp.answerSkillData.condition );
			json.AddField( "AS_CONDITION_PARAM" + i, tmp.answerSkillData.conditionParam );
			json.AddField( "AS_PARAMTYPE" + i, tmp.answerSkillData.paramType );
			json.AddField( "AS_PARAM" + i, tmp.answerSkillData.param );
			json.AddField( "AS_PARAM_2_" + i, tmp.answerSkillData.param2 );
			json.AddField( "AS_PARAM_3_" + i, tmp.answerSkillData.param3 );
			json.AddField( "AS_PARAM_4_" + i, tmp.answerSkillData.param4 );
			json.AddField( "AS_PARAM_5_" + i, tmp.answerSkillData.param5 );
			json.AddField( "AS_PARAM_6_" + i, tmp.answerSkillData.param6 );
			json.AddField( "AS_TARGET" + i, tmp.answerSkillData.target );
			json.AddField( "AS_FIRE" + i, tmp.answerSkillData.fire );
			json.AddField( "AS_WATER" + i, tmp.answerSkillData.water );
			json.AddField( "AS_THUNDER" + i, tmp.answerSkillData.thunder );
			json.AddField( "AS_TIME" + i, (int)tmp.answerSkillData.timing );
		} else {
			json.AddField( "ANSWERSKILL" + i, 0 );
		}
		if( tmp.spSkillData != null ) {
			json.AddField( "SPECIALSKILL" + i, 1 );
			json.AddField( "SS_ID" + i, tmp.spSkillData.id );
			json.AddField( "SS_NAME" + i, tmp.spSkillData.name );
			json.AddField( "SS_TEXT" + i, tmp.spSkillData.text );
			json.AddField( "SS_TYPE" + i, tmp.spSkillData.type );
			json.AddField( "SS_COMBONUM" + i, tmp.spSkillData.comboNum );
			json.AddField( "SS_CONDITION" + i, tmp.spSkillData.condition );
			json.AddField( "SS_CONDITION_PARAM" + i, tmp.spSkillData.conditionParam );
			json.AddField( "SS_PARAMTYPE" + i, tmp.spSkillData.paramType );
			json.AddField( "SS_PARAM" + i, tmp.spSkillData.param );
			json.AddField( "SS_PARAM_2_" + i, tmp.spSkillData.param2 );
			json.AddField( "SS_PARAM_3_" + i, tmp.spSkillData.param3 );
			json.AddField( "SS_PARAM_4_" + i, tmp.spSkillData.param4 );
			json.AddField( "SS_PARAM_5_" + i, tmp.spSkillData.param5 );
			json.AddField( "SS_PARAM_6_" + i, tmp.spSkillData.param6 );
			json.AddField( "SS_TARGET" + i, tmp.spSkillData.target );
			json.AddField( "SS_FIRE" + i, tmp.spSkillData.fire );
			json.AddField( "SS_WATER" + i, tmp.spSkillData.water );
			json.AddField( "SS_THUNDER" + i, tmp.spSkillData.thunder );
			json.AddField( "SS_TIME" + i, (int)tmp.spSkillData.timing );
		} else {
			json.AddField( "SPECIALSKILL" + i, 0 );
		}
		// Awake skills go as a nested array with their level; cards without them write flag 0
		// only.
		if (tmp.AwakeSkills != null) {
			json.AddField("HASAWAKESKILLS" + i, 1);
			var tmpJson = new JSONObject(JSONObject.Type.ARRAY);
			foreach (var skillData in tmp.AwakeSkills) {
				tmpJson.Add(skillData.ToJson());
			}
			json.AddField("AWAKESKILLS" + i, tmpJson);
			json.AddField("AWAKESKILLLEVEL" + i, tmp.awakeSkillLevel);
		} else {
			json.AddField("HASAWAKESKILLS" + i, 0);
		}
	}
	
	private JSONObject QuizDataListToJson(){
		
		// Current quiz list as indexed keys; null when there is none.
		ArrayList quizDataList = EL_Singleton<GameManager>.GetInstance().GetCurrentQuizDataList();
		if( quizDataList == null ){
			return null;
		}
		
		JSONObject json = new JSONObject( JSONObject.Type.OBJECT );
		json.AddField( "QUIZ_LENGTH", quizDataList.Count );
		for( int i = 0;i < quizDataList.Count;i++ ){
			QuizData tmp = (QuizData)quizDataList[i];
			this.SetQuizDataToJson( json, tmp, i );
		}
		return json;
	}
	
	private ArrayList JsonToQuizDataList(string str) {
		// QUIZ_LENGTH is required; each entry's fields fall back to defaults.
		JSONObject json = new JSONObject(str);
		
		// A missing length throws, which LoadQuestData catches.
		int length = (int)json.GetField("QUIZ_LENGTH").n;
		ArrayList tmpQDlist = new ArrayList(length);
		for( int i = 0;i < length;i++ ){
			QuizData tmp = new QuizData();
			this.GetQuizDataByJson( json, ref tmp, i );
			tmpQDlist.Add( tmp );
		}
		return tmpQDlist;
	}

	private int JsonToInt(JSONObject j, int default_value) {
		// Shared fallback for optional fields: a missing field gives the default, otherwise the
		// number is cut to an int.
		if (j == null) {
			return default_value;
		} else {
			return (int)j.n;
		}
	}

	private float JsonToFloat(JSONObject j, float default_value) {
		if (j == null) {
			return default_value;
		} else {
			return (float)j.n;
		}
	}

	private string JsonToString(JSONObject j, string default_value) {
		if (j == null) {
			return default_value;
		} else {
			return j.str;
		}
	}

	private void SetQuizDataToJson( JSONObject json, QuizData tmp, int i ) {
		// Writes one quiz under index i; the answer count is whatever the QuizData's answer array
		// holds.
		json.AddField( "ID" + i, tmp.id );
		json.AddField( "STATE" + i, (int)tmp.state );
		json.AddField( "GENRE" + i, (int)tmp.genre );
		json.AddField( "DIFFICULTY" + i, tmp.difficulty );
		json.AddField( "RATIO" + i, tmp.answerRatio );
		json.AddField( "LIMIT" + i, tmp.timelimit );
		json.AddField( "ATTR" + i, tmp.attr );
		// Newlines are replaced by @@ when saved; GetQuizDataByJson does not turn them back, so
		// loaded text contains @@.
		if( tmp.text != null ) {
			json.AddField( "TEXT" + i, tmp.text.Replace( "\n", "@@" ) );
		} else {
			json.AddField( "TEXT" + i, string.Empty );
		}
		// One key per answer, such as ANSWER3_0 for quiz 3, answer 0.
		for( int k = 0;k < tmp.answer.Length;k++ ) {
			json.AddField( "ANSWER" + i + "_" + k, tmp.answer[k] );
		}
	}
	
	private void GetQuizDataByJson( JSONObject json, ref QuizData tmp, int i ) {
		// Every field has a default, so a missing quiz index still gives a QuizData.
		tmp.id = JsonToInt(json.GetField( "ID" + i ), 0);
		tmp.state = (QuizData.State)JsonToInt(json.GetField( "STATE" + i ), 0);
		tmp.genre = (QuizData.Genre)JsonToInt(json.GetField( "GENRE" + i ), 0);
		tmp.difficulty = JsonToInt(json.GetField( "DIFFICULTY" + i ), 0);
		tmp.answerRatio = JsonToInt(json.GetField( "RATIO" + i ), 0);
		tmp.timelimit = JsonToInt(json.GetField( "LIMIT" + i ), 0);
		// Text is restored as stored, with @@ kept.
		tmp.text = JsonToString(json.GetField( "TEXT" + i ), string.Empty);
		tmp.attr = JsonToInt(json.GetField( "ATTR" + i ), 0);
		// The loop uses the new QuizData's own answer array length, which must match the saved
		// count for every answer to be read.
		for( int k = 0;k < tmp.answer.Length;k++ ) {
			tmp.answer[k] = JsonToString(json.GetField( "ANSWER" + i + "_" + k ), string.Empty);
		}
	}
	
	/// <summary>
	/// 現在の経験値を保存する。クエストを横断してセーブしておけるように該当Global変数は保存しないように
	/// </summary>
	public void SaveCurrentExp() {
		// Writes only the experience value, without calling Save; it is stored when the next save
		// runs.
		Game.SaveData.SetInt(EXP, Exp);
	}
	public int LoadCurrentExp() {
		// 0 when never saved.
		return Game.SaveData.GetInt(EXP, 0);
	}

	/// <summary>
	/// 表示している並び替え状態の保存
	/// </summary>
	public void SetCardSortMode( int in_param = 0 ) {
		// Unencrypted sort setting, default 0.
		Game.SaveData.SetIntNotEncrypt("CARD_SORT_MODE", in_param);
	}
	public int GetCardSortMode() {
		return Game.SaveData.GetIntNotEncrypt("CARD_SORT_MODE", 0);
	}

	/// <summary>
	/// 並び替え昇順・降順状態
	/// </summary>
	public void SetCardAscendingMode( bool in_param ) {
		// Stored as 1 or 0.
		Game.SaveData.SetIntNotEncrypt("CARD_SORT_ASCENDING", in_param?1:0);
	}
	public bool GetCardAscendingMode() {
		return (Game.SaveData.GetIntNotEncrypt("CARD_SORT_ASCENDING", 0) == 1) ? (true) : (false);
	}

	/// <summary>
	/// 属性の絞込状態
	/// </summary>
	public void SetCardFilterMode( int attr )
	{
		Game.SaveData.SetIntNotEncrypt("CARD_SORT_FILTER_ATTR", attr);
	}
	public int GetCardFilterMode() {
		// Returns 6 when no filter has been stored.
		return Game.SaveData.GetIntNotEncrypt("CARD_SORT_FILTER_ATTR", 6);
	}
	
	/// <summary>
	/// メッセージ通信失敗を保存しておく
	/// </summary>
	/// <param name="in_param">通信失敗ダンプメッセージ</param>
	public void SetWizMessageDump( string in_param = "" ) {
		// Stores the failed message dump unencrypted; an empty string clears it.
		Game.SaveData.SetStringNotEncrypt("WIZ_MES_DUMP", in_param);
	}
	public string GetWizMessageDump() {
		return Game.SaveData.GetStringNotEncrypt("WIZ_MES_DUMP", string.Empty);
	}
	
	/// <summary>
	/// タイムスタンプを保存しておく
	/// </summary>
	public void SetTimeStamp( int in_param = 0 ) {
		// Written each second by TimeStamp with t_time.
		Game.SaveData.SetIntNotEncrypt("TIME_STAMP", in_param);
	}
	public int GetTimeStamp() {
		return Game.SaveData.GetIntNotEncrypt("TIME_STAMP", 0);
	}
	
	/// <summary>
	/// 永続的に必要な音楽ステータス
	/// </summary>
	public void SetConfigStatus_BGM( int in_param = 0 ) {
		// 0 means on, following ConfigSoundFlag.
		Game.SaveData.SetIntNotEncrypt("BGM_ENABLE", in_param);
	}
	// BGM/SE 設定値（0 が ON）
	public static class ConfigSoundFlag {
		/// <summary>
		/// Constants used with the sound getters; 0 is on, so the default of 0 plays sound.
		/// </summary>
		public const int FLAG_ON = 0;
		public const int FLAG_OFF = 1;
	}
	public int GetConfigStatus_BGM() {
		// Defaults to 0, which is on.
		return Game.SaveData.GetIntNotEncrypt("BGM_ENABLE", 0);
	}
	/// <summary>
	/// 永続的に必要なＳＥステータス
	/// </summary>
	public void SetConfigStatus_SE( int in_param = 0 ) {
		Game.SaveData.SetIntNotEncrypt("SE_ENABLE", in_param);
	}
	public int GetConfigStatus_SE() {
		return Game.SaveData.GetIntNotEncrypt("SE_ENABLE", 0);
	}
	
	/// <summary>
	/// 永続的に必要な属性ステータス
	/// </summary>
	public void SetConfigStatus_ZOKUSEI( int in_param = 0 ) {
		Game.SaveData.SetIntNotEncrypt("ZOKUSEI_ENABLE", in_param);
	}
	public int GetConfigStatus_ZOKUSEI() {
		return Game.SaveData.GetIntNotEncrypt("ZOKUSEI_ENABLE", 0);
	}
	/// <summary>
	/// 永続的に必要なストッパー状態を保持
	/// </summary>
	public void SetConfigStatus_STOPPER( int in_param = 0 ) {
		Game.SaveData.SetIntNotEncrypt("STOPPER_ENABLE", in_param);
	}
	public int GetConfigStatus_STOPPER() {
		// 0 means the stopper is off, following STOPPER_ENABLE.
		return Game.SaveData.GetIntNotEncrypt("STOPPER_ENABLE", 0);
	}
	
	/// <summary>
	/// 永続的に必要な行動力回復時Push通知状態を保持
	/// </summary>
	public void SetConfigStatus_NOTIFACTIONFULL( int in_param = 0 ) {
		Game.SaveData.SetIntNotEncrypt("NOTIFACTIONFULL_ENABLE", in_param);
	}
	public int GetConfigStatus_NOTIFACTIONFULL() {
		// 0 means off; setUserLocalNotifications skips action-full alarms while it is 0.
		return Game.SaveData.GetIntNotEncrypt("NOTIFACTIONFULL_ENABLE", 0);
	}

	/// <summary>
	/// 永続的に必要なグリモア通知状態を保持
	/// </summary>
	public void SetConfigStatus_NOTIFGRIMORE( int in_param = 0 ) {
		Game.SaveData.SetIntNotEncrypt("NOTIFGRIMORE_ENABLE", in_param);
	}
	public int GetConfigStatus_NOTIFGRIMORE() {
		// 0 means off; grimoire alarms are skipped while it is 0.
		return Game.SaveData.GetIntNotEncrypt("NOTIFGRIMORE_ENABLE", 0);
	}
	
	/// <summary>
	/// カードチュートリアルステータス保持
	/// </summary>
	public int GetCardTutorialStatus_Deck() {
		// Tutorial flags are unencrypted ints that default to 0.
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_DECK", 0);
	}
	public int GetCardTutorialStatus_PowerUp() {
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_POWERUP", 0);
	}
	public int GetCardTutorialStatus_Sell() {
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_SELL", 0);
	}
	public int GetCardTutorialStatus_Evol() {
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_EVOL", 0);
	}
	public void SetCardTutorialStatus_Deck( int in_param = 0 ) {
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_DECK", in_param);
	}
	public void SetCardTutorialStatus_PowerUp( int in_param = 0 ) {
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_POWERUP", in_param);
	}
	public void SetCardTutorialStatus_Sell( int in_param = 0 ) {
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_SELL", in_param);
	}
	public void SetCardTutorialStatus_Evol( int in_param = 0 ) {
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_EVOL", in_param);
	}

	public Consts.TUTORIAL_ID GetTutorialId() {
		// Local copy updated by SetUserStatusData and by successful SetTutorialProgress.
		return this.TutorialId;
	}

	public int GetTutorialIdSub() {
		return this.TutorialIdSub;
	}

	public void SetTutorialProgress( Consts.TUTORIAL_ID id, int id_sub, OnTutorialProgressCompleteDelegate handle = null, bool isRequest = true ) {
		// The handle replaces any earlier one; the requested step is held in the temp fields until
		// the server confirms it.
		onTutorialProgressCompleteDelegate = handle;
		TutorialId_Temp = id;
		TutorialIdSub_Temp = id_sub;
		// The isRequest argument is always overwritten: a request is sent only when the id differs
		// from the current TutorialId, so a sub-step change within the same id completes locally.
		isRequest = (TutorialId == id) == false;
		if( isRequest ){
			// The server records only the main step id; the sub-step is applied locally on
			// success.
			NetworkRequestManager.GetInstance().storeFinishedTutorialStep( (int)TutorialId_Temp, OnFinishedTutorialStepComplete );
		}else{
			// A result of 0 is treated as success and applies the temp values at once.
			OnFinishedTutorialStepComplete(0);
		}
	}
	
	/// <summary>
	/// チュートリアル進捗情報リクエスト完了
	/// </summary>
	/// <param name="result">マイナスならエラー</param>
	private void OnFinishedTutorialStepComplete( int result ) {
		// Negative results show an error dialog, and its handler sends the same request again, so
		// this repeats until the server accepts or the user leaves.
		if( result < 0 ) {
			// The retry reuses TutorialId_Temp, so it sends whatever value that field holds when
			// the dialog is closed.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_OK, result, (int _result ) => {
				NetworkRequestManager.GetInstance().storeFinishedTutorialStep( (int)TutorialId_Temp, OnFinishedTutorialStepComplete );
			});
		} else {
			// Applied only after success, so a failed request leaves the local tutorial state
			// unchanged.
			TutorialId = TutorialId_Temp;
			TutorialIdSub = TutorialIdSub_Temp;
			if( onTutorialProgressCompleteDelegate != null ){
				onTutorialProgressCompleteDelegate.Invoke();
				// Cleared after the call so a later completion does not fire it twice.
				onTutorialProgressCompleteDelegate = null;
			}
			if( BottomMenuManager.GetInstance() != null ) {
				BottomMenuManager.GetInstance().Refresh();
			}
		}
	}

	/// <summary>
	/// お知らせ解析用
	/// </summary>
	/// <returns></returns>
	public bool isBAN(){
		// Status 3 is the suspended state listed on UserStatus.
		return UserStatus == 3 ? true : false;
	}
	/// <summary>
	/// 引き継ぎ情報を詰め替えるメソッド
	/// </summary>
	/// <returns></returns>
	public void SetAdvancedUserInfo(AdvancedUserData _advancedUserData) {
		// A null argument leaves the earlier account data in place.
		if (_advancedUserData == null) {
			return;
		}

		// Null strings become empty so the Length checks in GetAdvancedUserType and
		// GetAdvancedUserAccount have a string to test.
		this.googleAccount = _advancedUserData.googleAccount ?? string.Empty;
		this.isPasswordSet = _advancedUserData.isPasswordSet;
		this.quizAccount       = _advancedUserData.email ?? string.Empty;
		this.secretQuestionType        = _advancedUserData.secretQuestionType;
		this.secretQuestionAnswer = _advancedUserData.secretQuestionAnswer ?? string.Empty;
		Debug.Log(googleAccount+","+isPasswordSet+","+quizAccount+","+secretQuestionType);
	}

	/// <summary>
	/// 秘密の質問から文字列を返すメソッド
	/// </summary>
	/// <returns></returns>
	private string getSecretQText(int _status) {

		// Maps question types 1 to 4 to localized text; any other type gives an empty string.
		string returnValue = string.Empty;

		if (_status == 1) {
			returnValue = GameString.GetString("ADVANCED_SECRET_Q1");

		} else if (_status == 2) {
			returnValue = GameString.GetString("ADVANCED_SECRET_Q2");

		} else if (_status == 3) {
			returnValue = GameString.GetString("ADVANCED_SECRET_Q3");

		} else if (_status == 4) {
			returnValue = GameString.GetString("ADVANCED_SECRET_Q4");

		} else {
			returnValue = string.Empty;

		}

		return returnValue;

	}

	/// <summary>
	/// 10歳引き継ぎ機能実装済みユーザーのかどうか判定するメソッド
	/// </summary>
	/// <returns></returns>
	public bool IsAdvancedUser() {
		// True for types 3 and 4; -1 means no transfer account.
		return GetAdvancedUserType() > 0;
	}

	public int GetAdvancedUserType()
	{
		
		// A Google account takes priority over the quiz account.
		if (this.googleAccount.Length > 0) {
			return 4;
		}

		if (this.quizAccount.Length > 0)
		{
			return 3;
		}

		// -1 when neither account is set.
		return -1;
	}
	/// <summary>
	/// 引き継ぎ情報を取り出すメソッド
	/// </summary>
	/// <returns></returns>
	public string GetAdvancedUserAccount(bool addSecretQuestion = true)
	{
		// Returns the Google account alone, or the quiz account with the secret question and
		// answer added.
		string returnValue = string.Empty;

		if (this.googleAccount.Length > 0)
		{
			returnValue = this.googleAccount;
		
		} else
		{
			// Copies the quiz account so the added text below does not change the stored string.
			returnValue = this.quizAccount.Clone() as string;
			if (addSecretQuestion)
			{
				// With type 1 and answer "x", the result is the account, a newline, the question
				// text, a space and "x".
				returnValue += "\n";
				returnValue += this.getSecretQText(this.secretQuestionType) ?? string.Empty;
				returnValue +=  " ";
				returnValue += this.secretQuestionAnswer ?? string.Empty;
			}
			
		}
		return returnValue;
	}

	public bool IsGoogleAccountPasswordSet()
	{
		return this.isPasswordSet;
	}

	/// <summary>
	/// Favorite markers are presence-only keys; the stored value is never read.
	/// </summary>
	private readonly string FAVORITE_FIRST = "FAVORITE_FIRST";
	private readonly string FAVORITE_CARD_PREFIX = "FAVORITE_";
	private bool isFavoriteFirst = true;

	public bool chkFirstFavorite()
	{
		// Returns true while FAVORITE_FIRST is absent; once it is found, false is cached for the
		// rest of the session without checking again.
		if (this.isFavoriteFirst) {
			if (Game.SaveData.HasKey(FAVORITE_FIRST) == false) {
				return true;
			}
			// After this, DeleteFavotiteData_us removing the key does not make this return true
			// again until restart.
			this.isFavoriteFirst = false;
		}
		
		return false;
	}

	public bool chkFavoriteCard(int id)
	{
		// A card counts as a favorite when its FAVORITE_<id> key exists, whatever its value.
		if( Game.SaveData.HasKey( FAVORITE_CARD_PREFIX + id.ToString() ) ) {
			return true;
		}
		return false;
	}

	public void DeleteFavotiteData_us(List<int> idList)
	{
		// Removes the first-time marker and each listed card's favorite key; it does not call
		// Save.
		Game.SaveData.DeleteKey(FAVORITE_FIRST);
		foreach (var id in idList) {
			Game.SaveData.DeleteKey(FAVORITE_CARD_PREFIX + id.ToString());
		}
	}

	/// <summary>
	/// Login quiz unlocks once the tutorial reaches COMPLETE or a later id.
	/// </summary>
	public bool IsActiveLoginQuiz {
		get {
			return GetTutorialId() >= Consts.TUTORIAL_ID.COMPLETE;
		}
	}

	/// <summary>
	/// Plain in-memory flag, not saved.
	/// </summary>
	public bool IsPlayableLoginQuiz {
		get;
		set;
	}

	public void SetHoldLoginQuiz(bool hold) {
		// Stored as 1 or 0 in save data; IsHoldLoginQuiz reads it back.
		Game.SaveData.SetInt("LOGINQUIZ_HOLD", hold ? 1 : 0);
	}

	public bool IsHoldLoginQuiz {
		get {
			return (Game.SaveData.GetInt("LOGINQUIZ_HOLD", 0) == 1);
		}
	}

	/// <summary>
	/// FBのID取得
	/// </summary>
	public string GetFacebookId() {
		// Empty string when no id was saved.
		return Game.SaveData.GetString(FACEBOOK_ID, string.Empty);
	}

	/// <summary>
	/// FBのID保存
	/// </summary>
	public void SetFacebookId(string id) {
		// Saved at once so the id survives a crash.
		Game.SaveData.SetString(FACEBOOK_ID, id);
		Game.SaveData.Save();
	}

	/// <summary>
	/// Adds 12345 and then flips all 32 bits through the XOR in long arithmetic: 100 becomes 12445,
	/// then -12446.
	/// </summary>
	public static int GetEncryptionInt( int target_value ) {
		return (int)( target_value + 12345 ^ 0xFFFFFFFF );
	}

	public static int GetDecryptionInt( int target_value ) {
		// Reverses GetEncryptionInt: the XOR flips -12446 back to 12445, and subtracting 12345
		// gives 100.
		return (int)( target_value ^ 0xFFFFFFFF ) - 12345;
	}
	
	public DateTime GetServerTime(){
		// Current server time estimated as the last server timestamp plus the seconds counted by
		// TimeStamp.
		return this.ServerTime.AddSeconds(this.t_time);
	}
	
	public int GetServerTimeWithUnixTime(){
		// Same estimate converted through Utils.DateTimeToUnixTime to an int.
		return Utils.DateTimeToUnixTime(GetServerTime());
	}

}
