/*
 * Check returns Error.Code.NONE without inspecting anything, so every caller gets the no-error
 * result.
 */
using UnityEngine;

namespace Game.Device
{
	//======================================================================
	//
	//	不当な状態（ジェイルブレイクやルート化）をチェックして、
	//	結果を返す
	//
	//======================================================================
	public class Injustice
	{
	    //--------------------------------------------------------
	    // チェックメインメソッド
	    //--------------------------------------------------------
		public static Error.Code Check()
		{
			return Error.Code.NONE;
		}
	}
}
