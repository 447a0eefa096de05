/*
 * Parses one ranking-event present entry: the order, whether the present was already added, the
 * banner name and the calculation date as a plain integer. The entry is valid only when the order
 * is above zero.
 */
using UnityEngine;

public class PvnEventPresent :AbstractData
{
  public int    rank;         // 順位
  public bool   present;      // プレゼント付与済みか否か
  public string bannerImg;     // バナー
  public int    date;         // 集計日

  public override void json2Data(JSONObject jsonObject)
  {
    rank       = getJsonIntField(jsonObject,  "order");
    present    = getJsonBoolField(jsonObject, "presentAdded");
    bannerImg  = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "bannerImg"));
    // calcDate stays an int and is never turned into a date.
    date       = getJsonIntField(jsonObject,  "calcDate");
  }

  public void printData()
  {
    Debug.Log("**** PvnEventPresent ->");

    Debug.Log("order: " + rank + ", presentAdded: " + present + ", bannerImg: " + bannerImg + ", calcDate: " + date);

    Debug.Log("**** PvnEventPresent <-");
  }

  public override bool validateData()
  {
    return rank > 0;
  }
}
