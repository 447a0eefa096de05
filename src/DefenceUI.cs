/*
 * Runs the defence-screen HUD. A toggle button slides a column of menu icons out and back with
 * iTween, and other buttons change scene, open a help page or leave. A small set of text rows
 * shows log lines. The shared m_btnBlock flag drops further presses once a toggle or scene change
 * starts. Apart from Initialize, only the iTween completion callbacks on the last icon clear that
 * flag. Initialize must run first, because it hides the icons and clears the log rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DefenceUI : MonoBehaviour
{
    /// <summary>
    /// Tracks whether the icons are slid out (DISP) or hidden (UNDISP); MenuMove flips it on every
    /// call.
    /// </summary>
    enum MenuState
    {
        UNDISP,

        DISP,

        MAX
    }

    enum LogDispType
    {
        UNDISP,
        NORMAL,

        MAX,

        NUM,
    }
    
    /// <summary>
    /// Indexed by (int)LogDispType and gives how many log rows may be visible: UNDISP shows 0,
    /// NORMAL 3, MAX 10. Rows past that count stay inactive even if they hold text.
    /// </summary>
    private static readonly int[] LogDispNumTable = { 0, 3, 10 };

    /// <summary>
    /// The slide distance of the first icon is Count * MENU_ICON_INTERVAL + MENU_ICON_OFFSET, and
    /// each later icon moves one interval less.
    /// </summary>
    private static readonly float MENU_ICON_OFFSET = 24.0f;
    private static readonly float MENU_ICON_INTERVAL = 56.0f;

    [SerializeField]
    private List<GameObject> m_menuList;

    [SerializeField]
    private List<SysFontText> m_logList;

    private MenuState m_menuState;

    private LogDispType m_logType;

    private bool m_btnBlock;

    /// <summary>
    /// Each log row's original local y, captured on the first setLogs call and used as the base for
    /// every later layout.
    /// </summary>
    private List<float> m_logBaseY;

    public void Initialize()
    {
        m_menuState = MenuState.UNDISP;
        m_logType = LogDispType.NORMAL;

        m_btnBlock = false;

        foreach(var menu in m_menuList) {
            menu.SetActive(false);
        }

        resetLogs();
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void MenuMove()
    {
        if(m_menuState == MenuState.UNDISP) {
            m_menuState = MenuState.DISP;

            // With 3 icons this is 3*56+24 = 192, so the icons rise 192, 136 and 80 units, and the
            // last one ends nearest its start.
            float candMoveY = m_menuList.Count * MENU_ICON_INTERVAL + MENU_ICON_OFFSET;

            for(int i=0;i<m_menuList.Count;++i) {
                m_menuList[i].SetActive(true);

                // Only the last icon carries oncomplete, so the unblock callback fires once per
                // slide. All the tweens share the same 0.3 s duration and start together.
                if(i == m_menuList.Count - 1) {
                    iTween.MoveBy(m_menuList[i], iTween.Hash(
                        "y", candMoveY,
                        "time", 0.3f,
                        "isLocal", true,
                        "oncomplete", "AppearMenuIconComplete",
                        "oncompletetarget", gameObject,
                        "easeType", iTween.EaseType.easeOutCubic
                        ));
                }
                else {
                    iTween.MoveBy(m_menuList[i], iTween.Hash(
                        "y", candMoveY,
                        "time", 0.3f,
                        "isLocal", true,
                        "easeType", iTween.EaseType.easeOutCubic
                        ));
                }

                candMoveY -= MENU_ICON_INTERVAL;
            }
        }
        else {
            m_menuState = MenuState.UNDISP;

            // Moving to local y 0 undoes the earlier MoveBy only for icons whose resting local y
            // is 0.
            Hashtable hashBase = iTween.Hash(
                        "y", 0.0f,
                        "time", 0.3f,
                        "isLocal", true,
                        "easeType", iTween.EaseType.easeOutCubic
                        );

            Hashtable hashLast = iTween.Hash(
                        "y", 0.0f,
                        "time", 0.3f,
                        "isLocal", true,
                        "oncomplete", "DisappearMenuIconComplete",
                        "oncompletetarget", gameObject,
                        "easeType", iTween.EaseType.easeOutCubic
                        );

            for(int i=0;i<m_menuList.Count;++i) {
                if(i == m_menuList.Count-1) {
                    iTween.MoveTo(m_menuList[i], hashLast);
                }
                else {
                    iTween.MoveTo(m_menuList[i], hashBase);
                }
            }
        }

    }

    private void OnPressedMenu(EX2D_Button button)
    {
        // Presses that arrive while a slide is running are ignored until AppearMenuIconComplete or
        // DisappearMenuIconComplete clears the block.
        if(m_btnBlock == true) {
            return;
        }

        m_btnBlock = true;

        MenuMove();
    }

    private void OnChangeSceneMember()
    {
        if(m_btnBlock == true) {
            return;
        }

        m_btnBlock = true;

        EL_Singleton<DefenceManager>.GetInstance().ChangeScene(DefenceManager.Scene.MEMBER);
    }

    private void OnChangeSceneRanking()
    {
        if(m_btnBlock == true) {
            return;
        }

        m_btnBlock = true;

        EL_Singleton<DefenceManager>.GetInstance().ChangeScene(DefenceManager.Scene.RANKING);
    }

    /// <summary>
    /// This handler checks the block but never sets it, so other buttons stay usable after help
    /// opens.
    /// </summary>
    public void OnViewHelp()
    {
        if(m_btnBlock == true) {
            return;
        }

        Instantiate(Resources.Load("Prefabs/System/Notification"));
        // The page address is the network host followed by the url stored in the event data; the
        // title is the localized rule string.
        EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + EL_Singleton<GameManager>.GetInstance().GetPvnEvData().url, GameString.GetString("PVN_EV_RULE"));
    }

    private void OnExitScene()
    {
        if(m_btnBlock == true) {
            return;
        }

        m_btnBlock = true;
        EL_Singleton<DefenceManager>.GetInstance().ExitDefenceScene();
    }

    /// <summary>
    /// Hides and empties every row whatever the current display type; setLogs relies on this so
    /// that old text never lingers.
    /// </summary>
    private void resetLogs()
    {
        foreach(var log in m_logList) {
            log.gameObject.SetActive(false);
            log.Text = string.Empty;
        }
    }

    private void ChangeLogType(LogDispType type)
    {
        m_logType = type;

        for(int i=0;i<m_logList.Count;++i) {
            // Shows only the first N rows for the new type and leaves row text unchanged.
            m_logList[i].gameObject.SetActive(i < LogDispNumTable[(int)m_logType]);
        }
    }

    public void setLogs(List<string> textList)
    {
        resetLogs();

        // Strings beyond the number of rows are dropped. With 5 strings and 4 rows, 4 get text
        // and, under NORMAL, only the first 3 are shown.
        for(int i=0;i<textList.Count;++i) {
            if(m_logList.Count < i+1) {
                break;
            }

            m_logList[i].gameObject.SetActive(i < LogDispNumTable[(int)m_logType]);
            m_logList[i].Text = textList[i];

            // The layout loop below reads each row's localScale.y, so this runs before it.
            m_logList[i].UpdateScale();
        }

        // Each row is shifted by the summed y scale of the rows before it. The offset adds to the
        // row's original position, so repeated calls keep the same layout.
        float candPosY = 0.0f;

        // Because idx walks this list in step with m_logList, the row list must keep its size
        // after this first capture.
        if(m_logBaseY == null) {
            m_logBaseY = new List<float>();
            foreach(var log in m_logList) {
                m_logBaseY.Add(log.gameObject.transform.localPosition.y);
            }
        }

        int idx = 0;
        foreach(var log in m_logList) {
            var pos = log.gameObject.transform.localPosition;
            log.gameObject.transform.localPosition = new Vector3(pos.x, m_logBaseY[idx++] + candPosY, pos.z);
            // Every row adds its y scale, hidden or not. With scales 20 and 30, row 1 sits at
            // base+20 and row 2 at base+50.
            candPosY += log.gameObject.transform.localScale.y;
        }
    }

    private void AppearMenuIconComplete()
    {
        m_btnBlock = false;
    }

    private void DisappearMenuIconComplete()
    {
        // The icons are deactivated only after sliding back, so they stay visible for the whole
        // return animation.
        m_btnBlock = false;

        foreach(var menu in m_menuList) {
            menu.SetActive(false);
        }
    }
}
