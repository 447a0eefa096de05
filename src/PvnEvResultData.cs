/*
 * Holds the result shown after a ranking-event play: points gained and total, order and how far it
 * rose, banner name, server time and end time. It also holds an optional accumulation counter and
 * reward flag. json2Data fills every field from the response, but reads the two accumulation
 * fields only when their keys exist. validateData accepts the result only when the order is
 * positive.
 */
using UnityEngine;
using System;

public class PvnEvResultData : AbstractData
{
  #region 定数
  /// <summary>
  /// The same key names drive both the HasField check and the read, so the two lookups always
  /// match.
  /// </summary>
  public static string ACCUMULATE_COUNT   = "accumulateCount";
  public static string ACCUMULATE_PRESENT = "accumulatePresent";
  #endregion

  public string title;            // PVN TOP バナー Title
  public int    pt;               // 獲得ポイント
  public int    totalPt;          // 合計獲得ポイント
  public int    rank;             // 順位
  public int    upRank;           // UP順位
  public string bannerName;       // バナー名称
  public DateTime nowTime;        // サーバ時間
  public string endDate;          // 終了時刻
  public int  accumulateCount;    // 貯めたイベント回数
  public bool isAccumulatePresent;// ご褒美をもらったかどうか

  public override void json2Data(JSONObject jsonObject)
  {
    title       = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField (jsonObject, "title"));
    bannerName  = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField (jsonObject, "rankbannerImg"));
    pt          = getJsonIntField        (      jsonObject, "getPt");
    totalPt     = getJsonIntField        (      jsonObject, "totalPt");
    rank        = getJsonIntField        (      jsonObject, "order");
    upRank      = getJsonIntField        (      jsonObject, "upOrder");
    DateTime? tempNowTime = getJsonDateTime (   jsonObject, "nowTime");

    // When getJsonDateTime yields null, nowTime is left unchanged.
    if (tempNowTime != null) {
      nowTime = (DateTime) tempNowTime;
    }

    // The end time is kept as the converted string and is not parsed into a DateTime like nowTime.
    endDate     = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField (jsonObject, "endDate"));

    // When this key is absent, accumulateCount stays 0 on a fresh instance, and
    // isAccumulatePresent likewise stays false.
    if (jsonObject.HasField (ACCUMULATE_COUNT)) {
      accumulateCount  = getJsonIntField  (jsonObject, ACCUMULATE_COUNT);
    }
    if (jsonObject.HasField (ACCUMULATE_PRESENT)) {
      isAccumulatePresent = getJsonBoolField  (jsonObject, ACCUMULATE_PRESENT);
    }
  }

  public void printData()
  {
    Debug.Log("**** PvnEvResultData ->");
    Debug.Log("title:" + title + ", getPt: " + pt + ", totalPt: " + totalPt + ", order: " + rank + ", upOrder: " + upRank);
    Debug.Log("nowTime: " + nowTime.ToString("yyyy:MM:dd(ddd) HH:mm:ss") + ", endTime: " + endDate);
    Debug.Log("accumulateCount: " + accumulateCount + ", accumulatePresent:" + isAccumulatePresent);

    Debug.Log("**** PvnEvResultData <-");
  }

  public override bool validateData()
  {
    // A non-positive order rejects the whole result.
    return rank > 0;
  }


}
