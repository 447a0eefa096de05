/*
 * Shows one friend's message thread as a scrollable page of message rows, and lets the player
 * type, confirm and send a new message. BuildPage rebuilds the rows from FriendManager's current
 * message info and resets text_state, and Update then lays the rows out by their measured heights
 * and sets the swipe range. Sending, keyboard input and page changes run through the state field:
 * ChangeState disables every button while a dialog, keyboard or request is open, and each path's
 * final callback returns to NONE. After a send, page 1 is reloaded and rebuilt.
 */
using UnityEngine;

public class FriendMessageView : MonoBehaviour
{
	//画面全体表示
	[SerializeField]
	SysFontText text_field;
	GameObject obj_keyboard;
	[SerializeField]
	GameObject obj_page;
	[SerializeField]
	SysFontText text_page;
	[SerializeField]
	GameObject obj_arrow_l;
	[SerializeField]
	GameObject obj_arrow_r;

	public float list_default_y = 120;
	public float list_line_height = 5;
	public float swipe_max_y_offset = -400;
	[SerializeField]
	GameObject swipe_target;

	[SerializeField]
	EX2D_Button button_back;
	[SerializeField]
	EX2D_Button button_text_field;
	[SerializeField]
	EX2D_Button button_text_field_send;
	[SerializeField]
	EX2D_Button button_arrow_l;
	[SerializeField]
	EX2D_Button button_arrow_r;

	private FriendData friend_data;

	//メッセージ送信関連
	string text_message = string.Empty;
	/// <summary>
	/// Only NONE lets the send, arrow and back buttons start new work; any other value means a
	/// keyboard, dialog or request is still open.
	/// </summary>
	private STATE state;
	enum STATE
	{
		NONE,
		INPUT,
		SEND,
		REQ,
	}

	//構築系
	private TEXT_STATE text_state;
	enum TEXT_STATE
	{
		INIT,
		WAIT,
		VIEW,
	}
	/// <summary>
	/// Set by OnSendMessageComplete from the send request's result code; negative values are
	/// treated as failures.
	/// </summary>
	int message_result;

	GameObject[] obj_list;

	// Use this for initialization
	void Start()
	{
		//構築
		BuildPage();
	}
	/// <summary>
	/// Safe to call again: rows from an earlier build are destroyed first, so page changes and
	/// post-send reloads replace the list rather than adding to it.
	/// </summary>
	void BuildPage()
	{
		//削除
		for (int i = 0; obj_list != null && i < obj_list.Length; ++i)
		{
			Object.Destroy(obj_list[i]);
			obj_list[i] = null;
		}

		//情報の取得
		FriendManager.MessageInfo info = EL_Singleton<FriendManager>.GetInstance().GetMessageInfo();
		FriendData f_data = EL_Singleton<FriendManager>.GetInstance().GetDetailFriendData();

		//未読件数分
		int no_read_num = f_data.noReadNum;
		// The unread count is read and then cleared on the friend data, so only this first build
		// after arrival can mark rows as new.
		f_data.noReadNum = 0;

		//ページ数表示
		obj_page.SetActive(info.data_list.Count > 0);
		text_page.Text = info.page_now.ToString() + "/" + info.page_max.ToString();

		//矢印
		obj_arrow_l.SetActive(info.page_now > 1);
		obj_arrow_r.SetActive(info.page_now < info.page_max);

		//リスト構築
		obj_list = new GameObject[info.data_list.Count];
		// offset is never advanced here, so every row starts at list_default_y; Update's WAIT step
		// gives each row its real position.
		float offset = 0;
		for (int index = 0; index < info.data_list.Count; ++index)
		{
			FriendMessageData data = (FriendMessageData)info.data_list[index];

			// Rows sent by the local user use a different prefab and are never flagged as unread.
			bool is_me = (data.fromUserId == AbstractNetworkAction.userId);
			obj_list[index] = Instantiate(Resources.Load(is_me ? "Prefabs/Friend/FriendMyMessageList" : "Prefabs/Friend/FriendMessageList")) as GameObject;

			obj_list[index].transform.parent = swipe_target.transform;

			//設定間隔
			obj_list[index].transform.localPosition = new Vector3(0, list_default_y - offset, -1);

			//更新
			obj_list[index].GetComponent<FriendMessageList>().Setup(data, info.texture_array[index], !is_me, !is_me && no_read_num > 0);

			//残っている分
			--no_read_num;
		}
		
		// Restarting at INIT makes Update relayout the new rows.
		text_state = TEXT_STATE.INIT;
	}

	// Update is called once per frame
	void Update()
	{
		switch (text_state)
		{
			// INIT only advances to WAIT, so measuring happens on the next frame after the rows
			// were built.
			case TEXT_STATE.INIT:
				{
					text_state = TEXT_STATE.WAIT;
				}break;
			case TEXT_STATE.WAIT:
				{
					// Rows are stacked downward: each row's y is list_default_y minus the heights
					// of the rows above it plus one list_line_height gap per row.
					float offset = 0;
					{
						//一旦終わってるか確認
						for (int i = 0; i < obj_list.Length; ++i)
						{
							//先にポジション設定
							obj_list[i].transform.localPosition = new Vector3(0, list_default_y - offset, -1);
							FriendMessageList fml = obj_list[i].GetComponent<FriendMessageList>();
							//高さ更新
							fml.UpdateHeight();
							//段差調整
							offset += fml.GetHeight();
							offset += list_line_height;
						}
					}
					//位置更新
					Vector3 pos = swipe_target.transform.localPosition;
					// Scroll position goes back to the top on every rebuild.
					pos.y = 0;
					swipe_target.transform.localPosition = pos;
					EX2D_SwipeController.SetSwipeInfo(new EX2D_SwipeController.SwipeInfo
					{
						target = swipe_target,
						pos_max = new Vector2(0, Mathf.Max(0, offset + swipe_max_y_offset)),
					}
					);

					text_state = TEXT_STATE.VIEW;
				} break;
			default:
				{
				}break;
		}
	}
	void OnBackButton( EX2D_Button button)
	{
		// Back is ignored while ProfileManager reports itself enabled.
		if (ProfileManager.isEnable()) return;

		EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.MESSAGE, false);
	}
	void OnPressedSendMessage()
	{
		if (state != STATE.NONE) return;
		// An empty message plays the cancel sound and keeps state at NONE.
		if (text_message.Length <= 0)
		{
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Cancel, -1 );
			return;
		}
		EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Decide, -1 );
		// State stays SEND through the confirm dialog, the request and the result dialog, and is
		// only reset in OnMessageEndComplete or on a non-yes answer.
		ChangeState(STATE.SEND);

		//ダイアログ
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		//「このメッセージを送信しますか？」
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("FRIEND_MESSAGE_CONF"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnMessageConfirmComplete);
	}
	void OnMessageConfirmComplete(int result)
	{
		// Only a dialog result of 1 sends; any other result returns to NONE.
		if (result != 1)
		{
			ChangeState(STATE.NONE);
			return;
		}

		//送り先は一個しか無いやで
		int[] to_user_id = new int[] {
			EL_Singleton<FriendManager>.GetInstance().GetDetailFriendData().userId,
			};
		NetworkRequestManager.GetInstance().requestSendMessage(to_user_id, text_message, OnSendMessageComplete);

		Debug.Log("requestSendMessage");

	}
	void OnSendMessageComplete(int _result)
	{
		Debug.Log("OnSendMessageComplete:" + _result);
		message_result = _result;

		//アウトワード
		if (message_result == -21000)
		{
			//ダイアログ
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			//「禁止ワードが含まれています。」
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("SYS_NG_WORD"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnMessageEndComplete);
			return;
		}

		//失敗
		if (message_result < 0)
		{
			//ダイアログ
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			//「メッセージの送信に失敗しました。」
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FRIEND_MESSAGE_ERROR"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnMessageEndComplete);
		}else
		{
			//ダイアログ
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			//「メッセージを送信しました。」
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FRIEND_MESSAGE_SUCCESS"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnMessageEndComplete);
		
			// The send sound plays only on a non-negative result.
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.SendMessage, -1 );
		}
	}
	void OnMessageEndComplete(int result)
	{
		// Whatever the send result, page 1 of the thread is requested again before state returns
		// to NONE.
		EL_Singleton<FriendManager>.GetInstance().RequestListMessage(1, _result =>
		{
			ChangeState(STATE.NONE);
			if (_result < 0)
			{
				// A failed reload after sending leads to the FATAL scene once the error dialog
				// closes.
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, _result, (__result) =>
						{
							EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
						});
			}
			else
			{
				// The typed text is cleared only after a successful reload.
				text_message = string.Empty;
				text_field.Text = string.Empty;

				BuildPage();
			}
		});
	}
	void OnPressedArrowL()
	{
		if (state != STATE.NONE) return;
		ChangeState(STATE.REQ);

		// Requests the previous page; the button is hidden on page 1 by BuildPage.
		EL_Singleton<FriendManager>.GetInstance().RequestListMessage(EL_Singleton<FriendManager>.GetInstance().GetMessageInfo().page_now - 1, result =>
		{
			ChangeState(STATE.NONE);
			if (result < 0)
			{
				// On error the error dialog shows with no callback and the current rows stay as
				// they were.
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result,null);
			}
			else
			{
				BuildPage();
			}
		});
	}
	void OnPressedArrowR()
	{
		if (state != STATE.NONE) return;
		ChangeState(STATE.REQ);

		// Requests the next page; BuildPage hides the button on the last page.
		EL_Singleton<FriendManager>.GetInstance().RequestListMessage(EL_Singleton<FriendManager>.GetInstance().GetMessageInfo().page_now + 1, result =>
		{
			ChangeState(STATE.NONE);
			if (result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null);
			}
			else
			{
				BuildPage();
			}
		});
	}
	void OnPressedTextField(EX2D_Button button)
	{

		// obj_keyboard being set, not state, is what blocks a second keyboard.
		if (obj_keyboard != null)
			return;

		ChangeState(STATE.INPUT);

		obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = text_message;
		// Input is capped at 512 characters and may span lines.
		info.text_length_max = 512;
		info.multiline = true;

		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string _text) =>
			{
				// The returned text is stored whatever the RESULT value is, then the keyboard is
				// destroyed and the reference cleared so it can be opened again.
				ChangeState(STATE.NONE);
				text_message = _text;
				text_field.Text = _text;
				Destroy(obj_keyboard);
				obj_keyboard = null;
			});
	}
	//ボタン類の無効化
	private void ChangeState(STATE _state)
	{
		state = _state;
		// All five buttons change together: enabled only in NONE, disabled in INPUT, SEND and REQ.
		switch (state)
		{
			case STATE.NONE:
				{
					button_back.ButtonEnable = true;
					button_text_field.ButtonEnable = true;
					button_text_field_send.ButtonEnable = true;
					button_arrow_l.ButtonEnable = true;
					button_arrow_r.ButtonEnable = true;
				}
				break;
			default:
				{
					button_back.ButtonEnable = false;
					button_text_field.ButtonEnable = false;
					button_text_field_send.ButtonEnable = false;
					button_arrow_l.ButtonEnable = false;
					button_arrow_r.ButtonEnable = false;
				} break;
		}
	}
}
