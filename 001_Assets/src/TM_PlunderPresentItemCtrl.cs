/*
 * Shows one guild's crystal in the plunder (점령전) status list and handles entering that plunder.
 * ResetITEM fills the labels and sprites, and decodes the packed guild symbol through
 * ResetGuildMark. It also stores the guild number, guild name and stage item, which the later
 * calls read. A click sends the entry request straight away in TM_SquareUI. In TM_PlayUI it first
 * reports the current stage's result, with "SendInsertAPI" as the callback name. OnPlunderStart
 * then sets up the territory config and loads the scene through the TM_StageCtrl on the insert
 * sprite.
 */
using UnityEngine;
using M4NetCommon;
public enum TM_PlunderPresentSpriteType { mark, frame, insert, background, }
public enum TM_PlunderPresentLabelType { area_name, guild_name, member_count, }

/// <summary>
/// 점령전 상황 크리스탈 Item Ctrl
/// </summary>
[AddComponentMenu("TMComponent/Plunder Present Item Ctrl")]
public class TM_PlunderPresentItemCtrl : TM_SimpleComp
{
	/// <summary>
	/// Indexed by the int value of TM_PlunderPresentLabelType, so element order must match that
	/// enum.
	/// </summary>
	[SerializeField] protected UILabel[] m_vLabel;
	/// <summary>
	/// Indexed by the int value of TM_PlunderPresentSpriteType, so element order must match that
	/// enum.
	/// </summary>
	[SerializeField] protected UISprite[] m_vSprite;
	/// <summary>
	/// Needs at least two entries: element 0 is the background colour when btAtt is above zero,
	/// element 1 when it is zero.
	/// </summary>
	[SerializeField] protected Color32[] m_vActiveColor;
	
	protected int m_iGuildNo;
	protected string m_strGuildName = string.Empty;
	protected TM_GuildTerritoryAreaItemCtrl m_vStageData;


	/// <summary>
	/// UI에 표기되는 데이타 Reset
	/// </summary>
	public void ResetITEM(TM_GuildTerritoryAreaItemCtrl vStageData, int iGuildNo, string strGuildName, int iSymbol, int iTerritoryID, byte btAtt, byte btDef)
	{
		// Returns before touching any field, so missing stage data leaves the previous guild and
		// stage in place.
		if(vStageData == null || vStageData.a_vDATA == null) { return; }

		m_iGuildNo = iGuildNo;
		m_strGuildName = strGuildName;
		m_vStageData = vStageData;

		ResetGuildMark(iSymbol);
		GetLabel(TM_PlunderPresentLabelType.guild_name).text = strGuildName;
		GetLabel(TM_PlunderPresentLabelType.area_name).text = Localization.Get(m_vStageData.a_vDATA.a_strMapNameKEY);
		// btAtt and btDef fill the member count format string.
		ResetFormatKEY(GetLabel(TM_PlunderPresentLabelType.member_count), "text_key_ui_format_plunder_member_count", btAtt, btDef);
		GetSprite(TM_PlunderPresentSpriteType.background).color = btAtt > 0 ? m_vActiveColor[0] : m_vActiveColor[1];

		TM_StageCtrl vSTGCtrl = GetSprite(TM_PlunderPresentSpriteType.insert).GetComponent<TM_StageCtrl>();
		if (vSTGCtrl != null)
		{
			// SendInsertAPI and OnPlunderStart later read this stage ID back from the same
			// component.
			vSTGCtrl.a_iStageID = iTerritoryID;
		}
	}

	/// <summary>
	/// 길드 마크 Reset
	/// </summary>
	private void ResetGuildMark(int iSymbol)
	{
		// client guild symbol
		byte[] vByte = System.BitConverter.GetBytes(iSymbol);
		// mark
		TM_GuildSymbolPartType eType = TM_GuildSymbolPartType.Mark;
		// Each symbol part is the byte at the part's enum index in the four bytes of iSymbol. For
		// example, iSymbol 0x04030201 gives bytes 1,2,3,4 on a little-endian machine.
		TM_GuildSymbolMarkData vData = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][vByte[(int)eType]] as TM_GuildSymbolMarkData;
		GetSprite(TM_PlunderPresentSpriteType.mark).spriteName = vData.a_strMarkSpriteName;
		// mark_color
		eType = TM_GuildSymbolPartType.Mark_color;
		TM_GuildSymbolColorData vCDATA = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][vByte[(int)eType]] as TM_GuildSymbolColorData;
		GetSprite(TM_PlunderPresentSpriteType.mark).color = vCDATA.a_vColor;
		// frame
		eType = TM_GuildSymbolPartType.Frame;
		// The byte at index 2 falls back to entry 0 when it is not below the frame table's count.
		if (vByte[2] >= TM_GuildChartDataMgr.m_dicSymbolDATA[eType].Count)
		{
			vByte[2] = 0;
		}
		TM_GuildSymbolFrameData vFData = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][vByte[(int)eType]] as TM_GuildSymbolFrameData;
		GetSprite(TM_PlunderPresentSpriteType.frame).spriteName = vFData.a_strFrameSpriteName;
		// frame_color
		eType = TM_GuildSymbolPartType.Frame_color;
		TM_GuildSymbolColorData vCData2 = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][vByte[(int)eType]] as TM_GuildSymbolColorData;
		GetSprite(TM_PlunderPresentSpriteType.frame).color = vCData2.a_vColor;
	}


	/// <summary>
	/// 점령전 게임 입장
	/// </summary>
	public void OnClickInsertDungeon()
	{
		if(m_vStageData == null)
		{ return; }

		// In the square UI no stage result is pending, so entry is requested directly.
		TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
		if (vSquareUI != null)
		{ SendInsertAPI(); return; }

		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (vPlayUI != null && vPlayUI.a_vStageDB != null && vPlayUI.a_vStageDB.a_vStageData != null)
		{ OnAPIStageResult("SendInsertAPI"); }
	}

	/// <summary>
	/// 점령전 진입 요청 API
	/// </summary>
	private void SendInsertAPI()
	{
		// Attacking means the player's own guild name differs from the guild shown on this item.
		bool bAtt = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName != m_strGuildName;
		bool bUseTerritory = false;
		// bUseTerritory is true only when the player holds no Territory_key.
		if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.Territory_key) < 1)
		{
			bUseTerritory = true;
		}

		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lPlunderGuildID = m_iGuildNo;

		TM_StageCtrl vSTGCtrl = GetSprite(TM_PlunderPresentSpriteType.insert).GetComponent<TM_StageCtrl>();
		if (vSTGCtrl != null)
		{
			TM_ResMGR.a_inst.a_vNetworkCtrl.ResetMapID(vSTGCtrl.a_iStageID);
			// bAtt is passed on to OnPlunderStart through the event delegate.
			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_PLUNDER_START(vSTGCtrl.a_iStageID, bUseTerritory, bAtt, CreateEventDelegate(this, "OnPlunderStart", bAtt)));
		}
	}

	private void OnPlunderStart(bool bAttack)
	{
		if (TM_AccountMGR.a_inst.a_vTerritoryConfig == null)
		{ TM_AccountMGR.a_inst.a_vTerritoryConfig = new TM_TerritoryConfig(); }
		// a_bPlunderDefence receives the attack flag as it is.
		TM_AccountMGR.a_inst.a_vTerritoryConfig.a_bPlunderDefence = bAttack;

		// 공격인 경우
		if(bAttack)
		{
			// GuildChat.
			string[] strParams = new string[2];
			strParams[0] = m_strGuildName;
			strParams[1] = Localization.Get(m_vStageData.a_vDATA.a_strMapNameKEY);
			TM_ChatCtrl.CheckShowoff(
					SHOW_TYPE.Guild,
					SHOW_KIND.Guild_Help,
					SHOW_ACTION_TYPE.None,
					0,
					strParams);
		}
		else
		{
			// On the non-attack path only the map name key is kept, for later display.
			TM_AccountMGR.a_inst.a_vTerritoryConfig.a_strPlunderNameKey = m_vStageData.a_vDATA.a_strMapNameKEY;
		}

		TM_StageCtrl vSTGCtrl = GetSprite(TM_PlunderPresentSpriteType.insert).GetComponent<TM_StageCtrl>();
		if (vSTGCtrl != null)
		{
			// The scene loads only after the plunder start call has returned.
			vSTGCtrl.LoadScene();
		}
	}


	/// <summary>
	/// 점령전 결과 요청
	/// </summary>
	public void OnAPIStageResult(string strFunc)
	{
		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (vPlayUI == null || vPlayUI.a_vStageDB == null || vPlayUI.a_vStageDB.a_vStageData == null || vPlayUI.a_vMainChar == null)
		{ return; }
		// variable 
		TM_GamePanelCtrl vGP = vPlayUI.a_vGamePanel;
		if (vGP == null)
		{ return; }
		TM_CharacterDB vCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if (vCharDB == null)
		{ return; }

		TM_StageType eType = vPlayUI.a_vStageDB.a_vStageData.a_eType;
		switch (eType)
		{
			case TM_StageType.subjugate:
			case TM_StageType.battlefield:
			{
				// Stage
				StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_RESULT_MISSION(
					TM_ResMGR.a_inst.a_iCurrentStageID,
					(int)(vPlayUI.a_vGamePanel.a_fTimer + 1),
					vPlayUI.a_vGamePanel.GetNotSavedExp(),
					vPlayUI.a_vGamePanel.GetNotSavedGold(),
					CreateEventDelegate(this, strFunc)));
				break;
			}
			case TM_StageType.raid:
			case TM_StageType.daily:
			case TM_StageType.kaya:
			{
				StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_PVE_STAGE_RESULT(vPlayUI.a_vStageDB.a_vStageData.a_iID, false, CreateEventDelegate(this, strFunc)));
				break;
			}
			case TM_StageType.arena:
			case TM_StageType.duel:
			case TM_StageType.realtimeduel:
			{
				// These stage types send no result and go straight to the entry request, so
				// strFunc is not called.
				SendInsertAPI();
				break;
			}
			case TM_StageType.territory:
			{
				StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_TERRITORY_RESULT(vPlayUI.a_vStageDB.a_vStageData.a_iID, vCharDB.a_lTerritoryPoint, CreateEventDelegate(this, strFunc)));
				break;
			}
			case TM_StageType.plunder:
			{
				StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_PLUNDER_RESULT(false, vCharDB.a_lTerritoryPoint, CreateEventDelegate(this, strFunc)));
				break;
			}
			default:
			{
				// tutorial
				bool bCheckClear1_5 = false;
				// The first-clear tutorial flag is read only for stage 10500, and only when the
				// StageClear1_5 tutorial exists.
				if (vPlayUI.a_vStageDB.a_vStageData.a_iID == 10500 && TM_TutorialData.a_dicTutorial.ContainsKey(TM_TutorialTYPE.StageClear1_5))
				{
					bCheckClear1_5 = TM_TutorialMGR.a_inst.a_vFirstClear1_5;
				}

				CheckStageClearHistory(vPlayUI.a_vStageDB.a_vStageData);

				StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_RESULT(
					(vPlayUI.a_vStageDB.a_vStageData.a_eType == TM_StageType.subjugate),
					false,
					vPlayUI.a_vStageDB.a_vStageData.a_iID,
					1,
					(int)(vGP.a_fTimer + 1),
					vCharDB.a_lStageGold + vCharDB.a_lRewardGold + vCharDB.a_lBoostGold + vCharDB.a_lEventGold,
					vCharDB.a_lStageEXP + vCharDB.a_lRewardEXP + vCharDB.a_lBoostEXP + vCharDB.a_lEventEXP,
					bCheckClear1_5,
					CreateEventDelegate(this, strFunc)));
				break;
			}
		}
	}

	/// <summary>
	/// Maps a few stage IDs to slots in the clear history. Any unlisted ID uses slot 0.
	/// </summary>
	private bool CheckStageClearHistory(TM_StageData vData)
	{
		if (vData == null) { return false; }

		int iIndex = 0;
		switch (vData.a_iID)
		{
			case 10500: iIndex = 0; break;
			case 10700: iIndex = 1; break;
			case 11200: iIndex = 2; break;
			case 20300: iIndex = 3; break;
			case 51200: iIndex = 4; break;
			case 31200: iIndex = 5; break;
			case 30500: iIndex = 6; break;
			case 21200: iIndex = 8; break;
		}
		if (TM_TutorialMGR.a_inst.a_vClearHistorys[iIndex])
		{
			return true;
		}
		return false;
	}

	protected UILabel GetLabel(TM_PlunderPresentLabelType eType)
	{
		// Returns null when the array is missing or too short, and callers dereference the result
		// directly.
		return (m_vLabel != null && (int)eType < m_vLabel.Length) ? m_vLabel[(int)eType] : null;
	}
	protected UISprite GetSprite(TM_PlunderPresentSpriteType eType)
	{
		return (m_vSprite != null && (int)eType < m_vSprite.Length) ? m_vSprite[(int)eType] : null;
	}
}
