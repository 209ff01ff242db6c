/*
 * Builds the plunder result list: Init adds one result item prefab under the grid per map entry,
 * fills it through ResetItem, destroys items lacking TM_PlunderResultItemCtrl, then asks the grid
 * to reposition.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Plunder Result Ctrl")]
public class TM_PlunderResultCtrl : TM_SimpleComp
{
	[SerializeField]
	protected UIScrollView m_vScrollView;
	[SerializeField]
	protected UIGrid m_vGrid;

	public void Init(TM_GuildTerritoryMapData[] vDATAs)
	{
		if(vDATAs == null)
		{
			return;
		}

		for(int i = 0; i < vDATAs.Length; ++i)
		{
			var vItem = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_plunder_result", m_vGrid.transform, null);
			if(vItem == null)
			{
				continue;
			}

			var vItemCtrl = vItem.GetComponent<TM_PlunderResultItemCtrl>();
			if(vItemCtrl == null)
			{
				TM_UIBase.a_vCurrentUI.DestroyUI(vItem);
				continue;
			}

			vItemCtrl.ResetItem(vDATAs[i]);
		}

		m_vGrid.repositionNow = true;
	}
}
