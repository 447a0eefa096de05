/*
 * Reads a guild master's image name, display name and message from keys "g_img", "g_name" and
 * "g_msg". The name and the message pass through unicode conversion; the image name does not.
 * validateData accepts any values.
 */
using UnityEngine;
public class GuildMasterData : AbstractData
{
	public string guildMasterImg;

	public string guildMasterName;

	public string guildMasterMsg;

	public const string GUILDMASTERIMAGE_PATH = "guildmaster";

	public GuildMasterData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		guildMasterImg = getJsonStrField(jsonObject, "g_img");
		guildMasterName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "g_name"));
		guildMasterMsg = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "g_msg"));
	}

	public void printData()
	{
		UnityEngine.Debug.Log("guildMasterImg: " + guildMasterImg + ", guildMasterName: " + guildMasterName + ", guildMasterMsg: " + guildMasterMsg);
	}

	public override bool validateData()
	{
		return true;
	}
}
