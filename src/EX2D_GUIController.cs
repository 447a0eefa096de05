using System;
using System.Collections.Generic;
using UnityEngine;

public class EX2D_GUIController : EL_Singleton<EX2D_GUIController>
{
	// Major Functions
		/// <summary>
		/// Camera Settings
		/// </summary>
	public Camera GUICamera;
	
		/// <summary>
		/// Layer Mask Settings
		/// </summary>
	public LayerMask GUILayerMask;
	
		/// <summary>
		/// State Setting : Current state
		/// </summary>
	private State currentState = State.Closed;
	
		/// <summary>
		/// State Setting.
		/// </summary>
		/// 0 : Idle, 1 : Opening, 2 : Opened, 3 : Closing, 4 : Closed
	public enum State
	{
		Idle,
		Opening,
		Opened,
		Closing,
		Closed
	};
	
		/// <summary>
		/// Is the controller enabled?
		/// </summary>
	public bool ControllerEnabled = true;
		
		/// <summary>
		/// Enable controller
		/// </summary>
	public bool enable = true;
	
		/// <summary>
		/// Get Controller state setting
		/// </summary>
		/// <returns>
		/// State
		/// </returns>
	public State GetState()
	{
		return currentState;
	}
	private UnityEngine.Camera originalGUICamera;
	
	// Payload Functions
		/// <summary>
		/// Payload parameter
		/// </summary>
	protected UnityEngine.Object payloadObject;

	// EX2D_Button Functions
		/// <summary>
		/// Touch Start position
		/// </summary>
	protected Vector3 mBeginInputPosition;
	
		/// <summary>
		/// Prev Input position
		/// </summary>
	protected Vector3 mPrevInputPosition;

		/// <summary>
		/// Start Button name
		/// </summary>
	protected string mBeginInputButton = null;
        
		/// <summary>
		/// Touch start button address
		/// </summary>
	private EX2D_Button button_bk;
	
		/// <summary>
		/// Swipe support
		/// </summary>
	[SerializeField]
	private EX2D_SwipeController swipe_controller = null;
	
		/// <summary>
		/// Checks FreePlay enable
		/// </summary>
	private bool isFreePlayEnable= false;
	
		/// <summary>
		/// The FreePlay range
		/// </summary>
	public float FreePlayRange = 2.0f;
	
		/// <summary>
		/// <Force Reset> Timer
		/// </summary>
	[SerializeField]
	private float m_ForceResetTimer = 0.0f;
	
		/// <summary>
		/// The phase of the input.
		/// </summary>
	private TouchPhase mInputPhaseOld = TouchPhase.Stationary;
	
		/// <summary>
		/// Touch check old.
		/// </summary>
	private bool isTouchOld = false;	
	
	/// <summary>
	/// List setting
	/// </summary>
	private List<EX2D_Button> back_button_list = new List<EX2D_Button>();
	
	protected override void Initialize()
	{
	}
	
	// Use this for initialization
	void Start () 
	{
        // Create SwipeController
		GameObject obj = new GameObject("SwipeController");
		obj.transform.parent = this.transform;
		swipe_controller = obj.AddComponent<EX2D_SwipeController>();
		
		// Only one touch is tracked; CheckTouch also treats two or more touches as Ended.
		Input.multiTouchEnabled = false;
		originalGUICamera = GUICamera;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(ControllerEnabled == false)
		{
			return;
		}
		
		// Back key is handled before touch so a back press in the same frame acts before any touch
		// callback.
		CheckHardwareButtonTouch();
        
		CheckTouch();
		
		OnUpdateSub();
	}

	protected void CheckTouch()
	{
		if(enable == false) return;
		
        Vector3 pos;
		TouchPhase phase = TouchPhase.Stationary;
		bool touchEnabled = false;

		if(Input.touchCount>0)
		{
			pos = Input.GetTouch(0).position;
            phase = Input.GetTouch(0).phase;
			touchEnabled = true;
			
			if(Input.touchCount>=2)
			{
				// A second finger ends the gesture so the first touch can't finish as a click.
				phase = TouchPhase.Ended;
			}
		}
		else
		{
			pos = Input.mousePosition;
			if(Input.GetMouseButtonDown(0))
			{
				phase = TouchPhase.Began;
				mPrevInputPosition = pos;
			}
			else if(Input.GetMouseButtonUp(0))
			{
				phase = TouchPhase.Ended;
			}
			else if(mPrevInputPosition != pos)	
			{
				phase = TouchPhase.Moved;
			}
            
			touchEnabled = Input.GetMouseButton(0);
			// Mouse released without an Up event seen this frame (for example, focus lost): force
			// Ended so the press never stays stuck.
			if(touchEnabled == false && isTouchOld == true)
			{
				if(mInputPhaseOld == TouchPhase.Began || mInputPhaseOld == TouchPhase.Moved)
				{
					phase = TouchPhase.Ended;
				}
			}
		}
        
	    bool touchMovedEnabledCondition = touchEnabled == true && (phase == TouchPhase.Stationary || phase == TouchPhase.Moved );
	    // Holding still or dragging for 3 seconds while no NotificationManager exists opens the
	    // software-reset dialog. Clearing mBeginInputButton means the eventual release cannot also
	    // fire the held button's callback.
	    bool touchForceResetCondition = touchMovedEnabledCondition == true && ( EL_Singleton<NotificationManager>.GetInstance() == null );
		if(touchForceResetCondition)
		{
			m_ForceResetTimer += Time.deltaTime;
			if ( m_ForceResetTimer >= 3.0f )
			{
                m_ForceResetTimer  = 0.0f;
                InvokeForceResetDialog();
				mBeginInputButton = string.Empty;
			}
		}
		else
	    {
	        m_ForceResetTimer = 0.0f;
	    }
        
		// The raycast at touch start fixes the tracked button (button_bk) for the whole gesture;
		// later moves only test whether the finger is still over it.
		if(phase == TouchPhase.Began)
		{
			mBeginInputPosition = pos;
			mBeginInputButton = string.Empty;
			isFreePlayEnable = true;
			
			// Touch start - Button detection
			Ray ray = GUICamera.ScreenPointToRay(pos);
            
			button_bk = null;
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 1000, GUILayerMask.value))
			{
				button_bk = hit.collider.gameObject.GetComponent<EX2D_Button>();
				if(button_bk != null)
				{
					mBeginInputButton = button_bk.name;
					button_bk.OnPressed(GUICamera.ScreenToWorldPoint(pos));
				}
			}
			// Swipe-Controller initialize
            swipe_controller.OnPressed(pos);
            // CallBack ( origin code )
			OnTouchBegan();
		}
		else if(phase == TouchPhase.Moved)
		{
			// Distance setup
			bool freePlayMoveEnabled = true;
			// Moves are ignored until the finger travels more than FreePlayRange world units from
			// its start point, e.g. more than 2.0 by default. After that, every move counts for
			// the rest of the gesture.
			if(isFreePlayEnable == true)
			{
				Vector3 posBegin = GUICamera.ScreenToWorldPoint(mBeginInputPosition);
				Vector3 posCurrent = GUICamera.ScreenToWorldPoint(pos);
                float distance = Vector2.Distance(posBegin, posCurrent);
	            // Free movement check
                freePlayMoveEnabled = distance > FreePlayRange;
				
                if(freePlayMoveEnabled == true)
				{
                    isFreePlayEnable = false;
				}
			}
			// Execute when sliding
			if(freePlayMoveEnabled == true)
			{
				// Real movement restarts the long-hold reset timer.
				m_ForceResetTimer = 0.0f;
				mPrevInputPosition = pos;
                swipe_controller.OnMoved(pos);
                // CallBack ( origin code )
				OnTouchMoved();
				if(button_bk != null)
				{
					button_bk.OnMoved(GUICamera.ScreenToWorldPoint(pos));
				}
			}
			// Hit detection
			if(button_bk != null)
			{
				Ray rayCurr = GUICamera.ScreenPointToRay(pos);
				RaycastHit hitCurr;
				if (Physics.Raycast(rayCurr, out hitCurr, 1000, GUILayerMask.value))
				{
					if(button_bk.isPressing == true)
					{
						if(button_bk != hitCurr.collider.gameObject.GetComponent<EX2D_Button>())
						{
							button_bk.OnRemoved(pos);
						}
						else
						{
							button_bk.OnOvered(pos);
						}
					}
				}
				else
				{
					button_bk.OnRemoved(pos);
				}
			}
		}
		else if(phase == TouchPhase.Ended)
		{
            // CallBack ( origin code )
			bool isAccept = OnTouchEnded();
            // CallBack ( origin code )
			if(isAccept == true)
			{
                swipe_controller.OnReleased(pos);
				if(button_bk != null)
				{
					button_bk.OnReleased(GUICamera.ScreenToWorldPoint(pos));
				}
				// EX2D_Button - Reset
				button_bk = null;	
				
				Ray ray = GUICamera.ScreenPointToRay(pos);
				RaycastHit hit;
				bool raycastResult = Physics.Raycast(ray, out hit, 1000, GUILayerMask.value);
				if (raycastResult)
				{
					EX2D_Button button = hit.collider.gameObject.GetComponent<EX2D_Button>();
					// A click fires only if the release lands on a button whose name matches the
					// one pressed, and the swipe controller saw no swipe. Buttons are matched by
					// name, so two buttons with the same name count as one.
					if(button != null
					&& button.name == mBeginInputButton
					&& swipe_controller.isMoved() == false)
					{
						button.InvokeCallBack();
					}
				}
			}
		}//end of if(phase == TouchPhase.Ended)

		isTouchOld = touchEnabled;
		mInputPhaseOld = phase;
	}

	private void CheckTransition()
	{
		switch(currentState)
		{
		    case State.Opening: break;
		    case State.Closing: break;

            default: break;
		}//end of switch(currentState)
	}
	
	public virtual void Open(string animationName)
	{
		// Children are reactivated before localized strings are assigned and before any animation
		// runs.
		Utils.DeactivateChildren(this.gameObject, true);
		
		AssignLocalizedStrings();
		
		if (animationName.Equals("None"))
		{
			this.gameObject.transform.localPosition = Vector3.zero;
			currentState = State.Opened;
            ControllerEnabled = true;
            OnOpened();
		}
		else
		    PlayOpenAnimation(animationName);
	}
		
	public virtual void Open(string animationName, UnityEngine.Object payload)
	{
		payloadObject = payload;
		Open(animationName);
	}
	
	public virtual void Close(string animationName)
	{	
		// Closing destroys the payload handed to Open, so callers must not keep using it
		// afterwards.
		if(payloadObject != null)
		{
			GameObject.Destroy(payloadObject);
			payloadObject = null;
		}
		
		if (animationName.Equals("None"))
		{
			currentState = State.Closed;
            ControllerEnabled = false;
            OnClosed();
			Utils.DeactivateChildren(this.gameObject, false);
		}
		else
		    PlayCloseAnimation(animationName);
	}
	
	protected virtual void AssignLocalizedStrings()
	{
	}
	
    protected virtual void PlayOpenAnimation(string animationName)
	{
		currentState = State.Opening;
	}
	
    protected virtual void PlayCloseAnimation(string animationName)
	{
		currentState = State.Closing;
	}
	
    public virtual void OnOpened()
	{
		currentState = State.Opened;
		
		this.gameObject.transform.localPosition = Vector3.zero;
        ControllerEnabled = true;
	}
	
    public virtual void OnClosed()
	{
		currentState = State.Closed;
		
        ControllerEnabled = false;
		Utils.DeactivateChildren(this.gameObject, false);
	}
    
	public virtual void OnButtonPressed( EX2D_Button iButton )
	{
	}
	
	protected virtual void OnUpdateSub()
	{
	}

	/// <summary>
	/// Callback Sample
	/// You can Overwrite the method .
	/// </summary>
	protected virtual bool OnTouchBegan() 
	{
	    return true;
	}

	/// <summary>
	/// Callback Sample
	/// You can Overwrite the method .
	/// </summary>
	protected virtual bool OnTouchMoved() 
	{
	    return true;
	}
	
	/// <summary>
	/// Callback Sample
	/// You can Overwrite the method .
	/// </summary>
	protected virtual bool OnTouchEnded() 
	{
	    return true;
	}

	/// <summary>
	/// Buttons linked to the back key form a stack; the newest registered one is the one the Escape
	/// key invokes. Destroyed entries compare equal to null through the engine's ==, so purging them drops
	/// them (List.Remove(null) would keep them: it compares references).
	/// </summary>
	public void PushBackButton(EX2D_Button back_button)
	{
		back_button_list.RemoveAll(button => button == null);
		back_button_list.Add(back_button);
	}
	
	public void RemoveBackButton(EX2D_Button back_button)
	{
		while(back_button_list.Remove(back_button));
	}
	
	protected virtual void CheckHardwareButtonTouch()
    {
		// The back key is ignored while the master fader is running.
		if(EL_Singleton<FaderManager>.GetInstance() != null && EL_Singleton<FaderManager>.GetInstance().isFade( FaderManager.TYPE.MASTER ) == true)
		{
			return;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape))   
		{
            back_button_list.RemoveAll(button => button == null);
			if(back_button_list.Count > 0)
			{
				Debug.Log("Pressed back button");
				EX2D_Button button = back_button_list[back_button_list.Count-1];
				button.InvokeCallBack();
			}
		}
    }
    
    private void InvokeForceResetDialog()
    {
        // ダイアログ表示
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( (int)DialogManager.TYPE_YESNO,
            GameString.GetString("SYS_SOFTWARE_RESET_TITLE"),
            GameString.GetString("SYS_SOFTWARE_RESET") );
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
            result => {
                if ( result == (int)DialogManager.RESULT_YES ) {
                    // Restore the original GUI camera before the scene change so a temporary
                    // camera set through SetGUICamera doesn't carry over.
                    ResetGUICamera();
                    EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.SOFTWARE_RESET );
                }
            }
        );
    }
    
    public void SetGUICamera(UnityEngine.Camera camera)
    {
    	GUICamera = camera;
    }
    
    public void ResetGUICamera()
    {
    	GUICamera = originalGUICamera;
    }
}
