// Stand-in for the in-app browser plug-in (WebViewObject): no page is shown; the URL it is asked to
// load is printed, and it keeps its margins and visibility. The messages that a page's script sends to the
// game come from the host instead (SendPageMessage).
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	static WebViewObject s_Newest;
	Action<string> m_callback;
	string m_url;
	bool m_visible;
	int m_left, m_top, m_right, m_bottom;

	// The callback receives the messages a page sends.
	public void Init(Action<string> callback)
	{
		m_callback = callback;
		s_Newest = this;
	}

	// The host's side: hands the message to the newest web view that is open, as its page would send it;
	// false when none is.
	public static bool SendPageMessage(string message)
	{
		if (s_Newest == null) return false;
		s_Newest.m_callback(message);
		return true;
	}

	public void LoadURL(string url)
	{
		m_url = url;
		Console.WriteLine("WebView: " + url);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		m_left = left; m_top = top; m_right = right; m_bottom = bottom;
	}

	public void SetVisibility(bool visibility)
	{
		m_visible = visibility;
	}

	// Loads the page again (after the app resumes).
	public void Refresh()
	{
		if (m_url != null) LoadURL(m_url);
	}
}
