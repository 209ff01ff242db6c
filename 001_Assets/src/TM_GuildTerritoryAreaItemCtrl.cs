/*
 * Shows one territory entry on the guild territory map. ResetITEM stores the map data and a click
 * delegate, picks a stage ID by war state, and writes the title, occupying guild, symbol and
 * territory points into paired widgets. It then calls ResetTarget, which shows target markers from
 * the guild's shared two-slot target array and the member's position. OnClickTarget adds or
 * removes this territory in those two slots and sends both slots to the server in a coroutine.
 * ResetTarget, OnClickTarget and GetTargetState read m_vDATA, so ResetITEM must have run first.
 */
using UnityEngine;

public class TM_GuildTerritoryAreaItemCtrl : TM_SimpleComp
{
	/// <summary>
	/// Run by OnClickITEM, which first overwrites its first parameter with this item.
	/// </summary>
	protected EventDelegate m_vItemReactionDelegate = null;

	protected TM_GuildTerritoryMapData m_vDATA = null;
	[SerializeField] protected UILocalize[] m_vTitleKEYs = null;
	[SerializeField] protected TM_StageCtrl m_vStageCTRL = null;
	[SerializeField] protected GameObject[] m_vSelect = null;

	[SerializeField] protected UILabel[] m_vOccupyGuildName = null;
	[SerializeField] protected UISprite[] m_vSymbol = null;
	[SerializeField] protected UILabel[] m_vTerriPoint = null;
	[SerializeField] protected GameObject m_vPlunderWarning = null;

	protected enum TM_TerritoryItemType
	{
		enable = 0,
		disable = 1,
	}

	[SerializeField] protected GameObject[] m_vTargets = null;
	[SerializeField] protected GameObject m_vTargetMark = null;
	protected enum TM_SymbolByState
	{
		Mark_Active = 0,
		Frame_Active = 1,
		Mark_InActive = 2,
		Frame_InActive = 3,
	}

	// Public Member Functions
	public void ResetITEM(TM_GuildTerritoryMapData vDATA,
		EventDelegate vItemReActionDelegate)
	{
		// A null argument returns early, so the item keeps its previous data and delegate.
		if (vDATA == null)
			return;
		if (vItemReActionDelegate == null)
			return;
		m_vDATA = vDATA;
		m_vItemReactionDelegate = vItemReActionDelegate;

		// Only the Territory and Plunder states set a stage ID. In any other state the stage
		// control keeps whatever ID it already had.
		switch (TM_AccountCtrl.a_eWarState)
		{
			case TM_GuildWarState.Territory: 
			{
				// 점령전
				m_vStageCTRL.a_iStageID = vDATA.a_iTerritoryStageID;
				break;
			}
			case TM_GuildWarState.Plunder:
			{
				// 약탈전
				m_vStageCTRL.a_iStageID = vDATA.a_iPlunderStageID;
				break;
			}
		}

		// 지형명
		ResetLocalizeKEY(m_vTitleKEYs[0], vDATA.a_strMapNameKEY);
		ResetLocalizeKEY(m_vTitleKEYs[1], vDATA.a_strMapNameKEY);

		// 점령정보
		if (vDATA.a_vOccupyDATA != null
			&& string.IsNullOrEmpty(vDATA.a_vOccupyDATA.a_strGuildName) == false)
		{
			// 길드명
			string strGuildName = vDATA.a_vOccupyDATA.a_strGuildName;
			// Reached only when occupy data exists and has a non-empty guild name. Symbols are
			// re-enabled here because the no-occupant branch hides them.
			ResetFormatKEY(m_vOccupyGuildName[0],
				"text_key_ui_format_val", strGuildName);
			ResetFormatKEY(m_vOccupyGuildName[1],
				"text_key_ui_format_val", strGuildName);

			// 심볼
			int iSymbol = vDATA.a_vOccupyDATA.a_iSymbol;
			for (int i = 0; i < m_vSymbol.Length; i++)
				m_vSymbol[i].gameObject.SetActive(true);
			// ResetSymbol writes to indices 0 to 3 of m_vSymbol, following TM_SymbolByState, so
			// the array needs at least four elements.
			ResetSymbol(iSymbol);

			// 영역포인트
			int iTerriPoint = vDATA.a_vOccupyDATA.a_iTerriPoint;

			ResetFormatKEY(m_vTerriPoint[0],
				"text_key_ui_format_wealth", iTerriPoint);
			ResetFormatKEY(m_vTerriPoint[1],
				"text_key_ui_format_wealth", iTerriPoint);
		}
		// 점령정보가 없으면...
		else
		{
			// 길드명
			ResetFormatKEY(m_vOccupyGuildName[0], "text_key_ui_guild_territory_no_occupy");
			ResetFormatKEY(m_vOccupyGuildName[1], "text_key_ui_guild_territory_no_occupy");
			
			// 심볼
			for (int i = 0; i < m_vSymbol.Length; i++)
				m_vSymbol[i].gameObject.SetActive(false);

			// 영역포인트
			ResetFormatKEY(m_vTerriPoint[0], "text_key_ui_format_wealth", string.Empty);
			// The wealth format stays, but its value is blank.
			ResetFormatKEY(m_vTerriPoint[1], "text_key_ui_format_wealth", string.Empty);
		}

		// Runs after m_vDATA is assigned, because ResetTarget compares against its ID.
		ResetTarget();
	}
	
	public void ResetTarget()
	{
		for (int i = 0; i < m_vTargets.Length; i++)
		{
			m_vTargets[i].SetActive(false);
		}

		// This territory counts as a target if either of the guild's two slots holds its ID.
		bool bTarget = (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[0] == m_vDATA.a_iID) ||
			(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[1] == m_vDATA.a_iID);
		// Owners always see target control 0, with the mark showing bTarget. Member, elder and
		// subowner see control 1 only when targeted. Any other position leaves all target controls
		// hidden.
		switch (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition)
		{
			case TM_GuildMemberPositionType.owner:
				m_vTargets[0].SetActive(true);
				m_vTargetMark.SetActive(bTarget);
				break;
			case TM_GuildMemberPositionType.member:
			case TM_GuildMemberPositionType.elder:
			case TM_GuildMemberPositionType.subowner:
				m_vTargets[1].SetActive(bTarget);
				break;
		}
	}

	// 심볼 설정
	private void ResetSymbol(int iSymbol)
	{
		// Each symbol part is one byte of the int, picked by the part type's integer value. For
		// example, 0x00010203 gives bytes 3,2,1,0 on a little-endian platform. Part values must
		// therefore lie within 0 to 3.
		byte[] bSymbol = System.BitConverter.GetBytes(iSymbol);
		// 마크
		var ePartType = TM_GuildSymbolPartType.Mark;
		var vMarkDATA = TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType][bSymbol[(int)ePartType]] as TM_GuildSymbolMarkData;
		m_vSymbol[(int)TM_SymbolByState.Mark_Active].spriteName = vMarkDATA.a_strMarkSpriteName;
		m_vSymbol[(int)TM_SymbolByState.Mark_InActive].spriteName = vMarkDATA.a_strMarkSpriteName;
		// (색상)
		ePartType = TM_GuildSymbolPartType.Mark_color;
		var vMarkColorDATA = TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType][bSymbol[(int)ePartType]] as TM_GuildSymbolColorData;
		m_vSymbol[(int)TM_SymbolByState.Mark_Active].color = vMarkColorDATA.a_vColor;
		m_vSymbol[(int)TM_SymbolByState.Mark_InActive].color = vMarkColorDATA.a_vColor;

		// 프레임
		ePartType = TM_GuildSymbolPartType.Frame;
		// If the frame byte is at or above the number of frame entries, entry 0 is used instead.
		if (bSymbol[(int)ePartType] >= TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType].Count)
			bSymbol[(int)ePartType] = 0;
		var vFrameDATA = TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType][bSymbol[(int)ePartType]] as TM_GuildSymbolFrameData;
		m_vSymbol[(int)TM_SymbolByState.Frame_Active].spriteName = vFrameDATA.a_strFrameSpriteName;
		m_vSymbol[(int)TM_SymbolByState.Frame_InActive].spriteName = vFrameDATA.a_strFrameSpriteName;
		// (색상)
		ePartType = TM_GuildSymbolPartType.Frame_color;
		var vFrameColorDATA = TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType][bSymbol[(int)ePartType]] as TM_GuildSymbolColorData;
		m_vSymbol[(int)TM_SymbolByState.Frame_Active].color = vFrameColorDATA.a_vColor;
		m_vSymbol[(int)TM_SymbolByState.Frame_InActive].color = vFrameColorDATA.a_vColor;
	}

	public void RestOccupyGuildInfo()
	{
	
	}

	// 지역선택함수
	public void OnClickITEM()
	{
		if (m_vItemReactionDelegate == null)
			return;
		// Requires the delegate to have at least one parameter. The receiver gets this item as its
		// argument.
		m_vItemReactionDelegate.parameters[0] = new EventDelegate.Parameter(this);
		ExecDelegate(m_vItemReactionDelegate);
	}
	
	public void OnClickTarget()
	{
		if (m_vTargetMark == null)
			return;

		// Example with this ID 5. With slots [0,7], slot 0 becomes 5. With [5,7], the third branch
		// clears slot 0. With [3,7], the last branch returns without saving. With [0,5], the
		// fourth branch clears slot 1.
		if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[0] == 0 &&
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[1] != m_vDATA.a_iID)
		{
			// (1)번 자리에 설정
			m_vTargetMark.SetActive(true);
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[0] = m_vDATA.a_iID;
		}
		else if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[1] == 0 &&
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[0] != m_vDATA.a_iID)
		{
			// (2)번 자리에 설정
			m_vTargetMark.SetActive(true);
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[1] = m_vDATA.a_iID;
		}
		// (1)번 자리에 있으면
		else if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[0] == m_vDATA.a_iID)
		{
			// 해제
			m_vTargetMark.SetActive(false);
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[0] = 0;
		}
		// (2)번 자리에 있으면
		else if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[1] == m_vDATA.a_iID)
		{
			// 해제
			m_vTargetMark.SetActive(false);
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[1] = 0;
		}
		// 이미 두곳에 타겟이 설정되있으면...
		else if ((TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[0] != 0 &&
				TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[0] != m_vDATA.a_iID) ||
			(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[1] != 0 &&
				TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[1] != m_vDATA.a_iID))
			return;

		// Reached after any set or clear, and sends both slots together.
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_RECOMMANDTERRITORY(
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[0],
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[1], null));
	}
	public void OnSelectNotify(bool bSelect)
	{
		// Index 0 is the selected look and index 1 the unselected one. Exactly one of them is
		// active.
		m_vSelect[0].SetActive(bSelect);
		m_vSelect[1].SetActive(!bSelect);
	}

	public void OnPlunderWarningNotify(bool bEnalbe)
	{
		if (m_vPlunderWarning)
			m_vPlunderWarning.SetActive(bEnalbe);
	}

	public int GetTargetState()
	{
		if (m_vTargets == null || m_vTargets.Length < 2)
			return 0;

		// Control 1 is active only for a non-owner whose guild targets this territory. Only then
		// is the plunder stage ID returned, otherwise 0.
		if (m_vTargets[1].activeSelf)
			return m_vDATA.a_iPlunderStageID;

		return 0;
	}


	// Accessor
	public TM_StageCtrl a_vStageCTRL
	{
		get { return m_vStageCTRL; }
	}
	public TM_GuildTerritoryMapData a_vDATA
	{
		get { return m_vDATA; }
	}
}
