/*
 * Shows a guild's notice board one page at a time, and lets members post and remove notices.
 * Paging uses sequence-number cursors. m_vPage is a stack of pages, and the newest page is
 * requested with int.MaxValue. Each list response clears the table, resets scrolling and rebuilds
 * the items in the UpdateLIST coroutine. Posting or deleting a notice collapses the stack back to
 * a single newest page. The save response is then drawn through DoResponseEntry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[AddComponentMenu("")]
public class TM_GuildNoticeInnerFrame : TM_GuildViewInnerFrameBase
{
    /// <summary>
    /// One stack entry. m_iPrevNo is the number this page was requested with, so going back to this
    /// page re-requests it. m_iNextNo is filled in by UpdateLIST and is the cursor sent for the
    /// page after.
    /// </summary>
    protected class TM_GuildNoticePage
    {
        public int m_iPrevNo;
        public int m_iNextNo;

        public TM_GuildNoticePage(int iSeqNo) { m_iPrevNo = iSeqNo; }
    }

    protected int                                           m_iCurrentPageNo;
    protected List<TM_GuildNoticePage>                      m_vPage = new List<TM_GuildNoticePage>();

    [SerializeField]
    protected UIScrollView                                  m_vNoticeScrollView                 = null;

    [SerializeField]
    protected UIPanel                                       m_vNoticePanel                      = null;

    [SerializeField]
    protected UITable                                       m_vNoticeTable                      = null;

    [SerializeField]
    protected UISprite                                      m_vEntryTypeCheckBox                = null;

    [SerializeField]
    protected BoxCollider2D                                 m_vEntryCollider                    = null;

    [SerializeField]
    protected UIInput                                       m_vTitleInput                       = null;

    [SerializeField]
    protected UIInput                                       m_vBodyInput                        = null;

    protected TM_GuildNoticeType                            m_eNoticeType                       = TM_GuildNoticeType.Normal;


    public override void ResetInnerFrame(TM_GuildBaseView vParentView)
    {
        base.ResetInnerFrame(vParentView);

        if (null == m_vParentView || null == a_vGUILD)
            return;

        m_vPage.Clear();
        // int.MaxValue asks for the newest notices. OnResponseNoticeList treats it as the first
        // page and shows no last-page message for it.
        m_iCurrentPageNo                    = int.MaxValue;

        RequestNoticeList(m_iCurrentPageNo);
        // UpdateLIST writes the next-page cursor into the top stack entry, so an entry must be on
        // the stack when the notices are drawn.
        m_vPage.Add(new TM_GuildNoticePage(m_iCurrentPageNo));
    }

    public override void EndInnerFrame()
    {
        base.EndInnerFrame();

        // Leaving the frame destroys all notice items and scrolls back to the top.
        OnNoticeListClear();
        DoResetListPosition();
    }

    private void RequestNoticeList(int iRequestNo)
    {
        // The requested number is given to CreateEventDelegate together with the callback name,
        // and OnResponseNoticeList takes it as iSeqNo.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_GUILD_NOTICE(
            iRequestNo, CreateEventDelegate(this, "OnResponseNoticeList", iRequestNo)));
    }

    private void OnResponseNoticeList(int iSeqNo, TM_GuildNotice[] vNOTICEs)
    {
        m_iCurrentPageNo        = iSeqNo;
        // A null list means the requested page is empty. The entry pushed by DoTryNextPage is
        // popped, but the first entry is always kept. The items already on screen stay, and the
        // last-page message is shown unless the first page was requested.
        if(null == vNOTICEs)
        {
            if(1 < m_vPage.Count)
                m_vPage.Remove(m_vPage[m_vPage.Count - 1]);

            if(int.MaxValue != iSeqNo)
                TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_last_page"), new string[] { "text_key_ui_ok" }, null, true);
            return;
        }

        DoResponseEntry(vNOTICEs);
    }

    private void DoResponseEntry(TM_GuildNotice[] vNOTICEs)
    {
        OnNoticeListClear();
        DoResetListPosition();

        if (null == vNOTICEs)
            return;

        StartCoroutine(UpdateLIST(vNOTICEs));
    }

    private IEnumerator UpdateLIST(TM_GuildNotice[] vNOTICEs)
    {
        yield return new WaitForEndOfFrame();

        // The top entry is the page being drawn. Its m_iNextNo is overwritten by each Normal
        // notice in turn. Example: Normal notices 58, 55 and 50 leave m_iNextNo at 50, which
        // DoTryNextPage then requests. Other notice types never move the cursor.
        TM_GuildNoticePage vPAGE     = m_vPage[m_vPage.Count - 1];
        foreach (TM_GuildNotice vNotice in vNOTICEs)
        {
            GameObject vNOTICE     =
                TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Guild/ui_guild_notice_item", m_vNoticeTable.transform, null);

            if (null == vNOTICE)
                continue;

            TM_GuildNoticeItemCtrl vITEM       = vNOTICE.GetComponent<TM_GuildNoticeItemCtrl>();
            // Items without TM_GuildNoticeItemCtrl are destroyed and skipped, so they take no row.
            if(null == vITEM)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vNOTICE);
                continue;
            }

            if (TM_GuildNoticeType.Normal == vNotice.a_eType)
                vPAGE.m_iNextNo     = vNotice.a_iSeqNo;

            // Each item gets a delete callback bound to its own notice, which leads to
            // DoNoticeDelete.
            vITEM.ResetNotice(vNotice, CreateEventDelegate(this, "DoNoticeDelete", vNotice));
        }

        m_vNoticeTable.repositionNow        = true;
        yield return new WaitForEndOfFrame();
    }

    private void OnNoticeListClear()
    {        
        foreach (Transform vCHILD in m_vNoticeTable.GetChildList())
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vCHILD.gameObject);
        }
    }

    private void DoResetListPosition()
    {
        m_vNoticeScrollView.transform.localPosition             = new Vector3(0f, 0f, 0f);
        m_vNoticePanel.clipOffset                               = new Vector2(0f, 0f);

        m_vNoticeScrollView.ResetPosition();
    }

    public void OnClickNoticeEntry(TM_GameObjCtrl vCTRL)
    {
        if (null == vCTRL)
            return;

        // Title and body must both be non-empty; otherwise a warning box is shown and nothing is
        // sent.
        if(string.IsNullOrEmpty(m_vTitleInput.value) || string.IsNullOrEmpty(m_vBodyInput.value))
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_guildnotice_wrining_001"), new string[] { "text_key_ui_ok" }, null, true);
            return;
        }

        // Only a position value of 200 or more may post the type chosen with the checkbox. Lower
        // positions always post Normal.
        TM_GuildNotice vNOTICE =
            new TM_GuildNotice
            {
                a_eType                 = ((int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition >= 200)
                                            ? m_eNoticeType : TM_GuildNoticeType.Normal,
                a_iWriteSecond          = TimeSpan.FromTicks(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Ticks).Seconds,
                a_lAccNo                = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO,                
                a_strTitle              = m_vTitleInput.value,
                a_strBody               = m_vBodyInput.value,
                a_strWriterName         = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName
            };

        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SAVE_GUILD_NOTICE(vNOTICE, TM_GuildNoticeAction.Entry
                                    , CreateEventDelegate(this, "DoResponseEntry")));

        // The submit control stays disabled until ResetEntryType enables it again.
        vCTRL.Disable();

        // The stack is reset to the newest page, because DoResponseEntry draws the save response
        // into the top entry.
        m_vPage.Clear();
        m_iCurrentPageNo                    = int.MaxValue;
        m_vPage.Add(new TM_GuildNoticePage(m_iCurrentPageNo));
    }

    private void DoNoticeDelete(TM_GuildNotice vNOTICE)
    {
        if (null == vNOTICE)
            return;

        // Removal uses the same save API and response path as posting.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SAVE_GUILD_NOTICE(vNOTICE, TM_GuildNoticeAction.Remove
                                        , CreateEventDelegate(this, "DoResponseEntry")) );

        m_vPage.Clear();
        m_iCurrentPageNo                    = int.MaxValue;
        m_vPage.Add(new TM_GuildNoticePage(m_iCurrentPageNo));
    }

    /// <summary>
    /// Removes the first item whose notice has sequence number iSeqNo and re-lays out the table.
    /// </summary>
    private void OnNoticeDeleteResponse(int iSeqNo)
    {
        foreach (Transform vCHILD in m_vNoticeTable.GetChildList())
        {
            TM_GuildNoticeItemCtrl vITEM    = vCHILD.GetComponent<TM_GuildNoticeItemCtrl>();
            if (null == vITEM || vITEM.a_vNoticeDATA.a_iSeqNo != iSeqNo)
                continue;

            TM_UIBase.a_vCurrentUI.DestroyUI(vITEM.gameObject);
            m_vNoticeTable.repositionNow        = true;
            break;
        }
    }

    /// <summary>
    /// Clears the form and sets the type back to Normal. Owner and subowner get an opaque,
    /// clickable type checkbox. Other positions see it dimmed to 0.65 alpha with its collider off.
    /// </summary>
    public void ResetEntryType(TM_GameObjCtrl vCTRL, UISprite vMARK)
    {
        if (null == vCTRL)
            return;

        vCTRL.Enable();
        vMARK.enabled                       = false;
        m_eNoticeType                       = TM_GuildNoticeType.Normal;
        m_vTitleInput.value                 = string.Empty;
        m_vBodyInput.value                  = string.Empty;

        switch(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition)
        {
            case TM_GuildMemberPositionType.owner:
            case TM_GuildMemberPositionType.subowner:
                m_vEntryTypeCheckBox.alpha      = 1.0f;
                m_vEntryCollider.enabled        = true;
                break;

            default:
                m_vEntryTypeCheckBox.alpha      = 0.65f;
                m_vEntryCollider.enabled        = false;
                break;
        }
    }

    public void DoTryPrevPage()
    {
        if (1 == m_vPage.Count)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_first_page"), new string[] { "text_key_ui_ok" }, null, true);
            return;
        }

        // The top entry's m_iPrevNo re-requests the previous page. The entry is popped so that
        // page's own entry is on top when it is drawn. Example: entries [MaxValue, 50] request
        // MaxValue and leave [MaxValue].
        TM_GuildNoticePage vPAGE            = m_vPage[m_vPage.Count - 1];
        RequestNoticeList(vPAGE.m_iPrevNo);

        m_vPage.Remove(vPAGE);
    }

    public void DoTryNextPage()
    {
        // Fewer than 7 items on screen is taken as the last page.
        if (m_vNoticeTable.GetChildList().Count < 7)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_last_page"), new string[] { "text_key_ui_ok" }, null, true);
            return;
        }

        TM_GuildNoticePage vPAGE            = m_vPage[m_vPage.Count - 1];
        // The new entry stores the current request number as its m_iPrevNo. The request itself
        // uses the old top's m_iNextNo. Example: a page requested with MaxValue whose m_iNextNo is
        // 50 pushes an entry with m_iPrevNo MaxValue and requests 50.
        m_vPage.Add(new TM_GuildNoticePage(m_iCurrentPageNo));
        
        RequestNoticeList(vPAGE.m_iNextNo);
    }

    public void DoNoticeTypeSwitch(UISprite vCheck)
    {
        // The check mark toggles: shown means Normal, hidden means Notice.
        vCheck.enabled                      = !vCheck.enabled;
        m_eNoticeType                       = (vCheck.enabled) ? TM_GuildNoticeType.Normal : TM_GuildNoticeType.Notice;
    }
}
