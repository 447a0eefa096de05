/*
 * Shows a modal review prompt under the GUI manager and reports the player's choice to a close
 * handler. Open grows the window vertically, and the three buttons are enabled only once that
 * tween completes. A button press in WAIT or INIT closes with a result code. The close tween then
 * destroys the dialog, calls the handler once with that code and re-enables swipe input. OK and No
 * record the review on the player status and save it, while Later only closes.
 */
using UnityEngine;

public class ReviewDialog : MonoBehaviour {
	private const int STATE_INIT  = 0;
	private const int STATE_OPEN  = 1;
	private const int STATE_CLOSE = 2;
	private const int STATE_WAIT  = 3;

	public const int RESULT_OK    = 0;
	public const int RESULT_LATER = 1;
	public const int RESULT_NO    = 2;

	[SerializeField] private GameObject window;
	[SerializeField] private GameObject buttonLater;
	[SerializeField] private GameObject buttonNo;
	[SerializeField] private GameObject buttonOK;
	[SerializeField] private SysFontText textTitle;
	[SerializeField] private SysFontText textMsg;

	private System.Action<int> m_OnCloseCompleteHandle = null;

	/// <summary>
	/// Button handlers act only in WAIT or INIT, so presses during the open or close tween are
	/// ignored and a second press cannot close twice.
	/// </summary>
	private int state = STATE_INIT;
	private int result;

	void Awake(){
		gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;

		gameObject.transform.localPosition = new Vector3(0f, 0f, -570f);

		textTitle.Text = GameString.GetString("REVIEW_TITLE");
		textMsg.Text = GameString.GetString("REVIEW_MSG");
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Open(){
		ChangeState(STATE_OPEN);

		// Y scale starts at 0 so the window grows from a flat line to full height over 0.3s;
		// iTween then sends OnOpenComplete by name to this object.
		window.transform.localScale = new Vector3(1f, 0f, 1f);
		iTween.ScaleTo(window, iTween.Hash(
			"y", 1f, "islocal", true,
			"easetype", iTween.EaseType.easeInOutQuad, "time", 0.3f,
			"oncomplete", "OnOpenComplete", "oncompletetarget", this.gameObject
		));

		// Swipe input stays disabled while the dialog is shown and is turned back on in
		// OnCloseComplete.
		EX2D_SwipeController.SetEnable(false, this.gameObject);
	}
	private void OnOpenComplete(){
		ChangeState(STATE_WAIT);
	}

	public void SetOnCloseCompleteDelegate(System.Action<int> handle){
		m_OnCloseCompleteHandle = handle;
	}

	public void Close(int _result){
		ChangeState(STATE_CLOSE);
		// Kept so OnCloseComplete can hand it to the handler after the shrink tween finishes.
		result = _result;

		iTween.ScaleTo(window, iTween.Hash("scale", Vector3.zero, "islocal", true,
		                                   "time", 0.2f,
		                                   "oncomplete", "OnCloseComplete", "oncompletetarget", this.gameObject
		                                   ));
	}
	private void OnCloseComplete(){
		// Unity defers Destroy to the end of the frame, so the handler call and swipe re-enable
		// below still run.
		Destroy(this.gameObject);

		if(m_OnCloseCompleteHandle != null){
			m_OnCloseCompleteHandle(result);
			m_OnCloseCompleteHandle = null;
		}

		EX2D_SwipeController.SetEnable(true, this.gameObject);
	}
	/// <summary>
	/// Destroys at once, with no tween and no handler call.
	/// </summary>
	public void ForceClose(){
		GameObject.Destroy(this.gameObject);
	}

	private void OnLaterButtonPressed(EX2D_Button button){
		if(state == STATE_WAIT || state == STATE_INIT){
			Close (RESULT_LATER);
		}
	}

	private void OnOKButtonPressed(EX2D_Button button){
		if(state == STATE_WAIT || state == STATE_INIT){
			Close (RESULT_OK);
			// Later does not set this flag; OK and No both do.
			EL_Singleton<PlayersStatus>.GetInstance().isReview = true;
			EL_Singleton<PlayersStatus>.GetInstance ().SaveAllPlayerStatus(false);
		}
	}

	private void OnNoButtonPressed(EX2D_Button button){
		if(state == STATE_WAIT || state == STATE_INIT){
			Close (RESULT_NO);	
			EL_Singleton<PlayersStatus>.GetInstance().isReview = true;
			EL_Singleton<PlayersStatus>.GetInstance ().SaveAllPlayerStatus(false);	
		}
	}

	/* State遷移 */
	private void ChangeState(int _state){
		state = _state;
		// All three buttons are enabled only in WAIT; every other state disables them.
		switch(state){
		case STATE_WAIT:
			buttonLater.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonNo.GetComponent<EX2D_Button>().ButtonEnable = true;
			buttonOK.GetComponent<EX2D_Button>().ButtonEnable = true;
			break;
		default:
			buttonLater.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
			buttonOK.GetComponent<EX2D_Button>().ButtonEnable = false;
			break;
		}
	}

}
