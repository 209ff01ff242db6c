/*
 * Popup that shows the time left on a gold debuff and offers to remove it for a price in the odin
 * resource. Start sets the panel depth for the current screen and reads the price from the shop
 * once. Update reformats the countdown every frame from a value set from outside through
 * a_fDebuffRemainTime. The delete button checks the balance, then starts a request that releases
 * the debuff and closes the popup when it completes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*
 * @class TM_GoldDebuffCtrl
 * @brief 사례금 디버프 동의 스크립트
 */
[AddComponentMenu("TMComponent/Gold Debuff Ctrl")]
public class TM_GoldDebuffCtrl : TM_Component
{
    [SerializeField] protected UIPanel              m_vPanel            = null;
    [SerializeField] protected UILabel              m_vTimeLabel        = null;
    [SerializeField] protected GameObject           m_vAskScreen        = null;
    [SerializeField] protected UILabel              m_vAskTimeLabel     = null;    
    [SerializeField] protected UILabel              m_vCostLabel        = null;
    [SerializeField] protected UILabel              m_vExplainLabel     = null;    

    /// <summary>
    /// Nothing here decrements this, so the timer text shows whatever value was last assigned.
    /// </summary>
    protected float m_fDebuffRemainTime;

    /// <summary>
    /// Stays -1 when the shop has no penalty item, and then the delete handler returns without
    /// doing anything.
    /// </summary>
    protected int m_iCost       = -1;

    public float a_fDebuffRemainTime
    {
        set { m_fDebuffRemainTime = value; }
    }

    protected override void Start()
    {
        base.Start();
        if(TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_PlayUI))
        {
            m_vPanel.depth      = 102;
        }
        if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_SquareUI))
        {
            m_vPanel.depth      = 39;
        }
        ResetInfo();
    }

    protected override void Update()
    {
        base.Update();
        UpdateTimer();
    }

    protected void UpdateTimer()
    {
        TimeSpan vTimeSpan  = TimeSpan.FromSeconds(m_fDebuffRemainTime);
        // Minutes and Seconds are components of the span, so hours are left out: 3725 seconds
        // shows as 2 and 5.
        ResetFormatKEY(m_vTimeLabel, "text_key_ui_format_limit_time", new object[] { vTimeSpan.Minutes, vTimeSpan.Seconds });
        if (m_vAskScreen.activeSelf)
            m_vAskTimeLabel.text    = m_vTimeLabel.text;
    }
    protected void ResetInfo()
    {
        List<TM_ShopBase> vShopList = new List<TM_ShopBase>();
        if (TM_ShopMGR.a_inst.a_dicShop.ContainsKey(TM_ShopTabType.archive_mail))
        {
            vShopList = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.archive_mail];
            for (int i = 0; i < vShopList.Count; i++)
            {
                // The first penalty item in the archive_mail tab sets the price.
                if (vShopList[i].a_vShopData.a_eGoodsType == TM_ShopGoodsType.penalty)
                {
                    m_iCost     = vShopList[i].a_vShopData.a_iPriceValue;
                    break;
                }
            }
        }
        // The reduction rate is negated for display.
        ResetFormatKEY(m_vExplainLabel, "text_key_ui_format_debuff_gold", new object[] { -TM_FormulaData.GetAfterEffectDebuffValue(TM_AfterEffectDebuffParamType.AED_ReductionRate) });
        ResetFormatKEY(m_vCostLabel, "text_key_ui_format_val", new object[] { m_iCost });
    }
    /*
     * 벌점 삭제버튼 눌림
     */ 
    public void OnClickDeletePenaltyButton()
    {
        if (m_iCost < 0)
            return;

        // The price is compared with the current odin balance before any request is sent.
        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.odin) < m_iCost)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(
                TM_MBType.OneButton
              , Localization.Get("text_key_error_odin_shortage")
              , new string[] { "text_key_ui_ok" }
              , null
              , true
            );
            return;
        }
        // The completion callback is bound by method name, so renaming DoPopupClose would stop the
        // popup from closing after the request.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SAVE_BUFF(
            TM_BuffState.Release
          , TM_BuffType.SubjugateGoldDown
          , m_iCost
          , CreateEventDelegate(this, "DoPopupClose")
        ));
    }
    private void DoPopupClose()
    {
        TM_UIBase.a_vCurrentUI.DestroyUI(gameObject);
    }
}
