/*
 * SaveData is a write-back cache over two stores, CryptoPrefs and PlayerPrefs. Set methods only
 * update static in-memory dictionaries. Get methods read a dictionary first and fall back to the
 * store, which supplies defaultValue when the key is absent. Save copies every cached entry to its
 * store. Until Save runs, new values live only in memory.
 */
using System.Collections.Generic;
using UnityEngine;

// ゲーム内部データのセーブ・ロード用
// CryptoPrefs&PlayerPrefsを置き換えるためのクラス
namespace Game
{
	class SaveData
	{
		public enum Key
		{
			HOST_URL,
			IMAGE_HOST_URL,
		}

		// 内部保持データ
        static Dictionary<string, int> m_SaveDataInt = new Dictionary<string, int>();
        /// <summary>
        /// Each value type has its own dictionary, so one key can hold an int, a float and a string
        /// at once. A GetInt never sees a value that was set as a float. HasKey and DeleteKey check
        /// all six dictionaries together.
        /// </summary>
        static Dictionary<string, float> m_SaveDataFloat = new Dictionary<string, float>();
        static Dictionary<string, string> m_SaveDataString = new Dictionary<string, string>();

        // 暗号化しないセーブデータ
        static Dictionary<string, int> m_SaveDataIntNotEncrypt = new Dictionary<string, int>();
        static Dictionary<string, float> m_SaveDataFloatNotEncrypt = new Dictionary<string, float>();
        static Dictionary<string, string> m_SaveDataStringNotEncrypt = new Dictionary<string, string>();


        //----------------------------------------------------
		// セーブデータ
		//----------------------------------------------------
		// int
		public static void SetInt( Key key, int val )
		{
			// Enum overloads use the member name as the key, so Key.HOST_URL reads and writes the
			// string "HOST_URL".
			SetInt( key.ToString(), val );
		}
		public static void SetInt( string key, int val )
		{
			m_SaveDataInt[key] = val;
		}
		public static int GetInt( Key key, int defaultValue = 0 )
		{
			return GetInt( key.ToString(), defaultValue );
		}
		public static int GetInt( string key, int defaultValue = 0 )
		{
		    if( m_SaveDataInt.ContainsKey( key ) )
		    {
			    return m_SaveDataInt[key];
		    }
		    else
		    {
		    	// CryptoPrefs is read only on a cache miss, and the result is not cached. Values
		    	// written after Save are still shadowed by the cached entries.
		    	return CryptoPrefs.GetInt( key, defaultValue );
		    }
		}

        // float
		public static void SetFloat( Key key, float val )
		{
			SetFloat( key.ToString(), val );
		}
		public static void SetFloat( string key, float val )
		{
			m_SaveDataFloat[key] = val;
		}
		public static float GetFloat( Key key, float defaultValue = 0.0f )
		{
			return GetFloat( key.ToString(), defaultValue );
		}
		public static float GetFloat( string key, float defaultValue = 0.0f )
		{
		    if( m_SaveDataFloat.ContainsKey( key ) )
		    {
			    return m_SaveDataFloat[key];
		    }
		    else
		    {
		    	return CryptoPrefs.GetFloat( key, defaultValue );
		    }
		}

		// string
		public static void SetString( Key key, string val )
		{
			SetString( key.ToString(), val );
		}
		public static void SetString( string key, string val )
		{
			m_SaveDataString[key] = val;
		}
		public static string GetString( Key key, string defaultValue = "" )
		{
			return GetString( key.ToString(), defaultValue );
		}
		public static string GetString( string key, string defaultValue = "" )
		{
		    if( m_SaveDataString.ContainsKey( key ) )
		    {
			    return m_SaveDataString[key];
		    }
		    else
		    {
		    	return CryptoPrefs.GetString( key, defaultValue );
		    }
		}

		// 手動で暗号化処理を挟む場合
		public static void SetIntNotEncrypt( string key, int val )
		{
			// This group uses PlayerPrefs instead of CryptoPrefs, both when falling back on read
			// and when writing in Save.
			m_SaveDataIntNotEncrypt[key] = val;
		}
		public static int GetIntNotEncrypt( string key, int defaultValue = 0 )
		{
			if( m_SaveDataIntNotEncrypt.ContainsKey( key ) )
			{
				return m_SaveDataIntNotEncrypt[key];
			}
			else
			{
				return PlayerPrefs.GetInt( key, defaultValue );
			}
		}
		public static void SetFloatNotEncrypt( string key, float val )
		{
			m_SaveDataFloatNotEncrypt[key] = val;
		}
		public static float GetFloatNotEncrypt( string key, float defaultValue = 0.0f )
		{
			if( m_SaveDataFloatNotEncrypt.ContainsKey( key ) )
			{
				return m_SaveDataFloatNotEncrypt[key];
			}
			else
			{
				return PlayerPrefs.GetFloat( key, defaultValue );
			}
		}
		public static void SetStringNotEncrypt( string key, string val )
		{
			m_SaveDataStringNotEncrypt[key] = val;
		}
		public static string GetStringNotEncrypt( string key, string defaultValue = "" )
		{
			if( m_SaveDataStringNotEncrypt.ContainsKey( key ) )
			{
				return m_SaveDataStringNotEncrypt[key];
			}
			else
			{
				return PlayerPrefs.GetString( key, defaultValue );
			}
		}

		// キーが存在するかチェック
		public static bool HasKey( string key )
		{
			if( m_SaveDataInt.ContainsKey(key) ) return true;
			if( m_SaveDataFloat.ContainsKey(key) ) return true;
			if( m_SaveDataString.ContainsKey(key) ) return true;

			if( m_SaveDataIntNotEncrypt.ContainsKey(key) ) return true;
			if( m_SaveDataFloatNotEncrypt.ContainsKey(key) ) return true;
			if( m_SaveDataStringNotEncrypt.ContainsKey(key) ) return true;

			// After the in-memory checks, this tests both stores whatever the value type. A key
			// written directly to either store therefore counts as present.
			return (CryptoPrefs.HasKey( key ) || PlayerPrefs.HasKey( key ));
		}
		// キーを削除
		public static void DeleteKey( string key )
		{
			// Removing an absent key does nothing. The key is removed from all six dictionaries
			// and both stores, whatever type it was set as.
			m_SaveDataInt.Remove( key );
			m_SaveDataFloat.Remove( key );
			m_SaveDataString.Remove( key );

			m_SaveDataIntNotEncrypt.Remove( key );
			m_SaveDataFloatNotEncrypt.Remove( key );
			m_SaveDataStringNotEncrypt.Remove( key );

			CryptoPrefs.DeleteKey( key );
			PlayerPrefs.DeleteKey( key );
		}
		// すべて削除
	    public static void DeleteAll()
	    {
	        m_SaveDataInt.Clear();
	        m_SaveDataFloat.Clear();
	        m_SaveDataString.Clear();
	        
	        m_SaveDataIntNotEncrypt.Clear();
	        m_SaveDataFloatNotEncrypt.Clear();
	        m_SaveDataStringNotEncrypt.Clear();

			// Only CryptoPrefs is wiped here. Values already written to PlayerPrefs stay readable
			// through the NotEncrypt getters.
			CryptoPrefs.DeleteAll();
	    }


        // 実際に保存する
		public static void Save()
		{
			// The dictionaries are not cleared after writing. Each Save writes every cached entry
			// again, and later reads keep coming from memory.
			foreach( KeyValuePair<string, int> kvp in m_SaveDataInt )
			{
				CryptoPrefs.SetInt( kvp.Key, kvp.Value );
			}
			foreach( KeyValuePair<string, float> kvp in m_SaveDataFloat )
			{
				CryptoPrefs.SetFloat( kvp.Key, kvp.Value );
			}
			foreach( KeyValuePair<string, string> kvp in m_SaveDataString )
			{
				CryptoPrefs.SetString( kvp.Key, kvp.Value );
			}

			foreach( KeyValuePair<string, int> kvp in m_SaveDataIntNotEncrypt )
			{
				PlayerPrefs.SetInt( kvp.Key, kvp.Value );
			}
			foreach( KeyValuePair<string, float> kvp in m_SaveDataFloatNotEncrypt )
			{
				PlayerPrefs.SetFloat( kvp.Key, kvp.Value );
			}
			foreach( KeyValuePair<string, string> kvp in m_SaveDataStringNotEncrypt )
			{
				PlayerPrefs.SetString( kvp.Key, kvp.Value );
			}

			// The method calls Save on CryptoPrefs only; PlayerPrefs gets no explicit Save call
			// here.
			CryptoPrefs.Save();
		}
	}
}
