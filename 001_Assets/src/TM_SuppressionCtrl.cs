/*
 * Drives one sweep button. ResetSuppression, called by the result window, binds the button to the
 * prepare window, the result window and a popup, and enables it only when the current stage is
 * marked Perfect. StartSuppression checks ticket points and stage state, resets the stage and
 * calls the stage-start API. Its callback OnAPIComplete opens the result window with
 * m_lUseTicketQuantity as the run count. Lock and UnLock let the result window block the button
 * while rows are revealed.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Suppression Ctrl")]
public class TM_SuppressionCtrl : TM_Component
{
    #region [■ Protected Member Variables ■]
    protected TM_SuppressResultCtrl m_vSuppressResultCTRL = null;
    protected TM_StagePrepareCtrl m_vPrepareWindowCTRL = null;

    protected TM_CharacterDB m_vCHAR = null;
    protected TM_StageDB m_vStageDB = null;
    protected GameObject m_vPopupUI = null;
    #endregion

    #region [■ Protected Member Variables : Inspector ■]
    [SerializeField]
    protected long m_lUseTicketQuantity = 0;
    [SerializeField]
    protected UISprite m_vSprite = null;
    [SerializeField]
    protected BoxCollider2D m_vCollider = null;
    [SerializeField]
    protected UILabel m_vTEXT = null;
    [SerializeField]
    protected GameObject m_vLockSuppression = null;
    [SerializeField]
    protected GameObject m_vOutline = null;
    #endregion


    #region [■ Suppression Control Functions ■] 
    /*  서스펜션 리셋, 수행 가능 여부 필요 가격 등의 텍스트 정보 표기  */
    public void ResetSuppression(TM_StagePrepareCtrl vPrepareWindowCTRL, TM_SuppressResultCtrl vSuppressResultCTRL, GameObject vPopupUI)
    {
        m_vPrepareWindowCTRL = vPrepareWindowCTRL;
        m_vSuppressResultCTRL = vSuppressResultCTRL;
        m_vPopupUI = vPopupUI;

        m_vCHAR = a_vAccountCtrl.GetCharacterDB();
        m_vStageDB = m_vCHAR.GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);

        if(m_vTEXT)
        {
            m_vTEXT.text = "x " + m_lUseTicketQuantity.ToString();
            // Every part follows one rule: a Perfect result shows the count text and outline, sets
            // full alpha, enables the collider and hides the lock overlay; any other result does
            // the opposite.
            m_vTEXT.gameObject.SetActive((m_vStageDB.a_eResult == TM_StageResult.Perfect) ? true : false);
        }
        m_vSprite.alpha = (m_vStageDB.a_eResult == TM_StageResult.Perfect) ? 1.0f : 0.5f;
        m_vCollider.enabled = (m_vStageDB.a_eResult == TM_StageResult.Perfect) ? true : false;

        if(m_vLockSuppression)
            m_vLockSuppression.SetActive((m_vStageDB.a_eResult == TM_StageResult.Perfect) ? false : true);
        if(m_vOutline)
            m_vOutline.SetActive((m_vStageDB.a_eResult == TM_StageResult.Perfect) ? true : false);
    }

    /*  실제 서스펜션 시작 시키는 함수  */
    protected virtual void StartSuppression()
    {
        // Stops when points are below the ticket cost; a cost of 10 with 9 points does nothing.
        if( m_lUseTicketQuantity > a_vAccountCtrl.a_iBoostSUPPRESSIONPoint )
        {
            return;
        }

        // Also refuses a missing stage or any result ordered after Perfect in the enum.
        if(m_vStageDB == null || m_vStageDB.a_eResult > TM_StageResult.Perfect) return;
        if(m_vSuppressResultCTRL == null) return;                                       //창을 받아오지 못함

        // The stage is reset before the API call. The three boost flags come from the prepare
        // window, which must be set here.
        m_vCHAR.ResetSTAGE(TM_ResMGR.a_inst.a_iCurrentStageID);      

        StartCoroutine(a_vAccountCtrl.DoAPI_STAGE_START(TM_ResMGR.a_inst.a_iCurrentStageID, m_vPrepareWindowCTRL.GetBoostItem(TM_StagePrepareCtrl.E_BoostItem.Gold).a_isUse
                                                    , m_vPrepareWindowCTRL.GetBoostItem(TM_StagePrepareCtrl.E_BoostItem.Exp).a_isUse
                                                    , m_vPrepareWindowCTRL.GetBoostItem(TM_StagePrepareCtrl.E_BoostItem.Item).a_isUse
                                                    , (int)m_lUseTicketQuantity, 0, 0, 0, false, CreateEventDelegate(this, "OnAPIComplete")));
    }

    public void OnAPIComplete()
    {
        // The ticket quantity becomes the result window's run count.
        m_vSuppressResultCTRL.Enable((int)m_lUseTicketQuantity);            //서스펜션 결과창 데이터 리셋

        //현재 준비창 재화 정보 업데이트
        if(m_vPrepareWindowCTRL != null)
        {
            m_vPrepareWindowCTRL.UpdateResource();
            m_vPrepareWindowCTRL.ResetLabels();
        }
    }

    /*  서스펜션 락  */
    public virtual void Lock()
    {
        // Only the alpha and the collider change; the text, outline and lock overlay keep what
        // ResetSuppression set.
        m_vSprite.alpha = 0.5f;
        m_vCollider.enabled = false;
    }

    /*  서스펜션 락 해제    */
    public virtual void UnLock()
    {
        m_vSprite.alpha = 1.0f;
        m_vCollider.enabled = true;
    }
    #endregion


    #region [■ Protected Properties ■]
    protected TM_AccountCtrl a_vAccountCtrl
    {
        get { return TM_GlobalChartMGR.a_inst.a_vAccountCtrl; }
    }
    #endregion
}
