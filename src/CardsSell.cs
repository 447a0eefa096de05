/*
 * Drives one card tile in a card list. Start parses the card number from the GameObject name,
 * looks up type, rarity, race and picture in the CardManager singleton, and paints the frame,
 * rarity icon, stamp and picture. In mode 3 the frame and rarity come from evolution-material data
 * instead, the picture waits in Update for the manager's load flag, and setCovers lays or removes
 * an overlay prefab every frame. Press, move and release messages make a drag toward lower y,
 * which in mix or sell mode asks the manager to remove the card.
 */
using UnityEngine;

public class CardsSell : MonoBehaviour
{
	public exSprite CardBody;
	public GameObject CardChara;
	public exSprite CardIconRarity;

	[SerializeField]
	private exSprite m_favoriteIcon;

	/// <summary>
	/// Drag threshold in world y units: the pointer counts as dragged only when dest.y is at most
	/// in_point.y - 80.
	/// </summary>
	private const int CardMoveOnValY = 80;
	/// <summary>
	/// Pointer position from the press; move and release compare against it, and it is passed to
	/// the manager's remove calls.
	/// </summary>
	private Vector3 in_point;
	/// <summary>
	/// Set by OnButtonMoved once the threshold is crossed; OnButtonReleased acts only while it is
	/// true and clears it.
	/// </summary>
	private bool IsCardCatch = false;
	/// <summary>
	/// Becomes 1 when a move crosses the threshold; nothing in this class sets it back to 0, so
	/// after the first crossing any later move sets IsCardCatch at once.
	/// </summary>
	private int release_mode = 0;
	/// <summary>
	/// Swipe guide spawned as a child on press and destroyed on release or hit.
	/// </summary>
	private GameObject swipeguide_obj;

	/// <summary>
	/// Local latch so the evolution texture is assigned once, on the first Update after the
	/// manager's load flag turns true.
	/// </summary>
	private bool CARDS_EVOL_IMAGE_LOAD_COMPLETE = false;

	public exSprite EvolStampIcon;

	//	Card cover process
	private GameObject cardsCover;
	/// <summary>
	/// True from setCover until CoverClear; while it is true, setCovers repositions cardsCover on
	/// each call and spawns no second cover.
	/// </summary>
	private bool IsSetCardCover = false;


	//card catch scaling animation
	private bool IsCatchAnimOn;
	/// <summary>
	/// Resting scale captured on press before growing, so release tweens back to it rather than to
	/// a mid-animation size; IsCatchAnimOn blocks a new capture until the shrink tween completes.
	/// </summary>
	private Vector3 DefaultScale;

	/// <summary>
	/// int.Parse throws FormatException if the GameObject name is not numeric; the parsed value
	/// goes through MixParamPurge before the type lookup that SetCardFrame uses to pick a frame.
	/// </summary>
	private int GetCardType()
	{
		string strName = this.gameObject.name;
		int iName = int.Parse(strName);
		int attr = EL_Singleton<CardManager>.GetInstance().GetCardsTypes(EL_Singleton<CardManager>.GetInstance().MixParamPurge(iName));
		return attr;
	}
	
	/// <summary>
	/// Every per-card lookup below goes through this, so the GameObject name is the only link
	/// between this tile and its card data.
	/// </summary>
	private int GetCardIndex()
	{
		string strName = this.gameObject.name;
		int iName = int.Parse(strName);
		return EL_Singleton<CardManager>.GetInstance().MixParamPurge(iName);
	}
	
	private string GetCardIndexString()
	{
		string strName = this.gameObject.name;
		return strName;
	}
	
	/// <summary>
	/// The index from GetCardIndex is passed through MixParamPurge again before fetching texture
	/// slot 0.
	/// </summary>
	private void SetCardImage()
	{
		int Index = GetCardIndex();

		Texture2D texture = EL_Singleton<CardManager>.GetInstance().GetTexture2D(
			EL_Singleton<CardManager>.GetInstance().MixParamPurge(Index), 0);
		this.CardChara.renderer.material.mainTexture = texture;
	}



	private int getCardSkillType()
	{
		int Index = GetCardIndex();

		int iSkillIcon = EL_Singleton<CardManager>.GetInstance().GetCardsSkillTypes( Index);
		return iSkillIcon;
	}
	
	private int getCardRarity()
	{
		int Index = GetCardIndex();
		
		int iRarity = EL_Singleton<CardManager>.GetInstance().GetCardsRaritys( Index);
		
		return iRarity;
	}

	/// <summary>
	/// An empty name, as returned for an unmapped rarity, hides the sprite instead of looking up an
	/// atlas index.
	/// </summary>
	private void setEX2DIndex(exSprite sprite, string filename){


		if(filename != string.Empty){
			sprite.SetSprite(
				sprite.atlas,
				sprite.atlas.GetIndexByName(filename),
				false);
			sprite.Commit();
		}else{
			sprite.enabled = false;
		}
	}

	/// <summary>
	/// Skill types 1 to 3 map to attack, recovery and defense icon names; any other value returns
	/// an empty string. getCardSkillType is called again for each comparison.
	/// </summary>
	private string getSkillIconFileName()
	{
		string filename = string.Empty;
		if(getCardSkillType() == 1){
			filename = "icon_skill_attack";
		}else
		if(getCardSkillType() == 2){
			filename = "icon_skill_recovery";
		}else
		if(getCardSkillType() == 3){
			filename = "icon_skill_defense";
		}else
		{
			filename = string.Empty;
		}
		return filename;
	}

	/// <summary>
	/// The rarity chain below calls this once per comparison, so a single lookup can log up to
	/// eight times.
	/// </summary>
	private int getEvolSozaiRarity()
	{
		int Index = GetCardIndex();
		
		int iRarity = EL_Singleton<CardManager>.GetInstance().getEvolSozaiRarity( Index );
		
		Debug.Log("getEvolSozaiRarity : " + iRarity);	
		return iRarity;
	}

	/// <summary>
	/// For example, evolution-material rarity 4 returns rare_Bplus, while 9 or any value outside 1
	/// to 8 returns an empty string, so setEX2DIndex hides the icon.
	/// </summary>
	private string getRarityFileNameEvolParts()
	{
		//9 = N
		//1 = C
		//2 = C+
		//3 = B
		//4 = B+
		//5 = A
		//6 = A+
		//7 = S
		//8 = S+
		
		string filename = string.Empty;
		if(getEvolSozaiRarity() == 1){
			filename = "rare_C";
		}else
		if(getEvolSozaiRarity() == 2){
			filename = "rare_Cplus";
		}else
		if(getEvolSozaiRarity() == 3){
			filename = "rare_B";
		}else
		if(getEvolSozaiRarity() == 4){
			filename = "rare_Bplus";
		}else
		if(getEvolSozaiRarity() == 5){
			filename = "rare_A";
		}else
		if(getEvolSozaiRarity() == 6){
			filename = "rare_Aplus";
		}else
		if(getEvolSozaiRarity() == 7){
			filename = "rare_S";
		}else
		if(getEvolSozaiRarity() == 8){
			filename = "rare_SS";
		}else
		{
			filename = string.Empty;
		}
		return filename;
	}



	/// <summary>
	/// Value 8 yields rare_SS; 9 or any other unlisted value yields an empty string.
	/// </summary>
	private string getRarityFileName()
	{
		//9 = N
		//1 = C
		//2 = C+
		//3 = B
		//4 = B+
		//5 = A
		//6 = A+
		//7 = S
		//8 = S+

		string filename = string.Empty;
		if(getCardRarity() == 1){
			filename = "rare_C";
		}else
		if(getCardRarity() == 2){
			filename = "rare_Cplus";
		}else
		if(getCardRarity() == 3){
			filename = "rare_B";
		}else
		if(getCardRarity() == 4){
			filename = "rare_Bplus";
		}else
		if(getCardRarity() == 5){
			filename = "rare_A";
		}else
		if(getCardRarity() == 6){
			filename = "rare_Aplus";
		}else
		if(getCardRarity() == 7){
			filename = "rare_S";
		}else
		if(getCardRarity() == 8){
			filename = "rare_SS";
		}else
		{
			filename = string.Empty;
		}
		return filename;
	}
	
	/// <summary>
	/// Reads the texture array at Index - 1, so card index 1 uses element 0; an index of 0, or one
	/// past the array length, throws. Update calls this only after the manager's load flag is true.
	/// </summary>
	private void SetCardImageEvolParts()
	{
		Debug.Log("-----=====SetCardImageEvolParts=====-----");
		int Index = GetCardIndex();
		Debug.Log("c_num:"+Index);
		
		Texture2D texture = EL_Singleton<CardManager>.GetInstance().evol_sozai_textureArray[Index-1];
		this.CardChara.renderer.material.mainTexture = texture;
	}



	/// <summary>
	/// An empty slot leaves the stamp untouched. In mode 3 the stamp always shows; otherwise it
	/// shows only for race 1.
	/// </summary>
	private void SetEX2DEvolStampIcon(){
		if(EL_Singleton<CardManager>.GetInstance().GetIsNoCard(GetCardIndex()) == true)return;

		if(EL_Singleton<CardManager>.GetInstance().GetMode() == 3){
			this.EvolStampIcon.enabled = true;
			EvolStampIcon.Commit();
		}else
		if(EL_Singleton<CardManager>.GetInstance().GetCardsRace( GetCardIndex() ) == 0){
			this.EvolStampIcon.enabled = false;
			EvolStampIcon.Commit();
		}else
		if(EL_Singleton<CardManager>.GetInstance().GetCardsRace( GetCardIndex() ) == 1){
			this.EvolStampIcon.enabled = true;
			EvolStampIcon.Commit();
		}else{
			this.EvolStampIcon.enabled = false;
			EvolStampIcon.Commit();
		}
	}

	/// <summary>
	/// attr stays 0 in mode 3 because SetCardFrame replaces it there with the evolution-material
	/// attribute.
	/// </summary>
	void Start()
	{
		int attr = 0;
		// The favorite icon starts hidden; only setCovers turns it on, for a FAVORITE card in mode
		// 3.
		this.m_favoriteIcon.renderer.enabled = false;

		if(EL_Singleton<CardManager>.GetInstance().GetMode() != 3){
			// 進化合成以外なら
			attr = GetCardType();
		}

		// Outside mode 3 this also loads the card picture through SetCardImage.
		SetCardFrame(this.CardBody, attr);	

		
		Debug.Log("cardsell start");

		if(EL_Singleton<CardManager>.GetInstance().GetMode() == 3){
			setCovers();
		}

		SetEX2DEvolStampIcon();
	}

	/// <summary>
	/// In mode 3, this polls the manager's load flag each frame until the evolution texture can be
	/// set. It also re-runs setCovers every frame, so covers follow changes in the manager's
	/// evolution state.
	/// </summary>
	void Update(){
		// 画像データダウンロード待ち
		if(EL_Singleton<CardManager>.GetInstance().GetMode() == 3){
			if(!CARDS_EVOL_IMAGE_LOAD_COMPLETE){
				if(EL_Singleton<CardManager>.GetInstance().EVOL_IMAGE_LOAD_COMPLETE){
					CARDS_EVOL_IMAGE_LOAD_COMPLETE = true;
					SetCardImageEvolParts();
				}
			}
			setCovers();
		}


	}

	/// <summary>
	/// A card the manager reports as evolution-none gets one overlay, chosen by getEvolCardParam.
	/// DECK uses the deck cover, FAVORITE uses the disable cover and shows the favorite icon, and
	/// anything else uses the evol-none cover. Once the card is no longer evolution-none, the cover
	/// is destroyed.
	/// </summary>
	private void setCovers(){
		bool IsDestoryed = false;
		int Index;
		
		switch(EL_Singleton<CardManager>.GetInstance().GetMode()){
		case 3:
			Index = GetCardIndex();
			if(EL_Singleton<CardManager>.GetInstance().getEvolIsNone(Index)){
				if(!IsSetCardCover){
					IsDestoryed = false;
					if(EL_Singleton<CardManager>.GetInstance().getEvolCardParam(Index) == CardManager.EVOL_CARD_PARAM.DECK){
						cardsCover = setCover("CardList_CoverDeck");
						this.m_favoriteIcon.renderer.enabled = false;
					}else
					if(EL_Singleton<CardManager>.GetInstance().getEvolCardParam(Index) == CardManager.EVOL_CARD_PARAM.FAVORITE){
						cardsCover = setCover("CardList_CoverDisable");
						this.m_favoriteIcon.renderer.enabled = true;
					}else
					{
						cardsCover = setCover("CardList_Cover_EvolNone");
						this.m_favoriteIcon.renderer.enabled = false;
					}
				}
			}else{
				this.m_favoriteIcon.renderer.enabled = false;
				IsDestoryed = true;
			}
			break;
		default:
			this.m_favoriteIcon.renderer.enabled = false;
			break;
		}

		// Runs on every call while a cover exists, re-parenting it and snapping it back to the
		// card's current position.
		if(IsSetCardCover){
			setCoverPos(cardsCover);
		}
		// Reached after setCoverPos in the same call, so a cover can be repositioned and then
		// destroyed.
		if(IsDestoryed){
			CoverClear(cardsCover);
		}
	}
	
	//	Card Cover
	private GameObject setCover(string _str = ""){
		// Raising the flag first makes setCovers position this cover and skip spawning another;
		// the prefab path is Prefabs/Card/_Parts/ plus the given name.
		IsSetCardCover = true;
		//Cardのcoverを設置
		return (GameObject)Instantiate(
			Resources.Load(
				"Prefabs/Card/_Parts/"
				+_str
			)
		);
	}
	
	/// <summary>
	/// Puts the cover 10 higher in y and 50 lower in z than the card's world position, and resets
	/// local scale to one so the parent's scale applies.
	/// </summary>
	private void setCoverPos(GameObject _obj){
		_obj.transform.parent = this.gameObject.transform;
		_obj.transform.position = new Vector3(this.gameObject.transform.position.x,this.gameObject.transform.position.y+10,this.gameObject.transform.position.z-50);
		_obj.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// The flag is cleared before destroying, so a later setCovers call can lay a new cover.
	/// </summary>
	private void CoverClear(GameObject _obj){
		IsSetCardCover = false;
		Destroy(_obj);
	}

	/// <summary>
	/// The attr argument is used only outside mode 3; in mode 3 it is replaced by
	/// getEvolSozaiAttr(Index - 1).
	/// </summary>
	private void SetCardFrame(exSprite sprite, int attr)
	{
		int Index = GetCardIndex();
		Debug.Log("cnum:"+Index);
		switch(EL_Singleton<CardManager>.GetInstance().GetMode())
		{
		case 3:
			setEX2DIndex(CardIconRarity, getRarityFileNameEvolParts());
			attr = EL_Singleton<CardManager>.GetInstance().getEvolSozaiAttr(Index-1);
			break;
		default:
			SetCardImage();
			setEX2DIndex(CardIconRarity, getRarityFileName());		

			break;
		}



		string filename = string.Empty;

		// Attribute 0 picks own_frame3, 1 picks own_frame1 and 2 picks own_frame2; any other value
		// leaves the name empty for the atlas lookup.
		switch(attr)
		{
		case 0: filename = "own_frame3"; break;
		case 1: filename = "own_frame1"; break;
		case 2: filename = "own_frame2"; break;
		default: break;
		}

		
		int iSetFrameIndex = sprite.atlas.GetIndexByName(filename);
		sprite.SetSprite(sprite.atlas, iSetFrameIndex, false);
		sprite.Commit();
	}

	/// <summary>
	/// Tweens scale over 0.1 s with an overshooting ease; the first argument is sent as y and the
	/// second as x. iTween calls the oncomplete method on this GameObject by its string name, so
	/// renaming the handler breaks the callback.
	/// </summary>
	private void CardCatchScaleTween(float in_y = 0, float in_x = 0){
		iTween.ScaleTo (this.gameObject, iTween.Hash ("y", in_y, "x", in_x,  "time", 0.1f, "easeType", iTween.EaseType.easeOutBack, "oncomplete", "CardCatchTween_CompleteHandler", "oncompletetarget", this.gameObject));
	}
	/// <summary>
	/// Runs when the grow tween ends; IsCatchAnimOn stays true here.
	/// </summary>
	private void CardCatchTween_CompleteHandler()
	{
		//iTween中のコールバック関数が呼ばれた際に
		//実行するロジックを記述します
		Debug.Log("|----CardCatchTween_CompleteHandler----|");
		Debug.Log("|------------------------------------------|");
	}


	/// <summary>
	/// The shrink tween; its handler is the only place IsCatchAnimOn is cleared.
	/// </summary>
	private void CardCatchScaleTween2(float in_y = 0, float in_x = 0){
		iTween.ScaleTo (this.gameObject, iTween.Hash ("y",  in_y, "x",  in_x,"time", 0.1f, "easeType", iTween.EaseType.easeOutBack, "oncomplete", "CardCatchTween_CompleteHandler2", "oncompletetarget", this.gameObject));
	}
	private void CardCatchTween_CompleteHandler2()
	{
		//iTween中のコールバック関数が呼ばれた際に
		//実行するロジックを記述します
		Debug.Log("|----CardCatchTween_CompleteHandler----|");
		Debug.Log("|------------------------------------------|");
		IsCatchAnimOn = false;
	}

	/// <summary>
	/// Ignored while touch is locked, while the submit-back flag is set, in deck or evolution mode,
	/// and at tutorial status 20. Otherwise it records the press and, unless a catch animation is
	/// still running, grows the tile by 1.2 (scale 1 becomes 1.2). It also spawns the swipe guide
	/// 20 lower in y and 40 lower in z than the card.
	/// </summary>
	private void OnButtonPressed( Vector3 dest )
	{

		//ロック中はタッチできない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		if(EL_Singleton<CardManager>.GetInstance().GetIsSubmitBack()){
			return;
		}
		switch(EL_Singleton<CardManager>.GetInstance().GetMode()){
		case CardManager.MODE_DECK:
		case CardManager.MODE_EVOL:
			break;
		default:
			if(EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus()==20){
				//Cardドラッグ禁止
			}else{
		
				in_point = dest;
				if(!IsCatchAnimOn){
					DefaultScale = this.gameObject.transform.localScale;
					IsCatchAnimOn = true;
					CardCatchScaleTween(DefaultScale.x*1.2f,DefaultScale.y*1.2f);

					swipeguide_obj = (GameObject)Instantiate(
						Resources.Load(
							"Prefabs/Card/_Parts/swipeguide"
						)
					);
					swipeguide_obj.transform.parent = this.gameObject.transform;
					swipeguide_obj.transform.position = new Vector3(this.gameObject.transform.position.x,this.gameObject.transform.position.y-20,this.gameObject.transform.position.z-40);
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Example: a press at y 300 and a move to y 220 give 300 &lt; 300 false, so release_mode
	/// becomes 1 and the card is caught; a move to y 221 gives 300 &lt; 301, so nothing changes.
	/// </summary>
	private void OnButtonMoved( Vector3 dest )
	{
		//ロック中はタッチできない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		if(EL_Singleton<CardManager>.GetInstance().GetIsSubmitBack()){
			return;
		}
		switch(EL_Singleton<CardManager>.GetInstance().GetMode()){
		case CardManager.MODE_DECK:
		case CardManager.MODE_EVOL:
			break;
		default:
			if(!IsCardCatch){
				if(in_point.y < dest.y + CardMoveOnValY){
				}else{
					release_mode = 1;
				}
			}


			if(!IsCardCatch){
				if(release_mode == 1){
					IsCardCatch = true;
				}
			}
		
			break;
		}
	}

	/// <summary>
	/// Unlike press and move, this skips the submit-back check. In mix and sell modes, a caught
	/// card is removed only if the release point is still at least 80 below the press point, so
	/// dragging down and back up cancels the removal. The mix path is also skipped at tutorial
	/// status 20.
	/// </summary>
	private void OnButtonReleased( Vector3 dest ) 
	{
		//ロック中なら実行しない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}

		switch(EL_Singleton<CardManager>.GetInstance().GetMode()){
		case CardManager.MODE_DECK:
			break;
		case CardManager.MODE_MIX:
			if(EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus()==20){

			}else{
				if(IsCardCatch){

					IsCardCatch = false;

					if(in_point.y < dest.y + CardMoveOnValY){
					}else{
						EL_Singleton<CardManager>.GetInstance().CardMixCardRemove(in_point, this.gameObject.name);
					}
				}
			}
			break;
		case CardManager.MODE_EVOL:
			break;
		case CardManager.MODE_SELL:
			if(IsCardCatch){
				
				IsCardCatch = false;

				if(in_point.y < dest.y + CardMoveOnValY){
				}else{
					EL_Singleton<CardManager>.GetInstance().CardSellCardRemove(in_point, this.gameObject.name);
				}
			}
			break;
		default:
			break;
		}

		// The shrink and guide cleanup run in every mode once the lock check passes.
		if(IsCatchAnimOn){
			CardCatchScaleTween2(DefaultScale.x,DefaultScale.y);
		}
		
		if(swipeguide_obj){
			Destroy(swipeguide_obj);
		}
	}

	/// <summary>
	/// Undoes the press visuals (guide and enlarged scale) but leaves IsCardCatch as it is.
	/// </summary>
	private void OnCardsHit(EX2D_Button button){

		//ロック中なら実行しない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}

		if(swipeguide_obj){
			Destroy(swipeguide_obj);
		}
				
		if(IsCatchAnimOn){
			CardCatchScaleTween2(DefaultScale.x,DefaultScale.y);
		}

	}


	
}
