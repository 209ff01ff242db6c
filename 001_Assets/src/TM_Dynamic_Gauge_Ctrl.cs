/*
 * Drives the billboard over a unit: a gauge, a name label, a team symbol, and a guild mark with a
 * guild name. Callers set a_eUnitType and the use flags. The a_vActive* setters then show team and
 * guild widgets only for TM_UnitType.Char, and only while the matching flag is on. ResetGuildInfo
 * decodes an int symbol ID into one byte per symbol part, looks each part up in the guild chart
 * data, and switches m_bUseGuildSymbol on or off. ResetTeamColor maps a team byte to a sprite and
 * color pair.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Dynamic Gauge Ctrl")]
public class TM_DynamicGaugeCtrl : TM_BillboardCtrl
{
	protected TM_UnitType		m_eUnitType;

	[SerializeField] protected GameObject 		m_vTeamSymbol;
	[SerializeField] protected TM_GaugeCtrl		m_vGaugeCtrl;
	[SerializeField] protected UILabel			m_vNameLabel;

	[SerializeField] protected UISprite[] 		m_vGuildSymbol;
	[SerializeField] protected UILabel 		m_vGuildNameLabel;

    [SerializeField] protected EventDelegate m_vDeleteDelegate;

	protected TM_RelationType   m_eRelationType = TM_RelationType.none;
    protected bool              m_bUseSymbol = true;
    protected bool              m_bUseGuildSymbol = true;

    /// <summary>
    /// These arrays are parallel and indexed by team byte. Team 0 gets the first sprite and the
    /// teal color, and team 1 gets the second sprite and the red color.
    /// </summary>
    private string[] m_vTeamSpriteNames = new string[] { "battle_team_mark_02", "battle_team_mark_01" };
    private Color32[] m_vTeamColors = new Color32[] { new Color32(0, 255, 223, 255), new Color32(231, 0, 43, 255) };

	protected override void Start()
    {
		base.Start ();

		CleanupBundle();
		
		// Transforms in m_vTransform1 are registered with true and those in m_vTransform2 with
		// false.
		foreach(Transform vTransform in m_vTransform1)
		{
			EntryTranform(vTransform, true);
		}

		foreach(Transform vTransform in m_vTransform2)
		{
			EntryTranform(vTransform, false);
		}
	}

	public void SetNameLabel(string strName)
	{
		// A null or empty name leaves the label unchanged.
		if(string.IsNullOrEmpty(strName))
		{
			return;
		}

		// A localization key gets a UILocalize attached so the label follows the key. Any other
		// string is written as plain text.
		if(Localization.Exists(strName))
		{
			UILocalize vLocalize = m_vNameLabel.gameObject.AddComponent<UILocalize>();
			ResetLocalizeKEY(vLocalize, strName);
		}
		else
		{
			m_vNameLabel.text = strName;
		}
	}

    public string a_strNickname
    {
        get { return m_vNameLabel.text; }
        set { m_vNameLabel.text = value; }
    }

	public string a_strGuildName
	{
        get { return m_vGuildNameLabel.text; }
        set { m_vGuildNameLabel.text = value; }
    }

	public bool a_vActiveGauge
	{
		set
		{
			if(m_vGaugeCtrl && m_vGaugeCtrl.gameObject)
			{
				m_vGaugeCtrl.gameObject.SetActive(value);
			}
		}
	}

    public bool a_vActiveSymbol
    {
        set
        {
            if (m_vTeamSymbol == null)
            {
                return;
            }

            // With the use flag off, the symbol is hidden whatever value is passed. Otherwise only
            // character units follow the value.
            if (a_UseSymbol == false)
            {
                m_vTeamSymbol.SetActive(false);
                return;
            }

            switch (a_eUnitType)
            {
                case TM_UnitType.Char:
                    m_vTeamSymbol.SetActive(value);
                    break;
                default:
                    m_vTeamSymbol.SetActive(false);
                    break;
            }
        }
    }

    public bool a_vActiveGuildInfo
    {
        set
        {
			// m_vGuildSymbol must hold at least two entries: index 0 is the mark and index 1 is
			// the frame.
			if ((null == m_vGuildSymbol) || (null == m_vGuildNameLabel))
			{
				return;
			}

            if (m_bUseGuildSymbol == false)
            {
                m_vGuildSymbol[0].gameObject.SetActive(false);
                m_vGuildSymbol[1].gameObject.SetActive(false);
                m_vGuildNameLabel.gameObject.SetActive(false);
                return;
            }

            switch (a_eUnitType)
            {
                case TM_UnitType.Char:
                    m_vGuildSymbol[0].gameObject.SetActive(value);
                    m_vGuildSymbol[1].gameObject.SetActive(value);
                    m_vGuildNameLabel.gameObject.SetActive(value);
                    break;
                default:
                    m_vGuildSymbol[0].gameObject.SetActive(false);
                    m_vGuildSymbol[1].gameObject.SetActive(false);
                    m_vGuildNameLabel.gameObject.SetActive(false);
                    break;
            }

            // On every path past the early returns, the team symbol is moved to local height 420.
            m_vTeamSymbol.transform.localPosition = new Vector3(0, 420, 0);
        }
    }

	public float a_fInitializeValue
	{
		set 
		{
			if(m_vGaugeCtrl != null)
			{
				// InitValue and ResetValue are forwarded as given. Without a gauge, both setters
				// do nothing.
				m_vGaugeCtrl.InitValue(value);
			}
		}
	}

	public float a_fResetValue
	{
		set 
		{
			if(m_vGaugeCtrl != null)
			{
				m_vGaugeCtrl.ResetValue(value);
			}
		}
	}

	public TM_RelationType a_eRelationType
	{
		get
		{
			return m_eRelationType;
		}
		set
		{
			m_eRelationType = value;
		} 
	}

	public TM_UnitType a_eUnitType
	{
		get
		{
			return m_eUnitType;
		}
		set
		{
			m_eUnitType = value;
		} 
	}
	
	public void ExeuteDeleteDelegate()
    {
        ExecDelegate(m_vDeleteDelegate);
    }

    public void ResetTeamColor(byte btTeam)
    {
        // Only team bytes 0 and 1 exist in the tables, and any other value changes nothing. The
        // name color is set even when the team symbol has no UISprite.
        if (0 > btTeam || m_vTeamColors.Length <= btTeam) { return; }

        if ((null == m_vTeamSymbol) || (null == m_vNameLabel)) { return; }
        m_vNameLabel.color = m_vTeamColors[btTeam];

        UISprite vSprite = m_vTeamSymbol.GetComponent<UISprite>();
        if (null == vSprite) { return; }

        vSprite.spriteName = m_vTeamSpriteNames[btTeam];
        vSprite.color = m_vTeamColors[btTeam];
    }

    public void ResetGuildInfo(string strGuildName, int iGuildSymbolID, bool bUse = true)
    {
        // An empty name, a negative ID or bUse false hides all guild widgets and clears
        // m_bUseGuildSymbol, so later a_vActiveGuildInfo calls keep them hidden.
        if (string.IsNullOrEmpty(strGuildName) == true || 0 > iGuildSymbolID || bUse == false)
        {
            for (int i = 0; i < m_vGuildSymbol.Length; i++)
            {
                m_vGuildSymbol[i].gameObject.SetActive(false);
            }
            m_vGuildNameLabel.gameObject.SetActive(false);
            m_bUseGuildSymbol = false;
            return;
        }

        m_bUseGuildSymbol = true;
        for (int i = 0; i < m_vGuildSymbol.Length; i++)
        {
            m_vGuildSymbol[i].gameObject.SetActive(true);
        }
        m_vGuildNameLabel.gameObject.SetActive(true);

        // The name is wrapped in angle brackets, so "Alpha" becomes "<Alpha>".
        a_strGuildName = string.Format("<{0}>", strGuildName);

        // GetBytes splits the ID into four bytes in machine byte order. Each part's enum value
        // picks which byte indexes that part's table.
        byte[] btGuildSymbol = System.BitConverter.GetBytes(iGuildSymbolID);

        // mark
        TM_GuildSymbolPartType eType = TM_GuildSymbolPartType.Mark;
        TM_GuildSymbolMarkData vMarkData = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][btGuildSymbol[(int)eType]] as TM_GuildSymbolMarkData;
        m_vGuildSymbol[0].spriteName = vMarkData.a_strMarkSpriteName;

        // mark_color
        eType = TM_GuildSymbolPartType.Mark_color;
        TM_GuildSymbolColorData vMarkColorData = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][btGuildSymbol[(int)eType]] as TM_GuildSymbolColorData;
        m_vGuildSymbol[0].color = vMarkColorData.a_vColor;

        // frame
        eType = TM_GuildSymbolPartType.Frame;
        // 0.5.6.2 버전에서 프레임 개수를 줄였기 때문에 예전 코드를 수정해줌
        if (btGuildSymbol[(int)eType] >= TM_GuildChartDataMgr.m_dicSymbolDATA[eType].Count)
        {
            // A frame byte past the end of the frame table falls back to entry 0, so the lookup
            // always finds an entry.
            btGuildSymbol[(int)eType] = 0;
        }
        TM_GuildSymbolFrameData vFrameData = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][btGuildSymbol[(int)eType]] as TM_GuildSymbolFrameData;
        m_vGuildSymbol[1].spriteName = vFrameData.a_strFrameSpriteName;

        // frame_color
        eType = TM_GuildSymbolPartType.Frame_color;
        TM_GuildSymbolColorData vFrameColorData = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][btGuildSymbol[(int)eType]] as TM_GuildSymbolColorData;
        m_vGuildSymbol[1].color = vFrameColorData.a_vColor;
    }

    /// <summary>
    /// a_vActiveSymbol reads this flag. It does not change the symbol until that setter runs again.
    /// </summary>
    public bool a_UseSymbol
    {
        get { return m_bUseSymbol; }
        set { m_bUseSymbol = value; }
    }

    public bool a_UseGuildSymbol
    {
        get { return m_bUseGuildSymbol; }
        set { m_bUseGuildSymbol = value; }
    }

    /// <summary>
    /// Exposes the base class field m_fDockingPOS.
    /// </summary>
    public float a_fDockingPos
    {
        get { return m_fDockingPOS; }
        set { m_fDockingPOS = value; }
    }
}
