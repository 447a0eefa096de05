/*
 * Shows the card collection as a paged grid of 5 by 5 card icons, paged by buttons, by horizontal
 * swipes or by a page-number dialog, and opens a detail view when an icon is tapped. preLoad asks
 * the server for the card list, completeLoadList stores it and works out the page count,
 * loadCardTexture fetches the small images of collected cards on page 0, and firstLoadFinish fills
 * the grid and marks loading as finished. Two icon containers take turns on screen: the target
 * page is drawn into the right one and slid in with iTween, then copied into the left one and both
 * snap back. m_buttonLock is set for each network or slide step and cleared when it ends or fails,
 * so input never overlaps a step. Reward data is fetched only when asked for, split into achieved
 * and unachieved lists, and handed to a reward menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class PictBookCardList : IPictBookScene
{
    public enum SortType
    {
        ID = 0,
    }

    /// <summary>
    /// Returns the list object itself, so changes the caller makes show up on this screen.
    /// </summary>
    public List<PictBookCardData> Debug_getCardList() { return(m_cardList); }

    /// <summary>
    /// Indexes the two-image array requested for the detail view. MAX sizes that request and is the
    /// least length accepted back.
    /// </summary>
    private enum CardImage
    {
        CARD = 0,
        BIG,
        MAX
    }

    static readonly int ICON_WIDTH = 5;
    static readonly int ICON_HEIGHT = 5;
    /// <summary>
    /// 25 icons per page; icon i on page p shows card p*25+i, in row-major order.
    /// </summary>
    static readonly int ICON_PAGE_MAX = ICON_WIDTH * ICON_HEIGHT;
    /// <summary>
    /// Icon at column x, row y sits at (90x, -104y), so rows go downward; for example x=2, y=3
    /// gives (180, -312).
    /// </summary>
    static readonly float ICON_OFFSET_X = 90.0f;
    static readonly float ICON_OFFSET_Y = -104.0f;
    static readonly float ICON_MOVE_TIME = 0.2f;
    /// <summary>
    /// A horizontal drag longer than this turns the page, and a release closer than this to the
    /// press point counts as a tap.
    /// </summary>
    static readonly float SWIPE_LENGTH = 40.0f;

    [SerializeField]
    GameObject m_iconCtrlLeft;
    [SerializeField]
    GameObject m_iconCtrlRight;
    [SerializeField]
    GameObject m_arrowRight;
    [SerializeField]
    GameObject m_arrowLeft;
    [SerializeField]
    GameObject m_moveTop;
    [SerializeField]
    GameObject m_moveLast;
    [SerializeField]
    EX2D_Button m_swipeCtrl;

    [SerializeField]
    exSpriteFont m_pageText;
    [SerializeField]
    exSpriteFont m_maxCardText;
    [SerializeField]
    exSpriteFont m_getCardText;

    /// <summary>
    /// m_cardList holds the full catalog, collected or not; m_cardCount is the collected count;
    /// m_rewardList holds rewards shown one dialog at a time after fade-in, and m_rewardNo indexes
    /// the next one.
    /// </summary>
    List<PictBookCardData> m_cardList;
    List<PictBookRewardData> m_rewardList;
    private int m_cardCount;
    private int m_rewardNo;

    // カードアイコンリスト
    List<GameObject> m_leftIconObj = new List<GameObject>();
    List<GameObject> m_rightIconObj = new List<GameObject>();

    // ページ関係
    private int m_prevPage;         //読み込み済みの前ページ
    private int m_curPage;          //現在のページ
    private int m_maxPage;          //最大ページ
    private int m_nextPage;         //次のページ
    private int m_loadPageNo;       //読み込み中ページ
    
    // 参照カード
    private int m_viewCardID;
    /// <summary>
    /// The two textures of the open detail view; dropped when another icon is tapped.
    /// </summary>
    private Texture2D[] m_viewTexture;

    private bool m_buttonLock;

    // ソートデータ
    private SortType m_sortType;

    // ステータスビュー
    private GameObject m_statusObj;

    // 他画面に飛んだ後呼ぶ関数
    private System.Action m_loadTextureAction;
    private System.Action m_loadRewardAction;


    /// <summary>
    /// m_arrivePos is the on-screen spot and m_leaveRightPos the off-screen right spot, read from
    /// where the two containers start. For example, arrive.x -200 and leaveRight.x 440 give
    /// leaveLeft.x -640.
    /// </summary>
    private Vector3 m_arrivePos;
    private Vector3 m_leaveLeftPos;
    private Vector3 m_leaveRightPos;

    // スワイプ関係
    private bool m_isSwipe;
    private bool m_iconTouch;
    private Vector3 m_swipePressPos;

    /// <summary>
    /// Card id of the icon that got the last press, compared on release so a tap must start and end
    /// on the same icon.
    /// </summary>
    private int m_pressID;

    // 報酬関係
    List<PictBookReward.RewardData> m_rewardDataList = new List<PictBookReward.RewardData>();
    List<PictBookReward.RewardData> m_rewardCompList = new List<PictBookReward.RewardData>();
    List<PictBookReward.RewardData> m_rewardIncompList = new List<PictBookReward.RewardData>();

    /// <summary>
    /// Textures for at most five of the first unachieved rewards, passed to the reward menu; null
    /// when none of them is a card.
    /// </summary>
    Texture2D[] m_topRewardTexList = null;


    /// <summary>
    /// Stores the slide positions from the containers' starting places and builds two full grids of
    /// icons, one per container.
    /// </summary>
    public override void initialize()
    {
        // カードアイコンは左右に別れて動く。
        m_arrivePos = m_iconCtrlLeft.transform.localPosition;
        m_leaveRightPos = m_iconCtrlRight.transform.localPosition;
        m_leaveLeftPos = new Vector3(m_arrivePos.x - m_leaveRightPos.x, m_arrivePos.y, m_leaveRightPos.z);

        for (int y = 0; y < ICON_HEIGHT; y++)
        {
            for (int x = 0; x < ICON_WIDTH; x++)
            {
                // Each cell gets one icon under each container at the same local position, so both
                // containers lay out identical grids.
                GameObject leftIcon = (GameObject)Instantiate(Resources.Load("Prefabs/PictBook/PictBookCardIcon"));
                GameObject rightIcon = (GameObject)Instantiate(Resources.Load("Prefabs/PictBook/PictBookCardIcon"));

                leftIcon.transform.parent = m_iconCtrlLeft.transform;
                leftIcon.transform.localPosition = new Vector3(ICON_OFFSET_X * x, ICON_OFFSET_Y * y, -1.0f);
                leftIcon.transform.localScale = Vector3.one;

                rightIcon.transform.parent = m_iconCtrlRight.transform;
                rightIcon.transform.localPosition = new Vector3(ICON_OFFSET_X * x, ICON_OFFSET_Y * y, -1.0f);
                rightIcon.transform.localScale = Vector3.one;

                // リストに追加
                m_leftIconObj.Add(leftIcon);
                m_rightIconObj.Add(rightIcon);
            }
        }

        // ページ初期化
        setPageData(0);
    }

    /// <summary>
    /// Marks the scene as loading; firstLoadFinish sets it back to IDLE once page 0 is drawn.
    /// </summary>
    public override void preLoad()
    {
        m_loadState = LoadState.LOADING;

        // カード一覧のリクエストを出す
        reqLoadCardList();
    }

    public override void onFadeInComplete()
    {
        // Opens only the first reward dialog; each dialog opens the next one when it closes.
        if (m_rewardList.Count > 0)
        {
            // 報酬ダイアログを表示
            openRewardDialog();
        }

        // The lock set by reqLoadCardList holds until the screen has faded in.
        m_buttonLock = false;
    }

    /// <summary>
    /// Passed to the reward menu so it can hide and show both icon containers.
    /// </summary>
    public void setDispIcon( bool isDisp )
    {
        m_iconCtrlLeft.SetActive(isDisp);
        m_iconCtrlRight.SetActive(isDisp);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// ページ送りできる場合はページを送る。
    /// </summary>
    private void movePage( int curPage, int nextPage )
    {
        // Moving to the page already shown returns before the lock is taken.
        if (curPage == nextPage) { return; }

        // ボタンロック
        m_buttonLock = true;

        // ページ情報更新。遷移と同時に更新
        m_nextPage = nextPage;

        // カードテクスチャ解放
        if( m_curPage != m_prevPage )
        {
            releaseOldTexture( m_prevPage );
            Resources.UnloadUnusedAssets();
        }

        // ページを送る
        moveCardIconList();
    }

    /// <summary>
    /// カードリストで使用しているページ情報を現在のページに更新する
    /// </summary>
    private void setPageData( int pageNo )
    {
        m_prevPage = m_curPage;
        m_curPage = pageNo;
        // For example, page index 2 of 7 shows "3/7".
        m_pageText.text = (m_curPage + 1).ToString() + "/" + m_maxPage;

        // On the first page the back and top buttons hide; on the last page the next and last
        // buttons hide.
        m_arrowLeft.SetActive( m_curPage > 0 );
        m_arrowRight.SetActive( m_curPage < m_maxPage-1 );
        m_moveTop.SetActive( m_curPage > 0 );
        m_moveLast.SetActive( m_curPage < m_maxPage - 1 );
    }

    /// <summary>
    /// カードアイコンリストのページを送る。
    /// </summary>
    private void moveCardIconList()
    {
        //どちらかを必ず画面内に表示するのでオーダーを弄らなくていいように左右決める
        GameObject useObj = m_iconCtrlLeft;
        // The left container always leaves and the right container, filled with the target page,
        // always arrives; only the side each moves from changes. Going forward the right one comes
        // in from the right and the left one exits left; going back it is mirrored. A jump to the
        // top or last page uses the same single slide.
        GameObject hideObj = m_iconCtrlRight;
        Vector3 hidePos;
        if (m_curPage < m_nextPage)
        {
            hideObj.transform.localPosition = m_leaveRightPos;
            hidePos = m_leaveLeftPos;
        }
        else
        {
            hideObj.transform.localPosition = m_leaveLeftPos;
            hidePos = m_leaveRightPos;
        }

        // 隠してるリスト作成
        updateIconObject( m_rightIconObj, m_nextPage * (ICON_WIDTH * ICON_HEIGHT) );

        useObj.transform.localPosition = m_arrivePos;

        //移動させるときのタイミングが悪いと連続で動かそうとして不具合が起きるのでその対策
        iTween.MoveTo(useObj, iTween.Hash("x", hidePos.x, "islocal", true, "time", ICON_MOVE_TIME, "easeType", iTween.EaseType.linear));
        // Both tweens share the same time, but only the incoming one calls onListMoveComplete on
        // this object.
        iTween.MoveTo(hideObj, iTween.Hash("x", m_arrivePos.x, "islocal", true, "time", ICON_MOVE_TIME, "oncomplete", "onListMoveComplete", "oncompletetarget", gameObject, "easeType", iTween.EaseType.linear));
    }

    /// <summary>
    /// Copies the target page into the left container and swaps the containers back, so the screen
    /// looks the same while the left one is again the visible grid. It then updates the page state,
    /// starts the page's image loads without a follow-up, and unlocks input.
    /// </summary>
    private void onListMoveComplete()
    {
        // 中央のやつ更新
        updateIconObject( m_leftIconObj, m_nextPage * (ICON_WIDTH * ICON_HEIGHT) );

        // 位置を初期に戻す
        m_iconCtrlLeft.transform.localPosition = m_arrivePos;
        m_iconCtrlRight.transform.localPosition = m_leaveRightPos;

        // ページ更新
        setPageData(m_nextPage);

        loadCardTexture( m_nextPage, null );

        m_buttonLock = false;
        m_loadState = LoadState.IDLE;
    }

    /// <summary>
    /// カード一覧を要求する。
    /// </summary>
    private void reqLoadCardList()
    {
        // ボタンロック
        m_buttonLock = true;

        // The lock set above is released in onFadeInComplete, not here.
        loadCardList();
    }

    /// <summary>
    /// カードリストをリクエストし読み込む。
    /// </summary>
    private void loadCardList()
    {
        // A failed request retries through networkFatalError by calling this again, which leaves
        // the lock untouched.
        NetworkRequestManager.GetInstance().requestPictBookCardList(completeLoadList);
    }

    private void completeLoadList(int result, int cardCount, List<PictBookCardData> cardList, List<PictBookRewardData> rewardList)
    {
        if (result < 0)
        {
            networkFatalError(result, () => { loadCardList(); });
            return;
        }

        m_cardCount = cardCount;
        m_cardList = cardList;
        m_rewardList = rewardList;

        // カード枚数テキスト初期化
        m_maxCardText.text = m_cardList.Count.ToString();
        m_getCardText.text = m_cardCount.ToString();

        // 最大ページ取得。端数がある場合は切り上げ
        m_maxPage = (m_cardList.Count-1) / (ICON_WIDTH * ICON_HEIGHT)+1;

        // ページを戻す
	    setPageData(0);     //一番最初は先頭にいるんだし、先頭に戻したい
        // firstLoadFinish runs once page 0's images are in, or at once if page 0 has no collected
        // card.
        loadCardTexture( 0, firstLoadFinish );

        //プレイヤーのカードコンプリート数をセットしてアチーブメントチェック
        EL_Singleton<AchievementManager>.GetInstance().UnlockPictBookAchievement(cardCount);
    }

    /// <summary>
    /// カードのテクスチャを読み込み設定する
    /// </summary>
    private void loadCardTexture( int pageNo, System.Action _action )
    {
        List<string> loadNameList = new List<string>();

        int cardIconIndex = pageNo * ICON_PAGE_MAX;
        m_loadPageNo = pageNo;

        m_loadTextureAction = _action;
        

        for (int i = 0; i < ICON_PAGE_MAX; ++i)
        {
            if ( (cardIconIndex+i < m_cardList.Count) && (m_cardList[cardIconIndex+i].collectStatus) )
            {
                loadNameList.Add(Utils.GetCardIconPath(m_cardList[cardIconIndex+i].smallImg));
            }
        }

        if (loadNameList.Count > 0)
        {
            // Images come in one by one through completeSingleTexture, then completeLoadTexture
            // runs once for the batch. The paging handlers cancel this successive request before
            // they move.
            NetworkRequestManager.GetInstance().requestImagesByPathSuccessively(loadNameList.ToArray(), new NetworkRequestManager.RecievedAllTextures(completeLoadTexture), completeSingleTexture);
        }
        else
        {
            completeLoadTexture(0, null);
        }
    }

    /// <summary>
    /// index counts only collected cells, so the loop counts collected cells until it reaches
    /// index. For example, if cells 0 and 2 are collected and cell 1 is not, index 1 lands in cell
    /// 2. The icon is drawn into the left container, the visible one.
    /// </summary>
    private void completeSingleTexture(int index, Texture2D tex)
    {
        int cardIconIndex = m_loadPageNo * ICON_PAGE_MAX;
        int loadCount = 0;

        for (int i = 0; i < ICON_PAGE_MAX; ++i)
        {
            if ((cardIconIndex + i < m_cardList.Count) && (m_cardList[cardIconIndex + i].collectStatus))
            {
                if (loadCount == index)
                {
                    m_cardList[cardIconIndex + i].smallTexture = tex;
                    PictBookCardIcon icon = (PictBookCardIcon)m_leftIconObj[i].GetComponent(typeof(PictBookCardIcon));
                    PictBookCardData card = m_cardList[cardIconIndex + i];
                    icon.setCard(card.collectID, card.cardId, card.smallTexture, card.attr, card.race != 0, (Consts.RARITY)card.rarity);
                    break;
                }
                loadCount++;
            }
        }
    }

    private void completeLoadTexture(int result, Texture2D[] texList)
    {
        // Failure retries the whole page with the same follow-up; the follow-up is cleared after
        // it runs, so it fires once.
        if (result < 0)
        {
            networkFatalError(result, () => { loadCardTexture(m_loadPageNo, m_loadTextureAction); });
            return;
        }

        if (m_loadTextureAction != null)
        {
            m_loadTextureAction();
            m_loadTextureAction = null;
        }
    }

    /// <summary>
    /// 指定ページのカードテクスチャを解放する。
    /// </summary>
    private void releaseOldTexture(int releasePageNo)
    {
        // Drops the small textures of collected cards on that page and stops at the end of the
        // list; movePage then calls UnloadUnusedAssets.
        int cardIconIndex = releasePageNo * ICON_PAGE_MAX;

        for (int i = 0; i < ICON_PAGE_MAX; ++i)
        {
            if (cardIconIndex + i < m_cardList.Count)
            {
                PictBookCardData card = m_cardList[cardIconIndex + i];

                if (card.collectStatus)
                {
                    card.smallTexture = null;
                }
            }
            else
            {
                break;
            }
        }
    }

    private void loadRewardData(System.Action _act)
    {
        // Stored both for retries and to run after the reward textures load.
        m_loadRewardAction = _act;

        NetworkRequestManager.GetInstance().requestPictBookReward(loadRewardDataComplete);
    }

    private void loadRewardDataComplete(int result, List<PictBookRewardData> rewardList)
    {
        // Yes retries with the stored follow-up; any other answer unlocks input and the reward
        // menu does not open.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result,
                _result =>
                {
                    if (_result == (int)DialogManager.RESULT_YES)
                    {
                        loadRewardData(m_loadRewardAction);
                    }
                    else
                    {
                        m_buttonLock = false;
                    }
                }
                );

            return;
        }

        // Cleared first so repeated visits to the reward page do not pile up entries.
        m_rewardDataList.Clear();
        for (int i = 0; i < rewardList.Count; ++i)
        {
            PictBookReward.RewardData data = new PictBookReward.RewardData();

            data.m_cardData = rewardList[i].cardData;
            data.m_isAchieve = rewardList[i].isGetReward;
            data.m_rewardNum = rewardList[i].cardCount;
            data.m_rewardMainText = rewardList[i].mainText;

            // サブイベントがあったらここに書く
            data.m_rewardSubText = string.Empty;

            data.m_type = getRewardType(rewardList[i]);

            m_rewardDataList.Add(data);
        }

        decompRewardList();

        // 達成済みリストの表示用カードのテクスチャを読み込む
        loadTopRewardTexture();
    }

    /// <summary>
    /// 受け取ったデータのタイプを判別する。
    /// </summary>
    private PictBookReward.RewardData.Type getRewardType( PictBookRewardData data )
    {
        // Checked in this order, so a reward with both a card and crystals counts as CARD. A
        // reward with none of them is logged and treated as MONEY.
        if( data.cardData != null ) { return(PictBookReward.RewardData.Type.CARD); }
        if( data.rewardCrystal > 0 ) { return(PictBookReward.RewardData.Type.CRYSTAL); }
        if( data.rewardFriendPt > 0 ) { return(PictBookReward.RewardData.Type.MATE); }
        if( data.rewardGoldPt > 0 ) { return(PictBookReward.RewardData.Type.MONEY); }

        Debug.LogError("Unknown Reward Type! ID:" + data.id);
        return(PictBookReward.RewardData.Type.MONEY);
    }

    // 達成済み未達成に分ける
    private void decompRewardList()
    {
        m_rewardCompList.Clear();
        m_rewardIncompList.Clear();

        foreach (PictBookReward.RewardData reward in m_rewardDataList)
        {
            if (reward.m_isAchieve)
            {
                m_rewardCompList.Add(reward);
            }
            else
            {
                m_rewardIncompList.Add(reward);
            }
        }
    }

    /// <summary>
    /// 未達成報酬の先頭カードのテクスチャを取得してくる
    /// </summary>
    private void loadTopRewardTexture()
    {
        // Only card rewards add a path, so the texture list can be shorter than the rewards
        // checked and not line up with their indices. For example, if rewards 1 and 3 of the first
        // five are cards, texture 0 belongs to reward 1.
        List<string> loadNameList = new List<string>();

        for( int i = 0; i < 5 && i < m_rewardIncompList.Count; ++i )
        {
            if( m_rewardIncompList[i].m_cardData != null )
            {
                loadNameList.Add(Utils.GetCardIconPath(m_rewardIncompList[i].m_cardData.smallImg));
            }
        }

        if (loadNameList.Count > 0)
        {
            NetworkRequestManager.GetInstance().requestImagesByPath(loadNameList, new NetworkRequestManager.RecievedAllTextures(loadTopRewardTextureComplete));
        }
        else
        {
            loadTopRewardTextureComplete(0, null);
        }
    }

    private void loadTopRewardTextureComplete( int result, Texture2D[] texList )
    {
        // Yes reruns only the texture step, keeping the reward lists already built; any other
        // answer unlocks input.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result,
                _result =>
                {
                    if (_result == (int)DialogManager.RESULT_YES)
                    {
                        loadTopRewardTexture();
                    }
                    else
                    {
                        m_buttonLock = false;
                    }
                }
                );
            return;
        }


        m_topRewardTexList = texList;

        // Normally bootRewardDialog, passed in by OnRewardPage.
        if (m_loadRewardAction != null)
        {
            m_loadRewardAction();
            m_loadRewardAction = null;
        }
    }

    /// <summary>
    /// Fills the visible grid with page 0; setting IDLE ends the loading that preLoad started.
    /// </summary>
    private void firstLoadFinish()
    {
        updateIconObject( m_leftIconObj, 0 );

        m_loadState = LoadState.IDLE;
    }
    

    /// <summary>
    /// カード達成時のポップアップを呼ぶ。
    /// </summary>
    private void openRewardDialog()
    {
        // Title and message come from the reward at m_rewardNo; the close handler advances it and
        // opens the next, so dialogs appear in list order one at a time.
        string title = string.Format(GameString.GetString("COLLECT_REWARD_TITLE"), m_rewardList[m_rewardNo].cardCount);
        string message = string.Format(GameString.GetString("COLLECT_REWARD_MESSAGE"), m_rewardList[m_rewardNo].mainText);

        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, message);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
            (int result) =>
            {
                m_rewardNo++;

                if (m_rewardNo < m_rewardList.Count)
                {
                    openRewardDialog();
                }            
            }
            );

        // Each reward dialog plays the sound and spawns the particle effect again.
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.GreetingAll);
        Instantiate( Resources.Load("Prefabs/Quest/QuestClearPresentParticle") );
    }

    private void bootRewardDialog()
    {
        // Placed in front of the grid at z -360, as a child of this object.
        GameObject rewardObj = (GameObject)Instantiate(Resources.Load("Prefabs/PictBook/PictBookRewardMenu"));
        rewardObj.transform.parent = gameObject.transform;
        rewardObj.transform.localPosition = new Vector3(0.0f, 0.0f, -360.0f);
        rewardObj.transform.localScale = Vector3.one;

        PictBookReward reward = (PictBookReward)rewardObj.GetComponent(typeof(PictBookReward));
        reward.initialize(m_cardCount, m_topRewardTexList, m_rewardCompList, m_rewardIncompList);
        // The menu gets setDispIcon so it can hide the grid while it is shown.
        reward.setIconDispDelegate(setDispIcon);

        m_buttonLock = false;
        m_loadState = LoadState.IDLE;
    }

    // ネットワークだからリトライ処理が必要
    private void networkFatalError(int result, System.Action _retry)
    {
        // Used for card list and page image failures. The reward steps use their own dialog, which
        // unlocks input instead of leaving the screen.
        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result,
            _result =>
            {
                // No sends the game to the fatal scene; any other answer reruns the failed
                // request.
                if (_result == (int)DialogManager.RESULT_NO)
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                }
                else
                {
                    _retry();
                }
            }
            );
    }

    /// <summary>
    /// Gives the icons cards from offset onward, in order; icons past the end of the list are
    /// hidden. Collected cards show full data, and the others show a placeholder with only their
    /// collection id. Each shown icon also gets the tap, press and release handlers.
    /// </summary>
    private void updateIconObject( List<GameObject> objList, int offset = 0 )
    {
        int no = offset;

        foreach (GameObject obj in objList)
        {
            PictBookCardIcon icon = (PictBookCardIcon)obj.GetComponent(typeof(PictBookCardIcon));

            if (m_cardList.Count > no)
            {
                ((Component)icon).gameObject.SetActive(true);
                icon.setViewStatus( OnPressedCardIcon );
                icon.setTouchAction( iconOnPressed, iconOnReleased, isIconPressed );

                PictBookCardData card = m_cardList[no];
                if (card.collectStatus)
                {
                    icon.setCard(card.collectID, card.cardId, card.smallTexture, card.attr, card.race != 0, (Consts.RARITY)card.rarity);
                }
                else
                {
                    icon.setUnknownCard(card.collectID);
                }
            }
            else
            {
                ((Component)icon).gameObject.SetActive(false);
            }
            no++;
        }

        // カードが無いページには表示処理だけして飛ばしたカードアイコンを非表示化
        int residue = no % (ICON_WIDTH * ICON_HEIGHT);
        if (residue > 0)
        {
            for (; residue < (ICON_WIDTH * ICON_HEIGHT); ++residue)
            {
                objList[residue].gameObject.SetActive(false);
            }
        }
    }

    private void OnNextButton(EX2D_Button button)
    {
        if (m_buttonLock) { return;}
        // 次のページがなかったら操作受け付けない
        if (m_curPage + 1 >= m_maxPage) { return; }

        // Stops the running successive image request for the current page before the move starts.
        NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
        movePage( m_curPage, m_curPage + 1 );
    }

    private void OnPrevButton(EX2D_Button button)
    {
        if (m_buttonLock) { return;}
        // 前のページがなかったら操作受け付けない
        if (m_curPage - 1 < 0) { return; }

        NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
        movePage(m_curPage, m_curPage - 1);
    }

    private void OnTopButton( EX2D_Button button )
    {
        if (m_buttonLock) { return;}

        NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
        // On page 0, movePage returns at once, since both pages are equal.
        movePage(m_curPage, 0);
    }

    private void OnLastButton( EX2D_Button button )
    {
        if (m_buttonLock) { return;}

        NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
        movePage(m_curPage, m_maxPage - 1);
    }

    private void OnPressedChange()
    {
        if (m_buttonLock) { return;}

        // The dialog works in 1-based numbers, so the current page is passed plus one and the
        // choice minus one; picking 4 moves to index 3.
        BootChangePage( m_curPage + 1, 1, m_maxPage, 
            (int _no) =>
            {
                NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
                movePage( m_curPage, _no - 1 );
            }
            );
    }

    private void BootChangePage(int now, int min, int max, System.Action<int> _onOK)
    {
        PageChangeDialog pageChange = ((GameObject)Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"))).GetComponent<PageChangeDialog>();
        pageChange.transform.parent = transform;
        pageChange.transform.localPosition = new Vector3(0.0f, 0.0f, -430.0f);
        pageChange.transform.localScale = Vector3.one;

        PageChangeDialog.InitData initData = new PageChangeDialog.InitData();
        initData.curPage = now;
        // Digit count of the page total, for example 2 for 12 pages.
        initData.figureMax = max.ToString().Length;
        initData.pageMax = max;
        initData.pageMin = min;
        initData.isAutoClose = true;

        // Swipes are off while the dialog is open and back on when it closes, whatever the answer.
        EX2D_SwipeController.SetEnable(false, gameObject);
        pageChange.Initialize(initData, (PageChangeDialog.Result _result, int _num) =>
        {
            EX2D_SwipeController.SetEnable(true, gameObject);

            if (_result == PageChangeDialog.Result.Ok)
            {
                // The callback runs only for Ok with a different number, and at most once.
                if (_num != now)
                {
                    if (_onOK != null)
                    {
                        _onOK(_num);
                        _onOK = null;
                    }
                }
            }
        }
        );
    }

    private void OnPressedCardIcon( int cardID )
    {
        if (m_buttonLock) { return;}

        PictBookCardData cardData = getCardData(cardID);
        // getCardData matches only collected cards, so tapping an unknown card does nothing.
        if (cardData == null) { return; }

        // ボタンロック
        m_buttonLock = true;

        // カードデータ取得
        m_viewCardID = cardID;

        // テクスチャを解放
        if (m_viewTexture != null)
        {
            m_viewTexture = null;
            Resources.UnloadUnusedAssets();
        }

        // カードリストをリクエストして読み込んで表示、そしてやっぱりでっかいテクスチャを読み込む
        string[] loadList = new string[(int)CardImage.MAX];

        // 進化限界の時だけ進化済み画像を出す
        if( cardData.rarity >= 9 )
        {
            loadList[0] = Cards.GetExtraImagePath(cardData.middleImg);
        }
        else
        {
            loadList[0] = Utils.GetBigCardImagePath(cardData.middleImg);
        }
        loadList[1] = Utils.GetBigCharaImagePath(cardData.bigImg);

        NetworkRequestManager.GetInstance().requestImagesByPath( loadList, loadStatusTextureComplete );
    }

    private void loadStatusTextureComplete(int result, Texture2D[] texList)
    {
        // Any failure or a short list unlocks input and shows nothing.
        if (result < 0 || texList == null || texList.Length < (int)CardImage.MAX)
        {
            m_buttonLock = false;
            return;
        }

        m_viewTexture = texList;
        viewCardStatus( m_viewCardID, texList );
    }

    private void viewCardStatus(int cardID, Texture2D[] texList)
    {
        //関数必ず呼んでるから死ぬ確立高くなっているので先に処理を終わらす
        try
        {
            // Returns early if this object was destroyed before the images arrived, whether that
            // shows as a null comparison or as MissingReferenceException.
            if ((gameObject == null))
            {
                return;
            }
        }
        catch (MissingReferenceException)
        {
            return;
        }

        PictBookCardData cardData = getCardData(cardID);

        // ステータスビュー読み込んで表示
        m_statusObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
        m_statusObj.transform.parent = this.gameObject.transform;
        m_statusObj.transform.localPosition = new Vector3(0.0f, 0.0f, -350.0f);
        m_statusObj.transform.localScale = Vector3.one;

        cardStatusView.SetupInfo setupInfo = new cardStatusView.SetupInfo();
        // Level and exp fields get -1 and the additions 0; level, HP and attack come from the
        // card's maximum values.
        setupInfo.lv_now = -1;
        setupInfo.lv_max = cardData.maxLevel;
        setupInfo.exp_now = -1;
        setupInfo.exp_next = -1;
        setupInfo.hp = cardData.maxHealth;
        setupInfo.atk = cardData.maxAttack;
        setupInfo.cost = cardData.cost;
        setupInfo.cardNo = 0;
        setupInfo.elem = cardData.attr;
        setupInfo.evolNum = cardData.evoNow;
        setupInfo.evolMax = cardData.evoMax;
        setupInfo.name = cardData.name;
        setupInfo.card = texList[(int)CardImage.CARD];
        setupInfo.bigImage = texList[(int)CardImage.BIG];
        setupInfo.breedName = cardData.breedName;
        // The count of awake skills, or 0 when there are none.
        setupInfo.awakeSkillLevel = cardData.AwakeSkills != null ? cardData.AwakeSkills.Length : 0;
        setupInfo.awakeSkills = cardData.AwakeSkills;
        setupInfo.hpAddition = 0;
        setupInfo.atkAddition = 0;
        setupInfo.costBoost = 0;
        setupInfo.rarity = cardData.rarity;
        setupInfo.isExtra = cardData.rarity >= 9;
        // A missing skill shows the localized none text with an empty detail.
        if (cardData.answerSkillData != null)
        {
            setupInfo.skill_1 = cardData.answerSkillData.name;
            setupInfo.skill_1_detail = cardData.answerSkillData.text;
        }
        else
        {
            setupInfo.skill_1 = GameString.GetString("GACHA_SKILL_NONE");
            setupInfo.skill_1_detail = string.Empty;
        }
        if (cardData.spSkillData != null)
        {
            setupInfo.skill_2 = cardData.spSkillData.name;
            setupInfo.skill_2_detail = cardData.spSkillData.text;
            setupInfo.skill_2_timing = (int)cardData.spSkillData.timing;
        }
        else
        {
            setupInfo.skill_2 = GameString.GetString("GACHA_SKILL_NONE");
            setupInfo.skill_2_detail = string.Empty;
            setupInfo.skill_2_timing = 0;
        }
        setupInfo.race = 0;

        m_statusObj.GetComponent<cardStatusView>().Setup( setupInfo, OnCardStatusViewCloseComplete, cardStatusView.TYPE.PICTBOOK, null );
    }

    /// <summary>
    /// Records which card was pressed and starts swipe tracking from the touch point.
    /// </summary>
    private void iconOnPressed( PictBookCardIcon obj )
    {
        m_pressID = obj.GetCardID();
        OnPressedSwipe(obj.GetTouchPos());
    }

    private void iconOnReleased( PictBookCardIcon obj )
    {
        Vector3 pos = obj.GetTouchPos();
        // The swipe check runs first; if it turned the page, the lock is now set and no tap is
        // recorded.
        OnReleasedSwipe( pos );

        if (m_pressID == obj.GetCardID() && !m_buttonLock)
        {
            // For example, press (100,0) and release (120,30) give sqrt(400+900) ≈ 36.1, under 40,
            // so it counts as a tap; the 20-unit x difference does not turn the page.
            float dis = Mathf.Sqrt(Mathf.Pow(pos.x - m_swipePressPos.x, 2) + Mathf.Pow(pos.y - m_swipePressPos.y, 2));
            if (dis < SWIPE_LENGTH)
            {
                m_iconTouch = true;
            }
        }
    }

    /// <summary>
    /// Read by each icon to decide whether the release was a tap.
    /// </summary>
    private bool isIconPressed()
    {
        return(m_iconTouch);
    }

    private void OnPressedSwipe( Vector3 pos )
    {
        m_isSwipe = true;
        m_iconTouch = false;
        m_swipePressPos = pos;
    }

    private void OnReleasedSwipe( Vector3 pos )
    {
        if( m_isSwipe )
        {
            // Only the x distance counts. A drag right of more than 40 goes back; a drag left goes
            // forward. For example, press x=200 and release x=150 give 200 > 190, so the page
            // moves forward.
            if (m_swipePressPos.x < pos.x - SWIPE_LENGTH)
            {
                OnPrevButton(null);
            }
            else if (m_swipePressPos.x > pos.x + SWIPE_LENGTH)
            {
                OnNextButton(null);
            }

            m_isSwipe = false;
        }
    }

    private void OnRewardPage(EX2D_Button button)
    {
        if (m_buttonLock) { return; }
        // Released by bootRewardDialog, or by a reward error dialog when the player does not
        // retry.
        m_buttonLock = true;

        loadRewardData( bootRewardDialog );
    }


    // 選択したカードの詳細データ取得
    private PictBookCardData getCardData( int cardID )
    {
        foreach (PictBookCardData cardData in m_cardList)
        {
            if (cardData.collectStatus && cardData.cardId == cardID)
            {
                return (cardData);
            }
        }

        return (null);
    }

    private void OnCardStatusViewCloseComplete(int result)
    {
        // 前後のページロックを解除
        m_buttonLock = false;
    }

    /// <summary>
    /// Cancels the running image loads and always lets the manager leave the screen.
    /// </summary>
    public override bool onBackButtonPressed()
    {
        // カード一覧要求が出てるかもしれないから

        NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
        return(true);
    }
}
