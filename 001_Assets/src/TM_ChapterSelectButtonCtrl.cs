/*
 * Chapter button: UpdateChapterName stores its 1-based chapter index, localized title and the
 * popup, and a click hides the popup and tells the stage UI to select that chapter.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Chapter Select Button Ctrl")]
public class TM_ChapterSelectButtonCtrl : TM_SimpleComp
{
    private GameObject m_vChapterPopup;

    [SerializeField] protected UILabel m_vChapterLabel;

    [SerializeField] protected int     m_iChapterIndex;

    public TM_ChapterSelectButtonCtrl()
    {
    }

    public void OnClickChapterButton()
    {
        if (m_vChapterPopup != null)
        {
            m_vChapterPopup.gameObject.SetActive(false);
        }

        // Outside a stage UI the cast gives null and the click only hides the popup.
        TM_StageUI vUI = TM_UIBase.a_vCurrentUI as TM_StageUI;
        if (vUI != null)
        {
            vUI.SelectChapter(m_iChapterIndex);
        }
    }

    public void UpdateChapterName(int iIndex, GameObject vPopup, string strKey)
    {
        // Index 0 becomes chapter 1, matching the chart ID i + 1 used when the buttons are
        // created.
        m_iChapterIndex = iIndex + 1;
        m_vChapterLabel.text = Localization.Get(strKey);
        m_vChapterPopup = vPopup;
    }

    #region Chapter

    public int a_iChapterIndex { get { return m_iChapterIndex; } set { m_iChapterIndex = value; } }

    #endregion
}
