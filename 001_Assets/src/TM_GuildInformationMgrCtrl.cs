/*
 * Fills a guild information panel from one TM_GuildListDATA record. ResetCTRL writes the text
 * labels and the two symbol sprites at once, then starts a server request with two callbacks that
 * arrive later: one rebuilds the member rows under m_vGrid, and the other writes skill levels into
 * the four item labels. Every rebuild or close returns the scroll view to its top.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TM_GuildInformationMgrCtrl : TM_SimpleComp
{
    /// <summary>
    /// Each value is an index into m_vLabels, so the inspector array must hold its labels in this
    /// order; Count equals the number of entries (11).
    /// </summary>
    protected enum TM_InfomationLabels
    {
        GuildName = 0,
        RecruitLevel,
        RecruitType,
        GuildGrade,
        RecruitRegion,
        GuildMemebers,
        Description,
        Weapon,
        Subweapon,
        Armor,
        Accessory,
        Count
    }

    protected TM_GuildListDATA      m_vGuildDATA            = null;
    [SerializeField]
    protected UILabel[]             m_vLabels;
    [SerializeField]
    protected UISprite[]            m_vSymbol;
    [SerializeField]
    protected UIPanel               m_vPanel;
    [SerializeField]
    protected UIScrollView          m_vScrollView;
    [SerializeField]
    protected UIGrid                m_vGrid;

    private const string            m_strGuildListItem = "Prefabs/UI/Guild/ui_guild_member_item2";

    public TM_GuildInformationMgrCtrl()
	{

	}

    public void ResetCTRL(TM_GuildListDATA vDATA)
    {
        // A null record hides the whole panel and leaves the labels and list as they were.
        if (null == vDATA)
        {
            gameObject.SetActive(false);
            return;
        }

        m_vGuildDATA = vDATA;

        ResetLabels(vDATA);
        ResetSymbol(vDATA.a_iSymbolID);

        // Both callbacks are named by strings, so renaming OnMemberResponse or OnSkillResponse
        // means changing these strings as well.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_MEMBER(m_vGuildDATA.a_iGuildNo, 0L, m_vGuildDATA.a_iGuildHonor,
                                                                                       CreateEventDelegate(this, "OnMemberResponse"), 
                                                                                       CreateEventDelegate(this, "OnSkillResponse")
                                                                                       ));
    }

    void OnSkillResponse(TM_GuildSkill[] vSKILLs)
    {
        if (null == vSKILLs)
        {
            return;
        }
        // Order matters here: the position in this array is the skill kind minus one, as computed
        // below.
        UILabel[] vArray = { m_vLabels[(int)TM_InfomationLabels.Weapon], m_vLabels[(int)TM_InfomationLabels.Subweapon],
                             m_vLabels[(int)TM_InfomationLabels.Armor],  m_vLabels[(int)TM_InfomationLabels.Accessory],
                            };

        foreach (TM_GuildSkill vSKILL in vSKILLs)
        {
            // Example: a_eSkillKind of 1 gives index 0, the Weapon label; 4 gives index 3, the
            // Accessory label. Kinds missing from the response leave their label unchanged.
            int iIndex  = (int)(vSKILL.a_eSkillKind) - 1;

            ResetFormatKEY(vArray[iIndex], "text_key_ui_format_level", new object[] { vSKILL.a_btLevel });
        }
    }

    void OnMemberResponse(TM_GuildMember[] vGuildMemberDATA)
    {
        // The list is cleared before the null check so rows from a previously shown guild never
        // survive a null response.
        DoClearList();
        if (null != vGuildMemberDATA)
        {
            DoEntryList(vGuildMemberDATA);
        }        
    }

    void ResetLabels(TM_GuildListDATA vDATA)
    {
        ResetFormatKEY(m_vLabels[(int)TM_InfomationLabels.GuildName], "text_key_ui_format_val", new object[] { vDATA.a_strGuildName });
        // The recruit level, type and region stored on the guild are keys into chart data; the
        // chart rows supply the displayed level number and the localization keys.
        TM_GuildRecruitLevelData    vLevelDATA  =  TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitLevelData>(TM_GuildRecruitCondition.Recruit_Level, vDATA.a_btGuildRecruitLevel);
        TM_GuildRecruitTypeData     vTypeDATA   = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitTypeData>(TM_GuildRecruitCondition.Recruit_Type, (int)vDATA.a_eGuildRecruitType);
        TM_GuildRecruitRegionData   vRegionDATA = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitRegionData>(TM_GuildRecruitCondition.Recruit_Region, vDATA.a_iGuildRecruitRegion);

        ResetFormatKEY(m_vLabels[(int)TM_InfomationLabels.RecruitLevel], "text_key_ui_recruit_level", new object[] { vLevelDATA.a_iLevel });
        ResetFormatKEY(m_vLabels[(int)TM_InfomationLabels.RecruitType], vTypeDATA.a_strTypeNameKEY, new object[] { string.Empty });
        ResetFormatKEY(m_vLabels[(int)TM_InfomationLabels.RecruitRegion], vRegionDATA.a_strRegionNameKEY, new object[] { string.Empty });

        ResetFormatKEY(m_vLabels[(int)TM_InfomationLabels.GuildGrade], "text_key_ui_guild_grade", new object[] { TM_GuildChartDataMgr.GetGrade(vDATA.a_iGuildHonor) });
        ResetFormatKEY(m_vLabels[(int)TM_InfomationLabels.GuildMemebers], "text_key_ui_format_val_per_val", new object[] { vDATA.a_iMemberCount, TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.MaxinumMember] });
        ResetFormatKEY(m_vLabels[(int)TM_InfomationLabels.Description], "text_key_ui_format_val", new object[] { vDATA.a_strDescription });
    }

    void ResetSymbol(int iSymbolID)
    {
        // BitConverter.GetBytes splits the 32-bit id into four bytes in platform byte order; on a
        // little-endian platform 0x04030201 yields bytes 1, 2, 3, 4. Each part type's int value
        // doubles as its byte index.
        byte[] vBYTEs = BitConverter.GetBytes(iSymbolID);
        /*
                [0]	    mark_type   
                [1]	    mark_color  
                [2]	    frame_type  
                [3]	    frame_color 
        */
        TM_GuildSymbolPartType  ePartType       = TM_GuildSymbolPartType.Mark;
        TM_GuildSymbolMarkData  vMarkDATA       = TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType][vBYTEs[(int)ePartType]] as TM_GuildSymbolMarkData;

        m_vSymbol[0].spriteName = vMarkDATA.a_strMarkSpriteName;

        ePartType               = TM_GuildSymbolPartType.Mark_color;
        TM_GuildSymbolColorData vMarkColorDATA  = TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType][vBYTEs[(int)ePartType]] as TM_GuildSymbolColorData;
        m_vSymbol[0].color = vMarkColorDATA.a_vColor;

        ePartType               = TM_GuildSymbolPartType.Frame;
        
        // A frame byte at or past the number of frame entries falls back to entry 0, e.g. byte 7
        // with 5 frames uses frame 0.
        if (vBYTEs[(int)ePartType] >= TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType].Count)
        {
            vBYTEs[(int)ePartType]  = 0;
        }

        TM_GuildSymbolFrameData vFrameDATA      = TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType][vBYTEs[(int)ePartType]] as TM_GuildSymbolFrameData;
       
        m_vSymbol[1].spriteName = vFrameDATA.a_strFrameSpriteName;

        ePartType               = TM_GuildSymbolPartType.Frame_color;
        TM_GuildSymbolColorData vFrameColorDATA = TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType][vBYTEs[(int)ePartType]] as TM_GuildSymbolColorData;
        m_vSymbol[1].color = vFrameColorDATA.a_vColor;
    }

    private void DoClearList()
    {
        List<Transform> vTransformList = m_vGrid.GetChildList();

        foreach (Transform vTransform in vTransformList)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vTransform.gameObject);
        }
    }

    void DoEntryList(TM_GuildMember[] vGuildMember)
    {
        for (int i = 0; i < vGuildMember.Length; ++i)
        {
            GameObject vObject = TM_UIBase.a_vCurrentUI.AddDynamicUI(m_strGuildListItem, m_vGrid.transform, i.ToString());

            if (null == vObject)
            {
                continue;
            }

            TM_GuildMemberItem2Ctrl vItemCTRL = vObject.GetComponent<TM_GuildMemberItem2Ctrl>();

            if (null == vItemCTRL)
            {
                // A row without the expected item controller is removed rather than left blank in
                // the grid.
                TM_UIBase.a_vCurrentUI.DestroyUI(vObject);
            }
            else
            {
                vItemCTRL.ResetITEM(vGuildMember[i]);
            }
        }
        // After filling, the scroll view and panel clip offset return to zero and repositionNow
        // asks the grid to lay out its new children, so the list opens at the top.
        m_vScrollView.transform.localPosition   = new Vector3(0f, 0f, 0f);
        m_vPanel.clipOffset                     = new Vector2(0f, 0f);
        m_vScrollView.ResetPosition();

        m_vGrid.repositionNow = true;
    }

    public void DoClose(TM_GameObjCtrl vObjCtrl)
    {
        // Mirrors the end of DoEntryList on an empty list, so a reopened panel starts scrolled to
        // the top.
        DoClearList();
        m_vScrollView.transform.localPosition   = new Vector3(0f, 0f, 0f);
        m_vPanel.clipOffset                     = new Vector2(0f, 0f);
        m_vScrollView.ResetPosition();

        m_vGrid.repositionNow = true;
        if (vObjCtrl)
        {
            vObjCtrl.Disable();
        }
    }
}
