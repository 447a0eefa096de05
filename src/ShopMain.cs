/*
 * The shop screen. Init sets up the menus, the card count text and a card background. The buttons
 * open the purchase container or, after a yes/no dialog, send crystal requests to raise the card
 * limit or to recover. The completion callbacks turn the server result into a dialog, a status
 * update or a switch to the FATAL scene. Every button handler returns early while m_isBlock is
 * true.
 */
using UnityEngine;

/// <summary>
/// ショップ
/// </summary>
public class ShopMain : EL_Singleton<ShopMain>
{
	//UI
	
	[SerializeField]
	private GameObject m_rootObj;

    [SerializeField]
	exSpriteFont m_cardText;

	GameObject shopContainer = null;

	private bool m_isBlock = false;
	
	//初期化
	protected override void Initialize(){
	
	}
	
	public void Init(){
		m_isBlock = false;
		
		SetCardText();
		
		EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(false);
		EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.SHOP, false);
		
		// Parented under the shop, so it goes away when Close destroys this object.
		GameObject mObj = ((GameObject)(Instantiate(Resources.Load("Prefabs/Card/CardBack"))));
		mObj.transform.parent = gameObject.transform;
		mObj.transform.transform.localPosition = new Vector3(0.0f, 0.0f, 100);
		mObj.transform.transform.localScale = Vector3.one;
		
	}
	
	private void Close(){
		// Destroying this object also removes every child parented under it, such as the card
		// background and shop containers.
		Destroy(gameObject);
	}
	
	/// ----ボタンイベント----
	//戻る
	void OnClose(EX2D_Button btn)
	{
		if(m_isBlock) return;
			
		Close();
	}
	
	void OnBuy(EX2D_Button btn){
		if(m_isBlock) return;
			
		OpenShopDialog();
	}
	
	void OnCardUp(EX2D_Button btn)
	{
		if(m_isBlock) return;
			
		RequestCardUp();
	}
	
	void OnRecover(EX2D_Button btn)
	{
		if(m_isBlock) return;
			
		RequestRecover();
	}
	
	private void RequestCardUp()
	{
		//リクエスト内容の格納
		string title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");

		// The confirmation text is formatted with the player's current crystal count.
		string body = string.Format(GameString.GetString("CARD_LIMIT_UP_DIALOG_BODY"), EL_Singleton<PlayersStatus>.GetInstance().Crystal);

		//確認ダイアログの生成
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, title, body);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int ret){
			// Only answer 1 sends the request; any other answer ends the flow with no request.
			if(ret == 1 /*True*/){
				//リクエスト送信
				NetworkRequestManager.GetInstance().requestUsingCrystal(
					2,
					OnCardUpComplete
				);
			}
		});

	}
	
	private void RequestRecover(){
		//確認ダイアログの生成
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null,
											string.Format(GameString.GetString("SHOP_RECOVER_CHECK"),
											EL_Singleton<PlayersStatus>.GetInstance().Crystal));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int ret){
			// Only answer 1 sends request 3, handled by OnRecoverComplete.
			if(ret == 1 /*True*/){
				//リクエスト送信
				NetworkRequestManager.GetInstance().requestUsingCrystal(
					3,
					OnRecoverComplete
				);
			}
		});
	}

	private void OnRecoverComplete(int result, UserStatusData userStatusData)
	{
		// Here any non-negative result counts as success, while OnCardUpComplete needs a result
		// above zero.
		if(result >= 0){	//成功
			// The returned status data is stored before the message and recovery sound are played.
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);

			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("STAGE_HEAL_MP"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Recovery);
		}
		else if(result == -1){	//少なすぎ
			// For -1, answering yes on this dialog opens the shop container through
			// OpenShopDialog.
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("STAGE_NO_CRYSTAL"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int ret){
				if(ret == 1 /*True*/){
					OpenShopDialog();
				}
			});
		}
		else if(result == -3){	//もう満タンだよ！
			// For -3 only an OK message is shown.
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("SHOP_RECOVER_MAX_MP"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		}
		else{	//サーバーエラー
			// Every other negative result, -2 included, shows the network error dialog, then logs
			// and switches to the FATAL scene when it closes.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate(int ret)
			{
				Debug.LogError("Fatal error:");
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			});
		}
	}

	private void OnCardUpComplete(int result, UserStatusData userStatusData)
	{
		// A result of 0 is not success here. It falls through to the network error branch and the
		// FATAL scene.
		if(result > 0){	//成功
			//データの更新
			if(userStatusData != null){
				EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			}
			
			string dialogTitle = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			
			string dialogBody = GameString.GetString("CARD_LIMIT_UP_SUCCESS");
			
			//メッセージダイアログ表示
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, dialogTitle, dialogBody);
			// After this dialog the card count text is rebuilt from the status that may have just
			// been updated.
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);

			//そう数Textの更新
			SetCardText();
		}
		else if(result == -1){	//クリスタルが少ない
			// Same offer as in the recovery flow: answering yes opens the shop container.
			string dialogTitle = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			string dialogBody = GameString.GetString("CARD_LIMIT_UP_CRYSTAL_ERROR");
			
			//メッセージダイアログ表示
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, dialogTitle, dialogBody);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int ret){
				if(ret == 1 /*True*/){
					OpenShopDialog();
				}
			});
		}
		else if(result == -2){	//そうすう限度値が低い
			// For -2 only an OK message is shown, and no request follows.
			string dialogTitle = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			string dialogBody = GameString.GetString("CARD_LIMIT_UP_CARDLIMIT_ERROR");
			
			//メッセージダイアログ表示
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, dialogTitle, dialogBody);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		}
		else{				//通信エラー
			//エラー表示をする
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate(int ret)
			{
				// Any result other than a positive value, -1 or -2 ends here.
				Debug.LogError("Fatal error:");
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			});
		}
	}
	
	public void OpenShopDialog() {
        // Each call creates a new container under the shop at local z -450, then initialises
        // ShopManager.
        GameObject mObj = ((GameObject)(Instantiate(Resources.Load("Prefabs/Shop/ShopContainer"))));
        mObj.transform.parent = gameObject.transform;
        mObj.transform.localPosition = new Vector3(0.0f, 0.0f, -450.0f);
		
		EL_Singleton<ShopManager>.GetInstance().Init();
	}
	
	private void SetCardText()
	{
		// Shows the current and maximum card counts, for example "45/100".
		m_cardText.text  = EL_Singleton<PlayersStatus>.GetInstance().UserNowCard.ToString() + "/" + EL_Singleton<PlayersStatus>.GetInstance().UserMaxCard.ToString();
        m_cardText.Commit();
	}
}
