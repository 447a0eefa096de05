/*
 * Describes an opponent picked for a match: ids, rank, quiz result and time strings, name, level,
 * comment and leader card. json2Data always builds a new UserCardData from the leaderCard field.
 * The entry counts as valid only when its id is positive.
 */
using UnityEngine;

public class PvnMatchUserData : AbstractData
{
  public int    id;
  public int    pvnRank;
  public int    userId;
  public string quizResult;
  public string quizTime;
  public string name;
  public int    lv;
  public string comment;
  public UserCardData    leaderCard;

  public override void json2Data(JSONObject jsonObject)
  {
    id         = getJsonIntField( jsonObject, "id");
    pvnRank    = getJsonIntField( jsonObject, "pvnRank");
    userId     = getJsonIntField( jsonObject, "userId");
    // quizResult and quizTime are stored as read, without the Unicode conversion that name and
    // comment get.
    quizResult = getJsonStrField( jsonObject, "quizResult");
    quizTime   = getJsonStrField( jsonObject, "quizTime");
    // This uses convertJSONUnicode2UTF8, not the WithoutEncoding variant that the other event
    // classes call.
    name       = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, "name"));
    lv         = getJsonIntField( jsonObject, "lv");
    comment    = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, "comment"));

    leaderCard = new UserCardData();
    // This expects a leaderCard field, and json2UserCard receives whatever GetField returns for
    // it.
    leaderCard.json2UserCard(jsonObject.GetField("leaderCard"));
  }

  public void printStageData()
  {
    Debug.Log("id: " + id + ", pvnRank: " + pvnRank + ", userId: " + userId + ", quizResult: " + quizResult 
               + ", quizTime: " + quizTime + ", name: " + name);
  }

  public override bool validateData ()
  {
    if(id > 0)
    {
      return true;
    }
    return false;
  }
}
