/*
 * Shows, on the result screen, the player's current amount of the resource that the finished stage
 * type uses, next to their odin total. ResetITEM maps the stage type to a resource and looks up
 * its chart data for the icon and the maximum. It then fills two label and sprite pairs indexed by
 * TM_ResultMenuItemType, shortening either amount once it passes one million.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Result Menu Ctrl")]
public class TM_ResultMenuCtrl : TM_SimpleComp
{
	#region ✻ DEFINE:

	protected enum TM_ResultMenuItemType
	{
		main	= 0,
		odin	= 1,

		count,
	}

	#endregion

	#region ☆ FIELD:

	[SerializeField] protected UILabel[] m_vLabel;
	[SerializeField] protected UISprite[] m_vSprite;

	#endregion

	#region ☆ INTERFACE:

	public void ResetITEM(TM_StageType eType)
	{
		// Stays count for stage types not listed below; territory and plunder both use
		// Territory_key.
		TM_ResourceType eRES = TM_ResourceType.count;

		switch(eType)
		{
		case TM_StageType.mission:		eRES = TM_ResourceType.adv_point;		break;
		case TM_StageType.daily:		eRES = TM_ResourceType.daily_key;       break;
		case TM_StageType.kaya:			eRES = TM_ResourceType.kaya_key;		break;
		case TM_StageType.raid:			eRES = TM_ResourceType.raid_key;		break;
		case TM_StageType.arena:		eRES = TM_ResourceType.arena_key;		break;
        case TM_StageType.territory:    eRES = TM_ResourceType.Territory_key;   break;
        case TM_StageType.plunder:    eRES = TM_ResourceType.Territory_key;     break;
		}

		TM_ResourceData vDATA = TM_ResourceData.GetData(eRES);

		// When no data is found the object is not activated here, so the menu keeps whatever
		// active state it already had.
		if(null != vDATA)
		{
			gameObject.SetActive(true);

			m_vSprite[(int)TM_ResultMenuItemType.main].spriteName = vDATA.a_strIconKey;
			m_vSprite[(int)TM_ResultMenuItemType.odin].spriteName = "icon_odin";

			// Above 1,000,000 the amount is divided by 1000 and a different format key is used,
			// e.g. 2,500,000 is passed as 2500; exactly 1,000,000 takes the plain branch.
			if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(eRES) > 1000000)
			{
                ResetFormatKEY(m_vLabel[(int)TM_ResultMenuItemType.main], "text_key_ui_format_val_tween", 
					TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(eRES) / 1000, vDATA.a_iCountMAX);
			}
			else
			{
				ResetFormatKEY(m_vLabel[(int)TM_ResultMenuItemType.main], "text_key_format_val_per_max_val", 
					TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(eRES), vDATA.a_iCountMAX);
			}

			if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.odin) > 1000000)
			{
				ResetFormatKEY(m_vLabel[(int)TM_ResultMenuItemType.odin], "text_key_format_damge_unit", 
					TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.odin) / 1000);
			}
			else
			{
				ResetFormatKEY(m_vLabel[(int)TM_ResultMenuItemType.odin], "text_key_ui_format_wealth", 
					TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.odin));
			}
		}
	}

	#endregion
}
