/*
 * Static helpers that share a text message through social apps or the web, and that open the store
 * page. The share methods that check for the app return silently when it is missing. Several of
 * them record a page view through Native.TrackPageView first.
 */
using UnityEngine;

namespace SNS
{
	public class Twitter
	{
		private const string format_url = "https://twitter.com/intent/tweet?text={0}";
		private const string format_app = "twitter://post?message={0}";
	
		public static void PostMessage(string message)
		{
			Native.TrackPageView("/sns/twitter");
			// The message is URL-escaped, so line breaks and symbols survive as the text query
			// parameter.
			string url = string.Format(format_url, WWW.EscapeURL(message));
			Application.OpenURL(url);
		}

		public static void PostMessage_us(string message)
		{
			// Appends the invite code, download link and hashtag on separate lines, and records no
			// page view.
			message = message + "\ninvite code: " + PlayersStatus.GetInstance().InviteCode;
			message = message + "\n" + GameString.GetString("DOWNLOAD_LINK");
			message = message + "\n" + GameString.GetString("QUIZ_HASH_TAG");
			string url = string.Format(format_url, WWW.EscapeURL(message));
			Application.OpenURL(url);
		}

		public static bool IsInstallPackage()
		{
			// Filling the app scheme with an empty message gives a bare post URL, used only to
			// probe for the app.
			string check_url = string.Format(format_app, string.Empty);
			return Native.checkInstallPackage(check_url);
		}
		
		public static bool IsUseEnable()
		{
			// PostMessage opens a web URL, so no app check is needed here.
			return true;
		}
	}

	public class WhatsApp
	{
		private const string package_name = "com.whatsapp";
		private const string format_app = "{0}";

		public static void PostMessage(string message)
		{
			if(!IsInstallPackage()) return;
		
			Native.TrackPageView("/sns/whatsapp");
			string url = string.Format(format_app, System.Uri.EscapeDataString(message));
			Native.SendWhatsApp(message);
		}

		public static bool IsInstallPackage()
		{
			return Native.checkInstallPackage(package_name);
		}

		public static bool IsUseEnable()
		{
			return IsInstallPackage();
		}
	}

	public class Line
	{
		private const string package_name = "jp.naver.line.android";
		private const string format_app = "line://msg/text/{0}";

		public static void PostMessage(string message)
		{
			if(!IsInstallPackage()) return;
		
			Native.TrackPageView("/sns/line");
			// Data escaping percent-encodes spaces and reserved characters so the message fits in
			// the URL path.
			string url = string.Format(format_app, System.Uri.EscapeDataString(message));
			Native.OpenURL(url);
		}
		
		public static bool IsInstallPackage()
		{
			return Native.checkInstallPackage(package_name);
		}
		
		public static bool IsUseEnable()
		{
			return IsInstallPackage();
		}
	}
	
	public class OpenStore
	{
		public static void Review()
		{
			string url;
			url = "https://play.google.com/store/apps/details?id=jp.brarovik.enquizwiz";
			Native.OpenURL(url);
		}
	}
	
}
