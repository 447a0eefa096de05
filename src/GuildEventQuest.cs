/*
 * Runs the guild event quest picker window, moving from a dungeon or level list through helper
 * choice and deck preparation to a server request that starts the quest. Each public Open overload
 * stores the data and a close callback, then the private Open builds the quest list and starts a
 * chain of iTween animations. Each animation calls the next handler by method name when it
 * finishes. ChangeState keeps the Yes, No and Back buttons and the list entries in line with each
 * step. A level pick leads to OpenHelperList, then the deck, then QuestConfirm and
 * OnEventDungeonStepComplete. Every path out ends in OnCloseComplete, which reports an index or a
 * negative result to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Works as one screen component whose flow is spread over animation callbacks and server
/// callbacks, not over frames. currentState and type decide what a button press does, so any new
/// step must call ChangeState and, where needed, set type.
/// </summary>
public class GuildEventQuest : MonoBehaviour
{
    /// <summary>
    /// Receives the chosen quest index on success, or the negative value passed in when the player
    /// backed out.
    /// </summary>
    public delegate void OnCloseCompleteDelegate(int result);

    [SerializeField] private GameObject obj_title_quest;
    [SerializeField] private GameObject obj_title_level;

    [SerializeField] private GameObject			obj_title;
	[SerializeField] private GameObject     	obj_window;
	[SerializeField] private GameObject     	obj_questListRoot;

    /// <summary>
    /// PAGER_IN_OUT is the base time of each slide and scale. Closing animations use 1.5 times it
    /// (0.45 s), and the Yes and No button scaling uses half of it (0.15 s).
    /// </summary>
    private static class TIME
    {
        public const float PAGER_IN_OUT = 0.3f;
    }

    public float list_default_y = 130.0f;
    public float list_line_height = 87.5f;

    [SerializeField] private DeckSelector       Deck;
    [SerializeField] private HelperListManager  helperList;
    [SerializeField] private EX2D_Button       	ButtonYes;
	[SerializeField] private EX2D_Button       	ButtonNo;
	[SerializeField] private EX2D_Button       	ButtonBack;

    [SerializeField] private SysFontText        m_titleText;
    [SerializeField] private SysFontText        m_detailText;
    [SerializeField] private exSpriteFont       m_NotFoundText;

    [SerializeField] private GameObject helperTitleObject;
    [SerializeField] private exSpriteFont helperTitle;
    [SerializeField] private TouchCollision helperTouchCollision;
    /// <summary>
    /// Holds -1 until a helper is tapped. After that it keeps the last chosen helper's userId, so
    /// returning to helper choice can reposition the list around it.
    /// </summary>
    private int selectedHelperUserId = -1;

    /// <summary>
    /// Tells whether the dungeon list or the level list is shown. It becomes HELPER while a helper
    /// is being chosen and goes back to LEVEL only once the deck has finished opening.
    /// </summary>
    private TYPE type;

    private OnCloseCompleteDelegate onCloseCompleteDelegate;

    /// <summary>
    /// Holds the animated list entries. Each index matches an entry in obj_list_pos, which stores
    /// where that entry rests.
    /// </summary>
    private List<GuildEventQuestList>           obj_list;
    /// <summary>
    /// OpenDialog reads index 0 to place the selected entry near the top, and OnCloseDeckComplete
    /// reads each index to move entries back.
    /// </summary>
    private List<Vector2>                       obj_list_pos;

    private List<DungeonData>                   m_DungeonDataList;
    private ArrayList                           m_LevelList;

    /// <summary>
    /// Index of the chosen level. It is shared by the helper step, the deck step and the final
    /// Close.
    /// </summary>
    private int                                 current_quest_index;
    private QuestDataForEventDungeon            current_quest_data;

    /// <summary>
    /// Stays false until the first open animation chain reaches OnOpenComplete. Later opens skip
    /// the title intro and the Back button slide-in.
    /// </summary>
    private bool                                m_isInitialize;
    /// <summary>
    /// Set by CloseWindow when the chosen dungeon has talk text, because then the whole object was
    /// scaled to zero height. The next Open must restore gameObject's y scale instead of only the
    /// window's.
    /// </summary>
    private bool                                m_isPrologue;


    /// <summary>
    /// Both of these are created from prefabs on the first Open and reused on later opens.
    /// </summary>
    private TouchCollision                      m_questCol;
    private QuestListManager                    m_questList;

    /// <summary>
    /// Stops a second helper tap from running the helper close sequence twice while the first one
    /// is still animating.
    /// </summary>
    private bool isHelperSelected = false;
    private static bool isAddDungeon = false;
    private static bool isAddQuest;
    private static Action<int> adb;

    private STATE currentState;
    /// <summary>
    /// SELECT is dungeon choice, SELECT_QUEST is level choice, and PREPARATION is the deck screen
    /// with Yes and No. LIST_MOVE, BEFORE_CONFIRM, CONFIRM, OPEN and CLOSE are busy states in which
    /// ChangeState disables all buttons.
    /// </summary>
    private enum STATE
    {
        OPEN,
        SELECT,
        SELECT_QUEST,
        LIST_MOVE,
        SELECT_HELPER,
        PREPARATION,
        CONFIRM,
        BEFORE_CONFIRM,
        CLOSE,
    }

    public enum TYPE
    {
        DUNGEON,
        LEVEL,
        HELPER,
    }

    //=========================================================================
    void Awake()
    {
    }

    //=========================================================================
    void Start()
    {

    }

    void Update() 
	{
	}


    //=========================================================================
    public void Open(List<DungeonData> _data_list, OnCloseCompleteDelegate handle)
    {
        m_DungeonDataList = _data_list;

        type = TYPE.DUNGEON;
        
        onCloseCompleteDelegate = handle;

        Open();
    }

    public void Open(ArrayList _data_list, OnCloseCompleteDelegate handle)
    {
        m_LevelList = _data_list;

        type = TYPE.LEVEL;

        onCloseCompleteDelegate = handle;

        Open();
    }

    private void Open()
    {
        m_titleText.Text = GameString.GetString("EVENT_QUEST_TITLE");
        m_detailText.Text = GameString.GetString(type == TYPE.LEVEL ? "EVENT_STAGE_DETAIL" : "EVENT_QUEST_DETAIL");

        // New lists are made on every open, so entries destroyed by the last OnCloseComplete are
        // no longer referenced.
        obj_list = new List<GuildEventQuestList>();
        obj_list_pos = new List<Vector2>();

        // count only decides whether the "not found" text is shown. Zero or fewer entries shows
        // it.
        int count = (int)type == (int)TYPE.DUNGEON ? m_DungeonDataList.Count : m_LevelList.Count;

        // Quest List Conllision
        if (m_questCol == null)
        {
            // The collision object is parented under obj_questListRoot and set at z -1, so it sits
            // in front of the list root.
            m_questCol = ((GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestListCollision"))).GetComponent<TouchCollision>();
            m_questCol.transform.parent = obj_questListRoot.transform;
            m_questCol.transform.localPosition = new Vector3(0f, 0f, -1f);
        }

        // Quest List
        if (m_questList == null)
        {
            m_questList = ((GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestList"))).GetComponent<QuestListManager>();
            
            // The prefab's own local position is read before reparenting and written back after,
            // so the list keeps its designed offset inside the collision object.
            var offset = m_questList.transform.localPosition;
            m_questList.transform.parent = m_questCol.transform;
            m_questList.transform.localPosition = offset;
            m_questList.Initialize();
        }

        // Setup runs on every open, while Initialize above runs only once, when the list is first
        // created.
        m_questList.Setup();

        if((int)type == (int)TYPE.DUNGEON)
        {
            // The list reports taps to these callbacks with an index, or a negative value for a
            // cancel.
            m_questList.SetDungeonData(m_DungeonDataList, OnPressedQuestList);
        }
        else
        {
            m_questList.SetQuestData(m_LevelList, OnPressedLevelList);
        }

        // Sends touches and swipes on the collision area to the quest list object under the
        // handler names OnTouch and OnSwipe, with 16f as the last argument.
        m_questCol.Initialize(m_questList.gameObject, "OnTouch", "OnSwipe", 16f);

        obj_title_quest.SetActive(type == TYPE.DUNGEON);
        obj_title_level.SetActive( type == TYPE.LEVEL);

        m_NotFoundText.gameObject.SetActive(count <= 0);

        Deck.gameObject.SetActive(false);

        // Picks the opening animation. The first open grows the title from zero and starts the
        // window at zero height. After a prologue close the whole object was flattened, so it is
        // grown back. Otherwise OnExplainComplete runs at once. The window-only close leaves
        // obj_window at zero height, and OnExplainComplete grows it again.
        if (!m_isInitialize)
        {
            obj_title.transform.localScale = Vector3.zero;
			obj_window.transform.localScale = new Vector3(1, 0, 1);
            // iTween calls the oncomplete method by name on the oncompletetarget GameObject, so
            // renaming OnExplainComplete would stop the chain without an error.
            iTween.ScaleTo(obj_title, iTween.Hash("scale", Vector3.one, "islocal", true, "time", TIME.PAGER_IN_OUT, "easetype", iTween.EaseType.easeInOutQuad,
                "oncomplete", "OnExplainComplete", "oncompletetarget", gameObject));
        }
        else if (m_isPrologue)
        {
            iTween.ScaleTo(gameObject, iTween.Hash("y", 1f, "time", TIME.PAGER_IN_OUT, "easetype", iTween.EaseType.easeInOutQuad,
                "oncomplete", "OnExplainComplete", "oncompletetarget", gameObject));
        }
        else
        {
            OnExplainComplete();
        }

        // set box_collider size to game scene size
        BoxCollider boxcol = helperTouchCollision.GetComponentInChildren<BoxCollider>();
        if (boxcol != null)
        {
            // Sets the helper touch area's width to the visible width of the orthographic UI
            // camera, which is its height times the screen aspect. For example, orthographicSize
            // 320 on a 1136x640 screen gives 640 × 1.775 = 1136.
            float game_view_size = EL_Singleton<GameManager>.GetInstance().UICamera.orthographicSize * 2f * (Screen.width / (float)Screen.height);
            var tmp = boxcol.size;
            boxcol.size = new Vector3(game_view_size, tmp.y, tmp.z);;
        }

        // OPEN disables every button until the animation chain reaches OnOpenComplete, which runs
        // later from a tween callback.
        ChangeState(STATE.OPEN);
    }

    private void OnExplainComplete()
    {
        // The list's own open animation runs alongside the window growing back to full height.
        m_questList.OpenList(TIME.PAGER_IN_OUT);
        iTween.ScaleTo(obj_window, iTween.Hash("y", 1f, "time", TIME.PAGER_IN_OUT, "easetype", iTween.EaseType.easeInOutQuad,
            "oncomplete", "OnQuestWindowComplete", "oncompletetarget", gameObject));
    }

    private void OnQuestWindowComplete()
    {
        // Slides each entry to x 0, starting each one 0.1 s after the one before. Only the last
        // entry names OnOpenComplete. With 3 entries the delays are 0, 0.1 and 0.2 s, and
        // OnOpenComplete fires at 0.5 s.
        for (int i = 0; i < obj_list.Count; ++i)
        {
            iTween.MoveTo(obj_list[i].gameObject, iTween.Hash("x", 0, "islocal", true, "time", TIME.PAGER_IN_OUT, "delay", ((float)i * 0.1f), "easetype", iTween.EaseType.linear,
                "oncomplete", (i == obj_list.Count - 1 ? "OnOpenComplete" : "dummy"), "oncompletetarget", gameObject));
        }

        // The Back button slides in 500 units only on the first open. When there are no entries,
        // its tween must finish the chain instead, because no entry tween will call
        // OnOpenComplete.
        if (!m_isInitialize)
        {
            if (obj_list.Count == 0)
            {
                iTween.MoveTo(ButtonBack.gameObject, iTween.Hash("x", ButtonBack.transform.localPosition.x + 500.0f, "islocal", true, "time", TIME.PAGER_IN_OUT, "easetype", iTween.EaseType.easeInOutQuad,
                     "oncomplete", "OnOpenComplete", "oncompletetarget", this.gameObject));
            }
            else
            {
                iTween.MoveTo(ButtonBack.gameObject, iTween.Hash("x", ButtonBack.transform.localPosition.x + 500.0f, "islocal", true, "time", TIME.PAGER_IN_OUT, "easetype", iTween.EaseType.easeInOutQuad));
            }

        }
        else if(obj_list.Count == 0)
        {
            // On later opens with no entries, nothing else is animating, so the chain finishes
            // here.
            OnOpenComplete();
        }
    }

    private void OnOpenComplete()
    {
        m_isInitialize = true;

        // With type HELPER neither branch runs, and the state stays as it was.
        if (type == TYPE.DUNGEON)
        {
            ChangeState(STATE.SELECT);
        }
        else if (type == TYPE.LEVEL)
        {
            ChangeState(STATE.SELECT_QUEST);
        }
    }

    /// <summary>
    /// Closes by flattening the whole object and then calls OnCloseComplete with result through
    /// oncompleteparams. It is used for a level-list cancel and after a successful quest start.
    /// </summary>
    private void Close(int result)
    {
        ChangeState(STATE.CLOSE);

        m_questList.CloseList(TIME.PAGER_IN_OUT * 1.5f);

        iTween.ScaleTo(gameObject, iTween.Hash("y", 0, "time", TIME.PAGER_IN_OUT * 1.5f, "easetype", iTween.EaseType.easeInOutQuad,
            "oncomplete", "OnCloseComplete", "oncompletetarget", gameObject, "oncompleteparams", result
        ));
    }

    /// <summary>
    /// Closes after a dungeon pick or a Back press. A negative result skips the dungeon lookup, so
    /// -1 never indexes m_DungeonDataList.
    /// </summary>
    private void CloseWindow(int result)
    {
        ChangeState(STATE.CLOSE);

        m_questList.CloseList(TIME.PAGER_IN_OUT * 1.5f);

        m_isPrologue = false;
        if (result >= 0 && type == TYPE.DUNGEON)
        { 
            DungeonData data = m_DungeonDataList[result];
            if (data.talkText != null && data.talkText.Length > 0)
            {
                m_isPrologue = true;
            }
        }

        // A prologue flattens the whole object so that the next Open regrows it. Without one, only
        // the window is flattened.
        if (m_isPrologue)
        {
            iTween.ScaleTo(gameObject, iTween.Hash("y", 0.0f, "time", TIME.PAGER_IN_OUT * 1.5f, "easetype", iTween.EaseType.easeInOutQuad,
                "oncomplete", "OnCloseDeck", "oncompletetarget", gameObject, "oncompleteparams", result
            ));
        }
        else
        {
            iTween.ScaleTo(obj_window, iTween.Hash("y", 0, "time", TIME.PAGER_IN_OUT * 1.5f, "easetype", iTween.EaseType.easeInOutQuad,
                "oncomplete", "OnCloseDeck", "oncompletetarget", gameObject, "oncompleteparams", result
            ));
        }
    }

    private void OnCloseDeck(int result)
    {
        OnCloseComplete(result);
        // Hides the helper list entry for the last chosen helper with no animation time.
        helperList.HiddenItem(0f, selectedHelperUserId);
    }

    /// <summary>
    /// Leaves helper choice by closing the helper list and returning touch input to the quest list.
    /// It then flattens the window and calls OnCloseComplete with result.
    /// </summary>
    private void CloseHelperList(int result)
    {
        ChangeState(STATE.CLOSE);
        helperList.CloseScaleAnimation();
        m_questCol.gameObject.SetActive(true);
        helperTitleObject.SetActive(false);

        iTween.ScaleTo(obj_window, iTween.Hash("y", 0, "time", TIME.PAGER_IN_OUT * 1.5f, "easetype", iTween.EaseType.easeInOutQuad,
            "oncomplete", "OnCloseComplete", "oncompletetarget", gameObject, "oncompleteparams", result
        ));
    }

    private void OnCloseComplete(int result)
    {
        // Destroys the entry GameObjects but leaves the list itself as it is. The next Open
        // replaces it.
        for (int i = 0; i < obj_list.Count; ++i)
        {
            Destroy(obj_list[i].gameObject);
        }

        if (onCloseCompleteDelegate != null)
        {
            onCloseCompleteDelegate(result);
        }
    }

    private void OnPressedQuestList(int result)
    {
        CloseWindow(result);
    }

    private void OnPressedLevelList(int result)
    {
        if (result >= 0)
        {
            current_quest_index = result;

            // The level index looks up the quest in GameManager's quest data list, not in
            // m_LevelList, and casts it to QuestDataForEventDungeon.
            current_quest_data = (QuestDataForEventDungeon)EL_Singleton<GameManager>.GetInstance().GetQuestDataList()[current_quest_index];
            OpenDialog();
        }
        else
        {
            Close(result);
        }
    }

    private void OpenDialog()
    {
		// LIST_MOVE keeps all buttons off while entries move.
		ChangeState(STATE.LIST_MOVE);
        for (int i = 0; i < obj_list.Count; ++i)
        {
            if (i == current_quest_index)
            { 
				// The chosen entry waits until the others have started leaving, with a delay of
				// (count - 1) × 0.1 s. It then moves to 20 units below the first entry's resting y
				// and calls OnOpenListComplete.
				iTween.MoveTo(obj_list[i].gameObject, iTween.Hash("y", (obj_list_pos[0].y - 20.0f), "islocal", true, "time", TIME.PAGER_IN_OUT,  "delay", (obj_list.Count - 1) * 0.1f, "easetype", iTween.EaseType.linear,
                    "oncomplete", "OnOpenListComplete", "oncompletetarget", gameObject
				));
            }
            else
            {
                iTween.MoveTo(obj_list[i].gameObject, iTween.Hash("x", 500, "islocal", true, "time", TIME.PAGER_IN_OUT, "delay", (float)i * 0.1f, "easetype", iTween.EaseType.linear));
            }
        }

        // With no entries, the quest list manager runs the selection itself and calls
        // OnOpenListComplete when it is done, with its buttons turned off first.
        if(obj_list.Count == 0)
        {
            m_questList.SetAllButton(false);
            m_questList.SelectQuest(OnOpenListComplete, current_quest_index);
        }
    }

    private void OnOpenListComplete()
    {
        OpenHelperList();
    }

    private void OpenHelperList()
    {
        type = TYPE.HELPER;
        ChangeState(STATE.SELECT_HELPER);

        isHelperSelected = false;

        // The helper list is set up again each time, and only non-expired helpers are offered.
        helperList.Initialize();
        helperList.Setup();

        helperList.transform.localScale = Vector3.one;

        HelperData[] helpers = EL_Singleton<GameManager>.GetInstance().GetHelpersWithoutExpired();
        
        helperList.SetHelperListData(helpers,
            (HelperData helperData) =>
            {
                if (!isHelperSelected)
                {
                    isHelperSelected = true;
                    selectedHelperUserId = helperData.status.userId;
                    // The tapped helper's userId and -170f go to CloseList. OnHelperCloseComplete
                    // runs right away instead of waiting for that animation.
                    helperList.CloseList(0.3f, helperData.status.userId, -170f);

                    OnHelperCloseComplete();
                }
            });
        helperList.OpenList(0.3f);

        // Touches move from the quest list to the helper list while the helper is chosen.
        // OnHelperCloseComplete and the back paths undo this.
        m_questCol.gameObject.SetActive(false);
        helperTouchCollision.gameObject.SetActive(true);
        helperTouchCollision.Initialize(helperList.gameObject, "OnTouch", "OnSwipe", 16f);

        helperTitleObject.SetActive(true);
        helperTitle.text = GameString.GetString("HELPER_SELECT_TITLE");
        helperTitle.Commit();
    }

    void OnHelperCloseComplete()
    {
        m_questCol.gameObject.SetActive(true);
        helperTitleObject.SetActive(false);
        helperTouchCollision.gameObject.SetActive(false);
        // The window grows back over 0.3 s before the deck step starts.
        iTween.ScaleTo(obj_window, iTween.Hash("y", 1f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad,
            "oncomplete", "OnSelectHelperComplete", "oncompletetarget", gameObject
        ));
    }

    void OnSelectHelperComplete()
    {
        // The deck is shown only after the deck textures have loaded. The state stays
        // SELECT_HELPER while they load.
        EL_Singleton<GameManager>.GetInstance().LoadAllUserDeckSmallTextures(() =>
        {
            Deck.gameObject.SetActive(true);
            Deck.InitDeck(() =>
            {
                // type goes back to LEVEL here, ending the HELPER phase begun in OpenHelperList.
                type = TYPE.LEVEL;
                OnOpenDeckComplete();
            });

            // Yes and No start at zero width, so OnOpenDeckComplete can grow them sideways.
            ButtonYes.gameObject.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
            ButtonNo.gameObject.transform.localScale = new  Vector3(0.0f, 1.0f, 1.0f);

            m_questList.ShowSelectedQuest(current_quest_index);

        });
        
    }

    /// <summary>
    /// PREPARATION turns Yes, No and Back on, and the buttons grow to full width over 0.15 s.
    /// </summary>
    void OnOpenDeckComplete()
    {
		ChangeState(STATE.PREPARATION);
        iTween.ScaleTo(ButtonYes.gameObject, iTween.Hash("x", 1, "islocal", true, "time", TIME.PAGER_IN_OUT * 0.5f, "easetype", iTween.EaseType.linear));
		iTween.ScaleTo(ButtonNo.gameObject,  iTween.Hash("x", 1, "islocal", true, "time", TIME.PAGER_IN_OUT * 0.5f, "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Goes back from the deck to helper choice with all buttons off. It hides the chosen helper's
    /// item and waits for the deck to close before OnCloseDeckComplete.
    /// </summary>
    private void CloseDialog()
    {
        ChangeState(STATE.LIST_MOVE);
        helperList.HiddenItem(TIME.PAGER_IN_OUT, selectedHelperUserId);

        Deck.CloseAnimation(() =>
        {
            OnCloseDeckComplete();
        });

    }

    /// <summary>
    /// デッキ詳細画面を閉じた後にヘルパー選択画面へ移行するための処理
    /// </summary>
    void OnCloseDeckComplete()
    {
        ChangeState(STATE.SELECT_HELPER);
        Deck.gameObject.SetActive(false);

        // Moves each entry back to its stored position. The chosen entry moves at once and the
        // others keep their 0.1 s stagger.
        for (int i = 0; i < obj_list.Count; ++i)
        {
            iTween.MoveTo(obj_list[i].gameObject, iTween.Hash("x", obj_list_pos[i].x, "y", obj_list_pos[i].y, "islocal", true, "time", TIME.PAGER_IN_OUT, "delay", i == current_quest_index ? 0f : (float)i * 0.1f, "easetype", iTween.EaseType.linear));
        }

        if(obj_list.Count == 0)
        {
            // With no entries, the quest list manager undoes the selection and calls
            // OnCloseQuestComplete, which turns the list buttons back on.
            m_questList.CancelQuest(OnCloseQuestComplete, current_quest_index);
        }
    }

    public void OnCloseQuestComplete()
    {
        m_questList.SetAllButton(true);
    }

	public void OnBeforeQuestConfirm()
	{
		// BEFORE_CONFIRM disables the buttons, and lockDeck freezes the deck while the images
		// download and the checks run.
		ChangeState(STATE.BEFORE_CONFIRM);
        Deck.lockDeck = true;

		// Joins the non-empty talkImg names with "|" and adds a separator only once a name is
		// already present. For example, an empty talkImg1, "a" in talkImg2 and "b" in talkImg4
		// give "a|b".
		string imgListForTalk = string.Empty;
		string spliter = string.Empty;
		if (current_quest_data != null)
		{
			if (current_quest_data.talkImg1 != null && current_quest_data.talkImg1.Length > 0)
			{
				imgListForTalk = current_quest_data.talkImg1;
				spliter = "|";
			}
			if (current_quest_data.talkImg2 != null && current_quest_data.talkImg2.Length > 0)
			{
				imgListForTalk += spliter + current_quest_data.talkImg2;
				spliter = "|";
			}
			if (current_quest_data.talkImg3 != null && current_quest_data.talkImg3.Length > 0)
			{
				imgListForTalk += spliter + current_quest_data.talkImg3;
				spliter = "|";
			}
			if (current_quest_data.talkImg4 != null && current_quest_data.talkImg4.Length > 0)
			{
				imgListForTalk += spliter + current_quest_data.talkImg4;
				spliter = "|";
			}

		}
		// With no talk images, or no current quest data, the download step is skipped.
		if (imgListForTalk != null && imgListForTalk.Length > 0)
		{
			downloadPrologueTextures(imgListForTalk, 0);
		}
		else
		{
			QuestConfirm();
		}
	}

	/// <summary>
	/// Downloads one image per call, "talk/&lt;name&gt;.png", and then calls itself with the next
	/// index. For "a|b", index 0 fetches a, index 1 fetches b, and since 1 &gt;= 1 QuestConfirm
	/// follows.
	/// </summary>
	private void downloadPrologueTextures(string imgListForTalk, int index)
	{
		string[] imgList = imgListForTalk.Split('|');
		string[] path = new string[]{ "talk/" + imgList[index] + ".png"};

		NetworkRequestManager.GetInstance().requestImagesByPath(
				path
			, (int result, Texture2D[] textureArray) =>
			{
				// Anything other than exactly one texture counts as a failure. The error dialog's
				// callback retries the same index, with no limit on tries.
				if (textureArray == null || textureArray.Length != 1)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
						(int)DialogManager.TYPE_OK,
						result,
						(_result) =>
						{
							downloadPrologueTextures(imgListForTalk, index);
						}
					);
				}
				else
				{
					// The downloaded textures are released at once, so only the finished download
					// matters here.
					Utils.DestroyTexture(ref textureArray);
					if (index >= (imgListForTalk.Split('|')).Length - 1)
					{
						QuestConfirm();
					}
					else
					{
						downloadPrologueTextures(imgListForTalk, index + 1);
					}
				}
			}
			, 0
		);
	}

	public void OnPressedYes(EX2D_Button button)
	{
		// Ignores presses while the deck is moving or while a confirm is already running, so one
		// tap cannot start two requests.
		if (Deck.isMoving || (currentState == STATE.BEFORE_CONFIRM || currentState == STATE.CONFIRM))
		{
			return;
		}
		OnBeforeQuestConfirm();

	}
	public void OnPressedNo (EX2D_Button button)
	{
		if (Deck.isMoving || (currentState == STATE.BEFORE_CONFIRM || currentState == STATE.CONFIRM))
		{
			return;
		}
		PreparationToHelperSelect();
	}

	/// <summary>
	/// Back means closing with -1 from either list, returning to the quest list from helper choice,
	/// or returning to helper choice from the deck. In any other state it does nothing.
	/// </summary>
	private void OnBackButton(EX2D_Button button)
	{
		if (currentState == STATE.SELECT)
		{
			CloseWindow(-1);
		}
		else if (currentState == STATE.SELECT_QUEST)
		{
			CloseWindow(-1);
		}
		else if (currentState == STATE.SELECT_HELPER)
		{
			HelperSelectToQuestSelect();
		}
		else if (currentState == STATE.PREPARATION)
		{
			PreparationToHelperSelect();
		}
	}

    /// <summary>
    /// type is left as HELPER here. It becomes LEVEL again only when a deck opens after a new level
    /// pick.
    /// </summary>
    private void HelperSelectToQuestSelect()
    {
        helperList.CloseList(0.3f);

        helperTitleObject.SetActive(false);
        helperTouchCollision.gameObject.SetActive(false);

        // Passes -1 to ShowList and turns the quest list buttons back on, so a level can be picked
        // again.
        m_questList.ShowList(0.3f, -1);
        m_questList.SetAllButton(true);
        m_questCol.gameObject.SetActive(true);

        ChangeState(STATE.SELECT_QUEST);
    }

    /// <summary>
    /// クエスト告知モーダルからヘルパー選択画面へ移行するための処置
    /// </summary>
    private void PreparationToHelperSelect()
    {
		// Back stays off until the deck close animation ends. Only then does the state become
		// SELECT_HELPER.
		ButtonBack.ButtonEnable = false;
		Deck.CloseAnimation(() =>
		{
			Deck.gameObject.SetActive(false);
			ButtonBack.ButtonEnable = true;
			ChangeState(STATE.SELECT_HELPER);
		});
		// Yes and No are turned off and shrunk at once, while the state is still PREPARATION.
		ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = false;

        iTween.ScaleTo(ButtonYes.gameObject,    iTween.Hash("x", 0f, "islocal", true, "time", TIME.PAGER_IN_OUT * 0.5f, "easetype", iTween.EaseType.linear));
		iTween.ScaleTo(ButtonNo.gameObject,     iTween.Hash("x", 0f, "islocal", true, "time", TIME.PAGER_IN_OUT * 0.5f, "easetype", iTween.EaseType.linear));

        m_questList.HideSelectedQuest(current_quest_index, ()=>
        { 
            m_questCol.gameObject.SetActive(false);
        });
		
        // Clearing the flag lets the player tap a new helper, and the list is placed again around
        // the one chosen last time.
        isHelperSelected = false;

        helperTitleObject.SetActive(true);
        helperTouchCollision.gameObject.SetActive(true);

        helperList.Reposition(TIME.PAGER_IN_OUT, selectedHelperUserId);
    }

 	/// <summary>
 	/// Runs the checks in order and shows only the first one that fails. Too many cards comes
 	/// first, then required action above max stamina, then rank too low, then the device check. For
 	/// example, with UserNowCard 101 and UserMaxCard 100 the card dialog appears even if stamina is
 	/// also short. The device check runs before any comparison, whatever the outcome.
 	/// </summary>
 	private void QuestConfirm()
	{
		ChangeState(STATE.CONFIRM);
        Deck.lockDeck = true;

		PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();
        Game.Error.Code errorCode = Game.Device.Injustice.Check();
		// On Yes the game leaves for the card scene, and on No it returns to preparation.
		if (player.UserNowCard > player.UserMaxCard)
		{
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
                (int)DialogManager.TYPE_YESNO,
				null,
        		GameString.GetString("STAGE_ERROR_CARD_NUM")
			);
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) =>
            {
                if (result == (int)DialogManager.RESULT_YES)
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
                }
                else
                {
                    OnQuestConfirmComplete();
                }
            });
		}
		else if (current_quest_data.requiredAction > player.MaxStamina)
		{
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				(int)DialogManager.TYPE_OK,
				null,
				GameString.GetString("STAGE_ERROR_MP_MAX")
			);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) =>
            {
                OnQuestConfirmComplete();
            });
		}
        else if (current_quest_data.requiredRating > player.GuildRank)
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
                (int)DialogManager.TYPE_OK,
                null,
                GameString.GetString("STAGE_ERROR_RANK")
            );
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) =>
            {
                OnQuestConfirmComplete();
            });
        }
        else if (errorCode != Game.Error.Code.NONE)
        {
            // A failed device check ends in the FATAL scene whatever the player presses.
            EL_Singleton<DialogManager>.GetInstance().InvokeCommonErrorDialog((int)DialogManager.TYPE_OK, (int)errorCode,
                (int ret) =>
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                });
        }
		else
		{   
			// The last argument is false on a first request and true on the retry in
			// OnEventDungeonStepComplete.
			NetworkRequestManager.GetInstance().requestEventDungeonStep(current_quest_data, Deck.currentDeckNo, EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId, OnEventDungeonStepComplete, false);
		}
	}

	private void OnEventDungeonStepComplete(
			int resultu
		, QuestStepData data
		, ArrayList _userDeckDataList
		, ArrayList _quiz
		, UserStatusData userStatusData
        , UserStatusData helpUserStatusData
		, UserCardData helperLeaderCard
		, bool isHelperFollow
		, bool isHelperFollower
        )
	{
		// -1 leads to the stamina offer, which shows the player's crystal count and goes to
		// OnStaminaDialogComplete. -2 means the deck costs too much. Any other negative value is a
		// network error that can be retried. Zero or above means success.
		if (resultu == -1)
        {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				(int)DialogManager.TYPE_YESNO,
				null,
        		string.Format(GameString.GetString("STAGE_ERROR_MP"), EL_Singleton<PlayersStatus>.GetInstance().Crystal)
			);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnStaminaDialogComplete);
		}
		else if (resultu == -2)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cancel, -1);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				(int)DialogManager.TYPE_YESNO,
				null,
        		GameString.GetString("STAGE_ERROR_DECK_COST")
			);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) =>
            {
                if (result == (int)DialogManager.RESULT_YES)
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
                }
                else
                {
                    OnQuestConfirmComplete();
                }
            });
		}
		else if (resultu < 0)
		{
            Debug.LogError("Fatal error:" + resultu);    
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				(int)DialogManager.TYPE_YESNO,
				resultu,
				(_result) =>
				{
					if (_result == (int)DialogManager.RESULT_NO)
					{
						OnQuestConfirmComplete();
					}
					else
					{
                        NetworkRequestManager.GetInstance().requestEventDungeonStep(current_quest_data, Deck.currentDeckNo, EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId, OnEventDungeonStepComplete, true);
					}
				}
			);
		}
        else
        {
            // On success it copies the server's answer into PlayersStatus and GameManager and
            // clears the per-run logs and damage count. It then saves and closes, which passes
            // current_quest_index to the caller.
            PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();

			status.SetUserStatusData(userStatusData, true); 
			status.SetupLastExpData();
			status.saversIndex = -1;
            // The two helper relation flags are stored as 1 or 0.
            status.isSaverFollow    = isHelperFollow    ? 1 : 0;
            status.isSaverFollower  = isHelperFollower  ? 1 : 0;
            
            status.quizLog.Clear();
            status.ResetPvnMySaveData();

			GameManager gameManage = EL_Singleton<GameManager>.GetInstance();
			gameManage.SetCurrentQuestStepData(data);
			gameManage.SetUserDeckDataList(_userDeckDataList);
			gameManage.SetCurrentQuizDataList(_quiz);
			gameManage.SetMainDeckNo(Deck.currentDeckNo);
			gameManage.currentHelper = helperLeaderCard;
            gameManage.currentHelperJSONObject = helperLeaderCard.LastUserDeckJSONObject;
            gameManage.currentHelpUserStatusData = helpUserStatusData;
            gameManage.currentHelpUserStatusJSONObject = helpUserStatusData.LastUserStatusJSONObject;

			// The stage id is set before GetCurrentStageData is read. That stage's name is then
			// copied into the quest data before the quest data is handed to GameManager.
			status.SetStageId(998);

			StageData stage = gameManage.GetCurrentStageData();

			current_quest_data.stageTitle = stage.name;
			gameManage.SetCurrentQuestData(current_quest_data);
			gameManage.SetQuestMode(GameManager.QUEST_MODE.EVENT);

            gameManage.cheatPattern = GameManager.CheatPattern.None;
            if (EL_Singleton<CheatManager>.GetInstance() != null)
            {
                EL_Singleton<CheatManager>.GetInstance().SendLogListClear();
            }

            gameManage.defenderTotalDamageNum = 0;
            EL_Singleton<GameManager>.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();

            gameManage.SetGotoInGame(true);
			status.ClearBuffData();

            status.SaveMultiDeckData();
            status.SaveAllPlayerStatus( false );

			// Close, not CloseWindow, so the whole object is flattened and OnCloseComplete gets
			// the level index.
			Close(current_quest_index);
		}
	}

	private void OnStaminaDialogComplete(int result)
	{
		if (result == (int)DialogManager.RESULT_YES)
		{
			// Asks the server to spend crystals on action 3, the stamina recovery, as StageManager
			// does.
			NetworkRequestManager.GetInstance().requestUsingCrystal(
					3, OnUsingCrystalComplete
			);
		}
		else
		{
			OnQuestConfirmComplete();
		}
	}

	/// <summary>
	/// -1 means there are not enough crystals, which leads to the shop offer. Other negative values
	/// are retryable errors. On success the status is updated, a recovery dialog is shown, and
	/// closing it sends the quest step request again.
	/// </summary>
	private void OnUsingCrystalComplete(int result, UserStatusData userStatusData)
	{
		if (result == -1)
		{
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				(int)DialogManager.TYPE_YESNO,
				null,
				GameString.GetString("STAGE_NO_CRYSTAL")
			);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnShopDialogComplete);
		}
		else if (result < 0)
        {
            Debug.LogError("Fatal error:" + result);    
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				(int)DialogManager.TYPE_YESNO,
				result,
				(_result) =>
				{
					if (_result == (int)DialogManager.RESULT_NO)
					{
						OnQuestConfirmComplete();
					}
					else
					{
						NetworkRequestManager.GetInstance().requestUsingCrystal(
								3, OnUsingCrystalComplete
						);
					}
				}
			);
		}
		else
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				(int)DialogManager.TYPE_OK,
				null,
				GameString.GetString("STAGE_HEAL_MP")
			);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) =>
				{
					NetworkRequestManager.GetInstance().requestEventDungeonStep(current_quest_data, Deck.currentDeckNo, EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId, OnEventDungeonStepComplete, false);
				}
			);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Recovery, -1);
		}
	}

	/// <summary>
	/// On Yes the shop opens under GuiManager at z -450. Either way the flow goes back to
	/// preparation, so the deck is unlocked again while the shop is open.
	/// </summary>
	private void OnShopDialogComplete(int result)
	{
		if (result == (int)DialogManager.RESULT_YES)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Shop/ShopContainer"));
			obj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
			obj.transform.localPosition = new Vector3(0f, 0f, -450f);
			EL_Singleton<ShopManager>.GetInstance().Init(null);
		}

		OnQuestConfirmComplete();
	}


	/// <summary>
	/// Every declined or failed confirm path comes back here. It puts the screen back in
	/// PREPARATION and unlocks the deck.
	/// </summary>
	private void OnQuestConfirmComplete()
	{
		ChangeState(STATE.PREPARATION);
        Deck.lockDeck = false;
    }

    //-------------------------------------------------------------------------
    private void ChangeState(STATE state)
    {
        // The three selection states allow only Back and the list entries. PREPARATION allows Yes,
        // No and Back but not the entries. Every other state turns everything off.
        switch (state)
        {
            case STATE.SELECT:
            case STATE.SELECT_QUEST:
            case STATE.SELECT_HELPER:
                ButtonYes.ButtonEnable = false;
                ButtonNo.ButtonEnable = false;
                ButtonBack.ButtonEnable = true;
                for (int i = 0; i < obj_list.Count; ++i)
                {
                    obj_list[i].SetButtonEnable(true);
                }

                break;

            case STATE.PREPARATION:
                ButtonYes.ButtonEnable = true;
                ButtonNo.ButtonEnable = true;
                ButtonBack.ButtonEnable = true;
                for (int i = 0; i < obj_list.Count; ++i)
                {
                    obj_list[i].SetButtonEnable(false);
                }

                break;

            default:
                ButtonYes.ButtonEnable = false;
                ButtonNo.ButtonEnable = false;
                ButtonBack.ButtonEnable = false;
                for (int i = 0; i < obj_list.Count; ++i)
                {
                    obj_list[i].SetButtonEnable(false);
                }
                break;
        }

        // Assigned after the buttons are set. OnBackButton, OnPressedYes and OnPressedNo read it
        // to decide what a press does.
        currentState = state;
    }
}
