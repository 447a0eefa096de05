/*
 * Drives the phone-change flow by showing one child screen at a time: a menu, a quiz-account form
 * or a Google-account form, each built from a serialized prefab. ChangeScene destroys the current
 * screen before it creates the next one. Each screen's close callback either picks the next scene
 * or ends the flow. Close reports the final result once to the handler given to Open and then
 * removes the manager.
 */
using UnityEngine;
using System;

public class PhoneChangeManager : MonoBehaviour
{
	public enum RESULT
	{
		BACK,
		COMPLETE,
	}

	//--------------------------------------------------
	// public variable

	[SerializeField]
	UnityEngine.Object	m_PrefabMenu		= null;
	[SerializeField]
	UnityEngine.Object	m_PrefabInput		= null;
	[SerializeField]
	UnityEngine.Object	m_PrefabInputGoogle	= null;
	
	[SerializeField]
	UnityEngine.Object	m_PrefabInputGoogle_iOS	= null;

	//--------------------------------------------------
	// private variable
	public enum SCENE
	{
		MENU,
		INPUT,
		INPUT_GOOGLE,
		EXIT,
	}

	/// <summary>
	/// The one live child screen; ChangeScene replaces it, and EXIT leaves it null.
	/// </summary>
	GameObject		m_SceneObject		= null;
	Action<RESULT>		m_OnCompleteHandle	= null;

	//--------------------------------------------------
	// public function

	public void Open( Action<RESULT> onCompleteHandle )
	{
		m_OnCompleteHandle	= onCompleteHandle;
		
		ChangeScene( SCENE.MENU );
	}
	
	public void ChangeScene( SCENE scene )
	{
		// The old screen is removed first, so at most one screen exists under the manager; EXIT
		// matches no case and only tears the current screen down.
		Destroy( m_SceneObject );
		m_SceneObject	= null;

		switch( scene )
		{
			case SCENE.MENU:
				m_SceneObject			= Instantiate( m_PrefabMenu ) as GameObject;
				m_SceneObject.transform.parent	= this.transform;
				m_SceneObject.transform.localPosition	= Vector3.zero;
				m_SceneObject.GetComponent<PhoneChangeMenu>().Open( delegate ( PhoneChangeMenu.RESULT result )
										    {
											    // QUIZ opens the quiz form and GOOGLE the Google
											    // form; any other result, such as BACK, ends the
											    // whole flow with BACK.
											    switch( result )
											    {
												    case PhoneChangeMenu.RESULT.QUIZ:
													    ChangeScene( SCENE.INPUT );
													    break;
												    case PhoneChangeMenu.RESULT.GOOGLE:
													    ChangeScene( SCENE.INPUT_GOOGLE );
													    break;
												    default:
													    Close( RESULT.BACK );
													    break;
											    }
										    }
										    );
				break;
			case SCENE.INPUT:
				m_SceneObject			= Instantiate( m_PrefabInput ) as GameObject;
				m_SceneObject.transform.parent	= this.transform;
				m_SceneObject.transform.localPosition	= Vector3.zero;
				m_SceneObject.GetComponent<PhoneChangeInputQuiz>().Open( delegate ( PhoneChangeInputQuiz.RESULT result )
										    {
											    // Only COMPLETE ends the flow; BACK returns to the
											    // menu instead of leaving.
											    switch( result )
											    {
												    case PhoneChangeInputQuiz.RESULT.COMPLETE:
													    Close( RESULT.COMPLETE );
													    break;
												    default:
													    ChangeScene( SCENE.MENU );
													    break;
											    }
										    }
										    );
				break;
			case SCENE.INPUT_GOOGLE:
				m_SceneObject			= Instantiate( m_PrefabInputGoogle ) as GameObject;
				m_SceneObject.transform.parent	= this.transform;
				m_SceneObject.transform.localPosition	= Vector3.zero;
				m_SceneObject.GetComponent<PhoneChangeInputGoogle>().Open( delegate ( PhoneChangeInputGoogle.RESULT result )
										    {
											    switch( result )
											    {
												    case PhoneChangeInputGoogle.RESULT.COMPLETE:
													    Close( RESULT.COMPLETE );
													    break;
												    default:
													    ChangeScene( SCENE.MENU );
													    break;
											    }
										    }
										    );
				break;
		}
	}

	public void Close( RESULT result )
	{
		ChangeScene( SCENE.EXIT );

		// The handler is cleared after one call, so a repeated Close does not report twice.
		if( m_OnCompleteHandle != null )
		{
			m_OnCompleteHandle( result );
			m_OnCompleteHandle	= null;
		}

		Destroy( this.gameObject );
	}
}
