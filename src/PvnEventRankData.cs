/*
 * Holds one row of a ranking-event leaderboard: position, user id and name, event id and points,
 * level, rank and rank name, and the leader card's image, attribute and rarity. json2Data
 * overwrites every field from the response. CompareTo orders rows by position, so List.Sort puts
 * position 1 first; for example, 3, 1, 2 becomes 1, 2, 3, and equal positions have no guaranteed
 * order. ToString builds a one-line dump for logging.
 */
using UnityEngine;
using System;

public class PvnEventRankData : AbstractData, IComparable<PvnEventRankData>
{
  /// <summary>
  /// These initializers matter only for instances never passed to json2Data, because json2Data
  /// assigns every field.
  /// </summary>
  public int rankOrder = 0;
  public int userId = 0;
  public string name = string.Empty;
  public int pvnEventId = 0;
  public int pvnEventPoint = 0;
  public int lv = 0;
  public int pvnRank = 0;
  public string pvnRankName = string.Empty;
  public string leaderCardImg = string.Empty;
  public int leaderCardAttr = 0;
  /// <summary>
  /// Rarity defaults to 1 rather than 0 until json2Data replaces it.
  /// </summary>
  public int leaderCardRarity = 1;
  
  public override void json2Data(JSONObject jsonObject)
  {
    rankOrder      = getJsonIntField(jsonObject, "rankOrder");
    userId         = getJsonIntField(jsonObject, "userId");
    name           = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "name"));
    pvnEventId     = getJsonIntField(jsonObject, "pvnEventId");
    pvnEventPoint  = getJsonIntField(jsonObject, "pvnEventPoint");
    lv             = getJsonIntField(jsonObject, "lv");
    pvnRank        = getJsonIntField(jsonObject, "pvnRank");
    pvnRankName    = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "pvnRankName"));
    leaderCardImg  = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "leaderCardImg"));
    leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr");
    leaderCardRarity = getJsonIntField(jsonObject, "leaderCardRarity");
  }
  

  /**
   *  mockAPIでレスポンスを判定するために使用する
   */
  public override bool validateData ()
  {
    // This always returns true, so no row is rejected by this check.
    return true;
  }
  
  //	taken from the object for which a comparison needs to be done
  public int CompareTo (PvnEventRankData other)
  {
    //  called first, when you do list.Sort();
    return this.rankOrder.CompareTo(other.rankOrder);
  }

  public override string ToString ()
  {
    // Builds a space-separated key:value string for Debug.Log output.
    string str = " rankOrder:" + rankOrder +
                 " userId:" + userId + 
                 " name:" + name + 
                 " pvnEventId:" +  pvnEventId +
                 " pvnEventPoint:" + pvnEventPoint +
                 " lv:" + lv +
                 " pvnRank:" + pvnRank +
                 " pvnRankName:" + pvnRankName +
                 " leaderCardImg:" + leaderCardImg + 
                 " leaderCardAttr" + leaderCardAttr;
    return str;
  }
}
