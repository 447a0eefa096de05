/*
 * Opens and closes a rarity ranking panel for one gacha result card. bootRankUI reads the card at
 * the given index from GachaManager's results, instantiates the rank UI under m_rootObj and opens
 * it. destroyRankUI closes that same component, so it must follow a bootRankUI call.
 */
using UnityEngine;
using static Consts;

/// <summary>
/// 各カードに付随するランキング処理のコールプログラム
/// </summary>
public class GachaRankCall : MonoBehaviour
{
	//----------------------------------------
	[SerializeField]
	GameObject m_rootObj;
	/// <summary>
	/// Holds the panel from the most recent bootRankUI call.
	/// </summary>
	GachaEventRankUI m_rankUI;

	//----------------------------------------
	// Use this for initialization
	void Start ()
	{
		
	}
	//----------------------------------------
	// Update is called once per frame
	void Update(){
		
	}

	//----------------------------------------
	/// <summary>
	/// ランキングプレハブ引き出し
	/// </summary>
	/// <param name="idx">ガチャリザルトのインデックス</param>
	public void bootRankUI( int idx ) {
		GachaUserCardData resultUserCard = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[idx];
		
		GameObject eventPrefab = Resources.Load( "Prefabs/Gacha/GachaEventRankUI" ) as GameObject;
		GameObject eventDialog = Instantiate( eventPrefab ) as GameObject;

		eventDialog.transform.parent = m_rootObj.transform;
		// The negated offset cancels m_rootObj's own local position, so the panel sits at the
		// root's parent origin.
		eventDialog.transform.localPosition = -m_rootObj.transform.localPosition;
		eventDialog.transform.localScale	= Vector3.one;

		// キャラランク表示関数喚起
		m_rankUI = (GachaEventRankUI)eventDialog.GetComponent(typeof(GachaEventRankUI));
		m_rankUI.OpenRarity( (RARITY)resultUserCard.cardData.rarity );
	}

	/// <summary>
	/// ランキングプレハブ削除
	/// </summary>
	public void destroyRankUI() {
		m_rankUI.CloseRarity();
		m_rankUI = null;
	}
}
