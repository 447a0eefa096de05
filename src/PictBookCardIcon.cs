/*
 * Shows one picture-book card slot in one of two forms, each with a four-digit index label. A
 * known card shows its icon, attribute frame, rarity badge and evolution stamp; an unknown card
 * shows a placeholder. The owner fills the slot through setCard or setUnknownCard and supplies
 * callbacks through setViewStatus and setTouchAction. On release it calls the release callback. It
 * then plays the decide sound and passes the card ID on only if the owner's touch check passes and
 * the slot holds a known card.
 */
using System;
using UnityEngine;

public class PictBookCardIcon : MonoBehaviour
{
    [SerializeField]
	private GameObject m_icon;
    [SerializeField]
	private exSprite m_frame;
    [SerializeField]
	private GameObject m_ssCardEffect;
	[SerializeField]
	private exSprite m_evolStamp;
	[SerializeField]
	private exSprite m_rarity;
	[SerializeField]
	private exSpriteFont m_cardIDText;
	[SerializeField]
	private EX2D_Button m_viewStatusButton;

	/// <summary>
	/// Indexed by the integer value of Consts.RARITY, so the enum's order must match this table;
	/// index 0 holds no name.
	/// </summary>
	private static readonly string[] RareTexNameTable =
	{
		null,			// 指定なし
		"rare_C",	    // C
		"rare_Cplus",	// C+
		"rare_B",		// B
		"rare_Bplus",	// B+
		"rare_A",	    // A
		"rare_Aplus",	// A+
		"rare_S",	    // S
		"rare_Splus",	// S+
		"rare_SS",	    // SS
	};

	/// <summary>
	/// Indexed directly by the attr argument of setCard, so attr must be 0, 1 or 2.
	/// </summary>
	private static readonly string[] AttrTexNameTable =
	{
		"own_frame3",	// ライト
		"own_frame1",	// ハート
		"own_frame2",	// クール
	};

    private Vector3   m_touchPos;
	private int		  m_cardID;
	/// <summary>
	/// False after setUnknownCard. This blocks the sound and view-status callback on release, while
	/// the press and release callbacks still run.
	/// </summary>
	private bool	  isIconEnable = true;
	private Action<int>		m_viewStatus;
	private Action<PictBookCardIcon>   m_touchPressAction;
	private Action<PictBookCardIcon>   m_touchReleaseAction;
	private Func<bool> m_checkTouch;

    public Vector3 GetTouchPos()
    {
        return m_touchPos;
    }
	public int GetCardID() { return m_cardID; }
	public void setCard(int index, int cardID, Texture2D icon, int attr, bool isRace, Consts.RARITY rare)
	{
		m_evolStamp.gameObject.SetActive (true);
		m_rarity.gameObject.SetActive (true);

		if (icon == null) {
			m_icon.SetActive (true);

			// A null icon falls back to a placeholder background texture loaded from Resources
			// instead of hiding the icon.
			m_icon.GetComponent<Renderer>().material.mainTexture = Resources.Load ("Textures/PictBook/own_frame4bg2") as Texture2D;
		} else {
			m_icon.SetActive (true);
			
			m_icon.GetComponent<Renderer>().material.mainTexture = icon;
		}

		setAttrTex (attr);
		setRace (isRace);
		setRareTex(rare);

        // The SS effect shows for any rarity whose enum value is at least that of SS.
        m_ssCardEffect.SetActive((int)rare >= (int)Consts.RARITY.SS);
		m_cardID = cardID;
		// The label shows the slot index, not the card ID, padded to four digits: index 7 gives
		// No.0007.
		m_cardIDText.text = String.Format ("No.{0:D4}", index);
		isIconEnable = true;
	}

	public void setUnknownCard(int index)
	{
		m_evolStamp.gameObject.SetActive (false);
		m_rarity.gameObject.SetActive (false);
		
		m_icon.SetActive (true);
		m_icon.GetComponent<Renderer>().material.mainTexture = Resources.Load ("Textures/PictBook/own_frame4bg") as Texture2D;

		m_frame.SetSprite (m_frame.atlas, m_frame.atlas.GetIndexByName("own_frame4"), false);
		
		m_ssCardEffect.SetActive (false);
		m_cardID = 0;
		m_cardIDText.text = String.Format ("No.{0:D4}", index);
		isIconEnable = false;
	} 

	public void setViewStatus(Action<int> _action)
	{
		m_viewStatus = _action;
	}

	public void setTouchAction( Action<PictBookCardIcon> pressAct, Action<PictBookCardIcon> releaseAct, Func<bool> chkTouch )
	{
		m_touchPressAction = pressAct;
		m_touchReleaseAction = releaseAct;
		m_checkTouch = chkTouch;
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// 属性テクスチャを設定
	/// </summary>
	/// <param name="attr">Attr.</param>
	private void setAttrTex(int attr)
	{
		m_frame.SetSprite (m_frame.atlas, m_frame.atlas.GetIndexByName (AttrTexNameTable[attr]), false);
	}

	/// <summary>
	/// 進化前/後を設定
	/// </summary>
	/// <param name="isRace">If set to <c>true</c> is race.</param>
	private void setRace(bool isRace)
	{
		m_evolStamp.gameObject.SetActive (isRace);
	}

	/// <summary>
	/// レアリティテクスチャを設定
	/// </summary>
	/// <param name="rare">Rare.</param>
	private void setRareTex(Consts.RARITY rare)
	{
		m_rarity.SetSprite (m_rarity.atlas, m_rarity.atlas.GetIndexByName (RareTexNameTable[(int)rare]), false);
	}


    private void OnPressed(Vector3 pos)
    {
        m_touchPos = pos;
        if (m_touchPressAction != null)
        {
            m_touchPressAction(this);
        }
    }

    private void OnReleased(Vector3 pos)
    {
        m_touchPos = pos;
		// Nothing happens on release unless both the release callback and the touch check were set
		// through setTouchAction.
		if (m_touchReleaseAction != null && m_checkTouch != null)
		{
			m_touchReleaseAction (this);
			if (m_checkTouch () && isIconEnable) {

				SoundManager.GetInstance ().Play (SoundManager.SE.Decide, -1);

				if (m_viewStatus != null) {
					m_viewStatus(m_cardID);
				}
			}
		}
    }
}
