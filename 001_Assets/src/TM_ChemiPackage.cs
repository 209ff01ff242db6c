/*
 * Holds one chemi package chart row: group ID, class, gamble flag, grade and price. Load reads
 * them from a JSON node after the base TM_ChartData fields, and absent columns become 0.
 */
using TYPE;
using SimpleJSON;
using UnityEngine;

public class TM_ChemiPackage : TM_ChartData
{
    protected int m_iGroupID;
    protected int m_iClass;
    protected byte m_btGameble;
    protected int m_iGrade;
    protected int m_iPrice;

    // public methods;
    public override void Load(JSONNode vNode)
    {
        // The base load runs first so the shared chart fields are set before the package columns
        // are read.
        base.Load(vNode);

        m_iGroupID = TM_JSONCtrl.GetINT(vNode, "iGroupID", 0);
        m_iClass = TM_JSONCtrl.GetINT(vNode, "iClass", 0);
        m_btGameble = TM_JSONCtrl.GetBYTE(vNode, "btGameble", 0);
        m_iGrade = TM_JSONCtrl.GetINT(vNode, "iGrade", 0);
        m_iPrice = TM_JSONCtrl.GetINT(vNode, "iPrice", 0);
    }

    // properties;
    public int a_iGroupID { get { return m_iGroupID; } }
    public int a_iClass { get { return m_iClass; } }
    public byte a_btGameble { get { return m_btGameble; } }
    public int a_iGrade { get { return m_iGrade; } }
    public int a_iPrice { get { return m_iPrice; } }
}
