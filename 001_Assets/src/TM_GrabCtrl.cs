/*
 * Moves a grab point onto a docking point of a target unit, then pulls either the target or the
 * host along. Grab needs a_vTarget to be set first, and it stores the grip and the time left to
 * reach the docking point. LateUpdateGrab glides this transform there, bending and stretching the
 * transform chain under m_vRoot. After Pull, LateUpdatePull moves the target for Throw or the host
 * for Mount by a share of the remaining gap. ReleasePull stops only the pulling, while ReleaseGrab
 * clears all state and can notify the target.
 */
using UnityEngine;

/*
 * @class TM_GrabCtrl
 * @brief Grab/Grip 연계 스크립트
 */
[AddComponentMenu("TMComponent/Grab Ctrl")]
public class TM_GrabCtrl : TM_SimpleComp
{
    public TM_AnimatableUnit a_vTarget
    {
        get { return m_vTarget; }
        set { m_vTarget = value; }
    }
    public TM_Grip a_vGrip
    {
        get { return m_vGrip; }
    }
    [SerializeField] protected TM_AnimatableUnit    m_vHost         = null;
    [SerializeField] protected Transform            m_vRoot         = null;

    protected Transform                 m_vDocking      = null;

    protected TM_AnimatableUnit         m_vTarget       = null;

    protected TM_Grip                   m_vGrip         = null;

    /// <summary>
    /// Seconds left in the pull, taken from the grip by Pull.
    /// </summary>
    protected float                     m_fTension      = 0.0f;

    /// <summary>
    /// Seconds left to reach the docking point.
    /// </summary>
    protected float                     m_fTime         = 0.0f;

    protected bool                      m_bPull         = false;

    public virtual bool Grab(TM_Grip vGrip)
    {
        if (vGrip == null || m_vHost == null || m_vTarget == null || m_vHost.IsDead() || m_vTarget.IsDead())
        {
            return false;
        }
        m_vDocking = m_vTarget.GetDockingPoint(vGrip.a_iDocking);
        if (m_vDocking == null)
        {
            return false;
        }
        m_fTime = vGrip.a_fDockingTime;
        m_vGrip = vGrip;
        return true;
    }

    public virtual void Pull()
    {
        m_fTension  = (m_vGrip == null)? 0.0f: m_vGrip.a_fTension;
        m_bPull     = true;
    }
    public virtual void ReleaseGrab(bool bFinish)
    {
        // The target is told about the grip before the grip is cleared.
        if (null != m_vTarget && bFinish)
            m_vTarget.OnFinishGrip(m_vGrip);
        m_vDocking      = null;
        m_vTarget       = null;
        m_vGrip         = null;
        m_bPull         = false;
        m_fTime         = 0.0f;
    }
    public virtual void ReleasePull()
    {
        m_fTension      = 0.0f;
        m_bPull         = false;
    }
    public virtual void LateUpdateGrab()
    {
        if (null == m_vGrip || null == m_vDocking || null == m_vHost || m_vTarget == null || m_vHost.IsDead())
        {
            return;
        }
        Vector3 vPos    = this.transform.position;
        
        if (m_fTime > Time.deltaTime)
        {
            // Covers the share of the gap that keeps the arrival on time: with 0.5 s left and a
            // 0.1 s frame, this moves one fifth of the gap.
            vPos    += Time.deltaTime * (m_vDocking.position - this.transform.position) / m_fTime;
            m_fTime -= Time.deltaTime;
        }
        else
        {
            vPos    = m_vDocking.position;
            m_fTime = 0.0f;
        }
        // Runs only when m_vRoot lies above the direct parent in the hierarchy.
        if (m_vRoot != null && this.transform.parent != null && m_vRoot != this.transform.parent && this.transform.IsChildOf(m_vRoot))
        {
            Vector3 cur = this.transform.position - m_vRoot.position;
            float distance = cur.magnitude;
            if (distance > 0)
            {
                Vector3 dir = vPos - m_vRoot.position;
                Transform pa = this.transform.parent;

                // Turns the root so that the old root-to-point direction points at the new
                // position, then scales the local offset of each parent under the root by the new
                // distance over the old one, stretching the chain to reach.
                m_vRoot.Rotate(Quaternion.FromToRotation(cur, dir).eulerAngles, Space.World);

                distance = dir.magnitude / distance;
                for (; null != pa && pa != m_vRoot; pa = pa.parent)
                {
                    pa.localPosition *= distance;
                }
            }
        }
        this.transform.position = vPos;
    }

    public virtual void LateUpdatePull()
    {
        if (null == m_vGrip || m_bPull == false || null == m_vDocking || null == m_vHost || m_vTarget == null || m_vHost.IsDead())
        {
            return;
        }
        Vector3 vPos    = this.transform.position;
        if (m_fTension > Time.deltaTime)
        {
            // vPos becomes the docking point plus dt/tension of the gap; only its difference from
            // the docking point is used below, and this transform is not moved here.
            vPos    = m_vDocking.position + Time.deltaTime * (vPos - m_vDocking.position) / m_fTension;
            m_fTension  -= Time.deltaTime;
        }
        else
        {
            // Once the tension runs out, vPos stays at the current position, so every later frame
            // moves by the whole gap.
            m_fTension  = 0.0f;
        }
        switch (m_vGrip.a_eType)
        {
            case TM_GripType.Throw:
                // Throw shifts the target so that its docking point moves toward this point, and
                // Mount shifts the host toward the docking point.
                m_vTarget.MoveTO(m_vTarget.transform.position + vPos - m_vDocking.position);
                break;
            case TM_GripType.Mount:
                m_vHost.MoveTO(m_vHost.transform.position + m_vDocking.position - vPos);
                break;
        }
    }
}
