/*
 * In tutorial mode, greys the event ten-draw button and disables its EX2D_Button; otherwise
 * nothing changes.
 */
using UnityEngine;

public class GachaList_event10Len : MonoBehaviour {

	[SerializeField]
	private GameObject m_button;
	
	[SerializeField]
	public	GameObject  obj_button_header = null;
	
	private void Start () {
		
		bool isTutorial = GachaManager.GetInstance().IsTutorial();
		
		if (isTutorial) {
			m_button.GetComponent<exSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			m_button.GetComponent<EX2D_Button>().ButtonEnable = false;
		}

	}
	
	private void Update () {
	}
}
