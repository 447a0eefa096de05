/*
 * Holds follow and follower counts with their caps, plus a messaging flag, each copied from the
 * JSON key of the same name; validateData accepts any result.
 */
using UnityEngine;
public class FriendTotalNumData : AbstractData
{
	public int followNum;

	public int followMaxNum;

	public int followerNum;

	public int followerMaxNum;

	public bool messagePossibility;

	public FriendTotalNumData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		// The counts are stored exactly as sent; nothing here compares followNum with followMaxNum
		// or followerNum with followerMaxNum.
		followNum = getJsonIntField(jsonObject, "followNum");
		followMaxNum = getJsonIntField(jsonObject, "followMaxNum");
		followerNum = getJsonIntField(jsonObject, "followerNum");
		followerMaxNum = getJsonIntField(jsonObject, "followerMaxNum");
		messagePossibility = getJsonBoolField(jsonObject, "messagePossibility");
	}

	public void printData()
	{
		UnityEngine.Debug.Log("followNum: " + followNum + ", followMaxNum: " + followMaxNum + ", followerNum: " + followerNum + ", followerMaxNum: " + followerMaxNum + ", messagePossibility: " + messagePossibility);
	}

	public override bool validateData()
	{
		return true;
	}
}
