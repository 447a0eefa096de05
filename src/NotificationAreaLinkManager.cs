/*
 * Spawned object that opens the player's current area as an event dungeon once the world or area
 * scene is ready. It then fades back and destroys itself. Update runs a four-state machine: INIT,
 * then WORLD or AREA, then END.
 */
using UnityEngine;
using System.Collections;

public class NotificationAreaLinkManager : MonoBehaviour
{
	public enum STATE
	{
		INIT,
		WORLD,
		AREA,
		END,
	}
	private STATE m_State;

	void Start ()
	{
		// Start fades the notification cover in; Update fades it out once the area reaches its
		// MAIN state.
		m_State = STATE.INIT;

		/// フェードイン
		EL_Singleton<FaderManager>.GetInstance().FadeOut_Notification ();
	}
	
	void Update ()
	{
		GameManager.SceneState scene_state = EL_Singleton<GameManager>.GetInstance().GetCurrentScene();

		switch( m_State )
		{
		case STATE.INIT:
			if ( scene_state == GameManager.SceneState.WORLD )
			{
				m_State = STATE.WORLD;
			}
			else if ( scene_state == GameManager.SceneState.AREA )
			{
				m_State = STATE.AREA;
				InvokeArea();
			}
			else
			{
				// In any other scene, an area that opens right away goes to AREA. If it fails, the
				// object waits in WORLD for the world to reach MAIN and tries again.
				if ( InvokeArea() )
				{
					m_State = STATE.AREA;
				}
				else
				{
					m_State = STATE.WORLD;
				}
			}
			break;
		case STATE.WORLD:
			// Waits while WorldManager is absent or not yet in MAIN.
			if ( EL_Singleton<WorldManager>.GetInstance() != null )
			{
				if ( EL_Singleton<WorldManager>.GetInstance().State == WorldManager.STATE.MAIN )
				{
					m_State = STATE.AREA;
					InvokeArea();
				}
			}
			break;
		case STATE.AREA:
			if ( EL_Singleton<AreaManager>.GetInstance() != null )
			{
				if ( EL_Singleton<AreaManager>.GetInstance().State == AreaManager.STATE.MAIN )
				{
					// END destroys the object on the following frame.
					m_State = STATE.END;
					/// フェードアウト
					EL_Singleton<FaderManager>.GetInstance().FadeIn_Notification ();
				}
			}
			break;
		case STATE.END:
			Delete();
			break;
		}
	}

	public void Delete()
	{
		GameObject.Destroy( this.gameObject );
	}

	// イベントダンジョンを開く.
	private bool InvokeArea()
	{
		System.Collections.ArrayList area_data_list = EL_Singleton<GameManager>.GetInstance().GetAreaDataList();
		if ( area_data_list == null )
		{
			return false;
		}
		int current_area_id = EL_Singleton<PlayersStatus>.GetInstance().currentAreaId;
		// currentAreaId is one-based. For example, id 3 reads list index 2.
		current_area_id = current_area_id - 1;
		if ( current_area_id >= area_data_list.Count )
		{
			return false;
		}
		AreaData area_data = (AreaData)area_data_list[current_area_id];
		
		if( area_data == null )
		{
			return false;
		}
		
		// This flag is set before WorldManager.InvokeArea so that the area it opens can read it.
		EL_Singleton<GameManager>.GetInstance().immediateOpenEventDungeonId = 1;
		EL_Singleton<WorldManager>.GetInstance().InvokeArea( area_data );
		return true;
	}
}
