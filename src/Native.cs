/*
 * Each call creates an AndroidJavaClass for the class named after the bundle identifier and calls
 * a static Java method by name; the typed form returns the Java result as the requested C# type.
 * Store calls are synchronous here: the string the Java method returns is handed straight to the
 * ItemShop singleton. BootBrowser, OpenURL and launchMyselfMarket skip Java and go through
 * Application.OpenURL.
 */
using UnityEngine;

/// <summary>
/// Bridge to the phone's native layer for the store, analytics, browser, market and OS calls.
/// The store's answers go to ItemShop as the native layer's messages do: the purchased item id
/// (none when the purchase did not finish) to buyItem, the price list to ItemListNotification.
/// </summary>
public static class Native
{
	/// <summary>
	/// The Java side must provide a class with this exact name: the bundle identifier followed by
	/// ".Native".
	/// </summary>
	private static readonly string CLASS_NAME = Property.BundleIdentifier + ".Native";

	//---------------------------------------------------------------------------------------------
	// ストア
	public static void RequestPurchase(string itemId, string productId, string url)
	{
		// Needs an awake ItemShop, because GetInstance() returns null when none has registered. If
		// it is missing, the purchase result has nowhere to go.
		EL_Singleton<ItemShop>.GetInstance().buyItem(Call<string>("requestPurchase", itemId, productId, url));
	}

	public static void RestorePurchasedItem(bool isEventOnly)
	{
		EL_Singleton<ItemShop>.GetInstance().buyItem(Call<string>("restorePurchasedItem", isEventOnly));
	}

	public static void CallItemList(string productIdList)
	{
		EL_Singleton<ItemShop>.GetInstance().ItemListNotification(Call<string>("callItemList", productIdList));
	}

	//---------------------------------------------------------------------------------------------
	// 解析・ブラウザ・マーケット
	public static void TrackPageView(string page)
	{
		Call("trackPageView", page);
	}

	public static void BootBrowser(string url)
	{
		Application.OpenURL(url);
	}

	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	public static void launchMyselfMarket()
	{
		Application.OpenURL("market://details?id=" + Property.BundleIdentifier);
	}

	public static void launchBrinonoHomeMarket()
	{
		Call("launchBrinonoHomeMarket");
	}

	public static void SendWhatsApp(string message)
	{
		Call("sendWhatsApp", message);
	}

	public static void ShowInvitationCodeView(string userId)
	{
		Call("showInvitationCodeView", userId);
	}

	//---------------------------------------------------------------------------------------------
	// 端末
	public static bool CheckReferrerSendToAppBrowser()
	{
		return Call<bool>("checkReferrerSendToAppBrowser");
	}

	// 流入元が無ければ null
	public static UserFromAttributeData GetInstallReferrer()
	{
		// Only the code decides whether there is a referrer: a null or empty code returns null
		// without fetching the parameter or the affiliate.
		string fromCode = Call<string>("getInstallReferrerCode");
		if (string.IsNullOrEmpty(fromCode))
		{
			return null;
		}
		UserFromAttributeData data = new UserFromAttributeData();
		data.fromCode = fromCode;
		data.fromParam = Call<string>("getInstallReferrerParam");
		data.fromAffiliate = Call<string>("getInstallReferrerAffiliate");
		return data;
	}

	public static bool checkInstallPackage(string packageName)
	{
		return Call<bool>("checkInstallPackage", packageName);
	}

	public static bool checkRootedDevice()
	{
		return Call<bool>("checkRootedDevice");
	}

	public static int getSoundResume()
	{
		return Call<int>("getSoundResume");
	}

	public static bool hasValneTixHome()
	{
		return Call<bool>("hasValneTixHome");
	}

	public static void ProcessKillCommit()
	{
		Call("processKillCommit");
	}

	public static void applicationQuit()
	{
		Call("applicationQuit");
	}

	//---------------------------------------------------------------------------------------------
	private static void Call(string method, params object[] args)
	{
		// The params array passes the arguments to Java in the given order; a call with no
		// arguments passes an empty array.
		new AndroidJavaClass(CLASS_NAME).CallStatic(method, args);
	}

	private static T Call<T>(string method, params object[] args)
	{
		// At the callers in this class, T is string, bool or int, and the Java result is converted
		// to it.
		return new AndroidJavaClass(CLASS_NAME).CallStatic<T>(method, args);
	}
}
