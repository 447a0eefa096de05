/*
 * Shows a paged reward list with two tabs, unachieved and achieved, using five reusable row
 * objects. Every page change or tab switch first loads the card icons for the target page over the
 * network. After that load, a tab switch redraws from page one, and a page change slides the old
 * page out, refills the rows and slides the new page in. Tapping a card row loads two larger
 * images and opens a card status view. One lock flag blocks all buttons while a load, slide or
 * status view is in progress.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LoginQuizRewaradWindow : MonoBehaviour {
	[SerializeField]
	private GameObject m_scaleObject;
	[SerializeField]
	private GameObject m_listCtrl;
	[SerializeField]
	private GameObject m_checkButton;
	[SerializeField]
	private SysFontText m_pageText;
	[SerializeField]
	private exSpriteFont m_getCountText;
	[SerializeField]
	private exSpriteFont m_notFoundText;
	[SerializeField]
	private GameObject m_pageArrowRight;
	[SerializeField]
	private GameObject m_pageArrowLeft;
	[SerializeField]
	private GameObject m_incompButton;
	[SerializeField]
	private GameObject m_compButton;

	/// <summary>
	/// Rows are created once, and each page shows entries offset = page * 5 through offset + 4.
	/// </summary>
	private static readonly int LIST_NUM = 5;			// リスト表示数
	private static readonly float LIST_MOVE_TIME = 0.2f;	// リスト送り時間
	/// <summary>
	/// Off-screen x positions used for page slides.
	/// </summary>
	private static readonly float LIST_OUT_RIGHT = 800f;
	private static readonly float LIST_OUT_LEFT = -800f;

	private List< LoginQuizRewardManager.RewardData> m_rewardCompData;
	private List< LoginQuizRewardManager.RewardData> m_rewardIncompData;
	/// <summary>
	/// True shows the unachieved list. Every page count, row fill and icon load reads the list
	/// selected by this flag.
	/// </summary>
	private bool m_isDrawIncomplete = true;
	/// <summary>
	/// The continuation to run after an icon load succeeds. It stays set across error retries so a
	/// retry resumes the same transition.
	/// </summary>
	private Action m_loadTexAction;
	private List< LoginQuizRewardListItem> m_rewardList = new List< LoginQuizRewardListItem>();
	private GameObject m_statusObj;
	/// <summary>
	/// Set by every button handler. It is cleared only by setTopPage, appearPageComplete, a
	/// cancelled error dialog or the status view closing, and OnButtonClose never clears it.
	/// </summary>
	private bool m_isButtonLock;
	private int m_curPage;
	private int m_nextPage;
	private int m_maxPage;
	private enum StatusTex : int {
		CARD = 0,
		BIG_IMAGE,
		MAX
	}
	private string[] m_statusViewTex = new string[(int)StatusTex.MAX];
	private Texture2D[] m_statusTex;
	private CardData m_statusCardData;
	/// <summary>
	/// Icon textures from the load before the current one. They are kept alive so the outgoing page
	/// can keep showing them while it slides out.
	/// </summary>
	private Texture2D[] m_prevTex;
	private Texture2D[] m_curTex;
	private Action<bool> m_iconListDisp;
	private Action m_onClose;

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// The caller supplies the first page's icons, so the opening page draws without a network
	/// load.
	/// </summary>
	public void initialize( int correctTotalNum, Texture2D[] _iconTexList, List< LoginQuizRewardManager.RewardData> _compData, List< LoginQuizRewardManager.RewardData> _incompData)
	{
		m_rewardCompData = _compData;
		m_rewardIncompData = _incompData;
		m_isDrawIncomplete = true;
		m_getCountText.text = correctTotalNum.ToString();
		for( int i=0; i<LIST_NUM; i++)
		{
			GameObject listItem = (GameObject)Instantiate( Resources.Load( "Prefabs/LoginQuiz/LoginQuizRewardListItem"));
			listItem.transform.parent = m_listCtrl.transform;
			listItem.transform.localPosition = new Vector3( 0f, i * -90f, -10f);
			listItem.transform.localScale = Vector3.one;
			LoginQuizRewardListItem obj = (LoginQuizRewardListItem)listItem.GetComponent( typeof( LoginQuizRewardListItem));
			obj.setPressedAction( this.OnPressedRewardCard);
			m_rewardList.Add( obj);
		}
		// These textures must line up with the card entries on page 0 of the unachieved list, in
		// the order that setRewardList uses them.
		m_curTex = _iconTexList;
		setTopPage();
		// Starts flattened on y and grows to full height over 0.1 s, then iTween calls
		// onAppearComplete on this object.
		m_scaleObject.transform.localScale = new Vector3( 1f, 0f, 1f);
		iTween.ScaleTo( m_scaleObject, iTween.Hash( "y", 1f, "islocal", true, "time", 0.1f, "oncomplete", "onAppearComplete", "oncompletetarget", this.gameObject, "easeType", iTween.EaseType.linear));
	}

	public void SetOnClose( Action onClose) {
		m_onClose = onClose;
	}

	// 表示完了時
	private void onAppearComplete()
	{
		// Passes false here when the window finishes opening; OnButtonClose passes true and then
		// drops the delegate.
		if ( m_iconListDisp != null) {
			m_iconListDisp( false);
		}
	}

	// アイコン表示コールバック設定
	public void setIconDispDelegate( Action<bool> _delegate)
	{
		m_iconListDisp = _delegate;
	}

	// 最初のページを表示
	private void setTopPage()
	{
		// Also the continuation after a tab switch's icon load, which is why it clears the button
		// lock at the end.
		m_curPage = 0;
		setPageText();
		setRewardList( m_curPage);
		if ( m_isDrawIncomplete )
		{
			if( m_rewardIncompData.Count <= 0 )
			{
				m_notFoundText.gameObject.SetActive( true );
				m_notFoundText.text = GameString.GetString( "COLLECT_REWARD_INCOMPLETE_NONE" );
				m_notFoundText.Commit();
			}
			else
			{
				m_notFoundText.gameObject.SetActive( false );
			}
		}
		else
		{
			if( m_rewardCompData.Count <= 0)
			{
				m_notFoundText.gameObject.SetActive( true );
				m_notFoundText.text = GameString.GetString( "COLLECT_REWARD_COMPLETE_NONE" );
				m_notFoundText.Commit();
			}
			else
			{
				m_notFoundText.gameObject.SetActive( false );
			}
		}
		m_isButtonLock = false;
	}
	// ページ表示
	 private void setPageText()
	{
		List< LoginQuizRewardManager.RewardData> a_tData = m_isDrawIncomplete ? m_rewardIncompData : m_rewardCompData;
		// C# integer division truncates toward zero, so 12 entries give 11 / 5 + 1 = 3 pages, and
		// an empty list gives -1 / 5 + 1 = 1 page.
		m_maxPage = ( a_tData.Count - 1 ) / LIST_NUM + 1;
		m_pageText.Text = string.Format( "{0}/{1}", m_curPage + 1, m_maxPage );
		m_pageArrowRight.SetActive( ( m_curPage + 1 < m_maxPage ) );
		m_pageArrowLeft.SetActive( ( m_curPage > 0 ) );
	}
	// ページ遷移開始
	private void pageMove( int curPage, int nextPage)
	{
		// The current page is not changed until the slide-in finishes, because the slide direction
		// compares m_curPage with m_nextPage.
		m_nextPage = nextPage;
		loadRewardIcon( m_nextPage, pageMoveAction);
	}
	// ページ遷移
	private void pageMoveAction()
	{
		disappearPage( "disappearPageComplete");
	}
	// ページ消去
	private void disappearPage( string complete)
	{
		// Going forward slides the list out to the left at -800, and going back slides it out to
		// the right.
		iTween.MoveTo( m_listCtrl, iTween.Hash( "x", ( m_curPage < m_nextPage ? LIST_OUT_LEFT : LIST_OUT_RIGHT ), "islocal", true, "time", LIST_MOVE_TIME, "oncomplete", complete, "oncompletetarget", gameObject, "easeType", iTween.EaseType.linear));
	}
	// ページ表示
	private void appearPage( string complete)
	{
		iTween.MoveTo( m_listCtrl, iTween.Hash( "x", 0f, "islocal", true, "time", LIST_MOVE_TIME, "oncomplete", complete, "oncompletetarget", gameObject, "easeType", iTween.EaseType.linear));
	}
	// 消去完了
	private void disappearPageComplete()
	{
		// 次のページを設定
		setRewardList( m_nextPage);
		// Places the new page on the opposite side before it slides in: going forward it starts at
		// +800 and moves to 0.
		m_listCtrl.transform.localPosition = new Vector3( ( m_curPage < m_nextPage ? LIST_OUT_RIGHT : LIST_OUT_LEFT ), m_listCtrl.transform.localPosition.y, m_listCtrl.transform.localPosition.z);
		appearPage( "appearPageComplete");
	}
	// 完了済み・未完済みリスト切り替え
	private void changePage( bool isIncomplete)
	{
		m_isDrawIncomplete = isIncomplete;
		// 最初のページを先に読み込む
		m_nextPage = 0;
		loadRewardIcon( m_nextPage, setTopPage);
	}
	// ページ表示完了
	private void appearPageComplete()
	{
		m_curPage = m_nextPage;
		setPageText();
		m_isButtonLock = false;
	}
	// 報酬リスト設定
	private void setRewardList( int pageNo)
	{
		List< LoginQuizRewardManager.RewardData> a_tData = m_isDrawIncomplete ? m_rewardIncompData : m_rewardCompData;
		// Advances only for entries with card data, which matches loadRewardIcon queueing URLs
		// only for card entries in the same order. Example: entries card, crystal, card use
		// textures 0 and 1.
		int textureNo = 0;
		int offset = pageNo * LIST_NUM;
		for( int i=0; i<LIST_NUM; ++i)
		{
			if( offset + i < a_tData.Count)
			{
				LoginQuizRewardManager.RewardData rewardData = a_tData[ offset + i];
				if( rewardData.m_cardData != null)
				{
					m_rewardList[ i].gameObject.SetActive( true );
					m_rewardList[ i].setData( rewardData.m_cardData, m_curTex[ textureNo ], rewardData.m_rewardNum,rewardData.m_rewardMainText, rewardData.m_type, rewardData.m_isAchieve);
					textureNo++;
				}
				else
				{
					m_rewardList[ i].gameObject.SetActive( true );
					m_rewardList[ i].setData( rewardData.m_cardData, null, rewardData.m_rewardNum,rewardData.m_rewardMainText, rewardData.m_type, rewardData.m_isAchieve);
				}
			}
			else
			{
				// Rows past the end of the list are hidden, so a last page with 2 entries shows 2
				// rows.
				m_rewardList[ i ].gameObject.SetActive( false );
			}
		}
	}
	// アイコンテクスチャロード開始
	private void loadRewardIcon( int pageNo, Action _act)
	{
		List< LoginQuizRewardManager.RewardData> a_tData = m_isDrawIncomplete ? m_rewardIncompData : m_rewardCompData;
		int offset = pageNo * LIST_NUM;
		List<string> _urlList = new List<string>();
		m_loadTexAction = _act;
		for ( int i=0; i<LIST_NUM; ++i) {
			if ( offset + i < a_tData.Count) {
				if ( a_tData[ offset + i].m_cardData != null) {
					_urlList.Add( Utils.GetCardIconPath( a_tData[ offset + i].m_cardData.smallImg));
				}
			}
		}
		// Frees the set from two loads back before the new request. The current set becomes
		// m_prevTex once the load succeeds.
		releaseOldTexture();
		if ( _urlList.Count > 0) {
			NetworkRequestManager.GetInstance().requestImagesByPath( _urlList, loadRewardIconComplete);
		} else {
			// ロードする必要なし
			loadRewardIconComplete( 0, null);
		}
	}
	// テクスチャを手放す
	private void releaseOldTexture()
	{
		if ( m_prevTex != null) {
			Utils.DestroyTexture( ref m_prevTex);
			Resources.UnloadUnusedAssets();
		}
	}
	// アイコンロード完了
	private void loadRewardIconComplete(int result, Texture2D[] texList)
	{
		// Choosing yes (result 1) retries the same page with the saved continuation; any other
		// choice only unlocks the buttons.
		if (result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, result, (_result) => {
				if ( _result == 1 ) {
					loadRewardIcon( m_nextPage, m_loadTexAction);
				}
				else
				{
					m_isButtonLock = false;
				}
			});
		} else {
			// Rotates the texture sets so the previous set survives until the next load.
			m_prevTex = m_curTex;
			m_curTex = texList;
			// 画像のロード要求を受けて遷移を計設定している場合
			if ( m_loadTexAction != null) {
				m_loadTexAction();
				m_loadTexAction = null;
			}
		}
	}
	// 完了済みリスト表示ボタン
	private void OnChangeCompList( EX2D_Button button)
	{
		if ( m_isButtonLock) return;
		m_isButtonLock = true;
		// Moves the check marker to 70 units left of the selected tab button.
		m_checkButton.transform.localPosition = new Vector3( m_compButton.transform.localPosition.x - 70f, m_checkButton.transform.localPosition.y, m_checkButton.transform.localPosition.z);
		changePage( false );
	}
	// 未達成リスト表示ボタン
	private void OnChangeIncompList( EX2D_Button button)
	{
		if ( m_isButtonLock) return;
		m_isButtonLock = true;
		m_checkButton.transform.localPosition = new Vector3( m_incompButton.transform.localPosition.x - 70f, m_checkButton.transform.localPosition.y, m_checkButton.transform.localPosition.z);
		changePage( true );
	}
	// 次ページボタン
	private void OnNextPage( EX2D_Button button)
	{
		if ( m_isButtonLock) return;
		// The right arrow is shown only while m_curPage + 1 < m_maxPage.
		if ( m_curPage >= m_maxPage) return;
		m_isButtonLock = true;
		pageMove( m_curPage, m_curPage + 1);
	}
	// 前ページボタン
	private void OnPrevPage( EX2D_Button button)
	{
		if ( m_isButtonLock ) return;
		if ( m_curPage <= 0 ) return;
		m_isButtonLock = true;
		pageMove( m_curPage, m_curPage - 1);
	}
    // 報酬アイコンタップ時
	private void OnPressedRewardCard( CardData data)
	{
		if ( m_isButtonLock) return;
		m_isButtonLock = true;
		m_statusCardData = data;
		// Rarity 9 or higher selects a different card image path and also sets isExtra in the
		// status view setup.
		if ( data.rarity >= 9 )
		{
			m_statusViewTex[ 0 ] = Cards.GetExtraImagePath( data.middleImg );
		}
		else
		{
			m_statusViewTex[ 0 ] = Utils.GetBigCardImagePath( data.middleImg );
		}

		// Slots 0 and 1 follow the StatusTex order, so the loaded array is read back by CARD and
		// BIG_IMAGE.
		m_statusViewTex[ 1 ] = Utils.GetBigCharaImagePath( data.bigImg );
		loadCardImage();
	}
	// カードステータスビュー制御
	private void bootCardStatusView()
	{
		CardData statusCardData = m_statusCardData;
		m_statusObj = (GameObject)Instantiate( Resources.Load( "Prefabs/Card/cardstatusview"));
		m_statusObj.transform.parent = gameObject.transform;
		m_statusObj.transform.localPosition = new Vector3( 0f, 0f, -80f);
		m_statusObj.transform.localScale = Vector3.one;
		cardStatusView.SetupInfo setupData = new cardStatusView.SetupInfo();
		// Shows the card at level 1 with its minimum health and attack, and with no additions or
		// boosts.
		setupData.lv_now = 1;
		setupData.lv_max = -1;
		setupData.exp_now = -1;
		setupData.exp_next = -1;
		setupData.hp = statusCardData.minHealth;
		setupData.atk = statusCardData.minAttack;
		setupData.cost = statusCardData.cost;
		setupData.cardNo = 0;
		setupData.elem = statusCardData.attr;
		setupData.evolNum = statusCardData.evoNow;
		setupData.evolMax = statusCardData.evoMax;
		setupData.name = statusCardData.name;
		setupData.card = m_statusTex[ (int)StatusTex.CARD ];
		setupData.bigImage = m_statusTex[ (int)StatusTex.BIG_IMAGE ];
		setupData.breedName = statusCardData.breedName;
		setupData.awakeSkillLevel = 0;
		setupData.awakeSkills = statusCardData.AwakeSkills;
		setupData.hpAddition = 0;
		setupData.atkAddition = 0;
		setupData.costBoost = 0;
		setupData.rarity = statusCardData.rarity;
		setupData.isExtra = ( statusCardData.rarity >= 9 );

		// Each missing skill shows a localized placeholder name with an empty detail.
		if ( statusCardData.answerSkillData != null )
		{
			setupData.skill_1 = statusCardData.answerSkillData.name;
			setupData.skill_1_detail = statusCardData.answerSkillData.text;
		}
		else
		{
			setupData.skill_1 = GameString.GetString( "GACHA_SKILL_NONE" );
			setupData.skill_1_detail = string.Empty;
		}
		if ( statusCardData.spSkillData != null )
		{
			setupData.skill_2 = statusCardData.spSkillData.name;
			setupData.skill_2_detail = statusCardData.spSkillData.text;
			setupData.skill_2_timing = (int)statusCardData.spSkillData.timing;
		}
		else
		{
			setupData.skill_2 = GameString.GetString( "GACHA_SKILL_NONE" );
			setupData.skill_2_detail = string.Empty;
			setupData.skill_2_timing = 0;
		}
		setupData.race = 0;
		// The close delegate destroys this view and releases the button lock.
		m_statusObj.GetComponent<cardStatusView>().Setup( setupData, new cardStatusView.OnCloseCompleteDelegate( OnCardStatusViewCloseComplete), cardStatusView.TYPE.PICTBOOK);
	}
	// CardStatusViewのテクスチャ
	private void loadCardImage()
	{
		// The same path array is requested again on every retry.
		NetworkRequestManager.GetInstance().requestImagesByPath( m_statusViewTex,
																 loadCardImageComplete );
	}
	// CardStatusViewのテクスチャロード完了
	private void loadCardImageComplete( int result, Texture2D[] texList)
	{
		if( result < 0 )
		{
			// Cancelling the retry unlocks the buttons, as with the icon load.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, result, (_result) => {
				if ( _result == 1 ) {
					loadCardImage();
				}
				else
				{
					m_isButtonLock = false;
				}
			});
		}
		else
		{
			m_statusTex = texList;
			bootCardStatusView();
		}
	}
	// CardStatusView閉じた
	private void OnCardStatusViewCloseComplete(int result)
	{
		// Once the view opened, the lock set on tap is released here, after the view closes.
		Destroy(m_statusObj);
		m_isButtonLock = false;
	}
	// 戻る
	private void OnButtonClose( EX2D_Button button)
	{
		if ( m_isButtonLock ) {
			return;
		}
		m_isButtonLock = true;
		// Each callback runs at most once, because it is nulled after being invoked.
		if ( m_iconListDisp != null) {
			m_iconListDisp( true);
			m_iconListDisp = null;
		}
		if ( m_onClose != null) {
			m_onClose();
			m_onClose = null;
		}
	}
}
