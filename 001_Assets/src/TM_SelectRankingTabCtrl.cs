/*
 * Passes a clicked tab's index, cast to TM_TotalRankMainCategory, to the current UI's total
 * ranking controller.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Select Ranking Tab Ctrl")]
public class TM_SelectRankingTabCtrl : TM_Component
{
	#region ☆ FIELD:

	[SerializeField] protected UIScrollView m_vScrollView;
	[SerializeField] protected UIGrid m_vGrid;
    #endregion

    #region ☆ INTERFACE:

    // 필터 선택 처리

    public void OnClickTab(TM_IndexCtrl vCtrl)
	{
		// Stops on a null tab, or on tab 3 when no ranking controller exists.
		if(null == vCtrl || (vCtrl.a_iIndex == 3 && null == TM_UIBase.a_vCurrentUI.a_vTotalRankingCTRL))
			return;

		TM_UIBase.a_vCurrentUI.a_vTotalRankingCTRL.ChangeCategoryTab((TM_TotalRankMainCategory)vCtrl.a_iIndex);
	}
	#endregion
}
