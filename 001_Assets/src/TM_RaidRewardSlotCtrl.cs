/// <summary>
/// Shows one raid reward card for a single reward kind. For each difficulty, InitRaidReward stores
/// the first shop entry whose a_btDifficult matches, then sets the title, icon and labels for the
/// current difficulty. The prepare screen calls ResetRewardINFO again whenever the difficulty
/// changes, and a_iGambleGroupID reads the entry for the last difficulty set. A click goes through
/// TrySelectReward, which puts the card's kind into the delegate's second parameter and executes
/// it. The prepare screen then calls DoSelectReward on every card, so only the matching card shows
/// its selection object.
/// </summary>
[UnityEngine.AddComponentMenu("TMComponent/Raid Reward Slot Ctrl")]
public class TM_RaidRewardSlotCtrl : TM_SimpleComp
{
    protected EventDelegate m_vResponse;

    protected TM_RaidRewardKindType m_eSlotType = TM_RaidRewardKindType.count;
    protected TM_RaidStageDifficulty m_vDifficulty = TM_RaidStageDifficulty.count;

    /// <summary>
    /// One shop entry per difficulty, indexed by the difficulty value and filled by InitRaidReward.
    /// </summary>
    protected TM_ShopData [] m_vDifficultyByReward = new TM_ShopData[(int)TM_RaidStageDifficulty.count];

    [UnityEngine.SerializeField] protected UILocalize m_vTITLE;
    [UnityEngine.SerializeField] protected UILabel [] m_vLABELs;

    [UnityEngine.SerializeField] protected UISprite m_vICON;

    [UnityEngine.SerializeField] protected UnityEngine.GameObject m_vSelectTween;

    /// <summary>
    /// Indexed by reward kind, so the four keys must follow the TM_RaidRewardKindType order.
    /// </summary>
    private string [] kREWARDTITLEs = new string[] { "text_key_ui_weapon_summon_ticket", "text_key_ui_armor_summon_ticket",
                                                      "text_key_ui_subweapon_ticket", "text_key_ui_acaccessory_summon_ticket" };

    public TM_RaidRewardKindType a_eRewardType
    {
        get { return m_eSlotType; }
    }

    /// <summary>
    /// Indexed by reward kind in the same order as the title keys.
    /// </summary>
    private string[] kICONs = new string []     {   "card_weapon_gold", "card_armor_n_weapon_gold", 
                                                    "card_sub_armor_gold", "card_accessory_gold"    };

    protected enum TM_RaidRewardLabel
    {
        rating = 0,
        quantity,
    }

    public int a_iGambleGroupID
    {
        get { return m_vDifficultyByReward[(int)m_vDifficulty] == null && m_vDifficulty != TM_RaidStageDifficulty.count ? 0 : m_vDifficultyByReward[(int)m_vDifficulty].a_iGambleGroupID; }
    }

    // 현재 선택 난이도에 맞게 Label갱신
    public void ResetRewardINFO(TM_RaidStageDifficulty eCurrDifficulty)
    {
        // The difficulty is stored so that a_iGambleGroupID follows the screen's current
        // selection.
        m_vDifficulty = eCurrDifficulty;
        ResetFormatKEY(m_vLABELs[(int)TM_RaidRewardLabel.rating], m_vDifficultyByReward[(int)eCurrDifficulty].a_strContents);
        ResetFormatKEY(m_vLABELs[(int)TM_RaidRewardLabel.quantity], "text_key_ui_format_magnification_val", new object[] { m_vDifficultyByReward[(int)eCurrDifficulty].a_iRank });
    }

	public void InitRaidReward(TM_RaidRewardKindType eTYPE, TM_RaidStageDifficulty eCurrDifficulty, EventDelegate vResponse, TM_ShopBase [] vDATAs)
    {
        // Requires exactly one entry per difficulty. Otherwise the card keeps its defaults and
        // gets no title, icon or response delegate.
        if(vDATAs == null || vDATAs.Length != ((int)TM_RaidStageDifficulty.count))
            return;

        for(TM_RaidStageDifficulty eDifficult = TM_RaidStageDifficulty.very_easy; eDifficult < TM_RaidStageDifficulty.count; ++eDifficult)
        {
            foreach (TM_ShopBase vBASE in vDATAs)
            {
                if ((int)eDifficult != vBASE.a_vShopData.a_btDifficult)
                    continue;

                m_vDifficultyByReward[(int)eDifficult] = vBASE.a_vShopData;
                // When two entries share a difficulty, the first one in the array wins.
                break;
            }
        }

        m_vResponse = vResponse;
        m_eSlotType = eTYPE;
        m_vDifficulty = eCurrDifficulty;

        ResetLocalizeKEY(m_vTITLE, kREWARDTITLEs[(int)eTYPE]);
        m_vICON.spriteName = kICONs[(int)eTYPE];

        ResetRewardINFO(eCurrDifficulty);
	}

    /// <summary>
    /// The selection state is simply whether the selection object is active.
    /// </summary>
    public bool IsSelect { get { return m_vSelectTween.activeSelf; } }

    public void TrySelectReward()
    {
        // Clicking a card that is already selected does nothing.
        if (m_vSelectTween.activeSelf)
            return;

        // Parameter 0 already holds this card from when InitRewards built the delegate. Index 1
        // receives the kind, matching SelectRewardResponse's second argument.
        m_vResponse.parameters[1] = new EventDelegate.Parameter(m_eSlotType);
        ExecDelegate(m_vResponse);
    }

    public bool DoSelectReward(TM_RaidRewardKindType eSelect)
    {
        bool bIsSelect = eSelect == m_eSlotType ? true : false;
        m_vSelectTween.SetActive(bIsSelect);

        return bIsSelect;
    }
}
