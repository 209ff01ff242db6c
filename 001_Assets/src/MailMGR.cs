/*
 * Holds the player's mail list loaded from server JSON, removes mail whose expiry has passed
 * server time on every frame, and builds the reward summary text after mail is claimed.
 * LoadMailData replaces and sorts the list. DeleteMail, CheckMailExpire and
 * ResetGetRewardApiResult remove entries, and CheckHaveMail sets the new-mail flag and refreshes
 * the UI mail icon. The result collections exposed through getters are filled by callers and then
 * read by ResetGetRewardApiResult.
 */
using System;
using SimpleJSON;
using System.Collections.Generic;
public class TM_MailMGR : TM_Manager
{
    #region singleton member variable
    static TM_SingletonOBJ<TM_MailMGR> m_vInstance = new TM_SingletonOBJ<TM_MailMGR>();

    #region member variable
    protected List<TM_Mail> m_vMail = new List<TM_Mail>();
    private bool m_bNewMail = false;
    private string m_strResultMSG = string.Empty;

    private List<long> m_lSelectedGUIDs = new List<long>();
    private Dictionary<TM_ResourceType, long> m_dicResultResources = new Dictionary<TM_ResourceType, long>();
    private List<long> m_vResultMailGUID = new List<long>();
    private List<long> m_vResultItemGUID = new List<long>();
    #endregion
    #region function
    public static TM_MailMGR a_inst
    {
        get{ return m_vInstance.a_inst; }
    }
    #endregion
    #endregion

    /// <summary>
    /// Runs CheckMailExpire once per frame, so expiry is checked against server time continuously.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        CheckMailExpire();
    }

    /// <summary>
    /// Replaces the whole list from a JSON array, sorts it by expiry with the soonest first, then
    /// updates the new-mail flag; an empty array clears the flag.
    /// </summary>
    public virtual void LoadMailData(SimpleJSON.JSONNode vDATA)
    {
        m_vMail.Clear();
        for(int i=0; i<vDATA.Count; ++i)
        {
            TM_Mail mail = new TM_Mail();
            mail.FromJSON(vDATA[i]);
            m_vMail.Add(mail);
        }

        m_vMail.Sort((TM_Mail l, TM_Mail r) =>
        {
            return l.a_dtExpireTime.CompareTo(r.a_dtExpireTime);
        });
        CheckHaveMail();
    }

    public bool ContainsMail(long lGUID )
    {
        for (int i = 0; i < m_vMail.Count; ++i)
        {
            if( lGUID == m_vMail[i].a_lGUID )
            {
                return true ;
            }
        }

        return false ;
    }

    /// <summary>
    /// Removes only the first mail with this GUID, and an unknown GUID does nothing. The flag is
    /// recalculated only when the list becomes empty.
    /// </summary>
    public void DeleteMail(long lGUID)
    {
        for (int i = 0; i < m_vMail.Count; ++i)
        {
            if(lGUID == m_vMail[i].a_lGUID)
            {
                m_vMail.Remove(m_vMail[i]);
                if(m_vMail.Count == 0)
                {
                    CheckHaveMail();
                }
                return;
            }
        }
    }

    /// <summary>
    /// Rebuilds m_strResultMSG from the claimed resources and item GUIDs, one line each, joined by
    /// newlines, then deletes each claimed mail. Gold, odin and adv_point have their own formats;
    /// other resource types use the generic item format when their resource data exists.
    /// </summary>
    public void ResetGetRewardApiResult()
    {
        m_strResultMSG = string.Empty;
        string strResult = string.Empty;

        foreach(TM_ResourceType rt in m_dicResultResources.Keys)
        {
            TM_ResourceData rd = TM_ResourceData.GetData(rt);
            if(rd != null)
                strResult = string.Format(Localization.Get("text_key_ui_format_accpet_item"), Localization.Get(rd.a_strNameKey), m_dicResultResources[rt]);
            switch (rt)
            {
                case TM_ResourceType.gold:
                    strResult = string.Format(Localization.Get("text_key_ui_format_accpet_gold"), m_dicResultResources[rt]);
                    break;
                case TM_ResourceType.odin:
                    strResult = string.Format(Localization.Get("text_key_ui_format_accpet_odin"), m_dicResultResources[rt]);
                    break;
                case TM_ResourceType.adv_point:
                    strResult = string.Format(Localization.Get("text_key_ui_format_accpet_life"), m_dicResultResources[rt]);
                    break;
                // The line for this type keeps the generic item format; the only extra step is
                // resetting the square UI label.
                case TM_ResourceType.mysterybox_key: // 미스테리 박스 열쇠의 결과시 호출 
                    TM_SquareUI squareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
                    if (squareUI != null)
                    {
                        squareUI.ResetMysteryBoxLabel();
                    }
                    break;
            }

            if (string.IsNullOrEmpty(m_strResultMSG))
                m_strResultMSG += strResult;
            else
                m_strResultMSG += "\n" + strResult;
        }

        strResult = string.Empty;

        for (int i=0; i<m_vResultItemGUID.Count; ++i)
        {
            TM_ItemBase item = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetItem(m_vResultItemGUID[i]);
            if (item == null)
                continue;

            // Each item GUID counts as one item, and GUIDs not found in the account are skipped.
            strResult = string.Format(Localization.Get("text_key_ui_format_accpet_item"), Localization.Get(item.a_vItemData.a_strNameKey), 1);

            if (string.IsNullOrEmpty(m_strResultMSG))
                m_strResultMSG += strResult;
            else
                m_strResultMSG += "\n" + strResult;
        }

        // With three or more item GUIDs, the whole message, resource lines included, is replaced
        // by the multi format using the first item's name and the count minus one; for example, 4
        // GUIDs pass 3.
        if(m_vResultItemGUID.Count > 2)
        {
            TM_ItemBase item = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetItem(m_vResultItemGUID[0]);
            if(item != null)
            {
                m_strResultMSG = string.Format(Localization.Get("text_key_ui_format_accpet_item_multi"), Localization.Get(item.a_vItemData.a_strNameKey), m_vResultItemGUID.Count-1);
            }
        }

        // Mail is deleted only after the message has been built.
        for (int i = 0; i < m_vResultMailGUID.Count; ++i)
        {
            DeleteMail(m_vResultMailGUID[i]);
        }
    }

    /// <summary>
    /// Collects expired GUIDs first and deletes them afterwards, so removing entries does not shift
    /// the scanning index; the letter box grid is rebuilt only when something expired.
    /// </summary>
    protected void CheckMailExpire()
    {
        List<long> lExpireList = new List<long>();
        for (int i=0; i<m_vMail.Count; ++i)
        {
            if (m_vMail[i] != null)
            {
                if (m_vMail[i].a_dtExpireTime < TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow())
                {
                    lExpireList.Add(m_vMail[i].a_lGUID);
                }
            }
        }

        for(int i=0; i<lExpireList.Count; ++i)
        {
            DeleteMail(lExpireList[i]);
        }

        if(lExpireList.Count > 0)
        {
            if(TM_UIBase.a_vCurrentUI != null &&
                TM_UIBase.a_vCurrentUI.a_vPopupUIs != null)
            {
                TM_LetterBoxCtrl ctrl = TM_UIBase.a_vCurrentUI.a_vPopupUIs.GetComponentInChildren<TM_LetterBoxCtrl>();
                if(ctrl != null)
                {
                    ctrl.InitGrid();
                }
            }
        }
    }

    /// <summary>
    /// The flag means the list is non-empty, not that any mail is unread.
    /// </summary>
    protected void CheckHaveMail()
    {
        m_bNewMail = m_vMail.Count > 0 ? true : false;
        if(TM_UIBase.a_vCurrentUI)
            TM_UIBase.a_vCurrentUI.ResetMailIcon() ;
    }

    #region get / set

    public bool a_bNewMail
    {
        get { return m_bNewMail; }
        set { m_bNewMail = value; }
    }

    public string a_strResultMSG
    {
        get { return m_strResultMSG; }
    }

    public List<long> a_lSelectedGUIDs
    {
        get { return m_lSelectedGUIDs; }
    }

    public Dictionary<TM_ResourceType, long> a_dicResultResources
    {
        get { return m_dicResultResources; }
    }

    public List<long> a_vResultMailGUID
    {
        get { return m_vResultMailGUID; }
    }

    public List<long> a_vResultItemGUID
    {
        get { return m_vResultItemGUID; }
    }

    public List<TM_Mail> a_vMail
    {
        get { return m_vMail; }
    }

    #endregion

}
