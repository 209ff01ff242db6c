/*
 * Builds a stage-selection popup for stages of the kaya type. It takes those stages from the stage
 * chart and the rewards from the kaya shop tab, then finds the first uncleared stage from the
 * player's stage records. It spawns one item row per stage under a grid, scrolls toward that stage
 * and shows the grade, clear count, top floor and two rewards for the selected level.
 * m_iCurrentClear (zero-based index of the first uncleared stage) and m_iCurrentLevel (selected
 * mission level, one-based) are shared by almost every method. Rows report clicks back through
 * UpdateStageInfo, and both sides share the static TM_KayaStageItemCtrl.a_iCurrentSelectButton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("TMComponent/KayaPrepare Ctrl")]
public class TM_KayaPrepareCtrl : TM_SimpleComp
{
    #region MEMBER_VARIABLE
    #region Unity_Member_Variable
    [SerializeField] protected UIScrollView m_vScrollView = null;
    [SerializeField] protected UIGrid       m_vGrid = null;
    [SerializeField] protected GameObject   m_vInsertButton = null;

    [SerializeField] protected UILabel m_vStageGrade = null;
    [SerializeField] protected UILabel m_vMyGrade = null;

    [SerializeField] protected UILabel m_vStageClearCount = null;
    [SerializeField] protected UILabel m_vStageTopClearFloor = null;
    [SerializeField] protected GameObject m_vCompleteIcon = null;
    [SerializeField] protected GameObject m_vLockIcon= null;

    [SerializeField] protected UISprite[] m_vRewardItemIcon = null;
    [SerializeField] protected UILabel[]  m_vRewardItemCount = null;
    [SerializeField] protected UILabel[]  m_vRewardItemName = null;

    [SerializeField] protected UILabel m_vNpcTalk = null;
    [SerializeField] protected string[] m_vNpcTalkKEYs = null;
    [SerializeField] protected GameObject m_vNpcTalkNextCursor = null;

    #endregion

    #region Local_Member_Variable
    protected GameObject m_vRequestMsgUI = null;
    
    private int m_iCurrentClear = 0;
    private int m_iCurrentLevel = 1;
    private const float m_fStageItemHeight = 80f;
    private const int m_iScrollScreenCount = 5;

    private List<TM_KayaStageItemCtrl> m_vStageItemList = new List<TM_KayaStageItemCtrl>();
    private List<TM_StageData> m_vStageList = new List<TM_StageData>();
    private TM_StageData m_vCurrentStage = null;
    private List<TM_ShopBase> m_vRewardData = new List<TM_ShopBase>();
    private TM_ShopData m_vFirstReward = null;
    private TM_ShopData m_vSecondReward = null;

    protected int    m_iNpcTalkIndex = 0;

    protected const string m_strInfoKEY = "text_key_url_kaya_explanation_global";
    #endregion

    #endregion

    #region PROPERTY
    
    public int a_iCurrentLevel
    {
        get { return m_iCurrentLevel; }
    }
    public int a_iCurrentClear
    {
        get { return m_iCurrentClear; }
    }
    #endregion

    #region METHOD

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Must run before any other method, since every later step reads the stage list and clear
    /// index filled here. Order matters: rows need the clear index for their locks, the scroll
    /// needs the rows, and grade display needs the stage chosen by SelectStage. The explanation URL
    /// opens only once, because the flag is stored and saved.
    /// </summary>
    public void Init()
    {
        InitStage();
        AddStageItem();
        
        CalcuScroll();
        SelectStage();
        StageGradeSetting();
        
        if(TM_ResMGR.a_inst.a_CheckKayaExplanation == false)
        {
            TM_UIBase.a_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY));
            TM_ResMGR.a_inst.a_CheckKayaExplanation = true;
            TM_ResMGR.a_inst.SaveCheckExplanation(TM_ExplanatinTYPE.Kaya);
        }
    }

    private void InitStage()
    {
        TM_ChartDB vChart = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>(TM_ChartType.Stage);
        if (vChart == null) return;

        m_vStageList.Clear();
        // Stages keep the enumeration order of the chart dictionary, and later code treats list
        // index i as mission level i + 1.
        Dictionary<int, TM_ChartData> vStageDIC = vChart.GetDIC();
        foreach(TM_StageData vStage in vStageDIC.Values)
        {
            if(vStage.a_eType == TM_StageType.kaya)
            {
                m_vStageList.Add(vStage);
            }
        }

        if(TM_ShopMGR.a_inst.a_dicShop.ContainsKey(TM_ShopTabType.kaya))
        {
            // The list is taken from the shop manager as it stands, replacing the empty default,
            // so reward lookups below read that shared list.
            m_vRewardData = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.kaya];
        }

        m_iNpcTalkIndex = 0;
        if(m_vNpcTalkNextCursor)
        {
            // The next cursor is shown only when there is more than one talk key; index 0 is read
            // right after, so at least one key is required.
            m_vNpcTalkNextCursor.SetActive(m_vNpcTalkKEYs.Length > 1 ? true : false);
        }
        ResetFormatKEY(m_vNpcTalk, "text_key_ui_format_val", Localization.Get(m_vNpcTalkKEYs[m_iNpcTalkIndex]));
        
        CalcuFinalClearStage();
        PickRewardItem();
        UpdateClearCount();
        UpdateTopClearFloor();
        MyPlayerGradeSetting();
    }

    /// <summary>
    /// Example with five stages whose records read Clear, Clear, None: the loop stops at i = 2, so
    /// the clear index is 2 and the level is 3. If all are cleared, it stops at the last index, 4,
    /// and the level is 5. Stages without a record are skipped; if none qualifies, the previous
    /// value stays.
    /// </summary>
    private void CalcuFinalClearStage()
    {
        // 클리어 여부 파악.
        for(int i=0; i<m_vStageList.Count; i++)
        {
            TM_StageDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(m_vStageList[i].a_iID);

            if (vDB == null) continue;

            if (vDB.a_eResult == TM_StageResult.None)
            {
                m_iCurrentClear = i;

                if (m_iCurrentClear > m_vStageList.Count - 1)
                    m_iCurrentClear = m_vStageList.Count - 1;
                break;
            }
            else if(i == m_vStageList.Count - 1)
            {
                m_iCurrentClear = i;
                break;
            }
        }
        m_iCurrentLevel = m_iCurrentClear + 1;
        // The shared static selection starts on the same stage, so the row arrow points at it.
        TM_KayaStageItemCtrl.a_iCurrentSelectButton = m_iCurrentClear;
    }

    /// <summary>
    /// Scrolls so the first uncleared row is in view, moving 90 units per row. Example with 20 rows
    /// and clear index 10: 20 - 10 - 3 = 7 rows, so the offset is 630. A clear index of 16 or more
    /// pins the offset to -16. An index of 3 or less gives 20*90 - 450 = 1350.
    /// </summary>
    private void CalcuScroll()
    {
        int            iAfterClear = m_vStageItemList.Count - m_iCurrentClear - 3;
        float          fRelativeValue = 90f * iAfterClear;
        UIPanel        vPanel = m_vScrollView.GetComponent<UIPanel>();

        if (vPanel == null) return;

        if (m_iCurrentClear >= m_vStageItemList.Count - 4)
            fRelativeValue = -16f;
        else if (m_iCurrentClear <= m_iScrollScreenCount - 2)
            fRelativeValue = m_vStageItemList.Count * 90 - (90 * m_iScrollScreenCount);

        m_vScrollView.gameObject.transform.localPosition = new Vector3(0.0f, fRelativeValue, 0.0f);
        // The clip offset is the negative of the panel's move, so the clipped window stays over
        // the same content while the panel shifts.
        vPanel.clipOffset = new Vector2(0.0f, -fRelativeValue);
    }

    /// <summary>
    /// Only shop entries whose difficulty equals the current level count. Rank 0 fills the second
    /// slot and rank 1 fills the first. If no entry matches, the slots keep the previous level's
    /// rewards. UpdateReward reads both slots, so each level needs a rank 0 and a rank 1 entry.
    /// </summary>
    private void PickRewardItem()
    {
        for (int i = 0; i < m_vRewardData.Count; i++)
        {
            if (m_iCurrentLevel == m_vRewardData[i].a_vShopData.a_btDifficult)
            {
                switch (m_vRewardData[i].a_vShopData.a_iRank)
                {
                    case 0: // 높은 순위의 리워드(가장 첫번째 단계 클리어 시 획득)
                        m_vSecondReward = m_vRewardData[i].a_vShopData;
                        break;
                    case 1: // 낮은 순위의 리워드(두번째 단계 클리어 시 획득)
                        m_vFirstReward = m_vRewardData[i].a_vShopData;
                        break;
                }
            }
        }
        UpdateReward();
    }
    private void UpdateReward()
    {
        m_vRewardItemIcon[0].spriteName = m_vFirstReward.a_strIcon;
        m_vRewardItemIcon[1].spriteName = m_vSecondReward.a_strIcon;
        ResetFormatKEY(m_vRewardItemCount[0], "text_key_ui_format_wealth", m_vFirstReward.a_iCount);
        ResetFormatKEY(m_vRewardItemCount[1], "text_key_ui_format_wealth", m_vSecondReward.a_iCount);
        m_vRewardItemName[0].text = Localization.Get(m_vFirstReward.a_strName);
        m_vRewardItemName[1].text = Localization.Get(m_vSecondReward.a_strName);
    }
    private void UpdateClearCount()
    {
        // The stage is found as list index level - 1, which relies on the chart order matching
        // mission levels.
        TM_StageDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(m_vStageList[m_iCurrentLevel - 1].a_iID);
        if (vDB == null) return;
        ResetFormatKEY(m_vStageClearCount, "text_key_stage_clear_count", vDB.a_iSucceeded[0]);

        
        // The complete icon is shown once the first success counter is above zero; the lock icon
        // is always hidden here.
        m_vCompleteIcon.SetActive(vDB.a_iSucceeded[0] > 0 ? true : false);

        m_vLockIcon.SetActive(false);
    }
    private void UpdateTopClearFloor()
    {
        TM_StageDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(m_vStageList[m_vStageList.Count - 1].a_iID);
        if (vDB == null) return;
        // If the last stage has a result, every floor counts as cleared. Otherwise the top floor
        // equals the clear index, which is the number of stages cleared before it. Example: clear
        // index 2 shows 2.
        int stage = (vDB.a_eResult != TM_StageResult.None) ? (m_vStageList.Count) : (m_iCurrentClear);

        ResetFormatKEY(m_vStageTopClearFloor, "text_key_top_stage_clear", stage);
    }

    private void ResetStageItemList()
    {
        for (int i = 0; i < m_vStageItemList.Count; i++)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(m_vStageItemList[i].gameObject);
        }
        m_vStageItemList.Clear();
    }

    /// <summary>
    /// Rows are spawned from the last stage to the first, then the list is reversed so list index i
    /// matches stage index i again.
    /// </summary>
    private void AddStageItem()
    {
        ResetStageItemList();
        for (int i = m_vStageList.Count - 1; i >= 0; i--)
        {
            GameObject vStageItem = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_kaya_stage_item", m_vGrid.transform);
            if (vStageItem == null) continue;

            TM_KayaStageItemCtrl vStageCtrl = vStageItem.GetComponent<TM_KayaStageItemCtrl>();

            if(vStageCtrl == null)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vStageItem);
                continue;
            }
            vStageCtrl.a_iSelectStageID = m_vStageList[i].a_iID;
            vStageCtrl.a_iSelectStageLevel = m_vStageList[i].a_iMission;
            // A row is locked only when its index is beyond the clear index. Example: with clear
            // index 2, rows 0 to 2 are open and row 3 onward is locked.
            vStageCtrl.UpdateInfo(m_iCurrentClear + 1 > i ? false : true);

            TM_StageDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(m_vStageList[i].a_iID);
            if (vDB == null) return;
            
            // The reward list is read as two halves of stage-count entries each. A stage with a
            // result uses entry i, and one without uses entry i + count. Example with 10 stages:
            // an uncleared stage 3 reads entry 13.
            TM_ShopData vRewardData = m_vRewardData[vDB.a_eResult != TM_StageResult.None ? (i) : (i + m_vStageList.Count)].a_vShopData;
            if (vRewardData == null) continue;
            
            // An icon named icon_odin is replaced by the icon from the second half for the same
            // stage.
            string vIcon = (vRewardData.a_strIcon == "icon_odin") ? (m_vRewardData[i + m_vStageList.Count].a_vShopData.a_strIcon) : (vRewardData.a_strIcon);
            vStageCtrl.UpdateRewardIcon(true, vIcon);
            m_vStageItemList.Add(vStageCtrl);
        }

        m_vStageItemList.Reverse();

        UpdateItemButton();

        // Asks the grid to lay out its new children again.
        m_vGrid.repositionNow = true;
    }
    
    public void OnClick_KayaInfo()
    {
        TM_UIBase.a_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY));
    }

    /// <summary>
    /// Moves the selection back to the first uncleared stage, then refreshes the rows, scroll
    /// position and clear count to match.
    /// </summary>
    public void OnClick_NextStageSort()
    {
        m_iCurrentLevel = m_iCurrentClear + 1;
        TM_KayaStageItemCtrl.a_iCurrentSelectButton = m_iCurrentClear;

        SelectStage();
        UpdateItemButton();
        CalcuScroll();
        UpdateClearCount();
    }

    /// <summary>
    /// When a message box is open, the first call closes only that box. A later call closes the
    /// popup through the square UI.
    /// </summary>
    public void OnClickExit()
    {
        if (m_vRequestMsgUI)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(m_vRequestMsgUI);
            m_vRequestMsgUI = null;
            return;
        }

        TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI.GetComponent<TM_SquareUI>();
        if (vSquareUI == null) return;

        vSquareUI.KayaPrepareEnd();
        gameObject.SetActive(false);
    }

#region STAGE관련
    public void UpdateStageInfo(int iStageLevel)
    {
        // Choosing the level already selected does nothing.
        if (m_iCurrentLevel == iStageLevel) return;

        m_iCurrentLevel = iStageLevel;
        SelectStage();
        StageGradeSetting();
        UpdateClearCount();
    }

    /// <summary>
    /// Matches on mission level; if no stage matches, the previously selected stage stays.
    /// </summary>
    private void SelectStage()
    {
        for (int i = 0; i < m_vStageList.Count; i++)
        {
            if (m_vStageList[i].a_iMission == m_iCurrentLevel)
            {
                m_vCurrentStage = m_vStageList[i];
                break;
            }
        }
    }

    private void StageGradeSetting()
    {
        TM_CoreLevelData vCoreData = TM_CoreLevelData.GetCoreLevelData(m_vCurrentStage.a_iCoreLevel);

        if (vCoreData == null) return;

        string sRatingName = Localization.Get(vCoreData.a_strRatingKEY);
        string sColorCode = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)vCoreData.a_iRatingCode);

        ResetFormatKEY(m_vStageGrade, "text_key_format_rating_level_incolor", sColorCode , sRatingName, vCoreData.a_iRatingLevel);
    }

    private void MyPlayerGradeSetting()
    {
        TM_CharacterDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vDB == null) return;

        string sRatingName = Localization.Get(vDB.a_vAverageRating.a_strRatingKEY);
        string sColorCode = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)vDB.a_vAverageRating.a_iRatingCode);

        ResetFormatKEY(m_vMyGrade, "text_key_format_rating_level_incolor", sColorCode, sRatingName, vDB.a_vAverageRating.a_iRatingLevel);
    }
   
    /// <summary>
    /// Rows up to the clear index always show the active button. Beyond it, only the row whose
    /// index equals the shared selection does. The rewards are then picked again for the current
    /// level.
    /// </summary>
    public void UpdateItemButton()
    {
        for(int i=0; i < m_vStageItemList.Count; ++i)
        {
            if(m_iCurrentClear >= i)
            {
                m_vStageItemList[i].UpdateButtonActive(true);
            }
            else
            {
                m_vStageItemList[i].UpdateButtonActive(TM_KayaStageItemCtrl.a_iCurrentSelectButton == i ? true : false);
            }
        }
        PickRewardItem();
    }

    /// <summary>
    /// Entry is refused when no kaya key is left, or when the selected level is more than one past
    /// the clear index. Example: with clear index 2, levels up to 3 may start. Each refusal keeps
    /// its message box so that exit closes it first.
    /// </summary>
    public void OnClick_InsertDungeon()
    {
        if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.kaya_key) <= 0)
        {
            m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_warning_need_key"), new string[] { "text_key_ui_ok" });
            return;
        }
        if(m_iCurrentClear + 1 < m_iCurrentLevel)
        {
            m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_previous_stage_noclear"), new string[] { "text_key_ui_ok" });
            return;
        }

        // The stage start request runs as a coroutine and calls OnLoadScene by name once it
        // completes.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_PVE_STAGE_START(m_vCurrentStage.a_iID, TM_ShopGoodsType.item, 1, false, CreateEventDelegate(this, "OnLoadScene")));
    }

    public void OnLoadScene()
    {
        // The stage loader comes from the insert button object and gets the selected stage ID
        // before the scene loads.
        TM_StageCtrl vSTAGE = m_vInsertButton.GetComponent<TM_StageCtrl>();
        if (vSTAGE == null) return;

        vSTAGE.a_iStageID = m_vCurrentStage.a_iID;
        vSTAGE.LoadScene();
    }
#endregion

#region 상시 NPC 멘트
    public void DoNpcTalkNext()
    {
        // Steps forward and stays on the last key. Example with three keys: 0 → 1 → 2, then it
        // remains at 2 and the cursor hides.
        m_iNpcTalkIndex = Math.Min(++m_iNpcTalkIndex, m_vNpcTalkKEYs.Length - 1);
        if (m_iNpcTalkIndex >= m_vNpcTalkKEYs.Length - 1)
            m_vNpcTalkNextCursor.SetActive(false);

        ResetFormatKEY(m_vNpcTalk, "text_key_ui_format_val", Localization.Get(m_vNpcTalkKEYs[m_iNpcTalkIndex])); 
    }
#endregion
    #endregion
}
