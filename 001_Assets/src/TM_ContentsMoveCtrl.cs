/*
 * Fills a grid with shortcut items for the stage types the account can enter. Init adds mission
 * when adv_point is above 3, adds each keyed type when its key count is above 0, and always adds
 * battlefield and subjugate, in that order. Each item is loaded from a prefab under the grid and
 * is handed this object so that a click can close the whole list.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Contents Move Ctrl")]
public class TM_ContentsMoveCtrl : TM_SimpleComp
{
	[SerializeField] protected UIScrollView m_vScrollView;
	[SerializeField] protected UIGrid m_vGrid;
	
	public void Init()
	{
		if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.adv_point) > 3)
		{
			CreateContentsItem(TM_StageType.mission);
		}
		
		if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.daily_key) > 0)
		{
			CreateContentsItem(TM_StageType.daily);
		}
		
		if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.Territory_key) > 0)
		{
			CreateContentsItem(TM_StageType.territory);
		}
		
		if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.arena_key) > 0)
		{
			CreateContentsItem(TM_StageType.arena);
		}
		
		if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.raid_key) > 0)
		{
			CreateContentsItem(TM_StageType.raid);
		}
		
		if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.kaya_key) > 0)
		{
			CreateContentsItem(TM_StageType.kaya);
		}

		CreateContentsItem(TM_StageType.battlefield);
		CreateContentsItem(TM_StageType.subjugate);
	}
	
	private void CreateContentsItem(TM_StageType eType)
	{
		GameObject ContentsItem = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_contents_item", m_vGrid.transform);
		
		if(ContentsItem == null)
		{
			return;
		}

		TM_ContentsMoveItemCtrl vContentsItem = ContentsItem.GetComponent<TM_ContentsMoveItemCtrl>();
		
		if(vContentsItem == null)
		{
			// An instance without TM_ContentsMoveItemCtrl is destroyed so no inert entry stays in
			// the grid.
			TM_UIBase.a_vCurrentUI.DestroyUI(ContentsItem);
			return;
		}
		vContentsItem.ResetContentsItem(eType, gameObject);
	}
}
