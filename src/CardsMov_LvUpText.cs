/*
 * Pops up a level-up label and then removes it. A sound plays first. The object then grows from
 * zero to 1.3 times its scale. After that it rises while its sprite fades out, and a timer started
 * in Start destroys the object after 0.8 s.
 */
using UnityEngine;
using System.Collections;

public class CardsMov_LvUpText : MonoBehaviour {

	private Vector3 defaultscale;
	public exSprite lvuptext;

	void Start () {
		FirstAction();
		StartCoroutine("AutoDestroy");
	}
	
	void Update () {
	
	}

	IEnumerator AutoDestroy()
	{
		// The wait of 0.8 s equals the 0.4 s scale-up plus the 0.4 s rise, so the object is
		// removed about when the rise ends.
		yield return new WaitForSeconds(0.8f); 
		Destroy(this.gameObject);
	}

	void FirstAction()
	{
		// SE再生
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ItemGet2);

		// The scale is saved before it is zeroed, so the growth target follows the authored size:
		// a scale of 1 grows to 1.3.
		defaultscale = gameObject.transform.localScale;
		gameObject.transform.localScale = Vector3.zero;

		iTween.ScaleTo (this.gameObject, iTween.Hash(
				"x", defaultscale.x * 1.3f,
				"y", defaultscale.y * 1.3f,
				"time", 0.4f,
				"easeType", iTween.EaseType.easeOutCirc,
				"oncomplete", "SecondAction",
				"oncompletetarget", this.gameObject
		));
	}

	void SecondAction()
	{
		AlphaChangeFadeOut();
		// The object moves 50 units up in world space, measured from where it stands when the
		// scale-up ends.
		iTween.MoveTo (this.gameObject, iTween.Hash(
				"y", gameObject.transform.position.y + 50f,
				"time", 0.4f,
				"easeType", iTween.EaseType.linear
		));
	}

	void AlphaChangeFadeOut()
	{
		iTween.ValueTo (this.gameObject, iTween.Hash(
				"from", 1.0f,
				"to", 0.0f,
				"time", 0.3f,
				"onupdate", "UpdateFontColor",
				"oncompletetarget", this.gameObject
		));
	}

	void UpdateFontColor(float param)
	{
		// The colour is forced to white, so only the alpha comes from the tween value.
		lvuptext.GetComponentInChildren<exSprite>().color = new Color(1.0f, 1.0f, 1.0f, param);
		lvuptext.GetComponentInChildren<exSprite>().Commit();
	}
}
