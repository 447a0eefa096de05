/*
 * Runs the area map screen. SetStageData fills a horizontally swipeable background with stage
 * markers, a guild marker, area effects and the cat, then ChangeState picks a STATE that Update
 * acts on each frame. Update waits for the master fade before starting a clear event, a tutorial
 * talk or an immediate opening, and most talk callbacks report tutorial progress and call
 * ChangeState again, so events chain one after another. Tapping a stage runs a chain of callbacks:
 * quest list request, NPC image, deck and helper textures, then the Stage panel. The guild path
 * goes: event list, GuildEventQuest panel, dungeon quest list. Suspend and Resume disable and
 * re-enable map input while a panel is open, and network errors offer a choice where 0 cancels and
 * anything else retries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton component whose Initialize override is empty, so all set-up happens in Init and
/// SetStageData, which the owner must call before Update can use cat, BG and the stage data.
/// </summary>
public class AreaManager : EL_Singleton<AreaManager> {

	/// <summary>
	/// States read by Update. INIT resolves to MAIN or an immediate-open state. Each *_BEGIN and
	/// TUTORIAL_* state waits for the fade, then moves to an *_EXEC or TUTORIAL_EXEC state. Update
	/// has no case for those, nor for MAIN or PROLOGUE, so nothing happens there until a callback
	/// calls ChangeState again.
	/// </summary>
	public enum STATE{
		INIT,
		MAIN,
		STAGE_CLEAR_EVENT_BEGIN,
		STAGE_CLEAR_EVENT_EXEC,
		AREA_CLEAR_EVENT_BEGIN,
		AREA_CLEAR_EVENT_EXEC,
		TUTORIAL_AREA,
		TUTORIAL_CARD_OPEN,
		TUTORIAL_FRIEND_OPEN,
		TUTORIAL_CARD_EVOL_OPEN,
		TUTORIAL_TOURNAMENT_OPEN,
		TUTORIAL_EVENT_BOSS,
		TUTORIAL_EVENT_WIZ_CAT,
		TUTORIAL_EX,
		TUTORIAL_EXEC,
		IMMEDIATE_OPEN_STAGE,
		IMMEDIATE_OPEN_EVENT_DUNGEON,
		PROLOGUE,
	}

	/// <summary>
	/// Horizontal bounds for BG's local x; used as the swipe range and to decide which scroll
	/// arrows Update shows.
	/// </summary>
	private const float BG_LIMIT_LEFT = -240;
	private const float BG_LIMIT_RIGHT = 240;

	/// <summary>
	/// Indices into m_StageData and StageObj. Index 0 gets the battle tutorial finger, and index 2
	/// is the stage that the event, boss and tournament tutorial checks read.
	/// </summary>
	public const int TUTORIAL_BATTLE_STAGE_INDEX = 0;
	public const int TUTORIAL_EVENT_BATTLE_STAGE_INDEX = 2;
	public const int TUTORIAL_BATTLE_STAGE_ID = 1;
	public const int TUTORIAL_EVENT_BATTLE_STAGE_ID = 3;

	/// <summary>
	/// -1 means nothing to open. ChangeState copies PlayersStatus.currentStageId here only when no
	/// event has claimed the state, and Update's INIT step then opens the matching stage.
	/// </summary>
	private int immediateOpenStageId = -1;		//即座に開いて表示したいマップID
	private int immediateOpenEventDungeonId = -1;//即座に開いて表示したいイベントダンジョンID

	/// <summary>
	/// BG is the swiped parent of every stage, guild and effect object, so they scroll together;
	/// BG_map only receives the area texture.
	/// </summary>
	public GameObject	BG;			// 背景
	public GameObject	BG_map;			// 背景

	public UnityEngine.Camera BG_camera;

	/// <summary>
	/// Sized to the full stage count in SetStageData, but only the first stageNum slots are filled
	/// there; the rest stay null until the EVENT_WIZ_CAT tutorial callback fills them, which is why
	/// SetActive skips null entries.
	/// </summary>
	public GameObject[] StageObj;

	public GameObject	GuildObj;	// ギルドオブジェ

	private AreaData	m_AreaData;
	private StageData[]	m_StageData;

	/// <summary>
	/// Number of stage markers built at set-up; bounds the immediate-open search in Update.
	/// </summary>
	private int		stageNum;

	// 戦闘時にしゃべるねこの台詞
	private CatMessageData[] catMessageData;
	public GameObject	BackButton;		
	/// <summary>
	/// Resting x of the back button, captured in Init; BackButtonAnimation slides between this and
	/// 1000 units to the left.
	/// </summary>
	private float		BackButtonPositionX;
	/// <summary>
	/// Start x of the cat, recorded after it is placed in SetStageData.
	/// </summary>
	private float		CatPositionX;

	// タッチした時の座標
	private Vector3 posBGPress;

	// 左右移動矢印 ms777
	public GameObject ArrowLeft;
	public GameObject ArrowRight;

	private GameObject cat;

	private GameObject finger;

	/// <summary>
	/// Last result from the card or friend confirm dialog; only those two handlers write it, and
	/// the card_open and friend_open talk callbacks treat 1 as going to that scene.
	/// </summary>
	private int tutorial_result;

	public string catsTalk;

	/// <summary>
	/// True when PlayersStatus held a stage id on arrival; the INIT step then checks for a card
	/// count over the limit.
	/// </summary>
	private bool isQuestReturn;

	private GameObject currentStage;
	/// <summary>
	/// Stage being opened; kept across the asynchronous quest list request so retries and the
	/// success handler address the same entry.
	/// </summary>
	private int currentStageIndex;
	/// <summary>
	/// Index into GameManager's dungeon list chosen in the event panel; reused when the dungeon
	/// quest request is retried.
	/// </summary>
	private int dungeon_index;
	/// <summary>
	/// Stage panel created by InvokeStage_Impl; destroyed and cleared when the panel closes with a
	/// negative result.
	/// </summary>
	private GameObject stage;
	/// <summary>
	/// Event panel, created on first use and reused while non-null; destroyed and cleared when the
	/// event list is closed.
	/// </summary>
	private GameObject guild;
	/// <summary>
	/// Talk file chosen by ChangeState and played by the TUTORIAL_EX step.
	/// </summary>
	private string m_TutorialFileName;
	private STATE m_State;
	/// <summary>
	/// Current clear-event panel; the previous one is destroyed before a new one is created.
	/// </summary>
	private GameObject clear_event_obj;
	/// <summary>
	/// Refreshed from GameManager on every ChangeState; a negative value means no stage clear to
	/// show.
	/// </summary>
	private int clear_stage_index;

	public STATE State {
		get {
			return m_State; 
		}
	}

	protected override void Initialize() {
		
	}

	/// <summary>
	/// Resets the scroll position, records the back button's resting x and starts the main BGM. It
	/// must run before any Suspend or Resume so BackButtonAnimation has its anchor.
	/// </summary>
	public void Init() {
		BG.transform.localPosition	= UnityEngine.Vector3.zero;
		BackButtonPositionX			= BackButton.transform.localPosition.x;
		
		// BGM変更
		SoundManager.GetInstance().Play(SoundManager.BGM.Main);
	}

	/// <summary>
	/// The cat is instantiated without a parent, so it is not removed with this object and is
	/// destroyed here explicitly.
	/// </summary>
	private void OnDestroy() {
		GameObject.Destroy(cat);
	}
	
	/// <summary>
	/// Builds the map from area and stage data, positions the guild and effects, configures
	/// swiping, creates the hidden cat, sets up tutorial fingers, then calls ChangeState to decide
	/// the first event.
	/// </summary>
	public void SetStageData(AreaData area_data, StageData[] stageData, String _catsTalk) {
		Debug.Log("_catsTalk:"+_catsTalk);
		m_AreaData		= area_data;
		catsTalk = _catsTalk;
		BG_map.renderer.material.mainTexture = m_AreaData.getTexture();
		m_StageData		= stageData;

		var current_tutorial_id = PlayersStatus.GetInstance().GetTutorialId();
		var current_tutorial_sub_id = PlayersStatus.GetInstance().GetTutorialIdSub();

		// Before tutorial id 33 (by integer value) only three stages are built. For example, with
		// 8 stages, id 20 gives stageNum 3 and id 40 gives 8; Min also caps the count when the
		// area has fewer than three stages.
		var tutorialStageNum = ((int)current_tutorial_id < 33) ? 3 : m_StageData.Length;
		stageNum = Mathf.Min(tutorialStageNum, m_StageData.Length);
		// Sized to every stage so the hidden slots can be filled later by the EVENT_WIZ_CAT
		// tutorial without reallocating.
		StageObj = new GameObject[m_StageData.Length];

		for (int i = 0; i < stageNum; i++) {
			StageObj[i] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Area/AreaStage"));
			StageObj[i].transform.parent = BG.transform;

			StageObj[i].GetComponent<AreaStage>().SetInfo(i, m_StageData[i]);
		}

		// The guild marker appears here only from tutorial id 33 on; below that it is created in
		// the EVENT_WIZ_CAT callback instead.
		if ((int)PlayersStatus.GetInstance().GetTutorialId() >= 33) {
			GuildObj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Area/AreaGuild"));
			GuildObj.transform.parent = BG.transform;
			GuildObj.transform.localPosition = new UnityEngine.Vector3(m_AreaData.guildX, m_AreaData.guildY, -20);
			GuildObj.transform.localScale = Vector3.one;
			GuildObj.GetComponent<AreaGuild>().Open(InvokeGuild);
		}

		// Swipe only along X, with BG kept between -240 and 240; the hard limits are set equal to
		// the normal bounds.
		EX2D_SwipeController.SwipeInfo swipe	= new EX2D_SwipeController.SwipeInfo();
		swipe.target	= BG;
		swipe.pos_max	= new UnityEngine.Vector2(BG_LIMIT_RIGHT, 0);
		swipe.pos_min	= new UnityEngine.Vector2(BG_LIMIT_LEFT,	0);
		swipe.pos_max_limit	= swipe.pos_max;
		swipe.pos_min_limit	= swipe.pos_min;
		swipe.type			= EX2D_SwipeController.SwipeInfo.TYPE.X;

		EX2D_SwipeController.SetSwipeInfo(swipe);

		// The cat stays hidden until Update's INIT step, so it does not show during a clear event
		// or tutorial talk decided by ChangeState.
		cat = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Neko/Neko"));
		cat.transform.localPosition = new Vector3(0, 1720, -200);

		//memo.ネコを表示する前にプレイヤーステータスに入れておく
		PlayersStatus.GetInstance().SetWizMessageDump(catsTalk);
		cat.GetComponent<NekoManager>().setNekoMessage(catsTalk, -1, 0);

		cat.SetActive(false);
		CatPositionX = cat.transform.localPosition.x;

		BackButton.SetActive(false);

		// チュートリアル成功時のための指
		if(isTutorialTrriger(Consts.TUTORIAL_ID.HELPER_SELECT) || isTutorialTrriger(Consts.TUTORIAL_ID.BATTLE_1)) {
			// Points at stage 0 when the current tutorial id lies in the helper/battle range.
			SetTutorialFingerQuest();
		}else if(isTutorialTrriger(Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE)) {
			// Points at stage 2 during the event boss battle tutorial.
			SetTutorialFingerEventBossBattle();
		}

		// Moves TOURNAMENT_OPEN from sub step 0 to 1 once the stage at index 2 has state 3 or
		// more. Sub step 1 is what isTutorialTrriger and OnCloseStageComplete test for.
		if(current_tutorial_id == Consts.TUTORIAL_ID.TOURNAMENT_OPEN && current_tutorial_sub_id < 1 && m_StageData[TUTORIAL_EVENT_BATTLE_STAGE_INDEX].state >= 3) {
			PlayersStatus.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.TOURNAMENT_OPEN, 1, null, false);
		}

		if (area_data.effEnable) {
			BootAreaEffect(area_data.id);
		}


		// Must be read before ChangeState, which consumes currentStageId by resetting it to -1.
		isQuestReturn = PlayersStatus.GetInstance().currentStageId >= 0;

		ChangeState();
	}

	/// <summary>
	/// Adds decorative prefabs under BG for area ids 1, 3, 4 and 5; any other id adds nothing.
	/// Positions are BG-local, so the effects scroll with the map.
	/// </summary>
	private void BootAreaEffect(int areaId){
		switch(areaId){
			case 1:
				//rail
				GameObject smokeR = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Area/AreaSmoke"));
				smokeR.transform.parent = BG.transform;
				smokeR.transform.localPosition = new Vector3(-176f,0f,-10f);
				break;
			case 3:
				//castle
				Vector2[] lightPositions = new Vector2[]{
					new Vector2(215.5f,-56.8f),
					new Vector2(332f,-180f),
					new Vector2(157f,192f),
					new Vector2(-172f,183f),
					new Vector2(-154f,24.5f)
				};

				foreach(Vector2 lightPos in lightPositions){
					// Integer Range(0,2) returns 0 or 1, so each castle light appears with a
					// one-in-two chance on every visit.
					if(UnityEngine.Random.Range (0,2) == 1){
						GameObject light = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Area/AreaSmoke"));
						light.transform.parent = BG.transform;
						light.transform.localPosition = new Vector3(lightPos.x,lightPos.y,-10f);
					}
				}

				break;
			case 4:
				//starway
				Vector2[] fallPositions = new Vector2[]{
					new Vector2(-351.7f,-12.12f),
					new Vector2(323.28f,-158.3f),
					new Vector2(441.2f,27.8f)
				};
				// fallIndex selects prefabs AreaWaterFall0, 1 and 2 in order, one per position.
				int fallIndex = 0;
				foreach(Vector2 fallPos in fallPositions){	
					GameObject fall = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Area/AreaWaterFall"+fallIndex));
					fall.transform.parent = BG.transform;
					fall.transform.localPosition = new Vector3(fallPos.x,fallPos.y,-10f);
					fallIndex++;
				}

				Vector2[] sprashPositions = new Vector2[]{
					new Vector2(-350.8f,-104.4f),
					new Vector2(316.5f,-272.1f),
					new Vector2(415f,-251.8f)
				};

				foreach(Vector2 sprashPos in sprashPositions){	
					GameObject sprash = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Area/AreaSprash"));
					sprash.transform.parent = BG.transform;
					sprash.transform.localPosition = new Vector3(sprashPos.x,sprashPos.y,-10f);
				}
				break;

			case 5:
				//tower
				Vector3 sprash_s = new Vector3(184.5f,-218.2f,-8.8f);
				GameObject sprashS = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Area/AreaSprash_S"));
				sprashS.transform.parent = BG.transform;
				sprashS.transform.localPosition = sprash_s;

				//Clock tower
				Vector3 ctPos = new Vector3(66.8f,-35.75f,-11f);
				Vector3 ctScale = new Vector3(0.76f,0.785f,1f);
				GameObject ct = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Effect/clockTower"));
				ct.transform.parent = BG.transform;
				ct.transform.localPosition = ctPos;
				ct.transform.localScale = ctScale;

				//Elevator
				Vector3 toUpper = new Vector3(-272.3f,189.5f,-8f);
				Vector3 toLower = new Vector3(150f,203.2f,-8f);
				Vector3 nextUpper = new Vector3(-115.8f,-132.9f,-8f);
				Vector3 nextLower = new Vector3(70.4f,-94.6f,-8f);

				Vector3[] upperRail = new Vector3[]{
					toUpper,
					toLower
				};

				Vector3[] lowerRail = new Vector3[]{
					nextUpper,
					nextLower
				};

				// Two elevators: i=0 runs from toUpper to nextUpper with loop value 15, and i=1
				// runs from toLower to nextLower with 30 and the area_object_3 sprite.
				for(int i = 0; i < 2 ; i++){
					GameObject eleObj = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Effect/Elevator_5"));
					Lift ele = eleObj.GetComponent<Lift>();
					eleObj.transform.parent = BG.transform;
					eleObj.transform.localPosition = upperRail[i];
					if(i == 1){
						exSprite sprite = eleObj.GetComponent<exSprite>();
						sprite.SetSprite(sprite.atlas,sprite.atlas.GetIndexByName("area_object_3"),false);
					}
					ele.SetRail(upperRail[i],lowerRail[i]);
					ele.SetLoop(true,15f * ( i + 1));
					ele.Play(false);
				}

				//Clock
				Vector3 clockPos = new Vector3(67.41f,96.3f,-23.75f);
				Vector3 clockRot = new Vector3(350.3f,294.34f,6.95f);

				GameObject clock = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Effect/Clock"));
				clock.transform.parent = BG.transform;
				clock.transform.localPosition = clockPos;
				clock.transform.localRotation = Quaternion.Euler(clockRot);


				//smoke
				Vector3[] smokeEmissions = new Vector3[]{
					new Vector3(-263f,-244f,-10f),
					new Vector3(-170f,-273f,-10f)
				};

				Vector3 gearPos = new Vector3(0f,0f,-10f);
				foreach(Vector3 smokeEle in smokeEmissions){
					GameObject smoke = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Effect/Smoke"));
					smoke.transform.parent = BG.transform;
					smoke.transform.localPosition = smokeEle;
				}
				//gear
				GameObject gear = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Effect/SmokeWind"));
				gear.transform.parent = BG.transform;
				gear.transform.localPosition = gearPos;

				break;
		}
	}

	/// <summary>
	/// Recomputes m_State from scratch. A pending clear talk returns at once; otherwise later
	/// checks overwrite earlier ones, giving the priority: non-boss stage clear, then area event
	/// file, then tutorial, then boss area clear, then INIT. Pending immediate-open ids are only
	/// kept when nothing else claimed the state.
	/// </summary>
	private void ChangeState() {
		m_State = STATE.INIT;
		clear_stage_index = EL_Singleton<GameManager>.GetInstance().GetStageClearIndex();
		//クエスト言葉表示の判定
		if(EL_Singleton<GameManager>.GetInstance().HasStageClearTalk()) {
			m_State = STATE.PROLOGUE;
			var talk_text = EL_Singleton<GameManager>.GetInstance().GetStageClearTalkText();
			var talk_img = EL_Singleton<GameManager>.GetInstance().GetStageClearTalkImg();
			// After the talk the stored clear talk is cleared first, so the recursive ChangeState
			// does not show it again.
			ShowPrologue(talk_text, talk_img, true, () => {
				EL_Singleton<GameManager>.GetInstance().ClearStageClearTalk();
				ChangeState();
			});
			return;
		}
		if (clear_stage_index >= 0) {
			if (m_StageData[clear_stage_index].boss) {
				m_State = STATE.AREA_CLEAR_EVENT_BEGIN;
			}
		}

		// Scans ids from NONE upward and keeps the first that triggers; MAX means none. Ids
		// without a case in the switch below, such as HELPER_SELECT, leave the state unchanged.
		Consts.TUTORIAL_ID currentTutorialState = Consts.TUTORIAL_ID.MAX;
		for (Consts.TUTORIAL_ID i = Consts.TUTORIAL_ID.NONE; i < Consts.TUTORIAL_ID.MAX; ++i) {
			if (isTutorialTrriger(i)) {
				currentTutorialState = i;
				break;
			}
		}

		switch(currentTutorialState){
			case Consts.TUTORIAL_ID.AREA:
				m_State = STATE.TUTORIAL_AREA;
				break;
			case Consts.TUTORIAL_ID.CARD_OPEN:
				m_State = STATE.TUTORIAL_CARD_OPEN;
				break;
			case Consts.TUTORIAL_ID.FRIEND_OPEN:
				m_State = STATE.TUTORIAL_FRIEND_OPEN;
				break;
			case Consts.TUTORIAL_ID.CARD_EVOL_OPEN:
				m_State = STATE.TUTORIAL_CARD_EVOL_OPEN;
				break;
			case Consts.TUTORIAL_ID.TOURNAMENT_OPEN:
				m_State = STATE.TUTORIAL_TOURNAMENT_OPEN;
				break;
			case Consts.TUTORIAL_ID.EVENT_BOSS:
				m_State = STATE.TUTORIAL_EVENT_BOSS;
				break;
			case Consts.TUTORIAL_ID.EVENT_WIZ_CAT:
				m_State = STATE.TUTORIAL_EVENT_WIZ_CAT;
				break;
		}

		bool isEvent = false;
		Consts.TUTORIAL_ID current_tutorial_id = PlayersStatus.GetInstance().GetTutorialId();
		// Area ids are 1-based here; the lookup takes a 0-based index, so area 1 passes 0.
		string eventFileName = EL_Singleton<GameManager>.GetInstance().GetEventFileNameArea(m_AreaData.id - 1, current_tutorial_id, m_StageData);
		if (!string.IsNullOrEmpty(eventFileName)) {
			isEvent = true;
			m_TutorialFileName = eventFileName;
			m_State = STATE.TUTORIAL_EX;
		}

		if (clear_stage_index >= 0) { // ステージクリア
			if (!m_StageData[clear_stage_index].boss) {
				m_State = STATE.STAGE_CLEAR_EVENT_BEGIN;
			}
		}

		// The stage id is consumed on every call, but kept as an immediate open only when the
		// state is still INIT and the id is neither 998 nor 999.
		int openStageId = PlayersStatus.GetInstance().currentStageId;
		PlayersStatus.GetInstance().SetStageId(-1);
		if (m_State == STATE.INIT && openStageId != 998 &&  openStageId != 999)
		{
			immediateOpenStageId = openStageId;
		}

		// Consumed the same way as the stage id, so a later ChangeState does not reopen the
		// dungeon.
		int openEventDungeonId = EL_Singleton<GameManager>.GetInstance().immediateOpenEventDungeonId;
		EL_Singleton<GameManager>.GetInstance().immediateOpenEventDungeonId = -1;
		if (m_State == STATE.INIT)
		{
			immediateOpenEventDungeonId = openEventDungeonId;
		}
		RenderSettings.ambientLight = Color.white;
	}

	/// <summary>
	/// Acts on m_State once per frame. Each starting state waits while the master fade runs, then
	/// switches state before opening its panel, so the panel is created only once; scroll arrows
	/// are refreshed on every frame.
	/// </summary>
	private void Update () {

		switch (m_State) {
		case STATE.INIT:
			m_State = immediateOpenStageId >= 0 ? STATE.IMMEDIATE_OPEN_STAGE : STATE.MAIN;
			// A pending event dungeon overrides a pending stage.
			if (immediateOpenEventDungeonId >= 0)
				m_State = STATE.IMMEDIATE_OPEN_EVENT_DUNGEON;
			BackButton.SetActive(true);
			cat.SetActive(true);

                PlayersStatus status = PlayersStatus.GetInstance();

                // After returning from a quest with more cards than the limit, asks about it; a
                // dialog result of 1 changes to the card scene.
                if (isQuestReturn && status.UserNowCard > status.UserMaxCard)
                {

                    GameObject dialogObjCardError = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
                    DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("STAGE_ERROR_CARD_NUM"));
                    DialogManager.GetInstance().SetAutoDestroy(true);
                    DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) =>
                    {
                        if (result == 1)
                        {
                            GameManager.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
                        }
                    });
                }
			break;

		case STATE.IMMEDIATE_OPEN_STAGE:
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;
			// Finds the stage with the pending id among the shown stages; if none matches, nothing
			// opens and the state still becomes MAIN.
			for(int i=0; m_StageData != null && i<stageNum ; ++i) {
				if(m_StageData[i].id != immediateOpenStageId)
					continue;
				
				InvokeStage(i);
				break;
			}
			m_State = STATE.MAIN;
			break;

		case STATE.IMMEDIATE_OPEN_EVENT_DUNGEON:
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;
			InvokeGuild();
			m_State = STATE.MAIN;
			break;

		case STATE.AREA_CLEAR_EVENT_BEGIN:
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;
			m_State = STATE.AREA_CLEAR_EVENT_EXEC;
			Destroy(clear_event_obj);
			clear_event_obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Area/AreaClearEvent"));
			clear_event_obj.transform.parent = base.gameObject.transform;
			clear_event_obj.transform.localPosition = new Vector3(0.0f, 0.0f, -450.0f);
			clear_event_obj.GetComponent<AreaClearEvent>().isAutoOpen = false;
			// Reset in GameManager so a later ChangeState does not replay this clear.
			GameManager.GetInstance().SetStageClearIndex(-1);
			// コールバックを渡す
			clear_event_obj.GetComponent<AreaClearEvent>().Open(m_AreaData,() => {
				// イベント終了
				GameManager.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			});
			break;

		case STATE.STAGE_CLEAR_EVENT_BEGIN:
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;
			m_State = STATE.STAGE_CLEAR_EVENT_EXEC;
			Destroy(clear_event_obj); 
			clear_event_obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Stage/StageClearEvent"));
			clear_event_obj.transform.parent = base.gameObject.transform;
			clear_event_obj.transform.localPosition = new Vector3(0.0f, 0.0f, -450.0f);
			clear_event_obj.GetComponent<StageClearEvent>().isAutoOpen = false;
			// Reset before opening, for the same reason as the area clear; clear_stage_index keeps
			// the local copy passed to Open.
			GameManager.GetInstance().SetStageClearIndex(-1);
			Texture2D[] clear_event_pic_textures = GameManager.GetInstance().GetStageClearTexture();
			// コールバックを渡す
			clear_event_obj.GetComponent<StageClearEvent>().Open(clear_stage_index, clear_event_pic_textures, m_StageData[clear_stage_index].crystal,() => {
				// 次のイベントを起動
				ChangeState();
			});
			break;
		
		case STATE.TUTORIAL_AREA:
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;
			m_State = STATE.TUTORIAL_EXEC;
			GameObject talk_obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			talk_obj.transform.parent = base.transform;
			talk_obj.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, -410.0f);
			TalkManager.GetInstance().Open("area", base.gameObject, () => {
				// After the area talk, progress moves to HELPER_SELECT, the finger goes to stage
				// 0, and the state is re-evaluated.
				PlayersStatus.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.HELPER_SELECT, 0, () => {
					SetTutorialFingerQuest();
					ChangeState();
				}, true);
			}, true);
			break;	

		case STATE.TUTORIAL_CARD_OPEN:
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;
			m_State = STATE.TUTORIAL_EXEC;
			GameObject talkCardOpen = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			talkCardOpen.transform.parent = base.transform;
			talkCardOpen.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, -410.0f);
			TalkManager.GetInstance().Open("card_open", base.gameObject, () => {
				// 1 sends the player to the card scene under CARD_2; any other result skips ahead
				// to FRIEND_OPEN and flags the simple card tutorial.
				if (tutorial_result == 1) {
					PlayersStatus.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.CARD_2, 0, () => {
						GameManager.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
					}, true);
				} else {
					PlayersStatus.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.FRIEND_OPEN, 0, () => {
						ChangeState();
                            PlayersStatus.GetInstance().IsSimpleCardTutorial = true;
					}, true);
				}
            }, true);
			break;	

		case STATE.TUTORIAL_FRIEND_OPEN:
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;
			m_State = STATE.TUTORIAL_EXEC;
			GameObject talkSelect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			talkSelect.transform.parent = base.transform;
			talkSelect.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, -410.0f);
			TalkManager.GetInstance().Open("friend_open", base.gameObject, () => {
				// 1 sends the player to the friend scene under FRIEND; otherwise progress moves on
				// to CARD_EVOL_OPEN.
				if (tutorial_result == 1) {
					PlayersStatus.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.FRIEND, 0, () => {
						GameManager.GetInstance().ChangeScene(GameManager.SceneState.FRIEND_MAIN);
					}, true);
				} else {
					PlayersStatus.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.CARD_EVOL_OPEN, 0, () => {
						ChangeState();
					}, true);
				}
            }, true);
			break;	

		case STATE.TUTORIAL_CARD_EVOL_OPEN:
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;
			m_State = STATE.TUTORIAL_EXEC;
			GameObject talkCardEvolOpen = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			talkCardEvolOpen.transform.parent = base.transform;
			talkCardEvolOpen.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, -410.0f);
			TalkManager.GetInstance().Open("card_evol_open", base.gameObject, () => {
				Consts.TUTORIAL_ID id = Consts.TUTORIAL_ID.TOURNAMENT_OPEN;
				PlayersStatus.GetInstance().SetTutorialProgress(id, 0, () => {
					ChangeState();
				}, true);
            }, true);
			break;	

		case STATE.TUTORIAL_TOURNAMENT_OPEN:
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;
			m_State = STATE.TUTORIAL_EXEC;
			GameObject talkTournamentOpen = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			talkTournamentOpen.transform.parent = base.transform;
			talkTournamentOpen.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, -410.0f);
			TalkManager.GetInstance().Open("tournament_open", base.gameObject, () => {
				// Advances to the tutorial id one past the current one by integer value, then
				// opens the guild scene.
				Consts.TUTORIAL_ID id = (Consts.TUTORIAL_ID)((int)PlayersStatus.GetInstance().GetTutorialId() + 1);
				PlayersStatus.GetInstance().SetTutorialProgress(id, 0, () => {
					GameManager.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
				}, true);
            }, true);
			break;

		case STATE.TUTORIAL_EVENT_BOSS:
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;
			m_State = STATE.TUTORIAL_EXEC;
			GameObject talkEventBossOpen = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			talkEventBossOpen.transform.parent = base.transform;
			talkEventBossOpen.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, -410.0f);
			TalkManager.GetInstance().Open("event_boss", base.gameObject, () => {
				PlayersStatus.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE, 0, () => {
					SetTutorialFingerEventBossBattle();
					ChangeState();
                }, true);
            }, true);
			break;	

		case STATE.TUTORIAL_EVENT_WIZ_CAT:
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;
			AchievementManager.GetInstance().UnlockTutorialClearAchievement();
			m_State = STATE.TUTORIAL_EXEC;
			GameObject talkEventWiz = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			talkEventWiz.transform.parent = base.transform;
			talkEventWiz.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, -410.0f);
			TalkManager.GetInstance().Open("event_wiz_cat", base.gameObject, () => {
				// Advances the tutorial by one id, then reveals the stages and guild that
				// SetStageData held back.
				Consts.TUTORIAL_ID id = (Consts.TUTORIAL_ID)((int)PlayersStatus.GetInstance().GetTutorialId() + 1);
				PlayersStatus.GetInstance().SetTutorialProgress(id, 0, () => {
					// エリア上のイベントクエストをオープン
					// ステージオブジェクトを追加
					// ステージ数を考慮していないので、
					// 対象が1ステージのみの場合はインデックス指定得をしなければならない
					int n = 0;
					// Fills the slots from stageNum up. Each starts at scale (0,0,1) and grows to
					// 1 over 0.25 s, staggered by 0.05 s, so the third new stage starts after 0.1
					// s.
					for (int i = stageNum; i < StageObj.Length; i++) {
						StageObj[i] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Area/AreaStage"));
						StageObj[i].transform.parent = BG.transform;
						StageObj[i].GetComponent<AreaStage>().SetInfo(i, m_StageData[i]);				
					
						StageObj[i].transform.localScale = Vector3.forward;			
						iTween.ScaleTo(StageObj[i], iTween.Hash("x", 1, "y", 1, "islocal", true, "time", 0.25f, "delay", 0.05f * (float)n));
						n++;
					}

					GuildObj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Area/AreaGuild"));
					GuildObj.transform.parent = BG.transform;
					GuildObj.transform.localPosition = new UnityEngine.Vector3(m_AreaData.guildX, m_AreaData.guildY, -20);
					GuildObj.transform.localScale = Vector3.forward;
					iTween.ScaleTo(GuildObj, iTween.Hash("x", 1, "y", 1, "islocal", true, "time", 0.25f));
					// The review dialog's close handler calls ChangeState, which continues the
					// chain.
					RequestForReview_us();
				}, true);
            }, true);
			break;	

		case STATE.TUTORIAL_EX:
			if (FaderManager.GetInstance().isFading(FaderManager.TYPE.MASTER))
				break;
			m_State = STATE.TUTORIAL_EXEC;
			GameObject talkEvent = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			talkEvent.transform.parent = base.transform;
			talkEvent.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, -410.0f);
			TalkManager.GetInstance().Open(m_TutorialFileName, base.gameObject, () => {
				PlayersStatus.GetInstance().SetTutorialProgress((Consts.TUTORIAL_ID)((int)PlayersStatus.GetInstance().GetTutorialId() + 1), 0, () => {
					ChangeState();
				}, true);
            }, true);
			break;	
		}

		// The left arrow shows while BG can still move right and the right arrow while it can move
		// left; at x=240 only the right arrow is active.
		ArrowLeft.SetActive(BG.transform.localPosition.x < BG_LIMIT_RIGHT);
		ArrowRight.SetActive(BG.transform.localPosition.x > BG_LIMIT_LEFT);
	}

	/// <summary>
	/// Shows the review dialog; result 0 opens the store review page, and any result then calls
	/// ChangeState.
	/// </summary>
	private void RequestForReview_us() {
		GameObject dialogObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/ReviewDialog"));
		ReviewDialog reviewDialog = dialogObj.GetComponent<ReviewDialog>();
		reviewDialog.SetOnCloseCompleteDelegate((int result) => {
			if(result == 0) {
				SNS.OpenStore.Review();
			}

			ChangeState();
        });
	}
	
	/// <summary>
	/// Shows a yes/no dialog, stores its result in tutorial_result, then advances the given talk
	/// with Next, so the talk's end callback sees the choice.
	/// </summary>
	private void OnEventCardMenuConfirm(TalkManager manager) {
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("TUTORIAL_CARD_CONF"));
        DialogManager.GetInstance().SetAutoDestroy(true);
        DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) => {
			tutorial_result = result;
            manager.Next();
        });
	}	

	/// <summary>
	/// Same as the card confirm, with the friend text.
	/// </summary>
	private void OnEventFriendMenuConfirm(TalkManager manager) {
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("TUTORIAL_FRIEND_CONF"));
        DialogManager.GetInstance().SetAutoDestroy(true);
        DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) => {
			tutorial_result = result;
            manager.Next();
        });
	}		
	
	/// <summary>
	/// If a quest list talk exists for this stage and the stage is still marked new, plays it and
	/// records nextTutorialID before opening; otherwise opens the stage directly.
	/// </summary>
	public void InvokeStage(int _index) {
		Consts.TUTORIAL_ID current_tutorial_id = PlayersStatus.GetInstance().GetTutorialId();
		Consts.TUTORIAL_ID nextTutorialID = current_tutorial_id;
		string eventFileName = EL_Singleton<GameManager>.GetInstance().GetEventFileNameQuestList(m_AreaData.id - 1, current_tutorial_id, _index, m_StageData, out nextTutorialID);
		bool questNew = m_StageData[_index].questNew;

		if(!string.IsNullOrEmpty(eventFileName) && questNew) {
			GameObject talkEvent = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			talkEvent.transform.parent = base.transform;
			talkEvent.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, -410.0f);
			TalkManager.GetInstance().Open(eventFileName, base.gameObject, () => {
				PlayersStatus.GetInstance().SetTutorialProgress(nextTutorialID, 0, () => {
					OpenStage(_index);
				}, true);
			}, true);
		}
		else {
			OpenStage(_index);
		}
	}
	
	/// <summary>
	/// Fades to the masking menu, remembers the index, requests the stage's quest list, and
	/// disables map input until a close path calls Resume.
	/// </summary>
	private void OpenStage(int _index) {
		FaderManager.GetInstance().FadeOut_MaskingMenu(null);

		currentStageIndex = _index;
		NetworkRequestManager.GetInstance().requestQuestDataList(m_StageData[currentStageIndex].id, AbstractNetworkAction.userId, DelegateQuestDataList);
		Suspend();
	}
	
	private void DelegateQuestDataList(int result, ArrayList list) {
		// A negative result is an error. Dialog result 0 closes as cancelled (-1), which fades
		// back in and resumes; any other result repeats the same request.
		if (result < 0) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					OnCloseStageComplete(-1);
				}
				else {
					NetworkRequestManager.GetInstance().requestQuestDataList(m_StageData[currentStageIndex].id, AbstractNetworkAction.userId, DelegateQuestDataList);
				}
			});
		}
		else {
			// Clears the new flag and refreshes the marker before handing the stage data to
			// GameManager.
			m_StageData[currentStageIndex].questNew = false;
			StageObj[currentStageIndex].GetComponent<AreaStage>().SetInfo(currentStageIndex, m_StageData[currentStageIndex]);
			GameManager.GetInstance().SetCurrentStageData(m_StageData[currentStageIndex]);
			GameManager.GetInstance().SetQuestDataList(list);
			
			// Only the stage's NPC image is requested; its textures go to GameManager in
			// OnImagesByPathComplete.
			string[] imageList = new string[]{Utils.GetNpcPath(GameManager.GetInstance().GetCurrentStageData().npcImg)};
			NetworkRequestManager.GetInstance().requestImagesByPath(imageList, OnImagesByPathComplete, 0);
		}
	}
	
	/// <summary>
	/// Stores the NPC textures, then loads the deck small textures, then any missing helper
	/// textures, and only then builds the stage panel.
	/// </summary>
	private void OnImagesByPathComplete(int result, Texture2D[] textureArray) {
		GameManager.GetInstance().SetCurrentStageNpcTexture(textureArray);
		GameManager.GetInstance().LoadAllUserDeckSmallTextures(() => {
			RequestHelperCardTexture(() => {
				InvokeStage_Impl();
			});
		});
	}

	/// <summary>
	/// ヘルパーの画像をリクエスト.
	/// </summary>
	private void RequestHelperCardTexture(System.Action callback) {
		// The callback is kept in a field and read when the request completes. Paths are collected
		// only for helpers whose leader card has no small texture; if none are missing, the
		// callback runs at once.
		this.OnRequestHelperTextureCompleteAction = callback;
		List<string> requestList = new List<string>();
		HelperData[] Helpers = GameManager.GetInstance().GetHelpers();
		foreach (var item in Helpers) {
			if (item.leaderCard.smallTexture == null) {
				requestList.Add (Cards.GetImagePath(item.leaderCard.smallImg));
			}
		}

		if (requestList.Count > 0) {
			NetworkRequestManager.GetInstance().requestImagesByPath(requestList.ToArray()	, OnRequestHelperCardTextureComplete, 0);
		} else {
			this.OnRequestHelperTextureCompleteAction();
		}
	}

	private System.Action OnRequestHelperTextureCompleteAction; 
	/// <summary>
	/// ヘルパーカードの画像が読み込み終わった時のコールバック.
	/// </summary>
	void OnRequestHelperCardTextureComplete(int result, Texture2D[] textureArray)
	{
		int count = 0;
		HelperData[] Helpers = GameManager.GetInstance().GetHelpers();
		// Walks helpers in the same order the request list was built, giving the next texture to
		// each helper still missing one. For example, helpers [loaded, missing, missing] with two
		// textures fill indices 1 and 2; a null array assigns nothing.
		for(int i=0 ; textureArray != null && count < textureArray.Length && i < Helpers.Length ; i++) {
			if (Helpers[i].leaderCard.smallTexture == null) {
				Helpers[i].leaderCard.smallTexture = textureArray[count];
				++count;
			}
			if (count >= textureArray.Length) break;
		}
		GameManager.GetInstance().SetHelpers(Helpers);
		this.OnRequestHelperTextureCompleteAction ();
	}
	
	/// <summary>
	/// Creates the stage panel in front of the map and registers OnCloseStageComplete before Init.
	/// </summary>
	private void InvokeStage_Impl() {
		stage = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Stage/Stage"));
		stage.transform.parent = base.gameObject.transform;
		stage.transform.localPosition = new Vector3(0.0f, 0.0f, -410.0f);

		StageManager.GetInstance().SetCloseStageCompleteDelegate(OnCloseStageComplete);
		StageManager.GetInstance().Init();
	}
	
	/// <summary>
	/// Fades back in; during the first event quest step (TOURNAMENT_OPEN, sub step 1) the fade
	/// completion switches to TUTORIAL_TOURNAMENT_OPEN. A negative result destroys the panel and
	/// resumes the map; otherwise it starts the quest scene with the start jingle.
	/// </summary>
	private void OnCloseStageComplete(int result) {
		Consts.TUTORIAL_ID current_tutorial_id = PlayersStatus.GetInstance().GetTutorialId();
		int current_tutorial_sub_id = PlayersStatus.GetInstance().GetTutorialIdSub();
		bool isFirstEventQuest = current_tutorial_id == Consts.TUTORIAL_ID.TOURNAMENT_OPEN && current_tutorial_sub_id == 1;
		if (isFirstEventQuest) {
			FaderManager.GetInstance().FadeIn_MaskingMenu(() => {
				m_State = STATE.TUTORIAL_TOURNAMENT_OPEN;
			});
		}
		else {
			FaderManager.GetInstance().FadeIn_MaskingMenu(null);
		}
		
		if (result < 0) {
			GameObject.Destroy(stage);
			stage = null;
			
			Resume();
		}
		else {
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.QUEST);
			SoundManager.GetInstance().StopBGM();
			SoundManager.GetInstance().Play(SoundManager.JINGLE.QuestStart);
		}
	}
	
	/// <summary>
	/// Fades out, requests the event list and disables map input; a negative close path later
	/// resumes it.
	/// </summary>
	public void InvokeGuild() {
		FaderManager.GetInstance().FadeOut_MaskingMenu(null);

		NetworkRequestManager.GetInstance().requestListEvent(OnRequestListEventComplete);
		Suspend();
	}
	
	private void OnRequestListEventComplete(int result, List<DungeonData> dungeonDataList) {
		// Same error pattern as the quest list: 0 closes the event UI, any other result retries.
		if (result < 0) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					OnEventQuestCloseComplete(-1);
				}
				else {
					NetworkRequestManager.GetInstance().requestListEvent(OnRequestListEventComplete);
				}
			});
		}
		else {		
			GameManager.GetInstance().SetDungeonDataList(dungeonDataList);
			
			InvokeGuild_Impl();
		}
	}
	
	/// <summary>
	/// Opens the event list from GameManager's cached dungeon data, so OnEventLevelCloseComplete
	/// can return here without a new request.
	/// </summary>
	private void InvokeGuild_Impl() {
		List<DungeonData> dungeonDataList = GameManager.GetInstance().GetDungeonDataList();
		
		if(this.guild == null) {
			guild = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuest"));
			guild.transform.parent = base.gameObject.transform;
			guild.transform.localPosition = new Vector3(0.0f, 0.0f, -410.0f);
		}
		
		guild.GetComponent<GuildEventQuest>().Open(dungeonDataList, OnEventQuestCloseComplete);
	}

	/// <summary>
	/// 現在のイベント一覧からQuit時
	/// </summary>
	private void OnEventQuestCloseComplete(int _result) {
		// A negative result fades back in, destroys the event panel and resumes the map.
		if (_result < 0) {
			FaderManager.GetInstance().FadeIn_MaskingMenu(null);
			
			GameObject.Destroy(guild);
			guild = null;
			
			Resume();
		}
		else {
			// Otherwise _result is an index into the dungeon list. Current stage data is a new
			// StageData with only name and text set.
			dungeon_index = _result;
			
			List<DungeonData> dungeonDataList = GameManager.GetInstance().GetDungeonDataList();
			DungeonData dungeon_data = dungeonDataList[dungeon_index];

			var current_stage_data = new StageData();
			current_stage_data.name = dungeon_data.title;
			current_stage_data.text = dungeon_data.text;
			GameManager.GetInstance().SetCurrentStageData(current_stage_data);


			// The dungeon talk is played once: its text and image are emptied after the talk, so a
			// later pass skips it.
			if (dungeon_data.talkText != null && dungeon_data.talkText.Length > 0) {
				ShowPrologue(dungeon_data.talkText, dungeon_data.talkImg, false, () => {
					dungeon_data.talkText = string.Empty;
					dungeon_data.talkImg = string.Empty;
					NetworkRequestManager.GetInstance().requestListEventDungeon(dungeon_data.id, OnListEventDungeonDelegate);
				});
			} else {
				NetworkRequestManager.GetInstance().requestListEventDungeon(dungeon_data.id, OnListEventDungeonDelegate);
			}
		}
	}
	
	/// <summary>
	/// On error, 0 closes the event UI; any other result re-requests using the stored
	/// dungeon_index.
	/// </summary>
	private void OnListEventDungeonDelegate(int result, ArrayList questDataEventDungeonList) {
		if (result < 0) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if (_result == 0) {
					OnEventQuestCloseComplete(-1);
				}
				else {
					List<DungeonData> dungeonDataList = GameManager.GetInstance().GetDungeonDataList();
					DungeonData dungeon_data = dungeonDataList[dungeon_index];
					NetworkRequestManager.GetInstance().requestListEventDungeon(dungeon_data.id, OnListEventDungeonDelegate);
				}
			});
		}
		else {
			// On success, loads deck and helper textures, then shows the dungeon's quests in the
			// event panel, closing into OnEventLevelCloseComplete.
			GameManager.GetInstance().LoadAllUserDeckSmallTextures(() =>
			{
				RequestHelperCardTexture(() =>
				{
					GameManager.GetInstance().SetQuestDataList(questDataEventDungeonList);
					if(this.guild == null) {
						guild = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuest"));
						guild.transform.parent = base.gameObject.transform;
						guild.transform.localPosition = new Vector3(0.0f, 0.0f, -410.0f);
					}
					guild.GetComponent<GuildEventQuest>().Open(questDataEventDungeonList, OnEventLevelCloseComplete);
				});
			});
		}		
	}

	public delegate void OnPrologueEndDelegate();

	/// <summary>
	/// 背景画像やその後の処理のクエストを実行
	/// </summary>
	private void ShowPrologue(string _talkText, string _talkImg, bool _needFadeOut, OnPrologueEndDelegate _callback) {
		if(_talkImg == null)
			_talkImg = string.Empty;

		// _talkImgはファイル名を'|'区切りでつないだ文字列が入ってくるので分割する
		List<DungeonData> dungeonDataList = GameManager.GetInstance().GetDungeonDataList();
		if(!string.IsNullOrEmpty(_talkImg)) {
			// 分割済みファイル名からURLを作る
			string[] preFileNameArray = _talkImg.Split('|');
			string[] fileNameArray = new string[preFileNameArray.Length];
			for(int i = 0 ; i < preFileNameArray.Length ; i++) {
				fileNameArray[i] = "talk/" + preFileNameArray[i] + ".png";
			}
			// 組み立てたURLよりリクエスト
			NetworkRequestManager.GetInstance().requestImagesByPath(fileNameArray, (int result, Texture2D[] textureArray) => {
				// リクエストが失敗した場合エラーダイアログを表示
				if(_talkImg.Split('|').Length != textureArray.Length)
				{
					DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, (int _result) => {
						ShowPrologue(_talkText, _talkImg, _needFadeOut, _callback);
					});
				}
				// リクエスト成功時表示処理実行
				else
				{
					GameManager.GetInstance().SetCurrentPrologueTexture(textureArray);
					StartPrologue(_talkText, _needFadeOut, _callback);
				}
			}, 0);
		} else {
			StartPrologue(_talkText, _needFadeOut, _callback);
		}
	}
	
	/// <summary>
	/// 背景画像が取れた時点でのプロローグ表示.
	/// </summary>
	private void StartPrologue(string _talkText, bool _needFadeOut, OnPrologueEndDelegate _callback) {
		var talkText = _talkText;
		var needFadeOut = _needFadeOut;
		var callback = _callback;
		GameObject talkEvent = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Talk/Talk"));
		talkEvent.transform.parent = base.transform;
		talkEvent.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, -410.0f);
		TalkManager.GetInstance().Open(string.Empty, base.gameObject, () => {
			callback();
		}, needFadeOut, talkText);	
	}
	
	
	/// <summary>
	/// イベントダンジョンか個別ステージかを判断後描画
	/// </summary>
	private void ShowEventDungeonQuestList() {
		if(this.guild == null) {
			guild = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuest"));
			guild.transform.parent = base.gameObject.transform;
			guild.transform.localPosition = new Vector3(0.0f, 0.0f, -410.0f);
		}
		
		guild.GetComponent<GuildEventQuest>().Open(GameManager.GetInstance().GetQuestDataList(), OnEventLevelCloseComplete);
	}
	
	
	/// <summary>
	/// イベントダイアログClose時の挙動
	/// </summary>
	public void OnEventLevelCloseComplete(int result) {
		if (result < 0) {
			// リスト描画画面を再描画
			InvokeGuild_Impl();
		}
		else {
			FaderManager.GetInstance().FadeIn_MaskingMenu(null);
			
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.QUEST);
			SoundManager.GetInstance().StopBGM();
			SoundManager.GetInstance().Play(SoundManager.JINGLE.QuestStart);
		}
	}

	/// <summary>
	/// Slides the back button in or out and sets its enabled flag, shows or hides the cat, and sets
	/// every button under each built stage and the guild marker to the same flag.
	/// </summary>
	public void SetActive(bool flg) {
		BackButtonAnimation(flg);
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = flg;
		cat.SetActive(flg);

		for(int i=0 ; i<StageObj.Length ; ++i) {
			if(StageObj[i]==null)
				continue;
			
			EX2D_Button[] buttons = StageObj[i].GetComponentsInChildren<EX2D_Button>();
			if(buttons==null)
				continue;
			
			foreach (EX2D_Button item in buttons) {
				item.ButtonEnable = flg;
            }
        }
		
		if(GuildObj != null) {
			EX2D_Button[] buttons = GuildObj.GetComponentsInChildren<EX2D_Button>();
	        if(buttons != null)
				foreach (EX2D_Button item in buttons) {
					item.ButtonEnable = flg;
				}
		}
	}
	
	/// <summary>
	/// Moves to the resting x when shown and 1000 units left when hidden, over 0.3 s in local
	/// space.
	/// </summary>
	private void BackButtonAnimation(bool isIn) {
		iTween.MoveTo(BackButton.gameObject, iTween.Hash("x", isIn ? BackButtonPositionX : BackButtonPositionX - 1000, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
	}

	private void CatAnimation(bool isIn) {
		iTween.MoveTo(cat.gameObject, iTween.Hash("x", isIn ? CatPositionX : CatPositionX - 1000, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
	}
	private void OnBannerPressed (EX2D_Button button) {
		Debug.Log("OnBannerPressed");
	}
	
	/// <summary>
	/// Leaves the area for the world scene.
	/// </summary>
	private void OnBackButton(EX2D_Button button) {
		GameManager.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
		
		Debug.Log("OnBackButtonPressed");
	}

	public void Suspend() {
		SetActive(false);
	}
	
	public void Resume () {
		SetActive(true);
	}
	
	/// <summary>
	/// Decides whether a tutorial id applies now. Most cases need the current id to equal it, and
	/// some also need area 1 and stage progress. HELPER_SELECT and BATTLE_1 instead accept any
	/// current id from 11 to 15 by integer value. Unlisted ids return false.
	/// </summary>
	public bool isTutorialTrriger(Consts.TUTORIAL_ID id) {
        Consts.TUTORIAL_ID current_tutorial_id = PlayersStatus.GetInstance().GetTutorialId();
		int current_tutorial_sub_id = PlayersStatus.GetInstance().GetTutorialIdSub();

        switch (id)
        {
            case Consts.TUTORIAL_ID.AREA:
                return current_tutorial_id == id;

            case Consts.TUTORIAL_ID.HELPER_SELECT:
			case Consts.TUTORIAL_ID.BATTLE_1:
				return (int)current_tutorial_id >= 11 && (int)current_tutorial_id < 16;

			case Consts.TUTORIAL_ID.CARD_OPEN:
                return current_tutorial_id == id;

			case Consts.TUTORIAL_ID.FRIEND_OPEN:
				// Also needs area 1 and a stage at index 1 with state above 0.
				return current_tutorial_id == id && m_AreaData.id == 1 && m_StageData[1].state > 0;

            case Consts.TUTORIAL_ID.CARD_EVOL_OPEN:
                return current_tutorial_id == id && m_AreaData.id == 1 && m_StageData[TUTORIAL_EVENT_BATTLE_STAGE_INDEX].state > 0;

			case Consts.TUTORIAL_ID.TOURNAMENT_OPEN:
				// Applies only on sub step 1, which SetStageData sets once stage 2 reaches state
				// 3.
				return current_tutorial_id == id && current_tutorial_sub_id == 1;

			case Consts.TUTORIAL_ID.EVENT_BOSS:
			case Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE:
				// Needs area 1 and stage index 2 either cleared at least three times or showing
				// icon type 3.
				return current_tutorial_id == id && m_AreaData.id == 1 && (m_StageData[TUTORIAL_EVENT_BATTLE_STAGE_INDEX].questClearTotal >= 3 || m_StageData[TUTORIAL_EVENT_BATTLE_STAGE_INDEX].iconType == 3);

            case Consts.TUTORIAL_ID.EVENT_WIZ_CAT:
                return current_tutorial_id == id;

            default:
                break;
        }
		return false;
	}
	/// <summary>
	/// Replaces any existing finger and parents the new one to stage 0, so it scrolls with that
	/// marker.
	/// </summary>
	private void SetTutorialFingerQuest() {
		GameObject.Destroy(finger);
		if(this.StageObj.Length > 0)
		{
			finger = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
			GameObject show = this.StageObj[TUTORIAL_BATTLE_STAGE_INDEX];
			finger.transform.parent = show.transform;
			finger.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -100.0f);
		}
	}
	/// <summary>
	/// Same as the quest finger, on stage index 2, and only when at least three slots exist.
	/// </summary>
	private void SetTutorialFingerEventBossBattle() {
		GameObject.Destroy(finger);
		if(this.StageObj.Length > 2)
		{
			finger = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
			GameObject show = this.StageObj[TUTORIAL_EVENT_BATTLE_STAGE_INDEX];
			finger.transform.parent = show.transform;
			finger.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -100.0f);
		}
	}

	//Review
	private void Review_us() {
		GameObject dialogObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/ReviewDialog"));
		ReviewDialog reviewDialog = dialogObj.GetComponent<ReviewDialog>();
		reviewDialog.SetOnCloseCompleteDelegate((int result) => {
			if(result == 0) {
				SNS.OpenStore.Review();
			}

        });
	}
}
