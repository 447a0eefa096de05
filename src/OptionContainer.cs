/*
 * Singleton component that only acts on close, by logging and destroying its own GameObject.
 */
using UnityEngine;

public class OptionContainer : EL_Singleton<OptionContainer> {

	protected override void Initialize(){
	}

	public void Init(){
	}

	void Start () {
	}
	

	void Update () {
	
	}

	public void OnButtonPressed_Close(Vector3 in_pos)
	{
		Debug.Log("OnButtonPressed_Close");
		GameObject.Destroy (this.gameObject);
	}
}
