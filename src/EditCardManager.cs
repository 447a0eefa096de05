using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class EditCardManager : EL_Singleton<EditCardManager> {
	public enum Category {
		SELECT_SCENE,
		DECK,			// デッキ編成
		MIX,			// 合成
		EVOL,			// 進化
		SELL,			// 売却
		PICTBOOK,       // 図鑑
		LIMITUP,
	};
	public enum SortType {
		NONE,
		ATK,
		HP,
		COST,
		LV,
		ATTR,
		FAVORITE,
		RACE,
		RARITY,
		MAX
	}
	// 効果音
	public enum SE {
		OK,			// 決定
		CANCEL,		// 戻る
		CARD_REMOVE,	// カード削除
		CARD_SET,		// カード設定
		CARD_SELL,	// カード販売
		SORT,			// ソート
	};
	private class CompareSameCardID : IEqualityComparer<EditCardInfo> {
		public bool Equals(EditCardInfo x, EditCardInfo y) {
			return x.cardID == y.cardID;
		}
		public int GetHashCode(EditCardInfo info) {
			return info.cardID.GetHashCode();
		}
	}

	// 変数.
	private List<EditCardInfo> m_cardInfoList;              // カードデータリスト
	private List<EditCardInfo> m_attrFilteredCardInfoList;  // カードデータリスト
	private List<UserCardData> m_cardDataList;              // カードレスポンスデータリスト
	
	private EditCardCategoryWindow m_categoryWindow;        // カテゴリーウィンドウ.
	private GameObject m_scene;                             // シーン.
	
	List<int> cardIdList;
	List<int> statusList;
	
	public int MAX_DECK_LIMIT { get { return GameManager.GetInstance().GetMaxDeckNum(); } }

	public Category CurrentCategory { get; private set; }
	public int SelectedInventoryPage { get; set; }

	readonly int RELOAD_SMALL_TEX_INVENTORY_PER_PAGE = 5;
	readonly int SKILL_TYPE_INVALID = 102;

	private EditCardInfo[] m_reloadInfoBuff = new EditCardInfo[0];
	private int m_pageGroup = -1;
	private bool m_isRequestingSmallImage;
	private System.Action m_onRequestImageSmallComplete;
	private EditCardInfo[] m_smallImageInfoBuff;

	private EditCardTextureManager.Size m_middleSizeBuff;
	private EditCardInfo[] m_middleImageInfoBuff;
	private System.Action m_onRequestImageMiddleComplete;
	private System.Action m_onRequestCardInfoComplete;

	private GameObject cardStatusWindow;
	private EditCardInfo m_statusViewInfo;
	private bool m_isLoadingCardViewImage = false;
	private Texture2D[] m_statusViewBigImages = new Texture2D[1];
	private Texture2D[] m_statusViewMiddleImages = new Texture2D[1];
	private System.Action m_onCloseStatusview;

	public static void clearUserCardDataCache() {
		userCardDataListCache = null;
	}

	protected override void Initialize() {
		CurrentCategory = Category.SELECT_SCENE;
		m_cardInfoList = new List<EditCardInfo>();
		m_attrFilteredCardInfoList = m_cardInfoList;

		// 見えない場所に飛ばす.
		transform.position = new Vector3( 0.0f , 2000.0f , 0.0f );
		SetupCategoryWindow();
		
		var cardBack = Instantiate(Resources.Load("Prefabs/Card/CardBack")) as GameObject;
		cardBack.transform.parent = transform;
		cardBack.transform.localPosition = Vector3.zero;
		cardBack.transform.Translate(0f , 0f , 400f);

		if(EditCardTextureManager.GetInstance() == null) {
			var cardTexBoot = new GameObject("EditCardTextureManager");
			cardTexBoot.AddComponent<EditCardTextureManager>();
			cardTexBoot.transform.parent = transform;
		}

		SoundManager.GetInstance().Play(SoundManager.BGM.Main);
	}
	void OnDestroy() {
		ReleaseMiddleCardTextureAll();
		ReleaseSmallCardTextureAll();
	}

	//-----------------------------------------------------
	// シーン切り替え.
	//-----------------------------------------------------
	public void Open(Category category) {
		EditCardTutorialManager.GetInstance().DestroyFingerPoint();
		Resources.UnloadUnusedAssets();

		// シーン初期化.
		if( CurrentCategory != category )
		{
			if( m_scene != null ){
				Destroy( m_scene );
				m_scene = null;
			}
			
			var obj = new GameObject( "scene_" + category.ToString() );
			obj.transform.parent = transform;
			obj.transform.localPosition = Vector3.zero;
			m_scene = obj;
		}
		CurrentCategory = category;

		switch( category ){
		case Category.DECK:
			var deck = GetOrAddComponent<EditDeckScene>( m_scene );
			Blackout(() => deck.Enter(SetupCategoryWindow));
			break;
		case Category.MIX:
			var mix = GetOrAddComponent<MixCardScene>( m_scene );
			Blackout( () => mix.Enter( SetupCategoryWindow ) );
			break;
		case Category.EVOL:
			var evol = GetOrAddComponent<EvolCardScene>( m_scene );
			Blackout( () => evol.Enter( SetupCategoryWindow ) );
			break;
		case Category.SELL:
			var sell = GetOrAddComponent<SellCardScene>( m_scene );
			Blackout( () => sell.Enter( SetupCategoryWindow ) );
			break;
		case Category.PICTBOOK:
			var pictbook = GetOrAddComponent<PictbookScene>( m_scene );
			pictbook.Enter();
			break;
		case Category.LIMITUP:
			var limitup = GetOrAddComponent<LimitupScene>(m_scene);
			limitup.Enter(SetupCategoryWindow);
			break;
		}
	}

	T GetOrAddComponent<T>( GameObject go ) where T : Component{
		var com = go.GetComponent<T>();
		if( com != null ) return com;
		return go.AddComponent<T>();
	}

	void Blackout( System.Action onFinish ) {
		FaderManager.GetInstance().FadeOut_Master( null );
			onFinish();
	}

	public void SetupCategoryWindow() {
		NetworkRequestManager.GetInstance().cancelCurrentlyImageByPathSuccessively();
		if(EditCardTextureManager.GetInstance() != null) {
			ReleaseMiddleCardTexture();
			Resources.UnloadUnusedAssets();
		}

		if(EditCardTutorialManager.GetInstance() != null) {
			EditCardTutorialManager.GetInstance().DestroyFingerPoint();
		}

		GameManager.GetInstance().InvokeTopMenu( false );

		if(m_categoryWindow != null)
		{
			m_categoryWindow.Refresh();
			return;
		}

		var categoryWindow = Instantiate( Resources.Load( "Prefabs/EditCard/Common/EditCardCategoryWindow" ) ) as GameObject;
		categoryWindow.transform.parent = this.transform;
		categoryWindow.transform.localPosition = new Vector3( 0.0f , -20.0f , 0.0f );
		m_categoryWindow = categoryWindow.GetComponent<EditCardCategoryWindow>();
		m_categoryWindow.Initialize( this ); // 初期化.
	}

	public void DestoryCategoryWindow() {
		Destroy( m_categoryWindow.gameObject );
		m_categoryWindow = null;

	}


	//-----------------------------------------------------
	// 検索系.
	//-----------------------------------------------------
	public int GetId(int index) {
		return m_cardInfoList[index].id;
	}
	public bool IsFavorite(int index) {
		var info = GetCardInfo(index);
		if(info == null)
		{ return false; }

		return info.favorite > 0;
	}

	public bool SetFavorite_us(int cardNo, int cardStatus) {
		var info = GetCardInfo(cardNo);
		info.favorite = (int)cardStatus;
		
		return info.favorite > 0;
	}

	public EditCardInfo SearchCardInfo( int id ) {
		return m_cardInfoList.Where( i => i.id == id ).FirstOrDefault();
	}

	public EditCardInfo GetCardInfo( int index ) {
		if( index >= m_cardInfoList.Count ){ return null; }
		return m_cardInfoList[index];
	}

	public EditCardInfo[] GetCardInfo( int count, int offset ) {
		return m_cardInfoList.Skip( count * offset ).Take( count ).ToArray();
	}
	
	public EditCardInfo GetCardInfoAttrFiltered( int index ) {
		if( index >= m_attrFilteredCardInfoList.Count || index < 0 ){ return null; }
		return m_attrFilteredCardInfoList[index];
	}

	public EditCardInfo[] GetCardInfoAttrFiltered( int count, int offset ) {
		return m_attrFilteredCardInfoList.Skip( count * offset ).Take( count ).ToArray();
	}

	// デッキに編成している情報を耶取得.
	public EditCardInfo[] SearchDeckCardInfos( int deckNo ) {
		var deckCardInfos = m_cardInfoList.Where(i => {
			return i.getDeckOrder( deckNo ) > 0;
		})
		.OrderBy(i => {
			return i.getDeckOrder( deckNo );
		});
		
		return deckCardInfos.ToArray();
	}

	public EditCardInfo FindInfoByCardIDForEvol(int cardID) {
		// 選択数が一番少ないものを選ぶ.
		return m_cardInfoList
			.Where(i => i.cardID == cardID)
			.Where(i => !i.IsSelected)
			.OrderBy(i => i.favorite == (int)EditCardInfo.CARD_STATUS_US.NEW_FAVORITE || i.IsInAnyDeck())
			.FirstOrDefault();
	}

	public int GetCardCount( int cardID ) {
		return m_cardInfoList.Where( i => i.cardID == cardID ).Count();
	}
	public int GetPageMax( int countPerPage ) {
		return Mathf.CeilToInt( (float)m_attrFilteredCardInfoList.Count / countPerPage ) - 1;
	}

	//-----------------------------------------------------
	// カードリスト更新.
	//-----------------------------------------------------
	// サーバーアクセス、初期化時
	public void RequestCardInfo( System.Action onComplete ){
		if(m_cardInfoList.Count > 0) {
			foreach(var c in m_cardInfoList) {
				c.Clear();
			}
			onComplete();
			return;
		}
		
		if(userCardDataListCache != null && userCardDataListCache.Count > 0) {
			UpdateCardInfoFromCache();
			onComplete();
			return;
		}

		m_onRequestCardInfoComplete = onComplete;
		NetworkRequestManager.GetInstance().requestUserCardList( AbstractNetworkAction.userId , 0 , OnFinishRequestCardInfo );
	}
	
	void OnFinishRequestCardInfo( int result , System.Collections.ArrayList list ){
		if( result < 0 ) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog( type:2, errorCode:result, onCompleteHandle:(_result) => {
				if(_result == 0) {
					GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				} else {
					RequestCardInfo(m_onRequestCardInfoComplete);
				}
			} );
		} else {
            UpdateCardInfo( list );
			m_onRequestCardInfoComplete();
			SendCardState_us(list);
		}
	}
	
	static List<UserCardData> userCardDataListCache = null;
	void UpdateCardInfoFromCache() {
		m_cardInfoList = new List<EditCardInfo>();
		m_cardDataList = userCardDataListCache;

		foreach(var cardData in m_cardDataList) {
			m_cardInfoList.Add( new EditCardInfo( cardData ) );
		}

		RefreshDeckOrder();
		Sort( GetSortType() );
	}


	// カードデータを更新.
	// 通常はここから呼び出されます.
	public void UpdateCardInfo( System.Collections.ArrayList rawList ) {
		m_cardInfoList = new List<EditCardInfo>();
		m_cardDataList = new List<UserCardData>();

		for(int i = 0; i < rawList.Count; ++i) {
			var data = (UserCardData)rawList[i];
			m_cardDataList.Add(data);
			m_cardInfoList.Add( new EditCardInfo( data ) );
		}
		userCardDataListCache = m_cardDataList; 
		
		RefreshDeckOrder();
		Sort( GetSortType() );
	}

	private void SendCardState_us(System.Collections.ArrayList userCardDataList) {
		if(CheckRegisterAction.IsFavoriteInit()) {
			return;
		}
		
		if(PlayersStatus.GetInstance().chkFirstFavorite()) {
			return;
		}
		
		cardIdList = new List<int>();
		statusList = new List<int>();
		
		for(int i = 0; i < userCardDataList.Count; i++) {
			UserCardData data = (UserCardData)userCardDataList[i];
			
			cardIdList.Add(data.id);
			
			var cardStatus = (EditCardInfo.CARD_STATUS_US)data.status;
			if(PlayersStatus.GetInstance().chkFavoriteCard(data.id)) {
				if(cardStatus == EditCardInfo.CARD_STATUS_US.NEW) {
					cardStatus = EditCardInfo.CARD_STATUS_US.NEW_FAVORITE;
				} else {
					cardStatus = EditCardInfo.CARD_STATUS_US.OPEN_FAVORITE;
				}
			}
			
			statusList.Add((int)cardStatus);
		}

		NetworkRequestManager.GetInstance().requestCardNewTagUpdate(cardIdList, statusList, CardNewTagUpdateComplete_us);
	}
	
	private void CardNewTagUpdateComplete_us(int result, System.Collections.Generic.Dictionary<string, string> userCardStatusList) {
		if(result < 0) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog(type:2, errorCode:result, onCompleteHandle:(_result) => {
                     if(_result == 0) {
						 GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                     } else {
                        NetworkRequestManager.GetInstance().requestCardNewTagUpdate(cardIdList, statusList, CardNewTagUpdateComplete_us);
                     }
                 });
		} else {
			PlayersStatus.GetInstance().DeleteFavotiteData_us(cardIdList);
		}
	}
	
	// カードリストから、カード情報を削除.
	// 主にカード売却時に使用してください.
	public void RemoveCardInfos( List<int> ids ) {
		m_cardDataList.RemoveAll(c => ids.Contains(c.id));
		m_cardInfoList.RemoveAll(c => ids.Contains(c.id));
	}
	
	public void ReplaceCardInfos( System.Collections.ArrayList rawList ) {
		for(int i = 0; i < rawList.Count; ++i) {
			var replaceUserCardData = (UserCardData)rawList[i];
			
			var replacePos = m_cardDataList.FindIndex( c => c.id == replaceUserCardData.id );
			if(replacePos >= 0) {
				m_cardDataList.RemoveAt(replacePos);
			} else {
				Debug.LogError("replace user card data not found.");
				replacePos = 0;
			}
			m_cardDataList.Insert(replacePos, replaceUserCardData);
			
			var posInInfoList = m_cardInfoList.FindIndex( c => c.id == replaceUserCardData.id );
			if(posInInfoList >= 0) {
				m_cardInfoList.RemoveAt(posInInfoList);
			} else {
				Debug.LogError("replace edit card info not found.");
				posInInfoList = 0;
			}
			m_cardInfoList.Insert(posInInfoList, new EditCardInfo( replaceUserCardData ));
		}
	}

	public void RefreshDeckOrder() {

		// 初期化.
		for( int i = 0; i < m_cardInfoList.Count; i++ )
		{
			m_cardInfoList[i].resetDeckOrder();
		}

		// デッキ取る.
		for( int i = 0; i < MAX_DECK_LIMIT; i++ )
		{
			var deckCards = GameManager.GetInstance().GetUserDeck( i );

			for( int ii = 0; ii < deckCards.Length; ii++ )
			{
				var deckCard = deckCards[ii];
				for( int iii = 0; iii < m_cardInfoList.Count; iii++ )
				{
					if( deckCard.id == m_cardInfoList[iii].id ){
						m_cardInfoList[iii].setDeckOrder( i , ii + 1 );
						break;
					}
				}
			}
		}
	}


	//-----------------------------------------------------
	// サーバーからイメージをロード.
	//-----------------------------------------------------
	public void RequestImageSmallNearCurrentInventoryPage(System.Action onComplete,
	                                                      bool force = false,
	                                                      int[] noReleaseCardIds = null) {
		RequestImageSmallNearTargetInventoryPage(SelectedInventoryPage, noReleaseCardIds, onComplete, force);
	}
	public void RequestImageSmallNearTargetInventoryPage(int pageNum,
	                                                     int[] noReleaseCardIDs, 
	                                                     System.Action onComplete,
	                                                     bool force = false) {
		var nextPageGroup = pageNum / RELOAD_SMALL_TEX_INVENTORY_PER_PAGE;

		if(!force && nextPageGroup == m_pageGroup) {
			ReLoadCurrentPageGroup(onComplete);
		} else {
			m_pageGroup = nextPageGroup;

			LoadNewPageGroup(pageNum, noReleaseCardIDs, onComplete);
		}
	}
	void ReLoadCurrentPageGroup(System.Action onComplete) {
		if(m_isRequestingSmallImage) {
			EditCardManager.GetInstance().RequestImageSmall(m_reloadInfoBuff, onComplete);
		} else {
			onComplete();
		}
	}
	void LoadNewPageGroup(int nextPage, int[] noReleaseCardIDs, System.Action onComplete) {
		if(m_isRequestingSmallImage) {
			NetworkRequestManager.GetInstance().cancelCurrentlyImageByPathSuccessively();
		}

		var inventoryPageMax = EditCardInventoryPage.CELL_MAX;
		var loadTargetInfos = new List<EditCardInfo[]>();
		int start = m_pageGroup * RELOAD_SMALL_TEX_INVENTORY_PER_PAGE;
		for(int i = start; i < start + RELOAD_SMALL_TEX_INVENTORY_PER_PAGE; ++i) {
			var loadTargetPageNum = i;
			if(loadTargetPageNum < 0
			|| loadTargetPageNum > EditCardManager.GetInstance().GetPageMax(inventoryPageMax)) {
				continue;
			}

			loadTargetInfos.Add(EditCardManager.GetInstance().GetCardInfoAttrFiltered(inventoryPageMax, loadTargetPageNum));
		}

		bool isAfter = (float)nextPage % RELOAD_SMALL_TEX_INVENTORY_PER_PAGE
			< RELOAD_SMALL_TEX_INVENTORY_PER_PAGE / 2f;
		if(! isAfter) {
			loadTargetInfos.Reverse();
		}

		var infos = new EditCardInfo[0];
		var infoIDs = new List<int>();
		foreach(var targetInfoArray in loadTargetInfos) {
			infos = infos.Concat(targetInfoArray).ToArray();

			foreach(var v in targetInfoArray) {
				infoIDs.Add(v.cardID);
			}
		}
		m_reloadInfoBuff = infos;

		if(noReleaseCardIDs != null && noReleaseCardIDs.Length > 0) {
			infoIDs = infoIDs.Concat(noReleaseCardIDs).ToList();
		}
		ReleaseSmallCardTexture(infoIDs.ToArray());

		Resources.UnloadUnusedAssets();

		EditCardManager.GetInstance().RequestImageSmall(m_reloadInfoBuff, onComplete);
	}
	void RequestImageSmall(EditCardInfo[] infos, System.Action onComplete) {
		m_isRequestingSmallImage = true;
		m_onRequestImageSmallComplete = onComplete;
		m_smallImageInfoBuff = infos.Distinct(new CompareSameCardID()).Where(i => {
			return !EditCardTextureManager.GetInstance().Have( i.cardID , EditCardTextureManager.Size.SMALL );
		}).ToArray();
		var paths = new string[m_smallImageInfoBuff.Length];
		for( int i = 0; i < paths.Length; i++ )
		{
			paths[i] = Cards.GetImagePath(m_smallImageInfoBuff[i].Original.getSmallImageName());
		}
		if(paths.Length > 0) {
			NetworkRequestManager.GetInstance().cancelCurrentlyImageByPathSuccessively();
			NetworkRequestManager.GetInstance().requestImagesByPathSuccessively(paths, OnFinishRequestImageSmallTexture, OnCompleteSingleSmallTexture);
		} else {
			m_onRequestImageSmallComplete();
		}
	}

	void OnCompleteSingleSmallTexture(int index, Texture2D tex) {
		var infos = m_cardInfoList
				.Where(_info => m_smallImageInfoBuff[index].cardID == _info.cardID);
		foreach(var info in infos) {
			var fileName = System.IO.Path.GetFileNameWithoutExtension(tex.name);
			// 特殊キャラは Gacha = extra で返ってくるので、吸収する.
			if(fileName == info.Original.getSmallImageName()) {
				info.smallTex = tex;
			}
		}
	}

	void OnFinishRequestImageSmallTexture(int status, Texture2D[] textures) {
		if( status < 0 ) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog( type:2, errorCode:status, onCompleteHandle:(_result) => {
                    if(_result == 0) {
						 GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    } else {
                        RequestImageSmall(m_smallImageInfoBuff, m_onRequestImageSmallComplete);
                    }
            });
		} else {
			for(var i = 0; i < textures.Length; ++i) {
				if(textures[i] == null) { continue; }
				if(i >= m_smallImageInfoBuff.Length) { break; }
				if(m_smallImageInfoBuff[i] == null) { continue; }
				var infos = m_cardInfoList
				.Where(_info => m_smallImageInfoBuff[i].cardID == _info.cardID);
				foreach(var info in infos) {
					var fileName = System.IO.Path.GetFileNameWithoutExtension(textures[i].name);
					// 特殊キャラは Gacha = extra で返ってくるので、吸収する.
					if(fileName == info.Original.getSmallImageName()) {
						info.smallTex = textures[i];
					}
				}
			}	
			if(!textures.Any(t => t == null)) {
				m_isRequestingSmallImage = false;
			}
			m_onRequestImageSmallComplete();
		}
	}
	//=== Middle ===
	public void RequestImageMiddle(EditCardInfo[] infos, System.Action onComplete) {
		RequestImageMiddleCommon( infos, onComplete , EditCardTextureManager.Size.MIDDLE );
	}
	public void RequestImageMiddleWithFrame(EditCardInfo[] infos, System.Action onComplete) {
		RequestImageMiddleCommon( infos, onComplete , EditCardTextureManager.Size.MIDDLE_FRAME );
	}

	//=== 共通 Common ===
	void RequestImageMiddleCommon(EditCardInfo[] infos, System.Action onComplete , EditCardTextureManager.Size size ) {
		m_onRequestImageMiddleComplete = onComplete;

		m_middleSizeBuff = size;
		m_middleImageInfoBuff = HavingImageFilter(infos, size);

		var paths = new string[m_middleImageInfoBuff.Length];
		for( int i = 0; i < paths.Length; i++ )
		{
			paths[i] = CreateImagePath( m_middleImageInfoBuff[i] , size );
		}
		if(paths.Length > 0) {
			NetworkRequestManager.GetInstance().requestImagesByPath(paths, OnFinishRequestImageMiddle);
		} else {
			m_onRequestImageMiddleComplete();
		}
	}
	
	void OnFinishRequestImageMiddle(int status, Texture2D[] textures) {
		if( status < 0 ) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog( type:2, errorCode:status, onCompleteHandle:(_result) => {
                    if(_result == 0) {
						 GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    } else {
                        RequestImageMiddleCommon(m_middleImageInfoBuff, m_onRequestImageMiddleComplete, m_middleSizeBuff);
                    }
            });
			 return;
		}
		
		for( int i = 0; i < textures.Length; i++ )
		{
			UpdateTexture( m_middleImageInfoBuff[i], textures[i] , m_middleSizeBuff );
		}
		
		m_onRequestImageMiddleComplete();
	}
	
	EditCardInfo[] HavingImageFilter( 
		EditCardInfo[] infos,
		EditCardTextureManager.Size size)
	{
		return infos
			.Distinct(new CompareSameCardID())
			.Where(i => !EditCardTextureManager.GetInstance().Have( i.cardID , size ))
			.ToArray();
	}
	string CreateImagePath( EditCardInfo info, EditCardTextureManager.Size size ) {
		string imageName = null;

		// 特殊キャラは Gacha = extra で返ってくるので、吸収する.
		if( info.rarity >= 9 ) {
			if(size == EditCardTextureManager.Size.MIDDLE) {
				return Cards.GetExtra2ImagePath(info.Original.getMiddleImage2Name());
			} else {
				return Cards.GetExtraImagePath(info.Original.getMiddleImageName());
			}
		}

		if(size == EditCardTextureManager.Size.MIDDLE) {
			imageName = info.Original.getMiddleImage2Name();
		} else if(size == EditCardTextureManager.Size.MIDDLE_FRAME) {
			imageName = info.Original.getMiddleImageName();
		}

		return Cards.GetImagePath( imageName );
		
	}
	void UpdateTexture( EditCardInfo info, Texture2D tex , EditCardTextureManager.Size size ) {
		if(size == EditCardTextureManager.Size.MIDDLE) {
			info.middleTex = tex;
		} else if(size == EditCardTextureManager.Size.MIDDLE_FRAME) {
			info.middleTexWithFrame = tex;
		}
	}

	// デッキ編成しているカードのみ更新.
	public void RequestDeckImageMiddle( System.Action onComplete ) {


		var deckCardInfos = m_cardInfoList.Where(info => info.IsInAnyDeck()).ToArray();

		RequestImageMiddle( deckCardInfos, onComplete );
	}

	void UpdateReleaseCardTexutreLock(int[] lockCardIDs = null) {
		var cards = m_cardInfoList
			.Where(i => i.IsInAnyDeck() || i.IsSelected)
			.Select(i => i.cardID)
			.ToArray();
		if(lockCardIDs != null) {
			cards = cards.Concat(lockCardIDs).ToArray();
		}

		EditCardTextureManager.GetInstance().SetReleaseLockCardIDs(cards);
	}

	void SetReleaseCardTexutreLock(int[] lockCardIDs) {
		EditCardTextureManager.GetInstance().SetReleaseLockCardIDs(lockCardIDs);
	}

	// 小さいもののみ削除する.
	public void ReleaseSmallCardTexture(int[] ignoreCardID) {
		UpdateReleaseCardTexutreLock(ignoreCardID);
		foreach(var info in m_cardInfoList) {
			EditCardTextureManager.GetInstance().Release( info.cardID, EditCardTextureManager.Size.SMALL );
		}
		
		EditCardTextureManager.GetInstance().Clear( EditCardTextureManager.Size.SMALL, false );
	}

	public void ReleaseSmallCardTextureAll() {
		SetReleaseCardTexutreLock(new int[0]);
		foreach(var info in m_cardInfoList) {
			EditCardTextureManager.GetInstance().Release( info.cardID, EditCardTextureManager.Size.SMALL );
		}
		
		EditCardTextureManager.GetInstance().Clear( EditCardTextureManager.Size.SMALL, false );
	}


	// 大きいもののみ削除する.
	public void ReleaseMiddleCardTexture() {
		UpdateReleaseCardTexutreLock();
		foreach( var info in m_cardInfoList )
		{
			EditCardTextureManager.GetInstance().Release( info.cardID, EditCardTextureManager.Size.MIDDLE );
			EditCardTextureManager.GetInstance().Release( info.cardID, EditCardTextureManager.Size.MIDDLE_FRAME );
		}
		
		EditCardTextureManager.GetInstance().Clear( EditCardTextureManager.Size.MIDDLE, false );
		EditCardTextureManager.GetInstance().Clear( EditCardTextureManager.Size.MIDDLE_FRAME, true );
	}

	public void ReleaseMiddleCardTexture(int[] ignoreCardID) {
		UpdateReleaseCardTexutreLock(ignoreCardID);
		foreach( var info in m_cardInfoList )
		{
			EditCardTextureManager.GetInstance().Release( info.cardID, EditCardTextureManager.Size.MIDDLE );
			EditCardTextureManager.GetInstance().Release( info.cardID, EditCardTextureManager.Size.MIDDLE_FRAME );
		}
		
		EditCardTextureManager.GetInstance().Clear( EditCardTextureManager.Size.MIDDLE, false );
		EditCardTextureManager.GetInstance().Clear( EditCardTextureManager.Size.MIDDLE_FRAME, true );
	}

	public void ReleaseMiddleCardTextureAll() {
		SetReleaseCardTexutreLock(new int[0]);
		foreach( var info in m_cardInfoList )
		{
			EditCardTextureManager.GetInstance().Release( info.cardID, EditCardTextureManager.Size.MIDDLE );
			EditCardTextureManager.GetInstance().Release( info.cardID, EditCardTextureManager.Size.MIDDLE_FRAME );
		}
		
		EditCardTextureManager.GetInstance().Clear( EditCardTextureManager.Size.MIDDLE, false );
		EditCardTextureManager.GetInstance().Clear( EditCardTextureManager.Size.MIDDLE_FRAME, true );
	}

	//-----------------------------------------------------
	// ソート機能
	//-----------------------------------------------------
	public SortType GetSortType() {
		return (SortType)PlayersStatus.GetInstance().GetCardSortMode();
	}

	void SetSortType( SortType type ){
		PlayersStatus.GetInstance().SetCardSortMode( (int)type );
	}

	public void Sort( SortType type )
	{
		if(PlayersStatus.GetInstance().TutorialId <= Consts.TUTORIAL_ID.CARD_POWERUP) {
			m_cardInfoList.Sort( TutorialCompare );
			AttrFilter();
			RefreshDeckOrder();
			return;
		}


		// そろえる.

		if( GetSortAscending() == false )
		{
			switch( type )
			{
			case SortType.NONE:
				m_cardInfoList.Sort( (a,b)=>{
					return MultiCompare( a , b , a.id     , b.id, false);
				});
				break;	
			case SortType.ATK:
				m_cardInfoList.Sort( (a,b)=>{
					return MultiCompare( a , b , a.attack , b.attack, false );
				});
				break;
			case SortType.HP:
				m_cardInfoList.Sort( (a,b)=>{
					// HP 戦闘力順.
					return MultiCompare( a , b , a.nowHp  , b.nowHp, false );
				});
				break;
			case SortType.COST:
				m_cardInfoList.Sort( (a,b)=>{
					return MultiCompare( a , b , a.cost   , b.cost, false );
				});
				break;
			case SortType.LV:
				m_cardInfoList.Sort( (a,b)=>{
					return MultiCompare( a , b , a.nowLv  , b.nowLv, false );
				});
				break;
			case SortType.ATTR:
				m_cardInfoList.Sort( (a,b)=>{
					return MultiCompare( a , b , b.type  , a.type, true );
				});
				break;
			case SortType.FAVORITE:
				m_cardInfoList.Sort( (a,b) => {
					return MultiCompare( a , b , a.favorite , b.favorite, false );
				});
				break;
			case SortType.RACE:
				m_cardInfoList.Sort( (a,b) => {
					return MultiCompare( a , b , a.race , b.race, true );
				});
				break;
			case SortType.RARITY:
				m_cardInfoList.Sort( (a,b) => {
					return MultiCompare( a , b , a.rarity , b.rarity, true );
				});
				break;
			default:
				m_cardInfoList.Sort( (a,b) => {
					return MultiCompare( a , b , 0 , 0, false );
				});
				break;
			}
			m_cardInfoList.Reverse();
		}
		else //昇順の場合
		{
			switch( type )
			{
			case SortType.NONE:
				m_cardInfoList.Sort( (a,b)=>{
					return MultiCompare2( a , b , b.id     , a.id, false);
				});
				break;	
			case SortType.ATK:
				m_cardInfoList.Sort( (a,b)=>{
					return MultiCompare2( a , b , b.attack , a.attack, false );
				});
				break;
			case SortType.HP:
				m_cardInfoList.Sort( (a,b)=>{
					// HP 戦闘力順.
					return MultiCompare2( a , b , b.nowHp  , a.nowHp, true );
				});
				break;
			case SortType.COST:
				m_cardInfoList.Sort( (a,b)=>{
					return MultiCompare2( a , b , b.cost   , a.cost, false );
				});
				break;
			case SortType.LV:
				m_cardInfoList.Sort( (a,b)=>{
					return MultiCompare2( a , b , b.nowLv  , a.nowLv, false );
				});
				break;
			case SortType.ATTR:
				m_cardInfoList.Sort( (a,b)=>{
					return MultiCompare2( a , b , a.type  , b.type, true );
				});
				break;
			case SortType.FAVORITE:
				m_cardInfoList.Sort( (a,b) => {
					return MultiCompare2( a , b , b.favorite , a.favorite, true );
				});
				break;
			case SortType.RACE:
				m_cardInfoList.Sort( (a,b) => {
					return MultiCompare2( a , b , b.race , a.race, true );
				});
				break;
			case SortType.RARITY:
				m_cardInfoList.Sort( (a,b) => {
					return MultiCompare2( a , b , b.rarity , a.rarity, false );
				});
				break;
			default:
				m_cardInfoList.Sort( (a,b) => {
					return MultiCompare2( a , b , 0 , 0, false );
				});
				break;
			}
			m_cardInfoList.Reverse();
		}
		AttrFilter();
		RefreshDeckOrder();
		SetSortType( type );

	}

	void AttrFilter() {
		var attr = PlayersStatus.GetInstance().GetCardFilterMode();
		m_attrFilteredCardInfoList = m_cardInfoList.Where(card => Utils.ContainsAttr(attr, card.type)).ToList();
	}

	// 比較.
	int TutorialCompare( EditCardInfo a, EditCardInfo b ) {
		int result = a.id.CompareTo( b.id );
		return result;
	}

	// 比較.
	int MultiCompare( EditCardInfo a, EditCardInfo b , int value1 , int value2 , bool reverseIdSort = false)
	{
		int result = value1.CompareTo( value2 );
		
		if( result == 0 )
		{
			int result2 = 0;
			// キャラ優先.
			int result3 = a.baseCharaId.CompareTo( b.baseCharaId );
			if( result3 == 0 )
			{
				//cardId
				result2 = a.cardID.CompareTo( b.cardID );
			}
			else
			{
				result2 = result3;
			}


			if( result2 == 0 )
			{
				if(reverseIdSort) {
					return b.id.CompareTo( a.id );
				} else {
					return a.id.CompareTo( b.id );
				}
			}
			return result2;
		}
		
		return result;
	}
	
	// 比較.
	int MultiCompare2( EditCardInfo a, EditCardInfo b , int value1 , int value2 , bool reverseIdSort = false)
	{
		int result = value1.CompareTo( value2 );
		
		if( result == 0 )
		{
			int result2 = 0;
			// キャラ優先.
			int result3 = a.baseCharaId.CompareTo( b.baseCharaId );
			if( result3 == 0 )
			{
				//cardId(昇順に対応するためここまで)
				result2 = b.cardID.CompareTo( a.cardID );
			}
			else
			{
				result2 = result3;
			}
			
			
			if( result2 == 0 )
			{
				if(reverseIdSort) {
					return b.id.CompareTo( a.id );
				} else {
					return a.id.CompareTo( b.id );
				}
			}
			return result2;
		}
		
		return result;
	}
	
	public bool GetSortAscending() {
		return PlayersStatus.GetInstance().GetCardAscendingMode();
	}

	public void SetSortAscending( bool yes ) {
		PlayersStatus.GetInstance().SetCardAscendingMode( yes );
	
	}

	public void PlaySound( SE se ){
		SoundManager.SE e = SoundManager.SE.ActionSkill;
		switch( se ){
		case SE.OK:          e = SoundManager.SE.Decide; break;
		case SE.CANCEL:      e = SoundManager.SE.Cancel; break;
		case SE.CARD_REMOVE: e = SoundManager.SE.Cancel; break;
		case SE.CARD_SET:    e = SoundManager.SE.Set; break;
		case SE.CARD_SELL:   e = SoundManager.SE.Buy; break;
		case SE.SORT:        e = SoundManager.SE.Decide; break;
		}
		
		SoundManager.GetInstance().Play(e);
	}

	//-----------------------
	// カードステータス表示
	//-----------------------
	public void RequestStatusViewImageAndShow( int in_id, System.Action onClose ){
		if(m_isLoadingCardViewImage || cardStatusWindow != null)
		{ return; }

		PlaySound( SE.OK );
		m_onCloseStatusview = onClose;

		Resources.UnloadUnusedAssets();
		
		m_isLoadingCardViewImage = true;

		// とってくる.
		m_statusViewInfo = SearchCardInfo( in_id );

		// URLを取得.
		// 先に、小さいほうを返します.
		var paths= new string[1];
		// 特殊キャラは Gacha = extra で返ってくるので、吸収する.
		if( m_statusViewInfo.rarity >= 9 )
		{
			paths[0] = Cards.GetExtraImagePath( m_statusViewInfo.imageNameMiddle );
		}
		else
		{
			paths[0] = Cards.GetImagePath( m_statusViewInfo.imageNameMiddle );
		}

		NetworkRequestManager.GetInstance().requestImagesByPath(paths, OnFinishStatusViewMiddleImage);
		
	}
	
	void OnFinishStatusViewMiddleImage( int result, Texture2D[] textureArray ) {
		if( result < 1 ) {
			m_isLoadingCardViewImage = false;
			OnFinishStatusView(false);
			return;
		}
		
		m_statusViewMiddleImages = textureArray;
		
		var paths= new string[1];
			paths[0] = Cards.GetImagePath( m_statusViewInfo.imageNameBig );
		
		NetworkRequestManager.GetInstance().requestImagesByPath(paths, OnFinishStatusViewBigImage);
	}
	
	void OnFinishStatusViewBigImage( int result, Texture2D[] textureArray ) {
		if( result < 1 ) {
			m_isLoadingCardViewImage = false;
			OnFinishStatusView(false);
			return;
		}
		
		m_isLoadingCardViewImage = false;
		m_statusViewBigImages = textureArray;

		cardStatusViewPlay();
	}

	public void cardStatusViewPlay(){

		var id = m_statusViewInfo.id;
		// パーツ.
		cardStatusWindow = Instantiate( Resources.Load("Prefabs/Card/cardstatusview") ) as GameObject;
		cardStatusWindow.transform.parent = this.gameObject.transform;
		cardStatusWindow.transform.localPosition = new Vector3( 0.0f, 0.0f, -400.0f );
		cardStatusWindow.transform.localScale = Vector3.one;
		cardStatusWindow.gameObject.name = id.ToString();
	
		// 初期化.
		cardStatusView.SetupInfo data = new cardStatusView.SetupInfo();
		var info = m_statusViewInfo;
		
//		 データ作成.
			data.lv_now          = info.nowLv;
			data.lv_max          = info.maxLv;
			data.exp_now         = info.totalExp;
			data.exp_next        = info.getNextRestExp();
		
			data.hp              = info.nowHp;
			data.atk             = info.attack;
			data.cost            = info.cost;

			data.cardNo          = m_cardInfoList.IndexOf( info );
			data.elem            = info.type;
			data.evolNum         = (int)info.evolNo;
			data.evolMax         = info.evolMax;
			data.name            = info.name;
			data.card            = m_statusViewMiddleImages[0];
			data.bigImage        = m_statusViewBigImages[0];
			data.elem            = info.type;
			data.rarity          = info.rarity;

			data.awakeSkills     = info.awakeSkills;
			data.awakeSkillLevel = info.awakeSkillLevel;
		
			data.hpAddition      = info.healthAddition;
			data.atkAddition     = info.attackAddition;
			data.costBoost       = info.costBonus;     // コストボーナス.
		
			data.isExtra         = info.rarity >= 9;
			
			// スキル１.
			if( info.skillTypeAS != SKILL_TYPE_INVALID ) {
				data.skill_1		  = info.skillNameAS;
				data.skill_1_detail  = info.skillTextAS;
			}
			else {
				data.skill_1		  = GameString.GetString("GACHA_SKILL_NONE");
				data.skill_1_detail  = string.Empty;
			}
			// スキル２.
			if( info.skillTypeSP != SKILL_TYPE_INVALID ) {
				data.skill_2		  = info.skillNameSP;
				data.skill_2_detail  = info.skillTextSP;
				data.skill_2_timing  = info.skillTimingSP;
			}
			else {
				data.skill_2		  = GameString.GetString("GACHA_SKILL_NONE");
				data.skill_2_detail  = string.Empty;
				data.skill_2_timing  = 0;
			}
			
			data.race            = info.race;
			data.breedName = info.breedName;
		cardStatusWindow.GetComponent<cardStatusView>().Setup( data, OnCloseStatusView);
		m_statusViewMiddleImages[0] = null;
		m_statusViewBigImages[0] = null;
		Resources.UnloadUnusedAssets();
	}
	private void OnCloseStatusView( int result ){
		Debug.Log("close statusview : " + result );
		OnFinishStatusView(true);
	}
	private void OnFinishStatusView( bool success ) {
		Debug.Log("finish statusview " + success);
		if(! success) {
			return;
		}
		
		m_onCloseStatusview();
	}

	// ミックス専用.
	public EditCardInfo FindMixTutorialBaseInfo() {
		return m_cardInfoList.OrderBy(i => i.id).FirstOrDefault();
	}
	public EditCardInfo FindMixTutorialMaterialInfo() {
		return m_cardInfoList.Where(i => !i.IsInAnyDeck() && !i.IsSelected).FirstOrDefault();
	}

	public void BootPageChangeDialog(int curPage, int minPage, int maxPage, System.Action<int> _onOK) {
		// カードステータス開かれてまだ時間がたっていないため、実施しない.
		if(m_isLoadingCardViewImage
		   || cardStatusWindow != null)
		{ return; }

		
		var dialog = ((GameObject)Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"))).GetComponent<PageChangeDialog>();
		dialog.transform.parent = transform;
		dialog.transform.localPosition = new Vector3(0f, 0f, -430f);
		dialog.transform.localScale = Vector3.one;

		PageChangeDialog.InitData data = new PageChangeDialog.InitData();
		data.curPage = curPage;
		data.figureMax = maxPage.ToString().Length; 
		data.pageMax = maxPage;
		data.pageMin = minPage;
		data.isAutoClose = true;
		
		dialog.Initialize(data, (_result, _num) => {
			if(_result == PageChangeDialog.Result.Ok && _num != curPage) {
				_onOK(_num);
			}
		});

	}

}
