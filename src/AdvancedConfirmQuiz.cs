/*
 * Shows an account name and reports one of three choices: back, password or secret. Open stores
 * the callback and enables the buttons through the MAIN state. Each press handler passes its
 * result to Close, which disables the buttons, calls the callback once and then destroys the
 * object.
 */
using UnityEngine;
using System;

public class AdvancedConfirmQuiz : MonoBehaviour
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
		SECRET,
	}

	// 結果用ハンドル
	private Action<RESULT>	m_OnCompleteHandle	= null;

	[SerializeField]
	private SysFontText	m_TextAccount		= null;

	public void Open(string account, Action<RESULT> onCompleteHandle)
	{
		this.m_OnCompleteHandle = onCompleteHandle;

		this.m_TextAccount.Text = account;

		this.ChangeState(STATE.MAIN);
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

	private void OnPressedPasswordChange(EX2D_Button button)
	{
		this.Close(RESULT.PASSWORD);
	}

	private void OnPressedSecretChange(EX2D_Button button)
	{
		this.Close(RESULT.SECRET);
	}

	private void OnPressedBack(EX2D_Button button)
	{
		this.Close(RESULT.BACK);
	}

	//! 状態遷移
	private void ChangeState(STATE state)
	{
		// MAIN enables every EX2D_Button under this object, and any other state disables them all.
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
