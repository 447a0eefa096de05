/*
 * Runs the flow that raises the card limit. Enter stores the exit callback and shows a
 * confirmation dialog with the player's crystal count, and a close result of 1 sends the crystal
 * request. From the server result, a positive value updates PlayersStatus and reports success, -1
 * offers the shop, -2 reports the card-limit error, and any other value switches to the FATAL
 * scene. Each dialog path ends by invoking m_onExit, so Enter must run first.
 */
using System;
using UnityEngine;

public class LimitupScene : EL_Singleton<LimitupScene>
{
	private GameObject m_pictbookObj;

	private Action m_onExit;

	private EditCardManager Manager
	{
		get
		{
			return EL_Singleton<EditCardManager>.GetInstance();
		}
	}

	protected override void Initialize()
	{
	}

	public void Enter(Action onExit)
	{
		this.m_onExit = onExit;
		this.OpenUpdateCardLimit();
	}

	private void OpenUpdateCardLimit()
	{
		string @string = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
		string body = string.Format(GameString.GetString("CARD_LIMIT_UP_DIALOG_BODY"), EL_Singleton<PlayersStatus>.GetInstance().Crystal);
		// Any close value other than 1 goes to OnCancel.
		this.ShowDialog(@string, body, 2, new Action<int>(this.OnSelected));
	}

	private void OnSelected(int result)
	{
		if (result == 1)
		{
			NetworkRequestManager.GetInstance().requestUsingCrystal(2, new NetworkRequestManager.UsingCrystalDelegate(this.OnUsingCrystalComplete));
		}
		else
		{
			this.OnCancel();
		}
	}

	private void OnUsingCrystalComplete(int result, UserStatusData userStatusData)
	{
		if (result > 0)
		{
			if (userStatusData != null)
			{
				// Status data is applied only when the response carries it; the success dialog
				// shows either way.
				EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			}
			string @string = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			string string2 = GameString.GetString("CARD_LIMIT_UP_SUCCESS");
			this.ShowDialog(@string, string2, 1, new Action<int>(this.OnFinishLimitup));
			return;
		}
		if (result == -1)
		{
			string string3 = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			string string4 = GameString.GetString("CARD_LIMIT_UP_CRYSTAL_ERROR");
			this.ShowDialog(string3, string4, 2, new Action<int>(this.OnConfirmBuyCrystal));
			return;
		}
		if (result == -2)
		{
			string string5 = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			string string6 = GameString.GetString("CARD_LIMIT_UP_CARDLIMIT_ERROR");
			this.ShowDialog(string5, string6, 1, new Action<int>(this.OnFinishLimitup));
			return;
		}
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
	}

	private void OnConfirmBuyCrystal(int result)
	{
		if (result == 1)
		{
			// A close result of 1 opens the shop container under the GUI manager before the flow
			// exits as on cancel.
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Shop/ShopContainer"));
			gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
			gameObject.transform.localPosition = new Vector3(0f, 0f, -450f);
			EL_Singleton<ShopManager>.GetInstance().Init(null);
		}
		this.OnCancel();
	}

	private void ShowDialog(string title, string body, int type, Action<int> onCloseComplete)
	{
		// The dialog prefab is instantiated first and then configured through DialogManager; it
		// destroys itself after closing and passes its close result to onCloseComplete.
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(type, title, body);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onCloseComplete);
	}

	private void OnFinishLimitup(int result)
	{
		this.m_onExit.Invoke();
	}

	private void OnCancel()
	{
		this.m_onExit.Invoke();
	}
}
