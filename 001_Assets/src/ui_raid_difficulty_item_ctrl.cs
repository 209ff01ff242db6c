/*
 * Shows one selectable raid difficulty entry that has two visual states, default and selected, and
 * each state has its own name and recommended-rating labels. ResetITEM stores the difficulty,
 * stage and callback, then fills both states the same way. UpdateSelectITEM shows exactly one of
 * the two state objects, depending on whether this item's difficulty is the chosen one.
 * DoSelectResponse runs the stored callback only while the item is not already selected.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Raid Difficulty Item Ctrl")]
public class TM_RaidDifficultyItemCtrl : TM_SimpleComp
{
    protected enum TM_ItemState
    {
        Default = 0,
        Select  = 1,
        Count   = 2
    }

    protected EventDelegate m_vSelectResponse       = null;
    protected TM_StageData  m_vStageDATA            = null;

    [SerializeField] protected GameObject[] m_vItemStates       = null;
    [SerializeField] protected UILocalize[] m_vItemNames        = null;
    [SerializeField] protected UILabel[]    m_vItemRcommValues  = null;

    /// <summary>
    /// Starts at count, so UpdateSelectITEM marks this item unselected until ResetITEM gives it a
    /// real difficulty.
    /// </summary>
    protected TM_RaidStageDifficulty m_eDifficulty = TM_RaidStageDifficulty.count;
    public TM_RaidStageDifficulty difficulty { get { return m_eDifficulty; } }

    public TM_StageData a_vStageDATA { get { return m_vStageDATA; } }

    public void ResetITEM(TM_RaidStageDifficulty eDiffculty, TM_StageData vDATA, EventDelegate vSelectResponse)
    {
        m_eDifficulty = eDiffculty;
        m_vStageDATA = vDATA;
        m_vSelectResponse = vSelectResponse;

        ResetDifficultyInfo();
    }

    private void ResetDifficultyInfo()
    {
        // Both states get the same text, so switching states later needs no refill.
        for (TM_ItemState eItem = TM_ItemState.Default; eItem < TM_ItemState.Count; ++eItem)
        {
            ResetLocalizeKEY(m_vItemNames[(int)eItem], m_vStageDATA.a_strNameKey);

            TM_CoreLevelData coreLevelDATA = TM_CoreLevelData.GetCoreLevelData(m_vStageDATA.a_iCoreLevel);
            // With no core level data the rating label of that state is left unchanged; the name
            // has already been set.
            if (coreLevelDATA == null)
                continue;

            string strRatingKEY = Localization.Get(coreLevelDATA.a_strRatingKEY);
            string strRatingColor = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)(coreLevelDATA.a_iRatingCode));
            // The format key receives the rating colour as hex, the localized rating name and the
            // rating level, in that order.
            ResetFormatKEY(m_vItemRcommValues[(int)eItem], "text_key_format_rating_level_incolor",
                                                           strRatingColor, strRatingKEY, coreLevelDATA.a_iRatingLevel);
        }
    }

    public void UpdateSelectITEM(TM_RaidStageDifficulty eDiffculty)
    {
        bool bSelect = (m_eDifficulty == eDiffculty) ? true : false;
        // Index 0 is the default state and index 1 the selected state, matching TM_ItemState.
        m_vItemStates[0].SetActive(!bSelect);
        m_vItemStates[1].SetActive(bSelect);
    }

    public void DoSelectResponse(GameObject vSelectITEM)
    {
        // Clicking an item that already shows its selected state does nothing, so the callback
        // fires only when the selection changes.
        if (vSelectITEM == null || m_vItemStates[1].activeSelf)
            return;

        ExecDelegate(m_vSelectResponse);
    }
}
