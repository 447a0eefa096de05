/*
 * Popup that deactivates its children on Start; Open reactivates them, sets the text and tweens
 * the window's x scale from 0 to 1 over scale_time seconds.
 */
using UnityEngine;

public class CardEvolUI : MonoBehaviour
{
	[SerializeField] private GameObject obj_window;
	[SerializeField] private SysFontText text_window;
	/// <summary>
	/// Public so the open duration can be tuned in the inspector.
	/// </summary>
	public float scale_time = 0.25f;

	void Start()
	{
		Utils.DeactivateChildren( gameObject, false );
	}

	public void Open( string text )
	{
		Utils.DeactivateChildren( gameObject, true );

		text_window.Text		= text;

		obj_window.transform.localScale = new Vector3( 0.0f, 1.0f, 1.0f );
		iTween.ScaleTo( obj_window, iTween.Hash( "x", 1,
												"islocal", true,
												"time", scale_time,
												"easetime", iTween.EaseType.linear,
												"oncomplete", "OnWindowOpenComplete",
												"oncompletetarget", gameObject ) );
	}

	void Update()
	{
		
	}

	void OnWindowOpenComplete()
	{

	}
}
