/*
 * Fills a raid invitation screen with a message naming the inviter, the stage difficulty text and
 * the player's raid key count. The key count is refreshed on Awake and again whenever
 * UpdateKeyCount is called. The other two labels are set only when callers pass their values.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/TM_InviteRaidScreen Ctrl")]
public class TM_InviteRaidScreenCtrl : TM_SimpleComp
{
    [SerializeField] protected UILabel m_vMsgLabel = null;
    [SerializeField] protected UILabel m_vStageLevelLabel = null;
    [SerializeField] protected UILabel m_vKeyCountLabel = null;

    protected override void Awake()
    {
        base.Awake();

        UpdateKeyCount();
    }
    public void UpdateMsg(string strName)
    {
        ResetFormatKEY(m_vMsgLabel, "text_key_format_participation_raid_req", strName);
    }

    public void UpdateStageLevel(TM_RaidStageDifficulty eType)
    {
        // Each difficulty maps to its own localization key, with hard and very_hard using the
        // "difficult" keys; any other value leaves the label unchanged.
        switch (eType)
        {
            case TM_RaidStageDifficulty.very_easy:
                {
                    m_vStageLevelLabel.text = Localization.Get("text_key_stage_very_easy");
                    break;
                }
            case TM_RaidStageDifficulty.easy:
                {
                   m_vStageLevelLabel.text = Localization.Get("text_key_stage_easy");
                   break;
                }
            case TM_RaidStageDifficulty.normal:
                {
                   m_vStageLevelLabel.text = Localization.Get("text_key_stage_normal");
                   break;
                }
            case TM_RaidStageDifficulty.hard:
                {
                   m_vStageLevelLabel.text = Localization.Get("text_key_stage_difficult");
                   break;
                }
            case TM_RaidStageDifficulty.very_hard:
                {
                   m_vStageLevelLabel.text = Localization.Get("text_key_stage_very_difficult");
                   break;
                }
        }
    }

    public void UpdateKeyCount()
    {
        TM_CharacterDB cChracterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        // Without a character DB the label keeps its previous text.
        if (null == cChracterDB)
            return;

        // Formats the key with the value 1 and the account's current raid_key resource amount.
        ResetFormatKEY(m_vKeyCountLabel, "text_key_ui_format_key_count", 
            1,
            TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.raid_key));
    }
}
