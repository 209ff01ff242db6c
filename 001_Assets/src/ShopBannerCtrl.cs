/*
 * Switches the current shop UI to its package tab and selects banner m_iBannerIndex; it does
 * nothing when the current UI is not a shop.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Shop Banner Ctrl")]
public class TM_ShopBannerCtrl : TM_SimpleComp
{
	[SerializeField]
	protected int m_iBannerIndex;

	public int a_iBannerIndex
	{
		get
		{
			return m_iBannerIndex;
		}
		set
		{
			m_iBannerIndex = value;
		}
	}

	public void MovePakageTab()
	{
		TM_ShopUI shopUI = TM_UIBase.a_vCurrentUI as TM_ShopUI;
		if (!(null == shopUI))
		{
			shopUI.ResetTabType(TM_ShopTabType.package);
			shopUI.ChangeSelectBanner(m_iBannerIndex);
		}
	}
}
