/*
 * Edits the player's guild settings in a popup tab. ResetTabView picks editable or read-only
 * widgets from the parent's authority, then loads the description and the three recruit choices
 * from the account's guild. The arrow handlers step the indexes in m_iRecruitIndex with wraparound
 * and redraw their labels, and apply asks for confirmation before saving those indexes and the
 * description. The secede or destroy button confirms, checks the owner rule in SendAPI, sends the
 * member request and forwards the result to the guild UI.
 */
using System;

using UnityEngine;

public class TM_GuildSettingFrame : TM_GuildPopupTabView
{
    /// <summary>
    /// Values index m_vLabels, so the inspector label array must follow this order.
    /// </summary>
    protected enum TM_GuildSettinglabel
    {
        DescriptionLimit = 0,
        RecruitType,
        RecruitLevel,
        RecruitRegion,
        SecedeOrDestroy,
    }

    [SerializeField]
    protected UIInput				m_vDescriptionInput;
    /// <summary>
    /// Element 0 is shown when settings are editable and element 1 otherwise; the level, region and
    /// apply arrays below follow the same pair layout.
    /// </summary>
    [SerializeField]
    protected GameObject[]			m_vRecruitType;
    [SerializeField]
    protected GameObject[]			m_vRecruitLevel;
    [SerializeField]
    protected GameObject[]			m_vRecruitRegion;
    [SerializeField]
    protected GameObject[]			m_vApplyButton;   
    [SerializeField]
    protected UILabel[]				m_vLabels;        

    /// <summary>
    /// Current selection per recruit condition, indexed by TM_GuildRecruitCondition cast to int, so
    /// those condition values must stay below 3. Held here until applied.
    /// </summary>
    protected int[]					m_iRecruitIndex		= new int[3];

    public TM_GuildSettingFrame()
	{

	}

    public override void ResetTabView(object vParent)
    {
        base.ResetTabView(vParent);
        TM_GuildSettingMgrCtrl vManagerCTRL = m_vParent as TM_GuildSettingMgrCtrl;

        // Authority entry 3 decides editability; the widgets are toggled before ResetLabel fills
        // them.
        ResetUI(IsUse(vManagerCTRL.a_vAuthority[3]));
        ResetLabel();
    }

    private void ResetLabel()
    {
        TM_GuildSettingMgrCtrl vManagerCTRL = m_vParent as TM_GuildSettingMgrCtrl;
        TM_Guild               vGuild       = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild;

        // Without the manager or a loaded guild the labels are left untouched.
        if (null == vManagerCTRL || null == vGuild)
        {
            return;
        }
        if (m_vDescriptionInput)
        {
            m_vDescriptionInput.value = vGuild.a_strDescription;
            // The input limit and the counter below both use the chart's maximum description
            // length.
            m_vDescriptionInput.characterLimit = TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.GuildDescriptionMaxLen];
        }
        ResetFormatKEY(m_vLabels[(int)TM_GuildSettinglabel.DescriptionLimit], "text_key_ui_format_val_per_val", new object[]{m_vDescriptionInput.value.Length, TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.GuildDescriptionMaxLen]});
        // The button text depends on the parent's a_CanDestroy flag.
        string strText = Localization.Get(vManagerCTRL.a_CanDestroy ? "text_key_ui_guild_destroy" : "text_key_ui_guild_secede");
        ResetFormatKEY(m_vLabels[(int)TM_GuildSettinglabel.SecedeOrDestroy], "text_key_ui_format_val", new object[]{strText});

        // Reloading from the guild here discards any unapplied arrow changes each time the tab is
        // reset.
        m_iRecruitIndex[(int)TM_GuildRecruitCondition.Recruit_Type]     = (int)vGuild.a_eGuildRecruitType;
        m_iRecruitIndex[(int)TM_GuildRecruitCondition.Recruit_Region]   = vGuild.a_iGuildRecruitRegion;
        m_iRecruitIndex[(int)TM_GuildRecruitCondition.Recruit_Level]    = vGuild.a_btGuildRecruitLevel;

        ResetRecruit(TM_GuildRecruitCondition.Recruit_Type);
        ResetRecruit(TM_GuildRecruitCondition.Recruit_Level);
        ResetRecruit(TM_GuildRecruitCondition.Recruit_Region);
    }

    /// <summary>
    /// True only for Possible; any other authority value disables editing.
    /// </summary>
    bool IsUse(TM_AuthorityType eTYPE)
    {
        return TM_AuthorityType.Possible == eTYPE ? true : false;
    }

    void ResetUI(bool bCan)
    {
        m_vDescriptionInput.gameObject.SetActive(bCan);
        m_vRecruitType[0].SetActive(bCan);
        m_vRecruitType[1].SetActive(!bCan);
        m_vRecruitLevel[0].SetActive(bCan);
        m_vRecruitLevel[1].SetActive(!bCan);
        m_vRecruitRegion[0].SetActive(bCan);
        m_vRecruitRegion[1].SetActive(!bCan);
        m_vApplyButton[0].SetActive(bCan);
        m_vApplyButton[1].SetActive(!bCan);        
    }

    public void OnRecruitRegionNext()
    {
        DoCalcIndex(TM_GuildRecruitCondition.Recruit_Region, 1);
    }

    public void OnRecruitRegionPrev()
    {
        DoCalcIndex(TM_GuildRecruitCondition.Recruit_Region, -1);
    }

    public void OnRecruitLevelNext()
    {
        DoCalcIndex(TM_GuildRecruitCondition.Recruit_Level, 1);

    }

    public void OnRecruitLevelPrev()
    {
        DoCalcIndex(TM_GuildRecruitCondition.Recruit_Level, -1);
    }

    public void OnRecruitTypeNext()
    {
        DoCalcIndex(TM_GuildRecruitCondition.Recruit_Type, 1);
    }

    public void OnRecruitTypePrev()
    {
        DoCalcIndex(TM_GuildRecruitCondition.Recruit_Type, -1);
    }

    private void DoCalcIndex(TM_GuildRecruitCondition eType, int iValue)
    {
        // Steps the index and wraps it into 0..Count-1. Example with 5 entries: 0 minus 1 gives
        // -1, set to 4; 4 plus 1 gives 5, and 5 - 5 = 0 is not below zero, so it becomes 0.
        m_iRecruitIndex[(int)eType] += iValue;

        if (0 > m_iRecruitIndex[(int)eType])
        {
            m_iRecruitIndex[(int)eType] = TM_GuildChartDataMgr.m_dicRecruitConditionDATA[eType].Count - 1;
        }

        if (0 <= m_iRecruitIndex[(int)eType] - TM_GuildChartDataMgr.m_dicRecruitConditionDATA[eType].Count)
        {
            m_iRecruitIndex[(int)eType] = 0;
        }

        ResetRecruit(eType);
    }

    private void ResetRecruit(TM_GuildRecruitCondition eType)
    {
        // Reads the chart row at the current index as the common base type and casts it per
        // condition below; level shows a number, while type and region show their own localization
        // key.
        TM_ChartData vDATA = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_ChartData>(eType, m_iRecruitIndex[(int)eType]);

        switch (eType)
        {
            case TM_GuildRecruitCondition.Recruit_Region:
                ResetFormatKEY(m_vLabels[(int)TM_GuildSettinglabel.RecruitRegion], (vDATA as TM_GuildRecruitRegionData).a_strRegionNameKEY, new object[] { string.Empty });
                break;
            case TM_GuildRecruitCondition.Recruit_Level:
                ResetFormatKEY(m_vLabels[(int)TM_GuildSettinglabel.RecruitLevel], "text_key_ui_format_val", new object[] { (vDATA as TM_GuildRecruitLevelData).a_iLevel });
                break;
            case TM_GuildRecruitCondition.Recruit_Type:
                ResetFormatKEY(m_vLabels[(int)TM_GuildSettinglabel.RecruitType], (vDATA as TM_GuildRecruitTypeData).a_strTypeNameKEY, new object[] { string.Empty });
                break;
        }
    }

	public void UpdateDescriptionLength(UIInput vInput)
	{
		if (null == vInput)
		{
			return;
		}
		// Recomputes the counter as the given input's current length over the maximum, e.g. 37/100
		// if the chart maximum were 100.
		ResetFormatKEY(m_vLabels[(int)TM_GuildSettinglabel.DescriptionLimit], "text_key_ui_format_val_per_val", new object[] { vInput.value.Length, TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.GuildDescriptionMaxLen] });		
	}

	public void OnSettingApply(UIInput vInput)
	{
		// The description text is captured when the button is pressed and passed to
		// DoSetteingChange only if the first button is chosen; the second button has no action.
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton,
											Localization.Get("text_key_ui_guild_Infochange_ask"),
											new string[]{"text_key_ui_ok", "text_key_ui_cancel"},
											new EventDelegate[][] 
								            {
							                    new EventDelegate[]{CreateEventDelegate(this, "DoSetteingChange", vInput.value)},
										        null,
											},
											true
											);
	}

	void DoSetteingChange(string strDescription)
	{
		// Sends the recruit indexes themselves, as produced by DoCalcIndex, rather than chart
		// values.
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_INFORMATION
					   (
					   m_iRecruitIndex[(int)TM_GuildRecruitCondition.Recruit_Region],
					   (byte) m_iRecruitIndex[(int)TM_GuildRecruitCondition.Recruit_Type],
					   (byte) m_iRecruitIndex[(int)TM_GuildRecruitCondition.Recruit_Level], 
					   strDescription
					   ));
	}

    public void OnSecedeOrDestroy()
    {
        // Confirming runs SendAPI; the owner check happens only after confirmation.
        TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton,
                                          Localization.Get("text_key_ui_delete_guild_message"),
                                          new string[] { "text_key_ui_ok", "text_key_ui_cancel" },
                                          new EventDelegate[][]
								          {
							                    new EventDelegate[] { CreateEventDelegate(this, "SendAPI")},
								          },
                                          true
                                          );
    }

    protected void SendAPI()
    {
        TM_GuildSettingMgrCtrl vSettingCTRL = m_vParent as TM_GuildSettingMgrCtrl;
        TM_GuildMemberPositionType eGuildPosition = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition;

        // An owner who cannot destroy the guild is shown a refusal message and no request is sent;
        // every other case, including a destroy, goes to the server.
        if (false == vSettingCTRL.a_CanDestroy)
        {
            if (eGuildPosition == TM_GuildMemberPositionType.owner)
            {
                TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                                                  Localization.Get("text_key_ui_guild_dont_secede"),
                                                  new string[] { "text_key_ui_ok" },
                                                  null,
                                                  true
                                                  );
                return;
            }
        }
        // The callback arguments are fixed when the delegate is built, before the request runs, so
        // OnSecedeOrDestroyResult receives the serial number, guild number and nickname as they
        // were at sending time, with action 1.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_MEMBER(3,
                                                                                     TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, 
                                                                                     TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO,
                                                                                     0,
                                                                                     0,
                                                                                     CreateEventDelegate(this, "OnSecedeOrDestroyResult", (byte) 1,
                                                                                                                                          TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO,
                                                                                                                                          TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo,
                                                                                                                                          TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName
                                                                                                                                          ) 
                                                                                     ));
    }

    void OnSecedeOrDestroyResult(byte btAction, long lTargetNo, int iValue, string strName)
    {
        // The result is forwarded only when the current UI is the guild UI; otherwise it is
        // dropped.
        TM_GuildUI vCurrentUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
        if (null != vCurrentUI)
        {
            vCurrentUI.SendCS_GUILD_REQ(btAction, lTargetNo, iValue, strName);
        }
    }
}
