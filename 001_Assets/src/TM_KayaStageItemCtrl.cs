/*
 * Shows one row of the kaya stage list: its mission level text, its lock overlays, reward icons,
 * and a pair of button objects in which only one is shown at a time. A static index holds the
 * zero-based selected stage for every row at once. Clicking a row updates the popup first, then
 * the static index, and then refreshes all rows so they read the new value.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/KayaStageItem Ctrl")]
public class TM_KayaStageItemCtrl : TM_SimpleComp
{
    #region MEMBER_VARIABLE
    private int m_iSelectStageLevel = 0;
    private int m_iSelectStageID = 0;

    [SerializeField] protected GameObject[] m_vLock = null;
    [SerializeField] protected UILabel[] m_vStageLevel = null;
    [SerializeField] protected GameObject[] m_vButton = null;
    [SerializeField] protected GameObject[] m_vRewardIcon = null;
    [SerializeField] protected UISprite[] m_vRewardSprite = null;
    [SerializeField] protected GameObject m_vSelectArrow = null;
    #endregion

    #region PROPERTY
    static private int m_iCurrentSelectButton = 0;
    static public int a_iCurrentSelectButton
    {
        get { return m_iCurrentSelectButton; }
        set { m_iCurrentSelectButton = value; }
    }

    public int a_iSelectStageLevel
    {
        get { return m_iSelectStageLevel; }
        set { m_iSelectStageLevel = value; }
    }

    public int a_iSelectStageID
    {
        get { return m_iSelectStageID; }
        set { m_iSelectStageID = value; }
    }
    #endregion

    #region METHOD

    public void UpdateInfo(bool bLock)
    {
        for (int i = 0; i < m_vStageLevel.Length; i++)
        {
            ResetFormatKEY(m_vStageLevel[i], "text_key_format_kaya_stage_level", m_iSelectStageLevel);
        }
        for (int i = 0; i < m_vLock.Length; i++)
        {
            m_vLock[i].SetActive(bLock);
        }
    }
    public void UpdateRewardIcon(bool bActive, string strIcon)
    {
        for (int i=0; i < m_vRewardIcon.Length; i++)
        {
            m_vRewardIcon[i].SetActive(bActive);
            m_vRewardSprite[i].spriteName = strIcon;
        }
    }

    /// <summary>
    /// Button 0 shows when active, and button 1 shows when not. The arrow appears only on an active
    /// row whose level is one more than the shared zero-based selection.
    /// </summary>
    public void UpdateButtonActive(bool bActive)
    {
        m_vButton[0].SetActive(bActive);
        m_vButton[1].SetActive(!bActive);

        if (m_vButton[0].activeSelf && m_iSelectStageLevel == m_iCurrentSelectButton + 1)
            m_vSelectArrow.SetActive(true);
        else
            m_vSelectArrow.SetActive(false);

    }

    public void OnClickStage()
    {

        TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
        if (vSquareUI == null) return;

        TM_KayaPrepareCtrl vPopupKaya = vSquareUI.GetPopupMenu(TM_NpcPrepareMenu.Kaya).GetComponent<TM_KayaPrepareCtrl>();

        if (vPopupKaya == null) return;

        // The popup is updated before the static index changes; the refresh after it lets every
        // row re-read that index.
        vPopupKaya.UpdateStageInfo(m_iSelectStageLevel);
        m_iCurrentSelectButton = m_iSelectStageLevel - 1;
        vPopupKaya.UpdateItemButton();
    }
    #endregion
}
