/*
 * Plays the cat's tail loop only in cat mode. Each cycle cross-fades to "loop01" and starts a
 * half-second iTween whose completion calls PlayTailAnimationSelecter, which starts the next
 * cycle, so the loop restarts about every 0.5 seconds.
 */
using UnityEngine;

public class NekoTailAnimationController : MonoBehaviour {
	private enum NEKO_ANIM_TYPE {
		NONE = 0,
		LOOP_1,
		LOOP_2
	}
	
	private int NekoTailAnimationType;
	
	// Use this for initialization
	void Start () {

		if(EL_Singleton<NekoManager>.GetInstance().IsModeNeko()){
			NekoTailAnimationType = (int) NEKO_ANIM_TYPE.LOOP_1;
			NekoTailAnimation(NekoTailAnimationType);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	private void NekoTailAnimation(int play_anim)
	{
			// The switch reads the field, not play_anim, so callers set NekoTailAnimationType
			// before calling.
			switch(NekoTailAnimationType){
			case (int) NEKO_ANIM_TYPE.LOOP_1:
				animation.CrossFade("loop01");
			break;
			}
			iTween.ValueTo(gameObject, iTween.Hash("from"				, (float)0			,
								      			   "to"					, (float)1			,
								       			   "time"				, 0.5f				,
								       			   "onupdate"			, "NekoTailParamUpdate"	,
								  				   "easeType"			, iTween.EaseType.easeOutCirc,
								   				   "oncomplete"			, "PlayTailAnimationSelecter",
								   				   "oncompletetarget"	, gameObject
								  ) 
			);
	}
	
	private void NekoTailParamUpdate(float param)
	{
	}
	
	private void PlayTailAnimationSelecter()
	{
		NekoTailAnimationType = (int) NEKO_ANIM_TYPE.LOOP_1;
		NekoTailAnimation(NekoTailAnimationType);
	}
}
