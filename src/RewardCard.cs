/*
 * Shows one earned card face down and then flips it. SetCardData loads the card image and frame
 * and leaves only the back visible. SetAnim shrinks the back, and OnScaleDown then grows the frame
 * in its place. SetFix jumps straight to the face-up state.
 */
using UnityEngine;

/**
	獲得したカード.
*/
public class RewardCard : MonoBehaviour
{
	/** カードイメージ */
	public GameObject cardIcon;
	/** フレーム */
	public exSprite frame;
	/** 裏面画像 */
	[SerializeField]
	private exSprite back;

	private CardData data = null;

	/**
		カード情報設定
	*/
	public void SetCardData(CardData _data) {
		data = _data;
		
		cardIcon.renderer.material.mainTexture = data.smallTexture;
		
		// Attribute 0 uses own_frame3, 1 uses own_frame1 and 2 uses own_frame2; any other value
		// keeps the frame's current sprite.
		switch(data.attr){
		case 0:
			frame.SetSprite(frame.atlas, frame.atlas.GetIndexByName("own_frame3"));
			break;
		case 1:
			frame.SetSprite(frame.atlas, frame.atlas.GetIndexByName("own_frame1"));
			break;
		case 2:
			frame.SetSprite(frame.atlas, frame.atlas.GetIndexByName("own_frame2"));
			break;
		}
		
		frame.Commit();
		
		// The frame starts at zero scale and inactive so the flip can grow it from nothing.
		frame.transform.localScale = Vector3.zero;
		frame.gameObject.SetActive(false);
		
		back.gameObject.SetActive(true);
	}
	
	void Update () {
	}
	
	/**
		カードアニメーション
	*/
	public void SetAnim(float delay){
		// When the 0.2-second shrink ends, iTween calls OnScaleDown on this object by name, so
		// that method must keep its name.
		iTween.ScaleTo(back.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "delay", delay, "islocal", true, "easetype", iTween.EaseType.linear, "oncomplete", "OnScaleDown", "oncompletetarget", gameObject));
	}
	
	private void OnScaleDown() {
		back.gameObject.SetActive(false);
		frame.gameObject.SetActive(true);
		
		iTween.ScaleTo(frame.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.linear));
		
		// Relies on SetCardData having stored data before the flip ends.
		if(data.rarity >= 3) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ItemGet2);
		}
	}
	
	public void SetFix() {
		back.gameObject.SetActive(false);
		frame.gameObject.SetActive(true);
		frame.gameObject.transform.localScale = Vector3.one;
	}
	
}
