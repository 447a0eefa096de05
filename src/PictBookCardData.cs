/*
 * Extends CardData with collection fields. json2PictBookCardData first runs the inherited
 * json2CardDataWithId, then reads max level, collection id and collection status.
 */
using UnityEngine;
public class PictBookCardData : CardData
{
	public int collectID;

	public bool collectStatus;

	public static string COLLECT_ID = "cardCollectionId";

	public static string COLLECT_STATUS = "collectStatus";

	public static string MAX_LEVEL = "maxLv";

	public int maxLevel;

	public PictBookCardData()
	{
	}

	public void json2PictBookCardData(JSONObject jsonObject)
	{
		// MAX_LEVEL is static, so switching it to "ar" changes the key for every instance from
		// then on, not only this one.
		if (isShortJsonVersion())
		{
			changeVariableNameForPictBookCard();
		}
		json2CardDataWithId(jsonObject);
		maxLevel = getJsonIntField(jsonObject, MAX_LEVEL);
		collectID = getJsonIntField(jsonObject, COLLECT_ID);
		// Any positive value counts as collected; 0 or a negative value gives false.
		collectStatus = (getJsonIntField(jsonObject, COLLECT_STATUS) > 0);
	}

	public void printPictBookCardData()
	{
		UnityEngine.Debug.Log("collectID: " + collectID + ", collectStatus: " + collectStatus);
	}

	private void changeVariableNameForPictBookCard()
	{
		MAX_LEVEL = "ar";
	}
}
