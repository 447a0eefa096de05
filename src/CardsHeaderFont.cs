/*
 * Colours the exSpriteFont under param_text white at Start. If the card manager reports red
 * transition, an iTween ping-pong from 0.9 to 0 over 0.5 s then drives UpdateFontColor, which
 * keeps red at 1 and sets green and blue to the value, so the text pulses between near-white and
 * red.
 */
using UnityEngine;

public class CardsHeaderFont : MonoBehaviour {
	public GameObject param_text;
	private exSpriteFont spriteFont;
	private float color_param = 1.0f;
	// Use this for initialization
	void Awake () {
		// Cached in Awake because SetColorAnimation runs in Start and needs it.
		spriteFont = param_text.GetComponentInChildren<exSpriteFont>();
		return;
	}

	void Start(){
		SetColorAnimation();

		return;
	}

	void SetColorAnimation(){
		spriteFont.topColor = Color.white;
		spriteFont.botColor = Color.white;
		spriteFont.Commit();
		if( EL_Singleton<CardManager>.GetInstance().getIsRedTrans() ){
			iTween.ValueTo(gameObject, iTween.Hash("from",
												0.9f,
												"to", 
												0.0f,
												"time",
												0.5f,
												"onupdate",
												"UpdateFontColor",
												"looptype",
												iTween.LoopType.pingPong));
		}
		return;
	}

	void UpdateFontColor(float param){
		spriteFont.topColor = new Color(1.0f, param, param ,1.0f);
		spriteFont.botColor = new Color(1.0f, param, param ,1.0f);
		spriteFont.Commit();
		return;
	}

}
