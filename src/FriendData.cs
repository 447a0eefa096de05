/*
 * Copies one user's JSON record into public fields using the AbstractData getters. Name and
 * comment pass through convertJSONUnicode2UTF8, while the image name is stored as received.
 * validateData accepts the record only when userId is positive, and isBAN tests the status code.
 */
using UnityEngine;
public class FriendData : AbstractData
{
	public int userId;

	public int level;

	public string name;

	public string appealComment;

	public bool greetingFlag;

	public string leaderCardImg;

	public int leaderCardAttr;

	public int leaderCardRarity;

	public bool isFollowing;

	public bool isFollower;

	public int noReadNum;

	public int banStatus;

	public FriendData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		userId = getJsonIntField(jsonObject, "userId");
		level = getJsonIntField(jsonObject, "level");
		name = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "name"));
		appealComment = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "appealComment"));
		greetingFlag = getJsonBoolField(jsonObject, "greetingFlag");
		leaderCardImg = getJsonStrField(jsonObject, "leaderCardImg");
		leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr");
		leaderCardRarity = getJsonIntField(jsonObject, "leaderCardRarity");
		isFollowing = getJsonBoolField(jsonObject, "isFollowing");
		isFollower = getJsonBoolField(jsonObject, "isFollower");
		// noReadNum may arrive as a JSON string or a number. If the key is missing or has another
		// type, the field keeps its current value, which is 0 on a fresh instance. A non-numeric
		// string makes Convert.ToInt32 throw FormatException.
		if (jsonObject.HasField("noReadNum"))
		{
			if (jsonObject.GetField("noReadNum").type == JSONObject.Type.STRING)
			{
				noReadNum = System.Convert.ToInt32(getJsonStrField(jsonObject, "noReadNum"));
			}
			else if (jsonObject.GetField("noReadNum").type == JSONObject.Type.NUMBER)
			{
				noReadNum = getJsonIntField(jsonObject, "noReadNum");
			}
		}
		// The JSON key here is "status", not "banStatus".
		banStatus = getJsonIntField(jsonObject, "status");
	}

	public void printData()
	{
		UnityEngine.Debug.Log("userId: " + userId + ", level: " + level + ", name: " + name + ", appealComment: " + appealComment + ", leaderCardImg: " + leaderCardImg + ", greetingFlag: " + greetingFlag + ", leaderCardAttr: " + leaderCardAttr + ", isFollowing: " + isFollowing + ", isFollower: " + isFollower + ", noReadNum: " + noReadNum + ", banStatus: " + banStatus);
	}

	public override bool validateData()
	{
		if (userId > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only when banStatus equals 3; every other code counts as not banned.
	/// </summary>
	public bool isBAN()
	{
		return banStatus == 3;
	}
}
