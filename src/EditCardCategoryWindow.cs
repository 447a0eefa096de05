/*
 * Menu window that opens edit-card categories from its buttons. Refresh locks buttons according to
 * tutorial progress and updates the card count label, flashing it red when over the limit. It also
 * asks the tutorial manager to run its intro, mix and sell talks. A button press is debounced,
 * delayed 0.2 s and mapped to categories by matching the button's object name. Initialize must
 * supply the manager before any button is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EditCardCategoryWindow : MonoBehaviour {
	
	[SerializeField] private EX2D_Button m_btnDeck;
	[SerializeField] private EX2D_Button m_btnMix;
	[SerializeField] private EX2D_Button m_btnEvol;
	[SerializeField] private EX2D_Button m_btnSell;
	[SerializeField] private EX2D_Button m_btnPictbook;
	[SerializeField] private EX2D_Button m_btnLimitup;
	[SerializeField] private exSpriteFont m_labelLimit;

	[SerializeField] private Collider m_blocker;

	private EditCardManager m_manager;

	/// <summary>
	/// Set by the first press and cleared only by Refresh, so later presses are dropped until the
	/// window is refreshed.
	/// </summary>
	private bool IgnoreButtonPress { get; set; }

	public void Initialize(EditCardManager manager) {
		m_manager = manager;
	}

	void Start () {
		Refresh();
	}

	/// <summary>
	/// Only locks buttons; nothing here unlocks a button that was locked earlier.
	/// </summary>
	public void Refresh() {
		UpdateLimitLabel();

		if(!IsDeckOpen()) {
			LockButton(m_btnDeck);
		}
		if(!IsMixOpen()) {
			LockButton(m_btnMix);
		}
		if(!IsEvolOpen()) {
			LockButton(m_btnEvol);
		}
		// Selling and the limit-up button share the same gate.
		if(!IsSellOpen()) {
			LockButton(m_btnSell);
			LockButton(m_btnLimitup);
		}
		if(!IsPictBookOpen()) {
			LockButton(m_btnPictbook);
		}

		IgnoreButtonPress = false;
		
		EditCardTutorialManager.GetInstance().TryTalkIntro(OnSuccessTalkIntro);
		EditCardTutorialManager.GetInstance().TryTalkAboutMix(OnSuccessTalkAboutMix);
		EditCardTutorialManager.GetInstance().TryTalkAboutSell(OnSuccessTalkAboutSell);
	}

	private void OnSuccessTalkIntro() {
		EditCardTutorialManager.GetInstance()
			.FingerPoint(m_btnDeck.transform, new Vector3(0f, 0f, -10f));
	}

	private void OnSuccessTalkAboutMix() {
		EditCardTutorialManager.GetInstance()
			.FingerPoint(m_btnMix.transform, new Vector3(0f, 0f, -10f));
	}

	private void OnSuccessTalkAboutSell() {
		// After the sell talk succeeds, the scene switches to the world.
		GameManager.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
	}

	private void OnPress(EX2D_Button btn) {
		if(this.IgnoreButtonPress) return;
		this.IgnoreButtonPress = true;

		StartCoroutine("DelayedPress", btn.gameObject.name);
	}

	private IEnumerator DelayedPress(string btnName) {
		yield return new WaitForSeconds(0.2f);

		// Opens every category whose lower-cased name occurs in the button's object name; a value
		// named MIX would match a button name containing mix. No match opens nothing, and several
		// matches open each of them.
		foreach(EditCardManager.Category cat in System.Enum.GetValues(typeof(EditCardManager.Category))) {
			if(btnName.Contains(cat.ToString().ToLower())) {
				m_manager.Open(cat);
			}
		}
	}

	/// <summary>
	/// Disables input and, by default, tints the sprite gray.
	/// </summary>
	private void LockButton(EX2D_Button btn, bool withSprite = true) {
		btn.ButtonEnable = false;
		if(withSprite) {
			var spr = btn.GetComponent<exSprite>();
			spr.color = Color.gray;
			spr.Commit();
		}
	}
	
	//----------------------------------------------------------

	private bool IsDeckOpen() {
		// Tutorial gates: deck opens from id 16, mix from 20, sell and limit-up from 21, and
		// evolve and picture book only past 24.
		return (int)PlayersStatus.GetInstance().GetTutorialId() >= 16;
	}

	private bool IsMixOpen() {
		return (int)PlayersStatus.GetInstance().GetTutorialId() >= 20;
	}

	private bool IsEvolOpen() {
		return (int)PlayersStatus.GetInstance().GetTutorialId() > 24;
	}

	private bool IsSellOpen() {
		return (int)PlayersStatus.GetInstance().GetTutorialId() >= 21;
	}

	private bool IsPictBookOpen() {
		return (int)PlayersStatus.GetInstance().GetTutorialId() > 24;
	}

	//----------------------------------------------------------

	private void UpdateLimitLabel() {
		// Shown as now/limit, for example 101/100.
		m_labelLimit.text = string.Format("{0}/{1}", CountCardNow(), CountCardLimit());
		m_labelLimit.Commit();

		if(IsLimitOver()) {
			// Ping-pongs the green and blue channels between 0.9 and 0 every half second through
			// UpdateLabelColor, so the label pulses between pale and full red.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", .9f, "to", 0.0f, "time", 0.5f,
				"onupdate", "UpdateLabelColor",
				"looptype", iTween.LoopType.pingPong
			));
		} else {
			// Stops every iTween on this object, then restores white.
			iTween.Stop(gameObject);
			ResetLabelColor();
		}
	}

	private void UpdateLabelColor(float param) {
		m_labelLimit.topColor = new Color(1f, param, param, 1f);
		m_labelLimit.botColor = new Color(1f, param, param, 1f);
		m_labelLimit.Commit();
	}

	private void ResetLabelColor() {
		m_labelLimit.topColor = new Color(1f, 1f, 1f, 1f);
		m_labelLimit.botColor = new Color(1f, 1f, 1f, 1f);
		m_labelLimit.Commit();
	}

	private bool IsLimitOver() {
		// The test is strict: 100 of 100 is not over, 101 is.
		return CountCardNow() > CountCardLimit();
	}

	private int CountCardNow() {
		return PlayersStatus.GetInstance().UserNowCard;
	}	

	private int CountCardLimit() {
		return PlayersStatus.GetInstance().UserMaxCard;
	}
}
