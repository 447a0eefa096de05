// Stand-in for the in-app browser plug-in (WebViewObject): no page is shown; the URL it is asked to
// load is printed, and it keeps its margins and visibility.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> m_callback;
	string m_url;
	bool m_visible;
	int m_left, m_top, m_right, m_bottom;

	// The callback receives the messages a page sends; no page runs here, so none come.
	public void Init(Action<string> callback)
	{
		m_callback = callback;
	}

	public void LoadURL(string url)
	{
		m_url = url;
		Debug.Log("WebViewObject.LoadURL: " + url);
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
