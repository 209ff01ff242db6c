/*
 * Fills one row of a plunder result list with a stage name and the guild that occupies that stage.
 * When an occupier with a non-empty name exists, ResetItem shows that name and calls ResetSymbol
 * to build the guild symbol. Otherwise it shows a "no occupier" text in a fixed colour and hides
 * all symbol sprites. ResetSymbol splits the packed symbol id into bytes and uses one byte per
 * part as an index into TM_GuildChartDataMgr's symbol tables.
 */
using UnityEngine;
using System;

[AddComponentMenu("TMComponent/Plunder Result Item Ctrl")]
public class TM_PlunderResultItemCtrl : TM_SimpleComp
{
    protected TM_GuildTerritoryMapData m_vDATA = null;

    /// <summary>
    /// Indexes into m_vSymbol: slot 0 shows the mark and slot 1 the frame, and Count is the number
    /// of slots.
    /// </summary>
    protected enum TM_PlunderResultSymbolType
    {
        Mark = 0,
        Frame = 1,
        Count = 2
    }

    [SerializeField] protected UILocalize   m_vStageName        = null;
    [SerializeField] protected UISprite[]   m_vSymbol           = null;
    [SerializeField] protected UILabel      m_vOccupyGuildName  = null;

    /// <summary>
    /// Applied to the guild-name label only in the branch where the stage has no occupier.
    /// </summary>
    [SerializeField] protected Color        m_vGuildNameColor = default(Color);

    public void ResetItem(TM_GuildTerritoryMapData vDATA)
    {
        // A null input returns early, so the row keeps whatever it showed before.
        if (vDATA == null)
            return;

        m_vDATA = vDATA;
        ResetLocalizeKEY(m_vStageName, vDATA.a_strMapNameKEY);

        // Both the occupy data and a non-empty guild name are needed; either one missing counts as
        // unoccupied.
        if (vDATA.a_vOccupyDATA != null &&
            !string.IsNullOrEmpty(vDATA.a_vOccupyDATA.a_strGuildName))
        {
            ResetFormatKEY(m_vOccupyGuildName, "text_key_ui_format_val", vDATA.a_vOccupyDATA.a_strGuildName);
            ResetSymbol(vDATA.a_vOccupyDATA.a_iSymbol);
        }
        else
        {
            ResetFormatKEY(m_vOccupyGuildName, "text_key_ui_guild_territory_no_occupy");
            m_vOccupyGuildName.color = m_vGuildNameColor;
            for (int i = 0; i < m_vSymbol.Length; ++i)
                m_vSymbol[i].gameObject.SetActive(false);
        }
    }

    private void ResetSymbol(int iSymbol)
    {
        // Each symbol part reads its own byte, at the position given by the part type's integer
        // value; e.g. on a little-endian platform iSymbol 0x0203 gives byte 0 = 3 and byte 1 = 2.
        byte[] btId = BitConverter.GetBytes(iSymbol);

        TM_GuildSymbolPartType eType = TM_GuildSymbolPartType.Mark;
        TM_GuildSymbolMarkData markDATA = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][(int)btId[(int)eType]] as TM_GuildSymbolMarkData;
        m_vSymbol[(int)TM_PlunderResultSymbolType.Mark].spriteName = markDATA.a_strMarkSpriteName;

        eType                           = TM_GuildSymbolPartType.Mark_color;
        TM_GuildSymbolColorData color   = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][(int)btId[(int)eType]] as TM_GuildSymbolColorData;
        m_vSymbol[(int)TM_PlunderResultSymbolType.Mark].color = color.a_vColor;

        eType = TM_GuildSymbolPartType.Frame;
        // A frame index past the end of the frame table falls back to entry 0; only the frame byte
        // is checked this way.
        if (btId[(int)eType] >= TM_GuildChartDataMgr.m_dicSymbolDATA[eType].Count)
            btId[(int)eType] = 0;

        TM_GuildSymbolFrameData frameDATA = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][(int)btId[(int)eType]] as TM_GuildSymbolFrameData;
        m_vSymbol[(int)TM_PlunderResultSymbolType.Frame].spriteName = frameDATA.a_strFrameSpriteName;

        eType       = TM_GuildSymbolPartType.Frame_color;
        color       = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][(int)btId[(int)eType]] as TM_GuildSymbolColorData;
        m_vSymbol[(int)TM_PlunderResultSymbolType.Frame].color = color.a_vColor;
    }
}
