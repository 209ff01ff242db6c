/*
 * Shows one row of the arena top-ranking list from a TM_ArenaRankITEMINFO. ResetITEM stores the
 * entry and then refreshes rank, class icon, level, nickname and score in turn, each writing into
 * serialized labels or objects looked up by enum index. Clicking the row asks the account
 * controller to load that character's power info and marks the detail view as shown. The stored
 * entry also backs the nickname and data accessors, so those need ResetITEM to have run with a
 * non-null entry first.
 */
using UnityEngine; //!< 유니티 엔진.

// [ 아레나 메인 상위 랭킹 리스트 아이템 컨트롤 ]
// 계정 단위로 TM_SimpleComp 상속, 챠일드 컨트롤 스크립트
[AddComponentMenu("TMComponent/Arena rank list-item Ctrl")]
class TM_ArenaRankListItemCtrl : TM_SimpleComp
{
#region PROTECTED_VARIABLE
	protected   TM_ArenaRankITEMINFO    m_vInfoDATA      = null;
	protected   bool                    m_isDetailShow   = false;

    [SerializeField]
    protected   UILabel[]               m_vItemLabels    = null;
    [SerializeField]
    protected   GameObject[]            m_vItemClassIcons    = null;
    [SerializeField]
    protected   GameObject[]            m_vRankingShowType   = null;

    protected   enum TM_AreanRankLabels
    {
        Rank = 0,
        NickName,
        Score,
        Level,

        Count
    }

    protected   enum TM_RankingShowType
    {
        Top3_over = 0,
        Top3_under
    }
#endregion // PROTECTED_VARIABLE

#region FUNCTIONS

	public void ResetITEM( TM_ArenaRankITEMINFO vInfoDATA )
	{
		// A null entry is still stored, but nothing is refreshed, so the row keeps whatever text
		// it showed before.
		m_vInfoDATA = vInfoDATA;
		if( null == m_vInfoDATA )
		{
			return;
		}

		ResetRank();
		ResetIcon();
		ResetLevel();
		ResetNickName();
		ResetScore();
	}

	private void ResetRank()
	{
        // Both display variants are hidden first so that exactly one is turned on below.
        foreach( GameObject _item in m_vRankingShowType )
        {
            _item.SetActive( false );
        }

        // Ranks 3 and below use a sprite named from the rank, e.g. rank 2 gives "rank_2"; higher
        // ranks show the number in the Rank label instead.
        if (m_vInfoDATA.m_iRank <= 3)
        {
            m_vRankingShowType[(int)TM_RankingShowType.Top3_over].SetActive(true);
            m_vRankingShowType[(int)TM_RankingShowType.Top3_over].GetComponent<UISprite>().spriteName = "rank_" + m_vInfoDATA.m_iRank.ToString();
        }
        else
        {
            m_vRankingShowType[(int)TM_RankingShowType.Top3_under].SetActive(true);
            ResetFormatKEY(GetLabel(TM_AreanRankLabels.Rank), "text_key_ui_format_val", new object[] { m_vInfoDATA.m_iRank });
        }
	}

	private void ResetIcon()
	{
        for (int i = 0; i < m_vItemClassIcons.Length; ++i)
        {
            // Class types count from 1 while icons count from 0, so class type 1 lights icon 0 and
            // a class type of 0 lights none.
            m_vItemClassIcons[i].SetActive( i == (int)m_vInfoDATA.m_eClassType-1 ? true : false );
        }
	}

	private void ResetLevel()
	{
        TM_LevelData _data = TM_LevelData.ExpToLevelData(m_vInfoDATA.m_lExp);
        ResetFormatKEY(GetLabel(TM_AreanRankLabels.Level), "text_key_ui_format_level", new object[] { _data.a_iLevel });
	}

	private void ResetNickName()
	{
        ResetFormatKEY(GetLabel(TM_AreanRankLabels.NickName), "text_key_ui_format_val", new object[] { m_vInfoDATA.m_strNickName });
	}

	private void ResetScore()
	{
        // The score text is the formatted point value, a space, then the formatted win/lose
        // counts, all placed in one label.
        string _score = string.Format(Localization.Get("text_key_format_score"), m_vInfoDATA.m_iPoint);
        string _winLose = _score + " " + string.Format(Localization.Get("text_key_ui_format_win_lose"), m_vInfoDATA.m_iWin, m_vInfoDATA.m_iLose);

        ResetFormatKEY(GetLabel(TM_AreanRankLabels.Score), "text_key_ui_format_val", new object[] { _winLose });
	}

	public void OnClickDetailInfo()
	{
		if( null == m_vInfoDATA )
		{
			return;
		}

		// The game DB byte is sent as its decimal string with no completion callback, and the flag
		// below is set right away rather than when the request finishes.
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_ARENA_LOAD_CHARPOWERINFO( 
			m_vInfoDATA.m_btGameDB.ToString(), 
			m_vInfoDATA.m_lCharNo, 
			null ) );	
		m_isDetailShow = true;
	}

    private UILabel GetLabel(TM_AreanRankLabels eLABEL)
    {
        // Returns null when the label array is missing or shorter than the enum index.
        return (null != m_vItemLabels && (int)eLABEL < m_vItemLabels.Length) ? m_vItemLabels[(int)eLABEL] : null;
    }
#endregion // FUNCTIONS

#region ACCESSOR
	public bool isDetailShow
	{
		get
		{
			return m_isDetailShow;
		}
		set
		{
			m_isDetailShow = value;
		}
	}

	public string nickname
	{
		get
		{
			return m_vInfoDATA.m_strNickName;
		}
	}

	public TM_ArenaRankITEMINFO a_vInfoDATA
	{
		get
		{
			return m_vInfoDATA;
		}
	}

#endregion // ACCESSOR

} // end class TM_ArenaRankListItemCtrl 
