/*
 * Shows one candidate card in the first-card choice. Open fills in the card texture, name, HP,
 * attack and description, and records a slot index and a handler. A background press then reports
 * that index back through the handler, so Open must run before a press for the index to mean
 * anything.
 */
using UnityEngine;

public class ChooseFirstCardList : MonoBehaviour {
	public delegate void OnPressedDelegate( int _index );


	[SerializeField]
	private SysFontText text_name = null;
	[SerializeField]
	private SysFontText text_hp = null;
	[SerializeField]
	private SysFontText text_atk = null;
	[SerializeField]
	private exSpriteFont text_description = null;

	[SerializeField]
	private GameObject obj_card = null;

	private int index;

	private OnPressedDelegate onPressedDelegate;

	// -------------------------------------------------- //
	// MonoBehaviour
	// -------------------------------------------------- //
	void Start () {
	
	}

	// -------------------------------------------------- //
	// MonoBehaviour
	// -------------------------------------------------- //
	void Update () {

	}

	// -------------------------------------------------- //
	// publicメソッド
	// -------------------------------------------------- //
	public void Open( int _index, UserCardData userCardData, Texture2D texture, string description, OnPressedDelegate handle ) {
		// The index is kept only so OnPressedBG can hand it back. The HP and attack labels format
		// the card's health and attack into localized template strings.
		index = _index;
		obj_card.renderer.material.mainTexture = texture;
		text_name.Text = Utils.MultiLineCardName( userCardData.name );
		text_hp.Text = string.Format( GameString.GetString( "GACHA_HP" ), userCardData.health );
		text_atk.Text = string.Format( GameString.GetString( "GACHA_ATK" ), userCardData.attack );
		text_description.text = description;
		text_description.Commit();
		onPressedDelegate = handle;
	}

	// -------------------------------------------------- //
	// privateメソッド
	// -------------------------------------------------- //
	private void OnPressedBG( EX2D_Button button ) {
		// Until Open sets a handler, presses are ignored.
		if ( onPressedDelegate != null ) {
			onPressedDelegate.Invoke( index );
		}
	}
}
