/*
 * Manages the player's battle party of one to five cards: it lays them out and animates them in,
 * picks targets for enemy attacks, and applies party-wide effects such as healing, guard, buffs
 * and status recovery to living cards, usually filtered by attribute. Update runs a small state
 * machine that works through one of three queues on timers: answer skills, summons and awake
 * skills. Each queue is filled by a public method that also sets state. A helper card can start
 * inside the deck, or arrive mid-battle when a card dies, through a chain of iTween callbacks that
 * swap it into the dead card's slot and keep the replaced card in escape. InitCardList must run
 * before most other calls, because nearly every method walks cards.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class DeckManager : EL_Singleton<DeckManager>
{
    /// <summary>
    /// The helper card. It is set to null when there is no helper and again once the helper has
    /// arrived in OnSaverArrived. SetResurrectionAll can assign it again. Most helper checks test
    /// it for null first.
    /// </summary>
    public Card saverCard;
    /// <summary>
    /// The deck card displaced by the helper. It is kept so SetResurrectionAll can swap it back,
    /// SearchCardByAwakeSkillType and RecoverHpByAwakeSkill can still find its awake skills, and
    /// GetDeadCount can count it.
    /// </summary>
    Card escape;
    /// <summary>
    /// Row index into ATTR. SetAttr writes it and Summon reads it, so SetAttr must run first or row
    /// 0 is used.
    /// </summary>
    int activeAttr;
    public List<Card> cards = new List<Card>();
    /// <summary>
    /// Cards waiting to be summoned, in deck order. Update takes them one by one using summonCount
    /// rather than removing them.
    /// </summary>
    List<Card> _summonList = new List<Card>();
    /// <summary>
    /// Cards whose answer skill fires next. Update removes the head each time one fires.
    /// </summary>
    List<Card> _answerSkillList = new List<Card>();
    /// <summary>
    /// Awake skills queued by SetupAwakeSkill. Update runs and removes the head every 0.3 seconds.
    /// </summary>
    List<AwakeSkillExecInfo> m_awakeSkillExecList = new List<AwakeSkillExecInfo>();

    /// <summary>
    /// Exposes the live list rather than a copy, so callers see it shrink as Update works through
    /// it.
    /// </summary>
    public List<Card> answerSkillList { get { return _answerSkillList; } }
    public System.Collections.ArrayList deckData { get; private set; }

    /// <summary>
    /// Each row lists a set of attributes. Column 0 holds how many attribute ids follow, and the
    /// rest of the row is padded with -1. Loops read columns 1 through that count. Example: row 4
    /// is {2, 0, 2}, so a card with attr 0 or attr 2 matches and attr 1 does not.
    /// </summary>
    int[,] ATTR = new int[,]{
        {1, 0  , -1, -1},
        {1, 1  , -1, -1},
        {1, 2  , -1, -1},
        {2, 0,1, -1},
        {2, 0,2, -1},
        {2, 1,2, -1},
        {3, 0,1,2},
    };

    /// <summary>
    /// Countdown until the next answer skill fires. SetupAnswerSkill sets it to 0.5, and each
    /// activation resets it to 0.2.
    /// </summary>
    float ASkillTime;
    /// <summary>
    /// Countdown until the next awake skill fires. Queuing a skill does not reset it, so the first
    /// activation can happen on the very next frame.
    /// </summary>
    float m_awakeSkillTime;

    public State state;
    public bool isSaverSavable;

    /// <summary>
    /// Countdown until the next summon. Summon zeroes it, so the first card is summoned on the
    /// first Update after the call.
    /// </summary>
    float SummonTime;
    /// <summary>
    /// Index into _summonList of the next card to summon. It also selects the column of the
    /// position table in Update.
    /// </summary>
    int summonCount;

    /// <summary>
    /// Drives Update. In Idle, and in any state without a case, Update does nothing.
    /// </summary>
    public enum State
    {
        Idle = 0,
        AnswerSkill,
        Summon,
        /// <summary>
        /// Has no case in Update, so the queues stay paused while the helper's arrival animation
        /// plays. OnSaverArrived puts the state back to Idle.
        /// </summary>
        SaverArrive,
        AwakeSkill,

        Max,
    }

    public enum DeckHideType
    {
        GenreSelect = 0,
        Collect,
        Collect_QuestionOut,
        Incollect,
        Incollect_QuestionOut,
        TimeOver,
        TimeOver_QuestionOut,

        Max,
    }
    /// <summary>
    /// Local y target for HideMove, indexed by DeckHideType. The array length is tied to Max, so a
    /// new hide type needs a matching entry here.
    /// </summary>
    float[] offset_y = new float[(int)DeckHideType.Max] {
        -35,            // GenreSelect
        -55,            // Collect
        -230,           // Collect_QuestionOut
        3.15f,         // Incollect
        -170,           // Incollect_QuestionOut
        -55,            // TimeOver
        -227,           // TimeOver_QuestionOut
    };

    protected override void Initialize() { }

    /// <summary>
    /// Hides the line object on every deck card and on the helper. saverCard must be non-null when
    /// this runs.
    /// </summary>
    public void Init()
    {
        foreach (Card c in cards)
            c.ball.line.gameObject.SetActive(false);

        saverCard.ball.line.gameObject.SetActive(false);
    }

    /// <summary>
    /// @biref 助っ人キャラ設定
    /// @param saver 助っ人
    /// </summary>
    public void SetSaverCard(UserDeckData _saver)
    {
        // With no helper, saverCard becomes null and every later helper path is skipped by its
        // null checks.
        if (_saver == null)
        {
            saverCard = null;
        } else {
            // カード設定
            saverCard.SetUserDeckData(_saver);
            // currentHelperUserIdを代入
            GameManager.GetInstance().currentHelperUserId = GameManager.GetInstance().currentHelpUserStatusData.userId;

            // saversIndex -1 means the helper stays off the deck. It is hidden and marked savable,
            // so IsSaverArrive can bring it in when a card dies.
            if (PlayersStatus.GetInstance().saversIndex == -1)
            {
                // 助っ人がデッキに入っていないとき
                saverCard.gameObject.SetActive(false);
                isSaverSavable = true;
            }
            else
            {
                // デッキに助っ人がはいっているとき
                int index = PlayersStatus.GetInstance().saversIndex;
                // The helper replaces the card at saversIndex in place. The displaced card is kept
                // in escape and hidden.
                escape = cards[index];
                cards[index] = null;
                cards[index] = saverCard;
                // The helper takes the displaced card's exact local position, so the layout is
                // unchanged.
                cards[index].transform.localPosition = escape.transform.localPosition;
                escape.gameObject.SetActive(false);
                cards[index].gameObject.SetActive(true);

                isSaverSavable = false;
            }
        }
    }

    /// <summary>
    /// カードの情報を設定
    /// </summary>
    /// <param name="cardDataList">カードの情報</param>
    public void InitCardList(ArrayList cardDataList)
    {
        // Rebuilds cards from cardDataList in order, binding entry i to the child object named
        // Card(i+1).
        int count = cardDataList.Count;

        cards.Clear();

        for (int i = 0; i < count; ++i)
        {
            // The lookup relies on children named Card1, Card2 and so on. A list longer than the
            // number of such children fails here.
            Card card = transform.FindChild("Card" + (i + 1).ToString()).GetComponent<Card>();
            card.SetUserDeckData((UserDeckData)cardDataList[i]);

            cards.Add(card);
        }

        // Clears every queue and lays the cards out before deckData is replaced.
        InitCardState();

        // Kept so GetAdditionSingleColor can read awake skills straight from the deck data.
        deckData = cardDataList;
    }

    /// <summary>
    /// 覚醒スキル情報登録
    /// </summary>
    /// <param name="type">覚醒スキル種類</param>
    /// <param name="targetCard">発動するカード</param>
    void SetupAwakeSkill(SkillData.AwakeType type, Card targetCard)
    {
        // Appends to the awake queue and switches to AwakeSkill. Update then runs the entries in
        // the order they were added.
        var awakeSkillExec = new AwakeSkillExecInfo();
        awakeSkillExec.card = targetCard;
        awakeSkillExec.type = type;

        m_awakeSkillExecList.Add(awakeSkillExec);

        state = State.AwakeSkill;
    }

    void InitCardState()
    {
        // Hides all five Card children, whatever the deck size, before the used ones are
        // positioned.
        for (int i = 0; i < 5; ++i)
        {
            transform.FindChild("Card" + (i + 1).ToString()).gameObject.SetActive(false);
        }

        // Empties every queue so nothing left over from earlier play runs after a deck rebuild.
        m_awakeSkillExecList.Clear();

        _answerSkillList.Clear();
        _summonList.Clear();

        SummonTime = 0.0f;
        summonCount = 0;

        // Spaces the cards symmetrically around x = 0. Example: three cards sit at -120, 0 and
        // 120. Counts outside 1 to 5 leave positions untouched.
        switch (cards.Count)
        {
            case 1:
                cards[0].SetupPosition(new Vector3(0, 0, 0));
                break;

            case 2:
                cards[0].SetupPosition(new Vector3(-90, 0, 0));
                cards[1].SetupPosition(new Vector3(90, 0, 0));
                break;

            case 3:
                cards[0].SetupPosition(new Vector3(-120, 0, 0));
                cards[1].SetupPosition(new Vector3(0, 0, 0));
                cards[2].SetupPosition(new Vector3(120, 0, 0));
                break;

            case 4:
                cards[0].SetupPosition(new Vector3(-144, 0, 0));
                cards[1].SetupPosition(new Vector3(-48, 0, 0));
                cards[2].SetupPosition(new Vector3(48, 0, 0));
                cards[3].SetupPosition(new Vector3(144, 0, 0));
                break;

            case 5:
                cards[0].SetupPosition(new Vector3(-180, 0, 0));
                cards[1].SetupPosition(new Vector3(-90, 0, 0));
                cards[2].SetupPosition(new Vector3(0, 0, 0));
                cards[3].SetupPosition(new Vector3(90, 0, 0));
                cards[4].SetupPosition(new Vector3(180, 0, 0));
                break;
        }
    }


    public void SetDeckCardInfo(int index, Texture2D small,
                                           Texture2D big,
                                           int hp, int attack,
                                           int attr,
                                           int rare,
                                           SkillData aSkillData,
                                           SkillData spSkillData)
    {
    }

    /// <summary>
    /// Plays the entry animation. Each card jumps 480 to the right and slides back to its original
    /// x, with card i starting after 0.5 + 0.1 * i seconds. Example: the fourth card starts at 0.8
    /// s and lands at 1.3 s.
    /// </summary>
    public void CardApear()
    {
        // Lowers the whole deck by 80 on every call. The shift adds up if the method is called
        // more than once.
        transform.localPosition -= Vector3.up * 80.0f;

        for (int i = 0; i < cards.Count; ++i)
        {
            cards[i].gameObject.transform.localPosition += Vector3.right * 480.0f;
            iTween.MoveTo(cards[i].gameObject, iTween.Hash("x", cards[i].transform.localPosition.x - 480.0f,
                                                           "islocal", true, "time", 0.5f, "delay", 0.5f + (0.1f * i),
                                                           "easetype", iTween.EaseType.easeInOutQuad,
                                                           "oncomplete", "OnAppearComplete",
                                                           "oncompletetarget", gameObject,
                                                           "oncompleteparams", cards[i]));
        }
    }

    /// <summary>
    /// Forces every card's running tweens to finish, which also runs OnAppearComplete for each card
    /// still sliding.
    /// </summary>
    public void ApearComplete()
    {
        cards.ForEach(c => { iTween.Complete(c.gameObject); });
    }

    /// <summary>
    /// Called by iTween at the end of each card's slide. It turns damage shake on only once the
    /// card has landed.
    /// </summary>
    void OnAppearComplete(Card obj)
    {
        obj.ValidateDamageShake();
    }

    public void FirstUpdateByTurn()
    {
        cards.ForEach(c =>
        {
            c.FirstUpdateByTurn();
        });
    }

    /// <summary>
    /// Processes at most one queue entry per frame, according to state. When a queue is empty,
    /// state falls back to Idle.
    /// </summary>
    void Update()
    {
        if (state == State.Idle)
            return;

        switch (state)
        {
            case State.AnswerSkill:
                if (_answerSkillList.Count == 0)
                {
                    state = State.Idle;
                    break;
                }

                // The answer-skill countdown uses a strict less-than. After one fires, the next
                // follows 0.2 seconds later.
                ASkillTime -= Time.deltaTime;
                if (ASkillTime < 0.0f)
                {
                    ASkillTime = 0.2f;
                    _answerSkillList[0].SetupAnswerSkill();
                    _answerSkillList.Remove(_answerSkillList[0]);
                }

                break;

            case State.Summon:
                if (_summonList.Count == 0)
                {
                    state = State.Idle;
                    break;
                }

                // Summons one card every 0.3 seconds. The row of pos is chosen by how many cards
                // are being summoned and the column by summonCount. Example: with two cards, the
                // first goes to x -100 and the second to x 100 a beat later. A full row of five
                // uses y 1740 instead of 1780.
                SummonTime -= Time.deltaTime;
                if (SummonTime <= 0.0f)
                {
                    SummonTime = 0.3f;
                    Vector3[][] pos = new Vector3[][]{
                        new Vector3[] {new Vector3(  0, 1780, -100)},
                        new Vector3[] {new Vector3(-100, 1780, -100), new Vector3(100, 1780, -100)},
                        new Vector3[] {new Vector3(-140, 1780, -100), new Vector3(0  , 1780, -100), new Vector3(140, 1780, -100)},
                        new Vector3[] {new Vector3(-165, 1780, -100), new Vector3(-55, 1780, -100),new Vector3(55, 1780, -100), new Vector3(170, 1780, -100)},
                        new Vector3[] {new Vector3(-180, 1740, -100), new Vector3(-90, 1740, -100),new Vector3( 0, 1740, -100), new Vector3(90, 1740, -100), new Vector3(180, 1740, -100)},
                    };

                    _summonList[summonCount].Summon(pos[_summonList.Count-1][summonCount]);
                    ++summonCount;

                    // Returns to Idle once every listed card has been summoned. The list itself is
                    // only cleared by the next Summon call.
                    if (summonCount >= _summonList.Count)
                    {
                        state = State.Idle;
                    }
                }

                break;

            //覚醒スキルの発動の順番
            case State.AwakeSkill:
                // Works through the awake queue like the answer-skill queue, but with a 0.3-second
                // spacing.
                var awakeSkillExec = m_awakeSkillExecList;

                if (awakeSkillExec.Count == 0)
                {
                    state = State.Idle;
                    break;
                }

                m_awakeSkillTime -= Time.deltaTime;
                if (m_awakeSkillTime < 0.0f)
                {
                    m_awakeSkillTime = 0.3f;
                    InvokeAwakeSkill(awakeSkillExec[0]);
                    awakeSkillExec.Remove(awakeSkillExec[0]);
                }
                break;
        }
    }

    public void CalculateContructDamages()
    {
        foreach (Card card in cards)
            card.CalculateContructDamage();
    }

    /// <summary>
    /// Picks the target of a single enemy attack. The first living card that has a Provoking buff
    /// wins at once. Otherwise a living card is chosen at random. Returns null if all cards are
    /// dead.
    /// </summary>
    public Card GetTarget()
    {
        // Holds the indexes of living cards. It is sized to the whole deck, and only its first
        // live_num entries are used.
        int[] live_card = new int[cards.Count];
        int live_num = 0;

        for (int i = 0; i < cards.Count; ++i)
        {
            Card card = cards[i];

            if (card.param.currentHp > 0)
            {
                if (card.GetBuff(Card.BuffType.Provoking) != null)
                {
                    return card;
                }

                live_card[live_num] = i;

                ++live_num;
            }
        }

        if (live_num == 0)
            return null;

        if (live_num == 1)
            return cards[live_card[0]];


        // Random.Range with int arguments excludes the upper bound, so each living card has an
        // equal chance.
        return cards[live_card[UnityEngine.Random.Range(0, live_num)]];
    }

    /// <summary>
    /// Returns the living cards in deck order as a new array.
    /// </summary>
    public Card[] GetTargets()
    {
        List<Card> list = new List<Card>();
        foreach (Card c in cards)
        {
            if (c.param.currentHp > 0)
                list.Add(c);
        }

        return list.ToArray();
    }

    /// <summary>
    /// 敵攻撃対象のランダム取得
    /// </summary>
    /// <param name="num">対象人数</param>
    /// <returns></returns>
    public Card[] GetRandomTargets(int num)
    {
        // Returns at most num living cards, chosen at random. Returns null when none are alive.
        List<Card> targets = new List<Card>(GetTargets());

        if (targets.Count <= 0)
            return null;

        // 対象人数より、生き残ってる味方の数が多ければ対象をランダムで削る
        if (targets.Count > num)
        {
            // Example: four living cards and num 2 give destruction_num 2. The provoked card is
            // set aside, leaving three. Two of those are removed at random, leaving one, and the
            // provoked card is added back, giving two.
            int destruction_num = targets.Count - num;
            Card provoking_card = null;
            foreach (Card card in targets)
            {
                // 挑発されているキャラは優先して残す
                if (card.GetBuff(Card.BuffType.Provoking) != null)
                {
                    provoking_card = card;
                    targets.Remove(card);
                    break;
                }
            }
            for (int i = 0; i < destruction_num; ++i)
            {
                targets.RemoveAt(UnityEngine.Random.Range(0, targets.Count));
            }

            if (provoking_card != null)
            {
                targets.Add(provoking_card);
            }
        }

        return targets.ToArray();
    }

    /// <summary>
    /// Rebuilds the summon queue from living, unstunned cards whose attribute is in the ATTR row
    /// chosen by SetAttr, then starts the Summon state, or goes Idle if none qualify.
    /// </summary>
    public void Summon()
    {
        summonCount = 0;
        SummonTime = 0;
        _summonList.Clear();

        for (int i=0; i<cards.Count; ++i)
        {
            if (cards[i].param.currentHp <= 0)
                continue;

            // Loops over columns 1 to count of the chosen row. Example: row 3 is {2, 0, 1}, which
            // tests attr 0 and then attr 1.
            for (int j=1; j<ATTR[activeAttr, 0]+1; ++j)
            {
                if (cards[i].param.attr != ATTR[activeAttr, j])
                    continue;

                // A stunned card that matches is not queued. The break still stops its attribute
                // loop.
                Card.Buff buff = cards[i].GetBuff(Card.BuffType.Stun);
                if(buff == null)
                    _summonList.Add(cards[i]);

                break;
            }
        }

        if (_summonList.Count > 0) {
            state = State.Summon;
        } else {
            state = State.Idle;
        }
    }

    public void HideDeck(DeckHideType type)
    {
        HideMove(type);
    }

    public void InitAnswerSkill()
    {
        cards.ForEach(c =>
        {
            if (c.param.currentHp > 0)
                c.InitAnswerSkill();
        });
    }

    public void InitAttack()
    {
        foreach (Card c in cards)
        {
            if (c.param.currentHp > 0)
            {
                c.InitAttack();
            }
        }
    }

    /// <summary>
    /// Snaps any running deck tween to its end first, so the new 0.5-second move starts from a
    /// settled position and does not fight an older tween.
    /// </summary>
    public void HideMove(DeckHideType type)
    {
        iTween.Complete(gameObject);
        iTween.MoveTo(gameObject, iTween.Hash("y", offset_y[(int)type], "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuart));
    }

    // アンサースキルの直接発動
    public void SetupAnswerSkill(QuizManager.TimeState timeState)
    {
        // The first answer skill fires 0.5 seconds after this call. Later ones follow every 0.2
        // seconds.
        ASkillTime = 0.5f;

        cards.ForEach(c =>
        {
            if (c.param.currentHp > 0 && c.param.answerSkillData != null)
            {
                // Only living cards with answer-skill data that are Active or in SpecialSkill are
                // considered. The card then decides for itself from the current combo count.
                if (c.state == Card.State.Active || c.state == Card.State.SpecialSkill)
                {
                    if (timeState < QuizManager.TimeState.Max)
                    {
                        if (c.CanInvokeAnswerSkill(QuestManager.GetInstance().comboNum))
                        {
                            _answerSkillList.Add(c);
                        }
                    }
                }
            }
        });

        // State is set even when nothing was queued. Update then drops back to Idle on the next
        // frame.
        state = DeckManager.State.AnswerSkill;
    }

    /// <summary>
    /// Returns living, unstunned cards whose attribute is in ATTR row attr, in deck order.
    /// </summary>
    public List<Card> GetActiveCardList(int attr)
    {
        List<Card> active_list = new List<Card>();
        cards.ForEach(c =>
        {
            if (c.param.currentHp > 0)
            {
                for (int i = 0; i < ATTR[attr, 0]; ++i)
                {
                    if (c.param.attr == ATTR[attr, 1 + i])
                    {
                        Card.Buff buff = c.GetBuff(Card.BuffType.Stun);
                        if (buff == null)
                        {
                            active_list.Add(c);
                            // This return leaves the lambda for the current card only, so each
                            // card is added at most once and the ForEach goes on to the next card.
                            return;
                        }
                    }
                }
            }
        });

        return active_list;
    }

    /// <summary>
    /// Stores the chosen ATTR row for a later Summon and switches on the attack display of each
    /// living, unstunned card that matches it.
    /// </summary>
    public void SetAttr(int attr)
    {
        activeAttr = attr;
        for (int i=0; i<cards.Count; ++i)
        {
            if (cards[i].param.currentHp <= 0)
                continue;

            for (int j = 1; j < ATTR[activeAttr, 0] + 1; ++j)
            {
                if(cards[i].param.attr != ATTR[activeAttr, j])
                    continue;

                Card.Buff buff = cards[i].GetBuff(Card.BuffType.Stun);
                if (buff == null)
                    cards[i].SetAttackActive(true, true);

                break;
            }
        }
    }

    /// <summary>
    /// スキル発動時カードの属性ボーダー表示
    /// </summary>
    public void SetAllIdle()
    {
        // Switches off the attack display of every living card. Dead cards are left as they are.
        for (int i = 0; i < cards.Count; ++i)
        {
            if (cards[i].param.currentHp > 0)
                cards[i].SetAttackActive(false, true);
        }
    }

    /// <summary>
    /// Sends every living card that matches ATTR row attr to SetGenreLine with the same position.
    /// </summary>
    public void SetGenreLine(int attr, Vector3 pos)
    {
        for (int i = 0; i < cards.Count; ++i)
        {
            if (cards[i].param.currentHp <= 0)
                continue;

            for (int j = 1; j < ATTR[attr, 0] + 1; ++j)
            {
                if (cards[i].param.attr != ATTR[attr, j])
                    continue;

                cards[i].SetGenreLine(pos);
                break;
            }
        }
    }

    /// <summary>
    /// 全滅したかの確認
    /// </summary>
    /// <returns></returns>
    public bool IsGameOver()
    {
        // Returns true only when no card has HP above zero. An empty deck also counts as wiped
        // out.
        foreach (Card c in cards)
            if (c.param.currentHp > 0.0f)
                return false;

        return true;
    }

    /// <summary>
    /// True when every card is back in Idle state, dead cards included.
    /// </summary>
    public bool IsAttackFinished()
    {
        foreach (Card c in cards)
        {
            if (c.state != Card.State.Idle)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Decides whether the helper arrives now. The first dead card found, while the helper is still
    /// savable, starts the arrival and pauses the queues. Later calls keep returning true until
    /// OnSaverArrived resets the state.
    /// </summary>
    public bool IsSaverArrive()
    {
        if (saverCard == null)
            return false;

        if (state == State.SaverArrive)
            return true;

        for (int i = 0; i < cards.Count; ++i)
        {
            // isSaverSavable is cleared before the arrival starts, so a second dead card cannot
            // start another arrival.
            if (isSaverSavable && (cards[i].param.currentHp <= 0))
            {
                isSaverSavable = false;
                SetupSaverArrived(i);
                state = State.SaverArrive;
                return true;
            }
        }

        return false;
    }

    GameObject window;
    GameObject alphaWindow;
    GameObject mutualFollowBonus;
    /// <summary>
    /// First step of the arrival chain. It opens a window showing the helper, and the chain goes on
    /// through OnWindowOpened, then OnSaverArrived, then OnWindowClosed.
    /// </summary>
    public void SetupSaverArrived(int index)
    {
        // The dead card's slot is stored on PlayersStatus. OnWindowOpened reads it back to find
        // the target position and to pass the index on to OnSaverArrived.
        PlayersStatus.GetInstance().saversIndex = index;
        window = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/FlactalWindow"));
        window.transform.parent = GameManager.GetInstance().GuiManager.transform;
        window.transform.localPosition = new Vector3(0, 150, -100);

        // ウインドウにアルファ
        alphaWindow = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AlphaWindow"));
        alphaWindow.transform.parent = window.transform;
        alphaWindow.transform.localPosition = new Vector3(100, 0, -10);

        // 助っ人キャラ登場
        alphaWindow.GetComponentInChildren<SysFontText>().Text = string.Format( GameString.GetString( "HELPER_APPEAR" ), GameManager.GetInstance().currentHelpUserStatusData.name );

        SoundManager.GetInstance().Play(SoundManager.JINGLE.BattleReinforce);

        saverCard.gameObject.SetActive(true);
        saverCard.transform.parent = window.transform;
        // Places the helper in world space, offset from the window: 100 left, 15 down and 30
        // nearer on z.
        saverCard.transform.position = new Vector3(window.transform.position.x - 100, window.transform.position.y - 15, window.transform.position.z - 30);
        saverCard.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        saverCard.CardHPBG.gameObject.SetActive(false);

        // The window starts flattened to y scale 0 and opens to full height in 0.3 seconds.
        // Reaching full height triggers OnWindowOpened.
        window.transform.localScale = new Vector3(1, 0, 1);
        iTween.ScaleTo(window.gameObject, iTween.Hash("y", 1f, "time", 0.3f, "oncomplete", "OnWindowOpened", "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));
    }

    void OnWindowOpened()
    {
        // Moves the helper back under the deck, so its local move target matches the other cards'
        // local positions.
        saverCard.transform.parent = transform;
        // After a 1-second pause, the helper slides in 0.5 seconds to the dead card's spot while
        // shrinking back to scale 1.
        iTween.MoveTo(saverCard.gameObject, iTween.Hash("position", cards[PlayersStatus.GetInstance().saversIndex].transform.localPosition, "islocal", true,
                                                        "time", 0.5f,
                                                        "delay", 1f,
                                                        "easetype", iTween.EaseType.easeInOutQuad,
                                                        "oncomplete", "OnSaverArrived",
                                                        "oncompleteparams", PlayersStatus.GetInstance().saversIndex,
                                                        "oncompletetarget", gameObject));

        iTween.ScaleTo(saverCard.gameObject, iTween.Hash("scale", Vector3.one,
                                                         "time", 0.4f,
                                                         "delay", 1.0f,
                                                         "easetype", iTween.EaseType.linear));

        // Tweens a value from 360 to 0 over 0.4 seconds. OnRotateUpdate applies each value as the
        // helper's z rotation, giving one full spin.
        iTween.ValueTo(gameObject, iTween.Hash("from", 360f,
                                               "to", 0,
                                               "delay", 1.0f,
                                               "time", 0.4f,
                                               "easetype", iTween.EaseType.linear,
                                               "onupdate", "OnRotateUpdate",
                                               "oncomplete", "OnRotateComplete"));

        // The bonus effect shows only when both follow flags on PlayersStatus equal 1. It pops in,
        // then shrinks away 0.6 seconds later.
        if (PlayersStatus.GetInstance().isSaverFollow == 1 && PlayersStatus.GetInstance().isSaverFollower == 1)
        {
            mutualFollowBonus = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/MutualFollowBonus"));
            mutualFollowBonus.transform.parent = saverCard.transform;
            mutualFollowBonus.transform.localPosition = new Vector3(0, 70, 0);
            mutualFollowBonus.transform.localScale = Vector3.one * 2;
            iTween.ScaleTo(mutualFollowBonus, iTween.Hash("scale", Vector3.one,
                                                          "time", 0.2f));
            iTween.ScaleTo(mutualFollowBonus, iTween.Hash("scale", Vector3.zero,
                                                          "time", 0.2f,
                                                          "delay", 0.6f,
                                                          "easetype", iTween.EaseType.easeInQuint,
                                                          "oncomplete", "OnMutualFollowEffectDeleted",
                                                          "oncompletetarget", gameObject));

            Card card = saverCard.GetComponent<Card>();
            card.SetupSpecialSkillChargeEffect();
        }

        saverCard.InitAttack();
    }

    /// <summary>
    /// Runs when the bonus effect finishes shrinking. It sets the helper's special-skill turn
    /// counter to that skill's timing value and shows the ready effect.
    /// </summary>
    void OnMutualFollowEffectDeleted()
    {
        Card card = saverCard.GetComponent<Card>();
        card.param.currentSPTurn = card.param.spSkillData.timing;
        card.SetupSpSkillOkEffect();
    }

    void OnRotateUpdate(float _val)
    {
        // Skips updates once saverCard is null, which OnSaverArrived sets.
        if (saverCard)
            saverCard.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, _val));
    }

    /// <summary>
    /// Ends the arrival. The helper takes slot index and the dead card moves into escape. The
    /// queues resume through Idle, and saverCard is cleared so IsSaverArrive returns false from now
    /// on.
    /// </summary>
    void OnSaverArrived(int index)
    {
        saverCard.CardHPBG.gameObject.SetActive(true);

        state = State.Idle;

        escape = cards[index];
        cards[index] = null;
        cards[index] = saverCard;
        cards[index].isDamageShakeEnable = true;

        cards[index].transform.localRotation = Quaternion.identity;

        // From this point the helper is reached only through cards, not through saverCard.
        saverCard = null;
        escape.gameObject.SetActive(false);

        if (mutualFollowBonus != null)
        {
            Destroy(mutualFollowBonus);
            mutualFollowBonus = null;
        }

        iTween.ScaleTo(window.gameObject, iTween.Hash("y", 1f, "time", 0.3f, "easetype", iTween.EaseType.linear, "oncomplete", "OnWindowClosed", "oncompletetarget", gameObject));
    }

    void OnWindowClosed()
    {
        // Last step of the arrival chain. It frees the window object.
        Destroy(window);
        window = null;
    }

    /// <summary>
    /// Returns the first card with the given awake skill. The search goes through deck order first,
    /// then the off-deck helper (only when checkHelper is true), then the displaced card. Returns
    /// null if none has it.
    /// </summary>
    public Card SearchCardByAwakeSkillType(SkillData.AwakeType awakeType, bool checkHelper = true)
    {
        foreach (Card card in cards)
        {
            if (card.HasAwakeSkill(awakeType) == true)
            {
                return card;
            }
        }

        if (checkHelper == true &&
            saverCard != null &&
            saverCard.param != null &&
            saverCard.param.AwakeSkills != null &&
            saverCard.HasAwakeSkill(awakeType) == true)
        {
            return saverCard;
        }

        if (escape != null &&
            escape.HasAwakeSkill(awakeType) == true)
        {
            return escape;
        }

        return null;
    }

    /// <summary>
    /// Only RecoverHpAfterBattle has an effect. Other queued types are taken off the queue without
    /// doing anything.
    /// </summary>
    private void InvokeAwakeSkill(AwakeSkillExecInfo awakeInfo)
    {
        if (awakeInfo == null)
        {
            return;
        }

        var awakeType = awakeInfo.type;

        switch (awakeType)
        {
            case SkillData.AwakeType.RecoverHpAfterBattle:
                RecoverHpByAwakeSkill(awakeInfo.card);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// type 1 treats param as a percentage of max health, using integer division. Example: health
    /// 2000 and param 15 give 300. Any other type uses param as a flat amount.
    /// </summary>
    public void Recover(Card card, int type, int param, int _attr, bool is_super_skill)
    {
        if (type == 1)
            param = card.param.health * param / 100;

        card.RecoverHp(param, _attr, is_super_skill);
    }


    /// <summary>
    /// パーティ単位での回復
    /// // スキルのHP回復の処理をDeckにしたかった為、この場所にあります
    /// </summary>
    public void RecoverParty(int type, int param, int _attr, bool is_super_skill)
    {
        // Heals each living card with the same arguments, so a percentage heal scales with each
        // card's own health.
        cards.ForEach(c =>
        {
            if (c.param.currentHp > 0.0f)
            {
                Recover(c, type, param, _attr, is_super_skill);
            }
        });
    }

    /// <summary>
    /// 戦闘後回復
    /// </summary>
    public void RecoverHpByAwakeSkill()
    {
        // Queues a RecoverHpAfterBattle activation for every card that has one, then for the
        // off-deck helper and the displaced card. Each activation fires 0.3 seconds apart through
        // Update.
        foreach (Card card in cards)
        {
            if (card.HasAwakeSkill(SkillData.AwakeType.RecoverHpAfterBattle) == true)
            {
                SetupAwakeSkill(SkillData.AwakeType.RecoverHpAfterBattle, card);
            }
        }

        // isSaverSavable being true means the helper has not entered the deck, so its skill would
        // not be found in cards.
        if (isSaverSavable &&
            saverCard != null &&
            saverCard.param != null &&
            saverCard.param.AwakeSkills != null &&
            saverCard.HasAwakeSkill(SkillData.AwakeType.RecoverHpAfterBattle) == true)
        {
            SetupAwakeSkill(SkillData.AwakeType.RecoverHpAfterBattle, saverCard);
        }

        if (escape != null &&
            escape.HasAwakeSkill(SkillData.AwakeType.RecoverHpAfterBattle) == true)
        {
            SetupAwakeSkill(SkillData.AwakeType.RecoverHpAfterBattle, escape);
        }
    }


    /// <summary>
    /// Runs one queued activation. The card computes the attribute, amount, value type and target
    /// scope of its own awake skill.
    /// </summary>
    private void RecoverHpByAwakeSkill(Card card)
    {
        var isSuperSkill = true;

        Int32 attr;
        Int32 param, type, targetType;
        card.CalculateRecoverAwakeSkill(SkillData.AwakeType.RecoverHpAfterBattle, out attr, out param, out type, out targetType);

        // targetType 0 heals only the skill owner, and only while it is alive. Any other value
        // heals every living card.
        if (targetType == 0)
        {
            if (card.param.currentHp > 0)
            {
                Recover(card, type, param, attr, isSuperSkill);
            }
        }
        else
        {
            RecoverParty(type, param, attr, isSuperSkill);
        }
    }

    /// <summary>
    /// スキルによる防御上昇
    /// </summary>
    /// <param name="type"></param>
    /// <param name="param"></param>
    public void Guard(Card card, int attr, int type, int param)
    {
        // Passes the guard increase straight to the card.
        card.AddGuard(attr, type, param);
    }

    /// <summary>
    /// スキルによるパーティ防御上昇
    /// </summary>
    /// <param name="type"></param>
    /// <param name="param"></param>
    public void GuardParty(int attr, int type, int param)
    {
        // Gives the same guard increase to every living card.
        cards.ForEach(c =>
        {
            if (c.param.currentHp > 0.0f)
            {
                Guard(c, attr, type, param);
            }
        });
    }

    /// <summary>
    /// パーティ全体の攻撃力を上げる(アンサースキル)
    /// </summary>
    /// <param name="attr">属性</param>
    /// <param name="percentage">％</param>
    /// <param name="value">固定</param>
    public void AttackUpParty(int attr, float percentage, int value)
    {
        // Adds to the answer-skill attack bonuses of every matching card that is not Idle. Calls
        // add up, and HP is not checked.
        foreach (Card card in cards)
        {
            if (Utils.ContainsAttr(attr, card.param.attr) == true && card.state != Card.State.Idle)
            {
                card.attackUpPercentageAS += percentage;
                card.attackUpValueAS += value;
            }
        }
    }

    /// <summary>
    /// アンサースキルの攻撃力アップのエフェクト
    /// </summary>
    /// <param name="attr"></param>
    public void AttackUpPartyEffect(int attr)
    {
        // Plays the answer-skill attack-up effect on the same cards AttackUpParty affects.
        foreach (Card card in cards)
        {
            if (Utils.ContainsAttr(attr, card.param.attr) == true &&
                card.state != Card.State.Idle)
            {
                card.AnswerAttackUpEffect();
            }
        }
    }

    /// <summary>
    /// スキルによる攻撃力増加
    /// </summary>
    public void SetupSpecialAttackBoost(int targetAttr, int attackValue, int valueType, int attackAttr, int turn)
    {
        // With turn 0 the party version applies nothing at all.
        if (turn == 0)
        {
            // skip
            return;
        }

        foreach (Card card in cards)
        {
            if (card.param.currentHp <= 0)
            {
                // 死者はスルー
                continue;
            }

            // targetAttr is a bit mask with one bit per attribute. Shift binds tighter than &, so
            // example: attr 2 gives 4, and a mask of 5 (bits 0 and 2) matches it.
            if ((1 << card.param.attr & targetAttr) == 0)
            {
                // 対象外属性はスルー
                continue;
            }

            card.AttackUpEffect();
            card.SetupBuff(Card.BuffType.AttackBoost, attackValue, valueType, attackAttr, turn);
        }
    }

    /// <summary>
    /// カード単体のスキルによる攻撃力増加
    /// </summary>
    /// <param name="card">対象カード</param>
    /// <param name="attackValue">攻撃力増加量</param>
    /// <param name="valueType">数値タイプ (0:値 1:%)</param>
    /// <param name="attackAttr">攻撃属性</param>
    /// <param name="turn">継続ターン数（0:永続）</param>
    public void SetupSpecialAttackBoost(Card card, int attackValue, int valueType, int attackAttr, int turn)
    {
        // Unlike the party version, this one does not check turn, so turn 0 is passed on to the
        // buff.
        if (card.param.currentHp <= 0)
        {
            // 死者はスルー
            return;
        }

        card.SetupBuff(Card.BuffType.AttackBoost, attackValue, valueType, attackAttr, turn);
    }

    /// <summary>
    /// スキルによる防御力増加
    /// </summary>
    public void SetupSpecialGuard(int target_attr, int guard_value, int value_type, int guard_attr, int turn)
    {
        // Skips when turn is 0, and filters cards by life and attribute bit like
        // SetupSpecialAttackBoost.
        if (turn == 0)
        {
            // skip
            return;
        }

        foreach (Card card in cards)
        {
            if (card.param.currentHp <= 0)
            {
                // 死者はスルー
                continue;
            }

            if ((1 << card.param.attr & target_attr) == 0)
            {
                // 対象外属性はスルー
                continue;
            }

            // Each guarded card gets its own shield effect object as a child, rotated to match the
            // card.
            GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_shield"));
            obj.transform.parent = card.transform;
            obj.transform.localPosition = new Vector3(0, 0, -1);
            obj.transform.localScale = Vector3.one;
            obj.transform.rotation = card.transform.rotation;

            card.SetupBuff(Card.BuffType.Guard, guard_value, value_type, guard_attr, turn);
        }
    }

    /// <summary>
    /// スキルによる回復再生
    /// </summary>
    /// <param name="targetAttr">対象属性</param>
    /// <param name="regenerationValue">回復量</param>
    /// <param name="valueType"></param>
    /// <param name="turn">継続ターン数（0:永続）</param>
    public void SetupSpecialRegeneration(int targetAttr, int regenerationValue, int valueType, int turn)
    {
        // Skips when turn is 0, and filters cards by life and attribute bit like the other party
        // buffs.
        if (turn == 0)
        {
            // skip
            return;
        }

        foreach (Card card in cards)
        {
            if (card.param.currentHp <= 0)
            {
                // 死者はスルー
                continue;
            }

            if ((1 << card.param.attr & targetAttr) == 0)
            {
                // 対象外属性はスルー
                continue;
            }

            card.RegenerationEffect();
            // The buff's attribute argument is always the constant 7 here, unlike the attack and
            // guard buffs, which take it from the caller.
            card.SetupBuff(Card.BuffType.Regeneration, regenerationValue, valueType, 7, turn);
        }
    }

    /// <summary>
    /// カード単体のスキルによる回復再生
    /// </summary>
    public void SetupSpecialRegeneration(Card card, int regenerationValue, int valueType, int turn)
    {
        // Skips dead cards. Does not check turn.
        if (card.param.currentHp <= 0)
        {
            return;
        }

        card.SetupBuff(Card.BuffType.Regeneration, regenerationValue, valueType, 7, turn);
    }

    /// <summary>
    /// スキルによるステータス異常回復(SkillData.BitFlagStatus参照)
    /// </summary>
    /// <param name="recoverStatusBitFlag">回復ステータスBitフラグ</param>
    public void SetupSpecialRecoverStatus(int recoverStatusBitFlag)
    {
        // A mask of zero or less does nothing.
        if (recoverStatusBitFlag <= 0)
        {
            return;
        }

        // Every card is passed on, dead ones included. Any filtering is left to
        // Card.RecoverStatus.
        foreach (Card card in cards)
        {
            SetupSpecialRecoverStatus(card, recoverStatusBitFlag);
        }
    }

    /// <summary>
    /// カード単体のスキルによるステータス異常回復
    /// </summary>
    public void SetupSpecialRecoverStatus(Card card, int recoverStatusBitFlag)
    {
        if (recoverStatusBitFlag <= 0)
        {
            return;
        }

        card.RecoverStatus(recoverStatusBitFlag, false);
    }

    /// <summary>
    /// スキルによる必殺ゲージ増加
    /// </summary>
    /// <param name="num">増加量</param>
    /// <param name="attr">対象属性</param>
    /// <param name="isOwn">発動カードを含めるか</param>
    public void SetupSpecialHaste(Card _skillCard, int num, int attr, bool isOwn)
    {
        // The recovery sound plays once, before any filtering, even if no card ends up affected.
        SoundManager.GetInstance().Play(SoundManager.SE.Recovery, -1);

        foreach (Card card in cards)
        {
            if (card.param.currentHp <= 0)
            {
                continue;
            }

            if ((1 << card.param.attr & attr) == 0)
            {
                continue;
            }

            // When isOwn is false, the casting card is skipped. A null _skillCard skips no one.
            if (!isOwn && _skillCard != null && card == _skillCard)
            {
                continue;
            }

            card.PlaySSHaste(num);
        }
    }

    /// <summary>
    /// 敏捷エフェクト
    /// </summary>
    /// <param name="attr">対象の属性</param>
    public void SetupSpecialQuick(int num, int attr)
    {
        // Plays the quick effect with num on every living card whose attribute bit is in attr.
        foreach (Card card in cards)
        {
            if (card.param.currentHp <= 0)
            {
                continue;
            }

            if ((1 << card.param.attr & attr) == 0)
            {
                continue;
            }

            card.PlaySSQuick(num);
        }
    }

    /// <summary>
    /// バフを全部消す
    /// </summary>
    public void DestroyBuffAll()
    {
        // Skips null entries and cards with no buffs, and clears the buffs of the rest.
        foreach (Card card in cards)
        {
            if (card == null)
                continue;

            if (card.buffs.Count <= 0)
                continue;

            card.DestroyBuffs();
        }
    }

    /// <summary>
    /// 攻撃中のカードが居るか確認
    /// </summary>
    /// <returns></returns>
    public bool IsAttacker()
    {
        // True while at least one living card is in Active state.
        foreach (Card card in cards)
        {
            if (card.param.currentHp > 0 && card.state == Card.State.Active)
            {
                return true;
            }
        }

        return false;
    }

    public void SetDefaultPos(float _time)
    {
        foreach (Card card in cards)
        {
            if (card.param.currentHp > 0)
                card.SetDefaultPos(_time, iTween.EaseType.easeOutQuad);
        }
    }

    public void AddCollect(int num)
    {
        foreach (Card card in cards)
        {
            if (card.param.currentHp > 0)
                card.AddCollect(num);
        }
    }

    /// <summary>
    /// Compares references and returns the slot of card, or -1 if it is not in the deck.
    /// </summary>
    public int GetIndex(Card card)
    {
        int index = 0;

        foreach (Card c in cards)
        {
            if (c == card)
            {
                return index;
            }
            ++index;
        }

        return -1;
    }

    /// <summary>
    /// 死者蘇生全体攻撃
    /// </summary>
    public void SetResurrectionAll()
    {
        // シーザーの必殺チャージ強制発動
        SetSpecialSkillActive();

        // Revives every card at full health, using its health value cast to int.
        foreach (Card card in cards)
        {
            card.SetResurrection((int)card.param.health, false);
        }

        // If the helper had replaced a card, the displaced card is revived and put back in its
        // slot. The helper goes back to saverCard, hidden, and saversIndex is reset to -1.
        if (escape != null)
        {
            escape.SetAttackActive(true, false);
            escape.SetResurrection((int)escape.param.health, false);
            int saverIndex = PlayersStatus.GetInstance().saversIndex;
            PlayersStatus.GetInstance().saversIndex = -1;

            saverCard = cards[saverIndex];
            cards[saverIndex] = null;
            cards[saverIndex] = escape;
            escape = null;

            saverCard.SetResurrection((int)saverCard.param.health, true);
            saverCard.gameObject.SetActive(false);
            cards[saverIndex].gameObject.SetActive(true);
            cards[saverIndex].state = Card.State.Idle;
            cards[saverIndex].cardObject.transform.localPosition = new Vector3(0, 10, 0);
            escape = null;

            // Marks the helper savable again, so a later death can bring it back through
            // IsSaverArrive.
            isSaverSavable = true;
        }
    }

    /// <summary>
    /// 死者蘇生: スキルの回数をリセットする
    /// </summary>
    public void ResetSkillUsageCountAll()
    {
        foreach (Card card in cards)
        {
            card.ResetSkillUsageCount();
        }
    }

    private void SetSpecialSkillActive()
    {
        // Forces the special skill on every deck card, the displaced card and the helper, wherever
        // each currently is.
        foreach (Card card in cards)
        {
            card.ForceActiveSpecialSkill();
        }

        if (escape != null)
        {
            escape.ForceActiveSpecialSkill();
        }

        if (saverCard != null)
        {
            saverCard.ForceActiveSpecialSkill();
        }
    }

    /// <summary>
    /// 生存したカードのリストを返す
    /// </summary>
    /// <returns></returns>
    public List<Card> GetAliveCards()
    {
        // Returns a new list of living cards in deck order.
        List<Card> list = new List<Card>();

        foreach (Card card in cards)
        {
            if (card.param.currentHp > 0)
            {
                list.Add(card);
            }
        }

        return list;
    }

    /// <summary>
    /// ASLabelのアニメーションを全て破棄する
    /// </summary>
    public void DestroyASLabelAnimation()
    {
        foreach (Card card in cards)
        {
            card.DestroyAsLabelAnimation();
        }
    }

    public void ForceReversePosition()
    {
        // Resets every card's position and then stops all target-line coroutines.
        foreach (Card card in cards)
        {
            card.ForceReversePosition();
        }

        DestroyTargetLines();
    }

    public bool IsSpSKillNowActive()
    {
        // True if any card, alive or dead, is in the SpecialSkill state.
        foreach (Card card in cards)
        {
            if (card.state == Card.State.SpecialSkill)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sums param.attack over the cards GetActiveCardList returns for ATTR row attr. Example:
    /// matching cards with attack 300 and 450 give 750. Stunned cards add nothing.
    /// </summary>
    public int GetAttackPower(int attr)
    {
        var activeCards = GetActiveCardList(attr);

        int attack = 0;
        foreach (Card c in activeCards)
        {
            if (c.param.currentHp <= 0)
                continue;

            var userDeckData = c.param;
            if (userDeckData == null)
            {
                continue;
            }

            attack += userDeckData.attack;
        }

        return attack;
    }

    // 敵のスキル攻撃のターゲットライン
    public void CreateTargetLines(Card ignore_card)
    {
        // Starts the named target-line coroutine on each living card except ignore_card.
        foreach (Card card in cards)
        {
            if (card == ignore_card)
            {
                continue;
            }

            if (card.param.currentHp <= 0)
            {
                continue;
            }

            card.StartCoroutine("OnSetupTargetLine");
        }
    }

    // 敵のスキル攻撃のターゲットライン 削除
    public void DestroyTargetLines()
    {
        // Stops the coroutine by name on every card, including ones CreateTargetLines skipped.
        foreach (Card card in cards)
        {
            card.StopCoroutine("OnSetupTargetLine");
        }
    }

    /// <summary>
    /// Snaps all running tweens on every card to their end.
    /// </summary>
    public void CompleteAllITween()
    {
        foreach (Card card in cards)
        {
            iTween.Complete(card.gameObject);
        }
    }


    /// <summary>
    /// 全員パッシブ状態か判断
    /// </summary>
    /// <returns></returns>
    public bool IsAllIdle()
    {
        // Same test as IsAttackFinished: every card, alive or dead, must be Idle.
        foreach (Card card in cards)
        {
            if (card.state != Card.State.Idle)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 全員パッシブかアクティブか
    /// </summary>
    /// <returns></returns>
    public bool IsAllIdleOrAvtive()
    {
        // Returns false as soon as any card is in a state other than Idle or Active.
        foreach (Card card in cards)
        {
            if (card.state == Card.State.Idle || card.state == Card.State.Active)
            {
                continue;
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// ボタンのトリガー
    /// </summary>
    /// <param name="is_active">ボタンを有効にするか</param>
    public void SetEnableAllCardButton(bool is_active)
    {
        // Enables or disables the tap button of each living card. Dead and null cards keep their
        // current button state.
        foreach (Card card in cards)
        {
            if (card == null)
            {
                continue;
            }

            if (card.param == null)
            {
                continue;
            }

            if (card.param.currentHp > 0)
            {
                card.CardBody.GetComponent<EX2D_Button>().enabled = is_active;
            }
        }
    }

    /// <summary>
    /// True if any living, non-null card has a Poison buff.
    /// </summary>
    public bool PoisonCardExists()
    {
        foreach (Card card in cards)
        {
            if (card != null && card.GetHP() > 0)
            {
                Card.Buff buff = card.GetBuff(Card.BuffType.Poison);
                if (buff != null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void PoisonDamage()
    {
        // Calls PoisonDamage on every living, non-null card. The card is left to decide what to do
        // with its own poison state.
        foreach (Card card in cards)
        {
            if (card != null && card.GetHP() > 0)
            {
                Card.Buff buff = card.GetBuff(Card.BuffType.Poison);
                if (card != null)
                {
                    card.PoisonDamage();
                }
            }
        }
    }

    /// <summary>
    /// スキル発動者、死亡者以外のHP陣営犠牲
    /// </summary>
    public void SacrificeDamage_us(Card skillCard, bool is_super_skill)
    {
        // Reads the damage type and amount from the caster's special skill. Type 1 is a percentage
        // of each target's own health. Example: health 1500 and amount 10 give 150. The caster and
        // dead cards are spared.
        int damageType = skillCard.param.spSkillData.param2;
        int damageValue = skillCard.param.spSkillData.param3;

        foreach (Card card in cards)
        {
            if (card != null && card != skillCard && card.GetHP() > 0)
            {
                int true_damage = damageValue;
                if (damageType == 1)
                {
                    true_damage = card.param.health * true_damage / 100;
                }

                card.SacrificeDamage_us(true_damage, is_super_skill);
            }
        }
    }

    public bool RegenerationCardExists()
    {
        // True if any living, non-null card has a Regeneration buff.
        foreach (Card card in cards)
        {
            if (card != null && card.GetHP() > 0)
            {
                Card.Buff buff = card.GetBuff(Card.BuffType.Regeneration);
                if (buff != null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void DoRegeneration()
    {
        // Calls DoRegeneration on every living, non-null card.
        foreach (Card card in cards)
        {
            if (card != null && card.GetHP() > 0)
            {
                Card.Buff buff = card.GetBuff(Card.BuffType.Poison);
                if (card != null)
                {
                    card.DoRegeneration();
                }
            }
        }
    }

    /// <summary>
    /// Adds one when escape is set, plus one for each card in the deck at zero HP or below.
    /// </summary>
    public int GetDeadCount()
    {
        int count = 0;
        if (escape != null)
        {
            ++count;
        }
        foreach (var param in EL_Singleton<DeckManager>.GetInstance().cards)
        {
            if (param.param.currentHp <= 0)
            {
                ++count;
            }
        }
        return count;
    }

    /// <summary>
    /// Totals param, param2 and param3 of every valid awake skill of type 4 across deckData and the
    /// off-deck helper. Returns one Lv1 entry per point of param, then the Lv2 entries, then the
    /// Lv3 entries. Example: totals 1, 2 and 0 give [Lv1, Lv2, Lv2]. deckData must already be set
    /// by InitCardList.
    /// </summary>
    public int[] GetAdditionSingleColor()
    {
        int addLv1 = 0;
        int addLv2 = 0;
        int addLv3 = 0;
        foreach (UserDeckData userDeckData in EL_Singleton<DeckManager>.GetInstance().deckData)
        {
            if (userDeckData.AwakeSkills != null)
            {
                foreach (SkillData skillData in Utils.GetValidAwakeSkills(userDeckData))
                {
                    if (skillData.type == 4)
                    {
                        addLv1 += skillData.param;
                        addLv2 += skillData.param2;
                        addLv3 += skillData.param3;
                    }
                }
            }
        }

        // Only a helper still stored in saverCard is counted. After OnSaverArrived clears it, the
        // helper's skills are not counted here.
        if (saverCard != null &&
            saverCard.param != null &&
            saverCard.param.AwakeSkills != null)
        {
            foreach (SkillData skillData in Utils.GetValidAwakeSkills(saverCard.param))
            {
                if (skillData.type == 4)
                {
                    addLv1 += skillData.param;
                    addLv2 += skillData.param2;
                    addLv3 += skillData.param3;
                }
            }
        }

        List<int> addList = new List<int>();
        for (int i = 0; i < addLv1; ++i)
        {
            addList.Add((int)QuestManager.BattleLevel.Lv1);
        }
        for (int i = 0; i < addLv2; ++i)
        {
            addList.Add((int)QuestManager.BattleLevel.Lv2);
        }
        for (int i = 0; i < addLv3; ++i)
        {
            addList.Add((int)QuestManager.BattleLevel.Lv3);
        }

        return addList.ToArray();
    }
}
