using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Base of every request to the game server. The posted JSON is encrypted with SimpleHash under
/// the stored network hash and sent as form field "data" beside "t" (token) and "ver"; the reply
/// body is decrypted the same way by decrypt2JSON. The hosts, the server presets and the default
/// key and IV come from the setting Resources/Settings/Network.
/// </summary>
public abstract class AbstractNetworkAction
{
	// 結果コードのキー
	public const string RESULTDATA = "result";
	public const string SECONDARY_RESULTDATA = "result2";

	// レスポンス・プリファレンス共通のキー
	public const string USERID = "userId";
	public const string NETWORKHASH = "nHash";
	public const string GUESTUSERTOKEN = "token";

	public const string POSTDATA_RETRYID = "retryId";
	public const string POSTDATA_FBACCOUNTS = "facebookAccounts";
	public const string POSTDATA_FACEBOOKUSERID = "facebookAccount";

	public const int RESULT_SERVERERROR = (int)Game.Error.Code.RESULT_SERVERERROR;
	public const int RESULT_DATAERROR = (int)Game.Error.Code.RESULT_DATAERROR;

	// The server answers these result codes in place of any reply; they become the exceptions
	// that NetworkRequestManager.ExceptionHandler maps.
	private const int RESULT_MAINTENANCE = -999;
	private const int RESULT_VERSIONERROR = NetworkRequestManager.NETWORKREQUESTSTATUS_VERSIONERROR;

	private const float TIMEOUT_INTERVAL = 10f;

	/// <summary>
	/// Dialog type of a network error that offers a retry.
	/// </summary>
	public class RetCode
	{
		public const int ERR_SYSTEM = DialogManager.TYPE_YESNO;
	}

	// デバッグ用サーバー一覧
	public static string[] HostURL;
	public static string[] ImageHostURL;
	public static string[] RequestParamList;
	public static string[] ServerInfo;

	public static string HOST;
	public static string IMGHOST;

	public static readonly string DEFAULTNHASH;
	protected static readonly string sIV;
	public static string DefaultIV { get { return sIV; } }

	public static int userId;

	protected string url;
	protected string sKy;
	protected JSONObject postingJson;
	protected string encryptedPostData;
	protected WWW wwwData;

	private WWWForm m_wwwForm;

	/// <summary>
	/// The saved hosts win over the first preset, so a server chosen once stays chosen.
	/// </summary>
	static AbstractNetworkAction()
	{
		TextAsset setting = (TextAsset)Resources.Load("Settings/Network");
		JSONObject settingJson = new JSONObject(setting.text);

		ArrayList servers = settingJson.GetField("servers").list;
		HostURL = new string[servers.Count];
		ImageHostURL = new string[servers.Count];
		RequestParamList = new string[servers.Count];
		ServerInfo = new string[servers.Count];
		for (int i = 0; i < servers.Count; i++) {
			JSONObject server = (JSONObject)servers[i];
			HostURL[i] = server.GetString("host", string.Empty);
			ImageHostURL[i] = server.GetString("imageHost", string.Empty);
			RequestParamList[i] = server.GetString("param", string.Empty);
			ServerInfo[i] = server.GetString("name", string.Empty);
		}

		DEFAULTNHASH = settingJson.GetString("key", string.Empty);
		sIV = settingJson.GetString("iv", string.Empty);

		HOST = Game.SaveData.GetString(Game.SaveData.Key.HOST_URL, HostURL[0]);
		IMGHOST = Game.SaveData.GetString(Game.SaveData.Key.IMAGE_HOST_URL, ImageHostURL[0]);
	}

	public AbstractNetworkAction()
	{
		sKy = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
	}

	public static string urlEncode(string str)
	{
		if (str == null) {
			return str;
		}
		return Uri.EscapeDataString(str);
	}

	public static string urlDecode(string str)
	{
		if (str == null) {
			return str;
		}
		return Uri.UnescapeDataString(str.Replace("+", " "));
	}

	/// <summary>
	/// Builds the posted JSON from the PostData list (null posts only the agent) and encrypts it.
	/// </summary>
	public void preparePostData(ArrayList postDataList)
	{
		sKy = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
		postingJson = new JSONObject(JSONObject.Type.OBJECT);

		postingJson.AddField("agent", NetworkNative.getDefaultUserAgent());

		if (postDataList != null) {
			foreach (PostData postData in postDataList) {
				postingJson.AddField(postData.postKey, postData.postData);
			}
		}

		encryptedPostData = SimpleHash.EncryptRJ256(sKy, sIV, postingJson.print());
	}

	/// <summary>
	/// Starts the request: a POST of t, ver and, when prepared, data.
	/// </summary>
	protected virtual void openConnection()
	{
		m_wwwForm = new WWWForm();
		m_wwwForm.AddField("t", PlayerPrefs.GetString(GUESTUSERTOKEN, string.Empty));
		m_wwwForm.AddField("ver", NetworkNative.getNativeVersionName());
		if (!string.IsNullOrEmpty(encryptedPostData)) {
			m_wwwForm.AddField("data", encryptedPostData);
		}

		wwwData = new WWW(url, m_wwwForm);
	}

	/// <summary>
	/// The coroutine NetworkRequestManager runs: waits for the reply (at least one frame) and
	/// hands its body to doAction. Failures are thrown, so they reach the task's Error. The request
	/// is disposed afterwards, so a rerun of the coroutine (an image retry) sends it again.
	/// </summary>
	public IEnumerator WaitForNetworkConnection(Action<WWW> onResult)
	{
		if (wwwData == null) {
			openConnection();
		}

		float time = 0f;
		do {
			yield return null;
			time += Time.deltaTime;
			if (!wwwData.isDone && time >= TIMEOUT_INTERVAL) {
				disposeWWW();
				throw new TimeoutException("Network timeout. URL : " + url);
			}
		} while (!wwwData.isDone);

		if (onResult != null) {
			onResult(wwwData);
		}
		try {
			doAction(wwwData.text);
		} finally {
			disposeWWW();
		}
	}

	protected abstract void doAction(string rawDecryptedData);

	/// <summary>
	/// Decrypts the reply body and parses it. A failed request, a body that does not decrypt to a
	/// JSON object, and the maintenance and version codes throw.
	/// </summary>
	protected JSONObject decrypt2JSON(string rawDecryptedData)
	{
		if (wwwData != null && !string.IsNullOrEmpty(wwwData.error)) {
			throw new Exception("Network error. URL : " + url + " : " + wwwData.error);
		}

		string jsonText;
		try {
			jsonText = SimpleHash.DecryptRJ256(sKy, sIV, rawDecryptedData).TrimEnd('\0');
		} catch (Exception e) {
			throw new DecryptException(e.Message);
		}

		JSONObject jsonObject = new JSONObject(jsonText);
		if (jsonObject.type != JSONObject.Type.OBJECT) {
			throw new DecryptException("Reply is not JSON. URL : " + url);
		}

		int result = jsonObject.GetInt(RESULTDATA, 0);
		if (result == RESULT_MAINTENANCE) {
			throw new MaintenanceException(url);
		}
		if (result == RESULT_VERSIONERROR) {
			throw new VersionException(url);
		}
		return jsonObject;
	}

	protected void disposeWWW()
	{
		if (wwwData != null) {
			wwwData.Dispose();
			wwwData = null;
		}
	}
}
