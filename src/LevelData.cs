/*
 * Holds one level row: the level, its experience figure, and the bonuses to base action, deck cost
 * cap and follow cap. Each is read as an int from the key of the same name, and validateData
 * accepts any row.
 */
using UnityEngine;
public class LevelData : AbstractData
{
	public int lv;

	public int exp;

	public int addBaseAction;

	public int addDeckCostMax;

	public int addFollowMax;

	public LevelData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		lv = getJsonIntField(jsonObject, "lv");
		exp = getJsonIntField(jsonObject, "exp");
		addBaseAction = getJsonIntField(jsonObject, "addBaseAction");
		addDeckCostMax = getJsonIntField(jsonObject, "addDeckCostMax");
		addFollowMax = getJsonIntField(jsonObject, "addFollowMax");
	}

	public void printData()
	{
		UnityEngine.Debug.Log("lv: " + lv + ", exp: " + exp + ",addBaseAction:" + addBaseAction + ",addDeckCostMax:" + addDeckCostMax + ",addFollowMax:" + addFollowMax);
	}

	public override bool validateData()
	{
		return true;
	}
}
