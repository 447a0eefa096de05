/*
 * Fills a large card icon from an EditCardInfo: the character texture, the attribute frame, an
 * evolved or awakened stamp, the rarity sprite and the HP, attack and cost labels. A rarity of 9
 * or higher switches the frame to its "_ss" variant, turns on the SS effect and loads a per-type
 * background texture from Resources. InitializeHideStatus sets only the texture and the frame,
 * then hides the status root. Sprite names are handed to the inherited CommitSprite.
 */
using UnityEngine;

public class EditCardIconSetLarge : CardIconSetBase
{
	[SerializeField]
	GameObject m_chara;
	[SerializeField]
	GameObject m_statusRoot;
	[SerializeField]
	GameObject m_background;
	[SerializeField]
	exSprite m_attrFrame;
	[SerializeField]
	exSprite m_rarity;
	[SerializeField]
	exSprite m_evol; // 進化済みスタンプ
	[SerializeField]
	exSprite m_awake; // 覚醒スタンプ
	[SerializeField]
	exSprite m_skill; // スキル種類
	[SerializeField]
	exSprite m_ssEffect; // SSエフェクト
	[SerializeField]
	exSpriteFont m_hpLabel;
	[SerializeField]
	exSpriteFont m_atkLabel;
	[SerializeField]
	exSpriteFont m_costLabel;

	GameObject m_labelObj;
	GameObject m_cover;


	public void Initialize(EditCardInfo info)
	{
		m_chara.renderer.material.mainTexture = info.middleTex;
		RefreshAttrFrame(m_attrFrame, info.type, info.rarity);
		RefreshRaceStamp(info.race);
		RefreshRarity(m_rarity, info.rarity);
		RefreshStatusLabel(info.nowHp, info.attack, info.cost);
		// Rarity 9 uses the same threshold as RefreshAttrFrame. Below it the background is
		// deactivated, so a reused icon does not keep an old SS texture.
		if (info.rarity >= 9) {
			m_background.SetActive(true);
			string path = Utils.GetSSCardBackgroundPath(info.type);
			Texture2D tex = (Texture2D)Resources.Load(path);
			m_background.renderer.material.mainTexture = tex;
		} else {
			m_background.SetActive(false);
		}
		m_statusRoot.gameObject.SetActive(true);
	}

	public void InitializeHideStatus(EditCardInfo info)
	{
		m_chara.renderer.material.mainTexture = info.middleTex;
		RefreshAttrFrame(m_attrFrame, info.type, info.rarity);
		m_statusRoot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Attribute 0 maps to card_frame3, 1 to card_frame1 and 2 to card_frame2. For example,
	/// attribute 1 at rarity 9 gives "card_frame1_ss". This method also toggles m_ssEffect, so the
	/// effect shows even when the status is hidden.
	/// </summary>
	public void RefreshAttrFrame(exSprite sprite, int attr, int rarity)
	{
		string targetPath = string.Empty;
		switch(attr)
		{
		case 0:
			targetPath = "card_frame3";
			break;
		case 1:
			targetPath = "card_frame1";
			break;
		case 2:
			targetPath = "card_frame2";
			break;
		default:
			targetPath = "ATTR_NOT_FOUND";
			break;
		}
		if(rarity >= 9)
		{
			targetPath += "_ss";
		}
		CommitSprite(sprite, targetPath);
		m_ssEffect.gameObject.SetActive(rarity >= 9);
	}
	
	void RefreshRaceStamp(int race)
	{
		// Race 1 shows only the evolved stamp and race 2 only the awakened stamp. Any other value
		// hides both.
		m_evol.gameObject.SetActive(race == 1);
		m_awake.gameObject.SetActive(race == 2);
	}
	
	/// <summary>
	/// Rarities 1 to 9 map in order to C, C+, B, B+, A, A+, S, S+ and SS.
	/// </summary>
	void RefreshRarity(exSprite sprite, int rarity)
	{
		string targetPath = string.Empty;
		if(rarity == 1)
		{
			targetPath = "rare_C";
		}
		else if(rarity == 2)
		{
			targetPath = "rare_Cplus";
		}
		else if(rarity == 3)
		{
			targetPath = "rare_B";
		}
		else if(rarity == 4)
		{
			targetPath = "rare_Bplus";
		}
		else if(rarity == 5)
		{
			targetPath = "rare_A";
		}
		else if(rarity == 6)
		{
			targetPath = "rare_Aplus";
		}
		else if(rarity == 7)
		{
			targetPath = "rare_S";
		}
		else if(rarity == 8)
		{
			targetPath = "rare_Splus";
		}
		else if(rarity == 9)
		{
			targetPath = "rare_SS";
		}
		else
		{
			targetPath = "RARITY_NOT_FOUND : " + rarity;
		}
		CommitSprite(sprite, targetPath);
	}

	void RefreshStatusLabel(int hp, int atk, int cost)
	{
		m_hpLabel.text = hp.ToString();
		m_hpLabel.Commit ();
		m_atkLabel.text = atk.ToString();
		m_atkLabel.Commit();
		m_costLabel.text = cost.ToString();
		m_costLabel.Commit();
	}

	void RefreshSkill(int skillType)
	{
		Debug.LogError(skillType);
		string targetPath = string.Empty;
		if(skillType == 1) //攻撃型
		{
			targetPath = "icon_skill_attack";
		}
		else if(skillType == 2) //回復型
		{
			targetPath = "icon_skill_recovery";
		}
		else if(skillType == 3) //バフ型
		{
			targetPath = "icon_skill_defense";
		}
		else //スキル無し
		{
			// Types other than 1 to 3 pass an empty name to CommitSprite.
			targetPath = string.Empty;
		}
		CommitSprite(m_skill, targetPath);
	}
}
