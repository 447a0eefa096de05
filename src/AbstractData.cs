using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;



public abstract class AbstractData {

	/// <summary>
	/// Native app versions from 109 on (dots removed) use the shortened JSON format.
	/// </summary>
	public const int SHORTENEDJSONVERSION = 109;

	public abstract bool validateData();

	/*
	this json2Data function will be overwrite separately by sub-classes
	*/
	public virtual void json2Data(JSONObject jsonObj) {
			
	}

	/*
		get field type "number"
		However, when there is data loss from the server, both the "number" type and the "string" type are used.
		Use this function because the server can accept it.
	*/
	protected int getJsonIntField(JSONObject jsonObject, string name) {
		if (jsonObject.HasField(name)) {
			if (jsonObject.GetField(name).type == JSONObject.Type.NUMBER) {
				// The JSON number is truncated, not rounded, when cast to int.
				return (int)jsonObject.GetField(name).n;
			} else {
				string buf = getJsonStrField(jsonObject, name);
				if (buf != null && buf != string.Empty) {
					return Convert.ToInt32(buf);
				}
			}

		}
		return 0;
	}

	protected long getJsonLongField(JSONObject jsonObject, string name) {
		if (jsonObject.HasField(name)) {
			if (jsonObject.GetField(name).type == JSONObject.Type.NUMBER) {
				return (long)jsonObject.GetField(name).n;
			} else {
				string buf = getJsonStrField(jsonObject, name);
				if (buf != null && buf != string.Empty) {
					return long.Parse(buf);
				}
			}
			
		}
		return 0;
	}

	/// <summary>
	/// A missing or JSON null field gives the empty string, never null.
	/// </summary>
	protected string getJsonStrField(JSONObject jsonObject, string name) {
		if (jsonObject.HasField(name) && jsonObject.GetField(name).type != JSONObject.Type.NULL) {
			return jsonObject.GetField(name).str;
		}
		return string.Empty;
	}

	protected float getJsonFloatField(JSONObject jsonObject, string name) {
		if (jsonObject.HasField(name)) {
			if (jsonObject.GetField(name).type == JSONObject.Type.NUMBER) {
				return (float)jsonObject.GetField(name).n;
			} else {
				string buf = getJsonStrField(jsonObject, name);
				if (buf != null && buf != string.Empty) {
					return float.Parse(buf, CultureInfo.InvariantCulture);
				}
			}
		}
		return 0;
	}

	/*
		get type boolean field.
	*/
	protected bool getJsonBoolField(JSONObject jsonObject, string name) {
		if (jsonObject.HasField(name)) {
			if (jsonObject.GetField(name).type == JSONObject.Type.BOOL) {
				return jsonObject.GetField(name).b;
			} else {
				string buf = getJsonStrField(jsonObject, name);
				// bool.Parse accepts only "true" or "false" in any case; "1" throws.
				if (buf != null && buf != string.Empty) {
					return bool.Parse(buf);
				}
			}
			
		}
		return false;
	}

	/// <summary>
	/// Encodes UTF8 string to utf16(String type of C# is utf16)
	/// </summary>
	/// <returns>The utf16 encoded string</returns>
	/// <param name="str">utf8 string</param>
	public static string EncodeUTF8ToUnicode(string str)
	{
		StringBuilder result = new StringBuilder();
		foreach (var c in str)
		{
			// check Non-ASCII
			if (c > 127)
			{
				//Convert to UTF16 hexadecimal
				result.Append("\\u" + ((int)c).ToString("x4"));
			}
			else
			{
				result.Append(c);
			}
		}
		return result.ToString();
	}

	/*
		Convert non-ascii value from json
	*/
	public static string convertJSONUnicode2UTF8(string str)
	{
		if(str == null || str == string.Empty){
			return string.Empty;
		}

		//　Decode UTF-8 Unicode Value
		str = DecodeEncodedNonAsciiCharacters(str,true);
		return str;
	}

    /*
		Convert non-ascii value from json
	*/
    public static string convertJSONUnicode2UTF8WithoutEncoding(string str)
    {
        //　Decode UTF-8 Unicode Value
        str = DecodeEncodedNonAsciiCharacters(str, false);
        return str;
    }

    /*
	 Convert non-ascii value from json
	*/
    private static string DecodeEncodedNonAsciiCharacters(string val, bool enableEncode)
    {
		string temp = string.Empty;
		// 20140127 urldecode できない文字列がある（「・」など）。fix_966
		if(enableEncode){
			temp = AbstractNetworkAction.urlDecode (val);
		}else{
			temp = val;
		}

		if(temp == string.Empty || string.IsNullOrEmpty (temp)){
			return string.Empty;
		}

        // Only four-hex-digit escapes are expanded, and each one becomes a single UTF-16 char.
        string phase2Convert = Regex.Replace(temp,  @"\\u(?<Value>[a-fA-F0-9]{4})",
			m => ((char)int.Parse(m.Groups["Value"].Value, NumberStyles.HexNumber)).ToString()
			);
        
        return phase2Convert;
    }

    /*
	    Convert JSON Date to .Net data object
	*/
    protected DateTime? getJsonDateTime(JSONObject jsonObject, string name)
    {
        if (jsonObject.HasField(name))
        {
            JSONObject dateObj = jsonObject.GetField(name);
            // Expects an object with a "date" string. A missing "date" throws a
            // NullReferenceException.
            string timeStr = dateObj.GetField("date").str;
            DateTime jsonDate = System.Convert.ToDateTime(timeStr);
            return jsonDate;
        }
        return null;
    }

	protected bool isShortJsonVersion(){
		int curVersion = getVersionName2Int ();

		if(curVersion >= SHORTENEDJSONVERSION){
			return true;
		}
		
		return false;
	}

	protected int getVersionName2Int(){
		string nativeVerionName = NetworkNative.getNativeVersionName();
		
		// "1.0.9" becomes 109. Multi-digit parts make the comparison unreliable: "1.10.0" gives
		// 1100.
		string shortVersionName = nativeVerionName.Replace(".", string.Empty);
		
		int curVersion = Convert.ToInt32(shortVersionName);

		return curVersion;
	}
}
