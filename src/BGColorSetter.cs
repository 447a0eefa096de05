/*
 * Each frame, pushes the quest manager's additive and multiplicative background colors into those
 * materials of this object's renderer that expose the matching shader properties; nothing happens
 * while no quest manager exists.
 */
using UnityEngine;

public class BGColorSetter : MonoBehaviour {
	private Material[] mats;
	
	void Start() {
		MeshRenderer r = GetComponent<MeshRenderer>();
		mats = r.materials;
	}
	
	void Update () {
		if(EL_Singleton<QuestManager>.GetInstance() == null) {
			return;
		}
		
		foreach(Material mat in mats) {
			if(mat.HasProperty("_AddColor")) {
				mat.SetColor("_AddColor",EL_Singleton<QuestManager>.GetInstance().addBGColor);
			}
			if(mat.HasProperty("_MultColor")) {
				mat.SetColor("_MultColor",EL_Singleton<QuestManager>.GetInstance().mulBGColor);
			}
		}
	}
}
