/*
 * On Awake it fills the grid with 24 chapter buttons, each titled from the chapter chart entry
 * with ID 1 to 24, and toggles the shared chapter popup.
 */
using UnityEngine;

using SimpleJSON;

[AddComponentMenu("TMComponent/Chapter Select Ctrl")]
public class TM_ChapterSelectCtrl : TM_SimpleComp
{
    /// <summary>
    /// Number of buttons created; chart IDs run from 1 to this count.
    /// </summary>
    const int m_iChapterCount = 24;

    [SerializeField] protected UIScrollView     m_vScrollView = null;

    [SerializeField] protected UIGrid m_vGrid = null;

    [SerializeField] protected GameObject m_vChapterPopup;

    public TM_ChapterSelectCtrl()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        CreateChapterButton();
    }

    public void CreateChapterButton()
    {
        for (int i = 0; i < m_iChapterCount; ++i)
        {
            // A button that cannot be created is skipped, and the loop moves on to the next
            // chapter.
            GameObject vButton = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_chapter_select_item", m_vGrid.transform);
            if (vButton == null)
            {
                continue;
            }

            TM_ChapterSelectButtonCtrl vButtonCtrl = vButton.GetComponent<TM_ChapterSelectButtonCtrl>();
            if (null == vButtonCtrl)
            {
                continue;
            }

            TM_ChapterData chapter = TM_GlobalChartMGR.a_inst.GetData<TM_ChapterData>(TM_ChartType.Chapter, i + 1);
            // A button whose chapter has no chart entry stays in the grid, but UpdateChapterName
            // is never called on it.
            if (chapter == null)
            {
                continue;
            }

            vButtonCtrl.UpdateChapterName(i, m_vChapterPopup, chapter.a_strTitleKey);
        }
    }

    /// <summary>
    /// Each call flips the popup between shown and hidden.
    /// </summary>
    public void OnclickActive()
    {
        m_vChapterPopup.SetActive(!m_vChapterPopup.activeSelf);
    }
}
