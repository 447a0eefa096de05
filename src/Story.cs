/*
 * Plays a story sequence of child tweens and sprite fades. Start stops them all, Update starts
 * them once the master fade ends, and an OK press first skips to the final look and then closes.
 * State moves through INIT, EXEC, WAIT and EXIT. OnTextComplete also moves EXEC to WAIT, so a
 * single press then closes. Close destroys the object and calls the handler given to Open.
 */
using UnityEngine;

public class Story : MonoBehaviour {
	public delegate void OnCloseCompleteDelegate();

	[SerializeField]
	public enum STATE {
		INIT,
		EXEC,
		WAIT,
		EXIT,
	}

	[SerializeField]
	private System.Collections.Generic.List<GameObject> obj_texts = null;

	private STATE state;

	private OnCloseCompleteDelegate onCloseCompleteDelegate;

	// -------------------------------------------------- //
	// MonoBehaviour
	// -------------------------------------------------- //
	void Start () {
		// Auto-play is turned off here so nothing animates under the fade; Update plays everything
		// later.
		SimpleITween[] si_tweens = GetComponentsInChildren<SimpleITween>();
		foreach ( SimpleITween si_tween in si_tweens ) {
			si_tween.isAutoPlay = false;
			si_tween.Stop();
		}

		SimpleExSpriteAlpha[] si_eximage_alphas = GetComponentsInChildren<SimpleExSpriteAlpha>();
		foreach ( SimpleExSpriteAlpha si_eximage_alpha in si_eximage_alphas ) {
			si_eximage_alpha.isAutoPlay = false;
			si_eximage_alpha.Stop();
		}
	}

	// -------------------------------------------------- //
	// MonoBehaviour
	// -------------------------------------------------- //
	void Update () {
		switch ( state ) {
			case STATE.INIT: {
				if ( EL_Singleton<FaderManager>.GetInstance().isFading( FaderManager.TYPE.MASTER )==true ) {
					break;
				}
				SimpleITween[] si_tweens = GetComponentsInChildren<SimpleITween>();
				foreach ( SimpleITween si_tween in si_tweens ) {
					si_tween.Play();
				}

				SimpleExSpriteAlpha[] si_eximage_alphas = GetComponentsInChildren<SimpleExSpriteAlpha>();
				foreach ( SimpleExSpriteAlpha si_eximage_alpha in si_eximage_alphas ) {
					si_eximage_alpha.Play();
				}

				// Set after starting playback so the INIT branch runs only once.
				state = STATE.EXEC;
			}
			break;
		}
	}

	// -------------------------------------------------- //
	// publicメソッド
	// -------------------------------------------------- //
	public void Open( OnCloseCompleteDelegate handle = null ) {
		onCloseCompleteDelegate = handle;
	}

	// -------------------------------------------------- //
	// publicメソッド
	// -------------------------------------------------- //
	public void Close() {
		Destroy( gameObject );
		if ( onCloseCompleteDelegate != null ) {
			onCloseCompleteDelegate.Invoke();
		}
	}
	
	private void Skip() {
		SimpleITween[] si_tweens = GetComponentsInChildren<SimpleITween>();
		foreach ( SimpleITween si_tween in si_tweens ) {
			si_tween.Stop();
		}

		SimpleExSpriteAlpha[] si_image_alphas = GetComponentsInChildren<SimpleExSpriteAlpha>();
		foreach ( SimpleExSpriteAlpha si_image_alpha in si_image_alphas ) {
			si_image_alpha.Stop();
		}

		// After stopping the animations, every child sprite is forced to scale one and white, so
		// everything is shown at full size and colour at once.
		exSprite[] images = GetComponentsInChildren<exSprite>();
		foreach ( exSprite image in images ) {
			image.gameObject.transform.localScale = Vector3.one;
			image.color = Color.white;
		}
	}

	private void OnPressedOK( EX2D_Button button ) {
		// Presses in INIT or EXIT are ignored, so the story can't be closed before it starts or
		// closed twice.
		switch ( state ) {
		case STATE.EXEC:
			state = STATE.WAIT;
			Skip();
			break;

		case STATE.WAIT:
			state = STATE.EXIT;
			Close();
			break;
		}
	}
	
	private void OnTextComplete() {
		// Text completion only matters during EXEC; after a skip or close it is ignored.
		if ( state != STATE.EXEC ) {
			return;
		}

		state = STATE.WAIT;
	}
}
