/*
 * Runs an Animator-driven combat unit that picks skills from touch input or AI, arbitrates
 * animation requests by priority, drives grabs, and shares skill choices over the network. Each
 * frame OnPreUPDATE updates skills and lets either netstick input or UpdateAI choose a pending
 * skill (m_vAISkill, m_vTarget). OnUPDATE pushes grab hits onto grabbed units, and OnPostUPDATE
 * writes the requested state and blend into the Animator. OnLateUPDATE reads the Animator's tagged
 * states back into m_iActiveAnimState and m_iLazeAnimState, whose change hooks end or chain
 * skills, release grabs and trigger death. Static tables shared by every instance map each state
 * id to a priority and a tag hash and are filled once from Awake. A pending skill becomes the
 * running one (m_vActiveSkill, m_vActiveTarget) once its animation request is accepted, and with
 * networking on ResetNetSKILL broadcasts it first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static TYPE.TM_Define;

[AddComponentMenu("TMComponent/Unit/Animatable Unit")]
[RequireComponent(typeof(Animator))]
public class TM_AnimatableUnit : TM_UnitBase
{
	/// <summary>
	/// Sentinel blend value that tells ResetAnimation to keep the previously requested blend.
	/// </summary>
	public const int	m_iBlendNone = -1;
	
	/// <summary>
	/// State ids double as the value of the Animator's integer parameter and, as decimal text
	/// hashed by InitAnimState, as the Animator state tag, so the two must stay in step.
	/// </summary>
	public const int	m_iAnimNone = 		-1;
	public const int	m_iAnimIdle = 		0;
	public const int	m_iAnimEmote = 		50;
	public const int	m_iAnimSpawn = 		100;
	public const int	m_iAnimUI = 		110;
	public const int	m_iAnimUISit = 		120;
	public const int	m_iAnimUIEnter = 	130;
	public const int	m_iAnimUIExit = 	140;
	public const int	m_iAnimUIAction = 	150;
	public const int	m_iAnimUISitAction = 	160;
	public const int	m_iAnimAttack = 	200;
	public const int	m_iAnimGrab = 		210;
	public const int	m_iAnimSkill = 		220;
	public const int	m_iAnimHit = 		300;
	public const int	m_iAnimDoHit = 		301;
	public const int	m_iAnimPowerHit = 	305;
	public const int	m_iAnimDoPowerHit = 	306;
	public const int	m_iAnimGrabHit = 	310;
	public const int	m_iAnimDie = 		400;
	public const int	m_iAnimDead = 		410;
	public const int	m_iAnimCancel = 		500;
	
	/// <summary>
	/// State the Animator is moving into (its next tagged state, or its current one when not
	/// transitioning), refreshed in UpdateActiveAnimState.
	/// </summary>
	protected int		m_iActiveAnimState = m_iAnimNone;
	/// <summary>
	/// State the Animator is actually playing; during a transition it lags behind
	/// m_iActiveAnimState until the blend finishes.
	/// </summary>
	protected int		m_iLazeAnimState = m_iAnimNone;
	protected bool		m_bIsAutoUNIT = false;

	protected GameObject m_vFixLocationOBJ = null;
	/// <summary>
	/// Last value written to the Animator's integer parameter; SetAnimState skips writes equal to
	/// it.
	/// </summary>
	protected int		m_iAnimState = m_iAnimNone;
	/// <summary>
	/// Requested state accepted by ResetAnimation and written to the Animator in OnPostUPDATE;
	/// UpdateActiveAnimState overwrites it with the observed state each late update.
	/// </summary>
	protected int		m_iCurAnimState = m_iAnimNone;
	protected int		m_iNetstickDIR = -1;
	/// <summary>
	/// Blend value cached from the Animator, compared in SetBlend to skip redundant writes.
	/// </summary>
	protected int		m_iBlend = 0;
	/// <summary>
	/// Blend requested together with m_iCurAnimState, written by OnPostUPDATE.
	/// </summary>
	protected int		m_iCurBlend = 0;
	protected int		m_iCurAI = 0;
	/// <summary>
	/// Host skill id and unit id of the last attack that landed, kept for m_fLastHitDelay seconds;
	/// attackers compare them in NeedReTARGET for skills that need the last hit.
	/// </summary>
	protected int		m_iLastHitSKILL = 0;
	protected int		m_iLastHitUNIT = 0;

	/// <summary>
	/// Animator parameter ids hashed once so per-frame calls avoid string lookups.
	/// </summary>
	protected static readonly int	m_iParamAnimState = Animator.StringToHash("m_iAnimState");
	protected static readonly int	m_iParamBlend = Animator.StringToHash("m_fBlend");
	/// <summary>
	/// Priority per state id; ResetAnimation refuses a request whose priority is below the current
	/// state's.
	/// </summary>
	protected static Dictionary<int, int> m_dicAnimPriority = new Dictionary<int, int>();
	/// <summary>
	/// Tag hash to state id, used to decode the Animator's current and next state infos.
	/// </summary>
	protected static Dictionary<int, int> m_dicAnimState = new Dictionary<int, int>();
	protected static Dictionary<int, int> m_dicAnimTag = new Dictionary<int, int>();
	/// <summary>
	/// Guards the one-time fill of the shared tables from m_vCommonAnimState.
	/// </summary>
	private static bool	m_bCommonAnimStateReady = false;
	protected TM_Netstick	m_vNetstick = new TM_Netstick();
	
	[SerializeField]
	protected TM_GrabCtrl[]		m_vGrabs = null;
	/// <summary>
	/// Copy of m_vGrabs ordered by InitGrabs and used by the per-frame grab passes; m_vGrabs itself
	/// stays indexed by the grab number grips refer to.
	/// </summary>
	protected TM_GrabCtrl[]		m_vSortedGrabs = null;
	[SerializeField]
	protected Transform		m_vRootBone;
	/// <summary>
	/// Bone transforms under m_vRootBone keyed by the hash of their name, used by ResetMesh to
	/// rebind skinned meshes.
	/// </summary>
	protected Dictionary<int, Transform>	m_dicBONES = null;
	[SerializeField]
	protected int[]			m_vGrabHit = null;
	[SerializeField]
	protected bool			m_bCanBeDieOnGrabHit = false;
	
	protected Animator		m_vAnimator = null;
	/// <summary>
	/// Pending skill and target chosen by AI, input or network; they move to m_vActiveSkill and
	/// m_vActiveTarget once the skill starts.
	/// </summary>
	protected TM_SkillBase		m_vAISkill = null;
	/// <summary>
	/// Status of the pending skill against its target, recomputed every UpdateAI.
	/// </summary>
	protected TM_SkillStatus	m_eAISkill = TM_SkillStatus.None;
	protected TM_AnimatableUnit	m_vTarget = null;
	protected TM_AnimatableUnit	m_vActiveTarget = null;
	protected TM_SkillBase		m_vActiveSkill = null;
	
	protected TM_CutsceneCtrl	m_vCutsceneCtrl = null;
	/// <summary>
	/// Stays true from spawn until the active state first changes away from None; while true the
	/// unit cannot be controlled, attack, or show its gauge.
	/// </summary>
	protected bool			m_bIsSpawnANI = true;
	
	/// <summary>
	/// Countdown timers; the AI and retarget ones tick on TM_TimeMGR delta, the last-hit one on
	/// Time.deltaTime.
	/// </summary>
	protected float		m_fLastHitTIME = 0.0f;
	protected float		m_fAITime = 0.0f;
	protected float		m_fPickTargetTIME = 0.0f;
	protected const float	m_fLastHitDelay = 2.0f;
	protected const float	m_fAIDelay = 1.2f;
	protected const float	m_fPickTargetDelay = 2.0f;

	[SerializeField]
	protected string[]			m_vSpeechList;

	/// <summary>
	/// Pairs of state id and priority; higher wins. For example Die (90) cannot be replaced by Hit
	/// (15), but Dead (100) can replace Die.
	/// </summary>
	private static readonly  int[][] m_vCommonAnimState = new int[][]
	{
		new int[]{ m_iAnimNone,		0 },
		new int[]{ m_iAnimIdle,		0 },
		new int[]{ m_iAnimEmote,		10 },
		new int[]{ m_iAnimSpawn,		70 },
		new int[]{ m_iAnimUI,		70 },
		new int[]{ m_iAnimUISit,		70 },
		new int[]{ m_iAnimUIEnter,	70 },
		new int[]{ m_iAnimUIExit,	70 },
		new int[]{ m_iAnimUIAction,	70 },
		new int[]{ m_iAnimUISitAction,70 },
		new int[]{ m_iAnimAttack,	20 },
		new int[]{ m_iAnimGrab,		50 },
		new int[]{ m_iAnimSkill,		30 },
		new int[]{ m_iAnimHit,		15 },
		new int[]{ m_iAnimDoHit,		15 },
		new int[]{ m_iAnimPowerHit,	25 },
		new int[]{ m_iAnimDoPowerHit,	25 },
		new int[]{ m_iAnimGrabHit,	50 },
		new int[]{ m_iAnimDie,		90 },
		new int[]{ m_iAnimDead,		100 },
		new int[]{ m_iAnimCancel,	80 }
	};
	
	[SerializeField]
	protected GameObject				m_vFixLocation = null;

	
	protected override void Awake()
	{
		base.Awake();
		// Fills the shared tables only on the first Awake of any instance; later instances see the
		// flag set and skip.
		InitAnimState( ref m_bCommonAnimStateReady, m_vCommonAnimState );
		
		m_vAnimator = GetComponent<Animator>();
		if ( null == m_vCutsceneCtrl )
			m_vCutsceneCtrl = InitCtrl<TM_CutsceneCtrl>();
		
		// Bones must be mapped before any ResetMesh call uses m_dicBONES.
		InitBones();
		InitGrabs();
	}
	
	/// <summary>
	/// Turns a plain hit landing during this unit's own attack into DamageOnly, so OnHIT applies
	/// damage without playing the hit reaction; power hits always succeed and get the reaction.
	/// </summary>
	protected override DamageResult CheckAnimHit( int iAnimHit, DamageResult eDefault )
	{
		switch ( iAnimHit )
		{
		case m_iAnimHit		:
			if ( DamageResult.Miss != eDefault && m_iAnimAttack == m_iActiveAnimState )
				return DamageResult.DamageOnly;
			break;
		case m_iAnimPowerHit	:	return DamageResult.Success;
		}
		
		return base.CheckAnimHit( iAnimHit, eDefault );
	}
	
	/// <summary>
	/// Names that repeat under the root resolve to the last transform found;
	/// GetComponentsInChildren also returns the root itself.
	/// </summary>
	protected virtual void InitBones()
	{
		if ( null == m_vRootBone )
			return;
		
		Transform[] vJoint = m_vRootBone.GetComponentsInChildren<Transform>();
		if ( null == vJoint )
			return;
		
		m_dicBONES = new Dictionary<int, Transform>();
		for ( int i = 0; i < vJoint.Length; ++i )
		{
			int iID = Animator.StringToHash( vJoint[i].name );
			if ( m_dicBONES.ContainsKey( iID ) )
				m_dicBONES[iID] = vJoint[i];
			else
				m_dicBONES.Add( iID, vJoint[i] );
		}
	}
	
	/// <summary>
	/// Orders grab controllers so those with more TM_GrabCtrl components in their hierarchy
	/// (counting themselves) come first, keeping original order among equals reversed.
	/// </summary>
	protected virtual void InitGrabs()
	{
		m_vSortedGrabs = null;
		if ( null == m_vGrabs )
			return;
		
		List<int> vList = new List<int>();
		for ( int i = 0; i < m_vGrabs.Length; ++i )
		{
			if ( null != m_vGrabs[i] )
			{
				TM_GrabCtrl[] vArray = m_vGrabs[i].GetComponentsInChildren<TM_GrabCtrl>();
				// Packs the sort key as count * 100 + index; for example grab 0 with one
				// controller gives 100 and grab 1 with three gives 301. Null entries get just
				// their index and sort last.
				vList.Add( null == vArray ? i : vArray.Length * m_iAnimSpawn + i );
			}
			else
			{
				vList.Add( i );
			}
		}
		
		m_vSortedGrabs = new TM_GrabCtrl[ vList.Count ];
		// Sorts descending, so keys 100 and 301 become 301, 100.
		vList.Sort(delegate(int l, int r)
			{
				return r - l;
			});
		
		for ( int i = 0; i < vList.Count; ++i )
		{
			// Recovers the original index with % 100, so 301 gives grab 1; this decoding needs
			// fewer than 100 grab entries.
			m_vSortedGrabs[ i ] = m_vGrabs[ vList[ i ] % m_iAnimSpawn ];
		}
	}
	
	protected override bool ResetMesh( SkinnedMeshRenderer vRenderer, TM_MeshPackCtrl vMeshPack, TM_MeshPartsCtrl[] vMeshPartsCtrls )
	{
		if ( !base.ResetMesh( vRenderer, vMeshPack, vMeshPartsCtrls ) )
			return false;
		
		// Meshes without a bone list keep the bindings the base class set up.
		if ( null == m_vRootBone || null == vMeshPack.a_vMeshPack.a_vBones || 1 > vMeshPack.a_vMeshPack.a_vBones.Length )
			return true;
		
		Transform[] vArray = new Transform[ vMeshPack.a_vMeshPack.a_vBones.Length ];
		// Bone hashes the rig lacks are bound as null.
		for ( int i = 0; i < vMeshPack.a_vMeshPack.a_vBones.Length; ++i )
			vArray[i] = m_dicBONES.ContainsKey( vMeshPack.a_vMeshPack.a_vBones[i] ) ? m_dicBONES[ vMeshPack.a_vMeshPack.a_vBones[i] ] : null;
		
		vRenderer.rootBone = m_dicBONES.ContainsKey( vMeshPack.a_vMeshPack.a_iRootBone ) ? m_dicBONES[ vMeshPack.a_vMeshPack.a_iRootBone ] : null;
		vRenderer.bones = vArray;
		
		return true;
	}
	
	protected virtual bool IsActiveGrab( TM_GrabCtrl vGrab )
	{
		// A grab only counts while it holds a target and this unit is not dead.
		return null != vGrab && null != vGrab.a_vTarget && !IsDead() ? true : false;
	}
	
	protected override bool CanAttachDamageCtrl()
	{
		switch ( m_iActiveAnimState )
		{
		// A unit being grabbed does not get a damage controller attached.
		case m_iAnimGrabHit	:	return NO;
		}
		
		return base.CanAttachDamageCtrl();
	}

	protected override bool CanRenderDynamicCtrl()
	{
		switch ( m_iActiveAnimState )
		{
		case m_iAnimGrabHit	:
		case m_iAnimDie	:
		case m_iAnimDead	:	return NO;
		}
		
		if ( m_bIsSpawnANI )
			return NO;
		else
		if ( m_eUnitTYPE == TM_UnitType.Char )
			return ( null != TM_UIBase.a_vCurrentUI && typeof(TM_PlayUI) == TM_UIBase.a_vCurrentUI.GetType() ) && base.CanRenderDynamicCtrl();
		
		return base.CanRenderDynamicCtrl();
	}

	protected override bool CanRenderDynamicGuildInfo()
	{
		switch ( m_iActiveAnimState )
		{
		case m_iAnimGrabHit	:
		case m_iAnimDie	:
		case m_iAnimDead	:	return NO;
		}
		
		if ( m_bIsSpawnANI )
			return NO;
		else
		if ( m_eUnitTYPE == TM_UnitType.Char )
			return ( null != TM_UIBase.a_vCurrentUI ) && base.CanRenderDynamicGuildInfo();
		
		return base.CanRenderDynamicGuildInfo();
	}

	protected override bool CanRevPOS()
	{
		switch ( m_iActiveAnimState )
		{
		case m_iAnimGrabHit	:
		// Network position correction is skipped while grabbing or being grabbed, since the grab
		// pass positions the units.
		case m_iAnimGrab	:	return NO;
		}
		
		return base.CanRevPOS();
	}
	
	protected override bool DoDIE()
	{
		// Dying only starts if Die's priority is not below the current state's.
		return ResetAnimation( m_iAnimDie );
	}
	
	protected override void ClearAI()
	{
		// Grabs are released before the skill and target references go, so grabbed units are freed
		// while still known.
		ReleaseAllGrab();
		
		m_vActiveTarget = null;
		m_vActiveSkill = null;
		
		m_vAISkill = null;
		m_vTarget = null;
		
		base.ClearAI();
	}
	
	protected virtual	void UpdateAnimation()
	{
		// Nothing runs during grab, grab hit or spawn, since CanControl rejects those states.
		if ( !CanControl() )
			return;
		
		int iMoveDir = m_vNetstick.GetMoveDIR();
		TM_JoyCMD eJoyCMD = GetJoyCMD();
		
		m_vNetstick.a_bEnableCMD = CanUseNetstick( eJoyCMD, iMoveDir );
		// Manual input has precedence; the AI runs only when input is not accepted and the unit is
		// not running toward a destination.
		if ( m_vNetstick.a_bEnableCMD )	UpdateNetstick( eJoyCMD, iMoveDir );
		else
		if ( !m_bRunTO )			UpdateAI();
	}
	
	/// <summary>
	/// Decides whether touch input may take over this frame. A pending network skill (m_iNetSKILL
	/// above zero), a power-hit reaction, a fixed-direction running skill or an unbreakable pending
	/// skill all block it.
	/// </summary>
	protected virtual bool CanUseNetstick( TM_JoyCMD eJoyCMD, int iMoveDIR )
	{
		if ( !m_vNetstick.CanUSE() || 0 < m_iNetSKILL || !TM_UIBase.a_bCanPlay )
			return NO;
		
		switch ( m_iActiveAnimState )
		{
		case m_iAnimDoPowerHit	:
		case m_iAnimPowerHit	:	return NO;
		}
		
		if ( null != m_vActiveSkill && m_vActiveSkill.IsFixDIR() )
			return NO;
		else
		if ( null != m_vAISkill && !m_vAISkill.CanBreak() )
			return NO;
		
		// Movement is accepted when nothing is pending, the pending skill is a move skill, or
		// autoplay is on.
		if ( -1 != iMoveDIR && ( null == m_vAISkill || m_vAISkill.IsMoveSKILL() || a_isAutoPlay ) )
			return OK;
		
		if ( TM_JoyCMD.None == eJoyCMD )
			return null == m_vAISkill && !a_isAutoPlay ? OK : NO;
		
		// A button press is accepted only if it maps to a different skill than the pending one, so
		// holding the same button does not restart it.
		return GetSkillJoyCMD( m_vAISkill ) != eJoyCMD;
	}
	
	protected virtual void UpdateNetstick( TM_JoyCMD eJoyCMD, int iMoveDIR )
	{
		// Manual input discards whatever the AI had queued.
		if ( null != m_vAISkill || null != m_vTarget )
		{
			m_vAISkill = null;
			m_vTarget = null;
		}
		
		UpdateNetstickDIR( iMoveDIR );
		DoJoyCMD( eJoyCMD );
	}
	
	protected virtual void UpdateNetstickDIR( int iMoveDIR )
	{
		// The stored direction is left unchanged when the unit cannot turn.
		if ( !CanLookAt() )
			return;

		transform.rotation = m_vNetstick.GetDIR( transform.position );
		m_iNetstickDIR = iMoveDIR;
	}
	
	protected virtual void DoJoyCMD( TM_JoyCMD eJoyCMD )
	{
		switch ( eJoyCMD )
		{
		case TM_JoyCMD.Attack	:	DoATTACK();	break;
		case TM_JoyCMD.Skill1	:	DoSKILL1();	break;
		case TM_JoyCMD.Skill2	:	DoSKILL2();	break;
		case TM_JoyCMD.Skill3	:	DoSKILL3();	break;
		case TM_JoyCMD.Skill4	:	DoSKILL4();	break;
		case TM_JoyCMD.Craze	:	DoCRAZE();	break;
		}
	}

	/// <summary>
	/// The touch is cleared only when InvokeSkill returns OK; on NO it stays set and is tried
	/// again.
	/// </summary>
	protected virtual void DoATTACK()
	{
		if ( InvokeSkill( TM_SkillSLOT.basic_attack) )
			m_vNetstick.ResetTouched( TM_JoyCMD.Attack );
	}
	
	protected virtual void DoSKILL1()
	{
		if ( InvokeSkill( TM_SkillSLOT.skill_start) )
			m_vNetstick.ResetTouched( TM_JoyCMD.Skill1 );
	}

	protected virtual void DoSKILL2()
	{
		if ( InvokeSkill( TM_SkillSLOT.skill_AirBorne) )
			m_vNetstick.ResetTouched( TM_JoyCMD.Skill2 );
	}

	protected virtual void DoSKILL3()
	{
		if ( InvokeSkill( TM_SkillSLOT.skill_Stun) )
			m_vNetstick.ResetTouched( TM_JoyCMD.Skill3 );
	}

	protected virtual void DoSKILL4()
	{
		if ( InvokeSkill( TM_SkillSLOT.skill_end ) )
			m_vNetstick.ResetTouched( TM_JoyCMD.Skill4 );
	}
	
	/// <summary>
	/// Craze only clears its touch and starts no skill here.
	/// </summary>
	protected virtual void DoCRAZE()
	{
		m_vNetstick.ResetTouched( TM_JoyCMD.Craze );
	}
	
	protected virtual TM_JoyCMD GetJoyCMD()
	{
		// With networking on and CanREV() true, local touches are ignored.
		if ( TM_UIBase.a_bCanUseNET && CanREV() )
			return TM_JoyCMD.None;

		// Precedence when several buttons are touched: Craze, Skill1 to Skill4, then Attack.
		if ( m_vNetstick.GetTouched( TM_JoyCMD.Craze ) )	return TM_JoyCMD.Craze;
		if ( m_vNetstick.GetTouched( TM_JoyCMD.Skill1 ) )	return TM_JoyCMD.Skill1;
		if ( m_vNetstick.GetTouched( TM_JoyCMD.Skill2 ) )	return TM_JoyCMD.Skill2;
		if ( m_vNetstick.GetTouched( TM_JoyCMD.Skill3 ) )	return TM_JoyCMD.Skill3;
		if ( m_vNetstick.GetTouched( TM_JoyCMD.Skill4 ) )	return TM_JoyCMD.Skill4;
		if ( m_vNetstick.GetTouched( TM_JoyCMD.Attack ) )	return TM_JoyCMD.Attack;

		return TM_JoyCMD.None;
	}
	
	/// <summary>
	/// Maps a skill's group to the button that fires it, so input can be compared with the pending
	/// or running skill; groups outside the five shown map to None.
	/// </summary>
	protected virtual TM_JoyCMD GetSkillJoyCMD( TM_SkillBase vSkill )
	{
		if ( null == vSkill )
			return TM_JoyCMD.None;
		
		switch( vSkill.GetSkillGROUP() )
		{
		case TM_SkillGroup.ITEMSKILL	:	return TM_JoyCMD.Skill4;
		case TM_SkillGroup.TakeDown	:	return TM_JoyCMD.Skill1;
		case TM_SkillGroup.AirBorne	:	return TM_JoyCMD.Skill2;
		case TM_SkillGroup.Stun		:	return TM_JoyCMD.Skill3;
		case TM_SkillGroup.Basic	:	return TM_JoyCMD.Attack;
		}
		
		return TM_JoyCMD.None;
	}
	
	protected virtual void UpdateSKILLs()
	{
		if ( null != m_vUnitBaseDB ) m_vUnitBaseDB.UpdateSKILLs();
	}
	
	/// <summary>
	/// Runs the AI for one frame: revalidates targets, refreshes the pending skill's status, fires
	/// it once m_fAITime runs out, then either queues a return to base or picks a new skill.
	/// Returns the pending target.
	/// </summary>
	protected virtual TM_AnimatableUnit UpdateAI()
	{
		TM_UIBaseEx vHostUI = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
		if ( null == vHostUI ) return null;
		
		bool bRevite = ApplyRevise();
		
		if ( 0 < m_fAITime ) m_fAITime -= TM_TimeMGR.a_inst.a_fDelta;
		if ( 0 < m_fPickTargetTIME ) m_fPickTargetTIME -= TM_TimeMGR.a_inst.a_fDelta;
		
		// A running skill's target is rechecked first and faced unless the skill keeps a fixed
		// direction; the pending target is then left alone this frame.
		if ( null != m_vActiveTarget )
		{
			m_vActiveTarget = CheckTarget( m_vActiveSkill, m_vActiveTarget );
			if ( null != m_vActiveTarget && ( null == m_vActiveSkill || !m_vActiveSkill.IsFixDIR() ) ) LookAt( m_vActiveTarget );
		}
		else
		if ( null != m_vTarget )
		{
			switch ( a_eSpawnType )
			{
			// Units that are not Moveable cannot close or open distance, so a pending skill that
			// is too close or too far is dropped.
			case TM_SpawnType.Moveable	:	break;
			default				:
				{
					switch ( m_eAISkill )
					{
					case TM_SkillStatus.TooClose	:
					case TM_SkillStatus.TooFar	:	m_vAISkill = null; break;
					}
				}
				break;
			}
		
			// Drops the pending target when play is off, nothing is pending, or under manual
			// control a non-move skill aims at a unit that can no longer be a skill target;
			// otherwise revalidates it.
			m_vTarget = !TM_UIBase.a_bCanPlay || null == m_vAISkill || !a_isAutoPlay && !m_vAISkill.IsMoveSKILL() && m_vNetstick.CanUSE() && !m_vTarget.CanBeSkillTarget() ? null : CheckTarget( vHostUI, m_vAISkill, m_vTarget );
			if ( null == m_vTarget ) m_vAISkill = null;
			else
			if ( null == m_vActiveTarget && ( null == m_vActiveSkill || !m_vActiveSkill.IsFixDIR() ) )				LookAt( m_vTarget );
		}
		else
		if ( null != m_vAISkill ) m_vAISkill = null;
		
		// Reports Waiting while an unbreakable skill runs or the pending skill is already the
		// running one, so it cannot be fired twice.
		m_eAISkill = null == m_vAISkill ? TM_SkillStatus.None : ( null != m_vActiveSkill && ( !m_vActiveSkill.CanBreak() || m_vActiveSkill == m_vAISkill ) ? TM_SkillStatus.Waiting : m_vAISkill.GetStatus( this, m_vTarget, bRevite ) );
		if ( 0 >= m_fAITime && TM_UIBase.a_bCanPlay )
		{
			if ( InvokeSkill( vHostUI ) )
			{
				// Only attack, skill and grab states become the tracked running skill; other
				// states just play.
				switch ( m_vAISkill.GetAnimState() )
				{
				case m_iAnimAttack	:
				case m_iAnimSkill	:
				case m_iAnimGrab	:
								m_vActiveTarget = m_vTarget;
								m_vActiveSkill = m_vAISkill;
								m_fActiveOverforceRate = m_fAIOverforceRate;
								break;
				}

				// For example with the AI controlling, a 1.2 s AI delay plus a skill delay of 0.5
				// s gives 1.7 s before the next skill fires.
				m_fAITime = GetAIDelay() + m_vAISkill.GetDelay();
				m_vAISkill = null;
			}
			
			// Return and skill picking happen only while the AI controls the unit (input unusable
			// or autoplay) and no return is already pending.
			if ( null != m_vUnitBaseDB && ( !m_vNetstick.CanUSE() || a_isAutoPlay )
			&& ( null == m_vAISkill || !m_vAISkill.IsReturnSKILL() ) )
			{
				float fReturnRange = m_vUnitBaseDB.GetReturnRange();
				// If the target (or self) is farther from the base position than the return range,
				// a return skill aimed at this unit replaces the pending one.
				if ( 0 < fReturnRange && GetDistance( m_vBasePOS, m_vTarget, true, true ) > fReturnRange )
				{
					m_vAISkill = TM_SkillBase.GetReturnSkill();
					m_vTarget = this;
					
					ResetNetSKILL();
					if ( 0 >= m_fAITime ) m_fAITime = GetAIDelay();
				}
				else
				if ( null == m_vAISkill && ( !m_vNetstick.CanUSE() || ( null == m_vActiveSkill && 0 == m_iNetSKILL ) ) )
				{
					PickSkill( vHostUI, PickSkill(), bRevite, true );

					ResetNetSKILL();		
					if ( 0 >= m_fAITime ) m_fAITime = GetAIDelay();
				}
			}
		}
		
		// Keeps the netstick's reference direction on the unit's current facing, so the next input
		// starts from where the AI left it.
		if ( m_vNetstick.CanUSE() ) m_vNetstick.ResetDIR( transform.rotation, transform.position );
		return m_vTarget;
	}

	protected virtual void LookAt( TM_UnitBase vTarget )
	{
		if ( null == vTarget ) return;
		LookAt( vTarget.transform.position );
	}
	
	protected virtual TM_SkillBase PickSkill()
	{
		// Returns null under manual control without autoplay, so the AI does not choose skills for
		// the player.
		return null == m_vUnitBaseDB || ( m_vNetstick.CanUSE() && !a_isAutoPlay ) ? null : m_vUnitBaseDB.PickSkill();
	}
	
	/// <summary>
	/// Sets the pending skill and its nearest valid target within seek range, its status and
	/// overforce rate. The advantage check is dropped when the skill is not an advantage skill or
	/// HP is below the low threshold.
	/// </summary>
	protected virtual void PickSkill( TM_UIBaseEx vHostUI, TM_SkillBase vSkill, bool bApplyRevise, bool bCheckAdvRate )
	{
		bool bCheckForce = bCheckAdvRate && a_isAutoPlay ? OK : NO;
		if ( bCheckAdvRate )
		{
			if ( null == vSkill || !vSkill.IsAdvSKILL() || a_fHPpercentage < a_fLowHP )
				bCheckAdvRate = NO;
		}
		
		m_vAISkill = vSkill;
		
		List<TM_AnimatableUnit> vList = PickTargets<TM_AnimatableUnit>( vHostUI, vSkill, transform.position, Vector3.zero, 0f, GetSeekRange(), bCheckAdvRate, null );
		// Takes the first unit PickTargets returns.
		m_vTarget = null == vList ? null : vList[0];
		if ( null == m_vTarget )
		{
			// Under autoplay with a fixed location set and the unit away from base, a missing
			// target turns into a return to base aimed at this unit.
			if ( bCheckForce && IsFixLocation() )
			{
				m_vAISkill = TM_SkillBase.GetReturnSkill();
				m_vTarget = this;
			}
			else	m_vAISkill = null;
		}
		
		m_eAISkill = null == m_vAISkill ? TM_SkillStatus.None : m_vAISkill.GetStatus( this, m_vTarget, bApplyRevise );
		// Overforce rate falls back to 1 when nothing stays pending or the substituted return
		// skill replaced a null pick.
		m_fAIOverforceRate = null == m_vAISkill || null == vSkill ? 1f : vSkill.GetOverforceRate();
	}
	
	/// <summary>
	/// On battlefield and subjugate stages this is true only while a fixed-location marker exists
	/// and the unit is at least 1 unit from its base (squared distance not under 1). Outside
	/// TM_PlayUI or on other stages it is true only when networking is off.
	/// </summary>
	protected virtual bool IsFixLocation()
	{
		TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		
		if ( null == vUI ) return !TM_UIBase.a_bCanUseNET;
	
		switch ( vUI.a_eStageType )
		{
		case TM_StageType.battlefield	:
		case TM_StageType.subjugate	:
							if ( !a_IsFixLoaction ) return false;
							break;
		default				:
							return !TM_UIBase.a_bCanUseNET;
		}

		if ( ( m_vBasePOS - transform.position ).sqrMagnitude < 1f ) return false;

		return true;
	}
	
	public void PickAutoTarget( Vector3 vTargetPOS )
	{
		m_vBasePOS = vTargetPOS;
	}
	
	/// <summary>
	/// Does nothing unless networking is on and a skill is pending. Otherwise notifies the target,
	/// and under manual control records the skill in m_iNetSKILL.
	/// </summary>
	protected virtual void ResetNetSKILL()
	{
		if ( !TM_UIBase.a_bCanUseNET || null == m_vAISkill ) return;
		
		if ( null != m_vTarget )
			m_vTarget.SendCC_UNIT( false, true );
		
		if ( m_vNetstick.CanUSE() ) m_iNetSKILL = m_vAISkill.a_iID;
		
		// When CanREV() holds the pending skill is simply dropped and nothing more is sent.
		if ( CanREV() )
		{
			m_vAISkill = null;
			m_vTarget = null;
			m_fAIOverforceRate = 1f;
			
			return;
		}
		
		// Stages the next skill, target, overforce rate and a fresh random seed in the m_iNext
		// fields for the outgoing message.
		if ( null != m_vTarget )
		{
			m_eNextTargetTYPE = m_vTarget.m_eUnitTYPE;
			m_lNextTargetID = m_vTarget.m_lUnitID;
		}
		else
		{
			m_eNextTargetTYPE = TM_UnitType.None;
			m_lNextTargetID = 0;
		}

		m_fNextOverforceRate = m_fAIOverforceRate;
		m_iNextSKILL = m_vAISkill.a_iID;
		m_iNextSEED = TM_Util.Random();

		// The pending skill is cleared before sending, so locally nothing fires from this path
		// while networking is on.
		m_vAISkill = null;
		m_vTarget = null;
		
		SendCC_UNIT( false, true );
		
		// The staged fields are reset after sending; Unit-hosted objects send once more with the
		// cleared values.
		m_eNextTargetTYPE = TM_UnitType.None;
		m_lNextTargetID = 0;
		m_iNextSKILL = 0;
		m_fNextOverforceRate = 1f;

		switch ( m_eNetHostTYPE )
		{
		case TM_NetOBJType.Unit	:
			SendCC_UNIT( false, true );
			break;
		}
	}
	
	/// <summary>
	/// Rebuilds the pending skill from a received message; a target id of 0 means no target. Skills
	/// without a target start at once, while targeted ones wait for UpdateAI.
	/// </summary>
	protected override bool OnNetSKILL( M4NetCommon.CC_UNIT_DATA vMSG )
	{
		if ( !base.OnNetSKILL( vMSG ) || null == m_vUnitBaseDB ) return false;
		
		TM_UIBaseMMO vHostUI = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
		if ( null == vHostUI ) return false;
		
		m_vTarget = 0 == vMSG.m_lTargetID ? null : vHostUI.FindUNIT<TM_AnimatableUnit>( (TM_UnitType)vMSG.m_btTargetTYPE, vMSG.m_lTargetID );
		m_vAISkill = m_vUnitBaseDB.FindSKILL( vMSG.m_iSKILL );
		m_fAIOverforceRate = vMSG.m_fOverforceRate;
		
		if ( null != m_vAISkill )
		{
			// Applies the network seed before the blend is initialised, so both ends pick the same
			// blend.
			ApplyNetSEED();
			m_vAISkill.InitBlend();
			
			if ( null == m_vTarget ) InvokeSkillWithoutTarget();
		}
		
		return true;
	}

	/// <summary>
	/// Starts the pending skill without a target. Returns OK when nothing is pending or it is an
	/// idle skill, NO when its state is None or its animation is refused; once started it returns
	/// NO for a breakable skill and OK otherwise.
	/// </summary>
	public virtual bool InvokeSkillWithoutTarget()
	{
		if ( null == m_vAISkill )
			return OK;
		
		switch ( m_vAISkill.GetAnimState() )
		{
		case m_iAnimNone	:	m_vAISkill = null;	return NO;
		case m_iAnimIdle	:	m_vAISkill = null;	return OK;
		}
		
		// Grab skills get their grab blend reset with no target before the animation is requested.
		if ( 0 < m_vAISkill.GetGrabCount() ) m_vAISkill.ResetGrabBlend( null );
		if ( !ResetAnimation( m_vAISkill.GetAnimState(), m_vAISkill.GetBlend() ) )
		{
			m_vAISkill = null;
			return NO;
		}

		ReleaseAllGrab();
		m_vAISkill.Invoke();
		DoSpawnTRAP( TM_TriggerType.usingskill );
		
		m_fActiveOverforceRate = m_fAIOverforceRate;
		m_vActiveSkill = m_vAISkill;

		m_fAITime = GetAIDelay() + m_vAISkill.GetDelay();
		m_vAISkill = null;

		return m_vActiveSkill.CanBreak() ? NO : OK;
	}

	/// <summary>
	/// Queues a skill by id without the advantage check. With networking off ResetNetSKILL keeps it
	/// pending, so m_fAITime is zeroed and UpdateAI fires it in the next frame.
	/// </summary>
	public virtual void InvokeSkill( int iAIIndex )
	{
		TM_SkillBase vSkill = m_vUnitBaseDB.FindSKILL( iAIIndex );
		if ( null == vSkill ) return;
		
		switch ( vSkill.GetAnimState() )
		{
		case m_iAnimNone	:	return;
		}
		
		PickSkill( TM_UIBase.a_vCurrentUI as TM_UIBaseEx, vSkill, ApplyRevise(), NO );
		if ( null == m_vAISkill ) return;
		
		ApplyNetSEED();
		m_vAISkill.InitBlend();
		
		ResetNetSKILL();
		
		if ( null != m_vAISkill )
			m_fAITime = 0f;
	}
	
	/// <summary>
	/// Fires a slot's skill for a button press. An empty, unready or animation-less slot returns OK
	/// so the touch is cleared. Repeating the running skill or state, or interrupting an
	/// unbreakable one, returns NO.
	/// </summary>
	protected virtual bool InvokeSkill( TM_SkillSLOT eSlot )
	{
		TM_SkillBase vSkill = null == m_vUnitBaseDB ? null : m_vUnitBaseDB.GetSKILL( eSlot );
		if ( null == vSkill || !vSkill.IsReady() )	return OK;
		
		int iState = vSkill.GetAnimState();
		if ( m_iAnimNone == iState ) return OK;
		
		if ( m_vActiveSkill == vSkill || m_iActiveAnimState == iState ) return NO;
		if ( null != m_vActiveSkill && !m_vActiveSkill.CanBreak() ) return NO;
		
		PickSkill( TM_UIBase.a_vCurrentUI as TM_UIBaseEx, vSkill, ApplyRevise(), NO );
		// A found target that cannot be controlled (for example grabbed or spawning) is discarded.
		if ( null != m_vTarget && !m_vTarget.CanControl() )
		{
			m_vAISkill = null;
			m_vTarget = null;
		}
		
		if ( null != m_vAISkill )
		{
			ApplyNetSEED();
			m_vAISkill.InitBlend();
			
			ResetNetSKILL();
			// With a target the skill stays pending for UpdateAI to fire.
			return vSkill.CanBreak() ? NO : OK;
		}
		else
		{
			// Without a target the skill is queued anyway and started at once below.
			m_vAISkill = vSkill;
			ApplyNetSEED();
			m_vAISkill.InitBlend();
			
			ResetNetSKILL();
		}
		
		// If ResetNetSKILL cleared the pending skill and it is breakable the touch is kept;
		// otherwise the skill starts now, or InvokeSkillWithoutTarget returns OK when nothing is
		// left pending.
		return null == m_vAISkill && vSkill.CanBreak() ? NO : InvokeSkillWithoutTarget();
	}

	/// <summary>
	/// Starts the pending skill on its target only when CanUseSkill reports Ready; grab skills go
	/// through InvokeGrab instead.
	/// </summary>
	protected virtual bool InvokeSkill( TM_UIBaseEx vHostUI )
	{
		if ( TM_SkillStatus.Ready != CanUseSkill( m_vAISkill, m_vTarget, m_eAISkill ) )	return NO;
		
		int iState = m_vAISkill.GetAnimState();
		switch ( iState )
		{
		case m_iAnimNone	:	return NO;
		case m_iAnimIdle	:	return OK;
		}
		
		LookAt( m_vTarget );
		if ( 0 < m_vAISkill.GetGrabCount() ) return InvokeGrab( vHostUI, m_vAISkill, m_vTarget );
		if ( !ResetAnimation( iState, m_vAISkill.GetBlend() ) ) return NO;
		
		EnableAllWeapon( NO );
		
		m_vAISkill.Invoke();
		DoSpawnTRAP( TM_TriggerType.usingskill );
		return OK;
	}
	
	protected virtual bool InvokeGrab( TM_UIBaseEx vHostUI, TM_SkillBase vSkill, TM_AnimatableUnit vTarget )
	{
		if ( null == vHostUI || null == vSkill || null == vTarget || !vTarget.CanBeSkillTarget() )	return NO;
		ApplyNetSEED();

		// Whether a grab blend fits the target decides below if the grab controllers receive the
		// target.
		bool bFinedBlend = vSkill.ResetGrabBlend( vTarget );
		
		if ( !ResetAnimation( vSkill.GetAnimState(), vSkill.GetBlend() ) ) return NO;
		
		ReleaseAllGrab();
		vSkill.Invoke();
		
		if ( bFinedBlend )
		for ( int i = 0; i < m_vGrabs.Length; ++i )
			if ( null != m_vGrabs[i] ) m_vGrabs[i].a_vTarget = vTarget;
		
		DoSpawnTRAP( TM_TriggerType.usingskill );
		return OK;
	}
	
	/// <summary>
	/// Checks in order: no skill gives None, play off or an unbreakable running skill gives
	/// Waiting, an invalid target (or a non-move skill on an untargetable unit) gives NoTarget.
	/// After that the given status is used, or the skill computes one.
	/// </summary>
	protected virtual TM_SkillStatus CanUseSkill( TM_SkillBase vSkill, TM_AnimatableUnit vTarget, TM_SkillStatus eStatus = TM_SkillStatus.None )
	{
		if ( null == vSkill )	return TM_SkillStatus.None;
		if ( !TM_UIBase.a_bCanPlay ) return TM_SkillStatus.Waiting;

		if ( null != m_vActiveSkill && !m_vActiveSkill.CanBreak() )	return TM_SkillStatus.Waiting;
		if ( null == CheckTarget( vSkill, vTarget ) || !vSkill.IsMoveSKILL() && !vTarget.CanBeSkillTarget() )	return TM_SkillStatus.NoTarget;

		return TM_SkillStatus.None == eStatus ? vSkill.GetStatus( this, vTarget, ApplyRevise() ) : eStatus;
	}
	
	protected virtual bool ApplyRevise()
	{
		// Default revise flag passed to skill status checks; subclasses may enable it.
		return NO;
	}
	
	/// <summary>
	/// For a return skill under autoplay the return target is kept only while the enemy query
	/// within seek range returns null. With a fixed location that query runs at most every
	/// m_fPickTargetDelay seconds; between runs the plain check applies.
	/// </summary>
	protected virtual TM_AnimatableUnit CheckTarget( TM_UIBaseEx vHostUI, TM_SkillBase vSkill, TM_AnimatableUnit vTarget )
	{
		if ( null != vHostUI && a_isAutoPlay && null != vSkill && vSkill.IsReturnSKILL() )
		{
			if ( !a_IsFixLoaction ) return null == vHostUI.GetUnitList<TM_UnitBase>( this, TM_RelationType.enemy, null, null, 0, 1, true, true, OK, OK, NO, NO, NO, GetSeekRange() ) ? CheckTarget( vSkill, vTarget ) : null;
			else if ( 0 >= m_fPickTargetTIME )
			{
				m_fPickTargetTIME = m_fPickTargetDelay;
				return null == vHostUI.GetUnitList<TM_UnitBase>( this, TM_RelationType.enemy, null, null, 0, 1, true, true, OK, OK, NO, NO, NO, GetSeekRange() ) ? CheckTarget( vSkill, vTarget ) : null;
			}
		}		
		return CheckTarget( vSkill, vTarget );
	}
	
	/// <summary>
	/// A target is valid only if it is alive, this unit's skill table holds the skill's host skill,
	/// and the skill accepts the target.
	/// </summary>
	protected virtual TM_AnimatableUnit CheckTarget( TM_SkillBase vSkill, TM_AnimatableUnit vTarget )
	{
		if ( null == m_vUnitBaseDB || null == vSkill || null == vTarget || vTarget.IsDead() ) return null;
		if ( null == m_vUnitBaseDB.FindSKILL( vSkill.GetHostSkillID() ) ) return null;

		return !vSkill.CheckTarget( this, vTarget ) ? null : vTarget;
	}
	
	protected virtual float GetAIDelay()
	{
		// No delay under manual control; 1.2 s between AI actions otherwise.
		return m_vNetstick.CanUSE() ? 0f : m_fAIDelay;
	}
	
	/// <summary>
	/// Clears the last-hit record once its timer runs out; the clear happens on the frame after the
	/// timer reaches zero.
	/// </summary>
	protected virtual void UpdateLastHIT()
	{
		if ( 1 > m_iLastHitSKILL ) return;
		
		if ( 0 < m_fLastHitTIME ) m_fLastHitTIME -= Time.deltaTime;
		else
		{
			m_iLastHitSKILL = 0;
			m_iLastHitUNIT = 0;
			
			m_fLastHitTIME = 0;
		}
	}
	
	/// <summary>
	/// Uses the next state while transitioning and the current one otherwise. For example
	/// mid-transition from Attack (200) to Idle (0), active becomes 0 at once while laze stays 200
	/// until the transition finishes.
	/// </summary>
	protected virtual void UpdateActiveAnimState()
	{
		int iCurrent = GetCurrentAnimState();
		int iNext = GetNextAnimState();
		
		// An unknown next tag (no transition) maps to None and falls back to the current state; a
		// disabled Animator reads as 0.
		if ( iNext == m_iAnimNone ) iNext = iCurrent;
		
		if ( m_iActiveAnimState != iNext )
		{
			// The hook runs before the field is updated so it can still see the previous state.
			OnChangeActiveAnimState( iNext );
			m_iActiveAnimState = iNext;
		}
		
		if ( m_iLazeAnimState != iCurrent )
		{
			OnChangeLazeAnimState( iCurrent );
			m_iLazeAnimState = iCurrent;
		}
		
		// Replaces the requested state with the observed one, so later ResetAnimation priority
		// checks compare against what the Animator is doing.
		m_iCurAnimState = iNext;
	}
	
	/// <summary>
	/// Chains the running skill's next skill in its series. Returns OK when nothing is running or
	/// the next skill was queued, and NO when there is no next skill or no target for it.
	/// </summary>
	protected virtual bool DoSERIES()
	{
		if ( null == m_vActiveSkill ) return OK;
		
		ApplyNetSEED();
		TM_SkillBase vNext = m_vActiveSkill.GetNextSKILL();
		if ( null == vNext ) return NO;
		
		// Under manual control a breakable follow-up continues only while its button is still
		// touched.
		if ( vNext.CanBreak() && m_vNetstick.CanUSE() && !m_vNetstick.GetTouched( GetSkillJoyCMD( vNext ) ) ) return NO;
		
		bool bReTarget = vNext.IsReTARGET();
		if ( bReTarget || NeedReTARGET( vNext ) )
		{
			Dictionary<int, TM_UnitBase> dicExclude = new Dictionary<int, TM_UnitBase>();
			// A running target with no HP left is excluded from the new pick.
			if ( null != m_vActiveTarget && 1 > m_vActiveTarget.m_iHP ) dicExclude.Add( m_vActiveTarget.m_iID, m_vActiveTarget );
			
			List<TM_AnimatableUnit> vTargets = PickTargets<TM_AnimatableUnit>( TM_UIBase.a_vCurrentUI as TM_UIBaseEx, vNext, transform.position, Vector3.zero, 0f, GetSeekRange(), NO, dicExclude );
			if ( null == vTargets || 1 > vTargets.Count ) return NO;

			// A skill flagged to retarget takes the last unit of the pick; one that merely needs a
			// new target takes the first.
			m_vTarget = bReTarget ? vTargets[ vTargets.Count - 1 ] : vTargets[0];
		}
		else	m_vTarget = m_vActiveTarget;

		m_vAISkill = vNext;
		ResetNetSKILL();
		
		return OK;
	}
	
	/// <summary>
	/// The end-of-skill trap fires only when no series continued and CanREV() is false.
	/// </summary>
	protected virtual bool OnEndSKILL()
	{
		if ( CanREV() || DoSERIES() )
			return NO;
			
		DoSpawnTRAP( TM_TriggerType.endskill );
		return OK;
	}
	
	/// <summary>
	/// Leaving an attack, grab or skill state ends that skill, which may chain its series; leaving
	/// any state but None ends the spawn phase.
	/// </summary>
	protected virtual void OnChangeActiveAnimState( int iActiveAnimState )
	{
		switch ( m_iActiveAnimState )
		{
		case m_iAnimAttack	:
		case m_iAnimGrab	:
		case m_iAnimSkill	:	m_bIsSpawnANI = NO; OnEndSKILL();	break;
		case m_iAnimNone	:	break;
		default			:	m_bIsSpawnANI = NO;			break;
		}
		
		if ( iActiveAnimState == m_iAnimDead ) OnDEAD();
		// Resets the Animator parameter to None after each change, so SetAnimState will write a
		// later request for the same id again.
		SetAnimState( m_iAnimNone );
	}
	
	protected virtual void OnChangeLazeAnimState( int iLazeAnimState )
	{
		switch ( iLazeAnimState )
		{
		case m_iAnimAttack	:
		case m_iAnimGrab	:
		case m_iAnimSkill	:	break;
		// Once the Animator has actually left attack, grab and skill states, the running skill,
		// its target and its grabs are released.
		default		:	if ( null != m_vActiveSkill ) { ReleaseAllGrab(); m_vActiveTarget = null; m_vActiveSkill = null; }	break;
		}
		
		if ( null != m_vCutsceneCtrl ) m_vCutsceneCtrl.ReleaseCutscene();
	}
	
	protected virtual void SetAnimState( int iAnimState )
	{
		// Skips writes equal to the cached value and skips a disabled Animator.
		if ( m_iAnimState == iAnimState || !m_vAnimator.enabled ) return;
		
		m_vAnimator.SetInteger( m_iParamAnimState, iAnimState );
		m_iAnimState = iAnimState;

		// Reads the blend back from the Animator so SetBlend compares against its real value.
		m_iBlend = (int)m_vAnimator.GetFloat( m_iParamBlend );
	}
	
	protected virtual void SetBlend( int iBlend )
	{
		if ( m_iBlend == iBlend || !m_vAnimator.enabled ) return;
		
		m_vAnimator.SetFloat( m_iParamBlend, iBlend );
		m_iBlend = iBlend;
	}
	
	/// <summary>
	/// Hit reactions of a unit that can fall outrank Die: 91 for hits, 92 for grab hit against
	/// Die's 90, yet still below Dead's 100. Unknown states get 0.
	/// </summary>
	protected virtual int GetAnimPriority( int iAnimState )
	{
		switch ( iAnimState )
		{
		case m_iAnimHit		:
		case m_iAnimDoHit	:
		case m_iAnimPowerHit	:
		case m_iAnimDoPowerHit	:	if (CanFall()) return GetAnimPriority( m_iAnimDie ) + 1;	break;
		case m_iAnimGrabHit	:	if (CanFall()) return GetAnimPriority( m_iAnimDie ) + 2;	break;
		}
		
		return m_dicAnimPriority.ContainsKey( iAnimState ) ? m_dicAnimPriority[ iAnimState ] : 0;
	}
	
	protected virtual int GetCurrentAnimState()
	{
		return m_vAnimator.enabled ? GetAnimStateFromTag( m_vAnimator.GetCurrentAnimatorStateInfo(0).tagHash ) : 0;
	}
	
	protected virtual int GetNextAnimState()
	{
		return m_vAnimator.enabled ? GetAnimStateFromTag( m_vAnimator.GetNextAnimatorStateInfo(0).tagHash ) : 0;
	}
	
	protected virtual int GetAnimStateFromTag( int iTag )
	{
		return m_dicAnimState.ContainsKey( iTag ) ? m_dicAnimState[ iTag ] : m_iAnimNone;
	}
	
	private static void InitAnimState( int[] iAnimState )
	{
		// The tag is the hash of the id's decimal text, for example Attack's tag is the hash of
		// "200".
		int iTag = Animator.StringToHash( iAnimState[ 0 ].ToString() );
		// The first registration of a state id or tag wins; later duplicates are ignored.
		if ( !m_dicAnimPriority.ContainsKey( iAnimState[ 0 ] ) ) m_dicAnimPriority.Add( iAnimState[ 0 ], iAnimState[ 1 ] );
		if ( !m_dicAnimTag.ContainsKey( iAnimState[ 0 ] ) ) m_dicAnimTag.Add( iAnimState[ 0 ], iTag );
		if ( !m_dicAnimState.ContainsKey( iTag ) ) m_dicAnimState.Add( iTag, iAnimState[ 0 ] );
	}
	
	/// <summary>
	/// Taking the flag by reference lets each table, including any a subclass adds, be registered
	/// once with its own flag.
	/// </summary>
	protected static void InitAnimState( ref bool bInitFlag, int[][] vAnimState )
	{
		if ( bInitFlag ) return;
		
		for ( int i = 0; i < vAnimState.Length; ++i ) InitAnimState( vAnimState[i] );
		bInitFlag = true;
	}
	
	/// <summary>
	/// Cancels a running breakable skill. It is kept while play is off, for a networked auto unit
	/// with CanREV(), while the AI tracks a running target without running toward it, or while the
	/// skill's button is still touched.
	/// </summary>
	protected virtual void CheckSkillBreak()
	{
		if ( !TM_UIBase.a_bCanPlay || null == m_vActiveSkill || !m_vActiveSkill.CanBreak()
		|| ( ( TM_UIBase.a_bCanUseNET && CanREV() && m_bIsAutoUNIT )
		|| ( null != m_vActiveTarget && !m_vNetstick.a_bEnableCMD && !CheckRunTO() )
		|| m_vNetstick.GetTouched( GetSkillJoyCMD( m_vActiveSkill ) ) ) )
			return;
		
		m_vNetstick.ResetTouched( GetSkillJoyCMD( m_vActiveSkill ) );
		// The cancel request is deferred to end of frame by CancelAnimation.
		StartCoroutine( CancelAnimation() );
	}
	
	protected virtual bool CheckRunTO()
	{
		return m_bRunTO || ( null != m_vAISkill && null != m_vTarget && m_vAISkill.IsRunToSKILL() ) ? OK : NO;
	}
	
	protected virtual IEnumerator CancelAnimation()
	{
		yield return new WaitForEndOfFrame();
		// Cancel has priority 80, so it cannot interrupt dying or being dead.
		ResetAnimation( m_iAnimCancel, m_iBlendNone );
	}
	
	protected virtual void ApplyJoyDIR()
	{
		UpdateNetstickDIR( m_vNetstick.GetMoveDIR() );
		
		// Only while grabbing: grabbed units that can turn are faced opposite this unit's forward.
		if ( !IsGrab( m_iActiveAnimState ) && !IsGrab( m_iLazeAnimState ) )	return;

		for ( int i = 0; i < m_vSortedGrabs.Length; ++i )
		{
			if ( IsActiveGrab( m_vSortedGrabs[i] ) && m_vSortedGrabs[i].a_vTarget.CanLookAt() )
				m_vSortedGrabs[i].a_vTarget.transform.rotation = Quaternion.LookRotation( -transform.forward );
		}
	}
	
	protected virtual bool IsGrab( int iAnimState )
	{
		// Always false for units without grab controllers, which also keeps the grab passes off a
		// null m_vSortedGrabs.
		return null == m_vSortedGrabs ? NO : ( m_iAnimGrab == iAnimState ? OK : NO );
	}

	protected virtual bool UpdateGrabTarget()
	{
		if ( !IsGrab( m_iCurAnimState ) || !CanControl() ) return NO;
		
		Vector3 vPOS = Vector3.zero;
		// Uses the running skill's blend, or the last requested blend when no skill runs.
		int iBlend = null == m_vActiveSkill ? m_iCurBlend : m_vActiveSkill.GetBlend();

		int iCount = 0;
		for ( int i = 0; i < m_vSortedGrabs.Length; ++i )
		if ( IsActiveGrab( m_vSortedGrabs[i] ) )
		{
			m_vSortedGrabs[i].a_vTarget.DoGrabHit( transform.position, iBlend );
			vPOS += m_vSortedGrabs[i].a_vTarget.transform.position;
			++iCount;
		}
		
		// Faces the average position of all grabbed units; for example units at (0,0,2) and
		// (2,0,2) give (1,0,2).
		if ( 0 < iCount ) LookAt( vPOS / iCount );
		
		return OK;
	}
	
	/// <summary>
	/// Fails while the unit cannot be controlled, so a unit already in grab hit is not
	/// re-requested; grab hit has priority 50, or 92 for a unit that can fall.
	/// </summary>
	protected virtual bool DoGrabHit( Vector3 vAttack, int iBlend )
	{
		if ( !CanControl() || !ResetAnimation( m_iAnimGrabHit, iBlend ) ) return NO;
		LookAt( vAttack );
		
		return OK;
	}
	
	/// <summary>
	/// Releases grabbed units that can die on grab hit and have no HP left, cancelling each one's
	/// animation once. If no active grab then remains, this unit's own grab animation is cancelled
	/// and the pull and grab updates are skipped.
	/// </summary>
	protected virtual void LateUpdateGrab()
	{
		if ( !IsGrab( m_iActiveAnimState ) && !IsGrab( m_iLazeAnimState ) )	return;
		
		Dictionary<int, TM_AnimatableUnit> dicHit = new Dictionary<int, TM_AnimatableUnit>();
		int iGrabID;
		for ( int i = 0; i < m_vSortedGrabs.Length; ++i )
			if ( m_vSortedGrabs[i] != null &&  m_vSortedGrabs[i].a_vTarget != null)
			{
				if ( !m_vSortedGrabs[i].a_vTarget.m_bCanBeDieOnGrabHit || 0 < m_vSortedGrabs[i].a_vTarget.a_iHP ) continue;

				iGrabID = m_vSortedGrabs[i].a_vTarget.GetInstanceID();
				// Keyed by instance id so a unit held by several controllers is cancelled only
				// once.
				if ( !dicHit.ContainsKey( iGrabID ) ) dicHit.Add( iGrabID, m_vSortedGrabs[i].a_vTarget );
			
				m_vSortedGrabs[i].ReleaseGrab( OK );
			}
		
		if ( 0 < dicHit.Count )
		{
			bool bAlive = OK;
			
			foreach ( TM_AnimatableUnit vTarget in dicHit.Values )
			{
				if ( null == vTarget ) continue;
				StartCoroutine( vTarget.CancelAnimation() );
			}
			dicHit.Clear();
			
			for ( int i = 0; i < m_vSortedGrabs.Length; ++i )
				if ( IsActiveGrab( m_vSortedGrabs[i] ) )
				{
					bAlive = NO;
					break;
				}
			
			if ( bAlive )
			{
				StartCoroutine( CancelAnimation() );
				return;
			}
		}

		// Every pull update runs before any grab update.
		for ( int i = 0; i < m_vSortedGrabs.Length; ++i )
			if ( null != m_vSortedGrabs[i] ) m_vSortedGrabs[i].LateUpdatePull();
		
		for ( int i = 0; i < m_vSortedGrabs.Length; ++i )
			if ( null != m_vSortedGrabs[i] ) m_vSortedGrabs[i].LateUpdateGrab();
	}
	
	/// <summary>
	/// Reads a TM_GripCtrl from the given object and starts the grab numbered by its a_iGrab;
	/// returns the grip on success and null for a missing or out-of-range grab.
	/// </summary>
	protected virtual TM_GripCtrl OnGrab( GameObject vDATA )
	{
		if ( null == vDATA || null == m_vGrabs ) return null;
		
		TM_GripCtrl vGrip = vDATA.GetComponent<TM_GripCtrl>();
		if ( null == vGrip || m_vGrabs.Length <= vGrip.a_iGrab || null == m_vGrabs[ vGrip.a_iGrab ] ) return null;
		
		return m_vGrabs[ vGrip.a_iGrab ].Grab( vGrip.a_vGrip ) ? vGrip : null;
	}
	
	protected virtual TM_Grip OnGrabPull( int iGrab )
	{
		if ( null == m_vGrabs || m_vGrabs.Length <= iGrab || null == m_vGrabs[ iGrab ] ) return null;
		
		m_vGrabs[ iGrab ].Pull();
		
		return m_vGrabs[ iGrab ].a_vGrip;
	}
	
	protected virtual void ReleaseGrab( int iGrab )
	{
		if ( null == m_vGrabs || m_vGrabs.Length <= iGrab || null == m_vGrabs[ iGrab ] ) return;
		m_vGrabs[ iGrab ].ReleaseGrab( NO );
	}
	
	protected virtual void ReleasePull( int iGrab )
	{
		if ( null == m_vGrabs || m_vGrabs.Length <= iGrab || null == m_vGrabs[ iGrab ] ) return;
		m_vGrabs[ iGrab ].ReleasePull();
	}
	
	protected virtual void ReleaseAllGrab()
	{
		// Weapons are disabled and navigation re-enabled even when no grabs exist.
		EnableAllWeapon( NO );
		EnableNAV();
		
		if ( null == m_vGrabs ) return;
		
		for ( int i = 0; i < m_vGrabs.Length; ++i )
			if ( null != m_vGrabs[i] )
				m_vGrabs[i].ReleaseGrab( OK );
	}
	
	/// <summary>
	/// Releases any grabbed unit that can fall and currently falls.
	/// </summary>
	protected virtual void CheckGrabFall()
	{
		if ( !IsGrab( m_iActiveAnimState ) && !IsGrab( m_iLazeAnimState ) )	return;
		
		for ( int i = 0; i < m_vSortedGrabs.Length; ++i )
			if ( IsActiveGrab( m_vSortedGrabs[i] ) && m_vSortedGrabs[i].a_vTarget.CanFall() && m_vSortedGrabs[i].a_vTarget.CheckFall() )
				m_vSortedGrabs[i].ReleaseGrab( OK );
	}

	protected virtual void ExecFX( GameObject vDATA )
	{
		InvokeFX( vDATA );
	}

	protected virtual void EnableNavAgent( bool bEnable ) {}
	
	protected virtual void OnDEAD()
	{
		StartCoroutine( DoLEAVE() );
	}
	
	public virtual void OnCC_JOYCMD( TM_UIBaseMMO vHostUI, M4NetCommon.CC_JOYCMD vMSG )
	{
		// The position correction is applied before the remote input is handed to the netstick.
		RevPOS( vMSG.m_fPosX, vMSG.m_fPosY, vMSG.m_fPosZ );
		m_vNetstick.OnCC_JOYCMD( vHostUI, vMSG );
	}
	
	public virtual void OnFinishGrip( TM_Grip vGrip )
	{
		EnableNAV();
	}
	
	/// <summary>
	/// Returns OK when there is nothing valid to keep: no running skill or target, a dead target,
	/// or a follow-up needing the last hit that this unit's running skill did not land. A grab
	/// skill whose blend still fits keeps the target.
	/// </summary>
	public virtual bool NeedReTARGET( TM_SkillBase vSKILL )
	{
		if ( null == vSKILL || null == m_vActiveSkill || null == m_vActiveTarget || 1 > m_vActiveTarget.a_iHP ) return OK;
		
		if ( vSKILL.NeedLastHIT() )
		{
			if ( m_vActiveTarget.a_iLastHitSKILL != m_vActiveSkill.GetHostSkillID() || m_vActiveTarget.a_iLastHitUNIT != a_iID )
				return OK;
		}
		
		if ( 0 < m_vActiveSkill.GetGrabCount() && m_vActiveSkill.CheckGrabBlend( m_vActiveTarget ) )
			return NO;

		if ( !m_vActiveTarget.CanBeSkillTarget() ) return OK;
		return NO;
	}
	
	/// <summary>
	/// Only records a request; OnPostUPDATE writes it. A request equal to the active state or of
	/// lower priority than the current state is refused, while equal priority is accepted, so DoHit
	/// (15) may replace Hit (15).
	/// </summary>
	public virtual bool ResetAnimation( int iAnimState, int iBlend = m_iBlendNone )
	{
		if ( m_iActiveAnimState == iAnimState || GetAnimPriority( iAnimState ) < GetAnimPriority( m_iCurAnimState ) ) return NO;

		m_iCurAnimState = iAnimState;
		if ( m_iBlendNone != iBlend ) m_iCurBlend = iBlend;

		return OK;
	}
	
	public virtual void ResetNetstick( TM_Netstick vNetstick )
	{
		// Seeds the new netstick's direction from the current facing before it takes over.
		if ( null != vNetstick ) vNetstick.InitDIR( transform.rotation, transform.position );
		m_vNetstick = vNetstick;
	}
	
	public virtual void EnableNAV()
	{
		EnableNavAgent( OK );
	}

	public virtual void DisableNAV()
	{
		EnableNavAgent( NO );
	}

	public override void ResetDB( TM_UnitBaseDB vDB, TM_SpawnData vSpawn, Vector3 vBasePOS, Vector3 vPOS, Vector3 vROT, int iSpawnAnimID, int iSpawnBlend )
	{
		base.ResetDB( vDB, vSpawn, vBasePOS, vPOS, vROT, iSpawnAnimID, iSpawnBlend );

		// Skills are reset, then the spawn animation is requested and written to the Animator at
		// once through OnPostUPDATE.
		if ( null != m_vUnitBaseDB ) m_vUnitBaseDB.ResetSKILLs( 0 );
		ResetAnimation( iSpawnAnimID, iSpawnBlend );
		OnPostUPDATE();
	}
	
	/// <summary>
	/// Queues a move skill toward the destination as the pending skill.
	/// </summary>
	public override void RunTO( TM_AnimatableUnit vTO )
	{
		if ( null != vTO )
		{
			TM_SkillBase vSkill = TM_SkillBase.GetMoveSkill();
			
			m_vAISkill = vSkill;
			m_vTarget = vTO;
		}
		
		base.RunTO( vTO );
	}
	
	public override void OnPreUPDATE()
	{
		base.OnPreUPDATE();
		
		UpdateSKILLs();
		// Skills update before input or AI so readiness checks see this frame's values.
		UpdateAnimation();
	}
	
	public override void OnUPDATE()
	{
		base.OnUPDATE();
		
		UpdateGrabTarget();
	}
	
	public override void OnPostUPDATE()
	{
		base.OnPostUPDATE();

		// Writes only while the request differs from the observed active state; the blend goes out
		// together with the state.
		if ( m_iActiveAnimState != m_iCurAnimState )
		{
			SetAnimState( m_iCurAnimState );
			SetBlend( m_iCurBlend );
		}
	}
	
	public override void OnLateUPDATE()
	{
		base.OnLateUPDATE();
		
		// Reads the Animator first so the grab pass and the gauges see this frame's states.
		UpdateActiveAnimState();

		LateUpdateGrab();
		UpdateLastHIT();

		if( m_vDynamicGaugeCtrl )
		{
			// Gauge, symbol and guild info are hidden once HP reaches zero.
			m_vDynamicGaugeCtrl.a_vActiveGauge = CanRenderDynamicCtrl() && 0 < m_iHP;
			m_vDynamicGaugeCtrl.a_vActiveSymbol = CanRenderDynamicCtrl() && 0 < m_iHP;
			m_vDynamicGaugeCtrl.a_vActiveGuildInfo = CanRenderDynamicGuildInfo() && 0 < m_iHP;
		}
	}
	
	public override TM_HitResult OnHIT( TM_ColliderCtrl vAttack )
	{
		TM_HitResult eHitResult = base.OnHIT( vAttack );
		if ( TM_HitResult.Hit != eHitResult ) return eHitResult;
		
		// Only a Success result plays the attacker's hit state and blend; DamageOnly applies
		// damage silently and Miss ends here.
		switch( CalcDAMAGE( vAttack ) )
		{
		case DamageResult.Success	:	ResetAnimation( vAttack.a_iHitAnimState, vAttack.a_iHitBlend );	break;
		case DamageResult.Miss		:	return TM_HitResult.Miss;
		}
		
		// Records the attacker's running skill and id for the last-hit rules, resetting the 2 s
		// timer.
		if ( null != vAttack.a_vColliderHost.a_vHostUnit.a_vActiveSkill )
		{
			m_iLastHitSKILL = vAttack.a_vColliderHost.a_vHostUnit.a_vActiveSkill.GetHostSkillID();
			m_iLastHitUNIT = vAttack.a_vColliderHost.a_vHostUnit.a_iID;
			m_fLastHitTIME = m_fLastHitDelay;
		}
		
		return eHitResult;
	}
	
	public override bool CanControl()
	{
		// Both the state being entered and the one still playing must allow control.
		return CanControl( m_iActiveAnimState ) && CanControl( m_iLazeAnimState ) ? OK : NO;
	}
	
	protected virtual bool CanControl( int iAnimState )
	{
		switch ( iAnimState )
		{
		case m_iAnimGrabHit	:
		case m_iAnimGrab	:	return NO;
		}
		
		if ( m_bIsSpawnANI ) return NO;

		return base.CanControl();
	}
	
	public override bool CanAttack()
	{
		switch ( m_iActiveAnimState )
		{
		case m_iAnimGrab	:	return NO;
		}
		
		if ( m_bIsSpawnANI ) return NO;
		
		return base.CanAttack();
	}
	
	public override bool IsDead()
	{
		switch ( m_iActiveAnimState )
		{
		case m_iAnimDead	:
		// Die and Dead count as dead regardless of what the base class reports.
		case m_iAnimDie		:	return OK;
		}
		
		return base.IsDead();
	}
	
	/// <summary>
	/// Returns the grab blends this unit accepts that appear in dicBlends, in m_vGrabHit order,
	/// stopping at iCountMAX when it is positive; returns null when none match.
	/// </summary>
	public override List<int> GetAvailGrab( Dictionary<int, int> dicBlends, int iCountMAX = 0 )
	{
		if ( null == dicBlends || null == m_vGrabHit ) return null;
		List<int> vResult = new List<int>();
		
		for ( int i = 0; i < m_vGrabHit.Length; ++i )
		if ( dicBlends.ContainsKey( m_vGrabHit[i] ) )
		{
			vResult.Add( m_vGrabHit[i] );
			if ( 0 < iCountMAX && iCountMAX <= vResult.Count ) return vResult;
		}
		
		return 1 > vResult.Count ? null : vResult;
	}
	
	public override TM_SkillBase a_vActiveSkill
	{
		get { return m_vActiveSkill; }
	}
	
	public override TM_SkillBase a_vAISkill
	{
		get { return m_vAISkill; }
	}
	
	public override int a_iLastHitSKILL
	{
		get { return m_iLastHitSKILL; }
	}
	
	public override int a_iLastHitUNIT
	{
		get { return m_iLastHitUNIT; }
	}
	
	public TM_CutsceneCtrl a_vCutsceneCtrl
	{
		get { return m_vCutsceneCtrl; }
		set { m_vCutsceneCtrl = value; }
	}
	
	public TM_Netstick a_vNetstick
	{
		get {return m_vNetstick; }
	}
	
	public void Speech()
	{
		if (null == a_vSpeechBubbleCtrl ||  null == m_vSpeechList || 0 >= m_vSpeechList.Length )
			return;
		// The upper bound of the int overload is exclusive, so every entry can be picked.
		int randomIndex = UnityEngine.Random.Range ( 0, m_vSpeechList.Length );

		a_vSpeechBubbleCtrl.SetSpeechNPC( m_vSpeechList [randomIndex] );
	}
	
    public bool a_bIsAutoUNIT
	{
		get {
            return m_bIsAutoUNIT;
		}
		set {
			m_bIsAutoUNIT = value;
		}
	}
	
	/// <summary>
	/// True while a fixed-location marker object exists.
	/// </summary>
	public bool a_IsFixLoaction
	{
		get { return ( null == m_vFixLocationOBJ ) ? NO : OK; }
	}
	
	/// <summary>
	/// Replaces any existing marker with a new one. It is placed at this unit's pose, then
	/// reparented to the unit's parent while keeping its world pose.
	/// </summary>
	public void OnEntryFixLocation()
	{
		OnDestroyFixLocation();
		
		if ( null == m_vFixLocation )	return;
		
		m_vFixLocationOBJ = Instantiate( m_vFixLocation ) as GameObject;
		if( null == m_vFixLocationOBJ ) return;
		
		float fScale = TM_Util.GetMAX( m_vFixLocationOBJ.transform.lossyScale );
		
		m_vFixLocationOBJ.transform.SetParent( transform, NO );
		m_vFixLocationOBJ.transform.SetParent( transform.parent, OK );
		
		// Particles are scaled by the ratio of the marker's largest world scale after parenting to
		// before; for example 1 before and 2 after gives 2.
		ResetParticleSCALEs( m_vFixLocationOBJ, 0f < fScale ? TM_Util.GetMAX( m_vFixLocationOBJ.transform.lossyScale ) / fScale : 0f );
		
		// The current position becomes the base position, and the retarget timer starts so the
		// first enemy scan waits 2 s.
		PickAutoTarget( transform.position );
		m_fPickTargetTIME = m_fPickTargetDelay;
		
		SendCC_FIXLOCATION();
	}
	
	public void OnDestroyFixLocation()
	{
		if( null == m_vFixLocationOBJ ) return;
		
		DestroyObject( m_vFixLocationOBJ );
		m_vFixLocationOBJ = null;
		
		// Clearing the timer lets the next return check scan for enemies at once.
		m_fPickTargetTIME = 0;
	}
}
