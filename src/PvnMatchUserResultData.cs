/*
 * Holds one participant's match outcome: ids, rank, quiz result and time strings, two scores and
 * the finishing position. It is valid only when the id is positive.
 */
using UnityEngine;

public class PvnMatchUserResultData : AbstractData
{
  public int    id;
  public int    pvnRank;
  public int    userId;
  public string quizResult;
  public string quizTime;
  public int    qScore;
  public int    tScore;
  public int    order;

  public override void json2Data(JSONObject jsonObject)
  {
    id         = getJsonIntField( jsonObject, "id");
    pvnRank    = getJsonIntField( jsonObject, "pvnRank");
    userId     = getJsonIntField( jsonObject, "userId");
    quizResult = getJsonStrField( jsonObject, "quizResult");
    quizTime   = getJsonStrField( jsonObject, "quizTime");
    qScore     = getJsonIntField( jsonObject, "qScore");
    tScore     = getJsonIntField( jsonObject, "tScore");
    // The finishing position is read from the "rank" key and stored as order, while pvnRank comes
    // from its own key.
    order      = getJsonIntField( jsonObject, "rank");
  }

  public void printData()
  {
    Debug.Log("id: " + id + ", pvnRank: " + pvnRank + ", userId: " + userId + ", quizResult: " + quizResult 
              + ", quizTime: " + quizTime + 
              ", qScore: " + qScore + ", tScore: " + tScore + 
              ", order: " + order);
  }

  public override bool validateData ()
  {
    // An id of 0 or below fails validation.
    if(id > 0)
    {
      return true;
    }
    return false;
  }
}
