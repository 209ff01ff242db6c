/*
 * Shows the pending-update notice and, when its countdown ends, leaves the current screen for the
 * start scene. ResetAutoUpdateMsg picks a message and timer from the current UI's auto-update
 * type; Update then counts the timer down and refreshes the text each frame. At zero, the play
 * screen first submits the stage result and returns through a callback, while the listed menu
 * screens return directly. Returning stops the widget, closes all network sessions, clears the
 * chat log and loads the start scene.
 */
using UnityEngine;

// 업데이트 직전 메세지를 표시와 해당 스테이지 강제 종료 후 업데이트 진행 시키는 메세지  

[AddComponentMenu("TMComponent/AutoUpdate Msg Ctrl")]
public class TM_AutoUpdateMsgCtrl : TM_Component
{
    [SerializeField]
    protected   UILabel     m_vMsg          = null;

    protected   int         m_iIndex        = 0;
    protected   float       m_fTimer        = 0.0f;
    protected   bool        m_bUseTimer     = false;

    /// <summary>
    /// Index 0 of m_strMsgKEYs with no timer: the message waits until the stage is finished.
    /// </summary>
    protected   const       int m_UntilTheEndOfStage    = 0;                // 메세지 : 해당 스테이지 완수후...
    protected   const       int m_UntilTheEndOf5Sec     = 5;                // 메세지 : 5초후 강제...

    protected   string[] m_strMsgKEYs = new string[] 
    {
        "text_key_auto_update_01",
        "text_key_auto_update_02"
    };

#region UNITY

    protected override void Update()
    {
        base.Update();

        // Runs only while time remains, so once the timer is clamped to zero the timeout handling
        // happens once.
        if (m_fTimer > 0.0f && m_bUseTimer)
        {
            m_fTimer -= TM_TimeMGR.a_inst.a_fDelta;

            UpdateTimer();
        }
    }

#endregion // UNITY

#region FUNCTION

    public void ResetAutoUpdateMsg()
    {
        if (null == TM_UIBase.a_vCurrentUI) { return; }

        // Completion mode shows message 0 with no countdown; the forced and general modes show
        // message 1 with a 5 second countdown.
        switch (TM_UIBase.a_vCurrentUI.a_eAutoUpdate)
        {
            case TM_AutoUpdateMsgType.After_Completion_Progress:
                InitMsg(m_UntilTheEndOfStage, 0.0f);
                break;

            case TM_AutoUpdateMsgType.After_5Sec_ForcedProgress:
            case TM_AutoUpdateMsgType.General:
                InitMsg(1, 5.0f);
                break;
        }
    }

    private void InitMsg(int iMsgIndex, float fTime)
    {
        m_iIndex = iMsgIndex;
        m_fTimer = fTime;
        // A zero time disables the countdown, so the message stays static.
        m_bUseTimer = fTime == 0.0f ? false : true;

        ResetFormatKEY(m_vMsg, m_strMsgKEYs[m_iIndex], new object[] { m_fTimer });
    }

    private void UpdateTimer()
    {
        if (m_fTimer <= 0.0f) { m_fTimer = 0.0f; }
        // The shown number is the remaining time truncated after adding one, e.g. 4.3 shows 5, 0.2
        // shows 1, and the final zero frame also shows 1.
        ResetFormatKEY(m_vMsg, m_strMsgKEYs[m_iIndex], new object[] { (int)(m_fTimer+1) });

        if (m_fTimer == 0.0f) { TimeOffSafeUpdate(); }
    }

    private void TimeOffSafeUpdate()
    {
        // Exact type checks, so subclasses of these UIs do not match; UIs not listed get no
        // action.
        if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_PlayUI))
        {
            TM_PlayUI _vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
            if(null == _vPlayUI)
            {
                return;
            }

            // Sends the current stage, the game timer plus one truncated, and the unsaved exp and
            // gold, with GotoStartUI as the completion callback.
            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_RESULT_MISSION(
                TM_ResMGR.a_inst.a_iCurrentStageID, (int)(_vPlayUI.a_vGamePanel.a_fTimer + 1),
                _vPlayUI.a_vGamePanel.GetNotSavedExp(),
                _vPlayUI.a_vGamePanel.GetNotSavedGold(),
                CreateEventDelegate(this, "GotoStartUI", new object[0]) ));
        }
        else if( TM_UIBase.a_vCurrentUI.GetType() == typeof( TM_SquareUI )
            || TM_UIBase.a_vCurrentUI.GetType() == typeof( TM_InventoryUI )
            || TM_UIBase.a_vCurrentUI.GetType() == typeof( TM_SkillUI )
            || TM_UIBase.a_vCurrentUI.GetType() == typeof( TM_ItemAtlasUI )
            || TM_UIBase.a_vCurrentUI.GetType() == typeof( TM_StageUI )
            || TM_UIBase.a_vCurrentUI.GetType() == typeof( TM_CharacterUI ) 
            || TM_UIBase.a_vCurrentUI.GetType() == typeof( TM_ShopUI )
            || TM_UIBase.a_vCurrentUI.GetType() == typeof( TM_GuildUI ) )
        {
            GotoStartUI();
        }
    }

    private void NetworkSessionShutdown()
    {
        TM_ResMGR.a_inst.a_vNetworkCtrl.CloseAllSession();
        TM_ChattingMGR.a_inst.a_vChatLog.Clear();
    }

    private void CafeWidgetClose()
    {
        GLink.sharedInstance().stopWidget();
    }

    /// <summary>
    /// The widget is stopped and sessions closed before the start scene is loaded through the load
    /// scene.
    /// </summary>
    private void GotoStartUI()
    {
        CafeWidgetClose();
        NetworkSessionShutdown();
        TM_ResMGR.a_inst.LoadScene("ui_scene_start", "ui_scene_load", null, Vector3.zero, Vector3.zero);
    }

#endregion // FUNCTION
}
