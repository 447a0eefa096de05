/*
 * Fills one quest row from QuestData and forwards taps to StageManager. SetQuestInfo picks the
 * icon state from the quest's progress and writes the title, rating, cost and optional event text.
 * It also keeps the index that OnQuestPressed passes to QuestSelected.
 */
using UnityEngine;

public class StageQuest : MonoBehaviour
{
    // GameObject
    public GameObject newIcon;
    public GameObject clearIcon;

    // SysFont
    public SysFontText titleText;
    public SysFontText lvText;
    public SysFontText costText;
    [SerializeField]
    private SysFontText m_eventText;


    // Data
    private int index;
    private QuestData quest_data;

    private void Update()
    {
    }

    // Set Info
    public void SetQuestInfo(int _index, StageData _stage_data, QuestData _quest_data)
    {
        quest_data = _quest_data;

        switch ((Consts.PROGRESS)quest_data.state)
        {
            case Consts.PROGRESS.LOCKED:
                // A locked quest hides the whole row, but the fields below are still filled.
                gameObject.SetActive(false);
                break;
            case Consts.PROGRESS.NEW:
                newIcon.SetActive(true);
                // The new icon is pointed at the GameManager's UI camera and committed, so it
                // draws with that camera.
                newIcon.GetComponent<exSprite>().renderCamera = EL_Singleton<GameManager>.GetInstance().UICamera;
                newIcon.GetComponent<exSprite>().Commit();
                clearIcon.SetActive(false);
                break;
            case Consts.PROGRESS.JUST_CLEARD:
            case Consts.PROGRESS.CLEARD:
                newIcon.SetActive(false);
                clearIcon.SetActive(true);
                break;
            default:
                newIcon.SetActive(false);
                clearIcon.SetActive(false);
                break;
        }

        index = _index;

        titleText.Text = quest_data.title;
        lvText.Text = quest_data.pvnRatingInfo;
        // The cost is requiredAction formatted into the STAGE_REQUIRE_MP text.
        costText.Text = string.Format(GameString.GetString("STAGE_REQUIRE_MP"), quest_data.requiredAction);
        // Color(r, g, b) gives alpha 1, and null or empty event text hides the label.
        SetEventText(_quest_data.eventStr, new Color(_quest_data.eventCol_r, _quest_data.eventCol_g, _quest_data.eventCol_b));
    }

    private void SetEventText(string text, Color col)
    {
        if (string.IsNullOrEmpty(text))
        {
            m_eventText.gameObject.SetActive(false);
            return;
        }

        m_eventText.gameObject.SetActive(true);
        m_eventText.Text = text;
        m_eventText.FontColor = col;
    }

    private void OnQuestPressed(EX2D_Button button)
    {
        // Taps are ignored while StageManager reports itself disabled or the quest is locked.
        if (!EL_Singleton<StageManager>.GetInstance().IsEnable() || quest_data.state == (int)Consts.PROGRESS.LOCKED)
        {
            return;
        }
        EL_Singleton<StageManager>.GetInstance().QuestSelected(index);
    }
}
