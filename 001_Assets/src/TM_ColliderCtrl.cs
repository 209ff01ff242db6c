using UnityEngine;
using System;

[AddComponentMenu("TMComponent/Collider Ctrl")]
[RequireComponent(typeof(Collider))]
public class TM_ColliderCtrl : TM_SimpleComp
{
	[SerializeField] protected int[] m_vHitBlends; // 피격 블랜드들
	[SerializeField] protected int m_iHitAnimState = -1; // 피격 애니메이션 상태
	[SerializeField] protected TM_RelationType m_eRelationType = TM_RelationType.enemy;
	
	[SerializeField] protected TM_PushDIR m_ePushDIR; // 푸시 방향
	[SerializeField] protected float m_fPushVelocity; // 푸시 속도
	[SerializeField] protected float m_fPushTime; // 푸시 시간
	
	[SerializeField] protected bool m_bIsWeapon; // 무기인지?
	
	[SerializeField] protected EventDelegate[] m_vMissDelegates; // 빗 맞았을 때
	[SerializeField] protected EventDelegate[] m_vHitDelegates; // 적중했을 때
	[SerializeField] protected GameObject[] m_vTargetMissFXs; // 대상에게 빗 맞을 때 이펙트들
	[SerializeField] protected GameObject[] m_vWeaponMissFXs; // 무기에게 빗 맞을 때 이펙트들
	[SerializeField] protected GameObject[] m_vHostMissFXs; // 자신에게 빗 맞을 때 이펙트들
	[SerializeField] protected GameObject[] m_vTargetHitFXs; // 대상에게 적중했을 때 이펙트들
	[SerializeField] protected GameObject[] m_vWeaponHitFXs; // 무기에게 적중했을 때 이펙트들
	[SerializeField] protected GameObject[] m_vHostHitFXs; // 자신에게 적중했을 때 이펙트들
	
	[SerializeField] protected TM_ColliderHostCtrl m_vColliderHost; // 컬라이더 호스트
	[SerializeField] protected TM_MissileCtrl m_vMissileCtrl; // 미사일 컨트롤 객체
	
	/////////////////////////////////////////////////////////////////////////////////////
	// Accessor
	/////////////////////////////////////////////////////////////////////////////////////
	public bool a_bIsWeapon { get { return m_bIsWeapon; } set { m_bIsWeapon = value; } }
	/// <summary>
	/// One blend is picked at random on each read, so two reads can differ. An empty or missing
	/// array yields 0.
	/// </summary>
	public int a_iHitBlend { get { return (m_vHitBlends == null || m_vHitBlends.Length < 1) ? 0 : m_vHitBlends[TM_Util.Random(m_vHitBlends.Length)]; } }
	public int a_iHitAnimState { get { return m_iHitAnimState; } }
	public TM_PushDIR a_ePushDIR { get { return m_ePushDIR; } }
	public float a_fPushVelocity { get { return m_fPushVelocity; } }
	public float a_fPushTime { get { return m_fPushTime; } }
	public override TM_ColliderHostCtrl a_vColliderHost { get { return m_vColliderHost; } }
	
	/////////////////////////////////////////////////////////////////////////////////////
	// Implementation
	/////////////////////////////////////////////////////////////////////////////////////
	/*******************************************************************************************************************
	 * @functionName    TM_ColliderCtrl::Awake
	 * @brief           초기화
	 * @param           N/A
	 * @return          N/A
	 *******************************************************************************************************************/
	protected override void Awake()
	{
		base.Awake();
		
		// A collider with no push direction always has zero push velocity and zero push time,
		// whatever the inspector holds.
		switch(m_ePushDIR)
		{
		case TM_PushDIR.None :
			m_fPushVelocity = 0.0f;
			m_fPushTime = 0.0f;
			break;
		}
	}

	/*******************************************************************************************************************
	 * @functionName    TM_ColliderCtrl::OnTriggerEnter
	 * @brief           충돌 이벤트 발생
	 * @param           Collider vCollider
	 * @return          void
	 *******************************************************************************************************************/
	protected virtual void OnTriggerEnter(Collider vCollider)
	{
		// Hits are handled only from the receiving side. A collider marked as weapon returns here,
		// and the other collider must be a weapon, so each contact is processed once, by the
		// target.
		if(m_vColliderHost == null || m_vColliderHost.a_vHostUnit == null || null == vCollider || m_bIsWeapon)
		{
			return;
		}
		
		TM_ColliderCtrl vWeapon = vCollider.gameObject.GetComponent<TM_ColliderCtrl>() as TM_ColliderCtrl;
		if(null == vWeapon || null == vWeapon.m_vColliderHost || null == vWeapon.m_vColliderHost.a_vHostUnit || !vWeapon.m_bIsWeapon)
		{
			return;
		}
		
		// For alliance or enemy weapons, the target's relation toward the weapon's owner must
		// equal the weapon's type, or the hit is ignored. Any other relation type hits every unit.
		switch(vWeapon.m_eRelationType)
		{
		case TM_RelationType.alliance :
		case TM_RelationType.enemy :
			if(m_vColliderHost.a_vHostUnit.GetRelationType(vWeapon.m_vColliderHost.a_vHostUnit) != vWeapon.m_eRelationType)
			{
				return;
			}
			break;
		
		default :
			break;
		}
		
		switch(m_vColliderHost.a_vHostUnit.OnHIT(vWeapon))
		{
		case TM_HitResult.Miss :
			vWeapon.m_vColliderHost.a_vHostUnit.ExecFXs(vWeapon.m_vHostMissFXs); // 무기 발사체에서 호스트에게 이펙트
			vWeapon.ExecFXs(vWeapon.m_vWeaponMissFXs); // 무기 충돌체에서 무기에게 이펙트
			m_vColliderHost.a_vHostUnit.ExecFXs(vWeapon.m_vTargetMissFXs); // 무기 발사체에서 타겟에게 이펙트
			
			// Weapon delegates run before this collider's delegates, and both run after all
			// effects.
			vWeapon.ExecDelegates(vWeapon.m_vMissDelegates);
			ExecDelegates(m_vMissDelegates);
			break;
			
		case TM_HitResult.Hit :
			vWeapon.m_vColliderHost.a_vHostUnit.ExecFXs(vWeapon.m_vHostHitFXs); // 무기 발사체에서 호스트에게 이펙트
			vWeapon.ExecFXs(vWeapon.m_vWeaponHitFXs); // 무기 충돌체에서 무기에게 이펙트
			m_vColliderHost.a_vHostUnit.ExecFXs(vWeapon.m_vTargetHitFXs); // 무기 발사체에서 타겟에게 이펙트
			
			vWeapon.ExecDelegates(vWeapon.m_vHitDelegates);
			ExecDelegates(m_vHitDelegates);
			break;
		}
		
		// This runs after any hit result, including results other than Miss and Hit. It releases
		// the missile's target only when that target is the unit just struck.
		if(null != vWeapon.m_vMissileCtrl && vWeapon.m_vMissileCtrl.a_vTarget == m_vColliderHost.a_vHostUnit)
		{
			vWeapon.m_vMissileCtrl.a_vTarget = null;
		}
	}
	
	/*******************************************************************************************************************
	 * @functionName    TM_ColliderCtrl::OnTriggerStay
	 * @brief           충돌 중 이벤트 
	 * @param           Collider vCollider
	 * @return          void
	 *******************************************************************************************************************/
	protected virtual void OnTriggerStay(Collider vCollider)
	{
		// This is called on every physics step while the overlap lasts, so the collision triggers
		// can run repeatedly for one contact.
		InvokeTriggerData(vCollider);
	}

	/*******************************************************************************************************************
	 * @functionName    TM_ColliderCtrl::InvokeTriggerData
	 * @brief           충돌 촉발 데이터 실행
	 * @param           Collider vCollider
	 * @return          void
	 *******************************************************************************************************************/
	protected virtual void InvokeTriggerData(Collider vCollider)
	{
		if(!CanInvokeTriggerData(vCollider))
		{
			return;
		}
		
		TM_TriggerData[] vTriggers = m_vColliderHost.a_vHostUnit.a_vSpawnGroup.GetTriggers(TM_TriggerType.collision);
		if(null == vTriggers)
		{
			return;
		}
		
		// Triggers run with this collider's host and its spawn group ID, not the other unit's.
		TM_GameMGR.a_inst.DoTRIGGER(vTriggers, m_vColliderHost.a_vHostUnit, m_vColliderHost.a_vHostUnit.a_vSpawnGroup.a_iID);
	}
	
	/*******************************************************************************************************************
	 * @functionName    TM_ColliderCtrl::CanInvokeTriggerData
	 * @brief           충돌 촉발 데이터 실행 가능 여부?
	 * @param           Collider vCollider
	 * @return          bool
	 *******************************************************************************************************************/
	protected virtual bool CanInvokeTriggerData(Collider vCollider)
	{
		if(null == m_vColliderHost || null == m_vColliderHost.a_vHostUnit || null == m_vColliderHost.a_vHostUnit.a_vSpawnGroup)
		{
			return false;
		}
		
		TM_ColliderCtrl vColliderCtrl = vCollider.gameObject.GetComponent<TM_ColliderCtrl>() as TM_ColliderCtrl;
		if(null == vColliderCtrl || vColliderCtrl.a_bIsWeapon || null == vColliderCtrl.a_vColliderHost || null == vColliderCtrl.a_vColliderHost.a_vHostUnit)
		{
			return false;
		}
		
		TM_UnitBase vTriggerHost = vColliderCtrl.a_vColliderHost.a_vHostUnit;
		// The check uses the other unit's data, not this host's. A unit with no data never fires
		// the trigger.
		if(null != vTriggerHost.a_vUnitBaseDB && vTriggerHost.a_vUnitBaseDB.CanTrigger()) // 트리거 대상 타입 확인
		{
			return true;
		}
		
		return false;
	}
	
	/*******************************************************************************************************************
	 * @functionName    TM_ColliderCtrl::EnableCollider
	 * @brief           충돌체 설정
	 * @param           bool bEnable
	 * @return          void
	 *******************************************************************************************************************/
	public virtual void EnableCollider(bool bEnable)
	{
		// Only colliders on this GameObject are toggled, not those on its children.
		Collider[] vColliders = gameObject.GetComponents<Collider>();
		for(int i = 0; i < vColliders.Length; ++i)
		{
			if(null != vColliders[i])
			{
				vColliders[i].enabled = bEnable;
			}
		}
	}
}
