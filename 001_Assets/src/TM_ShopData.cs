/*
 * Holds one shop entry read from a JSON row. FromJSON fills every field except the minimum and
 * maximum counts, which only SetGambleData sets, from a separate node. Both methods return without
 * changes on a null node, so fields keep earlier values or the defaults below. Numbers are read
 * through TM_JSONCtrl getters with 0 as the fallback and are cast to enums where needed. Flags are
 * stored as bytes, and any value above zero means true. After loading, the enable flag is the only
 * value that outside code can change.
 */
using UnityEngine;
using SimpleJSON;

public class TM_ShopData
{
	protected int m_iID = 0;
	/// <summary>
	/// Enum fields start at their count member and keep it if FromJSON never runs or gets a null
	/// node.
	/// </summary>
	protected TM_ShopTabType m_eTabType = TM_ShopTabType.count;
	protected int m_iGroupID = 0;
	protected string m_strSKU = string.Empty;
	protected TM_ShopGoodsType m_eGoodsType = TM_ShopGoodsType.count;
	protected string m_strName = string.Empty;
	protected string m_strContents = string.Empty;
	protected string m_strIcon = string.Empty;
	protected string m_strSubIcon = string.Empty;
	protected int m_iGambleGroupID = 0;
	protected int m_iCount = 0;
	protected int m_iBonusCount = 0;
	protected TM_ShopPriceType m_ePriceType = TM_ShopPriceType.count;
	protected int m_iPriceValue = 0;
	protected float m_fSaleRate = 0f;
	protected int m_iDailyLimit = 0;
	protected string m_strPriceIcon= string.Empty;
	protected int m_iResetTime = 0;
	protected byte m_btDifficult = 0;
    protected int m_iRateMax = 0;
    protected int m_iRank = 0;
    protected int m_iDiffDayPrice = 0;
	/// <summary>
	/// Set only by SetGambleData. FromJSON never touches these two fields, so they stay at 0 until
	/// that call.
	/// </summary>
	protected int m_iCountMIN = 0;
	protected int m_iCountMAX = 0;
	protected bool m_bOnlyOnece = false;
	protected bool m_bEnable = false;
	protected float m_fBuffValue = 0;
	protected TM_BuffType m_eBuffType = TM_BuffType.None;

	/// <summary>
	/// Column names looked up in each JSON row. If one no longer matches the data, that field
	/// silently gets the getter's fallback instead of failing.
	/// </summary>
	private const string m_strIDKEY = "ID";
	private const string m_strTabIndexKEY = "TabIndex";
	private const string m_strGroupIDKEY = "PackageGroupID";
	private const string m_strSKUKEY = "IAP SKU";
	private const string m_strGoodsTypeKEY = "GoodsType";
	private const string m_strNameKEY = "Name";
	private const string m_strContentsKEY = "Contents";
	private const string m_strIconKEY = "Icon";
	private const string m_strSubIconKEY = "SubIcon";
	private const string m_strGambleGroupIDKEY = "GambleGroupID";
	private const string m_strCountKEY = "Count";
	private const string m_strBonusCountKEY = "iBonusCount";
	private const string m_strPriceTypeKEY = "PriceType";
	private const string m_strPriceValueKEY = "PriceValue";
	private const string m_strSaleRateKEY = "SaleRate";
	private const string m_strDailyLimitKEY = "DailyLimit";
	private const string m_strResetTimeKEY = "ResetTime";
	private const string m_strPriceIconKEY = "PriceIcon";
	private const string m_strDifficultKEY = "Difficult";
    private const string m_strRateMaxKEY = "RateMax";
    private const string m_strRankKEY = "Rank";
    private const string m_strDiffDayPriceKEY = "DiffDayPrice";
	private const string m_strCountMINKEY = "CountMIN";
	private const string m_strCountMAXKEY = "CountMAX";
	private const string m_strOnlyOneceKEY = "OnlyOnece";
	private const string m_strEnableKEY = "Enable";
	private const string m_strBuffValue = "BuffValue";
	private const string m_strBuffType = "BuffType";

	public TM_ShopData()
	{
	}

	public virtual void FromJSON(JSONNode vDATA)
	{
		if( vDATA == null )
		{
			return;
		}
		
		m_iID			= TM_JSONCtrl.GetINT(vDATA, m_strIDKEY, 0);
		// The stored tab index is one above the enum value, so 1 maps to member 0 and 2 to member
		// 1. The subtraction happens in int, so a missing key (fallback 0) yields -1, a value
		// outside the enum, and no exception.
		m_eTabType		= (TM_ShopTabType)(TM_JSONCtrl.GetBYTE(vDATA, m_strTabIndexKEY, 0) - 1);
		m_iGroupID		= TM_JSONCtrl.GetINT(vDATA, m_strGroupIDKEY, 0);
		// String fields use TM_JSONCtrl.Get, which takes no fallback argument, unlike the numeric
		// getters.
		m_strSKU		= TM_JSONCtrl.Get(vDATA, m_strSKUKEY);
		m_eGoodsType	= (TM_ShopGoodsType)TM_JSONCtrl.GetBYTE(vDATA, m_strGoodsTypeKEY, 0);
		m_strName		= TM_JSONCtrl.Get(vDATA, m_strNameKEY);
		m_strContents	= TM_JSONCtrl.Get(vDATA, m_strContentsKEY);
		m_strIcon		= TM_JSONCtrl.Get(vDATA, m_strIconKEY);
		m_strSubIcon	= TM_JSONCtrl.Get(vDATA, m_strSubIconKEY);
		m_iGambleGroupID= TM_JSONCtrl.GetINT(vDATA, m_strGambleGroupIDKEY, 0);
		m_iCount		= TM_JSONCtrl.GetINT(vDATA, m_strCountKEY, 0);
		m_iBonusCount	= TM_JSONCtrl.GetINT(vDATA, m_strBonusCountKEY, 0);
		m_ePriceType	= (TM_ShopPriceType)TM_JSONCtrl.GetBYTE(vDATA, m_strPriceTypeKEY, 0);
		m_iPriceValue	= TM_JSONCtrl.GetINT(vDATA, m_strPriceValueKEY, 0);
		m_fSaleRate		= TM_JSONCtrl.GetFLOAT(vDATA, m_strSaleRateKEY, 0f);
		m_iDailyLimit	= TM_JSONCtrl.GetINT(vDATA, m_strDailyLimitKEY, 0);
		m_iResetTime	= TM_JSONCtrl.GetINT(vDATA, m_strResetTimeKEY, 0);
		m_strPriceIcon	= TM_JSONCtrl.Get(vDATA, m_strPriceIconKEY);
		m_btDifficult	= TM_JSONCtrl.GetBYTE(vDATA, m_strDifficultKEY, 0);
		m_iRateMax      = TM_JSONCtrl.GetINT(vDATA, m_strRateMaxKEY, 0);
		m_iRank         = TM_JSONCtrl.GetINT(vDATA, m_strRankKEY, 0);
		m_iDiffDayPrice = TM_JSONCtrl.GetINT(vDATA, m_strDiffDayPriceKEY, 0);
		// Any nonzero byte, such as 1 or 2, gives true. 0 or a missing key gives false.
		m_bOnlyOnece	= TM_JSONCtrl.GetBYTE(vDATA, m_strOnlyOneceKEY, 0) > 0 ? true : false;
		m_bEnable		= TM_JSONCtrl.GetBYTE(vDATA, m_strEnableKEY, 0) > 0 ? true : false;

		// A missing BuffType key casts 0 to TM_BuffType, which replaces the None value set at
		// construction with whichever member has value 0.
		m_fBuffValue	= TM_JSONCtrl.GetFLOAT(vDATA, m_strBuffValue, 0f);
		m_eBuffType		= (TM_BuffType)TM_JSONCtrl.GetBYTE(vDATA, m_strBuffType, 0);
	}

	/// <summary>
	/// Reads the random count range from its own node. The two methods set disjoint fields, so
	/// either may be called first.
	/// </summary>
	public virtual void SetGambleData(JSONNode vDATA)
	{
		if( vDATA == null )
		{
			return;
		}

		m_iCountMIN = TM_JSONCtrl.GetINT(vDATA, m_strCountMINKEY, 0);
		m_iCountMAX = TM_JSONCtrl.GetINT(vDATA, m_strCountMAXKEY, 0);
	}

	public int					a_iID						{ get{ return m_iID;						} }
	public TM_ShopTabType		a_eTabType					{ get{ return m_eTabType;					} }
	public int					a_iGroupID					{ get{ return m_iGroupID;					} }
	public string				a_strSKU					{ get{ return m_strSKU;						} }
	public TM_ShopGoodsType		a_eGoodsType				{ get{ return m_eGoodsType;					} }
	public string				a_strName					{ get{ return m_strName;					} }
	public string				a_strContents				{ get{ return m_strContents;				} }
	public string				a_strIcon					{ get{ return m_strIcon;					} }
	public string				a_strSubIcon				{ get{ return m_strSubIcon;					} }
	public int					a_iGambleGroupID			{ get{ return m_iGambleGroupID;				} }
	public int					a_iCount					{ get{ return m_iCount;						} }
	public int					a_iBonusCount				{ get{ return m_iBonusCount;				} }
	public TM_ShopPriceType		a_ePriceType				{ get{ return m_ePriceType;					} }
	public int					a_iPriceValue				{ get{ return m_iPriceValue;				} }
	public float				a_fSaleRate					{ get{ return m_fSaleRate;					} }
	public int					a_iDailyLimit				{ get{ return m_iDailyLimit;				} }
	public string				a_strPriceIcon				{ get{ return m_strPriceIcon;				} }
	public int					a_iResetTime				{ get{ return m_iResetTime;					} }
	public byte					a_btDifficult				{ get{ return m_btDifficult;				} }
    public int                  a_iRateMax                  { get { return m_iRateMax; } }
    public int                  a_iRank                     { get { return m_iRank; } }
    public int                  a_iDiffDayPrice             { get { return m_iDiffDayPrice; } }
	public int					a_iCountMIN					{ get{ return m_iCountMIN;					} }
	public int					a_iCountMAX					{ get{ return m_iCountMAX;					} }
	public bool					a_bOnlyOnece				{ get{ return m_bOnlyOnece;					} }
	/// <summary>
	/// This is the only property with a setter, so the enabled state can be toggled at runtime
	/// after loading.
	/// </summary>
	public bool					a_bEnable					{ get{ return m_bEnable;					}
																set{ m_bEnable = value;					} }
	public float				a_fBuffValue				{ get{ return m_fBuffValue;					} }
	public TM_BuffType			a_eBuffType					{ get{ return m_eBuffType;					} }
}
