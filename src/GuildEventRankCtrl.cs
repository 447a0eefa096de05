/*
 * Draws an integer as a row of digit sprites, one instantiated prefab per digit, each parented
 * under this object. m_valueList holds the digit objects with the ones digit first. getPosition
 * turns a digit's index, the digit count, the alignment and the scale into that digit's local x.
 */
using UnityEngine;
using System.Collections;

public class GuildEventRankCtrl : MonoBehaviour {

	private ArrayList m_valueList = new ArrayList();

	public enum Align
	{
		ALIGN_RIGHT,
		ALIGN_CENTER,
		ALIGN_LEFT
	};

	// Use this for initialization
	void Start () {
	
	}

	public void initialize(int val, Align align = Align.ALIGN_RIGHT, float scale = 1.0f)
		{
		// Zero or a negative value gives zero digits, so nothing is created. Each pass takes val %
		// 10 and then divides by 10, so index 0 holds the ones digit.
		int dig = (val <= 0) ? 0:val.ToString().Length;
		for (int i = 0; i < dig; i++) {
			int num = val % 10;
			GameObject obj;
			
			obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Guild/GuildEventNumber"));
			
			obj.GetComponent<exSpriteAnimation>().SetFrame("GuildEventNumber", num);
			
			obj.transform.parent = this.transform;
			obj.transform.localPosition = new Vector3(getPosition(align, i, dig, scale), 0, 0);
			obj.transform.localScale = new Vector3(scale, scale, 1.0f);
			
			m_valueList.Add(obj);
			val /= 10;
		}
	}

	public void setValue(int val, Align align = Align.ALIGN_RIGHT, float scale = 1.0f)
		{
		// Unlike initialize, 0 here gives one digit showing 0. Digits added for a longer number
		// are placed using the new count, but digits already present keep their earlier x until
		// ReplacePos is called.
		int dig = (int)val.ToString().Length;

		if(m_valueList.Count < dig) {
			for(int i = m_valueList.Count; i < dig; i++) {
				GameObject obj;
				
				obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Guild/GuildEventNumber"));

				obj.transform.parent = this.transform;
				obj.transform.localPosition = new Vector3(getPosition(align, i, dig, scale), 0, 0);
				obj.transform.localScale = new Vector3(scale, scale, 1.0f);

				m_valueList.Add(obj);
			}
		} else if(m_valueList.Count > dig) {
			for(int i = m_valueList.Count - 1; i >= dig; i--) {
				GameObject obj = (GameObject)m_valueList[i];
				GameObject.Destroy(obj);
			}
			m_valueList.RemoveRange(dig, m_valueList.Count - dig);
		}

		for (int i = 0; i < dig; i++) {
			int num = val % 10;
			GameObject obj = (GameObject)m_valueList[i];

			obj.GetComponent<exSpriteAnimation>().SetFrame("GuildEventNumber", num);

			val /= 10;
		}
	}

	public void ReplacePos(Align align, float scale)
	{
		for (int i = 0; i < m_valueList.Count; i++)
		{
			GameObject obj = (GameObject)m_valueList[i];
			obj.transform.localPosition = new Vector3(getPosition(align, i, m_valueList.Count, scale), 0, 0);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	private float getPosition(Align align, int pos, int digit, float scale)
		{
		float val = 0;
		
		// Digits are spaced 80 units times scale. With ALIGN_CENTER, 3 digits and scale 1, indexes
		// 0, 1 and 2 land at 80, 0 and -80, so the ones digit is rightmost and the number is
		// centred on 0.
		switch (align) {
		case Align.ALIGN_RIGHT:
			val = pos * -80 * scale;
			break;
		case Align.ALIGN_CENTER:
			val = pos * -80 * scale + (digit - 1) * 40 * scale;
			break;
		case Align.ALIGN_LEFT:
			val = pos * 80 * scale;
			break;
		}
		
		return val;
	}
}
