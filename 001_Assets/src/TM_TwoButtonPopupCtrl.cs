/*
 * Fills a two-button popup with its message and localized button captions, and attaches handler
 * methods chosen by the caller to the OK, cancel and close buttons. ResetTEXT and AddButtonEvent
 * do not depend on each other, so they can be called in either order.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Two Button Popup Ctrl")]
public class TM_TwoButtonPopupCtrl : TM_SimpleComp
{

	[SerializeField]
	protected GameObject m_vPOPUP;
	[SerializeField]
	protected UILabel m_vText;
	[SerializeField]
	protected UILocalize m_vButtonOKText;
	[SerializeField]
	protected UILocalize m_vButtonCANCELText;
	[SerializeField]
	protected GameObject m_vButtonOK;
	[SerializeField]
	protected GameObject m_vButtonCANCEL;
	[SerializeField]
	protected GameObject m_vButtonCLOSE;

	/// <summary>
	/// Only a null key selects the default caption key. An empty string is used as the key itself.
	/// </summary>
	public void ResetTEXT(string vText, string vOKKey = null, string vCANCELKey = null)
	{
		m_vText.text = vText;
		ResetLocalizeKEY(m_vButtonOKText, (vOKKey != null) ? vOKKey : "text_key_ui_ok");
		ResetLocalizeKEY(m_vButtonCANCELText, (vCANCELKey != null) ? vCANCELKey : "text_key_ui_cancel");
	}

	/// <summary>
	/// Each handler is added to onClick, so earlier handlers stay. Calling this twice makes each
	/// click run both sets. A missing button or UIEventTrigger is skipped with no error.
	/// </summary>
	public void AddButtonEvent(MonoBehaviour vTarget, string vOKMethod, string vCANCELMethod, string vCLOSEMethod, object vOKParam, object vCANCELParam, object vCLOSEParam)
	{
		// 이벤트에 의한 분리.
		if (m_vButtonOK != null)
		{
			UIEventTrigger vUIEventTrigger = m_vButtonOK.GetComponent<UIEventTrigger>();
			if (vUIEventTrigger)
				vUIEventTrigger.onClick.Add(CreateEventDelegate(vTarget, vOKMethod, vOKParam));
		}

		if (m_vButtonCANCEL != null)
		{
			UIEventTrigger vUIEventTrigger = m_vButtonCANCEL.GetComponent<UIEventTrigger>();
			if (vUIEventTrigger)
				vUIEventTrigger.onClick.Add(CreateEventDelegate(vTarget, vCANCELMethod, vCANCELParam));
		}

		if (m_vButtonCLOSE != null)
		{
			UIEventTrigger vUIEventTrigger = m_vButtonCLOSE.GetComponent<UIEventTrigger>();
			if (vUIEventTrigger)
				vUIEventTrigger.onClick.Add(CreateEventDelegate(vTarget, vCLOSEMethod, vCLOSEParam));
		}
	}
}
