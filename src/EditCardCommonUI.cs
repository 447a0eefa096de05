/*
 * Shared back and submit buttons for the edit-card screens. Each press plays its sound and calls
 * whichever callback was set last, and the submit button's label and ok/no sprite are swapped per
 * screen.
 */
using UnityEngine;

public class EditCardCommonUI : MonoBehaviour {

	public enum SubmitType {
		DECK,
		MIX,
		EVOL,
		SELL,
	}

	[SerializeField] private EX2D_Button m_submitBtn;
	[SerializeField] private exSprite m_submitLabel;
	[SerializeField] private EX2D_Button m_btnBack;

	public EX2D_Button SubmitButton { get { return this.m_submitBtn; } }
	public EX2D_Button BackButton { get { return this.m_btnBack; } }

	private System.Action m_onBack;
	/// <summary>
	/// Each setter replaces the previous callback; when it is null, a press only plays its sound.
	/// </summary>
	public void SetOnBack(System.Action onBack) {
		m_onBack = onBack;	
	}
	
	private System.Action m_onSubmit;
	public void SetOnSubmit(System.Action onSubmit) {
		m_onSubmit = onSubmit;
	}

	private void OnPressBack() {
		EditCardManager.GetInstance().PlaySound(EditCardManager.SE.CANCEL);
		if(m_onBack != null) m_onBack();
	}

	private void OnPressSubmit() {
		EditCardManager.GetInstance().PlaySound(EditCardManager.SE.OK);
		if(m_onSubmit != null) m_onSubmit();
	}

	/// <summary>
	/// Changes only sprites: the type picks the label and isEnable picks the ok or no frame, but
	/// the button's input state is not changed.
	/// </summary>
	public void RefreshSubmitBtn(SubmitType type, bool isEnable) {
		var submitTextName = string.Empty;
		switch(type) {
			case SubmitType.DECK: submitTextName = "3_bt_text_deck"; break;
			case SubmitType.MIX:  submitTextName = "3_bt_text_mix";  break;
			case SubmitType.EVOL: submitTextName = "3_bt_text_evol"; break;
			case SubmitType.SELL: submitTextName = "3_bt_text_sell"; break;
		}
		SetSprite(m_submitLabel, submitTextName);

		var submitSpr = m_submitBtn.GetComponent<exSprite>();
		if(isEnable) {
			SetSprite(submitSpr, "4_btn_card_ok");
		} else {
			SetSprite(submitSpr, "4_btn_card_no");
		}
	}

	private void SetSprite(exSprite sprite, string texName) {
		sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(texName));
		sprite.Commit();
	}
}
