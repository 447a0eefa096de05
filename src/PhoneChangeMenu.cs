/*
 * Presents the phone-change menu. The quiz and Google buttons close it at once with their RESULT,
 * Back closes it with BACK, and Help lays a help panel over it. All child buttons are enabled only
 * in MAIN, so they stay disabled while help is open and while the menu is closing.
 */
using UnityEngine;
using System;

public class PhoneChangeMenu : MonoBehaviour
{
	public enum RESULT
	{
		BACK,
		QUIZ,
		GOOGLE,
	}

	//--------------------------------------------------
	// public variable
	
	[SerializeField]
	UnityEngine.Object	m_PrefabHelp;

	//--------------------------------------------------
	// private variable
	public enum STATE
	{
		MAIN,
		HELP,
		EXIT,
	}
	
	Action<RESULT>	m_OnCompleteHandle	= null;

	//--------------------------------------------------
	// public function

	public void Open( Action<RESULT> onCompleteHandle )
	{
		m_OnCompleteHandle	= onCompleteHandle;

		ChangeState( STATE.MAIN );
	}
	
	public void Close( RESULT result )
	{
		ChangeState( STATE.EXIT );

		// Cleared after one call, so the handler fires at most once.
		if( m_OnCompleteHandle != null )
		{
			m_OnCompleteHandle( result );
			m_OnCompleteHandle	= null;
		}

		Destroy( this.gameObject );
	}
	
	//--------------------------------------------------
	// private function

	void OnPressedQuiz( EX2D_Button button )
	{
		Close( RESULT.QUIZ );
	}
	void OnPressedGoogle( EX2D_Button button )
	{
		Close( RESULT.GOOGLE );
	}
	
	void OnPressedHelp( EX2D_Button button )
	{
		// The state changes before the help panel is created, so the panel's own buttons are not
		// disabled along with the menu's.
		ChangeState( STATE.HELP );

		GameObject obj_adjustment_help		= Instantiate( m_PrefabHelp ) as GameObject;
		obj_adjustment_help.transform.parent	= this.transform;
		obj_adjustment_help.transform.localPosition	= Vector3.back * 10.0f;
		obj_adjustment_help.GetComponent<PhoneChangeHelp>().Open( delegate ( PhoneChangeHelp.RESULT result )
									  {
										  ChangeState( STATE.MAIN );
									  }
									  );
	}
	
	void OnPressedBack( EX2D_Button button )
	{
		Close( RESULT.BACK );
	}
	
	void ChangeState( STATE state )
	{
		EX2D_Button[] button_array	= GetComponentsInChildren<EX2D_Button>();
		if( button_array == null )
		{
			return;
		}

		foreach( var b in button_array )
		{
			b.ButtonEnable	= state == STATE.MAIN;
		}
	}
}
