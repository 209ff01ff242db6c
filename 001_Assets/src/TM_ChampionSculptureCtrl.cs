/*
 * Shows a ranking champion as a clickable statue and keeps it current. Update counts down
 * m_fRefreshTime, and when it runs out with no refresh pending, DoRefresh reloads the champion.
 * ParseHeader records the champion's number, name and game DB when the number changes and always
 * reloads the timer. Only after such a change, and only while a square UI is current, does
 * DoRefresh request the detail data; ParseRemain turns that into experience, class, guild and
 * gear. ResetChampionSculture then dresses a character with that gear, parents it here and enables
 * the collider that HitTest raycasts, which opens a popup whose callback requests a sculpture
 * buff.
 */
using System;
using System.Collections;

using UnityEngine;

using SimpleJSON;

using M4NetCommon;

[AddComponentMenu("TMComponent/Champion Sculpture Ctrl")]
public class TM_ChampionSculptureCtrl : TM_Component
{
    public enum TM_RankingType { best, burster, saber, blade, count }
    /// <summary>
    /// Character dressed as the statue; assigned only by ResetChampionSculture.
    /// </summary>
    protected TM_CharacterCtrl      m_vChampionCtrl         = null;

    protected TM_TopMenuCtrl        m_vTopMenu              = null;

    protected TM_CameraCtrl         m_vCamera3D             = null;

    /// <summary>
    /// Stays disabled for clicks until ResetChampionSculture enables it, because HitTest returns
    /// false while it is null or disabled.
    /// </summary>
    [SerializeField] protected CapsuleCollider  m_vSculptureCapsuleCollider = null;

    /// <summary>
    /// Game DB number from the last new header; DoRefresh passes it as a decimal string to the
    /// detail load.
    /// </summary>
    protected byte    m_btGameDB = (byte)0;

    /// <summary>
    /// Seconds until the next refresh; it is counted down per frame and reloaded by every
    /// ParseHeader.
    /// </summary>
    protected float   m_fRefreshTime = 0f;

    /// <summary>
    /// Starts at 0, so the first header carrying any other character number counts as a new
    /// champion.
    /// </summary>
    protected long    m_lCharNo = 0L;

    protected long    m_lEXP = 0L;

    protected TM_ClassType m_eClassType = TM_ClassType.None;

    protected TM_GearItem[]        m_vGEARs = null;

    /// <summary>
    /// True only when the last ParseHeader saw a different character number; DoRefresh needs it to
    /// go on to the detail load.
    /// </summary>
    private bool    m_bCanParseRemain = false;

    /// <summary>
    /// Keys read from the header node by ParseHeader.
    /// </summary>
    private const string    m_strGameDBKEY = "GameDB";
    private const string    m_strCharNoKEY = "Char No";
    private const string    m_strRefreshTimeKEY = "Rank Second";

    private const string    m_strNameKEY = "NickName";
    private const string    m_strGuildNameKEY = "Guild Name";

    /// <summary>
    /// Keys read from the first row of "table0" by ParseRemain.
    /// </summary>
    private const string    m_strGuildSymbolKEY = "Guild Symbol";
    private const string    m_strClassIDKEY = "CLASS ID";
    private const string    m_strExpKEY = "EXP";

    /// <summary>
    /// Keys read from each gear row of "table1"; the three option and rate keys pair up by their
    /// number.
    /// </summary>
    private const string    m_strItemIDKEY = "ITEM ID";
    private const string    m_strItemGradeKEY = "ITEM GRADE";
    private const string    m_strItemLevelKEY = "ITEM LEVEL";

    private const string    m_strItemOption1KEY = "OPTION 1";
    private const string    m_strItemOption2KEY = "OPTION 2";
    private const string    m_strItemOption3KEY = "OPTION 3";

    private const string    m_strItemOptionRate1KEY = "OPTION RATE 1";
    private const string    m_strItemOptionRate2KEY = "OPTION RATE 2";
    private const string    m_strItemOptionRate3KEY = "OPTION RATE 3";

    /// <summary>
    /// Starts true, so no refresh begins until ResetChampionSculture or a DoRefresh that skips the
    /// detail load clears it.
    /// </summary>
    private bool            m_bRefreshFlag = true;

    protected bool          m_bUseChampion = true;

    /// <summary>
    /// -1 is also the fallback ParseRemain uses when the guild symbol key is absent.
    /// </summary>
    protected int           m_iGuildSymbol = -1;
    protected string        m_strName = string.Empty;
    protected string        m_strGuildName = string.Empty;

    public TM_ChampionSculptureCtrl()
    {
    }

    /// <summary>
    /// Only stores the references and the use flag; it starts no load and touches no timer.
    /// </summary>
    public void ResetSculpture(TM_CameraCtrl vCamera, TM_TopMenuCtrl vTopMenu, bool bUse = true)
    {
        m_vCamera3D = vCamera;
        m_vTopMenu = vTopMenu;

        m_bUseChampion = bUse;
    }

    protected override void Update()
    {
        base.Update();

        // Runs the countdown every frame after the base update.
        UpdateRefreshTime();
    }

    /// <summary>
    /// Returns the popup's own result when the ray hits this collider, and false otherwise.
    /// </summary>
    public bool HitTest(Ray ray)
    {
        if (null == m_vSculptureCapsuleCollider || false == m_vSculptureCapsuleCollider.enabled)
            return false;

        RaycastHit hitInfo;
        // Tests only this collider, with no distance limit.
        if (m_vSculptureCapsuleCollider.Raycast(ray, out hitInfo, float.PositiveInfinity))
            return TM_UIBase.a_vCurrentUI.OnOpenSculptureExplanCTRL(CreateEventDelegate(this, "TryCallAPI"));

        return false;
    }

    /// <summary>
    /// Referenced by name through the event delegate built in HitTest, so the popup can start the
    /// coroutine.
    /// </summary>
    private void TryCallAPI()
    {
        StartCoroutine(DoCallAPI());
    }

    /// <summary>
    /// Requests the buff for shop item 400001 and waits for it; the save is sent only if that shop
    /// entry exists.
    /// </summary>
    private IEnumerator DoCallAPI()
    {
        yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SCULPTURE_BUFF(400001));

        TM_ShopData vShopData = TM_ShopMGR.a_inst.GetShopData(400001);
        // The reset time is multiplied by 60, so a reset time of 30 is sent as 1800.
        if (null != vShopData)
            yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SAVE_BUFF(TM_BuffState.Entry, TM_BuffType.DamageUp, vShopData.a_iResetTime * 60));
    }

    #region Update Champion
    /// <summary>
    /// Below or at zero the timer stops counting and a refresh starts only when none is pending;
    /// DoRefresh sets the flag at once, so each expiry starts one coroutine. Example: 0.01 minus a
    /// 0.016 frame gives -0.006, and the next frame triggers.
    /// </summary>
    protected void UpdateRefreshTime()
    {
        if (m_fRefreshTime <= 0f)
        {
            if (false == m_bRefreshFlag)
                StartCoroutine(DoRefresh());

            return;
        }

        m_fRefreshTime -= Time.deltaTime;
    }

    protected IEnumerator DoRefresh()
    {
        // Set before the first yield so UpdateRefreshTime cannot start a second refresh while this
        // one waits.
        m_bRefreshFlag = true;

        yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_ARENA_CHAMPION());

        TM_SquareUI vUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
        // When the detail load runs, the flag stays true and only ResetChampionSculture clears it;
        // otherwise it is cleared here, so the next expiry refreshes again.
        if(null != vUI && true == m_bCanParseRemain)
            yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_ARENA_CHAMPION_INFO(m_btGameDB.ToString(), m_lCharNo, CreateEventDelegate(vUI, "ResetChampionSculpture")));
        else
            m_bRefreshFlag = false;
    }

    /// <summary>
    /// Returns false only for a null node. An unchanged character number keeps name and game DB and
    /// only reloads the timer. Example: stored 0, header 1234 gives a change, and 1234 is stored.
    /// </summary>
    public bool ParseHeader(JSONNode vDATA)
    {
        if (null == vDATA)
            return false;

        // Cleared first so a stale true from an earlier header cannot carry over.
        m_bCanParseRemain = false;

        long lCharNo = TM_JSONCtrl.GetLONG(vDATA, m_strCharNoKEY);

        m_bCanParseRemain = (m_lCharNo != lCharNo) ? true : false;
        if (m_bCanParseRemain == true)
        {
            m_lCharNo = lCharNo;

            m_strName = TM_JSONCtrl.Get(vDATA, m_strNameKEY);

            // GameDB Number
            m_btGameDB = TM_JSONCtrl.GetBYTE(vDATA, m_strGameDBKEY);

        }

        // 리플레시 시간 갱신
        m_fRefreshTime = TM_JSONCtrl.GetINT(vDATA, m_strRefreshTimeKEY);

        return true;
    }

    /// <summary>
    /// Returns false when either table is empty. Player fields from "table0" are already written
    /// when "table1" then turns out empty, so the old gear array survives that case.
    /// </summary>
    public bool ParseRemain(JSONNode vDATA)
    {
        if (null == vDATA)
            return false;

        // table0
        JSONNode table0 = vDATA["table0"][0];
        // Only the first row of "table0" is read.
        if (null == table0 || 0 >= table0.Count)
            return false;

        // 플레이어 경험치 
        m_lEXP = TM_JSONCtrl.GetLONG(table0, m_strExpKEY);

        // 클래스
        m_eClassType = (TM_ClassType)TM_JSONCtrl.GetBYTE(table0, m_strClassIDKEY);

        // guild
        m_strGuildName = TM_JSONCtrl.Get(table0, m_strGuildNameKEY);

        // guild symbol number
        m_iGuildSymbol = TM_JSONCtrl.GetINT(table0, m_strGuildSymbolKEY, -1);

        JSONNode table1 = vDATA["table1"];
        if (null == table1 || 0 >= table1.Count)
            return false;

        // Replaces the previous gear with one slot per row; slots whose item cannot be created
        // stay null.
        m_vGEARs = new TM_GearItem[table1.Count];

        for(int i = 0; i < table1.Count; i++)
        {
            // ITEM ID
            int iID = TM_JSONCtrl.GetINT(table1[i], m_strItemIDKEY);

            // 아이템 등급
            byte btGrade = TM_JSONCtrl.GetBYTE(table1[i], m_strItemGradeKEY);

            // 아이템 강화 
            byte btLevel = TM_JSONCtrl.GetBYTE(table1[i], m_strItemLevelKEY);

            // 아이템 옵션 ID
            int[] iOptionIDs = new int[3];
            iOptionIDs[0] = TM_JSONCtrl.GetINT(table1[i], m_strItemOption1KEY);
            iOptionIDs[1] = TM_JSONCtrl.GetINT(table1[i], m_strItemOption2KEY);
            iOptionIDs[2] = TM_JSONCtrl.GetINT(table1[i], m_strItemOption3KEY);

            // 아이템 옵션 확률 값
            float[] fRates = new float[3];
            fRates[0] = TM_JSONCtrl.GetFLOAT(table1[i], m_strItemOptionRate1KEY);
            fRates[1] = TM_JSONCtrl.GetFLOAT(table1[i], m_strItemOptionRate2KEY);
            fRates[2] = TM_JSONCtrl.GetFLOAT(table1[i], m_strItemOptionRate3KEY);

            // Looks up the item chart entry for the row's item ID; its result is handed straight
            // to CreateItem.
            TM_ItemData vItemData = TM_GlobalChartMGR.a_inst.GetData <TM_ItemData>(TM_ChartType.Item, iID);

            m_vGEARs[i] = TM_ItemBase.CreateItem<TM_GearItem>(vItemData);
            if (null == m_vGEARs[i])
                continue;
            m_vGEARs[i].a_eGrade = (TM_ItemGradeType)btGrade;

            m_vGEARs[i].a_iUpgrade = btLevel;

            // An option is skipped when its ID has no chart entry or the copy fails, so a gear can
            // end up with fewer than three options.
            for (int j = 0; j < iOptionIDs.Length; j++)
            {
                TM_ItemOptionData vOpt = TM_GlobalChartMGR.a_inst.GetOption(iOptionIDs[j]);
                if (null == vOpt)
                    continue;

                TM_ItemOptionBase vItemOpt = TM_ItemOptionBase.CopyOption<TM_ItemOptionBase>(vOpt, m_vGEARs[i].a_vItemData, fRates[j]);
                if (null == vItemOpt)
                    continue;

                // Only the first option for each stat type is kept; a later option on the same
                // stat is dropped.
                if (false == m_vGEARs[i].a_dicItemOptions.ContainsKey(vOpt.a_eStatType))
                {
                    m_vGEARs[i].a_dicItemOptions.Add(vOpt.a_eStatType, vItemOpt);
                }
            }

            // 아이템 세팅이 완료되었습니다.
            // 아이템을 적용시킵니다.
            m_vGEARs[i].UpdateSTATs();
        }

        return true;
    }

    /// <summary>
    /// Needs the gear from ParseRemain. It clears the refresh flag so the countdown can trigger
    /// again, and applies each gear's mesh, the scale and a buff gauge to the given character.
    /// </summary>
    public void ResetChampionSculture(TM_CharacterCtrl vCharCTRL, TM_CharacterDB vCharDB, float fScale, float fDockingPOS = 0f)
    {
        if (null == vCharCTRL)
            return;

        m_bRefreshFlag = false;

        m_vChampionCtrl = vCharCTRL;
        m_vChampionCtrl.a_iHP = 1;

        m_vSculptureCapsuleCollider.enabled = true;

        // Passing false keeps the character's local transform, so it takes its place relative to
        // the statue.
        m_vChampionCtrl.transform.SetParent(gameObject.transform, false);

        // Equip item
        foreach (TM_GearItem vObj in m_vGEARs)
        {
            // Skips the null slots ParseRemain leaves for items it could not create.
            if (null == vObj)
                continue;

            m_vChampionCtrl.ResetMeshPart((byte)vObj.a_vItemData.a_eMeshPartID, vObj.a_vItemData.a_strMeshPack, null);
        }

        TM_MaterialCtrl[] vMaterialCtrl = vCharCTRL.GetComponentsInChildren<TM_MaterialCtrl>();
        foreach (TM_MaterialCtrl vObj in vMaterialCtrl)
        {
            if (null != vObj)
            {
                // Each material controller is reset to index 0 and then backed up.
                vObj.ResetMaterials(0);
                vObj.Backup();
            }
        }

        m_vChampionCtrl.ResetSCALE(fScale);

        // DynamicGauge를 생생합니다.
        // 생생하는 이유는 버프를 표시하기 위해서 입니다.
        if (null == m_vChampionCtrl.a_vDynamicGaugeCtrl)
        {
            // The gauge is created once; its bar and symbol are hidden, and it shows the nickname
            // with the localized sculpture title in the guild slot.
            TM_DynamicGaugeCtrl vDynamicGAUGECtrl = m_vChampionCtrl.CreateDynamicGaugeCtrl(TM_RelationType.alliance, TM_UnitType.Char);

            if (vDynamicGAUGECtrl)
            {
                vDynamicGAUGECtrl.a_vActiveGauge = false;
                vDynamicGAUGECtrl.a_vActiveSymbol = false;
                vDynamicGAUGECtrl.a_fDockingPos = fDockingPOS;

                vDynamicGAUGECtrl.a_strNickname = m_strName;
                vDynamicGAUGECtrl.ResetGuildInfo(Localization.Get("text_key_ui_sculpture_title"), m_iGuildSymbol, true);
            }
        }
    }
    #endregion Update Champion

    # region Properties
    public bool UseChampionCtrl { get { return m_bUseChampion; } }
    /// <summary>
    /// Write-only; it toggles whether HitTest can report hits.
    /// </summary>
    public bool a_bSculptureColliderEnable { set { m_vSculptureCapsuleCollider.enabled = value; } }
    public byte a_btGameDB { get { return m_btGameDB; } }
    public int a_iGuildSymbol { get { return m_iGuildSymbol; } }
    public float a_fRefreshTime { get { return m_fRefreshTime; } }
    public long a_lCharNo { get { return m_lCharNo; } }
    public long a_lEXP { get { return m_lEXP; } }
    public string a_strName { get { return m_strName; } }
    public string a_strGuildName { get { return m_strGuildName; } }    
    public TM_ClassType a_eClassType { get { return m_eClassType; } }
    public TM_GearItem[] a_vGEARs { get { return m_vGEARs; } }
    /// <summary>
    /// True after a header with a new character number, until the next ParseHeader.
    /// </summary>
    public bool canParseRemain { get { return m_bCanParseRemain; } }
    #endregion Properties
}
