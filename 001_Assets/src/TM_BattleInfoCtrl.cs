/*
 * Runs a battle-info panel with five category tabs and two menu tabs. Both selections are kept as
 * integers, and UpdateExplain picks the explanation text from them. Each public Select method
 * ignores a click on the tab already selected, and otherwise stores the new tab, refreshes the
 * text and toggles the tab objects.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/BattleInfo Ctrl")]
public class TM_BattleInfoCtrl : TM_SimpleComp
{
    /// <summary>
    /// Field 입니다.
    /// </summary>
    private int m_iCurrentCategory;
    private int m_iCurrentMenu;
    /// <summary>
    /// Indexed by the current category, so categories must map to 0..4.
    /// </summary>
    private string[] m_strBattleInfoExplainKey = new string[5]
    {
        "text_key_day_dungeon_battleinfo_explain1",
        "text_key_day_dungeon_battleinfo_explain2",
        "text_key_day_dungeon_battleinfo_explain3",
        "text_key_day_dungeon_battleinfo_explain4",
        "text_key_day_dungeon_battleinfo_explain5",
    };

    [SerializeField]
    protected GameObject[] m_vCategoryEnable;
    [SerializeField]
    protected GameObject[] m_vCategoryDisable;
    [SerializeField]
    protected GameObject[] m_vBattleWay;
    [SerializeField]
    protected GameObject[] m_vStateBonus;
    [SerializeField]
    protected UILabel m_vExplainLabel;

    protected override void Awake()
    {
        base.Awake();
        // Both indices start at 0, so the first category's explanation shows; the tab objects are
        // left as set in the scene until the first selection.
        UpdateExplain();
    }

    private void UpdateCategory(TM_BattleInfo eType)
    {
        m_iCurrentCategory = (int)eType;

        UpdateExplain();

        // m_vCategoryDisable must be at least as long as m_vCategoryEnable; each index shows its
        // enabled object when selected and its disabled object otherwise.
        for(int i = 0; i < m_vCategoryEnable.Length; i++)
        {
            m_vCategoryEnable[i].SetActive(i == m_iCurrentCategory ? true : false);
            m_vCategoryDisable[i].SetActive(i == m_iCurrentCategory ? false : true);
        }
    }

    private void UpdateMenu(TM_BattleInfoList eType)
    {
        m_iCurrentMenu = (int)eType;

        UpdateExplain();

        // For each index, the battle-way object is on only when selected and the state-bonus
        // object only when not. For example, menu 1 turns on m_vBattleWay[1] and m_vStateBonus[0].
        for(int i = 0; i < m_vBattleWay.Length; i++)
        {
            m_vBattleWay[i].SetActive(i == m_iCurrentMenu ? true : false);
            m_vStateBonus[i].SetActive(i == m_iCurrentMenu ? false : true);
        }
    }

    private void UpdateExplain()
    {
        // Menu 0 shows the selected category's text; any other menu shows the same state-bonus
        // text for every category.
        if (m_iCurrentMenu == 0)
        {
            m_vExplainLabel.text = Localization.Get(m_strBattleInfoExplainKey[m_iCurrentCategory]);
        }
        else
        {
            m_vExplainLabel.text = Localization.Get("text_key_day_dungeon_statebonus_explain1");
        }
    }

    public void SelectDayDungeonDisable()
    {
        // The constants in these guards must equal the integer that UpdateCategory or UpdateMenu
        // stores for the matching enum member, or a repeated click would redo the update.
        if (m_iCurrentCategory == 0)
            return;

        UpdateCategory(TM_BattleInfo.tm_daydungeon);
    }
    public void SelectTowerOfKayaDisable()
    {
        if (m_iCurrentCategory == 1)
            return;

        UpdateCategory(TM_BattleInfo.tm_tower_of_kaya);
    }
    public void SelectRaidDisable()
    {
        if (m_iCurrentCategory == 2)
            return;

        UpdateCategory(TM_BattleInfo.tm_raid);
    }
    public void SelectBattleFieldDisable()
    {
        if (m_iCurrentCategory == 3)
            return;

        UpdateCategory(TM_BattleInfo.tm_battlefield);
    }
    public void SelectSuppressionDisable()
    {
        if (m_iCurrentCategory == 4)
            return;

        UpdateCategory(TM_BattleInfo.tm_suppression);
    }
    public void SelectBattleWay()
    {
        if (m_iCurrentMenu == 0)
            return;

        UpdateMenu(TM_BattleInfoList.tm_Battleway);
    }
    public void SelectStatBonus()
    {
        if (m_iCurrentMenu == 1)
            return;

        UpdateMenu(TM_BattleInfoList.tm_statbonus);
    }
}
