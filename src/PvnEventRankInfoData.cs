/*
 * Parses the header of a ranking event: its id, title, two banner names, the rule page link, how
 * totals are counted and how many users entered. validateData accepts any parsed content, and
 * ToString gives a one-line dump for logs.
 */
using UnityEngine;

public class PvnEventRankInfoData :AbstractData
{
  public int id;
  public string title = string.Empty;
  public string bannerImg = string.Empty;
  public string rankbannerImg = string.Empty;
  public int startDate;
  public int endDate;
  public string rewardAndRuleUrl = string.Empty;
  /// <summary>
  /// This is kept as a raw int, whereas PvnEventHistoryData casts the same key to its EvType enum.
  /// </summary>
  public int calculationType;
  public int entryCount;

  public override void json2Data(JSONObject jsonObject)
  {
    id               = getJsonIntField(        jsonObject, "id");
    title            = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "title"));
    bannerImg        = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "bannerImg"));
    rankbannerImg    = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "rankbannerImg"));
    rewardAndRuleUrl = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "rewardAndRuleUrl"));
    calculationType  = getJsonIntField (   jsonObject, "calculationType");
    // The JSON key is entryUsers, stored here under the name entryCount.
    entryCount       = getJsonIntField (   jsonObject, "entryUsers");
  }
  

  /**
   *  mockAPIでレスポンスを判定するために使用する
   */
  public override bool validateData ()
  {
    // This returns true whatever was parsed.
    return true;
  }
  
  public override string ToString ()
  {
    string str = " id:" + id +
                 " title:" + title + 
                 " bannerImg:" + bannerImg + 
                 " rankbannerImg" + rankbannerImg + 
                 " startDate:" + startDate +
                 " endDate:" + endDate +
                 " rewardAndRuleUrl:" + rewardAndRuleUrl +
                 " calculationType" + calculationType +
                 " entryUsers" + entryCount;
    return str;
  }
}
