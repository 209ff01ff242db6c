/*
 * Item option whose stats come from the inherited formula cache, fed with the option basic stats
 * of TM_ItemGroupData, a part rate scaled by the option's chart rate and its own rating, and the
 * core level an item assigns to it. CreateOptionBase initializes it with a rating from
 * TM_FormulaData.GetOptionPerformanceRate, while CopyOption keeps a supplied rating.
 */
using System;


[System.Serializable]
public class TM_ItemOptionBase : TM_FormulaDB
{
    protected TM_ItemOptionData     m_vItemOptionData   = null; public  TM_ItemOptionData    a_vItemOptionData   { get{ return m_vItemOptionData;    }   set{   m_vItemOptionData = value;    }   }		
	protected TM_ItemData           m_vItemData   		= null; public  TM_ItemData    a_vItemData   { get{ return m_vItemData;    }   set{   m_vItemData = value;    }   }
	
	protected int                   m_iItemCoreLevel         = 0; public int a_iItemCoreLevel         { get{ return m_iItemCoreLevel;   }   set{   m_iItemCoreLevel = value;   }   }
	/// <summary>
	/// Default rating, kept until Initialize or CopyOption replaces it.
	/// </summary>
	protected float               m_fOptionRating           	 = 0.5f; public float a_fOptionRating         { get{ return m_fOptionRating;   }   set{   m_fOptionRating = value;   }   }



    public TM_ItemOptionBase() : base() {  }


	public static T CreateOptionBase<T>( TM_ItemOptionData vItemOptionData, TM_ItemData vItemData  ) where T : TM_ItemOptionBase, new()
	{
		T  vOptionBase = new T();
		vOptionBase.Initialize( vItemOptionData, vItemData );
		return vOptionBase;
	}


	// 장착칩 아이템 복사에서 옵션 생성
	public static T CopyOption<T>( TM_ItemOptionData vItemOptionData, TM_ItemData vItemData, float fOptionRating  ) where T : TM_ItemOptionBase , new()
	{
		// Initialize is not called, so the given rating stays in place of the performance rate.
		T  vOptionBase = new T();
		vOptionBase.a_fOptionRating = fOptionRating;
		vOptionBase.a_vItemOptionData = vItemOptionData;
		vOptionBase.a_vItemData = vItemData;
		return vOptionBase;
	}
	

    protected override float GetStatRate( TM_FormulaData vFormula )
	{
		if ( vFormula == null || m_vItemData.a_eEquipPartID >= TM_EquipPart.count ) return base.GetStatRate( vFormula );
		// Example: a part rate of 0.2, a chart rate of 1.5 and a rating of 0.5 give 0.15.
		return vFormula.a_vOptionRate[(int)m_vItemData.a_eEquipPartID] * m_vItemOptionData.a_fRate * m_fOptionRating;
	}


	
    public override float    GetBASIC( TM_StatType eType ) 			
	{
        TM_FormulaData vFormula  = TM_FormulaData.GetFormulaData(eType); 
        if ( vFormula == null ) return base.GetBASIC( eType );
        return ( vFormula.a_eBasicSTAT < TM_StatType.BasicCount ) ?  TM_ItemGroupData.a_vOptionBasicSTATs[(int)vFormula.a_eBasicSTAT] : base.GetBASIC( eType );
	}


	
    /// <summary>
    /// Uses the core level assigned through a_iItemCoreLevel, which stays 0 until an item sets it.
    /// </summary>
    protected override int CalcSTAT( TM_StatType eType )                     { return CalcSTAT( eType, m_iItemCoreLevel ); }







	public virtual void Initialize( TM_ItemOptionData vItemOptionData, TM_ItemData vItemdata )
	{
		m_vItemOptionData = vItemOptionData;
		m_vItemData = vItemdata;
		m_fOptionRating = TM_FormulaData.GetOptionPerformanceRate();
	}
}
