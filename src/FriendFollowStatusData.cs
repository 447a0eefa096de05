/*
 * Fills a follow-relationship record from JSON. friendId is sent as a string and converted, and
 * validateData accepts the record only when that id is positive.
 */
using UnityEngine;
public class FriendFollowStatusData : AbstractData
{
	public int friendId;

	public bool isFollowing;

	public bool isFollower;

	public bool isGreeting;

	public FriendFollowStatusData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		// Convert.ToInt32 throws FormatException on non-numeric text, so a malformed friendId
		// stops parsing here, before any flag is read.
		friendId = System.Convert.ToInt32(getJsonStrField(jsonObject, "friendId"));
		isFollowing = getJsonBoolField(jsonObject, "isFollowing");
		isFollower = getJsonBoolField(jsonObject, "isFollower");
		isGreeting = getJsonBoolField(jsonObject, "isGreeting");
	}

	public void printData()
	{
		UnityEngine.Debug.Log("friendId: " + friendId + ", isFollowing: " + isFollowing + ", isFollower: " + isFollower + ", isGreeting: " + isGreeting);
	}

	public override bool validateData()
	{
		if (friendId > 0)
		{
			return true;
		}
		return false;
	}
}
