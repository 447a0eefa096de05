/*
 * In tutorial mode, greys the ten-draw button to half brightness and disables it; otherwise the
 * button is left unchanged.
 */
using UnityEngine;

public class GachaList_10Card : MonoBehaviour {

	[SerializeField]
	private GameObject m_button;
	[SerializeField]
	public	GameObject  obj_button_header = null;

	private void Start () {
		bool isTutorial = GachaManager.GetInstance().IsTutorial();
		if( isTutorial ){
			m_button.GetComponent<exSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			m_button.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
	}

	private void Update () {
	}


}
