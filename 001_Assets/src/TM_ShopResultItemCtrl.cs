/*
 * Shows the items a reward produced as big item icons in a grid, then hands control back to the
 * mailbox or mission screen when the popup closes. ResetShopResultItem stores the reward kind and
 * calls GetResultITEMs, which gathers the items for that kind. It adds one icon per item through
 * AddItemCtrl and, for missions, appends the shop manager's random resources after them. When
 * a_vMailCtrl or a_vCompleteMissionCtrl is set, OnClose finishes that screen and clears the
 * reference. It then shows the menu again and destroys the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using M4NetCommon;

//! \brief 획득 결과 팝업 (popup_shop_result) : 상점 뽑기, 미션 보상, 레이드 보상, 우편 보상으로 받은 아이템을 보여 준다
//! 닫으면 숨겼던 메뉴를 다시 보이고 보상 요청한 곳(우편함, 미션)의 마무리를 한다
[AddComponentMenu("TMComponent/Shop Result Item Ctrl")]
public class TM_ShopResultItemCtrl : TM_SimpleComp
{
	[SerializeField]
	protected UIGrid				m_vItemGrid				= null;

	protected TM_ShopResultItemType	m_eType					= TM_ShopResultItemType.None;
	/// <summary>
	/// Count is the default, and it matches no case in GetResultITEMs, so nothing is gathered until
	/// ResetShopResultItem sets a real type.
	/// </summary>
	protected TM_RewardType			m_eRewardType			= TM_RewardType.Count;
	protected SHOW_ACTION_TYPE		m_eShowAction;
	protected int					m_iCount				= 0;
	/// <summary>
	/// Read only for Raid rewards, so it must be assigned before ResetShopResultItem is called.
	/// </summary>
	protected List<TM_ItemBase>		m_vResultItem			= null;
	protected TM_LetterBoxCtrl		m_vMailCtrl				= null;
	protected TM_MissionCtrl		m_vCompleteMissionCtrl	= null;

	public List<TM_ItemBase>	a_vResultItem			{ get { return m_vResultItem; } set { m_vResultItem = value; } }
	public TM_LetterBoxCtrl		a_vMailCtrl				{ get { return m_vMailCtrl; } set { m_vMailCtrl = value; } }
	public TM_MissionCtrl		a_vCompleteMissionCtrl	{ get { return m_vCompleteMissionCtrl; } set { m_vCompleteMissionCtrl = value; } }

	public void ResetShopResultItem(TM_ShopResultItemType eType, TM_RewardType eRewardType, SHOW_ACTION_TYPE eShowAction, int iCount)
	{
		m_eType			= eType;
		m_eRewardType	= eRewardType;
		m_eShowAction	= eShowAction;
		m_iCount		= iCount;

		List<TM_ItemBase> vITEMs = GetResultITEMs();
		for (int i = 0; i < vITEMs.Count; ++i)
		{
			// The loop index becomes the new icon object's name.
			TM_ItemCtrl vCtrl = AddItemCtrl(i);
			if (vCtrl == null)
				continue;

			vCtrl.ResetITEM(vITEMs[i], TM_InventoryIconType.big);
			// Each shown item is passed to the chat showoff check with its grade and the caller's
			// show action.
			TM_ChatCtrl.CheckShowoff(SHOW_TYPE.Item, SHOW_KIND.Grade, m_eShowAction, (int)vITEMs[i].a_eGrade, vITEMs[i]);
		}

		if (m_eRewardType == TM_RewardType.Mission)
		{
			List<TM_RandomResourceItem> vRESOURCEs = TM_ShopMGR.a_inst.a_vRandResourceItem;
			for (int i = 0; i < vRESOURCEs.Count; ++i)
			{
				// Resource icons continue the numbering after the items: 3 items and 2 resources
				// give names 0 to 4.
				TM_ItemCtrl vCtrl = AddItemCtrl(vITEMs.Count + i);
				if (vCtrl != null)
					vCtrl.ResetResourceItemUI(vRESOURCEs[i]);
			}
		}

		// Asks the grid to lay out the children added above.
		if (m_vItemGrid != null)
			m_vItemGrid.repositionNow = true;
	}

	protected List<TM_ItemBase> GetResultITEMs()
	{
		List<TM_ItemBase> vITEMs = new List<TM_ItemBase>();
		List<long> vGUIDs = null;

		// Shop and Mission share the shop manager's purchased GUIDs, Mail uses the mail manager's,
		// and Raid copies m_vResultItem; any other type returns an empty list.
		switch (m_eRewardType)
		{
		case TM_RewardType.Shop:
		case TM_RewardType.Mission:	vGUIDs = TM_ShopMGR.a_inst.a_vPurchaseGearGUID;	break;
		case TM_RewardType.Mail:	vGUIDs = TM_MailMGR.a_inst.a_vResultItemGUID;	break;
		case TM_RewardType.Raid:
			if (m_vResultItem != null)
				vITEMs.AddRange(m_vResultItem);
			break;
		}

		if (vGUIDs != null)
		{
			for (int i = 0; i < vGUIDs.Count; ++i)
			{
				// GUIDs the account does not hold are skipped.
				TM_ItemBase vITEM = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetItem(vGUIDs[i]);
				if (vITEM != null)
					vITEMs.Add(vITEM);
			}
		}

		// Drops entries without chart data, including null raid entries, so no icon is given an
		// item that lacks data.
		vITEMs.RemoveAll(vITEM => vITEM == null || vITEM.a_vItemData == null);
		return vITEMs;
	}

	protected TM_ItemCtrl AddItemCtrl(int iIndex)
	{
		// Returns null without a grid or current UI; callers skip null results.
		if (m_vItemGrid == null || TM_UIBase.a_vCurrentUI == null)
			return null;

		GameObject vUI = TM_UIBase.a_vCurrentUI.AddDynamicUI(TM_Constant.m_strItemUI, m_vItemGrid.transform, iIndex.ToString());
		TM_ItemCtrl vCtrl = vUI == null ? null : vUI.GetComponent<TM_ItemCtrl>();
		// An object lacking TM_ItemCtrl is destroyed so no empty cell stays in the grid.
		if (vUI != null && vCtrl == null)
			TM_UIBase.a_vCurrentUI.DestroyUI(vUI);

		return vCtrl;
	}

	//! 결과를 보는 동안 현재 화면의 메뉴를 숨긴다
	public void OnHideMenu(bool bHide)
	{
		// DontRequireReceiver keeps this silent when the current UI has no HideMenu handler.
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.SendMessage("HideMenu", bHide, SendMessageOptions.DontRequireReceiver);
	}

	//! 뒤로 가기 : 결과 팝업을 닫는다
	public void CheckShowPopup()
	{
		OnClose();
	}

	//! 확인 버튼
	public void OnClose()
	{
		OnHideMenu(false);

		if (m_vMailCtrl != null)
		{
			// The mail result is reset before the mailbox is told, and the reference is cleared so
			// a second close does nothing more.
			TM_MailMGR.a_inst.ResetGetRewardApiResult();
			m_vMailCtrl.OnGetMailRewardComplete();
			m_vMailCtrl = null;
		}

		if (m_vCompleteMissionCtrl != null)
		{
			m_vCompleteMissionCtrl.ResetUI();
			m_vCompleteMissionCtrl = null;
		}

		TM_UIBase vUI = TM_UIBase.a_vCurrentUI;
		// With no current UI, the popup destroys itself directly.
		if (vUI == null)
		{
			Destroy(gameObject);
			return;
		}

		// The UI's reference is cleared only when it still points to this popup, so a newer result
		// popup stays registered.
		if (vUI.a_vShopResultCtrl == this)
			vUI.a_vShopResultCtrl = null;
		vUI.DestroyUI(gameObject);
	}
}
