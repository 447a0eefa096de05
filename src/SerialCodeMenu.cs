/*
 * Builds a scrollable list of serial code rows from GameManager's serial data and handles entering
 * and sending codes. The code button opens a keyboard whose text is written back into that row.
 * The send button posts the campaign id and code to the server and shows a dialog for the result.
 * While a keyboard or request is open, SetListEnable turns off the row buttons and swiping. Each
 * path turns them back on when it ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シリアルコード入力メニュー
/// </summary>
public class SerialCodeMenu : MonoBehaviour
{
	/// <summary>
	/// These are the negative results of the serial input request. Other negative values go to the
	/// network error dialog.
	/// </summary>
	public const int ERROR_CODE_SERVER			= -1;
	public const int ERROR_CODE_ALREADY_OTHER	= -2;
	public const int ERROR_CODE_ALREADY_MYSELF	= -3;
	public const int ERROR_CODE_OVER			= -4;
	public const int ERROR_CODE_NOTHING			= -5;
	public const int ERROR_CODE_INVALID			= -6;

	[SerializeField]
	private GameObject obj_swipe_parent;
	[SerializeField]
	private exSpriteFont text_not_found;

	/// <summary>
	/// Rows are kept in data order, so the index a row passes back selects that same row here.
	/// </summary>
	private List<SerialCodeList> mSerialCodeList = new List<SerialCodeList>();

	public float list_default_y = 120.0f;
	public float list_line_height = 5.0f;
	/// <summary>
	/// Added to the total list height to get the scroll limit.
	/// </summary>
	public float swipe_max_y_offset = -400.0f;


	void Start()
	{
		BuildPage();
	}

	private void BuildPage()
	{
		List<SerialData> serialDataList = EL_Singleton<GameManager>.GetInstance().GetSerialDataList();

		float offset_y = 0.0f;
		for(int i = 0; i < serialDataList.Count; ++i)
		{
			SerialCodeList listItem = ((GameObject)(Instantiate(Resources.Load("Prefabs/SerialCode/SerialCodeList")))).GetComponent<SerialCodeList>();
			listItem.gameObject.transform.parent = obj_swipe_parent.transform;
			// Each row sits below the previous one. With list_default_y 120, a height of 160 and
			// spacing of 5, rows go at y 120, -45 and -210.
			listItem.gameObject.transform.localPosition = new Vector3(0.0f, list_default_y - offset_y, -1);
			listItem.SetupInfo(i, serialDataList[i], serialDataList[i].title, serialDataList[i].info, OnPressedCode, OnPressedSend);
			mSerialCodeList.Add(listItem);

			offset_y += listItem.GetHeight();
			offset_y += list_line_height;
		}

		// The not-found text shows only when there is no serial data.
		text_not_found.gameObject.SetActive(serialDataList.Count <= 0);


		EX2D_SwipeController.SwipeInfo swipe_info = new EX2D_SwipeController.SwipeInfo();
		swipe_info.target = obj_swipe_parent;
		// The scroll limit is the total height plus the negative offset, never below zero. With
		// two rows, offset_y is 330, and 330 - 400 gives -70, so the limit is 0 and the list does
		// not scroll.
		swipe_info.pos_max = new Vector2(0.0f, Mathf.Max(0.0f, offset_y + swipe_max_y_offset));
		EX2D_SwipeController.SetSwipeInfo(swipe_info);
	}


	/// 入力
	private void OnPressedCode(int index, string code, int inputLen)
	{
		SetListEnable(false);
		GameObject obj_keyboard = ((GameObject)(Instantiate(Resources.Load("Prefabs/System/Keyboard"))));
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		Keyboard.OpenInfo open_info = new Keyboard.OpenInfo();	
		open_info.default_text = code;
		open_info.text_length_max = inputLen;
		open_info.type = TouchScreenKeyboardType.ASCIICapable;
		// The callback does not check the keyboard result. The returned text replaces the row's
		// code, then the keyboard is destroyed and the list turned back on.
		obj_keyboard.GetComponent<Keyboard>().Open(open_info, delegate(Keyboard.RESULT result, string _text)
		{
			mSerialCodeList[index].SetCode(_text);
			Destroy(obj_keyboard);
			SetListEnable(true);
		});
	}
	private void OnPressedSend(int index, int campaignId, string code)
	{
		SetListEnable(false);
		requestSend(index, campaignId, code);
	}
	private void requestSend(int index, int campaignId, string code)
	{
		NetworkRequestManager.GetInstance().requestInputSerial(campaignId, code, delegate(int result) 
		{
			switch(result)
			{
			// Both "already used" results share one message. Each error dialog turns the list back
			// on only after it closes.
			case ERROR_CODE_ALREADY_OTHER:
			case ERROR_CODE_ALREADY_MYSELF:
				Instantiate(Resources.Load("Prefabs/System/Dialog"));
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("SERIAL_CODE_ERROR_ALREADY"));
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
				{
					SetListEnable(true);
				});
				break;
			case ERROR_CODE_OVER:
				Instantiate(Resources.Load("Prefabs/System/Dialog"));
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("SERIAL_CODE_ERROR_OVER"));
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
				{
					SetListEnable(true);
				});
				break;
			case ERROR_CODE_NOTHING:
				Instantiate(Resources.Load("Prefabs/System/Dialog"));
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("SERIAL_CODE_ERROR_UNDER"));
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
				{
					SetListEnable(true);
				});
				break;
			case ERROR_CODE_INVALID:
				Instantiate(Resources.Load("Prefabs/System/Dialog"));
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("SERIAL_CODE_ERROR_INVALID"));
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
				{
					SetListEnable(true);
				});
				break;
			default:
				// Here answer 0 turns the list back on. Any other answer resends the same index,
				// campaign and code, and the result passes through this switch again.
				if(result < 0)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
					{
						if(_result == 0/*false*/){
							SetListEnable(true);
						}
						else{
							requestSend(index, campaignId, code);
						}
					});
				}
				else
				{
					// A result of zero or more means success. The row's code is cleared, and after
					// the dialog closes the user status is reloaded before the list is turned back
					// on.
					mSerialCodeList[index].SetCode(string.Empty);
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, string.Format(GameString.GetString("SERIAL_CODE_SUCCESS"), 0));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
					{
						EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnUserStatusDataComplete);
					});
				}
				break;
			}
		});
	}
	/// <summary>
	/// On an error the same reload can be retried. The list is turned back on after a successful
	/// reload or when the retry is declined.
	/// </summary>
	private void OnUserStatusDataComplete(int result)
	{
		if(result < 0){
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result){
				if(_result == 0/*false*/){
					SetListEnable(true);
				}
				else{
					EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnUserStatusDataComplete);
				}
			});
		}
		else{
			SetListEnable(true);
		}
	}


	/// <summary>
	/// Changes only the row buttons; SetListEnable also locks swiping.
	/// </summary>
	public void SetButtonEnable(bool isEnable)
	{
		for(int i = 0; i < mSerialCodeList.Count; ++i)
		{
			mSerialCodeList[i].SetButtonEnable(isEnable);
		}
	}

	/// スワイプ(リストスクロール)の無効化も行う
	public void SetListEnable(bool isEnable)
	{
		SetButtonEnable(isEnable);
		EX2D_SwipeController.SetEnable(isEnable, gameObject);
	}

}
