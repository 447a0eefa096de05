/*
 * In tutorial mode, greys the event button to half brightness, disables it and hides its text. The
 * text object is optional and is skipped when unassigned.
 */
using UnityEngine;

public class GachaList_event : MonoBehaviour {

	[SerializeField]
	private GameObject obj_button;
	[SerializeField]
	private GameObject obj_button_text;
	
	[SerializeField]
	public	GameObject  obj_button_header = null;

	private void Start () {
		
		bool isTutorial = GachaManager.GetInstance().IsTutorial();
		
		if (isTutorial) {
			obj_button.GetComponent<exSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			obj_button.GetComponent<EX2D_Button>().ButtonEnable = false;
		}

		if( (GameObject)null != obj_button_text ){
			obj_button_text.SetActive(!isTutorial);
		}

	}
	
	private void Update () {
	
	}
}
