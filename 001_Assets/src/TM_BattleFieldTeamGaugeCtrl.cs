/*
 * Tracks battlefield kills per team and turns them into gauge fills and buff-percent labels. Init
 * reads the current stage's battlefield data and draws the gauge once. Each ResetTeamKillCount
 * then updates the counters and redraws. Each team keeps a total kill count and a kill balance
 * clamped to plus or minus the stage's maximum, and only the balance moves the gauge and buff.
 */
using UnityEngine;
using System;

[AddComponentMenu("TMComponent/BattleFieldTeamGauge Ctrl")]
public class TM_BattleFieldTeamGaugeCtrl : TM_SimpleComp
{
    /// <summary>
    /// Per-team total kills; they only grow and are shown on labels 0 and 1.
    /// </summary>
    protected int[] m_iTeamKillCount = new int[2];
    /// <summary>
    /// Per-team balance, kept between -a_btMaxKill and a_btMaxKill; it drives fill and buff.
    /// </summary>
    protected int[] m_iKillCount = new int[2];
    protected int[] m_iDieCount = new int[2];
    /// <summary>
    /// Buff percent for the main character's team; Init starts it at half of a_fMaxBuff.
    /// </summary>
    protected float m_fPercent;
    protected TM_BattleFieldData m_vBattleData;

    [SerializeField]
    protected UILabel[] m_vLabels;
    [SerializeField]
    protected UISprite[] m_vTeamGaugeSprite;

	public void Init () 
    {
        TM_CharacterDB db = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();

        if (db == null)
            return;

        TM_StageDB stageDB = db.GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);

        if (stageDB == null)
            return;

        m_vBattleData = stageDB.a_vStageData.a_vStageBattleFieldData;

        // Until ResetTeamGauge finds the main character's team, the percent stays at the
        // zero-balance value.
        m_fPercent = m_vBattleData.a_fMaxBuff / 2;
        ResetTeamGauge();
	}
    /// <summary>
    /// function(Gauge 초기화) 합니다.
    /// </summary>
    public void ResetTeamGauge()
    {
        TM_PlayUI playUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

        // Drawing is skipped until Init has loaded data and the play UI has a main character.
        if (m_vBattleData == null || playUI == null || playUI.a_vMainChar == null)
            return;

        for (int i = 0; i < m_iKillCount.Length; i++)
        {
            // Fill is (MaxBuff + 2·Rate·balance)/100. For example, with MaxBuff 50, Rate 2.5 and
            // balance 4, the fill is (50+20)/100 = 0.7, and with balance 0 it is 0.5.
            m_vTeamGaugeSprite[i].fillAmount = (m_vBattleData.a_fMaxBuff + m_vBattleData.a_fRate * (m_iKillCount[i] * 2)) / 100;

            double dResultVal = m_vBattleData.a_fMaxBuff / 2 + m_vBattleData.a_fRate * m_iKillCount[i];
            // Labels 2 and 3 show team 0 and team 1's buff, MaxBuff/2 + Rate·balance, rounded to
            // one decimal; the example above gives 25 + 10 = 35.
            ResetFormatKEY(GetLabel((TM_BFTeamLabelType)(2 + i)), "text_key_ui_format_plus_val_percent", Math.Round(dResultVal, 1));

            if (playUI.a_vMainChar.a_vTeam == i)
            {
                m_fPercent = (float)dResultVal;
            }

            ResetFormatKEY(GetLabel((TM_BFTeamLabelType)i), "text_key_ui_format_kill_count", m_iTeamKillCount[i]);
        }
    }
    /// <summary>
    /// <note>
    /// Team Kill/Buff 수치를 조정합니다.
    /// </note>
    /// </summary>
    /// <param name="btTeam"></param>
    /// <param name="bKill"></param>
    public void ResetTeamKillCount(byte btTeam, bool bKill)
    {
        if (m_vBattleData == null)
            return;

        if (bKill)
        {
            // btTeam must be 0 or 1 because every counter array has two entries.
            m_iTeamKillCount[btTeam]++;

            switch (btTeam)
            {
                case 0:
                    if (m_iKillCount[btTeam] < m_vBattleData.a_btMaxKill)
                    {
                        m_iKillCount[btTeam] += 1;
                    }
                    break;

                case 1:
                    if (m_iKillCount[btTeam] < m_vBattleData.a_btMaxKill)
                    {
                        m_iKillCount[btTeam] += 1;
                    }
                    break;
            }
        }
        else
        {
            // A loss lowers the balance but never below -a_btMaxKill; with a maximum of 5 the
            // balance stays in -5..5.
            if (m_iKillCount[btTeam] > -m_vBattleData.a_btMaxKill)
            {
                m_iKillCount[btTeam]--;
            }
        }

        ResetTeamGauge();
    }
    /// <summary>
    /// <note>
    /// 라벨을 리턴합니다.
    /// </note>
    /// </summary>
    /// <param name="eType"> eType </param>
    /// <returns></returns>
    public UILabel GetLabel(TM_BFTeamLabelType eType)
    {
        // Returns null when no labels are assigned or the type's index is past the array.
        return (m_vLabels != null && (int)eType < m_vLabels.Length) ? m_vLabels[(int)eType] : null;
    }

    //===============================================================================================================
    // Method
    //===============================================================================================================
    public int[] a_iTeamKillCount
    {
        get { return m_iTeamKillCount; }
        // Replacing the arrays does not redraw; call ResetTeamGauge afterwards.
        set { m_iTeamKillCount = value; }
    }
    public int[] a_iKillCount
    {
        get { return m_iKillCount; }
        set { m_iKillCount = value; }
    }
    public float a_fPercent
    {
        get { return m_fPercent; }
    }
}
