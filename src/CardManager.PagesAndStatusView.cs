/*
 * Builds and drives the card screen: the deck drop box, mode-specific submit handling, a paged
 * card list, the card status window, sound cues, a tap-debounce timer, generic sort helpers and a
 * local cache of deck slots. Page changes go through setListPage and then movePageNext or
 * setIconPage. When a move crosses into another block of LOAD_ICON_PAGES pages, image data for
 * that block is requested and delegateLoadImageFromPageChange fills and animates the list;
 * otherwise the loaded icons are reused at once. Two page objects in m_cardListPage swap roles by
 * the parity of ListPage. Each tween ends in CardListMoveHandler, which releases m_touchLock and
 * IsCardListMove. The status window loads its middle image, then its big image, then opens, with
 * IS_CARDSTATUSVIEW and m_isBackEnable guarding the whole chain.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;

public partial class CardManager : EL_Singleton<CardManager> {

    /// <summary>
    /// Destroys the previous container, back panel and submit button, then re-creates all three
    /// under DropBoxObj. Repeated calls therefore replace the objects rather than adding to them.
    /// Positions are offsets from the manager's world position.
    /// </summary>
    private void DropBoxContainerMake() {
        Destroy(DropBoxContainerObj);
        Destroy(DropBoxBackObj);
        Destroy(SubmitButtonGUIObj);

        DropBoxContainerObj = (GameObject)Instantiate(DropBoxContainer);
        DropBoxContainerObj.transform.transform.position = new Vector3(
            gameObject.transform.position.x,
            gameObject.transform.position.y + 170,
            gameObject.transform.position.z);
        DropBoxContainerObj.transform.parent = DropBoxObj.transform;

        // The back panel prefab name ends in CARD_MODE, so each mode loads its own variant. For
        // example, mode 2 loads "dropboxback2".
        DropBoxBackObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Parts/dropboxback" + CARD_MODE));
        DropBoxBackObj.transform.transform.position = new Vector3(
            gameObject.transform.position.x + 2,
            gameObject.transform.position.y + 272,
            LAYER_0);
        DropBoxBackObj.transform.parent = DropBoxObj.transform;

        SubmitButtonGUIObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Parts/dropbox_submit"));
        SubmitButtonGUIObj.transform.transform.position = new Vector3(
            gameObject.transform.position.x + 120,
            gameObject.transform.position.y + 125,
            LAYER_2);
        SubmitButtonGUIObj.transform.parent = DropBoxObj.transform;
    }
    /// <summary>
    /// Reads SubmitButtonGUIObj, which only exists after DropBoxContainerMake has run.
    /// </summary>
    public Vector3 getSubmitButtonPos() {
        return SubmitButtonGUIObj.gameObject.transform.position;
    }
    /// <summary>
    /// Counts how many of the card's first 8 evolSozaiName entries are non-empty. It then builds
    /// that many paths from entries 0 to img_num-1 and requests them together. For example, entries
    /// "a","b","",… give img_num 2 and paths for "a" and "b". When img_num is 0, no request is sent
    /// and EVOL_IMAGE_LOAD_COMPLETE is left as it was.
    /// </summary>
    private void RequestImagesByPath(int in_IDs) {
        Debug.Log("in_IDs:" + in_IDs);
        int img_num = 0;
        for (int i = 0; i < 8; i++) {
            Debug.Log("CardsEvolSozaiName[in_IDs][i] : " + m_cardInfoList[in_IDs].evolSozaiName[i]);
            if (m_cardInfoList[in_IDs].evolSozaiName[i] != string.Empty) {
                img_num++;
            }
        }

        if (img_num > 0) {
            System.String[] loadPaths = new System.String[img_num];

            for (int i = 0; i < loadPaths.Length; i++) {
                loadPaths[i] = Cards.GetImagePath(m_cardInfoList[in_IDs].evolSozaiName[i]);
                Debug.Log("path:" + loadPaths[i]);
            }
            NetworkRequestManager.GetInstance().requestImagesByPath(loadPaths, OnImagesByPathComplete);
        }
    }

    /// <summary>
    /// Stores the textures and raises the flag for whatever polls it; the result code is not
    /// examined here.
    /// </summary>
    private void OnImagesByPathComplete(int result, Texture2D[] textureArray) {
        evol_sozai_textureArray = textureArray;
        EVOL_IMAGE_LOAD_COMPLETE = true;
    }

    public bool GetIsSubmitBack() {
        return IsSubmitAndBack;
    }

    /// <summary>
    /// Dispatches on GetMode(). In modes 1, 2 and 4, a submitStatus of 0 means nothing happens.
    /// Mode 3 starts regardless of submitStatus. On every path that starts, touches are locked,
    /// IsSubmit is kept for GetIsSubmitBack, and then the mode's start routine runs. Any other mode
    /// value does nothing.
    /// </summary>
    public void OnSubmitButton(bool IsSubmit = false, int submitStatus = 1) {
        Debug.Log("---OnSubmitButton---" + IsSubmit + "," + submitStatus);
        switch (GetMode()) {
            case 1:// デッキ設定
                if (submitStatus == 0)		//配置完了状態になっていない
                {
                    break;
                }
                m_touchLock = true;
                IsSubmitAndBack = IsSubmit;
                CardSetDeckStart();
                break;
            case 2:// 合成
                if (submitStatus == 0)		//配置完了状態になっていない
                {
                    break;
                }
                m_touchLock = true;
                IsSubmitAndBack = IsSubmit;
                CardMixStart();
                break;
            case 3:// 進化
                m_touchLock = true;
                IsSubmitAndBack = IsSubmit;
                CardEvolStart();
                break;
            case 4:// 売却 
                if (submitStatus == 0)	//配置完了状態になっていない
                {

                }
                else {
                    m_touchLock = true;
                    IsSubmitAndBack = IsSubmit;
                    CardSellStart();
                }
                break;
        }
    }

    /// <summary>
    /// Creates the card menu list 20 units below the manager at z 0, parented to CMLContainerObj.
    /// </summary>
    private void createMenu() {
        Debug.Log(" lllllllll createMenu lllllllll ");

        CMLobj = (GameObject)Instantiate(CardMenuList);
        CMLobj.transform.localScale = Vector3.one;
        CMLobj.transform.localScale = new Vector3(1, 1, 1);
        CMLobj.transform.transform.position = new Vector3(
            gameObject.transform.position.x,
            gameObject.transform.position.y - 20,
            0);
        CMLobj.transform.parent = CMLContainerObj.transform;
    }

    /*=====================================================*/
    // SetMenuModeDump
    /*=====================================================*/
    public void SetMenuModeDump(int mode) {
        // Only stored here; GoCardListInit applies it through SetMode when the list is rebuilt.
        MenuModeDump = mode;
    }

    /*=====================================================*/
    // SetLoadMode
    /*=====================================================*/
    public void SetLoadMode(int mode) {
        m_loadMode = mode;
    }

    /*=====================================================*/
    // GoCardListInit
    /*=====================================================*/
    private void GoCardListInit() {
        // メニューを「デッキ」に
        SetMode(MenuModeDump);
        SortInit();

        // ListPage is zero-based and GetPagerLimit() is the last valid index. The "top" button is
        // hidden on page 0 and the "last" button on the final page.
        m_pagerContainerCtrl.setTopButton(ListPage == 0 ? false : true);
        m_pagerContainerCtrl.setLastButton(ListPage == GetPagerLimit() ? false : true);

        // Clearing m_refreshIcon lets Update pull ListPage back when it has gone past the page
        // limit.
        m_refreshIcon = false;

        // Re-enables the sort buttons only if a sort dialog currently exists.
        if (m_sortDialog != null) {
            ((CardSortCtrl)m_sortDialog.GetComponent(typeof(CardSortCtrl))).setSortButtons(true);
        }
    }

    /// <summary>
    /// ListPageUpdate is raised by every setListPage call; consumers clear it with
    /// ListPageUpdate_false after reacting.
    /// </summary>
    public bool getListPageUpdate() {
        return ListPageUpdate;
    }
    public void ListPageUpdate_false() {
        ListPageUpdate = false;
    }
    public void ListPageUpdate_true() {
        ListPageUpdate = true;
    }

    /// <summary>
    /// Keeps the old page in m_prevListPage, which delegateLoadImageFromPageChange and pageMoveSkip
    /// use to detect jumps and their direction. Returns the new page.
    /// </summary>
    private int setListPage(int in_page) {
        ListPageUpdate_true();
        m_prevListPage = ListPage;
        return ListPage = in_page;
    }

    /// <summary>
    /// Ignored while a list animation runs. in_param 1 steps back and any other value steps
    /// forward. Steps are clamped to the range 0 to GetPagerLimit(), and out-of-range steps do
    /// nothing and leave touches unlocked. Setting IsListMove makes Update refresh the arrow
    /// visibility on the next frame.
    /// </summary>
    public void cardListMove(int in_param) {
        Debug.Log("cardListMove");
        if (!IsCardListMove) {
            if (in_param == 1) // 前に戻す
            {
                if (ListPage > 0) {
                    // タッチロック
                    m_touchLock = true;

                    setListPage(ListPage - 1);
                    IsListMove = true;
                    // In CARD_MODE 2, during the two listed tutorial modes, the guiding finger is
                    // hidden when stepping back to any page except 0.
                    if (CARD_MODE == 2) {
                        if (EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode() == CardTutorial.MODE.COME_TO_LIST_SKILL_USE ||
                            EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode() == CardTutorial.MODE.COME_TO_LIST_ATTACK_POWERUP) {
                            if (ListPage != 0) {
                                EL_Singleton<CardTutorial>.GetInstance().setActiveFinger(false);
                            }
                            else {
                            }
                        }
                    }
                    movePageNext(1);
                }
            }
            else // 次にすすめる
              {
                if (ListPage < GetPagerLimit()) {
                    // タッチロック
                    m_touchLock = true;
                    setListPage(ListPage + 1);
                    IsListMove = true;
                    movePageNext(0);
                    // Stepping forward in the same tutorial modes hides the finger
                    // unconditionally.
                    if (CARD_MODE == 2) {
                        if (EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode() == CardTutorial.MODE.COME_TO_LIST_SKILL_USE ||
                            EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode() == CardTutorial.MODE.COME_TO_LIST_ATTACK_POWERUP) {
                            EL_Singleton<CardTutorial>.GetInstance().setActiveFinger(false);
                        }
                    }
                }
            }
        }
    }


    //CardListIcon選択編集
    public void setIconPage(int pageNo) {

        // Jumps straight to a page and always reloads the block that contains it. The block start
        // is pageNo rounded down to a multiple of LOAD_ICON_PAGES. If LOAD_ICON_PAGES were 3,
        // target page 7 would give block start 6 and m_cardPageMoveLR 0, while target page 6 would
        // give m_cardPageMoveLR 1. Choosing the current page returns without locking touches.
        if (pageNo == ListPage) {
            return;
        }
        m_touchLock = true;
        IsListMove = true;
        IsCardListMove = true;
        setListPage(pageNo);
        m_cardPageMoveLR = pageNo % LOAD_ICON_PAGES == 0 ? 1 : 0;
        pageNo = (pageNo / LOAD_ICON_PAGES) * LOAD_ICON_PAGES;
        loadNextPageData(pageNo);
    }


    /*=====================================================*/
    // movePageNext
    /*=====================================================*/
    private void movePageNext(int lr) {
        // lr 0 means ListPage was just incremented and lr 1 means it was just decremented. A
        // reload is needed only when the new page lies in a different block. Going forward, that
        // is when it is the first page of a block; going back, when it is the last. If
        // LOAD_ICON_PAGES were 3, moving from 2 to 3 reloads from page 3 and moving from 3 to 2
        // reloads from page 0. Otherwise the loaded data is reused.
        IsCardListMove = true;
        bool next = false;
        int pageNo = 0;
        if (lr == 0) {//next
            if (ListPage % LOAD_ICON_PAGES == 0) {
                next = true;
                pageNo = ListPage;
            }
        }
        else {//back
            if (ListPage % LOAD_ICON_PAGES == LOAD_ICON_PAGES - 1) {
                next = true;
                pageNo = (ListPage / LOAD_ICON_PAGES) * LOAD_ICON_PAGES;
            }
        }
        //read image for next page
        if (next) {
            m_cardPageMoveLR = lr;
            loadNextPageData(pageNo);
        }
        else {
            // Fills the page object chosen by ListPage's parity with cards starting at
            // ListPage*PageCardsLimit, then slides it in.
            setCardIconPage(ListPage % 2, ListPage * PageCardsLimit);
            pageMove(lr);

            m_pagerContainerCtrl.setTopButton(ListPage == 0 ? false : true);
            m_pagerContainerCtrl.setLastButton(ListPage == GetPagerLimit() ? false : true);
        }
    }

    //read image for next page
    private void loadNextPageData(int pageNo) {
        // Requests images for PageCardsLimit*LOAD_ICON_PAGES cards starting at the block's first
        // card. The flag is false only when m_cardPageMoveLR is 1. The actual fetch runs through
        // CardManager_UserCardImageData_S, with delegateLoadImageFromPageChange as the completion
        // callback.
        setLoadImageRange(pageNo * PageCardsLimit, PageCardsLimit * LOAD_ICON_PAGES, m_cardPageMoveLR == 1 ? false : true);
        CardManagerNetworkRequest_UserCardImageData_S(new Action(delegateLoadImageFromPageChange));
    }

    /// <summary>
    /// Runs after a block's images arrive. It rebuilds the list, fills the page object being left
    /// with the neighbouring page (previous when m_cardPageMoveLR is 0, next when 1) and fills the
    /// current one. A jump of more than one page, which only setIconPage can cause, uses
    /// pageMoveSkip instead of the sliding pageMove.
    /// </summary>
    private void delegateLoadImageFromPageChange() {
        CardList_Init(false);
        setCardIconPage((ListPage + 1) % 2, (ListPage + (m_cardPageMoveLR == 0 ? -1 : 1)) * PageCardsLimit);
        setCardIconPage(ListPage % 2, ListPage * PageCardsLimit);
        if (ListPage - m_prevListPage > 1 || ListPage - m_prevListPage < -1) {
            pageMoveSkip();
        }
        else {
            pageMove(m_cardPageMoveLR);
        }

        m_pagerContainerCtrl.setTopButton(ListPage == 0 ? false : true);
        m_pagerContainerCtrl.setLastButton(ListPage == GetPagerLimit() ? false : true);
    }

    /// <summary>
    /// target 0 or 1 selects which half of the cards array to fill. Card numbers are 1-based: slot
    /// i shows topCardNo+1+i, or 0 once that number passes getCardsCount(). If PageCardsLimit were
    /// 10 and ListPage 3, slots 10 to 19 would show cards 31 to 40. When the limit is 0 and target
    /// is 1, only one page exists, so the second object is left untouched.
    /// </summary>
    private void setCardIconPage(int target, int topCardNo) {
        int no = target * PageCardsLimit;
        if (GetPagerLimit() < target) {
            return;
        }
        for (int i = 0; i < PageCardsLimit; i++) {
            Cards card = (Cards)cards[no + i].GetComponent(typeof(Cards));
            int cardNo = topCardNo + 1 + i;
            card.setup(cardNo <= getCardsCount() ? cardNo : 0);
        }
    }
    /*=====================================================*/
    // pageMove
    //		lr:			0-->left, 1-->right
    /*=====================================================*/
    private void pageMove(int lr) {
        // back is the page object being left (opposite parity) and target is the arriving one. For
        // a forward move, the two swap positions first if back sits to the right. Target is then
        // placed 600 units away: lr 0 puts it at back.x+600 and lr 1 at back.x-600. Back slides
        // 600 the other way while target slides to x 0 over 0.3 s. Both tweens end in
        // CardListMoveHandler.
        GameObject back = m_cardListPage[(ListPage + 1) % 2];
        GameObject target = m_cardListPage[ListPage % 2];

        if (lr == 0 && back.transform.localPosition.x > 1f) {
            Vector3 swp = target.transform.localPosition;
            target.transform.localPosition = back.transform.localPosition;
            back.transform.localPosition = swp;
        }
        target.transform.localPosition = new Vector3(
            back.transform.localPosition.x - (600 * ((lr * 2 - 1))),
            back.transform.localPosition.y, back.transform.localPosition.z);
        CardManager_iTweenCardListMove(back, back.transform.localPosition.x + (600 * (lr * 2 - 1)), 0.3f, CardManager.ListMoveParams.LIST_MOVE_PARAM_NONE);
        CardManager_iTweenCardListMove(target, 0, 0.3f, CardManager.ListMoveParams.LIST_MOVE_PARAM_NONE);
    }
    /// <summary>
    /// For multi-page jumps the old page does not slide. Both objects are parked at ±600 (target on
    /// the right when moving forward, on the left when moving back) and only target tweens in to x
    /// 0, so CardListMoveHandler fires once.
    /// </summary>
    private void pageMoveSkip() {
        GameObject back = m_cardListPage[(ListPage + 1) % 2];
        GameObject target = m_cardListPage[ListPage % 2];

        if (ListPage > m_prevListPage) {
            target.transform.localPosition = new Vector3(600, target.transform.localPosition.y, target.transform.localPosition.z);
            back.transform.localPosition = new Vector3(-600, back.transform.localPosition.y, back.transform.localPosition.z);
        }
        else {
            target.transform.localPosition = new Vector3(-600, target.transform.localPosition.y, target.transform.localPosition.z);
            back.transform.localPosition = new Vector3(600, back.transform.localPosition.y, back.transform.localPosition.z);
        }

        CardManager_iTweenCardListMove(target, 0, 0.3f, CardManager.ListMoveParams.LIST_MOVE_PARAM_NONE);

    }
    /*=====================================================*/
    // CardManager_iTweenCardListMove
    /*=====================================================*/
    private void CardManager_iTweenCardListMove(GameObject in_obj, float in_x = 0, float in_time = 0, ListMoveParams param = ListMoveParams.LIST_MOVE_PARAM_NONE) {
        // Tweens only the x coordinate with ease-out-expo. On completion it sends
        // CardListMoveHandler to this manager with param, which is what releases the touch lock.
        iTween.MoveTo(in_obj, iTween.Hash(
                "x", in_x,
                "time", in_time,
                "easeType", iTween.EaseType.easeOutExpo,
                "oncomplete", "CardListMoveHandler",
                "oncompletetarget", gameObject,
                "oncompleteparams", param));
    }

    /*=====================================================*/
    // CardListMoveHandler
    /*=====================================================*/
    private void CardListMoveHandler(ListMoveParams param) {
        // タッチ解除
        m_touchLock = false;
        // Runs once per finished list tween, so after pageMove it runs twice. Only the
        // LIST_MOVE_PARAM_TUTO_POWER1_DISP value also restarts the tutorial finger.
        IsCardListMove = false;

        if (param == ListMoveParams.LIST_MOVE_PARAM_TUTO_POWER1_DISP) {
            EL_Singleton<CardTutorial>.GetInstance().resetFingerMove();
        }
    }

    private void setTutorialFingerPowerup1() {
    }

    /*=====================================================*/
    //
    // static防衛ドロップボックス移動 move
    //
    /*=====================================================*/
    /*=====================================================*/
    // CardManager_iTweenDropBoxCardReMove
    /*=====================================================*/
    public void CardManager_iTweenDropBoxCardReMove_1(GameObject in_obj, float in_y = 0, float in_x = 0, float in_time = 0) {
        // Moves in x and y with ease-in-out-expo and no completion callback.
        iTween.MoveTo(in_obj, iTween.Hash(
                "y", in_y,
                "x", in_x,
                "time", in_time,
                "easeType", iTween.EaseType.easeInOutExpo));
    }
    /*=====================================================*/
    // CardManager_iTweenDropBoxCardReMove
    /*=====================================================*/
    public void CardManager_iTweenDropBoxCardReMove_2(
        GameObject in_obj,
        float in_y = 0, float in_x = 0,
        float in_time = 0,
        string in_handle = "",
        int in_complete_param = 0) {
        // Same motion as the _1 variant, but also sends the message named in_handle with
        // in_complete_param to this manager when the tween ends.
        iTween.MoveTo(in_obj, iTween.Hash(
               "y", in_y,
               "x", in_x,
               "time", in_time,
               "easeType", iTween.EaseType.easeInOutExpo,
               "oncomplete", in_handle,
               "oncompleteparams", in_complete_param,
               "oncompletetarget", gameObject));
    }


    /// <summary>
    /// Does nothing in CARD_MODE 0 or while a status view is open or loading. IS_CARDSTATUSVIEW is
    /// set before the downloads so that repeated taps during loading are ignored, and the back key
    /// stays disabled until the chain fails or the window closes. Unused assets are unloaded before
    /// the middle-size image is requested.
    /// </summary>
    public void cardStatusViewInit(int in_id) {
        if (CARD_MODE == 0) {
            return;
        }
        if (IS_CARDSTATUSVIEW) {
            Debug.Log("|------------cardStatusViewInit xxx--------------|");
            return;
        }
        Debug.Log("|----cardStatusViewInit----|");
        status_view_id = 0;
        // 戻るキー無効化
        m_isBackEnable = false;

        Resources.UnloadUnusedAssets();

        IS_CARDSTATUSVIEW = true;
        status_view_id = in_id;


        System.String[] loadPaths = new System.String[1];
        loadPaths[0] = Cards.GetImagePath(m_cardInfoList[in_id].imageNameMiddle);
        NetworkRequestManager.GetInstance().requestImagesByPath(loadPaths, OnImagesByPathCompleteMiddleImage);
    }

    /// <summary>
    /// A result below 1 counts as failure and releases both guards. On success, status_view_id,
    /// still set, selects the big image to request next.
    /// </summary>
    private void OnImagesByPathCompleteMiddleImage(int result, Texture2D[] textureArray) {
        if (result < 1) {
            IS_CARDSTATUSVIEW = false;
            // 戻るキー有効化
            m_isBackEnable = true;
        }
        else {
            IS_CARDSTATUSVIEW = true;
            StatusView_textureArrayMiddle = textureArray;

            System.String[] loadPaths = new System.String[1];
            loadPaths[0] = Cards.GetImagePath(m_cardInfoList[status_view_id].imageNameBig);
            NetworkRequestManager.GetInstance().requestImagesByPath(loadPaths, OnImagesByPathCompleteBigImage);
        }
    }

    /// <summary>
    /// Same failure rule as the middle image; success opens the window with both textures in hand.
    /// </summary>
    private void OnImagesByPathCompleteBigImage(int result, Texture2D[] textureArray) {
        if (result < 1) {
            IS_CARDSTATUSVIEW = false;
            // 戻るキー有効化
            m_isBackEnable = true;
        }
        else {
            IS_CARDSTATUSVIEW = true;
            StatusView_textureArrayBig = textureArray;

            cardStatusViewPlay();
        }
    }

    /*=====================================================*/
    // cardStatusViewPlay
    /*=====================================================*/
    public void cardStatusViewPlay() {
        // Takes the pending id and clears status_view_id. The id is written into the window's name
        // and parsed back, and MixParamPurge of that value becomes the card number used for every
        // lookup that follows.
        int no = status_view_id;
        status_view_id = 0;

        IS_CARDSTATUSVIEW = true;
        cardStatusWindow = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
        cardStatusWindow.transform.parent = gameObject.transform;
        cardStatusWindow.transform.localPosition = new Vector3(0, 0, -400);
        cardStatusWindow.transform.localScale = Vector3.one;
        cardStatusWindow.gameObject.name = no.ToString();
        int cardNo = MixParamPurge(int.Parse(cardStatusWindow.gameObject.name));
        cardStatusView.SetupInfo info = new cardStatusView.SetupInfo();
        // At or above max level, the label shows the max-level string. Otherwise it shows
        // "current/max"; for example, level 12 of 50 gives the CARD_LV text followed by "12/50".
        if (getCardsLVs(cardNo) >= getCardsMaxLVs(cardNo)) {
            info.Lv_top = GameString.GetString("CARD_PARAM_MAXLV");
        }
        else {
            info.Lv_top = GameString.GetString("CARD_LV") + getCardsLVs(cardNo).ToString() + "/" + getCardsMaxLVs(cardNo).ToString();
        }

        string lvlbl = string.Empty;
        // A remaining experience of 0 shows "---" instead of a number.
        int expval = getNextRestExp(cardNo);
        if (expval != 0) {
            lvlbl = GameString.GetString("CARD_LV_NEXT") + getNextRestExp(cardNo).ToString();
        }
        else {
            lvlbl = GameString.GetString("CARD_LV_NEXT") + "---";
        }

        info.Lv_bottom = lvlbl;

        info.hp = getCardsHPs(cardNo);
        info.atk = getCardsATKs(cardNo);
        info.cost = getCardsCosts(cardNo);
        info.cardNo = cardNo;
        info.elem = GetCardsTypes(cardNo);
        info.evolNum = getCardsEvolNum(cardNo);
        info.evolMax = getCardsEvolMax(cardNo);
        info.name = m_cardInfoList[cardNo].name;
        info.card = StatusView_textureArrayMiddle[0];
        info.bigImage = StatusView_textureArrayBig[0];

        // A skill whose type is SKILL_TYPE_INVALID shows the "no skill" text with an empty detail;
        // the same rule applies to the SP skill below.
        if (m_cardInfoList[cardNo].skillTypeAS != SKILL_TYPE_INVALID) {
            info.skill_1 = m_cardInfoList[cardNo].skillNameAS;
            info.skill_1_detail = m_cardInfoList[cardNo].skillTextAS;
        }
        else {
            info.skill_1 = GameString.GetString("GACHA_SKILL_NONE");
            info.skill_1_detail = string.Empty;
        }
        if (m_cardInfoList[cardNo].skillTypeSP != SKILL_TYPE_INVALID) {
            info.skill_2 = m_cardInfoList[cardNo].skillNameSP;
            info.skill_2_detail = m_cardInfoList[cardNo].skillTextSP;
        }
        else {
            info.skill_2 = GameString.GetString("GACHA_SKILL_NONE");
            info.skill_2_detail = string.Empty;
        }
        info.race = GetCardsRace(cardNo);
        // The window reports closing through OnCardStatusViewCloseComplete, which is what
        // re-enables the back key.
        cardStatusWindow.GetComponent<cardStatusView>().Setup(
            info
            , OnCardStatusViewCloseComplete
            , cardStatusView.TYPE.NORMAL
            , null);

        // Only the manager's array slots are cleared. info still holds its own references to both
        // textures before the unused-asset sweep runs.
        StatusView_textureArrayMiddle[0] = null;
        StatusView_textureArrayBig[0] = null;
        Resources.UnloadUnusedAssets();
    }
    public bool getIsCardStatusView() {
        return IS_CARDSTATUSVIEW;
    }
    private void OnCardStatusViewCloseComplete(int result) {
        Debug.Log("OnCardStatusViewCloseComplete : " + result);
        // Only result 0 ends the view; any other result leaves IS_CARDSTATUSVIEW set and the back
        // key disabled.
        if (result == 0) {
            IS_CARDSTATUSVIEW = false;
            // 戻るキー有効化
            m_isBackEnable = true;
        }
        else {
        }
    }

    public void SetFavorite(int cardNo, bool isFavorite) {
        // Stored locally as 1 or 0, which sortCompFav compares, and reported to PlayersStatus by
        // the card's id rather than by its list index.
        m_cardInfoList[cardNo].favorite = isFavorite ? 1 : 0;
        EL_Singleton<PlayersStatus>.GetInstance().setFavoriteCard(m_cardInfoList[cardNo].id, isFavorite);
    }

    #region SOUND
    /*=====================================================*/
    // CardManager_SEPlay
    /*=====================================================*/
    public void CardManager_SEPlay(int in_param) {
        // Codes 0 and 6 are silent, as is any unlisted value. Codes 3 and 4 both play Set, 5 plays
        // Cancel, 7 plays Buy, and 8 plays Decide.
        if (in_param == 0) // NONE
        {
        }
        else if (in_param == 1) // 決定
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
        }
        else if (in_param == 2) // キャンセル
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);
        }
        else if (in_param == 3) // マグネット
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Set);
        }
        else if (in_param == 4) // マグネット設定
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Set);
        }
        else if (in_param == 5) // マグネット設定
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel);
        }
        else if (in_param == 6) // バイブ
        {
        }
        else if (in_param == 7) // 合成
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Buy);
        }
        else if (in_param == 8) // ページ送り
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
        }
    }
    #endregion

    /// <summary>
    /// Clears IsRendaSafe after the given number of seconds.
    /// </summary>
    IEnumerator RendaSafe(float time) {
        yield return new WaitForSeconds(time);
        IsRendaSafe = false;
        Debug.Log(" !!!!!!!!!!!!!!!!! RendaSafe false !!!!!!!!!!!!!!!!! ");
    }
    public bool getIsRendaSafe() {
        return IsRendaSafe;
    }
    /// <summary>
    /// Sets the flag and starts the timer by name. Each call starts its own timer, and the earliest
    /// to expire clears the flag.
    /// </summary>
    public void SetRendaSafe(float time = 1) {
        Debug.Log("!+!+!+!+!+!+!+!+! RendaSafe Start !+!+!+!+!+!+!+!+!");
        IsRendaSafe = true;
        StartCoroutine("RendaSafe", time);
    }
    
    /// <summary>
    /// Blocks the back key until DeleteCardsHitShadow re-enables it.
    /// </summary>
    private void CreateCardsHitShadow() {
        m_isBackEnable = false;

        cardsHitShadow = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Parts/CardsHitShadow"));
        cardsHitShadow.transform.parent = transform;
        cardsHitShadow.transform.transform.localPosition = new Vector3(
            gameObject.transform.position.x,
            gameObject.transform.position.y - 2000,
            -400);
    }
    public void DeleteCardsHitShadow() {
        m_isBackEnable = true;
        Destroy(cardsHitShadow);
    }

    public void BootPictBook() {
        // All teardown and creation happen inside the fade-out callback, so the list and top menu
        // are removed while the screen is covered. The fade-in waits for pictureBookLoad.
        EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(() => {
            CardList_Destroy();
            EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();

            m_pictBookMain = (GameObject)Instantiate(Resources.Load("Prefabs/PictBook/PictBookMain"));
            m_pictBookMain.transform.parent = gameObject.transform;
            m_pictBookMain.transform.localPosition = new Vector3(
                0,
                0,
                0);

            // 図鑑データ取得
            EL_Singleton<PictBookManager>.GetInstance().Init();

            StartCoroutine("pictureBookLoad");
        });
    }

    private IEnumerator pictureBookLoad() {
        // Polls every 0.01 s until PictBookManager reports it is running, then fades back in.
        while (!EL_Singleton<PictBookManager>.GetInstance().isRunning()) {
            yield return new WaitForSeconds(0.01f);
        }
        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
    }

    /// <summary>
    /// シェルソート
    /// </summary>
    /// <typeparam name="T">ジェネリック型</typeparam>
    /// <param name="obj">ソート用配列</param>
    /// <param name="_compare">比較用関数</param>
    private void shellSort<T>(T[] obj, shellCompare<T> _compare) {
        // Gaps halve from Length/2 down to 1; for example, Length 10 gives gaps 5, 2 and 1.
        int i, end = obj.Length;
        for (i = end >> 1; i > 0; i >>= 1) {
            shellInsertSort<T>(obj, i, _compare);
        }
    }
    /// <summary>
    /// シェルソート 一回分のギャップソート
    /// </summary>
    /// <typeparam name="T">ジェネリック型</typeparam>
    /// <param name="obj">ソート用配列</param>
    /// <param name="gap">ギャップ値</param>
    /// <param name="_compare">比較用関数</param>
    private void shellInsertSort<T>(T[] obj, int gap, shellCompare<T> _compare) {
        // Within a pass, a pair one gap apart is swapped when _compare(first, second) is true, and
        // scanning stops at the first false. A comparator that returns true therefore means the
        // first element should move after the second.
        int end = obj.Length;
        for (int i = gap; i < end; i++) {
            for (int j = i - gap; j >= 0; j -= gap) {
                if (j == 0 || j + gap == 0) {
                    continue;
                }
                if (_compare(obj[j], obj[j + gap])) {
                    T tmp = obj[j];
                    obj[j] = obj[j + gap];
                    obj[j + gap] = tmp;
                }
                else {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Insertion-sorts elements from start onward into the part of the array that begins at offset.
    /// Shifting stops when _compare(tmp, obj[j-1]) equals ascend. For example, with a "&gt;"
    /// comparator, ascend true, offset 0, start 1 and array [3,1], compare(1,3) is false, so 3
    /// shifts right and the result is [1,3].
    /// </summary>
    private void insertSort<T>(T[] obj, int offset, int start, bool ascend, shellCompare<T> _compare) {
        int i, j, end = obj.Length;
        for (i = start; i < end; ++i) {
            T tmp = obj[i];
            for (j = i; j > offset; --j) {
                if (_compare(tmp, obj[j - 1]) == ascend) {
                    break;
                }
                obj[j] = obj[j - 1];
            }
            obj[j] = tmp;
        }
    }


    #region sortCMP
    /// <summary>
    /// Each comparator returns true when src's field is greater, except sortCompAttr, which returns
    /// true when src.type is smaller. Equal values return false, so the sorters leave such pairs
    /// where they are.
    /// </summary>
    private bool sortCompGetID(CardInfo src, CardInfo dst) {
        return src.id > dst.id;
    }
    private bool sortCompCardID(CardInfo src, CardInfo dst) {
        return src.cardID > dst.cardID;
    }
    private bool sortCompCharaID(CardInfo src, CardInfo dst) {
        return src.charaID > dst.charaID;
    }
    private bool sortCompAtk(CardInfo src, CardInfo dst) {
        return src.attack > dst.attack;
    }
    private bool sortCompHp(CardInfo src, CardInfo dst) {
        return src.nowHp > dst.nowHp;
    }
    private bool sortCompCost(CardInfo src, CardInfo dst) {
        return src.cost > dst.cost;
    }
    private bool sortCompLv(CardInfo src, CardInfo dst) {
        return src.nowLv > dst.nowLv;
    }
    private bool sortCompAttr(CardInfo src, CardInfo dst) {
        return src.type < dst.type;
    }
    private bool sortCompFav(CardInfo src, CardInfo dst) {
        return src.favorite > dst.favorite;
    }
    private bool sortCompRace(CardInfo src, CardInfo dst) {
        return src.race > dst.race;
    }
    private bool sortCompRarity(CardInfo src, CardInfo dst) {
        return src.rarity > dst.rarity;
    }
    #endregion

    protected override void Initialize()
    {
        // Runs as the singleton's initialisation step. m_newDeckImage must already be allocated,
        // because only its slots are filled here.
        m_mixBaseTexture = new TextureLocalCache();
        m_evolBaseTexture = new TextureLocalCache();
        for (int i = 0; i < m_newDeckImage.Length; ++i)
        {
            m_newDeckImage[i] = new LocalTexture();
        }
        InitializeDeckParam();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Start() {
        // One load request covers a whole block of LOAD_ICON_PAGES pages.
        m_loadImageNum = PageCardsLimit * LOAD_ICON_PAGES;
        m_ascending = EL_Singleton<PlayersStatus>.GetInstance().GetCardAscendingMode();
    }

    /// <summary>
    /// Update
    /// </summary>
    void Update() {
        // IsListMove is consumed once per page change. The left arrow hides on page 0 and the
        // right arrow on the last page.
        if (IsListMove) {
            IsListMove = false;
            if (PagerArrowL != null) {
                if (ListPage == 0) {
                    PagerArrowL.renderer.enabled = false;
                }
                else {
                    PagerArrowL.renderer.enabled = true;
                }
            }
            if (PagerArrowR != null) {
                if (ListPage == GetPagerLimit()) {
                    PagerArrowR.renderer.enabled = false;
                }
                else {
                    PagerArrowR.renderer.enabled = true;
                }
            }
        }
        // When the page count shrinks below the current page and no animation or icon refresh is
        // pending, the list steps back one page each frame until it is valid again.
        if (!IsCardListMove && ListPage > GetPagerLimit() && !m_refreshIcon) {
            setListPage(ListPage - 1);
            IsListMove = true;
            movePageNext(0);
        }

        // The tutorial start check runs every frame regardless of list state.
        EL_Singleton<CardTutorial>.GetInstance().TutorialStartCheck();
    }

    #region deckLocalCache
    void InitializeDeckParam() {
        // m_deckSet must already hold DECK_CARD_LIMIT entries; each one is replaced with a fresh
        // slot.
        for (int i = 0; i < DECK_CARD_LIMIT; i++) {
            m_deckSet[i] = new LocalDeckSet();
        }
    }

    public Vector3 GetDropBoxPos() {
        return m_deckCardDropBoxPos;
    }

    private int setDeckCostLimit() {
        // Caches the player's cost cap, which isLocalDeckChange compares against.
        m_deckCostLimit = EL_Singleton<PlayersStatus>.GetInstance().UserCostMax;
        return m_deckCostLimit;
    }

    public bool getIsBackOk() {
        return m_isBackEnable;
    }

    private int GetTotalDeckCost() {
        int ret = 0;
        // A card's cost is added only when its deck order equals the slot number i+1, so a slot
        // whose card no longer claims that position adds nothing.
        for (int i = 0; i < DECK_CARD_LIMIT; i++) {
            CardInfo card = m_cardInfoList[m_deckSet[i].listNo];
            if (card.getDeckOrder() == i + 1) {
                ret += card.cost;
            }
        }
        return ret;
    }

    private void DeckSetReset() {
        for (int i = 0; i < DECK_CARD_LIMIT; i++) {
            m_deckSet[i].listNo = 0;
        }
    }

    public int GetDeckCount() {
        int ret = 0;
        for (int i = 0; i < DECK_CARD_LIMIT; i++) {
            // listNo 0 marks an empty slot.
            if (m_deckSet[i].listNo != 0) {
                ret++;
            }
        }
        return ret;
    }

    private bool isLocalDeckChange() {
        // A change counts only when slot 0, the leader, is filled and the total cost fits within
        // m_deckCostLimit. Otherwise false is returned even if LocalDeckChangeOK was called.
        if (m_deckSet[0].listNo != 0 && GetTotalDeckCost() <= m_deckCostLimit) {
            return m_isLocalDeckChange;
        }
        return false;
    }

    public void LocalDeckChangeOK() {

        // Marks the submit state as ready and records the pending change for isLocalDeckChange.
        submitStatusOK();
        m_isLocalDeckChange = true;

    }

    private void LocalDeckChangeDisable() {
        // Withdraws readiness but leaves the slots as they are; LocalDeckChangeParamClear also
        // empties them.
        submitStatusReset();
        m_isLocalDeckChange = false;
        IS_EVOL_SUBMIT_OK = false;
    }

    public void LocalDeckChangeParamClear() {
        DeckSetReset();
        submitStatusReset();
        m_isLocalDeckChange = false;
        IS_EVOL_SUBMIT_OK = false;
    }

    private void updateGameDeck() {
        // Sends one card id per slot, with 0 for empty slots, to GameManager in slot order.
        int[] idArray = new int[DECK_CARD_LIMIT];
        for (int i = 0; i < DECK_CARD_LIMIT; ++i) {
            idArray[i] = (int)m_deckSet[i].cardID;
        }
        EL_Singleton<GameManager>.GetInstance().GameManagerSetDeck(idArray);
    }

    private void SetDeckNo(int deckNo) {
        // Selecting the current deck keeps the slots. Any other deck number empties every slot
        // before switching.
        if (deckNo == m_curDeckNo) {
            return;
        }
        foreach (LocalDeckSet set in m_deckSet) {
            set.cardID = 0;
            set.listNo = 0;
        }
        m_curDeckNo = deckNo;
    }
    #endregion
    
    /*=====================================================*/
    // DropBoxDeckInit
    /*=====================================================*/
    private void DropBoxDeckInit() {
        // Create dropboxbutton
        DeleteCardsHitShadow();
        // DeleteCardsHitShadow above also re-enables the back key. The drop box is then rebuilt
        // from scratch.
        Destroy(DropBoxContainerObj);
        DropBoxContainerMake();

        int j = 0;
        // Slot i takes the first card k in 1 to CardsCount whose deck order is i+1, or stays empty
        // when none has it.
        for (int i = 0; i < DECK_CARD_LIMIT; i++) {
            m_deckSet[i].listNo = 0;
            m_deckSet[i].cardID = 0;
            for (int k = 1; k <= CardsCount; k++) {
                if (m_cardInfoList[k].getDeckOrder() == (i + 1)) { // 配置チェック
                    m_deckSet[i].listNo = k;
                    m_deckSet[i].cardID = m_cardInfoList[k].id;
                    break;
                }
            }
        }

        DropBoxcards = new GameObject[DECK_CARD_LIMIT];
        for (int i = 0; i < DECK_CARD_LIMIT; i++) {
            // Filled slots are named by their list number and empty slots by "NOSET_" plus the
            // slot index, so other code can identify them by name.
            if (m_deckSet[i].listNo != 0) {
                DropBoxcards[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_L1"));
                string no = m_deckSet[i].listNo.ToString("D");
                DropBoxcards[i].gameObject.name = no;
            }
            else {
                DropBoxcards[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card_LN"));
                string no = "NOSET_" + i.ToString("D");
                DropBoxcards[i].gameObject.name = no;
            }
            DropBoxcards[i].transform.parent = DropBoxContainerObj.transform;
            // Slot 0, the leader, sits alone at full scale, and its position is what GetDropBoxPos
            // returns. The others are drawn at 0.8 scale in a row stepping 85 units from -152. j
            // starts at 0 and wraps from 5 to 1, so slots 1 to 4 sit at x -67, 18, 103 and 188,
            // and slot 5 returns to -67.
            if (i != 0) {
                DropBoxcards[i].transform.localPosition = new Vector3(-152 + (j * 85), 70, LAYER_2);
                DropBoxcards[i].transform.localScale = new Vector3(0.8f, 0.8f, 1);
            }
            else {
                DropBoxcards[i].transform.localPosition = new Vector3(-176.5f, 90, LAYER_2);
                DropBoxcards[i].transform.localScale = new Vector3(1, 1, 1);
                m_deckCardDropBoxPos = DropBoxcards[i].transform.localPosition;
            }

            j++;
            if (j == 5) {
                j = 1; // 0から抜

            }
        }

        // The header and tutorial dialog are set up only after every slot object exists.
        CreateDropBoxHeader(InType.DboxHeaderDeck, DropBoxContainerObj);
        EL_Singleton<CardTutorial>.GetInstance().TutorialDialogInit();
    }

}
