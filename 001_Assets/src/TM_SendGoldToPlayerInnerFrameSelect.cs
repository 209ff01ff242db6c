/*
 * Lets the player pick a gold recipient from a list of friends or from a name search. Resetting
 * clears the search box and requests the friend list. Both request responses rebuild the grid by
 * clearing it, adding a card per result and repositioning. Choosing a card stores its entry on the
 * parent and switches the parent to the Setting frame.
 */
using UnityEngine;

public class TM_SendGoldToPlayerInnerFrameSelect : TM_SendItemToPlayerInnerFrameBase
{
	#region ☆ FIELD:

	[SerializeField] protected UIPanel  m_vPanel;
	[SerializeField] protected UIScrollView m_vScrollView;
	[SerializeField] protected UIGrid m_vGrid;
	[SerializeField] protected UIInput m_vSearchInput;
	#endregion
	
	#region ☆ INTERFACE:

	public override void ResetInnerFrame(TM_SendItemtoPlayerCtrl vParent)
	{
		base.ResetInnerFrame(vParent);
		
		m_vSearchInput.value = string.Empty;

		TryRequestFriendList();
	}
	
	public void TrySearchUser(string strUserName)
	{
		// An empty name or the player's own nickname shows a message and sends no request.
		if(string.IsNullOrEmpty(strUserName))
		{
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_send_gold_msg_08"),
				new string[]{"text_key_ui_ok"});
			
			return;
		}
		
		if(strUserName == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName)
		{
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_cant_find_myname"),
				new string[]{"text_key_ui_ok"});

			return;
		}
			
		// The callback is bound by its method name as a string, so renaming
		// OnTargetSearchRequestResponse also means changing this string.
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_SENDGOLD_TARGET_SEARCH(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strGameDB, 
			strUserName, CreateEventDelegate(this, "OnTargetSearchRequestResponse")));
	}
	
	private void OnTargetSearchRequestResponse(TM_FriendRequestResponse[] vRESULTs)
	{
		// The list is cleared even for a null or empty response, which leaves an empty grid.
		DoClearList();
			
		if(null != vRESULTs && 0 < vRESULTs.Length)
		{
			DoEntryList(vRESULTs);
		}
		
		DoReposition();
	}
	
	public void TryRequestFriendList()
	{
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_SENDGOLD_TARGETS(CreateEventDelegate(this, "OnFriendListRequestResponse")));
	}
	
	private void OnSendGoldTartgetResponse(TM_FriendRequestResponse vFRIEND)
	{
		m_vParent.a_vSendTargetINFO = vFRIEND;
		
		m_vParent.DoInnerFrameChange(TM_SendInnerFrame.Setting);
	}
	
	private void OnFriendListRequestResponse(TM_FriendRequestResponse[] vRESULTs)
	{
		DoClearList();
			
		if(null != vRESULTs && 0 < vRESULTs.Length)
		{
			DoEntryList(vRESULTs);
		}
		
		DoReposition();
	}
	
	#endregion
	
	#region ☆ UTIL:
	
	private void DoClearList()
	{
		var vTransforms = m_vGrid.GetChildList();

		foreach(Transform vT in vTransforms)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(vT.gameObject);
		}
	}
	
	private void DoEntryList(TM_FriendRequestResponse[] vRESULTs)
	{
		for(int iI = 0; iI < vRESULTs.Length; ++iI)
		{
			// Cards are named by their index; a card without TM_FriendItemCtrl is destroyed and
			// skipped.
			GameObject vCARD = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_friend_item", m_vGrid.transform, iI.ToString());
			
			if(null == vCARD) continue;
			
			TM_FriendItemCtrl vITEM = vCARD.GetComponent<TM_FriendItemCtrl>();
			
			if(null == vITEM)
			{
				TM_UIBase.a_vCurrentUI.DestroyUI(vCARD);
			}
			else
			{
				vITEM.ButtonSetting(TM_FriendMenuType.MENU_SENDGOLD);
				// Each card's delegate carries its own response, which OnSendGoldTartgetResponse
				// receives when the delegate fires.
				vITEM.UpdateInfo(vRESULTs[iI], CreateEventDelegate(this, "OnSendGoldTartgetResponse", vRESULTs[iI]));
			}
		}
	}
	
	private void DoReposition()
	{
		// Returns the scroll view and the clip offset to the origin before the grid is asked to
		// lay out the new cards.
		m_vScrollView.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		m_vPanel.clipOffset = new Vector2(0.0f, 0.0f);
		m_vScrollView.ResetPosition();
		m_vGrid.repositionNow = true;
	}
	#endregion
}
