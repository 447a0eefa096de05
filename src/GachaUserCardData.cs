/*
 * Wraps a UserCardData parsed from the same JSON object and adds a present flag taken from that
 * object.
 */
using UnityEngine;
public class GachaUserCardData : AbstractData
{
	public UserCardData cardData;

	public bool present;

	public GachaUserCardData()
	{
	}

	public void json2GachaUserCardData(JSONObject jsonObject)
	{
		cardData = new UserCardData();
		cardData.json2UserCard(jsonObject);
		// present is true only when the integer is exactly 1; for example, 0 or 2 both give false.
		int jsonIntField = getJsonIntField(jsonObject, "present");
		if (jsonIntField == 1)
		{
			present = true;
		}
		else
		{
			present = false;
		}
	}

	public void printCardData()
	{
		cardData.printCardData();
		UnityEngine.Debug.Log("present: " + present);
	}

	public override bool validateData()
	{
		return true;
	}
}
