/*
 * Extends the shared reward parsing with a battle point value read from the same JSON object.
 */
using UnityEngine;

public class PvnRewardData : RewardData
{
  public int battlePoint;
  public override void jsonToReward(JSONObject jsonObject)
  {
    // The base fields are read first, and battlePoint is then taken from the same object.
    base.jsonToReward(jsonObject);
    battlePoint = getJsonIntField (   jsonObject, "battlePoint");;
  }

  public override bool validateData()
  {
    return true;;
  }

  public override void printReward()
  {
    Debug.Log("****** PvnRewardData ->");
    base.printReward();
    Debug.Log("battlePoint: " + battlePoint);
    Debug.Log("****** PvnRewardData <-");
  }
}
