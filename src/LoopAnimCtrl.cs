/*
 * Replays a named sprite animation on a fixed period: after m_startTime seconds it plays
 * m_animName, then plays it again every period forever.
 */
using UnityEngine;
using System.Collections;

public class LoopAnimCtrl : MonoBehaviour {

	[SerializeField]
		private exSpriteAnimation m_anim;

	[SerializeField]
		private string m_animName;
	
	public float m_startTime;
	public float m_perTime = 3.0f;

	public void setStartTime(float time)
	{
		m_startTime = time;
	}

	public void setPerTime(float time)
	{
		m_perTime = time;
	}
	
	// Use this for initialization
	void Start () {
		// Both settings count only if set before Start: the period is passed by value here, and
		// m_startTime is read as soon as the coroutine begins.
		StartCoroutine("animationCtrl" , m_perTime);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator animationCtrl(float time)
	{
		yield return new WaitForSeconds(m_startTime);
		
		while(true)
		{
			m_anim.Play(m_animName);
			yield return new WaitForSeconds(time);
		}
	}
}
