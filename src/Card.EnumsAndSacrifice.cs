/*
 * Defines the card state, attack type, buff and poison enums, and two special-skill classes that
 * run as per-frame state machines through their Action method. Each skill steps an AttackState
 * enum through timed phases, using attackCounter as a countdown reduced by Time.deltaTime. Action
 * returns true only once the Finished phase is reached. The first skill moves the battle camera
 * toward pa.GetFinalTarget(), attacks, then applies damage through pa.AddDamage and spawns a blood
 * effect while fading the smoke. The second picks a random camera type in its constructor, and
 * that type indexes its camera, magic-circle and portrait tables. Both destroy their smoke object
 * in OnReturn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public partial class Card : Character
{
    public enum State
    {
        Idle,
        Summon,		// 移動
        Line,
        Attack,
        Return,
        AnswerSkill,
        Mahoujin,
        Active,
        GenreLine,
        Lines,
        SpecialSkill,
        Resurrection,	// 死者蘇生
        Damage,			// ダメージ表示 (2014.7.10 追加)
        #region  Defaults
        /// <summary>
        /// Placed last, so its value (13) equals the number of states above it.
        /// </summary>
        Max,
        #endregion
    };

    /// <summary>
    /// 攻撃タイプ
    /// </summary>
    public enum AttackType
    {
        Single,             // 単数攻撃
        All,                // 全体攻撃
        Rush,               // 連撃
        AttributeCritical,  // 属性クリティカル
        Absorption,         // 吸収
        BreedCritical,      // 種族クリティカル
        AttributeCriticalRush, // 属性クリティカル＆連撃追撃
        #region  Defaults
        /// <summary>
        /// Placed last, so its value (7) equals the number of attack types above it.
        /// </summary>
        Max,
        #endregion
    }

    /// <summary>
    /// バフ（状態異常）の種類
    /// </summary>
    public enum BuffType
    {
        AttackBoost,	//攻撃力アップ 
        Guard,			//ガード
        WeakenAttribute,//属性有利反転
        Stun,			//スタン
        SkillStun,		//スキル封じ
        Provoking,		//挑発
        Regeneration,	//リジェネレーション
        Poison,			//毒
        Quick, 			//クイック状態
    };

    /// <summary>
    /// 毒の属性（属性ビット 0-7 の外）
    /// </summary>
    public enum PoisonAttribute
    {
        Trap = 8,		//罠
    }

    #region SpecialSkill_PartyHPReduceAttack

    private partial class SpecialSkill_PartyHPReduceAttack : Card.SpecialSkill_Base
    {
        /// <summary>
        /// Phases run strictly in declaration order because ForwardAttackState just adds one to the
        /// current value, so reordering or inserting members changes the sequence.
        /// </summary>
        enum AttackState
        {
            None,
            ZoomCamera,
            Attack,
            AttackWait,
            Damage,
            DamageWait,
            Finished,
        }

        /// <summary>
        /// Called once per frame. It returns false while the effect runs and true once Finished is
        /// reached, and it keeps returning true on later calls because nothing advances past
        /// Finished.
        /// </summary>
        protected override bool Action()
        {
            bool ret = false;

            switch (attackState)
            {
                case AttackState.None:
                    // None waits out whatever attackCounter already holds before the camera move
                    // starts.
                    attackCounter -= Time.deltaTime;
                    if (attackCounter <= 0.0f)
                    {
                        ForwardAttackState();
                    }
                    break;
                case AttackState.ZoomCamera:
                    // The same 0.4 s is both the camera tween time and the countdown the Attack
                    // phase waits on, so the hit lands as the camera move ends.
                    attackCounter = 0.4f;

                    {
                        Enemy targetEnemy = pa.GetFinalTarget();
                        Vector3 dir = targetEnemy.transform.position;
                        // Backs the point 5 units along the target's negative forward axis, so the
                        // camera stops in front of the enemy rather than inside it.
                        dir += targetEnemy.transform.forward * -5.0f;

                        Hashtable ht = iTween.Hash("position", dir, "time", attackCounter, "easetype", iTween.EaseType.easeInOutExpo);

                        GameObject cameraObj = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject;
                        iTween.MoveTo(cameraObj, ht);
                    }
                    // This phase lasts a single frame: the tween is started once and the phase
                    // advances immediately.
                    ForwardAttackState();
                    break;

                case AttackState.Attack:
                    attackCounter -= Time.deltaTime;
                    if (attackCounter <= 0.0f)
                    {
                        this.Attack();

                        // Wait used by AttackWait before the damage phase.
                        attackCounter = 1.5f;
                        ForwardAttackState();
                    }
                    break;
                case AttackState.AttackWait:
                    attackCounter -= Time.deltaTime;
                    if (attackCounter <= 0.0f)
                    {
                        ForwardAttackState();
                    }
                    break;
                case AttackState.Damage:
                    {
                        // Countdown for DamageWait, set here because the Damage phase itself runs
                        // for only one frame.
                        attackCounter = 0.3f;

                        int reduceParam = 0;
                        // param2 picks the mode: 1 takes param3 percent of health, truncated
                        // (health 1000 with param3 20 gives 200); 2 uses param3 as a fixed amount;
                        // any other value leaves 0.
                        if( pa.param.spSkillData.param2 == 1 ) {           // 割合減少
                            reduceParam = (int)((int)pa.param.health * (pa.param.spSkillData.param3 / 100.0f));
                        } else if( pa.param.spSkillData.param2 == 2 ) {    // 固定値減少
                            reduceParam = (int)pa.param.spSkillData.param3;
                        }

                        // The damage is applied with pa's own attribute from GetAttr.
                        pa.AddDamage(pa.GetAttr(), reduceParam, true, false);

                        pa.ShowDamageOnCardBody(reduceParam);
                        // Set after AddDamage and ShowDamageOnCardBody, so the state ends as
                        // SpecialSkill regardless of what those calls set.
                        pa.state = Card.State.SpecialSkill;

                        // 血しぶき関連
                        GameObject blood = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_hp_reduce_attack_blood"));
                        // Parented with local transforms, so the blood follows CardCharaBig.
                        blood.transform.parent = pa.CardCharaBig.transform;
                        blood.transform.localRotation = Quaternion.identity;
                        blood.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        blood.transform.localPosition = new Vector3(0.0f, 0.5f, -0.1f);

                        // 煙を消す
                        iTween.ColorTo(smoke, iTween.Hash("alpha", 0.0f, "time", 0.5f, "namedcolorvalue", "_Color"));

                        ForwardAttackState();
                    }
                    break;
                case AttackState.DamageWait:
                    attackCounter -= Time.deltaTime;
                    if (attackCounter <= 0.0f)
                    {
                        ForwardAttackState();
                    }
                    break;
                case AttackState.Finished:
                    ret = true;
                    break;
            }

            return ret;
        }

        protected override void OnReturn()
        {
            UnityEngine.Object.Destroy(smoke);
        }

        protected override void SetupReturnDeck()
        {
            SetupReturnDeck(true);

            // Tweens a value from the enlarged size (guiCameraDefaultSize times m_ssRareOrtho)
            // back to guiCameraDefaultSize over 0.5 s. iTween calls OnUpdateUICameraRemove by name
            // with each value on pa's GameObject.
            iTween.ValueTo(pa.gameObject, iTween.Hash("from", guiCameraDefaultSize * this.m_ssRareOrtho,
                                                      "to", guiCameraDefaultSize,
                                                      "time", 0.5f,
                                                      "easetype", iTween.EaseType.easeOutQuad,
                                                      "onupdate", "OnUpdateUICameraRemove"));
        }

        public override bool IsNeedFixCameraPosition()
        {
            return true;
        }

        private void ForwardAttackState()
        {
            // There is no bounds check here; the Finished phase never calls this, which keeps the
            // value inside the enum.
            this.attackState = (AttackState)((int)this.attackState + 1);
        }
    }

    #endregion SpecialSkill_PartyHPReduceAttack

    #region SpecialSkill_Sacrifice

    private class SpecialSkill_Sacrifice : Card.SpecialSkill_Base
    {
        /// <summary>
        /// Unlike the other skill there is no camera phase, and the Damage phase calls
        /// DeckManager.SacrificeDamage_us instead of computing the amount itself.
        /// </summary>
        enum AttackState
        {
            None,
            Attack,
            AttackWait,
            Damage,
            DamageWait,
            Finished,
        }

        /// <summary>
        /// カメラ撮影タイプ(new)
        /// </summary>
        enum CameraType
        {
            /// <summary>
            /// 通常
            /// </summary>
            Normal,
            /// <summary>
            /// あおり
            /// </summary>
            Front,
            /// <summary>
            /// とび
            /// </summary>
            Jump,
            Max,
        }

        /// <summary>
        /// Indexes the three-entry position and rotation tables below, so its value must stay below
        /// Max.
        /// </summary>
        private CameraType _cameraType;

        private AttackState attackState;

        private GameObject smoke;

        /// <summary>
        /// Only a default, because SetupAction overwrites it with 0.25.
        /// </summary>
        private float attackCounter = 0.5f;		// 初回待機時間

        public SpecialSkill_Sacrifice(Card card) : base(card)
        {
            // Unity's integer Random.Range excludes the upper bound, so this yields Normal or
            // Front.
            _cameraType = (CameraType)UnityEngine.Random.Range(0, 2);
        }

        protected override void MoveWindowStart()
        {
            MoveWindowStart(true);
        }

        protected override void MoveCardStart()
        {
            // Only Normal and Front move the card; any other type leaves it where it is.
            switch (_cameraType)
            {
                case SpecialSkill_Sacrifice.CameraType.Normal:
                    MoveCardStart(0.5f, 0.5f, new Vector3(-90.0f, 1860.0f, -100.0f));
                    break;
                case SpecialSkill_Sacrifice.CameraType.Front:
                    MoveCardStart(0.5f, 0.5f, new Vector3(60.0f, 1760.0f, -100.0f));
                    break;
            }
        }

        protected override void MoveCameraStart()
        {
            float cameraMoveTime = 1.5f;

            // Entries in each table line up with Normal, Front and Jump, and Normal and Jump share
            // the same camera pose.
            Vector3[] cameraPos = { new Vector3(8.0f, 5.0f, -7.0f), new Vector3(-7.0f, 3.0f, -7.47f), new Vector3(8.0f, 5.0f, -7.0f), };
            Vector3[] cameraRot = { new Vector3(30.0f, -50.0f, 0.0f), new Vector3(13.8f, 44.69f, 0.0f), new Vector3(30.0f, -50.0f, 0.0f), };
            float[] enemyRot = { -28.0f, 50.0f, 36.0f, };
            var easeType = iTween.EaseType.easeInOutExpo;

            // カメラ位置セット
            iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("position", cameraPos[(int)_cameraType], "time", cameraMoveTime, "easetype", easeType));
            iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("rotation", cameraRot[(int)_cameraType], "time", cameraMoveTime, "easetype", easeType));
            // The enemies turn over the same 1.5 s and easing as the camera.
            EL_Singleton<EnemyManager>.GetInstance().RotateEnemy(enemyRot[(int)_cameraType], 1.5f, easeType);
        }

        protected override Vector3 GetMahoujinPos()
        {
            Vector3[] mahoujinPos = { new Vector3(2.0f, -0.7f, -3.5f), new Vector3(-1.11f, -0.775f, -3.05f), new Vector3(2.0f, -0.7f, -3.5f), };
            return mahoujinPos[(int)_cameraType];
        }

        protected override void SetupCharaBigPos()
        {
            Vector3[] charaBigPos = { new Vector3(2.0f, 0.0f, -3.5f), new Vector3(0.25f, -1.0f, -2.0f), new Vector3(2.0f, -0.7f, -3.5f), };

            pa.CardCharaBig.transform.position = charaBigPos[(int)_cameraType];
            // Copies the camera rotation so the portrait faces the camera squarely.
            pa.CardCharaBig.transform.rotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation;
            pa.CardCharaBig.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        }

        protected override void SetupAction()
        {
            smoke = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_hp_reduce_attack"));
            smoke.transform.parent = pa.CardCharaBig.transform;
            smoke.transform.localRotation = Quaternion.identity;
            smoke.transform.localScale = new Vector3(0.1f, 0.03f, 1.0f);
            smoke.transform.localPosition = new Vector3(0.0f, -1.0f, -0.1f);

            this._counter = 1.0f;
            attackCounter = 0.25f;		// 演出開始待機(ずれ対策)
            // ColorFrom starts the smoke fully transparent and fades it to its material colour
            // over 0.5 s.
            iTween.ColorFrom(smoke, iTween.Hash("alpha", 0.0f, "time", 0.5f, "namedcolorvalue", "_Color"));
        }

        /// <summary>
        /// Builds the skill's attack values and passes them to EnemyManager, which sets up the hit
        /// on one enemy or on all of them.
        /// </summary>
        private void Attack()
        {
            int attack = 0;
            float attackup = 0.0f;
            int attackdowncount = 0;

            // Starts from the buff values that pa.GetAttackUpBuff returns, and paramType 1 adds to
            // them.
            pa.GetAttackUpBuff(out attackup, out attackdowncount);


            if (pa.param.spSkillData.paramType == 1)
            {
                attack = (int)pa.param.attack;
                // param is a percentage of the base attack: 150 adds 0.5 to attackup, 100 adds
                // nothing and 80 subtracts 0.2.
                attackup += (pa.param.spSkillData.param - 100) / 100.0f;
            }
            else if (pa.param.spSkillData.paramType == 2)
            {		// 固定値
                // Any other paramType leaves attack at 0.
                attack = pa.param.spSkillData.param;
            }

            // The first nonzero flag wins, in the order fire, water, thunder; with none set, attr
            // stays 0, the same as fire.
            int attr = 0;
            if (pa.param.spSkillData.fire != 0)
            {
                attr = 0;
            }
            else if (pa.param.spSkillData.water != 0)
            {
                attr = 1;
            }
            else if (pa.param.spSkillData.thunder != 0)
            {
                attr = 2;
            }

            // target 3 hits every enemy; any other value sets targetCount to 1 and hits
            // pa.GetFinalTarget().
            if (pa.param.spSkillData.target == 3)
            {
                EL_Singleton<EnemyManager>.GetInstance().SetupSpecialSkillAttackAll(
                    pa,
                    attr, attack, attackup, attackdowncount,
                    pa.param.spSkillData.param, pa.param.spSkillData.param2, (SkillData.Type)pa.param.spSkillData.type,
                    Enemy.Damage.EffectType.Claw
                );
            }
            else
            {
                pa.targetCount = 1;
                Enemy targetEnemy = pa.GetFinalTarget();

                EL_Singleton<EnemyManager>.GetInstance().SetupSpecialSkillAttackSingle(
                    pa,
                    targetEnemy,
                    attr, attack, attackup, attackdowncount,
                    pa.param.spSkillData.param, pa.param.spSkillData.param2, (SkillData.Type)pa.param.spSkillData.type,
                    Enemy.Damage.EffectType.Claw
                );
            }
        }

        /// <summary>
        /// スペシャルスキル挙動 "Sacrifice"
        /// </summary>
        /// <returns></returns>
        protected override bool Action()
        {
            // The countdown is checked before it is reduced, so a phase changes on the frame after
            // attackCounter reaches zero. Untimed phases advance one per frame because the counter
            // is held at 0. From SetupAction's 0.25 s the order is None, Attack, a 1.5 s wait,
            // AttackWait, Damage, a 0.3 s wait, DamageWait, then Finished.
            bool counterend = false;
            bool finished = false;

            // 追加演出が遅れる問題対策
            if (attackCounter <= 0.0f)
            {
                counterend = true;
                // Clamped so a negative overshoot is not kept; timed phases then overwrite it with
                // their own wait.
                attackCounter = 0.0f;
            }
            else
            {
                attackCounter -= Time.deltaTime;
            }

            if (counterend)
            {
                switch (attackState)
                {
                    case AttackState.None:
                        attackState = AttackState.Attack;
                        break;
                    case AttackState.Attack:
                        this.Attack();
                        attackState = AttackState.AttackWait;
                        attackCounter = 1.5f;
                        break;
                    case AttackState.AttackWait:
                        attackState = AttackState.Damage;
                        break;
                    case AttackState.Damage:
                        attackState = AttackState.DamageWait;
                        attackCounter = 0.3f;
                        iTween.ColorTo(smoke, iTween.Hash("alpha", 0.0f, "time", 0.5f, "namedcolorvalue", "_Color"));

                        // The damage step runs in the same frame that the smoke fade begins.
                        EL_Singleton<DeckManager>.GetInstance().SacrificeDamage_us(pa, true);

                        break;
                    case AttackState.DamageWait:
                        attackState = AttackState.Finished;
                        break;
                    case AttackState.Finished:
                        finished = true;
                        break;
                }

            }


            return finished;
        }

        protected override void OnReturn()
        {
            UnityEngine.Object.Destroy(smoke);
        }
    }

    #endregion SpecialSkill_Sacrifice

    #region CheckNearEnemyList

    /// <summary>
    /// A delegate whose return type is its own type, so a call yields another Check; the list is
    /// passed by ref, so a callee can replace the list itself and not only its contents.
    /// </summary>
    private delegate Check Check(ref List<Enemy> list);

    #endregion CheckNearEnemyList
}

/// <summary>
/// Pairs a card with an awake-skill type; both fields are public and unset until assigned.
/// </summary>
public class AwakeSkillExecInfo
{
    public Card card;

    public SkillData.AwakeType type;
}
