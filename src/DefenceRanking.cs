/*
 * Ranking sub-scene of DefenceManager, shaped like the member scene: LoadNetworkData completes
 * synchronously with result 1 and the back button switches to the main scene.
 */
using UnityEngine;

public class DefenceRanking : IDefenceScene
{
	public override void Initialize()
	{
		m_isBlock = false;

		return;
	}

	public override void OnFadeInCompleted()
	{
	}

	public override void LoadNetworkData(System.Action act)
	{
		m_networkCallBack = act;

		LoadNetworkDataComplete (1);
		
		return;
	}

	/// <summary>
	/// 特攻情報通信後の処理。
	/// </summary>
	/// <param name="result">Result.</param>
	private void LoadNetworkDataComplete(int result)
	{
		m_networkCallBack ();
		
		return;
	}

	private void OnPressedBack(EX2D_Button button)
	{
		// 戻る。
		if(m_isBlock)
		{
			return;
		}
		
		// Raising the block flag before the request makes repeated presses during the fade-out
		// return early instead of asking for more scene changes.
		m_isBlock = true;
		EL_Singleton<DefenceManager>.GetInstance().ChangeScene(DefenceManager.Scene.MAIN);

		return;
	}

	private void OnPressedPageNext(EX2D_Button button)
	{
	}
	
	private void OnPressedPagePrev(EX2D_Button button)
	{
	}
	
	[SerializeField]
	private EX2D_Button		m_rightArrow;
	[SerializeField]
	private EX2D_Button		m_leftArrow;
	[SerializeField]
	private SysFontText		m_pageText;
	[SerializeField]
	private SysFontText		m_notice;

	private bool			m_isBlock;
}
