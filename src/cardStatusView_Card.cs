/*
 * Shows at most one of two stamp icons: EvolMarkParam 1 shows the evolution stamp, 2 shows the
 * awakening stamp, and 0 or any other value hides both.
 */
using UnityEngine;

public class cardStatusView_Card : MonoBehaviour {

	public GameObject EvolStampIcon_obj;
	public GameObject AwakeStampIcon_obj;

	/// <summary>
	/// attr is not read here. cardStatusView_CardNewSS reads it to choose element effects.
	/// </summary>
	public class SetupInfo {
		public int EvolMarkParam;
		public int attr;
	}
	
	public void Setup(SetupInfo info) {

		if (info.EvolMarkParam==0) {
			EvolStampIcon_obj.renderer.enabled = false;
			AwakeStampIcon_obj.renderer.enabled = false;
		} else 
		if (info.EvolMarkParam==1) {
			EvolStampIcon_obj.renderer.enabled = true;
			AwakeStampIcon_obj.renderer.enabled = false;
		} else 
		if (info.EvolMarkParam==2) {
			EvolStampIcon_obj.renderer.enabled = false;
			AwakeStampIcon_obj.renderer.enabled = true;
		} else {
			EvolStampIcon_obj.renderer.enabled = false;
			AwakeStampIcon_obj.renderer.enabled = false;	
		}
	}
	
	void Start() {
	
	}
	
	void Update() {
	
	}
}
