/*
 * Fills and animates one row of a guild event ranking list, plus the player's own summary block.
 * setData fills a row for any member and setPlayerData fills the player's block. Both pick sprites
 * from the rank, then set the leader icon texture, its frame and its high-rarity effect. appear
 * and disappear slide the row along local x with iTween, which calls appearComplete or
 * disappearComplete by name on this object when the tween ends. Those callbacks run the delegate
 * stored when the move was started. disappear records its direction so that disappearComplete can
 * park the row on the opposite side.
 */
using UnityEngine;
using System.Text;

public class GuildEvRankingList : MonoBehaviour {
	private const float APPEAR_TIME = 0.5f;
	private const float DISAPPEAR_TIME = 0.5f;
	private const float APPEAR_POS_X = 0.0f;
	private const float APPEAR_POS_X_IPHONE5 = 15.0f;
	/// <summary>
	/// DISAPPEAR_POS_X and BASE_POS_X are the two off-screen x positions, one on each side;
	/// disappear slides to one of them and disappearComplete then jumps to the other.
	/// </summary>
	private const float DISAPPEAR_POS_X = -800;
	public const float BASE_POS_X = 800;

	[SerializeField] private exSprite m_rankIcon;
	[SerializeField] private GameObject m_leaderIcon;
	[SerializeField] private exSprite m_leaderIconFrame;
	[SerializeField] private exSprite m_rankTopFrame;
	[SerializeField] private exSpriteBorder m_playerFrame;
	[SerializeField] private exSpriteBorder m_otherFrame;
	[SerializeField] private GameObject m_leaderIconSSEffect;
	[SerializeField] private SysFontText m_name;
	[SerializeField] private SysFontText m_level;
	[SerializeField] private SysFontText m_rankName;
	[SerializeField] private SysFontText m_score;
	[SerializeField] private exSpriteFont m_rank;

	[SerializeField] private GameObject m_myRankChallenge;
	[SerializeField] private GameObject m_myRankNone;
	[SerializeField] private GuildEventRankCtrl m_myRankCtrl;
	[SerializeField] private GameObject m_myRankSuffix;
	[SerializeField] private exSpriteFont m_myScore;


	/// <summary>
	/// Indexed by rank-1, so only ranks 1 to 3 take a name from here; rankingFrame names below
	/// follow the same indexing.
	/// </summary>
	private static string[] m_rankIconName = {"tournament_ranking1",
											 "tournament_ranking2",
											 "tournament_ranking3"};
	private static string[] m_rankFrameName = {"rankingFrame1",
											 "rankingFrame2",
											 "rankingFrame3"};
	/// <summary>
	/// Indexed by the icon attribute in getIconFrameString; a "_ss" suffix is appended for rarity 9
	/// and above.
	/// </summary>
	private static string[] m_iconFrameName = {"own_frame3",
											 "own_frame1",
											 "own_frame2"};

	public delegate void OnAppearCompleteDelegate();
	public delegate void OnDisappearCompleteDelegate();
	public delegate void OnPressedDelegate(int userId);

	private int m_userId;
	/// <summary>
	/// Direction given to the last disappear call, read back in disappearComplete after the tween
	/// ends.
	/// </summary>
	private bool m_lr = false;
	private OnPressedDelegate m_onPressedDelegate;
	private OnAppearCompleteDelegate m_onAppearComplete;
	private OnDisappearCompleteDelegate m_onDisappearComplete;

	void Start () {
	
	}
	
	void Update () {
	}

	/// <summary>
	/// Each call replaces both the id and the delegate; OnPressedBG passes that stored id back when
	/// pressed.
	/// </summary>
	public void setPressedDelegate(int userId, OnPressedDelegate _delegate) {
		m_userId = userId;
		m_onPressedDelegate = _delegate;
	}

	/// <summary>
	/// Expects rank of at least 1. The level text is the SYS_LV string with the number appended,
	/// and the score is followed by a space and the point unit.
	/// </summary>
	public void setData(string name, int level, string rankName,  
						int score, int rank, 
						Texture2D icon, int iconAttr, int iconRarity, 
						bool isPlayer) {
		m_name.Text = name;
		m_level.Text =  GameString.GetString("SYS_LV")+level.ToString();
		m_rankName.Text = rankName;
		m_score.Text = score.ToString() + " " + GameString.GetString("SYS_RANK_POINT_UNIT");

		if (isPlayer) {
			m_playerFrame.enabled = true;
			m_otherFrame.enabled = false;
		}
		else {
			m_playerFrame.enabled = false;
			m_otherFrame.enabled = true;
		}

		// Ranks above 3 get the generic icon, no top frame and a visible number. Ranks 1 to 3 use
		// the tables instead: rank 2 picks "tournament_ranking2" and "rankingFrame2", and the
		// number text is cleared.
		if (rank > 3) {
			m_rankTopFrame.enabled = false;
			m_rankIcon.SetSprite(m_rankIcon.atlas, m_rankIcon.atlas.GetIndexByName("tournament_rankingOther"), false);
			m_rank.text = rank.ToString();
		}
		else {
			m_rankIcon.SetSprite(m_rankIcon.atlas, m_rankIcon.atlas.GetIndexByName(m_rankIconName[rank-1]), false);
			m_rankTopFrame.enabled = true;
			m_rankTopFrame.SetSprite(m_rankTopFrame.atlas, m_rankTopFrame.atlas.GetIndexByName(m_rankFrameName[rank-1]), false);
			m_rank.text = string.Empty;
		}

		// With a null icon, the texture, frame and effect keep whatever an earlier call set.
		if (icon != null) {
			m_leaderIcon.GetComponent<Renderer>().material.mainTexture = icon;

			m_leaderIconFrame.SetSprite(m_leaderIconFrame.atlas, 
				m_leaderIconFrame.atlas.GetIndexByName(getIconFrameString(iconAttr, iconRarity)), false);
			// Same threshold of 9 as the "_ss" frame choice, so the effect and the special frame
			// appear together.
			if (iconRarity >= 9) {
				m_leaderIconSSEffect.SetActive(true);
			}
			else {
				m_leaderIconSSEffect.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A rank of 0 means no entry: the localized not-challenged text replaces the rank display. Any
	/// other rank is drawn right-aligned with an ordinal suffix sprite chosen by
	/// Utils.GetNumberSuffixTexName. The score is shown in both cases.
	/// </summary>
	public void setPlayerData(int level, string rankName,  
						int score, int rank, 
						Texture2D icon, int iconAttr, int iconRarity) {
		if (rank == 0) {
			m_myRankChallenge.SetActive(false);
			m_myRankNone.SetActive(true);
			((SysFontText)m_myRankNone.GetComponent(typeof(SysFontText))).Text = GameString.GetString("PVN_EV_NOT_CHALLENGE");
		}
		else {
			m_myRankChallenge.SetActive(true);
			m_myRankNone.SetActive(false);
			m_myRankCtrl.setValue(rank, GuildEventRankCtrl.Align.ALIGN_RIGHT, 1.0f);
			
			var suffix = m_myRankSuffix.GetComponent<exSprite>();
			string suffixName = Utils.GetNumberSuffixTexName(rank);
			suffix.SetSprite(suffix.atlas, suffix.atlas.GetIndexByName(suffixName), false);
			suffix.Commit();			
        }
		m_myScore.text = score.ToString();

		if (icon != null) {
			m_leaderIcon.GetComponent<Renderer>().material.mainTexture = icon;
			
			m_leaderIconFrame.SetSprite(m_leaderIconFrame.atlas, 
				m_leaderIconFrame.atlas.GetIndexByName(getIconFrameString(iconAttr, iconRarity)), false);
			if (iconRarity >= 9) {
				m_leaderIconSSEffect.SetActive(true);
			}
			else {
				m_leaderIconSSEffect.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Does nothing until setPressedDelegate has registered a delegate.
	/// </summary>
	private void OnPressedBG(EX2D_Button button) {
		if (m_onPressedDelegate != null) {
			m_onPressedDelegate(m_userId);
		}
    }

	/// <summary>
	/// Attributes 0 to 2 index the frame table directly, and any other value falls back to entry 0.
	/// For example, attribute 2 with rarity 9 returns "own_frame2_ss".
	/// </summary>
	private string getIconFrameString(int iconAttr, int iconRarity) {
		string baseString = string.Empty;
		switch(iconAttr) {
		case 0:
			baseString = m_iconFrameName[0];
			break;
		case 1:
			baseString = m_iconFrameName[1];
			break;
		case 2:
			baseString = m_iconFrameName[2];
			break;
		default:
			baseString = m_iconFrameName[0];
			break;
		}
		if (iconRarity >= 9) {
			return baseString + "_ss";
		}
		return baseString;
	}

	/// <summary>
	/// Slides to the appear x over 0.5 s. iTween then calls appearComplete by name on this object,
	/// and that forwards to the given delegate.
	/// </summary>
	public void appear(OnAppearCompleteDelegate _delegate) {
		m_onAppearComplete = _delegate;
		iTween.MoveTo(this.gameObject, iTween.Hash("x", GetAppearPosX(), "islocal", true, 
		                                           "time", APPEAR_TIME, "oncomplete", "appearComplete", 
		                                           "oncompletetarget", this.gameObject));
	}

	/// <summary>
	/// lr true slides the row to -800 and false slides it to 800, both over 0.5 s.
	/// </summary>
	public void disappear(OnDisappearCompleteDelegate _delegate, bool lr) {
		m_lr = lr;
		m_onDisappearComplete = _delegate;
		iTween.MoveTo(this.gameObject, iTween.Hash("x", lr ? DISAPPEAR_POS_X: BASE_POS_X, "islocal", true, 
		                                           "time", DISAPPEAR_TIME, "oncomplete", "disappearComplete", 
		                                           "oncompletetarget", this.gameObject));
	}

	private void appearComplete() {
		if (m_onAppearComplete != null) {
			m_onAppearComplete();
		}
    }

	private void disappearComplete() {
		// Jumps to the side opposite the exit. With lr true the row leaves toward -800 and then
		// sits at 800, so the next appear slides it in from the other side.
		gameObject.transform.localPosition = new Vector3(m_lr ? BASE_POS_X: DISAPPEAR_POS_X, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
		if (m_onDisappearComplete != null) {
			m_onDisappearComplete();
		}
    }

	private float GetAppearPosX() {
		return APPEAR_POS_X;
	}
}
