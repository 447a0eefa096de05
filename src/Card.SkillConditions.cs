/*
 * Decides when a card's answer skill and special skill may fire, works out the numbers those
 * skills and the card's awake skills contribute, and plays the special-skill sequence. The
 * answer-skill path is CanInvokeAnswerSkill, which checks type-specific rules, an optional
 * condition and the combo count, then CalculateSupportAnswerSkillParam, which unpacks attack or
 * recovery values through out parameters. Awake skills are read by filtering
 * Utils.GetValidAwakeSkills by type and then summing, ORing or taking the largest of their params.
 * SetupSpecialSkill records a use and builds a SpecialSkill_Base subclass, whose Update method
 * moves a timed state machine on by one step per call, from moving the card through the magic
 * circle, summon and action, back to the deck. Deck and quiz data are read from the DeckManager
 * and QuizManager singletons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Card
    : Character
{
    /// <summary>
    /// Plain holder for one buff's data and its two scene objects, with no logic of its own.
    /// </summary>
    public class Buff
    {
        public BuffType type;
        public int turn;
        /// <summary>
        /// valueType starts at 1 when not assigned, while the other numeric fields start at 0.
        /// </summary>
        public int valueType = 1;
        public int attr;
        public int value;
        public UnityEngine.GameObject icon;
        public UnityEngine.GameObject effect;
    }

    /// <summary>
    /// Orders enemies with EnemyManager.AttrCompare for the attribute fixed at construction, for
    /// any consumer of IComparer&lt;Enemy&gt; such as a list sort.
    /// </summary>
    public class AttrComparer : IComparer<Enemy>
    {
        private int target_attr;

        public AttrComparer(int attr)
        {
            target_attr = attr;
        }

        public int Compare(Enemy a, Enemy b)
        {
            return EnemyManager.AttrCompare(target_attr, a, b);
        }
    }

    /// <summary>
    /// Sorts by param.currentTurn ascending by returning the difference of the two values, so an
    /// enemy at turn 2 sorts before one at turn 5 (2 - 5 = -3).
    /// </summary>
    public class TurnComparer : IComparer<Enemy>
    {
        public int Compare(Enemy a, Enemy b)
        {
            return a.param.currentTurn - b.param.currentTurn;
        }
    }

    /// <summary>
    /// Same subtraction scheme on param.currentHp, so the enemy with the lowest current HP sorts
    /// first.
    /// </summary>
    public class CurrentHPComparer : IComparer<Enemy>
    {
        public int Compare(Enemy a, Enemy b)
        {
            return a.param.currentHp - b.param.currentHp;
        }
    }

    /// <summary>
    /// Bundles the entry and looping effect paths with the buff they belong to, so all three can
    /// travel as one argument.
    /// </summary>
    private class BuffEffectArgs
    {
        public string inEffectPath;
        public string loopEffectPath;
        public Buff buff;
    }

    /// <summary>
    /// Fills the out parameters for this card's answer skill. Every output starts neutral (-1 for
    /// target type, target attribute and recover type, 0 for amounts), and only the matching skill
    /// type overwrites them, so a caller can test targetType or recoverType against -1 to see
    /// whether anything applies. comboNum is only read for ComboRecover.
    /// </summary>
    public void CalculateSupportAnswerSkillParam(int comboNum, out float atkUpPercentage, out int atkUpValue, out int recoverType, out int recoverParam, out int targetType, out int targetAttr)
    {
        targetType = -1;
        targetAttr = -1;
        atkUpPercentage = 0.0f;
        atkUpValue = 0;
        recoverType = -1;
        recoverParam = 0;
        int attr = 0;
        switch ((SkillData.Type)this.param.answerSkillData.type)
        {
            case SkillData.Type.Attack:
                // Only an Attack skill with target 1 gives an attack bonus; other targets leave
                // every output at its default.
                if (this.param.answerSkillData.target == 1)
                {
                    SkillData data = this.param.answerSkillData;
                    attr = Utils.ToAttr(data.fire, data.thunder, data.water);
                    targetType = 1;
                    targetAttr = attr;
                    // paramType 1 reads param as a percentage, so param 25 adds 0.25 to
                    // atkUpPercentage; any other paramType adds param to atkUpValue as a flat
                    // amount.
                    if (data.paramType == 1)
                    {
                        atkUpPercentage += data.param / 100f;
                    }
                    else
                    {
                        atkUpValue += data.param;
                    }
                }
                break;
            case SkillData.Type.Recover:
                // Packs the three attribute flags into a bit mask with fire in bit 0, water in bit
                // 1 and thunder in bit 2; with flags of 0 or 1, fire 1, water 0 and thunder 1 give
                // 1 | 0 | 4 = 5.
                targetAttr = this.param.answerSkillData.fire | this.param.answerSkillData.water << 1 | this.param.answerSkillData.thunder << 2;
                targetType = this.param.answerSkillData.target;
                recoverType = this.param.answerSkillData.paramType;
                recoverParam = this.param.answerSkillData.param;
                break;
            case SkillData.Type.ComboRecover:
                // The recovery only applies once the combo reaches param2; with param2 5, a
                // comboNum of 4 leaves all outputs at their defaults.
                if (comboNum >= this.param.answerSkillData.param2)
                {
                    targetAttr = this.param.answerSkillData.fire | this.param.answerSkillData.water << 1 | this.param.answerSkillData.thunder << 2;
                    targetType = this.param.answerSkillData.target;
                    recoverType = this.param.answerSkillData.paramType;
                    recoverParam = this.param.answerSkillData.param;
                }
                break;
            // Guard, and any type not listed, leaves the defaults untouched.
            case SkillData.Type.Guard:
                break;
        }

        return;
    }

    /// <summary>
    /// Builds an attribute value from the attributes present in the current deck: deck attr 0 sets
    /// the fire flag, 2 the water flag and 1 the thunder flag, and other values are ignored.
    /// Repeated attributes just set the same flag again.
    /// </summary>
    private int GetDeckAttrs()
    {
        bool hasFire = false;
        bool hasThunder = false;
        bool hasWater = false;

        foreach (UserDeckData data in EL_Singleton<DeckManager>.GetInstance().deckData)
        {
            switch (data.attr)
            {
                case 0:
                    hasFire = true;
                    break;
                case 2:
                    hasWater = true;
                    break;
                case 1:
                    hasThunder = true;
                    break;
            }
        }

        return Utils.ToAttr(hasFire, hasWater, hasThunder);
    }

    /// <summary>
    /// Returns whether the answer skill may fire for the given combo count. It fails fast on
    /// missing data, then applies the HP or dead-party rule for the skill type, then the skill's
    /// optional condition, and finally needs the combo count to reach both comboNum and, for the
    /// combo types, a second threshold.
    /// </summary>
    public bool CanInvokeAnswerSkill(int collectedComboNum)
    {
        if (param == null || param.answerSkillData == null) return false;

        switch (((SkillData.Type)param.answerSkillData.type))
        {
            case SkillData.Type.DyingPowerUp:
                {
                    // The threshold is a percentage of max HP, truncated to int: health 1000 and
                    // param 30 give 300, so DyingPowerUp is blocked while currentHp is above 300.
                    float threshold = (int)param.health * (param.answerSkillData.param / 100f);
                    if ((int)param.currentHp > (int)threshold)
                    {
                        return false;
                    }
                }
                break;
            case SkillData.Type.GoodHealthPowerUp:
                {
                    // Mirror of the check above: GoodHealthPowerUp is blocked while currentHp is
                    // below the threshold, so with health 1000 and param 80, a currentHp of 799
                    // fails and 800 passes.
                    float threshold = (int)param.health * (param.answerSkillData.param / 100f);
                    if ((int)param.currentHp < (int)threshold)
                    {
                        return false;
                    }
                }
                break;
            case SkillData.Type.Anger:
                // Anger needs DeckManager to report at least one dead card.
                if (EL_Singleton<DeckManager>.GetInstance().GetDeadCount() <= 0) return false;
                break;
        }

        var condition = (SkillData.Condition)this.param.answerSkillData.condition;
        // Condition 0 means the skill has no extra condition.
        if ((int)condition != 0)
        {
            SkillData data = this.param.answerSkillData;
            if (!CheckAnswerSkillCondition(condition, data.conditionParam))
            {
                return false;
            }
        }

        // needTurn2 stays 0 for types other than ComboRecover and ComboPowerUp, so for them the
        // second test passes whenever collectedComboNum is not negative. Example: ComboPowerUp
        // with comboNum 2 and param 4 needs at least 4 combos.
        int needTurn = param.answerSkillData.comboNum;
        int needTurn2 = 0;
        switch ((SkillData.Type)param.answerSkillData.type)
        {
            case SkillData.Type.ComboRecover:
                needTurn2 = param.answerSkillData.param2;
                break;
            case SkillData.Type.ComboPowerUp:
                needTurn2 = param.answerSkillData.param;
                break;
        }

        if (collectedComboNum >= needTurn && collectedComboNum >= needTurn2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Evaluates one answer-skill condition against its parameter. Each case returns true only when
    /// its test passes; a failed test, or a condition not listed here, returns false. The HP cases
    /// use the same percentage-of-max-HP threshold as CanInvokeAnswerSkill, and both comparisons
    /// are inclusive.
    /// </summary>
    private bool CheckAnswerSkillCondition(SkillData.Condition condition, int value)
    {
        switch (condition)
        {
            case SkillData.Condition.HPUpper:
                {
                    float threshold = (int)param.health * (value / 100f);
                    if ((int)param.currentHp >= (int)threshold)
                    {
                        return true;
                    }
                }
                break;
            case SkillData.Condition.HPLower:
                {
                    float threshold = (int)param.health * (value / 100f);
                    if ((int)param.currentHp <= (int)threshold)
                    {
                        return true;
                    }
                }
                break;
            case SkillData.Condition.PanelColor:
                // QuizAttrCount maps the current quiz attribute to a tier of 1, 2 or 3, and the
                // condition holds once that tier reaches value.
                int attr = QuizAttrCount();
                if (attr >= value)
                {
                    return true;
                }
                break;
            // Counts the deck cards that share this card's attribute; Upper needs at least value
            // of them and Lower at most value.
            case SkillData.Condition.SameAttrUpper:
                if (SameAttrCardInDeck() >= value)
                {
                    return true;
                }
                break;
            case SkillData.Condition.SameAttrLower:
                if (SameAttrCardInDeck() <= value)
                {
                    return true;
                }
                break;
            case SkillData.Condition.IsLeader:
                {
                    // Reads slot 0 of the deck list directly, so the list must hold at least one
                    // entry; the condition holds when that first entry's id equals this card's id.
                    System.Collections.ArrayList list = EL_Singleton<DeckManager>.GetInstance().deckData;
                    if (list[0] != null)
                    {
                        UserDeckData first = (UserDeckData)list[0];
                        if (first.id == param.id)
                        {
                            return true;
                        }
                    }
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Counts deck entries per attribute with the same 0 fire, 2 water, 1 thunder mapping as
    /// GetDeckAttrs, then returns the count for this card's own attr. Example: deck attrs 0, 0 and
    /// 1 with param.attr 0 return 2. An attr outside 0 to 2 returns 0.
    /// </summary>
    private int SameAttrCardInDeck()
    {
        int fireCount = 0;
        int waterCount = 0;
        int thunderCount = 0;

        foreach (UserDeckData data in EL_Singleton<DeckManager>.GetInstance().deckData)
        {
            switch (data.attr)
            {
                case 0:
                    fireCount++;
                    break;
                case 2:
                    waterCount++;
                    break;
                case 1:
                    thunderCount++;
                    break;

            }
        }

        switch (param.attr)
        {
            case 0: return fireCount;
            case 2: return waterCount;
            case 1: return thunderCount;
        }

        return 0;
    }

    /// <summary>
    /// Maps the current quiz's attr to 1 for 0 to 2, to 2 for 3 to 5, to 3 for 6, and to 0 for
    /// anything else; CheckAnswerSkillCondition compares the result with the PanelColor threshold.
    /// </summary>
    private int QuizAttrCount()
    {
        int attr = EL_Singleton<QuizManager>.GetInstance().currentQuiz.attr;

        if (attr == 0 || attr == 1 || attr == 2)
        {
            return 1;
        }
        else if (attr == 3 || attr == 4 || attr == 5)
        {
            return 2;
        }
        else if (attr == 6)
        {
            return 3;
        }

        return 0;
    }

    /// <summary>
    /// Merges every valid awake skill of the given type into one result. Attribute masks are ORed,
    /// params are summed and the paramType of the last match is kept; outTargetType becomes 1 once
    /// any match has paramType 1 and never goes back. Example: two matches with params 10 and 15,
    /// one with fire set and one with water, give outParam 25 and outAttr 3. With no match every
    /// output stays 0.
    /// </summary>
    public void CalculateRecoverAwakeSkill(SkillData.AwakeType type, out int outAttr, out int outParam, out int outParamType, out int outTargetType)
    {
        outAttr = 0;
        outParam = 0;
        outTargetType = 0;
        outParamType = 0;

        var skills = Utils.GetValidAwakeSkills(param);
        foreach (var data in skills)
        {
            if (data.type == (int)type)
            {
                outAttr |= data.fire | (data.water << 1) | (data.thunder << 2);
                outParam += data.param;
                outParamType = data.paramType;

                if (data.paramType == 1)
                    outTargetType = 1;
            }
        }
    }

    /// <summary>
    /// Returns the first valid awake skill of the type, in the order Utils.GetValidAwakeSkills
    /// yields them, or null when none matches; later matches are ignored, unlike in
    /// CalculateRecoverAwakeSkill, which merges them.
    /// </summary>
    public SkillData SearchAwakeSkill(SkillData.AwakeType type)
    {
        var skills = Utils.GetValidAwakeSkills(param);
        foreach (var data in skills)
        {
            if (data.type == (int)type)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan as SearchAwakeSkill, but only reports whether a match exists.
    /// </summary>
    public bool HasAwakeSkill(SkillData.AwakeType type)
    {
        foreach (var data in Utils.GetValidAwakeSkills(param))
        {
            if (data.type == (int)type)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Combines the awake skills of type 5: hpRatio is the largest param as a fraction and
    /// surviveRatio is the sum of the param2 fractions. Example: params 50 and 30 with param2
    /// values 20 and 10 give hpRatio 0.5 and surviveRatio 0.3. Both stay 0 when AwakeSkills is null
    /// or nothing matches.
    /// </summary>
    private void GetGutsInfo(out float hpRatio, out float surviveRatio)
    {
        hpRatio = 0f;
        surviveRatio = 0f;

        if (param.AwakeSkills != null)
        {
            foreach (var data in Utils.GetValidAwakeSkills(param))
            {
                if (data.type == 5)
                {
                    float temp = data.param / 100f;
                    if (temp > hpRatio)
                    {
                        hpRatio = temp;
                    }

                    float temp2 = data.param2 / 100f;
                    surviveRatio += temp2;
                }
            }
        }
    }

    /// <summary>
    /// Decides whether the card survives through Guts. It needs a Guts awake skill, a current share
    /// of max HP of at least hpRatio, and a true result from Utils.Roulette for surviveRatio.
    /// Example: health 1000, currentHp 600 and hpRatio 0.5 give a share of 0.6, so the roll is
    /// made; at currentHp 400 it returns false without rolling.
    /// </summary>
    private bool IsSurviveWithGuts()
    {
        if (HasAwakeSkill(SkillData.AwakeType.Guts))
        {
            float hpRatio;
            float surviveRatio;
            GetGutsInfo(out hpRatio, out surviveRatio);

            // Casting the numerator to float keeps the division from truncating; integer division
            // would give 0 for any HP below max.
            float ratio = (float)(int)param.currentHp / (int)param.health;
            if (ratio >= hpRatio)
            {
                if (Utils.Roulette(surviveRatio))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Totals the guard that an enemy of the given attribute meets. param2 is an attribute bit mask
    /// tested with 1 &lt;&lt; enemyAttr: enemyAttr 2 tests the bit worth 4, so a param2 of 5
    /// matches and a param2 of 3 does not. Matches with paramType 2 add to the flat value and
    /// others add param / 100 to ratio, so params 10 and 20 give a ratio of 0.3.
    /// </summary>
    private void GetAwakeSkillGuardInfo(int enemyAttr, out float ratio, out int value)
    {
        ratio = 0f;
        value = 0;

        // Only the Guard skills count, each when its param2 mask matches.
        foreach (var data in Utils.GetValidAwakeSkills(param))
        {
            int targetAttrs = data.param2;
            if (data.type == (int)SkillData.AwakeType.Guard && ((1 << enemyAttr) & targetAttrs) != 0)
            {
                if (data.paramType == 2) // 実数値(固定値)
                {
                    value += data.param;
                }
                else
                {
                    ratio += data.param / 100f;
                }
            }
        }
    }


    /// <summary>
    /// Starts a special skill. The current state is saved to state_backup before the switch to
    /// SpecialSkill, the usage count goes up by one, and a handler for the skill type is built into
    /// _specialSkill. A type with no case here leaves _specialSkill null, because it is cleared
    /// first.
    /// </summary>
    public void SetupSpecialSkill()
    {
        state_backup = state;

        state = State.SpecialSkill;
        _specialSkill = null;

        // The count is stored as XorInt, so it is read through an int cast, incremented and cast
        // back.
        param.specialSkillUsageCount = (XorInt)((int)param.specialSkillUsageCount + 1);
        if (param.isEnableHaste)
        {
            // 一度でも発動したら「いそがばスキル」の効果を無効化する
            param.isEnableHaste = false;
        }

        var type = GetSpecialSkillType();
        switch (type)
        {
            case SkillData.Type.Attack:
                _specialSkill = new SpecialSkill_Attack(this);
                break;
            case SkillData.Type.AttackBoost:
                _specialSkill = new SpecialSkill_AttackBoost(this);
                break;
            case SkillData.Type.Recover:
                _specialSkill = new SpecialSkill_Recover(this);
                break;
            case SkillData.Type.Answer:
                _specialSkill = new SpecialSkill_Answer(this);
                break;
            case SkillData.Type.ChangeAttribute:
                _specialSkill = new SpecialSkill_ChangeAttr(this);
                break;
            case SkillData.Type.Kerplunk:
                _specialSkill = new SpecialSkill_Kerplunk(this);
                break;
            case SkillData.Type.ShufflePanel:
                _specialSkill = new SpecialSkill_Shuffle(this);
                break;
            case SkillData.Type.PercentageAttack:
                _specialSkill = new SpecialSkill_PercentageAttack(this);
                break;
            case SkillData.Type.Provocation:
                _specialSkill = new SpecialSkill_Provocation(this);
                break;
            case SkillData.Type.Slowly:
                _specialSkill = new SpecialSkill_Slowly(this);
                break;
            case SkillData.Type.Guard:
                _specialSkill = new SpecialSkill_Guard(this);
                break;
            case SkillData.Type.Resurrection:
                _specialSkill = new SpecialSkill_Resurrection(this);
                break;
            case SkillData.Type.Poison:
                _specialSkill = new SpecialSkill_Poison(this);
                break;

            case SkillData.Type.GoodGenre:
                _specialSkill = new SpecialSkill_GoodGenre(this);
                break;
            case SkillData.Type.HPReduceAttack:
                _specialSkill = new SpecialSkill_HPReduceAttack(this);
                break;
            case SkillData.Type.Regeneration:
                _specialSkill = new SpecialSkill_Regeneration(this);
                break;
            case SkillData.Type.Sacrifice:
                _specialSkill = new SpecialSkill_Sacrifice(this);
                break;
            case SkillData.Type.Meteor:
                _specialSkill = new SpecialSkill_Meteor(this);
                break;
            case SkillData.Type.RecoverStatus:
                _specialSkill = new SpecialSkill_RecoverStatus(this);
                break;
            case SkillData.Type.Haste:
                _specialSkill = new SpecialSkill_Haste(this);
                break;
            case SkillData.Type.Quick:
                _specialSkill = new SpecialSkill_Quick(this);
                break;
            case SkillData.Type.PartyHPReduceAttack:
                _specialSkill = new SpecialSkill_PartyHPReduceAttack(this);
                break;
        }
    }

    /// <summary>
    /// With condition 0 the special skill may always fire; otherwise CheckSpecialSkillCondition
    /// decides.
    /// </summary>
    private bool CanInvokeSpecialSkill()
    {
        var data = param.spSkillData;
        if (data.condition != 0)
        {
            return CheckSpecialSkillCondition((SkillData.Condition)data.condition, data.conditionParam);
        }
        return true;
    }

    /// <summary>
    /// Applies the same HP and leader tests as CheckAnswerSkillCondition, plus UsageCount; any
    /// other condition returns false.
    /// </summary>
    private bool CheckSpecialSkillCondition(SkillData.Condition condition, int value)
    {
        switch (condition)
        {
            case SkillData.Condition.HPUpper:
                {
                    float threshold = (int)param.health * (value / 100f);
                    if ((int)param.currentHp >= (int)threshold)
                    {
                        return true;
                    }
                }
                break;
            case SkillData.Condition.HPLower:
                {
                    float threshold = (int)param.health * (value / 100f);
                    if ((int)param.currentHp <= (int)threshold)
                    {
                        return true;
                    }
                }
                break;
            case SkillData.Condition.IsLeader:
                {
                    System.Collections.ArrayList list = EL_Singleton<DeckManager>.GetInstance().deckData;
                    if (list[0] != null)
                    {
                        UserDeckData first = (UserDeckData)list[0];
                        if (first.id == param.id)
                        {
                            return true;
                        }
                    }
                }
                break;
            case SkillData.Condition.UsageCount:
                // Holds while fewer than value uses have been counted: with value 2 it passes at
                // counts 0 and 1 and fails from 2 on. SetupSpecialSkill adds one each time a skill
                // starts.
                if ((int)param.specialSkillUsageCount < value)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Applies the slow effect of the special skill to one enemy. It does nothing if the enemy is
    /// already slowed, so the effect, sound and counter check are not repeated. spSkillData.param
    /// goes to SetSlowly, then the turn display is refreshed and the enemy is checked for a
    /// counter.
    /// </summary>
    public void OnAttackSlowly(Enemy enemy)
    {
        if (!enemy.IsAbnormalStatus(Enemy.Status.Slowly))
        {
            GameObject delayEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_delay"));
            // Parenting the effect to the enemy makes it follow the enemy; the local offset places
            // it slightly in front along z.
            delayEffect.transform.parent = enemy.transform;
            delayEffect.transform.localPosition = new Vector3(0f, 0f, -0.4f);
            enemy.SetSlowly(param.spSkillData.param);
            enemy.RefreshAttackTurnSpr();
            iTween.ShakePosition(enemy.gameObject, iTween.Hash("x", 0.25f, "time", 0.5f));
            // The sound is skipped while it is already playing, so slowing several enemies at once
            // does not stack it.
            if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.SpecialSkill_Delay))
            {
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SpecialSkill_Delay, -1);
            }
            enemy.CheckSkillCounter(this, SkillData.Type.Slowly);
        }
    }

    #region Special Skill Spritlib

    /// <summary>
    /// Base for every special-skill sequence: a state machine that Update moves on by one step per
    /// call. It moves the card up, shows a magic circle for the card's attribute, summons the large
    /// character image, runs the subclass's Action until that reports done, and returns the card to
    /// its deck slot. Subclasses override the virtual steps for camera, positions and timing, and
    /// must supply SetupAction and Action. IsEnd turns true once Finish is reached.
    /// </summary>
    private abstract class SpecialSkill_Base
    {
        protected enum State
        {
            Init,
            MoveCard,
            Mahoujin,
            Summon,
            Attack,
            AttackBoost,
            Return,
            ReturnDeck,
            ReturnWait,
            Finish
        }

        protected State _state;
        protected readonly Card pa;

        /// <summary>
        /// One timer shared by every state; each setup or transition reloads it, and the update for
        /// the current state counts it down by Time.deltaTime.
        /// </summary>
        protected float _counter;

        protected SpecialSkill_Base(Card card)
        {
            pa = card;
        }

        protected virtual void MoveCardStart()
        {
            MoveCardStart(0.0f, 0.3f, new Vector3(0f, 2120f, 0f));
        }

        /// <summary>
        /// Moves the card, shrinks it to a quarter and spins it 360 degrees on z. The move uses the
        /// given delay and time, while the scale and spin always take 0.3 s. The wait is set to
        /// delay plus time, so (0.5, 0.5) waits 1 s before UpdateMoveCard acts.
        /// </summary>
        protected virtual void MoveCardStart(float delay, float time, Vector3 endPos)
        {
            iTween.MoveTo(pa.cardObject.gameObject, iTween.Hash("position", endPos, "delay", delay, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
            iTween.ScaleTo(pa.cardObject.gameObject, iTween.Hash("scale", new Vector3(0.25f, 0.25f, 0.25f), "delay", delay, "time", 0.3f, "easetype", iTween.EaseType.linear));
            iTween.RotateAdd(pa.cardObject.gameObject, iTween.Hash("z", 360f, "delay", delay, "time", 0.3f, "easetype", iTween.EaseType.linear));

            _counter = delay + time;
        }

        /// <summary>
        /// When the move wait runs out, hides the card body, replaces any previous magic circle
        /// with the prefab chosen by the card's attr, places it and tilts it 90 degrees about x,
        /// then enters Mahoujin with a 0.5 s wait.
        /// </summary>
        protected virtual void UpdateMoveCard()
        {
            _counter -= Time.deltaTime;
            // 魔法陣の準備を始める
            if (_counter <= 0.0f)
            {
                _counter = 0.5f;

                Utils.DeactivateChildren(pa.CardBody.gameObject, false);

                // 属性に対応した魔法陣のエフェクト
                if (pa.mahoujinEffect != null)
                {
                    UnityEngine.Object.Destroy(pa.mahoujinEffect.gameObject);
                    pa.mahoujinEffect = null;
                }
                switch (pa.param.attr)
                {
                    case 0:
                        pa.mahoujinEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinFire"));
                        break;
                    case 1:
                        pa.mahoujinEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinWater"));
                        break;
                    case 2:
                        pa.mahoujinEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinThunder"));
                        break;
                }
                pa.mahoujinEffect.transform.position = GetMahoujinPos();
                pa.mahoujinEffect.transform.rotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
                pa.mahoujinEffect.transform.localScale = new Vector3(0.035f, 0.035f, 0.035f);

                pa.state = Card.State.SpecialSkill;
                _state = State.Mahoujin;
            }
        }

        /// <summary>
        /// Default camera move: tilts the camera to 60 degrees on x and moves it to a fixed local
        /// position over 0.3 s; subclasses replace this with their own shot.
        /// </summary>
        protected virtual void MoveCameraStart()
        {
            iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("x", 60, "islocal", true, "time", 0.3f));
            iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("position", new Vector3(0f, 8.0f, -15.3f), "islocal", true, "time", 0.3f));
        }

        protected virtual void MoveWindowStart()
        {
            MoveWindowStart(false);
        }

        /// <summary>
        /// is_attack is passed straight to QuizManager.MoveWindowForSpecialSkill; the attack
        /// variant passes true.
        /// </summary>
        protected void MoveWindowStart(bool is_attack)
        {
            // 画面を全画面に広げて暗くする
            EL_Singleton<QuizManager>.GetInstance().MoveWindowForSpecialSkill(is_attack);
        }

        protected virtual Vector3 GetMahoujinPos()
        {
            return new Vector3(0.0f, -0.7f, -8.0f);
        }

        /// <summary>
        /// Empty by default; SetupSummon calls it after the character appears, so subclasses can
        /// position the character there.
        /// </summary>
        protected virtual void SetupCharaBigPos()
        {
        }

        /// <summary>
        /// Plays the "in2" appearance, lets the subclass place the character, then waits 0.3 s in
        /// Summon before the action starts.
        /// </summary>
        protected virtual void SetupSummon()
        {
            pa.AppearCharaSSkill("in2");
            SetupCharaBigPos();
            _state = State.Summon;
            _counter = 0.3f;
        }

        /// <summary>
        /// When the summon wait ends, SetupAction prepares the subclass action and the state moves
        /// to Attack, where Action is polled.
        /// </summary>
        protected virtual void UpdateSummon()
        {
            _counter -= Time.deltaTime;
            if (_counter <= 0.0f)
            {
                SetupAction();
                _state = State.Attack;
            }
        }

        /// <summary>
        /// Leaves _counter untouched, so once Attack has run it to zero or below, UpdateReturn goes
        /// on to SetupReturnDeck at its next call unless an override sets a new wait.
        /// </summary>
        protected virtual void SetupReturn()
        {
            _state = State.Return;
        }

        protected virtual void UpdateReturn()
        {
            _counter -= Time.deltaTime;
            if (_counter <= 0.0f)
            {
                SetupReturnDeck();
            }
        }

        protected virtual void SetupReturnDeck()
        {
            SetupReturnDeck(true);
        }

        /// <summary>
        /// Sends the card back. It optionally plays "out" on the large character, shows the card
        /// body again, shows the SSRare card effect only for rarity 9 or higher, and shows the
        /// character children. It then tweens the card back to _posBackup2 at full scale over 0.3
        /// s, and ReturnDeck waits the same 0.3 s.
        /// </summary>
        protected void SetupReturnDeck(bool is_anime)
        {
            if (is_anime)
            {
                pa.CardCharaBig.animation.Play("out");
            }
            Utils.DeactivateChildren(pa.CardBody.gameObject, true);

            // SSRare以上は演出にSSRareカードエフェクトを表示させる。
            if (pa.param.rarity >= 9)
            {
                pa.ssCardEffect.gameObject.SetActive(true);
            }
            else
            {
                pa.ssCardEffect.gameObject.SetActive(false);
            }
            Utils.DeactivateChildren(pa.CardChara, true);

            // islocal is true because _posBackup2 holds a local position, while MoveCardStart
            // moves the card in world space.
            iTween.MoveTo(pa.cardObject.gameObject, iTween.Hash("position", _posBackup2, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
            iTween.ScaleTo(pa.cardObject.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.linear));

            _counter = 0.3f;
            _state = State.ReturnDeck;
        }

        /// <summary>
        /// Local position of the card, taken in Init on the first Update, which SetupReturnDeck
        /// uses to put the card back.
        /// </summary>
        protected Vector3 _posBackup2 = Vector3.zero;

        /// <summary>
        /// Moves the sequence on by one step. Init runs once and saves the position before the move
        /// tweens start; calls made after Finish do nothing.
        /// </summary>
        public void Update()
        {
            switch (_state)
            {
                case State.Init:
                    // _posBackup2にcardObjectの現在位置を保存する。
                    _posBackup2 = new Vector3(pa.cardObject.transform.localPosition.x, pa.cardObject.transform.localPosition.y, pa.cardObject.transform.localPosition.z);
                    MoveWindowStart();
                    MoveCardStart();
                    MoveCameraStart();
                    _state = State.MoveCard;
                    break;
                case State.MoveCard:
                    UpdateMoveCard();
                    break;

                case State.Mahoujin:
                    _counter -= Time.deltaTime;
                    if (_counter <= 0.0f)
                    {
                        // 召喚開始
                        SetupSummon();
                    }
                    break;

                case State.Summon:
                    UpdateSummon();
                    break;

                // Action is called on every update in Attack, and the shared timer only counts
                // down once Action returns true, so any wait left in _counter starts after the
                // action is done.
                case State.Attack:
                    if (Action())
                    {
                        _counter -= Time.deltaTime;
                        if (_counter <= 0.0f)
                        {
                            SetupReturn();
                        }
                    }
                    break;

                case State.Return:
                    UpdateReturn();
                    break;

                // After the return tween, Cleanup runs before OnReturn, and then the sequence
                // finishes.
                case State.ReturnDeck:
                    _counter -= Time.deltaTime;
                    if (_counter <= 0.0f)
                    {
                        Cleanup();
                        OnReturn();
                        _state = State.Finish;
                    }
                    break;

                // ReturnWait uses a strict less-than and calls Cleanup, but not OnReturn, before
                // finishing.
                case State.ReturnWait:
                    _counter -= Time.deltaTime;
                    if (_counter < 0.0f)
                    {
                        Cleanup();
                        _state = State.Finish;
                    }
                    break;

                case State.Finish:
                    break;
            }
        }

        public bool IsEnd()
        {
            return (_state == State.Finish);
        }

        protected abstract void SetupAction();

        protected abstract bool Action();

        protected virtual void Cleanup()
        {
        }

        protected virtual void OnReturn()
        {
        }

        /// <summary>
        /// Returns false here; subclasses may override it to return true.
        /// </summary>
        public virtual bool IsNeedFixCameraPosition()
        {
            return false;
        }
    }

    private partial class SpecialSkill_Attack : SpecialSkill_Base
    {
        /// <summary>
        /// Selects which of three shots the attack uses. It also indexes the position, angle and
        /// rotation arrays in this class, so each of those arrays keeps one entry per value, in the
        /// enum's order.
        /// </summary>
        private CameraType _cameraType;

        // カメラを少しズームさせるのに使用する簡易な処理
        private float guiCameraDefaultSize;

        /// <summary>
        /// An Attack-type skill on a card of rarity exactly 9 gets the SSRare shot; every other
        /// case picks Right or Left with equal chance, because Random.Range(0, 2) on ints returns 0
        /// or 1.
        /// </summary>
        public SpecialSkill_Attack(Card card)
            : base(card)
        {
            if (card.GetSpecialSkillType() == SkillData.Type.Attack)
            {
                if (card.param.rarity == 9)
                {
                    _cameraType = CameraType.SSRare;
                }
                else
                {
                    _cameraType = (UnityEngine.Random.Range(0, 2) == 0) ? CameraType.Right : CameraType.Left;
                }
            }
            else
            {
                _cameraType = (UnityEngine.Random.Range(0, 2) == 0) ? CameraType.Right : CameraType.Left;
            }
        }

        protected override void MoveWindowStart()
        {
            MoveWindowStart(true);
        }

        /// <summary>
        /// Every shot uses a 0.5 s delay and a 0.5 s move, so the magic circle step starts 1 s
        /// later; only the end position differs.
        /// </summary>
        protected override void MoveCardStart()
        {
            switch (_cameraType)
            {
                case CameraType.Right:
                    MoveCardStart(0.5f, 0.5f, new Vector3(-90f, 1860f, -100f));
                    break;
                case CameraType.Left:
                    MoveCardStart(0.5f, 0.5f, new Vector3(60f, 1760f, -100f));
                    break;
                case CameraType.SSRare:
                    MoveCardStart(0.5f, 0.5f, new Vector3(-32f, 1930f, -100f));
                    break;
            }
        }

        /// <summary>
        /// Moves and turns the battle camera over 1.5 s with exponential easing and turns the
        /// enemies to match, with all values picked by _cameraType.
        /// </summary>
        protected override void MoveCameraStart()
        {
            float time = 1.5f;
            Vector3[] pos = new Vector3[]
            {
                new Vector3(8.0f, 5.0f, -7.0f),
                new Vector3(-7.0f, 3.0f, -7.47f),
                new Vector3(5f, -1.8f, -16.0f)
            };
            Vector3[] eulerAngles = new Vector3[]
            {
                new Vector3(30.0f, -50.0f, 0.0f),
                new Vector3(13.8f, 44.69f, 0.0f),
                new Vector3(5.0f, 343f, 20.0f)
            };

            float[] enemyRot = new float[]
            {
                -28.0f,
                50f,
                346f
            };

            var easeType = iTween.EaseType.easeInOutExpo;

            iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("position", pos[(int)_cameraType], "time", time, "easetype", easeType));
            iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("rotation", eulerAngles[(int)_cameraType], "time", time, "easetype", easeType));
            EL_Singleton<EnemyManager>.GetInstance().RotateEnemy(enemyRot[(int)_cameraType], 1.5f, easeType);

            // SSRareの場合カメラが処刑ショットのように視野にスパッとズームするので、カメラ速度維持するため全体の暗さと背景を暗くして黒背景
            if (_cameraType == CameraType.SSRare)
            {
                // SSRare処刑ショット用、背景を落とす。そのためターゲット地点を判別しカメラを横にズームする
                iTween.ValueTo(pa.gameObject, iTween.Hash("from", EL_Singleton<GameManager>.GetInstance().defaultMulBGColor, "to", new Color(0.0f, 0.0f, 0.0f), "time", 0.3f,
                                                          "onupdate", "OnUpdateSendMulBGColor"));

                // 処刑ショットのように処刑するSSRareの時はGUICameraSizeも調整してビューをズームする
                guiCameraDefaultSize = EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera.orthographicSize;
                // Shrinking the orthographic size zooms the GUI view in: a size of 5 goes to 2.4
                // over 0.5 s. The values are delivered through named callbacks on the card's
                // GameObject.
                iTween.ValueTo(pa.gameObject, iTween.Hash("from", guiCameraDefaultSize, "to", guiCameraDefaultSize * 0.48f, "time", 0.5f,
                                                          "easetype", iTween.EaseType.easeInQuad,
                                                          "onupdate", "OnUpdateUICameraRemove"));
            }
        }

        /// <summary>
        /// For SSRare this repeats the base magic circle step but tilts the circle 75 degrees on x
        /// instead of 90; the other shots use the base version.
        /// </summary>
        protected override void UpdateMoveCard()
        {
            if (_cameraType != CameraType.SSRare)
            {
                base.UpdateMoveCard();
            }
            else
            {
                _counter -= Time.deltaTime;

                // 魔法陣の準備を始める
                if (_counter <= 0.0f)
                {
                    _counter = 0.5f;

                    Utils.DeactivateChildren(pa.CardBody.gameObject, false);

                    // 属性に対応した魔法陣のエフェクト
                    if (pa.mahoujinEffect != null)
                    {
                        UnityEngine.Object.Destroy(pa.mahoujinEffect.gameObject);
                        pa.mahoujinEffect = null;
                    }
                    switch (pa.param.attr)
                    {
                        case 0:
                            pa.mahoujinEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinFire"));
                            break;
                        case 1:
                            pa.mahoujinEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinWater"));
                            break;
                        case 2:
                            pa.mahoujinEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinThunder"));
                            break;
                    }
                    pa.mahoujinEffect.transform.position = GetMahoujinPos();
                    pa.mahoujinEffect.transform.rotation = Quaternion.Euler(new Vector3(75f, 0f, 0f));
                    pa.mahoujinEffect.transform.localScale = new Vector3(0.035f, 0.035f, 0.035f);

                    pa.state = Card.State.SpecialSkill;
                    _state = State.Mahoujin;
                }
            }
        }

        /// <summary>
        /// Magic circle position for each shot, indexed the same way as the camera arrays.
        /// </summary>
        protected override Vector3 GetMahoujinPos()
        {
            Vector3[] pos = new Vector3[]
            {
                new Vector3(2.0f, -0.7f, -3.5f),
                new Vector3(-1.11f, -0.775f, -3.05f),
                new Vector3(4.0f, -2.7f, -13.0f)
            };
            return pos[(int)_cameraType];
        }

        /// <summary>
        /// Places the large character for the shot at 1.5 scale. For SSRare it resets the multiply
        /// colour to its default, completes any tween still running on the card object, then fades
        /// the add colour from white back to its default.
        /// </summary>
        protected override void SetupCharaBigPos()
        {
            Vector3[] pos = new Vector3[]
            {
                new Vector3(2.0f, 0.0f, -3.5f),
                new Vector3(0.25f, -1.0f, -2.0f),
                new Vector3(3.7f, -2.5f, -11.9f)
            };
            pa.CardCharaBig.transform.position = pos[(int)_cameraType];
            pa.CardCharaBig.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

            // SSRare
            if (_cameraType == CameraType.SSRare)
            {
                // SSRare処刑ショット用に背景色を調整
                EL_Singleton<GameManager>.GetInstance().mulBGColor = EL_Singleton<GameManager>.GetInstance().defaultMulBGColor;
                iTween.Complete(pa.gameObject);
                iTween.ValueTo(pa.gameObject, iTween.Hash("from", new Color(1f, 1f, 1f), "to", EL_Singleton<GameManager>.GetInstance().defaultAddBGColor, "time", 0.3f,
                                "onupdate", "OnUpdateSendAddBGColor",
                                "oncomplete", "OnCompleteSendDefaultAddBGColor"));
            }
        }

        /// <summary>
        /// For SSRare, after the base summon it enables BattleCameraRotateXY on the character and
        /// stretches the summon wait to 1 s. It also swings the camera to a fixed point facing the
        /// target, with both tweens starting after 0.3 s and taking 0.5 s.
        /// </summary>
        protected override void SetupSummon()
        {
            base.SetupSummon();

            // SSRareの場合だけ、キャラに回転効果後、カメラが固定のままだと視点が固定なのでターゲットにキャラがめり込む。
            // そこで、回転後、SSRareカード範囲でターゲットにカメラを回転させる。
            if (_cameraType == CameraType.SSRare)
            {
                pa.CardCharaBig.GetComponent<BattleCameraRotateXY>().enabled = true;
                _counter = 1f;

                Vector3 targetPos = new Vector3(2.8f, 3.32f, -7.02f);
                iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("position", targetPos, "delay", 0.3f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad));

                // 実際のターゲットを算出
                Enemy target = null;
                // Target 3 aims at the first enemy in the list that is not dead; other targets use
                // GetFinalTarget. When no target is found the camera still moves but keeps its
                // rotation.
                if (pa.param.spSkillData.target == 3)
                {
                    foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys)
                    {
                        if (enemy.IsDead() == false)
                        {
                            target = enemy;
                            break;
                        }
                    }
                }
                else
                {
                    target = pa.GetFinalTarget();
                }

                if (target != null)
                {
                    // ターゲットに目が向くようカメラのrotation.yを調整
                    Vector3 rot = Quaternion.LookRotation(target.transform.position - targetPos).eulerAngles;
                    rot.z = 10f;

                    iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("rotation", rot, "delay", 0.3f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad));
                }
            }
        }

        /// <summary>
        /// SSRare waits out the 1 s set in SetupSummon, with a strict less-than, before SetupAction
        /// and the Attack state; other shots use the base 0.3 s wait.
        /// </summary>
        protected override void UpdateSummon()
        {
            if (_cameraType != CameraType.SSRare)
            {
                base.UpdateSummon();
            }
            else
            {
                _counter -= Time.deltaTime;

                // SSRareの場合だけイラスト回転から再度待ってから攻撃ステート
                if (_counter < 0.0f)
                {
                    SetupAction();
                    _state = State.Attack;
                }
            }
        }
    }
    #endregion
}
