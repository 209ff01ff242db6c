/*
 * Lays out a single chat row: a message label, a nickname label for either the local player or the
 * other party, and a timestamp label. Awake records the one-line message height. SetMyChatPosition
 * and SetTargetChatPosition use that height to estimate how many lines the message wraps to, lift
 * the nickname by that much, and place the date beside it. Because that estimate reads the label's
 * current height, SetLog has to run before either position call.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/ChatItem Ctrl")]
public class TM_ChatItemCtrl : TM_SimpleComp
{
    /// <summary>
    /// Height of the message label as laid out in the prefab, taken as the height of one text line.
    /// </summary>
    protected int m_iMsgHeight;

    [SerializeField]
    protected UILabel m_vChatItem;
    [SerializeField]
    protected UILabel m_vTargetNickName;
    [SerializeField]
    protected UILabel m_vMyNickName;
    [SerializeField]
    protected UILabel m_vDateTime;

    [SerializeField]
    protected UISprite m_vUI;
    [SerializeField]
    protected BoxCollider2D m_vCollider;

    protected override void Awake()
    {
        base.Awake();
        m_iMsgHeight = m_vChatItem.height;
    }

    public void ActiveContentLabel(bool bActive)
    {
        TimeEnable(bActive);
        m_vMyNickName.gameObject.SetActive(bActive);
        m_vTargetNickName.gameObject.SetActive(bActive);
    }

    public void TimeEnable(bool bEnable)
    {
        m_vDateTime.gameObject.SetActive(bEnable);
    }

    public void SetLog(string strFormat, string strLog)
    {
        ResetFormatKEY(m_vChatItem, strFormat, strLog);
    }

    /// <summary>
    /// Writes the number only while the date label is active itself; the string overload below
    /// writes regardless.
    /// </summary>
    public void SetTimeLabel(string strFormat, int iTime)
    {
        if (m_vDateTime.gameObject.activeSelf == true)
        {
            ResetFormatKEY(m_vDateTime, strFormat, iTime);
        }
    }

    public void SetTimeLabel(string strFormat, string strTime)
    {
        ResetFormatKEY(m_vDateTime, strFormat, strTime);
    }

    /// <summary>
    /// Adds to the current size instead of replacing it, so each call grows the collider further.
    /// </summary>
    public void SetColliderSize(float fHeight)
    {
        m_vCollider.size += new Vector2(0, fHeight);
    }

    /// <summary>
    /// The date label's height counts only while it is active and enabled in the hierarchy.
    /// </summary>
    public float CalcHeight()
    {
        int iDateHei = 0;
        if (m_vDateTime.isActiveAndEnabled == true)
            iDateHei = m_vDateTime.height;

        return m_vChatItem.height + iDateHei;
    }

    int CalcLineCount()
    {
        int iCount;
        // Adding 4 absorbs small rounding in label height; e.g. one-line height 20 and current
        // height 58 gives 62 / 20 = 3 lines.
        iCount = (m_vChatItem.height + 4) / m_iMsgHeight;
        
        return iCount;
    }

    public void SetMyChatPosition(string strNickName)
    {
        m_vChatItem.alignment = NGUIText.Alignment.Right;
        m_vTargetNickName.text = string.Empty;		

        m_vMyNickName.text = strNickName;
        // Integer math: with one-line height 20 and 3 lines, the nickname rises 10 * 3 - 5 = 25
        // units, and repeated calls add again because the offset is relative.
        m_vMyNickName.transform.localPosition += new Vector3(0,m_iMsgHeight/2 * CalcLineCount() - m_iMsgHeight/4,0);

        // Own messages are right-aligned, so the date sits left of the nickname, shifted by both
        // widths.
        m_vDateTime.transform.localPosition = new Vector3(
            m_vMyNickName.transform.localPosition.x - m_vMyNickName.width - m_vDateTime.width,
            m_vMyNickName.transform.localPosition.y,
            m_vMyNickName.transform.localPosition.z);
    }

    public void SetTargetChatPosition(string strNickName)
    {
        m_vChatItem.alignment = NGUIText.Alignment.Left;
        m_vMyNickName.text = string.Empty;

        m_vTargetNickName.text = strNickName;
        m_vTargetNickName.transform.localPosition += new Vector3(0, m_iMsgHeight / 2 * CalcLineCount() - m_iMsgHeight / 4,0);

        // Mirror of the own-message case: the date goes to the right of the other player's
        // nickname.
        m_vDateTime.transform.localPosition = new Vector3(
            m_vTargetNickName.transform.localPosition.x + m_vTargetNickName.width + m_vDateTime.width,
            m_vTargetNickName.transform.localPosition.y,
            m_vTargetNickName.transform.localPosition.z);
    }
    
}
