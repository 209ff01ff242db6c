/*
 * Fills a one-button popup: ResetTEXT sets the message and the OK label's localization key, and
 * AddButtonEvent appends a click handler to the OK button's UIEventTrigger.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/One Button Popup Ctrl")]
public class TM_OneButtonPopupCtrl : TM_SimpleComp
{
	[SerializeField]
	protected GameObject m_vPOPUP;
	[SerializeField]
	protected UILabel m_vText;
	[SerializeField]
	protected UILocalize m_vButtonOKText;
	[SerializeField]
	protected GameObject m_vButtonOK;

	public void ResetTEXT(string vText, string vOKKey = null)
	{
		m_vText.text = vText;

		// A null key falls back to the default OK text key.
		ResetLocalizeKEY(m_vButtonOKText, vOKKey != null ? vOKKey : "text_key_ui_ok");
	}

	public void AddButtonEvent(MonoBehaviour vTarget, string vOKMethod, object vOKParam)
	{
		if(m_vButtonOK != null)
		{
			var vEventTrigger = m_vButtonOK.GetComponent<UIEventTrigger>();
			if(vEventTrigger)
			{
				vEventTrigger.onClick.Add(CreateEventDelegate(vTarget, vOKMethod, vOKParam));
			}
		}
	}
}
