/*
 * Decides when a tutorial popup appears and marks tutorials as done when the player has already
 * finished the step some other way. Awake builds the stage groups and, from the stage records of
 * three character slots, sets one clear flag per stage ID. StartTutorial picks candidates by the
 * exact type of the current UI screen, and ChoiceTutorial checks one given type. Both pass an
 * eligible type to ResetTutorial, which may remap it, save it as done instead, or add the tutorial
 * base prefab and start it. A type is eligible when its first TM_TutorialData entry is unused and
 * its required type is None or used.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("")]
internal class TM_TutorialMGR : TM_SimpleMGR
{
	private static TM_SingletonOBJ<TM_TutorialMGR> m_vInstance = new TM_SingletonOBJ<TM_TutorialMGR>();

	/// <summary>
	/// Non-null while the cannot-cancel message box is open. DenyBackButton checks this so that it
	/// never stacks a second box.
	/// </summary>
	protected GameObject m_vDenyBackButtonMSG = null;
	protected TM_TutorialCtrl m_vTutorialCTRL = null;
	protected TM_ItemCtrl m_vReinforceITEM = null;
	protected TM_ItemBase m_vPresentITEM = null;
	/// <summary>
	/// Maps a key tutorial to the tutorials grouped with it. The groups are built once in Awake and
	/// exposed only through the read-only a_vStageGroups.
	/// </summary>
	private Dictionary<TM_TutorialTYPE, List<TM_TutorialTYPE>> m_vStageGroups = new Dictionary<TM_TutorialTYPE, List<TM_TutorialTYPE>>();
	/// <summary>
	/// Nine flags, where index i comes from stage vStageIDs[i] in Awake. The a_vFirstClear
	/// properties read and write fixed indexes of this same array.
	/// </summary>
	protected bool[] m_vClearHistorys = new bool[9];

	public TM_TutorialMGR()
	{
	}

	public static TM_TutorialMGR	a_inst										{ get{ return m_vInstance.a_inst;			} }

	protected override void Awake()
	{
		// Runs first so the base setup, which also disables the component, happens before the
		// groups and flags are filled.
		base.Awake();

		// 1_1
		m_vStageGroups.Add(TM_TutorialTYPE.JoinStage, new List<TM_TutorialTYPE>());
		m_vStageGroups[TM_TutorialTYPE.JoinStage].Add(TM_TutorialTYPE.JoinStage);
		m_vStageGroups[TM_TutorialTYPE.JoinStage].Add(TM_TutorialTYPE.PrepareStage);
		m_vStageGroups[TM_TutorialTYPE.JoinStage].Add(TM_TutorialTYPE.StageBasic1_1);

		m_vStageGroups.Add(TM_TutorialTYPE.StageBasic1_1, new List<TM_TutorialTYPE>());
		m_vStageGroups[TM_TutorialTYPE.StageBasic1_1].Add(TM_TutorialTYPE.StageBasic1_1);

		// 1_5
		m_vStageGroups.Add(TM_TutorialTYPE.StageClear1_5, new List<TM_TutorialTYPE>());
		m_vStageGroups[TM_TutorialTYPE.StageClear1_5].Add(TM_TutorialTYPE.StageClear1_5);
		m_vStageGroups[TM_TutorialTYPE.StageClear1_5].Add(TM_TutorialTYPE.PrepareReinforce);
		m_vStageGroups[TM_TutorialTYPE.StageClear1_5].Add(TM_TutorialTYPE.StartReinforce);

		// 1_7
		m_vStageGroups.Add(TM_TutorialTYPE.StageClear1_7, new List<TM_TutorialTYPE>());
		m_vStageGroups[TM_TutorialTYPE.StageClear1_7].Add(TM_TutorialTYPE.StageClear1_7);
		m_vStageGroups[TM_TutorialTYPE.StageClear1_7].Add(TM_TutorialTYPE.PrepareSkillup);
		m_vStageGroups[TM_TutorialTYPE.StageClear1_7].Add(TM_TutorialTYPE.StartSkillup);

		// 1_12
		m_vStageGroups.Add(TM_TutorialTYPE.StageClear1_12, new List<TM_TutorialTYPE>());
		m_vStageGroups[TM_TutorialTYPE.StageClear1_12].Add(TM_TutorialTYPE.StageClear1_12);
		m_vStageGroups[TM_TutorialTYPE.StageClear1_12].Add(TM_TutorialTYPE.GotoNPC_Suppression);
		m_vStageGroups[TM_TutorialTYPE.StageClear1_12].Add(TM_TutorialTYPE.Prepare_Suppression);

		// 2_3
		m_vStageGroups.Add(TM_TutorialTYPE.StageClear2_3, new List<TM_TutorialTYPE>());
		m_vStageGroups[TM_TutorialTYPE.StageClear2_3].Add(TM_TutorialTYPE.StageClear2_3);
		m_vStageGroups[TM_TutorialTYPE.StageClear2_3].Add(TM_TutorialTYPE.GotoNPC_Daily);
		m_vStageGroups[TM_TutorialTYPE.StageClear2_3].Add(TM_TutorialTYPE.Prepare_Daily);

		// 5_12
		m_vStageGroups.Add(TM_TutorialTYPE.StageClear5_12, new List<TM_TutorialTYPE>());
		m_vStageGroups[TM_TutorialTYPE.StageClear5_12].Add(TM_TutorialTYPE.StageClear5_12);
		m_vStageGroups[TM_TutorialTYPE.StageClear5_12].Add(TM_TutorialTYPE.GotoNPC_Battlefield);
		m_vStageGroups[TM_TutorialTYPE.StageClear5_12].Add(TM_TutorialTYPE.Prepare_Battlefield);

		// 3_12
		m_vStageGroups.Add(TM_TutorialTYPE.StageClear3_12, new List<TM_TutorialTYPE>());
		m_vStageGroups[TM_TutorialTYPE.StageClear3_12].Add(TM_TutorialTYPE.StageClear3_12);
		m_vStageGroups[TM_TutorialTYPE.StageClear3_12].Add(TM_TutorialTYPE.GotoNPC_Arena);
		m_vStageGroups[TM_TutorialTYPE.StageClear3_12].Add(TM_TutorialTYPE.Prepare_Arena);

		// 3_5
		m_vStageGroups.Add(TM_TutorialTYPE.StageClear3_5, new List<TM_TutorialTYPE>());
		m_vStageGroups[TM_TutorialTYPE.StageClear3_5].Add(TM_TutorialTYPE.StageClear3_5);
		m_vStageGroups[TM_TutorialTYPE.StageClear3_5].Add(TM_TutorialTYPE.GotoNPC_Raid);
		m_vStageGroups[TM_TutorialTYPE.StageClear3_5].Add(TM_TutorialTYPE.Prepare_Raid);

		// 2_12
		m_vStageGroups.Add(TM_TutorialTYPE.StageClear2_12, new List<TM_TutorialTYPE>());
		m_vStageGroups[TM_TutorialTYPE.StageClear2_12].Add(TM_TutorialTYPE.GotoNPC_Guild);
		m_vStageGroups[TM_TutorialTYPE.StageClear2_12].Add(TM_TutorialTYPE.Prepare_Guild);

		// The order is significant: the position of each ID is the index of its flag in
		// m_vClearHistorys and of the matching a_vFirstClear accessor.
		int[] vStageIDs = new int[]
		{
			10500, 10700, 11200, 20300, 51200, 31200, 30500, 10100, 21200
		};
		for( int i = 0; i < vStageIDs.Length; ++i )
		{
			// 이미 여러 캐릭터에서 중 한번이라도 클리어했으면 skip
			if( m_vClearHistorys[i] == true )
			{
				continue;
			}

			// 3개의 캐릭터 슬롯을 다 체크해서
			for( byte j = 0; j < 3; ++j )
			{
				// Slots 0 to 2 are checked in order. The first slot whose record counts as cleared
				// sets the flag and ends the slot loop.
				TM_CharacterDB vCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharDB(j);
				// A missing character or a missing stage record counts as not cleared for that
				// slot.
				TM_StageDB vStageDB = vCharDB == null ? null : vCharDB.GetStageDB(vStageIDs[i]);
				if( vStageDB == null )
				{
					continue;
				}
				
				// Only these three results count as a clear. Any other result leaves the flag
				// false unless another slot sets it.
				if( vStageDB.a_eResult == TM_StageResult.Perfect || vStageDB.a_eResult == TM_StageResult.Good || vStageDB.a_eResult == TM_StageResult.NotBad )
				{
					m_vClearHistorys[i] = true;
					break;
				}
			}
		}
	}
	
	private TM_TutorialCtrl AddTutorialBase()
	{
		// Instantiates the tutorial base under the popup root. The result is null if the object or
		// its TM_TutorialCtrl component is missing.
		GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_tutorial_base", TM_UIBase.a_vCurrentUI.a_vPopupUIs.transform, null);
		return vObj == null ? null : vObj.GetComponent<TM_TutorialCtrl>();
	}
	
	public void DenyBackButton()
	{
		// With no current UI, or a box already showing, nothing is opened.
		if( TM_UIBase.a_vCurrentUI == null || m_vDenyBackButtonMSG != null )
		{
			return;
		}
		
		// The OK button's delegate refers to OnCloseDenyBackButtonMSG by its string name, so
		// renaming that method would leave m_vDenyBackButtonMSG set and block every later box.
		m_vDenyBackButtonMSG = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_cannot_cancel_tutorial"), new string[1]{"text_key_ui_ok"}, new EventDelegate[1][]{new EventDelegate[1]{CreateEventDelegate(this, "OnCloseDenyBackButtonMSG")}}, true);
	}

	private void OnCloseDenyBackButtonMSG()
	{
		m_vDenyBackButtonMSG = null;
	}

	public void ChoiceTutorial(TM_TutorialTYPE eTutorial)
	{
		// The checks run left to right, so the dictionary lookup only happens after ContainsKey
		// has succeeded. Unknown or already used types are ignored.
		if( TM_UIBase.a_vCurrentUI == null || TM_UIBase.a_vCurrentUI.a_vPopupUIs == null || !TM_TutorialData.a_dicTutorial.ContainsKey(eTutorial) || TM_TutorialData.a_dicTutorial[eTutorial][0].a_USE == true )
		{
			return;
		}
		
		TM_TutorialTYPE eRequired = TM_TutorialData.a_dicTutorial[eTutorial][0].a_eRequiredT;
		// 필수 튜토리얼 없거나 필수튜토가 완료한 경우
		if( eRequired == TM_TutorialTYPE.None || 0 <= (int)eRequired && (int)eRequired < byte.MaxValue && TM_TutorialData.a_dicTutorial.ContainsKey(eRequired) && TM_TutorialData.a_dicTutorial[eRequired][0].a_USE == true )
		{
			// ResetTutorial can still decline, and its result is discarded here.
			ResetTutorial(eTutorial);
		}
	}

	public bool StartTutorial()
	{
		if( TM_UIBase.a_vCurrentUI == null || TM_UIBase.a_vCurrentUI.a_vPopupUIs == null )
		{
			return false;
		}

		// Types are compared exactly, so a subclass of one of these screens gets no candidates.
		System.Type type = TM_UIBase.a_vCurrentUI.GetType();
		TM_TutorialTYPE[] vTutorialTypes = null;

		// List order is priority: the loop below hands off the first eligible type.
		if( type == typeof(TM_SquareUI) )
		{
			vTutorialTypes = new TM_TutorialTYPE[]
			{
				TM_TutorialTYPE.JoinStage,
				TM_TutorialTYPE.PrepareReinforce,
				TM_TutorialTYPE.PrepareSkillup,
				TM_TutorialTYPE.GotoNPC_Suppression,
				TM_TutorialTYPE.GotoNPC_Daily,
				TM_TutorialTYPE.GotoNPC_Battlefield,
				TM_TutorialTYPE.GotoNPC_Arena,
				TM_TutorialTYPE.GotoNPC_Raid,
				TM_TutorialTYPE.GotoNPC_Guild
			};
		}
		else if( type == typeof(TM_StageUI) )
		{
			vTutorialTypes = new TM_TutorialTYPE[]
			{
				TM_TutorialTYPE.PrepareStage,
				TM_TutorialTYPE.PrepareReinforce,
				TM_TutorialTYPE.PrepareSkillup,
				TM_TutorialTYPE.GotoNPC_Suppression,
				TM_TutorialTYPE.GotoNPC_Daily,
				TM_TutorialTYPE.GotoNPC_Battlefield,
				TM_TutorialTYPE.GotoNPC_Arena,
				TM_TutorialTYPE.GotoNPC_Raid,
				TM_TutorialTYPE.GotoNPC_Guild
			};
		}
		else if( type == typeof(TM_InventoryUI) )
		{
			vTutorialTypes = new TM_TutorialTYPE[]
			{
				TM_TutorialTYPE.StartReinforce
			};
		}
		else if( type == typeof(TM_SkillUI) )
		{
			vTutorialTypes = new TM_TutorialTYPE[]
			{
				TM_TutorialTYPE.StartSkillup
			};
		}

		// Any other screen has no tutorials to start.
		if( vTutorialTypes == null )
		{
			return false;
		}

		for( int i = 0; i < vTutorialTypes.Length; ++i )
		{
			// Unknown or used types are skipped. Only the first entry of each type's list is
			// consulted.
			if( !TM_TutorialData.a_dicTutorial.ContainsKey(vTutorialTypes[i]) || TM_TutorialData.a_dicTutorial[vTutorialTypes[i]][0].a_USE == true )
			{
				continue;
			}

			TM_TutorialTYPE eRequired = TM_TutorialData.a_dicTutorial[vTutorialTypes[i]][0].a_eRequiredT;
			// 필수 튜토리얼 없거나 필수튜토가 완료한 경우
			if( eRequired == TM_TutorialTYPE.None || 0 <= (int)eRequired && (int)eRequired < byte.MaxValue && TM_TutorialData.a_dicTutorial.ContainsKey(eRequired) && TM_TutorialData.a_dicTutorial[eRequired][0].a_USE == true )
			{
				// On the inventory screen, a present item is created once and then reused. The ID
				// depends on the current slot index, and a slot outside 0 to 2 leaves the ID at 0.
				if( type == typeof(TM_InventoryUI) && a_vPresentITEM == null )
				{
					int iItemID = 0;
					switch( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex )
					{
						case 0: iItemID = 400110; break;
						case 1: iItemID = 401004; break;
						case 2: iItemID = 410004; break;
					}
					a_vPresentITEM = TM_ItemBase.CreateItem<TM_GearItem>(TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, iItemID));
				}
				// The first eligible candidate ends the scan even if ResetTutorial returns false,
				// so later candidates wait for another call.
				return ResetTutorial(vTutorialTypes[i]);
			}
		}
		return false;
	}

	public bool ResetTutorial(TM_TutorialTYPE eTutorialType)
	{
		// The first switch can remap the requested type or finish it early, before any data
		// checks.
		switch( eTutorialType )
		{
			case TM_TutorialTYPE.GotoNPC_Suppression:
			case TM_TutorialTYPE.GotoNPC_Daily:
			case TM_TutorialTYPE.GotoNPC_Raid:
			case TM_TutorialTYPE.GotoNPC_Arena:
			case TM_TutorialTYPE.GotoNPC_Battlefield:
			case TM_TutorialTYPE.GotoNPC_Guild:
				// On the stage screen, every GotoNPC tutorial is replaced with GotoLobby, and
				// GotoLobby's own data must then exist and be unused.
				if( TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_StageUI) )
				{
					eTutorialType = TM_TutorialTYPE.GotoLobby;
				}
				break;
			// 1 - 1 신형 튜토리얼 클리어 처리용
			case TM_TutorialTYPE.JoinStage:
				if( a_vFirstClear1_1 == true )
				{
					// When the 1-1 clear flag is set, the whole JoinStage group is saved as done
					// and no popup appears.
					TM_ResMGR.a_inst.SaveTutorialGroup(eTutorialType);
					return false;
				}
				break;
		}

		if( !TM_TutorialData.a_dicTutorial.ContainsKey(eTutorialType) )
		{
			return false;
		}

		List<TM_TutorialData> vTutorialData = TM_TutorialData.a_dicTutorial[eTutorialType];
		// A null or empty list, or a first entry already used, means there is nothing to show.
		if( vTutorialData == null || vTutorialData.Count < 1 || vTutorialData[0].a_USE == true )
		{
			return false;
		}

		switch( eTutorialType )
		{
			// 4 - 1
			case TM_TutorialTYPE.PrepareReinforce:
				// If a reinforce has already happened, both the prepare and start steps are saved
				// as done instead of being shown. The same pattern applies to skill-up below.
				if( canReinforceTutorial() == true )
				{
					TM_ResMGR.a_inst.SaveTutorial(TM_TutorialTYPE.PrepareReinforce);
					TM_ResMGR.a_inst.SaveTutorial(TM_TutorialTYPE.StartReinforce);
					return false;
				}
				break;
			// 4 - 2
			case TM_TutorialTYPE.PrepareSkillup:
				if( IsSKILLUP() == true )
				{
					TM_ResMGR.a_inst.SaveTutorial(TM_TutorialTYPE.PrepareSkillup);
					TM_ResMGR.a_inst.SaveTutorial(TM_TutorialTYPE.StartSkillup);
					return false;
				}
				break;
		}
		
		// Replaces any earlier controller reference without cleaning it up. The new one is null if
		// the prefab failed to load.
		m_vTutorialCTRL = AddTutorialBase();
		if( m_vTutorialCTRL == null )
		{
			return false;
		}
		
		m_vTutorialCTRL.ResetTutorialCtrl(eTutorialType);
		return true;
	}

	// 무기 세팅이 하나라도 바뀌었는지 
	private bool canReinforceTutorial()
	{
		// Returns true when the player already upgraded gear. A missing gear array or empty slot 4
		// also returns true, so the reinforce tutorial is skipped. For example, slot 4 with
		// upgrade 2 returns true, while upgrade 1 and grade 1 go on to check every inventory item.
		TM_CharacterDB vCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if( vCharDB.a_vGEARs == null || vCharDB.a_vGEARs[4] == null )
		{
			return true;
		}

		if( vCharDB.a_vGEARs[4].a_iUpgrade > 1 || (int)vCharDB.a_vGEARs[4].a_eGrade > 1 )
		{
			return true;
		}

		foreach( TM_ItemBase vItem in vCharDB.a_vITEMs )
		{
			if( vItem == null )
			{
				continue;
			}

			if( vItem.a_iUpgrade > 1 || (int)vItem.a_eGrade > 1 )
			{
				return true;
			}
		}

		return false;
	}

	// 스킬 업 한적이 있는지
	private bool IsSKILLUP()
	{
		// Walks skill groups from TakeDown up to the member with value 6 inclusive, and returns
		// true as soon as any group shows a level above 1.
		TM_CharacterDB vCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if( vCharDB == null )
		{
			return false;
		}

		for( TM_SkillGroup i = TM_SkillGroup.TakeDown; (int)i <= 6; ++i )
		{
			TM_CharSkillBase[] vGroup = vCharDB.GetBySkillGroups(i);
			if( IsSKILLUP(vGroup) == true )
			{
				return true;
			}
		}

		for( TM_SkillGroup i = TM_SkillGroup.TakeDown; (int)i <= 6; ++i )
		{
			TM_CharSkillBase[] vGroup = vCharDB.GetBySkillGroups(i);
			if( IsSKILLUP(vGroup) == true )
			{
				return true;
			}
		}

		return false;
	}

	private bool IsSKILLUP(TM_CharSkillBase[] vSKILLs)
	{
		// A null or empty group counts as no skill-up.
		if( vSKILLs == null || vSKILLs.Length < 1 )
		{
			return false;
		}

		for( int i = 0; i < vSKILLs.Length; ++i )
		{
			// Skills with no level array are skipped rather than failing.
			if( vSKILLs[i].a_iSkillLevel == null || vSKILLs[i].a_iSkillLevel.Length < 1 )
			{
				continue;
			}

			for( int j = 0; j < vSKILLs[i].a_iSkillLevel.Length; ++j )
			{
				// Any single level above 1, for example 2, is enough to count as a skill-up.
				if( vSKILLs[i].a_iSkillLevel[j] > 1 )
				{
					return true;
				}
			}
		}
		return false;
	}

	public TM_TutorialCtrl	a_vTutorialCTRL 							{ get{ return m_vTutorialCTRL;				}
																		set{ m_vTutorialCTRL = value;				} }
	public TM_ItemCtrl		a_vReinforceITEM							{ get{ return m_vReinforceITEM;				}
																		set{ m_vReinforceITEM = value;				} }
	public TM_ItemBase		a_vPresentITEM								{ get{ return m_vPresentITEM;				}
																		set{ m_vPresentITEM = value;				} }
	/// <summary>
	/// These accessors index the same array that Awake fills, and their indexes follow the order of
	/// vStageIDs.
	/// </summary>
	public bool				a_vFirstClear1_5							{ get{ return m_vClearHistorys[0];			}
																		set{ m_vClearHistorys[0] = value;			} }
	public bool				a_vFirstClear1_7							{ get{ return m_vClearHistorys[1];			}
																		set{ m_vClearHistorys[1] = value;			} }
	public bool				a_vFirstClear1_12							{ get{ return m_vClearHistorys[2];			}
																		set{ m_vClearHistorys[2] = value;			} }
	public bool				a_vFirstClear2_3							{ get{ return m_vClearHistorys[3];			}
																		set{ m_vClearHistorys[3] = value;			} }
	public bool				a_vFirstClear5_12							{ get{ return m_vClearHistorys[4];			}
																		set{ m_vClearHistorys[4] = value;			} }
	public bool				a_vFirstClear3_3							{ get{ return m_vClearHistorys[5];			}
																		set{ m_vClearHistorys[5] = value;			} }
	public bool				a_vFirstClear3_5							{ get{ return m_vClearHistorys[6];			}
																		set{ m_vClearHistorys[6] = value;			} }
	public bool				a_vFirstClear1_1							{ get{ return m_vClearHistorys[7];			}
																		set{ m_vClearHistorys[7] = value;			} }
	public bool				a_vFirstClear2_12							{ get{ return m_vClearHistorys[8];			}
																		set{ m_vClearHistorys[8] = value;			} }

	/// <summary>
	/// A replacement array needs at least nine entries, because the accessors above read up to
	/// index 8 and would throw otherwise.
	/// </summary>
	public bool[]			a_vClearHistorys							{ get{ return m_vClearHistorys;				}
																		set{ m_vClearHistorys = value;				} }
	public Dictionary<TM_TutorialTYPE, List<TM_TutorialTYPE>> a_vStageGroups	{ get{ return m_vStageGroups;				} }
}
