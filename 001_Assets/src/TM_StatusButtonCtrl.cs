using UnityEngine;

/// <summary>
/// RU : 장비 카테고리 상태 버튼 관련 클래스
/// ENG : Equip category status button related class
/// JPN : 装備カテゴリ状態ボタン関連クラス
/// </summary>
[AddComponentMenu("TMComponent/StatusButton Ctrl")]
public class TM_StatusButtonCtrl : TM_SimpleComp
{
    protected int m_iButtonIndex;
    /// <summary>
    /// Stays at count until a caller assigns a_eStatusType, and is passed to SelectStatusButton as
    /// is.
    /// </summary>
    protected TM_StatusType m_eStatusType = TM_StatusType.count;

    protected byte m_btType;                     // RU : 어떤 장비 버튼이 눌렸는지 타입 체크
    protected GameObject m_vParent;             // RU : 삭제할 스크롤뷰 부모

    // RU : UI Label
    // ENG : Label
    // JPN : Label
    [SerializeField] protected UILabel m_vLabel;

    public int a_iIndex { get { return m_iButtonIndex; } set { m_iButtonIndex = value; } }
    public TM_StatusType a_eStatusType { get { return m_eStatusType; } set { m_eStatusType = value; } }
    public byte a_btType { get { return m_btType; } set { m_btType = value; } }
    public GameObject a_vParent { get { return m_vParent; } set { m_vParent = value; } }

    public void Onclick()
    {
        TM_ItemAtlasUI _vItemAtlasUI = TM_UIBase.a_vCurrentUI as TM_ItemAtlasUI;
        // Click does nothing unless the item atlas UI is current.
        if (_vItemAtlasUI == null) return;

        // Selection must change first so the grade and level text is localized for the new button.
        _vItemAtlasUI.SelectStatusButton(m_iButtonIndex, m_eStatusType);
        _vItemAtlasUI.SettingGradeLevelUpgradeLocalize();
    }

    public void OnClickCategoryGroupSet()
    {
        TM_ItemAtlasUI _vItemAtlasUI = TM_UIBase.a_vCurrentUI as TM_ItemAtlasUI;
        if (_vItemAtlasUI == null) return;

        // The selection is reset before the scroll view parent is destroyed. A null parent leaves
        // the view in place.
        _vItemAtlasUI.ResetSelectEquip(m_btType, m_iButtonIndex);

        if (m_vParent != null) 
            TM_UIBase.a_vCurrentUI.DestroyUI(m_vParent);
    }

    public void ResetLabel(string strFormat)
    {
        m_vLabel.text = Localization.Get(strFormat);
    }

    public void ResetFormatLabel(string strFormat, int iIndex)
    {
        ResetFormatKEY(m_vLabel, strFormat, iIndex);
    }

    public void ResetText(string strKey)
    {
        m_vLabel.text = Localization.Get(strKey);
    }
}
