/*
 * Manages the guild screens: one scene prefab at a time lives under this object, and event ranking
 * data and images are cached for the ranking screen. ChangeScene records a request, either at once
 * or after the master fade-out finishes, and Update performs the swap on a later frame, then fades
 * in. Ranking pages load in two steps, loadRankingData then loadRankingImg. Each step stores its
 * results in fields and calls its completion handler, and the image step reads what the data step
 * stored. On a network error, a dialog either leads to the fatal scene or repeats the same
 * request.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildManager : EL_Singleton<GuildManager> {
	[SerializeField]
	private GameObject m_bg;

	/// <summary>
	/// シーンIDリスト
	/// </summary>
	public enum SCENE {
		NONE = 0,								/// 画面なし
		MENU,									/// メニュー
		PVN,									/// PvN詳細
		PVN_MEMBER,								/// PvNメンバー一覧
		EVENT,									/// 期間限定ミッション
		EVENT_MENU,								/// 期間限定ミッションメニュー
		EVENT_RANKING,							/// 期間限定ミッションランキング
		EVENT_HISTORY,							/// 熟練度報酬履歴
	};
	/// <summary>
	/// オブジェクト状態リスト
	/// </summary>
	public enum STATE {
		NONE = 0,								/// なし
		CHANGE_SCENE_FADE_OUT,					/// フェードアウト
		CHANGE_SCENE_EXEC,						/// 遷移
	}
	/// <summary>
	/// テクスチャオフセット
	/// バナー画像とカード画像を結合したテクスチャの開始位置がわからないのでオフセット記述
	/// </summary>
	public enum TextureOffset {
		/// <summary>
		/// These are fixed slots in the image path array built by loadRankingIcon; ICON_ENEMY is
		/// the first per-entry slot, so ranking entry i uses ICON_ENEMY + i.
		/// </summary>
		IMG_BANNER = 0,							/// バナー画像
		ICON_PLAYER,							/// 自ユーザー画像
		ICON_ENEMY,								/// 相手ユーザー画像
	}

	/// <summary>
	/// ランキングタイプ
	/// </summary>
	public enum RankingType {
		DAILY,
		TOTAL,
		MAX
	}
	/// <summary>
	/// ランキング取得完了時ハンドル
	/// </summary>
	public delegate void onLoadGuildMenuImgComplete();
	private onLoadGuildMenuImgComplete m_loadGuildMenuImgComplete;
	public delegate void onLoadRankingDataComplete();
	/// <summary>
	/// Each handler field is replaced by the latest load call and invoked only after a successful
	/// response.
	/// </summary>
	private onLoadRankingDataComplete m_loadRankingDataComplete;

	public delegate void onLoadRankingImgComplete();
	private onLoadRankingImgComplete m_loadRankingImgComplete;



	/// <summary>
	/// オブジェクト状態
	/// </summary>
	private STATE state;

	/// <summary>
	/// 現在のシーン情報
	/// </summary>
	private SCENE cur_scene;								/// 今のシーン
	private SCENE next_scene;								/// 次のシーン
	/// <summary>
	/// This is the only scene instance; every handled switch destroys it before creating the next.
	/// </summary>
	private GameObject scene_obj;							/// 表示中のシーンオブジェクト

	/// <summary>
	/// Range of the last ranking request, kept so that error retries resend the same range.
	/// </summary>
	private int		m_rankStart;
	private int		m_rankNum;
	private PvnEventRankInfoData m_rankInfo;
	private PvnEventRankData m_myRankData;
	private List<PvnEventRankData> m_rankList;
	/// <summary>
	/// Set on the first successful ranking load; releaseRankData leaves it unchanged.
	/// </summary>
	private bool m_isRankingActive;
	private Texture2D[] m_texList;
	private RankingType m_rankingLoadType;

	/// <summary>
	/// ランキング情報取得
	/// </summary>
	/// <returns></returns>
	public PvnEventRankInfoData getRankInfo() {
		return m_rankInfo;
	}
	// 自分のランキング情報
	public PvnEventRankData getMyRankData() {
		return m_myRankData;
	}
	// ランキング情報リスト
	public List<PvnEventRankData> getRankDataList() {
		return m_rankList;
	}
	/// <summary>
	/// Indexes the list directly, so idx must lie within 0 to getRankDataNum()-1.
	/// </summary>
	public PvnEventRankData getRankData(int idx) {
		return m_rankList[idx];
	}
	/// <summary>
	/// m_rankList is null until the first successful ranking load.
	/// </summary>
	public int getRankDataNum() {
		return m_rankList.Count;
	}
	// テクスチャリスト取得
	public Texture2D[] getTexList() {
		return m_texList;
	}
	// テクスチャ取得
	public Texture2D getTexture(int idx) {
		return m_texList[idx];
	}
	/// <summary>
	/// ランキング表示チェック
	/// </summary>
	/// <returns></returns>
	public bool IsRankingActive() {
		return m_isRankingActive;
	}
	private GuildEventRankHistory.Type	m_historyType;
	/// <summary>
	/// The value is replaced whenever EVENT_HISTORY opens, which derives it from the previous
	/// scene.
	/// </summary>
	public void setHistoryType(GuildEventRankHistory.Type type) {
		m_historyType = type;
	}

	protected override void Initialize(){
	}
	public void Init(){
		// A resumed game goes straight to the PvN member list and clears the flag, so later Init
		// calls open the menu; both paths switch without a fade.
		if (GameManager.GetInstance().IsResumeGame() == true) {
			GameManager.GetInstance().SetResumeGame(false);
			ChangeScene(GuildManager.SCENE.PVN_MEMBER,true);
		}else{
			ChangeScene(GuildManager.SCENE.MENU,true);
		}
		SoundManager.GetInstance().Play(SoundManager.BGM.Guild);
	}

	private void Update() {
		switch(state) {
		case STATE.NONE:
			break;
		case STATE.CHANGE_SCENE_FADE_OUT:
			// Wait : GameManager::Update
			break;
		case STATE.CHANGE_SCENE_EXEC:
		// The state returns to NONE before the swap, so the next ChangeScene call is accepted.
		state = STATE.NONE;
		ChangeScene_Impl();

		if ( FaderManager.GetInstance().isFade (FaderManager.TYPE.MASTER) ) {
				FaderManager.GetInstance().FadeIn_Master(null);
		}
		break;
		}
	}

	/// <summary>
	/// シーン切替
	/// </summary>
	/// <param name="scene">シーン</param>
	public void ChangeScene( SCENE scene, bool is_immediate = false ){
		// 切り替え中は何もせずリターン
		if (state != STATE.NONE) { return;}

		// 即座に切替
		if(is_immediate){
			// The guard above drops any request made while a switch is pending, so the first
			// request wins; an immediate request is carried out by the next Update.
			state = STATE.CHANGE_SCENE_EXEC;
			next_scene = scene;
		}else{
			state = STATE.CHANGE_SCENE_FADE_OUT;
			// next_scene is set only when the fade-out finishes; until then the state stays
			// FADE_OUT and Update waits.
			FaderManager.GetInstance().FadeOut_Master( ()=>{
				state = STATE.CHANGE_SCENE_EXEC;
				next_scene = scene;
			});
		}
	}

	/// <summary>
	/// シーン切替
	/// </summary>
	private void ChangeScene_Impl(){
		// Every switch re-enables the background renderer, undoing any earlier setDrawBG(false).
		setDrawBG(true);
		switch(next_scene){
		case SCENE.MENU:
			// Each case destroys the current object, instantiates its prefab as a child at local
			// position (0,0,-1) with unit scale, records cur_scene and clears next_scene. NONE and
			// EVENT match no case and leave the current scene in place.
			Destroy(scene_obj);
			scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildMenu"));
			scene_obj.transform.parent = gameObject.transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;
			cur_scene = SCENE.MENU;
			next_scene = SCENE.NONE;
			break;
		case SCENE.PVN:
			Destroy(scene_obj);
			scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildPvN"));			
			scene_obj.transform.parent = gameObject.transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;
			cur_scene = SCENE.PVN;
			next_scene = SCENE.NONE;
			break;
		case SCENE.PVN_MEMBER:
			Destroy(scene_obj);
			scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildPvNMember"));			
			scene_obj.transform.parent = gameObject.transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;
			cur_scene = SCENE.PVN_MEMBER;
			next_scene = SCENE.NONE;
			// The member list removes the shared top and bottom menus; MENU and PVN leave them as
			// they are.
			GameManager.GetInstance().DestroyTopMenu();
			GameManager.GetInstance().DestroyBottomMenu();
			break;
		case SCENE.EVENT_MENU:
			Destroy(scene_obj);
			// Uses the same prefab as MENU, and additionally invokes the bottom menu with
			// BottomMenuManager.ID.TOURNAMENT and the top menu.
			scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildMenu"));			
			scene_obj.transform.parent = gameObject.transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;
			cur_scene = SCENE.EVENT_MENU;
			next_scene = SCENE.NONE;
			GameManager.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.TOURNAMENT,false);
			GameManager.GetInstance().InvokeTopMenu(false);
			break;
		case SCENE.EVENT_RANKING:
			Destroy(scene_obj);
			scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventRanking"));
			scene_obj.transform.parent = gameObject.transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;
			// Passes the cached ranking fields as they stand; they are null until the loads
			// succeed, and releaseRankData nulls the info, own data and textures again.
			scene_obj.GetComponent<GuildEvRanking>().initializeFromGuildRank(m_rankInfo,m_myRankData,m_rankList,m_texList);
			cur_scene = SCENE.EVENT_RANKING;
			next_scene = SCENE.NONE;
			GameManager.GetInstance().DestroyTopMenu();
			GameManager.GetInstance().DestroyBottomMenu();
			break;
		case SCENE.EVENT_HISTORY:
			Destroy(scene_obj);
			scene_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventHistory"));
			scene_obj.transform.parent = gameObject.transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;
			// Read before cur_scene is overwritten below: arriving from EVENT_RANKING gives
			// RANKING, and any other scene gives MAIN_MENU.
			m_historyType = (cur_scene == SCENE.EVENT_RANKING)?GuildEventRankHistory.Type.RANKING:GuildEventRankHistory.Type.MAIN_MENU;
			((GuildEventRankHistory)scene_obj.GetComponent(typeof(GuildEventRankHistory))).initialize(m_historyType);
			cur_scene = SCENE.EVENT_HISTORY;
			next_scene = SCENE.NONE;
			GameManager.GetInstance().DestroyTopMenu();
			GameManager.GetInstance().DestroyBottomMenu();
			break;
		}
		
		Resources.UnloadUnusedAssets();
	}


	/// <summary>
	/// イベントランキングデータ取得
	/// </summary>
	public void loadRankingData(RankingType type,int pageNo,onLoadRankingDataComplete _handle) {
		m_loadRankingDataComplete = _handle;
		// Pages hold 10 ranks counted from 1: page 1 covers ranks 1 to 10, and page 3 starts at
		// ((3-1)*10)+1 = 21.
		m_rankStart = ((pageNo-1)*10)+1;
		m_rankNum = 10;
		m_rankingLoadType = type;
		if (m_rankingLoadType == RankingType.DAILY) {
			loadRankingListDaily();
		}else {
			loadRankingListTotal();
		}
	}

	/// <summary>
	/// ランキングデータ取得
	/// </summary>
	private void loadRankingListDaily() {
		// 今日のランキング情報を取得
		NetworkRequestManager.GetInstance().requestPvnEventRanking(PvnEventRankingAction.RankingTarget.DAILY, m_rankStart, 1, m_rankNum, new NetworkRequestManager.RequestPvnEventRankingDelegate(loadRankingDataComplete));
	}

	/// <summary>
	/// Same request as the daily one but with the TOTAL target; both read the range from fields, so
	/// retries repeat it.
	/// </summary>
	private void loadRankingListTotal() {
		// 通算のランキング情報を取得
		NetworkRequestManager.GetInstance().requestPvnEventRanking(PvnEventRankingAction.RankingTarget.TOTAL, m_rankStart, 1, m_rankNum, new NetworkRequestManager.RequestPvnEventRankingDelegate(loadRankingDataComplete));
	}

	/// <summary>
	/// ランキングデータ取得完了
	/// </summary>
	/// <param name="result"></param>
	private void loadRankingDataComplete(int result,PvnEventRankInfoData info,PvnEventRankData myRankData,List<PvnEventRankData> rankListData) {
		// Dialog result 0 goes to the fatal scene, and any other value repeats the request with
		// the same type and range; the handler runs only after a later success.
		if(result < 0) {
			Debug.LogError("Load ranking data error:" + result);
			// エラー処理
			DialogManager.GetInstance().InvokeNetworkErrorDialog((int)DialogManager.TYPE_YESNO,result,delegate(int _result) {
				if(_result == 0) {
					GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}else {
					if (m_rankingLoadType == RankingType.DAILY) {
						loadRankingListDaily();
					}else {
						loadRankingListTotal();
					}
				}
			});
		}else {
			// The previous list is emptied before the new response replaces the reference.
			if (m_rankList != null) {
				m_rankList.Clear();
			}
			m_rankInfo = info;
			m_myRankData = myRankData;
			m_rankList = rankListData;
			m_isRankingActive = true;

			if (!m_isRankingActive) {
				m_rankList.Clear();
				m_rankInfo.entryCount = 0;
			}
			// With a null handle, the data is stored and nothing is called.
			if (m_loadRankingDataComplete != null) {
				m_loadRankingDataComplete();
			}
		}
	}

	/// <summary>
	/// ランキング画像データ取得
	/// </summary>
	public void loadRankingImg(onLoadRankingImgComplete _handle) {
		m_loadRankingImgComplete = _handle;
		loadRankingIcon();
	}

	/// <summary>
	/// ランキングアイコン画像取得
	/// </summary>
	private void loadRankingIcon() {
		// Two fixed slots plus one per ranking entry: 10 entries give 12 paths, with the entries
		// at indices 2 to 11. This reads m_rankList, m_rankInfo and m_myRankData, so a successful
		// loadRankingData has to come first.
		string[] path = new string[(int)(m_rankList.Count+2)];
		// バナー画像
		path[(int)TextureOffset.IMG_BANNER] = "/pvn/banner/" + m_rankInfo.rankbannerImg + ".png";
		// 自ユーザー画像
		path[(int)TextureOffset.ICON_PLAYER] = Utils.GetCardIconPath(m_myRankData.leaderCardImg);
		// ランキング画像読み込み
		for(int i=0; i<m_rankList.Count; ++i) {
			// 相手ユーザー画像
			path[((int)TextureOffset.ICON_ENEMY) + i] = Utils.GetCardIconPath(m_rankList[i].leaderCardImg);
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(path, new NetworkRequestManager.RecievedAllTextures(loadRankingImgComplete), 0);
	}
	/// <summary>
	/// 画像ロード完了
	/// </summary>
	/// <param name="result"></param>
	/// <param name="textureArray"></param>
	private void loadRankingImgComplete(int result,Texture2D[] textureArray) {
		// Mirrors the data load: dialog result 0 leads to the fatal scene, and anything else
		// rebuilds and resends the whole path list.
		if(result < 0) {
			Debug.LogError("Load ranking image error:" + result);
			// エラー処理
			DialogManager.GetInstance().InvokeNetworkErrorDialog((int)DialogManager.TYPE_YESNO,result,delegate(int _result) {
				if(_result == 0) {
					GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}else {
					loadRankingIcon();
				}
			});
		}else {
			// テクスチャ取得
			m_texList = textureArray;
			if (m_loadRankingImgComplete != null) {
				m_loadRankingImgComplete();
			}
		}
	}	
	/// <summary>
	/// ランキングデータ開放
	/// </summary>
	public void releaseRankData() {
		// Info, own data and textures are nulled, but the ranking list is only emptied, so
		// getRankDataNum returns 0 afterwards if a list was loaded.
		m_rankInfo = null;
		m_myRankData = null;
		m_texList = null;
		if (m_rankList != null) {
			m_rankList.Clear();
		}
		Resources.UnloadUnusedAssets();
	}

	public void setDrawBG(bool isEnable){
		if(m_bg != null){
			// Nothing happens when no background object is assigned.
			m_bg.renderer.enabled = isEnable;
		}
	}
}
