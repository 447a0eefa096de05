/*
 * On Awake, each child SysFontText and exSpriteFont with non-empty text uses that text as a
 * GameString key and takes the looked-up string. A null or empty lookup keeps the original text.
 */
using UnityEngine;

public class ReplaceGameString: MonoBehaviour
{	
	void Awake()
	{
		// TYPEしたSprite表記を置換にゃん！
		// 重いけどどうせタイトル画面でしか呼ばないので問題なさそう
		SysFontText[] sysFontTexts = GetComponentsInChildren<SysFontText>();
		foreach( var sysFontText in sysFontTexts )
		{
			if( sysFontText.Text.Length <= 0 ) continue;
			
			string replaceText = GameString.GetString( sysFontText.Text );
			if( replaceText == null || replaceText.Length <= 0 ) continue;
			sysFontText.Text = replaceText;
		}
		
		exSpriteFont[] fontSprites = GetComponentsInChildren<exSpriteFont>();
		foreach( var sprite in fontSprites )
		{
			if( sprite.text.Length <= 0 ) continue;
			
			string replaceText = GameString.GetString( sprite.text );
			if( replaceText == null || replaceText.Length <= 0 ) continue;
			sprite.text = replaceText;
			sprite.Commit();
		}

	}
}
