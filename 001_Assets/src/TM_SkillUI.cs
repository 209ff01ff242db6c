/*
 * Drives the skill screen. On wake it copies its serialized message box, label and icon into
 * static fields, so the static ShowMsgBox can reach them without an instance. On start it gives
 * every tab the top menu, marks the skill scene, selects the initial tab and saves the current
 * character's level into the class level cache. Results for skill update, equip, learn and stat-up
 * go only to the selected tab. A back press is handled in this order: tutorial, shop result, open
 * message box, mission, letterbox or archive popup, and only then a scene back.
 */
using UnityEngine;
[AddComponentMenu("")]
class TM_SkillUI : TM_UIBase
{
    protected TM_SkillTabCtrl m_vCurrentTab = null;

    [SerializeField]
    protected TM_SkillTabCtrl m_vInitalizeTab = null;              /// 초기 탭
    [SerializeField]
    protected TM_SkillTabCtrl[] m_vTabCtrls = null;                /// 탭 컨트롤러

    /// <summary>
    /// These statics are shared by all instances, so ShowMsgBox works only after an instance has
    /// woken with these fields set.
    /// </summary>
    static protected TM_GameObjCtrl m_vMsgBoxCtrl = null;
    [SerializeField]
    protected TM_GameObjCtrl m_vMsgBox = null;                  /// 오류 메세지 박스

    static protected UILabel m_vMSGCtrl = null;
    [SerializeField]
    protected UILabel m_vMSG = null;

    static protected UISprite m_vMsgIconCtrl = null;
    [SerializeField]
    protected UISprite m_vMsgIcon = null;
    
    [SerializeField]
    protected EventDelegate[] m_vSkillMsgDelegate = new EventDelegate[3];

    protected override void Awake()
    {	
        base.Awake();

        // A static is replaced only when this instance has the matching serialized reference, so
        // an empty slot keeps any value set earlier.
        if(m_vMsgBox)		
			m_vMsgBoxCtrl = m_vMsgBox;

        if(m_vMSG)
            m_vMSGCtrl = m_vMSG;

        if(m_vMsgIcon)
            m_vMsgIconCtrl = m_vMsgIcon;
    }

    protected override void Start()
    {
        base.Start();

        foreach (TM_SkillTabCtrl vTab in m_vTabCtrls)
            vTab.InitSkillData(m_vTopMenu);

        m_vTopMenu.SwitchCurrSceneMark(TM_CurrnetSceneMark.Skill);
        m_vTopMenu.SwitchShortCutButton(TM_CurrnetSceneMark.Skill);        
        ResetTab();

        /// 온라인 이라는 전제하에 능력치 결과값을 갱신하기 위해 일단 강제로 갱신
        TM_ResMGR.a_inst.a_iClassLevel[(int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex] = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_iLevel;
        // The level was just written at the index of the current account slot, and this saves it
        // before the new-skill flag is cleared.
        TM_ResMGR.a_inst.SaveClassLevel();
        TM_UIBase.m_bNewSkillCheck = false;

        //미션 튜토리얼 구현
        TM_TutorialMGR.a_inst.StartTutorial();
        
    }

    /// 뒤로가기
    protected override void OnTouchBackButton()
    {
        if (Input.GetButtonDown("Back") && m_vBackLoader != null)
        {
            if (TM_TutorialMGR.a_inst.a_vTutorialCTRL != null)
            {
                TM_TutorialMGR.a_inst.DenyBackButton();
                return;
            }

            if (m_vShopResultCtrl != null)
            {
                m_vShopResultCtrl.CheckShowPopup();
                return;
            }

            //팝업 창인지 체크... 팝업창이면 메세지 박스 체크
            if (m_vPopupUIs.transform.childCount > 0)//팝업 창
            {
                // Only the first message box found is destroyed, and it is treated as a failed
                // skill update, so the current tab receives that failure.
                for (int i = 0; i < m_vPopupUIs.transform.childCount; i++)//팝업들 검색
                {
                    TM_MessageBoxCtrl vMessage = m_vPopupUIs.transform.GetChild(i).GetComponent<TM_MessageBoxCtrl>();
                    if (vMessage != null)//메세지 박스이면
                    {
                        // 스킬창 메세지 박스는 팝업으로 사용 X (팝업) - 대부분 통신실패
                        DestroyUI(vMessage.gameObject);
                        OnAPI_SKILL_UPDATE_FAILED();
                        return;
                    }
                }

                // One press closes only one of these, in the order mission, letterbox, archive. If
                // popup children exist but none is a message box or one of these, the press does
                // nothing.
                if (m_vMissionCTRL != null || m_vLetterBoxCTRL != null || m_vArchiveCTRL != null)
                {
                    if (m_vMissionCTRL)
                    {
                        OnCloseAttendPopup();
                    }
                    else if (m_vLetterBoxCTRL)
                    {
                        m_vLetterBoxCTRL.CloseLetterbox();
                    }
                    else if (m_vArchiveCTRL)
                    {
                        OnCloseArchive();
                    }
                    
                    return;
                }
            }
            else {   
                    // This is reached only when the popup layer has no children.
                    m_vBackLoader.GoBACK();
            }
        }
    }
    
    /// 탭 초기화
    private void ResetTab()
    {
        if (m_vTabCtrls == null)
            return;

        // Clearing the current tab first stops OnTabSelect's same-tab check from skipping the
        // initial tab.
        m_vCurrentTab = null;
        OnTabSelect(m_vInitalizeTab);

        foreach (TM_SkillTabCtrl vTab in m_vTabCtrls )
            vTab.UpdateTotalLearning();
    }

    /// 탭 선택
    public virtual void OnTabSelect(TM_SkillTabCtrl vSelectTab)
    {
        if (vSelectTab == null)
            return;

        // Selecting the tab that is already active returns early, so its components are not reset.
        if (m_vCurrentTab == vSelectTab)
            return;

        // Every tab is turned off, and only the match is turned back on and reset. If vSelectTab
        // is not in the array, all tabs end inactive and the current tab stays unchanged.
        foreach (TM_SkillTabCtrl vTab in m_vTabCtrls)
        {
            vTab.a_TabActive = false;
            if(vTab == vSelectTab)
            {
                vTab.a_TabActive = true;                
                vTab.ResetComponent();
                m_vCurrentTab = vSelectTab;                
            }
        }
    }

    public void SaveSkillInformation()
    {
        TM_GlobalChartMGR.a_inst.a_vAccountCtrl.SaveToLocal();
		
    }

    public static void Gotoshop(TM_SceneLoader vLoader)
    {
        if (vLoader != null)
        {
            vLoader.LoadScene();   
        }
        
    }

    public static void ShowMsgBox(string strKey, int iIconTyp = 0)
    {
        m_vMsgBoxCtrl.Enable();
		m_vMSGCtrl.text = Localization.Get(strKey);
        // An icon type of 0 sets the gold icon and 1 sets the odin icon. Any other value keeps the
        // previous sprite.
        if (iIconTyp == 0)
        {
            m_vMsgIconCtrl.spriteName = "icon_gold";
        }
        else if (iIconTyp == 1)
        {
            m_vMsgIconCtrl.spriteName = "icon_odin";
        }
    }

    public void OnAPI_SKILL_UPDATE_FAILED()
    {
        // With no tab selected, the result is dropped.
        if(m_vCurrentTab)
            m_vCurrentTab.OnAPI_SKILL_UPDATE_FAILED();
    }

    public void OnAPI_SKILL_EQUIP_COMPLETE()
    {
        if(m_vCurrentTab)
            m_vCurrentTab.OnAPI_SKILL_EQUIP_COMPLETE();
    }

    public void OnAPI_SKILL_LEARN_COMPLETE()
    {
        if(m_vCurrentTab)
            m_vCurrentTab.OnAPI_SKILL_LEARN_COMPLETE();
    }

    public void OnAPI_SKILL_STATUP_COMPLETE()
    {
        if(m_vCurrentTab)
            m_vCurrentTab.OnAPI_SKILL_STATUP_COMPLETE();
    }

    public void OnActiveSkillMessage()
    {
        TM_MessageCtrl vMsgCtrl = CheckMsgCtrl();
        // Nothing is shown when CheckMsgCtrl returns no controller.
        if (vMsgCtrl)
        {
            vMsgCtrl.InitMessage(3);
        }
    }

    public void OnLinkedSkillMessage()
    {
        TM_MessageCtrl vMsgCtrl = CheckMsgCtrl();
        if (vMsgCtrl)
        {
            vMsgCtrl.InitMessage(4);
        }
    }

    public void OnPassiveSkillMessage()
    {
        TM_MessageCtrl vMsgCtrl = CheckMsgCtrl();
        if (vMsgCtrl)
        {
            vMsgCtrl.InitMessage(5);
        }
    }

    void BuyOdin()
    {
        // The odin shop opens only when a top menu is set.
        if (m_vTopMenu)
        {   
			m_vTopMenu.OnOpenShopOdin();
        }
    }

    // 상단 탭 숨기기
    public void HideMenu(bool bActive)
    {
        // The flag means hide. HideMenu(true) turns off every hidden-menu object, plus the mission
        // and letterbox popups if present, and HideMenu(false) turns them back on.
        if (m_vHideMenu.Length > 0)
        {
            for (int i = 0; i < m_vHideMenu.Length; i++)
            {
                m_vHideMenu[i].SetActive(!bActive);
            }
        }
		if (m_vMissionCTRL != null)
		{
			m_vMissionCTRL.gameObject.SetActive(!bActive);
		}

        if (m_vLetterBoxCTRL != null)
        {
            m_vLetterBoxCTRL.gameObject.SetActive(!bActive);
        }
    }
}
