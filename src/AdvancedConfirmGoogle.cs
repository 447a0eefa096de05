/*
 * Shows an account name and a button label chosen by the caller, then reports whether the back or
 * the password button was pressed. Open stores the callback and sets the MAIN state, which enables
 * the buttons. Each press handler calls Close, which disables all child buttons, calls the
 * callback once and destroys the dialog object.
 */
using UnityEngine;
using System;

public class AdvancedConfirmGoogle : MonoBehaviour
{
	public enum STATE
	{
		MAIN,
		EXIT,
	}

	public enum RESULT
	{
		BACK,
		PASSWORD,
	}

	[SerializeField]
	private SysFontText	m_TextAccount		= null;
	[SerializeField]
	private SysFontText	m_TextButton		= null;

	// 結果用ハンドル
	private Action<RESULT>	m_OnCompleteHandle	= null;

	public void Open(string button_text, string account, Action<RESULT> onCompleteHandle)
	{
		this.m_OnCompleteHandle = onCompleteHandle;

		this.m_TextButton.Text = button_text;
		this.m_TextAccount.Text = account;

		this.ChangeState(STATE.MAIN);
	}

	public void Close(RESULT result)
	{
		// The buttons are disabled before the callback runs, and the handle is cleared after it,
		// so a repeated Close does not report a second time.
		this.ChangeState(STATE.EXIT);

		if (this.m_OnCompleteHandle != null)
		{
			this.m_OnCompleteHandle(result);
			this.m_OnCompleteHandle = null;
		}

		Destroy(this.gameObject);
	}

	private void OnPressedPasswordChange(EX2D_Button button)
	{
		this.Close(RESULT.PASSWORD);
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
