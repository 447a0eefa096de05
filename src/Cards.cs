/*
 * Builds resource paths for card images and swaps card frame sprites. ReplaceFrame picks a frame
 * sprite name from the attribute and rarity, looks it up in the sprite's own atlas and commits it.
 * Each path helper returns an empty string for a null or empty name, and otherwise a path of the
 * form "card/<folder>/<name>...png". The methods share no state.
 */
using UnityEngine;

/* ---カードの画像を選択するクラス---
  * バトル用カードの場合は直接パスを使えば問題無し
***/

//----------------------
// Cards 1.0.0
//----------------------

public class Cards : MonoBehaviour
{
	public Cards ()
	{
	}

	/// <summary>
	/// カード枠を属性に沿って置換
	/// </summary>
	public static void ReplaceFrame( exSprite sprite, int attr, int rarity=1)
	{
		string spName = string.Empty;
		// Attribute 0 maps to "own_frame3", 1 to "own_frame1" and 2 to "own_frame2"; no other
		// value sets a name.
		switch(attr)
		{
		case 0:
			spName = "own_frame3";
			break;
		case 1:
			spName = "own_frame1";
			break;
		case 2:
			spName = "own_frame2";
			break;
		}
		
		// SS rarity selects the "_ss" frame variant; for example, attribute 1 with rarity 9 gives
		// "own_frame1_ss".
		if(rarity>=9)
		{
			spName += "_ss";
		}
		
		int index = sprite.atlas.GetIndexByName( spName );
		sprite.SetSprite( sprite.atlas, index, false );
		// Commit applies the sprite change to the exSprite.
		sprite.Commit();
	}

	/// <summary>-----ノーマルカードバトル用画像取得-----
	/// 
	/// </summary>
	/// <returns>The image path.</returns>
	/// <param name="card_name">Card_name.</param>
	public static string GetImagePath( string card_name )
	{
		if( card_name == null ||
		    card_name.Length <= 0
		) return string.Empty ;
		
		// 最後の文字でサイズを判定
		string tmp = card_name.Substring( card_name.Length-1, 1 ) ;
		
		// The last character of the name picks the folder: "abc_2" gives "card/big/abc_2.png",
		// "abc_1" gives "card/middle/abc_1.png", and any other final character uses "small/".
		if( tmp == "2" )
		{
			tmp = "big/" ;
		}
		else if( tmp == "1" )
		{
			tmp = "middle/" ;
		}
		else if( tmp == "3" )
		{
			tmp = "middle2/" ;
		}
		else
		{
			tmp = "small/" ;
		}
		
		return "card/" + tmp + card_name + ".png" ;
	}
	
	/// <summary>-----シアターバトル用エクストラカード画像取得-----
	/// 
	/// </summary>
	/// <returns>The extra image path.</returns>
	/// <param name="card_name">Card_name.</param>
	public static string GetExtraImagePath( string card_name )
	{
		if( card_name == null ||
		    card_name.Length <= 0
		) return string.Empty ;
		
		string tmp = "extra/";
		// For example, "abc" gives "card/extra/abc_ex.png".
		return "card/" + tmp + card_name + "_ex.png" ;
	}
	
	/// <summary>-----シアターバトル用エクストラカード(nVn)画像取得-----
	/// 
	/// </summary>
	/// <returns>The extra image path.</returns>
	/// <param name="card_name">Card_name.</param>
	public static string GetExtra2ImagePath( string card_name )
	{
		if( card_name == null ||
		    card_name.Length <= 0
		) return string.Empty ;
		
		string tmp = "extra2/";
		
		return "card/" + tmp + card_name + "_ex.png" ;
	}

	/// <summary>-----ノーマルカードバトル用画像サイズ別取得-----
	/// 
	/// </summary>
	/// <returns>The image path by size.</returns>
	/// <param name="card_name">Card_name.</param>
	/// <param name="card_size_kind">1... middle, 2... big, 3... middle2, other... small</param>
	public static string GetImagePathBySize( string card_name, int card_size_kind )
	{
		if( card_name == null ||
		    card_name.Length <= 0
		) return string.Empty ;
		
		// The size kind picks both the folder and the number suffix: ("abc", 3) gives
		// "card/middle2/abc_3.png", and any kind other than 1, 2 or 3 gives
		// "card/small/abc_0.png".
		string s_tmp = card_size_kind == 2 ? "big/" :
			card_size_kind == 1 ? "middle/" :
				card_size_kind == 3 ? "middle2/" :
				"small/" ;
		
		int n_tmp = card_size_kind == 2 ? 2 :
			card_size_kind == 1 ? 1 :
				card_size_kind == 3 ? 3 : 0 ;

		return "card/" + s_tmp + card_name + "_" + n_tmp + ".png" ;
	}
}
