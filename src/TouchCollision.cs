using UnityEngine;

/// <summary>
/// A touch area over a list: a tap on it calls the target's touch handler with a TouchParam, a
/// drag calls its swipe handler with a MoveParam each time the finger moves, once it has moved
/// more than the threshold. The touches come from the EX2D_Button on its collider, whose Pressed,
/// Moved and Released messages call OnPressed, OnMoved and OnReleased here with world positions.
/// </summary>
public class TouchCollision : MonoBehaviour
{
	public class TouchParam
	{
		public Vector3 pos;			// タップ位置
		public Rect hitColl;		// 当たり判定の範囲 (x, y: 中心のずれ、width, height: 大きさ)
		public Vector3 hitCollPos;	// 当たり判定の位置
	}

	public class MoveParam
	{
		public Vector3 curMove;		// 前回からの移動量
	}

	private GameObject m_target;
	private string m_onTouch;
	private string m_onSwipe;
	private float m_threshold;

	private Vector3 m_pressPos;
	private Vector3 m_prevPos;
	private bool m_isSwipe;

	public void Initialize(GameObject target, string onTouch, string onSwipe, float threshold)
	{
		m_target = target;
		m_onTouch = onTouch;
		m_onSwipe = onSwipe;
		m_threshold = threshold;
		m_isSwipe = false;
	}

	private void OnPressed(Vector3 pos)
	{
		m_pressPos = pos;
		m_prevPos = pos;
		m_isSwipe = false;
	}

	private void OnMoved(Vector3 pos)
	{
		// しきい値を超えるまではタップ扱い
		if (m_target == null || !m_isSwipe && Vector3.Distance(m_pressPos, pos) <= m_threshold)
		{
			return;
		}
		m_isSwipe = true;

		MoveParam param = new MoveParam();
		param.curMove = pos - m_prevPos;
		m_prevPos = pos;
		m_target.SendMessage(m_onSwipe, param);
	}

	private void OnReleased(Vector3 pos)
	{
		if (m_target == null || m_isSwipe)
		{
			m_isSwipe = false;
			return;
		}

		Collider coll = GetComponentInChildren<Collider>();
		Bounds bounds = coll.bounds;
		TouchParam param = new TouchParam();
		param.pos = pos;
		param.hitCollPos = coll.transform.position;
		param.hitColl = new Rect(bounds.center.x - param.hitCollPos.x, bounds.center.y - param.hitCollPos.y, bounds.size.x, bounds.size.y);
		m_target.SendMessage(m_onTouch, param);
	}
}
