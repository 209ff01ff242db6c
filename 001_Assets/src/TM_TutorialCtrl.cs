/*
 * Drives step-by-step tutorials. ResetTutorialCtrl loads the step list for one tutorial type,
 * rebuilds a table of per-step callbacks and shows the first step's message. OnNextSTEP then moves
 * forward one step at a time; passing the last step closes this UI and saves the tutorial as done.
 * When a step's message ends, the callback stored at [tutorial type][step] runs: most enable
 * m_GameObjCTRL, hide one explain object, show the next and make the main trigger call OnNextSTEP.
 * Public handlers wired to UI events forward taps to the real stage, inventory, daily,
 * battlefield, arena and raid screens found on the current UI. Many handlers read m_iCurrentSTEP
 * and m_vTutorialDATA, so ResetTutorialCtrl must run before them.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/Tutorial Ctrl")]
internal class TM_TutorialCtrl : TM_SimpleComp
{
	/// <summary>
	/// Values double as indices into m_vExplainObjects, so their order must match that serialized
	/// array. GetExplainObject returns null for a value past the array's end.
	/// </summary>
	protected enum TM_ExplainObject
	{
		stage_button = 0,
		stage_prepare_boost,
		stage_clear_time,
		stage_usagefee,
		stage_explore_continuing,
		stage_suppression,
		stage_start,
		MaterialList,
		cloak_equip_slot,
		prepare_reinforce_btn,
		do_reinforce_btn,
		daily_step1,
		daily_step2,
		daily_step3,
		daily_step4,
		battlefield_step1,
		battlefield_step2,
		battlefield_step3,
		battlefield_step4,
		arena_step1,
		arena_step2,
		arena_step3,
		arena_step4,
		raid_step1,
		raid_step2,
		raid_step3,
		raid_step4,
		raid_step5,
	}

	/// <summary>
	/// Index of the active entry in m_vTutorialDATA. OnNextSTEP keeps it within 0..Count, and
	/// reaching Count ends the tutorial.
	/// </summary>
	protected int	m_iCurrentSTEP;
	protected TM_AccountCtrl			m_vAccountCtrl	= null;

	/// <summary>
	/// Count marks that no tutorial has been started yet; ResetTutorialCtrl overwrites it.
	/// </summary>
	protected TM_TutorialTYPE m_eCurrnetTutorialType = TM_TutorialTYPE.Count;
	/// <summary>
	/// Filled by ResetCharDBs with the selected slot first. The raid step handlers read entries 0
	/// to 2 from it.
	/// </summary>
	protected List<TM_CharacterDB>		m_vCHARs		= new List<TM_CharacterDB>();
	/// <summary>
	/// New list built from the chart's step list for the current type, so adding or removing
	/// entries here leaves the chart's list unchanged.
	/// </summary>
	protected List<TM_TutorialData>		m_vTutorialDATA	= new List<TM_TutorialData>();
	
	[SerializeField] protected TM_GameObjCtrl		m_GameObjCTRL		= null;
	[SerializeField] protected TM_SceneLoader		m_vSceneLoader		= null;

	[SerializeField] protected GameObject[]			m_vTutorial			= null;
	[SerializeField] protected GameObject			m_vGotoLobbyTutorial= null;
	[SerializeField] protected GameObject[]			m_vBattleButtons	= null;
	[SerializeField] protected GameObject[]			m_vBattleButtonsSuppression	= null;
	[SerializeField] protected GameObject[]			m_vBattleButtonsDaily	= null;
	[SerializeField] protected GameObject[]			m_vBattleButtonsBattlefield	= null;
	[SerializeField] protected GameObject[]			m_vBattleButtonsArena	= null;
	[SerializeField] protected GameObject[]			m_vBattleButtonsRaid	= null;
	[SerializeField] protected GameObject[]			m_vGuildButton			= null;
	[SerializeField] protected UIEventTrigger		m_vMainTrigger		= null;
	[SerializeField] protected TM_StageCtrl			m_vStageCtrl		= null;
	/// <summary>
	/// Indexed by TM_ExplainObject. Each step handler deactivates one entry and activates the next.
	/// </summary>
	[SerializeField] protected GameObject[]			m_vExplainObjects	= null;

	[SerializeField] protected TM_ItemCtrl			m_vPresentItemCTRL	= null;

	[SerializeField] protected UISprite[]			m_vSkillICONs		= null;
	[SerializeField] protected GameObject[]			m_vSelectMarks		= null;
	[SerializeField] protected GameObject[]			m_vSkillLock		= null;
	[SerializeField] protected GameObject[]			m_vLearnEffects		= null;
	[SerializeField] protected UISprite				m_vStatICON			= null;

	/// <summary>
	/// Indexed by TM_RaidStepClassIcon through GetRaidClassIcon.
	/// </summary>
	[SerializeField] protected UISprite[]						m_vRaidClassIcons		= null;
	/// <summary>
	/// Indexed by TM_RaidStepLabel through GetRaidLabel.
	/// </summary>
	[SerializeField] protected UILabel[]						m_vRaidLabels			= null;
	[SerializeField] protected TM_RaidDifficultyItemCtrl		m_vRaidDifficulty		= null;
	[SerializeField] protected TM_RaidFriendItemCtrl[]			m_vRaidStep4Slot1ITEMs	= null;
	[SerializeField] protected TM_RaidFriendItemCtrl[]			m_vRaidStep4Slot2ITEMs	= null;

	[SerializeField] protected TM_StageCtrl			m_vArenaStageCTRL	= null;

	/// <summary>
	/// Learned stun-group skill chosen by InitSkillUpTutorial. DoSkillUp does nothing while this is
	/// null.
	/// </summary>
	private TM_CharSkillBase						m_vSelectSkill		= null;

	/// <summary>
	/// Values are indices into m_vRaidClassIcons, so their order must match that array.
	/// </summary>
	protected enum TM_RaidStepClassIcon
	{
		step3_icon = 0,
		step4_icon1,
		step4_icon2,
		step4_icon3,
	}

	/// <summary>
	/// Values are indices into m_vRaidLabels, so their order must match that array.
	/// </summary>
	protected enum TM_RaidStepLabel
	{
		step3_nickname = 0,
		step3_rating,

		step4_nickname1,
		step4_nickname2,
		step4_nickname3,

		step4_rating1,
		step4_rating2,
		step4_rating3,
	}


	
	/// <summary>
	/// Callback table indexed first by (int)TM_TutorialTYPE, then by step. An unfilled row, or a
	/// step past a row's length, yields a null ending delegate. Example: in row 1, entry 2 is
	/// StagePrepare_Boost, which fires when the message of step 2 ends.
	/// </summary>
	private EventDelegate[][]			m_vMsgEndingDelegates = new EventDelegate[27][];



	protected override void Awake()
	{
		base.Awake();

		// Cached for ResetCharDBs and the raid labels, which read the slot index and nickname from
		// it.
		m_vAccountCtrl	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Clears the manager's reference only when it still points here, so destroying an old
		// controller never unregisters a newer one.
		if ( TM_TutorialMGR.a_inst.a_vTutorialCTRL == this )
		{
			TM_TutorialMGR.a_inst.a_vTutorialCTRL = null;
		}
	}

	/// <summary>
	/// Position i in the stun-group skill array drives entry i of m_vSkillICONs, m_vSkillLock,
	/// m_vSelectMarks and m_vLearnEffects, so those arrays need at least as many entries. Learned
	/// skills show their icon unlocked and marked; the rest are shown locked. When several skills
	/// are learned, the last one in the array becomes m_vSelectSkill and sets m_vStatICON.
	/// </summary>
	private void InitSkillUpTutorial()
	{
		TM_CharacterDB vCharDB	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if ( null == vCharDB ) return;

		TM_CharSkillBase[]	vSkillINFOs		= vCharDB.GetBySkillGroups(TM_SkillGroup.Stun);
		if ( null == vSkillINFOs || 0 >= vSkillINFOs.Length ) return;
		
		for ( int i = 0; i < vSkillINFOs.Length; ++i )
		{
			if ( vSkillINFOs[i].a_IsLearning )
			{
				m_vSkillICONs[i].spriteName = vSkillINFOs[i].a_vCharSkillData.a_strIconSprite;
				m_vSkillLock[i].SetActive(false);
				m_vSelectMarks[i].SetActive(true);
				m_vLearnEffects[i].SetActive(true);

				// Shows the icon of the first stat the skill uses, so a_eUseSTATs must hold at
				// least one entry.
				m_vStatICON.spriteName	= TM_FormulaData.GetStatIcon(vSkillINFOs[i].a_vCharSkillData.a_eUseSTATs[0]);

				m_vSelectSkill = vSkillINFOs[i];
			}
			else
			{
				m_vSkillLock[i].SetActive(true);
				m_vSelectMarks[i].SetActive(false);
				m_vLearnEffects[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Entry point for a tutorial. It loads the steps, rebuilds the callback table, starts at step
	/// 0 and shows the first message. a_dicTutorial must contain the type, and its list must not be
	/// empty, because ResetMessage reads entry 0.
	/// </summary>
	public void ResetTutorialCtrl( TM_TutorialTYPE eTutorialType )
	{
		m_eCurrnetTutorialType	= eTutorialType;

		m_vTutorialDATA.Clear();
		m_vTutorialDATA			= new List<TM_TutorialData>( TM_TutorialData.a_dicTutorial[ eTutorialType ] );

		// Must run before the lookup below, which reads the table this fills.
		ResetClickEvents();
		
		m_iCurrentSTEP				= 0;

		EventDelegate	vEndingDelegate = null;

		// The bound check keeps types at or past the table size of 27 off the array; such types
		// get a null ending delegate.
		if ( (int)m_eCurrnetTutorialType < 27 &&
			null != m_vMsgEndingDelegates[(int)m_eCurrnetTutorialType] &&
			m_vMsgEndingDelegates[(int)m_eCurrnetTutorialType].Length > m_iCurrentSTEP )
		{
			vEndingDelegate	= m_vMsgEndingDelegates[(int)m_eCurrnetTutorialType][m_iCurrentSTEP];
		}

		switch ( m_eCurrnetTutorialType )
		{
			case TM_TutorialTYPE.GotoLobby:

				// When the table gives GotoLobby no entry for step 0, its first message ends with
				// DoGotoLobby instead.
				if ( null == vEndingDelegate )
					vEndingDelegate = CreateEventDelegate(this, "DoGotoLobby");

				break;

			// These prepare tutorials advance by tapping the main trigger rather than through a
			// message ending.
			case TM_TutorialTYPE.Prepare_Daily:
			case TM_TutorialTYPE.Prepare_Raid:
			case TM_TutorialTYPE.Prepare_Arena:
			case TM_TutorialTYPE.Prepare_Battlefield:
			case TM_TutorialTYPE.Prepare_Guild:
				m_vMainTrigger.onClick.Clear();
				m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
			break;
		}

		// EntryEndingEvents takes an array, so the single delegate is wrapped in a one-item array;
		// the item may be null.
		ResetMessage(new EventDelegate[1] { vEndingDelegate });

		// Only the skill-up tutorial fills the skill icon panel.
		if ( TM_TutorialTYPE.StartSkillup == m_eCurrnetTutorialType )
		{
			InitSkillUpTutorial();
		}
	}

	/// <summary>
	/// Shows the current step's message, or starts the step directly when it has none. A message ID
	/// of 0 or more means there is a message: the ending delegate is registered first, then the
	/// message opens, and m_GameObjCTRL is disabled while it shows. A negative ID closes the
	/// message window and calls DoTutorialStart at once. Nothing happens when the current UI has no
	/// message controller.
	/// </summary>
	private void ResetMessage( EventDelegate[] vEndingDelegate )
	{
		TM_MessageCtrl	vMSG		= TM_UIBase.a_vCurrentUI.CheckMsgCtrl();

		if ( null == vMSG ) return;

		if ( 0 <= m_vTutorialDATA[ m_iCurrentSTEP ].a_iMsgID )
		{
			vMSG.EntryEndingEvents( vEndingDelegate );
			vMSG.InitMessage( m_vTutorialDATA[ m_iCurrentSTEP ].a_iMsgID );

			// Stays disabled until an ending callback calls Enable again.
			m_GameObjCTRL.Disable();
		}
		else
		{
			TM_UIBase.a_vCurrentUI.CloseUI(vMSG.gameObject);
			DoTutorialStart();
		}
	}

	/// <summary>
	/// Rebuilds the table rows for the tutorial types that react to message endings. The entry at
	/// index s runs when the message of step s ends. Most rows begin with DoTutorialStart, which
	/// shows the step's tutorial object; later entries drive that tutorial's explain-object
	/// sequence. Rows not assigned here keep their previous value, which is null at first.
	/// </summary>
	private void ResetClickEvents()
	{
		m_vMsgEndingDelegates[0]		= new EventDelegate[2]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "OpenBattleButtons"),
		};

		// Stage preparation: after the stage button, the highlight walks boost, clear time, usage
		// fee, explore continuing and finally the start button.
		m_vMsgEndingDelegates[1]		= new EventDelegate[7]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "SelectStage"),
			CreateEventDelegate(this, "StagePrepare_Boost"),
			CreateEventDelegate(this, "StagePrepare_ClearTime"),
			CreateEventDelegate(this, "StagePrepare_UsageFee"),
			CreateEventDelegate(this, "StagePrepare_ExploreContinuing"),
			CreateEventDelegate(this, "StagePrepare_Start"),
		};

		m_vMsgEndingDelegates[3]	= new EventDelegate[1]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
		};

		// Cloak reinforcement: the material list, then the reinforce button. The message of step 3
		// advances on its own when it ends.
		m_vMsgEndingDelegates[4]		= new EventDelegate[4]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "SetMaterialChoice"),
			CreateEventDelegate(this, "ReadyGrowCloak"),
			CreateEventDelegate(this, "OnNextSTEP"),
		};

		m_vMsgEndingDelegates[6]	= new EventDelegate[1]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
		};

		// At step 1, SimpleEnd closes the UI and saves, without walking any remaining steps.
		m_vMsgEndingDelegates[7]		= new EventDelegate[2]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "SimpleEnd"),
		};

		m_vMsgEndingDelegates[9]=  new EventDelegate[2]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "OpenBattleButtonsSuppression"),
		};
		
		m_vMsgEndingDelegates[10]	= new EventDelegate[1]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
		};

		m_vMsgEndingDelegates[12]	= new EventDelegate[2]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "OpenBattleButtonDaily"),
		};

		m_vMsgEndingDelegates[13]	= new EventDelegate[4]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "DailyGoStep2"),
			CreateEventDelegate(this, "DailyGoStep3"),
			CreateEventDelegate(this, "DailyGoStep4"),
		};

		m_vMsgEndingDelegates[21]= new EventDelegate[2]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "OpenBattleButtonBattlefield"),
		};

		m_vMsgEndingDelegates[22]	= new EventDelegate[4]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "BattlefieldGoStep2"),
			CreateEventDelegate(this, "BattlefieldGoStep3"),
			CreateEventDelegate(this, "BattlefieldGoStep4"),
		};

		m_vMsgEndingDelegates[18]= new EventDelegate[2]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "OpenBattleButtonArena"),
		};

		m_vMsgEndingDelegates[19]	= new EventDelegate[4]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "ArenaGoStep2"),
			CreateEventDelegate(this, "ArenaGoStep3"),
			CreateEventDelegate(this, "ArenaGoStep4"),
		};

		m_vMsgEndingDelegates[15]	= new EventDelegate[2]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "OpenBattleButtonRaid"),
		};

		// The raid row stops at RaidGoStep4; the message of step 4 advances by itself through
		// OnNextSTEP.
		m_vMsgEndingDelegates[16]	= new EventDelegate[5]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "RaidGoStep2"),
			CreateEventDelegate(this, "RaidGoStep3"),
			CreateEventDelegate(this, "RaidGoStep4"),
			CreateEventDelegate(this, "OnNextSTEP"),
		};

		m_vMsgEndingDelegates[25]	= new EventDelegate[2]
		{
			CreateEventDelegate(this, "DoTutorialStart"),
			CreateEventDelegate(this, "OpenGuildButton"),
		};

		// A single entry whose message ending advances straight away.
		m_vMsgEndingDelegates[26]	= new EventDelegate[1]
		{
			CreateEventDelegate(this, "OnNextSTEP"),
		};
	}
     
	/// <summary>
	/// Advances one step; Mathf.Min keeps the index at Count even on repeated calls. Example: with
	/// 4 steps, a call at step 3 gives 4, which closes this UI and saves the tutorial as done.
	/// Otherwise the next step's message is shown with its callback from the table.
	/// </summary>
	public void OnNextSTEP()
	{
		m_iCurrentSTEP	= Mathf.Min(m_vTutorialDATA.Count, ++m_iCurrentSTEP);

		if ( m_vTutorialDATA.Count == m_iCurrentSTEP )
		{
			TM_UIBase.a_vCurrentUI.CloseUI(base.gameObject);
			TM_ResMGR.a_inst.SaveTutorial(m_eCurrnetTutorialType);
			return;
		}

		EventDelegate	vEndingDelegate = null;

		// A missing row, or a step beyond the row's length, leaves the ending delegate null, so
		// that message ends with no callback.
		if ( null != m_vMsgEndingDelegates[(int)m_eCurrnetTutorialType] &&
			m_vMsgEndingDelegates[(int)m_eCurrnetTutorialType].Length > m_iCurrentSTEP )
		{
			vEndingDelegate	= m_vMsgEndingDelegates[(int)m_eCurrnetTutorialType][m_iCurrentSTEP];
		}
		
		ResetMessage(new EventDelegate[1] { vEndingDelegate });
	}

	/// <summary>
	/// Moves the main unit to the current step's target NPC. This happens only when the step names
	/// one (ID above 0) and the current UI is a TM_UIBaseMMO that finds the unit.
	/// </summary>
	public void MoveTo()
	{
		if ( 0 >= m_vTutorialDATA[m_iCurrentSTEP].a_iTargetNpcID   ) return;

		TM_UIBaseMMO	vUI		= TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
		TM_AnimatableUnit	vNPC	= ( null == vUI ) ? null :
			vUI.FindUnit<TM_AnimatableUnit>(m_vTutorialDATA[m_iCurrentSTEP].a_iTargetNpcID);

		if ( null == vNPC ) return;

		TM_UIBase.a_vCurrentUI.a_vUICamera.enabled	= false;
		vUI.MoveMAIN( vNPC );
	}

	/// <summary>
	/// Enables input again and plays every UITweener on each battle button forward. The other Open
	/// methods below do the same for their own button arrays.
	/// </summary>
	private void OpenBattleButtons()
	{
		m_GameObjCTRL.Enable();

		foreach( GameObject vButton in m_vBattleButtons )
		{
			UITweener[]		vTweens	= vButton.GetComponents<UITweener>();
			foreach ( UITweener vTween in vTweens )
			{
				vTween.PlayForward();
			}
		}
	}

	private void OpenBattleButtonsSuppression()
	{
		m_GameObjCTRL.Enable();
		
		foreach( GameObject vButton in m_vBattleButtonsSuppression )
		{
			UITweener[]		vTweens	= vButton.GetComponents<UITweener>();
			foreach ( UITweener vTween in vTweens )
			{
				vTween.PlayForward();
			}
		}
	}

	private void OpenBattleButtonDaily()
	{
		m_GameObjCTRL.Enable();
		
		foreach( GameObject vButton in m_vBattleButtonsDaily )
		{
			UITweener[]		vTweens	= vButton.GetComponents<UITweener>();
			foreach ( UITweener vTween in vTweens )
			{
				vTween.PlayForward();
			}
		}
	}

	private void OpenBattleButtonBattlefield()
	{
		m_GameObjCTRL.Enable();
		
		foreach( GameObject vButton in m_vBattleButtonsBattlefield )
		{
			UITweener[]		vTweens	= vButton.GetComponents<UITweener>();
			foreach ( UITweener vTween in vTweens )
			{
				vTween.PlayForward();
			}
		}
	}

	private void OpenBattleButtonArena()
	{
		m_GameObjCTRL.Enable();
		
		foreach( GameObject vButton in m_vBattleButtonsArena )
		{
			UITweener[]		vTweens	= vButton.GetComponents<UITweener>();
			foreach ( UITweener vTween in vTweens )
			{
				vTween.PlayForward();
			}
		}
	}

	private void OpenBattleButtonRaid()
	{
		m_GameObjCTRL.Enable();
		
		foreach( GameObject vButton in m_vBattleButtonsRaid )
		{
			UITweener[]		vTweens	= vButton.GetComponents<UITweener>();
			foreach ( UITweener vTween in vTweens )
			{
				vTween.PlayForward();
			}
		}
	}

	private void OpenGuildButton()
	{
		m_GameObjCTRL.Enable();
		
		foreach( GameObject vButton in m_vGuildButton )
		{
			UITweener[]		vTweens	= vButton.GetComponents<UITweener>();
			foreach ( UITweener vTween in vTweens )
			{
				vTween.PlayForward();
			}
		}
	}

	public void InitPrepareStage()
	{
		// Uses the stage controller's ID, or the fixed fallback 10100 when no controller is
		// assigned.
		TM_ResMGR.a_inst.a_iCurrentStageID = ( null == m_vStageCtrl ) ? 10100 : m_vStageCtrl.a_iStageID;
	}

	/// <summary>
	/// Ending callback for step 1 of the stage row. It swaps the stage-button explanation for the
	/// boost explanation and makes the main trigger advance. It returns before rewiring the trigger
	/// when either explain object is missing.
	/// </summary>
	private void SelectStage()
	{
		m_GameObjCTRL.Enable();

		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.stage_button );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.stage_prepare_boost );

		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);

		if ( null == m_vMainTrigger ) return;

		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	/// <summary>
	/// Each StagePrepare handler moves the highlight one item along the same way and points the
	/// main trigger at OnNextSTEP.
	/// </summary>
	private void StagePrepare_Boost()
	{
		m_GameObjCTRL.Enable();

		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.stage_prepare_boost );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.stage_clear_time );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	private void StagePrepare_ClearTime()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.stage_clear_time );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.stage_usagefee );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	private void StagePrepare_UsageFee()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.stage_usagefee );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.stage_explore_continuing );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	private void StagePrepare_ExploreContinuing()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.stage_explore_continuing );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.stage_suppression );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	/// <summary>
	/// Last stage-prepare step: hides the suppression explanation and shows the start one. Clearing
	/// the trigger means a tap on it no longer advances the step.
	/// </summary>
	private void StagePrepare_Start()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.stage_start );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.stage_suppression );
		
		if ( null == vMenu || null == vChild ) return;
		vChild.SetActive(false);
		vMenu.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
	}

	/// <summary>
	/// Starts the stage API call as a coroutine, with OnAPIComplete as its completion delegate.
	/// Stage ID: the saved current ID when it is above 0, otherwise the stage controller's ID,
	/// otherwise 10100.
	/// </summary>
	public void DoStartStage()
	{
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_START(
			( TM_ResMGR.a_inst.a_iCurrentStageID <= 0 ) ? ( ( null == m_vStageCtrl ) ? 10100 : m_vStageCtrl.a_iStageID ) : TM_ResMGR.a_inst.a_iCurrentStageID,
			false,
			false,
			false,
			0,
			0,
			0,
			0,
			true,
			CreateEventDelegate(this, "OnAPIComplete" )));
	}


	public void	OnAPIComplete()
	{
		// Computes the stage ID with the same rule as DoStartStage.
		int iStageID	= ( TM_ResMGR.a_inst.a_iCurrentStageID <= 0 ) ? ( ( null == m_vStageCtrl ) ? 10100 : m_vStageCtrl.a_iStageID ) : TM_ResMGR.a_inst.a_iCurrentStageID;

		TM_StageDB	vSTAGE	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(iStageID);
		// Without a stage record for that ID, the method returns before saving or loading
		// anything.
		if ( null == vSTAGE ) return;

		// Saves the tutorial before the scene loader is filled with the stage's scene, chart,
		// start position and rotation and loads the stage.
		TM_ResMGR.a_inst.SaveTutorial(m_eCurrnetTutorialType);
		m_vSceneLoader.a_strTargetScene	= vSTAGE.a_vStageData.a_strScenePath;
		m_vSceneLoader.a_strChartData	= vSTAGE.a_vStageData.a_strChartPath;
		m_vSceneLoader.a_vStartPOS		= vSTAGE.a_vStageData.a_vStartPOS;
		m_vSceneLoader.a_vStartDIR		= vSTAGE.a_vStageData.a_vStartROT;

		m_vSceneLoader.LoadScene();
	}

	/// <summary>
	/// Opens the cloak slot detail on the inventory UI by method name, then swaps the slot
	/// explanation for the prepare-reinforce one. The step index does not change here.
	/// </summary>
	public void OnCloakSlot()
	{
		TM_InventoryUI	vUI	= TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		EventDelegate	vCloakSlot	= CreateEventDelegate( vUI, "OnCloakSlotDetail");
		vCloakSlot.Execute();

		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.cloak_equip_slot );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.prepare_reinforce_btn );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
	}

	/// <summary>
	/// Runs the inventory UI's grow handler, hides the prepare-reinforce explanation and advances.
	/// If that explanation is missing, it returns without advancing.
	/// </summary>
	public void OnGrowCloak()
	{
		TM_InventoryUI	vUI	= TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		EventDelegate	vGrow	= CreateEventDelegate( vUI, "OnGrowCloak");
		vGrow.Execute();

		GameObject	vChild	= GetExplainObject( TM_ExplainObject.prepare_reinforce_btn );
		if ( null == vChild ) return;
		vChild.SetActive(false);

		OnNextSTEP();
	}

	/// <summary>
	/// Ending callback for step 1 of the cloak row. It turns the inventory scroll view off, shows
	/// the material list and fills the present-item control from the tutorial manager's item. It
	/// stops early when the list, item control or inventory UI is missing.
	/// </summary>
	private void SetMaterialChoice()
	{
		m_GameObjCTRL.Enable();

		GameObject vMenu	= GetExplainObject(TM_ExplainObject.MaterialList);
		TM_InventoryUI	vUI	= TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		if ( null == vMenu || null == m_vPresentItemCTRL || null == vUI ) return;

		EventDelegate	vScroll				= CreateEventDelegate( vUI, "OnActiveItemScrollView", false);
		vScroll.Execute();

		vMenu.SetActive(true);

		m_vPresentItemCTRL.a_eUIType = TM_EventUIType.growlist;
		m_vPresentItemCTRL.ResetITEM( TM_TutorialMGR.a_inst.a_vPresentITEM, TM_InventoryIconType.small );
	}

	/// <summary>
	/// Disables the list's scroll view and the tapped collider so the choice cannot be repeated,
	/// then advances. When the material list has no UIScrollView, it returns without advancing.
	/// </summary>
	public void OnMaterialChoice( BoxCollider2D vCollier )
	{
		GameObject vMenu		= GetExplainObject(TM_ExplainObject.MaterialList);
		UIScrollView vScroll	= ( null == vMenu ) ? (null) : vMenu.GetComponent<UIScrollView>();

		if ( null == vScroll ) return;
		vScroll.enabled		= false;
		vCollier.enabled	= false;

		OnNextSTEP();
	}

	/// <summary>
	/// Shows the explanation for the button that runs reinforcement.
	/// </summary>
	private void ReadyGrowCloak()
	{
		m_GameObjCTRL.Enable();

		GameObject	vChild	= GetExplainObject( TM_ExplainObject.do_reinforce_btn );
		if ( null == vChild ) return;
		vChild.SetActive(true);
	}


	/// <summary>
	/// Order matters: the scroll view is switched back on before the tutorial item grow runs, and
	/// the step advances last. Nothing happens when the current UI is not an inventory UI.
	/// </summary>
	public void StartGrowCloak()
	{
		TM_InventoryUI	vUI	= TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		if ( null == vUI ) return;

		EventDelegate	vScroll				= CreateEventDelegate( vUI, "OnActiveItemScrollView", true);
		EventDelegate	vTutorialItemGrow	= CreateEventDelegate( vUI, "OnTutorialItemGrow"		   );
		vScroll.Execute();
		vTutorialItemGrow.Execute();

		OnNextSTEP();
	}

	/// <summary>
	/// The stat-up request is only started; the step advances at once, without waiting for the
	/// request to finish.
	/// </summary>
	public void DoSkillUp()
	{
		if ( m_vSelectSkill == null ) return;

		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SKILL_STATUP( m_vSelectSkill, 0, 0, true ) );

		OnNextSTEP();
	}

	/// <summary>
	/// Ends the tutorial at once: closes this UI and saves the current type as done.
	/// </summary>
	public void SimpleEnd()
	{
		TM_UIBase.a_vCurrentUI.CloseUI(base.gameObject);
		TM_ResMGR.a_inst.SaveTutorial(m_eCurrnetTutorialType);
	}

	/// <summary>
	/// Finds the subjugate prepare popup on the square UI and starts it. Any missing link in that
	/// chain makes the call do nothing, and the step index never changes here.
	/// </summary>
	public void DoSuppressionStart()
	{
		TM_SquareUI		vUI	= TM_UIBase.a_vCurrentUI as TM_SquareUI;
		GameObject		vMenu	= (null == vUI) ? (null) : vUI.GetPopupMenu(TM_NpcPrepareMenu.Subjugate);
		TM_SubjugatePrepareCtrl	vSubjugate	= ( null == vMenu ) ? (null) : vMenu.GetComponent<TM_SubjugatePrepareCtrl>();
		
		if ( null == vSubjugate ) return;
		vSubjugate.OnStartSubjugate();
	}

	/// <summary>
	/// DailyGoStep2 to DailyGoStep4 walk the daily explanations 1 to 4. The last one clears the
	/// trigger, so a tap on it no longer advances; DoDailyStart advances instead.
	/// </summary>
	private void DailyGoStep2()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.daily_step1 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.daily_step2 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	private void DailyGoStep3()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.daily_step2 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.daily_step3 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	private void DailyGoStep4()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.daily_step3 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.daily_step4 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
	}

	/// <summary>
	/// Runs the daily controller's tutorial start by method name, then advances. When the square
	/// UI, the popup or the daily controller is missing, it does nothing, not even the advance.
	/// </summary>
	public void DoDailyStart()
	{
		TM_SquareUI		vUI	= TM_UIBase.a_vCurrentUI as TM_SquareUI;
		GameObject		vMenu	= (null == vUI) ? (null) : vUI.GetPopupMenu(TM_NpcPrepareMenu.Dayli);
		TM_DayDungeonCtrl	vDaily	= ( null == vMenu ) ? (null) : vMenu.GetComponent<TM_DayDungeonCtrl>();

		if ( null == vDaily ) return;

		EventDelegate	vEvent	= CreateEventDelegate( vDaily, "Tutorial_startDaily");
		if ( null != vEvent ) vEvent.Execute();
		OnNextSTEP();
	}

	/// <summary>
	/// BattlefieldGoStep2 to BattlefieldGoStep4 walk battlefield explanations 1 to 4, and each one
	/// leaves the trigger advancing.
	/// </summary>
	private void BattlefieldGoStep2()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.battlefield_step1 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.battlefield_step2 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	private void BattlefieldGoStep3()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.battlefield_step2 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.battlefield_step3 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	private void BattlefieldGoStep4()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.battlefield_step3 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.battlefield_step4 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	/// <summary>
	/// Advances first, then starts the battlefield. If this was the last step, the tutorial is
	/// closed and saved before the battlefield starts.
	/// </summary>
	public void DoBattleStart()
	{
		TM_SquareUI		vUI	= TM_UIBase.a_vCurrentUI as TM_SquareUI;
		GameObject		vMenu	= (null == vUI) ? (null) : vUI.GetPopupMenu(TM_NpcPrepareMenu.Battlefield);
		TM_BattlefieldPrepareCtrl	vDaily	= ( null == vMenu ) ? (null) : vMenu.GetComponent<TM_BattlefieldPrepareCtrl>();
		
		if ( null == vDaily ) return;
		OnNextSTEP();
		vDaily.OnStartBattlefield();
	}

	/// <summary>
	/// ArenaGoStep2 to ArenaGoStep4 walk arena explanations 1 to 4; the last one clears the
	/// trigger.
	/// </summary>
	private void ArenaGoStep2()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.arena_step1 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.arena_step2 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	private void ArenaGoStep3()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.arena_step2 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.arena_step3 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	private void ArenaGoStep4()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.arena_step3 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.arena_step4 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
	}

	/// <summary>
	/// Builds the arena tutorial opponent as a bot made from the player's own gear, experience and
	/// skills. If the arena popup, character record or arena stage controller is missing, it only
	/// advances. Otherwise the arena controller switches to tutorial mode and gets OnNextSTEP as
	/// its end callback.
	/// </summary>
	public void SetTutorialArena()
	{
		TM_SquareUI			vUI			= TM_UIBase.a_vCurrentUI as TM_SquareUI;
		GameObject			vMenu		= (null == vUI) ? (null) : vUI.GetPopupMenu(TM_NpcPrepareMenu.Arena);
		TM_ArenaPrepareCtrl	vArena		= ( null == vMenu ) ? (null) : vMenu.GetComponent<TM_ArenaPrepareCtrl>();
		TM_CharacterDB		vCharDB		= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();

		if ( null == vArena || null == vCharDB || null == m_vArenaStageCTRL )
		{
			OnNextSTEP();
			return;
		}

		vArena.IsTutorial	= true;
		vArena.a_vTutorialEnd	= CreateEventDelegate( this, "OnNextSTEP" );

		// Class value is the slot index plus 1. Example: slot 0 gives class value 1.
		TM_ClassType		eClass		= (TM_ClassType)(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex + 1);
		string				strName		= string.Format( Localization.Get("text_key_tutorial_character_bot"), TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName );
		// Placement comes from the stage's second bot entry (index 1), so that stage needs at
		// least two bot entries.
		TM_StageData		vStage		= TM_GlobalChartMGR.a_inst.GetData<TM_StageData>( TM_ChartType.Stage, m_vArenaStageCTRL.a_iStageID );
		TM_StageBotData	[]	vBots		= TM_Util.ListToArray( vStage.a_vStageBotData );
		Vector3	vPos					= vBots[1].a_vPosition;
		Vector3	vDir					= vBots[1].a_vRotation;
		TM_RelationType	eRelation		= vBots[1].a_eRelation;
		float			fRange			= vBots[1].a_fRange;
		List<TM_CharSkillBase>			vSkillINFOs		= new List<TM_CharSkillBase>();

		// Each skill is built again from chart data with the player's levels copied in. Basic
		// skills are always included; stun, airborne, takedown, their linked forms and passives
		// only when equipped; any other group is left out.
		foreach ( TM_CharSkillBase vSKILL in vCharDB.a_dicSKILLs.Values )
		{
			TM_CharSkillBase	vCharSkill	=
				TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(
					TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>( TM_ChartType.CharSkill, vSKILL.a_iID ) );

			if ( null != vCharSkill && null != vSKILL.a_iSkillLevel )
			{
				// Copies level entries up to the source array's length, so the new skill's array
				// must be at least as long.
				for (int i = 0; i < vSKILL.a_iSkillLevel.Length; i++)
					vCharSkill.a_iSkillLevel[i] = vSKILL.a_iSkillLevel[i];

				vCharSkill.UpdateSTATs();
			}

			switch( vSKILL.GetSkillGROUP() )
			{
				case TM_SkillGroup.Basic	:	vSkillINFOs.Add( vCharSkill );	break;
				case TM_SkillGroup.TakeDown	:	case TM_SkillGroup.AirBorne		:	case TM_SkillGroup.Stun		:
					if ( vSKILL.a_IsEquip )	vSkillINFOs.Add( vCharSkill );	break;

				case TM_SkillGroup.Linked_TakeDown	:	case TM_SkillGroup.Linked_AirBorne		:	case TM_SkillGroup.Linked_Stun		:
					if ( vSKILL.a_IsEquip )	vSkillINFOs.Add( vCharSkill );	break;
				
				case TM_SkillGroup.Passive_Attack		:	case TM_SkillGroup.Passive_Defense		:	case TM_SkillGroup.Passive_Assistant		:
					if ( vSKILL.a_IsEquip )	vSkillINFOs.Add( vCharSkill );	break;
			}
		}

		// Clears earlier bots so the list holds only the one added next.
		TM_ResMGR.a_inst.ClearBOTs();
		TM_ResMGR.a_inst.AddBOT( vCharDB.a_vGEARs, TM_Util.ListToArray(vSkillINFOs), vCharDB.a_lEXP, eClass,
			strName, vPos, vDir, eRelation, fRange, null, -1 );
	}

	/// <summary>
	/// Advances, then loads the arena scene when a stage controller is assigned; the advance
	/// happens even without one.
	/// </summary>
	public void DoTutorialArenaStart()
	{
		OnNextSTEP();

		if ( null != m_vArenaStageCTRL )
		{
			m_vArenaStageCTRL.LoadScene();
		}
	}



	/// <summary>
	/// Orders the three character slots with the selected one first and the rest in ascending
	/// order. Example: selected slot 1 gives slots 1, 0, 2. The raid handlers index this list, and
	/// RaidGoStep2 calls this before any of them.
	/// </summary>
	private void ResetCharDBs()
	{
		byte	btIndex		= m_vAccountCtrl.a_btSlotIndex;

		m_vCHARs.Clear();
		m_vCHARs.Add( m_vAccountCtrl.GetCharDB(btIndex) );

		for ( byte i = 0; i < 3; ++i )
		{
			if ( btIndex == i ) continue;

			m_vCHARs.Add( m_vAccountCtrl.GetCharDB(i) );
		}
	}

	/// <summary>
	/// Maps the three classes to face sprites; any other class yields an empty name.
	/// </summary>
	private string	GetClassIconName( TM_ClassType eType )
	{
		switch( eType )
		{
			case TM_ClassType.burster	:	return "ui_face_berserker";
			case TM_ClassType.saber		:	return "ui_face_assassin";
			case TM_ClassType.blade		:	return "ui_face_wizard";
		}

		return string.Empty;
	}

	/// <summary>
	/// Fills a localized format with the grade's colour hex, the localized rating name and the
	/// rating level.
	/// </summary>
	private string	GetRating( TM_CoreLevelData vData )	
	{
		string	strRating	= TM_ResMGR.GetRatingColorHex( (TM_ItemGradeType)vData.a_iRatingCode );
		string  strKEY		= Localization.Get( vData.a_strRatingKEY );
		string	strFormat	= Localization.Get( "text_key_format_rating_level_incolor" );
		
		return string.Format( strFormat, strRating, strKEY, vData.a_iRatingLevel );
	}

	public void OnInviteFriendSlot1()
	{
		if ( null == m_vRaidStep4Slot1ITEMs ) return;
	}

	/// <summary>
	/// Fills the second raid party slot from m_vCHARs[1]: class icon and rating. The nickname shown
	/// is the account's own, and the method depends on ResetCharDBs having run.
	/// </summary>
	public void OnInviteFriendFinish1()
	{
		UISprite vClassIcon			= GetRaidClassIcon(TM_RaidStepClassIcon.step4_icon2);
		if ( null == vClassIcon ) return;

		vClassIcon.spriteName	= GetClassIconName((TM_ClassType)m_vCHARs[1].a_vClassData.a_iID);

		UILabel vNickNameLabel		= GetRaidLabel(TM_RaidStepLabel.step4_nickname2);
		UILabel vRaitingLabel		= GetRaidLabel(TM_RaidStepLabel.step4_rating2);
		
		if ( null == vNickNameLabel ) return;
		
		string	strRating	= GetRating( m_vCHARs[1].a_vAverageRating );
		
		ResetFormatKEY( vNickNameLabel, "text_key_ui_format_val", m_vAccountCtrl.a_strNickName );
		ResetFormatKEY( vRaitingLabel,  "text_key_ui_format_val", strRating					   );
	}

	/// <summary>
	/// Fills both friend list entries from the second and third characters, each labelled with the
	/// account nickname.
	/// </summary>
	public void OnInviteFriendSlot2()
	{
		if ( null == m_vRaidStep4Slot2ITEMs ) return;

		string	strNickname		= m_vAccountCtrl.a_strNickName;
		string	strRating		= GetRating( m_vCHARs[1].a_vAverageRating );
		m_vRaidStep4Slot2ITEMs[0].ResetSummaryInfo( strNickname, m_vCHARs[1], strRating );
		strRating		= GetRating( m_vCHARs[2].a_vAverageRating );
		m_vRaidStep4Slot2ITEMs[1].ResetSummaryInfo( strNickname, m_vCHARs[2], strRating );
	}

	/// <summary>
	/// Same as OnInviteFriendFinish1 for the third party slot, using m_vCHARs[2].
	/// </summary>
	public void OnInviteFriendFinish2()
	{
		UISprite vClassIcon			= GetRaidClassIcon(TM_RaidStepClassIcon.step4_icon3);
		if ( null == vClassIcon ) return;
		
		vClassIcon.spriteName	= GetClassIconName((TM_ClassType)m_vCHARs[2].a_vClassData.a_iID);
		
		UILabel vNickNameLabel		= GetRaidLabel(TM_RaidStepLabel.step4_nickname3);
		UILabel vRaitingLabel		= GetRaidLabel(TM_RaidStepLabel.step4_rating3);
		
		if ( null == vNickNameLabel ) return;
		
		string	strRating	= GetRating( m_vCHARs[2].a_vAverageRating );
		
		ResetFormatKEY( vNickNameLabel, "text_key_ui_format_val", m_vAccountCtrl.a_strNickName );
		ResetFormatKEY( vRaitingLabel,  "text_key_ui_format_val", strRating					   );
	}

	private void RaidGoStep2()
	{
		// Runs first because the later raid handlers read m_vCHARs.
		ResetCharDBs();

		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.raid_step1 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.raid_step2 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);

		// Shows the first raid stage with mission 0 as very easy. When several stages match,
		// dictionary iteration order decides which one is shown.
		if ( null != m_vRaidDifficulty )
		{
			TM_ChartDB	vDB = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>( TM_ChartType.Stage );
			if ( null == vDB ) return;

			Dictionary<int, TM_ChartData >	vDIC	= vDB.GetDIC();
			foreach ( TM_StageData vData in vDIC.Values )
			{
				if ( TM_StageType.raid == vData.a_eType && 0 == vData.a_iMission )
				{
					m_vRaidDifficulty.ResetITEM(TM_RaidStageDifficulty.very_easy, vData, null );
					break;
				}
			}
		}
		
		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	/// <summary>
	/// Shows the player's own character, m_vCHARs[0], in the step 3 slot, then leaves the trigger
	/// advancing.
	/// </summary>
	private void RaidGoStep3()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.raid_step2 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.raid_step3 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);

		UISprite vClassIcon			= GetRaidClassIcon(TM_RaidStepClassIcon.step3_icon);
		if ( null == vClassIcon ) return;
		
		vClassIcon.spriteName	= GetClassIconName((TM_ClassType)m_vCHARs[0].a_vClassData.a_iID);
		
		UILabel vNickNameLabel		= GetRaidLabel(TM_RaidStepLabel.step3_nickname);
		UILabel vRaitingLabel		= GetRaidLabel(TM_RaidStepLabel.step3_rating);
		
		if ( null == vNickNameLabel ) return;
		
		string	strRating	= GetRating( m_vCHARs[0].a_vAverageRating );
		
		ResetFormatKEY( vNickNameLabel, "text_key_ui_format_val", m_vAccountCtrl.a_strNickName );
		ResetFormatKEY( vRaitingLabel,  "text_key_ui_format_val", strRating					   );

		m_vMainTrigger.onClick.Clear();
		m_vMainTrigger.onClick.Add(CreateEventDelegate(this, "OnNextSTEP"));
	}

	/// <summary>
	/// Shows m_vCHARs[0] in the first party slot of step 4 and clears the trigger, so a tap on it
	/// no longer advances.
	/// </summary>
	private void RaidGoStep4()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.raid_step3 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.raid_step4 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);

		UISprite vClassIcon			= GetRaidClassIcon(TM_RaidStepClassIcon.step4_icon1);
		if ( null == vClassIcon ) return;
		
		vClassIcon.spriteName	= GetClassIconName((TM_ClassType)m_vCHARs[0].a_vClassData.a_iID);
		
		UILabel vNickNameLabel		= GetRaidLabel(TM_RaidStepLabel.step4_nickname1);
		UILabel vRaitingLabel		= GetRaidLabel(TM_RaidStepLabel.step4_rating1);
		
		if ( null == vNickNameLabel ) return;
		
		string	strRating	= GetRating( m_vCHARs[0].a_vAverageRating );
		
		ResetFormatKEY( vNickNameLabel, "text_key_ui_format_val", m_vAccountCtrl.a_strNickName );
		ResetFormatKEY( vRaitingLabel,  "text_key_ui_format_val", strRating					   );
		
		m_vMainTrigger.onClick.Clear();
	}

	/// <summary>
	/// Swaps the step 4 explanation for the step 5 one and clears the trigger.
	/// </summary>
	private void RaidGoStep5()
	{
		m_GameObjCTRL.Enable();
		
		GameObject	vMenu	= GetExplainObject( TM_ExplainObject.raid_step4 );
		GameObject	vChild	= GetExplainObject( TM_ExplainObject.raid_step5 );
		
		if ( null == vMenu || null == vChild ) return;
		vMenu.SetActive(false);
		vChild.SetActive(true);
		
		m_vMainTrigger.onClick.Clear();
	}

	public void DoRaidStart()
	{
		OnNextSTEP();
	}

	/// <summary>
	/// Pins the alpha at full and disables the tween, so the button stays fully visible instead of
	/// fading further.
	/// </summary>
	public void BattleButtonTweenSTOP( TweenAlpha vTween )
	{
		vTween.value	= 1.0f;
		vTween.enabled	= false;
	}

	/// <summary>
	/// Without the lobby object assigned, the tutorial UI is destroyed; otherwise input is enabled
	/// and the object shown.
	/// </summary>
	private void DoGotoLobby()
	{
		if ( null == m_vGotoLobbyTutorial )
		{
			m_GameObjCTRL.DestroyUI();
			return;
		}

		m_GameObjCTRL.Enable();
		m_vGotoLobbyTutorial.SetActive( true );
	}
	/// <summary>
	/// Uses the current step's a_eTutorialType as an index into m_vTutorial and shows that object.
	/// An index past the array, or an empty slot, destroys the UI instead.
	/// </summary>
	private void DoTutorialStart()
	{
		if ( m_vTutorial.Length <= (int)m_vTutorialDATA[ m_iCurrentSTEP ].a_eTutorialType )
		{
			m_GameObjCTRL.DestroyUI();
			return;
		}
		
		if ( null == m_vTutorial[(int)m_vTutorialDATA[ m_iCurrentSTEP ].a_eTutorialType] )
		{
			m_GameObjCTRL.DestroyUI();
			return;
		}
		
		m_GameObjCTRL.Enable();
		m_vTutorial[(int)m_vTutorialDATA[ m_iCurrentSTEP ].a_eTutorialType].SetActive(true);
	}

	/// <summary>
	/// Disables the tapped battle button's collider so it cannot be tapped again; a null collider
	/// is ignored.
	/// </summary>
	public void LockBattlebuttonCollider( BoxCollider2D vCollder )
	{
		if ( null == vCollder ) return;
		vCollder.enabled = false;
	}

	/// <summary>
	/// A null array or an index past its end returns null, and the callers' null checks then end
	/// the handler early.
	/// </summary>
	private GameObject GetExplainObject( TM_ExplainObject eOBJ )
	{
		return ( null == m_vExplainObjects || m_vExplainObjects.Length <= (int)eOBJ ) ? ( null ) : m_vExplainObjects[(int)eOBJ];
	}

	private UISprite	GetRaidClassIcon( TM_RaidStepClassIcon	eClassIcon )
	{
		return ( null == m_vRaidClassIcons || m_vRaidClassIcons.Length <= (int)eClassIcon ) ? ( null ) : m_vRaidClassIcons[(int)eClassIcon];
	}

	private UILabel		GetRaidLabel( TM_RaidStepLabel	eRaidLabel )
	{
		return ( null == m_vRaidLabels || m_vRaidLabels.Length <= (int)eRaidLabel ) ? ( null ) : m_vRaidLabels[(int)eRaidLabel];
	}
}
