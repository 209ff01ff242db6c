/*
 * Shows the plunder results for one territory map: ResetTabView takes a territory state controller
 * as parent and requests results for its map id, and the response callback rebuilds the grid of
 * result rows. Each row receives both its result and the parent's map data, so the parent must
 * still be a territory state controller when the response arrives.
 */
using System.Collections.Generic;

using UnityEngine;

public class TM_GuildPlunderResultFrame : TM_GuildPopupTabView
{
    [SerializeField]
    protected UIPanel                       m_vPanel;
    [SerializeField]
    protected UIScrollView                  m_vScrollView;
    [SerializeField]
    protected UIGrid                        m_vGrid;

    private const string m_strGuildSignupUserItem = "Prefabs/UI/Guild/ui_guild_plunder_item";

    public TM_GuildPlunderResultFrame()
    {
    }

    public override void ResetTabView(object vParent)
    {
        base.ResetTabView(vParent);

        TM_GuildTerritoryStateMgrCtrl vTerritoryStateCTRL = vParent as TM_GuildTerritoryStateMgrCtrl;

        // The map id is narrowed to a byte for the request; the callback is bound by its method
        // name string.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_PLUNDERRESULT((byte)vTerritoryStateCTRL.a_vMapDATA.a_iID, CreateEventDelegate(this, "OnPlunderResultResponse")));                                                                                      
    }

    void OnPlunderResultResponse(TM_GuildTerriPlunderResultData[] vRESULTs)
    {
        // Old rows are cleared even when the response is null, leaving an empty list.
        DoClearList();
        if (null == vRESULTs)
        {
            return;
        }
        DoEntryList(vRESULTs);
    }

    private void DoClearList()
    {
        List<Transform> vTransformList = m_vGrid.GetChildList();

        foreach (Transform vTransform in vTransformList)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vTransform.gameObject);
        }
    }

    void DoEntryList(TM_GuildTerriPlunderResultData[] vRESULTs)
    {
        // Read from the stored parent rather than an argument, since this runs later inside the
        // response callback.
        TM_GuildTerritoryStateMgrCtrl vTerritoryStateCTRL = m_vParent as TM_GuildTerritoryStateMgrCtrl;

        for (int i = 0; i < vRESULTs.Length; ++i)
        {
            GameObject vObject = TM_UIBase.a_vCurrentUI.AddDynamicUI(m_strGuildSignupUserItem, m_vGrid.transform, i.ToString());

            if (null == vObject)
            {
                continue;
            }

            TM_GuildPlunderItemCtrl vRequestCTRL = vObject.GetComponent<TM_GuildPlunderItemCtrl>();

            if (null == vRequestCTRL)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vObject);
            }
            else
            {
                vRequestCTRL.ResetCTRL(vRESULTs[i], vTerritoryStateCTRL.a_vMapDATA);
            }
        }
        // Scrolls back to the top and lets the grid lay out the new rows.
        m_vScrollView.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_vPanel.clipOffset = new Vector2(0f, 0f);
        m_vScrollView.ResetPosition();

        m_vGrid.repositionNow = true;
    }
}
