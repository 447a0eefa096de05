/*
 * Bobs an object forever: it moves 20 units down from its starting world position over 0.3 s,
 * snaps back to the start, and repeats.
 */
using UnityEngine;

public class GuideLoopMotion : MonoBehaviour {

	// メンバ変数
	private Vector3		StartPosition;				// 初期座標保存用
	private float		MOVE_VAL_Y = 20.0f;	        // Y座標の可動値

	void Start () {

		StartPosition = gameObject.transform.position;
		LoopMotionTween(StartPosition.y - MOVE_VAL_Y, StartPosition.x);
	}
	
	void Update () {

	}

	void LoopMotionTween(float in_y = 0.0f, float in_x = 0.0f)
	{
		iTween.MoveTo(this.gameObject, iTween.Hash (
				"y", in_y,
				"x", in_x,
				"time", 0.3f,
				"easeType", iTween.EaseType.linear,
				"oncomplete", "LoopMotionTween_CompleteHandler",
				"oncompletetarget", this.gameObject
		));
	}

	void LoopMotionTween_CompleteHandler()
	{
		Debug.Log ("|----CardCatchTween_CompleteHandler----|");
		Debug.Log ("|------------------------------------------|");
		// Snapping back to StartPosition before each new tween keeps every cycle measured from the
		// same point, so the motion does not drift.
		gameObject.transform.position = StartPosition;
		LoopMotionTween(StartPosition.y - MOVE_VAL_Y, StartPosition.x);
	}
}
