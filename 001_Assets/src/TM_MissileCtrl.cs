/*
 * Steers a missile effect toward a TM_AnimatableUnit target. Each LateUpdate first calls
 * UpdateMissile, which waits out m_fDelay and then homes in through CalcMissile for m_fHitTime
 * seconds plus one final frame. When it is not homing, the missile follows an animation host
 * through the converter and pursuer transforms and rescales its particles by the host's change in
 * scale. With m_bLookAtOnFire it only turns once to face the target and then drops it. A target
 * that dies, warps (unless warps are ignored) or outlasts m_fLostTime is dropped.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Missile Ctrl")]
public class TM_MissileCtrl : TM_Component
{
    //
    //  INSTANCE VARIABLES
    //

    protected TM_AnimatableUnit m_vTarget;

    [SerializeField]
    protected Transform         m_vAnimHost;    //  유저가 세팅할 수 있는 애니용 호스트
    /// <summary>
    /// Holds the host's pose from the previous frame; its largest scale component is the divisor
    /// for the per-frame particle rescale.
    /// </summary>
    [SerializeField]
    protected Transform         m_vFrameBUF;
    [SerializeField]
    protected Transform         m_vConverter;   //  씬에서 내려가는 트랜스폼이 월드위치라서 여기에 넣은것
    [SerializeField]
    protected Transform         m_vPursuer;     //  추격용 트랜스폼

    /// <summary>
    /// At zero or below, the lost countdown in CalcMissile never runs and the target is never timed
    /// out.
    /// </summary>
    [SerializeField]
    protected float             m_fLostTime;    //  적 Lost시간
    /// <summary>
    /// Flight time. CalcMissile divides the remaining time by it to get the blend ratio.
    /// </summary>
    [SerializeField]
    protected float             m_fHitTime;
    [SerializeField]
    protected float             m_fDelay;

    [SerializeField]
    protected bool              m_bIgnorePitch;
    [SerializeField]
    protected bool              m_bIgnoreWarp;
    [SerializeField]
    protected bool              m_bFireOnTargetPOS;
    [SerializeField]
    protected bool              m_bLookAtOnFire;
    [SerializeField]
    protected bool              m_bUseHitPoint = true;

    protected float             m_fCurLostTime;
    /// <summary>
    /// This default of 1 survives when m_bLookAtOnFire skips the copy in Awake, so the first
    /// UpdateMissile still calls CalcMissile to fire.
    /// </summary>
    protected float             m_fCurHitTime = 1f;
    protected float             m_fCurDelay;
    /// <summary>
    /// Set for one extra frame after the hit time runs out. During that frame CalcMissile uses a
    /// ratio of 0 and snaps onto the target.
    /// </summary>
    protected bool              m_bLastPursue;
    protected bool              m_bFired;
    protected Vector3           m_vFirePOS = Vector3.zero;

    //
    //  INSTANCE METHODS
    //

    public TM_AnimatableUnit    a_vTarget
    {
        get { return m_vTarget; }
        set { m_vTarget = value; }
    }

    //  INHERITED

    protected override void     Awake()
    {
        base.Awake();

        if (HasAnimHost())
        {
            transform.localScale    = m_vAnimHost.localScale;
            transform.position      = m_vAnimHost.position;
            transform.rotation      = m_vAnimHost.rotation;

            m_vFrameBUF.localScale  = m_vAnimHost.localScale;
            m_vFrameBUF.position    = m_vAnimHost.position;
            m_vFrameBUF.rotation    = m_vAnimHost.rotation;

            ResetParticleSCALEs(TM_Util.GetMAX(m_vAnimHost.localScale));
        }

        // With m_bLookAtOnFire the timers keep their defaults: no delay, no lost timeout and a hit
        // time of 1.
        if (!m_bLookAtOnFire)
        {
            m_fCurLostTime  = m_fLostTime;
            m_fCurDelay     = m_fDelay;
            m_fCurHitTime   = m_fHitTime;
        }
    }

    protected override void     LateUpdate()
    {
        base.LateUpdate();
        // True means the missile was steered this frame, so the host follow below is skipped.
        if (UpdateMissile())
        {
            return;
        }

        if (HasAnimHost())
        {
            float fScale = TM_Util.GetMAX(m_vFrameBUF.localScale);
            // Particles scale by the change since the last frame. A host largest scale of 3
            // against a buffered 2 gives 1.5, and a buffered 0 gives 0.
            ResetParticleSCALEs(fScale != 0 ? TM_Util.GetMAX(m_vAnimHost.localScale) / fScale : 0);

            // The host's world pose goes into the converter, and the converter's local pose is
            // copied onto the pursuer, which then places the missile.
            m_vConverter.position   = m_vAnimHost.position;
            m_vConverter.rotation   = m_vAnimHost.rotation;

            m_vPursuer.localPosition = m_vConverter.localPosition;
            m_vPursuer.localRotation = m_vConverter.localRotation;


            transform.localScale    = m_vAnimHost.localScale;
            transform.position      = m_vPursuer.position;
            transform.rotation      = m_vPursuer.rotation;
        
            m_vFrameBUF.localScale  = m_vAnimHost.localScale;
            m_vFrameBUF.position    = m_vAnimHost.position;
            m_vFrameBUF.rotation    = m_vAnimHost.rotation;
        }
    }

    //  NEW

    protected virtual void      CalcMissile()
    {
        if (HasAnimHost())
        {
            float fScale = TM_Util.GetMAX(m_vFrameBUF.localScale);
            ResetParticleSCALEs(fScale != 0 ? TM_Util.GetMAX(m_vAnimHost.localScale) / fScale : 0);

            transform.localScale = m_vAnimHost.localScale;
            transform.position = m_vAnimHost.position;
            transform.rotation = m_vAnimHost.rotation;

            m_vFrameBUF.localScale = m_vAnimHost.localScale;
            m_vFrameBUF.position = m_vAnimHost.position;
            m_vFrameBUF.rotation = m_vAnimHost.rotation;
        }

        Vector3 vTargetPOS = m_bUseHitPoint ? m_vTarget.GetHitPoint() : m_vTarget.transform.position;
        Vector3 vDirection = vTargetPOS - transform.position;
        if (!m_bFired)
        {
            m_vFirePOS = transform.position;
            m_bFired = true;

            // Look-at-on-fire turns only once. Zeroing the hit time and clearing the target makes
            // later UpdateMissile calls return false.
            if (m_bLookAtOnFire)
            {
                if (m_bIgnorePitch)
                {
                    vDirection.y = 0;
                }
                if (vDirection.sqrMagnitude > 0)
                {
                    transform.rotation = Quaternion.LookRotation(vDirection);
                }

                m_fCurHitTime = 0;
                m_vTarget = null;
                return;
            }
        }

        if (vDirection.sqrMagnitude > 0)
        {
            // The ratio is remaining time over total: 1 keeps the current pose and 0 lands on the
            // target. With m_fHitTime 1 and 0.25 left, the anchor sits 75% of the way from the
            // fire point to the target, and the missile covers 75% of its gap to that anchor.
            float fRatio = m_bFireOnTargetPOS || m_bLastPursue ? 0f : m_fCurHitTime / m_fHitTime;
            if (m_bIgnorePitch)
            {
                Vector3 vDegree = vDirection;
                vDegree.y = 0;
                if(vDegree.sqrMagnitude > 0)
                {
                    transform.rotation = Quaternion.Slerp(Quaternion.LookRotation(vDegree), transform.rotation, fRatio);
                }
            }
            else
            {
                transform.rotation = Quaternion.Slerp(Quaternion.LookRotation(vDirection), transform.rotation, fRatio);
            }

            // Adding transform.position back rebuilds the target point before blending toward the
            // fire point.
            vDirection = Vector3.Lerp(vDirection + transform.position, m_vFirePOS, fRatio);
            transform.position = Vector3.Lerp(vDirection, transform.position, fRatio);

            if (!m_bLastPursue)
            {
                m_fCurHitTime -= Time.deltaTime;
            }
        }
        else
        {
            // The missile already sits on the target, so homing ends.
            m_fCurHitTime = 0;
        }

        if (m_fCurLostTime > 0)
        {
            // The final tick ends at zero instead of going negative and drops the target.
            if (m_fCurLostTime <= Time.deltaTime)
            {
                m_fCurLostTime = 0;
                m_vTarget = null;
            }
            else
            {
                m_fCurLostTime -= Time.deltaTime;
            }
        }
    }

    protected virtual bool      UpdateMissile()
    {
        if (m_vTarget == null)
        {
            return false;
        }

        // The target is dropped and the method returns false, so from then on LateUpdate follows
        // the host.
        if (m_vTarget.IsDead() || (!m_bIgnoreWarp && m_vTarget.a_bIsWarped))
        {
            m_vTarget = null;
            return false;
        }

        // While the delay lasts, this returns false so the host follow keeps running.
        if(m_fCurDelay > Time.deltaTime)
        {
            m_fCurDelay -= Time.deltaTime;
            return false;
        }
        m_fCurDelay = 0;

        if (m_fCurHitTime > 0 || m_bLastPursue)
        {
            CalcMissile();
            // The frame whose hit time falls to 0 or below sets m_bLastPursue. The next call runs
            // CalcMissile once more at ratio 0 and then clears it.
            if (m_bLastPursue)
            {
                m_bLastPursue = false;
                m_fCurHitTime = 0;
            }
            else if (m_fCurHitTime <= 0)
            {
                m_bLastPursue = true;
                m_fCurHitTime = 0;
            }
            return true;
        }
        
        m_fCurHitTime = 0;
        return false;
    }

    protected virtual bool      HasAnimHost()
    {
        // All four transforms are required, and m_bLookAtOnFire turns host following off entirely.
        return !m_bLookAtOnFire && m_vAnimHost != null && m_vFrameBUF != null && m_vConverter != null && m_vPursuer != null;
    }
}
