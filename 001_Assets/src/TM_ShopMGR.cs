/*
 * Acts as a singleton store for the shop catalog, grouped into lists by tab, plus per-player shop
 * state and web-download resources. LoadShopData builds the catalog entries from JSON.
 * LoadShopInst and LoadShopGambleData only patch entries that already exist, matched by ID or
 * gamble group, so they must run after it. Banner, package-image, button-image and localization
 * rows are parsed into TM_WebDownData and sorted by type, and a version number per download type
 * is kept alongside them. Every lookup scans all tabs linearly. TM_DayliShopData, TM_WebDownData
 * and TM_ShopBase each parse one JSON row.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;

public class TM_ShopMGR : TM_Manager
{
    #region Signleton this class
    private static TM_SingletonOBJ<TM_ShopMGR> m_vInstance = new TM_SingletonOBJ<TM_ShopMGR>();
    public static TM_ShopMGR a_inst
    {
        get { return m_vInstance.a_inst; }
    }
    #endregion
    /// <summary>
    /// A download type never set reads back as version 0 through GetWebDownVER.
    /// </summary>
    protected Dictionary<TM_WebDownloadType, int> m_dicWebDownVer = new Dictionary<TM_WebDownloadType, int>();

    protected Dictionary<TM_ShopTabType, List<TM_ShopBase>> m_dicShop = new Dictionary<TM_ShopTabType, List<TM_ShopBase>>();
    protected List<long> m_vPurchaseGearGUID = new List<long>();
    protected List<TM_RandomResourceItem> m_vRandResourceItem = new List<TM_RandomResourceItem>();
    protected TM_ShopTabType m_eShopCallTabType = TM_ShopTabType.count;

    protected string m_strPurchaseTID;
    protected int m_iShopPakegeIndex = -1;
    public List<TM_ItemBase> m_vMissionRewardData = new List<TM_ItemBase>();

    protected List<TM_DayliShopData> m_vDayliShopData = new List<TM_DayliShopData>();

    protected List<TM_WebDownData> m_vShopBannerData = new List<TM_WebDownData>();
    protected Dictionary<string, TM_WebDownData> m_dicPackageImage = new Dictionary<string, TM_WebDownData>();
    protected List<TM_WebDownData> m_vButtonImage = new List<TM_WebDownData>();
    protected TM_WebDownData m_vLocalization;

    /// <summary>
    /// Field names looked up in each catalog-instance or gamble JSON row.
    /// </summary>
    private const string m_strIDKEY = "ID";
    private const string m_strTabIndexKEY = "TabIndex";
    private const string m_strGambleGroupIDKEY = "GambleGroupID";

    /// <summary>
    /// DB 내부 동작 처리를 위한 배너 버전 키
    /// </summary>
    public const string m_strBannerVersionKEY = "Banner Version";
    /// <summary>
    /// DB 내부 동작 처리를 위한 패키지 버전 키
    /// </summary>
    public const string m_strPackageVersionKEY = "Package Version";
    /// <summary>
    /// DB 내부 동작 처리를 위한 버튼 버전 키
    /// </summary>
    public const string m_strButtonVersionKEY = "Button Version";
    /// <summary>
    /// DB 내부 동작 처리를 위한 다국어 버전 키
    /// </summary>
    public const string m_strLocalizaionVersionKEY = "Localizaion Version";

    /// <summary>
    /// Overrides the base per-frame Update with an empty body, so whatever the base class does each
    /// frame does not run for this manager.
    /// </summary>
    protected override void Update()
    {
    }

    /// <summary>
    /// A null input returns false and leaves the previous catalog untouched. Otherwise the catalog
    /// is cleared and rebuilt row by row, and each entry is appended to its tab's list in input
    /// order. The first row that yields no entry or no shop data makes the method return false at
    /// once, and the rows parsed before it stay in the dictionary.
    /// </summary>
    public virtual bool LoadShopData(JSONNode vDATA)
    {
        if(vDATA == null) return false;

        m_dicShop.Clear();

        for(int i = 0; i < vDATA.Count; i++)
        {
            var v = TM_ShopBase.CreateShopItem<TM_ShopBase>(vDATA[i]);

            if(v == null || v.a_vShopData == null) return false;

            if(m_dicShop.ContainsKey(v.a_vShopData.a_eTabType))
            {
                m_dicShop[v.a_vShopData.a_eTabType].Add(v);
            } else
            {
                var l = new List<TM_ShopBase>();
                l.Add(v);
                m_dicShop.Add(v.a_vShopData.a_eTabType, l);
            }
        }

        return true;
    }

    /// <summary>
    /// For each row, every entry in every tab whose ID matches gets the row's per-player fields
    /// through FromJSON. Rows with an unknown ID change nothing, and several entries sharing an ID
    /// are all updated. Nothing is cleared, so fields of unmatched entries keep their earlier
    /// values.
    /// </summary>
    public virtual void LoadShopInst(JSONNode vDATA)
    {
        for(int i = 0; i < vDATA.Count; i++)
        {
            int id = TM_JSONCtrl.GetINT(vDATA[i], m_strIDKEY);

            foreach(var eKeys in m_dicShop.Keys)
            {
                List<TM_ShopBase> banner = m_dicShop[eKeys];
                foreach(var vBanner in banner)
                {
                    if(vBanner.a_vShopData.a_iID == id)
                    {
                        vBanner.FromJSON(vDATA[i]);
                    }
                }
            }
        }
    }

    public virtual void LoadShopGambleData(JSONNode vDATA)
    {
        for(int i = 0; i < vDATA.Count; i++)
        {
            // TabIndex in the data is one-based. For example, TabIndex 1 becomes tab enum value 0,
            // and rows whose resulting tab has no list are skipped.
            TM_ShopTabType eTabType = (TM_ShopTabType)(TM_JSONCtrl.GetBYTE(vDATA[i], m_strTabIndexKEY) - 1);

            if(m_dicShop.ContainsKey(eTabType))
            {
                List<TM_ShopBase> banner = m_dicShop[eTabType];
                for(int j = 0; j < banner.Count; j++)
                {
                    // Every non-null entry of that tab whose gamble group ID equals the row's
                    // receives the row's gamble data. More than one entry can match.
                    int id = TM_JSONCtrl.GetINT(vDATA[i], m_strGambleGroupIDKEY);
                    if(banner[j] != null && banner[j].a_vShopData.a_iGambleGroupID == id)
                    {
                        banner[j].a_vShopData.SetGambleData(vDATA[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends rows without clearing the list, so each call adds its rows after those already held.
    /// </summary>
    public virtual void LoadShopDayliInsertCost(JSONNode vDATA)
    {
        for(int i = 0; i < vDATA.Count; i++)
        {
            TM_DayliShopData vData = new TM_DayliShopData();

            vData.FromJSON(vDATA[i]);
            m_vDayliShopData.Add(vData);
        }
    }

    /// <summary>
    /// Both collections are cleared first. Package rows are keyed by SKU, and rows with an empty
    /// SKU are left out. Dictionary.Add throws ArgumentException if two package rows share a SKU.
    /// Banner rows keep input order, and rows of any other type are ignored.
    /// </summary>
    public void LoadBannerData(JSONNode vDATA)
    {
        m_vShopBannerData.Clear();
        m_dicPackageImage.Clear();

        for(int i = 0; i < vDATA.Count; i++)
        {
            TM_WebDownData vData = new TM_WebDownData();
            vData.FromJSON(vDATA[i]);

            switch(vData.a_eType)
            {
                case TM_WebDownloadType.package:
                    if(!string.IsNullOrEmpty(vData.a_strSKU))
                    {
                        m_dicPackageImage.Add(vData.a_strSKU, vData);
                    }
                    break;

                case TM_WebDownloadType.banner:
                    m_vShopBannerData.Add(vData);
                    break;
            }
        }
    }

    /// <summary>
    /// Button-image rows replace the list. m_vLocalization is not cleared, so it keeps its previous
    /// value unless a localization row appears, and if several appear the last one wins. A row of
    /// any other type is ignored.
    /// </summary>
    public void LoadButtonImgData(JSONNode vDATA)
    {
        m_vButtonImage.Clear();

        for(int i = 0; i < vDATA.Count; i++)
        {
            TM_WebDownData vData = new TM_WebDownData();
            vData.FromJSON(vDATA[i]);

            if(vData.a_eType == TM_WebDownloadType.button_img)
            {
                m_vButtonImage.Add(vData);
            }

            if(vData.a_eType == TM_WebDownloadType.localization)
            {
                m_vLocalization = vData;
            }
        }
    }

    /// <summary>
    /// Returns the shop data of the first entry with that ID, in dictionary enumeration order, or
    /// null if there is none.
    /// </summary>
    public TM_ShopData GetShopData(int iShopID)
    {
        foreach(var eKeys in m_dicShop.Keys)
        {
            foreach(var vBanner in m_dicShop[eKeys])
            {
                if(vBanner.a_vShopData.a_iID == iShopID)
                {
                    return vBanner.a_vShopData;
                }
            }
        }

        return null;
    }

    public TM_ShopBase GetShopItem(int iShopID)
    {
        foreach(var eKeys in m_dicShop.Keys)
        {
            foreach(var vBanner in m_dicShop[eKeys])
            {
                if(vBanner.a_vShopData.a_iID == iShopID)
                {
                    return vBanner;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Compares SKUs with string equality, which is case-sensitive; returns the first match or
    /// null.
    /// </summary>
    public TM_ShopBase GetShopItem(string strSKU)
    {
        foreach(var eKeys in m_dicShop.Keys)
        {
            foreach(var vBanner in m_dicShop[eKeys])
            {
                if(vBanner.a_vShopData.a_strSKU == strSKU)
                {
                    return vBanner;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// 월간 패키지 퍼센트 획득
    /// </summary>
    public float GetMonthlyPackagePercent()
    {
        float fPer = 0;
        if(TM_BuffMGR.a_inst.IsUseBuff(TM_BuffType.SubjugateGoldUp))
        {
            if(m_dicShop.ContainsKey(TM_ShopTabType.package))
            {
                foreach(var vBanner in m_dicShop[TM_ShopTabType.package])
                {
                    if(vBanner.a_vShopData.a_eBuffType == TM_BuffType.SubjugateGoldUp)
                    {
                        fPer += vBanner.a_vShopData.a_fBuffValue;
                    }
                }
            }
        }
        return fPer;
    }

    public TM_ShopData GetPlusConsumer()
    {
        List<TM_ShopBase> vTempShop = new List<TM_ShopBase>();
        // Indexing the package tab directly throws KeyNotFoundException if no catalog row was
        // filed under that tab.
        foreach(var vTemp in m_dicShop[TM_ShopTabType.package])
        {
            if(vTemp.a_vShopData.a_iID == 6711 || vTemp.a_vShopData.a_iID == 6714)
            {
                vTempShop.Add(vTemp);
            }
        }

        // Needs exactly two matches, taken in list order. The first must have a package start time
        // later than DateTime.MinValue, which happens only once a PackageStart value has been
        // loaded. The second must carry group 6711, goods type bonus_odin and buff BonusOdin. Only
        // then is the second entry's data returned.
        if(vTempShop.Count == 2 && vTempShop[0].a_dtPackageStartTime > DateTime.MinValue &&
            vTempShop[1].a_vShopData.a_iGroupID == 6711 && 
            vTempShop[1].a_vShopData.a_eGoodsType == TM_ShopGoodsType.bonus_odin &&
            vTempShop[1].a_vShopData.a_eBuffType == TM_BuffType.BonusOdin)
        {
            return vTempShop[1].a_vShopData;
        }

        return null;
    }

    /// <summary>
    /// Only the subjugate stage type gets a value, taken from GetMonthlyPackagePercent; every other
    /// stage type returns 0.
    /// </summary>
    public float ShopBoostTypeGoodsGoldValue(TM_StageType eType)
    {
        float fValue = 0;
        switch(eType)
        {
            case TM_StageType.subjugate:
                fValue = GetMonthlyPackagePercent();
                break;
        }
        return fValue;
    }

    public int GetWebDownVER(TM_WebDownloadType eType)
    {
        return m_dicWebDownVer.ContainsKey(eType) ? m_dicWebDownVer[eType] : 0;
    }

    /// <summary>
    /// Overwrites the stored version for an existing type, or adds the type if it is new.
    /// </summary>
    public void SetWebDownVER(TM_WebDownloadType eType, int iValue)
    {
        if(m_dicWebDownVer.ContainsKey(eType))
        {
            m_dicWebDownVer[eType] = iValue;
        } else
        {
            m_dicWebDownVer.Add(eType, iValue);
        }
    }

    #region property
    public string a_strPurchaseTID
    {
        get { return m_strPurchaseTID; }
        set { m_strPurchaseTID = value; }
    }

    /// <summary>
    /// The collection properties return the live objects, so changes a caller makes alter the
    /// manager's own state.
    /// </summary>
    public Dictionary<TM_ShopTabType, List<TM_ShopBase>> a_dicShop
    {
        get { return m_dicShop; }
    }

    public List<long> a_vPurchaseGearGUID
    {
        get { return m_vPurchaseGearGUID; }
    }

    public List<TM_RandomResourceItem> a_vRandResourceItem
    {
        get { return m_vRandResourceItem; }
    }

    public TM_ShopTabType a_eShopCallTabType
    {
        get { return m_eShopCallTabType; }
        set { m_eShopCallTabType = value; }
    }

    public int a_iShopPakegeIndex
    {
        get { return m_iShopPakegeIndex; }
        set { m_iShopPakegeIndex = value; }
    }

    public List<TM_ItemBase> a_vMissionRewardData
    {
        get { return m_vMissionRewardData; }
    }

    public List<TM_DayliShopData> a_vDayliShopData
    {
        get { return m_vDayliShopData; }
    }

    public List<TM_WebDownData> a_vShopBannerData
    {
        get { return m_vShopBannerData; }
    }

    public Dictionary<string, TM_WebDownData> a_dicPackageImage
    {
        get { return m_dicPackageImage; }
    }

    public List<TM_WebDownData> a_vButtonImage
    {
        get { return m_vButtonImage; }
    }

    public TM_WebDownData a_vLocalization
    {
        get { return m_vLocalization; }
    }
    #endregion
}

/// <summary>
/// Holds one daily-shop row of difficulty, rate and price. A null node leaves every field at 0.
/// </summary>
public class TM_DayliShopData
{
    protected byte m_btDifficulty;
    protected int m_iRate;
    protected int m_iPrice;

    public TM_DayliShopData() { }

    private const string m_strDifficultyKEY = "Difficulty";
    private const string m_strRateKEY = "Rate";
    private const string m_strPriceKEY = "Price";

    public virtual void FromJSON(JSONNode vDATA)
    {
        if(vDATA == null) return;

        m_btDifficulty = TM_JSONCtrl.GetBYTE(vDATA, m_strDifficultyKEY);
        m_iRate = TM_JSONCtrl.GetINT(vDATA, m_strRateKEY);
        m_iPrice = TM_JSONCtrl.GetINT(vDATA, m_strPriceKEY);
    }

    public byte a_btDifficulty
    {
        get { return m_btDifficulty; }
    }

    public int a_iRate
    {
        get { return m_iRate; }
    }

    public int a_iPrice
    {
        get { return m_iPrice; }
    }
}

/// <summary>
/// Holds one web-download row. The Type field is read as a byte and cast to TM_WebDownloadType,
/// which is how the Load methods sort rows. A null node leaves the strings empty and the numbers at
/// 0.
/// </summary>
public class TM_WebDownData
{
    protected int m_iShopID;
    protected string m_strFileName = string.Empty;
    protected string m_strSKU = string.Empty;
    protected string m_strURL = string.Empty;
    protected TM_WebDownloadType m_eType;
    protected int m_iVersion;
    protected int m_iIndex;
    protected int m_iLinkIndex;
    protected string m_strLabelKey = string.Empty;

    public TM_WebDownData() { }

    private const string m_strIDKEY = "ID";
    private const string m_strFileNameKEY = "FileName";
    private const string m_strSKUKEY = "SKU";
    private const string m_strURLKEY = "URL";
    private const string m_strTypeKEY = "Type";
    private const string m_strVersionKEY = "Version";
    private const string m_strIndexKEY = "Index";
    private const string m_strLinkIndexKEY = "Link";
    private const string m_strLabelKEY = "Label";

    public virtual void FromJSON(JSONNode vDATA)
    {
        if(vDATA == null) return;

        m_iShopID = TM_JSONCtrl.GetINT(vDATA, m_strIDKEY);
        m_strFileName = TM_JSONCtrl.Get(vDATA, m_strFileNameKEY);
        m_strSKU = TM_JSONCtrl.Get(vDATA, m_strSKUKEY);
        m_strURL = TM_JSONCtrl.Get(vDATA, m_strURLKEY);
        m_eType = (TM_WebDownloadType)TM_JSONCtrl.GetBYTE(vDATA, m_strTypeKEY);
        m_iVersion = TM_JSONCtrl.GetINT(vDATA, m_strVersionKEY);
        m_iIndex = TM_JSONCtrl.GetINT(vDATA, m_strIndexKEY);
        m_iLinkIndex = TM_JSONCtrl.GetINT(vDATA, m_strLinkIndexKEY);
        m_strLabelKey = TM_JSONCtrl.Get(vDATA, m_strLabelKEY);
    }

    public int a_iShopID
    {
        get { return m_iShopID; }
    }

    public string a_strFileName
    {
        get { return m_strFileName; }
    }

    public string a_strSKU
    {
        get { return m_strSKU; }
    }

    public string a_strURL
    {
        get { return m_strURL; }
    }

    public TM_WebDownloadType a_eType
    {
        get { return m_eType; }
    }

    public int a_iVersion
    {
        get { return m_iVersion; }
    }

    public int a_iIndex
    {
        get { return m_iIndex; }
    }

    public int a_iLinkIndex
    {
        get { return m_iLinkIndex; }
    }

    public string a_strLabelKey
    {
        get { return m_strLabelKey; }
    }
}

/// <summary>
/// Pairs static catalog data in m_vShopData, set by Initialize, with per-player values that
/// FromJSON overwrites: daily buy count, enable time, package start time and package level.
/// </summary>
public class TM_ShopBase
{
    private const string m_strDailyBuyCountKEY = "DailyBuyCount";
    private const string m_strEnableBuyTimeKEY = "EnableTime";
    private const string m_strPackageStartTimeKEY = "PackageStart";
    private const string m_strPackageLevelKEY = "PackageLevel";

    private int m_iDailyBuyCount;
    private DateTime m_dtEnableBuyTime = DateTime.MinValue;
    private DateTime m_dtPackageStartTime = DateTime.MinValue;
    private int m_iPackageLevel;
    protected TM_ShopData m_vShopData;

    public TM_ShopBase() { }
    /// <summary>
    /// A plain TM_ShopBase is built whatever T is, and it is returned through an as T cast.
    /// LoadShopData calls this with T = TM_ShopBase.
    /// </summary>
    public static T CreateShopItem<T>(JSONNode vData) where T : TM_ShopBase
    {
        TM_ShopBase v = null;

        if(vData == null) return null;

        v = new TM_ShopBase();

        if(v != null)
        {
            v.Initialize(vData);
        }

        // Entries with a reset time greater than 0 start with the buy-enable time set to the
        // server's current time. If they also have a daily limit, the daily buy count starts at
        // that limit. Example: a daily limit of 3 gives a count of 3. A later LoadShopInst row
        // with the same ID overwrites both values.
        if(v.a_vShopData.a_iResetTime > 0)
        {
            v.a_dtEnableBuyTime = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();

            if(v.a_vShopData.a_iDailyLimit > 0)
            {
                v.a_iDailyBuyCount = v.a_vShopData.a_iDailyLimit;
            }
        }

        return v as T;
    }

    /// <summary>
    /// Replaces all four per-player fields. The two time fields pass different flags to
    /// GetDateTime, true for the enable time and false for the package start.
    /// </summary>
    public virtual void FromJSON(JSONNode vDATA)
    {
        if(vDATA == null) return;

        m_iDailyBuyCount = TM_JSONCtrl.GetINT(vDATA, m_strDailyBuyCountKEY);
        m_dtEnableBuyTime = TM_JSONCtrl.GetDateTime(vDATA, m_strEnableBuyTimeKEY, true);
        m_dtPackageStartTime = TM_JSONCtrl.GetDateTime(vDATA, m_strPackageStartTimeKEY, false);
        m_iPackageLevel = TM_JSONCtrl.GetINT(vDATA, m_strPackageLevelKEY);
    }

    /// <summary>
    /// Parses the row into a fresh TM_ShopData and replaces any earlier one, so a_vShopData is null
    /// until this runs.
    /// </summary>
    public virtual void Initialize(JSONNode vData)
    {
        TM_ShopData vTemp = new TM_ShopData();

        vTemp.FromJSON(vData);
        m_vShopData = vTemp;
    }

    public int a_iDailyBuyCount
    {
        get { return m_iDailyBuyCount; }
        set { m_iDailyBuyCount = value; }
    }

    public DateTime a_dtEnableBuyTime
    {
        get { return m_dtEnableBuyTime; }
        set { m_dtEnableBuyTime = value; }
    }

    public DateTime a_dtPackageStartTime
    {
        get { return m_dtPackageStartTime; }
        set { m_dtPackageStartTime = value; }
    }

    public int a_iPackageLevel
    {
        get { return m_iPackageLevel; }
        set { m_iPackageLevel = value; }
    }

    public TM_ShopData a_vShopData
    {
        get { return m_vShopData; }
    }
}
