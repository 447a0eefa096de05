/*
 * Shows a banner by assigning the texture passed to Setup to the image object's material.
 */
using UnityEngine;

public class GachaList_banner : MonoBehaviour {

	[SerializeField]
	private GameObject obj_img;

	private void Start () {
	
	}

	private void Update () {
	
	}

	public void Setup (Texture2D _texture) {
		obj_img.renderer.material.mainTexture = _texture;
	}
}
