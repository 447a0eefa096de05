/*
 * Static helpers for a shader folder under persistentDataPath. One deletes that folder and
 * everything in it. The other reports whether the device's default user agent contains one of a
 * fixed list of model names.
 */
using System.IO;

namespace Game.Device
{
	//======================================================================
	//
	//	古い機種のシェーダーキャッシュを吹っ飛ばす
	//
	//======================================================================
	internal class Shabby
	{
		//シェーダーキャッシュを吹っ飛ばす
		public static void DeleteShaderCache()
		{
			string tmp_path = UnityEngine.Application.persistentDataPath + "/shader";
			if( Directory.Exists( tmp_path ) )
				Directory.Delete( tmp_path, true );
		}

		//キャッシュが対応していない機種の場合はtrue
		public static bool CheckNotSupportShaderCache()
		{
			string[] table = {
				"P-02D", "P-02E", "P-04D", "P-05D", "F-05D",
				"101P", "102P"
			};

	        string _UA = NetworkNative.getDefaultUserAgent();
	        // With no user agent there is nothing to match, so the method reports that the device
	        // supports the cache.
	        if( string.IsNullOrEmpty( _UA ) ) return false;

			for( int i=0; i<table.Length; ++i )
			{
				// This is a plain substring test, so a model name anywhere in the user agent
				// counts.
				if( _UA.Contains( table[i] ) ) return true;
			}

	        return false;
		}
	}
}
