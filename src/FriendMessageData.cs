/*
 * Parses one message entry into fields, converting the sender name and the message text from JSON
 * unicode escapes; validateData accepts every record.
 */
using UnityEngine;
public class FriendMessageData : AbstractData
{
	public int fromUserId;

	public string fromName;

	public int fromLevel;

	public string fromMessage;

	public System.DateTime fromTime;

	public string leaderCardImg;

	public int leaderCardAttr;

	public int leaderCardRarity;

	public FriendMessageData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		// fromUserId may be a JSON number or a string; any type other than NUMBER goes through
		// Convert.ToInt32 on its string value.
		if (jsonObject.GetField("fromUserId").type == JSONObject.Type.NUMBER)
		{
			fromUserId = getJsonIntField(jsonObject, "fromUserId");
		}
		else
		{
			fromUserId = System.Convert.ToInt32(getJsonStrField(jsonObject, "fromUserId"));
		}
		fromName = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "fromName"));
		fromLevel = getJsonIntField(jsonObject, "fromLevel");
		fromMessage = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "fromMessage"));
		// Without "fromTime" the field keeps its current value, DateTime.MinValue on a fresh
		// instance. DateTime.Parse uses the current culture and throws FormatException on text it
		// cannot read.
		if (jsonObject.HasField("fromTime"))
		{
			string s = getJsonStrField(jsonObject, "fromTime");
			fromTime = System.DateTime.Parse(s);
		}
		leaderCardImg = getJsonStrField(jsonObject, "leaderCardImg");
		leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr");
		leaderCardRarity = getJsonIntField(jsonObject, "leaderCardRarity");
	}

	public void printData()
	{
		UnityEngine.Debug.Log("fromUserId: " + fromUserId + ", fromName: " + fromName + ", fromLevel: " + fromLevel + ", fromMessage: " + fromMessage + ", fromTime: " + fromTime + ", leaderCardImg: " + leaderCardImg + ", leaderCardAttr:" + leaderCardAttr);
	}

	public override bool validateData()
	{
		return true;
	}
}
