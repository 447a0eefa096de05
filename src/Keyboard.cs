/*
 * Collects one line of text from the device's on-screen keyboard. Open stores the options and
 * callback and starts a coroutine that waits each frame until the keyboard closes. The typed text
 * is then trimmed, each surrogate pair is replaced by the SYS_REPLACE_CHAR text, and the result is
 * cut to text_length_max characters. It is passed to the callback with SUCCESS, and then the
 * object destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// キーボードインスタンス
////////////////////////////////////////////////////////////////////////////////
public class Keyboard : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////////////////
	// 定数宣言
	//////////////////////////////////////////////////////////////////////////////
	public enum RESULT
	{
		SUCCESS = 1,		// 入力成功
	}

	// キーボード情報格納する情報
	public class OpenInfo
	{
		public string				default_text			= string.Empty;			// 入力前に表示される初期テキスト
		/// <summary>
		/// The default keeps only one character.
		/// </summary>
		public int					text_length_max			= 1;					// 格納する文字数
		public TouchScreenKeyboardType	type				= TouchScreenKeyboardType.Default;	// 入力方法
		public bool					multiline				= false;				// 1行の場合:false 複数行の場合:true
		public bool					secure					= false;				// パスワード入力用の表示制御(入力文字を隠す)
	}


	//////////////////////////////////////////////////////////////////////////////
	// 変数宣言
	//////////////////////////////////////////////////////////////////////////////

	// 格納:OpenInfo
	private OpenInfo info;

	// ロード後に処理を任せる子供用
	private System.Action<RESULT, string> onCloseCompleteDelegate;


	//////////////////////////////////////////////////////////////////////////////
	// コードはここから！
	//////////////////////////////////////////////////////////////////////////////
	// Use this for initialization
	private void Start()
	{
	}

	// 外部から呼ばれるのメソッド
	public void Open(OpenInfo _info, System.Action<RESULT, string> handle)
	{
		onCloseCompleteDelegate = handle;
		info = _info;
		StartCoroutine(InputInviteCode());
	}

	// 入力処理
	private IEnumerator InputInviteCode()
	{
		// キーボード起動
		var key = TouchScreenKeyboard.Open(info.default_text, info.type, false, multiline:false, secure:info.secure);

		// 入力中はwhileはaliveでtrueがはいってる
		// 入力が終わるとwhileがfalseになってる
		while (key.active == true) // 入力中か確認してる	
		{
			// Checked once at the end of each frame; the text is read only after the keyboard is
			// no longer active.
			yield return new WaitForEndOfFrame();
		}

		// キーボード終了
		var input_key = key.text;
		OnComplete(input_key);
	}

	// 入力処理の以前に, 入力制約を設定
	private void OnComplete(string input)
	{
		// 前後の空白を削除
		input = input.Trim();

		// サロゲートペア判定
		input = ReplaceSurrogateChar(input);

		// 文字数の短い方を表示させる
		input = input.Substring(0, Mathf.Min(input.Length, info.text_length_max));

		// Replacement happens before the cut, so replacement text counts toward the limit. With a
		// limit of 3, "ab" plus an emoji keeps "ab" and the first character of the replacement.
		Close(input);
	}

	//書いた文字列から「char.IsSurrogate」を使って、サロゲートペアをチェックして除去する関数。
	//全角半角は、ローカル判定より。（ここに入るケースは、絵文字選択ですでに入っている前提）
	private string ReplaceSurrogateChar(string source)
	{

		for (int i = 0; i < source.Length; ++i)
		{
			if (char.IsSurrogate(source, i))
			{
				// A surrogate pair is two chars, so both are removed. The scan then restarts from
				// the beginning of the new string, once per pair.
				source = source.Remove(i, 2);// 絵文字は同時に2文字操作
				source = source.Insert(i, GameString.GetString("SYS_REPLACE_CHAR"));

				return ReplaceSurrogateChar(source);
			}
		}

		return source;
	}

	// 閉じる
	public void Close(string text)
	{
		// 初期化
		RESULT result = RESULT.SUCCESS;

		// 閉じる処理
		if (onCloseCompleteDelegate != null)
		{
			onCloseCompleteDelegate(result, text);
			onCloseCompleteDelegate = null;
		}

		// 閉じる
		Destroy(gameObject);
	}
}
