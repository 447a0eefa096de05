/*
 * Shows a paged list of past event results, each row a pooled object that slides in and out
 * horizontally. Loading a page is a chain of callbacks: the history request fills m_historyData
 * and the page count, then the banner images for those rows are requested, and only when both
 * succeed does m_delegateLoadComplete receive true. The state field lets only one load run at a
 * time. m_touchBlock and the swipe controller keep input off while a load or slide is in progress.
 * A network failure opens a dialog that either retries the same request or ends in the error
 * state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuildEventRankHistory : MonoBehaviour
{
	public delegate void DelegateLoadComplete(bool isSuccess);
	private delegate void DelegateLoadHistoryComplete();
	private delegate void DelegateLoadImageComplete();
	private delegate void DelegateObjectMoveComplete();
	private delegate void ReqMoveObj(GameObject obj, bool lr, bool isDelegate);

	/// <summary>
	/// Arguments for the staggered slide coroutine: the direction, the per-object move action, the
	/// delay between objects, and how many pool objects to move.
	/// </summary>
	private struct SeqMoveParam
	{
		public bool lr;
		public ReqMoveObj action;
		public float time;
		public int count;
	};

	public enum Type {
		MAIN_MENU,
		RANKING
	};
	
	private enum State {
		INIT,
		LOAD,
		LOAD_END,
		MAIN,
		ERROR
	};
	
	[SerializeField]
	private EX2D_Button m_backButton;
	[SerializeField]
	private EX2D_Button m_arrowRButton;
	[SerializeField]
	private EX2D_Button m_arrowLButton;
	[SerializeField]
	private SysFontText m_pageText;
	[SerializeField]
	private GameObject m_transCtrl;

	private DelegateLoadComplete m_delegateLoadComplete;
	private DelegateLoadImageComplete m_delegateLoadImageComplete;
	private DelegateLoadHistoryComplete m_delegateLoadHistoryComplete;
	private DelegateObjectMoveComplete m_delegateObjMoveComplete;

	private State m_state;
	private Type m_type;
	/// <summary>
	/// True from initialize until the first slide-in finishes, and again from any button press
	/// until that press's page change or scene switch completes.
	/// </summary>
	private bool m_touchBlock;

	// loadリクエスト
	private int m_loadPage;
	private int m_loadNum;
	// スワイプの初期位置
	private float m_baseSwipePosY;
	// 最大ページ数
	private int m_maxPage;
	// 現在のページ
	private int m_curPage;
	// 移動させるページ数
	private int m_addPage;
	// 移動方向
	private bool m_moveRight;

	private string[] m_bannerPath;
	private Texture2D[] m_bannerImages;
	private List<PvnEventHistoryData> m_historyData;
	/// <summary>
	/// Row count of the page shown before the latest load. It is captured before m_historyData is
	/// replaced so the outgoing rows can be slid away.
	/// </summary>
	private int m_prevCount;

	private static readonly int OBJ_MAX = 10;
	private static readonly float OBJ_BASE_Y = 200.0f;
	private static readonly float OBJ_OFFSET_Y = 144.0f;
	private static readonly float OBJ_MOVE_TIME = 0.2f;
	/// <summary>
	/// Fixed pool of OBJ_MAX row objects reused for every page; setupHistoryData fills at most
	/// OBJ_MAX of them.
	/// </summary>
	private GuildEventRankHistoryObj[] m_historyObj = new GuildEventRankHistoryObj[OBJ_MAX];

	void Start ()
	{
	}

	void Update ()
	{

	}

	public bool isLoading()
	{
		return (m_state == State.LOAD);
	}

	public bool isError()
	{
		return (m_state == State.ERROR);
	}

	public void initialize(Type type)
	{
		m_type = type;
		m_state = State.INIT;
		m_curPage = 1;
		m_baseSwipePosY = m_transCtrl.transform.localPosition.y;
		setPageButton(false);

		m_touchBlock = true;

		// 固定数個作成して放り込んでおく
		for(int i = 0; i < OBJ_MAX; i++) {
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Guild/GuildEventHistoryObj"));
			m_historyObj[i] = (GuildEventRankHistoryObj)obj.GetComponent(typeof(GuildEventRankHistoryObj));
			Vector3 pos = m_historyObj[i].transform.localPosition;

			obj.transform.parent = m_transCtrl.gameObject.transform;
			// Rows stack downward: row i sits 144*i below the prefab's y, shifted up by 200, so
			// row 2 is at prefab y + 200 - 288. setPosLR(true) then moves it 1000 units right of
			// that x.
			m_historyObj[i].transform.localPosition = new Vector3(pos.x, (pos.y - OBJ_OFFSET_Y * i) + OBJ_BASE_Y, pos.z);
			m_historyObj[i].setPosLR(true);
		}

		// The first page loads with delegateLocalRequestPage as its completion, which switches to
		// the FATAL scene on failure or calls sceneStart on success.
		requestLoad (1, delegateLocalRequestPage);
	}

	public void requestLoad(int pageNo, DelegateLoadComplete _delegate)
	{
		// ロード中ならスルー
		if (m_state == State.LOAD) {
			return;
		}
		
		// Only a running load is refused above; loadPage also ignores the request unless the state
		// is MAIN or INIT.
		m_delegateLoadComplete = _delegate;
		loadPage(pageNo, OBJ_MAX, loadPageComplete);
	}

	public void sceneStart()
	{
		// Setting MAIN lets later page loads through loadPage. Touch stays blocked until
		// delegateMoveAllObject runs after the last row arrives.
		m_state = State.MAIN;

		// 履歴データをセット
		setupHistoryData();
		// オブジェクトを右から出す
		reqMoveObjAll(true, reqAppearObj, m_historyData.Count, delegateMoveAllObject);
	}

	// ページを移動する
	void pageMove(int addPage)
	{
		// A non-negative step moves forward: the new page enters from the right and the current
		// one leaves to the left. A negative step mirrors this.
		m_moveRight = (addPage >= 0);
		m_addPage = addPage;

		// 添付画像をリクエスト
		requestLoad (m_curPage + addPage, reqPageMove);
	}

	void reqPageMove(bool isSuccess)
	{
		// On failure the game switches to FATAL. On success the old page's rows (m_prevCount of
		// them) slide away, because m_historyData already holds the new page.
		if(!isSuccess) {
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			return;
		}

		// 現在のページを移動する
		reqMoveObjAll(!m_moveRight, reqDisappearObj, m_prevCount, pageDisappearComplete);
	}

	void pageDisappearComplete()
	{
		// ページ数を変更
		m_state = State.MAIN;
		// m_curPage changes only after the old rows have left, so the page label and arrows update
		// together with the new rows.
		m_curPage += m_addPage;
		setupHistoryData();
		reqMoveObjAll(m_moveRight, reqAppearObj, m_historyData.Count, pageAppearComplete);
	}

	void pageAppearComplete()
	{
		m_touchBlock = false;
		EX2D_SwipeController.SetEnable(true, this.gameObject);
	}

	void setupHistoryData()
	{
		for(int i = 0; i < OBJ_MAX; i++) {
			// Rows beyond the page's data are hidden and shifted right. A shown row i gets banner
			// i, which matches history row i because the banner paths were built from the same
			// filtered list.
			if(i < m_historyData.Count) {
				m_historyObj[i].gameObject.SetActive(true);
				m_historyObj[i].setData(m_bannerImages[i], m_historyData[i].pvnEventDate, m_historyData[i].point, m_historyData[i].rank);

				// とりあえず右側に
				m_historyObj[i].transform.localPosition = new Vector3(this.transform.position.x + 1000, m_historyObj[i].transform.localPosition.y, m_historyObj[i].transform.localPosition.z);
			} else {
				m_historyObj[i].gameObject.SetActive(false);
				m_historyObj[i].setPosLR(true);
			}
		}

		// ページング
		m_arrowLButton.gameObject.SetActive(m_curPage > 1);
		m_arrowLButton.ButtonEnable = (m_curPage > 1);
		m_arrowRButton.gameObject.SetActive (m_curPage < m_maxPage);
		m_arrowRButton.ButtonEnable = (m_curPage < m_maxPage);
		m_pageText.Text = m_curPage + "/" + m_maxPage;

		// スワイプコントローラの位置を更新
		m_transCtrl.transform.localPosition = new Vector3(m_transCtrl.transform.localPosition.x, m_baseSwipePosY, m_transCtrl.transform.localPosition.z);
		float swipeMin = m_transCtrl.transform.localPosition.y;
		// Scroll range beyond the swipe base: with 10 rows it is 144*5 + 160 = 880. With fewer
		// than 5 rows the value is negative, and Mathf.Max clamps the maximum to swipeMin, so the
		// list does not scroll.
		float swipeMax = (OBJ_OFFSET_Y * (m_historyData.Count - 5)) + ((m_historyData.Count < 5) ? 0 : 160);
		EX2D_SwipeController.SetSwipeInfo(new EX2D_SwipeController.SwipeInfo {target = m_transCtrl, pos_min = new Vector2(0, swipeMin), pos_max = new Vector2(0, Mathf.Max(swipeMin, swipeMin + swipeMax))});
		EX2D_SwipeController.SetEnable(true, this.gameObject);
	}
	
	void reqMoveObjAll(bool lr, ReqMoveObj _action, int count, DelegateObjectMoveComplete _delegate = null)
	{
		m_delegateObjMoveComplete = _delegate;
		// With nothing to move, the completion runs at once, so flipping to an empty page still
		// reaches its callback.
		if (count <= 0)
		{
			objectMoveComplete();
			return;
		}

		SeqMoveParam param = new SeqMoveParam();
		param.lr = lr;
		param.action = _action;
		param.time = 0.02f;
		param.count = count;

		StartCoroutine("seqMoveObject", param);
	}

	/// <summary>
	/// Objects start 0.02 s apart. Only the last one's tween fires objectMoveComplete, so the
	/// stored completion runs once, when that final slide ends.
	/// </summary>
	IEnumerator seqMoveObject(SeqMoveParam param)
	{
		for(int idx = 0; idx < param.count; idx++) {
			// ディレゲートは最後のやつで呼ぶ
			param.action(m_historyObj[idx].gameObject, param.lr, (idx == param.count - 1));
			yield return new WaitForSeconds(param.time);
		}
	}

	/// <summary>
	/// Convert.ToInt32(fromRight)*2-1 is +1 for true and -1 for false. The row therefore starts
	/// 1000 units right or left of this object's x, then tweens to local x 0 over 0.2 s.
	/// </summary>
	void reqAppearObj(GameObject obj, bool fromRight, bool isDelegate)
	{
		// とりあえず指定される側に
		obj.transform.localPosition = new Vector3(this.transform.position.x + (Convert.ToInt32(fromRight) * 2 - 1) * 1000, obj.transform.localPosition.y, obj.transform.localPosition.z);
		if(isDelegate) {
			iTween.MoveTo(obj, iTween.Hash("x", 0f,
			                               "islocal", true,
			                               "time", OBJ_MOVE_TIME,
			                               "oncomplete", "objectMoveComplete",
			                               "oncompletetarget", this.gameObject,
			                               "easeType", iTween.EaseType.linear));
		} else {
			iTween.MoveTo(obj, iTween.Hash("x", 0f,
			                               "islocal", true,
			                               "time", OBJ_MOVE_TIME,
			                               "easeType", iTween.EaseType.linear));
		}
	}

	void reqDisappearObj(GameObject obj, bool toRight, bool isDelegate)
	{
		if(isDelegate) {
			iTween.MoveTo(obj, iTween.Hash("x", this.transform.position.x + (Convert.ToInt32(toRight) * 2 - 1) * 1000,
			                               "islocal", true,
			                               "time", OBJ_MOVE_TIME,
			                               "oncomplete", "objectMoveComplete",
			                               "oncompletetarget", this.gameObject,
			                               "easeType", iTween.EaseType.linear));
		} else {
			iTween.MoveTo(obj, iTween.Hash("x", this.transform.position.x + (Convert.ToInt32(toRight) * 2 - 1) * 1000,
			                               "islocal", true,
			                               "time", OBJ_MOVE_TIME,
			                               "easeType", iTween.EaseType.linear));
		}
	}

	void objectMoveComplete()
	{
		if(m_delegateObjMoveComplete != null) {
			m_delegateObjMoveComplete();
		}
	}

	void setPageButton(bool isEnable)
	{
		m_arrowRButton.gameObject.SetActive(isEnable);
		m_arrowRButton.ButtonEnable = isEnable;
		m_arrowLButton.gameObject.SetActive(isEnable);
		m_arrowLButton.ButtonEnable = isEnable;
	}

	void createHistoryList(List<PvnEventHistoryData> historyList)
	{
		// Captured before the list is replaced; on the first load it is 0.
		m_prevCount = (m_historyData != null) ? m_historyData.Count : 0;
		m_historyData = new List<PvnEventHistoryData>();

		// ランキング除外であれば登録しない
		for (int i = 0; i < historyList.Count; i++)
		{
			// Rows with rank 0 are dropped, so a page can show fewer rows than the server
			// returned.
			if (historyList[i].rank != 0)
			{
				m_historyData.Add(historyList[i]);
			}
		}
	}

	#region button delegate

	void OnPressedBack(EX2D_Button button)
	{
		// この画面ではタッチブロック
		if (m_touchBlock) {
			return;
		}
		// Set right after the check so one press starts one transition. It stays set until that
		// transition's completion clears it.
		m_touchBlock = true;
		EX2D_SwipeController.SetEnable(false, this.gameObject);

		// From the main menu the screen goes straight back. From the ranking screen it reloads
		// daily ranking page 1, then that ranking's images, before switching scenes.
		if (m_type == Type.MAIN_MENU)
		{
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
		}
		else
		{
			GuildManager.GetInstance().loadRankingData(GuildManager.RankingType.DAILY, 1, delegateLoadRankingDataComplete);
		}
	}

	void OnPressedArrowR(EX2D_Button button)
	{
		// この画面ではタッチブロック
		if (m_touchBlock) {
			return;
		}
		m_touchBlock = true;
		EX2D_SwipeController.SetEnable(false, this.gameObject);

		pageMove(1);
	}

	void OnPressedArrowL(EX2D_Button button)
	{
		// この画面ではタッチブロック
		if (m_touchBlock) {
			return;
		}
		m_touchBlock = true;
		EX2D_SwipeController.SetEnable(false, this.gameObject);

		pageMove(-1);
	}

	#endregion button delegate

	#region loadpage

	private void loadPage(int pageNo, int num = 10, DelegateLoadHistoryComplete _delegate = null)
	{
		// メインでしか読み込みを受け付けない
		if(m_state != GuildEventRankHistory.State.MAIN && m_state != GuildEventRankHistory.State.INIT) {
			return;
		}
		// Loads start only from MAIN or INIT; in LOAD, LOAD_END or ERROR the check above returns
		// without calling _delegate.
		m_state = GuildEventRankHistory.State.LOAD;
		m_loadPage = pageNo;
		m_loadNum = num;
		// The page, count and callback are stored so a retry from the error dialog can resend the
		// same request.
		m_delegateLoadHistoryComplete = _delegate;

		loadPageExec();
	}

	void loadPageExec()
	{
		NetworkRequestManager.GetInstance().requestPvnEventHistory(m_loadPage, m_loadNum, delegateLoadHistory);
	}

	void loadBannerImage(List<PvnEventHistoryData> history, DelegateLoadImageComplete _delegate)
	{
		m_delegateLoadImageComplete = _delegate;

		// An empty page needs no images: m_bannerImages becomes null and both callbacks run at
		// once, the outer one with true.
		if(history == null || history.Count <= 0) {
			m_bannerImages = null;
			if(m_delegateLoadImageComplete != null) {
				m_delegateLoadImageComplete();
			}
			if(m_delegateLoadComplete != null) {
				// 画像はなくても成功なはず
				m_delegateLoadComplete(true);
			}
			return;
		}

		m_bannerPath = new string[history.Count];

		for(int idx = 0; idx < history.Count; idx++) {
			// bannerImageには、asset_bundle_setが入っているので、urlを指定する
			m_bannerPath[idx] = "/pvn/banner/" + history[idx].bannerImg + ".png";
		}

		loadBannerImageExec();
	}

	void loadBannerImageExec()
	{
		NetworkRequestManager.GetInstance().requestImagesByPath(m_bannerPath, delegateLoadBanner, 0);
	}

	#endregion loadpage

	#region callback

	/// <summary>
	/// 履歴データロード結果delegate
	/// ロード成功時
	/// </summary>
	void delegateLoadHistory(int status, int totalRecords, List<PvnEventHistoryData> historyList)
	{
		if(status < 0) {
			// Answer 0 ends the load in ERROR and reports false. Any other answer resends the
			// request with the stored page and count.
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO,
			                                                     status,
			                                                     delegate (int _result) {
				// フェイタルダイアログ
				if(_result == 0) {
					m_state = State.ERROR;
					if(m_delegateLoadComplete != null) {
						m_delegateLoadComplete(false);
					}
				}
				// 再試行ダイアログ
				else {
					loadPageExec();
				}
			});
			return;
		}

		// The page count rounds up and is at least one: 25 records give 2 + 1 = 3, 20 give 2, and
		// 0 give 1.
		m_maxPage = totalRecords / OBJ_MAX;
		// 割り切れない場合は1足し
		if(totalRecords == 0 || totalRecords % OBJ_MAX != 0) {
			m_maxPage += 1;
		}

		if(historyList == null) {
			m_historyData = new List<PvnEventHistoryData>();
		} else {
			createHistoryList(historyList);
		}

		if(m_delegateLoadHistoryComplete != null) {
			m_delegateLoadHistoryComplete();
		}
	}

	/// <summary>
	/// バナー画像ロード結果delegate
	/// ロード成功時
	/// </summary>
	void delegateLoadBanner(int result, Texture2D[] textureArray)
	{
		// ロード失敗
		if(result < 0) {
			// Same choice as for the history request, but a retry only re-requests the banner
			// paths already built.
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO,
			                                                     result,
			                                                     delegate (int _result) {
				// フェイタルダイアログ
				if(_result == 0) {
					m_state = State.ERROR;
					if(m_delegateLoadComplete != null) {
						m_delegateLoadComplete(false);
					}
				}
				// 再試行ダイアログ
				else {
					loadBannerImageExec();
				}
			});
			return;
		}

		// ロード成功
		m_bannerImages = textureArray;

		if(m_delegateLoadImageComplete != null) {
			m_delegateLoadImageComplete();
		}
		if(m_delegateLoadComplete != null) {
			m_delegateLoadComplete(true);
		}
	}

	void delegateLocalRequestPage(bool isSuccess)
	{
		if(!isSuccess) {
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			return;
		}

		sceneStart();
	}

	void delegateMoveAllObject()
	{
		m_touchBlock = false;
	}

	void loadPageComplete()
	{
		// 添付イメージを解決
		loadBannerImage(m_historyData, loadImageComplete);
	}

	/// <summary>
	/// LOAD_END holds between loads and accepts no new load until sceneStart or
	/// pageDisappearComplete sets MAIN again.
	/// </summary>
	void loadImageComplete()
	{
		// 念のためにステート変更
		m_state = State.LOAD_END;
	}

	void delegateLoadRankingDataComplete()
	{
		GuildManager.GetInstance().loadRankingImg(delegateLoadRankingImageComplete);
	}

	void delegateLoadRankingImageComplete()
	{
		GuildManager.GetInstance().ChangeScene(GuildManager.SCENE.EVENT_RANKING, false);
	}

	#endregion callback
}
