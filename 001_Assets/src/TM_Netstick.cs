/*
 * Bridges joystick input and the network for one unit. For the local player, OnUPDATE and
 * OnLateUPDATE let the joystick update, then, with networking on and commands enabled, compare the
 * current camera and joystick state with the last CC_JOYCMD sent, broadcasting a refreshed one to
 * the game-room session only if something changed. For other players, OnCC_JOYCMD stores the
 * received buttons, camera mode, center unit and directions, and GetTouched, GetDIR and GetMoveDIR
 * read those fields whenever no joystick is attached. Facing is kept as one of 72 steps of 5
 * degrees relative to the camera.
 */
using SimpleJSON;
using M4NetCommon;
using UnityEngine;

//!-- UI JOYSTICK DATA[NET BROAD_CASTING] --!
//!-- CAMERA TYPE --!
public enum TM_CamTYPE { quaterview, centered, }
//!-- NET JOYSTICK_CTRL --!
public class TM_Netstick
{
    protected bool m_bEnableCMD;
    protected TM_JoystickCtrl m_vJoystickCtrl;
    protected TM_CameraCtrl m_vCameraCtrl;
    protected TM_UnitBase m_vCenter;
    protected TM_CamTYPE m_eCamTYPE;
    protected float m_fCenterDIR;
    protected float m_fCamDIR;
    protected bool m_bUseNET;
    protected int m_iDIR;

    /// <summary>
    /// 72 steps of 360 / 72 = 5 degrees each; CalcLocalDIR and GetDIR both quantise with this step.
    /// </summary>
    public const int m_iDirectionCount = 72;
    /// <summary>
    /// Doubles as the last snapshot sent, which CheckCMD compares against to decide whether
    /// anything changed.
    /// </summary>
    protected CC_JOYCMD m_vJOYCMD = new CC_JOYCMD();
    //!-- KEY NAME --!
    protected static readonly string[] m_vKeyNames =
    { 
        "Attack",
        "Skill1",
        "Skill2",
        "Skill3",
        "Skill4",
        "Craze",
        "Dodge",
    };
    /// <summary>
    /// Button states received from the network, read by GetTouched when no joystick is attached.
    /// </summary>
    protected bool[] m_vCMDs = new bool[(int)TM_JoyCMD.Dodge + 1];
    /// <summary>
    /// Stays -1 until a network command arrives, and GetMoveDIR returns it when there is no
    /// joystick.
    /// </summary>
    protected int m_iMoveDIR = -1;
    public TM_Netstick() { }
	//!-- POST COMMAND CHECK --!
	protected virtual void UpdateCMD(TM_UnitBase vUNIT)
	{
        // Only reached from OnUPDATE and OnLateUPDATE, which return early without a joystick, so
        // CheckCMD and the send reached through here always have one attached.
        if(m_vCameraCtrl == null || vUNIT == null)
            return;
        if(m_bEnableCMD == false)
            return;
        if(CheckCMD() == false)
            return;
        SendCC_JOYCMD(vUNIT);
    }
    protected virtual bool CheckCMD()
    {
        // Always false while networking is off, so nothing is sent offline. Button entries missing
        // from the last sent list count as not pressed, so on the first check any held button
        // triggers a send.
        if(UseNET() == true)
        {
            // CHECK PAD DIR / CAMERA DIR / CENTER_DIR
            if(m_vJOYCMD.m_btCenterTYPE != (byte)m_vCameraCtrl.a_eCenterTYPE ||
               m_vJOYCMD.m_btCamTYPE != (byte)m_vCameraCtrl.a_eCamTYPE ||
               m_vJOYCMD.m_fCenterDIR != m_vCameraCtrl.a_fCenterDIR ||
               m_vJOYCMD.m_lCenterID != m_vCameraCtrl.a_lCenterID ||
               m_vJOYCMD.m_fCamDIR != m_vCameraCtrl.a_fDIR ||
               m_vJOYCMD.m_iLocalDIR != m_vJoystickCtrl.a_iLocalDIR ||
               m_vJOYCMD.m_iMoveDIR != m_vJoystickCtrl.a_iDIR)
                return true;
            for(int i = (int)TM_JoyCMD.Attack; i <= (int)TM_JoyCMD.Dodge; ++i)
            {
                bool bPress = (i < m_vJOYCMD.m_vCMDs.Count ? m_vJOYCMD.m_vCMDs[i] : false);
                if(m_vJoystickCtrl.GetTouched(m_vKeyNames[i]) != bPress)
                    return true;
            }
        }
        return false;
    }
    protected virtual int CalcLocalDIR(Quaternion vDIR, Vector3 vPOS)
    {
        int iLocalDIR;
        // The camera controller's values are used when present; otherwise the values last received
        // over the network.
        TM_CamTYPE eCamTYPE = (m_vCameraCtrl == null ? m_eCamTYPE : m_vCameraCtrl.a_eCamTYPE);
        if(eCamTYPE == TM_CamTYPE.centered)
        {
            vPOS = (m_vCameraCtrl != null ? m_vCameraCtrl.a_vCenterPOS : (m_vCenter == null ? Vector3.zero : m_vCenter.transform.position)) - vPOS;
            // Subtracts the bearing from the position toward the center (Atan2 converted to
            // degrees by 180/π) and the center direction from the facing yaw, so the result is
            // relative to the line toward the center.
            float fCenteredDIR = vDIR.eulerAngles.y - 57.29578f * Mathf.Atan2(vPOS.x, vPOS.z) - (m_vCameraCtrl != null ? m_vCameraCtrl.a_fCenterDIR : m_fCenterDIR);
            while(fCenteredDIR < 0.0f)
                fCenteredDIR += 360.0f;
            // Rounds to the nearest 5-degree step: 357.6 degrees gives 71.52 + 0.5, truncated to
            // 72, and the modulo wraps it to 0. Only negative angles are wrapped first; larger
            // ones rely on the modulo.
            iLocalDIR = (int)(72 * fCenteredDIR / 360 + 0.5f) % m_iDirectionCount;
                return iLocalDIR;
        }
        else
        {
            // In quarter view the facing is measured against camera direction plus center
            // direction, e.g. yaw 100 with camera 30 and center 0 gives 70 degrees, step 14.
            float fQuaterDIR = vDIR.eulerAngles.y - (m_vCameraCtrl != null ? m_vCameraCtrl.a_fDIR + m_vCameraCtrl.a_fCenterDIR : m_fCamDIR + m_fCenterDIR);
            while(fQuaterDIR < 0.0f)
                fQuaterDIR += 360.0f;
            iLocalDIR = (int)(72 * fQuaterDIR / 360 + 0.5f) % m_iDirectionCount;
                return iLocalDIR;
        }
    }
    public virtual void SendCC_JOYCMD(TM_UnitBase vUNIT)
    {
        // When the session is missing or not ready the snapshot is left untouched, so CheckCMD
        // keeps seeing the change and the send is retried on the next update.
        TM_Session vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(GROUP_TYPE.GAME_ROOM);
        if(vSession == null || vSession.a_bReady != true)
            return;
        m_vJOYCMD.m_btCenterTYPE = (byte)m_vCameraCtrl.a_eCenterTYPE;
        m_vJOYCMD.m_btCamTYPE = (byte)m_vCameraCtrl.a_eCamTYPE;
        m_vJOYCMD.m_lCenterID = m_vCameraCtrl.a_lCenterID;
        m_vJOYCMD.m_fCenterDIR = m_vCameraCtrl.a_fCenterDIR;
        m_vJOYCMD.m_fCamDIR = m_vCameraCtrl.a_fDIR;
        m_vJOYCMD.m_iLocalDIR = m_vJoystickCtrl.a_iLocalDIR;
        m_vJOYCMD.m_iMoveDIR = m_vJoystickCtrl.a_iDIR;
        // Pads the list so every TM_JoyCMD value up to Dodge is a valid index.
        while(m_vJOYCMD.m_vCMDs.Count < (int)TM_JoyCMD.Dodge + 1)
            m_vJOYCMD.m_vCMDs.Add(false);
        for(int i = (int)TM_JoyCMD.Attack; i <= (int)TM_JoyCMD.Dodge; ++i)
            m_vJOYCMD.m_vCMDs[i] = m_vJoystickCtrl.GetTouched(m_vKeyNames[i]);
        m_vJOYCMD.m_fPosX = vUNIT.transform.position.x;
        m_vJOYCMD.m_fPosY = vUNIT.transform.position.y;
        m_vJOYCMD.m_fPosZ = vUNIT.transform.position.z;
        m_vJOYCMD.m_btUnitTYPE = (byte)vUNIT.a_eUnitTYPE;
        m_vJOYCMD.m_lUnitID = vUNIT.a_lUnitID;
        vSession.SendCS_BROADCASTING(0, m_vJOYCMD);
    }
    public virtual void SendCC_RUN_TO(TM_AnimatableUnit vUNIT, TM_AnimatableUnit vGOAL)
    {
        if(vUNIT == null || vGOAL == null)
            return;
        TM_Session vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(GROUP_TYPE.GAME_ROOM);
        if(vSession == null || vSession.a_bReady != true)
            return;
        CC_RUN_TO vMSG = new CC_RUN_TO();
        vMSG.m_btUnitType = (byte)vUNIT.a_eUnitTYPE;
        vMSG.m_btGoalType = (byte)vGOAL.a_eUnitTYPE;
        vMSG.m_lUnitID = vUNIT.a_lUnitID;
        vMSG.m_lGoalID = vGOAL.a_lUnitID;
        vMSG.m_fPosX = vUNIT.transform.position.x;
        vMSG.m_fPosY = vUNIT.transform.position.y;
        vMSG.m_fPosZ = vUNIT.transform.position.z;
        vSession.SendCS_BROADCASTING(0, vMSG);
        // The unit is marked as running only after the broadcast call.
        vUNIT.a_bRunTO = true;
    }
    public virtual void OnCC_JOYCMD(TM_UIBaseMMO vHostUI, CC_JOYCMD vMSG)
    {
        // A Dodge already latched stays set even if the message reports it released, until
        // ResetTouched(Dodge) clears it; all other buttons take the message's value, with missing
        // entries as false.
        bool bDodge = m_vCMDs[(int)TM_JoyCMD.Dodge];
        for(int i = (int)TM_JoyCMD.Attack; i <= (int)TM_JoyCMD.Dodge; ++i)
            m_vCMDs[i] = (i < vMSG.m_vCMDs.Count ? vMSG.m_vCMDs[i] : false);
        if(bDodge == true)
            m_vCMDs[(int)TM_JoyCMD.Dodge] = bDodge;
        // CAMERA, DIR
        switch((TM_CamTYPE)vMSG.m_btCamTYPE)
        {
        case TM_CamTYPE.quaterview:
            m_vCenter = null;
            break;
        // The center unit is looked up again only when the received ID or unit type differs from
        // the cached one; an ID of 0 or below clears it.
        case TM_CamTYPE.centered:
            // [TARGET NULL]
            if(vMSG.m_lCenterID <= 0)
                m_vCenter = null;
            else if(m_vCenter == null || vMSG.m_lCenterID != m_vCenter.a_lUnitID || vMSG.m_btCenterTYPE != (byte)m_vCenter.a_eUnitTYPE)
                m_vCenter = vHostUI.FindUNIT<TM_UnitBase>((TM_UnitType)vMSG.m_btCenterTYPE, vMSG.m_lCenterID);
            break;
        default:
            m_vCenter = null;
            break;
            }
        m_eCamTYPE = (TM_CamTYPE)vMSG.m_btCamTYPE;
        m_iMoveDIR = vMSG.m_iMoveDIR;
        m_iDIR = vMSG.m_iLocalDIR;
        m_fCenterDIR = vMSG.m_fCenterDIR;
        m_fCamDIR = vMSG.m_fCamDIR;
    }
    public virtual void OnUPDATE(TM_UIBaseEx vHostUI, TM_UnitBase vUNIT)
	{
        if(m_vJoystickCtrl == null)
            return;
        m_vJoystickCtrl.OnUPDATE(vHostUI, vUNIT);
        UpdateCMD(vUNIT);
	}
	public virtual void OnLateUPDATE(TM_UnitBase vUNIT)
	{
        if(m_vJoystickCtrl == null)
            return;
        m_vJoystickCtrl.OnLateUPDATE();
        UpdateCMD(vUNIT);
	}
	public virtual void ResetUseNET(bool bUseNET) { m_bUseNET = bUseNET; }
    //!-- [NET] NET ENABLE --!
    public virtual bool CanUseNET() { return (UseNET() == true && TM_ResMGR.a_inst.a_vNetworkCtrl.CanUSE(GROUP_TYPE.GAME_ROOM) == true ? true : false); }
    /// <summary>
    /// False when the game is offline or networking was switched off through ResetUseNET.
    /// </summary>
    public virtual bool UseNET() { return (TM_ResMGR.a_inst.a_bOFFLINE == true || m_bUseNET == false ? false : true); }
    public virtual bool CanUSE() { return (m_vJoystickCtrl != null || UseNET() == true ? true : false); }
    /// <summary>
    /// Out-of-range commands read as false; with a joystick its key state is used, otherwise the
    /// received network state.
    /// </summary>
    public virtual bool GetTouched(TM_JoyCMD eCMD) { return ((int)eCMD < m_vKeyNames.Length ? (m_vJoystickCtrl == null ? m_vCMDs[(int)eCMD] : m_vJoystickCtrl.GetTouched(m_vKeyNames[(int)eCMD])) : false); }
    /// <summary>
    /// Inverse of CalcLocalDIR: yaw = step × 5 + base angle, where the base is camera plus center
    /// direction in quarter view, or center direction plus the bearing toward the center unit when
    /// centered. Step 14 with base 30 gives 100 degrees.
    /// </summary>
    public virtual Quaternion GetDIR(Vector3 vPOS)
    {
        float fDegree;
        int iLocalDIR;
        TM_CamTYPE eCamTYPE = (m_vCameraCtrl == null ? m_eCamTYPE : m_vCameraCtrl.a_eCamTYPE);
        if(eCamTYPE == TM_CamTYPE.centered)
        {
            if(m_vJoystickCtrl != null && m_vCameraCtrl != null)
            {
                vPOS = m_vCameraCtrl.a_vCenterPOS - vPOS;
                iLocalDIR = m_vJoystickCtrl.a_iLocalDIR;
                fDegree = m_vCameraCtrl.a_fCenterDIR;
            }
            else
            {
                vPOS = (m_vCenter == null ? Vector3.zero : m_vCenter.transform.position) - vPOS;
                fDegree = m_fCenterDIR;
                iLocalDIR = m_iDIR;
            }
            fDegree += 57.29578f * Mathf.Atan2(vPOS.x, vPOS.z);
        }
        else
        {
            if(m_vJoystickCtrl != null && m_vCameraCtrl != null)
            {
                fDegree = m_vCameraCtrl.a_fDIR + m_vCameraCtrl.a_fCenterDIR;
                iLocalDIR = m_vJoystickCtrl.a_iLocalDIR;
            }
            else
            {
                fDegree = m_fCamDIR + m_fCenterDIR;
                iLocalDIR = m_iDIR;
            }
        }
			return Quaternion.AngleAxis(iLocalDIR * 360.0f / 72.0f + fDegree, Vector3.up);
		}
    public virtual int GetMoveDIR() { return (m_vJoystickCtrl == null ? m_iMoveDIR : m_vJoystickCtrl.a_iDIR); }
	/// <summary>
	/// Unlike ResetDIR, leaves the snapshot's local direction alone, so the next update sees a
	/// difference and broadcasts it when networking is on.
	/// </summary>
	public virtual void InitDIR(Quaternion vDIR, Vector3 vPOS) 
	{
        m_iDIR = CalcLocalDIR(vDIR, vPOS);
        if(m_vJoystickCtrl == null)
            return;
        m_vJoystickCtrl.a_iLocalDIR = m_iDIR;
    }
	public virtual void ResetDIR(Quaternion vDIR, Vector3 vPOS) 
    { 
        m_iDIR = CalcLocalDIR(vDIR, vPOS);
        if(m_vJoystickCtrl == null)
            return;
        m_vJoystickCtrl.a_iLocalDIR = m_iDIR;
        // Updating the snapshot too means this direction change alone does not trigger a
        // broadcast.
        m_vJOYCMD.m_iLocalDIR = m_iDIR;
    }
    public virtual void ReleaseALL() 
    {
        if(m_vJoystickCtrl == null)
            return;
        m_vJoystickCtrl.ReleaseALL();
    }
    public virtual void ReleaseDIR() 
    {
        if(m_vJoystickCtrl == null)
            return;
        m_vJoystickCtrl.ReleaseDIR();
    }
    public virtual void ResetTouched(TM_JoyCMD eCMD) 
    {
        // Dodge clears the latched network flag even without a joystick; the joystick key is reset
        // afterwards if one is attached.
        switch(eCMD)
        {
        case TM_JoyCMD.Dodge:
            m_vCMDs[(int)eCMD] = false;
            break;
        }
        if((int)eCMD >= m_vKeyNames.Length || m_vJoystickCtrl == null)
            return;
        m_vJoystickCtrl.ResetTouched(m_vKeyNames[(int)eCMD]);
    }
    public virtual void ResetCamera(TM_CameraCtrl vCamera) { m_vCameraCtrl = vCamera; }
    public virtual void ResetSKILL(TM_SkillSLOT eIndex, TM_CharSkillBase vSKILL, bool isTutorialStage)
    {
        if(m_vJoystickCtrl == null)
            return;
        if(vSKILL != null)
            vSKILL.a_UseTutorial = isTutorialStage;
        m_vJoystickCtrl.ResetSKILL(eIndex, vSKILL);
    }

    public void ResetTutorialPad(TM_TutorialStageType eType, TM_SkillSLOT eIndex, TM_CharSkillBase vSKILL)
    {
        if (m_vJoystickCtrl == null)
            return;
        m_vJoystickCtrl.ResetPad(eType, eIndex, vSKILL);
    }

    public virtual void ResetJoystickCtrl(TM_JoystickCtrl vCtrl) { m_vJoystickCtrl = vCtrl; }
    public virtual void EnableJoystickCtrl(bool bEnable)
    {
        if(m_vJoystickCtrl == null)
            return;
        m_vJoystickCtrl.EnableJoystickCtrl(bEnable);
    }
    public virtual void ResetJoystickVisible(bool bVisible)
    {
        if(m_vJoystickCtrl == null)
            return;
        m_vJoystickCtrl.ResetVisible(bVisible);
    }
    public virtual void RunTO(TM_AnimatableUnit vUNIT, TM_AnimatableUnit vGOAL)
    {
        if(vUNIT == null || vGOAL == null)
            return;
        // With networking on, the run is only broadcast here rather than started on the unit;
        // offline the unit runs at once.
        if(UseNET() == true)
            SendCC_RUN_TO(vUNIT, vGOAL);
        else
            vUNIT.RunTO(vGOAL);
    }
    public bool a_bEnableCMD { get { return m_bEnableCMD; } set { m_bEnableCMD = value; } }
    public TM_JoystickCtrl a_vJoystickCtrl { get { return m_vJoystickCtrl; } }
}
