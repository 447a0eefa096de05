/*
 * One row of the reward list. setData shows either a card icon, with a frame chosen by the card's
 * attribute, or an item sprite chosen by the reward type, plus the count, the main text and an
 * achieved check mark. A tap sends the row's stored card data to the press callback set by the
 * window.
 */
using UnityEngine;

public class LoginQuizRewardListItem : MonoBehaviour {
	[SerializeField]
	private exSpriteFont m_challengeText;
	[SerializeField]
	private SysFontText m_rewardMainText;
	[SerializeField]
	private SysFontText m_rewardSubText;
	[SerializeField]
	private GameObject m_iconRoot;
	[SerializeField]
	private GameObject m_iconChara;
	[SerializeField]
	private exSprite m_iconFrame;
	[SerializeField]
	private GameObject m_iconCheck;
	[SerializeField]
	private exSprite m_itemIcon;
	/// <summary>
	/// Indexed by the reward type's int value, so its order must match that enum; slot 0 is empty.
	/// </summary>
	private readonly string[] m_iconName = { string.Empty, "present_crystal", "present_money", "present_mate"};

	private CardData m_cardData;
	private int m_listNo;
	private System.Action<CardData> m_onPressedAct;

	// 表示設定
	public void setData( CardData data, Texture2D icon, int num, string rewardMain, LoginQuizRewardManager.RewardData.Type type, bool isComplete)
	{
		// Kept so that a tap can report which card this row shows.
		m_cardData = data;
		m_challengeText.text = num.ToString();
		m_rewardMainText.Text = rewardMain;
		if ( data != null) {
			m_iconRoot.SetActive( true);
			m_itemIcon.gameObject.SetActive( false);
			m_iconChara.renderer.material.mainTexture = icon;
			// 属性
			switch ( data.attr) {	// 属性
			// Attribute 0 uses own_frame3, 1 uses own_frame1, and any other value uses own_frame2.
			case 0:
				m_iconFrame.SetSprite( m_iconFrame.atlas, m_iconFrame.atlas.GetIndexByName( "own_frame3"), false);
				break;
			case 1:
				m_iconFrame.SetSprite( m_iconFrame.atlas, m_iconFrame.atlas.GetIndexByName( "own_frame1"), false);
				break;
			default:
				m_iconFrame.SetSprite( m_iconFrame.atlas, m_iconFrame.atlas.GetIndexByName( "own_frame2"), false);
				break;
			}
		} else {
			m_iconRoot.SetActive( false);
			m_itemIcon.gameObject.SetActive( true);
			// Rows without card data hide the card icon and show the item sprite in its place.
			m_itemIcon.SetSprite( m_itemIcon.atlas, m_itemIcon.atlas.GetIndexByName( m_iconName[ (int)type]), false);
		}
		m_iconCheck.SetActive( isComplete );
	}

	public void setPressedAction( System.Action<CardData> _onPressed)
	{
		m_onPressedAct = _onPressed;
	}

	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	// アイコンをタップ
	private void onPressedIcon()
	{
		if ( m_onPressedAct != null) {
			// Sends whatever data the last setData stored; for rows without a card, that is null.
			m_onPressedAct( m_cardData);
		}
	}
}
