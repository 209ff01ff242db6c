/*
 * Reads one boost chart row: the btType byte is cast directly to TM_BoostType and fRate is read as
 * a float, both defaulting to zero.
 */
using UnityEngine;
using SimpleJSON;


public class TM_BoostData : TM_ChartData
{
    protected float m_fRate; 
    protected TM_BoostType m_eType = TM_BoostType.none;

    public TM_BoostData()
    {

    }

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        m_eType = (TM_BoostType)TM_JSONCtrl.GetBYTE(vNode, "btType", 0);
        m_fRate = TM_JSONCtrl.GetFLOAT(vNode, "fRate", 0f);
    }

    public TM_BoostType a_eType { get { return m_eType; } }
    public float a_fRate { get { return m_fRate; } }
}
