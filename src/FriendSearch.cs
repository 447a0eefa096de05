/*
 * Runs a friend-search screen where the player searches by level or by a typed name, pages through
 * the results and may be led through a tutorial step. Button handlers start searches through the
 * FriendManager singleton, which calls OnSearchComplete, and that rebuilds the result child from
 * the manager's stored FriendInfo. SetState is the one place that enables or disables every
 * button, so each handler sets a state before acting. The busy states lock all input until a
 * callback returns the screen to MAIN. The field type remembers the kind of the last search, so
 * paging repeats the same query.
 */
using UnityEngine;
using System;

public class FriendSearch : MonoBehaviour
{
	[SerializeField]
	GameObject obj_check_by_level;
	[SerializeField]
	GameObject obj_check_by_name;

	[SerializeField]
	GameObject obj_text_field;

	[SerializeField]
	exSpriteFont text_not_found;

	//ページ切り替え
	[SerializeField]
	GameObject obj_page;
	[SerializeField]
	SysFontText text_page;
	[SerializeField]
	GameObject obj_arrow_l;
	[SerializeField]
	GameObject obj_arrow_r;

	//子供
	GameObject obj_result;

	[SerializeField]
	EX2D_Button obj_search_level_button;
	[SerializeField]
	EX2D_Button obj_search_name_button;
	[SerializeField]
	EX2D_Button obj_search_name_text_field;
	[SerializeField]
	EX2D_Button obj_search_name_close_button;
	[SerializeField]
	EX2D_Button obj_search_name_exec_button;
	[SerializeField]
	EX2D_Button obj_arrow_l_button;
	[SerializeField]
	EX2D_Button obj_arrow_r_button;
	[SerializeField]
	GameObject obj_back_button;

	/// <summary>
	/// Tutorial pointer: Start places it on the level-search button, and the tutorial talk callback
	/// later moves it to the back button.
	/// </summary>
	GameObject finger;

	GameObject obj_keyboard;
	public SysFontText text_field;

	/// <summary>
	/// Last text returned by the keyboard; an empty value blocks the name search, and the value is
	/// reused as the query when paging.
	/// </summary>
	string search_name = string.Empty;

	public enum STATE
	{
		MAIN,
		TEXT_FIELD,
		TEXT_FIELD_INPUT,
		SEARCH,
		CHILD_EVENT,
		TUTORIAL,
		TUTORIAL_EXEC,
		EXIT,
	}
	/// <summary>
	/// Starts as MAIN, the first enum value, but Start never calls SetState, so the buttons keep
	/// their inspector values until the first state change.
	/// </summary>
	STATE state;

	public enum TYPE
	{
		LEVEL,
		NAME,
	}
	/// <summary>
	/// Defaults to LEVEL and is set only when a new search starts; the arrows and the page dialog
	/// branch on it.
	/// </summary>
	TYPE type;

	/// <summary>
	/// Seconds to wait after the master fade ends before the tutorial talk opens; OnSearchComplete
	/// sets it to 0.75.
	/// </summary>
	float talk_event_start_delay = 0;

	void Start()
	{
		obj_check_by_level.SetActive(false);
		obj_check_by_name.SetActive(false);
		obj_text_field.SetActive(false);
		text_not_found.gameObject.SetActive(false);

		obj_page.SetActive(false);

		// In sub-step 1 of the FRIEND tutorial the pointer sits on the level button and name
		// search is greyed out and disabled, so the first search can only be by level.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND
			&& EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 1)
		{
			finger = Instantiate(Resources.Load("Prefabs/Tutorial/Finger")) as GameObject;
			finger.transform.parent = obj_search_level_button.gameObject.transform;
			finger.transform.localPosition = new Vector3(0.0f, 0.0f, -350.0f);

			obj_search_name_button.GetComponent<exSprite>().color = Color.gray;
			obj_search_name_button.GetComponent<exSprite>().Commit();
			obj_search_name_button.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
	}

	void Update()
	{
		switch (state)
		{
			case STATE.TUTORIAL:
				{
					// The countdown does not run while the master fade is active, so the 0.75
					// seconds count from the end of the fade.
					if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
						return;

					talk_event_start_delay -= Time.deltaTime;
					if (talk_event_start_delay > 0.0f)
						return;

					// Moving to TUTORIAL_EXEC before opening the talk makes this case run only
					// once and keeps every button disabled while the talk is shown.
					SetState(STATE.TUTORIAL_EXEC);

					GameObject obj = Instantiate(Resources.Load("Prefabs/Talk/Talk")) as GameObject;
					obj.transform.parent = transform;
					obj.transform.localPosition = new Vector3(0.0f, 0.0f, -410.0f);

					EL_Singleton<TalkManager>.GetInstance().Open("friend_search", gameObject
						, () =>
						{
							// When the talk closes, the tutorial sub id is raised by one; once
							// that is stored, the pointer moves to the back button and input
							// returns through MAIN.
							EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(
								                                                                      EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId(),
								                                                                      EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() + 1, 
								                                                                      () =>
							{
								Destroy(finger);

								finger = Instantiate(Resources.Load("Prefabs/Tutorial/Finger")) as GameObject;
								finger.transform.parent = obj_back_button.transform;
								finger.transform.localPosition = new Vector3(0.0f, 0.0f, -280.0f);
								finger.GetComponent<Finger>().Setup(Finger.TYPE.UP, true);

								SetState(STATE.MAIN);
							}, true);
						}, true, null);
				}break;

			default:
				break;
		}
	}

	void BuildPage()
	{
		FriendManager.FriendInfo info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();

		// With an empty list the not-found text shows and the page counter below is hidden.
		text_not_found.gameObject.SetActive(info.data_list.Count <= 0);

		//ページ数表示
		obj_page.SetActive(info.data_list.Count > 0);
		text_page.Text = info.page_now.ToString() + "/" + info.page_max.ToString();

		//矢印
		obj_arrow_l.SetActive(info.page_now > 1);
		obj_arrow_r.SetActive(info.page_now < info.page_max);

		// The previous result list is removed on every rebuild, so at most one result child
		// exists.
		Destroy(obj_result);
		obj_result = null;
		if (info.data_list.Count > 0)
		{
			obj_result = Instantiate(Resources.Load("Prefabs/Friend/FriendSearchResult")) as GameObject;

			obj_result.transform.parent = gameObject.transform;
			obj_result.transform.localPosition = Vector3.zero;
			obj_result.transform.localScale = Vector3.one;

			obj_result.GetComponent<FriendSearchResult>().Open(ChildEvent);
		}
	}
	/// <summary>
	/// Result rows report true when their own interaction starts, which locks this screen through
	/// CHILD_EVENT, and false when it ends, which returns it to MAIN.
	/// </summary>
	void ChildEvent(bool flag)
	{
		//子供のイベント
		SetState(flag ? STATE.CHILD_EVENT : STATE.MAIN);
	}

	/// <summary>
	/// Input is locked first, so no other press can start a search while the scene changes to the
	/// menu.
	/// </summary>
	void OnBackButton(EX2D_Button button)
	{
		SetState(STATE.EXIT);
		EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.MENU, false);
	}
	/// <summary>
	/// A level search always starts at page 1 and uses the player's level type.
	/// </summary>
	void OnPressedSearchByLevel(EX2D_Button button)
	{

		type = TYPE.LEVEL;
		SetState(STATE.SEARCH);
		EL_Singleton<FriendManager>.GetInstance().SearchByLevel(1, EL_Singleton<PlayersStatus>.GetInstance().GetLevelType(), OnSearchComplete);
	}
	/// <summary>
	/// Swiping is turned off while the name panel is open, so touches on the panel don't scroll the
	/// list.
	/// </summary>
	void OnPressedSearchByName(EX2D_Button button)
	{
		SetState(STATE.TEXT_FIELD);

		//ひら
		obj_text_field.SetActive(true);

		EX2D_SwipeController.SetEnable(false, gameObject);
	}
	void OnPressedSearchByNameExec(EX2D_Button button)
	{
		// An empty name plays the cancel sound and leaves the panel open in TEXT_FIELD.
		if (search_name.Length <= 0) {

			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Cancel, -1 );

			return;
		}
		EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide, -1 );

		// The panel closes and swiping is restored only after the search request has been sent.
		type = TYPE.NAME;
		SetState(STATE.SEARCH);
		EL_Singleton<FriendManager>.GetInstance().SearchByName(1, search_name, OnSearchComplete);

		//とじる
		obj_text_field.SetActive(false);

		EX2D_SwipeController.SetEnable(true, gameObject);

	}
	/// <summary>
	/// Closing the panel starts no search, but search_name keeps the text that was typed.
	/// </summary>
	void OnPressedSearchByNameClose(EX2D_Button button)
	{
		SetState(STATE.MAIN);

		//とじる
		obj_text_field.SetActive(false);
		EX2D_SwipeController.SetEnable(true, gameObject);
	}

	/// <summary>
	/// Pages relative to the current page: from page 2 it asks for page 1. Because BuildPage hides
	/// the arrows at the ends, requests stay within 1..page_max.
	/// </summary>
	void OnPressedArrowL(EX2D_Button button)
	{
		SetState(STATE.SEARCH);

		switch (type)
		{
			case TYPE.LEVEL:
				{
					EL_Singleton<FriendManager>.GetInstance().SearchByLevel(
					EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now - 1
					, EL_Singleton<PlayersStatus>.GetInstance().GetLevelType()
					, OnSearchComplete);

				}break;
			case TYPE.NAME:
				{
					EL_Singleton<FriendManager>.GetInstance().SearchByName(
						EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now - 1
						, search_name
						, OnSearchComplete);

				}break;
		}
	}
	/// <summary>
	/// Same as the left arrow but one page forward; from page 2 of 3 it asks for page 3.
	/// </summary>
	void OnPressedArrowR(EX2D_Button button)
	{
		SetState(STATE.SEARCH);
		switch (type)
		{
			case TYPE.LEVEL:
				{
					EL_Singleton<FriendManager>.GetInstance().SearchByLevel(
					EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now + 1
					, EL_Singleton<PlayersStatus>.GetInstance().GetLevelType()
					, OnSearchComplete);

				} break;
			case TYPE.NAME:
				{
					EL_Singleton<FriendManager>.GetInstance().SearchByName(
						EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now + 1
						, search_name
						, OnSearchComplete);

				} break;
		}
	}
	/// <summary>
	/// The page number picked in the dialog is searched with the same kind and query as the current
	/// results.
	/// </summary>
	void OnPressedChange(EX2D_Button btn)
	{
			BootPageChange((int _no) => {

				SetState(STATE.SEARCH);
				switch (type)
				{
					case TYPE.LEVEL:
						{
							EL_Singleton<FriendManager>.GetInstance().SearchByLevel(_no, EL_Singleton<PlayersStatus>.GetInstance().GetLevelType(), OnSearchComplete);
						} break;
					case TYPE.NAME:
						{
							EL_Singleton<FriendManager>.GetInstance().SearchByName(_no, search_name, OnSearchComplete);
						} break;
				}
			});

	}
	/// <summary>
	/// ページを移動させます。
	/// </summary>
	void BootPageChange(System.Action<int> _onOK)
	{
		// Opens a numeric page dialog bounded to 1..page_max and starting on the current page.
		var dialogObject = Instantiate(Resources.Load("Prefabs/System/PageChangeDialog")) as GameObject;
		var dialog = dialogObject.GetComponent<PageChangeDialog>();

		dialog.transform.SetParent(transform);
		dialog.transform.localPosition = new Vector3(0, 0, -430);
		dialog.transform.localScale = Vector3.one;

		var _next = new PageChangeDialog.InitData();

		_next.curPage = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now;
		// Digit count of page_max, which sets the dialog's input width; for example, page_max 12
		// gives 2.
		_next.figureMax = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_max.ToString().Length;
		_next.pageMax = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_max;
		_next.pageMin = 1;
		_next.isAutoClose = true;

		// Swiping is off while the dialog is open; the callback turns it back on whatever the
		// result.
		EX2D_SwipeController.SetEnable(false, gameObject);
		dialog.Initialize(_next, (_result, _num) =>
		{
			EX2D_SwipeController.SetEnable(true, gameObject);
			// Only OK with a page different from the current one starts a search, and clearing
			// _onOK stops a repeated callback from searching twice.
			if (_result == PageChangeDialog.Result.Ok && _num != EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now && _onOK != null)
			{
				_onOK(_num);
				_onOK = null;
			}
		}
		);
	}



	//リザルト
	void OnSearchComplete(int result)
	{
		// MAIN is set first, so a failed search with a negative result still unlocks the buttons
		// and keeps the page shown before.
		SetState(STATE.MAIN);

		if (result < 0)
		{
			return;
		}

		//構築
		BuildPage();

		//現在の分のチェック
		obj_check_by_level.SetActive(type == TYPE.LEVEL);
		obj_check_by_name.SetActive(type == TYPE.NAME);

		// If the tutorial is still at sub-step 1 after this search, TUTORIAL locks input and
		// Update opens the talk 0.75 seconds after the fade ends.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND
			&& EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 1)
		{
			talk_event_start_delay = 0.75f;

			SetState(STATE.TUTORIAL);
		}

		// The pointer goes after every successful search; during the tutorial, Update creates a
		// new one on the back button later.
		Destroy(finger);
		finger = null;
	}
	/// <summary>
	/// MAIN enables the main buttons and disables the name-panel buttons, TEXT_FIELD does the
	/// reverse, and every other state disables all of them. The result rows follow the same rule.
	/// </summary>
	void SetState(STATE _state)
	{
		state = _state;
		switch (state)
		{
			case STATE.MAIN:
				{
					obj_search_level_button.ButtonEnable = true;
					obj_search_name_button.ButtonEnable = true;
					obj_search_name_text_field.ButtonEnable = false;
					obj_search_name_close_button.ButtonEnable = false;
					obj_search_name_exec_button.ButtonEnable = false;
					// The arrows are enabled even when hidden; BuildPage decides which ones are
					// visible.
					obj_arrow_l_button.ButtonEnable = true;
					obj_arrow_r_button.ButtonEnable = true;
					obj_back_button.GetComponent<EX2D_Button>().ButtonEnable = true;
					if (obj_result != null)
						obj_result.GetComponent<FriendSearchResult>().SetButtonEnable(true);
				} break;
			case STATE.TEXT_FIELD:
				{
					obj_search_level_button.ButtonEnable = false;
					obj_search_name_button.ButtonEnable = false;
					obj_search_name_text_field.ButtonEnable = true;
					obj_search_name_close_button.ButtonEnable = true;
					obj_search_name_exec_button.ButtonEnable = true;
					obj_arrow_l_button.ButtonEnable = false;
					obj_arrow_r_button.ButtonEnable = false;
					obj_back_button.GetComponent<EX2D_Button>().ButtonEnable = false;
					if (obj_result != null)
						obj_result.GetComponent<FriendSearchResult>().SetButtonEnable(false);
				} break;
			case STATE.TEXT_FIELD_INPUT:
			case STATE.SEARCH:
			case STATE.CHILD_EVENT:
			case STATE.TUTORIAL:
			case STATE.TUTORIAL_EXEC:
			case STATE.EXIT:
				{
					obj_search_level_button.ButtonEnable = false;
					obj_search_name_button.ButtonEnable = false;
					obj_search_name_text_field.ButtonEnable = false;
					obj_search_name_close_button.ButtonEnable = false;
					obj_search_name_exec_button.ButtonEnable = false;
					obj_arrow_l_button.ButtonEnable = false;
					obj_arrow_r_button.ButtonEnable = false;
					obj_back_button.GetComponent<EX2D_Button>().ButtonEnable = false;
					if (obj_result != null)
						obj_result.GetComponent<FriendSearchResult>().SetButtonEnable(false);
				} break;
		}
	}
	/// <summary>
	/// Opens a keyboard over the name panel, filled with the current name and limited to 10
	/// characters.
	/// </summary>
	void OnPressedTextField(EX2D_Button button)
	{
		SetState(STATE.TEXT_FIELD_INPUT);
		//キーボード起動
		obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = obj_text_field.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = search_name;
		info.text_length_max = 10;

		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string _text) =>
			{
				SetState(STATE.TEXT_FIELD);
				// The returned text is stored whatever RESULT the keyboard reports, and the panel
				// returns to TEXT_FIELD so exec or close can be pressed.
				search_name = _text;
				text_field.Text = _text;
				Destroy(obj_keyboard);
				obj_keyboard = null;
			});
	}
}
