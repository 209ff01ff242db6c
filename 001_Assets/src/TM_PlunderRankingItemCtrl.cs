/*
 * Drives one row of the guild plunder list. The two ResetITEM overloads cache guild data and fill
 * labels and sprites, sharing ResetCommonData for name, entry cost, stage IDs, emblem and entry
 * buttons. OnClickInsertDungeon sends the plunder start request at once in the square UI, or from
 * the play UI first submits the running stage's result with "SendInsertAPI" as the callback.
 * SendInsertAPI records the selection in account state and starts the request, whose callback
 * OnPlunderStart saves the plunder config and loads the scene.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Plunder Ranking Item Ctrl")]
public class TM_PlunderRankingItemCtrl : TM_SimpleComp
{
	protected TM_GuildTerritoryAreaItemCtrl m_vStageData;
	protected int m_iGuildNo;
	protected string m_strGuildName = string.Empty;
	protected int m_iMemberCount;
	protected long m_lGuildPoint;

	/// <summary>
	/// Stays -1 unless the ranking overload sets it; ResetInsertBtn hides every entry button only
	/// when it is 0.
	/// </summary>
	protected int m_iTerritoryPoint = -1;

	[SerializeField]
	protected UILabel[] m_vLabel;
	[SerializeField]
	protected UISprite[] m_vSprite;

	[SerializeField]
	protected Color32[] m_vActiveColor;

	public TM_GuildTerritoryAreaItemCtrl a_vStageData { get { return m_vStageData; } set { m_vStageData = value; } }
	public string a_strGuildName { get { return m_strGuildName; } set { m_strGuildName = value; } }
	public int a_iMemberCount { get { return m_iMemberCount; } set { m_iMemberCount = value; } }
	public long a_lGuildPoint { get { return m_lGuildPoint; } set { m_lGuildPoint = value; } }

	public void ResetITEM(TM_GuildTerritoryRankingDATA vDATA, TM_GuildTerritoryAreaItemCtrl vStageData)
	{
		if(vDATA == null || vStageData == null || vStageData.a_vDATA == null)
		{
			return;
		}

		m_iTerritoryPoint = vDATA.a_iTerriPoint;

		// The ranking overload passes 0 as the attacker count, so the stored member count resets.
		ResetCommonData(vStageData, vDATA.a_iGuildNo, vDATA.a_strGuildName, vDATA.a_iSymbolID, vStageData.a_vStageCTRL.a_iStageID, 0);

		// Guild honor is turned into a grade before formatting.
		ResetFormatKEY(GetLabel(TM_PlunderRankingLabelType.Guild_Level), "text_key_ui_format_val", new object[] { TM_GuildChartDataMgr.GetGrade(vDATA.a_iGuildHonor) });

		ResetFormatKEY(GetLabel(TM_PlunderRankingLabelType.Ranking), "text_key_ui_format_ranking", new object[] { vDATA.a_iRank });

		ResetFormatKEY(GetLabel(TM_PlunderRankingLabelType.Territory_point), "text_key_ui_format_territory_point_type", new object[] { vDATA.a_iTerriPoint });
	}

	public void ResetITEM(TM_GuildTerritoryAreaItemCtrl vStageData, int iGuildNo, string strGuildName, int iSymbol, int iTerritoryID, byte btAtt, byte btDef)
	{
		if(vStageData == null || vStageData.a_vDATA == null)
		{
			return;
		}

		ResetCommonData(vStageData, iGuildNo, strGuildName, iSymbol, iTerritoryID, btAtt);

		GetLabel(TM_PlunderRankingLabelType.Area_name).text = Localization.Get(vStageData.a_vDATA.a_strMapNameKEY);

		ResetFormatKEY(GetLabel(TM_PlunderRankingLabelType.Member), "text_key_ui_format_plunder_member_count", new object[] { btAtt, btDef });

		// m_vActiveColor needs at least two entries: the first when attackers are present, the
		// second otherwise.
		GetSprite(TM_PlunderRankingSpriteType.BackGround).color = (btAtt > 0) ? m_vActiveColor[0] : m_vActiveColor[1];
	}

	protected void ResetCommonData(TM_GuildTerritoryAreaItemCtrl vStageData, int iGuildNo, string strGuildName, int iSymbol, int iTerritoryID, int iAtt)
	{
		m_vStageData = vStageData;

		m_iGuildNo = iGuildNo;

		m_strGuildName = strGuildName;

		// The attacker count is what is stored as the member count.
		m_iMemberCount = iAtt;

		GetLabel(TM_PlunderRankingLabelType.Guild_Name).text = strGuildName;

		// GetUseAdvPoint also swaps the entry icon to the resource that will be spent.
		ResetFormatKEY(GetLabel(TM_PlunderRankingLabelType.Insert_count), "text_key_ui_format_magnification_val", GetUseAdvPoint());

		var vInsertEnable = GetSprite(TM_PlunderRankingSpriteType.Insert_enable).GetComponent<TM_StageCtrl>();
		var vInsertDisable = GetSprite(TM_PlunderRankingSpriteType.Insert_enable).GetComponent<TM_StageCtrl>();

		// The territory ID is written only when both lookups find a TM_StageCtrl; SendInsertAPI
		// and OnPlunderStart later read it back from the Insert_enable sprite.
		if(vInsertDisable != null && vInsertEnable != null)
		{
			vInsertEnable.a_iStageID = iTerritoryID;
			vInsertDisable.a_iStageID = iTerritoryID;
		}
        
		ResetGuildMark(iSymbol);

		ResetInsertBtn();
	}

	void ResetGuildMark(int iSymbol)
	{
		// The symbol int is split into its bytes, and each part enum value indexes the byte that
		// selects that part's entry in the symbol table.
		byte[] byTemp = System.BitConverter.GetBytes(iSymbol);

		//룬
		var btPart = TM_GuildSymbolPartType.Mark;
		var vMark = TM_GuildChartDataMgr.m_dicSymbolDATA[btPart][byTemp[(int)btPart]] as TM_GuildSymbolMarkData;

		GetSprite(TM_PlunderRankingSpriteType.Mark).spriteName = vMark.a_strMarkSpriteName;

		//룬 색상
		btPart = TM_GuildSymbolPartType.Mark_color;
		var vMarkColor = TM_GuildChartDataMgr.m_dicSymbolDATA[btPart][byTemp[(int)btPart]] as TM_GuildSymbolColorData;

		GetSprite(TM_PlunderRankingSpriteType.Mark).color = vMarkColor.a_vColor;

		//프레임
		btPart = TM_GuildSymbolPartType.Frame;

		// Only the frame index is bounds-checked; an out-of-range frame falls back to entry 0.
		if(byTemp[(int)TM_GuildSymbolPartType.Frame] >= TM_GuildChartDataMgr.m_dicSymbolDATA[btPart].Count)
		{
			byTemp[(int)TM_GuildSymbolPartType.Frame] = 0;
		}

		var vFrame = TM_GuildChartDataMgr.m_dicSymbolDATA[btPart][byTemp[(int)btPart]] as TM_GuildSymbolFrameData;

		GetSprite(TM_PlunderRankingSpriteType.Frame).spriteName = vFrame.a_strFrameSpriteName;

		//프레임 색상
		btPart = TM_GuildSymbolPartType.Frame_color;
		var vFrameColor = TM_GuildChartDataMgr.m_dicSymbolDATA[btPart][byTemp[(int)btPart]] as TM_GuildSymbolColorData;

		GetSprite(TM_PlunderRankingSpriteType.Frame).color = vFrameColor.a_vColor;
	}

	public void ResetAddINFO(int iAtt, int iDef, bool bAttack)
	{
		m_iMemberCount = iAtt;

		// A count of -1 is shown as "-".
		ResetFormatKEY(GetLabel(TM_PlunderRankingLabelType.Member), "text_key_ui_format_plunder_member_count", new object[] { ((iAtt == -1) ? "-" : iAtt.ToString()),
			((iDef == -1) ? "-" : iDef.ToString()) });

		GetSprite(TM_PlunderRankingSpriteType.BackGround).color = (bAttack) ? m_vActiveColor[0] : m_vActiveColor[1];
	}

	public void OnClickInsertDungeon()
	{
		if(m_vStageData == null)
		{
			return;
		}
		// In the square UI no stage is running, so the request goes out directly; in the play UI
		// the current stage result must be submitted first.
		if(TM_UIBase.a_vCurrentUI as TM_SquareUI != null)
		{
			SendInsertAPI();
			return;
		}

		var vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

		if(vUI != null && vUI.a_vStageDB != null && vUI.a_vStageDB.a_vStageData != null)
		{
			OnAPIStageResult("SendInsertAPI");
		}
	}

	void SendInsertAPI()
	{
		// True when the row's guild is not the player's own; the same value reaches OnPlunderStart
		// as bAttack.
		var bIsDef = (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName == m_strGuildName) ? false : true;

		// True when territory keys are below the plunder stage cost.
		var bUseAdvPoint = GetCurrentCostState();

		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSelectedTerritoryID = (byte)m_vStageData.a_vDATA.a_iID;

		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lPlunderGuildID = m_iGuildNo;

		var vInsertEnable = GetSprite(TM_PlunderRankingSpriteType.Insert_enable).GetComponent<TM_StageCtrl>();
		if(vInsertEnable != null)
		{
			TM_ResMGR.a_inst.a_vNetworkCtrl.ResetMapID(vInsertEnable.a_iStageID);

			// The callback is bound by method name, so renaming OnPlunderStart breaks it.
			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_PLUNDER_START(vInsertEnable.a_iStageID, bUseAdvPoint, bIsDef, CreateEventDelegate(this, "OnPlunderStart", bIsDef)));
		}
	}

	void OnPlunderStart(bool bAttack)
	{
		// The config is created on first use.
		if(TM_AccountMGR.a_inst.a_vTerritoryConfig == null)
		{
			TM_AccountMGR.a_inst.a_vTerritoryConfig = new TM_TerritoryConfig();
		}

		TM_AccountMGR.a_inst.a_vTerritoryConfig.a_bPlunderDefence = bAttack;
		TM_AccountMGR.a_inst.a_vTerritoryConfig.a_strPlunderAttackGuild = m_strGuildName;
		TM_AccountMGR.a_inst.a_vTerritoryConfig.a_strPlunderNameKey = m_vStageData.a_vDATA.a_strMapNameKEY;
        
		// On attack, a guild help notice is broadcast with the guild name and the localized map
		// name.
		if(bAttack)
		{
			var strBroadParam = new string[] { m_strGuildName, Localization.Get(m_vStageData.a_vDATA.a_strMapNameKEY) };

			TM_ChatCtrl.CheckShowoff(M4NetCommon.SHOW_TYPE.Guild, M4NetCommon.SHOW_KIND.Guild_Help, M4NetCommon.SHOW_ACTION_TYPE.None, 0, strBroadParam);
		}

		var vInsertEnable = GetSprite(TM_PlunderRankingSpriteType.Insert_enable).GetComponent<TM_StageCtrl>();

		if(vInsertEnable != null)
		{
			// The scene loads last, after the config that ResetInsertBtn compares against is
			// saved.
			vInsertEnable.LoadScene();
		}
	}
    
	#region API
	/// <summary>
	/// Submits the result of the stage being played, choosing the request by stage type; strFunc
	/// names the method called on this object when it completes. Arena and duel types skip the
	/// result request and call SendInsertAPI directly, ignoring strFunc.
	/// </summary>
	public void OnAPIStageResult(string strFunc)
	{
		var vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

		if(vUI == null || vUI.a_vStageDB == null || vUI.a_vStageDB.a_vStageData == null || vUI.a_vMainChar == null)
		{
			return;
		}

		var vGameUI = vUI.a_vGamePanel;
		if(vGameUI == null)
		{
			return;
		}

		var vDATA = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if(vDATA == null)
		{
			return;
		}

		var eType = vUI.a_vStageDB.a_vStageData.a_eType;

		switch(eType)
		{
		case TM_StageType.subjugate:
		case TM_StageType.battlefield:
			// Elapsed time is rounded up by adding one and truncating: 12.4 seconds becomes 13.
			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_RESULT_MISSION(TM_ResMGR.a_inst.a_iCurrentStageID, (int)(vUI.a_vGamePanel.a_fTimer + 1f), vUI.a_vGamePanel.GetNotSavedExp(), vUI.a_vGamePanel.GetNotSavedGold(), CreateEventDelegate(this, strFunc)));
			break;

		case TM_StageType.daily:
		case TM_StageType.kaya:
		case TM_StageType.raid:
			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_PVE_STAGE_RESULT(vUI.a_vStageDB.a_vStageData.a_iID, false, CreateEventDelegate(this, strFunc)));
			break;

		case TM_StageType.arena:
		case TM_StageType.duel:
		case TM_StageType.realtimeduel:
			SendInsertAPI();
			break;

		case TM_StageType.territory:
			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_TERRITORY_RESULT(vUI.a_vStageDB.a_vStageData.a_iID, vDATA.a_lTerritoryPoint, CreateEventDelegate(this, strFunc)));
			break;

		case TM_StageType.plunder:
			var btCount = vUI.a_vMainChar.a_vTeam;
			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_PLUNDER_RESULT(false, vDATA.a_lTerritoryPoint, CreateEventDelegate(this, strFunc)));
			break;
            
		default:
			// The tutorial flag is read only for stage 10500 while the StageClear1_5 tutorial
			// entry exists.
			var bStageClear_1_5 = false;
            
			// 튜토리얼 진행 중이고
			if(vUI.a_vStageDB.a_vStageData.a_iID == 10500 &&
				TM_TutorialData.a_dicTutorial.ContainsKey(TM_TutorialTYPE.StageClear1_5))
			{
				// 해당 스테이지 클리어인 경우 true.
				bStageClear_1_5 = TM_TutorialMGR.a_inst.a_vFirstClear1_5;
			}

			CheckStageClearHistory(vUI.a_vStageDB.a_vStageData);

			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_RESULT((vUI.a_vStageDB.a_vStageData.a_eType == TM_StageType.subjugate), false,
				vUI.a_vStageDB.a_vStageData.a_iID, 1, (int)(vUI.a_vGamePanel.a_fTimer + 1f),
				vDATA.a_lStageGold + vDATA.a_lRewardGold + vDATA.a_lBoostGold + vDATA.a_lEventGold,
				vDATA.a_lStageEXP + vDATA.a_lRewardEXP + vDATA.a_lBoostEXP + vDATA.a_lEventEXP, bStageClear_1_5,
				CreateEventDelegate(this, strFunc)));
			break;
		}
	}

	/// <summary>
	/// Maps a stage ID to its clear-history slot and reports whether that slot is set; IDs not
	/// listed use slot 0.
	/// </summary>
	bool CheckStageClearHistory(TM_StageData vData)
	{
		if(vData == null)
		{
			return false;
		}

		var btIndex = 0;

		switch(vData.a_iID)
		{
		case 10500: // 1-1
			btIndex = (int)StageClearType.Step1_1;
			break;

		case 10700: // 1-2
			btIndex = (int)StageClearType.Step1_2;
			break;

		case 11200: // 1-3
			btIndex = (int)StageClearType.Step1_3;
			break;

		case 20300: // 2-3
			btIndex = (int)StageClearType.Step2_3;
			break;

		case 51200: // E-1
			btIndex = (int)StageClearType.StepE_1;
			break;

		case 31200: // 3-1
			btIndex = (int)StageClearType.Step3_1;
			break;

		case 30500: // 3-0
			btIndex = (int)StageClearType.Step3_0;
			break;

		case 21200: // 2-1
			btIndex = (int)StageClearType.Step2_1;
			break;
		}

		if(TM_TutorialMGR.a_inst.a_vClearHistorys[btIndex])
		{
			return true;
		}

		return false;
	}
	#endregion

	/// <summary>
	/// Takes the cost from the first plunder stage found in the stage chart; when territory keys
	/// fall short, uses the price of the first odin-priced item in the plunder shop tab instead.
	/// For a cost of 3 with 1 key, the odin price is returned. The entry icon is set to the chosen
	/// resource, and the method returns 0 without changing the icon when the chart is missing.
	/// </summary>
	long GetUseAdvPoint()
	{
		var lUsePoint = 0L;
		var eResType = TM_ResourceType.Territory_key;

		var vChart = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>(TM_ChartType.Stage);
		var vStageDIC = (vChart == null) ? null : vChart.GetDIC();
		if(vStageDIC == null)
		{
			return lUsePoint;
		}

		var vDIC = vChart.GetDIC();

		foreach(TM_StageData pair in vDIC.Values)
		{
			if(pair == null || pair.a_eType != TM_StageType.plunder)
			{
				continue;
			}

			lUsePoint = pair.a_lUseAdventurePoint;
			break;
		}

		var bAble = (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.Territory_key) >= lUsePoint) ? true : false;

		// 포인트 부족하면 다이아몬드로 교환
		if(!bAble)
		{
			eResType = TM_ResourceType.odin;

			if(TM_ShopMGR.a_inst.a_dicShop.ContainsKey(TM_ShopTabType.plunder))
			{
				var vShopBaseList = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.plunder];

				for(int i = 0; i < vShopBaseList.Count; ++i)
				{
					if(vShopBaseList[i].a_vShopData.a_ePriceType == TM_ShopPriceType.odin)
					{
						lUsePoint = vShopBaseList[i].a_vShopData.a_iPriceValue;
						break;
					}
				}
			}
		}

		var vRes = TM_ResourceData.GetData(eResType);
       
		if(vRes != null)
		{
			GetSprite(TM_PlunderRankingSpriteType.Insert_Icon).spriteName = vRes.a_strIconKey;
		}

		return lUsePoint;
	}

	#region UI
	/// <summary>
	/// Chooses among enable, disable and own-guild entry states. Entry is disabled while playing a
	/// plunder stage whose map and guild match the saved config. For the player's own guild the
	/// enable button is hidden and the own-guild mark shows unless entry is disabled; a territory
	/// point of 0 hides all three.
	/// </summary>
	protected void ResetInsertBtn()
	{
		bool bAble = true;
		var vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

		if(vPlayUI != null && TM_AccountMGR.a_inst.a_vTerritoryConfig != null)
		{
			var eType = vPlayUI.a_vStageDB.a_vStageData.a_eType;

			if(eType == TM_StageType.plunder)
			{
				if(m_vStageData.a_vDATA.a_strMapNameKEY == TM_AccountMGR.a_inst.a_vTerritoryConfig.a_strPlunderNameKey &&
					m_strGuildName == TM_AccountMGR.a_inst.a_vTerritoryConfig.a_strPlunderAttackGuild)
				{
					bAble = false;
				}
			}
		}

		GetSprite(TM_PlunderRankingSpriteType.Insert_enable).gameObject.SetActive(bAble);
		GetSprite(TM_PlunderRankingSpriteType.Insert_disable).gameObject.SetActive(!bAble);
		GetSprite(TM_PlunderRankingSpriteType.Insert_MyGuild).gameObject.SetActive(false);

		// 방어 중인 길드 우리 길드인 경우
		if(m_strGuildName == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName)
		{
			GetSprite(TM_PlunderRankingSpriteType.Insert_enable).gameObject.SetActive(false);
			GetSprite(TM_PlunderRankingSpriteType.Insert_disable).gameObject.SetActive(!bAble);
			GetSprite(TM_PlunderRankingSpriteType.Insert_MyGuild).gameObject.SetActive(!GetSprite(TM_PlunderRankingSpriteType.Insert_disable).gameObject.activeSelf);
		}

		if(m_iTerritoryPoint == 0)
		{
			GetSprite(TM_PlunderRankingSpriteType.Insert_enable).gameObject.SetActive(false);
			GetSprite(TM_PlunderRankingSpriteType.Insert_disable).gameObject.SetActive(false);
			GetSprite(TM_PlunderRankingSpriteType.Insert_MyGuild).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns false when the chart is missing or has no plunder stage; otherwise compares keys
	/// against the first plunder stage's cost.
	/// </summary>
	protected bool GetCurrentCostState()
	{
		var vDB = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>(TM_ChartType.Stage);
		var vDIC = (vDB == null) ? null : vDB.GetDIC();
		if(vDIC == null)
		{
			return false;
		}

		var vDIC2 = vDB.GetDIC();
		foreach(TM_StageData vData in vDIC2.Values)
		{
			if(vData == null || vData.a_eType != TM_StageType.plunder)
			{
				continue;
			}

			return (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.Territory_key) < vData.a_lUseAdventurePoint) ? true : false;
		}

		return false;
	}

	protected UILabel GetLabel(TM_PlunderRankingLabelType eType)
	{
		// The enum value is the array index, so the inspector arrays must follow enum order; a
		// missing array or out-of-range value yields null.
		return ((m_vLabel != null) && ((int)eType < m_vLabel.Length)) ? m_vLabel[(int)eType] : null;
	}

	protected UISprite GetSprite(TM_PlunderRankingSpriteType eType)
	{
		return ((m_vSprite != null) && ((int)eType < m_vSprite.Length)) ? m_vSprite[(int)eType] : null;
	}
	#endregion
}
