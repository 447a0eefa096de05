/*
 * Holds one drawn exploration event: its type, a type-dependent value, the enemy that drops the
 * reward, and either a treasure quiz or battle enemy data. QuestStepData creates these with the
 * four-argument constructor and attaches battle data afterwards. printData logs the scalar fields
 * and then whichever nested object is non-null.
 */
using UnityEngine;
using System;

/// <summary>
/// 探索イベントデータクラス
/// </summary>
[Serializable]
public class QuestStep
{
  public const int TYPE_NONE      = 0;    // 探索結果なし
  public const int TYPE_BATTLE    = 1;    // 早押しバトル
  public const int TYPE_CARD      = 2;    // カードゲットチャレンジ
  public const int TYPE_CRYSTAL   = 3;    // 魔法石ゲットチャレンジ
  public const int TYPE_MONEY     = 4;    // ゴールドゲットチャレンジ
  public const int TYPE_CARD_OX   = 5;    // カードゲットイベント
  public const int TYPE_CRYSTAL_OX= 6;    // 魔法石ゲットイベント
  public const int TYPE_MONEY_OX  = 7;    // ゴールドゲットイベント



  public int type;          // イベントタイプ 0:イベントなし 1:戦闘 2:カードゲット 3:魔法石ゲット 4:ゴールドゲット 5:宝箱カードゲットチャレンジ 6:宝箱魔法石ゲットチャレンジ 7:宝箱ゴールドゲットチャレンジ
  public int val;           // イベントに応じた値   0:0           1:モンスターID2  3:魔法石数   4:ゴールド                           7:ゴールド数
  public int dropEnemyId;   // カード、魔法石、ゴールドの落とすモンスター
  public QuizData treasureQuizData; // type:5〜7の時、値が入る
  public BattleEnemyData battleEnemyData;  // type:1の時、値が入る

  /// <summary>
  /// battleEnemyData is not a parameter, so it has to be assigned after construction.
  /// </summary>
  public QuestStep(int type, int val, int dropEnemyId, QuizData treasureQuizData)
  {
      this.type           = type;
      this.val            = val;
      this.dropEnemyId    = dropEnemyId;
      this.treasureQuizData = treasureQuizData;
  }

  /// <summary>
  /// Leaves every field at its default, so type is 0, which equals TYPE_NONE.
  /// </summary>
  public QuestStep()
  {
  }

  public void printData()
  {
    Debug.Log("type: " + type + ", val: " + val + ", dropEnemyId: " + dropEnemyId);
    if(treasureQuizData != null)
    {
      Debug.Log("treasureQuizData ->");
      treasureQuizData.printQuizData();
    }

    if(battleEnemyData != null)
    {
      Debug.Log("battleEnemyData ->");
      battleEnemyData.printData();
    }
  }
}
