/*
 * Drives a mission window where tab buttons pick a mission type and that type's entries are
 * rebuilt from the mission manager's dictionary, sorted and filtered, into one of two grids.
 * ResetINFO starts an account refresh coroutine, and its callback selects the requested tab and
 * refreshes the per-tab "new" markers. Separate entry points bind missions to fixed slot objects:
 * challenge missions in pages of eight, and attendance days. The attendance reward runs
 * OnCompleteTween and then OnCompleteTweenFinished, which share m_vCurMissionCtrl. Panel positions
 * saved in Awake are put back after every rebuild.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/Mission Information Ctrl")]
public class TM_MissionInfoCtrl : TM_SimpleComp
{
    [SerializeField]
    protected UILabel               m_vTitle;

    [SerializeField]
    protected GameObject[] m_vTabList;

    [SerializeField]
    protected GameObject[] m_vTabSelectList;

    [SerializeField]
    protected GameObject[] m_vTabNewList;

    [SerializeField]
    protected UIPanel m_vDailyPanel;

    [SerializeField]
    protected UIGrid m_vDailyGrid;

    [SerializeField]
    protected UIPanel m_vPanel;

    [SerializeField]
    protected UIGrid m_vGrid;

    [SerializeField]
    protected TM_MissionCtrl m_vMission;

    [SerializeField]
    protected GameObject[] m_vChallengeMissionList;

    [SerializeField]
    protected GameObject[] m_vAttendList;

    [SerializeField]
    protected GameObject[] m_vSelectChallenge;

    /// <summary>
    /// Starts at count so that the first OnTabSelect never matches the current type and always
    /// rebuilds.
    /// </summary>
    protected TM_MissionType         m_eTabType = TM_MissionType.count;
    /// <summary>
    /// Comparer used by InitScrollView to reorder the manager's mission list in place.
    /// </summary>
    protected TM_SortMISSION m_vSort = new TM_SortMISSION();
    /// <summary>
    /// Set by ResetINFO. InitScrollView does nothing while it is null, and ClearScrollView destroys
    /// list items through it.
    /// </summary>
    protected TM_UIBase              m_vHost = null;
    private const int         m_iMAX_LIST_ITEM = 15;

    /// <summary>
    /// Starting scroll state of both panels, captured in Awake and restored by ResetGridOffset.
    /// </summary>
    private Vector3 m_vDailyPanelOriginPos;
    private Vector2 m_vDailyPanelOriginClipOffset;
    private Vector3 m_vPanelOriginPos;
    private Vector2 m_vPanelOriginClipOffset;

    /// <summary>
    /// Set by OnCompleteTween to the attendance slot whose reward is pending.
    /// OnCompleteTweenFinished claims that reward, so it must run after OnCompleteTween.
    /// </summary>
    protected TM_MissionCtrl m_vCurMissionCtrl = null;
    /// <summary>
    /// Zero-based challenge page. Page n covers list entries n*8 to n*8+7.
    /// </summary>
    protected int m_iChallengeNumber;   // 챌린지미션 인덱스 시작점 보정(최초 : 0)
    /// <summary>
    /// Control of the attendance slot after the one being rewarded, exposed through
    /// a_vNextMissionCtrl.
    /// </summary>
    protected TM_MissionCtrl m_vNextMissionCtrl = null;

    /// <summary>
    /// Each accessor returns the element at the index, or null when the array is missing or the
    /// index is past its end, so callers null-check instead of range-checking.
    /// </summary>
    protected virtual GameObject GetTab(TM_MissionType eType)                 
        { return m_vTabList != null        && (int)eType < m_vTabList.Length ? m_vTabList[(int)eType]          : null; }
    protected virtual GameObject GetTabSelect (TM_MissionType eType)      
        { return m_vTabSelectList != null  && (int)eType < m_vTabSelectList.Length ? m_vTabSelectList[(int)eType]  : null; }
    protected virtual GameObject GetTabNew (TM_MissionType eType)
        { return m_vTabNewList != null && (int)eType < m_vTabNewList.Length ? m_vTabNewList[(int)eType] : null; }
    protected virtual GameObject GetChallengeMission(int iIndex)          
        { return m_vChallengeMissionList != null && iIndex < m_vChallengeMissionList.Length ? m_vChallengeMissionList[iIndex] : null; }

    protected virtual GameObject GetAttend(int iIndex)
        { return m_vAttendList != null && iIndex < m_vAttendList.Length ? m_vAttendList[iIndex]    : null; }

    //---------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        // The position and clip offset are recorded before any scrolling, so ResetGridOffset can
        // return the panel to this state.
        if (m_vDailyPanel != null)
        {
            m_vDailyPanelOriginPos = m_vDailyPanel.transform.localPosition;
            m_vDailyPanelOriginClipOffset = m_vDailyPanel.clipOffset;
        }

        if (m_vPanel != null)
        {
            m_vPanelOriginPos = m_vPanel.transform.localPosition;
            m_vPanelOriginClipOffset = m_vPanel.clipOffset;
        }
    }

    //---------------------------------------------
    public void ResetINFO(TM_MissionType eType = TM_MissionType.daily)
    {
        // The host is captured before the request, because the callback chain OnUpdateComplete,
        // OnTabSelect, InitScrollView needs it.
        m_vHost = TM_UIBase.a_vCurrentUI;

        // The callback is given by method name together with eType, so OnUpdateComplete runs with
        // the tab to open once the refresh finishes.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE(
            CreateEventDelegate(this, "OnUpdateComplete", eType)));
    }
    //---------------------------------------------
    protected void OnUpdateComplete(TM_MissionType eType)
    {
        // If eType is already the current tab, OnTabSelect returns without rebuilding, so the
        // markers are refreshed separately here.
        OnTabSelect(GetTab(eType));
        OnTabNew();
    }

    //챌린지 초기화
    public void ResetChallengeINFO()
    {
        // Title reads "<text> chapter+1 (index/8)". For example, chapter 0 with index 3 gives
        // "<text> 1 (3/8)".
        if (m_vTitle != null)
        {
            string valstr = Localization.Get("text_key_ui_mission_select_2");
            string valstr1 = (TM_MissionMGR.a_inst.a_iChallengeChapter + 1).ToString();
            string valstr2 = (TM_MissionMGR.a_inst.a_iChallengeIndex).ToString();
            string valstr3 = (8).ToString();

            m_vTitle.text = valstr + " " + valstr1 + " (" + valstr2 + "/" + valstr3 + ")";
        }

        m_iChallengeNumber = TM_MissionMGR.a_inst.a_iChallengeChapter;
        // The previous arrow hides on page 0. The next arrow hides on page count/8-1, for example
        // page 6 when there are 56 missions. Integer division drops a partial page.
        m_vSelectChallenge[0].SetActive(m_iChallengeNumber == 0 ? false : true);
        List<TM_MissionBase> vlist = TM_MissionMGR.a_inst.GetMissionBase(TM_MissionType.challenge);
        if (vlist == null)
            vlist = new List<TM_MissionBase>();
        m_vSelectChallenge[1].SetActive(m_iChallengeNumber == (vlist.Count / 8) - 1 ? false : true);

        // Stays true only if every non-null challenge mission, across all chapters, is both
        // complete and rewarded.
        bool bcomplete = true;
        Dictionary<TM_MissionType, List<TM_MissionBase>> nMissionbaseList = TM_MissionMGR.a_inst.a_dicMission;
        if (nMissionbaseList.ContainsKey(TM_MissionType.challenge))
        {
            List<TM_MissionBase> nArrayList = nMissionbaseList[TM_MissionType.challenge];
            for (int a = 0; a < nArrayList.Count; ++a)
            {
                TM_MissionBase vMissionBase = nArrayList[a];
                if (vMissionBase == null)
                    continue;
                if (vMissionBase.a_bComplete == false || vMissionBase.a_bRewarded == false)
                {
                    bcomplete = false;
                }

                //챌린지 차수 검사(Chapter넘어갈때 Chapter의 시작을 0이 아닌 수로 할 수 있기 때문)
                int chapter = TM_MissionMGR.a_inst.GetChallengeChapter(vMissionBase.a_vMissionData.a_iID);
                // Only missions of the manager's current chapter are bound. GetChallengeIndex
                // picks the slot, and indexes with no slot are skipped.
                if (chapter == TM_MissionMGR.a_inst.a_iChallengeChapter)
                {
                    int index = TM_MissionMGR.a_inst.GetChallengeIndex(vMissionBase.a_vMissionData.a_iID);
                    if (GetChallengeMission(index) != null)
                    {
                        TM_MissionCtrl missionCtrl = GetChallengeMission(index).GetComponent<TM_MissionCtrl>();
                        // The slot is linked back to this controller before its mission is
                        // assigned.
                        missionCtrl.SetMissionInfoCtrl(this);
                        missionCtrl.a_vMission = vMissionBase;
                    }
                }
            }
        }

        if (bcomplete)
        {
            // The all-complete message appears only when everything is finished and the current
            // chapter is 6.
            if (TM_UIBase.a_vCurrentUI != null && TM_MissionMGR.a_inst.a_iChallengeChapter == 6)
            {
                TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_challenge_allcomplete"), new string[] { "text_key_ui_ok" });
            }
        }
    }

    //챌린지 미션 페이지(Chapter) 변경
    public void ResetSelectChallengeINFO(TM_IndexCtrl vCtrl)
    {
        // Prev and next move the page by one. Any other index keeps the page and just redraws it.
        switch (vCtrl.a_iIndex)
        {
            case (int)TM_ChallengeArrow.prev:
                m_iChallengeNumber--;
                break;
            case (int)TM_ChallengeArrow.next:
                m_iChallengeNumber++;
                break;
        }
        m_vSelectChallenge[0].SetActive(m_iChallengeNumber == 0 ? false : true);
        List<TM_MissionBase> vlist = TM_MissionMGR.a_inst.GetMissionBase(TM_MissionType.challenge);
        if (vlist == null)
            vlist = new List<TM_MissionBase>();
        // Same arrow rule as ResetChallengeINFO, now based on the locally tracked page.
        m_vSelectChallenge[1].SetActive(m_iChallengeNumber == (vlist.Count / 8) - 1 ? false : true);

        // Unlike ResetChallengeINFO, this completion check looks only at the eight missions of the
        // shown page.
        bool bcomplete = true;
        Dictionary<TM_MissionType, List<TM_MissionBase>> nMissionbaseList = TM_MissionMGR.a_inst.a_dicMission;
        if (nMissionbaseList.ContainsKey(TM_MissionType.challenge))
        {
            List<TM_MissionBase> nArrayList = nMissionbaseList[TM_MissionType.challenge];
            List<TM_MissionBase> nArrayList1 = new List<TM_MissionBase>();

            // Copies the eight entries of the page, for example page 2 gives indexes 16 to 23. The
            // list must hold at least (page+1)*8 entries, or the indexer throws.
            int index1 = m_iChallengeNumber * 8;
            for (int j = index1; j < index1 + 8; j++)
                nArrayList1.Add(nArrayList[j]);

            int completecount = 0;
            for (int a = 0; a < nArrayList1.Count; ++a)
            {
                TM_MissionBase vMissionBase = nArrayList1[a];
                if (vMissionBase == null)
                    continue;
                if (vMissionBase.a_bComplete == false || vMissionBase.a_bRewarded == false)
                {
                    bcomplete = false;
                }

                int index = TM_MissionMGR.a_inst.GetChallengeIndex(vMissionBase.a_vMissionData.a_iID);
                if (GetChallengeMission(index) != null)
                {
                    TM_MissionCtrl missionCtrl = GetChallengeMission(index).GetComponent<TM_MissionCtrl>();
                    missionCtrl.SetMissionInfoCtrl(this);
                    missionCtrl.a_vMission = vMissionBase;
                    // A slot counts as done when its complete button is active after the mission
                    // is assigned. That count becomes the x in the title's (x/8).
                    if (missionCtrl.a_vCompleteBTN.activeSelf == true) //complete
                        completecount++;
                }
            }

            if (m_vTitle != null)
            {
                string valstr = Localization.Get("text_key_ui_mission_select_2");
                string valstr1 = (m_iChallengeNumber + 1).ToString();
                string valstr2 = completecount.ToString();
                string valstr3 = (8).ToString();

                m_vTitle.text = valstr + " " + valstr1 + " (" + valstr2 + "/" + valstr3 + ")";
            }
        }

        if (bcomplete)
        {
            // The message needs this page fully complete and rewarded and the page to be 6.
            if (TM_UIBase.a_vCurrentUI != null && m_iChallengeNumber == 6)
            {
                TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_challenge_allcomplete"), new string[] { "text_key_ui_ok" });
            }
        }
    }

    //출석 초기화
    public void ResetAttendINFO()
    {
        Dictionary<TM_MissionType, List<TM_MissionBase>> nMissionbaseList = TM_MissionMGR.a_inst.a_dicMission;
        if (nMissionbaseList.ContainsKey(TM_MissionType.attend))
        {
            List<TM_MissionBase> nArrayList = nMissionbaseList[TM_MissionType.attend];
            for (int a = 0; a < nArrayList.Count; ++a)
            {
                TM_MissionBase vMissionBase = nArrayList[a];
                if (vMissionBase == null)
                    continue;

                // Attendance slots are keyed by ID offset. For example, ID 50005 maps to slot 4,
                // and IDs beyond the slot array are skipped.
                int index = vMissionBase.a_vMissionData.a_iID - 50001;
                if (GetAttend(index) != null)
                {
                    TM_MissionCtrl missionCtrl = GetAttend(index).GetComponent<TM_MissionCtrl>();
                    missionCtrl.SetMissionInfoCtrl(this);
                    missionCtrl.a_vMission = vMissionBase;
                    //오늘 획득이미지 노출
                    if (missionCtrl.a_vMission.a_bComplete == true)
                    {
                        // A completed day gets the "today" image when a next mission exists and
                        // that next one is not complete yet, or when this day's ID is 50028. Both
                        // cases still require a non-null next mission.
                        TM_MissionBase vNextMission = TM_MissionMGR.a_inst.GetNextMission(TM_MissionType.attend, missionCtrl.a_vMission.a_vMissionData.a_iID);
                        if (vNextMission != null)
                        {
                            if (vNextMission.a_bComplete == false || (missionCtrl.a_vMission.a_bComplete == true && missionCtrl.a_vMission.a_vMissionData.a_iID == 50028))
                                missionCtrl.EnableTodayIMG();
                        }
                    }
                }
            }
        }
    }

    //---------------------------------------------
    public void InitScrollView()
    {
        // Nothing is built until ResetINFO has provided a host.
        if (m_vHost == null)
        {
            return;
        }

        ClearScrollView();

        TM_StageDB vMaxClearedStageDB = GetStageDB();

        Dictionary<TM_MissionType, List<TM_MissionBase>> nMissionbaseList = TM_MissionMGR.a_inst.a_dicMission;
        // If the manager has no list for the tab, the grids stay empty but offsets and markers are
        // still reset.
        if (nMissionbaseList.ContainsKey(m_eTabType))
        {
            List<TM_MissionBase> nArrayList = nMissionbaseList[m_eTabType];
            // Sorting changes the order of the manager's own list, not a copy.
            nArrayList.Sort(m_vSort);

            int idx = 0;
            for (int a = 0; a < nArrayList.Count; ++a)
            {
                TM_MissionBase vMissionBase = nArrayList[a];
                if (vMissionBase == null)
                    continue;

                // On the loop tab, missions that are completed and rewarded are hidden.
                if (m_eTabType == TM_MissionType.loop && vMissionBase.a_bComplete == true && vMissionBase.a_bRewarded == true)
                {
                    continue;
                }

                // A linked mission appears only once the mission it links to exists and is
                // completed and rewarded.
                if (vMissionBase.a_vMissionData.a_iLinkMission > 0)
                {
                    TM_MissionBase vLinkMissionBase = TM_MissionMGR.a_inst.GetMission(m_eTabType, vMissionBase.a_vMissionData.a_iLinkMission);
                    if (vLinkMissionBase == null || vLinkMissionBase.a_bComplete == false || vLinkMissionBase.a_bRewarded == false)
                    {
                        continue;
                    }
                }

                bool bNeedDailyMission = false;
                bool bNeedChapter = false;

                List<TM_MissionConditionBase> nConditionList = vMissionBase.a_vCondition;
                for (int n = 0; n < nConditionList.Count; ++n)
                {
                    // Daily or weekly missions conditioned on finishing other missions of that
                    // period are not added as rows. The last such one is shown in the fixed
                    // m_vMission control instead.
                    if ((m_eTabType == TM_MissionType.daily && nConditionList[n].a_vConditionData.a_eConditionType == TM_MissionConditionType.dailymission_complete) ||
                        (m_eTabType == TM_MissionType.weekly && nConditionList[n].a_vConditionData.a_eConditionType == TM_MissionConditionType.weeklymission_complete))
                    {
                        bNeedDailyMission = true;
                        //daily 미션이 필요한 미션들은 포함시키고
                        //그 값을 대입하여 리워드 버튼 비활성화하기 위한 코드
                        if (m_vMission != null)
                        {
                            m_vMission.a_vMission = vMissionBase;
                        }
                    }

                    

                    // Uses chapter 1 when nothing has been cleared. For example, cleared chapter 3
                    // against goal 5 hides the mission.
                    if ((int)(vMaxClearedStageDB == null ? 1 : vMaxClearedStageDB.a_vStageData.a_iChapter) < nConditionList[n].a_vConditionData.a_iGoalCount && nConditionList[n].a_vConditionData.a_eConditionType == TM_MissionConditionType.condition_chapter)
                    {
                        bNeedChapter = true;
                    }

                    // Class condition: the mission shows only when the account slot index equals
                    // goal minus one, so goal 2 requires slot 1.
                    if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex != nConditionList[n].a_vConditionData.a_iGoalCount - 1 && nConditionList[n].a_vConditionData.a_eConditionType == TM_MissionConditionType.condition_class)
                        bNeedChapter = true;
                }

                if (bNeedChapter == true) //조건에 챕터가 부족하면 노출 안 시킴
                    continue;
                if (bNeedDailyMission == false)
                {
                    //m_eTabType이 daily, weekly => m_vDailyGrid, peroid => m_vGrid 사용
                    GameObject vItemUI = m_vHost.AddDynamicUI("Prefabs/UI/Common/ui_mission", ((int)m_eTabType < (int)TM_MissionType.attend) ? m_vDailyGrid.transform : m_vGrid.transform, a.ToString());
                    TM_MissionCtrl nCtrl = vItemUI.GetComponent<TM_MissionCtrl>();
                    if (nCtrl != null)
                    {
                        nCtrl.SetMissionInfoCtrl(this);
                        nCtrl.a_vMission = vMissionBase;
                    }
                    idx++;
                }
            }
        }

        // The grids are repositioned and scroll reset after all rows are added, so the new rows
        // lay out from the saved starting offset.
        ResetGridOffset();
        OnTabNew();
    }

    //---------------------------------------------
    protected void ClearScrollView()
    {
        // Removes every mission row under both grids through the host before a rebuild.
        if (m_vGrid)
        {
            TM_MissionCtrl[] pItemCtrlArray = m_vGrid.GetComponentsInChildren<TM_MissionCtrl>();

            foreach (TM_MissionCtrl nCtrl in pItemCtrlArray)
            {
                m_vHost.DestroyUI(nCtrl.gameObject);
            }
        }

        if (m_vDailyGrid)
        {
            TM_MissionCtrl[] pItemCtrlArray = m_vDailyGrid.GetComponentsInChildren<TM_MissionCtrl>();

            foreach (TM_MissionCtrl nCtrl in pItemCtrlArray)
            {
                m_vHost.DestroyUI(nCtrl.gameObject);
            }
        }


        // Types from attend onward show m_vPanel. Earlier types show the daily panel and the fixed
        // m_vMission header.
        m_vPanel.gameObject.SetActive((int)m_eTabType >= (int)TM_MissionType.attend ? true : false);
        m_vDailyPanel.gameObject.SetActive((int)m_eTabType >= (int)TM_MissionType.attend ? false : true);

        if (m_vMission != null)
        {
            m_vMission.gameObject.SetActive((int)m_eTabType >= (int)TM_MissionType.attend ? false : true);
        }
    }

    //---------------------------------------------
    protected void ResetGridOffset()
    {
        if (m_vDailyGrid)
        {
            // repositionNow asks the NGUI grid to lay out its children again on its next update.
            m_vDailyGrid.repositionNow = true;
        }
        if (m_vGrid)
        {
            m_vGrid.repositionNow = true;
        }

        if (m_vDailyPanel != null)
        {
            m_vDailyPanel.transform.localPosition = m_vDailyPanelOriginPos;
            m_vDailyPanel.clipOffset = m_vDailyPanelOriginClipOffset;

            // The SpringPanel target is reset too, so a spring still running does not pull the
            // panel back to the old scroll position.
            SpringPanel vSpringPanel = m_vDailyPanel.GetComponentInChildren<SpringPanel>();
            if (vSpringPanel != null)
                vSpringPanel.target = m_vDailyPanelOriginPos;
        }

        if (m_vPanel != null)
        {
            m_vPanel.transform.localPosition = m_vPanelOriginPos;
            m_vPanel.clipOffset = m_vPanelOriginClipOffset;

            SpringPanel vSpringPanel = m_vPanel.GetComponentInChildren<SpringPanel>();
            if (vSpringPanel != null)
                vSpringPanel.target = m_vPanelOriginPos;
        }
    }

    //---------------------------------------------
    public void OnTabSelect(GameObject val)
    {
        // Walks type values from 0 up to the sum of daily's and loop's values, inclusive. The
        // matching tab's select marker is turned on and all others off.
        for (int n = 0; n <= (int)TM_MissionType.daily + (int)TM_MissionType.loop; ++n)
        {
            if (GetTab((TM_MissionType)n) == val)
            {
                // Reselecting the current tab returns at once, so later markers are left unchanged
                // and no rebuild happens.
                if (m_eTabType == (TM_MissionType)n) return;

                m_eTabType = (TM_MissionType)n;
                GetTabSelect((TM_MissionType)n).SetActive(true);
            }
            else
            {
                GetTabSelect((TM_MissionType)n).SetActive(false);
            }

        }

        InitScrollView();
    }

    //---------------------------------------------
    protected void OnTabNew()
    {
        // Over the same range as OnTabSelect, each existing "new" marker shows whether the manager
        // reports that type via IsCompleteArchive.
        for (int n = 0; n <= (int)TM_MissionType.daily + (int)TM_MissionType.loop; ++n)
        {
            if(GetTabNew((TM_MissionType)n)!= null)
                GetTabNew((TM_MissionType)n).SetActive(TM_MissionMGR.a_inst.IsCompleteArchive((TM_MissionType)n));
        }
    }

    //---------------------------------------------
    public void OnCompleteTween()
    {
        // Every slot that is completed but not rewarded starts its complete tween. The last one
        // found becomes the current control, along with the slot after it. If no slot qualifies,
        // the attendance popup is closed.
        bool Attend = true;
        for (int i = 0; i < m_vAttendList.Length; i++)
        {
            if (GetAttend(i) != null)
            {
                TM_MissionCtrl missionCtrl = GetAttend(i).GetComponent<TM_MissionCtrl>();
                if (missionCtrl != null)
                {
                    if (missionCtrl.a_vMission != null && missionCtrl.a_vMission.a_bComplete == true && missionCtrl.a_vMission.a_bRewarded == false)
                    {
                        m_vCurMissionCtrl = missionCtrl;
                        if (GetAttend(i + 1) != null)
                        {
                            TM_MissionCtrl vNextMissionCtrl = GetAttend(i + 1).GetComponent<TM_MissionCtrl>();

                            m_vNextMissionCtrl = vNextMissionCtrl != null ? vNextMissionCtrl : null;
                        }
                        missionCtrl.EnableCompleteBTNTween();
                        Attend = false;
                    }
                }
            }
        }

        if (Attend == true)
        {
            TM_UIBase.a_vCurrentUI.OnCloseAttendPopup();
        }
    }

    /// <summary>
    /// Depends on OnCompleteTween having set m_vCurMissionCtrl first.
    /// </summary>
    public void OnCompleteTweenFinished()
    {        
        m_vCurMissionCtrl.ReceiveReward();
    }

    //---------------------------------------------
    public TM_StageDB GetStageDB()
    {
        // May return null when nothing is cleared; InitScrollView treats that as chapter 1.
        return TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetFinalClearStageDB();
    }

    public TM_MissionCtrl a_vNextMissionCtrl
    {
        get { return m_vNextMissionCtrl; }
    }
}

/// <summary>
/// Orders unrewarded before rewarded (false sorts first), then completed before not, then higher
/// progress first, then lower ID. A null mission or null data compares as equal.
/// </summary>
public class TM_SortMISSION : IComparer<TM_MissionBase>
{
    public int Compare(TM_MissionBase vMission1, TM_MissionBase vMission2)
    {
        if (vMission1 == null || vMission2 == null) return 0;
        if (vMission1.a_vMissionData == null || vMission2.a_vMissionData == null) return 0;

        // Example: two unrewarded, completed missions with progress 5 and 3 sort 5 first. If
        // progress is equal, IDs 10 and 12 sort 10 first.
        if (vMission1.a_bRewarded.CompareTo(vMission2.a_bRewarded) == 0)
        {
            if (vMission2.a_bComplete.CompareTo(vMission1.a_bComplete) == 0)
            {
                if (vMission2.a_iProgressValue.CompareTo(vMission1.a_iProgressValue) == 0)
                {
                    return vMission1.a_vMissionData.a_iID.CompareTo(vMission2.a_vMissionData.a_iID);
                }
                else
                {
                    return vMission2.a_iProgressValue.CompareTo(vMission1.a_iProgressValue);
                }
            }
            else
            {
                return vMission2.a_bComplete.CompareTo(vMission1.a_bComplete);
            }
        }
        else
        {
            return vMission1.a_bRewarded.CompareTo(vMission2.a_bRewarded);
        }
    }

}
