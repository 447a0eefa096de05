/*
 * Removes a followed user through /friend/deletefollow. doAction first runs errorHandling on the
 * reply. If a known secondary error is found, the error delegate is called and
 * requestDeleteFollowUserStatus is set to 2. Otherwise the first user status, the optional friend
 * totals and the result code go to recieveDeleteFollowUser.
 */
using System.Collections;

public class DeleteFollowUserAction : AbstractNetworkAction
{
	public const int RESULT2_ERROR_DELETE_SOMETING = -1;
	public const int RESULT2_ERROR_DELETE_SELF = -4;
	public const int RESULT2_ERROR_DELETE_WRONG_ID = -5;

	/// <summary>
	/// This callback fires at most once, because errorHandling clears it right after invoking it;
	/// it must be set again before the action is reused.
	/// </summary>
	public NetworkRequestManager.DeleteFollowUserErrorDelegate deleteFollowUserErrorDelegate;

	public void request2Server()
	{
		this.url	= HOST + "/friend/deletefollow";
		this.openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);
		bool isError = errorHandling(decryptedJsonObject);
		if (!isError)
		{
			int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;
			
			ArrayList userStatusList = JsonManager.parseJson("UserStatus", decryptedJsonObject);
	
			// The friend totals stay null when FriendTopData is absent.
			FriendTotalNumData friendTotalNumData = null;
			if (decryptedJsonObject.HasField("FriendTopData"))
			{
				friendTotalNumData = new FriendTotalNumData();
				friendTotalNumData.json2Data(decryptedJsonObject.GetField("FriendTopData"));
			}

			NetworkRequestManager.GetInstance().recieveDeleteFollowUser(resultu, (UserStatusData)userStatusList[0], friendTotalNumData);
		}
		else
		{
			NetworkRequestManager.requestDeleteFollowUserStatus = 2;
		}
	}

	/// <summary>
	/// Returns true only for secondary codes -1, -4 and -5, and reports each one through the
	/// delegate if one is set. Any other code, or no secondary field, returns false, and doAction
	/// then takes the normal path.
	/// </summary>
	protected bool errorHandling(JSONObject jsonObject)
	{
		if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int	secondaryResultu = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			switch(secondaryResultu)
			{
			case RESULT2_ERROR_DELETE_SOMETING:
				if(deleteFollowUserErrorDelegate != null)
				{
					deleteFollowUserErrorDelegate(RESULT2_ERROR_DELETE_SOMETING);
					deleteFollowUserErrorDelegate = null;
				}
				return true;
			case RESULT2_ERROR_DELETE_SELF:
				if(deleteFollowUserErrorDelegate != null)
				{
					deleteFollowUserErrorDelegate(RESULT2_ERROR_DELETE_SELF);
					deleteFollowUserErrorDelegate = null;
				}
				return true;
			case RESULT2_ERROR_DELETE_WRONG_ID:
				if(deleteFollowUserErrorDelegate != null)
				{
					deleteFollowUserErrorDelegate(RESULT2_ERROR_DELETE_WRONG_ID);
					deleteFollowUserErrorDelegate = null;
				}
				return true;
			default:
				break;
			}
		}
		return false;
	}
}
