/*
 * Describes one battle rule as a target, a condition and an action, plus interval, count and value
 * numbers. json2GambitData and ToJson use the same keys and int encodings, so ToJson output can be
 * read back by json2GambitData.
 */
using System;
public class GambitData : AbstractData
{
	public enum Target
	{
		Mine,
		Other,
		Friend,
		FriendAndMe,
		Prev,
		Max
	}

	public enum Actions
	{
		NextAnd,
		NextOr,
		Attack,
		Skill_Target_Skill,
		Skill_Target_Skill_AI,
		SKill_Target_AI,
		AttackSingle,
		AttackAll,
		Max
	}

	public enum Conditions
	{
		AliveRandom,
		HP_Equal_100per,
		HP_Less_75per,
		HP_Less_50per,
		HP_Less_25per,
		HP_Max_Value,
		HP_Min_Value,
		Attr_Fire,
		Attr_Water,
		Attr_Thunder,
		Attr_Good,
		Attr_Bad,
		AliveAll,
		All,
		Max
	}

	public Target target;

	public Conditions condition;

	/// <summary>
	/// Starts as Attack, but json2GambitData overwrites it, and a missing "Action" key gives 0,
	/// which is NextAnd.
	/// </summary>
	public Actions action = Actions.Attack;

	public int actionInterval;

	public int actionCount;

	public int value;

	public GambitData()
	{
	}

	public override bool validateData()
	{
		return true;
	}

	public void json2GambitData(JSONObject json)
	{
		// The integers are cast straight to the enums with no range check. For example, Target 1
		// gives Other, while 9 becomes an unnamed Target value.
		target = (Target)json.GetInt("Target", 0);
		condition = (Conditions)json.GetInt("Condition", 0);
		action = (Actions)json.GetInt("Action", 0);
		actionInterval = json.GetInt("ActionInterval", 0);
		actionCount = json.GetInt("ActionCount", 0);
		value = json.GetInt("Value", 0);
	}

	public JSONObject ToJson()
	{
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		jSONObject.AddField("Target", (int)target);
		jSONObject.AddField("Condition", (int)condition);
		jSONObject.AddField("Action", (int)action);
		jSONObject.AddField("ActionInterval", actionInterval);
		jSONObject.AddField("ActionCount", actionCount);
		jSONObject.AddField("Value", value);
		return jSONObject;
	}
}
