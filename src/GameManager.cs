/*
 * Holds the game's cross-scene state as a singleton and drives screen changes through a per-frame
 * state machine in Update. ChangeScene records the target in nextScene, sets state to
 * NETWORKREQUEST and starts the data and image requests that screen needs. Those callback chains
 * end by setting state to CHANGE_SCENE, or open an error dialog offering a retry or the FATAL
 * scene. Update then waits for the master fade, destroys the current screen's objects and
 * textures, and on the next frame instantiates the next screen's prefab and makes it current.
 * Restart paths read the saved scene, re-register with the server and resume a quest or battle
 * directly through ResumeScene, while the getters and setters let other managers share quest,
 * deck, gacha, tournament and present data and their textures.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : EL_Singleton<GameManager> {

	[UnityEngine.SerializeField]
	private Color _addBGColor = Color.black;
	[UnityEngine.SerializeField]
	private Color _mulBGColor = Color.white;
	/// <summary>
	/// Both default fields start black, while the serialized _mulBGColor starts white. InvokeBattle
	/// copies these defaults into addBGColor and mulBGColor at every battle start, so unless a
	/// setter changes defaultMulBGColor, mulBGColor becomes black once a battle begins.
	/// </summary>
	private Color _defaultAddBGColor = Color.black;
	private Color _defaultMulBGColor = Color.black;
	public Color addBGColor
	{
		get
		{
			return _addBGColor;
		}
		set
		{
			_addBGColor = value;
		}
	}
	
	public Color mulBGColor
	{
		get
		{
			return _mulBGColor;
		}
		set
		{
			_mulBGColor = value;
		}
	}

	public Color defaultAddBGColor 
	{
		get
		{
			return _defaultAddBGColor;
		}
		set
		{
			_defaultAddBGColor = value;
		}
	}

	public Color defaultMulBGColor 
	{
		get
		{
			return _defaultMulBGColor;
		}
		set
		{
			_defaultMulBGColor = value;
		}
	}

	/// <summary>
	/// Read-only view of the battle UI root. InvokeBattle instantiates it under GuiManager, and
	/// DestroyBattle destroys it and sets the field back to null.
	/// </summary>
	public GameObject battleUI
	{
		get
		{
			return _battleUI;
		}
	}
	
	/// <summary>
	/// Enemy list for the next battle. InvokeBattle passes it to EnemyManager.InitEnemyDataList,
	/// and the battle restart path fills it from the resumed quest step's battleEnemyData.
	/// </summary>
	private ArrayList currentEnemyDataList;

	/// <summary>
	/// Quiz list handed to QuizManager.SetQuizDataList when a battle is built, together with the
	/// resume flag.
	/// </summary>
	private ArrayList currentQuizDataList;

	public System.Collections.ArrayList GetCurrentEnemyDataList()
	{
		return currentEnemyDataList;
	}
	
	public void SetCurrentEnemyDataList(System.Collections.ArrayList _list)
	{
		currentEnemyDataList = _list;
	}
	
	public System.Collections.ArrayList GetCurrentQuizDataList()
	{
		return currentQuizDataList;
	}
	
	public void SetCurrentQuizDataList(System.Collections.ArrayList _list)
	{
		currentQuizDataList = _list;
	}
	
	public string m_quizCheatStr = string.Empty;
	public int m_quizCheatCount = 0;
	public System.Collections.ArrayList GetAreaDataList()
	{
		return areaDataList;
	}

	public System.Collections.Generic.List<DungeonData> GetDungeonDataList()
	{
		return dungeonDataList;
	}

	public void SetDungeonDataList(System.Collections.Generic.List<DungeonData> list)
	{
		dungeonDataList = list;
	}

	public System.Collections.Generic.List<BannerData> GetEventBannerList()
	{
		return bannerDataList;
	}

	public Texture2D[] GetEventBannerTexture()
	{
		return bannerTextureArray;
	}

	public void SetCurrentAreaData(AreaData area_data)
	{
		currentAreaData = area_data;
	}

	/// <summary>
	/// nextAreaData is the area chosen for the next AREA screen. SetNetworkRequest copies it into
	/// currentAreaData before requesting that area's stages, so it has to be set before calling
	/// ChangeScene(SceneState.AREA).
	/// </summary>
	public void SetNextAreaData(AreaData area_data)
	{
		nextAreaData = area_data;
	}

	public AreaData GetCurrentAreaData()
	{
		return currentAreaData;
	}

	public AreaData GetNextAreaData()
	{
		return nextAreaData;
	}

	public StageData[] GetStageDataList()
	{
		return stageDataList;
	}

	public int GetStageClearIndex()
	{
		return stageClearIndex;
	}

	public void SetStageClearIndex(int index)
	{
		stageClearIndex = index;
	}

	public Texture2D[] GetStageClearTexture()
	{
		return stageClearTexture;
	}

	public StageData GetCurrentStageData()
	{
		return currentStageData;
	}

	public void SetCurrentStageData(StageData data)
	{
		currentStageData = data;
	}

	public void SetQuestDataList(System.Collections.ArrayList list)
	{
		questDataList = list;
	}

	public System.Collections.ArrayList GetQuestDataList()
	{
		return questDataList;
	}

	public Texture2D[] GetCurrentStageNpcTexture()
	{
		return currentStageNpcTexture;
	}

	/// <summary>
	/// The previous array goes to Utils.DestroyTexture before the new one is stored, so the caller
	/// hands the new textures over and should not keep using the old ones.
	/// </summary>
	public void SetCurrentStageNpcTexture(Texture2D[] _currentStageNpcTexture)
	{
		Utils.DestroyTexture(ref currentStageNpcTexture);
		currentStageNpcTexture = _currentStageNpcTexture;
	}

	/// <summary>
	/// The index is 1-based. With three prologue textures, HasCurrentPrologueTexture(3) is true and
	/// GetCurrentPrologueTexture(3) reads element 2, while HasCurrentPrologueTexture(4) is false.
	/// </summary>
	public bool HasCurrentPrologueTexture(int index)
	{
		return currentPrologueTexutre.Length >= index;
	}

	public Texture GetCurrentPrologueTexture(int index)
	{
		return currentPrologueTexutre[index - 1];
	}

	/// <summary>
	/// As in SetCurrentStageNpcTexture, the old array is passed to Utils.DestroyTexture before the
	/// field is replaced.
	/// </summary>
	public void SetCurrentPrologueTexture(Texture2D[] _currentPrologueTexture)
	{
		Utils.DestroyTexture(ref currentPrologueTexutre);
		currentPrologueTexutre = _currentPrologueTexture;
	}

	/// <summary>
	/// Skips Utils.DestroyTexture when no prologue array has been set.
	/// </summary>
	public void DestoryCurrentPrologueTexture()
	{
		if (currentPrologueTexutre != null) {
			Utils.DestroyTexture(ref currentPrologueTexutre);
		}
	}

	public void SetStageClearTalk(string text, string img)
	{
		stageClearTalkText = text;
		stageClearTalkImg = img;
	}

	public string GetStageClearTalkText()
	{
		return stageClearTalkText;
	}

	public string GetStageClearTalkImg()
	{
		return stageClearTalkImg;
	}

	public void ClearStageClearTalk()
	{
		stageClearTalkText = null;
		stageClearTalkImg = null;
	}

	/// <summary>
	/// A null or zero-length text counts as no talk. The image name is not checked, so a talk with
	/// text but no image still returns true.
	/// </summary>
	public bool HasStageClearTalk()
	{
		if (stageClearTalkText != null && stageClearTalkText.Length > 0) {
			return true;
		}
		return false;
	}

	public QuestData GetCurrentQuestData()
	{
		return currentQuestData;
	}

	public void SetCurrentQuestData(QuestData _data)
	{
		currentQuestData = _data;
	}

	public QuestStepData GetCurrentQuestStepData()
	{
		return currentQuestStepData;
	}

	public void SetCurrentQuestStepData(QuestStepData _data)
	{
		currentQuestStepData = _data;
	}

	public bool IsGotoInGame()
	{
		return isGotoInGame;
	}

	public void SetGotoInGame(bool _isGotoInGame)
	{
		isGotoInGame = _isGotoInGame;
	}

	/// <summary>
	/// Both the in-game and out-game flags are reset to false at the end of the CHANGE_SCENE_INVOKE
	/// step in Update. The quest, PVN win and PVN lose result callbacks and a failed device check
	/// before battle set the out-game flag to true.
	/// </summary>
	public bool IsGotoOutGame()
	{
		return isGotoOutGame;
	}

	public void SetGotoOutGame(bool _isGotoOutGame)
	{
		isGotoOutGame = _isGotoOutGame;
	}

	public bool IsResumeGame()
	{
		return isResumeGame;
	}

	/// <summary>
	/// True while a restart is resuming a saved quest or battle. The INIT restart branches set it,
	/// ResumeScene clears it first thing, and the restart failure dialogs clear it before going to
	/// FATAL. InvokeGuildMain keeps PVN mode while it is set.
	/// </summary>
	public void SetResumeGame(bool _isResumeGame)
	{
		isResumeGame = _isResumeGame;
	}

	public void SetUserDeckQuestStart(System.Collections.ArrayList _list)
	{
		// Snapshot of the deck at quest start. CheckDeckParamMightCheatUser compares element i
		// against userDeckDataList[i], so both lists are expected to hold the same cards in the
		// same order.
		userDeckQuestStart = _list;
	}

	public System.Collections.ArrayList GetUserDeckDataList()
	{
		return userDeckDataList;
	}

	public void SetUserDeckDataList(System.Collections.ArrayList _list)
	{
		userDeckDataList = _list;
	}

	/// <summary>
	/// Decks are indexed as [deck number][card]. Card 0 of each deck is treated as that deck's
	/// leader by GetLeaderUserDeckData and by the leader-texture loaders.
	/// </summary>
	public UserDeckData[][] GetUserMultiDeckData()
	{
		return userMultiDeckData;
	}

	public void SetUserMultiDeckData(UserDeckData[][] data)
	{
		userMultiDeckData = data;
	}

	/// <summary>
	/// DelegateSerialList accepts this status as success and stores an empty list when none was
	/// returned. Any other negative status opens an error dialog.
	/// </summary>
	public const int ERROR_SERIAL_LIST_NOTHING = -1;
	/// <summary>
	/// The cameras' targetTexture is set to null after each scene is invoked and on resume, so
	/// Unity renders them to the screen again.
	/// </summary>
	public Camera BattleCamera;

	public Camera UICamera;

	public Camera UICameraDialog;

	/// <summary>
	/// Parent transform for the screen prefabs that the Invoke methods create; battleField and the
	/// raid battle go under this object instead. InvokeFatal also searches its children for a
	/// leftover shop dialog.
	/// </summary>
	public GameObject GuiManager;

	private GameObject battleField;

	private GameObject _battleUI;

	public int immediateOpenEventDungeonId = -1;
	private GameObject topMenu;

	private GameObject bottomMenu;

	private GameObject world;

	private WorldData currentWorldData;

	private ArrayList areaDataList;

	private System.Collections.Generic.List<DungeonData> dungeonDataList;

	private System.Collections.Generic.List<BannerData> bannerDataList;

	private Texture2D[] bannerTextureArray;

	private GameObject area;

	[UnityEngine.SerializeField]
	private AreaData nextAreaData;

	[UnityEngine.SerializeField]
	private AreaData currentAreaData;

	/// <summary>
	/// Stages of currentAreaData in server order, rebuilt by DelegateStageDataList. Stage indexes
	/// in the story tables index this array.
	/// </summary>
	private StageData[] stageDataList;

	/// <summary>
	/// Filled by DelegateCatMessageDataList, which leaves at least one entry. InvokeArea reads only
	/// entry 0 and cycles catMessageIndex through its leading non-empty messages.
	/// </summary>
	private CatMessageData[] catMessageData;

	private int catMessageIndex;

	/// <summary>
	/// Index of the first stage whose state is 3, or -1 when there is none. DelegateStageDataList
	/// recomputes it on each area load.
	/// </summary>
	private int stageClearIndex;

	private Texture2D[] stageClearTexture;

	private StageData currentStageData;

	private ArrayList questDataList;

	private Texture2D[] currentStageNpcTexture;

	private Texture2D[] currentPrologueTexutre;

	private string stageClearTalkText;

	private string stageClearTalkImg;

	private GameObject quest;

	[UnityEngine.SerializeField]
	private QuestData currentQuestData;

	private QuestStepData currentQuestStepData;

	/// <summary>
	/// Helper card that is added to the battle deck as a saver card and to the deck image requests.
	/// InvokeBattle leaves it out for event bosses.
	/// </summary>
	public UserCardData currentHelper;

	public UserStatusData currentHelpUserStatusData;

	public JSONObject currentHelperJSONObject;

	public JSONObject currentHelpUserStatusJSONObject;

	/// <summary>
	/// Sent with normal and event result logs. InvokeQuest resets it to 0 when a quest starts.
	/// </summary>
	public int currentHelperUserId;

	private bool isGotoInGame;

	private bool isGotoOutGame;

	private bool isResumeGame;

	/// <summary>
	/// Index into userMultiDeckData of the deck in use. OnUserMultiDeckDataComplete sets it from
	/// the server and sets maxDeckNum to the number of decks received.
	/// </summary>
	private int mainDeckNo = 0;
	private int maxDeckNum = 5;
	private System.Collections.ArrayList userDeckDataList;

	private ArrayList userDeckQuestStart;

	/// <summary>
	/// Used instead of userDeckDataList for the battle deck when QuestManager reports an event
	/// boss.
	/// </summary>
	private ArrayList eventUserDeckDataList;

	private UserDeckData[][] userMultiDeckData;

	/// <summary>
	/// Small card textures keyed by the card's smallImg name. The load methods fill it, and
	/// ReleaseUserDeckSmallTextureExceptLeaderCard trims it back to main-deck cards and leaders.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, Texture2D> userDeckSmallTextureCache = new System.Collections.Generic.Dictionary<string, Texture2D>();
	public bool IgnoreShuffle;

	/// <summary>
	/// ガチャも含めた読込、保持するフレンドデッキのカードの小テクスチャが保持する領域を圧迫しないようにする。
	/// 読込中は使用不可
	/// </summary>
	public void ReleaseUserDeckSmallTextureExceptLeaderCard()
	{
		//戦闘中に呼ばれた場合（フレンド救援カードの）リーダーカード
		if ( userDeckSmallTextureCache.Count <= 0 ) return ;
		
		//メイン、フレンドデッキのリーダーのカードIDを取得する
		var useTextureCardIdList = new List<string>();
		// Builds the keep list from every card of the main deck, when mainDeckNo is a valid deck
		// index, plus the first card of each deck. With main deck [A,B,C] and another deck [D,E],
		// the list is A,B,C,D and only E is released. userMultiDeckData must be set whenever the
		// cache holds entries.
		if ( GetMainDeckNo() < userMultiDeckData.Length ) {
			foreach ( var deckData in userMultiDeckData[GetMainDeckNo()] ) {
				if ( !useTextureCardIdList.Contains(deckData.smallImg) ) {
					useTextureCardIdList.Add(deckData.smallImg);
				}
			}
		}
		foreach ( var deckDataList in userMultiDeckData ) {
			// Empty decks have no leader and are skipped.
			if ( deckDataList.Length <= 0 ) continue;
			if ( !useTextureCardIdList.Contains(deckDataList[0].smallImg) ) useTextureCardIdList.Add(deckDataList[0].smallImg);
		}
		
		//ライブラリのテクスチャリストを取得する
		List<string> deleteTextureCardIdList = new List<string>();
		// Keys are copied first because entries are removed below, and removing from a Dictionary
		// while enumerating it throws.
		foreach ( var cacheData in userDeckSmallTextureCache ) {
			deleteTextureCardIdList.Add(cacheData.Key);
		}
		
		//メインデッキ分、フレンドデッキ分
		foreach ( var deckDataList2 in userMultiDeckData ) {
			// Clears the texture reference on each deck card whose image is about to go to
			// Utils.DestroyTexture, so no card keeps pointing at a released texture.
			foreach ( var deckData in deckDataList2 ) {
				if ( useTextureCardIdList.Contains(deckData.smallImg) ) continue;
				deckData.smallTexture = null;
			}
		}
		
		foreach ( var cardId in deleteTextureCardIdList  ) {
			if ( useTextureCardIdList.Contains(cardId) ) continue;
			// Each released texture is passed to Utils.DestroyTexture and its key removed, so a
			// later load requests that image again.
			var texture = userDeckSmallTextureCache[cardId];
			Utils.DestroyTexture(ref texture);
			userDeckSmallTextureCache[cardId] = null;
			userDeckSmallTextureCache.Remove(cardId);
		}
	}
	
	/// <summary>
	/// メイン、フレンドデッキ分の小テクスチャをダウンロード時に利用する
	/// </summary>
	public void DownloadUserDeckSmallTextures( System.Action callback )
	{
		// Collects one path per distinct small image across all decks, so a card that appears in
		// several decks is requested once.
		System.Collections.Generic.List<string> requestCardTexturePath = new System.Collections.Generic.List<string>();
			
		foreach( var deckDataList in userMultiDeckData ) {
			foreach ( var checkData in deckDataList ) {
				var path = Cards.GetImagePath(checkData.smallImg);
				if( !requestCardTexturePath.Contains( path ) ) {
					requestCardTexturePath.Add( path );
				}
			}
		}
		// With no cards the callback runs at once and synchronously, and no request is made.
		if( requestCardTexturePath.Count <= 0 ) {
			callback.Invoke();
			return;
		}
		
		var _callback = callback;
		NetworkRequestManager.GetInstance().requestCacheImagesByPath( 
			requestCardTexturePath.ToArray(),
			new NetworkRequestManager.ImageCacheFinished( (int result) => {
				// Any result other than 2 opens an OK network error dialog, and closing it
				// restarts the whole download with the same callback. The callback runs only after
				// a result of 2, so several retries can pass before it runs.
				if( result != 2 ) {
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_OK, result, (int _result) => {
						DownloadUserDeckSmallTextures( _callback );
					});
					return ;
				}
				_callback.Invoke();
			}),
			NetworkRequestManager.REQUEST_CONNECTION_CONDITION.FAST
		);
	}
	
	/// <summary>
	/// ダウンロードデッキから、それぞれのリーダーカードのテクスチャをデッキのデータにセットする。
	/// </summary>
	public void LoadUserDeckSmallTexturesOfLeaderCards( System.Action callback )
	{
		// Without deck data it logs an error and still calls the callback, so callers continue
		// without leader textures.
		if ( userMultiDeckData == null ) {
			Debug.LogError("user multi deck data is null");
			callback();
			return ;
		}
		var requestCardTexturePaths = new System.Collections.Generic.List<string>();
		
		// Leaders already in the cache get their texture immediately. Only missing leader images
		// are requested, each path once.
		foreach ( var deckDataList in userMultiDeckData ) {	
			if ( deckDataList.Length <= 0 ) continue;
			var leaderData = deckDataList[0];
			if ( userDeckSmallTextureCache.ContainsKey(leaderData.smallImg) ) {
				leaderData.smallTexture = userDeckSmallTextureCache[leaderData.smallImg];
				continue;
			}
			var imagePath = Cards.GetImagePath(leaderData.smallImg);
			if ( !requestCardTexturePaths.Contains(imagePath) ) {
				requestCardTexturePaths.Add(imagePath);
			}
		}
		// When every leader was cached, the callback runs synchronously and no request is made.
		if ( requestCardTexturePaths.Count <= 0 ) {
			callback();
			return ;
		}
		
		var _callback = callback;
		var request = NetworkRequestManager.GetInstance();
		request.requestImagesByPath(
			requestCardTexturePaths,
			new NetworkRequestManager.RecievedAllTextures( (int result, Texture2D[] textureArray) => {
					// A null array, or a count different from the number of requested paths,
					// counts as failure. An OK dialog appears, and closing it reruns the whole
					// method, which checks the cache again.
					if ( textureArray == null || textureArray.Length != requestCardTexturePaths.Count )
					{
						EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_OK, result, (int _result) => {
							LoadUserDeckSmallTexturesOfLeaderCards(_callback);
						});
						return ;
					}
					
					//デッキのデータからリストを作成する。
					foreach ( var userData in userMultiDeckData ) {
						// Textures are matched to cards by texture name containing the card's
						// smallImg. Every card of every deck with that image receives the texture,
						// not only leaders, and each match is also written to the cache under the
						// smallImg key.
						foreach ( var userCardData in userData  ) {
							foreach ( var texture in textureArray ) {
								if ( texture.name.Contains(userCardData.smallImg) ) {
									userCardData.smallTexture = texture;									
									userDeckSmallTextureCache[userCardData.smallImg] = texture;
								}
							}
						}
					}
					_callback();
				}),
			NetworkRequestManager.REQUEST_CONNECTION_CONDITION.FAST
		);
	}
	
	/// <summary>
	/// ダウンロードデッキから、すべてのテクスチャをデッキのデータにセットする。
	/// </summary>
	public void LoadAllUserDeckSmallTextures( System.Action callback  )
	{
		// Works like LoadUserDeckSmallTexturesOfLeaderCards but covers every card of every deck.
		// Cached images are reused for all cards, and only uncached ones are fetched.
		if ( userMultiDeckData == null ) {
			Debug.LogError("user multi deck data is null");
			callback();
			return ;
		}
		
		var requestCardTexturePaths = new System.Collections.Generic.List<string>();
		
		foreach ( var deckDataList in userMultiDeckData ) {	
			foreach ( var userData in deckDataList ) {
				if ( userDeckSmallTextureCache.ContainsKey(userData.smallImg) ) {
					userData.smallTexture = userDeckSmallTextureCache[userData.smallImg];
					continue;
				}
				var imagePath = Cards.GetImagePath(userData.smallImg);
				if ( !requestCardTexturePaths.Contains(imagePath) ) {
					requestCardTexturePaths.Add(imagePath);
				}
			}
		}
		if ( requestCardTexturePaths.Count <= 0 ) {
			callback();
			return ;
		}
		
		var _callback = callback;
		var request = NetworkRequestManager.GetInstance();
		request.requestImagesByPath(
			requestCardTexturePaths,
			new NetworkRequestManager.RecievedAllTextures( (int result, Texture2D[] textureArray) => {
					// Retry and matching follow the leader-only loader: a null or short texture
					// array reruns this method after the OK dialog.
					if ( textureArray == null || textureArray.Length != requestCardTexturePaths.Count )
					{
						EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_OK, result, (int _result) => {
							LoadAllUserDeckSmallTextures(_callback);
						});
						return ;
					}
					
					//デッキのデータからリストを作成する。
					foreach ( var userData in userMultiDeckData ) {
						foreach ( var userCardData in userData  ) {
							foreach ( var texture in textureArray ) {
								if ( texture.name.Contains(userCardData.smallImg) ) {
									userCardData.smallTexture = texture;									
									userDeckSmallTextureCache[userCardData.smallImg] = texture;
								}
							}
						}
					}
					
					_callback();
				}),
			NetworkRequestManager.REQUEST_CONNECTION_CONDITION.FAST
		);
	}
	
	/// <summary>
	/// deckNo must be a valid index into userMultiDeckData.
	/// </summary>
	public UserDeckData[] GetUserDeck( int deckNo )
	{
		return userMultiDeckData[deckNo];
	}

	public UserDeckData GetLeaderUserDeckData()
	{
		// The leader is card 0 of the deck at mainDeckNo.
		return this.GetUserDeck(this.mainDeckNo)[0];
	}
	
	public ArrayList GetEventUserDeckDataList()
	{
		return eventUserDeckDataList;
	}
	
	public void SetEventUserDeckDataList(System.Collections.ArrayList _list)
	{
		eventUserDeckDataList = _list;
	}
	
	public int GetMainDeckNo()
	{
		return mainDeckNo;
	}

	public int GetMaxDeckNum()
	{
		return maxDeckNum;
	}

	public void SetMainDeckNo( int no )
	{
		mainDeckNo = no;
	}

	public void SetMaxDeckNum( int num )
	{
		maxDeckNum = num;
	}

	private Texture2D stokLeaderSmallTexture = null;
	private int stokLeaderAttr = 0;
	public void StokLeaderSmallTexture()
	{
		// Remembers the leader's current small texture and attr only when nothing is stored yet,
		// so later calls keep the first stored values. InvokeBattle calls this at every battle
		// start.
		var leaderData = (UserDeckData)userDeckDataList[0];
		if ( leaderData.smallTexture ) {
			var leaderTexture = leaderData.smallTexture;
			if ( stokLeaderSmallTexture == null ) {
				stokLeaderSmallTexture = new Texture2D(leaderTexture.width, leaderTexture.height);
				stokLeaderSmallTexture = leaderData.smallTexture;
				stokLeaderAttr = leaderData.attr;
			}
		}
	}

	public void RecoverLeaderSmallTexture()
	{
		// Puts the stored texture and attr back on the first card of userDeckDataList, but only
		// when that card currently has a texture.
		var leaderData = (UserDeckData)userDeckDataList[0];
		if ( leaderData.smallTexture ) {
			leaderData.smallTexture = stokLeaderSmallTexture;
			leaderData.attr = stokLeaderAttr;
		}
	}

	private GameObject cardMain;
	private GameObject shopMain;
	private GameObject gachaMain;
	private bool m_gachaOnShop = false;
	public bool GachaOnShop
	{
		get
		{
			return m_gachaOnShop;
		}
		set
		{
			m_gachaOnShop = value;
		}
	}

	private bool gachaFree;
	private System.Collections.ArrayList gachaDataList;
	private string gachaInfo;
	private System.Collections.ArrayList gachaCardDataArrayList;
	private Texture2D[] gachaCardDataTexture;
	private Texture2D[] gachaDiscountIconTexture;
	private Texture2D[] gachaCardIconTexture;
	private GachaEventData m_eventGachaData;
	private Texture2D[] m_eventGachaCardTexture;
	private Texture2D m_eventGachaRibbonTex;
	private System.Collections.ArrayList gachaBannerDataList;
	private Texture2D[] gachaBannerDataTexture;
	public bool IsGachaFree()
	{
		return gachaFree;
	}

	public void SetGachaFree( bool isGachaFree )
	{
		gachaFree = isGachaFree;
	}

	public System.Collections.ArrayList GetGachaCardDataList()
	{
		return gachaCardDataArrayList;
	}
	
	public Texture2D[] GetGachaCardDataTexture()
	{
		return gachaCardDataTexture;
	}
	
	public Texture2D[] GetGachaIconTexture()
	{
		return gachaCardIconTexture;
	}
	
	/// <summary>
	/// Returns null instead of throwing when no discount textures are loaded or the index is past
	/// the array. Slots for gachas without a discount image also hold null.
	/// </summary>
	public Texture2D GetGachaDiscountIconTexture( int gachaDataIndex )
	{
		if (gachaDiscountIconTexture != null && gachaDiscountIconTexture.Length > gachaDataIndex)
		{
			return gachaDiscountIconTexture[gachaDataIndex];
		}
		return null;
	}
	
	//===================================
	//	イベントガチャ情報
	//===================================
	public GachaEventData GetEventGachaData()
	{
		return m_eventGachaData;
	}
	
	public ArrayList GetEventGachaCardDataList()
	{
		// With no event gacha there is no card list, so this returns null.
		return m_eventGachaData != null ? m_eventGachaData.cardList : null;
	}
	
	public Texture2D[] GetEventGachaCardDataTexture()
	{
		return m_eventGachaCardTexture;
	}
	
	public Texture2D GetEventGachaRibbonTexture()
	{
		return m_eventGachaRibbonTex;
	}
	
	public System.Collections.ArrayList GetGachaBannerDataList()
	{
		return gachaBannerDataList;
	}
	
	public Texture2D[] GetGachaBannerDataTexture()
	{
		return gachaBannerDataTexture;
	}
	
	public System.Collections.ArrayList GetGachaDataList()
	{
		return gachaDataList;
	}

	public string GetGachaInfo()
	{
		return gachaInfo;
	}

	private GameObject friendMain;
	private FriendTotalNumData friendTotalNumData;
	public FriendTotalNumData GetFriendTotalNumData()
	{
		return friendTotalNumData;
	}

	public void SetFriendTotalNumData(FriendTotalNumData data)
	{
		this.friendTotalNumData = data;
	}

	private GameObject resultMain;
	private RewardData questReward;
	private ArrayList questLevelUp;
	private Texture2D[] resultCardTextures;
	private PvnUserResultData pvnUserResultData;
	private System.Collections.ArrayList pvnMatchUserResultDataList;
	private PvnEvResultData pvnEvResultData;
	public System.Collections.ArrayList GetPvnMatchUserResultDataList()
	{
		return pvnMatchUserResultDataList;
	}

	public void SetResultCardTextures(Texture2D[] _tex)
	{
		resultCardTextures = _tex;
	}

	public Texture2D[] GetResultCardTextures()
	{
		return resultCardTextures;
	}

	public PvnUserResultData GetPvnUserResultData()
	{
		return pvnUserResultData;
	}

	public PvnEvResultData GetPvnResultData()
	{
		return pvnEvResultData;
	}

	private GameObject guildMain;
	private GuildMasterData guildMasterData = null;
	private PvnData pvnData = null;
	private PvnEvData pvnEvData = null;
	private PvnEventPresent pvnEvPresent;
	private List<PvnEventPresentPersonalData> m_pvnEvPresentPersonal;
	private PvnEventPresentTotalData m_pvnEvPresentTotal;
	public GuildMasterData GetGuildMasterData()
	{
		return guildMasterData;
	}

	private Texture2D m_texPvnEvBanner;
	private Texture2D m_texPvnEvPresentBanner;
	private Texture2D m_texPvnEvLogoBanner;
	private Texture2D m_texPvnEvTotalBanner;
	private List<Texture2D> m_texPvnEvPersonalBanner = new List<Texture2D>();
	private string pvnRankUpComment;
	public PvnData GetPvnData()
	{
		return pvnData;
	}

	public PvnEvData GetPvnEvData()
	{
		return pvnEvData;
	}

	public PvnEventPresent GetPvnEvPresent()
	{
		return pvnEvPresent;
	}

	public List<PvnEventPresentPersonalData> GetPvnEvPresentPersonal()
	{
		return m_pvnEvPresentPersonal;
	}

	public PvnEventPresentTotalData GetPvnEvPresentTotal()
	{
		return m_pvnEvPresentTotal;
	}

	public Texture2D GetPvnEvBanner()
	{
		return m_texPvnEvBanner;
	}

	public Texture2D GetPvnEvPresentBanner()
	{
		return m_texPvnEvPresentBanner;
	}

	public Texture2D GetPvnEvLogoBanner()
	{
		return m_texPvnEvLogoBanner;
	}

	public Texture2D GetPvnEvTotalBanner()
	{
		return m_texPvnEvTotalBanner;
	}

	public List<Texture2D> GetPvnEvPersonalBanner()
	{
		return m_texPvnEvPersonalBanner;
	}

	public void SetPvnRankUpComment(string rankUpComment)
	{
		pvnRankUpComment = rankUpComment;
	}

	public string GetPvnRankUpComment()
	{
		return pvnRankUpComment;
	}
	
	private System.Collections.ArrayList pvnMatchUserDataList;
	public void SetPvnMatchUserDataList(System.Collections.ArrayList matchUserDataList)
	{
		pvnMatchUserDataList = matchUserDataList;
	}

	public System.Collections.ArrayList GetPvnMatchUserDataList()
	{
		return pvnMatchUserDataList;
	}

	private Texture2D[] pvnMatchUserTexture;
	private string _helperVersion = string.Empty;
	private HelperData[] _helpers;

	public string GetHelperVersion()
	{
		return _helperVersion;
	}

	public void SetHelperVersion(string helperVersion)
	{
		_helperVersion = helperVersion;
	}

	public void SetHelpers(HelperData[] helpers)
	{
		_helpers = helpers;
	}
	
	/// <summary>
	/// A missing field yields the default. Otherwise the numeric value n is cast to int, which
	/// truncates any fraction toward zero, so 3.9 becomes 3.
	/// </summary>
	private int JsonToInt( JSONObject j, int default_value )
	{
		if (j == null)
			return default_value;
		return (int)j.n;
	}
	/// <summary>
	/// A missing field yields the default string. Otherwise the field's str value is returned.
	/// </summary>
	private string JsonToString( JSONObject j, string default_value )
	{
		if (j == null)
			return default_value;
		return j.str;
	}
	

	/// <summary>
	/// Reads PVN_NUM and then one set of keys per opponent, each suffixed with its index. With
	/// PVN_NUM 2 it reads PVN_ID0 through PVN_RARITY0 and PVN_ID1 through PVN_RARITY1. PVN_NUM must
	/// be present, while any missing per-opponent field falls back to 0 or an empty string. The
	/// result replaces the match user list.
	/// </summary>
	public void SetPvnData_JSON( JSONObject json )
	{
		int num = (int)json.GetField("PVN_NUM").n;
		
		var tempPvnMatchUserDataList = new ArrayList(num);
		for(int i = 0; i < num; i++)
		{
			PvnMatchUserData newData = new PvnMatchUserData();
			newData.id = JsonToInt(json.GetField("PVN_ID"+i),0);
			newData.userId = JsonToInt(json.GetField("PVN_UID"+i), 0);
			newData.lv = JsonToInt(json.GetField("PVN_LV"+i), 0);
			newData.name = JsonToString(json.GetField("PVN_NAME"+i), string.Empty);
			newData.comment = JsonToString(json.GetField("PVN_COMMENT"+i), string.Empty);
			newData.pvnRank = JsonToInt(json.GetField("PVN_RANK"+i), 0);
			newData.quizResult = JsonToString(json.GetField("PVN_RESULT"+i), string.Empty);
			newData.quizTime = JsonToString(json.GetField("PVN_TIME"+i), string.Empty);
			// Only the leader card's image name, level, attr and rarity are restored; other
			// UserCardData fields keep their defaults.
			newData.leaderCard = new UserCardData();
			newData.leaderCard.smallImg = JsonToString(json.GetField("PVN_TEXNAME"+i), string.Empty);
			newData.leaderCard.level = JsonToInt(json.GetField("PVN_CLV"+i), 0);
			newData.leaderCard.attr = JsonToInt(json.GetField("PVN_ATTR"+i), 0);
			newData.leaderCard.rarity = JsonToInt(json.GetField("PVN_RARITY"+i), 0);
			tempPvnMatchUserDataList.Add(newData);
		}
		SetPvnMatchUserDataList(tempPvnMatchUserDataList);
	}
	
	/// <summary>
	/// Writes the same indexed keys that SetPvnData_JSON reads, so the two round-trip the opponent
	/// list. Returns null when no list has been set, rather than an object with PVN_NUM 0.
	/// </summary>
	public JSONObject GetPvnData_JSON()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		ArrayList tempList = GetPvnMatchUserDataList();
		if (tempList == null)
			return null;
		json.AddField("PVN_NUM", tempList.Count);
		for(int i = 0; i < tempList.Count; i++)
		{
			PvnMatchUserData newData = (PvnMatchUserData)tempList[i];
			json.AddField("PVN_ID"+i, newData.id);
			json.AddField("PVN_UID"+i, newData.userId);
			json.AddField("PVN_LV"+i, newData.lv);
			json.AddField("PVN_NAME"+i, newData.name);
			json.AddField("PVN_COMMENT"+i, newData.comment);
			json.AddField("PVN_RANK"+i, newData.pvnRank);
			json.AddField("PVN_RESULT"+i, newData.quizResult);
			json.AddField("PVN_TIME"+i, newData.quizTime);
			json.AddField("PVN_TEXNAME"+i, newData.leaderCard.smallImg);
			json.AddField("PVN_CLV"+i, newData.leaderCard.level);
			json.AddField("PVN_ATTR"+i, newData.leaderCard.attr);
			json.AddField("PVN_RARITY"+i, newData.leaderCard.rarity);
		}
		
		return json;
	}
	
	/// <summary>
	/// The previous opponent textures go through ReleasePvnMatchUserTexture before the new array is
	/// stored.
	/// </summary>
	public void SetPvnMatchUserTexture(Texture2D[] texture_array)
	{
		ReleasePvnMatchUserTexture();
		pvnMatchUserTexture = texture_array;
	}

	public void ReleasePvnMatchUserTexture()
	{
		Utils.DestroyTexture(ref pvnMatchUserTexture);
	}

	public Texture2D[] GetPvnMatchUserTexture()
	{
		return pvnMatchUserTexture;
	}


	private int[] pvnLastRank;
	public void SetPvnLastRank(int[] rank)
	{
		pvnLastRank = rank;
	}
	public int[] GetPvnLastRank()
	{
		return pvnLastRank;
	}

	private GameObject presentMain;
	private System.Collections.ArrayList presentList;
	private int presentPageMax;
	private int presentNum;
	/// <summary>
	/// DelegatePresentList and DelegatePresentTexture fill this with one entry per present in
	/// presentList. Entry i is the card image of present i, or a 1×1 placeholder texture.
	/// </summary>
	private List<Texture2D> presentTexture;
	/// <summary>
	/// Positions in presentList whose present type is 4, in list order. DelegatePresentTexture uses
	/// them to place the fetched textures.
	/// </summary>
	private System.Collections.ArrayList presentTextureIndex;

	public int GetPresentPageMax()
	{
		return presentPageMax;
	}

	public int GetPresentNum()
	{
		return presentNum;
	}

	public void SetPresentPageMax(int pageMax)
	{
		presentPageMax = pageMax;
	}

	public System.Collections.ArrayList GetPresentList()
	{
		return presentList;
	}

	public List<Texture2D> GetPresentTexture()
	{
		return presentTexture;
	}
	
	/// <summary>
	/// One-shot callback that runs after the present list, its textures and the user status have
	/// loaded. It is cleared after being called.
	/// </summary>
	public delegate void OnRequestPresentListDelegate();
	private OnRequestPresentListDelegate onRequestPresentListDelegate;
	private int present_page;

	private GameObject titleMain;
	
	// シリアルコードメニューオブジェクト
	private GameObject serialCode;
	private List<SerialData> serialDataList;
	
	public List<SerialData> GetSerialDataList()
	{
		return serialDataList;
	}

	private GameObject prologue;
	private System.Collections.ArrayList tutorialChoosingCardList;
	private Texture2D[] tutorialChoosingCardTexture;
	public System.Collections.ArrayList GetTutorialChoosingCardList()
	{
		return tutorialChoosingCardList;
	}

	public Texture2D[] GetTutorialChoosingCardTexture()
	{
		return tutorialChoosingCardTexture;
	}

	/// <summary>
	/// Screen ids for ChangeScene. CHANGE_SCENE_INVOKE builds a screen only for the values it has a
	/// case for. REBOOT_QUEST, REBOOT_BATTLE, REBOOT_PVN and REBOOT_PVN_GUILD are handled in
	/// SetNetworkRequest, whose restart chains resume a quest or battle or change to another screen
	/// themselves.
	/// </summary>
	public enum SceneState
	{
		NONE = 0,
		BATTLE,
		AREA,
		QUEST,
		WORLD,
		CARD_MAIN,
		SHOP_MAIN,
		GACHA_MAIN,
		FRIEND_MAIN,
		RESULT,
		GUILD_MAIN,
		PRESENT_MAIN,
		//ゲーム再起動時のシーン
		REBOOT_QUEST,
		REBOOT_BATTLE,
		REBOOT_PVN,
		REBOOT_PVN_GUILD,
		REBOOT_GATEDEFFENDERS,
		SERIAL_CODE,
		TITLE_MAIN,
		PROLOGUE,
		SOFTWARE_RESET,
		FATAL,
		EVENT_RAID_BATTLE,
	}
	
	public SceneState GetCurrentScene()
	{
		return currentScene;
	}

	/// <summary>
	/// currentScene is the screen now built and nextScene the one ChangeScene asked for. They stay
	/// different until CHANGE_SCENE_INVOKE copies nextScene into currentScene. The Destroy methods
	/// read nextScene to decide whether to keep textures when the same screen is entered again.
	/// </summary>
	private SceneState currentScene = SceneState.NONE;
	private SceneState nextScene = SceneState.NONE;
	/// <summary>
	/// False until the first Update, which does the first-boot work and sets state to INIT instead
	/// of running the state machine.
	/// </summary>
	private bool isStarted = false;

	/// <summary>
	/// NETWORKREQUEST waits for the request callbacks. CHANGE_SCENE tears down the current screen
	/// once the master fade stops, CHANGE_SCENE_INVOKE builds the next one, and IDLE does nothing.
	/// Update has no case for NETWORK_DIALOG or REBOOT, so those values also leave it doing
	/// nothing.
	/// </summary>
	private enum State
	{
		INIT = 0,
		NETWORKREQUEST,
		CHANGE_SCENE,
		CHANGE_SCENE_INVOKE,
		NETWORK_DIALOG,
		IDLE,
		REBOOT,
		DEBUG_SELECT_SERVER,
	}
	private State state = State.INIT;

	/// <summary>
	/// On restart the mode is read back from PlayersStatus by casting a saved int, so the numeric
	/// values must stay as they are.
	/// </summary>
	public enum QUEST_MODE {
		NORMAL = 0,
		PVN = 1,
		EVENT = 2,
		DEFENDER = 3,
		Max = 4
	}
	private QUEST_MODE quest_mode = QUEST_MODE.NORMAL;

	public void SetQuestMode(QUEST_MODE mode) {
		quest_mode = mode;
	}

	public QUEST_MODE GetQuestMode()
	{
		return quest_mode;
	}
	
	public bool IsTournament() {
		return GetQuestMode() == QUEST_MODE.PVN;
	}
	
	public bool IsDefender() {
		return GetQuestMode() == QUEST_MODE.DEFENDER;
	}

	/// <summary>
	/// Set by GameManagerSetDeck and cleared by the next ChangeScene, which logs when it was set.
	/// </summary>
	public bool IS_CHANGE_DECK = false;
	private GameObject m_ChooseServerURL;
	
	/// <summary>
	/// Set on first boot from Native.CheckReferrerSendToAppBrowser. While it is true, Update plays
	/// the opening movie on its next frame and clears it.
	/// </summary>
	public bool isCheckReferrerSendToBrowser = false;
	
	/// <summary>
	/// Returns the file name of the first AREA entry for areaIndex whose TutorialID equals
	/// tutorialID and whose listed stages all exist and have reached at least its StageState;
	/// otherwise it returns an empty string. For an entry with StageID [3,4] and StageState 3, both
	/// stageData[3].state and stageData[4].state must be 3 or more. areaIndex must be 0 to 5,
	/// matching the lists filled in Start.
	/// </summary>
	public string GetEventFileNameArea(int areaIndex, Consts.TUTORIAL_ID tutorialID, StageData[] stageData )
	{
		var ret = string.Empty;
		
		foreach ( var info in m_EventInfoList[areaIndex] ) {
			if ( info.m_Kind != Game.Story.Info.Kind.AREA ) continue ;
			
			if ( info.m_TutorialID != tutorialID ) continue ;
			
			var flag = true;
			foreach ( var stageId in info.m_StageID ) {
				// A stage index past the end of stageData fails the entry instead of throwing.
				if ( stageId >= stageData.Length || stageData[stageId].state < (int)info.m_StageState ) {
					flag = false;
				}
			}
			if ( !flag ) continue ;
			return info.m_FileName;
		}
		return ret;
	}
	
	/// <summary>
	/// Matches only on kind, exact TutorialID and quest id, without consulting stage data. The
	/// first match in table order wins.
	/// </summary>
	public string GetEventFileNameQuestStart(int areaIndex, Consts.TUTORIAL_ID tutorialID, int questID )
	{
		var ret = string.Empty;
		
		foreach ( var info in m_EventInfoList[areaIndex] ) {
			if ( info.m_Kind != Game.Story.Info.Kind.QUEST_START ) continue ;
			
			if ( info.m_TutorialID != tutorialID ) continue ;
			
			if ( info.m_QuestID != questID ) continue ;
			return info.m_FileName;
		}
		return ret;
	}
	
	/// <summary>
	/// Same lookup as GetEventFileNameQuestStart, but for BOSS_BEFORE entries.
	/// </summary>
	public string GetEventFileNameBossBefore(int areaIndex, Consts.TUTORIAL_ID tutorialID, int questID )
	{
		var ret = string.Empty;
		
		foreach ( var info in m_EventInfoList[areaIndex] ) {
			if ( info.m_Kind != Game.Story.Info.Kind.BOSS_BEFORE ) continue ;
			
			if ( info.m_TutorialID != tutorialID ) continue ;
			
			if ( info.m_QuestID != questID ) continue ;
			return info.m_FileName;
		}
		return ret;
	}

	/// <summary>
	/// Same lookup as GetEventFileNameQuestStart, but for BOSS_AFTER entries.
	/// </summary>
	public string GetEventFileNameBossAfter(int areaIndex, Consts.TUTORIAL_ID tutorialID, int questID )
	{
		var ret = string.Empty;
		
		foreach ( var info in m_EventInfoList[areaIndex] ) {
			if ( info.m_Kind != Game.Story.Info.Kind.BOSS_AFTER ) continue ;
			
			if ( info.m_TutorialID != tutorialID ) continue ;
			
			if ( info.m_QuestID != questID ) continue ;
			return info.m_FileName;
		}
		return ret;
	}
	
	/// <summary>
	/// Returns an empty string unless the stage at index has state 2 or lower and is flagged
	/// questNew. It then takes the first QUEST_LIST entry whose TutorialID is at least tutorialID,
	/// whose StageID list includes index, and whose listed stages all meet StageState.
	/// nextTutorialID becomes that entry's id plus one, so a match with TutorialID 104 gives the
	/// caller 105; with no match it stays equal to tutorialID.
	/// </summary>
	public string GetEventFileNameQuestList(int areaIndex, Consts.TUTORIAL_ID tutorialID, int index, StageData[] stageData, out Consts.TUTORIAL_ID nextTutorialID )
	{
		var ret = string.Empty;
		// Assigned first because an out parameter must be set on every return path, including the
		// early one.
		nextTutorialID = tutorialID;
		
		if ( stageData[index].state > 2 ||  !stageData[index].questNew ) return ret;
		
		foreach ( var info in m_EventInfoList[areaIndex] ) {
			if ( info.m_Kind != Game.Story.Info.Kind.QUEST_LIST ) continue ;
			
			// Unlike the other lookups, this accepts later tutorial ids. Entries before the
			// player's current id are skipped, but later ones can match.
			if ( info.m_TutorialID < tutorialID ) continue ;
			
			var flag = true;
			var _index = false;
			foreach ( var stageId in info.m_StageID ) {
				if ( stageId == index ) {
					_index = true;
				}
				if ( stageId >= stageData.Length || stageData[stageId].state < (int)info.m_StageState ) {
					flag = false;
				}
			}
			if ( !flag ) continue ;
			
			if ( !_index ) continue;
			
			nextTutorialID = info.m_TutorialID + 1;
			return info.m_FileName;
		}
		return ret;
	}

	private GameObject m_eventRaidBattle;

	/// <summary>
	/// One list per area index 0 to 5, filled in Start from JSON strings. Each Game.Story.Info
	/// carries Kind, TutorialID, FileName, and either StageID with StageState or QuestID. The
	/// lookups scan a list in insertion order and return the first match, so the order within a
	/// list matters.
	/// </summary>
	private List<List<Game.Story.Info>> m_EventInfoList = new List<List<Game.Story.Info>>();

	/// <summary>
	/// Overrides the EL_Singleton hook. It deletes the shader cache when the device check reports
	/// it unsupported, then caps the frame rate at 30.
	/// </summary>
	protected override void Initialize()
	{
		if ( Game.Device.Shabby.CheckNotSupportShaderCache() ) {
			Game.Device.Shabby.DeleteShaderCache();
		}
		
		Application.targetFrameRate = 30;
	}
	
	private void Start() {
		// Clears the table first so the six area lists are rebuilt from scratch; Insert at 0 to 5
		// on an empty list just appends them in order. Within each area the entries are added in
		// TutorialID order, and the ids continue from one area to the next.
		m_EventInfoList.Clear();
		m_EventInfoList.Insert(0, new List<Game.Story.Info>());
		m_EventInfoList.Insert(1, new List<Game.Story.Info>());
		m_EventInfoList.Insert(2, new List<Game.Story.Info>());
		m_EventInfoList.Insert(3, new List<Game.Story.Info>());
		m_EventInfoList.Insert(4, new List<Game.Story.Info>());
		m_EventInfoList.Insert(5, new List<Game.Story.Info>());
		//===================================
		//	第一章
		//===================================
		m_EventInfoList[0].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":33,\"FileName\":\"ex_1_07_open\",\"StageID\":[6],\"StageState\":1}"));
		m_EventInfoList[0].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":34,\"FileName\":\"ex_1_07_clear\",\"StageID\":[6],\"StageState\":3}"));
		m_EventInfoList[0].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":35,\"FileName\":\"ex_1_10_open\",\"StageID\":[9],\"StageState\":1}"));
		m_EventInfoList[0].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":36,\"FileName\":\"ex_1_10_clear\",\"StageID\":[9],\"StageState\":3}"));
		//===================================
		//	第二章
		//===================================
		m_EventInfoList[1].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":37,\"FileName\":\"ex_2_open\",\"StageID\":[0],\"StageState\":0}"));
		m_EventInfoList[1].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":38,\"FileName\":\"ex_2_04_open\",\"StageID\":[3],\"StageState\":1}"));
		m_EventInfoList[1].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":39,\"FileName\":\"ex_2_04_clear\",\"StageID\":[3],\"StageState\":3}"));
		m_EventInfoList[1].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":40,\"FileName\":\"ex_2_07_open\",\"StageID\":[6],\"StageState\":1}"));
		m_EventInfoList[1].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":41,\"FileName\":\"ex_2_07_clear\",\"StageID\":[6],\"StageState\":3}"));
		m_EventInfoList[1].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":42,\"FileName\":\"ex_2_10_open\",\"StageID\":[9],\"StageState\":1}"));
		m_EventInfoList[1].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":43,\"FileName\":\"ex_2_10_boss_after\",\"QuestID\":78}"));
		m_EventInfoList[1].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":44,\"FileName\":\"ex_2_10_clear\",\"StageID\":[9],\"StageState\":3}"));
		//===================================
		//	第三章
		//===================================
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":45,\"FileName\":\"ex_3_open\",\"StageID\":[0],\"StageState\":0}"));
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":46,\"FileName\":\"ex_3_02_clear\",\"StageID\":[0,1],\"StageState\":3}"));
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":47,\"FileName\":\"ex_3_03_clear\",\"StageID\":[2],\"StageState\":3}"));
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":48,\"FileName\":\"ex_3_05_clear\",\"StageID\":[3,4],\"StageState\":3}"));
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":49,\"FileName\":\"ex_3_06_boss_after\",\"QuestID\":102}"));
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":50,\"FileName\":\"ex_3_06_clear\",\"StageID\":[5],\"StageState\":3}"));
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":51,\"FileName\":\"ex_3_09_clear\",\"StageID\":[6,7,8],\"StageState\":3}"));
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":52,\"FileName\":\"ex_3_10_boss_after\",\"QuestID\":118}"));
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":53,\"FileName\":\"ex_3_13_clear\",\"StageID\":[10,11,12],\"StageState\":3}"));
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":54,\"FileName\":\"ex_3_14_boss_after\",\"QuestID\":134}"));
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":55,\"FileName\":\"ex_3_14_clear\",\"StageID\":[13],\"StageState\":3}"));
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":56,\"FileName\":\"ex_3_15_boss_after\",\"QuestID\":138}"));
		m_EventInfoList[2].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":57,\"FileName\":\"ex_3_15_clear\",\"StageID\":[14],\"StageState\":3}"));
		//===================================
		//	第四章
		//===================================
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":58,\"FileName\":\"ex_4_open\",\"StageID\":[0],\"StageState\":0}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":59,\"FileName\":\"ex_4_03_clear\",\"StageID\":[2],\"StageState\":3}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":60,\"FileName\":\"ex_4_04_clear\",\"StageID\":[3],\"StageState\":3}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":61,\"FileName\":\"ex_4_07_clear\",\"StageID\":[4,5,6],\"StageState\":3}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":1,\"TutorialID\":62,\"FileName\":\"ex_4_08_boss_before\",\"QuestID\":170}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":63,\"FileName\":\"ex_4_08_boss_after\",\"QuestID\":170}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":64,\"FileName\":\"ex_4_08_clear\",\"StageID\":[7],\"StageState\":3}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":65,\"FileName\":\"ex_4_10_clear\",\"StageID\":[8,9],\"StageState\":3}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":1,\"TutorialID\":66,\"FileName\":\"ex_4_11_boss_before\",\"QuestID\":182}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":67,\"FileName\":\"ex_4_11_boss_after\",\"QuestID\":182}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":68,\"FileName\":\"ex_4_11_clear\",\"StageID\":[10],\"StageState\":3}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":69,\"FileName\":\"ex_4_13_clear\",\"StageID\":[11,12],\"StageState\":3}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":1,\"TutorialID\":70,\"FileName\":\"ex_4_14_boss_before\",\"QuestID\":194}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":71,\"FileName\":\"ex_4_14_boss_after\",\"QuestID\":194}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":72,\"FileName\":\"ex_4_14_clear\",\"StageID\":[13],\"StageState\":3}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":1,\"TutorialID\":73,\"FileName\":\"ex_4_15_boss_before\",\"QuestID\":198}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":74,\"FileName\":\"ex_4_15_boss_after\",\"QuestID\":198}"));
		m_EventInfoList[3].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":75,\"FileName\":\"ex_4_15_clear\",\"StageID\":[14],\"StageState\":3}"));
		//===================================
		//	第五章
		//===================================
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":76,\"FileName\":\"ex_5_open\",\"StageID\":[0],\"StageState\":0}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":1,\"TutorialID\":77,\"FileName\":\"ex_5_01_boss_before\",\"QuestID\":202}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":78,\"FileName\":\"ex_5_01_boss_after\",\"QuestID\":202}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":79,\"FileName\":\"ex_5_01_clear\",\"StageID\":[0],\"StageState\":3}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":80,\"FileName\":\"ex_5_03_clear\",\"StageID\":[1,2],\"StageState\":3}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":81,\"FileName\":\"ex_5_05_clear\",\"StageID\":[3,4],\"StageState\":3}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":82,\"FileName\":\"ex_5_06_boss_after\",\"QuestID\":222}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":83,\"FileName\":\"ex_5_07_03_boss_after\",\"QuestID\":225}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":84,\"FileName\":\"ex_5_07_04_boss_after\",\"QuestID\":226}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":85,\"FileName\":\"ex_5_07_clear\",\"StageID\":[6],\"StageState\":3}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":86,\"FileName\":\"ex_5_08_boss_after\",\"QuestID\":230}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":87,\"FileName\":\"ex_5_08_clear\",\"StageID\":[7],\"StageState\":3}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":1,\"TutorialID\":88,\"FileName\":\"ex_5_09_boss_before\",\"QuestID\":234}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":89,\"FileName\":\"ex_5_09_boss_after\",\"QuestID\":234}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":90,\"FileName\":\"ex_5_09_clear\",\"StageID\":[8],\"StageState\":3}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":1,\"TutorialID\":91,\"FileName\":\"ex_5_10_boss_before\",\"QuestID\":238}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":92,\"FileName\":\"ex_5_10_boss_after\",\"QuestID\":238}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":93,\"FileName\":\"ex_5_10_clear\",\"StageID\":[9],\"StageState\":3}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":94,\"FileName\":\"ex_5_12_clear\",\"StageID\":[11],\"StageState\":3}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":95,\"FileName\":\"ex_5_13_clear\",\"StageID\":[12],\"StageState\":3}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":1,\"TutorialID\":96,\"FileName\":\"ex_5_14_boss_before\",\"QuestID\":254}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":97,\"FileName\":\"ex_5_14_boss_after\",\"QuestID\":254}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":3,\"TutorialID\":98,\"FileName\":\"ex_5_15_Start\",\"QuestID\":255}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":1,\"TutorialID\":99,\"FileName\":\"ex_5_15_boss_before\",\"QuestID\":258}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":100,\"FileName\":\"ex_5_15_boss_after\",\"QuestID\":258}"));
		m_EventInfoList[4].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":101,\"FileName\":\"ex_5_15_clear\",\"StageID\":[14],\"StageState\":3}"));
		//===================================
		//	第六章
		//===================================
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":102,\"FileName\":\"ex_6_00_open\",\"StageID\":[0],\"StageState\":0}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":4,\"TutorialID\":103,\"FileName\":\"ex_6_01_start\",\"StageID\":[0],\"StageState\":0}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":4,\"TutorialID\":104,\"FileName\":\"ex_6_02_start\",\"StageID\":[1],\"StageState\":0}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":105,\"FileName\":\"ex_6_03_clear\",\"StageID\":[2],\"StageState\":3}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":4,\"TutorialID\":106,\"FileName\":\"ex_6_06_start\",\"StageID\":[5],\"StageState\":0}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":107,\"FileName\":\"ex_6_06_clear\",\"StageID\":[5],\"StageState\":3}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":4,\"TutorialID\":108,\"FileName\":\"ex_6_07_start\",\"StageID\":[6],\"StageState\":0}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":3,\"TutorialID\":109,\"FileName\":\"ex_6_07_01_start\",\"QuestID\":283}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":3,\"TutorialID\":110,\"FileName\":\"ex_6_07_04_start\",\"QuestID\":286}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":1,\"TutorialID\":111,\"FileName\":\"ex_6_07_boss_before\",\"QuestID\":286}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":112,\"FileName\":\"ex_6_07_boss_after\",\"QuestID\":286}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":3,\"TutorialID\":113,\"FileName\":\"ex_6_08_start\",\"QuestID\":287}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":114,\"FileName\":\"ex_6_09_clear\",\"StageID\":[8],\"StageState\":3}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":4,\"TutorialID\":115,\"FileName\":\"ex_6_10_start\",\"StageID\":[9],\"StageState\":0}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":116,\"FileName\":\"ex_6_11_clear\",\"StageID\":[10],\"StageState\":3}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":3,\"TutorialID\":117,\"FileName\":\"ex_6_12_start\",\"QuestID\":303}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":118,\"FileName\":\"ex_6_12_clear\",\"StageID\":[11],\"StageState\":3}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":4,\"TutorialID\":119,\"FileName\":\"ex_6_13_start\",\"StageID\":[12],\"StageState\":0}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":3,\"TutorialID\":120,\"FileName\":\"ex_6_13_01_start\",\"QuestID\":307}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":121,\"FileName\":\"ex_6_13_clear\",\"StageID\":[12],\"StageState\":3}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":4,\"TutorialID\":122,\"FileName\":\"ex_6_14_start\",\"StageID\":[13],\"StageState\":0}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":3,\"TutorialID\":123,\"FileName\":\"ex_6_14_04_start\",\"QuestID\":314}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":1,\"TutorialID\":124,\"FileName\":\"ex_6_14_boss_before\",\"QuestID\":314}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":125,\"FileName\":\"ex_6_14_boss_after\",\"QuestID\":314}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":4,\"TutorialID\":126,\"FileName\":\"ex_6_15_start\",\"StageID\":[14],\"StageState\":0}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":3,\"TutorialID\":127,\"FileName\":\"ex_6_15_01_start\",\"QuestID\":315}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":1,\"TutorialID\":128,\"FileName\":\"ex_6_15_boss_before\",\"QuestID\":318}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":2,\"TutorialID\":129,\"FileName\":\"ex_6_15_boss_after\",\"QuestID\":318}"));
		m_EventInfoList[5].Add(new Game.Story.Info("{\"Kind\":0,\"TutorialID\":130,\"FileName\":\"ex_6_15_clear\",\"StageID\":[14],\"StageState\":3}"));
		// InvokeWorld also resets ambient light to white.
		RenderSettings.ambientLight = Color.white;
	}
	
	/// <summary>
	/// A non-encrypted saved int records whether the movie has played. The method plays op.mp4 only
	/// while that value is 0 and then stores 1, so later calls do nothing while it stays 1.
	/// </summary>
	public void PlayOpeningMovie()
	{
		var isPlaedOpeningMovie = Game.SaveData.GetIntNotEncrypt( "OPENING_MOVIE_PLAYED", 0 ) ;
		
		// オープニングムービー再生
		if (isPlaedOpeningMovie == 0) {
			Handheld.PlayFullScreenMovie("op.mp4", Color.black, FullScreenMovieControlMode.Hidden,
				FullScreenMovieScalingMode.AspectFit);
			
			Game.SaveData.SetIntNotEncrypt( "OPENING_MOVIE_PLAYED", 1 ) ;
		}
	}
	
	private int _defenderTotalDamageNum;
	public int defenderTotalDamageNum
	{
		get { return _defenderTotalDamageNum; }
		set { _defenderTotalDamageNum = value; }
	}
	
	private void Update() {
		// This check comes before everything else. On a frame after start where the referrer flag
		// is set, Update only plays the movie, clears the flag and returns, so the state machine
		// does not run that frame.
		if ( isCheckReferrerSendToBrowser && isStarted ) {
			PlayOpeningMovie();
			isCheckReferrerSendToBrowser = false;
			return;
		}
		
		if (!isStarted) {
			isStarted = true;
			// First-boot work runs on the first Update only. When the referrer check returns true,
			// neither the movie nor SetBooted runs here; the movie is played by the branch at the
			// top of Update on the next frame.
			if ( EL_Singleton<PlayersStatus>.GetInstance().IsFirstBoot() ) {
				/* チュートリアルの画像キャッシュを作ります。 */
				ImageCache.CreateTutorialImageCache();
				/* アプリ内ブラウザからパラメータ渡して起動してるかチェック */
				isCheckReferrerSendToBrowser = Native.CheckReferrerSendToAppBrowser();
				if ( !isCheckReferrerSendToBrowser ) {
					/* 前のシーンを特別なしにして強制する */
					currentScene = SceneState.NONE;
					/* オープニングムービー再生 */
					this.PlayOpeningMovie();
					
					/* これは最後ね起動済みフラグ */
					EL_Singleton<PlayersStatus>.GetInstance().SetBooted();
				}
			}
			//ここからログイン処理。起動するのに最初の画像が虹色状態になってたのを修正
			currentScene = SceneState.NONE;
			// Whatever the boot branch did, the machine restarts at INIT with no current scene.
			state = State.INIT;
		} else {
			switch (state) {
			// Debug server picker: it opens the ChooseServerURL prefab once and lists each host as
			// its ServerInfo label followed by its URL. Either choice saves the host and image
			// host, applies them to AbstractNetworkAction, destroys the picker and returns to
			// INIT.
			case State.DEBUG_SELECT_SERVER:
				if (m_ChooseServerURL == null) {
					m_ChooseServerURL = Instantiate(Resources.Load("Prefabs/Debug/ChooseServerURL")) as GameObject;
					m_ChooseServerURL.transform.parent = GuiManager.transform;
					var serverList = new List<string>();
					int serverIndex = 0;
					// ServerInfo is indexed in step with HostURL, so it needs at least as many
					// entries.
					foreach (string server in AbstractNetworkAction.HostURL) {
						serverList.Add(AbstractNetworkAction.ServerInfo[serverIndex] + server);
						serverIndex += 1;
					}
					m_ChooseServerURL.GetComponent<ChooseServerURL>().Open("", serverList,
						(int index) => {
							var HOST = AbstractNetworkAction.HostURL[index];
							var IMGHOST = AbstractNetworkAction.ImageHostURL[index];
							var requestParam = AbstractNetworkAction.RequestParamList[index];
							Game.SaveData.SetString(Game.SaveData.Key.HOST_URL, HOST);
							Game.SaveData.SetString(Game.SaveData.Key.IMAGE_HOST_URL, IMGHOST);
							AbstractNetworkAction.HOST = HOST;
							AbstractNetworkAction.IMGHOST = IMGHOST;
							Destroy(m_ChooseServerURL);
							m_ChooseServerURL = null;
							state = State.INIT;
						},
						(string appUrl, string graphUrl, string request_param) => {
							Game.SaveData.SetString(Game.SaveData.Key.HOST_URL, appUrl);
							Game.SaveData.SetString(Game.SaveData.Key.IMAGE_HOST_URL, graphUrl);
							AbstractNetworkAction.HOST = appUrl;
							AbstractNetworkAction.IMGHOST = graphUrl;
							Destroy(m_ChooseServerURL);
							m_ChooseServerURL = null;
							state = State.INIT;
						});
				}
				break;
			// State goes to IDLE first, then the saved scene decides the destination. A saved
			// QUEST or BATTLE reloads its data and restarts through REBOOT_PVN in PVN mode, or
			// through REBOOT_QUEST or REBOOT_BATTLE otherwise. A saved GUILD_MAIN reloads battle
			// data and goes to REBOOT_PVN or the title, and a failed load goes to FATAL.
			// ChangeScene then replaces IDLE with NETWORKREQUEST or CHANGE_SCENE.
			case State.INIT:
				state = State.IDLE;
				var stateSaveData = EL_Singleton<PlayersStatus>.GetInstance().CheckSaveData();
				EL_Singleton<PlayersStatus>.GetInstance().SaveCurrentVersion();
				Debug.Log("stateSaveData:" + stateSaveData.ToString());
				if (stateSaveData == SceneState.QUEST) {
					var isQuestLoad = EL_Singleton<PlayersStatus>.GetInstance().LoadQuestData();
					if (!isQuestLoad) {
						ChangeScene(SceneState.FATAL);
					} else {
						if (IsTournament()) {
							SetResumeGame(true);
							ChangeScene(SceneState.REBOOT_PVN);
						} else {
							SetResumeGame(true);
							ChangeScene(SceneState.REBOOT_QUEST);
						}
					}
				} else if (stateSaveData == SceneState.BATTLE) {
					var isBattleLoad = EL_Singleton<PlayersStatus>.GetInstance().LoadBattleData();
					if (!isBattleLoad) {
						ChangeScene(SceneState.FATAL);
					} else {
						if (IsTournament()) {
							SetResumeGame(true);
							ChangeScene(SceneState.REBOOT_PVN);
						} else {
							SetResumeGame(true);
							ChangeScene(SceneState.REBOOT_BATTLE);
						}
					}
				} else if ( stateSaveData == SceneState.GUILD_MAIN ) {
					var isGuildLoad = EL_Singleton<PlayersStatus>.GetInstance().LoadBattleData();
					if( !isGuildLoad ) {
						ChangeScene( SceneState.FATAL );
					} else {
						if( IsTournament() ) {
							SetResumeGame( true );
							ChangeScene( SceneState.REBOOT_PVN );
						} else {
							SetResumeGame( true );
							ChangeScene( SceneState.TITLE_MAIN );
						}
					}
				} else {
					// A GCM message payload of "Gacha" or "Friend" opens that screen directly. Any
					// other non-empty payload goes to the title screen.
					var openedGCM = NetworkNative.GetMessageFromGCM();
					if (openedGCM != string.Empty) {
						switch (openedGCM) {
						case "Gacha":
							ChangeScene(SceneState.GACHA_MAIN);
							break;
						case "Friend":
							ChangeScene(SceneState.FRIEND_MAIN);
							break;
						default:
							ChangeScene(SceneState.TITLE_MAIN);
							break;
						}
					} else {
						ChangeScene(SceneState.TITLE_MAIN);
					}
				}
				break;
			case State.NETWORKREQUEST:
				//現在通信中の場合、待機する
				break;
			// Teardown waits until the master fade has stopped, so the old screen is destroyed
			// only after the fade-out started by ChangeScene finishes.
			case State.CHANGE_SCENE:
				if ( EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER) ) {
					break;
				}
				Debug.Log("State.CHANGE_SCENE[BEGIN]:" + currentScene + "->" + nextScene);
				// The state advances before teardown, so the next frame builds the next scene
				// while this frame only destroys.
				state = State.CHANGE_SCENE_INVOKE;
				// Dialogs, the profile window and the shop are closed before any screen is
				// destroyed.
				CloseSystemWindow();
				switch (currentScene) {
				// Leaving a battle saves player status and releases enemy textures for every step
				// of the current quest. The quest objects survive when returning to QUEST, because
				// entering the battle only suspended and hid them.
				case SceneState.BATTLE:
					DestroyBattle();
					EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
					if ( currentQuestStepData != null && currentQuestStepData.questStepList != null ){
						for (var i = 0; i < currentQuestStepData.questStepList.Count; i++) {
							var questStep = (QuestStep)currentQuestStepData.questStepList[i];
							
							if ( questStep.battleEnemyData == null ) continue;
							if ( questStep.battleEnemyData.enemyDataList == null ) continue;
							for ( var j = 0; j < questStep.battleEnemyData.enemyDataList.Count; ++j ) {
								var enemyData = (EnemyData)questStep.battleEnemyData.enemyDataList[j];
								if( enemyData == null ) continue;
								
								enemyData.ReleaseAllTexture();
							}
						}
					}
					if (nextScene == SceneState.QUEST) {
					} else {
						DestroyQuest();
					}
					break;
				case SceneState.AREA:
					DestroyArea();
					break;
				// Leaving a quest for a battle suspends and hides QuestManager instead of
				// destroying it, and CHANGE_SCENE_INVOKE reverses that when the battle returns to
				// QUEST. Any other destination releases the non-leader deck textures and destroys
				// the quest.
				case SceneState.QUEST:
					RenderSettings.fog = false;
					EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
					if (nextScene == SceneState.BATTLE) {
						EL_Singleton<QuestManager>.GetInstance().Suspend();
						EL_Singleton<QuestManager>.GetInstance().gameObject.SetActive(false);
					} else {
						EL_Singleton<GameManager>.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();
						DestroyQuest();
					}
					break;
				case SceneState.WORLD:
					DestroyWorld();
					break;
				// The card edit cache survives only when the card screen is entered again.
				case SceneState.CARD_MAIN:
					if(nextScene != SceneState.CARD_MAIN){
						EditCardManager.clearUserCardDataCache();
					}
					DestroyCardMain();
					break;
				case SceneState.SHOP_MAIN:
					DestroyShopMain();
					break;
				case SceneState.GACHA_MAIN:
					DestroyGachaMain();
					break;
				case SceneState.FRIEND_MAIN:
					DestroyFriendMain();
					break;
				case SceneState.RESULT:
					DestroyResult();
					break;
				case SceneState.GUILD_MAIN:
					EL_Singleton<GameManager>.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();
					DestroyGuildMain();
					break;
				case SceneState.PRESENT_MAIN:
					DestroyPresentMain();
					break;
				case SceneState.SERIAL_CODE:
					DestroySerialCode();
					break;
				case SceneState.TITLE_MAIN:
					DestroyTitleMain();
					break;
				case SceneState.PROLOGUE:
					DestroyPrologue();
					break;
				default:
					break;
				}
				// After teardown, unused assets are unloaded and a garbage collection is forced.
				// The same is done again after the next scene is built.
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				Debug.Log("State.CHANGE_SCENE[END]:");
				break;
			// Runs one frame after teardown. It fades the master fader back in, clears the menu
			// mask and instantiates the next screen; values without a case here build nothing.
			case State.CHANGE_SCENE_INVOKE:
				Debug.Log("State.CHANGE_SCENE_INVOKE[BEGIN]:" + currentScene + "->" + nextScene);
				state = State.IDLE;
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
				EL_Singleton<FaderManager>.GetInstance().Clear(FaderManager.TYPE.MASKING_MENU);
				switch (nextScene) {
				case SceneState.BATTLE:
					InvokeBattle(false);
					break;
				case SceneState.WORLD:
					InvokeWorld();
					break;
				case SceneState.AREA:
					InvokeArea();
					break;
				case SceneState.QUEST:
					// Returning from battle reactivates and resumes the QuestManager that was
					// suspended on the way in, rather than rebuilding the quest.
					if (currentScene == SceneState.BATTLE) {
						EL_Singleton<QuestManager>.GetInstance().gameObject.SetActive(true);
						EL_Singleton<QuestManager>.GetInstance().Resume();
					} else {
						InvokeQuest(false);
					}
					break;
				case SceneState.CARD_MAIN:
					InvokeCardMain();
					break;
				case SceneState.SHOP_MAIN:
					InvokeShopMain();
					break;
				case SceneState.GACHA_MAIN:
					// Deck textures other than leaders and main-deck cards are released before the
					// gacha screen uses its own images.
					EL_Singleton<GameManager>.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();
					InvokeGachaMain();
					break;
				case SceneState.FRIEND_MAIN:
					InvokeFriendMain();
					break;
				case SceneState.RESULT:
					InvokeResult();
					break;
				case SceneState.GUILD_MAIN:
					InvokeGuildMain();
					break;
				case SceneState.PRESENT_MAIN:
					InvokePresentMain();
					break;
				case SceneState.SERIAL_CODE:
					InvokeSerialCode();
					break;
				case SceneState.TITLE_MAIN:
					InvokeTitleMain();
					break;
				case SceneState.PROLOGUE:
					InvokePrologue();
					break;
				case SceneState.SOFTWARE_RESET:
					InvokeSoftWareReset();
					break;
				case SceneState.FATAL:
					InvokeFatal();
					break;
				default:
					break;
				}
				// The flags and camera render targets are reset after each invoke. currentScene
				// changes only here, after the Invoke methods have run, so those methods see the
				// previous scene unless they set currentScene themselves, as InvokeBattle,
				// InvokeWorld, InvokeArea and InvokeQuest do.
				SetGotoInGame(false);
				SetGotoOutGame(false);
				currentScene = nextScene;
				BattleCamera.targetTexture = null;
				UICamera.targetTexture = null;
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				Debug.Log("State.CHANGE_SCENE_INVOKE[END]:");
				break;
			}
		}
	}
	/// <summary>
	/// Makes the same decisions as the INIT case of Update, with two differences. A saved BATTLE in
	/// DEFENDER mode restarts through REBOOT_GATEDEFFENDERS, and a GCM payload other than Gacha or
	/// Friend leaves the scene unchanged instead of going to the title.
	/// </summary>
	private void StateInit() {
		state = State.IDLE;
		var stateSaveData = EL_Singleton<PlayersStatus>.GetInstance().CheckSaveData();
		EL_Singleton<PlayersStatus>.GetInstance().SaveCurrentVersion();
		Debug.Log("stateSaveData:" + stateSaveData.ToString());
		if (stateSaveData == SceneState.QUEST) {
			var isQuestLoad = EL_Singleton<PlayersStatus>.GetInstance().LoadQuestData();
			if (!isQuestLoad) {
				ChangeScene(SceneState.FATAL);
			} else {
				if (IsTournament()) {
					SetResumeGame(true);
					ChangeScene(SceneState.REBOOT_PVN);
				} else {
					SetResumeGame(true);
					ChangeScene(SceneState.REBOOT_QUEST);
				}
			}
		} else if (stateSaveData == SceneState.BATTLE) {
			var isBattleLoad = EL_Singleton<PlayersStatus>.GetInstance().LoadBattleData();
			if (!isBattleLoad) {
				ChangeScene(SceneState.FATAL);
			} else {
				if (IsTournament()) {
					SetResumeGame(true);
					ChangeScene(SceneState.REBOOT_PVN);
				} else  if (IsDefender()) {
					SetResumeGame(true);
					ChangeScene(SceneState.REBOOT_GATEDEFFENDERS);
				} else {
					SetResumeGame(true);
					ChangeScene(SceneState.REBOOT_BATTLE);
				}
			}
		} else if ( stateSaveData == SceneState.GUILD_MAIN ) {
			var isGuildLoad = EL_Singleton<PlayersStatus>.GetInstance().LoadBattleData();
			if( !isGuildLoad ) {
				ChangeScene( SceneState.FATAL );
			} else {
				if( IsTournament() ) {
					SetResumeGame( true );
					ChangeScene( SceneState.REBOOT_PVN );
				} else {
					SetResumeGame( true );
					ChangeScene( SceneState.TITLE_MAIN );
				}
			}
		} else {
			var openedGCM = NetworkNative.GetMessageFromGCM();
			if (openedGCM != string.Empty) {
				switch (openedGCM) {
				case "Gacha":
					ChangeScene(SceneState.GACHA_MAIN);
					break;
				case "Friend":
					ChangeScene(SceneState.FRIEND_MAIN);
					break;
				default:
					break;
				}
			} else {
				ChangeScene(SceneState.TITLE_MAIN);
			}
		}
	}

	/// <summary>
	/// Builds a battle. The field goes under this object and the UI under GuiManager, and the deck,
	/// quiz and enemy managers are initialized from the stored lists. currentQuestData must be set,
	/// because its weather and model are read. With is_resume true, the quiz genre data, the saved
	/// single color stack and the treasure state are restored from save data.
	/// </summary>
	public void InvokeBattle( bool is_resume )
	{
		currentScene = SceneState.BATTLE;
		
		battleField = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/BattleField"));
		_battleUI = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/BattleUI"));
		battleField.transform.parent = transform;
		battleField.transform.localPosition = Vector3.zero;
		battleField.transform.localScale = Vector3.one;
		battleField.transform.localRotation = Quaternion.identity;
		_battleUI.transform.parent = GuiManager.transform;
		_battleUI.transform.localPosition = Vector3.zero;
		_battleUI.transform.localScale = Vector3.one;
		_battleUI.transform.localRotation = Quaternion.identity;
		// Stores the leader's small texture before the battle so RecoverLeaderSmallTexture can put
		// it back.
		EL_Singleton<GameManager>.GetInstance().StokLeaderSmallTexture();
		
		var quest_manager = EL_Singleton<QuestManager>.GetInstance();
		// An event boss fight uses eventUserDeckDataList and no helper. Any other fight uses the
		// normal deck plus currentHelper as the saver card.
		var is_event_boss = false;
		if ( quest_manager != null ) {
			is_event_boss = quest_manager.isEventBossState();
			quest_manager.SetActive_FieldModel(false);
		}
		
		EL_Singleton<DeckManager>.GetInstance().InitCardList(is_event_boss? eventUserDeckDataList: userDeckDataList);
		EL_Singleton<DeckManager>.GetInstance().Init();
		if (currentHelper != null && !is_event_boss) {
			EL_Singleton<DeckManager>.GetInstance().SetSaverCard(currentHelper);
		}

		EL_Singleton<PlayersStatus>.GetInstance().LoadBattleBuffData();
		EL_Singleton<QuizManager>.GetInstance().Init();
		EL_Singleton<EnemyManager>.GetInstance().Init();

		// Fireworks and Ghost weather effects are hidden during the battle, and DestroyBattle
		// shows them again for the same weather.
		if (currentQuestData.d_Weather == QuestData.Weather.Fireworks || currentQuestData.d_Weather == QuestData.Weather.Ghost) {
			EL_Singleton<QuestManager>.GetInstance().SetActiveWeatherEffect(false);
		}

		EL_Singleton<BattleField>.GetInstance().SetupModel(currentQuestData);
		EL_Singleton<GameManager>.GetInstance().addBGColor = EL_Singleton<GameManager>.GetInstance().defaultAddBGColor; //新しいクエストに遷移する度に変数を初期化する.
		EL_Singleton<GameManager>.GetInstance().mulBGColor = EL_Singleton<GameManager>.GetInstance().defaultMulBGColor;
		EL_Singleton<QuizManager>.GetInstance().SetQuizDataList(currentQuizDataList, is_resume);
		if (is_resume) {
			EL_Singleton<QuizManager>.GetInstance().LoadGoodGenreQuizData();
			// The single color stack is read back from the SINGLE_COLOR_STACK save string and
			// parsed as JSON.
			var single_color_stack_json_str = Game.SaveData.GetString("SINGLE_COLOR_STACK", string.Empty);
			var single_color_stack_json = new JSONObject(single_color_stack_json_str);
			EL_Singleton<QuizManager>.GetInstance().LoadSingleColorStackFromJson(single_color_stack_json);
		}
		EL_Singleton<EnemyManager>.GetInstance().InitEnemyDataList(currentEnemyDataList);

		if (is_resume) {
			EL_Singleton<EnemyManager>.GetInstance().SetupTreasureFromResumeLoadData();
		}

		if (EL_Singleton<GameManager>.GetInstance().GetQuestMode() == QUEST_MODE.PVN) {
			EL_Singleton<QuestManager>.GetInstance().InstantiateDropItemMain();
		}
	}

	/// <summary>
	/// Debug overloads that only log their arguments.
	/// </summary>
	public void delegateFunc(ArrayList arrayList)
	{
		Debug.Log("delegateFunc: " + arrayList.Count.ToString());
	}
	public void delegateFunc(int status)
	{
		Debug.Log("delegateFunc: " + status.ToString());
	}
	public void delegateFunc(int status, ArrayList arrayList)
	{
		Debug.Log("delegateFunc: " + arrayList.Count.ToString());
	}
	public void delegateFunc(int sales, int totalMoney)
	{
		Debug.Log("delegateFunc: " + sales + ", " + totalMoney);
	}
	public void delegateFunc(int totalMoney, ComposedCardData composedCardData)
	{
		Debug.Log("delegateFunc: " + totalMoney + ", " + composedCardData.id + ", " + composedCardData.cardId);
	}

	/// <summary>
	/// Builds the world screen from areaDataList, which DelegateAreaDataList stored before the
	/// change, and releases the tournament opponent textures.
	/// </summary>
	public void InvokeWorld()
	{
		RenderSettings.ambientLight = Color.white;
		currentScene = SceneState.WORLD;
		EL_Singleton<PlayersStatus>.GetInstance().SetWorldId(1);//一旦ワールド1に固定
		world = (GameObject)Instantiate(Resources.Load("Prefabs/World/World"));
		world.transform.parent = GuiManager.transform;
		world.transform.localPosition = Vector3.zero;
		world.transform.localScale = Vector3.one;
		world.transform.localRotation = Quaternion.identity;
		EL_Singleton<WorldManager>.GetInstance().Init();
		EL_Singleton<WorldManager>.GetInstance().SetAreaData(areaDataList);

		ReleasePvnMatchUserTexture();
	}
	/// <summary>
	/// Entering an area resets quest mode to NORMAL and records the area id. The top and bottom
	/// menus are created only if missing.
	/// </summary>
	public void InvokeArea()
	{
		currentScene = SceneState.AREA;
		SetQuestMode( QUEST_MODE.NORMAL );
		EL_Singleton<PlayersStatus>.GetInstance().SetAreaId(currentAreaData.id);
		area = (GameObject)Instantiate(Resources.Load("Prefabs/Area/Area"));
		area.transform.parent = GuiManager.transform;
		area.transform.localPosition = Vector3.zero;
		area.transform.localScale = Vector3.one;
		area.transform.localRotation = Quaternion.identity;
		EL_Singleton<AreaManager>.GetInstance().Init();
		InvokeTopMenu();
		InvokeBottomMenu(BottomMenuManager.ID.QUEST);
		// Counts the leading non-empty messages of entry 0 and wraps catMessageIndex to 0 once it
		// reaches that count. With messages a, b and then an empty one, successive visits show a,
		// b, a, b. With no non-empty message the index stays 0 and an empty message is shown.
		var msgCount = 0;
		foreach (string msg in catMessageData[0].msg)
		{
			if (msg == null || msg.Length <= 0)
			{
				break;
			}
			msgCount++;
		}
		if (catMessageIndex >= msgCount)
		{
			catMessageIndex = 0;
		}
		EL_Singleton<AreaManager>.GetInstance().SetStageData(currentAreaData, stageDataList, catMessageData[0].msg[catMessageIndex]);
		catMessageIndex++;
	}
	/// <summary>
	/// Starting a quest discards the fetched helper list and its textures, resets the helper user
	/// id and removes both menus. QuestManager.Init receives the resume flag.
	/// </summary>
	public void InvokeQuest( bool is_resume )
	{
		currentScene = SceneState.QUEST;
		quest = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/Quest"));
		quest.transform.parent = GuiManager.transform;
		quest.transform.localPosition = Vector3.zero;
		
		EL_Singleton<GameManager>.GetInstance().DeleteHelpers();
		EL_Singleton<QuestManager>.GetInstance().Init( is_resume );
		EL_Singleton<QuestManager>.GetInstance().SetQuestData();

		currentHelperUserId = 0;
		DestroyTopMenu();
		DestroyBottomMenu();
	}
	public void InvokeCardMain()
	{
		Debug.Log( "InvokeCardMain" );
		
		cardMain = (GameObject)Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardManager"));
		cardMain.transform.parent = GuiManager.transform;
		cardMain.transform.localPosition = new Vector3(0f, 0f, 0f);
		InvokeBottomMenu(BottomMenuManager.ID.CARD);
	}
	public void InvokeShopMain()
	{
		Debug.Log( "InvokeShopMain" );
		
		shopMain = (GameObject)Instantiate(Resources.Load("Prefabs/Shop/ShopMain"));
		shopMain.transform.parent = GuiManager.transform;
		shopMain.transform.localPosition = new Vector3(0f, 0f, 0f);
		EL_Singleton<ShopMain>.GetInstance().Init();
		InvokeBottomMenu(BottomMenuManager.ID.SHOP);
		InvokeTopMenu();
	}
	public void InvokeGachaMain()
	{
		Debug.Log("InvokeGachaMain");

		gachaMain = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaMain"));
		gachaMain.transform.parent = GuiManager.transform;
		gachaMain.transform.localPosition = new Vector3(0f, 0f, 0f);
		EL_Singleton<GachaManager>.GetInstance().Init();
	}
	public void InvokeFriendMain()
	{
		Debug.Log("InvokeFriendMain");
		
		friendMain = (GameObject)Instantiate(Resources.Load("Prefabs/Friend/FriendMain"));
		friendMain.transform.parent = GuiManager.transform;
		friendMain.transform.localPosition = new Vector3(0f, 0f, 0f);
		EL_Singleton<FriendManager>.GetInstance().Init();
		InvokeBottomMenu(BottomMenuManager.ID.FRIEND);
		InvokeTopMenu();
	}
	/// <summary>
	/// DEFENDER mode uses its own result prefab. The result screen reads questReward and
	/// questLevelUp, which the result request callbacks stored before the change.
	/// </summary>
	public void InvokeResult()
	{
		if (IsDefender()) {
			resultMain = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ResultMainDefender"));
		} else {
			resultMain = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ResultMain"));
		}
		resultMain.transform.parent = GuiManager.transform;
		resultMain.transform.localPosition = new Vector3(0f, 0f, 0f);
		EL_Singleton<ResultManager>.GetInstance().Init();
		EL_Singleton<ResultManager>.GetInstance().SetResultInfo(currentQuestData.title, currentQuestData.stageTitle);
		EL_Singleton<ResultManager>.GetInstance().SetRewardData(questReward, questLevelUp);
	}
	public void InvokeGuildMain()
	{
		Debug.Log( "InvokeGuildMain" );
		
		guildMain = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildMain"));
		guildMain.transform.parent = GuiManager.transform;
		guildMain.transform.localPosition = new Vector3(0f, 0f, 0f);
		InvokeBottomMenu(BottomMenuManager.ID.TOURNAMENT);
		InvokeTopMenu();
		// PVN mode is set back to NORMAL on entering the guild screen, except while a restart is
		// resuming.
		if (!IsResumeGame() && GetQuestMode() == QUEST_MODE.PVN ) {
			SetQuestMode( QUEST_MODE.NORMAL );
		}
		EL_Singleton<GuildManager>.GetInstance().Init();
	}
	public void InvokePresentMain()
	{
		Debug.Log( "InvokePresentMain" );
		
		presentMain = (GameObject)Instantiate(Resources.Load("Prefabs/Present/PresentMain"));
		presentMain.transform.parent = GuiManager.transform;
		presentMain.transform.localPosition = new Vector3(0f, 0f, 0f);
		EL_Singleton<PresentManager>.GetInstance().Init();
		InvokeBottomMenu(BottomMenuManager.ID.NONE);
		InvokeTopMenu();
	}
	/**
	 * シリアルコードメニュー画面を呼び出す関数
	 */
	public void InvokeSerialCode()
	{
		Debug.Log( "InvokeSerialCode" );
		
		serialCode = (GameObject)Instantiate(Resources.Load("Prefabs/SerialCode/SerialCodeMenu"));
		serialCode.transform.parent = GuiManager.transform;
		serialCode.transform.localPosition = new Vector3(0f, 0f, 0f);
		InvokeBottomMenu(BottomMenuManager.ID.NONE);
		InvokeTopMenu();
	}
	/// <summary>
	/// Returning to the title also clears deck and enemy buffs, and the saved enemy buff data, when
	/// those managers exist.
	/// </summary>
	public void InvokeTitleMain()
	{
		titleMain = (GameObject)Instantiate(Resources.Load("Prefabs/Title/TitleMain"));
		titleMain.transform.parent = GuiManager.transform;
		titleMain.transform.localPosition = new Vector3(0f, 0f, 0f);
		EL_Singleton<TitleManager>.GetInstance().Init();
		if( EL_Singleton<DeckManager>.GetInstance() != null ){
			EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();
		}
		if( EL_Singleton<EnemyManager>.GetInstance() != null ){
			EL_Singleton<EnemyManager>.GetInstance().DestroyBuffAll();
			EL_Singleton<PlayersStatus>.GetInstance().ClearEnemyBuffData();
		}
	}
	public void InvokePrologue()
	{
		prologue = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/PrologueMain"));
		prologue.transform.parent = GuiManager.transform;
		prologue.transform.localPosition = Vector3.zero;
	}
	/// <summary>
	/// Removes the menus, then after one second changes to the title through the normal ChangeScene
	/// path.
	/// </summary>
	public void InvokeSoftWareReset()
	{
		DestroyTopMenu();
		DestroyBottomMenu();
		StartCoroutine( this.InvokeSoftWareResetImpl() ) ;
	}
	
	private IEnumerator InvokeSoftWareResetImpl()
	{
		yield return new WaitForSeconds(1f);
		
		this.ChangeScene(
			GameManager.SceneState.TITLE_MAIN
		);
	}
	
	/// <summary>
	/// Removes the menus and any leftover ShopDialog(Clone) under GuiManager, then shows an
	/// auto-destroying OK dialog with the FATAL_ERROR text. Closing the dialog changes to the
	/// title.
	/// </summary>
	public void InvokeFatal()
	{
		DestroyTopMenu();
		DestroyBottomMenu();
		
		Transform shopTransform = EL_Singleton<GameManager>.GetInstance().GuiManager.transform.Find("ShopDialog(Clone)");
		if (null != shopTransform)
		{
			var shopObject = shopTransform.gameObject;
			if (null != shopObject)
			{
				Destroy(shopObject);
			}
		}
		
		var dialog = Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FATAL_ERROR"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
			ChangeScene(GameManager.SceneState.TITLE_MAIN);
		});
	}

	/// <summary>
	/// Creates the top menu only once; later calls do nothing while it exists.
	/// </summary>
	public void InvokeTopMenu(bool isFrameEnable = false)
	{
		if (topMenu == null)
		{
			topMenu = (GameObject)Instantiate(Resources.Load("Prefabs/TopMenu/TopMenu"));
			topMenu.transform.parent = GuiManager.transform;
			topMenu.transform.localPosition = Vector3.zero;
			topMenu.transform.localScale = Vector3.one;
			topMenu.transform.localRotation = Quaternion.identity;
			EL_Singleton<TopMenuManager>.GetInstance().Init();
		}
	}

	/// <summary>
	/// The bottom menu prefab is chosen from PlayersStatus.newUI (1 or more selects BottomMenu)
	/// only when the menu is created. BottomMenuManager.Init runs on every call, so a new id is
	/// applied even when the menu already exists.
	/// </summary>
	public void InvokeBottomMenu(BottomMenuManager.ID id, bool isFrameEnable = false)
	{
		if (bottomMenu == null)
		{
			if(EL_Singleton<PlayersStatus>.GetInstance().newUI >= 1){
				bottomMenu = (GameObject)Instantiate(Resources.Load("Prefabs/BottomMenu/BottomMenu"));
			} else {
				bottomMenu = (GameObject)Instantiate(Resources.Load("Prefabs/BottomMenu/BottomMenuOldStyle"));
			}
			bottomMenu.transform.parent = GuiManager.transform;
			bottomMenu.transform.localPosition = Vector3.zero;
			bottomMenu.transform.localScale = Vector3.one;
			bottomMenu.transform.localRotation = Quaternion.identity;
		}
		EL_Singleton<BottomMenuManager>.GetInstance().Init(id);
	}

	public void DestroyTitleMain()
	{
		Destroy(titleMain);
		titleMain = null;
	}

	/// <summary>
	/// currentQuestData must still be set here, because its weather decides whether the weather
	/// effect is shown again.
	/// </summary>
	public void DestroyBattle()
	{
		Destroy(battleField);
		battleField = null;
		Destroy(_battleUI);
		_battleUI = null;

		if (currentQuestData.d_Weather == QuestData.Weather.Fireworks || currentQuestData.d_Weather == QuestData.Weather.Ghost) {
			EL_Singleton<QuestManager>.GetInstance().SetActiveWeatherEffect(true);
		}
	}
	
	public void  DestroyWorld()
	{
		Destroy(world);
		world = null;
	}

	public void DestroyTopMenu()
	{
		Destroy(topMenu);
		topMenu = null;
	}

	public void DestroyBottomMenu()
	{
		Destroy(bottomMenu);
		bottomMenu = null;
	}

	public void DestroyArea()
	{
		Destroy(area);
		area = null;

		if (nextScene != SceneState.AREA)
		{
			Utils.DestroyTexture(ref currentStageNpcTexture);
		}
	}

	/// <summary>
	/// Only clears the quest data's references to its texture lists; currentQuestData must be set.
	/// </summary>
	public void DestroyQuest()
	{
		Destroy(quest);
		quest = null;
		currentQuestData.bTexture2dList = null;
		currentQuestData.dTexture2dList = null;
	}

	public void DestroyCardMain()
	{
		Destroy(cardMain);
		cardMain = null;
	}

	public void DestroyShopMain()
	{
		Destroy(shopMain);
		shopMain = null;
	}

	/// <summary>
	/// Gacha textures survive a gacha-to-gacha change. Any other destination releases the card,
	/// banner and discount icon textures.
	/// </summary>
	public void DestroyGachaMain()
	{
		Destroy(gachaMain);
		gachaMain = null;

		if (nextScene != SceneState.GACHA_MAIN)
		{
			Utils.DestroyTexture(ref gachaCardDataTexture);
			Utils.DestroyTexture(ref gachaBannerDataTexture);
			Utils.DestroyTexture(ref gachaDiscountIconTexture);
		}
	}

	public void DestroyFriendMain()
	{
		Destroy(friendMain);
		friendMain = null;
	}

	/// <summary>
	/// Clearing questReward matters, because DelegateResultComplete treats a null questReward as a
	/// missing result.
	/// </summary>
	public void DestroyResult()
	{
		Destroy(resultMain);
		resultCardTextures = null;
		questReward = null;
		resultMain = null;
	}

	public void DestroyGuildMain()
	{
		Destroy(guildMain);
		guildMain = null;
	}
	
	/// <summary>
	/// Present textures survive a present-to-present change and are released otherwise.
	/// </summary>
	public void DestroyPresentMain()
	{
		Destroy(presentMain);
		presentMain = null;

		if (nextScene != SceneState.PRESENT_MAIN)
		{
			Utils.DestroyTexture(ref presentTexture);
		}
	}
	
	public void DestroySerialCode()
	{
		Destroy(serialCode);
		serialCode = null;
	}

	/// <summary>
	/// The tutorial card textures survive only when the prologue is entered again.
	/// </summary>
	public void DestroyPrologue()
	{
		Destroy(prologue);
		prologue = null;

		if (nextScene != SceneState.PROLOGUE)
		{
			Utils.DestroyTexture(ref tutorialChoosingCardTexture);
		}
	}

	/// <summary>
	/// state is set to NETWORKREQUEST before SetNetworkRequest runs, because for screens that need
	/// no data SetNetworkRequest sets CHANGE_SCENE synchronously, and that value must not be
	/// overwritten. The master fade-out starts only if the fader is not already faded.
	/// </summary>
	public void ChangeScene(SceneState next)
	{
		if (IS_CHANGE_DECK) {
			Debug.Log("ChangeScene IS_CHANGE_DECK");
			IS_CHANGE_DECK = false;
		}
		nextScene = next;
		state = State.NETWORKREQUEST;
		SetNetworkRequest();
		if (!EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASTER)) {
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master();
		}
	}

	/// <summary>
	/// Restores a saved quest or battle without going through CHANGE_SCENE. The quest is rebuilt
	/// with is_resume true and the QuestManager counters are copied from PlayersStatus; the callers
	/// set state to IDLE afterwards.
	/// </summary>
	public void ResumeScene(SceneState _next)
	{
		SetResumeGame(false);
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();

		BattleCamera.targetTexture = null;
		UICamera.targetTexture = null;
		
		InvokeQuest(true);

		if (_next == SceneState.QUEST) {
			var progress = EL_Singleton<PlayersStatus>.GetInstance().GetQuestProgress();
			var state = EL_Singleton<PlayersStatus>.GetInstance().GetQuestState();
			var currentStep = EL_Singleton<PlayersStatus>.GetInstance().GetCurrentStep();
			// The saved quest state adjusts the position. State 4 moves progress forward by one,
			// while state 3 or 13 moves progress and currentStep back by one, with currentStep not
			// going below 0. For progress 5, step 2 and state 3, the quest resumes at progress 4,
			// step 1.
			if (state == 4) {
				progress += 1;
			} else if (state == 3 || state == 13) {
				progress -= 1;
				currentStep -= 1;
				if(currentStep < 0) {
					currentStep = 0;
				}
			}

			EL_Singleton<QuestManager>.GetInstance().currentStep = currentStep;
			EL_Singleton<QuestManager>.GetInstance().progress = progress;
			EL_Singleton<QuestManager>.GetInstance().comboNum = EL_Singleton<PlayersStatus>.GetInstance().GetQuestComboNum();
			EL_Singleton<QuestManager>.GetInstance().totalCorrectNum = EL_Singleton<PlayersStatus>.GetInstance().GetQuestTotalCorrectNum();
			EL_Singleton<QuestManager>.GetInstance().battleNum = EL_Singleton<PlayersStatus>.GetInstance().GetQuestBattleNum();
			if( EL_Singleton<DropManager>.GetInstance() != null ){
				EL_Singleton<DropManager>.GetInstance().GetDropInfoByPlayersStatus();
			}
			currentScene = _next;
			Debug.Log( (SoundManager.BGM)GetCurrentQuestData().bgmId );
			// BGM is restarted here only outside PVN and DEFENDER modes.
			if( !IsTournament() && !IsDefender() ){
				EL_Singleton<SoundManager>.GetInstance().Play((SoundManager.BGM)GetCurrentQuestData().bgmId);
			}
		} else if (_next == SceneState.BATTLE) {
			// A battle resume restores QuestManager state from PlayersStatus, hides the quest and
			// builds the battle with is_resume true.
			var saversIndex = Game.SaveData.GetInt("SAVERS_INDEX", -1);
			EL_Singleton<PlayersStatus>.GetInstance().saversIndex = saversIndex;
			EL_Singleton<QuestManager>.GetInstance().state = EL_Singleton<PlayersStatus>.GetInstance().GetQuestState();
			EL_Singleton<QuestManager>.GetInstance().currentStep = EL_Singleton<PlayersStatus>.GetInstance().GetCurrentStep();
			EL_Singleton<QuestManager>.GetInstance().progress = EL_Singleton<PlayersStatus>.GetInstance().GetQuestProgress();
			EL_Singleton<QuestManager>.GetInstance().comboNum = EL_Singleton<PlayersStatus>.GetInstance().GetQuestComboNum();
			EL_Singleton<QuestManager>.GetInstance().totalCorrectNum = EL_Singleton<PlayersStatus>.GetInstance().GetQuestTotalCorrectNum();
			EL_Singleton<QuestManager>.GetInstance().battleNum = EL_Singleton<PlayersStatus>.GetInstance().GetQuestBattleNum();
			ArrayList questStepList = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData().questStepList;
			// The step index depends on the mode. PVN and DEFENDER use currentStep directly, and
			// progress 99 selects the last step. Otherwise currentStep is treated as one ahead, so
			// currentStep 3 resumes questStepList[2].
			if (IsTournament() || IsDefender() ) {
				EL_Singleton<QuestManager>.GetInstance().currentQuestStep = (QuestStep)questStepList[EL_Singleton<QuestManager>.GetInstance().currentStep];
			} else if (EL_Singleton<QuestManager>.GetInstance().progress == 99) {
				EL_Singleton<QuestManager>.GetInstance().currentQuestStep = (QuestStep)questStepList[questStepList.Count-1];
			} else {
				EL_Singleton<QuestManager>.GetInstance().currentQuestStep = (QuestStep)questStepList[EL_Singleton<QuestManager>.GetInstance().currentStep - 1];
			}
			if( EL_Singleton<DropManager>.GetInstance() != null ){
				EL_Singleton<DropManager>.GetInstance().GetDropInfoByPlayersStatus();
			}
			EL_Singleton<QuestManager>.GetInstance().Suspend();
			EL_Singleton<QuestManager>.GetInstance().gameObject.SetActive(false);
			InvokeBattle(true);
			EL_Singleton<QuizManager>.GetInstance().isDoneAwakeSkillRecoverHp = EL_Singleton<PlayersStatus>.GetInstance().IsDoneAwakeSkillRecoverHp();
			EL_Singleton<QuizManager>.GetInstance().QuizNum = EL_Singleton<PlayersStatus>.GetInstance().GetQuizNum();
			// A QuizManager state saved in the middle of a question, attack, special skill or
			// defence is restarted as Quiz.
			var state_quiz_manager = (QuizManager.State)Game.SaveData.GetInt("QUIZMANAGER_STATE", 0);
			if (state_quiz_manager == QuizManager.State.GenreEntry || state_quiz_manager == QuizManager.State.GenreMove || state_quiz_manager == QuizManager.State.Pre || state_quiz_manager == QuizManager.State.Quiz || state_quiz_manager == QuizManager.State.Attack || state_quiz_manager == QuizManager.State.CameraIn || state_quiz_manager == QuizManager.State.SpecialSkill  || state_quiz_manager == QuizManager.State.SpecialSkillDialog || state_quiz_manager == QuizManager.State.Deffence) {
				EL_Singleton<QuizManager>.GetInstance().state = QuizManager.State.Quiz;
			}
				
			currentScene = _next;
			// When a PvnBattleManager exists, tournament music plays. Otherwise the quest's boss
			// BGM plays when QuestManager state is 5 or 13, and the battle BGM for any other
			// state.
			if (EL_Singleton<PvnBattleManager>.GetInstance() != null) {
				EL_Singleton<QuestManager>.GetInstance().PlayBGM_PVN();
			} else if (EL_Singleton<BattleDataManager>.GetInstance() != null) {
				switch (EL_Singleton<QuestManager>.GetInstance().state) {
				case 5:
				case 13:
					EL_Singleton<SoundManager>.GetInstance().Play(EL_Singleton<QuestManager>.GetInstance().m_bossBGM);
					break;
				default:
					EL_Singleton<SoundManager>.GetInstance().Play(EL_Singleton<QuestManager>.GetInstance().m_battleBGM);
					break;
				}
			}
			EL_Singleton<QuizManager>.GetInstance().SkipEncount();
			if (EL_Singleton<EnemyManager>.GetInstance() != null) {
				// If the app stopped in one of these answering or attack states, the combo is
				// reset and the enemy attack turn advances. After that, any pending enemy attack
				// and angry mode are restored.
				if (state_quiz_manager == QuizManager.State.Incorrect ||
					 state_quiz_manager == QuizManager.State.Quiz ||
					 state_quiz_manager == QuizManager.State.CameraIn ||
					 state_quiz_manager == QuizManager.State.GenreMove ||
					 state_quiz_manager == QuizManager.State.Pre ||
					 state_quiz_manager == QuizManager.State.Correct ||
					 state_quiz_manager == QuizManager.State.AnswerSkill ||
					 state_quiz_manager == QuizManager.State.Attack ||
					 state_quiz_manager == QuizManager.State.EnemyDamage) {
					EL_Singleton<QuestManager>.GetInstance().comboNum = 0;
					EL_Singleton<EnemyManager>.GetInstance().ProgressEnemyAttackTurn();
				}
				if (EL_Singleton<EnemyManager>.GetInstance().IsValidResumeEnemyAttack()) {
					EL_Singleton<EnemyManager>.GetInstance().SetupResumeEnemyAttack();
				}
				EL_Singleton<EnemyManager>.GetInstance().ResumeAngryMode();
			}
		}
	}

	/// <summary>
	/// Same request path as ChangeScene, but without touching the fader or IS_CHANGE_DECK.
	/// </summary>
	public void ChangeSceneNoFade(SceneState next)
	{
		nextScene = next;
		state = State.NETWORKREQUEST;
		SetNetworkRequest();
	}

	public void imageDelegate(int status)
	{
		Debug.Log("IMAGEDELEGATE HANDLING: " + status);
	}

	private int m_gachaDataLoadNo;
	private int m_gachaDataTextureNo;
	/// <summary>
	/// Starts whatever the screen in nextScene needs. Screens without data (title, shop, reset,
	/// fatal, and QUEST when returning from battle) switch to CHANGE_SCENE at once. The others
	/// start a request whose callback chain sets CHANGE_SCENE on success.
	/// </summary>
	private void SetNetworkRequest()
	{
		switch (nextScene) {
		case SceneState.TITLE_MAIN:
			state = State.CHANGE_SCENE;
			break;
		case SceneState.WORLD:
			NetworkRequestManager.GetInstance().requestAreaDataList(
				EL_Singleton<PlayersStatus>.GetInstance().currentWorldId,
				AbstractNetworkAction.userId,
				new NetworkRequestManager.AreaDataListDelegate(DelegateAreaDataList)
			);
			break;
		case SceneState.AREA:
			// nextAreaData becomes current here, before the stage request, so the callbacks and
			// the retry use the new area. Three callbacks are registered: stages, cat messages and
			// image progress.
			currentAreaData = nextAreaData;
			NetworkRequestManager.GetInstance().requestStageDataList(currentAreaData.worldId, currentAreaData.id, AbstractNetworkAction.userId, new NetworkRequestManager.StageDataListDelegate(DelegateStageDataList), new NetworkRequestManager.CatMessageDataListDelegate(DelegateCatMessageDataList), new NetworkRequestManager.ImageRequestDelegate(imageDelegate));
			break;
		case SceneState.QUEST:
			if (currentScene == SceneState.BATTLE) {
				state = State.CHANGE_SCENE;
			} else {
				// networkMode records the step in progress so DelegateCloseNetworkErrorDialog can
				// resend it after a failure: dungeon textures, then big and then small deck
				// images.
				networkMode = QUEST_CONNECT.TEX_DUNGEON;
				NetworkRequestManager.GetInstance().requestDungeonTextureList(currentQuestData, new NetworkRequestManager.ImageRequestDelegate(imageDelegateDungeon));
				break;
			}
			break;
		case SceneState.BATTLE:
			// Entering battle runs the device check first. On an error, the out-game flag is set
			// and the error dialog leads to FATAL, so the battle is not built.
			var error = Game.Device.Injustice.Check();
			if( error != Game.Error.Code.NONE ){
				//遷移防止
				SetGotoOutGame( true );
				
				EL_Singleton<DialogManager>.GetInstance().InvokeCommonErrorDialog( DialogManager.TYPE_OK, (int)error,
					(int ret) => {
						EL_Singleton<GameManager>.GetInstance().ChangeScene(SceneState.FATAL);
					}
				);
			}else{
				state = State.CHANGE_SCENE;
			}
			break;
		case SceneState.RESULT:
			// Tutorial ids below 16 record CARD_OPEN progress before the result check; later ids
			// go straight to the check.
			var tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
			if ((int)tutorialId < 16) {
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.CARD_OPEN, 0, DelegateResultComplete, true);
			} else {
				DelegateResultComplete();
			}
			break;
		case SceneState.CARD_MAIN:
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegateCardUserStatusDataComplete);
			break;
		case SceneState.SHOP_MAIN:
			state = State.CHANGE_SCENE;
			break;
		case SceneState.GACHA_MAIN:
			NetworkRequestManager.GetInstance().requestGachaListData(new NetworkRequestManager.GachaDataListDelegate(DelegateGachaDataList));
			break;
		case SceneState.FRIEND_MAIN:
			NetworkRequestManager.GetInstance().requestFollowerFollowingNum(new NetworkRequestManager.FollowerFollowingNumDelegate( DelegateFollowerFollowingNum ));
			break;
		case SceneState.GUILD_MAIN:
			NetworkRequestManager.GetInstance().requestGuildInfo(
				EL_Singleton<PlayersStatus>.GetInstance().currentAreaId,
				new NetworkRequestManager.GuildInfoDelegate(DelegateGuildInfo)
			);
			break;
		case SceneState.PRESENT_MAIN:
			//ページは１固定
			requestPresentList(1, () => {
				// Runs after DelegatePresentUserStatus succeeds and ends the request phase.
				state = State.CHANGE_SCENE;
			});
			break;
		case SceneState.REBOOT_QUEST:
			NetworkRequestManager.GetInstance().checkRegister( new NetworkRequestManager.CheckRegisteredDelegate( OnCheckRegisterRebootQuestComplete ) );
			break;
		case SceneState.REBOOT_BATTLE:
			NetworkRequestManager.GetInstance().checkRegister( new NetworkRequestManager.CheckRegisteredDelegate( OnCheckRegisterComplete_RebootBattle ) );
			break;
		case SceneState.REBOOT_PVN:
			NetworkRequestManager.GetInstance().checkRegister( new NetworkRequestManager.CheckRegisteredDelegate( OnCheckRegisterRebootPvNComplete ) );
			break;
		case SceneState.REBOOT_PVN_GUILD : 
			// Loads the decks and leader textures first, then the small images of
			// userDeckDataList, and finally changes to GUILD_MAIN whatever the image result.
			RequestMultiDeckData(() => {
				NetworkRequestManager.GetInstance().requestUserDeckImageSmall(this.GetUserDeckDataList(), new NetworkRequestManager.ImageRequestDelegate(OnUserDeckImageSmallComplete));
			});
			break;
		case SceneState.PROLOGUE:
			NetworkRequestManager.GetInstance().requestTutorialChoosingCardList(new NetworkRequestManager.TutorialChoosingCardDelegate(DelegateTutorialChoosingCardList));
			break;
		case SceneState.SERIAL_CODE:
			NetworkRequestManager.GetInstance().requestSendSerialList( new NetworkRequestManager.RequestSerialListDelegate( DelegateSerialList ) );
			break;
		case SceneState.SOFTWARE_RESET:
			state = State.CHANGE_SCENE;
			break;
		case SceneState.FATAL:
			state = State.CHANGE_SCENE;
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Tournament restart step: it stores the guild and PVN data and, when no opponent textures are
	/// held yet, fetches each opponent leader's small image. The next step routes by the saved
	/// scene.
	/// </summary>
	private void OnLoadCompleteGuildInfoRebootPvn(int result, NetworkRequestManager.GuildInfoData info){
		if (result < 0 ||
			info.guildMasterData == null || info.pvnData == null) {
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					ChangeScene(SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().requestGuildInfo(
						EL_Singleton<PlayersStatus>.GetInstance().currentAreaId,
						new NetworkRequestManager.GuildInfoDelegate(DelegateGuildInfo)
					);
				}
			});
		} else {
			guildMasterData = info.guildMasterData;
			pvnData = info.pvnData;
			pvnEvData = info.pvnEvData;
			pvnEvPresent = info.pvnEvPresent;
			m_pvnEvPresentPersonal = info.pvnEvPersonal;
			m_pvnEvPresentTotal = info.pvnEvTotal;
			if(GetPvnMatchUserTexture() == null){
				ArrayList matchUserList = GetPvnMatchUserDataList();
				string[] paths = new string[(matchUserList.Count)];
				for(int i = 0; i < matchUserList.Count; i++)
				{
					PvnMatchUserData matchData = (PvnMatchUserData)matchUserList[i];
					paths[i] = Cards.GetImagePath(matchData.leaderCard.smallImg);
				}
				NetworkRequestManager.GetInstance().requestImagesByPath( paths, new NetworkRequestManager.RecievedAllTextures(OnRebootPvnMatchUserImageComplete) );
			}
		}
	}
	/// <summary>
	/// Stores whatever arrived, even on failure, then reads the saved scene again. QUEST, BATTLE
	/// and GUILD_MAIN go to their restart scenes, and anything else goes to the title.
	/// </summary>
	private void OnRebootPvnMatchUserImageComplete(int result, Texture2D[] textureArray) {
		if (result < 0 ||
			textureArray == null || textureArray.Length <= 0 ) {
			Debug.LogError("OnPvnMatchUserImageComplete:" + result);
		}
		SetPvnMatchUserTexture(textureArray);
		
		var stateSaveData = EL_Singleton<PlayersStatus>.GetInstance().CheckSaveData();
		if (stateSaveData == SceneState.QUEST) {
			ChangeScene(SceneState.REBOOT_QUEST);
		} else if (stateSaveData == SceneState.BATTLE) {
			ChangeScene(SceneState.REBOOT_BATTLE);
		} else if ( stateSaveData == SceneState.GUILD_MAIN ) {
			ChangeScene(SceneState.REBOOT_PVN_GUILD);
		} else {
			ChangeScene(SceneState.TITLE_MAIN);
		}
	}
	/// <summary>
	/// Errors are only logged; the guild screen opens either way.
	/// </summary>
	private void OnUserDeckImageSmallComplete(int result) {
		if (result < 0) {
			Debug.LogError("OnUserDeckImageSmallComplete:" + result);
		}
		ChangeScene(SceneState.GUILD_MAIN);
	}
	
	public delegate void OnResultConnectionCompleteDelegate(int result);
	private OnResultConnectionCompleteDelegate onResultConnectionCompleteDelegate;
	
	/// <summary>
	/// Stores the caller's delegate and sends the result that matches the quest mode. PVN sends a
	/// win log or a lose result depending on QuestManager's result, EVENT sends an event dungeon
	/// log, and other modes send the battle log. networkMode RESULT lets the error dialog resend
	/// the same request.
	/// </summary>
	public void RequestResult(OnResultConnectionCompleteDelegate _delegate)
	{	
		onResultConnectionCompleteDelegate = _delegate;
		networkMode = QUEST_CONNECT.RESULT;
		var request = NetworkRequestManager.GetInstance();
		
		switch( EL_Singleton<GameManager>.GetInstance().GetQuestMode()  ) {
		case QUEST_MODE.PVN:
			if (EL_Singleton<QuestManager>.GetInstance().m_questResult == QuestManager.QuestResult.Win) {
				request.requestPvnLogSendResult(true, EL_Singleton<PlayersStatus>.GetInstance().quizLog, EL_Singleton<PlayersStatus>.GetInstance().pvnSendLogCollect, EL_Singleton<PlayersStatus>.GetInstance().pvnSendLogTime, EL_Singleton<QuestManager>.GetInstance().treasureArrayList, DelegatePvnQuestResult);
			} else {
				request.requestPvnLoseSendResult(false, EL_Singleton<QuestManager>.GetInstance().m_loseType , EL_Singleton<PlayersStatus>.GetInstance().quizLog, DelegatePvnLoseResult);
			}
			break;
		case QUEST_MODE.EVENT:
			request.requestEventDungeonLogSendResult(true, EL_Singleton<PlayersStatus>.GetInstance().quizLog, EL_Singleton<PlayersStatus>.GetInstance().pvnSendLogCollect, EL_Singleton<PlayersStatus>.GetInstance().pvnSendLogTime, currentHelperUserId, EL_Singleton<QuestManager>.GetInstance().treasureArrayList, DelegateQuestResult);
			break;
		default:
			request.requestBattleLogSendResult(true, EL_Singleton<PlayersStatus>.GetInstance().quizLog, EL_Singleton<PlayersStatus>.GetInstance().pvnSendLogCollect, EL_Singleton<PlayersStatus>.GetInstance().pvnSendLogTime, currentHelperUserId, EL_Singleton<QuestManager>.GetInstance().treasureArrayList, DelegateQuestResult);
			break;
		}
	}
	
	
	/// <summary>
	/// Failure means a negative result or an empty area list, and the retry asks for world 1. On
	/// success it stores the areas, world banners and PVN event present data. It then fetches
	/// banner images from area/banner/&lt;name&gt;.png, skipping empty names, or goes straight to
	/// the user status request when there are none.
	/// </summary>
	private void DelegateAreaDataList(int result, ArrayList list, ArrayList dungeonList, System.Collections.Generic.List<BannerData> _bannerList, PvnEventPresent _pvnEventPresent, List<PvnEventPresentPersonalData> _personalPresent, PvnEventPresentTotalData _totalPresent) {
		if (result < 0 ||
			list == null || list.Count <= 0) {
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					ChangeScene(SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().requestAreaDataList(
						1,
						AbstractNetworkAction.userId,
						new NetworkRequestManager.AreaDataListDelegate(DelegateAreaDataList)
					);
				}
			});
		} else {
			areaDataList = list;
			bannerDataList = _bannerList;
			pvnEvPresent = _pvnEventPresent;
			m_pvnEvPresentPersonal = _personalPresent;
			m_pvnEvPresentTotal = _totalPresent;
			System.Collections.Generic.List<string> urlList = new System.Collections.Generic.List<string>();
			if( bannerDataList != null && bannerDataList.Count > 0 ){
				foreach( var bannerData in bannerDataList ){
					if( string.IsNullOrEmpty(bannerData.bannerImage) ) continue;
					urlList.Add("area/banner/" + bannerData.bannerImage + ".png");
				}
			}
			if( urlList.Count > 0 ){
				NetworkRequestManager.GetInstance().requestImagesByPath( urlList.ToArray(), new NetworkRequestManager.RecievedAllTextures(OnWorldBannerImageComplete) );
			} else {
				EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegateWorldUserStatus);
			}
		}
	}
	
	/// <summary>
	/// Banner textures replace the old ones whatever the result, and the flow continues to the user
	/// status either way.
	/// </summary>
	private void OnWorldBannerImageComplete(int result, Texture2D[] texture){
		Utils.DestroyTexture(ref bannerTextureArray);
		bannerTextureArray = texture;
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegateWorldUserStatus);
	}
	
	private void DelegateWorldUserStatus(int result) {
		if (result < 0) {
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					ChangeScene(SceneState.FATAL);
				} else {
					EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegateWorldUserStatus);
				}
			});
		} else {
			// After the status arrives, any PVN event data, present, personal or total present
			// starts the guild banner load, which ends the change; otherwise the change proceeds
			// at once. m_pvnEvPresentPersonal must be non-null when the other three are null.
			if( pvnEvData != null || pvnEvPresent != null || m_pvnEvPresentPersonal.Count > 0 || m_pvnEvPresentTotal != null ) {
				requestLoadGuildBannerImage();
			} else {
				state = State.CHANGE_SCENE;
			}
		}
	}
	
	/// <summary>
	/// Copies the stages into stageDataList and finds the first stage with state 3; for states
	/// [1,3,3] that is index 1. A boss stage loads the area's reward card middle image, a normal
	/// stage loads its NPC image, and with no such stage only the area texture is loaded. Every
	/// path continues to DelegateAreaAreaTexture.
	/// </summary>
	private void DelegateStageDataList(int result, System.Collections.ArrayList list) {
		if (result < 0 ||
			list == null || list.Count <= 0) {
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					ChangeScene(SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().requestStageDataList(currentAreaData.worldId, currentAreaData.id, AbstractNetworkAction.userId, new NetworkRequestManager.StageDataListDelegate(DelegateStageDataList), new NetworkRequestManager.CatMessageDataListDelegate(DelegateCatMessageDataList), new NetworkRequestManager.ImageRequestDelegate(imageDelegate));
				}
			});
		} else {
			stageDataList = new StageData[list.Count];
			for (var i = 0; i < list.Count; i++) {
				stageDataList[i] = (StageData)list[i];
			}

			stageClearIndex = -1;
			for (var i = 0; i < stageDataList.Length; i++) {
				if (stageDataList[i].state != 3) {
					continue;
				}
				stageClearIndex = i;
				break;
			}
			if (stageClearIndex >= 0) {
				var stageData = stageDataList[stageClearIndex];
				if (stageData.boss) {
					var imageArray = new string[1];
					imageArray[0] = Cards.GetImagePath(currentAreaData.rewardCard.middleImg);
					NetworkRequestManager.GetInstance().requestImagesByPath(imageArray, new NetworkRequestManager.RecievedAllTextures(DelegateAreaClearImg));
				} else {
					var stageImagePathArray = new string[1];
					stageImagePathArray[0] = Utils.GetNpcPath(stageData.npcImg);
					NetworkRequestManager.GetInstance().requestImagesByPath(stageImagePathArray, new NetworkRequestManager.RecievedAllTextures(DelegateStageClearImg));
				}
			} else {
				NetworkRequestManager.GetInstance().requestAreaTexture(currentAreaData, new NetworkRequestManager.ImageRequestDelegate(DelegateAreaAreaTexture));
			}
		}
	}

	/// <summary>
	/// On failure, a one-element array holding null replaces the result, so the reward card's
	/// middleTexture becomes null instead of indexing an empty array.
	/// </summary>
	private void DelegateAreaClearImg(int result, Texture2D[] textureArray)
	{
		if (result < 0 ||
			textureArray == null || textureArray.Length <= 0) {
			Debug.LogError("DelegateStageClearImg:" + result);
			textureArray = new Texture2D[1];
		}
		Utils.DestroyTexture(ref currentAreaData.rewardCard.middleTexture);
		currentAreaData.rewardCard.middleTexture = textureArray[0];
		NetworkRequestManager.GetInstance().requestAreaTexture(currentAreaData, new NetworkRequestManager.ImageRequestDelegate(DelegateAreaAreaTexture));
	}

	/// <summary>
	/// The stage clear texture is replaced even when the request failed, and loading goes on.
	/// </summary>
	private void DelegateStageClearImg(int result, Texture2D[] textureArray)
	{
		if (result < 0 ||
			textureArray == null || textureArray.Length <= 0) {
			Debug.LogError("DelegateStageClearImg:" + result);
		}
		Utils.DestroyTexture(ref stageClearTexture);
		stageClearTexture = textureArray;
		NetworkRequestManager.GetInstance().requestAreaTexture(currentAreaData, new NetworkRequestManager.ImageRequestDelegate(DelegateAreaAreaTexture));
	}

	/// <summary>
	/// Area texture errors are only logged. The user status request follows, and its success ends
	/// the change.
	/// </summary>
	private void DelegateAreaAreaTexture(int result)
	{
		if (result < 0) {
			Debug.LogError("DelegateAreaAreaTexture:" + result);
		}
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegateAreaUserStatus);
	}

	private void DelegateAreaUserStatus(int result)
	{
		if (result < 0) {
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					ChangeScene(SceneState.FATAL);
				} else {
					EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegateAreaUserStatus);
				}
			});
		} else {
			state = State.CHANGE_SCENE;
		}
	}

	/// <summary>
	/// Leaves at least one entry. A null or empty list is replaced by one CatMessageData whose
	/// messages are all empty strings, and InvokeArea reads that as entry 0.
	/// </summary>
	private void DelegateCatMessageDataList(ArrayList list) {
		if (list == null || list.Count <= 0) {
			Debug.LogError("DelegateCatMessageDataList:");
			CatMessageData rewardData = new CatMessageData();
			for (var i = 0; i < rewardData.msg.Length; i++) {
				rewardData.msg[i] = string.Empty;
			}
			list = new ArrayList(1);
			list.Add(rewardData);
		}
		catMessageData = new CatMessageData[list.Count];
		for (var j = 0; j < list.Count; j++) {
			catMessageData[j] = (CatMessageData)list[j];
		}
	}

	/// <summary>
	/// The card screen needs fresh user status, and the retry resends that request.
	/// </summary>
	private void DelegateCardUserStatusDataComplete(int _result)
	{
		if( _result < 0 ) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, _result, (int _result_dialog) => {
				if (_result_dialog == 0) {
					ChangeScene(SceneState.FATAL);
				} else {
					EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegateCardUserStatusDataComplete);
				}
			});
        } else {
			state = State.CHANGE_SCENE;
		}
	}

	/// <summary>
	/// A null questReward opens an OK error dialog with code -1112. Closing it goes to GUILD_MAIN
	/// in PVN mode and to AREA otherwise, instead of the result screen.
	/// </summary>
	private void DelegateResultComplete()
	{
		if ( questReward == null ) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_OK, -1112,
				(int _result_dialog) => {
					switch( GetQuestMode() ){
					case GameManager.QUEST_MODE.PVN:
						ChangeScene( GameManager.SceneState.GUILD_MAIN );
						break;
					default:
						ChangeScene( GameManager.SceneState.AREA );
						break;
					}
				}
			);
		} else {
			state = State.CHANGE_SCENE;
		}
	}

	/// <summary>
	/// First step of the gacha load chain. It stores the list data and user status, then loads card
	/// middle images, event card images, button icons, the event ribbon, banners and finally one
	/// discount icon per gacha. Each step calls the next directly with (0, null) when it has
	/// nothing to fetch, and the last step sets CHANGE_SCENE. A failure here offers retry or FATAL;
	/// later image failures are logged, except discount icons, which retry through a dialog.
	/// </summary>
	private void DelegateGachaDataList(int result, bool free, System.Collections.ArrayList list, UserStatusData userStatusData, string gachaInfo, ArrayList cardDataArrayList, GachaEventData eventGachaData, System.Collections.ArrayList gachaBannerDataList)
	{
		if (result < 0 ||
			list == null || list.Count <= 0) {
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					ChangeScene(SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().requestGachaListData(new NetworkRequestManager.GachaDataListDelegate(DelegateGachaDataList));
				}
			});
		} else {
			gachaFree = free;
			gachaDataList = list;
			this.gachaInfo = gachaInfo;
			gachaCardDataArrayList = cardDataArrayList;
			m_eventGachaData = eventGachaData;
			this.gachaBannerDataList = gachaBannerDataList;
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData);
			if (cardDataArrayList.Count > 0) {
				string[] imagePathArray = new string[cardDataArrayList.Count];
				for (var i = 0; i < imagePathArray.Length; ++i) {
					CardData gachaCardData = (CardData)gachaCardDataArrayList[i];
					imagePathArray[i] = Cards.GetImagePath(gachaCardData.middleImg);
				}
				NetworkRequestManager.GetInstance().requestImagesByPath(imagePathArray, new NetworkRequestManager.RecievedAllTextures(DelegateGachaDataTexture));
			} else {
				DelegateGachaDataTexture(0, null);
			}
		}
	}

	private void DelegateGachaDataTexture(int result, Texture2D[] texArray)
	{
		if (result < 0 ||
			texArray == null || texArray.Length <= 0) {
			Debug.LogError("DelegateGachaDataTexture:" + result);
		}
		// Textures arrive in request order, so on success gachaCardDataTexture[i] belongs to
		// gachaCardDataArrayList[i].
		Utils.DestroyTexture(ref gachaCardDataTexture);
		gachaCardDataTexture = texArray;
		if (m_eventGachaData != null && m_eventGachaData.cardList.Count > 0) {
			string[] imagePathArray = new string[m_eventGachaData.cardList.Count];
			for (var i = 0; i < imagePathArray.Length; ++i) {
				CardData eventGachaCardData = (CardData)m_eventGachaData.cardList[i];
				imagePathArray[i] = Cards.GetImagePath(eventGachaCardData.middleImg);
			}
			NetworkRequestManager.GetInstance().requestImagesByPath(imagePathArray, new NetworkRequestManager.RecievedAllTextures(DelegateEventGachaCardTexture));
		} else {
			DelegateEventGachaCardTexture(0, null);
		}
	}

	private void DelegateEventGachaCardTexture(int result, Texture2D[] texArray)
	{
		if (result < 0 ||
			texArray == null || texArray.Length <= 0) {
			Debug.LogError("DelegateGachaDataTexture:" + result);
		}
		Utils.DestroyTexture(ref m_eventGachaCardTexture);
		m_eventGachaCardTexture = texArray;
		RequestGachaIcon();
	}

	private void RequestGachaIcon()
	{
		if (gachaDataList.Count <= 0) {
			DelegateGachaIconTexture(0, null);
			return;
		}
		var isRequestExist = false;
		List<string> imagePathList = new List<string>();
		// Only gachas with a non-empty imageName are requested, so icon positions skip gachas
		// without one. With names a, empty and b, the array holds two textures and the second
		// belongs to gacha 2.
		for (var i = 0; i < gachaDataList.Count; ++i) {
			GachaData gachaData = (GachaData)gachaDataList[i];
			if (!string.IsNullOrEmpty(gachaData.imageName)) {
				isRequestExist = true;
				var imagePath = "gacha/button/" + gachaData.imageName + ".png";
				imagePathList.Add(imagePath);
			}
		}
		if (!isRequestExist) {
			DelegateGachaIconTexture(0, null);
		} else {
			NetworkRequestManager.GetInstance().requestImagesByPath(imagePathList, new NetworkRequestManager.RecievedAllTextures(DelegateGachaIconTexture));
		}
	}

	private void DelegateGachaIconTexture(int result, Texture2D[] textureArray)
	{
		if (result < 0 ||
			textureArray == null || textureArray.Length <= 0) {
			Debug.LogError("DelegateGachaDataTexture:" + result);
		}
		Utils.DestroyTexture(ref gachaCardIconTexture);
		gachaCardIconTexture = textureArray;
		
		// The event gacha's own imageName gives the ribbon image under gacha/button/.
		if (m_eventGachaData != null) {
			string[] imagePathList = new string[1];
			imagePathList[0] = "gacha/button/" + m_eventGachaData.imageName + ".png";
			NetworkRequestManager.GetInstance().requestImagesByPath(imagePathList, new NetworkRequestManager.RecievedAllTextures(DelegateGachaRibbonTexture));
		} else {
			DelegateGachaRibbonTexture(0, null);
		}
	}

	private void DelegateGachaRibbonTexture(int result, Texture2D[] texArray)
	{
		Utils.DestroyTexture(ref m_eventGachaRibbonTex);
		// Only the first texture of the result is kept as the ribbon.
		if (texArray != null) {
			m_eventGachaRibbonTex = texArray[0];
		} else {
			m_eventGachaRibbonTex = null;
		}
		if (gachaBannerDataList.Count > 0) {
			string[] bannerImagePathArray = new string[gachaBannerDataList.Count];
			for (var i = 0; i < bannerImagePathArray.Length; ++i) {
				var gachaBannerData = (GachaBannerData)gachaBannerDataList[i];
				bannerImagePathArray[i] = "gacha/banner/" + gachaBannerData.img + ".png";
			}
			NetworkRequestManager.GetInstance().requestImagesByPath(bannerImagePathArray, new NetworkRequestManager.RecievedAllTextures(DelegateGachaBannerDataTexture));
		} else {
			DelegateGachaBannerDataTexture(0, null);
		}
	}
	private void DelegateGachaBannerDataTexture(int result, Texture2D[] textureArray)
	{
		if( result < 0 || (null == textureArray) || (0 >= textureArray.Length) )
		{
			Debug.Log("DelegateGachaBannerDataTexture:" + result);
		}
		Utils.DestroyTexture(ref gachaBannerDataTexture);
		gachaBannerDataTexture = textureArray;
		startRequestGachaDiscountIconTexture();
	}

	/// <summary>
	/// Allocates one null slot per gacha, then fills the slots one request at a time, starting at
	/// index 0.
	/// </summary>
	private void startRequestGachaDiscountIconTexture()
	{
		Utils.DestroyTexture(ref gachaDiscountIconTexture);
		if (gachaDataList.Count > 0)
		{
			gachaDiscountIconTexture = new Texture2D[gachaDataList.Count];
		}
		RequestGachaDiscountIconTexture(0);
	}
	/// <summary>
	/// Recursive per index. A gacha without a discountImageName is skipped, and one with a name
	/// waits for its single texture before moving on. With three gachas where only index 1 has a
	/// discount image, it skips 0, requests 1, skips 2 and at index 3 sets CHANGE_SCENE.
	/// </summary>
	private void RequestGachaDiscountIconTexture(int gachaDataIndex)
	{
		if (gachaDataList.Count <= gachaDataIndex)
		{
			state = State.CHANGE_SCENE;
			return;
		}
		GachaData gachaData = (GachaData)gachaDataList[gachaDataIndex];
		List<string> imagePathArray = new List<string>();
		if ((null != gachaData.discountImageName) && (0 < gachaData.discountImageName.Length))
		{
			var discountImagePath = "gacha/button/" + gachaData.discountImageName + ".png";
			imagePathArray.Add( discountImagePath );
		}
		if( 0 < imagePathArray.Count )
		{
			NetworkRequestManager.GetInstance().requestImagesByPath(imagePathArray, new NetworkRequestManager.RecievedAllTextures((int result, Texture2D[] textureArray) =>
			{
				// Anything other than exactly one texture shows an OK dialog that retries the same
				// index.
				if( (null == textureArray) || (1 != textureArray.Length) )
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, (int _result) => {
						RequestGachaDiscountIconTexture(gachaDataIndex);
					});
				}
				else
				{
					gachaDiscountIconTexture[gachaDataIndex] = textureArray[0];
					RequestGachaDiscountIconTexture(gachaDataIndex + 1);
				}
			}));
		}
		else
		{
			RequestGachaDiscountIconTexture(gachaDataIndex + 1);
		}
	}

	/// <summary>
	/// Stores the friend totals and finishes the change; a null totals object counts as failure.
	/// </summary>
	private void DelegateFollowerFollowingNum(int result, FriendTotalNumData _friendTotalNumData) {
		if (result < 0 ||
			_friendTotalNumData == null ) {
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					ChangeScene(SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().requestFollowerFollowingNum(new NetworkRequestManager.FollowerFollowingNumDelegate( DelegateFollowerFollowingNum ));
				}
			});
		} else {
			SetFriendTotalNumData( _friendTotalNumData );
			state = State.CHANGE_SCENE;
		}
	}

	/// <summary>
	/// Both guildMasterData and pvnData are required. On success the user status and all PVN event
	/// data are replaced, and the banner load runs only when some event data exists.
	/// </summary>
	private void DelegateGuildInfo(int result, NetworkRequestManager.GuildInfoData info) {
		if (result < 0 ||
			info.guildMasterData == null || info.pvnData == null) {
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					ChangeScene(SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().requestGuildInfo(
						EL_Singleton<PlayersStatus>.GetInstance().currentAreaId,
						new NetworkRequestManager.GuildInfoDelegate(DelegateGuildInfo)
					);
				}
			});
		} else {
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(info.userStatusData);
			guildMasterData = info.guildMasterData;
			pvnData = info.pvnData;
			pvnEvData = info.pvnEvData;
			pvnEvPresent = info.pvnEvPresent;
			m_pvnEvPresentPersonal = info.pvnEvPersonal;
			m_pvnEvPresentTotal = info.pvnEvTotal;
			
			if( pvnEvData != null || pvnEvPresent != null || m_pvnEvPresentPersonal.Count > 0 || m_pvnEvPresentTotal != null ) {
				requestLoadGuildBannerImage();
			} else {
				state = State.CHANGE_SCENE;
			}
		}
	}
	
	//PVNバナーイメージ取得
	public void requestLoadGuildBannerImage(){
		// Builds the paths in a fixed order under pvn/banner/: event banner, present banner, total
		// banner, then each personal banner. loadGuildBannerImageComplete consumes the textures in
		// the same order, so the two must change together.
		List<string> imagePathArray = new List<string>();
		if( pvnEvData != null ){
			imagePathArray.Add("pvn/banner/"+pvnEvData.imgName+".png");
		}
		if( pvnEvPresent != null ){
			imagePathArray.Add("pvn/banner/"+pvnEvPresent.bannerImg+".png");
		}
		if( m_pvnEvPresentTotal != null ){
			imagePathArray.Add("pvn/banner/"+m_pvnEvPresentTotal.bannerImg+".png");
		}
		if( m_pvnEvPresentPersonal != null ){
			foreach( PvnEventPresentPersonalData personal in m_pvnEvPresentPersonal ){
				imagePathArray.Add("pvn/banner/"+personal.bannerImg+".png");
			}
		}
		string pathList = string.Empty;
		foreach( var path in imagePathArray ){
			pathList = pathList + ", " + path;
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(imagePathArray.ToArray(), new NetworkRequestManager.RecievedAllTextures(loadGuildBannerImageComplete)) ;
	}
	
	//ロードイメージ
	public void loadGuildBannerImageComplete(int result, Texture2D[] texList){
		// On success, texture positions are assigned by counting. With event and total data plus
		// two personal entries, texList[0] is the event banner, [1] the total banner, and [2] and
		// [3] the personal ones. The personal list is rebuilt on each load.
		if (result < 0) {
			Debug.LogError("Load guild menu image error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(SceneState.FATAL);
				} else {
					requestLoadGuildBannerImage();
				}
			});
			return;
		}
		var index = 0;
		m_texPvnEvPersonalBanner.Clear();
		if( pvnEvData != null ){
			//pvnイベントバナー取得
			m_texPvnEvBanner = texList[index];
			index++;
		}
		if( pvnEvPresent != null ){
			m_texPvnEvPresentBanner = texList[index];
			index++;
		}
		if( m_pvnEvPresentTotal != null ){
			m_texPvnEvTotalBanner = texList[index];
			index++;
		}
		if( m_pvnEvPresentPersonal != null ){
			for( int loopVal = index; loopVal < texList.Length; loopVal++ ){
				m_texPvnEvPersonalBanner.Add(texList[loopVal]);
			}
		}
		state = State.CHANGE_SCENE;
	}
	
	//ロードイメージ
	public void loadGuildMenuImgComplete(int result, Texture2D[] textureArray ){
		// Two-step banner chain: the event banner first, then the present banner when present data
		// exists, before the change finishes. Each step retries its own single path from the
		// dialog.
		if (result < 0) {
			Debug.LogError("Load guild menu image error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(SceneState.FATAL);
				} else {
					string[] imagePathArray = new string[1];
					imagePathArray[0] = "pvn/banner/"+pvnEvData.imgName+".png";
					NetworkRequestManager.GetInstance().requestImagesByPath(imagePathArray, new NetworkRequestManager.RecievedAllTextures(loadGuildMenuImgComplete)) ;
				}
			});
			return;
		}
		//pvnイベントバナー取得
		m_texPvnEvBanner = textureArray[0];
		
		//PVNイベントプレミアプレゼントバナー取得
		if(pvnEvPresent != null){
			string[] pvnEventPresentBannerPathArray = new string[1];
			pvnEventPresentBannerPathArray[0] = "pvn/banner/"+pvnEvPresent.bannerImg+".png";
			NetworkRequestManager.GetInstance().requestImagesByPath(pvnEventPresentBannerPathArray, new NetworkRequestManager.RecievedAllTextures(loadPvnEventPresentImgComplete)) ;
		} else {
			state = State.CHANGE_SCENE;
		}
	}
	
	//ロードイメージ
	public void loadPvnEventPresentImgComplete(int result, Texture2D[] textureArray ){
		if (result < 0) {
			Debug.LogError("Load PvnEventPresent banner image error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(SceneState.FATAL);
				} else {
					string[] imagePathArray = new string[1];
					imagePathArray[0] = "pvn/banner/"+pvnEvPresent.bannerImg+".png";
					NetworkRequestManager.GetInstance().requestImagesByPath(imagePathArray, new NetworkRequestManager.RecievedAllTextures(loadPvnEventPresentImgComplete)) ;
				}
			});
			return;
		}
		//pvnイベントバナー取得
		m_texPvnEvPresentBanner = textureArray[0];
		state = State.CHANGE_SCENE;
	}
	
	//プレゼントリスト送信
	public void requestPresentList( int _page, OnRequestPresentListDelegate handle = null )
	{
		// Remembers the page for the retry and the handle to call after the status refresh. A null
		// handle is allowed and is skipped later.
		present_page = _page;
		onRequestPresentListDelegate = handle;
		
		NetworkRequestManager.GetInstance().requestPresentList( AbstractNetworkAction.userId, present_page, new NetworkRequestManager.PresentDataListDelegate( DelegatePresentList ) );
	}
	
	private void DelegatePresentList(int result, int total, int pageMax, ArrayList list)
	{
		if( result < 0 ) {
			
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					ChangeScene(SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().requestPresentList( AbstractNetworkAction.userId, present_page, new NetworkRequestManager.PresentDataListDelegate( DelegatePresentList ) );
				}
			});
        } else {
        	// A null list becomes an empty one, so the loops below need no null check.
        	this.presentList = ( null == list ) ?
        			( new ArrayList() ) :
        			list ;
			
			//ページング更新
			this.presentPageMax = pageMax;
			this.presentNum = total;
			
			//プレゼントテクスチャ取得
			this.presentTextureIndex = new ArrayList();
			// Old present textures are released and unused assets unloaded before the new list is
			// filled.
			Utils.DestroyTexture(ref presentTexture);
			Resources.UnloadUnusedAssets();
			presentTexture = new List<Texture2D>();
			
			//ポップアップ表示用カードリストと部分一致
			ArrayList _presentList = new ArrayList();
			// Collects paths and positions only for presents of type 4. Their positions go into
			// presentTextureIndex in the same order as the paths.
			for( var loopVal0 = 0; loopVal0 < this.presentList.Count; ++loopVal0 ) {
				
				//呼び出しに注意！
				PresentData _present = (PresentData)this.presentList[loopVal0];
				
				//カードタイプ以外は除去
				if(_present.type != 4) continue;
				
				//カードテクスチャを表示
				string _path = Cards.GetImagePath( _present.card.smallImg );
				_presentList.Add( _path );
				
				//テクスチャインデックス
				this.presentTextureIndex.Add( loopVal0 ) ;
			}
			
			//カードテクスチャパスリスト
			string[] _texturePath = new string[_presentList.Count];
			
			//テクスチャリストを手動で渡す
			for ( var loopVal1 = 0; loopVal1 < _texturePath.Length; ++loopVal1 ) {
				// Copies the ArrayList into the string array that requestImagesByPath takes.
				_texturePath[loopVal1] = (string)( _presentList[loopVal1] );
			}
			
			//カードテクスチャのみロード
			if( _texturePath.Length <= 0 ) {
				
				//プレゼントなし
				for ( var loopVal2 = 0; loopVal2 < this.presentList.Count; ++loopVal2 ) {
					
					//そのままダミーテクスチャを渡す
					Texture2D _dummyTexture = new Texture2D(1,1);
					
					//プレゼントテクスチャ
					this.presentTexture.Add( _dummyTexture );
				}
				
				//テクスチャ呼び出し成功
				EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegatePresentUserStatus);
				
			} else {
				//プレゼントあり
				NetworkRequestManager.GetInstance().requestImagesByPath(_texturePath, new NetworkRequestManager.RecievedAllTextures(DelegatePresentTexture));
			}
        }
	}
	
	/// <summary>
	/// Merges the fetched textures back by position. For present types [4,1,4], presentTextureIndex
	/// is [0,2], and textures [t0,t1] give presentTexture [t0, placeholder, t1]. A failed or short
	/// result fills the unmatched positions with 1×1 placeholders.
	/// </summary>
	private void DelegatePresentTexture(int result, Texture2D[] textureArray)
	{
		if( result < 0 ||
			(null==textureArray) || 0==textureArray.Length )
		{
			Debug.LogError("DelegatePresentTexture:" + result);
		}
			
		//プレゼントテクスチャの全体ループ
		int loopCounter = 0;			//通常配列
		for ( var loopVal0 = 0; loopVal0 < presentList.Count; ++loopVal0 ) {
			
			//部分一致インデックスを取得
			var _textureIndex = ( null != textureArray && loopCounter < textureArray.Length )?
				( (int)this.presentTextureIndex[loopCounter] ):( -1 );
			
			//全体ループとインデックスが一致したらTEXTUREを格納
			if ( loopVal0 == _textureIndex ) {
				
				//テクスチャ
				Texture2D _texture = textureArray[loopCounter];
				
				//テクスチャをプレゼントリスト格納
				presentTexture.Add(_texture);

				//カウンタを進める
				loopCounter++;
				
			} else {
				//そのままダミーテクスチャを渡す
				Texture2D _dummyTexture = new Texture2D(1,1);
				
				//プレゼントテクスチャ
				this.presentTexture.Add( _dummyTexture );
			}
		}
		
		//ここまで来たら解放
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegatePresentUserStatus);
	}
	
	/// <summary>
	/// The handle runs once and is cleared, so a later status refresh does not call it again.
	/// </summary>
	private void DelegatePresentUserStatus(int result) {
		if (result < 0) {
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					ChangeScene(SceneState.FATAL);
				} else {
					EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegatePresentUserStatus);
				}
			});
		} else {
			if (onRequestPresentListDelegate != null) {
				onRequestPresentListDelegate();
				onRequestPresentListDelegate = null;
			}
		}
	}
	
	/// <summary>
	/// Stores the choosable cards and fetches their middle images. An empty list finishes the
	/// change without a request.
	/// </summary>
	private void DelegateTutorialChoosingCardList(int result, System.Collections.ArrayList userCardDataList)
	{
		if( result < 0 ) {
			
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					ChangeScene(SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().requestTutorialChoosingCardList(new NetworkRequestManager.TutorialChoosingCardDelegate(DelegateTutorialChoosingCardList));
				}
			});
        } else {
			tutorialChoosingCardList = userCardDataList;
			
			if (tutorialChoosingCardList.Count > 0) {
				string[] imagePathArray = new string[tutorialChoosingCardList.Count];
				for (var i = 0; i < imagePathArray.Length; ++i) {
					UserCardData userCardData = (UserCardData)tutorialChoosingCardList[i];
					imagePathArray[i] = Cards.GetImagePath(userCardData.middleImg);
				}
				NetworkRequestManager.GetInstance().requestImagesByPath(imagePathArray, new NetworkRequestManager.RecievedAllTextures(DelegateTutorialChoosingCardTexture));
			} else {
				state = State.CHANGE_SCENE;
			}
        }
	}

	/// <summary>
	/// Texture errors are only logged, and the prologue opens with whatever arrived.
	/// </summary>
	private void DelegateTutorialChoosingCardTexture(int result, Texture2D[] textureArray)
	{
		if (result < 0 ||
			textureArray == null || textureArray.Length <= 0) {
			Debug.LogError("DelegateTutorialChoosingCardTexture:" + result);
		}
		Utils.DestroyTexture(ref tutorialChoosingCardTexture);
		tutorialChoosingCardTexture = textureArray;
		state = State.CHANGE_SCENE;
	}

	public void DelegateSerialList( int status, List<SerialData> serialList ) {
		if( status == GameManager.ERROR_SERIAL_LIST_NOTHING || 0 <= status ) {
			serialDataList = (null == serialList) ? (new List<SerialData>()) : serialList ;
			state = State.CHANGE_SCENE;
		} else {
			Debug.LogError("Fatal error:" + status);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, status,
				(int _result) => {
					if( _result == 0 ) {
						ChangeScene( GameManager.SceneState.FATAL );
					} else {
						NetworkRequestManager.GetInstance().requestSendSerialList( new NetworkRequestManager.RequestSerialListDelegate( DelegateSerialList ) );
					}
				}
			);
		}
		return ;
	}
		
	/// <summary>
	/// Resume data is disabled and the out-game flag set before anything else. When both rewards
	/// exist, the treasure reward is merged into the quest reward: exp, money and crystal are added
	/// and cards appended, so quest exp 100 plus treasure exp 20 gives 120. With only one of them,
	/// that one becomes questReward.
	/// </summary>
	private void DelegateQuestResult( int result, RewardData _qReward, RewardData _sReward, RewardData _aReward, RewardData _tReward, UserStatusData _user, ArrayList levelDataList )
	{
		if( result < 0 ) {
			OpenNetworkErrorDialog(DialogManager.TYPE_OK, result);
			return ;
		}

		EL_Singleton<PlayersStatus>.GetInstance().SetDisableResume();
		
		EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
		if (_qReward != null && _tReward != null) {
			_qReward.exp += _tReward.exp;
			_qReward.money += _tReward.money;
			_qReward.crystal += _tReward.crystal;
			_qReward.cardDataList.AddRange(_tReward.cardDataList);
			questReward = _qReward;
		} else if (_qReward != null && _tReward == null) {
			questReward = _qReward;
		} else if (_qReward == null && _tReward != null) {
			questReward = _tReward;
		}
		questLevelUp = levelDataList;
		
		EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(_user);
		
		// When the quest reward exists and holds cards, their images are fetched from card/small/
		// and the delegate runs after OnResultImagesByPathComplete; otherwise the delegate runs
		// right away.
		if( _qReward != null && questReward.cardDataList.Count > 0 ) {
			string[] paths = new string[questReward.cardDataList.Count];
			
			for(int i = 0; i < questReward.cardDataList.Count; i++ )
			{
				paths[i] = "card/small/" + ((CardData)questReward.cardDataList[i]).smallImg + ".png" ;
			}
			NetworkRequestManager.GetInstance().requestImagesByPath( paths, new NetworkRequestManager.RecievedAllTextures(OnResultImagesByPathComplete) ) ;
		} else {
			onResultConnectionCompleteDelegate(result);
		}
	}
	/// <summary>
	/// Stores the reward, level-ups, the player's and opponents' results and the event result. It
	/// fetches reward card images first, then the event logo when event result data exists, and
	/// calls the stored delegate last.
	/// </summary>
	private void DelegatePvnQuestResult(int result, RewardData _data, UserStatusData _usd, PvnUserResultData _purd, ArrayList _PvnMatchUserResultData, ArrayList _levelDataList, PvnEvResultData _pvnEvResultData){
		if (result < 0) {
			OpenNetworkErrorDialog(DialogManager.TYPE_OK, result);
			return;
		}
		EL_Singleton<PlayersStatus>.GetInstance().SetDisableResume();
		
		EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
		EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(_usd);
		
		questReward = _data;
		questLevelUp = _levelDataList;
		
		pvnUserResultData = _purd;
		pvnMatchUserResultDataList = _PvnMatchUserResultData;
		
		pvnEvResultData = _pvnEvResultData;
		
		int cardNum = questReward != null && (questReward.cardDataList != null) ? questReward.cardDataList.Count : 0;
		if(cardNum > 0){
			string[] cardPathArray = new string[cardNum];
			int stockNum = 0;
			for(int i = 0; i < _data.cardDataList.Count; i++){
				cardPathArray[stockNum] = "card/small/" + ((CardData)_data.cardDataList[i]).smallImg + ".png";
				stockNum++;
			}
			NetworkRequestManager.GetInstance().requestImagesByPath( cardPathArray, new NetworkRequestManager.RecievedAllTextures(OnResultImagesByPathComplete) ) ;
		} else if ( pvnEvResultData != null ) {
			requestLoadPvnEvLogoImage();
		} else {
			onResultConnectionCompleteDelegate(result);
		}
	}
	/// <summary>
	/// A loss gets an empty RewardData and an empty opponent result list, so the result screen
	/// receives non-null data. Only the event logo may still be fetched.
	/// </summary>
	private void DelegatePvnLoseResult(int result, UserStatusData _usd, PvnUserResultData _purd, ArrayList _levelDataList, PvnEvResultData _pvnEvResultData ){
		if (result < 0) {
			OpenNetworkErrorDialog(DialogManager.TYPE_OK, result);
			return;
		}
		EL_Singleton<PlayersStatus>.GetInstance().SetDisableResume();
		
		EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
		EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(_usd);
		
		questReward = new RewardData();
		questLevelUp = _levelDataList;
		
		pvnUserResultData = _purd;
		pvnMatchUserResultDataList = new ArrayList(0);
		
		pvnEvResultData = _pvnEvResultData;
		
		int cardNum = questReward != null && (questReward.cardDataList != null) ? questReward.cardDataList.Count : 0;
		if( pvnEvResultData != null ) {
			requestLoadPvnEvLogoImage();
		} else {
			onResultConnectionCompleteDelegate(result);
		}
	}

    // 自ギルドのPvNイベントロゴ画像取得
    private void requestLoadPvnEvLogoImage()
    {
		// The logo path is built from the event result's bannerName under /pvn/banner/.
		string[] logoPathArray = new string[1];
		logoPathArray[0] = "/pvn/banner/" + pvnEvResultData.bannerName + ".png";
		NetworkRequestManager.GetInstance().requestImagesByPath(logoPathArray, new NetworkRequestManager.RecievedAllTextures(OnPvnEvResultImageByPathComplete));
	}
	
	/// <summary>
	/// Replaced as a whole by GameManagerSetDeck. ChangeScene clears IS_CHANGE_DECK but leaves this
	/// array unchanged.
	/// </summary>
	public int[] gm_deck_set = new int[5];
	
	/**
	* デッキセット以外何もやらない！ 付随する処理は必ず後から呼ぶこと！
	*/
	public void GameManagerSetDeck( int[] in_deckset )
	{
		IS_CHANGE_DECK = true;
		this.gm_deck_set = in_deckset ;
	}
	
	/// <summary>
	/// Each window manager is checked for null first, so this can run before those singletons
	/// exist.
	/// </summary>
	public void CloseSystemWindow() {
		if ( EL_Singleton<DialogManager>.GetInstance() != null ) {
			EL_Singleton<DialogManager>.GetInstance().DestroyAll();
		}
		if ( EL_Singleton<ProfileManager>.GetInstance() != null ) {
			EL_Singleton<ProfileManager>.GetInstance().Close();
		}
		if ( EL_Singleton<TopMenu>.GetInstance() != null ) {
			EL_Singleton<TopMenu>.GetInstance().TopMenuList_Button_PushBack();
		}
		if ( EL_Singleton<ShopManager>.GetInstance() != null ) {
			EL_Singleton<ShopManager>.GetInstance().Close();
		}
	}
	
	//======================
	//	敵キャラ読み込み完了
	//======================
	private void DelegateSetBattleEnemyData(int result, int imageSizeType ) {
		// 敵画像がそろわなければ戦闘は再開できない。リトライは再開をやり直す
		if (result < 0) {
			// Only this failure branch does anything here. On success, the other callback given to
			// setBattleEnemyData resumes the battle.
			Debug.LogError("Fatal error:" + result);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					SetResumeGame(false);
					ChangeScene(SceneState.FATAL);
				} else {
					ChangeScene(SceneState.REBOOT_BATTLE);
				}
			});
		}
	}

	//PVNユーザーイメージ取得
	private void OnPvnImagesByPathComplete(int result, Texture2D[] textureArray )
	{
		if (result < 0) {
			OpenNetworkErrorDialog(DialogManager.TYPE_OK, result);
			return;
		}
		SetPvnMatchUserTexture(textureArray);
		onResultConnectionCompleteDelegate(result);
	}
	/// <summary>
	/// Card textures go to resultCardTextures. With PVN event result data, the logo load runs
	/// before the stored delegate is called.
	/// </summary>
	private void OnResultImagesByPathComplete(int result, Texture2D[] textureArray )
	{
		if (result < 0) {
			OpenNetworkErrorDialog(DialogManager.TYPE_OK, result);
			return;
		}
		SetResultCardTextures(textureArray);
		if( pvnEvResultData != null ) {
			requestLoadPvnEvLogoImage();
		} else {
			onResultConnectionCompleteDelegate(result);
		}
	}

	/// <summary>
	/// A logo failure retries through an OK dialog. Success keeps the first texture as the logo
	/// banner and ends with the stored result delegate.
	/// </summary>
	private void OnPvnEvResultImageByPathComplete(int result, Texture2D[] textureArray )
	{
		if (result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, (int _result) => {
				requestLoadPvnEvLogoImage();
			});
			return;
		}
		m_texPvnEvLogoBanner = textureArray[0];
		onResultConnectionCompleteDelegate(result);
	}

	private void OpenNetworkErrorDialog(int _type, int result) {
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(_type, result, DelegateCloseNetworkErrorDialog);
	}
	/// <summary>
	/// Closing with 1 resends the request recorded in networkMode, and closing with 0 goes to
	/// FATAL; other values do nothing.
	/// </summary>
	private void DelegateCloseNetworkErrorDialog(int _result) {
		var request = NetworkRequestManager.GetInstance();
		if (_result == 1) {
			switch (networkMode) {
			case QUEST_CONNECT.TEX_DUNGEON:
				request.requestDungeonTextureList(currentQuestData, new NetworkRequestManager.ImageRequestDelegate(imageDelegateDungeon));
				break;
			case QUEST_CONNECT.TEX_SMALL:
				request.requestUserDeckImageSmall(tmpRequestDeckImgList, new NetworkRequestManager.ImageRequestDelegate(imageSmallDelegate));
				break;
			case QUEST_CONNECT.TEX_BIG:
				request.requestUserDeckImageBig(tmpRequestDeckImgList, new NetworkRequestManager.ImageRequestDelegate(imageBigDelegate));
				break;
			case QUEST_CONNECT.RESULT:
				switch( EL_Singleton<GameManager>.GetInstance().GetQuestMode()  ){
				case QUEST_MODE.PVN:
					if (EL_Singleton<QuestManager>.GetInstance().m_questResult == QuestManager.QuestResult.Win) {
						request.requestPvnLogSendResult(true, EL_Singleton<PlayersStatus>.GetInstance().quizLog, EL_Singleton<PlayersStatus>.GetInstance().pvnSendLogCollect, EL_Singleton<PlayersStatus>.GetInstance().pvnSendLogTime, EL_Singleton<QuestManager>.GetInstance().treasureArrayList, DelegatePvnQuestResult);
					} else {
						request.requestPvnLoseSendResult(false, EL_Singleton<QuestManager>.GetInstance().m_loseType,  EL_Singleton<PlayersStatus>.GetInstance().quizLog, DelegatePvnLoseResult);
					}
					break;
				case QUEST_MODE.EVENT:
					request.requestEventDungeonLogSendResult(true, EL_Singleton<PlayersStatus>.GetInstance().quizLog, EL_Singleton<PlayersStatus>.GetInstance().pvnSendLogCollect, EL_Singleton<PlayersStatus>.GetInstance().pvnSendLogTime, 0, EL_Singleton<QuestManager>.GetInstance().treasureArrayList, DelegateQuestResult);
					break;
				default:
					request.requestBattleLogSendResult(true, EL_Singleton<PlayersStatus>.GetInstance().quizLog, EL_Singleton<PlayersStatus>.GetInstance().pvnSendLogCollect, EL_Singleton<PlayersStatus>.GetInstance().pvnSendLogTime, 0, EL_Singleton<QuestManager>.GetInstance().treasureArrayList, DelegateQuestResult);
					break;
				}
				break;
			default:
				break;
			}
		} else if (_result == 0) {
			ChangeScene(SceneState.FATAL);
		}
	}

	/// <summary>
	/// First step after the dungeon textures. A failure opens the resend dialog while networkMode
	/// is still TEX_DUNGEON.
	/// </summary>
	public void imageDelegateDungeon(int result)
	{
		Debug.Log("imageDelegateDungeon: " + result);
		if (result < 0) {
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(DialogManager.TYPE_OK, result);
			return;
		}
		RequestDeckImg();
	}
	private ArrayList tmpRequestDeckImgList;
	/// <summary>
	/// DelegateCloseNetworkErrorDialog reads this to choose which request to resend.
	/// </summary>
	enum QUEST_CONNECT {
		NONE = -1,
		TEX_DUNGEON,
		USER_DECK,
		TEX_BIG,
		TEX_SMALL,
		RESULT
	}
	private QUEST_CONNECT networkMode;
	/// <summary>
	/// Keeps the request list in tmpRequestDeckImgList so the same list can be resent. It holds the
	/// player's own deck plus the helper when one is set, and is set to null after the small images
	/// succeed.
	/// </summary>
	private void RequestDeckImg() {
		tmpRequestDeckImgList = new ArrayList();
		for (var i = 0; i < userDeckDataList.Count; ++i) { //自分のデッキはリストに追加
			tmpRequestDeckImgList.Add(userDeckDataList[i]);
		}
		if (currentHelper != null) {
			tmpRequestDeckImgList.Add(currentHelper); //ソデッキはリストに追加
		}
		networkMode = QUEST_CONNECT.TEX_BIG;
		NetworkRequestManager.GetInstance().requestUserDeckImageBig(tmpRequestDeckImgList, new NetworkRequestManager.ImageRequestDelegate(imageBigDelegate));
	}
	private void imageBigDelegate(int result) {
		Debug.Log("imageBigDelegate: " + result);
		if (result < 0) {
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(DialogManager.TYPE_OK, result);
			return;
		}
		networkMode = QUEST_CONNECT.TEX_SMALL;
		NetworkRequestManager.GetInstance().requestUserDeckImageSmall(tmpRequestDeckImgList, new NetworkRequestManager.ImageRequestDelegate(imageSmallDelegate));
	}
	private void imageSmallDelegate(int result) {
		Debug.Log("imageSmallDelegate: " + result);
		if (result < 0) {
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(DialogManager.TYPE_OK, result);
			return;
		}
		tmpRequestDeckImgList = null;
		state = State.CHANGE_SCENE;
	}
	
	//----------restart-------------------------------------------
	
	private void OnCheckRegisterRebootQuestComplete(int _status, int _userId, AdvancedUserData _advancedUserData)
	{
		// Restart chain for a saved quest. It stores the advanced user info and refreshes status,
		// loads the decks and leader textures, then the dungeon textures and the big and small
		// deck images, and after the small images resumes the quest.
		if (_status < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, _status, (int _result) => {
				if (_result == 0) {
					SetResumeGame(false);
					ChangeScene(SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().checkRegister(new NetworkRequestManager.CheckRegisteredDelegate(OnCheckRegisterRebootQuestComplete));
				}
			});
		} else {
			EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(_advancedUserData);
			//ユーザーステータスを更新
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(null);
			
			RequestMultiDeckData(() => {
				NetworkRequestManager.GetInstance().requestDungeonTextureList(currentQuestData, new NetworkRequestManager.ImageRequestDelegate((int _result_d) => {
						var requestList = new ArrayList();
						for (var i = 0; i < userDeckDataList.Count; ++i) { //自分のデッキはリストに追加
							requestList.Add(userDeckDataList[i]);
						}
						if (currentHelper != null) {
							requestList.Add(currentHelper); //ソデッキはリストに追加
						}
						NetworkRequestManager.GetInstance().requestUserDeckImageBig(requestList, new NetworkRequestManager.ImageRequestDelegate((int _result_b) => {
							NetworkRequestManager.GetInstance().requestUserDeckImageSmall(requestList, new NetworkRequestManager.ImageRequestDelegate((int _result_s) => {
								// quest_mode is restored from the saved int before resuming, so
								// the resume logic sees the saved mode.
								quest_mode = (QUEST_MODE)EL_Singleton<PlayersStatus>.GetInstance().GetQuestMode();
								nextScene = SceneState.QUEST;
								ResumeScene( nextScene );
								state = State.IDLE;
							}));
						}));
					}), 0);
			});
		}
	}
	
	//--------------BATTLE再開時--------------------------
	private void RequestMultiDeckData(System.Action callback ) {
		// Fetches decks only when none are held; either way the leader textures are loaded next
		// and the stored callback runs at the end. Only one callback is kept, so a second call
		// before completion replaces the first.
		requestMultiDeckCallback = callback;
		UserDeckData[][] deckList = EL_Singleton<GameManager>.GetInstance().GetUserMultiDeckData();
		if (deckList == null || deckList.Length <= 0 ) {
			NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, new NetworkRequestManager.UserMultiDeckDataListDelegate(OnUserMultiDeckDataComplete));
		} else {
			RequestUserMultiDeckImageData();
		}
	}
	private System.Action requestMultiDeckCallback;
	/// <summary>
	/// Fails on a negative result, a negative main deck number or no decks. Success stores the
	/// decks, the main deck index and the deck count.
	/// </summary>
	private void OnUserMultiDeckDataComplete(int result, int mainDeckNo, UserDeckData[][] decks) {
		if (result < 0 || mainDeckNo < 0 || decks == null || decks.Length <= 0)
		{
			Debug.LogError("Fatal error:" + result + " mainDeckNo:" + mainDeckNo + " decks:" + (decks == null));
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					SetResumeGame(false);
					ChangeScene(SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, new NetworkRequestManager.UserMultiDeckDataListDelegate(OnUserMultiDeckDataComplete));
				}
			});
		} else {
			EL_Singleton<GameManager>.GetInstance().SetUserMultiDeckData(decks);
			EL_Singleton<GameManager>.GetInstance().SetMainDeckNo(mainDeckNo);
			EL_Singleton<GameManager>.GetInstance().SetMaxDeckNum(decks.Length);
			RequestUserMultiDeckImageData();
		}
	}
	private void RequestUserMultiDeckImageData()
	{
		LoadUserDeckSmallTexturesOfLeaderCards(() => {
			if(requestMultiDeckCallback != null)
				requestMultiDeckCallback();
		});
	}
	/// <summary>
	/// Same chain as the quest restart up to the small images; it then picks the battle's step from
	/// the saved quest state before resuming. Any exception in that step abandons the restart and
	/// goes to FATAL.
	/// </summary>
	private void OnCheckRegisterComplete_RebootBattle(int _status, int _userId, AdvancedUserData _advancedUserData)
	{
		if (_status < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, _status, (int _result) => {
				if (_result == 0) {
					SetResumeGame(false);
					ChangeScene(SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().checkRegister(new NetworkRequestManager.CheckRegisteredDelegate(OnCheckRegisterComplete_RebootBattle));
				}
			});
		} else {
			EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(_advancedUserData);
			//ユーザーステータスを更新
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(null);
			
			RequestMultiDeckData(() => {
				NetworkRequestManager.GetInstance().requestDungeonTextureList(currentQuestData, new NetworkRequestManager.ImageRequestDelegate((int _result_d) => {
						var requestList = new ArrayList();
						for (var i = 0; i < userDeckDataList.Count; ++i) { //自分のデッキはリストに追加
							requestList.Add(userDeckDataList[i]);
						}
						if (currentHelper != null) {
							requestList.Add(currentHelper); //ソデッキはリストに追加
						}
						NetworkRequestManager.GetInstance().requestUserDeckImageBig(requestList, new NetworkRequestManager.ImageRequestDelegate((int _result_b) => {
							NetworkRequestManager.GetInstance().requestUserDeckImageSmall(requestList, new NetworkRequestManager.ImageRequestDelegate((int _result_s) => {
								try {
									quest_mode = (QUEST_MODE)EL_Singleton<PlayersStatus>.GetInstance().GetQuestMode();
									var quest_stateQUEST_CONNECT = EL_Singleton<PlayersStatus>.GetInstance().GetQuestState();
									// For saved quest states 3 and 5 the enemies are reloaded
									// first. Outside PVN and DEFENDER, currentStep is lowered by
									// one, and state 5 uses the last step. With currentStep 4 in
									// normal mode and state 3, step 3 supplies the enemy list.
									// Other states resume immediately.
									if (quest_stateQUEST_CONNECT == 3 || quest_stateQUEST_CONNECT == 5) {
										var currentStep = EL_Singleton<PlayersStatus>.GetInstance().GetCurrentStep();
										if (!IsTournament() && !IsDefender()) {
											currentStep -= 1;
										}
										//最終ガジェット中以外で死亡していたら、最終ガジェットの状態に戻す
										if (quest_stateQUEST_CONNECT == 5) {
											currentStep = currentQuestStepData.questStepList.Count -1;
										}
										QuestStep questStep = (QuestStep)currentQuestStepData.questStepList[currentStep];
										SetCurrentEnemyDataList(questStep.battleEnemyData.enemyDataList);
										EL_Singleton<BattleDataManager>.GetInstance().setBattleEnemyData(questStep.battleEnemyData.enemyDataList, new NetworkRequestManager.RecieveImage(DelegateSetBattleEnemyData), new NetworkRequestManager.ImageRequestDelegate((int _result_e) => {
											nextScene = SceneState.BATTLE;
											ResumeScene( nextScene );
											state = State.IDLE;
										}));
									} else {
										nextScene = SceneState.BATTLE;
										ResumeScene( nextScene );
										state = State.IDLE;
									}
								} catch(System.Exception e) {
									Debug.LogError(e);
									SetResumeGame(false);
									ChangeScene(SceneState.FATAL);
								}
							}));
						}));
					}), 0);
			});
		}
	}
	
	//--------------PVN再開時------------------------
	
	private void OnCheckRegisterRebootPvNComplete(int _status, int _userId, AdvancedUserData _advancedUserData)
	{
		// Restart chain for tournaments. After registration it loads the decks, then the guild
		// info through OnLoadCompleteGuildInfoRebootPvn, which continues to the opponent images
		// and the final scene.
		if (_status < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, _status, (int _result) => {
				if (_result == 0) {
					SetResumeGame(false);
					ChangeScene(SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().checkRegister(new NetworkRequestManager.CheckRegisteredDelegate(OnCheckRegisterRebootPvNComplete));
				}
			});
		} else {
			EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(_advancedUserData);
			//ユーザーステータスを更新
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(null);
			RequestMultiDeckData(() => {
				NetworkRequestManager.GetInstance().requestGuildInfo(
					EL_Singleton<PlayersStatus>.GetInstance().currentAreaId,
					new NetworkRequestManager.GuildInfoDelegate(OnLoadCompleteGuildInfoRebootPvn)
				);
			});
		}
	}
	
	public CheatPattern cheatPattern;
	public string attackMismatchLog = string.Empty;
	public string maxHPMismatchLog = string.Empty;
	public string spesialSkillTurnMismatchLog = string.Empty;
	public string spesialSkillTurnFocusMismatchLog = string.Empty;
	
	/// <summary>
	/// Compares each card in userDeckDataList with the quest-start snapshot at the same index.
	/// Attack and health are checked against the snapshot values decoded by
	/// PlayersStatus.GetDecryptionInt, and the current special skill turn against the snapshot's
	/// skill timing, or 0 without skill data. Each mismatch ORs a flag into cheatPattern, stores a
	/// per-card listing and logs an error. Without a snapshot nothing is checked.
	/// </summary>
	public bool CheckDeckParamMightCheatUser()
	{
		var isDetected = false;
		if (userDeckQuestStart != null) {
			for (var i = 0; i < userDeckQuestStart.Count; ++i) {
				var deckQuestStartData = userDeckQuestStart[i] as UserDeckData;
				var deckDataList = userDeckDataList[i] as UserDeckData;
				if ( deckDataList.attack != PlayersStatus.GetDecryptionInt(deckQuestStartData.attack)) {
					cheatPattern|=CheatPattern.AttackFalsification;
					attackMismatchLog = GetAttackListString();
					Debug.LogError(string.Format("Attack Power Mismatch !!! card{0}: {1} != {2}", i, deckDataList.attack, PlayersStatus.GetDecryptionInt(deckQuestStartData.attack)));
					isDetected = true;
				}
				if (deckDataList.health != PlayersStatus.GetDecryptionInt(deckQuestStartData.health)) {
					cheatPattern|=CheatPattern.MaxHPFalsification;
					maxHPMismatchLog = GetMaxHPListString();
					Debug.LogError(string.Format("Max HP Mismatch !!! card{0}: {1} != {2}", i, deckDataList.health, PlayersStatus.GetDecryptionInt(deckQuestStartData.health)));
					isDetected = true;
				}
        		// A current turn above the start timing counts as a mismatch; an equal or lower
        		// turn does not.
        		var deckQuestStartDataSecialSkillTurn = deckQuestStartData.spSkillData != null ? (int)deckQuestStartData.spSkillData.timing : 0;
				if (deckDataList.currentSPTurn > deckQuestStartDataSecialSkillTurn) {
					cheatPattern|=CheatPattern.SpecialSkillTurnFalsification;
					spesialSkillTurnMismatchLog = GetSpecialSkillTurnListString();
					Debug.LogError(string.Format("Special Skill Turn Mismatch !!! card{0}: {1} != {2}", i, deckDataList.currentSPTurn, deckQuestStartDataSecialSkillTurn));
					isDetected = true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Runs the deck comparison each time the app regains focus.
	/// </summary>
	private void OnApplicationFocus(bool is_focused) {
		if (is_focused) {
			CheckDeckParamMightCheatUser();
		}
	}
	
	/// <summary>
	/// Lists current:start attack pairs separated by |, such as 1200:1200|900:950|. Returns an
	/// empty string when there is no snapshot.
	/// </summary>
	public string GetAttackListString()
	{
		var result = string.Empty;
		if (userDeckQuestStart == null) return result; 
		for (var i = 0; i < userDeckQuestStart.Count; ++i) {
			var deckQuestStartData = userDeckQuestStart[i] as UserDeckData;
			var deckDataList = userDeckDataList[i] as UserDeckData;
			result += deckDataList.attack.ToString() + ":" + PlayersStatus.GetDecryptionInt(deckQuestStartData.attack).ToString() + "|";
		}
		return result;
	}
	
	public string GetMaxHPListString()
	{
		var result = string.Empty;
		if (userDeckQuestStart == null) return result; 
		for (var i = 0; i < userDeckQuestStart.Count; ++i) {
			var deckQuestStartData = userDeckQuestStart[i] as UserDeckData;
			var deckDataList = userDeckDataList[i] as UserDeckData;
			result += deckDataList.health.ToString() + ":" + PlayersStatus.GetDecryptionInt(deckQuestStartData.health).ToString() + "|";
		}
		return result;
	}
	
	/// <summary>
	/// Lists currentSPTurn:timing pairs, with both values taken from userDeckDataList.
	/// </summary>
	public string GetSpecialSkillTurnListString()
	{
		var result = string.Empty;
		for (var i = 0; i < userDeckQuestStart.Count; ++i) {
			var deckDataList = userDeckDataList[i] as UserDeckData;
			result += deckDataList.currentSPTurn.ToString() + ":" + (deckDataList.spSkillData != null ? (int)deckDataList.spSkillData.timing : 0).ToString() + "|";
		}
		return result;
	}
	
	/// <summary>
	/// Bit flags, so several can combine in cheatPattern; an attack and an HP mismatch together
	/// give 0x03.
	/// </summary>
	public enum CheatPattern {
		None = 0,
		AttackFalsification = 0x01, 
		MaxHPFalsification = 0x02, 
		SpecialSkillTurnFalsification = 0x04, 
		SpecialSkillTurnFocusChangeParamMismatch = 0x08
	};
	
	/// <summary>
	/// The raid battle object is parented to this manager rather than to GuiManager, and
	/// DefenceManager.Init runs right after creation. DestroyRaidBattle calls Exit before
	/// destroying it.
	/// </summary>
	public void InvokeEventRaidBattle() {
		m_eventRaidBattle = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceManager"));
		m_eventRaidBattle.transform.parent = transform;
		m_eventRaidBattle.transform.localPosition = Vector3.zero;
		m_eventRaidBattle.transform.localScale = Vector3.one;
		m_eventRaidBattle.GetComponent<DefenceManager>().Init();
	}
	
	public void DestroyRaidBattle() {
		m_eventRaidBattle.GetComponent<DefenceManager>().Exit();
		Destroy(m_eventRaidBattle);
		m_eventRaidBattle = null;
	}
	/// <summary>
	/// The raid battle has no data to load, so the change proceeds at once.
	/// </summary>
	private void NetworkLoadRaidBattle() {
		DelegateEventRaidBattle();
	}
	private void DelegateEventRaidBattle() {
		state = State.CHANGE_SCENE;
	}
	
	public HelperData[] GetHelpers(){
		return _helpers;
	}
	
	//有効期限切れを除外したヘルパーリストを取得
	public HelperData[] GetHelpersWithoutExpired() {
		// Keeps entries whose expireTime is negative or positive; entries with expireTime exactly
		// 0 are dropped.
		List<HelperData> helpers = new List<HelperData>();
		int nowTime = EL_Singleton<PlayersStatus>.GetInstance().GetServerTimeWithUnixTime();
		foreach( HelperData item in _helpers ){
			if(item.expireTime < 0){
				helpers.Add(item);
			} else if(item.expireTime > 0){
				helpers.Add(item);
			}
		}
		return helpers.ToArray();
	}
	
	/// <summary>
	/// Passes each helper's leader small texture to Utils.DestroyTexture, then drops the list and
	/// resets the version to an empty string.
	/// </summary>
	public void DeleteHelpers() {
		if (_helpers != null) {
			foreach (var helper in _helpers) {
				if (helper.leaderCard.smallTexture != null) {
					Utils.DestroyTexture(ref helper.leaderCard.smallTexture);
				}
			}
		}
		_helpers = null;
		_helperVersion = string.Empty;
	}
}
