/*
 * Parses an event gacha: a list of featured cards, plus ribbon image, start date text, end date
 * text and description. json2Gacha rebuilds cardList on each call, so cards from an earlier call
 * are dropped.
 */
using UnityEngine;
using System.Collections;
public class GachaEventData : AbstractData
{
	public ArrayList cardList;

	public string fromDate = string.Empty;

	public string toDate = string.Empty;

	public string imageName = string.Empty;

	public string description = string.Empty;

	public GachaEventData()
	{
	}

	public void json2Gacha(JSONObject jsonObject)
	{
		cardList = new ArrayList();
		if (jsonObject.HasField("AdsEventCard"))
		{
			ArrayList list = jsonObject.GetField("AdsEventCard").list;
			for (int i = 0; i < list.Count; i++)
			{
				CardData cardData = new CardData();
				// Each element is cast to JSONObject and kept only if CardData.validateData
				// accepts it; rejected entries are skipped without notice.
				cardData.json2CardDataWithId((JSONObject)list[i]);
				if (cardData.validateData())
				{
					cardList.Add(cardData);
				}
			}
		}
		imageName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "ribbonImg"));
		fromDate = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "stDtFmt"));
		toDate = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "enDtFmt"));
		// "@@" in the description becomes a line break, so "A@@B" shows as two lines.
		description = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "description")).Replace("@@", "\n");
	}

	public void printGachaEventData()
	{
		UnityEngine.Debug.Log("fromDate: " + fromDate + ", toDate: " + toDate + ", description: " + description);
	}

	public override bool validateData()
	{
		return true;
	}
}
