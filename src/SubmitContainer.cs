/*
 * Sets the submit button's label sprite once in Start from the CardManager mode. Every frame it
 * swaps the button background between an OK and a NO sprite according to the manager's submit
 * status. Taps and presses forward that status to OnSubmitButton.
 */
using UnityEngine;

public class SubmitContainer : MonoBehaviour
{
	public exSprite IconBody;
	public exSprite IconBack;

	void Start()
	{
		iconChange();		
		ButtonChange();
	}
	
	void Update()
	{
		ButtonChange();
	}
	
	private int getSubmitStatus()
	{
		return EL_Singleton<CardManager>.GetInstance().getSubmitButtonStatus();
	}
	
	/// <summary>
	/// A mode other than deck, mix, evolution or sell leaves the label sprite unchanged before
	/// Commit.
	/// </summary>
	private void iconChange()
	{
		switch(EL_Singleton<CardManager>.GetInstance().GetMode()){
		case CardManager.MODE_DECK:
			IconBody.SetSprite(
				IconBody.atlas,
				IconBody.atlas.GetIndexByName("3_bt_text_deck"),
				false
			);
			break;
		case CardManager.MODE_MIX:
			IconBody.SetSprite(
				IconBody.atlas,
				IconBody.atlas.GetIndexByName("3_bt_text_mix"),
				false
			);
			break;
		case CardManager.MODE_EVOL:
			IconBody.SetSprite(
				IconBody.atlas,
				IconBody.atlas.GetIndexByName("3_bt_text_evol"),
				false
			);
			break;
		case CardManager.MODE_SELL:
			IconBody.SetSprite(
				IconBody.atlas,
				IconBody.atlas.GetIndexByName("3_bt_text_sell"),
				false
			);
			break;
		}
		IconBody.Commit();
	}
	
	/// <summary>
	/// Status 1 shows the OK background and any other value shows the NO one; because Update calls
	/// this, the sprite is reset every frame.
	/// </summary>
	private void ButtonChange()
	{
		if(getSubmitStatus() == 1){
			IconBack.SetSprite(
				IconBack.atlas,
				IconBack.atlas.GetIndexByName("4_btn_card_ok"),
				false
			);	
			IconBack.Commit();
		}else{
			IconBack.SetSprite(
				IconBack.atlas,
				IconBack.atlas.GetIndexByName("4_btn_card_no"),
				false
			);	
			IconBack.Commit();
		}	
	}


	void OnSubmit(EX2D_Button button)
	{
		//ロック中なら実行しない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		// Submits only when getIsRendaSafe is false and no card status view is open; the status is
		// read at tap time.
		if(!(EL_Singleton<CardManager>.GetInstance().getIsRendaSafe()) && !(EL_Singleton<CardManager>.GetInstance().getIsCardStatusView())){
			Debug.Log("Hit!!!!!!!!!!!!!!!!!");		
			EL_Singleton<CardManager>.GetInstance().OnSubmitButton(false, getSubmitStatus());
		}
	}
	
	void OnButtonPressed( Vector3 dest )
	{
		//ロック中なら実行しない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		// Pressing sends the current submit status and uses the same guards as OnSubmit.
		if(!(EL_Singleton<CardManager>.GetInstance().getIsRendaSafe()) && !(EL_Singleton<CardManager>.GetInstance().getIsCardStatusView())){
			EL_Singleton<CardManager>.GetInstance().OnSubmitButton(false, getSubmitStatus());
		}
	}
	
}
