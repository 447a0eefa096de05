/*
 * Runs a looping showcase of the gacha lineup. Initialize shows the first card and starts the
 * cycle. Each cycle advances the index, waits for the sweep sprite animation to finish, and runs a
 * 1.6-second tween that drives the card shader's _T value from 0 to 1. The stat texts are hidden
 * shortly after the tween starts, and the card data and texture are swapped once the tween passes
 * its midpoint. When the tween completes, the sweep plays, the texts reappear and the next cycle
 * starts. Card lists and textures come from GameManager, chosen by the gacha type given to
 * Initialize. Tapping the card downloads its large image and opens a status view for the card
 * currently shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GachaCardReplace : MonoBehaviour
{
	//--------------------------------------------------
	// public enum

	public enum GachaType
	{
		CRYSTAL,
		EVENT,
		MAX
	}

	//--------------------------------------------------
	// public enum

	public enum TYPE
	{
		XY_SCALE,
		X_SCALE,
		Y_SCALE,
		MAX,
	}

	//--------------------------------------------------
	// inspector

	/// <summary> 背景の羽 </summary>
	[SerializeField] private exSpriteBorder		m_bg;

	/// <summary> カード表示オブジェクト </summary>
	[SerializeField] private GameObject				obj_card;
	/// <summary> 割引表示オブジェクト </summary>
	[SerializeField] private GameObject				obj_discount_icon;

	/// <summary> カード名表示テキスト </summary>
	[SerializeField] private SysFontText			text_name;
	/// <summary> hpテキスト </summary>
	[SerializeField] private SysFontText			text_hp;
	/// <summary> attackテキスト </summary>
	[SerializeField] private SysFontText			text_att;
	/// <summary> 回答スキルテキスト </summary>
	[SerializeField] private SysFontText			text_a_skill;
	/// <summary> 必殺スキルテキスト </summary>
	[SerializeField] private SysFontText			text_s_skill;
	/// <summary> シェーダーアニメーション </summary>
	[SerializeField] private GameObject		m_exAnimObj;
	/// <summary> イベントリボン </summary>
	[SerializeField] private GameObject m_ribbonObj;
	/// <summary> イベントテキスト </summary>
	[SerializeField] private SysFontText m_eventText;
	/// <summary> イベント期間テキスト </summary>
	[SerializeField] private SysFontText m_eventDateText;

	//--------------------------------------------------
	// private field

	private TYPE type;
	/// <summary>
	/// Set by Initialize; EVENT selects the event lists and fills the event texts, and any other
	/// value selects the regular lists.
	/// </summary>
	private GachaType m_gachaType;

	/// <summary>
	/// Index of the card the loop shows next. It is advanced before each transition, so from the
	/// start of a cycle until the tween's midpoint it runs one ahead of currentCardIndex.
	/// </summary>
	private int info_index;
	/// <summary>
	/// Index of the card whose details are on screen; OnCardPressed reads this one, so a tap opens
	/// the card the player sees.
	/// </summary>
	private int currentCardIndex;
	private Vector3 default_localScale;
	
	private Texture2D texture_card = null;	/// カードテクスチャ

	// カード入れ替えアニメーション
	public float card_replace_range_sec	= 0.3f;
	public float anim_time_sec			= 0.25f;	//!< ガチャ演出推奨：0.5f
	public float anim_open_delay_sec	= 0.5f;	//!< ガチャ演出推奨：1.0f
	/// <summary>
	/// Extra wait in seconds after the sweep animation stops and before the next transition tween
	/// starts.
	/// </summary>
	private float m_delayTime = 0.1f;

	/// <summary>
	/// Guards the midpoint swap so UpdateInfo runs once per tween; CardReplaceClose clears it
	/// before each new tween.
	/// </summary>
	private bool m_textureUpdate = false;

	private exSpriteAnimation m_exAnim;

	private bool is10RenDiscount = false;

	//--------------------------------------------------

	private void OnDestroy()
	{
		// The texture is borrowed from the shared array; only the reference is dropped.
		this.texture_card = null;
	}

	public void AddHeightBG(float size)
	{
		// Adds to the border height on every call, so repeated calls accumulate, and a negative
		// size shrinks it.
		this.m_bg.height += size;
	}

	public void Set10RenDiscountInfo(Texture2D discountIconTex, bool is10RenDiscount)
	{
		this.is10RenDiscount = is10RenDiscount;

		// Shows the icon only when the flag, the texture and the icon object are all present, and
		// never hides it. Initialize deactivates the icon, so this must be called after Initialize
		// or the icon ends up hidden.
		if (is10RenDiscount && discountIconTex != null && this.obj_discount_icon != null) 
		{
			this.obj_discount_icon.renderer.material.mainTexture = discountIconTex;
			this.obj_discount_icon.SetActive(true);
		}
	}

	public void Initialize( GachaType type )
	{
		m_gachaType = type;

		if (this.obj_discount_icon != null) 
		{
			this.obj_discount_icon.SetActive(false);
		}

		this.default_localScale = obj_card.transform.localScale;

		if (m_gachaType == GachaType.EVENT)
		{
			EventGachaInitialize();
		}

		// Shows card 0 at once, because info_index is still 0 here, then starts the cycle; with
		// one card or none, CardReplaceNext returns and the first card stays.
		UpdateInfo(0);
		CardReplaceNext();
	}

	private void EventGachaInitialize()
	{
		m_eventText.Text = EL_Singleton<GameManager>.GetInstance().GetEventGachaData().description;
		// Inserts the event's toDate into the localized end-date template.
		m_eventDateText.Text = string.Format(GameString.GetString ("GACHA_EVENT_END"), EL_Singleton<GameManager>.GetInstance().GetEventGachaData().toDate);
		// The ribbon texture is replaced only when GameManager has one; otherwise the material
		// keeps its current texture.
		if (EL_Singleton<GameManager>.GetInstance().GetEventGachaRibbonTexture()) {
			m_ribbonObj.renderer.material.mainTexture = EL_Singleton<GameManager>.GetInstance().GetEventGachaRibbonTexture();
		}
	}

	private ArrayList GetCardDataList()
	{
		// Every lookup goes through this getter and GetCardTexList, so card data and textures
		// always come from the same gacha type.
		if (m_gachaType == GachaType.EVENT)
		{
			return EL_Singleton<GameManager>.GetInstance().GetEventGachaCardDataList();
		}

		return EL_Singleton<GameManager>.GetInstance().GetGachaCardDataList();
	}

	private Texture2D[] GetCardTexList()
	{
		if (m_gachaType == GachaType.EVENT)
		{
			return EL_Singleton<GameManager>.GetInstance().GetEventGachaCardDataTexture();
		}

		return EL_Singleton<GameManager>.GetInstance().GetGachaCardDataTexture();
	}

	private void UpdateInfo( int index )
	{
		ArrayList cardData = GetCardDataList();
		Texture2D[] cardTex = GetCardTexList();

		// Returns without touching the display when either list is missing or there are no cards.
		if(cardData == null || cardData.Count <= 0 || cardTex == null)
		{ return ; }

		currentCardIndex = index;
		
		// Card data is read at info_index and the texture at index, so callers must keep the two
		// equal; the loop passes info_index itself. The texture array must line up with the card
		// list, entry for entry.
		CardData card = (CardData)cardData[info_index];
		text_name.Text = card.name;
		text_hp.Text = ""+card.maxHealth;
		text_att.Text = ""+card.maxAttack;

		if( card.answerSkillData == null )
		{
			text_a_skill.Text = GameString.GetString("GACHA_SKILL_NONE");	
		}else{
			text_a_skill.Text = card.answerSkillData.name;
		}
		
		if( card.spSkillData == null )
		{
			text_s_skill.Text = GameString.GetString("GACHA_SKILL_NONE");	
		}else{
			text_s_skill.Text = card.spSkillData.name;
		}
		
		this.texture_card = cardTex[index];
		
		this.obj_card.renderer.material.mainTexture = this.texture_card;
	}
	
	private void CardReplaceNext()
	{
		ArrayList cardData = GetCardDataList();
		// With zero or one card there is nothing to rotate to, so the loop ends here and no tween
		// starts.
		if(cardData == null || cardData.Count <= 1)
		{ return ; }
		
		// Wraps around: with 3 cards, the sequence after Initialize is 1, 2, 0, 1 and so on.
		info_index++;
		if( info_index >= cardData.Count )
		{
			info_index = 0;
		}
		
		// Integer Random.Range excludes the upper bound, so this picks XY_SCALE, X_SCALE or
		// Y_SCALE and never MAX.
		type = (TYPE)UnityEngine.Random.Range( 0,(int)TYPE.MAX);
		CardReplaceDelay();
	}

	private void CardReplaceDelay()
	{
		// Passes m_delayTime, 0.1 s by default, as the wait after the sweep ends.
		StartCoroutine ("waitCardLightAnim", m_delayTime);
	}

	private IEnumerator waitCardLightAnim(float time)
	{
		// Polls every 0.2 s until the sweep started at the end of the previous cycle has finished.
		while(m_exAnimObj.GetComponent<exSpriteAnimation>().IsPlaying("sweep_ani"))
		{
			yield return new WaitForSeconds(0.2f);
		}

		yield return new WaitForSeconds(time);
		OnCardReplaceDelayComplete();
	}

	private void OnCardReplaceDelayComplete()
	{
		// Texts are hidden 0.5 s into the 1.6 s tween, before the data swap near the tween's
		// midpoint (about 0.8 s, since easeInOutQuart is symmetric), so the values never visibly
		// change in place.
		StartCoroutine("inactiveSpec", 0.5f);
		CardReplaceClose();
	}

	private IEnumerator inactiveSpec(float time)
	{
		yield return new WaitForSeconds(time);
		SetActiveSpec(false);
	}

	public void CardReplaceClose()
	{
		switch( type )
		{
		case TYPE.XY_SCALE:	
			break;
		case TYPE.X_SCALE:
			break;
		case TYPE.Y_SCALE:
			break;
		}

		this.m_textureUpdate = false;

		// Clears any rotation left on the card before the transition.
		this.obj_card.transform.localRotation = Quaternion.identity;

		// Calls OnCardReplaceCloseUpdate each frame with the eased value and
		// OnCardReplaceCloseComplete at the end; both targets are this object.
		iTween.ValueTo (this.gameObject, iTween.Hash (
			"from",0.0f,
			"to",1.0f,
			"time",1.6f,
			"onupdate","OnCardReplaceCloseUpdate",
			"onupdatetarget",this.gameObject,
			"oncomplete","OnCardReplaceCloseComplete",
			"oncompletetarget",this.gameObject,
			"easetype",iTween.EaseType.easeInOutQuart
			));
	}

	private void OnCardReplaceCloseUpdate( float val )
	{
		// Swaps the card once the value reaches 0.5; the flag keeps later frames from repeating
		// the swap.
		if( !this.m_textureUpdate && val >= 0.5f)
		{
			UpdateInfo (this.info_index);
			this.m_textureUpdate = true;
		}

		// 全マテリアル反映
		foreach (var mat in this.obj_card.renderer.materials) 
		{
			// _T is set on every material of the card renderer, not only the first.
			mat.SetFloat("_T", val);
		}
	}

	private void OnCardReplaceCloseComplete()
	{
		switch( type )
		{
		case TYPE.XY_SCALE:	
			break;
		case TYPE.X_SCALE:
			break;
		case TYPE.Y_SCALE:
			break;
		}

		// カードインし終わった
		OnCardReplaceOpenComplete ();
	}

	private void OnCardReplaceOpenComplete()
	{
		// Restarting the sweep here is what waitCardLightAnim waits on in the next cycle.
		m_exAnimObj.GetComponent<exSpriteAnimation>().Play("sweep_ani");
		SetActiveSpec(true);
		// カードめくり終わったら次
		CardReplaceNext();
	}

	private void SetActiveSpec(bool isEnable)
	{
		this.text_name.renderer.enabled = isEnable;
		this.text_hp.renderer.enabled	= isEnable;
		this.text_att.renderer.enabled	= isEnable;
		this.text_a_skill.renderer.enabled	= isEnable;
		this.text_s_skill.renderer.enabled	= isEnable;
	}

	private void OnCardPressed()
	{
		// ボタン押下可否の確認
		if(!EL_Singleton<GachaManager>.GetInstance().canPressButton){
			// Ignores taps while GachaManager disallows button presses.
			return;
		}

		ArrayList cardData = GetCardDataList();
		// Copies the index now, since the loop may change currentCardIndex before the download
		// finishes; ShowStatus checks the copy against the lists.
		int cardIndex = currentCardIndex;
		CardData card = (CardData)cardData[cardIndex];
		
		string[] imageUrl_list = new string []{
			Cards.GetImagePath (card.bigImg)
		};

		// The preview is marked open before the request; every path through ShowStatus, both the
		// bounds failure and the view's close callback, calls OnCloseGachaPreviewStatus to match
		// it.
		EL_Singleton<GachaManager>.GetInstance().OnOpenGachaPreviewStatus ();

		NetworkRequestManager.GetInstance ().requestImagesByPath (imageUrl_list, ((int result, Texture2D[] textureArray) => {
		
			if( textureArray.Length >= 1 ){
				ShowStatus ( cardIndex, textureArray [0] );
			}else{
				// もし画像が読み込めなかったら黒カードを表示
				ShowStatus ( cardIndex, new Texture2D(1,1) );
			}
		}), 0);
	}

	private void ShowStatus( int cardIndex, Texture2D bigImage )
	{
		ArrayList cardData = GetCardDataList();
		Texture2D[] cardTex = GetCardTexList();

		// Lists are fetched again and checked against the saved index; on failure the downloaded
		// texture is destroyed and the preview closed, so nothing is left open.
		if(cardData == null || cardData.Count <= 0 || cardData.Count <= cardIndex || cardTex == null || cardTex.Length <= 0 || cardTex.Length <= cardIndex) {
			Utils.DestroyTexture(ref bigImage);
			EL_Singleton<GachaManager>.GetInstance().OnCloseGachaPreviewStatus ();
			return;
		}

		CardData card = (CardData)cardData[cardIndex];
		
		// The status view is parented under GachaManager and placed at z -400 in local space.
		GameObject obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Card/cardstatusview"));
		obj.transform.parent = EL_Singleton<GachaManager>.GetInstance().gameObject.transform;
		obj.transform.localPosition = new Vector3(0.0f,0.0f,-400.0f);
		obj.transform.localScale = Vector3.one;
		
		cardStatusView.SetupInfo info = new cardStatusView.SetupInfo();

		info.lv_now = -1;
		info.lv_max = -1;
		info.exp_now = -1;
		info.exp_next = -1;
		info.hp = card.maxHealth;
		info.atk = card.maxAttack;
		info.cost = card.cost;
		info.cardNo = 0;
		info.elem = card.attr;
		info.evolNum = card.evoNow;
		info.evolMax = card.evoMax;
		info.name = card.name;
		info.card = cardTex[cardIndex];
		info.bigImage = bigImage;
		info.breedName = card.breedName;
		info.awakeSkillLevel = 0;			// 錬成度なし
		info.awakeSkills = card.AwakeSkills;
		info.hpAddition = 0;
		info.atkAddition = 0;
		info.costBoost = 0;
		info.rarity = card.rarity;
		info.isExtra = card.rarity >= 9;
		
		if( card.answerSkillData != null )
		{
			info.skill_1 = card.answerSkillData.name;
			info.skill_1_detail = card.answerSkillData.text;
		}else{
			info.skill_1 = GameString.GetString("GACHA_SKILL_NONE");
			info.skill_1_detail = "";
		}
		
		if( card.spSkillData != null )
		{
			info.skill_2 = card.spSkillData.name;
			info.skill_2_detail = card.spSkillData.text;
			info.skill_2_timing = (int)card.spSkillData.timing;
		}else{
			info.skill_2 = GameString.GetString("GACHA_SKILL_NONE");
			info.skill_2_detail = "";
			info.skill_2_timing = 0;
		}

		info.race = 0;
		
		// The view's close callback owns the downloaded texture: it destroys bigImage and closes
		// the preview, so the texture is freed when the view closes.
		obj.GetComponent<cardStatusView>().Setup( info, (result => 
		{
			Utils.DestroyTexture(ref bigImage);
			EL_Singleton<GachaManager>.GetInstance().OnCloseGachaPreviewStatus ();
		}),cardStatusView.TYPE.GACHA_PREVIEW, null);
	}
}
