/*
 * Holds a user who has exchanged messages: level, name, comment, leader card image and attribute,
 * and unread count. Name and comment pass through unicode conversion.
 */
using UnityEngine;
public class MessagedUserData : AbstractData
{
	public int userId;

	public int level;

	public string name;

	public string appealComment;

	public string leaderCardImg;

	public int leaderCardAttr;

	public int noReadNum;

	public MessagedUserData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		userId = getJsonIntField(jsonObject, "userId");
		level = getJsonIntField(jsonObject, "level");
		name = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "name"));
		appealComment = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "appealComment"));
		leaderCardImg = getJsonStrField(jsonObject, "leaderCardImg");
		leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr");
		// noReadNum is read only through the int getter, with no string case.
		noReadNum = getJsonIntField(jsonObject, "noReadNum");
	}

	/// <summary>
	/// Accepts the record only when userId is positive.
	/// </summary>
	public override bool validateData()
	{
		if (userId > 0)
		{
			return true;
		}
		return false;
	}

	public void printData()
	{
		UnityEngine.Debug.Log("userId: " + userId + ", level: " + level + ", name: " + name + ", appealComment: " + appealComment + ", noReadNum: " + noReadNum);
	}
}
