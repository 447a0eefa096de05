/*
 * Pulses the alpha of this GameObject's sprite between 0.8 and 0.6 every 0.5 s, keeping its RGB.
 */
using UnityEngine;

public class _ImageTrans01 : MonoBehaviour {


	private exSprite sprite;


	// Use this for initialization
	void Awake () {
		// Fetched in Awake, so UpdateFader has the sprite before Start begins the tween.
		sprite = this.gameObject.GetComponent<exSprite>();
	}

	void Start () {
		SetAlphaPingPong();	
	}
	
	private void SetAlphaPingPong()
	{
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0.8f,
			"to", 0.6f,
			"time", 0.5f,
			"onupdate", "UpdateFader",
			"looptype", iTween.LoopType.pingPong
		));
		
	}
	
	
	private void UpdateFader(float param)
	{
		sprite.color = new Color(sprite.color.r,sprite.color.g,sprite.color.b,param);
		sprite.Commit();
	}
}
