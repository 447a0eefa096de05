/*
 * Runs one timed quiz panel in one of two modes: placing four answers into ordered slots, or
 * picking one of two choices. Init picks the mode and resets the layout, and SetSortQuizInf must
 * supply the quiz before Update reaches STATE_PRE, which reads the text and answers. Update then
 * moves through INIT, INVOKE, PRE and QUIZ, and from there to COLLECT or INCOLLECT, then OUT and
 * FINISH. Button callbacks act only during STATE_QUIZ, and each outcome (correct, wrong or
 * timeout) adds a quiz log entry and a treasure result to shared singletons and saves player
 * status. The menu state pauses input over a retire menu that can leave the scene.
 */
using UnityEngine;
using System.Collections;

public class SortQuizManager : EL_Singleton<SortQuizManager>
{
	/// <summary>
	/// Time limits in seconds: the sort mode gets 20 and the two-choice mode gets 5.
	/// </summary>
	const float TIME_SORT = 20.0f;
	const float TIME_CHOICES_2 = 5.0f;
	/// <summary>
	/// Chooses which request DelegateCloseNetworkErrorDialog resends. The field starts at QUIZ, the
	/// enum value 0, until RetireQuest sets RETIRE.
	/// </summary>
	enum CONNECT_MODE {
		NONE = -1,
		QUIZ = 0,
		RETIRE = 1
	}
	enum QUEST_STEP_TYPE {
		SORT,
		CHOICES_2
	}
	/// <summary>
	/// States driven by Update; the handlers and quizTime also write to state.
	/// </summary>
	public const int STATE_INIT = 0;
	public const int STATE_INVOKE = 1;
	public const int STATE_QUIZ = 2;
	public const int STATE_PRE = 3;
	public const int STATE_COLLECT = 4;
	public const int STATE_INCOLLECT = 5;
	public const int STATE_OUT = 6;
	public const int STATE_FINISH = 7;
	public const int STATE_MENU = 8;
	public const int STATE_RETIRE = 9;

	public GameObject panel;
	public SysFontText questionText;
	public GameObject window;
	/// <summary>
	/// Static, so it is shared by every instance. SetupQuizType sets it to 4 or 2, and it must
	/// never exceed the length-4 arrays below.
	/// </summary>
	public static int answerNum = 4;
	public GameObject[] answer = new GameObject[4];
	public SysFontText[] answerText = new SysFontText[4];
	public GameObject slots;
	public GameObject[] slot = new GameObject[4];
	public GameObject[] label = new GameObject[4];
	public GameObject[] labelBase = new GameObject[4];
	public GameObject seikai;
	public GameObject fuseikai;
	public exSprite cancelButton;
	public SysFontText difficultyText;
	public SysFontText genreText;
	public GameObject timeBar;
	public SysFontText timeDidit;
	/// <summary>
	/// Set to true when a correct answer leaves the panel and false when a wrong answer or a
	/// timeout leaves it.
	/// </summary>
	public bool isCollect;
	private QuizData quizData;
	/// <summary>
	/// True while answer i has not yet been placed into a slot in sort mode.
	/// </summary>
	private bool[] active_slot = new bool[4];
	/// <summary>
	/// Remaining seconds, counted down by quizTime. setTime keeps the starting value so the time
	/// bar can show the fraction left.
	/// </summary>
	private float time;
	/// <summary>
	/// A single countdown reused for the intro delay, the result display and the exit delay.
	/// </summary>
	private float timeSpawn;
	private float setTime;
	private int currentSlot;
	public int state;
	/// <summary>
	/// The state to return to when the retire menu closes with result 0.
	/// </summary>
	private int state_bk;
	/// <summary>
	/// The rate at which the number of revealed question characters rises. It is 45 for sort mode
	/// and 70 for the two-choice mode.
	/// </summary>
	private float m_TextSpeed = 45;
	
	private exSprite timeBarExSprite;
	
	private GameObject retireMenu = null;
	private CONNECT_MODE connectMode;

	/// <summary>
	/// Stays -1 until SetupQuizType matches a quest type.
	/// </summary>
	private int questStepType = -1;

	/// <summary>
	/// Slot k holds the collectSort value of the answer placed there, or -1 when the slot is empty.
	/// </summary>
	private int[] answerSort = new int[4];
	/// <summary>
	/// Button i shows quizData.answer[collectSort[i]]. A sort is correct when slot k receives
	/// answer index k, and a choice is correct when its value is 0.
	/// </summary>
	private int[] collectSort = new int[4];
	
	protected override void Initialize()
	{
		// Cached because the QUIZ state resizes this sprite every frame.
		timeBarExSprite = timeBar.GetComponent<exSprite>();
	}
	/// <summary>
	/// Resets the layout for a new question. It parks the answers at x 800 and the slots at x -800
	/// so that the tweens in Invoke slide them in to 0. SetupQuizType runs first so the loop uses
	/// the new answerNum.
	/// </summary>
	public void Init(int questType)
	{
		SetupQuizType(questType);

		Utils.DeactivateChildren(panel,false);
		Utils.DeactivateChildren(window,false);
		Utils.DeactivateChildren(seikai,false);
		Utils.DeactivateChildren(fuseikai,false);
		state = STATE_INIT;
		for(int i=0;i<answerNum;i++){
			answer[i].transform.localPosition = new Vector3(800.0f, answer[i].transform.localPosition.y, answer[i].transform.localPosition.z);
			answerText[i].Text = string.Empty;
			active_slot[i] = true;
			Utils.DeactivateChildren(label[i],false);
		}
		slots.transform.localPosition = new Vector3(-800.0f, slots.transform.localPosition.y, slots.transform.localPosition.z);
		questionText.Text = string.Empty;
		currentSlot = 0;
	}

	/// <summary>
	/// Quest types 2 to 4 select sort mode and 5 to 7 select two-choice mode. Any other value keeps
	/// the previous mode, count and time, but setTime is still copied from time.
	/// </summary>
	private void SetupQuizType(int questType)
	{
		switch(questType)
		{
		case 2:
		case 3:
		case 4:
			questStepType = (int)QUEST_STEP_TYPE.SORT;
			answerNum = 4;
			time = TIME_SORT;
			m_TextSpeed =45;
			break;
		case 5:
		case 6:
		case 7:
			questStepType = (int)QUEST_STEP_TYPE.CHOICES_2;
			answerNum = 2;
			time = TIME_CHOICES_2;
			m_TextSpeed = 70;
			break;
		}
		setTime = time;
	}
	
	/// <summary>
	/// Turns the first two answer buttons into stacked choice rows and hides the third and fourth
	/// answers, the slots and the cancel button, none of which this mode uses.
	/// </summary>
	private void SetUpChoices2()
	{
		SetupAnswerPos(answerIndex: 0, yPos:  75.0f, lblName: "choices_a");
		SetupAnswerPos(answerIndex: 1, yPos: -60.0f, lblName: "choices_b");
		
		answer[2].SetActive(false);
		answer[3].SetActive(false);
		slots.SetActive(false);
		cancelButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Gives one answer button the two-choice sprite and a height of 130. The BoxCollider is set to
	/// the same height so the tap area matches the drawn button. The label and its base get the
	/// sprite named by lblName.
	/// </summary>
	private void SetupAnswerPos(
		int answerIndex, 
		float yPos,
		string lblName)
	{
		GameObject a  = answer[answerIndex];
		float hh = 130;
		float sx = 1;
		
		exSprite e = answer[answerIndex].GetComponent<exSprite>();
		e.SetSprite(e.atlas, e.atlas.GetIndexByName("answer_choices2"), false);
		e.Commit();
		
		e.height = hh;
		
		Vector3 lp;
		lp = a.transform.localPosition;
		a.transform.localPosition = new Vector3(lp.x, yPos, lp.z);
		
		BoxCollider bc;
		bc = a.GetComponent<BoxCollider>();
		bc.size = new Vector3(bc.size.x, hh, bc.size.z);
		
		GameObject t;
		exSprite x;
		
		// label.
		t = label[answerIndex];
		x = t.GetComponent<exSprite>();
		x.SetSprite(x.atlas, x.atlas.GetIndexByName(lblName), false);
		x.Commit();
		
		t.transform.localScale    = new Vector3(sx,sx, t.transform.localScale.y);
		
		// label_base.
		t = labelBase[answerIndex];
		x = t.GetComponent<exSprite>();
		x.SetSprite(e.atlas, x.atlas.GetIndexByName(lblName), false);
		x.Commit();
		
		t.transform.localScale    = new Vector3(sx,sx, t.transform.localScale.y);
	}
	void Update () 
	{
		switch(state)
		{
		case STATE_INIT:
			// Restores the time bar to full length: a width of 16 at an x scale of 18.75.
			timeBarExSprite.width = 16.0f;
			timeBar.transform.localScale = new Vector3(18.75f, 1.0f, 1f);
			state = STATE_INVOKE;
			break;
		case STATE_INVOKE:
			// Invoke runs once, and the panel then waits 0.5 s before the question starts.
			Invoke();
			timeSpawn = 0.5f;
			state = STATE_PRE;
			break;
		case STATE_PRE:
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0.0f){
				// Reveals the question text by tweening a character count from 0 to the text
				// length, with each value passed to OnTextUpdate.
				iTween.ValueTo(this.gameObject,iTween.Hash("from",0,"to",quizData.text.Length,"speed",m_TextSpeed,"easetype",iTween.EaseType.linear,"onupdate","OnTextUpdate"));
				for(int i=0;i<answerNum;i++){
					// Starts from the reverse order; for 4 answers that is [3,2,1,0].
					collectSort[i] = answerNum - 1 - i;
					answerSort[i] = -1;
				}
				int tmp;
				// For each i, every j from 1 up is swapped with i on a coin flip, so the array
				// stays a permutation. With 2 answers, [1,0] is swapped at i=0, j=1 half the time,
				// and i=1, j=1 is a no-op, so either button holds answer 0 with even odds.
				for(int i = 0; i < answerNum; i++)
				{
					for(int j = 1; j < answerNum; j++)
					{
						
						if((Random.Range(0,2)) == 0)
						{
							tmp = collectSort[i];
							collectSort[i] = collectSort[j];
							collectSort[j] = tmp;
						}
					}
				}
				for(int i=0;i<answerNum;i++){
					// quizData.answer needs at least answerNum entries.
					answerText[i].Text = quizData.answer[collectSort[i]];
				}
				state = STATE_QUIZ;
			}
			break;
		case STATE_QUIZ:
			// quizTime may switch the state to INCOLLECT on timeout. The bar is drawn regardless;
			// for example, 10 s left of 20 gives an x scale of 9.375.
			quizTime();
			timeDidit.Text = time.ToString("f2");

			timeBarExSprite.width = 16.0f;
			timeBar.transform.localScale = new Vector3(time / setTime * 18.75f, 1.0f, 1f);
			break;
		case STATE_COLLECT:
			// Waits out the 2 s set by the answer handler. timeSpawn is not reset here, so
			// STATE_OUT ends on the next frame.
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0.0f){
				state = STATE_OUT;
				panel.animation.Play("Out");
				Utils.DeactivateChildren(window,false);
				isCollect = true;
			}
			break;
		case STATE_INCOLLECT:
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0.0f){
				// Unlike COLLECT, this path gives STATE_OUT a further 0.5 s.
				timeSpawn = 0.5f;
				state = STATE_OUT;
				panel.animation.Play("Out");
				Utils.DeactivateChildren(window,false);
				isCollect = false;
			}
			break;
		case STATE_OUT:
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0.0f){
				state = STATE_FINISH;
			}
			break;
		case STATE_MENU:
			// When the menu was opened during the quiz, the clock keeps running. A timeout inside
			// quizTime changes the state, so the menu is destroyed and its result is ignored.
			if ( state_bk == STATE_QUIZ ) {
				quizTime();
				if ( state != STATE_MENU ) {
					Destroy( retireMenu );
					retireMenu = null;
					break;
				}
			}
			// A result of 1 retires, 0 resumes, and any other value keeps the menu open for
			// another frame.
			int resultRetire = retireMenu.GetComponent<RetireMenu>().CheckResult();
			if( resultRetire == 1 ) {
				// STATE_RETIRE has no case in Update, so the panel stays idle while the scene
				// changes. PVN quests go to GUILD_MAIN and all others to AREA.
				state = STATE_RETIRE;
				
				EL_Singleton<QuestManager>.GetInstance().DestroyTreasureBox();
			
				EL_Singleton<GameManager>.GetInstance ().ChangeScene ( EL_Singleton<GameManager>.GetInstance ().GetQuestMode () == GameManager.QUEST_MODE.PVN ? GameManager.SceneState.GUILD_MAIN : GameManager.SceneState.AREA);
			} else if( resultRetire == 0 ) {
				state = state_bk;
				
				Destroy( retireMenu );
				retireMenu = null;
			}
			break;
		}
	}
	/// <summary>
	/// Counts the clock down. On expiry it clamps the time to 0 and records a failure (result 0)
	/// for step currentStep - 1, in the same way a wrong answer is recorded. It then reveals the
	/// answer and force-closes any dialog that the open retire menu is showing.
	/// </summary>
	private void quizTime()
	{
		time -= Time.deltaTime;
		if(time < 0.0f){
			time = 0.0f;
			state = STATE_INCOLLECT;
			Utils.DeactivateChildren(fuseikai,true);
			fuseikai.animation.Play();
			EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.NG, -1);
			timeSpawn = 2.0f;
			QuizLogData qld = new QuizLogData(AbstractNetworkAction.userId,quizData.id,quizData.type,(int)quizData.genre,0);
			EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(qld);
			TreasureResultData trd = new TreasureResultData(EL_Singleton<QuestManager>.GetInstance().currentStep - 1,0);
			EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(trd);
			EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
			
			ShowAnswer();
			
			if( retireMenu != null &&
				EL_Singleton<DialogManager>.GetInstance() != null &&
				EL_Singleton<DialogManager>.GetInstance().GetDialog() != null ) {
				EL_Singleton<DialogManager>.GetInstance().GetDialog().ForceClose();
			}
		}
	}
	/// <summary>
	/// The tweened value is truncated to an int, giving a prefix of length 0 up to the full text.
	/// </summary>
	private void OnTextUpdate(float val)
	{
		questionText.Text = quizData.text.Substring(0,(int)val);
	}
	/// <summary>
	/// Turns each "@@" into a line break before any code reads the text length, so the reveal tween
	/// counts the final characters.
	/// </summary>
	public void SetSortQuizInf(QuizData _data)
	{
		quizData = _data;
		quizData.text = quizData.text.Replace("@@","\n");
	}
	/// <summary>
	/// Opens the panel and grows the window from a y scale of 0 to 1 over 0.5 s. SetUpChoices2 runs
	/// before the move tweens so that only the first answerNum buttons slide in, each delayed 0.05
	/// s after the one before.
	/// </summary>
	private void Invoke()
	{	
		Utils.DeactivateChildren(panel,true);
		panel.animation.Play("In");
		Utils.DeactivateChildren(window,true);
		window.transform.localScale = new Vector3(1f, 0f, 1f);
		iTween.ScaleTo(window.gameObject,iTween.Hash("y",1.0f,"time",0.5f));
		if (questStepType == (int)QUEST_STEP_TYPE.CHOICES_2) {
			SetUpChoices2();
		}
		for(int i=0;i<answerNum;i++){
			iTween.MoveTo(answer[i].gameObject,iTween.Hash("x",0,"islocal",true,"time",0.5f,"delay",i * 0.05f));
		}
		iTween.MoveTo(slots.gameObject,iTween.Hash("x",0,"islocal",true,"time",0.5f));
		
	}
	/// <summary>
	/// Clears every placement in sort mode. It re-enables all answers, hides their labels, empties
	/// answerSort and restarts filling at slot 0.
	/// </summary>
	private void OnCancelPressed(EX2D_Button _button)
	{
		if(state != STATE_QUIZ)
		{
			return;	
		}
		
		for(int i=0;i<answerNum;++i)
		{
			active_slot[i] = true;
			Utils.DeactivateChildren(label[i],false);
			answerSort[i] = -1;
			answer[i].GetComponent<exSprite>().color = new Color(1f, 1f, 1f);
			answer[i].GetComponent<exSprite>().Commit();
			answer[i].GetComponent<EX2D_Button>().ButtonScaleAction = true;
			currentSlot = 0;
		}
	}

	/// <summary>
	/// The chosen button is correct when it shows quizData.answer[0], that is, when collectSort is
	/// 0. timeSpawn is set to 2 s so COLLECT or INCOLLECT keeps the result on screen that long.
	/// </summary>
	void OnAnswerPressedOX(int index)
	{
		ShowAnswer();
		if(collectSort[index] == 0){
			state = STATE_COLLECT;
			Utils.DeactivateChildren(seikai,true);
			seikai.animation.Play();
			EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.OK_1, -1);
			QuizLogData qld = new QuizLogData(AbstractNetworkAction.userId,quizData.id,quizData.type,(int)quizData.genre,1);
			EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(qld);
			TreasureResultData trd = new TreasureResultData(EL_Singleton<QuestManager>.GetInstance().currentStep - 1,1);
			EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(trd);
			EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
			
			iTween.MoveTo(label[index].gameObject,iTween.Hash("position",new Vector3(0f,2290f,0f),"time",0.4f,"delay",1.2f + 0.1 * index,"easetype",iTween.EaseType.easeInBack));
			iTween.ScaleTo(label[index].gameObject,iTween.Hash("scale",Vector3.zero,"time",0.4f,"delay",1.2f + 0.1 * index,"easetype",iTween.EaseType.easeInBack));
		}else{
			state = STATE_INCOLLECT;
			Utils.DeactivateChildren(fuseikai,true);
			fuseikai.animation.Play();
			EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.NG, -1);
			QuizLogData qld = new QuizLogData(AbstractNetworkAction.userId,quizData.id,quizData.type,(int)quizData.genre,0);
			EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(qld);
			TreasureResultData trd = new TreasureResultData(EL_Singleton<QuestManager>.GetInstance().currentStep - 1,0);
			EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(trd);
			EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);

			for(int i=0;i<answerNum;i++){
				iTween.MoveTo(label[i].gameObject,iTween.Hash("y",-600.0f,"time",1.0f,"islocal",true,"easetype",iTween.EaseType.easeInExpo));
				iTween.RotateAdd(label[i].gameObject,iTween.Hash("z",UnityEngine.Random.Range(0,2) == 0 ? -360.0f: 360.0f,"time",1.0f,"islocal",true,"easetype",iTween.EaseType.easeInExpo));
			}
		}
		timeSpawn = 2.0f;
	}
	void OnAnswerPressed(EX2D_Button _button)
	{
		if(state != STATE_QUIZ)
		{
			return;	
		}

		int tmpid = 0;
		// Maps the button's object name to an index. An unmatched name leaves the index at 0.
		switch(_button.name)
		{
		case "Answer1":
			tmpid = 0;
			break;
		case "Answer2":
			tmpid = 1;
			break;
		case "Answer3":
			tmpid = 2;
			break;
		case "Answer4":
			tmpid = 3;
			break;
		}

		if ( questStepType == (int)QUEST_STEP_TYPE.CHOICES_2 ) {
			OnAnswerPressedOX(tmpid);
			return;
		}


		// Only an unplaced answer can be taken. Its collectSort value goes into the next free
		// slot, and its label scales in and flies to that slot's world position plus a per-slot
		// offset.
		if(active_slot[tmpid] == true){
			active_slot[tmpid] = false;
			answerSort[currentSlot] = collectSort[tmpid];
			Utils.DeactivateChildren(label[tmpid],true);
			label[tmpid].transform.localScale = new Vector3(0.7f,0.7f,0.7f);
			label[tmpid].transform.localPosition = new Vector3(-185.0f,0.0f,-10f);
			iTween.ScaleTo(label[tmpid].gameObject,iTween.Hash("scale",Vector3.one,"time",0.3f,"islocal",true));
			
			Vector3[] offsetPtn = { new Vector3(0, -5, -10), new Vector3(0, -3, -10), new Vector3(0, -3, -10), new Vector3(0, -5, -10)};

			iTween.MoveTo(label[tmpid].gameObject,iTween.Hash("position",
				slot[currentSlot].transform.position + offsetPtn[currentSlot],
				"time",0.3f,"easetype",iTween.EaseType.easeInOutQuad));
			// Greys out the placed answer, stops its scale feedback and cancels any running tween
			// so it rests at its normal scale.
			answer[tmpid].GetComponent<exSprite>().color = new Color(0.5f,0.5f,0.5f);
			answer[tmpid].GetComponent<exSprite>().Commit();
			answer[tmpid].GetComponent<EX2D_Button>().ButtonScaleAction = false;
			iTween.Stop(answer[tmpid].gameObject);
			answer[tmpid].transform.localScale = Vector3.one;
			currentSlot++;
			// When every slot is filled, the order is right only if answerSort[i] equals i for all
			// i. For example, [0,1,2,3] is correct and [1,0,2,3] is wrong.
			if(currentSlot == answerNum){
				state = STATE_COLLECT;
				for(int i=0;i<answerNum;i++){
					if(answerSort[i] != i){
						state = STATE_INCOLLECT;
						break;
					}
				}
				if(state == STATE_COLLECT){
					Utils.DeactivateChildren(seikai,true);
					seikai.animation.Play();
					EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.OK_1,-1);
					QuizLogData qld = new QuizLogData(AbstractNetworkAction.userId,quizData.id,quizData.type,(int)quizData.genre,1);
					EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(qld);
					TreasureResultData trd = new TreasureResultData(EL_Singleton<QuestManager>.GetInstance().currentStep - 1,1);
					EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(trd);
					EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
						
					for(int i=0;i<answerNum;i++){
						// Attaches one sweep effect to every label, one per slot, before the
						// labels fly off.
						GameObject nowef = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
						nowef.transform.parent = label[i].gameObject.transform;
						nowef.transform.localPosition = new Vector3(0.0f,0.0f,-10f);
					}
					iTween.ScaleTo(slots.gameObject,iTween.Hash("y",0.0f,"time",0.7f,"delay",0.5f,"easetype",iTween.EaseType.easeInOutQuad));

					for(int i=0;i<answerNum;i++){
						iTween.MoveTo(label[i].gameObject,iTween.Hash("position",new Vector3(0f,2290f,0f),"time",0.4f,"delay",1.2f + 0.1 * i,"easetype",iTween.EaseType.easeInBack));
						iTween.ScaleTo(label[i].gameObject,iTween.Hash("scale",Vector3.zero,"time",0.4f,"delay",1.2f + 0.1 * i,"easetype",iTween.EaseType.easeInBack));
					}
				}else{
					Utils.DeactivateChildren(fuseikai,true);
					fuseikai.animation.Play();
					EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.NG,-1);
					QuizLogData qld = new QuizLogData(AbstractNetworkAction.userId,quizData.id,quizData.type,(int)quizData.genre,0);
					EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(qld);
					TreasureResultData trd = new TreasureResultData(EL_Singleton<QuestManager>.GetInstance().currentStep - 1,0);
					EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(trd);
					EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
						
					for(int i=0;i<answerNum;i++){
						iTween.MoveTo(label[i].gameObject,iTween.Hash("y",-600.0f,"time",1.0f,"islocal",true,"easetype",iTween.EaseType.easeInExpo));
						iTween.RotateAdd(label[i].gameObject,iTween.Hash("z",UnityEngine.Random.Range(0,2) == 0 ? -360.0f: 360.0f,"time",1.0f,"islocal",true,"easetype",iTween.EaseType.easeInExpo));
					}
					
					iTween.MoveTo(slots.gameObject, iTween.Hash(  "y",-600.0f,"time",1.0f,"delay",0.2f,"islocal",true,"easetype",iTween.EaseType.easeInExpo));
					iTween.RotateAdd (slots.gameObject, iTween.Hash("z",UnityEngine.Random.Range(0,2) == 0 ? -30.0f: 30.0f,"time",1.0f,"delay",0.2f,"islocal",true,"easetype",iTween.EaseType.easeInExpo));
					
				}
				timeSpawn = 2.0f;
			}
		}
	}
	/// <summary>
	/// Only available during the quiz. It remembers the state so result 0 can restore it, and it
	/// spawns the retire menu as a child of this object.
	/// </summary>
	public void OnMenuPressed()
	{
		
		if(state != STATE_QUIZ)
		{
			return;
		}
	
		state_bk = state;
		state = STATE_MENU;
		retireMenu = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetireMenu"));
		retireMenu.transform.parent = this.transform;
		retireMenu.transform.localPosition = new Vector3(0.0f,0.0f,-200.0f);
	
		retireMenu.GetComponent<RetireMenu>().Init();
	}
	/// <summary>
	/// Sends the accumulated quizLog with a false flag and empty strings and lists to the request
	/// that matches the quest mode. PVN replies go to DelegatePvnRetire and all others to
	/// DelegateRetire. connectMode is set first so that a network error retry resends the same
	/// request.
	/// </summary>
	public void RetireQuest()
	{
		connectMode = CONNECT_MODE.RETIRE;

		switch ( EL_Singleton<GameManager>.GetInstance ().GetQuestMode () ) {
		case GameManager.QUEST_MODE.PVN:
			NetworkRequestManager.GetInstance().requestPvnLogSendResult(
				false,
				EL_Singleton<PlayersStatus>.GetInstance ().quizLog,
				string.Empty,
				string.Empty,
				new System.Collections.ArrayList(0),
				DelegatePvnRetire );
			break;
		case GameManager.QUEST_MODE.EVENT:
			NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult(
				false,
				EL_Singleton<PlayersStatus>.GetInstance ().quizLog,
				string.Empty,
				string.Empty,
				0,
				new System.Collections.ArrayList(0),
				DelegateRetire );
			break;
		default:
			NetworkRequestManager.GetInstance().requestBattleLogSendResult(
				false,
				EL_Singleton<PlayersStatus>.GetInstance ().quizLog,
				string.Empty,
				string.Empty,
				0,
				new System.Collections.ArrayList(0),
				DelegateRetire );
			break;
		}
	}
	/// <summary>
	/// Only the result code is read. A negative code opens the error dialog. Otherwise the game is
	/// flagged to go out and the scene changes to GUILD_MAIN for PVN or to AREA.
	/// </summary>
	void DelegateRetire(int result,
	                    RewardData dummy_questReward,
	                    RewardData dummy_stepReward,
	                    RewardData dummy_addReward,
	                    RewardData dummy_treasureReward,
	                    UserStatusData dummy_userStatusData,
	                    System.Collections.ArrayList levelDataList)
	{
		
		if(result < 0)
		{
			Debug.LogError("Fatal error:");
			
			OpenNetworkErrorDialog(result);
			return;
		}
		
		EL_Singleton<GameManager>.GetInstance ().SetGotoOutGame (true);
		EL_Singleton<GameManager>.GetInstance ().ChangeScene ( EL_Singleton<GameManager>.GetInstance ().GetQuestMode () == GameManager.QUEST_MODE.PVN ? GameManager.SceneState.GUILD_MAIN : GameManager.SceneState.AREA);
	}
	/// <summary>
	/// Only the result code is read. A negative code opens the error dialog, and success always
	/// changes to GUILD_MAIN.
	/// </summary>
	void DelegatePvnRetire(
		int result,
		RewardData dummy_rewardData,
		UserStatusData dummy_userStatusData,
		PvnUserResultData _purd,
		System.Collections.ArrayList _list,
		ArrayList levelDataList,
		PvnEvResultData evResultData )
	{
		
		if(result < 0)
		{
			Debug.LogError("Fatal error:");
			
			OpenNetworkErrorDialog(result);
			return;
		}
		
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
	}

	void OpenNetworkErrorDialog(int result)
	{
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, DelegateCloseNetworkErrorDialog);
	}
	
	/// <summary>
	/// Button 1 retries and button 0 moves to the FATAL scene; any other value does nothing. A
	/// retry for RETIRE resends the request chosen by quest mode, while QUIZ only logs an error.
	/// </summary>
	void DelegateCloseNetworkErrorDialog(int _result)
	{
		if(_result == 1)
		{
			switch(connectMode)
			{
			case CONNECT_MODE.QUIZ:
				Debug.LogError("request Additional Quiz in sort quiz, please tell this error to galnorix jalnolia or network team.");
				break;
			case CONNECT_MODE.RETIRE:
				switch (EL_Singleton<GameManager>.GetInstance ().GetQuestMode ()) {
				case GameManager.QUEST_MODE.PVN:
					NetworkRequestManager.GetInstance().requestPvnLogSendResult(
						false,
						EL_Singleton<PlayersStatus>.GetInstance ().quizLog,
						string.Empty,
						string.Empty,
						new System.Collections.ArrayList(0),
						DelegatePvnRetire );
					break;
				case GameManager.QUEST_MODE.EVENT:
					NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult(
						false,
						EL_Singleton<PlayersStatus>.GetInstance ().quizLog,
						string.Empty,
						string.Empty,
						0,
						new System.Collections.ArrayList(0),
						DelegateRetire );
					break;
				default:
					NetworkRequestManager.GetInstance().requestBattleLogSendResult(
						false,
						EL_Singleton<PlayersStatus>.GetInstance ().quizLog,
						string.Empty,
						string.Empty,
						0,
						new System.Collections.ArrayList(0),
						DelegateRetire );
					break;
				}
				break;
			}
		}
		else if(_result == 0)
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
		}
	}
	/// <summary>
	/// Marks each button: the one showing answer 0 gets CreateMaruPanel, and every other button
	/// gets CreateBatuPanel and is greyed. In sort mode this marks only the answer that belongs in
	/// the first slot.
	/// </summary>
	private void ShowAnswer()
	{		
		for(int i=0;i<answerNum;i++){
			if(collectSort[i] == 0){
				CreateMaruPanel(answer[i].transform, 0.0f);
			}
			else{
				CreateBatuPanel(answer[i].transform, 0.0f);
				answer[i].GetComponent<exSprite>().color = new Color(0.5f,0.5f,0.5f,1);
			}
		}
	}
	
	/// <summary>
	/// Spawns the prefab under parent at a fixed offset and grows it from 0 to full scale over 0.5
	/// s. It shrinks back to 0 starting 1 s after the delay, and the delay shifts both steps.
	/// </summary>
	private void CreateBatuPanel(Transform parent, float delay)
	{
		GameObject batuPanel = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprBatu"));
		batuPanel.transform.parent = parent;
		batuPanel.transform.localPosition = new Vector3(-132f,3.5f,-10);
		batuPanel.transform.localScale = new Vector3(0f,0f,0f);
		iTween.ScaleTo(batuPanel.gameObject,iTween.Hash("x",1.0f,"y",1.0f,"z",1.0f,"time",0.5f,"delay",delay,"easetype", iTween.EaseType.easeOutBack));
		iTween.ScaleTo(batuPanel.gameObject,iTween.Hash("x",0.0f,"y",0.0f,"z",0.0f,"time",0.5f,"delay",1.0f + delay,"easetype", iTween.EaseType.easeInBack));
	}
	
	private void CreateMaruPanel(Transform parent, float delay)
	{
		GameObject maruPanel = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprMaru"));
		maruPanel.transform.parent = parent;
		maruPanel.transform.localPosition = new Vector3(-132f,3.5f,-10);
		maruPanel.transform.localScale = new Vector3(0f,0f,0f);
		iTween.ScaleTo(maruPanel.gameObject,iTween.Hash("x",1.0f,"y",1.0f,"z",1.0f,"time",0.5f,"delay",delay,"easetype", iTween.EaseType.easeOutBack));
		iTween.ScaleTo(maruPanel.gameObject,iTween.Hash("x",0.0f,"y",0.0f,"z",0.0f,"time",0.5f,"delay",1.0f + delay,"easetype", iTween.EaseType.easeInBack));
	}
}
