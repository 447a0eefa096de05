/*
 * Asks for confirmation in a yes/no dialog. On a result of 1 it erases all PlayerPrefs, requests a
 * software-reset scene change, then runs the delegate set by SetDelegate.
 */
using UnityEngine;
using System;

/// <summary>
/// セーブデータ削除
/// </summary>
public class DebugDeleteSaveData : MonoBehaviour {

	System.Action m_delegate;
	public void SetDelegate(System.Action _delegate)
	{
		m_delegate = _delegate;
	}

	/// <summary>
	/// セーブデータ削除
	/// </summary>
	private void OnDeleteSaveData()
	{
		GameObject obj_dialog = Instantiate( Resources.Load("Prefabs/System/Dialog") ) as GameObject;
		DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO,null,"Delete SaveData?");
		DialogManager.GetInstance().SetAutoDestroy(true);
		DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) =>
		{
			if(result == 1)
			{
				DeleteSaveData();

				if(m_delegate != null)
				{
					m_delegate();
					// Cleared after the call so the delegate runs at most once.
					m_delegate = null;
				}
			}
		});
	}

	void DeleteSaveData()
	{
		PlayerPrefs.DeleteAll();
		GameManager.GetInstance().ChangeScene( GameManager.SceneState.SOFTWARE_RESET );
	}
}
