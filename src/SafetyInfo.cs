/*
 * Shows safety information whose OK and Back handlers only forward to the SafetyManager singleton:
 * OK asks it to set its dialog state, while Back and Close also notify ConfigManager.
 */
using UnityEngine;

public class SafetyInfo : MonoBehaviour
{
	public enum STATE
	{
		MAIN,
		DIALOG,
	}
	private STATE state;



	private GameObject option_obj;


	void Start()
	{
	}

	void Update()
	{
	}
	
	public void Open( OnCloseCompleteDelegate handle = null )
	{
	}
	
	public delegate void OnCloseCompleteDelegate();

	public void Close()
	{
		EL_Singleton<ConfigManager>.GetInstance().ButtonItemChange();
		Destroy( gameObject );
	}

	private void OnPressedOK( EX2D_Button button )
	{
		EL_Singleton<SafetyManager>.GetInstance().setStateDialog();
	}

	private void OnBackButton( EX2D_Button button )
	{
		EL_Singleton<ConfigManager>.GetInstance().ButtonItemChange();
		EL_Singleton<SafetyManager>.GetInstance().Close();
	}
}
