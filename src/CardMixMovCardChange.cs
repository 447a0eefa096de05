/*
 * Sets up one card model in a card mix or evolution animation, using the name of its scene object
 * as the key. Start reads the name of CardChara and turns it into a slot index with GetCardIndex.
 * It then gets that slot's EditCardInfo and the card count from MixCardScene or EvolCardScene,
 * chosen by EditCardManager's current category. CardChanges uses both to set the textures, and
 * RaceMarkSet uses the info to set the marks. When the category matches neither branch or no info
 * comes back, the whole object is deactivated instead, so renaming a model in the scene changes
 * which card it shows.
 */
using UnityEngine;

public class CardMixMovCardChange : MonoBehaviour {
	
	public GameObject CardChara;			// ダブルカードのオブジェクト
	/// <summary>
	/// Optional renderer for the SS-rarity look; when it is null, CardChanges never takes the SS
	/// branch and the plain CardChara texture is used.
	/// </summary>
	public GameObject CardCharaSS = null;
	/// <summary>
	/// Container for the SS card; CardChanges hides it at the start of every call and shows it
	/// again only in an SS branch.
	/// </summary>
	public GameObject CardCharaSSObject = null; 	// ダブルカードのオブジェクト
	/// <summary>
	/// Board that receives the SS background texture chosen by the card's type.
	/// </summary>
	public GameObject CardCharaSSBG = null;
	
	public GameObject EvolMark_Obj; 		// ユニット進化のマークオブジェクト
	/// <summary>
	/// The SS twins of both marks are optional; every access to them is null-checked, while the
	/// plain marks are used without a check.
	/// </summary>
	public GameObject SSEvolMark_Obj = null;
	public GameObject AwakeMark_Obj;		// 覚醒のマークオブジェクト
	public GameObject SSAwakeMark_Obj = null;
	
	// Use this for initialization
	void Start () {

		Debug.Log( CardChara.name );	// デバッグログ
		
		string name = string.Empty;

		name = CardChara.name;
		
		if( name != string.Empty )
		{
			EditCardInfo info = null;
			int totalCardCount = 0;
			
			// 配置情報からカードの種類と、配置カードの数を取得
			if( EditCardManager.GetInstance().CurrentCategory
				== EditCardManager.Category.MIX 
			)
			{
				// Unknown names fall back to index 0, the same slot as "card_main".
				int index = this.GetCardIndex( name );
				info = MixCardScene.GetInstance().GetInfoByIndex( index );
				// The count later decides which of the "polySurface7 n" slots stay visible.
				totalCardCount
					= MixCardScene.GetInstance().GetMixCount();
			}
			else if( EditCardManager.GetInstance().CurrentCategory
				     == EditCardManager.Category.EVOL
			)
			{
				int index = this.GetCardIndex( name );
				                                                  // 編集カード配列からで取得しよう。
				info = EvolCardScene.GetInstance().GetInfoByIndex( index );
				totalCardCount
					= EvolCardScene.GetInstance().GetTotalCardCount();
			}

			// カードが存在している時
			if( info != null )
			{
				this.CardChanges( name, info, totalCardCount );
				this.RaceMarkSet( name, info );
			}
			else
			{
				// No card for this slot, so the whole object is switched off rather than just its
				// renderer.
				this.gameObject.SetActive( false );
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/*
	 * 種族毎のマークの表示
	 */
	private void RaceMarkSet( string in_name, EditCardInfo info )
	{
		// 進化と覚醒の見かけ
		if( in_name == "polySurface6" || in_name == "chara1" )
		{
			// 進化後と覚醒後は隠す
			this.HideMark();
			// The result models skip the race lookup entirely, so info.race is never read for
			// them.
			return ;
		}
		
		// 通常
		if( info.race == 0 )
		{
			// 見かけをOFFに
			EvolMark_Obj.renderer.enabled = false;
			// Race 0, and any value other than 1 or 2 in the final else, turns both marks off;
			// only renderers are toggled here, so the objects stay active, unlike in HideMark.
			if( SSEvolMark_Obj != null )
			{
				SSEvolMark_Obj.renderer.enabled = false;
			}
			AwakeMark_Obj.renderer.enabled = false;
			if( SSAwakeMark_Obj != null )
			{
				SSAwakeMark_Obj.renderer.enabled = false;
			}
			
		}
		// 進化
		else if( info.race == 1 )
		{
			// 見かけをONに
			EvolMark_Obj.renderer.enabled = true;
			// Race 1 shows only the evolution mark and its SS twin.
			if( SSEvolMark_Obj != null )
			{
				SSEvolMark_Obj.renderer.enabled = true;
			}
			AwakeMark_Obj.renderer.enabled = false;
			if( SSAwakeMark_Obj != null )
			{
				SSAwakeMark_Obj.renderer.enabled = false;
			}
		}
		// 覚醒
		else if( info.race == 2 )
		{
			// 見かけをONに
			EvolMark_Obj.renderer.enabled = false;
			if( SSEvolMark_Obj != null )
			{
				SSEvolMark_Obj.renderer.enabled = false;
			}
			// Race 2 shows only the awakening mark and its SS twin.
			AwakeMark_Obj.renderer.enabled = true;
			if( SSAwakeMark_Obj != null )
			{
				SSAwakeMark_Obj.renderer.enabled = true;
			}
		}
		else
		{
			// 見かけをOFFに
			EvolMark_Obj.renderer.enabled = false;
			if( SSEvolMark_Obj != null )
			{
				SSEvolMark_Obj.renderer.enabled = false;
			}
			AwakeMark_Obj.renderer.enabled = false;
			if( SSAwakeMark_Obj != null )
			{
				SSAwakeMark_Obj.renderer.enabled = false;
			}
		}
	}

	/// <summary>
	/// Deactivates the mark objects instead of disabling their renderers; RaceMarkSet uses it for
	/// "polySurface6" and "chara1".
	/// </summary>
	private void HideMark()
	{
		EvolMark_Obj.gameObject.SetActive( false );
		if( SSEvolMark_Obj != null )
		{
			SSEvolMark_Obj.gameObject.SetActive( false );
		}
		AwakeMark_Obj.gameObject.SetActive( false );
		if( SSAwakeMark_Obj != null )
		{
			SSAwakeMark_Obj.gameObject.SetActive( false );
		}
	}
	
	/*
	 * カードのTextureを変更
	 */
	public void CardChanges( string in_name, EditCardInfo info, int totalCardCount )
	{
		int totalCardCount2 = totalCardCount;
		
		// どんな時もダブルカード配置が先に表示されるようにしとく
		if( CardCharaSSObject != null )
		{
			// Hiding first ensures the SS container is visible only when an SS branch below turns
			// it back on.
			CardCharaSSObject.SetActive( false );
		}
		
		// 1枚目のカードの時
		if( in_name == "card_main" )
		{
			// SSカードのとき
			if( CardCharaSS != null &&
			   info.rarity >= 9
			)
			{
				// MiddleTexWithFrameのSSカードを使用する
				CardCharaSS.renderer.material.mainTexture = info.middleTexWithFrame;
				
				// テクスチャ配置用のボード
				if( CardCharaSSBG != null )
				{
					// A rarity of 9 or more counts as SS; the background is loaded from Resources
					// using a path that Utils.GetSSCardBackgroundPath builds from info.type.
					int kind = info.type;
					Texture2D tex = ( Texture2D )Resources.Load
					( Utils.GetSSCardBackgroundPath( kind ) );
					CardCharaSSBG.renderer.material.mainTexture = tex;
				}
				
				// SSカードのオブジェクトを表示する
				CardCharaSSObject.SetActive( true );
				// The plain card's renderer is disabled so that only the SS version is seen.
				CardChara.renderer.enabled = false;	// 通常のカードのほうは見えなくしておく
			}
			else
			{
				// Non-SS cards, or models without an SS renderer, show the framed middle texture
				// on the plain card.
				CardChara.renderer.material.mainTexture = info.middleTexWithFrame;
			}
		}
		
		// テクスチャを変更
		if( in_name == "polySurface7" )
		{
			// Slot 1 always gets its texture, with no count check.
			CardChara.renderer.material.mainTexture = info.middleTexWithFrame;
		}
		// テクスチャを変更（2枚目のカードの時）
		else if( in_name == "polySurface7 1" )
		{
			// カードの総数が 2以上なら
			if( totalCardCount2 >= 2 )
			{
				// A "polySurface7 n" slot stays visible only when the total is at least n+1. For
				// example, a total of 3 keeps "polySurface7 1" and "polySurface7 2" and hides
				// "polySurface7 3" through "polySurface7 7" by disabling their renderers.
				CardChara.renderer.material.mainTexture = info.middleTexWithFrame;
			}
			else
			{
				// 見えないようにする
				CardChara.renderer.enabled = false;
			}
		}
		// テクスチャを変更（3枚目のカードの時）
		else if( in_name == "polySurface7 2" )
		{
			// カードの総数が 3以上なら
			if( totalCardCount2 >= 3 )
			{
				CardChara.renderer.material.mainTexture = info.middleTexWithFrame;
			}
			else
			{
				// 見えないようにする
				CardChara.renderer.enabled = false;
			}
		}
		// テクスチャを変更（4枚目のカードの時）
		else if( in_name == "polySurface7 3" )
		{
			// カードの総数が 4以上なら
			if( totalCardCount2 >= 4 )
			{
				CardChara.renderer.material.mainTexture = info.middleTexWithFrame;
			}
			else
			{
				// 見えないようにする
				CardChara.renderer.enabled = false;
			}
		}
		// テクスチャを変更（5枚目のカードの時）
		else if( in_name == "polySurface7 4" )
		{
			// カードの総数が 5以上なら
			if( totalCardCount2 >= 5 )
			{
				CardChara.renderer.material.mainTexture = info.middleTexWithFrame;
			}
			else
			{
				// 見えないようにする
				CardChara.renderer.enabled = false;
			}
		}
		// テクスチャを変更（6枚目のカードの時）
		else if( in_name == "polySurface7 5" )
		{
			// カードの総数が 6以上なら
			if( totalCardCount2 >= 6 )
			{
				CardChara.renderer.material.mainTexture = info.middleTexWithFrame;
			}
			else
			{
				// 見えないようにする
				CardChara.renderer.enabled = false;
			}
		}
		// テクスチャを変更（7枚目のカードの時）
		else if( in_name == "polySurface7 6" )
		{
			// カードの総数が 7以上なら
			if( totalCardCount2 >= 7 )
			{
				CardChara.renderer.material.mainTexture = info.middleTexWithFrame;
			}
			else
			{
				// 見えないようにする
				CardChara.renderer.enabled = false;
			}
		}
		// テクスチャを変更（8枚目のカードの時）
		else if( in_name == "polySurface7 7" )
		{
			// カードの総数が 8以上なら
			if( totalCardCount2 >= 8 )
			{
				CardChara.renderer.material.mainTexture = info.middleTexWithFrame;
			}
			else
			{
				// 見えないようにする
				CardChara.renderer.enabled = false;
			}
		}
		
		// 進化後
		if( in_name == "polySurface6" )
		{
			// The evolution result decides SS from the rarity of EvolCardScene's result info, but
			// the SS background kind still comes from this slot's info.type.
			Texture2D tex = EvolCardScene.GetInstance().EvolResultMiddleTex;
			// SSカードのとき
			if( CardCharaSS != null &&
			    EvolCardScene.GetInstance().GetResultInfo().rarity >= 9
			)
			{
				// middleTexWithFrame.texを使用するように設定
				CardCharaSS.renderer.material.mainTexture = tex;
				
				// テクスチャ配置用のボード
				if( CardCharaSSBG != null )
				{
					int kind = info.type;
					Texture2D texBg = ( Texture2D )Resources.Load
					( Utils.GetSSCardBackgroundPath( kind ) );
					CardCharaSSBG.renderer.material.mainTexture = texBg;
				}
				
				// SSカードのオブジェクトを表示する
				CardCharaSSObject.SetActive( true );
				CardChara.renderer.enabled = false;	// 通常のカードのほうは見えなくしておく
			}
			else
			{
				CardChara.renderer.material.mainTexture = tex;
			}
		}
		// 覚醒後
		if( in_name == "chara1" )
		{
			// The awakening result uses the big result texture and has no SS branch.
			Texture2D tex = EvolCardScene.GetInstance().EvolResultBigTex;
			CardChara.renderer.material.mainTexture = tex;
		}
	}

	/*
	 * 配置カードの情報を取得するのに必要な番号を取得する
	 */
	private int GetCardIndex( string in_name )
	{
		// Maps "card_main" to 0, "polySurface7" to 1 and "polySurface7 n" to n+1, up to 8; any
		// other name, including "polySurface6" and "chara1", returns 0.
		int index;
		if( in_name == "card_main" )
		{
			index = 0;
		}
		else if( in_name == "polySurface7" )
		{
			index = 1;
		}
		else if( in_name == "polySurface7 1" )
		{
			index = 2;
		}
		else if( in_name == "polySurface7 2" )
		{
			index = 3;
		}
		else if( in_name == "polySurface7 3" )
		{
			index = 4;
		}
		else if( in_name == "polySurface7 4" )
		{
			index = 5;
		}
		else if( in_name == "polySurface7 5" )
		{
			index = 6;
		}
		else if( in_name == "polySurface7 6" )
		{
			index = 7;
		}
		else if( in_name == "polySurface7 7" )
		{
			index = 8;
		}
		else
		{
			index = 0;
		}
		
		return index;
	}
}
