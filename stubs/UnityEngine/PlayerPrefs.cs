// Stand-in for UnityEngine.PlayerPrefs: the game's saved settings, kept in memory and written on Save() to the
// file PlayerPrefs.txt under Application.persistentDataPath (read again when the data folder changes). Each
// line of the file is "type<TAB>key<TAB>value", type i (int), f (float) or s (string), with \\, \t, \n and \r
// escaped in the key and the value. As in Unity, a key read as another type than it was set gives the default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		static Dictionary<string, object> s_Prefs;
		static string s_LoadedFrom;

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (s_Prefs == null || s_LoadedFrom != EngineHost.DataPath)
				{
					s_LoadedFrom = EngineHost.DataPath;
					s_Prefs = Read(Path.Combine(s_LoadedFrom, "PlayerPrefs.txt"));
				}
				return s_Prefs;
			}
		}

		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetFloat(string key, float value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value ?? string.Empty; }

		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		public static void DeleteAll() { Prefs.Clear(); }

		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Prefs)
			{
				object value = pair.Value;
				string type = value is int ? "i" : value is float ? "f" : "s";
				string shown = value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
				text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(shown)).Append('\n');
			}
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"), text.ToString(), Encoding.UTF8);
		}

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			return Prefs.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		static Dictionary<string, object> Read(string path)
		{
			Dictionary<string, object> prefs = new Dictionary<string, object>();
			if (!File.Exists(path)) return prefs;
			foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]);
				string value = Unescape(parts[2]);
				if (parts[0] == "i") prefs[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (parts[0] == "f") prefs[key] = float.Parse(value, CultureInfo.InvariantCulture);
				else prefs[key] = value;
			}
			return prefs;
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder result = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char next = s[++i];
					c = next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next;
				}
				result.Append(c);
			}
			return result.ToString();
		}
	}
}
