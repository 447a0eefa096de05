/*
 * Plays a reward dialog for a guild event as a chain of timed steps. initialize stores the reward
 * type, rank and date, fills the message text and the banner texture. dialogStart then sets the
 * date or article sprite and the rank text, and slides the title in. Each later step is started by
 * name from an iTween oncomplete or a WaitForSeconds coroutine. After the title, the rank pause,
 * then either the message panel (with a message) or the second OK button scales in, and only then
 * is that button enabled. Pressing OK reverses the animation, ending in killSelf.
 */
using UnityEngine;
using System.Collections;

public class GuildEventDialog : MonoBehaviour {
	/// <summary>
	/// Selects the message string, the article sprite, and whether the rank value is shown as a
	/// place or as points.
	/// </summary>
	public enum RewardType {
		DAILY,
		TOTAL,
		SCORE,

		MAX,
	};

	public delegate void OnGameObjectDestroy();

	[SerializeField] private GameObject m_titleBG;
	[SerializeField] private GameObject m_messageBG;
	[SerializeField] private GameObject m_banner;
	[SerializeField] private exSprite m_article;
	[SerializeField] private exSprite m_evaluation;
	[SerializeField] private SysFontText m_dateText;
	[SerializeField] private SysFontText m_rankText;
	[SerializeField] private SysFontText m_messageText;
	[SerializeField] private EX2D_Button m_buttonOK;
	[SerializeField] private EX2D_Button m_buttonOK2;

	private RewardType m_rewardType;
	private bool m_isMessage;
	/// <summary>
	/// Only written for DAILY rewards; other types leave it at its earlier value.
	/// </summary>
	private int m_date;
	private int m_rank;
	private OnGameObjectDestroy m_gameObjectDestroy;

	void Start() {
		// Both buttons stay disabled until their animation finishes, so a press cannot cut the
		// sequence short.
		m_buttonOK.ButtonEnable = false;
		m_buttonOK2.ButtonEnable = false;
	}

	public void initialize(RewardType type, bool isMessage, int rank, int date, Texture2D tex,
						   OnGameObjectDestroy _gameObjectDestroy = null) {
		m_rewardType = type;
		m_isMessage = isMessage;
		m_rank = rank;
		m_gameObjectDestroy = _gameObjectDestroy;
		if (m_rewardType == RewardType.DAILY) {
			m_date = date;
		}

		// An unlisted type leaves the message text empty.
		if (m_isMessage) {
			string str = string.Empty;
			switch(m_rewardType) {
			case RewardType.DAILY:
				str = GameString.GetString("PVN_EV_PRESENT");
				break;
			case RewardType.TOTAL:
				str = GameString.GetString("PVN_EV_PRESENT_TOTAL");
				break;
			case RewardType.SCORE:
				str = GameString.GetString("PVN_EV_PRESENT_SCORE");
				break;
			default:
				break;
			}
			m_messageText.Text = str;			
		}

		m_banner.renderer.material.mainTexture = tex;

		StartCoroutine("dialogStart");
	}

	// Update is called once per frame
	void Update () {
	}

	private void initDate(int date) {
		// The date is packed with the month in the hundreds and thousands digits and the day in
		// the last two. For example, 31102 gives month 11 and day 2, shown as "11/2"; digits above
		// the fourth are dropped.
		int month = (date/100)%100;
		int day = date%100;
		m_article.enabled = false;
		m_dateText.enabled = true;
		m_dateText.Text = month.ToString() + "/" + day.ToString();
	}
	private void initEvaluate(int rank) {
		// For SCORE the value is points with the unit and the achievement sprite. Otherwise it is
		// a place formatted by RESULT_ORDER: 100 or better shows excellent, 101 to 500 shows
		// great, and above 500 the sprite is left unchanged.
		if (m_rewardType == RewardType.SCORE) {
			m_rankText.Text = rank.ToString() + GameString.GetString("SYS_RANK_POINT_UNIT");
			m_evaluation.SetSprite(m_evaluation.atlas, m_evaluation.atlas.GetIndexByName("moji_achievement"));
		}
		else {
			m_rankText.Text = string.Format(GameString.GetString("RESULT_ORDER"), rank);
			if (rank <= 100) {
				m_evaluation.SetSprite(m_evaluation.atlas, m_evaluation.atlas.GetIndexByName("moji_excellent"));
			}
			else if (rank <= 500) {
				m_evaluation.SetSprite(m_evaluation.atlas, m_evaluation.atlas.GetIndexByName("moji_great"));
			}
		}
	}

	private void dialogStart() {
		if (m_rewardType == RewardType.DAILY) {
			initDate(m_date);
		}
		else {
			m_dateText.enabled = false;
			m_article.enabled = true;
			if (m_rewardType == RewardType.SCORE) {
				m_article.SetSprite(m_article.atlas, m_article.atlas.GetIndexByName("moji_ruikei"));
			}
			else {
				m_article.SetSprite(m_article.atlas, m_article.atlas.GetIndexByName("moji_kikan"));
			}
		}
		initEvaluate(m_rank);
		// Slides the title to x 0 over 0.5 s, then continues in appearTitleComplete.
		iTween.MoveTo(m_titleBG.gameObject, iTween.Hash("x", 0,
		                                                "time", 0.5f, "oncomplete", "appearTitleComplete", 
		                                                "oncompletetarget", this.gameObject));
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.GuildRankUp);
	}

	private void appearTitleComplete() {
		// Waits 0.2 s before choosing between the message panel and the second button.
		StartCoroutine("appearRank", 0.2f);
	}
	private IEnumerator appearRank(float time) {
		yield return new WaitForSeconds(time);
		appearRankComplete();
	}

	private void appearRankComplete() {
		// Without a message, the second OK button appears almost at once; with one, the message
		// panel scales in after 0.5 s.
		if (m_isMessage == false) {
			StartCoroutine("appearSecondButton", 0.01f);
		}
		else {
			StartCoroutine("appearMessage", 0.5f);
		}
	}

	private IEnumerator appearMessage(float time) {
		yield return new WaitForSeconds(time);
		iTween.ScaleTo(m_messageBG.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, 
		                                               "time", 0.2f,
		                                               "oncomplete", "appearMessageComplete",
		                                               "oncompletetarget", this.gameObject));
	}

	private void appearMessageComplete() {
		// Enabled only once the panel is at full scale.
		m_buttonOK.ButtonEnable = true;
	}

	private void disappearMessage() {
		iTween.ScaleTo(m_messageBG.gameObject, iTween.Hash("x", 0.0f, "y", 0.0f, 
		                                               "time", 0.2f, 
		                                               "oncomplete", "disappearTitles",
		                                               "oncompletetarget", this.gameObject));
	}
	
	/// <summary>
	/// Shared last step of both exit paths: slides the title off to -800, then removes the dialog.
	/// </summary>
	private void disappearTitles() {
		iTween.MoveTo(m_titleBG.gameObject, iTween.Hash("x", -800f, 
		                                                "time", 0.5f, 
		                                                "oncomplete", "killSelf",
		                                                "oncompletetarget", this.gameObject));
	}

	private void killSelf() {
		// Object.Destroy takes effect at the end of the frame, so the callback below still runs.
		Object.Destroy(this.gameObject);
		if (m_gameObjectDestroy!= null) {
			m_gameObjectDestroy();
		}
	}


	private IEnumerator appearSecondButton(float time) {
		yield return new WaitForSeconds(time);
		iTween.ScaleTo(m_buttonOK2.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, 
		                                               "time", 0.5f,
		                                               "oncomplete", "appearSecondButtonComplete",
		                                               "oncompletetarget", this.gameObject));
	}

	private void appearSecondButtonComplete() {
		m_buttonOK2.ButtonEnable = true;
	}

	private void disappearSecondButton() {
		iTween.ScaleTo(m_buttonOK2.gameObject, iTween.Hash("x", 0.0f, "y", 0.0f, 
		                                               "time", 0.2f, 
		                                               "oncomplete", "disappearTitles",
		                                               "oncompletetarget", this.gameObject));
	}

	private void OnPressedOK(EX2D_Button btn) {
		// Both buttons are disabled first, so a second press during the exit animation does
		// nothing.
		m_buttonOK.ButtonEnable = false;
		m_buttonOK2.ButtonEnable = false;
		if (m_isMessage == false) {
			disappearSecondButton();
		}
		else {
			disappearMessage();
		} 
	}
}
