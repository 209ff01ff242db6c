/*
 * Drives a confirmation popup for a gold-transfer mail. ResetCTRL stores the mail, its list row,
 * the letter box controller and an exit callback, reads the player's odin balance, and fills the
 * sender, quantity and fee labels. TryReceipt and TryReturn each open a yes/no message box whose
 * yes button calls OnReceipt or OnReturn, and those start account API coroutines whose completion
 * calls OnClosePopupUI. OnClosePopupUI destroys this popup and the list row, then fires the exit
 * callback. ResetCTRL must run first, because every later step reads the mail and the odin balance
 * it stores.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Recevie Item To Player Confirm Ctrl")]
public class TM_RecevieItemToPlayerConfirmCtrl : TM_SimpleComp
{
    /// <summary>
    /// Values index m_vLabel, so the inspector array must hold the sender, quantity and fee labels
    /// in this order.
    /// </summary>
    protected enum TM_ConfirmLabel
    {
        Sender,
        Quantity,
        Fee
    }

    //popupUI
    protected GameObject m_vRequestMsgUI = null;

    [SerializeField]
    protected UILabel[] m_vLabel = null;
    [SerializeField]
    protected GameObject m_vReturnButton = null;

    /// <summary>
    /// Odin balance read once in ResetCTRL; OnReceipt compares the fee against this stored value,
    /// not against a fresh read.
    /// </summary>
    protected long          m_iHaveOdin = 0;
    /// <summary>
    /// Fired when the popup closes. Its first parameter is overwritten with the mail GUID, or with
    /// 0 when there is no mail, so the delegate must be built with at least one parameter.
    /// </summary>
    protected EventDelegate m_vExitDelegate = null;

    protected TM_Mail                m_vMail = null;
    protected TM_LetterBoxListItemCtrl m_vITEM = null;
    protected TM_LetterBoxCtrl       m_vMailCtrl = null;

    public void ResetCTRL(EventDelegate vExitDelegate, TM_Mail vMail, TM_LetterBoxListItemCtrl vITEM, TM_LetterBoxCtrl vMailCtrl)
    {
        m_vMailCtrl = vMailCtrl;

        m_vMail    = vMail;
        m_vITEM     = vITEM;
        m_vExitDelegate = vExitDelegate;

        //오딘
        m_iHaveOdin = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources( TM_ResourceType.odin );

        //texts
        if (null == vMail)
        {
            // With no mail, the popup closes itself at once and reports 0 to the exit callback.
            // ResetInformation then returns early because m_vMail is null.
            TM_UIBase.a_vCurrentUI.DestroyUI(gameObject);

            m_vExitDelegate.parameters[0] = new EventDelegate.Parameter( 0 );
            ExecDelegate( m_vExitDelegate );
        }

        ResetInformation();
    }

    private void ResetInformation()
    {
        if (null == m_vMail)
            return;

        //보낸 주인 닉네임
        ResetFormatKEY(m_vLabel[(int)TM_ConfirmLabel.Sender], "text_key_ui_format_val", m_vMail.a_strSendNickname);
        //수량
        ResetFormatKEY(m_vLabel[(int)TM_ConfirmLabel.Quantity], "text_key_ui_format_wealth", m_vMail.a_iCount);

        // Only fee-collect mail shows a fee. Integer division floors the count to whole SG_Min
        // units before multiplying: count 250, SG_Min 100 and SG_Fee 5 give 250/100=2, then
        // 2*5=10.
        if (TM_MailType.Exchange_FeeCollect == m_vMail.a_eMailType)
        {
            //수수료
            int iFee = m_vMail.a_iCount / (int)TM_FormulaData.GetSendGoldValue(TM_SendGoldParamType.SG_Min) * (int)TM_FormulaData.GetSendGoldValue(TM_SendGoldParamType.SG_Fee);
            ResetFormatKEY(m_vLabel[(int)TM_ConfirmLabel.Fee], "text_key_ui_format_wealth", iFee );
        }
        else
        {
            //수수료
            ResetFormatKEY(m_vLabel[(int)TM_ConfirmLabel.Fee], "text_key_ui_format_wealth", 0 );
        }
    }

    public void TryReceipt()
    {
        if (null == m_vMail)
            return;

        // For mail types other than the two exchange kinds the message stays empty, but the box
        // still opens.
        string Buffer = string.Empty;
        switch (m_vMail.a_eMailType)
        {
            case TM_MailType.Exchange_FeeCollect:
                int iFee = m_vMail.a_iCount / (int)TM_FormulaData.GetSendGoldValue(TM_SendGoldParamType.SG_Min) * (int)TM_FormulaData.GetSendGoldValue(TM_SendGoldParamType.SG_Fee);
                Buffer = string.Format(Localization.Get("text_key_ui_send_gold_msg_06"), m_vMail.a_strSendNickname, m_vMail.a_iCount, iFee);
                break;

            case TM_MailType.Exchange_FeePayment:
                Buffer = string.Format(Localization.Get("text_key_ui_send_gold_msg_05"), m_vMail.a_strSendNickname, m_vMail.a_iCount);
                break;
        }

        m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Buffer,
            new[] { "text_key_ui_yes", "text_key_ui_no" },
            new[] { new[] { CreateEventDelegate(this, "OnReceipt") }, null });  //보상받기
    }

    private void OnReceipt()
    {
        int iFee = m_vMail.a_iCount / (int)TM_FormulaData.GetSendGoldValue(TM_SendGoldParamType.SG_Min) * (int)TM_FormulaData.GetSendGoldValue(TM_SendGoldParamType.SG_Fee);
        // The fee is computed for every mail type but only blocks fee-collect mail. When it
        // exceeds the stored odin balance, the player is offered the odin shop instead of the
        // reward.
        if (TM_MailType.Exchange_FeeCollect == m_vMail.a_eMailType && iFee > m_iHaveOdin)
        {
            //메시지를 OK, 취소버튼으로 변경
            //오딘 상점 오픈
            m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_odin_shortage"),
                new[] { "text_key_ui_ok", "text_key_ui_cancel" },
                new[] { new[] { CreateEventDelegate(TM_UIBase.a_vCurrentUI, "OpenShopOdin") }, null });   //오딘 상점 열기
        }
        else
        {
            // The shared selection list is cleared so the reward request covers only this one
            // mail.
            TM_MailMGR.a_inst.a_lSelectedGUIDs.Clear();

            if (m_vMail != null && null != m_vMailCtrl)
            {
                TM_MailMGR.a_inst.a_lSelectedGUIDs.Add(m_vMail.a_lGUID);
                StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MAIL_GETREWARD(m_vMailCtrl, CreateEventDelegate(this, "OnClosePopupUI", m_vITEM)));
            }
        }
    }


    public void TryReturn()
    {
        m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_send_gold_msg_07"),
            new[] { "text_key_ui_yes", "text_key_ui_no" },
            new[] { new[] { CreateEventDelegate(this, "OnReturn") }, null });
    }

    private void OnReturn()
    {
        // For any mail type other than the two exchange kinds, the default branch returns without
        // sending anything.
        TM_MailType Returntype = TM_MailType.Exchange_Return_FeePayment;
        switch (m_vMail.a_eMailType)
        {
            case TM_MailType.Exchange_FeeCollect:
                Returntype = TM_MailType.Exchange_Return_FeeCollect;
                break;

            case TM_MailType.Exchange_FeePayment:
                Returntype = TM_MailType.Exchange_Return_FeePayment; 
                break;

            default:
                return;
        }

        StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SEND_GOLD(Returntype, Localization.Get("text_key_ui_send_gold_return_msg"),
            m_vMail.a_lSendAccountNo, string.Empty, string.Empty, 1, 0,
            m_vMail.a_iCount, m_vMail.a_lGUID, CreateEventDelegate(this, "OnClosePopupUI", m_vITEM)));
    }

    public void TryCancel()
    {
        // Unity's overloaded equality treats a destroyed message box as null, so a box already
        // closed elsewhere leads to a new cancel prompt rather than a second destroy.
        if (null == m_vRequestMsgUI)
        {
            m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_trade_cancel"),
                new[] { "text_key_ui_yes", "text_key_ui_no" },
                new[] { new[] { CreateEventDelegate(this, "OnClosePopupUI")}, null });
        }
        else if (m_vRequestMsgUI)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(m_vRequestMsgUI);
            m_vRequestMsgUI = null;
        }
    }

    private void OnClosePopupUI( TM_LetterBoxListItemCtrl vITEM )
    {
        TM_UIBase.a_vCurrentUI.DestroyUI(gameObject);

        // When no list row is passed, the exit callback keeps whatever first parameter it already
        // held.
        if (null != vITEM)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vITEM.gameObject);

            m_vExitDelegate.parameters[0] = new EventDelegate.Parameter( vITEM.a_vMail.a_lGUID );
        }

        ExecDelegate( m_vExitDelegate );
    }
}
