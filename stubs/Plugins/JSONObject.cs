// Stand-in for the JSONObject plug-in: a JSON value (object, array, number, string, bool, null)
// parsed from text and printed back, with the members the game calls. Strings are kept as they
// stand between the quotes, escapes included, and printed the same way: the game decodes \uXXXX
// itself (AbstractData.convertJSONUnicode2UTF8) and encodes before adding (EncodeUTF8ToUnicode).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Parses by recursive descent: Parse reads one value at pos and calls itself for each member, and
/// the string constructor copies the result into the new object. Objects keep names and values in
/// two parallel lists, so GetField's lookup and Print's output follow insertion order. Add and
/// AddField turn the receiver into an array or object as needed, and print walks the tree back into
/// text.
/// </summary>
public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	// Values of an array, or the values of an object (their names in keys, same order).
	public ArrayList list;
	List<string> keys;
	public string str;
	public double n;
	public bool b;

	public JSONObject() { }

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.OBJECT || t == Type.ARRAY) {
			list = new ArrayList();
			if (t == Type.OBJECT) keys = new List<string>();
		}
	}

	public JSONObject(string json)
	{
		if (string.IsNullOrEmpty(json)) return;
		int pos = 0;
		try {
			CopyFrom(Parse(json, ref pos));
		} catch (FormatException) {
			// Text that is not JSON leaves a NULL object.
		} catch (IndexOutOfRangeException) {
		}
	}

	public static implicit operator bool(JSONObject o)
	{
		return o != null;
	}

	public JSONObject this[int index]
	{
		get { return (JSONObject)list[index]; }
	}

	public void Add(JSONObject obj)
	{
		if (type != Type.ARRAY) {
			type = Type.ARRAY;
			if (list == null) list = new ArrayList();
		}
		list.Add(obj);
	}

	// Called with a bare value on an array (QuizManager.SingleColorStackToJson): appends it.
	public void AddField(int val) { Add(Number(val)); }

	public void AddField(string name, JSONObject obj)
	{
		if (type != Type.OBJECT) {
			type = Type.OBJECT;
			if (list == null) list = new ArrayList();
			if (keys == null) keys = new List<string>();
		}
		keys.Add(name);
		list.Add(obj);
	}

	public void AddField(string name, string val)
	{
		JSONObject o = new JSONObject(Type.STRING);
		o.str = val;
		AddField(name, o);
	}

	public void AddField(string name, int val) { AddField(name, Number(val)); }
	public void AddField(string name, float val) { AddField(name, Number(val)); }

	public void AddField(string name, bool val)
	{
		JSONObject o = new JSONObject(Type.BOOL);
		o.b = val;
		AddField(name, o);
	}

	public JSONObject GetField(string name)
	{
		if (keys != null) {
			int i = keys.IndexOf(name);
			if (i >= 0) return (JSONObject)list[i];
		}
		return null;
	}

	public bool HasField(string name)
	{
		return keys != null && keys.Contains(name);
	}

	public int GetInt(string name, int defaultValue)
	{
		JSONObject o = GetField(name);
		return o != null && o.type == Type.NUMBER ? (int)o.n : defaultValue;
	}

	public string GetString(string name, string defaultValue)
	{
		JSONObject o = GetField(name);
		return o != null && o.type == Type.STRING ? o.str : defaultValue;
	}

	public bool GetBool(string name, bool defaultValue)
	{
		JSONObject o = GetField(name);
		return o != null && o.type == Type.BOOL ? o.b : defaultValue;
	}

	// The fields of an object as text: strings as they stand, other values printed.
	public Dictionary<string, string> ToDictionary()
	{
		Dictionary<string, string> d = new Dictionary<string, string>();
		if (keys == null) return d;
		for (int i = 0; i < keys.Count; i++) {
			JSONObject o = (JSONObject)list[i];
			d[keys[i]] = o.type == Type.STRING ? o.str : o.print();
		}
		return d;
	}

	public string print()
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	// the JSON text, as print()
	public override string ToString()
	{
		return print();
	}

	void Print(StringBuilder sb)
	{
		switch (type) {
		case Type.STRING:
			sb.Append('"').Append(str).Append('"');
			break;
		case Type.NUMBER:
			if (n == Math.Floor(n) && Math.Abs(n) < 1e15) sb.Append(((long)n).ToString(CultureInfo.InvariantCulture));
			else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
			break;
		case Type.BOOL:
			sb.Append(b ? "true" : "false");
			break;
		case Type.OBJECT:
			sb.Append('{');
			for (int i = 0; i < list.Count; i++) {
				if (i > 0) sb.Append(',');
				sb.Append('"').Append(keys[i]).Append("\":");
				((JSONObject)list[i]).Print(sb);
			}
			sb.Append('}');
			break;
		case Type.ARRAY:
			sb.Append('[');
			for (int i = 0; i < list.Count; i++) {
				if (i > 0) sb.Append(',');
				((JSONObject)list[i]).Print(sb);
			}
			sb.Append(']');
			break;
		default:
			sb.Append("null");
			break;
		}
	}

	static JSONObject Number(double val)
	{
		JSONObject o = new JSONObject(Type.NUMBER);
		o.n = val;
		return o;
	}

	void CopyFrom(JSONObject o)
	{
		type = o.type; list = o.list; keys = o.keys; str = o.str; n = o.n; b = o.b;
	}

	static void SkipSpace(string s, ref int pos)
	{
		while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
	}

	// Reads a quoted string from s[pos] == '"' and returns what stands between the quotes.
	static string ReadString(string s, ref int pos)
	{
		int start = ++pos;
		while (s[pos] != '"') pos += s[pos] == '\\' ? 2 : 1;
		return s.Substring(start, pos++ - start);
	}

	static JSONObject Parse(string s, ref int pos)
	{
		SkipSpace(s, ref pos);
		char c = s[pos];
		JSONObject o;
		if (c == '{') {
			o = new JSONObject(Type.OBJECT);
			pos++;
			SkipSpace(s, ref pos);
			if (s[pos] == '}') { pos++; return o; }
			while (true) {
				SkipSpace(s, ref pos);
				if (s[pos] != '"') throw new FormatException();
				string key = ReadString(s, ref pos);
				SkipSpace(s, ref pos);
				if (s[pos++] != ':') throw new FormatException();
				o.AddField(key, Parse(s, ref pos));
				SkipSpace(s, ref pos);
				c = s[pos++];
				if (c == '}') return o;
				if (c != ',') throw new FormatException();
			}
		}
		if (c == '[') {
			o = new JSONObject(Type.ARRAY);
			pos++;
			SkipSpace(s, ref pos);
			if (s[pos] == ']') { pos++; return o; }
			while (true) {
				o.Add(Parse(s, ref pos));
				SkipSpace(s, ref pos);
				c = s[pos++];
				if (c == ']') return o;
				if (c != ',') throw new FormatException();
			}
		}
		if (c == '"') {
			o = new JSONObject(Type.STRING);
			o.str = ReadString(s, ref pos);
			return o;
		}
		if (string.CompareOrdinal(s, pos, "true", 0, 4) == 0 || string.CompareOrdinal(s, pos, "false", 0, 5) == 0) {
			o = new JSONObject(Type.BOOL);
			o.b = c == 't';
			pos += o.b ? 4 : 5;
			return o;
		}
		if (string.CompareOrdinal(s, pos, "null", 0, 4) == 0) {
			pos += 4;
			return new JSONObject();
		}
		int start = pos;
		while (pos < s.Length && "+-.0123456789eE".IndexOf(s[pos]) >= 0) pos++;
		return Number(double.Parse(s.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture));
	}
}
