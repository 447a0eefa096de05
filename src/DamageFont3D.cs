/*
 * Plays the same rise-then-fade damage number as DamageFont, but always in the world-space style
 * and started from Start. The object moves to local y 1.0 over 0.5 s while it grows from a wide
 * flat shape to scale. CompleteHandler1 then squashes it, swaps to addShader if one is set, and
 * runs a 0.3 s fade through UpdateHandler2, after which CompleteHandler2 destroys it.
 */
using UnityEngine;

public class DamageFont3D : MonoBehaviour
{
	private GameObject[] Plus = new GameObject[3];
	public Vector3 scale = Vector3.one;
	
	private Color topColor = Color.white;
	private Color botColor = Color.white;
	private Color outLineColor = Color.black;
	private bool isStarted;
	
	exSpriteFont spriteFont;
	Material mat;
	
	public Shader addShader;
	
	void Awake()
	{
    	this.spriteFont = this.gameObject.GetComponent<exSpriteFont>();
		this.topColor = spriteFont.topColor;
        this.botColor = spriteFont.botColor;
		this.outLineColor = spriteFont.outlineColor;
		var ren = this.GetComponent<MeshRenderer>();
		mat = ren.materials[0];
	}
	
	public void SetupColor(Color btm)
	{
		botColor = btm;
		spriteFont.botColor = botColor;
	}
	
	public void SetNumber(int num) 
	{ 
		spriteFont.text = num.ToString();
		spriteFont.Commit();
	}
	
	void Start()
	{
		this.isStarted = true;
        // With isLocal set, the y value is the target local height of 1.0, not an offset from the
        // current height as in DamageFont.
        iTween.MoveTo(this.gameObject, iTween.Hash( "y", 1.0f, "time", 0.5f, "oncomplete", "CompleteHandler1", "easeType", iTween.EaseType.easeOutQuad ,"isLocal",true));
		iTween.ScaleTo(this.gameObject, iTween.Hash("scale", this.scale, "time", 0.2f, "easeType", iTween.EaseType.easeOutQuad));
		// Set right after the tweens are queued, so the growth starts from this wide, zero-height
		// shape.
		this.transform.localScale = new Vector3(this.scale.x * 4.0f, 0.0f, this.scale.z);
	}
	
	void CompleteHandler1()
	{
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.3f, "onupdate", "UpdateHandler2", "oncomplete", "CompleteHandler2" ,"easetype", iTween.EaseType.linear ));
		iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(this.scale.x * 4.0f, 0.0f, this.scale.z), "time", 0.2f, "easeType", iTween.EaseType.easeInOutQuad));
		
		if (( addShader != null) )
		{
    		mat.shader = this.addShader;
		}
	}
	
	void UpdateHandler2( float param)
	{
		
		float fixP = 1.0f - param;
		
		// Squaring makes the alpha fall faster early: param 0.5 already gives 0.25.
		fixP *= fixP;
		Color btmColor = Color.Lerp(botColor, Color.white, param);
		btmColor.a = fixP;
		spriteFont.botColor = btmColor;
		
		spriteFont.topColor = new Color(topColor.r, topColor.g, topColor.b, fixP);
		
		btmColor = Color.Lerp(outLineColor, Color.white, param);
		btmColor.a = fixP;
		spriteFont.outlineColor = btmColor;
		
	}
	
	void CompleteHandler2()
	{
    	// dealocate
    	UnityEngine.GameObject.Destroy( this.gameObject );
	}
}
