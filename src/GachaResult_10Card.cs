/*
 * Shows the result of a ten-card gacha draw. initialize sets the back, retry and one-more
 * controls, places one GachaIcon per result card with its texture, and warns once if any card has
 * the present flag. Pressing an icon sets m_isLock, loads the card's middle and big images by
 * path, and opens a cardStatusView. Closing the view or a failed load clears the lock. The other
 * buttons start another draw, start a retry draw, or confirm acceptance of a retry result; after a
 * network error the request is resent if the user answers 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaResult_10Card : MonoBehaviour {

	/// <summary>
	/// Index of each path in m_texPath and of each texture in the list passed to bootStatusView.
	/// MAX is the array length.
	/// </summary>
	private enum TextureNo : int {
		CARD = 0,
		BIG,

		MAX,
	}
	
	[SerializeField] GameObject m_cardListCtrl;	// カードリストのコントロール

	/// <summary>
	/// ControlBtn_us shows exactly one of these three outside retry mode and none inside it.
	/// </summary>
	[SerializeField] GameObject m_crystalOneMoreObject;
	[SerializeField] GameObject m_eventOneMoreObject;
	[SerializeField] GameObject m_mateOneMoreObject;
	[SerializeField]
	private GameObject	m_BackBtn;
	[SerializeField]
	private GameObject	m_RetryScreen;

	/// <summary>
	/// The status view that is currently open. It is created in bootStatusView and destroyed in
	/// OnCardStatusViewCloseComplete.
	/// </summary>
	private GameObject m_statusObj;
	/// <summary>
	/// Set in OnPressedIcon and read by loadStatusTextureComplete, so it always refers to the card
	/// whose textures are being loaded.
	/// </summary>
	private GachaUserCardData m_statusCardData;
	
	/// <summary>
	/// Blocks the back, redraw, retry and icon handlers while a status view is loading or open.
	/// </summary>
	private bool m_isLock;
	
	#region 3D関連
	// 3Dのカード関連
	private GameObject m_result3D;

	private GameObject m_resultHit;
	
	#endregion
	
	// カードアイコン関連
	private List<GameObject> m_iconList = new List<GameObject>();
	
	// カードステータスを表示する際にロードするテキスチャのパス
	private string[] m_texPath = new string[(int)TextureNo.MAX];

	/// <summary>
	/// Must be called after the result list and the texture list are ready in GachaManager, because
	/// both are read here by position.
	/// </summary>
	public void initialize() {
		ControlBtn_us();
		
		// カードのアイコンを作成して並べる
		ArrayList cardList = EL_Singleton<GachaManager>.GetInstance().GetResultList();
		
		// カードの中身を
		int idx = 0;

		// Collected over all cards so that a single warning is shown however many cards are
		// flagged.
		bool present = false;
		
		foreach (GachaUserCardData card in cardList) {
			
			GameObject icon = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaIcon"));
			icon.transform.parent = m_cardListCtrl.transform;

			//プレゼントフラグがONのものが一枚でもあれば警告ダイアログ出す
			if(card.present == true){
				present = true;
			}
			
			// 最後の要素は中央に
			if( idx == 9 ) {
				icon.transform.localPosition = new Vector3( 0.0f, 167.0f, 0.0f);
			}
			else {
				icon.transform.localPosition = new Vector3(
					((idx % 3) - 1) * 90.0f,
					67.0f - (idx/3)*90, 
					0.0f);
			}
			
			icon.transform.localScale = Vector3.one;
			
			GachaResultIcon iconScript = (GachaResultIcon)icon.GetComponent(typeof(GachaResultIcon));
			
			// カード情報をセット テクスチャは飛ばしてくるので順番をあわせる
			iconScript.setIconData( card.cardData.cardId,
									EL_Singleton<GachaManager>.GetInstance().getResultTextureList()[idx*2],
									(Consts.RARITY)card.cardData.rarity,
									card.cardData.attr, 0 < card.cardData.race );
			iconScript.setDelegate(OnPressedIcon);
			
			// アイコンだけのとき用に取っておく
			m_iconList.Add( icon );

			idx++;
		}

		//プレゼントフラグがONのものが一枚でもあれば警告ダイアログ出す
		if(present){
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("GACHA_WARNING_CARD_NUM"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		}

	}
	
	/**
	 * OneMoreガチャボタン表示の制御
	 */
	private void ControlBtn_us() {
		GachaManager gacMng = EL_Singleton<GachaManager>.GetInstance();

		// Retry mode (a positive GachaRetryId) hides all three one-more buttons. FRIEND_10 shows
		// the mate button, EVENT_10 or EVENT_10_RETRY shows the event button, and any other id
		// shows the crystal button.
		bool retryMode = ( 0 < gacMng.GachaRetryId );
		
		m_BackBtn.SetActive( !retryMode );
		m_RetryScreen.SetActive( retryMode );
		
		if( retryMode ) {
			// ねむりの回廊済みであれば全部消しちゃう
			m_crystalOneMoreObject.SetActive(false);
			m_eventOneMoreObject.SetActive(false);
			m_mateOneMoreObject.SetActive(false);
		}
		else if( gacMng.GetExecGachaId() == Consts.GACHA_ID.FRIEND_10 ) {
			m_crystalOneMoreObject.SetActive(false);
			m_eventOneMoreObject.SetActive(false);
			m_mateOneMoreObject.SetActive(true);
		}
		else if( gacMng.GetExecGachaId() == Consts.GACHA_ID.EVENT_10 ||
		   gacMng.GetExecGachaId() == Consts.GACHA_ID.EVENT_10_RETRY
		   ) {
			m_crystalOneMoreObject.SetActive(false);
			m_eventOneMoreObject.SetActive(true);
			m_mateOneMoreObject.SetActive(false);
		} else {
			m_crystalOneMoreObject.SetActive(true);
			m_eventOneMoreObject.SetActive(false);
			m_mateOneMoreObject.SetActive(false);
		}
	}	

	// Use this for initialization
	void Start () {
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);
	}

	// Update is called once per frame
	void Update () {

	}

	/**
	 * 戻る
	 */
	private void OnBackButton() {
		// The reload flag is cleared before changing to GACHA_MAIN, so it takes effect only once.
		// Without it the manager's MENU scene is shown.
		if( m_isLock ) return;

		if(EL_Singleton<GachaManager>.GetInstance().GetShouldReloadMenu()){
			EL_Singleton<GachaManager>.GetInstance().SetShouldReloadMenu(false);
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
		}else{
			EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.MENU, false);
		}
	}
	
	/**
	 * もう一度ガチャを引くボタンが押された
	 */
	private void OnReGacha() {
		if( m_isLock ) return;
		
		// No lock is taken while this draw is pending.
		EL_Singleton<GachaManager>.GetInstance().Play( EL_Singleton<GachaManager>.GetInstance().GetExecGachaId(), 
		                                              EL_Singleton<GachaManager>.GetInstance().GetExecGachaToken(), 
		                                              false, false, OnReGachaComplete );
	}
	
	/**
	 * ガチャの結果を受け取る（失敗した場合はパラメータ1が渡される。）
	 */
	private void OnReGachaComplete( int result ) {
		// Only a positive result changes the scene; any other result leaves this screen as it is.
		if( 0 < result ) {
			EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.EVENT, false);
		}
	}

	private void OnPressedReInvoke_us() {
		if( m_isLock ) return;
		
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
			DialogManager.TYPE_YESNO, 
			null, 
			GameString.GetString("GACHA_RETRY"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(int ret)=>{
				if( ret == 1 ) {
					GachaManager gachaMng = EL_Singleton<GachaManager>.GetInstance();
					// The final true argument marks this as the retry draw, which completes in
					// OnRetryExeComplete_us.
					gachaMng.Play( gachaMng.GetExecGachaId(), gachaMng.GetExecGachaToken(), false, false, OnRetryExeComplete_us, true );
				}
			});
	}

	private void OnRetryExeComplete_us( int result ) {
		GachaManager gachaMng = EL_Singleton<GachaManager>.GetInstance();

		if( 0 < result ) {
			CheckRegisterAction.ResetRetryGacha_us();
			gachaMng.ChangeScene(GachaManager.SCENE.EVENT, false);
		} else {
			// Answering 1 resends the retry draw with this method as the callback again; any other
			// answer closes the dialog and nothing else happens.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, 
			                                                                   (int _result) => {
				if( _result == 1 ) {
					gachaMng.Play( gachaMng.GetExecGachaId(), gachaMng.GetExecGachaToken(), false, false, OnRetryExeComplete_us, true );
				}
			});
		}
	}
	
	/**
	 * 特定のカードアイコンが押された
	 */
	private void OnPressedIcon(int cardID) {

		if(m_isLock) return;
		
		// The lock is set before the texture request and is released when the status view
		// closes or the texture load fails.
		m_isLock = true;
		
		// カードIDを元にカードを表示
		ArrayList cardList = EL_Singleton<GachaManager>.GetInstance().GetResultList();
		// Uses the first card with a matching id, so if two cards share an id the first one's
		// status is shown.
		foreach(GachaUserCardData card in cardList) {
			if( card.cardData.cardId == cardID ) {
				m_statusCardData = card;
				
				// テクスチャをロードしたりする
				if (card.cardData.rarity >= 9) {
					//レアリティが9以上ならパスの作り方を変える
					m_texPath[(int)TextureNo.CARD] = Cards.GetExtraImagePath(card.cardData.middleImg);
				} else {
					m_texPath[(int)TextureNo.CARD] = "card/middle/" + card.cardData.middleImg + ".png";
				}

				m_texPath[(int)TextureNo.BIG]  = "card/big/"    + card.cardData.bigImg + ".png";

				loadStatusTexture();
				break;
			}
		}
	}
	
	/**
	* ステータス用テクスチャロード
	*/
	private void loadStatusTexture() {
		// The path array is in TextureNo order, and bootStatusView reads texList with the same
		// indices.
		NetworkRequestManager.GetInstance().requestImagesByPath(m_texPath, loadStatusTextureComplete);
	}
	
	private void loadStatusTextureComplete(int result, Texture2D[] texList){
		// On a load failure no view opens, and m_isLock is cleared.
		if( result < 0 ){
			m_isLock = false;
		}else{
			bootStatusView(m_statusCardData, texList);
		}
	}
	
	/**
	 * ステータス画面の位置を調整する
	 */
	private void SetCardStatusObjPos_us()
	{
		//復刻ガチャの場合は
		if (EL_Singleton<GachaManager>.GetInstance().GachaRetryId > 0) {
			// In retry mode the view sits at z -100 instead of -400.
			m_statusObj.transform.localPosition		= new Vector3(0, 0, -100);
		} else {
			m_statusObj.transform.localPosition		= new Vector3(0, 0, -400);
		}
	}

	/**
	 * ステータスビュー表示
	 */
	private void bootStatusView(GachaUserCardData data, Texture2D[] texList){
		UserCardData card = data.cardData;
		
		m_statusObj = (GameObject)Instantiate( Resources.Load("Prefabs/Card/cardstatusview") );
		m_statusObj.transform.parent			= gameObject.transform;
		SetCardStatusObjPos_us();
		m_statusObj.transform.localScale		= Vector3.one;
		
		cardStatusView.SetupInfo info = new cardStatusView.SetupInfo();
		info.lv_now		= card.level;					// 現在LV
		info.lv_max		= card.maxLv;					// MAX LV
		info.exp_now	= card.nowLvExp;				// 経験値 現在
		// The view gets the experience still needed. For example, nextExp 500 and nowLvExp 320
		// give 180.
		info.exp_next	= card.nextExp - card.nowLvExp;	// 経験値 次
		info.hp			= (int)card.health;				// HP
		info.atk		= (int)card.attack;				// ATK
		info.cost		= card.cost;					// COST
		info.cardNo		= 0;							// カード番号
		info.elem		= card.attr;					// 属性
		info.evolNum	= card.evoNow;					// 限界突破数 現在
		info.evolMax	= card.evoMax;					// 限界突破数 最大
		info.name		= card.name;					// カード名
		info.card		= texList[(int)TextureNo.CARD];	// カードテクスチャ
		info.bigImage	= texList[(int)TextureNo.BIG];	// 大カードテクスチャ
		info.breedName	= card.breedName;				// 属性名
		info.awakeSkillLevel	= card.awakeSkillLevel;	// 覚醒スキルの開放数
		info.awakeSkills		= card.AwakeSkills;		// 覚醒スキル情報
		info.hpAddition			= card.healthAddition;	// 限界突破またはLVによって上昇したHPの増加分
		info.atkAddition		= card.attackAddition;	// 限界突破またはLVによって上昇したATKの増加分
		info.costBoost			= card.costBonus;		// 限界突破によって上昇したCOSTの増加分
		info.rarity				= card.rarity;			// カードのレアリティ
		// Uses the same rarity 9 threshold that chose the extra image path in OnPressedIcon.
		info.isExtra			= data.cardData.rarity >= 9;

		// アンサースキル
		if( card.answerSkillData != null ) {
			info.skill_1 = card.answerSkillData.name;
			info.skill_1_detail = card.answerSkillData.text;
		}
		else {
			info.skill_1 = GameString.GetString("GACHA_SKILL_NONE");
			// Without a skill the detail text is empty and only the GACHA_SKILL_NONE name is
			// shown; the special skill below also gets a timing of 0.
			info.skill_1_detail = string.Empty;
		}
		
		// スペシャルスキル
		if( card.spSkillData != null ) {
			info.skill_2 = card.spSkillData.name;
			info.skill_2_detail = card.spSkillData.text;
			info.skill_2_timing = (int)card.spSkillData.timing;
		}
		else {
			info.skill_2 = GameString.GetString("GACHA_SKILL_NONE");
			info.skill_2_detail = string.Empty;
			info.skill_2_timing = 0;
		}
		
		info.race = card.race;

		// ステータス画面セットアップ
		m_statusObj.GetComponent<cardStatusView>().Setup( info, OnCardStatusViewCloseComplete, cardStatusView.TYPE.GACHA_RESULT );
		
		// ステータス画面に使われるテクスチャは毎回消しておく
		Resources.UnloadUnusedAssets();
	}
	
	/**
	 * カードステータスビュー終了時のコールバック
	 */
	private void OnCardStatusViewCloseComplete(int result) {
		// Destroys the view and clears m_isLock, which lets the icons and buttons respond again.
		Destroy( m_statusObj );
		m_isLock = false;
	}

	/// <summary>
	/// Answering 1 sends requestGachaRetryDone for the current gacha id, with
	/// OnGachaRetryDoneComplete as the callback.
	/// </summary>
	private void OnGetCard_us(EX2D_Button button) {
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
			DialogManager.TYPE_YESNO, 
			null, 
			GameString.GetString("GACHA_ACCEPT"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(int result)=>{
				if( result == 1 ) {
					int gachaId = (int)EL_Singleton<GachaManager>.GetInstance().GetExecGachaId();
					NetworkRequestManager.GetInstance().requestGachaRetryDone( gachaId, OnGachaRetryDoneComplete );
				}
			});
	}
	
	/// <summary>
	/// On success OnBackButton leaves the screen; it does nothing while m_isLock is set. On
	/// failure, answering 1 resends the request.
	/// </summary>
	private void OnGachaRetryDoneComplete( int result ) {
		if( 0 < result ) {
			OnBackButton();
		} else {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, 
			                                                                   (int _result) => {
				if( _result == 1 ) {
					int gachaId = (int)EL_Singleton<GachaManager>.GetInstance().GetExecGachaId();
					NetworkRequestManager.GetInstance().requestGachaRetryDone( gachaId, OnGachaRetryDoneComplete );
				}
			});
		}
	}

	/**
	 * 画面を押した
	 */
	private void OnTouchScreen(EX2D_Button button)
	{
	}


}
