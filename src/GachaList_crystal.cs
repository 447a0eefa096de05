/*
 * In tutorial mode, attaches an upward-pointing Finger prefab to the crystal button, 100 units
 * toward the camera on z, and hides the button text.
 */
using UnityEngine;

public class GachaList_crystal : MonoBehaviour {

	[SerializeField]
	private GameObject obj_button;
	[SerializeField]
	private GameObject obj_button_text;

	[SerializeField]
	public	GameObject  obj_button_header = null;

	private void Start () {
		bool isTutorial = GachaManager.GetInstance().IsTutorial();
		if (isTutorial) {
			GameObject obj_finger = (GameObject)Object.Instantiate( Resources.Load ("Prefabs/Tutorial/Finger") );
			obj_finger.transform.parent = obj_button.transform;
			obj_finger.transform.localPosition = new Vector3 (0, 0, -100);
			obj_finger.GetComponent<Finger>().Setup(Finger.TYPE.UP, true);
		}

		// The text object is optional and is skipped when unassigned; outside tutorial mode it is
		// shown.
		if( (GameObject)null != obj_button_text ){
			obj_button_text.SetActive(!isTutorial);
		}
		
	}
	
	private void Update () {
	
	}
}
