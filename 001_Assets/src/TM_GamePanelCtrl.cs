/*
 * Drives the in-game HUD for a stage: HP and EXP gauges, the play timer and its time-based star
 * rating, the potion button with its recharge and cooldown, the auto-play and consecutive-hunt
 * toggles, player lists, raid bot panels with damage shares, and the gold and item gain labels.
 * InitStageInfo sets m_eStageType and InitStageResult sets m_vStageData; most timed work stays
 * idle until both are set and ResetTimer clears m_bPause. UpdateUI is the update entry point. It
 * runs UpdateTimer, which adds Time.deltaTime and so expects one call per frame, dispatches
 * stage-specific work, then ticks revival timers and auto potion use. Earned gold and items go to
 * the game-room host under request indexes kept in m_vDicSaveResource, and every later send
 * repeats the entries still pending there.
 */
#define MACRO_TS
using System;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// Exposes the HUD under the TMComponent menu; every serialized reference below is wired in the
/// inspector, and most methods index those arrays directly without bounds checks, so the array
/// sizes set in the scene are part of the contract.
/// </summary>
[AddComponentMenu("TMComponent/GamePanel Ctrl")]
// ---------------------------------------------
public class TM_GamePanelCtrl : TM_SimpleComp
{

    #region typedef and enum

    /// <summary>
    /// Indexes into m_vAutoUsePotionButton: slot 0 is the "use" button and slot 1 the "not use"
    /// button, and the two are kept in opposite active states.
    /// </summary>
    enum TM_AutoUsePotion
    {
        Use,
        NotUse
    }

    /// <summary>
    /// Indexes into m_vPlayerListButtons, as noted on that field: 0 is the subjugate list button
    /// and 1 the battlefield list button.
    /// </summary>
    enum TM_PlayerlistType
    {
        Subjugate,
        Battlefield
    }
    #endregion

    #region enum TM_GainType
    /// <summary>
    /// Indexes into m_vGainResource and m_vCurrentGainItemLabel, so slot 0 of each shows gold and
    /// slot 1 shows items.
    /// </summary>
    enum TM_GainType
    {
        Gold,
        Item
    }
    #endregion

    #region vars

    [SerializeField] protected TM_GaugeCtrl            m_vCharEXP                     = null;
    [SerializeField] protected TM_GaugeCtrl            m_vCharHP                      = null;
    [SerializeField] protected UILabel                 m_vCharHPValue                 = null;
    [SerializeField] protected UILabel                 m_vCharEXPValue                = null;
    /// <summary>
    /// Two objects whose active states OnClickArenaBackButton flips together, so they should start
    /// in opposite states.
    /// </summary>
    [SerializeField] protected GameObject[]            m_vBackButtonObj               = null;
    [SerializeField] protected UILabel                 m_vCharLevel                   = null;
    /// <summary>
    /// Gauges that ResetUnitGaugeHP binds to units; the slot is the unit index after any
    /// move-to-boss offset is removed.
    /// </summary>
    [SerializeField] protected TM_GaugeCtrl[]          m_vUnitGaugeHPs                = null;
    /// <summary>
    /// Pool of move-to-boss buttons; ResetUnitGaugeHP hands out the first inactive one, and
    /// MoveToBoss finds the enemy holding the clicked one.
    /// </summary>
    [SerializeField] protected GameObject[]            m_vMoveToBossBTNs              = null;
    [SerializeField] protected UILabel                 m_vTimer                       = null;
    [SerializeField] protected UILabel                 m_vSingleTimer                 = null;
    [SerializeField] protected GameObject[]            m_vCharacterIcons              = null;
    /// <summary>
    /// Auto-play buttons indexed by the integer value of TM_AutoPlayType; InitAutoPlayButton
    /// activates only the entry matching the current type.
    /// </summary>
    [SerializeField] protected GameObject[]            m_vAutoPlay                    = null;
    [SerializeField] protected GameObject[]            m_vPlayerListButtons           = null; //[0] : Subjugate, [1] : Battlefield
    [SerializeField] protected TM_BattlefieldPlayerListCtrl m_vBattlefieldPlayerListCtrl = null;
    [SerializeField] protected TM_SubjugatePlayerListCtrl  m_vSubjugatePlayerListCtrl  = null;
    [SerializeField] protected TM_CutsceneCtrl         m_vCutsceneCtrl                = null;
    /// <summary>
    /// Star objects indexed by eTimePerStar, read through GetTimePerStar so that ResetTimePerStar
    /// can show exactly one rating at a time.
    /// </summary>
    [SerializeField] protected GameObject[]            m_vTPS                         = null;
    [SerializeField] protected GameObject              m_vPotionObject                = null;
    [SerializeField] protected UILabel                 m_vPotionCountLabel            = null;
    [SerializeField] protected UISprite                m_vPotionFillAmount            = null;
    [SerializeField] protected UISprite                m_vPotionEnable                = null;
    [SerializeField] protected UISprite                m_vPotionDisable               = null;
    [SerializeField] protected UILabel                 m_vPotionCollTimeLabel         = null;
    [SerializeField] protected GameObject              m_vPauseButton                 = null;
    [SerializeField] protected GameObject              m_vArenaExitButton             = null;
    /// <summary>
    /// Per-bot raid panels; InitPlayerListButton enables one for each entry in
    /// TM_ResMGR.a_inst.a_vBOTs, so this array needs at least that many elements.
    /// </summary>
    [SerializeField] protected GameObject[]            m_vBotInfo                     = null;
    [SerializeField] protected TM_GaugeCtrl[]          m_vBotHP                       = null;
    [SerializeField] protected UILabel[]               m_vBotName                     = null;
    [SerializeField] protected UISprite[]              m_vBotIcon                     = null;
    [SerializeField] protected UILabel[]               m_vBotHPValue                  = null;
    [SerializeField] protected GameObject              m_vRaidHostObject              = null;
    [SerializeField] protected UILabel                 m_vPlayerPointLabel            = null;
    /// <summary>
    /// Damage rows: slot 0 carries the player's nickname and slots 1 and 2 the bot names set by
    /// ResetBotName, matching the row indexes chosen in CalculateDamage.
    /// </summary>
    [SerializeField] protected UILabel[]               m_vDamageBarCharName           = null;
    [SerializeField] protected UILabel[]               m_vDamageCalcLabel             = null;
    [SerializeField] protected UILabel[]               m_vDamageCalcPercentLabel      = null;
    [SerializeField] protected UILabel[]               m_vDamageCalcTitleLabel        = null;
    [SerializeField] protected UISlider[]              m_vDamageSlider                = null;
    [SerializeField] protected GameObject[]            m_vBotRivivalButton            = null;
    [SerializeField] protected GameObject[]            m_vAutoUsePotionButton         = null;
    [SerializeField] protected UILabel[]               m_vAutoUsePotionPercentLabels  = null;
    /// <summary>
    /// Last star rating shown; ResetTimePerStar only touches the star objects when a newly computed
    /// rating differs from this value.
    /// </summary>
    protected TM_StageResult                           m_eCurrentResult               = TM_StageResult.None;
    [SerializeField] protected UnityEngine.GameObject[] m_vConsecutivelyState         = null;
    [SerializeField] protected UnityEngine.GameObject[] m_vGainResource               = null;
    [SerializeField] protected UILabel[]               m_vCurrentGainItemLabel        = null;
    [SerializeField] protected GameObject              m_vBotGradeObject              = null;
    [SerializeField] protected UILabel                 m_vArenaBotGrade               = null;
    [SerializeField] protected UILocalize              m_vArenaMatchingState          = null;
    [SerializeField] protected TM_ChatPreViewCtrl      m_vChatPreView                 = null;
    [SerializeField] protected GameObject[]            m_vBuffIcon                    = null;
    [SerializeField] protected TM_BattleFieldTeamGaugeCtrl m_vBattleFieldTeamGaugeCtrl = null;
    [SerializeField] protected TM_KickVoteCtrl         m_vKickVoteCtrl                = null;
    [SerializeField] protected GameObject              m_vKickFailMessage             = null;
    /// <summary>
    /// Two toggles for fixed-location mode: slot 0 active means fixed (see a_IsFixedLocation), slot
    /// 1 active means free; OnSwitchFixLocation flips both together.
    /// </summary>
    [SerializeField] protected GameObject[]            m_vFixLocations                = null;
    [SerializeField] protected UILabel                 m_vWorldLocalLabel             = null;
    [SerializeField] protected GameObject              m_vWorldLocalDisplay           = null;
    [SerializeField] protected TM_StageCtrl            m_vWorldLocal                  = null;
    [SerializeField] protected UILabel                 m_vStageNameLabel              = null;
    [SerializeField] protected GameObject              m_vBuffUI                      = null;

    /// <summary>
    /// Reward send requests keyed by request index; this class adds entries but never removes them,
    /// and every SendPacket_Reward call resends each one. The dictionary is exposed through
    /// a_dicSavePacket.
    /// </summary>
    protected Dictionary<int, TM_SendResourceType>     m_vDicSaveResource             = new Dictionary<int, TM_SendResourceType>();
    /// <summary>
    /// Last saved totals recorded by SetSavedResource; GetNotSavedExp and GetNotSavedGold report
    /// how far the current stage totals exceed them.
    /// </summary>
    protected long                                     m_lSavedExp                    = 0;
    protected long                                     m_lSavedGold                   = 0;
    protected TM_StageData                             m_vStageData                   = null;
    protected GameObject                               m_vPopupChatUI                 = null;
    protected TM_ItemBase                              m_vStageItem                   = null;

    /// <summary>
    /// Last gold value shown on the gain label; starting at -1 makes the first AddGold call always
    /// differ from it and refresh the label.
    /// </summary>
    protected long                                     m_lGainGold                    = -1;
    /// <summary>
    /// Last per-minute gold rate shown for subjugate and battlefield; -1 likewise forces the first
    /// refresh.
    /// </summary>
    protected long                                     m_lCompareGold                 = -1;
    /// <summary>
    /// Seconds of play since ResetTimer, advanced only while unpaused; it drives the timer labels,
    /// the star rating and the gold-per-minute rate.
    /// </summary>
    protected float                                    m_fTimer                       = 0;
    /// <summary>
    /// Starts paused, so UpdateTimer does nothing until ResetTimer or PauseTimer(false) is called.
    /// </summary>
    protected bool                                     m_bPause                       = true;
    /// <summary>
    /// Bot chosen by the last NeedOdinCheck; RivivalBotHP revives this bot once the revival request
    /// completes, so the two must refer to the same selection.
    /// </summary>
    int                                                m_iCurrentSelectBot            = 0;
    /// <summary>
    /// Odin cost of one bot revival; NeedOdinCheck refuses when the account has less and the same
    /// amount is passed to the revival API.
    /// </summary>
    const int                                          m_iNeedRivivalOdin             = 100;
    /// <summary>
    /// Raid boss max HP written through a_iRaidBossHP; UpdateDamageUI divides by one hundredth of
    /// it to get each share.
    /// </summary>
    int                                                m_iRaidBossHP                  = 0;
    /// <summary>
    /// Damage share per row, as a fraction from the percentage in UpdateDamageUI: 0 for the player,
    /// 1 and 2 for the bots.
    /// </summary>
    float[]                                            m_fRaidContribution            = new float[3];

    /// <summary>
    /// Last request index handed out; it is incremented before each new reward request, so the
    /// first issued index is 1.
    /// </summary>
    protected int                                      m_iResourceREQIndex            = 0;

    /// <summary>
    /// Seconds accumulated toward the next periodic resource save in SaveResourceTimer.
    /// </summary>
    protected float                                    m_fSaveTime                    = 0.0f;

    /// <summary>
    /// Starts at the count sentinel, which matches no switch case here, so stage-dependent branches
    /// do nothing until InitStageInfo assigns the real type.
    /// </summary>
    protected TM_StageType                             m_eStageType                   = TM_StageType.count;

    /// <summary>
    /// Unit indexes at or above this value ask ResetUnitGaugeHP to also claim a move-to-boss
    /// button; the gauge slot is then the index modulo 100.
    /// </summary>
    protected const int                                m_iUseMoveToBossBTN            = 100;

    /// <summary>
    /// Unit indexes above this value get no HUD gauge at all.
    /// </summary>
    protected const int                                m_iNoUnitGaugeHP               = 254;

    /// <summary>
    /// Potions left before a recharge is needed in plunder and battlefield; -1 means it has not yet
    /// been seeded from the stage data by UpdatePotion.
    /// </summary>
    protected int                                      m_iRechargePotionCount         = -1;
    /// <summary>
    /// Seconds accumulated toward the next potion recharge in UpdatePotionRecharge.
    /// </summary>
    protected float                                    m_fRechargePotionTime          = 0;

    /// <summary>
    /// Remaining potion cooldown in seconds. It starts at 1, so in battlefield and subjugate a
    /// potion can only be used online after PotionCoolTime has counted it down to zero or below.
    /// </summary>
    protected float                                    m_fPotionCoolTime              = 1.0f;
    #endregion

    #region accessor
    public TM_GaugeCtrl             a_vCharEXP                   { get { return m_vCharEXP; } }
    public TM_GaugeCtrl             a_vCharHP                    { get { return m_vCharHP; } }
    public UILabel                  a_vCharLevel                 { get { return m_vCharLevel; } }
    public float                    a_fTimer                     { get { return m_fTimer; } }
    public TM_StageType             a_vStageType                 { get { return m_eStageType; } }
    public int                      a_iRaidBossHP                { set { m_iRaidBossHP = value; } }
    public float[]                  a_fRaidContribution          { get { return m_fRaidContribution; } }
    public TM_CutsceneCtrl          a_vCutsceneCtrl              { get { return m_vCutsceneCtrl; } }
    public TM_BattlefieldPlayerListCtrl a_vBattlefieldPlayerListCtrl { get { return m_vBattlefieldPlayerListCtrl; } }
    public TM_ChatPreViewCtrl       a_vChatPreView               { get { return m_vChatPreView; } }
    public int                      a_iResourceREQIndex          { get { return m_iResourceREQIndex; } set { m_iResourceREQIndex = value; } }
    public TM_ItemBase              a_vStageItem                 { get { return m_vStageItem; } set { m_vStageItem = value; } }
    /// <summary>
    /// True while fixed-location mode is on, read from the active state of the first fix-location
    /// toggle.
    /// </summary>
    public bool a_IsFixedLocation
    {
        get
        {
            return m_vFixLocations[0].activeSelf;
        }
    }
    public Dictionary<int, TM_SendResourceType> a_dicSavePacket  { get { return m_vDicSaveResource; } }
    public int a_iRechargePotionCount { get { return m_iRechargePotionCount; } set { m_iRechargePotionCount = value; } }

    public TM_BattleFieldTeamGaugeCtrl a_vBattleFieldTeamGaugeCtrl { get { return m_vBattleFieldTeamGaugeCtrl; } }
    public TM_KickVoteCtrl          a_vKickVoteCtrl              { get { return m_vKickVoteCtrl; } }
    public GameObject               a_vKickFailMessage           { get { return m_vKickFailMessage; } }
    public GameObject               a_vBuffUI                    { get { return m_vBuffUI; } }
    #endregion

    #region system
    // Behaviour event
    // ---------------------------------------------
    protected override void Awake()
    {
        // Potion state is read from the account and the current stage DB as soon as the panel
        // wakes, before any stage init call.
        base.Awake();

        UpdatePotion();
    }

    /// <summary>
    /// Refreshes the potion count label and the enabled or disabled potion sprite for the current
    /// stage. It returns quietly when the character DB or the stage DB for the current stage ID is
    /// missing.
    /// </summary>
    public void UpdatePotion()
    {
        TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vCharacterDB == null)
        {
            return;
        }

        TM_StageDB vStageDB = vCharacterDB.GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);
        if (vStageDB == null)
        {
            return;
        }

        switch (vStageDB.a_vStageData.a_eType)
        {
            case TM_StageType.arena:
            case TM_StageType.realtimeduel:
                // Arena and real-time duel show no potion button at all.
                m_vPotionObject.SetActive(false);
                break;
            case TM_StageType.plunder:
            case TM_StageType.battlefield:
                #region 물약 회복
                // Seeds the recharge count once per panel: the stage's serviceable potion limit,
                // lowered to the owned potion count if fewer are owned. For example a limit of 5
                // with 3 owned gives 3.
                if (m_iRechargePotionCount == -1)
                {
                    m_iRechargePotionCount = vStageDB.a_vStageData.a_btServiceablePotion;

                    if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion <= m_iRechargePotionCount)
                    {
                        m_iRechargePotionCount = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion;
                    }
                }

                long lPotionCount = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion;
                // Owned counts of 1000 or more switch to a thousands format key and are divided by
                // 1000 with integer division, so 2500 owned is shown as 2 alongside the recharge
                // count.
                string strPotionCountFormatKey = lPotionCount >= 1000 ? "text_key_ui_format_potion_count" : "text_key_ui_format_chapter_star_count";
                lPotionCount = lPotionCount >= 1000 ? lPotionCount / 1000 : lPotionCount;

                ResetFormatKEY(m_vPotionCountLabel, strPotionCountFormatKey, m_iRechargePotionCount, lPotionCount);

                // The button is usable only when the account owns at least one potion and the
                // recharge count is above zero.
                bool bPotionEnable = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion <= 0 || m_iRechargePotionCount <= 0 ? false : true;
                m_vPotionEnable.enabled = bPotionEnable;
                m_vPotionDisable.enabled = !bPotionEnable;
                #endregion
                break;
            default:
                #region 일반 보상
                // A serviceable value of 255 makes the label show the owned potion count instead
                // of the remaining allowance.
                if (vStageDB.a_vStageData.a_btServiceablePotion == 255)
                {
                    ResetFormatKEY(m_vPotionCountLabel, "text_key_ui_format_val", TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion);
                }
                else
                {
                    if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion <= 0)
                    {
                        ResetFormatKEY(m_vPotionCountLabel, "text_key_ui_format_val", 0);
                    }
                    else
                    {
                        // Remaining allowance is the stage limit minus potions already used this
                        // stage; for example a limit of 5 with 2 used shows 3.
                        ResetFormatKEY(m_vPotionCountLabel, "text_key_ui_format_val", vStageDB.a_vStageData.a_btServiceablePotion - TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount);
                    }
                }

                // This branch only switches the button to its disabled look, when no potions are
                // owned or the allowance is used up.
                if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion <= 0 || vStageDB.a_vStageData.a_btServiceablePotion - TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount <= 0)
                {
                    m_vPotionEnable.enabled = false;
                    m_vPotionDisable.enabled = true;
                }
                #endregion
                break;
        }
    }

    #region Init stage plunder/subjugate/arena/raid button.
    /// <summary>
    /// Sets up the auto-potion buttons, the auto-hunt state and the consecutive-hunt markers; it
    /// reads m_eStageType, so InitStageInfo must run first for the stage-specific cases to apply.
    /// </summary>
    public void InitAutoSetting(bool bShow)
    {
        SetAutoUsePotion();

        SetStageAutoHuntCheck(bShow);
        SetConsecutivelyCheck();
    }

    private void SetAutoUsePotion()
    {
        // Resets the per-stage used potion count that the default branch of UpdatePotion and
        // OnClickPotion subtract from the allowance.
        TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount = 0;

        switch (m_eStageType)
        {
            case TM_StageType.subjugate:
                // The Use and NotUse buttons mirror the stored auto-potion state (1 means on) and
                // are kept in opposite states.
                m_vAutoUsePotionButton[(int)TM_AutoUsePotion.Use].SetActive(TM_ResMGR.a_inst.a_iSubjugateAutoUsePotionState == 1 ? true : false);
                m_vAutoUsePotionButton[(int)TM_AutoUsePotion.NotUse].SetActive(m_vAutoUsePotionButton[(int)TM_AutoUsePotion.Use].activeSelf == false ? true : false);
                break;
            case TM_StageType.battlefield:
                m_vAutoUsePotionButton[(int)TM_AutoUsePotion.Use].SetActive(TM_ResMGR.a_inst.a_iBattleFieldAutoUsePotionState == 1 ? true : false);
                m_vAutoUsePotionButton[(int)TM_AutoUsePotion.NotUse].SetActive(m_vAutoUsePotionButton[(int)TM_AutoUsePotion.Use].activeSelf == false ? true : false);
                break;
        }

        UpdateAutoPotionPercentLabel();
    }

    /// <summary>
    /// In mission stages, when auto play is off but a consecutive run is in progress, forces auto
    /// play to useactive so the run keeps fighting on its own.
    /// </summary>
    private void SetStageAutoHuntCheck(bool bShow)
    {
        // 연속은 레귤러에서만 사용.
        switch (m_eStageType)
        {
            case TM_StageType.mission:
            {
                // When the HUD is not shown, the automatic switch is skipped.
                if (false == bShow)
                    return;

                if (TM_AutoPlayType.none == TM_ResMGR.a_inst.a_eAutoPlayType && true == TM_GameMGR.a_bConsecutivelyFlag)
                {
                    // 연속 전투 상태인둥 체크 하지 않으면 연속전투체크로 변환 함.
                    OnSwitchAutoPlay(TM_AutoPlayType.useactive);

                    // The button at index 1 is retyped to useactive and becomes the only visible
                    // one of the first three auto-play buttons.
                    TM_AutoPlayButtonType vAuto = m_vAutoPlay[1].GetComponent<TM_AutoPlayButtonType>();
                    vAuto.a_Type = TM_AutoPlayType.useactive;

                    for (int i = 0; i < 3; i++)
                    {
                        if (i == 1)
                            m_vAutoPlay[i].SetActive(true);
                        else
                            m_vAutoPlay[i].SetActive(false);
                    }
                }
            }
            break;
            default:
                break;
        }
    }
    /// <summary>
    /// Re-syncs the consecutive-hunt markers in mission stages with the global flag, which can be
    /// changed from outside this panel.
    /// </summary>
    private void SetConsecutivelyCheck()
    {
        switch (m_eStageType)
        {
            case TM_StageType.mission:
            {
                for (int i = 0; i < m_vConsecutivelyState.Length; i++)
                {
                    m_vConsecutivelyState[i].SetActive(TM_GameMGR.a_bConsecutivelyFlag ? true : false); // 외부 적인 요소로 비활성화 할수 있으니 재체크.
                }
            }
            break;
        }
    }
    #endregion

    /// <summary>
    /// 연속 사냥 해제
    /// </summary>
    public void CancelConseutively()
    {
        // Asks for confirmation; the OK button calls OffConsecutively by method name through
        // CreateEventDelegate, and the cancel slot holds a one-element delegate array with no
        // delegate set.
        TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_ask_cancel_consecutively"), new string[] { "text_key_ui_ok", "text_key_ui_cancel" }, new EventDelegate[][]
        {
            new EventDelegate[] {CreateEventDelegate(this, "OffConsecutively")},
            new EventDelegate[1]
        }, true);
    }

    /// <summary>
    /// Shows or hides every gain label object (gold and item) together.
    /// </summary>
    public void ShowGainResourceLabel(bool bActive)
    {
        for (int i = 0; i < m_vGainResource.Length; i++)
        {
            m_vGainResource[i].SetActive(bActive);
        }
    }

    /// <summary>
    /// 스테이지 결과 SET
    /// </summary>
    public void InitStageResult(TM_StageData vStageData)
    {
        m_vStageData = vStageData;
        m_eCurrentResult = TM_StageResult.None;
        ResetFormatKEY(m_vCurrentGainItemLabel[1], "text_key_ui_format_val_per_val_short", 0, m_vStageData.a_iDropMAX);
    }

    public void InitFixLocatinButton(TM_StageType eStageType)
    {
        // Both toggles start hidden; only battlefield and subjugate show slot 1, which leaves
        // a_IsFixedLocation false at the start.
        m_vFixLocations[0].SetActive(false);
        m_vFixLocations[1].SetActive(false);
        switch (eStageType)
        {
            case TM_StageType.battlefield:
            case TM_StageType.subjugate:                
                break;
            default:
                return;
        }
        m_vFixLocations[1].SetActive(true);
    }

    /// <summary>
    /// Shows the channel number only in battlefield and subjugate, read from the game-room host
    /// session's group ID.
    /// </summary>
    public void InitChannelDisplay(TM_StageType eStageType)
    {
        if (null == m_vWorldLocalDisplay)
        {
            return;
        }
            
        switch (eStageType)
        {
            case TM_StageType.battlefield:
            case TM_StageType.subjugate:
                m_vWorldLocalDisplay.SetActive(true);
                break;
            default:
                m_vWorldLocalDisplay.SetActive(false);
                return;
        }

        TM_Session vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
        if (null == vSession)
        {
            return;
        }

        if (null == m_vWorldLocalLabel)
        {
            return;
        }

        // Only the last five digits of the group ID are shown; for example a group ID of 1200042
        // is displayed as channel 42.
        ResetFormatKEY(m_vWorldLocalLabel, "text_key_ui_world_local_format", vSession.a_iGroupID % 100000);
    }

    /// <summary>
    /// Toggles fixed-location mode by flipping both toggle objects, then applies the new mode to
    /// the main character. It does nothing without a main character in an MMO UI.
    /// </summary>
    public void OnSwitchFixLocation(GameObject vSelf, GameObject vTarget)
    {
        TM_UIBaseMMO vBase = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
        if (null == vBase || null == vBase.a_vMainChar)
        {
            return;
        }

        if (vSelf != null && vTarget != null)
        {
            // Flipping both objects keeps the pair in opposite states, as a_IsFixedLocation
            // expects.
            vSelf.SetActive(!vSelf.activeSelf);
            vTarget.SetActive(!vTarget.activeSelf);
        }

        if (true == a_IsFixedLocation)
        {
            // 타겟이 존재하면 타켓을 해제 한다.
            if (null != vBase.a_vTargetCharCtrl)
            {
                // Entering fixed mode first drops any current target and calls MoveMAIN with the
                // main character itself.
                vBase.a_vTargetCharCtrl.SetTarget(false);
                vBase.a_vTargetCharCtrl = null;
                vBase.MoveMAIN(vBase.a_vMainChar);
            }

            vBase.a_vMainChar.OnEntryFixLocation();
        }
        else
        {
            vBase.a_vMainChar.OnDestroyFixLocation();
        }
    }

    /// <summary>
    /// Shows the auto-play button matching the stored auto type, or hides every button and forces
    /// the type to none when bShow is false.
    /// </summary>
    public void InitAutoPlayButton(TM_StageType eType, bool bShow)
    {
        #region RealtimeMode에서는 Auto 사용 할 수 없음.
        TM_CharacterDB vCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (null == vCharDB)
            return;

        if (false == bShow)
        {
            vCharDB.a_eAutoType = TM_AutoPlayType.none;
            for (int i = 0; i < m_vAutoPlay.Length; ++i)
            {
                m_vAutoPlay[i].SetActive(false);
            }
        }
        else
        {
            // The account-wide auto type from TM_ResMGR is copied into the character DB, and its
            // integer value picks which button to show.
            vCharDB.a_eAutoType = TM_ResMGR.a_inst.a_eAutoPlayType;

            for (int i = 0; i < m_vAutoPlay.Length; ++i)
            {
                if( i == (int)vCharDB.a_eAutoType )
                    m_vAutoPlay[i].SetActive(true);
                else
                    m_vAutoPlay[i].SetActive(false);
            }
        }
        #endregion
    }

    /// <summary>
    /// Arena replaces the pause button with the arena exit button; every other stage shows pause
    /// and hides exit. Without a pause button nothing changes.
    /// </summary>
    public void InitPauseButton(TM_StageType eType)
    {
        if (null == m_vPauseButton)
            return;

        switch(eType)
        {
            case TM_StageType.arena:
                {
                    m_vPauseButton.SetActive(false);
                    m_vArenaExitButton.SetActive(true);
                }
                break;
            default:
                {
                    m_vPauseButton.SetActive(true);
                    m_vArenaExitButton.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// Hides both player-list buttons and list panels, then shows the set that belongs to the stage
    /// type.
    /// </summary>
    public void InitPlayerListButton(TM_StageType eType)
    {
        foreach (GameObject vObj in m_vPlayerListButtons)
        {
            vObj.SetActive(false);
        }
        m_vBattlefieldPlayerListCtrl.gameObject.SetActive(false);
        m_vSubjugatePlayerListCtrl.gameObject.SetActive(false);
        switch (eType)
        {
            case TM_StageType.battlefield:
                m_vPlayerListButtons[(int)TM_PlayerlistType.Battlefield].SetActive(true);
                m_vBattlefieldPlayerListCtrl.gameObject.SetActive(true);
                // 전장 팀 게이지 UI 생성
                m_vBattleFieldTeamGaugeCtrl.gameObject.SetActive(true);
                // Battlefield also enables the team gauge and initializes it.
                m_vBattleFieldTeamGaugeCtrl.Init();
                break;
            case TM_StageType.plunder:
                m_vPlayerListButtons[(int)TM_PlayerlistType.Battlefield].SetActive(true);
                m_vBattlefieldPlayerListCtrl.gameObject.SetActive(true); 
                break;
            case TM_StageType.subjugate:
                m_vPlayerListButtons[(int)TM_PlayerlistType.Subjugate].SetActive(true);
                m_vSubjugatePlayerListCtrl.gameObject.SetActive(true);
                break;
            case TM_StageType.raid:
                {
                    // Raid shows one bot panel per configured bot and puts the player's nickname
                    // on damage row 0.
                    for (int i = 0; i < TM_ResMGR.a_inst.a_vBOTs.Length; ++i)
                    {
                        m_vBotInfo[i].SetActive(true);
                    }

                    m_vRaidHostObject.SetActive(true);
                    m_vDamageBarCharName[0].text = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName;
                }
                break;
            case TM_StageType.arena:
                break;
            case TM_StageType.territory:
                m_vDamageBarCharName[0].text = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName;
                break;
        }
    }

    /// <summary>
    /// Arena swaps the gain labels for the opponent's grade, drawn in the rating's color, and a
    /// matching-state text that depends on whether networking is available.
    /// </summary>
    public void InitArenaSetting(TM_CoreLevelData vCoreLevelData)
    {
        if (null == vCoreLevelData)
            return;

        ShowGainResourceLabel(false);

        m_vBotGradeObject.SetActive(true);

        string strRating = Localization.Get(vCoreLevelData.a_strRatingKEY);
        string strRatingHex = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)vCoreLevelData.a_iRatingCode);
        ResetFormatKEY(m_vArenaBotGrade, "text_key_format_rating_level_incolor", strRatingHex, strRating, vCoreLevelData.a_iRatingLevel);
        ResetLocalizeKEY(m_vArenaMatchingState, TM_UIBase.a_bCanUseNET ? "text_key_ui_arena_matching_live" : "text_key_ui_arena_matching_ai");
    }

    /// <summary>
    /// Records the stage type that the rest of the panel switches on, and shows a plunder stage
    /// name only when a territory config exists and it is not a defence.
    /// </summary>
    public void InitStageInfo(TM_StageData vData)
    {
        m_eStageType = vData.a_eType;

        switch(m_eStageType)
        {
            case TM_StageType.plunder:
            {
               if(null != TM_AccountMGR.a_inst.a_vTerritoryConfig && !TM_AccountMGR.a_inst.a_vTerritoryConfig.a_bPlunderDefence)
               {
                    m_vStageNameLabel.gameObject.SetActive(true);
                    m_vStageNameLabel.text = Localization.Get(TM_AccountMGR.a_inst.a_vTerritoryConfig.a_strPlunderNameKey);
               }
            }
            break;

            default:
            {
                m_vStageNameLabel.gameObject.SetActive(false);
            }
            break;
        }

    }

    /// <summary>
    /// Refreshes the battlefield player list contents when that panel is opened.
    /// </summary>
    public void OnOpenBattleFieldPlayerList()
    {
        if (m_vBattlefieldPlayerListCtrl)
        {
            m_vBattlefieldPlayerListCtrl.ResetBattlefieldPlayerList();
        }
    }

    /// <summary>
    /// Enables the back collider that closes the list, if one is given, then refreshes the
    /// subjugate player list.
    /// </summary>
    public void OnOpenSubjugatePlayerList(Collider2D vBackCollider)
    {
        if (null != vBackCollider)
        {
            vBackCollider.enabled = true;
        }

        if (null != m_vSubjugatePlayerListCtrl)
        {
            m_vSubjugatePlayerListCtrl.ResetSubjugatePlayerList();
        }
    }

    /// <summary>
    /// Binds a unit to a HUD HP gauge by index. Indexes above 254 are ignored. An index of 100 or
    /// more also claims the first free move-to-boss button for the unit and is then reduced modulo
    /// 100; for example 101 claims a button and uses gauge slot 1.
    /// </summary>
    public void ResetUnitGaugeHP(TM_UnitBase vUnit, string strNameKEY, int iIndex)
    {
        if (null == vUnit || m_iNoUnitGaugeHP < iIndex)
            return;

        if (m_iUseMoveToBossBTN <= iIndex)
        {
            iIndex %= m_iUseMoveToBossBTN;

            if (null != m_vMoveToBossBTNs)
            {
                for (int i = 0; i < m_vMoveToBossBTNs.Length; ++i)
                {
                    // Only an inactive button is free; it is assigned to the unit and activated,
                    // so each button stays tied to one unit.
                    if (false == m_vMoveToBossBTNs[i].activeSelf)
                    {
                        vUnit.a_vMoveToBossBTN = m_vMoveToBossBTNs[i];
                        m_vMoveToBossBTNs[i].SetActive(true);
                        break;
                    }
                }
            }
        }

        // Indexes outside the gauge array, or slots left empty, get no gauge even if a
        // move-to-boss button was assigned.
        if (0 > iIndex || m_vUnitGaugeHPs.Length <= iIndex || null == m_vUnitGaugeHPs[iIndex])
            return;

        vUnit.ResetUnitUI(m_vUnitGaugeHPs[iIndex], null, null);
        m_vUnitGaugeHPs[iIndex].ResetNameKEY(strNameKEY);
        // Marks the unit so its HUD element is hidden when it dies.
        vUnit.a_bHideUnitUIOnDIE = true;
    }

    /// <summary>
    /// Binds a bot to its bot HP gauge; in arena and duel the bot is also bound to unit gauge slot
    /// 1 under its nickname.
    /// </summary>
    public void ResetBotUI(TM_CharacterCtrl vBOT, int iIndex)
    {
        if (null == vBOT || 0 > iIndex || m_vBotHP.Length <= iIndex || null == m_vBotHP[iIndex])
            return;

        // The unit-UI check flag is cleared before binding the bot's gauge.
        vBOT.a_bCheckUnitUI = false;
        vBOT.ResetUnitUI(m_vBotHP[iIndex], null, null);

        switch (m_eStageType)
        {
            case TM_StageType.arena:
            case TM_StageType.duel:
                ResetUnitGaugeHP(vBOT, vBOT.a_strNickName, 1);
                break;
        }
    }
    #endregion

    #region callback
    // Update event
    // ---------------------------------------------
    protected virtual void UpdateTimer()
    {
        // Does nothing while paused or before InitStageResult has supplied stage data.
        if (m_bPause || null == m_vStageData)
            return;

        m_fTimer += Time.deltaTime;

        // Stage-specific timed work: potion recharge in battlefield and plunder, periodic resource
        // saving and potion cooldown in battlefield and subjugate, revival buttons in raid, and
        // points in territory.
        switch (m_vStageData.a_eType)
        {
            case TM_StageType.battlefield:
                UpdatePotionRecharge();
                SaveResourceTimer();
                PotionCoolTime(TM_StageType.battlefield);
                break;
            case TM_StageType.subjugate:
                SaveResourceTimer();
                PotionCoolTime(TM_StageType.subjugate);
                break;
            case TM_StageType.plunder:
                UpdatePotionRecharge();
                break;
            case TM_StageType.raid:
                BotRivivalUI();
                break;
            case TM_StageType.territory:
                UpdateTerritoryPlayerPoint();
                break;    
        }
        // 시간 표시
        TimeSpan vTime = System.TimeSpan.FromSeconds(m_fTimer);

        if (m_vTimer.gameObject.activeSelf)
        {
            ResetFormatKEY(m_vTimer, "text_key_ui_playtime2_value", vTime.Hours, vTime.Minutes, vTime.Seconds);
        }

        if (m_vSingleTimer.gameObject.activeSelf)
        {
            ResetFormatKEY(m_vSingleTimer, "text_key_ui_playtime2_value", vTime.Hours, vTime.Minutes, vTime.Seconds);
        }

        // The star rating is only recalculated while the main timer label is visible.
        if (null == m_vTimer || m_vTimer.gameObject.activeSelf == false)
            return;

        ResetTimePerStar();
    }

    /// <summary>
    /// Counts toward one potion recharge while the recharge count is below both the stage limit and
    /// the owned potions. The fill sprite drains by frame delta divided by the recharge time and
    /// wraps back to full when empty.
    /// </summary>
    protected void UpdatePotionRecharge()
    {
        if (m_iRechargePotionCount >= m_vStageData.a_btServiceablePotion || TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion <= m_iRechargePotionCount)
        {
            return;
        }

        m_fRechargePotionTime += Time.deltaTime;
        // The drain is capped at the current fill so it never goes below zero; for a 10 second
        // recharge at 0.02 s per frame, each frame removes 0.002.
        m_vPotionFillAmount.fillAmount -= Mathf.Min(m_vPotionFillAmount.fillAmount, TM_TimeMGR.a_inst.a_fDelta / m_vStageData.a_fRechargePotionTime);

        if (m_vPotionFillAmount.fillAmount <= 0)
        {
            m_vPotionFillAmount.fillAmount = 1f;
        }

        // When the recharge time passes, the count refills to the stage limit, or to the owned
        // potions if fewer, and the potion label is refreshed.
        if (m_fRechargePotionTime > m_vStageData.a_fRechargePotionTime)
        {
            // 물약 회복
            m_fRechargePotionTime = 0;
            m_vPotionFillAmount.fillAmount = 0;

            if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion <= m_vStageData.a_btServiceablePotion)
            {
                m_iRechargePotionCount = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion;
            }
            else
            {
                m_iRechargePotionCount = m_vStageData.a_btServiceablePotion;
            }
            UpdatePotion();
        }
    }

    /// <summary>
    /// Recomputes the star rating from whole elapsed seconds and, only when it changed, shows the
    /// matching star object and hides the other two.
    /// </summary>
    protected void ResetTimePerStar()
    {
        if (null == m_vStageData)
            return;

        // 변경 되었는지 확인
        TM_StageResult eStageResult = m_vStageData.CalcResult((long)a_fTimer);

        if (m_eCurrentResult == eStageResult)
            return;

        m_eCurrentResult = eStageResult;

        switch (m_eCurrentResult)
        {
            case TM_StageResult.Perfect:
                {
                    if (false == GetTimePerStar(eTimePerStar.perfect).activeSelf)
                        GetTimePerStar(eTimePerStar.perfect).SetActive(true);
                    if (true == GetTimePerStar(eTimePerStar.good).activeSelf)
                        GetTimePerStar(eTimePerStar.good).SetActive(false);
                    if (true == GetTimePerStar(eTimePerStar.notbad).activeSelf)
                        GetTimePerStar(eTimePerStar.notbad).SetActive(false);
                }
                break;
            case TM_StageResult.Good:
                {
                    if (false == GetTimePerStar(eTimePerStar.good).activeSelf)
                        GetTimePerStar(eTimePerStar.good).SetActive(true);
                    if (true == GetTimePerStar(eTimePerStar.perfect).activeSelf)
                        GetTimePerStar(eTimePerStar.perfect).SetActive(false);
                    if (true == GetTimePerStar(eTimePerStar.notbad).activeSelf)
                        GetTimePerStar(eTimePerStar.notbad).SetActive(false);
                }
                break;
            case TM_StageResult.NotBad:
                {
                    if (false == GetTimePerStar(eTimePerStar.notbad).activeSelf)
                        GetTimePerStar(eTimePerStar.notbad).SetActive(true);
                    if (true == GetTimePerStar(eTimePerStar.perfect).activeSelf)
                        GetTimePerStar(eTimePerStar.perfect).SetActive(false);
                    if (true == GetTimePerStar(eTimePerStar.good).activeSelf)
                        GetTimePerStar(eTimePerStar.good).SetActive(false);
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// Every 60 accumulated seconds, sends a resource save request unless a result window exists
    /// that is already flagged to save resources.
    /// </summary>
    private void SaveResourceTimer()
    {
        m_fSaveTime += Time.deltaTime;

        if(m_fSaveTime > 60)
        {
            m_fSaveTime = 0;

            TM_PlayUI vCurrentUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
            if (null == vCurrentUI || null == vCurrentUI.a_vResultUI || vCurrentUI.a_vResultUI.a_bDoSaveRES == false)
            {
                SendPacket_Reward(TM_SendResourceType.Resource, 0);
            }
        }
    }

    /// <summary>
    /// Moves the main character to the enemy that owns the clicked move-to-boss button. The search
    /// checks every enemy unit the MMO UI returns and stops at the first match.
    /// </summary>
    protected void MoveToBoss(int iIndex)
    {
        if (null == m_vMoveToBossBTNs || 0 > iIndex || m_vMoveToBossBTNs.Length <= iIndex ||
            null == m_vMoveToBossBTNs[iIndex])
        {
            return;
        }

        TM_UIBaseMMO vBase = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
        if (null == vBase || null == vBase.a_vMainChar)
        {
            return;
        }

        List<TM_AnimatableUnit> vList = vBase.GetUnitList<TM_AnimatableUnit>(vBase.a_vMainChar, TM_RelationType.enemy, null, null, 0, 0, true, true, true, true, false, false, false, -1);
        foreach (TM_AnimatableUnit vUnit in vList)
        {
            if (null != vUnit && vUnit.a_vMoveToBossBTN == m_vMoveToBossBTNs[iIndex])
            {
                vBase.MoveMAIN(vUnit);
                break;
            }
        }
    }

    /// <summary>
    /// 타이머 정지/실행
    /// </summary>
    /// <param name="bPause"></param>
    public virtual void PauseTimer(bool bPause)
    {
        // Freezes or resumes the play timer; while paused, UpdateTimer skips all timed work as
        // well.
        m_bPause = bPause;
    }

    /// <summary>
    /// The full timer and the single timer are mutually exclusive; one is shown whenever the other
    /// is hidden.
    /// </summary>
    public virtual void ShowTimer(bool bShow)
    {
        if (null == m_vTimer || null == m_vSingleTimer)
            return;

        m_vTimer.gameObject.SetActive(bShow);
        m_vSingleTimer.gameObject.SetActive(!bShow);
    }

    /// <summary>
    /// Starts the timer from zero and runs one update immediately so the labels show zero right
    /// away.
    /// </summary>
    public virtual void ResetTimer()
    {
        m_bPause = false;
        m_fTimer = 0;
        UpdateTimer();
    }

    /// <summary>
    /// Runs the timer tick, then, for subjugate and battlefield, the player-list revival timers and
    /// the auto potion check.
    /// </summary>
    public virtual void UpdateUI()
    {
        UpdateTimer();

        switch (m_eStageType)
        {
            case TM_StageType.subjugate:
                {
                    if (null != m_vSubjugatePlayerListCtrl)
                    {
                        m_vSubjugatePlayerListCtrl.CalcRevivalTimer();
                    }
                    
                    AutoUsePotion(TM_StageType.subjugate);
                }
                break;
            case TM_StageType.battlefield:
                {
                    if (null != m_vBattlefieldPlayerListCtrl)
                    {
                        m_vBattlefieldPlayerListCtrl.CalcRevivalTimer();
                    }

                    AutoUsePotion(TM_StageType.battlefield);
                }
                break;
        }
    }

    /// <summary>
    /// Button handlers for the five move-to-boss buttons, each passing its own fixed index to
    /// MoveToBoss.
    /// </summary>
    public void OnMoveToBoss0()
    {
        MoveToBoss(0);
    }

    public void OnMoveToBoss1()
    {
        MoveToBoss(1);
    }

    public void OnMoveToBoss2()
    {
        MoveToBoss(2);
    }

    public void OnMoveToBoss3()
    {
        MoveToBoss(3);
    }

    public void OnMoveToBoss4()
    {
        MoveToBoss(4);
    }

    /// <summary>
    /// 연속 사냥 완전 해제
    /// </summary>
    public void OffConsecutively()
    {
        for (int i = 0; i < m_vConsecutivelyState.Length; i++)
        {
            m_vConsecutivelyState[i].SetActive(false);
        }
        TM_GameMGR.a_bConsecutivelyFlag = false;

        TM_PlayUI vPlayUI = (TM_UIBase.a_vCurrentUI as TM_PlayUI);
        if (null != vPlayUI)
        {
            if (TM_AutoUpdateMsgType.None != vPlayUI.a_eAutoUpdate)
                vPlayUI.a_eAutoUpdate = TM_AutoUpdateMsgType.After_Completion_Progress;
        }
    }


    /// <summary>
    /// 아레나 경기에서 나가기
    /// </summary>
	public void OnExitArenaScene()
    {
        TM_PlayUI vPlayUI = (TM_UIBase.a_vCurrentUI as TM_PlayUI);
        if (null == vPlayUI)
        {
            return;
        }

        // Offline, leaving counts as a lost PvP and fires the end-of-PvP trigger locally; online,
        // a give-up request is sent through the main character.
        if (!TM_UIBase.a_bCanUseNET)
        {
            vPlayUI.a_bPvpWinFlag = false;
            // 아레나 이벤트를 호출 한다.
            TM_GameMGR.a_inst.DoTRIGGER(TM_TriggerType.endpvp, this);
        }
        else
        {            
            vPlayUI.a_vMainChar.SendCC_ARENAGIVEUP();
        }
    }

    /// <summary>
    /// 연출의 Pause를 풀면서 게임을 재개한다
    /// </summary>
    public void OpenPopupPause()
    {
        // Locks the main character for the cutscene and resumes it. Nothing happens unless the
        // cutscene controller is active in the hierarchy.
        TM_PlayUI vPlayUI = (TM_UIBase.a_vCurrentUI as TM_PlayUI);

        if (null == m_vCutsceneCtrl || !m_vCutsceneCtrl.gameObject.activeInHierarchy)
            return;

        if (null != vPlayUI)
        {
            vPlayUI.LockMainCharCutscene();
        }
        // 일시 정지를 해제 한다.
        m_vCutsceneCtrl.Execute();
    }

    /// <summary>
    /// 게임을 Pause 상태로 만든다.
    /// </summary>
    public void PopupGamePause()
    {
        TM_PlayUI vPlayUI = (TM_UIBase.a_vCurrentUI as TM_PlayUI);
        if (null == vPlayUI)
        {
            return;
        }
        // Opens the result window in its pause form; both flags are passed as true.
        vPlayUI.ResetResultWindow(true, true);
    }

    /// <summary>
    /// Shows only the character icon at iIndex; an index outside the array hides them all.
    /// </summary>
    public void ResetCharIcon(int iIndex)
    {
        for( int i=0;i<m_vCharacterIcons.Length;++i)
        {
            if (iIndex == i)
                m_vCharacterIcons[i].SetActive(true);
            else
                m_vCharacterIcons[i].SetActive(false);
        }
    }
    /// <summary>
    /// BOT UI 변경
    /// </summary>
    public void ResetBotIcon(int iSelect, int iIndex) 
    {
        // Maps bot class codes 1 to 3 to face sprites; any other code leaves the icon unchanged.
        switch (iIndex)
        {
            case 1: m_vBotIcon[iSelect].spriteName = "ui_face_berserker";   break;
            case 2: m_vBotIcon[iSelect].spriteName = "ui_face_assassin";   break;
            case 3: m_vBotIcon[iSelect].spriteName = "ui_face_wizard";   break;
        }
    }

    /// <summary>
    /// Writes the bot name both on its panel and on damage row iSelect + 1, since row 0 belongs to
    /// the player.
    /// </summary>
    public void ResetBotName(int iSelect,string strName)
    {
        m_vBotName[iSelect].text = strName;
        m_vDamageBarCharName[iSelect + 1].text = strName;
    }

    // 자동 전투 모드 설정
    public void OnSwitchAutoPlay(TM_AutoPlayType eType)
    {
        // Applies a new auto-play type to both the account-wide setting and the character DB, then
        // sends the main character's unit state to the server.
        TM_UIBaseMMO vBase = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
        if (null == vBase)
            return;

        TM_CharacterCtrl vMainCharCtrl = vBase.a_vMainChar;
        if (null == vMainCharCtrl)
            return;

        TM_CharacterDB vCharacterDB = vMainCharCtrl.a_vCharacterDB;
        if (null == vCharacterDB)
            return;

        TM_ResMGR.a_inst.a_eAutoPlayType = vCharacterDB.a_eAutoType = eType;

        vMainCharCtrl.SendCC_UNIT(false, true);
    }

    /// <summary>
    /// 자동전투시 자동 으로 타겟을 변경한다.
    /// </summary>
    public void SetTargetPosition()
    {
        // Picks a new auto target around the main character's current position, only online in an
        // MMO UI and only for the onlybasic and useactive auto types.
        TM_UIBaseMMO vBase = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
        // GameMMO 형식의 UI에서만 호출
        if (null == vBase || false == TM_UIBase.a_bCanUseNET)
            return;

        TM_CharacterCtrl vMainCharCtrl = vBase.a_vMainChar;
        if (null == vMainCharCtrl)
            return;

        TM_CharacterDB vCharacterDB = vMainCharCtrl.a_vCharacterDB;
        if (null == vCharacterDB)
            return;

        switch (vCharacterDB.a_eAutoType)
        {
            case TM_AutoPlayType.onlybasic:
            case TM_AutoPlayType.useactive:
                vMainCharCtrl.PickAutoTarget(new Vector3(vMainCharCtrl.transform.position.x, vMainCharCtrl.transform.position.y, vMainCharCtrl.transform.position.z));
                break;
        }

        return;
    }
    #endregion

    #region public method

    /// <summary>
    /// Returns the star object for a rating, or null when the array is missing or too short.
    /// </summary>
    private GameObject GetTimePerStar(eTimePerStar eTYPE)
    {
        if (null != m_vTPS && m_vTPS.Length > (int)eTYPE)
            return m_vTPS[(int)eTYPE];

        return null;
    }
    /// <summary>
    /// 채팅 버튼 클릭
    /// </summary>
    public void ClickChatIcon()
    {
        TM_UIBase.a_vCurrentUI.OpenChattingCTRL();
    }

    /// <summary>
    /// 상태 변경 알림
    /// </summary>
    public void Notify(TM_NotifyType eNotify, long lUnitID)
    {
        if (null == m_vStageData)
            return;

        switch (m_vStageData.a_eType)
        {
            case TM_StageType.plunder:
            case TM_StageType.battlefield: 
                {
                    if (null != m_vBattlefieldPlayerListCtrl)
                    {
                        m_vBattlefieldPlayerListCtrl.Notify(eNotify, lUnitID);
                    }
                }
                break;
            case TM_StageType.subjugate:
                {
                    if (null != m_vSubjugatePlayerListCtrl)
                    {
                        m_vSubjugatePlayerListCtrl.Notify(eNotify, lUnitID);
                    }
                }
                break;
        }
    }

    #region 물약 사용 회복
    /// <summary>
    /// Uses an HP potion for a living main character after checking the stage's potion rules.
    /// Online it sends a heal request; offline it counts the use, refreshes the label and restores
    /// HP locally.
    /// </summary>
    public void OnClickPotion()
    {
        if (null == m_vStageData)
            return;

        TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if (null == vUI)
            return;

        TM_CharacterCtrl vCtrl = vUI.a_vMainChar;
        if (null == vCtrl || 0 >= vCtrl.a_iHP)
        {
            return;
        }

        int iCount = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion;

        switch (m_vStageData.a_eType)
        {
            // Battlefield and plunder need owned potions and a recharge count above zero;
            // subjugate only needs owned potions.
            case TM_StageType.battlefield:
            case TM_StageType.plunder:
                if (0 >= iCount || m_iRechargePotionCount <= 0)
                {
                    return;
                }
                break;
            case TM_StageType.subjugate:
                if (0 >= iCount)
                {
                    return;
                }
                break;
            default:
                // Other stages need owned potions above the used count and an allowance left; for
                // example a limit of 3 with 3 used blocks further use.
                if (0 >= iCount || iCount <= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount || m_vStageData.a_btServiceablePotion - TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount <= 0)
                {
                    return;
                }
                break;
        }

        // 온라인
        if (vUI.a_bUseNET)
        {
            switch (m_vStageData.a_eType)
            {
                case TM_StageType.battlefield:
                case TM_StageType.subjugate:
                    // Battlefield and subjugate only send the request after the cooldown has
                    // reached zero, then restart the one-second cooldown and show its label; other
                    // stages send with no cooldown.
                    if (0 >= m_fPotionCoolTime)
                    {                        
                        m_fPotionCoolTime = 1.0f;
                        m_vPotionCollTimeLabel.gameObject.SetActive(true);
                        vCtrl.SendCS_DEFEND_REQ(3, 0, 0, vCtrl.a_iMaxHP, false);
                    }
                    break;
                default:
                    vCtrl.SendCS_DEFEND_REQ(3, 0, 0, vCtrl.a_iMaxHP, false);
                    break;
            }
            
        }
        // 오프라인
        else
        {
            TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount += 1;
            UpdatePotion();
            vCtrl.RecoveryHP();
        }
    }
    /// <summary>
    /// While cooling down, shows the remaining seconds to one decimal, counts down by frame time
    /// and keeps the button disabled. Afterwards it hides the label and re-enables the button when
    /// potions remain.
    /// </summary>
    protected void PotionCoolTime(TM_StageType eType)
    {
        if (0 < m_fPotionCoolTime)
        {
            ResetFormatKEY(m_vPotionCollTimeLabel, "text_key_ui_format_val", System.Math.Round(m_fPotionCoolTime, 1));
            m_fPotionCoolTime -= Time.deltaTime;
            m_vPotionEnable.enabled = false;
            m_vPotionDisable.enabled = true;
        }
        else
        {
            m_vPotionCollTimeLabel.gameObject.SetActive(false);
            switch (eType)
            {
                case TM_StageType.battlefield:
                    if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion > 0 && m_iRechargePotionCount > 0)
                    {
                        m_vPotionEnable.enabled = true;
                        m_vPotionDisable.enabled = false;
                    }
                    break;
                case TM_StageType.subjugate:
                    if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion > 0)
                    {
                        m_vPotionEnable.enabled = true;
                        m_vPotionDisable.enabled = false;
                    }
                    break;
            }
        }
    }
    #endregion

    #region Odin 사용 부활
    /// <summary>
    /// Handlers for the two bot revive buttons: each checks that bot and then starts the revival
    /// request for the fixed odin cost.
    /// </summary>
    public void OnClickBot1Resurrection()
    {
        if (false == NeedOdinCheck(0))
            return;

        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_BOT_RIVIVAL(m_iNeedRivivalOdin));
    }
    public void OnClickBot2Resurrection()
    {
        if (false == NeedOdinCheck(1))
            return;

        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_BOT_RIVIVAL(m_iNeedRivivalOdin));
    }
    /// <summary>
    /// Records the selected bot first, then refuses with a message when odin is short or the bot
    /// still has HP. It returns false quietly when the play UI or the bot is missing.
    /// </summary>
    private bool NeedOdinCheck(int iSelect)
    {
        m_iCurrentSelectBot = iSelect;

        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lOdin < m_iNeedRivivalOdin)
        {
            TM_UIBase.a_vCurrentUI.MessageBox_IsyetReady(TM_MBType.OneButton, Localization.Get("text_key_error_odin_shortage"), new string[] { "text_key_ui_ok" });
            return false;
        }
        // 캐릭터 HP를 체크 해본다.

        TM_PlayUI vCurrentUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if (null == vCurrentUI)
            return false;

        TM_CharacterCtrl vBotCtrl = vCurrentUI.GetBotChar(m_iCurrentSelectBot);
        if (null == vBotCtrl)
            return false;

        if (0 < vBotCtrl.a_iHP)
        {
            TM_UIBase.a_vCurrentUI.MessageBox_IsyetReady(TM_MBType.OneButton, Localization.Get("text_key_ui_char_have_hp"), new string[] { "text_key_ui_ok" });
            return false;
        }
        return true;
    }
    /// <summary>
    /// In raid, shows each bot's revive button only while that bot's HP is zero or below.
    /// </summary>
    private void BotRivivalUI()
    {
        TM_PlayUI vCurrentUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if (null == vCurrentUI)
            return;

        for (int i = 0; i < TM_ResMGR.a_inst.a_vBOTs.Length; ++i)
        {
            TM_CharacterCtrl vBotCtrl = vCurrentUI.GetBotChar(i);
            if (null == vBotCtrl)
                continue;

            m_vBotRivivalButton[i].SetActive(vBotCtrl.a_iHP <= 0 ? true : false);
        }
    }

    /// <summary>
    /// Uses a potion automatically when auto use is on for the stage and the main character's HP
    /// percentage is below the configured threshold; OnClickPotion still applies its own count and
    /// cooldown checks.
    /// </summary>
    private void AutoUsePotion(TM_StageType eType)
    {
        TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if (null == vUI)
            return;

        TM_CharacterCtrl vCtrl = vUI.a_vMainChar;
        if (null == vCtrl)
        {
            return;
        }

        switch (eType)
        {
            case TM_StageType.subjugate:
                if (TM_ResMGR.a_inst.a_SubjugateAutoUsePotion > vCtrl.a_fHPpercentage && TM_ResMGR.a_inst.a_iSubjugateAutoUsePotionState == 1)
                {
                    OnClickPotion();
                }
                break;
            case TM_StageType.battlefield:
                if (TM_ResMGR.a_inst.a_BattleFieldAutoUsePotion > vCtrl.a_fHPpercentage && TM_ResMGR.a_inst.a_iBattleFieldAutoUsePotionState == 1)
                {
                    OnClickPotion();

                }
                break;
        }
    }

    /// <summary>
    /// Revives the bot chosen by the last NeedOdinCheck, if it is still dead, passing its revival
    /// count plus one.
    /// </summary>
    public void RivivalBotHP()
    {
        TM_PlayUI vCurrentUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if (null == vCurrentUI)
            return;

        TM_CharacterCtrl vBotCtrl = vCurrentUI.GetBotChar(m_iCurrentSelectBot);
        if (null == vBotCtrl)
            return;

        if (0 >= vBotCtrl.a_iHP)
        {
            vBotCtrl.Revival(vBotCtrl.a_iRevival + 1);
        }
    }

    #endregion
    #region Raid 참가 BOT 체크

    /// <summary>
    /// Shows or hides one raid bot panel by index.
    /// </summary>
    public void SetActiveBotInfo(int iIndex, bool bActive)
    {
        m_vBotInfo[iIndex].SetActive(bActive);
    }
    #endregion

    #region Raid 데미지 변경
    /// <summary>
    /// Maps the damaged unit to its damage row, 0 for the player and 1 or 2 for the bots, and
    /// updates that row. Nothing happens if any of the three characters is missing.
    /// </summary>
    public void CalculateDamage(long lDamage, TM_UnitBase vUnit, TM_PlayUI vPlayUI)
    {
        TM_CharacterCtrl vMainCharCtrl = vPlayUI.a_vMainChar;
        TM_CharacterCtrl vBot1CharCtrl = vPlayUI.GetBotChar(0);
        TM_CharacterCtrl vBot2CharCtrl = vPlayUI.GetBotChar(1);

        if (null == vMainCharCtrl || null == vBot1CharCtrl || null == vBot2CharCtrl)
            return;

        int iSelect = -1;

        if (vMainCharCtrl == vUnit)
        {
            iSelect = 0;
        }

        else if (vBot1CharCtrl == vUnit)
        {
            iSelect = 1;
        }
            
        else if (vBot2CharCtrl == vUnit)
        {
            iSelect = 2;
        }
            
        UpdateDamageUI(lDamage, iSelect);
    }

    void UpdateDamageUI(long lDamge, int iSelect)
    {
        // UI 변경
        if (lDamge < 1000)
        {
            m_vDamageCalcLabel[iSelect].text = lDamge.ToString();
        }
        else
        {
            ResetFormatKEY(m_vDamageCalcLabel[iSelect], "text_key_format_damge_unit", (lDamge / 1000));
        }

        // The share is damage divided by one hundredth of boss HP, both integers, so it is
        // truncated to a whole percent. For example a boss of 50000 HP gives 500, and 1250 damage
        // gives 2 percent and a slider value of 0.02.
        float fValue = lDamge / (m_iRaidBossHP / 100); // 할대 %
        ResetFormatKEY(m_vDamageCalcPercentLabel[iSelect], "text_key_ui_format_val_rate_bracket", fValue);
        m_fRaidContribution[iSelect] = fValue / 100f;
        m_vDamageSlider[iSelect].value = m_fRaidContribution[iSelect];
    }
    #endregion

    #region 물약 설정
    /// <summary>
    /// Stores the Use button's current active state as the auto-potion setting for subjugate or
    /// battlefield (1 on, 0 off), then refreshes the threshold labels.
    /// </summary>
    public void UpdateAutoUsePotionState()
    {
        switch (m_eStageType)
        {
            case TM_StageType.subjugate:
                TM_ResMGR.a_inst.a_iSubjugateAutoUsePotionState = m_vAutoUsePotionButton[(int)TM_AutoUsePotion.Use].activeSelf ? 1 : 0;
                break;
            case TM_StageType.battlefield:
                TM_ResMGR.a_inst.a_iBattleFieldAutoUsePotionState = m_vAutoUsePotionButton[(int)TM_AutoUsePotion.Use].activeSelf ? 1 : 0;
                break;
        }

        UpdateAutoPotionPercentLabel();
    }
    #endregion

    #region Live표시
    /// <summary>
    /// Shows or hides all damage value, percent and title labels together.
    /// </summary>
    public void ShowDamageLabel(bool bActive)
    {
        for (int i = 0; i < m_vDamageCalcLabel.Length; ++i)
        {
            m_vDamageCalcLabel[i].gameObject.SetActive(bActive);
        }
        for (int i = 0; i < m_vDamageCalcPercentLabel.Length; ++i)
        {
            m_vDamageCalcPercentLabel[i].gameObject.SetActive(bActive);
        }
        for (int i = 0; i < m_vDamageCalcTitleLabel.Length; ++i)
        {
            m_vDamageCalcTitleLabel[i].gameObject.SetActive(bActive);
        }
    }
    public void ShowDamageSlider(bool bActive)
    {
        for (int i = 0; i < m_vDamageSlider.Length; ++i)
        {
            m_vDamageSlider[i].gameObject.SetActive(bActive);
        }
    }

    public void ShowPlayerPointLabel(bool bActive)
    {
        m_vPlayerPointLabel.gameObject.SetActive(bActive);
    }

    /// <summary>
    /// Shows the character's territory points; called every tick from UpdateTimer in territory
    /// stages.
    /// </summary>
    public void UpdateTerritoryPlayerPoint()
    {
        TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();

        if(null == vCharacterDB)
        {
            return;
        }

        ResetFormatKEY(m_vPlayerPointLabel, "text_key_ui_format_territory_point", vCharacterDB.a_lTerritoryPoint);
    }
    #endregion

    #region 울타리 상단 물약 설정 라벨 표시

    /// <summary>
    /// Writes the auto-potion HP threshold into each label, truncated to an integer. It skips
    /// arrays that are null, empty or longer than two, and other stage types show 0.
    /// </summary>
    public void UpdateAutoPotionPercentLabel()
    {
        if(null == m_vAutoUsePotionPercentLabels || 0 >= m_vAutoUsePotionPercentLabels.Length || 2 < m_vAutoUsePotionPercentLabels.Length)
        {
            return;
        }

        int iPercent = 0;

        switch (m_eStageType)
        {
            case TM_StageType.subjugate:
            iPercent = (int)TM_ResMGR.a_inst.a_SubjugateAutoUsePotion;
            break;
            case TM_StageType.battlefield:
            iPercent = (int)TM_ResMGR.a_inst.a_BattleFieldAutoUsePotion;
            break;
        }

        for(int i = 0; i < m_vAutoUsePotionPercentLabels.Length; ++i)
        {
            ResetFormatKEY(m_vAutoUsePotionPercentLabels[i], "text_key_auto_potion_on", iPercent);
        }
    }
    #endregion

    #region Kick완료 시점
    public void StartKickVote(M4NetCommon.CS_KICKVOTESTART_ACK vMSG)
    {
        // Only a zero result starts the vote; the target must be a character unit known to the
        // play UI.
        if (0 != vMSG.btResult)
        {
            return;
        }
        TM_PlayUI vCurrentUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

        if (null == vCurrentUI)
            return;

        TM_CharacterCtrl vKickUser = vCurrentUI.FindUNIT<TM_CharacterCtrl>(TM_UnitType.Char, vMSG.lTargetID);
        if (null == vKickUser)
            return;

        m_vKickVoteCtrl.gameObject.SetActive(true);
        m_vKickVoteCtrl.Init(vKickUser.a_strNickName);
        vCurrentUI.StartKickVote();
    }

    /// <summary>
    /// Restarts the kick-failed message and its fade. It finds the target in the battlefield player
    /// list by serial number, then resets that entry's no-attack time to the stage's no-action time
    /// and its kick-death count to 0.
    /// </summary>
    public void KickFailMessage(long lTarget)
    {
        if (null == m_vKickFailMessage)
        {
            return;
        }
        TweenAlpha vTW = m_vKickFailMessage.GetComponent<TweenAlpha>();
        if (null != vTW)
        {
            vTW.enabled = true;
        }
        m_vKickFailMessage.SetActive(true);

        List<TM_FieldPlayerListItemCtrl> vList = m_vBattlefieldPlayerListCtrl.a_vLComponentList.a_vITEMs;

        for (int i = 0; i < vList.Count; i++)
        {
            if (vList[i].a_vITEM.a_vCharacterDB.a_lSerialNO == lTarget)
            {
                vList[i].a_vITEM.a_fNOTATTACKTIME = m_vStageData.a_vStageBattleFieldData.a_fNoActionTime;
                vList[i].a_vITEM.a_iKICKDEATH = 0;
                break;
            }
        }
    }
    #endregion

    #region UI Tween 효과
    /// <summary>
    /// Plays every tweener on the gold or item gain object forward to highlight a new gain.
    /// </summary>
    void OnGainRewardTween(TM_GainType eType)
    {
        UITweener[] vTweens = m_vGainResource[(int)eType].GetComponents<UITweener>();
        if (null == vTweens)
            return;

        foreach (UITweener vTD in vTweens)
        {
            if (vTD)
            {
                vTD.PlayForward();
            }
        }
    }
    #endregion
    
    #region 획득 겸험치 보상

    #region Gold, Item
    /// <summary>
    /// Refreshes the gold gain label from stage gold plus event gold and, when bGet is set, plays
    /// the gold highlight. Totals under 1000000 are shown raw and larger ones in thousands.
    /// </summary>
    public virtual void AddGold(bool bGet)
    {
        TM_CharacterDB vCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();

        if (null == vCharDB || null == m_vStageData)
            return;

        long lGold = vCharDB.a_lStageGold + vCharDB.a_lEventGold;

        long lCalcGold = lGold < 1000000 ? lGold : lGold/1000;

        switch (m_vStageData.a_eType)
        {
            case TM_StageType.subjugate:
            case TM_StageType.battlefield:
                {
                    // Before any gold or within the first whole second, the rate label shows zeros
                    // to avoid dividing by zero.
                    if (1 > lGold || 1 > (long)m_fTimer)
                        ResetFormatKEY(m_vCurrentGainItemLabel[(int)TM_GainType.Gold], "text_key_ui_format_gain_gold_sec_min", 0, 0);
                    else
                    {
                        // The per-minute rate uses whole seconds; for example 3000 gold after
                        // 125.7 seconds gives 3000 / 125 = 24, then 24 * 60 = 1440.
                        long lGainGold = (lGold / (long)m_fTimer) * 60;

                        if (m_lGainGold != lCalcGold || m_lCompareGold != lGainGold)
                        {
                            m_lGainGold = lGold;
                            m_lCompareGold = lGainGold;

                            string strTemp = lGold < 1000000 ? "text_key_ui_format_gain_gold_sec_min" : "text_key_ui_format_gain_gold_sec_max";
                            ResetFormatKEY(m_vCurrentGainItemLabel[(int)TM_GainType.Gold], strTemp, lCalcGold, lGainGold);
                        }
                    }
                }
                break;
            default:
                {
                    // Other stages redraw only when the shown value changes: the plain wealth
                    // format under 1000000, otherwise the thousands unit key.
                    if (m_lGainGold != lCalcGold)
                    {
                        m_lGainGold = lCalcGold;

                        if (lGold < 1000000)
                        {
                            ResetWealth(m_vCurrentGainItemLabel[(int)TM_GainType.Gold], lCalcGold);
                        }
                        else
                        {
                            ResetFormatKEY(m_vCurrentGainItemLabel[(int)TM_GainType.Gold], "text_key_format_damge_unit", lCalcGold);
                        }
                    }
                }
                break;
        }

        if (bGet)
            OnGainRewardTween(TM_GainType.Gold);
    }

    /// <summary>
    /// Requires a character DB, the item list under key 0 and stage data. It shows collected items
    /// against the drop maximum, sends the newest item, plays the item highlight and, in
    /// battlefield or subjugate, passes the newest item to the show-off check.
    /// </summary>
    public virtual void AddItem()
    {
        TM_CharacterDB vCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        // 스테이지 아이템 정보가 비어 있으면 패스
        if (null == vCharDB || null == vCharDB.a_vStageITEMs || false == vCharDB.a_vStageITEMs.ContainsKey(0) || null == vCharDB.a_vStageITEMs[0] || null == m_vStageData)
            return;

        ResetFormatKEY(m_vCurrentGainItemLabel[(int)TM_GainType.Item], "text_key_ui_format_val_per_val_short", vCharDB.a_vStageITEMs[0].Count, m_vStageData.a_iDropMAX);

        SendPacket_Reward(TM_SendResourceType.Item, 0);
        OnGainRewardTween(TM_GainType.Item);

        switch (m_vStageData.a_eType)
        {
            case TM_StageType.battlefield:
            case TM_StageType.subjugate:
                {
                    TM_ChatCtrl.CheckShowoff(M4NetCommon.SHOW_TYPE.Item, M4NetCommon.SHOW_KIND.MMO, M4NetCommon.SHOW_ACTION_TYPE.None, 1, vCharDB.a_vStageITEMs[0][vCharDB.a_vStageITEMs[0].Count - 1]);
                }
                break;     
        }
    }

    /// <summary>
    /// Online only. It first resends every pending entry in m_vDicSaveResource: items whose saved
    /// index matches the key, and resources with the current stage totals. It then registers and
    /// sends the new request of the given type.
    /// </summary>
    public void SendPacket_Reward(TM_SendResourceType eType, byte btEnd)
    {
        TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if (null == vUI || false == vUI.a_bUseNET)
            return;

        TM_Session vHost = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
        if (null == vHost)
            return;

        TM_CharacterDB vCharDB = null == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB() ? null : TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (null == vCharDB)
            return;

        foreach (int iKey in m_vDicSaveResource.Keys)
        {
            switch (m_vDicSaveResource[iKey])
            {
                case TM_SendResourceType.Item:
                    {
                        if (null != vCharDB.a_vStageITEMs && 0 < vCharDB.a_vStageITEMs.Count)
                        {
                            List<TM_ItemBase> vList = vCharDB.a_vStageITEMs[0];

                            for (int i = 0; i < vList.Count; ++i)
                            {
                                if (vList[i].a_iSavedIndex == iKey)
                                {
                                    SendPacket_Item(vHost, vList[i]);
                                }
                            }
                        }
                    }break;
                case TM_SendResourceType.Resource:
                    {
                        SendPacket_Resource(vHost, vCharDB.GetTotalStageGold(), vCharDB.GetTotalStageExp(), btEnd, iKey, TM_ResMGR.a_inst.a_iCurrentStageID);
                    }
                    break;
            }
        }

        switch (eType)
        {
            case TM_SendResourceType.Item:
                {
                    if (null != vCharDB.a_vStageITEMs && 0 < vCharDB.a_vStageITEMs.Count)
                    {
                        List<TM_ItemBase> vList = vCharDB.a_vStageITEMs[0];

                        if (0 < vList.Count)
                        {
                            int iEnd = vList.Count;

                            TM_ItemBase vItem = vList[iEnd - 1];
                            // A saved index of ZERO_VALUE means the newest item has no request
                            // yet; it gets the next index and is recorded, so the same item is not
                            // registered twice.
                            if (null != vItem && vItem.a_iSavedIndex == TS_ConstValue.ZERO_VALUE)
                            {
                                vItem.a_iSavedIndex = ++m_iResourceREQIndex;
                                m_vDicSaveResource.Add(m_iResourceREQIndex, TM_SendResourceType.Item);

                                SendPacket_Item(vHost, vItem);
                            }
                        }
                    }
                }break;
            case TM_SendResourceType.Resource:
                {
                    // A new resource request is added only when nothing is pending or when it is
                    // the end-of-stage save (btEnd 1); otherwise the resend loop above already
                    // carried the latest totals.
                    if (m_vDicSaveResource.Count == 0 || btEnd == 1)
                    {
                        m_iResourceREQIndex += 1;
                        m_vDicSaveResource.Add(m_iResourceREQIndex, TM_SendResourceType.Resource);

                        SendPacket_Resource(vHost, vCharDB.GetTotalStageGold(), vCharDB.GetTotalStageExp(), btEnd, m_iResourceREQIndex, TM_ResMGR.a_inst.a_iCurrentStageID);
                    }
                }
                break;
        }
    }
    #endregion

    #region Channel 변경
    /// <summary>
    /// Opens the channel selection popup on the current UI, if one exists.
    /// </summary>
    public void OnChangeChannel()
    {
        TM_UIBase vBase = TM_UIBase.a_vCurrentUI;

        if (null != vBase)
        {
            vBase.OpenChannelPopup();
        }
    }

    /// <summary>
    /// Switches to another channel map by loading the stage scene with the new ID; IDs of zero or
    /// below are ignored.
    /// </summary>
    void DoChangeChannel(int iMapID)
    {
        if (null == m_vWorldLocal || 0 >= iMapID)
        {
            return;
        }
        
        m_vWorldLocal.a_iStageID = iMapID;
        m_vWorldLocal.LoadScene();
    }
    #endregion

    #region 약탈 Outline 설정
    /// <summary>
    /// Passes the plunder outline state on to the chat preview.
    /// </summary>
    public void OnPlunderOutlune(bool bActive)
    {
        m_vChatPreView.OnPlunderOutline(bActive);
    }
    #endregion

    #region HP, EXP 값

    public void UpdateHPValue(TM_PlayUI vUI)
    {
        // Shows current and maximum HP of the main character.
        ResetFormatKEY(m_vCharHPValue, "text_key_ui_format_val_per_val", vUI.a_vMainChar.a_iHP, vUI.a_vMainChar.a_iMaxHP);
    }

    public void UpdateExpValue(TM_PlayUI vUI)
    {
        // EXP is shown as a percentage of the level's requirement, rounded to two decimals; for
        // example 345 of 1000 shows 34.5, and a maximum of 0 shows 0.
        double dExp = vUI.a_vMainChar.a_vCharacterDB.a_lMaxEXP > 0 ? (double)(vUI.a_vMainChar.a_vCharacterDB.a_lLevelEXP * 100) / (double)vUI.a_vMainChar.a_vCharacterDB.a_lMaxEXP : 0;

        ResetFormatKEY(m_vCharEXPValue, "text_key_ui_format_exp_value", Math.Round(dExp, 2));
    }
    #endregion

    #region Saving Resource
    /// <summary>
    /// Builds and sends a stage resource save with gold, EXP, the owned potion count, the stage and
    /// the request index. The game DB string is parsed with Convert.ToInt32, which throws on
    /// non-numeric text.
    /// </summary>
    public void SendPacket_Resource(TM_Session vHost, long lGold, long lExp, byte btEnd, int iIndex, int nStageID)
    {
        M4NetCommon.CS_SAVESTAGERESOURCE_REQ vREQ = new M4NetCommon.CS_SAVESTAGERESOURCE_REQ();

        vREQ.nGameDB = System.Convert.ToInt32(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strGameDB);
        vREQ.lCharNo = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_lSerialNO;
        vREQ.nIndex = iIndex;
        vREQ.lGold = lGold;
        vREQ.lExp = lExp;
        vREQ.lPotion = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion;
        vREQ.nStageID = nStageID;
        vREQ.btEnd = btEnd;

        vREQ.Send(vHost);
    }

    /// <summary>
    /// Records the totals the server has saved, the baseline for GetNotSavedExp and
    /// GetNotSavedGold.
    /// </summary>
    public void SetSavedResource(long lExp, long lGold)
    {
        m_lSavedExp = lExp;
        m_lSavedGold = lGold;
    }

    /// <summary>
    /// Returns stage gold not yet covered by the saved total, never negative, and 0 without a
    /// character DB.
    /// </summary>
    public long GetNotSavedGold()
    {
        TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();

        if (null == vCharacterDB)
            return 0;

        if (vCharacterDB.GetTotalStageGold() > m_lSavedGold)
        {
            return vCharacterDB.GetTotalStageGold() - m_lSavedGold;
        }

        return 0;
    }

    /// <summary>
    /// Same as GetNotSavedGold, for stage EXP.
    /// </summary>
    public long GetNotSavedExp()
    {
        TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();

        if (null == vCharacterDB)
            return 0;

        if(vCharacterDB.GetTotalStageExp() > m_lSavedExp)
        {
            return vCharacterDB.GetTotalStageExp() - m_lSavedExp;
        }

        return 0;
    }

    /// <summary>
    /// 획득한 아이템 정보를 전송한다.
    /// </summary>
    public void SendPacket_Item(TM_Session vHost, TM_ItemBase vItemList)
    {
        // Sends one item's ID, EXP, grade, upgrade, transcendence and reinforce values under its
        // saved request index; the lock and gear set fields are always sent as 0.
        M4NetCommon.CS_SAVESTAGEITEM_REQ vStageREQ = new M4NetCommon.CS_SAVESTAGEITEM_REQ();

        vStageREQ.iGameDB    = System.Convert.ToInt32(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strGameDB);
        vStageREQ.lCharNo    = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_lSerialNO;

        vStageREQ.nIndex     = vItemList.a_iSavedIndex;

        vStageREQ.iItemID    = vItemList.a_vItemData.a_iID;
        vStageREQ.lExp       = vItemList.a_lEXP;
        vStageREQ.btGrade        = (byte)vItemList.a_eGrade;
        vStageREQ.btLevel        = (byte)vItemList.a_iUpgrade;
        vStageREQ.btTranscend    = (byte)vItemList.a_iTranscendence;
        vStageREQ.btReinforce    = (byte)vItemList.a_iReinforce;
        vStageREQ.btLocked       = (byte)0;
        vStageREQ.btGearSet0     = 0;
        vStageREQ.btGearSet1     = 0;
        vStageREQ.btGearSet2     = 0;


        int iIndex = 0;
        int[] iOption = new int[3];
        float[] fRate = new float[3];

        // Options fill slots in dictionary enumeration order; with fewer than three, the remaining
        // slots are sent as 0.
        foreach (TM_StatType eType in vItemList.a_dicItemOptions.Keys)
        {
            if (vItemList.a_dicItemOptions.ContainsKey(eType))
            {
                iOption[iIndex] = vItemList.a_dicItemOptions[eType].a_vItemOptionData.a_iID;
                fRate[iIndex]   = vItemList.a_dicItemOptions[eType].a_fOptionRating;
                iIndex++;
            }
        }

        vStageREQ.iOption1 = iOption[0];
        vStageREQ.iOption2 = iOption[1];
        vStageREQ.iOption3 = iOption[2];
        vStageREQ.fOptionRate1 = fRate[0];
        vStageREQ.fOptionRate2 = fRate[1];
        vStageREQ.fOptionRate3 = fRate[2];

        vStageREQ.Send(vHost);
    }
    #endregion
    #endregion
    #region  고정포탈 취소
    /// <summary>
    /// Leaves fixed-location mode through the normal toggle path, so any fixed-location state on
    /// the main character is cleared too.
    /// </summary>
    public void CancelFixLocation()
    {
        if (true == a_IsFixedLocation)
        {
            OnSwitchFixLocation(m_vFixLocations[0], m_vFixLocations[1]);
        }
    }
    #endregion

    #region 아레나 경기 포기 UI On/Off
    /// <summary>
    /// Flips both back-button objects together to show or hide the arena give-up controls.
    /// </summary>
    public void OnClickArenaBackButton()
    {
        m_vBackButtonObj[0].SetActive(!m_vBackButtonObj[0].activeSelf);
        m_vBackButtonObj[1].SetActive(!m_vBackButtonObj[1].activeSelf);
    }
    #endregion

    #region 약탈 Shortcut
    /// <summary>
    /// Refreshes the plunder shortcut in the chat preview when one is assigned.
    /// </summary>
    public void UpdatePlunderShortCut()
    {
        if (null == m_vChatPreView)
        {
            return;
        }

        m_vChatPreView.UpdatePlunderShortCut();
    }
    #endregion
    #endregion
}
