/*
 * Reads the collected-card count from key "collectedCnt"; validateData accepts any value.
 */
using UnityEngine;
public class PictBookInfo : AbstractData
{
	public int collectCount;

	public bool collectStatus;

	public static string COLLECT_COUNT = "collectedCnt";

	public PictBookInfo()
	{
	}

	public void json2PictBookInfo(JSONObject jsonObject)
	{
		collectCount = getJsonIntField(jsonObject, COLLECT_COUNT);
	}

	public void printPictBookInfo()
	{
		UnityEngine.Debug.Log("collectCount: " + collectCount);
	}

	public override bool validateData()
	{
		return true;
	}
}
