/*
 * Lists the requests for the player's own guild. ResetTabView stores a TM_GuildSettingMgrCtrl
 * parent and asks the server for that guild's request list, and DoGuildManagement clears and
 * refills the grid with player rows. Each row is set up in request-management mode with the guild
 * number and a flag taken from the parent's authority.
 */
using System.Collections.Generic;

using UnityEngine;

public class TM_GuildRequestFrame : TM_GuildPopupTabView
{
    [SerializeField]
    protected UIPanel                       m_vPanel;
    [SerializeField]
    protected UIScrollView                  m_vScrollView;
    [SerializeField]
    protected UIGrid                        m_vGrid;

    private const string                    m_strGuildSignupUserItem = "Prefabs/UI/Guild/ui_guild_playerlist_item";

    public TM_GuildRequestFrame()
    {
    }

    public override void ResetTabView(object vParent)
    {
        base.ResetTabView(vParent);
        // The guild number comes from the account's personal guild info, not from the parent.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_ASK(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo,
                                                                                    CreateEventDelegate(this, "DoGuildManagement")));
    }

    void DoGuildManagement(TM_GuildUserDATA[] vGuildUserDATAs)
    {
        DoClearList();
        DoEntryList(vGuildUserDATAs);
    }

    private void DoClearList()
    {
        List<Transform> vTransformList = m_vGrid.GetChildList();

        foreach (Transform vTransform in vTransformList)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vTransform.gameObject);
        }
    }

    void DoEntryList(TM_GuildUserDATA[] vGuildUserDATAs)
    {
        for (int i = 0; i < vGuildUserDATAs.Length; ++i)
        {
            GameObject vObject = TM_UIBase.a_vCurrentUI.AddDynamicUI(m_strGuildSignupUserItem, m_vGrid.transform, i.ToString());

            if (null == vObject)
            {
                continue;
            }

            TM_GuildPlayerListItemCtrl vRequestCTRL = vObject.GetComponent<TM_GuildPlayerListItemCtrl>();

            // Rows lacking TM_GuildPlayerListItemCtrl are destroyed and skipped.
            if (null == vRequestCTRL)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vObject);
            }
            else
            {
                // Authority entry 0 becomes the bWithdraw flag for each row, true only when it
                // equals Possible. The parent is read per row, though the result is the same for
                // all of them.
                TM_GuildSettingMgrCtrl vSettingCTRL = m_vParent as TM_GuildSettingMgrCtrl;
                bool  bWithdraw = (vSettingCTRL.a_vAuthority[0] == TM_AuthorityType.Possible) ? true : false;

                vRequestCTRL.ResetITEM(TM_GuildPlayerListItemType.Request_mgr, 
                                       TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo,
                                       vGuildUserDATAs[i],
                                       bWithdraw,
                                       null
                                       );
            }
        }
        // Resets scrolling to the top and flags the grid for layout after all rows exist.
        m_vScrollView.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_vPanel.clipOffset = new Vector2(0f, 0f);
        m_vScrollView.ResetPosition();

        m_vGrid.repositionNow = true;
    }
}
