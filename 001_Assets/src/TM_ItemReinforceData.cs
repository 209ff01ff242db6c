/*
 * Loads item reinforcement rows (gold and cash cost, five material costs, grade, max reinforce, an
 * item-kind bitmask) and indexes them in a static table by item kind and grade. ArrangeData runs
 * after the ItemReinforce chart is registered with TM_GlobalChartMGR and files the row under every
 * kind whose bit is set. The static GetData then looks up a row by kind and grade.
 */
using System.Collections.Generic;

using UnityEngine;
using SimpleJSON;

public class TM_ItemReinforceData : TM_ChartData
{



    protected int m_iGoldCost;
    protected int m_iCashCost;
    protected int m_iElementHalcon;
    protected int m_iMagicStone;
    protected int m_iOrichalcon;
    protected int m_iMithril;
    protected int m_iThorium;

    protected int m_iReinforceGrade;
    protected int m_iMaxReinforce;
    protected int m_fCoreLevelINC;
    protected int m_iKindCode;

    /// <summary>
    /// Shared by all instances and maps kind to (grade to row). Nothing here clears it.
    /// Dictionary.Add throws ArgumentException when two rows share both a kind and a grade, or when
    /// ArrangeData runs twice for the same row.
    /// </summary>
    protected static Dictionary<TM_ItemKind, Dictionary<int, TM_ItemReinforceData>> m_dicData
        = new Dictionary<TM_ItemKind, Dictionary<int, TM_ItemReinforceData>>();

    public TM_ItemReinforceData()
    {

    }

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        m_iGoldCost = TM_JSONCtrl.GetINT(vNode, "iGoldCost", 0);
        m_iCashCost = TM_JSONCtrl.GetINT(vNode, "iCashCost", 0);

        m_iElementHalcon = TM_JSONCtrl.GetINT(vNode, "iElementHalcon", 0);
        m_iMagicStone = TM_JSONCtrl.GetINT(vNode, "iMagicStone", 0);
        m_iOrichalcon = TM_JSONCtrl.GetINT(vNode, "iOrichalcon", 0);
        m_iMithril = TM_JSONCtrl.GetINT(vNode, "iMithril", 0);
        m_iThorium = TM_JSONCtrl.GetINT(vNode, "iThorium", 0);

        m_iReinforceGrade = TM_JSONCtrl.GetINT(vNode, "iGrade", 0);
        m_iMaxReinforce = TM_JSONCtrl.GetINT(vNode, "iMaxReinforce", 0);
        m_fCoreLevelINC = TM_JSONCtrl.GetINT(vNode, "fCoreLevelINC", 0);
        m_iKindCode = TM_JSONCtrl.GetINT(vNode, "iItemKindCode", 0);
    }

    public virtual void ArrangeData()
    {
        // Bit 0x01 pairs with TM_ItemKind.weapon, and the mask doubles for each next kind, up to
        // kind value 9. For example, kind code 5 (binary 101) files the row under weapon and under
        // the kind two steps after it.
        int iCheckBit = 0x01;

        for (TM_ItemKind item = TM_ItemKind.weapon; (int)item < 10; item++)
        {
            if ((m_iKindCode & iCheckBit) == iCheckBit)
            {
                // Stores the instance the manager holds for this row's ID rather than this object
                // directly.
                TM_ItemReinforceData itemData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemReinforceData>(TM_ChartType.ItemReinforce, m_iID);

                if (m_dicData.ContainsKey(item))
                {
                    m_dicData[item].Add(itemData.a_iReinforceGrade, itemData);
                }
                else
                {
                    m_dicData.Add(item, new Dictionary<int, TM_ItemReinforceData>());
                    m_dicData[item].Add(itemData.a_iReinforceGrade, itemData);
                }

            }

            iCheckBit *= 2;
        }
    }

    public static TM_ItemReinforceData GetData(TM_ItemKind eKind, int iGrade)
    {
        
        // Grades above 9 are clamped to 9, so a request for grade 12 returns the grade-9 row if
        // one exists. A missing kind or grade returns null.
        if (iGrade > 9) iGrade = 9;
        if (m_dicData.ContainsKey(eKind) && m_dicData[eKind].ContainsKey(iGrade))
        {
            return m_dicData[eKind][iGrade];
        }

        return null;

    }

    public int a_iGoldCost { get { return m_iGoldCost; } }
    public int a_iCashCost { get { return m_iCashCost; } }
    public int a_iElementHalcon { get { return m_iElementHalcon; } }
    public int a_iMagicStone { get { return m_iMagicStone; } }
    public int a_iOrichalcon { get { return m_iOrichalcon; } }
    public int a_iMithril { get { return m_iMithril; } }
    public int a_iThorium { get { return m_iThorium; } }
    public int a_iReinforceGrade { get { return m_iReinforceGrade; } }
    public int a_iMaxReinforce { get { return m_iMaxReinforce; } }
    public int a_fCoreLevelINC { get { return m_fCoreLevelINC; } }
    public int a_imKindCode { get { return m_iKindCode; } }

    public static Dictionary<TM_ItemKind, Dictionary<int, TM_ItemReinforceData>> a_dicData { get { return m_dicData; } }

}
