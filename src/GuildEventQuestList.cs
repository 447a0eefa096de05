/*
 * Fills one row of a selectable list from either dungeon data or quest data, and passes the row's
 * index to a callback when its background button is pressed. Each Open overload stores the index
 * and handler, writes the title, and hides the labels that don't apply to that kind of data. The
 * event label is shown only when there is event text.
 */
using UnityEngine;

public class GuildEventQuestList : MonoBehaviour
{
	[SerializeField]
	private SysFontText text_name;
	[SerializeField]
	private SysFontText text_date;
	[SerializeField]
	private SysFontText text_cost;
	[SerializeField]
	private SysFontText text_rank;
	[SerializeField]
	private SysFontText m_eventText;
	[SerializeField]
	private EX2D_Button obj_button_bg;

	private int index;

	private OnCloseCompleteDelegate onCloseCompleteDelegate;

	public delegate void OnCloseCompleteDelegate(int result);

	public int GetIndex()
	{
		return index;
	}

	void Start ()
	{

	}

	void Update ()
	{
	
	}

	public void Open(int _index, DungeonData _dungeon_data, OnCloseCompleteDelegate handle)
	{
		index = _index;
		onCloseCompleteDelegate = handle;

		text_name.Text = _dungeon_data.title;
		text_date.Text = _dungeon_data.limitTimeInfo;

		text_cost.gameObject.SetActive(false);
		text_rank.gameObject.SetActive(false);
		SetEventText(string.Empty, new Color(255, 255, 255));
	}

	public void Open(int _index, QuestData _quest_data, OnCloseCompleteDelegate handle)
	{
		index = _index;
		onCloseCompleteDelegate = handle;

		text_name.Text = _quest_data.title;

		text_date.gameObject.SetActive(false);
		text_cost.Text = string.Format(GameString.GetString("STAGE_REQUIRE_MP"), _quest_data.requiredAction);
		text_rank.Text = _quest_data.pvnRatingInfo;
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

	public void OnPressedBG(EX2D_Button button)
	{
		if (onCloseCompleteDelegate != null) {
			onCloseCompleteDelegate(index);
		}
	}

	public void SetButtonEnable(bool flag)
	{
		obj_button_bg.ButtonEnable = flag;
	}
}
