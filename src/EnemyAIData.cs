/*
 * Holds an enemy's action lists: the normal gambits and an optional angry set, together with the
 * rule for switching to it. json2EnemyAIData and ToJson use the same literal keys, so ToJson
 * output can be read back. The angry fields travel only together with AngryGambits. JsonToGambits
 * and GambitsToJson convert whole arrays in order, and GambitData handles each entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyAIData : AbstractData {

    /// <summary>
    /// ToAngryTypeによってToAngryValueの意味が変わる
    /// </summary>
    public enum ToAngryType {
        None = 0, LessHP = 1
    }
    public int id;
    public string comment = string.Empty;
    public int toAngryType;
    public int toAngryValue;
    /// <summary>
    /// Stays at -1 when no angry data was loaded, because json2EnemyAIData resets it in that case.
    /// </summary>
    public int angryAttr = -1;
    public GambitData[] gambits;
    public GambitData[] angryGambits;
    public bool isAngryMode; //怒り状態ならば。この処理は別クラスに移行した方が良い。せめてこの場ではなく、同フォルダにおいて敵キャラのonDeadとonDamageを監視しているクラスが担うべき

    public EnemyAIData() {
    }

    /// <summary>
    /// Valid only when at least one normal gambit exists; angry gambits do not count.
    /// </summary>
    public override bool validateData() {
        if (gambits != null && gambits.Length > 0) {
            return true;
        } else {
            return false;
        }
    }

    public void json2EnemyAIData(JSONObject json) {
        // Gambits is read unconditionally, while every angry field depends on AngryGambits being
        // present.
        JSONObject gambitsJson = json.GetField("Gambits");
        gambits = JsonToGambits(gambitsJson);

        if(json.HasField("AngryGambits")) {
            JSONObject angryGambitJson = json.GetField("AngryGambits");
            angryGambits = JsonToGambits(angryGambitJson);
            toAngryType = json.GetInt("ToAngryType", 0);
            toAngryValue = json.GetInt("ToAngryValue", 0);
            angryAttr = json.GetInt("AngryAttr", -1);
            isAngryMode = json.GetBool("IsAngryMode", false);
        } else {
            // Without AngryGambits the switch rule goes back to its defaults, while angryGambits
            // and isAngryMode keep what they held.
            toAngryType = 0;
            toAngryValue = 0;
            angryAttr = -1;
        }
        id = json.GetInt("ID", 0);
        comment = json.GetString("Comment", string.Empty);
    }


    /// <summary>
    /// gambits must be non-null here, since GambitsToJson iterates it directly. The angry block is
    /// written only when angryGambits is set.
    /// </summary>
    public JSONObject ToJson() {
        JSONObject ret = new JSONObject(JSONObject.Type.OBJECT);
        ret.AddField("Gambits", GambitsToJson(gambits));
        
        if(angryGambits != null) {
            ret.AddField("AngryGambits", GambitsToJson(angryGambits));
            ret.AddField("ToAngryType", toAngryType);
            ret.AddField("ToAngryValue", toAngryValue);
            ret.AddField("AngryAttr", angryAttr);
            ret.AddField("IsAngryMode", isAngryMode);
        }
        ret.AddField("ID", id);
        ret.AddField("Comment", comment);

        return ret;
    }



    /// <summary>
    /// Parses each element of arrayJson.list, in order, into a new GambitData.
    /// </summary>
    private GambitData[] JsonToGambits(JSONObject arrayJson) {
        
        List<GambitData> gambitList = new List<GambitData>();
        foreach (JSONObject gambitJson in arrayJson.list) {
            GambitData gambitData = new GambitData();
            gambitData.json2GambitData(gambitJson);
            gambitList.Add(gambitData);
        }
        return gambitList.ToArray();
    }

    private JSONObject GambitsToJson(GambitData[] gambits) {
        JSONObject arrayJson = new JSONObject(JSONObject.Type.ARRAY);
        foreach(GambitData gambit in gambits) {
            JSONObject gambitJson = gambit.ToJson();
            arrayJson.Add(gambitJson);
        }
        return arrayJson;
    }
}
