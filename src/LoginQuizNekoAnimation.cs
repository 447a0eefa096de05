/*
 * Animates a cat with two independent loops: a tail clip that restarts whenever it ends, and a
 * body chain where each played clip schedules a randomly chosen next one. The body chain starts
 * with the first external call to Play, and touches steer which clip it chooses next. Coroutines
 * are started and stopped by name, which is what allows Play to cancel the pending choice.
 */
using UnityEngine;
using System.Collections;

public class LoginQuizNekoAnimation : MonoBehaviour {
	public enum NEKO_ANIM_TYPE : int
	{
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
	/// Indexed by the enum's int value, so the order must match the enum; ANIM_MAX has no entry.
	/// </summary>
	private readonly string[] m_animNameTable = 
	{
		"loop01",
		"loop02",
		"loop03",
		"tapac_jito",
		"tapact_bikuri",
		"tapact_nyao",
		"tapact_nyao02"
	};

	[SerializeField]
	private Animation m_tail = null;

	/// <summary>
	/// Set by a touch and consumed by the next choice in selectNextAnim.
	/// </summary>
	private bool m_onTouch = false;

	private void Start() {
		StartCoroutine( "AnimateTail");
	}

	public void Play( NEKO_ANIM_TYPE type)
	{
		// Cancels any pending choice so that only one scheduled follow-up exists.
		StopCoroutine( "selectNextAnim");

		switch( type )
		{
		case NEKO_ANIM_TYPE.NYAO:
			EL_Singleton<SoundManager>.GetInstance().PitchChangePlay( SoundManager.SE.CatVoice1 );
			break;
		case NEKO_ANIM_TYPE.NYAO2:
			EL_Singleton<SoundManager>.GetInstance().PitchChangePlay( SoundManager.SE.CatVoice1 );
			break;
		}

		animation.CrossFade( m_animNameTable[ (int)type]);
		// The next choice fires 0.05 s before the clip ends; a 1.0 s clip schedules it after 0.95
		// s.
		float time = animation.GetClip( m_animNameTable[ (int)type]).length - 0.05f;
		StartCoroutine( "selectNextAnim", time);
	}

	private IEnumerator AnimateTail()
	{
		m_tail.CrossFade( "loop01");
		while( m_tail.isPlaying )
		{
			yield return null;
		}
		// Starts a new copy of itself instead of looping, so the tail replays forever.
		StartCoroutine( "AnimateTail");
	}

	private IEnumerator selectNextAnim( float time)
	{
		NEKO_ANIM_TYPE nextAnim = NEKO_ANIM_TYPE.LOOP_1;
		float step = 0.05f;
		float margin = 0.0f;
		// 時間を消費
		while ( margin < time && !m_onTouch && animation.isPlaying) {
			yield return new WaitForSeconds( step);
			margin += step;
		}
		// タッチ判定
		if ( m_onTouch) {
			// Random.Range with int arguments returns 0..99, so the touch reactions are 30% NYAO,
			// 30% NYAO2, 30% BIKURI and 10% JITOME.
			int seed = Random.Range( 0, 100);
			if ( seed < 30 ) {
				nextAnim = NEKO_ANIM_TYPE.NYAO;
			}
			else if ( seed < 60 ) {
				nextAnim = NEKO_ANIM_TYPE.NYAO2;
			}
			else if ( seed < 90 ) {
				nextAnim = NEKO_ANIM_TYPE.BIKURI;
			}
			else {
				nextAnim = NEKO_ANIM_TYPE.JITOME;
			}
			m_onTouch = false;
		}
		else {
			// Idle picks are 40% LOOP_1, 40% LOOP_3 and 20% LOOP_2.
			int seed = Random.Range( 0, 100);
			if ( seed < 40 ) {
				nextAnim = NEKO_ANIM_TYPE.LOOP_1;
			}
			else if ( seed < 80 ) {
				nextAnim = NEKO_ANIM_TYPE.LOOP_3;
			}
			else {
				nextAnim = NEKO_ANIM_TYPE.LOOP_2;
			}
		}
		Play( nextAnim);
	}

	void OnTouch( EX2D_Button btn)
	{
		m_onTouch = true;
	}
}
