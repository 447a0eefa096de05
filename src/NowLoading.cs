/*
 * Loading overlay whose SetAlpha shows or hides its children and background and sets every child
 * exSprite to white at the given alpha.
 */
using UnityEngine;

public class NowLoading : MonoBehaviour {
	[SerializeField]
	private GameObject obj_BG;

	public float cat_speed = 1.0f;
	public float dot_speed = 1.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetAlpha(float alpha, bool isActiveBG = false) {
		// Children are active only for an alpha above 0, and the background's children follow
		// isActiveBG instead.
		Utils.DeactivateChildren( gameObject, 0.0f < alpha );
		Utils.DeactivateChildren( obj_BG, isActiveBG );
		
		exSprite[] sprite_list = GetComponentsInChildren<exSprite>();
		foreach( exSprite sprite in sprite_list ) {
			//Alpha値
			sprite.color = new Color (
				1f,
				1f, 
				1f,
				alpha
			);
			sprite.Commit();
		}
	}
}
