/*
 * Two-step retire confirmation. Init opens a yes/no dialog, and a yes moves to a waiting state in
 * which Update opens a second dialog after 0.1 seconds. A yes on that second dialog disables
 * resume and tells GameManager to go out of the game, while a no on either dialog yields
 * RESULT_NO. Callers poll CheckResult, which stays RESULT_NONE until an answer decides it.
 */
using UnityEngine;

public class RetireMenu : MonoBehaviour
{
	/// <summary>
	/// Compared against the value the dialog passes to DelegateCloseDialog.
	/// </summary>
	public const int RESULT_NONE	= -1;
	public const int RESULT_NO		= 0;
	public const int RESULT_YES		= 1; 

	private const int STATE_ONECE	= 0;
	private const int STATE_TWICE	= 1;

	/// <summary>
	/// 0 while the first dialog is up, 1 while waiting to open the second, and 2 once Update has
	/// opened it; state 2 matches neither branch in Update, and a yes then takes the final branch.
	/// </summary>
	private int state;
	private float timeSpawn	= 0.0f;

	private int result = RESULT_NONE;

	public void Init()
	{
		var obj		= (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		obj.transform.localPosition = new Vector3(0.0f,0.0f,-510.0f);
		obj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO,GameString.GetString("RETIRE_MENU_HEAD"),GameString.GetString("RETIRE_MENU_STR1"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(DelegateCloseDialog);

		state		= STATE_ONECE;
		// Not read until the state becomes STATE_TWICE, which sets it to 0.1 first.
		timeSpawn	= -1.0f;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide,-1);

		result		= RESULT_NONE;
	}

	// Update is called once per frame
	void Update()
	{
		if( state == STATE_TWICE )
		{
			// Counts the 0.1 second delay down; the second dialog opens on the first frame it
			// drops below zero.
			timeSpawn = timeSpawn - Time.deltaTime;

			if( timeSpawn < 0.0f )
			{
				var obj		= (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
				obj.transform.localPosition = new Vector3(0.0f,0.0f,-510.0f);
				obj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO,GameString.GetString("RETIRE_MENU_HEAD"),GameString.GetString("RETIRE_MENU_STR2"));
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(DelegateCloseDialog);
				state++;
			}
		}
	}

	private void DelegateCloseDialog(int _result)
	{
		if( _result == RESULT_YES )
		{
			if( state == STATE_ONECE )
			{
				state		= STATE_TWICE;
				// The second dialog is not opened from inside this callback; Update creates it
				// once the delay runs out.
				timeSpawn	= 0.1f;
			}
			else
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetDisableResume();
				EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
				result		= RESULT_YES;
			}
		}
		else if( _result == RESULT_NO )
		{
			result		= RESULT_NO;
		}
	}

	public int CheckResult()
	{
		return result;
	}

}
