/*
 * Holds one mail's data, filled from a server JSON object by FromJSON using fixed key names;
 * missing numbers default to 0, and the date fields are read through TM_JSONCtrl.GetDateTime. A
 * sender account number of 0 replaces the sender nickname with the localized game master text.
 * GetResourceData and GetShopData look up the stored resource type and shop ID in their data
 * tables.
 */
using SimpleJSON;
using System;

public class TM_Mail
{
    #region member variable

    private long m_lGUID = 0;
    private long m_lSendAccountNo = 0;
    private string m_strSendNickname = string.Empty;
    private TM_MailType m_eMailType;
    private string m_strMailType = string.Empty;
    private string m_strTitle = string.Empty;
    private string m_strMessage = string.Empty;
    private DateTime m_dtExpireTime = DateTime.MinValue;
    /// <summary>
    /// Holds TM_ResourceType.count until FromJSON runs; FromJSON then stores 0 when the key is
    /// missing.
    /// </summary>
    private TM_ResourceType m_eResourceType = TM_ResourceType.count;
    private int m_iShopID = 0;
    private int m_iCount = 0;
    private DateTime m_dtCheckTime = DateTime.MinValue;
    private DateTime m_dtReceiveTime = DateTime.MinValue;

    private const string m_strGUIDKEY = "GUID";
    private const string m_strSendAccountNoKEY = "Send AccountNo";
    private const string m_strSendNicknameKEY = "Send Nickname";
    private const string m_strMailTypeKEY  = "Mail Type";
    private const string m_strMailTypeNameKEY = "Mail Type Name";
    private const string m_strTitleKEY = "Title";
    private const string m_strMessageKEY = "Message";
    private const string m_strExpireTimeKEY = "Expire Time";
    private const string m_strResourceIDKEY = "Resource ID";
    private const string m_strShopIDKEY = "Shop ID";
    private const string m_strCountKEY = "Count";
    private const string m_strMailCheckTimeKEY = "Mail Check Time";
    private const string m_strItemReceiveTimeKEY = "Item Receive Time";
    #endregion

    #region function

    public TM_Mail(){}

    public virtual void FromJSON(SimpleJSON.JSONNode vDATA)
    {
        // A null node leaves every field at its default.
        if(vDATA == null)
        {
            return;
        }

        m_lGUID = TM_JSONCtrl.GetLONG(vDATA, m_strGUIDKEY, 0L);
        m_lSendAccountNo = TM_JSONCtrl.GetLONG(vDATA, m_strSendAccountNoKEY, 0L);
        m_strSendNickname = m_lSendAccountNo == 0L ? Localization.Get("text_key_ui_game_master") : TM_JSONCtrl.Get(vDATA, m_strSendNicknameKEY);
        m_eMailType = (TM_MailType)TM_JSONCtrl.GetBYTE(vDATA, m_strMailTypeKEY, 0);
        m_strMailType = TM_JSONCtrl.Get(vDATA, m_strMailTypeNameKEY);
        m_strTitle = TM_JSONCtrl.Get(vDATA, m_strTitleKEY);
        m_strMessage = TM_JSONCtrl.Get(vDATA, m_strMessageKEY);
        m_dtExpireTime = TM_JSONCtrl.GetDateTime(vDATA, m_strExpireTimeKEY, true);
        m_eResourceType = (TM_ResourceType)TM_JSONCtrl.GetINT(vDATA, m_strResourceIDKEY, 0);
        m_iShopID = TM_JSONCtrl.GetINT(vDATA, m_strShopIDKEY, 0);
        m_iCount = TM_JSONCtrl.GetINT(vDATA, m_strCountKEY, 0);
        m_dtCheckTime = TM_JSONCtrl.GetDateTime(vDATA, m_strMailCheckTimeKEY, true);
        m_dtReceiveTime = TM_JSONCtrl.GetDateTime(vDATA, m_strItemReceiveTimeKEY, true);
    }

    public TM_ResourceData GetResourceData()
    {
        // A value of 0 means no attached resource and returns null; any other value, including the
        // count default before FromJSON, goes to the lookup.
        return m_eResourceType == 0 ? null : TM_ResourceData.GetData(m_eResourceType);
    }

    public TM_ShopData GetShopData()
    {
        return TM_ShopMGR.a_inst.GetShopData(m_iShopID);
    }
    #endregion

    #region get / set

    public long a_lGUID
    {
        get { return m_lGUID; }
        set { m_lGUID = value; }
    }

    public long a_lSendAccountNo
    {
        get { return m_lSendAccountNo; }
        set { m_lSendAccountNo = value; }
    }

    public string a_strSendNickname
    {
        get { return m_strSendNickname; }
        set { m_strSendNickname = value; }
    }

    public TM_MailType a_eMailType
    {
        get { return m_eMailType; }
        set { m_eMailType = value; }
    }

    public string a_strMailType
    {
        get { return m_strMailType; }
        set { m_strMailType = value; }
    }

    public string a_strTitle
    {
        get { return m_strTitle; }
        set { m_strTitle = value; }
    }

    public string a_strMessage
    {
        get { return m_strMessage; }
        set { m_strMessage = value; }
    }

    public DateTime a_dtExpireTime
    {
        get { return m_dtExpireTime; }
        set { m_dtExpireTime = value; }
    }

    public TM_ResourceType a_eResourceType
    {
        get { return m_eResourceType; }
        set { m_eResourceType = value; }
    }

    public int a_iShopID
    {
        get { return m_iShopID; }
        set { m_iShopID = value; }
    }

    public int a_iCount
    {
        get { return m_iCount; }
        set { m_iCount = value; }
    }

    public DateTime a_dtCheckTime
    {
        get { return m_dtCheckTime; }
        set { m_dtCheckTime = value; }
    }

    public DateTime a_dtReceiveTime
    {
        get { return m_dtReceiveTime; }
        set { m_dtReceiveTime = value; }
    }

    #endregion
}
