// Part of the engine stand-in: a small JSON reader for the view files (Resources.Load). An object becomes a
// Dictionary<string, object> (keys in file order), an array a List<object>, a number a double, true/false a
// bool, null null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Reads standard JSON text, but also accepts a few things strict JSON rejects: a backslash
	/// before any other character gives that character, and numbers such as +1, .5 or 01 parse as
	/// doubles. When a key repeats, its last value is the one kept.
	/// </summary>
	internal sealed class Json
	{
		readonly string m_Text;
		int m_Pos;

		Json(string text) { m_Text = text; }

		internal static object Parse(string text)
		{
			Json json = new Json(text);
			object value = json.Value();
			json.Space();
			if (json.m_Pos < text.Length) throw json.Error("end of text expected");
			return value;
		}

		object Value()
		{
			Space();
			if (m_Pos >= m_Text.Length) throw Error("value expected");
			char c = m_Text[m_Pos];
			if (c == '{')
			{
				Dictionary<string, object> obj = new Dictionary<string, object>();
				m_Pos++;
				if (Next('}')) return obj;
				do
				{
					Space();
					if (m_Pos >= m_Text.Length || m_Text[m_Pos] != '"') throw Error("name expected");
					string key = String();
					if (!Next(':')) throw Error("':' expected");
					obj[key] = Value();
				} while (Next(','));
				if (!Next('}')) throw Error("',' or '}' expected");
				return obj;
			}
			if (c == '[')
			{
				List<object> list = new List<object>();
				m_Pos++;
				if (Next(']')) return list;
				do list.Add(Value()); while (Next(','));
				if (!Next(']')) throw Error("',' or ']' expected");
				return list;
			}
			if (c == '"') return String();
			if (Word("true")) return true;
			if (Word("false")) return false;
			if (Word("null")) return null;
			int start = m_Pos;
			while (m_Pos < m_Text.Length && "+-0123456789.eE".IndexOf(m_Text[m_Pos]) >= 0) m_Pos++;
			double number;
			if (!double.TryParse(m_Text.Substring(start, m_Pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				m_Pos = start;
				throw Error("value expected");
			}
			return number;
		}

		string String()
		{
			StringBuilder s = new StringBuilder();
			m_Pos++;
			while (true)
			{
				if (m_Pos >= m_Text.Length) throw Error("unterminated string");
				char c = m_Text[m_Pos++];
				if (c == '"') return s.ToString();
				if (c != '\\')
				{
					s.Append(c);
					continue;
				}
				if (m_Pos >= m_Text.Length) throw Error("unterminated string");
				char e = m_Text[m_Pos++];
				switch (e)
				{
					case 'n': s.Append('\n'); break;
					case 't': s.Append('\t'); break;
					case 'r': s.Append('\r'); break;
					case 'b': s.Append('\b'); break;
					case 'f': s.Append('\f'); break;
					case 'u':
						if (m_Pos + 4 > m_Text.Length) throw Error("bad \\u escape");
						s.Append((char)int.Parse(m_Text.Substring(m_Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						m_Pos += 4;
						break;
					default: s.Append(e); break;
				}
			}
		}

		bool Next(char c)
		{
			Space();
			if (m_Pos < m_Text.Length && m_Text[m_Pos] == c)
			{
				m_Pos++;
				return true;
			}
			return false;
		}

		bool Word(string word)
		{
			if (string.CompareOrdinal(m_Text, m_Pos, word, 0, word.Length) != 0) return false;
			m_Pos += word.Length;
			return true;
		}

		void Space()
		{
			while (m_Pos < m_Text.Length && char.IsWhiteSpace(m_Text[m_Pos])) m_Pos++;
		}

		FormatException Error(string what)
		{
			int line = 1;
			for (int i = 0; i < m_Pos && i < m_Text.Length; i++) if (m_Text[i] == '\n') line++;
			return new FormatException("JSON: " + what + " at line " + line);
		}
	}
}
