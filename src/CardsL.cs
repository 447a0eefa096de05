/*
 * Shows one large card and handles touches on it. The card is identified by its GameObject name,
 * parsed as an int and passed through MixParamPurge to give the index used for every CardManager
 * lookup. Start fills the image, frame, skill and rarity icons, the HP, ATK and cost texts, and
 * the evolution stamp. A press starts a 0.2 s timer. Either the timer or a drag 30 units down in y
 * "catches" the card: it scales up and shows a swipe guide. A release 30 or more units below the
 * press point asks CardManager to remove the card, a plain tap opens the status view, and
 * ResetCatchParams undoes the catch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Consts;


public class CardsL : MonoBehaviour {
	///-------------------
	/// Define
	private const int CardMoveOnValY = 30;
	///-------------------
	/// Parameter
	/// カードフレームの種類
	public exSprite CardBody;
	/// カード画像の表示用ゲームオブジェクト
	public GameObject CardChara;
	/// <summary>
	/// The drag threshold is CardMoveOnValY (30). For example, pressing at y 100 and releasing at y
	/// 70 removes the card, while releasing at y 71 does not.
	/// </summary>
	public exSprite CardIconSkill;
	public exSprite CardIconRarity;
	private UnityEngine.Vector3 in_point;
	/// <summary>
	/// IsCardCatch is true once a drag or the timer has caught the card. release_mode becomes 1 at
	/// the same point and blocks the tap path.
	/// </summary>
	private bool IsCardCatch = false;
	private int release_mode = 0;
	public exSpriteFont exText_val1;
	public exSpriteFont exText_val2;
	public exSpriteFont exText_val3;
	private GameObject swipeguide_obj;
	public exSprite EvolStampIcon;
	// 07/31　カードに触れた時のアニメーション追加
	private bool IsCatchAnimOn = false;
	private UnityEngine.Vector3 DefaultScale;

	/// <summary>
	/// カードの種類を取得
	/// </summary>
	/// <returns>The card type.</returns>
	private int GetCardType()
	{
		// int.Parse throws on a non-numeric object name, so the card's name must be its number.
		string name = this.gameObject.name;
		int param = int.Parse( name );
		int result;
		result = EL_Singleton<CardManager>.GetInstance().GetCardsTypes(EL_Singleton<CardManager>.GetInstance().MixParamPurge(param));
        return result;
	}
	private int GetCardIndex(){
		string name = this.gameObject.name;
		int param = int.Parse( name );
		
        return EL_Singleton<CardManager>.GetInstance().MixParamPurge(param);
	}

	private string GetCardIndexString()
	{
		string name = this.gameObject.name;
		return name;
	}


	///	<summary>
	///	カード画像を指定したキャラクター画像に差し替えるメソッド
	///	</summary>
	private void SetCardImage()
	{
		// Loads the card's texture from CardManager and applies it to the character renderer's
		// material.
		int catd_id = GetCardIndex();
		Texture2D tempTexture =	EL_Singleton<CardManager>.GetInstance().GetTexture2D(catd_id, 3);
		CardChara.renderer.material.mainTexture	= tempTexture;
	}

    /// <summary>
    /// スキルタイプ: 1  - スキルA
    /// スキルタイプ: 2  - スキルB
    /// スキルタイプ: 3  - スキルC
    /// </summary>
    private int getCardSkillType()
    {
		int catd_id = GetCardIndex();
        int skill_type = EL_Singleton<CardManager>.GetInstance().GetCardsSkillTypes(catd_id);
        return skill_type;
    }

	private int getCardRarity()
    {
		int catd_id = GetCardIndex();
        int rarity = EL_Singleton<CardManager>.GetInstance().GetCardsRaritys(catd_id);
        return rarity;
    }

    /// <summary>
    /// exSprite filename changing.
    /// </summary>
    private void setEX2DIndex(exSprite sprite, string filename)
    {
        // An empty filename hides the sprite instead of looking it up, so unmapped skill or rarity
        // values, such as rarity 9, leave no icon.
        if (filename != string.Empty)
        {
            sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(filename));
            sprite.Commit();
        }
        else
        {
            sprite.enabled = false;
        }
        return;
    }

    /// <summary>
    /// ファイル名をかえす
    /// </summary>
    private string getSkillIconFileName()
    {
        string result = string.Empty;
        // Values 1 to 3 map to atlas names. Any other value gives an empty name, which
        // setEX2DIndex turns into a hidden icon.
        if (getCardSkillType() == 1)        // 攻撃
        {
            result = "icon_skill_attack";
        }
        else if (getCardSkillType() == 2)   // 回復
        {
            result = "icon_skill_recovery";
        }
        else if (getCardSkillType() == 3)   // 防御
        {
            result = "icon_skill_defense";
        }
        else                                // ダミー用
        {
            result = string.Empty;
        }
        return result;
    }

	private string getRarityFileName()
    {
        string result = string.Empty;
        // Rarities 1 to 8 map to atlas names. Any other value gives an empty name and a hidden
        // icon.
        if (getCardRarity() == 1)        // C
        {
            result = "rare_C";
        }
        else if (getCardRarity() == 2)   // C+
        {
            result = "rare_Cplus";
        }
        else if (getCardRarity() == 3)   // B
        {
            result = "rare_B";
        }
        else if (getCardRarity() == 4)   // B+
        {
            result = "rare_Bplus";
        }
        else if (getCardRarity() == 5)   // A
        {
            result = "rare_A";
        }
        else if (getCardRarity() == 6)   // A+
        {
            result = "rare_Aplus";
        }
        else if (getCardRarity() == 7)   // S
        {
            result = "rare_S";
        }
        else if (getCardRarity() == 8)   // SS
        {
            result = "rare_SS";
        }
        else                                // ダミー用
        {
            result = string.Empty;
        }
        return result;
    }

    private void setEX2DEvolStampIcon()
    {
		// Updated only for real cards. Race 1 shows the stamp, and 0 or any other race hides it.
		if( !EL_Singleton<CardManager>.GetInstance().GetIsNoCard(GetCardIndex()) ){
			if( EL_Singleton<CardManager>.GetInstance().GetCardsRace(GetCardIndex()) == 0 ){
				/* Normal */
				EvolStampIcon.gameObject.GetComponent<exSprite>().enabled = false;
				EvolStampIcon.gameObject.GetComponent<exSprite>().Commit();
			}else if( EL_Singleton<CardManager>.GetInstance().GetCardsRace(GetCardIndex()) == 1 ){
				/* Evol */
				EvolStampIcon.gameObject.GetComponent<exSprite>().enabled = true;
				EvolStampIcon.gameObject.GetComponent<exSprite>().Commit();
			}else{
				EvolStampIcon.gameObject.GetComponent<exSprite>().enabled = false;
				EvolStampIcon.gameObject.GetComponent<exSprite>().Commit();
			}
		}
    }

	// Use this for initialization
	void Start () {
		// SetCardFrame also sets the skill and rarity icons, so Start covers every visual part of
		// the card.
		SetCardImage();
		
		SetCardFrame(CardBody, GetCardType());
		
		exText_val1.GetComponentInChildren<exSpriteFont>().text = EL_Singleton<CardManager>.GetInstance().getCardsHPs(GetCardIndex()).ToString();
		exText_val1.GetComponentInChildren<exSpriteFont>().Commit();
		exText_val2.GetComponentInChildren<exSpriteFont>().text = EL_Singleton<CardManager>.GetInstance().getCardsATKs(GetCardIndex()).ToString();
		exText_val2.GetComponentInChildren<exSpriteFont>().Commit();
		exText_val3.GetComponentInChildren<exSpriteFont>().text = EL_Singleton<CardManager>.GetInstance().getCardsCosts(GetCardIndex()).ToString();
		exText_val3.GetComponentInChildren<exSpriteFont>().Commit();
		setEX2DEvolStampIcon();
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// 取得したattributeに応じたカードフレームに変更する
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	/// <param name="attr">Attr.</param>
	private void SetCardFrame(exSprite sprite, int attr)
	{
		string name = string.Empty;
		
		// Compares the GetCardType result against CardRarity R, B and G to choose the frame name.
		switch( attr )
		{
			case (int)CardRarity.R:
				name = "card_frame3";
				break;
			case (int)CardRarity.B:
				name = "card_frame1";
				break;
			case (int)CardRarity.G:
				name = "card_frame2";
				break;
			default:
				break;
		}
		
		int index = sprite.atlas.GetIndexByName(name);
		sprite.SetSprite(sprite.atlas, index);
		sprite.Commit();
        setEX2DIndex(CardIconSkill, getSkillIconFileName());
		setEX2DIndex(CardIconRarity, getRarityFileName());
		return;
	}
	
	private void CardCatchScaleTween(float in_y = 0f, float in_x = 0f){
		// 0.1 s easeOutBack scale tween to the given size. The completion handler only logs.
		iTween.ScaleTo(this.gameObject,iTween.Hash(	"y",
										in_y,
										"x",
										in_x,
										"time",
										0.1f,
										"easeType",
										iTween.EaseType.easeOutBack,
										"oncomplete",
										"CardCatchTween_CompleteHandler",
										"oncompletetarget",
										gameObject));
	}
	
	private void CardCatchTween_CompleteHandler(){
		
		Debug.Log("|----CardCatchTween_CompleteHandler----|");
		//end
		Debug.Log("|------------------------------------------|");
	}

	void CardCatchScaleTween2(float in_y = 0f, float in_x = 0f){
		iTween.ScaleTo(this.gameObject,iTween.Hash(	"y",
										in_y,
										"x",
										in_x,
										"time",
										0.1f,
										"easeType",
										iTween.EaseType.easeOutBack,
										"oncomplete",
										"CardCatchTween_CompleteHandler2",
										"oncompletetarget",
										gameObject));
	}
	
	private void CardCatchTween_CompleteHandler2(){
		
		Debug.Log("|----CardCatchTween_CompleteHandler----|");
		//end
		Debug.Log("|------------------------------------------|");
		// Clearing this lets a later catch store DefaultScale again and re-enables the tap path.
		IsCatchAnimOn = false;
	}
	
	private void OnButtonPressed(UnityEngine.Vector3 dest){
		// Ignored while touch is locked, the submit back is active, or the status view is open.
		if (EL_Singleton<CardManager>.GetInstance().isTouchLocked()){return;}

		Debug.Log("CardsL OnButtonPressed : " + GetCardIndex());
		if( EL_Singleton<CardManager>.GetInstance().GetIsSubmitBack() || EL_Singleton<CardManager>.GetInstance().getIsCardStatusView() ){return;}

		// Restarts the timer and records the press point that later move and release calls measure
		// against.
		StopCoroutine("OnButtonPressTimer");
		this.in_point = dest;
		StartCoroutine("OnButtonPressTimer");
		return;
	}

	IEnumerator OnButtonPressTimer(){
		// Holding for 0.2 s forces a catch: release_mode is set to 1 first, so OnButtonMoved
		// catches the card even with no movement.
		yield return new WaitForSeconds(0.2f);

			Debug.Log("OnButtonPressTimer  END");
			release_mode = 1;
			OnButtonMoved(in_point);
		yield break;
	}

	
	/* ドラック開始 */
	void SwipeGuideEnable(){
		// During the power-up tutorial in MIX mode the card shows no catch visuals, and the timer
		// is left running.
		if( EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.MIX 
			&& EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() == (int)TUTORIAL_ID.CARD_SALE ){
			//DO NOTHING
		}
		else
		{
			StopCoroutine("OnButtonPressTimer");
			// add Scale tween
			if( ! IsCatchAnimOn ){
				// The scale is stored before enlarging by 1.2 so that ResetCatchParams can restore
				// it. The IsCatchAnimOn check prevents storing an already enlarged scale.
				DefaultScale = gameObject.transform.localScale;	//トランスフォームをストック
				IsCatchAnimOn = true;
				CardCatchScaleTween(DefaultScale.x*1.2f,DefaultScale.y*1.2f);
				
				swipeguide_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Parts/swipeguide"));
		        swipeguide_obj.transform.parent = gameObject.transform;
		        // The guide is parented to the card and placed 40 units below it and 40 nearer in
		        // z.
		        swipeguide_obj.transform.position = new Vector3( gameObject.transform.position.x, gameObject.transform.position.y-40.0f, gameObject.transform.position.z-40.0f);
			}else{
				//DO NOTHING
			}
		}
		return;
	}
	
	void OnButtonMoved(UnityEngine.Vector3 dest){
		if (EL_Singleton<CardManager>.GetInstance().isTouchLocked()){return;}

		Debug.Log("CardsL OnButtonMoved : " + GetCardIndex());
		if( EL_Singleton<CardManager>.GetInstance().GetIsSubmitBack() || EL_Singleton<CardManager>.GetInstance().getIsCardStatusView() ){return;}
		
		StopCoroutine("OnButtonPressTimer");
		// ADD, MIX and EVOL use identical catch logic, and LIST ignores drags.
		switch( EL_Singleton<CardManager>.GetInstance().GetMode() ){
			case (int)CardManager.CardManagerMode.ADD:
				if( !IsCardCatch && in_point.y >= dest.y + CardMoveOnValY ){
					release_mode = 1;
				}
				
				if( !IsCardCatch ){
					if(release_mode == 1 ){
						IsCardCatch = true;
						SwipeGuideEnable();
					}
				}
				break;

			case (int)CardManager.CardManagerMode.MIX:
				if( !IsCardCatch && in_point.y >= dest.y + CardMoveOnValY ){
					release_mode = 1;
				}
				
				if( !IsCardCatch ){
					if(release_mode == 1 ){
						IsCardCatch = true;
						SwipeGuideEnable();
					}
				}
				break;


			case (int)CardManager.CardManagerMode.EVOL:
				/* 01/29 バグ修正 */
				if( !IsCardCatch && in_point.y >= dest.y + CardMoveOnValY ){
					release_mode = 1;
				}
				
				if( !IsCardCatch ){
					if(release_mode == 1 ){
						IsCardCatch = true;
						SwipeGuideEnable();
					}
				}
				break;
				
			case (int)CardManager.CardManagerMode.LIST:
				break;
			
			default:
				break;
		}
	}
	
	void OnButtonReleased(UnityEngine.Vector3 dest){
		if (EL_Singleton<CardManager>.GetInstance().isTouchLocked()){return;}

		Debug.Log("CardsL OnButtonReleased : " + GetCardIndex());
		StopCoroutine("OnButtonPressTimer");
		// A caught card is removed only if the release is at least CardMoveOnValY below the press
		// point. The removal call depends on the mode: deck, mix or evolution.
		switch( EL_Singleton<CardManager>.GetInstance().GetMode() ){
		case (int)CardManager.CardManagerMode.ADD:
			if( IsCardCatch ){
				IsCardCatch = false;
				if( in_point.y >= dest.y+CardMoveOnValY ){
					EL_Singleton<CardManager>.GetInstance().CardDeckCardRemove(in_point, this.gameObject.name);
				}
			}
			break;


		case (int)CardManager.CardManagerMode.MIX:
			// While the tutorial id is CARD_SALE, releases in MIX never remove a card.
			// ResetCatchParams still clears the catch below.
			if( EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() == (int)TUTORIAL_ID.CARD_SALE ){
				//DO NOTHING
			}
			else if( IsCardCatch ){
				IsCardCatch = false;
				if( in_point.y >= dest.y+CardMoveOnValY ){
					EL_Singleton<CardManager>.GetInstance().CardMixCardRemove(in_point, this.gameObject.name);
				}
			}
			break;


		case (int)CardManager.CardManagerMode.EVOL:
			if( IsCardCatch ){
				IsCardCatch = false;
				if( in_point.y >= dest.y+CardMoveOnValY ){
					EL_Singleton<CardManager>.GetInstance().CardEvolCardRemove(in_point, this.gameObject.name);
				}
			}
			break;

		case (int)CardManager.CardManagerMode.LIST:
			break;
		
		default:
			break;
		}
		
		ResetCatchParams();
	}
	
	void OnCardsHit(EX2D_Button button){
		if (EL_Singleton<CardManager>.GetInstance().isTouchLocked()){return;}

		// Counts as a tap only when no catch or catch animation is pending. In EVOL mode it shows
		// the evolution base card rather than this card, and a level of 0 shows nothing.
		if( release_mode != 1 && !IsCardCatch && !IsCatchAnimOn ){
			int card_id;
			if( EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.EVOL ){
				card_id = EL_Singleton<CardManager>.GetInstance().getEvolBaseIndex();
			}else{
				card_id = GetCardIndex();
			}
			int card_lv = EL_Singleton<CardManager>.GetInstance().getCardsLVs(card_id);
			
			if( card_lv != 0 ){
				EL_Singleton<CardManager>.GetInstance().CardManager_SEPlay( (int)CardManager.CM_SFX.DECISION );
				
            	EL_Singleton<CardManager>.GetInstance().cardStatusViewInit(card_id);
			}
		}
		ResetCatchParams();
		return;
    }
	
	void ResetCatchParams(){
		// Stops the timer, removes the swipe guide, tweens back to DefaultScale if enlarged, and
		// clears release_mode, so the next press starts fresh.
		StopCoroutine("OnButtonPressTimer");
		if( IsCardCatch ){
			IsCardCatch = false;
		}
		if( swipeguide_obj ){
			GameObject.Destroy(swipeguide_obj);
		}
		if( IsCatchAnimOn ){
			CardCatchScaleTween2(DefaultScale.x,DefaultScale.y);
		}
		release_mode = 0;
		return;
	}
}
