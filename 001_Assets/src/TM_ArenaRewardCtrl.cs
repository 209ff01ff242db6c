/*
 * Drives the weekly reward panel of the arena main screen for one selected league tier.
 * ResetWeeklyRewardCtrl is the single entry point: it records the tier and its selection marks,
 * then redraws the title, the remaining time and the ten basic reward rows. The tier buttons call
 * it with a fixed league, the tier button toggles the tier list popup, and close destroys the
 * panel through the current UI. The remaining time must be set through a_fRewardRemainTime before
 * a refresh, because it is only read when the panel is redrawn.
 */
using UnityEngine; //!< 유니티 엔진.

//[ 아레나 메인에서 주간 보상 컨트롤러 ]
// 계정 단위로 TM_SimpleComp 상속, 챠일드 컨트롤 스크립트
[AddComponentMenu("")]
public class TM_ArenaRewardCtrl : TM_SimpleComp
{
#region PROTECTD_VARIABLE
    /// <summary>
    /// Seconds until the weekly reward, written by the setter and formatted only during
    /// ResetWeeklyRewardCtrl, so it does not count down on its own.
    /// </summary>
    protected   float                m_fRewardRemainTime = 0.0f;

    [SerializeField]
    protected   UILabel[]            m_vWeeklyRewardCtrlLabels       = null;
    [SerializeField]
    protected   GameObject[]         m_vBasicRewardGoldICONs         = null;
    [SerializeField]
    protected   GameObject[]         m_vBasicRewardOdinICONs         = null;
    [SerializeField]
    protected   BoxCollider2D        m_vPopupListCollider            = null;
    [SerializeField]
    protected   GameObject           m_vPopupTierList                = null;
    [SerializeField]
    protected   GameObject[]         m_vPopupTierSelectedMarks       = null;

    protected   TM_ArenaLeagueType   m_eCurrentSelectedLeague        = TM_ArenaLeagueType.None;

    /// <summary>
    /// Mirrors the order of m_vWeeklyRewardCtrlLabels: title, remaining time, ten reward names at 2
    /// to 11, then ten reward values at 12 to 21.
    /// </summary>
    protected enum TM_RewardLabels
    {
        BasicTitleName = 0,
        RemainTime,

        BasicRewardName01,
        BasicRewardName02,
        BasicRewardName03,
        BasicRewardName04,
        BasicRewardName05,
        BasicRewardName06,
        BasicRewardName07,
        BasicRewardName08,
        BasicRewardName09,
        BasicRewardName10,

        BasicRewardValue01,
        BasicRewardValue02,
        BasicRewardValue03,
        BasicRewardValue04,
        BasicRewardValue05,
        BasicRewardValue06,
        BasicRewardValue07,
        BasicRewardValue08,
        BasicRewardValue09,
        BasicRewardValue10
    }
#endregion // PROTECTD_VARIABLE

#region PRIVATE_VARIABLE
    /// <summary>
    /// Indexed by the league's integer value to get the tier name key for the title.
    /// </summary>
    private string[] m_strTierNameKEYs = new string[] { "text_key_tier_bronze"
                                                      , "text_key_tier_silver"
                                                      , "text_key_tier_gold"
                                                      , "text_key_tier_diamond"
                                                      , "text_key_tier_platinum"
                                                      , "text_key_tier_legend"
                                                      , "text_key_tier_master" };

    /// <summary>
    /// Indexed by the reward type's integer value to get the reward name key.
    /// </summary>
    private string[] m_strRewardTypeNameKEYs = new string[] { "text_key_ui_gold"
                                                            , "text_key_ui_odin" };
#endregion // PRIVATE_VARIABLE

#region FUNCTIONS
    /// <summary>
    /// Selection runs first because the title and reward rows below all read
    /// m_eCurrentSelectedLeague.
    /// </summary>
    public void ResetWeeklyRewardCtrl(TM_ArenaLeagueType eLeagueType)
    {
        PopupListItemSelect(eLeagueType);
        ResetTitle();
        ResetRewardRemainTime();
        ResetBasicRewards();
    }

    private void ResetTitle()
    {
        ResetFormatKEY(GetLabel(TM_RewardLabels.BasicTitleName), "text_key_ui_format_val", new object[] { Localization.Get(m_strTierNameKEYs[(int)m_eCurrentSelectedLeague]) });
    }

    private void ResetRewardRemainTime()
    {
        string _strRemainTime = string.Empty;
        
        // Seconds are dropped and zero parts skipped, e.g. 90061 seconds gives 1 day, 1 hour, 1
        // minute, and anything under 60 seconds yields an empty string.
        System.TimeSpan _vTimeSpan = System.TimeSpan.FromSeconds(m_fRewardRemainTime);

        if (0 < _vTimeSpan.Days)
        {
            _strRemainTime += string.Format(Localization.Get("text_key_days"), _vTimeSpan.Days); /* 00 day */
        }

        if (0 < _vTimeSpan.Hours)
        {
            _strRemainTime += string.Format(Localization.Get("text_key_hours"), _vTimeSpan.Hours); /* 00 hour */
        }

        if (0 < _vTimeSpan.Minutes)
        {
            _strRemainTime += string.Format(Localization.Get("text_key_minutes"), _vTimeSpan.Minutes); /* 00 mintues */
        }

        ResetFormatKEY(GetLabel(TM_RewardLabels.RemainTime), "text_key_remain_time", new object[] { _strRemainTime });
    }

    private void ResetBasicRewards()
    {
        TM_1vs1ArenaRewardData[] _vRewardDATA = TM_1vs1ArenaRewardData.GetDATA(m_eCurrentSelectedLeague);
        // Only a table of exactly ten rows is drawn; any other size leaves the previous rewards on
        // screen.
        if( null == _vRewardDATA || !( 0 < _vRewardDATA.Length ) || !( _vRewardDATA.Length == 10 ) )
        {
            return;
        }

        for( int i=0; i<_vRewardDATA.Length; ++i )
        {
            // Name labels start at BasicRewardName01, so row i = 3 writes label index 5.
            ResetFormatKEY(GetLabel((TM_RewardLabels)((int)TM_RewardLabels.BasicRewardName01 + i)), "text_key_ui_format_val", new object[] { Localization.Get(m_strRewardTypeNameKEYs[(int)_vRewardDATA[i].a_eRewardType]) });

            int _iReward = 0;
            bool _isGoldIcon = false;
            // Gold rows show the gold amount with the gold icon; Odin rows show the Odin amount
            // with the Odin icon.
            switch( _vRewardDATA[i].a_eRewardType )
            {
                case TM_ArenaRewardType.Gold:
                    _iReward = _vRewardDATA[i].a_iRewardGold;
                    _isGoldIcon = true;
                    break;
                case TM_ArenaRewardType.Odin:
                    _iReward = _vRewardDATA[i].a_iRewardOdin;
                    _isGoldIcon = false;
                    break;
            }
            // Value labels start at BasicRewardValue01 (index 12), so row i = 3 writes label 15.
            ResetFormatKEY(GetLabel((TM_RewardLabels)((int)TM_RewardLabels.BasicRewardValue01 + i)), "text_key_ui_format_wealth", new object[] { _iReward });
            // Both icon arrays are indexed by row, so each needs at least ten entries.
            m_vBasicRewardGoldICONs[i].SetActive(_isGoldIcon);
            m_vBasicRewardOdinICONs[i].SetActive(!_isGoldIcon);
        }
    }

    private void PopupListItemSelect( TM_ArenaLeagueType eTYPE )
    {
        // Reselecting the same league skips the marks and title here; the caller still redraws the
        // title and rewards.
        if( m_eCurrentSelectedLeague == eTYPE )
        {
            return;
        }

        m_eCurrentSelectedLeague = eTYPE;

        for (TM_ArenaLeagueType i = TM_ArenaLeagueType.Bronze; (int)i < 7; ++i )
        {
            // Selection marks are only updated when exactly seven are assigned, one per tier from
            // Bronze.
            if (null != m_vPopupTierSelectedMarks && m_vPopupTierSelectedMarks.Length == 7)
            {
                m_vPopupTierSelectedMarks[(int)i].SetActive((eTYPE == i) ? true : false);
            }
        }

        ResetFormatKEY(GetLabel(TM_RewardLabels.BasicTitleName), "text_key_ui_format_val", new object[] { Localization.Get(m_strTierNameKEYs[(int)m_eCurrentSelectedLeague]) });
    }
#endregion //FUNCTIONS

#region HANDLER_REWARD
    public void OnTierChange()
    {
        // Each press flips the tier list popup between shown and hidden.
        m_vPopupTierList.SetActive(!m_vPopupTierList.activeSelf);
    }

    public void OnClickBronze()
    {
        ResetWeeklyRewardCtrl(TM_ArenaLeagueType.Bronze);
    }

    public void OnClickSilver()
    {
        ResetWeeklyRewardCtrl(TM_ArenaLeagueType.Silver);
    }

    public void OnClickGold()
    {
        ResetWeeklyRewardCtrl(TM_ArenaLeagueType.Gold);
    }

    public void OnClickDiamond()
    {
        ResetWeeklyRewardCtrl(TM_ArenaLeagueType.Diamond);
    }

    public void OnClickPlatinum()
    {
        ResetWeeklyRewardCtrl(TM_ArenaLeagueType.Platinum);
    }

    public void OnClickLegend()
    {
        ResetWeeklyRewardCtrl(TM_ArenaLeagueType.Legend);
    }

    public void OnClickMaster()
    {
        ResetWeeklyRewardCtrl(TM_ArenaLeagueType.Master);
    }

    public void OnClickClose()
    {
        // Closing asks the current UI to destroy this panel's GameObject.
        TM_UIBase.a_vCurrentUI.DestroyUI( gameObject );
    }

#endregion // HADLER_REWARD

#region ACCESSOR
    public float a_fRewardRemainTime
    {
        set
        {
            m_fRewardRemainTime = value;
        }
    }
    
    private UILabel GetLabel(TM_RewardLabels eLABEL)
    {
        return (null != m_vWeeklyRewardCtrlLabels && (int)eLABEL < m_vWeeklyRewardCtrlLabels.Length) ? m_vWeeklyRewardCtrlLabels[(int)eLABEL] : null;
    }
#endregion // ACCESSOR
} // end class TM_ArenaRewardCtrl
