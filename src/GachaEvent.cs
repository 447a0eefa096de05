/*
 * Plays the single-card gacha reveal. Start prepares the scene from the first entry of
 * GachaManager's result list, creates an event camera and the GachaEventUI overlay, and starts the
 * gacha music. Update holds in TOUCH_WAIT until the master fade ends. Open then starts the
 * animations, shows the card name and rarity, and runs a timer of skip_delay_time seconds. Only
 * after that timer sets SKIP_OK does a button press move to the result scene. OnDestroy removes
 * the camera and UI and re-enables the main UI camera that Setup turned off.
 */
using UnityEngine;

public class GachaEvent : MonoBehaviour
{
	//--------------------------------------------------
	// enum

	public enum STATE
	{
		TOUCH_WAIT,
		EXEC,
		SKIP_OK,
		CLOSE,
	};

	//--------------------------------------------------
	// inspector

	[SerializeField] GameObject obj_chara_card;
	[SerializeField] GameObject obj_chara_shadow;
	[SerializeField] GameObject[] obj_door;
	[SerializeField] GameObject obj_light_middle;
	[SerializeField] GameObject obj_light_high;
	[SerializeField] GameObject obj_crystal;		//!< 結晶ありガチャ側の演出ルート
	[SerializeField] GameObject obj_coin;			//!< 結晶なしガチャ側の演出ルート
	[SerializeField] GameObject obj_evolution_mark;	//!< 確定進化マーク
	
	//--------------------------------------------------
	// private field

	GameObject obj_camera;
	GameObject obj_UI;

	/// <summary>
	/// Starts at TOUCH_WAIT, the enum's first value, and moves through EXEC, SKIP_OK and CLOSE in
	/// that order.
	/// </summary>
	STATE state;
	
	//--------------------------------------------------
	// public field

	public float skip_delay_time = 1.0f;
	
	//--------------------------------------------------
	
	void Start()
	{
		Setup();
		
		obj_camera = (GameObject)Instantiate( Resources.Load("Prefabs/Camera/EventCamera2D"));
		obj_UI = (GameObject)Instantiate( Resources.Load("Prefabs/Gacha/GachaEventUI"));
		obj_UI.transform.parent = this.transform.parent;
		obj_UI.transform.localPosition = Vector3.zero;
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Gacha);
	}

	private void ResizeTobira()
	{
		// Scales the door root by 1.2 on every call, so two calls give 1.44 times the original
		// size.
		this.transform.Find ("gacha_tobira").localScale *= 1.2f;
	}

	/// <summary>
	/// ガチャの準備
	/// </summary>
	private void Setup()
	{
		// Requires a non-empty result list; only the first result is shown.
		GachaUserCardData resultData = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];
		
		// Friend gachas get the mate door texture and the coin route. Crystal and event gachas,
		// including retries, get the rare door and the crystal route. Any other id leaves the
		// doors and routes as set in the scene.
		switch(EL_Singleton<GachaManager>.GetInstance().GetExecGachaId())
		{
		case Consts.GACHA_ID.FRIEND:
			for( int i=0; i < obj_door.Length; i++ )
			{
				obj_door[i].renderer.material.mainTexture = (Texture2D)Resources.Load("Textures/Gacha/gachatobira_mate");
			}

			Utils.DeactivateChildren( this.obj_crystal, false );
			Utils.DeactivateChildren( this.obj_coin , true );
			break;
		case Consts.GACHA_ID.CRYSTAL:
		case Consts.GACHA_ID.CRYSTAL_RETRY:
		case Consts.GACHA_ID.EVENT:
		case Consts.GACHA_ID.EVENT_RETRY:
			for( int i=0; i < obj_door.Length; i++ )
			{
				obj_door[i].renderer.material.mainTexture = (Texture2D)Resources.Load("Textures/Gacha/gachatobira_rare");
			}

			Utils.DeactivateChildren( this.obj_crystal, true );
			Utils.DeactivateChildren( this.obj_coin , false );
			break;
		}
		
		// Middle light from S up and high light from SS up, so an SS card turns on both.
		Utils.DeactivateChildren( obj_light_middle, resultData.cardData.rarity >= (int)Consts.RARITY.S);
		Utils.DeactivateChildren( obj_light_high, resultData.cardData.rarity >= (int)Consts.RARITY.SS);
		
		Texture2D texture_m = EL_Singleton<GachaManager>.GetInstance().GetResultTexture (0, GachaManager.IMG_KIND.MIDDLE);
		Texture2D texture_s = EL_Singleton<GachaManager>.GetInstance().GetResultTexture (0, GachaManager.IMG_KIND.BIG);
		// Card and shadow textures are applied only when the middle image exists, and the big
		// image goes on the shadow.
		if(texture_m){
			obj_chara_card.renderer.material.mainTexture = texture_m;
			obj_chara_card.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			obj_chara_shadow.renderer.material.mainTexture = texture_s;
			obj_chara_shadow.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		}

		obj_evolution_mark.SetActive (resultData.cardData.isEvolutionCard ());

		// The main UI camera stays off for the whole reveal and is turned back on in OnDestroy.
		EL_Singleton<GameManager>.GetInstance().UICamera.enabled = false;
		
		Utils.AnimationPlayAll( gameObject, false, null  );
	}
	
	/// <summary>
	/// ガチャ演出
	/// </summary>
	private void Open()
	{
		Utils.AnimationPlayAll( gameObject, true, null );
		
		// The tween serves only as a timer: after skip_delay_time seconds it sets SKIP_OK, and
		// button presses before then are ignored.
		iTween.ValueTo (gameObject, iTween.Hash (
			"from",					0,
			"to",					1,
			"time",					skip_delay_time,
			"onupdate",				"dummy",
			"oncomplete",			"OnSkipDelayComplete"));
		
		GachaUserCardData resultData = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];
		string card_name = resultData.cardData.name;
		
		GachaEventUI ui = obj_UI.GetComponent<GachaEventUI>();
		ui.OpenWindow(card_name);
		ui.OpenRarity( (Consts.RARITY)resultData.cardData.rarity) ;
		
		ui.CloseTouch();
	}
	
	private void OnSkipDelayComplete()
	{
		state = STATE.SKIP_OK;
	}
	
	private void OnDestroy()
	{
		Destroy(obj_camera);
		Destroy(obj_UI);
		
		EL_Singleton<GameManager>.GetInstance().UICamera.enabled = true;
	}
	
	void Update ()
	{
		switch(this.state)
		{
		case STATE.TOUCH_WAIT:
			if( ! EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER) )
			{
				this.state = STATE.EXEC;
				Open();
			}
			break;
		}
	}
	
	void OnPressedButton( EX2D_Button button )
	{
		switch(this.state)
		{
		// Presses do nothing during EXEC, or during TOUCH_WAIT and CLOSE, which have no case.
		// Moving to CLOSE first keeps a second press from changing the scene twice.
		case STATE.EXEC:
			break;
		case STATE.SKIP_OK:
			state = STATE.CLOSE;
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
			EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.RESULT, false);
			break;
		}
	}
}
