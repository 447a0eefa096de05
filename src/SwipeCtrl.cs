/*
 * Turns drag input into a decaying per-axis velocity read through GetAcc. A press zeroes it, each
 * move sets it to the delta since the previous move, clamped per axis to plus or minus MAX_ACC.
 * Update, which runs whether pressed or not, multiplies it by BRAKE_ACC each frame and zeroes any
 * axis whose magnitude falls below MIN_ACC.
 */
using UnityEngine;

public class SwipeCtrl : MonoBehaviour {
	private enum State {
		IDLE,
		PRESS,
	}

	private State m_state = State.IDLE;
	private Vector3 m_pressPos;
	private Vector3 m_movePos;
	private Vector3 m_removePos;
	private Vector3 m_acc;

	[SerializeField] float MAX_ACC = 20f;
	[SerializeField] float MIN_ACC = 1f;
	[SerializeField] float BRAKE_ACC = 0.9f;

	public Vector3 GetAcc() {
		return m_acc;
	}
	
	void OnPressed(Vector3 pos) {
		m_state = State.PRESS;
		m_pressPos = pos;
		m_movePos = m_pressPos;
		m_acc = Vector3.zero;
	}

	void OnMoved(Vector3 pos) {
		if(m_state == State.PRESS) {
			m_acc = pos - m_movePos;
			m_movePos = pos;

			// E.g. a move delta of (35, -5, 0) with MAX_ACC 20 becomes (20, -5, 0).
			if(m_acc.x > MAX_ACC){
				m_acc = new Vector3(MAX_ACC, m_acc.y, m_acc.z);
			}else if(m_acc.x < -MAX_ACC){
				m_acc = new Vector3(-MAX_ACC, m_acc.y, m_acc.z);
			}
			if(m_acc.y > MAX_ACC){
				m_acc = new Vector3(m_acc.x, MAX_ACC, m_acc.z);
			}else if(m_acc.y < -MAX_ACC){
				m_acc = new Vector3(m_acc.x, -MAX_ACC, m_acc.z);
			}
			if(m_acc.z > MAX_ACC){
				m_acc = new Vector3(m_acc.x, m_acc.y,  MAX_ACC);
			}else if(m_acc.z < -MAX_ACC){
				m_acc = new Vector3(m_acc.x, m_acc.y,  -MAX_ACC);
			}

		}
	}

	void OnReleased(Vector3 pos) {
		if(m_state == State.PRESS) {
			m_state = State.IDLE;		

			m_removePos = pos;
		}
	}
	
	void Update() {
		// With the defaults, 20 decays to 18, 16.2 and so on, and drops below 1 (0.94) on the 29th
		// frame, where it is zeroed.
		m_acc *= BRAKE_ACC;

		if(m_acc.x < MIN_ACC && m_acc.x > -MIN_ACC){
			m_acc = new Vector3(0, m_acc.y, m_acc.z);
		}
		if(m_acc.y < MIN_ACC && m_acc.y > -MIN_ACC){
			m_acc = new Vector3(m_acc.x, 0, m_acc.z);
		}
		if(m_acc.z < MIN_ACC && m_acc.z > -MIN_ACC){
			m_acc = new Vector3(m_acc.x, m_acc.y, 0);
		}
	}
}
