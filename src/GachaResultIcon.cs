/*
 * Shows one card icon in the ten-card result grid. setIconData stores the card id, sets the
 * texture, looks up the rarity and attribute sprites by name in the two tables, and toggles the
 * evolution mark. A press passes the stored id to the delegate given to setDelegate.
 */
using UnityEngine;

public class GachaResultIcon : MonoBehaviour {
	// レア度表示テクスチャ
	static readonly string[] RareTexNameTable = {
		null, // Not Use
		"rare_C",
		"rare_Cplus",
		"rare_B",
		"rare_Bplus",
		"rare_A",
		"rare_Aplus",
		"rare_S",
		"rare_Splus",
		"rare_SS"
	};
	// 属性表示テクスチャ
	static readonly string[] AttrTexNameTable = {
		"own_frame3",
		"own_frame1",
		"own_frame2"
	};
	
	[SerializeField]
	private GameObject m_icon = null;
	
	[SerializeField]
	private exSprite m_attr = null;
	
	[SerializeField]
	private exSprite m_rarity = null;
	
	[SerializeField]
	private GameObject m_evolMark = null;
	
	private System.Action<int> m_onPressed;
	
	private int m_cardID;
	
	public void setIconData(int cardID, Texture2D tex, Consts.RARITY rare, int attr, bool isEvol){
		m_cardID = cardID;
		m_icon.renderer.material.mainTexture = tex;
		setRarity(rare);
		setAttribute(attr);
		m_evolMark.SetActive( isEvol );
	}
	
	public void setDelegate(System.Action<int> _onPressed){
		m_onPressed = _onPressed;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/**
	* レア度セット
	*/
	private void setRarity( Consts.RARITY rarity )
	{
		// RARITY is used as the index into RareTexNameTable. Entry 0 is null, so valid values run
		// from 1 to 9.
		m_rarity.SetSprite(m_rarity.atlas, m_rarity.atlas.GetIndexByName(RareTexNameTable[(int)rarity]));
	}
	
	/**
	* 属性セット
	*/
	private void setAttribute( int attr )
	{
		// attr is used as the index into AttrTexNameTable, so only 0, 1 and 2 have a sprite.
		m_attr.SetSprite(m_attr.atlas, m_attr.atlas.GetIndexByName(AttrTexNameTable[attr]));
	}
	
	private void OnPressed(EX2D_Button button){
		// Presses before setDelegate is called are dropped.
		if( m_onPressed != null ){
			m_onPressed (m_cardID);
		}
	}
	
}
