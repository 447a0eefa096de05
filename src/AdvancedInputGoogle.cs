/*
 * Lets the player pick one of the device's Google accounts and register it through a network
 * request, reporting BACK or COMPLETE to the caller. Open fills the select list from
 * NetworkNative.getGoogleAccounts in array order, so a selected index also indexes
 * m_GoogleAccounts. Send moves to REQ, which disables the buttons until a dialog returns the state
 * to MAIN. The flow is a confirm dialog, then createGoogleAccount, then a result dialog. Only a
 * successful result stores the account in PlayersStatus and closes the panel with COMPLETE.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AdvancedInputGoogle : MonoBehaviour
{
	public enum STATE
	{
		MAIN,
		INPUT,
		REQ,
		DIALOG,
		EXIT,
	}

	public enum RESULT
	{
		BACK,
		COMPLETE,
	}

	// 結果用ハンドル
	private Action<RESULT>	m_OnCompleteHandle	= null;

	[SerializeField]
	public EX2D_Select	m_GoogleAccountSelect	= null;

	private NetworkNative.GoogleAccount[]	m_GoogleAccounts	= null;
	private NetworkNative.GoogleAccount	m_GoogleAccount	= null;

	public void Open(Action<RESULT> onCompleteHandle)
	{
		this.m_OnCompleteHandle = onCompleteHandle;

		this.ChangeState(STATE.MAIN);

		// The list is kept, because OnPressedSend looks up the chosen account's name and key by
		// the select index.
		this.m_GoogleAccounts = NetworkNative.getGoogleAccounts();
		List<string>	accountStringList	= new List<string>();
		foreach(var googleAccount in this.m_GoogleAccounts)
		{
			accountStringList.Add(googleAccount.name);
		}

		this.m_GoogleAccountSelect.Setup(
				GameString.GetString("ADVANCED_GOOGLE_ACCOUNT_DEFAULT"),
				accountStringList, null, null);
	}

	public void Close(RESULT result)
	{
		this.ChangeState(STATE.EXIT);

		if (this.m_OnCompleteHandle != null)
		{
			this.m_OnCompleteHandle(result);
			this.m_OnCompleteHandle = null;
		}

		Destroy(this.gameObject);
	}

	private void OnPressedSend(EX2D_Button button)
	{
		this.ChangeState(STATE.REQ);

		// A negative index means no account was chosen. The error dialog only returns to MAIN, so
		// the player can pick again.
		if (this.m_GoogleAccountSelect.SelectedIndex < 0)
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			string	dialogText	= Utils.MakeAccountEmptyErrorText_us(true);
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.TYPE_OK, null, dialogText);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				(int result) =>
				{
					this.ChangeState(STATE.MAIN);
				});
		}
		else
		{
			// The account is kept in a field because the confirm callback and
			// OnCreateGoogleAccountComplete read it later.
			this.m_GoogleAccount = this.m_GoogleAccounts[this.m_GoogleAccountSelect.SelectedIndex];
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.TYPE_YESNO, null,  string.Format(GameString.GetString("ADVANCED_GOOGLE_RG_CONFIRM"), this.m_GoogleAccount.name));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				(int result) =>
				{
					// Result 0 from the YES/NO dialog cancels back to MAIN. Any other value sends
					// the request with the account's name and key, and the buttons stay disabled
					// until the reply.
					if( result == 0 )
					{
						// キャンセル
						this.ChangeState(STATE.MAIN);
					}else
					{
						// 作成
						NetworkRequestManager.GetInstance().createGoogleAccount(this.m_GoogleAccount.name, this.m_GoogleAccount.key, OnCreateGoogleAccountComplete);
					}
				});
		}
	}

	private void OnCreateGoogleAccountComplete(int result)
	{
		// Only a result of exactly 1 counts as success. Every other value shows the failure dialog
		// and returns to MAIN.
		if (result == 1)
		{
			AdvancedUserData	data	= new AdvancedUserData();
			data.googleAccount	= this.m_GoogleAccount.name;
			// The account name is saved before the success dialog, so it is stored even if that
			// dialog is never closed.
			EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(data);

			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.TYPE_OK,
					null,
					GameString.GetString("ADVANCED_GOOGLE_RG_SUCCESS"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				(int _result) =>
				{
					// The panel closes only after the player dismisses the success dialog.
					this.Close(RESULT.COMPLETE);
				});
		}
		else
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.TYPE_OK,
					null,
					GameString.GetString("ADVANCED_GOOGLE_RG_FAILED"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				(int _result) =>
				{
					this.ChangeState(STATE.MAIN);
				});
		}
	}

	private void OnPressedBack(EX2D_Button button)
	{
		this.Close(RESULT.BACK);
	}

	//! 状態遷移
	private void ChangeState(STATE state)
	{
		EX2D_Button[]	buttons	= this.GetComponentsInChildren<EX2D_Button>();
		if (buttons != null)
		{
			foreach (EX2D_Button button in buttons)
			{
				button.ButtonEnable = (state == STATE.MAIN);
			}
		}
	}
}
