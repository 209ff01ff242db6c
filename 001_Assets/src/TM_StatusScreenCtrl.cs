/*
 * Fills an NGUI grid with status buttons for the item atlas UI, one button per grade, level or
 * upgrade step. Each spawned prefab's TM_StatusButtonCtrl gets a label, an index and a status
 * type, and the object is stored in the atlas UI's a_vStatusItem list. DeleteAllStatusItem
 * destroys and empties that list. The reset does not remove earlier buttons, so the list must be
 * cleared before refilling or the buttons pile up. In package mode, CalcGrade narrows the grade
 * range using the ChemiPackage chart rows for the selected group.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// RU : Grid에 등급, 레벨, 강화 NGUI 프리팹을 붙인다
/// ENG : Paste the rating, level, and hardened NGUI prefab into the Grid
/// JPN : Gridに等級、レベル、強化NGUIプレハブを貼り付けます
/// </summary>
[AddComponentMenu("TMComponent/StatusScreen Ctrl")]
public class TM_StatusScreenCtrl : TM_SimpleComp
{
    #region CONST
    /// <summary>
    /// This is the highest grade. Grade buttons run from here down to 1, and CalcGrade starts its
    /// minimum search at this value.
    /// </summary>
    private const     int             m_iGradeItemCount     = 8;

    /// <summary>
    /// Upgrade buttons run from this value down to 0 inclusive, which makes 11 buttons.
    /// </summary>
    private const     int             m_iUpgradeItemCount   = 10;

    // RU : static 프로퍼티
    static   private  int             m_iLevelItemCount     = 20;
    /// <summary>
    /// Static, so all instances share it. Each level fill overwrites it with 20 or 40.
    /// </summary>
    static    public  int      a_iLevelItemCount { get { return m_iLevelItemCount; } set { m_iLevelItemCount = value; } }
    #endregion

    /// <summary>
    /// Spawned buttons are parented here, and the grid is repositioned after every fill.
    /// </summary>
    [SerializeField]     protected    UIGrid            m_vGrid;                    // RU : NGUI Grid 컴포넌트
    /// <summary>
    /// Resized only when grade buttons are built in package mode.
    /// </summary>
    [SerializeField]     protected    UISprite          m_vBackGroundUI;    // RU : NGUI 백그라운드
    /// <summary>
    /// Disabled for grade buttons in package mode and enabled otherwise.
    /// </summary>
    [SerializeField]     protected    UIScrollView      m_vScrollView;         // RU : NGUI 스크롤뷰

    private   TM_StatusType        m_eStatusType = TM_StatusType.count;



    #region FUNCTION IN MEMBER
    /// <summary>
    /// The type is stored even when the current UI is not the item atlas UI; in that case nothing
    /// is spawned.
    /// </summary>
    public void ResetStatusScreenCtrl(TM_StatusType eType)
    {
        m_eStatusType = eType;
        TM_ItemAtlasUI _vItemAtlasUI = TM_UIBase.a_vCurrentUI as TM_ItemAtlasUI;
        if (null == _vItemAtlasUI) return;

        switch (m_eStatusType)
        {
            case TM_StatusType.grade:
                //[상세장비창 -> 지급인 장비 리스트를 출력할때는 차트에 있는 단계만 출력한다.]
                int iMinGrade = TM_ItemAtlasUI.a_eAtlasType == TM_AtlasType.package ? CalcGrade(TM_ChemiGradeLevel.min) : 0;
                // Outside package mode the bounds 0 and 8 let every grade from 1 to 8 through.
                int iMaxGrade = TM_ItemAtlasUI.a_eAtlasType == TM_AtlasType.package ? CalcGrade(TM_ChemiGradeLevel.max) : m_iGradeItemCount;

                //スクロールできるようにして
                m_vScrollView.enabled = TM_ItemAtlasUI.a_eAtlasType == TM_AtlasType.package ? false : true;

                for (int i = m_iGradeItemCount; i > 0; i--)
                {
                    // Example: if the chart grades for the group span 2 to 4, CalcGrade gives 3
                    // and 5, so only buttons 5, 4 and 3 are built.
                    if (i < iMinGrade || i > iMaxGrade) continue;

                    GameObject _vStatusGrid = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_status_item", m_vGrid.transform);
                    // A failed spawn is skipped, so fewer buttons than the range may appear.
                    if (null == _vStatusGrid) continue;

                    TM_StatusButtonCtrl _vStatusButtonGrade = _vStatusGrid.GetComponent<TM_StatusButtonCtrl>();
                    if (null == _vStatusButtonGrade)
                    {
                        // A prefab without the button component is destroyed at once, so it never
                        // enters a_vStatusItem.
                        TM_UIBase.a_vCurrentUI.DestroyUI(_vStatusGrid);
                    }
                    else
                    {
                        _vStatusButtonGrade.ResetLabel("text_key_rarity" + i.ToString());
                        _vStatusButtonGrade.a_iIndex = i;
                        _vStatusButtonGrade.a_eStatusType = TM_StatusType.grade;
                        // Registration is what lets DeleteAllStatusItem find this button later.
                        _vItemAtlasUI.a_vStatusItem.Add(_vStatusGrid);
                    }
                }

                //[상세장비창 -> 지급인 장비 리스트 일때는 지급된 장비만 보여줌] 추가하고 레벨을 강제로 레벨을 조정하여 바로 나타남 처리
                if (TM_ItemAtlasUI.a_eAtlasType == TM_AtlasType.package)
                {
                    // This uses the grade range, not the number of buttons actually spawned.
                    // Example: min 3, max 5, cellHeight 60 gives (5-3+1)*60+20 = 200.
                    int iBackGroundSize = ((iMaxGrade - iMinGrade) + 1) * (int)m_vGrid.cellHeight + 20;
                    m_vBackGroundUI.height = iBackGroundSize;
                }
                break;
            case TM_StatusType.level:
                // A selected grade of 8 gives 40 level buttons; any other grade gives 20.
                m_iLevelItemCount = _vItemAtlasUI.a_iCurrentSelectGrade == 8 ? 40 : 20;

                for (int i = m_iLevelItemCount; i >= 1; i--)
                {
                    GameObject _vStatusGrid = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_status_item", m_vGrid.transform);
                    if (null == _vStatusGrid) continue;

                    TM_StatusButtonCtrl _vStatusButtonLevel = _vStatusGrid.GetComponent<TM_StatusButtonCtrl>();
                    if (null == _vStatusButtonLevel)
                    {
                        TM_UIBase.a_vCurrentUI.DestroyUI(_vStatusGrid);
                    }
                    else
                    {
                        _vStatusButtonLevel.ResetFormatLabel("text_key_ui_format_level", i);
                        _vStatusButtonLevel.a_iIndex = i;
                        _vStatusButtonLevel.a_eStatusType = TM_StatusType.level;
                        _vItemAtlasUI.a_vStatusItem.Add(_vStatusGrid);
                    }
                }
                break;
            case TM_StatusType.upgrade:
                // The upgrade loop includes 0, unlike the grade and level loops, which stop at 1.
                for (int i = m_iUpgradeItemCount; i >= 0; i--)
                {
                    GameObject _vStatusGrid = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_status_item", m_vGrid.transform);
                    if (null == _vStatusGrid) continue;

                    TM_StatusButtonCtrl _vStatusButtonUpgrade = _vStatusGrid.GetComponent<TM_StatusButtonCtrl>();
                    if (null == _vStatusButtonUpgrade)
                    {
                        TM_UIBase.a_vCurrentUI.DestroyUI(_vStatusGrid);
                    }
                    else
                    {
                        _vStatusButtonUpgrade.ResetFormatLabel("text_key_ui_format_plus_val", i);
                        _vStatusButtonUpgrade.a_iIndex = i;
                        _vStatusButtonUpgrade.a_eStatusType = TM_StatusType.upgrade;
                        _vItemAtlasUI.a_vStatusItem.Add(_vStatusGrid);
                    }
                }
                break;
        }
        // Set for every type, even when no button was spawned.
        m_vGrid.repositionNow = true;
    }

    public void DeleteAllStatusItem()
    {
        TM_ItemAtlasUI _vItemAtlasUI = TM_UIBase.a_vCurrentUI as TM_ItemAtlasUI;
        if (null == _vItemAtlasUI) return;

        // Each object is destroyed through the atlas UI, and the list is then cleared so it never
        // holds destroyed entries.
        for (int i = 0; i < _vItemAtlasUI.a_vStatusItem.Count; i++)
            _vItemAtlasUI.DestroyUI(_vItemAtlasUI.a_vStatusItem[i]);

        _vItemAtlasUI.a_vStatusItem.Clear();
    }

    /// <summary>
    /// Scans every ChemiPackage chart row whose group ID matches the ID of the selected
    /// category/group entry. It keeps the lowest or highest grade and returns it plus one. It
    /// returns 0 when the chart or the atlas UI is missing. If no row matches, min yields 9 and max
    /// yields 1.
    /// </summary>
    protected int CalcGrade(TM_ChemiGradeLevel eType)
    {
        //지급 아이템 DB 가져오기.
        TM_ChartDB _vPACKAGE_ChartDB = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>(TM_ChartType.ChemiPackage);
        Dictionary<int, TM_ChartData> _dicChartDATA = (_vPACKAGE_ChartDB != null) ? _vPACKAGE_ChartDB.GetDIC() : null;

        //지급 장비
        TM_ItemAtlasUI _vITEM_ATLAS = TM_UIBase.a_vCurrentUI as TM_ItemAtlasUI;

        // RU : null Check !
        // ENG : null Check !
        // JPN : null Check !
        if (null == (object)_dicChartDATA || null == _vITEM_ATLAS) return 0;

        // RU : 현재 선택된 ItemType
        // ENG : The currently selected ItemType
        // JPN : 現在選択中のItemType
        int _iType = TM_ItemGroupData.a_dicCategoryDATA[_vITEM_ATLAS.a_iCurrentSelectCategory][_vITEM_ATLAS.a_iCurrentSelectGroup].a_iID;

        // RU : max ~ 큰수가 주어진다
        // ENG : max ~ a big fraction is given
        // JPN : max ~大きいな数が与えられる
        int _iGradeMin = m_iGradeItemCount;

        // RU : min ~ 작은수가 주어진다
        // ENG : min ~ a small fraction is given
        // JPN : min ~小さな数が与えられる
        int _iGradeMax = 0;

        // The foreach casts each chart value to TM_ChemiPackage, so any value of another type
        // throws InvalidCastException.
        foreach (TM_ChemiPackage _PackageData in _dicChartDATA.Values)
        {
            if (null == _PackageData || _PackageData.a_iGroupID != _iType) continue;

            switch (eType)
            {
                case TM_ChemiGradeLevel.min: { if (_iGradeMin > _PackageData.a_iGrade) _iGradeMin = _PackageData.a_iGrade; } break;
                case TM_ChemiGradeLevel.max: { if (_iGradeMax < _PackageData.a_iGrade) _iGradeMax = _PackageData.a_iGrade; } break;
            }
        }
        // Both results are shifted up by one; for example, a chart grade of 2 becomes button index
        // 3.
        return (eType == TM_ChemiGradeLevel.min) ? (_iGradeMin + 1) : (_iGradeMax + 1);
    }
    #endregion
}
