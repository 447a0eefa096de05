/*
 * Loads the battle shield texture for an attribute bit mask: bits 0, 1 and 2 append "f", "w" and
 * "t" to "up_shield", so 5 loads "up_shieldft" from Textures/Battle/shield/. Without an exSprite
 * on the object nothing is changed.
 */
using UnityEngine;

public class ShieldIcon : MonoBehaviour
{
	public void SetAttribute( int attr ){
		string textureName = "up_shield";
		if( ( attr & (1<<0) ) > 0 ) textureName += "f";
		if( ( attr & (1<<1) ) > 0 ) textureName += "w";
		if( ( attr & (1<<2) ) > 0 ) textureName += "t";
		exSprite spriteShield = GetComponent<exSprite>();
		if( spriteShield != null ){
			spriteShield.renderer.material.mainTexture = (Texture2D)Resources.Load("Textures/Battle/shield/"+textureName);
		}
	}
}
