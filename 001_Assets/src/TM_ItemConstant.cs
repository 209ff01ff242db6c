/// <summary>
/// Holds item limits as const ints, which are copied into each caller at compile time, and sets
/// m_eRARE_ITEM_GRADE to legend.
/// </summary>
public static class TM_ItemConstant
{
    public const int m_iREINFORCE_TRANSCENDENCE = 8;
    public const int m_iREINFORCE_MAX = 9;
    public const int m_iMAX_GROWTH_SLOT = 10;
    public const int m_iMAX_UPGRADE = 20;
    public const int m_iMAX_TRANSCEND = 10;
    public const TM_ItemGradeType m_eRARE_ITEM_GRADE = TM_ItemGradeType.legend;
}
