/*
 * Holds the result, target id and stage id of a real-time duel invitation, set in the inspector or
 * through the properties. SendAction passes them to the square UI's AcceptRTDuelInvite and does
 * nothing when the current UI is not a TM_SquareUI.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/RTDuelAccept Ctrl")]
public class TM_RTDuelAcceptCtrl : TM_SimpleComp
{
    [SerializeField] protected byte m_btResult = 0;
    [SerializeField] protected long m_lTargetID = 0;
    [SerializeField] protected int m_iStageID = 0;

    public byte a_btResult { get { return m_btResult; } set { m_btResult = value; } }
    public long a_lTargetID { get { return m_lTargetID; } set { m_lTargetID = value; } }
    public int a_iStageID { get { return m_iStageID; } set { m_iStageID = value; } }

    public void SendAction()
    {
        TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
        if (vSquareUI == null)
            return;

        vSquareUI.AcceptRTDuelInvite(m_btResult, m_lTargetID, m_iStageID);
    }
}
