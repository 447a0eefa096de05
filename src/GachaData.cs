/*
 * Fills one gacha entry from JSON through json2Gacha, not through a json2Data override. Every text
 * field passes through convertJSONUnicode2UTF8WithoutEncoding, and validateData accepts the entry
 * only when id is positive.
 */
using UnityEngine;
public class GachaData : AbstractData
{
	public int id;

	public string name;

	public string description;

	public int costFriendPoint;

	public int costCrystal;

	public int costMoney;

	public int refGachaId;

	public int num;

	public bool isDiscount;

	public string imageName;

	public string discountImageName;

	public string token = string.Empty;

	public GachaData()
	{
	}

	public void json2Gacha(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id");
		name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		description = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "description"));
		costFriendPoint = getJsonIntField(jsonObject, "costFriendPoint");
		costCrystal = getJsonIntField(jsonObject, "costCrystal");
		costMoney = getJsonIntField(jsonObject, "costMoney");
		refGachaId = getJsonIntField(jsonObject, "refGachaId");
		num = getJsonIntField(jsonObject, "num");
		isDiscount = getJsonBoolField(jsonObject, "isDiscount");
		// The two image names come from keys "buttonImg" and "discountImg", not from keys that
		// match the field names.
		imageName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "buttonImg"));
		discountImageName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "discountImg"));
		// token is optional. Without "evTok" it keeps its current value, string.Empty on a fresh
		// instance.
		if (jsonObject.HasField("evTok"))
		{
			token = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "evTok"));
		}
	}

	public void printGachaData()
	{
		UnityEngine.Debug.Log("id: " + id + ", name: " + name + ", description: " + description);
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
