/*
 * Draws one row of the present list and reports taps with the row id and its PresentData. Setup
 * stores the id, data, texture and handler, writes the title and message, then shows either an
 * item sprite for money, crystal or FP presents or the card texture, frame, rarity icon and glow
 * for card presents. Getters return the stored data, texture and background height.
 */
using UnityEngine;

public class PresentList : MonoBehaviour {
	[SerializeField] private SysFontText text_title;
	[SerializeField] private SysFontText text_message;

	[SerializeField] private GameObject icon_chara;	// カードのCharaテクスチャ.
	[SerializeField] private exSprite icon_frame;	// カードのフレーム.
	[SerializeField] private exSprite icon_bg;	// カードの背景.
	[SerializeField] private exSprite icon_common;
	[SerializeField] private GameObject icon_ss_card_effect;
	[SerializeField] private exSprite iconRarity;
	[SerializeField] private exSpriteBorder obj_BG;

	public delegate void OnPressedDelegate(int id, PresentData data);
	OnPressedDelegate onPressedDelegate;
	PresentData present_data;
	Texture2D present_texture;
	int list_id;

	void Start () {
	
	}
	
	void Update () {
	
	}

	public void Setup(int id, PresentData data, Texture2D texture, OnPressedDelegate handler ) {
		list_id = id;
		present_data = data;
		present_texture = texture;
		onPressedDelegate = handler;

		/* 個数取得 */
		switch(present_data.type) {
		// Item types format their amount into a localized string; any other type is titled with
		// the card name, so its card data must be present.
		case (int)Consts.PRESENT_TYPE.MONEY:
			text_title.Text = string.Format(GameString.GetString("SYS_MONEY_UNION"), present_data.typeValue);
			break;
		case (int)Consts.PRESENT_TYPE.FP:
			text_title.Text = string.Format(GameString.GetString("SYS_FP_UNION_LONG"), present_data.typeValue);
			break;
		case (int)Consts.PRESENT_TYPE.CRYSTAL:
			text_title.Text = string.Format(GameString.GetString("SYS_CRYSTAL_UNION"), present_data.typeValue);
			break;
		default:
			text_title.Text = Utils.MultiLineCardName(present_data.card.name);
			break;
		}

		text_message.Text = present_data.text;

		/* 種類別表示 */
		switch(present_data.type) {
		case (int)Consts.PRESENT_TYPE.MONEY:
		case (int)Consts.PRESENT_TYPE.CRYSTAL:
		case (int)Consts.PRESENT_TYPE.FP:
			/* アイテム画像セット */
			icon_chara.SetActive(false);
			icon_frame.gameObject.SetActive(false);
			icon_bg.gameObject.SetActive(false);
			// The name is built on this prefix; FP uses the mate sprite and money is the fallback.
			string spriteName = "present_";
			switch(present_data.type) {
			case (int)Consts.PRESENT_TYPE.CRYSTAL:
				spriteName += "crystal";
				break;
			case (int)Consts.PRESENT_TYPE.FP:
				spriteName += "mate";
				break;
			default:
				spriteName += "money";
				break;
			}
			icon_common.SetSprite(icon_common.atlas, icon_common.atlas.GetIndexByName(spriteName), false);
			icon_common.Commit();
			icon_ss_card_effect.SetActive(false);
			iconRarity.gameObject.SetActive(false);
			break;
		case (int)Consts.PRESENT_TYPE.CARD:
			// Card presents hide the item sprite; a type matching neither branch leaves the icons
			// as the prefab set them.
			icon_common.gameObject.SetActive(false);
			/* テクスチャセット */
			icon_chara.renderer.material.mainTexture = present_texture;
			/* フレームセット */
			Cards.ReplaceFrame(icon_frame, (int)present_data.card.attr, (int)present_data.card.rarity);
			/* レアSS以上の場合にGLOWエフェクト */
			icon_ss_card_effect.SetActive(present_data.card.rarity >= (int)Consts.RARITY.SS);
			/* レアリティアイコンセット */
			iconRarity.SetSprite(iconRarity.atlas, iconRarity.atlas.GetIndexByName(Utils.GetRareIconName((int)present_data.card.rarity)), false);
			break;
		}
	}

	private void OnPressed( EX2D_Button button )
	{
		// A row set up without a handler ignores taps.
		if(onPressedDelegate != null)
		{
			onPressedDelegate(list_id, present_data);
		}
	}

	public PresentData GetPresentData()
	{
		return present_data;
	}

	public Texture2D GetPresentTexture()
	{
		return present_texture;
	}

	public float GetHeight()
	{
		return obj_BG.height;
	}
}
