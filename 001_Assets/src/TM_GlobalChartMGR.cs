/*
 * Loads the global game charts from several chart files at once and then links the loaded rows to
 * each other: it groups ext items, skill levels, missions, messages and item options, attaches
 * bots and battlefields to stages, and fills static lookup tables on the data classes. Initialize
 * starts the Load coroutine, which waits for every file before running the Arrange steps in a
 * fixed order and then calls the finish callback. Most lookups afterwards go through GetChartDB,
 * GetData or the static tables filled here. The class also equips starting gear and skills on a
 * character, preloads class models, and registers a Firebase Messaging token with the server
 * through the account controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("")]
public class TM_GlobalChartMGR : TM_ChartMGR 
{
	/// <summary>
	/// Set in Awake; OnTokenReceived reads the account serial number from it, so a token event
	/// before Awake would find it null.
	/// </summary>
	protected TM_AccountCtrl m_vAccountCtrl;
	/// <summary>
	/// Resolves the shared instance through the singleton holder in m_vInstance rather than a field
	/// on this object.
	/// </summary>
	public	static TM_GlobalChartMGR a_inst { get { return  m_vInstance.a_inst; } }

	/// <summary>
	/// Each entry names a chart file, the sheet names inside it, and the TM_ChartType each sheet is
	/// stored under; in every entry the two arrays have the same length and are listed in matching
	/// order, so a new sheet needs its type added at the same position.
	/// </summary>
	private TM_ChartFILE[] m_vFILEs = new TM_ChartFILE[]
	{
		new TM_ChartFILE("tm_class_chart", 
			new string[]
			{
				"TM_CLASS_CHART",
				"TM_FORMULA_CHART",
				"TM_LEVEL_CHART",
				"TM_CORE_LEVEL_CHART",
				"TM_INVENTORY_LEVEL_CHART",
				"TM_FX_CHART",
				"TM_RAID_HELPER",
			}, 
			new TM_ChartType[]
			{
				TM_ChartType.GlobalStart,
				TM_ChartType.Formula,
				TM_ChartType.Level,
				TM_ChartType.CoreLevel,
				TM_ChartType.InvenLevel,
				TM_ChartType.FX,

				TM_ChartType.RaidHelper,
			}
		),

		new TM_ChartFILE("tm_item_chart",
			new string[]
			{
				"TM_ITEM_CHART",
				"TM_ITEM_GRADE_CHART",
				"TM_ITEM_EXT_CHART",
				"TM_ITEM_OPTION_CHART",
				"TM_ITEM_GROUP_CHART",
				"TM_ITEM_CATEGORY_CHART",
				"TM_ITEM_CHEMI_CHART",
                "TM_CHEMI_GRADE_CHART",
				"TM_ITEM_REINFORCE_CHART",
				"TM_RESOURCE_ITEM_CHART",
				"TM_BOOST_CHART",
			},
			new TM_ChartType[]
			{
				TM_ChartType.Item,
				TM_ChartType.ItemGrade,
				TM_ChartType.ItemExt,
				TM_ChartType.ItemOption,
				TM_ChartType.ItemGroup,
				TM_ChartType.ItemCategory,
				TM_ChartType.ItemChemi,
                TM_ChartType.ChemiGrade,
				TM_ChartType.ItemReinforce,

				TM_ChartType.Resource,
				TM_ChartType.Boost,
			}
		),

		new TM_ChartFILE("tm_mission_chart",
			new string[]
			{
				"TM_MISSION_CHART",
				"TM_CONDITION_CHART",
			},
			new TM_ChartType[]
			{
				TM_ChartType.Mission,
				TM_ChartType.MissionCondition,
			}
		),

		new TM_ChartFILE("tm_skill_chart",
			new string[]
			{
				"TM_CHARSKILL_CHART",
				"TM_CHARSKILL_LEVEL_CHART",
			},
			new TM_ChartType[]
			{
				TM_ChartType.CharSkill,
				TM_ChartType.CharSkillLevel,
			}
		),

		new TM_ChartFILE("tm_stage_chart",
			new string[]
			{
				"TM_CHAPTER_CHART",
				"TM_STAGE_CHART",
				"TM_STAGE_BOT_CHART",
				"TM_BATTLEFIELD_CHART",
			},
			new TM_ChartType[]
			{
				TM_ChartType.Chapter,
				TM_ChartType.Stage,
				TM_ChartType.BotData,
				TM_ChartType.BattleFieldData,
			}
		),

		new TM_ChartFILE("tm_message_chart",
			new string[]
			{
				"TM_MESSAGE_CHART",
			},
			new TM_ChartType[]
			{
				TM_ChartType.Message,
			}
		),

		new TM_ChartFILE("tm_showoff_chart",
			new string[]
			{
				"TM_SHOWOFF_CHART",
			},
			new TM_ChartType[]
			{
				TM_ChartType.Showoff,
			}
		),

		new TM_ChartFILE("tm_weekly_reward_chart",
			new string[]
			{
				"TM_1VS1ARENA_REWARD_CHART",
				"TM_TERRITORY_REWARD_CHART",
			},
			new TM_ChartType[]
			{
				TM_ChartType.ArenaReward,
				TM_ChartType.GuildTerritoyReward,
			}
		),

		new TM_ChartFILE("tm_tutorial_chart",
			new string[]
			{
				"TM_TUTORIAL_CHART",
			},
			new TM_ChartType[]
			{
				TM_ChartType.Tutorial,
			}
		),

		new TM_ChartFILE("tm_guild_chart",
			new string[]
			{
				"TM_GUILD_BASIC_CHART",
				"TM_GUILD_SYMBOL_COLOR_CHART",
				"TM_GUILD_SYMBOL_MARK_CHART",
				"TM_GUILD_SYMBOL_FRAME_CHART",
				"TM_GUILD_RECRUIT_RESION_CHART",
				"TM_GUILD_RECRUIT_LEVEL_CHART",
				"TM_GUILD_RECRUIT_TYPE_CHART",
				"TM_GUILD_GRADE_CHART",
				"TM_GUILD_POSITION_CHART",
				"TM_GUILDEXP_GET_METHOD_CHART",
				"TM_GUILD_TERRITORY_BASIC_CHART",
				"TM_GUILD_TERRITORY_MAP_CHART",
				"TM_GUILD_SKILL_CHART",
				"TM_GUILD_TIER_CHART",

			},
			new TM_ChartType[]
			{
				TM_ChartType.GuildBasic,
				TM_ChartType.GuildSymbolColor,
				TM_ChartType.GuildSymbolMark,
				TM_ChartType.GuildSymbolFrame,
				TM_ChartType.GuildRecruitRegion,
				TM_ChartType.GuildRecruitLevel,
				TM_ChartType.GuildRecruitType,
				TM_ChartType.GuildGrade,
				TM_ChartType.GuildPosition,
				TM_ChartType.GuildExpMethod,
				TM_ChartType.GuildTerritoryBasic,
				TM_ChartType.GuildTerritoryMap,
				TM_ChartType.GuildSkill,
				TM_ChartType.GuildTier,
			}
		),

		new TM_ChartFILE("tm_shop_chart",
			new string[]
			{
				"TM_BANNER_GUIDE",
				"TM_CHEMI_PACKAGE",
			},
			new TM_ChartType[]
			{
				// 배너 가이드
				TM_ChartType.BannerGuide,

				// 케미 패키지
				TM_ChartType.ChemiPackage,
			}
		),
	};

	protected	override void Awake()
	{
		base.Awake();
		// Runs after the base Awake, so the account controller exists before Initialize or any
		// token callback uses it.
		this.m_vAccountCtrl = this.InitCtrl<TM_AccountCtrl>();
	}

	/// <summary>
	/// Limits this manager to chart types from GlobalStart to GlobalEnd; the class sheet is
	/// registered as GlobalStart, which is why class data is later fetched with that type.
	/// </summary>
	protected override	bool InitChartRange()
	{
		this.m_eMIN = TM_ChartType.GlobalStart;
		this.m_eMAX = TM_ChartType.GlobalEnd;
	
		return true;
	}

	/// <summary>
	/// The class chart is stored under GlobalStart, so this lets each class row finish its own
	/// setup after all files are loaded.
	/// </summary>
	protected virtual void ArrangeClassData()
	{
		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.GlobalStart);
		if(vDB == null) return;

		Dictionary<int, TM_ChartData> dicDATA = vDB.GetDIC();
		if(dicDATA == null) return;

		// foreach with a typed loop variable casts each value, so a row of another data type in
		// this chart would throw InvalidCastException.
		foreach(TM_ClassData vDATA in dicDATA.Values)
		{
			if(vDATA != null)
				vDATA.ArrangeData();
		}
	}

	/// <summary>
	/// Groups ext item rows by their group ID and gives each item group the array of its ext rows;
	/// EquipStartPartsItem later reads that array.
	/// </summary>
	protected virtual void ArrangeItemGroup()
	{
		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.ItemExt);
		if(vDB == null) return;

		Dictionary<int, List<TM_ItemExtData>> dicExt = new Dictionary<int, List<TM_ItemExtData>>();

		Dictionary<int, TM_ChartData> dicDATA = vDB.GetDIC();
		if(dicDATA == null) return;

		foreach(TM_ItemExtData vEXT in dicDATA.Values)
		{
			if(vEXT != null)
			{
				List<TM_ItemExtData> vGROUP = null;

				// A group's list is created when its first row is seen, even if that row is then
				// rejected below, so a group can end up with an empty array.
				if(dicExt.ContainsKey(vEXT.a_iGroupID) == true)
				{
					if(dicExt[vEXT.a_iGroupID] == null)
					{
						dicExt[vEXT.a_iGroupID] = new List<TM_ItemExtData>();
					}
					vGROUP = dicExt[vEXT.a_iGroupID];
				}
				else
				{
					vGROUP = new List<TM_ItemExtData>();
					dicExt.Add(vEXT.a_iGroupID, vGROUP);
				}

				// Only rows whose ResetItemData returns true join the group; for example, three
				// rows in group 5 with one failing give group 5 a two-element array.
				if(vEXT.ResetItemData() == true)
					vGROUP.Add(vEXT);
			}
		}

		// Groups with no matching TM_ItemGroupData row are dropped; the array keeps the dictionary
		// enumeration order of the ext rows.
		foreach(int iID in dicExt.Keys)
		{
			TM_ItemGroupData vGROUP = this.GetData<TM_ItemGroupData>(TM_ChartType.ItemGroup, iID);
			if(vGROUP != null)
			{
				TM_ItemExtData[] vEXTs = TM_Util.ListToArray(dicExt[iID]);
				if(vEXTs != null)
					vGROUP.a_vItemExtData = vEXTs;
			}
		}
	}

	/// <summary>
	/// Lets each stage row run its own ArrangeData once all charts are present.
	/// </summary>
	protected virtual void ArrangeStageItem()
	{
		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.Stage);
		if(vDB == null) return;

		Dictionary<int, TM_ChartData> dicDATA = vDB.GetDIC();
		if(dicDATA == null) return;

		foreach(TM_StageData vDATA in dicDATA.Values)
		{
			if(vDATA != null)
				vDATA.ArrangeData();
		}
	}

	/// <summary>
	/// Attaches every bot row to the stage whose ID matches its a_iStageID.
	/// </summary>
	protected virtual void ArrangeStageBot()
	{
		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.Stage);
		TM_ChartDB vBOT = this.GetChartDB(TM_ChartType.BotData);

		if(vDB == null || vBOT == null) return;

		Dictionary<int, TM_ChartData> dicSTAGE = vDB.GetDIC();
		Dictionary<int, TM_ChartData> dicBOT = vBOT.GetDIC();

		if(dicSTAGE == null || dicBOT == null) return;

		// Nested scan costs stages × bots comparisons; a bot whose stage ID matches no stage is
		// attached nowhere.
		foreach(TM_StageData vSTAGE in dicSTAGE.Values)
		{
			foreach(TM_StageBotData vDATA in dicBOT.Values)
			{
				if(vSTAGE.a_iID == vDATA.a_iStageID)
					vSTAGE.EntryBotData(vDATA);
			}
		}
	}

	/// <summary>
	/// Same matching as ArrangeStageBot, but for battlefield rows, each handed to its stage by
	/// a_iStageID.
	/// </summary>
	protected virtual void ArrangeStageBattleField()
	{
		TM_ChartDB vSTAGE = this.GetChartDB(TM_ChartType.Stage);
		TM_ChartDB vBTFD = this.GetChartDB(TM_ChartType.BattleFieldData);

		if(vSTAGE == null || vBTFD == null) return;

		Dictionary<int, TM_ChartData> dicSTAGE = vSTAGE.GetDIC();
		Dictionary<int, TM_ChartData> dicBTFD = vBTFD.GetDIC();

		if(dicSTAGE == null || dicBTFD == null) return;

		foreach(TM_StageData vDATA in dicSTAGE.Values)
		{
			foreach(TM_BattleFieldData vBTFDDATA in dicBTFD.Values)
			{
				if(vDATA.a_iID == vBTFDDATA.a_iStageID)
					vDATA.EntryBattleFieldData(vBTFDDATA);
			}
		}
	}

	/// <summary>
	/// Collects skill level rows per skill ID, sorts them and stores the result as
	/// a_vSkillLevelData on the owning skill.
	/// </summary>
	protected virtual void ArrangeSkillLevel()
	{
		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.CharSkillLevel);
		if(vDB == null)	return;

		Dictionary<int, List<TM_CharSkillLevelData>> dicSkill = new Dictionary<int, List<TM_CharSkillLevelData>>();

		Dictionary<int, TM_ChartData> dicDATA = vDB.GetDIC();
		if(dicDATA == null)	return;

		foreach(TM_CharSkillLevelData vDATA in dicDATA.Values)
		{
			if(vDATA != null)
			{
				List<TM_CharSkillLevelData> vLVDATA = null;

				if(dicSkill.ContainsKey(vDATA.a_iSkillID))
				{
					if(dicSkill[vDATA.a_iSkillID] == null)
					{
						dicSkill[vDATA.a_iSkillID] = new List<TM_CharSkillLevelData>();
					}
					vLVDATA = dicSkill[vDATA.a_iSkillID];
				}
				else
				{
					vLVDATA = new List<TM_CharSkillLevelData>();
					dicSkill.Add(vDATA.a_iSkillID, vLVDATA);
				}
				vLVDATA.Add(vDATA);
			}
		}

		foreach(int iID in dicSkill.Keys)
		{
			TM_CharSkillData vDATA = this.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, iID);
			if(vDATA != null)
			{
				// Ascending by level: rows read as levels 3, 1, 2 are stored as 1, 2, 3, so the
				// array follows level order.
				dicSkill[iID].Sort((left, right) => { return left.a_iLevel.CompareTo(right.a_iLevel); });
				TM_CharSkillLevelData[] vLVDATA = TM_Util.ListToArray(dicSkill[iID]);
				if(vLVDATA != null)
					vDATA.a_vSkillLevelData = vLVDATA;
			}
		}
	}

	/// <summary>
	/// Appends each condition to its mission's list, then rebuilds the static mission-by-type
	/// table.
	/// </summary>
	protected virtual void ArrangeMissionData()
	{
		TM_ChartDB vMISSION = this.GetChartDB(TM_ChartType.Mission);
		TM_ChartDB vCONDITION = this.GetChartDB(TM_ChartType.MissionCondition);

		if(vMISSION == null || vCONDITION == null) return;
		// Cleared before the loop so a second Load does not add each mission twice to the type
		// table.
		TM_MissionData.a_dicMissionData.Clear();

		Dictionary<int, TM_ChartData> dicMISSION	 = vMISSION.GetDIC();
		Dictionary<int, TM_ChartData> dicCONDITION = vCONDITION.GetDIC();
	
		// Conditions whose mission ID has no mission row are skipped.
		foreach(TM_MissionConditionData vDATA in dicCONDITION.Values)
		{
			if(vDATA != null)
			{
				TM_MissionData vMISSDATA = this.GetData<TM_MissionData>(TM_ChartType.Mission, vDATA.a_iMissionID);
				if(vMISSDATA != null)
					vMISSDATA.a_vCondition.Add(vDATA);
			}
		}

		// Missions are grouped by a_eMissionType; the first mission of a type creates that type's
		// list.
		foreach(TM_MissionData vDATA in dicMISSION.Values)
		{
			if(vDATA != null)
			{
				if(TM_MissionData.a_dicMissionData.ContainsKey(vDATA.a_eMissionType))
				{
					TM_MissionData.a_dicMissionData[vDATA.a_eMissionType].Add(vDATA);
				}
				else
				{
					List<TM_MissionData> vMISSIONs = new List<TM_MissionData>();
					vMISSIONs.Add(vDATA);
					TM_MissionData.a_dicMissionData.Add(vDATA.a_eMissionType, vMISSIONs);
				}
			}
		}
	}

	/// <summary>
	/// Builds TM_ItemOptionData.a_dicOptionBundle as class → item kind → group ID → option array;
	/// PickGroup and PickOption read only this table.
	/// </summary>
	protected virtual void ArrangeItemOption()
	{
		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.ItemOption);
		if(vDB == null) return;

		Dictionary<int, TM_ChartData> dicDATA = vDB.GetDIC();
		if(dicDATA == null || dicDATA.Count <= 0) return;

		// Walks classes from burster up to but not including count; classes without class data get
		// no bundle entry, so PickGroup returns null for them.
		for(TM_ClassType eClass=TM_ClassType.burster; eClass < TM_ClassType.count; ++eClass)
		{
			TM_ClassData vCLASS = TM_ClassData.GetClassData(eClass);
			if(vCLASS == null)  continue;

			// The per-class array has one slot per TM_ItemKind, indexed by casting the kind to
			// int.
			if(TM_ItemOptionData.a_dicOptionBundle.ContainsKey(eClass) == false)
				TM_ItemOptionData.a_dicOptionBundle.Add(eClass, new Dictionary<int, TM_ItemOptionData[]>[(int)TM_ItemKind.count]);

			// Each kind scans every option row again, keeping those that match both this kind and
			// this class code, grouped by a_iGroupID.
			for(TM_ItemKind eKind = TM_ItemKind.weapon; eKind < TM_ItemKind.count; ++eKind)
			{
				Dictionary<int, List<TM_ItemOptionData>> dicGroup = new Dictionary<int, List<TM_ItemOptionData>>();
				foreach(TM_ItemOptionData vDATA in dicDATA.Values)
				{
					if(TM_ItemOptionData.a_dicOptionBundle[eClass][(int)eKind] == null)
						TM_ItemOptionData.a_dicOptionBundle[eClass][(int)eKind] = new Dictionary<int, TM_ItemOptionData[]>();

					// The kind's dictionary is created before these filters, so a kind with no
					// matching options still gets an empty dictionary.
					if(vDATA.CheckItemKind(eKind)==false)  continue;
					if(vCLASS.CheckClassCode(vDATA.a_iClassCode)==false)  continue;

					if(dicGroup.ContainsKey(vDATA.a_iGroupID) == false)
						dicGroup.Add(vDATA.a_iGroupID, new List<TM_ItemOptionData>());

					dicGroup[vDATA.a_iGroupID].Add(vDATA);
				}

				foreach(int iID in dicGroup.Keys)
				{
					// Assigning through the indexer replaces an array already stored for the same
					// group instead of throwing.
					TM_ItemOptionData.a_dicOptionBundle[eClass][(int)eKind][iID] = TM_Util.ListToArray(dicGroup[iID]);
				}
			}
		}
	}

	/// <summary>
	/// Clears the shared reinforce table, then has each reinforce row run its ArrangeData.
	/// </summary>
	protected virtual void ArrangeReinforceData()
	{
		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.ItemReinforce);
		if(vDB == null) return;

		Dictionary<int, TM_ChartData> dicDATA = vDB.GetDIC();
		if(dicDATA == null)	return;

		if(TM_ItemReinforceData.a_dicData != null)
			TM_ItemReinforceData.a_dicData.Clear();

		foreach(TM_ItemReinforceData vDATA in dicDATA.Values)
		{
			if(vDATA != null)
				vDATA.ArrangeData();
		}
	}

	/// <summary>
	/// Rebuilds the static category → item group list used for the book view, keyed by each group's
	/// a_iCategoryID.
	/// </summary>
	protected virtual void ArrangeBookData()
	{
		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.ItemGroup);
		if(vDB == null) return;

		Dictionary<int, TM_ChartData> dicDATA = vDB.GetDIC();
		if(dicDATA == null)	return;

		// Cleared first so groups are not listed twice after a reload.
		TM_ItemGroupData.a_dicCategoryDATA.Clear();
		foreach(int iID in dicDATA.Keys)
		{
			TM_ItemGroupData vGROUP = this.GetData<TM_ItemGroupData>(TM_ChartType.ItemGroup, iID);
			if(vGROUP != null)
			{
				int iCategory = vGROUP.a_iCategoryID;

				if(TM_ItemGroupData.a_dicCategoryDATA.ContainsKey(iCategory) == false)
					TM_ItemGroupData.a_dicCategoryDATA.Add(iCategory, null);

				if(TM_ItemGroupData.a_dicCategoryDATA[iCategory] == null)
					TM_ItemGroupData.a_dicCategoryDATA[iCategory] = new List<TM_ItemGroupData>();

				// In category 0 only group IDs 10001, 10002 and 10003 are kept; every other ID
				// hits the default branch, whose continue moves the outer loop to the next ID.
				if(iCategory == 0)
				{
					switch(iID)
					{
					case 10001:
					case 10002:
					case 10003:
						if(TM_ItemGroupData.a_dicCategoryDATA[iCategory].Contains(vGROUP) == false)
							TM_ItemGroupData.a_dicCategoryDATA[iCategory].Add(vGROUP);
						break;					
					default: continue;
					}
				}

				// The Contains check keeps the three category-0 groups added above from being
				// added a second time.
				if(TM_ItemGroupData.a_dicCategoryDATA[iCategory].Contains(vGROUP) == false)
					TM_ItemGroupData.a_dicCategoryDATA[iCategory].Add(vGROUP);
			}
		}
	}

	/// <summary>
	/// Splits every item row into the book list or the special list by its a_bBook flag, clearing
	/// both lists first.
	/// </summary>
	protected virtual void ArrangeItemData()
	{
		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.Item);
		if(vDB == null) return;

		Dictionary<int, TM_ChartData> dicDATA = vDB.GetDIC();
		if(dicDATA == null)	return;

		TM_ItemData.a_vSpecialItemData.Clear();
		TM_ItemData.a_vBookItemData.Clear();

		foreach(TM_ItemData vDATA in dicDATA.Values)
		{
			if(vDATA != null)
			{
				if(vDATA.a_bBook == true)
					 TM_ItemData.a_vBookItemData.Add(vDATA);
				else TM_ItemData.a_vSpecialItemData.Add(vDATA);
			}
		}
	}

	/// <summary>
	/// Groups message rows by a_iMessageID, since several rows can share one message ID, into the
	/// static message table.
	/// </summary>
	protected	virtual void ArrangeMessageData()
	{
		TM_ChartDB vMSG = this.GetChartDB(TM_ChartType.Message);
		if(vMSG == null) return;
		Dictionary<int, TM_ChartData> dicDATA = vMSG.GetDIC();

		TM_MessageData.a_dicMessageDATA.Clear();

		foreach(TM_MessageData vDATA in dicDATA.Values)
		{
			if(vDATA != null)
			{
				List<TM_MessageData> vLIST = null;
				if(TM_MessageData.a_dicMessageDATA.ContainsKey(vDATA.a_iMessageID))
				{
					if(TM_MessageData.a_dicMessageDATA[vDATA.a_iMessageID] == null)
						TM_MessageData.a_dicMessageDATA[vDATA.a_iMessageID] = new List<TM_MessageData>();
					vLIST = TM_MessageData.a_dicMessageDATA[vDATA.a_iMessageID];
				}
				else
				{
					vLIST = new List<TM_MessageData>();
					TM_MessageData.a_dicMessageDATA.Add(vDATA.a_iMessageID, vLIST);
				}

				vLIST.Add(vDATA);
			}
		}

		// Called only after the table is filled, so the resource manager sees the full message
		// set.
		TM_ResMGR.a_inst.LoadMessageReuse();
	}

	/// <summary>
	/// Rebuilds the static showoff set from all showoff rows.
	/// </summary>
	protected	virtual void ArrangeShowoffData()
	{
		TM_ChartDB vSHOWOFF = this.GetChartDB(TM_ChartType.Showoff);
		if(vSHOWOFF == null) return;

		Dictionary<int, TM_ChartData> dicDATA = vSHOWOFF.GetDIC();
		if(dicDATA == null) return;
		TM_ShowoffData.ClearShowOffData();

		foreach(TM_ShowoffData vDATA in dicDATA.Values)
		{
			TM_ShowoffData.Add(vDATA);
		}
	}

	/// <summary>
	/// Registers each arena reward row, then sorts once after all rows are entered.
	/// </summary>
	protected	virtual void ArrangeWeeklyRewardData()
	{
		TM_ChartDB vARENA = this.GetChartDB(TM_ChartType.ArenaReward);
	
		if(vARENA == null) return;

		Dictionary<int, TM_ChartData> dicDATA = vARENA.GetDIC();
		if(dicDATA == null) return;

		foreach(TM_1vs1ArenaRewardData vDATA in dicDATA.Values)
		{
			TM_1vs1ArenaRewardData.EntryDATA(vDATA);
		}

		// Sorting after the loop rather than per entry means the order holds only once every row
		// is in.
		TM_1vs1ArenaRewardData.Sort();
	}

	/// <summary>
	/// Rebuilds the tutorial groups from the tutorial rows, then asks the resource manager to load
	/// tutorial assets.
	/// </summary>
	protected	virtual void ArrangeTutorialData()
	{
		TM_ChartDB vTUTORIAL = this.GetChartDB(TM_ChartType.Tutorial);
		if(vTUTORIAL == null) return;

		Dictionary<int, TM_ChartData> dicDATA = vTUTORIAL.GetDIC();
		if(dicDATA == null) return;

		TM_TutorialData.ClearTutorialGroup();

		foreach(TM_TutorialData vDATA in dicDATA.Values)
		{
			TM_TutorialData.EntryTutorialGroup(vDATA);
		}

		// Must follow the grouping above so loading sees the rebuilt groups.
		TM_ResMGR.a_inst.LoadTutorial();
	}


	/// <summary>
	/// Clears the guild chart manager's data, then passes each guild chart's rows to the matching
	/// manager step.
	/// </summary>
	protected virtual void ArrangeGuildData()
	{
		TM_ChartDB vDB = null;
		Dictionary<int, TM_ChartData> dicDATA = null;

		TM_GuildChartDataMgr.ClearGuildData();

		vDB = this.GetChartDB(TM_ChartType.GuildBasic);
		dicDATA = vDB.GetDIC();
		if(dicDATA!= null)
			TM_GuildChartDataMgr.ArrangeBasicData(dicDATA);
		
		vDB = this.GetChartDB(TM_ChartType.GuildSymbolMark);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrangeSymbolData(TM_GuildSymbolPartType.Mark, dicDATA);

		// The symbol color chart is passed twice: here for the mark color and again below for the
		// frame color, so both parts draw from one palette.
		vDB = this.GetChartDB(TM_ChartType.GuildSymbolColor);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrangeSymbolData(TM_GuildSymbolPartType.Mark_color, dicDATA);

		vDB = this.GetChartDB(TM_ChartType.GuildSymbolFrame);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrangeSymbolData(TM_GuildSymbolPartType.Frame, dicDATA);

		vDB = this.GetChartDB(TM_ChartType.GuildSymbolColor);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrangeSymbolData(TM_GuildSymbolPartType.Frame_color, dicDATA);

		vDB = this.GetChartDB(TM_ChartType.GuildRecruitRegion);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrangeRecruitConditionData(TM_GuildRecruitCondition.Recruit_Region, dicDATA);

		vDB = this.GetChartDB(TM_ChartType.GuildRecruitLevel);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrangeRecruitConditionData(TM_GuildRecruitCondition.Recruit_Level, dicDATA);
		
		vDB = this.GetChartDB(TM_ChartType.GuildRecruitType);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrangeRecruitConditionData(TM_GuildRecruitCondition.Recruit_Type, dicDATA);

		vDB = this.GetChartDB(TM_ChartType.GuildGrade);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrangeGradeData(dicDATA);

		vDB = this.GetChartDB(TM_ChartType.GuildPosition);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrangePositionData(dicDATA);

		vDB = this.GetChartDB(TM_ChartType.GuildTerritoryMap);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrangeTerritoryMapData(dicDATA);

		vDB = this.GetChartDB(TM_ChartType.GuildSkill);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrageSkillData(dicDATA);

		// The territory reward rows come from the weekly reward file, not the guild file, but are
		// still arranged by the guild manager.
		vDB = this.GetChartDB(TM_ChartType.GuildTerritoyReward);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrageRewardData(dicDATA);

		vDB = this.GetChartDB(TM_ChartType.GuildExpMethod);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrageGetMethodData(dicDATA);

		vDB = this.GetChartDB(TM_ChartType.GuildTerritoryBasic);
		dicDATA = vDB.GetDIC();
		if(dicDATA != null)
			TM_GuildChartDataMgr.ArrageTerritoryBaiscData(dicDATA);

		// The tier step receives the chart DB itself instead of its dictionary.
		TM_GuildChartDataMgr.ArrageTierData(this.GetChartDB(TM_ChartType.GuildTier));
	}

	/// <summary>
	/// Gives each raid helper row the full character skill dictionary so it can resolve its skill
	/// data; both charts must be loaded.
	/// </summary>
	protected void ArrangeRaidHelperData()
	{
		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.RaidHelper);
		TM_ChartDB vSkillDB = this.GetChartDB(TM_ChartType.CharSkill);
		if(vDB == null || vSkillDB == null) return;

		Dictionary<int, TM_ChartData> dicDATA = vDB.GetDIC();

		foreach(TM_RaidHelperData vDATA in dicDATA.Values)
		{
			vDATA.UpdateINFO(vSkillDB.GetDIC());
		}
	}

	/// <summary>
	/// Picks 2 or 3 distinct option group IDs at random for a class and item kind, or fewer when
	/// fewer groups exist.
	/// </summary>
	public	static	int[]	PickGroup(TM_ClassType eClass, TM_ItemKind eKind)
	{
		if(TM_ItemOptionData.a_dicOptionBundle.ContainsKey(eClass) == false)
			return null;

		// Unity's integer Random.Range excludes the upper bound, so iCount is 2 or 3.
		int iCount = UnityEngine.Random.Range(2, 4);

		List<int>  vGROUP  = new List<int>();
		List<int>  vSELECT = new List<int>();


		foreach(int vKEY in TM_ItemOptionData.a_dicOptionBundle[eClass][(int)eKind].Keys)
		{
			vGROUP.Add(vKEY);
		}

		// With only one group available, iCount drops to 1 so the loop below can finish.
		if(vGROUP.Count < iCount)
		{
			iCount = vGROUP.Count;
		}

		// Draws with rejection until enough distinct IDs are held; for example, 3 groups and
		// iCount 2 keep drawing until two different keys appear.
		while(vSELECT.Count < iCount)
		{
			var vPICK = vGROUP[UnityEngine.Random.Range(0, vGROUP.Count)];
			if(vSELECT.Contains(vPICK) == true) continue;

			vSELECT.Add(vPICK);
		}

		return TM_Util.ListToArray(vSELECT);
	}

	/// <summary>
	/// Returns one random option from the given group for a class and kind, or null when the class
	/// has no bundle or the group's array is empty.
	/// </summary>
	public	static	TM_ItemOptionData	PickOption(TM_ClassType eClass, TM_ItemKind eKind, int iGroupID)
	{
		if(TM_ItemOptionData.a_dicOptionBundle.ContainsKey(eClass) == false)
			return null;

		int iCount = TM_ItemOptionData.a_dicOptionBundle[eClass][(int)eKind][iGroupID].Length;
		if(iCount == 0)  return null;

		// Range(0, iCount) yields an index from 0 to iCount-1, always inside the array.
		return TM_ItemOptionData.a_dicOptionBundle[eClass][(int)eKind][iGroupID][UnityEngine.Random.Range(0,iCount)];
	}

	/// <summary>
	/// Looks up an option row by ID and returns null when it is absent or is not a
	/// TM_ItemOptionData.
	/// </summary>
	public TM_ItemOptionData GetOption(int iID)
	{
		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.ItemOption);
		if(vDB == null) return null;

		Dictionary<int, TM_ChartData> dicDATA = vDB.GetDIC();
		if(dicDATA == null || dicDATA.Count <= 0) return null;

		if(dicDATA.ContainsKey(iID) == false)
			return null;

		return dicDATA[iID] as TM_ItemOptionData;
	}

	/// <summary>
	/// Loads all chart files and then runs every Arrange step; OnFinish fires only after the last
	/// step.
	/// </summary>
	protected	virtual IEnumerator 	Load(EventDelegate OnFinish=null)
	{
		TM_Progress.a_inst.Init(0.0f, 1.0f, 0.0f, 0.5f);

		// All file coroutines start before any is awaited, so the files load side by side.
		Coroutine[]	vFNs = new Coroutine[m_vFILEs.Length];
		for(int i=0;i<m_vFILEs.Length;++i)
		{
			vFNs[i] = StartCoroutine(Load(m_vFILEs[i]));
		}

		// Waiting on each in turn ends when the slowest finishes; a coroutine already done returns
		// at once.
		for(int i=0;i<vFNs.Length;++i)
		{
			if(vFNs[i] != null)
				yield return vFNs[i];
		}

		TM_Progress.a_inst.Clear();

		// Order matters where steps read earlier results: item groups need ext rows before
		// EquipStartPartsItem, and raid helpers need the skill chart loaded.
		this.ArrangeItemOption();
		this.ArrangeClassData();
		this.ArrangeItemGroup();
		this.ArrangeStageItem();
		this.ArrangeSkillLevel();
		this.ArrangeMissionData();
		this.ArrangeReinforceData();
		this.ArrangeStageBot();
		this.ArrangeStageBattleField();
		this.ArrangeBookData();
		this.ArrangeItemData();
		this.ArrangeMessageData();
		this.ArrangeShowoffData();
		this.ArrangeWeeklyRewardData();
		this.ArrangeTutorialData();
		this.ArrangeGuildData();
		TM_LevelData.ArrangeData();
		TM_ItemChemiData.ArrangeData();
		ArrangeRaidHelperData();

		// The callback is optional; callers learn that loading has finished only through it.
		if(OnFinish != null)	OnFinish.Execute();
	}

	/// <summary>
	/// Returns immediately; the work runs as a coroutine on this component, so it must be active.
	/// </summary>
	public virtual void Initialize(EventDelegate onFinish=null)
	{
		StartCoroutine(Load(onFinish));
	}

	/// <summary>
	/// Creates a gear item for each ext row in the class's start item group, adds it to the
	/// character and equips it in gear set 0.
	/// </summary>
	public void EquipStartPartsItem(TM_CharacterDB vCHAR)
	{
		if(vCHAR == null || vCHAR.a_vClassData == null) return;

		TM_ItemGroupData vITMGRP = vCHAR.a_vClassData.PickStartItemGroupData();
		if(vITMGRP == null || vITMGRP.a_vItemExtData == null || vITMGRP.a_vItemExtData.Length < 1) return;

		for(int i=0; i<vITMGRP.a_vItemExtData.Length; ++i)
		{
			if(vITMGRP.a_vItemExtData[i] == null) continue;
			if(vITMGRP.a_vItemExtData[i].a_vItemData == null) continue;

			TM_ItemBase vITM = TM_ItemBase.CreateItem<TM_GearItem>(vITMGRP.a_vItemExtData[i].a_vItemData);
			if(vITM != null)
			{
				// The i-th ext row takes the i-th start grade, so a_vStartGrades needs at least as
				// many entries as the group's ext array.
				vITM.a_eGrade = vCHAR.a_vClassData.a_vStartGrades[i];
				vCHAR.AddITEM(vITM, false);
				vCHAR.EquipGEAR(vITM as TM_GearItem, TM_GearSetType.set_0);

				vITM.UpdateSTATs();
			}
		}
	}

	/// <summary>
	/// Collects every class model path plus the shared item icon prefab, preloads them within the
	/// given progress range, then loads each class model as a global object.
	/// </summary>
	public virtual IEnumerator WarmingUP(float fMIN, float fRANGE)
	{
		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.GlobalStart);
		if(vDB == null) yield break;

		Dictionary<int, TM_ChartData> dicCLASS = vDB.GetDIC();
		if(dicCLASS == null) yield break;

		List<string> vPATHs = new List<string>();
		foreach(TM_ClassData vDATA in dicCLASS.Values)
		{
			if(vDATA != null)
				vPATHs.Add(vDATA.a_strModel);
		}

		// Added after the class models so the icon prefab is preloaded in the same batch.
		vPATHs.Add("Prefabs/UI/Common/ui_item_icon");
		yield return StartCoroutine(TM_ResMGR.a_inst.PreLoadOBJs(vPATHs, fMIN, fRANGE));

		// Runs only after the preload coroutine has finished.
		foreach(TM_ClassData vDATA in dicCLASS.Values)
		{
			if(vDATA != null)
				TM_ResMGR.a_inst.LoadGlobalOBJ<GameObject>(vDATA.a_strModel);
		}

	}

	/// <summary>
	/// Gives the character every skill matching its class code and equips learned skills in the
	/// slot for their skill group.
	/// </summary>
	public void AddAllSkill(TM_CharacterDB vCHAR)
	{
		if(vCHAR == null || vCHAR.a_vClassData == null) return;


		TM_ChartDB vDB = this.GetChartDB(TM_ChartType.CharSkill);
		if(vDB == null) return;

		Dictionary<int, TM_ChartData> dicSkill = vDB.GetDIC();
		foreach(TM_CharSkillData vDATA in dicSkill.Values)
		{
			if(vDATA != null && vCHAR.CheckClassCode(vDATA.a_iClassCode))
			{
				TM_CharSkillBase vSkill = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(vDATA);
				if(vCHAR.AddSKILL(vSkill, false) && vSkill.a_IsLearning == true)
				{
					// Only learned skills that AddSKILL accepted reach this point; groups without
					// a case are added but not equipped.
					switch(vSkill.a_vCharSkillData.a_eGroup)
					{
					case TM_SkillGroup.Linked_TakeDown: vCHAR.EquipLinkedSkill(vSkill, TM_LinkedSkillSLOT.Linkedskill_BEGIN); break;
					case TM_SkillGroup.Linked_AirBorne: vCHAR.EquipLinkedSkill(vSkill, TM_LinkedSkillSLOT.Linkedskill_Airborne);  break;
					case TM_SkillGroup.Linked_Stun:     vCHAR.EquipLinkedSkill(vSkill, TM_LinkedSkillSLOT.Linkedskill_Stun); break;					
					case TM_SkillGroup.TakeDown:        vCHAR.EquipSkill(vSkill, TM_SkillSLOT.skill_start); break;
					case TM_SkillGroup.AirBorne:        vCHAR.EquipSkill(vSkill, TM_SkillSLOT.skill_AirBorne); break;
					case TM_SkillGroup.Stun:            vCHAR.EquipSkill(vSkill, TM_SkillSLOT.skill_Stun); break;
					case TM_SkillGroup.Basic:           vCHAR.EquipSkill(vSkill, TM_SkillSLOT.basic_attack); break;
					}
				}
			}
		}

		// Runs over every skill the character holds, including ones it had before this call, so
		// all stats are refreshed.
		foreach(TM_CharSkillBase vSKILL in vCHAR.a_dicSKILLs.Values)
		{
			vSKILL.UpdateSTATs();
		}
	}

	/// <summary>
	/// Subscribes to Firebase Messaging token events once the Firebase dependencies are available,
	/// trying to fix them first if needed.
	/// </summary>
	public void InitFCM()
	{
		var dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
		if (dependencyStatus != Firebase.DependencyStatus.Available) 
		{
			// The continuation checks again and subscribes only if the fix succeeded; otherwise no
			// token handler is attached.
			Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
				dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
				if (dependencyStatus == Firebase.DependencyStatus.Available)
				{
					Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
				}
			});
		}
		else
		{
			Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
		}
	}

	/// <summary>
	/// Sends the new token to the server together with the account serial number and the device
	/// language as an int.
	/// </summary>
	public void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
	{
		StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_fcm, null, m_vAccountCtrl.a_lSerialNO, token.Token, (int)Application.systemLanguage));
	}

	/// <summary>
	/// Read-only access to the account controller created in Awake.
	/// </summary>
	public TM_AccountCtrl a_vAccountCtrl {get { return m_vAccountCtrl; } }

	/// <summary>
	/// Holder behind a_inst; it is created when the class is first used.
	/// </summary>
	private static TM_SingletonOBJ<TM_GlobalChartMGR> m_vInstance = new TM_SingletonOBJ<TM_GlobalChartMGR>();
}
