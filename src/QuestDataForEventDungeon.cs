/*
 * Extends QuestData for event dungeons with a subtitle. It reads id4StepGen from qdi instead of
 * qsi and logs the extra fields after the base output.
 */
using UnityEngine;

public class QuestDataForEventDungeon : QuestData
{
  public string subTitle;

  public override void json2Data(JSONObject jsonObject)
  {
    // The base parse runs first and calls the overridden setId along the way.
    base.json2Data(jsonObject);

    subTitle            = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField(jsonObject, "subTitle"));
    requiredRating      = getJsonIntField(jsonObject, "requiredRating");
  }

  public override void setId(JSONObject jsonObject)
  {
    id4StepGen = getJsonIntField(jsonObject, "qdi");
  }
    
  public override void printQuest()
  {
    base.printQuest();
    Debug.Log("subTitle: " + subTitle + ", requiredRating: " + requiredRating);
  }
}
