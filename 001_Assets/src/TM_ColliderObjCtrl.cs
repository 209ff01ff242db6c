/*
 * Turns a trigger volume into an area effect, such as a fall zone or a wall, on units whose
 * colliders touch it. Each trigger callback first resolves the touching collider to its owning
 * unit through GetColliderHOST. That method accepts only non-weapon TM_ColliderCtrl colliders that
 * have a host unit and, when a type filter is set, a matching trigger unit type. Enter and exit
 * run their inspector delegates and then ApplyAreaType with true or false, while stay only
 * reapplies the enter state. Push, hit and side-force values are exposed for other code, and the
 * side-force vector is fixed once in Awake.
 */
using UnityEngine;
using System;

[AddComponentMenu("TMComponent/Collider Object Ctrl")]
public class TM_ColliderObjCtrl : TM_SimpleComp
{
	[SerializeField] protected int[] m_vHitBlends; // 피격 블랜드들
	[SerializeField] protected float m_fPushVelocity; // 푸시 속도
	[SerializeField] protected float m_fSideForce; // 옆방향 힘
	[SerializeField] protected float m_fPushTime; // 푸시 시간
	
	[SerializeField] protected TM_SideForceType m_eSideForce;
	[SerializeField] protected TM_PushDIR m_ePushDIR; // 푸시 방향
	[SerializeField] protected TM_TriggerUnitType[] m_vTriggerUnitTYPEs; // 충돌 유닛 타입
	[SerializeField] protected int m_iHitAnimState = -1; // 피격 애니메이션 상태

	[SerializeField] protected EventDelegate[] m_vOnTriggerEnter; // 트리거 충돌 시작
	[SerializeField] protected EventDelegate[] m_vOnTriggerExit; // 트리거 충돌 종료
	[SerializeField] protected TM_AreaType m_eAreaType;
	
	/// <summary>
	/// Stays zero unless m_fSideForce is positive at Awake.
	/// </summary>
	protected Vector3 m_vSideForce = Vector3.zero;
	
	/////////////////////////////////////////////////////////////////////////////////////
	// Accessor
	/////////////////////////////////////////////////////////////////////////////////////
	public int a_iHitBlend { get { return (m_vHitBlends == null || m_vHitBlends.Length < 1) ? 0 : m_vHitBlends[TM_Util.Random(m_vHitBlends.Length)]; } }
	public int a_iHitAnimState { get { return m_iHitAnimState; } }
	public float a_fPushVelocity { get { return m_fPushVelocity; } }
	public float a_fSideForce { get { return m_fSideForce; } }
	public float a_fPushTime { get { return m_fPushTime; } }
	public TM_SideForceType a_eSideForce { get { return m_eSideForce; } }
	public TM_PushDIR a_ePushDIR { get { return m_ePushDIR; } }
	/// <summary>
	/// Returns the world-space vector computed in Awake; it is not recomputed if the object turns
	/// later.
	/// </summary>
	public Vector3 a_vSideForce { get { return m_vSideForce; } }
	
	/////////////////////////////////////////////////////////////////////////////////////
	// Implementation
	/////////////////////////////////////////////////////////////////////////////////////
	/*******************************************************************************************************************
	 * @functionName    TM_ColliderObjCtrl::Awake
	 * @brief           초기화
	 * @param           N/A
	 * @return          N/A
	 *******************************************************************************************************************/
	protected override void Awake()
	{
		base.Awake();

		if(m_fSideForce > 0.0f)
		{
			// Rotates the local X axis, scaled by the force, into world space; for example, a
			// force of 2 on an object turned 90 degrees about Y gives (0, 0, -2).
			m_vSideForce = transform.TransformDirection(m_fSideForce, 0.0f, 0.0f);
		}
	}

	/*******************************************************************************************************************
	 * @brief           트리거 시작
	 * @param           Collider vCollider
	 * @return          void
	 *******************************************************************************************************************/
	protected virtual void OnTriggerEnter(Collider vCollider)
	{
		// Only a qualifying unit fires the enter delegates and sets the area state; other
		// colliders are ignored.
		TM_UnitBase vHOST = GetColliderHOST(vCollider);
		if(null == vHOST)
		{
			return;
		}
		
		OnTriggerMSG(vCollider, m_vOnTriggerEnter);
		ApplyAreaType(vCollider, vHOST, true);
	}
	
	/*******************************************************************************************************************
	 * @brief           충돌 중 이벤트
	 * @param           Collider vCollider
	 * @return          void
	 *******************************************************************************************************************/
	protected virtual void OnTriggerStay(Collider vCollider)
	{
		// Runs on each physics step while touching and re-sends the enter state without delegates;
		// a null host is dropped inside ApplyAreaType.
		ApplyAreaType(vCollider, GetColliderHOST(vCollider), true);
	}
	
	/*******************************************************************************************************************
	 * @brief           트리거 종료
	 * @param           Collider vCollider
	 * @return          void
	 *******************************************************************************************************************/
	protected virtual void OnTriggerExit(Collider vCollider)
	{
		TM_UnitBase vHOST = GetColliderHOST(vCollider);
		if(null == vHOST)
		{
			return;
		}
		
		OnTriggerMSG(vCollider, m_vOnTriggerExit);
		// Passing false lets the unit undo the fall or wall state that was set on enter.
		ApplyAreaType(vCollider, vHOST, false);
	}
	
	/*******************************************************************************************************************
	 * @brief           트리거 메시지
	 * @param           Collider vCollider
	 * @param           EventDelegate[] vDelegates
	 * @return          void
	 *******************************************************************************************************************/
	protected virtual void OnTriggerMSG(Collider vCollider, EventDelegate[] vDelegates)
	{
		if(null == vDelegates)
		{
			return;
		}
		
		for(int i = 0; i < vDelegates.Length; ++i)
		{
			// Null entries in the inspector array are skipped rather than stopping the loop.
			if(null != vDelegates[i])
			{
				vDelegates[i].Execute();
			}
		}
	}
	
	/*******************************************************************************************************************
	 * @brief           영역 타입 적용
	 * @param           Collider vCollider
	 * @param           bool bEnter
	 * @return          void
	 *******************************************************************************************************************/
	protected virtual void ApplyAreaType(Collider vCollider, TM_UnitBase vHOST, bool bEnter)
	{
		if(null == vHOST)
		{
			return;
		}
		
		// Fall passes this component along with the flag, Wall passes only the flag, and any other
		// area type does nothing.
		switch(m_eAreaType)
		{
		case TM_AreaType.Fall :
			vHOST.EnableFall(this, bEnter);
			break;
			
		case TM_AreaType.Wall :
			vHOST.EnterWall(bEnter);
			break;
		}
	}
	
	/*******************************************************************************************************************
	 * @brief           충돌 유닛 얻기
	 * @param           Collider vCollider
	 * @return          TM_UnitBase
	 *******************************************************************************************************************/
	protected virtual TM_UnitBase GetColliderHOST(Collider vCollider)
	{
		TM_ColliderCtrl vColliderCtrl = vCollider.gameObject.GetComponent<TM_ColliderCtrl>() as TM_ColliderCtrl;
		// Weapons and colliders with no host unit never count as touching units.
		if(null == vColliderCtrl || vColliderCtrl.a_bIsWeapon || null == vColliderCtrl.a_vColliderHost || null == vColliderCtrl.a_vColliderHost.a_vHostUnit)
		{
			return null;
		}
		
		TM_UnitBase vHOST = vColliderCtrl.a_vColliderHost.a_vHostUnit;
		// A missing or empty filter accepts every host unit.
		if(null == m_vTriggerUnitTYPEs || m_vTriggerUnitTYPEs.Length < 1)
		{
			return vHOST;
		}
		
		// 트리거 대상 타입 확인
		for(int i = 0; i < m_vTriggerUnitTYPEs.Length; ++i)
		{
			// One matching entry is enough to admit the unit; with no match the method returns
			// null, so callers skip the unit.
			if(vHOST.a_eTriggerUnitTYPE == m_vTriggerUnitTYPEs[i])
			{
				return vHOST;
			}
		}
		
		return null;
	}
}
