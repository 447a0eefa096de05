/*
 * Parses one present entry with its id, text, user id, type, type value and an optional card;
 * validateData needs a positive id.
 */
using UnityEngine;
public class PresentData : AbstractData
{
	public int id;

	public string text;

	public int userId;

	public int type;

	public string typeValue;

	public CardData card;

	public PresentData()
	{
	}

	public void json2Present(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id");
		text = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "text"));
		// The text is unicode-converted first and then URL-decoded, so escapes of both kinds are
		// resolved.
		text = AbstractNetworkAction.urlDecode(text);
		userId = getJsonIntField(jsonObject, "userId");
		type = getJsonIntField(jsonObject, "type");
		typeValue = getJsonStrField(jsonObject, "typeValue");
		// card stays null unless the "card" key exists; printPresent checks for that.
		if (jsonObject.HasField("card"))
		{
			card = new CardData();
			card.json2CardDataWithId(jsonObject.GetField("card"));
		}
	}

	public void printPresent()
	{
		UnityEngine.Debug.Log("id: " + id + ", userId: " + userId + ", type: " + type);
		if (card != null)
		{
			card.printCardData();
		}
	}

	public override bool validateData()
	{
		if (id > 0)
		{
			return true;
		}
		return false;
	}
}
