/*
 * Plays the ten-result gacha reveal. Start runs Setup, which styles the doors and cost objects by
 * the executed gacha id and shows the first result's card. Start then spawns an event camera and
 * the result UI. Update waits in TOUCH_WAIT until the master fader stops, then moves to EXEC and
 * calls Open. Open restarts the animations, arms a timer that sets SKIP_OK after skip_delay_time,
 * and starts ChangeCard, which swaps in results 1 to 9 behind a sweep animation. A button press
 * acts only in SKIP_OK and changes to the result scene; OnDestroy removes the camera and UI and
 * re-enables the UI camera.
 */
using UnityEngine;
using System.Collections;

public class GachaEvent_10Mate : MonoBehaviour {
	/// <summary>
	/// States advance TOUCH_WAIT to EXEC in Update, EXEC to SKIP_OK in OnSkipDelayComplete, and
	/// SKIP_OK to CLOSE in OnPressedButton; none of them moves backwards.
	/// </summary>
	public enum STATE {
		TOUCH_WAIT	= 0,
		EXEC		= 1,
		SKIP_OK		= 2,
		CLOSE		= 3,
	};

	[SerializeField]
	private GameObject obj_chara_card;			//キャラ画像
	[SerializeField]
	private GameObject obj_chara_shadow;		//影キャラ画像

	[SerializeField]
	private GameObject[] obj_door;				//扉部分
	[SerializeField]
	private GameObject obj_light_middle;		//演出
	[SerializeField]
	private GameObject obj_light_high;			//演出
	[SerializeField]
	private GameObject obj_crystal;				//減った数
	[SerializeField]
	private GameObject obj_coin;				//減った数
	[SerializeField]
	private GameObject obj_evolution_mark;			//エボリューションマーク

	[SerializeField]
	private exSpriteAnimation sweepAnim;			//仕切り

	private GameObject 		obj_camera = null;
	private GameObject 		obj_UI = null;

	/// <summary>
	/// Seconds after Open before a press is allowed to leave the scene.
	/// </summary>
	public		float	skip_delay_time = 1.0f;
	public		float	loopTiming = 4.0f;

	private		GachaEventUI			gachaEventUi = null;
	private		STATE		state = STATE.TOUCH_WAIT;

	private void Start () {
		Setup ();
		obj_camera = (GameObject)Object.Instantiate (Resources.Load ("Prefabs/Camera/EventCamera2D"));
		obj_UI = (GameObject)Object.Instantiate (Resources.Load ("Prefabs/Gacha/GachaEventUI"));
		// The UI is created after the camera, so its parent and local position are set here by
		// hand to sit beside this object.
		obj_UI.transform.parent = this.transform.parent;	//カメラの後に生成したので、全部手動で設定
		obj_UI.transform.localPosition = Vector3.zero;
		SoundManager.GetInstance ().Play (SoundManager.BGM.Gacha);
	}

	private void ResizeTobira () {
		this.transform.Find("gacha_tobira").localScale *= 1.2f;
	}

	private void Setup () {
		// Index 0 is the first result; ChangeCard later reads indexes 1 to 9, so the list needs
		// ten entries.
		GachaUserCardData result = (GachaUserCardData)GachaManager.GetInstance ().GetResultList ()[0];

		// Ids other than the four listed leave the door textures and the crystal and coin objects
		// as the prefab has them.
		switch (GachaManager.GetInstance ().GetExecGachaId ()) {
			case Consts.GACHA_ID.FRIEND:
			case Consts.GACHA_ID.FRIEND_10:
				for(int i = 0; i < obj_door.Length; i++) {
					obj_door[i].renderer.material.mainTexture = (Texture2D)Resources.Load("Textures/Gacha/gachatobira_mate");
				}
				Utils.DeactivateChildren(obj_crystal, false);
				Utils.DeactivateChildren(obj_coin, true);
				break;
			case Consts.GACHA_ID.CRYSTAL:
			case Consts.GACHA_ID.EVENT:
				for(int i = 0; i < obj_door.Length; i++) {
					obj_door[i].renderer.material.mainTexture = (Texture2D)Resources.Load("Textures/Gacha/gachatobira_rare");
				}
				Utils.DeactivateChildren(obj_crystal, true);
				Utils.DeactivateChildren(obj_coin, false);
				break;
		}

		// Both lights follow the first card only; for example, rarity 4 passes the rarity-3 test
		// for obj_light_high but not the rarity-5 test for obj_light_middle.
		Utils.DeactivateChildren (obj_light_middle, (result.cardData.rarity >= 5) ? true : false);
		Utils.DeactivateChildren (obj_light_high, (result.cardData.rarity >= 3) ? true : false);


		//テスクチャセット1枚目
		Texture2D texture_card = GachaManager.GetInstance ().GetResultTexture (0, GachaManager.IMG_KIND.BIG);
		Texture2D texture_shadow = GachaManager.GetInstance ().GetResultTexture (0, GachaManager.IMG_KIND.BIG);
		// With no texture, the card and shadow keep their prefab textures.
		if (texture_card) {
			obj_chara_card.renderer.material.mainTexture = texture_card;
			obj_chara_card.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			obj_chara_shadow.renderer.material.mainTexture = texture_shadow;
			obj_chara_shadow.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		}

		// エボリューションマークの格納
		obj_evolution_mark.SetActive( result.cardData.isEvolutionCard() );

		// Disabled for the whole event and turned back on in OnDestroy.
		GameManager.GetInstance ().UICamera.enabled = false;

		// Called with false here and with true in Open, once fading has finished.
		Utils.AnimationPlayAll (gameObject, false);
	}

	private void Open () {
		Utils.AnimationPlayAll (gameObject, true);

		// The iTween value from 0 to 1 serves only as a timer; its oncomplete calls
		// OnSkipDelayComplete after skip_delay_time seconds.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0, 
			"to", 1, 
			"time", skip_delay_time, 
			"onupdate", "dummy",
			"oncomplete", "OnSkipDelayComplete"));

			
		GachaUserCardData result = (GachaUserCardData)GachaManager.GetInstance ().GetResultList ()[0];
		string name = result.cardData.name;

		gachaEventUi = obj_UI.GetComponent<GachaEventUI> ();
		// Taps are ignored while the reveal is running.
		gachaEventUi.CloseTouch ();					//演出中のタップを無視
		// Stopping by name first keeps a single ChangeCard running if Open is called again.
		StopCoroutine ("ChangeCard");
		StartCoroutine ("ChangeCard");
	}
	private IEnumerator ChangeCard () {
		sweepAnim.gameObject.SetActive (false);

		// The 3.1 second wait lets the first card's reveal play out before the particle systems
		// under this object are turned off.
		yield return new WaitForSeconds (3.1f);
		ParticleSystem[] systems = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in systems) {
			ps.gameObject.SetActive(false);
		}

		GachaUserCardData result = (GachaUserCardData)GachaManager.GetInstance ().GetResultList ()[0];

		// Zero delays make the name window and rarity appear at once.
		gachaEventUi.window_delay_time =  0;
		gachaEventUi.rarity_delay_time = 0;

		gachaEventUi.OpenWindow (result.cardData.name);
		gachaEventUi.OpenRarity ((Consts.RARITY)result.cardData.rarity);

		// Each pass shows result i + 1, so results 1 to 9 follow the first. Each pass waits 0.7 s,
		// sweeps for 0.3 s and waits 0.5 s, so a new card arrives every 1.5 s.
		for (int i = 0; i < 9; i++) {
			SoundManager.GetInstance().Play(SoundManager.SE.Gacha10Len_Break,-1);
			yield return new WaitForSeconds (0.7f);				//2015.12.22 仕様変更
			sweepAnim.gameObject.SetActive (true);
			sweepAnim.PlayDefault ();
			yield return new WaitForSeconds(0.3f);
			sweepAnim.gameObject.SetActive (false);

			//出てくる間 扉は空いているので少し速めにアニメを進める
			yield return new WaitForSeconds(0.5f);
			// Seeking to 3.1 s jumps the animations back to the point where the first card had
			// appeared, so each new card replays the same opened state.
			Utils.AnimationSeekAll(gameObject, 3.1f);

			result = (GachaUserCardData)GachaManager.GetInstance ().GetResultList ()[i + 1];
			gachaEventUi.OpenWindow (result.cardData.name);
			// Below rarity 3 the rarity display is reset before the new rarity is opened.
			if (result.cardData.rarity < 3) {
				gachaEventUi.ResetRarity ();
			}

			gachaEventUi.OpenRarity ((Consts.RARITY)result.cardData.rarity);

			// エボリューションマークの格納
			obj_evolution_mark.SetActive( result.cardData.isEvolutionCard() );

			//テスクチャセット
			Texture2D texture_card = GachaManager.GetInstance ().GetResultTexture (i + 1, GachaManager.IMG_KIND.BIG);
			// Only the card texture changes here; the shadow keeps the first result's texture.
			if (texture_card) {
				obj_chara_card.renderer.material.mainTexture = texture_card;
				obj_chara_card.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			}
		}

		// One more sweep closes the sequence after the tenth card, with no card swap.
		SoundManager.GetInstance().Play(SoundManager.SE.Gacha10Len_Break,-1);
		yield return new WaitForSeconds (0.7f);				//2015.12.22 仕様変更
		sweepAnim.gameObject.SetActive (true);
		sweepAnim.PlayDefault ();
		yield return new WaitForSeconds(0.3f);
		sweepAnim.gameObject.SetActive (false);

	}

	private void OnSkipDelayComplete () {
		state = STATE.SKIP_OK;
	}

	private void OnDestroy () {
		Destroy (obj_camera);
		Destroy (obj_UI);
		GameManager.GetInstance ().UICamera.enabled = true;
	}


	/// <summary>
	/// Only TOUCH_WAIT acts; the fader check holds the reveal until the screen fade has ended.
	/// </summary>
	private void Update () {
		switch (state){
			default: {
			}break;
			case STATE.TOUCH_WAIT: {
				if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)){
					break;
				}
				state = STATE.EXEC;
				Open();
			}break;
		}
	}

	/// <summary>
	/// Presses during EXEC are ignored. Switching to CLOSE before ChangeScene makes later presses
	/// fall to the default case, so the scene changes once.
	/// </summary>
	private void OnPressedButton ( EX2D_Button button ) {
		switch (state){
			default: {
			}break;
			case STATE.EXEC: {
			}break;
			case STATE.SKIP_OK: {
				state = STATE.CLOSE;
				SoundManager.GetInstance().Play(SoundManager.SE.Decide);
				GachaManager.GetInstance ().ChangeScene (GachaManager.SCENE.RESULT, false);
			}break;
		}
	}

}
