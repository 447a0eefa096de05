/*
 * Shows the picture-book reward screen: two reward lists, incomplete and complete, paged five rows
 * at a time with slide animations, plus a card status view opened by tapping a card row.
 * initialize builds the five row objects, takes the first page's icon textures and draws page one
 * of the incomplete list. Each page change or list switch first loads the icon textures for the
 * target page through loadRewardIcon, then runs a stored continuation that animates or redraws.
 * m_isButtonLock is set by the input handlers and cleared when the resulting load, animation or
 * view finishes, so inputs do not overlap.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PictBookReward : MonoBehaviour
{
	/// <summary>
	/// One reward row; m_cardData is set for card rewards, and when it is null the row shows an
	/// item icon chosen by m_type.
	/// </summary>
	public class RewardData
	{
		/// <summary>
		/// The numeric value indexes the icon name table in PictBookRewardList, so member order
		/// must match that table.
		/// </summary>
		public enum Type
		{
			CARD = 0,
			CRYSTAL,
			MONEY,
			MATE,
			MAX,
		}

		public bool m_isAchieve;
		public int m_rewardNum;
		public string m_rewardMainText;
		public string m_rewardSubText;
		public CardData m_cardData;
		public Type m_type;
	}

	/// <summary>
	/// Rows per page; both the row objects built in initialize and all page arithmetic depend on
	/// it.
	/// </summary>
	private static readonly int LIST_NUM = 5;
	private static readonly float LIST_MOVE_TIME = 0.2f;
	/// <summary>
	/// Local x the list slides to when leaving: a forward move exits left and re-enters from the
	/// right, a backward move does the reverse.
	/// </summary>
	private static readonly float LIST_OUT_RIGHT = 800;
	private static readonly float LIST_OUT_LEFT = -800;

	[SerializeField] GameObject m_scaleObject;
	[SerializeField] GameObject m_listCtrl;
	[SerializeField] GameObject m_checkButton;
	[SerializeField] SysFontText m_pageText;
	[SerializeField] exSpriteFont m_getCountText;
	[SerializeField] exSpriteFont m_notFoundText;
	[SerializeField] GameObject m_pageArrowRight;
	[SerializeField] GameObject m_pageArrowLeft;
	[SerializeField] GameObject m_incompButton;
	[SerializeField] GameObject m_compButton;

	List<RewardData> m_rewardCompData;
	List<RewardData> m_rewardIncompData;

	List<PictBookRewardList> m_rewardList = new List<PictBookRewardList>();

	Action	m_loadTexAction;

	GameObject			m_statusObj;
	/// <summary>
	/// Selects which list all paging code reads: true for the incomplete list, false for the
	/// complete one.
	/// </summary>
	bool				m_isDrawIncomplete = true;
	bool				m_isButtonLock;
	int					m_curPage;
	/// <summary>
	/// Target page of a move in progress; m_curPage takes this value only after the slide-in ends,
	/// so direction checks during the move compare old page against new.
	/// </summary>
	int					m_nextPage;
	int					m_maxPage;
	/// <summary>
	/// Status view textures, indexed by StatusTex.
	/// </summary>
	Texture2D[]			m_statusTex;
	CardData			m_statusCardData;
	string[]			m_statusViewTex = new string[(int)StatusTex.MAX];

	/// <summary>
	/// Icon textures of the page shown before the current one; they are destroyed at the start of
	/// the next load, so the textures still on screen during a slide stay alive.
	/// </summary>
	Texture2D[]			m_prevTex;
	/// <summary>
	/// Icon textures for the card rows of the current page, in the order those card rows appear,
	/// not by row index.
	/// </summary>
	Texture2D[]			m_curTex;

	/// <summary>
	/// Called with false when the opening scale finishes and with true when the screen closes.
	/// </summary>
	Action<bool>		m_iconListDisp;

	enum StatusTex {
		CARD = 0,
		BIG_IMAGE = 1,

		MAX = 2
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
	}

	/*
	* 初期化.
	*/
	public void initialize(int getCardNum, Texture2D[] _iconTexList, List<RewardData> _compData, List<RewardData> _incompData)
	{
		m_rewardCompData = _compData;
		m_rewardIncompData = _incompData;
		m_isDrawIncomplete = true;	// 未達成報酬を先に描画

		// 累計達成枚数
		m_getCountText.text = getCardNum.ToString();

		// リスト生成
		for (int i = 0; i < LIST_NUM; i++) {
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/PictBook/PictBookRewardList"));
			obj.transform.parent = m_listCtrl.transform;
			// Rows are stacked 90 units apart downward: y = 0, -90, -180, -270, -360.
			obj.transform.localPosition = new Vector3(0, i*-90, -10);
			obj.transform.localScale = Vector3.one;
			PictBookRewardList cs = (PictBookRewardList)obj.GetComponent(typeof(PictBookRewardList));
			cs.setPressedAction(OnPressedRewardCard);
			m_rewardList.Add(cs);
		}

		// These textures must belong to page one of the incomplete list, because setTopPage
		// indexes them right away.
		m_curTex = _iconTexList;
		setTopPage();

		// スケールエフェクトを適応
		m_scaleObject.transform.localScale = new Vector3(1, 0, 1);
		iTween.ScaleTo(m_scaleObject, iTween.Hash(
			"y", 1.0f, "islocal", true, "time", 0.1f,
			"oncomplete", "onAppearComplete", "oncompletetarget", gameObject,
			"easeType", iTween.EaseType.linear
		));
	}

	private void onAppearComplete()
	{
		if (m_iconListDisp != null) {
			m_iconListDisp(false);
		}
	}

	public void setIconDispDelegate(Action<bool> _delegate)
	{
		m_iconListDisp = _delegate;
	}

	// ページ数、リストをセット
	private void setTopPage()
	{
		// Also serves as the continuation after a list switch, so it resets to the first page of
		// whichever list is selected.
		m_curPage = 0;
		setPageText();
		setRewardList(0);

		// 報酬なし時の処理
		if (m_isDrawIncomplete) {
			if (m_rewardIncompData.Count <= 0) {
				m_notFoundText.gameObject.SetActive(true);
				m_notFoundText.text = GameString.GetString("COLLECT_REWARD_INCOMPLETE_NONE");
				m_notFoundText.Commit();
			} else {
				m_notFoundText.gameObject.SetActive(false);
			}
		} else {
			if (m_rewardCompData.Count <= 0) {
				m_notFoundText.gameObject.SetActive(true);
				m_notFoundText.text = GameString.GetString("COLLECT_REWARD_COMPLETE_NONE");
				m_notFoundText.Commit();
			} else {
				m_notFoundText.gameObject.SetActive(false);
			}
		}
		// Releases the lock taken by a list switch once the new list is drawn.
		m_isButtonLock = false;
	}

	// ページ数を設定
	private void setPageText()
	{
		List<RewardData> rewardList = m_isDrawIncomplete ? m_rewardIncompData : m_rewardCompData;
		// Integer division truncates toward zero: 0 rewards gives (-1)/5 + 1 = 1 page, 5 gives 1,
		// 6 gives 2, so an empty list still reads 1/1.
		m_maxPage = (rewardList.Count - 1) / LIST_NUM + 1;
		m_pageText.Text = string.Format("{0}/{1}", m_curPage + 1, m_maxPage);

		m_pageArrowRight.SetActive(m_curPage + 1 < m_maxPage);
		m_pageArrowLeft.SetActive(m_curPage > 0);
	}

	// ページ移動
	private void pageMove(int curPage, int nextPage)
	{
		m_nextPage = nextPage;
		// The slide-out starts only after the target page's icons have arrived, via
		// pageMoveAction.
		loadRewardIcon(m_nextPage, pageMoveAction);
	}

	private void pageMoveAction()
	{
		disappearPage("disappearPageComplete");
	}

	// ページ表示消失
	private void disappearPage(string complete)
	{
		iTween.MoveTo(m_listCtrl, iTween.Hash(
			"x", m_curPage < m_nextPage ? LIST_OUT_LEFT : LIST_OUT_RIGHT, "islocal", true, "time", LIST_MOVE_TIME,
			"oncomplete", complete, "oncompletetarget", gameObject,
			"easeType", iTween.EaseType.linear
		));
	}

	// ページ表示
	private void appearPage(string complete)
	{
		iTween.MoveTo(m_listCtrl, iTween.Hash(
			"x", 0f, "islocal", true, "time", LIST_MOVE_TIME,
			"oncomplete", complete, "oncompletetarget", gameObject,
			"easeType", iTween.EaseType.linear
		));
	}

	private void disappearPageComplete()
	{
		// Rows are refilled while off screen, then the list jumps to the opposite side so it
		// slides in from there.
		setRewardList(m_nextPage);
		m_listCtrl.transform.localPosition = new Vector3(m_curPage < m_nextPage ? LIST_OUT_RIGHT : LIST_OUT_LEFT, m_listCtrl.transform.localPosition.y, m_listCtrl.transform.localPosition.z);

		appearPage("appearPageComplete");
	}

	#region System
	// リストの表示を切り替え
	private void changePage(bool isIncomplete)
	{
		// Set before loading so loadRewardIcon reads the newly selected list.
		m_isDrawIncomplete = isIncomplete;
		m_nextPage = 0;
		loadRewardIcon(m_nextPage, setTopPage);
	}

	private void appearPageComplete()
	{
		// Committing the page here, after the slide-in, is what lets the direction checks above
		// see the old page.
		m_curPage = m_nextPage;
		setPageText();
		m_isButtonLock = false;
	}

	#endregion

	// リストにデータを適応
	private void setRewardList(int pageNo)
	{
		List<RewardData> rewardList = m_isDrawIncomplete ? m_rewardIncompData : m_rewardCompData;

		// Counts card rows only, so it indexes m_curTex in the same order loadRewardIcon queued
		// their image paths.
		int setRoute = 0;
		int topPos = pageNo * LIST_NUM;
		for (int i = 0; i < LIST_NUM; i++) {
			if (topPos + i < rewardList.Count) {
				RewardData data = rewardList[topPos+i];
				if (data.m_cardData != null) {
					m_rewardList[i].gameObject.SetActive(true);
					m_rewardList[i].setData(data.m_cardData, m_curTex[setRoute], data.m_rewardNum, data.m_rewardMainText, data.m_type, data.m_isAchieve);
					setRoute++;
				} else {
					m_rewardList[i].gameObject.SetActive(true);
					// Item rows get no texture and do not advance setRoute.
					m_rewardList[i].setData(data.m_cardData, null, data.m_rewardNum, data.m_rewardMainText, data.m_type, data.m_isAchieve);
				}
			} else {
				// Rows past the end are hidden; with 7 rewards, page 2 starts at index 5 and shows
				// rows 0 and 1 only.
				m_rewardList[i].gameObject.SetActive(false);
			}
		}
	}

	// 必要なテクスチャの読み込み
	private void loadRewardIcon(int pageNo, Action _act)
	{
		List<RewardData> rewardList = m_isDrawIncomplete ? m_rewardIncompData : m_rewardCompData;

		int topPos = pageNo * LIST_NUM;
		List<string> imageList = new List<string>();

		// Kept so the same continuation can be rerun on retry after a network error.
		m_loadTexAction = _act;

		// テクスチャ用意
		for (int i = 0; i < LIST_NUM; i++) {
			if (i + topPos < rewardList.Count) {
				if(rewardList[i+topPos].m_cardData != null) {
					imageList.Add(Utils.GetCardIconPath(rewardList[i + topPos].m_cardData.smallImg));
				}
			} else {
				// Entries are contiguous, so the first index past the end ends the scan.
				break;
			}
		}

		// 以前のテクスチャを破棄
		releaseOldTexture();

		if (imageList.Count > 0) {
			NetworkRequestManager.GetInstance().requestImagesByPath(imageList, loadRewardIconComplete, 0);
		} else {
			// A page with no card rows skips the request and completes at once with result 0 and
			// no textures.
			loadRewardIconComplete(0, null);
		}
	}

	// 以前のテクスチャを破棄
	private void releaseOldTexture()
	{
		if (m_prevTex != null) {
			Utils.DestroyTexture(ref m_prevTex);
			Resources.UnloadUnusedAssets();
		}
	}

	// 指定のページ読み込みが完了した
	private void loadRewardIconComplete(int result, Texture2D[] texList)
	{
		//通信エラー時
		if (result < 0)
		{
			// Yes retries the same page with the stored continuation; No just unlocks input and
			// leaves the current page shown.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				(int)DialogManager.TYPE_YESNO,
				result,
				delegate(int _result)
				{
					if (_result == (int)DialogManager.RESULT_YES)
					{
						loadRewardIcon(m_nextPage, m_loadTexAction);
					}
					else
					{
						m_isButtonLock = false;
					}
				}
			);
		}
		else
		{
			// 表示テクスチャ入れ替え
			m_prevTex = m_curTex;
			// The outgoing textures become m_prevTex rather than being destroyed, because the rows
			// still show them until they are redrawn.
			m_curTex = texList;

			if (m_loadTexAction != null) {
				m_loadTexAction();
				// Cleared so a later load cannot rerun a stale continuation.
				m_loadTexAction = null;
			}
		}
	}
	#region ボタンアクション
	private void OnChangeCompList(EX2D_Button button)
	{
		if (m_isButtonLock) return;
		m_isButtonLock = true;
		// Moves the check marker to 70 units left of the selected tab button.
		m_checkButton.transform.localPosition = new Vector3(m_compButton.transform.localPosition.x-70, m_checkButton.transform.localPosition.y, m_checkButton.transform.localPosition.z);
		changePage(false);
	}

	private void OnChangeIncompList(EX2D_Button button)
	{
		if (m_isButtonLock) return;
		m_isButtonLock = true;
		m_checkButton.transform.localPosition = new Vector3(m_incompButton.transform.localPosition.x-70, m_checkButton.transform.localPosition.y, m_checkButton.transform.localPosition.z);
		changePage(true);
	}

	private void OnNextPage(EX2D_Button button)
	{
		if (m_isButtonLock) return;
		if(m_curPage >= m_maxPage) return;
		m_isButtonLock = true;
		pageMove(m_curPage, m_curPage+1);
	}

	private void OnPrevPage(EX2D_Button button)
	{
		if (m_isButtonLock) return;
		if (m_curPage <= 0) return;
		m_isButtonLock = true;
		pageMove(m_curPage, m_curPage-1);
	}

	// 報酬カードをタップ
	private void OnPressedRewardCard(CardData data)
	{
		if (m_isButtonLock) return;
		m_isButtonLock = true;
		m_statusCardData = data;

		// Indices 0 and 1 match StatusTex.CARD and StatusTex.BIG_IMAGE, which bootCardStatusView
		// reads.
		m_statusViewTex[0] = Utils.GetBigCardImagePath(data.middleImg);
		m_statusViewTex[1] = Utils.GetBigCharaImagePath(data.bigImg);

		loadCardImage();
	}

	// ステータスビューを起動
	private void bootCardStatusView()
	{
		CardData data = m_statusCardData;
		m_statusObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
		m_statusObj.transform.parent = gameObject.transform;
		// z of -160 places the view in front of the list.
		m_statusObj.transform.localPosition = new Vector3(0f, 0f, -160f);
		m_statusObj.transform.localScale = Vector3.one;

		cardStatusView.SetupInfo info = new cardStatusView.SetupInfo();
		// The view shows the card at level 1 with its minimum HP and attack and no additions.
		info.lv_now = 1;
		info.lv_max = -1;
		info.exp_now = -1;
		info.exp_next = -1;
		info.hp		= data.minHealth;		// HP.
		info.atk	= data.minAttack;		// 攻撃.
		info.cost	= data.cost;		// Cost.
		info.cardNo = 0;
		info.elem	= data.attr;
		info.evolNum = data.evoNow;	// 進化	.
		info.evolMax = data.evoMax;	// 進化最大.
		info.name	= data.name;		// 名.
		info.card	= m_statusTex[(int)StatusTex.CARD];// カード.
		info.bigImage = m_statusTex[(int)StatusTex.BIG_IMAGE];		// スキル情報ビューでの画像.
		info.breedName = data.breedName;

		info.awakeSkillLevel 	= 0;		// 使用可能な覚醒スキルレベル.
		info.awakeSkills		= data.AwakeSkills;// 覚醒スキル配列.

		info.hpAddition = 0;		// 配合経験値によるHP変化.
		info.atkAddition = 0;		// 配合経験値による攻撃変化.
		info.costBoost = 0;			// RoBのコスト増加（合成強化で強化すると上がる想定）.
		// スキル 1, 2.
		if (data.answerSkillData != null) {	// アンサースキル名.
			info.skill_1		= data.answerSkillData.name;
			info.skill_1_detail = data.answerSkillData.text;
		} else {
			info.skill_1		= GameString.GetString("GACHA_SKILL_NONE");
			info.skill_1_detail = "";
		}
		if (data.spSkillData != null) {
			info.skill_2		= data.spSkillData.name;
			info.skill_2_detail = data.spSkillData.text;
			info.skill_2_timing = (int)data.spSkillData.timing;
		} else {
			info.skill_2		= GameString.GetString("GACHA_SKILL_NONE");
			info.skill_2_detail = "";
			info.skill_2_timing = 0;
		}

		info.race = 0;	//種族.
		m_statusObj.GetComponent<cardStatusView>().Setup(info, OnCardStatusViewCloseComplete, cardStatusView.TYPE.PICTBOOK, null);
	}

	// カードイメージの読み込み
	private void loadCardImage()
	{
		NetworkRequestManager.GetInstance().requestImagesByPath(m_statusViewTex, loadCardImageComplete, 0);
	}

	// カードイメージの読み込み完了
	private void loadCardImageComplete(int result, Texture2D[] texList)
	{
		//通信エラー時
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				(int)DialogManager.TYPE_YESNO,
				result,
				delegate(int _result)
				{
					if (_result == (int)DialogManager.RESULT_YES)
					{
						loadCardImage();
					}
				}
			);
		}
		else
		{
			// Textures arrive in request order, card image first and big image second.
			m_statusTex = texList;
			bootCardStatusView();
		}
	}

	// カードステータスビューが閉じられた
	private void OnCardStatusViewCloseComplete(int result)
	{
		Destroy(m_statusObj);
		// Input stays locked for the whole time the status view is open.
		m_isButtonLock = false;
	}

	// ×ボタン
	private void OnButtonClose(EX2D_Button button)
	{
		if (m_isButtonLock) return;

		// The lock stays set because the object is destroyed right after.
		m_isButtonLock = true;

		if (m_iconListDisp != null) {
			m_iconListDisp(true);
			m_iconListDisp = null;
		}
		Destroy(gameObject);
	}

	#endregion
}
