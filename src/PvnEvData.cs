/*
 * Parses the event summary response into a banner name, a rule page link, points, order, two
 * messages and the server time. When the personal block is present, it also builds a nested
 * TotalScore from that block. json2Data has to run before printData or validateData give
 * meaningful output. Validation accepts the object only when the parsed order is above zero.
 */
using UnityEngine;
using System;

public class PvnEvData : AbstractData
{
  public string imgName;
  public string url;
  public int pt;
  public int rank;
  public string msg1;
  public string msg2;
  public DateTime nowTime;
  public TotalScore totalData;

  public override void json2Data(JSONObject jsonObject)
  {
    imgName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,   "bannerImg"));
    url     = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,   "rewardAndRuleUrl"));
    pt      = getJsonIntField(        jsonObject, "pt");
    // rank is read from the "order" key, and validateData rejects 0 or below.
    rank    = getJsonIntField(        jsonObject, "order");
    msg1    = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,   "gmsg1"));
    msg2    = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject,   "gmsg2"));
    DateTime? tempNowTime = getJsonDateTime(jsonObject,   "nowTime");

    // getJsonDateTime returns a nullable. On null, nowTime keeps its current value, which on a
    // fresh instance is DateTime.MinValue.
    if(tempNowTime != null)
    {
      nowTime = (DateTime)tempNowTime;
    }
    
    // Without this key no TotalScore is created and totalData stays as it was, so callers must
    // null-check it.
    if(jsonObject.HasField("pvnEvntPsnlInfo"))
    {
      totalData = new TotalScore();
      totalData.json2Data(jsonObject.GetField("pvnEvntPsnlInfo"));
    }
  }

  public void printData()
  {
    Debug.Log("**** PvnEvData ->");
    Debug.Log("bannerImg: " + imgName + ", rewardAndRuleUrl: " + url + ", pt: " + pt + ", order: " + rank + ", gmsg1: " + msg1 + ", gmsg2:" + msg2);
    // The ddd part prints the abbreviated weekday name of the current culture.
    Debug.Log("nowTime:" + nowTime.ToString("yyyy:MM:dd(ddd) HH:mm:ss"));

    Debug.Log("**** PvnEvData <-");
  }

  public override bool validateData()
  {
    return rank > 0;
  }

  // ユーザごとのトータルランキング情報
  public class TotalScore :AbstractData
  {
    public int totalScore;
    public int nextPoint;
    public int rewardType;
    public string rewardText;

    public override void json2Data(JSONObject jsonObject)
    {
      totalScore  = getJsonIntField (   jsonObject, "total");
      nextPoint   = getJsonIntField (   jsonObject, "nxtPt");
      rewardType  = getJsonIntField (   jsonObject, "tp");
      rewardText  = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "txt"));

      // Every parse of the personal block is logged, with no condition.
      Debug.Log("total:"     + totalScore + 
                ", nxtPt:"   + nextPoint + 
                ", tp:"      + rewardType + 
                ", txt:"     + rewardText);
    }

    public override bool validateData()
    {
      // This always returns true; the outer object only checks rank.
      return true;
    }
  }
}
