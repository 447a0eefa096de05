/*
 * Stores level, experience, hp and attack as ints read from the JSON keys of the same names;
 * validateData accepts any values.
 */
using UnityEngine;
public class LevelUpInfoData : AbstractData
{
	public int lv;

	public int exp;

	public int hp;

	public int attack;

	public LevelUpInfoData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		lv = getJsonIntField(jsonObject, "lv");
		exp = getJsonIntField(jsonObject, "exp");
		hp = getJsonIntField(jsonObject, "hp");
		attack = getJsonIntField(jsonObject, "attack");
	}

	public override bool validateData()
	{
		return true;
	}

	public void printData()
	{
		UnityEngine.Debug.Log("lv: " + lv + ", exp: " + exp + ", hp: " + hp + ", attack: " + attack);
	}
}
