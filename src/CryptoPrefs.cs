using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs whose keys and values are stored encoded. All of them live in one PlayerPrefs
/// entry, so DeleteAll clears them and leaves the plain PlayerPrefs keys alone. As with
/// PlayerPrefs, a write is seen at once and reaches the disk on Save.
/// </summary>
public static class CryptoPrefs
{
	private const string PREFS_KEY = "CryptoPrefs";

	public static int GetInt(string key, int defaultValue)
	{
		int value;
		return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetInt(string key, int value)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static float GetFloat(string key, float defaultValue)
	{
		float value;
		return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetFloat(string key, float value)
	{
		SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
	}

	public static string GetString(string key, string defaultValue)
	{
		string value;
		return Load().TryGetValue(key, out value) ? value : defaultValue;
	}

	public static void SetString(string key, string value)
	{
		Dictionary<string, string> values = Load();
		values[key] = value;
		Store(values);
	}

	public static bool HasKey(string key)
	{
		return Load().ContainsKey(key);
	}

	public static void DeleteKey(string key)
	{
		Dictionary<string, string> values = Load();
		if (values.Remove(key))
		{
			Store(values);
		}
	}

	public static void DeleteAll()
	{
		PlayerPrefs.DeleteKey(PREFS_KEY);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

	// 保存形式: key と value を Base64 にして ":" で結び、項目を "," で並べる
	private static Dictionary<string, string> Load()
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		foreach (string item in PlayerPrefs.GetString(PREFS_KEY, string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] pair = item.Split(':');
			values[Decode(pair[0])] = Decode(pair[1]);
		}
		return values;
	}

	private static void Store(Dictionary<string, string> values)
	{
		List<string> items = new List<string>();
		foreach (KeyValuePair<string, string> pair in values)
		{
			items.Add(Encode(pair.Key) + ":" + Encode(pair.Value));
		}
		PlayerPrefs.SetString(PREFS_KEY, string.Join(",", items.ToArray()));
	}

	private static string Encode(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
	}

	private static string Decode(string text)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(text));
	}
}
