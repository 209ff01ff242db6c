/*
 * Runs the daily dungeon entry screen. It reads the server date to show the weekday, collects the
 * daily stages and daily-dungeon shop entries, and keeps one selection of difficulty, element and
 * reward multiplier in step across labels, sprites and costs. Init runs a fixed chain: pick the
 * difficulty and today's stage, then fill boss info, reward, entry cost and grade labels. Each
 * later change of difficulty, element or multiplier reruns part of that chain, and does nothing if
 * the value is already selected. OnClick_InsertDungeon checks the prerequisite stage and
 * resources, asks for confirmation, and starts the stage through the account API, whose callback
 * loads the scene.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("TMComponent/DayDungeon Ctrl")]
public class TM_DayDungeonCtrl : TM_SimpleComp
{
    /// <summary>
    /// Message box opened by this screen; while it is set, OnClickExit closes only the box and
    /// keeps the screen open.
    /// </summary>
    protected GameObject m_vRequestMsgUI = null;
    /// <summary>
    /// Callback run by OnClickExit just before the screen hides itself.
    /// </summary>
    protected EventDelegate m_vCloseFunc = null;

    /// <summary>
    /// Index into m_vDayOfWeekKey taken from System.DayOfWeek, so 0 is Sunday and 6 is Saturday.
    /// </summary>
    int m_iCurrentDayOfWeek = 0;

    TM_Difficulty m_eCurrentSelectStageLevel = 0;

    /// <summary>
    /// Element index 0 to 4 in the order fire, ice, thunder, poison, dark, as set by
    /// UpdateInterface; CalcurateStageID matches it against a stage's mission number plus one.
    /// </summary>
    int m_iCurrentSelectElement = 0;

    /// <summary>
    /// Page of the boss explanation being shown; reset to 0 whenever the element changes.
    /// </summary>
    int m_iCurrentSelectExplainBoss = 0;

    /// <summary>
    /// Odin price of the chosen multiplier at the chosen difficulty, without the reward's own
    /// price; 0 when a daily key pays for entry.
    /// </summary>
    int m_iNeedOdinCount = 0;

    /// <summary>
    /// Stage ID sent to the server and to the scene loader; CalcurateStageID sets it separately
    /// from m_vCurrentStage.
    /// </summary>
    int m_iCurrentStageID = 0;

    /// <summary>
    /// Stage matched by difficulty and reward type; UpdateInfo, the grade methods and the stage
    /// start all read it, so GetStageList must run before them.
    /// </summary>
    TM_StageData m_vCurrentStage = null;

    /// <summary>
    /// Shop entry for the current reward; its price is added to the multiplier cost.
    /// </summary>
    TM_ShopData m_vCurrentReward = null;

    protected string[][] m_vExplainKEYs = null;

    protected const string m_strInfoKEY = "text_key_url_daily_explanation_global";

    /// <summary>
    /// Ordered Sunday first so that a cast DayOfWeek value indexes it directly.
    /// </summary>
    string[] m_vDayOfWeekKey =
    {
        "text_key_Sunday",
        "text_key_Monday",
        "text_key_Tuesday",
        "text_key_Wednesday",
        "text_key_Thursday",
        "text_key_Friday",
        "text_key_Saturday"
    };

    [SerializeField]
    protected UILabel m_vMyGradeLabel = null;

    [SerializeField]
    protected UILabel m_vCurrentGradeLabel = null;

    [SerializeField]
    protected UILabel m_vCurrentDayOfWeekLabel = null;

    /// <summary>
    /// Count stands for no element when the stage ID is not in GetElement's table.
    /// </summary>
    TM_ElementType m_eElement = TM_ElementType.Count;

    /// <summary>
    /// Element of the first stage shown; stays -1 until the first UpdateInterface call sets it.
    /// Only this element at multiplier 1 can be entered with a daily key.
    /// </summary>
    int m_iCurrentOriginElement = -1;

    int m_iCurrentSelectMagnification = 1;

    [SerializeField]
    protected UILabel m_vSelectBossNameLabel = null;

    [SerializeField]
    protected UILabel m_vSelectBossExplainLabel = null;

    /// <summary>
    /// The five explanation key arrays are put in fire, ice, thunder, poison, dark order and
    /// indexed by (int)m_eElement, so the order must match TM_ElementType.
    /// </summary>
    [SerializeField]
    protected string[] m_strFireBossExplainKEYs = null;

    [SerializeField]
    protected string[] m_strIceBossExplainKEYs = null;

    [SerializeField]
    protected string[] m_strThunderBossExplainKEYs = null;

    [SerializeField]
    protected string[] m_strPoisonBossExplainKEYs = null;

    [SerializeField]
    protected string[] m_strDarkBossExplainKEYs = null;

    [SerializeField]
    protected GameObject m_vNextButton = null;

    [SerializeField]
    protected GameObject m_vInsertButton = null;

    [SerializeField]
    protected UISprite m_vBossSprite = null;

    [SerializeField]
    protected GameObject m_vWeekendButtonSet = null;

    [SerializeField]
    protected UILabel m_vSelectElementLabel = null;

    [SerializeField]
    protected UILabel m_vSelectMagnificationLabel = null;

    [SerializeField]
    protected GameObject m_vSelectElementPopup = null;

    [SerializeField]
    protected GameObject m_vSelectMagnification_Popup = null;

    /// <summary>
    /// Enable and disable objects are indexed by the TM_Difficulty value, so both arrays need one
    /// entry per difficulty in the same order.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vSelectStageLevelEnable = null;

    [SerializeField]
    protected GameObject[] m_vSelectStageLevelDisable = null;

    List<TM_ShopBase> m_vRewardData = new List<TM_ShopBase>();

    List<TM_StageData> m_vStageList = new List<TM_StageData>();

    [SerializeField]
    protected UISprite m_vRewardItemSprite = null;

    [SerializeField]
    protected UILabel m_vRewardItemLabel = null;

    [SerializeField]
    protected UILabel m_vRewardMagnificationLabel = null;

    [SerializeField]
    protected UILabel m_vInsertCostLabel = null;

    [SerializeField]
    protected GameObject m_vInsertOdin = null;

    [SerializeField]
    protected GameObject m_vInsertKey = null;

    /// <summary>
    /// Per-multiplier price labels, filled by SelectMagnification_Button.
    /// </summary>
    [SerializeField]
    protected UILabel[] m_vRateOdinCount = null;

    /// <summary>
    /// Per-element price labels, odin icons and key icons, all filled by SelectElement_Button at
    /// one shared index.
    /// </summary>
    [SerializeField]
    protected UILabel[] m_vElementOdinCount = null;

    [SerializeField]
    protected GameObject[] m_vElementOdinSprite = null;

    [SerializeField]
    protected GameObject[] m_vElementKeySprite = null;

    [SerializeField]
    protected TM_HottimeCtrl m_vHottimeCtrl = null;

    /// <summary>
    /// The call order matters. The difficulty must be set and the stage list built before
    /// GetStageDB can pick m_vCurrentStage. UpdateInfo must run before UpdateBossExplain, because
    /// it is the call that sets the element (m_eElement). UpdateReward must come before
    /// UpdateInsertCost, which reads m_vCurrentReward.
    /// </summary>
    public void Init(EventDelegate vCloseFunc)
    {
        m_iCurrentSelectExplainBoss = 0;

        // Turns the current UI camera back on so this screen receives input.
        TM_UIBase.a_vCurrentUI.a_vUICamera.enabled = true;

        m_vCloseFunc = vCloseFunc;

        // A new session starts on the first explanation page, so Next is shown again.
        if (m_vNextButton)
        {
            m_vNextButton.SetActive(true);
        }

        CalculateDay();

        CheckDefaultStageLevel();

        UpdateCurrentMagnification(1);

        InitStage();

        GetStageDB();

        UpdateInfo();

        UpdateReward();

        UpdateBossExplain();

        UpdateInsertCost();

        StageGradeSetting();

        MyPlayerGradeSetting();

        ResetEvent();
        TM_TutorialMGR.a_inst.ChoiceTutorial(TM_TutorialTYPE.Prepare_Daily);

        // The info URL opens automatically once, and the saved flag stops it from opening on later
        // visits.
        if (!TM_ResMGR.a_inst.a_CheckDailyExplanation)
        {
            TM_UIBase.a_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY));
            TM_ResMGR.a_inst.a_CheckDailyExplanation = true;
            TM_ResMGR.a_inst.SaveCheckExplanation(TM_ExplanatinTYPE.Daily);
        }
    }

    public void CalculateDay()
    {
        // Uses server time, so the weekday does not depend on the device clock.
        System.DateTime vNowDate = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
        System.DayOfWeek vDayOfWeek = vNowDate.DayOfWeek;
        m_iCurrentDayOfWeek = (int)vDayOfWeek;

        // If the weekday key exists, a UILocalize component is attached or reused on the label.
        // Otherwise the key is passed to ResetFormatKEY instead.
        if (Localization.Exists(m_vDayOfWeekKey[m_iCurrentDayOfWeek]))
        {
            UILocalize vLocalization = m_vCurrentDayOfWeekLabel.gameObject.GetComponent<UILocalize>();
            if (vLocalization == null)
                vLocalization = m_vCurrentDayOfWeekLabel.gameObject.AddComponent<UILocalize>();
            ResetLocalizeKEY(vLocalization, m_vDayOfWeekKey[m_iCurrentDayOfWeek]);
        }
        else
        {
            ResetFormatKEY(m_vCurrentDayOfWeekLabel, m_vDayOfWeekKey[m_iCurrentDayOfWeek]);
        }
    }

    /// <summary>
    /// Starts at easy. A later check replaces an earlier one, so the last stage whose result is
    /// below Good decides. For example, if both listed stages are below Good the result is hard; if
    /// only the first is, it is normal. Without character data it returns before anything is
    /// selected.
    /// </summary>
    public void CheckDefaultStageLevel()
    {
        TM_Difficulty eDefault = TM_Difficulty.easy;
        TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vCharacterDB == null)
        {
            return;
        }

        // The two stage IDs are fixed values compared against the player's saved results.
        int iNormalStageGlobalID = 21200;

        TM_StageDB vNormalStageDB = vCharacterDB.GetStageDB(iNormalStageGlobalID);
        if (vNormalStageDB.a_eResult < TM_StageResult.Good)
        {
            eDefault = TM_Difficulty.normal;
        }

        int iDifficultStageGlobalID = 41200;

        vNormalStageDB = vCharacterDB.GetStageDB(iDifficultStageGlobalID);
        if (vNormalStageDB.a_eResult < TM_StageResult.Good)
        {
            eDefault = TM_Difficulty.hard;
        }

        SelectStageLevel(eDefault);
    }

    /// <summary>
    /// Rebuilds the stage list from the stage chart, keeping only daily stages. If the chart is
    /// missing it returns before clearing, so the previous list stays.
    /// </summary>
    public void InitStage()
    {
        TM_ChartDB vChart = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>(TM_ChartType.Stage);
        if (vChart == null)
        {
            return;
        }

        Dictionary<int, TM_ChartData> vDataList = vChart.GetDIC();
        m_vStageList.Clear();

        foreach (TM_StageData vData in vDataList.Values)
        {
            if (vData.a_eType != TM_StageType.daily)
            {
                continue;
            }

            m_vStageList.Add(vData);
        }

        // The reward list is replaced only when the shop has a daily dungeon tab; otherwise the
        // earlier list, empty at first, stays.
        if (TM_ShopMGR.a_inst.a_dicShop.ContainsKey(TM_ShopTabType.daily_dungeon))
        {
            m_vRewardData = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.daily_dungeon];
        }
    }

    /// <summary>
    /// Today's reward type, taken from the character data, decides which element's stage is picked
    /// first.
    /// </summary>
    public void GetStageDB()
    {
        TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vCharacterDB == null)
        {
            return;
        }

        TM_ShopGoodsType eType = vCharacterDB.GetTodayReward();
        GetStageList(eType);
    }

    /// <summary>
    /// Takes the first daily stage whose difficulty matches the current selection and whose reward
    /// ID equals the goods type. If none matches, m_vCurrentStage is left as it was. The element is
    /// then recomputed from the chosen stage.
    /// </summary>
    void GetStageList(TM_ShopGoodsType eType)
    {
        for (int i = 0; i < m_vStageList.Count; ++i)
        {
            if (m_vStageList[i].a_eDifficulty != m_eCurrentSelectStageLevel)
            {
                continue;
            }

            if (m_vStageList[i].a_iAddRewardID != (int)eType)
            {
                continue;
            }

            m_vCurrentStage = m_vStageList[i];
            break;
        }

        m_eElement = GetElement();
    }

    /// <summary>
    /// Maps the stage's reward type to boss name, element name, element index and boss sprite. The
    /// index passed here becomes m_iCurrentSelectElement, and on the first call also
    /// m_iCurrentOriginElement. A reward type outside the five cases changes nothing.
    /// </summary>
    public void UpdateInfo()
    {
        switch ((TM_ShopGoodsType)m_vCurrentStage.a_iAddRewardID)
        {
            case TM_ShopGoodsType.UpgradeStone_fire:
                UpdateInterface("text_key_stage_fire_king",
                                "text_key_element_fire", 0);
                m_vBossSprite.spriteName = "mission_icon_9-5";
                break;
            case TM_ShopGoodsType.UpgradeStone_ice:
                UpdateInterface("text_key_stage_ice_king",
                                "text_key_element_ice", 1);
                m_vBossSprite.spriteName = "mission_icon_9-6";
                break;
            case TM_ShopGoodsType.UpgradeStone_thunder:
                UpdateInterface("text_key_stage_thunder_king",
                                "text_key_element_thunder", 2);
                m_vBossSprite.spriteName = "mission_icon_9-2";
                break;
            case TM_ShopGoodsType.UpgradeStone_poison:
                UpdateInterface("text_key_stage_poison_king",
                                "text_key_element_poison", 3);
                m_vBossSprite.spriteName = "mission_icon_9-3";
                break;
            case TM_ShopGoodsType.UpgradeStone_dark:
                UpdateInterface("text_key_stage_dark_king",
                                "text_key_element_dark", 4);
                m_vBossSprite.spriteName = "mission_icon_9-4";
                break;
        }
    }

    /// <summary>
    /// Each element has three fixed stage IDs; any other ID gives Count.
    /// </summary>
    TM_ElementType GetElement()
    {
        switch (m_vCurrentStage.a_iID)
        {
            case 3010100:
            case 3010101:
            case 3010102:
                return TM_ElementType.Fire;

            case 3010200:
            case 3010201:
            case 3010202:
                return TM_ElementType.Ice;

            case 3010300:
            case 3010301:
            case 3010302:
                return TM_ElementType.Thunder;

            case 3010400:
            case 3010401:
            case 3010402:
                return TM_ElementType.Poison;

            case 3010500:
            case 3010501:
            case 3010502:
                return TM_ElementType.Dark;
        }

        return TM_ElementType.Count;
    }

    /// <summary>
    /// Shows the current explanation page for the current element and shows the Next button again.
    /// </summary>
    public void UpdateBossExplain()
    {
        string[][] vExpainLists =
        {
            m_strFireBossExplainKEYs,
            m_strIceBossExplainKEYs,
            m_strThunderBossExplainKEYs,
            m_strPoisonBossExplainKEYs,
            m_strDarkBossExplainKEYs
        };

        ResetFormatKEY(m_vSelectBossExplainLabel, "text_key_ui_format_val", Localization.Get(vExpainLists[(int)m_eElement][m_iCurrentSelectExplainBoss]));

        m_vNextButton.SetActive(true);
    }

    /// <summary>
    /// Picks the shop entry that matches the stage's reward type, the selected difficulty and an
    /// odin price. The loop does not stop, so the last matching entry wins. The shown min–max count
    /// is scaled by the multiplier. For example, a count of 2–5 at multiplier 3 shows 6–15, and a
    /// count of 4–4 uses the single-count format.
    /// </summary>
    void UpdateReward()
    {
        TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vCharacterDB == null)
        {
            return;
        }

        for (int i = 0; i < m_vRewardData.Count; ++i)
        {
            if (m_vRewardData[i] == null)
            {
                continue;
            }

            if (m_vRewardData[i].a_vShopData.a_eGoodsType != (TM_ShopGoodsType)m_vCurrentStage.a_iAddRewardID)
            {
                continue;
            }

            if (m_vRewardData[i].a_vShopData.a_btDifficult != (byte)m_eCurrentSelectStageLevel)
            {
                continue;
            }

            if (m_vRewardData[i].a_vShopData.a_ePriceType != TM_ShopPriceType.odin)
            {
                continue;
            }

            m_vCurrentReward = m_vRewardData[i].a_vShopData;
        }

        ResetFormatKEY(m_vRewardItemLabel, m_vCurrentReward.a_strName);

        int iRewardMin = m_vCurrentReward.a_iCountMIN * m_iCurrentSelectMagnification;
        int iRewardMax = m_vCurrentReward.a_iCountMAX * m_iCurrentSelectMagnification;
        if (iRewardMin == iRewardMax)
        {
            ResetFormatKEY(m_vRewardMagnificationLabel, "text_key_format_count", iRewardMin);
        }
        else
        {
            ResetFormatKEY(m_vRewardMagnificationLabel, "text_key_ui_format_min_max", iRewardMin, iRewardMax);
        }

        m_vRewardItemSprite.spriteName = m_vCurrentReward.a_strIcon;
    }

    public void UpdateInsertCost()
    {
        TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vCharacterDB == null)
        {
            return;
        }

        // A key pays for entry only when one is held, the multiplier is 1 and the element is
        // unchanged from the one first shown. In that case the label shows 1 key and the key icon
        // replaces the odin icon.
        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.daily_key) > 0 &&
            m_iCurrentSelectMagnification == 1 && m_iCurrentOriginElement == m_iCurrentSelectElement)
        {
            m_iNeedOdinCount = 0;
            ResetFormatKEY(m_vInsertCostLabel, "text_key_ui_format_magnification_val", 1);
            UpdateInsertCost(false);
        }
        else
        {
            // Finds the odin price for the selected difficulty and multiplier. If no entry
            // matches, m_iNeedOdinCount keeps its previous value.
            for (int i = 0; i < TM_ShopMGR.a_inst.a_vDayliShopData.Count; ++i)
            {
                if (TM_ShopMGR.a_inst.a_vDayliShopData[i].a_btDifficulty != (byte)m_eCurrentSelectStageLevel)
                {
                    continue;
                }

                if (TM_ShopMGR.a_inst.a_vDayliShopData[i].a_iRate != m_iCurrentSelectMagnification)
                {
                    continue;
                }

                m_iNeedOdinCount = TM_ShopMGR.a_inst.a_vDayliShopData[i].a_iPrice;
                break;
            }

            // The odin total is the multiplier price plus the reward's own price. For example, 30
            // plus 20 shows 50.
            int iTotalCount = m_iNeedOdinCount + m_vCurrentReward.a_iPriceValue;
            ResetFormatKEY(m_vInsertCostLabel, "text_key_ui_format_magnification_val", iTotalCount);

            UpdateInsertCost(true);
        }

        // Runs on every cost update, so the stage ID and the player grade follow each change of
        // difficulty or element.
        CalcurateStageID();
    }

    void UpdateInterface(string strKey1, string strKey2, int iSelect)
    {
        ResetFormatKEY(m_vSelectBossNameLabel, strKey1);
        ResetFormatKEY(m_vSelectElementLabel, strKey2);
        m_iCurrentSelectElement = iSelect;

        // -1 means not set yet, so only the first call records the starting element.
        if (m_iCurrentOriginElement == -1)
        {
            m_iCurrentOriginElement = iSelect;
        }
    }

    /// <summary>
    /// true shows the odin cost icon and false shows the key icon; exactly one of the two is
    /// active.
    /// </summary>
    void UpdateInsertCost(bool bActive)
    {
        m_vInsertOdin.SetActive(bActive);
        m_vInsertKey.SetActive(!bActive);
    }

    public void SelectStageLevel_Easy()
    {
        UpdateStageLevel(TM_Difficulty.easy);
    }

    public void SelectStageLevel_Normal()
    {
        UpdateStageLevel(TM_Difficulty.normal);
    }

    public void SelectStageLevel_Difficult()
    {
        UpdateStageLevel(TM_Difficulty.hard);
    }

    /// <summary>
    /// Does nothing if the difficulty is already selected. Otherwise it keeps the current reward
    /// type, which stands for the element, and looks up that element's stage at the new difficulty
    /// before refreshing the dependent labels.
    /// </summary>
    void UpdateStageLevel(TM_Difficulty eType)
    {
        if (m_eCurrentSelectStageLevel == eType)
        {
            return;
        }

        SelectStageLevel(eType);

        GetStageList((TM_ShopGoodsType)m_vCurrentStage.a_iAddRewardID);

        UpdateInfo();

        UpdateReward();

        UpdateInsertCost();

        StageGradeSetting();
    }

    /// <summary>
    /// Turns on the highlighted object for the chosen difficulty and the plain object for every
    /// other one, then records the choice.
    /// </summary>
    public void SelectStageLevel(TM_Difficulty eSelect)
    {
        for (int i = 0; i < m_vSelectStageLevelEnable.Length; ++i)
        {
            if (i == (int)eSelect)
            {
                m_vSelectStageLevelEnable[i].SetActive(true);
                m_vSelectStageLevelDisable[i].SetActive(false);
            }
            else
            {
                m_vSelectStageLevelEnable[i].SetActive(false);
                m_vSelectStageLevelDisable[i].SetActive(true);
            }
        }

        m_eCurrentSelectStageLevel = eSelect;
    }

    /// <summary>
    /// Pressing exit while a message box is open closes only the box; a second press closes the
    /// screen.
    /// </summary>
    public void OnClickExit()
    {
        if (m_vRequestMsgUI)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(m_vRequestMsgUI);
            m_vRequestMsgUI = null;	
        }
        else
        {
            if (m_vCloseFunc != null)
            {
                m_vCloseFunc.Execute();
            }

            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills one popup slot per odin-priced reward entry at the current difficulty, in list order.
    /// The entry for the starting element at multiplier 1 shows a cost of one key; the others show
    /// their odin price. The match adds the element index to UpgradeStone_fire, which assumes the
    /// five goods types are consecutive in element order.
    /// </summary>
    public void SelectElement_Button()
    {
        m_vSelectElementPopup.SetActive(true);
        int iOdin = 0;

        for (int i = 0; i < m_vRewardData.Count; ++i)
        {
            if (m_vRewardData[i] == null)
            {
                continue;
            }

            if (m_vRewardData[i].a_vShopData.a_btDifficult != (byte)m_eCurrentSelectStageLevel)
            {
                continue;
            }

            if (m_vRewardData[i].a_vShopData.a_ePriceType != TM_ShopPriceType.odin)
            {
                continue;
            }

            if (m_iCurrentSelectMagnification == 1 && 
                m_iCurrentOriginElement + (int)TM_ShopGoodsType.UpgradeStone_fire == (int)m_vRewardData[i].a_vShopData.a_eGoodsType)
            {
                m_vElementOdinSprite[iOdin].SetActive(false);
                m_vElementKeySprite[iOdin].SetActive(true);
                ResetFormatKEY(m_vElementOdinCount[iOdin], "text_key_ui_format_magnification_val", 1);
            }
            else
            {
                m_vElementOdinSprite[iOdin].SetActive(true);
                m_vElementKeySprite[iOdin].SetActive(false);
                ResetFormatKEY(m_vElementOdinCount[iOdin], "text_key_ui_format_magnification_val", m_vRewardData[i].a_vShopData.a_iPriceValue);
            }

            ++iOdin;
        }
    }

    public void SelectElement_Fire()
    {
        UpdateElement("text_key_element_fire", TM_ElementType.Fire);
    }

    public void SelectElement_Ice()
    {
        UpdateElement("text_key_element_ice", TM_ElementType.Ice);
    }

    public void SelectElement_Thunder()
    {
        UpdateElement("text_key_element_thunder", TM_ElementType.Thunder);
    }

    public void SelectElement_Poison()
    {
        UpdateElement("text_key_element_poison", TM_ElementType.Poison);
    }

    public void SelectElement_Dark()
    {
        UpdateElement("text_key_element_dark", TM_ElementType.Dark);
    }

    /// <summary>
    /// Reselecting the current element does nothing. The element is converted to its upgrade-stone
    /// goods type, which GetStageList uses to find that element's stage at the current difficulty.
    /// The explanation restarts at page 0.
    /// </summary>
    void UpdateElement(string strKey, TM_ElementType eType)
    {
        if (m_iCurrentSelectElement == (int)eType)
        {
            return;
        }

        UpdateCurrentElement(strKey, eType);

        TM_ShopGoodsType eGoodsType = TM_ShopGoodsType.count;
        switch (eType)
        {
            case TM_ElementType.Fire:
                eGoodsType = TM_ShopGoodsType.UpgradeStone_fire;
                break;
            case TM_ElementType.Ice:
                eGoodsType = TM_ShopGoodsType.UpgradeStone_ice;
                break;
            case TM_ElementType.Thunder:
                eGoodsType = TM_ShopGoodsType.UpgradeStone_thunder;
                break;
            case TM_ElementType.Poison:
                eGoodsType = TM_ShopGoodsType.UpgradeStone_poison;
                break;
            case TM_ElementType.Dark:
                eGoodsType = TM_ShopGoodsType.UpgradeStone_dark;
                break;
        }

        m_iCurrentSelectExplainBoss = 0;
        if (m_vNextButton)
        {
            m_vNextButton.SetActive(true);
        }
        GetStageList(eGoodsType);

        UpdateInfo();

        UpdateReward();

        // Called again after the new stage and reward are chosen, because the call inside
        // UpdateCurrentElement still saw the previous stage's reward.
        UpdateInsertCost();

        UpdateBossExplain();

        StageGradeSetting();
    }

    /// <summary>
    /// Sets the element label and index directly, then recomputes the cost, which decides whether a
    /// key still applies.
    /// </summary>
    void UpdateCurrentElement(string strKey, TM_ElementType eType)
    {
        m_vSelectElementLabel.text = Localization.Get(strKey);

        m_iCurrentSelectElement = (int)eType;

        UpdateInsertCost();
    }

    /// <summary>
    /// Goes through the multiplier prices for the current difficulty. The first matching entry only
    /// advances the counter, so labels 1 to 9 take the prices of the second to tenth matching
    /// entries.
    /// </summary>
    public void SelectMagnification_Button()
    {
        m_vSelectMagnification_Popup.SetActive(true);

        int iInsertMagnification = 0;

        for (int i = 0; i < TM_ShopMGR.a_inst.a_vDayliShopData.Count; ++i)
        {
            if (TM_ShopMGR.a_inst.a_vDayliShopData[i].a_btDifficulty != (byte)m_eCurrentSelectStageLevel)
            {
                continue;
            }

            if (iInsertMagnification > 0 && iInsertMagnification < 10)
            {
                ResetFormatKEY(m_vRateOdinCount[iInsertMagnification], "text_key_ui_format_magnification_val", TM_ShopMGR.a_inst.a_vDayliShopData[i].a_iPrice);
            }

            ++iInsertMagnification;
        }
    }

    /// <summary>
    /// The control's index is used directly as the multiplier, so index 3 selects ×3.
    /// </summary>
    public void SelectMagnification(TM_IndexCtrl vCtrl)
    {
        if (vCtrl == null)
        {
            return;
        }

        UpdateMagnification(vCtrl.a_iIndex);
    }

    /// <summary>
    /// Does nothing if the multiplier is already selected. Otherwise it refreshes the reward counts
    /// and the cost, and the cost update decides between key and odin.
    /// </summary>
    void UpdateMagnification(int iSelect)
    {
        if (m_iCurrentSelectMagnification == iSelect)
        {
            return;
        }

        UpdateCurrentMagnification(iSelect);

        UpdateInfo();

        UpdateReward();

        UpdateInsertCost();
    }

    void UpdateCurrentMagnification(int iSelect)
    {
        ResetFormatKEY(m_vSelectMagnificationLabel, "text_key_result_format_magnification", iSelect);
        m_iCurrentSelectMagnification = iSelect;
    }

    public void OnClick_DayilInfo()
    {
        TM_UIBase.a_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY));
    }

    /// <summary>
    /// Moves to the next page and clamps it to the last one, hiding Next when the last page is
    /// reached. For example, with three keys the pages go 0, 1, 2, and Next hides at 2. Further
    /// clicks are ignored while Next is hidden.
    /// </summary>
    public void OnClick_BossExplain()
    {
        if (m_vNextButton.activeSelf == false)
        {
            return;
        }

        string[][] vExpainLists =
        {
            m_strFireBossExplainKEYs,
            m_strIceBossExplainKEYs,
            m_strThunderBossExplainKEYs,
            m_strPoisonBossExplainKEYs,
            m_strDarkBossExplainKEYs
        };

        m_iCurrentSelectExplainBoss = Math.Min(++m_iCurrentSelectExplainBoss, vExpainLists[(int)m_eElement].Length - 1);

        if (m_iCurrentSelectExplainBoss >= vExpainLists[(int)m_eElement].Length - 1)
        {
            m_vNextButton.SetActive(false);
        }

        ResetFormatKEY(m_vSelectBossExplainLabel, "text_key_ui_format_val", Localization.Get(vExpainLists[(int)m_eElement][m_iCurrentSelectExplainBoss]));
    }

    /// <summary>
    /// Finds the daily stage at the selected difficulty whose mission number is the element index
    /// plus one. For example, element 0 (fire) matches mission 1. If none matches, the previous
    /// stage ID is kept. The player grade is then refreshed.
    /// </summary>
    void CalcurateStageID()
    {
        for (int i = 0; i < m_vStageList.Count; ++i)
        {
            if (m_vStageList[i].a_eType != TM_StageType.daily)
            {
                continue;
            }

            if (m_vStageList[i].a_eDifficulty != m_eCurrentSelectStageLevel)
            {
                continue;
            }

            if (m_vStageList[i].a_iMission != m_iCurrentSelectElement + 1)
            {
                continue;
            }

            m_iCurrentStageID = m_vStageList[i].a_iID;
            break;
        }

        MyPlayerGradeSetting();
    }

    /// <summary>
    /// Shows the recommended grade from the stage's core level in the rating color; nothing changes
    /// if that level has no data.
    /// </summary>
    void StageGradeSetting()
    {
        TM_CoreLevelData vCoreLevelData = TM_CoreLevelData.GetCoreLevelData(m_vCurrentStage.a_iCoreLevel);
        if (vCoreLevelData == null)
        {
            return;
        }

        string strGradeName = Localization.Get(vCoreLevelData.a_strRatingKEY);
        string strGradeColor = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)vCoreLevelData.a_iRatingCode);
        ResetFormatKEY(m_vCurrentGradeLabel, "text_key_format_rating_level_incolor", strGradeColor, strGradeName, vCoreLevelData.a_iRatingLevel);
    }

    /// <summary>
    /// The order matters. It sets the stage's level adjustment on the character, recomputes stats,
    /// and reads the average rating. It then clears the adjustment and recomputes again, so the
    /// adjusted stats exist only while the label is built.
    /// </summary>
    void MyPlayerGradeSetting()
    {
        TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vCharacterDB == null)
        {
            return;
        }

        vCharacterDB.a_iRevCoreLevel = m_vCurrentStage.a_iLevelREV;
        if (vCharacterDB.a_iRevCoreLevel > 0)
        {
            vCharacterDB.UpdateSTATs();
        }

        string strGradeName = Localization.Get(vCharacterDB.a_vAverageRating.a_strRatingKEY);
        string strGradeColor = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)vCharacterDB.a_vAverageRating.a_iRatingCode);
        ResetFormatKEY(m_vMyGradeLabel, "text_key_format_rating_level_incolor", strGradeColor, strGradeName, vCharacterDB.a_vAverageRating.a_iRatingLevel);

        if (0 < vCharacterDB.a_iRevCoreLevel)
        {
            vCharacterDB.a_iRevCoreLevel = 0;
            vCharacterDB.UpdateSTATs();
        }
    }

    /// <summary>
    /// Keeps the box so that the next exit press closes it first.
    /// </summary>
    public void ShowMessage(string strMsg)
    {
        m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox_IsyetReady(TM_MBType.OneButton, Localization.Get(strMsg), new string[]{ "text_key_ui_ok" }, new EventDelegate[][]{});
    }

    /// <summary>
    /// There are three checks. The prerequisite stage, if one exists, must have a result of
    /// Perfect, Good or NotBad. Entry is blocked only when no daily key is held and odin is below
    /// the multiplier price plus the reward price; in that case the player is offered the odin
    /// shop. If a key covers the starting element at ×1, the reward price shown becomes 0. A total
    /// of zero starts at once; otherwise the player must confirm.
    /// </summary>
    public void OnClick_InsertDungeon()
    {
        TM_AccountCtrl vAccountCtrl = TM_GlobalChartMGR.a_inst.a_vAccountCtrl;
        TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vCharacterDB == null || vAccountCtrl == null)
        {
            return;
        }

        TM_StageDB vInsertStage = vCharacterDB.GetStageDB(m_iCurrentStageID);
        TM_StageDB vRequiredStage = vInsertStage.a_vStageData.a_vRequired == null? null : vCharacterDB.GetStageDB(vInsertStage.a_vStageData.a_vRequired.a_iID);

        bool bCheckStage = vRequiredStage == null ? true : false;

        if (vRequiredStage != null)
        {
            switch (vRequiredStage.a_eResult)
            {
                case TM_StageResult.Perfect:
                case TM_StageResult.Good:
                case TM_StageResult.NotBad:
                    bCheckStage = true;
                    break;
				}
        }

        if (!bCheckStage)
        {
            string strMsg = string.Format(Localization.Get("text_key_ui_required_stage"), Localization.Get(vRequiredStage.a_vStageData.a_strNameKey));
            m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, strMsg, new string[]{ "text_key_ui_ok" }, null);
            return;
        }

        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.daily_key) <= 0 &&
            TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.odin) < m_iNeedOdinCount + m_vCurrentReward.a_iPriceValue)
        {
            TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
           m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton,
                                                        Localization.Get("text_key_ui_warning_go_shop"), new string[]{ "text_key_ui_ok", "text_key_ui_cancel" },
                                                        new EventDelegate[][]
                                                        {
                                                            new EventDelegate[]{ CreateEventDelegate(vSquareUI.a_vTopMenu, "OnOpenShopOdin") },
                                                            null
                                                        }, true);
            return;
        }

        string strText = Localization.Get("text_key_ui_daydungeon_ask");

        int iItPrice = m_iNeedOdinCount;
        int iReward = m_vCurrentReward.a_iPriceValue;
        if (m_iCurrentSelectMagnification == 1 && 
            m_iCurrentOriginElement + (int)TM_ShopGoodsType.UpgradeStone_fire == (int)m_vCurrentReward.a_eGoodsType &&
            TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.daily_key) >= 1)
        {
            iReward = 0;
        }
        // The confirmation text gets the multiplier price, the reward price and their sum, in that
        // order.
        string strMassage = string.Format(strText, iItPrice, iReward, (iItPrice+iReward));
        if(iItPrice == 0 && iReward == 0)
        {
        StartInsert();
            return;
        }

        m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, strMassage, new string[] { "text_key_ui_ok", "text_key_ui_cancel" },
                                                new EventDelegate[][]
                                                {
                                                    new EventDelegate[]{ CreateEventDelegate(this, "StartInsert") },
                                                    null
                                                });

        
    }

    /// <summary>
    /// Starts the stage on the server with the stage ID, reward type and multiplier; OnLoadScene
    /// runs when the call completes. CreateEventDelegate refers to methods by name, so renaming
    /// StartInsert or OnLoadScene breaks the delegates that use them.
    /// </summary>
    void StartInsert()
    {
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_PVE_STAGE_START(m_iCurrentStageID, (TM_ShopGoodsType)m_vCurrentStage.a_iAddRewardID, m_iCurrentSelectMagnification, false, CreateEventDelegate(this, "OnLoadScene")));
    }

    /// <summary>
    /// Same request as StartInsert, with the boolean argument set to true instead of false.
    /// </summary>
    void Tutorial_startDaily()
    {
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_PVE_STAGE_START(m_iCurrentStageID, (TM_ShopGoodsType)m_vCurrentStage.a_iAddRewardID, m_iCurrentSelectMagnification, true, CreateEventDelegate(this, "OnLoadScene")));
    }

    /// <summary>
    /// Hands the computed stage ID to the stage controller on the insert button and loads the
    /// scene; nothing happens if that component is absent.
    /// </summary>
    public void OnLoadScene()
    {
        TM_StageCtrl vStageCtrl = m_vInsertButton.GetComponent<TM_StageCtrl>();
        if (vStageCtrl == null)
        {
            return;
        }

        vStageCtrl.a_iStageID = m_iCurrentStageID;
        vStageCtrl.LoadScene();
    }

    /// <summary>
    /// Resets the hot-time display for daily stages when a hot-time controller is assigned.
    /// </summary>
    protected void ResetEvent()
    {
        if (m_vHottimeCtrl == null)
        {
            return;
        }

        m_vHottimeCtrl.ResetEvent(TM_StageType.daily);
    }
}
