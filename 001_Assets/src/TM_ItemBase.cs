/*
 * Item state, stats and serialization built on the formula cache of TM_FormulaDB. CreateItem makes
 * the concrete item and Initialize attaches its chart data, which most later calls dereference, so
 * it must come first. Stats use chart basic stats, a per-equip-part formula rate and a core level
 * derived from grade, upgrade and reinforce, limited to the stat types the grade unlocks;
 * UpdateSTATs then adds each option's stat and refreshes the item skill. FromJSON and ToJSON use
 * named keys, while ToAPI and ToAPIOption write numbered v keys.
 */
using System;
using System.Collections.Generic;


[System.Serializable]
public class TM_ItemBase    : TM_FormulaDB
{
    protected   long                                m_lGUID               = 0;                          			  public long                       a_lGUID				{ get{ return m_lGUID;			    }   set{ m_lGUID = value;              } }
    protected   TM_ItemGradeType                    m_eGrade;                                                         public TM_ItemGradeType         	a_eGrade			{ get{ return m_eGrade;		        }   set{ m_eGrade = value;             } } 
    protected   long                                m_lEXP                = 0;                          			  public long                       a_lEXP				{ get{ return m_lEXP;			    }   set{ m_lEXP = value;               } }
    /// <summary>
    /// Upgrade 1 is the baseline: the core level formula adds its increment only per level above 1.
    /// </summary>
    protected   int                                 m_iUpgrade	          = 1;                          			  public int                        a_iUpgrade			{ get{ return m_iUpgrade;           }   set{ m_iUpgrade = value;           } } 
    protected   int                                 m_iTranscendence      = 0;                                        public int                      	a_iTranscendence	{ get{ return m_iTranscendence;     }   set{ m_iTranscendence = value;     } } 
    protected   int                                 m_iReinforce		  = 0;                                        public int                        a_iReinforce		{ get{ return m_iReinforce;	        }   set{ m_iReinforce = value;         } }
    protected   bool                                m_bNew				  = false;                                    public bool                       a_bNew				{ get{ return m_bNew;			    }   set{ m_bNew = value;               } } 
    protected   bool                                m_bLock				  = false;                                    public bool                       a_bLock				{ get{ return m_bLock;			    }   set{ m_bLock = value;              } }
    protected   int                                 m_iSavedIndex         = 0;                                        public int                        a_iSavedIndex		{ get{ return m_iSavedIndex;        }   set{ m_iSavedIndex = value;        } } 
    /// <summary>
    /// Example: transcendence 3 allows upgrades up to 20 + 3 * 2 = 26.
    /// </summary>
    public    int                                   a_iMaxUpgrade         { get{ return ( 20 + ( m_iTranscendence * 2 ) ) ; } }         
    public    int                                   a_iPureMainSTAT       { get{ return m_iPureMainSTAT; } }                            
    /// <summary>
    /// Set in UpdateSTATs before option bonuses are added, so it holds only the item's own value of
    /// its first used stat.
    /// </summary>
    protected int                                   m_iPureMainSTAT       = 0;



    protected   TM_ItemData                       m_vItemData			= null;                                       public TM_ItemData                a_vItemData			{ get{ return m_vItemData;		} }
    protected   TM_ItemSkill                      m_vItemSkill          = null;                                       public TM_ItemSkill               a_vItemSkill		{  get{ return m_vItemSkill; } set { m_vItemSkill = value;  }  }
    /// <summary>
    /// Holds one option per stat type; the JSON and API writers number the slots in the
    /// dictionary's enumeration order.
    /// </summary>
    protected   Dictionary<TM_StatType,TM_ItemOptionBase>   m_dicItemOptionBase   	= new Dictionary<TM_StatType,TM_ItemOptionBase>();   public   Dictionary<TM_StatType,TM_ItemOptionBase> a_dicItemOptions {  get { return  m_dicItemOptionBase;  }    set { m_dicItemOptionBase = value; }   }







    private   const    string      m_strGUIDKEY                = "GUID";
    private   const    string      m_strGradeKEY 	            = "Grade";	    
    private   const    string      m_strUpgradeKEY             = "Upgrade";	    
    private   const    string      m_strEXPKEY 	            = "EXP";		
    private   const    string      m_strTranscendenceKEY       = "Transcendence";

    private   const    string      m_strReinforceKEY           = "Reinforce";
    private   const    string      m_strLockKEY                = "Lock";
	private		const	string	m_strItemOptionID = "OptionID";
	private		const	string	m_strItemOptionRateID = "OptionRateID";
	/// <summary>
	/// Written as both the ID and the rate of every unfilled option slot.
	/// </summary>
	private		const	string	m_strZERO = "0";
	
    /// <summary>
    /// Scales the fractional option rating to an integer before packing: 0.75 becomes 750.
    /// </summary>
    private		const	int	m_iOptionPackPrecision = 1000;
	private		const	int	m_iOptionPackDIV = 1000;

    /// <summary>
    /// ToAPI writes the option slots to keys v16, v17 and v18.
    /// </summary>
    private		const	int	m_iOptionIndexAPI = 16;
    private		const   int m_iOptionCount = 3;


    public TM_ItemBase() : base() {  }

	/// <summary>
	/// Only gear data yields an item; null data, any other item type, or a T the created object
	/// cannot be cast to all give null.
	/// </summary>
	public static T CreateItem<T>( TM_ItemData vItemData ) where T : TM_ItemBase
	{
		TM_ItemBase vbase = null ;
	
		if (vItemData == null) return default( T );
		switch ( vItemData.a_eType )
		{
			case TM_ItemType.gear :
              {
                vbase = new TM_GearItem(); 
              }
              break;
       
			
			default : return default( T );
		}

		if (vbase != null) vbase.Initialize(vItemData);
		
		return vbase as T;
	}


    /// <summary>
    /// Picks the formula's equip rate for the item's equip part; no formula, or a part at or past
    /// count, falls back to the base rate of 0.
    /// </summary>
    protected override float GetStatRate( TM_FormulaData vFormula )
	{
		if ( vFormula == null || m_vItemData.a_eEquipPartID >= TM_EquipPart.count ) return base.GetStatRate( vFormula );
		return vFormula.a_vEquipRate[(int)m_vItemData.a_eEquipPartID];
	}

	/// <summary>
	/// Basic stats come from the item chart; types at or past BasicCount, or no chart data, use the
	/// base value of 100.
	/// </summary>
	public override float GetBASIC(TM_StatType eType)
	{
        if ( m_vItemData == null || eType >= TM_StatType.BasicCount ) return base.GetBASIC( eType );
		return m_vItemData.a_vSTATs[(int)eType];
	}

    protected override int GetCoreLevel()                                    
    {
        return GetCoreLevel( m_eGrade, m_iUpgrade, m_vItemData.a_iCoreLevel, m_iReinforce ) ;
    }





	/// <summary>
	/// base.UpdateSTATs recomputes the cached stats first, so the option bonuses below are added to
	/// fresh values and not stacked on an earlier call's totals.
	/// </summary>
	public override void UpdateSTATs()
    {
        base.UpdateSTATs();

        m_iPureMainSTAT = ( m_vItemData == null || m_vItemData.a_vUseSTATs == null || m_vItemData.a_vUseSTATs.Length < 1 ) ? 0 :  GetSTAT( m_vItemData.a_vUseSTATs[0] );

        if ( m_dicItemOptionBase != null && m_dicItemOptionBase.Count > 0 )
        {
            foreach ( TM_ItemOptionBase vOption in m_dicItemOptionBase.Values  )     
            {
                if ( vOption == null || vOption.a_vItemOptionData == null ) continue;
                // Options compute their stats at the item's core level, so it must be set before
                // each option updates.
                vOption.a_iItemCoreLevel = GetCoreLevel();
                vOption.UpdateSTATs();

                // Example: an item stat of 50 and an option value of 12 for the same type leave 62
                // in the cache.
                m_vSTAT[(int)vOption.a_vItemOptionData.a_eStatType] += vOption.GetSTAT( vOption.a_vItemOptionData.a_eStatType );
            }                         
        }

        if (m_vItemSkill != null)
        {
            m_vItemSkill.a_iItemCoreLevel = GetCoreLevel();
            m_vItemSkill.UpdateSTATs();
        }
    }


    /// <summary>
    /// With bReinforce false the chart core level is replaced by 1 and reinforce by 0, giving a
    /// level from grade and upgrade alone.
    /// </summary>
    public int GetItemCoreLevel( bool bReinforce = true) 
    {
        return GetCoreLevel( m_eGrade, m_iUpgrade, bReinforce ? m_vItemData.a_iCoreLevel : 1, bReinforce ?  m_iReinforce : 0 ) ;    
    }

    /// <summary>
    /// Sums the grade's core level, iCoreLevel, the grade increment per upgrade above 1 and the
    /// reinforce increment per reinforce level, then truncates. Example: 10 + 5 + 0.5 * (5 - 1) +
    /// 1.5 * 2 = 20. Missing grade or reinforce data returns the base level 1.
    /// </summary>
    protected   virtual int GetCoreLevel( TM_ItemGradeType eGrade, int iUpgrade, int iCoreLevel, int iReinforce )
    {
        TM_ItemGradeData vGradeData = TM_ItemGradeData.GetItemGradeData(eGrade);
        TM_ItemReinforceData vReinforceData = TM_ItemReinforceData.GetData( m_vItemData.a_eKind,  iReinforce ); 
        if ( vGradeData == null || vReinforceData == null ) return base.GetCoreLevel();

        return (int)(vGradeData.a_iCoreLevel+iCoreLevel + (vGradeData.a_fCoreINC*(iUpgrade-1)) + (vReinforceData.a_fCoreLevelINC*iReinforce));
    }




    /// <summary>
    /// Computes a stat for a hypothetical grade, upgrade and reinforce without changing the item or
    /// its cache; CalcSTAT still limits stat types by the item's current grade.
    /// </summary>
    public virtual int GetItemVirtualSTAT(TM_StatType eType, TM_ItemGradeType eGrade, int iUpgrade, int iReinforce)
    {
        return CalcSTAT( eType, GetCoreLevel( eGrade,  iUpgrade,  m_vItemData.a_iCoreLevel, iReinforce ) );
    }

    /// <summary>
    /// Stat at the current core level, without option bonuses and without touching the cache.
    /// </summary>
    public virtual int GetPureSTAT(TM_StatType eType)
    {
        return CalcSTAT( eType );
    }

    /// <summary>
    /// Only the first min(used stats, grade stat count) entries of the chart's used stats produce a
    /// value; any other type, or every type when grade data is missing, gives 0. Example: used
    /// stats A, B, C with a grade stat count of 2 leave C at 0.
    /// </summary>
    protected   override int CalcSTAT( TM_StatType eType, int iCoreLevel )
    {
        int iCurrentMaxStatCountByGrade = 0;

        TM_ItemGradeData vGradeData = TM_ItemGradeData.GetItemGradeData( m_eGrade );
        if (vGradeData != null)
        {
            iCurrentMaxStatCountByGrade = Math.Min(m_vItemData.a_vUseSTATs.Length, vGradeData.a_iStatCount);
        }

        for (int i = 0; i < iCurrentMaxStatCountByGrade; i++)
        {
            if ( m_vItemData.a_vUseSTATs[i] == eType )
            {
                return base.CalcSTAT( eType, iCoreLevel);
            }
        }

        return 0;
    }

	/// <summary>
	/// Only stores the chart data; stats stay uncomputed until UpdateSTATs runs.
	/// </summary>
	public virtual void Initialize(TM_ItemData vItemData)
	{
		m_vItemData = vItemData;
	}

    /// <summary>
    /// For gear, each class type from 1 whose class data accepts the item's class code supplies
    /// option groups, and options are picked from the group at the current option count until the
    /// count equals the number of groups. Picks that are null or repeat a stat type already present
    /// are retried. A later matching class adds options only when its group list is longer than the
    /// options already held, and is skipped when it is shorter.
    /// </summary>
    public    void        CreateOption()
    {
		if ( m_vItemData == null ) return ;

		if ( m_vItemData.a_eType == TM_ItemType.gear )
		{
			for ( int i=1 ; i < (int)TM_ClassType.count; ++i )
			{
				TM_ClassData vClass = TM_ClassData.GetClassData((TM_ClassType)i);
				if ( vClass == null ) continue;
				if ( !vClass.CheckClassCode( m_vItemData.a_iClassCode ) ) continue;
				int[] vGroups = TM_GlobalChartMGR.PickGroup( (TM_ClassType)i, m_vItemData.a_eKind );
				if ( vGroups == null || vGroups.Length < m_dicItemOptionBase.Count ) continue;
				while ( m_dicItemOptionBase.Count != vGroups.Length )
				{
					TM_ItemOptionData vItemOptionData = TM_GlobalChartMGR.PickOption( (TM_ClassType)i, m_vItemData.a_eKind, vGroups[ m_dicItemOptionBase.Count ] );
					if ( vItemOptionData == null || m_dicItemOptionBase.ContainsKey(vItemOptionData.a_eStatType) ) continue;
					m_dicItemOptionBase.Add( vItemOptionData.a_eStatType, CreateOptionBase( vItemOptionData ) );
				}
			}
		}
	}	


	/// <summary>
	/// Goes through Initialize, so the new option's rating comes from
	/// TM_FormulaData.GetOptionPerformanceRate.
	/// </summary>
	private	TM_ItemOptionBase	CreateOptionBase( TM_ItemOptionData vOptionData )		{	return TM_ItemOptionBase.CreateOptionBase<TM_ItemOptionBase>(vOptionData, m_vItemData );	}




	/// <summary>
	/// Joins with commas the localized names of the class types from 1 up that accept the item's
	/// class code, only while character data exists. If every one of those class types matches, the
	/// list becomes the all-class text; if none matches, the not-class text.
	/// </summary>
	public  virtual string  GetWearableClass()
	{   
		int iCode = 0;
		
		string strClassName = string.Empty;
		
		for(int i=1; i<(int)TM_ClassType.count; i++)
		{
			TM_ClassData vData = TM_ClassData.GetClassData((TM_ClassType)i);
			TM_CharacterDB vChar = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
			
			if( vData != null && vChar != null && vData.CheckClassCode(m_vItemData.a_iClassCode) )
			{
				strClassName += Localization.Get( TM_ClassData.GetClassData((TM_ClassType)i).a_strNameKey) + ",";
				iCode++;
			}
		}
		
		strClassName = strClassName.TrimEnd(',');
		
		
		// count - 1 is the number of class types checked, since the loop starts at 1.
		if(iCode >= (int)TM_ClassType.count-1)
		{
			strClassName = Localization.Get("text_key_ui_allclass");
		}
		
		if(string.IsNullOrEmpty(strClassName))
		{
			strClassName = Localization.Get("text_key_ui_notclass");
		}
		
		return strClassName;
	   
	}   


	public	virtual	TM_ElementType	GetElementType( ) { return (m_vItemData == null) ? TM_ElementType.Count : m_vItemData.a_eElementType ; }



    /// <summary>
    /// Missing keys read as 0, upgrade included, unlike the field default of 1, and lock is true
    /// only for the value 1. Options are rebuilt from up to three OptionID slots, skipping IDs with
    /// no chart entry; cached stats are not recomputed here.
    /// </summary>
    public virtual void FromJSON(SimpleJSON.JSONNode vDATA)
    {
        if (vDATA == null) return;

	    m_lGUID                 	= TM_JSONCtrl.GetLONG( vDATA, m_strGUIDKEY,               0 );
		m_eGrade                	= (TM_ItemGradeType)TM_JSONCtrl.GetINT( vDATA, m_strGradeKEY, 0 );
	    m_iUpgrade              	= TM_JSONCtrl.GetINT( vDATA, m_strUpgradeKEY,             0 );
        m_lEXP                  	= TM_JSONCtrl.GetLONG( vDATA, m_strEXPKEY,                0 );
	    m_iTranscendence        	= TM_JSONCtrl.GetINT( vDATA, m_strTranscendenceKEY,       0 );

	    m_iReinforce            	= TM_JSONCtrl.GetINT( vDATA, m_strReinforceKEY,           0 );
        m_bLock                 	= (TM_JSONCtrl.GetBYTE( vDATA, m_strLockKEY,              0 ) == 1) ? true : false;
		
		m_dicItemOptionBase.Clear();
		for(int i=0; i<m_iOptionCount; ++i)
		{
			int iOptionID = TM_JSONCtrl.GetINT( vDATA, m_strItemOptionID + i , 0 );
			TM_ItemOptionData vOptionData = TM_GlobalChartMGR.a_inst.GetOption( iOptionID );
			if ( vOptionData != null )
			{
				m_dicItemOptionBase.Add( vOptionData.a_eStatType, TM_ItemOptionBase.CreateOptionBase<TM_ItemOptionBase>( vOptionData, m_vItemData ));
				// The rate stored for slot i replaces the rating that Initialize gave the new
				// option.
				if ( m_dicItemOptionBase.ContainsKey( vOptionData.a_eStatType ) ) m_dicItemOptionBase[ vOptionData.a_eStatType ].a_fOptionRating = TM_JSONCtrl.GetFLOAT( vDATA, m_strItemOptionRateID + i , 0.0f );
			}
		}
    }

	/// <summary>
	/// Only items of legend grade or higher whose chart data has a positive skill ID get a skill;
	/// otherwise m_vItemSkill is left unchanged.
	/// </summary>
	public virtual void CreateItemSkill()
	{
		if ( m_eGrade >= TM_ItemGradeType.legend && m_vItemData != null && m_vItemData.a_iSkillID > 0 )
		{
			m_vItemSkill = TM_CharSkillBase.CreateSkill<TM_ItemSkill>( TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, m_vItemData.a_iSkillID ) );
		}
	}

	
    /// <summary>
    /// Writes, as strings, the same named keys FromJSON reads, then fills the option slots in
    /// dictionary order and pads the rest up to three with 0. Returns null without chart data.
    /// </summary>
    public    virtual SimpleJSON.JSONNode   ToJSON()
    {
        if ( m_vItemData == null) return null;

        SimpleJSON.JSONNode vDATA       = SimpleJSON.JSON.Parse( "{}" );

        TM_JSONCtrl.Set( vDATA, m_strGUIDKEY,               m_lGUID.ToString()                  );
        TM_JSONCtrl.Set( vDATA, m_strGradeKEY,              ((int)m_eGrade).ToString()             );
        TM_JSONCtrl.Set( vDATA, m_strUpgradeKEY,            m_iUpgrade.ToString()               );
        TM_JSONCtrl.Set( vDATA, m_strEXPKEY ,               m_lEXP.ToString()                   );
        TM_JSONCtrl.Set( vDATA, m_strTranscendenceKEY,      m_iTranscendence.ToString()         );

        TM_JSONCtrl.Set( vDATA, m_strReinforceKEY,          m_iReinforce.ToString()             );
        TM_JSONCtrl.Set( vDATA, m_strLockKEY,               (m_bLock ? 1 : 0).ToString()        );
		
		int i=0;
		foreach( TM_StatType e in m_dicItemOptionBase.Keys )
		{
			TM_JSONCtrl.Set( vDATA, m_strItemOptionID + i , m_dicItemOptionBase[e].a_vItemOptionData.a_iID.ToString() );
			TM_JSONCtrl.Set( vDATA, m_strItemOptionRateID + i , m_dicItemOptionBase[e].a_fOptionRating.ToString() );
			i++;
		}
		
		for ( ; i < 3; ++i )
		{
			TM_JSONCtrl.Set( vDATA, m_strItemOptionID + i , m_strZERO );
			TM_JSONCtrl.Set( vDATA, m_strItemOptionRateID + i , m_strZERO );
		}
		
        return vDATA;
    }


    /// <summary>
    /// Keys v5 to v12 carry the GUID, chart ID, EXP, grade, upgrade, transcendence, reinforce and
    /// lock; each option is packed into one value from v16 on, and unfilled slots get 0.
    /// </summary>
    public    virtual SimpleJSON.JSONNode   ToAPI()
    {
        if ( m_vItemData == null) return null;

        SimpleJSON.JSONNode vDATA       = SimpleJSON.JSON.Parse( "{}" );

        TM_JSONCtrl.SetString( vDATA, "v5",       m_lGUID.ToString() );
        TM_JSONCtrl.SetString( vDATA, "v6",       m_vItemData.a_iID.ToString() );
		TM_JSONCtrl.SetString( vDATA, "v7",       m_lEXP.ToString() );
        TM_JSONCtrl.SetString( vDATA, "v8",       ((int)m_eGrade).ToString() );
        TM_JSONCtrl.SetString( vDATA, "v9",       m_iUpgrade.ToString() );
        TM_JSONCtrl.SetString( vDATA, "v10",       m_iTranscendence.ToString() );

        TM_JSONCtrl.SetString( vDATA, "v11",       m_iReinforce.ToString() );
        TM_JSONCtrl.SetString( vDATA, "v12",       (m_bLock ? 1 : 0).ToString() );
		
		int i=0;
		foreach( TM_StatType e in m_dicItemOptionBase.Keys )
		{
			// The rating is truncated to thousandths before packing, so 0.7509 becomes 750.
			int iOptionPack = GetOptionPack( m_dicItemOptionBase[e].a_vItemOptionData.a_iID,  (int)(m_dicItemOptionBase[e].a_fOptionRating*m_iOptionPackPrecision));
			TM_JSONCtrl.SetString( vDATA, "v" + (m_iOptionIndexAPI + i).ToString() ,  iOptionPack.ToString() );
			i++;
		}
		
		for ( ; i < m_iOptionCount; ++i )
		{
			TM_JSONCtrl.SetString( vDATA, "v" + (m_iOptionIndexAPI+i).ToString() , m_strZERO );
		}
		
		
        return vDATA;
    }

	
	/// <summary>
	/// Writes into the caller's node: option i takes key v(iVIndex + 2i) for its ID and the next
	/// key for its rating, so iVIndex 20 fills v20 to v25. Without chart data it writes nothing and
	/// returns null.
	/// </summary>
	public    virtual SimpleJSON.JSONNode   ToAPIOption( SimpleJSON.JSONNode vDATA, int iVIndex )
	{
		if ( m_vItemData == null) return null;

		
		int i=0;
		foreach( TM_StatType e in m_dicItemOptionBase.Keys )
		{
			TM_JSONCtrl.SetString( vDATA, "v" + (iVIndex + i*2).ToString() , m_dicItemOptionBase[e].a_vItemOptionData.a_iID.ToString() );
			TM_JSONCtrl.SetString( vDATA, "v" + (iVIndex +1+i*2).ToString() , m_dicItemOptionBase[e].a_fOptionRating.ToString() );
			i++;
		}
		
		for ( ; i < m_iOptionCount; ++i )
		{
			TM_JSONCtrl.SetString( vDATA, "v" + (iVIndex+i*2).ToString() , m_strZERO );
			TM_JSONCtrl.SetString( vDATA, "v" + (iVIndex+1+i*2).ToString() , m_strZERO );
		}
		
		
		return vDATA;
	}
	
	/// <summary>
	/// Example: rate 750 and ID 42 pack to 750 * 1000 + 42 = 750042; dividing by 1000 gives back
	/// the rate, and the remainder the ID only while the ID is below 1000.
	/// </summary>
	protected	virtual	int		GetOptionPack( int iOptionID, int iOptionRate )			{	return ( iOptionRate * m_iOptionPackDIV ) + iOptionID;	}



    /// <summary>
    /// Below normal gives 0, normal up to below legend gives the grade's numeric value, and legend
    /// or above gives 7 without transcendence, 8 for 1 to 9 and 9 for 10 or more.
    /// </summary>
    public int GetReinforceGrade()
    {
        if (m_eGrade < TM_ItemGradeType.normal) return 0;
        else if (m_eGrade < TM_ItemGradeType.legend) return (int)m_eGrade;

        if (m_iTranscendence <= 0) return 7;
        else if (m_iTranscendence < 10) return 8;

        return 9;
    }


    /// <summary>
    /// True only when the reinforce level exactly equals the maximum stored for the item's kind and
    /// this reinforce grade.
    /// </summary>
    public bool IsMaxReinforceGrade()
    {
        TM_ItemReinforceData vReinforceData = TM_ItemReinforceData.GetData(m_vItemData.a_eKind, GetReinforceGrade() );
        return (vReinforceData.a_iMaxReinforce == m_iReinforce) ? true : false;
    }
}
