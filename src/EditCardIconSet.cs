/*
 * Fills a card icon from card data: character texture, attribute frame, rarity badge, stamps for
 * evolve, awake, favorite and new, and a parameter label. Initialize shows the stat chosen by the
 * manager's sort type, InitializeAsSimple hides the label and the new badge, and
 * InitializeAsMaterial shows an owned count. Overlay covers are loaded by enum name and kept one
 * at a time.
 */
using UnityEngine;

public class EditCardIconSet : CardIconSetBase {

	/// <summary>
	/// Each name is the prefab file that SetCover loads, so renaming a value breaks its load.
	/// </summary>
	public enum CoverType {
		CardList_CoverSelecting,		//Prefabs/Card/_Parts/CardList_CoverSelecting.prefab
		CardList_CoverSelected,		//Prefabs/Card/_Parts/CardList_CoverSelected.prefab
		CardList_CoverDisable,		//Prefabs/Card/_Parts/CardList_CoverDisable.prefab
		CardList_CoverDeck,		//Prefabs/Card/_Parts/CardList_CoverDeck.prefab
		CardList_CoverDeck2,		//Prefabs/Card/_Parts/CardList_CoverDeck2.prefab
		CardList_CoverMixBase,		//Prefabs/Card/_Parts/CardList_CoverMixBase.prefab
		CardList_CoverMixSozai,		//Prefabs/Card/_Parts/CardList_CoverMixSozai.prefab
		CardList_Cover_EvolNone,		//Prefabs/Card/_Parts/CardList_Cover_EvolNone.prefab
		CardList_Cover_NoEvol,		//Prefabs/Card/_Parts/CardList_Cover_NoEvol.prefab
		CardList_Cover_CostOver,		//Prefabs/Card/_Parts/CardList_Cover_CostOver.prefab
	}

	[SerializeField] private GameObject m_chara;
	[SerializeField] private exSprite m_attrFrame;
	[SerializeField] private exSprite m_rarity;
	[SerializeField] private exSprite m_new;
	[SerializeField] private exSprite m_evol;
	[SerializeField] private exSprite m_awake;
	[SerializeField] private exSprite m_favo;
	[SerializeField] private exSprite m_ssEffect;
	[SerializeField] private exSpriteFont m_paramLabel;

	/// <summary>
	/// Current overlay; at most one exists, because SetCover clears the old one first.
	/// </summary>
	private GameObject m_cover;

	public bool IsCovered() {
		return m_cover != null;
	}

	/// <summary>
	/// A null texture hides the character object instead of showing it blank.
	/// </summary>
	public void RefreshChara(Texture2D smallTex) {
		if(smallTex != null) {
			m_chara.renderer.material.mainTexture = smallTex;
			m_chara.SetActive(true);
		} else {
			m_chara.renderer.material.mainTexture = null;
			m_chara.SetActive(false);
		}
	}

	public void Initialize(EditCardInfo info) {

		RefreshChara(info.smallTex);
		RefreshAttrFrame(m_attrFrame, info.type, info.rarity);
		RefreshRaceStamp(info.race);
		RefreshFavorite(info.favorite);
		RefreshNew(info.isNew);
		RefreshRarity(m_rarity, info.rarity);

		ShowParamLabel(GetSortText(info));
	}

	public void InitializeAsSimple(EditCardInfo info) {
		
		RefreshChara(info.smallTex);
		RefreshAttrFrame(m_attrFrame, info.type, info.rarity);
		RefreshRaceStamp(info.race);
		RefreshRarity(m_rarity, info.rarity);
		RefreshFavorite(info.favorite);
		// Passing 1 hides the new badge, which shows only for 0.
		RefreshNew(1);
		
		HideParamLabel();
	}

	public void InitializeAsMaterial(MaterialCardInfo info) {

		RefreshChara(info.SmallTex);
		RefreshAttrFrame(m_attrFrame, info.Attr, info.Rarity);
		RefreshRarity(m_rarity, info.Rarity);
		RefreshFavorite(info.IsFavorite ? 1 : 0);
		RefreshNew(1);

		// Pulls the rarity badge 10 units lower on Z; the shift applies on every call, so two
		// calls move it 20.
		var pos = m_rarity.transform.localPosition;
		pos.z -= 10f;
		m_rarity.transform.localPosition = pos;

		if(info.Have) {
			// Counts above 9 show as 9+, so 12 gives 9+.
			string cnt = info.HasCount > 9 ? "9+" : info.HasCount.ToString();
			ShowEvolParamLabel(cnt);
		} else {
			HideParamLabel();
		}
	}

	//-------------------------------------------------------------

	public void RefreshAttrFrame(exSprite sprite, int attr, int rarity) {
		string texName = string.Empty;
		switch(attr) {
			case 0: texName = "own_frame3"; break;
			case 1: texName = "own_frame1"; break;
			case 2: texName = "own_frame2"; break;
			default: texName = "ATTR_NOT_FOUND"; break;
		}
		
		if(rarity >= 9) {
			texName += "_ss";
		}
		
		CommitSprite(sprite, texName);
		m_ssEffect.gameObject.SetActive(rarity >= 9);
	}
	
	private void RefreshRaceStamp(int race) {
		// Race 1 shows the evolve stamp, 2 shows the awake stamp, and any other value shows
		// neither.
		m_evol.gameObject.SetActive(race == 1);
		m_awake.gameObject.SetActive(race == 2);
	}
	
	private void RefreshFavorite(int favorite) {
		m_favo.gameObject.SetActive(favorite > 0);
	}
	
	private void RefreshNew(int _new) {
		m_new.gameObject.SetActive(_new == 0);
	}

	/// <summary>
	/// Rarities 1 to 9 map to badges C through SS; other values build a name that, if absent from
	/// the atlas, leaves the sprite unchanged.
	/// </summary>
	private void RefreshRarity(exSprite sprite, int rarity) {
		string texName = string.Empty;
		if(rarity == 1) texName = "rare_C";
		else if(rarity == 2) texName = "rare_Cplus";
		else if(rarity == 3) texName = "rare_B";
		else if(rarity == 4) texName = "rare_Bplus";
		else if(rarity == 5) texName = "rare_A";
		else if(rarity == 6) texName = "rare_Aplus";
		else if(rarity == 7) texName = "rare_S";
		else if(rarity == 8) texName = "rare_Splus";
		else if(rarity == 9) texName = "rare_SS";
		else texName = "RARITY_NOT_FOUND : " + rarity;

		CommitSprite(sprite, texName);
	}

	private void ShowEvolParamLabel(string text) {
		ShowParamLabel(text);
		// Material counts sit at a fixed corner position, keeping the label's current z.
		this.m_paramLabel.transform.localPosition = new Vector3(-37f, -36f, this.m_paramLabel.transform.localPosition.z);
	}

	private void ShowParamLabel(string text) {
		this.m_paramLabel.text = text;
		this.m_paramLabel.Commit();
		this.m_paramLabel.gameObject.SetActive(true);
	}

	private void HideParamLabel() {
		this.m_paramLabel.gameObject.SetActive(false);
	}

	private string GetSortText(EditCardInfo info) {
		// ATK, HP and COST show that stat; any other sort type shows the level.
		var type = EditCardManager.GetInstance().GetSortType();

		if(type == EditCardManager.SortType.ATK)
			return info.attack.ToString();
		if(type == EditCardManager.SortType.HP)
			return info.nowHp.ToString();
		if(type == EditCardManager.SortType.COST)
			return info.cost.ToString();

		return CreateLvStr(info.nowLv, info.maxLv);
	}

	private string CreateLvStr(int level, int maxLevel) {
		// At or above the max level this shows the max-level text; otherwise it shows the level
		// text followed by the number, so level 5 of 10 gives the CARD_LV string plus 5.
		if(level >= maxLevel) return string.Empty + GameString.GetString("CARD_PARAM_MAXLV");
		return GameString.GetString("CARD_LV") + level;
	}

	public void SetCover(CoverType type) {

		ClearCover();

		// Loads the prefab named after the enum value and parents it at a fixed local offset of 10
		// up on Y and 10 lower on Z.
		m_cover = Instantiate(Resources.Load("Prefabs/Card/_Parts/" + type.ToString())) as GameObject;
		m_cover.transform.parent = this.gameObject.transform;
		m_cover.transform.localPosition = new Vector3(0f, 10f, -10f);
		m_cover.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Does nothing when no cover exists.
	/// </summary>
	public void ClearCover() {
		if(m_cover != null) {
			GameObject.Destroy(m_cover);
			m_cover = null;
		}
	}
}
