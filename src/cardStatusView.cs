/*
 * Drives a card detail screen. Setup fills labels, stat rows, evolution and awake icons, button
 * visibility and textures from a SetupInfo, and it has to run before Unity calls Start, because
 * Start and the animation setup it triggers read that info. Start records resting positions,
 * builds the Mahoujin camera rig, then has CardInit spawn a 3D card that tweens in. The full-view
 * button switches between that card and the CardChara image: CardCloseSetCard leads through
 * CardDestroySetChara to CharaInit, and CharaCloseToInit leads back to CardInit, with IsCardOn,
 * IsCharaInit and IsMahoujin gating each step. Closing reports a result to the caller's delegate,
 * tweens everything away and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class cardStatusView : MonoBehaviour
{
	/// <summary>
	/// Shown in place of the next-level experience when the current level is at or above the
	/// maximum, both in the bottom level label and in the experience dialog.
	/// </summary>
	private const string MAX_LEVEL_EXP_VIEW = "---";

    public GameObject CardChara;

    public exSpriteFont text_Lv_top;
    public exSpriteFont text_Lv_bottom;
    public exSpriteFont text_Hp;
    public exSpriteFont text_Atk;
    public exSpriteFont text_Cost;
    public exSpriteFont new_text_Hp;
    public exSpriteFont new_text_Atk;
    public exSpriteFont new_text_Cost;
    public exSpriteFont text_Breed;

    public SysFontText text_Name;
    public SysFontText text_Skill_1;
    public SysFontText text_Skill_1_detail;
    public SysFontText text_Skill_2;
    public SysFontText text_Skill_2_detail;

    [SerializeField]
    private EX2D_Button m_ButtonAnswerSkill;
    [SerializeField]
    private EX2D_Button m_ButtonSpecialSkill;
    [SerializeField]
    private EX2D_Button m_ButtonExp;

    [SerializeField]
    private Camera charaCamera;


    public GameObject DaizaSet;
	public delegate void OnCloseCompleteDelegate(int result);
	private OnCloseCompleteDelegate onCloseCompleteDelegate = null;

	/// <summary>
	/// Name of the child that CardClose and CardCloseSetCard hide. CardInit switches it between the
	/// two flash children and the rarity-9 element effect.
	/// </summary>
	string card3dName = "3DCardFlash";
	/// <summary>
	/// Message for the yes/no dialog opened by the decide button. It may be null.
	/// </summary>
	string close_conf_text = null;
	private GameObject fullview = null;
	
	public GameObject card_3d = null;
	public GameObject card_3d_ss_upper = null;
	public GameObject card_3d_ss = null;
	/// <summary>
	/// Component of the rarity-9 extra card. It is created once in CardInit and kept across card
	/// and character switches, because CardDestroy never destroys the rarity-9 card object.
	/// </summary>
	cardStatusView_CardNewSS newSS;

	/// <summary>
	/// The card instance on screen. CardDestroy destroys it and sets it to null for every rarity
	/// except 9.
	/// </summary>
	GameObject card_3d_obj = null;

	/// <summary>
	/// Created by MahoujinOn when switching to the character view and destroyed by MahoujinDestroy,
	/// so it is null while the card is shown.
	/// </summary>
	GameObject MahoujinObj = null;
	/// <summary>
	/// Resting scale and position captured in MahoujinOn. The tweens in CharaInit, CharaCloseToInit
	/// and MahoujinClose are all relative to them.
	/// </summary>
	Vector3 DefaultMahoujinScale = new Vector3();
	Vector3 DefaultMahoujinPosition = new Vector3();
	/// <summary>
	/// Rig from animation_INIT with a child named "Main Camera", whose viewport
	/// OnUpdateMahoujinCameraViewport shifts. CardInit also places the card relative to the rig's
	/// local position.
	/// </summary>
	GameObject MahoujinCam = null;
	/// <summary>
	/// Only set for rarity 9. CardCloseSetCard moves it closer and CharaCloseToInit moves it back.
	/// </summary>
	Camera ssCamera;


	/// <summary>
	/// Element effect for the rarity-9 card. It is created once and only activated after the card's
	/// entry animation finishes.
	/// </summary>
	GameObject newSSEffect = null;
	

	/// <summary>
	/// Share panel, created on first show and afterwards only activated or deactivated.
	/// </summary>
	GameObject postSns;
	

	/// <summary>
	/// Plain data passed to Setup. The view keeps this object and reads it again in later handlers
	/// and toggle loops.
	/// </summary>
	public class SetupInfo
	{
		public int lv_now;
		public int lv_max;
		public int exp_now;
		public int exp_next;
		public int hp;
		public int atk;
		public int cost;
		/// <summary>
		/// When positive, the new UI alternates the HP value with this amount prefixed by a plus
		/// sign.
		/// </summary>
		public int hpAddition;
		public int atkAddition;
		/// <summary>
		/// When positive, the new UI alternates the cost with this amount prefixed by a minus sign.
		/// </summary>
		public int costBoost;
		/// <summary>
		/// Copied into evolIconParam for every type except TUTORIAL, which uses 0.
		/// </summary>
		public int race;
		public int rarity;
		public int cardNo;
		/// <summary>
		/// Balls with an index below evolNum get the element; the rest are black. An evolMax of
		/// zero or less builds no balls.
		/// </summary>
		public int evolNum;
		public int evolMax;
		public int elem;
		public string name;
		public string skill_1;
		public string skill_2;
		public string skill_1_detail;
		public string skill_2_detail;
		/// <summary>
		/// When positive, it is formatted together with skill_2_detail in the special skill dialog.
		/// </summary>
		public int skill_2_timing;
		public Texture2D card;
		public Texture2D bigImage;
		public bool isExtra;
		public string breedName;
		/// <summary>
		/// Number of leading awake balls that are drawn as enabled.
		/// </summary>
		public int awakeSkillLevel;
		public SkillData[] awakeSkills;
	}

	
	/// <summary>
	/// Set by Setup and null until then, so Start, animation_INIT and every handler rely on Setup
	/// having already run.
	/// </summary>
	SetupInfo m_Info = null;

	/// <summary>
	/// Full-size card scale and resting world position. CardInit sets both, and the spawn and close
	/// tweens move the card between them and its shrunken, lowered start state.
	/// </summary>
	Vector3 DefaultCardScale = new Vector3();
	Vector3 DefaultCardPosition = new Vector3();
	// ========== Call from Outside ==========
	
	public enum TYPE
	{
		/// <summary>
		/// Default value (0) of Setup's type parameter.
		/// </summary>
		NORMAL		   = 0,
		TUTORIAL		
		, PICTBOOK
        , GACHA_RESULT
		, HELPER_SELECT
        , GACHA_PREVIEW
	}
	
	// ========== 初期化 ==========
	
	Vector3 DefaultDaizaPosition = new Vector3();
	
	/// <summary>
	/// Captured in Start, so CharaInit can lower the name by 14 and CharaCloseToInit can return it.
	/// </summary>
	Vector3 defaultNameLocalPosition;
	/// <summary>
	/// Resting local position of the view hit area. The full-view handler moves the area 100 down
	/// and stretches it for the character view, then restores it.
	/// </summary>
	Vector3 m_defaultViewHitPos;

	/// <summary>
	/// Card number used to look up the unique id for favorite requests.
	/// </summary>
	private int m_cardNo = 0;
	cardStatusView.TYPE m_type = cardStatusView.TYPE.NORMAL;
	[SerializeField]
	private GameObject obj_button_view = null;
	[SerializeField]
	private GameObject obj_button_close = null;
	[SerializeField]
	private GameObject obj_button_decide = null;
	[SerializeField]
	private GameObject obj_button_cancel = null;
	[SerializeField]
	private GameObject obj_button_select = null;
	[SerializeField]
	private GameObject m_viewCardHit = null;
	[SerializeField]
	private EX2D_Button m_buttonFavorite = null;
	
	[SerializeField]
	private GameObject m_evolCtrl = null;
	[SerializeField]
	private exSpriteBorder m_evolBase = null;
	[SerializeField]
	private GameObject m_evolText = null;
	
	[SerializeField]
	private GameObject oldUI = null;
	[SerializeField]
	private GameObject newUI = null;
	[SerializeField]
	private exSprite m_new_breed_title;
	[SerializeField]
	private exSpriteFont m_new_text_breed;
	[SerializeField]
	private exSprite m_new_evo_title;
	[SerializeField]
	private GameObject m_new_evolCtrl = null;
	[SerializeField]
	private exSprite m_awake_title;
	[SerializeField]
	private exSpriteBorder m_awake_border;
	
	private CardEvolBall[] m_evolBall;
	
	/// <summary>
	/// Only written by Setup: false in TUTORIAL and true otherwise.
	/// </summary>
	private bool IsCardManagerMode;
	
	/// <summary>
	/// Texture for the card face. It is only replaced when SetupInfo.card is non-null.
	/// </summary>
	Texture2D StatusViewMiddleTex;

    [SerializeField]
    private GameObject touchCollider;

	/// <summary>
	/// True when PlayersStatus.isAwake is positive. It selects the newUI or oldUI layout in Setup
	/// and decides which tweens and positions later steps use.
	/// </summary>
	private bool isNewUI;
	public delegate void OnOpenAwakeInfoDialogDelegate();
	private OnOpenAwakeInfoDialogDelegate onOpenAwakeDelegate = null;
	public delegate void OnCloseAwakeInfoDialogDelegate();
	private OnCloseAwakeInfoDialogDelegate onCloseAwakeDelegate = null;
	
	/// <summary>
	/// True from the end of CardInit until CardDestroy or CharaCloseToInit. CardInit does nothing
	/// while it is set, which stops a second card from being spawned.
	/// </summary>
	private bool IsCardOn = false;
	/// <summary>
	/// Passed to the card as its evolution mark parameter.
	/// </summary>
	private int evolIconParam = 0;
	/// <summary>
	/// Set by CharaInitEnd once the character has entered. The full-view handler needs both this
	/// and IsMahoujin to be true before it goes back to the card.
	/// </summary>
	private bool IsCharaInit = false;
	private Vector3 DefaultCharaPosition;
	private Vector3 DefaultCharaScale;
	
	/// <summary>
	/// Guards MahoujinOn so that only one Mahoujin object exists at a time. MahoujinDestroy clears
	/// it.
	/// </summary>
	private bool IsMahoujin = false;

    #region ===== required parts
    /// <summary>
    /// Shader swapped onto the new-UI stat labels so the toggle loops can fade their alpha.
    /// </summary>
    [SerializeField]
    private Shader fadeShader = null;

    /// <summary>
    /// ssBg is active for rarity 9 and above, and normalBg otherwise.
    /// </summary>
    [SerializeField]
    private GameObject normalBg = null;

    [SerializeField]
    private GameObject ssBg = null;

    /// <summary>
    /// CardInit picks among these by element 0, 1 and 2 for rarity-9 cards in NORMAL and
    /// HELPER_SELECT. Any other element falls back to ssFireEffectPrefab.
    /// </summary>
    [SerializeField]
    private GameObject ssFireEffectPrefab;
    [SerializeField]
    private GameObject ssWaterEffectPrefab;
    [SerializeField]
    private GameObject ssThunderEffectPrefab;
    #endregion

	// ========== Event handler ==========
	
	void Start()
	{
		// These defaults are taken before any tween runs. Later tweens treat them as rest
		// positions, so recapturing them mid-animation would shift every later move.
		DefaultCharaPosition = CardChara.transform.position;
		DefaultCharaScale = CardChara.transform.localScale;
		
		// The character stays hidden until CharaInit, even though Setup enables it when a big
		// image exists.
		CardChara.renderer.enabled = false;
		
		DefaultDaizaPosition = DaizaSet.transform.position;
		
		defaultNameLocalPosition = text_Name.transform.localPosition;
		
		m_defaultViewHitPos = m_viewCardHit.transform.localPosition;

		// Reads m_Info.rarity, so Setup must already have been called on this component.
		animation_INIT ();
		
	}

	/// <summary>
	/// Creates the Mahoujin camera rig, plus an extra SS camera for rarity 9, then spawns the first
	/// card. Rarity 9 uses different prefabs because its card is animated through
	/// cardStatusView_CardNewSS rather than through tweens.
	/// </summary>
	private void animation_INIT()
	{
		// 魔法陣
		if (m_Info.rarity == 9) {
			MahoujinCam = Instantiate (Resources.Load ("Prefabs/Card/_Hoshi/StatusSSMahoujinCam")) as GameObject;
			GameObject SSCam = Instantiate (Resources.Load ("Prefabs/Card/_Hoshi/StatusSSCam")) as GameObject;
			SSCam.transform.parent = transform;
			SSCam.transform.localScale = Vector3.one;
			ssCamera = SSCam.GetComponentInChildren<Camera> ();
		} else {
			MahoujinCam = Instantiate (Resources.Load ("Prefabs/Card/_Hoshi/StatusMahoujinCam")) as GameObject;
		}
		// Parenting the rig under this object means it is destroyed along with the object in
		// Close.
		MahoujinCam.transform.parent = this.gameObject.transform;
		MahoujinCam.transform.localScale = Vector3.one;
		
		// カード
		IsCardOn = false;
		
		CardInit ();
		
	}
	
	/// <summary>
	/// Builds and spawns the card for the current m_Info, and returns at once when IsCardOn is
	/// already true. Non-extra cards use card_3d; extra cards use card_3d_ss at rarity 9 and
	/// card_3d_ss_upper otherwise. It ends by showing the share panel and setting IsCardOn.
	/// </summary>
	private void CardInit()
	{
		// Cleared so that the full-view handler treats the screen as showing the card.
		IsCharaInit = false;
		
		if (!IsCardOn) {
			if(m_Info.rarity >= 9){
				ssBg.SetActive(true);
				normalBg.SetActive(false);
			}else{
				ssBg.SetActive(false);
				normalBg.SetActive(true);
			}
            if (m_Info.isExtra)
            {
                // Only the first call creates the rarity-9 card; later calls reuse newSS and
                // card_3d_obj.
                if (m_Info.rarity == 9)
                {
                    // トリプル神カード
                    if (newSS == null)
                    {
                        card_3d_obj = GameObject.Instantiate(card_3d_ss) as GameObject;
                        newSS = card_3d_obj.GetComponent<cardStatusView_CardNewSS>();
                    }
                }
                else
                {
                    // ダブル神カード
                    card_3d_obj = Instantiate(card_3d_ss_upper) as GameObject;
                }
            }
            else
            {
                // 通常カード
                card_3d_obj = Instantiate(card_3d) as GameObject;
            }

            card_3d_obj.transform.parent = this.gameObject.transform;
            // The card sits 3 up and 6 forward of the Mahoujin camera rig, in this object's local
            // space.
            card_3d_obj.transform.localPosition = new Vector3(MahoujinCam.transform.localPosition.x, MahoujinCam.transform.localPosition.y + 3.0f, MahoujinCam.transform.localPosition.z + 6.0f);
            card_3d_obj.transform.localScale = Vector3.one;

			cardStatusView_Card.SetupInfo cardInfo = new cardStatusView_Card.SetupInfo ();
			cardInfo.EvolMarkParam = evolIconParam;
			cardInfo.attr = m_Info.elem;
			
			if (m_Info.isExtra)
			{
				// The background texture is chosen by element.
				string SSCardBg = Utils.GetSSCardBackgroundPath(m_Info.elem);
				Texture2D SSCardBgTex = Resources.Load(SSCardBg) as Texture2D;
                if(m_Info.rarity == 9){
                    //トリプル神
                    newSS.Setup(cardInfo, StatusViewMiddleTex, SSCardBgTex, m_Info.bigImage);
					// The card is turned 180 degrees and hidden until _SpawnCard activates it and
					// plays its entry. The character camera is switched off for this card type.
					newSS.transform.localRotation = Quaternion.Euler(0, 180, 0);
					newSS.gameObject.SetActive(false);
					charaCamera.enabled = false;
				}else{
					//ダブル神
                    card_3d_obj.GetComponent<cardStatusView_CardSS>().Setup(cardInfo, StatusViewMiddleTex, SSCardBgTex);
				}
			}
			else
			{
				// 通常カード
                card_3d_obj.renderer.material.mainTexture = StatusViewMiddleTex;
                card_3d_obj.GetComponent<cardStatusView_Card>().Setup(cardInfo);
				card_3d_obj.renderer.enabled = true;
			}

			Debug.Log ("cardstatusview CardInit :" + evolIconParam);
			
			// ========== カードの初期設定 ==========
			
			if(m_Info.rarity != 9){
				// Rarity 9 skips this because newSS animates itself. For other rarities the card
				// starts at scale (0.09, 0.09, 0.4), 2.2 below its rest position, and the spawn
				// tweens grow it back to 0.9 and raise it.
				DefaultCardScale = new Vector3(0.9f,0.9f,0.4f);
				card_3d_obj.transform.localScale = new Vector3(DefaultCardScale.x * 0.1f,DefaultCardScale.y * 0.1f, DefaultCardScale.z);
				
				DefaultCardPosition = card_3d_obj.transform.position;
				card_3d_obj.transform.position = new Vector3(DefaultCardPosition.x,DefaultCardPosition.y - 2.2f,DefaultCardPosition.z);
			}
			
			SpawnCard ();
			Debug.Log ("IsCardManagerMode:" + IsCardManagerMode);
			// Flash children and effects are only switched for NORMAL and HELPER_SELECT. Other
			// types keep the default card3dName.
			if (m_type == cardStatusView.TYPE.NORMAL || m_type == cardStatusView.TYPE.HELPER_SELECT) {
				// Rarity above 9 uses the SS flash child and rarity 5 to 8 uses the plain one.
				// Below 5, neither child is touched.
				if (m_Info.rarity > 9) {
					transform.FindChild ("3DCardFlashSS").gameObject.SetActive (true);
					card3dName = "3DCardFlashSS";
					transform.FindChild ("3DCardFlash").gameObject.SetActive (false);
				}
				//ステータス神カードの分岐
				else if (m_Info.rarity == 9) {
					if (newSSEffect == null) {
						switch (m_Info.elem) {
						case 0:
							newSSEffect = GameObject.Instantiate (ssFireEffectPrefab) as GameObject;
							break;
						case 1:
							newSSEffect = GameObject.Instantiate (ssWaterEffectPrefab) as GameObject;
							break;
						case 2:
							newSSEffect = GameObject.Instantiate (ssThunderEffectPrefab) as GameObject;
							break;
						default:
							newSSEffect = GameObject.Instantiate (ssFireEffectPrefab) as GameObject;
							break;
						}
						newSSEffect.transform.parent = this.transform;
						// Places the effect 1 unit along z from the card position that newSS
						// reports, so newSS must already be set up.
						newSSEffect.transform.position = newSS.GetCardPosition () + new Vector3 (0.0f, 0.0f, 1.0f);

						// 非表示
						newSSEffect.SetActive (false);
					} 
                    // card3dName becomes the effect's own name, so the close steps find it as a
                    // child of this object and hide it.
                    card3dName = newSSEffect.name;
					transform.FindChild ("3DCardFlash").gameObject.SetActive (false);
				}
				else if(m_Info.rarity >= 5){
					transform.FindChild ("3DCardFlash").gameObject.SetActive (true);
					card3dName = "3DCardFlash";
					transform.FindChild ("3DCardFlashSS").gameObject.SetActive (false);
				}
			}
			
			// Shows the share panel whenever a card appears, except in TUTORIAL and PICTBOOK.
			SetSnsButton_us(true);
			
			IsCardOn = true;
		}
	}
	
	/// <summary>
	/// Restarting the coroutine by name replaces any spawn that is still waiting or running, so two
	/// entries do not overlap.
	/// </summary>
	private void SpawnCard()
	{
		StopCoroutine("_SpawnCard");
		StartCoroutine("_SpawnCard");
	}

	/// <summary>
	/// Only the first spawn waits two frames. Later spawns, triggered from CharaCloseToInit, start
	/// at once.
	/// </summary>
	bool waitFirstTime = true;
	/// <summary>
	/// Plays the card's entry. For rarity 9, newSS runs its own CardIn and, when that finishes,
	/// shows the element effect and calls MahoujinClose. Other cards scale, move and spin through
	/// tweens, and MahoujinClose runs when the spin completes.
	/// </summary>
	IEnumerator _SpawnCard()
	{
		// 2フレーム待機
		if(waitFirstTime){
			yield return null;
			yield return null;
		}
		waitFirstTime = false;
		
		if (m_Info.rarity == 9)
		{
			// タッチされないようにしてあげる
			if (isNewUI)
			{
				// Moves the touch collider to local y 205 in the new UI layout.
				var pos = touchCollider.transform.localPosition;
				pos.y = 205;
				touchCollider.transform.localPosition = pos;
			}

			newSS.gameObject.SetActive(true);

			this.newSS.CardIn(() => 
			    {
				if (newSSEffect != null)
					newSSEffect.SetActive(true);
						MahoujinClose();
			});

			EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.CardDetailSSIn);
		}
		else
		{
			// Restores x and y to DefaultCardScale and leaves z at the 0.4 set in CardInit.
			iTween.ScaleTo(card_3d_obj.gameObject,
			               iTween.Hash("x",DefaultCardScale.x,
			                           "y",DefaultCardScale.y,
			                           "time",0.2f,
			                           "easeType",iTween.EaseType.easeOutQuad
			                           ));
			if (isNewUI)
			{
				// The new UI rests the card 0.3 higher than the position captured in CardInit.
				iTween.MoveTo(card_3d_obj.gameObject,
				              iTween.Hash("y", DefaultCardPosition.y + 0.3f,
				                          "time", 0.2f,
				                          "easeType", iTween.EaseType.easeOutExpo
				                          ));
				var pos = touchCollider.transform.localPosition;
				pos.y = 205;
				touchCollider.transform.localPosition = pos;
			}
			else
			{
				iTween.MoveTo (card_3d_obj.gameObject,
				               iTween.Hash ("y", DefaultCardPosition.y,
				             "time", 0.2f,
				             "easeType", iTween.EaseType.easeOutExpo
				             ));
			}
			
			// 900 degrees is two and a half turns, so the card ends rotated 180 degrees about y
			// from where it started.
			iTween.RotateTo(card_3d_obj.gameObject,
			                iTween.Hash("y",900,
			            "time",0.3f,
			            "easeType",iTween.EaseType.easeOutQuad,
			            "oncomplete","MahoujinClose",
			            "oncompletetarget",this.gameObject));
			
			
		}
		
	}
	
	/// <summary>
	/// Shrinks, lowers and unspins the card while the screen closes, and CardDestroy runs once the
	/// spin ends. Nothing happens when no card is shown.
	/// </summary>
	private void CardClose()
	{
		if(IsCardOn)
		{
			iTween.ScaleTo(card_3d_obj.gameObject,
			               iTween.Hash("scale",Vector3.zero,
			            "time",0.2f,
			            "easeType",iTween.EaseType.easeInQuad
			            ));
			
			iTween.MoveTo(card_3d_obj.gameObject,
			              iTween.Hash("y",DefaultCardPosition.y - 2.2f,
			            "time",0.2f,
			            "easeType",iTween.EaseType.easeInExpo
			            ));
			
			iTween.RotateTo(card_3d_obj.gameObject,
			                iTween.Hash("y",0.0f,
			            "time",0.2f,
			            "easeType",iTween.EaseType.easeInQuad,
			            "oncomplete","CardDestroy",
			            "oncompletetarget",this.gameObject));

			// Hides the flash child or effect named by card3dName at once, without waiting for the
			// tweens.
			transform.FindChild(card3dName).gameObject.SetActive(false);


		}
	}
	
	/// <summary>
	/// Leaves the card view for the character view. For rarity 9 it starts newSS's CardToBig, whose
	/// callback marks the character ready, switches to the character right away through
	/// CardDestroySetChara and moves the SS camera in. Other cards run the same shrink as CardClose
	/// but finish in CardDestroySetChara, after which CharaInit sets IsCharaInit.
	/// </summary>
	private void CardCloseSetCard()
	{
		if (IsCardOn) {
			if (m_Info.rarity == 9) {
				this.newSS.CardToBig (() => 
				                      CharaInitEnd ());

				EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.CardDetailSSBig);

				CardDestroySetChara ();
				if (this.ssCamera != null) {
					iTween.MoveTo (ssCamera.gameObject, 
					               iTween.Hash ("islocal", true,
					            "y", 0.7499608f,
					        "z", -2.156101f, 
					            "time", 0.2f,
					            "easeType", iTween.EaseType.easeInExpo
					                 ));
				}
			} else {
				iTween.ScaleTo (card_3d_obj.gameObject,
				                iTween.Hash ("scale", Vector3.zero,
				             "time", 0.2f,
				             "easeType", iTween.EaseType.easeInQuad
				             ));
				
				iTween.MoveTo (card_3d_obj.gameObject,
				               iTween.Hash ("y", DefaultCardPosition.y - 2.2f,
				             "time", 0.2f,
				             "easeType", iTween.EaseType.easeInExpo
				             ));
				
				iTween.RotateTo (card_3d_obj.gameObject,
				                 iTween.Hash ("y", 0.0f,
				             "time", 0.2f,
				             "easeType", iTween.EaseType.easeInQuad,
				             "oncomplete", "CardDestroySetChara",
				             "oncompletetarget", this.gameObject));
			}
			transform.FindChild (card3dName).gameObject.SetActive (false);
		}
	}
	
	/// <summary>
	/// The rarity-9 card object is kept so CardInit can reuse it; every other card is destroyed.
	/// IsCardOn is cleared in both cases.
	/// </summary>
	private void CardDestroy()
	{
		if( m_Info.rarity != 9 ){
			Destroy(card_3d_obj);
			card_3d_obj = null;
		}
		IsCardOn = false;
	}
	
	/// <summary>
	/// The order matters: the card is cleared first, then MahoujinOn creates MahoujinObj, which
	/// CharaInit then tweens.
	/// </summary>
	private void CardDestroySetChara()
	{
		CardDestroy ();
		MahoujinOn ();
		CharaInit();
	}
	
	/// <summary>
	/// Except for rarity 9, grows the character and lowers it by 80, finishing in CharaInitEnd. For
	/// every rarity it pushes the base set down 126.5 and scales it to 1.25, collapses the level,
	/// stat, breed and skill panels to zero, drops the name by 14, sinks and widens the Mahoujin
	/// object, and slides the Mahoujin viewport from y 0 to -0.34.
	/// </summary>
	private void CharaInit()
	{
		
		if( m_Info.rarity != 9 ){
			// Starts from zero y scale so the character grows vertically into place.
			CardChara.transform.localScale = new Vector3(DefaultCharaScale.x, 0.0f, DefaultCharaScale.z);
			iTween.ScaleTo(CardChara,
			               iTween.Hash(
			            "x",4.0394f,
			            "y",5.3858f,
			            "time",0.2f,
			            "easeType",iTween.EaseType.easeOutExpo
			            ));
			
			iTween.MoveTo(CardChara,
			              iTween.Hash(
			            "y",DefaultCharaPosition.y - 80.0f,
			            "time",0.2f,
			            "easeType",iTween.EaseType.easeOutExpo,
			            "oncomplete","CharaInitEnd",
			            "oncompletetarget",this.gameObject)
			              );
		}
		
		iTween.MoveTo(DaizaSet.gameObject,
		              iTween.Hash(
		            "position",DefaultDaizaPosition + new Vector3(0,-126.5f,0),
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.gameObject,
		               iTween.Hash("scale",Vector3.one * 1.25f,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.transform.FindChild("LevelField").gameObject,
		               iTween.Hash(
		            "scale",Vector3.zero,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.transform.FindChild("text_atk_BG").gameObject,
		               iTween.Hash(
		            "scale",Vector3.zero,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.transform.FindChild("text_hp_BG").gameObject,
		               iTween.Hash(
		            "scale",Vector3.zero,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.transform.FindChild("Old").FindChild("Breed").gameObject,
		               iTween.Hash(
		            "scale",Vector3.zero,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.transform.FindChild("Skill1_BG").gameObject,
		               iTween.Hash(
		            "scale",Vector3.zero,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.transform.FindChild("Skill2_BG").gameObject,
		               iTween.Hash(
		            "scale",Vector3.zero,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.MoveTo(text_Name.gameObject,
		              iTween.Hash(
		            "y",defaultNameLocalPosition.y - 14.0f,
		            "islocal",true,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.MoveTo(MahoujinObj,
		              iTween.Hash(
		            "y",DefaultMahoujinPosition.y - 0.3f,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(MahoujinObj,
		               iTween.Hash(
		            "x",2.0f,
		            "y",1.4f,
		            "z",2.0f,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		// ValueTo feeds each eased value to OnUpdateMahoujinCameraViewport; CharaCloseToInit runs
		// the reverse change.
		iTween.ValueTo(this.gameObject, iTween.Hash(
		    "from", 0.0f, "to", -0.34f, "time", 0.25f,
		    "onupdate", "OnUpdateMahoujinCameraViewport", "easeType", iTween.EaseType.easeOutQuad));

		if (isNewUI)
		{
			scaleNewUI(Vector3.zero, 0.25f);
		}
		else
			scaleEvolution(Vector3.zero,0.25f);

		CardChara.renderer.enabled = true;
	}

    /// <summary>
    /// Rect is a struct, so it is copied, edited and assigned back for the change to take effect.
    /// </summary>
    void OnUpdateMahoujinCameraViewport(float value_)
    {
        Rect rect = MahoujinCam.transform.FindChild("Main Camera").GetComponent<Camera>().rect;
        rect.y = value_;
        MahoujinCam.transform.FindChild("Main Camera").GetComponent<Camera>().rect = rect;
    }
	
	private void CharaInitEnd()
	{
		IsCharaInit = true;
	}
	
	/// <summary>
	/// Returns from the character view to the card. Clearing IsCardOn first lets CardInit run
	/// again. CardInit is called when newSS's CardToClose finishes for rarity 9, or when the
	/// character's shrink tween completes otherwise. Everything CharaInit collapsed is scaled back
	/// to one and moved to its default.
	/// </summary>
	private void CharaCloseToInit()
	{
		IsCardOn = false;

		if (m_Info.rarity == 9) {
			if (newSSEffect != null) {
				newSSEffect.SetActive (false);
			}
			newSS.CardToClose (() => 
			                   CardInit ());
			if (ssCamera != null) {
				iTween.MoveTo (ssCamera.gameObject, 
				               iTween.Hash ("islocal", true,
				            "y", 0.2f,
				        "z", -3.156101f, 
				            "time", 0.2f,
				            "easeType", iTween.EaseType.easeInExpo
				            ));
			}
		} else {
			iTween.MoveTo (CardChara, iTween.Hash ("y", DefaultCharaPosition.y - 200.0f,
			                                      "time", 0.2f,
			            "easeType", iTween.EaseType.easeInExpo
			            ));
			
			iTween.RotateTo (CardChara, iTween.Hash ("x", 720.0f,
			                                         "time", 0.2f,
			            "easeType", iTween.EaseType.linear
			            ));
			iTween.ScaleTo (CardChara, iTween.Hash ("scale", Vector3.zero,
			                                        "time", 0.3f,
			            "easeType", iTween.EaseType.easeOutQuad,
			            "oncomplete", "CardInit",
			            "oncompletetarget", this.gameObject));
		}
		iTween.MoveTo(DaizaSet.gameObject,
		              iTween.Hash(
		            "position",DefaultDaizaPosition,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.gameObject,
		               iTween.Hash("scale",Vector3.one,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.transform.FindChild("LevelField").gameObject,
		               iTween.Hash(
		            "scale",Vector3.one,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.transform.FindChild("text_atk_BG").gameObject,
		               iTween.Hash(
		            "scale",Vector3.one,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.transform.FindChild("text_hp_BG").gameObject,
		               iTween.Hash(
		            "scale",Vector3.one,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.transform.FindChild("Old").FindChild("Breed").gameObject,
		               iTween.Hash(
		            "scale",Vector3.one,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.transform.FindChild("Skill1_BG").gameObject,
		               iTween.Hash(
		            "scale",Vector3.one,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));
		
		iTween.ScaleTo(DaizaSet.transform.FindChild("Skill2_BG").gameObject,
		               iTween.Hash(
		            "scale",Vector3.one,
		            "islocal",false,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad
		            ));

		if (isNewUI)
		{
			scaleNewUI(Vector3.one, 0.25f);
		}
		else
			scaleEvolution(Vector3.one, 0.25f);
		
		// The Mahoujin tweens, the name and the viewport are only reset when a Mahoujin object
		// exists.
		if(MahoujinObj != null ){
			iTween.MoveTo(MahoujinObj,
			              iTween.Hash(
			            "y",DefaultMahoujinPosition.y,
			            "time",0.25f,
			            "easeType",iTween.EaseType.easeOutQuad
			            ));
			
			iTween.ScaleTo(MahoujinObj,
			               iTween.Hash(
			            "scale",Vector3.one,
			            "time",0.25f,
			            "easeType",iTween.EaseType.easeOutQuad
			            ));
			
			iTween.MoveTo(text_Name.gameObject,
			              iTween.Hash(
			            "y",defaultNameLocalPosition.y,
			            "islocal",true,
			            "time",0.25f,
			            "easeType",iTween.EaseType.easeOutQuad
			            ));
			// Every rarity restores the viewport here, matching the shift done in CharaInit.
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from", -0.34f, "to", -0.0f, "time", 0.25f,
				"onupdate", "OnUpdateMahoujinCameraViewport", "easeType", iTween.EaseType.easeOutQuad));
		}
	}
	
	/// <summary>
	/// Sends the character away while the screen closes, using the same motion as CharaCloseToInit
	/// but without reopening the card.
	/// </summary>
	private void CharaClose()
	{
		if(CardChara)
		{
			iTween.MoveTo(CardChara,
			              iTween.Hash(
			            "y",DefaultCharaPosition.y - 200.0f,
			            "time",0.2f,
			            "easeType",iTween.EaseType.easeInExpo
			            ));
			
			iTween.RotateTo(CardChara,
			                iTween.Hash(
			            "x",720.0f,
			            "time",0.2f,
			            "easeType",iTween.EaseType.linear
			            ));
			
			iTween.ScaleTo(CardChara,
			               iTween.Hash(
			            "scale",Vector3.zero,
			            "time",0.3f,
			            "easeType",iTween.EaseType.easeOutQuad
			            ));
		}
	}
	
	// Start 魔法陣
	private void MahoujinOn()
	{
		// Hidden again here; CharaInit enables it at the end.
		CardChara.renderer.enabled = false;
		
		if (!IsMahoujin) {
			IsMahoujin = true;
			
			MahoujinObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/StatusMahoujin"));
			MahoujinObj.transform.parent = this.gameObject.transform;
			MahoujinObj.transform.localScale = Vector3.one;
			
			DefaultMahoujinScale = MahoujinObj.transform.localScale;
			// Starts at a tenth of its x and y scale.
			MahoujinObj.transform.localScale = new Vector3(DefaultMahoujinScale.x * 0.1f,DefaultMahoujinScale.y * 0.1f, DefaultMahoujinScale.z);
			
			// Example: for an object created at world y p, the rest y is p + 0.6 and the start y
			// is p + 1.7, and it drops to rest over half a second.
			DefaultMahoujinPosition = new Vector3(MahoujinObj.transform.position.x, MahoujinObj.transform.position.y + 0.6f, MahoujinObj.transform.position.z + 0.5f);
			MahoujinObj.transform.position = new Vector3(DefaultMahoujinPosition.x, DefaultMahoujinPosition.y + 1.1f, DefaultMahoujinPosition.z);
			
			iTween.MoveTo(MahoujinObj,
			              iTween.Hash(
			            "y",DefaultMahoujinPosition.y,
			            "time",0.5f,
			            "easeType",iTween.EaseType.easeOutCirc
			            ));
			
			iTween.RotateTo(MahoujinObj,
			                iTween.Hash(
			            "x",-16.0f,
			            "time",0.5f,
			            "easeType",iTween.EaseType.easeOutCirc
			            ));
			iTween.ScaleTo(MahoujinObj,
			               iTween.Hash(
			            "x",DefaultMahoujinScale.x,
			            "y",DefaultMahoujinScale.y,
			            "time",0.5f,
			            "easeType",iTween.EaseType.easeOutCirc,
			            "oncompletetarget",this.gameObject
			            ));
			
		}
	}
	
	/// <summary>
	/// Lifts the Mahoujin object by 1 and shrinks it to a tenth, then destroys it when done.
	/// Separately, a card with cardStatusView_CardSS has its inside frame disabled, and at rarity
	/// above 9 its SS icon light is enabled.
	/// </summary>
	private void MahoujinClose()
	{		
		if(MahoujinObj)
		{
			iTween.MoveTo(MahoujinObj, iTween.Hash("y", DefaultMahoujinPosition.y+1,
			                                       "time", 0.2f,
			                                       "easeType", iTween.EaseType.easeOutCirc
			                                       ));
			
			iTween.RotateTo(MahoujinObj, iTween.Hash("x", 0.0f,
			                                         "time", 0.2f,
			                                         "easeType", iTween.EaseType.easeOutCirc
			                                         ));
			
			iTween.ScaleTo(MahoujinObj, iTween.Hash(
			    "x", DefaultMahoujinScale.x * 0.1f,
			    "y", DefaultMahoujinScale.y * 0.1f,
			    "time", 0.2f,
			    "easeType", iTween.EaseType.easeOutCirc,
			    "oncomplete", "MahoujinDestroy",
			    "oncompletetarget", this.gameObject));
		}

		if (card_3d_obj != null) {
			var cardSS = card_3d_obj.GetComponent<cardStatusView_CardSS>();
			if (cardSS != null){
				cardSS.DisableInsideFrame();
				if(m_Info.rarity > 9){
					cardSS.EnableSSIconLight();
				}
			}
		}
	}
	
	/// <summary>
	/// Clears IsMahoujin so the next MahoujinOn can create a new object.
	/// </summary>
	private void MahoujinDestroy()
	{
		Destroy(MahoujinObj);
		IsMahoujin = false;
	}
	// End 魔法陣


	
	// Selectなど

	

	public void SetAwakeInfoDialogDelegate(OnOpenAwakeInfoDialogDelegate onOpenDelegate, OnCloseAwakeInfoDialogDelegate onCloseDelegate)
	{
		// Either delegate may be null; OnButtonAwake checks each one before calling it.
		onOpenAwakeDelegate = onOpenDelegate;
		onCloseAwakeDelegate = onCloseDelegate;
	}
	
	/// <summary>
	/// Sets text, buttons and layout once. The animated parts start later, in Start.
	/// </summary>
	public void Setup(SetupInfo info,OnCloseCompleteDelegate handle = null,cardStatusView.TYPE _type = 0,string _close_conf_text = null) {
		Debug.Log (" ====================== Setup ====================== ");

		m_Info = info;
		onCloseCompleteDelegate = handle;
		close_conf_text = _close_conf_text;
		m_type = _type;

		m_cardNo = info.cardNo;

		isNewUI = EL_Singleton<PlayersStatus>.GetInstance ().isAwake > 0;
		if (isNewUI)
		{
			oldUI.SetActive(false);
			newUI.SetActive(true);
		}
		else
		{
			oldUI.SetActive(true);
			newUI.SetActive(false);
		}
		
		// In TUTORIAL the cancel button answers the back key and the close button's component is
		// disabled. In every other type the close button answers it instead.
		if (m_type == TYPE.TUTORIAL)
		{
			IsCardManagerMode = false;
			//編集部分
			obj_button_close.GetComponent<EX2D_Button>().enabled = false;
			obj_button_close.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
			obj_button_cancel.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
			evolIconParam = 0;
		}
		else
		{
			IsCardManagerMode = true;
			//編集部分
			obj_button_cancel.GetComponent<EX2D_Button>().enabled = false;
			obj_button_cancel.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
			obj_button_close.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
			evolIconParam = info.race;
		}
		
		text_Name.Text = Utils.MultiLineCardName(info.name);
		text_Skill_1.Text = info.skill_1;
		text_Skill_2.Text = info.skill_2;
		// Null and empty details both become string.Empty.
		string skill1DetailString = info.skill_1_detail != null && info.skill_1_detail.Length > 0 ? info.skill_1_detail : string.Empty;
        string skill2DetailString = info.skill_2_detail != null && info.skill_2_detail.Length > 0 ? info.skill_2_detail : string.Empty;

			text_Skill_1_detail.Text = skill1DetailString;
			text_Skill_2_detail.Text = skill2DetailString;

		// other: ミニボタン表示
		m_ButtonAnswerSkill.ButtonEnable = !string.IsNullOrEmpty(info.skill_1_detail);
		m_ButtonSpecialSkill.ButtonEnable = !string.IsNullOrEmpty(info.skill_2_detail);
		
		// Examples: lv_now 10 with lv_max 50 gives the level label plus "10/50". lv_now 0 with
		// lv_max 50 gives the max-level label plus 50. lv_now 12 with lv_max 0 gives the level
		// label plus 12. Equal values, including both zero, give the max-level text.
		bool isLvMax = info.lv_now >= info.lv_max;
		bool isMult = info.lv_now <= 0 && 0 < info.lv_max;
		bool isOnlyNow = 0 < info.lv_now && !(0 < info.lv_max);
		bool isGacha = _type == TYPE.HELPER_SELECT || _type == TYPE.GACHA_PREVIEW;

		text_Lv_top.GetComponentInChildren<exSpriteFont>().text = 
			( isMult ? GameString.GetString("CARD_MAXLV") + info.lv_max:
			( isOnlyNow ? GameString.GetString("CARD_LV") + info.lv_now:
			( isLvMax ? GameString.GetString("CARD_PARAM_MAXLV"):
			GameString.GetString("CARD_LV") + info.lv_now+"/"+info.lv_max)));
		text_Lv_top.GetComponentInChildren<exSpriteFont>().Commit();

		// The next-experience line is blank for isMult, for isOnlyNow, and for HELPER_SELECT and
		// GACHA_PREVIEW.
		text_Lv_bottom.GetComponentInChildren<exSpriteFont>().text = isMult || isOnlyNow || isGacha ? string.Empty :
			isLvMax ? GameString.GetString("CARD_LV_NEXT")+MAX_LEVEL_EXP_VIEW : GameString.GetString("CARD_LV_NEXT")+info.exp_next.ToString();
		text_Lv_bottom.GetComponentInChildren<exSpriteFont>().Commit();
		
		// obn: 経験値
		m_ButtonExp.ButtonEnable = !(isMult || isOnlyNow || isGacha);

		if (isNewUI)
		{
			// レベル表示移動
			Vector3 pos = m_ButtonExp.transform.localPosition;
			pos.y = 40;
			m_ButtonExp.transform.localPosition = pos;
		}

		if (isNewUI)
		{
			// Each stat row centres its label and value side by side with a gap of 2. The value
			// gets 15 extra width, or 7 for cost.
			new_text_Hp.text = info.hp.ToString();
			new_text_Hp.Commit();
			GameObject[] hpObjects = {text_Hp.gameObject, new_text_Hp.gameObject};
			float[] hpWidth = {GetSpriteFontWidth(text_Hp), GetSpriteFontWidth(new_text_Hp) + 15.0f};
			CenteringObjects(hpObjects, hpWidth, 2.0f);
			// Only a positive addition starts the alternating display.
			if (info.hpAddition > 0)
			{
				HPToggle();
			}
			
			new_text_Atk.text = info.atk.ToString();
			new_text_Atk.Commit();
			GameObject[] atkObjects = {text_Atk.gameObject, new_text_Atk.gameObject};
			float[] atkWidth = {GetSpriteFontWidth(text_Atk), GetSpriteFontWidth(new_text_Atk) + 15.0f};
			CenteringObjects(atkObjects, atkWidth, 2.0f);
			if (info.atkAddition > 0)
			{
				ATKToggle();
			}
			
			new_text_Cost.text = info.cost.ToString();
			new_text_Cost.Commit();
			GameObject[] costObjects = {text_Cost.gameObject, new_text_Cost.gameObject};
			float[] costWidth = {GetSpriteFontWidth(text_Cost), GetSpriteFontWidth(new_text_Cost) + 7.0f};
			CenteringObjects(costObjects, costWidth, 2.0f);
			if (info.costBoost > 0)
			{
				CostToggle();
			}
		}
		else	// before
		{
			// Appends the number to whatever text the label already holds.
			text_Hp.text += info.hp;
			text_Hp.Commit();
			text_Atk.text += info.atk;
			text_Atk.Commit();
			text_Cost.text += info.cost;
			text_Cost.Commit();
		}

		// var: 育種家
		if (isNewUI)
		{
			m_new_text_breed.text = info.breedName;
			m_new_text_breed.Commit();
			CenteringBreedText();
		}
		else
		{
			text_Breed.text = info.breedName;
			text_Breed.Commit();
		}
		
		// In the old UI, or when the card has no awake skills, the awake title and border are
		// hidden.
		if (isNewUI && info.awakeSkills != null && info.awakeSkills.Length > 0)
		{
			// for new UI
			CreateAwakeBalls();
		}
		else
		{
			m_awake_title.renderer.enabled = false;
			m_awake_border.renderer.enabled = false;
		}
		
		// Commits only the first exSpriteFont found on this object or its children.
		GetComponentInChildren<exSpriteFont>().Commit();




		// ========== Set Texture ==========

		if (null != info.card)
		{
			StatusViewMiddleTex = info.card;
		}

		if (null == info.bigImage)
		{
			CardChara.renderer.enabled = false;
		}
		else
		{
			CardChara.renderer.material.mainTexture = info.bigImage;
			CardChara.renderer.enabled = true;
		}

		// ========== Visibility Control ==========
		
		obj_button_close.SetActive(cardStatusView.TYPE.NORMAL == m_type
		                           || cardStatusView.TYPE.PICTBOOK == m_type
                                   || cardStatusView.TYPE.GACHA_RESULT == m_type
		                           || cardStatusView.TYPE.HELPER_SELECT == m_type
		                          	|| cardStatusView.TYPE.GACHA_PREVIEW == m_type);
		
		obj_button_select.SetActive(cardStatusView.TYPE.HELPER_SELECT == m_type);

		obj_button_decide.SetActive(cardStatusView.TYPE.TUTORIAL == m_type);
		obj_button_cancel.SetActive(cardStatusView.TYPE.TUTORIAL == m_type);


		m_buttonFavorite.gameObject.SetActive (m_type == TYPE.NORMAL);
		m_viewCardHit.SetActive(cardStatusView.TYPE.NORMAL == m_type
		                           || cardStatusView.TYPE.PICTBOOK == m_type
		                        || cardStatusView.TYPE.GACHA_RESULT == m_type
		                           || cardStatusView.TYPE.HELPER_SELECT == m_type
		                        || cardStatusView.TYPE.GACHA_PREVIEW == m_type);
		

		if (isNewUI)
		{
			createNewEvolBalls(info.elem, info.evolNum, info.evolMax);
		}
		else
		{
			createEvolBalls(info.elem, info.evolNum, info.evolMax);
		}
		
		// In NORMAL, when checkHideFavorite says so, the favorite button is hidden and the close
		// button is centred at x 0. Otherwise the button shows the card's current favorite state.
		if (m_type == TYPE.NORMAL)
		{
			int unique_id = EL_Singleton<EditCardManager>.GetInstance().GetId(info.cardNo);
			if (checkHideFavorite(info.cardNo, unique_id))
			{
				m_buttonFavorite.gameObject.SetActive (false);
				obj_button_close.transform.localPosition = new Vector3(0.0f, obj_button_close.transform.localPosition.y, obj_button_close.transform.localPosition.z);
			}else{
				m_buttonFavorite.ButtonEnable = true;
				setFavoriteButton(EL_Singleton<EditCardManager>.GetInstance().IsFavorite(info.cardNo));
			}
		}
        else if (TYPE.GACHA_RESULT == m_type)
        {
            obj_button_close.transform.localPosition = new Vector3(0.0f, obj_button_close.transform.localPosition.y, obj_button_close.transform.localPosition.z);
        }
		else if (TYPE.PICTBOOK == m_type || m_type == TYPE.GACHA_PREVIEW)
		{
			// Lowers the level label by 9 in PICTBOOK, GACHA_PREVIEW and HELPER_SELECT.
			text_Lv_top.transform.localPosition = new Vector3(text_Lv_top.transform.localPosition.x, text_Lv_top.transform.localPosition.y - 9, text_Lv_top.transform.localPosition.z);
			obj_button_close.transform.localPosition = new Vector3(0.0f, obj_button_close.transform.localPosition.y, obj_button_close.transform.localPosition.z);
		}
		else if (TYPE.HELPER_SELECT == m_type)
		{
			text_Lv_top.transform.localPosition = new Vector3(text_Lv_top.transform.localPosition.x, text_Lv_top.transform.localPosition.y - 9, text_Lv_top.transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// Returns true only when the card manager's category is MIX, EVOL or SELL and the card's edit
	/// info says favorite can't be set. Any other category keeps the button.
	/// </summary>
	private bool checkHideFavorite(int cardNo, int uniqueID)
	{
		EditCardInfo edit = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfo(uniqueID);

		if(EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.MIX
			|| EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.EVOL
			|| EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.SELL)
		{
			return !edit.IsSettableFavorite;
		}
		return false;
	}
	
	// Update is called once per frame
	void Update() {
		CheckSkillDetailWidth_us();
	}
	
	/// <summary>
	/// Runs every frame: a skill name wider than 260 pixels gets its x scale set to 260.
	/// </summary>
	void CheckSkillDetailWidth_us(){
		if(260 < text_Skill_1.TextWidthPixels){
			text_Skill_1.transform.localScale = new Vector3(260, text_Skill_1.transform.localScale.y, 1);
		}
		if(260 < text_Skill_2.TextWidthPixels){
			text_Skill_2.transform.localScale = new Vector3(260, text_Skill_2.transform.localScale.y, 1);
		}
	}

	// ========== Event handler ==========

	private void OnButtonClosed(EX2D_Button button)
	{
		// The close button reports result 0.
		CloseAction(0);
	}

	private void Close()
	{
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Toggles between the two views. When the character has finished entering and the Mahoujin
	/// object exists, it restores the hit area and returns to the card. Otherwise, if a card is
	/// shown, it moves the hit area down 100, stretches it to 1.4 in y, switches to the character
	/// and hides the share panel. When neither holds, as while the character is still entering
	/// after the card was destroyed, the tap does nothing.
	/// </summary>
	private void OnButtonFullView(EX2D_Button button)
	{
		if(IsCharaInit && IsMahoujin){
			m_viewCardHit.transform.localPosition = m_defaultViewHitPos;
			m_viewCardHit.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			CharaCloseToInit();
			MahoujinClose();
		}else{
			if(IsCardOn)
			{
				Vector3 hitPos = m_defaultViewHitPos;
				m_viewCardHit.transform.localPosition = new Vector3(hitPos.x, hitPos.y - 100.0f, hitPos.z);
				m_viewCardHit.transform.localScale = new Vector3(1.0f, 1.4f, 1.0f);
				CardCloseSetCard();
				SetSnsButton_us(false);
			}
		}
	}
	
	private void OnButtonCancel(EX2D_Button button)
	{
		CloseAction(0);
	}

	/// <summary>
	/// Opens a yes/no dialog with close_conf_text and closes the view only when the dialog reports
	/// 1, passing that 1 on.
	/// </summary>
	private void OnButtonDecide(EX2D_Button button)
	{

		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, close_conf_text);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
			if(1 == result)
			{
				CloseAction(result);
			}
		});
	}

	/// <summary>
	/// Sends the card's unique id to requestCardNewTagUpdate. The button image changes only when
	/// the reply arrives.
	/// </summary>
	private void OnFavorite(EX2D_Button button)
	{
		int uniqueId = EL_Singleton<EditCardManager>.GetInstance().GetId(m_cardNo);
		List<int> uniqueIdList = new List<int>();
		uniqueIdList.Add(uniqueId);
		
		NetworkRequestManager.GetInstance().requestCardNewTagUpdate(uniqueIdList, null, CardNewTagUpdateComplete_us);
	}
	
	private void CardNewTagUpdateComplete_us(int result, Dictionary<string, string> userCardStatusList)
	{
		// Needs a positive result and a non-empty reply. The reply must hold an entry keyed by the
		// unique id as decimal text, with an integer value that SetFavorite_us turns into the new
		// favorite flag.
		if(0 < result && 0 < userCardStatusList.Count){
			string sKey = EL_Singleton<EditCardManager>.GetInstance().GetId(m_cardNo).ToString();

			int nowFavorite = int.Parse(userCardStatusList[sKey]);
			
			bool isFavorite = EL_Singleton<EditCardManager>.GetInstance().SetFavorite_us(m_cardNo, nowFavorite);
			setFavoriteButton(isFavorite);
		}
	}
	
	/// <summary>
	/// Select reports result 1.
	/// </summary>
	private void OnButtonSelect()
	{
		CloseAction(1);
	}
	/// <summary>
	/// Opens the awake skill dialog only in the new UI and only when the card has awake skills. The
	/// open delegate fires right after opening, and the close delegate fires from the dialog's
	/// callback.
	/// </summary>
	private void OnButtonAwake()
	{
		if (isNewUI && m_Info.awakeSkills != null && m_Info.awakeSkills.Length > 0)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/AwakeInfoDialog"));
			CardAwakeDialog dialog = obj.GetComponent<CardAwakeDialog>();
			dialog.Open(Utils.CutCardName(m_Info.name), m_Info.awakeSkills, m_Info.awakeSkillLevel, () => {
				if (onCloseAwakeDelegate != null)
				{
					onCloseAwakeDelegate();
				}
			});
			// For PICTBOOK and GACHA_RESULT, the dialog is moved 100 along negative z.
			if (m_type == TYPE.PICTBOOK || m_type == TYPE.GACHA_RESULT)
			{
				Vector3 pos = dialog.transform.position;
				pos.z -= 100;
				dialog.transform.position = pos;
			}
			
			if (onOpenAwakeDelegate != null)
			{
				onOpenAwakeDelegate();
			}
		}
	}

	/// <summary>
	/// The caller's delegate receives the result before any closing animation starts. Then the
	/// card, character and Mahoujin object leave, all buttons hide at once, and the object is
	/// destroyed when the base set reaches zero scale.
	/// </summary>
	private void CloseAction(int _result = 0)
	{
		if (onCloseCompleteDelegate != null)
		{
			onCloseCompleteDelegate(_result);
		}
		
		CardClose();
		CharaClose();
		
		MahoujinClose();
		
		iTween.ScaleTo(DaizaSet.gameObject,
		               iTween.Hash(
		            "scale",Vector3.zero,
		            "islocal",true,
		            "time",0.25f,
		            "easeType",iTween.EaseType.easeOutQuad,
		            "oncomplete","CloseAction_handler",
		            "oncompletetarget",this.gameObject
		            ));
		obj_button_view.SetActive(false);
		obj_button_close.SetActive(false);
		obj_button_decide.SetActive(false);
		obj_button_cancel.SetActive(false);
		obj_button_select.SetActive(false);
		m_buttonFavorite.gameObject.SetActive (false);
	}

	private void CloseAction_handler()
	{
		Close();
	}

	/// <summary>
	/// Only used with the old UI; the new UI scales newUI instead.
	/// </summary>
	private void scaleEvolution(Vector3 _target, float _time)
	{
		iTween.ScaleTo(m_evolCtrl,
		               iTween.Hash(
		            "scale", _target,
		            "islocal", false,
		            "time", _time,
		            "easeType", iTween.EaseType.easeOutQuad
		            ));
	}

	private void scaleNewUI(Vector3 _target, float _time)
	{
		iTween.ScaleTo(newUI,
		               iTween.Hash(
		            "scale", _target,
		            "islocal", false,
		            "time", _time,
		            "easeType", iTween.EaseType.easeOutQuad
		            ));
	}
	
	private void setFavoriteButton(bool isEnable)
	{
		// Picks the on or off sprite by name from the button's own atlas.
		exSprite sprite = (exSprite)m_buttonFavorite.gameObject.GetComponent(typeof(exSprite));
		if (isEnable)
		{
			sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("card_detail_evolution_favbtn_on"),false);
		}
		else
		{
			sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("card_detail_evolution_favbtn_off"),false);
		}
	}
	
	/// <summary>
	/// Old UI layout with fixed 32-unit spacing. Example with evolMax 3: base width 48 + 96 = 144,
	/// text at x -120, balls at -88, -56 and -24. When evolNum equals evolMax, every ball also gets
	/// a looping sweep, each starting 0.02 later than the last.
	/// </summary>
	private void createEvolBalls(int elemType, int evolNum, int evolMax)
	{
		if (evolMax > 0)
		{
			float baseWidth = 48 + (evolMax * 32);
			float startPosX = -(24 + (evolMax * 32));
			
			m_evolBall = new CardEvolBall[evolMax];
			m_evolBase.width = baseWidth;
			m_evolText.transform.localPosition = new Vector3(startPosX, 0, -1);
			
			for(int i = 0; i<evolMax; i++)
			{
				m_evolBall[i] = (CardEvolBall)((GameObject)Instantiate(Resources.Load("Prefabs/Card/CardEvolBall"))).GetComponent(typeof(CardEvolBall));
				m_evolBall[i].transform.parent = m_evolCtrl.transform;
				m_evolBall[i].transform.localPosition = new Vector3(startPosX+((i+1) * 32), 0, -1);
				
				if (i < evolNum)
				{
					m_evolBall[i].setElement(elemType);
				}
				else
				{
					m_evolBall[i].setBlack();
				} 
				
				if (evolMax == evolNum)
				{
					GameObject panelSweep = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/PanelSweepAnalog"));
					LoopAnimCtrl panelLoopCtrl = (LoopAnimCtrl)panelSweep.GetComponent(typeof(LoopAnimCtrl));
					panelSweep.transform.parent = m_evolCtrl.transform;
					panelSweep.transform.localPosition = new Vector3((startPosX+((i+1) * 32)), 0, -5);
					panelSweep.transform.localScale = new Vector3(0.33f, 0.33f, 1);
					panelLoopCtrl.setStartTime(1.0f + i * 0.02f);
					panelLoopCtrl.setPerTime(2.0f);
				}
			}
		}
	}

	/// <summary>
	/// New UI layout: the balls are centred together with the title, each counted as 27 wide with
	/// no gap. When the card is fully evolved, each ball carries its own sweep child, whose start
	/// times are 1.0, 1.02, 1.04 and so on.
	/// </summary>
	private void createNewEvolBalls(int elemType, int evolNum, int evolMax)
	{
		if (evolMax > 0)
		{
			m_evolBall = new CardEvolBall[evolMax];

			List<GameObject> objects = new List<GameObject>();
			List<float> widths = new List<float>();
			objects.Add(m_new_evo_title.gameObject);
			widths.Add(m_new_evo_title.width);

			for (int i = 0; i < evolMax; i++)
			{
				m_evolBall[i] = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/CardEvolBall"))).GetComponent<CardEvolBall>();
				m_evolBall[i].transform.parent = m_new_evolCtrl.transform;
				m_evolBall[i].transform.localPosition = new Vector3(0, 0, -1);
				
				if (i < evolNum)
				{
					m_evolBall[i].setElement(elemType);
				}
				else
				{
					m_evolBall[i].setBlack();
				} 

				objects.Add(m_evolBall[i].gameObject);
				widths.Add(27);

				if (evolMax == evolNum)
				{
					GameObject panelSweep = GameObject.Instantiate(Resources.Load("Prefabs/Card/PanelSweepAnalog")) as GameObject;
					LoopAnimCtrl panelLoopCtrl = panelSweep.GetComponent<LoopAnimCtrl>();
					panelSweep.transform.parent = m_evolBall[i].transform;
					panelSweep.transform.localPosition = new Vector3(0, 0, -1);
					panelSweep.transform.localScale = new Vector3(0.33f, 0.33f, 1);
					panelLoopCtrl.setStartTime(1.0f + i * 0.02f);
					panelLoopCtrl.setPerTime(2.0f);
				}
			}

			CenteringObjects(objects.ToArray(), widths.ToArray(), 0);
		}
	}

	/// <summary>
	/// Centres the breed title and the measured breed text as a pair, with a gap of 2.
	/// </summary>
	private void CenteringBreedText()
	{
		GameObject[] breedObjects = {m_new_breed_title.gameObject, m_new_text_breed.gameObject};
		float textWidth = GetSpriteFontWidth(m_new_text_breed);
		float[] breedWidth = {m_new_breed_title.width, textWidth};
		CenteringObjects(breedObjects, breedWidth, 2.0f);
	}

	/// <summary>
	/// Measures the text with CalculateSize and returns twice lenXMaxReal as the width used for
	/// centring.
	/// </summary>
	float GetSpriteFontWidth(exSpriteFont spriteFont)
	{
		float[] scaleX;
        float[] scaleY;
        float lenXMaxReal, lenYMaxReal, lenXMaxVisible, lenYMaxVisible;
        spriteFont.CalculateSize(out scaleX, out scaleY, out lenXMaxReal, out lenYMaxReal, out lenXMaxVisible, out lenYMaxVisible);
		// ことごとく->こと表記でサイズがおかしくなる
		float ret = lenXMaxReal * 2;
		return ret;
	}

	// spaceはwidthの差分を埋める補正値
	void CenteringObjects(GameObject[] objects, float[] widths, float space)
	{
		if (objects.Length != widths.Length)
		{
			return;
		}

		// Starting at -space means n widths add only n-1 gaps.
		float sum = -space;
		foreach (var item in widths)
		{
			sum += item;
			sum += space;
		}

		float startX = -sum / 2;
		float posX = startX;
		for (int i = 0; i < objects.Length; i++)
		{
			GameObject obj = objects[i];
			float width = widths[i];

			Vector3 pos = obj.transform.localPosition;
			pos.x = posX + (width / 2);
			obj.transform.localPosition = pos;

			posX += width + space;
		}
	}

	/// <summary>
	/// Creates one CardAwakeBall per awake skill under the border; balls with an index below
	/// awakeSkillLevel are enabled. Example: 3 skills at level 2 enable the first two, and the
	/// border width becomes the title width plus 81 plus 15.
	/// </summary>
	void CreateAwakeBalls()
	{
		List<GameObject> objects = new List<GameObject>();
		List<float> widths = new List<float>();
		float awakeBorderWidth = 0;
		
		// template
		objects.Add(m_awake_title.gameObject);
		widths.Add(m_awake_title.width);
		awakeBorderWidth += m_awake_title.width;

		for (int i = 0; i < m_Info.awakeSkills.Length; i++)
		{
			bool enable = i < m_Info.awakeSkillLevel;
			CardAwakeBall ball = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/CardAwakeBall"))).GetComponent<CardAwakeBall>();
			SkillData skill = m_Info.awakeSkills[i];
			ball.SetBall(skill, enable);
			ball.transform.parent = m_awake_border.transform;
			ball.transform.localPosition = new Vector3(0, 0, -1);
			
			objects.Add(ball.gameObject);
			widths.Add(27);
			awakeBorderWidth += 27;
		}
		
		CenteringObjects(objects.ToArray(), widths.ToArray(), 0);
		m_awake_border.width = awakeBorderWidth + 15;
		m_awake_border.Commit();
	}


	// skills
	private void OnPressedAnswerSkill(EX2D_Button button)
	{
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, m_Info.skill_1, m_Info.skill_1_detail);
	}

	private void OnPressedSpecialSkill(EX2D_Button button)
	{
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		// When the timing is positive, the detail and timing are formatted into the
		// CARD_SKILL_DESCRIPTION string.
		string detail = m_Info.skill_2_timing > 0 ? 
			string.Format(GameString.GetString("CARD_SKILL_DESCRIPTION"), m_Info.skill_2_detail, m_Info.skill_2_timing) : 
				m_Info.skill_2_detail;
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, m_Info.skill_2, detail);
	}

	private void OnPressedExp(EX2D_Button button)
	{
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		
		bool isLvMax = m_Info.lv_now >= m_Info.lv_max;
		// "#,0" adds group separators from the current culture; with commas, 12345 shows as
		// 12,345.
		string expDescription = string.Format(GameString.GetString("CARD_EXT_DETAIL"),
		                                      m_Info.cost ,
		                                      m_Info.lv_now, m_Info.lv_max,
		                                      m_Info.exp_now.ToString("#,0"),
		                                      isLvMax ? MAX_LEVEL_EXP_VIEW : m_Info.exp_next.ToString("#,0"));
		
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, Utils.CutCardName(m_Info.name), expDescription);
	}

	bool hpToggle = false;
	/// <summary>
	/// Starts an endless fade loop: the fade-out (0.3 delay, 0.5 time) calls the fade-in, whose
	/// completion calls the fade-out again, for as long as this object lives.
	/// </summary>
	void HPToggle()
	{
		new_text_Hp.renderer.material.shader = fadeShader;
		HPToggleFadeOut();
	}

	/// <summary>
	/// The text and colours swap at the start of the fade-in, while alpha is 0, so the change can't
	/// be seen. It alternates between "+" plus the addition and the plain HP, each with its own
	/// colour pair.
	/// </summary>
	void HPToggleFadeIn()
	{
		iTween.ColorTo(new_text_Hp.gameObject, 
		               iTween.Hash("alpha", 1.0f,
		            "time", 0.5f,
		            "namedcolorvalue", "_Color",
		            "oncomplete", "HPToggleFadeOut",
		            "oncompletetarget", this.gameObject));
		hpToggle = !hpToggle;
		
		if (hpToggle)
		{
			new_text_Hp.topColor = new Color(27 / 255.0f, 178 / 255.0f, 2 / 255.0f);
			new_text_Hp.botColor = new Color(27 / 255.0f, 178 / 255.0f, 2 / 255.0f);
			new_text_Hp.text = "+" + m_Info.hpAddition.ToString();
			new_text_Hp.Commit();
		}
		else
		{
			new_text_Hp.topColor = new Color(53 / 255.0f, 6 / 255.0f, 4 / 255.0f);
			new_text_Hp.botColor = new Color(53 / 255.0f, 6 / 255.0f, 4 / 255.0f);
			new_text_Hp.text = m_Info.hp.ToString();
			new_text_Hp.Commit();
		}
	}

	void HPToggleFadeOut()
	{
		iTween.ColorTo(new_text_Hp.gameObject, 
		               iTween.Hash("alpha", 0.0f,
		           "delay", 0.3f,
		            "time", 0.5f,
		            "namedcolorvalue", "_Color",
		            "oncomplete", "HPToggleFadeIn",
		            "oncompletetarget", this.gameObject));
	}

	bool atkToggle = false;
	/// <summary>
	/// Same fade loop as HPToggle, applied to the attack label.
	/// </summary>
	void ATKToggle()
	{
		new_text_Atk.renderer.material.shader = fadeShader;
		ATKToggleFadeOut();
	}
	
	/// <summary>
	/// Alternates between "+" plus the attack addition and the plain attack value, swapping while
	/// the label is invisible.
	/// </summary>
	void ATKToggleFadeIn()
	{
		iTween.ColorTo(new_text_Atk.gameObject, 
		               iTween.Hash("alpha", 1.0f,
		            "time", 0.5f,
		            "namedcolorvalue", "_Color",
		            "oncomplete", "ATKToggleFadeOut",
		            "oncompletetarget", this.gameObject));
		atkToggle = !atkToggle;
		
		if (atkToggle)
		{
			new_text_Atk.topColor = new Color(27 / 255.0f, 178 / 255.0f, 2 / 255.0f);
			new_text_Atk.botColor = new Color(27 / 255.0f, 178 / 255.0f, 2 / 255.0f);
			new_text_Atk.text = "+" + m_Info.atkAddition.ToString();
			new_text_Atk.Commit();
		}
		else
		{
			new_text_Atk.topColor = new Color(53 / 255.0f, 6 / 255.0f, 4 / 255.0f);
			new_text_Atk.botColor = new Color(53 / 255.0f, 6 / 255.0f, 4 / 255.0f);
			new_text_Atk.text = m_Info.atk.ToString();
			new_text_Atk.Commit();
		}
	}
	
	void ATKToggleFadeOut()
	{
		iTween.ColorTo(new_text_Atk.gameObject, 
		               iTween.Hash("alpha", 0.0f,
		            "delay", 0.3f,
		            "time", 0.5f,
		            "namedcolorvalue", "_Color",
		            "oncomplete", "ATKToggleFadeIn",
		            "oncompletetarget", this.gameObject));
	}

	bool costToggle = false;
	/// <summary>
	/// Same fade loop as HPToggle, applied to the cost label.
	/// </summary>
	void CostToggle()
	{
		new_text_Cost.renderer.material.shader = fadeShader;
		CostToggleFadeOut();
	}
	
	void CostToggleFadeIn()
	{
		iTween.ColorTo(new_text_Cost.gameObject, 
		               iTween.Hash("alpha", 1.0f,
		            "time", 0.5f,
		            "namedcolorvalue", "_Color",
		            "oncomplete", "CostToggleFadeOut",
		            "oncompletetarget", this.gameObject));
		costToggle = !costToggle;
		
		// One state shows "-" plus the boost with an outline; the other shows the plain cost
		// without an outline.
		if (costToggle)
		{
			new_text_Cost.topColor = new Color(182 / 255.0f, 250 / 255.0f, 152 / 255.0f);
			new_text_Cost.botColor = new Color(1.0f, 1.0f, 1.0f);
			new_text_Cost.outlineColor = new Color(7 / 255.0f, 123 / 255.0f, 4 / 255.0f);
			new_text_Cost.useOutline = true;
			new_text_Cost.text = "-" + m_Info.costBoost.ToString();
			new_text_Cost.Commit();
		}
		else
		{
			new_text_Cost.topColor = new Color(1.0f, 1.0f, 1.0f);
			new_text_Cost.botColor = new Color(1.0f, 1.0f, 1.0f);
			new_text_Cost.useOutline = false;
			new_text_Cost.text = m_Info.cost.ToString();
			new_text_Cost.Commit();
		}
	}
	
	void CostToggleFadeOut()
	{
		iTween.ColorTo(new_text_Cost.gameObject, 
		               iTween.Hash("alpha", 0.0f,
		            "delay", 0.3f,
		            "time", 0.5f,
		            "namedcolorvalue", "_Color",
		            "oncomplete", "CostToggleFadeIn",
		            "oncompletetarget", this.gameObject));
	}

    #region sns share

    /// <summary>
    /// There is no share panel in TUTORIAL or PICTBOOK. The first show builds it with a message
    /// formatted from the gacha or card string, the rarity text and the shortened name; later shows
    /// only reactivate it.
    /// </summary>
    private void SetSnsButton_us(bool isShow)
    {
        if (m_type == TYPE.TUTORIAL || m_type == TYPE.PICTBOOK)
        {
            return;
        }
		
		if(isShow){
			if(postSns == null)
			{
				string fbFormat;
				if(m_type == TYPE.GACHA_RESULT)
				{
					fbFormat = GameString.GetString("POST_FEED_GACHA");
				}else{
					fbFormat = GameString.GetString("POST_FEED_CARD");
				}
				string rarity = Utils.GetRarityText(m_Info.rarity);
				string name = Utils.CutCardName(m_Info.name);
				
				string message = string.Format(fbFormat, rarity, name);
			
	            postSns = (GameObject)Instantiate(Resources.Load("Prefabs/Friend/PostSns"));
	            postSns.transform.parent = this.transform;
	            postSns.transform.localPosition = new Vector3(190, 295, 0);
	            postSns.GetComponent<PostSns>().Open(false, message, () => { });
			}else{
				postSns.SetActive(true);
			}
		}else{
			// Only reached after a show has created postSns, because CardInit shows the panel
			// before IsCardOn lets the full-view handler hide it.
			postSns.SetActive(false);
		}

    }

    #endregion
}
