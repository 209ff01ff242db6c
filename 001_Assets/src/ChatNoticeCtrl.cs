/*
 * Shows a chat notice as a message that scrolls left across a label, then clears and hides it
 * after a fixed number of passes. ReceiveCS_MSG fills the title and message, rewinds the label and
 * shows the background. Update moves the label each frame and rewinds it after each full pass. The
 * last notice and the pass count are static, so a newly awakened instance replays an unfinished
 * notice.
 */
using UnityEngine;
using M4NetCommon;

[AddComponentMenu("TMComponent/ChatNotice Ctrl")]
public class TM_ChatNoticeCtrl : TM_Component
{
    /// <summary>
    /// Pre-incremented and then compared with greater-than, so the notice clears on the sixth
    /// completed pass.
    /// </summary>
    private static int m_iScrollCount = 0;
    float m_fDistance = 0;
    float m_fPosition = 0;

    const float m_fSpeed = 60;
    const int m_iMaxScrollCount = 5;

	/// <summary>
	/// Cleared only once scrolling finishes.
	/// </summary>
	static CS_CHAT_ACK m_vSaveNotice = null;
	
    [SerializeField]
    protected UILabel m_vChatTitleLabel;
    [SerializeField]
    protected UILabel m_vChatMsgLabel;
    [SerializeField]
    protected UIPanel m_vPanel;
    [SerializeField]
    protected UISprite m_vBack;

    protected override void Awake()
    {
        base.Awake();

        // The starting x that RepositionSetting restores after each pass.
        m_fPosition = m_vChatMsgLabel.transform.localPosition.x;

        if (m_vSaveNotice != null)
        {
			ReceiveCS_MSG(m_vSaveNotice);
        }

        if (string.IsNullOrEmpty(m_vChatTitleLabel.text) || string.IsNullOrEmpty(m_vChatMsgLabel.text))
        {
            m_vBack.gameObject.SetActive(false);
        }
    }
	
    protected override void Update()
    {
        base.Update();

        if(!string.IsNullOrEmpty(m_vChatMsgLabel.text))
        {
            m_vChatMsgLabel.transform.localPosition -= new Vector3(Time.deltaTime * m_fSpeed,0,0);

            m_fDistance -= Time.deltaTime * m_fSpeed;

            // At 60 units per second, a 200-wide label rewinds after passing 580 units, about 9.7
            // seconds.
            if (System.Math.Abs(m_fDistance) > System.Math.Abs(m_vChatMsgLabel.width + 380f))
            {
                ++m_iScrollCount;
                RepositionSetting();

                if (m_iScrollCount > m_iMaxScrollCount)
                {
                    m_iScrollCount = 0;
                    m_vBack.gameObject.SetActive(false);
                    m_vChatTitleLabel.text = string.Empty;
                    m_vChatMsgLabel.text = string.Empty;
                    m_vSaveNotice = null;
                }
            }
        }
    }

    public void ReceiveCS_MSG(CS_CHAT_ACK vMSG)
    {
        if (vMSG == null)
            return;
        
        m_vChatTitleLabel.text = Localization.Get("text_key_chat_notice");
        RepositionSetting();

        ResetFormatKEY(m_vChatMsgLabel, "text_key_chat_notice_msg", vMSG.strChat);

		m_vSaveNotice = vMSG;

		m_vBack.gameObject.SetActive(true);
        if(m_iScrollCount > m_iMaxScrollCount)
        {
            m_iScrollCount = 0;
        }
    }

    protected void RepositionSetting()
    {
        m_fDistance = 0;
        // This also zeroes y and z.
        m_vChatMsgLabel.transform.localPosition = new Vector3(m_fPosition, 0, 0);
    }
}
