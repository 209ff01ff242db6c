/*
 * Describes one raid helper chart row, whose ID selects a name-key set and a class. Load picks a
 * random localized nickname and reads the exp and a per-part gear ID and grade from JSON.
 * UpdateINFO must run after Load: it turns the exp into a level, builds learned skills for the
 * class with levels set from that level, and creates a gear item for every non-empty part slot.
 * The built skills and items are exposed as arrays.
 */
using System;
using System.Collections.Generic;
using TYPE;
using SimpleJSON;
using UnityEngine;

public class TM_RaidHelperData : TM_ChartData
{
    /// <summary>
    /// Name keys indexed by row ID. ID 0 maps to null and only IDs 1 to 3 hold keys, so Load needs
    /// an ID in that range.
    /// </summary>
    private string[][] m_strNameKEYs = new string[][]
    {
        null,// 0 : user;
        new string[] { 
            "text_key_raid_bot_name_00", "text_key_raid_bot_name_01", "text_key_raid_bot_name_02", 
            "text_key_raid_bot_name_03", "text_key_raid_bot_name_04", "text_key_raid_bot_name_05", 
            "text_key_raid_bot_name_06", "text_key_raid_bot_name_07"
        },// 1 : bot;
        new string[] {
            "text_key_raid_bot_name_000", "text_key_raid_bot_name_001", "text_key_raid_bot_name_002", 
            "text_key_raid_bot_name_003"
        },// 2 : bot;
        new string[] { 
            "text_key_raid_bot_name_00", "text_key_raid_bot_name_01", "text_key_raid_bot_name_02", 
            "text_key_raid_bot_name_03", "text_key_raid_bot_name_04", "text_key_raid_bot_name_05", 
            "text_key_raid_bot_name_06", "text_key_raid_bot_name_07"
        },// 3 : bot;
    };

    protected long m_lExp;
    protected string m_strNickName = string.Empty;

    protected List<TM_GearItem> m_vITEMs = new List<TM_GearItem>();
    protected List<TM_CharSkillBase> m_vSKILLs = new List<TM_CharSkillBase>();
    protected List<int> m_iGEARIDs = new List<int>();
    protected List<TM_ItemGradeType> m_eGEARGRADEs = new List<TM_ItemGradeType>();

    // public methods;
    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        // Random.Range with int bounds excludes the upper bound, so every key in the set can be
        // chosen. Each Load may give a different nickname.
        m_strNickName = Localization.Get(m_strNameKEYs[m_iID][UnityEngine.Random.Range(0, m_strNameKEYs[m_iID].Length)]);

        m_lExp = TM_JSONCtrl.GetLONG(vNode, "lExp", 0);

        m_iGEARIDs.Clear();
        m_eGEARGRADEs.Clear();
        // Reads "iPart0", "btGrade0" and onward, one pair per equip part, keeping the ID and grade
        // lists aligned by part index.
        for (int i = 0; i < (int)TM_EquipPartKind.count; ++i)
        {
            m_iGEARIDs.Add(TM_JSONCtrl.GetINT(vNode, "iPart" + i, 0));
            m_eGEARGRADEs.Add((TM_ItemGradeType)(int)TM_JSONCtrl.GetBYTE(vNode, "btGrade" + i, 0));
        }
    }

    // public methods;
    public void UpdateINFO(Dictionary<int, TM_ChartData> vSKILLDATAs)
    {
        TM_LevelData vLevelDATA = TM_LevelData.ExpToLevelData(m_lExp);
        TM_ClassData vClassDATA = TM_ClassData.GetClassData((TM_ClassType)m_iID);

        m_vSKILLs.Clear();
        m_vITEMs.Clear();

        foreach (TM_CharSkillData vSkillDATA in vSKILLDATAs.Values) if (vSkillDATA != null)
            {
                // Skips skills whose class code the helper's class does not accept.
                if (vClassDATA.CheckClassCode(vSkillDATA.a_iClassCode) == false) continue;

                TM_CharSkillBase vSkill = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(vSkillDATA);
                if (vSkill != null && vSkill.a_vCharSkillData != null && vSkill.a_IsLearning == true)
                {
                    if (vSkill.a_vCharSkillData.a_vSkillLevelData != null)
                    {
                        // The skill level is the level of the last entry whose required character
                        // level is met, and the scan stops at the first unmet one, so entries must
                        // be in ascending order. Example: needs 1, 10, 20 for levels 1, 2, 3 at
                        // character level 15 give 2. If no entry qualifies, the level stays 1.
                        int iSkillLevel = 1;
                        foreach (TM_CharSkillLevelData vLevelData in vSkill.a_vCharSkillData.a_vSkillLevelData)
                        {
                            if (vLevelData.a_iNeedCharLevel > vLevelDATA.a_iLevel) break;
                            iSkillLevel = vLevelData.a_iLevel;
                        }

                        // Every used stat slot gets the same skill level.
                        for (int j = 0; j < vSkill.a_vCharSkillData.a_iUseStatCount; ++j)
                            vSkill.a_iSkillLevel[j] = iSkillLevel;
                    }

                    vSkill.UpdateSTATs();

                    m_vSKILLs.Add(vSkill);
                }
            }

        for (int i = 0; i < m_iGEARIDs.Count; ++i)
        {
            // An ID of 0 or below marks an empty part and is skipped, and so is any ID the item
            // chart cannot turn into an item.
            if (m_iGEARIDs[i] <= 0) continue;

            TM_GearItem vITEM = TM_ItemBase.CreateItem<TM_GearItem>(TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, m_iGEARIDs[i]));
            if (vITEM == null) continue;

            // The grade comes from the list aligned with the gear IDs, by the same part index.
            vITEM.a_eGrade = m_eGEARGRADEs[i];
            vITEM.UpdateSTATs();

            m_vITEMs.Add(vITEM);
        }
    }

    // properties;
    public long a_lExp { get { return m_lExp; } }
    public string a_strNickName { get { return m_strNickName; } }
    public TM_GearItem[] a_vITEMs { get { return TM_Util.ListToArray<TM_GearItem>(m_vITEMs); } }

    public TM_CharSkillBase[] a_vSKILLs { get { return TM_Util.ListToArray<TM_CharSkillBase>(m_vSKILLs); } }
}
