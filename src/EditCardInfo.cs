/*
 * Wraps one UserCardData for the card edit screens, exposing its values through read-only
 * properties. At construction it caches skill names, skill texts, image names and a UserDeckData
 * built from the card's last deck JSON. Per-deck order numbers live in a ten-slot array, where 0
 * means the card is not in that deck. Textures are not held here but stored in and fetched from
 * the shared EditCardTextureManager keyed by cardID. Setting the small texture calls RefreshChara
 * on every InventoryCardCell registered through EntryRefreshCharaOnUpdateSmallTex.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EditCardInfo
{
	/// <summary>
	/// Order of this card in each of ten decks, indexed by deck number 0 to 9; a value above 0
	/// counts as membership in IsInAnyDeck.
	/// </summary>
	private int[] deckParam = new int[10];
	private List<InventoryCardCell> m_inventoryCells = new List<InventoryCardCell>();

	public EditCardInfo( UserCardData originalData )
	{
		// Original must be assigned first because Initialize reads all its values through it.
		Original = originalData;

		Initialize( Original );

	}

	/// <summary>
	/// Resets only the selection flags and registered cells; the skill, image and deck data built
	/// by Initialize are kept.
	/// </summary>
	public void Clear()
	{
		IsSelected = false;
		IsSettableFavorite = true;
		m_inventoryCells.Clear();
	}

	private void Initialize( UserCardData data )
	{
		imageNameBig = Original.getBigImageName();
		imageNameMiddle = Original.getMiddleImageName();

		// Without answer skill data the type falls back to 102 and the name and text stay null;
		// the special skill below follows the same rule.
		if ( Original.answerSkillData != null )
		{
			skillTypeAS = Original.answerSkillData.type;
			skillNameAS = Original.answerSkillData.name;
			skillTextAS = Original.answerSkillData.text;
		} else {
			skillTypeAS = 102;
		}

		if ( Original.spSkillData != null )
		{
			skillTypeSP = Original.spSkillData.type;
			skillNameSP = Original.spSkillData.name;
			skillTextSP = Original.spSkillData.text;
			skillTimingSP = (int)Original.spSkillData.timing;
		} else {
			skillTypeSP = 102;
		}

		// DeckData is parsed once here from the card's last deck JSON and is not rebuilt if
		// Original changes later.
		JSONObject deckJson = Original.LastUserDeckJSONObject;

		DeckData = new UserDeckData();
		DeckData.json2UserDeck(deckJson);

		IsSettableFavorite = true;
		IsSelected = false;
		m_inventoryCells.Clear();
	}

	public UserDeckData DeckData { get; private set; }
	public UserCardData Original { get; private set; }
	public string name { get { return Original.name; } }
	public int id { get { return Original.id; } }
	public int cardID { get { return Original.cardId; } }
	public int baseCharaId { get { return Original.baseCharaId; } }
	public int charaID { get { return Original.charaId; } }
	public int type { get { return Original.attr; } }
	public int rarity { get { return Original.rarity; } }
	public int nowLv { get { return Original.level; } }
	public int maxLv { get { return Original.maxLv;} }
	public int nowHp { get { return (int)Original.health; } }
	public int maxHp { get { return Original.maxHealth;} }
	public int attack { get { return (int)Original.attack; } }
	public int cost { get { return Original.cost; } }
	public int price { get { return Original.price; } }

	/// <summary>
	/// Trace: status 0 (NEW) or 2 (NEW_FAVORITE) gives 0, while status 1 (OPEN) or 3
	/// (OPEN_FAVORITE) gives 1.
	/// </summary>
	public int isNew
	{
		get
		{
			return isCardNew_us( Original.status );
		}
	}
	public int favorite
	{
		get
		{
			return isCardFavorite_us( Original.status );
		}
		// The setter stores value as the raw status code, so callers pass a CARD_STATUS_US value;
		// the getter then maps 2 or 3 to 1 and everything else to 0.
		set
		{
			Original.status = value;
		}
	}
	public int race { get { return Original.race; } }
	public string imageNameBig { get; private set; }
	public string imageNameMiddle { get; private set; }
	public int	skillTypeSP { get; private set; }
	public int	skillTypeAS { get; private set; }
	public string skillNameSP { get; private set; }
	public string skillNameAS { get; private set; }
	public string skillTextSP { get; private set; }
	public string skillTextAS { get; private set; }
	public int skillTimingSP { get; private set; }
	public float compoCostRatio { get { return Original.compoCostRatio; } }
	public int finalCompoExp { get { return Original.final_compoExp; } }
	public int finalAttrCompoExp { get { return Original.final_attributeExp; } }
	public int evolNextID { get { return Original.nextEvoCardId; } }
	public int evolMax { get { return Original.evoMax; } }
	public int evolNo { get { return Original.evoNow; } }
	public int evolMoney { get { return Original.nextEvoMoney; } }
	public int[] evolSozai { get { return Original.requiredCardIdArray; } }
	public string[] evolSozaiName { get { return Original.requiredCardNameArray; } }
	public int[] evolSozaiAttr { get { return Original.requiredCardAttrArray; } }
	public int[] evolSozaiRarity { get { return Original.requiredCardRarelityArray; } }
	public string breedName { get { return Original.breedName; } }
	public int breedNum { get { return Original.breedNum; } }
	public int awakeProb { get { return Original.awakeProb; } }
	public int awakeSkillLevel { get { return Original.awakeSkillLevel; } }
	public int healthAddition { get{ return Original.healthAddition; } }
	public int attackAddition { get{ return Original.attackAddition; } }
	public int costBonus { get{ return Original.costBonus; } }
	public SkillData[] awakeSkills { get { return Original.AwakeSkills; } }

	public enum CARD_STATUS_US
	{
		NEW,
		OPEN,
		NEW_FAVORITE,
		OPEN_FAVORITE
	}

	private int isCardNew_us( int cardStatus )
	{
		CARD_STATUS_US val = (CARD_STATUS_US)cardStatus;

		if ( val == EditCardInfo.CARD_STATUS_US.NEW || val == EditCardInfo.CARD_STATUS_US.NEW_FAVORITE )
		{
			return 0;
		}

		return 1;
	}

	private int isCardFavorite_us( int cardStatus )
	{
		CARD_STATUS_US val = (CARD_STATUS_US)cardStatus;

		if ( val == EditCardInfo.CARD_STATUS_US.OPEN_FAVORITE || val == EditCardInfo.CARD_STATUS_US.NEW_FAVORITE )
		{
			return 1;
		}

		return 0;
	}
	
	/// <summary>
	/// Textures are shared by every instance with the same cardID, since the manager keys them by
	/// cardID, not by id.
	/// </summary>
	public Texture2D smallTex
	{
		get
		{
			return EL_Singleton<EditCardTextureManager>.GetInstance().Load( cardID, EditCardTextureManager.Size.SMALL );
		}
		// Only this setter notifies registered cells; setting middleTex or middleTexWithFrame does
		// not trigger RefreshChara.
		set
		{
			EL_Singleton<EditCardTextureManager>.GetInstance().Register( cardID, value, EditCardTextureManager.Size.SMALL );
			OnRefreshChara();
		}
	}

	public Texture2D middleTex
	{
		get
		{
			return EL_Singleton<EditCardTextureManager>.GetInstance().Load( cardID, EditCardTextureManager.Size.MIDDLE );
		}
		set
		{
			EL_Singleton<EditCardTextureManager>.GetInstance().Register( cardID, value, EditCardTextureManager.Size.MIDDLE );
		}
	}
	public Texture2D middleTexWithFrame
	{
		get
		{
			return EL_Singleton<EditCardTextureManager>.GetInstance().Load( cardID, EditCardTextureManager.Size.MIDDLE_FRAME );
		}
		set
		{
			EL_Singleton<EditCardTextureManager>.GetInstance().Register( cardID, value, EditCardTextureManager.Size.MIDDLE_FRAME );
		}
	}

	/// <summary>
	/// deckNo must be 0 to 9; other values throw IndexOutOfRangeException, as they also do in
	/// getDeckOrder.
	/// </summary>
	public void setDeckOrder( int deckNo, int deckOrder )
	{
		deckParam[deckNo] = deckOrder;
	}
	public int getDeckOrder( int deckNo )
	{
		return deckParam[deckNo];
	}
	/// <summary>
	/// Replaces the array, so every deck order drops back to 0.
	/// </summary>
	public void resetDeckOrder()
	{
		deckParam = new int[10];
	}

	public int totalExp
	{
		get
		{
			return Original.experience;
		}
	}

	public int nextExp
	{
		get
		{
			return Original.nextExp;//次LVに上がるまでに必要な経験値
		}
	}
	public int nowExp
	{
		get
		{
			return Original.nowLvExp;//次LVになってから増えた経験値
		}
	}

	/// <summary>
	/// 経験値/強化画面表示用ロジック
	/// </summary>
	/// <returns></returns>
	public int getNextRestExp()
	{
		// At nowLv above maxLv the three methods below return 0; otherwise they subtract raw
		// values, e.g. nextExp 500, totalExp 420 and nowExp 120 give 80 here, 300 from
		// getNextTotalExp and 380 from getNextMaxExp.
		if( nowLv > maxLv )
		{// LV最大
			return 0;
		}

		return nextExp - totalExp;
	}
	
	public int getNextTotalExp()
	{
		if( nowLv > maxLv )
		{// LV最大
			return 0;
		}

		return totalExp - nowExp;
	}
	
	public int getNextMaxExp( int no )
	{
		if( nowLv > maxLv )
		{// LV最大
			return 0;
		}

		return nextExp - nowExp;
	}

	public bool IsInAnyDeck()
	{
		// Scans all ten deck slots and stops at the first order above 0.
		for( int i = 0; i < 10; ++i )
		{
			if( getDeckOrder( i ) > 0 )
			{
				return true;
			}
		}

		return false;
	}

	//現在操作出来ないならfalseになる
	public bool IsSettableFavorite{ get; set; }

	#region 一時処理
	/// <summary>
	/// お気に入りが選択されている
	/// </summary>
	public bool IsSelected{ get; set; }

	public void EntryRefreshCharaOnUpdateSmallTex( InventoryCardCell cell )
	{
		// Duplicate registrations are ignored, so each cell refreshes once per texture update.
		if ( m_inventoryCells.Contains( cell ) ) return;
		m_inventoryCells.Add( cell );
	}

	private void OnRefreshChara()
	{
		// Walks backwards so that removing a null entry does not shift the cells still to be
		// visited.
		for ( int i = m_inventoryCells.Count - 1; 0 <= i; i-- )
		{
			InventoryCardCell cell = m_inventoryCells[i];
			if ( cell == null )
			{
				m_inventoryCells.Remove( cell );
				continue;
			}
			cell.RefreshChara();
		}	
	}
	#endregion
}
