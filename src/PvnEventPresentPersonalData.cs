/*
 * Parses a personal-score present entry holding points, an already-added flag and a banner name.
 * It counts as valid for any score of zero or more.
 */
using UnityEngine;

public class PvnEventPresentPersonalData :AbstractData
{
  public int    score;        // ポイント
  public bool   present;      // プレゼント付与済みか否か
  public string bannerImg;    // バナー

  public override void json2Data(JSONObject jsonObject)
  {
    score      = getJsonIntField(jsonObject,  "acp");
    present    = getJsonBoolField(jsonObject, "presentAdded");
    bannerImg  = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "bannerImg"));
  }

  public void printData()
  {
    Debug.Log("**** PvnEventPresentPersonalData ->");

    Debug.Log("acp: " + score + ", presentAdded: " + present + ", bannerImg: " + bannerImg);

    Debug.Log("**** PvnEventPresentPersonalData <-");
  }

  public override bool validateData()
  {
    // Unlike the order-based entries, a score of 0 passes here; only negative scores fail.
    return score >= 0;
  }
}
