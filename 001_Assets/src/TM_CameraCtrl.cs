/// <summary>
/// Moves a camera each frame toward a point computed around a target unit, and keeps the camera
/// aimed at that unit. LateUpdate picks a blend factor and lerps from the current position to
/// GetCamPOS. The factor comes either from a warp timer, which ResetTYPE, ResetCenter or
/// SetWarpTIME start, or from a per-frame follow fraction. GetCamPOS places the camera at the
/// target's camera point minus a distance vector rotated by pitch and yaw. In the centered type,
/// the yaw faces from the target toward a center unit and the pitch bends with their horizontal
/// distance. Awake deactivates the object and SetCamTarget activates it again, so m_vTarget must be
/// set before Start reads it.
/// </summary>
[UnityEngine.AddComponentMenu("TMComponent/Camera Ctrl")]
public class TM_CameraCtrl : TM_Component {
    /*========================================================================*/
    [UnityEngine.SerializeField] protected UnityEngine.AudioListener m_vAudioListener;

    [UnityEngine.SerializeField] protected TM_CamTYPE m_eCamTYPE;
    /// <summary>
    /// Maps the frame's blend fraction to the lerp factor used in LateUpdate; by default it rises
    /// from 0 at 0 to 1 at 1.
    /// </summary>
    [UnityEngine.SerializeField] protected UnityEngine.AnimationCurve m_vFollow = new UnityEngine.AnimationCurve(
        new UnityEngine.Keyframe(0f, 0f, 0f, 1f), new UnityEngine.Keyframe(1f, 1f, 1f, 0f));
    /// <summary>
    /// Sets how much the base pitch changes with the normalized horizontal distance; the default
    /// keys give plus 0.3 times the base pitch at zero distance and minus 0.3 times at full length.
    /// </summary>
    [UnityEngine.SerializeField] protected UnityEngine.AnimationCurve m_vPitch = new UnityEngine.AnimationCurve(
        new UnityEngine.Keyframe(0f, 0.3f, 1f, 0f), new UnityEngine.Keyframe(1f, -0.3f, 0f, 1f));

    [UnityEngine.SerializeField] protected TM_UnitBase m_vTarget;
    [UnityEngine.SerializeField] protected TM_UnitBase m_vCenter;

    /// <summary>
    /// Horizontal span, counted beyond m_fPitchStart, over which the pitch curve input runs from 0
    /// to 1; zero or less turns the pitch adjustment off.
    /// </summary>
    [UnityEngine.SerializeField] protected float m_fPitchLength;
    [UnityEngine.SerializeField] protected float m_fPitchStart;
    [UnityEngine.SerializeField] protected float m_fFollowTime;
    [UnityEngine.SerializeField] protected float m_fCenterDIR;
    /// <summary>
    /// Length in seconds of a warp blend; m_fWarpTIME counts it down.
    /// </summary>
    [UnityEngine.SerializeField] protected float m_fWarpTime;
    [UnityEngine.SerializeField] protected float m_fDistance;

    /// <summary>
    /// Passed to ResetDIR when the type changes, so that leaving the centered type can keep its
    /// current heading.
    /// </summary>
    [UnityEngine.SerializeField] protected bool m_bKeepDIR;
    /*------------------------------------------------------------------------*/
    protected UnityEngine.Vector3 m_vROT = UnityEngine.Vector3.zero;
    /// <summary>
    /// Extra pitch added on top of m_vROT.x in both placement branches.
    /// </summary>
    protected float m_fBasePitch = 0.0f;

    /*------------------------------------------------------------------------*/
    protected bool m_bIgnoreFollow;
    /// <summary>
    /// Remaining warp seconds; while this is above zero, LateUpdate ignores the follow settings.
    /// </summary>
    protected float m_fWarpTIME;
    /// <summary>
    /// Yaw used by every type except centered.
    /// </summary>
    protected float m_fDIR;

    /*------------------------------------------------------------------------*/
    public TM_UnitBase a_vTarget { get { return m_vTarget; } set { SetCamTarget(value); } }

    /*------------------------------------------------------------------------*/
    public float a_fDistance { get { return m_fDistance; } set { m_fDistance = value; } }

    public float a_fCenterDIR { get { return m_fCenterDIR; } set { m_fCenterDIR = value; } }
    public float a_fFollowTime { get { return m_fFollowTime; } set { m_fFollowTime = value; } }
    public float a_fWarpTime { get { return m_fWarpTime; } set { m_fWarpTime = value; } }
    public float a_fBasePitch { get { return m_fBasePitch; } set { m_fBasePitch = value; } }
    public bool a_bIgnoreFollow { get { return m_bIgnoreFollow; } set { m_bIgnoreFollow = value; } }
    /*------------------------------------------------------------------------*/
    public TM_UnitType a_eCenterTYPE { get { return (m_vCenter == null) ? TM_UnitType.None : m_vCenter.a_eUnitTYPE; } }
    public TM_CamTYPE a_eCamTYPE { get { return m_eCamTYPE; } }
    /// <summary>
    /// Falls back to zero when no center is set, so centered placement then faces the world origin.
    /// </summary>
    public UnityEngine.Vector3 a_vCenterPOS { get { return (m_vCenter == null) ? UnityEngine.Vector3.zero : m_vCenter.transform.position; } }
    public long a_lCenterID { get { return (m_vCenter == null) ? 0L : m_vCenter.a_lUnitID; } }
    public float a_fDIR { get { return m_fDIR; } }
    /*========================================================================*/
    protected override void Awake() {
        base.Awake();

        // The initial rotation supplies the default pitch (x) and yaw (y) until InitCamera
        // overwrites them.
        m_vROT = base.transform.eulerAngles;
        ResetDIR(false);

        gameObject.SetActive(false);
    }

    protected override void Start() {
        base.Start();

        // Snaps to the computed spot on first activation, so the first frame does not lerp from
        // the scene position.
        transform.position = GetCamPOS(m_eCamTYPE);
    }

    protected override void LateUpdate() {
        base.LateUpdate();

        if (m_vTarget == null)
            return;

        float fPercent;
        // The warp fraction rises as the timer falls: with m_fWarpTime 2 and 1.5 s left, 1 - 1.5/2
        // = 0.25. The follow fraction is frame time over follow time, e.g. 0.02/0.5 = 0.04.
        if (0 < m_fWarpTIME) { fPercent = 1.0f - (m_fWarpTIME / m_fWarpTime); m_fWarpTIME -= UnityEngine.Time.deltaTime; }
        else if (m_bIgnoreFollow) { fPercent = 1.0f; }
        else if (0 < m_fFollowTime) { fPercent = (UnityEngine.Time.deltaTime / m_fFollowTime); }
        else { fPercent = 1.0f; }

        if (m_vAudioListener != null && m_vTarget != null)
            m_vAudioListener.gameObject.transform.position = m_vTarget.a_vCamTarget;
        
        // Because the lerp starts from the current position each frame, a fixed fraction closes
        // part of the remaining gap, and the approach slows as that gap shrinks.
        transform.position = UnityEngine.Vector3.Lerp(transform.position, GetCamPOS(m_eCamTYPE), m_vFollow.Evaluate(fPercent));
        transform.LookAt(m_vTarget.a_vCamTarget);
    }

    /*------------------------------------------------------------------------*/
    protected virtual UnityEngine.Vector3 GetCamPOS(TM_CamTYPE eCamTYPE) {
        // The rotated offset is subtracted at the end, so the camera sits this far back from the
        // target point.
        UnityEngine.Vector3 vOffset = m_fDistance * UnityEngine.Vector3.forward;
        switch (eCamTYPE) {
            case TM_CamTYPE.centered: {
                    // Flattened to the horizontal plane so that the yaw and pitch below depend
                    // only on ground positions.
                    UnityEngine.Vector3 vDIR = a_vCenterPOS - m_vTarget.transform.position;

                    float fPITCH = 0.0f;
                    vDIR.y = 0;

                    if (0 < m_fPitchLength) {
                        float fLENGTH = vDIR.magnitude;
                        // Example: with start 2 and length 10, a horizontal gap of 7 gives
                        // (7-2)/10 = 0.5; gaps under 2 give 0 and gaps over 12 give 1.
                        if (0.0f < m_fPitchStart) { fLENGTH -= m_fPitchStart; }
                        if (fLENGTH < 0.0f) { fLENGTH = 0.0f; }
                        else {
                            if (m_fPitchLength < fLENGTH) { fLENGTH = 1.0f; }
                            else { fLENGTH /= m_fPitchLength; }
                        }

                        // The change is a fraction of m_vROT.x, so a zero base pitch gets no
                        // distance adjustment.
                        fPITCH = m_vROT.x * m_vPitch.Evaluate(fLENGTH);
                    }

                    // The yaw points from the target toward the center, plus m_fCenterDIR; with
                    // zero offset, the camera sits on the far side of the target from the center.
                    vOffset = UnityEngine.Quaternion.Euler(
                        (m_fBasePitch) + (m_vROT.x + fPITCH),
                        UnityEngine.Quaternion.FromToRotation(UnityEngine.Vector3.forward, vDIR).eulerAngles.y + m_fCenterDIR,
                        0.0f) * vOffset;
                }
                break;

            // Other types use the stored yaw m_fDIR and the base pitch, with no distance term.
            default: {
                    vOffset = UnityEngine.Quaternion.Euler(
                        (m_fBasePitch) + (m_vROT.x),
                        m_fDIR,
                        0.0f) * vOffset;
                }
                break;
        }

        return m_vTarget.a_vCamTarget - vOffset;
    }

    protected virtual void ResetDIR(bool bKeepDIR) {
        switch (m_eCamTYPE) {
            case TM_CamTYPE.centered: {
                    // With bKeepDIR, takes the yaw from the current centered spot toward the
                    // target, so the next type continues from that heading instead of m_vROT.y.
                    m_fDIR = (!bKeepDIR) ? m_vROT.y
                        : UnityEngine.Quaternion.LookRotation(m_vTarget.a_vCamTarget - GetCamPOS(TM_CamTYPE.centered)).eulerAngles.y;
                }
                break;
        }
    }

    /*------------------------------------------------------------------------*/
    public virtual void InitCamera(TM_CamTYPE eCamTYPE, TM_UnitBase vCenter, float fPitch, float fYaw, float fCenterDIR) {
        // Sets state directly with no warp; m_fDIR also takes the yaw, so the other types start
        // from it.
        m_eCamTYPE = eCamTYPE;
        m_vCenter = vCenter;

        m_vROT.x = fPitch;
        m_vROT.y = fYaw;
        m_fCenterDIR = fCenterDIR;
        m_fDIR = fYaw;
    }

    public virtual void ResetTYPE(TM_CamTYPE eCamTYPE) {
        if (m_eCamTYPE == eCamTYPE)
            return;

        // Starts a blend so the camera glides to the new type's position.
        m_fWarpTIME = m_fWarpTime;
        // Runs before m_eCamTYPE changes so that ResetDIR still sees the old type; only leaving
        // the centered type updates m_fDIR.
        ResetDIR(m_bKeepDIR);
        m_eCamTYPE = eCamTYPE;
    }

    public virtual void ResetCenter(TM_UnitBase vCenter) {
        if (m_vCenter == vCenter)
            return;

        switch (m_eCamTYPE) {
            // Only the centered type positions the camera by the center, so other types switch
            // center without a blend.
            case TM_CamTYPE.centered: { m_fWarpTIME = m_fWarpTime; } break;
        }

        m_vCenter = vCenter;
    }

    public virtual void ResetKeepDIR(bool bKeepDIR) {
        m_bKeepDIR = bKeepDIR;
    }

    public virtual void EnableKeepDIR() { ResetKeepDIR(true); }
    public virtual void DisableKeepDIR() { ResetKeepDIR(false); }
    public virtual void ToCenteredTYPE() { ResetTYPE(TM_CamTYPE.centered); }
    public virtual void ToFreeTYPE() { ResetTYPE(TM_CamTYPE.quaterview); }
    /// <summary>
    /// The a_vTarget setter also comes through here, and activating the object lets Start and
    /// LateUpdate run.
    /// </summary>
    public virtual void SetCamTarget(TM_UnitBase vTarget) {
        if( !gameObject.activeSelf)
            gameObject.SetActive(true);

        m_vTarget = vTarget;
    }
    public void SetWarpTIME() { m_fWarpTIME = m_fWarpTime; }
}
