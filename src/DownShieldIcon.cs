/*
 * Loads a down-shield texture onto this object's sprite, choosing the file by which attribute bits
 * are set.
 */
using UnityEngine;

public class DownShieldIcon : MonoBehaviour {

	public void SetAttribute(int attr){
		string path_name = "down_shield";
		// Example: attr 5 sets bits 1 and 4, giving down_shieldft.
		if((attr&1) > 0){
			path_name += "f";
		}

		if((attr&2) > 0){
			path_name += "w";
		}
		
		if((attr&4) > 0){
			path_name += "t";
		}
		exSprite sprite = this.GetComponent<exSprite>();		
		if(sprite != null){
			sprite.renderer.material.mainTexture = (Texture2D)Resources.Load("Textures/Battle/down_shield/" + path_name);
			
		}
	}
	


}
