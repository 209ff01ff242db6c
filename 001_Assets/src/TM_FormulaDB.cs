/// <summary>
/// Keeps one cached integer per stat type and computes each from a per-stat formula that takes a
/// basic stat, a rate and a core level. The virtual GetBASIC, GetStatRate and GetCoreLevel hooks
/// return 100, 0 and 1 here and are meant to be overridden by subclasses. GetSTAT only reads the
/// values stored by the last UpdateSTAT or UpdateSTATs call.
/// </summary>
public class TM_FormulaDB
{
    protected   int   []           m_vSTAT  = new int[(int)TM_StatType.Count];
    

    protected virtual float GetStatRate(TM_FormulaData vFormula)            { return 0.0f;           }
    public   virtual float GetBASIC(TM_StatType eType)                      { return        100.0f;  }
    protected virtual int GetCoreLevel()                                    { return        1;       }

        
    protected virtual int CalcSTAT( TM_StatType eType, int iCoreLevel )
    {
        if ( eType >= TM_StatType.Count )   return 0;

        TM_FormulaData vFormula = TM_FormulaData.GetFormulaData(eType);

        // Missing formula data gives 0 instead of an error.
        return (vFormula != null) ? vFormula.CalcValue( GetBASIC( vFormula.a_eBasicSTAT ), GetStatRate( vFormula ), iCoreLevel) : 0;     
    }

    protected virtual int CalcSTAT( TM_StatType eType )                     { return CalcSTAT( eType, GetCoreLevel() ); }
   

    public virtual void UpdateSTAT( TM_StatType eType )
    {
        if ( eType < TM_StatType.Count )
        {
            m_vSTAT[(int)eType]     =   CalcSTAT( eType );
		}
    }


    public virtual void UpdateSTATs()
	{
		for( TM_StatType eStat=TM_StatType.AP;  eStat < TM_StatType.Count;  ++eStat )
        {  UpdateSTAT( eStat ); }
    }


	public virtual int GetSTAT( TM_StatType eType )                         { return (eType < TM_StatType.Count) ? m_vSTAT[(int)eType] : 0 ; }


}
