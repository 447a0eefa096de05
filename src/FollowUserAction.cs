/*
 * Follows a user through /friend/setfollow. doAction first lets errorHandling catch known
 * secondary errors; these are reported once through addFollowUserErrorDelegate and set
 * requestAddFollowUserStatus to 2. Otherwise a negative primary result is reported with null data.
 * A success passes the first user status, the optional friend totals and the valid follow-status
 * entries to recieveFollowUser.
 */
using System.Collections;

public class FollowUserAction : AbstractNetworkAction
{
	/// <summary>
	/// These are secondary error codes. -2 has no case in errorHandling, so a reply carrying it
	/// goes on to the primary result check.
	/// </summary>
	public const int RESULT2_ERROR_SET_FOLLOW_FULL = -1;
	public const int RESULT2_ERROR_SET_FOLLOWER_FULL = -2;
	public const int RESULT2_ERROR_SET_ALREADY_FOLLOWING = -3;
	public const int RESULT2_ERROR_TRIED_TO_FOLLOW_SELF = -4;
	public const int RESULT2_ERROR_SET_WRONG_ID = -5;

	/// <summary>
	/// This is a one-shot callback: errorHandling nulls it after the first call, so it has to be
	/// assigned again before the action is reused.
	/// </summary>
	public NetworkRequestManager.AddFollowUserErrorDelegate addFollowUserErrorDelegate;

	public void request2Server()
	{
		this.url	= HOST + "/friend/setfollow";
		this.openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);
		
		bool isError = errorHandling(decryptedJsonObject);
		if(!isError)
		{
			int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;
			// This branch covers a failure without a recognised secondary code, so all three data
			// arguments are null.
			if(resultu < 0)
			{
				NetworkRequestManager.GetInstance().recieveFollowUser(resultu, null, null, null);
				return;
			}
			
			ArrayList userStatusList = JsonManager.parseJson("UserStatus", decryptedJsonObject);
			
			FriendTotalNumData friendTotalNumData = null;
			if (decryptedJsonObject.HasField("FriendTopData"))
			{
				friendTotalNumData = new FriendTotalNumData();
				friendTotalNumData.json2Data(decryptedJsonObject.GetField("FriendTopData"));
			}
			
			// The list starts empty, so the receiver gets a list even when FriendOptionData is
			// absent. Entries that fail validateData are dropped; for example, three entries with
			// one invalid yield two.
			ArrayList friendFollowStatusList = new ArrayList();
			if(decryptedJsonObject.HasField("FriendOptionData"))
			{
				ArrayList tempList = decryptedJsonObject.GetField("FriendOptionData").list;
				for(int i  = 0; i < tempList.Count; i++)
				{
					JSONObject tempJsonObject	=	(JSONObject)tempList[i];
					FriendFollowStatusData friendFollowStatusData =	new	FriendFollowStatusData();
					friendFollowStatusData.json2Data(tempJsonObject);
					friendFollowStatusData.printData();
					if(friendFollowStatusData.validateData())
					{
						friendFollowStatusList.Add(friendFollowStatusData);
					}
				}
			}
			
			NetworkRequestManager.GetInstance().recieveFollowUser(resultu, (UserStatusData)userStatusList[0], friendTotalNumData, friendFollowStatusList);
		}
		else
		{
			NetworkRequestManager.requestAddFollowUserStatus = 2;
		}
	}

	/// <summary>
	/// Returns true for secondary codes -1, -3, -4 and -5, invoking the delegate if it is set. Any
	/// other value, or a missing field, returns false.
	/// </summary>
	protected bool errorHandling(JSONObject jsonObject)
	{
		if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int	secondaryResultu = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			switch(secondaryResultu)
			{
			case RESULT2_ERROR_SET_FOLLOW_FULL:
				if(addFollowUserErrorDelegate != null)
				{
					addFollowUserErrorDelegate(RESULT2_ERROR_SET_FOLLOW_FULL);
					addFollowUserErrorDelegate = null;
				}
				return true;
			case RESULT2_ERROR_SET_ALREADY_FOLLOWING:
				if(addFollowUserErrorDelegate != null)
				{
					addFollowUserErrorDelegate(RESULT2_ERROR_SET_ALREADY_FOLLOWING);
					addFollowUserErrorDelegate = null;
				}
				return true;
			case RESULT2_ERROR_TRIED_TO_FOLLOW_SELF:
				if(addFollowUserErrorDelegate != null)
				{
					addFollowUserErrorDelegate(RESULT2_ERROR_TRIED_TO_FOLLOW_SELF);
					addFollowUserErrorDelegate = null;
				}
				return true;
			case RESULT2_ERROR_SET_WRONG_ID:
				if(addFollowUserErrorDelegate != null)
				{
					addFollowUserErrorDelegate(RESULT2_ERROR_SET_WRONG_ID);
					addFollowUserErrorDelegate = null;
				}
				return true;
			default:
				break;
			}
		}
		return false;
	}
}
