/*
 * Parses the user's battle result: position, two scores, two rank values, a PvnData block that is
 * always read, and a reward block that is read only when present. printData logs the scores, then
 * the PvnData, and then the reward when it exists.
 */
using UnityEngine;
// バトルフィーバー結果
public class PvnUserResultData : AbstractData
{
  public const string PVNINFO = "pvninfo";
  public const string PVNREWARD_DATA = "reward";

  public int order;
  public int qScore;
  public int tScore;
  public int bfPvnRank;
  public int afPvnRank;

  public PvnData        pvnData;
  public PvnRewardData  rewardData;

  public override void json2Data(JSONObject jsonObject)
  {
    order     = getJsonIntField( jsonObject, "rank");
    qScore    = getJsonIntField( jsonObject, "qScore");
    tScore    = getJsonIntField( jsonObject, "tScore");
    bfPvnRank = getJsonIntField( jsonObject, "bfPvnRank");
    afPvnRank = getJsonIntField( jsonObject, "afPvnRank");


    // pvninfo is read without a HasField check, so the response is expected to contain it.
    pvnData = new PvnData();
    pvnData.json2Data( jsonObject.GetField(PVNINFO));

    // When the reward key is missing, rewardData stays null, and printData checks for that before
    // logging it.
    if(jsonObject.HasField(PVNREWARD_DATA))
    {
      rewardData = new PvnRewardData();
      rewardData.jsonToReward( jsonObject.GetField(PVNREWARD_DATA));
    }
  }

  public override bool validateData()
  {
    return true;
  }

  public void printData()
  {
    Debug.Log("***************PvnUserResultData ->");
    Debug.Log("order: " + order + ", qScore: " + qScore + ", tScore: " + tScore + ", bgPvnRank: " 
              + bfPvnRank + ", afPvnRank: " + afPvnRank);
    pvnData.printData();

    if(rewardData != null)
    {
      rewardData.printReward();
    }
    Debug.Log("***************PvnUserResultData <-");
  }
}
