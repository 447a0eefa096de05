using UnityEngine;

/// <summary>
/// Bridge to the phone's native layer for what the network code needs: the app's version name,
/// the user agent, the device id, the Google accounts, push messages and the purchase session.
/// </summary>
public static class NetworkNative
{
	private static readonly string CLASS_NAME = Property.BundleIdentifier + ".NetworkNative";

	// Android版のバージョン名 (BuildVersion.ANDROID_TAG)
	private const string VERSION_NAME = "1.5.5";

	public class GoogleAccount
	{
		public string name;
		public string key;
	}

	public static string getNativeVersionName()
	{
		return VERSION_NAME;
	}

	public static string getDefaultUserAgent()
	{
		return Call<string>("getDefaultUserAgent") ?? string.Empty;
	}

	public static string getUniqueDeviceId()
	{
		return Call<string>("getUniqueDeviceId") ?? string.Empty;
	}

	// 端末のGoogleアカウント一覧 (JSON配列 [{"name":..,"key":..}])、無ければ空
	public static GoogleAccount[] getGoogleAccounts()
	{
		string accounts = Call<string>("getGoogleAccounts");
		if (string.IsNullOrEmpty(accounts))
		{
			return new GoogleAccount[0];
		}
		JSONObject list = new JSONObject(accounts);
		GoogleAccount[] result = new GoogleAccount[list.list.Count];
		for (int i = 0; i < result.Length; i++)
		{
			JSONObject account = (JSONObject)list.list[i];
			result[i] = new GoogleAccount();
			result[i].name = account.GetString("name", string.Empty);
			result[i].key = account.GetString("key", string.Empty);
		}
		return result;
	}

	public static bool IsNewVersionAppExists()
	{
		return Call<bool>("isNewVersionAppExists");
	}

	// 通知から起動した場合の通知種別 ("Gacha", "Friend" …)、無ければ空
	public static string GetMessageFromGCM()
	{
		return Call<string>("getMessageFromGCM") ?? string.Empty;
	}

	public static void createRegistrationId()
	{
		Call("createRegistrationId");
	}

	// 課金のレシート検証に使う接続先
	public static void setHost()
	{
		Call("setHost", AbstractNetworkAction.HOST);
	}

	public static void setSidToken(string token)
	{
		Call("setSidToken", token);
	}

	private static void Call(string method, params object[] args)
	{
		new AndroidJavaClass(CLASS_NAME).CallStatic(method, args);
	}

	private static T Call<T>(string method, params object[] args)
	{
		return new AndroidJavaClass(CLASS_NAME).CallStatic<T>(method, args);
	}
}
