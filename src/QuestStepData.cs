/*
 * Turns a JSON array of drawn exploration results into QuestStep objects, one per action. Each
 * element must have type, value, dropenemyid and a Quiz array with at least one entry. A step
 * whose first quiz validates keeps that quiz as its treasure quiz; otherwise a battle step gets
 * its first enemy from BattleEnemies. validateData accepts the result only when at least one step
 * was read.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// イベントデータ抽選結果情報を保持するクラス
/// </summary>
public class QuestStepData : AbstractData
{
  public int stepNum;   // ステップ数
  public ArrayList questStepList = new ArrayList();  // ステップのイベントデータごとのQuestStepを保持


  public void json2Step(JSONObject jsonObject)
  {
    System.Collections.ArrayList steps  = jsonObject.list;
    // stepNum counts the array elements, so an empty array leaves it at 0 and makes validateData
    // return false.
    stepNum = jsonObject.list.Count;

    // ステップ数分だけQuestStepに設定する（１ステップ＝１行動回数分）
    for(int i = 0; i < steps.Count; i ++)
    {
      // The numeric field n is cast to int, which drops any fractional part.
      int type        = (int)((JSONObject)steps[i]).GetField("type").n;
      int val         = (int)((JSONObject)steps[i]).GetField("value").n;
      int dropEnemyId = (int)((JSONObject)steps[i]).GetField("dropenemyid").n;

      ArrayList quizList      = ((JSONObject)steps[i]).GetField("Quiz").list;
      QuizData treasureQuizData   = new QuizData();
      // Only the first quiz in the list is parsed.
      treasureQuizData.json2Quiz((JSONObject)quizList[0]);
      // A valid quiz marks the step as a treasure step, and it is stored without looking for
      // battle data.
      if(treasureQuizData.validateData())
      {
        questStepList.Add(new QuestStep(type, val, dropEnemyId , treasureQuizData));
      }else
      {
        QuestStep questStep = new QuestStep(type, val, dropEnemyId , null);
        if(type == QuestStep.TYPE_BATTLE)
        {
          ArrayList battleList   = JsonManager.parseJson("BattleEnemies", (JSONObject)steps[i]);
          // Only the first parsed enemy is kept, and the cast expects parseJson to return
          // BattleEnemyData items.
          questStep.battleEnemyData = (BattleEnemyData)battleList[0];
        }
        questStepList.Add(questStep);
      }
    }
  }

/// <summary>
/// アセットバンドルのバトルエネミー画像取得失敗時の処理
/// </summary>
  public void RequestImageDataError(int status)
  {
      // Handles a failed image request by throwing instead of returning.
      throw new Exception("QuestStepData: could not load battle emeny images");
  }


  public void printQuestStepData()
  {
    Debug.Log("******************************** QuestStepData **********************************");
    Debug.Log("stepNum: " + stepNum +", questStepList: " + questStepList.Count);

    for(int i = 0; i < questStepList.Count; i ++)
    {
      Debug.Log("Step *************************** " + i);
      ((QuestStep)questStepList[i]).printData();
    }
  }

  public override bool validateData()
  {
    if(stepNum > 0)
    {
      return true;
    }
    return false;
  }
}
