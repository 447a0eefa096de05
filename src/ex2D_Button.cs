/*
 * Touch-driven button that turns press, move, leave, re-enter and release events into SendMessage
 * calls on CallBackClass, using the method names set on it. It can also play a scale punch and a
 * flashing colour effect. _isPressing and _isRemoved track whether a press is in progress and
 * whether the pointer has left the button, and OnRemoved and OnOvered use them to switch the flash
 * off and on. InvokeCallBack is the tap action: it plays the optional click sound and sends
 * MethodToInvoke with this button as its argument. The IsMovedPTMake flag lets a touch effect be
 * spawned at most once per 0.03 seconds.
 */
using System;
using System.Collections;
using UnityEngine;

	/// <summary>
	/// UI Button  
	/// </summary>
public class EX2D_Button : MonoBehaviour
{
		/// <summary>
		/// Control Button Enable or disable.
		/// </summary>
	public bool ButtonEnable = true;	
	
	/// <summary>
	/// Reference to your call back script
	/// </summary>
	public GameObject CallBackClass;
	
	/// <summary>
	/// Function to Invoke.
	/// </summary>
	public string MethodToInvoke;
	
	/// <summary>
	/// Execute function when pressed
	/// </summary>
	public string Pressed;
	
	/// <summary>
	/// Execute function when moved
	/// </summary>
	public string Moved;
	
	/// <summary>
	/// Execute function when pressed and removed
	/// </summary>
	public string Removed;
	
	/// <summary>
	/// Execute function when release
	/// </summary>
	public string Released;
	
	/// <summary>
	/// Payload object.
	/// </summary>
	public UnityEngine.Object PayloadObject;
	
	/// <summary>
	/// Name of button
	/// </summary>
	public string AliasName;
	
	/// <summary>
	/// If set it will play a click sound.
	/// </summary>
	public bool UseClickSound; 
	
	/// <summary>
	/// Sound Object.
	/// </summary>
	public SoundManager.SE ClickSoundIndex;
	
	/// <summary>
	/// Blocks repeated touch effects for a short time.
	/// </summary>
	private bool IsMovedPTMake;
	
    #region MemberVariable
	/// <summary>
	/// When true, Start pushes this button onto the controller's back-key stack, so Escape invokes
	/// it while it is the newest entry.
	/// </summary>
	public bool IsLinkedInBackButton = false;
	
    private bool _isPressing = false;
	
	public bool ButtonScaleAction = false;
    private Vector3 in_scale;
    private bool IsPress = false;
	
    public bool ButtonFlashAction = false;
    private bool IsChangeColor = false;
    private Color in_color;
	
	/// <summary>
	/// A non-zero value replaces the rest scale that Start captured, so every scale reset returns
	/// to this value.
	/// </summary>
	public Vector3 FixedButtonInScale = Vector3.zero;
    /// <summary>
    /// Starts true, meaning not pressed over the button. OnPressed clears it and OnRemoved sets it
    /// again.
    /// </summary>
    private bool _isRemoved = true;
    #endregion
    
	// Use this for initialization
	public virtual void Start() 
	{
		if(IsLinkedInBackButton == true)
		{
			EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton(this);
		}
        if ( ButtonScaleAction == true )
        {
            in_scale = gameObject.transform.localScale;
        }
        if ( ButtonFlashAction == true )
        {
            in_color = GetComponent<exSprite>().color;
        }
		
		if(FixedButtonInScale != Vector3.zero)
		{
			in_scale = FixedButtonInScale;	
		}
	}
	
	// Update is called once per frame
	void Update() 
	{
	}

	/// <summary>
	/// Clears the throttle flag after 0.03 seconds so the next press or move can spawn another
	/// effect.
	/// </summary>
	IEnumerator IsMovedPTMakeCheck()
	{
	    yield return new WaitForSeconds(0.03f);
        IsMovedPTMake = false;
	}
	
	public bool isPressing { get { return _isPressing; }}
    public bool isRemoved { get { return _isRemoved;   }}

    public virtual void OnPressed(Vector3 pos)
    {
		// This check comes before the ButtonEnable test, so a disabled button still spawns the
		// touch effect.
		if(IsMovedPTMake == false)
		{
			// Any pending timer started by name is stopped before a new one starts, so only one is
			// running at a time.
			StopCoroutine("IsMovedPTMakeCheck");
			EL_Singleton<ex2dptContainer>.GetInstance().OnPressed_PtOn(pos);		
			IsMovedPTMake = true;
			StartCoroutine("IsMovedPTMakeCheck");
		}
		
		if(ButtonEnable == false) return;
		
        if (CallBackClass != null && Pressed != null && Pressed!= string.Empty)
        {
            CallBackClass.SendMessage(Pressed, pos, SendMessageOptions.DontRequireReceiver);
        }

        // IsPress stops the punch from restarting during a press. ResetScale clears it.
        if ( ButtonScaleAction == true && IsPress == false)
        {
			IsPress = true;
			// Jumps to 110% of the rest scale and then eases back over 0.2 seconds. With a rest
			// scale of 1, it starts at 1.1.
			ExBTNiTweenScale(in_scale.x * 1.1f, in_scale.y * 1.1f, 0.2f);			
        }
		
        if ( ButtonFlashAction == true )
        {
			// The colour is captured on every press, and OnReleased restores this colour.
			in_color = GetComponent<exSprite>().color;
            if ( IsChangeColor == false )
            {
                IsChangeColor = true;
                SetupButtonFlash();
            }
        }

        _isPressing = true;
        _isRemoved = false;
    }

    private void SetupButtonFlash()
    {
	    // GetComponentsInChildren also returns this object's own transform, so the root is
	    // darkened too.
	    foreach(Transform _child in GetComponentsInChildren<Transform>() )
        {
            if ( _child.GetComponent<SysFontText>() != null ) continue;

            exSprite _sprite = _child.GetComponent<exSprite>();
            if(_sprite != null)
            {
                 // Each sprite is darkened to 0.25 grey, which is where the fade loop starts.
                 _sprite.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
            }

            MeshRenderer renderer = _child.GetComponent<MeshRenderer>();
            if (renderer == null) continue;
            if (renderer.materials[0] == null) continue;
            if (renderer.materials[0].shader == null) continue;
            // Renderers that already use the particle additive shader keep it. Every other first
            // material switches to ex2D/Add until SetupDefaultColor swaps it back.
            if (renderer.materials[0].shader.name == "Mobile/Particles/Additive") continue;
	        renderer.materials[0].shader = Shader.Find("ex2D/Add");
        }
	    AlphaChangeFadeOut();
    }
    
	public void OnMoved(Vector3 pos)
	{
		if(IsMovedPTMake == false)
		{
			StopCoroutine("IsMovedPTMakeCheck");
			EL_Singleton<ex2dptContainer>.GetInstance().OnPressed_PtOn2(pos);		
			IsMovedPTMake = true;
			StartCoroutine("IsMovedPTMakeCheck");
		}
		
		if(ButtonEnable == false) return;
		
        if (CallBackClass != null && Moved != null && Moved!= string.Empty)
        {
            CallBackClass.SendMessage(Moved, pos, SendMessageOptions.DontRequireReceiver);
        }
        
		// A slide ends the punch by snapping back to the rest scale.
		ResetScale();
	}
	
    public void OnRemoved( Vector3 pos )
    {
		if(ButtonEnable == false) return;
		
        // The guards let the colours be restored only once each time the pointer leaves during a
        // press.
        if (ButtonFlashAction == true && _isPressing == true && _isRemoved == false)
        {
            SetupDefaultColor();
            _isRemoved = true;
        }

        if (CallBackClass != null && Removed != null && Removed!= string.Empty)
        {
            CallBackClass.SendMessage(Removed, pos, SendMessageOptions.DontRequireReceiver);
        }
	}
	
	public void OnOvered( Vector3 pos )
	{
		if(ButtonEnable == false) return;
		
		// Coming back onto the button while it is still held restarts the flash that OnRemoved
		// stopped.
		if (ButtonFlashAction == true && _isPressing == true && _isRemoved == true)
        {
            SetupButtonFlash();
            _isRemoved = false;
        }
	}

    public virtual void OnReleased( Vector3 pos )
    {
		if(ButtonEnable == false) return;
		
        _isPressing = false;
        _isRemoved = true;

        if (CallBackClass != null && Released != null && Released!= string.Empty)
        {
            CallBackClass.SendMessage(Released, pos, SendMessageOptions.DontRequireReceiver);
        }
        
        ResetScale();
        ResetColor();

        if (ButtonFlashAction == true)
        {
			// Clearing IsChangeColor ends the fade loop at its next step.
			GetComponent<exSprite>().color = in_color;
            IsChangeColor = false;
            SetupDefaultColor();
        }
    }

    private void SetupDefaultColor()
    {
		foreach(Transform _child in GetComponentsInChildren<Transform>())
        {
			// Stops the running colour tweens, so the fade cannot overwrite the restored colours.
			iTween.Stop(_child.gameObject, "col");

			MeshRenderer _mr = _child.GetComponent<MeshRenderer>();
			if(_mr != null)
			{
				if(_mr.materials[0].shader != null && _mr.materials[0].shader.name == "Mobile/Particles/Additive")
				{
					continue;
				}
				// Text sprites get the font shader back, while system text objects are skipped.
				if(_child.GetComponent<exSpriteFont>())
				{
					_mr.materials[0].shader = Shader.Find("ex2D/Alpha Blended Font");
				}
				else
				{
					if(_child.GetComponent<SysFontText>())
					{
						continue;
					}
					
					_mr.materials[0].shader = Shader.Find("ex2D/Alpha Blended");
				}
			}
		}
		
		exSprite[] exSprites = GetComponentsInChildren<exSprite>();
		foreach(exSprite _sprite in exSprites)
		{
			// Every sprite, this object's own included, ends opaque white, and this runs after the
			// in_color restore in OnReleased.
			_sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);		
		}
    }

    /// <summary>
    /// The controller calls this on a release over the same button the press started on, and the
    /// back key calls it as well.
    /// </summary>
    public void InvokeCallBack()
    {
		if(ButtonEnable == false) return;
		
        if (UseClickSound == true)
			EL_Singleton<SoundManager>.GetInstance().Play(ClickSoundIndex);
			
        if (CallBackClass != null && MethodToInvoke != null && MethodToInvoke!= string.Empty)
        {
            CallBackClass.SendMessage(MethodToInvoke, this, SendMessageOptions.DontRequireReceiver);
        }
		
        ResetScale();
        ResetColor();
    }

    private void ResetScale()
    {
        if ( ButtonScaleAction == true )
        {
            gameObject.transform.localScale = in_scale;
            IsPress = false;
        }
    }

	/// <summary>
	/// The scale is set at once, then tweened to in_scale, and z always stays at in_scale.z.
	/// </summary>
	void ExBTNiTweenScale(float in_y = 0, float in_x = 0, float in_time = 0)
	{
	    transform.localScale = new Vector3(in_x, in_y, in_scale.z);
        iTween.ScaleTo(gameObject, iTween.Hash("scale", in_scale,"time", in_time, "easeType", iTween.EaseType.easeInQuint, "oncomplete", "ExBTNiTweenScale_CompleteHandler",
			"oncompleteparams", in_time, "oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Snaps exactly to the rest scale and clears IsPress when the tween finishes.
	/// </summary>
	void ExBTNiTweenScale_CompleteHandler()
	{
		Debug.Log("|----ExBTNiTweenScale_CompleteHandler----|");
        ResetScale();
        ResetColor();
	}
	
    /// <summary>
    /// This and AlphaChangeFadeIn call each other, moving between black and 0.25 grey every 0.5
    /// seconds while IsChangeColor stays true.
    /// </summary>
    void AlphaChangeFadeOut()
    {
		if(IsChangeColor == true)
		{
        	iTween.ColorTo(gameObject, iTween.Hash("name","fade","color", new Color(0,0,0,1),
        		"time", 0.5f,"oncomplete","AlphaChangeFadeIn"));
		}
		else
		{
			ResetColor();
		}
    }
   
    void AlphaChangeFadeIn()
    {
		if(IsChangeColor == true)
		{
	        iTween.ColorTo(gameObject, iTween.Hash("name","fade","color", new Color(0.25f,0.25f,0.25f,1),
	        	"time", 0.5f,"oncomplete","AlphaChangeFadeOut"));
		}
		else
		{
			ResetColor();
		}
    }
   
    private void ResetColor()
    {
        if ( ButtonFlashAction == true )
        {
            GetComponent<exSprite>().color = in_color;
        }
    }
   
	/// <summary>
	/// Changes only the alpha and keeps the current RGB, then commits the change to the sprite.
	/// </summary>
	void UpdateFader(float param) 
	{		
		GetComponent<exSprite>().color = new Color( GetComponent<exSprite>().color.r, 
													GetComponent<exSprite>().color.g, 
													GetComponent<exSprite>().color.b, 
													param);
		GetComponent<exSprite>().Commit();
	}	
}
