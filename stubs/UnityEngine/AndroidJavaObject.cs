// Stand-ins for UnityEngine.AndroidJavaObject and AndroidJavaClass: the bridge to the phone's Java code, and with it
// the phone itself. A call that asks the phone to do something (CallStatic: open the market, set an alarm, share …)
// is printed on standard output: "phone: Class.method(arg, …)". A call that asks it something (CallStatic<T>) is
// answered from the phone's answer file, Phone.json in the data folder (EngineHost.DataPath): one JSON object,
// method name → answer (a string, number or bool; a list or object is handed on as its JSON text, e.g.
// "getGoogleAccounts": [{"name": "a@example.com", "key": "k1"}]). Without the file, or without the method in
// it, the answer is nothing (null, 0, false): no newer version, no push message, no Google account.
// The store's calls (requestPurchase, restorePurchasedItem) are printed and answered with nothing whatever the
// file says: no purchase is ever completed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		static readonly string[] s_StoreCalls = { "requestPurchase", "restorePurchasedItem" };

		internal readonly string m_ClassName;

		internal AndroidJavaObject(string className)
		{
			m_ClassName = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Print(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (Array.IndexOf(s_StoreCalls, methodName) >= 0)
			{
				Print(methodName, args);
				return default(T);
			}
			object answer = Answer(methodName);
			if (answer == null) return default(T);
			if (typeof(T) == typeof(string)) return (T)(object)(answer is string ? (string)answer : Write(answer));
			return (T)Convert.ChangeType(answer, typeof(T), CultureInfo.InvariantCulture);
		}

		void Print(string methodName, object[] args)
		{
			string[] texts = new string[args == null ? 0 : args.Length];
			for (int i = 0; i < texts.Length; i++) texts[i] = Convert.ToString(args[i], CultureInfo.InvariantCulture);
			Console.WriteLine("phone: " + m_ClassName + "." + methodName + "(" + string.Join(", ", texts) + ")");
		}

		// The answer file is read at each call, so that what a user writes there counts at once.
		static object Answer(string methodName)
		{
			string file = Path.Combine(EngineHost.DataPath, "Phone.json");
			if (!File.Exists(file)) return null;
			Dictionary<string, object> answers = Json.Parse(File.ReadAllText(file)) as Dictionary<string, object>;
			object answer;
			return answers != null && answers.TryGetValue(methodName, out answer) ? answer : null;
		}

		static string Write(object value)
		{
			if (value == null) return "null";
			if (value is bool) return (bool)value ? "true" : "false";
			if (value is double) return ((double)value).ToString("R", CultureInfo.InvariantCulture);
			string text = value as string;
			if (text != null) return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
			List<string> parts = new List<string>();
			Dictionary<string, object> obj = value as Dictionary<string, object>;
			if (obj != null)
			{
				foreach (KeyValuePair<string, object> pair in obj) parts.Add(Write(pair.Key) + ":" + Write(pair.Value));
				return "{" + string.Join(",", parts.ToArray()) + "}";
			}
			foreach (object item in (IList)value) parts.Add(Write(item));
			return "[" + string.Join(",", parts.ToArray()) + "]";
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
