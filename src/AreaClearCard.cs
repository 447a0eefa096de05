/*
 * Shows the area-clear reward card with a staged entrance and exit. Open sets the card texture and
 * the two window texts, hides the particles and the window, and starts one iTween value tween per
 * element. Each tween only serves as a delay timer, and its completion handler reveals and
 * animates that element. A separate 3-second tween on this object reports open completion through
 * the stored callback. Close plays the card's "out" clip, shrinks the window back to zero width
 * and, after a 1-second timer, invokes the close callback.
 */
using UnityEngine;

/// <summary>
/// エリアクリアカード表示＆演出スクリプト
/// </summary>
public class AreaClearCard : MonoBehaviour {
	// Types
	public enum STATE {
		STANDBY,
		OPEN,
		CLOSE,
	}
	public delegate void OnCompleteDelegate();
	
	// Parameters
	[SerializeField] GameObject card;
	[SerializeField] GameObject particle_upper;
	[SerializeField] GameObject particle_lower;
	[SerializeField] GameObject particle_center;
	[SerializeField] GameObject window_obj;
	[SerializeField] SysFontText window_text_upper;
	[SerializeField] SysFontText window_text_lower;
	/// <summary>
	/// When true, Start calls Open by itself with no area data and no completion callback.
	/// </summary>
	public bool		isAutoOpen				= true;
	/// <summary>
	/// particle_ul_delay is the wait shared by the upper and lower particles before they appear,
	/// and particle_ul_time is the length of their shared sweep.
	/// </summary>
	public float	particle_ul_delay;
	public float	particle_ul_time;
	public float	particle_center_delay;
	public float	particle_center_time;
	/// <summary>
	/// window_time sets the length of both the scale-in here and the scale-out in Close.
	/// </summary>
	public float	window_delay;
	public float	window_time;
	
	// Internal data
	OnCompleteDelegate onOpenCompleteDelegate;	// callback
	OnCompleteDelegate onCloseCompleteDelegate;	// callback
	
	STATE state = STATE.STANDBY;


	void  Start()
	{
		// Auto start
		if( isAutoOpen )
		{
			Open( null, null );
		}
	}
	
	void  Update()
	{
	}

	public void  Open (AreaData area_data, OnCompleteDelegate handle = null)
	{
		state = STATE.OPEN;
		onOpenCompleteDelegate = handle;
		
		// Set card
		card.renderer.materials[0].mainTexture = area_data.rewardCard.middleTexture;
		// Play 
		card.animation.clip = card.animation.GetClip("in");
		card.animation.Play();
		
		// Window
		window_text_upper.Text = string.Format( GameString.GetString( "AREA_CLEAR_BONUS" ), area_data.id );
		string card_name = area_data.rewardCard.name;
		string card_get  = GameString.GetString( "CARD_GET" );
		window_text_lower.Text = string.Format( card_get, card_name );
		
		// Upper particle
		particle_upper.renderer.enabled = false;
		// The tween runs on the particle object, but oncompletetarget routes its completion
		// message back to this object. After particle_ul_delay seconds,
		// OnPartcleUpperDelayComplete fires here.
		iTween.ValueTo( particle_upper, iTween.Hash( 
		"from",		0,
		"to",		1,
		"time",		particle_ul_delay,
		"onupdate",	"dummy",
		"oncomplete",	"OnPartcleUpperDelayComplete",
		"oncompletetarget",	gameObject
		));
		// Lower particle
		particle_lower.renderer.enabled = false;
		// Uses the same particle_ul_delay as the upper particle, so the two sweeps start together.
		iTween.ValueTo( particle_lower, iTween.Hash( 
		"from",			0,
		"to",			1,
		"time",			particle_ul_delay,
		"onupdate",		"dummy",
		"oncomplete",	"OnPartcleLowerDelayComplete",
		"oncompletetarget",	gameObject
		));
		// Center particle
		particle_center.renderer.enabled = false;
		iTween.ValueTo( particle_center, iTween.Hash( 
		"from",			0,
		"to",			1,
		"time",			particle_center_delay,
		"onupdate",		"dummy",
		"oncomplete",	"OnPartcleCenterDelayComplete",
		"oncompletetarget",	gameObject
		));
		// Window
		window_obj.renderer.enabled   = false;
		window_text_upper.renderer.enabled = false;
		window_text_lower.renderer.enabled = false;
		iTween.ValueTo( window_obj, iTween.Hash( 
		"from",			0,
		"to",			1,
		"time",			window_delay,
		"onupdate",		"dummy",
		"oncomplete",	"OnWindowDelayComplete",
		"oncompletetarget",	gameObject
		));
		
		// The tween runs on this object, so no oncompletetarget is needed. OnOpenComplete fires
		// after a fixed 3 seconds, whatever the element delays are.
		iTween.ValueTo( gameObject, iTween.Hash( 
		"from",			0,
		"to",			1,
		"time",			3.0f,
		"onupdate",		"dummy",
		"oncomplete",	"OnOpenComplete"
		));
	}
	void OnOpenComplete()
	{
		if( onOpenCompleteDelegate != null ) {
			onOpenCompleteDelegate();
		} 
	}
	void OnPartcleUpperDelayComplete()
	{
		particle_upper.renderer.enabled = true;	
		// Moves to the mirror of the current local x over particle_ul_time at a constant speed.
		// For example, a particle at x = -200 sweeps to x = 200.
		iTween.MoveTo( particle_upper, iTween.Hash( 
		"x",			particle_upper.transform.localPosition.x * -1.0f,
		"time",			particle_ul_time,
		"islocal",		true,
		"easetype",		iTween.EaseType.linear,
		"oncomplete",	"OnPartcleUpperiTweenComplete",
		"oncompletetarget",	gameObject
		));
	}
	void OnPartcleLowerDelayComplete()
	{
		particle_lower.renderer.enabled = true;		
		iTween.MoveTo( particle_lower, iTween.Hash( 
		"x",			particle_lower.transform.localPosition.x * -1.0f,
		"time",			particle_ul_time,
		"islocal",		true,
		"easetype",		iTween.EaseType.linear,
		"oncomplete",	"OnPartcleLoweriTweenComplete",
		"oncompletetarget",	gameObject
		));
	}
	void OnPartcleCenterDelayComplete()
	{
		particle_center.renderer.enabled = true;		
		// The center particle does not move. This tween only times particle_center_time before its
		// completion handler runs.
		iTween.ValueTo( particle_center, iTween.Hash( 
		"from",				0,
		"to",				1,
		"time",				particle_center_time,
		"onupdate",			"dummy",
		"oncomplete",		"OnPartcleCenteriTweenComplete",
		"oncompletetarget",	gameObject
		));
	}
	void OnWindowDelayComplete()
	{
		window_obj.renderer.enabled   = true;
		window_text_upper.renderer.enabled = true;
		window_text_lower.renderer.enabled = true;
		// Collapsing x to 0 first makes the window widen out from a vertical line to full width.
		window_obj.transform.localScale = new Vector3( 0.0f, 1.0f, 1.0f );
		iTween.ScaleTo( window_obj, iTween.Hash( 
		"x",			1,
		"time",			window_time,
		"islocal",		true,
		"easetype",		iTween.EaseType.linear
		));
	}
	void OnPartcleUpperiTweenComplete()
	{
		// Called once the upper sweep has finished.
		Utils.DeactivateChildren( particle_upper, false );
	}
	void OnPartcleLoweriTweenComplete()
	{
		Utils.DeactivateChildren( particle_lower, false );
	}
	void OnPartcleCenteriTweenComplete()
	{
		Utils.DeactivateChildren( particle_center, false );
	}
	
	public void  Close (OnCompleteDelegate handle = null)
	{
		// A second Close before the next Open returns without replaying the animations or
		// replacing the callback.
		if( state == STATE.CLOSE ) { return; }
		state = STATE.CLOSE;
		
		onCloseCompleteDelegate = handle;
		
		// Play 
		card.animation.clip = card.animation.GetClip("out");
		card.animation.Play();
		
		// Window
		window_obj.transform.localScale = Vector3.one;
		iTween.ScaleTo( window_obj, iTween.Hash( 
		"x",			0,
		"time",			window_time,
		"islocal",		true,
		"easetype",		iTween.EaseType.linear
		));
		
		// A fixed 1-second timer, independent of window_time, before OnCloseComplete is called.
		iTween.ValueTo( gameObject, iTween.Hash( 
		"from",			0,
		"to",			1,
		"time",			1.0f,
		"onupdate",		"dummy",
		"oncomplete",	"OnCloseComplete"
		));
	}
	void OnCloseComplete()
	{
		if( onCloseCompleteDelegate != null ) {
			onCloseCompleteDelegate();
		} 
	}
}
