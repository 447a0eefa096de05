/*
 * Draws an on-screen debug bar with immediate-mode GUI, scaled so a 325 by 521 unit layout fills
 * the screen. OnGUI always draws the bar through OnDebugMaster, which places it in one of three
 * columns, creates or destroys the object named DebugManager and toggles hiding. Only while
 * m_isDebug is set does OnDebugMenu draw the toggles. UpdateDebugParams then pushes their values
 * into the DebugManager singleton on every GUI call, so the manager's flags follow this menu while
 * it is open.
 */
using UnityEngine;

/// <summary>
/// debug command debugに関するコマンドを発行するためのクラス
/// </summary>
public class DebugCommand : MonoBehaviour
{
	/// <summary>
	/// meny layout
	/// </summary>
	private enum Layout
	{
		Left = 0,
		Middle,
		Right,
		Max
	}

	/// <summary>
	/// Static, and recomputed by OnDebugMaster before OnDebugMenu reads it in the same OnGUI call.
	/// </summary>
	private static float m_debugMenuLeft;
	private static float m_debugMenuTop = 40.0f;
	private bool m_isPressedSPSkill;

	/// <summary>
	/// debug menu layout
	/// </summary>
	private Layout	m_layout;
	/// <summary>
	/// debug menu
	/// </summary>
	private bool	m_isDebug;
	/// <summary>
	/// Is the automatic play.
	/// </summary>
	private bool	m_isAutoPlay;
	/// <summary>
	/// Starts true, so the manager's isIgnoreCheatCheck is set true as soon as values are first
	/// pushed.
	/// </summary>
	private bool	m_isIgnoreCheat = true;
	private bool	m_isTimeScale;

	private bool	m_isWaitProgress;

    private bool    m_isHide;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
	}

	/// <summary>
	/// Raises the GU event.
	/// </summary>
	private void OnGUI()
	{
		OnDebugMaster();

		if(m_isDebug == true)
		{
			OnDebugMenu();
		}
	}

	/// <summary>
	/// Raises the debug master event.
	/// </summary>
	private void OnDebugMaster()
	{
		Vector3 tmp_guiScale = new Vector3(Screen.width / 325.0f, Screen.height / 521.0f, 1.0f);
		float tmp_halfSX = Screen.width / (2.0f * tmp_guiScale.x);

		// Column offset in scaled units. On a 650 by 1042 screen the scale is 2 and the half width
		// is 162.5, so Left gives 0, Middle 102.5 and Right 205.
		m_debugMenuLeft = (int)m_layout * tmp_halfSX - ((int)m_layout * 60);

		GUI.matrix = Matrix4x4.identity * Matrix4x4.Scale(tmp_guiScale);

        if(m_isHide == false)
        {
            // The backing frame grows by 152 units while the menu is open, to cover the toggle
            // rows.
            GUI.DrawTexture( new Rect(m_debugMenuLeft - 32, 0, 184, 40 + (m_isDebug == true ? 152 : 0)), Resources.Load("Textures/PictBook/own_frame4bg2") as Texture);

            if(m_layout != Layout.Left)
            {
                // An arrow is only drawn when a further column exists, which keeps m_layout
                // between Left and Right.
                if(GUI.Button(new Rect(m_debugMenuLeft - 32, 8, 24, 24), "<"))
                {
                    m_layout--;
                }
            }

            if(m_layout != Layout.Right)
            {
                if(GUI.Button(new Rect(m_debugMenuLeft + 128, 8, 24, 24), ">"))
                {
                    m_layout++;
                }
            }

            // The manager's presence is judged by object name, so the label follows whatever
            // object carries that name.
            if(GameObject.Find("DebugManager") == null)
            {
                if(GUI.Button(new Rect(m_debugMenuLeft, 8, 120, 24), "DEBUG ON"))
                {
                    Debug.LogError("DebugOn!!!!!");
					GameObject tmp_debug = new GameObject("DebugManager");
					tmp_debug.AddComponent<DebugManager>();
					m_isDebug = true;
                }
            }
            else
            {
                if(GUI.Button(new Rect(m_debugMenuLeft, 8, 120, 24), "DEBUG OFF"))
                {
                    Destroy(GameObject.Find("DebugManager"));
                    m_isDebug = false;
                }
            }
        }

        float menu_y = 40;

        if(m_isDebug == true)
        {	
            menu_y += 152;
        }

        if(m_isHide == true)
        {
            // When hidden, only the arrow button remains, pinned to the top edge.
            menu_y = 0;
        }

        if(GUI.Button(new Rect(m_debugMenuLeft + 48, menu_y, 24, 24), ((m_isHide == true)? "v" : "^")))
        {
            m_isHide = (m_isHide == true)? false : true;
        }
	}

	private void OnDebugMenu()
	{
		
		float tmp_y = m_debugMenuTop;
		float tmp_x = m_debugMenuLeft;

		if(m_isHide == false)
		{
			m_isAutoPlay = GUI.Toggle(new Rect(tmp_x, tmp_y, 100, 24), m_isAutoPlay, "Auto Play");
			tmp_y += 32;

			m_isIgnoreCheat = GUI.Toggle(new Rect(tmp_x, tmp_y, 100, 24), m_isIgnoreCheat, "Ignore Cheat");
			tmp_y += 32;

			m_isTimeScale = GUI.Toggle(new Rect(tmp_x, tmp_y, 100, 24), m_isTimeScale, "Speed x10");
			tmp_y += 32;

			m_isWaitProgress = GUI.Toggle(new Rect(tmp_x, tmp_y, 100, 24), m_isWaitProgress, "Pause Quest");
			tmp_y += 32;

			if(GUI.Button(new Rect(tmp_x, tmp_y, 100, 24), "SP Skill"))
			{
				m_isPressedSPSkill = true;
			}

			tmp_y += 24;
		}

		// Runs even while hidden, so the chosen settings keep being applied.
		UpdateDebugParams();
	}

	/// <summary>
	/// Updates the debug parameters.
	/// </summary>
	private void UpdateDebugParams()
	{
		if(DebugManager.GetInstance() != null)
		{
			DebugManager.GetInstance().isAutoPlaying = m_isAutoPlay;
			DebugManager.GetInstance().isIgnoreCheatCheck = m_isIgnoreCheat;

			if(m_isTimeScale == true)
			{
				// Time scale is written on every GUI call while a manager exists, overriding any
				// value set elsewhere.
				Time.timeScale = 10.0f;
			}
			else
			{
				Time.timeScale = 1.0f;
			}

			DebugManager.GetInstance().m_isQuestWait = m_isWaitProgress;

			if(m_isPressedSPSkill == true)
			{
				if(DeckManager.GetInstance() != null)
				{
					int cnt = DeckManager.GetInstance().cards.Count;
					
					for(int i = 0; i < cnt; i++)
					{
						DeckManager.GetInstance().cards[i].param.currentSPTurn = 100;
					}
				}
				// Cleared only here, so a press made while no manager exists stays pending until
				// one does.
				m_isPressedSPSkill = false;
			}
		}
	}
}
