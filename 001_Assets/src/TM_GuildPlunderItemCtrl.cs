/*
 * Fills one row of a guild territory plunder-result list and lets the player strike back from it.
 * ResetCTRL stores the result, then paints both guilds' names and symbols and picks the button
 * text, backboard color and result icon by whether the entry was a defense or an offense.
 * OnRevenge reads the guild UI's selected territory area, records the stage, territory and target
 * guild on the shared account and network controllers, then asks the guild UI to set up a session.
 * That session calls back DoGuildPlunderStart, which runs the plunder request coroutine, and its
 * reply handler loads the stage scene.
 */
using UnityEngine;

public class TM_GuildPlunderItemCtrl 
	: TM_SimpleComp
{
	/// <summary>
	/// Kept for OnRevenge, which reads its point value and guild number.
	/// </summary>
	protected TM_GuildTerriPlunderResultData	m_vPlunderResultDATA;
	protected TM_GuildTerritoryMapData			m_vMapDATA;

	/// <summary>
	/// Both symbol arrays must hold exactly two sprites, index 0 for the mark and index 1 for the
	/// frame, or ResetSymbol leaves them untouched.
	/// </summary>
	[SerializeField]
	protected UISprite[]		m_vOurGuildSymbol;
	[SerializeField]
	protected UISprite[]		m_vOtherGuildSymbol;
	[SerializeField]
	protected UISprite[]		m_vResultICONs;
	/// <summary>
	/// Index 0 shows our guild's name and index 1 shows the other guild's name.
	/// </summary>
	[SerializeField]
	protected UILabel[]			m_vGuildName;
	[SerializeField]
	protected GameObject		m_vShortCutButton;
	[SerializeField]
	protected UILocalize		m_vShortCutButtonLabel;
    [SerializeField]
    protected UISprite          m_vShortCutButtonIcon;
    [SerializeField]
    protected UILabel           m_vShortCutButtonValue;

    [SerializeField]
    protected UISprite          m_vBackboard;

    /// <summary>
    /// Index 0 is used for defense entries and index 1 for offense entries.
    /// </summary>
    [SerializeField]
    protected Color32[]         m_vBackboardColor;

	public void
		ResetCTRL(
		TM_GuildTerriPlunderResultData vDATA, 
		TM_GuildTerritoryMapData vMapDATA
		)
	{
		m_vPlunderResultDATA	= vDATA;
		m_vMapDATA = vMapDATA;

		// Our guild's name and symbol come from the account controller, and the opponent's come
		// from the result data.
		this.ResetGuildName(
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName, 
			vDATA.a_strGuildName
			);

        this.ResetSymbol(
            m_vOurGuildSymbol,
            TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iSymbolID
            );

        this.ResetSymbol(
			m_vOtherGuildSymbol,
			vDATA.a_iSymbolID
			);

		this.ResetType(
			vDATA.m_eType,
			vDATA.a_eResult
			);
	}

    private void
        ResetSymbol(UISprite[] vSymbol, int iSymbolID)
    {
        if (null == vSymbol || vSymbol.Length != 2)
        {
            return;
        }

        // The symbol ID packs one table key per byte. Each part's enum value is used as an index
        // into these bytes, so it picks which byte holds that part's key.
        byte[] SYMBOL = System.BitConverter.GetBytes(iSymbolID);

        //mark
        TM_GuildSymbolPartType ePART = TM_GuildSymbolPartType.Mark;
        TM_GuildSymbolMarkData vMARK = TM_GuildChartDataMgr.m_dicSymbolDATA[ePART][SYMBOL[(int)ePART]] as TM_GuildSymbolMarkData;
        (vSymbol[0].GetComponent<UISprite>()).spriteName = vMARK.a_strMarkSpriteName;

        //mark color
        ePART = TM_GuildSymbolPartType.Mark_color;
        TM_GuildSymbolColorData vMarkColor = TM_GuildChartDataMgr.m_dicSymbolDATA[ePART][SYMBOL[(int)ePART]] as TM_GuildSymbolColorData;
        (vSymbol[0].GetComponent<UISprite>()).color = vMarkColor.a_vColor;

        //frame
        ePART = TM_GuildSymbolPartType.Frame;
        // A frame byte beyond the frame table falls back to entry 0. With five frames, a byte of 7
        // becomes 0.
        if (SYMBOL[(int)ePART] >= TM_GuildChartDataMgr.m_dicSymbolDATA[ePART].Count)
        {
            SYMBOL[(int)ePART] = 0;
        }
        TM_GuildSymbolFrameData vFRAME = TM_GuildChartDataMgr.m_dicSymbolDATA[ePART][SYMBOL[(int)ePART]] as TM_GuildSymbolFrameData;
        (vSymbol[1].GetComponent<UISprite>()).spriteName = vFRAME.a_strFrameSpriteName;

        //frame color
        ePART = TM_GuildSymbolPartType.Frame_color;
        TM_GuildSymbolColorData vFrameColor = TM_GuildChartDataMgr.m_dicSymbolDATA[ePART][SYMBOL[(int)ePART]] as TM_GuildSymbolColorData;
        (vSymbol[1].GetComponent<UISprite>()).color = vFrameColor.a_vColor;
    }

    private void
		ResetGuildName(string strOurGuildName, string strOtherGuildName)
	{
		// Both names must be non-empty, or neither label changes.
		if (null == m_vGuildName || m_vGuildName.Length != 2)
		{
			return;
		}

		if(string.IsNullOrEmpty(strOurGuildName) || string.IsNullOrEmpty(strOtherGuildName))
		{
			return;
		}

		this.ResetFormatKEY(
			m_vGuildName[0],
			"text_key_ui_format_val",
			new object[] { strOurGuildName }
			);

		this.ResetFormatKEY(
			m_vGuildName[1],
			"text_key_ui_format_val",
			new object[] { strOtherGuildName }
			);
	}

	private void
		ResetType(TM_GuildTerriPlunderType eType, TM_GuildTerriPlunderResultType eResult)
	{
		switch(eType)
		{
		case TM_GuildTerriPlunderType.Defense:
			// The shortcut button is only relabelled when it is already active, and this method
			// never shows or hides it.
			if(m_vShortCutButton.activeSelf)
			{
				this.ResetLocalizeKEY(
					m_vShortCutButtonLabel,
					"text_key_guild_territory_revenge"
					);

                if (m_vShortCutButtonIcon)
                {
                    m_vShortCutButtonIcon.gameObject.SetActive(true);
                    // With at least one territory key, the button shows the key icon and "X1".
                    // With none, it shows the odin icon and "X100".
                    m_vShortCutButtonIcon.spriteName = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetKey(TM_KeyType.Territory) > 0 ? TM_ResourceData.GetIconKeyData(TM_ResourceType.Territory_key) : TM_ResourceData.GetIconKeyData(TM_ResourceType.odin);
                    
                }

                if (m_vShortCutButtonValue)
                {
                    m_vShortCutButtonValue.gameObject.SetActive(true);
                    m_vShortCutButtonValue.text = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetKey(TM_KeyType.Territory) > 0 ? "X1" : "X100";
                }

            }

            m_vBackboard.color = m_vBackboardColor[0];

			switch (eResult)
			{
				// On Fail only icon 1 is shown, and on Success only icon 0. Any other result
				// leaves the icons as they were.
				case TM_GuildTerriPlunderResultType.Fail:
                    m_vResultICONs[0].gameObject.SetActive(false);
                    m_vResultICONs[1].gameObject.SetActive(true);
					// Defense results flip the icon vertically, while offense results set no flip.
					m_vResultICONs[1].flip = UIBasicSprite.Flip.Vertically;
					break;
				case TM_GuildTerriPlunderResultType.Success:
                    m_vResultICONs[0].gameObject.SetActive(true);
                    m_vResultICONs[1].gameObject.SetActive(false);
					m_vResultICONs[0].flip = UIBasicSprite.Flip.Vertically;
					break;
			}

			break;
		case TM_GuildTerriPlunderType.Offense:
			if(m_vShortCutButton.activeSelf)
			{
                this.ResetLocalizeKEY(
					m_vShortCutButtonLabel,
					"text_key_guild_re_plunder"
					);
                if (m_vShortCutButtonIcon)
                {
                    m_vShortCutButtonIcon.gameObject.SetActive(true);
                    m_vShortCutButtonIcon.spriteName = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetKey(TM_KeyType.Territory) > 0 ? TM_ResourceData.GetIconKeyData(TM_ResourceType.Territory_key) : TM_ResourceData.GetIconKeyData(TM_ResourceType.odin);
                }

                if (m_vShortCutButtonValue)
                {
                    m_vShortCutButtonValue.gameObject.SetActive(true);
                    m_vShortCutButtonValue.text = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetKey(TM_KeyType.Territory) > 0 ? "X1" : "X100";
                }
			}

            m_vBackboard.color = m_vBackboardColor[1];

			switch (eResult)
			{
				case TM_GuildTerriPlunderResultType.Fail:
                    m_vResultICONs[0].gameObject.SetActive(false);
                    m_vResultICONs[1].gameObject.SetActive(true);
					// The flip is reset explicitly because a vertical flip from an earlier defense
					// call on this row would otherwise persist.
					m_vResultICONs[1].flip = UIBasicSprite.Flip.Nothing;
					break;
				case TM_GuildTerriPlunderResultType.Success:
                    m_vResultICONs[0].gameObject.SetActive(true);
                    m_vResultICONs[1].gameObject.SetActive(false);
					m_vResultICONs[0].flip = UIBasicSprite.Flip.Nothing;
					break;
			}
			break;
		}
	}
	
	#region [.Button Event Functions.]
	public void
		OnRevenge()
	{
		// Revenge needs a stored result with a positive point value.
		if (null == m_vPlunderResultDATA || m_vPlunderResultDATA.a_iPoint <= 0)
		{
			return;
		}

		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if (null == vGuildUI)
		{
			return;
		}
		
		TM_GuildTerritoryInnerFrame vInnerFrame = vGuildUI.a_vCurrView.a_vCurrInnerFrame as TM_GuildTerritoryInnerFrame;
		// The inner frame must have a selected area with a stage controller, since both the stage
		// ID and the area are passed on.
		if (null == vInnerFrame || null == vInnerFrame.a_vCurrSelectedArea || null == vInnerFrame.a_vCurrSelectedArea.a_vStageCTRL)
		{
			return;
		}

		TM_ResMGR.a_inst.a_vNetworkCtrl.ResetMapID(vInnerFrame.a_vCurrSelectedArea.a_vStageCTRL.a_iStageID);
		// The area's ID is narrowed to a byte when stored.
		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSelectedTerritoryID = (byte)vInnerFrame.a_vCurrSelectedArea.a_vDATA.a_iID;
		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lPlunderGuildID = m_vPlunderResultDATA.a_iGuildNo;

		// CreateEventDelegate binds the callback by method name. Renaming DoGuildPlunderStart
		// breaks the binding, and the argument order must match its parameters.
		vGuildUI.PlunderInitGameSession(
			CreateEventDelegate(
			this,
			"DoGuildPlunderStart", 
			new object[]{ 
				vGuildUI,
				vInnerFrame.a_vCurrSelectedArea
			}
		)
		);
	}
	#endregion //.Button Event Functions.

	#region [.PlunderFunctions.]
	/// <summary>
	/// Returns true when the account's territory-key resource is below the use cost of the first
	/// plunder stage found. It returns false when the stage chart is missing or has no plunder
	/// stage. For example, 0 keys against a cost of 1 gives true.
	/// </summary>
	protected bool
		GetCurrentCostState()
	{
		TM_ChartDB vStageChartDB = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>(TM_ChartType.Stage);
		var vDIC = null == vStageChartDB ? null : vStageChartDB.GetDIC();

		if (null == vDIC)
		{
			return false;
		}

		var vStageDIC = vStageChartDB.GetDIC();
		// Only the first plunder-type stage met in enumeration order is compared, because the loop
		// returns immediately.
		foreach (TM_StageData vStageDATA in vStageDIC.Values)
		{
			if (null == vStageDATA || vStageDATA.a_eType != TM_StageType.plunder)
			{
				continue;
			}

			return TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.Territory_key) < vStageDATA.a_lUseAdventurePoint;
		}

		return false;
	}
	
	private void
		DoGuildPlunderStart(TM_GuildUI vUI, TM_GuildTerritoryAreaItemCtrl vAreaCtrl)
	{
		// The cost flag is worked out at call time, so it reflects the key count at that moment.
		// OnPlunderStart is bound by name in the same way as the revenge callback.
		StartCoroutine(
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_PLUNDER_START(
			vAreaCtrl.a_vStageCTRL.a_iStageID,
			this.GetCurrentCostState(),
			true,
			CreateEventDelegate(
			this, 
			"OnPlunderStart", 
			new object[]{ 
				vAreaCtrl 
			}
		)
		)
		);
	}
	
	private void
		OnPlunderStart(TM_GuildTerritoryAreaItemCtrl vAreaCtrl)
	{
		// Runs after the plunder-start request replies and opens the selected area's stage.
		vAreaCtrl.a_vStageCTRL.LoadScene();
	}
	#endregion //.PlunderFunctions.
}
