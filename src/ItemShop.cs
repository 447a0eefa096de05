/*
 * Routes item purchases and price-list replies between the game and the native store layer.
 * requestPurchase maps a short item id to a native purchase call, or grants the item at once when
 * Property.release is false. buyItem takes a full store id, strips the bundle prefix and passes
 * the short id to addItem. addItem and ItemListNotification each search the scene and send their
 * result to every MonoBehaviour implementing IPurchase. No state is kept between calls.
 */
using UnityEngine;
using System.Collections.Generic;
// ItemShop はGameScene以外にも所属してるのでKS_Singleton継承はNG

public class ItemShop : EL_Singleton<ItemShop>
{
	//---------------------------------------------------------------------------------------------
	// Constant variables
	public const string			PRODUCTNAME_CRYSTAL1      = "Crystal 1";
	public const string			PRODUCTNAME_CRYSTAL6      = "Crystal 6";
	public const string			PRODUCTNAME_CRYSTAL12     = "Crystal 12";
	public const string			PRODUCTNAME_CRYSTAL30     = "Crystal 30";
	public const string			PRODUCTNAME_CRYSTAL60     = "Crystal 60";
	public const string			PRODUCTNAME_CRYSTAL85     = "Crystal 85";
	public const string			PRODUCTNAME_CRYSTAL260    = "Crystal 260";
	/// <summary>
	/// Short item ids: requestPurchase switches on them, and addItem passes them unchanged to every
	/// IPurchase listener.
	/// </summary>
	public const string			ITEM_ID_ADSREMOVER		= "adsremover";
	public const string			ITEM_ID_CRYSTAL1		= "crystal1";
	public const string			ITEM_ID_CRYSTAL6		= "crystal6";
	public const string			ITEM_ID_CRYSTAL12		= "crystal12";
	public const string			ITEM_ID_CRYSTAL30		= "crystal30";
	public const string			ITEM_ID_CRYSTAL60		= "crystal60";
	public const string			ITEM_ID_CRYSTAL85		= "crystal85";
	public const string			ITEM_ID_CRYSTAL260		= "crystal260";
	/// <summary>
	/// Ids with the d_ prefix have their own switch cases and store-id suffixes but share the plain
	/// product names.
	/// </summary>
	public const string			ITEM_ID_D_CRYSTAL6		= "d_crystal6";		// ID変えました
	public const string			ITEM_ID_D_CRYSTAL12		= "d_crystal12";	// ID変えました
	public const string			ITEM_ID_D_CRYSTAL30		= "d_crystal30";	// ID変えました
	public const string			ITEM_ID_D_CRYSTAL60		= "d_crystal60";	// ID変えました
	public const string			ITEM_ID_D_CRYSTAL85		= "d_crystal85";	// ID変えました
	public const string			ITEM_ID_D_CRYSTAL260	= "d_crystal260";	// ID変えました
	
	public const string			PRODUCTNAME_D_CRYSTAL1    = "Crystal 1";
	public const string			PRODUCTNAME_D_CRYSTAL6    = "Crystal 6";
	public const string			PRODUCTNAME_D_CRYSTAL12   = "Crystal 12";
	public const string			PRODUCTNAME_D_CRYSTAL30   = "Crystal 30";
	public const string			PRODUCTNAME_D_CRYSTAL60   = "Crystal 60";
	public const string			PRODUCTNAME_D_CRYSTAL85   = "Crystal 85";
	public const string			PRODUCTNAME_D_CRYSTAL260  = "Crystal 260";
	
	//---------------------------------------------------------------------------------------------
	public const string currentUrl = "jp.brarovik.quizwiz/purchase";

	
	//---------------------------------------------------------------------------------------------
	// Prices表変数
	private static Dictionary<string, int> _itemPrices;

	
	protected override void Initialize()
	{
	}

	//---------------------------------------------------------------------------------------------
	// 購入リクエスト
	public static void requestPurchase(string productId)
	{
        // Runs for every id, including unknown ones and the non-release path; a missing token key
        // yields null rather than an empty string.
        NetworkNative.setSidToken(PlayerPrefs.GetString("token", null));
        NetworkNative.setHost();
		// An id that matches no case does nothing further, and no error is reported.
		switch( productId )
		{
		case ITEM_ID_ADSREMOVER:
			// With release false the store is skipped and the item is granted at once through
			// addItem, the same path buyItem uses.
			if( Property.release )
			{
				// Unlike the crystal cases, the item id itself is passed as the product name.
				Native.RequestPurchase( ITEM_ID_ADSREMOVER, Property.BundleIdentifier + ".adsremover", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_ADSREMOVER );
			}
			break;
		case ITEM_ID_CRYSTAL1:
			if( Property.release )
			{
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL1, Property.BundleIdentifier + ".crystal1", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_CRYSTAL1 );
			}
			break;
		case ITEM_ID_CRYSTAL6:
			if( Property.release )
			{
				// For crystal6 this sends the name "Crystal 6" and a store id made of the bundle
				// identifier followed by ".crystal6".
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL6, Property.BundleIdentifier + ".crystal6", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_CRYSTAL6 );			
			}
			break;							
		case ITEM_ID_CRYSTAL12:
			if( Property.release )
			{
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL12, Property.BundleIdentifier + ".crystal12", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_CRYSTAL12 );			
			}
			break;
		case ITEM_ID_CRYSTAL30:
			if( Property.release )
			{
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL30, Property.BundleIdentifier + ".crystal30", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_CRYSTAL30 );			
			}
			break;
		case ITEM_ID_CRYSTAL60:
			if( Property.release )
			{
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL60, Property.BundleIdentifier + ".crystal60", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_CRYSTAL60 );			
			}
			break;
		case ITEM_ID_CRYSTAL85:
			if( Property.release )
			{
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL85, Property.BundleIdentifier + ".crystal85", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_CRYSTAL85 );			
			}
			break;
		case ITEM_ID_CRYSTAL260:
            Debug.LogError("ITEM_ID_CRYSTAL260");
			if( Property.release )
			{
                Debug.LogError("RequestPurchase");
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL260, Property.BundleIdentifier + ".crystal260", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_CRYSTAL260 );			
			}
			break;
		
		// From here on store ids carry the d_ suffix while product names stay plain, so a
		// d_crystal6 request shows the same name as crystal6.
		case ITEM_ID_D_CRYSTAL6:
			if( Property.release )
			{
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL6, Property.BundleIdentifier + ".d_crystal6", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_D_CRYSTAL6 );			
			}
			break;							
		case ITEM_ID_D_CRYSTAL12:
			if( Property.release )
			{
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL12, Property.BundleIdentifier + ".d_crystal12", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_D_CRYSTAL12 );			
			}
			break;
		case ITEM_ID_D_CRYSTAL30:
			if( Property.release )
			{
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL30, Property.BundleIdentifier + ".d_crystal30", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_D_CRYSTAL30 );			
			}
			break;
		case ITEM_ID_D_CRYSTAL60:
			if( Property.release )
			{
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL60, Property.BundleIdentifier + ".d_crystal60", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_D_CRYSTAL60 );			
			}
			break;
		case ITEM_ID_D_CRYSTAL85:
			if( Property.release )
			{
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL85, Property.BundleIdentifier + ".d_crystal85", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_D_CRYSTAL85 );			
			}
			break;
		case ITEM_ID_D_CRYSTAL260:
			if( Property.release )
			{
				Native.RequestPurchase( PRODUCTNAME_CRYSTAL260, Property.BundleIdentifier + ".d_crystal260", currentUrl );
			}
			else
			{
				addItem( ITEM_ID_D_CRYSTAL260 );			
			}
			break;

		}
	}
	
	// 購入成功通知
	public void buyItem( string productId ) {
		// Removes every occurrence of the bundle identifier plus a dot, so that identifier
		// followed by ".crystal30" becomes "crystal30". A null id becomes an empty string and is
		// still broadcast.
		string shortId = productId != null ? productId.Replace( Property.BundleIdentifier + ".", string.Empty ) : string.Empty;
		addItem( shortId );
	}
	
	// アイテム追加
	// 意図的にpublic staticにしてます
	public static void addItem( string shortId )
	{
		// The scene is searched on every call. The as cast gives null if the result is not a
		// MonoBehaviour array, and then no listener is notified.
		MonoBehaviour[] monoObjects = FindSceneObjectsOfType( typeof(MonoBehaviour) ) as MonoBehaviour[];
		if( monoObjects == null ) return;
		
		foreach( MonoBehaviour mono in monoObjects )
		{
			var iPurchase = mono as IPurchase;
			if( iPurchase == null ) continue;
			
			// Every listener receives every id, so each implementer must ignore ids it does not
			// handle.
			iPurchase.BuyItemComplete(shortId);
		}
	}
	
	
	//---------------------------------------------------------------------------------------------
	// アイテムリスト取得リクエスト
	public static void RequestItemList_us( string productIdList )
	{
		// Forwards the id list unchanged to the native layer; nothing is returned here.
		Native.CallItemList( productIdList );
	}
	
	// アイテムリスト通知
	public void ItemListNotification( string priceList )
	{
		Dictionary<string, string> itemList = null;
		if( !string.IsNullOrEmpty( priceList ) )
		{
			// All spaces are removed before parsing, including any inside keys or values, so
			// "Crystal 6" would become "Crystal6".
			string stripped = priceList.Replace( " ", string.Empty );
			JSONObject item = new JSONObject( stripped );
			// Null or empty input leaves itemList null, and listeners still receive that null.
			itemList = item.ToDictionary();
		}
		
		MonoBehaviour[] monoObjects = FindSceneObjectsOfType( typeof(MonoBehaviour) ) as MonoBehaviour[];
		if( monoObjects == null )
		{
			// The loading flag is turned off here only when no object array is obtained.
			FaderManager.GetInstance().IsLoading = false;
			return;
		}
		foreach( MonoBehaviour mono in monoObjects )
		{
			var iPurchase = mono as IPurchase;
			if( iPurchase == null )	continue;
			
			iPurchase.ShowItemListComplete( itemList );
		}
	}
}
