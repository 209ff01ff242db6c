/*
 * Runs a character unit: it hit-tests rays against its capsule, equips gear meshes with grade and
 * chemistry effect objects, chains a linked skill after each skill ends, and passes move-state
 * changes to the current character UI. ResetDB calls ResetGEARs, which first works out one
 * chemistry grade from every equipped part and then hands it to EquipGear for each mesh part.
 * EquipGear calls PrepareGradeFX twice, once for the chemistry effect arrays and once for the
 * item-grade arrays. The relation type is kept here and copied to the gauge control.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("TMComponent/Unit/Character Ctrl")]
public class TM_CharacterCtrl : TM_MoveableUnit
{
	#region System
	protected TM_RelationType	m_eRelationType;
	protected bool				m_bTarget = false;
	#endregion // System

	#region UNITY_INSPECTOR:
	[SerializeField] protected CapsuleCollider	m_vCharCapsuleCollider;
	[SerializeField] protected GameObject[]		m_vChemiGradeFXs;
	[SerializeField] protected GameObject[]		m_vChemiBaseFXs;
	[SerializeField] protected GameObject[]		m_vGradeFXs;

	/// <summary>
	/// Spawned effect instances, indexed by equip part ID but sized by the grade count;
	/// PrepareGradeFX skips any part ID outside this length.
	/// </summary>
	protected GameObject[]	m_vChemiGradeOBJs = new GameObject[(int)TM_ItemGradeType.count];
	protected GameObject[]	m_vGradeOBJs = new GameObject[(int)TM_ItemGradeType.count];
	#endregion // UNITY_INSPECTOR:

	#region System
	/// <summary>
	/// Only the capsule is tested, with unlimited distance; with no capsule assigned the character
	/// is never hit.
	/// </summary>
	public bool	HitTest(Ray ray)
	{
		if( null == m_vCharCapsuleCollider ) return	false;
		RaycastHit	hitinfo;
		return	m_vCharCapsuleCollider.Raycast( ray, out hitinfo, Mathf.Infinity );
	}

	/// <summary>
	/// Waits until the end of the current frame, then runs the callback if one was given.
	/// </summary>
	IEnumerator	InitCharInfor(EventDelegate	vCallFunction)
	{
		yield return	new WaitForEndOfFrame();

		if( null != vCallFunction ) ExecDelegate( vCallFunction );
	}

	/// <summary>
	/// Any earlier effect for this item's equip part is destroyed first, so even a call that then
	/// returns null clears the old effect. The template is picked by grade index, swapped for its
	/// element variant when it carries a TM_ElementCtrl, then cloned under the mesh part with its
	/// local transform kept.
	/// </summary>
	protected virtual GameObject	PrepareGradeFX(ref GameObject[] vGradeOBJs, ref GameObject[] vGradeFXs, TM_ItemGradeType eGrade, TM_ItemBase vItem)
	{
		if( null == vItem || null == vItem.a_vItemData || null == vGradeOBJs || vGradeOBJs.Length <= (int) vItem.a_vItemData.a_eEquipPartID ) return	null;
		if( null != vGradeOBJs[(int) vItem.a_vItemData.a_eEquipPartID] )
		{
			Destroy( vGradeOBJs[(int) vItem.a_vItemData.a_eEquipPartID] );
			vGradeOBJs[(int) vItem.a_vItemData.a_eEquipPartID] = null;
		}

		if	( null == m_vMeshParts || m_vMeshParts.Length <= (int) vItem.a_vItemData.a_eMeshPartID || null == vGradeFXs || vGradeFXs.Length <= (int) eGrade ) return	null;
		GameObject	vMeshPart = m_vMeshParts[(int) vItem.a_vItemData.a_eMeshPartID];
		if	( null == vMeshPart ) return	null;

		GameObject	vGradeFX = vGradeFXs[(int) eGrade];
		if	( null == vGradeFX ) return	null;

		TM_ElementCtrl	vElementCtrl = vGradeFX.GetComponent<TM_ElementCtrl>();
		if	( null != vElementCtrl )
		{
			vGradeFX = vElementCtrl.GetElementFX( vItem.a_vItemData.a_eElementType );
			if( null == vGradeFX )	return	null;
		}

		vGradeFX = Instantiate( vGradeFX ) as GameObject;
		if( null == vGradeFX )	return	null;

		// The clone is recorded per equip part so the next call for that part can destroy it.
		vGradeOBJs[(int) vItem.a_vItemData.a_eEquipPartID] = vGradeFX;

		vGradeFX.transform.SetParent( vMeshPart.transform, false );
		return	vGradeFX;
	}

	protected virtual void	OnEnterCHAR()
	{
		TM_CharacterUI	vCharUI = TM_UIBase.a_vCurrentUI as TM_CharacterUI;
		if( vCharUI )	vCharUI.OnEnterCHAR();
	}

	protected virtual void	OnExitCHAR()
	{
		TM_CharacterUI	vCharUI = TM_UIBase.a_vCurrentUI as TM_CharacterUI;
		if( vCharUI )	vCharUI.OnExitCHAR( this );
	}

	protected override void	OnDEAD()
	{
	}

	/// <summary>
	/// A retargeting skill leaves out the current target when its HP is below 1 and takes the last
	/// picked unit, while other retargets take the first. If no target is found, the linked skill
	/// is dropped.
	/// </summary>
	protected virtual void	DoLinkedSKILL()
	{
		TM_SkillBase	vSKILL = GetLinkedSkill( m_vActiveSkill );
		if( null == vSKILL ) return;

		bool	bReTARGET = vSKILL.IsReTARGET();
		if( bReTARGET || NeedReTARGET( vSKILL ) )
		{
			Dictionary<int, TM_UnitBase>	vxPickExceptions = new Dictionary<int, TM_UnitBase>();
			if( null != m_vActiveTarget && 1 > m_vActiveTarget.a_iHP )
				vxPickExceptions.Add( m_vActiveTarget.a_iID, m_vActiveTarget );

			List<TM_AnimatableUnit>	vxTargets = PickTargets<TM_AnimatableUnit>( TM_UIBase.a_vCurrentUI as TM_UIBaseEx, vSKILL, transform.position, Vector3.zero, 0f, GetSeekRange(), false, vxPickExceptions );
			if( null == vxTargets || 1 > vxTargets.Count ) return;

			m_vTarget = bReTARGET ? vxTargets[vxTargets.Count -1] : vxTargets[0];
		}
		else
		{
			m_vTarget = m_vActiveTarget;
		}

		m_vAISkill = vSKILL;
		ResetNetSKILL();
	}



	/// <summary>
	/// TakeDown maps to the BEGIN slot, AirBorne and Stun to their own slots; any other group has
	/// no follow-up skill.
	/// </summary>
	protected virtual TM_SkillBase	GetLinkedSkill(TM_SkillBase vSKILL)
	{
		if( null == a_vCharacterDB || null == vSKILL ) return null;

		switch	( vSKILL.GetSkillGROUP() )
		{
		case	TM_SkillGroup.TakeDown	:	return	a_vCharacterDB.GetLinkedSkill( TM_LinkedSkillSLOT.Linkedskill_BEGIN );
		case	TM_SkillGroup.AirBorne	:	return	a_vCharacterDB.GetLinkedSkill( TM_LinkedSkillSLOT.Linkedskill_Airborne );
		case	TM_SkillGroup.Stun		:	return	a_vCharacterDB.GetLinkedSkill( TM_LinkedSkillSLOT.Linkedskill_Stun );
		}

		return	null;
	}
	#endregion // System

	#region Overriding
	/// <summary>
	/// A linked skill is chained only when the base end handling succeeds.
	/// </summary>
	protected override bool	OnEndSKILL()
	{
		if( !base.OnEndSKILL() ) return	false;

		DoLinkedSKILL();

		return	true;
	}

	/// <summary>
	/// The switch reads the stored m_iLazeAnimState, not the parameter, and does so before the base
	/// call.
	/// </summary>
	protected override void	OnChangeLazeAnimState(int iLazeAnimState)
	{
		switch( m_iLazeAnimState )
		{
		case	(int)TM_MoveState.CheckingOUT	:	OnEnterCHAR();	break;
		case	(int)TM_MoveState.CheckingROOM	:	OnExitCHAR();	break;
		}

		base.OnChangeLazeAnimState( iLazeAnimState );
	}

	protected override int	GetCurrentAnimState()
	{
		int		iAnimSTATE = base.GetCurrentAnimState();
		// A base result of -1 falls back to the active animation state.
		return	-1 == iAnimSTATE ? m_iActiveAnimState : iAnimSTATE;
	}

	protected override TM_RelationType	GetRelationType()
	{
		return	m_eRelationType;
	}

	/// <summary>
	/// The chemistry effect uses the shared set grade and the grade effect uses the gear's own
	/// grade. Their TM_MeshPartsCtrl components, or null, go to ResetMeshPart in that order.
	/// </summary>
	public	virtual	void	EquipGear(TM_GearItem vGear, TM_ItemGradeType eChemiGrade)
	{
		if( null == vGear || null == vGear.a_vItemData ) return;

		GameObject	vChemiFX = PrepareGradeFX( ref m_vChemiGradeOBJs, ref m_vChemiGradeFXs, eChemiGrade, vGear );
		GameObject	vGradeFX = PrepareGradeFX( ref m_vGradeOBJs, ref m_vGradeFXs, vGear.a_eGrade, vGear );
		TM_MeshPartsCtrl[]	xMeshPartsCtrl = new TM_MeshPartsCtrl[2] { null == vChemiFX ? null : vChemiFX.GetComponent<TM_MeshPartsCtrl>(), null == vGradeFX ? null : vGradeFX.GetComponent<TM_MeshPartsCtrl>() };
		ResetMeshPart( (byte)vGear.a_vItemData.a_eMeshPartID, vGear.a_vItemData.a_strMeshPack, vMeshPartsCtrls:xMeshPartsCtrl );
	}

	public	virtual	void		ResetGEARs()
	{
		if( null == a_vCharacterDB ) return;

		// The chemistry grade is computed once for the whole set before any part is equipped.
		TM_ItemGradeType	eChemiGrade = ResetChemiFXs( a_vCharacterDB );
		for( TM_MeshPart ePart=TM_MeshPart.weapon; TM_MeshPart.count>ePart; ePart=(TM_MeshPart)((int)ePart+1) )
			EquipGear( a_vCharacterDB.GetGearItem(ePart), eChemiGrade );
	}

	/// <summary>
	/// Every base chemistry effect is hidden first. It returns none if any equip part is empty, or
	/// if a gear's element differs from the first non-None element seen. For example, None then
	/// Fire gives Fire, but Fire then None gives none. Otherwise it returns the lowest gear grade.
	/// </summary>
	public	virtual	TM_ItemGradeType	ResetChemiFXs(TM_CharacterDB vDB)
	{
		//	TM_CharacterDB의 GearItem Data 에 따라 화학효과 대응 FX를 표시한다.
		if( null != m_vChemiBaseFXs )
			for( int i=0; i<m_vChemiBaseFXs.Length; i++ )
				if( null != m_vChemiBaseFXs[i] )	m_vChemiBaseFXs[i].SetActive( false );
		if( null == vDB )	return	TM_ItemGradeType.none;

		TM_ItemGradeType	eGrade = TM_ItemGradeType.imperishability;	//	우선 가장 높은 등급에서 시작 -> 가장 안좋은 아이템의 등급 찾기
		TM_ElementType		eType = TM_ElementType.None;
		for( TM_EquipPart ePart=TM_EquipPart.weapon; TM_EquipPart.count>ePart; ePart=(TM_EquipPart)((int)ePart+1) )
		{
			TM_GearItem		vGear = vDB.GetGearItem( ePart );
			// A single empty part cancels the set effect, and the base effects stay hidden.
			if	( null == vGear || null == vGear.a_vItemData ) return	TM_ItemGradeType.none;

			if( TM_ElementType.None != vGear.a_vItemData.a_eElementType && TM_ElementType.None == eType )	eType = vGear.a_vItemData.a_eElementType;

			//	화학분류가 서로 다르면 미적용
			if( eType != vGear.a_vItemData.a_eElementType ) return	TM_ItemGradeType.none;

			//	장착한 아이템 중 가장 낮은 화학등급을 브라드비서에 적용.
			if( (int)eGrade > (int)vGear.a_eGrade ) eGrade = vGear.a_eGrade;
		}

		// The base effect for the shared element is shown only when the whole set passes.
		if	( null != m_vChemiBaseFXs && (int)eType < m_vChemiBaseFXs.Length && null != m_vChemiBaseFXs[(int)eType] )
			m_vChemiBaseFXs[(int)eType].SetActive(true);

		return	eGrade;
	}

	public override	void		ResetDB(TM_UnitBaseDB vDB, TM_SpawnData vSpawn, Vector3 vBasePOS, Vector3 vPOS, Vector3 vROT, int iSpawnAnimID = 0, int iSpawnBlend = 0)
	{
		// Gear and effects are rebuilt after the base reset on every ResetDB.
		base.ResetDB( vDB, vSpawn, vBasePOS, vPOS, vROT, iSpawnAnimID, iSpawnBlend );

		ResetGEARs();
	}

	/// <summary>
	/// Disabling the component stops Unity from calling its per-frame methods.
	/// </summary>
	public	virtual	void	ResetAnimation()	{	enabled = false;	}
	#endregion // Overriding

	#region Property
	public override	int		a_iAdvRate	{	get	{	return	100;	}	}

	public override	TM_RelationType	a_eRelationType
	{
		get	{	return	m_eRelationType;	}
		// The value is copied to the dynamic gauge, when one exists, so both stay in step.
		set
		{
			m_eRelationType = value;
			if( m_vDynamicGaugeCtrl )	m_vDynamicGaugeCtrl.a_eRelationType = value;
		}
	}

	public	bool	a_bTarget
	{
		get	{	return	m_bTarget;	}
		set	{	m_bTarget = value;	}
	}
	#endregion // Property
}
