/*
 * Shows a card tile whose card number comes from the GameObject name. Start loads its picture,
 * frame, evolution stamp and rarity icon once from the CardManager singleton, and nothing is
 * updated afterward. The static ReplaceFrame holds the attribute-to-frame mapping, and Close
 * destroys the tile.
 */
using UnityEngine;

public class Cards_Move : MonoBehaviour
{
	public exSprite CardBody;
	public GameObject CardChara;
	
	private GameObject MoveCard;
	
	public exSprite CardIconRarity;
	public exSprite EvolStampIcon;



	//Card cover process
	private GameObject cardsCover;


	/// <summary>
	/// Attribute 0 selects own_frame3, 1 own_frame1 and 2 own_frame2; any other value passes an
	/// empty name to the atlas lookup. Because it is static, it can restyle any frame sprite.
	/// </summary>
	public static void ReplaceFrame(exSprite sprite, int attr)
	{
		string filename = string.Empty;
		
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
	
	private int GetCardType()
	{
		string strName = this.gameObject.name;
		int iName = int.Parse(strName);
		int attr = EL_Singleton<CardManager>.GetInstance().GetCardsTypes(EL_Singleton<CardManager>.GetInstance().MixParamPurge(iName));
		return attr;
	}
	
	/// <summary>
	/// int.Parse throws FormatException for a non-numeric GameObject name; the parsed value goes
	/// through MixParamPurge before every card lookup.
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
	
	private void SetCardImage()
	{
		int Index = GetCardIndex();
		
		Texture2D texture = EL_Singleton<CardManager>.GetInstance().GetTexture2D(
			EL_Singleton<CardManager>.GetInstance().MixParamPurge(Index), 0);
		this.CardChara.renderer.material.mainTexture = texture;
	}


	
	private int getCardRarity()
	{
		int Index = GetCardIndex();
		
		int iRarity = EL_Singleton<CardManager>.GetInstance().GetCardsRaritys( Index);
		
		return iRarity;
	}
	
	/// <summary>
	/// An empty slot returns before the sprite is touched; an empty name hides and commits the
	/// sprite, and any other name applies the matching atlas sprite.
	/// </summary>
	private void setEX2DIndex(exSprite sprite, string filename){
		if(EL_Singleton<CardManager>.GetInstance().GetIsNoCard(GetCardIndex()) == true)return;

		if(filename != string.Empty){
			sprite.SetSprite(
				sprite.atlas,
				sprite.atlas.GetIndexByName(filename),
				false);
			sprite.Commit();
		}else{
			sprite.enabled = false;
			sprite.Commit();
		}
	}
	
	/// <summary>
	/// Rarities 1 to 8 map to sprite names, with 8 giving rare_SS; 9 or any other value gives an
	/// empty string, which hides the icon in setEX2DIndex.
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
	/// The stamp shows only for race 1; any other race hides it, and an empty slot leaves it
	/// untouched.
	/// </summary>
	private void SetEX2DEvolStampIcon(){
		if(EL_Singleton<CardManager>.GetInstance().GetIsNoCard(GetCardIndex()) == true)return;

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
	/// Each step re-reads the GameObject name, so the name must be set before Start runs.
	/// </summary>
	void Start()
	{
		SetCardImage();
		SetCardFrame();
		SetEX2DEvolStampIcon();
		setEX2DIndex(CardIconRarity, getRarityFileName());

		
	}
	
	void Update()
	{
	}
	
	private void SetCardFrame()
	{
		ReplaceFrame(this.CardBody, GetCardType());
	}

	private void Close()
	{
		Destroy(this.gameObject);
	}

}
