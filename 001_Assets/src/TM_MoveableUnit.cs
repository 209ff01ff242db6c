using UnityEngine;
using UnityEngine.AI;
using System.Collections;

/// <summary>
/// A unit that is moved by a NavMeshAgent. It tracks two positions: m_vNavPOS stays on the NavMesh,
/// and m_vUnitPOS is the real position, which may leave the mesh when pushed. CheckFall raycasts
/// between the two.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
[AddComponentMenu("TMComponent/Unit/Moveable Unit")]
// [Moveable] 의 UNIT 클래스
public class TM_MoveableUnit : TM_AnimatableUnit
{
//  Animation Parameters (declare and prefetch to be fast)
    protected static readonly int   m_iParamMoveState = Animator.StringToHash("m_iMoveState");

//  Animation State (Character can make following States)
    public const int m_iAnimMove     = 1;
    public const int m_iAnimDash     = 2;
    public const int m_iAnimDodge    = 10;
    public const int m_iAnimFall     = 405;

//  Navigation Priority
    protected const int     m_iNavPriorityMAX   = 99;
    protected const int     m_iNavPriorityMIN   = 0;

//  Movement Constants
    protected const float   m_fEpsilon          = 0.001f;
    protected const float   m_fRetreat          = 10.0f;

//  Unit MoveSpeed
    [SerializeField]
    protected float                     m_fDashSpeed    = 0.0f;     // 대시 속도

//  Unit Collider
    [SerializeField]
    protected Collider                  m_vCollider     = null;     // 이동체의 충돌체를 관리

    protected NavMeshAgent              m_vNavAgent     = null;     // 이동체의 방향과 속도를 관리
    protected NavMeshPath               m_vNavPath      = null;     // 이동체의 이동 경로를 지정
    protected Rigidbody                 m_vRigidbody    = null;     // 이동체의 중력을 관리

    public bool a_bUseNavMesh            { get { return m_bUseNavMesh;    } set{ m_bUseNavMesh  = value; } }

    private static bool m_bMoveableAnimStateReady   = false;
    /// <summary>
    /// Each row pairs a state constant with a second value. The table is handed once to
    /// InitAnimState, and the static flag makes it shared by every instance.
    /// </summary>
    private static readonly int[][] m_vMoveableAnimState = new int[][]
    {
    new int[] { m_iAnimMove     , 0     },  // m_iAnimMove
    new int[] { m_iAnimDash     , 0     },  // m_iAnimDash
    new int[] { m_iAnimDodge    , 85    },  // m_iAnimDodge
    new int[] { m_iAnimFall     , 95    },  // m_iAnimFall
    };

//  Unit NavMesh
    protected bool                      m_bUseNavMesh   = true;     // 네비게이션 메쉬 사용 여부

//  Unit Moving
    protected int                       m_iMoveState    = 0;        // 캐릭터가 이동하는 상태
    protected int                       m_iNavPriority  = 0;        // 캐릭터의 네비게이션 충돌 우선순위
    protected float                     m_fMoveSpeed    = 0.0f;     // 걷기 속도

    protected Vector3                   m_vPushDIR      = Vector3.zero; // 밀리는 힘의 방향
    protected float                     m_fPushTime     = 0.0f;         // 밀리는 힘에 관한 시간

//  Navigation Calculator
    protected Vector3                   m_vNavPOS       = Vector3.zero;         // NavAgent 가 인식하는 캐릭터 위치
    protected Vector3                   m_vUnitPOS      = Vector3.zero;         // NavAgent 가 인식하지 않는 캐릭터 위치

// UNITY METHOD ------------------------------------------------------------
    protected override void Awake()
    {
        // super
        base.Awake();

        InitAnimState( ref m_bMoveableAnimStateReady    // STATIC
                     , m_vMoveableAnimState             // STATIC
                     );

        // 캐릭터가 사용하는 컴포넌트
        m_vRigidbody= GetComponent<Rigidbody>();
        m_vNavAgent = GetComponent<NavMeshAgent>();

        // Captures the agent's inspector priority and speed as the walking values before the
        // priority is overwritten below.
        m_iNavPriority  = m_vNavAgent.avoidancePriority;
        m_fMoveSpeed    = m_vNavAgent.speed;

        // Dash is never slower than walking. For example, agent speed 3.5 with m_fDashSpeed 0
        // gives a dash speed of 3.5.
        if( m_fDashSpeed < m_fMoveSpeed )
        {
            m_fDashSpeed = m_fMoveSpeed;
        }

        // Starts at the most important avoidance priority. OnChangeActiveAnimState restores
        // m_iNavPriority later.
        m_vNavAgent.avoidancePriority = 0;
    }

    // 캐릭터의 이동 방향과 속도를 제어
    protected virtual void SetMoveState( int iMoveState )
    {
        // Skips the animator write and the speed change when the state is unchanged. States other
        // than move and dash, such as 0, leave the agent speed as it was.
        if( m_iMoveState == iMoveState ) return;

        switch( iMoveState )
        {
        case m_iAnimMove:

            // Walk 와 Dash 의 속도가 다를 경우 조정
            m_vNavAgent.speed = m_fMoveSpeed;

            break;

        case m_iAnimDash:

            // Walk 와 Dash 의 속도가 다를 경우 조정
            m_vNavAgent.speed = m_fDashSpeed;

            break;
        }

        // 이동 상태를 애니메이터 상태로 변경
        m_vAnimator.SetInteger( m_iParamMoveState, iMoveState );

        // 현재 이동 상태를 수정
        m_iMoveState = iMoveState;
    }

    // m_vNavAgent 의 목표 위치를 재설정
    protected virtual void ResetDestination( Vector3 vTarget )
    {
        // distance between vTarget and destination
        Vector3 vDIR = m_vNavAgent.destination - vTarget;
        // Height is ignored, so a vertical gap between the target and the mesh never causes a
        // repath. The threshold is on the squared distance: 0.001 is about 0.032 units.
        vDIR.y = 0.0f;

        // reset destination if distance is too far
        if( vDIR.sqrMagnitude > m_fEpsilon )
        {
            m_vNavAgent.destination = vTarget;
        }
    }

    // 캐릭터의 밀리는 상태를 제어 -> DoPUSH 에 의해 캐릭터의 상태 변화
    protected virtual void UpdatePush()
    {
        // While the unit can't be controlled, any pending push is dropped, not paused.
        if( CanControl() == false )     // 이동이 가능하지 않을 때
        {
            m_fPushTime = 0.0f;         // 시간의 흐름 방지
            return;
        }

        if( m_fPushTime <= 0.0f )       //  시간이 멈춰있을 때
        {
            // 좌표를 재설정
            if( m_iHP > 0 )
            {
                // When not being pushed, a living unit records where it stands. A dead unit is
                // pinned back to the last recorded spot.
                m_vUnitPOS = transform.position;
            }
            else
            {
                transform.position = m_vUnitPOS;
            }

            // nothing to do
            return;
        }

        m_fPushTime -= Time.deltaTime;              // 시간이 흘러감

        // The final step still moves by a full deltaTime. DoCheckFall defers its check to the end
        // of the frame, so it sees this last move.
        if( m_fPushTime < 0.0f )                    // 시간이 완료 되었을 때
        {
            m_fPushTime = 0.0f;
            DoCheckFall();
        }

        // m_vPushDIR is a velocity (direction times power) and the step starts from m_vUnitPOS.
        // For example, power 5 at 0.02 s moves 0.1 units.
        MoveTO( m_vUnitPOS + Time.deltaTime * m_vPushDIR ); // 해당 방향과 속도로 밀림
    }

    // 캐릭터의 return 상태일 때 동작 하지 않음 -> DoHIT 에 의해 캐릭터의 상태 변화
    protected virtual void ResetMoveFactors()
    {
        // Clears the push and the path together, so the unit neither slides nor keeps navigating
        // after a hit or death.
        m_vPushDIR  = Vector3.zero;
        m_fPushTime = 0.0f;
        ResetPath();
    }

    // 캐릭터의 경로 상태
    protected virtual void ResetPath()
    {
        // State 0 is neither move nor dash, so the agent speed keeps its last value.
        SetMoveState( 0 );

        if( m_vNavAgent != null && m_vNavAgent.enabled )
        {
            m_vNavAgent.ResetPath();
        }
    }

    protected virtual void Dash()
    {
        // A movement-type AI skill walks at walk speed. Any other AI skill, or none, dashes.
        SetMoveState( (m_vAISkill != null && m_vAISkill.IsMoveSKILL() == true) ? m_iAnimMove : m_iAnimDash );
    }

    // 공격을 받았을 때 밀리는 정도
    protected virtual void DoPUSH( TM_ColliderCtrl vAttack )
    {
        // 입력 받은 충돌체의 유닛 정보
        TM_UnitBase  vAtkUnit   = vAttack.a_vColliderHost.a_vHostUnit;
        // 입력받은 충돌체의 힘 방식
        TM_PushDIR   ePushDIR   = vAttack.a_ePushDIR;

        // 충돌체의 미는 측면 힘, 힘의 세기, 힘의 시간
        Vector3     vSideForce  = Vector3.zero;
        float       fPushPower  = vAttack.a_fPushVelocity;
        float       fPushTime   = vAttack.a_fPushTime;

        // Inside a fall zone, the fall data can add a side force and replace the attack's push
        // values.
        if( CanFall() )     // 캐릭터가 낙사 가능 상황인지 확인
        {
            bool  bIsOK = true;

            // vFall 의 측면 힘이 있을 경우
            switch( m_vFall.a_eSideForce )
            {
            case TM_SideForceType.OneDIR:

                // OneDIR applies only when the unit is on the side the side force points to,
                // measured from the attacker. Otherwise the fall data is ignored entirely,
                // including its animation and push override.
                if( Vector3.Dot( m_vFall.a_vSideForce, transform.position - vAtkUnit.transform.position ) < 0.0f )
                {
                    bIsOK = false;
                }
                else
                {
                    vSideForce = m_vFall.a_vSideForce;  // 충돌체에 OneDIR 의 측면 힘을 입력
                }

                break;

            case TM_SideForceType.TwoDIR:

                // TwoDIR flips the side force so that it always points away from the attacker's
                // side.
                if( Vector3.Dot( m_vFall.a_vSideForce, transform.position - vAtkUnit.transform.position ) < 0.0f )
                {
                    vSideForce = -m_vFall.a_vSideForce; // 전방 힘에 상응하는 반대 힘이 작용
                }
                else
                {
                    vSideForce = m_vFall.a_vSideForce;  // 충돌체에 TwoDIR 의 측면 힘을 입력
                }

                break;
            }

            // bIsOK 가 true 일 경우
            if( bIsOK == true )
            {
                // -1 means the fall data has no hit animation of its own.
                if( m_vFall.a_iHitAnimState != -1 )     // vFall 의 애니 상태가 -1 이 아닐 때
                {
                    ResetAnimation( m_vFall.a_iHitAnimState, m_vFall.a_iHitBlend ); // 미는 방향에 관한 정보를 vFall 에서 가져옴(입력받은 값이 오바라이드 됨)
                }

                // Only these three directions replace the attack's power, time and direction. Any
                // other fall direction keeps the attack's values.
                switch( m_vFall.a_ePushDIR )
                {
                case TM_PushDIR.Attacker:
                case TM_PushDIR.Defender:
                case TM_PushDIR.Radiate:

                    fPushPower  = m_vFall.a_fPushVelocity;  // 푸시 관한 정보를 필에서 가져옴(입력받은 값이 오바라이드 됨)
                    fPushTime   = m_vFall.a_fPushTime;      // (입력받은 값이 오바라이드 됨)
                    ePushDIR    = m_vFall.a_ePushDIR;
                    break;
                }
            }
        }

        switch( ePushDIR )
        {
        case TM_PushDIR.Attacker:

            // 밀리는 힘의 방향 = 상대 방향
            m_vPushDIR = vAtkUnit.transform.forward;

            break;

        case TM_PushDIR.Defender:

            // 밀리는 힘의 방향 = 자신 방향
            m_vPushDIR = -transform.forward;

            break;

        // If the attacker and the unit share a position, the direction stays zero, and the push
        // time is then set to 0 below.
        case TM_PushDIR.Radiate:

            // 미리는 힘의 방향 = 상대 방향 에서 자신 방향을 빼준 거리
            m_vPushDIR = transform.position - vAtkUnit.transform.position;

            // 크기가 0보다 크면
            if( m_vPushDIR.sqrMagnitude > 0.0f )
            {
                m_vPushDIR = m_vPushDIR.normalized;      // 방향으로 만들어준다.
            }

            break;

        case TM_PushDIR.None:

            // 작용하는 힘 무시
            m_vPushDIR = Vector3.zero;

            break;
        }

        // 밀리는 힘의 크기가 0 이하이면
        if( m_vPushDIR.sqrMagnitude <= 0.0f )
        {
            // 작용 시간 = 0
            m_fPushTime = 0.0f;
        }
        else
        if( vSideForce.sqrMagnitude > 0.0f )    // 측면 힘이 0보다 크면 작용
        {
            // The side force bends the push, and renormalising keeps the speed at fPushPower. For
            // example, (1,0,0) at power 4 plus (0,0,3) gives (4,0,3), which becomes (3.2,0,2.4).
            m_vPushDIR = fPushPower * m_vPushDIR + vSideForce;

            if( m_vPushDIR.sqrMagnitude > 0.0f )    // 합성된 힘이 남아있다면
            {
                m_vPushDIR  = fPushPower * m_vPushDIR.normalized;   // 밀리는 방향은 Push 힘과 방향으로 이동함
                m_fPushTime = fPushTime;                            // 밀리는 시간은 Push 시간 만큼임
            }
            else    // 합성된 힘이 없다면
            {
                // The side force exactly cancelled the push, so there is no movement.
                m_fPushTime = 0.0f;             // 시간은 0
            }
        }
        else    // 측면 힘이 없으면
        {
            // The direction is unit length or zero here, so the push speed equals fPushPower.
            m_vPushDIR  *= fPushPower;
            m_fPushTime = fPushTime;
        }
    }

    // 프레임이 끝난 뒤 낙하 여부를 확인하는 코루틴을 시작한다.
    protected virtual void DoCheckFall()
    {
        // Deferred so that moves applied later in this frame are in place before the fall test.
        StartCoroutine( DoCheckFALL() );
    }

    // 프레임이 끝나고 낙하 판정이면 사망 처리한다.
    protected virtual IEnumerator DoCheckFALL()
    {
        yield return new WaitForEndOfFrame();

        if( CanFall() == true   &&      // 낙하가 가능하고
            CheckFall() == true )       // 낙하 판정일 때
        {
            StartCoroutine( OnDIE() );  // 사망 메시지 수신
        }
    }

// VIRTUAL METHOD ------------------------------------------------------------
    // 캐릭터의 반지름 (내비게이션 에이전트 기준)
    protected override float GetRadius()
    {
        return ( m_vNavAgent != null ) ? m_vNavAgent.radius : base.GetRadius();
    }

    protected override float GetHeight()
    {
        return ( m_vNavAgent != null ) ? m_vNavAgent.height : base.GetHeight();
    }

    // 캐릭터의 내비게이션 경로가 정해져 있으면 동작
    protected override bool ApplyRevise()
    {
        // Position revision is forced while the agent follows a path.
        return ( m_vNavAgent != null && m_vNavAgent.hasPath == true ) ? true : base.ApplyRevise();
    }

    // 현재 상태가 Dodge 라면 false 를 그 외라면 base.CanPushed() 다른 클래스 함수를 참조 해 옴
    protected override bool CanPushed()
    {
        switch( m_iActiveAnimState )
        {
        case m_iAnimDodge:  return false;
        }

        return base.CanPushed();
    }

    // 밀리고 있을 때가 아니고 캐릭터에 대한 경로 설정이 되어 있지 않으면 바라보는 것이 가능 함
    protected override bool CanLookAt()
    {
        // Facing is locked while being pushed or following a path.
        return ( m_fPushTime > 0.0f || ( m_vNavAgent != null && m_vNavAgent.hasPath == true ) ) ? false : base.CanLookAt();
    }

    // 캐릭터가 공격을 받았을 때 애니메이션 변화
    protected override bool DoGrabHit( Vector3 vAttack, int iBlend )
    {
        if( base.DoGrabHit( vAttack, iBlend ) == false )    
        {
            return false;
        }

        // Only runs when the base class accepted the grab hit. Any push or path still in progress
        // is dropped.
        ResetMoveFactors();                 // 캐릭터 상태 초기화

        return true;
    }

    // 사망 했을 때
    protected override bool DoDIE()
    {
        // 낙하가 가능하고 낙하 판정일 때 & 밀리고 있을 때가 아닐 때
        if( CanFall() == true   &&
            CheckFall() == true &&
            m_fPushTime <= 0.0f )
        {
            // A fall death needs the unit to be past the mesh edge with its push finished. If the
            // fall animation can't start, the unit does not die here.
            if( ResetAnimation( m_iAnimFall, -1 ) == false ) // 낙하 애니
            {
                return false;
            }

            ResetMoveFactors();         // 상태 초기화
            
            // 중력 사용이 가능
            if( m_vRigidbody != null && m_vRigidbody.useGravity == false )
            {
                // Gravity lets the unit drop off the edge. While gravity is on, EnableNavAgent
                // returns early, so the agent stays off.
                m_vRigidbody.useGravity = true;
            }

            // 네비게이션 에이전트가 켜져 있을 때
            if( m_vNavAgent != null && m_vNavAgent.enabled == true )
            {
                m_vNavAgent.enabled = false;    // 끈다.
            }

            // The unit is put back at its real, off-mesh position, because the disabled agent no
            // longer holds it.
            transform.position = m_vUnitPOS;    // 캐릭터 위치 재설정
        }
        else    // 낙하 불가능 상황 일 때
        {
            if( base.DoDIE() == false )     // 사망 확인
            {
                return false;               // 죽지 않았다.
            }

            ResetMoveFactors();         // 상태 초기화
        }

        return true;
    }

    // NavMesh 위치에서 유닛 위치까지 NavMesh 경계에 막히면 낙하 판정으로 true 반환
    protected override bool CheckFall()
    {
        NavMeshHit  vFall;

        // True when the line from the last mesh point to the real position is stopped by a NavMesh
        // edge, meaning the unit has left the walkable area.
        return NavMesh.Raycast( m_vNavPOS, m_vUnitPOS, out vFall, NavMesh.AllAreas )
             ? true
             : false
             ;
    }

    // 캐릭터의 사용 상태 변경
    protected override void OnChangeActiveAnimState( int iActiveAnimState )
    {
        // 캐릭터에 대한 상태 정보 갱신
        switch( m_iActiveAnimState )
        {
        // Leaving Hit releases grabs. ReleaseAllGrab also restores the priority.
        case TM_AnimatableUnit.m_iAnimHit:

            ReleaseAllGrab();  // 모든 잡기 관련 행위 해제

            break;

        case -1:
            
            // nothing to do
            break;

        default:

            // The saved priority is restored when leaving any state except Hit or -1.
            m_vNavAgent.avoidancePriority = m_iNavPriority;

            break;
        }

        switch( iActiveAnimState )
        {
        case TM_MoveableUnit.m_iAnimDash:

            // While dashing the unit takes priority 0, so other agents avoid it.
            m_vNavAgent.avoidancePriority = 0;

            break;

        default:

            break;
        }

        base.OnChangeActiveAnimState( iActiveAnimState );
    }

    protected override void UpdateNetstick( TM_JoyCMD eJoyCMD, int iMoveDIR )
    {
        base.UpdateNetstick( eJoyCMD, iMoveDIR );
        // Stick input always cancels AI navigation, even while being pushed.
        ResetPath();    // 내비게이션 중지

        if( m_fPushTime > 0.0f )    // 밀리는 중이라면
        {
            return;     // 굿바이
        }

        switch( m_iNetstickDIR )
        {
        case -1:

            // 멈춤 상태
            SetMoveState( 0 );

            break;

        default:

            // 달리기 상태 이동
            SetMoveState( 1 );

            break;
        }

        // 상태가 Move 일 때
        switch( m_iActiveAnimState )
        {
        // Velocity is driven directly only once the active state is already Move.
        case TM_MoveableUnit.m_iAnimMove:

            // 캐릭터의 속도 = (캐릭터단위 걷기 속도)*(캐릭터 정방향)
            m_vNavAgent.velocity = m_fMoveSpeed * transform.forward;

            break;
        }
    }

    // 회피 가능할 때 입력 받은 JoyCMD -> Dodge, 아닐 경우 base 클래스의 다른 JoyCMD 를 입력받는다
    protected override TM_JoyCMD GetJoyCMD()
    {
        return  (m_vNetstick.GetTouched( TM_JoyCMD.Dodge ) == true)
              ? TM_JoyCMD.Dodge
              : base.GetJoyCMD()
              ;
    }

    // Dodge 일 때 DoDODGE 를 불러오고 그 외에는 base 클래스의 DoJoyCMD 를 호출한다.
    protected override void DoJoyCMD( TM_JoyCMD eJoyCMD )
    {
        switch( eJoyCMD )
        {
        case TM_JoyCMD.Dodge:   DoDODGE();                  break;
        default:                base.DoJoyCMD( eJoyCMD );   break;
        }
    }

    // 회피 코드
    protected virtual void DoDODGE()
    {
        // While the dodge delay runs, the Dodge press is not consumed and stays pending.
        if( m_fDodgeTime > 0.0f )   // 딜레이 중일 때
        {
            return;
        }

        if( ResetAnimation( m_iAnimDodge, -1 ) == true )    // 애니메이션 : Dodge
        {
            // The delay and the input reset happen only if the Dodge animation actually started.
            m_fDodgeTime = TM_Constant.a_fDodgeDelay;   // 딜레이 시간 설정

            m_vNetstick.ResetTouched( TM_JoyCMD.Dodge );    // Dodge 입력 해제

            ResetRecoverTime();
            ResetWarped();
        }
    }

    protected override TM_AnimatableUnit UpdateAI()
    {
        TM_AnimatableUnit   vTarget = base.UpdateAI();

        // The base AI still runs while the unit is pushed, but callers get no target.
        if( m_fPushTime > 0.0f )    // 캐릭터가 밀리는 중이라면
        {
            return null;// 굿바이
        }

        // Without a skill or a target, any leftover destination is cleared.
        if( m_vAISkill == null ||   // 유닛 내부의 AI 스킬이 존재 하지 않거나
            vTarget == null )       // 대상(가공의 이름)이 존재 하지 않을 때
        {
            ResetPath();

            return vTarget;     // 굿바이
        }

        // Navigation runs only from idle, move or dash. Any other state stops the path.
        switch( m_iActiveAnimState )
        {
        case TM_AnimatableUnit.m_iAnimIdle:
        case TM_MoveableUnit.m_iAnimMove:
        case TM_MoveableUnit.m_iAnimDash:

            break;

        default:

            ResetPath();

            return vTarget;
        }

        // AIMode -> Moveable
        switch( a_eSpawnType )
        {
        // Moveable(이동 가능) 상황일 때
        case TM_SpawnType.Moveable: break;

        default:

            ResetPath();    // 경로 초기화

            return vTarget; // 굿바이
        }

        switch( m_eAISkill )
        {
        // Retreats m_fRetreat (10) units away from the target along the ground. For example, a
        // unit at the origin with the target at (3,0,4) goes to (-6,0,-8).
        case TM_SkillStatus.TooClose:

            Dash();

            switch( m_iActiveAnimState )
            {
            case TM_MoveableUnit.m_iAnimMove:
            case TM_MoveableUnit.m_iAnimDash:
    
                // distance between target and body
                Vector3     vDIR    = transform.position - vTarget.GetPosAsTARGET( m_vAISkill );
                            vDIR.y  = 0.0f;
    
                // DIR's default
                if( vDIR == Vector3.zero )
                {
                    // Unit and target share an x/z position, so the unit backs off along its own
                    // facing.
                    vDIR    = transform.forward;
                    vDIR.y  = 0.0f;
                }
                else
                {
                    vDIR = vDIR.normalized;
                }
    
                // reset destination
                ResetDestination( transform.position + m_fRetreat * vDIR );
    
                break;
            }

            break;

        case TM_SkillStatus.TooFar:

            Dash();

            switch( m_iActiveAnimState )
            {
            case TM_MoveableUnit.m_iAnimMove:
            case TM_MoveableUnit.m_iAnimDash:

                // reset destination
                ResetDestination( vTarget.GetPosAsTARGET( m_vAISkill ) );

                break;
            }

            break;

        default:

            // Any other skill status stops moving.
            ResetPath();

            break;
        }

        return vTarget;     // 굿바이
    }

    // 이동 상태를 초기화 하고 적에게 바라봄
    protected override void LookAt( TM_UnitBase vTarget )
    {
        ResetPath();

        base.LookAt( vTarget );
    }

    // AI 에게 전달 할 정보 반환
    protected override TM_SpawnType GetSpawnType()
    {
        return TM_SpawnType.Moveable;
    }

    // 캐릭터의 잡힘 상태(다운시켜서(잡은 상태), 던지는 방식) 에 따라 상태 체크
    protected override TM_Grip OnGrabPull( int iGrab )
    {
        TM_Grip vGrip = base.OnGrabPull( iGrab );

        if( vGrip == null )     // 잡혔을 때가 아니라면
        {
            return vGrip;       // 굿바이
        }

        switch( vGrip.a_eType )
        {
        // Mounted units get the highest priority number, so they yield to all other agents. Thrown
        // units take 0.
        case TM_GripType.Mount: m_vNavAgent.avoidancePriority = m_iNavPriorityMAX;  break;  // 캐릭터가 잡혀 있는 상태로 이동
        case TM_GripType.Throw: m_vNavAgent.avoidancePriority = 0;                  break;  // 던지는 방식
        }

        return vGrip;
    }

    // 캐릭터 내비게이션 활성화 여부
    protected override void EnableNavAgent( bool bEnable )
    {
        // Once gravity is on, as after a fall death, the agent can't be re-enabled.
        if( m_vRigidbody != null    &&  // 캐릭터에 중력이 있고
            m_vRigidbody.useGravity )   // 중력을 사용하고
        {
            return;                     // 굿바이
        }

        if( m_vNavAgent != null ) // 캐릭터가 내비게이션을 사용가능하면 받은 값으로 설정
        {
            // The rigidbody position is frozen while the agent is off and released while the agent
            // drives the unit.
            FreezePOS( ( bEnable == false )     // 내비게이션이 활성화 된 상황이 아니라면 X 위치
                     , ( bEnable == false )     // Y 위치
                     , ( bEnable == false )     // Z 위치
                     );

            m_vNavAgent.enabled = bEnable;      // 설정한 값으로 변경
        }
        else    // 아니라면 base 클래스 다른 함수 호출
        {
            base.EnableNavAgent( bEnable );
        }
    }

    // 이동하는 상태의 상태 코드 해제하기
    protected override void ReleaseAllGrab()
    {
        m_vNavAgent.avoidancePriority = m_iNavPriority;

        base.ReleaseAllGrab();
    }

    // DB 정보로 유닛을 재설정하는 함수
    public override void ResetDB( TM_UnitBaseDB vDB,        // UNIT DataBase
                                  TM_SpawnData  vSpawn,     // 유닛 스폰 방식
                                  Vector3       vBasePOS,   // 유닛 스폰 Base POS
                                  Vector3       vPOS,       // 스폰 상대적 위치
                                  Vector3       vROT,       // 스폰 상대적 회전값
                                  int           iSpawnAnimID, // 스폰 애니메이션 ID
                                  int           iSpawnBlend ) // 클립 변경시 블랜딩 시간
    {
        // 기존 Resetdb 동작
        base.ResetDB( vDB, vSpawn, vBasePOS, vPOS, vROT, iSpawnAnimID, iSpawnBlend );

        // 현재 UI 를 UIBaseEx 로 형 변환
        TM_UIBaseEx vUI = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;

        // 네비게이션 사용시 에이전트 동작 시키기
        if( vUI != null && vUI.a_bHasNavMesh == true )
        {
            // The agent is enabled only when the current UI reports a NavMesh.
            m_vNavAgent.enabled = true;
        } 
    }

    // 그립(행동 동작) 성공시 구분 하는 함수
    public override void OnFinishGrip( TM_Grip vGrip )
    {
        base.OnFinishGrip( vGrip );

        if( vGrip == null )     // 그립 결과물이 없다면
        {
            return;             // 되는 일이 없다.
        }

        switch( vGrip.a_eType )
        {
        // Accepts the carried position, so UpdatePush does not snap the unit back to the old
        // m_vUnitPOS.
        case TM_GripType.Mount: m_vUnitPOS = transform.position;    break;  // 캐릭터가 잡혀 있는 상태로 이동 방식
        // A thrown unit may have landed past an edge.
        case TM_GripType.Throw: DoCheckFall();                      break;  // 던지기 방식
        }
    }

//LateUPDATE 동작(유니티에서 지원하는 생명 주기)
    public override void OnLateUPDATE()
    {
        base.OnLateUPDATE();

        // The push runs first, so MoveTO has updated both positions before the NavMesh sync below.
        UpdatePush();   // 밀리는 속도 관련 총 계산

        // 내비게이션 메쉬 설정이 되어있지 않다면
        if( m_vNavAgent == null )
        {
            return; // 굿바이
        }

        // NavAgent 가 동작하지 않으면
        if( m_vNavAgent.enabled == false ||     // 비활성화 중이거나
            m_vNavAgent.isOnNavMesh == false )  // NavMesh 위에 서 있지 않으면
        {
            if( m_bUseNavMesh == false )    // NavMesh 를 사용하지 않는다면
            {
                // nothing to do
                return;                     // 되는 일이 없다.
            }

            // The agent is re-enabled only when both the active and the laze states are idle.
            switch( m_iActiveAnimState )    // 상태가 Idle 이 아니라면
            {
            case TM_AnimatableUnit.m_iAnimIdle: break;
            default:

                // nothing to do
                return;
            }

            switch( m_iLazeAnimState )      // 대기 상태가 Idle 이 아니라면
            {
            case TM_AnimatableUnit.m_iAnimIdle: break;
            default:

                // nothing to do
                return;
            }

            // The unit snaps to the last mesh point before the agent comes back.
            ResetPOS( m_vNavPOS );      // 캐릭터 위치 재조정
            EnableNAV();                // 에이전트 활성화
        }
        else
        {
            // NavPath is not initilized
            if( m_vNavPath == null )    // 경로가 설정되지 않았다면
            {
                // ResetPOS creates m_vNavPath only when a mesh point is found. Until then, this
                // branch repeats every frame.
                ResetPOS( transform.position ); // 캐릭터 위치 재조정

                return;     // 굿바이
            }

            NavMeshHit  vNavHit;    // NavMesh 위의 어떤 지점과 캐릭터의 정보

            // CalculatePath -> m_vNavPOS 부터 현재 캐릭터의 위치또지 도달할 경로 계산해줌 그리고 경로가 도달 불가능 하다면 m_vNavPath 가 비어 있음
            if( NavMesh.CalculatePath( m_vNavPOS, transform.position, NavMesh.AllAreas, m_vNavPath ) == false )
            {
                // NavPath's corners are deprecated
                if( NavMesh.SamplePosition( m_vNavPOS, out vNavHit, m_vNavAgent.height * 2.0f, NavMesh.AllAreas ) == true )
                {
                    m_vNavPOS = vNavHit.position;
                }
            }
            else
            if( m_vNavPath.corners.Length > 0 )                 // 경로가 남아 있으면
            {
                m_vNavPOS = m_vNavPath.corners[m_vNavPath.corners.Length - 1];  // 마지막 경로를 m_vNavPOS 이라고 명명
            }
        }
    }

    // 이동이 가능한지
    public override bool CanControl()
    {
        // Without an active agent standing on the mesh, the unit is never controllable.
        return ( m_vNavAgent == null        || // 내비게이션 정보가 없거나
                 m_vNavAgent.enabled == false   || // 활성화 되어 있지 않거나
                 m_vNavAgent.isOnNavMesh == false   // NavMesh 위에 서 있지 않을 때
               )
             ? false
             : base.CanControl();
    }

    // 대시 경로가 NavMesh 경계에 막히지 않으면 대시 가능
    public override bool CanDash( Vector3 vPOS )
    {
        NavMeshHit  vFall;

        // A raycast blocked by a mesh edge forbids the dash.
        switch( NavMesh.Raycast( transform.position, vPOS, out vFall, NavMesh.AllAreas ) )
        {
        case true:  return false;
        default:    return true;
        }
    }

    // 낙하 또는 HP = 0 같은 캐릭터 사망 상황
    public override bool IsDead()
    {
        switch( m_iActiveAnimState )
        {
        // A unit in the fall state counts as dead whatever the base class says.
        case TM_MoveableUnit.m_iAnimFall:   return true;
        }

        return base.IsDead();
    }

    // 공격을 받았을 때 상태 비교
    public override TM_HitResult OnHIT( TM_ColliderCtrl vAttack )
    {
        TM_HitResult    eHIT = base.OnHIT( vAttack );

        // Only a plain Hit result can push.
        switch( eHIT )
        {
        case TM_HitResult.Hit:   break;
        default:                return eHIT;    // 굿바이
        }

        // 밀림 가능하면 UpdatePush 관련 계산들 실행
        if( CanPushed() == true )
        {
            DoPUSH( vAttack );
        }

        return eHIT;    // 굿바이
    }

    // 이동한 캐릭터가 이동한 곳에 정착 가능한지 불가능한지 판단
    public override void MoveTO( Vector3 vPOS )
    {
        // 경로가 없으면
        if( m_vNavAgent == null ||      // 이동 경로 정보가 없거나
            m_vNavAgent.enabled == false )  // 바닥에 정착할 수 없을 때
        {
            // Without an active agent, the unit moves freely and the move is recorded.
            base.MoveTO( vPOS );        // 다음 좌표로 변경

            m_vUnitPOS = vPOS;      // 굿바이

            return;
        }

        // NavMesh is not initilized
        if( m_vNavPath == null )    // NavMesh 가 없으면
        {
            // Before the path exists, the move is recorded, but the transform only follows inside
            // a fall zone.
            m_vUnitPOS = vPOS;      // NavMesh 가 있든 없든 일단 이동
            if( CanFall() == true ) // 낙사 가능하면 이동
            {
                base.MoveTO( vPOS );
            }

            return;     // 굿바이
        }

        // avoid NavMesh
        NavMeshHit  vNavHit;

        // NavMesh 경계에 막히면 true
        bool        bUseNavMesh = NavMesh.Raycast( m_vNavPOS, vPOS, out vNavHit, NavMesh.AllAreas );

        // 유닛 강제 이동
        m_vNavAgent.Warp( vNavHit.position );

        // The agent is kept at the raycast's stop point, so it stays on the mesh even when the
        // transform leaves it.
        m_vNavPOS = vNavHit.position;

        // In a fall zone, a move blocked by an edge goes off the mesh. The gap between m_vNavPOS
        // and m_vUnitPOS is what CheckFall detects.
        if( CanFall() == true && bUseNavMesh == true )  // 기본상태 + NavMesh 를 사용할 수 없으면
        {
            base.MoveTO( vPOS );    // MoveTO 함수를 통해 캐릭터 강제 이동

            m_vUnitPOS = vPOS;  // 굿바이
        }
        else
        if( m_vNavPOS.y < vPOS.y )
        {
            // Above the mesh point, the unit keeps its height but takes the mesh x/z.
            vPOS.x = m_vNavPOS.x;
            vPOS.z = m_vNavPOS.z;

            transform.position  = vPOS;
            m_vUnitPOS          = vPOS;
        }
        else    // NavMesh 지형이면
        {
            // At or below the mesh point, the unit is clamped onto the mesh.
            transform.position  = m_vNavPOS;    // 캐릭터 위치 강제 이동
            m_vUnitPOS          = m_vNavPOS;
        }
    }

    // 캐릭터가 바닥 위에 서있다고 결정 하기 위한 과정
    public override void ResetPOS( Vector3 vPOS )
    {
        // m_vNavAgent 값이 비어 있거나 내비게이션이 중지 상태 일 때
        if( m_vNavAgent == null ||          // 이동체 정보가 없거나
            m_vNavAgent.enabled == false )  // NavMesh 기능이 비활성화 일 때
        {
            base.ResetPOS( vPOS );  // 다음 좌표로 변경

            m_vUnitPOS = vPOS;  // 굿바이

            return;
        }

        NavMeshHit  vNavHit;

        // 에이전트 높이의 2배 범위 내에 NavMesh 지점이 존재 하는가
        if( NavMesh.SamplePosition( vPOS, out vNavHit, m_vNavAgent.height * 2.0f, NavMesh.AllAreas ) == true )
        {
            // Check Parent Object
            GameObject  vParent = ( m_vROOT == null ) ? gameObject : m_vROOT;

            // 네비게이션 바닥 위에 캐릭터가 배치 될 수 있게 조정한다.
            m_vNavAgent.Warp( vNavHit.position );

            // A new path object switches MoveTO and OnLateUPDATE to their mesh-tracking branches.
            m_vNavPath  = new NavMeshPath();                // 이동 경로를 재조정
            m_vNavPOS   = vNavHit.position; // 캐릭터 강제 이동

            if( CanFall() == true && CheckFall() == true )  // 낙하 가능하고 낙하 판정이 나면
            {
                base.ResetPOS( vPOS );

                m_vUnitPOS = vPOS;
            }
            else
            if( vPOS.y > vParent.transform.position.y ) // 캐릭터의 위치가 바닥 보다 높으면
            {
                // Keeps the parent's x/z and takes only the requested height.
                vPOS.x = vParent.transform.position.x;
                vPOS.z = vParent.transform.position.z;  // 캐릭터를 바닥 위로 끌어 올림

                vParent.transform.position  = vPOS;
                m_vUnitPOS                  = vPOS;
            }
            else    // 캐릭터가 바닥 아래에 있으면
            {
                // Below the mesh, only the recorded position changes. The transform is not set
                // here.
                m_vUnitPOS = m_vNavPOS;
            }
        }
        else
        {
            // No mesh point within twice the agent height, so the position is taken as given.
            base.ResetPOS( vPOS );

            m_vUnitPOS = vPOS;
        }
    }

    // 비 관리 위치 변경
    public virtual void FreezePOS( bool bFreezeX, bool bFreezeY, bool bFreezeZ )
    {
        if( m_vRigidbody == null )      // 캐릭터의 중력
        {
            return;
        }

        // All three axes are cleared first, so each call replaces the previous freeze instead of
        // adding to it.
        m_vRigidbody.constraints &= ~RigidbodyConstraints.FreezePosition;   // 위치 고정 해제

        if( bFreezeX == true )      // 캐릭터 위치 재설정
        {
            m_vRigidbody.constraints |= RigidbodyConstraints.FreezePositionX; // X
        }

        if( bFreezeY == true )
        {
            m_vRigidbody.constraints |= RigidbodyConstraints.FreezePositionY; // Y
        }

        if( bFreezeZ == true )
        {
            m_vRigidbody.constraints |= RigidbodyConstraints.FreezePositionZ; // Z
        }
    }

    // 비 관리 회전 변경
    public virtual void FreezeROT( bool bFreezeX, bool bFreezeY, bool bFreezeZ )
    {
        if( m_vRigidbody == null )      // 캐릭터의 중력
        {
            return;
        }

        // All rotation axes are cleared first, so each call replaces the previous freeze.
        m_vRigidbody.constraints &= ~RigidbodyConstraints.FreezeRotation;   // 회전 고정 해제

        if( bFreezeX == true )      // 캐릭터 회전 값 재설정
        {
            m_vRigidbody.constraints |= RigidbodyConstraints.FreezeRotationX; // X
        }

        if( bFreezeY == true )
        {
            m_vRigidbody.constraints |= RigidbodyConstraints.FreezeRotationY; // Y
        }

        if( bFreezeZ == true )
        {
            m_vRigidbody.constraints |= RigidbodyConstraints.FreezeRotationZ; // Z
        }
    }
}
