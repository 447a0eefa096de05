/// <summary>
/// Asks /register/checkregister whether this device has a registered user. Feature flags and
/// retry-gacha data from the reply go into static fields, which the static query methods read and
/// which all instances share. The result code, the new user id and any linked account data then go
/// to recieveCheckRegistered.
/// </summary>
public class CheckRegisterAction : AbstractNetworkAction
{
	public const string IOS_INVITE_FLAG = "iosInvite";
	public const string FB_INVITE_FLAG = "facebookInvite";
	public const string IOS_SERIAL_FLAG = "iosSerial";
	public const string GACHA_RETRY = "GachaRetry";
	public const string FAVORITE_INIT = "favInit";

	/// <summary>
	/// These statics keep the last value received until a later reply carries the same key. Only
	/// retryGachaData is cleared, through ResetRetryGacha_us.
	/// </summary>
	private static int iosInvite = 0;
	private static int fbInvite;
	private static int iosSerial;
	private static RetryGachaData retryGachaData;
	private static int favInit;

	// 連続ガチャチュートリアル用ステージID
	public int stageId;

	public CheckRegisterAction()
	{

	}

	/// <summary>
	/// Returns true whatever iosInvite holds.
	/// </summary>
	public static bool IsEnableInvite()
	{
		return true;
	}

	/// <summary>
	/// True for any non-zero facebookInvite value received.
	/// </summary>
	public static bool IsEnableFbInvite()
	{
		return (fbInvite != 0) ? true : false;
	}

	public static bool IsEnableSerialCode()
	{
		return true;
	}

	/// <summary>
	/// True only when retry data exists and its isRetry equals 1.
	/// </summary>
	public static bool IsGachaRetry_us()
	{
		if(retryGachaData != null && retryGachaData.isRetry == 1)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns 0 when no retry data has been received.
	/// </summary>
	public static int GetRetryGachaId_us()
	{
		int gachaId = 0;

		if(retryGachaData != null)
		{
			gachaId = retryGachaData.gachaId;
		}

		return gachaId;
	}

	public static void ResetRetryGacha_us()
	{
		retryGachaData = null;
	}

	public static bool IsFavoriteInit()
	{
		return (favInit != 0) ? true : false;
	}

	public	void	request2Server()
	{
		url = HOST+"/register/checkregister";
		openConnection();
	}
	
	protected override	void	doAction(string rawDecryptedData)
	{
		
		JSONObject obj = decrypt2JSON(rawDecryptedData);

		// Each flag is overwritten only when its key is in the reply. This happens before the
		// result code is checked, so a failed reply can still update them.
		if(obj != null && obj.HasField(IOS_INVITE_FLAG))
		{
			iosInvite = (int)obj.GetField(IOS_INVITE_FLAG).n;
		}

		if(obj != null && obj.HasField(FB_INVITE_FLAG))
		{
			fbInvite = (int)obj.GetField(FB_INVITE_FLAG).n;
		}

		if(obj != null && obj.HasField(IOS_SERIAL_FLAG))
		{
			iosSerial = (int)obj.GetField(IOS_SERIAL_FLAG).n;
		}

		if(obj != null && obj.HasField(GACHA_RETRY))
		{
			retryGachaData = new RetryGachaData();
			retryGachaData.json2Data(obj.GetField(GACHA_RETRY));
		}

		if(obj != null && obj.HasField(FAVORITE_INIT))
		{
			favInit = (int)obj.GetField(FAVORITE_INIT).n;
		}

		int resultCode = (int)obj.GetField(RESULTDATA).n;
		
		if(resultCode < 0){
			// On failure the secondary code is preferred, and the user id is reported as -1 with
			// no account data.
			if(obj.HasField(SECONDARY_RESULTDATA)){
				int secResultCode = (int)obj.GetField(SECONDARY_RESULTDATA).n;
				NetworkRequestManager.GetInstance().recieveCheckRegistered(secResultCode, -1, null);
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveCheckRegistered(resultCode, -1, null);
			}
			
			return;
		}

		int newUserID = (int)obj.GetField(USERID).n;
		// Also stores the id in the base class's userId.
		userId = newUserID;

		AdvancedUserData userData = null;
		// When both are present, QuizUser wins over GoogleUser. type is set to 3 or 4 before
		// parsing, and userData stays null when neither is present.
		if(obj.HasField("QuizUser"))
		{
			userData = new AdvancedUserData();
			userData.type = 3;
			userData.json2Data(obj.GetField("QuizUser"));
		}
		else if(obj.HasField("GoogleUser"))
		{
			userData = new AdvancedUserData();
			userData.type = 4;
			userData.json2Data(obj.GetField("GoogleUser"));
		}

		NetworkRequestManager.GetInstance().recieveCheckRegistered(resultCode, newUserID, userData);
	}
}
