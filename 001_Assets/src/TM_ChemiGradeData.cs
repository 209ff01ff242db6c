/*
 * Reads one TM_ChemiGradeData chart row, adding only its iPerformLevel column (default 0) to the
 * base fields.
 */
using UnityEngine;
using SimpleJSON;


public class TM_ChemiGradeData : TM_ChartData
{
    protected int m_iPerformLevel;

    public TM_ChemiGradeData()
    {

    }

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        m_iPerformLevel = TM_JSONCtrl.GetINT(vNode, "iPerformLevel", 0);
    }

    public int a_iPerformLevel { get { return m_iPerformLevel; } }
}
