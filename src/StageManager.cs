/*
 * Runs the stage screen for one stage: it builds a row for each available quest in GameManager's
 * quest list, plays an opening tween chain, and then takes the player through choosing a quest, a
 * helper and a deck before it asks the server for quest step data. Control moves through iTween
 * oncomplete messages and through network and dialog callbacks, and the state field decides which
 * input handlers act at each step. stageQuest and stageQuest_pos are parallel lists holding the
 * shown rows and their home positions. current_quest_index points into those lists, while
 * current_quest_list_index points into the full quest list and is what the owner's close delegate
 * receives when a quest starts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton screen controller, so other code reaches it with StageManager.GetInstance(). Init must
/// be called once before input is expected, because it builds the rows that every later step
/// indexes.
/// </summary>
public class StageManager : EL_Singleton<StageManager>
{

    /// <summary>
    /// Screen phases. Each input handler checks this value first and returns early when the phase
    /// does not match, so a tap during a tween or a server request does nothing.
    /// </summary>
    public enum STATE
    {
        /// <summary>
        /// The field's default value. It stays INIT until the opening tween chain reaches
        /// OnOpenComplete.
        /// </summary>
        INIT,
        /// <summary>
        /// The quest list is shown and a row can be picked; Back closes the whole window.
        /// </summary>
        MAIN,
        /// <summary>
        /// Rows have moved aside and the helper list is open; Back returns to MAIN.
        /// </summary>
        HELPER_SELECT,
        /// <summary>
        /// The deck selector and the Yes/No buttons are shown; Back or No returns to HELPER_SELECT.
        /// </summary>
        DIALOG,
        /// <summary>
        /// Set while the pre-start checks and the quest step request run; OnQuestConfirmComplete
        /// sets DIALOG again.
        /// </summary>
        CONFIRM,
    }

    public delegate void OnCloseStageCompleteDelegate( int result );

    /// <summary>
    /// Index into stageQuest, the shown rows only, not into the full quest list; it is used for the
    /// finger hint on stage id 1.
    /// </summary>
    public const int TUTORIAL_BATTLE_QUEST_INDEX = 0;
    /// <summary>
    /// Used on stage id 3, and only when at least four rows exist, so index 3 is always valid.
    /// </summary>
    public const int TUTORIAL_EVENT_BATTLE_QUEST_INDEX = 3;
    public const int ERROR_SHORTAGE_ACTION = -1;
    public const int ERROR_DECK_COST_OVER = -2;
    /// <summary>
    /// Same value as ERROR_SHORTAGE_ACTION; the two are told apart by which callback receives the
    /// result.
    /// </summary>
    public const int ERROR_SHORTAGE_CRYSTAL = -1;

    private STATE state;
    public GameObject Explain;
    public GameObject QuestList;
    public GameObject BackButton;
	public DeckSelector	Deck;
    public HelperListManager helperList;
	public GameObject ButtonYes;
	public GameObject ButtonNo;
    public TouchCollision touchCollision;
    public GameObject helperTitleObject;
    public exSpriteFont helperTitle;

    public SysFontText titleText;
    public SysFontText exlainText;
    public GameObject obj_npc;

    private GameObject finger;
    private GameObject selectHelperFinger;
    /// <summary>
    /// Rows exist only for quests whose state is not 0, so index k here may differ from the quest's
    /// index in the full list.
    /// </summary>
    private List<GameObject> stageQuest;
    /// <summary>
    /// Home position for the row at the same index in stageQuest; x is always 0, and y comes from
    /// the row's index in the full list.
    /// </summary>
    private List<Vector2> stageQuest_pos;

    private bool isEnable;
    public float quest_list_y = -130.0f;
    public float quest_line_height = 87.5f;

    /// <summary>
    /// Index into stageQuest, found by counting the visible quests before the chosen one.
    /// </summary>
    private int current_quest_index;
    private int current_quest_list_index;
    private QuestData current_quest_data;
    private OnCloseStageCompleteDelegate onCloseStageCompleteDelegate;
	/// <summary>
	/// Stays -1 until the first helper tap in the helper list.
	/// </summary>
	private int	   selectedHelperUserId = -1;
	/// <summary>
	/// Guards the helper tap callback so that only the first tap acts until DialogToHelperSelect
	/// clears it.
	/// </summary>
	private bool isHelperSelected = false;
	public Camera overlayCamera;

    protected override void Initialize()
    {
    }
    /// <summary>
    /// Buttons are disabled first so nothing reacts while the opening animation runs;
    /// OnOpenComplete enables them again.
    /// </summary>
    public void Init()
    {
        SetEnable( false );
        Open();
    }

    void Update()
    {
    }

    /// <summary>
    /// Builds the rows and sets every animated object to its collapsed start, then begins the chain
    /// Explain scale, QuestList scale, row slides, OnOpenComplete.
    /// </summary>
    void Open()
    {
        ArrayList questList = GameManager.GetInstance().GetQuestDataList();
        stageQuest = new List<GameObject>();
        stageQuest_pos = new List<Vector2>();

        StageData stageData = GameManager.GetInstance().GetCurrentStageData();
        for ( int i = 0; i < questList.Count; i++ )
        {
            QuestData questData = (QuestData)questList[i];
            // Quests with state 0 get no row, but i still advances, so each later row keeps the
            // slot of its full-list index and skipped slots stay empty.
            if ( questData.state == 0 ) continue; //skip

            GameObject _quest = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Stage/StageQuest") );
            // With the defaults, the quest at full-list index 2 sits at y = -130 - 2 * 87.5 =
            // -305.
            Vector2 pos = new Vector2( 0, quest_list_y - i * quest_line_height );
            _quest.transform.parent = QuestList.transform;
            // Each row starts 500 units to the right, off to the side, and OnQuestListComplete
            // slides it to x 0.
            _quest.transform.localPosition = new Vector3( 500, pos.y, -10 );
            _quest.transform.localScale = Vector3.one;
            _quest.GetComponent<StageQuest>().SetQuestInfo( i, stageData, questData );
            stageQuest.Add( _quest );
            stageQuest_pos.Add( pos );
        }

        // "@@" in stage text is turned into a line break for the label.
        titleText.Text = stageData.name.Replace( "@@", "\n" );
        exlainText.Text = stageData.text.Replace( "@@", "\n" );
        Texture2D[] npcImg = GameManager.GetInstance().GetCurrentStageNpcTexture();
        // The NPC object is hidden when no texture array comes back or its first entry is null.
        if ( npcImg == null || npcImg[0] == null )
        {
            obj_npc.SetActive( false );
        }
        else
        {
            obj_npc.renderer.material.mainTexture = npcImg[0];
            obj_npc.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
        }
       
        // Collapsed start states: the list is flattened on y, the explain panel is scaled to zero,
        // and the back button is pushed 500 units left; OnQuestListComplete adds the 500 back.
        QuestList.transform.localScale = new Vector3( 1, 0, 1 );
        Explain.transform.localScale = Vector3.zero;
        BackButton.transform.localPosition += (Vector3.right * -500);
		Deck.gameObject.SetActive( false );

		//チュートリアル中はデッキ編成チュートリアルが終わるまではデッキを触らせないようにする。
        if ( PlayersStatus.GetInstance().TutorialId < Consts.TUTORIAL_ID.CARD_DECK )
		{
			// Deck edits are blocked until the CARD_DECK tutorial step is reached.
			Deck.lockDeck = true;
		}

        // The oncomplete message goes to this gameObject and starts the next animation step.
        iTween.ScaleTo( Explain.gameObject, iTween.Hash( "scale", Vector3.one, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnExplainComplete", "oncompletetarget", gameObject ) );
    }

    void OnExplainComplete()
    {
        // Only y is tweened from 0 to 1, so the list unfolds vertically.
        iTween.ScaleTo( QuestList.gameObject, iTween.Hash( "y", 1, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnQuestListComplete", "oncompletetarget", gameObject ) );
    }

    void OnQuestListComplete()
    {
        for ( int i = 0; i < stageQuest.Count; i++ )
        {
            // Row i starts after i * 0.1 s and lasts 0.2 s, so the last row finishes last; with 4
            // rows it ends at 0.5 s. Only the last row sends OnStageQuestComplete. When no quest
            // is visible, no tween names it, so OnOpenComplete is not reached from here.
            iTween.MoveTo( stageQuest[i], iTween.Hash( "x", 0, "islocal", true, "time", 0.2f, "delay", i * 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", ((i == stageQuest.Count - 1) ? "OnStageQuestComplete" : "dummy"), "oncompletetarget", gameObject ) );
        }
        iTween.MoveTo( BackButton.gameObject, iTween.Hash( "x", BackButton.transform.localPosition.x + 500, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad ) );
    }

    void OnStageQuestComplete()
    {
        OnOpenComplete();
    }

    /// <summary>
    /// End of the opening chain: input opens and, during the helper-select, first-battle or
    /// event-boss tutorials, a finger prefab is placed over the target row.
    /// </summary>
    void OnOpenComplete()
    {
        state = STATE.MAIN;
        SetEnable( true );

        StageData stageData = GameManager.GetInstance().GetCurrentStageData();
        if ( AreaManager.GetInstance() != null )
        {
            if ( AreaManager.GetInstance().isTutorialTrriger( Consts.TUTORIAL_ID.HELPER_SELECT ) || AreaManager.GetInstance().isTutorialTrriger( Consts.TUTORIAL_ID.BATTLE_1 ) )
            {
                GameObject.Destroy( finger );
                // The finger is added only on stage id 1 and only when at least one row exists, so
                // index 0 is valid.
                if ( stageQuest.Count > 0 && stageData.id == 1 )
                {
                    finger = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Tutorial/Finger") );
                    GameObject quest = stageQuest[TUTORIAL_BATTLE_QUEST_INDEX];
                    finger.transform.parent = quest.transform;
                    finger.transform.localPosition = new Vector3( 0, 0, -10 );
                }
            }
            else if ( AreaManager.GetInstance().isTutorialTrriger( Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE ) )
            {
                GameObject.Destroy( finger );
                if ( stageQuest.Count > 3 && stageData.id == 3 )
                {
                    finger = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Tutorial/Finger") );
                    GameObject quest = stageQuest[TUTORIAL_EVENT_BATTLE_QUEST_INDEX];
                    finger.transform.parent = quest.transform;
                    finger.transform.localPosition = new Vector3( 0, 0, -10 );
                }
            }
        }
    }

    /// <summary>
    /// Ignored outside MAIN, so a second tap during the slide-out has no effect.
    /// </summary>
    public void QuestSelected( int _index )
    {
        if ( state != STATE.MAIN )
        {
            return;
        }

        ArrayList questList = GameManager.GetInstance().GetQuestDataList();
        current_quest_list_index = _index;
        // _index is read as a position in the full quest list, because it indexes questList
        // directly.
        current_quest_data = (QuestData)questList[_index];
        current_quest_index = 0;
        // Maps the full-list index to a row index. With quest states [1, 0, 1, 1] and _index 3,
        // two visible quests come before it, so current_quest_index is 2.
        for ( int i = 0; i < _index; i++ )
        {
            if ( ((QuestData)questList[i]).state != 0 ) current_quest_index++;
        }

        state = STATE.HELPER_SELECT;
        SoundManager.GetInstance().Play( SoundManager.SE.Decide );
        // The tutorial finger is hidden rather than destroyed so that OnCloseStageQuestComplete
        // can show it again.
        if ( finger != null )
        {
            finger.SetActive( false );
        }

        OpenDialog();
    }
    /// <summary>
    /// The chosen row slides left to x -500 and all other rows slide right to x 500, with the same
    /// i * 0.1 s stagger.
    /// </summary>
    void OpenDialog()
    {
        for ( int i = 0; i < stageQuest.Count; i++ )
        {
            if ( i == current_quest_index )
            {
                // Only the chosen row's tween sends OnOpenListComplete, so the helper list can
                // open while later rows are still moving.
                iTween.MoveTo( stageQuest[i], iTween.Hash( "x", -500, "islocal", true, "time", 0.2f, "delay", i * 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnOpenListComplete", "oncompletetarget", gameObject ) );
            }
            else
            {
                iTween.MoveTo( stageQuest[i], iTween.Hash( "x", 500, "islocal", true, "time", 0.2f, "delay", i * 0.1f, "easetype", iTween.EaseType.linear ) );
            }
        }
    }
    void OnOpenListComplete()
    {
		OpenHelperList();
	}
	/// <summary>
	/// Sets up and opens the helper list, widens the touch area to the full screen, and adds
	/// tutorial hints when the tutorial id calls for them.
	/// </summary>
	void OpenHelperList()
	{
		helperList.Initialize();
		helperList.Setup();
        helperList.transform.localScale = Vector3.one;
        isHelperSelected = false;
		var helperDatas = GameManager.GetInstance().GetHelpersWithoutExpired();
        // On the first tap the helper is recorded, the list closes around that helper, and the
        // dialog step begins at once.
        helperList.SetHelperListData( helperDatas, helperData =>
        {
            if ( !isHelperSelected )
            {
                isHelperSelected = true;
                GameObject.Destroy( selectHelperFinger );
                selectedHelperUserId = helperData.status.userId;
                // The call passes the chosen helper's user id and -170f along with the 0.3 s
                // duration.
                helperList.CloseList( 0.3f, helperData.status.userId,-170f);
				// Called straight after CloseList starts, so the deck step does not wait for the
				// 0.3 s list close.
				OnHelperCloseComplete();
            }
        } );
		helperList.OpenList( 0.3f );
        touchCollision.gameObject.SetActive( true );
        BoxCollider col = touchCollision.GetComponentInChildren<BoxCollider>();
        if ( col != null )
        {
            // World width seen by the orthographic UI camera: for example, size 320 at 1136x640
            // gives 320 * 2 * 1.775 = 1136, so the collider spans the whole screen.
            float width = GameManager.GetInstance().UICamera.orthographicSize * 2 * ((float)Screen.width / (float)Screen.height);
            Vector3 size = col.bounds.size;
            col.size = new Vector3( width, size.y, size.z );
        }

		//ヘルパーチュートリアル特別対応
		if ( PlayersStatus.GetInstance().TutorialId <= Consts.TUTORIAL_ID.HELPER_SELECT )
        {
			// For players at or before the helper-select step, the talk sequence runs first, and
			// touch input and the finger are set up only in its callback.
			OpenHelperSelectTutorial(() => {
	            if ( selectHelperFinger != null )
	            {
	                GameObject.Destroy( selectHelperFinger );
	            }
	            selectHelperFinger = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Tutorial/Finger") );
	            selectHelperFinger.transform.parent = transform;
	            selectHelperFinger.transform.position = new Vector3( -2000, 0, -10 );
	            touchCollision.gameObject.SetActive( true );
	            touchCollision.Initialize( helperList.gameObject, "OnTouch", "OnSwipe", 16 );
			});
		}
		else
		{
			// Players up to the first battle get the finger hint, but without the talk sequence.
			if (PlayersStatus.GetInstance().TutorialId <= Consts.TUTORIAL_ID.BATTLE_1)
			{
				if ( selectHelperFinger != null )
				{
					GameObject.Destroy( selectHelperFinger );
				}
				selectHelperFinger = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Tutorial/Finger") );
				selectHelperFinger.transform.parent = transform;
				selectHelperFinger.transform.position = new Vector3( -2000, 0, -10 );
			}

			touchCollision.gameObject.SetActive( true );
			touchCollision.Initialize( helperList.gameObject, "OnTouch", "OnSwipe", 16 );
		}

        helperTitleObject.SetActive( true );
        helperTitle.text = GameString.GetString( "HELPER_SELECT_TITLE" );
        helperTitle.Commit();
    }

    void OnHelperCloseComplete()
    {
        // Turns off helper-list touch and the title and moves to DIALOG; the deck opens afterwards
        // through OnSelectHelperComplete.
        touchCollision.gameObject.SetActive( false );
        helperTitleObject.SetActive( false );
        state = STATE.DIALOG;
		OnSelectHelperComplete();
    }

    //ヘルパー選択完了時に呼ばれる
    void OnSelectHelperComplete()
    {
        // The deck UI is built only after the deck's small textures finish loading. DIALOG is
        // already set, but Yes and No stay scaled to zero until OnOpenDeckComplete.
        GameManager.GetInstance().LoadAllUserDeckSmallTextures(() =>
        {
            Deck.gameObject.SetActive(true);
            Deck.InitDeck( OnOpenDeckComplete );

            // The Yes and No buttons start with zero width so OnOpenDeckComplete can grow them
            // horizontally.
            ButtonYes.transform.localScale = new Vector3( 0, 1, 1 );
            ButtonNo.transform.localScale = new Vector3( 0, 1, 1 );
            ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = true;
            ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = true;

            Vector3 pos = stageQuest[current_quest_index].transform.localPosition;
            // The chosen row moves to 20 units below the first shown row's home y; with the
            // defaults and quest 0 visible, that is -150.
            pos.y = stageQuest_pos[0].y - 20;
            stageQuest[current_quest_index].transform.localPosition = pos;
            iTween.MoveTo( stageQuest[current_quest_index], iTween.Hash( "x", 0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear ) );
        } );
    }

    void OnOpenDeckComplete()
    {
        iTween.ScaleTo( ButtonYes, iTween.Hash( "x", 1, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear ) );
        iTween.ScaleTo( ButtonNo, iTween.Hash( "x", 1, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear ) );
    }

    /// <summary>
    /// Closes the deck and hides the chosen helper entry; OnCloseDeckComplete then returns the rows
    /// to their home positions.
    /// </summary>
    void CloseDialog()
    {
        Deck.CloseAnimation(()=> OnCloseDeckComplete());

        ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
        ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
        helperList.HiddenItem( 0.2f, selectedHelperUserId );
    }

    void OnCloseDeckComplete()
    {
        Deck.gameObject.SetActive( false );
        for ( int i = 0; i < stageQuest.Count; i++ )
        {
            // Both x and y are restored, because the chosen row may have been raised in
            // OnSelectHelperComplete. The chosen row starts with no delay, and only the last row
            // sends OnCloseStageQuestComplete.
            iTween.MoveTo( stageQuest[i], iTween.Hash( "x", stageQuest_pos[i].x, "y", stageQuest_pos[i].y, "islocal", true, "time", 0.2f, "delay", (i == current_quest_index ? 0 : i * 0.1f), "easetype", iTween.EaseType.linear, "oncomplete", ((i == stageQuest.Count - 1) ? "OnCloseStageQuestComplete" : "dummy"), "oncompletetarget", gameObject ) );
            EX2D_Button btn = stageQuest[i].GetComponentInChildren<EX2D_Button>();
            if ( btn != null )
            {
                btn.ButtonEnable = true;
            }
        }
    }

    /// <summary>
    /// End of a return to the list: the tutorial finger hidden in QuestSelected is shown again and
    /// MAIN is restored.
    /// </summary>
    void OnCloseStageQuestComplete()
    {
        if ( finger != null )
        {
            finger.SetActive( true );
        }
        state = STATE.MAIN;
    }

    public void OnPressedYes( EX2D_Button button )
    {
        // Yes or No is also ignored while the deck is animating, so a confirm can't start on a
        // half-open deck.
        if ( state != STATE.DIALOG || Deck.isMoving ) return;
        QuestConfirm();
    }

    public void OnPressedNo( EX2D_Button button )
    {
        if ( state != STATE.DIALOG || Deck.isMoving ) return;
        DialogToHelperSelect();
    }

    /// <summary>
    /// Back steps one phase backwards; in INIT and CONFIRM it does nothing.
    /// </summary>
    void OnBackButton( EX2D_Button button )
    {
        if ( state == STATE.MAIN )
        {
            CloseWindow();
        }
        else if ( state == STATE.HELPER_SELECT )
        {
            HelperSelectToMain();
        }
        else if ( state == STATE.DIALOG )
        {
            DialogToHelperSelect();
        }
    }

    void CloseWindow()
    {
        SetEnable( false );
        // No oncompletetarget is given, so iTween sends OnCloseStageComplete to this same
        // gameObject once the window has collapsed on y.
        iTween.ScaleTo( gameObject, iTween.Hash( "y", 0, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCloseStageComplete" ) );
    }

    /// <summary>
    /// Returns from helper selection straight to the list without passing through the dialog.
    /// </summary>
    void HelperSelectToMain()
    {
        helperList.CloseList( 0.3f );
        helperTitleObject.SetActive( false );

        for ( int i = 0; i < stageQuest.Count; i++ )
        {
            // y is set at once before x is tweened, because after a round trip through the dialog
            // the chosen row still has the raised y from OnSelectHelperComplete.
            Vector3 pos = stageQuest[i].transform.localPosition;
            pos.y = stageQuest_pos[i].y;
            stageQuest[i].transform.localPosition = pos;
            iTween.MoveTo( stageQuest[i], iTween.Hash( "x", stageQuest_pos[i].x, "islocal", true, "time", 0.2f, "delay", (i == current_quest_index ? 0 : i * 0.1f), "easetype", iTween.EaseType.linear, "oncomplete", ((i == stageQuest.Count - 1) ? "OnCloseStageQuestComplete" : "dummy"), "oncompletetarget", gameObject ) );
            EX2D_Button btn = stageQuest[i].GetComponentInChildren<EX2D_Button>();

            if ( btn != null )
            {
                btn.ButtonEnable = true;
            }
        }

        if ( selectHelperFinger != null )
        {
            GameObject.Destroy( selectHelperFinger );
        }
    }

    /// <summary>
    /// Input stays off until the deck's close animation ends; the callback then sets HELPER_SELECT
    /// and turns input back on.
    /// </summary>
    void DialogToHelperSelect()
    {
        SetEnable( false );
        Deck.CloseAnimation( () =>
       {
           Deck.gameObject.SetActive( false );
           SetEnable( true );
           state = STATE.HELPER_SELECT;
       } );
        ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
        ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
        iTween.ScaleTo( ButtonYes, iTween.Hash( "x", 0f, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear ) );
        iTween.ScaleTo( ButtonNo, iTween.Hash( "x", 0f, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear ) );

		// Puts the chosen helper back in the list, and clearing isHelperSelected lets the next tap
		// choose again.
		helperList.Reposition( 0.2f, selectedHelperUserId );
		isHelperSelected = false;
        helperTitleObject.SetActive( true );
        touchCollision.gameObject.SetActive( true );
        // The chosen row goes back to x -500, where OpenDialog placed it while the helper list is
        // shown.
        iTween.MoveTo( stageQuest[current_quest_index], iTween.Hash( "x", -500, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear ) );
		if ( PlayersStatus.GetInstance().TutorialId == Consts.TUTORIAL_ID.BATTLE_1 )
		{
			if ( selectHelperFinger != null )
			{
				GameObject.Destroy( selectHelperFinger );
			}
			selectHelperFinger = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Tutorial/Finger") );
			selectHelperFinger.transform.parent = transform;
			selectHelperFinger.transform.position = new Vector3( -2000, 0, -10 );
		}
    }

    public void OnCloseStageComplete()
    {
        if ( onCloseStageCompleteDelegate != null )
        {
            // The owner gets -1 for a cancel; a started quest gets current_quest_list_index, which is
            // zero or more.
            onCloseStageCompleteDelegate( -1 ); //キャンセルの時は-1を渡す
        }
    }

    void OnComplete()
    {
        GameObject.Destroy( gameObject );
    }

    public void SetCloseStageCompleteDelegate( OnCloseStageCompleteDelegate handle )
    {
        onCloseStageCompleteDelegate = handle;
    }

    /// <summary>
    /// The back, Yes and No buttons are always switched together.
    /// </summary>
    public void SetEnable( bool _isEnable )
    {
        isEnable = _isEnable;
        BackButton.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
        ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
        ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
    }

    public bool IsEnable()
    {
        return isEnable;
    }

    /// <summary>
    /// Runs local checks in a fixed order (card count, stamina cap, rank, then the device check)
    /// and shows the first failure in a dialog; only when all pass does it request quest step data.
    /// </summary>
    void QuestConfirm()
    {
        PlayersStatus _status = PlayersStatus.GetInstance();

        // Entering CONFIRM and disabling input blocks further Yes, No and Back presses until
        // OnQuestConfirmComplete or a scene change.
        state = STATE.CONFIRM;
        Deck.lockDeck = true;
        SetEnable( false );

        // The device check runs first, but its result is acted on only after the three player
        // checks pass.
        var errorCode = Game.Device.Injustice.Check();
        if ( _status.UserNowCard > _status.UserMaxCard )
        {
            //SE再生
            SoundManager.GetInstance().Play( SoundManager.SE.Cancel );
            //ダイアログ生成
            GameObject prefab = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
            // The Dialog prefab is instantiated before DialogManager is configured. A Yes result
            // (1) changes to the card scene, and any other result restores the dialog state.
            DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, null, GameString.GetString( "STAGE_ERROR_CARD_NUM" ) );
            DialogManager.GetInstance().SetAutoDestroy( true );
            DialogManager.GetInstance().SetOnCloseCompleteDelegate( ( result ) =>
             {
                 //ガチャにとぶ
                 if ( result == 1 )
                 {
                     EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.CARD_MAIN );
                 }
                 else
                 {
                     OnQuestConfirmComplete(); //元に戻す
                 }
             } );
        }

        else if ( current_quest_data.requiredAction > _status.MaxStamina )
        {
            //SE再生
            SoundManager.GetInstance().Play( SoundManager.SE.Cancel );
            //ダイアログ生成
            GameObject prefab = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
            // Shown when the quest needs more action than the player's maximum stamina, so
            // recovering stamina could not help.
            DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "STAGE_ERROR_MP_MAX" ) );
            DialogManager.GetInstance().SetAutoDestroy( true );
            DialogManager.GetInstance().SetOnCloseCompleteDelegate( ( result ) => { OnQuestConfirmComplete(); } );
        }
        else if ( current_quest_data.requiredRating > _status.GuildRank )
        {
            //SE再生
            SoundManager.GetInstance().Play( SoundManager.SE.Cancel );
            //ダイアログ生成
            GameObject prefab = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
            DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "STAGE_ERROR_RANK" ) );
            DialogManager.GetInstance().SetAutoDestroy( true );
            DialogManager.GetInstance().SetOnCloseCompleteDelegate( ( result ) => { OnQuestConfirmComplete(); } );

            // Failing the rank check while at the TOURNAMENT_OPEN tutorial step also records
            // progress 1 for that step.
            var tutorialId = PlayersStatus.GetInstance().GetTutorialId();
            if ( tutorialId == Consts.TUTORIAL_ID.TOURNAMENT_OPEN )
            {
                PlayersStatus.GetInstance().SetTutorialProgress( Consts.TUTORIAL_ID.TOURNAMENT_OPEN, 1 );
            }
        }
        else if ( errorCode != Game.Error.Code.NONE )
        {
            // Whatever the dialog returns, the game moves to the FATAL scene, so state stays
            // CONFIRM.
            DialogManager.GetInstance().InvokeCommonErrorDialog( (int)DialogManager.TYPE_OK, (int)errorCode, ret =>
            {
                GameManager.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
            } );
        }
        else
        {
            // The last argument is false on a first request; the retry path in
            // OnQuestStepDataComplete passes true.
            NetworkRequestManager.GetInstance().requestQuestStepData( current_quest_data, AbstractNetworkAction.userId,
                                                                       Deck.currentDeckNo, GameManager.GetInstance().GetHelperVersion(), selectedHelperUserId,
                                                                       OnQuestStepDataComplete,
                                                                       false );

        }
    }

    /// <summary>
    /// Handles the server reply: -1 offers a stamina refill, -2 offers the card scene, any other
    /// negative value offers retry or cancel, and zero or more stores everything the battle needs
    /// and hands off to the owner.
    /// </summary>
    void OnQuestStepDataComplete( int resultu, QuestStepData data, UserCardData helperLeaderCard, ArrayList _userDeckDataList, ArrayList _quiz, UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower )
    {
        if ( resultu == ERROR_SHORTAGE_ACTION )
        {
            SoundManager.GetInstance().Play( SoundManager.SE.Cancel );
            GameObject prefab = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
            // The player's current crystal count is formatted into the stamina message.
            DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, null, string.Format( GameString.GetString( "STAGE_ERROR_MP" ), EL_Singleton<PlayersStatus>.GetInstance().Crystal ) );
            DialogManager.GetInstance().SetAutoDestroy( true );
            DialogManager.GetInstance().SetOnCloseCompleteDelegate( OnStaminaDialogComplete );
        }
        else if ( resultu == ERROR_DECK_COST_OVER )
        {
            SoundManager.GetInstance().Play( SoundManager.SE.Cancel );
            GameObject prefab = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
            DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, null, GameString.GetString( "STAGE_ERROR_DECK_COST" ) );
            DialogManager.GetInstance().SetAutoDestroy( true );
            DialogManager.GetInstance().SetOnCloseCompleteDelegate( ( result ) =>
            {
                if ( result == 1 )
                {
                    //ガチャにとぶ
                    GameManager.GetInstance().ChangeScene( GameManager.SceneState.CARD_MAIN );
                }
                else
                {
                    OnQuestConfirmComplete(); //元に戻す
                }
            } );
        }
        else if ( resultu < 0 )
        {
            Debug.LogError( "Fatal error:" + resultu );
            //0: Cancel 1: Retry
            DialogManager.GetInstance().InvokeNetworkErrorDialog( (int)DialogManager.TYPE_YESNO, resultu, ( _result ) =>
            {
                if ( _result == 0 )
                {
                    OnQuestConfirmComplete();
                }
                else
                {
                    NetworkRequestManager.GetInstance().requestQuestStepData( current_quest_data, AbstractNetworkAction.userId,
                                                                               Deck.currentDeckNo, EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId,
                                                                               OnQuestStepDataComplete,
                                                                               true );
                }
            } );
        }
        else
        {
            //UserStatus情報のセット
            PlayersStatus _playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
            // Success path: player status, deck, quiz and helper data are all stored before the
            // owner's delegate is called, because the delegate is told to move to the next screen.
            _playerStatus.SetUserStatusData( userStatusData );
            _playerStatus.SetupLastExpData();

            _playerStatus.quizLog.Clear();
            _playerStatus.ResetPvnMySaveData();

            GameManager _gameManager = EL_Singleton<GameManager>.GetInstance();

            //選ばれたデッキの番号をセット
            _gameManager.SetMainDeckNo( Deck.currentDeckNo );
            _gameManager.SetCurrentQuestStepData( data );
            _gameManager.currentHelper = helperLeaderCard;
            // helperLeaderCard and helpUserStatusData are dereferenced here, so both must be
            // non-null on success.
            _gameManager.currentHelperJSONObject = helperLeaderCard.LastUserDeckJSONObject;
            _gameManager.currentHelpUserStatusData = helpUserStatusData;
            _gameManager.currentHelpUserStatusJSONObject = helpUserStatusData.LastUserStatusJSONObject;
            //テーマ5はヘルパーが出ない
            if ( PlayersStatus.GetInstance().currentStageId == 10 )
            {
                _gameManager.currentHelper = null;
            }

            _gameManager.SetUserDeckDataList( _userDeckDataList );
            _gameManager.SetCurrentQuizDataList( _quiz );

            //フォロー・フォロワー情報の保存
            _playerStatus.isSaverFollow = (isHelperFollow ? 1 : 0);
            _playerStatus.isSaverFollower = (isHelperFollower ? 1 : 0);

            StageData stageData = _gameManager.GetCurrentStageData();
            _playerStatus.SetStageId( stageData.id );
            current_quest_data.stageTitle = stageData.name;

            _gameManager.SetCurrentQuestData( current_quest_data );
            // The cheat pattern and the cheat log are reset for each new quest start.
            _gameManager.cheatPattern = GameManager.CheatPattern.None;

            if ( CheatManager.GetInstance() != null )
            {
                CheatManager.GetInstance().SendLogListClear();
            }

            GameManager.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();

            // The in-game flag, buff reset and saves all come before the delegate, so the saved
            // data already reflect this start.
            _gameManager.SetGotoInGame( true ); //ゲームに行きますよ、の意味で
            _playerStatus.ClearBuffData();
            _playerStatus.SaveMultiDeckData();
            _playerStatus.SaveAllPlayerStatus();


            //次の画面に遷移するように指示
            if ( onCloseStageCompleteDelegate != null )
            {
                // The owner receives the full-list index; state stays CONFIRM, and the window is
                // left for the owner to handle.
                onCloseStageCompleteDelegate( current_quest_list_index );
            }
        }
    }

    /// <summary>
    /// Yes (1) spends crystals through requestUsingCrystal with the argument 3, and any other
    /// result restores the dialog state.
    /// </summary>
    void OnStaminaDialogComplete( int result )
    {
        //0:キャンセル　1:はい
        if ( result == 1 )
        {
            //スタミナ回復
            NetworkRequestManager.GetInstance().requestUsingCrystal( 3, OnUsingCrystalComplete );
        }
        else
        {
            OnQuestConfirmComplete(); //元に戻す
        }
    }

    /// <summary>
    /// Same -1 value as ERROR_SHORTAGE_ACTION, but in this callback it means too few crystals and
    /// leads to the shop offer.
    /// </summary>
    void OnUsingCrystalComplete( int result, UserStatusData userStatusData )
    {
        if ( result == ERROR_SHORTAGE_CRYSTAL )
        {
            GameObject prefab = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
            DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, null, GameString.GetString( "STAGE_NO_CRYSTAL" ) );
            DialogManager.GetInstance().SetAutoDestroy( true );
            DialogManager.GetInstance().SetOnCloseCompleteDelegate( OnShopDialogComplete );
        }
        else if ( result < 0 )
        {
            Debug.LogError( "Fatal error:" + result );
            //0: Cancel 1: Retry
            DialogManager.GetInstance().InvokeNetworkErrorDialog( (int)DialogManager.TYPE_YESNO, result, ( _result ) =>
            {
                if ( _result == 0 )
                {
                    OnQuestConfirmComplete();
                }
                else
                {
                    NetworkRequestManager.GetInstance().requestUsingCrystal( 3, OnUsingCrystalComplete );
                }
            } );
        }
        else
        {
            PlayersStatus _playerStatus = EL_Singleton<PlayersStatus>.GetInstance();

            // After a refill the new status is stored, and closing the OK dialog sends the quest
            // step request again, so the flow goes back through OnQuestStepDataComplete.
            _playerStatus.SetUserStatusData( userStatusData );
            GameObject prefab = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
            DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "STAGE_HEAL_MP" ) );
            DialogManager.GetInstance().SetAutoDestroy( true );
            DialogManager.GetInstance().SetOnCloseCompleteDelegate( ( _result ) =>
            {
                NetworkRequestManager.GetInstance().requestQuestStepData( current_quest_data, AbstractNetworkAction.userId, Deck.currentDeckNo,
                                                                           GameManager.GetInstance().GetHelperVersion(), selectedHelperUserId,
                                                                           OnQuestStepDataComplete,
                                                                           false );
            } );
            // The recovery sound plays as the dialog opens, not when it closes.
            EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Recovery );
        }

    }

    void OnShopDialogComplete( int result )
    {
        //0:キャンセル　1:はい
        if ( result == 1 )
        {
            //MPが足りない時（5stage目とか）はMP購入に飛ぶ
            GameObject _shopPrefab = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Shop/ShopContainer" ) );
            // The shop container is placed under the GUI manager at z -450 and set up with a null
            // argument.
            _shopPrefab.transform.parent = GameManager.GetInstance().GuiManager.transform;
            _shopPrefab.transform.localPosition = new Vector3( 0, 0, -450 );
            ShopManager.GetInstance().Init( null );
        }
        // Runs whether or not the shop opened, so the stage screen is back in DIALOG with input on
        // behind the shop.
        OnQuestConfirmComplete();
    }

    /// <summary>
    /// Common exit from any cancelled or failed confirm: it undoes what QuestConfirm set by
    /// returning to DIALOG, unlocking the deck and enabling the buttons.
    /// </summary>
    void OnQuestConfirmComplete()
    {
        state = STATE.DIALOG;
        Deck.lockDeck = false;
        SetEnable( true );
    }

    void OpenHelperSelectTutorial( Action callback )
    {
        // The GUI input camera is switched to overlayCamera for the talk sequence and reset when
        // the talk ends.
        EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera( overlayCamera );
        GameObject talkObject = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Talk/Talk" ) );
        talkObject.transform.parent = transform;
        talkObject.transform.localPosition = new Vector3( -2000, -2000, 0 );
        EL_Singleton<TalkManager>.GetInstance().Open( "helper_select", gameObject, () =>
        {
            EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
            // Once the talk ends, tutorial progress is set to BATTLE_1 with step 0, and only after
            // that call's completion does the caller's callback run.
            EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( Consts.TUTORIAL_ID.BATTLE_1, 0, () =>
            {
                callback();
            }, true);
        }, true );
    }
}
