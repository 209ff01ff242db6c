/*
 * Fills one hall of honor row from a TM_HallOfHonorData entry and a main category. The row shows a
 * caption chosen by category, a rank as either a medal sprite or text, a class icon, and level and
 * name labels. ResetCTRL stores both inputs and then runs the four refresh steps, each of which
 * reads the stored fields.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Hall of Honor Item Ctrl")]
public class TM_HallOfHonorItemCtrl : TM_SimpleComp
{
    protected TM_HallOfHonorMainCetegoryType m_eCategory = new TM_HallOfHonorMainCetegoryType();
    protected TM_HallOfHonorData m_vDATA = null;

    [SerializeField] protected UISprite m_vRankTop3Icon = null;
    [SerializeField] protected UILabel m_vRankLessThan3Label = null;
    [SerializeField] protected UISprite m_vClassIcon = null;
    [SerializeField] protected UILabel m_vLevelLabel = null;
    [SerializeField] protected UILabel m_vNameLabel = null;
    [SerializeField] protected UILocalize m_vRankInfoByCategory = null;
    [SerializeField] protected UILabel m_vTimeLabel = null;

    private string[] m_strRankInfoByCategoryKEYs = new string[2] { 
        "text_key_ui_hall_of_honor_for_accumulate_top1",
        "text_key_ui_hall_of_honor_for_continuity_top1",
    };

    public void ResetCTRL(TM_HallOfHonorMainCetegoryType eCategory, TM_HallOfHonorData vDATA)
    {
        // A null entry removes this row's own GameObject instead of filling it.
        if(null == vDATA)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(base.gameObject);
            return;
        }

        m_eCategory = eCategory;
        m_vDATA = vDATA;

        this.ResetCategory();
        this.ResetRanking();
        this.ResetClassIcon();
        this.ResetInfoLabel();
    }

    private void ResetCategory()
    {
        // Category values at or above count are skipped; the two keys below are indexed by the
        // category value.
        if (m_eCategory >= TM_HallOfHonorMainCetegoryType.count)
            return;
        this.ResetLocalizeKEY(m_vRankInfoByCategory, m_strRankInfoByCategoryKEYs[(int)m_eCategory]);
    }

    private void ResetRanking()
    {
        if (null == m_vDATA)
            return;

        // Both rank widgets are hidden first so that only the branch taken below shows one; a
        // negative rank leaves both hidden.
        m_vRankTop3Icon.gameObject.SetActive(false);
        m_vRankLessThan3Label.gameObject.SetActive(false);
        
        // Ranks 1 to 3 use a sprite named after the number, so rank 2 gives "rank_2".
        if (0 < m_vDATA.a_iRanking && m_vDATA.a_iRanking <= 3)
        {
            m_vRankTop3Icon.gameObject.SetActive(true);
            m_vRankTop3Icon.spriteName = "rank_" + m_vDATA.a_iRanking;

        }
        else if (m_vDATA.a_iRanking > 3)
        {
            m_vRankLessThan3Label.gameObject.SetActive(true);
            this.ResetFormatKEY(m_vRankLessThan3Label, "text_key_ui_format_val", m_vDATA.a_iRanking);
        }
        else if (m_vDATA.a_iRanking == 0)
        {
            // A rank of 0 is shown as a dash through the same format key.
            m_vRankLessThan3Label.gameObject.SetActive(true);
            this.ResetFormatKEY(m_vRankLessThan3Label, "text_key_ui_format_val", "-");
        }
    }
    
    private void ResetClassIcon()
    {
        if (null == m_vDATA)
            return;

        // An entry whose class has no chart data yields a null icon name, which hides the icon.
        m_vClassIcon.gameObject.SetActive(!string.IsNullOrEmpty(m_vDATA.a_strIconName));
        m_vClassIcon.spriteName = m_vDATA.a_strIconName;
    }

    private void ResetInfoLabel()
    {
        if (null == m_vDATA)
            return;

        // Level falls back to 1 when the entry has no character DB.
        this.ResetFormatKEY(m_vLevelLabel, "text_key_ui_format_level", m_vDATA.a_iLevel);
        this.ResetFormatKEY(m_vNameLabel, "text_key_ui_format_val", m_vDATA.a_strNickName);
    }
    
    public void OnDetailInfo()
    {

    }
}
