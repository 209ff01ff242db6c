/*
 * Shows members ranked within one territory. ResetTabView requests the ranking for the parent
 * territory state controller's map id. The response callback clears the grid and, for a non-null
 * array, adds one member row per entry; every row also receives the account's current guild.
 */
using System.Collections.Generic;

using UnityEngine;

public class TM_GuildTerritoryPersonalRankFrame : TM_GuildPopupTabView
{
    [SerializeField]
    protected UIPanel           m_vPanel;
    [SerializeField]
    protected UIScrollView      m_vScrollView;
    [SerializeField]
    protected UIGrid            m_vGrid;

    private const string        m_strGuildSignupUserItem = "Prefabs/UI/Guild/ui_guild_member_item";

    public TM_GuildTerritoryPersonalRankFrame()
	{

	}

    public override void ResetTabView(object vParent)
    {
        base.ResetTabView(vParent);

        TM_GuildTerritoryStateMgrCtrl vTerritoryStateCTRL = vParent as TM_GuildTerritoryStateMgrCtrl;

        // The callback name string must match OnMemberRankingRepsonse exactly, spelling included.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_TERRIMEMBERRANK((byte)vTerritoryStateCTRL.a_vMapDATA.a_iID,
                                                                                                CreateEventDelegate(this, "OnMemberRankingRepsonse")));
    }
    
    void OnMemberRankingRepsonse(TM_GuildTerriRankMemberData[] vDATA)
    {
        // Clearing comes first so a null response still removes the previous map's rows.
        DoClearList();
        if (null == vDATA)
        {
            return;
        }

        DoEntryList(vDATA);
    }

    private void DoClearList()
    {
        List<Transform> vTransformList = m_vGrid.GetChildList();

        foreach (Transform vTransform in vTransformList)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vTransform.gameObject);
        }
    }

    void DoEntryList(TM_GuildTerriRankMemberData[] vMEMBERs)
    {
        for (int i = 0; i < vMEMBERs.Length; ++i)
        {
            // Rows are named by their array index.
            GameObject vObject = TM_UIBase.a_vCurrentUI.AddDynamicUI(m_strGuildSignupUserItem, m_vGrid.transform, i.ToString());

            if (null == vObject)
            {
                continue;
            }

            TM_GuildMemberItemCtrl vMemberItemCTRL = vObject.GetComponent<TM_GuildMemberItemCtrl>();

            if (null == vMemberItemCTRL)
            {
                // Rows whose prefab lacks TM_GuildMemberItemCtrl are destroyed instead of kept
                // empty.
                TM_UIBase.a_vCurrentUI.DestroyUI(vObject);
            }
            else
            {
                vMemberItemCTRL.ResetITEM(vMEMBERs[i], TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild);
            }
        }
        // Puts the list back at its top and has the grid reposition its children.
        m_vScrollView.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_vPanel.clipOffset = new Vector2(0f, 0f);

        m_vScrollView.ResetPosition();

        m_vGrid.repositionNow = true;
    }
}
