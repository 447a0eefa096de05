/*
 * Sets a gacha list icon by assigning the given texture to the icon renderer's main material
 * texture.
 */
using UnityEngine;

public class GachaList_Icon : MonoBehaviour {

	[SerializeField]
	private GameObject m_icon;

	private void Start () {
	
	}

	private void Update () {
	
	}

	/// <summary>
	/// アイコンのテクスチャを設定
	/// </summary>
	/// <param name="tex">Tex.</param>
	public void SetIconTexture(Texture2D tex) {
		m_icon.renderer.material.mainTexture = tex;
	}
}
