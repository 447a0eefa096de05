/*
 * Shows a vertical, wrap-around number wheel made of five stacked text slots, with the third slot
 * at the centre holding the current value. Initialize records the centre position and labels the
 * slots, and Update does nothing until it has run. Each frame UpdateDrum moves all slots by the
 * swipe's vertical acceleration and eases them back onto their rows when that acceleration is near
 * zero. Once the centre slot passes a full row, it steps the current index with wrap, shifts the
 * slots back one row and relabels them. UpdateRotDrum then tilts or hides each slot by its
 * distance from the centre.
 */
using UnityEngine;
using System.Collections.Generic;

public class NumberCtrlDrum : MonoBehaviour {
	[SerializeField]
	private SwipeCtrl m_swipeCtrl;

	[SerializeField]
	private exSpriteFont m_drumText1;

	[SerializeField]
	private exSpriteFont m_drumText2;

	[SerializeField]
	private exSpriteFont m_drumText3;

	[SerializeField]
	private exSpriteFont m_drumText4;

	[SerializeField]
	private exSpriteFont m_drumText5;

	/// <summary>
	/// Input for Initialize: curNum is used as an index into drumList, and drumList holds the
	/// values the wheel cycles through in order.
	/// </summary>
	public class InitData {
		public int curNum;
		public List<int> drumList = new List<int>();
	}

	private bool m_isInitialized = false;

	/// <summary>
	/// Resting local position of the centre slot, taken from the third text; every row target and
	/// threshold is measured from it.
	/// </summary>
	private Vector3 m_baseDrumPos;

	private List<int> m_drumList;

	private int m_curNum;

	/// <summary>
	/// Height of one row in local units; slot targets, the row-step thresholds and the tilt ranges
	/// are all multiples or fractions of it.
	/// </summary>
	private readonly float DRUM_SIZE_Y = 48f;

	/// <summary>
	/// Slot transforms in top-to-bottom order; the snap loop in UpdateDrum relies on index 2 being
	/// the centre slot.
	/// </summary>
	private List<Transform> m_drumTransList = new List<Transform>();

	// ==================================================================
	public void Initialize(InitData initData) {
		// Read before anything moves the slots, since UpdateDrum treats this as the centre row.
		m_baseDrumPos = m_drumText3.transform.localPosition;

		m_curNum = initData.curNum;
        m_drumList = initData.drumList;

        m_drumTransList.Add(m_drumText1.transform);
        m_drumTransList.Add(m_drumText2.transform);
        m_drumTransList.Add(m_drumText3.transform);
        m_drumTransList.Add(m_drumText4.transform);
        m_drumTransList.Add(m_drumText5.transform);

        SetDrum();
        UpdateRotDrum();

        m_isInitialized = true;
	}

	// ==================================================================
	public int GetNumber() {
		// Returns the index into the drum list, which equals the shown value only when the list
		// holds its own indices, as the 0 to 9 lists built by PageChangeCtrl do.
		return m_curNum;
	}

	// ==================================================================
	private void Update() {
		if(!m_isInitialized) {
			return;
		}

        UpdateDrum();
	}

	// ==================================================================
	private void UpdateDrum() {
		float spd = m_swipeCtrl.GetAcc().y;

		// Near-zero acceleration counts as released: each slot is eased 4 units per frame toward
		// its row and clamped so it does not overshoot.
		if ( spd <= 0.01f && spd >= -0.01f ) {
			for(int i = 0; i < m_drumTransList.Count; i++) {
				// For i = 0 the target is base + 96, for i = 2 it is base itself, and for i = 4 it
				// is base − 96.
				float targetPosY = m_baseDrumPos.y + (i - 2) * -1 * DRUM_SIZE_Y;
				// A slot at its target, or within 0.01 below it, still takes this branch, steps
				// down 4 and is clamped back, so a settled slot stays put.
				if(m_drumTransList[i].transform.localPosition.y > targetPosY - 0.01f) {
					m_drumTransList[i].transform.localPosition += Vector3.down * 4f;
					if(m_drumTransList[i].transform.localPosition.y < targetPosY) {
						m_drumTransList[i].transform.localPosition = new Vector3(m_drumTransList[i].transform.localPosition.x, targetPosY, m_drumTransList[i].transform.localPosition.z);
					}
				} else if(m_drumTransList[i].transform.localPosition.y < targetPosY + 0.01f) {
					m_drumTransList[i].transform.localPosition += Vector3.up * 4f;
					if(m_drumTransList[i].transform.localPosition.y > targetPosY) {
						m_drumTransList[i].transform.localPosition = new Vector3(m_drumTransList[i].transform.localPosition.x, targetPosY, m_drumTransList[i].transform.localPosition.z);
					}
				}
			}
		}

		// The swipe speed is added on top, including on frames where the snap above already moved
		// the slots.
		m_drumText1.transform.localPosition += Vector3.up * spd;
		m_drumText2.transform.localPosition += Vector3.up * spd;
		m_drumText3.transform.localPosition += Vector3.up * spd;
		m_drumText4.transform.localPosition += Vector3.up * spd;
		m_drumText5.transform.localPosition += Vector3.up * spd;
 
		// The centre slot has risen past a full row, so the entry below it is now centred: the
		// index steps down, wrapping from 0 to the last entry (0 becomes 9 in a ten-entry list),
		// and all slots drop one row before being relabelled.
		if(m_drumText3.transform.localPosition.y > m_baseDrumPos.y + DRUM_SIZE_Y) {
			m_curNum--;
			if(m_curNum < 0) m_curNum = m_drumList.Count-1;
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Select, -1);

			m_drumText1.transform.localPosition += Vector3.down * DRUM_SIZE_Y;
			m_drumText2.transform.localPosition += Vector3.down * DRUM_SIZE_Y;
			m_drumText3.transform.localPosition += Vector3.down * DRUM_SIZE_Y;
			m_drumText4.transform.localPosition += Vector3.down * DRUM_SIZE_Y;
			m_drumText5.transform.localPosition += Vector3.down * DRUM_SIZE_Y;

			Debug.Log("Reel Down : " + m_drumText3.transform.localPosition + ", spd : " + spd);

			SetDrum();
		} else if(m_drumText3.transform.localPosition.y < m_baseDrumPos.y - DRUM_SIZE_Y) {
			m_curNum++;
			if(m_curNum >= m_drumList.Count) m_curNum = 0;
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Select, -1);
				
			m_drumText1.transform.localPosition += Vector3.up * DRUM_SIZE_Y;
			m_drumText2.transform.localPosition += Vector3.up * DRUM_SIZE_Y;
			m_drumText3.transform.localPosition += Vector3.up * DRUM_SIZE_Y;
			m_drumText4.transform.localPosition += Vector3.up * DRUM_SIZE_Y;
			m_drumText5.transform.localPosition += Vector3.up * DRUM_SIZE_Y;

			Debug.Log("Reel Up : " + m_drumText3.transform.localPosition + ", spd : " + spd);

			SetDrum();
		}
		
		// Tilt is recomputed after any row jump, so it matches the final positions for this frame.
		UpdateRotDrum();
	}

	// ==================================================================
	private void SetDrum() {
		// Higher slots show later entries and lower slots earlier ones, wrapped round the list;
		// with ten entries and curNum 1 the slots read 3, 2, 1, 0, 9, and with curNum 0 they read
		// 2, 1, 0, 9, 8.
		int index1 = (m_curNum + 2) % m_drumList.Count;
		int index2 = (m_curNum + 1) % m_drumList.Count;
		int index3 = (m_curNum + 0);
		int index4 = (m_curNum - 1) < 0 ? m_drumList.Count-1 : (m_curNum - 1);
		int index5 = (m_curNum - 2) < 0 ? m_drumList.Count+(m_curNum - 2) : (m_curNum - 2);
		m_drumText1.text = m_drumList[index1].ToString();
		m_drumText2.text = m_drumList[index2].ToString();
		m_drumText3.text = m_drumList[index3].ToString();
		m_drumText4.text = m_drumList[index4].ToString();
		m_drumText5.text = m_drumList[index5].ToString();
	}

	// ==================================================================
	private void UpdateRotDrum() {
	    var drumTextList = new List<exSpriteFont>();
	    drumTextList.Add( m_drumText1 );
	    drumTextList.Add( m_drumText2 );
	    drumTextList.Add( m_drumText3 );
	    drumTextList.Add( m_drumText4 );
	    drumTextList.Add( m_drumText5 );

	    foreach ( var drumText in drumTextList )
	    {
		    // Slots within half a row of the centre stand upright, slots beyond one and a half
		    // rows are hidden, and those in between are tilted about the x axis.
		    if ( drumText.transform.localPosition.y > m_baseDrumPos.y + DRUM_SIZE_Y * 0.5f  
				  || drumText.transform.localPosition.y < m_baseDrumPos.y - DRUM_SIZE_Y * 0.5f) {
			    if ( drumText.transform.localPosition.y > m_baseDrumPos.y + DRUM_SIZE_Y * 1.5f  
					  || drumText.transform.localPosition.y < m_baseDrumPos.y - DRUM_SIZE_Y * 1.5f) {
				    drumText.enabled = false;
			    } else {
				    drumText.enabled = true;
			    
				    if ( drumText.transform.localPosition.y > m_baseDrumPos.y ) {
					    // rate runs from 0 at half a row above the centre to 1 at one and a half
					    // rows, so a slot one row up (base + 48) gets rate 0.5 and a 45° tilt;
					    // slots below tilt by the same amount with the opposite sign.
					    float rate = ( drumText.transform.localPosition.y - ( m_baseDrumPos.y + DRUM_SIZE_Y * 0.5f ) ) / DRUM_SIZE_Y;
					    drumText.transform.localRotation = Quaternion.Euler( rate * 90f, 0f, 0f);
				    } else {
					    float rate = ( m_baseDrumPos.y - DRUM_SIZE_Y * 0.5f - drumText.transform.localPosition.y ) / DRUM_SIZE_Y;
					    drumText.transform.localRotation = Quaternion.Euler( rate * -90f, 0f, 0f);
				    }
			    }
			    
		    } else {
		    	drumText.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f);
		    }
	    }
	}
}
