/*
 * Parses a total-ranking present entry holding the order, an already-added flag and a banner name.
 * It matches PvnEventPresent without the calculation date and is valid only when the order is
 * positive.
 */
using UnityEngine;

public class PvnEventPresentTotalData :AbstractData
{
  public int    rank;           // 順位
  public bool   present;        // プレゼント付与済みか否か
  public string bannerImg;      // バナー

  public override void json2Data(JSONObject jsonObject)
  {
    // This is read from the "order" key, and a value of 0 or less makes validateData fail.
    rank       = getJsonIntField(jsonObject,  "order");
    present    = getJsonBoolField(jsonObject, "presentAdded");
    bannerImg  = convertJSONUnicode2UTF8WithoutEncoding  ( getJsonStrField ( jsonObject, "bannerImg"));    
  }

  public void printData()
  {
    Debug.Log("**** PvnEventPresentTotalData ->");

    Debug.Log("order: " + rank + ", presentAdded: " + present + ", bannerImg: " + bannerImg);

    Debug.Log("**** PvnEventPresentTotalData <-");
  }

  public override bool validateData()
  {
    return rank > 0;
  }
}
