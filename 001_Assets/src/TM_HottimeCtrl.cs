/*
 * Shows the current event text, for a stage type or in general, and hides the whole object when
 * that text is null or empty.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/HottimeCtrl")]
public class TM_HottimeCtrl : TM_SimpleComp
{
    [SerializeField] protected UILabel m_vHottimeLabel = null;

    public void ResetEvent(TM_StageType eType, bool bStageUI = false)
    {
        string strHottimeContents = TM_EventMGR.a_inst.GetEventContents(eType, bStageUI);

        bool bIsEmpty = string.IsNullOrEmpty(strHottimeContents);
        // Deactivating this object on empty text keeps it hidden until a later call supplies text.
        if (base.gameObject)
            base.gameObject.SetActive(!bIsEmpty);

        if (m_vHottimeLabel)
            m_vHottimeLabel.text = bIsEmpty ? string.Empty : strHottimeContents;
    }

    public void ResetEvent()
    {
        string strHottimeContents = TM_EventMGR.a_inst.GetEventContents();

        bool bIsEmpty = string.IsNullOrEmpty(strHottimeContents);
        if (base.gameObject)
            base.gameObject.SetActive(!bIsEmpty);

        if (m_vHottimeLabel)
            m_vHottimeLabel.text = bIsEmpty ? string.Empty : strHottimeContents;
    }
}
