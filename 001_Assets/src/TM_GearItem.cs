/*
 * Gear item that restores its state from a JSON node with Parse and reports in which gear set it
 * is equipped. Parse reads the same keys as the base class, then for each of three option slots
 * looks up the option ID in the global chart, builds the option with CopyOption at the stored
 * rate, and finishes with UpdateSTATs.
 */
using System;

using UnityEngine;


[System.Serializable]
public class TM_GearItem    : TM_ItemBase
{
    private   const    string      m_strGUIDKEY                = "GUID";
    private   const    string      m_strGradeKEY 	            = "Grade";	    
    private   const    string      m_strUpgradeKEY             = "Upgrade";	    
    private   const    string      m_strEXPKEY 	            = "EXP";		
    private   const    string      m_strTranscendenceKEY       = "Transcendence";

    private   const    string      m_strReinforceKEY           = "Reinforce";

    private const string m_strOptionIDKEY                      = "OptionID";
    private const string m_strOptionRateKEY                    = "OptionRateID";

    public TM_GearItem() : base() {  }

    public void Parse( SimpleJSON.JSONNode vDATA )
    {
        m_lGUID = TM_JSONCtrl.GetLONG(vDATA, m_strGUIDKEY, 0L);
        m_lEXP = TM_JSONCtrl.GetLONG(vDATA, m_strEXPKEY, 0L);
        m_eGrade = (TM_ItemGradeType)TM_JSONCtrl.GetINT(vDATA, m_strGradeKEY, 0);
        m_iUpgrade = TM_JSONCtrl.GetINT(vDATA, m_strUpgradeKEY, 0);
        m_iTranscendence = TM_JSONCtrl.GetINT(vDATA, m_strTranscendenceKEY, 0);
        m_iReinforce = TM_JSONCtrl.GetINT(vDATA, m_strReinforceKEY, 0);

        for (int i = 0; i < 3; ++i)
        {
            int iOptionID = TM_JSONCtrl.GetINT(vDATA, m_strOptionIDKEY + i, 0);
            TM_ItemOptionData vOptionData = TM_GlobalChartMGR.a_inst.GetOption(iOptionID);
            // Slots whose ID has no chart entry are skipped and leave no option.
            if (vOptionData == null) continue;

            float fRate = TM_JSONCtrl.GetFLOAT(vDATA, m_strOptionRateKEY + i, 0.0f);
            TM_ItemOptionBase vOptionBase = TM_ItemOptionBase.CopyOption<TM_ItemOptionBase>(vOptionData, a_vItemData, fRate);
            if (vOptionBase == null)  continue;

            // The option's core level is still unset here; the item's UpdateSTATs below assigns it
            // from the item and recomputes every option.
            vOptionBase.UpdateSTATs();

            // Keyed by stat type, so a second option with the same stat type makes Add throw.
            a_dicItemOptions.Add(vOptionData.a_eStatType, vOptionBase);
        }

        UpdateSTATs();
    }

    /// <summary>
    /// currentslot when equipped in the active set, anotherslot when IsEquipped reports it in a set
    /// other than a_eGearSetID, and none without character data or any match.
    /// </summary>
    public TM_EquipType a_bEquip
    {
        get
        {
            TM_CharacterDB vAccountDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
            if (vAccountDB == null) return TM_EquipType.none;

            if (vAccountDB.IsEquipped(this))
                return TM_EquipType.currentslot;

            for (TM_GearSetType TempSlotNumber = TM_GearSetType.set_0; TempSlotNumber < TM_GearSetType.count; ++TempSlotNumber)
            {
                if (vAccountDB.IsEquipped(this, TempSlotNumber))
                {
                    if (vAccountDB.a_eGearSetID != TempSlotNumber)
                        return TM_EquipType.anotherslot;
                }
            }
            return TM_EquipType.none;
        }
    }

    
}
