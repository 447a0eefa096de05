/*
 * Keeps the player's card list ordered and builds the card list screen around it. The sort mode is
 * stored in PlayersStatus. reqSort advances or sets that mode, and sortObject reorders
 * m_cardInfoList, whose entries 1 through getCardsCount() are the owned cards. The per-card
 * sellParam, mixParam and evolParam values hold 1-based slot numbers, and SortSellReSet,
 * SortMixReSet and SortEvolReSet rebuild the SellSet, MixSet and EvolSet arrays from them against
 * the current list positions. CardList_Init creates two pages of card icons plus the pager and
 * drop box. DropBoxHit raycasts from a dragged card's position to choose which mode-specific drop
 * handler receives it.
 */
using UnityEngine;

public partial class CardManager : EL_Singleton<CardManager>
{
	//カード並び替え
	
	//--ソート処理
	private void sortObject(){
		// In get mode, while the tutorial status is 21 or lower the page goes back to the first
		// and the tutorial ordering replaces the normal sort; past that, cards are ordered with
		// sortCompGetID.
		if(getSortMode() == (int)sortNum.get) {
			if(EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() <= 21){
				setListPage(0);
				BubbleSortTUTORIAL();
			}else{
				insertSort(m_cardInfoList,1,1,m_ascending,sortCompGetID);
			}
		}else if (getSortMode() == (int)sortNum.attr) {
			//id
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCardID);
			//cid
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCharaID);
			//攻撃力で群・ソート
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompAtk);
		}else if (getSortMode() == (int)sortNum.hp) {
			//id
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCardID);
			//cid
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCharaID);
			//体力で群・ソート
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompHp);
		}else if (getSortMode() == (int)sortNum.cost) {
			//id
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCardID);
			//cid
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCharaID);
			//コストで群・ソート
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCost);
		}else if (getSortMode() == (int)sortNum.lv) {
			//id
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCardID);
			//cid
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCharaID);
			//レベルで群・ソート
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompLv);
		}else if (getSortMode() == (int)sortNum.type) {
			//id
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCardID);
			//cid
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCharaID);
			//属性で群・ソート
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompAttr);
		}else if (getSortMode() == (int)sortNum.fav) {
			//id
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCardID);
			//cid
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCharaID);
			//お気に入りで群・ソート
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompFav);
		}else if (getSortMode() == (int)sortNum.material) {
			//id
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCardID);
			//cid
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCharaID);
			//エレメントで群・ソート
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompRace);
		}else if (getSortMode() == (int)sortNum.rare) {
			//id
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCardID);
			//cid
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCharaID);
			//レアリティで群・ソート
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompRarity);
		}else{
			// Fallback for any other mode runs only the card ID and chara ID passes. The other
			// branches layer passes the same way, with the last pass deciding the main order;
			// earlier passes only survive as tie order if insertSort keeps equal entries in place.
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCardID);
			insertSort(m_cardInfoList,1,1,m_ascending,sortCompCharaID);
		}
	}
	
	//--出した最中の並び替え方法の文字列取得
	public string getSortText(){
		string sort_string = string.Empty;
		
		// Returns a text key for the current mode, not display text; a mode without its own key
		// gets the get-order key.
		if (getSortMode() == (int)sortNum.get) {
			sort_string = "sort_get_title";
		}else if (getSortMode() == (int)sortNum.attr) {
			sort_string = "sort_atack_title";
		}else if (getSortMode() == (int)sortNum.hp) {
			sort_string = "sort_hp_title";
		}else if (getSortMode() == (int)sortNum.cost) {
			sort_string = "sort_cost_title";
		}else if (getSortMode() == (int)sortNum.lv) {
			sort_string = "sort_level_title";
		}else if (getSortMode() == (int)sortNum.type) {
			sort_string = "sort_attribute_title";
		}else if (getSortMode() == (int)sortNum.fav) {
			sort_string = "sort_fav_title";
		}else if (getSortMode() == (int)sortNum.material) {
			sort_string = "sort_material_title";
		}else if (getSortMode() == (int)sortNum.rare) {
			sort_string = "sort_rare_title";
		}else{
			sort_string = "sort_get_title";
		}
		
		return sort_string;
		
	}
	
	//--売却操作の再設定
	private void SortSellReSet(){
		// Rebuilds SellSet from the current list positions. sellParam is a 1-based sell slot, so a
		// card now at list index 7 with sellParam 3 gives SellSet[2] = 7; cards with sellParam 0
		// leave SellSet untouched.
		for (int j = 1; j <= getCardsCount (); j++) {
			if(m_cardInfoList[j].sellParam != 0){
				Debug.Log ("CardsSellParam:"+m_cardInfoList[j].sellParam);
				SellSet[m_cardInfoList[j].sellParam-1] = j;
			}
		}
	}
	
	//--編成操作の再設定
	private void SortMixReSet(){
		// Same slot-to-list-index mapping as the sell version, applied to MixSet through mixParam.
		for (int j = 1; j <= getCardsCount (); j++) {
			if(m_cardInfoList[j].mixParam != 0){
				Debug.Log ("CardsMixParam:"+m_cardInfoList[j].mixParam);
				MixSet[m_cardInfoList[j].mixParam-1] = j;
			}
		}
	}
	
	//--進化操作の再設定
	private void SortEvolReSet(){
		Debug.Log ("SortEvolReSet==================================//");
		Debug.Log ("|");
		
		Debug.Log ("before EvolSet[0]:"+EvolSet[0]);
		// The base card is the one marked with evolParam 1; if several carry 1, the last one in
		// list order is kept.
		for (int j = 1; j <= getCardsCount (); j++) {
			if(m_cardInfoList[j].evolParam == 1){
				Debug.Log ("CardsEvolParam:"+m_cardInfoList[j].evolParam);
				EvolSet[0] = j;
			}
		}
		
		// Material slots 1 to 8 are rebuilt only when a base index is set; each slot is cleared
		// first, then filled from the base card's evolSozai entry i - 1.
		if (EvolSet[0] != 0) {
			for (int i = 1; i < 9; i++) {
				EvolSet[i] = 0;
				EvolSetCardID[i] = 0;
				
				// The scan does not stop at the first match, so the last qualifying card in list
				// order ends up in the slot; the base card itself never qualifies.
				for (int j = 1; j <= getCardsCount (); j++) {
					if (m_cardInfoList[j].cardID == m_cardInfoList[EvolSet[0]].evolSozai [i - 1] && EvolSet[0] != j) {
						
						Debug.Log ("DropBoxEvolCardSet::CardsIds[j] :" + j);
						
						bool same = false;
						
						// Skips a list index already placed in an earlier slot, so repeated
						// material IDs take different cards: with evolSozai {A, A} and two A
						// cards, slot 1 takes one and slot 2 the other.
						for (int k = 1; k < i; k++) {
							Debug.Log ("k:" + k);
							Debug.Log ("k:" + j);
							Debug.Log ("CardsIds[EvolSet[k]]:" + EvolSet[k]);
							Debug.Log ("CardsIds[j]:" + j);
							
							if (EvolSet[k] == j) {
								same = true;
							}
							
						}
						
						if (!same) {
							
							EvolSet [i] = j;
							EvolSetCardID[i] = m_cardInfoList[j].id;
							// The material card's evolParam becomes slot number i plus 1. The
							// base card uses 1, so each material's evolParam - 1 is its own
							// slot i in EvolSet.
							m_cardInfoList [j].evolParam = 1 + i;
							
							// Any filled material slot marks the evolution as submittable; nothing
							// here sets the flag back to false.
							IS_EVOL_SUBMIT_OK = true;
						}
					}
				}
			}
		}
		Debug.Log ("|");
		Debug.Log ("after EvolSet[0]:"+EvolSet[0]);
		Debug.Log ("SortEvolReSet==================================//");

	}
	
	//並び替えボタンをタップしてリストを並び替える
	public void reqSort(){
		// Cycles to the next mode and wraps to get once end is reached, so from the last mode
		// before end the next tap selects get.
		reqSort(getSortMode()+1 >= (int)sortNum.end ? (int)sortNum.get : getSortMode()+1);
	}
	
	//--並び替え
	public void reqSort(int mode){
		// Locks touch, raises the sort-button flag (read back through getSortButton in
		// CardList_Init), plays the sort sound, stores the mode and then redraws the icon page.
		m_touchLock = true;
		setSortButton(true);
		CardManager_SEPlay (CardSE.SE_ChangeSortKey);
		changeSortMode(mode);
		InitCardIconPage (true);
	}
	
	//--ソートモードを変更できるか(多重タップ時は変更させない)
	private void changeSortMode(int mode){
		// IsSortStart guards against repeated taps: only the first call applies a mode, and later
		// calls do nothing until IsSortStart is false again.
		if(!IsSortStart){
			IsSortStart = true;
			//並び替え方法の変更
			setSortMode(mode);
		}
	}
	
	//--ソートモードを変更できるか。デフォルト
	private void changeSortModeInc(){
		Debug.Log ("changeSortMode:"+getSortMode());
		if(!IsSortStart){
			IsSortStart = true;
			//並び替え方法の変更
			setSortMode(getSortMode()+1);
			Debug.Log ("changeSortMode:"+getSortMode());
			// Wraps to 0 once the incremented mode reaches end.
			if(getSortMode() >= (int)sortNum.end){
				setSortMode(0);
			}
		}
	}
	
	//--ソートモードの番号取得
	public int getSortMode(){
		// The stored mode is clamped: any value below get, or at or above end, reads as get, so
		// callers always receive a mode in range.
		int num = EL_Singleton<PlayersStatus>.GetInstance().GetCardSortMode();
		if(num < (int)sortNum.get || num >= (int)sortNum.end){
			num = (int)sortNum.get;
		}
		return num;
	}
	
	//--ソートモードの番号の代入
	private void setSortMode(int _sortMode){
		// Writes both the local field and PlayersStatus; getSortMode reads only PlayersStatus.
		m_sortMode = _sortMode;
		EL_Singleton<PlayersStatus>.GetInstance().SetCardSortMode(m_sortMode);
	}

	//--バブルソート処理(カードID順)
	private void BubbleSortCardID(){
		// Descending bubble sort over indices 1..count. Each inner pass walks from the end toward
		// i and swaps neighbours when the earlier cardID is smaller, so the largest remaining
		// value settles at i: cardIDs 3,9,5 become 9,3,5 after the first pass and 9,5,3 after the
		// second.
		for (int i = 1; i <= getCardsCount(); i++) {
			for (int j = getCardsCount(); j > i; j--) {
				if (m_cardInfoList[j-1].cardID < m_cardInfoList[j].cardID) {
					setSortParam(i,j);
				}
			}
		}
	}
	//--バブルソート処理(カード獲得順)
	private void BubbleSortGetID(){
		// Same descending pass, keyed on the acquisition id.
		for (int i = 1; i <= getCardsCount(); i++) {
			for (int j = getCardsCount(); j > i; j--) {
				if (m_cardInfoList[j-1].id < m_cardInfoList[j].id) {
					setSortParam(i,j);
				}
			}
		}
	}
	//--バブルソート処理(攻撃力順)
	private void BubbleSortATK(){
		for (int i = 1; i <= getCardsCount(); i++) {
			for (int j = getCardsCount(); j > i; j--) {
				if (m_cardInfoList[j-1].attack < m_cardInfoList[j].attack) {
					setSortParam(i,j);
				}
			}
		}
	}
	//--バブルソート処理(HP順)
	private void BubbleSortHP(){
		for (int i = 1; i <= getCardsCount(); i++) {
			for (int j = getCardsCount(); j > i; j--) {
				if (m_cardInfoList[j-1].nowHp < m_cardInfoList[j].nowHp) {
					setSortParam(i,j);
				}
			}
		}
	}
	//--バブルソート処理(コスト順)
	private void BubbleSortCOST(){
		for (int i = 1; i <= getCardsCount(); i++) {
			for (int j = getCardsCount(); j > i; j--) {
				if (m_cardInfoList[j-1].cost < m_cardInfoList[j].cost) {
					setSortParam(i,j);
				}
			}
		}
	}
	//--バブルソート処理(レベル順)
	private void BubbleSortLV(){
		for (int i = 1; i <= getCardsCount(); i++) {
			for (int j = getCardsCount(); j > i; j--) {
				if (m_cardInfoList[j-1].nowLv < m_cardInfoList[j].nowLv) {
					setSortParam(i,j);
				}
			}
		}
	}
	//--バブルソート処理(属性順)
	private void BubbleSortATTR(){
		for (int i = 1; i <= getCardsCount(); i++) {
			for (int j = getCardsCount(); j > i; j--) {
				// Unlike the other bubble sorts, this one swaps when the earlier type is larger,
				// so types end in ascending order.
				if (m_cardInfoList[j-1].type > m_cardInfoList[j].type) {
					setSortParam(i,j);
				}
			}
		}
	}
	//--バブルソート処理(お気に入り順)
	private void BubbleSortFav(){
		for (int i = 1; i <= getCardsCount(); i++) {
			for (int j = getCardsCount(); j > i; j--) {
				if (m_cardInfoList[j-1].favorite < m_cardInfoList[j].favorite) {
					setSortParam(i,j);
				}
			}
		}
	}
	//--バブルソート処理(チュートリアル用)
	private void BubbleSortTUTORIAL(){
		//チュートリアル用のソート
		if (getCardsCount () > PageCardsLimit) {
			
			// Only runs when there are more cards than one page holds. The first pass sorts by
			// deck order descending, so cards with a nonzero getDeckOrder(0) move ahead of cards
			// with 0; the <= test also swaps equal neighbours without changing the sorted result.
			for (int i = 1; i <= getCardsCount(); i++) {
				for (int j = getCardsCount(); j > i; j--) {
					//パーティに編成されているか
					if (m_cardInfoList[j-1].getDeckOrder(0) <= m_cardInfoList[j].getDeckOrder(0)) {
						setSortParam(i,j);
					}
				}
			}
			
			// The second pass starts at index 6, so indices 1 to 5 keep their places from the
			// first pass. The rest end with smaller rarity first, because a pair is swapped
			// whenever the earlier rarity is greater or equal.
			for (int i = 6; i <= getCardsCount(); i++) {
				for (int j = getCardsCount(); j > i; j--) {
					//レアリティで並び変え
					if (m_cardInfoList[j-1].rarity >= m_cardInfoList[j].rarity) {
						setSortParam(i,j);
					}
				}
			}

		}
	}
	
	//ソートパラメータ値のセット
	private void setSortParam(int i,int j){
		// Swaps entries j and j-1; i is not used. A list of zero or one card is left as it is.
		if(getCardsCount() <= 1)return;
		
		CardInfo tempInfo;
		tempInfo = m_cardInfoList[j];
		m_cardInfoList[j] = m_cardInfoList[j-1];
		m_cardInfoList[j-1] = tempInfo;
	}
	
	//編成操作のパラメータリセット(NONE)
	private void AllParamClear(int j){
		
		// An index j at or past the array length is ignored instead of throwing.
		if(m_cardInfoList.Length > j){
			m_cardInfoList[j].clearParam();
		}
	}
	public bool GetIsNoCard(int c_num){
		bool IsNCshow = false;
		//プレイヤーが持っているカード以上の枚数か
		if(c_num > getCardsCount()){
			IsNCshow = true;
		}
		return IsNCshow;
	}
	//--カードリスト処理
	public void CardList_Init(bool IsInitMake = true){
		
		// The top menu is destroyed in both branches. With IsInitMake false, only unused assets
		// are released and the list is not rebuilt.
		EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
		
		Debug.Log ("Mode:"+CARD_MODE);
		Debug.Log ("|-----CardList_Init-----|");

		//リソースキャッシュのクリア
		if(!IsInitMake){
			Resources.UnloadUnusedAssets();
		}else{

			// An existing back panel is moved under the manager before CardList_Destroy runs, and
			// is reused below instead of being loaded again.
			if (CardListBack_Obj != null) {
				CardListBack_Obj.transform.parent = this.gameObject.transform;
			}

			EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerDestroy();
			CardList_Destroy();
			//カード一覧等呼び出し
			CMLContainerObj = (GameObject)Instantiate(CardMenuListContainer);
			// The new container sits 180 units below the manager.
			CMLContainerObj.transform.transform.position = new Vector3(this.gameObject.transform.position.x,this.gameObject.transform.position.y - 180,this.gameObject.transform.position.z);
			CMLContainerObj.transform.parent = this.gameObject.transform;
			if (CardListBack_Obj == null) {
				CardListBack_Obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Parts/CardListBack"));
			}
			CardListBack_Obj.transform.parent = CMLContainerObj.transform;
			CardListBack_Obj.transform.localPosition = new Vector3(0,85,LAYER_0);
			CardListCardsObj = (GameObject)Instantiate(this.CardListCards);
			CardListCardsObj.transform.parent = CMLContainerObj.transform;
			CardListCardsObj.transform.localPosition = new Vector3(0,0,0);
			string CardListCardsObj_Name = "CardListCards";
			CardListCardsObj.gameObject.name = CardListCardsObj_Name;
			// Two pages are built, the second 600 units to the right of the first.
			m_cardListPage [0] = (GameObject)Instantiate (this.CardListCards);
			m_cardListPage [0].transform.parent = CardListCardsObj.transform;
			m_cardListPage [0].transform.localPosition = new Vector3 (0, 0, LAYER_4);

			m_cardListPage [1] = (GameObject)Instantiate (this.CardListCards);
			m_cardListPage [1].transform.parent = CardListCardsObj.transform;
			m_cardListPage [1].transform.localPosition = new Vector3 (600, 0, LAYER_4);

			int d = 0;

			// Each page holds PageCardsLimit/5 rows of PageCardsLimit/3 columns spaced 90 units
			// apart, and d counts slots across both pages. The array holds every slot only while
			// rows times columns stays within PageCardsLimit; a limit of 15 gives 3 rows by 5
			// columns, x from -180 to 180, slots 0-14 on page 0 and 15-29 on page 1.
			cards = new GameObject[PageCardsLimit*2];
			for (int j = 0; j < 2; j++) {
				for (int i = 0; i < PageCardsLimit / 5; i++) {
					for (int k = 0; k < PageCardsLimit/3; k++) {
						//カードが持たれている最大枚数までの描画				

						int plynum = d + 1;

						cards [d] = (GameObject)Instantiate(Resources.Load("Prefabs/Card/Cards_Card1"));
						cards[d].transform.parent = m_cardListPage[j].transform;
						cards[d].transform.localPosition = new Vector3(-180 + k * 90,LAYER_1 - (i * 90),0);
						cards[d].transform.localScale = Vector3.one;
						Cards temp = (Cards)cards[d].GetComponent(typeof(Cards));
						temp.initialize();
						
						// Slot d shows list index d + 1, and slots past the owned cards get
						// setup(0). Outside deck mode this also refills m_deckSet listNo and
						// EvolSet from each card's deck order and evolParam, but only for list
						// indices that received a slot here.
						if (plynum <= getCardsCount()) {
							temp.setup(plynum);
							if (CARD_MODE != CardMode.CARDMODE_DECK) {
								int amari = m_cardInfoList [plynum].getDeckOrder (0);
								if (amari != 0) {
									m_deckSet [amari - 1].listNo = plynum;
								}
								
								if (m_cardInfoList [plynum].evolParam != 0) {
									EvolSet [m_cardInfoList [plynum].evolParam - 1] = plynum;
								}
							}
							
						} else {
							temp.setup (0);
						}
						d++;
					}
				}
			}

			Resources.UnloadUnusedAssets();
			//最新入荷のカードの描画遅延を直す(売却時のSEを流すために処理の順番を変える)
			if (CARD_MODE == CardMode.CARDMODE_SELL && SELL_SOUND) {
				SELL_SOUND = false;
				CardManager_SEPlay(CardSE.SE_CardSell);
			}
			CardListCardsObj.transform.localPosition = new Vector3(0,-7,0);

			//ページャのボタンを持ったコンテナ
			PagerContainerObj = (GameObject)Instantiate(PagerContainer);
			PagerContainerObj.transform.parent = CMLContainerObj.transform;
			PagerContainerObj.transform.localPosition = new Vector3(0,-52,LAYER_2);
			m_pagerContainerCtrl = (PagerButtonContainer)PagerContainerObj.GetComponent(typeof(PagerButtonContainer));
			PagerArrowL = (GameObject)Instantiate (Resources.Load ("Prefabs/Card/_Parts/ArrowL"));
			PagerArrowL.transform.parent = CMLContainerObj.transform;
			PagerArrowL.transform.position = new Vector3 (-225,PagerContainerObj.transform.position.y + 170,LAYER_4);
			PagerArrowL.renderer.enabled = false;
			
			PagerArrowR = (GameObject)Instantiate (Resources.Load ("Prefabs/Card/_Parts/ArrowR"));
			PagerArrowR.transform.parent = CMLContainerObj.transform;
			PagerArrowR.transform.position = new Vector3 (225,PagerContainerObj.transform.position.y + 170,LAYER_4);
			PagerArrowR.renderer.enabled = false;
			
			//ドロップボックスの処理：呼び出し時だけ残して、あとはdisappearからもってきて
			if (CARD_MODE == CardMode.CARDMODE_EVOL) {
				if (getSortButton ()) {
					setSortButton (false);
				} else {
					DropBoxInit ();
				}
			} else {
				setSortButton (false);
				DropBoxInit ();
			}
			EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerDestroy();
			// A pending menu fade-in plays once, and its flag is cleared.
			if(IsForMenuAction){
				IsForMenuAction = false;
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
			}
		}
		
		// These two flags are set whether or not the list was rebuilt.
		IS_CARDSTATUSVIEW = false;
		IsListMove = true;
	}
	//引数で指定した要素番号に該当するカードインデックスを検索
	private int getCardsIndexFromInfoListNo(int infoNo){
		// Linear search over the created card slots for the one whose Cards index equals infoNo,
		// returning -1 when none matches. Every entry of cards must hold an object with a Cards
		// component.
		for(int i = 0; i < cards.Length;i ++){
			Cards temp = (Cards)cards[i].GetComponent(typeof(Cards));
			if(temp.getIndex() == infoNo){
				return i;
			}
		}
		return -1;
	}
	//--ページャー上のカード枚数
	public string SetPagerText_CardsCount(){
		string num = string.Empty;
		// Shows the owned count over capacity, for example 37 / 100.
		num = getCardsCount() + " / " + CardsLimit;
		return num;
	}
	//--ページャー上のリストページ数
	public string SetPagerText_PagerCount(){
		string num = string.Empty;
		// Both values get + 1 for display: ListPage 0 with GetPagerLimit() returning 3 shows 1 /
		// 4.
		num = (ListPage+1) + " / " + (GetPagerLimit()+1);
		return num;
	}
	
	//ドロップボックスを消す
	public void DropBox_Destroy(){
		Debug.Log ("|-----DropBox_Destroy-----|");
		Destroy(DropBoxObj);
	}
	//ドロップボックスを出す処理の初期化
	public void DropBoxInit(){
		
		Debug.Log ("|-----DropBoxInit-----|");
		
		// Any previous drop box is destroyed first, so at most one exists. The new one sits 160
		// units above the manager and receives mode-specific contents.
		DropBox_Destroy ();
		
		//初めに出す処理
		DropBoxObj = (GameObject)Instantiate(DropBox);
		DropBoxObj.transform.transform.position = new Vector3(this.gameObject.transform.position.x,this.gameObject.transform.position.y + 160,this.gameObject.transform.position.z);
		DropBoxObj.transform.parent = this.gameObject.transform;
		
		switch (GetMode ()) {
		case CardMode.CARDMODE_DECK:
			DropBoxDeckInit ();
			break;
		case CardMode.CARDMODE_EVOL:
			DropBoxEvolInit ();
			break;
		case CardMode.CARDMODE_MIX:
			DropBoxMixInit ();
			break;
		case CardMode.CARDMODE_SELL:
			DropBoxSellInit ();
			break;
		default:
			break;
		}
		Resources.UnloadUnusedAssets();
	}
	//--提出ボタンができるかの状態情報などのを返す
	public int getSubmitButtonStatus(){
		// Returns 1 after submitStatusOK and 0 after submitStatusReset.
		return m_submitButtonState;
	}
	private void submitStatusOK(){
		m_submitButtonState = 1;
	}
	private void submitStatusReset(){
		m_submitButtonState = 0;
	}
	public bool getIsRedTrans(){
		return IsRedTrans;
	}

	//CreateDropBoxObjectのテキスト表示部分
	private void CreateDropBoxHeader(InType inType,GameObject in_parent){
		//オブジェクトの要素数
		int count = 0;
		// Header objects are loaded per mode. Index 0 of DropBoxHeaderfont is never filled, index
		// 1 is the money icon and index 2 the money text. Deck mode uses count 1, so it attaches
		// only param_text, and mix mode adds a second text for experience.
		switch (inType){
		case InType.DboxHeaderDeck:
			count = 1;
			DropBoxHeaderfont = new GameObject[count];
			param_text = (GameObject)Instantiate (Resources.Load (
				"Prefabs/Card/_Fonts/headerfont_1"));
			break;
		case InType.DboxHeaderMix:
			count = 3;
			DropBoxHeaderfont = new GameObject[count];
			DropBoxHeaderfont[2] = (GameObject)Instantiate (Resources.Load (
				"Prefabs/Card/_Fonts/headerfont_money"));
			DropBoxHeaderfont[1] = (GameObject)Instantiate (Resources.Load (
				"Prefabs/Card/_Icons/icon_money"));
			param_text = (GameObject)Instantiate (Resources.Load (
				"Prefabs/Card/_Fonts/headerfont_2"));
			mix_exp_param_text = (GameObject)Instantiate (Resources.Load (
				"Prefabs/Card/_Fonts/headerfont_3"));
			break;
		case InType.DboxHeaderEvol:
			count = 3;
			DropBoxHeaderfont = new GameObject[count];
			DropBoxHeaderfont[2] = (GameObject)Instantiate (Resources.Load (
				"Prefabs/Card/_Fonts/headerfont_money"));
			DropBoxHeaderfont[1] = (GameObject)Instantiate (Resources.Load (
				"Prefabs/Card/_Icons/icon_money"));
			param_text = (GameObject)Instantiate (Resources.Load (
				"Prefabs/Card/_Fonts/headerfont_2"));
			break;
		case InType.DboxHeaderSell:
			count = 3;
			DropBoxHeaderfont = new GameObject[count];
			DropBoxHeaderfont[2] = (GameObject)Instantiate (Resources.Load (
				"Prefabs/Card/_Fonts/headerfont_money"));
			DropBoxHeaderfont[1] = (GameObject)Instantiate (Resources.Load (
				"Prefabs/Card/_Icons/icon_money"));
			param_text = (GameObject)Instantiate (Resources.Load (
				"Prefabs/Card/_Fonts/headerfont_4"));
			break;
		default:
			break;
		}
		//表示処理：フォント配置
		for(int i=1;i<count;i++){
			DropBoxHeaderfont[i].transform.parent = in_parent.transform;
		}
		param_text.transform.parent = in_parent.transform;
		
		switch (inType){
		case InType.DboxHeaderDeck:
			param_text.transform.localPosition = new Vector3(225,184,LAYER_2);
			
			// The cost is appended to the text the prefab label already holds. A total of 52
			// against a limit of 50 appends 52 / 50 and turns IsRedTrans on, because the cost is
			// over the limit.
			exSpriteFont tempengine1 = param_text.GetComponentInChildren<exSpriteFont>();
			string source1 = tempengine1.text;
			tempengine1.text = source1 + GetTotalDeckCost ()+" / "+m_deckCostLimit;
			if (GetTotalDeckCost () <= m_deckCostLimit) {
				IsRedTrans = false;
			} else {
				IsRedTrans = true;
			}
			break;
		case InType.DboxHeaderMix:
			
			mix_exp_param_text.transform.parent =   in_parent.transform;
			mix_exp_param_text.GetComponentInChildren<exSpriteFont>().text += getTotalMixExp();
			
			//所持金表示
			DropBoxHeaderfont[2].GetComponentInChildren<exSpriteFont>().text = UserMoney.ToString();
			DropBoxHeaderfont[2].GetComponentInChildren<exSpriteFont>().Commit();
			param_text.GetComponentInChildren<exSpriteFont>().text +=getTotalMixCost ();
			
			//編成中の支払い状態
			if (getTotalMixCost () <= UserMoney) {
				IsRedTrans = false;
			} else {
				IsRedTrans = true;
			}
			DropBoxHeaderfont[2].transform.localPosition = new Vector3(-8,174,LAYER_2);
			DropBoxHeaderfont[1].transform.localPosition = new Vector3(LAYER_4,180,LAYER_2);
			param_text.transform.localPosition = new Vector3(225,196,LAYER_2);
			mix_exp_param_text.transform.localPosition = new Vector3(225,176,LAYER_2);
			break;
		case InType.DboxHeaderEvol:
			//所持金表示
			DropBoxHeaderfont[2].GetComponentInChildren<exSpriteFont>().text = UserMoney.ToString();
			DropBoxHeaderfont[2].GetComponentInChildren<exSpriteFont>().Commit();
			param_text.GetComponentInChildren<exSpriteFont>().text +=getTotalEvolCost ();
			
			//編成中の支払い状態
			if (getTotalEvolCost () <= UserMoney) {
				IsRedTrans = false;
			} else {
				IsRedTrans = true;
			}
			
			DropBoxHeaderfont[2].transform.localPosition = new Vector3(-8,174,LAYER_2);
			DropBoxHeaderfont[1].transform.localPosition = new Vector3(LAYER_4,180,LAYER_2);
			param_text.transform.localPosition = new Vector3(225,184,LAYER_2);
			break;
		case InType.DboxHeaderSell:
			//所持金表示
			DropBoxHeaderfont[2].GetComponentInChildren<exSpriteFont>().text = UserMoney.ToString();
			DropBoxHeaderfont[2].GetComponentInChildren<exSpriteFont>().Commit();
			param_text.GetComponentInChildren<exSpriteFont>().text +=totalCardsSellPrice.ToString();
			param_text.GetComponentInChildren<exSpriteFont>().Commit();
			//編成中の支払い状態
			IsRedTrans = false;
			DropBoxHeaderfont[2].transform.localPosition = new Vector3(-28,174,LAYER_2);
			DropBoxHeaderfont[1].transform.localPosition = new Vector3(-120,180,LAYER_2);
			param_text.transform.localPosition = new Vector3(225,184,LAYER_2);
			break;
		default:
			break;
		}
	}
	
	//--ドロップボックスに当たり判定が発効して何かを返す
	public void DropBoxHit(Vector3 in_cardpos,string in_name = ""){
		Debug.Log ("--------------------DropBoxHit--------------------");

		Debug.Log ("DropBoxHit:" + in_cardpos);
		Debug.Log ("DropBoxHit:" + in_name);
		
		// in_name must be the dragged card's list index written as digits; int.Parse throws on
		// anything else, including the default empty string.
		int ListNo = int.Parse(in_name);

		// Projects the card's world position to a UI camera screen point and casts a ray back
		// through it, so the hit is whatever collider lies under the card within 1000 units.
		Ray ray = EL_Singleton<GameManager>.GetInstance ().UICamera.ScreenPointToRay (
			EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(in_cardpos));
				
		//ヒットオブジェクトの名前を取っておく。
		RaycastHit hit;
		string hitname = string.Empty;
		string cardname = string.Empty;
		
		if (Physics.Raycast (ray, out hit, 1000)) {
			// hitname is the collider's parent object name and cardname is the collider's own
			// name. With no hit, both stay empty and none of the branches below acts.
			if(hit.collider.gameObject.transform.parent != null){
				hitname = hit.collider.gameObject.transform.parent.gameObject.name;
				//CardLNameは「N」か「No_View_Card」まで行ければ、とあるが
				//その二枚以外にもアタッチされているので名前を見てみる。
				cardname = hit.collider.gameObject.name;
				
				Debug.Log ("hitname:"+hitname);
			}
		}
		// Drops onto these fixed UI parts are ignored in every mode.
		if(hitname != "UICameraDialog"
		   && hitname != "BottomMenuManager"
		   && hitname != "SortManager"
		   && hitname != "dropbox_submit(Clone)"
		   && hitname != "CardListBack(Clone)"
		   && hitname != "PagerButtonContainer(Clone)"){
			
			//編成を出しているときにドロップボックスに当たればその値を返す
			if(GetMode () == CardMode.CARDMODE_DECK){
				
				// Deck slot names NOSET_0 to NOSET_4 map to slot numbers 1 to 5; for example,
				// NOSET_2 passes 3 to DropBoxDeckCardSet.
				if(hitname == "NOSET_0"
				   || hitname == "NOSET_1"
				   || hitname == "NOSET_2"
				   || hitname == "NOSET_3"
				   || hitname == "NOSET_4" ){
					int SetParam = 0;
					if(hitname == "NOSET_0")SetParam = 1;
					if(hitname == "NOSET_1")SetParam = 2;
					if(hitname == "NOSET_2")SetParam = 3;
					if(hitname == "NOSET_3")SetParam = 4;
					if(hitname == "NOSET_4")SetParam = 5;
					if(SetParam != 0)DropBoxDeckCardSet(in_cardpos,in_name, SetParam);
				}else if(cardname != string.Empty && cardname == "CardBodyL"){
					if(m_cardInfoList[ListNo].getDeckOrder(0) == 0){
						DropBoxDeckChange(in_cardpos,in_name);
					} 
				}
				
				//該当なし
			}else if(GetMode () == CardMode.CARDMODE_EVOL){
				// In evolution mode, a drop on a card container sets the card directly. A drop on
				// any other named collider except CardBodyS and CardBodyY sets it only when the
				// card at MixParamPurge(ListNo) has no evolParam yet.
				if(hitname == "Cards_Card_LN"
				   || hitname == "Cards_Card_N"){
					DropBoxEvolCardSet(in_name);
				}else if(cardname != string.Empty && cardname != "CardBodyS" && cardname != "CardBodyY"){
					if(m_cardInfoList[MixParamPurge(ListNo)].evolParam == 0){
						DropBoxEvolCardSet(in_name);
					}
				}
				//該当なし
			}else if(GetMode () == CardMode.CARDMODE_MIX){
				// Mix mode follows the same rule, also accepts NC_1, and checks mixParam through
				// getCardsMixParam.
				if(hitname == "Cards_Card_LN"
				   || hitname == "Cards_Card_N"
				   || hitname == "NC_1"){
					DropBoxMixCardSet(in_cardpos,in_name);
				}else if(cardname != string.Empty && cardname != "CardBodyS" && cardname != "CardBodyY"){
					if(getCardsMixParam(MixParamPurge(ListNo)) == 0){
						DropBoxMixCardSet(in_cardpos,in_name);
					}
				}
			}else if(GetMode () == CardMode.CARDMODE_SELL){
				if(hitname == "Cards_Card_LN"
				   || hitname == "Cards_Card_N"
				   || hitname == "NC_1"){
					DropBoxSellCardSet(in_cardpos,in_name);
				}else if(cardname != string.Empty && cardname != "CardBodyS" && cardname != "CardBodyY"){
					// Sell mode checks sellParam on ListNo directly, without MixParamPurge.
					if(m_cardInfoList[ListNo].sellParam == 0){
						DropBoxSellCardSet(in_cardpos,in_name);
					}
				}
				//該当なし
			}else{
			}
		}
		Debug.Log ("--------------------DropBoxHit--------------------");
	}
	
}
