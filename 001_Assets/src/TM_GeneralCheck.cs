/*
 * Fills the general info panel with the app version and account ID, and opens the customer-center
 * or coupon page. Both links format the URL template with {0} as the account ID, {1} as the
 * account type's integer and {2} as the world server ID. CouponRegist also passes the callbacks
 * for when the page closes.
 */
using System;
using UnityEngine;

[Serializable]
public class TM_GeneralCheck : TM_OptionAttribute
{
	protected enum TM_ClientInfo
	{
		version,
		code
	}

	[SerializeField]
	protected GameObject m_CouponButton;

	[SerializeField]
	protected UILabel[] m_ClientINFOs;

	public override void Reset()
	{
		// Label order follows TM_ClientInfo: version at 0, code at 1.
		m_ClientINFOs[0].text = TM_ResMGR.a_strAppVersion;
		m_ClientINFOs[1].text = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strAccountID;
		if (null != m_CouponButton)
		{
			m_CouponButton.SetActive(true);
		}
	}

	public void CustomerCenterLink(TM_UrlCtrl vURL)
	{
		if (!(null == vURL))
		{
			TM_UIBase.a_vCurrentUI.OpenURL(string.Format(vURL.a_strURL, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strAccountID, (int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eAccountType, TM_ResMGR.a_inst.a_iWorldServerID), null);
		}
	}

	public void CouponRegist(TM_UrlCtrl vURL, EventDelegate[] vOnClose)
	{
		if (!(null == vURL))
		{
			TM_UIBase.a_vCurrentUI.OpenURL(string.Format(vURL.a_strURL, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strAccountID, (int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eAccountType, TM_ResMGR.a_inst.a_iWorldServerID), vOnClose);
		}
	}
}
