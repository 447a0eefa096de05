/*
 * Orients a pointing finger sprite in one of four directions and can freeze its tween. Setup sets
 * the sprite's vertical scale and z rotation for the chosen direction. Then, if animation is not
 * wanted, it stops the SimpleITween found on this object or its children.
 */
using UnityEngine;

public class Finger : MonoBehaviour {

	// 向き
	public enum TYPE {
		DOWN,	// 下
		UP,		// 上
		RIGHT,	// 右
		LEFT,	// 左
	}

	// 指
	[SerializeField]
	private exSprite obj_finger = null;

	// -------------------------------------------------- //
	// MonoBehaviour
	// -------------------------------------------------- //
	void Start () {
	}

	// -------------------------------------------------- //
	// MonoBehaviour
	// -------------------------------------------------- //
	void Update () {
	}

	// -------------------------------------------------- //
	// publicメソッド
	// -------------------------------------------------- //
	public void Setup( TYPE _type, bool isPlayAnimation = true ) {
		switch ( _type ) {
			case TYPE.DOWN:
			{
				// DOWN is drawn by mirroring vertically (y scale -1) rather than rotating. Every
				// case writes y scale, so an earlier flip is undone when another direction is set.
				Vector2 _scale = obj_finger.scale;
				_scale.y = -1.0f;
				obj_finger.scale = _scale;

				Quaternion _angle = obj_finger.gameObject.transform.localRotation;
				// This sets the quaternion's z component directly, not an Euler angle.
				_angle.z = 0.0f;
				obj_finger.gameObject.transform.localRotation = _angle;
			}
			break;
			
			case TYPE.UP:
			{
				Vector2 _scale = obj_finger.scale;
				_scale.y = 1.0f;
				obj_finger.scale = _scale;

				Quaternion _angle = obj_finger.gameObject.transform.localRotation;
				_angle.z = 0.0f;
				obj_finger.gameObject.transform.localRotation = _angle;
			}
			break;
			
			case TYPE.RIGHT:
			{
				Vector2 _scale = obj_finger.scale;
				_scale.y = 1.0f;
				obj_finger.scale = _scale;

				Quaternion _angle = obj_finger.gameObject.transform.localRotation;
				// Keeps the current x and y Euler angles and replaces only z: -90 here for RIGHT,
				// +90 for LEFT.
				_angle = Quaternion.Euler( _angle.eulerAngles.x, _angle.eulerAngles.y, -90.0f );
				obj_finger.gameObject.transform.localRotation = _angle;
			}
			break;
			
			case TYPE.LEFT:
			{
				Vector2 _scale = obj_finger.scale;
				_scale.y = 1.0f;
				obj_finger.scale = _scale;

				Quaternion _angle = obj_finger.gameObject.transform.localRotation;
				_angle = Quaternion.Euler( _angle.eulerAngles.x, _angle.eulerAngles.y, 90.0f );
				obj_finger.gameObject.transform.localRotation = _angle;
			}
			break;
		}

		// When isPlayAnimation is false, a SimpleITween must exist on this object or a child.
		if ( false == isPlayAnimation ) {
			SimpleITween _si_tween = GetComponentInChildren<SimpleITween>();
			_si_tween.isAutoPlay = false;
			_si_tween.Stop();
		}
	}
}
