/*
 * Base Unity component for a game unit. It keeps HP and max HP, reads combat stats from a unit
 * database object, and owns the weapon colliders, the overhead gauges and popups, and the network
 * sync state. Each frame a driver calls OnPreUPDATE (host and dodge timers), OnUPDATE
 * (regeneration or death) and OnLateUPDATE (hit-sync timer and distance-based UI culling). A hit
 * enters through OnHIT, which records the victim on the attacker's collider host so each swing
 * counts once. CalcDAMAGE then applies HP, rewards and triggers locally when offline; when online
 * it queues a CS_DEFEND_REQ, and OnCS_DEFEND_ACK applies the result. CanREV gates most sending and
 * rewarding, and death runs OnDIE, then DoDIE, then DoLEAVE, which fires leave triggers,
 * broadcasts deletion, unregisters and destroys the root object.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An empty menu path keeps this component out of Unity's Add Component menu.
/// </summary>
[AddComponentMenu("")]
public class TM_UnitBase : TM_CompBase
{
	//------------------------------------------------------------------------
	#region Member Variables
	protected TM_UnitType	m_eUnitTYPE = TM_UnitType.None;

	/// <summary>
	/// When set, ResetPOS and DoLEAVE act on this object instead of this.gameObject.
	/// </summary>
	protected GameObject	m_vROOT = null;
	/// <summary>
	/// Sent as the target ID in defend requests and compared with the main character's ID to find
	/// the local player's unit; ResetHostID() copies it into m_lHostID.
	/// </summary>
	protected long			m_lUnitID = 0;
	/// <summary>
	/// Outgoing AI id placed in CC_UNIT_DATA; online, ChangeAI writes here instead of resetting
	/// skills locally.
	/// </summary>
	protected int			m_iNextAI = 0;
	protected bool			m_bRunTO = false;
	protected byte			m_btTEAM = (byte)TM_TeamType.none;
	/// <summary>
	/// Set from stage data in OnDIE, cleared on revival, and copied both ways through CC_UNIT_DATA.
	/// </summary>
	protected float			m_fRemainRevivalTime = 0f;
	
	[SerializeField]	protected TM_TriggerUnitType	m_eTriggerUnitTYPE;

		/// <summary>
		/// Its a_dicHIT records the units already struck by the current weapon activation, so every
		/// enable or disable of weapons clears it.
		/// </summary>
		[SerializeField]	protected TM_ColliderHostCtrl	m_vColliderHost = null;

		[SerializeField]	protected Vector3		m_vCamOffset = Vector3.zero;
		/// <summary>
		/// Optional gauge template: if it is assigned but inactive, no gauge is created; if it is
		/// null, a default resource path is used.
		/// </summary>
		[SerializeField]	protected GameObject	m_vDynamicGaugeObject = null;
		[SerializeField]	protected GameObject	m_vSpeechBubbleObject = null;

		/// <summary>
		/// Played on level-up only when a_eTriggerUnitTYPE is Main; m_vLevelUpFX below plays for
		/// every unit.
		/// </summary>
		[SerializeField]	protected GameObject	m_vMainLevelUpFX = null;
		[SerializeField]	protected GameObject	m_vLevelUpFX = null;
		[SerializeField]	protected GameObject	m_vEnterFX = null;

		[SerializeField]	protected TM_DamageCtrl	m_vDamageCtrl = null;
		[SerializeField]	protected Transform		m_vCamTarget = null;

	/// <summary>
	/// Disabled in Awake and toggled by EnableWeapon and EnableAllWeapon.
	/// </summary>
	[SerializeField]	protected TM_ColliderCtrl[]	m_vWeapons = null;
	/// <summary>
	/// Indexed by the part ID byte passed to ResetMeshPart.
	/// </summary>
	[SerializeField]	protected GameObject[]		m_vMeshParts = null;

	/// <summary>
	/// Entry 0 doubles as the hit point; an index outside the array makes GetDockingPoint fall back
	/// to this transform.
	/// </summary>
	[SerializeField]	protected Transform[]		m_vDocks = null;

	/// <summary>
	/// Unscaled size values; a_fHeight and a_fRadius multiply them by the transform's lossy scale.
	/// </summary>
	[SerializeField]	protected float		m_fHeight = 0f;
	[SerializeField]	protected float		m_fRadius = 0f;

	/// <summary>
	/// Its active state is the invulnerability flag: CanAttack returns false while this object is
	/// active.
	/// </summary>
	[SerializeField]	protected GameObject	m_vImmotalFX = null;

	//................
	// Network
	protected const float	m_fHitSyncDELAY = 1.0f;
	
	/// <summary>
	/// Seconds that one received CC_UNIT_DATA keeps CanREV true for units that are not Char net
	/// objects.
	/// </summary>
	protected const float	m_fHostDELAY = 5.0f;
	protected float			m_fHostTIME = 0f;
	/// <summary>
	/// Compared with the local account serial in CanREV and overwritten by each incoming
	/// CC_UNIT_DATA.
	/// </summary>
	protected long			m_lHostID = 0;

	/// <summary>
	/// Chooses the message path in SendCC_UNIT: Unit sends spawn-linked unit data, while Char sends
	/// only from the main character.
	/// </summary>
	protected TM_NetOBJType			m_eNetHostTYPE = TM_NetOBJType.Unit;
	
	protected TM_UnitType			m_eNextTargetTYPE = TM_UnitType.None;
	protected long					m_lNextTargetID = 0;
	
	/// <summary>
	/// The "Next" fields are outgoing values packed by GetCC_UNIT_DATA; the "Net" fields below hold
	/// values received.
	/// </summary>
	protected int					m_iNextSKILL = 0;
	protected int					m_iNextSEED = 0;

	protected int		m_iNetSKILL = 0;
	/// <summary>
	/// Last received seed; ApplyNetSEED reseeds the shared random generator from it before each
	/// damage roll.
	/// </summary>
	protected int		m_iNetSEED = 0;
	
	//................
	// Statistics

	/*abnormal*/
	protected int		m_iNextRevival = 0;
	protected int		m_iRevival = 0;

	/*advanced*/
	protected int	m_iKILL = 0;
	protected int	m_iDEATH = 0;
	protected int	m_iKICKDEATH = 0;
	/// <summary>
	/// Accumulated offline raid damage, fed to the game panel's damage calculation.
	/// </summary>
	protected long	m_lDAMAGE = 0;
	/// <summary>
	/// Acknowledged damage dealt to stage bosses; divided by the boss's max HP it gives
	/// m_fPlunderContribution.
	/// </summary>
	protected long	m_lDmgCrystal = 0;
	protected float m_fPlunderContribution = 0f;

	/// <summary>
	/// Combined with the character DB's auto type in a_isAutoPlay.
	/// </summary>
	protected bool	m_bAutoPlay = true;
	protected int	m_iMonsterKILL = 0;

	//................
	// Cache
	protected int		m_iGuildSymbolID = 0;
	protected string	m_strNickName = string.Empty;
	protected string	m_strGuildName = string.Empty;
	/// <summary>
	/// Counts down in OnLateUPDATE; a CC_UNIT broadcast from an acknowledgement is allowed only
	/// once it reaches zero or below.
	/// </summary>
	protected float		m_fHitSyncTIME = 0f;

	protected GameObject			m_vLevelupNoticePopup = null;
	/// <summary>
	/// Source of stats, EXP, gold and drops; most methods return early when it is null.
	/// </summary>
	protected TM_UnitBaseDB			m_vUnitBaseDB = null;
	protected TM_SpawnData			m_vSpawnData = null;

	/// <summary>
	/// Set through EnableFall; CanFall requires it to be non-null.
	/// </summary>
	protected TM_ColliderObjCtrl		m_vFall = null;
	protected TM_GaugeCtrl				m_vGaugeEXP = null;
	protected TM_GaugeCtrl				m_vGaugeHP = null;

	protected TM_DynamicSpeechBubbleCtrl	m_vSpeechBubbleCtrl = null;
	protected TM_DynamicGaugeCtrl			m_vDynamicGaugeCtrl = null;

	protected GameObject						m_vMoveToBossBTN = null;

	protected UILabel	m_vLevelUI = null;

	/// <summary>
	/// Hysteresis for the overhead UI: shown inside 15 units, hidden beyond 16. At 15.5 units
	/// neither branch fires, so the current state stays and the UI does not flicker at the edge.
	/// </summary>
	[SerializeField]   protected float		m_fOutBoundUI = 16f;
	[SerializeField]   protected float		m_fInBoundUI = 15f;

	[SerializeField]   protected string		m_strUnitNameKEY = string.Empty;

	protected float     m_fAIOverforceRate     = 1f;
	protected float     m_fNextOverforceRate   = 1f;
	/// <summary>
	/// Multiplies each damage component this unit deals in CalcDAMAGE; m_fNextOverforceRate is the
	/// value broadcast.
	/// </summary>
	protected float     m_fActiveOverforceRate = 1f;

	/// <summary>
	/// Target position used for return skills, synced through CC_FIXLOCATION.
	/// </summary>
	protected Vector3	m_vBasePOS = Vector3.zero;

	protected float		m_fNOTATTACKTIME    = 180f;
	/// <summary>
	/// Counted down to zero by UpdateDodge.
	/// </summary>
	protected float		m_fDodgeTime		= 0f;
	protected bool      m_bHideUnitUIOnDIE  = false;
	/// <summary>
	/// True only from ResetWarped until the end of that frame.
	/// </summary>
	protected bool      m_bIsWarped			= false;
	/// <summary>
	/// While set, CanFall returns false.
	/// </summary>
	protected bool		m_bInWall			= false;
	protected bool      m_bIsDead			= false;

	//................
	// Parameter
	
	/*advanced*/
	protected int		m_iRecoverHP = 0;

	/// <summary>
	/// Seconds until the next regeneration tick; ResetSTATs and ResetRecoverTime set it to the DB's
	/// recover delay.
	/// </summary>
	protected float		m_fRecoverTime = -1f;
	
	protected int		m_iMaxHP = 0;
	protected int		m_iHP = 0;

	/// <summary>
	/// When false, distance culling is skipped and ResetUnitUI shows the UI at once.
	/// </summary>
	[SerializeField]   protected bool		m_bCheckUnitUI = true;

	/// <summary>
	/// A value of 0 means unregistered; the ID is also the key written into attackers' hit
	/// dictionaries.
	/// </summary>
	protected int		m_iID = 0;	/* dynamically created network id */
	#endregion Member Variables


	//------------------------------------------------------------------------
	#region MonoBehaviour
	protected override void Awake()
	{
		// base.Awake runs first, then the weapons start disabled so no collider hits before an
		// attack enables it.
		base.Awake();

		this.InitWeapon();
	}
	
	/// <summary>
	/// Clears the hit record, disables each assigned collider and flags it as a weapon; null
	/// entries are skipped.
	/// </summary>
	protected virtual void InitWeapon()
	{
		if(null != m_vColliderHost)
			m_vColliderHost.a_dicHIT.Clear();

		if(null == m_vWeapons)
			return;

		for(int i=0; i<m_vWeapons.Length; ++i)
		{
			if(null != m_vWeapons[i])
			{
				m_vWeapons[i].EnableCollider(false);
				m_vWeapons[i].a_bIsWeapon = true;
			}
		}
	}
	
	protected override void OnDestroy()
	{
		// The gauge and speech bubble are created outside this object, so their delete delegates
		// are run here before unregistering.
		if(m_vDynamicGaugeCtrl != null)
			m_vDynamicGaugeCtrl.ExeuteDeleteDelegate();
			
		if(m_vSpeechBubbleCtrl != null)
			m_vSpeechBubbleCtrl.ExeuteDeleteDelegate();

		// Returns early if DoLEAVE already unregistered, because m_iID is then 0.
		this.UnRegUNIT();

		base.OnDestroy();
	}
	#endregion MonoBehaviour


	
	#region Internal Method
	/// <summary>
	/// Runs every late update; it toggles the gauges and level label only when crossing the in/out
	/// distance bounds.
	/// </summary>
	protected virtual void CheckBoundUnitUI()
	{
		if(false == m_bCheckUnitUI)
			return;

		// Also stops once EnableUnitUI(false, true) has detached all three references, so detached
		// UI is never shown again from here.
		if(null == m_vGaugeEXP && null == m_vGaugeHP && null == m_vLevelUI)
			return;

		TM_UIBaseEx vUI = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
		
		// Needs a TM_UIBaseEx whose 3D camera has a target; the distance is measured to that
		// target.
		if(null == vUI || null == vUI.a_vCamera3D || null == vUI.a_vCamera3D.a_vTarget)
			return;

		// Squared distances avoid a square root; an in-bound of 15 compares against 225.
		float fSqrDistance = (this.transform.position - vUI.a_vCamera3D.a_vTarget.transform.position).sqrMagnitude;
		
		bool bUnitUIEnabled = IsUnitUIEnabled();

		if(false == bUnitUIEnabled && fSqrDistance < m_fInBoundUI*m_fInBoundUI)
		{
			this.EnableUnitUI(true, false);
		}
		else if(true == bUnitUIEnabled && fSqrDistance > m_fOutBoundUI*m_fOutBoundUI)
		{
			this.EnableUnitUI(false, false);
		}
	}
	
	/// <summary>
	/// Any one active element counts as enabled.
	/// </summary>
	protected virtual bool IsUnitUIEnabled()
	{
		if(m_vGaugeEXP != null && m_vGaugeEXP.gameObject.activeSelf)
			return true;

		if(m_vGaugeHP != null && m_vGaugeHP.gameObject.activeSelf)
			return true;

		if(m_vLevelUI != null && m_vLevelUI.gameObject.activeSelf)
			return true;

		return false;
	}

	/// <summary>
	/// Shows or hides all three elements; with bDetach, hiding also drops the references.
	/// </summary>
	protected virtual void EnableUnitUI(bool bEnable, bool bDetach)
	{
		if(null != m_vGaugeEXP)
			m_vGaugeEXP.gameObject.SetActive(bEnable);

		if(null != m_vGaugeHP)
			m_vGaugeHP.gameObject.SetActive(bEnable);
		
		if(null != m_vLevelUI)
			m_vLevelUI.gameObject.SetActive(bEnable);

		if(false==bEnable && bDetach)
		{
			m_vGaugeEXP = null;
			m_vGaugeHP = null;
			m_vLevelUI = null;
		}
	}

	/// <summary>
	/// Hides the button and drops the reference, so later calls do nothing.
	/// </summary>
	protected virtual void DetachMoveToBossBTN()
	{
		if(null != m_vMoveToBossBTN)
		{
			m_vMoveToBossBTN.SetActive(false);
			m_vMoveToBossBTN = null;
		}
	}

	protected virtual void ResetLevelUI()
	{
		if(null == m_vLevelUI || null == m_vUnitBaseDB)
			return;

		// The level is formatted through a localisation key.
		this.ResetFormatKEY(m_vLevelUI, "text_key_ui_format_level", m_vUnitBaseDB.a_iLevel);
	}

	/// <summary>
	/// Ratio of level EXP to the level's max EXP, or 0 when max is 0; for example 30/120 gives
	/// 0.25. Uses InitValue here, while UpdateGaugeEXP uses ResetValue.
	/// </summary>
	protected virtual void InitGaugeEXP()
	{
		if(null == m_vGaugeEXP || null == m_vUnitBaseDB)
			return;

		m_vGaugeEXP.InitValue(m_vUnitBaseDB.a_lMaxEXP>0 ? (float)m_vUnitBaseDB.a_lLevelEXP/(float)m_vUnitBaseDB.a_lMaxEXP : 0f);

		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		// The game panel's EXP display is refreshed only for the local main character.
		if(null != vPlayUI && vPlayUI.a_vMainChar == this)
			vPlayUI.a_vGamePanel.UpdateExpValue(vPlayUI);
	}
	
	protected virtual void InitGaugeHP()
	{
		// Negative HP is floored to 0 so the ratio and label never go below zero; the ratio is HP
		// over max HP, e.g. 250/1000 = 0.25.
		if(0 > m_iHP)    m_iHP = 0;

		float fPercent = this.a_intTOfloat;

		if(null != m_vGaugeHP)
		{
			m_vGaugeHP.ResetValueUI(m_iHP);
			m_vGaugeHP.InitValue(fPercent);
		}
		
		if(null != m_vDynamicGaugeCtrl)
			m_vDynamicGaugeCtrl.a_fInitializeValue = fPercent;

		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

		if(null != vPlayUI && null != vPlayUI.a_vMainChar)
		{
			if(vPlayUI.a_vMainChar == this)
				vPlayUI.a_vGamePanel.UpdateHPValue(vPlayUI);
		}
	}

	protected virtual void UpdateGaugeEXP()
	{
		if(null == m_vGaugeEXP || null == m_vUnitBaseDB)
			return;

		m_vGaugeEXP.ResetValue(m_vUnitBaseDB.a_lMaxEXP>0 ? (float)m_vUnitBaseDB.a_lLevelEXP/(float)m_vUnitBaseDB.a_lMaxEXP : 0f);

		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if(null != vPlayUI && vPlayUI.a_vMainChar == this)
			vPlayUI.a_vGamePanel.UpdateExpValue(vPlayUI);
	}
	
	/// <summary>
	/// Same steps as InitGaugeHP, but it writes reset values, for changes during play.
	/// </summary>
	protected virtual void UpdateGaugeHP()
	{
		if(0 > m_iHP)    m_iHP = 0;

		float fPercent = this.a_intTOfloat;

		if(null != m_vGaugeHP)
		{
			m_vGaugeHP.ResetValueUI(m_iHP);
			m_vGaugeHP.ResetValue(fPercent);
		}
		
		if(null != m_vDynamicGaugeCtrl)
			m_vDynamicGaugeCtrl.a_fResetValue = fPercent;

		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

		if(null != vPlayUI && null != vPlayUI.a_vMainChar)
		{
			if(vPlayUI.a_vMainChar == this)
				vPlayUI.a_vGamePanel.UpdateHPValue(vPlayUI);
		}
	}
	
	/// <summary>
	/// Per-frame HP logic. It skips when there is no DB or play is disabled, and a unit at full HP
	/// returns before the death check.
	/// </summary>
	protected virtual void UpdateHP()
	{
		if(null==m_vUnitBaseDB || false==TM_UIBase.a_bCanPlay)
			return;

		if(m_iHP >= m_iMaxHP)
			return;

		// A unit flagged dead is forced to 0 HP.
		if(true==this.IsDead())
		{
			m_iHP = 0;
		}
		
		if(0 >= m_iHP)
		{
			// OnDIE starts only while CanControl holds, i.e. while IsDead is false.
			if(true==this.CanControl())
				this.StartCoroutine(OnDIE());
			
			return;
		}

		//.........

		if(TM_UIBase.a_bCanUseNET && TM_UnitType.Char==a_eUnitTYPE)
		{
			if(true==this.CanREV())	return;
		}
		
		if(m_iRecoverHP <= 0)   return;
		
		float fRecoverDelay = m_vUnitBaseDB.GetRecoverDelay();
		
		if(0.0f >= fRecoverDelay)   return;
		
		// An active skill pauses regeneration and pushes the timer back to at least one full
		// delay.
		if(null != a_vActiveSkill)
		{
			if(m_fRecoverTime < fRecoverDelay)
				m_fRecoverTime = fRecoverDelay;

			return;
		}
		
		m_fRecoverTime -= Time.deltaTime;
		
		// bDelay is set when at least one tick is due this frame.
		bool bDelay = (0.0f >= m_fRecoverTime) ? true : false;
		int iRecover = 0;
		
		// Catches up missed ticks. With delay 2 s and recover 5: a timer at -0.2 becomes 1.8 with
		// 5 HP, and a long frame leaving -4.5 loops three times to 1.5 with 15 HP.
		while(0.0f >= m_fRecoverTime)
		{
			m_fRecoverTime += fRecoverDelay;
			iRecover += m_iRecoverHP;
		}

		// If this heal would fill HP, the timer restarts at a full delay, so regeneration after
		// the next damage waits a whole interval.
		if(m_iHP + iRecover >= m_iMaxHP)
			m_fRecoverTime = fRecoverDelay;
		
		if(0 == iRecover)   return;
		
		if(TM_UIBase.a_bCanUseNET && TM_UnitType.Char==a_eUnitTYPE)
		{
			// HP is left unchanged here; OnCS_DEFEND_ACK subtracts a received damage value and
			// clamps to max HP, so a negative value there raises HP.
			this.SendCS_DEFEND_REQ(0, 0, 0, -iRecover, false, null, null);	// 최초인자 0(명중), 1(피해치유)
		}
		else
		{
			// Offline the heal is applied directly and capped at max HP.
			m_iHP += iRecover;
			
			if(m_iHP >= m_iMaxHP)
				m_iHP = m_iMaxHP;

			if(true==bDelay)
				this.UpdateGaugeHP();
		}
	}
	
	protected virtual void UpdateHostTIME()
	{
		// Once this reaches 0, CanREV is false for units that are not Char net objects.
		if(0.0f >= m_fHostTIME)		return;
		
		m_fHostTIME -= Time.deltaTime;
		
		if(0.0f > m_fHostTIME)      m_fHostTIME = 0.0f;
	}
	
	protected virtual void UpdateDodge()
	{
		if(0.0f >= m_fDodgeTime)		return;
		
		m_fDodgeTime -= Time.deltaTime;
		
		if(0.0f > m_fDodgeTime)      m_fDodgeTime = 0.0f;
	}

	/// <summary>
	/// Reseeds the shared generator with the last received seed, draws the next seed, and stores it
	/// as both the outgoing and the incoming seed, so successive hits follow one chained sequence.
	/// A seed of 0 means none was received and nothing changes.
	/// </summary>
	protected virtual void ApplyNetSEED()
	{
		if(false==TM_UIBase.a_bCanUseNET)		return;
		if(0==m_iNetSEED)		return;

		TM_Util.RandomSeed(m_iNetSEED);
		m_iNextSEED = TM_Util.Random();

		m_iNetSEED = m_iNextSEED;
	}
	
	/// <summary>
	/// Called for each accepted hit, so regeneration waits a full delay after taking damage.
	/// </summary>
	protected virtual void ResetRecoverTime()
	{
		if(null == m_vUnitBaseDB)   return;

		m_fRecoverTime = m_vUnitBaseDB.GetRecoverDelay();
	}
	
	protected virtual void ResetSTATs()
	{
		if(null == m_vUnitBaseDB)   return;

		// Max HP is HP plus ExtraHP, e.g. 800 + 200 = 1000, and current HP is refilled to that
		// value.
		m_iMaxHP = m_vUnitBaseDB.GetSTAT(TM_StatType.HP) + m_vUnitBaseDB.GetSTAT(TM_StatType.ExtraHP);
		m_iHP  = m_iMaxHP;

		m_iRecoverHP = m_vUnitBaseDB.GetSTAT(TM_StatType.Recover);
		m_fRecoverTime = m_vUnitBaseDB.GetRecoverDelay();
	}

	protected virtual void AddDropITEM(TM_ItemGroupData vDropGroup)
	{
		if(null == m_vUnitBaseDB || null == vDropGroup)		return;
		
		m_vUnitBaseDB.AddDropITEM(vDropGroup, (byte)0);
	}

	/// <summary>
	/// Gold passes through the formula range pick and bound check; if the result is 0 or less,
	/// nothing is granted.
	/// </summary>
	protected virtual void AddGold(long lGold)
	{
		if(null == m_vUnitBaseDB || 0 >= lGold)			return;

		lGold = TM_FormulaData.PickRANGE(TM_StatType.DropGoldI, lGold);
		lGold = TM_FormulaData.CheckBOUND(TM_StatType.DropGoldB, lGold);

		if(0 >= lGold)		return;

		m_vUnitBaseDB.AddGold(lGold);
		m_vUnitBaseDB.EventGold(lGold);
	}

	/// <summary>
	/// Rejects EXP when this unit has no HP left or CanREV, or when any input is not positive.
	/// </summary>
	protected virtual void AddEXP(long lEXP, int iDamage, int iMaxHP)
	{
		if(null==m_vUnitBaseDB || 0>=lEXP || 0>=iDamage || 0>=iMaxHP || 0>=m_iHP || true==this.CanREV())	return;

		// EXP is scaled by the share of the victim's max HP dealt: 100 EXP, 250 damage and 1000
		// max HP give 25.
		float fEXP = (float)lEXP * (float)iDamage / (float)iMaxHP;
		fEXP = TM_FormulaData.PickRANGE(TM_StatType.DropExpI, fEXP);
		fEXP = TM_FormulaData.CheckBOUND(TM_StatType.DropExpB, fEXP);

		if(0 >= fEXP)		return;

		// Online, a gain that would level the unit is sent as a request with the current EXP and
		// new level, and nothing is applied locally.
		if(true==TM_UIBase.a_bCanUseNET)
		{
			int iLevel = m_vUnitBaseDB.CanLevelup(fEXP);
			
			if(0 < iLevel)
			{
				this.SendCS_DEFEND_REQ(4, 0, m_vUnitBaseDB.a_lEXP, iLevel, false, null, null);
				
				return;
			}
		}

		// AddEXP returns true on level-up; the event bonus from EventEXP is passed as its second
		// argument.
		if(m_vUnitBaseDB.AddEXP(fEXP, m_vUnitBaseDB.EventEXP(fEXP)))
		{
			OnUnitLevelUP(true);
			this.SendCC_UNIT(false, true);
			TM_UIBase.a_vCurrentUI.BeginLevelupLabelUI();
			// The level showoff is skipped for units that CanREV.
			if(false == CanREV())
				TM_ChatCtrl.CheckShowoff(M4NetCommon.SHOW_TYPE.Char, M4NetCommon.SHOW_KIND.Level, M4NetCommon.SHOW_ACTION_TYPE.None, m_vUnitBaseDB.a_iLevel, null);
		}
		else
			this.UpdateGaugeEXP();
	}

	protected virtual void AddPoint(long lPoint)
	{
        if(null==m_vUnitBaseDB || 0>=lPoint)	return;

		m_vUnitBaseDB.AddPoint(lPoint);
	}

	/// <summary>
	/// Raises the stored EXP to lExp if that is higher (it never lowers it), then adds lAddExp.
	/// </summary>
	public void DoLevelUp(long lExp, int lAddExp)
	{
		if(null == m_vUnitBaseDB)  return;
		
		if(lExp > m_vUnitBaseDB.a_lEXP) m_vUnitBaseDB.a_lEXP = lExp;
		
		if(m_vUnitBaseDB.AddEXP(lAddExp, 0))
		{
			OnUnitLevelUP(true);
			// The level label, showoff and level-up defend request are sent only when this unit
			// does not CanREV and a UI exists.
			if(false==this.CanREV() && null != TM_UIBase.a_vCurrentUI)
			{
				TM_UIBase.a_vCurrentUI.BeginLevelupLabelUI();
				TM_ChatCtrl.CheckShowoff(M4NetCommon.SHOW_TYPE.Char, M4NetCommon.SHOW_KIND.Level, M4NetCommon.SHOW_ACTION_TYPE.None, m_vUnitBaseDB.a_iLevel, null);
				this.SendCS_DEFEND_REQ(1, 0, 0, m_iMaxHP, false, null, null);   // 최초인자 0(명중), 1(레벨업 or 체력치유)
			}
		}
	}

	protected virtual void OnUnitLevelUP(bool bExecFX)
	{
		// Stats come first so max HP is already new when the gauges read it; ResetSTATs also
		// refills HP.
		this.ResetSTATs();
		this.InitGaugeEXP();
		this.InitGaugeHP();
		this.ResetLevelUI();

		if(true==bExecFX)
		{
			if(TM_TriggerUnitType.Main==a_eTriggerUnitTYPE)
			{
				if(null!=m_vMainLevelUpFX)		InvokeFX(m_vMainLevelUpFX);
			}
			
			if(null!=m_vLevelUpFX)		InvokeFX(m_vLevelUpFX);
		}
	}
	
	/// <summary>
	/// Triggers are deferred to the end of the frame through a coroutine.
	/// </summary>
	protected virtual void DoSpawnTRAP(TM_TriggerType eType)
	{
		StartCoroutine(CoroutineSpawnTRAP(eType));
	}
	
	protected virtual IEnumerator CoroutineSpawnTRAP(TM_TriggerType eType)
	{
		// The spawn group is read before the yield. Group-specific triggers fire first, then
		// global triggers of the same type.
		TM_SpawnGroupData vSpawnGroup = a_vSpawnGroup;
		if(null == vSpawnGroup)		yield break;

		yield return new WaitForEndOfFrame();

		TM_GameMGR.a_inst.DoTRIGGER(vSpawnGroup.GetTriggers(eType), this, vSpawnGroup.a_iID);

		TM_GameMGR.a_inst.DoTRIGGER(eType, this);		
	}
	
	/// <summary>
	/// Runs immediately. Leave triggers receive a null host; DoLEAVE calls this right before
	/// destroying the object.
	/// </summary>
	protected virtual void OnSpawnTRAP(TM_TriggerType eType)
	{
		TM_SpawnGroupData vSpawnGroup = a_vSpawnGroup;
		if(null == vSpawnGroup)		return;

		TM_OBJBase hHost = (TM_TriggerType.leave==eType) ? null : this;

		TM_GameMGR.a_inst.DoTRIGGER(vSpawnGroup.GetTriggers(eType), hHost, vSpawnGroup.a_iID);

		TM_GameMGR.a_inst.DoTRIGGER(eType, hHost);	
	}
	#endregion Internal Method



	#region External Method - Common
	protected virtual void EnableAllWeapon(bool bEnable)
	{
		// The hit record is cleared first, so the next activation can strike every unit again.
		if(null != m_vColliderHost)
			m_vColliderHost.a_dicHIT.Clear();
		
		if(null == m_vWeapons)		return;
		for(int i=0; i<m_vWeapons.Length; ++i)
		{
			if(null != m_vWeapons[i])
				m_vWeapons[i].EnableCollider(bEnable);
		}
	}

	/// <summary>
	/// Enables one weapon by index and clears the hit record; an index past the array end is
	/// ignored.
	/// </summary>
	protected virtual void EnableWeapon(int iWeapon)
	{
		if(null != m_vWeapons && iWeapon < m_vWeapons.Length && null != m_vWeapons[iWeapon])
			m_vWeapons[iWeapon].EnableCollider(true);

		if(null != m_vColliderHost)
			m_vColliderHost.a_dicHIT.Clear();
	}

	protected virtual void DisableWeapon()
	{
		this.EnableAllWeapon(false);
	}

	/// <summary>
	/// Empty in this class; OnDIE calls it.
	/// </summary>
	protected virtual void ClearAI()
	{
	}
	
	protected virtual void ResetWarped()
	{
		// The coroutine runs up to its first yield before m_bIsWarped is set, so the flag stays
		// true until the end of this frame and is then cleared.
		this.StartCoroutine(RestoreWarped());
		m_bIsWarped     = true;
	}
	
	protected virtual IEnumerator RestoreWarped()
	{
		yield return new WaitForEndOfFrame();
		m_bIsWarped     = false;
	}
	
	/// <summary>
	/// A positive skill in the message clears m_iNetSKILL and reports true; otherwise it returns
	/// false.
	/// </summary>
	protected virtual bool OnNetSKILL(M4NetCommon.CC_UNIT_DATA vMSG)
	{
		if(0 < vMSG.m_iSKILL)
		{
			m_iNetSKILL     = 0;
			return true;
		}
		
		return false;
	}

	protected virtual bool CanRevPOS()
	{
		return this.CanREV();
	}

	/// <summary>
	/// Returns false in this class; when it returns true, EnableFall(false) keeps the current fall
	/// collider.
	/// </summary>
	protected virtual bool CheckFall()
	{
		return false;
	}

	/// <summary>
	/// Falling needs a fall collider, no wall contact, and either no DB or a DB that allows
	/// pushing.
	/// </summary>
	protected virtual bool CanFall()
	{
		return
			(null != m_vFall && false==m_bInWall && (null==m_vUnitBaseDB || true==m_vUnitBaseDB.CanPushed()))
			? true : false;
	}

	/// <summary>
	/// Starts DoLEAVE and returns true so OnDIE goes on with its death handling.
	/// </summary>
	protected virtual bool DoDIE()
	{
		this.StartCoroutine(DoLEAVE());
		return true;
	}
	#endregion External Method - Common


	#region External Method - Mesh
	/// <summary>
	/// Swaps the materials and mesh from the pack and applies each part effect; Backup on the
	/// material controller runs last, after these changes.
	/// </summary>
	protected virtual void ResetMesh(MeshRenderer vRenderer, MeshFilter vMesh, TM_MeshPackCtrl vMeshPack, TM_MeshPartsCtrl[] vMeshPartsCtrls)
	{
		if(null == vRenderer || null == vMeshPack  || null == vMesh)	return;

		TM_MaterialCtrl vMaterial = vRenderer.GetComponent<TM_MaterialCtrl>();

		vRenderer.sharedMaterials = vMeshPack.a_vMeshPack.a_vMaterials;
		vMesh.sharedMesh = vMeshPack.a_vMeshPack.a_vMesh;

		if(null != vMeshPartsCtrls)
		{
			for(int i=0; i<vMeshPartsCtrls.Length; ++i)
			{
				if(null == vMeshPartsCtrls[i])	continue;
				
				vMeshPartsCtrls[i].ApplyFX(vRenderer);
			}
		}

		if(null != vMaterial)	vMaterial.Backup();
	}

	/// <summary>
	/// Also copies the pack bounds and clears the root bone and bone list; it returns false when
	/// the renderer or pack is missing.
	/// </summary>
	protected virtual bool ResetMesh(SkinnedMeshRenderer vRenderer, TM_MeshPackCtrl vMeshPack, TM_MeshPartsCtrl[] vMeshPartsCtrls)
	{
		if(null == vRenderer || null == vMeshPack)	return false;

		TM_MaterialCtrl vMaterial = vRenderer.GetComponent<TM_MaterialCtrl>();

		vRenderer.sharedMaterials = vMeshPack.a_vMeshPack.a_vMaterials;
		vRenderer.sharedMesh = vMeshPack.a_vMeshPack.a_vMesh;
		vRenderer.localBounds = vMeshPack.a_vMeshPack.a_vBounds;

		vRenderer.rootBone = null;
		vRenderer.bones = null;

		if(null != vMeshPartsCtrls)
		{
			for(int i=0; i<vMeshPartsCtrls.Length; ++i)
			{
				if(null == vMeshPartsCtrls[i])	continue;
				
				vMeshPartsCtrls[i].ApplyFX(vRenderer);
			}
		}

		if(null != vMaterial)	vMaterial.Backup();

		return true;
	}
	#endregion External Method - Mesh



	#region External Method - Attack & Damage
	/// <summary>
	/// When true, CreateDamageCtrl binds the popup to this unit.
	/// </summary>
	protected virtual bool CanAttachDamageCtrl()			{	return true;	}
	protected virtual bool CanRenderDynamicCtrl()
	{
		return TM_UIBase.a_bCanPlay;
	}
	
	protected virtual bool CanRenderDynamicGuildInfo()
	{
		return TM_UIBase.a_bCanPlay;
	}

	protected virtual bool CanPushed()
	{
		if(null == m_vUnitBaseDB || false == this.CanControl())
			return false;
		
		return m_vUnitBaseDB.CanPushed();
	}

	protected virtual bool CanLookAt()
	{
		// Only Moveable and Turret spawns may turn; with no spawn data the type falls back to
		// GetSpawnType, which is Fixed, so the result is false.
		switch(a_eSpawnType)
		{
			case TM_SpawnType.Moveable:
			case TM_SpawnType.Turret:
				return true;
		}
		
		return false;
	}

	protected virtual float GetRadius()				    {   return m_fRadius;   }
	protected virtual float GetHeight()					{   return m_fHeight;   }

	/// <summary>
	/// Hook for per-animation hit results; this class returns the default unchanged.
	/// </summary>
	protected virtual DamageResult CheckAnimHit(int iAnimHit, DamageResult eDefault)
	{
		return eDefault;
	}

	/// <summary>
	/// CalcDAMAGE returns Miss on a failed hit roll, DamageOnly when the victim has no HP left and
	/// cannot fall, and Success otherwise.
	/// </summary>
	protected enum DamageResult
	{
		Success = 0,
		DamageOnly,
		Miss,

		Count,
	}

	/// <summary>
	/// Computes one hit from attacker to this unit. Base damage is attacker AP plus ExtraAP minus
	/// defender DP plus ExtraDP, e.g. 120 + 30 - 50 - 20 = 80. Critical, element and pierce parts
	/// are then added, and blood heals the attacker.
	/// </summary>
	protected virtual DamageResult CalcDAMAGE(TM_ColliderCtrl vAttack)
	{
		TM_UnitBase vAttackUnit = vAttack.a_vColliderHost.a_vHostUnit;
		TM_UnitBaseDB vAttackerUnitBaseDB = (null==vAttackUnit) ? null : vAttackUnit.m_vUnitBaseDB;
		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

		// Reseeding happens before any random roll so the hit and critical rolls follow the synced
		// sequence.
		this.ApplyNetSEED();

		// A missing DB returns Miss before any popup is created.
		if(null==vAttackerUnitBaseDB || null==m_vUnitBaseDB)       return DamageResult.Miss;

		int iDAMAGE = vAttackerUnitBaseDB.GetSTAT(TM_StatType.AP) + vAttackerUnitBaseDB.GetSTAT(TM_StatType.ExtraAP) - m_vUnitBaseDB.GetSTAT(TM_StatType.DP) - m_vUnitBaseDB.GetSTAT(TM_StatType.ExtraDP);

		float fBlendRate = 1.0f;
		TM_SkillBase vSkillBase = vAttack.a_vColliderHost.a_vHostUnit.a_vActiveSkill;

		// The popup is created up front and destroyed on the online paths, where values go into
		// the vType/vValue code lists instead.
		TM_DamageCtrl vDamageUI = CreateDamageCtrl();
        List<int> vType = new List<int>();
        List<int> vValue = new List<int>();
            
		if(null != vSkillBase)
		{
			iDAMAGE	    += vSkillBase.GetSTAT(TM_StatType.AP) + vSkillBase.GetSTAT(TM_StatType.ExtraAP);
			// A skill adds its AP and sets the blend rate, which the global action multiplier then
			// scales, e.g. 1.5 × 2 = 3.
			fBlendRate  = vSkillBase.GetBlendRate();
		}

		fBlendRate *= TM_UIBase.a_fActionDR;				// 데미지 배율을 적용한다.

		// A failed hit roll shows a miss popup and returns without touching HP.
		if(false == TM_FormulaData.CheckRATE(TM_StatType.HR, vAttackerUnitBaseDB.GetSTAT(TM_StatType.AL), vAttackerUnitBaseDB.GetBASIC(TM_StatType.AL), m_vUnitBaseDB.GetSTAT(TM_StatType.DL), m_vUnitBaseDB.GetBASIC(TM_StatType.DL)))
		{
			vDamageUI.ResetDamage(TM_DamageType.miss, 1);
			vDamageUI.Exec();

			return CheckAnimHit(vAttack.a_iHitAnimState, DamageResult.Miss);
		}
		
		// Online, when the attacker CanREV, this client stops here: the popup is destroyed and
		// Success is returned with HP unchanged.
		if(true==TM_UIBase.a_bCanUseNET && vAttackUnit.CanREV())
		{
			Destroy(vDamageUI.gameObject);

			return CheckAnimHit(vAttack.a_iHitAnimState, DamageResult.Success);
		}
		
		// A None attacker against a Char subtracts pveDP; Char against Char adds pvpAP minus
		// pvpDP; Char against None adds pveAP. Other pairs keep the base value.
		switch(vAttackUnit.m_eUnitTYPE)
		{
			case TM_UnitType.None:
			{
				switch(m_eUnitTYPE)
				{
					case TM_UnitType.Char:
						iDAMAGE -= m_vUnitBaseDB.GetSTAT(TM_StatType.pveDP);
					break;
				}
			}
			break;
			case TM_UnitType.Char:
			{
				switch(m_eUnitTYPE)
				{
					case TM_UnitType.Char:
						iDAMAGE += vAttackerUnitBaseDB.GetSTAT(TM_StatType.pvpAP) - m_vUnitBaseDB.GetSTAT(TM_StatType.pvpDP);
					break;
					case TM_UnitType.None:
						iDAMAGE += vAttackerUnitBaseDB.GetSTAT(TM_StatType.pveAP);
					break;
				}
			}
			break;
		}
		        
		// Each damage part goes through the same pipeline: blend rate, formula range pick, bound
		// check, then the attacker's overforce rate. If the formulas leave 120 unchanged, 80 × 1.5
		// = 120, and an overforce of 1.2 gives 144.
		iDAMAGE = (int)((float)iDAMAGE * fBlendRate);

		iDAMAGE = (int)TM_FormulaData.PickRANGE(TM_StatType.DI, iDAMAGE);
		iDAMAGE = (int)TM_FormulaData.CheckBOUND(TM_StatType.DB, iDAMAGE);

		iDAMAGE = (int)((float)iDAMAGE * vAttackUnit.m_fActiveOverforceRate);

		if(null != vPlayUI && null != vPlayUI.a_vGamePanel)
		{

			// Damage buffs apply only when the attacker is the local main character.
			if(vAttackUnit.a_lUnitID == vPlayUI.a_vMainChar.a_lUnitID)
			{
				iDAMAGE = TM_BuffMGR.a_inst.CalcDamageBuff(iDAMAGE);
			}
		}

		// On a critical roll the extra is BasicCount minus the defender's CriticalDP, plus the
		// skill's BasicCount, run through the same pipeline; offline the popup shows the combined
		// total as critical.
		if(true==TM_FormulaData.CheckRATE(TM_StatType.CriticalHR, vAttackerUnitBaseDB.GetSTAT(TM_StatType.CriticalAL), vAttackerUnitBaseDB.GetBASIC(TM_StatType.CriticalAL), m_vUnitBaseDB.GetSTAT(TM_StatType.CriticalDL), m_vUnitBaseDB.GetBASIC(TM_StatType.CriticalDL)))
		{
			int iCritical = vAttackerUnitBaseDB.GetSTAT(TM_StatType.BasicCount) - m_vUnitBaseDB.GetSTAT(TM_StatType.CriticalDP);

			if(null != vSkillBase)
				iCritical += vSkillBase.GetSTAT(TM_StatType.BasicCount);

			iCritical = (int)((float)iCritical * fBlendRate);

			iCritical = (int)TM_FormulaData.PickRANGE(TM_StatType.CriticalDI, iCritical);
			iCritical = (int)TM_FormulaData.CheckBOUND(TM_StatType.CriticalDB, iCritical);

			iCritical = (int)((float)iCritical * vAttackUnit.m_fActiveOverforceRate);

			iDAMAGE += iCritical;

			if(false == TM_UIBase.a_bCanUseNET)
			{
				vDamageUI.ResetDamage(TM_DamageType.critical, iDAMAGE);
			}
			else
			{
                vType.Add(2);
                vValue.Add(iDAMAGE);
            }
		}
		else if(false == TM_UIBase.a_bCanUseNET)
		{
			vDamageUI.ResetDamage(TM_DamageType.normal, iDAMAGE);
		}
		else
		{
            vType.Add(1);
            vValue.Add(iDAMAGE);
        }
		
		// Each element from Fire up to Count adds its own part; an element AP of 1 or less is
		// skipped before the defence is subtracted.
		for(TM_ElementType eElement = TM_ElementType.Fire; eElement < TM_ElementType.Count; eElement++)
		{
			int iAP = vAttackerUnitBaseDB.GetElementAP(eElement);
							
			if(1 >= iAP)	continue;
							
			iAP -= m_vUnitBaseDB.GetElementDP(eElement);

			if(null != vSkillBase)
				iAP += vSkillBase.GetSTAT(TM_StatType.ElementAP);
							
			iAP = (int)((float)iAP * fBlendRate);
			
			iAP = (int)TM_FormulaData.PickRANGE(TM_StatType.ElementDI, iAP);
			iAP = (int)TM_FormulaData.CheckBOUND(TM_StatType.ElementDB, iAP);

			iAP = (int)((float)iAP * vAttackUnit.m_fActiveOverforceRate);

			iDAMAGE += iAP;

			if(false == TM_UIBase.a_bCanUseNET)
			{
				vDamageUI.ResetElementDamage(eElement, iAP);
			}
			else
			{
                vType.Add(6 + (int)eElement);
                vValue.Add(iAP);
            }

		}
		
		// Pierce combines attacker and skill PierceAP and counts only above 1.
		int iPierce = vAttackerUnitBaseDB.GetSTAT(TM_StatType.PierceAP);

		if(null != vSkillBase)
			iPierce += vSkillBase.GetSTAT(TM_StatType.PierceAP);
		
		if(1 < iPierce)
		{
			iPierce -= m_vUnitBaseDB.GetSTAT(TM_StatType.PierceDP);
			iPierce = (int)((float)iPierce * fBlendRate);
			
			iPierce = (int)TM_FormulaData.PickRANGE(TM_StatType.PierceDI, iPierce);
			iPierce = (int)TM_FormulaData.CheckBOUND(TM_StatType.PierceDB, iPierce);

			iPierce = (int)((float)iPierce * vAttackUnit.m_fActiveOverforceRate);

			iDAMAGE += iPierce;

			if(false == TM_UIBase.a_bCanUseNET)
			{
				vDamageUI.ResetDamage(TM_DamageType.basic_count, iPierce);
			}
			else
			{
                vType.Add(5);
                vValue.Add(iPierce);
            }
		}
		
		// Blood is not added to the victim's damage; it heals a Char attacker, capped at the
		// attacker's max HP.
		int iBlood = vAttackerUnitBaseDB.GetSTAT(TM_StatType.BloodAP);

		if(null != vSkillBase)
			iBlood += vSkillBase.GetSTAT(TM_StatType.BloodAP);
		
		if(1 < iBlood)
		{
			iBlood -= m_vUnitBaseDB.GetSTAT(TM_StatType.BloodDP);
			iBlood = (int)((float)iBlood * fBlendRate);

			iBlood = (int)TM_FormulaData.PickRANGE(TM_StatType.BloodDI, iBlood);
			iBlood = (int)TM_FormulaData.CheckBOUND(TM_StatType.BloodDB, iBlood);

			iBlood = (int)((float)iBlood * vAttackUnit.m_fActiveOverforceRate);
			
			if(null != vAttackUnit && TM_UnitType.Char==vAttackUnit.a_eUnitTYPE)
			{
				int iBLOODHP = vAttackUnit.m_iHP + iBlood;

				// Online, the heal goes out as a defend request for the attacker with negative
				// damage; offline it is applied at once and shown as a reflect popup.
				if(true==TM_UIBase.a_bCanUseNET)
				{
                    List<int> vType2 = new List<int>();
                    List<int> vValue2 = new List<int>();
                        
                    vType2.Add(4);
                    vValue2.Add(iBlood);

					vAttackUnit.SendCS_DEFEND_REQ(0, 0, 0, -iBlood, false, vType2, vValue2);	// 최초인자 0(명중), 1(피해치유)
				}
				else
				{
					TM_DamageCtrl vBloodUI = vAttackUnit.CreateDamageCtrl();

					vAttackUnit.m_iHP = Mathf.Min(iBLOODHP, vAttackUnit.m_iMaxHP);

					vBloodUI.ResetDamage(TM_DamageType.reflect, iBlood);

					vAttackUnit.UpdateGaugeHP();
					vBloodUI.Exec();
				}
			}
		}
				
		// Damage is capped at remaining HP, so a 144 hit on 100 HP becomes 100, and the next check
		// then marks the killing blow.
		if(iDAMAGE >= m_iHP)	iDAMAGE = m_iHP;
		
		if(false == TM_UIBase.a_bCanUseNET)
		{
			if(iDAMAGE >= m_iHP)
			{
				// Offline kill rewards: the attacker gets gold, an item drop when a roll under
				// a_iDropRateMAX is below the drop rate, and a mission count for monster kills.
				vAttack.a_vColliderHost.a_vHostUnit.AddGold(m_vUnitBaseDB.GetDropGold());
				
				if(TM_Util.Random(TM_Constant.a_iDropRateMAX) < m_vUnitBaseDB.GetDropRate())
					vAttack.a_vColliderHost.a_vHostUnit.AddDropITEM(m_vUnitBaseDB.GetDropGroup());
			
				if(TM_UnitType.None == m_eUnitTYPE && null!=TM_UIBase.a_vCurrentUI)
				{
					TM_UIBase.a_vCurrentUI.AddMissionValue(vAttackerUnitBaseDB, TM_MissionConditionType.mon_kill, 1);
				}

                TM_StageData vStageData = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_ResMGR.a_inst.a_iCurrentStageID);
                if(vStageData != null)
                {
                    TM_StageType eStageType = vStageData.a_eType;
                    
                    // In a territory stage, killing a boss spawn grants the main character wave
                    // points and advances the territory stage counter.
                    if(eStageType == TM_StageType.territory)
                    {
                        if(m_vSpawnData != null)
                        {
                            if(vStageData.a_vBossID.Contains(m_vSpawnData.a_iID))
                            {
                                vPlayUI.a_vMainChar.AddPoint((long)TM_GuildChartDataMgr.m_dicTerritoryBasicDATA[TM_GuildTerritoryBasicType.OneWaveClearPoint]);
                                vPlayUI.a_iTerritoryStage++;
                            }
                        }
                    }
                }
			}
				
			// EXP is granted on every hit in proportion to damage, not only on the kill.
			if(m_iMaxHP > 0)
				vAttack.a_vColliderHost.a_vHostUnit.AddEXP(m_vUnitBaseDB.GetDropEXP(), iDAMAGE, m_iMaxHP);
			
			if(vAttackUnit.a_eUnitTYPE == TM_UnitType.Char && vPlayUI != null)
			{
				TM_GamePanelCtrl vGamePanelCtrl = vPlayUI.a_vGamePanel;
				
				if(vGamePanelCtrl != null)
				{
					// In raids the character attacker's running damage total and the boss max HP
					// are passed to the game panel.
					if(vGamePanelCtrl.a_vStageType == TM_StageType.raid)
					{
						vAttackUnit.a_lDAMAGE = vAttackUnit.a_lDAMAGE + iDAMAGE;
						
						vGamePanelCtrl.a_iRaidBossHP = m_iMaxHP;
						vGamePanelCtrl.CalculateDamage(vAttackUnit.a_lDAMAGE, vAttackUnit, vPlayUI);
					}
				}
			}

			// HP falls, the gauge and popup update, and hp triggers fire at the end of the frame.
			m_iHP -= iDAMAGE;

			this.UpdateGaugeHP();
			vDamageUI.Exec();

			DoSpawnTRAP(TM_TriggerType.hp);
		}
		else
		{
			// The die flag is true only if HP was already 0 or below; attacker type, attacker host
			// ID and the code lists go with the request.
			this.SendCS_DEFEND_REQ((byte)0, (byte)vAttackUnit.m_eUnitTYPE, (long)vAttackUnit.m_lHostID,
                iDAMAGE, (m_iHP>0) ? false : true, vType, vValue);                                        // 최초인자 0(명중), 1(피해치유)

			Destroy(vDamageUI.gameObject);
		}

		// A unit that can fall always yields Success. Otherwise a living unit lets CheckAnimHit
		// decide and a dead one yields DamageOnly. Online, HP has not changed yet, so the pre-hit
		// value is checked.
		return (true==CanFall()) ? DamageResult.Success : ((m_iHP>0) ? CheckAnimHit(vAttack.a_iHitAnimState, DamageResult.Success) : DamageResult.DamageOnly);
	}
	
	protected virtual TM_DamageCtrl CreateDamageCtrl()
	{
		TM_UIBaseEx vUI = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
		if(null == vUI)		return null;
		
		// Instantiates the assigned prefab through the UI, or a default resource path when none is
		// assigned.
		GameObject vPrefab = (null == m_vDamageCtrl)
			? vUI.CreateFX("Prefabs/UI/InGame/in_game_damage")
			: vUI.CreateFX(m_vDamageCtrl.gameObject);

		if(null == vPrefab)		return null;

		TM_DamageCtrl vDamageUI = vPrefab.GetComponent<TM_DamageCtrl>();
		// An instance without TM_DamageCtrl is destroyed and null is returned.
		if(null == vDamageUI)
			{ Destroy(vPrefab); return null; }

		vDamageUI.ResetPosition(this);

		if(null != vUI.a_v3DCameraHandle)			vDamageUI.a_vCamera = vUI.a_v3DCameraHandle.transform;
		if(true == this.CanAttachDamageCtrl())		vDamageUI.a_vHostUnit = this;

		return vDamageUI;
	}

	public virtual TM_DynamicGaugeCtrl CreateDynamicGaugeCtrl(TM_RelationType eRelationType, TM_UnitType eUnitType)
	{
		TM_UIBaseEx vUI = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
		if(null == vUI)		return null;

		// An assigned but inactive template turns this unit's gauge off.
		if(null != m_vDynamicGaugeObject && false == m_vDynamicGaugeObject.activeSelf)
			return null;
		
		GameObject vPrefab = (null == m_vDynamicGaugeObject)
			? vUI.CreateFX("Prefabs/UI/InGame/in_game_dynamic_gauge_base")
			: vUI.CreateFX(m_vDynamicGaugeObject);

		if(null == vPrefab)		return null;

		TM_DynamicGaugeCtrl vDynamicGaugeCtrl = vPrefab.GetComponent<TM_DynamicGaugeCtrl>();
		
		// Only the first gauge created is kept in m_vDynamicGaugeCtrl, which the HP gauge methods
		// and OnDestroy use.
		if(null == m_vDynamicGaugeCtrl)			m_vDynamicGaugeCtrl = vDynamicGaugeCtrl;
		if(null==vDynamicGaugeCtrl)				return null;

		if(null != vUI.a_v3DCameraHandle)		vDynamicGaugeCtrl.a_vCamera = vUI.a_v3DCameraHandle.transform;

		vDynamicGaugeCtrl.ResetPosition(this);

		vDynamicGaugeCtrl.a_vHostUnit = this;
		vDynamicGaugeCtrl.a_eUnitType = eUnitType;
		// Relation colouring applies online only; offline it is none.
		vDynamicGaugeCtrl.a_eRelationType = (true==TM_UIBase.a_bCanUseNET)
			? eRelationType : TM_RelationType.none;
		
		vDynamicGaugeCtrl.a_fResetValue	    = 1f;
		vDynamicGaugeCtrl.a_fInitializeValue    = 1f;
		
		// Scene units show their name key, None units an empty name, Char units the nickname;
		// other types leave the label unset.
		switch(eUnitType)
		{
			case TM_UnitType.Scene:
				vDynamicGaugeCtrl.SetNameLabel(m_strUnitNameKEY);
				break;
			case TM_UnitType.None:
				vDynamicGaugeCtrl.SetNameLabel(string.Empty);
				break;
			case TM_UnitType.Char:
				vDynamicGaugeCtrl.SetNameLabel(m_strNickName);
				break;
		}
		
		return vDynamicGaugeCtrl;
	}

	public virtual TM_DynamicSpeechBubbleCtrl CreateSpeechBubbleCtrl()
	{
		TM_UIBaseEx vUI = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
		if(null == vUI)		return null;

		// Follows the same template and first-instance rules as CreateDynamicGaugeCtrl.
		if(null != m_vSpeechBubbleObject && false == m_vSpeechBubbleObject.activeSelf)
			return null;
		
		GameObject vPrefab = (null == m_vSpeechBubbleObject)
			? vUI.CreateFX("Prefabs/UI/InGame/in_game_speech_bubble")
			: vUI.CreateFX(m_vSpeechBubbleObject);

		if(null == vPrefab)		return null;

		TM_DynamicSpeechBubbleCtrl vSpeechBubbleCtrl = vPrefab.GetComponent<TM_DynamicSpeechBubbleCtrl>();
		
		if(null == m_vSpeechBubbleCtrl)			m_vSpeechBubbleCtrl = vSpeechBubbleCtrl;
		if(null==vSpeechBubbleCtrl)				return null;

		if(null != vUI.a_v3DCameraHandle)		vSpeechBubbleCtrl.a_vCamera = vUI.a_v3DCameraHandle.transform;

		vSpeechBubbleCtrl.ResetPosition(this);

		vSpeechBubbleCtrl.a_vHostUnit = this;
		
		return vSpeechBubbleCtrl;
	}
	
	protected virtual TM_RelationType GetRelationType()
	{
		return (null == m_vSpawnData) ? TM_RelationType.none : m_vSpawnData.a_eRelationType;
	}
	
	protected virtual TM_SpawnType GetSpawnType()
	{
		return TM_SpawnType.Fixed;
	}
	#endregion External Method - Attack & Damage


	#region External Method - OBJ Life Cycle
	public override Transform GetDockingPoint(int iDockingPoint)
	{
		// With two docks, an index of 2 or -1 yields this transform, as does a null entry.
		Transform vDock = (null == m_vDocks || 0 > iDockingPoint || m_vDocks.Length <= iDockingPoint)
			? null : m_vDocks[iDockingPoint];
		
		return (null == vDock) ? this.transform : vDock;
	}

    public override bool OnACTION(TM_ActionBase vAction, TM_OBJBase vHost)
    {
        // The base must accept the action first; only unit actions are handled further here.
        if(false == base.OnACTION(vAction, vHost))  return false;

        TM_ActionType eActionType = vAction.a_vActionData.a_eType;
        
		switch(eActionType)
		{
			case TM_ActionType.unit:    OnACTION_UNIT(vAction as TM_ActionUnit, vHost); break;
		}

        return true;
    }

	
	protected virtual void OnACTION_UNIT(TM_ActionUnit vAction, TM_OBJBase vHost)
	{
		TM_ActionUnitType	eActionType = vAction.a_eActionUnitType;
		
		switch(eActionType)
		{
			case TM_ActionUnitType.changeAI:	ChangeAI(vAction, vHost);	break;
		}
	}

	protected virtual void ChangeAI(TM_ActionUnit vAction, TM_OBJBase vHost)
	{
		// Needs more than two parameters; the new AI id is read from parameter index 1, and the
		// same id as the current AI does nothing.
		if(2 >= vAction.a_vActionData.a_iParamCount)	return;

		int iNextAI = vAction.a_vActionData.a_vParam[1];

		if(null == a_vUnitDB || a_vUnitDB.a_iAI == iNextAI)	return;

		// Online the change is queued in m_iNextAI and broadcast; offline the skills are reset at
		// once.
		if(true == TM_UIBase.a_bCanUseNET)
		{
			m_iNextAI = iNextAI;			
			SendCC_UNIT(false, true);
		}
		else
		{
			a_vUnitDB.ResetSKILLs(iNextAI);
		}
	}
	
	public virtual void OnLoginGameSession()
	{
		m_bRunTO = false;
		
		m_iNetSKILL     = 0;
	}
	
	public virtual void RegUNIT(int iInstID)
	{
		TM_UIBaseEx vUI = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
		
		if(null != vUI)
		{
			// Re-registering releases the previous ID first, so the UI holds one entry per unit.
			if(0 < m_iID)   vUI.UnRegUNIT(m_iID);
			
			m_iID = vUI.RegUNIT(this, iInstID);
			
			// The floating gauge and speech bubble are created only when the current UI asks for
			// them.
			if(true == TM_UIBase.a_vCurrentUI.useDynamicGauge(this.a_eUnitTYPE))
				this.CreateDynamicGaugeCtrl(this.GetRelationType(), this.a_eUnitTYPE);

			if(TM_UIBase.a_vCurrentUI.useSpeechBubble())
				this.CreateSpeechBubbleCtrl();
		}
	}
	
	public virtual void UnRegUNIT()
	{
		// Does nothing when not registered; resetting m_iID to 0 below makes repeat calls, such as
		// OnDestroy after DoLEAVE, return early.
		if(0 >= m_iID)
			return;

		TM_UIBaseEx vUI = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
		
		if(null != vUI)
			vUI.UnRegUNIT(m_iID);

		this.EnableUnitUI(false, true);
		this.DetachMoveToBossBTN();

		m_iID = 0;
	}

	public virtual void EnableFall(TM_ColliderObjCtrl vFall, bool bEnable)
	{
		// Enabling replaces the current fall collider. Disabling clears it only when the same
		// collider leaves and CheckFall is false, so entering A then B and leaving A keeps B.
		if(true==bEnable)
		{
			m_vFall = vFall;
		}
		else
		{
			if(null!=m_vFall)
			{
				if(m_vFall!=vFall || true==this.CheckFall())	return;
			}

			m_vFall = null;
		}
	}

	public virtual void EnterWall(bool bEnter)
	{
		m_bInWall = bEnter;
	}

	public virtual void ResetSTAGE(int iStageID)
	{
		if(null == m_vUnitBaseDB)		return;

		m_vUnitBaseDB.ResetSTAGE(iStageID);
	}

	public virtual void RewardGold(long lGold)
	{
		if(null == m_vUnitBaseDB || 0 >= lGold)		return;

		// Reward gold uses its own formula stat types; a result of 0 or less is dropped.
		lGold = TM_FormulaData.PickRANGE(TM_StatType.RewardGoldI, lGold);
		lGold = TM_FormulaData.CheckBOUND(TM_StatType.RewardGoldB, lGold);

		if(0 >= lGold)		return;

		m_vUnitBaseDB.RewardGold(lGold);
	}

	public virtual void RewardEXP(long lEXP)
	{
		// Skipped for units that CanREV. A level-up refreshes stats, gauges and level label like
		// OnUnitLevelUP without effects, then broadcasts.
		if(null == m_vUnitBaseDB || 0 >= lEXP || true==this.CanREV())		return;

		lEXP = TM_FormulaData.PickRANGE(TM_StatType.RewardExpI, lEXP);
		lEXP = TM_FormulaData.CheckBOUND(TM_StatType.RewardExpB, lEXP);

		if(0 >= lEXP)		return;

		if(true == m_vUnitBaseDB.RewardEXP(lEXP))
		{
			this.ResetSTATs();
			this.InitGaugeEXP();
			this.InitGaugeHP();
			this.ResetLevelUI();
		
			SendCC_UNIT(false, true);
		}
		else
			this.UpdateGaugeEXP();
	}
	
	public virtual void ResetUnitUI(TM_GaugeCtrl vGaugeHP, TM_GaugeCtrl vGaugeEXP, UILabel vLevelUI)
	{
		m_vGaugeEXP = vGaugeEXP;
		m_vGaugeHP = vGaugeHP;
		m_vLevelUI = vLevelUI;

		// With distance culling off the UI is shown now; otherwise CheckBoundUnitUI decides when
		// to show it.
		if(false == m_bCheckUnitUI)
			this.EnableUnitUI(true, false);

		this.InitGaugeEXP();
		this.InitGaugeHP();
		this.ResetLevelUI();
	}

	public virtual void ResetDB(TM_UnitBaseDB vDB, TM_SpawnData vSpawn, Vector3 vBasePOS, Vector3 vPOS, Vector3 vROT, int iSpawnAnimID, int iSpawnBlend)
	{
		// Scale is applied from the new DB, and the spawn data and DB are stored before ResetSTATs
		// reads stats and refills HP.
		if(null != vDB)
			this.ResetSCALE(vDB.GetSCALE());

		m_vSpawnData = vSpawn;
		m_vUnitBaseDB = vDB;

		m_vBasePOS = vBasePOS;

		this.ResetPOS(vPOS);
		this.ResetROT(vROT);

		this.ResetSTATs();
	}

	public virtual void ResetMeshPart(byte btPartID, GameObject vMeshPackage, TM_MeshPartsCtrl[] vMeshPartsCtrls)
	{
		// The part ID must index m_vMeshParts; a skinned renderer is used when present, otherwise
		// a MeshRenderer with a MeshFilter.
		if(null==vMeshPackage || null==m_vMeshParts || m_vMeshParts.Length<=btPartID)	return;

		SkinnedMeshRenderer vRenderer = m_vMeshParts[btPartID].GetComponent<SkinnedMeshRenderer>();

		if(null == vRenderer)
		{
			this.ResetMesh(m_vMeshParts[btPartID].GetComponent<MeshRenderer>(), m_vMeshParts[btPartID].GetComponent<MeshFilter>(), 
				vMeshPackage.GetComponent<TM_MeshPackCtrl>(), vMeshPartsCtrls);

		}
		else
		{
			this.ResetMesh(vRenderer, vMeshPackage.GetComponent<TM_MeshPackCtrl>(), vMeshPartsCtrls);
		}
	}

	public virtual void ResetMeshPart(byte btPartID, string strPath, TM_MeshPartsCtrl[] vMeshPartsCtrls)
	{
		// Loads the package through the resource manager; a failed load does nothing.
		GameObject vPackage = TM_ResMGR.a_inst.Load<GameObject>(strPath);

		if(null == vPackage)	return;

		this.ResetMeshPart(btPartID, vPackage, vMeshPartsCtrls);
	}

	public virtual void ResetSCALE(float fScale)
	{
		LODGroup vLODGroup = this.GetComponent<LODGroup>();
		
		if(null!=vLODGroup)
		{
			LOD[] vList = vLODGroup.GetLODs();
			
			if(null != vList && 0 < vList.Length)
			{
				// The first LOD's transition height is multiplied by fScale on each call, while
				// localScale is set to fScale outright.
				vList[0].screenRelativeTransitionHeight *= fScale;
				
				vLODGroup.SetLODs(vList);
			}
		}
		
		this.transform.localScale = new Vector3(fScale, fScale, fScale);

		this.ResetParticleSCALEs(fScale);
	}

	public virtual void RevPOS(float fPosX, float fPosY, float fPosZ)
	{
		// Position and rotation from the network are applied only when CanRevPOS, which defaults
		// to CanREV.
		if(false == CanRevPOS())		return;

		this.ResetPOS(new Vector3(fPosX, fPosY, fPosZ));
	}
	
	public virtual void RevROT(float fRotX, float fRotY, float fRotZ)
	{
		if(false == CanRevPOS())		return;

		this.ResetROT(new Vector3(fRotX, fRotY, fRotZ));
	}
	
	public virtual void ResetPOS(Vector3 vPOS)
	{
		// Moves m_vROOT when set; ResetROT and MoveTO act on this transform.
		GameObject vRootOBJ = (null == m_vROOT) ? this.gameObject : m_vROOT;

		vRootOBJ.transform.position = vPOS;
	}

	public virtual void ResetROT(Vector3 vROT)
	{
		this.transform.eulerAngles = vROT;
	}

	//Weapon Collider 비활성화
	public virtual void InActive_WeaponCollider()
	{
		// Clears the components' enabled flag directly, unlike EnableAllWeapon, which calls
		// EnableCollider and also clears hit records.
		for(int i=0; i<m_vWeapons.Length;++i)
		{
			if(null != m_vWeapons[i] && true == m_vWeapons[i].enabled)
			{
				m_vWeapons[i].enabled = false;
			}
		}
	}

	public virtual void MoveTO(Vector3 vPOS)
	{
		this.transform.position = vPOS;
	}

	public virtual void RunTO(TM_AnimatableUnit vTO)
	{
	}
	
	public virtual void LookAt(Vector3 vTarget)
	{
		if(false == this.CanLookAt())	return;

		// The direction is flattened to the ground plane; a zero vector is skipped because
		// Quaternion.LookRotation cannot use it.
		vTarget -= this.transform.position;
		vTarget.y = 0.0f;
		
		if(0.0f < vTarget.sqrMagnitude)
			this.transform.rotation = Quaternion.LookRotation(vTarget);
	}
	#endregion External Method - OBJ Life Cycle


	#region External Method - Network
	public virtual M4NetCommon.CC_FIXLOCATION GetCC_FIXLOCATION()
	{
		return new M4NetCommon.CC_FIXLOCATION
		{
			m_lUnitID           = m_lHostID,
			m_fBasePosX			= m_vBasePOS.x,
			m_fBasePosY			= m_vBasePOS.y,
			m_fBasePosZ			= m_vBasePOS.z
		};
	}
	
	public virtual void SendCC_FIXLOCATION()
	{
		// Sent only online, only for Char net objects that do not CanREV, and only for the local
		// main character.
		if(false==TM_UIBase.a_bCanUseNET || true==this.CanREV())		return;

		switch(m_eNetHostTYPE)
		{
			case TM_NetOBJType.Char:
			{
				TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

				if(null==vPlayUI || vPlayUI.a_vMainChar.a_lUnitID != m_lUnitID)		break;

				SendCC_FIXLOCATION(this.GetCC_FIXLOCATION());
			}
			break;
		}
	}
	
	public virtual void OnCC_FIXLOCATION(M4NetCommon.CC_FIXLOCATION vMSG)
	{
		// Messages for other host IDs are ignored.
		if(m_lHostID != vMSG.m_lUnitID)		return;

		m_vBasePOS.x = vMSG.m_fBasePosX;
		m_vBasePOS.y = vMSG.m_fBasePosY;
		m_vBasePOS.z = vMSG.m_fBasePosZ;
	}

	public virtual M4NetCommon.CC_ARENAGIVEUP GetCC_ARENAGIVEUP()
	{
		return new M4NetCommon.CC_ARENAGIVEUP
		{
			m_lUnitID = m_lHostID
		};
	}
	
	public virtual void SendCC_ARENAGIVEUP()
	{
		// Uses the same gating as SendCC_FIXLOCATION.
		if(false==TM_UIBase.a_bCanUseNET || true==this.CanREV())		return;

		switch(m_eNetHostTYPE)
		{
			case TM_NetOBJType.Char:
			{
				TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

				if(null==vPlayUI || vPlayUI.a_vMainChar.a_lUnitID != m_lUnitID)		break;

				SendCC_ARENAGIVEUP(this.GetCC_ARENAGIVEUP());
			}
			break;
		}
	}
	
	/// <summary>
	/// The host ID is the local account serial, and the AI, target, skill, seed, overforce and
	/// revival fields carry the queued "next" values rather than the current ones.
	/// </summary>
	public virtual M4NetCommon.CC_UNIT_DATA GetCC_UNIT_DATA()
	{
		return new M4NetCommon.CC_UNIT_DATA
		{
			m_lHostID           = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO,

			m_fRotX             = this.transform.eulerAngles.x,
			m_fRotY             = this.transform.eulerAngles.y,
			m_fRotZ             = this.transform.eulerAngles.z,

			m_fPosX             = this.transform.position.x,
			m_fPosY             = this.transform.position.y,
			m_fPosZ             = this.transform.position.z,

			m_iRevival			= m_iNextRevival,

			m_lEXP              = this.a_lEXP,
			m_iHP               = m_iHP,
		    
			m_iAI               = m_iNextAI,

			m_btTargetTYPE      = (byte)m_eNextTargetTYPE,
			m_lTargetID         = m_lNextTargetID,

			m_iSKILL            = m_iNextSKILL,
			m_iSEED             = m_iNextSEED,
            
			m_fOverforceRate    = m_fNextOverforceRate,

            m_fRevivalRemain    = m_fRemainRevivalTime
		};
	}

	public virtual void SendCC_UNIT(bool bDeleted = false, bool bCheckREV = true)
	{
		// bCheckREV false lets a unit that CanREV still broadcast; DoLEAVE passes bDeleted true.
		if(false == TM_UIBase.a_bCanUseNET || (true==bCheckREV && true==this.CanREV()))		return;

		switch(m_eNetHostTYPE)
		{
			case TM_NetOBJType.Unit:
				SendCC_UNIT(this.GetCC_UNIT_DATA(), m_vBasePOS, m_lUnitID, (null == m_vSpawnData) ? 0 : m_vSpawnData.a_iID, 0f, bDeleted);
			break;
			case TM_NetOBJType.Char:
			{
				TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

				if(null==vPlayUI || vPlayUI.a_vMainChar.a_lUnitID != m_lUnitID)		break;

				SendCC_CHAR_UNIT(this.GetCC_UNIT_DATA(), m_lUnitID, this.a_isAutoPlay);
			}
			break;
		}
	}

	public virtual void SendCS_DEFEND_REQ(byte btAction,
                                          byte btAttackType, long lAttackHost, int iDamage, bool bDie = false,
                                          List<int> DamageType = null, List<int> DamageValue = null, bool bSendNOW = false)
	{
		// Targets this unit. Code lists are attached only when DamageType is non-null.
		if(false == TM_UIBase.a_bCanUseNET)		return;

		M4NetCommon.CS_DEFEND_REQ vMSG = new M4NetCommon.CS_DEFEND_REQ();

		vMSG.m_btAction         = btAction;
            
		vMSG.m_btAttackTYPE     = btAttackType;
		vMSG.m_lAttackHost      = lAttackHost;
            
		vMSG.m_btTargetTYPE     = (byte)m_eUnitTYPE;
		vMSG.m_lTargetID        = m_lUnitID;
            
		vMSG.m_iDamage          = iDamage;
		vMSG.m_bDie             = bDie;

		if(null != DamageType)
		{
			vMSG.m_vDT = DamageType;
			vMSG.m_vDV = DamageValue;
		}
		
		// With no UI nothing is sent. By default the message is queued on the UI; bSendNOW sends
		// it to the game-room session and drops it when no session exists.
		if(null != TM_UIBase.a_vCurrentUI)
		{
			if(true==bSendNOW)
			{
				TM_Session vHost = this.CheckSession(M4NetCommon.GROUP_TYPE.GAME_ROOM);
				if(null==vHost)		return;

				vMSG.Send(vHost);
			}
			else
			{
				TM_UIBase.a_vCurrentUI.AddCS_DEFEND_REQ(vMSG);
			}
		}
	}

	public virtual void OnFirstEnter()
	{
		if(null != m_vEnterFX)	InvokeFX(m_vEnterFX);
	}
	
	public virtual void OnLEAVE()
	{
		this.StartCoroutine(DoLEAVE());
	}

	public virtual void OnRevival(bool isPay, Vector3 vPOS, Vector3 vROT)
	{
		// Only online and only when HP is 0 or below. The next revival count is one more than the
		// current count and travels in the attack-host slot; without payment, position and
		// rotation are reset first.
		if(false==TM_UIBase.a_bCanUseNET || 0<m_iHP)		return;

		m_iNextRevival = m_iRevival + 1;
		m_fRemainRevivalTime = 0f;

		if (!isPay)
		{
			this.ResetPOS(vPOS);
			this.ResetROT(vROT);
		}
		SendCC_UNIT(false, true);
		if(TM_UnitType.Char==this.m_eUnitTYPE)
			SendCS_DEFEND_REQ(2, 0, (int)m_iNextRevival, m_iMaxHP, false, null, null);	// 최초인자 0(명중), 1(피해치유), 2(부활)
	}
	
	public virtual void Revival(int iRevival)
	{
		// Stale or duplicate counts are ignored.
		if(iRevival <= m_iRevival)		return;

		m_iNextRevival = iRevival;
		m_iRevival = iRevival;

		// Deactivating and reactivating a dead unit reruns Unity's OnDisable and OnEnable before
		// HP is refilled.
		if (IsDead())
		{
			this.gameObject.SetActive(false);
			this.gameObject.SetActive(true);
		}
		
		m_iHP = m_iMaxHP;
		m_bIsDead = false;
		m_fRemainRevivalTime = 0f;

		this.UpdateGaugeEXP();
		this.UpdateGaugeHP();
		this.ResetLevelUI();
	}
	
	public virtual void ResetHostID()
	{
		m_lHostID = m_lUnitID;
	}

	public void ResetHostID(long lHostID)
	{
		m_lHostID = lHostID;
	}
	
	public virtual void OnCS_DEFEND_ACK(M4NetCommon.CS_DEFEND_ACK vMSG, TM_UnitBase vAttack, TM_PlayUI vUI, TM_StageData vStageData)
	{
		// Damage below current HP is subtracted and the result capped at max HP, so a negative
		// value heals; otherwise HP becomes 0.
		if(m_iHP > vMSG.m_iDamage)
		{
			m_iHP -= vMSG.m_iDamage;
			
			if(m_iHP > m_iMaxHP)    m_iHP = m_iMaxHP;

			if(null!=vAttack && TM_UnitType.Char==vAttack.a_eUnitTYPE && null!=m_vUnitBaseDB && null!=vAttack.a_vUnitBaseDB)
			{
				if(null != m_vSpawnData)
				{
					if(null != vStageData)
					{
						if(true == vStageData.a_vBossID.Contains(m_vSpawnData.a_iID))
						{
							// Acknowledged damage from a character to a stage boss accumulates,
							// and the contribution is its ratio to the boss's max HP.
							vAttack.m_lDmgCrystal += vMSG.m_iDamage;
							vAttack.m_fPlunderContribution = (float)vAttack.m_lDmgCrystal / (float)m_iMaxHP;
						}
					}
				}
			}
		}
		else
		{
			m_iHP = 0;
		}
			
		// The die flag forces 0 HP whatever the damage.
		if(true==vMSG.m_bDie)
		{
			m_iHP = 0;
		}
		
		if(vMSG.m_vDT.Count > 0)
		{
			TM_DamageCtrl vDamageUI = CreateDamageCtrl();

            for (int i = 0; i < vMSG.m_vDT.Count; i++)
			{
				// Codes at or above element_fire are element offsets, so element_fire + 2 shows
				// element index 2; other codes are cast to TM_DamageType.
				if(vMSG.m_vDT[i] >= (int)TM_DamageType.element_fire)
					vDamageUI.ResetElementDamage((TM_ElementType)(vMSG.m_vDT[i] - (int)TM_DamageType.element_fire), vMSG.m_vDV[i]);
				else
					vDamageUI.ResetDamage((TM_DamageType)vMSG.m_vDT[i], vMSG.m_vDV[i]);
			}
			
			vDamageUI.Exec();
		}

		this.UpdateGaugeHP();

		if(null!=vAttack && TM_UnitType.Char==vAttack.a_eUnitTYPE && null!=m_vUnitBaseDB && null!=vAttack.a_vUnitBaseDB)
		{
			TM_UnitBase vLastAttacker = vAttack;
			// Rewards are scaled by PartyShare, which may redirect gold, missions and EXP to the
			// main character; item drops go to vAttack.
			float fPartyShare = this.PartyShare(vAttack, ref vLastAttacker);

			if(0.0f < fPartyShare)
			{
				if(0==m_iHP)
				{
					vLastAttacker.AddGold((long)((float)m_vUnitBaseDB.GetDropGold() * fPartyShare));
					
					if(false == vAttack.CanREV() && TM_Util.Random(TM_Constant.a_iDropRateMAX) < m_vUnitBaseDB.GetDropRate())
						vAttack.AddDropITEM(m_vUnitBaseDB.GetDropGroup());
				
					if(false == vAttack.CanREV() && TM_UnitType.None == m_eUnitTYPE && null!=TM_UIBase.a_vCurrentUI)
					{
						TM_UIBase.a_vCurrentUI.AddMissionValue(vLastAttacker.a_vUnitBaseDB, TM_MissionConditionType.mon_kill, 1);
					}

					if(null != m_vSpawnData)
					{
						if(null != vStageData)
						{
							// Killing a plunder boss sends the territory end request to the
							// game-room session.
							if(TM_StageType.plunder == vStageData.a_eType)
							{
								if(true == vStageData.a_vBossID.Contains(m_vSpawnData.a_iID))
								{
									TM_Session vHost = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
									
									if(null != vHost)
										vHost.SendCS_TERRITORYEND_REQ(vHost.a_iGroupID, (int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lPlunderGuildID, vAttack.a_lUnitID, m_iID, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSelectedTerritoryID);
								}
							}
						}
					}
				}

				// EXP is granted on every acknowledged hit, scaled by damage share and party
				// share.
				if(m_iMaxHP > 0)
					vLastAttacker.AddEXP((long)((float)m_vUnitBaseDB.GetDropEXP() * fPartyShare), vMSG.m_iDamage, m_iMaxHP);
			}
		}

		// Throttles hit broadcasts to one per m_fHitSyncDELAY second, and none from units that
		// CanREV.
		if(false==this.CanREV() && (0.0f>=m_fHitSyncTIME))
		{
			m_fHitSyncTIME = m_fHitSyncDELAY;
			
			SendCC_UNIT(false, true);
		}

		DoSpawnTRAP(TM_TriggerType.hp);
	}
	
	public virtual void OnCC_UNIT_DATA(M4NetCommon.CC_UNIT_DATA vMSG, bool bCharEnter = false)
	{
		if(null==vMSG)		return;
		
		// The host timer and host ID are refreshed before the CanREV check below, so that check
		// sees the new values.
		m_fHostTIME     = m_fHostDELAY;
		
		m_lHostID       = vMSG.m_lHostID;
		
		m_iNetSEED      = vMSG.m_iSEED;
        m_fRemainRevivalTime = vMSG.m_fRevivalRemain;

        if(null != m_vUnitBaseDB && vMSG.m_iAI != this.a_iAI)
			m_vUnitBaseDB.ResetSKILLs(vMSG.m_iAI);

		this.OnNetSKILL(vMSG);

		// Monster HP is taken from the message only while the play UI reports its objects as not
		// ready.
		if(TM_UnitType.None==this.a_eUnitTYPE)
		{
			TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
			if(null != vUI && false==vUI.a_bOBJReady)
			{
				m_iHP = vMSG.m_iHP;
				this.UpdateGaugeHP();
			}
		}
		
		// Units this client owns stop here; units that CanREV also take position, rotation, seed,
		// AI and EXP.
		if(false == this.CanREV())		return;
		
		// Only EXP above the local value is applied: a message with 1500 against a local 1200 adds
		// 300.
		float fNextEXP = (vMSG.m_lEXP > this.a_lEXP) ? vMSG.m_lEXP - this.a_lEXP : 0f;
		
		this.RevPOS(vMSG.m_fPosX, vMSG.m_fPosY, vMSG.m_fPosZ);
		this.RevROT(vMSG.m_fRotX, vMSG.m_fRotY, vMSG.m_fRotZ);
		
		m_iNextSEED = vMSG.m_iSEED;
		
		m_iNextAI   = vMSG.m_iAI;

		if(null==m_vUnitBaseDB || 0.0f >= fNextEXP)		return;

		if(true == m_vUnitBaseDB.AddEXP(fNextEXP, 0))
		{
			// On character entry the level-up effects are skipped and HP is taken from the
			// message.
			OnUnitLevelUP(!bCharEnter);

			if(true==bCharEnter)
			{
				m_iHP = vMSG.m_iHP;
				this.UpdateGaugeHP();
			}
		}
		else
			this.UpdateGaugeEXP();
	}
	#endregion External Method - Network


	#region External Method - Process
	public virtual void OnFixedUPDATE()
	{
	}

	/// <summary>
	/// Timers count down before OnUPDATE runs regeneration.
	/// </summary>
	public virtual void OnPreUPDATE()
	{
        this.UpdateHostTIME();
		this.UpdateDodge();
	}
	
	public virtual void OnUPDATE()
	{
		this.UpdateHP();
	}
	
	public virtual void OnPostUPDATE()
	{
	}
	
	/// <summary>
	/// The hit-sync timer may dip slightly below zero; the check in OnCS_DEFEND_ACK treats that as
	/// expired.
	/// </summary>
	public virtual void OnLateUPDATE()
	{
		if(0.0f < m_fHitSyncTIME)
			m_fHitSyncTIME -= Time.deltaTime;

		this.CheckBoundUnitUI();
	}

	public virtual IEnumerator DoLEAVE()
	{
		// Waits for the end of the frame, then clears triggers, fires leave triggers, broadcasts
		// deletion, unregisters and destroys the root.
		yield return new WaitForEndOfFrame();
		
		if(null!=m_vTriggerCtrl)
			m_vTriggerCtrl.ClearALL();

		this.OnSpawnTRAP(TM_TriggerType.leave);

		this.SendCC_UNIT(true, true);
		this.UnRegUNIT();
		
		Destroy((null == m_vROOT) ? this.gameObject : m_vROOT);
	}

	public virtual IEnumerator OnDIE()
	{
		// HP is zeroed first; everything below runs only when DoDIE returns true.
		m_iHP = 0;
		
		if( true == this.DoDIE() )
		{
            if(this.a_eUnitTYPE == TM_UnitType.Char)
            {
				// Assumes every Char-type unit is a TM_CharacterCtrl; the cast throws otherwise.
				// The revival countdown is 10 s when stage data is missing.
				TM_CharacterCtrl vCharacter = (TM_CharacterCtrl)this;
				TM_StageData vStageData = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_ResMGR.a_inst.a_iCurrentStageID);

                vCharacter.a_fRemainRevivalTime = (vStageData == null) ? 10f : vStageData.a_fRevivalRemainSec;
				
                TM_UIBaseMMO vMMOUI = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
                if(null != vMMOUI)
                {
					vMMOUI.NotifyList(TM_NotifyType.Update, m_lUnitID);

                    if(null != vStageData)
                    switch(vStageData.a_eType)
                    {
                        // In PvP stages the win flag is false when the main character died and
                        // true when another unit did, then endpvp triggers fire.
                        case TM_StageType.arena:
						case TM_StageType.duel:
						case TM_StageType.realtimeduel:
                            if(null != vMMOUI.a_vMainChar)
                            {
                                TM_PlayUI vPlayUI = vMMOUI as TM_PlayUI;
                                if(vPlayUI != null)
                                {
                                    if (m_lUnitID == vMMOUI.a_vMainChar.a_lUnitID)
                                    {
                                        vPlayUI.a_bPvpWinFlag = false;
                                    }
                                    else
                                    {
                                        vPlayUI.a_bPvpWinFlag = true;
                                    }
                                }

                                TM_GameMGR.a_inst.DoTRIGGER(TM_TriggerType.endpvp, this);
							}
							break;
						// In subjugation stages the main character's death saves a gold-down
						// debuff through the account API.
						case TM_StageType.subjugate:
							if(null != vMMOUI.a_vMainChar)
							{
								if(m_lUnitID == vMMOUI.a_vMainChar.a_lUnitID)
								{
									StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SAVE_BUFF(TM_BuffState.Entry, 
										TM_BuffType.SubjugateGoldDown, (int)TM_FormulaData.GetAfterEffectDebuffValue(TM_AfterEffectDebuffParamType.AED_Time), null));
								}
							}
							break;
						default:
                            break;
                    }
                }
            }
            
			// The spawn group is read before the yield, since DoDIE may already have started
			// DoLEAVE.
			TM_SpawnGroupData vSpawnGroup = this.a_vSpawnGroup;
			
			this.SendCC_UNIT(false, true);
			this.ResetWarped();
			this.ClearAI();

			if(m_bHideUnitUIOnDIE)
			{
				this.EnableUnitUI(false, true);
				this.DetachMoveToBossBTN();
			}
			
			yield return new WaitForEndOfFrame();
			
			if(null != vSpawnGroup)
			{
				TM_GameMGR.a_inst.DoTRIGGER(vSpawnGroup.GetTriggers(TM_TriggerType.die), this, vSpawnGroup.a_iID);
				TM_GameMGR.a_inst.DoTRIGGER(TM_TriggerType.die, this);

				// When a_bCannotBeTeamWithMonster is set, the group's wiped triggers fire once it
				// has no living unit, and global wiped triggers fire when ExistsAliveUnit(0) is
				// false.
				if(null != TM_GameMGR.a_inst.a_vHostUI && true==TM_UIBase.a_bCannotBeTeamWithMonster)
				{
					if(false == TM_GameMGR.a_inst.a_vHostUI.ExistsAliveUnit(vSpawnGroup.a_iID))
						TM_GameMGR.a_inst.DoTRIGGER(vSpawnGroup.GetTriggers(TM_TriggerType.wiped), this, vSpawnGroup.a_iID);

					if(false == TM_GameMGR.a_inst.a_vHostUI.ExistsAliveUnit(0))
						TM_GameMGR.a_inst.DoTRIGGER(TM_TriggerType.wiped, this);
				}
			}
		}
	}

	/// <summary>
	/// Only accepts or rejects the hit; damage is computed elsewhere. The attacker's hit dictionary
	/// keyed by m_iID lets each activation hit this unit once.
	/// </summary>
	public virtual TM_HitResult OnHIT(TM_ColliderCtrl vAttack)
	{
		if(false == TM_UIBase.a_bCanPlay)		return TM_HitResult.Pass;

		if(null == vAttack || null == vAttack.a_vColliderHost || null == vAttack.a_vColliderHost.a_vHostUnit || false == this.CanAttack())
			return TM_HitResult.Pass;
		
		if(null != a_vActiveSkill && a_vActiveSkill.a_bImmortal)
			return TM_HitResult.Pass;

		if(true == vAttack.a_vColliderHost.a_dicHIT.ContainsKey(m_iID))
			return TM_HitResult.Pass;

		vAttack.a_vColliderHost.a_dicHIT.Add(m_iID, this);
		
		// An accepted hit restarts the regeneration delay.
		this.ResetRecoverTime();

		return TM_HitResult.Hit;
	}

	public bool HasTarget(TM_UIBaseEx vHostUI, TM_SkillBase vSkill)
	{
		return (null == this.PickTargets<TM_AnimatableUnit>(vHostUI, vSkill, this.transform.position, Vector3.zero, 0f, this.GetSeekRange(), false, null)) ? false : true;
	}
    #endregion External Method - Process


    #region External Method - Checker
    /// <summary>
    /// Returns false when the host ID matches the local account serial; otherwise Char net objects
    /// always return true, and other types only while the host timer runs.
    /// </summary>
    public virtual bool CanREV()
	{
		if(m_lHostID == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO)
			return false;

		switch(m_eNetHostTYPE)
		{
			case TM_NetOBJType.Char:        return true;
		}
		
		return (0.0f < m_fHostTIME) ? true : false;
	}
	
	public virtual bool CanBeSkillTarget()
	{
        return (true == this.CanControl() || true == this.CanBeHittedOnCanNotControl()) ? true : false;
	}
	
	public virtual bool CanBeHittedOnCanNotControl()
	{
		return (true == this.CanAttack()) ? true : false;
	}
	
	public virtual bool CanControl()
	{
        return (true == this.IsDead()) ? false : true;
    }
    
	public virtual bool CanAttack()
    {
        // False with no HP, when dead, with no DB, or while the immortal effect is active;
        // otherwise the DB decides.
        return (0 >= m_iHP || true == this.IsDead() || null == m_vUnitBaseDB || ((null!=m_vImmotalFX) && (true == m_vImmotalFX.activeSelf))) ? false : m_vUnitBaseDB.CanAttack();
    }
	
	public virtual bool CanDash(Vector3 vPOS)
    {
        return false;
    }
    
	public virtual bool IsDead()
	{
		return m_bIsDead;
	}

	public virtual List<int> GetAvailGrab(Dictionary<int, int> dicBlends, int iCountMAX = 0)
	{
		return null;
	}
	
	/// <summary>
	/// Both units must be alliance or enemy, or the result is none. Two enemy units of different
	/// types are enemies when a_bCannotBeTeamWithMonster is set; otherwise equal relations mean
	/// alliance and different ones mean enemy.
	/// </summary>
	public virtual TM_RelationType GetRelationType(TM_UnitBase vUnit)
	{
		if (null == vUnit)			return TM_RelationType.none;

		switch (vUnit.a_eRelationType)
		{
			case TM_RelationType.alliance:
			case TM_RelationType.enemy:
				switch (a_eRelationType)
				{
					case TM_RelationType.enemy:
						if(vUnit.a_eUnitTYPE != this.a_eUnitTYPE && TM_UIBase.a_bCannotBeTeamWithMonster)	return TM_RelationType.enemy;
						break;
				}
				break;
			default:
				return TM_RelationType.none;
		}

		switch (this.a_eRelationType)
		{
			case TM_RelationType.alliance:
			case TM_RelationType.enemy:
				break;
			default:
				return TM_RelationType.none;
		}
		
		return (a_eRelationType == vUnit.a_eRelationType) ? TM_RelationType.alliance : TM_RelationType.enemy;
	}
	
	public virtual Vector3 GetPosAsTARGET(TM_SkillBase vSKILL)
	{
		return (null==vSKILL || false==vSKILL.IsReturnSKILL()) ? this.transform.position : m_vBasePOS;
	}
	
	public virtual Vector3 GetHitPoint()
	{
        // Uses the first dock, or else half the scaled height above the pivot; a height of 2 at
        // scale 1 gives 1.
        return	(null != m_vDocks && 0 < m_vDocks.Length)
                ? m_vDocks[0].position : this.transform.position + ((a_fHeight/2f) * Vector3.up);
	}
	
	/// <summary>
	/// Radii are subtracted and the result floored at 0: units 5 apart with radii 1 and 0.5 give
	/// 3.5.
	/// </summary>
	public virtual float GetDistance(Vector3 vFROM, TM_UnitBase vTO, bool bApplyRadius, bool bIgnoreY)
	{
		if(null == vTO)		return 0.0f;
		
		vFROM -= vTO.transform.position;
		
		if(true==bIgnoreY)
			vFROM.y = 0.0f;
		
		float fDIST = vFROM.magnitude;
		
		if(true==bApplyRadius)
			fDIST -= vTO.a_fRadius + this.a_fRadius;
		
		return (0.0f > fDIST) ? 0.0f : fDIST;
	}
	
	public virtual float GetSelectWeight()
	{
		return (null == m_vUnitBaseDB) ? 0f : m_vUnitBaseDB.GetSelectWeight();
	}

	public virtual float GetSeekRange()
	{
		return (null == m_vUnitBaseDB) ? 0f : m_vUnitBaseDB.GetSeekRange();
	}
    #endregion External Method - Checker

    public virtual void RecoveryHP(){
		if(m_iMaxHP < 0)
			return;

        m_iHP = m_iMaxHP;
        this.UpdateGaugeHP();
    }
    
	public void EnableImmotal()
	{
		if(null == m_vImmotalFX)
			return;
		
		// Needs a TM_TimerCtrl on the effect; its duration comes from the formula data.
		TM_TimerCtrl vTimerCtrl = (null != m_vImmotalFX) ? m_vImmotalFX.GetComponent<TM_TimerCtrl>() : null;

		if(null == vTimerCtrl)
			return;

		m_vImmotalFX.SetActive(true);
		vTimerCtrl.a_vTimer.a_fTime = TM_FormulaData.GetImmotalTime();
		vTimerCtrl.ResetTimer();
	}

	public void DisableImmotal()
	{
		if(null == m_vImmotalFX)
			return;
		
		m_vImmotalFX.SetActive(false);
	}

	public float PartyShare(TM_UnitBase attacker, ref TM_UnitBase gainunit)
	{
		float fPartyShare = 0.0f;

		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

		// In battlefields only alliance attackers earn a share. The rate table is indexed by team
		// count, clamped to its last entry, so 7 players with a 5-entry table use index 4, and
		// gains go to the main character.
		if(null != vPlayUI && TM_StageType.battlefield == vPlayUI.a_eStageType)
		{
			if(TM_RelationType.alliance == attacker.a_eRelationType)
			{
				int iMyTeamCount = vPlayUI.a_vGamePanel.a_vBattlefieldPlayerListCtrl.GetMyTeamCount();
				
				if(iMyTeamCount >= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_fPartyShareRate.Length)
				{
					iMyTeamCount = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_fPartyShareRate.Length - 1;
				}
				
				fPartyShare = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_fPartyShareRate[iMyTeamCount];

				gainunit = vPlayUI.a_vMainChar;
			}
		}
		else
		{
			// Elsewhere the share is full only when the attacker does not CanREV, and 0 otherwise.
			if(false == attacker.CanREV())
			{
				fPartyShare = 1.0f;
			}
		}

		return fPartyShare;
	}


    //------------------------------------------------------------------------
    #region Properties
    public TM_SpawnGroupData a_vSpawnGroup
    {
        get {   return (null == m_vSpawnData) ? null : m_vSpawnData.a_vSpawnGroup; }
    }

    public TM_SpawnType a_eSpawnType
    {
        // Falls back to GetSpawnType when no spawn data is set.
        get {   return (null == m_vSpawnData) ? this.GetSpawnType() : m_vSpawnData.a_eType;  }
    }

    public int a_iGroupID
    {
        get {   return (null == m_vSpawnData) ? 0 : m_vSpawnData.a_iGroupID;    }
    }

    public TM_CharacterDB a_vCharacterDB
    {
        get {   return this.m_vUnitBaseDB as TM_CharacterDB;    }
    }

    public TM_UnitDB a_vUnitDB
    {
        get {   return this.m_vUnitBaseDB as TM_UnitDB;    }
    }

    public TM_UnitBaseDB a_vUnitBaseDB
    {
        get {   return this.m_vUnitBaseDB;    }
    }

	public Vector3 a_vCamTarget
	{
		get {	return ((null==m_vCamTarget) ? this.transform.position : m_vCamTarget.position) + m_vCamOffset;	}
	}
	
	public long a_lEXP
	{
		get {	return (null == m_vUnitBaseDB) ? 0 : m_vUnitBaseDB.a_lEXP;	}
	}
  
	public float a_fLowHP
	{
		get {	return (null == m_vUnitBaseDB) ? 0 : m_vUnitBaseDB.a_fLowHP;	}
	}

	public float a_fRadius
	{
		// Radius and height use the x and y lossy scale respectively.
		get {	return this.transform.lossyScale.x * GetRadius();	}
	}
	
	public float a_fHeight
	{
		get {	return this.transform.lossyScale.y * GetHeight();	}
	}

	public float a_fDodgeTime
	{
		get {	return m_fDodgeTime;   }
	}

	public bool a_bIsWarped
	{
		get {	return m_bIsWarped;	}
	}
	
	public int a_iNextRevival
	{
		get	{	return m_iNextRevival;	}
	}

	public int a_iRevival
	{
		get	{	return m_iRevival;	}
	}
    
	public int a_iAI
	{
		get	{	return (null == m_vUnitBaseDB) ? 0 : m_vUnitBaseDB.a_iAI;	}
	}

    public int a_iMaxHP
    {
        get {   return m_iMaxHP;   }
    }

	public int a_iHP
	{
		get	{	return m_iHP;	}
        set {   m_iHP = value;  }
	}

	public int a_iID
	{
		get {	return m_iID;	}
	}

	public float a_fHPpercentage
	{
		// Percentage from 0 to 100: 250 of 1000 gives 25; the next property gives the 0–1 ratio.
		get {	return (0<m_iMaxHP) ? ((float)m_iHP*100f)/(float)m_iMaxHP : 0f;	}
	}
	
	public float a_intTOfloat
	{
		get {	return (0<m_iMaxHP) ? (float)m_iHP/(float)m_iMaxHP : 0f;	}
	}
	
	public override TM_ColliderHostCtrl a_vColliderHost
	{
		get {   return m_vColliderHost;   }
	}

	public override long a_lNetHostID
	{
		get {	return m_lUnitID;	}
	}

    public virtual TM_SkillBase a_vActiveSkill
    {
        get {   return null;   }
    }

	public virtual TM_SkillBase a_vAISkill
	{
		get {   return null;   }
	}

	public virtual int a_iLastHitSKILL
	{
		get {   return 0;   }
	}
	
	public virtual int a_iLastHitUNIT
	{
		get {   return 0;   }
	}
	
	public virtual int a_iAdvRate
	{
        get {   return (null==m_vSpawnData) ? 0 : m_vSpawnData.a_iAdvRate; }
	}
    
	public override TM_NetOBJType a_eNetHostTYPE
	{
		get {   return m_eNetHostTYPE;  }
		set {   m_eNetHostTYPE = value; }
	}

	public virtual TM_RelationType a_eRelationType
	{
		get { return GetRelationType(); }
		// The setter ignores its value; the relation always comes from GetRelationType.
		set { }
	}

	public TM_TriggerUnitType a_eTriggerUnitTYPE
    {
		get {	return m_eTriggerUnitTYPE; }
        set {   m_eTriggerUnitTYPE = value;  }
    }

    public TM_UnitType a_eUnitTYPE
    {
        get {   return m_eUnitTYPE;  }
        set {   m_eUnitTYPE = value; }
    }

	public Vector3 a_vCamOffset
	{
		get {   return m_vCamOffset; }
		set {	m_vCamOffset = value; }
	}

	public GameObject a_vMoveToBossBTN
	{
		get {   return m_vMoveToBossBTN; }
		set {	m_vMoveToBossBTN = value; }
	}

    public GameObject a_vROOT
    {
        get {   return m_vROOT;  }
        set {   m_vROOT = value; }
    }

    public long a_lUnitID
    {
        get {   return m_lUnitID;  }
        set {   m_lUnitID = value; }
    }

    public int a_iNextAI
    {
        get {   return m_iNextAI;  }
        set {   m_iNextAI = value; }
    }

    public bool a_isAutoPlay
    {
        // True only when the flag is set and the unit has a character DB with an auto type other
        // than none.
        get {   return (m_bAutoPlay && ((null!=a_vCharacterDB) ? (TM_AutoPlayType.none!=a_vCharacterDB.a_eAutoType) : false)); }
        set {   m_bAutoPlay = value; }
    }

    public bool a_bRunTO
    {
        get {   return m_bRunTO;   }
        set {   m_bRunTO = value;  }
    }
    
	public int a_iKILL
    {
        get {   return m_iKILL;   }
		set {	m_iKILL = value;  }
    }
	
	public int a_iMonsterKILL
    {
        get {   return m_iMonsterKILL;   }
		set {	m_iMonsterKILL = value;  }
    }

    public int a_iDEATH
    {
        get {   return m_iDEATH;   }
		set {	m_iDEATH = value;  }
    }

	public int a_iKICKDEATH
	{
		get {   return m_iKICKDEATH;   }
		set {	m_iKICKDEATH = value;  }
	}

	public float a_fNOTATTACKTIME
	{
		get {   return m_fNOTATTACKTIME;   }
		set {	m_fNOTATTACKTIME = value;  }
	}
	
	public long a_lDAMAGE
	{
		get {   return m_lDAMAGE;      }
		set {	m_lDAMAGE = value;     }
	}
	
	public long a_lDmgCrystal
	{
		get {   return m_lDmgCrystal;      }
		set {	m_lDmgCrystal = value;     }
	}

	public string a_strNickName
	{
		get {   return m_strNickName;      }
		set {	m_strNickName = value;     }
	}
	
	public int a_iGuildSymbolID
	{
		get {   return m_iGuildSymbolID;      }
		set {	m_iGuildSymbolID = value;     }
	}

	public string a_strGuildName
	{
		get {   return m_strGuildName;      }
		set {	m_strGuildName = value;     }
	}

	public TM_DynamicGaugeCtrl a_vDynamicGaugeCtrl
	{
		get { return m_vDynamicGaugeCtrl; }
		set { m_vDynamicGaugeCtrl = value; }
	}

	public TM_DynamicSpeechBubbleCtrl a_vSpeechBubbleCtrl
	{
		get { return m_vSpeechBubbleCtrl; }
		set { m_vSpeechBubbleCtrl = value; }
	}

    public byte a_vTeam
	{
		get {   return m_btTEAM;   }
		set {	m_btTEAM = value;  }
	}

	public float a_fRemainRevivalTime
	{
		get { return m_fRemainRevivalTime; }
		set { m_fRemainRevivalTime = value; }
	}

	public bool a_bIsDead
	{
		get { return m_bIsDead; }
		set { m_bIsDead = value; }
	}

	public bool a_bCheckUnitUI
	{
		get { return m_bCheckUnitUI; }
		set { m_bCheckUnitUI = value; }
	}

    public bool a_bHideUnitUIOnDIE
    {
        get { return m_bHideUnitUIOnDIE; }
        set { m_bHideUnitUIOnDIE = value; }
    }

	public float a_fPlunderContribution
	{
		get { return m_fPlunderContribution; }
	}
    #endregion Properties
}
