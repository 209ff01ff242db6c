/*
 * Drives the arena preparation screen: it fills labels, icons and gauges from the main character's
 * arena data, account resources and the Arena shop tab, builds two switchable ranking lists, and
 * runs the start-match flow. InitRequestArenaDATA sets up the screen and clears the ranking lists,
 * and SetRankList then refreshes every display, fills the lists, shows the league tab and loads
 * each ranked character's base data in turn. Starting a match checks the required stage, then
 * calls the fee API. A waiting result with no target starts a countdown in Update that ends in one
 * bot request, and a bot result with a nickname adds the bot and requests payment. m_vRequestMsgUI
 * holds the open popup, so OnClose dismisses that popup before closing the screen.
 */
using M4NetLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("TMComponent/Arena Prepare Ctrl")]
internal class TM_ArenaPrepareCtrl : TM_Component
{
    /// <summary>
    /// Seconds left until the ranking refresh, counted down in Update and clamped at 0; SetRankList
    /// and the a_fRankingRefreshTime setter assign it.
    /// </summary>
    protected float m_fRankingRefreshTime = 0f;

    /// <summary>
    /// Fee code sent to the fee and payment APIs: OnStartUseKEY sets 1 and OnStartUseOdin sets 0,
    /// and StartArenaPayment resends the last value.
    /// </summary>
    protected byte m_btFeeType;
    /// <summary>
    /// Set from outside through IsTutorial; StartArenaPayment sends it as byte 1 or 0, and
    /// ArenaStart clears it after running m_vTutorialEnd.
    /// </summary>
    protected bool m_isTutorial;
    protected EventDelegate m_vTutorialEnd;

    protected TM_CharacterCtrl m_vMainchar;

    protected int m_iCurrentNpcTalkIndex;

    /// <summary>
    /// Match countdown state: -1 means idle, a positive value counts down each frame, and exactly 0
    /// makes UpdateWaitingQueue send one bot request and return to -1.
    /// </summary>
    protected float m_fMatchWatingTime = -1f;

    /// <summary>
    /// Localization key whose localized text is opened as a URL on first entry and from
    /// OnClick_ArenaInfo.
    /// </summary>
    protected const string m_strInfoKEY = "text_key_url_arena_explanation_global";

    /// <summary>
    /// Popup currently owned by this screen (message box or weekly reward popup); OnClose destroys
    /// it instead of closing the screen.
    /// </summary>
    protected GameObject m_vRequestMsgUI;

    [SerializeField]
    protected int m_iMapID;
    [SerializeField]
    protected TM_StageCtrl m_vStageCtrl;

    [SerializeField]
    protected String[] m_vNpcTalks;

    [SerializeField]
    protected UILabel[] m_vLabels;

    [SerializeField]
    protected GameObject m_vNpcTalkNextCursor;

    /// <summary>
    /// Index 0 is shown for gold rewards and index 1 for odin rewards in ResetReward.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vRewardTypeIcons;

    [SerializeField]
    protected BoxCollider2D m_vRefreshCollider;

    [SerializeField]
    protected Transform m_vArenaRankListParentTransform;

    [SerializeField]
    protected UIPanel m_vArenaRankPanel;

    [SerializeField]
    protected UIScrollView m_vArenaRankView;

    [SerializeField]
    protected UIGrid m_vArenaRankGrid;

    /// <summary>
    /// Indexed by TM_ArenaRewardIcon; sprites come from the matching Arena shop items.
    /// </summary>
    [SerializeField]
    protected UISprite[] m_vFixedRewardIcons;
    [SerializeField]
    protected UISprite m_vWeeklyRewardGauge;
    [SerializeField]
    protected GameObject m_vWeeklyRewardEffect;
    [SerializeField]
    protected BoxCollider2D m_vWeeklyRewardCollider;

    [SerializeField]
    protected GameObject[] m_vTierIcons;

    /// <summary>
    /// Indexed by the private BUTTON enum: Normal, Odin, Cancel.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vButtons;

    [SerializeField]
    protected BoxCollider2D[] m_vStartButtonColliders;

    [SerializeField]
    protected UILabel m_vStartOdinPrice;

    [SerializeField]
    protected GameObject m_vStartButtonLock;

    [SerializeField]
    protected GameObject m_vMatchWait;

    [SerializeField]
    protected UILabel m_vRankingRefreshTimeLabel;

    [SerializeField]
    protected GameObject m_vPremiumBattleCheck;

    /// <summary>
    /// Run by OnClose; InitRequestArenaDATA replaces the contents with the single delegate it is
    /// given, even when that delegate is null.
    /// </summary>
    protected List<EventDelegate> m_vCloseDelegates = new List<EventDelegate>();

    /// <summary>
    /// Values index m_vLabels, so the inspector order of the labels must follow this enum.
    /// </summary>
    protected enum TM_ArenaPrepareLabels : int
    {
        TierName,
        TotalBattlePointValue,
        RecordValue,
        ConsecutiveValue,
        RewardRemainTime,
        NpcTalk,
        BattleRate,
        Rank,
        RewardValue,
        FixedRewardArenaPoint,
        FixedRewardFamePoint,
        FixedRewardPotion,
        PremiumOdinCost,
        Cost,
        Fame,
        Count
    }

    protected enum TM_ArenaRewardIcon : int
    {
        BattlePoint,
        FamePoint,
        Potion,
        Count
    }

    /// <summary>
    /// Values index m_vRanks and m_vTabs; Count is used as the no-tab-selected value so the next
    /// SelectRankTab call always rebuilds.
    /// </summary>
    protected enum TM_RankTabKind : int
    {
        League,
        All,
        Count
    }

    protected TM_RankTabKind m_eRankTabKind = TM_RankTabKind.Count;

    /// <summary>
    /// Row controllers spawned by EntryItem for the visible tab; ClearItem destroys their game
    /// objects and empties this list.
    /// </summary>
    protected List<TM_ArenaRankListItemCtrl> m_vRankingITEMs = new List<TM_ArenaRankListItemCtrl>();
    protected List<TM_CharacterCtrl> m_vRankingsACK = new List<TM_CharacterCtrl>();

    /// <summary>
    /// Both countdowns are advanced before their handlers run, so a countdown that reaches 0 in
    /// this frame is handled in the same frame.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (0f < m_fMatchWatingTime)
        {
            m_fMatchWatingTime -= Time.deltaTime;

            // Clamping to exactly 0 is what lets UpdateWaitingQueue detect expiry with an equality
            // test; overshooting to a negative value would be read as idle.
            if (m_fMatchWatingTime < 0)
            {
                m_fMatchWatingTime = 0f;
            }
        }

        UpdateWaitingQueue();

        if (0f < m_fRankingRefreshTime)
        {
            m_fRankingRefreshTime -= Time.deltaTime;
            m_fRankingRefreshTime = Mathf.Max(0, m_fRankingRefreshTime);
        }

        UpdateRankingRefreshTime();
    }

    /// <summary>
    /// Prepares the screen for a new visit; the rank lists are emptied here because SetRankList
    /// appends to them.
    /// </summary>
    public void InitRequestArenaDATA(TM_CharacterCtrl vMainChar,
                                            EventDelegate vDelegate = null)
    {
        TM_UIBase.a_vCurrentUI.a_vUICamera.enabled = true;

        m_vCloseDelegates.Clear();
        m_vCloseDelegates.Add(vDelegate);

        m_vRanks[(int)TM_RankTabKind.League].Clear();
        m_vRanks[(int)TM_RankTabKind.All].Clear();

        m_vMainchar = vMainChar;
        // Resets the tab to none, so the first SelectRankTab after this call is not skipped as a
        // repeat.
        m_eRankTabKind = TM_RankTabKind.Count;

        m_vPremiumBattleCheck.SetActive(TM_ResMGR.a_inst.a_eArenaPremiumType == TM_ShopPriceType.odin ? true : false);


        CheckButtons();

        // The tutorial flags are cleared before ChoiceTutorial so no earlier tutorial state
        // carries into this visit.
        m_isTutorial = false;
        m_vTutorialEnd = null;
        TM_TutorialMGR.a_inst.ChoiceTutorial(TM_TutorialTYPE.Prepare_Arena);

        gameObject.SetActive(true);

        // The explanation page opens automatically only the first time; the flag is set and saved
        // so later visits skip it.
        if (!TM_ResMGR.a_inst.a_CheckArenaExplanation)
        {
            TM_UIBase.a_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY), null);
            TM_ResMGR.a_inst.a_CheckArenaExplanation = true;
            TM_ResMGR.a_inst.SaveCheckExplanation(TM_ExplanatinTYPE.Arena);
        }
    }

    /// <summary>
    /// Shows either the normal or the odin start button according to the saved premium type and,
    /// for odin, writes the odin play price into its label.
    /// </summary>
    private void CheckButtons()
    {
        bool isOdinMatch = true;
        bool isOdinCheck = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lOdin >= TM_FormulaData.GetArenaPlay_OdinPrice();

        m_vButtons[(int)BUTTON.Normal].SetActive(TM_ResMGR.a_inst.a_eArenaPremiumType == TM_ShopPriceType.odin ? false : true);
        m_vButtons[(int)BUTTON.Odin].SetActive(TM_ResMGR.a_inst.a_eArenaPremiumType == TM_ShopPriceType.odin ? true : false);

        if (m_vButtons[(int)BUTTON.Odin].activeSelf)
        {
            ResetFormatKEY(m_vStartOdinPrice, "text_key_ui_format_magnification_val",
                TM_FormulaData.GetArenaPlay_OdinPrice());
        }

        if (!isOdinMatch && !isOdinCheck)
        {
            if (m_vButtons[(int)BUTTON.Normal].activeSelf)
                m_vStartButtonColliders[(int)BUTTON.Normal].enabled = false;

            if (m_vButtons[(int)BUTTON.Odin].activeSelf)
                m_vStartButtonColliders[(int)BUTTON.Odin].enabled = false;

            m_vStartButtonLock.SetActive(true);
        }
    }

    /// <summary>
    /// The league value indexes m_vTierNameKEYs and m_vTierIcons; the loop bound 7 matches the
    /// seven tier keys, and only the icon equal to the current league stays active.
    /// </summary>
    private void ResetTier()
    {
        TM_ArenaLeagueType vTierPoint = m_vMainchar.a_vCharacterDB.a_eArenaleague;
        ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.TierName),
                                "text_key_ui_format_val", Localization.Get(m_vTierNameKEYs[(int)vTierPoint]));

        for (TM_ArenaLeagueType vIDX = (TM_ArenaLeagueType.Bronze);
         (int)vIDX < 7; ++vIDX)
        {
            m_vTierIcons[(int)vIDX].SetActive(vIDX == vTierPoint ? true : false);
        }
    }

    private void ResetBattlePoint()
    {
        ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.TotalBattlePointValue),
                                   "text_key_ui_format_val", m_vMainchar.a_vCharacterDB.a_iArenaPoint);
    }

    /// <summary>
    /// Record slots 0 and 1 fill the win/lose format; ConsecutiveValue shows slot 2.
    /// </summary>
    private void RecordValue()
    {
        ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.RecordValue),
                                    "text_key_ui_format_win_lose",
                                    m_vMainchar.a_vCharacterDB.a_iArenaRecord[0],
                                    m_vMainchar.a_vCharacterDB.a_iArenaRecord[1]);
    }

    private void ConsecutiveValue()
    {
        ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.ConsecutiveValue),
                                    "text_key_ui_format_val", m_vMainchar.a_vCharacterDB.a_iArenaRecord[2]);
    }

    /// <summary>
    /// Shows the talk at m_iCurrentNpcTalkIndex; an empty or missing talk array leaves the label
    /// unchanged.
    /// </summary>
    private void ResetNpcTalk()
    {
        if (m_vNpcTalks == null || m_vNpcTalks.Length <= 0)
        {
            return;
        }

        ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.NpcTalk), "text_key_ui_format_val",
                Localization.Get(m_vNpcTalks[m_iCurrentNpcTalkIndex]));
    }

    private void ResetBattleRate()
    {
        // The rating code is cast to an item grade to pick the colour, which is passed with the
        // localized rating name and level to the coloured format.
        string strRatingColorKEY = TM_ResMGR.GetRatingColorHex(
            (TM_ItemGradeType)(m_vMainchar.a_vCharacterDB.a_vAverageRating.a_iRatingCode));
        string strRatingKEY = Localization.Get(m_vMainchar.a_vCharacterDB.a_vAverageRating.a_strRatingKEY);
        ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.BattleRate),
                                    "text_key_format_rating_level_incolor", strRatingColorKEY, strRatingKEY,
            m_vMainchar.a_vCharacterDB.a_vAverageRating.a_iRatingLevel);
    }

    private void ResetFame()
    {
        // Below 1,000,000 the full amount is shown; otherwise it is divided by 1000 for the unit
        // format, e.g. 2,500,000 shows as 2500.
        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.fame) < 1000000)
            ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.Fame),
                                    "text_key_ui_format_wealth", (int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.fame));
        else
            ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.Fame),
                                "text_key_format_damge_unit", (int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.fame) / 1000);
    }

    private void ResetRank()
    {
        ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.Rank),
                                    "text_key_ui_format_val", m_vMainchar.a_vCharacterDB.a_iArenaRanking);
    }

    /// <summary>
    /// Picks the reward row for the character's reward grade from the league's reward table and
    /// shows gold or odin with its icon.
    /// </summary>
    private void ResetReward()
    {
        TM_1vs1ArenaRewardData[] vRewards =
            TM_1vs1ArenaRewardData.GetDATA(m_vMainchar.a_vCharacterDB.a_eArenaleague);

        if (vRewards == null || vRewards.Length <= 0)
        {
            return;
        }

        // A grade above 0 maps to grade - 1 (grade 3 reads row 2); grade 0 reads row 9.
        int iRewardIndex = m_vMainchar.a_vCharacterDB.a_eArenaRewardGrade > 0 ?
            (int)m_vMainchar.a_vCharacterDB.a_eArenaRewardGrade - 1 : 9;

        long lReward = 0;

        // Reward types other than Gold and Odin leave lReward at 0 and the icons as they were.
        switch (vRewards[iRewardIndex].a_eRewardType)
        {
            case TM_ArenaRewardType.Gold:
                lReward = vRewards[iRewardIndex].a_iRewardGold;
                m_vRewardTypeIcons[1].SetActive(false);
                m_vRewardTypeIcons[0].SetActive(true);
                break;
            case TM_ArenaRewardType.Odin:
                lReward = vRewards[iRewardIndex].a_iRewardOdin;
                m_vRewardTypeIcons[1].SetActive(true);
                m_vRewardTypeIcons[0].SetActive(false);
                break;
        }

        ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.RewardValue),
            "text_key_ui_format_wealth",lReward);
    }

    /// <summary>
    /// Builds a days-hours-minutes text, skipping zero parts; e.g. 90061 seconds gives 1 day, 1
    /// hour and 1 minute, with the second dropped, and anything under a minute leaves the text
    /// empty.
    /// </summary>
    private void ResetRewardRemainTime()
    {
        string strRewardRemainTime = string.Empty;
        TimeSpan vTS = TimeSpan.FromSeconds(m_vMainchar.a_vCharacterDB.a_fArenaRewardRemainTime);
        if (0 < vTS.Days)
        {
            strRewardRemainTime +=
                               string.Format(Localization.Get("text_key_days"), vTS.Days);
        }

        if (0 < vTS.Hours)
        {
            strRewardRemainTime +=
                              string.Format(Localization.Get("text_key_hours"), vTS.Hours);
        }

        if (0 < vTS.Minutes)
        {
            strRewardRemainTime +=
                              string.Format(Localization.Get("text_key_minutes"), vTS.Minutes);
        }

        ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.RewardRemainTime), "text_key_remain_time",
                                        strRewardRemainTime);
    }

    /// <summary>
    /// Shows the fixed rewards of Arena shop items priced in the current premium currency; when
    /// several match one goods type, the last one wins. It returns before updating costs if the tab
    /// is missing or empty.
    /// </summary>
    private void ResetFixedRewardData()
    {
        if (!TM_ShopMGR.a_inst.a_dicShop.ContainsKey(TM_ShopTabType.Arena))
            return;

        List<TM_ShopBase> vShopItems = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.Arena];

        if (vShopItems.Count <= 0)
            return;

        foreach (TM_ShopBase item in vShopItems)
        {
            if (TM_ResMGR.a_inst.a_eArenaPremiumType == item.a_vShopData.a_ePriceType)
            {
                switch (item.a_vShopData.a_eGoodsType)
                {
                    case TM_ShopGoodsType.ArenaPoint:
                        m_vFixedRewardIcons[(int)TM_ArenaRewardIcon.BattlePoint].spriteName = item.a_vShopData.a_strIcon;
                        ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.FixedRewardArenaPoint),
                            "text_key_ui_format_wealth", item.a_vShopData.a_iCount);
                        break;
                    case TM_ShopGoodsType.FamePoint:
                        m_vFixedRewardIcons[(int)TM_ArenaRewardIcon.FamePoint].spriteName = item.a_vShopData.a_strIcon;
                        ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.FixedRewardFamePoint),
                            "text_key_ui_format_wealth", item.a_vShopData.a_iCount);
                        break;
                    case TM_ShopGoodsType.potion:
                        m_vFixedRewardIcons[(int)TM_ArenaRewardIcon.Potion].spriteName = item.a_vShopData.a_strIcon;
                        ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.FixedRewardPotion),
                            "text_key_ui_format_wealth", item.a_vShopData.a_iCount);
                        break;
                    default:
                        break;
                }
            }
        }
        UpdatePremiumBattleInfo();
    }

    /// <summary>
    /// In odin mode an odin-priced item sets both the premium and the normal cost labels; otherwise
    /// arenakey items set the cost and odin items set the premium cost.
    /// </summary>
    private void UpdatePremiumBattleInfo()
    {
        List<TM_ShopBase> vShopItems = new List<TM_ShopBase>();
        if (TM_ShopMGR.a_inst.a_dicShop.ContainsKey(TM_ShopTabType.Arena))
            vShopItems = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.Arena];

        for (int i = 0; i < vShopItems.Count; i++)
        {
            if (TM_ResMGR.a_inst.a_eArenaPremiumType == TM_ShopPriceType.odin)
            {
                if (vShopItems[i].a_vShopData.a_ePriceType == TM_ShopPriceType.odin)
                {
                    ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.PremiumOdinCost), "text_key_ui_format_magnification_val", vShopItems[i].a_vShopData.a_iPriceValue);
                    ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.Cost), "text_key_ui_format_magnification_val", vShopItems[i].a_vShopData.a_iPriceValue);
                }
            }
            else
            {
                if (vShopItems[i].a_vShopData.a_ePriceType == TM_ShopPriceType.arenakey)
                    ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.Cost), "text_key_ui_format_magnification_val", vShopItems[i].a_vShopData.a_iPriceValue);

                if (vShopItems[i].a_vShopData.a_ePriceType == TM_ShopPriceType.odin)
                    ResetFormatKEY(GetLabel(TM_ArenaPrepareLabels.PremiumOdinCost), "text_key_ui_format_magnification_val", vShopItems[i].a_vShopData.a_iPriceValue);
            }
        }
    }

    /// <summary>
    /// The gauge fills as the weekly reward time runs out: 604800 is 7 * 24 * 3600 seconds, so
    /// 302400 seconds left gives 0.5. At 0 or less the gauge is full, the effect shows and the
    /// collider is off.
    /// </summary>
    private void ResetWeeklyReward()
    {
        if (m_vMainchar.a_vCharacterDB.a_fArenaRewardRemainTime > 0)
        {
            m_vWeeklyRewardGauge.fillAmount = 1 - (m_vMainchar.a_vCharacterDB.a_fArenaRewardRemainTime / 604800.0f);
            m_vWeeklyRewardEffect.SetActive(false);
            m_vWeeklyRewardCollider.enabled = true;
        }
        else if (m_vMainchar.a_vCharacterDB.a_fArenaRewardRemainTime <= 0)
        {
            m_vWeeklyRewardGauge.fillAmount = 1.0f;
            m_vWeeklyRewardEffect.SetActive(true);
            m_vWeeklyRewardCollider.enabled = false;
        }
    }

    /// <summary>
    /// Same button choice as the start of CheckButtons, without the price label.
    /// </summary>
    private void ResetPriceCheck()
    {
        m_vButtons[(int)BUTTON.Normal].SetActive(TM_ResMGR.a_inst.a_eArenaPremiumType == TM_ShopPriceType.odin ? false : true);
        m_vButtons[(int)BUTTON.Odin].SetActive(TM_ResMGR.a_inst.a_eArenaPremiumType == TM_ShopPriceType.odin ? true : false);
    }

    /// <summary>
    /// Restarts the talk at the first line; the next cursor only shows when there are talks.
    /// </summary>
    private void InitNpcTalk()
    {
        m_iCurrentNpcTalkIndex = 0;
        bool isOn = (m_vNpcTalks != null) && (m_vNpcTalks.Length > 0);
        m_vNpcTalkNextCursor.SetActive(isOn);
        ResetNpcTalk();
    }

    /// <summary>
    /// Advances one line, capped at the last; with 3 talks the index goes 0, 1, 2 and the cursor
    /// hides at 2, and later calls stay at 2.
    /// </summary>
    public void NextNpcTalk()
    {
        m_iCurrentNpcTalkIndex = Math.Min(++m_iCurrentNpcTalkIndex,
                            m_vNpcTalks.Length - 1);
        ResetNpcTalk();
        if (m_vNpcTalks.Length - 1 <= m_iCurrentNpcTalkIndex)
        {
            m_vNpcTalkNextCursor.SetActive(false);
        }
    }

    /// <summary>
    /// The first close with a popup open only destroys that popup; a later close runs the delegates
    /// and clears ranks and rows. With no delegates it returns before clearing anything.
    /// </summary>
    public void OnClose()
    {
        if (m_vRequestMsgUI)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(m_vRequestMsgUI);
            m_vRequestMsgUI = null;
            return;
        }

        if (null == m_vCloseDelegates || m_vCloseDelegates.Count <= 0)
        {
            return;
        }

        ExecDelegates(TM_Util.ListToArray<EventDelegate>(m_vCloseDelegates));

        m_eRankTabKind = TM_RankTabKind.Count;

        for (int i = 0; i < m_vRanks.Length; i++)
        {
            m_vRanks[i].Clear();
        }

        ClearItem();
    }

    public void OnLeagueRankTab()
    {
        SelectRankTab(TM_RankTabKind.League);
    }

    public void OnAllRankTab()
    {
        SelectRankTab(TM_RankTabKind.All);
    }

    [SerializeField]
    protected GameObject[] m_vTabs = new GameObject[2];

    /// <summary>
    /// Ignores a repeat of the current tab; otherwise it destroys the old rows, swaps the tab
    /// highlight and builds rows for the new tab.
    /// </summary>
    private void SelectRankTab(TM_RankTabKind eKIND)
    {
        if (m_eRankTabKind == eKIND)
        {
            return;
        }

        m_eRankTabKind = eKIND;

        ClearItem();

        switch (m_eRankTabKind)
        {
            case TM_RankTabKind.League:
                m_vTabs[(int)TM_RankTabKind.All].SetActive(false);
                m_vTabs[(int)TM_RankTabKind.League].SetActive(true);
                break;
            case TM_RankTabKind.All:
                m_vTabs[(int)TM_RankTabKind.League].SetActive(false);
                m_vTabs[(int)TM_RankTabKind.All].SetActive(true);
                break;
        }

        EntryItem();
    }

    /// <summary>
    /// Requires m_eRankTabKind to be League or All, since it indexes m_vRanks. Each entry spawns a
    /// rank prefab named by its rank; entries whose prefab or controller is missing are skipped.
    /// </summary>
    private void EntryItem()
    {
        foreach (TM_ArenaRankITEMINFO info in m_vRanks[(int)m_eRankTabKind])
        {
            GameObject vGo = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_arena_rank",
                m_vArenaRankListParentTransform, info.m_iRank.ToString());

            if (vGo == null)
            {
                continue;
            }

            TM_ArenaRankListItemCtrl vRankListSlot = vGo.GetComponent<TM_ArenaRankListItemCtrl>();
            if (vRankListSlot == null)
            {
                continue;
            }

            m_vRankingITEMs.Add(vRankListSlot);
            vRankListSlot.ResetITEM(info);
        }

        // Asks the grid to lay out the new rows on its next update.
        m_vArenaRankGrid.repositionNow = true;
    }

    /// <summary>
    /// Finds the visible row with the same account and character numbers and redraws it; only the
    /// first match is updated.
    /// </summary>
    private void UpdateEntryItem(TM_ArenaRankITEMINFO info)
    {
        for (int idx = 0; idx < m_vRankingITEMs.Count; idx++)
        {
            if (m_vRankingITEMs[idx].a_vInfoDATA.m_lAccountNo == info.m_lAccountNo &&
                m_vRankingITEMs[idx].a_vInfoDATA.m_lCharNo == info.m_lCharNo)
            {
                m_vRankingITEMs[idx].ResetITEM(info);
                break;
            }
        }
    }

    public void Refresh()
    {
    }

    private void EntryLeagueRanking()
    {
    }

    private void EntryAllRankingList()
    {
    }

    /// <summary>
    /// Stops pending grid layout, destroys every row, and puts the scroll view and panel clip back
    /// to their start so a new list begins at the top.
    /// </summary>
    private void ClearItem()
    {
        m_vArenaRankGrid.repositionNow = false;
        foreach (TM_ArenaRankListItemCtrl item in m_vRankingITEMs)
        {
            Destroy(item.gameObject);
        }

        m_vRankingITEMs.Clear();
        m_vArenaRankView.transform.localPosition = new Vector3(0, -17.0f, 0);
        m_vArenaRankPanel.clipOffset = new Vector2(0, 0);
        m_vArenaRankView.ResetPosition();
    }

    /// <summary>
    /// Returns null when the label array is missing or shorter than the enum value.
    /// </summary>
    private UILabel GetLabel(TM_ArenaPrepareLabels eLABEL)
    {
        return ((null != m_vLabels) &&
            (m_vLabels.Length > (int)eLABEL)) ? m_vLabels[(int)eLABEL] : null;
    }

    /// <summary>
    /// Coroutine that refreshes every display, appends both rank arrays (null arrays are skipped),
    /// and shows the league tab. It then waits for each character base load, league entries first,
    /// one after another.
    /// </summary>
    public IEnumerator SetRankList(TM_ArenaRankITEMINFO[] vLeagueRank, TM_ArenaRankITEMINFO[] vAllRank, float fRankRefreshTime)
    {
        m_fRankingRefreshTime = fRankRefreshTime;

        ResetArenaPrepare();

        if(vLeagueRank != null)
            m_vRanks[(int)TM_RankTabKind.League].AddRange(vLeagueRank);

        if(vAllRank != null)
            m_vRanks[(int)TM_RankTabKind.All].AddRange(vAllRank);

        // Forces SelectRankTab to rebuild even if League was already the tab.
        m_eRankTabKind = TM_RankTabKind.Count;

        SelectRankTab(TM_RankTabKind.League);

        if (vLeagueRank != null)
        {
            foreach (TM_ArenaRankITEMINFO vRankUser in vLeagueRank)
            {
                // 캐릭터 기본 정보
                yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl
                .DoAPI_ARENA_LOAD_CHARBASE(vRankUser.m_btGameDB.ToString(),
                vRankUser.m_lCharNo));
            }
        }

        if (vAllRank != null)
        {
            foreach (TM_ArenaRankITEMINFO vRankUser in vAllRank)
            {
                // 캐릭터 기본 정보
                yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl
                .DoAPI_ARENA_LOAD_CHARBASE(vRankUser.m_btGameDB.ToString(),
                vRankUser.m_lCharNo));
            }
        }
    }

    /// <summary>
    /// Two lists indexed by TM_RankTabKind: League first, then All.
    /// </summary>
    protected List<TM_ArenaRankITEMINFO>[] m_vRanks = new[]{
            new List<TM_ArenaRankITEMINFO>()
            ,new List<TM_ArenaRankITEMINFO>()};

    protected string[] m_vTierNameKEYs = new string[]
    {
        "text_key_tier_bronze"
        , "text_key_tier_silver"
        , "text_key_tier_gold"
        , "text_key_tier_diamond"
        , "text_key_tier_platinum"
        , "text_key_tier_legend"
        , "text_key_tier_master"
    };

    /// <summary>
    /// Refreshes every display from the current main character, resources and shop data;
    /// InitNpcTalk also restarts the talk at its first line.
    /// </summary>
    private void ResetArenaPrepare()
    {
        ResetTier();
        ResetBattlePoint();
        RecordValue();
        ConsecutiveValue();
        InitNpcTalk();
        ResetBattleRate();
        ResetFame();
        ResetRank();
        ResetReward();
        ResetRewardRemainTime();
        ResetFixedRewardData();
        ResetWeeklyReward();
        ResetPriceCheck();
    }

    /// <summary>
    /// Writes exp and class into the first matching entry of each list; a row is redrawn only when
    /// its list is the visible tab.
    /// </summary>
    public void SetINFO(long lAccNo, long lCharNo, long lExp, TM_ClassType eClassType)
    {
        foreach (TM_ArenaRankITEMINFO info in m_vRanks[(int)TM_RankTabKind.League])
        {
            if (info.m_lAccountNo == lAccNo && info.m_lCharNo == lCharNo)
            {
                info.m_lExp = lExp;
                info.m_eClassType = eClassType;

                if (m_eRankTabKind == TM_RankTabKind.League)
                {
                    UpdateEntryItem(info);
                }

                break;
            }
        }

        foreach (TM_ArenaRankITEMINFO info in m_vRanks[(int)TM_RankTabKind.All])
        {
            if (info.m_lAccountNo == lAccNo && info.m_lCharNo == lCharNo)
            {
                info.m_lExp = lExp;
                info.m_eClassType = eClassType;

                if (m_eRankTabKind == TM_RankTabKind.All)
                {
                    UpdateEntryItem(info);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Uses the nickname of the first row flagged isDetailShow and clears that flag; if none is
    /// flagged the nickname is empty. It does nothing unless the current UI is a square UI.
    /// </summary>
    public void ShowDetailInfo(TM_GearItem[] vGearITEMs, TM_CharSkillBase[] vCharSkillBases, long lExp, TM_ClassType eClassType, string strGuildName, int iGuildSymbolID)
    {
        TM_SquareUI vUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;

        if (null == vUI)
        {
            return;
        }

        string strNickName = string.Empty;
        foreach (TM_ArenaRankListItemCtrl item in m_vRankingITEMs)
        {
            if (item.isDetailShow)
            {
                strNickName = item.nickname;
                item.isDetailShow = false;
                break;
            }
        }

        vUI.ShowUserInfo(vGearITEMs, vCharSkillBases, lExp, strNickName, strGuildName, iGuildSymbolID, eClassType, TM_MenuStyle.ArenaUserDetialInfo, bTopMenuAction: true, vDisableUI: this.gameObject);
    }

    public void CancelArenaMatch()
    {
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl
                .DoAPI_1VS1ARENA_CANCEL());
    }

    /// <summary>
    /// Returns the screen from waiting to idle: hides the wait view and cancel button, stops any
    /// pending bot countdown, and restores the start buttons.
    /// </summary>
    private void ResetArenaMatchingUI()
    {
        if (m_vMatchWait)
            m_vMatchWait.SetActive(false);

        m_fMatchWatingTime = -1f;
        m_vButtons[(int)BUTTON.Cancel].SetActive(false);
        CheckButtons();
    }

    /// <summary>
    /// Shows the waiting state: start buttons hidden and the cancel button shown.
    /// </summary>
    private void RequestArenaMatch()
    {
        if (m_vMatchWait)
            m_vMatchWait.SetActive(true);

        m_vButtons[(int)BUTTON.Normal].SetActive(false);
        m_vButtons[(int)BUTTON.Odin].SetActive(false);
        m_vButtons[(int)BUTTON.Cancel].SetActive(true);
    }

    /// <summary>
    /// The stage counts as open when it has no required stage, the required stage's record is not
    /// found, or that record's result is Perfect, Good or NotBad; otherwise a message names the
    /// required stage.
    /// </summary>
    public void OnStartUseKEY()
    {
        TM_StageDB vStageDB = m_vMainchar.a_vCharacterDB.GetStageDB(m_iMapID);
        TM_StageDB vRequiredStageDB =
            vStageDB.a_vStageData.a_vRequired == null
            ? null :
            m_vMainchar.a_vCharacterDB.GetStageDB(vStageDB.a_vStageData.a_vRequired.a_iID);

        bool bIsOpenStage = vRequiredStageDB == null ? true : false;

        if (vRequiredStageDB != null)
        {
            switch (vRequiredStageDB.a_eResult)
            {
                case TM_StageResult.Perfect:
                case TM_StageResult.Good:
                case TM_StageResult.NotBad:
                    bIsOpenStage = true;
                    break;
            }
        }

        if (bIsOpenStage)
        {
            m_btFeeType = 1;
            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl
            .DoAPI_1VS1ARENA_CHECK_FEE(m_vMainchar.a_vCharacterDB.a_lSerialNO,
            m_btFeeType, 0));
        }
        else
        {
            string requiredName = Localization.Get(vRequiredStageDB.a_vStageData.a_strNameKey);
            m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                string.Format(Localization.Get("text_key_ui_required_stage"), requiredName),
                new string[1] { "text_key_ui_ok" },
                null);
        }
    }

    /// <summary>
    /// Same stage check as OnStartUseKEY; in odin mode it also sends the player to the shop prompt
    /// when odin is below the play price before calling the fee API with fee code 0.
    /// </summary>
    public void OnStartUseOdin()
    {
        TM_StageDB vStageDB = m_vMainchar.a_vCharacterDB.GetStageDB(m_iMapID);
        TM_StageDB vRequiredStageDB =
            vStageDB.a_vStageData.a_vRequired == null
            ? null :
            m_vMainchar.a_vCharacterDB.GetStageDB(vStageDB.a_vStageData.a_vRequired.a_iID);

        bool bIsOpenStage = vRequiredStageDB == null ? true : false;

        if (vRequiredStageDB != null)
        {
            switch (vRequiredStageDB.a_eResult)
            {
                case TM_StageResult.Perfect:
                case TM_StageResult.Good:
                case TM_StageResult.NotBad:
                    bIsOpenStage = true;
                    break;
            }
        }

        if (!bIsOpenStage)
        {
            string requiredName = Localization.Get(vRequiredStageDB.a_vStageData.a_strNameKey);
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                string.Format(Localization.Get("text_key_ui_required_stage"), requiredName),
                new string[1] { "text_key_ui_ok" },
                null, bTimer: false);
            return;
        }

        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.odin) <
                                    TM_FormulaData.GetArenaPlay_OdinPrice() &&
                                    TM_ResMGR.a_inst.a_eArenaPremiumType == TM_ShopPriceType.odin)
        {
            TM_SquareUI vUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;

            m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton,
                Localization.Get("text_key_ui_warning_go_shop"),
                new string[2] { "text_key_ui_ok", "text_key_ui_cancel" },
                 new EventDelegate[][]
                 {
                    new EventDelegate[1] 
                    { CreateEventDelegate(vUI.a_vTopMenu,"OnOpenShopOdin")},
                    null
                 }, true);
            return;
        }
        m_btFeeType = 0;
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl
                .DoAPI_1VS1ARENA_CHECK_FEE(m_vMainchar.a_vCharacterDB.a_lSerialNO, m_btFeeType, 0));
    }

    /// <summary>
    /// Stores the arena serial for later payment. Target 0 starts the match countdown, a positive
    /// target sends a PVP request to the game room host, and a negative target does nothing more.
    /// </summary>
    private void Arena_1vs1_waiting_result(long lTargetNo, int iArenaSerialNo)
    {
        m_vMainchar.a_vCharacterDB.a_iArenaSerialNo = iArenaSerialNo;

        if (lTargetNo == 0)
        {
            m_fMatchWatingTime = TM_FormulaData.GetArenaMatchWaitTime();
        }
        else if (0 < lTargetNo)
        {
            TM_Session vHost = TM_ResMGR.a_inst.a_vNetworkCtrl
                                .GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);

            vHost.SendCS_PVP_REQ(m_iMapID,
                        lTargetNo, iArenaSerialNo);
        }
    }

    /// <summary>
    /// Needs a current UI. Target 0 with no nickname offers a retry, target 0 with a nickname sets
    /// up a bot match and requests payment, and a positive target sends a PVP request.
    /// </summary>
    private void Arena_1vs1_bot_result(long lTargetNo,
        int iArenaSerialNo, string strNickName, long lExp, TM_ClassType eClassType,
        string strGuildName, int iGuildSymbolID, TM_GearItem[] vITEMs, TM_CharSkillBase[] vSKILLs)
    {
        if (null == TM_UIBase.a_vCurrentUI)
        {
            return;
        }

        m_vMainchar.a_vCharacterDB.a_iArenaSerialNo = iArenaSerialNo;

        if (lTargetNo == 0)
        {
            if (string.IsNullOrEmpty(strNickName))
            {
                // 매칭 유저 없음
                m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton,
                Localization.Get("text_key_arena_mismatch"),
                new string[]{ "text_key_ui_ok",
                        "text_key_ui_cancel" },
                new EventDelegate[][]{
                    new EventDelegate[] { CreateEventDelegate(this, "RequestArenaMatch") },
                    new EventDelegate[] { CreateEventDelegate(this, "ResetArenaMatchingUI") }
                    }, bTimer: false);
            }
            else
            {
                // Existing bots are removed before the new opponent is added.
                TM_ResMGR.a_inst.ClearBOTs();

                TM_StageData vStageData =
                        TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, m_iMapID);

                // Defaults used unless the stage has exactly two bot entries: origin, no rotation,
                // enemy relation and range 12.
                Vector3 vBotPos = Vector3.zero;
                Vector3 vBotRot = Vector3.zero;
                TM_RelationType eRelation = TM_RelationType.enemy;
                float fBotRange = 12f;

                if (vStageData != null && vStageData.a_vStageBotData != null)
                {
                    TM_StageBotData[] vSTAGEBOTDATA = TM_Util.ListToArray<TM_StageBotData>(vStageData.a_vStageBotData);

                    if (vSTAGEBOTDATA != null && vSTAGEBOTDATA.Length == 2)
                    {
                        //위치 정보
                        vBotPos = vSTAGEBOTDATA[1].a_vPosition;
                        vBotRot = vSTAGEBOTDATA[1].a_vRotation;

                        //관계도
                        eRelation = vSTAGEBOTDATA[1].a_eRelation;

                        //봇 탐지 반경 정보
                        fBotRange = vSTAGEBOTDATA[1].a_fRange;
                    }
                }

                TM_ResMGR.a_inst.AddBOT(vITEMs, vSKILLs, lExp, eClassType, strNickName,
                                    vBotPos, vBotRot, eRelation, fBotRange, strGuildName, iGuildSymbolID);
                StartCoroutine(ArenaPayment());
            }
        }
        else if (0 < lTargetNo)
        {
            TM_Session vHost = TM_ResMGR.a_inst.a_vNetworkCtrl
                                .GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);

            vHost.SendCS_PVP_REQ(m_iMapID,
                        lTargetNo, iArenaSerialNo);
        }
    }

    /// <summary>
    /// Shows the refresh countdown as minutes and seconds, e.g. 125.4 seconds shows 2 and 5.
    /// </summary>
    private void UpdateRankingRefreshTime()
    { 
        if (null == m_vRankingRefreshTimeLabel)
        {
            return;
        }

        TimeSpan vTS = TimeSpan.FromSeconds(m_fRankingRefreshTime);

        ResetFormatKEY(m_vRankingRefreshTimeLabel, "text_key_ui_ranking_refresh_time_format",
            vTS.Minutes, vTS.Seconds);
    }

    /// <summary>
    /// While the countdown is positive nothing happens. At exactly 0 one bot request is started,
    /// and the reset to -1 stops it from repeating.
    /// </summary>
    private void UpdateWaitingQueue()
    {
        if (m_fMatchWatingTime > 0f)
        {
            return;
        }

        if (m_fMatchWatingTime == 0f)
        {
            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl
                                .DoAPI_1VS1ARENA_BOT(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO,
                    m_vMainchar.a_vCharacterDB.a_lSerialNO));
        }

        m_fMatchWatingTime = -1f;
    }

    /// <summary>
    /// Sends the fee code, the arena serial stored by the match result and the tutorial flag as 1
    /// or 0.
    /// </summary>
    private void StartArenaPayment()
    {
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl
            .DoAPI_1VS1ARENA_START_PAYMENT(m_vMainchar.a_vCharacterDB.a_lSerialNO,
            m_btFeeType, m_vMainchar.a_vCharacterDB.a_iArenaSerialNo, (byte)(m_isTutorial? 1:0)));
    }

    /// <summary>
    /// Hides the wait view, runs the tutorial end callback once if set, then loads the arena stage.
    /// A missing wait view or stage controller stops it before loading.
    /// </summary>
    public void ArenaStart()
    {

        if (null == m_vMatchWait)
        {
            return;
        }

        m_vMatchWait.SetActive(false);

        if (null == m_vStageCtrl)
        {
            return;
        }
        if (m_isTutorial && null != m_vTutorialEnd)
        {
            m_vTutorialEnd.Execute();
            m_isTutorial = false;
        }
        m_vStageCtrl.a_iStageID = m_iMapID;
        m_vStageCtrl.LoadScene();
    }

    /// <summary>
    /// Does nothing without a stage controller; otherwise the payment call waits until the end of
    /// the current frame.
    /// </summary>
    public IEnumerator ArenaPayment()
    {
        if (null == m_vStageCtrl)
        {
            yield break;
        }

        yield return new WaitForEndOfFrame();

        StartArenaPayment();
    }

    /// <summary>
    /// The reward popup is kept in m_vRequestMsgUI so OnClose destroys it first; it gets the
    /// remaining time and league.
    /// </summary>
    public void OnWeeklyRewarLook()
    {
        TM_SquareUI vUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;

        if (null == vUI)
        {
            return;
        }

        m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/popup_arena_reward",
            vUI.a_vPopupUIs.transform, null);
        TM_ArenaRewardCtrl vRewardCtrl = (null == m_vRequestMsgUI) ? null :
            m_vRequestMsgUI.GetComponent<TM_ArenaRewardCtrl>();

        if (null == vRewardCtrl)
        {
            return;
        }
        vRewardCtrl.a_fRewardRemainTime = m_vMainchar.a_vCharacterDB.a_fArenaRewardRemainTime;
        vRewardCtrl.ResetWeeklyRewardCtrl(m_vMainchar.a_vCharacterDB.a_eArenaleague);
    }
    private enum BUTTON : int
    {
        Normal,
        Odin,
        Cancel,
        Count
    }

    /// <summary>
    /// With the check on, a click turns premium off. With it off, premium turns on directly if
    /// do-not-see-again is saved; otherwise a warning whose OK accepts premium is shown with its
    /// do-not-see-again option.
    /// </summary>
    public void OnClickPremiumBattle()
    {
        if (m_vPremiumBattleCheck.activeSelf)
        {
            AcceptPremiumBattle(false);
        }
        else
        {
            if (TM_ResMGR.a_inst.a_bArenaDoNotSeeAgain)
            {
                AcceptPremiumBattle(true);
            }
            else
            {
                m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_premium_battle_warning")
                , new string[2] { "text_key_ui_ok", "text_key_ui_cancel"},
                new EventDelegate[][] { new EventDelegate[1]{CreateEventDelegate(this,"AcceptPremiumBattle", true) }, 
                    new EventDelegate[1] });
                TM_MessageBoxCtrl msgCtrl = m_vRequestMsgUI.GetComponent<TM_MessageBoxCtrl>();
                if (msgCtrl == null) return;

                msgCtrl.a_vDoNotSeeAgain.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Switches the premium currency between odin and arena key, saves it to local config, swaps
    /// the start buttons and redraws rewards and costs for the new currency.
    /// </summary>
    public void AcceptPremiumBattle(bool bAccept)
    {
        TM_ResMGR.a_inst.a_eArenaPremiumType = (bAccept) ? TM_ShopPriceType.odin : TM_ShopPriceType.arenakey;
        m_vPremiumBattleCheck.SetActive(bAccept ? true : false);

        TM_ResMGR.a_inst.SaveLocalConfig(TM_ResMGR.a_iBundleVersion);

        m_vButtons[(int)BUTTON.Normal].SetActive(bAccept ? false : true);
        m_vButtons[(int)BUTTON.Odin].SetActive(bAccept ? true : false);

        ResetFixedRewardData();
    }

    public void OnClick_ArenaInfo()
    {
        TM_UIBase.a_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY), null);
    }

    /// <summary>
    /// Write-only setters used from outside to feed the countdown and tutorial fields.
    /// </summary>
    public float a_fRankingRefreshTime { set { m_fRankingRefreshTime = value; } }
    public bool IsTutorial { set { m_isTutorial = value; } }
    public EventDelegate a_vTutorialEnd { set { m_vTutorialEnd = value; } }
}
