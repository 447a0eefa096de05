/*
 * Parses one rank tier with its texts, battle-point thresholds, player cap and banner, plus an
 * optional QuestDataForPvn and a list of PvnRewardData. validateData accepts the tier only when
 * rank is positive. printData logs the tier, its quest and each reward between two marker lines.
 */
using UnityEngine;
using System.Collections;
public class PvnData : AbstractData
{
	public int rank;

	public string title;

	public string text;

	public string name;

	public int upBattlePoint;

	public int downBattlePoint;

	public int maxPlayerNum;

	public string bannerImg;

	/// <summary>
	/// Created once with the object. json2Data only appends to it, so a second call adds the
	/// rewards again.
	/// </summary>
	public ArrayList pvnRewardList = new ArrayList();

	public int nextBattlePoint;

	public QuestDataForPvn questDataForPvn;

	public PvnData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		rank = getJsonIntField(jsonObject, "rank");
		title = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"));
		text = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "text"));
		name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		upBattlePoint = getJsonIntField(jsonObject, "upBattlePoint");
		downBattlePoint = getJsonIntField(jsonObject, "downBattlePoint");
		maxPlayerNum = getJsonIntField(jsonObject, "maxPlayerNum");
		nextBattlePoint = getJsonIntField(jsonObject, "nextBattlePoint");
		bannerImg = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));
		// questDataForPvn stays null unless a "Quest" key is present; printData checks for that.
		if (jsonObject.HasField("Quest"))
		{
			questDataForPvn = new QuestDataForPvn();
			questDataForPvn.json2Data(jsonObject.GetField("Quest"));
		}
		if (jsonObject.HasField("PvnReward"))
		{
			ArrayList list = jsonObject.GetField("PvnReward").list;
			for (int i = 0; i < list.Count; i++)
			{
				PvnRewardData pvnRewardData = new PvnRewardData();
				// Each entry is cast to JSONObject and kept only if its validateData passes.
				pvnRewardData.jsonToReward((JSONObject)list[i]);
				if (pvnRewardData.validateData())
				{
					pvnRewardList.Add(pvnRewardData);
				}
			}
		}
	}

	public void printData()
	{
		UnityEngine.Debug.Log("**** PvnData ->");
		UnityEngine.Debug.Log("rank: " + rank + ", title: " + title + ", name: " + name + ", text: " + text + ", bannerImg: " + bannerImg + ",nextBattlePoint:" + nextBattlePoint);
		if (questDataForPvn != null)
		{
			questDataForPvn.printQuest();
		}
		for (int i = 0; i < pvnRewardList.Count; i++)
		{
			((PvnRewardData)pvnRewardList[i]).printReward();
		}
		UnityEngine.Debug.Log("**** PvnData <-");
	}

	public override bool validateData()
	{
		if (rank > 0)
		{
			return true;
		}
		return false;
	}
}
