/*
 * Runs the subjugation preparation screen. Awake builds one map item for each subjugate-type stage
 * name in the stage chart. ResetSubjugatePrepare requests guild territory info, and the screen is
 * filled only in the response callback. Picking a map item goes through OnItemSelect, which sets
 * which difficulty buttons are unlocked, applies the remembered difficulty and fills the
 * magnification, drop range, rating and reward labels. OnStartSubjugate and ResetContents both
 * read the shared m_vCurrentSelectITEM and m_eCurrentDifficulty, and the stage scene loads only
 * after the stage-start API completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("TMComponent/Subjugate Prepare Ctrl")]
public class TM_SubjugatePrepareCtrl : TM_SimpleComp
{
    /// <summary>
    /// Indexes into m_vRewardLabel: Gold is slot 0 and EXP is slot 1, so that array needs at least
    /// two entries.
    /// </summary>
    protected enum TM_RewardType
    {
        Gold,
        EXP,
        Count
    }

    /// <summary>
    /// Each value is a slot in m_vLabels, read through GetLabel, so the inspector order of
    /// m_vLabels must follow this enum.
    /// </summary>
    protected enum TM_SubjugatePrepareLabel
    {
        Magnification = 0,
        GainRange = 1,
        MyRating = 2,
        RecommendRating = 3,
        OwnedRewardMin = 4,
        OwnedRewardMax = 5,
        Count = 6
    }

    /// <summary>
    /// Message box opened when a required stage is not cleared; while it exists,
    /// CloseSuppressionPrepare only destroys it and leaves the screen open.
    /// </summary>
    protected GameObject m_vRequestMsgUI;
    [SerializeField]
    protected UIPanel m_vPanel;
    [SerializeField]
    protected UIGrid m_vGrid;
    [SerializeField]
    protected UIScrollView m_vView;
    [SerializeField]
    protected UILabel m_vNpcTalkLabel;
    [SerializeField]
    protected string[] m_vNpcTalks;
    [SerializeField]
    protected GameObject m_vNpcTalkCursor;
    protected const string m_strInfoKEY = "text_key_url_suppression_explanation_global";
    protected EventDelegate m_vCloseDelegate;
    protected int m_iCurrentNpcTalkIndex;
    /// <summary>
    /// Keyed by stage name key: the first stage with a key creates the item, and later stages with
    /// the same key are passed to that item through EntryDATA instead of creating another.
    /// </summary>
    protected Dictionary<string, TM_SubjugateMapItemCtrl> m_dicITEMs = new Dictionary<string, TM_SubjugateMapItemCtrl>();

    /// <summary>
    /// Button last passed to OnDifficultySelect; it is cleared on every item selection so
    /// re-applying the same button is not skipped by the equality check there.
    /// </summary>
    protected GameObject m_vSelectDifficulty;
    /// <summary>
    /// Its int value indexes m_vDifficultyOpens and m_vDifficultyLocks; it is kept across item
    /// selections and set back to easy only on close.
    /// </summary>
    protected TM_Difficulty m_eCurrentDifficulty;
    [SerializeField]
    protected GameObject[] m_vDifficultyOpens;
    [SerializeField]
    protected GameObject[] m_vDifficultyLocks;

    protected TM_SubjugateMapItemCtrl m_vCurrentSelectITEM;
    [SerializeField]
    protected UILabel[] m_vLabels;

    /// <summary>
    /// Indexed directly by a stage's a_iDropGradeMIN and a_iDropGradeMAX, so those grades must lie
    /// in 0 to 7.
    /// </summary>
    protected string[] m_strRatingKEYs = new string[]
    {
        "text_key_rarity1",
        "text_key_rarity2",
        "text_key_rarity3",
        "text_key_rarity4",
        "text_key_rarity5",
        "text_key_rarity6",
        "text_key_rarity7",
        "text_key_rarity8"
    };

    [SerializeField]
    protected TM_StageCtrl m_vStageCtrl;

    [SerializeField]
    protected TweenAlpha m_vRatingWarningTween;
    
    [SerializeField]
    protected UILabel[] m_vRewardLabel;
    [SerializeField]
    protected TM_HottimeCtrl m_vHottimeCtrl;

    [SerializeField]
    protected GameObject[] m_vTerritoryOccupyState;

    /// <summary>
    /// Index 0 is the tint for the selected difficulty button and index 1 for the others;
    /// OnDifficultySelect also compares against index 0 to find which button is current.
    /// </summary>
    [SerializeField]
    protected Color32[] m_vColor;

    protected override void Awake()
    {
        base.Awake();
        ResetITEMs();
    }

    /// <summary>
    /// The territory request runs as a coroutine, and its result arrives in
    /// TerritoryOccupyGuildReponse, which is resolved by name through CreateEventDelegate, so
    /// renaming that method breaks the callback.
    /// </summary>
    public void ResetSubjugatePrepare(EventDelegate vCloseDelegate)
    {
        TM_UIBase.a_vCurrentUI.a_vUICamera.enabled = true;
        m_vCloseDelegate = vCloseDelegate;
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_TERRITORYINFO(CreateEventDelegate(this, "TerritoryOccupyGuildReponse"), 0));
    }

    /// <summary>
    /// After the explanation URL is shown once, the flag is set and saved, so later openings skip
    /// it.
    /// </summary>
    private void TerritoryOccupyGuildReponse(TM_GuildTerritoryMapData[] vDATAs)
    {
        InitScrollView();
        ResetNpcTalk();
        ResetEvent();
        TM_TutorialMGR.a_inst.ChoiceTutorial(TM_TutorialTYPE.Prepare_Suppression);
        if (TM_ResMGR.a_inst.a_CheckSuppressionExplanation == false)
        {
            TM_UIBase.a_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY), null);
            TM_ResMGR.a_inst.a_CheckSuppressionExplanation = true;
            TM_ResMGR.a_inst.SaveCheckExplanation(TM_ExplanatinTYPE.Suppression);
        }
    }

    public void CloseSuppressionPrepare()
    {
        if ((bool)m_vRequestMsgUI)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(m_vRequestMsgUI);
            m_vRequestMsgUI = null;
            return;
        }
        if (m_vCloseDelegate == null)
        {
            return;
        }
        m_vCloseDelegate.Execute();
        // Puts the difficulty back to easy so the next opening starts on easy rather than on the
        // last choice.
        m_eCurrentDifficulty = TM_Difficulty.easy;
    }

    /// <summary>
    /// Resets the scroll view to a fixed position and clip offset, then simulates a click on the
    /// first item in dictionary enumeration order, which leads to OnItemSelect; with no items
    /// nothing gets selected.
    /// </summary>
    private void InitScrollView()
    {
        m_vView.transform.localPosition = new Vector3(-312.5f, 10f, 0f);
        m_vPanel.clipOffset = new Vector2(0f, -20f);
        m_vView.ResetPosition();

        foreach (TM_SubjugateMapItemCtrl mapItemCtrl in m_dicITEMs.Values)
        {
            mapItemCtrl.OnClickStage();
            break;
        }
    }

    private void ResetNpcTalk()
    {
        m_iCurrentNpcTalkIndex = 0;
        // The cursor is shown only when there is at least one talk line to step through.
        bool flag = m_vNpcTalks != null && m_vNpcTalks.Length > 0;
        m_vNpcTalkCursor.SetActive(flag);
        ResetNpcTalkLabel();
    }

    public void NextNpcTalk()
    {
        // Pre-increments and then clamps to the last index, so with 3 lines the index goes 0, 1,
        // 2, 2; the cursor hides once the last line is shown.
        m_iCurrentNpcTalkIndex = Math.Min(++m_iCurrentNpcTalkIndex, m_vNpcTalks.Length - 1);
        ResetNpcTalkLabel();
        if (m_vNpcTalks.Length - 1 <= m_iCurrentNpcTalkIndex)
        {
            m_vNpcTalkCursor.SetActive(false);
        }
    }

    private void ResetNpcTalkLabel()
    {
        if (m_vNpcTalks == null || 0 >= m_vNpcTalks.Length)
        {
            return;
        }
        ResetFormatKEY(m_vNpcTalkLabel, "text_key_ui_format_val", Localization.Get(m_vNpcTalks[m_iCurrentNpcTalkIndex]));
    }

    public void OnClick_SubjugateInfo()
    {
        TM_UIBase.a_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY), null);
    }

    /// <summary>
    /// Stages of any type other than subjugate are skipped. If the prefab or its
    /// TM_SubjugateMapItemCtrl is missing, the stage is not registered, so a later call can create
    /// it. Each new item reports clicks through the OnItemSelect callback.
    /// </summary>
    private void ResetITEMs()
    {
        TM_ChartDB Dic = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>(TM_ChartType.Stage);
        if (Dic == null) { return; }

        Dictionary<int, TM_ChartData> tDIC = Dic.GetDIC();
        foreach (TM_StageData value in tDIC.Values)
        {
            if (value.a_eType != TM_StageType.subjugate) { continue; }
            if (!m_dicITEMs.ContainsKey(value.a_strNameKey))
            {
                GameObject tOBJ = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_subjugate", m_vGrid.transform, null);
                TM_SubjugateMapItemCtrl tComp = null == tOBJ ? null : tOBJ.GetComponent<TM_SubjugateMapItemCtrl>();
                if (null == tComp) { continue; }
                tComp.ResetDATA(value, CreateEventDelegate(this, "OnItemSelect"));
                m_dicITEMs.Add(value.a_strNameKey, tComp);
            }
            else
            {
                m_dicITEMs[value.a_strNameKey].EntryDATA(value);
            }
        }
    }

    /// <summary>
    /// Returns early when nothing is selected or the data is empty, which also skips the title
    /// update below. Entries before a match set the unoccupied state (index 0). The first match
    /// shows the occupied state (index 1) with that territory's gold range and stops, so with no
    /// match the unoccupied state stays.
    /// </summary>
    private void ResetTerritoryOwnedRewardLabel(TM_GuildTerritoryMapData[] vMAPDATA)
    {
        if (null == m_vCurrentSelectITEM || vMAPDATA == null || 0 >= vMAPDATA.Length) { return; }
        foreach (TM_GuildTerritoryMapData mAPDATA in vMAPDATA)
        {
            if (m_vCurrentSelectITEM.GetSubjugateName(mAPDATA.a_strMapNameKEY))
            {
                m_vTerritoryOccupyState[0].SetActive(false);
                m_vTerritoryOccupyState[1].SetActive(true);
                ResetFormatKEY(GetLabel(TM_SubjugatePrepareLabel.OwnedRewardMin), "text_key_ui_owned_guild_reward_min", mAPDATA.a_iGoldMin);
                ResetFormatKEY(GetLabel(TM_SubjugatePrepareLabel.OwnedRewardMax), "text_key_ui_owned_guild_reward_max", mAPDATA.a_iGoldMax);
                break;
            }
            m_vTerritoryOccupyState[0].SetActive(true);
            m_vTerritoryOccupyState[1].SetActive(false);
        }

        /* Initialize occupying guild names */
        foreach (TM_GuildTerritoryMapData mapData in vMAPDATA)
        {
            if (!m_dicITEMs.ContainsKey(mapData.a_strMapNameKEY)) { continue; }
            m_dicITEMs[mapData.a_strMapNameKEY].ResetTitleOccupy(mapData.a_strMapNameKEY, mapData.a_vOccupyDATA);
        }
    }

    private void OnItemSelect(GameObject vSelectITEM)
    {
        if (null == vSelectITEM) { return; }
        TM_SubjugateMapItemCtrl tSelect = vSelectITEM.GetComponent<TM_SubjugateMapItemCtrl>();
        // A click on the already selected item changes nothing.
        if (tSelect.select) { return; }

        foreach (TM_SubjugateMapItemCtrl tITEM in m_dicITEMs.Values) 
        {
            // Unselects every other item. For the clicked one it records the selection, clears
            // m_vSelectDifficulty and recomputes all three difficulty buttons.
            if (tITEM.gameObject != vSelectITEM) { tITEM.select = false; continue; }
            tITEM.select = true;
            m_vCurrentSelectITEM = tITEM;

            m_vSelectDifficulty = null;
            ResetDifficultyButton(TM_Difficulty.easy);
            ResetDifficultyButton(TM_Difficulty.normal);
            ResetDifficultyButton(TM_Difficulty.hard);
        }

        // Tries to keep the previously chosen difficulty for the new item before refreshing the
        // territory labels.
        ResetDifficultySelect();
        ResetTerritoryOwnedRewardLabel(TM_Util.ListToArray(TM_GuildChartDataMgr.m_vGuildTerritoryMapDATA));
    }

    /// <summary>
    /// The button starts locked and stays locked if the item has no stage for this difficulty. It
    /// opens when the stage has no requirement, when no record exists for the required stage, or
    /// when that record's result is Perfect, Good or NotBad; any other result keeps it locked.
    /// IsRequiredStageClear applies the same rule.
    /// </summary>
    private void ResetDifficultyButton(TM_Difficulty eFIND)
    {
        m_vDifficultyOpens[(int)eFIND].SetActive(false);
        m_vDifficultyLocks[(int)eFIND].SetActive(true);

        TM_StageData tDATA = null == m_vCurrentSelectITEM ? null : m_vCurrentSelectITEM.GetDifficultyByStageData(eFIND);
        if (null == tDATA) { return; }

        TM_StageDB tOLDDB = tDATA.a_vRequired != null ? TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(tDATA.a_vRequired.a_iID) : null;
        bool bREQ = (null == tOLDDB) ? true : false;
        if (null != tOLDDB) 
        {
            switch (tOLDDB.a_eResult) 
            {
                case TM_StageResult.Perfect:
                case TM_StageResult.Good:
                case TM_StageResult.NotBad:
                    bREQ = true;
                    break;
            }
        }

        m_vDifficultyOpens[(int)eFIND].SetActive(bREQ);
        m_vDifficultyLocks[(int)eFIND].SetActive(bREQ == false);
    }

    /// <summary>
    /// If the remembered difficulty's button is locked, only the contents are refreshed for it.
    /// Otherwise the button is re-selected, which also recolors every button.
    /// </summary>
    private void ResetDifficultySelect()
    {
        if (!m_vDifficultyOpens[(int)m_eCurrentDifficulty].activeSelf)
        {
            ResetContents();
            return;
        }
        OnDifficultySelect(m_vDifficultyOpens[(int)m_eCurrentDifficulty]);
    }

    public void OnDifficultySelect(GameObject vSelectDifficulty)
    {
        // Repeated clicks on the same button are ignored.
        if (m_vSelectDifficulty == vSelectDifficulty) { return; }
        m_vSelectDifficulty = vSelectDifficulty;

        for (int i = 0; i < m_vDifficultyOpens.Length; ++i) 
        {
            UISprite m_vSprite = m_vDifficultyOpens[i].GetComponent<UISprite>();
            if ((bool)m_vSprite) 
            {
                m_vSprite.color = m_vDifficultyOpens[i] == vSelectDifficulty ? m_vColor[0] : m_vColor[1];
                // The current difficulty becomes the index of the button whose color now equals
                // m_vColor[0]; buttons without a UISprite are neither tinted nor able to become
                // current.
                m_eCurrentDifficulty = (TM_Difficulty)(m_vSprite.color == m_vColor[0] ? i : (int)m_eCurrentDifficulty);
            }
        }
        ResetContents();
    }

    private void ResetContents()
    {
        TM_StageData tDATA = null == m_vCurrentSelectITEM ? null : m_vCurrentSelectITEM.GetDifficultyByStageData(m_eCurrentDifficulty);
        // Without a stage for the current difficulty, the labels keep their earlier values.
        if (null == tDATA) { return; }

        // 최종 토벌 보상 배율
        float tDiffcultyMagnification = TM_FormulaData.GetSubjugateDiffcultyByRate(m_eCurrentDifficulty);
        ResetFormatKEY(GetLabel(TM_SubjugatePrepareLabel.Magnification), "text_key_ui_format_magnification_val", tDiffcultyMagnification);

        string tMinColor = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)tDATA.a_iDropGradeMIN);
        string tMaxColor = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)tDATA.a_iDropGradeMAX);

        // 토벌 획득 범위
        string tMinRating = "[" + tMinColor + "]" + Localization.Get(m_strRatingKEYs[tDATA.a_iDropGradeMIN]) + "[-]";
        string tMaxRating = "[" + tMaxColor + "]" + Localization.Get(m_strRatingKEYs[tDATA.a_iDropGradeMAX]) + "[-]";
        ResetFormatKEY(GetLabel(TM_SubjugatePrepareLabel.GainRange), "text_key_format_val_swungdesh_val", tMinRating, tMaxRating);

        // 토벌 추천레벨 = 내별점 경우에따라 다름...
        ResetRecommended(tDATA);
    }

    /// <summary>
    /// Sets the character's rev core level to the stage's a_iLevelREV and recomputes stats, so the
    /// average rating reflects that stage. The value is set back to 0 with a second recompute at
    /// the end of the method. The warning tween is stopped first so it plays only when the check
    /// below calls for it.
    /// </summary>
    private void ResetRecommended(TM_StageData vDATA)
    {
        TM_CoreLevelData tLevelDATA = TM_CoreLevelData.GetCoreLevelData(vDATA.a_iCoreLevel);
        TM_CharacterDB tCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        tCharDB.a_iRevCoreLevel = vDATA.a_iLevelREV;
        if (tCharDB.a_iRevCoreLevel > 0) { tCharDB.UpdateSTATs(); }

        RatingWarningTweenSTOP();
        if (null == tLevelDATA || null == tCharDB || null == tCharDB.a_vAverageRating) { return; }
        string tLevelRating = Localization.Get(tLevelDATA.a_strRatingKEY);
        string tLevelColor = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)tLevelDATA.a_iRatingCode);
        string tCharRating = Localization.Get(tCharDB.a_vAverageRating.a_strRatingKEY);
        string tCharColor = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)tCharDB.a_vAverageRating.a_iRatingCode);

        ResetFormatKEY(GetLabel(TM_SubjugatePrepareLabel.MyRating), "text_key_format_rating_level_incolor", tCharColor, tCharRating, tCharDB.a_vAverageRating.a_iRatingLevel);
        ResetFormatKEY(GetLabel(TM_SubjugatePrepareLabel.RecommendRating), "text_key_format_rating_level_incolor", tLevelColor, tLevelRating, tLevelDATA.a_iRatingLevel);

        int eventGoldValue = 0;
        int eventExpValue = 0;
        TM_EventDB eventInfoDb;

        eventInfoDb = TM_EventMGR.a_inst.GetEventData(TM_EventType.hottime_goldboost);
        if (eventInfoDb != null && eventInfoDb.IsEvent())
        {
            // Integer division, so a value of 250 gives 2 and anything below 100 gives 0.
            eventGoldValue = eventInfoDb.a_iValue / 100;
        }

        eventInfoDb = TM_EventMGR.a_inst.GetEventData(TM_EventType.hottime_expboost);
        if (eventInfoDb != null && eventInfoDb.IsEvent())
        {
            eventExpValue = eventInfoDb.a_iValue / 100;
        }


        eventGoldValue = (int)vDATA.a_lGoldinfo * eventGoldValue;
        eventExpValue = (int)vDATA.a_lEXPinfo * eventExpValue;
        // The labels show the stage's base gold and EXP values.
        ResetFormatKEY(m_vRewardLabel[(int)TM_RewardType.Gold], "text_key_format_reward_gold", vDATA.a_lGoldinfo);
        ResetFormatKEY(m_vRewardLabel[(int)TM_RewardType.EXP], "text_key_format_reward_exp", vDATA.a_lEXPinfo);

        // Warns when the character's rating code is lower, or equal with a lower level; for
        // example code 3 level 2 against code 3 level 4 warns, while code 4 level 1 against code 3
        // level 9 does not.
        bool shouldPlayWarning = tCharDB.a_vAverageRating.a_iRatingCode < tLevelDATA.a_iRatingCode
            || (tCharDB.a_vAverageRating.a_iRatingCode == tLevelDATA.a_iRatingCode && tCharDB.a_vAverageRating.a_iRatingLevel < tLevelDATA.a_iRatingLevel);
        if (shouldPlayWarning) RatingWarningTweenPLAY();
        if (0 < tCharDB.a_iRevCoreLevel)
        {
            tCharDB.a_iRevCoreLevel = 0;
            tCharDB.UpdateSTATs();
        }
    }

    /// <summary>
    /// Does nothing without a stage controller or a selected item.
    /// </summary>
    public void OnStartSubjugate()
    {
        if (null == m_vStageCtrl || null == m_vCurrentSelectITEM)
        {
            return;
        }

        TM_StageData tSelectStageData = m_vCurrentSelectITEM.GetDifficultyByStageData(m_eCurrentDifficulty);
        bool tREQ = IsRequiredStageClear(tSelectStageData);
        if (tREQ)
        {
            // The stage id is stored before the API call because OnAPIComplete loads the scene
            // through m_vStageCtrl.
            m_vStageCtrl.a_iStageID = tSelectStageData.a_iID;
            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_START(tSelectStageData.a_iID, false, false, false, 0, 0, 0, 0, false, CreateEventDelegate(this, "OnAPIComplete")));
        }
    }

    /// <summary>
    /// Repeats the unlock rule from ResetDifficultyButton when the start button is pressed. When
    /// the rule fails, tOLDDB is known to be non-null, because a missing record counts as cleared,
    /// so its stage name can be shown. The message box is kept in m_vRequestMsgUI so closing
    /// dismisses it first.
    /// </summary>
    private bool IsRequiredStageClear(TM_StageData vSelectStageDATA)
    {
        TM_CharacterDB CharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vSelectStageDATA == null || CharDB == null) { return false; }

        TM_StageDB tOLDDB = vSelectStageDATA.a_vRequired == null ? null : CharDB.GetStageDB(vSelectStageDATA.a_vRequired.a_iID);
        bool bREQ = (null == tOLDDB) ? true : false;
        if (null != tOLDDB) 
        {
            switch (tOLDDB.a_eResult) 
            {
                case TM_StageResult.Perfect:
                case TM_StageResult.Good:
                case TM_StageResult.NotBad:
                    bREQ = true;
                    break;
            }
        }

        if (!bREQ)
        {
            string tMESSAGE = string.Format(Localization.Get("text_key_ui_required_stage"), Localization.Get(tOLDDB.a_vStageData.a_strNameKey));
            m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, tMESSAGE, new string[]
            {
                "text_key_ui_ok"
            }, null, false);
        }
        return bREQ;
    }

    public void OnAPIComplete()
    {
        m_vStageCtrl.LoadScene();
    }

    private void RatingWarningTweenSTOP()
    {
        // Plays the tween backwards once, fading the warning out, whereas RatingWarningTweenPLAY
        // enables the tween and ping-pongs it.
        m_vRatingWarningTween.style = UITweener.Style.Once;
        m_vRatingWarningTween.PlayReverse();
    }

    private void RatingWarningTweenPLAY()
    {
        m_vRatingWarningTween.enabled = true;
        m_vRatingWarningTween.style = UITweener.Style.PingPong;
        m_vRatingWarningTween.PlayForward();
    }

    private UILabel GetLabel(TM_SubjugatePrepareLabel eLABEL)
    {
        // Returns null when the array is missing or shorter than the enum slot, and that null is
        // handed on to ResetFormatKEY.
        return m_vLabels != null && (int)eLABEL < m_vLabels.Length ? m_vLabels[(int)eLABEL] : null;
    }
    protected void ResetEvent()
    {
        // Refreshes the hottime display for subjugate stages only when a controller is assigned.
        if (m_vHottimeCtrl) { m_vHottimeCtrl.ResetEvent(TM_StageType.subjugate, false); }
    }
}
