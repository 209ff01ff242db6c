/*
 * Singleton that forwards buff updates and queries to a TM_BuffMgrCtrl component on a UI prefab
 * that Init instantiates under a parent. Until Init succeeds, every call is a no-op with neutral
 * results: damage is returned unchanged and no buff counts as active.
 */
using UnityEngine;
using SimpleJSON;

[AddComponentMenu ("")]
public class TM_BuffMGR : TM_SimpleMGR
{
	static TM_SingletonOBJ< TM_BuffMGR > m_vInstance = new TM_SingletonOBJ< TM_BuffMGR >();

	TM_BuffMgrCtrl			m_vMGRCTRL;	

	const string 			m_strBuffMgrUI	= "Prefabs/UI/Common/ui_buff_mgr";
	
	public static TM_BuffMGR a_inst
	{
		get
		{
			return m_vInstance.a_inst;
		}
	}
	
	public void				Init( GameObject vParent )
	{
		// A null parent or a failed instantiation returns early and leaves any earlier controller
		// in place.
		if( vParent == null )
		{
			return;
		}

		GameObject vInst = TM_UIBase.a_vCurrentUI.AddDynamicUI( m_strBuffMgrUI, vParent.transform );
		if( vInst == null )
		{
			return;
		}	
		
		// This is null if the prefab has no TM_BuffMgrCtrl, which keeps the manager in its no-op
		// state.
		m_vMGRCTRL = vInst.GetComponent<TM_BuffMgrCtrl>();
	}
	
	public void				BuffMgr( TM_BuffType eTYPE, int iAction, int iSecond )
	{
		if( m_vMGRCTRL == null )
		{
			return;
		}
		
		m_vMGRCTRL.UpdateBuffIcon( eTYPE, iAction, iSecond );
	}
	
	public int				CalcDamageBuff( int iDamage )
	{
		if( m_vMGRCTRL == null )
		{
			return iDamage;
		}
		
		return m_vMGRCTRL.CalcDamageBuff( iDamage );
	}
	
	public bool				IsUseBuff( TM_BuffType eTYPE )
	{
		if( m_vMGRCTRL == null )
		{
			return false;
		}
		
		return m_vMGRCTRL.IsUsingBuff( eTYPE );
	}
	
	public TM_BuffMgrCtrl	a_vMGRCTRL
	{
		get
		{
			return m_vMGRCTRL;
		}
		set
		{
			m_vMGRCTRL = value;
		}
	}
}
