using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 좌우 방향 전환만을 사용하던 예전 버전들과 달리, 
/// 4가지의 방향을 사용하는 경우에 정확하게 방향을 잡기위해
/// 각도에 대한 DIR을 따로 확장하여 사용하도록 처리한 버전
/// ui_joy_direction 컴포넌트와 항상 같은 gameobject 레벨에 있어야 함.
/// </summary>
[AddComponentMenu("TMComponent/Joystick Ctrl")]
public class TM_JoystickCtrl : TM_SimpleComp
{
    [SerializeField] protected TM_JoyButtonCtrl[] m_vButton = null;
    [SerializeField] protected Collider2D m_vCollider = null;
    [SerializeField] protected GameObject m_vButtonBase = null;

    [SerializeField] protected GameObject m_vJoystick = null;
    [SerializeField] protected Transform m_vHead = null;
    [SerializeField] protected GameObject[] m_vJoyPads = null;
    [SerializeField] protected GameObject m_vJoystickFX = null;

    // 주인공의 방향을 바꾸기 위해 사용하는 수치
    protected int m_iLocalDIR = 0;

    /// <summary> 조이스틱의 위치를 고정해서 사용하는지 유무 </summary>
    protected bool m_bFixedType = false;

    /// <summary> 방향값이 없음을 의미하는 DIR값 </summary>
    public const int m_iDirectionNone = -1;

    /// <summary> 방향 지시값 감도(너무 낮으면 반응이 좋지만 즉답하기 어려워지고, 너무 높으면 즉답하기 좋지만 방향전환까지 시간이 훅 지남) </summary>
    [SerializeField] protected float m_fSensitivity = 5f;
    /// <summary> 조이스틱의 최대 작동 범위(너무 좁으면 방향전환에 버그가 생기고, 너무 넓어지면 조이스틱의 유격이 너무 커짐.) </summary>
    [SerializeField] protected float m_fBound = 25f;

    /// <summary> 조이스틱에서 사용하는 방향의 갯수(이와 관련된 수치는 360/m_iDirectionCount임.)  </summary>
    [SerializeField] protected int m_iDirectionCount = 16;
    /// <summary> 모바일(조이패드 타입)인 경우에 조이패드가 바뀌거나 고정될 때 돌아갈 조이스틱의 기본 위치 </summary>
    [SerializeField] protected Vector3 m_vStickDefaultPos = Vector3.zero;



    /// key -> button 매칭 테이블
    protected Dictionary<string, TM_JoyButtonCtrl> m_dicButton = new Dictionary<string, TM_JoyButtonCtrl>();
    /// 로컬 공간에서의 포지션
    protected Vector2 m_vLocalPOS = Vector2.zero;

    /// <summary> 조이스틱 DIR 값 </summary>
    protected int m_iJoystickDIR = m_iDirectionNone;
    /// <summary> 키보드 DIR 값 </summary>
    protected int m_iKeyDIR = m_iDirectionNone;
    public int a_iLocalDIR
    {
        get { return m_iLocalDIR; }
        // The value is stored only while neither joystick nor keyboard gives a direction;
        // otherwise the assignment is silently ignored.
        set { if(a_iDIR == m_iDirectionNone) m_iLocalDIR = value; }
    }
    public GameObject a_vButtonBase
    {
        get { return m_vButtonBase; }
    }

    public int a_iDIR
    {
        // Joystick input wins; the keyboard direction is used only while the joystick reports
        // m_iDirectionNone.
        get { return ((m_iJoystickDIR == m_iDirectionNone) ? (m_iKeyDIR) : (m_iJoystickDIR)); }
    }

    protected override void Awake()
    {
        var vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        // The fixed layout comes from saved settings only when the current UI is TM_PlayUI; every
        // other screen gets a floating stick.
        bool bFixed = (vPlayUI == null) ? false : TM_ResMGR.a_inst.a_ControllerFixed;
        InitJoystick(bFixed);
        InitButton();
    }

   

    /// <summary>
    /// Releases every button and runs the release path of OnPress, so no press or direction stays
    /// latched while the object is inactive.
    /// </summary>
    protected virtual void OnDisable()
    {
        foreach (TM_JoyButtonCtrl vButton in m_dicButton.Values)
        {
            vButton.ReleasePRESS();
        }

        OnPress(false);
    }

    protected virtual void OnPress(bool bPressed)
    {

        if (m_vJoystick == null || m_vHead == null)
            return;

        //눌러진 경우에 월드 좌표에서 -> 지역 좌표로.. 표시
        UpdateDIR((bPressed && m_bFixedType) ? m_vHead.InverseTransformPoint(UICamera.lastWorldPosition) : Vector3.zero);

        // Colliders are off while the stick is held and back on at release. CalcLocalPOSFromAxis
        // reads keys only while m_vCollider is enabled.
        ActivateComponents<Collider2D>(bPressed == false);
        ActivateColliders(bPressed == false);

        if (m_bFixedType == true)
            return;

        // The floating stick jumps to the touch point but keeps its own z.
        m_vJoystick.transform.position = new Vector3(UICamera.lastWorldPosition.x, UICamera.lastWorldPosition.y, m_vJoystick.transform.position.z);
        m_vJoystick.SetActive(bPressed);
    }


    protected virtual void OnDrag(Vector2 vDelta)
    {
        if (m_vHead == null) return;
        // Drag deltas build on the last unclamped position, not the clamped head position, so the
        // finger can move past m_fBound and still steer.
        UpdateDIR(m_vLocalPOS + vDelta);
    }


    protected virtual void InitJoystick(bool isFixedStick)
    {
        ResetStickFixed(isFixedStick);

        m_iJoystickDIR = m_iDirectionNone;
        m_iKeyDIR = m_iDirectionNone;
        m_vLocalPOS = Vector2.zero;

        if (m_vHead != null)
        {
            Vector3 vLocalP = Vector3.zero;
            vLocalP.z = m_vHead.localPosition.z;    //@ Z축의 경우에는.. 손대지 않음(전면 후면에 대한 정보가 들어감)
            m_vHead.localPosition = vLocalP;
        }
    }

    public virtual void ResetStickFixed(bool isFixed)
    {
        m_bFixedType = isFixed;
        if (m_vJoystick == null) return;

        //기본은 false이지만.. 고정일 경우(경우에 따라)에는 항상 보여야 함.
        m_vJoystick.SetActive(m_bFixedType);
        //고정일 경우 -> 고정 위치 지점으로.. 초기화 작업
        if (isFixed == true)
            m_vJoystick.transform.localPosition = m_vStickDefaultPos;
    }

    protected virtual void InitButton()
    {
        if (m_vButton == null) return;

        for (int i = 0; i < m_vButton.Length; ++i)
        {
            TM_JoyButtonCtrl vButton = m_vButton[i];
            if (vButton != null)
                m_dicButton.Add(vButton.GetKeyName(), vButton);
        }
    }

    /// <summary> 조이스틱에 의한 벡터가 업데이트될 때마다, DIR값을 계산 </summary>
    protected virtual void UpdateDIR(Vector2 vLocalPOS, bool bJoystick = true)
    {
        //가장 먼저.. 벡터를 구함.
        float fMagnitude = vLocalPOS.magnitude;

        //이전의 DIR값을 백업하여 두고..
        int iPrevDIR = a_iDIR;

        //어쨌든간에 가장 먼저, 바운딩 범위를 넘지 않도록 위치를 보정해야 하며... ui_joy_direction의 위치 또한 이에 맞게 조정해 줌.
        Vector3 vBoundedPOS = (fMagnitude > m_fBound) ? (m_fBound * vLocalPOS / fMagnitude) : (vLocalPOS);

        //조이스틱이나 조이패드인 경우라면..
        if (bJoystick == true || (m_bFixedType == true && m_iJoystickDIR == m_iDirectionNone))
        {
            // The clamp above keeps the head on the m_fBound circle: with a bound of 25, input
            // (30,40) of length 50 becomes (15,20). Key input moves the head only for a fixed
            // stick with no joystick direction active.
            vBoundedPOS.z = m_vHead.localPosition.z;
            m_vHead.localPosition = vBoundedPOS;
        }

        // The dead zone compares the raw length, not the clamped one. Below m_fSensitivity the
        // direction becomes none even though the head still moved.
        if (fMagnitude < m_fSensitivity)
            vBoundedPOS = Vector3.zero;

        //계산된 값에 의한 최종 방향은...
        if (bJoystick == true)
        {
            m_iJoystickDIR = CalcDIR(vBoundedPOS);
            // The unclamped position is kept so the next OnDrag continues from the real finger
            // offset.
            m_vLocalPOS = vLocalPOS;
        }
        else
            m_iKeyDIR = CalcDIR(vBoundedPOS);

        //값이 바뀐 상황의 경우에만.. 118 -188 주인공의 방향 고정 시스템
        if (a_iDIR != m_iDirectionNone && a_iDIR != iPrevDIR)
        {
            // This scales the DIR index to a 0..71 facing value with integer division: with 16
            // directions, DIR 4 gives 4*72/16 = 18. It changes only on a new non-empty direction,
            // so releasing the stick keeps the last facing.
            m_iLocalDIR = (a_iDIR * 72) / m_iDirectionCount;
        }
    }


    /// <summary> GIVEN : 키보드 설정에 따라 DIR값이 변경 처리된 벡터(유니티에 준비된 가상 조이스틱에 의해 준비됨.) BUT !! 계산의 경우에는 화살표 조작 스타일에 맞춤 </summary>
    protected virtual Vector2 CalcLocalPOSFromAxis()
    {
        // Full axis deflection maps onto the bound, so keys always reach the edge of the stick
        // range.
        if (m_vCollider == null || m_vCollider.enabled == true)
            return (m_fBound * (new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"))));
        else
            return Vector2.zero;
    }

    /// <summary> DIR 계산 처리 </summary>
    protected virtual int CalcDIR(Vector2 vDIR) { return (vDIR == Vector2.zero) ? (m_iDirectionNone) : (CalcDIR(Mathf.Rad2Deg * Mathf.Atan2(vDIR.x, vDIR.y))); }

    /// <summary> 각도 -> DIR 계산 처리 </summary>
    protected virtual int CalcDIR(float fAngle)
    {
        ///@ 지정한 DIR개수로만...DIR 수치를 환산...
        fAngle = ((float)(m_iDirectionCount) * (fAngle / 360f)) + .5f;
        // Atan2(x, y) puts 0° straight up and runs clockwise, and the +0.5 centres sector 0 on up.
        // With 16 directions, 90° gives 4.5, so DIR 4. -20° gives -0.39, +16 gives 15.61, so DIR
        // 15.
        if (fAngle < 0f) fAngle += m_iDirectionCount;
        return(((int)fAngle) % m_iDirectionCount);
    }

    protected virtual TM_JoyButtonCtrl GetButtonCtrl(string strKeyName)
    {
        // An unknown key name yields null; the accessors below then read it as not touched and not
        // pressed.
        return ((m_dicButton.ContainsKey(strKeyName)) ? (m_dicButton[strKeyName]) : (null));
    }

    public virtual void EnableJoystickCtrl(bool bEnable)
    {
        foreach (TM_JoyButtonCtrl vButton in m_dicButton.Values)
            vButton.EnableCtrl(bEnable);
        // Disabling also drops the current direction through the same OnPress(false) path a touch
        // release uses.
        if (false == bEnable)
            ReleaseDIR();
        //@ 활성화 여부.. 
        if (null != m_vCollider)
            m_vCollider.enabled = bEnable;
    }

    public virtual void ResetVisible(bool bVisible)
    {
        EnableJoystickCtrl(bVisible);
        gameObject.SetActive(bVisible);
    }
    public virtual void ReleaseALL()
    {
        foreach (TM_JoyButtonCtrl vButton in m_dicButton.Values)
        {
            vButton.ReleaseKEY();
        }
        ReleaseDIR();
    }

    public virtual void ReleaseDIR()
    {
        // Sends the message through UICamera instead of calling OnPress directly, so overrides and
        // other listeners on this object see a normal release.
        UICamera.Notify(gameObject, "OnPress", false);
    }

    public virtual void OnLateUPDATE()
    {
        foreach (TM_JoyButtonCtrl vButton in m_dicButton.Values)
            vButton.OnLateUPDATE();
    }

    /// <summary> GIVEN UPDATE : 버튼에 대한 갱신 </summary>
    public virtual void OnUPDATE(TM_UIBaseEx vHostUI, TM_UnitBase vUNIT)
    {
        // Key input is turned into a direction every update, before the buttons update.
        UpdateDIR(CalcLocalPOSFromAxis(), false);

        foreach (TM_JoyButtonCtrl vButton in m_dicButton.Values)
            vButton.OnUPDATE(vHostUI, vUNIT);
    }

    public virtual void ResetTouched(string strKeyName) { TM_JoyButtonCtrl vButton = GetButtonCtrl(strKeyName); if (vButton != null) vButton.ResetTouched(); }
    public virtual void ResetClicked(string strKeyName) { TM_JoyButtonCtrl vButton = GetButtonCtrl(strKeyName); if (vButton != null) vButton.ResetClicked(); }
    public virtual bool GetTouched(string strKeyName) { TM_JoyButtonCtrl vButton = GetButtonCtrl(strKeyName); return (vButton == null) ? (false) : (vButton.GetTouched()); }
    public virtual bool GetPressed(string strKeyName) { TM_JoyButtonCtrl vButton = GetButtonCtrl(strKeyName); return (vButton == null) ? (false) : (vButton.GetPressed()); }

    public virtual void ResetSKILL(TM_SkillSLOT eIndex, TM_CharSkillBase vSKILL)
    {
        // The slot enum is used as an array index, so m_vButton must be laid out in TM_SkillSLOT
        // order. An index past its length throws.
        if (m_vButton != null && m_vButton[(int)eIndex] != null)
            m_vButton[(int)eIndex].ResetSKILL(vSKILL);
    }

    public void MoveHand()
    {
        if (m_vJoystickFX == null)
            return;

        m_vJoystickFX.SetActive(true);
    }

    public void ResetPad(TM_TutorialStageType eTYPE, TM_SkillSLOT eIndex, TM_CharSkillBase vSKILL)
    {
        //해당 template에서 꺼야할게 뭐가 있는지.. 체크..
        m_vJoyPads[0].SetActive(m_bFixedType);
        // m_vJoyPads needs at least two entries. Pad 0 shows only for a fixed stick; pad 1 shows
        // unless the move tutorial hides it.
        m_vJoyPads[1].SetActive(true);

        if (m_vButton == null || m_vButton[(int)eIndex] == null)
            return;

        switch (eTYPE)
        {
            // The move tutorial locks the slot and hides pad 1, so only movement is possible.
            case TM_TutorialStageType.Tutorial_move:
                m_vJoyPads[1].SetActive(false);
                if(vSKILL != null)
                    vSKILL.a_UseTutorial = true;
                m_vButton[(int)eIndex].a_bLockSlot = true;
                m_vButton[(int)eIndex].a_bTutorialFX = false;
                break;
            case TM_TutorialStageType.Tutorial_attack:
                switch (eIndex)
                {
                    case TM_SkillSLOT.basic_attack:
                        if (vSKILL != null)
                            vSKILL.a_UseTutorial = false;
                        m_vButton[(int)eIndex].a_bLockSlot = false;
                        m_vButton[(int)eIndex].a_bTutorialFX = true;
                        break;
                    default:
                        if (vSKILL != null)
                            vSKILL.a_UseTutorial = true;
                        m_vButton[(int)eIndex].a_bLockSlot = true;
                        m_vButton[(int)eIndex].a_bTutorialFX = false;
                        break;
                }
                break;
            case TM_TutorialStageType.Tutorial_useskill:
                switch (eIndex)
                {
                    case TM_SkillSLOT.basic_attack:
                        if (vSKILL != null)
                            vSKILL.a_UseTutorial = false;
                        m_vButton[(int)eIndex].a_bLockSlot = false;
                        m_vButton[(int)eIndex].a_bTutorialFX = false;
                        break;
                    default:
                        if (vSKILL != null)
                            vSKILL.a_UseTutorial = false;
                        m_vButton[(int)eIndex].a_bLockSlot = false;
                        m_vButton[(int)eIndex].a_bTutorialFX = true;
                        break;
                }
                break;

        }
    }
}
