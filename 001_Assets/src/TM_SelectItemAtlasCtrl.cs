/*
 * Fills one of several item-select lists, chosen by btType, with iCount buttons labelled from
 * strKey, which needs at least iCount entries.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Select Item Atlas Ctrl")]
public class TM_SelectItemAtlasCtrl : TM_SimpleComp
{
	#region ☆ FIELD:

	[SerializeField] protected GameObject[] m_vBackBoard;
	[SerializeField] protected UIScrollView[] m_vScrollView;
	[SerializeField] protected UIGrid[] m_vGrid;
	#endregion

	#region ☆ INTERFACE:

	public void Init(int iCount, string[] strKey, byte btType)
	{
		m_vBackBoard[btType].SetActive(true);
		m_vScrollView[btType].enabled = false;

		for(int i = 0; i < iCount; ++i)
		{
			GameObject vBTN = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_select_atlas", m_vGrid[btType].transform, null);

			// A failed spawn or a missing TM_StatusButtonCtrl ends the loop and keeps the buttons
			// already added.
			if(null == vBTN) return;
			
			TM_StatusButtonCtrl vCTRL = vBTN.GetComponent<TM_StatusButtonCtrl>();

			if(null == vCTRL)
			{
				TM_UIBase.a_vCurrentUI.DestroyUI(vBTN);
				return;
			}

			vCTRL.ResetText(strKey[i]);
			// Each button records its position, the list type and this object as its parent.
			vCTRL.a_iIndex = i;
			vCTRL.a_btType = btType;
            vCTRL.a_vParent = gameObject;
        }
	}
	#endregion
}
