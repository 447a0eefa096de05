/*
 * Floats a text label over a world-space target. SetText fills the label and SetTarget picks the
 * Transform to follow. Each frame, Update projects the target through the main camera to screen
 * space, then back out through the camera named "UICamera", and places this object there.
 */
using UnityEngine;

public class EnemySkillEffect : MonoBehaviour {
  [SerializeField]
  private SysFontText sysFontText;

  private Transform targetTransform;
  private Camera mainCamera;
  private Camera uiCamera;

  public void SetText(string text) {
    sysFontText.Text = text;
  }

  public void SetTarget(Transform target) {
    targetTransform = target;
  }

	// Use this for initialization
	void Start () {
    mainCamera = Camera.main;
    uiCamera = GameObject.Find("UICamera").camera;

    Vector3 localPosition = sysFontText.transform.localPosition;
    sysFontText.transform.localPosition = localPosition;
	}
	
	// Update is called once per frame
	void Update () {
    // With no target set, the effect stays wherever it was placed.
    if (targetTransform != null) {
      Vector3 screenPosition = mainCamera.WorldToScreenPoint(targetTransform.position);

      Vector3 uiCameraPosition = uiCamera.ScreenToWorldPoint(screenPosition);
      transform.position = uiCameraPosition;
    }
	}
}
