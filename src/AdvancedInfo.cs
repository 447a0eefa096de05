using UnityEngine;
using System;

public class AdvancedInfo : MonoBehaviour
{
	public enum RESULT
	{
		BACK,
		OK,
		OK_13UNDER,
	}

	// 処理終了ハンドル
	private Action<RESULT>	m_OnCloseCompleteHandle	= null;

	public void Open(System.Action<RESULT> oCloseCompleteHandle = null)
	{
		this.m_OnCloseCompleteHandle = oCloseCompleteHandle;
	}

	/// <summary>
	/// The handler runs at most once and is then cleared.
	/// </summary>
	public void Close(RESULT result)
	{
		if (this.m_OnCloseCompleteHandle != null)
		{
			this.m_OnCloseCompleteHandle(result);
			this.m_OnCloseCompleteHandle = null;
		}

		Destroy(this.gameObject);
	}

	private void OnPressedOK_us(EX2D_Button button)
	{
		// A result of RESULT_AGE_13_UNDER closes with OK_13UNDER and any other positive result
		// closes with OK. Any other value leaves the dialog open.
		Game.User.Info.CheckAge((int result) =>
			{
				if (result == CheckUserAgeAction.RESULT_AGE_13_UNDER)
				{
					this.Close(RESULT.OK_13UNDER);
				}
				else if (0 < result)
				{
					this.Close(RESULT.OK);
				}
			}, false);
	}

	private void OnPressedClose(EX2D_Button button)
	{
		this.Close(RESULT.BACK);
	}
}
