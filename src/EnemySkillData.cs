/*
 * Holds one enemy skill, which json2Skill reads and ToJson writes under the same literal keys; the
 * short-key mapping does not affect them. Kind, target and parameter type are kept as plain ints,
 * so comparing them with the enums below needs casts. name and description are converted on read.
 */
using UnityEngine;

public class EnemySkillData : AbstractData  {

    /// <summary>
    /// Implicit values run from 0 for Recover to 10 for Poison; Resurrection is fixed at 100,
    /// leaving a gap.
    /// </summary>
    public enum Type {
        Recover,
        MultipleAttack,
        HPRatioAttack,
        WeakenAttribute,
        StunPlayer,
        SkillStunPlayer,
        Guard,
        AttackCounter,
        SkillCounter,
        ChargeUp,
        Poison,
        Resurrection = 100,
    }
    
    /// <summary>
    /// Player is 0 and Enemy is 1, following declaration order.
    /// </summary>
    public enum Target {
        Player,
        Enemy
    }
    /// <summary>
    /// None is 0, Percent 1 and Value 2; paramType holds one of these as an int.
    /// </summary>
    public enum ParamType {
        None, Percent, Value
    }
    public int id;
    public string name;
    public int type;
    public int target;
    public int targetNum;
    /// <summary>
    /// Per-attribute values, read from attrFire, attrWater and attrThunder.
    /// </summary>
    public int fire;
    public int water;
    public int thunder;
    public int paramType;
    public int param1;
    public int param2;
    public int param3;
    public string description;

    public EnemySkillData() {
    }

	public void json2Skill(JSONObject jsonObject) {
		id = getJsonIntField(jsonObject, "id");
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		type = getJsonIntField(jsonObject, "type");
        target = getJsonIntField(jsonObject, "target");
        targetNum = getJsonIntField(jsonObject, "targetNum");
        fire = getJsonIntField(jsonObject, "attrFire");
        water = getJsonIntField(jsonObject, "attrWater");
        thunder = getJsonIntField(jsonObject, "attrThunder");
        paramType = getJsonIntField(jsonObject, "paramType");
        param1 = getJsonIntField(jsonObject, "param1");
        param2 = getJsonIntField(jsonObject, "param2");
        param3 = getJsonIntField(jsonObject, "param3");
        // The description is read from the "info" key, and ToJson writes it back under the same
        // key.
        description = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "info"));
	}

    public JSONObject ToJson() {
        JSONObject ret = new JSONObject(JSONObject.Type.OBJECT);
        ret.AddField("id", id);
        ret.AddField("name", name);
        ret.AddField("type", type);
        ret.AddField("target", target);
        ret.AddField("targetNum", targetNum);
        ret.AddField("attrFire", fire);
        ret.AddField("attrWater", water);
        ret.AddField("attrThunder", thunder);
        ret.AddField("paramType", paramType);
        ret.AddField("param1", param1);
        ret.AddField("param2", param2);
        ret.AddField("param3", param3);
        ret.AddField("info", description);
        return ret;
    }

	public void printSkillData() {
		Debug.Log("id: "+id+", SkillName: "+name);
	}
	
	/// <summary>
	/// Only a positive id counts as valid.
	/// </summary>
	public override bool validateData() {
		if(id > 0) {
			return true;
		} else {
			return false;
		}
	}
}
