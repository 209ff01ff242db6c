/*
 * Loads resource chart rows (kind, type, name and icon keys, max count, charge time) and offers
 * static lookups over the Resource chart held by TM_GlobalChartMGR. GetData scans all rows for the
 * first one with a matching type. The name and icon helpers build on GetData and return an empty
 * string when nothing matches. The mineral, boost and key helpers map their enums to resource
 * types by fixed offsets. GetResourceType maps shop goods types to resource types.
 */
using System.Collections.Generic;

using UnityEngine;
using SimpleJSON;

public class TM_ResourceData : TM_ChartData
{
    /// <summary>
    /// Both enums hold count until Load assigns them.
    /// </summary>
    protected TM_ResourceKind m_eKind = TM_ResourceKind.count;
    protected TM_ResourceType m_eType = TM_ResourceType.count;
    protected string m_strNameKey = string.Empty;
    protected string m_strIconKey = string.Empty;


    protected int m_iCountMAX;
    protected int m_iChargeTime;

    public TM_ResourceData()
    {

    }

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);


        m_eKind = (TM_ResourceKind)TM_JSONCtrl.GetBYTE(vNode, "btKind", 0);
        // Type is read as an int while kind is a byte; resource types used below reach 303 and
        // beyond, which a byte could not hold.
        m_eType = (TM_ResourceType)TM_JSONCtrl.GetINT(vNode, "iType", 0);

        m_strNameKey = TM_JSONCtrl.Get(vNode, "strNameKey");
        m_strIconKey = TM_JSONCtrl.Get(vNode, "strIconKey");

        m_iCountMAX = TM_JSONCtrl.GetINT(vNode,"iCountMAX", 0);
        m_iChargeTime = TM_JSONCtrl.GetINT(vNode, "iChargeTime", 0);

    }

    static public TM_ResourceData GetData(TM_ResourceType eType)
    {
        // Each call fetches the chart again and walks its values in dictionary order, so cost
        // grows with row count. The foreach casts every entry to TM_ResourceData, so the Resource
        // chart must hold only that type. When types repeat, the first row met wins.
        TM_ChartDB chart = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>(TM_ChartType.Resource); 
        Dictionary<int, TM_ChartData> dataList = chart.GetDIC();

        foreach (TM_ResourceData data in dataList.Values)
        {
            if (data.a_eType == eType) return data;
        }

        return null;


    }

        static public TM_ResourceType GetResourceType(TM_ShopGoodsType eType)
    {
        switch (eType)
        {
            case TM_ShopGoodsType.advpoint:
                return TM_ResourceType.adv_point;
            case TM_ShopGoodsType.supp_boost:
                return TM_ResourceType.suppress_boost;
            case TM_ShopGoodsType.gold_boost:
                return TM_ResourceType.gold_boost;
            case TM_ShopGoodsType.exp_boost:
                return TM_ResourceType.exp_boost;
            case TM_ShopGoodsType.item_boost:
                return TM_ResourceType.item_boost;
            case TM_ShopGoodsType.gold:
                return TM_ResourceType.gold;
            case TM_ShopGoodsType.UpgradeStone_fire:
                return TM_ResourceType.fire_halcon;
            case TM_ShopGoodsType.UpgradeStone_ice:
                return TM_ResourceType.ice_halcon;
            case TM_ShopGoodsType.UpgradeStone_thunder:
                return TM_ResourceType.thunder_halcon;
            case TM_ShopGoodsType.UpgradeStone_poison:
                return TM_ResourceType.poison_halcon;
            case TM_ShopGoodsType.UpgradeStone_dark:
                return TM_ResourceType.dark_halcon;
            case TM_ShopGoodsType.potion:
                return TM_ResourceType.hp_potion;
            case TM_ShopGoodsType.FamePoint:
                return TM_ResourceType.fame;
            case TM_ShopGoodsType.odin:
                return TM_ResourceType.odin;
            default:
                // Any goods type not listed above falls through to count.
                return TM_ResourceType.count;
        }
    }

    static public string GetNameKeyData(TM_ResourceType eType)
    {
        // On a hit GetData runs twice, scanning the chart both times. A miss gives an empty
        // string, not null.
        return (GetData(eType) != null) ? GetData(eType).a_strNameKey : string.Empty; 
    }

    static public string GetIconKeyData(TM_ResourceType eType)
    {
        return  (GetData(eType) != null)  ? GetData(eType).a_strIconKey : string.Empty;
    }

    static public string GetMineralName(TM_MineralType eType)
    {
        // Mineral resource types start at 101; for example, mineral enum value 2 looks up resource
        // type 103.
        return GetNameKeyData((TM_ResourceType)(101 + (int)eType)); 
    }

    static public string GetMineralIcon(TM_MineralType eType)
    {
        return GetIconKeyData((TM_ResourceType)(101 + (int)eType));
    }

    static public string GetBoostName(TM_BoostType eType)
    {
        // Boost resource types start at 201; boost enum value 1 looks up resource type 202.
        return GetNameKeyData((TM_ResourceType)(201 + (int)eType));
    }

    static public string GetBoostIcon(TM_BoostType eType)
    {
        return GetIconKeyData((TM_ResourceType)(201 + (int)eType));
    }

    static public string GetContentsKeyName(TM_KeyType eType)
    {
        // Key resource types start at 303; key enum value 2 looks up resource type 305.
        return GetNameKeyData((TM_ResourceType)(303 + (int)eType));
    }

    static public string GetContentsKeyIcon(TM_KeyType eType)
    {
        return GetIconKeyData((TM_ResourceType)(303 + (int)eType));
    }

    static public List<TM_ResourceData> GetKindData(TM_ResourceKind eKind)
    {
        // A new list is built on every call and returned empty, never null, when no row has the
        // kind. Like GetData, it needs every chart entry to be a TM_ResourceData.
        List<TM_ResourceData> resultList = new List<TM_ResourceData>(); 
        TM_ChartDB chart = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>(TM_ChartType.Resource);
        Dictionary<int, TM_ChartData> dataList = chart.GetDIC();

        foreach (TM_ResourceData data in dataList.Values)
        {
            if (data.a_eKind == eKind)  resultList.Add( data ); 
        }

        return resultList;
    }


    public TM_ResourceKind a_eKind { get { return m_eKind; } }
    public TM_ResourceType a_eType { get { return m_eType; } }
    public string a_strNameKey { get { return m_strNameKey; } }
    public string a_strIconKey { get { return m_strIconKey; } }
    public int a_iCountMAX { get { return m_iCountMAX; } }
    public int a_iChargeTime { get { return m_iChargeTime; } }
}
