/*
 * Shows one whisper room in a list. ResetINFO stores the room and writes its a_strFinalMSG and
 * a_strFinalNickName into labels, and clicking or deleting passes that stored room to the current
 * UI's chatting control.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Whisper Room Ctrl")]
public class TM_WhisperRoomCtrl : TM_SimpleComp
{
    // less
    protected TM_WhisperRoom m_vRoom;

    // inspector
    [SerializeField]
    protected UILabel m_vMessage;
    [SerializeField]
    protected UILabel m_vNickName;
    [SerializeField]
    protected UILabel m_vDateTime;

    // accessor
    public TM_WhisperRoom a_vRoom { get { return m_vRoom; } }

    // method : MonoBehaviour
    public TM_WhisperRoomCtrl() { }
    
    // method
    public void ResetINFO(TM_WhisperRoom vRoom)
    {
        // A null room is ignored, and the room stored earlier is kept.
        if (vRoom == null)
        {
            return;
        }
        m_vRoom = vRoom;

        // Both labels are optional; a missing label is simply not written.
        if (m_vMessage)
        {
            m_vMessage.text = vRoom.a_strFinalMSG;
        }
        if (m_vNickName)
        {
            m_vNickName.text = vRoom.a_strFinalNickName;
        }
    }

    /// <summary>
    /// The caller chooses the format key, and the time string is its only argument.
    /// </summary>
    public void SetTimeLabel(string strFormat, string strTime)
    {
        ResetFormatKEY(m_vDateTime, strFormat, new object[] { strTime });
    }

    public void OnClick()
    {
        // Does nothing until ResetINFO has stored a room, or while the current UI has no chatting
        // control.
        if (TM_UIBase.a_vCurrentUI.a_vChattingCTRL != null && m_vRoom != null)
        {
            TM_UIBase.a_vCurrentUI.a_vChattingCTRL.OnWhisperRoomEnter(m_vRoom);
        }
    }

    public void OnDelete()
    {
        if (TM_UIBase.a_vCurrentUI.a_vChattingCTRL != null && m_vRoom != null)
        {
            TM_UIBase.a_vCurrentUI.a_vChattingCTRL.OnDeleteRoom(m_vRoom);
        }
    }
}
