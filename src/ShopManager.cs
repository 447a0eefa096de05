/*
 * Runs an in-app purchase screen as a state machine whose state also gates every button, which
 * only MAIN enables. Init requests the item list; its response fills prices from a cached price
 * dictionary or a store lookup, downloads icons, then enters RESTORE to restore earlier purchases.
 * An item press enters PURCHASE and chains an age check, an optional parental password check, a
 * server purchase check and the store request. The store answers through BuyItemComplete, user
 * data is refreshed and the state returns to MAIN; Close enters EXIT, fires the close callback
 * once and destroys the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopManager : EL_Singleton<ShopManager>, IPurchase
{
	/// <summary>
	/// Only MAIN enables buttons; every other state leaves the whole screen disabled while work is
	/// pending.
	/// </summary>
	private enum STATE
	{
		INIT,					//初期化
		RESTORE,				//リストア実行中
		MAIN,					//基本状態
		PURCHASE,				//決済中
		EXIT                    //脱出
	};
	
	// UI
    [SerializeField]
    private EX2D_Button[] shopButtons;
    /// <summary>
    /// The four label arrays are indexed in parallel with purchaseItemList, so each must hold at
    /// least as many entries as the server returns items.
    /// </summary>
    [SerializeField]
    private SysFontText[] shopPriceLabels;
    [SerializeField]
    private SysFontText[] shopPriceShadowLabels;
    [SerializeField]
    private SysFontText[] shopItemNameLabels;
    [SerializeField]
    private SysFontText[] shopItemNameShadowLabels;

    [SerializeField]
    private List<string> purchaseItemProductIdList;
    /// <summary>
    /// Replaced by the server's list in responcePurchaseItemList; item button names map to indexes
    /// into it.
    /// </summary>
    [SerializeField]
    private List<PurchaseItemData> purchaseItemList;
    /// <summary>
    /// Per slot, a placeholder sprite that is hidden once the matching downloaded icon in the list
    /// below is shown.
    /// </summary>
    [SerializeField]
    private List<exSprite> purchaseItemIconList;
    [SerializeField]
    private List<GameObject> downloadedItemIconList;


    [SerializeField]
    private EX2D_Button m_ButtonClose;             // [Advanced] 閉じる

    [SerializeField]
    private EX2D_Button[] m_ButtonAgreement;          // [Advanced] 購入規約、特商法表記

	// 終了通知コールバック.
	public delegate void OnCloseCompleteDelegate();
	/// <summary>
	/// Set by Init and cleared after its single call in Close.
	/// </summary>
	private OnCloseCompleteDelegate	onCloseCompleteDelegate;

	private STATE m_State;													// [Advanced] 状態

    /// <summary>
    /// Product id of the item being bought, with the bundle identifier prefix removed; sent to the
    /// server check and to the store request.
    /// </summary>
    private string  m_PurchaseIdString = string.Empty;						// [Advanced] 購入ID

    private void SetPurchaseIdString( string in_str )
    {
        m_PurchaseIdString = in_str;
    }

    private string GetPurchaseIdString()
    {
        return m_PurchaseIdString;
    }

	/// <summary>
	/// 初期化（Singletonクラス用）
	/// インスタンス作成後、１回だけ呼ばれる
	/// </summary>
	protected override void Initialize(){ 
		// Entering INIT disables all buttons until the item list and prices arrive.
		ChangeState(STATE.INIT);
	}

    public void BuyItemComplete( string itemId )
    {
        // Only RESTORE and PURCHASE accept a result; a call arriving in INIT, MAIN or EXIT is
        // dropped.
        switch (m_State)
        {
            case STATE.RESTORE:             // リストア完了
                                            // ゲームストア内のアイテムを取得
                BuyItemComplete_Impl( itemId );
                break;

            case STATE.PURCHASE:			// 購入完了
                BuyItemComplete_Impl( itemId );
                break;

            default:
                break;
        }
    }

    public void ShowItemListComplete(Dictionary<string, string> priceDic)
    {
		// A null dictionary means no prices; an OK error dialog with code -99 closes the screen.
		if(priceDic == null) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, -99, delegate(int _result) { Close(); });
			return;
		}

        for (int i = 0; i < purchaseItemList.Count; ++i)
        {
            var data = purchaseItemList[i];
            // Every listed product id must be a key here, or the dictionary indexer throws.
            string price = priceDic[data.productId];
        
            shopPriceLabels[i].Text = price;
            shopPriceShadowLabels[i].Text = price;

            shopItemNameLabels[i].Text = data.name;
            shopItemNameShadowLabels[i].Text = data.name;
        }

        //  PlayerStatusにアプリ内課金価格情報を記録しておく（SANGOKU課金ページで必要）
        if( purchaseItemList.Count > 0 ) {
            // Cached so that a later opening whose products are all present can skip the store
            // lookup, as IsProductUpdate decides.
            EL_Singleton<PlayersStatus>.GetInstance().ProductPriceDic = priceDic;
        }
        
        EL_Singleton<FaderManager>.GetInstance().IsLoading = false;
        ChangeState(STATE.MAIN);
    }

    /// <summary>
    /// Entry point after creating the screen; the handle is kept until Close runs it.
    /// </summary>
    public void Init(OnCloseCompleteDelegate _handle = null)
    {
        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
        onCloseCompleteDelegate = _handle;

        clearPurchaseMessage();

        NetworkRequestManager.GetInstance().requestListPurchaseItem(responcePurchaseItemList);
    }

    /// <summary>
    /// Blanks every price and name label and hides the downloaded icons, so only freshly filled
    /// values show.
    /// </summary>
    public void clearPurchaseMessage()
    {
        foreach (var label in shopPriceLabels)
        {
            label.Text = string.Empty;
        }
        foreach (var shadowLabel in shopPriceShadowLabels)
        {
            shadowLabel.Text = string.Empty;
        }
        foreach (var label in shopItemNameLabels )
        {
            label.Text = string.Empty;
        }
        foreach (var shadowLabel in shopItemNameShadowLabels)
        {
            shadowLabel.Text = string.Empty;
        }
        foreach (var item in downloadedItemIconList)
        {
            item.gameObject.SetActive(false);
        }
    }

    public void responcePurchaseItemList(int result, List<PurchaseItemData> iPurchaseItemList)
    {
        // A null list is a request failure; in the yes/no dialog result 0 closes, any other result
        // repeats the same request with this method as callback.
        if( iPurchaseItemList == null ) {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result) { 
                if( _result == 0 ) {
                    Close(); 
                } else {
                    NetworkRequestManager.GetInstance().requestListPurchaseItem(responcePurchaseItemList);
                }
            });
            return;
        }

        // Stored before pricing so ShowItemListComplete, IsProductUpdate and item presses index
        // this list.
        purchaseItemList = iPurchaseItemList;

        List<string> iconImagePathList = new List<string>();
        int ctr = 0;
        string productIdList = string.Empty;
        foreach( var data in iPurchaseItemList ) {
            if( data.iconImg != null && data.iconImg != string.Empty ) {
                iconImagePathList.Add( data.iconImg );
            }
            // Ids are joined with a trailing comma: items a and b give "a,b,".
            productIdList += data.productId + ",";
            ctr++;
        }

        // 課金の値段表示はGooglePLAYから行う
        EL_Singleton<FaderManager>.GetInstance().IsLoading = true;
        // With every product already cached, ShowItemListComplete runs at once and reaches MAIN
        // before OnInitComplete switches to RESTORE.
        var priceDic = EL_Singleton<PlayersStatus>.GetInstance().ProductPriceDic;
        if( IsProductUpdate(priceDic) == true )
        {
            // Started by name so the joined id string is passed as the coroutine's single
            // argument.
            StartCoroutine( "ShowItemList_us", productIdList );
        }
        else
        {
            ShowItemListComplete( priceDic );
        }

        // Iconのダウンロード
        if( iconImagePathList.Count > 0 ) {
            // Only items with a non-empty icon path were requested, so the texture order follows
            // those items.
            NetworkRequestManager.GetInstance().requestImagesByPath(iconImagePathList.ToArray(), ReceivedPurchaseItemIconList);
        } else {
            OnInitComplete();
        }
    }

	/// <summary>
	/// Returns true, meaning prices must be fetched again, when there is no cache or any listed
	/// product is missing from it; extra cached keys are ignored. Example: cache {a, b} with list
	/// {a, c} returns true.
	/// </summary>
	private bool IsProductUpdate(Dictionary<string, string> priceDic)
	{
		if (priceDic == null)
			return true;

		for (int i = 0; i < purchaseItemList.Count; ++i)
		{
			var data = purchaseItemList[i];
			if (!priceDic.ContainsKey(data.productId))
				return true;
		}

		return false;
	}


    /// <summary>
    /// Issues the store price request and yields once; the coroutine itself returns no prices.
    /// </summary>
    private IEnumerator ShowItemList_us( string productIdList ) 
    {
        ItemShop.RequestItemList_us( productIdList );
        yield return 0;
    }

    public void ReceivedPurchaseItemIconList(int result, Texture2D[] textureArray)
	{
		// A result below 1 is a failure: an OK dialog then closes the screen.
		if( result < 1 ) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate(int _result) { 
                        Close(); 
			});
			return;
		}
		// Texture i fills slot i of both icon lists, which must be at least as long as the array;
		// slot i matches item i only when every earlier item had an icon path.
		for (int i = 0; i < textureArray.Length; ++i)
        {
            var texture = textureArray[i];
            // Apply(false) uploads the texture without regenerating mipmaps.
            texture.Apply(false);

            purchaseItemIconList[i].gameObject.SetActive(false);
            downloadedItemIconList[i].gameObject.SetActive(true);
            downloadedItemIconList[i].renderer.material.mainTexture = texture;
        }
        OnInitComplete();
    }

    private void OnInitComplete()
    {
        // RESTORE keeps the buttons disabled, and BuyItemComplete accepts results in this state,
        // so restore notifications go through BuyItemComplete_Impl.
        ChangeState(STATE.RESTORE);

        Native.RestorePurchasedItem(false);		// アイテムリストアを実行（イベント通知のみ）.
    }


    private void Start()
    {
        // Swipe input is disabled while the shop exists and re-enabled in OnDestroy.
        EX2D_SwipeController.SetEnable(false, gameObject);
    }
    private void OnDestroy()
    {
        EX2D_SwipeController.SetEnable(true, gameObject );
    }

    private void ShopStart()
    {
        // When the parent flag is set, a password window comes before the purchase check.
        if (EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus)
        {
            SetParentSafeDialog();
        }
        else
        {
            CheckPurchase();
        }
    }

    private void SetParentSafeDialog()
    {
        Object prefab = Resources.Load("Prefabs/Advanced/SafetyCheckWindow");
        GameObject obj = (GameObject)Instantiate(prefab);
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = new Vector3(0, 0, -100);
        obj.GetComponent<SafetyCheck>().Open(string.Empty, delegate(string _password)
        {
            Debug.Log("_password :" + (string.IsNullOrEmpty(_password) ? "(empty)" : "(entered)"));
            // Empty input counts as cancel and returns to MAIN; otherwise the server checks the
            // password.
            if (string.IsNullOrEmpty(_password))
            {
                OnPurchaseComplete();
            }
            else
            {
                NetworkRequestManager.GetInstance().requestCheckParentPassword(_password, SetParentPassword_CompleteDelegate);
            }
        });
    }

    private void SetParentPassword_CompleteDelegate(int status, UserStatusData userStatusData)
    {
        Debug.Log("status :" + status);
        // Status 1 passes the check and continues to the purchase check; -1 shows a notice and
        // ends the attempt; any other status shows a yes/no error where 0 ends and the other
        // answer reopens the password window.
        if (status == 1)
        {
            // パスワード再入力
            CheckPurchase();
        }
        else if (status == -1)
        {
            // 年齢確認
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("SAFETY_TITLE"), GameString.GetString("SAFETY_SHOP_BODY"));
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
            {
                OnPurchaseComplete();
            });
        }
        else
        {
			int dialogType = DialogManager.TYPE_YESNO;
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(dialogType, status, delegate(int _result) {
				if (_result == 0)
					OnPurchaseComplete();				// 失敗したら終了する
				else
					SetParentSafeDialog();
			});
        }
    }

    private void CheckPurchase()
    {
		NetworkRequestManager.GetInstance().requestCheckPurchase(GetPurchaseIdString(), ((EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_STOPPER() == 1) ? 1 : 0), 1, CheckPurchase_CompleteDelegate);
    }

    private void CheckPurchase_CompleteDelegate(int result, AgeLimitData ageLimitData)
    {
        Debug.Log("CheckPurchase_CompleteDelegate " + result);
        // A result below 1 is a failure; answer 0 ends the attempt and the other answer retries
        // the check.
        if (result < 1)
        {
			int dialogType = DialogManager.TYPE_YESNO;
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(dialogType, result, delegate(int _result) {
				if (_result == 0)
					OnPurchaseComplete();					// 失敗したら終了する
				else
					CheckPurchase();
			});
        }
        else
        {
            PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();

            Debug.Log("isAgeLimitOver : " + player.isAgeLimitOver);
            // With isAgeLimitOver 1 the remaining value is also checked; with 0 only canPurchase
            // decides.
            if (player.isAgeLimitOver == 1)
            {
                // A remaining value of -1 is accepted along with any non-negative value. Every
                // other negative value, or canPurchase false, shows the stopper dialog, which ends
                // the attempt as the age limit's dialog below does.
                if ((ageLimitData.canPurchase == true) && (ageLimitData.remaining >= 0 || ageLimitData.remaining == -1))
                {
                    ItemShop.requestPurchase(GetPurchaseIdString());
                }
                else
                {
                    // 年齢確認
                    Instantiate(Resources.Load("Prefabs/System/Dialog"));
                    EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("STOPPER_TITLE"), GameString.GetString("STOPPER_SHOP_BODY"));
                    EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                    EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int results)
                    {
                        OnPurchaseComplete();
                    });
                }
            }
            else if (player.isAgeLimitOver == 0)
            {
                // 残額が足りていれば購入処理へ移行
                if (ageLimitData.canPurchase == true)
                {
                    ItemShop.requestPurchase(GetPurchaseIdString());
                }
                else
                {
                    Instantiate(Resources.Load("Prefabs/System/Dialog"));
                    EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("AGELIMIT_SHOP_TITLE"), GameString.GetString("AGELIMIT_SHOP_BODY"));
                    EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                    EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int results)
                    {
                        OnPurchaseComplete();
                    });
                }
            }
        }
    }

	//---------------------------------------------------------------------------------
	// 購入完了
	private void BuyItemComplete_Impl( string itemId )
	{
        Debug.Log("ITEM PURCHASED: " + itemId ?? string.Empty);

		// A null or empty id is treated as a failed or cancelled purchase and goes straight back
		// to MAIN.
		bool isSuccess = !string.IsNullOrEmpty( itemId );
		if (isSuccess)
		{
            RefreshUserData();
		}
		else
		{
			OnPurchaseComplete();
		}
	}
    //---------------------------------------------------------------------------------
    // 課金完了
    private void RefreshUserData()
    {
        // A negative result repeats the refresh immediately with no limit; only a non-negative
        // result returns to MAIN.
        EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData((int result) =>
        {
            if (result < 0)
            {
                RefreshUserData();
            }
            else
            {
                OnPurchaseComplete();
            }
        });
    }

    private void OnPurchaseComplete()
	{
		ChangeState(STATE.MAIN);
	}


	//---------------------------------------------------------------------------------
	/// <summary>
	/// [Advanced] 「アイテム」ボタン押された時
	/// </summary>
	public void OnButtonPressed_Item( EX2D_Button button ) {

        // PURCHASE is set before the asynchronous age check so no button can be pressed while it
        // runs; a negative check result returns to MAIN.
        ChangeState(STATE.PURCHASE);

        Game.User.Info.CheckAge((int r0) =>
        {
            if (r0 < 0)
            {
                OnPurchaseComplete();
            }
            else
            {
                // Button names carry a 1-based number: "image_button3" gives 3 - 1 = 2. int.Parse
                // throws if the remainder is not a number.
                int index = int.Parse(button.name.Replace("image_button", string.Empty)) - 1;

                //	購入IDからバンドルIDの接頭辞を取り除く
                string productId = purchaseItemList[index].productId;
                // For a product id "<bundle>.x" this leaves "x", the form the server check and the
                // store request receive.
                productId = productId.Replace(Property.BundleIdentifier + ".", string.Empty);

                SetPurchaseIdString(productId);

                ShopStart();
            }
        }, true);
	}

	/// <summary>
	/// [Advanced] 「閉じる」ボタン押された時
	/// </summary>
	private void OnButtonPressed_Close( EX2D_Button button ) {
		Close();
	}

	/// <summary>
	/// [Advanced] 終了
	/// </summary>
	public void Close()
	{
        Debug.Log( "Close" );
        // Clears the loading indicator in case Close runs while prices are still pending.
        EL_Singleton<FaderManager>.GetInstance().IsLoading = false;

        ChangeState(STATE.EXIT);

		// The callback is cleared after its call so it fires at most once.
		if (onCloseCompleteDelegate != null)
		{
			onCloseCompleteDelegate();
			onCloseCompleteDelegate = null;
		}

		// Destroying the object also runs OnDestroy, which re-enables swipe input.
		Destroy( this.gameObject );
	}
		
	//---------------------------------------------------------------------------------
	/// <summary>
	/// [Advanced] ハウスコインの利用規約が押された時
	/// </summary>
	private void OnPressedTermCrystal() {
		// 通知を表示.
		Instantiate( Resources.Load("Prefabs/System/Notification") );
		// Each agreement handler instantiates the notification prefab first and then opens a help
		// page under AbstractNetworkAction.HOST with a localized title.
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/help/termscrystal", GameString.GetString("SYS_TERM_CRYSTAL"));
	}

	/// <summary>
	/// [Advanced] 特定商取引法が押された時
	/// </summary>
	private void OnPressedTermSpecifi() {
		// 通知を表示
		Instantiate( Resources.Load("Prefabs/System/Notification") );
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/help/commercialtransactions", GameString.GetString("SYS_TERM_SPECIFI"));
	}

	private void OnPressedTermSettlement() {
		// 通知を表示
        Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/help/paymenthelp/", GameString.GetString("SYS_TERM_SETTLEMENT"));		
	}

	//---------------------------------------------------------------------------------

	/// <summary>
	/// ボタン全部押せるか押せないか
	/// </summary>
	private void SetButtonEnable(bool isEnable)
	{
		// Item buttons, the close button and every agreement button share one enabled flag.
		foreach (var button in shopButtons)
			button.ButtonEnable = isEnable;

		m_ButtonClose.ButtonEnable = isEnable;

		foreach (var button in m_ButtonAgreement)
			button.ButtonEnable = isEnable;
	}

    /// <summary>
    /// ステータス変更
    /// </summary>
    private void ChangeState(STATE state)
    {
        m_State = state;
        // Every state change reapplies the button flag, so no code path needs to enable buttons
        // itself.
        SetButtonEnable(m_State == STATE.MAIN);
    }
    
    public bool isShopOpen()
    {
        // INIT counts as open too; only EXIT, set by Close, returns false.
        return (m_State != STATE.EXIT);
    }

}
