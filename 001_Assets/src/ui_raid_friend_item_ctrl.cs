/*
 * Shows one row of the raid helper picker, and the row stands for a friend, one of the player's
 * own other characters, or a helper bot from the game's data tables. ResetFIREND binds a
 * TM_FriendInfo and fills the name, division, level and class icon; a null info destroys the row
 * instead. The info and invite click handlers branch on the item type: a friend needs a server
 * detail request whose named callback finishes the work, an own character is read from the local
 * account's character data, and a bot comes from the RaidHelper chart. Invites pass gear, skills,
 * exp and guild data to the TM_RaidPrepareCtrl, which must be set through a_vRaidPrepareCTRL
 * before clicks.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/RaidFriendItem Ctrl")]
public class TM_RaidFriendItemCtrl : TM_SimpleComp
{
    [SerializeField]    protected UISprite m_vClassSprite   = null;
    [SerializeField]    protected UILabel m_vNickNameLabel  = null;
    [SerializeField]    protected UILabel m_vLevelLabel     = null;

    [SerializeField]    protected UILabel m_vDivisionLabel  = null;
    [SerializeField]    protected UILabel m_vGradeLabel     = null;

    /// <summary>
    /// The integer values index kTYPEKEYs, so the enum order and that array must stay in step.
    /// </summary>
    public enum TM_FriendItemType
    {
        friend = 0,
        mine = 1,
        basicbot = 2,
    }

    /// <summary>
    /// One division label key per TM_FriendItemType, in enum order; a new type needs a matching key
    /// here.
    /// </summary>
    private string[]                kTYPEKEYs   = new string[]{"text_key_friend", "text_key_mycharacter", "text_key_raid_helper"};
    private TM_FriendInfo           m_vFriendINFO           = null;
    private TM_RaidPrepareCtrl      m_vRaidPrepareCTRL      = null;
    private TM_FriendItemType       m_eITEMTYPE             = TM_FriendItemType.friend;

    /// <summary>
    /// These accessors return neutral defaults (0, empty, None) while no info is bound, so sorting
    /// and matching code can read rows safely.
    /// </summary>
    public long a_lFriendAccNo          { get { return (m_vFriendINFO == null) ? 0 : m_vFriendINFO.a_lFriendAccNo; } }
    public string a_strFriendName       { get { return (m_vFriendINFO == null) ? string.Empty : m_vFriendINFO.a_strFriendName; } }
    public long a_lExp                  { get { return (m_vFriendINFO == null) ? 0 : m_vFriendINFO.a_lExp;} }
    /// <summary>
    /// The class enum as a byte; for the player's own characters, class id minus one is the
    /// character slot.
    /// </summary>
    public byte a_btClassID             { get { return (m_vFriendINFO == null) ? (byte)0 : (byte)m_vFriendINFO.a_eClassType; } }
    public TM_ClassType a_eClassType   { get { return (m_vFriendINFO == null) ? TM_ClassType.None : m_vFriendINFO.a_eClassType; } }
    public int a_iGameDB                 { get { return (m_vFriendINFO == null) ? 0 : m_vFriendINFO.a_iGameDB; } }

    public TM_RaidPrepareCtrl a_vRaidPrepareCTRL { set { m_vRaidPrepareCTRL = value; } }
    public TM_RaidFriendItemCtrl.TM_FriendItemType a_eITEMTYPE { set { m_eITEMTYPE = value; } }

    public void ResetFIREND(TM_FriendInfo vFIREND,TM_RaidFriendItemCtrl.TM_FriendItemType eItemTYPE)
    {
        m_vFriendINFO = vFIREND;
        m_eITEMTYPE = eItemTYPE;
        // A null info removes the row from the UI instead of leaving it empty.
        if (m_vFriendINFO == null)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(this.gameObject);
            return;
        }
        ResetFormatKEY(m_vNickNameLabel, "text_key_ui_format_val", m_vFriendINFO.a_strFriendName);
        ResetFormatKEY(m_vDivisionLabel, kTYPEKEYs[(int)m_eITEMTYPE]);
        // The shown level is derived from the accumulated exp, not stored.
        TM_LevelData vLEVEL = TM_LevelData.ExpToLevelData(m_vFriendINFO.a_lExp);
        ResetFormatKEY(m_vLevelLabel, "text_key_ui_format_level", vLEVEL.a_iLevel);

        // A character DB is built from the class chart entry only to read its UI icon name.
        TM_CharacterDB vCHAR = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, (int)m_vFriendINFO.a_eClassType));
        m_vClassSprite.spriteName = vCHAR.a_strUIIcon;
    }

    public void OnClickInfoFriend()
    {
        switch (m_eITEMTYPE)
        {
            case TM_RaidFriendItemCtrl.TM_FriendItemType.friend:
                {
                    // The request is asynchronous; when the response arrives, DoFriendDetailInfo
                    // is looked up by name, so renaming that method breaks this path.
                    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIENDDETAILINFO(a_lFriendAccNo, a_iGameDB, CreateEventDelegate(this, "DoFriendDetailInfo")));
                }
                break;
            case TM_RaidFriendItemCtrl.TM_FriendItemType.mine:
                {
                    ShowMyCharInfo();
                }
                break;
            case TM_RaidFriendItemCtrl.TM_FriendItemType.basicbot:
                {
                    ShowRaidHelperInfo();
                }
                break;
        }
    }

    /// <summary>
    /// Receives the friend's gear, skills, exp, class and guild from the detail request; the
    /// display name still comes from the bound info.
    /// </summary>
    private void DoFriendDetailInfo(TM_GearItem[] vGEARs, TM_CharSkillBase[] vSKILLs, long lExp, byte btClassID, string strGuildName, int iGuildSymbolID)
    {
        TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
        // Works only while the current UI is a TM_SquareUI; in any other UI the response is
        // dropped.
        if (vSquareUI == null)
            return;

        vSquareUI.ShowUserInfo(vGEARs, vSKILLs, lExp, a_strFriendName, strGuildName, iGuildSymbolID, (TM_ClassType)btClassID, TM_MenuStyle.RaidDungeonClose, false, this.m_vRaidPrepareCTRL.gameObject);
    }

    private void ShowMyCharInfo()
    {
        TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
        // The own character's slot is class id minus one; e.g. class id 2 reads slot 1.
        TM_CharacterDB characterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharDB((byte)(a_btClassID - 1));

        if (vSquareUI == null || characterDB == null || m_vRaidPrepareCTRL == null)
            return;

        // With no guild the name is empty and the symbol id is -1, the same values the bot path
        // uses.
        string strGuildName = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null ? string.Empty : TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName;
        int iGuildSymbolID = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null ? -1 : TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iSymbolID;

        vSquareUI.ShowUserInfo(characterDB.a_vGEARs, characterDB.a_vSkillSLOTs, characterDB.a_lEXP, a_strFriendName, strGuildName, iGuildSymbolID, a_eClassType, TM_MenuStyle.RaidDungeonClose, true, this.m_vRaidPrepareCTRL.gameObject);
    }

    private void ShowRaidHelperInfo()
    {
        TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
        // Bot data is keyed by class type in the RaidHelper chart.
        TM_RaidHelperData raidHELPER = TM_GlobalChartMGR.a_inst.GetData<TM_RaidHelperData>(TM_ChartType.RaidHelper, (int)m_vFriendINFO.a_eClassType);

        if (vSquareUI == null || raidHELPER == null)
            return;

        vSquareUI.ShowUserInfo(raidHELPER.a_vITEMs, raidHELPER.a_vSKILLs, raidHELPER.a_lExp, a_strFriendName, string.Empty, -1, a_eClassType, TM_MenuStyle.RaidDungeonClose, true, this.m_vRaidPrepareCTRL.gameObject);
    }

    public void OnClickInviteFriend()
    {
        switch(m_eITEMTYPE)
        {
            case TM_RaidFriendItemCtrl.TM_FriendItemType.friend:
                {
                    // Same server request as the info button, but the response goes to
                    // DoFriendInvite.
                    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIENDDETAILINFO(a_lFriendAccNo, a_iGameDB, CreateEventDelegate(this, "DoFriendInvite")));
                }
                break;
            case TM_RaidFriendItemCtrl.TM_FriendItemType.mine:
                {
                    TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
                    TM_CharacterDB characterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharDB((byte)(a_btClassID - 1));
                    if (vSquareUI == null || characterDB == null || m_vRaidPrepareCTRL == null)
                        return;

                    // Empty gear slots are skipped, so only items that are present are passed to
                    // the prepare controller.
                    List<TM_GearItem> vGEARs = new List<TM_GearItem>();
                    for (int i = 0; i < characterDB.a_vGEARs.Length; ++i)
                    {
                        if (characterDB.a_vGEARs[i] != null)
                            vGEARs.Add(characterDB.a_vGEARs[i]);
                    }

                    List<TM_CharSkillBase> vSKILLs = new List<TM_CharSkillBase>();
                    // Basic skills are always kept, the takedown, airborne and stun groups (linked
                    // or not) only when equipped, and passives only when learned; any other group
                    // is dropped.
                    foreach (TM_CharSkillBase skillData in characterDB.a_dicSKILLs.Values)
                    {
                        switch (skillData.GetSkillGROUP())
                        {
                            case TM_SkillGroup.Basic:
                                vSKILLs.Add(skillData);
                                break;
                            case TM_SkillGroup.TakeDown:
                            case TM_SkillGroup.AirBorne:
                            case TM_SkillGroup.Stun:
                            case TM_SkillGroup.Linked_TakeDown:
                            case TM_SkillGroup.Linked_AirBorne:
                            case TM_SkillGroup.Linked_Stun:
                                {
                                    if (skillData.a_IsEquip)
                                        vSKILLs.Add(skillData);
                                }
                                break;
                            case TM_SkillGroup.Passive_Attack:
                            case TM_SkillGroup.Passive_Defense:
                            case TM_SkillGroup.Passive_Assistant:
                                {
                                    if (skillData.a_IsLearning)
                                        vSKILLs.Add(skillData);
                                }
                                break;
                        }
                    }

                    string strGuildName = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null ? string.Empty : TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName;
                    int iGuildSymbolID = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null ? -1 : TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iSymbolID;

                    m_vRaidPrepareCTRL.SettingBotInfo(TM_Util.ListToArray(vGEARs), TM_Util.ListToArray(vSKILLs), characterDB.a_lEXP, a_btClassID, a_strFriendName, strGuildName, iGuildSymbolID);
                }
                break;
            case TM_RaidFriendItemCtrl.TM_FriendItemType.basicbot:
                {
                    TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
                    TM_RaidHelperData raidHELPER = TM_GlobalChartMGR.a_inst.GetData<TM_RaidHelperData>(TM_ChartType.RaidHelper, (int)m_vFriendINFO.a_eClassType);

                    if (vSquareUI == null || m_vRaidPrepareCTRL == null || raidHELPER == null)
                        return;

                    // Bots are invited straight from chart data, with no guild name and symbol id
                    // -1.
                    m_vRaidPrepareCTRL.SettingBotInfo(raidHELPER.a_vITEMs, raidHELPER.a_vSKILLs, raidHELPER.a_lExp, a_btClassID, a_strFriendName, string.Empty, -1);
                }
                break;
        }
    }

    /// <summary>
    /// Invite callback for friends; it uses the server's data and the name from the bound info, and
    /// does nothing if no prepare controller is set.
    /// </summary>
    private void DoFriendInvite(TM_GearItem[] vGEARs, TM_CharSkillBase[] vSKILLs, long lExp, byte btClassID, string strGuildName, int iGuildSymbolID)
    {
        if (m_vRaidPrepareCTRL == null)
            return;
        m_vRaidPrepareCTRL.SettingBotInfo(vGEARs, vSKILLs, lExp, btClassID, a_strFriendName, strGuildName, iGuildSymbolID);
    }

    public void ResetSummaryInfo(string strNickName, TM_CharacterDB vCharDB, string strRatig)
    {
        ResetFormatKEY(m_vNickNameLabel, "text_key_ui_format_val", strNickName);
        ResetFormatKEY(m_vGradeLabel, "text_key_ui_format_val", strRatig);
        // Index 1 is the "mine" entry, so a summary row is always labelled as the player's own
        // character.
        ResetFormatKEY(m_vDivisionLabel, kTYPEKEYs[(int)1]);
    }
}
