/*
 * Handles two card screens: editing a five-slot deck and evolving a card. The deck handlers write
 * a card's 1-based slot into its m_cardInfoList entry and mirror it in m_deckSet. They recompute
 * the cost-over flag and pick a local change state, then rebuild the drop box. Submitting compacts
 * the slots into an ID array for one of two request paths, and each response stores deck data,
 * attaches small textures and reloads the card list. For evolution, EvolSet[0] holds the base
 * card's list index, slots 1 to 8 are filled automatically with matching material cards, and
 * IsEvolSubmitOK gates the confirm dialog. The image callbacks run in a chain: after-image, then
 * the before images, then the movie.
 */
using System;
using System.Collections;
using UnityEngine;
//using Type = Cards.Type;
//using Mix = Cards.Mix;
//using Miracle = Cards.Miracle;

public partial class CardManager : EL_Singleton<CardManager>
{
    /// <summary>
    /// in_name is parsed as an m_cardInfoList index and in_deckpos is a 1-based slot. The method
    /// only acts when the card's deck order is 0, so dropping a card that already sits in a slot
    /// changes nothing. A non-numeric name makes int.Parse throw.
    /// </summary>
    public void DropBoxDeckCardSet(Vector3 in_cardpos, string in_name, int in_deckpos)
    {
        Debug.Log ("|----DropBoxDeckCardSet----|");
        Debug.Log ("|--------------------------|");
        
        Debug.Log ("in_name:"+in_name);
        Debug.Log ("in_deckpos:"+in_deckpos);

        int num = int.Parse(in_name);

        if (m_cardInfoList[num].getDeckOrder(0) == 0) {
            m_cardInfoList[num].setDeckOrder(in_deckpos,0);
            // Slot numbers are 1-based and m_deckSet is 0-based, so in_deckpos 1 writes
            // m_deckSet[0]; no range check is done here.
            m_deckSet[(in_deckpos-1)].listNo = num;
            m_deckSet[(in_deckpos-1)].cardID = m_cardInfoList[num].id;


            updateGameDeck();

            // The cost check runs after the slot and the game deck are updated, so the total
            // includes the card just placed.
            m_isDeckCostOver = (GetTotalDeckCost () > m_deckCostLimit);
            
            // The state can only become OK or disabled while slot 1 (m_deckSet[0]) holds a card;
            // with slot 1 empty the change state is cleared whatever the cost.
            if( m_deckSet[0].listNo != 0 )
            {
                if( !m_isDeckCostOver ){
                    LocalDeckChangeOK();
                }
                else
                {
                    LocalDeckChangeDisable();
                }
            }
            else
            {
                LocalDeckChangeParamClear();
            }

            // setupDropBoxDeck is stored as the load-image delegate before the middle images are
            // requested, so here the rebuild and sound are left to that delegate instead of
            // running inline.
            m_loadImageDelegate = setupDropBoxDeck;
            loadMiddleImageDeck();
        }
    }
    /// <summary>
    /// The card is found by raycast at in_cardpos, not through in_name. An empty raycast result, or
    /// a deck order outside 1 to 5, leaves everything unchanged.
    /// </summary>
    public void CardDeckCardRemove(Vector3 in_cardpos, string in_name)
    {
        string raycast_cardname = string.Empty;
        raycast_cardname = CardManager_RaycastHit(in_cardpos);
        if (raycast_cardname != string.Empty){
            string set_name = raycast_cardname;
            int set_num = int.Parse (set_name);
            int deck_pos = m_cardInfoList[set_num].getDeckOrder(0);
            Debug.Log ("deck_pos:"+deck_pos);
            if (deck_pos>=1 && deck_pos<=5){
                // Both the slot and the card's own deck order are cleared, so the slot and the
                // card agree that the card is out of the deck.
                m_deckSet[deck_pos - 1].listNo = 0;
                m_deckSet[deck_pos - 1].cardID = 0;
                m_cardInfoList[set_num].setDeckOrder(0,0);

                updateGameDeck();
                
                m_isDeckCostOver = (GetTotalDeckCost () > m_deckCostLimit);
                
                // Removing from slot 1 always ends in the clear branch, because slot 1 is now
                // empty; the explicit deck_pos test gives the same result as the listNo test.
                if( deck_pos != 1 &&  m_deckSet[0].listNo != 0 )
                {
                    if( !m_isDeckCostOver ){
                        LocalDeckChangeOK();
                    }
                    else
                    {
                        LocalDeckChangeDisable();
                    }
                }
                else
                {
                    LocalDeckChangeParamClear();
                }

                // Unlike a drop, removal rebuilds the drop box and card list at once and plays
                // sound 5 instead of 4.
                DropBoxDeckInit();
  
                CardList_Init (false);
                CardManager_SEPlay (5);
            }
            
        }
    }

    /// <summary>
    /// Puts the dragged card (in_name) into the slot of the card hit by raycast at in_cardpos. A
    /// hit card with deck order 0 is not in a slot, so nothing happens.
    /// </summary>
    public void DropBoxDeckChange(Vector3 in_cardpos, string in_name)
    {
        Debug.Log ("|----DropBoxDeckChange-----|");
        Debug.Log ("|--------------------------|");

        string raycast_cardname = string.Empty;
        raycast_cardname = CardManager_RaycastHit(in_cardpos);

        if(raycast_cardname != string.Empty){
            int set_num_pre = int.Parse (raycast_cardname);
            int deck_pos = m_cardInfoList[set_num_pre].getDeckOrder(0);

            if(deck_pos != 0){

                string set_name = in_name;
                int set_num_post = int.Parse (set_name);

                // The list index of the slot's current occupant is read before the slot is
                // overwritten, so that card's deck order can be cleared at the end.
                int deleteNo = m_deckSet[(deck_pos-1)].listNo;

                Debug.Log ("set cardNo:"+m_cardInfoList[set_num_post].getDeckOrder(0));
                Debug.Log ("delete cardNo:"+m_cardInfoList[deleteNo].getDeckOrder(0));
                if( m_cardInfoList[set_num_post].getDeckOrder(0) == 1
                    && m_cardInfoList[deleteNo].getDeckOrder(0) == 0 
                    ) {
                    return;
                }

                // Only a card that is not already in the deck can replace the occupant; cards
                // already in a slot are not moved between slots here.
                if(m_cardInfoList[set_num_post].getDeckOrder(0) != 0) {
                    return;
                }

                m_cardInfoList[set_num_post].setDeckOrder((deck_pos),0);
                m_deckSet[(deck_pos-1)].listNo = set_num_post;
                m_deckSet[(deck_pos-1)].cardID = m_cardInfoList[set_num_post].id;

                updateGameDeck();

                m_isDeckCostOver = (GetTotalDeckCost () > m_deckCostLimit);
                
                if( m_deckSet[0].listNo != 0 )
                {
                    if( !m_isDeckCostOver ){
                        LocalDeckChangeOK();
                    }
                    else
                    {
                        LocalDeckChangeDisable();
                    }
                }
                else
                {
                    LocalDeckChangeParamClear();
                }

                // The displaced card's deck order is reset last, which makes it selectable again
                // in the card list.
                m_cardInfoList[deleteNo].setDeckOrder(0,0);

                m_loadImageDelegate = setupDropBoxDeck;
                loadMiddleImageDeck();

            }
        }
    }


    /// <summary>
    /// Deferred tail of a deck drop or change: it rebuilds the drop box, refreshes the card list
    /// without a full reset, and plays sound 4.
    /// </summary>
    private void setupDropBoxDeck(){
        DropBoxDeckInit();
        CardList_Init(false);
        CardManager_SEPlay (4);
    }
    /// <summary>
    /// Submit handler, active only in DECKCHANGE mode. If isLocalDeckChange holds, a request is
    /// sent. Otherwise a cost-over dialog is shown when the total cost exceeds the limit, and if
    /// neither applies the touch lock is released.
    /// </summary>
    private void CardSetDeckStart()
    {
        if (GetMode () == (int)BaseMode.DECKCHANGE) {
            if (isLocalDeckChange ()) {
                SetRendaSafe(1f);
                CreateCardsHitShadow();

                Debug.Log ("|------Deck Change------|");

                // When GetIsSubmitBack is true, the second request path runs: it stores the deck
                // in GameManager before sending and reinitialises the screen afterwards. Otherwise
                // the first path plays sound 1 and sends.
                if( GetIsSubmitBack() ) {
                    CardManagerNetworkRequest_UserDeckChange2 ();
                } else {
                    CardManager_SEPlay (1);
                    CardManagerNetworkRequest_UserDeckChange ();
                }


                submitStatusReset ();

            } else if (GetTotalDeckCost() > m_deckCostLimit){

                string dialogTitle = GameString.GetString("CARD_DECKBACK_DIALOG_TITLE");
                string dialogBody = GameString.GetString("CARD_DECK_DIALOG_WARNING_COSTOVER");
                
                // The dialog prefab is instantiated first and then configured through the
                // DialogManager singleton with type, text, auto-destroy and close callback; every
                // dialog in this file follows this pattern.
                UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, dialogTitle, dialogBody);
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(new System.Action<int>(onCardWorningDelegate_OK));

            } else {
                m_touchLock = false;
            }
        } 
    }



    /// <summary>
    /// Compacts the five slots so that filled ones come first. Example: cardIDs [A,0,B,0,C] give
    /// idArray [A,B,C], slots 0 to 2 get listNo 1,2,3 with those IDs, and slots 3 and 4 become
    /// zero. m_newDeckImage[0..n-1] gets the matching IDs, in the same order as idArray.
    /// </summary>
    private int[] userDeckChangeCommon(bool isSubmit){
        ArrayList useDeckList = new ArrayList();
        int setCount = 0;


        // The loop is fixed at five slots, the same range that CardDeckCardRemove accepts.
        for( int i=0;i<5;i++ ){
            if( m_deckSet[i].cardID != 0 ){
                useDeckList.Add(m_deckSet[i].cardID);
                // The card is looked up by its unique ID through getCardInfoIdx rather than by
                // listNo.
                this.m_newDeckImage[setCount].id = m_cardInfoList[ getCardInfoIdx(m_deckSet[i].cardID) ].id;
                
                //送信済ならスモールカードイメージは更新しない
                if( !isSubmit )
                {
                    this.m_newDeckImage[setCount].smallTex = m_cardInfoList[ getCardInfoIdx(m_deckSet[i].cardID) ].smallTex;
                }
                setCount++;
            }

            // The deck order of every slot's listNo entry is cleared, including empty slots whose
            // listNo is 0, before the slots are rewritten below.
            m_cardInfoList[ m_deckSet[i].listNo ].setDeckOrder(0,0);
            this.m_deckSet[i].listNo = 0;
            this.m_deckSet[i].cardID = 0;
        }

        //引数用
        int[] idArray = new int[useDeckList.Count];

        //store
        for( int i=0;i<useDeckList.Count;i++ ){
            // ArrayList holds boxed ints, so each value is unboxed with an int cast.
            idArray[i] = (int)useDeckList[i];
            this.m_deckSet[i].listNo = i+1;
            this.m_deckSet[i].cardID = idArray[i];    
        }

        return idArray;
    }

    /// <summary>
    /// First submit path. The compaction runs with isSubmit true, so m_newDeckImage keeps its
    /// earlier small textures, and the response handler looks textures up from the user card list
    /// instead.
    /// </summary>
    private void CardManagerNetworkRequest_UserDeckChange(){
        Debug.Log ("CardManagerNetworkRequest_UserDeckChange");

        int[] idArray = userDeckChangeCommon(true);

        NetworkRequestManager.GetInstance().requestUserDeckChange( idArray, new NetworkRequestManager.UserDeckChangeDelegate(DelegateUserDeckChange), new NetworkRequestManager.UserDeckChangeErrorDelegate(DelegateUserDeckChangeError) );
    }
    /// <summary>
    /// A negative result opens a yes/no network error dialog: answer 0 moves to the FATAL scene and
    /// any other answer resends through the first path. A non-negative result stores the returned
    /// deck and card data.
    /// </summary>
    private void DelegateUserDeckChange(int result,
                                               ArrayList userCardDataList,
                                               ArrayList userDeckDataList){

        Debug.Log (" === DelegateUserDeckChange === "); 

        if(result < 0){
            Debug.LogError( "Fatal error:" + result );
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, _result =>{
                if(_result == 0)
                {
                    //アプリ終了
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                }
                else
                {
                    //リトライ
                    CardManagerNetworkRequest_UserDeckChange();
                }
            } );

        } else {

            //デッキデータは保存しておく
            EL_Singleton<GameManager>.GetInstance().SetUserDeckDataList(userDeckDataList);

            //新しいスモールカードイメージを更新しておく
            string[] cacheCardArray = new string[ userDeckDataList.Count ];
            // Deck entries are paired with m_newDeckImage by position, which relies on the server
            // returning the deck in the order userDeckChangeCommon built. Each card's smallTexture
            // comes from the user card that getUserCardIdxFilterSmallTex finds for the ID.
            for( int i=0;i<cacheCardArray.Length;i++ ){
                Debug.Log("DelegateUserDeckChange:"+i);
                UserDeckData deck = (UserDeckData)userDeckDataList[i];

                int id = this.m_newDeckImage[i].id;
                int card_idx = getUserCardIdxFilterSmallTex(id);
                UserCardData card = userCardList[card_idx] as UserCardData;
                deck.smallTexture = card.smallTexture;
            }


            // The user card list is rebuilt from the response and sorted, then card image data is
            // requested with GoCardListInit as the completion callback.
            NetWorkRequestDelegateToUserCardListSet(userCardDataList);
            UserCardData_Set();
            sortObject();
            isCardSortInit = true;
            CardManagerNetworkRequest_UserCardImageData_S(GoCardListInit);
        }
    }
    
    /// <summary>
    /// Request-level failure for the first path: the same yes/no dialog, where answer 0 goes to
    /// FATAL and any other answer retries the first path.
    /// </summary>
    private void DelegateUserDeckChangeError(int state)
    {
        Debug.Log (" === DelegateUserDeckChangeError === ");
        Debug.LogError( "Fatal error:" + state );

        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, state, _result=>{
            if(_result == 0)
            {
                //アプリ終了
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            }
            else
            {
                CardManagerNetworkRequest_UserDeckChange();
            }
        } );
    }




    /// <summary>
    /// Second submit path. The compaction runs with isSubmit false, so current small textures are
    /// copied into m_newDeckImage. The deck is stored in GameManager before the request is sent.
    /// </summary>
    private void CardManagerNetworkRequest_UserDeckChange2(){
        Debug.Log ("CardManagerNetworkRequest_UserDeckChange2");

        int[] idArray = userDeckChangeCommon(false);

        //送信済み場合はサーバ通信前に、デッキを保存しておく
        EL_Singleton<GameManager>.GetInstance().GameManagerSetDeck( idArray );
        NetworkRequestManager.GetInstance().requestUserDeckChange( idArray, new NetworkRequestManager.UserDeckChangeDelegate(DelegateUserDeckChange2), new NetworkRequestManager.UserDeckChangeErrorDelegate(DelegateUserDeckChangeError2) );
    }
    
    /// <summary>
    /// Same error handling as the first path, but retries go to the second path.
    /// </summary>
    private void DelegateUserDeckChange2(int result,
                                              ArrayList userCardDataList,
                                              ArrayList userDeckDataList){

        Debug.Log (" === DelegateUserDeckChange2 === "); 

        if(result < 0){
                        
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, _result =>{
                if(_result == 0)
                {
                    //アプリ終了
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                }
                else
                {
                    //リトライ
                    CardManagerNetworkRequest_UserDeckChange2();
                }
            } );
        }
        else {
            
            //デッキデータは保存しておく
            EL_Singleton<GameManager>.GetInstance().SetUserDeckDataList(userDeckDataList);

            //新しいスモールカードイメージを更新しておく
            string[] cacheCardArray = new string[ userDeckDataList.Count ];
            for( int i=0;i<cacheCardArray.Length;i++ ){
                UserDeckData deck = (UserDeckData)userDeckDataList[i];
                // Small textures come straight from m_newDeckImage, again paired by position with
                // the returned deck entries.
                deck.smallTexture = this.m_newDeckImage[i].smallTex;
                
            }

            NetWorkRequestDelegateToUserCardListSet(userCardDataList);
            UserCardData_Set();
            sortObject();
            isCardSortInit = true;
            // After image data arrives, this path also clears IsSubmitAndBack, removes the
            // tutorial finger and calls setInitExec(false) before Init(), so the whole screen is
            // reinitialised rather than only the card list.
            CardManagerNetworkRequest_UserCardImageData_S( ()=>{   
                GoCardListInit();

                //後からデッキ変更した場合は以下の値もデフォルトに戻す
                IsSubmitAndBack = false;
                EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerDestroy();
                this.setInitExec(false);
                
                Init();
            });
            
        }
    }
    
    /// <summary>
    /// Request-level failure for the second path; a non-zero answer retries the second path, not
    /// the first.
    /// </summary>
    private void DelegateUserDeckChangeError2(int state)
    {
        Debug.Log (" === DelegateUserDeckChangeError2 === ");
        Debug.LogError( "Fatal error:" + state );
        
        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, state, _result=>{
            if(_result == 0)
            {
                //アプリ終了
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            }
            else
            {
                //リトライ
                CardManagerNetworkRequest_UserDeckChange2();
            }
        } );
    }


    /// <summary>
    /// Returns the base card's m_cardInfoList index; 0 means no base is selected.
    /// </summary>
    public int getEvolBaseIndex(){
        return EvolSet[0];
    }
    /// <summary>
    /// index is used directly into EvolSetCardParam without a bounds check.
    /// </summary>
    public EVOL_CARD_PARAM getEvolCardParam(int index){
        return EvolSetCardParam[index].type;
    }
    
    /// <summary>
    /// True only in EVOL mode with a base selected, when some slot records this unique ID as a
    /// material that could not be used because the card is in the deck. DropBoxEvolCardSet sets
    /// these records.
    /// </summary>
    public bool checkEvolCardInDeck( int uniqueID ){
        if( GetMode() == (int)BaseMode.EVOL ){
            if( EvolSet[0] != 0 ){
                foreach(EvolCardParam evolParam in this.EvolSetCardParam){
                    if (evolParam.uniqueID == uniqueID && evolParam.type == EVOL_CARD_PARAM.DECK)
                        return true;
                }
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Same check as checkEvolCardInDeck, but for materials held back because they are marked
    /// favorite.
    /// </summary>
    public bool checkEvolCardInEvol( int uniqueID ){
        if( GetMode() == (int)BaseMode.EVOL ){
            if( EvolSet[0] != 0 ){
                foreach(EvolCardParam evolParam in this.EvolSetCardParam){
                    if (evolParam.uniqueID == uniqueID && evolParam.type == EVOL_CARD_PARAM.FAVORITE)
                        return true;
                }
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Set from the base card's evolMoney in DropBoxEvolCardSet and reset to 0 by EvolBaseClear.
    /// </summary>
    public int getTotalEvolCost() {
        return evol_base_cost;
    }
    
    /// <summary>
    /// in_num is a 0-based material index here, while getEvolSozaiRarity takes a 1-based one; both
    /// read from the base card's entry.
    /// </summary>
    public int getEvolSozaiAttr(int in_num){
        return m_cardInfoList[getCardInfoIdx(EvolSetCardID[0])].evolSozaiAttr[in_num];
    }
    
    public int getEvolSozaiRarity(int in_num){
        Debug.Log("EvolSet :"+ EvolSet[0]);
        Debug.Log("in_num :"+ in_num);
        Debug.Log("getEvolSozaiRarity :"+ m_cardInfoList[EvolSet[0]].evolSozaiRarity[in_num-1]);
        // in_num 1 reads evolSozaiRarity[0], so callers pass slot numbers 1 to 8.
        return m_cardInfoList[getCardInfoIdx(EvolSetCardID[0])].evolSozaiRarity[in_num-1];
    }
    
    /// <summary>
    /// Slots hold list indices, so any value of 0 or below counts as empty.
    /// </summary>
    public bool getEvolIsNone(int in_num){
        if(EvolSet[in_num] > 0){
            return false;
        }
        return true;
    }

    /// <summary>
    /// Snapshots the current selection for the evolution effect. Slot 0 gets the base image name,
    /// slots 1 to GetEvolSubCount() get material names with race flags, and the material IDs are
    /// collected. Example: a base with 3 materials gives dump_evol_before_count 4, names [0..3] and
    /// three IDs.
    /// </summary>
    private void EvolParamSet(){

        //synthesis
        dump_evol_before_count = 0;
        dump_evol_before_count = GetEvolSubCount() + 1;

        // All nine name and race entries are cleared first, so names left from a larger earlier
        // selection are not carried over.
        for(int j=0;j<=8;j++){
            beforeEvolCardsMiddleName_dump[j] = string.Empty;
            CardsRaceDump[j] = 0;
        }

        ArrayList tmpArray = new ArrayList(); 
        
        //before
        EvolBase_CardID = EvolSetCardID[0];
        Debug.Log("evol-id-base:"+EvolBase_CardID);
        beforeEvolCardsMiddleName_dump[0] = m_cardInfoList[EvolSet[0]].imageNameMiddle;
        
        // Slots are read from 1 up to the material count, so this expects the filled material
        // slots to be the leading ones.
        for(int i=1;i<=GetEvolSubCount();i++){
            CardsRaceDump[i] = 1;
            beforeEvolCardsMiddleName_dump[i] = m_cardInfoList[EvolSet[i]].imageNameMiddle;
            Debug.Log("evol-id:"+EvolSetCardID[i]);
            tmpArray.Add(EvolSetCardID[i]);
        }
        this.subcount_dump = GetEvolSubCount();

        Debug.Log("datacount:"+tmpArray.Count);
        EvolSozaiList_CardID = tmpArray;
        
    }

    /// <summary>
    /// evolParam 1 marks the base card, so only that mark is cleared; material marks (values above
    /// 1) are left for EvolSubClear. The list is walked from index 1 to getCardsCount() inclusive.
    /// </summary>
    public void EvolBaseClear(){
        EvolBase_CardID = 0;
        EvolSet[0] = 0;
        EvolSetCardID[0] = 0;

        for(int i=1;i<=getCardsCount();i++){
            if(m_cardInfoList[i].evolParam == 1){
                m_cardInfoList[i].evolParam = 0;
            }
        }
        evol_base_cost = 0;
    }
    
    /// <summary>
    /// Materials carry evolParam 1+slot, for example 4 for slot 3, so the test for values above 1
    /// clears every material mark and leaves the base's 1 alone.
    /// </summary>
    public void EvolSubClear(){
        for(int i=1;i<=getCardsCount();i++){
            if(m_cardInfoList[i].evolParam > 1){
	            m_cardInfoList[i].evolParam = 0;
	        }
        }

        for(int i=1;i<=8;i++){
            EvolSet[i] = 0;
            EvolSetCardID[i] = 0;
        }
        if(EvolSozaiList_CardID != null){
            Debug.Log("EvolSozaiList_CardID reset");
            EvolSozaiList_CardID = null;
        }
        evol_subcount_full_dump = 0;

    }


    /// <summary>
    /// When submit is allowed, a yes/no confirm opens with onEvolConfirm. Otherwise the IsGoEvol
    /// code selects a message: 3 or 4 for no card, 5 for no money, 6 for max level. Any other code,
    /// including 0 when only the money check failed, shows no dialog and just releases the touch
    /// lock.
    /// </summary>
    private void CardEvolStart(){

        Debug.Log ("/================/CardEvolStart/================/");
        if(IsEvolSubmitOK()){
            SetRendaSafe( 1f );
            CreateCardsHitShadow();
            string dialogTitle = GameString.GetString("CARD_EVOL_DIALOG_TITLE");
            string dialogBody = GameString.GetString("CARD_EVOL_DIALOG_BODY");
            
            UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, dialogTitle, dialogBody);
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(new System.Action<int>(onEvolConfirm));

        } else {
            int errorType = IsGoEvol();
            Debug.Log("IsGoEvol status:"+IsGoEvol());
            string dialogTitle = GameString.GetString("CARD_EVOL_DIALOG_TITLE");
            string dialogBody = string.Empty;

            if( errorType == 4||
               errorType == 3) {
                dialogBody = GameString.GetString("CARD_EVOL_DIALOG_WARNING_NOCARD");
            } else if ( errorType == 5 ) {
                dialogBody = GameString.GetString("CARD_EVOL_DIALOG_WARNING_NOMONEY");
            } else if ( errorType == 6 ) {
                dialogBody = GameString.GetString("CARD_EVOL_DIALOG_WARNING_MAXLV");
            } else {
                
            }

            if (dialogBody != string.Empty) {
                UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, dialogTitle, dialogBody);
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(new System.Action<int>(onEvolErrorConfirm));


            } else {
                m_touchLock = false;
            }

        }
    }

    /// <summary>
    /// The evolution request is sent before the submit status is reset.
    /// </summary>
    private void GoEvolution(){
        CardManagerNetworkRequest_Evol();        
        submitStatusReset ();
    }

    /// <summary>
    /// Only answer 1 starts the evolution and fades out. Any other answer releases the touch lock
    /// and removes the hit shadow that CardEvolStart created.
    /// </summary>
    private void onEvolConfirm(int result){
        if( result == 1 ){
            GoEvolution ();
            EL_Singleton<FaderManager>.GetInstance().FadeOut_Master();
            
        }else{
            m_touchLock = false;
            DeleteCardsHitShadow();
        }
    }
    
    /// <summary>
    /// Whatever the answer, the warning dialog's close removes the hit shadow and releases the
    /// touch lock.
    /// </summary>
    private void onEvolErrorConfirm(int result){
        DeleteCardsHitShadow();
        m_touchLock = false;
    }

    /// <summary>
    /// Plays the Gacha BGM and places the movie prefab under this object at local origin and unit
    /// scale. It disables the UI camera and fades in; the before-image callback starts it.
    /// </summary>
    private void EvolMovInit(){
        EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.BGM.Gacha);
        scene_obj = ((UnityEngine.GameObject) UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Card/_Torvodex/Evol_mov")));
        scene_obj.transform.parent = gameObject.transform;
        scene_obj.transform.localPosition =  UnityEngine.Vector3.zero;
        scene_obj.transform.localScale = UnityEngine.Vector3.one;

        EL_Singleton<GameManager>.GetInstance().UICamera.enabled = false;

        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
        
    }
    /// <summary>
    /// With a base selected, the drop box is rebuilt only through delegateDropBoxEvolInit after the
    /// base image load is started. With no base it is rebuilt at once.
    /// </summary>
    private void DropBoxEvolInit() {
        Debug.Log("DropBoxEvolInit===========================================");
        Debug.Log("==========================================================");
        Debug.Log("==========================================================");
        
        EVOL_IMAGE_LOAD_COMPLETE = false;
        if (EvolSet[0] != 0) {
            // EvolSetCardID holds the unique ID, which is mapped to a userCardList index to get
            // the cardId for the image load.
            int userIdx = getUserCardIdx(EvolSetCardID[0]);

            m_loadImageDelegate = delegateDropBoxEvolInit;
            loadImageEvol( ((UserCardData)userCardList[userIdx]).cardId );
            
        } else {
            delegateDropBoxEvolInit();
        }
    }
    /// <summary>
    /// Destroys and recreates the container, updates the submit button from IsEvolSubmitOK, then
    /// lays out nine backgrounds and nine slot cards in two passes.
    /// </summary>
    private void delegateDropBoxEvolInit(){

        UnityEngine.Object.Destroy(DropBoxContainerObj);
        DropBoxContainerMake ();
        
        if( IsEvolSubmitOK() ){
            submitStatusOK ();
        } else {
            submitStatusReset ();
        }

        

        // j is the column and k the row. Slot 0 is a large card at a fixed position. Slots 1 to 4
        // take columns 1 to 4 of row 1, and after slot 4 j reaches 5 and wraps to 1 with k 2, so
        // slots 5 to 8 fill row 2. For example, slot 1 sits at x = -152 + CARD_BASE_SCALE_X, y =
        // 195 - CARD_BASE_SCALE_Y.
        int CardsId, i, j, k;
        k=1;j=0;
        DropBoxcards_back = new UnityEngine.GameObject[9];
        for (i = 0; i < 9; i++) {
            if (i != 0) {
                DropBoxcards_back [i] = ((UnityEngine.GameObject) UnityEngine.Object.Instantiate (UnityEngine.Resources.Load ("Prefabs/Card/Cards_Card_N")));
                DropBoxcards_back [i].transform.parent = DropBoxContainerObj.transform;
                DropBoxcards_back [i].transform.localPosition = new UnityEngine.Vector3 (-152f + (((float)j) * CARD_BASE_SCALE_X), 195f + (((float)k) * (0f - CARD_BASE_SCALE_Y)), LAYER_1);
                DropBoxcards_back [i].transform.localScale = new UnityEngine.Vector3 (1f, 1f, 1f);
                DropBoxcards_back [i].gameObject.name = "Cards_Card_N";
            } else {
                DropBoxcards_back [i] = ((UnityEngine.GameObject) UnityEngine.Object.Instantiate (UnityEngine.Resources.Load ("Prefabs/Card/Cards_Card_LN")));
                DropBoxcards_back [i].transform.parent = DropBoxContainerObj.transform;
                DropBoxcards_back [i].transform.localPosition = new UnityEngine.Vector3 (-178f, 90f, LAYER_1);
                DropBoxcards_back [i].transform.localScale = new UnityEngine.Vector3 (1f, 1f, 1f);
                DropBoxcards_back [i].gameObject.name = "Cards_Card_LN";
            }
            j++;
            if(j==5) {j=1;k++;}		
        }

        k=1;j=0;
        DropBoxcards = new UnityEngine.GameObject[9];
        for (i = 0; i < 9; i++) {
            CardsId = 0;

            Debug.Log("DropBoxEvolInit-i:"+i);

            //进化下方的卡组
            if (i != 0) {

                Debug.Log("EvolSet[i]"+EvolSet[i]);

                // A filled material slot, or an empty slot for which the base still needs a
                // material (evolSozai[i-1] above 0), gets a card object named with the slot number
                // i. Other slots stay null.
                if (EvolSet[i] != 0) {
                    DropBoxcards [i] = ((UnityEngine.GameObject) UnityEngine.Object.Instantiate (UnityEngine.Resources.Load ("Prefabs/Card/Cards_Card_sell")));
                    DropBoxcards [i].transform.parent = DropBoxContainerObj.transform;
                    DropBoxcards [i].transform.localPosition = new UnityEngine.Vector3 (-152f + (((float)j) * CARD_BASE_SCALE_X), 195f + (((float)k) * (0f - CARD_BASE_SCALE_Y)), LAYER_2);
                    DropBoxcards [i].transform.localScale = new UnityEngine.Vector3 (1f, 1f, 1f);
                    CardsId = i;
                    string i_num = CardsId.ToString ("D");
                    DropBoxcards [i].gameObject.name = i_num;							
                }
                else if (
                    (EvolSet[0] != 0) &&
                    (m_cardInfoList[getCardInfoIdx(EvolSetCardID[0])].evolSozai[(i-1)]>0)) {
                    DropBoxcards [i] = ((UnityEngine.GameObject) UnityEngine.Object.Instantiate (UnityEngine.Resources.Load ("Prefabs/Card/Cards_Card_sell")));
                    DropBoxcards [i].transform.parent = DropBoxContainerObj.transform;
                    DropBoxcards [i].transform.localPosition = new UnityEngine.Vector3 (-152f + (((float)j) * CARD_BASE_SCALE_X), 195f + (((float)k) * (0f - CARD_BASE_SCALE_Y)), LAYER_2);
                    DropBoxcards [i].transform.localScale = new UnityEngine.Vector3 (1f, 1f, 1f);
                    CardsId = i;
                    string i_num = CardsId.ToString ("D");
                    DropBoxcards [i].gameObject.name = i_num;
                }


            } else {
                Debug.Log("!!!!==================!!!!");
                Debug.Log("EvolSet[i] :"+EvolSet[i]);

                // The base card object is named with its m_cardInfoList index, unlike material
                // objects, which use slot numbers. With no base, a single cover part is placed
                // instead.
                if (EvolSet[i] != 0) {
                    
                    DropBoxcards [i] = ((UnityEngine.GameObject) UnityEngine.Object.Instantiate (UnityEngine.Resources.Load ("Prefabs/Card/Cards_Card_L1")));
                    DropBoxcards [i].transform.parent = DropBoxContainerObj.transform;
                    DropBoxcards [i].transform.localPosition = new UnityEngine.Vector3 (-175f, 90f, LAYER_2);
                    DropBoxcards [i].transform.localScale = new UnityEngine.Vector3 (1f, 1f, 1f);
                    CardsId = getCardInfoIdx(EvolSetCardID[i]);
                    string i_num = CardsId.ToString ("D");
                    DropBoxcards [i].gameObject.name = i_num;
                } else {
                    // dropbox_parts is reallocated on every rebuild; the old array is not
                    // destroyed here, but its object lived under the container destroyed above.
                    dropbox_parts = new UnityEngine.GameObject[1];
                    dropbox_parts[0] = ((UnityEngine.GameObject) UnityEngine.Object.Instantiate (UnityEngine.Resources.Load ("Prefabs/Card/_Parts/Sozai_Cover")));
                    dropbox_parts[0].transform.parent = DropBoxContainerObj.transform;
                    dropbox_parts[0].transform.localPosition = new UnityEngine.Vector3 (0, 80f, LAYER_2);
                }
            }
            
            j++;
            if(j==5) {j=1;k++;}		
            
        }


        

        CreateDropBoxHeader(InType.DboxHeaderEvol,DropBoxContainerObj);
        
        // While the evolution effect is pending, the middle image of evolMiddleImagename_dump is
        // also requested.
        if (IsCardEvolEffect) {
            string[] dropboxSmallImageArray = new string[1];
            dropboxSmallImageArray[0] = Cards.GetImagePath(evolMiddleImagename_dump);
            NetworkRequestManager.GetInstance().requestImagesByPath(dropboxSmallImageArray, OnEvolMiddleImagesByPathComplete, 0);
        }
    }


    /// <summary>
    /// Any raycast hit clears the whole selection, base and all materials, whichever card was hit.
    /// The emptied state is snapshotted and the drop box rebuilt.
    /// </summary>
    public void CardEvolCardRemove(Vector3 in_cardpos, string in_name)
    {
        Debug.Log ("|----DropBoxEvolCardSet-----|");
        Debug.Log ("|--------------------------|");

        string raycast_cardname = string.Empty;
        raycast_cardname = CardManager_RaycastHit(in_cardpos);
        string set_name = raycast_cardname;
        Debug.Log ("CardEvolCardRemove:"+set_name);
        
        if (raycast_cardname != string.Empty){
            EvolBaseClear();
            EvolSubClear();
            
            EvolParamSet();
            
            DropBoxEvolInit();
            
            CardList_Init (false);
            CardManager_SEPlay (5);
            
            // Because the flag is cleared first, IsEvolSubmitOK yields false here and the reset
            // branch runs.
            IS_EVOL_SUBMIT_OK = false;
            if (IsEvolSubmitOK()) {
                submitStatusOK ();
            } else {
                submitStatusReset ();
            }
            

        }
    }

    /// <summary>
    /// in_name is a list index. Nothing happens unless getCardsEvolNextID reports an evolution
    /// target. The previous selection is cleared, this card becomes the base, and each of the eight
    /// material slots is filled automatically.
    /// </summary>
    public void DropBoxEvolCardSet(string in_name) {
        Debug.Log ("|----DropBoxEvolCardSet-----|");
        Debug.Log ("|--------------------------|");
        string set_name = in_name;
        int c_num = int.Parse(set_name);
        Debug.Log ("c_num:"+c_num);
        IS_EVOL_SUBMIT_OK = false;

        
        if (getCardsEvolNextID(c_num) > 0) {
            
            
            EvolBaseClear();
            EvolSubClear();
            
            
            m_cardInfoList[c_num].evolParam = 1;
            EvolSet[0] = c_num;
            EvolSetCardID[0] = m_cardInfoList[c_num].id;


            evol_base_cost = m_cardInfoList[getCardInfoIdx(EvolSetCardID[0])].evolMoney;

            Debug.Log("EvolSet[0] : "+ EvolSet[0]);

            EVOL_IMAGE_LOAD_COMPLETE = false;
            RequestImagesByPath( getCardInfoIdx(EvolSetCardID[0]) );
            
            
            // Each slot starts empty with uniqueID -1 and type NONE, which the no-candidate branch
            // below uses to tell whether a blocked card was seen.
            for (int j=1; j < 9; j++) {
                bool findDeck = false;
                bool findFavorite = false;
                ArrayList list = new ArrayList();
                EvolSet [j] = 0;
                EvolSetCardID [j] = 0;
                EvolSetCardParam[j].uniqueID = -1;
                EvolSetCardParam[j].type = EVOL_CARD_PARAM.NONE;
                
                for (int i = 1; i <= getCardsCount (); i++) {
                    
                    
                    // Cards whose cardID equals the base's required material for slot j are sorted
                    // three ways. Deck cards are recorded as blocked, favorites are recorded as
                    // blocked, and the rest become candidates unless an earlier slot (k from 0,
                    // which includes the base) already uses that list index.
                    if (m_cardInfoList [i].cardID == m_cardInfoList [c_num].evolSozai [(j - 1)]) {
                        bool find = false;
                        
                        if (m_cardInfoList [i].getDeckOrder (0) != 0) {
                            bool findEvolSet = false;
                            // A blocked card is recorded only if no earlier slot recorded the same
                            // unique ID, so one deck card is not reported for two slots.
                            for( int k=0; k<j; k++ ){
                                if( EvolSetCardParam[k].uniqueID == m_cardInfoList [i].id ){
                                    findEvolSet = true;
                                    break;
                                }
                            }
                            if( !findEvolSet ){
                                EvolSetCardParam[j].uniqueID = m_cardInfoList [i].id;
                            }
                            findDeck = true;
                            
                        } else if (m_cardInfoList [i].favorite != 0) {
                            bool findEvolSet = false;
                            for( int k=0; k<j; k++ ){
                                if( EvolSetCardParam[k].uniqueID == m_cardInfoList [i].id ){
                                    findEvolSet = true;
                                    break;
                                }
                            }
                            if( !findEvolSet ){
                                EvolSetCardParam[j].uniqueID = m_cardInfoList [i].id;
                            }
                            findFavorite = true;

                        } else {
                            for (int k = 0; k < j; k++) {
                                if (EvolSet [k] == i) {
                                    find = true;
                                }
                            }
                            if (!find) {
                                list.Add (i);
                            }
                        }
                    }
                    
                }
                
                // With no free candidate the slot stays empty. If a blocked card was recorded, its
                // type is DECK when any deck match was seen, otherwise FAVORITE, so DECK wins when
                // both occur.
                if (list.Count <= 0) {

                    if( EvolSetCardParam[j].uniqueID != -1 ){
                        if( findDeck ){
                            EvolSetCardParam[j].type = EVOL_CARD_PARAM.DECK;
                        } else if( findFavorite ){
                            EvolSetCardParam[j].type = EVOL_CARD_PARAM.FAVORITE;
                        }
	                }
					
                } else {
                    // The lowest-level candidate is chosen and ties keep the earlier one. Example:
                    // candidates 12 (level 5), 30 (level 2) and 41 (level 2) give 30.
                    int min_lv = getCardsLVs ((int)list [0]);
                    int min_id = (int)list [0];
                    for (int k = 1; k < list.Count; k++) {
                        int target_lv = getCardsLVs ((int)list [k]);
                        if (target_lv < min_lv) {
                            min_id = (int)list [k];
                            min_lv = target_lv;
                        }
                    }
                    
                    int CardsIds = min_id;
                    bool find = false;
                    Debug.Log("DropBoxEvolCardSet::CardsIds[j] :"+CardsIds);
                    for( int k=1; k<j; k++ ){
                        if (EvolSet [k] == CardsIds) {
                            find = true;
                            break;
                        }
                    }
                    if( !find ){
                        // The slot takes the list index and unique ID, and the card is marked with
                        // evolParam 1+j; EvolSubClear relies on that mark.
                        EvolSet [j] = CardsIds;
                        EvolSetCardID [j] = m_cardInfoList [CardsIds].id;
                        m_cardInfoList [CardsIds].evolParam = (1 + j);

                        EvolSetCardParam[j].uniqueID = m_cardInfoList [CardsIds].id;

                        // Submission becomes possible as soon as any material slot is filled.
                        IS_EVOL_SUBMIT_OK = true;
                    }
                }
            }

            // Snapshot, rebuild and list refresh run only for a card that can evolve; the drop
            // then plays sound 4.
            EvolParamSet();
            
            DropBoxEvolInit();

            CardList_Init (false);
            CardManager_SEPlay (4);
        }
    }
 
    /// <summary>
    /// True only when IS_EVOL_SUBMIT_OK is set, IsGoEvol() returns 0 and UserMoney is strictly
    /// above the cost. For example, money 1000 against cost 1000 gives false.
    /// </summary>
    private bool IsEvolSubmitOK() {
        bool result = IS_EVOL_SUBMIT_OK;

        //基礎と所持カードのバリデーション
        if(IsGoEvol() != 0){
            result = false;
        }

        //所持金とのバリデーション
        if(UserMoney > (getTotalEvolCost())){
            if(IS_EVOL_SUBMIT_OK){
            }
            else
            {
                result = false;
            }
        }
        else
        {
            result = false;
        }
        return result;
    }

    private void evolCheckState(){
    }
    private void mixCheckState(){
    }

    /// <summary>
    /// A result below 1 returns without changing any flags. Otherwise the textures are kept, base
    /// first and then materials, in the order the request was built. All request and completion
    /// flags are reset so the next evolution can request again, and a pending effect starts the
    /// movie.
    /// </summary>
    private void OnEvolBeforeMiddleImagesByPathComplete(int result, UnityEngine.Texture2D[] textureArray){

        if(result < 1){
            return;
        }
        
        CardsMiddleTex_Dump = textureArray;
        
        BEFORE_EVOL_IMAGE_MIDDLE_COMPLETE = true;
        
        //画像受信終了
		if ( BEFORE_EVOL_IMAGE_MIDDLE_COMPLETE ) {
            //再利用するためにフラグをOFF
            AFTER_EVOL_IMAGE_MIDDLE_COMPLETE = false;
            AFTER_EVOL_IMAGE_BIG_COMPLETE = false;
			Is_AFTER_EVOL_IMAGE_BIG_REQUEST = false;
			Is_BEFORE_EVOL_IMAGE_MIDDLE_REQUEST = false;
			BEFORE_EVOL_IMAGE_MIDDLE_COMPLETE = false;
			
            //ムービー再生
            if(IsCardEvolEffect){
                IsCardEvolEffect = false;
                EvolMovInit();
                IS_EVOL_SUBMIT_OK = false;
            }
            
        }
        
    }

	/// <summary>
	/// A result below 1 stops the chain here. Otherwise the first texture becomes the
	/// after-evolution big image, and the before-evolution middle images are requested once,
	/// guarded by Is_BEFORE_EVOL_IMAGE_MIDDLE_REQUEST.
	/// </summary>
	private void OnEvolBigImagesByPathComplete(int result, UnityEngine.Texture2D[] textureArray){

        if(result < 1){
            return;
        }
        
        this.evolafter_big_textureArray = textureArray;
        afterEvoltex_big = evolafter_big_textureArray[0];
		
		AFTER_EVOL_IMAGE_BIG_COMPLETE = true;
		
		if ( AFTER_EVOL_IMAGE_BIG_COMPLETE ){
			if (!Is_BEFORE_EVOL_IMAGE_MIDDLE_REQUEST ) {
				Is_BEFORE_EVOL_IMAGE_MIDDLE_REQUEST = true;
				
				// The size comes from the EvolParamSet snapshot; a base with 3 materials requests
				// 4 paths, entry 0 being the base.
				string[] cacheCardArray = new string[dump_evol_before_count];
				for(int i=0;i<dump_evol_before_count;i++){
					Debug.Log("EvolSet_dump-------==========-----------:"+beforeEvolCardsMiddleName_dump[i]);
					cacheCardArray [i] = Cards.GetImagePath (beforeEvolCardsMiddleName_dump [i]);
				}
				NetworkRequestManager.GetInstance().requestImagesByPath(cacheCardArray, OnEvolBeforeMiddleImagesByPathComplete, 0);
			}
		} else {
		}
    }

}
