/*
 * Plays a cat model's animations as a self-chaining loop: each clip is crossfaded, then a
 * coroutine waits about its length and picks the next clip at random. A tap sets a flag that ends
 * the wait early and switches the pick to a reaction clip.
 */
using UnityEngine;
using System.Collections;

public class NekoAnimationController : MonoBehaviour {
	private enum NEKO_ANIM_TYPE {
		LOOP_1 = 0,
		LOOP_2,
		LOOP_3,
		JITOME,
		BIKURI,
		NYAO,
		NYAO2,
		ANIM_MAX
	}
	/// <summary>
	/// Indexed by NEKO_ANIM_TYPE, so the order must match the enum.
	/// </summary>
	private string[] m_animNameTable = {
		"loop01",
		"loop02",
		"loop03",
		"tapac_jito",
		"tapact_bikuri",
		"tapact_nyao",
		"tapact_nyao02"
	};
	private float m_waitCtr;
	private bool  m_onTap;
	// Use this for initialization
	void Start () {
		if(EL_Singleton<NekoManager>.GetInstance().IsModeNeko()) {
			StopCoroutine("selectNextAnim");
			NekoAnimation(NEKO_ANIM_TYPE.LOOP_1);		
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	private void NekoAnimation(NEKO_ANIM_TYPE play_anim)
	{
		if(play_anim == NEKO_ANIM_TYPE.NYAO || play_anim == NEKO_ANIM_TYPE.NYAO2){
			EL_Singleton<SoundManager>.GetInstance().PitchChangePlay(SoundManager.SE.CatVoice1);
		}

		animation.CrossFade(m_animNameTable[(int) play_anim]);
		// Ends the wait one 0.05 s poll step before the clip ends.
		float wait_time = animation.GetClip(m_animNameTable[(int) play_anim]).length - 0.05f;
		StartCoroutine("selectNextAnim", wait_time);
	}
	private IEnumerator selectNextAnim(float time) {
		NEKO_ANIM_TYPE next_anim = NEKO_ANIM_TYPE.LOOP_1;
		m_waitCtr = 0.0f;

		// The wait also ends early if the animation stops playing.
		while(m_waitCtr < time && m_onTap == false && animation.isPlaying == true) {
			yield return new WaitForSeconds(0.05f);
			m_waitCtr += 0.05f;
		}

		if(m_onTap == true) {
			// Integer Range gives 0–99, so the split is 30% NYAO, 30% NYAO2, 30% BIKURI, 10%
			// JITOME.
			int seed = UnityEngine.Random.Range(0, 100);
			if(seed < 30) {
				next_anim = NEKO_ANIM_TYPE.NYAO;
			}
			else if(seed < 60) {
				next_anim = NEKO_ANIM_TYPE.NYAO2;
			}
			else if(seed < 90) {
				next_anim = NEKO_ANIM_TYPE.BIKURI;
			}
			else {
				next_anim = NEKO_ANIM_TYPE.JITOME;
			}
			m_onTap = false;
		}
		else {
			int seed = UnityEngine.Random.Range(0, 100);
			// Split is 40% LOOP_1, 40% LOOP_3, 20% LOOP_2.
			if(seed < 40) {
				next_anim = NEKO_ANIM_TYPE.LOOP_1;
			}
			else if(seed < 80) {
				next_anim = NEKO_ANIM_TYPE.LOOP_3;
			}
			else {
				next_anim = NEKO_ANIM_TYPE.LOOP_2;
			}
		}

		NekoAnimation(next_anim);
	}
	
	private void OnNekoHit(EX2D_Button button)
	{
		if(EL_Singleton<NekoManager>.GetInstance().IsModeNeko()) {
			m_onTap = true;
			Debug.Log("OnNekoHit ^-^");
		}
	}
	
	
	protected void OnEnable()
	{
		// Stops any running chain so re-enabling does not start a second one alongside it.
		StopCoroutine("selectNextAnim");
		if(EL_Singleton<NekoManager>.GetInstance().IsModeNeko()) {
			NekoAnimation(NEKO_ANIM_TYPE.LOOP_1);
		}
	}
}
