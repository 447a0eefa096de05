/*
 * Runs one quiz battle as a per-frame state machine. Update switches on the State field, while
 * setup methods, iTween completions and dialog callbacks move it through encounter, genre choice,
 * question, answer, attack, defence and end-of-turn effects, then back to the next turn. Questions
 * come from quizStack, with goodGenreQuizStack placed in front of it, and four QuizInfo slots hold
 * the panels the player chooses between. Colours for easy questions are drawn from a shuffled
 * single-colour stack that can be saved and restored as JSON. effectTime, state_backup and time
 * are shared by many states, so each setup method sets them before it switches state. Init must
 * run before the first turn because it captures values that later turns reuse.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class QuizManager : EL_Singleton<QuizManager> {
	/// <summary>
	/// Answer-time limits in seconds. SetupQuizTime_us copies one of them into kDefaultQuizTime.
	/// TIME_CHOICES_3 also serves as the reference width of the time bar, and TIME_CHOICES_4
	/// divides the remaining time when the bar drains after a correct answer.
	/// </summary>
	private const float TIME_CHOICES_4			= 20.0F;
	private const float TIME_CHOICES_3			= 16.0F;
	private const float TIME_CHOICES_2			= 12.0F;
	/// <summary>
	/// Base length of the single-colour stack. InitSingleColorStack splits it into three equal runs
	/// of colours 0, 1 and 2, so it should stay a multiple of three.
	/// </summary>
	private const int defaultSingleColorStackSize	= 12;

	/// <summary>
	/// One of the four genre panels. stackId is the index the quiz had in the combined list from
	/// GetQuizData when the panel was filled; -1 marks a slot that SetupGenreEntry must refill.
	/// attr is the colour the panel shows.
	/// </summary>
	public class QuizInfo{
		public QuizData data		= null;
		public int		stackId		= -1;
		public int		attr		= -1;
	}

	/// <summary>
	/// Battle phases read by Update. Several values have no case in Update, so the flow simply
	/// waits in them until a callback assigns a new state.
	/// </summary>
	public enum State{
		Init						= 0,
		Pre							,
		Quiz						,
		Correct						,
		Incorrect					,
		TurnStart					,
		GenreSelect					,
		AnswerSkill					,
		Attack						,
		EnemyDamage					,
		Deffence					,
		CameraIn					,
		CameraOut					,
		Win							,
		Wait						,
		SpecialSkill				,
		Encount						,
		SpecialSkillDialog			,	
		EnemyInfoDialog			,
		Menu						,
		Shuffle						,
		MenuWait					,
		GameOver					,
		GameOverWait				,
		GetQuiz						,
		Tutorial					,
		Resurrection				,
		EnemyTreasure				,
		GenreMove					,
		GenreEntry					,
		PoisonWait					,
		Poison						,
		TurnEnd						,
		Regeneration				,				//	生命力回復
		PrePreemptiveAttack			,				//	先制攻撃予告
		PreemptiveAttack			,				//	先制攻撃
		Angry						,				//	激怒
		AngryUIAnim					,				//	激怒イーズ 
		AwakeSkillRecoverHp			,				//	絆HP回復effect
		Max							,
	};
	
	/// <summary>
	/// Ordered from the fastest answer to the slowest. AnswerCollect compares these values with
	/// &lt;= and &lt;, so the order must not change. timeControl moves down the list as the
	/// remaining time passes 3/4, 1/2 and 1/4 of kDefaultQuizTime.
	/// </summary>
	public enum TimeState{
		Excellent		= 0,
		Great			,
		Good			,
		Normal			,
		Max				,
	}

	/// <summary>
	/// Records which network request was last sent, so DelegateCloseNetworkErrorDialog knows what
	/// to send again when the player chooses to retry.
	/// </summary>
	enum CONNECT_MODE : int {
		NONE   = -1,
		QUIZ   =  0,
		RETIRE =  1,
	};
	

	public SysFontText sysFontText                  = null;
	public SysFontText timeText			            = null;
	public SysFontText	GenreText;
	public SysFontText	DifficultyText;
	/// <summary>
	/// Full text of the current question. OnUpdate copies growing prefixes of it into sysFontText
	/// to type it out a character at a time.
	/// </summary>
	private string QuestionText					    = string.Empty;
	
	/// <summary>
	/// Main question list, held by reference from SetQuizDataList. DecideGenre removes chosen
	/// entries from it, and DelegateAddionalQuiz appends a new batch once four or fewer entries
	/// remain.
	/// </summary>
	private System.Collections.ArrayList		quizStack	= null;
	/// <summary>
	/// Optional questions placed in front of quizStack by GetQuizData, so panels are filled from
	/// them first. It is null until it is set, requested or loaded.
	/// </summary>
	private System.Collections.ArrayList		goodGenreQuizStack = null;

	private readonly Vector3 DialogPosition         = new Vector3(0,0, -300);
	
	public GameObject Panel			                = null;
	public GameObject Collect	                    = null;
	public GameObject InCollect	                    = null;
	public GameObject Victory	                    = null;
	/// <summary>
	/// Seconds left to answer. NextQuestion sets it to kDefaultQuizTime, timeControl counts it down
	/// to 0, and the correct and incorrect handlers log kDefaultQuizTime minus time as the answer
	/// time.
	/// </summary>
	public float time				                = 0;
	/// <summary>
	/// Speed band of the current answer. NextQuestion resets it to Excellent, and timeControl swaps
	/// the time-bar sprite only when the band changes.
	/// </summary>
	private TimeState timeState			            = TimeState.Excellent;
	public GameObject[] AnswerMessage               = null;
	
	/// <summary>
	/// Has several uses depending on state. Correct and Incorrect store a Time.time stamp in it,
	/// where 0 means "not stamped yet". AnswerSkill, CameraIn, Deffence, Poison, Regeneration,
	/// Angry and PrePreemptiveAttack count up from 0 in it. Win, Resurrection and EnemyTreasure
	/// count down from a preset value. Each transition resets it for the next state.
	/// </summary>
	private float effectTime				        = 0.0F;
	public bool isCorrect					        = false;
	public bool isAnswered					        = false;
	public bool isTimeOver					        = false;

	/// <summary>
	/// Number of question characters currently shown, written by OnUpdate.
	/// </summary>
	private int cnt							        = 0;
	/// <summary>
	/// Speed passed to the iTween value tween that types out the question. SetupQuizTime_us raises
	/// it to 70 for the shorter time limits.
	/// </summary>
	private float m_TextSpeed                       = 45.0F;

	public GameObject timeBar			            = null;
	public GameObject AnswerWindow                  = null;
	public GameObject Answers                       = null;
	public GameObject GenreSelect		            = null;
	public GameObject[] genrePanel		            = null;
	private Quiz.Base question                      = null;
	public GameObject[] GenreBorder		            = null;
	/// <summary>
	/// Zero-based index of the question being asked. Init sets it to -1 and DecideGenre increments
	/// it, so the first question is 0 and the on-screen number is QuizNum+1.
	/// </summary>
	public int QuizNum								= 0;
	/// <summary>
	/// Delay before genre entry in TurnStart. SetupTurnStart sets it to 0.5 when the answer window
	/// has to slide back, and to 0 otherwise.
	/// </summary>
	private float _counter;

	/// <summary>
	/// Cleared by Init and set by FinishBattle, so the post-battle HP recovery runs at most once
	/// per Init.
	/// </summary>
	public bool isDoneAwakeSkillRecoverHp = false;	//	絆HP回復済みか

	/// <summary>
	/// The four genre panels on screen. Indexes match genrePanel, GenreName and the Genre1 to
	/// Genre4 button names.
	/// </summary>
	public QuizInfo[] quiz = new QuizInfo[]{
		new QuizInfo(),
		new QuizInfo(),
		new QuizInfo(),
		new QuizInfo(),
	};

	public State state = State.Init;
	/// <summary>
	/// State to go back to when a skill dialog, menu, shuffle prompt or enemy-info dialog closes.
	/// While it holds Quiz, the SpecialSkillDialog and Menu states keep the answer timer running.
	/// </summary>
	private State state_backup = State.Init;
	/// <summary>
	/// State saved while the awake-skill HP recovery plays. The AwakeSkillRecoverHp case restores
	/// it before calling FinishBattle again.
	/// </summary>
	private State m_BackupState;
	public QuizData	currentQuiz				    = null;
	private int		currentAttr				    = 0;
	private int		currentGenre			    = 0;
	public string[]	sampleText			        = null;
	public string[]	sampleAnswer			    = null;
	public int[]	sampleGenre				    = null;
	private string[]	genreStr;
	public string[]	genreLvStr			        = null;
	
	public exSpriteFont[]	GenreLv = null;
	public exSpriteFont[]	GenreHead = null;
	public exSprite[]		GenreName = null;

	public Number			num	    = null;
	
	private Vector3 pos_AnswerWindow			    = Vector3.zero;
	private Vector3 pos_Deck						= Vector3.zero;

	private GameObject flasher;
	private GameObject retireMenu;
	private GameObject shuffleMenu;
	private GameObject goodGenreFlashObject;

	/// <summary>
	/// Static, so the value chosen by SetupQuizTime_us is shared across instances and stays in
	/// place until the next Init.
	/// </summary>
	private static float m_defaultQuizTime          = 20.0F;
	static public float kDefaultQuizTime{
		get{ return m_defaultQuizTime; }
		set{ m_defaultQuizTime = value; }
	}

	/// <summary>
	/// Sprite-name suffixes indexed by colour attribute 0 to 6. Every attr used by SetupGenrePanel
	/// and OnFlashed must be below its length.
	/// </summary>
	private readonly string[] ATTRIBUTE_FILENAME = new string[]{
		"3",
		"1",
		"2",
		"4",
		"5",
		"6",
		"7",
	};

	/// <summary>
	/// Genre sprite names indexed by (int)QuizData.Genre, in the same order as the genreStr labels
	/// built in Init.
	/// </summary>
	private readonly string[] GENRE_NAME_FILENAME = new string[]{
		"us_genre_entertainment",
		"us_genre_geography",
		"us_genre_history",
		"us_genre_science",
		"us_genre_lifestyle",
		"us_genre_sports",
		"us_genre_event",
	};

	/// <summary>
	/// Rebuilds the colour stack from the start. With the default size 12, divide is 4, so indexes
	/// 0-3 get colour 0, 4-7 get colour 1 and 8-11 get colour 2. Any extra colours from DeckManager
	/// go in front, and the result is shuffled and read from index 0.
	/// </summary>
	private void InitSingleColorStack(){
		singleColorStackIndex = 0;
		singleColorStack = new int[defaultSingleColorStackSize];
		int length = singleColorStack.Length;
		int divide = length / 3;
		for(int i=0;i<length;i++){
			if( i < divide ){
				singleColorStack[i] = 0;
			}else if( i < divide*2 ){
				singleColorStack[i] = 1;
			}else{
				singleColorStack[i] = 2;
			}
		}

		//	追加問題に初期問題を加える
		int[] additionColors = EL_Singleton<DeckManager>.GetInstance().GetAdditionSingleColor();
		// Extra colours are prepended, so the stack can be longer than 12. GetQuizAttribute wraps
		// on the real length, not on the constant.
		if( 0 < additionColors.Length ){
			List<int> finalColor = new List<int>();
			finalColor.AddRange( additionColors );
			finalColor.AddRange( singleColorStack );
			singleColorStack = finalColor.ToArray();
		}

		ShuffleSingleColorStack();
	}

	/// <summary>
	/// Reorders the colour stack by running Array.Sort twice with a comparer that returns a random
	/// -1, 0 or 1 on each call. The counts of each colour are unchanged; only their order moves.
	/// </summary>
	private void ShuffleSingleColorStack(){
		System.Array.Sort( singleColorStack , (int a , int b)=>{
			return UnityEngine.Random.Range(-1,2);
		});
		System.Array.Sort( singleColorStack , (int a , int b)=>{
			return UnityEngine.Random.Range(-1,2);
		});
	}

	/// <summary>
	/// Seconds the question number is shown in the Pre state before typing starts. NextQuestion
	/// resets it to 1.5 each question.
	/// </summary>
	private float pretime = 1.5F;

	override protected void Initialize()
	{
	}
	
	/// <summary>
	/// Prepares a new battle. It resets the counters and panel slots, captures the layout text and
	/// answer-window position, starts the encounter camera tween, and ends in the Encount state.
	/// OnEncountCameraMoved later moves the flow on to the first turn.
	/// </summary>
	public void Init()
    {
		cnt						= 0;
		// Starts at -1 so that the first DecideGenre brings it to 0.
		QuizNum					= -1;
		QuestionText			= sysFontText.Text;
		isAnswered				= false;
		currentQuiz				= null;
		// Saved rest position of the answer window. SetupTurnStart and _FinishSSkill move the
		// window back to it after it has been slid away.
		pos_AnswerWindow		= AnswerWindow.transform.localPosition;
		isDoneAwakeSkillRecoverHp = false;

		Utils.DeactivateChildren( Panel , false );
		Utils.DeactivateChildren( Collect , false );
		Utils.DeactivateChildren( InCollect , false );
		Utils.DeactivateChildren( Victory , false );
		for( int i = 0; i < AnswerMessage.Length; i++ )
		{
			Utils.DeactivateChildren( AnswerMessage[i] , false );
		}
		state						= State.Encount;
		float rotation_time			= 1.0f;
		float move_z_delay			= 0.5f;
		// Boss fights start from a fixed low camera tilted to 355 degrees, which turns to 0 over 3
		// s after a 0.5 s delay.
		if( EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_BOSS ){
			EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position		= new Vector3( 0.0f , -1.35f , -6.4f );
			EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation		= Quaternion.Euler( 355.0f , 0.0f , 0.0f );
			rotation_time			= 3.0f;
			iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash( 
				"x"				, 0   , 
				"time"				, rotation_time	, 
				"delay"				, 0.5f	    , 
				"easetype"			, iTween.EaseType.easeInQuad
				));
			move_z_delay			= 0.5f;
		}else{
			// Other fights start 15 units to a randomly chosen left or right side, high up,
			// looking at the origin. OnEncountCameraMove keeps it aimed there while it moves.
			EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position		= new Vector3( 15.0f * (UnityEngine.Random.Range( 0 , 2 ) == 0 ? -1 : 1 ) , 15.0f , -3.0f );
			EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.LookAt(Vector3.zero);
			rotation_time			= 1.0f;
		}
		// Flies the camera to (0,0,-10). The update callback lets a tap skip the flight, and the
		// completion callback starts the first turn.
		iTween.MoveTo (EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash (
			"x"					, 0            ,
			"y"					, 0            , 
			"z"					, -10          , 
			"time"				, rotation_time, 
			"delay"				, move_z_delay, 
			"onupdate"			, "OnEncountCameraMove", 
			"onupdatetarget"	, gameObject   , 
			"oncomplete"		, "OnEncountCameraMoved", 
			"oncompletetarget"	, gameObject   ,
			"easetype"			, iTween.EaseType.easeInOutQuad
			));
		EL_Singleton<DeckManager>.GetInstance().CardApear();
		for(int i = 0;i<genrePanel.Length;i++){
			Utils.DeactivateChildren( genrePanel[i] , false );
		}
		if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
			EL_Singleton<PvnBattleManager>.GetInstance().transform.localPosition = Vector3.zero;
			EL_Singleton<PvnBattleManager>.GetInstance().SetState(PvnBattleManager.STATE_NUMBER);
		}
		genreStr = new string[]{
			GameString.GetString("GENRE_GEINOU"),
			GameString.GetString("GENRE_ANIME"),
			GameString.GetString("GENRE_BUNKEI"),
			GameString.GetString("GENRE_RIKEI"),
			GameString.GetString("GENRE_SEIKATU"),
			GameString.GetString("GENRE_SPORTS"),
			GameString.GetString("GENRE_EVENT"),
		};

		// Clears all four panels, so SetupGenreEntry treats the first turn as an empty stock and
		// fills every slot.
		for(int i=0;i<quiz.Length;i++){
			quiz[i].stackId = -1;
			quiz[i].data = null;
			quiz[i].attr = -1;
		}

		// In defender battles the child named "Menu" is hidden, so the retire menu cannot be
		// opened.
		if(EL_Singleton<GameManager>.GetInstance().IsDefender()){//chat-on-off
			var transform = this.transform.FindChild ("Menu");
			if(transform != null){
				transform.gameObject.SetActive(false);
			}
		}

		//	難易度によりクイズタイム変更
		SetupQuizTime_us();
	}

	/**
	 *	クイズの難易度に合わせて回答時間設定
	 */
	private void SetupQuizTime_us(){
		// dungeonType 4 gives 12 s, dungeonType 5 gives 16 s, and any other value gives 20 s. The
		// two shorter limits also type the question faster (70 instead of 45), so more of the
		// shorter time is left for answering.
		if( EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().dungeonType == 4 ){
			//	難しいクイズ 12秒
			kDefaultQuizTime = TIME_CHOICES_2;
			m_TextSpeed = 70.0F;
		}else if( EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().dungeonType == 5 ){
			//	ネオ自然 16秒
			kDefaultQuizTime = TIME_CHOICES_3;
			m_TextSpeed = 70.0F;
		}else{
			//	通常 20秒
			kDefaultQuizTime = TIME_CHOICES_4;
			m_TextSpeed = 45.0F;
		}
	}

	public System.Collections.ArrayList GetGoodGenreQuizData(){
		return goodGenreQuizStack;
	}

	/// <summary>
	/// Replaces the reference outright. Passing null makes GetQuizData and RemoveQuizData ignore
	/// the good-genre list.
	/// </summary>
	public void SetGoodGenreQuizData( System.Collections.ArrayList quizData ){
		goodGenreQuizStack = quizData;
	}

	/// <summary>
	/// Runs on every frame of the encounter camera tween. Outside boss fights it re-aims the camera
	/// at the origin, and a tap completes the intro at once.
	/// </summary>
	private void OnEncountCameraMove(){
		if( EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_BOSS ){
		}else{
			EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.LookAt(Vector3.zero);
		}
		if(Input.GetMouseButtonDown(0)){
			SkipEncount();
		}
	}

	/// <summary>
	/// Jumps every tween on the camera to its end, so OnEncountCameraMoved fires straight away. It
	/// also finishes the deck and enemy entry animations to match.
	/// </summary>
	public void SkipEncount()
	{
		iTween.Complete (EL_Singleton<GameManager>.GetInstance ().BattleCamera.gameObject);
		EL_Singleton<DeckManager>.GetInstance().ApearComplete();
		EL_Singleton<EnemyManager>.GetInstance().CompleteEnemyEntry();
	}

	/// <summary>
	/// Squares the camera rotation and starts the first turn. During the first battle tutorial,
	/// rounds 1 to 3 open a talk window and hold the flow in Tutorial until OnClosedTutorial runs.
	/// </summary>
	private void OnEncountCameraMoved()
	{
		EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation = Quaternion.Euler (Vector3.zero);

		// Runs before the tutorial check, so the camera and answer window are already reset. A
		// tutorial round then overrides the state it chose.
		SetupTurnStart();

		Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId ();
		if( tutorialId == Consts.TUTORIAL_ID.BATTLE_1 ){
			int round = EL_Singleton<QuestManager>.GetInstance().GetBattleRound();
			if( round == 1 )
			{
				GenTalkObject();
				EL_Singleton<TalkManager>.GetInstance().Open("battle_1", gameObject,
					                                     new TalkManager.OnCloseCompleteDelegte(OnClosedTutorial));
				state = State.Tutorial;
			}
			else if( round == 2 )
			{
				GenTalkObject();
				EL_Singleton<TalkManager>.GetInstance().Open("battle_2", gameObject,
					                                     new TalkManager.OnCloseCompleteDelegte(OnClosedTutorial));
				state = State.Tutorial;
			}
			else if( round == 3 )
			{
				GenTalkObject();
				EL_Singleton<TalkManager>.GetInstance().Open("battle_boss", gameObject,
					                                     new TalkManager.OnCloseCompleteDelegte(OnClosedTutorial));
				state = State.Tutorial;
			}
		}
	}
	/// <summary>
	/// Creates the talk window as a child at z -410, so it draws in front of the battle UI that
	/// TalkManager.Open then fills.
	/// </summary>
	private void GenTalkObject()
	{
		GameObject quiz_talk = (GameObject)Instantiate( Resources.Load("Prefabs/Talk/Talk"));
		quiz_talk.transform.parent		= this.transform;
		quiz_talk.transform.position	= new Vector3( transform.position.x , transform.position.y , -410.0f );
	}

	/// <summary>
	/// Talk-close handler for tutorial and event-boss talks. After the event-boss talk it goes to
	/// Deffence with effectTime at 0, so the enemy attacks. After tutorial round 3 it grants 100
	/// collect before the normal TurnStart.
	/// </summary>
	private void OnClosedTutorial()
	{
		effectTime = 0;

		if( EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_EVENT_BOSS_BATTLE ){
			state = State.Deffence;
			return;
		}

		Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId ();
		int round = EL_Singleton<QuestManager>.GetInstance().GetBattleRound();
		if(tutorialId == Consts.TUTORIAL_ID.BATTLE_1 && 
			round == 3)
		{
			EL_Singleton<DeckManager>.GetInstance().AddCollect(100);
		}

		state = State.TurnStart;
	}

	private void OnSentTutorialPregress()
	{
		SetupTurnStart();

	}

	/// <summary>
	/// Keeps the list by reference, so later removals and appends change the caller's list too.
	/// </summary>
	public void SetQuizDataList( System.Collections.ArrayList	quizDataList,bool is_resume )
	{
		this.quizStack = quizDataList;
		InitQuizDataList( quizStack,is_resume ,false );
	}

	/// <summary>
	/// Converts "@@" markers to newlines in each entry. When not resuming it also marks every entry
	/// NotAppear with attr -1, so panels colour them again. When resuming, the saved states and
	/// colours are kept and no shuffle happens.
	/// </summary>
	private void	InitQuizDataList( System.Collections.ArrayList _quizData,bool is_resume, bool is_additional_quiz ){
		QuizData tmp = null;
		for(int i=0;i<_quizData.Count;i++){
			tmp			= (QuizData)_quizData[i];
			// This runs on resume as well, so it relies on the saved text not containing the
			// marker again.
			tmp.text	= tmp.text.Replace("@@", "\n");
			if(!is_resume){
				tmp.state	= QuizData.State.NotAppear;
				tmp.attr	= -1;
			}
		}
		// ShuffleQuizStack reorders the quizStack field, not _quizData. For an additional batch,
		// the current stack is shuffled before the new entries are appended after it.
		if(!is_resume){
			ShuffleQuizStack();	
		}
		// The colour stack is rebuilt only for a fresh, non-additional list. Resumed data and
		// appended batches keep the current stack and index.
		if(!is_resume && !is_additional_quiz){
			InitSingleColorStack();
		}
	}

	private void SetupSingleColorStack(){

	}

	//	単色シャッフル番号・クイズから使用する単色
	private int singleColorStackIndex;
	/// <summary>
	/// Colour queue for difficulty 0 and 1 questions, read in order by GetQuizAttribute from
	/// singleColorStackIndex. Both fields are saved by SingleColorStackToJson and restored by
	/// LoadSingleColorStackFromJson.
	/// </summary>
	private int[] singleColorStack = new int[defaultSingleColorStackSize];
	/// <summary>
	/// Picks a panel colour from question difficulty. Difficulty below 2 takes the next single
	/// colour (0 to 2) from the stack. Difficulty 2 picks 3, 4 or 5 at random, because Random.Range
	/// with ints excludes the upper bound 6. Difficulty 3 and above always gives 6.
	/// </summary>
	public int GetQuizAttribute( int difficulty ){
		//	0,1,2
		//	3～5
		//	6
		if( difficulty < 2 ){
			//	スタックから持ってくる
			int current = singleColorStack[singleColorStackIndex];
			// Wraps by reshuffling, not by restarting in the same order. With 12 entries, the 12th
			// call returns index 11, reshuffles, and the 13th call reads the new index 0.
			singleColorStackIndex++;
			if( this.singleColorStackIndex >= singleColorStack.Length ){
				ShuffleSingleColorStack();
				singleColorStackIndex = 0;
			}
			return current;
		}
		if( difficulty < 3 ){
			//	3カラー
			return UnityEngine.Random.Range( 3 , 5+1 );
		}
		//	4カラー
		return 6;
	}

	/// <summary>
	/// Randomises quizStack in place. For each pair i &lt; j it swaps the two entries on a coin
	/// flip, so every position can be touched many times.
	/// </summary>
	public void	ShuffleQuizStack(){
		int count = quizStack.Count;
		
		QuizData temp = null;
		
		for(int i=0;i<count-1;i++){
			for(int j=i+1;j<count;j++){
	    		if(UnityEngine.Random.Range(0,2) == 0){
	        		temp = (QuizData)quizStack[j];
	        		quizStack[j] = quizStack[i];
	        		quizStack[i] = temp;
	    		}
			}
		}
	}

	/// <summary>
	/// Removes elapsed seconds from the answer timer all at once and clamps at 0. For example, 8 s
	/// left and a delta of 10 gives 0, and timeControl then treats the answer as timed out on its
	/// next call.
	/// </summary>
	public void SetBootDeltaTime( float aDeltaTime )
	{
		Debug.Log( aDeltaTime );
		time -= aDeltaTime;

		time = Mathf.Max( 0.0F , time );
	}

	/// <summary>
	/// Only defender battles have a question limit. It reports true once the count of questions
	/// used (QuizNum+1) reaches the enemy's defender turn count. With a limit of 10, it is true
	/// after QuizNum reaches 9.
	/// </summary>
	public bool IsTimeOver()
	{
		if(!EL_Singleton<GameManager>.GetInstance().IsDefender()){
			return false;
		}
		if(QuizNum+1 >= EL_Singleton<EnemyManager>.GetInstance().GetDefenderTurn())
		{
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// Optional state object advanced by Update ahead of the State switch. Each step returns the
	/// object that runs on the next frame.
	/// </summary>
	private StateBase _state;
	private GameObject				_cameraCenter;
	
	/// <summary>
	/// Base for those state objects. Update stores whatever Update returns, and every subclass here
	/// returns itself, so none of them changes the flow.
	/// </summary>
	private abstract class StateBase
	{
		public abstract StateBase Update();
	}

	private class StateEncount:StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	private class StateInit:StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	private class StateGenreSelect:StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	private class StatePre:StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	private class StateQuiz:StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	private class StateCorrect:StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	private class StateIncorrect:StateBase
	{
		public override StateBase Update()
		{
			return this;
		}
	}

	/// <summary>
	/// Main loop, run once per frame. Most cases either poll the deck and enemy managers and move
	/// on when they are idle or finished, or advance effectTime, time or pretime and move on past a
	/// threshold. Setup methods and tween or dialog callbacks do the heavier transitions.
	/// </summary>
	void Update()
	{
		if(_state != null){
			_state = _state.Update();
		}
		switch( state )
		{
		// Idle while the encounter camera tween runs; OnEncountCameraMoved leaves this state.
		case State.Encount:
			break;
		case State.Init:
			NextQuestion();
			break;
		// Shows the defender's remaining questions, then checks game over, the defender question
		// limit and enemy defeat, in that order. Only after that does it wait _counter seconds
		// before opening genre entry.
		case State.TurnStart:
			if(EL_Singleton<GameManager>.GetInstance().IsDefender()){
				EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().SetRestNumber(EL_Singleton<EnemyManager>.GetInstance().GetDefenderTurn() - (QuizNum+1));
			}
			if(EL_Singleton<DeckManager>.GetInstance().IsGameOver()){
				ChangeGameOver();
				return;
			}
			if(IsTimeOver()){
				ChangeGameOver();
				return;
			}
			if(EL_Singleton<EnemyManager>.GetInstance().IsFinish()){
				FinishBattle();
				return;
			}

			_counter -= Time.deltaTime;
			if(_counter <= 0.0F){
				SetupGenreEntry();
			}
			break;
		// GenreEntry ends when every panel has finished its slide-in, because OnCompleteGenreEntry
		// enables each button as its tween completes. Card buttons are enabled only at that point.
		case State.GenreEntry:
			bool finishedEntry = true;

			// Entry counts as finished once every panel reports its button enabled.
			foreach( GameObject panel in genrePanel ){
				if( !panel.GetComponent<EX2D_Button>().ButtonEnable ){
					finishedEntry = false;
					break;
				}
			}

			//	ジャンル入場完了
			if( finishedEntry ){
				EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton( true );
				state = State.GenreSelect;
			}
			break;
		// Waits for the player's genre tap, which DecideGenre handles. Each frame it first checks
		// game over, a saver in play and enemy defeat, and otherwise lets a tap on an enemy open
		// its info.
		case State.GenreSelect:
			if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
				if(Input.GetMouseButtonDown(0)){
					EL_Singleton<PvnBattleManager>.GetInstance().CloseClearWindow();
					EL_Singleton<PvnBattleManager>.GetInstance().DestroyFlactalWindow();
				}
			}
			// Game over is triggered only if no GameOverManager exists or it is not yet
			// initialized. Otherwise ChangeGameOver would create a second game-over window on
			// every frame while the first one is shown.
			bool CreateGameOverDisplayFlag = false;
			if( EL_Singleton<DeckManager>.GetInstance().IsGameOver()){
				if( EL_Singleton<GameOverManager>.GetInstance() != null){
					if(EL_Singleton<GameOverManager>.GetInstance().isInitialized == false){
					 	CreateGameOverDisplayFlag = true;
					}
				}else{
					CreateGameOverDisplayFlag = true;
				}
			}
			if(CreateGameOverDisplayFlag == true){
				ChangeGameOver();
				return;
			}
			// While a saver is arriving, the rest of the checks are deferred to later frames.
			if(EL_Singleton<DeckManager>.GetInstance().IsSaverArrive()){
				return;
			}
			if(EL_Singleton<EnemyManager>.GetInstance().IsFinish()){
				FinishBattle();
				return;
			}
			EnemyTapCheck();
			break;
		// Shows the question number for pretime seconds. Then it hides the number, starts typing
		// the question through OnUpdate, and hands control to the question object through OnEntry.
		case State.Pre:
			if(EL_Singleton<EnemyManager>.GetInstance().IsFinish()){
				FinishBattle();
				return;
			}
			pretime -= Time.deltaTime;
			if( pretime < 0.0F )
			{
				Utils.DeactivateChildren(num.gameObject,false );
				iTween.ValueTo( gameObject , iTween.Hash(
					"from"		, 0         , 
					"to"		, QuestionText.Length        , 
					"speed"		, m_TextSpeed        , 
					"easetype"	, iTween.EaseType.linear ,
					"onupdate"	, "OnUpdate"
				));
				state = State.Quiz;
				if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
					EL_Singleton<PvnBattleManager>.GetInstance().SetState(PvnBattleManager.STATE_QUIZ);
				}
				
				EL_Singleton<DeckManager>.GetInstance().InitAttack();
				
				question.OnEntry();
			}
			break;
		// Counts the answer time down unless the deck is already lost. Once the question object
		// reports a settled answer, OnAnswerReaction switches state to Correct or Incorrect, so
		// the reaction runs once.
		case State.Quiz:
			if(EL_Singleton<DeckManager>.GetInstance().IsGameOver() == false){
				timeControl();
			}
			bool CreateGameOverDisplayFlag2 = false;
			if(EL_Singleton<EnemyManager>.GetInstance().IsFinish()){
				FinishBattle();
				return;
			}
			if(EL_Singleton<DeckManager>.GetInstance().IsGameOver()){
				if(EL_Singleton<GameOverManager>.GetInstance() != null){
					if(EL_Singleton<GameOverManager>.GetInstance().isInitialized == false){
						CreateGameOverDisplayFlag2 = true;
					}
				} else {
					CreateGameOverDisplayFlag2 = true;
				}
				if(CreateGameOverDisplayFlag2 == true){
					ChangeGameOver();
					return;
				}
			}
			// A time-out reaches Incorrect through timeControl instead of here.
			if(question != null && question.GetCorrectState () != Quiz.Answers.CorrectState.Unsettled)
				OnAnswerReaction(question.GetCorrectState () == Quiz.Answers.CorrectState.Correct);
			break;
		// Waits 1.5 s after the stamp set by AnswerCollect, then adds one collect, hides the deck
		// and goes on to AnswerSkill with effectTime back at 0.
		case State.Correct:
			isAnswered = true;
			if( effectTime == 0.0F )
			{
				break;
			}
			if( Time.time - effectTime > 1.5F )
			{
				state      = State.AnswerSkill;
				EL_Singleton<DeckManager>.GetInstance().HideMove( DeckManager.DeckHideType.Collect_QuestionOut );
				EL_Singleton<DeckManager>.GetInstance().AddCollect( 1 );
				isCorrect  = true;
				effectTime = 0.0F;
				if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
					EL_Singleton<PvnBattleManager>.GetInstance().MoveAllAway();
				}
			}
			break;
		// Like Correct, but it also waits for the enemies' angry effect to end. The deck hide
		// animation depends on whether the miss came from a time-out.
		case State.Incorrect:
			isAnswered = true;
			if( effectTime == 0.0F )
			{
				break;
			}
			if( Time.time - effectTime > 1.5F && EL_Singleton<EnemyManager>.GetInstance().IsFinishAngryEffect())
			{
				effectTime = 0.0F;
				isCorrect = false;
				state      = State.AnswerSkill;
				EL_Singleton<DeckManager>.GetInstance().HideMove( isTimeOver ? DeckManager.DeckHideType.TimeOver : DeckManager.DeckHideType.Incollect );
				if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
					EL_Singleton<PvnBattleManager>.GetInstance().MoveAllAway();
				}
			}
			break;
		// The first frame, with effectTime at 0, plays the panel's Out animation. If any side has
		// an attack, the flow goes to CameraIn. Otherwise it waits 0.5 s, lets the enemy act, and
		// goes straight to the end-of-turn effects.
		case State.AnswerSkill:
			if( effectTime == 0.0F )
			{
				Panel.animation.Play("Out");
			}
			if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
				EL_Singleton<PvnBattleManager>.GetInstance().SetState(PvnBattleManager.STATE_IDLE);
			}
			if( isCorrect )
			{
				if(timeState == TimeState.Excellent){
					EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().PlayAnswerSkill(false);
				}
				// After a correct answer, an attack by either the deck or the enemies needs the
				// battle camera. After a miss, only an enemy attack does.
				if(EL_Singleton<DeckManager>.GetInstance().IsAttacker() || EL_Singleton<EnemyManager>.GetInstance().IsAttacker()){
					state = State.CameraIn;
				}else if( effectTime >= 0.5f){
					Panel.gameObject.SetActive(false);
					EL_Singleton<EnemyManager>.GetInstance().EnemyAttack();
					SetupRegenerationState();		//	生命力回復
				}else{
					effectTime += Time.deltaTime;
				}
			}
			else
			{
				EL_Singleton<DeckManager>.GetInstance().SetAllIdle();
				if(EL_Singleton<EnemyManager>.GetInstance().IsAttacker()){
					state = State.CameraIn;
				} else if( effectTime >= 0.5f){
					Panel.gameObject.SetActive(false);
					EL_Singleton<EnemyManager>.GetInstance().EnemyAttack();
					SetupRegenerationState();		//	生命力回復
				}else{
					effectTime += Time.deltaTime;
				}
			}
			break;
		// On its first frame it works out the deck's damage and summons (correct answers only) and
		// tilts the camera over 0.7 s. Once effectTime passes 0.7, it goes to Attack or Deffence
		// with effectTime reset.
		case State.CameraIn:
			if( effectTime == 0.0F )
			{
				if( isCorrect )
				{
					EL_Singleton<DeckManager>.GetInstance().CalculateContructDamages();
					EL_Singleton<DeckManager>.GetInstance().Summon();
				}

				iTween.MoveTo (EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash (
					"y"					, 4.0F        , 
					"z"					, -11.0F      , 
					"time"				, 0.7F        , 
					"easetype"			, iTween.EaseType.easeInOutQuart 
					));
				iTween.RotateTo (EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash (
					"x"					, 23.0F        , 
					"time"				, 0.7F        , 
					"easetype"			, iTween.EaseType.easeInOutQuart 
					));
			}
			effectTime += Time.deltaTime;
			if( effectTime > 0.7F )
			{
				effectTime = 0.0F;
				if( isCorrect )
				{
					state = State.Attack;
				}
				else
				{
					state = State.Deffence;
				}
			}
			break;
		case State.Attack:
			if( EL_Singleton<DeckManager>.GetInstance().IsAttackFinished() )
			{
				state = State.EnemyDamage;
			}
			break;
		// Waits until enemy damage has played out, any dropped treasure has reached ApperedIdle,
		// and any counterattack has run. A counter is started only when one exists and none is
		// already running.
		case State.EnemyDamage:
			bool finishedEnemyDamage = EL_Singleton<EnemyManager>.GetInstance().IsFinishEnemyDamage();

			if( finishedEnemyDamage ){
				if( EL_Singleton<EnemyManager>.GetInstance().isDropped &&
					EL_Singleton<EnemyManager>.GetInstance().treasureState != EnemyManager.TreasureState.ApperedIdle ){
					//	ドロップ敵の処理途中なら待つ
					finishedEnemyDamage = false;
				}
				//	コンストラクトカウンターチェック
				if( EL_Singleton<EnemyManager>.GetInstance().HasCounter() &&
					!EL_Singleton<EnemyManager>.GetInstance().IsCountering() ){	//	再度通らないように
					EL_Singleton<EnemyManager>.GetInstance().DoCounter();
					finishedEnemyDamage = false;
				}else if(EL_Singleton<EnemyManager>.GetInstance().IsCountering()){
					finishedEnemyDamage = false;
				}
			}
			if( finishedEnemyDamage )
			{
				effectTime = 0.0F;
				state      = State.Deffence;
				// When the event-boss enemy is down to 1 HP, the defence step is replaced by a
				// talk. OnClosedTutorial then resumes at Deffence.
				if( EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_EVENT_BOSS_BATTLE && EL_Singleton<EnemyManager>.GetInstance().GetEventEnemyHp() == 1 )
				{
					state = State.Tutorial;
					GenTalkObject();
					EL_Singleton<TalkManager>.GetInstance().Open("event_boss_surprise", gameObject,
					                                             new TalkManager.OnCloseCompleteDelegte(OnClosedTutorial));
				}
			}
			break;
		// The first frame, with effectTime at 0, starts the enemy attack unless the deck is
		// already lost. The turn then moves on only after at least 0.2 s have passed and every
		// enemy and card is idle.
		case State.Deffence:
			if( effectTime == 0.0F && EL_Singleton<DeckManager>.GetInstance().IsGameOver() == false )
			{
				EL_Singleton<EnemyManager>.GetInstance().EnemyAttack();
			}
			effectTime += Time.deltaTime;
			bool allowNext = true;
			float TheEffectTimeHasPassedNecessary = 0.2f;
			if( effectTime < TheEffectTimeHasPassedNecessary ){
				allowNext = false;
			}

			if( EL_Singleton<EnemyManager>.GetInstance().IsAttacking() ){
				allowNext = false;
			}
			if( !EL_Singleton<EnemyManager>.GetInstance().IsIdleOrDisableAll() ){
				allowNext = false;
			}
			if( !EL_Singleton<DeckManager>.GetInstance().IsAllIdle() ){
				allowNext = false;
			}
			if(allowNext == true){
				SetupRegenerationState();		//	生命力回復
			}
			break;
		// Counts down the 2.0 s set by FinishBattle; a tap ends it early. Buff cleanup runs before
		// the return to the quest scene, and Wait then keeps this case from running twice.
		case State.Win:
			effectTime -= Time.deltaTime;
			if( effectTime < 0.0F || Input.GetMouseButtonDown( 0 ) )
			{
				if( EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_BOSS && 
					EL_Singleton<DeckManager>.GetInstance() != null )
				{
					EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();
				}
				if( EL_Singleton<EnemyManager>.GetInstance() != null )
				{
					EL_Singleton<EnemyManager>.GetInstance().DestroyBuffAll();
					EL_Singleton<PlayersStatus>.GetInstance().ClearEnemyBuffData();
				}
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST);
				state = State.Wait;
			}
			break;
		case State.Wait:
			break;
		case State.SpecialSkill:
			break;
		// A skill dialog opened during a question keeps the timer running. When the time runs out,
		// the dialog is destroyed so the time-out can play.
		case State.SpecialSkillDialog:
			if( state_backup == State.Quiz )
			{
				timeControl();
				if( time <= 0.0F){
					EL_Singleton<DialogManager>.GetInstance().Destroy();
				}
			}
			break;
		// RetireMenu.CheckResult returns 1 for retire and 0 for cancel. Any other value keeps the
		// menu open, while the quiz timer keeps running if the menu was opened mid-question.
		case State.Menu:
			if( state_backup == State.Quiz )
			{
				timeControl();
			}
			int retireResult = retireMenu.GetComponent<RetireMenu>().CheckResult();
			if( retireResult == 1 ){
				state = State.GameOverWait;
				RetireQuest();
			}else if( retireResult == 0 ){
				state = state_backup;
				Destroy( retireMenu );
				retireMenu = null;
			}
			break;
		case State.Shuffle:
			break;
		case State.GameOverWait:
			break;
		// Counts down the 1.0 s set by SetResurrectionAll. It then restarts the background music
		// for PvN, boss or normal battle and begins a new turn.
		case State.Resurrection:
			effectTime -= Time.deltaTime;
			if( effectTime < 0.0F)
			{
				if( (bool)EL_Singleton<PvnBattleManager>.GetInstance() ){
					EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.BGM.PvNBattle );
				}else{
					QuestData quest = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
					if(EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_BOSS)
					{
						EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.BGM.BossM );
					}else{
						EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.BGM.Battle );
					}
				}
				EL_Singleton<SoundManager>.GetInstance().SetBGMVolume( 1.0F );
				SetupTurnStart();
			}
			break;
		// Counts down the 2.6 s set by FinishBattle while the treasure box opens, then calls
		// FinishBattle again.
		case State.EnemyTreasure:
			effectTime -= Time.deltaTime;
			if( effectTime < 0.0F ){
				FinishBattle();
			}
			break;
		case State.PoisonWait:
			break;
		// The end-of-turn chain is Regeneration (1 s), then Poison (1 s), then Angry (2 s), then
		// TurnEnd. Each setup method skips its step when nothing applies.
		case State.Poison:
			if( effectTime > 1.0F )
			{
				SetupAngryState();
			}
			effectTime += Time.deltaTime;
			break;
		case State.Regeneration:
			if( effectTime > 1.0F )
			{
				SetupPoisonState();
			}
			effectTime += Time.deltaTime;
			break;
		case State.Angry:
			if( effectTime > 2.0F )
			{
				//	激怒待機
				state = State.TurnEnd;
			}
			effectTime += Time.deltaTime;
			break;
		case State.AngryUIAnim:
			//	激怒のUIが動き終わるまで待機
			if( effectTime > 2.0F )
			{
				state = State.TurnEnd;
			}
			effectTime += Time.deltaTime;
			break;
		// TurnEnd waits while a treasure-dropping enemy is Dead or Disabled but its treasure has
		// not reached ApperedIdle. It then runs the same game-over, limit, saver and defeat checks
		// as TurnStart before the next turn begins.
		case State.TurnEnd:
			bool isTurnEnd = true;
			//	宝箱墓地送り終わるまで終わらせない
			if( EL_Singleton<EnemyManager>.GetInstance().treasureDroppedEnemyIndex != -1 ){
				// treasureDroppedEnemyIndex is -1 when no drop is pending, and that case skips the
				// wait.
				Enemy targetEnemy = EL_Singleton<EnemyManager>.GetInstance().enemys[EL_Singleton<EnemyManager>.GetInstance().treasureDroppedEnemyIndex];
				if( targetEnemy.state == Enemy.State.Dead || targetEnemy.state == Enemy.State.Disable ){
					if( EL_Singleton<EnemyManager>.GetInstance().treasureState != EnemyManager.TreasureState.ApperedIdle ){
						isTurnEnd = false;
					}
				}

			}

			if(isTurnEnd == true){
			if(EL_Singleton<DeckManager>.GetInstance().IsGameOver() == true){
				ChangeGameOver();
				return;
			}
			if(IsTimeOver()){
				if(EL_Singleton<GameManager>.GetInstance().IsDefender()){
					EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().SetRestNumber(EL_Singleton<EnemyManager>.GetInstance().GetDefenderTurn() - (QuizNum+1));
				}
				ChangeGameOver();
				return;
			}
			if( EL_Singleton<DeckManager>.GetInstance().IsSaverArrive() )
			{
				return;
			}
			if(EL_Singleton<EnemyManager>.GetInstance().IsFinish()){
				FinishBattle();
				return;
			}
			// Finishes any running deck tweens, so cards are in their final places before
			// SetupTurnStart moves the camera.
			EL_Singleton<DeckManager>.GetInstance().CompleteAllITween();
			SetupTurnStart();
			}
			break;
		// Lets the preemptive-attack notice show for 1.5 s, or 2.2 s in boss fights, before the
		// enemies attack. The flow returns to TurnStart once everything is idle again.
		case State.PrePreemptiveAttack:
			float waitTime = 1.5f;
			if( EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_BOSS ){
				waitTime = 2.2f;
			}
			if( effectTime > waitTime ){
				EL_Singleton<EnemyManager>.GetInstance().SetupPreemptiveAttack();
				state = State.PreemptiveAttack;
			}
			effectTime += Time.deltaTime;
			break;
		case State.PreemptiveAttack:
			bool finishPreemptiveAttack = true;
			if( EL_Singleton<EnemyManager>.GetInstance().IsAttacking() ){
				finishPreemptiveAttack = false;
			}
			if( !EL_Singleton<EnemyManager>.GetInstance().IsIdleOrDisableAll() ){
				finishPreemptiveAttack = false;
			}
			if( !EL_Singleton<DeckManager>.GetInstance().IsAllIdle() ){
				finishPreemptiveAttack = false;
			}
			if( finishPreemptiveAttack ){
				EL_Singleton<EnemyManager>.GetInstance().FinishPreemptiveAttack();
				state = State.TurnStart;
			}
			break;
		// Waits until the deck leaves its AwakeSkill state. Because isDoneAwakeSkillRecoverHp is
		// already set, the second FinishBattle goes on to the win.
		case State.AwakeSkillRecoverHp:
			//	回復演出終わるまで
			if( EL_Singleton<DeckManager>.GetInstance().state != DeckManager.State.AwakeSkill ){
				state = m_BackupState;
				FinishBattle();
			}
			break;
		}
	}

	/// <summary>
	/// Adds an entry to the quiz log with the current quiz's id, type and genre and 1 or 0 for
	/// correctness. Nothing is added while no quiz is selected. The log is sent with retire and
	/// additional-quiz requests and cleared after a successful fetch.
	/// </summary>
	public void UpdateQuizLog(bool is_correct){
		if(currentQuiz != null){
			QuizLogData	quizLogData	= new QuizLogData(AbstractNetworkAction.userId , currentQuiz.id , currentQuiz.type , (int)currentQuiz.genre , is_correct ? 1 : 0 );
			EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add( quizLogData );
		}
	}

	/// <summary>
	/// Adds a PvN log entry with correctness as 1 or 0 and the answer time in seconds.
	/// </summary>
	public void UpdatePvnLog(bool is_correct, float time){
		EL_Singleton<PlayersStatus>.GetInstance().AddUserPvnLog(
			1,
			is_correct ? 1 : 0,
			time);
	}

	/// <summary>
	/// Handles a lost battle. Event-boss battles go straight back to the quest. Tutorial ids from
	/// 12 up to but not including 16 get a talk and then a full revival. Every other case opens the
	/// game-over window and plays the losing jingle.
	/// </summary>
	private void ChangeGameOver(){
		if(EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_EVENT_BOSS_BATTLE){
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST);
			EL_Singleton<GameManager>.GetInstance().RecoverLeaderSmallTexture();
			state = State.Wait;
			return;
		}
		Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId ();
		if( 12 <= (int)tutorialId && (int)tutorialId < 16 )
		{
			state = State.Tutorial;
			GenTalkObject();
			EL_Singleton<TalkManager>.GetInstance().Open("quest",gameObject, new TalkManager.OnCloseCompleteDelegte(SetResurrectionAll));
			return;
		}

		state = State.GameOver;

		GameObject gameOverWindow = (GameObject)Instantiate( Resources.Load("Prefabs/Battle/Effect/GameOver") );
		gameOverWindow.transform.parent			= transform.parent;
		gameOverWindow.transform.localPosition	= Vector3.zero;
		// Only GAME_OVER sends a result. CONTINUE leaves the state to whatever the game-over
		// window does.
		EL_Singleton<GameOverManager>.GetInstance().Init( delegate(GameOverManager.RESULT _result) {
			// Only a final game over sends a result. Defender and PvN battles ask QuestManager for
			// the lose result; other battles skip the network and go straight to the scene change
			// with result 0.
			if(_result == GameOverManager.RESULT.GAME_OVER){
				if(EL_Singleton<GameManager>.GetInstance().IsDefender()){

					EL_Singleton<QuestManager>.GetInstance().RequestLoseResult(QuestManager.LoseType.GameOver);
				}else if(EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN){
					EL_Singleton<QuestManager>.GetInstance().RequestLoseResult(QuestManager.LoseType.GameOver);
				}else{
					OnCompleteGameOverBattleSend( 0 , null , null , null , null , null , null , null);
				}
				state = State.GameOverWait;
			} else if(_result == GameOverManager.RESULT.CONTINUE){
			}
		} );
		// In defender battles the window is told whether the loss came from the question limit or
		// from the deck being defeated.
		if(EL_Singleton<GameManager>.GetInstance().IsDefender()){
			if(IsTimeOver()){
				EL_Singleton<GameOverManager>.GetInstance().SetDefenderType(GameOverManager.DEF_RESULT.TIME_UP);
			} else {
				EL_Singleton<GameOverManager>.GetInstance().SetDefenderType(GameOverManager.DEF_RESULT.GAME_OVER);
			}
		}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.BattleLose);
		EL_Singleton<SoundManager>.GetInstance().SetBGMVolume(0.0f);
		// Run when the jingle ends, so the music stays muted after the losing jingle.
		System.Action jingleCallback = ()=>{
			EL_Singleton<SoundManager>.GetInstance().SetBGMVolume(0.0f);
		};
		EL_Singleton<SoundManager>.GetInstance().setJingleCallback(jingleCallback);
		if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
			EL_Singleton<PvnBattleManager>.GetInstance().CloseClearWindow();
			EL_Singleton<PvnBattleManager>.GetInstance().DestroyFlactalWindow();
		}
	}
	
	/// <summary>
	/// A negative result opens the network error dialog and stays put. Otherwise the game marks the
	/// move out of battle and changes scene: tournament battles go to the guild scene, defender
	/// battles to the raid battle scene, and all others to the area scene.
	/// </summary>
	private void OnCompleteGameOverBattleSend( int 					result , 
	                                           RewardData			_qReward ,
	                                           RewardData			_sReward ,
	                                           RewardData			_aReward ,
	                                           RewardData			_tReward ,
	                                           RewardAdData			_adData  ,
	                                           UserStatusData 		_user    ,
	                                          System.Collections.ArrayList levelDataList)
	{
		if(result < 0)
		{
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(result);
			return;
		}
		
		EL_Singleton<GameManager>.GetInstance().SetGotoOutGame( true );
		if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
		}else{
			if(EL_Singleton<GameManager>.GetInstance().IsDefender()){
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.EVENT_RAID_BATTLE);
			}else{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.AREA);				
			}
		}
	}
	
	private void SetEnableGenrePanelButton( int index , bool is_enable ){
		genrePanel[index].GetComponent<EX2D_Button>().ButtonEnable = is_enable;
	}
	
	/// <summary>
	/// Runs each time the enemies are all beaten, and may hand off and be called again. The steps
	/// are: disable the genre buttons, run any treasure-box effect, run the one-time awake-skill HP
	/// recovery, log a skill win, and finally show Victory with Win counting down 2 s.
	/// </summary>
	private void FinishBattle(){
		//	ジャンルボタンのタッチ判定切る
		for( int i = 0 ; i < genrePanel.Length ; i++ ){
			SetEnableGenrePanelButton( i , false );
		}

		//	宝箱演出
		if(EL_Singleton<EnemyManager>.GetInstance().isDropped){
			EL_Singleton<EnemyManager>.GetInstance().OpenTreasureBox();
			state = State.EnemyTreasure;
			effectTime = 2.6f;
			return;
		}

		//	絆rank2敵を倒したときのHP回復
		if( !EL_Singleton<GameManager>.GetInstance().IsDefender() &&
			state != State.AwakeSkillRecoverHp &&
			!isDoneAwakeSkillRecoverHp ){
			// Recovery happens only when a deck card has the RecoverHpAfterBattle awake skill.
			// Defender battles and a second pass skip it.
			DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
			Card awakeRecoverCard = deckManager.SearchCardByAwakeSkillType( SkillData.AwakeType.RecoverHpAfterBattle , true );
			if( awakeRecoverCard != null ){
				deckManager.RecoverHpByAwakeSkill();
				isDoneAwakeSkillRecoverHp = true;
				m_BackupState = state;
				state = State.AwakeSkillRecoverHp;
				return;
			}
		}
		
		//	ジャンル選択中かクイズ中にスキル抜けてきた場合にもログ送信
		Debug.Log("PVNSTATE:" + state.ToString());
		if(state == State.TurnStart){
			Debug.Log("Resume or Normal Finished.");
			//	再開or通常終了はタイムを最大値にしない

		}
		// A battle won during genre choice, mid-question, inside a special skill, or before any
		// answer this turn is logged as a correct PvN answer taking 0 s.
		if(state == State.GenreSelect || state == State.Quiz || state == State.SpecialSkill){
			Debug.Log("SpecialSkill Finished.");
			UpdatePvnLog(true, 0);
		}else if(isAnswered == false){
			Debug.Log("SpecialSkill Finished.");
			UpdatePvnLog(true, 0);
		}

		if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
			EL_Singleton<PvnBattleManager>.GetInstance().SetCollect(true, time);
			EL_Singleton<PvnBattleManager>.GetInstance().CloseClearWindow();
			EL_Singleton<PvnBattleManager>.GetInstance().DestroyFlactalWindow();
		}
		state       = State.Win;
		effectTime  = 2.0F;
		Utils.DeactivateChildren( Victory , true );
		Victory.animation.Play();
		EL_Singleton<DeckManager>.GetInstance().DestroyASLabelAnimation();
		EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.JINGLE.BattleWin );

		EL_Singleton<EnemyManager>.GetInstance().FinishBattle();
	}

	/// <summary>
	/// Counts the answer time down by the frame's delta. Below 0 the question times out: the window
	/// and panel slide away, the deck hides, and AnswerIncorrect switches the state to Incorrect.
	/// Otherwise it updates the timer text, the colour band and the bar width.
	/// </summary>
	private void timeControl(){
		time -= Time.deltaTime;
		if( time < 0.0F )
		{
			time = 0.0F;
			timeText.Text = time.ToString( "f2" );
			iTween.MoveTo( AnswerWindow , iTween.Hash( 
				"isLocal", 		true , 
				"y"	, -450.0F             , 
				"time"				, 0.5F , 
				"easetype"			, iTween.EaseType.easeInOutQuart 
			));
			iTween.MoveTo( Panel , iTween.Hash( 
				"isLocal", 		true , 
				"y"	, -190        , 
				"time"				, 0.5F , 
				"easetype"			, iTween.EaseType.easeInOutQuart 
			));
			EL_Singleton<DeckManager>.GetInstance().HideMove( DeckManager.DeckHideType.TimeOver );
			isTimeOver = true;
			question.OnTimeUp();
			AnswerIncorrect( 120.0F , 0.0F );
		}
		else
		{
			float time_choices = TIME_CHOICES_3;
				// With a 20 s limit, the bands are: below 5 s Normal, below 10 s Good, below 15 s
				// Great, and from 15 s up the Excellent set by NextQuestion stays.
				if( time < kDefaultQuizTime/4.0f ){
				if( timeState != TimeState.Normal )
				{
					timeState  = TimeState.Normal;
					exSprite timeBarSprite = timeBar.GetComponent<exSprite>();
					timeBarSprite.SetSprite( timeBarSprite.atlas, timeBarSprite.atlas.GetIndexByName( "quiz_time4" ) );
					timeBarSprite.Commit();
				}
			} else if( time < kDefaultQuizTime/2.0f ){
				if( timeState != TimeState.Good )
				{
					timeState  = TimeState.Good;
					exSprite timeBarSprite = timeBar.GetComponent<exSprite>();
					timeBarSprite.SetSprite( timeBarSprite.atlas, timeBarSprite.atlas.GetIndexByName( "quiz_time3" ) );
					timeBarSprite.Commit();
				}
			} else if( time < kDefaultQuizTime/4.0f*3.0f ){
				if( timeState != TimeState.Great )
				{
					timeState  = TimeState.Great;
					exSprite timeBarSprite = timeBar.GetComponent<exSprite>();
					timeBarSprite.SetSprite( timeBarSprite.atlas, timeBarSprite.atlas.GetIndexByName( "quiz_time2" ) );
					timeBarSprite.Commit();
				}
			}else{
				time_choices = TIME_CHOICES_3;
			}
			timeText.Text = time.ToString( "f2" );
			// The bar's x scale is the remaining fraction times 300/16. For example, 10 s left of
			// 20 gives 0.5 × 18.75 = 9.375, and a full timer gives the 18.75 set in NextQuestion.
			timeBar.transform.localScale = new Vector3( (time / kDefaultQuizTime) * (300.0f/time_choices) , 1.0f , 1.0f );
		} 
	}

	private void DelegatePvnBattleLogSent( RewardData _data,
	                                      UserStatusData _usd,
	                                      PvnUserResultData _purd,
	                                      System.Collections.ArrayList _list ){
	}

	private void DelegateBattleLogSent( RewardData questRewardData , 
	                                   RewardData stageRewardData , 
	                                   RewardData areaRewardData , 
	                                   RewardData treasureRewardData , 
	                                   UserStatusData userStatuasData )
	{
	}
	
	/// <summary>
	/// Returns the camera and answer window to the genre-selection layout, destroys the last
	/// question object and enters TurnStart. If an enemy has a preemptive attack, it enters
	/// PrePreemptiveAttack instead, with the notice shown and effectTime at 0.
	/// </summary>
	private void SetupTurnStart()
	{
		// Compares the saved window y with this object's own local y. When they differ, the window
		// tweens back for 0.5 s and TurnStart waits the same 0.5 s.
		if( pos_AnswerWindow.y != transform.localPosition.y )
		{
			iTween.MoveTo( AnswerWindow , iTween.Hash( 
				"y" , pos_AnswerWindow.y , 
				"time" , 0.5F , 
				"isLocal" , true ,
				"easetype"			, iTween.EaseType.easeInOutQuart 
			));
			_counter=0.5f;
		}else{
			_counter=0.0f;
		}
		Panel.gameObject.SetActive(false);
		iTween.MoveTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash (
			"x"        , 0    , 
			"y"        , 0    , 
			"z"        , -10.0F , 
			"time"     , 0.5F   , 
			"easetype" , iTween.EaseType.easeInOutQuart 
						));
		iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash (
			"x"        , 0.0F   , 
			"y"        , 0.0F   , 
			"z"        , 0.0F   , 
			"time"     , 0.5F   , 
			"easetype" , iTween.EaseType.easeInOutQuart 
						));
		EL_Singleton<DeckManager>.GetInstance().HideDeck( DeckManager.DeckHideType.GenreSelect );
		if( question != null ){
			Destroy( question.gameObject );
			question = null;
		}
		state = State.TurnStart;
		// This overrides the TurnStart set just above, so the enemies strike before any genre is
		// offered.
		if( EL_Singleton<EnemyManager>.GetInstance().IsPreemptiveAttack() ){
			state = State.PrePreemptiveAttack;
			effectTime = 0.0f;
			ShowPreemptiveAttackNotification();
		}
	}

	/// <summary>
	/// Spawns the notice window high on the screen and fills in its text. Only the text child is
	/// scheduled for destruction after 1.5 s.
	/// </summary>
	private void ShowPreemptiveAttackNotification(){
		GameObject notification = (GameObject)Instantiate( Resources.Load("Prefabs/Battle/Effect/PreemptiveAttackWindow") );
		notification.transform.position = new Vector3( 0 , 2200 , 0 );
		SysFontText message = notification.GetComponentInChildren<SysFontText>();
		message.Text = GameString.GetString("ENEMY_PREEMPTIVE_ATTACK");
		Destroy( message.gameObject , 1.5f );
	}
	
	/// <summary>
	/// Starts a turn's genre choice. When four or fewer questions remain, it first fetches more and
	/// waits in GetQuiz. Otherwise it slides the four panels in from the sides, fills the empty
	/// slots from GetQuizData, and leaves the buttons disabled until each slide completes.
	/// </summary>
	private void SetupGenreEntry()
	{
		EL_Singleton<EnemyManager>.GetInstance().ResetSameAttack();	//	同一攻撃管理
		EL_Singleton<EnemyManager>.GetInstance().ResetContractDamage();
		state = State.GenreEntry;
		int stackCount = quizStack.Count;
		// Resets the connection mode to QUIZ so that a failed fetch can be retried.
		// DelegateAddionalQuiz appends the batch and restarts the turn, which brings the flow back
		// here with a longer stack.
		if( stackCount <= 4 ){
			state = State.GetQuiz;
			//	 通信してクイズ取ってくる
			connectMode  = CONNECT_MODE.QUIZ;
			NetworkRequestManager.GetInstance().requestAdditionalQuiz( EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().id , 
				EL_Singleton<PlayersStatus>.GetInstance().quizLog, new NetworkRequestManager.AdditionalQuizDelegate( DelegateAddionalQuiz ));
			EL_Singleton<FaderManager>.GetInstance().OpenConnectNeco();
			return;
		}
		
		if( question != null ){
			Destroy( question.gameObject );
			question = null;
		}
		
		if(EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN){
			EL_Singleton<PvnBattleManager>.GetInstance().CheckClearPlayer();
		}
		Utils.DeactivateChildren( GenreSelect , true );
		// Panels start 805 units to the left or right in two rows and slide to ±105, finishing
		// after 0.25 s.
		Vector3[] posFrom = new Vector3[]{
			new Vector3(-805.0F, 1842.5F, 80.0F),
			new Vector3( 805.0F, 1842.5F, 80.0F),
			new Vector3(-805.0F, 1702.5F, 80.0F),
			new Vector3( 805.0F, 1702.5F, 80.0F),
		};
		Vector3[] posTo = new Vector3[]{
			new Vector3(-105.0F, 1842.5F, 80.0F),
			new Vector3( 105.0F, 1842.5F, 80.0F),
			new Vector3(-105.0F, 1702.5F, 80.0F),
			new Vector3( 105.0F, 1702.5F, 80.0F),
		};
		float arrivalTime = 0.25f;
		for(int i=0;i<4;i++){
			genrePanel[i].transform.position = posFrom[i];
			iTween.MoveTo(genrePanel[i].gameObject,iTween.Hash(
				"islocal" ,false,
				"delay"   , (float)i*0.0f,
				"position",posTo[i],
				"time",arrivalTime,
				"easetype"	, iTween.EaseType.easeInOutQuart ,
				"oncompletetarget"	, gameObject,
				"oncompleteparams"	, i ,
				"oncomplete"	, "OnCompleteGenreEntry"
			));
			PlayRotationGenreSphere( i );
			iTween.RotateAdd(genrePanel[i].transform.FindChild("GenreCircle").gameObject, iTween.Hash(
				"z",-360.0f, 
				"looptype",iTween.LoopType.loop, 
				"time",6.0f,
				"easetype",iTween.EaseType.linear
			));
			genrePanel[i].GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		//	出題ストックと回答パネルクイズがない場合出題ストックからパネルにクイズを設定
		bool isEmptyStockCount = true;
		// If all four slots are empty (first turn, or after the good-genre refresh), entries
		// already marked Appeared from a resumed save go back into the slots first, up to four,
		// and the player status is saved.
		for(int i=0;i<quiz.Length;i++){
			if(quiz[i].data != null){
				isEmptyStockCount = false;
				break;
			}
		}
		QuizData tmp = null;
		// The combined list puts good-genre questions first, so they fill panels before the main
		// stack. stackId refers to positions in this list.
		System.Collections.ArrayList stockList = GetQuizData();
		if( isEmptyStockCount ){
			int j_bak = 0;
			for(int i=0;i<stockList.Count;i++){
				tmp = (QuizData)stockList[i];
				if(tmp.state == QuizData.State.Appeared){
					quiz[j_bak].data		= tmp;
					quiz[j_bak].stackId		= i;
					if(tmp.attr == -1){
						tmp.attr				= GetQuizAttribute( tmp.difficulty );
						quiz[j_bak].attr		= tmp.attr;
					}else{
						quiz[j_bak].attr		= quiz[j_bak].data.attr;
					}
					SetupGenrePanel(j_bak , tmp.genre , tmp.attr );
					j_bak++;
					if(j_bak >=4){
						break;
					}
				}
			}
			EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
		}
		// Any slot still marked -1 takes the first NotAppear entry and marks it Appeared, so it is
		// not used twice. A colour is assigned only if it has none yet.
		for(int i=0;i<genrePanel.Length;i++){
			genrePanel[i].transform.localScale = Vector3.one;
			if(quiz[i].stackId == -1){
				quiz[i].data	= null;
				for(int j=0;j < stockList.Count;j++){
					tmp = (QuizData)stockList[j];
					if(tmp.state == QuizData.State.NotAppear){
						tmp.state = QuizData.State.Appeared;
						if(tmp.attr == -1){
							tmp.attr	= GetQuizAttribute(tmp.difficulty);
						}
						quiz[i].attr = tmp.attr;
						quiz[i].data = tmp;
						quiz[i].stackId = j;
						SetupGenrePanel(i,tmp.genre,tmp.attr);
						if( !isEmptyStockCount ){
							// On later turns the refilled panel's slide is delayed by 0.6 −
							// 0.1×index s. For example, slot 2 waits 0.4 s longer, so it appears
							// after the others settle.
							genrePanel[i].GetComponent<iTween>().delay += 0.6f - (float)i*0.1f;
						}
						break;
					}
				}
			}
			
		}

		EL_Singleton<DeckManager>.GetInstance().DestroyASLabelAnimation();
		
		// The per-turn update of deck and enemies runs only on turns that reuse existing panels,
		// not when all slots were filled from empty.
		if( !isEmptyStockCount ){
			EL_Singleton<DeckManager>.GetInstance().FirstUpdateByTurn();
			EL_Singleton<EnemyManager>.GetInstance().FirstUpdateByTurn();
		}
	}

	/// <summary>
	/// Called with the panel index as each entry tween completes. GenreEntry waits for all four to
	/// be enabled.
	/// </summary>
	private void OnCompleteGenreEntry( int index ){
		//	個別にジャンルボタンのタッチ判定有効化
		genrePanel[index].GetComponent<EX2D_Button>().ButtonEnable = true;
	}
	
	/// <summary>
	/// Sets the sphere and circle sprites from the colour suffix table and the genre name sprite
	/// from the genre table. attr must be 0 to 6 and genre must be a valid table index.
	/// </summary>
	private void SetupGenrePanel(int index , QuizData.Genre genre_ , int attr  )
	{
		exSprite sprite = null;
		
		sprite		= genrePanel[index].transform.FindChild("GenreSphere").GetComponent<exSprite>();
		sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("genre_Sphere"+ATTRIBUTE_FILENAME[ attr ]));
		sprite.Commit();
		
		sprite		= genrePanel[index].transform.FindChild("GenreCircle").GetComponent<exSprite>();
		sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("genre_Circle"+ATTRIBUTE_FILENAME[ attr ]));
		sprite.Commit();

		GenreName[index].SetSprite( GenreName[index].atlas , GenreName[index].atlas.GetIndexByName( GENRE_NAME_FILENAME[(int)genre_] ) );
		GenreName[index].Commit();
	}

	/// <summary>
	/// Gives the sphere one full turn over 1 s; the circle's endless spin is started separately.
	/// </summary>
	private void PlayRotationGenreSphere( int index )
	{
		iTween.RotateAdd(genrePanel[index].transform.FindChild("GenreSphere").gameObject, iTween.Hash(
			"z"			, -360.0f , 
			"time"		, 1.0F    , 
			"easetype"	, iTween.EaseType.easeInOutQuart 
		));
	}
	
	private void OnAnswerWindowApear()
	{
	}
	
	private bool isSpSkillAvailable = false;
	
	private Card sSkillCard;
	
	/// <summary>
	/// Result 1 with an available skill starts it and locks the card buttons. Result 1 for an
	/// unavailable skill (the OK dialog) and result 0 both restore the saved state.
	/// </summary>
	private void DelegateClosedSSkillDialog( int _result )
	{
		if( _result == 1 )
		{
			if( isSpSkillAvailable )
			{
				sSkillCard.SetupSpecialSkill();
				EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton( false );
				state = State.SpecialSkill;
			}
			else
			{
				state = state_backup;
			}
		}
		else if( _result == 0 )
		{
			state = state_backup;
		}
	}
	
	private void DelegateClosedSSkillInfoDialog( int _result )
	{
		state = state_backup;
	}

	/// <summary>
	/// Callback for the additional-quiz request. On failure it offers a retry dialog. On success it
	/// resets and appends the new batch, clears the sent quiz log and restarts the turn through
	/// SetupTurnStart.
	/// </summary>
	private void DelegateAddionalQuiz(int _result ,System.Collections.ArrayList _list){
		Debug.Log("DelegateAddionalQuiz");
		if(_result < 0){
			OpenNetworkErrorDialogYesNo( _result );
			return;
		}
		EL_Singleton<DialogManager>.GetInstance().Destroy();
		Debug.Log("DelegateAddionalQuiz_1");
		// Called as an additional batch, so the colour stack is kept, though the current quizStack
		// is reshuffled before the append.
		InitQuizDataList(_list,false,true);
		for(int i=0;i<_list.Count;i++){
			quizStack.Add( (QuizData)_list[i] );
		}
		//	オフラインクイズコレクト取得することもあるのでオフラインクイズ履歴送信データは削除
		_list.Clear();
		// Clearing the log after a successful fetch keeps the same answers from being sent with
		// the next request.
		EL_Singleton<PlayersStatus>.GetInstance().quizLog.Clear();
		SetupTurnStart();
		Debug.Log("DelegateAddionalQuiz Finished");
	}
	
	/// <summary>
	/// Applies the same white colour with the given alpha to every genre border sprite.
	/// </summary>
	private void	OnGenreBorderUpdate( float alpha )
	{
		for(int i=0;i<GenreBorder.Length;i++){
			GenreBorder[i].GetComponent<exSprite>().color = new Color(1.0F,1.0F,1.0F,alpha);
			GenreBorder[i].GetComponent<exSprite>().Commit();
		}
	}
	
	/// <summary>
	/// Prepares the chosen question. It resets the timer, time band and bar, builds the question
	/// object, moves the camera to the quiz view, shows the question number, and enters Pre with a
	/// fresh 1.5 s delay.
	/// </summary>
	private void NextQuestion()
	{
		Utils.DeactivateChildren( GenreSelect , false );
		
		time			  = kDefaultQuizTime;
		exSprite timeBarSprite = timeBar.GetComponent<exSprite>();
		if( timeState != TimeState.Excellent )
		{
			timeState  = TimeState.Excellent;
			timeBarSprite.SetSprite( timeBarSprite.atlas, timeBarSprite.atlas.GetIndexByName( "quiz_time1" ) );
			timeBarSprite.Commit();
		}
		timeBarSprite.width = TIME_CHOICES_3;
		// 300/16 = 18.75, which is the full-bar scale timeControl produces when time equals
		// kDefaultQuizTime.
		timeBar.transform.localScale = new Vector3( 300.0f / 16.0f , 1.0f , 1.0f );
		effectTime		  = 0.0F;
		isCorrect		  = false;
		isTimeOver		  = false;
		Utils.DeactivateChildren( timeBar , true );
		SetupQuestion();
		question.EnterAnswers();
		iTween.MoveTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash (
			"y"        , 0.0F   , 
			"z"        , -16.5F , 
			"time"     , 0.5F   , 
			"easetype" , iTween.EaseType.easeInOutQuart 
		));
		iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash (
			"x"        , 12.5F  , 
			"islocal"  , true   , 
			"time"     , 0.5F   , 
			"easetype" , iTween.EaseType.easeInOutQuart 
		));
		iTween.Stop( Panel );
		Panel.transform.localPosition = Vector3.zero;
		Utils.DeactivateChildren( Panel , true );
		Panel.animation.Play("In");
		Utils.DeactivateChildren( num.gameObject ,true );
		// Shows one-based numbering, because QuizNum is zero-based after DecideGenre.
		num.SetNumber( QuizNum+1 );
		timeText.Text = kDefaultQuizTime.ToString( "f2" );
		iTween.MoveTo( EL_Singleton<DeckManager>.GetInstance().gameObject , iTween.Hash ( 
			"y" , 130.0F , 
			"islocal" , true , 
			"time" , 0.3F , 
			"easetype" , iTween.EaseType.easeInOutQuad
		));
		state = State.Pre;
		
		sysFontText.Text = string.Empty;
		
		pretime = 1.5F;
			
	}
	
	/// <summary>
	/// Builds a new list each call, with good-genre questions first and then quizStack. Changes to
	/// the entries show up in the originals, but adding or removing items on the copy does not.
	/// </summary>
	private System.Collections.ArrayList	GetQuizData(){
		System.Collections.ArrayList	_quizData	= new System.Collections.ArrayList();
		if( goodGenreQuizStack != null ){ 
			_quizData.AddRange( goodGenreQuizStack );
		}
		
		_quizData.AddRange( quizStack );
		
		return _quizData;
	}
	
	/// <summary>
	/// Removes the entry from both lists, ignoring the good-genre list when it is null.
	/// </summary>
	private void	RemoveQuizData( QuizData quiz ){
		if( goodGenreQuizStack != null ){ 
			goodGenreQuizStack.Remove( quiz );
		}
		
		quizStack.Remove( quiz );
	}
	
	/// <summary>
	/// Loads the question prefab into the answer window, configures it with the current quiz, and
	/// shows its colour, genre name and answer ratio. Callers set currentQuiz first, through
	/// DecideGenre.
	/// </summary>
	public void SetupQuestion()
	{
		if(currentQuiz != null)
			QuestionText = currentQuiz.text;
		// The type is overwritten with Answers4 before the switch, so the four-answer prefab is
		// the one instantiated here.
		currentQuiz.type = (int)Quiz.Type.Answers4;
		switch( (Quiz.Type)currentQuiz.type )
		{
		case Quiz.Type.Answers4:
			question = ( (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/Quiz_Answers4" )) ).GetComponent<Quiz.Answers4>();
			break;
		case Quiz.Type.MaruBatu:
			question = ( (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/Quiz_MaruBatu" )) ).GetComponent<Quiz.MaruBatu>();
			break;
		case Quiz.Type.Multi:
			question = ( (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/Quiz_MultiAnswers" )) ).GetComponent<Quiz.MultiAnswers>();
			break;
		case Quiz.Type.Sort:
			break;
		}
		question.transform.parent	 = AnswerWindow.transform;
		question.transform.localPosition = Vector3.zero;
		
		question.Setup( currentQuiz );
		
		if(currentQuiz != null){
			EL_Singleton<DeckManager>.GetInstance().SetAttr(currentQuiz.attr);
			// genreStr is built in Init in the same genre order as GENRE_NAME_FILENAME.
			GenreText.Text = genreStr[(int)currentQuiz.genre];
			DifficultyText.Text = GameString.GetString("QUIZ_DIFFCULTY") + ":" + currentQuiz.answerRatio.ToString() + "%";
		}
	}	
	
	
	/// <summary>
	/// Runs the answer effects once the question settles. A correct answer sets up answer skills
	/// and plays their banner if any apply. A miss goes to AnswerIncorrect. Both then slide the
	/// answer window and panel, to -450 and -192 after a correct answer or -372 and -128 after a
	/// miss.
	/// </summary>
	public void OnAnswerReaction( bool is_collect )
	{
		question.OnAnswer( is_collect );
		
			float window_y     = -450;
			float answer_y     = -192;
		if( is_collect )
		{
			EL_Singleton<DeckManager>.GetInstance().InitAnswerSkill();
			EL_Singleton<DeckManager>.GetInstance().HideDeck( DeckManager.DeckHideType.Collect );
			AnswerCollect();
			EL_Singleton<DeckManager>.GetInstance().SetupAnswerSkill(timeState);
			if(EL_Singleton<DeckManager>.GetInstance().answerSkillList.Count > 0){
				EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().PlayAnswerSkill(true);
			}
		}
		else
		{
			
			EL_Singleton<DeckManager>.GetInstance().HideDeck( DeckManager.DeckHideType.Incollect );
			AnswerIncorrect( 41.9F , 0.2F );
			window_y    = -372;
			answer_y    = -128;
		}
		iTween.MoveTo( AnswerWindow , iTween.Hash( 
			"isLocal"  , true , 
			"y"        , window_y  , 
			"time"     , 0.5F , 
			"easetype" , iTween.EaseType.easeInOutQuart 
		));
		iTween.MoveTo( Panel , iTween.Hash( 
				"isLocal"  , true , 
				"y"        , answer_y  , 
				"time"                   , 0.5F , 
				"easetype" , iTween.EaseType.easeInOutQuart 
			));
	}
	
	/// <summary>
	/// Records a correct answer. It enters Correct stamped with Time.time, drains the time bar,
	/// plays the sound and message for the speed band, updates the combo display and logs the
	/// answer.
	/// </summary>
	private void AnswerCollect()
	{
		if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
			EL_Singleton<PvnBattleManager>.GetInstance().SetCollect(true, time);
		}
		state       = State.Correct;
		effectTime = Time.time;
		// The drain lasts remaining time ÷ 20 s. For example, 10 s left gives a 0.5 s shrink.
		iTween.ScaleTo( timeBar , iTween.Hash(
			"x" , 0 , 
			"time" , time/ TIME_CHOICES_4 , 
			"easetype" , iTween.EaseType.linear
		));
		Utils.DeactivateChildren( Collect , true );
		Collect.animation.Play();

		// Lower TimeState values are faster, so the <= chain picks the first band the answer
		// reached. Excellent plays OK_1 and Normal falls through to OK_4.
		SoundManager.SE kAnswerDelay;
		if( timeState <= TimeState.Excellent ){
			kAnswerDelay = SoundManager.SE.OK_1;
		}else if( timeState <= TimeState.Great ){
			kAnswerDelay = SoundManager.SE.OK_2;
		}else if( timeState <= TimeState.Good ){
			kAnswerDelay = SoundManager.SE.OK_3;
		}else{
			kAnswerDelay = SoundManager.SE.OK_4;
		}
		EL_Singleton<SoundManager>.GetInstance().Play(kAnswerDelay,-1);
		// AnswerMessage holds one message per faster band (Excellent to Good). Normal answers show
		// none.
		if( timeState < TimeState.Normal ){
			Utils.DeactivateChildren( AnswerMessage[ (int)timeState ] , true );
			AnswerMessage[ (int)timeState ].animation.Play();
		}
		EL_Singleton<QuestManager>.GetInstance().totalCorrectNum++;
		EL_Singleton<QuestManager>.GetInstance().comboNum++;
		GameObject rensho = Collect.transform.FindChild("renzoku").gameObject;
		if(EL_Singleton<QuestManager>.GetInstance().comboNum > 1){
			rensho.SetActive( true );
			rensho.transform.localScale = Vector3.zero;
			iTween.ScaleTo( rensho , iTween.Hash(
				"scale"    , Vector3.one ,
				"islocal" , true ,
				"time"     , 0.5f)
			);
			iTween.ScaleTo( rensho , iTween.Hash(
				"scale"    , Vector3.zero ,
				"islocal" , true ,
				"delay"    , 1.0f ,
				"time"     , 0.5f,
				"oncomplete" , "OnRenzokuInvisible" ,
				"oncompletetarget" , gameObject )
			);
			// The combo is capped at 99 for the two digit sprites. For example, a combo of 23
			// shows "q3" as the ones digit and "q2" as the tens digit, while a combo of 7 hides
			// the tens digit.
			int renzoku = EL_Singleton<QuestManager>.GetInstance().comboNum;
			if(renzoku > 99){
				renzoku = 99;
			}
			var tens_Ren       = rensho.transform.FindChild("10").gameObject;
			var ones_Ren       = rensho.transform.FindChild("1").gameObject;
			exSprite num_sprite     = ones_Ren.GetComponent<exSprite> ();
			num_sprite.SetSprite( num_sprite.atlas, num_sprite.atlas.GetIndexByName( "q" + ( renzoku % 10 ).ToString() ), false );
			num_sprite.Commit ();
			if(renzoku >= 10){
				int tens_temp           = renzoku / 10 % 10;
				exSprite num_sprite2    = tens_Ren .GetComponent<exSprite> ();
				num_sprite2.SetSprite( num_sprite2.atlas, num_sprite2.atlas.GetIndexByName( "q" + ( tens_temp ).ToString() ), false );
				num_sprite2.Commit ();
			} else {
				tens_Ren.SetActive(false);
			}
		} else {
			rensho.SetActive( false );
		}
	    // The logged PvN time is the time spent answering. With a 20 s limit and 12.5 s left, 7.5
	    // s is logged.
	    UpdateQuizLog(true);
		UpdatePvnLog(true, kDefaultQuizTime - time);
		
		EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
		EL_Singleton<EnemyManager>.GetInstance().DeleteTargetEffect();
	}
	
	/// <summary>
	/// Called when the combo badge's shrink tween ends. It hides the badge and both digits, so the
	/// next correct answer starts hidden.
	/// </summary>
	private void OnRenzokuInvisible(){
		GameObject rensho = Collect.transform.FindChild("renzoku").gameObject;
		rensho.SetActive(false);
		GameObject tens_Ren       = Collect.transform.FindChild("renzoku/10").gameObject;
		GameObject ones_Ren       = Collect.transform.FindChild("renzoku/1").gameObject;
		tens_Ren.SetActive(false);
		ones_Ren.SetActive(false);
	}
	
	/// <summary>
	/// Records a wrong or timed-out answer. It enters Incorrect stamped with Time.time,
	/// force-closes any open dialog, clears enemy target effects, plays the miss effect, resets the
	/// combo and logs the answer.
	/// </summary>
	private void AnswerIncorrect( float collect_y , float maru_delay )
	{
		if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
			EL_Singleton<PvnBattleManager>.GetInstance().SetCollect(false, time);
		}
		state = State.Incorrect;
		// A skill dialog opened mid-question is closed, so it cannot hold the flow once the answer
		// has failed.
		if(EL_Singleton<DialogManager>.GetInstance() && EL_Singleton<DialogManager>.GetInstance().GetDialog()){
			EL_Singleton<DialogManager>.GetInstance().GetDialog().ForceClose();
		}
		EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
		Enemy[] es = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
		foreach(Enemy e in es){
			e.DeleteTargetEffect();
		}
		effectTime = Time.time;
		Utils.DeactivateChildren( InCollect , true );
		InCollect.animation.Play();
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NG,-1);
		EL_Singleton<QuestManager>.GetInstance().comboNum = 0;
		UpdateQuizLog(false);
		UpdatePvnLog(false, kDefaultQuizTime - time);
	}
	
	/// <summary>
	/// Genre taps count only in GenreSelect when nothing is moving. The button name maps to the
	/// slot index, and any other name falls back to slot 0.
	/// </summary>
	private void OnGenrePressed (EX2D_Button button)
	{
		if( 
			state != State.GenreSelect ||
			EL_Singleton<DeckManager>.GetInstance().IsSaverArrive() ||
			EL_Singleton<EnemyManager>.GetInstance().IsAttacking() ||
			!EL_Singleton<EnemyManager>.GetInstance().IsIdleOrDisableAll() || 
			!EL_Singleton<DeckManager>.GetInstance().IsAllIdle() ) return;
		int index = 0;
		switch(button.name)
		{
		case "Genre1":
			index = 0;
			break;
		case "Genre2":
			index = 1;
			break;
		case "Genre3":
			index = 2;
			break;
		case "Genre4":
			index = 3;
			break;
		}
		DecideGenre( index );
	}

	/// <summary>
	/// Returns -1 when the slot has no quiz, otherwise the colour stored on its quiz.
	/// </summary>
	public int GetGenreAttr(int index){
		if(quiz[index] == null){
			return -1;
		}else if(quiz[index].data == null){
			return -1;
		}else{
			return quiz[index].data.attr;
		}
	}
	
	/// <summary>
	/// Commits to the tapped panel. It marks the quiz Selected, removes it from quizStack, frees
	/// the slot for the next refill and counts the question. The chosen panel moves to the centre
	/// while the others fly off, and OnGenreMoved carries the flow on.
	/// </summary>
	public void DecideGenre( int index )
	{
		if( EL_Singleton<EnemyManager>.GetInstance().IsFinish() )
		{
			return;
		}
		// GenreMove has no case in Update, so taps and polling stop until the tween chain sets
		// Init.
		state = State.GenreMove;
		quiz[index].data.state = QuizData.State.Selected;
		currentQuiz = quiz[index].data;
		if(quiz[index].data == null){
			Debug.LogError("tmpQ[ index ] == null!");
		}
		// Only the slot's stackId is cleared. The other three panels keep their quizzes for the
		// next turn.
		quizStack.Remove( currentQuiz );
		quiz[index].stackId = -1;
		QuizNum++;
		iTween.Stop( genrePanel[index].gameObject );
		iTween.MoveTo( genrePanel[index].gameObject , iTween.Hash (
			"islocal" , true ,
			"position" , Vector3.zero ,
			"time" , 0.3f ,
			"oncomplete" , "OnGenreMoved" ,
			"oncompletetarget" , gameObject ,
			"oncompleteparams" , genrePanel[index].gameObject,
			"easetype"         , iTween.EaseType.easeInOutQuart
		));
		
		// Panels left of centre leave to x −1000 and the rest to +1000. All buttons are disabled,
		// including the chosen one.
		for( int i = 0 ; i < genrePanel.Length ; i++ )
		{
			genrePanel[i].GetComponent<EX2D_Button>().ButtonEnable = false;
			if( i == index )
			{
				continue;
			}
			float move_x	= 0;
			if(genrePanel[i].transform.localPosition.x < 0){
				move_x = -1000.0f;
			}else{
				move_x =  1000.0f;
			}
			iTween.Stop( genrePanel[i].gameObject );
			iTween.MoveTo( genrePanel[i].gameObject , iTween.Hash (
				"x"        , move_x , 
				"time"     , 0.3F , 
				"easetype" , iTween.EaseType.easeInOutQuart 
			));
		}
		
		Utils.DeactivateChildren( Collect , false );
		Utils.DeactivateChildren( InCollect , false );
		
		for( int i = 0 ; i < AnswerMessage.Length ; i++ )
		{
			Utils.DeactivateChildren( AnswerMessage[i] , false );
		}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Power, -1);
		if(EL_Singleton<GameManager>.GetInstance().IsTournament()){
			EL_Singleton<PvnBattleManager>.GetInstance().CloseClearWindow();
		}
		PlaySphereFlash( index );
		// Clip suffixes indexed by colour attribute 0 to 6, matching the attr range used for the
		// panels.
		string[]	flashClip	= new string[]{
			"R" 	,
			"B"		,
			"Y"		,
			"RB"	,
			"RY"	,
			"BY"	,
			"RBY"	,
		};
		AnswerWindow.transform.FindChild("Magic").GetComponent<UnityEngine.Animation>().Play("MagicColor" + flashClip[currentQuiz.attr]);
		EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
		EL_Singleton<EnemyManager>.GetInstance().DeleteTargetEffect();
	}

	/// <summary>
	/// Attaches the sweep effect to the panel at a fixed offset; it moves and scales with the
	/// panel.
	/// </summary>
	private void PlaySphereFlash( int index )
	{
		GameObject sweep = (GameObject)Instantiate( Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
		
		sweep.transform.parent = genrePanel[index].gameObject.transform;
		sweep.transform.localPosition = new Vector3( -52.75f , 0.0f  , -10.0f );
	}
	
	/// <summary>
	/// Draws the deck's genre line towards the panel's new position, then shrinks the panel to
	/// nothing and continues in OnGenreMoved2.
	/// </summary>
	private void OnGenreMoved( GameObject obj )
	{
		if(currentQuiz != null)
		EL_Singleton<DeckManager>.GetInstance().SetGenreLine( currentQuiz.attr , obj.transform.position + new Vector3( -60.0f , 0.0f , 0.0f ) );
		iTween.ScaleTo( obj.gameObject , iTween.Hash (
			"islocal" , true ,
			"scale" , Vector3.zero , 
			"time" , 0.5F , 
			"oncomplete" , "OnGenreMoved2" , 
			"oncompletetarget" , gameObject , 
			"easetype" , iTween.EaseType.easeInOutQuart 
		));
	}
	
	/// <summary>
	/// Enters Init so that Update calls NextQuestion, unless a game over happened during the panel
	/// animation.
	/// </summary>
	private void OnGenreMoved2()
	{
		if( state == State.GameOver )
		{
		}
		else
		{
			state = State.Init;
		}
	}
	
	/// <summary>
	/// Receives the typing tween's value, which runs from 0 to the text length. The value is
	/// truncated to a whole character count; for example, 12.7 shows the first 12 characters.
	/// </summary>
	private void OnUpdate( float val )
	{
		cnt = (int)val;
		sysFontText.Text = QuestionText.Substring( 0 , cnt );
	}
	
	/// <summary>
	/// Opens the confirmation or refusal dialog for a card's special skill and moves to
	/// SpecialSkillDialog with the previous state saved. Availability depends on whether a question
	/// or the genre choice was active, and on per-type checks for Slowly and Resurrection.
	/// </summary>
	public void OpenSpecialSkillDialog( Card _card )
	{
		sSkillCard = _card;
		state_backup = state;
		state = State.SpecialSkillDialog;

		GameObject dialog = (GameObject)Instantiate( Resources.Load("Prefabs/System/Dialog") );
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog.transform.localPosition = Vector3.zero;
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int _result ){
			DelegateClosedSSkillDialog( _result );
		});
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		
		isSpSkillAvailable = false;
		
		bool wasInvalidAnswer = false;
		SkillData.Type _type = sSkillCard.GetSpecialSkillType();
		
		SkillData _data = sSkillCard.param.spSkillData;

		// During a question, Answer skills need at least one wrong answer left to remove, and
		// colour-change and panel-shuffle skills are refused. Any other type is allowed.
		if( state_backup == State.Quiz )
		{
			if( _type == SkillData.Type.Answer){
				if( IsValidSpecialSkillAnswer() ){
					isSpSkillAvailable = true;
				}else{
					wasInvalidAnswer = true;
				}
			}
			else if( _type == SkillData.Type.ChangeAttribute ||
				_type == SkillData.Type.ShufflePanel )
			{
				//	クイズ回答時は色変更無効
			}
			else {
				isSpSkillAvailable = true;
			}
		}else if(state_backup == State.GenreSelect){
			if(sSkillCard.GetSpecialSkillType () != SkillData.Type.Answer){
				isSpSkillAvailable = true;
			}
		}
		
		// These checks replace the state-based result for Slowly and Resurrection. A semi-auto
		// Slowly with target mode 2 and a manual target must also have a valid enemy chosen.
		if(_type == SkillData.Type.Slowly){
			isSpSkillAvailable = EL_Singleton<EnemyManager>.GetInstance().IsValidSlowly();
			if(isSpSkillAvailable && _data.target == 2 && sSkillCard.HasManualTarget () == true){
			//	セミオートの場合、さらに一体に制御
				isSpSkillAvailable = sSkillCard.IsValidSlowlyTargetingEnemy();
			}
		}else if(_type == SkillData.Type.Resurrection){
			isSpSkillAvailable = sSkillCard.IsValidResurrection();
		}


		bool worked = false;
		// An available skill gets a yes/no prompt. An unavailable one gets an OK dialog naming the
		// reason, and only these cases play the decide sound.
		if( isSpSkillAvailable )
		{
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO , sSkillCard.param.spSkillData.name , string.Format( GameString.GetString("SPECIAL_SKILL_USE") , sSkillCard.param.spSkillData.text ));
			worked = true;
		}
		else
		{
			switch( _type )
			{
			case SkillData.Type.ChangeAttribute:
			case SkillData.Type.ShufflePanel:
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , sSkillCard.param.spSkillData.name , GameString.GetString("SPECIAL_SKILL_DISABLE_GENRE") );
				worked = true;
				break;
			case SkillData.Type.Answer:
				if(wasInvalidAnswer == true){
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , sSkillCard.param.spSkillData.name , GameString.GetString("SPECIAL_SKILL_DISABLE_QUIZ_ANSWER") );
				}else{
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , sSkillCard.param.spSkillData.name , GameString.GetString("SPECIAL_SKILL_DISABLE_QUIZ") );
				}
				worked = true;
				break;
			case SkillData.Type.Slowly:
				if(EL_Singleton<EnemyManager>.GetInstance().IsValidSlowly()){
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , sSkillCard.param.spSkillData.name , GameString.GetString("SPECIAL_SKILL_DISABLE_SLOWLY_TARGET_ONE") );
				}else{
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , sSkillCard.param.spSkillData.name , GameString.GetString("SPECIAL_SKILL_DISABLE_SLOWLY") );
				}
				worked = true;
				break;
			case SkillData.Type.Resurrection:
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , sSkillCard.param.spSkillData.name , GameString.GetString("SPECIAL_SKILL_DISABLE_RESURRECTION") );
				worked = true;
				break;
			}
		}
		
		if(worked == true)
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide, -1);
	}

	/**
	 * 情報ダイアログ
	 */
	public void CallSSInfoDialog(Card card){
		// Cards without a special skill are ignored. Otherwise it shows the skill text and the
		// number of answers still needed.
		if(card.param.spSkillData == null){
			return;
		}
		sSkillCard = card;
		state_backup = state;
		state = State.SpecialSkillDialog;

		// Answers still needed before the skill is ready. For example, a timing of 5 with 2
		// counted so far gives 3.
		int requireAnswerNum = (int)card.param.spSkillData.timing - (int)card.param.currentSPTurn;

		GameObject dialog = (GameObject)Instantiate( Resources.Load("Prefabs/System/Dialog") );
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog.transform.localPosition = Vector3.zero;
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int _result ){
			DelegateClosedSSkillInfoDialog( _result );
		});
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , sSkillCard.param.spSkillData.name , sSkillCard.param.spSkillData.text + "\n\n" + string.Format( GameString.GetString("SPECIAL_SKILL_DISABLE_ANSWER_NUM") , requireAnswerNum ));
	}

	/// <summary>
	/// Shows the stun notice with the given turn count; closing it restores the saved state.
	/// </summary>
	public void CallStunSSDialog(int turn){
		state_backup = state;
		state = State.SpecialSkillDialog;
		
		GameObject dialog = (GameObject)Instantiate( Resources.Load("Prefabs/System/Dialog") );
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog.transform.localPosition = Vector3.zero;
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int _result ){
			DelegateClosedSSkillInfoDialog( _result );
		});
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , GameString.GetString("BATTLE_STUN_TITLE") , string.Format(GameString.GetString("BATTLE_SKILL_STUN_TITLE"), turn ) );
	}

	/// <summary>
	/// Opens an OK dialog explaining the skill's unmet use condition. Conditions without a message
	/// open nothing and leave the state as it is.
	/// </summary>
	public void CallInvalidConditionSSDialog(Card card){
		string message = GetInvalidConditionDescription( card.param.spSkillData );
		if(string.IsNullOrEmpty(message)){
			return;
		}
		state_backup = state;
		state = State.SpecialSkillDialog;
		GameObject dialog = (GameObject)Instantiate( Resources.Load("Prefabs/System/Dialog") );
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog.transform.localPosition = DialogPosition;
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int _result ){
			DelegateClosedSSkillInfoDialog( _result );
		});
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , card.param.spSkillData.name , message );
	}

	/// <summary>
	/// Returns the formatted message for the HP, usage-count and leader conditions, or null for any
	/// other condition.
	/// </summary>
	private string GetInvalidConditionDescription(SkillData skill){
		switch((SkillData.Condition)skill.condition){
		case SkillData.Condition.HPUpper:
			return string.Format( GameString.GetString("SPECIAL_SKILL_DISABLE_HPUPPER") , skill.conditionParam );
		case SkillData.Condition.HPLower:
			return string.Format( GameString.GetString("SPECIAL_SKILL_DISABLE_HPLOWER") , skill.conditionParam );
		case SkillData.Condition.UsageCount:
			return string.Format( GameString.GetString("SPECIAL_SKILL_DISABLE_USAGE_COUNT") , skill.conditionParam );
		case SkillData.Condition.IsLeader:
			return GameString.GetString("SPECIAL_SKILL_DISABLE_LEADER");
		default:
			return null;
		}
	}

	
	/// <summary>
	/// Clears the screen for a skill. An attacking skill drops the deck to −300 and the answer
	/// window to −800. A non-attacking skill used mid-question only removes the panel and lowers
	/// the deck to 0.
	/// </summary>
	public void MoveWindowForSpecialSkill( bool is_attack )
	{
		if( is_attack )
		{
			if( state_backup == State.Quiz )
			{
				Panel.animation.Play("Out");
			}
			
			iTween.MoveTo( EL_Singleton<DeckManager>.GetInstance().gameObject , iTween.Hash ( 
				"y" , -300.0F , 
				"islocal" , true , 
				"time" , 0.5F
			));
			
			iTween.MoveTo( AnswerWindow.gameObject , iTween.Hash ( 
				"y" , -800.0F , 
				"islocal" , true , 
				"time" , 0.5F
			));
		}
		else
		{
			if( state_backup == State.Quiz )
			{
				Panel.animation.Play("Out");
				iTween.MoveTo( EL_Singleton<DeckManager>.GetInstance().gameObject , iTween.Hash ( 
					"y" , 0.0F , 
					"islocal" , true , 
					"time" , 0.3F , 
					"easetype" , iTween.EaseType.easeInOutQuad
				));
			}
		}
		
	}
	
	public void FinishSSkill()
	{
		StartCoroutine (_FinishSSkill ());
	}

	/// <summary>
	/// Waits for skill damage to finish and for enemy counters to play, then restores the state
	/// saved before the skill and the matching camera, deck and window layout. During a question it
	/// also puts the cards back in the states they had before the counters.
	/// </summary>
	private IEnumerator _FinishSSkill () {
		bool hasCounter = false;
		while (EL_Singleton<EnemyManager>.GetInstance().IsFinishEnemyDamage () != true) {
			yield return null;
		}

		// The counter check happens after damage has settled, so it covers counters earned by the
		// skill's hits.
		foreach (var enemy in EL_Singleton<EnemyManager>.GetInstance().enemys) {
			if (enemy.HasCounter ()) {
				hasCounter = true;
			}
		}
		List<Card.State> stateBackup = new List<Card.State> ();
		// Outside a question the counters wait until every card is idle. Inside one, Active cards
		// are also allowed, and their states are recorded so they can be restored afterwards.
		if (hasCounter == true) {
			if (state_backup != State.Quiz) {
				while(EL_Singleton<DeckManager>.GetInstance().IsAllIdle () != true){
					yield return null;
				}
			}else{
				foreach (Card card in EL_Singleton<DeckManager>.GetInstance().cards){
					stateBackup.Add(card.state);
				}
				while(EL_Singleton<DeckManager>.GetInstance().IsAllIdleOrAvtive () != true){
					yield return null;
				}
			}
			// Counters start 0.3 s apart, and then every counter is awaited before the layout is
			// restored.
			foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys) {
				if (enemy.HasCounter()){
					enemy.DoCounter();
					yield return new WaitForSeconds(0.3f);
				}
			}

			foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys) {
				while(enemy.IsCounterFinish () != true){
					yield return null;
				}
			}
		}
		// A saver arriving is awaited only while the deck is still alive.
		if (EL_Singleton<DeckManager>.GetInstance().IsGameOver () != true) {
			while (EL_Singleton<DeckManager>.GetInstance().IsSaverArrive ()) {
				yield return null;
			}
		}

		
		// The local time hides the answer-timer field here: it is the return-tween duration, 0.5 s
		// after an attack skill and 0.3 s otherwise.
		float time = 0.3F;
		if( sSkillCard.GetSpecialSkillType() == SkillData.Type.Attack )
		{
			time = 0.5F;
		}
		
		state = state_backup;
		
		if( state == State.Quiz )
		{
			Panel.transform.localPosition = Vector3.zero;
			Panel.animation.Play("In");
			
			
			iTween.MoveTo( EL_Singleton<DeckManager>.GetInstance().gameObject , iTween.Hash ( 
				"y" , 130.0F , 
				"islocal" , true , 
				"time" , time , 
				"easetype" , iTween.EaseType.easeInOutQuad,
				"oncomplete" , "OnCompleteReturnFromSpecialSkill"
			));

			// Relies on the deck's card order being the same as when stateBackup was filled. A
			// card that died while Active goes back to its default position instead of taking its
			// old state.
			for (int i = 0; i < stateBackup.Count; i++) {
				Card.State backup = stateBackup [i];
				Card card = EL_Singleton<DeckManager>.GetInstance ().cards [i];
				if(card.IsDead() == true){
					if (backup == Card.State.Active) {
						card.SetDefaultPos ( 0.3f , iTween.EaseType.easeInOutBack );
					} else {
						card.state = backup;
					}
				}else{
					card.state = backup;
				}
			}
			
			iTween.MoveTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash(
				"position"         , new Vector3( 0.0F , 0.0F , -16.5F ) , 
				"islocal"          , true , 
				"time"             , time 
			));
			iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash(
				"rotation"         , new Vector3( 12.5F , 0.0F , 0.0F ) , 
				"islocal"          , true , 
				"time"             , time 
			));
		}
		else if( state == State.GenreSelect )
		{
			iTween.MoveTo( EL_Singleton<DeckManager>.GetInstance().gameObject , iTween.Hash ( 
				"y" , -35.0F , 
				"islocal" , true , 
				"time" , time , 
				"easetype" , iTween.EaseType.easeInOutQuad 
				, "oncomplete" , "OnCompleteReturnFromSpecialSkill"
			));
			
			iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash(
				"rotation"         , new Vector3( 0.0F , 0.0F , 0.0F ) , 
				"islocal"          , true , 
				"time"             , time 
			));
			iTween.MoveTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash(
				"position"         , new Vector3( 0.0F , 0.0F , -10.0F ) , 
				"islocal"          , true , 
				"time"             , time 
			));
		}
		
		// Returns the answer window to the position captured in Init, for either restored state.
		iTween.MoveTo( AnswerWindow.gameObject , iTween.Hash(
			"position"         , pos_AnswerWindow , 
			"islocal"          , true , 
			"time"             , time 
		));

		EL_Singleton<EnemyManager>.GetInstance().RotateEnemy( 0.0f , time , iTween.EaseType.easeInOutQuad );
		// As in EnemyDamage, an event boss at 1 HP leads to a talk before the battle goes on.
		if( EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_EVENT_BOSS_BATTLE && EL_Singleton<EnemyManager>.GetInstance().GetEventEnemyHp() == 1 )
		{
			state = State.Tutorial;
			GenTalkObject();
			EL_Singleton<TalkManager>.GetInstance().Open("event_boss_surprise", gameObject,
			                                             new TalkManager.OnCloseCompleteDelegte(OnClosedTutorial));
		}
		// 激怒判定
		if (EL_Singleton<EnemyManager>.GetInstance().CheckAngryModeTiming () == true) {
			// Waits for the return tweens to end before entering angry mode.
			yield return new WaitForSeconds(time);
			EL_Singleton<EnemyManager>.GetInstance().SetupAngryMode();
		}
	}
	
	/// <summary>
	/// Card buttons are re-enabled only after the deck has finished moving back.
	/// </summary>
	private void OnCompleteReturnFromSpecialSkill()
	{
		EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton( true );
	}
	
	public List<GameObject> GetSSAnswerTargetList()
	{
		if( question != null )
		{
			return question.GetSSAnswerTargetList();
		}
		return null;
	}
	
	public void Correct()
	{
		if( question != null )
		{
			question.Correct();
		}
	}

	/// <summary>
	/// Flashes the answer window and recolours all four panels' quizzes. Only data.attr is changed;
	/// the sprites update in OnFlashed once the flash has scaled in. A negative _attr picks colours
	/// at random, and any other value sets that colour on every panel.
	/// </summary>
	public void ChangeQuizAttr(  int _attr , int rand_2color , int rand_3color )
	{
		flasher = (GameObject)Instantiate( Resources.Load("Prefabs/Battle/Effect/SS_Flasher"));
		flasher.transform.parent = AnswerWindow.transform;
		flasher.transform.localPosition = new Vector3( 0.0f , 0.0f , -100.0f );
		flasher.transform.localScale = new Vector3( 0.0f , 0.0f , 0.0f );

		iTween.ScaleTo( flasher.gameObject , iTween.Hash(
			"scale" , new Vector3( 5.0F , 3.0F , 1.0F ),
			"islocal" , true ,
			"time" , 0.1 ,
			"oncomplete" , "OnFlashed" ,
			"oncompletetarget" , gameObject
		));
		
		if(_attr < 0)
		{	
			for(int i = 0 ; i < genrePanel.Length ; i++)
			{
				// One roll from 0 to 99 per panel. With rand_3color 10 and rand_2color 30, rolls
				// 0-9 give 6, rolls 10-39 give 3 to 5, and rolls 40-99 give 0 to 2.
				int change_rand = UnityEngine.Random.Range(0, 100);
				if(change_rand < rand_3color)
				{
					quiz[i].data.attr	= 6;
				}
				else if(change_rand < (rand_3color + rand_2color))
				{
					int rand			= UnityEngine.Random.Range(0, 3) + 3;
					quiz[i].data.attr	= rand;
				}
				else
				{
					int rand			= UnityEngine.Random.Range(0, 3);
					quiz[i].data.attr	= rand;
				}
			}
		}
		else
		{
			for(int i = 0 ; i < genrePanel.Length ; i++)
			{
				quiz[i].data.attr = _attr;
			}
		}
	}

	/// <summary>
	/// Redraws each panel's sphere and circle for its new colour, replays the sweep and spin,
	/// bounces the panel up from 10 units below its place, then removes the flash object.
	/// </summary>
	private void OnFlashed()
	{
		for(int i=0;i<genrePanel.Length;i++){
			exSprite sprite = null;
			sprite = genrePanel[i].transform.FindChild("GenreSphere").GetComponent<exSprite>();
			exAtlas atlas = sprite.atlas;
			sprite.SetSprite(atlas, atlas.GetIndexByName("genre_Sphere"+ATTRIBUTE_FILENAME[ quiz[i].data.attr ]));
			sprite.Commit();
			
			sprite = genrePanel[i].transform.FindChild("GenreCircle").GetComponent<exSprite>();
			sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("genre_Circle"+ATTRIBUTE_FILENAME[ quiz[i].data.attr ]));
			sprite.Commit();
			PlaySphereFlash( i );
			PlayRotationGenreSphere( i );
			Vector3 pos = genrePanel [i].transform.position;
			genrePanel [i].transform.position = pos + new Vector3 (0, -10.0f, 0);
			iTween.MoveTo( genrePanel [i].gameObject, iTween.Hash(
				"position", pos, 
				"looptype", iTween.LoopType.none,
				"time", 0.25f,
				"easetype",iTween.EaseType.easeOutBack));
		}
		Destroy (flasher);

		flasher = null;
	}
	
	
	#region now in a menu
	/// <summary>
	/// Starts the poison step. If an enemy is poisoned and the state is not Deffence, the camera
	/// first tilts to the battle view and the damage follows when the tilt completes. From
	/// Deffence, a 0.7 s wait replaces the tilt. Card poison alone applies damage at once, and no
	/// poison at all skips to the angry check.
	/// </summary>
	private void SetupPoisonState(){
		bool apealMove = false;		//	演出移動必要検出用
		bool needWait 	= false;	//	最終判定は必要なことが確定
		if( EL_Singleton<EnemyManager>.GetInstance().PoisonEnemyExists() )
		{
			needWait = true;
			//	ダメージ演出があるので演出移動し移動完了後にダメージ演出
			if( state != State.Deffence )
			{
				apealMove = true;
			}
		}
		if( EL_Singleton<DeckManager>.GetInstance().PoisonCardExists() )
		{
			//	カードの毒は演出移動に関与しないため遅延用にフラグを立てるのみ
			needWait = true;
		}
		// PoisonWait has no work in Update; OnCompletePoisonCamera leaves it.
		if( apealMove )
		{
			iTween.MoveTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash (
				"y" 		, 4.0F        , 
				"z" 		, -11.0F      , 
				"time"       , 0.7F        , 
				"easetype" 		, iTween.EaseType.easeInOutQuart,
				"oncomplete"   , "OnCompletePoisonCamera",
				"oncompletetarget" , gameObject
			));
			iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash (
				"x" 		, 23.0F        , 
				"time"             , 0.7F        , 
				"easetype" 		, iTween.EaseType.easeInOutQuart 
			));
			state = State.PoisonWait;
		}else if(needWait){
			if( state == State.Deffence )
			{
				StartCoroutine(
					Utils.WaitForSecondsCallback( 0.7F,
					                              delegate{
						OnCompletePoisonCamera();
					})
				);
				state = State.PoisonWait;
				
			}
			else
			{
				OnCompletePoisonCamera();
			}
		}
		else
		{
			SetupAngryState();
		}
	}

	/// <summary>
	/// Applies enemy and card poison damage together, then starts the 1 s Poison wait before the
	/// angry check.
	/// </summary>
	private void OnCompletePoisonCamera(){
		EL_Singleton<EnemyManager>.GetInstance().PoisonDamage();
		EL_Singleton<DeckManager>.GetInstance().PoisonDamage();
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Damage,-1);
		effectTime = 0.0F;
		state = State.Poison;
	}

	/// <summary>
	/// Starts the end-of-turn effects with card regeneration and a 1 s wait, or goes straight to
	/// poison when no card regenerates.
	/// </summary>
	private void SetupRegenerationState()
	{
		if( EL_Singleton<DeckManager>.GetInstance().RegenerationCardExists() )
		{
			EL_Singleton<DeckManager>.GetInstance().DoRegeneration();
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Recovery,-1);
			effectTime = 0.0f;
			state = State.Regeneration;
		}
		else
		{
			SetupPoisonState();
		}
	}

	/// <summary>
	/// When enemies are not due to become angry, the turn ends at once. Otherwise angry mode starts
	/// and the flow waits 2 s in Angry.
	/// </summary>
	private void SetupAngryState(){
		if (EL_Singleton<EnemyManager>.GetInstance ().CheckAngryModeTiming () != true) {
			state		= State.TurnEnd;
			return;
		}
		
		EL_Singleton<EnemyManager>.GetInstance().SetupAngryMode();
		effectTime = 0.0F;
		state = State.Angry;
	}

	/// <summary>
	/// The menu opens only during a question or genre choice; state_backup records which one, so
	/// cancelling returns there.
	/// </summary>
	private void OnMenuPressed (EX2D_Button button)
	{
		if( state != State.Quiz && state != State.GenreSelect ) return;
		state_backup = state;
		state = State.Menu;
		cnt = 0;

		retireMenu = ( (GameObject)Instantiate( Resources.Load( "Prefabs/System/RetireMenu" )) );
		retireMenu.transform.parent = transform;
		retireMenu.transform.localPosition = new Vector3( 0.0F , 0.0F , -200.0f );
		retireMenu.GetComponent<RetireMenu>().Init();
	}
	
	/// <summary>
	/// Offered only during genre choice. Confirming spends the turn: Deffence with effectTime at 0
	/// lets the enemies attack, and the end-of-turn chain follows.
	/// </summary>
	private void OnShufflePressed (EX2D_Button button)
	{
		if(state != State.GenreSelect ) return;
		state_backup = state;
		state = State.Shuffle;
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO , -1117 , delegate ( int _result ) {
			OnClosedShuffleDialog(_result);
		});
	}
	private void OnClosedShuffleDialog(int _result){
		if( _result == 1 ){
			state = State.Deffence;
			effectTime = 0.0F;
		}
		else if( _result == 0 ){
			state = state_backup;
		}
	}

	/// <summary>
	/// Revives the deck, resets skill usage counts and saves the player status. The Resurrection
	/// state then restarts the music and the turn after 1 s.
	/// </summary>
	public void SetResurrectionAll()
	{
		state = State.Resurrection;
		EL_Singleton<DeckManager>.GetInstance().SetResurrectionAll();
		EL_Singleton<DeckManager>.GetInstance().ResetSkillUsageCountAll ();
		effectTime = 1.0f;
		EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
	}
	
	/// <summary>
	/// Clears all buffs and sends the retire result, each quest mode using its own request.
	/// connectMode is set first, so a failed send can be retried from the error dialog.
	/// </summary>
	public void RetireQuest()
	{
		EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();
		EL_Singleton<EnemyManager>.GetInstance().DestroyBuffAll();
		EL_Singleton<PlayersStatus>.GetInstance().ClearEnemyBuffData();
		connectMode = CONNECT_MODE.RETIRE;
		switch( EL_Singleton<GameManager>.GetInstance().GetQuestMode() )
		{
		default:
			NetworkRequestManager.GetInstance().requestBattleLogSendResult(
				false ,
				EL_Singleton<PlayersStatus>.GetInstance().quizLog ,
				string.Empty ,
				string.Empty ,
				0 ,
				new System.Collections.ArrayList(0) ,
				new NetworkRequestManager.BattleLogSendDelegate(DelegateRetire)
			);
			break;
		case GameManager.QUEST_MODE.PVN:
			EL_Singleton<QuestManager>.GetInstance().RequestLoseResult(QuestManager.LoseType.Retire);
			break;
		case GameManager.QUEST_MODE.EVENT:
			NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult(
				false ,
				EL_Singleton<PlayersStatus>.GetInstance().quizLog ,
				string.Empty ,
				string.Empty ,
				0 ,
				new System.Collections.ArrayList(0) ,
				new NetworkRequestManager.BattleLogSendDelegate(DelegateRetire)
			);
			break;
		}
	}

	/// <summary>
	/// A negative result opens the network error dialog. Otherwise PvN retires go to the guild
	/// scene and all others to the area scene.
	/// </summary>
	private void	DelegateRetire
	(
	 int 					result , 
	 RewardData				_qReward ,
	 RewardData				_sReward ,
	 RewardData				_aReward , 
	 RewardData				_tReward ,
	 UserStatusData 			_user ,
	 System.Collections.ArrayList	levelDataList
	)
    {
		if(result < 0)
		{
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(result);
			return;
		}
		
		EL_Singleton<GameManager>.GetInstance().SetGotoOutGame( true );
		EL_Singleton<GameManager>.GetInstance().ChangeScene( EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN ? 
		                                                    GameManager.SceneState.GUILD_MAIN : GameManager.SceneState.AREA );
    }
	
	/// <summary>
	/// Set before each request that can be retried; read only by DelegateCloseNetworkErrorDialog.
	/// </summary>
	private CONNECT_MODE connectMode;

	private void	OpenNetworkErrorDialog( int result ){
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_OK , result , delegate ( int _result ) {	
			DelegateCloseNetworkErrorDialog(_result);
		});
	}

	private void	OpenNetworkErrorDialogYesNo( int result ){
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO , result , delegate ( int _result ) {	
			DelegateCloseNetworkErrorDialog(_result);
		});
	}

	/// <summary>
	/// Result 1 resends the request named by connectMode, with the same arguments as the first
	/// send. Result 0 gives up and moves to the fatal scene.
	/// </summary>
	private void	DelegateCloseNetworkErrorDialog( int _result ){
		if( _result == 1 )
		{
			switch(connectMode){
				case CONNECT_MODE.QUIZ:
					NetworkRequestManager.GetInstance().requestAdditionalQuiz( EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().id , 
					                                                          EL_Singleton<PlayersStatus>.GetInstance().quizLog, new NetworkRequestManager.AdditionalQuizDelegate( DelegateAddionalQuiz ));
					break;
				case CONNECT_MODE.RETIRE:
					switch( EL_Singleton<GameManager>.GetInstance().GetQuestMode() )
						{
					default:
						NetworkRequestManager.GetInstance().requestBattleLogSendResult(
							false ,
							EL_Singleton<PlayersStatus>.GetInstance().quizLog ,
							string.Empty ,
							string.Empty ,
							0 ,
							new System.Collections.ArrayList(0) ,
							new NetworkRequestManager.BattleLogSendDelegate(DelegateRetire)
							);
						break;
					case GameManager.QUEST_MODE.PVN:
						EL_Singleton<QuestManager>.GetInstance().RequestLoseResult(QuestManager.LoseType.Retire);
						break;
					case GameManager.QUEST_MODE.EVENT:
						NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult(
							false ,
							EL_Singleton<PlayersStatus>.GetInstance().quizLog ,
							string.Empty ,
							string.Empty ,
							0 ,
							new System.Collections.ArrayList(0) ,
							new NetworkRequestManager.BattleLogSendDelegate(DelegateRetire)
							);
						break;
						}
					break;
			}
		}
		else if( _result == 0 )
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
		}
	}
	
	/// <summary>
	/// Returns 0 when no question object exists.
	/// </summary>
	public int		GetActiveAnswersNum(){
		if(question != null){
			return question.GetActiveAnswersNum();
		}
		return 0;
	}
	
	/// <summary>
	/// True only while more answers are active than are correct. For example, 4 active with 1
	/// correct is true, and 1 active with 1 correct is false.
	/// </summary>
	public	bool	IsValidSpecialSkillAnswer(){
		if(question != null){
			return (question.GetActiveAnswersNum() > question.GetCorrectAnswersNum());
		}
		return false;
	}
	
	/// <summary>
	/// Fetches good-genre questions for the current quest. On error the player can retry, which
	/// sends the same request again with the same callback, or give up and go to the fatal scene.
	/// On success the entries are reset like a fresh list, the sent quiz log is cleared and the
	/// callback runs.
	/// </summary>
	public void RequestGoodGenreQuizData( System.Action callback ){
		NetworkRequestManager.GoodGenreQuizDelegate networkCallback = delegate(int _result, System.Collections.ArrayList _list) {
			if( _result < 0 ){
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO , _result , delegate( int __result ) {
					if( __result == 0 ){
						EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					}else{
						RequestGoodGenreQuizData( callback );
					}
				});
			}else{
				// Same normalisation as InitQuizDataList, so the new entries are offered again and
				// get fresh colours.
				foreach( QuizData quiz in _list ){
					quiz.text = quiz.text.Replace( "@@" , "\n" );
					quiz.state = QuizData.State.NotAppear;
					quiz.attr  = -1;
				}
				goodGenreQuizStack = _list;
				EL_Singleton<PlayersStatus>.GetInstance().quizLog.Clear();
				callback.Invoke();
			}
		};

		NetworkRequestManager.GetInstance().requestGoodGenreQuiz( EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().id , 
		                                                         EL_Singleton<PlayersStatus>.GetInstance().quizLog , 
		                                                         networkCallback );
	}

	/// <summary>
	/// Shows the good-genre flash over the answer window and swaps the panels after 0.6667 s
	/// through OnGoodGenreFlashed.
	/// </summary>
	public void ApplyGoodGenreQuiz(){
		goodGenreFlashObject = (GameObject)Instantiate( Resources.Load("Prefabs/Battle/Effect/SS_GoodGenreFlash") );
		goodGenreFlashObject.transform.parent = AnswerWindow.transform;
		goodGenreFlashObject.transform.localPosition = new Vector3( 0.0f , 0.0f , -100.0f );
		goodGenreFlashObject.transform.localScale = Vector3.one;
		StartCoroutine( Utils.WaitForSecondsCallback( 0.6667f , OnGoodGenreFlashed ));
	}

	private void OnGoodGenreFlashed(){
		//	ストックのパネルの中身を削除し連戦分の更新をGenreEntryで行う
		for(int i=0;i<quiz.Length;i++){
			quiz[i].data = null;
			quiz[i].stackId = -1;
		}
		// Every stock entry becomes NotAppear and all slots are empty. SetupGenreEntry then
		// refills all four panels from the front of the combined list, which is where the
		// good-genre questions sit.
		System.Collections.ArrayList	stockList = GetQuizData();
		foreach(QuizData data in stockList){
			data.state = QuizData.State.NotAppear;
		}
		SetupGenreEntry();
		Destroy( goodGenreFlashObject );
	}

	/// <summary>
	/// Restores the good-genre list from saved JSON. Nothing changes when no data is saved.
	/// </summary>
	public void LoadGoodGenreQuizData(){
		string loadString = Game.SaveData.GetString ("GOOD_GENRE_QUIZ_DATA", string.Empty);
		if (string.IsNullOrEmpty (loadString) == false) {
			JSONObject json = new JSONObject (loadString);
			if (json != null) {
				System.Collections.ArrayList _data	= new System.Collections.ArrayList ();
				foreach (JSONObject obj in json.list) {
					QuizData quiz		= new QuizData();
					quiz.JsonToQuizData(obj);
					_data.Add(quiz);
				}
				goodGenreQuizStack = _data;
			}
		}
	}

	/// <summary>
	/// Saves the colour stack as an object with "index" and "stack" fields, the format
	/// LoadSingleColorStackFromJson reads.
	/// </summary>
	public JSONObject SingleColorStackToJson(){
		JSONObject json = new JSONObject( JSONObject.Type.OBJECT );

		json.AddField( "index" , singleColorStackIndex );
		JSONObject array  = new JSONObject( JSONObject.Type.ARRAY );
		foreach( int stackItem in singleColorStack ){
			array.AddField( stackItem );
		}
		json.AddField( "stack" , array );
		return json;
	}

	/// <summary>
	/// Restores the saved stack and read position. Missing data, an index outside the stack, or any
	/// colour other than 0, 1 or 2 rebuilds a fresh stack instead.
	/// </summary>
	public void LoadSingleColorStackFromJson( JSONObject json ){
		if( json == null || json.type == JSONObject.Type.NULL ){
			Debug.LogWarning( "SingleColorQuizStack Load Failed. No Data");
			InitSingleColorStack();
			return;
		}
		
		JSONObject stackArray = json.GetField( "stack" );
		singleColorStackIndex = json.GetInt("index",0);
		// The index must point inside the stack. For example, a 12-entry stack needs an index from
		// 0 to 11.
		if( stackArray.list.Count <= singleColorStackIndex ){
			Debug.LogWarning("SingleColorQuizStack Load Failed. stackArray.list.Count <= singleColorStackIndex");
			InitSingleColorStack();
			return;
		}
		singleColorStack = new int[stackArray.list.Count];
		for(int i=0;i<singleColorStack.Length;i++){
			JSONObject stackItem = (JSONObject)stackArray.list[i];
			int	color = (int)stackItem.n;
			// On a bad colour, InitSingleColorStack replaces the partly filled array.
			if( color != 0 && color != 1 && color != 2 ){
				Debug.LogWarning("SingleColorQuizStack Load Failed. Color is unusal.");
				InitSingleColorStack();
				return;
			}
			singleColorStack[i] = color;
		}
	}


	/// <summary>
	/// Set when a press begins on an enemy, so a release opens the info dialog only for presses
	/// that started on one.
	/// </summary>
	private bool enemyPushed = false;

	/// <summary>
	/// Raycasts from the main camera at press and at release. The dialog opens for the enemy hit at
	/// release, provided the press also hit an enemy.
	/// </summary>
	void EnemyTapCheck()
	{
		if (Input.GetMouseButtonDown (0)) {
			enemyPushed = false;
			// 指定の座標からRayを作る
			Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
			// ヒットしたものの情報を受け取る変数

			RaycastHit hit;

			if (Physics.Raycast(ray, out hit))
			{
				Enemy enemy = hit.transform.GetComponent<Enemy>();
				if(enemy != null){
					enemyPushed = true;
				}
			}
		}
		if (Input.GetMouseButtonUp (0) && enemyPushed) {
			// 指定の座標からRayを作る
			Ray ray = UnityEngine.Camera.main.ScreenPointToRay (Input.mousePosition);
			// ヒットしたものの情報を受け取る変数
			
			RaycastHit hit;
			
			if (Physics.Raycast (ray, out hit)) {
				Enemy enemy = hit.transform.GetComponent<Enemy>();
				if(enemy != null){
					OpenEnemyInfoDialog(enemy);
				}
			}
		}

	}

	/// <summary>
	/// Opens an OK dialog with the enemy's name, breed and attribute. Update has no EnemyInfoDialog
	/// case, so the battle flow pauses until the close callback restores state_backup.
	/// </summary>
	public void OpenEnemyInfoDialog( Enemy enemy )
	{
		state_backup = state;
		state = State.EnemyInfoDialog;
		
		GameObject dialog = (GameObject)Instantiate( Resources.Load("Prefabs/System/Dialog") );
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog.transform.localPosition = Vector3.zero;
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate ( int _result ){
			DelegateClosedEnemyInfoDialog( _result );
		});
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		
		string attrText = Utils.AttributeToText( enemy.param.attr );
		string message = string.Format(GameString.GetString ("ENEMY_INFO_FORMAT"), enemy.param.breedName, attrText);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK , enemy.param.name,message );
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide, -1);
	}

	/// <summary>
	/// Restores the saved state whatever the dialog result was.
	/// </summary>
	private void DelegateClosedEnemyInfoDialog( int _result )
	{
		state = state_backup;
	}

	#endregion
}
