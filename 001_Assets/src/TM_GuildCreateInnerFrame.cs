/*
 * Drives the guild creation screen, shown only while the player has no guild. ResetInnerFrame
 * rebuilds the symbol tab grid and the labels, and shows one of two create buttons depending on
 * gold. Recruit choices (region, type, level) and symbol choices (mark, mark color, frame, frame
 * color) are kept as indices in m_iGuildRecruit and m_btSymbolCustom. The arrow buttons and the
 * grid item callbacks update those indices, and OnTryGuildCreate reads them. OnTryGuildCreate
 * checks the name and the required stage, packs the four symbol bytes into one int, and starts the
 * create-guild request coroutine.
 */
using UnityEngine;
using System.Collections.Generic;
///<summary>
///<para>
/// '길드 생성' 화면에 대한 Control Class입니다.
///</para>
///</summary>
[AddComponentMenu("")]
public class TM_GuildCreateInnerFrame : TM_GuildViewInnerFrameBase
{
	/// <summary>
	/// Each value indexes m_vCreateInnerLabels, so the inspector array must be in this order; Count
	/// is the expected array length.
	/// </summary>
	protected enum TM_CreateInnerLabel { GuildName_Len = 0, Recruit_Region, Recruit_Type, Recruit_Level, Create_Condition, Create_Price, Count};

	/// <summary>
	/// Tab object currently shown. OnChangeCustomTab compares against it to skip rebuilding the
	/// grid when the same tab is clicked again.
	/// </summary>
	protected GameObject m_vCurrCustomTab;
	[SerializeField] protected TM_GuildSymbolPartType m_eCurrShowTab;
	[SerializeField] protected UIInput m_vInputGuildName;
	[SerializeField] protected UISprite[] m_vSymbol;
	[SerializeField] protected UILabel[] m_vCreateInnerLabels;
	[SerializeField] protected GameObject[] m_vCustomTabs;
	[SerializeField] protected UIPanel m_vPanel;
	[SerializeField] protected UIScrollView m_vScrollView;
	[SerializeField] protected UIGrid m_vGrid;
	[SerializeField] protected GameObject[] m_vCreateButton; /// 0 : Affordable, 1 : Not Affordable
	
	/// <summary>
	/// Indexed by the integer value of TM_GuildRecruitCondition in DoCalcIndex, so that enum's
	/// order must match this layout. Entries start at 0, the first chart entry of each condition.
	/// </summary>
	protected int[] m_iGuildRecruit = new int[3];///0 : region, 1 : type, 2 : level
	
	/// <summary>
	/// Indexed by the integer value of TM_GuildSymbolPartType in ResetITEM, and packed in this byte
	/// order into the symbol ID by OnTryGuildCreate.
	/// </summary>
	protected byte[] m_btSymbolCustom = new byte[4]; /// 0 : Mark, 1 : Mark color, 2 : Frame, 3 : Frame color
	
	private const string m_strGuildListItem = "Prefabs/UI/Guild/ui_guild_list_item";
	private const string m_strCustomItem = "Prefabs/UI/Guild/ui_guild_symbol_item";
	
	public override void ResetInnerFrame(TM_GuildBaseView vParentView)
	{
		base.ResetInnerFrame(vParentView);
		// Returns when a guild is already present, so the creation screen is only filled for
		// players without one.
		if (null == m_vParentView || null != a_vGUILD) { return; }
		
		// On the first call this builds the grid for the saved tab. Later calls return early
		// inside OnChangeCustomTab when that tab is still current, keeping the existing grid.
		OnChangeCustomTab(m_vCustomTabs[(int)m_eCurrShowTab]);
		ResetinnerLables();
		
		long iGold = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources( TM_ResourceType.gold );
		long iGuildCreatePrice = TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.CreatePrice];
		// Example: 900 gold against a price of 1000 makes this false, so button 1 (not affordable)
		// is shown and button 0 is hidden.
		bool bHaveMoney = (iGold >= iGuildCreatePrice) ? true : false;
		m_vCreateButton[0].SetActive(bHaveMoney);
		m_vCreateButton[1].SetActive(!bHaveMoney);
	}
	
	private void ResetinnerLables()
	{
		// The chart's maximum name length caps typing in the input, and the same value is the
		// divisor shown in the length label.
		if( m_vInputGuildName ) { m_vInputGuildName.characterLimit = TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.GuildNameMaxlen]; }
		ResetFormatKEY(m_vCreateInnerLabels[(int)TM_CreateInnerLabel.GuildName_Len], "text_key_ui_format_val_per_val", new object[] { m_vInputGuildName.value.Length, TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.GuildNameMaxlen] });
		int iGuildCreatePrice = TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.CreatePrice];
		TM_StageData rcStage = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.TryCreateRequireStage]);
		string strStageCondition = (rcStage != null) ? Localization.Get(rcStage.a_strNameKey) : string.Empty;
		// The condition label is hidden when the stage chart entry is missing or its localized
		// name is empty, rather than showing a notice with a blank stage.
		if(string.IsNullOrEmpty(strStageCondition) == true )
		{
			m_vCreateInnerLabels[(int)TM_CreateInnerLabel.Create_Condition].gameObject.SetActive(false);
		}
		else
		{
			ResetFormatKEY(m_vCreateInnerLabels[(int)TM_CreateInnerLabel.Create_Condition], "text_key_ui_create_guild_price_notice", new object[] { iGuildCreatePrice, strStageCondition  });
		}
		
		// Reads the chart entries at the current recruit indices. On first open these are all 0,
		// so the first entry of each list is shown.
		TM_GuildRecruitRegionData rcRegion = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitRegionData>(TM_GuildRecruitCondition.Recruit_Region, m_iGuildRecruit[0]);
		TM_GuildRecruitTypeData rcType = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitTypeData>(TM_GuildRecruitCondition.Recruit_Type, m_iGuildRecruit[1]);
		TM_GuildRecruitLevelData rcLevel = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitLevelData>(TM_GuildRecruitCondition.Recruit_Level, m_iGuildRecruit[2]);
		
		if(rcRegion != null) { ResetFormatKEY(m_vCreateInnerLabels[(int)TM_CreateInnerLabel.Recruit_Region], rcRegion.a_strRegionNameKEY, new object[]{string.Empty}); }
		if(rcType != null) { ResetFormatKEY(m_vCreateInnerLabels[(int)TM_CreateInnerLabel.Recruit_Type], rcType.a_strTypeNameKEY, new object[]{string.Empty}); }
		if(rcLevel != null) { ResetFormatKEY(m_vCreateInnerLabels[(int)TM_CreateInnerLabel.Recruit_Level], "text_key_ui_format_val", new object[]{rcLevel.a_iLevel}); }
		ResetFormatKEY(m_vCreateInnerLabels[(int)TM_CreateInnerLabel.Create_Price], "text_key_ui_format_wealth", new object[]{TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.CreatePrice]});
	}

	public void OnGuildNameDuplicationCheck(UIInput vInput)
	{
		// Empty input is ignored. Otherwise the value is logged and the field is cleared.
		if( null == vInput || 0 >= vInput.value.Length ) { return; }
		
		Debug.Log(vInput.value);
		
		vInput.value = string.Empty;
	}
	
	public void UpdateGuildNameLength(UIInput vInput)
	{
		if( null == vInput ) { return; }
		// Updates the "current/max" label as the user types, for example a 3-character name with a
		// maximum of 8 gives 3 and 8 as the format values.
		ResetFormatKEY(m_vCreateInnerLabels[(int)TM_CreateInnerLabel.GuildName_Len], "text_key_ui_format_val_per_val", new object[] { vInput.value.Length, TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.GuildNameMaxlen] });
	}

	/// <summary>
	/// 소속지역 다음 버튼을 눌렀을때 호출하는 함수.
	/// </summary>
	public void OnRecruitRegionNext() { DoCalcIndex(TM_GuildRecruitCondition.Recruit_Region, 1); }

	/// <summary>
	/// 소속지역 이전 버튼을 눌렀을때 호출하는 함수.
	/// </summary>
	public void OnRecruitRegionPrev() { DoCalcIndex(TM_GuildRecruitCondition.Recruit_Region, -1); }

	/// <summary>
	/// 길드 레벨 다음 버튼을 눌렀을때 호출하는 함수.
	/// </summary>		
	public void OnRecruitLevelNext() { DoCalcIndex(TM_GuildRecruitCondition.Recruit_Level, 1); }

	/// <summary>
	/// 길드 레벨 이전 버튼을 눌렀을때 호출하는 함수.
	/// 1씩 감소
	/// </summary>
	public void OnRecruitLevelPrev() { DoCalcIndex(TM_GuildRecruitCondition.Recruit_Level, -1); }

	/// <summary>
	/// 길드 형태 선택시 다음 버튼을 눌렀을때 호출하는 함수
	/// </summary>		
	public void OnRecruitTypeNext() { DoCalcIndex(TM_GuildRecruitCondition.Recruit_Type, 1); }

	/// <summary>
	/// 길드 형태 선택시 이전 버튼을 눌렀을때 호출하는 함수.
	/// </summary>	
	public void OnRecruitTypePrev() { DoCalcIndex(TM_GuildRecruitCondition.Recruit_Type, -1); }

	/// <summary>
	/// 길드 형태, 레벨, 지역 선택시 현재 데이터 인덱스 계산 함수,
	/// </summary>
	/// <param name="eType"> 선택 타입. </param>
	/// <param name="iValue"> 다음, 이전버튼 플러스 마이너스 결정 값. </param>
	private void DoCalcIndex(TM_GuildRecruitCondition eType, int iValue)
	{
		// The index wraps in both directions. With 5 entries, Prev from 0 gives -1, which becomes
		// 4, and Next from 4 gives 5, which becomes 0.
		m_iGuildRecruit[(int)eType] += iValue;
		
		if(m_iGuildRecruit[(int)eType] < 0) { m_iGuildRecruit[(int)eType] = TM_GuildChartDataMgr.m_dicRecruitConditionDATA[eType].Count - 1; }
		if(m_iGuildRecruit[(int)eType] >= TM_GuildChartDataMgr.m_dicRecruitConditionDATA[eType].Count) { m_iGuildRecruit[(int)eType] = 0; }
		// Loaded as the base chart type and cast per case below, so the entries stored for each
		// condition must be of the matching recruit data type.
		TM_ChartData rcData = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_ChartData>(eType ,m_iGuildRecruit[(int)eType]);
		
		switch( eType )
		{
		case TM_GuildRecruitCondition.Recruit_Region: ResetFormatKEY(m_vCreateInnerLabels[(int)TM_CreateInnerLabel.Recruit_Region], (rcData as TM_GuildRecruitRegionData).a_strRegionNameKEY, new object[] { string.Empty }); break;
		case TM_GuildRecruitCondition.Recruit_Level: ResetFormatKEY(m_vCreateInnerLabels[(int)TM_CreateInnerLabel.Recruit_Level], "text_key_ui_format_val", new object[] { (rcData as TM_GuildRecruitLevelData).a_iLevel }); break;
		case TM_GuildRecruitCondition.Recruit_Type: ResetFormatKEY(m_vCreateInnerLabels[(int)TM_CreateInnerLabel.Recruit_Type], (rcData as TM_GuildRecruitTypeData).a_strTypeNameKEY, new object[] { string.Empty }); break;
		}
	}
	
	public void OnChangeCustomTab(GameObject vTab)
	{
		if( null == vTab ) { return; }
		// Clicking the already active tab does nothing, so the grid is not rebuilt.
		if( m_vCurrCustomTab == vTab ) { return; }
		
		// Finds which of the four tab objects was clicked and makes its part type current. If no
		// tab matches, the previous type stays and the grid is rebuilt for it.
		for(TM_GuildSymbolPartType eType = TM_GuildSymbolPartType.Mark; (int)eType < 4; eType++)
		{
			if(m_vCustomTabs[(int)eType] != vTab) { continue; }
			m_vCurrCustomTab = vTab;
			m_eCurrShowTab = eType;
			break; 
		}
		ClearCustom();
		EntryCustom();
	}
	
	public void OnTryGuildCreate(UIInput vInput)
	{
		// The name must be non-empty and no longer than the chart maximum; otherwise a one-button
		// message box is shown and nothing is sent.
		if( null == vInput ||
		   string.IsNullOrEmpty( vInput.value ) ||
		   vInput.value.Length > TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.GuildNameMaxlen])
		{
			TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.OneButton, Localization.Get("text_key_guild_name_over_len"), new string[]{ "text_key_ui_ok" }, null, true );
			return;
		}
		
		TM_StageData rcData = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.TryCreateRequireStage]);
		// When the required stage has no chart entry, the stage check is skipped entirely.
		if(rcData != null)
		{
			bool bClear = false;
			TM_StageDB db = null;
			// Checks the first three character slots. Any one of them having the stage cleared as
			// Perfect, Good or NotBad is enough, and bClear is never reset once set.
			for(byte i = 0; i < 3; i++)
			{
				TM_CharacterDB rcCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB(i);
				db = rcCharacterDB.GetStageDB(rcData.a_iID);
				
				switch(db.a_eResult)
				{
				case TM_StageResult.Perfect:
				case TM_StageResult.Good:
				case TM_StageResult.NotBad: bClear = true; break;
				}
			}
			
				
			if(bClear == false)
			{
				string strMSG = string.Format(Localization.Get("text_key_ui_guild_create_require"), Localization.Get(rcData.a_strNameKey));
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, strMSG, new string[]{"text_key_ui_ok"}, null, true);
				return;
			}
		}
		
		int iGuildCost = TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.CreatePrice];
		// Packs the four part indices into one int in platform byte order. On a little-endian
		// device, mark 2, mark color 1, frame 3, frame color 0 gives 0x00030102 = 196866.
		// TM_GuildInManagementInnerFrame.ResetSymbol unpacks it with BitConverter.GetBytes.
		int iSymbolID = System.BitConverter.ToInt32(new byte[]{ m_btSymbolCustom[0], m_btSymbolCustom[1], m_btSymbolCustom[2], m_btSymbolCustom[3] }, 0);
		// Recruit type and level indices are narrowed to byte for the request, while the region
		// index is passed as an int.
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_CREATE_GUILD(iGuildCost, vInput.value, TM_GuildType.normal, iSymbolID, m_iGuildRecruit[0], (byte)m_iGuildRecruit[1], (byte)m_iGuildRecruit[2]));
	}
	
	private void ClearCustom()
	{
		List<Transform> vList = m_vGrid.GetChildList();
		// Removes every current grid item before EntryCustom adds the items for the newly selected
		// part.
		foreach(Transform trDATA in vList) { TM_UIBase.a_vCurrentUI.DestroyUI(trDATA.gameObject); }	
	}

	private void EntryCustom()
	{
		string strMethod = string.Empty;
		// Picks the handler name for the current part. It is bound by name through
		// CreateEventDelegate, so renaming one of the four On...Select methods breaks item clicks
		// without a compile error.
		switch(m_eCurrShowTab)
		{
		case TM_GuildSymbolPartType.Mark: strMethod = "OnSymbolMarkSelect"; break;
		case TM_GuildSymbolPartType.Frame: strMethod = "OnSymbolFrameSelect"; break;
		case TM_GuildSymbolPartType.Mark_color: strMethod = "OnSymbolMarkColorSelect"; break;
		case TM_GuildSymbolPartType.Frame_color: strMethod = "OnSymbolFrameColorSelect"; break;
		}
		// The item list comes from the symbol chart for the current part, one grid item per entry.
		ResetITEM(TM_GuildChartDataMgr.m_dicSymbolDATA[m_eCurrShowTab], strMethod);
	}
	
	private void ResetITEM(List<TM_ChartData> vDATA, string strMethod)
	{
		for(byte i = 0; i < vDATA.Count; i++)
		{
			// Each item is named after its index. Items that fail to load or lack
			// TM_GuildSymbolItemCtrl are skipped and leave a gap in the list.
			GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI(m_strCustomItem, m_vGrid.transform, i.ToString());
			if(null == vObj) { continue; }
			
			TM_GuildSymbolItemCtrl vItemCTRL = vObj.GetComponent<TM_GuildSymbolItemCtrl>();
			if(null == vItemCTRL) { continue; }
			
			// The item is marked selected when its index equals the stored choice for this part,
			// and its click event carries that index back to the handler.
			vItemCTRL.ResetITEM(m_eCurrShowTab, vDATA[i], (i == m_btSymbolCustom[(int)m_eCurrShowTab]) ? true : false, this.CreateEventDelegate(this, strMethod, i));
		}
		
		// Resets the scroll view, panel clip offset and grid layout so the rebuilt list starts at
		// the top instead of the previous tab's scroll position.
		m_vScrollView.transform.localPosition = new Vector3(0, 0, 0);
		m_vPanel.clipOffset = new Vector2(0, 0);		
		m_vScrollView.ResetPosition();
		m_vGrid.repositionNow = true;
	}
	
	private void OnSymbolMarkSelect(byte btIndex, string strMarkName)
	{
		Debug.Log("Mark index : "+btIndex);
		// Mark index goes to byte 0 and its sprite to m_vSymbol[0], the mark preview. The frame
		// handler uses byte 2 and m_vSymbol[1].
		m_btSymbolCustom[0] = btIndex;
		m_vSymbol[0].spriteName = strMarkName;
	}
	
	private void OnSymbolFrameSelect(byte btIndex, string strFrameName)
	{
		Debug.Log("Frame index : "+btIndex);
		m_btSymbolCustom[2] = btIndex;
		m_vSymbol[1].spriteName = strFrameName;
	}
	
	private void OnSymbolMarkColorSelect(byte btIndex, byte btR, byte btG, byte btB, byte btA)
	{
		Debug.Log("Makr color index : "+btIndex);
		// Color choices store only the index in the symbol bytes. The RGBA values are used just to
		// tint the preview sprite.
		m_btSymbolCustom[1] = btIndex;
		m_vSymbol[0].color = new Color32(btR, btG, btB, btA);
	}
	
	private void OnSymbolFrameColorSelect(byte btIndex, byte btR, byte btG, byte btB, byte btA)
	{
		Debug.Log("Makr color index : "+btIndex);
		// Frame color index goes to byte 3 and tints m_vSymbol[1], the frame preview.
		m_btSymbolCustom[3] = btIndex;
		m_vSymbol[1].color = new Color32(btR, btG, btB, btA);
	}
}
