// Stand-in for the in-app web view WebViewObject (not its code): it fetches each page it is sent to with
// real HTTP, keeps the back/forward history, and reports loaded or failed pages on the main thread; it
// shows nothing.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	static readonly HttpClient s_vHttp = new HttpClient();

	Action<string> m_onError;
	Action<string> m_onLoaded;
	string m_strUserAgent;
	readonly List<string> m_vHistory = new List<string>();
	int m_iCurrent = -1;

	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
	{
		m_onError = err;
		m_onLoaded = ld;
		m_strUserAgent = ua;
	}

	// It shows nothing: where and whether it would show is not kept.
	public void SetCenterPositionWithScale(Vector2 center, Vector2 scale) { }
	public void SetVisibility(bool v) { }

	public void LoadURL(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			return;
		}
		m_vHistory.RemoveRange(m_iCurrent + 1, m_vHistory.Count - m_iCurrent - 1);
		m_vHistory.Add(url);
		m_iCurrent = m_vHistory.Count - 1;
		Fetch(url);
	}

	public bool CanGoBack() { return m_iCurrent > 0; }
	public bool CanGoForward() { return m_iCurrent < m_vHistory.Count - 1; }

	public void GoBack()
	{
		if (CanGoBack())
		{
			Fetch(m_vHistory[--m_iCurrent]);
		}
	}

	public void GoForward()
	{
		if (CanGoForward())
		{
			Fetch(m_vHistory[++m_iCurrent]);
		}
	}

	void Fetch(string strURL)
	{
		PluginStandIns.EnsurePump();     // the answer comes back from another thread
		Uri vURI;
		if (!Uri.TryCreate(strURL, UriKind.Absolute, out vURI))
		{
			PluginStandIns.Queue(() => { if (this != null && m_onError != null) m_onError("invalid URL: " + strURL); });
			return;
		}
		var vRequest = new HttpRequestMessage(HttpMethod.Get, vURI);
		if (!string.IsNullOrEmpty(m_strUserAgent))
		{
			vRequest.Headers.TryAddWithoutValidation("User-Agent", m_strUserAgent);
		}
		s_vHttp.SendAsync(vRequest).ContinueWith(vTask =>
		{
			string strError = vTask.IsFaulted ? vTask.Exception.GetBaseException().Message
							: !vTask.Result.IsSuccessStatusCode ? "HTTP " + (int)vTask.Result.StatusCode : null;
			PluginStandIns.Queue(() =>
			{
				if (this == null)
				{
					return;
				}
				if (strError != null)
				{
					if (m_onError != null) m_onError(strError);
				}
				else if (m_onLoaded != null)
				{
					m_onLoaded(strURL);
				}
			});
		}, TaskScheduler.Default);
	}
}
