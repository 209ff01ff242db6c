/*
 * Reads one stage bot placement row: owning stage ID, range, relation type, and a start position
 * and rotation. Each of the two vectors is built from three separate float columns, and each
 * component defaults to 0 when its column is missing.
 */
using UnityEngine;
using SimpleJSON;


public class TM_StageBotData : TM_ChartData
{
    protected int m_iStageID;
    protected float m_fRange;
    protected Vector3 m_vPosition = Vector3.zero;
    protected Vector3 m_vRotation = Vector3.zero;
    protected TM_RelationType m_eReleation = TM_RelationType.none;

    public TM_StageBotData()
    {

    }

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        // Stage ID and range default to their current field values, so a missing column keeps 0 on
        // first load, or the earlier value if Load runs again on the same object.
        m_iStageID = TM_JSONCtrl.GetINT(vNode, "iStageID", m_iStageID);
        m_fRange = TM_JSONCtrl.GetFLOAT(vNode, "fRange", m_fRange);


        // Unlike the two reads above, relation falls back to 0 rather than its current value.
        m_eReleation = (TM_RelationType)TM_JSONCtrl.GetBYTE(vNode, "btRelation", 0);

        float fPosINFO_X = TM_JSONCtrl.GetFLOAT(vNode, "fStartX", 0f);
        float fPosINFO_Y = TM_JSONCtrl.GetFLOAT(vNode, "fStartY", 0f);
        float fPosINFO_Z = TM_JSONCtrl.GetFLOAT(vNode, "fStartZ", 0f);
        float fRotINFO_X = TM_JSONCtrl.GetFLOAT(vNode, "fRotX", 0f);
        float fRotINFO_Y = TM_JSONCtrl.GetFLOAT(vNode, "fRotY", 0f);
        float fRotINFO_Z = TM_JSONCtrl.GetFLOAT(vNode, "fRotZ", 0f);

        m_vPosition = new Vector3(fPosINFO_X, fPosINFO_Y, fPosINFO_Z);
        m_vRotation = new Vector3(fRotINFO_X, fRotINFO_Y, fRotINFO_Z);
    }

    public int a_iStageID { get { return m_iStageID; } }
    public float a_fRange { get { return m_fRange; } }
    public Vector3 a_vPosition { get { return m_vPosition; } }
    public Vector3 a_vRotation { get { return m_vRotation; } }
    public TM_RelationType a_eRelation { get { return m_eReleation; } }
}
