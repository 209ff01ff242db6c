/*
 * Shows the outcome of a repeated sweep of the current stage. For each run it computes gold, EXP
 * and item drops, reports the totals to the server, then reveals one result row per run while the
 * gold and EXP labels count up. Enable stores the run count and calls ResetSuppressResultWindow,
 * which clears old rows, prepares the buttons, runs RewardResultToAPI and locks the controls. When
 * the stage-result API calls back, OnRewardResultAPIComplete starts ResetAcquisitionITEM, which
 * adds rows one at a time through AddAcquisitionITEM and UpdateResultInfo and then unlocks the
 * controls. Per-run amounts pass through the character DB's dictionaries, keyed by run index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("TMComponent/SuppressResult Ctrl")]
public class TM_SuppressResultCtrl : TM_Component
{
    /// <summary>
    /// Indexes into m_vSuppressionButtons; count is the loop bound, so the loops visit indices 0
    /// and 1.
    /// </summary>
    protected enum E_SuppresionButtons : int
    {
        UseTicket_One = 0,
        UseTicket_Many,
        count
    }


    #region [■ Protected Memeber Variables ■]
    protected TM_CharacterDB m_vCHAR = null;
    protected TM_StageDB m_vStageDB = null;
    protected Dictionary<byte, long> m_DicRewardGold = new Dictionary<byte, long>();
    protected Dictionary<byte, long> m_DicRewardExp = new Dictionary<byte, long>();
    protected Dictionary<byte, List<TM_ItemBase>> m_DicRewardItem = new Dictionary<byte, List<TM_ItemBase>>();

    /// <summary>
    /// Localization format keys for the eight grade labels; the index is the item grade, matching
    /// m_iGradeCount and m_vResultGradeLabel.
    /// </summary>
    private string[] m_strGradeFormat =
        new string[]{
        "text_key_ui_grade_color_00", "text_key_ui_grade_color_01", "text_key_ui_grade_color_02", "text_key_ui_grade_color_03",
        "text_key_ui_grade_color_04", "text_key_ui_grade_color_05", "text_key_ui_grade_color_06", "text_key_ui_grade_color_07"
    };
    /// <summary>
    /// Item counts per grade, indexed by a_eGrade cast to int; they accumulate across runs and
    /// across calls to UpdateResultInfo and are zeroed only by ResetResultLabel.
    /// </summary>
    private int[] m_iGradeCount = new int[8];          // 등급 카운트
    
    /// <summary>
    /// Number of runs shown; set by Enable before any reward work, and the bound for both the
    /// reward loop and the row reveal loop.
    /// </summary>
    private int m_iRepeatCount; 
    
    /// <summary>
    /// Targets that the animated gold and EXP labels count toward in Update; set once the reward
    /// loop has finished.
    /// </summary>
    private long m_lTotalGold;
    private long m_lTotalExp;

    private long m_lCurrentGold;        //현재 증가하고 있는 골드
    private long m_lCurrentExp;         //현재 증가하고 있는 EXP

    private Vector3 m_vScrollPosition = Vector3.zero;           //UIScrollView 시작 위치  
    private Vector2 m_vPanelPosition = Vector2.zero;            //UIPanel Clip 시작 위치   
    
    /// <summary>
    /// Running merit total shown on the merit label; each revealed row adds the guild mission
    /// amount.
    /// </summary>
    private int m_iCurrentMeritPoint;       //현재 업적 포인트     

    /// <summary>
    /// Row height used to scroll the result panel; Awake replaces it with the grid's cellHeight.
    /// </summary>
    private float m_fGAP = 150f;            //아이템 사이 간격
    #endregion

    /// <summary>
    /// Resource path of the per-run row prefab, instantiated under the grid.
    /// </summary>
    private const string m_strAcquisitionITEM = "Prefabs/UI/Common/ui_item_suppress";


    #region [■ Protected Member Variables : Inspector ■]
    //서스펜션 관련
    [SerializeField]
    protected GameObject m_vPopupUI = null;
    [SerializeField]
    protected TM_StagePrepareCtrl m_vPrepareWindow = null;              //준비창 컨트롤 (결과 처리 후 업적 조건으로 쓰임)
    [SerializeField]
    protected TM_SuppressionCtrl[] m_vSuppressionButtons = null;        //서스펜션 돌리는 버튼
    [SerializeField]
    protected UISprite m_vCloseSprite = null;
    [SerializeField]
    protected BoxCollider2D m_vCloseCollider = null;
    [SerializeField]
    protected UILabel m_vTicketLabel = null;                            //티켓 표현 라벨
    [SerializeField]
    protected UISprite m_vTicketSprite = null;
    [SerializeField]
    protected BoxCollider2D m_vTicketCollider = null;

    //아이템 스크롤뷰 관련
    [SerializeField]
    protected UIScrollView m_vScrollView = null;                    //결과 스크롤뷰
    [SerializeField]
    protected UIGrid m_vGrid = null;                                //결과 그리드
    [SerializeField]
    protected UIPanel m_vViewPanel = null;                          //결과 창 Panel Clip

    //결과창 관련
    [SerializeField]
    protected UILabel m_vResultGold = null;                         //획득한 골드
    [SerializeField]
    protected UILabel m_vResultExp = null;                          //획득한 경험치
    [SerializeField]
    protected UILabel m_vResultMerit = null;                        //획득한 업적 포인트
    [SerializeField]
    protected UILabel[] m_vResultGradeLabel = null;                 //등급별 결과 라벨들
    [SerializeField]
    protected Transform[] m_vResultGradeTransform = null;           //등급별 결과 라벨들 위치 Transform
    #endregion



    #region [■ Unity Event Functions ■]
    protected override void Awake()
    {
        base.Awake();

        // Captures the row height, the starting scroll position and the clip offset so
        // ResetResultLabel can restore them after CalcRepositionITEM has shifted the panel.
        m_fGAP = m_vGrid.cellHeight;
        m_vScrollPosition = m_vScrollView.transform.localPosition;
        m_vPanelPosition = m_vViewPanel.clipOffset;
    }

    /// <summary>
    /// Counts the gold and EXP labels up toward their totals by a fixed step per frame: total /
    /// reward speed / 60, at least 1. For example 6000 gold at a speed of 2 adds 50 per frame and
    /// finishes in 120 frames, while 30 gold gives a step of 0, raised to 1, so it takes 30 frames.
    /// When both totals are zero, as after ResetResultLabel, nothing runs.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        //지급해야하는 골드, EXP 지급 완료되지 않았을 경우 매 프레임마다 현재 값 증가 시켜주기
        if(m_lTotalGold > m_lCurrentGold)
        {
            //지급할 골드 - (골드/지급속도[시간초])/60[프레임]
            m_lCurrentGold += System.Math.Max(1L, m_lTotalGold / (long)TM_FormulaData.GetRewardSpeed() / 60L);
            // Clamps the last step so the label lands exactly on the total.
            if(m_lCurrentGold > m_lTotalGold)
                m_lCurrentGold = m_lTotalGold;

            ResetFormatKEY(m_vResultGold, "text_key_format_result_gold", m_lCurrentGold);
        }
        if(m_lTotalExp > m_lCurrentExp)
        {

            //지급할 Exp - (Exp/지급속도[시간초])/60[프레임]
            m_lCurrentExp += System.Math.Max(1L, m_lTotalExp / (long)TM_FormulaData.GetRewardSpeed() / 60L);
            if(m_lCurrentExp > m_lTotalExp)
                m_lCurrentExp = m_lTotalExp;

            ResetFormatKEY(m_vResultExp, "text_key_format_result_exp", m_lCurrentExp);
        }        
    }
    #endregion


    #region [■ SuppressResult Control Functions ■]
    /*  Reward Result To API 함수 (API 호출전 보상 계산, 아이템 획득 액수 지급)     */
    public void RewardResultToAPI()
    {
        // Sums over all runs; these sums become the animated targets and the amounts sent to the
        // stage-result API.
        long lTotalGold = 0, lTotalExp = 0;
        // One pass per run. The byte index i is also the key for the per-run dictionaries on the
        // character DB and the run tag passed to AddDropITEM.
        for(byte i = 0; i < m_iRepeatCount; ++i)
        {
            int iDropMAX = m_vStageDB.a_vStageData.a_iDropMAX;
            // Rolls the stage's drop group a_iDropMAX times for this run, tagging the drops with
            // run index i.
            for(byte a = 0; a < iDropMAX; ++a)
            {
                m_vCHAR.AddDropITEM(m_vStageDB.a_vStageData.a_vDropGroup, i);   //싸바나를 돌릴때 아이템을 드롭한다.            
            }


            // 상승 수치 검사
            float fUseBoostGold = 0f;
            // A gold boost applies only to the first a_iUsedBoostGold runs, because i counts up
            // from 0. With 2 boosts and 5 runs, runs 0 and 1 get the rate and the rest get 0.
            if( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsedBoostGold > i )
            {
                TM_BoostData vGoldBussterData = TM_GlobalChartMGR.a_inst.GetData<TM_BoostData>( TM_ChartType.Boost, 1 );
                if( vGoldBussterData != null )
                {
                    fUseBoostGold = vGoldBussterData.a_fRate;
                }
            }
            float fUseBoostEXP = 0f;
            // The same rule applies to EXP boosts, using boost chart entry 2.
            if( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsedBoostEXP > i )
            {
                TM_BoostData vExpBussterData = TM_GlobalChartMGR.a_inst.GetData<TM_BoostData>( TM_ChartType.Boost, 2 );
                if( vExpBussterData != null )
                {
                    fUseBoostEXP = vExpBussterData.a_fRate;
                }
            }
            // Refreshes the ticket label with the account's a_iBoostSUPPRESSIONPoint on every run.
            m_vTicketLabel.text = InsertComma(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iBoostSUPPRESSIONPoint.ToString());

            //골드와 경험치를 더해줍니다. (스테이지 보상 경험치 1/2 계산)(지정된 Multiplier 값에 따라서 Gold, Exp 100%)
            m_vCHAR.RewardGold(m_vStageDB.a_vStageData.a_lGoldinfo);
            m_vCHAR.RewardEXP(m_vStageDB.a_vStageData.a_lEXPinfo);    

            // The boost bonus is half the stage's base reward times the rate. The gold half uses
            // integer division first, so 101 gold at rate 1.5 gives 50 * 1.5 = 75.
            m_vCHAR.BoostGold((long)(m_vStageDB.a_vStageData.a_lGoldinfo / 2 * fUseBoostGold));
            m_vCHAR.BoostEXP((long)(m_vStageDB.a_vStageData.a_lEXPinfo / 2 * fUseBoostEXP));         

            
            // 이벤트에 따른 버프
            float fEventBoostGold = 0f;
            // An active hot-time event adds a_iValue percent of half the base reward. A value of
            // 20 gives rate 0.2, so 100 base gold adds 10; a missing or inactive event leaves the
            // rate at 0.
            TM_EventDB eventDB = TM_EventMGR.a_inst.GetEventData( TM_EventType.hottime_goldboost );
            if( null != eventDB )
            {
                if( eventDB.IsEvent() == true )
                {
                    fEventBoostGold = eventDB.a_iValue / 100f;
                }
            }
            
            float fEventBoostExp = 0f;
            eventDB = TM_EventMGR.a_inst.GetEventData( TM_EventType.hottime_expboost );
            if( null != eventDB )
            {
                if( eventDB.IsEvent() == true )
                {
                    fEventBoostExp = eventDB.a_iValue / 100f;
                }
            }
            
            m_vCHAR.EventGold( (long)( (m_vStageDB.a_vStageData.a_lGoldinfo / 2) * fEventBoostGold ) );
            // EXP is halved in floating point. The value EventEXP returns replaces the rate and is
            // used below as this run's event EXP.
            fEventBoostExp = m_vCHAR.EventEXP( ( m_vStageDB.a_vStageData.a_lEXPinfo / 2.0f ) * fEventBoostExp );

            //스테이지 결과를 체크하여 증가시킨다.
            long lStageGold = m_vCHAR.a_lStageGold + m_vCHAR.a_lRewardGold + m_vCHAR.a_lBoostGold + m_vCHAR.a_lEventGold;
            // Each run's totals sum the base stage, reward, boost and event amounts held on the
            // character DB.
            long lStageExp = (int)(m_vCHAR.a_lStageEXP + m_vCHAR.a_lRewardEXP + m_vCHAR.a_lBoostEXP + fEventBoostExp);

            // Stores this run's amounts split into base, boost and event parts, for
            // AddAcquisitionITEM to read back under the same byte key. Dictionary.Add throws when
            // key i is already present, so these dictionaries must not already hold this run
            // index.
            m_vCHAR.a_vStageGOLDs.Add(i, (m_vCHAR.a_lStageGold + m_vCHAR.a_lRewardGold));
            m_vCHAR.a_vStageEXPs.Add(i, (m_vCHAR.a_lStageEXP + m_vCHAR.a_lRewardEXP));

            m_vCHAR.a_vStageBoostGOLDs.Add(i, m_vCHAR.a_lBoostGold);
            m_vCHAR.a_vStageBoostEXPs.Add(i, m_vCHAR.a_lBoostEXP);

            m_vCHAR.a_vStageEventGOLDs.Add(i, m_vCHAR.a_lEventGold);
            m_vCHAR.a_vStageEventEXPs.Add(i, (long)fEventBoostExp);

            //최종 결과
            lTotalGold += lStageGold;           
            lTotalExp  += lStageExp;

            

            //하루에 몇번 수배했는지 기록하기 위한 Counter 변수
            m_vCHAR.ResetSuppressTime(m_vStageDB.a_vStageData.a_iID);
        }


        // Setting the targets here starts the count-up in Update.
        m_lTotalGold = lTotalGold;
        m_lTotalExp = lTotalExp;
        //경험치 획득량 지급
        m_vCHAR.AddEXP(m_lTotalExp);

        //챕터 완료 미션 처리
        Dictionary<TM_MissionConditionType, int> vCheckValues = new Dictionary<TM_MissionConditionType, int>();
        // The chapter-complete mission fires only when a next stage exists and lies in a different
        // chapter, meaning this was the chapter's last stage.
        TM_StageData vStageData = (m_vStageDB == null) ? null : m_vStageDB.a_vStageData;        //현재 서스펜션 중인 스테이지 데이터 가져오기
        if(vStageData != null)
        {
            TM_StageData vNextStageData = m_vStageDB.a_vStageData.a_vNext;                      //현재 스테이지 보다 높은 스테이지가 있는지 검사
            if(vNextStageData != null)
            {
                if(vStageData.a_iChapter != vNextStageData.a_iChapter)                          // 다음 스테이지와 챕터가 다르다면 챕터 완료
                {
                    vCheckValues.Clear();
                    vCheckValues.Add(TM_MissionConditionType.chapter_complete, 1);
                    vCheckValues.Add(TM_MissionConditionType.condition_chapter, vStageData.a_iChapter);
                    vCheckValues.Add(TM_MissionConditionType.condition_class, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_vClassData.a_iID);
                    TM_MissionMGR.a_inst.AddMissionValue(vCheckValues);
                }
            }
        }

        // 서스펜션으로 임무 소탕 / 창 전투 승리
        vCheckValues.Clear();
        // Reports the sweep as adv_complete with the run count, tagged with the chapter, the stage
        // mission and the character class.
        vCheckValues.Add( TM_MissionConditionType.adv_complete, m_iRepeatCount );
        vCheckValues.Add( TM_MissionConditionType.condition_chapter, vStageData.a_iChapter );
        vCheckValues.Add( TM_MissionConditionType.condition_stage, vStageData.a_iMission );
        vCheckValues.Add( TM_MissionConditionType.condition_class, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_vClassData.a_iID );
        TM_MissionMGR.a_inst.AddMissionValue( vCheckValues );

        // Also counts the runs as attempts; ProgressMission is called only after all values have
        // been added.
        TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.adv_try, m_iRepeatCount);
        TM_MissionMGR.a_inst.ProgressMission();        


        // Sends the totals to the server. Rows appear only after the callback
        // OnRewardResultAPIComplete runs, so the buttons stay locked until then.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_RESULT(false, true, m_vStageDB.a_vStageData.a_iID, m_iRepeatCount, 0, lTotalGold, lTotalExp, false
                                                                                    , CreateEventDelegate(this, "OnRewardResultAPIComplete")));
    }
    /// <summary>
    /// Callback of the stage-result API. It resets the prepare window's explore mission, starts the
    /// row reveal, and sets and saves a feedback flag for stage 30700 the first time that stage is
    /// cleared.
    /// </summary>
    public void OnRewardResultAPIComplete()
    {
        if(m_vPrepareWindow != null)
            m_vPrepareWindow.ResetExploreMission();


        StartCoroutine(ResetAcquisitionITEM());

        if( TM_ResMGR.a_inst.a_iCurrentStageID == 30700 && TM_ResMGR.a_inst.a_iFeedbackStageClear3_7 != 1 )
        {
            TM_ResMGR.a_inst.a_iFeedbackStageClear3_7 = 1;
            TM_ResMGR.a_inst.SaveFeedbackRelation();
        }
    }

    /*  SuppressResult 화면 OnEnable  */
    public virtual void Enable(int iRepeatCount)
    {
        // Must be set before ResetSuppressResultWindow, because the reward loop and the row reveal
        // both read it.
        m_iRepeatCount = iRepeatCount;

        if(!gameObject.activeSelf)
            gameObject.SetActive(true);

        ResetSuppressResultWindow();
    }

    /*  Set SuppressResult Window    */
    protected virtual void ResetSuppressResultWindow()
    {
        // Re-reads the character and the stage, so each opening works on the currently selected
        // stage.
        m_vCHAR = a_vAccountCtrl.GetCharacterDB();
        m_vStageDB = m_vCHAR.GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);

        //모든 획득했던 아이템들 지우기
        List<Transform> vObjects = m_vGrid.GetChildList();
        // Destroys the rows of the previous opening before new ones are added.
        foreach(Transform _object in vObjects)
            TM_UIBase.a_vCurrentUI.DestroyUI(_object.gameObject);

        //스크롤뷰 리셋
        ResetScrollView();
        ResetSuppressButtons();

        //보상 지급 처리
        RewardResultToAPI();
        // Locks the controls after the API request has started; SuppressButtonsUnLock runs at the
        // end of ResetAcquisitionITEM.
        SuppressButtonsLock();
    }


    /// <summary>
    /// Reveals one row per run, in order, each waiting on AddAcquisitionITEM. A run without drops
    /// gets an empty list, so it still gets a row.
    /// </summary>
    private IEnumerator ResetAcquisitionITEM()
    {
        // Scrolling stays off until the grid holds three rows.
        m_vScrollView.enabled = false;

        //하루에 획득한 아이템 보여주기
        for(int i = 0; i < m_iRepeatCount; ++i)
        {
            yield return StartCoroutine(AddAcquisitionITEM(i, m_vCHAR.a_vStageITEMs.ContainsKey((byte)i) ? m_vCHAR.a_vStageITEMs[(byte)i] : new List<TM_ItemBase>()));

            if(m_vScrollView.enabled == false && m_vGrid.GetChildList().Count >= 3)
                m_vScrollView.enabled = true;

            // From the fourth row on, each new row shifts the panel by one row height; with 5 runs
            // this happens twice.
            if(m_vGrid.GetChildList().Count > 3)
                CalcRepositionITEM();
        }

        // Short pause after the last row, before the controls unlock and the shift control opens
        // with null.
        yield return new WaitForSeconds( 0.4f );

        SuppressButtonsUnLock();

        // 재화템 받았으니 쉬프트
        TM_ShiftItemMGR.a_inst.DoOpenShiftCtrl(null);
    }

    /// <summary>
    /// Waits 0.4 s, adds the row prefab under the grid and fills it from the per-run dictionaries
    /// keyed by iRepeatCount, with boost and event parts combined into one bonus figure. If the
    /// prefab or its TM_AcquisitionITEM component is missing, the coroutine stops early and
    /// UpdateResultInfo is not called for that run.
    /// </summary>
    private IEnumerator AddAcquisitionITEM(int iRepeatCount, List<TM_ItemBase> vITEMs)
    {
        yield return new WaitForSeconds(0.4f);

        //Acquisition ITEM 생성
        GameObject vUI = TM_UIBase.a_vCurrentUI.AddDynamicUI(m_strAcquisitionITEM, m_vGrid.transform);
        if(vUI == null) yield break;

        TM_AcquisitionITEM vCtrl = vUI.GetComponent<TM_AcquisitionITEM>();
        if(vCtrl == null) yield break;

        //Acquisition ITEM 내용 설정하기
        vCtrl.ResetITEM(iRepeatCount, (int)m_vCHAR.a_vStageEXPs[(byte)iRepeatCount], (int)m_vCHAR.a_vStageGOLDs[(byte)iRepeatCount]
            , (int)m_vCHAR.a_vStageBoostEXPs[(byte)iRepeatCount] + (int)m_vCHAR.a_vStageEventEXPs[(byte)iRepeatCount]
            , (int)m_vCHAR.a_vStageBoostGOLDs[(byte)iRepeatCount] + (int)m_vCHAR.a_vStageEventGOLDs[(byte)iRepeatCount]
            , vITEMs);


        // Asks the grid to lay out the new row.
        m_vGrid.repositionNow = true;

        //결과 정보 갱신하기 (Gold, Exp, ...)
        UpdateResultInfo(vITEMs, iRepeatCount);

        // 옆에 TopMenu 스텟 펄럭펄럭!
        TM_TopMenuCtrl vTopCtrl = TM_UIBase.a_vCurrentUI.a_vRootUI.GetComponentInChildren<TM_TopMenuCtrl>();
        if( vTopCtrl != null )
        {
            vTopCtrl.ResetTopValue();
        }
    }

    /*  Reset m_vSuppressionButtons  */
    private void ResetSuppressButtons()
    {
        // Visits each button index. GetSuppresionButton returns null for any slot the array lacks,
        // and those slots are skipped.
        for(E_SuppresionButtons eTYPE = E_SuppresionButtons.UseTicket_One; eTYPE < E_SuppresionButtons.count; ++eTYPE)
        {
            TM_SuppressionCtrl vCtrl = GetSuppresionButton(eTYPE);
            if(vCtrl == null) continue;

            // Gives each button the prepare window, this result window and the popup, so it can
            // start another sweep and reopen this window.
            vCtrl.ResetSuppression(m_vPrepareWindow, this, m_vPopupUI);
        }
    }

    /*  서스펜션 버튼 잠금       */
    private void SuppressButtonsLock()
    {
        // Disables the close and ticket colliders and dims them to half alpha, so nothing can be
        // pressed while rows are revealed; SuppressButtonsUnLock reverses each step.
        m_vCloseCollider.enabled = false;
        m_vTicketCollider.enabled = false;

        m_vCloseSprite.alpha = 0.5f;
        m_vTicketSprite.alpha = 0.5f;

        for(E_SuppresionButtons eTYPE = E_SuppresionButtons.UseTicket_One; eTYPE < E_SuppresionButtons.count; ++eTYPE)
        {
            TM_SuppressionCtrl vCtrl = GetSuppresionButton(eTYPE);
            if(vCtrl == null) continue;

            vCtrl.Lock();
        }
    }

    /*  서스펜션 버튼 잠금 해제  */
    private void SuppressButtonsUnLock()
    {
        m_vCloseCollider.enabled = true;
        m_vTicketCollider.enabled = true;

        m_vCloseSprite.alpha = 1.0f;
        m_vTicketSprite.alpha = 1.0f;

        for(E_SuppresionButtons eTYPE = E_SuppresionButtons.UseTicket_One; eTYPE < E_SuppresionButtons.count; ++eTYPE)
        {
            TM_SuppressionCtrl vCtrl = GetSuppresionButton(eTYPE);
            if(vCtrl == null) continue;

            vCtrl.UnLock();
        }
    }

    /*  스크롤뷰 재배치 */
    private void ResetScrollView()
    {
        // Lays the grid out at once after its children were destroyed.
        m_vGrid.repositionNow = true;
        m_vGrid.Reposition();
    }

    /*  결과창 위치 재조정  */
    private void CalcRepositionITEM()
    {
        //Scroll 결과 뷰의 영역을 Grid 만큼 늘린다.
        Vector2 vGAP = new Vector2(0f, m_fGAP);
        // Lowering the clip offset and raising the panel by the same row height keeps the visible
        // window in place while the rows inside shift up by one, bringing the newest row into
        // view.
        m_vViewPanel.clipOffset -= vGAP;

        //Scroll 결과 뷰의 위치를 Grid 만큼 밀어준다.
        Transform vTransform = m_vViewPanel.gameObject.transform;
        Vector3 vLocalPosition = new Vector3(0f, m_fGAP, 0f);
        vTransform.localPosition += vLocalPosition;
    }
    #endregion


    #region [■ Get / Set Functions ■]
    protected TM_SuppressionCtrl GetSuppresionButton(E_SuppresionButtons eTYPE)
    {
        // Returns null when the array is unset or shorter than the index, so callers must check.
        return (m_vSuppressionButtons != null && eTYPE < (E_SuppresionButtons)m_vSuppressionButtons.Length) ? m_vSuppressionButtons[(int)eTYPE] : null;
    }

    /*  Update ResultInfo   */
    protected void UpdateResultInfo(List<TM_ItemBase> vITEMs, int iIndex)
    {
        // Updates the summary for one revealed run. It adds this run's item grades to the counts,
        // shows and positions the labels for the stage's grade range, adds merit, and pulses the
        // top-grade label when that grade gained items.
        m_vResultGold.gameObject.SetActive(true);
        m_vResultExp.gameObject.SetActive(true);
        m_vResultMerit.gameObject.SetActive(true);


        //드롭되는 Grade 타입에 등급 라벨 보여주기
        int iDropMIN = m_vStageDB.a_vStageData.a_iDropGradeMIN;
        int iDropMAX = m_vStageDB.a_vStageData.a_iDropGradeMAX;
        for(int i = 0; i < m_iGradeCount.Length; ++i)
        {
            // Only grades within a_iDropGradeMIN to a_iDropGradeMAX are visible.
            if(iDropMIN <= i && iDropMAX >= i)
                m_vResultGradeLabel[i].gameObject.SetActive(true);
            else
                m_vResultGradeLabel[i].gameObject.SetActive(false);
        }

        //이전 MAX GRADE 개수 저장
        int iBeforeMaxCount = m_iGradeCount[iDropMAX];

        //획득한 아이템 개수 체크 후 등급 카운트
        for(int i = 0; i < vITEMs.Count; ++i)
            ++m_iGradeCount[(int)vITEMs[i].a_eGrade];

        //가능한 등급 라벨의 위치를 조정한다.
        int iIndex1 = 0;
        // Packs the visible labels into slots from the first: with min 2 and max 4, labels 2, 3
        // and 4 go to slot transforms 0, 1 and 2.
        for(int i = iDropMIN; i <= iDropMAX; ++i)
        {
            m_vResultGradeLabel[i].transform.localPosition = m_vResultGradeTransform[iIndex1].localPosition;
            ++iIndex1;
        }

        //등급별 결과 수치 텍스트 표기
        for(int i = 0; i < m_vResultGradeLabel.Length; ++i)
            ResetFormatKEY(m_vResultGradeLabel[i], m_strGradeFormat[i], m_iGradeCount[i]);

        // Displays the sum after this row and then stores it, so with a mission value of 10 the
        // label shows 10, then 20, then 30.
        ResetFormatKEY( m_vResultMerit, "text_key_format_result_merit", m_iCurrentMeritPoint + TM_GuildChartDataMgr.m_dicExpMethodDATA[ TM_GuildMethodType.mission ] );
        m_iCurrentMeritPoint += TM_GuildChartDataMgr.m_dicExpMethodDATA[ TM_GuildMethodType.mission ];
        
        //이전 MAX GRADE 개수 와 현재 MAX GRADE 가 다를 경우 (값이 추가되었다면) 트윈 플레이
        if(m_iGradeCount[iDropMAX] != iBeforeMaxCount)
        {
            // Restarts the scale tween from its beginning, so it plays again on every row that
            // adds a top-grade item.
            TweenScale vTween = m_vResultGradeLabel[iDropMAX].GetComponent<TweenScale>();
            if(vTween != null)
            {
                vTween.ResetToBeginning();
                vTween.PlayForward();
            }
        }
    }

    /*  Reset Result labels  */
    public void ResetResultLabel()
    {
        // Clears the summary for the next sweep. It hides the labels and zeroes the grade counts,
        // merit and gold and EXP targets, so Update stops counting. It restores the scroll
        // position and clip offset saved in Awake, then opens the mail preview.
        m_vResultGold.gameObject.SetActive(false);
        m_vResultExp.gameObject.SetActive(false);
        m_vResultMerit.gameObject.SetActive(false);

        //결과 수치 텍스트 표기 리셋
        ResetFormatKEY(m_vResultGold, "text_key_format_result_gold", 0);
        ResetFormatKEY(m_vResultExp, "text_key_format_result_exp", 0);
        ResetWealth(m_vResultMerit, 0);

        //등급별 결과 수치 텍스트 표기 2차 리셋
        for(int i = 0; i < m_iGradeCount.Length; i++)
            m_iGradeCount[i] = 0;

        for(int i = 0; i < m_vResultGradeLabel.Length; ++i)
        {
            ResetFormatKEY(m_vResultGradeLabel[i], m_strGradeFormat[i], 0);
            m_vResultGradeLabel[i].gameObject.SetActive(false);
        }

        //리스트 스크롤뷰 리셋
        m_vScrollView.transform.localPosition = m_vScrollPosition;
        m_vViewPanel.clipOffset = m_vPanelPosition;

        m_lTotalGold = 0;
        m_lTotalExp = 0;

        m_lCurrentGold = 0;
        m_lCurrentExp = 0;

        m_iCurrentMeritPoint = 0;

        TM_UIBase.a_vCurrentUI.OpenMailPreviewCTRL();
    }
    #endregion


    #region [■ Protected Properties ■]
    /// <summary>
    /// Reads the account control from the global chart manager on every access.
    /// </summary>
    protected TM_AccountCtrl a_vAccountCtrl
    {
        get { return TM_GlobalChartMGR.a_inst.a_vAccountCtrl; }
    }
    #endregion
}
