/*
 * Runs a buff explanation panel with a cooldown. ResetSculptureExplan stores the apply delegate,
 * reads the remaining wait from the archive_mail shop entry with ID 400001, fills the increment
 * label and shows the first view. After that, each Update counts m_fRefreshTime down, rewrites the
 * countdown label and swaps the can and cant buttons. DoApplyBuff runs the stored delegate, and
 * DoApplyBuffFail only shows a warning box.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/Sculpture Explan Ctrl")]
public class TM_SculptureExplanCtrl : TM_Component
{
	#region ✻ DEFINE:

	protected enum TM_SculptureView
	{
		basic	= 0,
		hallOfHonor = 1,

		count,
	}

	protected enum TM_SculptureLabel
	{
		increment	= 0,
		refresh		= 1,
	}

	protected enum TM_ButtonState
	{
		can	= 0,
		cant = 1,
	}

	#endregion

	#region ☆ FIELD:

	[SerializeField] protected TM_SculptureView m_eFirstView = TM_SculptureView.basic;
	[SerializeField] protected GameObject[] m_vViews;
	[SerializeField] protected GameObject[] m_vButtons;
	[SerializeField] protected UILabel[] m_vLabels; 

	protected float m_fRefreshTime;
	protected EventDelegate m_vApplyBuffDelegate;
	#endregion

	#region ☆ BEHAVIOUR:

	protected override void Update()
	{
		base.Update();

		ResetRefreshTime();
		ResetButtonState();
	}

	#endregion

	#region ☆ INTERFACE:

	public void ResetSculptureExplan(EventDelegate vApplyBuffDelegate)
	{
		m_vApplyBuffDelegate = vApplyBuffDelegate;

		ResetBuffData(); // 스킬 데이터 존재 확인

		ResetDamageIncrement();

		// 조각상 타입 변경 //

		for(TM_SculptureView eType = TM_SculptureView.basic;
			eType < TM_SculptureView.count; ++eType)
		{
			// m_vViews needs one entry for each TM_SculptureView value below count.
			m_vViews[(int)eType].SetActive(eType == m_eFirstView);
		}
	}
	#endregion

	#region ☆ UTIL:

	private void ResetBuffData()
	{
		if(TM_ShopMGR.a_inst.a_dicShop.ContainsKey(TM_ShopTabType.archive_mail))
		{
			List<TM_ShopBase> vSHOPDatas = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.archive_mail];

			if(null == vSHOPDatas || vSHOPDatas.Count <= 0)
				return;

			foreach(TM_ShopBase vShopData in vSHOPDatas)
			{
				if(null == vShopData)
					continue;

				if(vShopData.a_vShopData.a_iID != 400001) // DamageUp table ID
					continue;

				// A future enable time stores the wait in seconds and ends the loop; e.g. 90
				// minutes ahead gives 5400. Otherwise the wait is zeroed and the label says the
				// buff can be applied now. Without the tab or a matching entry, m_fRefreshTime
				// keeps its previous value.
				if(vShopData.a_dtEnableBuyTime > TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow())
				{
					System.TimeSpan vTimeData =  vShopData.a_dtEnableBuyTime - TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow(); 
					m_fRefreshTime = (float)vTimeData.TotalSeconds;
					break;
				}
				else
				{
					m_fRefreshTime = 0;
					ResetFormatKEY(m_vLabels[(int)TM_SculptureLabel.refresh], "text_key_ui_arena_sculpture_buff_apply_now");
				}
			}
		}
	}

	public void DoApplyBuff()
	{
		ExecDelegate(m_vApplyBuffDelegate);
	}

	public void DoApplyBuffFail()
	{
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, 
			Localization.Get("text_key_ui_arena_sculpture_buff_warning"), 
			new string[]{ "text_key_ui_ok" });
	}

	private void ResetDamageIncrement()
	{
		TM_ShopData vShopData = TM_ShopMGR.a_inst.GetShopData(400001);

		if(vShopData != null)
		{
			ResetFormatKEY(m_vLabels[(int)TM_SculptureLabel.increment], "text_key_ui_arena_sculpture_buff_increment", (int)vShopData.a_fBuffValue);
		}
	}

	private void ResetRefreshTime() 
	{
		// Once the time reaches zero this returns at once, so the apply-now text is written only
		// on the frame the countdown crosses zero.
		if(m_fRefreshTime <= 0)
			return;

		m_fRefreshTime -= Time.deltaTime;

		if(m_fRefreshTime > 0)
		{
			System.TimeSpan vTimeData = System.TimeSpan.FromSeconds((double)m_fRefreshTime);
			// Formats the remainder as hours, minutes and seconds, e.g. 5400 seconds gives 1, 30
			// and 0.
			ResetFormatKEY(m_vLabels[(int)TM_SculptureLabel.refresh], "text_key_ui_arena_sculpture_buff_remain_time_format", vTimeData.Hours, vTimeData.Minutes, vTimeData.Seconds);
		}
		else
		{
			ResetFormatKEY(m_vLabels[(int)TM_SculptureLabel.refresh], "text_key_ui_arena_sculpture_buff_apply_now");
		}
	}

	private void ResetButtonState()
	{
		// The activeSelf checks mean SetActive is called only when the state changes, not every
		// frame.
		if(m_fRefreshTime <= 0 && !m_vButtons[(int)TM_ButtonState.can].activeSelf)
		{
			m_vButtons[(int)TM_ButtonState.can].SetActive(true);
			m_vButtons[(int)TM_ButtonState.cant].SetActive(false);
		}
		else if(m_fRefreshTime > 0 && !m_vButtons[(int)TM_ButtonState.cant].activeSelf)
		{
			m_vButtons[(int)TM_ButtonState.can].SetActive(false);
			m_vButtons[(int)TM_ButtonState.cant].SetActive(true);
		}
	}

	public void OnCloseCTRL()
	{
		TM_UIBase.a_vCurrentUI.OnCloseSculptureExplanCTRL();
	}

	#endregion
}
