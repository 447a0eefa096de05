/*
 * Runs the guild screen as a small state machine. Start picks a tutorial branch from the player's
 * tutorial id and fills either the normal or the event layout. Update then advances the state each
 * frame: from INIT it shows the character, message and buttons, plays any event present dialogs
 * one after another, then checks the card count before settling in MAIN. Every button handler acts
 * only in MAIN. Tournament and ranking switch to REQ and disable the buttons while their requests
 * run, and their callbacks end in a GuildManager scene change. The shared state field is written
 * only through ChangeState.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuildMenu : MonoBehaviour 
{
	#region [SERIALIZE VALUE]
	[SerializeField]
	private GameObject	m_normalObjRoot;
	[SerializeField]
	private GameObject	m_eventObjRoot;
	[SerializeField]
	private GameObject	obj_chara;
	[SerializeField]
	private GameObject	obj_message;
	[SerializeField]
	private SysFontText	text_message;
	[SerializeField]
	private GameObject	obj_button;
	[SerializeField]
	private EX2D_Button button_tournament = null;
	[SerializeField]
	private EX2D_Button m_history = null;
	/// <summary>
	/// Tutorial pointer object, created at runtime rather than serialized, and parented to
	/// obj_button. It is destroyed before each re-creation, so at most one pointer made here exists
	/// at a time.
	/// </summary>
	private GameObject	finger;
	
	[SerializeField]
	private GameObject		m_eventRankObj;
	[SerializeField]
	private GameObject		m_rankDisable;
	[SerializeField]
	private GameObject		m_banner;
	[SerializeField]
	private GameObject		m_evChara;
	[SerializeField]
	private EX2D_Button		m_buttonRanking;
	[SerializeField]
	private EX2D_Button		m_buttonRules;
	[SerializeField]
	private exSpriteFont	m_dailyScore;
	
	[SerializeField]
	private SysFontText		m_message;
	
	[SerializeField]
	private GameObject		m_nextRewardBG;
	[SerializeField]
	private GameObject		m_nextRewardBGText;
	[SerializeField]
	private exSprite		m_nextRewardObj;
	[SerializeField]
	private exSpriteFont	m_nextRewardText;
	[SerializeField]
	private exSpriteFont	m_nextRewardScore;
	[SerializeField]
	private GameObject		m_rewardCompleteBG;
	#endregion
	
	/// <summary>
	/// Kinds of event reward dialog. The order they are shown in is set by CreatePresentList, not
	/// by these values.
	/// </summary>
	private enum PresentType
	{
		PERSONAL	= 0,
		DAILY 		= 1,
		TOTAL		= 2
	}

	/// <summary>
	/// One pending reward dialog. index is meaningful only for PERSONAL, where it selects both the
	/// present and its banner; DAILY and TOTAL always use 0.
	/// </summary>
	private class PresentQueueData
	{
		public PresentType type;
		public int index;
	}

	/// <summary>
	/// INIT is zero, so a fresh component starts in INIT unless Start chooses another state.
	/// EVENT_DIALOG, REQ, TUTORIAL_EXEC and INVALID_TUTORIAL_STEP have no case in Update, so they
	/// act as idle states until a callback changes the state.
	/// </summary>
	public enum STATE
	{
		INIT = 0,
		EVENT_DIALOG,
		CARD_MAX_DIALOG,
		MAIN,
		REQ,
		TUTORIAL_TOURNAMENT,
		TUTORIAL_TOURNAMENT_CLEAR,
		TUTORIAL_EXEC,
		INVALID_TUTORIAL_STEP,
	}
	
	/// <summary>
	/// Filled by CreatePresentList and drained one entry at a time by nextPresentDialog.
	/// </summary>
	private Queue<PresentQueueData>		m_presentQue = new Queue<PresentQueueData>();
	private STATE	state;
	/// <summary>
	/// Decides which layout root is shown and whether the ranking and rules buttons start enabled.
	/// </summary>
	private bool	m_isEvent;
	
	void Start () 
	{
		// The area id is formatted as three digits; for example, area 5 loads
		// "Textures/NPC/npc_guild005". The same texture is reused for the event character.
		Texture2D Texturecard = Resources.Load(String.Format("Textures/NPC/npc_guild{0,0:D3}", EL_Singleton<PlayersStatus>.GetInstance().currentAreaId)) as Texture2D;
		obj_chara.renderer.material.mainTexture = Texturecard as Texture2D;
		
		text_message.Text = EL_Singleton<GameManager>.GetInstance().GetGuildMasterData().guildMasterMsg;
		
		// Hidden until Update reaches INIT or the tournament tutorial talk closes.
		obj_chara.SetActive(false);
		obj_message.SetActive(false);
		obj_button.SetActive(false);
		
		Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		// Relies on the tutorial ids being ordered. A player who has not yet reached the
		// tournament step gets an OK dialog and is sent back to the world scene when it closes.
		if (tutorialId < Consts.TUTORIAL_ID.TOURNAMENT)
		{
			ChangeState(STATE.INVALID_TUTORIAL_STEP);
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("TOURNAMENT_OMIT"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			});
		}
		else if (tutorialId == Consts.TUTORIAL_ID.TOURNAMENT)
		{
			ChangeState(STATE.TUTORIAL_TOURNAMENT);
		}
		else if (tutorialId == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR)
		{
			// When GuildRank is above 1, the clear talk plays. Otherwise the state stays INIT and
			// only the pointer is placed over the buttons.
			if (EL_Singleton<PlayersStatus>.GetInstance().GuildRank > 1)
			{
				ChangeState(STATE.TUTORIAL_TOURNAMENT_CLEAR);
			}
			else
			{
				Destroy(finger);
				finger = Instantiate(Resources.Load("Prefabs/Tutorial/Finger")) as GameObject;
				finger.transform.parent = obj_button.transform;
				finger.transform.localPosition = new Vector3(0,0,-100);
			}
		}
		
		
		// Excluding INVALID_TUTORIAL_STEP keeps the normal layout behind the dialog that returns
		// the player to the world scene.
		m_isEvent	= (EL_Singleton<GameManager>.GetInstance().GetPvnEvData() != null) && (state != STATE.INVALID_TUTORIAL_STEP);
		
		if( m_isEvent )
		{
			PvnEvData	pvnEvData	= EL_Singleton<GameManager>.GetInstance().GetPvnEvData();
			int			pt			= pvnEvData.pt;
			int			rank		= pvnEvData.rank;
			string		msg2		= pvnEvData.msg2;
			
    		m_normalObjRoot.SetActive( false );
    		m_eventObjRoot.SetActive( true );
    		
    		/*Rank優位画像*/
    		if(rank > 0)
    		{
    			m_rankDisable.SetActive( false );
    		}
    		else
    		{
    			m_rankDisable.SetActive( true );
    		}
    		
			m_banner.renderer.material.mainTexture	= EL_Singleton<GameManager>.GetInstance().GetPvnEvBanner();
			
			m_evChara.renderer.material.mainTexture	= Texturecard as Texture2D;
			
			m_dailyScore.text	= pt.ToString();
			
			m_eventRankObj.GetComponent<GuildEventRankCtrl>().initialize( rank, GuildEventRankCtrl.Align.ALIGN_RIGHT, 0.75f );
			
			m_message.Text	= msg2;
			
			PvnEvData.TotalScore	ptData = pvnEvData.totalData;
			if(ptData != null)
			{
				m_nextRewardText.text		= ptData.rewardText;
				m_nextRewardScore.text		= ptData.nextPoint.ToString() + "pt";
				
				// rewardType values 1 to 4 map to IMG_NAME[rewardType - 1]; for example, 3 selects
				// "bonus_card". Any other value is treated as all rewards completed.
				if( ptData.rewardType > 0 && ptData.rewardType < 5 )
				{
					string[] IMG_NAME =
					{
						"bonus_crystal",
						"bonus_mate",
						"bonus_card",
						"bonus_gold"
					};
					m_nextRewardObj.SetSprite( m_nextRewardObj.atlas, m_nextRewardObj.atlas.GetIndexByName( IMG_NAME[ptData.rewardType - 1] ) );
					
					/*コンプリート画像非表示*/
					m_rewardCompleteBG.SetActive( false );
				}
				else
				{
					// Hides every next-reward element so that only the completed background
					// remains.
					m_nextRewardBGText.SetActive( false );//次ランク情報の背景
					m_nextRewardObj.gameObject.SetActive( false );
					m_nextRewardText.gameObject.SetActive( false );
					m_nextRewardScore.gameObject.SetActive( false );
					
					/*コンプリート画像の表示*/
					m_rewardCompleteBG.SetActive( true );
					
					// Bobs the completed background 6 local units over 0.4 seconds, and the
					// pingPong loop repeats the motion back and forth.
					iTween.MoveBy
					(
						m_rewardCompleteBG,
						iTween.Hash
						(
							"y", 6f,
							"time", .4f,
							"isLocal", true,
							"easeType", iTween.EaseType.easeOutQuad,
							"loopType", iTween.LoopType.pingPong
						)
					);
				}
			}
			
			// The ranking and rules buttons are usable only in event mode.
			m_buttonRanking.ButtonEnable	= true;
			m_buttonRules.ButtonEnable		= true;
		}
		else
		{
			m_normalObjRoot.SetActive( true );
    		m_eventObjRoot.SetActive( false );
    		
			m_buttonRanking.ButtonEnable	= false;
			m_buttonRules.ButtonEnable		= false;
		}
	}

	void Update ()
	{
		switch ( this.state )
		{
		// Leaves INIT within the same frame: either a present dialog opens and sets EVENT_DIALOG,
		// or the flow moves on to the card check. checkPresentDialog uses the same conditions as
		// CreatePresentList, so a true result always queues at least one entry.
		case STATE.INIT:
			obj_chara.SetActive(true);
			obj_message.SetActive(true);
			obj_button.SetActive(true);
			if( checkPresentDialog() )
			{
				CreatePresentList();
				nextPresentDialog();
			}
			else
			{
				ChangeState( STATE.CARD_MAX_DIALOG );
			}
			break;
		case STATE.CARD_MAX_DIALOG:
			PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
			// A stage id of 0 or more means the player arrived from a stage. The id is reset to -1
			// right away, so the over-capacity prompt can appear only on that arrival.
			bool isFromStage = playersStatus.currentStageId >= 0;
			playersStatus.SetStageId(-1);
			if (isFromStage && playersStatus.UserNowCard > playersStatus.UserMaxCard)
			{
				UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("STAGE_ERROR_CARD_NUM"));
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
				{
					// A result of 1 goes to the card scene to make room; any other result stays on
					// this screen in MAIN.
					if (result == 1)
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
					}
					else
					{
						ChangeState(STATE.MAIN);
					}
				});
			}
			else
			{
				ChangeState(STATE.MAIN);
			}
			break;
		case STATE.TUTORIAL_TOURNAMENT:
			// Waits while the master fade runs. Switching to TUTORIAL_EXEC before opening the talk
			// keeps later frames from opening it again.
			if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
			{
				break;
			}
			ChangeState(STATE.TUTORIAL_EXEC);
			GameObject talkObj = Instantiate(Resources.Load("Prefabs/Talk/Talk")) as GameObject;
			talkObj.transform.parent = base.transform;
			talkObj.transform.localPosition = new Vector3(0, 0, -410);
			EL_Singleton<TalkManager>.GetInstance().Open("tournament", base.gameObject, new TalkManager.OnCloseCompleteDelegte(delegate
			{
				// Advances the tutorial id by one once the tournament talk is closed.
				Consts.TUTORIAL_ID nextTutorialId = (Consts.TUTORIAL_ID)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId()+1;
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress((Consts.TUTORIAL_ID)nextTutorialId, 0, new PlayersStatus.OnTutorialProgressCompleteDelegate(delegate
				{
					// After the progress save completes, the pointer is placed and the state
					// returns to INIT, so the present and card checks run next.
					UnityEngine.Object.Destroy(finger);
					finger = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Tutorial/Finger")) as GameObject);
					finger.transform.parent = obj_button.transform;
					finger.transform.localPosition = new UnityEngine.Vector3(0, 0, -100);
					ChangeState(STATE.INIT);
					obj_chara.SetActive(true);
					UnityEngine.Vector3 localScale = obj_chara.transform.localScale;
					// Vector3.forward is (0,0,1), so x and y start at zero and the iTween tween
					// grows each object back to its saved x and y over 0.25 seconds.
					obj_chara.transform.localScale = UnityEngine.Vector3.forward;
					iTween.ScaleTo(obj_chara, iTween.Hash(new object[]
					{
						"x", 
						localScale.x, 
						"y", 
						localScale.y, 
						"islocal", 
						true, 
						"time", 
						0.25f
					}));
					obj_message.SetActive(true);
					localScale = obj_message.transform.localScale;
					obj_message.transform.localScale = UnityEngine.Vector3.forward;
					iTween.ScaleTo(obj_message, iTween.Hash(new object[]
					{
						"x", 
						localScale.x, 
						"y", 
						localScale.y, 
						"islocal", 
						true, 
						"time", 
						0.25f
					}));
					obj_button.SetActive(true);
					localScale = obj_button.transform.localScale;
					obj_button.transform.localScale = UnityEngine.Vector3.forward;
					iTween.ScaleTo(obj_button, iTween.Hash(new object[]
					{
						"x", 
						localScale.x, 
						"y", 
						localScale.y, 
						"islocal", 
						true, 
						"time", 
						0.25f
					}));
				}), true);
			}), true, null);
			break;
		case STATE.TUTORIAL_TOURNAMENT_CLEAR:
			// Same fade wait as the tournament talk. After this talk, progress value 1 is saved
			// for the current tutorial id and the scene changes to gacha.
			if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
			{
			}
			else
			{
				ChangeState(STATE.TUTORIAL_EXEC);
				GameObject talkClearObj = Instantiate(Resources.Load("Prefabs/Talk/Talk")) as GameObject;
				talkClearObj.transform.parent = base.transform;
				talkClearObj.transform.localPosition = new Vector3(0, 0, -410);
				EL_Singleton<TalkManager>.GetInstance().Open("tournament_clear", base.gameObject, new TalkManager.OnCloseCompleteDelegte(delegate
				{
					EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId(), 1, new PlayersStatus.OnTutorialProgressCompleteDelegate(delegate
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
					}), true);
				}), true, null);
				break;
			}
			break;
		}
	}



	/// <summary>
	/// The button parameter defaults to null, so this handler can also be called without a button.
	/// </summary>
	void OnPressedTournament( EX2D_Button button = null )
	{
		if( state != STATE.MAIN )
		{
			return;
		}

		// REQ plus disabled buttons block further presses until the request callback returns.
		ChangeState( STATE.REQ );
		setButtanStateAll( false );
		
		// Request Pvn Match User Data.
		NetworkRequestManager.GetInstance().requestPvnMatchUser( OnPvnMatchUserComplete );
	}

	void OnPvnMatchUserComplete( int result, string rankUpComment, ArrayList matchUserDataList, UserStatusData userStatusData )
	{
		// A negative result is an error. Choosing 0 in the dialog returns to MAIN with the buttons
		// re-enabled; any other choice retries the same request with this same callback.
		if( 0 > result )
		{
			Debug.LogError( "Fatal error:" + result );
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, result, (int _result)=>{
				if ( _result == 0 )
				{
					ChangeState( STATE.MAIN );
					setButtanStateAll(true);
				}
				else
				{
					NetworkRequestManager.GetInstance().requestPvnMatchUser( OnPvnMatchUserComplete );
				}
			} );
			return;
		}
		// On success the state stays REQ. The match data is stored in GameManager before the scene
		// change reads it.
		EL_Singleton<GameManager>.GetInstance().SetPvnRankUpComment( rankUpComment );
		EL_Singleton<GameManager>.GetInstance().SetPvnMatchUserDataList( matchUserDataList );
		
		EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData( userStatusData, true );

		QuestDataForPvn	questData		= EL_Singleton<GameManager>.GetInstance().GetPvnData().questDataForPvn;
		// The stage title is cleared on the shared quest data object before it becomes the current
		// quest.
		questData.stageTitle			= string.Empty;
		EL_Singleton<GameManager>.GetInstance().SetCurrentQuestData( questData );

		// The PVN scene opens only after the deck textures have finished loading.
		EL_Singleton<GameManager>.GetInstance().LoadAllUserDeckSmallTextures( () =>
		{
			EL_Singleton<GuildManager>.GetInstance().ChangeScene( GuildManager.SCENE.PVN, false );
		} );
	}

	void OnPressedEventRanking( EX2D_Button button = null )
	{
		if( state != STATE.MAIN )
		{
			return;
		}

		ChangeState( STATE.REQ );
		setButtanStateAll( false );
		
		// Chains three steps: ranking data loads, then OnPvnEventRankingComplete loads the images,
		// then OnPvnEventRankingLoadImg opens the ranking scene.
		EL_Singleton<GuildManager>.GetInstance().loadRankingData(GuildManager.RankingType.DAILY, 1, OnPvnEventRankingComplete);
	}
	
	void OnPressedEventRules(EX2D_Button button = null)
	{
		if( state != STATE.MAIN )
		{
			return;
		}
		
		// Unlike the other handlers, this one leaves the state and buttons unchanged. The rules
		// page address is HOST plus the event's url.
		UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/System/Notification" ) );
		
		EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + EL_Singleton<GameManager>.GetInstance().GetPvnEvData().url, GameString.GetString( "PVN_EV_RULE" ) );
	}
	
	void OnPvnEventRankingComplete()
	{
		EL_Singleton<GuildManager>.GetInstance().loadRankingImg(OnPvnEventRankingLoadImg);
		
	}
	
	void OnPvnEventRankingLoadImg()
	{
		EL_Singleton<GuildManager>.GetInstance().ChangeScene( GuildManager.SCENE.EVENT_RANKING, false );
	}
	
	/// <summary>
	/// Opens the history scene directly, without a request and without disabling the buttons.
	/// </summary>
	void OnPvnEventHistory()
	{
		if( state != STATE.MAIN )
		{
			return;
		}
		
		EL_Singleton<GuildManager>.GetInstance().ChangeScene( GuildManager.SCENE.EVENT_HISTORY, false );
	}
	
	
	/// <summary>
	/// Covers only the tournament, ranking and rules buttons; m_history is not changed here.
	/// </summary>
	void setButtanStateAll( bool isEnable )
	{
		button_tournament.ButtonEnable	= isEnable;
		m_buttonRanking.ButtonEnable	= isEnable;
		m_buttonRules.ButtonEnable		= isEnable;
	}
	
	/// <summary>
	/// Each reward kind counts only when its banner is also present. Personal rewards need both the
	/// present list and the banner list to be non-empty.
	/// </summary>
	bool checkPresentDialog()
	{
		if( EL_Singleton<GameManager>.GetInstance().GetPvnEvPresent() != null 
		 && EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentBanner() != null )
		{
			return true;
		}

		if( EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal().Count > 0 &&
		    EL_Singleton<GameManager>.GetInstance().GetPvnEvPersonalBanner().Count > 0 )
		{
			return true;
		}

		if( EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentTotal() != null 
		    && EL_Singleton<GameManager>.GetInstance().GetPvnEvTotalBanner() != null )
		{
			return true;
		}

		return false;
	}

	void CreatePresentList()
	{
		m_presentQue.Clear();

		// Personal entries are queued first, then daily, then total. For example, two personal
		// presents plus a daily one give the order P0, P1, DAILY.
		if( EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal().Count > 0 &&
			EL_Singleton<GameManager>.GetInstance().GetPvnEvPersonalBanner().Count > 0 )
		{
			// Entry i pairs present i with banner i, so the banner list needs at least as many
			// entries as the present list.
			for (int i = 0; i < EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal().Count; i++)
			{
				PresentQueueData queue = new PresentQueueData();
				queue.type = PresentType.PERSONAL;
				queue.index = i;

				m_presentQue.Enqueue( queue );
			}
		}

		if( EL_Singleton<GameManager>.GetInstance().GetPvnEvPresent() != null &&
		    EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentBanner() != null )
		{
			PresentQueueData queue = new PresentQueueData();
			queue.type = PresentType.DAILY;
			queue.index = 0;
			
			m_presentQue.Enqueue( queue );
		}

		if( EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentTotal() != null &&
		    EL_Singleton<GameManager>.GetInstance().GetPvnEvTotalBanner() != null )
		{
			PresentQueueData queue = new PresentQueueData();
			queue.type  = PresentType.TOTAL;
			queue.index = 0;
			
			m_presentQue.Enqueue( queue );
		}
	}

	void CreatePvnEvPresent( PvnEventPresent pvnEvPresentData, Texture2D pvnEvPresentBanner )
	{
		// EVENT_DIALOG makes Update idle while the dialog is open. The close delegate calls
		// nextPresentDialog, which chains to the next dialog.
		ChangeState( STATE.EVENT_DIALOG );
		GuildEventDialog zGuildEvDlg = ((GameObject)Instantiate ( Resources.Load( "Prefabs/Guild/GuildEventDialog" ) )).GetComponent<GuildEventDialog>();
		zGuildEvDlg.transform.parent			= gameObject.transform;
		// Centers the dialog in x and y, and uses its current world z as its local z.
		zGuildEvDlg.transform.localPosition		= new UnityEngine.Vector3( 0f, 0f, zGuildEvDlg.transform.position.z );
		zGuildEvDlg.transform.localScale		= UnityEngine.Vector3.one;
		zGuildEvDlg.initialize
		(
			GuildEventDialog.RewardType.DAILY,
			pvnEvPresentData.present,
			pvnEvPresentData.rank,
			pvnEvPresentData.date,
			pvnEvPresentBanner,
			delegate
			{
				nextPresentDialog();
			}
		);
	}

	void CreatePvnEvPresentPersonal( PvnEventPresentPersonalData presentData, Texture2D presentBanner )
	{
		ChangeState( STATE.EVENT_DIALOG );
		GuildEventDialog zGuildEvDlg = ((GameObject)Instantiate ( Resources.Load( "Prefabs/Guild/GuildEventDialog" ) )).GetComponent<GuildEventDialog>();
		zGuildEvDlg.transform.parent			= gameObject.transform;
		zGuildEvDlg.transform.localPosition		= new UnityEngine.Vector3( 0f, 0f, zGuildEvDlg.transform.position.z );
		zGuildEvDlg.transform.localScale		= UnityEngine.Vector3.one;
		// Personal rewards pass the score in the slot that the other dialog kinds use for rank,
		// and 0 for the date.
		zGuildEvDlg.initialize
		(
			GuildEventDialog.RewardType.SCORE,
			presentData.present,
			presentData.score,
			0,
			presentBanner,
			delegate
			{
				nextPresentDialog();
			}
		);
	}

	void CreatePvnEvPresentTotal( PvnEventPresentTotalData presentData, Texture2D presentBanner )
	{
		ChangeState( STATE.EVENT_DIALOG );
		GuildEventDialog zGuildEvDlg = ((GameObject)Instantiate ( Resources.Load( "Prefabs/Guild/GuildEventDialog" ) )).GetComponent<GuildEventDialog>();
		zGuildEvDlg.transform.parent			= gameObject.transform;
		zGuildEvDlg.transform.localPosition		= new UnityEngine.Vector3( 0f, 0f, zGuildEvDlg.transform.position.z );
		zGuildEvDlg.transform.localScale		= UnityEngine.Vector3.one;
		zGuildEvDlg.initialize
		(
			GuildEventDialog.RewardType.TOTAL,
			presentData.present,
			presentData.rank,
			0,
			presentBanner,
			delegate
			{
				nextPresentDialog();
			}
		);
	}

	void nextPresentDialog()
	{
		// An empty queue, or an entry of unknown type, moves on to the card check. Present data is
		// read fresh from GameManager each time an entry is shown.
		if( m_presentQue.Count > 0 )
		{
			PresentQueueData queue = m_presentQue.Dequeue();

			if( queue.type == PresentType.DAILY )
			{
				CreatePvnEvPresent( EL_Singleton<GameManager>.GetInstance().GetPvnEvPresent(), EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentBanner() );
			}
			else if( queue.type == PresentType.PERSONAL )
			{
				CreatePvnEvPresentPersonal( EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal()[queue.index],
				                            EL_Singleton<GameManager>.GetInstance().GetPvnEvPersonalBanner()[queue.index]);
			}
			else if ( queue.type == PresentType.TOTAL )
			{
				CreatePvnEvPresentTotal( EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentTotal(),
				                         EL_Singleton<GameManager>.GetInstance().GetPvnEvTotalBanner() );
			}
			else
			{
				Debug.LogError( "Unknown Pvn Event Present Data." );
				ChangeState( STATE.CARD_MAX_DIALOG );
			}
		}
		else
		{
			ChangeState( STATE.CARD_MAX_DIALOG );
		}
	}



	/// <summary>
	/// The only place the state field is assigned, so every transition passes through here.
	/// </summary>
	void ChangeState( STATE next_state )
	{
		this.state = next_state;
		return;
	}
}
