/*
 * Extends CardData with an enemy's battle values, filled by json2Card. It reads the enemy id, then
 * the card fields through json2CardData, then level, hp, attack, turn and target, and finally the
 * optional battle state. currentHp and currentTurn fall back to values derived from the base stats
 * when absent, while status, skill, ai, preemptiveAttack and maxTurn come only from their own
 * keys. In short mode changeVariableNameForEnemyData shortens ID, LEVEL and ATTACK; ID is
 * CardData's static key, so this affects plain cards too.
 */
using UnityEngine;
//using ex2D;
using System;

public class EnemyData : CardData {


    public static string LEVEL = "level";
    public static string HP = "hp";
    public static string ATTACK = "attack";
    public static string TURN = "turn";
    public static string TARGET = "target";
    public static string CURRENT_HP = "currentHp";
    public static string CURRENT_TURN = "currentTurn";
    public static string STATUS = "status";
    public static string SKILL = "enemySkill";
    public static string AI = "enemyAI";
    public static string PREEMPTIVE_ATTACK = "preemptiveAttack";
    /// <summary>
    /// A literal key that is never shortened; maxTurn is read from it only when present.
    /// </summary>
    public static string DEF_TURN_MAX = "mxtn";
    /// <summary>
    /// The enemy's own id, separate from cardId; validateData checks this one.
    /// </summary>
    public int id;
    public int level;
    public int hp;
    public int attack;
    public int turn;
    public int target;
    public int currentHp;
    public int currentTurn;
    public Enemy.Status status;
    public EnemySkillData skill;
    public EnemyAIData ai;
    public const int TARGET_SINGLE = 2;
    public const int TARGET_ALL = 3;
    public bool preemptiveAttack;
    public int maxTurn;
    public EnemyData() {
    }

    public void SetupBySaveJson() {
    }

    public void json2Card(JSONObject jsonObject) {
        if (isShortJsonVersion()) {
            changeVariableNameForEnemyData();
        }
        // Reads the id before json2CardData runs. In short mode ID already holds its short key
        // here, and changeVariableName later sets it to the same value.
        id = getJsonIntField(jsonObject, CardData.ID);
        json2CardData(jsonObject);

        level = getJsonIntField(jsonObject, LEVEL);
        hp = getJsonIntField(jsonObject, HP);
        attack = getJsonIntField(jsonObject, ATTACK);
        turn = getJsonIntField(jsonObject, TURN);
        target = getJsonIntField(jsonObject, TARGET);

        if (jsonObject.HasField(CURRENT_HP)) {
            currentHp = getJsonIntField(jsonObject, CURRENT_HP);
        } else {
            // Without a stored value, the enemy starts at full hp.
            currentHp = hp;
        }

        if (jsonObject.HasField(CURRENT_TURN)) {
            currentTurn = getJsonIntField(jsonObject, CURRENT_TURN);
        } else {
            // Random.Range with ints excludes the upper bound, so this adds -1, 0 or 1: turn 3
            // yields 2, 3 or 4.
            currentTurn = turn + UnityEngine.Random.Range(-1, 2);
        }
        

        // Clamps every result, stored or rolled, to at least 1, so turn 1 rolled down to 0 becomes
        // 1.
        currentTurn = Mathf.Max(1, currentTurn);
        status = Enemy.Status.None;
        if (jsonObject.HasField(STATUS)) {
            status = (Enemy.Status) (getJsonIntField(jsonObject, STATUS));
        }

        // skill is cleared before parsing, but ai is not, so an ai from an earlier parse survives
        // when its key is absent.
        skill = null;
        if (jsonObject.HasField(SKILL)) {
            skill = new EnemySkillData();
            skill.json2Skill(jsonObject.GetField(SKILL));
        }

        if (jsonObject.HasField(AI)) {
            ai = new EnemyAIData();
            ai.json2EnemyAIData(jsonObject.GetField(AI));
            
        }

        if (jsonObject.HasField(PREEMPTIVE_ATTACK)) {
            preemptiveAttack = jsonObject.GetBool(PREEMPTIVE_ATTACK,false);
        } else {
            preemptiveAttack = false;
        }
        // maxTurn keeps its previous value when the key is missing.
        if (jsonObject.HasField(DEF_TURN_MAX))
        {
            maxTurn = getJsonIntField(jsonObject, DEF_TURN_MAX);
        }
    }

    public void printEnemyData() {
        Debug.Log("id: " + id + ", level: " + level + ", hp: " + hp + ", currentHp: " + currentHp + ", attack: " + attack + ", turn: " + turn + ", target: " + target);
    }

    /// <summary>
    /// Overrides CardData's check, so validity rests on id, not cardId.
    /// </summary>
    public override bool validateData() {
        if (id > 0) {
            return true;
        } else {
            return false;
        }
    }
    /// <summary>
    /// jsonの送信量を削減するために、変数名を短くしています。本来なら長い変数名にすべきものです。
    /// </summary>
    private void changeVariableNameForEnemyData() {
        // Only these three keys change here; the rest are shortened by CardData.changeVariableName
        // inside json2CardData.
        ID = "a";
        LEVEL = "ah";
        ATTACK = "aj";
    }
}
