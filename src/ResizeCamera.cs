/*
 * Sets the attached camera's orthographic size once at startup from the screen aspect ratio, and
 * measures world-space distances between paired letterbox objects, returning 0 when either of a
 * pair is unassigned.
 */
using UnityEngine;

public class ResizeCamera : MonoBehaviour {
	public GameObject LetterBoxL;
	public GameObject LetterBoxR;
	public GameObject LetterBoxT;
	public GameObject LetterBoxB;

	// Use this for initialization
	void Start () {
		Camera cam = GetComponent<Camera>();
		if( cam == null ) { return; }
		float KEEP_ASPECT = (float)Screen.height / (float)Screen.width;

		// The size never drops below 400; e.g. a 1080x1920 portrait screen gives 250 * 1.78 =
		// 444.4, while any height-to-width ratio up to 1.6 yields 400.
		float s = Mathf.Max( 400, 250f * KEEP_ASPECT );
		cam.orthographicSize = s;
	}

	public float GetWidth() {
		if( LetterBoxL != null && LetterBoxR != null ) {
			return Mathf.Abs(LetterBoxL.transform.position.x - LetterBoxR.transform.position.x);
		}
		return 0f;
	}

	public float GetHeight() {
		if( LetterBoxT != null && LetterBoxB != null ) {
			return Mathf.Abs(LetterBoxT.transform.position.y - LetterBoxB.transform.position.y);
		}
		return 0f;
	}
}
