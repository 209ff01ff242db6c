/*
 * Holds one battle-field chart row. Load lets the base chart loader run first, then copies eight
 * numeric columns (stage ID, buff cap, kill limit, expulsion, no-action time, death count, time
 * limit, rate) from the JSON node into protected fields. A missing column defaults to zero. The
 * read-only a_ properties expose the values after loading.
 */
using UnityEngine;
using SimpleJSON;

public class TM_BattleFieldData : TM_ChartData
{

    protected int m_iStageID;
    protected float m_fMaxBuff;
    protected byte m_btMaxKill;
    protected byte m_btExpulsion;
    protected float m_fNoActionTime;
    protected byte m_btDeath;
    protected float m_fLimitTime;
    protected float m_fRate;


    public TM_BattleFieldData()
    {

    }

    public override void Load(JSONNode vNode)
    {
        // The base class reads its shared columns before this class reads its own.
        base.Load(vNode);

        m_iStageID = TM_JSONCtrl.GetINT(vNode, "iStageID", 0);
        m_fMaxBuff = TM_JSONCtrl.GetFLOAT(vNode, "fMaxBuff", 0f);
        // These three columns are read and stored as bytes, so each field can only hold 0 to 255.
        m_btMaxKill = TM_JSONCtrl.GetBYTE(vNode, "btMaxKill", 0);
        m_btExpulsion = TM_JSONCtrl.GetBYTE(vNode, "btExpulsion", 0);
        m_fNoActionTime = TM_JSONCtrl.GetFLOAT(vNode, "fNoActionTime", 0f);
        m_btDeath = TM_JSONCtrl.GetBYTE(vNode, "btDeath", 0);
        m_fLimitTime = TM_JSONCtrl.GetFLOAT(vNode, "fLimitTime", 0f);
        m_fRate = TM_JSONCtrl.GetFLOAT(vNode, "fRate", 0f);

    }

    public int a_iStageID { get { return m_iStageID; } }
    public float a_fMaxBuff { get { return m_fMaxBuff; } }
    public byte a_btMaxKill { get { return m_btMaxKill; } }
    public byte a_btExpulsion { get { return m_btExpulsion; } }
    public float a_fNoActionTime { get { return m_fNoActionTime; } }
    public byte a_btDeath { get { return m_btDeath; } }
    public float a_fLimitTime { get { return m_fLimitTime; } }
    public float a_fRate { get { return m_fRate; } }

}
