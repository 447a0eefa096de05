/*
 * Places a knob on a straight line between a start and an end position. The positions are set
 * directly or from the sprite's top and bottom edges, and SetKnob maps 0 to the start and 1 to the
 * end.
 */
using UnityEngine;

public class ScrollBarCtrl : MonoBehaviour {
	
	[SerializeField]GameObject m_knob;
	[SerializeField]exSprite scrollBarSprite;
	Vector3 m_startPos;
	Vector3 m_endPos;
	
	
	
	// 初期化
	public void Initialize(Vector3 start, Vector3 end)
	{
		m_startPos = start;
		m_endPos = end;

		m_knob.transform.localPosition = m_startPos;
	}
	
	public void Initialize()
	{
		float height = scrollBarSprite.height * scrollBarSprite.transform.localScale.y;
		m_startPos = scrollBarSprite.transform.localPosition + new Vector3(0.0f, height / 2, 0.0f);
		m_endPos = scrollBarSprite.transform.localPosition + new Vector3(0.0f, - height/ 2, 0.0f);
		m_knob.transform.localPosition = m_startPos;
	}

	
	public void SetKnob(float t){
		// Vector3.Lerp clamps t, so values outside 0..1 hold the knob at an end.
		m_knob.transform.localPosition = Vector3.Lerp( m_startPos, m_endPos, t); 
	}
		
}
