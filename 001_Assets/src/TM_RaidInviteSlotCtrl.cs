/// <summary>
/// Shows one raid party slot: a full or empty state object, the character's face icon, a colored
/// rating label and a nickname. The prepare screen fills it through ResetSLOT, which stores the
/// character and name and then calls CalcSLOTSTATE. CalcSLOTSTATE toggles the two state objects
/// and, for a filled slot, calls ResetINFO, which reads the stage selected in the parent's
/// difficulty item. ResetINFO briefly sets the character's core level to that stage's level so that
/// the rating it shows includes that adjustment. It then sets the level back to zero and recomputes
/// the stats.
/// </summary>
[UnityEngine.AddComponentMenu("TMComponent/Raid Invite Slot Ctrl")]
public class TM_RaidInviteSlotCtrl : TM_SimpleComp
{
    private TM_CharacterDB m_vCharDB;
    private string m_strNickName = string.Empty;

    [UnityEngine.SerializeField] protected TM_RaidPrepareCtrl m_vParentCTRL;
	
    [UnityEngine.SerializeField] protected UnityEngine.GameObject [] m_vSlotState;
    [UnityEngine.SerializeField] protected UISprite m_vFaceIcon;
    [UnityEngine.SerializeField] protected UILabel [] m_vLabels;

    /// <summary>
    /// Party position of this slot. The prepare screen uses it to pick the matching companion
    /// entry; the default value count means no position is set.
    /// </summary>
    [UnityEngine.SerializeField] protected TM_RaidSlotInfo m_eSLOTINDEX = TM_RaidSlotInfo.count;

    public void CalcSLOTSTATE()
    {
        // A slot is full exactly when a character is set. m_vSlotState is indexed by TM_SlotState,
        // so it needs the full object at index 0 and the empty object at index 1.
        bool bSLOTSTATE = m_vCharDB == null ? false : true;
        m_vSlotState[ (int)TM_SlotState.full ].SetActive(bSLOTSTATE);
        m_vSlotState[ (int)TM_SlotState.empty ].SetActive(!bSLOTSTATE);

        if (m_vCharDB != null)
            ResetINFO(m_strNickName);
    }

    /// <summary>
    /// Passing null empties the slot; the nickname defaults to empty.
    /// </summary>
    public void ResetSLOT(TM_CharacterDB vCharDB, string strNickName = "")
    {
        m_vCharDB = vCharDB;
        m_strNickName = strNickName;
        CalcSLOTSTATE();
    }

    private void ResetINFO(string strNickName)
    {
        // When no difficulty or stage is selected yet, the icon and labels are left unchanged.
        // SelectDifficultyResponse calls CalcSLOTSTATE again once a difficulty is chosen.
        if (m_vParentCTRL                             == null  ||
            m_vParentCTRL.a_vDifficultyItemCTRL       == null  ||
            m_vParentCTRL.a_vDifficultyItemCTRL.a_vStageDATA == null)
            return;

        TM_StageData vStageData = m_vParentCTRL.a_vDifficultyItemCTRL.a_vStageDATA;

        m_vFaceIcon.spriteName = m_vCharDB.a_strUIIcon;

        // This changes the character object that is shared with the caller, so the stats are
        // recomputed only when the stage level is above zero, making a_vAverageRating reflect it.
        m_vCharDB.a_iRevCoreLevel = vStageData.a_iLevelREV;

        // 캐럭타의 능력치 강제조정에 따른 레이팅 갱신
        if (m_vCharDB.a_iRevCoreLevel > 0)
            m_vCharDB.UpdateSTATs();

        string     strKEY =        Localization.Get(m_vCharDB.a_vAverageRating.a_strRatingKEY);
        string strColorHex = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)m_vCharDB.a_vAverageRating.a_iRatingCode);

        ResetFormatKEY(m_vLabels[ (int)TM_SlotLabel.rating ], "text_key_format_rating_level_incolor", 
            new object[] { strColorHex, strKEY, m_vCharDB.a_vAverageRating.a_iRatingLevel });

        // 캐럭타의 능력치 강제조정에 쓰인 별도 스텟 해제
        if (0 < m_vCharDB.a_iRevCoreLevel)
        {
            // The character always leaves here with a level of 0 and recomputed stats, whatever
            // level it had before this call.
            m_vCharDB.a_iRevCoreLevel = 0;
            m_vCharDB.UpdateSTATs();
        }

        ResetFormatKEY(m_vLabels[ (int)TM_SlotLabel.nickname], "text_key_ui_format_val", new object[] {strNickName});
    }

    public TM_RaidSlotInfo eINDEX     { get { return m_eSLOTINDEX; } }
    /// <summary>
    /// TryStartRaid requires all three slots to report false here.
    /// </summary>
    public bool            IsEmpty    { get { return m_vCharDB == null ? true : false; } }

    protected enum TM_SlotState
    {
        full = 0,
        empty,

        count
    }

    protected enum TM_SlotLabel
    {
        nickname = 0,
        rating,
    }
}
