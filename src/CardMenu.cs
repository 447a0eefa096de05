/*
 * Drives the card menu screen: it greys out and disables menu buttons whose feature the player's
 * tutorial progress hasn't reached, shows the owned/maximum card count, and routes each button
 * press to CardManager or to a card-limit purchase flow. Start and the first Update apply the lock
 * colouring; after that, Update only re-places the tutorial finger and disables every button once
 * CardTutorial reports a scene change. An accepted press sets IsButtonPress so later presses are
 * ignored. The four menu buttons then fade out and, after a 0.2 s coroutine, hand modedump to
 * CardManager and request card data. The limit-up button runs a yes/no dialog, a crystal request
 * and a result dialog, and IsButtonPress is cleared again only on that flow's end paths.
 */
using UnityEngine;
using System;
using System.Collections;

public class CardMenu : MonoBehaviour {

	//1:デッキ編成
	//2:カード強化
	//3:カード進化		今回非搭載

	private int index;
	//exSprite
	public exSprite CMB_CardDeck;
	public exSprite CMB_CardMix;
	public exSprite CMB_CardEvol;
	public exSprite CMB_CardSell;
	public exSprite CMB_PictBook;
	public exSprite CMB_CardLimitUp;
	public GameObject CMB_CardDeck_POS;
	public GameObject CMB_CardMix_POS;
	public GameObject CMB_CardEvol_POS;
	public GameObject CMB_CardSell_POS;
	public GameObject CMB_CardLimitUp_POS;
	public exSpriteFont exCardCountText = null;
	/// <summary>
	/// Screen id sent to CardManager after the press delay: 1 for deck, 2 for mix, 3 for evolution
	/// and 4 for sell, each set by the matching button handler.
	/// </summary>
	private int  modedump = 1;		//メニュー切り替え用一次記憶変数
	/// <summary>
	/// Set by every accepted press and checked by every handler, so one press blocks all others; in
	/// this class only the limit-up flow's callbacks set it back to false.
	/// </summary>
	private bool IsButtonPress = false;		//ボタン押下演出用ダメ絶対フラグ
	/// <summary>
	/// While false, ChangeButtonRock greys out locked buttons; Update sets it to true right after
	/// its first call, so the greying happens only in Start and on the first frame.
	/// </summary>
	private bool ButtonRock = false;		//ボタンロック用ハードコードフラグ

	void Start () {
		ChangeButtonRock();
		SetCardCount();
		CardTutorial_FingerOn();
	}

	/// <summary>
	/// Points the tutorial finger at the deck button while the deck step is active and power-up
	/// isn't done, or at the mix button while the power-up step is active and sell isn't done; each
	/// branch runs only while getIsFingerEnable is false.
	/// </summary>
	private void CardTutorial_FingerOn(){			//カードメニューのチュートリアル画像固定化セットのやつ
		if(EL_Singleton<CardTutorial>.GetInstance().IsTutorialDeck () && EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Deck ()==1 && EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_PowerUp ()!=1 && !EL_Singleton<CardTutorial>.GetInstance().getIsFingerEnable() )
		{
			Debug.Log (" ============== CardTutorial_FingerOn  1  ============== ");
			// Both vectors take the button anchor's x and y and a fixed z of -360.
			Vector3 BASE = new Vector3(CMB_CardDeck_POS.transform.position.x,CMB_CardDeck_POS.transform.position.y,-360.0f);
			Vector3 SCALE = new Vector3(CMB_CardDeck_POS.transform.position.x,CMB_CardDeck_POS.transform.position.y,-360.0f);
			EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerInit(BASE,SCALE);
		}

		if(EL_Singleton<CardTutorial>.GetInstance().IsTutorialPowerUp () && EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_PowerUp ()==1 && EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Sell ()!=1 && !EL_Singleton<CardTutorial>.GetInstance().getIsFingerEnable() )
		{
			Debug.Log (" ============== CardTutorial_FingerOn  2  ============== ");
			Vector3 BASE = new Vector3(CMB_CardMix_POS.transform.position.x,CMB_CardMix_POS.transform.position.y,-360.0f);
			Vector3 SCALE = new Vector3(CMB_CardMix_POS.transform.position.x,CMB_CardMix_POS.transform.position.y,-360.0f);
			EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerInit(BASE,SCALE);
		}
	}

	//カード数制限を取得
	private int GetCardCountLimitter()
	{
		PlayersStatus pli = EL_Singleton<PlayersStatus>.GetInstance();
		return pli.UserCardLimitNum;
	}

	//所持カード数を取得
	private int GetNowCardCount()
	{
		PlayersStatus pli = EL_Singleton<PlayersStatus>.GetInstance();
		return pli.UserNowCard;
	}

	//所持上限カード数を取得
	private int GetMaxCardCount()
	{
		PlayersStatus pli = EL_Singleton<PlayersStatus>.GetInstance();
		return pli.UserMaxCard;
	}

	//クリスタル数を取得
	private int GetCrystalCount()
	{
		PlayersStatus pli = EL_Singleton<PlayersStatus>.GetInstance();
		return pli.Crystal;
	}

	private bool IsCardLimitOver()
	{
		// Strictly greater: holding exactly the maximum, for example 50 of 50, does not count as
		// over the limit.
		if(GetNowCardCount() > GetMaxCardCount())
		{
			return true;
		}
		return false;
	}

	void Update () {
		ChangeButtonRock();
		// From here on ChangeButtonRock returns without doing anything, because ButtonRock is
		// never set back to false.
		ButtonRock = true;		//<--ココカラサキハボタンロックボツ<--
		CardTutorial_FingerOn();
		// Applied on every frame, so all buttons stay disabled for as long as IsChangeScene holds.
		tutorialRock();
	}

	//いらないかもしれないボタンロック
	private void ChangeButtonRock(){
		if(!ButtonRock)	//ハードロック無効
		{
			if(!IsDeckOpen ())		//デッキ編成が開いているか
			{
				Debug.Log("IsDeckOpen false");
				//開いてない場合演出
				//ボタンの色をグレーにする
				CMB_CardDeck.GetComponent<exSprite>().color = Color.gray;
				CMB_CardDeck.GetComponent<exSprite>().Commit();
				//ボタンを非アクティブにする
				CMB_CardDeck.GetComponent<EX2D_Button> ().ButtonEnable = false;
			}
			if(!IsMixOpen ())		//カード強化が開いているか
			{
				Debug.Log("IsMixOpen false");
				//開いてない場合演出
				//ボタンの色をグレーにする
				CMB_CardMix.GetComponent<exSprite>().color = Color.gray;
				CMB_CardMix.GetComponent<exSprite>().Commit();
				//ボタンを非アクティブにする
				CMB_CardMix.GetComponent<EX2D_Button> ().ButtonEnable = false;
			}
			if(!IsEvolOpen ())		//カード進化が開いているか
			{
				Debug.Log("IsEvolOpen false");
				//開いてない場合演出
				//ボタンの色をグレーにする
				CMB_CardEvol.GetComponent<exSprite>().color = Color.gray;
				CMB_CardEvol.GetComponent<exSprite>().Commit();
				//ボタンを非アクティブにする
				CMB_CardEvol.GetComponent<EX2D_Button> ().ButtonEnable = false;
			}
			if(!IsPictBookOpen ())		//図鑑画面
			{
				//開いてない場合演出
				//ボタンの色をグレーにする
				CMB_PictBook.GetComponent<exSprite>().color = Color.gray;
				CMB_PictBook.GetComponent<exSprite>().Commit();
				//ボタンを非アクティブにする
				CMB_PictBook.GetComponent<EX2D_Button> ().ButtonEnable = false;
			}
			// A locked sell feature also locks the limit-up button, whose handler is gated by the
			// same IsSellOpen check.
			if(!IsSellOpen ())		//カード売却が開いているか
			{
				Debug.Log("IsSellOpen false");
				//開いてない場合演出
				//ボタンの色をグレーにする
				CMB_CardSell.GetComponent<exSprite>().color = Color.gray;
				CMB_CardSell.GetComponent<exSprite>().Commit();
				//ボタンを非アクティブにする
				CMB_CardSell.GetComponent<EX2D_Button> ().ButtonEnable = false;
				CMB_CardLimitUp.GetComponent<exSprite>().color = Color.gray;
				CMB_CardLimitUp.GetComponent<exSprite>().Commit();
				//ボタンを非アクティブにする
				CMB_CardLimitUp.GetComponent<EX2D_Button> ().ButtonEnable = false;
			}
		}
	}

	private void tutorialRock()
	{
		if(EL_Singleton<CardTutorial>.GetInstance().IsChangeScene){
			CMB_CardDeck.GetComponent<EX2D_Button> ().ButtonEnable = false;
			CMB_CardMix.GetComponent<EX2D_Button> ().ButtonEnable = false;
			CMB_CardEvol.GetComponent<EX2D_Button> ().ButtonEnable = false;
			CMB_CardSell.GetComponent<EX2D_Button> ().ButtonEnable = false;
			CMB_CardLimitUp.GetComponent<EX2D_Button> ().ButtonEnable = false;
			CMB_PictBook.GetComponent<EX2D_Button> ().ButtonEnable = false;
		}
	}

	private bool IsDeckOpen(){
		bool resultCheck = false;
		// The simple card tutorial flag opens deck, mix and sell whatever the tutorial id is;
		// otherwise each feature unlocks at its own TUTORIAL_ID threshold, inclusive.
		if(EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial){
			resultCheck = true;
		}else{
			if(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId ()>=Consts.TUTORIAL_ID.CARDINTRODUCTION)
				resultCheck = true;
		}
		return resultCheck;
	}

	private bool IsMixOpen(){
		bool resultCheck = false;
		if(EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial){
			resultCheck = true;
		}else{
			if(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId ()>=Consts.TUTORIAL_ID.DECHECK)
				resultCheck = true;
		}
		return resultCheck;
	}

	private bool IsEvolOpen(){
		bool resultCheck = false;
		// Evolution and the picture book have no simple-tutorial bypass and need an id strictly
		// past TRIALEND.
		if(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId ()>Consts.TUTORIAL_ID.TRIALEND)
			resultCheck = true;
		return resultCheck;
	}

	private bool IsPictBookOpen(){
		bool resultCheck = false;
		if(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId ()>Consts.TUTORIAL_ID.TRIALEND)
			resultCheck = true;
		return resultCheck;
	}

	private bool IsSellOpen(){
		bool resultCheck = false;
		if(EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial){
			resultCheck = true;
		}else{
			if(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId ()>=Consts.TUTORIAL_ID.CRYSTALGET)
				resultCheck = true;
		}
		return resultCheck;
	}

	// wait
	private IEnumerator OnButtonPressTimer()
	{
		// Runs 0.2 s after the press while the handler's fade plays; it then passes modedump as
		// both the menu mode and the load mode and requests the user's card data.
		yield return new WaitForSeconds(0.2f);
		EL_Singleton<CardManager>.GetInstance().SetMenuModeDump(modedump);
		EL_Singleton<CardManager>.GetInstance().SetLoadMode(modedump);
		EL_Singleton<CardManager>.GetInstance().CardManagerNetworkRequest_UserCardData();
	}

	void OnCardMenuButton_CardDeck(EX2D_Button button){
		Debug.Log("|--OnCardMenuButton_CardDeck--|");
		if(IsDeckOpen () && !IsButtonPress)
		{
			IsButtonPress = true;
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(null);
			modedump = 1;
			EL_Singleton<CardManager>.GetInstance().MenuAction();
			// Stopping by name first leaves at most one timer pending, so only the latest modedump
			// is sent.
			StopCoroutine("OnButtonPressTimer");
			StartCoroutine("OnButtonPressTimer");
		}
	}

	void OnCardMenuButton_CardMix(EX2D_Button button){
		Debug.Log("|--OnCardMenuButton_CardMix--|");
		if(IsMixOpen () && !IsButtonPress)
		{
			if(EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus ()==20){
				EL_Singleton<CardTutorial>.GetInstance().setCardTutorialMode(2001);
			}
			IsButtonPress = true;
			EL_Singleton<CardManager>.GetInstance().MixBaseClear();
			EL_Singleton<CardManager>.GetInstance().MixSubClear();
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(null);
			modedump = 2;
			EL_Singleton<CardManager>.GetInstance().MenuAction();
			StopCoroutine("OnButtonPressTimer");
			StartCoroutine("OnButtonPressTimer");
		}
	}

	void OnCardMenuButton_CardEvol(EX2D_Button button){
		Debug.Log("|--OnCardMenuButton_CardEvol--|");
		if(IsEvolOpen () && !IsButtonPress)
		{
			IsButtonPress = true;
			EL_Singleton<CardManager>.GetInstance().EvolBaseClear();
			EL_Singleton<CardManager>.GetInstance().EvolSubClear();
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(null);
			modedump = 3;
			EL_Singleton<CardManager>.GetInstance().MenuAction();
			StopCoroutine("OnButtonPressTimer");
			StartCoroutine("OnButtonPressTimer");
		}
	}
	
	void OnCardMenuButton_CardSell(EX2D_Button button){
		Debug.Log("|--OnCardMenuButton_CardSell--|");
		if(IsSellOpen () && !IsButtonPress)
		{
			IsButtonPress = true;
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(null);
			modedump = 4;
			EL_Singleton<CardManager>.GetInstance().MenuAction();
			StopCoroutine("OnButtonPressTimer");
			StartCoroutine("OnButtonPressTimer");
		}
	}
	
	void OnCardMenuButton_PictBook(EX2D_Button button){
		if(IsPictBookOpen () && !IsButtonPress)
		{
			IsButtonPress = true;
			// The picture book opens directly through CardManager, with no fade and no timer.
			EL_Singleton<CardManager>.GetInstance().BootPictBook();
		}
	}

	void OnCardMenuButton_CardLimitUp(EX2D_Button button){
		Debug.Log("|--OnCardMenuButton_CardLimitUp--|");
		// Limit-up is available whenever selling is; the confirmation body is formatted with the
		// player's current crystal count, and the dialog's close result goes to
		// OnCardLimitUpDialogComplete.
		if(IsSellOpen () && !IsButtonPress)
		{
			IsButtonPress = true;
			// ダイアログを出す
			String title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			String body = String.Format(GameString.GetString("CARD_LIMIT_UP_DIALOG_BODY"),EL_Singleton<PlayersStatus>.GetInstance().Crystal);
			// The dialog prefab is instantiated first, and then the DialogManager singleton is
			// given the type, text, auto-destroy setting and close callback; the result and error
			// dialogs below follow the same order.
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, title, body);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnCardLimitUpDialogComplete);
		}
	}

	private bool IsCardLimitUpOK_CrystalCountCheck(){
		// クリスタル数チェック
		if(GetCrystalCount() >= 1) {
			//OK
			return true;
		}
		return false;
	}
	
	private bool IsCardLimitUpOK_CardCountCheck(){
		// カード拡張数チェック
		if(GetCardCountLimitter() - GetMaxCardCount() >= 3){
			return true;
		}
		return false;

	}

	private void onConfirmCompleteDelegate_CrystalYESNO(int result) {
		if(result==1){
			// Yes opens the shop: the container is parented under the GUI manager at z -450 and
			// ShopManager is initialised; either choice refreshes the counter and frees the
			// buttons.
			GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Shop/ShopContainer"));
			obj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
			obj.transform.localPosition = new Vector3(0, 0, -450);
			EL_Singleton<ShopManager>.GetInstance().Init(null);
			SetCardCount();
			IsButtonPress = false;
		}else{
			SetCardCount();
			IsButtonPress = false;
		}
	}

	private void onConfirmCompleteDelegate_OK(int result) {
		// OKアクション！
		SetCardCount();
		IsButtonPress = false;
	}

	/// <summary>
	/// Result 1 is the yes choice and sends the crystal request; any other result cancels and frees
	/// the buttons.
	/// </summary>
	private void OnCardLimitUpDialogComplete(int result){
		if(result == 1)
		{
			// リクエスト
			NetworkRequestManager.GetInstance().requestUsingCrystal(2,OnUsingCrystalComplete);
		}
		else
		{
			IsButtonPress = false;
		}
	}

	/// <summary>
	/// A result above 0 is success; -1 shows the crystal error as a yes/no dialog whose yes opens
	/// the shop; -2 shows the card-limit error; any other value logs the error and changes to the
	/// FATAL scene.
	/// </summary>
	private void OnUsingCrystalComplete(int result,UserStatusData userStatusData){

		// 成功
		if(result > 0){
			if(userStatusData != null){
				// ローカルのデータを更新する
				EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			}
			// 上限が上がりました。ダイアログを表示
			String title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			String body = GameString.GetString("CARD_LIMIT_UP_SUCCESS");
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, body);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			// The counter is refreshed right away and then again by onConfirmCompleteDelegate_OK
			// when this dialog closes.
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onConfirmCompleteDelegate_OK);

			// 表示

			SetCardCount();

		}else if(result == -1){
			// ショップへのリンク
			String title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			String body = GameString.GetString("CARD_LIMIT_UP_CRYSTAL_ERROR");
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, title, body);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onConfirmCompleteDelegate_CrystalYESNO);


		}else if(result == -2){
			// 上限突破エラー
			String title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			String body = GameString.GetString("CARD_LIMIT_UP_CARDLIMIT_ERROR");
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, body);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onConfirmCompleteDelegate_OK);
		}else{
			Debug.LogError("Fatal error:");
			IsButtonPress = false;
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
		}
	}

	private void SetCardCount()
	{
		EL_Singleton<CardManager>.GetInstance().setCardsLimit();
		// Shows owned over maximum, for example 52/50, and then starts or stops the over-limit
		// blink.
		exCardCountText.GetComponent<exSpriteFont>().text = GetNowCardCount().ToString() + "/" + GetMaxCardCount().ToString();
		exCardCountText.GetComponent<exSpriteFont>().Commit();
		SetAlphaAnimation ();
	}

	private void SetAlphaAnimation()
	{
		// Over the limit, iTween moves a value from 0.9 to 0 over 0.5 s and back again, calling
		// UpdateFontColor at each step; otherwise any tween running on this object is stopped and
		// the text is reset.
		if(IsCardLimitOver ())
		{
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from",0.9f,
				"to",0.0f,
				"time",0.5f,
				"onupdate","UpdateFontColor",
				"looptype",iTween.LoopType.pingPong));
		}
		else
		{
			iTween.Stop(this.gameObject);
			ResetFontColor(1.0f);
		}
	}

	private void UpdateFontColor(float param)
	{
		// Only green and blue follow the tween value, so a param of 0.9 gives a near-white (1,
		// 0.9, 0.9) and 0 gives pure red; the same colour is applied to the top and the bottom.
		exCardCountText.GetComponent<exSpriteFont>().topColor = new Color(1.0f,param,param,1.0f);
		exCardCountText.GetComponent<exSpriteFont>().botColor = new Color(1.0f,param,param,1.0f);
		exCardCountText.GetComponent<exSpriteFont>().Commit();
	}

	private void ResetFontColor(float param)
	{
		// Sets both gradient ends to opaque white.
		exCardCountText.GetComponent<exSpriteFont>().topColor = new Color(1.0f,1.0f,1.0f,1.0f);
		exCardCountText.GetComponent<exSpriteFont>().botColor = new Color(1.0f,1.0f,1.0f,1.0f);
		exCardCountText.GetComponent<exSpriteFont>().Commit();
	}
}
