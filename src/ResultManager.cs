/*
 * Runs the after-quest result screen as a chain of iTween steps. Once Init sets STATE_INIT, Update
 * waits for the master fade to end. The screen then slides in and counts up money, experience and
 * reward cards, and finally slides in the OK button. Each completion callback calls ChangeState
 * and starts the next tween, and a press on the background jumps the current stage to its end.
 * Level-ups interrupt the experience count with an animation, and later with a series of queued
 * dialogs. Pressing OK then leads through present, follow-request or PVN result screens before the
 * scene changes.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Result manager.
/// </summary>
public class ResultManager : EL_Singleton<ResultManager>
{
	/// <summary>
	/// Callback type used by ShowDialog, invoked at most once, when that dialog's close-complete
	/// delegate fires.
	/// </summary>
	public delegate void OnShowDialogComplete ();

	/// <summary>
	/// Stages of the result sequence, stored in state. Update and OnBGPressed switch on the value,
	/// and ChangeState uses it to decide which of the two buttons is enabled.
	/// </summary>
	public const int STATE_INIT = 0;
	public const int STATE_MOVE_MONEY = 1;
	public const int STATE_COUNT_MONEY = 2;
	public const int STATE_MOVE_EXP = 3;
	public const int STATE_COUNT_EXP = 4;
	public const int STATE_MOVE_CARD = 5;
	public const int STATE_COUNT_CARD = 6;
	public const int STATE_MOVE_OK = 7;
	public const int STATE_IDLE = 8;
	public const int STATE_TUTORIAL = 9;
	public const int STATE_FOLLOW_DIALOG = 10;
	public const int STATE_EXIT = 11;
	public const int STATE_LEVEL_UP = 12;
	public const int STATE_DIALOG = 13;

	/// <summary>
	/// Stagger in seconds between reward card animations. Card i starts at i * 0.2, so with 6 cards
	/// the last one starts at 1.0s and the whole stage waits 1.2s.
	/// </summary>
	private const float CARD_RAG = 0.2f;

	[SerializeField] private GameObject Money;
	[SerializeField] private GameObject Exp;
	[SerializeField] private GameObject Card;
	[SerializeField] private SysFontText questTitle;
	[SerializeField] private SysFontText stageTitle;
	/// <summary>
	/// Reward being shown. SetRewardData swaps in an empty RewardData with an empty card list when
	/// it is given null, so later code can read it without null checks.
	/// </summary>
	private RewardData data;
	private RewardCard[] card;
	/// <summary>
	/// LevelData entries, one per level gained. Its Count caps how many level-ups UpdateExpParam
	/// may trigger, and its entries are summed for the level-up dialogs.
	/// </summary>
	private ArrayList levelUpList;

	[SerializeField] private exSpriteFont exp;
	[SerializeField] private exSpriteBorder expBar;
	[SerializeField] private exSpriteFont expNext_Head;
	[SerializeField] private exSpriteFont expNext;
	[SerializeField] private GameObject bg;
	[SerializeField] private exSpriteFont money;
	private UserDeckData[] cards;
	private GameObject[] cardObj;
	private GameObject levelUp;
	/// <summary>
	/// Player experience before this reward. It is the base that exp_now is computed from.
	/// </summary>
	private int exp_old;
	/// <summary>
	/// Running total, exp_old + exp_tmp, displayed against exp_max.
	/// </summary>
	private int exp_now;
	/// <summary>
	/// Experience granted by this reward. It is the target value of the experience count tween.
	/// </summary>
	private int exp_add;
	/// <summary>
	/// Experience at which the current level began. It is the left edge of the gauge and is moved
	/// up to the old exp_max on each level-up.
	/// </summary>
	private int exp_min;
	/// <summary>
	/// Experience needed to reach the next level. A value of zero or less marks the player as max
	/// level.
	/// </summary>
	private int exp_max;
	/// <summary>
	/// Experience counted so far in this animation, capped at exp_max - exp_old. ResumeExpCount
	/// restarts the tween from this value after a level-up.
	/// </summary>
	private int exp_tmp;
	private bool m_IsMaxLevel = false;
	
	private bool _isExistClearPresent = false;
	/// <summary>
	/// Clear count formatted into the clear-present dialog. It stays -1 until SetRewardData copies
	/// it from the reward.
	/// </summary>
	private int _clearNumForPresent = -1;
	
	private int money_add;
	public int state = 0;
	/// <summary>
	/// Number of level-ups already played. It indexes levelUpList for the next level's threshold.
	/// </summary>
	private int level_count = 0;
	/// <summary>
	/// Full pixel width of the experience gauge, captured once so widths can be scaled as a
	/// fraction of it.
	/// </summary>
	private float expGaugeWidthX = 0f;

	private GameObject pvnResult;

	private GameObject guildEvResult;

	/// <summary>
	/// The button_bg.
	/// </summary>
	[SerializeField] private EX2D_Button button_bg;
	
	/// <summary>
	/// The button_ok.
	/// </summary>
	[SerializeField] private EX2D_Button button_ok;

	/// <summary>
	/// Social post button created by SetSnsButton_us, and destroyed when the guild event result
	/// opens.
	/// </summary>
	private GameObject postSns;

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	protected override void Initialize ()
	{
		// Must run before any UpdateExpParam call, because gauge widths are computed as fractions
		// of this cached width.
		expGaugeWidthX = expBar.width;
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init ()
	{
		// Setting STATE_INIT arms Update, which starts the money slide once the master fade
		// finishes.
		ChangeState (STATE_INIT);
		
		// When the GameManager holds a positive m_quizCheatCount, sends the count followed by
		// m_quizCheatStr as CHEAT_USER sub-data. It then resets both so the same values are not
		// sent twice.
		if(EL_Singleton<GameManager>.GetInstance().m_quizCheatCount > 0){
			EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.CHEAT_USER,
			    					EL_Singleton<GameManager>.GetInstance().m_quizCheatCount.ToString() +
			                        EL_Singleton<GameManager>.GetInstance().m_quizCheatStr);
			EL_Singleton<GameManager>.GetInstance().m_quizCheatCount = 0;
			EL_Singleton<GameManager>.GetInstance().m_quizCheatStr = String.Empty;
		}
	}

	/// <summary>
	/// Sets the result data.
	/// </summary>
	/// <param name="_reward">_reward.</param>
	/// <param name="_list">_list.</param>
	public void SetRewardData (RewardData _reward, ArrayList _list)
	{
		data = _reward;
		levelUpList = _list;
		// A null reward or level list becomes an empty one, so the card loop and the level-up
		// checks see zero entries instead of failing.
		if ( data == null ) {
			data = new RewardData();
			data.cardDataList = new ArrayList();
		}
		
		if ( levelUpList == null ) {
			levelUpList = new ArrayList();
		}

		PlayersStatus ps = EL_Singleton<PlayersStatus>.GetInstance();

		level_count = 0;
		// Starts the gauge from the player's last recorded experience and level bounds.
		// UpdateExpParam(0) then draws the starting bar, with no experience counted yet.
		exp_old = ps.Last_Exp;
		exp_now = exp_old;
		exp_min = ps.Last_NowLevelStartExp;
		exp_max = ps.Last_MaxExp;
		exp_add = data.exp;
		exp_tmp = 0;
		UpdateExpParam ( 0f );

		money_add = data.money;
		// Money display starts at 0, and OnMoneyCountUpdate counts it up to money_add.
		money.text = 0.ToString();
		money.Commit();

		Texture2D[] texs = EL_Singleton<GameManager>.GetInstance().GetResultCardTextures();

		// The array is sized to the card list. If the loop breaks on a null entry, the remaining
		// slots stay null, and OnCardMoveComplete and OnBGPressed skip null slots.
		card = new RewardCard[data.cardDataList.Count];
		for ( int i = 0; i < card.Length; i++ ) {
			try {
				CardData cardData = (CardData)data.cardDataList[i];
				if ( cardData == null ) {
					break;
				}
				// Each card takes the matching texture from GetResultCardTextures by index. An
				// exception for one card is logged and the loop continues with the next.
				card[i] = ((GameObject)Instantiate(Resources.Load("Prefabs/Result/RewardCard"))).GetComponent<RewardCard>();
				
				cardData.smallTexture = texs[i];
				
				card[i].SetCardData(cardData);
				card[i].transform.parent = bg.transform;
				// Lays out cards in rows of five, 75 apart horizontally and 60 apart vertically.
				// For example, i = 7 gives x = -150 + 2 * 75 = 0 and y = -80 - 60 = -140.
				card[i].transform.localPosition = new Vector3(-150 + (i % 5) * 75, -80 - ((i / 5) * 60), -10);
				Utils.DeactivateChildren ( card[i].gameObject, true );
			} catch ( Exception e ) {
				Debug.LogError ( "Result Manager Exception1:" + e.ToString () );
			}
		}

		// Parks each panel and the OK button at x = 550, so the later MoveTo calls to x = 0 slide
		// them into view.
		Money.transform.localPosition = new Vector3 ( 550, Money.transform.localPosition.y, Money.transform.localPosition.z );
		Exp.transform.localPosition = new Vector3 ( 550, Exp.transform.localPosition.y, Exp.transform.localPosition.z );

		Card.transform.localPosition = new Vector3 ( 550, Card.transform.localPosition.y, Card.transform.localPosition.z );
		
		button_ok.gameObject.transform.localPosition = new Vector3 ( 550, button_ok.gameObject.transform.localPosition.y, button_ok.gameObject.transform.localPosition.z );

		// At max level there is no next threshold. The gained amount is shown as is, the
		// next-level header is hidden, a max-level string is shown and the gauge is drawn full.
		// OnExpMoveComplete then skips the count.
		m_IsMaxLevel = exp_max <= 0;
		if (m_IsMaxLevel) {
			exp.text = exp_add.ToString ();
			exp.Commit ();
			expNext_Head.gameObject.SetActive(false);
			expNext.text = GameString.GetString("RESULT_MAX_LEVEL");
			expNext.Commit ();
			expBar.width = expGaugeWidthX;
			expBar.Commit ();
		}
		
		_isExistClearPresent = data.isExistClearPresent;
		_clearNumForPresent = data.clearNum;

		// Builds the social post button now, while questTitle and the PVN result data are
		// available.
		SetSnsButton_us();
	}

	/// <summary>
	/// Sets the treasure cards.
	/// </summary>
	/// <param name="_cards"></param>
	public void SetTresureCards(UserDeckData[] _cards){
		cards = _cards;

		// Places one model per treasure card under this object in rows of five, each 30 apart,
		// with rows moving upward. For example, i = 6 lands at x = -70, y = -70. An exception for
		// one card is logged and the loop continues.
		cardObj = new GameObject[cards.Length];
		for ( int i = 0; i < cardObj.Length; i++ ) {
			try {
				cardObj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Models/ita"));
				cardObj[i].transform.parent = this.transform;
				cardObj[i].transform.localPosition = new Vector3(-100 + (i % 5) * 30, -100 + ((i / 5) * 30), -10);
				cardObj[i].transform.localScale = new Vector3 ( 1f, 1f, 1f );
				cardObj[i].renderer.material.mainTexture = cards[i].smallTexture;
			} catch ( Exception e ) {
				Debug.LogError ( "Result Manager Exception1:" + e.ToString () );
			}
		}
	}

	/// <summary>
	/// Sets the result info.
	/// </summary>
	/// <param name="_qTitle"></param>
	/// <param name="_sTitle"></param>
	public void SetResultInfo ( string _qTitle, string _sTitle )
	{
		questTitle.Text = _qTitle;
		// The stage title has every "@@" removed before it is displayed.
		stageTitle.Text = _sTitle.Replace ( "@@", string.Empty );
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update ()
	{
		// Only STATE_INIT does anything here. Every later stage is driven by tween callbacks and
		// button presses, not by polling.
		switch ( state ) {
		case STATE_INIT:
			if ( !EL_Singleton<FaderManager>.GetInstance().isFading ( FaderManager.TYPE.MASTER ) ) {
				MoneyMove();
			}
			break;
	
		default:
			break;
		}

	}

	/// <summary>
	/// Moneies the move.
	/// </summary>
	private void MoneyMove ()
	{
		ChangeState ( STATE_MOVE_MONEY );
		// Slides the money panel to x = 0 over 0.5s, then calls OnMoneyMoveComplete on this
		// object.
		iTween.MoveTo ( Money.gameObject, iTween.Hash (
			"x", 0,
			"time", 0.5f,
			"oncomplete", "OnMoneyMoveComplete",
			"oncompletetarget", gameObject
		) );
		EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.SE.UI_Move );
	}

	/// <summary>
	/// Raises the money move complete event.
	/// </summary>
	private void OnMoneyMoveComplete ()
	{
		ChangeState ( STATE_COUNT_MONEY );
		// Counts from 0 to money_add over money_add * 0.003s, capped at 5s. For example, 1000
		// takes 3s, and anything above about 1667 takes the full 5s.
		iTween.ValueTo ( Money.gameObject, iTween.Hash (
			"from", 0,
			"to", money_add,
			"time", Mathf.Min ( money_add * 0.003f, 5f ),
			"onupdate", "OnMoneyCountUpdate",
			"onupdatetarget", gameObject,
			"oncomplete", "OnMoneyCountComplete",
			"oncompletetarget", gameObject
		) );
	}

	/// <summary>
	/// Raises the money count update event.
	/// </summary>
	/// <param name="_val">_val.</param>
	private void OnMoneyCountUpdate ( float _val )
	{
		// The tween passes floats, so the value is truncated to a whole number for display.
		money.text = ((int)_val) + "";
		money.Commit();
	}

	/// <summary>
	/// Raises the money count complete event.
	/// </summary>
	private void OnMoneyCountComplete ()
	{
		ChangeState ( STATE_MOVE_EXP );
		iTween.MoveTo ( Exp.gameObject, iTween.Hash (
			"x", 0,
			"time", 0.5f,
			"oncomplete", "OnExpMoveComplete",
			"oncompletetarget", gameObject
		) );
		EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.SE.UI_Move );
	}

	/// <summary>
	/// Raises the exp move complete event.
	/// </summary>
	private void OnExpMoveComplete ()
	{
		// At max level the count and level-up logic are skipped, and the flow goes straight on to
		// the level-up dialog step.
		if ( m_IsMaxLevel ) {
			OnExpComplete();
			return;
		}
		
		ResumeExpCount();
	}

	/// <summary>
	/// Resumes the exp count.
	/// </summary>
	private void ResumeExpCount ()
	{
		ChangeState ( STATE_COUNT_EXP );
		// Counts from exp_tmp rather than 0, so after a level-up pause it resumes where it
		// stopped. Duration is exp_add * 0.01s, capped at 5s, so 300 takes 3s.
		iTween.ValueTo ( Exp.gameObject, iTween.Hash (
			"from", exp_tmp,
			"to", exp_add,
			"time", Mathf.Min ( exp_add * 0.01f, 5f ),
			"onupdate", "OnExpUpdate",
			"onupdatetarget", gameObject,
			"oncomplete", "OnExpComplete",
			"oncompletetarget", gameObject
		));
	}

	/// <summary>
	/// Raises the exp update event.
	/// </summary>
	/// <param name="_val">_val.</param>
	private void OnExpUpdate ( float _val )
	{
		UpdateExpParam ( _val );
	}

	/// <summary>
	/// Updates the exp parameter.
	/// </summary>
	/// <param name="_val">_val.</param>
	private bool UpdateExpParam ( float _val )
	{
		exp_tmp = (int)_val;
		// Caps counted experience at the current threshold, so the gauge stops at a level boundary
		// until OnLevelUpComplete raises exp_max. For example, exp_old 80, exp_max 100 and a value
		// of 50 give exp_tmp 20 and exp_now 100, which triggers a level-up if levelUpList has an
		// unplayed entry.
		exp_tmp = Mathf.Min ( exp_tmp, exp_max - exp_old );
		exp_now = exp_old + exp_tmp;

		bool isLevelUp = false;
		// Level-ups are limited to levelUpList.Count, so reaching the threshold with no entry left
		// does not trigger another.
		if ( exp_now >= exp_max  &&  level_count < levelUpList.Count ) {
			isLevelUp = true;
			level_count++;
			LevelUp ();
		}

		exp.text = exp_tmp + "";
		exp.Commit();

		expNext.text = (exp_max - exp_now) +"";
		expNext.Commit();

		float nowVal = exp_now - exp_min;
		// Subtracting exp_min makes the bar show progress within the current level only. Max(1, …)
		// keeps the divisor at least 1 when the two bounds are equal.
		float maxVal = Mathf.Max(1, exp_max - exp_min);
		expBar.width = expGaugeWidthX * nowVal / maxVal;
		expBar.Commit();
		
		// OnBGPressed uses the return value to tell whether a skip landed on a level-up, which has
		// already stopped the count.
		return isLevelUp;
	}

	/// <summary>
	/// Raises the exp complete event.
	/// </summary>
	private void OnExpComplete ()
	{
		ShowLevelUpDialog ();
	}

	/// <summary>
	/// Levels up.
	/// </summary>
	private void LevelUp ()
	{
		ChangeState ( STATE_LEVEL_UP );
		// Halts the experience count so the level-up animation plays. OnLevelUpComplete restarts
		// the count through ResumeExpCount.
		iTween.Stop(Exp.gameObject);
		
		// Replaces any level-up effect left from an earlier level-up before creating a new one.
		Destroy(levelUp);
		
		levelUp = (GameObject)Instantiate(Resources.Load("Prefabs/Result/LevelUp"));
		levelUp.transform.parent = transform;
		levelUp.transform.localPosition = new Vector3(0f, 0f, -100f);
		levelUp.animation.Play ( );
		EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.JINGLE.LevelUp );
		// Each level-up sets the player's stamina to its maximum.
		EL_Singleton<PlayersStatus>.GetInstance().Stamina = EL_Singleton<PlayersStatus>.GetInstance().MaxStamina;
		
		// A 2-second tween on this object serves only as a timer. Its completion calls
		// OnLevelUpComplete on this object.
		iTween.ValueTo(gameObject,iTween.Hash(
				"from",0,
				"to",1,
				"time",2,
				"onupdate","dummy",
				"oncomplete","OnLevelUpComplete"
		));
	}

	/// <summary>
	/// Raises the level up complete event.
	/// </summary>
	private void OnLevelUpComplete ()
	{
		exp_min = exp_max;
		// The next threshold is taken from the next LevelData entry. When none remain, it is the
		// player's current MaxExp.
		exp_max = level_count < levelUpList.Count ? ((LevelData)levelUpList[level_count]).exp : EL_Singleton<PlayersStatus>.GetInstance().MaxExp;
		ResumeExpCount ();
	}

	/// <summary>
	/// Shows the level up dialog.
	/// </summary>
	private void ShowLevelUpDialog ()
	{
		ChangeState ( STATE_DIALOG );

		int staminaValue = 0;
		int deckCostValue = 0;
		int followValue = 0;
		// Totals the bonuses across all levels gained, so several level-ups produce one dialog per
		// bonus type, not one per level.
		for ( int i = 0; i < levelUpList.Count; i++ ) {
			LevelData ld = (LevelData)levelUpList[i];
			staminaValue += ld.addBaseAction;
			deckCostValue += ld.addDeckCostMax;
			followValue += ld.addFollowMax;
		}

		if ( staminaValue > 0 ) {
			string message = string.Format ( GameString.GetString ( "RESULT_LVUP_STAMINA" ), staminaValue );
			// Each call starts its own coroutine. Each coroutine waits until no dialog is open
			// before opening its own, so the messages appear one at a time.
			StartCoroutine ( ShowDialog ( message, null ) );
		}

		if ( deckCostValue > 0 ) {

			string message = string.Format ( GameString.GetString ( "RESULT_LVUP_DECK_COST" ), deckCostValue );
			StartCoroutine ( ShowDialog ( message, null ) );
		}

		if ( followValue > 0 ) {

			string message = string.Format ( GameString.GetString ( "RESULT_LVUP_FOLLOW" ), followValue );
			StartCoroutine ( ShowDialog ( message, null ) );
		}

		// Only the final charge dialog carries the completion callback, so the card stage starts
		// when it closes. With no level-ups, the flow continues at once.
		if ( levelUpList.Count > 0 ) {
			StartCoroutine ( ShowDialog ( GameString.GetString ( "RESULT_LVUP_CHARGE" ), OnShowLevelUpDialogComplete ) );
		}
		else {
			OnShowLevelUpDialogComplete ();
		}
	}


	private IEnumerator ShowDialog ( string iMessage, OnShowDialogComplete oncomplete = null )
	{
		bool onClicked = false;
		while ( true ) {
			// Polls until DialogManager reports no open dialog, so this dialog never replaces one
			// that is already showing.
			if ( EL_Singleton<DialogManager>.GetInstance().GetDialog () == null ) {
				break;
			}
			yield return new WaitForSeconds ( 0f );
		}
		
		Instantiate ( Resources.Load ( "Prefabs/System/Dialog" ) );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo ( DialogManager.TYPE_OK, null, iMessage );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy ( true );
		// The delegate marks the dialog as clicked and runs oncomplete once, clearing it so a
		// second close event cannot repeat it.
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate (
			( int result ) => {
			onClicked = true;
			if ( oncomplete != null ) {
				oncomplete ();
				oncomplete = null;
			}
		});
		
		// Keeps the coroutine alive until the dialog closes, so it ends after the user responds.
		while ( true ) {
			if ( onClicked ) {
				break;
			}
			yield return new WaitForSeconds ( 0f );
		}
		yield return 0;
	}

	/// <summary>
	/// Raises the show level up dialog complete event.
	/// </summary>
	private void OnShowLevelUpDialogComplete ()
	{
		ChangeState ( STATE_MOVE_CARD );
		iTween.MoveTo ( Card.gameObject, iTween.Hash (
			"x", 0,
			"time", 0.5f,
			"oncomplete", "OnCardMoveComplete",
			"oncompletetarget", gameObject
		) );
		EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.SE.UI_Move );
	}

	/// <summary>
	/// Raises the card move complete event.
	/// </summary>
	private void OnCardMoveComplete ()
	{
		ChangeState ( STATE_COUNT_CARD );
		// Starts each card's animation with a delay of i * CARD_RAG, giving the staggered reveal.
		for ( int i = 0; i < card.Length; i++ ) {
			if ( card[i] != null ) card[i].SetAnim ( i * CARD_RAG );
		}

		// A timer tween lasting the full stagger. Its completion calls OnCardCountComplete on this
		// object, which slides in the OK button.
		iTween.ValueTo ( gameObject, iTween.Hash (
			"from", 0,
			"to", 1,
			"time", card.Length * CARD_RAG,
			"onupdate", "dummy",
			"oncomplete", "OnCardCountComplete"
		) );
	}

	/// <summary>
	/// Raises the card count complete event.
	/// </summary>
	private void OnCardCountComplete ()
	{
		ChangeState ( STATE_MOVE_OK );
		iTween.MoveTo ( button_ok.gameObject, iTween.Hash (
			"x", 0,
			"time", 0.5f,
			"oncomplete", "OnOKMoveComplete",
			"oncompletetarget", gameObject
		) );
	}

	/// <summary>
	/// Raises the OK move complete event.
	/// </summary>
	private void OnOKMoveComplete ()
	{
		// STATE_IDLE is the only state in which ChangeState enables the OK button.
		ChangeState ( STATE_IDLE );
	}

	/// <summary>
	/// Raises the background pressed event.
	/// </summary>
	/// <param name="button">Button.</param>
	private void OnBGPressed ( EX2D_Button button )
	{
		// Pressing the background skips the current stage: it stops that stage's tween, sets the
		// end result directly and calls the stage's completion handler. States without a case,
		// such as level-up and dialogs, ignore the press.
		switch ( state )
		{
		case STATE_MOVE_MONEY:
			iTween.Stop ( Money.gameObject );
			Vector3 tmp_money = Money.gameObject.transform.localPosition;
			tmp_money.x = 0;
			Money.gameObject.transform.localPosition = tmp_money;
			OnMoneyMoveComplete ();
			break;
			
		case STATE_COUNT_MONEY:
			iTween.Stop ( Money.gameObject );
			// Shows the final amount at once, then moves on to the experience slide.
			OnMoneyCountUpdate ( money_add );
			OnMoneyCountComplete ();
			break;
			
		case STATE_MOVE_EXP:
			iTween.Stop ( Exp.gameObject );
			Vector3 tmp_exp = Exp.gameObject.transform.localPosition;
			tmp_exp.x = 0;
			Exp.gameObject.transform.localPosition = tmp_exp;
			OnExpMoveComplete ();
			break;
			
		case STATE_COUNT_EXP:
			// Jumps straight to the full amount. If that crosses a threshold, LevelUp has already
			// stopped the tween and taken over, so the count is only completed when there was no
			// level-up.
			bool isLevelUp = UpdateExpParam ( exp_add );
			if ( !isLevelUp ) {
				iTween.Stop ( Exp.gameObject );
				OnExpComplete ();
			}
			break;
			
		case STATE_MOVE_CARD:
			iTween.Stop ( Card.gameObject );
			Vector3 tmp_card = Card.gameObject.transform.localPosition;
			tmp_card.x = 0;
			Card.gameObject.transform.localPosition = tmp_card;
			OnCardMoveComplete ();
			break;
			
		case STATE_COUNT_CARD:
			for ( int i = 0; i < card.Length; i++ ) {
				// Sets every card to its final state, then stops the stagger timer on this object.
				if ( card[i] != null ) card[i].SetFix ();
			}
			iTween.Stop ( gameObject );
			OnCardCountComplete ();
			break;
			
		case STATE_MOVE_OK:
			iTween.Stop ( button_ok.gameObject );
			Vector3 tmp_ok = button_ok.gameObject.transform.localPosition;
			tmp_ok.x = 0;
			button_ok.gameObject.transform.localPosition = tmp_ok;
			OnOKMoveComplete ();
			break;
		}
	}

	/// <summary>
	/// Raises the OK pressed event.
	/// </summary>
	/// <param name="button">Button.</param>
	private void OnOKPressed ( EX2D_Button button )
	{
		ChangeState ( STATE_EXIT );
		// Removes any level-up effect before leaving the result screen.
		if(levelUp != null) {
			Destroy ( levelUp );
			levelUp = null;
		}

		GameManager.QUEST_MODE mode = EL_Singleton<GameManager>.GetInstance().GetQuestMode ();
		switch ( mode ) {
		case GameManager.QUEST_MODE.PVN: {
			
			PvnEvResultData pvnResultData = EL_Singleton<GameManager>.GetInstance().GetPvnResultData();
			// In PVN mode the accumulate-present dialog is shown only when result data exists and
			// isAccumulatePresent is set. Otherwise the PVN final result opens directly.
			if ( pvnResultData == null || (pvnResultData != null && !pvnResultData.isAccumulatePresent) ) {
				this.SetUpPvnResult_us();
			} else {
				this.SetupClearPresentDialog_Pvn_us();
			}
			break;
		}
		default: {
			// Outside PVN the order is: clear-present dialog, then the follow offer, then the area
			// scene. The present dialog's close handler runs the same follow check.
			if ( _isExistClearPresent ) {
				SetupClearPresentDialog();
			}
			else if( IsFollowQuestion() ) {
				AddFollowUserRequest();
			}
			else {
				OnQuestResultClosed();
			}
			break;
		}
		}
	}
	
	/// <summary>
	/// Determines if is follow question.
	/// </summary>
	/// <returns><c>true</c> if is follow question; otherwise, <c>false</c>.</returns>
	private bool IsFollowQuestion (  )
	{
		// True when saversIndex is set (not -1) and isSaverFollow is 0.
		return EL_Singleton<PlayersStatus>.GetInstance().saversIndex != -1 && EL_Singleton<PlayersStatus>.GetInstance().isSaverFollow == 0;
	}


	/// <summary>
	/// Shows the clear-present message with the quest title and clear count, spawns the present
	/// particle effect and plays a jingle. On close, the flow moves on to the follow offer or the
	/// area scene.
	/// </summary>
	private void SetupClearPresentDialog(){
		GameObject dialogObj = (GameObject)Instantiate( Resources.Load ( "Prefabs/System/Dialog" ) );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo (
			DialogManager.TYPE_OK,
			questTitle.Text,
			String.Format( GameString.GetString ( "QUEST_CLEAR_PRESENT" ), _clearNumForPresent )
		);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy (true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
		(int result)=>{
			
			if ( IsFollowQuestion() ) {
				AddFollowUserRequest();
			}
			else {
				OnQuestResultClosed();
			}
		});

		GameObject obj = (GameObject)Instantiate( Resources.Load ( "Prefabs/Quest/QuestClearPresentParticle" ) );
		obj.transform.position = new Vector3(0f,2000f,-580f);

		EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.JINGLE.GuildRankUp );
	}
	
	
	/// <summary>
	/// PVN version of the present dialog. On close it always opens the PVN final result.
	/// </summary>
	private void SetupClearPresentDialog_Pvn_us(){
		GameObject dialogObj = (GameObject)Instantiate( Resources.Load ( "Prefabs/System/Dialog" ) );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo (
			DialogManager.TYPE_OK,
			questTitle.Text,
			String.Format( GameString.GetString ( "PVN_EV_PRESENT_SCORE" ))
		);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy (true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
		(int result)=>{
			
			this.SetUpPvnResult_us();
		});

		GameObject obj = (GameObject)Instantiate( Resources.Load ( "Prefabs/Quest/QuestClearPresentParticle" ) );
		obj.transform.position = new Vector3(0f,2000f,-580f);

		EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.JINGLE.GuildRankUp );
	}

	/// <summary>
	/// Sets up PVN result.
	/// </summary>
	private void SetUpPvnResult_us()
	{
		// Hides the normal result background, then opens the PVN final result under this object.
		// Its close callback is OnPvnFinalResultClosed.
		this.bg.SetActive(false);

		this.pvnResult = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/PvnResultFinal"));
		this.pvnResult.transform.parent = transform;
		this.pvnResult.transform.localPosition = Vector3.zero;
		this.pvnResult.GetComponent<PvnResultFinal>().Open(
														   EL_Singleton<GameManager>.GetInstance().GetPvnUserResultData(),
														   EL_Singleton<GameManager>.GetInstance().GetPvnData(),
															EL_Singleton<GameManager>.GetInstance().GetPvnUserResultData().pvnData
														   , EL_Singleton<PlayersStatus>.GetInstance().GuildRankPoint
														   , EL_Singleton<QuestManager>.GetInstance().m_questResult
														   , EL_Singleton<QuestManager>.GetInstance().m_loseType
		                                                   , OnPvnFinalResultClosed
		                                                   );
	}

	/// <summary>
	/// Adds the follow user request.
	/// </summary>
	private void AddFollowUserRequest (  )
	{
		// With no helper (id 0) there is no one to follow, so the flow goes straight to the area
		// scene.
		if ( EL_Singleton<GameManager>.GetInstance().currentHelperUserId == 0 ) {
			OnQuestResultClosed ();
			return;
		}

		Instantiate ( Resources.Load ( "Prefabs/System/Dialog" ) );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo ( DialogManager.TYPE_YESNO, string.Empty, string.Format ( GameString.GetString ( "HELPER_FOLLOW" ), EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusData.name ) );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy ( true );
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			( int result ) => {

			// A result of 1 sends the follow request for the current helper. Any other result goes
			// to the area scene.
			if ( result == 1 ) {
				ArrayList users = new ArrayList ( 1 );
				users.Add ( EL_Singleton<GameManager>.GetInstance().currentHelper.userId );
				NetworkRequestManager.GetInstance().requestAddFollowUser (
					users,
					AddFollowUserSuccessDelegte,
					AddFollowUserErrorDelegate
				);
			} else {
				OnQuestResultClosed ();
			}
		} );
	}
	
	/// <summary>
	/// Adds the follow user error delegate.
	/// </summary>
	/// <param name="status">Status.</param>
	private void AddFollowUserErrorDelegate ( int status )
	{
		// Passes the status on with null data, so errors go through the same status handling as
		// replies. The null checks there skip the data updates.
		AddFollowUserSuccessDelegte ( status, null, null, null );
	}
	
	/// <summary>
	/// Adds the follow user success delegte.
	/// </summary>
	/// <param name="status">Status.</param>
	/// <param name="userStatusData">User status data.</param>
	/// <param name="friendTotalNumData">Friend total number data.</param>
	/// <param name="friendFollowStatusDataList">Friend follow status data list.</param>
	private void AddFollowUserSuccessDelegte ( int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList )
	{
		// Any returned user status or friend totals are stored before the status is handled, so
		// later screens see them.
		if( userStatusData != null )
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
		}
		
		if ( friendTotalNumData != null ) {
			EL_Singleton<GameManager>.GetInstance().SetFriendTotalNumData ( friendTotalNumData );
		}
		
		// Statuses -1, -2, -101, -3 and -4 each show a fixed message string and then go to the
		// area scene.
		if ( status == -1 ) {
			Instantiate ( Resources.Load ( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo ( DialogManager.TYPE_OK, null, GameString.GetString ( "FRIEND_FOLLOW_ERROR_NUM" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy ( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				( int _result ) => {
				OnQuestResultClosed();
			});
		}
		else if ( status == -2 ) {
			Instantiate ( Resources.Load ( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo ( DialogManager.TYPE_OK, null, GameString.GetString ( "FRIEND_FOLLOW_ERROR_OVER" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy ( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				( int _result ) => {
				OnQuestResultClosed();
			});
		}
		else if ( status == -101 ) {
			Instantiate ( Resources.Load ( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo ( DialogManager.TYPE_OK, null, GameString.GetString ( "FRIEND_BAN" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy ( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				( int _result ) => {
					OnQuestResultClosed();
				});
		}
		else if ( status == -3 || status == -4 ) {
			Instantiate ( Resources.Load ( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo ( DialogManager.TYPE_OK, null, GameString.GetString ( "FRIEND_FOLLOW_ERROR" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy ( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				( int _result ) => {
				OnQuestResultClosed();
			});
		}
		else if ( status < 0 ) {
			Debug.LogError ( "Fatal error:" + status );
			// Any other negative status opens a yes/no network error dialog. A result of 0 goes to
			// the area scene, and any other result sends the same request again with the same
			// callbacks.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog ( DialogManager.TYPE_YESNO, status, 
				( int _result ) => {
					if ( _result == 0 ) {
						OnQuestResultClosed ();
					} else {
						ArrayList users = new ArrayList ( 1 );
						users.Add ( EL_Singleton<GameManager>.GetInstance().currentHelper.userId );
						NetworkRequestManager.GetInstance().requestAddFollowUser (
							users,
							AddFollowUserSuccessDelegte,
							AddFollowUserErrorDelegate
						);
					}
				} );
		} else {
			// A non-negative status counts as success: a message naming the helper is shown, a
			// sound plays, and the area scene follows when it closes.
			string message = string.Format ( GameString.GetString ( "FRIEND_FOLLOW_SUCCESS" ), EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusData.name );
			Instantiate ( Resources.Load ( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo ( DialogManager.TYPE_OK, null, message );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy ( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				( int _result ) => {
				OnQuestResultClosed();
			});
			EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.SE.Good );
		}
	}
	
	/// <summary>
	/// Runs after the master fade-out. It removes the PVN result and post button, starts the
	/// fade-in and builds the guild event result under this object.
	/// </summary>
	private void OnGuildEventResultOpen ()
	{
		Destroy(this.pvnResult);
		this.pvnResult = null;

		Destroy(this.postSns);
		
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(OnGuildEventResultStart);
		
		this.guildEvResult = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventResult"));
		this.guildEvResult.transform.parent = transform;
		this.guildEvResult.transform.localPosition = Vector3.zero;
		this.guildEvResult.GetComponent<GuildEventResult>().Initialize();
	}

	private void OnGuildEventResultStart ()
	{
	}

	private void OnPvnFinalResultClosed ()
	{
		// With PVN result data present, the screen fades out and shows the guild event result.
		// Without it, the guild main scene opens.
		if ( EL_Singleton<GameManager>.GetInstance().GetPvnResultData() != null ) {
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(OnGuildEventResultOpen);
		}
		else {
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
		}
	}

	/// <summary>
	/// Raises the quest result closed event.
	/// </summary>
	private void OnQuestResultClosed ()
	{
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.AREA);
	}

	/// <summary>
	/// Changes the state.
	/// </summary>
	/// <param name="_state">_state.</param>
	private void ChangeState ( int _state )
	{
		// Button state follows the stage. In STATE_IDLE only OK is enabled; in every other state,
		// including STATE_EXIT, only the background button is enabled.
		state = _state;

		switch ( state ) {
		case STATE_IDLE:
			button_bg.ButtonEnable = false;
			button_ok.ButtonEnable = true;
			break;
			
		default:
			button_bg.ButtonEnable = true;
			button_ok.ButtonEnable = false;
			break;
		}

	}

	/// <summary>
	/// Sets the sns button_us.
	/// </summary>
	private void SetSnsButton_us()
	{
		string key = String.Empty;
		
		// In PVN mode, an order below 1 leaves postSns unset and creates no post button. Otherwise
		// the post text is formatted from the order and rank.
		if(EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN)
		{
			int order = EL_Singleton<GameManager>.GetInstance().GetPvnUserResultData().order;
			
			if(order < 1)
			{
				return;
			}
			
			int rank = EL_Singleton<GameManager>.GetInstance().GetPvnData().rank;
			key = String.Format(GameString.GetString("POST_FEED_TOURNAMENT"), order.ToString(), rank.ToString());
			
		}else
		{
			// Outside PVN, the post text is formatted from the quest title, so SetResultInfo must
			// run before this for the title to be filled in.
			key = String.Format(GameString.GetString("POST_FEED_QUEST"), questTitle.Text);
		}
		
		
		
		this.postSns = (GameObject)Instantiate( Resources.Load ( "Prefabs/Friend/PostSns" ) );
		this.postSns.transform.parent = transform;
		this.postSns.transform.localPosition = new Vector3(167f,-370f,0f);
		// Opens the post button with an empty callback, so nothing else happens on this screen
		// after posting.
		this.postSns.GetComponent<PostSns>().Open(true, key, ()=>{});
		
	}

}
