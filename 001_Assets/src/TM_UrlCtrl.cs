/*
 * Resolves a localized URL once at Awake and opens it through the current UI when OpenURL is
 * called.
 */
using UnityEngine;
using Firebase.Messaging;

[AddComponentMenu("TMComponent/URL Ctrl")]
public class TM_UrlCtrl : TM_SimpleComp
{
	[SerializeField]
	protected string m_vUrlKEYs;

	protected string m_strURL = string.Empty;

	protected override void Awake()
	{
		base.Awake();

		if (string.IsNullOrEmpty(m_vUrlKEYs))
			return;

		// The key gets a "_global" suffix, so "help" is looked up as "help_global". With no key
		// set, the URL stays empty.
		m_strURL = Localization.Get(string.Format("{0}_global", m_vUrlKEYs));
	}

	public void OpenURL()
	{
		TM_UIBase.a_vCurrentUI.OpenURL(m_strURL, null);
	}

	public string a_strURL
	{
		get { return m_strURL; }
	}
}
