/*
 * Drives one skill button by merging UI touch events and a named input button into pressed,
 * touched and clicked flags, and draws cooldown and overforce gauges. OnUPDATE first runs
 * UpdateKEY, which forwards key changes to OnPress and OnClick through UICamera.Notify. It then
 * checks the unit's current skill and redraws the gauges. OnLateUPDATE runs Reset, which clears
 * touched and clicked once the 0.2 s hold has passed and nothing holds the button. The collider is
 * turned on only when CanEnable allows it.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Joystick Button Ctrl")]
public class TM_JoyButtonCtrl : TM_SimpleComp
{
	[SerializeField]	protected GameObject	m_vOverForceFX	=	null;
	[SerializeField]	protected TM_GaugeCtrl[]	m_vOverForceGauge	=	null;
	[SerializeField]	protected TM_GaugeCtrl	m_vCoolDownGauge	=	null;	
	
	[SerializeField]	protected UILabel m_vCoolDownCounter	=	null;
	[SerializeField]	protected UISprite m_vDisableIMG	=	null;
	[SerializeField]	protected UISprite m_vEnableIMG		=	null;
	[SerializeField]	protected Collider2D m_vCollider	=	null;
	[SerializeField]	protected string m_strKeyName		=	null;
	[SerializeField]	protected bool m_bAutoReset			=	false;
	[SerializeField]	protected GameObject	m_vTutorialFX	=	null;
	[SerializeField]	protected GameObject m_vLock		=	null;

	//.........................................................

	protected bool m_bInitCooldownGauge = true;
	protected bool m_bInitOverforceGauge = true;
	protected bool m_bEnableIMG = true;
	//.........................................................

//.........................................................
	protected bool m_bResetTouched	=	false;
	protected bool m_bResetClicked	=	false;
	
	protected bool m_bKeyNotify		=	false;
	
	/// <summary>
	/// Set on a touch release; UpdateKEY then ignores the key until Input reports it up, so a
	/// still-held key cannot re-fire a press.
	/// </summary>
	protected bool m_bFreezeKey		=	false;		// Only after key release
	protected bool m_bKeyDown		=	false;
	protected bool m_bPressed		=	false;
	protected bool m_bClicked		=	false;
	protected bool m_bTouched		=	false;

	//---------------------------------
	
	protected float m_fTotalTIME		=	0;
	protected float m_fCoolTIME			=	0;

	protected float m_fResetTIME		=	0;

	protected float m_fOverforceCoolTIME	=	0;
	protected float m_fOverforceTotalTIME	=	0;
	protected float m_fOverforceValue	=	0;

	protected bool m_bEnabled = true;

	//---------------------------------
	public virtual void OnLateUPDATE()
	{
		Reset();
	}

    protected virtual TM_GaugeCtrl GetOverforceGauge(TM_OverforceType eTYPE)
    {
        return (m_vOverForceGauge != null && (int)eTYPE < m_vOverForceGauge.Length) ? m_vOverForceGauge[(int)eTYPE] : null;
    }

	protected virtual void UpdateKEY()
	{
		// Null Category or Null Name skip
		if( string.IsNullOrEmpty( m_strKeyName ) ) 
			return;
		
		bool bKeyDown = Input.GetButton( m_strKeyName );
		
		// Key Up step 0 ( Key Up )
		if( bKeyDown == false )
			m_bFreezeKey = false;
		
		// Only a change is forwarded: pressing sends OnPress(true) and OnClick, releasing sends
		// OnPress(false), and holding sends nothing.
		if( m_bFreezeKey || m_bKeyDown == bKeyDown )
			return;

		// Key Up step 1 ( Notify Ready )
		m_bKeyNotify = true;
		
		// m_bKeyNotify is true only during these calls, so OnPress can tell key input from touch.
		UICamera.Notify( gameObject, "OnPress", bKeyDown );
		
		if( bKeyDown ) 
			UICamera.Notify( gameObject, "OnClick", null );
		
		// Key Up step 2 ( Notify Done )
		m_bKeyNotify = false;
	}

	//---------------------------------

	protected virtual void OnPress( bool bPressed )
	{
		if( m_vCollider!=null && m_vCollider.enabled==false )
			return;

		//	버튼에서 손을때면 새로운 예약을 진행시킨다.
		if( bPressed )
		{
			//	눌린상태 처리
			if( m_bKeyNotify ) m_bKeyDown			= true;	
			else			   m_bPressed			= true;
			
			// Restarting the timer keeps touched true for at least 0.2 s, even after a quick tap.
			m_fResetTIME		= m_fResetDelay;
			m_bTouched			= true;
		}
		else
		{
			// Release only when the KeyUp occurs
			if( !m_bKeyNotify ) m_bFreezeKey = true;
			
			m_bKeyDown			= false;
			m_bPressed			= false;
		}
	}

	protected virtual void OnClick()
	{
		if( m_vCollider!=null && m_vCollider.enabled==false )
			return;

		m_fResetTIME		= m_fResetDelay;
		m_bClicked			= true;
	}

	protected virtual void Reset()
	{
		//	0.2초후에 눌린 상태로 되었는지 체크함.
		if( m_bResetTouched || m_bResetClicked )
			m_fResetTIME		=	0;

		// A pending reset request zeroes the timer so the flags clear this frame. Otherwise they
		// wait out the timer and then clear only if the button is not held; a requested reset
		// clears them even while held.
		if( m_fResetTIME > 0 )
		{
			m_fResetTIME -= Time.deltaTime;
			
			return;
		}

		bool bPressed		=	GetPressed();

		if( !bPressed || m_bResetTouched )
		{
			m_bResetTouched = false;
			m_bTouched		= false;
		}

		if( !bPressed || m_bResetClicked )
		{
			m_bResetClicked = false;
			m_bClicked		= false;
		}
	}
	
	//--------------------------------
	
	protected virtual void ResetEnableIMG( bool bEnable )
	{
		if( m_vDisableIMG != null ) 
            m_vDisableIMG.gameObject.SetActive(!bEnable);
		if( m_vEnableIMG != null )
            m_vEnableIMG.gameObject.SetActive(bEnable);
		
		m_bEnableIMG	=	bEnable;
		
		ResetEnableCtrl( bEnable );
	}

	//--------------------------------	
	
	protected virtual void ResetEnableCtrl( bool bEnable )
	{
		//	버튼을 사용못하게 만드는것은
		//	가능하다면 먼저 해준다.
		if( bEnable==false )
			ReleaseKEY();

		if( m_vCollider ==null )
			return;

		//	버튼을 사용하게 만드는것은.
		//	쿨다운중일때는 실행하지 않음.
		if( bEnable == false || CanEnable()==true )
			m_vCollider.enabled	= bEnable;
	}
	
	protected virtual bool CanEnable()
	{
		// False when the enabled image is off, EnableCtrl turned the button off, or cooldown is
		// running with both counter and gauge assigned.
		return (m_bEnableIMG==false 
			|| m_bEnabled == false
			|| ((m_vCoolDownCounter!=null
			&& m_vCoolDownGauge!=null
			&& m_fCoolTIME > 0
			&& m_fTotalTIME >0))
            ? false 
            : true);
	}

	//--------------------------------	
	protected const float	m_fResetDelay = 0.2f;
	void CanUseSkill( TM_UnitBase vUNIT )
	{
		// The group check runs only at zero cooldown, and the AI skill is used when both skills
		// exist. Hit-reaction groups and item skills switch the button off; other groups, or no
		// skill, switch it on.
		if( vUNIT.a_vAISkill != null || vUNIT.a_vActiveSkill != null )
		{
			//	쿨타임이면 체크 하지 않음.
			if( m_fCoolTIME == 0 )
			{
				TM_SkillBase vSkill = vUNIT.a_vAISkill != null ? vUNIT.a_vAISkill : vUNIT.a_vActiveSkill;

				//	피격스킬 이면 모션 중단x
				switch( vSkill.GetSkillGROUP() )
				{
					case TM_SkillGroup.TakeDown	:
					case TM_SkillGroup.AirBorne	:
					case TM_SkillGroup.Stun		:
					case TM_SkillGroup.Linked_TakeDown	:
					case TM_SkillGroup.Linked_AirBorne	:
					case TM_SkillGroup.Linked_Stun		:
					case TM_SkillGroup.ITEMSKILL		:
						if( m_bEnableIMG )
							ResetEnableIMG( false );
					return;
					
					default:
						if( !m_bEnableIMG )
							ResetEnableIMG( true );
					return;
				}
			}
		}

		if( !m_bEnableIMG )
			ResetEnableIMG( true );
	}

	public virtual void OnUPDATE( TM_UIBaseEx vHostUI, TM_UnitBase vUNIT )
	{
		TM_GaugeCtrl vBasicGauge = GetOverforceGauge(TM_OverforceType.Basic);
		TM_GaugeCtrl vRealGauge  = GetOverforceGauge(TM_OverforceType.Real);

		UpdateKEY();

		CanUseSkill( vUNIT );

		//	쿨타임 처리를 해준다.
		if( m_vCoolDownGauge!=null && m_vCoolDownCounter!=null )
		{
			if( m_fCoolTIME > 0 && m_fTotalTIME > 0 )
			{
				m_vCoolDownCounter.gameObject.SetActive( true );
				m_vCoolDownGauge.gameObject.SetActive( true );
				
				ResetEnableCtrl( false );

				if( m_bInitCooldownGauge )
				{
					// Remaining over total: 2.5 s of 5 s gives 0.5. The counter line below then
					// shows (int)2.5 + 1 = 3.
					m_vCoolDownGauge.InitValue( m_fCoolTIME/m_fTotalTIME );
					m_bInitCooldownGauge = false;

					if(m_vOverForceFX != null)
						m_vOverForceFX.SetActive(false);
				}
				else
				{
					m_vCoolDownGauge.ResetValue( m_fCoolTIME/m_fTotalTIME );
				}
				
				//	쿨타임 스킬이면 0.0 ~ 4.0으로 알려주기 때문에 +1 해준다
				m_vCoolDownCounter.text	= ( (int)m_fCoolTIME +1 ).ToString();

				if( vBasicGauge != null && vRealGauge != null )
				{
					vBasicGauge.gameObject.SetActive( false );
					vRealGauge.gameObject.SetActive( false );
					// Flags the overforce gauges to snap with InitValue when they reappear after
					// cooldown.
					m_bInitOverforceGauge = true;
				}
			}
			else
			{
				m_vCoolDownCounter.gameObject.SetActive( false );
				m_vCoolDownGauge.gameObject.SetActive( false );
				ResetEnableCtrl( true );
				m_bInitCooldownGauge = true;
				float fLimitGauge = TM_FormulaData.GetFormulaData(TM_StatType.OverForceMinimumDB) == null ? 0.0f : TM_FormulaData.GetFormulaData(TM_StatType.OverForceMinimumDB).a_vParam[0];
				if( vBasicGauge != null && vRealGauge != null )
				{
					if( m_fOverforceCoolTIME > 0 && m_fOverforceTotalTIME > 0 )
					{
						vBasicGauge.gameObject.SetActive( true );
						vRealGauge.gameObject.SetActive( true );
						// Fill grows as overforce cooldown runs out: 3 s left of 4 gives 0.25.
						float fValue = 1.0f - m_fOverforceCoolTIME/m_fOverforceTotalTIME;

						if( m_bInitOverforceGauge )
						{
							vBasicGauge.InitValue( fValue );
							vRealGauge.InitValue( fValue );
							m_bInitOverforceGauge = false;
						}
						else
						{
							// After the first frame the basic gauge follows only below the formula
							// threshold, which is 0 when that data is missing; the real gauge
							// always follows.
							if(fValue < fLimitGauge)
								vBasicGauge.ResetValue( fValue );
							vRealGauge.ResetValue( fValue );
						}

						if(m_vOverForceFX != null)
							m_vOverForceFX.SetActive(false);
					}
					else
					{
						if(m_vOverForceFX != null)
							m_vOverForceFX.SetActive(true);
						vBasicGauge.gameObject.SetActive( false );
						vRealGauge.gameObject.SetActive( false );
					}
				}
			}
		}
	}

	public virtual string GetKeyName()
	{
		return m_strKeyName;
	}
	
	public virtual void ResetSKILL( TM_CharSkillBase vSKILL )
	{
		ResetEnableIMG( true );
	}

	//	쿨타임중일때는
	//	스킬버튼이 쿨타임중이므로
	//	콜라이더를 활성 비활성화 시키면 안된다

	public virtual void EnableCtrl( bool bEnable )
	{
		// Stored before ResetEnableCtrl so that CanEnable sees the new value.
		m_bEnabled = bEnable;
		ResetEnableCtrl( bEnable );
	}
	
	//	현재 상태로 강제로 ResetPress를 호출시킨다
	public virtual void ReleasePRESS()
	{
		OnPress( false );
	}
	
	public virtual void ReleaseKEY()
	{
		// Sent outside UpdateKEY, so OnPress also freezes the key until it is released.
		UICamera.Notify( gameObject, "OnPress", false );
	}

	public virtual void ResetTouched()
	{
		m_bResetTouched		= true;
	}
	
	public virtual void ResetClicked()
	{
		m_bResetClicked		= true;
	}
		
	
	public virtual bool GetPressed()
	{
		return m_bPressed || m_bKeyDown;
	}

	public virtual bool GetTouched()
	{
		if( m_bTouched == false )
			return false;

		// Reading a true flag with auto reset requests a reset, so the next Reset clears it
		// regardless of the timer.
		if( m_bAutoReset && m_bResetTouched == false)
			m_bResetTouched		= true;

		return true;
	}

	public virtual bool GetClicked()
	{
		if( m_bClicked == false )
			return false;

		if( m_bAutoReset && m_bResetClicked == false )
			m_bResetClicked		= true;

		return true;
	}

	public bool a_bLockSlot
	{
		set { if(m_vLock) m_vLock.SetActive(value); }
	}

	public bool a_bTutorialFX
	{
		set 
		{ 
			if( m_vTutorialFX )
				m_vTutorialFX.SetActive( value );	
		}
	}
}
