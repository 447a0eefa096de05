/*
 * Keeps the callback given to Open; a guild button press plays the decide sound, then invokes it
 * if set.
 */
using System;
using UnityEngine;

public class AreaGuild : MonoBehaviour
{
	private Action m_OnPressed;

	public void Open(Action onPressed)
	{
		this.m_OnPressed = onPressed;
	}

	private void OnGuildPressed(EX2D_Button button)
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide, -1);
		if (this.m_OnPressed != null)
		{
			this.m_OnPressed();
		}
	}
}
