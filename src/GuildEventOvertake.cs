/*
 * Plays a rank-overtake effect through a small state machine. initialize sets the displayed rank
 * and enters APPEAR. Update then dispatches each frame to the step for the current state, and
 * m_rno lets each step start its tweens only on its first frame. iTween callbacks and a coroutine
 * move the state forward: appearComplete sets WAIT, the 2.2 s waitEffect coroutine sets DISAPPEAR,
 * and disappearComplete sets END, which callers can poll through isEnd.
 */
using UnityEngine;
using System.Collections;

public class GuildEventOvertake : MonoBehaviour {
	private  enum State {
		STATE_IDLE,
		STATE_APPEAR,
		STATE_WAIT,
		STATE_DISAPPEAR,
		STATE_END,
		STATE_MAX,
	};

	[SerializeField] private GameObject m_bg;
	[SerializeField] private GameObject m_rankText;
	[SerializeField] private GuildEventRankCtrl m_rank;
	[SerializeField] private GameObject m_circle;
	[SerializeField] private GameObject m_flactal;

	private State m_state;
	/// <summary>
	/// Sub-step counter. It goes from 0 to 1 once a step has started its tweens and is reset to 0
	/// on each state change.
	/// </summary>
	private int m_rno;

	public bool isEnd() {
		return m_state == State.STATE_END;
	}

	void Awake() {
	}

	// Use this for initialization
	void Start () {
	}

	public void initialize(int val) {
		m_rno = 0;
		m_rank.initialize(val, GuildEventRankCtrl.Align.ALIGN_CENTER, 1.0f);
		m_rank.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);

		m_state = State.STATE_APPEAR;
	}

	// Update is called once per frame
	void Update () {
		switch(m_state) {
		case State.STATE_APPEAR:
			appear ();
			break;
		case State.STATE_WAIT:
			wait();
			break;
		case State.STATE_DISAPPEAR:
			disappear();
		break;
		default:
		break;
		}
	}

	private void appear() {
		switch(m_rno) {
		case 0:
			// The circle's 120 s spin far outlasts the rest of the sequence; disappear shrinks the
			// circle to zero.
			iTween.RotateAdd(m_circle.gameObject, iTween.Hash("y", -360.0f, "time", 120.0f));
			iTween.ScaleTo(m_bg.gameObject, iTween.Hash("x", 2.4f, "y", 2.4f, "z", 2.4f, "time", 1.3f,
			                                            "oncomplete", "appearRankText", "oncompletetarget", this.gameObject));
			iTween.ScaleTo(m_rank.gameObject, iTween.Hash("x", 1.1f, "y", 1.5f,
			                                              "time", 1.4f));
			// This 1.4 s spin is the tween whose completion moves to WAIT; the background's
			// appearRankText callback does nothing.
			iTween.RotateAdd(m_rank.gameObject, iTween.Hash("z", 720.0f, "time", 1.4f,
				"oncomplete", "appearComplete", "oncompletetarget", this.gameObject));
			iTween.MoveTo(m_rankText.gameObject, iTween.Hash("x", 0.0f, "time", 0.5f));
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.LevelUp);
			m_rno++;
		break;
		case 1:
		default:
		break;
		}
	}

	private void wait() {
		switch(m_rno) {
		case 0:
			StartCoroutine("waitEffect", 2.2f);
			m_rno++;
		break;
		case 1:
		default:
		break;
		}
	}

	private void disappear() {
		switch(m_rno) {
		case 0:
			iTween.ScaleTo(m_rank.gameObject, iTween.Hash("x", 0.0f, "y", 0.0f,
				"time", 0.4f));
			iTween.ScaleTo(m_rankText.gameObject, iTween.Hash("x", 0.0f, "y", 0.0f,
				"time", 0.4f));
			iTween.ScaleTo(m_circle.gameObject, iTween.Hash("x", 0.0f, "y", 0.0f, "z", 0.0f,
				"time", 0.4f));
			// All four tweens last 0.4 s; the fractal's completion sets END.
			iTween.ScaleTo(m_flactal.gameObject, iTween.Hash("y", 0.0f, "time", 0.4f, 
				"oncomplete", "disappearComplete", "oncompletetarget", this.gameObject));
			m_rno++;
		break;
		case 1:
		default:
		break;
		}
	}

	private void appearRankText() {
	}

	private IEnumerator waitEffect(float time) {
		yield return new WaitForSeconds(time);
		m_state = State.STATE_DISAPPEAR;
		m_rno = 0;
	}

	private void appearComplete() {
		m_state = State.STATE_WAIT;
		m_rno = 0;
	}

	private void disappearComplete() {
		m_state = State.STATE_END;
	}
}
