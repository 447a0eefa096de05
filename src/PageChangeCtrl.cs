/*
 * Builds a row of digit drums for a multi-digit number and reads the number back. Initialize
 * splits the starting value into decimal digits, starting from the least significant, and spawns
 * one 0 to 9 drum per digit. GetNumber recombines the drums' current digits with powers of ten.
 */
using UnityEngine;
using System.Collections.Generic;

public class PageChangeCtrl : MonoBehaviour {

	private int m_number;

	private int[] m_numList;

	private int m_min;
	private int m_max;

	private List<NumberCtrlDrum> m_numDrumList = new List<NumberCtrlDrum>();

	/// <summary>
	/// Digit i is weighted 10^i, so drums holding 3, 2, 1 give 123; m_number is rebuilt on each
	/// call.
	/// </summary>
	public int GetNumber() {
		m_number = 0;
		int weight = 1;
		for( int i = 0; i < m_numDrumList.Count; i++) {
			m_number += m_numDrumList[i].GetNumber() * weight;
			weight *= 10;
		}
		return m_number;
	}
	public void Initialize(int cur, int min, int max, int _figure) {
		m_number = cur;

		m_numList = new int[_figure];

		m_min = min;
		m_max = max;

		int value = m_number;
		for(int i = 0; i < _figure; i++) {
			int curNum = value%10;

			NumberCtrlDrum numDrum = ((GameObject)Instantiate(Resources.Load("Prefabs/System/NumberCtrlDrum"))).GetComponent<NumberCtrlDrum>();
			numDrum.transform.parent = transform;
			// Drums are centred on this object with the ones digit on the right: with three digits
			// x is 60, 0 and −60.
			numDrum.transform.localPosition = new Vector3(30f * (_figure-1) + -60f*i, 0f, -1f);
			numDrum.transform.localScale = Vector3.one;

			var initData = new NumberCtrlDrum.InitData();
			initData.drumList.Add(0);
			initData.drumList.Add(1);
			initData.drumList.Add(2);
			initData.drumList.Add(3);
			initData.drumList.Add(4);
			initData.drumList.Add(5);
			initData.drumList.Add(6);
			initData.drumList.Add(7);
			initData.drumList.Add(8);
			initData.drumList.Add(9);
			initData.curNum = curNum;
			numDrum.Initialize(initData);

			m_numDrumList.Add(numDrum);
			m_numList[i] = curNum;

			value /= 10;
		}
	}
}
