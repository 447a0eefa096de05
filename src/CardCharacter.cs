/*
 * Runs one player card in battle. SetUserDeckData binds deck data to the card's textures, frames
 * and HP bar; most other methods read param without a null check, so it must run first. A touch
 * passes through OnButtonPressed, OnButtonMoved and OnButtonReleased, and Update forces a release
 * if the pointer stays off the card for over a second. Dropping the card on an enemy sets
 * manualTarget, which OnSetupTargetLine, when run as a coroutine, redraws as a target line every
 * 2.5 seconds. Update also runs a state machine: Mahoujin and Summon lead to SetupAttack, Line and
 * Lines count down attack rounds as balls finish, Return animates the big character away, and
 * SpecialSkill drives a skill object until it ends. Buff turns are decremented once per turn in
 * FirstUpdateByTurn, and Update removes expired buffs and cycles their icons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Card
/// Character の派生クラス。
/// SetUserDeckData より呼ばれた場合にのみ、機能する。
/// </summary>
[System.Serializable()]
public partial class Card : Character
{
    private const float LINE_TEST = 0.5f;

    //カード選択時、エフェクト発動までの時間
    private const float CallInfoTime = 0.5f;   

    //戦闘中一時的に取得するカード属性
    private const int GUARD_FIRE = 1;
    /// <summary>
    /// The three values are separate bits, so attributes can be OR-ed together; fire plus thunder
    /// gives 1 | 4 = 5.
    /// </summary>
    private const int GUARD_WATER = 2;
    private const int GUARD_THUNDER = 4;

    public exSprite CardBody;
    public GameObject CardChara;
    public GameObject CardHP;
    public exSprite CardHPBG;   // キャラクターHPゲージの下地
    public GameObject CardCharaBig;
    public GameObject CardCharaBigTex;
    public GameObject cardObject;
    public exSprite CardBg;
    public exSprite ssCardEffect;
    public Ball ball;
    private int index; // 何番目の敵か格納用

    private bool _isValidAnswerSkill;
    public bool IsValidAnswerSkill 
    { 
        // True only when the per-turn flag is set and the deck data carries an answer skill;
        // FirstUpdateByTurn clears the flag at the start of each turn.
        get { return _isValidAnswerSkill && param.answerSkillData != null; } 
    }
    public int baseAttack;
    public float attackUpPercentageAS = 0;    //アンサースキルによる攻撃UP
    public float attackUpPercentageSS = 0;    //スペシャルアンサースキルによる攻撃UP
    public int attackUpValueAS = 0;      //アンサースキルによる攻撃UP(固定値)
    public int attackUpValueSS = 0;      //スペシャルアンサースキルによる攻撃UP(固定値)
    /// <summary>
    /// Filled once in Awake with a random value and never changed in this class.
    /// </summary>
    public int attackSeed;      //攻撃乱数誤差を固定するためのシード値

    /// <summary>
    /// Card position recorded at setup and again when a press is accepted; release compares against
    /// it to tell a tap from a drag, and a pause replays a release at it.
    /// </summary>
    private Vector3 pos_bk;

    private AttackType _attackType = AttackType.Single;


    /// <summary>
    /// カードの状態
    /// </summary>
    public State state;

    /// <summary>
    /// ステートを一時的に保存する
    /// </summary>
    private State state_backup;
    
    /// <summary>
    /// 各ステートの持続時間
    /// </summary>
    private float timeSpawn = 0f;
    /// <summary>
    /// Set by SetUserDeckData. GetAttr, GetHP, GetMaxHP and GetSpecialSkillType fall back to fixed
    /// values while it is null, but the input and attack code dereferences it directly.
    /// </summary>
    public UserDeckData param;

    /// <summary>
    /// True from an accepted press until release. While it is set, Update watches the pointer and
    /// OnApplicationPause forces a release.
    /// </summary>
    public bool isTrg;

    GameObject ASLabelObj;
    public bool isDamageShakeEnable = false;
    
    private Color DEAD_COLOR = new Color(0.5f, 0.5f, 0.5f); // 死亡状態の色

    private Color STUN_COLOR = new Color(0.75f, 0.75f, 0.75f); // 気絶状態の色

    public GameObject healFlash;   // 回復時に表示するエフェクト
    public GameObject recoverStatusFlash;  // 状態回復時に表示するエフェクト

    private GameObject damageFont;

    private Enemy target;
    private Enemy manualTarget;
    private bool isTargeting;

    /// <summary>
    /// Read by SetAllAttackEffect by index, in step with its position and damage arrays.
    /// </summary>
    private List<Enemy> targets = new List<Enemy>();

    private SpecialSkill_Base _specialSkill = null;

    /// <summary>
    /// スペシャルスキルのターン数を保存しておくよ
    /// </summary>
    private int specialSkillTurnBackup = 0;
    /// <summary>
    /// Stays false until the first focus loss, so regaining focus before that makes no comparison.
    /// </summary>
    private bool specialSkillTurnBackedUp = false;
    #region バフ管理
    public List<Buff> buffs = new List<Buff>();
    /// <summary>
    /// Starts at -1 so the first increment in Update selects buff 0.
    /// </summary>
    private int iconIndex = -1; // 何番目のバフを表示するか
    private float iconTimer; // アイコン点滅を行うために使う
    #endregion

    /* 実際に決まったダメージ */
    private int _finalDamage = -1;

    /* カードを押している時間 */
    private float pressRemoveTime = 0.0f;

    /**
     * 移動開始流れたフラグ
     */
    private bool isMoveStart = false;

    /// <summary>
    /// ターゲット線
    /// </summary>
    private GameObject _targetLine = null;

    /// <summary>
    /// アタックボール
    /// </summary>
    private Ball _attackBall = null;

    /// <summary>
    /// 攻撃するごとにenemyの番号を１増やす
    /// </summary>
    private int attackEnemyNum = 0;

    /// <summary>
    /// 全体攻撃用ボール
    /// </summary>
    private Ball[] _attackBalls;

    /// <summary>
    /// Overwritten by the answer skill's timing in SetUserDeckData when the card has an answer
    /// skill.
    /// </summary>
    public int asTime = 1;    // アンサースキル発動タイミング

    public int targetCount = 1;   // ターゲット数
    /// <summary>
    /// Base number of attack rounds; Summon copies it into _currentAttackNum, which Line and Lines
    /// decrement once per finished round.
    /// </summary>
    public int _attackNum = 1;      // 攻撃回数
    public int _currentAttackNum = 1;
    private GameObject mahoujinEffect;      // 出現時の魔法陣エフェクト
    private GameObject apearEffect;         // 出現時のエフェクト
    private bool _isApperPos;       // 「手前に出現」が有効か無効か
    private Vector3 _apperPos = Vector3.zero;   // キャラ出現時の位置

    //カード選択時に出現するエフェクト
    private GameObject PerticleEffect;

    //戦闘中に変更される属性（ガード効果が発動した場合にGET)
    private int guardAttr = 0;
    private int guardParam = 0;
    private int guardParamType = 0;
    private GameObject barrior;//バリア表示用オブジェ


    private GameObject as_attack;//アンサーで攻撃した時に出るエフェクト
    private GameObject as_invoke;//アンサーを決まったときに出るエフェクト
    private GameObject recover;//回復した時に出るエフェクト
    private GameObject[] recoverFont = new GameObject[6];
    private GameObject specialSkillValidEffect;//スペシャルスキル発動条件を満たした時に出るエフェクト

    void Awake()
    {
        // With int arguments Random.Range excludes the upper bound, so the seed lies between
        // Int32.MinValue and Int32.MaxValue - 1.
        attackSeed = (int)UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue);
    }

    void OnApplicationPause()
    {
        //カードを離す代わりにスマホのホームボタンが押された時。とりあえずOnButtonReleasedを呼び出しておく。
        if (isTrg)
        {
            // The release is replayed at the stored press position rather than at the live
            // pointer, so the held card is put back even though no real release event arrives.
            OnButtonReleased(pos_bk);
        }
    }

	/*==========
		目的の位置まで移動させる。
	===========*/
	public void SetupPosition(Vector3 pos)
	{
		gameObject.SetActive (true);
		transform.localPosition = pos;
	}

    public override int GetAttr()
    {
        if (param == null)
        {
            // -1 means no attribute; the switch in SetUserDeckData only styles attributes 0, 1 and
            // 2.
            return -1;
        }

        return param.attr;
    }

    public override int GetHP()
    {
        if (param == null)
        {
            return 0;
        }

        return (int)param.currentHp;
    }

    public override int GetMaxHP()
    {
        if (param == null)
        {
            return 0;
        }

        return (int)param.health;
    }

    public void OnApplicationFocus(bool is_forcused)
    {
        if (is_forcused)
        {
            // Current turn count, or 0 without deck data, compared against the value saved at the
            // last focus loss.
            int check = param != null ? (int)param.currentSPTurn : 0;
            // Undoes the complement stored on focus loss. Example: a turn count of 3 was stored as
            // -4; -4 widened to long and XOR-ed with 0xFFFFFFFF gives a low 32 bits of 3, so b is
            // 3 again.
            int b = (int)(specialSkillTurnBackup ^ 0xFFFFFFFFL);
            if (specialSkillTurnBackedUp && b != check)
            {
                Debug.LogError(string.Format("{0}:special skill turn Mismatch!!! {1}:{2}", name, check, specialSkillTurnBackup));
                // On mismatch the flag is OR-ed into the GameManager's pattern field, which keeps
                // flags set by any earlier mismatches.
                EL_Singleton<GameManager>.GetInstance().cheatPattern |= GameManager.CheatPattern.SpecialSkillTurnFocusChangeParamMismatch;
                // Appends the card only if its name is not already in the log, in the form
                // name:current,restored|.
                if (EL_Singleton<GameManager>.GetInstance().spesialSkillTurnFocusMismatchLog.IndexOf(name) == -1)
                {
                    EL_Singleton<GameManager>.GetInstance().spesialSkillTurnFocusMismatchLog += name + ":" + check.ToString() + "," + b.ToString() + "|";
                }
            }
        }
        else
        {
            // Stores the bitwise complement of the turn count rather than the count itself, plus a
            // flag marking that a value exists; 3 is stored as -4.
            specialSkillTurnBackup = (int)((param != null ? ((int)param.currentSPTurn) : 0) ^ 0xFFFFFFFFL);
            specialSkillTurnBackedUp = true;
        }
    }


    /// <summary>
    /// Sets the user deck data.
    /// </summary>
    /// <param name='_data'>
    /// _data.
    /// </param>
    public void SetUserDeckData(UserDeckData _data)
    {
        // Must be assigned first: every following step reads from param.
        param = _data;

        pos_bk = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        // Small texture is shown on the card face, big texture on the summoned character.
        CardChara.renderer.material.mainTexture = param.smallTexture;
        CardCharaBigTex.renderer.material.mainTexture = param.bigTexture;


        if (param.answerSkillData != null)
        {
            asTime = param.answerSkillData.timing;
        }


        state = State.Idle;

        // Attribute 0 uses frame set 3, attribute 1 set 1 and attribute 2 set 2, and rarity 9 or
        // higher picks the _ss frame. For example, attribute 1 at rarity 9 uses own_frame1_ss and
        // own_bg1. Any other attribute leaves the sprites and line colours unchanged.
        switch (param.attr)
        {
        case 0:
            ball.line.SetColors(new Color(1f, 0, 0.25f, 1f), new Color(1f, 0.8f, 0.8f, 1f));
            if (param.rarity >= 9)
            {
                CardBody.SetSprite(CardBody.atlas, CardBody.atlas.GetIndexByName("own_frame3_ss"));
            }
            else
            {
                CardBody.SetSprite(CardBody.atlas, CardBody.atlas.GetIndexByName("own_frame3"));
            }
            CardBg.SetSprite(CardBg.atlas, CardBg.atlas.GetIndexByName("own_bg3"));

            // The HP gauge background is taken from CardBody's atlas, not CardHPBG's own.
            CardHPBG.SetSprite(CardBody.atlas, CardBody.atlas.GetIndexByName("own_frame3_hpgauge"));

            break;
        case 1:
            ball.line.SetColors(new Color(0f, 0.2f, 1f, 1f), new Color(0.7f, 0.9f, 1f, 1f));
            if (param.rarity >= 9)
            {
                CardBody.SetSprite(CardBody.atlas, CardBody.atlas.GetIndexByName("own_frame1_ss"));
            }
            else
            {
                CardBody.SetSprite(CardBody.atlas, CardBody.atlas.GetIndexByName("own_frame1"));
            }
            CardBg.SetSprite(CardBg.atlas, CardBg.atlas.GetIndexByName("own_bg1"));

            CardHPBG.SetSprite(CardBody.atlas, CardBody.atlas.GetIndexByName("own_frame1_hpgauge"));
            break;
        case 2:
            ball.line.SetColors(new Color(0.95f, 0.6f, 0f, 1f), new Color(0.6f, 0.6f, 0.5f, 1f));
            if (param.rarity >= 9)
            {
                CardBody.SetSprite(CardBody.atlas, CardBody.atlas.GetIndexByName("own_frame2_ss"));
            }
            else
            {
                CardBody.SetSprite(CardBody.atlas, CardBody.atlas.GetIndexByName("own_frame2"));
            }
            CardBg.SetSprite(CardBg.atlas, CardBg.atlas.GetIndexByName("own_bg2"));

            CardHPBG.SetSprite(CardBody.atlas, CardBody.atlas.GetIndexByName("own_frame2_hpgauge"));
            break;
        }

        SetSSCardEffect();
        // Commit is called once after all sprite changes, so each sprite is committed with its
        // final frame.
        CardBody.Commit();
        CardBg.Commit();
        CardHPBG.Commit();

        // If the card has no EX2D_Button child, GetComponentInChildren returns null and the
        // assignment throws; the error is logged and the game switches to the FATAL scene.
        try
        {
            CardBody.gameObject.GetComponentInChildren<EX2D_Button>().CallBackClass = this.gameObject;
			Utils.DeactivateChildren(CardCharaBig, false);
        }
        catch (System.Exception exception)
        {
            Debug.LogError(exception.Message);
            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
        }
        
        // The bar's x scale is the HP ratio; 750 of 1000 HP gives 0.75.
        CardHP.transform.localScale = new Vector3((float)(int)param.currentHp / (float)(int)param.health, 1f, 1f);
        isTargeting = false;


        if (EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_TUTORIAL_ALWAYS_SS)
        {
            // In this tutorial state the turn count is forced to 100, so isSSkillActive passes for
            // any skill timing up to 100.
            param.currentSPTurn = 100;
        }

        SetSpSkillOk(false);

        // A card loaded with under 1 HP is drawn grey from the start.
        if ((int)param.currentHp < 1)
        {
            CardChara.renderer.material.color = DEAD_COLOR;
        }
        else
        {
            CardChara.renderer.material.color = Color.white;
        }
    }

    public void FirstUpdateByTurn()
    {
        // Buffs are only counted down here; one that reaches 0 is removed on the next Update.
        foreach (var buff in buffs)
        {
            buff.turn = buff.turn - 1;
        }

        // The answer skill must be re-enabled each turn before IsValidAnswerSkill can be true.
        _isValidAnswerSkill = false;
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        //バフ
        if (buffs.Count > 0)
        {
            // The index advances only past buffs that are kept, so the loop relies on DestroyBuff
            // taking the expired entry out of buffs; otherwise it would see the same buff again.
            var isReFresh = false;
            int i = 0;
            while (i < buffs.Count)
            {
                var buff = buffs[i];
                if (buff.turn <= 0)
                {//効果切れ
                    DestroyBuff(buff.type);
                    isReFresh = true;
                    // Removing a buff restarts the icon cycle from the first remaining buff.
                    iconIndex = -1;
                    iconTimer = 0;
                }
                else
                {
                    ++i;
                }
            }
            //アイコンリフレッシュ判定
            if (buffs.Count == 1 && buffs[0].icon != null)
            {
                var isActive = buffs[0].icon.activeSelf;
                if (!isActive)
                {
                    if (iconTimer > CallInfoTime)
                    {
                        isReFresh = true;
                    }
                }
            }
            if (buffs.Count > 0)
            {
                //点滅かリフレッシュか
                if (isReFresh || iconTimer > 1.5f)
                {
                    iconIndex++;
                    iconIndex = iconIndex % buffs.Count;
                    iconTimer = 0;
                    if (buffs.Count == 1 && buffs[0].icon != null)
                    {
                        var isCurrentActive = buffs[0].icon.activeSelf;
                        buffs[0].icon.SetActive(!isCurrentActive);
                    }
                    else
                    {
                        for (var q = 0; q < buffs.Count; ++q)
                        {
                            if (buffs[q].icon != null)
                            {
                                if (q == iconIndex)
                                {
                                    buffs[q].icon.SetActive(true);
                                }
                                else
                                {
                                    buffs[q].icon.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }

            //アイコン点滅
            foreach (var buff in buffs)
            {
                if (buff.icon != null && buff.icon.activeSelf)
                {
                    // Alpha follows a half sine over 1.5 seconds, scaled by 1.5 and capped at 1: 0
                    // at t = 0, 0.75 at t = 0.25 s, 1 from about 0.35 s, falling back towards 0 at
                    // 1.5 s.
                    var alpha = Mathf.Min(Mathf.Sin(iconTimer / 1.5f * Mathf.PI) * 1.5f, 1f);
                    buff.icon.renderer.material.color = new Color(1f, 1f, 1f, alpha);
                }
            }
            iconTimer += Time.deltaTime;
        }

        if (isTrg)
        {
            Ray r;
            RaycastHit hit;
            // World position of the pointer under the UI camera, used only if a release is forced
            // below.
            Vector3 pos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(Input.mousePosition);
            r = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenPointToRay(Input.mousePosition);
            // Time accumulates whenever the ray misses everything or hits a collider other than
            // the card body, and resets while the pointer is back on the card.
            if (Physics.Raycast(r, out hit, 1000f))
            {
                if (CardBody.gameObject != hit.collider.gameObject)
                {
                    pressRemoveTime += Time.deltaTime;
                }
                else
                {
                    pressRemoveTime = 0;
                }
            }
            else
            {
                pressRemoveTime += Time.deltaTime;
            }
            // After more than one second off the card the press is ended as a release at the
            // current pointer position.
            if (pressRemoveTime > 1.0f)
            {
                OnButtonReleased(pos);

            }
        }

        switch (state)
        {
            case State.Idle:
                break;
            case State.GenreLine:

                // Once the ball finishes, a sweep effect is spawned as a child of the card and the
                // card goes back to Idle.
                if (ball.IsEnd)
                {
                    GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/CardSweep"));
                    obj.transform.parent = transform;
                    obj.transform.localPosition = new Vector3(0.005f, 10.4f, 3.8f);
                    obj.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    obj.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
                    state = State.Idle;
                }
                break;
            case State.AnswerSkill:
                StateAnswerSkill();
                break;
            case State.Active:
                break;
            case State.Mahoujin:
                // timeSpawn counts down real time; it is set before the state changes here.
                timeSpawn -= Time.deltaTime;
                if (timeSpawn <= 0f)
                {
                    AppearChara("in2");
                    state = State.Summon;
                }
                break;
            case State.Summon:
                timeSpawn -= Time.deltaTime;
                if (timeSpawn <= 0f)
                {
                    // Each summon starts a fresh round count. With _attackNum 1 and a Quick buff
                    // of value 2, the card attacks twice.
                    _currentAttackNum = _attackNum;
                    //クイック状態なら通常攻撃回数が倍になる
                    var q = GetBuff(BuffType.Quick);
                    if (q != null)
                    {
                        _currentAttackNum *= q.value;
                    }
                    SetupAttack(0.3f);
                }
                break;
                
                
            case State.Line:

                // Each finished ball uses up one round; while rounds remain, SetupAttack starts
                // the next one.
                if (_attackBall.IsEnd)
                {
                    _currentAttackNum--;
                    if (_currentAttackNum <= 0)
                    {
                        if (_attackBall != null)
                        {
                            _attackBall.Cleanup();
                            Destroy(_attackBall.gameObject);
                            _attackBall = null;
                        }
                        // Waits 0.5 seconds in Return before the character leaves.
                        timeSpawn = 0.5f;
                        CardCharaBig.transform.FindChild("mychara").localScale = Vector3.one;
                        state = State.Return;
                    }
                    else
                    {
                        SetupAttack(0.3f);
                    }
                }
                break;
            case State.Lines:

                // In multi-target attacks a round ends only when every ball has finished.
                bool is_all_balls_end = true;
                foreach (var single_ball in _attackBalls)
                {
                    if (!single_ball.IsEnd)
                    {
                        is_all_balls_end = false;
                        break;
                    }
                }

                if (is_all_balls_end)
                {
                    _currentAttackNum--;
                    if (_currentAttackNum <= 0)
                    {
                        // Cleans up and destroys every ball, then drops the array so a later
                        // attack builds a new one.
                        for (var i = 0; i < _attackBalls.Length; i++)
                        {
                            _attackBalls[i].Cleanup();
                            Destroy(_attackBalls[i].gameObject);
                            _attackBalls[i] = null;
                        }
                        _attackBalls = null;
                        CardCharaBig.transform.FindChild("mychara").localScale = Vector3.one;
                        state = State.Return;
                    }
                    else
                    {
                        SetupAttack(0.3f);
                    }
                }
                break;

            case State.Attack:
                break;
            case State.Return:
                timeSpawn -= Time.deltaTime;
                if (timeSpawn <= 0f)
                {
                    // Lifts the big character 3 units and tweens it back down over 0.3 seconds, so
                    // it ends where it started; OnCardReturn is called on this object when the
                    // tween completes.
                    CardCharaBig.animation.Play("out");
                    CardCharaBig.transform.position += Vector3.up * 3f;
                    iTween.MoveTo(CardCharaBig, iTween.Hash("y", CardCharaBig.transform.position.y - 3f,
                                          "time", 0.3f,
                                          "oncomplete", "OnCardReturn",
                                          "oncompletetarget", gameObject));
                    // The state turns Idle right away, while the return tween is still running.
                    state = State.Idle;
                }
                break;
            case State.SpecialSkill:
                if (_specialSkill != null)
                {
                    // The skill object is updated each frame until it reports the end; then the
                    // state saved in state_backup is restored and the QuizManager is told the
                    // skill finished.
                    _specialSkill.Update();
                    if (_specialSkill.IsEnd())
                    {
                        _specialSkill = null;
                        state = state_backup;
                        EL_Singleton<QuizManager>.GetInstance().FinishSSkill();
                    }
                }
                else
                {
                    state = state_backup;
                    EL_Singleton<QuizManager>.GetInstance().FinishSSkill();
                }
                break;
        }

    }
    public SkillData.Type GetSpecialSkillType()
    {
        if (param != null && param.spSkillData != null)
        {
            return (SkillData.Type)param.spSkillData.type;
        }
        // Returns None when there is no deck data or no special skill.
        return SkillData.Type.None;
    }

    public void ValidateDamageShake()
    {
        isDamageShakeEnable = true;
    }

    private void OnSSkilBallHitGenre()
    {
        int attr = 0;
        // The sum of the three flags picks the formula. Example with flags of 0 or 1: water alone
        // gives t = 1 and attr 1; fire plus thunder gives t = 2 and attr 1 + 3 = 4; all three give
        // t = 3 and attr 6; none gives 0. Any other sum yields -1.
        int t = param.spSkillData.fire + param.spSkillData.water + param.spSkillData.thunder;
        switch (t)
        {
        case 0:
            attr = 0;
            break;
        case 1:
            attr = param.spSkillData.fire * 0 + param.spSkillData.water * 1 + param.spSkillData.thunder * 2;
            break;
        case 2:
        case 3:
            attr = param.spSkillData.fire * 1 + param.spSkillData.water * 2 + param.spSkillData.thunder * 3;
            break;
        default:
            attr = -1;
            break;
                
        }     
        // Only the attribute argument is given; the other two are passed as -1, the reverse of the
        // shuffle handler below.
        EL_Singleton<QuizManager>.GetInstance().ChangeQuizAttr(attr, -1, -1);
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.OtherSkill);
        // Sets the countdown that the state machine reads after the hit.
        timeSpawn = 0.3f;
    }

    private void OnGoodGenreBallHit()
    {
        EL_Singleton<QuizManager>.GetInstance().ApplyGoodGenreQuiz();
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.OtherSkill);
        timeSpawn = 0.3f;
    }

	private void OnSpecialSkilBallHitShuffle()
	{
	    EL_Singleton<QuizManager>.GetInstance().ChangeQuizAttr(-1, param.spSkillData.param, param.spSkillData.param2);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.OtherSkill);
	}

    public void OnSSkilBallHit(GameObject _target)
    {
		timeSpawn = 0.3f;
		CardCharaBig.animation.Play("out");

		// Spawns a death effect at the hit object, then tweens the object 300 local units down
		// over 0.3 seconds, after which OnAnswerAway deactivates it.
		GameObject obj = (GameObject)Instantiate(Resources.Load ("Prefabs/Battle/Effect/Death"));
		obj.transform.position = _target.transform.position;
		obj.transform.localScale = new Vector3(145f, 20f, 1f);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Kill);

		Vector3 targetPos = _target.transform.localPosition + new Vector3(0f, -300f, 0f);
		iTween.MoveTo(_target, iTween.Hash("position", targetPos, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "OnAnswerAway", "oncompleteparams", _target, "oncompletetarget", gameObject));
    }

    public void OnAnswerAway(GameObject _target) {
        // Called as the tween's completion callback with the moved object as its parameter.
        Utils.DeactivateChildren(_target, false);
    }

    private void SetCardTexture(string fileName)
    {
	}

	/*========
		スペシャルスキルを発動できるかどうか。
	==========*/
	private bool isSSkillActive()
	{
		// Needs a special skill, HP above 0 and a turn count that has reached the skill's timing.
		// With timing 5, a count of 4 gives false and 5 gives true.
		if (param.spSkillData == null || param.currentHp <= 0)
		{
			return false;
		}

		if(param.currentSPTurn >= param.spSkillData.timing)
		{
			return true;
		}
		return false;
	}

	/*==============
		カードボタンを一定時間以上Pressedし続けた場合呼ばれる
	===============*/
	private void OnButtonPressed(Vector3 movePos)
	{
        // Cleared first, so every early return below leaves the card not held.
        isTrg = false;

        //状態読込
        QuizManager.State s = EL_Singleton<QuizManager>.GetInstance().state;

        //クイズ中ではない時はカード選択させない
        if (s != QuizManager.State.Quiz && s != QuizManager.State.GenreSelect)
            return;

		// スペシャルスキル発動処理中なら
		if (EL_Singleton<DeckManager>.GetInstance().IsSpSKillNowActive())
		{
			return;
		}

		if (param.currentHp == 0)
		{
			return;
		}

		// カードの状態がIdleか発動済みか、もしくはスペシャルスキルを発動できる
		if ((state != State.Idle) && (state != State.Active) && !isSSkillActive())
		{
			return;
		}

        isTrg = true;
        // Saved so that OnButtonReleased can measure how far the card was dragged.
        pos_bk = new Vector3(cardObject.transform.position.x, cardObject.transform.position.y, cardObject.transform.position.z);

        pressRemoveTime = 0.0f;
    }

    /*===============
        カードボタンがPressedされ一定時間が経過した後移動させる軌跡
    ================*/
    private void OnButtonMoved(Vector3 movePos)
    {
        //状態読込
        QuizManager.State s = EL_Singleton<QuizManager>.GetInstance().state;

        //クイズ中ではない時はカードを移動させない
        if (s != QuizManager.State.Quiz && s != QuizManager.State.GenreSelect)
            return;

		// スペシャルスキル発動処理中なら
		if (EL_Singleton<DeckManager>.GetInstance().IsSpSKillNowActive())
		{
			return;
		}

		if (param.currentHp <= 0)
		{
			return;
		}

		if ((state != State.Idle) && (state != State.Active) && !isSSkillActive())
		{
			return;
		}


        // Drags only count after OnButtonPressed accepted the press.
        if (!isTrg)
            return;

        //タップ開始で１回だけ呼ぶ関数
        if (!isMoveStart)
        {
            if (_targetLine != null)
            {
                Destroy(_targetLine);
                _targetLine = null;
            }

            EL_Singleton<DeckManager>.GetInstance().CreateTargetLines(this);
            isMoveStart = true;
        }
        // The card follows the pointer in x and y and keeps its own depth.
        cardObject.transform.position = new Vector3(movePos.x, movePos.y, transform.position.z);

        Ray r;
        RaycastHit hit;

        Vector3 localpos = transform.localPosition;
        // Pulls the card forward while dragged; OnButtonReleased puts z back to 0.
        localpos.z = -50.0f;
        transform.localPosition = localpos;


        // The UI-camera world point is turned into screen space and cast from the battle camera,
        // so the ray hits enemies in the battle scene.
        r = EL_Singleton<GameManager>.GetInstance().BattleCamera.ScreenPointToRay(EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(movePos));
        if (Physics.Raycast(r, out hit, 1000f))
        {
            Enemy enemy = hit.collider.gameObject.GetComponent<Enemy>();

            // Highlights the enemy under the card; pointing anywhere else clears the highlights.
            if (enemy != null) {
                enemy.AddTargetEffect();
            }
            else {
                EL_Singleton<EnemyManager>.GetInstance().DeleteTargetEffect();
            }
        }
        else {
            EL_Singleton<EnemyManager>.GetInstance().DeleteTargetEffect();
        }
    }

    private void OnButtonRemoved(Vector3 removePos)
    {
    }

	/*===========================
		カードボタンから離された場合に呼ばれる関数
	===========================*/
	private void OnButtonReleased(Vector3 releasePos)
	{
	 	// Target lines and highlights are cleared before any check, so they disappear even when
	 	// the release is refused.
	 	isMoveStart = false;
        EL_Singleton<DeckManager>.GetInstance().DestroyTargetLines();
        Enemy[] allTarget = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();

        foreach (Enemy e in allTarget)
        {
            e.DeleteTargetEffect();
        }

        //カードを離した時のクイズ確認
        QuizManager.State s = EL_Singleton<QuizManager>.GetInstance().state;
        //クイズ中ではない時はカードを移動させない
        if (s != QuizManager.State.Quiz && s != QuizManager.State.GenreSelect && s != QuizManager.State.Encount)
            return;

        if (EL_Singleton<DeckManager>.GetInstance().IsSaverArrive())
        {
            return;
        }

		// スペシャルスキル発動処理中なら
		if (EL_Singleton<DeckManager>.GetInstance().IsSpSKillNowActive())
		{
			return;
		}

		if (param.currentHp == 0){
			return;
		}
		if ((state != State.Idle) && (state != State.Active) && !isSSkillActive())
		{
			return;
		}



        if (!isTrg)
        {
            return;
        }

        /*位置をもとに戻す*/
        Vector3 local = transform.localPosition;
        local.z = 0f;
        transform.localPosition = local;

        // Cleared here so a second release for the same press does nothing.
        isTrg = false;

        // カーソルの Z 位置を手前にして reycast している。
        Ray r;
        RaycastHit hit;
        r = EL_Singleton<GameManager>.GetInstance().BattleCamera.ScreenPointToRay(EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(releasePos));
        if (Physics.Raycast(r, out hit, 1000f))
        {
            Enemy enemy = hit.collider.gameObject.GetComponent<Enemy>();

            if (enemy != null)
            {
                // Only Idle or Guard enemies can be chosen. The card snaps back to y 40 when
                // Active, else 10, and the method returns before resetting pressRemoveTime.
                if (enemy.state == Enemy.State.Idle || enemy.state == Enemy.State.Guard)
                {
                    SetManualTarget(enemy);

                    cardObject.transform.localPosition = new Vector3(0f, (state == State.Active) ? 40 : 10, 0f);
                    return;
                }
            }
        }
        else if ((pos_bk - CardBody.transform.position).sqrMagnitude < 100f)
        {
            //カードをタップしてほとんど移動しなかった場合
            var _stun = GetBuff(BuffType.Stun); // 行動不能状態
            var _ss_stun = GetBuff(BuffType.SkillStun);
            // Without stun, a ready skill opens the skill dialog, or the invalid-condition dialog
            // when CanInvokeSpecialSkill refuses, and a skill that is not ready opens its info
            // dialog.
            if (_stun == null && _ss_stun == null)
            {
                if (isSSkillActive())
                {
                    if (CanInvokeSpecialSkill())
                    {
                        EL_Singleton<QuizManager>.GetInstance().OpenSpecialSkillDialog(this);
                    }
                    else
                    {
                        //発動できない状況説明ダイアログ
                        EL_Singleton<QuizManager>.GetInstance().CallInvalidConditionSSDialog(this);
                    }
                }
                else
                {
                    EL_Singleton<QuizManager>.GetInstance().CallSSInfoDialog(this);
                }
            }
            else
            {
                var turn = 0;
                if(_stun != null)
                {
                    turn = _stun.turn;
                }
                // The dialog shows the longer of the two stuns; Stun at 2 turns and SkillStun at 3
                // turns shows 3.
                if(_ss_stun != null && turn < _ss_stun.turn)
                {
                    turn = _ss_stun.turn;
                }
                EL_Singleton<QuizManager>.GetInstance().CallStunSSDialog(turn);
            }
        }

        cardObject.transform.localPosition = new Vector3(0f, (state == State.Active) ? 40 : 10, 0f);

		pressRemoveTime = 0.0f;
    }

    public void SetManualTarget(Enemy _enemy)
    {
        manualTarget = _enemy;
        // _enemy must not be null; it is dereferenced at once.
        manualTarget.StartTargetEffectAnim();
        isTargeting = true;
    }

    /*============
        ターゲットを設定する
    ============*/
    IEnumerator OnSetupTargetLine()
    {
        while (true)
        {
            // The loop, and so the coroutine, ends once the manual target is gone, has no data or
            // has no HP left.
            if (manualTarget == null)
                break;

            if (manualTarget.param == null)
                break;

            if (manualTarget.param.currentHp <= 0)
                break;

            if (state == State.Idle || state == State.Active)
            {
                // The line is only redrawn while the card is Idle or Active and not being dragged;
                // it is rebuilt from scratch each cycle.
                if (!isTrg)
                {
                    if (_targetLine != null)
                    {
                        Destroy(_targetLine.gameObject);
                        _targetLine = null;
                    }


                    Vector3 start_pos = (state == State.Idle) ? (transform.position + Vector3.up * 32f) : CardBody.transform.position;

                    // ターゲット線を属性に色づける
                    // ∴Prefab/Battle/Effect/TargetLineFire/Water/Thunderへ置き換える。
                    var attr_names = new string[] { "Fire", "Water", "Thunder" };
                    // param.attr indexes the three names directly, so it must be 0, 1 or 2.
                    var line = Resources.Load("Prefabs/Battle/Effect/TargetLine" + attr_names[param.attr]);
                    _targetLine = (GameObject)Instantiate(line);

                    TrailRenderer trail = _targetLine.GetComponent<TrailRenderer>();


                    // Converts the start point from UI space to the battle camera's world at a
                    // fixed depth of 2, so the line starts just in front of that camera.
                    Vector3 scpos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(start_pos);
                    scpos.z = 2f;
                    Vector3 wpos = EL_Singleton<GameManager>.GetInstance().BattleCamera.ScreenToWorldPoint(scpos);
                    _targetLine.GetComponent<TargetLine>().Setup(wpos, manualTarget.transform.position);
                }
           }
           yield return new WaitForSeconds(2.5f);
         }
    }


    /*==========
        アタックエフェクトを表示する
    ==========*/
    void SetupAttackEffect(Vector3 pos,  float time, int final_damage, int damageAttr)
    {
        // Only one single-target ball exists at a time; any previous one is cleaned up and
        // destroyed first.
        if (_attackBall != null)
        {
            _attackBall.Cleanup();
            Destroy(_attackBall.gameObject);
            _attackBall = null;
        }
        // The new ball is a copy of the card's template ball.
        _attackBall = (Ball)Instantiate(ball);

        _attackBall.transform.parent = CardCharaBig.transform;
        _attackBall.transform.localPosition = Vector3.zero;
        _attackBall.ball.transform.localPosition = Vector3.zero;
        _attackBall.ball.transform.localRotation = Quaternion.LookRotation(EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position);

        Vector3 st = CardCharaBig.transform.position;

        //敵までのベクトルを３分割したなかで、垂直に振れるベクトルを算出
        Vector3 div = (pos - st) / 3f;
        Vector3 rot = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f)) * Vector3.up;

        var target_positions = new Vector3[]
        {
            st,
            st + div + rot,
            st + (div * 2f) + rot,
            pos
        };
        // When the ball ends, OnAttackBallHit is called on this object; target must already be
        // set, because its gameObject is read here.
        _attackBall.Setup(4, target_positions, time, "OnAttackBallHit", target.gameObject, gameObject);
        _attackBall.ball.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
        _attackBall.line.SetWidth(0.55f, 0.55f);
        // The damage and attribute ride on the ball and are applied by OnAttackBallHit.
        _attackBall.contructDamage = final_damage;
        _attackBall.damageAttr = damageAttr;

        // The extra particle is added only at rarity exactly 9, and it follows the ball.
        if (param.rarity == 9)
        {
            GameObject particle = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/BallSSParticle"), _attackBall.ball.transform.position, Quaternion.identity);
            particle.GetComponent<BallSSParticle>().parent = _attackBall.ball;
            particle.transform.parent = transform;
            particle.transform.position = _attackBall.ball.transform.position;
        }
    }

    void OnAttackBallHit()
    {
        // A negative value means no damage was set on the ball, so it falls back to _finalDamage
        // scaled by a random 90 to 109 percent; 1000 gives 900 to 1090.
        if (_attackBall.contructDamage < 0)
        {
            Debug.LogWarning("Not set _attackBall.contructDamage");
            _attackBall.contructDamage = baseAttack / 2;
            _attackBall.contructDamage = _finalDamage * UnityEngine.Random.Range(90, 110) / 100;
        }
        // Damage is applied to the single target with the card's current attack type.
        target.AddDamage(this, _attackBall.contructDamage, _attackBall.damageAttr, _attackType, false, false);
    }
    void SetAllAttackEffect(Vector3[] pos, float time, int[] final_damages, int damageAttr)
    {
        // One ball per position; pos, final_damages and targets are read with the same index, so
        // the last two need at least as many entries as pos.
        attackEnemyNum = pos.Length;
        ball.ball.transform.localRotation = Quaternion.LookRotation(EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position);


        // One random rotation is shared, so every ball's path bends the same way.
        var rot_z = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f));

        _attackBalls = new Ball[attackEnemyNum];

        for (int i = 0; i < attackEnemyNum; i++)
        {
            if (_attackBalls[i] != null)
            {
                Destroy(_attackBalls[i]);
                _attackBalls[i] = null;
            }
            _attackBalls[i] = (Ball)Instantiate(ball);

            Vector3 st = CardCharaBig.transform.position;

            //敵までのベクトルを３分割したなかで、垂直に振れるベクトルを算出
            Vector3 div = (pos[i] - st) / 3f;
            Vector3 daccel = rot_z * Vector3.up;

            var target_position = new Vector3[] { st, st + div + daccel, st + (div * 2f) + daccel, pos[i] };

            // Each ball passes itself to OnAttackBallsHit when it ends, and carries its own damage
            // and target.
            _attackBalls[i].Setup(4, target_position, time, "OnAttackBallsHit", _attackBalls[i], gameObject);
            _attackBalls[i].ball.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
            _attackBalls[i].line.SetWidth(0.55f, 0.55f);
            _attackBalls[i].contructDamage = final_damages[i];
            _attackBalls[i].damageAttr = damageAttr;
            _attackBalls[i]._target = targets[i];

            if (param.rarity == 9)
            {
                GameObject particle = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/BallSSParticle"), _attackBalls[i].ball.transform.position, Quaternion.identity);
                particle.GetComponent<BallSSParticle>().parent = _attackBalls[i].ball;
                particle.transform.parent = transform;
                particle.transform.position = _attackBalls[i].ball.transform.position;
            }
        }
    }
}
