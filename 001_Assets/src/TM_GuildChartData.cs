/*
 * Defines guild chart rows, each filling its fields from one JSON node after the base TM_ChartData
 * load, plus a static manager that gathers loaded rows into lists and enum-keyed dictionaries.
 * Every Arrange/Arrage method casts each value of a chart's row dictionary to the row type it
 * expects and fills one cache. Most of them clear that cache first, but the symbol and
 * recruit-condition methods only append. GetGrade and GetTier read the list caches and depend on
 * the order the arrange step left them in. ClearGuildData empties every cache but leaves
 * m_eShowInnerFrame unchanged.
 */
using System.Collections.Generic;
using TYPE;
using SimpleJSON;
using UnityEngine;

public class TM_GuildRecruitLevelData : TM_ChartData
{
    protected int m_iLevel;

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);
        m_iLevel = TM_JSONCtrl.GetINT(vNode, "iLevel", 0);
    }

    public int a_iLevel { get { return m_iLevel; } }
}

public class TM_GuildRecruitTypeData : TM_ChartData
{

    /// <summary>
    /// Holds the count sentinel until Load replaces it with the row's type.
    /// </summary>
    protected TM_GuildRecruitType m_eRecruitType = TM_GuildRecruitType.count;
    protected string m_strTypeNameKEY = string.Empty;

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        // The stored byte is cast straight to the enum, so a missing column gives the enum's 0
        // value.
        m_eRecruitType = (TM_GuildRecruitType)TM_JSONCtrl.GetBYTE(vNode, "btType", 0);
        m_strTypeNameKEY = TM_JSONCtrl.Get(vNode, "strNameKEY");
    }

    public string a_strTypeNameKEY { get { return m_strTypeNameKEY; } }
    public TM_GuildRecruitType a_eRecruitType { get { return m_eRecruitType; } }
}

public class TM_GuildGradeData : TM_ChartData
{
    protected int m_iHonor;

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);
        m_iHonor = TM_JSONCtrl.GetINT(vNode, "iHonor", 0);
    }

    public int a_iHonor { get { return m_iHonor; } }
}

public class TM_GuildPositionData : TM_ChartData
{
    protected TM_GuildMemberPositionType m_ePosition;
    protected string m_strPositionNameKey = string.Empty;

    /// <summary>
    /// One authority per guild content, indexed by the TM_GuildAuthorityContents value. Load fills
    /// only the four slots below, and any other slot keeps the enum's default.
    /// </summary>
    protected TM_AuthorityType[] m_eAuthority = new TM_AuthorityType[(int)TM_GuildAuthorityContents.Count];

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        m_ePosition = (TM_GuildMemberPositionType)TM_JSONCtrl.GetBYTE(vNode, "btPositionCode", 0);
        m_strPositionNameKey = TM_JSONCtrl.Get(vNode, "strGuildMemberPositionKEY");
        m_eAuthority[(int)TM_GuildAuthorityContents.Acception] = (TM_AuthorityType)TM_JSONCtrl.GetBYTE(vNode, "btCanAcceptOrRefuse", 0);
        m_eAuthority[(int)TM_GuildAuthorityContents.Appoint] = (TM_AuthorityType)TM_JSONCtrl.GetBYTE(vNode, "btCanPositionChange", 0);
        m_eAuthority[(int)TM_GuildAuthorityContents.Exile] = (TM_AuthorityType)TM_JSONCtrl.GetBYTE(vNode, "btCanMemberBan", 0);
        m_eAuthority[(int)TM_GuildAuthorityContents.Setting] = (TM_AuthorityType)TM_JSONCtrl.GetBYTE(vNode, "btCanGuildSetting", 0);
    }
    public TM_GuildMemberPositionType a_ePosition { get { return m_ePosition; } }
    public string a_strPositionNameKey { get { return m_strPositionNameKey; } }
    /// <summary>
    /// Returns the row's own array, so any change a caller makes to it is seen by every later
    /// reader of this row.
    /// </summary>
    public TM_AuthorityType[] a_eAuthority { get { return m_eAuthority; } }
}

public class TM_GuildTerritoryBasicData : TM_ChartData
{
    protected float m_fData;
    
    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        // A missing column yields 0.0f, and the manager stores this value under the row's ID.
        m_fData = TM_JSONCtrl.GetFLOAT(vNode, "fData", 0.0f);
    }

    public float a_fDATA { get { return m_fData; } }
}

public class TM_GuildTerritoryMapData : TM_ChartData
{
    protected int m_iTerritoryStageID;
    protected int m_iPlunderStageID;
    protected int m_iGoldMin, m_iGoldMax;
    /// <summary>
    /// This field and the ones below it up to m_iUpperPosition are not chart columns. Load never
    /// sets them; other code sets them through the setters.
    /// </summary>
    protected bool m_bEnable;
    protected long m_lMyGuildTerritoryPoint;
    protected int m_iMyGuildPosition;
    protected string m_strMapNameKEY = string.Empty;
    protected TM_GuildTerritoryOccupyDATA m_vOccupyDATA;
    /// <summary>
    /// The upper point and position start at -1 and stay there until a caller assigns them.
    /// </summary>
    protected long m_lUpperTerritoryPoint = -1;
    protected int m_iUpperPosition = -1;

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        m_iTerritoryStageID = TM_JSONCtrl.GetINT(vNode, "iTerritoryStageID", 0);
        m_iPlunderStageID = TM_JSONCtrl.GetINT(vNode, "iPlunderStageID", 0);
        m_iGoldMin = TM_JSONCtrl.GetINT(vNode, "iGoldMin", 0);
        m_iGoldMax = TM_JSONCtrl.GetINT(vNode, "iGoldMax", 0);
        m_strMapNameKEY = TM_JSONCtrl.Get(vNode, "strMapNameKEY");
    }

    public int a_iTerritoryStageID { get { return m_iTerritoryStageID; } }
    public int a_iPlunderStageID { get { return m_iPlunderStageID; } }
    public int a_iGoldMin { get { return m_iGoldMin; } }
    public int a_iGoldMax { get { return m_iGoldMax; } }
    public string a_strMapNameKEY { get { return m_strMapNameKEY; } }
    public bool a_bEnable { get { return m_bEnable; } set { m_bEnable = value; } }
    public int a_iMyGuildPosition { get { return m_iMyGuildPosition; } set { m_iMyGuildPosition = value; } }
    public long a_lMyGuildTerritoryPoint { get { return m_lMyGuildTerritoryPoint; } set { m_lMyGuildTerritoryPoint = value; } }
    public int a_iUpperPosition { get { return m_iUpperPosition; } set { m_iUpperPosition = value; } }
    public long a_lUpperTerritoryPoint { get { return m_lUpperTerritoryPoint; } set { m_lUpperTerritoryPoint = value; } }
    public TM_GuildTerritoryOccupyDATA a_vOccupyDATA { get { return m_vOccupyDATA; } set { m_vOccupyDATA = value; } }
}

public class TM_GuildSkillData : TM_ChartData
{
    /// <summary>
    /// Holds the Count sentinel until Load reads the real skill type.
    /// </summary>
    protected TM_GuildSkillType m_eSkillType = TM_GuildSkillType.Count;
    protected float m_fPerLevel;
    protected int m_iNeedSkillPoint;
    protected string m_strNoun = string.Empty;
    protected int m_iMaxLevel;

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);
        m_eSkillType = (TM_GuildSkillType)TM_JSONCtrl.GetBYTE(vNode, "btSkillType", 0);
        // The noun is localized once at load, so the stored text stays in the language active at
        // that time.
        m_strNoun = Localization.Get(TM_JSONCtrl.Get(vNode, "strNounKEY"));
        m_fPerLevel = TM_JSONCtrl.GetFLOAT(vNode, "fPerLevel", 0.0f);
        m_iNeedSkillPoint = TM_JSONCtrl.GetINT(vNode, "iNeedPoint", 0);
        m_iMaxLevel = TM_JSONCtrl.GetINT(vNode, "iMaxLevel", 0);
    }

    public TM_GuildSkillType a_eSkillType { get { return m_eSkillType; } }
    public float a_fPerLevel { get { return m_fPerLevel; } }
    public int a_iNeedSkillPoint { get { return m_iNeedSkillPoint; } }
    public string a_strNoun { get { return m_strNoun; } }
    public int a_iMaxlevel { get { return m_iMaxLevel; } }
}

public class TM_GuildExpMethodData : TM_ChartData
{
    protected int m_iGuildExp;

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        m_iGuildExp = TM_JSONCtrl.GetINT(vNode, "iGuildExp", 0);
    }

    public int a_iGuildExp { get { return m_iGuildExp; } }
}

public class TM_GuildTerritoryRewardData : TM_ChartData
{

    protected int m_iCutLine;
    protected TM_WeeklyRewardType m_eRewardType;
    protected float m_fRewardGold;
    protected float m_fRewardFame;

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        // The cut line is read from the "iValue" column.
        m_iCutLine = TM_JSONCtrl.GetINT(vNode, "iValue", 0);
        m_eRewardType = (TM_WeeklyRewardType)TM_JSONCtrl.GetBYTE(vNode, "btType", 0);
        m_fRewardGold = TM_JSONCtrl.GetFLOAT(vNode, "fRewardGold", 0.0f);
        m_fRewardFame = TM_JSONCtrl.GetFLOAT(vNode, "fRewardFame", 0.0f);
    }

    public int a_iCutLine { get { return m_iCutLine; } }
    public TM_WeeklyRewardType a_eRewardType { get { return m_eRewardType; } }
    public float a_fRewardGold { get { return m_fRewardGold; } }
    public float a_fRewardFame { get { return m_fRewardFame; } }
}

public class TM_GuildTierData : TM_ChartData
{
    protected string m_strTier = string.Empty;
    protected int m_iLevel;
    protected int m_iHonor;

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);
        // The tier name is localized at load time, as the skill noun is.
        m_strTier = Localization.Get(TM_JSONCtrl.Get(vNode, "strTierKey"));
        m_iLevel = TM_JSONCtrl.GetINT(vNode, "iLevel", 0);
        m_iHonor = TM_JSONCtrl.GetINT(vNode, "iNeedHonor", 0);
    }
    public string a_strTier { get { return m_strTier; } }
    public int a_iLevel { get { return m_iLevel; } }
    public int a_iHonor { get { return m_iHonor; } }
}

#region Main;
/// <summary>
/// A static cache of guild chart data, shared by all callers for the life of the process.
/// </summary>
public class TM_GuildChartDataMgr
{
    public static List<TM_GuildGradeData> m_vGuildGradeDATA = new List<TM_GuildGradeData>();
    public static List<TM_GuildTerritoryMapData> m_vGuildTerritoryMapDATA = new List<TM_GuildTerritoryMapData>();
    public static List<TM_GuildTerritoryRewardData> m_vGuildRewardDATA = new List<TM_GuildTerritoryRewardData>();
    public static List<TM_GuildTierData> m_vGuildTierDATA = new List<TM_GuildTierData>();

    public static Dictionary<TM_GuildBasicType, int> m_dicBasicDATA = new Dictionary<TM_GuildBasicType, int>();
    public static Dictionary<TM_GuildMethodType, int> m_dicExpMethodDATA = new Dictionary<TM_GuildMethodType, int>();
    public static Dictionary<TM_GuildTerritoryBasicType, float> m_dicTerritoryBasicDATA = new Dictionary<TM_GuildTerritoryBasicType, float>();
    public static Dictionary<TM_GuildSymbolPartType, List<TM_ChartData>> m_dicSymbolDATA = new Dictionary<TM_GuildSymbolPartType, List<TM_ChartData>>();
    public static Dictionary<TM_GuildRecruitCondition, List<TM_ChartData>> m_dicRecruitConditionDATA = new Dictionary<TM_GuildRecruitCondition, List<TM_ChartData>>();
    public static Dictionary<TM_GuildMemberPositionType, TM_GuildPositionData> m_dicGuildPositionDATA = new Dictionary<TM_GuildMemberPositionType, TM_GuildPositionData>();
    public static Dictionary<TM_GuildSkillKind, TM_GuildSkillData> m_dicGuildSkillDATA = new Dictionary<TM_GuildSkillKind, TM_GuildSkillData>();

    public static TM_GuildInnerFrameKind m_eShowInnerFrame = TM_GuildInnerFrameKind.Search;

    /// <summary>
    /// Empties every list and dictionary cache; the arrange methods must run again before any
    /// lookup.
    /// </summary>
    public static void ClearGuildData()
    {
        m_vGuildGradeDATA.Clear();
        m_vGuildTerritoryMapDATA.Clear();
        m_vGuildRewardDATA.Clear();
        m_vGuildTierDATA.Clear();

        m_dicBasicDATA.Clear();
        m_dicExpMethodDATA.Clear();
        m_dicTerritoryBasicDATA.Clear();
        m_dicSymbolDATA.Clear();
        m_dicRecruitConditionDATA.Clear();
        m_dicGuildPositionDATA.Clear();
        m_dicGuildSkillDATA.Clear();
    }

    /// <summary>
    /// Rebuilds the basic-value map. Each row's ID is cast to TM_GuildBasicType. If two rows share
    /// an ID, the later one replaces the earlier instead of Add throwing.
    /// </summary>
    public static void ArrangeBasicData(Dictionary<int, TM_ChartData> dicITEMs)
    {
        m_dicBasicDATA.Clear();
        foreach (TM_GuildBasicData vDATA in dicITEMs.Values)
        {
            if (m_dicBasicDATA.ContainsKey((TM_GuildBasicType)vDATA.a_iID) == true)
                m_dicBasicDATA.Remove((TM_GuildBasicType)vDATA.a_iID);

            m_dicBasicDATA.Add((TM_GuildBasicType)vDATA.a_iID, vDATA.a_iDATA);
        }
    }

    /// <summary>
    /// Does not clear the type's list first, so calling it twice for the same type stores every row
    /// twice until ClearGuildData runs.
    /// </summary>
    public static void ArrangeSymbolData(TM_GuildSymbolPartType eTYPE, Dictionary<int, TM_ChartData> dicITEMs)
    {
        if (m_dicSymbolDATA.ContainsKey(eTYPE) == false) m_dicSymbolDATA.Add(eTYPE, new List<TM_ChartData>());
        foreach (TM_ChartData vDATA in dicITEMs.Values)
            m_dicSymbolDATA[eTYPE].Add(vDATA);
    }

    /// <summary>
    /// Appends like ArrangeSymbolData, creating the type's list on first use.
    /// </summary>
    public static void ArrangeRecruitConditionData(TM_GuildRecruitCondition eTYPE, Dictionary<int, TM_ChartData> dicITEMs)
    {
        if (m_dicRecruitConditionDATA.ContainsKey(eTYPE) == false) m_dicRecruitConditionDATA.Add(eTYPE, new List<TM_ChartData>());
        foreach (TM_ChartData vDATA in dicITEMs.Values)
            m_dicRecruitConditionDATA[eTYPE].Add(vDATA);
    }

    /// <summary>
    /// Throws if the condition type was never arranged or the index is out of range. The `as` cast
    /// returns null when the row is not a T.
    /// </summary>
    public static T GetRecruiteConditionData<T>(TM_GuildRecruitCondition eTYPE, int iIndex) where T : TM_ChartData
    {
        return m_dicRecruitConditionDATA[eTYPE][iIndex] as T;
    }

    /// <summary>
    /// The list keeps the order in which dicITEMs enumerates its values, and GetGrade assumes that
    /// order is ascending by honor.
    /// </summary>
    public static void ArrangeGradeData(Dictionary<int, TM_ChartData> dicITEMs)
    {
        m_vGuildGradeDATA.Clear();
        foreach (TM_GuildGradeData vDATA in dicITEMs.Values)
            m_vGuildGradeDATA.Add(vDATA);
    }

    /// <summary>
    /// Scans from the highest entry down and returns the ID of the first row whose required honor
    /// is at most iHonor. Example: honors 0, 100, 500 with IDs 1, 2, 3 and iHonor 250 skip 500 and
    /// return ID 2. It returns 0 when the list is empty or no row qualifies.
    /// </summary>
    public static int GetGrade(int iHonor)
    {
        for (int i = (m_vGuildGradeDATA.Count - 1); i >= 0; i--)
        {
            if (m_vGuildGradeDATA[i].a_iHonor > iHonor)
                continue;

            return m_vGuildGradeDATA[i].a_iID;
        }

        return 0;
    }

    /// <summary>
    /// Keyed by position code, so two rows with the same position make Add throw ArgumentException.
    /// </summary>
    public static void ArrangePositionData(Dictionary<int, TM_ChartData> dicITEMs)
    {
        m_dicGuildPositionDATA.Clear();
        foreach (TM_GuildPositionData vDATA in dicITEMs.Values)
        {
            m_dicGuildPositionDATA.Add(vDATA.a_ePosition, vDATA);
        }
    }

    public static void ArrangeTerritoryMapData(Dictionary<int, TM_ChartData> dicITEMs)
    {
        m_vGuildTerritoryMapDATA.Clear();
        foreach(TM_GuildTerritoryMapData vTerritoryDATA in dicITEMs.Values)
        {
            m_vGuildTerritoryMapDATA.Add(vTerritoryDATA);
        }
    }

    /// <summary>
    /// Keys each skill row by its ID cast to TM_GuildSkillKind; a duplicate ID makes Add throw.
    /// </summary>
    public static void ArrageSkillData(Dictionary<int, TM_ChartData> dicITEMs)
    {
        m_dicGuildSkillDATA.Clear();
        foreach (TM_GuildSkillData vSkillDATA in dicITEMs.Values)
        {
            m_dicGuildSkillDATA.Add((TM_GuildSkillKind)vSkillDATA.a_iID, vSkillDATA);
        }
    }

    public static void ArrageRewardData(Dictionary<int, TM_ChartData> dicITEMs)
    {
        m_vGuildRewardDATA.Clear();
        foreach (TM_GuildTerritoryRewardData vRewardDATA in dicITEMs.Values)
        {
            m_vGuildRewardDATA.Add(vRewardDATA);
        }
    }

    /// <summary>
    /// Maps each method ID to its guild exp value; a later row with a duplicate ID replaces the
    /// earlier one.
    /// </summary>
    public static void ArrageGetMethodData(Dictionary<int, TM_ChartData> dicITEMs)
    {
        m_dicExpMethodDATA.Clear();
        foreach(TM_GuildExpMethodData vDATA in dicITEMs.Values)
        {
            if (m_dicExpMethodDATA.ContainsKey((TM_GuildMethodType)vDATA.a_iID) == true)
                m_dicExpMethodDATA.Remove((TM_GuildMethodType)vDATA.a_iID);

            m_dicExpMethodDATA.Add((TM_GuildMethodType)vDATA.a_iID, vDATA.a_iGuildExp);
        }
    }

    /// <summary>
    /// Maps each territory setting ID to its float value, with the same replace-on-duplicate rule.
    /// </summary>
    public static void ArrageTerritoryBaiscData(Dictionary<int, TM_ChartData> dicITEMs)
    {
        m_dicTerritoryBasicDATA.Clear();
        foreach (TM_GuildTerritoryBasicData vDATA in dicITEMs.Values)
        {
            if (m_dicTerritoryBasicDATA.ContainsKey((TM_GuildTerritoryBasicType)vDATA.a_iID) == true)
                m_dicTerritoryBasicDATA.Remove((TM_GuildTerritoryBasicType)vDATA.a_iID);

            m_dicTerritoryBasicDATA.Add((TM_GuildTerritoryBasicType)vDATA.a_iID, vDATA.a_fDATA);
        }
    }
    /// <summary>
    /// When the chart DB returns no dictionary, the method returns early and the previous tier list
    /// is kept.
    /// </summary>
    public static void ArrageTierData(TM_ChartDB vDB)
    {
        Dictionary<int, TM_ChartData> dicITEMs = vDB.GetDIC();
        if (dicITEMs == null)
            return;

        m_vGuildTierDATA.Clear();
        foreach (TM_GuildTierData vDATA in dicITEMs.Values) 
            m_vGuildTierDATA.Add(vDATA);
    }

    /// <summary>
    /// Returns the plain name of the first tier for zero or negative honor. Otherwise it formats
    /// the name and level of the highest tier whose required honor is at most iHonor.
    /// </summary>
    public static string GetTier(int iHonor)
    {
        if(0 >= iHonor)
        {
            return m_vGuildTierDATA[0].a_strTier;
        }

        int iLv = 0;
        // Stops at the first tier needing more honor than iHonor, or at Count if none does.
        for (iLv = 0; iLv < m_vGuildTierDATA.Count; ++iLv)
        {
            if (m_vGuildTierDATA[iLv].a_iHonor <= iHonor)
                continue;

            break;
        }

        // Steps back to the last qualifying tier and clamps to the list bounds. Example: needs 0,
        // 100, 300 with iHonor 150 stop at 2 and give tier 1. iHonor 1000 runs to 3 and gives tier
        // 2. If tier 0 already needs more honor, the result stays at 0.
        iLv = Mathf.Min(m_vGuildTierDATA.Count - 1, Mathf.Max(0, iLv - 1));
        return string.Format(Localization.Get("text_key_ui_guild_tier_format"), m_vGuildTierDATA[iLv].a_strTier, m_vGuildTierDATA[iLv].a_iLevel);
    }
}
#endregion
