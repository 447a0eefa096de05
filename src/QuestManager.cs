/*
 * Runs the quest screen as a per-frame state machine. SetQuestData builds the scrolling field,
 * background and weather from the current quest. Update then advances a 0–100 progress counter on
 * a timer, starts battles or treasure sort quizzes at intervals derived from the step count, and
 * starts the boss at 99. Battles go out through AttachEnemyDataList, whose two asynchronous
 * callbacks must both arrive before the battle scene is loaded, and Suspend and Resume hide and
 * restore the field around that other scene. Tournament and defender quests skip the field and use
 * their own smaller update loops, and network failures open an error dialog that can resend
 * whichever request connectMode records.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestManager : EL_Singleton<QuestManager>
{
	/// <summary>
	/// Compared in Init with the saved quest state of a resumed tournament; when the two match, the
	/// saved step is restored and the result panel is reopened instead of a new round starting.
	/// </summary>
	private const int EVENT_BOSS_BATTLE			= 10;

	/// <summary>
	/// Seconds that one step's share of the percentage should take; SetQuestData divides it by that
	/// share to get progressPace, the seconds spent on each percent.
	/// </summary>
	private const float PROGRESS_TIME = 2.0f;

	//ステート
	public const int STATE_INIT					= 0;
	/// <summary>
	/// Values for the state field, dispatched by Update's switch. STATE_EVENT_BOSS_BEFORE through
	/// STATE_EVENT_BOSS_AFTER must stay consecutive and in this order, because isEventBossState
	/// tests them as a numeric range.
	/// </summary>
	public const int STATE_START				= 1;
	public const int STATE_PROGRESS				= 2;
	public const int STATE_ENCOUNT				= 3;
	public const int STATE_TRESURE				= 4;
	public const int STATE_BOSS					= 5;
	public const int STATE_GOAL					= 6;
	public const int STATE_RESUME				= 7;
	public const int STATE_DESTROY				= 8;
	public const int STATE_SUSPEND				= 9;
	public const int STATE_RESULT				= 10;
	public const int STATE_MENU					= 11;
	public const int STATE_PVN_RESULT			= 12;
	public const int STATE_BOSS_ENCOUNT			= 13;
	public const int STATE_EVENT_BOSS_BEFORE	= 14;
	public const int STATE_EVENT_BOSS_CONNECT	= 15;
	public const int STATE_EVENT_BOSS_CONNECT2	= 16;
	public const int STATE_EVENT_BOSS_BATTLE	= 17;
	public const int STATE_EVENT_BOSS_AFTER		= 18;
	public const int STATE_RETIRE				= 19;
	public const int STATE_TALK_BOSS_AFTER		= 20;
	public const int STATE_TOWER_MINUS_1F		= 21;
	public const int STATE_TUTORIAL_ALWAYS_SS	= 22;
	
	/// <summary>
	/// Sub-states of STATE_TRESURE, stored in subState and run by TresureUpdate. Their numeric
	/// order is not the order of play: FALLDOWN (2) jumps to PRE_QUIZ (7), which then moves to QUIZ
	/// (3).
	/// </summary>
	public const int TRESURE_INIT				= 0;
	public const int TRESURE_EFFECT				= 1;
	public const int TRESURE_FALLDOWN			= 2;
	public const int TRESURE_QUIZ				= 3;
	public const int TRESURE_SUCCESS			= 4;
	public const int TRESURE_FAILD				= 5;
	public const int TRESURE_CONTINUE			= 6;
	public const int TRESURE_PRE_QUIZ			= 7;
	public const int TRESURE_GET				= 8;

	public SysFontText stageTitle;
	public SysFontText questTitle;

	/// <summary>
	/// Percentage label next to the bar; every text change in this class is followed by Commit().
	/// </summary>
	public exSpriteFont progressNumber;
	
	/// <summary>
	/// Its x scale is set to progress/100, so the bar goes from width 0 at the start to 1 at 100%.
	/// </summary>
	public GameObject progressBar;

	public Shader ImageEffect_Vortex;
	public Shader ImageEffect_FishEye;
	/// <summary>
	/// Indexed by SetVortex: 0 for the WaveV transition, 1 for BlockFade and 2 for the texture
	/// wipe, so the array needs at least three entries.
	/// </summary>
	public Shader[] ImageEffect_Common;

	/// <summary>
	/// Its children are hidden in Init and Resume and shown when progress reaches 100, at which
	/// point its Animation is played.
	/// </summary>
	public GameObject	logoClear;

	/// <summary>
	/// Hidden completely for tournament and defender quests; for other quests its children are
	/// hidden during a treasure quiz and shown again when the quiz ends.
	/// </summary>
	public GameObject	info;
	[SerializeField]
	private GameObject	obj_bottom_bar;
	[SerializeField]
	private GameObject	obj_menu;

	/// <summary>
	/// Created once in SetQuestData; its children are hidden and shown around treasure quizzes
	/// alongside info.
	/// </summary>
	private GameObject	cat;

	/// <summary>
	/// The step being acted on. It is taken from questStepList when a step triggers and set to the
	/// last entry on boss encounter. The transition callbacks and TresureUpdate read it later for
	/// enemy data, treasure type and quiz data.
	/// </summary>
	public QuestStep currentQuestStep;
	
	private GameObject	pvn         = null;
	private GameObject  pvnResult	= null;
	private GameObject  sortQuiz	= null;
	private GameObject  bossEncountEffect = null;
	/// <summary>
	/// Suspend saves RenderSettings.fog here before turning fog off, and Resume writes it back; the
	/// dungeon and ice fields also store false here when they set up fog.
	/// </summary>
	private bool fogBk = false;
	private GameObject drop = null;
	
	/// <summary>
	/// Quest completion percentage, reset to 0 in Init. The value 99 triggers the boss and 100
	/// triggers the clear sequence. It rises by one per timer tick, after each treasure step, and
	/// on the boss return in Resume.
	/// </summary>
	public int progress;
	
	/// <summary>
	/// Countdown to the next percent; it is reloaded from progressPace whenever it goes below zero.
	/// </summary>
	private float progressTime;
	/// <summary>
	/// Seconds per percent, set by SetQuestData. With 11 entries in questStepList, step is 10,
	/// 100/10 is 10 and 2.0/10 gives 0.2 seconds per percent. The share is cut to an integer first,
	/// so 3 steps give 100/3 = 33 and about 0.061 seconds.
	/// </summary>
	private float progressPace;

	/// <summary>
	/// Makes the step check in STATE_PROGRESS run at most once per percent: it is set after the
	/// check and cleared whenever the timer raises progress.
	/// </summary>
	private bool encounted = false;
	/// <summary>
	/// Index into questStepList of the next step to trigger. It is advanced after each triggered
	/// step, and in tournaments each time an interim report closes.
	/// </summary>
	public int currentStep;
	
	/// <summary>
	/// Phase for the camera bob, advanced by WALK_TIME_RATE per second and passed to Mathf.Sin as
	/// radians.
	/// </summary>
	private float walkTimeNow;
	/// <summary>
	/// Besides the bob rate, this value of 10 is also used as a z distance for the weather and boss
	/// effects and as a treasure camera angle on stair fields.
	/// </summary>
	public const float WALK_TIME_RATE	= 10.0f;
	public const float WALK_RATE_Y		= 0.06f;

	/// <summary>
	/// Chooses how UpdateQuestMove moves the field. NORMAL and LONG slide segments along z, and
	/// LONG puts recycled segments 120 units ahead instead of 60. UPPER lowers and turns stacked
	/// stair segments.
	/// </summary>
	private enum MoveType : int
	{
		NORMAL = 0,
		UPPER,
		LONG,

		MAX
	};

	/// <summary>
	/// Enables the vertical camera bob; SetQuestData clears it for the stair, tower and zero-world
	/// fields.
	/// </summary>
	private bool	m_isCameraWalk = true;

	private MoveType	m_moveType = MoveType.NORMAL; 

	/// <summary>
	/// Background quad parented to GameManager; the dungeon field has none, so readers must check
	/// it for null.
	/// </summary>
	private GameObject fieldBg = null;
	/// <summary>
	/// Slowly turning middle layer used only by stair-type fields; UpdateQuestMove reads it only in
	/// its stair branch.
	/// </summary>
	private GameObject m_middleGround = null;
	
	/// <summary>
	/// Five copies of one field segment, which UpdateQuestMove recycles in a ring. Slot 0 is loaded
	/// and the other slots are clones of it. Every slot must be filled before Update reaches
	/// STATE_PROGRESS, because the movement loops do not check for null.
	/// </summary>
	private GameObject[] fieldModel = new GameObject[5];
	
	/// <summary>
	/// Battle counter passed to SetPvnBattleCnt. SetBattle passes it and then increments it;
	/// updatePvn sets it from currentStep instead.
	/// </summary>
	public int	battleNum;
	
	/// <summary>
	/// Current STATE_* value that Update dispatches on.
	/// </summary>
	public int state;
	/// <summary>
	/// The state to return to when the retire menu is cancelled.
	/// </summary>
	private int state_bk;
	/// <summary>
	/// Current TRESURE_* value while state is STATE_TRESURE.
	/// </summary>
	private int subState;

	/// <summary>
	/// Ensures the enemy data for a transition is attached only once, even though the tween's
	/// update callback fires on many frames.
	/// </summary>
	private bool isChanged;

	/// <summary>
	/// Chosen per field in SetQuestData; both are reset there, and the SANGOKU field swaps both
	/// tracks.
	/// </summary>
	public SoundManager.BGM m_battleBGM = SoundManager.BGM.Battle;
	public SoundManager.BGM	m_bossBGM   = SoundManager.BGM.BossM;

	/// <summary>
	/// Vertical distance between stacked stair segments.
	/// </summary>
	private static readonly float STAIR_HEIGHT = 90.0f;

	private static readonly float STAIR_MOVE_ROT = -16.0f;
	/// <summary>
	/// Works out to 4. A full turn at -16 degrees per second takes 360/-16 = -22.5 seconds,
	/// 90/-22.5 = -4, and the negation gives 4. The stair therefore sinks exactly one segment
	/// height per full turn.
	/// </summary>
	private static readonly float STAIR_MOVE_SPEED = -( STAIR_HEIGHT / ( 360.0f / STAIR_MOVE_ROT ) );

	/// <summary>
	/// Degrees per second for the middle-ground turn, a quarter of the segment turn rate.
	/// </summary>
	private static readonly float STAIR_MG_MOVE_ROT = -4.0f;

	/// <summary>
	/// Replaces the list as a whole; Init also uses it to install the list recovered from save
	/// data.
	/// </summary>
	public void SetTreasureResultList( ArrayList list )
	{
		treasureArrayList = list;
		Debug.Log("List Updated");
	}

	private GameObject retireMenu;

	public enum QuestResult : int
	{
		Win = 0,
		Lose,
	};

	// 単色問題のレベル (QuizManager の singleColorStack の値)
	public enum BattleLevel : int
	{
		Lv1 = 0,
		Lv2,
		Lv3,
	};
	/// <summary>
	/// Starts as a new empty list in Init and is replaced when a saved treasure list is recovered.
	/// </summary>
	public System.Collections.ArrayList treasureArrayList = null;
	/// <summary>
	/// Set through SetResultType: Init sets Win for tournaments and RequestLoseResult sets Lose.
	/// </summary>
	public QuestManager.QuestResult		m_questResult = QuestResult.Win;

	/// <summary>
	/// Records the outcome. The lose type defaults to None, so a call with only a result also
	/// clears any earlier lose reason.
	/// </summary>
	public void SetResultType( QuestResult result, LoseType type = LoseType.None )
	{
		m_questResult = result;
		m_loseType = type;
	}

	public QuestManager.LoseType		m_loseType = LoseType.None;

	/// <summary>
	/// The treasure box of the current treasure step; DestroyTreasureBox removes it after the quiz
	/// and in OnDestroy.
	/// </summary>
	private GameObject treasureBox = null;
	
	private GameObject treasureItem = null;

	/// <summary>
	/// The single effect made by one of the Create* methods and parented to the battle camera; each
	/// creator overwrites this reference.
	/// </summary>
	private GameObject weatherEffect = null;
	
	public int comboNum{
		get { return _comboNum; }
		set { _comboNum = value; }
	}

	private int _comboNum = 0;
	
	public int totalCorrectNum{
		get { return _totalCorrectNum; }
		set { _totalCorrectNum = value; }
	}

	private int _totalCorrectNum = 0;
	
	/// <summary>
	/// True once SetQuestData has spawned the cat. SetNekoMessage only acts while it is set, and
	/// STATE_BOSS clears it and destroys the cat once.
	/// </summary>
	private bool IsNekoMessage = false;
	
	/// <summary>
	/// Shared countdown in seconds, reused by the result wait and by each timed treasure sub-state.
	/// </summary>
	private float timeSpawn;
	
	private GameObject effect;
	
	/// <summary>
	/// Current camera pitch written by OnBattleCameraUpdateXRot. It is the starting value of the
	/// next tilt tween, so consecutive tilts continue from where the last one ended.
	/// </summary>
	private float m_treasureRot;

	/// <summary>
	/// The three flags form a join: the data and image callbacks each set their own flag and
	/// continue only if the other has already arrived, and isEnemyAttached makes the continuation
	/// run once.
	/// </summary>
	private bool isEnemyDataAttached;
	private bool isEnemyImageAttached;
	private bool isEnemyAttached;

	/// <summary>
	/// Records which network request is in flight, so DelegateCloseNetworkErrorDialog can send the
	/// same request again.
	/// </summary>
	private CONNECT_MODE connectMode;

	/// <summary>
	/// Camera rotation for stair-type fields, and the base rotation of the treasure tilt in that
	/// mode.
	/// </summary>
	private readonly Vector3	m_upperCameraEuler = new Vector3( 354.4f, 21.3f, 0.0f ); 

	// ダミーの敵データ
	private ArrayList dummyEnemyDataList = new ArrayList() {
		new EnemyData(),new EnemyData()
	};
	
	private ArrayList dummyQuestStepList = new ArrayList() {
		new QuestStep( 1, 1, 1, null )
	};


	// E-64 メイン背景色の定義
	[SerializeField]
	private		Color		_addBGColor = Color.black;
	[SerializeField]
	private		Color		_mulBGColor = Color.white;
	private		Color		_defaultAddBGColor = Color.black;
	private		Color		_defaultMulBGColor = Color.black;

	public Color	addBGColor
	{
		get { return _addBGColor; }
		set { _addBGColor = value; }
	}

	public Color	mulBGColor
	{
		get { return _mulBGColor; }
		set { _mulBGColor = value; }
	}

	public Color	defaultAddBGColor
	{
		get { return _defaultAddBGColor; }
	}

	public Color	defaultMulBGColor
	{
		get { return _defaultMulBGColor; }
	}

	/// <summary>
	/// Places the battle camera in its normal framing for the level fields.
	/// </summary>
	private void SetDefaultCamera()
	{
		GameManager.GetInstance().BattleCamera.transform.localPosition = new Vector3( 0, 0, -10 );
		GameManager.GetInstance().BattleCamera.transform.rotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Framing for stair-type fields at the upper euler angles; Resume reapplies it when the
	/// movement type is UPPER.
	/// </summary>
	private void SetUpperCamera()
	{
		GameManager.GetInstance().BattleCamera.transform.localPosition = new Vector3( -46.5f, 17.5f, -10.0f );
		GameManager.GetInstance().BattleCamera.transform.rotation = Quaternion.Euler( m_upperCameraEuler );
	}

	protected override void Initialize()
	{
	}
	
	/// <summary>
	/// Releases everything this manager spawned, including the image effects added to the battle
	/// camera, so none of them outlive the quest screen.
	/// </summary>
	void OnDestroy()
	{
		for( int i = 0; i < fieldModel.Length; i++ )
		{
			Object.Destroy( fieldModel[i] );
			fieldModel[i] = null;
		}
		
		Object.Destroy( drop ); drop = null;
		Object.Destroy( fieldBg ); fieldBg = null;

		Utils.SafeDestroy(ref m_middleGround);

		if( pvn != null )
		{
			Object.Destroy( pvn ); pvn = null;
		}
		
		if( pvnResult != null )
		{
			Object.Destroy( pvnResult ); pvnResult = null;
		}

		if( weatherEffect != null )
		{
			Object.Destroy( weatherEffect ); weatherEffect = null;
		}

		DestroyScreenEffect();
		DestroyTreasureBox();
	}
	
	/// <summary>
	/// Resets the per-quest counters and UI before a quest starts. SetQuestData, which sets
	/// progressPace and builds the field, also has to run before Update advances progress.
	/// </summary>
	public void Init(bool is_resume)
	{
		// 経験値・SPポイントを再チェック
		PlayersStatus.GetInstance().SaveCurrentExp();

		// カメラを初期位置に戻します
		SetDefaultCamera();

		progress    = 0;
		_comboNum   = 0;
		_totalCorrectNum = 0;
		state       = STATE_INIT;
		// With progress at 0 this sets the bar width to 0 and the label to "0%".
		progressBar.transform.localScale = new Vector3( (progress/100.0f), 1, 1 );
		progressNumber.text = progress + "%";
		progressNumber.Commit();
		Utils.DeactivateChildren( logoClear, false );

		// トーナメントの場合は、BGM変更なし
		if(GameManager.GetInstance().IsTournament() || GameManager.GetInstance().IsDefender())
		{
			info.SetActive( false );
			obj_bottom_bar.SetActive( false );
			obj_menu.SetActive( false );
		}
		else
		{
			// BGM
			QuestData questData = GameManager.GetInstance().GetCurrentQuestData();
			// Plays the quest's own BGM id; tournament and defender quests keep the current music.
			SoundManager.GetInstance().Play( (SoundManager.BGM)questData.bgmId );
		}
		// Creates the drop UI only if it does not already exist.
		InstantiateDropItemMain();

		treasureArrayList = new System.Collections.ArrayList();
		// The flag is cleared and saved before the stored data is read, so a saved treasure list
		// is recovered at most once.
		if(Game.SaveData.GetInt("TREASURE_HAS_SAVE",0) == 1)
		{
			Game.SaveData.SetInt("TREASURE_HAS_SAVE",0);
			Game.SaveData.Save();
			SetTreasureResultList(PlayersStatus.GetInstance().JsonToTreasureData(
				Game.SaveData.GetString("TREASURE_DATA",string.Empty)));
			Debug.Log("Treasure List Recovered from save.");
		}

		// PVNの場合
		if(GameManager.GetInstance().IsTournament())
		{
			// Tournaments always start as a win; the battle manager is spawned before the
			// QuestManager moves itself off-screen.
			SetResultType(QuestResult.Win);
			Instantiate_PvnBattleManager( is_resume );

			// 見れないようにする。
			transform.localPosition = new Vector3(1000, 0, 0);

			// In a resumed tournament the saved quest state decides whether the earlier round had
			// already reached its result.
			int PVN_cnt = PlayersStatus.GetInstance().GetQuestState();
			if(is_resume && (PVN_cnt==EVENT_BOSS_BATTLE))
			{
				// 進行ステップを復元する
				currentStep = PlayersStatus.GetInstance().GetCurrentStep();
				SetupPvnResult();
			}
		}
		// 防衛イベントの場合。
		else if(GameManager.GetInstance().IsDefender())
		{
		}

		// Restores the saved helper index only when the save flag is 1 and uses -1 otherwise; the
		// flag is then cleared.
		bool has_save = Game.SaveData.GetInt("HELPER_HAS_SAVE",0) == 1 ;
		PlayersStatus.GetInstance().saversIndex = has_save ? Game.SaveData.GetInt("SAVERS_INDEX",-1) : -1 ;
		Game.SaveData.SetInt("HELPER_HAS_SAVE",0);

	}
	
	/// <summary>
	/// Spawns the tournament battle manager beside this one, off-screen at x 1000, initialises it
	/// and hands it the match players, their textures and the resume flag.
	/// </summary>
	public void Instantiate_PvnBattleManager( bool is_resume )
	{
		pvn = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/PvnBattleManager"));
	    pvn.transform.parent = transform.parent;
		pvn.transform.localPosition = new Vector3( 1000, 0, 0 );
		PvnBattleManager.GetInstance().Init();
		PvnBattleManager.GetInstance().SetPlayerData(GameManager.GetInstance().GetPvnMatchUserDataList(),
			GameManager.GetInstance().GetPvnMatchUserTexture(), is_resume );
	}

	private void Instantiate_DefenderBattleManager( bool is_resume )
	{
	}
	
	/// <summary>
	/// Returns 0 and logs an error when no step has been chosen yet.
	/// </summary>
	public int GetDropEnemyId()
	{
		if(currentQuestStep == null) {
			Debug.LogError(currentQuestStep);
			return 0;
		}
		return currentQuestStep.dropEnemyId;
	}
	
	/// <summary>
	/// Derives pacing from the step list and, for normal quests, loads the field, background,
	/// sub-objects, cat and weather. step is set to the entry count minus one, and the last entry
	/// is the one OnBossEncount uses as the boss step.
	/// </summary>
	public void SetQuestData()
	{
		GameManager gMan = GameManager.GetInstance();
		QuestData questData         = gMan.GetCurrentQuestData();
		QuestStepData questStepData = gMan.GetCurrentQuestStepData();
		questData.step       = questStepData.questStepList.Count-1;
		progressPace         = (int)(100f/questData.step);
		progressPace         = PROGRESS_TIME/progressPace;
		currentStep          = 0;

		// The default colours are reset before the field switch, so a weather creator further down
		// can override them.
		GameManager.GetInstance().defaultAddBGColor = Color.black;
		GameManager.GetInstance().defaultMulBGColor = Color.white;

		// Tournament and defender quests stop here without a field; Update sends them to their own
		// loops, so UpdateQuestMove never touches the empty fieldModel slots.
		if(gMan.IsTournament() || gMan.IsDefender()) {
			return;
		}

		string fieldName = "Models/Quest/";
		bool isWeatherEnabled = true;
		m_battleBGM = SoundManager.BGM.Battle;
		m_bossBGM   = SoundManager.BGM.BossM;
		// Maps the field model type to a prefab under Models/Quest/ and sets options per field; a
		// type not listed leaves fieldName as the folder path alone.
		switch(questData.d_modelType)
		{
		case (int)QuestData.FIELD_MODEL.DUNGEON:
			
			fieldName += ("FLD00_danjon");
			
			// The dungeon sets the fog colour and distances but leaves fog off, and it records
			// that value in fogBk; it keeps weather only for the Sparks type.
			RenderSettings.fogColor = new Color(0,0,0,1);
			
			RenderSettings.fog
			= fogBk
				= false;
			RenderSettings.fogStartDistance = 180;
			RenderSettings.fogEndDistance = 200;
			
			if(questData.d_Weather != QuestData.Weather.Sparks)
				isWeatherEnabled = false;
			break;
			
		case (int)QuestData.FIELD_MODEL.HIGHWAY:
			fieldName += ("FLD01_kaidou");
			break;
			
		case (int)QuestData.FIELD_MODEL.GRASS:
			fieldName += ("FLD05_sougen");
			break;
			
		case (int)QuestData.FIELD_MODEL.DESERT:
			fieldName += ("FLD02_sabaku");
			break;
			
		case (int)QuestData.FIELD_MODEL.NIGHT_DESERT:
			fieldName += ("FLD02_sabaku_N");
			break;
			
		case (int)QuestData.FIELD_MODEL.FOREST:
			fieldName += ("FLD03_sinrin");
			break;
			
		case (int)QuestData.FIELD_MODEL.ICE:
			fieldName += ("FLD04_hyouga");
			
			RenderSettings.fogColor = new Color(1,1,1,1);
			RenderSettings.fog
			= fogBk
				= false;
			RenderSettings.fogStartDistance = 180;
			RenderSettings.fogEndDistance = 200;
			break;
			
		case (int)QuestData.FIELD_MODEL.WATERSIDE:
			fieldName += ("FLD06_waterside");
			break;
			
		// The stair-type fields (STAIR, NIGHT_STAIR and TOWER_THUNDER) switch to UPPER movement
		// and turn off the camera bob; NIGHT_STAIR also disables weather.
		case (int)QuestData.FIELD_MODEL.STAIR:
			fieldName += ("FLD07_stairs");
			m_isCameraWalk = false;
			m_moveType = MoveType.UPPER;
			break;
		case (int)QuestData.FIELD_MODEL.NIGHT_STAIR:
			fieldName += ("FLD07_stairs_N");
			isWeatherEnabled = false;
			m_isCameraWalk = false;
			m_moveType = MoveType.UPPER;
			break;
		case (int)QuestData.FIELD_MODEL.RUINS:
			fieldName += ("FLD08_iseki");
			break;
		case (int)QuestData.FIELD_MODEL.CITY:
			fieldName += ("FLD09_sigai");
			break;
		case (int)QuestData.FIELD_MODEL.FOREST_XMAS:
			fieldName += ("FLD03_sinrin_Xmas");
			break;
		case (int)QuestData.FIELD_MODEL.SANGOKU:
			fieldName += ("FLD10_sangoku");
			m_battleBGM = SoundManager.BGM.SangokuBattle;
			m_bossBGM   = SoundManager.BGM.SangokuBoss;
			break;
		case (int)QuestData.FIELD_MODEL.WORLD_ZERO:
			fieldName += ("FLD11_Zero");
			m_isCameraWalk = false;
			break;
		case (int)QuestData.FIELD_MODEL.TOWER_THUNDER:
			m_isCameraWalk = false;
			m_moveType = MoveType.UPPER;
			fieldName += ("FLD07_02_DG_stairs");
			break;
		case (int)QuestData.FIELD_MODEL.SHRINE:
			fieldName += ("FLD08_02_shougatu");
			break;
        case (int) QuestData.FIELD_MODEL.BASEBALL_PASSAGE:
            fieldName += ("FLD12_baseball");
            break;
        case (int) QuestData.FIELD_MODEL.STREET:
            fieldName += ("FLD13_rorentio_sigai_D");
			break;
		case (int) QuestData.FIELD_MODEL.STREET_FLAMES:
			fieldName += ("FLD13_02_rorentio_sigai_D");
			break;
		case (int) QuestData.FIELD_MODEL.FOREST_RUINS:
			fieldName += ("FLD14_forest_iseki_D");
			break;
		case (int) QuestData.FIELD_MODEL.CHURCH:
			fieldName += ("FLD15_church");
			break;
		case (int) QuestData.FIELD_MODEL.CHURCH_FLAMES:
			fieldName += ("FLD15_02_church");
			break;
		case (int) QuestData.FIELD_MODEL.CIRCUS:
			fieldName += ("FLD1000_circus");
			break;
		// BEACH keeps the z scroll but places recycled segments twice as far ahead.
		case (int) QuestData.FIELD_MODEL.BEACH:
			fieldName += ("FLD17_beach");
			m_moveType = MoveType.LONG;
			break;
		case (int) QuestData.FIELD_MODEL.RYOKAN:
			fieldName += ("FLD18_ryokan");
			break;
		}

		// Segment 0 is loaded and textured first; the clones made afterwards carry the same
		// textures.
		fieldModel[0] = (GameObject)Instantiate(Resources.Load(fieldName));
		fieldModel[0].transform.parent = GameManager.GetInstance().transform;
		fieldModel[0].transform.position = Vector3.zero;

		// dTexture2dList holds one texture per model material, then the background texture at
		// index materials.Length, then the middle-ground texture after it for stair fields. For
		// example, a model with 3 materials uses indices 0–2, the background uses 3 and the middle
		// ground uses 4.
		for (int i = 0; i < fieldModel[0].GetComponent<Renderer>().materials.Length; i++ ) {
			fieldModel[0].GetComponent<Renderer>().materials[i].mainTexture = questData.dTexture2dList[i];
			fieldModel[0].GetComponent<Renderer>().materials[i].mainTexture.anisoLevel = 3;
		}

		// Fields other than the dungeon and the stair types get a background quad at the prefab's
		// own position.
		if(questData.d_modelType != (int)QuestData.FIELD_MODEL.DUNGEON
		   && questData.d_modelType != (int)QuestData.FIELD_MODEL.STAIR
		   && questData.d_modelType != (int)QuestData.FIELD_MODEL.NIGHT_STAIR
		   && questData.d_modelType != (int)QuestData.FIELD_MODEL.TOWER_THUNDER) 
		{
			fieldBg = (GameObject)Instantiate(Resources.Load("Models/Quest/FLD_haikei"));
			fieldBg.transform.parent = GameManager.GetInstance().transform;
			fieldBg.GetComponent<Renderer>().material.mainTexture = questData.dTexture2dList[fieldModel[0].GetComponent<Renderer>().materials.Length];
		} 

		// Stair fields start segment 0 one height below the origin and stack the clones at 0, 90,
		// 180 and 270. They get their own background at (0, 60, 135) and a middle layer textured
		// from the next list entry.
		if( questData.d_modelType == (int)QuestData.FIELD_MODEL.STAIR ||
		   questData.d_modelType == (int)QuestData.FIELD_MODEL.NIGHT_STAIR ||
		   questData.d_modelType == (int)QuestData.FIELD_MODEL.TOWER_THUNDER )
		{
			SetUpperCamera();
			fieldModel[0].transform.position = new Vector3(0,-STAIR_HEIGHT,0);

			// 背景(テクスチャ)
			fieldBg = (GameObject)Instantiate(Resources.Load("Models/Quest/FLD_haikei"));
			fieldBg.transform.parent = GameManager.GetInstance().transform;
			fieldBg.transform.localPosition = new Vector3(0,60,135);
			fieldBg.GetComponent<Renderer>().material.mainTexture = questData.dTexture2dList[fieldModel[0].GetComponent<Renderer>().materials.Length];

			// 背景(中景)
			if( questData.d_modelType == (int)QuestData.FIELD_MODEL.TOWER_THUNDER )
			{
				m_middleGround = (GameObject)Instantiate(Resources.Load("Models/Quest/FLD07_02_DG_stairs_bg"));
			}
			else
			{
				m_middleGround = (GameObject)Instantiate(Resources.Load("Models/Quest/FLD07_stairs_bg"));
			}
			
			m_middleGround.transform.parent = GameManager.GetInstance().transform;
			m_middleGround.transform.localPosition = new Vector3(0,22.8f,0);
			m_middleGround.GetComponent<Renderer>().material.mainTexture = questData.dTexture2dList[fieldModel[0].GetComponent<Renderer>().materials.Length + 1];

			for(int i = 1; i < fieldModel.Length; i++ )
			{
				fieldModel[i] = (GameObject)Instantiate(fieldModel[0]);
				fieldModel[i].transform.parent = GameManager.GetInstance().transform;
				fieldModel[i].transform.position = new Vector3(0,STAIR_HEIGHT*(i-1),0);
			}
		}
		else
		{
			// Level fields line up along z at 60, 120, 180 and 240 behind segment 0 at 0.
			for(int i = 1; i < fieldModel.Length; i++ )
			{
				fieldModel[i] = (GameObject)Instantiate(fieldModel[0]);
				fieldModel[i].transform.parent = GameManager.GetInstance().transform;
				fieldModel[i].transform.position = new Vector3(0,0,60*i);
			}
		}


		//画面内サブObjectを生成
		CreateSubObject (( QuestData.FIELD_MODEL)questData.d_modelType);

		questTitle.Text = questData.title;
		// Removes every "@@" marker from the stage title before it is shown.
		stageTitle.Text = questData.stageTitle.Replace("@@", string.Empty);

		// The cat and its first message are created only once for each manager instance.
		if( !IsNekoMessage )
		{
			cat = (GameObject)Instantiate(Resources.Load("Prefabs/System/Neko/Neko"));
			cat.transform.parent = this.transform;
			cat.transform.localPosition = new Vector3(0,-320,-10);
			PlayersStatus.GetInstance().SetWizMessageDump(questData.msg1);
			IsNekoMessage = true;
		}

		// E-64 背景色をクエストに合わせて初期化する
		GameManager.GetInstance().addBGColor = GameManager.GetInstance().defaultAddBGColor;
		// The current colours are copied from the defaults before the weather creator runs, so the
		// colours that CreateThunder and CreateSnowStorm set take effect.
		GameManager.GetInstance().mulBGColor = GameManager.GetInstance().defaultMulBGColor;

		//天気の設定(時間帯と天気の組み合わせで演出を生成する)
		if( isWeatherEnabled && (int)questData.d_TimeZone < 6 && (int)questData.d_Weather < 15 )
		{
			// Rows are indexed by time zone 0–5 and columns by weather 0–14, which matches the
			// bounds check above, and a null cell means no effect. Rows 3–5 have no effect in the
			// first three columns, and rows 4–5 also have none in column 7.
			System.Action[,] timeWeather =
				new System.Action[,]{
				{CreateSunLight,
					CreateSunLight,
					null,
					CreateRain,//Weather.Rain
					CreateThunder,//Weather.Thunder
					CreateSnow,//Weather.Snow
					null, //ダークストーム
					CreateSandStorm,//スナーフル
					CreateSnowSmall,//スノーフル
					CreateSnowStorm,//スノーストーム
					CreateSparks,//D-SP
					CreateZeroWorld,//ゼロ
					CreateWind,
					CreateFireworks,
					CreateGhost
				},
				{CreateSunLight,
					CreateSunLight,
					null,
					CreateRain,//Weather.Rain
					CreateThunder,//Weather.Thunder
					CreateSnow,//Weather.Snow
					null, //ダークストーム
					CreateSandStorm,//スナーフル
					CreateSnowSmall,//スノーフル
					CreateSnowStorm,//スノーストーム
					CreateSparks,//D-SP
					CreateZeroWorld,//ゼロ
					CreateWind,
					CreateFireworks,
					CreateGhost
				},
				{CreateSunLight,
					CreateSunLight,
					null,
					CreateRain,//Weather.Rain
					CreateThunder,//Weather.Thunder
					CreateSnow,//Weather.Snow
					null, //ダークストーム
					CreateSandStorm,//スナーフル
					CreateSnowSmall,//スノーフル
					CreateSnowStorm,//スノーストーム
					CreateSparks,//D-SP
					CreateZeroWorld,//ゼロ
					CreateWind,
					CreateFireworks,
					CreateGhost
				},
				{null,null,null,
					CreateRain,//Weather.Rain
					CreateThunder,//Weather.Thunder
					CreateSnow,//Weather.Snow
					null, //ダークストーム
					CreateSandStorm,//スナーフル
					CreateSnowSmall,//スノーフル
					CreateSnowStorm,//スノーストーム
					CreateSparks,//D-SP
					CreateZeroWorld,//ゼロ
					CreateWind,
					CreateFireworks,
					CreateGhost
				},
				{null,null,null,
					CreateRain,//Weather.Rain
					CreateThunder,//Weather.Thunder
					CreateSnow,//Weather.Snow
					null, //ダークストーム
					null,//スナーフル
					CreateSnowSmall,//スノーフル
					CreateSnowStorm,//スノーストーム
					CreateSparks,//D-SP
					CreateZeroWorld,//ゼロ
					CreateWind,
					CreateFireworks,
					CreateGhost
				},
				{null,null,null,
					CreateRain,//Weather.Rain
					CreateThunder,//Weather.Thunder
					CreateSnow,//Weather.Snow
					null, //ダークストーム
					null,//スナーフル
					CreateSnowSmall,//スノーフル
					CreateSnowStorm,//スノーストーム
					CreateSparks,//D-SP
					CreateZeroWorld,//ゼロ
					CreateWind,
					CreateFireworks,
					CreateGhost
				}};

			// For example, time zone 1 with weather 3 selects CreateRain.
			System.Action createWeather = timeWeather[(int)questData.d_TimeZone, (int)questData.d_Weather];
			if( createWeather != null )
			{
				createWeather();
				// Snow and SnowSmall effects are placed 6 units up at z 10. Any other weather
				// except Fine and the enum's zero value is placed at z 10. Those two keep whatever
				// position their creator set.
				if( weatherEffect != null )
				{
					if( questData.d_Weather == QuestData.Weather.Snow || questData.d_Weather == QuestData.Weather.SnowSmall )
					{
						weatherEffect.transform.localPosition = new Vector3(0, 6, WALK_TIME_RATE);
					}
					else if( questData.d_Weather != default(QuestData.Weather) && questData.d_Weather != QuestData.Weather.Fine )
					{
						weatherEffect.transform.localPosition = new Vector3(0, 0, WALK_TIME_RATE);
					}
				}
			}
		}
	}

	//画面内サブObjectを生成
	void CreateSubObject(QuestData.FIELD_MODEL fieldType)
	{

		// Only SANGOKU adds objects: four flags parented to the background so they stay fixed on
		// it. Without a background nothing is added.
		switch (fieldType)
		{
		//剣王ロードを生成
		case QuestData.FIELD_MODEL.SANGOKU:
			if(fieldBg!=null)
			{
				Vector3[] flagPos = new Vector3[4]
					{
					new Vector3(-41.4f,-28.3f,-6.0f),
					new Vector3(-6.7f,-27.0f,-6.0f),
					new Vector3(16.4f,-28.0f,-6.0f),
					new Vector3(50.0f,-27.0f,-6.0f)
				};
				Vector3[] flagScales = new Vector3[4]
					{
					new Vector3(0.05f,0.05f,0.05f),
					new Vector3(0.07f,0.07f,0.07f),
					new Vector3(0.05f,0.05f,0.05f),
					new Vector3(0.07f,0.07f,0.07f)
				};

				string flagResourcePath = "Models/Quest/SubObject/SangokuFlag";
				for(int i=0; i<4; i++)
				{
					GameObject subObject = (GameObject)Instantiate(Resources.Load(flagResourcePath));
					subObject.transform.parent      = fieldBg.transform;
					
					subObject.transform.localPosition = flagPos[i];
					subObject.transform.localScale = flagScales[i];
				}
			}
			break;
		default:
			break;
		}

		return;
	}

    //太陽光の創造
    void CreateSunLight()
    {
        // Unlike the other creators, sunlight sets its own offset in front of the camera.
        weatherEffect = (GameObject)Instantiate(Resources.Load("Models/Quest/Sunlight"));
        weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
		weatherEffect.transform.localPosition = new Vector3(0, 2.5f, 5);
    }

    //雨の創造
    void CreateRain()
    {
        // Each weather effect is parented to the battle camera so it moves with the view;
        // SetQuestData may then reposition it.
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/Rain"));
        weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
    }

    //雷の創造
    void CreateThunder()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/Thunder"));
        weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;

		// Thunder sets both the current and the default multiply colour to grey, so later resets
		// to the defaults keep the darker background.
		GameManager.GetInstance().addBGColor = GameManager.GetInstance().defaultAddBGColor = Color.black;
		GameManager.GetInstance().mulBGColor = GameManager.GetInstance().defaultMulBGColor = Color.gray;
    }

    //雪の創造
    void CreateSnow()
    {
        weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/Snow"));
        weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}

	//砂嵐の創造
	void CreateSandStorm()
	{
		weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/SandStorm"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}

	//なだらか雪の創造
	void CreateSnowSmall()
	{
		weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/SnowSmall"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}

	//吹雪
	void CreateSnowStorm()
	{
		weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/SnowStorm"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;

		// The snow storm uses an add colour of 21/255 and a multiply colour of 135/255 per
		// channel, and it also sets these as the defaults.
		GameManager.GetInstance().addBGColor = GameManager.GetInstance().defaultAddBGColor = new Color(21.0f/255.0f,21.0f/255.0f,21.0f/255.0f,1.0f);
		GameManager.GetInstance().mulBGColor = GameManager.GetInstance().defaultMulBGColor = new Color(135.0f/255.0f,135.0f/255.0f,135.0f/255.0f,1.0f);
	}

	//ダッシュスパーク
	void CreateSparks()
	{
		weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/Sparks"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}

	//ゼロの世界
	void CreateZeroWorld()
	{
		weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/WorldZero"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}

	//風の創造
	void CreateWind()
	{
		weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/Wind"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}

	//花火
	void CreateFireworks()
	{
		weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/FireworksField"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}

	//幽霊
	void CreateGhost()
	{
		weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/GhostSpirit"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}

	void Start()
	{
	}

	/// <summary>
	/// Tournament loop. Each round starts in STATE_INIT, loads that step's enemies, which leads to
	/// the battle scene, and waits in STATE_ENCOUNT. After the result panel closes,
	/// OnPvnInterrimReportClosed advances the step, and once the steps run out STATE_PVN_RESULT
	/// requests the final result.
	/// </summary>
	void updatePvn()
	{
		QuestStepData questStepData = GameManager.GetInstance().GetCurrentQuestStepData();
		switch( state )
		{
		case STATE_INIT:
			// When currentStep is out of range the state stays INIT and nothing happens until
			// something changes it.
			if( currentStep >= 0 && currentStep < questStepData.questStepList.Count ) {
				battleNum = currentStep;
				PlayersStatus.GetInstance().SetPvnBattleCnt(currentStep);
				PvnBattleManager.GetInstance().PrepareNextQuiz();
				currentQuestStep = (QuestStep)questStepData.questStepList[currentStep];
				
				AttachEnemyDataList( currentQuestStep.battleEnemyData.enemyDataList );
				PlayBGM_PVN();

				state = STATE_ENCOUNT;
			}
			break;

		case STATE_ENCOUNT:
			break;
		case STATE_RESULT:
			break;
		// Requests the final result once, moves to STATE_RESULT so the request is not repeated,
		// and removes the battle manager.
		case STATE_PVN_RESULT:
			state = STATE_RESULT;
			
			GameManager.GetInstance().RequestResult( DelegateRequestResult );
			Destroy( pvn ); pvn = null;
			break;
		}
	}

	//防衛戦アップデート
	void updateDefender()
	{
		QuestStepData questStepData = GameManager.GetInstance().GetCurrentQuestStepData();
		switch( state )
		{
		case STATE_INIT:
			// Replaces the fetched step data with a local one holding a single entry, so only
			// currentStep 0 passes the range check; the battle uses the two default enemy entries.
			questStepData = new QuestStepData();
			questStepData.questStepList.Add(new QuestStepData());
			if( currentStep >= 0 && currentStep < questStepData.questStepList.Count ) {
				battleNum = currentStep;
				
				AttachEnemyDataList( dummyEnemyDataList );
				
				state = STATE_ENCOUNT;
			}
			break;
			
		case STATE_ENCOUNT:
			break;

		// Requests the result once and stays in STATE_DESTROY so the request is not sent again.
		case STATE_RESULT:
			GameManager.GetInstance().RequestResult( DelegateRequestResult );
			state = STATE_DESTROY;
			break;

		case STATE_DESTROY:
			break;
		}
	}

	/// <summary>
	/// Plays the boss track for the last step and the battle track otherwise; does nothing when
	/// there is no step data.
	/// </summary>
	public void PlayBGM_PVN()
	{
		QuestStepData questStepData = GameManager.GetInstance().GetCurrentQuestStepData();
		if( questStepData == null )
		{
			return;
		}
		if( currentStep == questStepData.questStepList.Count - 1 )
		{
			SoundManager.GetInstance().Play( SoundManager.BGM.PvNBoss );
		}
		else
		{
			SoundManager.GetInstance().Play( SoundManager.BGM.PvNBattle );
		}
	}

	void SetupStageClear()
	{
		timeSpawn = 2;
		Utils.DeactivateChildren( logoClear, true );

		logoClear.GetComponent<Animation>().Play();
		state = STATE_RESULT;
		SoundManager.GetInstance().Play(SoundManager.JINGLE.QuestClear);
	}

	/// <summary>
	/// True only at exactly 100.
	/// </summary>
	bool IsStageClear()
	{
		return ( progress == 100 );
	}

	/// <summary>
	/// Queues the clear talk only when the quest has a non-empty talkText3.
	/// </summary>
	void SetStageClearTalk( QuestData questData )
	{
		if( questData.talkText3 != null && questData.talkText3.Length > 0 )
		{
			GameManager.GetInstance().SetStageClearTalk( questData.talkText3, questData.talkImg3 );
		}
	}

	/// <summary>
	/// Tournament and defender quests skip the field logic entirely. In normal quests each state
	/// does its work for this frame and may set the next state.
	/// </summary>
	void Update()
	{
		if(GameManager.GetInstance().IsTournament()) {
			updatePvn();
			return;
		}
		else if(GameManager.GetInstance().IsDefender()) {
			updateDefender();
			return;
		}
		QuestData questData         = GameManager.GetInstance().GetCurrentQuestData();
		QuestStepData questStepData = GameManager.GetInstance().GetCurrentQuestStepData();
		
		switch( state )
		{
			//初期化ステート
		case STATE_INIT:
			// INIT only moves to START, so START runs on the following frame.
			state = STATE_START;
			break;
			
			//プロローグ開始ステート(クエストオープンが入る処理なのでここでシーン切替後設定)
		case STATE_START:
			
			// Loads the first countdown before any talk, so progress starts from a full interval.
			progressTime = progressPace;
			
			// Only a fresh quest shows an opening talk. The state is suspended so no progress
			// passes while the talk is open, and the close callbacks restore the cat and move to
			// PROGRESS.
			if( progress == 0 ) 
			{
				state    = STATE_SUSPEND;// 時間を止める
				
				// イベントダイアログ対応
				Consts.TUTORIAL_ID tutorialId = PlayersStatus.GetInstance().GetTutorialId();
				int            areaId     = PlayersStatus.GetInstance().currentAreaId;
				// The area id is passed 0-based. An event file takes precedence over the quest's
				// own prologue text.
				string eventFileName = GameManager.GetInstance().GetEventFileNameQuestStart(areaId - 1, tutorialId, questData.id);
				if (!string.IsNullOrEmpty(eventFileName))
				{
					NekoManager.GetInstance().HideNekoAll();
					GenTalkObject();
					// The close callback first advances the tutorial id by one, and it enters
					// PROGRESS only after that call reports back.
					TalkManager.GetInstance().Open(eventFileName, gameObject, 
					                               ()=>{
						PlayersStatus.GetInstance().SetTutorialProgress(
							PlayersStatus.GetInstance().GetTutorialId() + 1, 0,
							()=>
							{
								NekoManager.GetInstance().ShowNekoMessage();
								if (NekoManager.GetInstance().IsModeNeko())
								{
									NekoManager.GetInstance().WizToNeko();
								}
								else
								{
									NekoManager.GetInstance().NekoToWiz();
								}
								state = STATE_PROGRESS;// プロローグ終了
							});
					}, true);
					// This break leaves the switch and skips the unconditional move to
					// STATE_PROGRESS below, so the state stays suspended until the callback runs.
					break;
				}

				if( questData.talkText1 != null && questData.talkText1.Length > 0 )
				{
					NekoManager.GetInstance().HideNekoAll();
					state    = STATE_SUSPEND; // 時間を止める
					ShowPrologue( questData.talkText1, questData.talkImg1, 
						()=>
						{
							NekoManager.GetInstance().ShowNekoMessage();
							if (NekoManager.GetInstance().IsModeNeko())
							{
								NekoManager.GetInstance().WizToNeko();
							}
							else
							{
								NekoManager.GetInstance().NekoToWiz();
							}
							state = STATE_PROGRESS; // プロローグ終了
						} );
					break;
				}
				// プロローグ無いならスルー
			}
			// Without an opening talk, or when progress is not 0, the quest starts moving at once.
			state = STATE_PROGRESS;
			break;
			
			//プログレスステート(クエスト内での進行処理)
		case STATE_PROGRESS:
			
			// At 100 the bar is filled, the clear logo and jingle play, the clear talk is queued,
			// and the quest waits two seconds in STATE_RESULT.
			if( IsStageClear() )
			{
				progressBar.transform.localScale = new Vector3( (progress/100.0f), 1, 1 );
				progressNumber.text = progress + "%";
				progressNumber.Commit();
				
				timeSpawn = 2;
				Utils.DeactivateChildren( logoClear, true );
				
				logoClear.GetComponent<Animation>().Play();
				state = STATE_RESULT;
				SoundManager.GetInstance().Play(SoundManager.JINGLE.QuestClear);
				
				SetStageClearTalk( questData );
				break;
			}
			
			SetNekoMessage();

			// プログレスタイム計算
			progressTime -= Time.deltaTime;
			
			// Each time the countdown drops below zero, progress rises by one percent and
			// encounted is cleared so the step check can run again. The countdown reloads to the
			// full pace instead of carrying the overshoot, so a long frame adds at most one
			// percent.
			if(progressTime<0) 
			{
				progress++;
				progressTime = progressPace;
				
				encounted = false;
				progressBar.transform.localScale = new Vector3( (progress/100.0f), 1, 1 );
				progressNumber.text = progress + "%";
				progressNumber.Commit();
			}
			
			
			if( !encounted ) 
			{
				// At 99 the boss sequence replaces the step check. The break leaves the whole
				// switch, so field movement stops from this frame on.
				if( progress == 99 )
				{
					// ボス戦か、ボスTalkイベントどっちか
					state = STATE_BOSS_ENCOUNT;
					
					// イベントダイアログ対応
					Consts.TUTORIAL_ID tutorialId = PlayersStatus.GetInstance().GetTutorialId();
					int            areaId     = PlayersStatus.GetInstance().currentAreaId;
					// A boss-before event file takes precedence over talkText2; with neither, the
					// boss starts at once. All three paths end in OnBossEncount.
					string eventFileName = GameManager.GetInstance().GetEventFileNameBossBefore(areaId - 1, tutorialId, questData.id);
					if (!string.IsNullOrEmpty(eventFileName))
					{
						GenTalkObject();
						TalkManager.GetInstance().Open(eventFileName, gameObject, 
						                               ()=>PlayersStatus.GetInstance().SetTutorialProgress(
						          						PlayersStatus.GetInstance().GetTutorialId() + 1, 0,
														OnBossEncount, true),
													   true);
					}
					else if( questData.talkText2 != null && questData.talkText2.Length > 0 )
					{
						NekoManager.GetInstance().HideNekoAll();
						ShowPrologue( questData.talkText2, questData.talkImg2, 
							()=>
							{
								NekoManager.GetInstance().ShowNekoMessage();
								if (NekoManager.GetInstance().IsModeNeko())
								{
									NekoManager.GetInstance().WizToNeko();
								}
								else
								{
									NekoManager.GetInstance().NekoToWiz();
								}
								OnBossEncount();
							} );
					}
					else // ボスTalkが無いならそのままボス処理にバイパスする
					{
						OnBossEncount();
					}
					break;
				}
				
				encounted = true;

				// Steps are spaced every 95/step percent (integer division), tested against
				// progress+1. With step 10, 95/10 = 9, so steps trigger at progress 8, 17, 26 …
				// 89. At 98 currentStep has reached 10, the count-1 guard fails, and 99 is left
				// for the boss. The last list entry is never triggered here.
				if( (progress+1) % (95/questData.step) == 0 && currentStep <  questStepData.questStepList.Count - 1) // E-85 (189/questData.step)から変更、99の時はボスステージに行くと決めれれいる為。
				{
					currentQuestStep = (QuestStep)questStepData.questStepList[currentStep];

					Debug.Log("currentStep:" + currentStep);
					Debug.Log("Progress:" + progress);
					Debug.Log("QuestStepType:" + currentQuestStep.type);
					// Battle steps start a screen transition. Card, crystal and money steps,
					// including their OX variants, all go to the treasure quiz. TYPE_NONE and any
					// other type do nothing.
					switch(currentQuestStep.type)
					{
					case QuestStep.TYPE_NONE:
						
						Debug.Log("Nothing");
						break;
						
					case QuestStep.TYPE_BATTLE:
						
						SetBattle();
						break;
						
					case QuestStep.TYPE_CARD:
						Debug.Log("Card!");
						SetTresure();
						break;
					case QuestStep.TYPE_CRYSTAL:
						SetTresure();
						Debug.Log("Crystal!");
						break;
						
					case QuestStep.TYPE_MONEY:
						SetTresure();
						Debug.Log("Money");
						break;
						
					case QuestStep.TYPE_CARD_OX:
					case QuestStep.TYPE_CRYSTAL_OX:
					case QuestStep.TYPE_MONEY_OX:
						SetTresure();
						Debug.Log("OX");
						break;
					}

					// The step index advances whatever the type, so each trigger uses up one list
					// entry.
					currentStep ++;
				}
			}

			// 地盤移動処理
			UpdateQuestMove();
			break;
			
		case STATE_ENCOUNT:
			break;
			
		case STATE_BOSS_ENCOUNT:
			break;
			
		case STATE_BOSS:
			// The cat is destroyed once, on the first frame in the boss state.
			if(IsNekoMessage) {
				IsNekoMessage = false;
				NekoManager.GetInstance().NekoDestroy();
			}
			break;
			
		case STATE_RESULT:
			// Counts down the two seconds set at the clear, or zero when a talk path set it, and
			// then requests the result exactly once.
			timeSpawn -= Time.deltaTime;
			if(timeSpawn<0) {
				GameManager.GetInstance().RequestResult( DelegateRequestResult );
				state = STATE_DESTROY;
			}
			break;
			
		case STATE_DESTROY:
			break;
			
		case STATE_SUSPEND:
			break;
			
		case STATE_TRESURE:
			
			TresureUpdate();
			break;
			
		case STATE_MENU:
			// A RetireMenu result of 1 retires and 0 returns to the saved state; any other value
			// keeps the menu open.
			int retireResult = retireMenu.GetComponent<RetireMenu>().CheckResult();
			if(retireResult == 1)
			{
				RetireQuest();
				state = STATE_RETIRE;
			}
			else if(retireResult == 0)
			{
				state = state_bk;
				Destroy( retireMenu );
				retireMenu = null; 
			}
			break;
		}
	}

	/// <summary>
	/// Scrolls the five segments and bobs the camera once per frame while the quest is in
	/// STATE_PROGRESS.
	/// </summary>
	private void UpdateQuestMove()
	{
		if( m_moveType == MoveType.NORMAL ||
		    m_moveType == MoveType.LONG )
		{
			for(int i = 0; i < fieldModel.Length; i++ ) 
			{
				// Level fields move toward the camera at 20 units per second.
				fieldModel[i].transform.localPosition -= Vector3.forward*Time.deltaTime*20;
			}
			
			for(int i = 0; i < fieldModel.Length; i++ ) 
			{
				// A segment that passes z -50 is moved ahead of its ring predecessor (index i-1,
				// with 0 wrapping to 4), which is the farthest one. For example, segment 0 crosses
				// -50 while segment 4 is near 190, so it jumps to about 250.
				if(fieldModel[i].transform.localPosition.z < -50) 
				{
					int j = i - 1;
					if(j<0) {
						j = fieldModel.Length-1;
					}
					
					if( m_moveType == MoveType.LONG )
					{
						fieldModel[i].transform.localPosition = new Vector3(0,0,fieldModel[j].transform.localPosition.z+120);
					}
					else
					{
						fieldModel[i].transform.localPosition = new Vector3(0,0,fieldModel[j].transform.localPosition.z+60);
					}
				}
			}
		}
		else // STAIR
		{
			for(int i = 0; i < fieldModel.Length; i++ ) 
			{
				// Each stair segment sinks 4 units per second and turns -16 degrees per second
				// about y.
				fieldModel[i].transform.localPosition += (Vector3.down*Time.deltaTime)*STAIR_MOVE_SPEED;
				Vector3 euler = fieldModel[i].transform.localRotation.eulerAngles;
				fieldModel[i].transform.localRotation =
					Quaternion.Euler( ( euler + new Vector3(0,STAIR_MOVE_ROT*Time.deltaTime,0) ) );
			}
			
			// 中景もやや回転させる。
			Vector3 euler_1 = m_middleGround.transform.localRotation.eulerAngles;
			m_middleGround.transform.localRotation =
				Quaternion.Euler( ( euler_1 + new Vector3(0,STAIR_MG_MOVE_ROT*Time.deltaTime,0) ) );
			
			for(int i = 0; i < fieldModel.Length; i++ ) 
			{
				// A segment below -180, two heights down, is moved one height above its
				// predecessor. For example, segment 0 starts at -90 and reaches -180 after 22.5 s,
				// when segment 4 is at 180, so it lands at 270.
				if(fieldModel[i].transform.localPosition.y < -(STAIR_HEIGHT*2.0f) ) 
				{
					int j = i - 1;
					if(j<0) {
						j = fieldModel.Length-1;
					}
					fieldModel[i].transform.localPosition = new Vector3(0,fieldModel[j].transform.localPosition.y+STAIR_HEIGHT,0);
				}
			}
		}
		
		//カメラのアップダウンを上塔とそれ以外で分岐
		if( m_moveType != MoveType.UPPER && m_isCameraWalk )
		{
			// When the phase reaches 360 it is replaced by 360 minus itself, which gives a value
			// at or just below zero; for example, 360.4 becomes -0.4.
			walkTimeNow += Time.deltaTime*WALK_TIME_RATE;
			
			if(walkTimeNow>=360) {
				walkTimeNow = 360 - walkTimeNow;
			} 
			
			// The offset is added to the current camera height each frame rather than set as an
			// absolute height.
			GameManager.GetInstance().BattleCamera.gameObject.transform.position += Vector3.up*(WALK_RATE_Y*Mathf.Sin(walkTimeNow));
		}
	}

	/// <summary>
	/// Boss entry: takes the last step as the boss, starts the texture transition after 3 seconds,
	/// shows the boss effect, and enters STATE_BOSS after the same 3 seconds. The transition's
	/// completion attaches the boss enemies and so loads the battle scene.
	/// </summary>
	private void OnBossEncount()
	{
		Debug.Log("Boss");

		isChanged = false;
		QuestStepData questStepData = GameManager.GetInstance().GetCurrentQuestStepData();
		currentQuestStep = (QuestStep)questStepData.questStepList[questStepData.questStepList.Count-1];
		SetVortex(3);

		bossEncountEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/boss"));
		bossEncountEffect.transform.parent = this.transform;

		// On stair fields the effect is placed in front of the rotated camera, faces it and is
		// drawn at half width and height; on other fields it sits at a fixed point.
		if( m_moveType == MoveType.UPPER )
		{
			Vector3 bossObjLocalPos = new Vector3( 0.0f, -3.0f, 5.0f );
			bossObjLocalPos = GameManager.GetInstance().BattleCamera.transform.localRotation * bossObjLocalPos;
			bossEncountEffect.transform.position = GameManager.GetInstance().BattleCamera.transform.position + bossObjLocalPos + new Vector3( 0.0f, 3.0f, 0.0f );
			bossEncountEffect.transform.localRotation = GameManager.GetInstance().BattleCamera.transform.localRotation;
			bossEncountEffect.transform.localScale = new Vector3( 0.5f,0.5f,1.0f );
		}
		else
		{
			bossEncountEffect.transform.position = new Vector3(0,-2,WALK_TIME_RATE);
		}

		StartCoroutine(WaitTimeSpawn(3.0f, ()=>{
			state = STATE_BOSS;
		}));

		QuestData questData = GameManager.GetInstance().GetCurrentQuestData();
		SoundManager.GetInstance().Play( m_bossBGM );
	}

	/// <summary>
	/// Waits the given number of seconds and then calls the handler, if one was given.
	/// </summary>
	IEnumerator WaitTimeSpawn(float sec, System.Action onCompleteHandle)
	{
		yield return new WaitForSeconds(sec);
		if(onCompleteHandle != null) onCompleteHandle();
	}
	
	public void SetNekoMessage()
	{
		QuestData questData = GameManager.GetInstance().GetCurrentQuestData();
		if(IsNekoMessage) {
			// From EVENT_WIZ_CAT onward (NekoManager's cat mode), quest messages appear at their set
			// percentages. Earlier tutorial stages use the progress-driven default talk.
			if(PlayersStatus.GetInstance().GetTutorialId() >= Consts.TUTORIAL_ID.EVENT_WIZ_CAT) {
				// Called on every STATE_PROGRESS frame, so each message call repeats for as long
				// as progress equals its configured percentage.
				if(progress == questData.progressMsg1) {
					PlayersStatus.GetInstance().SetWizMessageDump(questData.msg1);
					NekoManager.GetInstance().setNekoMessage(questData.msg1,0, 0);
				}
				if(progress == questData.progressMsg2) {
					PlayersStatus.GetInstance().SetWizMessageDump(questData.msg2);
					NekoManager.GetInstance().setNekoMessage(questData.msg2,0, 0);
				}
			} else {//SHOP_00までは既存の会話を出す
				QuestData _questData = GameManager.GetInstance().GetCurrentQuestData();
				NekoManager.GetInstance().setNekoMessage(string.Empty,progress, _questData.id);
			}
		}
	}

	/// <summary>
	/// Records a loss of the given type and asks GameManager for the result, whose callback
	/// switches to the result scene.
	/// </summary>
	public void RequestLoseResult(LoseType type)
	{
		SetResultType(QuestResult.Lose, type);
		GameManager.GetInstance().RequestResult( DelegateRequestResult );
	}
	
	/// <summary>
	/// The result code is ignored, and the result scene is loaded in every case.
	/// </summary>
	private void DelegateRequestResult( int _result )
	{
		GameManager.GetInstance().ChangeScene( GameManager.SceneState.RESULT );
	}
	
	/// <summary>
	/// Starts the screen transition into a battle; tournament mode shows none. A positive delay
	/// always uses the cloud texture wipe. Otherwise event quests get BlockFade, and other quests
	/// pick Vortex or WaveV at random, since Random.Range with int bounds 0 and 2 returns 0 or 1.
	/// </summary>
	private void SetVortex( float delay )
	{
		// GameModeによって表示を分ける
		if( GameManager.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN )
		{
			return;
		}

		TransitionType type = TransitionType.Vortex;

		if( delay > 0.0f )
		{
			type = TransitionType.Tex;
		}
		else
		{
			if( GameManager.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.EVENT )
			{
				type = TransitionType.BlockFade;
			}
			else
			{
				switch( UnityEngine.Random.Range(0, 2) )
				{
				case 0:
					type = TransitionType.Vortex;
					break;
				case 1:
					type = TransitionType.WaveV;
					break;
				}
			}
		}
		
		string updateFunctionName = null;
		string completeFunctionName = null;
		iTween.EaseType easeType = iTween.EaseType.easeInBack;
		
		float angle = 1.0f;
		
		if( type == TransitionType.Vortex )
		{
			// Vortex tweens run from 0 to 400, and the update callback attaches the enemies once
			// the value passes 300, before the tween ends.
			GameManager.GetInstance().BattleCamera.gameObject.AddComponent<VortexEffect>();
			VortexEffect vortexEffect = GameManager.GetInstance().BattleCamera.gameObject.GetComponent<VortexEffect>();
			vortexEffect.enabled = true;
			vortexEffect.angle = 0.0f;
			vortexEffect.radius.x = 0.7f; 
			vortexEffect.radius.y = 0.7f; 
			vortexEffect.shader   = ImageEffect_Vortex;

			updateFunctionName = "OnVortexUpdate";
			completeFunctionName = "OnTwirlComplete";
			angle = 400.0f;
		}
		else if( type == TransitionType.FishEye )
		{
			GameManager.GetInstance().BattleCamera.gameObject.AddComponent<Fisheye>();
			Fisheye vortexEffect = GameManager.GetInstance().BattleCamera.gameObject.GetComponent<Fisheye>();
			vortexEffect.fishEyeShader   = ImageEffect_FishEye;
			vortexEffect.enabled = true;

			updateFunctionName = "OnFishEyeUpdate";
			completeFunctionName = "OnTwirlComplete";
			easeType = iTween.EaseType.easeInExpo;
			angle = 400.0f;
		}
		else
		{
			// Shader-based transitions keep angle at 1, so the effect's progress runs from 0 to 1;
			// the enemies are attached only in the completion callback.
			GameManager.GetInstance().BattleCamera.gameObject.AddComponent<EncountEffect>();
			EncountEffect encountEffect =  GameManager.GetInstance().BattleCamera.gameObject.GetComponent<EncountEffect>();
			
			updateFunctionName = "OnEncountUpdate";
			completeFunctionName = "OnEncountComplete";
			encountEffect.progress = 0.0f;

			switch( type )
			{
			case TransitionType.WaveV:
				encountEffect.shader = ImageEffect_Common[0];
				easeType = iTween.EaseType.easeInExpo;
				break;
			case TransitionType.BlockFade:
				encountEffect.shader = ImageEffect_Common[1];
				easeType = iTween.EaseType.easeOutQuart;
				break;
			case TransitionType.Tex:
				encountEffect.shader = ImageEffect_Common[2];
				encountEffect.transitionTex = (Texture2D)Resources.Load("Prefabs/Quest/kumo");
				Debug.Log(encountEffect.transitionTex.name);
				easeType = iTween.EaseType.linear;
				break;
			}
			
		}
		

		isChanged = false;
		if( updateFunctionName != null && completeFunctionName != null )
		{
			// iTween calls the update and completion methods by name on this object, so renaming
			// them breaks the transition. The tween lasts 1.5 seconds after the delay.
			iTween.ValueTo(gameObject, iTween.Hash( "from", 0.0f, "to", angle, "time", 1.5f, "delay", delay, "onupdate", updateFunctionName, "oncomplete", completeFunctionName, "easetype", easeType ));
		}
	}

	/// <summary>
	/// Turns the vortex by the tween value; once the value passes 300 of the 400, it attaches the
	/// enemies, with isChanged making that happen only once.
	/// </summary>
	private void OnVortexUpdate( float param )
	{
		VortexEffect vortexEffect = GameManager.GetInstance().BattleCamera.gameObject.GetComponent<VortexEffect>();
		if( vortexEffect != null )
		{
			vortexEffect.angle = param;
		}
		else
		{
			Debug.LogError("Error!");
		}

		if( !isChanged )
		{
			if( param > 300 )
			{
				isChanged = true;
				AttachEnemyDataList( currentQuestStep.battleEnemyData.enemyDataList );
			}
		}
	}
	
	private void OnFishEyeUpdate( float param )
	{
		// The strength grows with the tween value: at 400, x reaches 2 and y reaches 4.
		GameManager.GetInstance().BattleCamera.gameObject.GetComponent<Fisheye>().strengthX = param/200.0f;
		GameManager.GetInstance().BattleCamera.gameObject.GetComponent<Fisheye>().strengthY = param/100.0f;
		
		if( !isChanged )
		{
			if( param > 300 )
			{
				isChanged = true;
				AttachEnemyDataList( currentQuestStep.battleEnemyData.enemyDataList );
			}
		}
	}
	
	/// <summary>
	/// Completion target for the Vortex and FishEye tweens; their enemies were already attached by
	/// the update callbacks.
	/// </summary>
	private void OnTwirlComplete()
	{
	}
	
	private void OnEncountUpdate( float param )
	{
		GameManager.GetInstance().BattleCamera.gameObject.GetComponent<EncountEffect>().progress = param;
	}
	
	/// <summary>
	/// Attaches the enemies after the tween ends and sets isChanged as the update callbacks do.
	/// </summary>
	private void OnEncountComplete()
	{
		isChanged = true;
		AttachEnemyDataList( currentQuestStep.battleEnemyData.enemyDataList );
	}
	
	/// <summary>
	/// Called from the step check: starts a random transition, leaves STATE_PROGRESS so progress
	/// stops, records the battle count and plays the field's battle music.
	/// </summary>
	private void SetBattle()
	{
		SetVortex(0);
		state = STATE_ENCOUNT;
		PlayersStatus.GetInstance().SetPvnBattleCnt(battleNum);
		battleNum++;
		SoundManager.GetInstance().Play( m_battleBGM );
	}

	public enum TransitionType : int
	{
		Vortex = 0,
		FishEye,
		WaveV,
		BlockFade,
		Tex,
		Max
	};
	
	/// <summary>
	/// Drives one treasure step frame by frame; each timed sub-state counts timeSpawn down and
	/// moves on when it drops below zero. Success and failure both end in STATE_PROGRESS with
	/// progress one higher.
	/// </summary>
	private void TresureUpdate()
	{
		switch(subState) 
		{
		case TRESURE_INIT:
			
			m_treasureRot = 0;
			
			effect = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/TresureEffect"));
			effect.transform.parent = GameManager.GetInstance().transform;

			// On stair fields positions are worked out in camera space and rotated by the camera,
			// so the effect appears in front of the tilted view.
			if( m_moveType == MoveType.UPPER )
			{
				Vector3 tresureEffectLocalPos = new Vector3( 0.0f, 1.0f, 5.0f );
				Quaternion cameraRot = GameManager.GetInstance().BattleCamera.transform.localRotation;
				tresureEffectLocalPos = cameraRot * tresureEffectLocalPos;
				effect.transform.position = GameManager.GetInstance().BattleCamera.transform.position + tresureEffectLocalPos;
				effect.transform.localRotation = GameManager.GetInstance().BattleCamera.transform.localRotation;
			}
			else
			{
				effect.transform.position = new Vector3(GameManager.GetInstance().BattleCamera.transform.position.x,
					GameManager.GetInstance().BattleCamera.transform.position.y,
				    GameManager.GetInstance().BattleCamera.transform.position.z+5);
			}
			timeSpawn = 0.3f;
			subState ++;
			break;
			
		case TRESURE_EFFECT:
			
			timeSpawn -= Time.deltaTime;
			
			if(timeSpawn < 0) {
				
				float moveY = -6.0f; // -10 なら完全非表示
				
				// The box drops by moveY over 0.5 s: 6 units on level fields, and 7 on stair
				// fields, where it is also larger.
				treasureBox = (GameObject)Instantiate(Resources.Load("Models/Quest/TreasureBox"));
				treasureBox.transform.parent = GameManager.GetInstance().transform;

				if( m_moveType == MoveType.UPPER )
				{
					Vector3 tresureBoxLocalPos = new Vector3( 0.0f, 1.0f, 28.6f );
					Quaternion cameraRot = GameManager.GetInstance().BattleCamera.transform.localRotation;
					treasureBox.transform.localScale = new Vector3( 7.0f, 7.0f, 7.0f );
					tresureBoxLocalPos = cameraRot * tresureBoxLocalPos;
					treasureBox.transform.position = GameManager.GetInstance().BattleCamera.transform.position + tresureBoxLocalPos;
					treasureBox.transform.localRotation = GameManager.GetInstance().BattleCamera.transform.localRotation;
					moveY = -7.0f;
				}
				else
				{
					treasureBox.transform.localScale = new Vector3( 5.0f, 5.0f, 5.0f );
					treasureBox.transform.position = new Vector3( GameManager.GetInstance().BattleCamera.transform.position.x,GameManager.GetInstance().BattleCamera.transform.position.y,GameManager.GetInstance().BattleCamera.transform.position.z+20);
				}

				// 初出
				SoundManager.GetInstance().Play(SoundManager.SE.Treasure_Appear);
				iTween.MoveBy(treasureBox.gameObject, 
				              iTween.Hash("y", moveY, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));
				
				timeSpawn = 0.5f; // リザルト成功（少し遅らせる）演出表示まで
				subState++;
			}
			break;
			
		case TRESURE_FALLDOWN:
			
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0){
				// Goes straight to PRE_QUIZ, which sets up the quiz.
				subState = TRESURE_PRE_QUIZ;
			}
			break;
			
		case TRESURE_PRE_QUIZ:

			// Hides the info bar and the cat, tilts the camera to 40 degrees (34.5 on stairs) over
			// 0.3 s, and starts a sort quiz built from the step's type and quiz data.
			Utils.DeactivateChildren( info, false );
			Utils.DeactivateChildren( cat, false );
			
			// This local belongs to the whole switch block; TRESURE_QUIZ assigns it before using
			// it.
			float angle = 40;
			if( m_moveType == MoveType.UPPER ) angle = 34.5f;
			iTween.ValueTo(gameObject, iTween.Hash( "from", m_treasureRot, "to", angle, "time", 0.3f, "onupdate", "OnBattleCameraUpdateXRot" ));
			
			sortQuiz = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/SortQuiz"));
			sortQuiz.transform.parent = transform;
			sortQuiz.transform.localPosition = Vector3.zero;
			
			SortQuizManager.GetInstance().Init(currentQuestStep.type);
			SortQuizManager.GetInstance().SetSortQuizInf(currentQuestStep.treasureQuizData);
			subState = TRESURE_QUIZ;
			break;
			
		case TRESURE_QUIZ:
			// Waits until the quiz reports it has finished; isCollect then decides between opening
			// the box and failing.
			if(SortQuizManager.GetInstance().state == SortQuizManager.STATE_FINISH) 
			{
				if( SortQuizManager.GetInstance().isCollect ) 
				{
					angle = 20;
					subState = TRESURE_SUCCESS;
					Destroy( sortQuiz ); sortQuiz = null;

					if( m_moveType == MoveType.UPPER ) 
					{
						angle = WALK_TIME_RATE;
					}
					
					// 成功 入力
					iTween.ValueTo(gameObject, iTween.Hash( "from", m_treasureRot, "to", angle, "time", 0.5f, "onupdate", "OnBattleCameraUpdateXRot" ));

					timeSpawn = 0.5f; // リザルト成功（少し遅らせる）演出表示まで
					// The box plays its OUT clip during the 0.5 s countdown.
					treasureBox.GetComponent<Animation>().Play("OUT");
				} 
				else 
				{
					subState = TRESURE_FAILD;
				}
			}
			break;
			
		case TRESURE_SUCCESS:
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0) {
				// Grants the step's reward by type and value, then shows the item on top of the
				// box for 2 seconds.
				DropManager.GetInstance().SetDropItem(currentQuestStep.type, currentQuestStep.val);				
				subState = TRESURE_GET;
				timeSpawn = 2;
				SoundManager.GetInstance().Play(SoundManager.SE.Treasure_Open);				
				treasureItem = (GameObject)Instantiate(Resources.Load("Models/Quest/TreasureItem"));
				treasureItem.transform.parent = treasureBox.transform;
				treasureItem.transform.localPosition = new Vector3(0,0.5f,0);
				treasureItem.transform.localScale = new Vector3(0.08f,0.08f,0.08f);
				treasureItem.GetComponent<TreasureItem>().SetType(currentQuestStep.type);
			}
			break;
		// Failure gives no reward and cleans up in the same frame, with a slower 1-second camera
		// return.
		case TRESURE_FAILD:
			// モブっぽさを下げる為移動を一瞬で。
			state = STATE_PROGRESS;
			progress ++;
			
			Utils.DeactivateChildren( info, true );
			Utils.DeactivateChildren( cat, true );
			
			Destroy( sortQuiz ); sortQuiz = null;
			
			GameObject tItem = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/Death"));
			tItem.transform.position = treasureBox.transform.position;
			SoundManager.GetInstance().Play(SoundManager.SE.Kill);
			
			DestroyTreasureBox();

			iTween.ValueTo(gameObject, iTween.Hash( "from", m_treasureRot, "to", (float)(0), "time", 1.0f, "onupdate", "OnBattleCameraUpdateXRot" ));
			break;
			
		// After the 2 seconds the camera tilts back to level and the box is removed with a death
		// effect.
		case TRESURE_GET:
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0) {
				iTween.ValueTo(gameObject, iTween.Hash( "from", m_treasureRot, "to", (float)(0), "time", 0.5f, "onupdate", "OnBattleCameraUpdateXRot" ));
				
				state = STATE_PROGRESS;
				progress ++;
				
				Utils.DeactivateChildren( info, true );
				Utils.DeactivateChildren( cat, true );
				
				GameObject tItemA = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/Death"));
				tItemA.transform.position = treasureBox.transform.position;
				SoundManager.GetInstance().Play(SoundManager.SE.Kill);
				
				DestroyTreasureBox();
			}
			break;
		}
	}
	
	/// <summary>
	/// The camera rotation is the mode's base rotation followed by a pitch of val degrees about x.
	/// The value is stored so the next tween starts from it.
	/// </summary>
	private void OnBattleCameraUpdateXRot( float val )
	{
		Quaternion baseEuler;
		if( m_moveType == MoveType.UPPER )
		{
			baseEuler = Quaternion.Euler( m_upperCameraEuler );
		}
		else
		{
			baseEuler = Quaternion.identity;
		}

		Quaternion additiveEuler = Quaternion.AngleAxis(val, new Vector3(1.0f, 0.0f, 0.0f));
		m_treasureRot = val;
		GameManager.GetInstance().BattleCamera.transform.rotation = baseEuler * additiveEuler;
	}
	
	private void OnJumpComplete()
	{
		iTween.MoveTo(GameManager.GetInstance().gameObject,iTween.Hash("y", 0, "time", 0.25f,"easetype", iTween.EaseType.linear,
			"oncomplete", "OnJumpComplete", "oncompletetarget", this.gameObject));
	}
	
	/// <summary>
	/// Starts the treasure sequence at TRESURE_INIT on the next Update.
	/// </summary>
	private void SetTresure()
	{
		state = STATE_TRESURE;
		subState = 0;
	}
	
	public void DestroyTreasureBox()
	{	

		if(treasureBox)
		{	

			Destroy(treasureBox); treasureBox = null;

		}
	}
	
	// カメラに追加されているイメージエフェクトを破棄します
	private void DestroyScreenEffect()
	{
		// Returns early when GameManager or its camera is already gone during teardown.
		if( EL_Singleton<GameManager>.GetInstance() == null )
			return;

		Camera camera = EL_Singleton<GameManager>.GetInstance().BattleCamera;

		if( camera != null )
		{
			Destroy( camera.gameObject.GetComponent<VortexEffect>() );
			Destroy( camera.gameObject.GetComponent<Fisheye>() );
			Destroy( camera.gameObject.GetComponent<EncountEffect>() );
		}
		else
		{
			Debug.Log( "Ignore Destroy of ScreenEffect. Because Already Destroyed to Camera." );
		}
	}
	
	/// <summary>
	/// Hides the quest field while another scene is in front of it; Resume undoes this. The
	/// 2000-unit x shift is relative, so each Suspend must be paired with one Resume. In
	/// tournaments only the result panel is removed.
	/// </summary>
	public void Suspend()
	{
		// もしPVNの場合、リザルトを殺す
		if(GameManager.GetInstance().IsTournament())	
		{
			Destroy(pvnResult);
			pvnResult = null;
			return;
		}
		
		DestroyScreenEffect();
		if(bossEncountEffect) {
			Destroy( bossEncountEffect );
			bossEncountEffect = null;
		}
		
		iTween.Stop( gameObject );
		
		for(int i = 0; i < fieldModel.Length; i++ ) {
			fieldModel[i].transform.localPosition += Vector3.right*2000;
		}
		
		fogBk = RenderSettings.fog;
		RenderSettings.fog = false;
	}

	/// <summary>
	/// Puts the tournament in STATE_RESULT and opens the final panel after the last step and an
	/// interim panel otherwise; closing either one calls OnPvnInterrimReportClosed.
	/// </summary>
	public void SetupPvnResult()
	{
		QuestStepData questStepData = GameManager.GetInstance().GetCurrentQuestStepData();
		state = STATE_RESULT;
		pvnResult = (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/PvnResult" ) );
		pvnResult.transform.parent = GameManager.GetInstance().GuiManager.transform;
		pvnResult.transform.localPosition = Vector3.zero;
		if( currentStep == questStepData.questStepList.Count-1 )
		{
			pvnResult.GetComponent<PvnResult>().Open( PvnResult.TYPE.FINAL, OnPvnInterrimReportClosed );
		}
		else
		{
			pvnResult.GetComponent<PvnResult>().Open( PvnResult.TYPE.INTERRIM, OnPvnInterrimReportClosed );
		}
		PlayBGM_PVN();
	}
	
	//処理再起動
	public void Resume()
	{
		// Restores the camera for the movement type, the fog and the field position, then chooses
		// what follows based on the state the quest was in when it left.
		GameManager     gMan       = GameManager.GetInstance();
		QuestData questData = gMan.GetCurrentQuestData();

		if(gMan.IsTournament())
		{
			// A resumed tournament updates rival scores and the battle manager, then shows the
			// round's result panel.
			EL_Singleton<PvnBattleManager>.GetInstance().AddRivalsScore();

			EL_Singleton<PvnBattleManager>.GetInstance().SetState(3);
			EL_Singleton<PvnBattleManager>.GetInstance().SetAnsweredAll();
			EL_Singleton<PvnBattleManager>.GetInstance().SetStartPosition();
			SetupPvnResult();
			return;
		}
		else if(gMan.IsDefender())
		{
			return;
		}
		
		if( m_moveType == MoveType.UPPER )
		{
			SetUpperCamera();
		}
		else
		{
			SetDefaultCamera();
		}

		Utils.DeactivateChildren( logoClear, false );
		RenderSettings.fog = fogBk;
		
		for(int i = 0; i < fieldModel.Length; i++ ) {
			fieldModel[i].gameObject.SetActive(true);
			fieldModel[i].transform.localPosition += Vector3.left*2000;
		}

		// イベントボス：クリア後の会話 or 通常ボス：戦闘前会話
		if (state == STATE_EVENT_BOSS_BATTLE)
		{
			// After the tutorial event boss battle, the closing talk and the tutorial advance lead
			// to STATE_RESULT with no wait.
			GenTalkObject();
			state = STATE_EVENT_BOSS_AFTER;
			TalkManager.GetInstance().Open("event_boss_after_battle", gameObject,
				()=>{
					PlayersStatus.GetInstance().SetTutorialProgress(
						PlayersStatus.GetInstance().GetTutorialId() + 1, 0,
						()=>{
							state = STATE_RESULT;
							timeSpawn = 0.0f;
						});
				}, true);
			return;
		}
		else if (state == STATE_BOSS)
		{
			// イベントダイアログ対応
			Consts.TUTORIAL_ID	tutorialId	= PlayersStatus.GetInstance().GetTutorialId();
			int				areaId		= PlayersStatus.GetInstance().currentAreaId;
			string			eventFileName = GameManager.GetInstance().GetEventFileNameBossAfter(areaId - 1, tutorialId, questData.id);
			// Quest id 10 at the EVENT_BOSS_BATTLE tutorial stage adds an event battle after the
			// boss: a talk, then a request for the tutorial boss enemy, which leads through
			// DelegateTutorialBossEnemy to the battle scene.
			if (questData.id == 10 && tutorialId == Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE)
			{
				state = STATE_EVENT_BOSS_BEFORE;
				GenTalkObject();
				TalkManager.GetInstance().Open("event_boss_battle",gameObject,
					()=>{
						state = STATE_EVENT_BOSS_CONNECT;
						connectMode = CONNECT_MODE.TUTORIAL_BOSS;
						NetworkRequestManager.GetInstance().requestTutorialBossEnemy(DelegateTutorialBossEnemy);
					},true);
				return;
			}
			else if (!string.IsNullOrEmpty(eventFileName))
			{
				// With a boss-after event file, the result follows the tutorial advance with no
				// wait.
				state = STATE_TALK_BOSS_AFTER;
				GenTalkObject();
				TalkManager.GetInstance().Open(eventFileName, gameObject, 
				                               ()=>PlayersStatus.GetInstance().SetTutorialProgress(
					PlayersStatus.GetInstance().GetTutorialId() + 1, 0,
					()=>{
						state = STATE_RESULT;
						timeSpawn = 0.0f;
					}),
				                               true);
				return;
			} 
			else if( questData.talkText4 != null && questData.talkText4.Length > 0 )
			{
				// The talkText4 path and the plain path both move progress from 99 to 100. The
				// plain path then reaches the clear sequence on the next STATE_PROGRESS frame.
				progress++;
				ShowPrologue( questData.talkText4, questData.talkImg4, 
					()=>{
					    SetStageClearTalk( questData );
						state    = STATE_RESULT;
						timeSpawn = 0.0f;
					} );
				return;
			}
			else
			{
				progress++;
			}
		}
		// Returns from normal battles end here: progress resumes and the quest's own music plays
		// again.
		state    = STATE_PROGRESS;
		
		// BGM
		//BGMは初期設定状態に戻す
		QuestData _questData = GameManager.GetInstance().GetCurrentQuestData();
		SoundManager.GetInstance().Play((SoundManager.BGM)_questData.bgmId);
	}
	
	/// <summary>
	/// Data half of the enemy join; a negative result opens the retry dialog instead of continuing.
	/// </summary>
	private void DelegateSetBattleEnemyData(int result, int imageSizeType)
	{
		if (result < 0)
		{
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(result);
			return;
		}
		
		isEnemyDataAttached = true;
		if (isEnemyImageAttached)
		{
			EnemyAttached();
		}
	}

	/// <summary>
	/// Second stage of the event boss connection: after the big deck images load, it requests the
	/// small ones.
	/// </summary>
	public void OnUserDeckImageBigComplete(int result)
	{
		Debug.Log("SMALL_IMAGEDELEGATE HANDLING: " + result);
		
		if (result < 0)
		{
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(result);
			return;
		}
		
		connectMode = CONNECT_MODE.TEX_SMALL;
		NetworkRequestManager.GetInstance().requestUserDeckImageSmall(GameManager.GetInstance().GetEventUserDeckDataList(), OnEventUserDeckImageSmallComplete);
	}
	
	/// <summary>
	/// Last stage of the event boss connection: loads the battle scene and marks the state so
	/// Resume can recognise the event boss battle.
	/// </summary>
	public void OnEventUserDeckImageSmallComplete(int result)
	{
		Debug.Log("BIG_IMAGEDELEGATE HANDLING: " + result);
		
		if (result < 0)
		{
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(result);
			return;
		}
		
		GameManager.GetInstance().ChangeScene(GameManager.SceneState.BATTLE);
		state = STATE_EVENT_BOSS_BATTLE;
	}
	
	/// <summary>
	/// Stores the event deck and enters CONNECT2, so EnemyAttached continues with deck image
	/// downloads instead of loading the battle at once.
	/// </summary>
	private void DelegateTutorialBossEnemy(int result, ArrayList userCardDataList, BattleEnemyData battleEnemyData)
	{
		if (result < 0)
		{
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(result);
			return;
		}
		
		GameManager.GetInstance().SetEventUserDeckDataList(userCardDataList);
		
		state = STATE_EVENT_BOSS_CONNECT2;
		AttachEnemyDataList(battleEnemyData.enemyDataList);
	}
	
	/// <summary>
	/// Spawns a talk object under this manager at z -410; in every use here it is followed by a
	/// TalkManager.Open call.
	/// </summary>
	private void GenTalkObject()
	{
		GameObject talkObj = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
		talkObj.transform.parent = transform;
		talkObj.transform.position = new Vector3(transform.position.x,transform.position.y, -410);
	}


	/// <summary>
	/// Called when a tournament result panel closes: moves on to the next round, or to the final
	/// result after the last one.
	/// </summary>
	private void OnPvnInterrimReportClosed()
	{
		QuestStepData questStepData = GameManager.GetInstance().GetCurrentQuestStepData();
		state = STATE_INIT;
		currentStep++;
		if( currentStep >= questStepData.questStepList.Count )
		{
			state = STATE_PVN_RESULT;
		}
	}

	/// <summary>
	/// Menu button handler. During the treasure quiz the press is passed to the quiz. During
	/// progress it opens the retire menu and saves the current state. In other states it does
	/// nothing.
	/// </summary>
	private void OnMenuPressed( EX2D_Button button )
	{
		if( state == STATE_TRESURE ) 
		{
			if(subState == TRESURE_QUIZ) 
			{
				SortQuizManager.GetInstance().OnMenuPressed();
			}
		} 
		else if( state == STATE_PROGRESS)
		{
			state_bk = state;
			state = STATE_MENU;
			retireMenu = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetireMenu"));
			retireMenu.transform.parent = this.transform;
			retireMenu.transform.localPosition = new Vector3(0.0f,0.0f,-200.0f);
			retireMenu.GetComponent<RetireMenu>().Init();
		}
	}

	/// <summary>
	/// Clears the join flags, stores the enemies on GameManager and asks BattleDataManager for data
	/// and images; both callbacks must succeed before EnemyAttached continues.
	/// </summary>
	private void AttachEnemyDataList( ArrayList _list )
	{
		isEnemyDataAttached = false;
		isEnemyImageAttached = false;
		isEnemyAttached = false;
		GameManager.GetInstance().SetCurrentEnemyDataList( _list );
		connectMode = CONNECT_MODE.TEX_ENEMY;
		BattleDataManager.GetInstance().setBattleEnemyData( GameManager.GetInstance().GetCurrentEnemyDataList(), DelegateSetBattleEnemyData, DelegateEnemyImage );
	}

	/// <summary>
	/// Image half of the enemy join; like the data callback, it continues only when the other half
	/// has already arrived.
	/// </summary>
	private void DelegateEnemyImage( int result )
	{
		Debug.Log( "BIG_IMAGEDELEGATE HANDLING: " + result );
		if (result < 0)
		{
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(result);
			return;
		}

		isEnemyImageAttached = true;
		if (isEnemyDataAttached)
		{
			EnemyAttached();
		}
	}

	/// <summary>
	/// Runs once per attach. In the event boss flow it goes on to the deck image downloads;
	/// otherwise it loads the battle scene.
	/// </summary>
	private void EnemyAttached()
	{
		if (isEnemyAttached)
		{
			return;
		}
		isEnemyAttached = true;
		if (state == STATE_EVENT_BOSS_CONNECT2)
		{
			connectMode = CONNECT_MODE.TEX_BIG;
			NetworkRequestManager.GetInstance().requestUserDeckImageBig(GameManager.GetInstance().GetEventUserDeckDataList(), OnUserDeckImageBigComplete);
		}
		else
		{
			GameManager.GetInstance().ChangeScene( GameManager.SceneState.BATTLE );
		}
	}
	
	/// <summary>
	/// Skips empty slots, so it also works before SetQuestData has filled the array.
	/// </summary>
	public void SetActive_FieldModel( bool is_active )
	{
		for(int i = 0; i < fieldModel.Length; i++ )
		{
			if( fieldModel[i] != null )
			{
				fieldModel[i].gameObject.SetActive(is_active);
			}
		}
	}

    /// <summary>
    /// Clears buffs on both sides and the stage id, then reports a failed run for the current quest
    /// mode; the callback then leaves the quest scene.
    /// </summary>
    public void RetireQuest()
    {
        if ( EL_Singleton<DeckManager>.GetInstance() != null )
            EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();

        if ( EL_Singleton<EnemyManager>.GetInstance() != null )
        {
            EL_Singleton<EnemyManager>.GetInstance().DestroyBuffAll();
            EL_Singleton<PlayersStatus>.GetInstance().ClearEnemyBuffData();
        }

		// 特殊な地形のときの持ってくるので予めクリアしておく
		EL_Singleton<PlayersStatus>.GetInstance().SetStageId(-1);

        // connectMode is set before sending, so a failed send can be resent from the error dialog.
        connectMode = CONNECT_MODE.RETIRE;
        switch (GameManager.GetInstance().GetQuestMode())
        {
		default:
			NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, PlayersStatus.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
			break;
        case GameManager.QUEST_MODE.PVN:
            NetworkRequestManager.GetInstance().requestPvnLogSendResult(false, PlayersStatus.GetInstance().quizLog, string.Empty, string.Empty, new ArrayList(0), DelegatePvnRetire);
            break;
		case GameManager.QUEST_MODE.EVENT:
			NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult(false, PlayersStatus.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
			break;
        }
	}

	// リタイアの送信完了のコールバックで、結局同じ処理なんだがー。
	private void DelegateRetire(int result, RewardData _qReward, RewardData _sReward, RewardData _aReward, RewardData _tReward, UserStatusData _user, ArrayList levelDataList)
	{
		
		if (result < 0)
		{
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(result);
			return;
		}

		GameManager.GetInstance().SetGotoOutGame( true );

		// Tournament retires go to the guild screen. All other retires go back to the area.
		GameManager.GetInstance().ChangeScene(GameManager.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN ? GameManager.SceneState.GUILD_MAIN : GameManager.SceneState.AREA);
		PlayersStatus.GetInstance().SetUserStatusData(_user, true);
	}
	
	/// <summary>
	/// A tournament retire returns to the guild screen with the updated user status.
	/// </summary>
	private void DelegatePvnRetire(int result, RewardData _data, UserStatusData _usd, PvnUserResultData _purd, ArrayList _list, ArrayList levelDataList, PvnEvResultData evResultData)
	{
		if (result < 0)
		{
			Debug.LogError("Fatal error:");
			OpenNetworkErrorDialog(result);
			return;
		}		
		
		GameManager.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
		PlayersStatus.GetInstance().SetUserStatusData(_usd, true);
	}
	
	/// <summary>
	/// Shows an OK network error dialog whose close handler resends the request recorded in
	/// connectMode.
	/// </summary>
	private void OpenNetworkErrorDialog(int result)
	{
		DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, DelegateCloseNetworkErrorDialog);
	}
	
	private void DelegateCloseNetworkErrorDialog( int _result )
	{
		// Only a close result of 1 resends; otherwise nothing is sent and the state stays as it
		// was.
		if (_result == 1)
		{
			switch (connectMode)
			{
			case CONNECT_MODE.TUTORIAL_BOSS:
				NetworkRequestManager.GetInstance().requestTutorialBossEnemy(DelegateTutorialBossEnemy);
				break;
				
			case CONNECT_MODE.TEX_BIG:
				NetworkRequestManager.GetInstance().requestUserDeckImageBig(GameManager.GetInstance().GetEventUserDeckDataList(), OnUserDeckImageBigComplete);
				break;
				
			case CONNECT_MODE.TEX_SMALL:
				NetworkRequestManager.GetInstance().requestUserDeckImageSmall(GameManager.GetInstance().GetEventUserDeckDataList(), OnEventUserDeckImageSmallComplete);
				break;
			case CONNECT_MODE.TEX_ENEMY:
				BattleDataManager.GetInstance().setBattleEnemyData( GameManager.GetInstance().GetCurrentEnemyDataList(), DelegateSetBattleEnemyData, DelegateEnemyImage );
				break;
				
			case CONNECT_MODE.RETIRE:
				switch (GameManager.GetInstance().GetQuestMode())
				{
				default:
					NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, PlayersStatus.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
					break;
					
				case GameManager.QUEST_MODE.PVN:
					NetworkRequestManager.GetInstance().requestPvnLogSendResult(false, PlayersStatus.GetInstance().quizLog, string.Empty, string.Empty, new ArrayList(0), DelegatePvnRetire);
					break;
					
				case GameManager.QUEST_MODE.EVENT:
					NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult(false, PlayersStatus.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
					break;
				}
				break;
			}
		}
	}
	
	//イベントボスかどうか
	public bool isEventBossState()
	{
		// Covers STATE_EVENT_BOSS_BEFORE (14) through STATE_EVENT_BOSS_AFTER (18), including both
		// connect states and the battle.
		return (
			state >= STATE_EVENT_BOSS_BEFORE &&
			state <= STATE_EVENT_BOSS_AFTER
			);
	}
	
	//バトルラウンド数を計算
	public int GetBattleRound()
	{
		// Counts battle-type steps among those already triggered, or among all steps in
		// STATE_BOSS. For example, steps battle, card, battle, battle with currentStep 3 give 2,
		// and give 3 in STATE_BOSS.
		int rt = 0;
		QuestStepData questStepData = GameManager.GetInstance().GetCurrentQuestStepData();
		int end = (state == STATE_BOSS) ? questStepData.questStepList.Count: Mathf.Min(currentStep, questStepData.questStepList.Count);
		for(int i=0; i<end; i++) {
			QuestStep qStep = (QuestStep)questStepData.questStepList[i];
			if(qStep.type == QuestStep.TYPE_BATTLE) rt ++; 
		}
		return rt;
	}

	public void InstantiateDropItemMain()
	{
		// Creates the drop UI and initialises DropManager only once; later calls keep the existing
		// objects.
		if (drop == null)
		{
			drop = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/DropMain"));
			drop.transform.parent = GameManager.GetInstance().GuiManager.transform;
			drop.transform.localPosition = Vector3.zero;
			DropManager.GetInstance().Init();
		}
	}

	/// <summary>
	/// Opens a scripted talk. When imgList is non-empty, it first downloads talk/&lt;name&gt;.png
	/// for each '|'-separated name and stores the textures; for example, "a|b" requests talk/a.png
	/// and talk/b.png. If the number of textures returned differs from the number of names, an
	/// error dialog retries the whole call.
	/// </summary>
	private void ShowPrologue( string scriptText, string imgList, TalkManager.OnCloseCompleteDelegte onCloseComplete )
	{
		// 画像リストがあるならプロローグの前に画像インしておく
		if( imgList != null && imgList.Length > 0 )
		{
			string[] split = imgList.Split( new char[]{'|'} );
			string[] imgListArrayPath = new string[ split.Length ];
			for( int i=0; i<split.Length; i++ )
			{
				imgListArrayPath[ i ] = "talk/" + split[ i ] + ".png";
			}

			NetworkRequestManager.GetInstance().requestImagesByPath( imgListArrayPath, ( int result, Texture2D[] textureArray ) =>
			{
				if(imgList.Split(new char[]{'|'}).Length != textureArray.Length)
				{
					DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, _result=>ShowPrologue(scriptText, imgList, onCloseComplete));
				}
				else
				{
					GameManager.GetInstance().SetCurrentPrologueTexture(textureArray);
					StartPrologue(scriptText, onCloseComplete);
				}
			}, 0);
		}
		else
		{
			StartPrologue(scriptText, onCloseComplete);
		}
	}

	/// <summary>
	/// Opens the talk with an empty event file name and passes the script text directly.
	/// </summary>
	private void StartPrologue( string scriptText, TalkManager.OnCloseCompleteDelegte onCloseComplete )
	{
		GenTalkObject();
		TalkManager.GetInstance().Open(string.Empty, gameObject, onCloseComplete, true, scriptText);
	}

	/// <summary>
	/// Shows or hides the weather effect when one exists.
	/// </summary>
	public void SetActiveWeatherEffect( bool active )
	{
		if( weatherEffect != null )
		{
			weatherEffect.SetActive( active );
		}
	}

	/// <summary>
	/// NONE (-1) has no case in the retry switch, so a dialog closed in that mode resends nothing.
	/// </summary>
	private enum CONNECT_MODE : int
	{
		NONE = -1,
		TUTORIAL_BOSS = 0,
		TEX_SMALL,
		TEX_BIG,
		RETIRE,
		TEX_ENEMY,
	}

	public enum LoseType : int
	{
		None = 0,
		Retire,
		GameOver,
	}
}
