// Stand-ins for UnityEngine.AndroidJavaObject and AndroidJavaClass: the bridge to the phone's Java code, and with it
// the phone itself. A call that asks the phone to do something (CallStatic: open the market, set an alarm, share …)
// is printed on standard output: "phone: Class.method(arg, …)". A call that asks it something (CallStatic<T>) is
// answered from the phone's answer file, Phone.json in the data folder (EngineHost.DataPath): one JSON object,
// method name → answer (a string, number or bool; a list or object is handed on as its JSON text, e.g.
// "getGoogleAccounts": [{"name": "a@example.com", "key": "k1"}]). Without the file, or without the method in
// it, the answer is nothing (null, 0, false): no newer version, no push message, no Google account.
// The store's calls (requestPurchase, restorePurchasedItem) are printed and answered with nothing whatever the
// file says: no purchase is ever completed.
// The Facebook plug-in (class …FacebookNative) answers its calls in the next frame through the scene's object
// FacebookReceiver, as the plug-in's messages to Unity do: getMe with the account that the file gives under "getMe"
// (a list of one user: [{"uid": 100001, "name": "…", "first_name": "…", "last_name": "…"}]), getFriends with the
// file's "getFriends" (a list of users), each with its error message when the file gives none (no account, no
// friends); inviteFriends with the ids it was asked to invite, logout and postFeed as done.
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

		// The Facebook plug-in's calls → the receiver's methods for done and for failed.
		static readonly Dictionary<string, string[]> s_FacebookAnswers = new Dictionary<string, string[]> {
			{ "getMe", new[] { "OnGetMeCompleted", "OnGetMeError" } },
			{ "getFriends", new[] { "OnGetFriendsCompleted", "OnGetFriendsError" } },
			{ "inviteFriends", new[] { "OnInviteFriendsCompleted" } },
			{ "logout", new[] { "OnLogoutCompleted" } },
			{ "postFeed", new[] { "OnPostFeedCompleted" } },
		};

		public void CallStatic(string methodName, params object[] args)
		{
			Print(methodName, args);
			string[] callbacks;
			if (!m_ClassName.EndsWith(".FacebookNative", StringComparison.Ordinal) || !s_FacebookAnswers.TryGetValue(methodName, out callbacks)) return;
			if (callbacks.Length == 1)
			{
				SendLater("FacebookReceiver", callbacks[0], methodName == "inviteFriends" ? Convert.ToString(args[0], CultureInfo.InvariantCulture) : string.Empty);
				return;
			}
			object answer = Answer(methodName);
			SendLater("FacebookReceiver", answer != null ? callbacks[0] : callbacks[1], answer != null ? Write(answer) : "no " + methodName + " on this phone");
		}

		// A message from the phone to a scene object, delivered at the start of the next frame (UnitySendMessage).
		static void SendLater(string objectName, string methodName, string value)
		{
			Action send = null;
			send = () => {
				EngineLoop.beforeFrame -= send;
				GameObject target = GameObject.Find(objectName);
				if (target != null) target.SendMessage(methodName, value);
			};
			EngineLoop.beforeFrame += send;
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
