/*
 * Draws one row of the reward list and reports taps back to PictBookReward. setData shows either a
 * card icon, using the given texture and a frame chosen by the card's attribute, or an item sprite
 * looked up by reward type, and toggles the achieved check mark. The tap callback set by
 * setPressedAction receives the row's current card data.
 */
using UnityEngine;
using System;

public class PictBookRewardList : MonoBehaviour
{
	[SerializeField] exSpriteFont m_challengeText;
	[SerializeField] SysFontText m_rewardMainText;
	[SerializeField] SysFontText m_rewardSubText;
	[SerializeField] GameObject m_iconRoot;
	[SerializeField] GameObject m_iconChara;
	[SerializeField] exSprite m_iconFrame;
	[SerializeField] GameObject m_iconCheck;
	[SerializeField] exSprite m_itemIcon;

	CardData				m_cardData;
	int						m_listNo;
	Action<CardData>		m_onPressedAct;

	/// <summary>
	/// Indexed by the RewardData.Type value, so entries must follow that enum's order.
	/// </summary>
	private readonly string[] m_iconName = {
		"", "present_crystal", "present_money", "present_mate"
	};

	public void setData(CardData data, Texture2D icon, int num, string rewardMain, PictBookReward.RewardData.Type type, bool isComplete)
	{
		m_cardData = data;
		m_challengeText.text = num.ToString();
		m_rewardMainText.Text = rewardMain;
		if(data != null)
		{
			m_iconRoot.SetActive(true);
			m_itemIcon.gameObject.SetActive(false);
			m_iconChara.renderer.material.mainTexture = icon;
			// Fire and water attributes get their own frames; every other attribute shares
			// own_frame2.
			switch(data.attr) {
				case Consts.ATTR_F:
					m_iconFrame.SetSprite(m_iconFrame.atlas, m_iconFrame.atlas.GetIndexByName("own_frame3"), false);
					break;
				case Consts.ATTR_W:
					m_iconFrame.SetSprite(m_iconFrame.atlas, m_iconFrame.atlas.GetIndexByName("own_frame1"), false);
					break;
				default:
					m_iconFrame.SetSprite(m_iconFrame.atlas, m_iconFrame.atlas.GetIndexByName("own_frame2"), false);
					break;
			}
		} else {
			m_iconRoot.SetActive(false);
			m_itemIcon.gameObject.SetActive(true);
			m_itemIcon.SetSprite(m_itemIcon.atlas, m_itemIcon.atlas.GetIndexByName(m_iconName[(int)type]), false);
		}
		m_iconCheck.SetActive(isComplete);
	}

	public void setPressedAction(Action<CardData> _onPressed)
	{
		m_onPressedAct = _onPressed;
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	private void onPressedIcon()
	{
		if (m_onPressedAct!=null) {
			// Passes whatever setData last stored, which is null for item rows.
			m_onPressedAct(m_cardData);
		}
	}
}
