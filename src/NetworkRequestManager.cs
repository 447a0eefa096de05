/*
 * Keeps one shared manager that starts server requests and returns their results through
 * callbacks. Each request method resets a static status field to INIT, stores the caller's
 * delegate in a single field, and builds a network action with its post data. It then sends the
 * action and runs the action's wait as a coroutine on the shared MonoBehaviour. If the wait task
 * ends with an error, the status becomes the ExceptionHandler result and the stored delegate is
 * called once with failure defaults. On success, the matching recieve method calls the delegate
 * with the server result and sets the status to DONE. isConnecting reads the static statuses, the
 * defence-event check and the list of running actions to decide whether any request is still in
 * flight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
//using ex2D;
//using MiniJSON;

/// <summary>
/// ネットワークリクエスト管理クラス
/// </summary>
public partial class NetworkRequestManager {
	/// <summary>
	/// 通信ステータス定数
	/// </summary>
	public const int NETWORKREQUESTSTATUS_INIT = 0;
	/// <summary>
	/// A status moves from INIT to DOING just before its coroutine starts, then to DONE once the
	/// matching recieve method has run the callback. DOING is the only value isConnecting tests
	/// for.
	/// </summary>
	public const int NETWORKREQUESTSTATUS_DOING = 1;
	public const int NETWORKREQUESTSTATUS_DONE = 2;
	/// <summary>
	/// Negative values mark failures and take the place of DONE in a status field. Every failure
	/// code is below INIT, so none can be mistaken for INIT, DOING or DONE.
	/// </summary>
	public const int NETWORKREQUESTSTATUS_TIMEOUT = -100000;
	public const int NETWORKREQUESTSTATUS_SYSTEMERROR = -50000;
	public const int NETWORKREQUESTSTATUS_VERSIONERROR = -60000;
	public const int NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR = -70000;
	public const int NETWORKREQUESTSTATUS_DECRYPTIONERROR = -80000;
	/// <summary>
	/// These two codes sit one below the system and decryption codes (-50001 against -50000, -80001
	/// against -80000). They are still distinct values, so an equality test tells them apart.
	/// </summary>
	public const int NETWORKREQUESTSTATUS_NULL_EXCEPTION = -50001;
	public const int NETWORKREQUESTSTATUS_CHECKSUMERROR_EXCEPTION = -80001;

	/// <summary>
	/// Step and crystal replies that the callers answer with a dialog of their own.
	/// </summary>
	public enum NETWORK_REQ_RESPONSE {
		/// <summary>
		/// These are negative like the status codes, but on a separate scale. -1 and -2 here do not
		/// equal any of the status constants above.
		/// </summary>
		ERROR_NO_CRYSTAL = -1,
		ERROR_DECK_COST = -2,
	}

	/// <summary>
	/// How a batch of images is loaded. FAST starts every download at once.
	/// </summary>
	public enum REQUEST_CONNECTION_CONDITION {
		FAST,
	}
	
	/// <summary>
	/// NetworkRequestManagerのインスタンス
	/// </summary>
	public static NetworkRequestManager manager;

	/// <summary>
	/// gameObject変数群 Monobehaviourインスタンス格納
	/// </summary>
	public static MonoBehaviour gameObject;
	
	/// <summary>
	/// Stage用
	/// </summary>
	public int totalUserCardCount = 0;
	/// <summary>
	/// Unlike the status fields these are instance fields. They live as long as the manager that
	/// GetInstance creates, and both start at 0.
	/// </summary>
	public int cardCount = 0;

	
	/// <summary>
	/// デリゲート変数群
	/// </summary>
	
	// ユーザー登録
	private RegisterUserDelegate registerUserDelegate;
	
	// クイックログイン用アカウント作成
	private CreateQuizAccountDelegate createQuizAccountDelegate;
	
	// クイックログイン用アカウント認証
	private AuthQuizAccountDelegate authQuizAccountDelegate;
	
	// 次のNHASH取得
	private NewNHashDelegate newNHashDelegate;
	
	// チュートリアル用カード選択
	private TutorialChoosingCardDelegate tutorialChoosingCardDelegate;
	
	// ワールド情報リスト
	private WorldDataDelegate worldDataDelegate;
	
	// エリア情報リスト
	private AreaDataListDelegate areaDataListDelegate;
	
	// ステージ情報リスト
	private StageDataListDelegate stageDataListDelegate;
	
	// クエスト情報リスト
	private QuestDataListDelegate questDataListDelegate;
	
	// ユーザーデッキ情報リスト
	private UserDeckDataListDelegate userDeckDataListDelegate;

    // ユーザーマルチデッキ
    private UserMultiDeckDataListDelegate userMultiDeckDataListDelegate;
	
	// ユーザーデッキ情報変更反映
	private UserDeckChangeDelegate userDeckChangeDelegate;
	
	// かみさま猫の部屋（お知らせメッセージ）
	private CatMessageDataListDelegate catMessageDataListDelegate;
	
	// ガチャ情報リスト
	private GachaDataListDelegate gachaDataListDelegate;
	
	// ガチャ実行
	private GachaExeDelegate gachaExeDelegate;
	
	// ガチャリトライ完了
	private GachaRetryDoneDelegate gachaRetryDoneDelegate;
	
	//ツイッター・フェイスブックイベント
	private TwFbEventDelegate twFbEventDelegate;
	
	// Facebook連携状態変更
	private FacebookConnectDelegate facebookConnectDelegate;
	
	// Facebook招待可能状態取得
	private FacebookInviteCheckDelegate facebookInviteCheckDelegate;
	
	// Facebook招待リクエスト登録
	private FacebookInviteReserveDelegate facebookInviteReserveDelegate;
	
	// Facebook連携解除
	private FacebookDisconnectDelegate facebookDisconnectDelegate;
	
	// プレゼントボックスデータリスト
	private PresentDataListDelegate presentDataListDelegate;
	
	// プレゼントボックスアイテム受け取り
	private PresentAcceptDelegate presentAcceptDelegate;
	
	// クエスト進捗
	private QuestStepDataDelegate questStepDataDelegate;
	
	// バトルログ送信
	private BattleLogSendDelegate battleLogSendDelegate;
	
	// カード売却
	private CardSellDelegate cardSellDelegate;
	
	// カード合成
	private CardCompoDelegate cardCompoDelegate;
	
	// カード進化
	private CardEvolveDelegate cardEvolveDelegate;
	
	// ユーザーカードリスト取得
	private UserCardListDelegate userCardListDelegate;
	
	// カードNEWタグ更新
	private CardNewTagUpdateDelegate cardNewTagUpdateDelegate;
	
	// フレンド申請
	private AddFollowUserDelegate addFollowUserDelegate;
	
	// フレンド申請解除
	private DeleteFollowUserDelegate deleteFollowUserDelegate;
	
	// ずかん
	private Action<int,int,List<PictBookCardData>,List<PictBookRewardData>> pictBookCardListDelegate;
	/// <summary>
	/// The picture book reward callback. It pairs with the card-list callback above but carries
	/// only the reward list after its int argument.
	/// </summary>
	private Action<int, List<PictBookRewardData>> pictBookRewardDelegate;
	
	// ほんかわフレンド一覧取得
	private ListFriendDelegate listFollowingDelegate;
	/// <summary>
	/// The following and follower lists share one delegate type but have separate fields, each next
	/// to its own status field. Storing one callback does not overwrite the other.
	/// </summary>
	private ListFriendDelegate listFollowerDelegate;
	
	// 詳細フレンド取得
	private FriendDetailDelegate friendDetailDelegate;
	
	// フレンド申請相手探す
	private FriendCandidateListDelegate friendCandidateListDelegate;
	
	// 挨拶を送る
	private SendGreetingDelegate sendGreetingDelegate;
	
	// メッセージ送信可能なフレンドを取得
	private ListMessageSendFriendDelegate listMessageSendFriendDelegate;
	
	// メッセージを送る
	private SendMessageDelegate sendMessageDelegate;
	
	// 受信メッセージ一覧を取得
	private ListMessageDelegate listMessageDelegate;
	
	// ギルド情報取得
	private GuildInfoDelegate guildInfoDelegate;
	
	// PvNマッチングユーザー（バトルページ）
	private PvnMatchUserDelegate pvnMatchUserDelegate;
	// PvNマッチングユーザー（ホーム・メニュー）
	private PvnStepDelegate pvnStepDelegate;
	
	/// PvNバトルログ送信
	private PvnLogSendDelegate pvnLogSendDelegate;
	
	/// PvN敗北通知
	private PvnLoseSendDelegate pvnLoseSendDelegate;
	
	/// イベントダンジョンリスト取得
	private ListEventDungeonDelegate listEventDungeonDelegate;
	// イベントダンジョンふめい進捗状況取得
	private EventDungeonStepDelegate eventDungeonStepDelegate;
	
	/// ユーザーステータス更新
	private UserStatusDelegate userStatusDelegate;
	
	/// ユーザーコメント更新
	private UserCommentUpdateDelegate userCommentUpdateDelegate;
	
	/// スタンプチケット交換
	private StampGetDelegate stampGetDelegate;
	
	/// ログイン時クイズ問題
	private Action<int, LoginQuizData> onRecieveLoginQuizData;
	
	/// ログイン時クイズ結果
	private Action<int, LoginQuizResultData> onRecieveLoginQuizResultData;
	
	/// ログイン時クイズ報酬
	private Action<int, int, List<LoginQuizRewardData>> loginQuizRewardDelegate;
	
	/// 通知許可時登録
	private NotificationRegistrationDelegate notificationRegistrationDelegate;
	
	/// 後出しジャンケンクイズ
	private AdditionalQuizDelegate additionalQuizDelegate;
	
	/// 得意ジャンルクイズ
	private GoodGenreQuizDelegate goodGenreQuizDelegate;
	
	/// フレンド、フォロワーページの数を取得
	private FollowerFollowingNumDelegate followerFollowingNumDelegate;

    /// チュートリアルステップ進捗
    private TutorialStepDelegate tutorialStepDelegate;

    /// チュートリアルボスエネミー
    private TutorialBossEnemyDelegate tutorialBossEnemyDelegate;

    /// 課金時クリスタル追加
    private UsingCrystalDelegate usingCrystalDelegate;
    /// <summary>
    /// Like the fields above, each of these holds a single pending callback. In the request methods
    /// shown, starting a request overwrites its slot, and completing the request calls the callback
    /// once and then clears it to null.
    /// </summary>
    private ParentalPasswordDelegate parentalPasswordDelegate;
    private CheckRegisteredDelegate checkRegisteredDelegate;
    private CheckPurchaseDelegate checkPurchaseDelegate;
    private CheckContinueDelegate checkContinueDelegate;
    private SetOptionSettingsDelegate setOptionSettingsDelegate;
    /// <summary>
    /// changeQuizAccountPassword and changeQuizAccountQuestion both store their callback here. Both
    /// changes therefore report through this one slot and through recieveChangeQuizAccount.
    /// </summary>
    private ChangeQuizAccountPasswordDelegate changeQuizAccountPasswordDelegate;
    private ListPurchaseItemDelegate listPurchaseItemDelegate;
    private RequestSerialListDelegate requestSerialListDelegate;
    private RequestInputSerialDelegate requestInputSerialDelegate;
    private SetPasswordGoogleAccountDelegate setPasswordGoogleAccountDelegate;
    private GoogleAuthForIosDelegate googleAuthForIosDelegate;
    
    /// <summary>
    /// Callbacks for PvN event ranking, PvN event history and the event list. Each pairs with the
    /// status field of the same prefix near the end of the status block.
    /// </summary>
    private RequestPvnEventRankingDelegate requestPvnEventRankingDelegate;
    private RequestPvnEventHistoryDelegate requestPvnEventHistoryDelegate;
    private ListEventDelegate listEventDelegate;

    
    
    /// <summary>
    /// 通信ステータス変数群
    /// </summary>

    // ユーザー登録
    public static int registerUserStatus = 0;

    // ユーザー登録確認
    public static int checkRegisteredStatus = 0;

    // バトル保証用
    public static int requestBattleStatus = 0;

    // 敵画像取得
    public static int requestImageStatus = 0;

    // クイックログイン用アカウント作成
    public static int createQuizAccountStatus = 0;

    // クイックログイン用アカウント認証
    public static int authQuizAccountStatus = 0;

    // 次のNHASH取得
    public static int requestNewHashStatus = 0;

    // チュートリアル用カード選択
    public static int requestTutorialChoosingCardStatus = 0;

    // チュートリアル用エネミー
    public static int requestTutorialBossEnemyStatus = 0;

    // ワールド情報リスト
    public static int requestWorldDataStatus = 0;

    // エリア情報リスト
    public static int requestAreaDataListStatus = 0;

    // ステージ情報リスト
    public static int requestStageDataListStatus = 0;

    // クエスト情報リスト
    public static int requestQuestDataListStatus = 0;

    // ユーザーデッキ情報リスト
    public static int requestUserDeckDataListStatus = 0;

    // ユーザーマルチデッキ情報リスト
    public static int requestUserMultiDeckDataListStatus = 0;

    // ユーザーデッキ：カード小画像
    public static int requestUserDeckImageSmallStatus = 0;

    // ユーザーデッキ：カード大画像
    public static int requestUserDeckImageBigStatus = 0;

    // ユーザーデッキ変更反映
    public static int requestUserDeckChangeStatus = 0;

    // ガチャ情報リスト
    public static int requestGachaDataListStatus = 0;

    // Facebook連携状態変更
    public static int requestFacebookConnectStatus = 0;

    // Facebook招待可能状態取得
    public static int requestFacebookInviteCheckStatus = 0;

    // Facebook招待リクエスト登録
    public static int requestFacebookInviteReserveStatus = 0;

    // Facebook連携解除
    public static int requestFacebookDisconnectStatus = 0;

    // ガチャ実行
    public static int requestGachaExeStatus = 0;

    // ガチャリトライ完了
    public static int requestGachaRetryDoneStatus = 0;

    // ツイッター・フェイスブックイベント
    public static int requestTwFbEventStatus = 0;

    // プレゼントボックスリスト取得
    public static int requestPresentDataListStatus = 0;

    // プレゼントボックスアイテム受け取り
    public static int requestPresentAcceptDataListStatus = 0;
    
    // クエスト進捗
    public static int requestQuestStepDataStatus = 0;

    // カード売却
    public static int requestCardSellStatus = 0;

    // カード合成
    public static int requestCardCompoStatus = 0;

    // カード進化
    public static int requestCardEvolveStatus = 0;

    // ユーザーカードリスト取得
    public static int requestUserCardDataListStatus = 0;

    // カード画像
    public static int requestUserCardImageStatus = 0;
    
    // カードNEWタグ更新
    public static int requestCardNewTagUpdateStatus = 0;
    
    // ずかん
    public static int requestPictBookCardListStatus = 0;
    /// <summary>
    /// The picture book reward status. It has its own field next to the card-list status, and
    /// isConnecting checks both of them.
    /// </summary>
    public static int requestPictBookRewardStatus = 0;
    
    // カード画像（小）
    public static int requestUserCardSmallImageStatus = 0;

    // カード画像（中）
    public static int requestUserCardMiddleImageStatus = 0;

    // カード画像（大）
    public static int requestUserCardBigImageStatus = 0;

    // カード画像（中、から取得したリストを元に _userCardData から生成する）
    public static int requestUserCardMiddleImage2Status = 0;
    
    // バトルログ送信
    public static int requestBattleLogSendStatus = 0;
    
    // 敵画像
    public static int requestEnemyImageStatus = 0;
    
    // エリア画像リスト
    public static int requestAreaTextureListStatus = 0;
    
    // ダンジョン画像リスト
    public static int requestDungeonTextureListStatus = 0;
    
    // フレンド申請状態変更
    public static int requestAddFollowUserStatus = 0;
    
    // フレンド申請状態変更
    public static int requestDeleteFollowUserStatus = 0;
    
    // フレンド一覧取得
    public static int requestListFollowingStatus = 0;
    /// <summary>
    /// The follower list status is kept apart from the following status. Each can be DOING on its
    /// own, and isConnecting checks each one.
    /// </summary>
    public static int requestListFollowerStatus = 0;
    // 詳細フレンド取得
    public static int requestFriendDetailStatus = 0;
    
    // フレンド申請相手探す
    public static int requestFriendCandidateByLevelStatus = 0;
    /// <summary>
    /// The search by name has its own status next to the by-level one, so each search is tracked
    /// separately.
    /// </summary>
    public static int requestFriendCandidateByNameStatus = 0;
    
    // 挨拶を送る
    public static int requestSendGreetingStatus = 0;
    
    // メッセージ送信可能なフレンドを取得
    public static int requestListMessageSendFriendStatus = 0;
    
    // メッセージを送る
    public static int requestSendMessageStatus = 0;
    
    // 受信メッセージ一覧を取得
    public static int requestListMessageStatus = 0;
    
    // メッセージユーザー一覧取得
    public static int requestListMessageUserStatus = 0;
    
    // ギルド情報取得
    public static int requestGuildInfoStatus = 0;
    
    // ギルド情報取得：ギルドマスター画像
    public static int requestGuildMasterImageStatus = 0;
    
    // PvNマッチングユーザー（バトルページ）
    public static int requestPvnMatchUserStatus = 0;
    
    // PvNマッチングユーザー（バトルページ・ホームページ）
    public static int requestPvnStepStatus = 0;
    
    // PvNバトルログ送信
    public static int requestPvnLogSendStatus = 0;
    
    // PvN敗北通知
    public static int requestPvnLoseSendStatus = 0;
    
    // イベントダンジョンリスト取得
    public static int requestListEventDungeonStatus = 0;
    
    // イベントダンジョンふめい進捗状況取得
    public static int requestEventDungeonStepStatus = 0;
    
    // ユーザーステータス更新
    public static int requestUserStatusStatus = 0;
    
    // ユーザーコメント更新
    public static int requestUserCommentUpdateStatus = 0;
    
    // スタンプチケット交換
    public static int requestStampGetStatus = 0;
    
    /// ログイン時クイズ問題
    public static int requestLoginQuizDataStatus = 0;
    
    /// ログイン時クイズ画像
    public static int requestLoginQuizImageStatus = 0;
    
    /// ログイン時クイズ結果
    public static int requestLoginQuizResultDataStatus = 0;
    
    /// ログイン時クイズ報酬
    public static int requestLoginQuizRewardStatus = 0;
    
    /// 通知許可時登録
    public static int requestNotificationRegistrationStatus = 0;
    
    /// 後出しジャンケンクイズ
    public static int requestAdditionalQuizStatus = 0;
    
    /// 得意ジャンルクイズ
    public static int requestGoodGenreQuizStatus = 0;
    
    /// フレンド、フォロワーページの数を取得
    public static int requestFollowerFollowingNumStatus = 0;
    
    /// チュートリアルステップ進捗
    public static int storeFinishedTutorialStepStatus = 0;

    /// 課金時クリスタル追加
    public static int usingCrystalDelegateStatus = 0;
    /// <summary>
    /// Like every status field here, these start at 0, which equals NETWORKREQUESTSTATUS_INIT. A
    /// field reads as in flight only after a request method sets it to DOING.
    /// </summary>
    public static int checkPurchaseStatus = 0;
    public static int checkContinueStatus = 0;
    public static int parentalPasswordStatus = 0;
    public static int setOptionSettingsStatus = 0;
    /// <summary>
    /// Both changeQuizAccountPassword and changeQuizAccountQuestion write this field. DOING here
    /// means one of the two is running, without saying which.
    /// </summary>
    public static int changeQuizAccountStatus = 0;
    public static int requestListPurchaseItemStatus = 0;
    public static int requestSendSerialListStatus = 0;
    public static int requestSendInputSerialStatus = 0;
    public static int setPasswordGoogleAccountStatus = 0;
    public static int googleAuthForIosStatus = 0;
    
    /// PvNイベント
    public static int requestPvnEventRankingStatus = 0;

    /// <summary>
    /// The PvN event history status. Like the ranking status above it starts at INIT, and
    /// isConnecting counts it only while it equals DOING.
    /// </summary>
    public static int requestPvnEventHistoryStatus = 0;

    /// <summary>
    /// The event list status, paired with listEventDelegate. isConnecting checks it with the other
    /// PvN event statuses.
    /// </summary>
    public static int requestListEventStatus = 0;

    


    // 通信中のアクション
    static List<AbstractNetworkAction> m_ActionList = new List<AbstractNetworkAction>();
    
    
    
	
    /// <summary>
    /// Pairs of a request timestamp and a retry count, one pair per prefix (qsd, pvnq, evd). They
    /// are per-instance fields and start at zero.
    /// </summary>
    private ulong qsdReqTimeStamp;
    private int qsdRetryCount;
    private ulong pvnqReqTimeStamp;
    private int pvnqRetryCount;
    private ulong evdReqTimeStamp;
    private int evdRetryCount;

    // 画像取得
    private int m_imageRetryCount;
    /// <summary>
    /// Image-loading state. It holds a retry count, two flags, the Texture2D array of results, and
    /// two callbacks: one that receives the whole set and one that takes an int and a single
    /// Texture2D.
    /// </summary>
    private bool m_isImageLoadCancel;
    private bool m_isImageCacheError;
    private Texture2D[] m_imageTable;
    private RecievedAllTextures m_receiveTextureAction;
    private Action<int, Texture2D> m_receiveSingleAction;

    // 防衛イベント
    public static int requestDefenceMainDataStatus;
    /// <summary>
    /// The defence-event statuses are static and start at INIT like the rest. The delegate and
    /// action fields beside them belong to the instance.
    /// </summary>
    public static int requestDefenceRankingDataStatus;
    public static int requestDefenceMemberDataStatus;
    private Action<int, DefenceMainData> m_delegateDefenceMain;
    private Action<int> m_delegateDefenceRanking;
    private Action<int> m_delegateDefenceMember;
    /// <summary>
    /// The main-data action is kept with its concrete type. The ranking and member actions are held
    /// only as AbstractNetworkAction.
    /// </summary>
    private DefenceMainDataAction m_defenceMainAction;
    private AbstractNetworkAction m_defenceRankingAction;
    private AbstractNetworkAction m_defenceMemberAction;

    /// <summary>
    /// Pending image requests, running image tasks and failed image tasks are kept in three
    /// separate lists. Each list is created empty together with the manager.
    /// </summary>
    private List<RequestImageAction> m_imageReqList = new List<RequestImageAction>();
    private List<IteratorTasks.Task> m_imageTaskList = new List<IteratorTasks.Task>();
    private List<IteratorTasks.Task> m_imageFailTaskList = new List<IteratorTasks.Task>();
    private string currentImageRoutineGUID = string.Empty;
    /// <summary>
    /// This is a HashSet, so adding the same GUID twice stores a single entry, and a membership
    /// check does not scan a list.
    /// </summary>
    private HashSet<string> cancelRequestGUIDs = new HashSet<string>();
    
    
    
	
    
    

	/// <summary>
	/// 通信中か否か
	/// </summary>
	/// <returns>true:通信中 false:非通信中</returns>
	public bool isConnecting() {
		// Returns true when any status listed here equals DOING, when IsConnectEvDefence returns
		// true, or when m_ActionList holds at least one action. Only DOING counts. INIT, DONE and
		// any negative code read as idle, so registerUserStatus holding -100000 after a failed
		// registration adds nothing. Because || short-circuits, IsConnectEvDefence is called only
		// when none of the statuses before it is DOING, and m_ActionList.Count is read last.
		if(registerUserStatus         == NETWORKREQUESTSTATUS_DOING || checkRegisteredStatus == NETWORKREQUESTSTATUS_DOING   ||
           requestBattleStatus        == NETWORKREQUESTSTATUS_DOING || 
		  requestImageStatus          == NETWORKREQUESTSTATUS_DOING || createQuizAccountStatus == NETWORKREQUESTSTATUS_DOING ||
		   authQuizAccountStatus      == NETWORKREQUESTSTATUS_DOING || requestNewHashStatus     == NETWORKREQUESTSTATUS_DOING ||
		  requestTutorialChoosingCardStatus == NETWORKREQUESTSTATUS_DOING || requestTutorialBossEnemyStatus == NETWORKREQUESTSTATUS_DOING ||
		  requestWorldDataStatus      == NETWORKREQUESTSTATUS_DOING || requestAreaDataListStatus == NETWORKREQUESTSTATUS_DOING ||
		  requestStageDataListStatus  == NETWORKREQUESTSTATUS_DOING || requestQuestDataListStatus == NETWORKREQUESTSTATUS_DOING ||
		  requestUserDeckDataListStatus == NETWORKREQUESTSTATUS_DOING || requestUserDeckImageSmallStatus == NETWORKREQUESTSTATUS_DOING ||
		  requestUserDeckImageBigStatus == NETWORKREQUESTSTATUS_DOING || requestUserDeckChangeStatus == NETWORKREQUESTSTATUS_DOING ||
		  requestGachaDataListStatus  == NETWORKREQUESTSTATUS_DOING || requestFacebookConnectStatus == NETWORKREQUESTSTATUS_DOING ||
		  requestFacebookInviteCheckStatus  == NETWORKREQUESTSTATUS_DOING || requestFacebookInviteReserveStatus == NETWORKREQUESTSTATUS_DOING ||
		  requestFacebookDisconnectStatus == NETWORKREQUESTSTATUS_DOING || requestGachaExeStatus == NETWORKREQUESTSTATUS_DOING ||
		  requestGachaRetryDoneStatus == NETWORKREQUESTSTATUS_DOING || requestTwFbEventStatus == NETWORKREQUESTSTATUS_DOING ||
		  requestPresentDataListStatus == NETWORKREQUESTSTATUS_DOING || requestPresentAcceptDataListStatus == NETWORKREQUESTSTATUS_DOING ||
		  requestQuestStepDataStatus == NETWORKREQUESTSTATUS_DOING
		  || requestCardSellStatus == NETWORKREQUESTSTATUS_DOING || requestCardCompoStatus == NETWORKREQUESTSTATUS_DOING
		  || requestCardEvolveStatus == NETWORKREQUESTSTATUS_DOING || requestUserCardDataListStatus == NETWORKREQUESTSTATUS_DOING
		  || requestUserCardImageStatus == NETWORKREQUESTSTATUS_DOING || requestCardNewTagUpdateStatus == NETWORKREQUESTSTATUS_DOING
		  || requestPictBookCardListStatus == NETWORKREQUESTSTATUS_DOING || requestPictBookRewardStatus == NETWORKREQUESTSTATUS_DOING
           || requestUserCardSmallImageStatus == NETWORKREQUESTSTATUS_DOING || requestUserCardMiddleImageStatus == NETWORKREQUESTSTATUS_DOING
		   || requestUserCardBigImageStatus == NETWORKREQUESTSTATUS_DOING || requestUserCardMiddleImage2Status == NETWORKREQUESTSTATUS_DOING
		  || requestBattleLogSendStatus == NETWORKREQUESTSTATUS_DOING || requestPvnLoseSendStatus == NETWORKREQUESTSTATUS_DOING
		  || requestEnemyImageStatus == NETWORKREQUESTSTATUS_DOING 
		  || requestAreaTextureListStatus == NETWORKREQUESTSTATUS_DOING || requestDungeonTextureListStatus == NETWORKREQUESTSTATUS_DOING
		  || requestAddFollowUserStatus == NETWORKREQUESTSTATUS_DOING || requestDeleteFollowUserStatus == NETWORKREQUESTSTATUS_DOING
          || requestListFollowingStatus == NETWORKREQUESTSTATUS_DOING || requestListFollowerStatus == NETWORKREQUESTSTATUS_DOING 
		  || requestFriendDetailStatus == NETWORKREQUESTSTATUS_DOING || requestFriendCandidateByLevelStatus == NETWORKREQUESTSTATUS_DOING
		  || requestFriendCandidateByNameStatus == NETWORKREQUESTSTATUS_DOING || requestSendGreetingStatus == NETWORKREQUESTSTATUS_DOING
		  || requestListMessageSendFriendStatus == NETWORKREQUESTSTATUS_DOING || requestSendMessageStatus == NETWORKREQUESTSTATUS_DOING
          || requestListMessageStatus == NETWORKREQUESTSTATUS_DOING || requestListMessageUserStatus == NETWORKREQUESTSTATUS_DOING
		  || requestGuildInfoStatus == NETWORKREQUESTSTATUS_DOING || requestGuildMasterImageStatus == NETWORKREQUESTSTATUS_DOING
		  || requestPvnMatchUserStatus == NETWORKREQUESTSTATUS_DOING || requestPvnStepStatus == NETWORKREQUESTSTATUS_DOING
		  || requestPvnLogSendStatus == NETWORKREQUESTSTATUS_DOING 
		  || requestListEventDungeonStatus == NETWORKREQUESTSTATUS_DOING || requestEventDungeonStepStatus == NETWORKREQUESTSTATUS_DOING
		  || requestUserStatusStatus == NETWORKREQUESTSTATUS_DOING || requestUserCommentUpdateStatus == NETWORKREQUESTSTATUS_DOING
		  || requestStampGetStatus == NETWORKREQUESTSTATUS_DOING
          || requestLoginQuizDataStatus == NETWORKREQUESTSTATUS_DOING || requestLoginQuizImageStatus == NETWORKREQUESTSTATUS_DOING
          || requestLoginQuizResultDataStatus == NETWORKREQUESTSTATUS_DOING || requestLoginQuizRewardStatus == NETWORKREQUESTSTATUS_DOING
		  || requestNotificationRegistrationStatus == NETWORKREQUESTSTATUS_DOING || requestAdditionalQuizStatus == NETWORKREQUESTSTATUS_DOING
		  || requestGoodGenreQuizStatus == NETWORKREQUESTSTATUS_DOING || requestFollowerFollowingNumStatus == NETWORKREQUESTSTATUS_DOING
          || storeFinishedTutorialStepStatus == NETWORKREQUESTSTATUS_DOING
          || usingCrystalDelegateStatus == NETWORKREQUESTSTATUS_DOING || checkPurchaseStatus == NETWORKREQUESTSTATUS_DOING
          || checkContinueStatus == NETWORKREQUESTSTATUS_DOING || parentalPasswordStatus == NETWORKREQUESTSTATUS_DOING
          || changeQuizAccountStatus == NETWORKREQUESTSTATUS_DOING
          || requestListPurchaseItemStatus == NETWORKREQUESTSTATUS_DOING || requestSendSerialListStatus == NETWORKREQUESTSTATUS_DOING
          || requestSendInputSerialStatus == NETWORKREQUESTSTATUS_DOING || setPasswordGoogleAccountStatus == NETWORKREQUESTSTATUS_DOING
          || googleAuthForIosStatus == NETWORKREQUESTSTATUS_DOING || requestPvnEventRankingStatus == NETWORKREQUESTSTATUS_DOING
          || requestPvnEventHistoryStatus == NETWORKREQUESTSTATUS_DOING || requestListEventStatus == NETWORKREQUESTSTATUS_DOING
          || IsConnectEvDefence()
		  || m_ActionList.Count > 0) {
			return true;
		}
		// Reached only when every term is false, which includes m_ActionList being empty.
		return false;
	}

	
	/// <summary>
	/// NetworkRequestManagerのインスタンスを取得.
	/// </summary>
	/// <returns>NetworkRequestManagerのインスタンス</returns>
	public static NetworkRequestManager GetInstance() {
		// The manager is created lazily on the first call. This method sets gameObject only in the
		// same step, so the manager and the MonoBehaviour that runs its coroutines are fetched
		// together. If manager is later set to null, the next call builds a new one and fetches
		// gameObject again.
		if(manager == null) {
			manager = new NetworkRequestManager();
			// Every request method calls gameObject.StartCoroutine. An instance made with new,
			// before GetInstance has ever run, would find gameObject still null.
			gameObject = EL_Singleton<BattleDataManager>.GetInstance();
		}
		return manager;
	}

	/// <summary>
	/// ユーザー登録
	/// </summary>
	public void registerUser(string name, bool agreement, bool above18, int birthYear, int birthMonth, string inviteCode, bool hasKtB, int chosenCardId, UserFromAttributeData userFromAttributeData, RegisterUserDelegate _registerUserDelegate) {
		// Resetting to INIT first clears a DONE or error code left by an earlier registration. The
		// status becomes DOING only just before the coroutine starts.
		registerUserStatus = NETWORKREQUESTSTATUS_INIT;
		// This overwrites any callback still pending from an earlier registerUser call, so only
		// the newest caller is answered.
		registerUserDelegate = _registerUserDelegate;
		CreateUserAction action = new CreateUserAction();
		// The name and the invite code go through urlEncode before they are set on the action. The
		// flags, the birth year and month, the card id and the attribute data are set as given.
		action.name = AbstractNetworkAction.urlEncode(name);
		action.agreement = agreement;
		action.above18 = above18;
		action.birthYear = birthYear;
		action.birthMonth = birthMonth;
		action.inviteCode = AbstractNetworkAction.urlEncode(inviteCode);
		action.hasKtB = hasKtB;
		action.chosenCardId = chosenCardId;
		action.userFromAttributeData = userFromAttributeData;
		action.request2Server();
		// The OnComplete handler acts only when t.Error is set. It then stores the
		// ExceptionHandler code and calls the delegate once with it. On success the handler does
		// nothing, and the status reaches DONE only when recieveRegisterUser is called.
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null) {
				registerUserStatus = ExceptionHandler(t.Error);
				if(registerUserDelegate != null) {
					registerUserDelegate(registerUserStatus);
					// The delegate is cleared after the call, so a later recieveRegisterUser finds
					// null and does not call the delegate a second time.
					registerUserDelegate = null;
				}
			}
		});
		// DOING is set after the task is built but before StartCoroutine runs the coroutine's
		// first step. If an error handler ran in that first step, it would find DOING already in
		// place and replace it with the error code, instead of this line overwriting the error.
		registerUserStatus = NETWORKREQUESTSTATUS_DOING;
		// The coroutine drives the task frame by frame on the MonoBehaviour that GetInstance
		// stored.
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// ユーザー登録結果受信
	/// </summary>
	public void recieveRegisterUser(int status) {
		// This is the success counterpart of registerUser. The status passed in goes to the caller
		// unchanged, while registerUserStatus becomes DONE whatever that value is. For example,
		// status -60000 reaches the callback as -60000, and the field becomes 2.
		if(registerUserDelegate != null) {
			registerUserDelegate(status);
			registerUserDelegate = null;
		}
		registerUserStatus = NETWORKREQUESTSTATUS_DONE;
	}

	/// <summary>
	/// ユーザー登録確認
	/// </summary>
	public void checkRegister(CheckRegisteredDelegate _checkRegisteredDelegate) {
		// This follows the same INIT, send, DOING order as registerUser, with the callback kept in
		// checkRegisteredDelegate.
		checkRegisteredStatus = NETWORKREQUESTSTATUS_INIT;
		checkRegisteredDelegate = _checkRegisteredDelegate;
		CheckRegisterAction action = new CheckRegisterAction();
		// A static reset on CheckRegisterAction, run before the request is sent.
		CheckRegisterAction.ResetRetryGacha_us();
		// The result of Native.checkRootedDevice is converted with Convert.ToInt32 and sent as the
		// rtcheck post field.
		int rootCheck = Convert.ToInt32(Native.checkRootedDevice());
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("rtcheck", rootCheck));
		// In every method here that sends fields through a list, preparePostData comes before
		// request2Server, so the list is attached when the request goes out.
		action.preparePostData(postDataList);
		action.request2Server();
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null) {
				checkRegisteredStatus = ExceptionHandler(t.Error);
				if(checkRegisteredDelegate != null) {
					// On failure the caller receives the error code, -1 in place of a user id, and
					// null user data. The callback can therefore tell failure from the status
					// alone.
					checkRegisteredDelegate(checkRegisteredStatus, -1, null);
					checkRegisteredDelegate = null;
				}
			}
		});
		checkRegisteredStatus = NETWORKREQUESTSTATUS_DOING;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// ユーザー登録確認結果受信
	/// </summary>
	public void recieveCheckRegistered(int status, int userId, AdvancedUserData advancedUserData) {
		// userId and advancedUserData are passed straight through. checkRegisteredStatus becomes
		// DONE whatever the status value is.
		if(checkRegisteredDelegate != null) {
			checkRegisteredDelegate(status, userId, advancedUserData);
			checkRegisteredDelegate = null;
		}
		checkRegisteredStatus = NETWORKREQUESTSTATUS_DONE;
	}

	/// <summary>
	/// クイックログイン用アカウント作成
	/// </summary>
	public void createQuizAccount(string email, string password, string confirmPassword, int secretQuestionType, string secretQuestionAnswer, CreateQuizAccountDelegate _createQuizAccountDelegate) {
		// createGoogleAccount also uses this status and createQuizAccountDelegate, so the two
		// creation paths cannot be told apart by status.
		createQuizAccountStatus = NETWORKREQUESTSTATUS_INIT;
		createQuizAccountDelegate = _createQuizAccountDelegate;
		QuizAccountCreateAction action = new QuizAccountCreateAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("email", email));
		postDataList.Add(new PostData("password", password));
		postDataList.Add(new PostData("confirmPassword", confirmPassword));
		postDataList.Add(new PostData("secretQuestionType", secretQuestionType));
		// Only the secret question answer is url-encoded here. The email and both passwords are
		// added as given, and the question type goes in as an int.
		postDataList.Add(new PostData("secretQuestionAnswer", AbstractNetworkAction.urlEncode(secretQuestionAnswer)));
		action.preparePostData(postDataList);
		action.request2Server();
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null) {
				createQuizAccountStatus = ExceptionHandler(t.Error);
				if(createQuizAccountDelegate != null) {
					createQuizAccountDelegate(createQuizAccountStatus);
					createQuizAccountDelegate = null;
				}
			}
		});
		createQuizAccountStatus = NETWORKREQUESTSTATUS_DOING;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// クイックログイン用アカウント作成結果受信
	/// </summary>
	public void recieveCreateQuizAccount(int status) {
		if(createQuizAccountDelegate != null) {
			createQuizAccountDelegate(status);
			createQuizAccountDelegate = null;
		}
		createQuizAccountStatus = NETWORKREQUESTSTATUS_DONE;
	}

	/// <summary>
	/// クイックログイン用アカウント認証
	/// </summary>
	public void authQuizAccount(string email, string password, AuthQuizAccountDelegate _authQuizAccountDelegate) {
		// authGoogleAccount shares this status and delegate with this method.
		// recieveAuthQuizAccount completes whichever of the two was started last.
		authQuizAccountStatus = NETWORKREQUESTSTATUS_INIT;
		authQuizAccountDelegate = _authQuizAccountDelegate;
		QuizAccountAuthAction action = new QuizAccountAuthAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("email", email));
		postDataList.Add(new PostData("password", password));
		action.preparePostData(postDataList);
		action.request2Server();
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null) {
				authQuizAccountStatus = ExceptionHandler(t.Error);
				if(authQuizAccountDelegate != null) {
					// On failure the callback receives the error status and null user data, the
					// same shape that recieveAuthQuizAccount uses on success.
					authQuizAccountDelegate(authQuizAccountStatus, null);
					authQuizAccountDelegate = null;
				}
			}
		});
		authQuizAccountStatus = NETWORKREQUESTSTATUS_DOING;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// クイックログイン用アカウント認証結果受信
	/// </summary>
	public void recieveAuthQuizAccount(int status, AdvancedUserData advancedUserData) {
		if(authQuizAccountDelegate != null) {
			authQuizAccountDelegate(status, advancedUserData);
			authQuizAccountDelegate = null;
		}
		// The field becomes DONE whatever status holds, so a negative server result is visible
		// only through the callback argument.
		authQuizAccountStatus = NETWORKREQUESTSTATUS_DONE;
	}

	/// <summary>
	/// クイックログイン用アカウントのパスワード変更
	/// </summary>
	public void changeQuizAccountPassword(string currentPassword, string newPassword, string newPasswordConfirm, ChangeQuizAccountPasswordDelegate _changeQuizAccountPasswordDelegate) {
		// This method shares changeQuizAccountStatus and its delegate with
		// changeQuizAccountQuestion. Starting either one while the other is in flight replaces the
		// pending callback.
		changeQuizAccountStatus = NETWORKREQUESTSTATUS_INIT;
		changeQuizAccountPasswordDelegate = _changeQuizAccountPasswordDelegate;
		ChangeQuizAccountPasswordAction action = new ChangeQuizAccountPasswordAction();
		ArrayList postDataList = new ArrayList();
		// All three password values are url-encoded before they are posted.
		postDataList.Add(new PostData("currentPassword", AbstractNetworkAction.urlEncode(currentPassword)));
		postDataList.Add(new PostData("newPassword", AbstractNetworkAction.urlEncode(newPassword)));
		postDataList.Add(new PostData("newPasswordConfirm", AbstractNetworkAction.urlEncode(newPasswordConfirm)));
		action.preparePostData(postDataList);
		action.request2Server();
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null) {
				changeQuizAccountStatus = ExceptionHandler(t.Error);
				if(changeQuizAccountPasswordDelegate != null) {
					changeQuizAccountPasswordDelegate(changeQuizAccountStatus);
					changeQuizAccountPasswordDelegate = null;
				}
			}
		});
		changeQuizAccountStatus = NETWORKREQUESTSTATUS_DOING;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// クイックログイン用アカウント変更結果受信
	/// </summary>
	public void recieveChangeQuizAccount(int result) {
		// This completes both the password change and the question change, since both store their
		// callback in changeQuizAccountPasswordDelegate. The status ends as DONE whatever result
		// holds.
		if(changeQuizAccountPasswordDelegate != null) {
			changeQuizAccountPasswordDelegate(result);
			changeQuizAccountPasswordDelegate = null;
		}
		changeQuizAccountStatus = NETWORKREQUESTSTATUS_DONE;
	}

	/// <summary>
	/// クイックログイン用アカウントの秘密の質問変更
	/// </summary>
	public void changeQuizAccountQuestion(int secretQuestionType, string secretQuestionAnswer, ChangeQuizAccountPasswordDelegate _changeQuizAccountPasswordDelegate) {
		// The question change reuses the password-change status and delegate, so its success comes
		// back through recieveChangeQuizAccount.
		changeQuizAccountStatus = NETWORKREQUESTSTATUS_INIT;
		changeQuizAccountPasswordDelegate = _changeQuizAccountPasswordDelegate;
		ChangeQuizAccountQuestionAction action = new ChangeQuizAccountQuestionAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("secretQuestionType", secretQuestionType));
		// The answer is url-encoded, and the question type is sent as an int.
		postDataList.Add(new PostData("secretQuestionAnswer", AbstractNetworkAction.urlEncode(secretQuestionAnswer)));
		action.preparePostData(postDataList);
		action.request2Server();
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null) {
				changeQuizAccountStatus = ExceptionHandler(t.Error);
				if(changeQuizAccountPasswordDelegate != null) {
					changeQuizAccountPasswordDelegate(changeQuizAccountStatus);
					changeQuizAccountPasswordDelegate = null;
				}
			}
		});
		changeQuizAccountStatus = NETWORKREQUESTSTATUS_DOING;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Googleアカウント作成
	/// </summary>
	public void createGoogleAccount(string account, string accountKey, CreateQuizAccountDelegate _createQuizAccountDelegate) {
		// Creating a Google account reuses the quick-login creation status and delegate.
		// recieveCreateQuizAccount completes it, and isConnecting sees it through
		// createQuizAccountStatus.
		createQuizAccountStatus = NETWORKREQUESTSTATUS_INIT;
		createQuizAccountDelegate = _createQuizAccountDelegate;
		GoogleAccountCreateAction action = new GoogleAccountCreateAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("account", account));
		// account and accountKey are posted as given, without urlEncode.
		postDataList.Add(new PostData("accountKey", accountKey));
		action.preparePostData(postDataList);
		action.request2Server();
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null) {
				createQuizAccountStatus = ExceptionHandler(t.Error);
				if(createQuizAccountDelegate != null) {
					createQuizAccountDelegate(createQuizAccountStatus);
					createQuizAccountDelegate = null;
				}
			}
		});
		createQuizAccountStatus = NETWORKREQUESTSTATUS_DOING;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Googleアカウント認証
	/// </summary>
	public void authGoogleAccount(string account, string accountKey, string uniqueId, AuthQuizAccountDelegate _authQuizAccountDelegate) {
		// Google authentication reuses the quick-login authentication status and delegate, so its
		// success also arrives through recieveAuthQuizAccount.
		authQuizAccountStatus = NETWORKREQUESTSTATUS_INIT;
		authQuizAccountDelegate = _authQuizAccountDelegate;
		GoogleAccountAuthAction action = new GoogleAccountAuthAction();
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData("account", account));
		postDataList.Add(new PostData("accountKey", accountKey));
		// uniqueId is the one field this call adds to the account and accountKey fields that
		// createGoogleAccount sends.
		postDataList.Add(new PostData("uniqueId", uniqueId));
		action.preparePostData(postDataList);
		action.request2Server();
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null) {
				authQuizAccountStatus = ExceptionHandler(t.Error);
				if(authQuizAccountDelegate != null) {
					// The failure callback has the same shape as in authQuizAccount: the error
					// status and null user data.
					authQuizAccountDelegate(authQuizAccountStatus, null);
					authQuizAccountDelegate = null;
				}
			}
		});
		// As in the other methods, DOING is in place before StartCoroutine runs the task's first
		// step.
		authQuizAccountStatus = NETWORKREQUESTSTATUS_DOING;
		gameObject.StartCoroutine(task);
	}
	
}
