/*
 * Animates a window open or closed by tweening its local y scale between 0 and 1 over 0.2 seconds
 * with iTween, then calls an optional handler. Open and Close share one handler field: each call
 * replaces it, and whichever tween finishes calls the handler stored at that moment. Start opens
 * the window with no handler.
 */
using UnityEngine;

public class GuildPvNDialog : MonoBehaviour {

	public delegate void OnCompleteDelegate();

	[ SerializeField ]
	private GameObject obj_window = null;

	private OnCompleteDelegate onCompleteDelegate = null;

	void Start() {
		Open( null );
	}
	
	void Update() {
	}

	public void Open( OnCompleteDelegate handle ) {
		onCompleteDelegate = handle;
		obj_window.transform.localScale = new Vector3( 1f, 0f, 1f ); 
		iTween.ScaleTo( obj_window, iTween.Hash(
			"y", 					1, 
			"islocal", 				true, 
			"time", 				0.2f, 
			"oncomplete",			"OnOpenComplete",
			"oncompletetarget",		gameObject
		) );
	}
	
	private void OnOpenComplete() {
		if( onCompleteDelegate != null ) {
			onCompleteDelegate();
		}
	}

	public void Close( OnCompleteDelegate handle ) {
		onCompleteDelegate = handle;
		obj_window.transform.localScale = new Vector3( 1f, 1f, 1f ); 
		iTween.ScaleTo( obj_window, iTween.Hash(
			"y", 					0, 
			"islocal", 				true, 
			"time", 				0.2f, 
			"oncomplete",			"OnCloseComplete",
			"oncompletetarget",		gameObject
		) );
	}
	
	private void OnCloseComplete() {
		if( onCompleteDelegate != null ) {
			onCompleteDelegate();
		}
	}
}
