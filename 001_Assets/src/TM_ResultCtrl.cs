/*
 * Runs the end-of-stage result panel. The layouts are success, death (revival choice), fail,
 * pause, duel and arena, and each is built by switching on inspector-assigned GameObjects and
 * labels indexed by the nested enums. ResetStageResult, ResetDuelResult or ResetArenaResult must
 * run first: they set m_vStageData, m_eResult, m_bSuccess and m_vMainChar, which most other
 * methods read without checking. Update then drives per-frame state: the revival countdown that
 * the death layout starts, the consecutive-exploration timer, and the live play-time and gold/exp
 * labels. Exit, retry and next-floor handlers report the result to the server through
 * OnAPIStageResult and pass the name of a follow-up method as the callback. That method then loads
 * a scene, or in auto-update modes returns to the start scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

[AddComponentMenu("")]
public class TM_ResultCtrl : TM_Component
{
	/// <summary>
	/// Each value is the index of its object in m_vSuccessGroups, read through GetSuccessUI, so the
	/// order here must match the order of the inspector array.
	/// </summary>
	protected enum eSuccessGroups
	{
		btt_go_lobby = 0,
		btt_retry_stage,
		btt_next_stage_enable,
		btt_next_stage_disable,	
		perfect,
		good,
		notbad,
		magnification,
		btt_next_stage,
		btt_retry_kaya,
		btt_retry_raid,

		count,
	}
	/// <summary>
	/// Values index m_vDeathGroups through GetDeathUI, so reordering them changes which inspector
	/// object each call toggles.
	/// </summary>
	protected enum eDeathGroups
	{
		death_label = 0,
		btt_revival_enable,
		btt_revival_disable,
		exit,
		btt_give_up,
		btt_free_rivival,
		death_msg_label,

		count,
	}
	/// <summary>
	/// Values index m_vFailGroups through GetFailUI; the order must match the serialized array.
	/// </summary>
	protected enum eFailGroups
	{
		btt_go_lobby = 0,
		btt_retry_stage,
		btt_prev_stage_enable,
		btt_prev_stage_disable,
		btt_go_skill,
		btt_go_shop,
		btt_go_inven,
		fail,
		btt_retry_raid,
		btt_retry_kaya,

		count,
	}
	/// <summary>
	/// Values index m_vArenaGroups through GetArenaUI. The tier entries run in the same order as
	/// the league switch at the end of ActiveArenaUI, which turns on exactly one of them.
	/// </summary>
	protected enum eArenaGroups
	{
		successive_win_progress_set = 0,
		tier_bronze,
		tier_silver,
		tier_gold,
		tier_diamond,
		tier_platinum,
		tier_legend,
		tier_master,

		btt_continue_successive_win_disable,
		btt_continue_successive_win_enable,

		total_get_point_title,
		total_get_point_value,

		successive_win_score_title,
		successive_win_score_value,

		total_point_title,
		total_point_value,

		successive_bundle,
		successive_value,

		running_time_title,
		runing_time_value,

		btt_exit,
		btt_retry_arena_enable,
		btt_retry_arena_disable,

		title_set,
		title_label,

		retry_price_icon_odin,
		retry_price_icon_key,
		retry_price_value,

		successive_win_label,
		successive_win_point_title,
		successive_win_point_label,

		five_win_icon,
		win_text,
		lose_text,

		reward_honor_point_title,
		reward_honor_value,

		successive_ing_title,
		successive_break_title,
		successive_restore_title,

		count,
	}
	/// <summary>
	/// Indexes m_vArenaInActiveGroups; ResetArenaResult switches every entry of that array off
	/// before the arena layout is built.
	/// </summary>
	protected enum eArenaInActiveGroup
	{
		level_progress = 0,
		item_group_box,
		result_item_list,
		rank_group,
		labels_group,

		count,
	}
	/// <summary>
	/// Values index m_vLabels through GetLabels. A label past the end of the array comes back as
	/// null, which only some callers check.
	/// </summary>
	protected enum eLabelGroups
	{
		Title = 0,
		playtime,
		level,
		currentexp,
		exp,
		gold,
		merit,
		death_title,
		death_ask,
		death_counter,
		death_caution,
		fail,
		revival_cost_enable,
		revival_cost_disable,
		exp_title,
		gold_title,
		magnification,
		death_pve,
		current_timer,
		merit_title,

		retry_item,

		count,
	}
	/// <summary>
	/// ActivePauseUI walks from btt_exit to btt_resume with ++ on the enum, so these three must
	/// stay contiguous and in this order.
	/// </summary>
	protected enum ePauseGroups
	{
		btt_exit = 0,
		btt_device_setup,
		btt_resume,

		count,
	}
	/// <summary>
	/// Built by casting TM_PlayUI.a_iTerritoryStage in AddITEM, so stage 0 maps to nothing, 1 to
	/// first, 2 to second and 3 to clear.
	/// </summary>
	protected enum TM_TerritoryStepType
	{
		nothing,
		first,
		second,
		clear,
	}

	/// <summary>
	/// Holds the mission exit message box opened by OnExit; ClosePopupMSG and the a_vPopupMSG
	/// setter clear or replace it.
	/// </summary>
	private GameObject m_vPopupMSG = null;
	private bool m_bDieUI = false;
	/// <summary>
	/// Set by SaveCheckResource while its save request is running, and reset at the end of
	/// OnMissionStageExitComplete.
	/// </summary>
	private bool m_bDoSaveRES = false;
	/// <summary>
	/// Executed by MMORevival when the online revival countdown in Update reaches zero.
	/// </summary>
	[SerializeField] protected List<EventDelegate> m_vMMOModeDeathTrigger = new List<EventDelegate>();
	[SerializeField] protected TM_CutsceneCtrl m_vCutsceneCtrl = null;
	/// <summary>
	/// The group arrays below are indexed by the matching enum values; a null slot is skipped by
	/// TurnOffUIs, but most direct SetActive calls assume it is filled.
	/// </summary>
	[SerializeField] protected GameObject[] m_vSuccessGroups = null;
	[SerializeField] protected GameObject[] m_vDeathGroups = null;
	[SerializeField] protected GameObject[] m_vFailGroups = null;
	[SerializeField] protected GameObject[] m_vPauseGroups = null;
	/// <summary>
	/// ResetDuelResult treats the last element separately from the others, so its position at the
	/// end of the array matters.
	/// </summary>
	[SerializeField] protected GameObject[] m_vDuelPauseGroups = null;
	[SerializeField] protected GameObject[] m_vArenaGroups = null;
	[SerializeField] protected GameObject[] m_vArenaInActiveGroups = null;
	[SerializeField] protected UILabel[] m_vLabels = null;
	[SerializeField] protected UIGrid m_vItemGrid = null;
	[SerializeField] protected UIScrollView m_vGetItemView = null;
	[SerializeField] protected UISlider m_vCurrentExp = null;
	[SerializeField] protected TM_SceneLoader m_vExitSceneLoader = null;
	[SerializeField] protected TM_SceneLoader m_vNotMissionExitSceneLoader = null;
	[SerializeField] protected UIPlayTween m_vTweenPlayerMagnification = null;
	[SerializeField] protected UIPlayTween m_vTweenPlayerResultLine = null;
	/// <summary>
	/// PlayTween does nothing unless exactly three players are assigned, one per success grade.
	/// </summary>
	[SerializeField] protected UIPlayTween[] m_vRankPerTweenPlayer = null;
	[SerializeField] protected UIPlayTween m_vFixedTweenPlayer = null;
	[SerializeField] protected UIEventTrigger m_vRetryArenaEventTrigger = null;
	[SerializeField] protected TM_StageCtrl m_vRetryArenaStageCtrl = null;
	[SerializeField] protected GameObject m_vRaidContributionObject = null;
	/// <summary>
	/// The raid arrays use slot 0 for the main character and slots 1 and 2 for the two bots in
	/// ShowContribution.
	/// </summary>
	[SerializeField] protected UISprite[] m_vRaidCharClassIcon = null;
	[SerializeField] protected UILabel[] m_vRaidCharLevelLabel = null;
	[SerializeField] protected UILabel[] m_vRaidCharNickNameLabel = null;
	[SerializeField] protected UILabel[] m_vRaidContributionLabel = null;
	[SerializeField] protected UISlider[] m_vRaidSlider = null;
	[SerializeField] protected GameObject m_vConsecutivelyObject = null;
	[SerializeField] protected UILabel m_vConsecutivelyTimeLabel = null;
    [SerializeField] protected UILocalize m_vRetryStageLocalize = null;
	[SerializeField] protected GameObject m_vBottomLine = null;
	[SerializeField] protected GameObject[] m_vSuccessFailTitle = null;
	[SerializeField] protected GameObject m_vTopDecoBack = null;
	[SerializeField] protected GameObject m_vDecoBack = null;
	[SerializeField] protected GameObject m_vRankDecoBack = null;
	/// <summary>
	/// Only element 0 of this and the subjugate count array is read, for the kill or monster-kill
	/// count.
	/// </summary>
	[SerializeField] protected UILabel[] m_vBattleFieldCountLabel = null;
	[SerializeField] protected UILabel[] m_vSubjugateCountLabel = null;
	[SerializeField] protected GameObject m_vBuffIcon = null;
	[SerializeField] protected TM_HottimeCtrl m_vHottimeCtrl = null;
	/// <summary>
	/// Enabled when the pause, death or fail layout appears, so the gold and exp labels play their
	/// scale tween.
	/// </summary>
	[SerializeField] protected TweenScale[] m_vGoldExpTweenScale = null;
	[SerializeField] protected GameObject m_vArenaMatchWait = null;

	/// <summary>
	/// Which result the panel is showing. AddITEM, ShowRewardCard, the consecutive timer and the
	/// server result calls all compare it against Pause.
	/// </summary>
	private TM_StageResult m_eResult = TM_StageResult.None;
	private List<TM_ItemCtrl> m_vItemList = new List<TM_ItemCtrl>();
	private TM_CharacterCtrl m_vMainChar = null;
	/// <summary>
	/// True while a death countdown is running. Update only advances the revival timers and counter
	/// label while it is set, and every exit, revival or give-up path clears it.
	/// </summary>
	private bool m_bCounterFlag = false;
	/// <summary>
	/// Odin cost captured in ActiveDeathUI so OnRevival sends the same amount that was shown to the
	/// player.
	/// </summary>
	private int m_iRevivalCostOdin = 0;
	/// <summary>
	/// Offline death countdown in seconds. Update subtracts frame time, and falling below 1
	/// converts the death layout into the fail layout.
	/// </summary>
	private float m_fRemain = 0.0f;
	private bool m_bSuccess = true;
	/// <summary>
	/// Win streak from the last arena result; ArenaSuccessiveWinMaintain uses it to animate the
	/// progress slider.
	/// </summary>
	private int m_iArenaSuccessiveWinCount = 0;
	/// <summary>
	/// Payment kind for an arena retry: 1 when paying with arena keys and 0 when paying with odin,
	/// passed on to the RetryArena delegate.
	/// </summary>
	private byte m_btArenaRetryPayType = 0;
	private TM_StageData m_vStageData = null;
	[SerializeField] protected TM_ResultGuideCtrl m_vResultGuideCtrl = null;
	[SerializeField] protected TM_ResultMenuCtrl m_vResultMenuCtrl = null;
	[SerializeField] protected UISprite m_vRetryItemSprite = null;
	/// <summary>
	/// Seconds left before consecutive exploration moves on; it counts down in ConsecutivelyExplore
	/// and is reset from the formula data.
	/// </summary>
	private float m_fConsecutivelyTime = 0.0f;
	/// <summary>
	/// Grade threshold set per stage type in AddITEM; items at or above it get their highlight
	/// tween.
	/// </summary>
	private int m_iMaxGrade = 0;

	[SerializeField] protected Color m_vResultPerfectColors = Color.white;
	[SerializeField] protected Color m_vResultGoodColors = Color.white;
	[SerializeField] protected Color m_vResultNotbadColors = Color.white;
	[SerializeField] protected Color32 m_vGoldExpLabelFinishColor;

	/// <summary>
	/// Points to add to the character's arena point once the player keeps the streak or retries;
	/// the check flag below makes sure they are added only once.
	/// </summary>
	private int m_iSaveRewardPoint = 0;
	private bool m_bSaveRewardPointCheck = false;

	protected override void Awake()
	{
		base.Awake();

		// Seeds the consecutive-exploration countdown so the first frame that shows it starts from
		// the full waiting time.
		m_fConsecutivelyTime = TM_FormulaData.GetConsecutivelyExplorationWaittingTime();
    }

	protected override void Update()
	{
		base.Update();

		// With consecutive exploration on, the countdown runs and may finish the stage by itself;
		// otherwise its widget is kept hidden.
		if (TM_GameMGR.a_bConsecutivelyFlag)
			ConsecutivelyExplore();
		else
			m_vConsecutivelyObject.SetActive(false);

        if (m_bCounterFlag)
        {
			// Online, the character's own a_fRemainRevivalTime is the countdown; offline, the
			// local m_fRemain is used and expiry means failure instead of revival.
			if (TM_UIBase.a_bCanUseNET)
			{

				switch (m_vStageData.a_eType)
				{
					// Battlefield never revives automatically. The timer stops at 1 second and
					// then swaps the paid revival buttons for the free revival button, and it
					// stays frozen while that button is visible.
					case TM_StageType.battlefield:
						{
							if (!GetDeathUI(eDeathGroups.btt_free_rivival).activeSelf && m_vMainChar != null && m_vMainChar.a_fRemainRevivalTime >= 1.0f)
								m_vMainChar.a_fRemainRevivalTime -= TM_TimeMGR.a_inst.a_fDelta;

							if (m_vMainChar != null && m_vMainChar.a_fRemainRevivalTime <= 1.0f)
							{
								GetDeathUI(eDeathGroups.btt_revival_disable).SetActive(false);
								GetDeathUI(eDeathGroups.btt_revival_enable).SetActive(false);
								GetDeathUI(eDeathGroups.btt_free_rivival).SetActive(true);
							}
						}
						break;
					default:
						{
							// Any other stage type revives automatically when the character's
							// timer reaches zero, through the inspector triggers in MMORevival.
							if (m_vMainChar != null)
							{
								m_vMainChar.a_fRemainRevivalTime -= TM_TimeMGR.a_inst.a_fDelta;
								if (m_vMainChar.a_fRemainRevivalTime <= 0.0f)
									MMORevival();
							}
						}
						break;
				}
            }
            else
			{
				// Example: starting from 10 seconds, the fail layout appears once m_fRemain drops
				// below 1, which is when the counter label would show 1.
				m_fRemain -= TM_TimeMGR.a_inst.a_fDelta;
				if (m_fRemain < 1.0f)
					DeathToFail();
			}

            // Refreshes the number shown even on the frame the countdown expires, after the
            // branches above have updated the timer.
            CalcRevivalCounter();
		}

		// Play time and the live gold/exp labels are refreshed on every frame, whether or not a
		// death countdown is running.
		ResetPlayTime();

        if (m_vStageData != null)
            ResetGoldExp();
	}

	/// <summary>
	/// Destroys every icon under the item grid through the current UI. A caller can defer the grid
	/// relayout by passing false, as ResetITEMs does because it refills the grid at once.
	/// </summary>
	protected virtual void ClearITEMs(bool bReposition)
	{
		if (m_vItemGrid == null || TM_UIBase.a_vCurrentUI == null)
			return;

		List<Transform> vItems = m_vItemGrid.GetChildList();
        foreach (Transform vTr in vItems)
			TM_UIBase.a_vCurrentUI.DestroyUI(vTr.gameObject);

		if (bReposition == true)
			m_vItemGrid.repositionNow = true;
	}

	/// <summary>
	/// Opens the shop-style reward popup for daily, kaya and raid stages when they finish in a
	/// success result and the character has at least one stage item.
	/// </summary>
	protected void ShowRewardCard(List<TM_ItemBase> vITEMs)
	{
		if (m_vItemGrid == null || TM_UIBase.a_vCurrentUI == null)
			return;

		switch (m_vStageData.a_eType)
		{
			case TM_StageType.daily:
			case TM_StageType.kaya:
            case TM_StageType.raid:
				{
					if (m_eResult >= TM_StageResult.Pause)
						return;
				}
				break;
		}

		if (m_eResult == TM_StageResult.Failed)
			return;

		if (m_vStageData.a_eType == TM_StageType.daily
			|| m_vStageData.a_eType == TM_StageType.kaya
            || m_vStageData.a_eType == TM_StageType.raid)
		{
			if (m_eResult < TM_StageResult.Pause)
			{
				if (m_vMainChar.a_vCharacterDB.a_vStageITEMs[0].Count <= 0)
					return;

				// The popup is parented under the current UI's popup root rather than the item
				// grid, so it overlays the result panel.
				GameObject vUI = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/popup_shop_result", TM_UIBase.a_vCurrentUI.a_vPopupUIs.transform);
				if (vUI == null)
					return;

                TM_ShopResultItemCtrl vCtrl = vUI.GetComponent<TM_ShopResultItemCtrl>();
				if (vCtrl == null)
				{
					TM_UIBase.a_vCurrentUI.DestroyUI(vUI);
					return;
				}

				// Pick is the default show action; raid and kaya replace it with their own kinds,
				// and daily keeps Pick.
				M4NetCommon.SHOW_ACTION_TYPE eShowAction = M4NetCommon.SHOW_ACTION_TYPE.Pick;

				switch (m_vStageData.a_eType)
				{
					case TM_StageType.raid: eShowAction = M4NetCommon.SHOW_ACTION_TYPE.Raid; break;
					case TM_StageType.kaya: eShowAction = M4NetCommon.SHOW_ACTION_TYPE.Kaya; break;
				}

				TM_UIBase.a_vCurrentUI.a_vShopResultCtrl = vCtrl;
				vCtrl.a_vResultItem = vITEMs;
				// With exactly one stage item the popup uses layout type 0, otherwise type 1; for
				// example 3 items give type 1 with a count of 3.
				int iCount = m_vMainChar.a_vCharacterDB.a_vStageITEMs[0].Count;
				vCtrl.ResetShopResultItem((TM_ShopResultItemType)(iCount == 1 ? 0 : 1), TM_RewardType.Raid, eShowAction, iCount);
				TM_PlayUI vUIPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
				if (vUIPlayUI == null) return;

				vUIPlayUI.HideMenu(true);
			}
		}
	}

	/// <summary>
	/// Rebuilds the reward icon grid from the given list. Territory keeps insertion order, and
	/// every other type sorts by grade through the grid's custom sort. It then may open the reward
	/// card popup and staggers each icon's white-back effect.
	/// </summary>
	public virtual void ResetITEMs(List<TM_ItemBase> vITEMs)
	{
		if (vITEMs == null || m_vItemGrid == null || TM_UIBase.a_vCurrentUI == null || m_vStageData == null)
			return;

		ClearITEMs(false);

		// iIndex is the item's position in the incoming list; AddITEM uses it for territory to
		// decide how each icon is hidden.
		int iIndex = 0;
		foreach (TM_ItemBase vITEM in vITEMs)
		{
			AddITEM(vITEM, false, iIndex);
            iIndex++;
		}

		switch (m_vStageData.a_eType)
		{
			case TM_StageType.territory: break;
			default: SortResultItemList(); break;
		}
		ShowRewardCard(vITEMs);

		m_vItemGrid.repositionNow = true;

		// Each icon's white-back effect starts 0.2 seconds after the previous one: 0.0, 0.2, 0.4
		// and so on in grid order.
		float fTargetTime = 0.0f;
        for (int i = 0; i < m_vItemList.Count; i++)
		{
            TM_ItemCtrl vCtrl = m_vItemGrid.GetChild(i).GetComponent<TM_ItemCtrl>();
            if (vCtrl == null)
                continue;
            vCtrl.SetWhiteBack(fTargetTime);
            fTargetTime += 0.2f;
        }
    }

    /// <summary>
    /// Switches the grid to custom sorting with CompareItemGrade and asks for a relayout, which
    /// applies on the grid's next reposition.
    /// </summary>
    protected void SortResultItemList()
	{
		m_vItemGrid.sorting = UIGrid.Sorting.Custom;
		m_vItemGrid.onCustomSort = this.CompareItemGrade;  // Custom sort function
        m_vItemGrid.repositionNow = true;
	}

	/// <summary>
	/// Orders grid children by item grade, highest first, because the second item is compared
	/// against the first. Children without a TM_ItemCtrl compare as equal.
	/// </summary>
	protected int CompareItemGrade(Transform vTr1, Transform vTr2)
	{
		TM_ItemCtrl vItem1 = vTr1.GetComponent<TM_ItemCtrl>();
		if (vItem1 == null) return 0;

		TM_ItemCtrl vItem2 = vTr2.GetComponent<TM_ItemCtrl>();
		if (vItem2 == null) return 0;

		return vItem2.a_vItem.a_eGrade.CompareTo(vItem1.a_vItem.a_eGrade);
	}

	/// <summary>
	/// Creates one small item icon under the grid and registers it in m_vItemList. Nothing is added
	/// for daily, kaya or raid results at or above Pause, or for failed non-territory stages. The
	/// icon's highlight depends on the stage's grade threshold.
	/// </summary>
	protected virtual void AddITEM(TM_ItemBase vITEM, bool bReposition, int iIndex)
	{
		if (vITEM == null || m_vItemGrid == null || TM_UIBase.a_vCurrentUI == null)
			return;

		switch (m_vStageData.a_eType)
		{
			case TM_StageType.daily:
			case TM_StageType.kaya:
			case TM_StageType.raid:
				{
					if (m_eResult >= TM_StageResult.Pause)
						return;
				}
				break;
		}

		if (m_vStageData.a_eType != TM_StageType.territory && m_eResult == TM_StageResult.Failed)
			return;
		GameObject vUI = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_dungeon_small", m_vItemGrid.transform);
		if (vUI == null)
			return;

		TM_ItemCtrl vCtrl = vUI.GetComponent<TM_ItemCtrl>();
		if (vCtrl == null)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(vUI);
			return;
		}

		vCtrl.a_vItemUpgradeBase.gameObject.SetActive(false);
		vCtrl.a_vItemLock.gameObject.SetActive(false);
		vCtrl.a_eUIType = TM_EventUIType.itemlist;

		vCtrl.ResetITEM(vITEM, TM_InventoryIconType.small);
		m_vItemList.Add(vCtrl);

		// Raid and territory use a fixed threshold of grade 4; other stages use the stage's own
		// maximum drop grade.
		switch (m_vStageData.a_eType)
		{
			case TM_StageType.raid: m_iMaxGrade = 4; break;
			case TM_StageType.territory:
				{
					m_iMaxGrade = 4;

                    TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
					if (vPlayUI != null)
					{
                        // Icons at list index a_iTerritoryStage + 2 or higher get the main hide
                        // type and earlier ones get sub. For example, at stage 1 indices 0 to 2
                        // are sub and index 3 onward is main; stage 0 marks every icon sub.
                        switch ((TM_TerritoryStepType)vPlayUI.a_iTerritoryStage)
                        {
                            case TM_TerritoryStepType.nothing:
                                vCtrl.OnSubHideObject(TM_SubHideType.sub);
                                break;
                            case TM_TerritoryStepType.clear:
								{
									vCtrl.OnSubHideObject(iIndex >= (vPlayUI.a_iTerritoryStage + 2) ? TM_SubHideType.main : TM_SubHideType.sub);

                                    // Only the clear step offers each item to the chat show-off
                                    // check. Because this sits inside the territory case, the
                                    // Territory show action is always the one chosen.
                                    TM_ChatCtrl.CheckShowoff(M4NetCommon.SHOW_TYPE.Item, M4NetCommon.SHOW_KIND.Grade, m_vStageData.a_eType == TM_StageType.territory ? M4NetCommon.SHOW_ACTION_TYPE.Territory : M4NetCommon.SHOW_ACTION_TYPE.Plunder, (int)vITEM.a_eGrade, vITEM);
								}
                                break;
                            default:
								vCtrl.OnSubHideObject(iIndex >= (vPlayUI.a_iTerritoryStage + 2) ? TM_SubHideType.main : TM_SubHideType.sub);
								break;
						}
					}
				}
				break;
			default: m_iMaxGrade = m_vStageData.a_iDropGradeMAX; break;
		}


        // The highlight tween is turned on when the item's grade reaches the threshold; for
        // example, with a threshold of 4 a grade-4 or grade-5 item animates.
        vCtrl.ResetOnTween(((int)vCtrl.a_vItem.a_eGrade >= m_iMaxGrade) ? true : false);

		// During consecutive daily runs the account tallies how many items of each grade were
		// obtained, indexing its array by the grade value.
		if(m_vStageData.a_eType == TM_StageType.daily && m_eResult < TM_StageResult.Pause && TM_GameMGR.a_bConsecutivelyFlag)
		{
			if(TM_AccountMGR.a_inst.a_vContinuityReward != null)
				TM_AccountMGR.a_inst.a_vContinuityReward.m_iGradeCount[(int)vCtrl.a_vItem.a_eGrade] += 1;
		}

		if (bReposition == true)
			m_vItemGrid.repositionNow = true;
	}

	/// <summary>
	/// Shows one material box for extra stage rewards. Failed or paused results still show it for
	/// territory and plunder, which also need a positive territory point. The box's quantity is
	/// summed, scaled and adjusted for the advance-stone hot-time event.
	/// </summary>
	public virtual void AddMeterialITEM()
	{
		if (m_eResult == TM_StageResult.Failed || m_eResult == TM_StageResult.Pause)
        {
			if (m_vStageData.a_eType != TM_StageType.territory && m_vStageData.a_eType != TM_StageType.plunder)
				return;
        }

        TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if (vCharacterDB == null)
			return;

		switch (m_vStageData.a_eType)
		{
			case TM_StageType.territory: if (vCharacterDB.a_lTerritoryPoint <= 0) return; break;
			case TM_StageType.plunder: if (vCharacterDB.a_lTerritoryPoint <= 0) return; break;
		}
        
        if (vCharacterDB.a_vStageAddRewards.Count <= 0)
            return;

        GameObject vUI = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_material_item_small", m_vGetItemView.transform.parent);
		if (vUI == null)
			return;

        TM_MaterialBoxItemCtrl vCtrl = vUI.GetComponent<TM_MaterialBoxItemCtrl>();
		if (vCtrl == null)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(vUI);
			return;
		}

        switch (m_vStageData.a_eType)
        {
            // Territory places the box at a fixed offset beside the item grid, and every other
            // type places it just below.
            case TM_StageType.territory: vUI.transform.localPosition = new Vector3(150.0f, -190.0f, 0.0f); break;
            default: vUI.transform.localPosition = new Vector3(0.0f, -20.0f, 0.0f); break;
        }

        Dictionary<TM_ShopGoodsType, List<int>> vRewards = vCharacterDB.a_vStageAddRewards;
		string strRewardKey = string.Empty;
		string strIconKey = string.Empty;
		// A single material box is created, so the loop fills it from the first reward type
		// enumerated and then leaves through the break at its end.
		foreach (TM_ShopGoodsType eType in vRewards.Keys)
		{
			int iQuery = 0;
			int iDecreaseValue = 0;

			// A reward type may have several grants; their amounts are added, for example [100,
			// 50] gives 150.
			for (int i = 0; i < vRewards[eType].Count; i++)
				iQuery += vRewards[eType][i];

			if (m_vStageData.a_eType == TM_StageType.territory)
			{
				if (vCharacterDB.a_lTerritoryPoint > 0)
				{
					// Territory multiplies the sum by how many whole wave-clear points were
					// earned. The division is integer, so 2500 points with 1000 per wave gives a
					// factor of 2 and 150 becomes 300.
					iQuery *= (int)vCharacterDB.a_lTerritoryPoint / (int)TM_GuildChartDataMgr.m_dicTerritoryBasicDATA[TM_GuildTerritoryBasicType.OneWaveClearPoint];
                }
            }

			switch (m_vStageData.a_eType)
			{
				case TM_StageType.territory:
				case TM_StageType.plunder:
				case TM_StageType.daily:
					{
						TM_EventDB vEventDB = TM_EventMGR.a_inst.GetEventData(TM_EventType.hottime_advancestone);
						if (vEventDB != null && vEventDB.IsEvent(m_vStageData.a_eType))
						{
							int iRealValue = iQuery;
							// The event bonus is taken back out so the box shows the base amount
							// and the bonus separately. For example, 300 with a 50 percent event
							// gives 300*100/150 = 200 shown, and a decrease value of 100.
							iQuery = (iQuery * 100) / (vEventDB.a_iValue + 100);
							iDecreaseValue = iRealValue - iQuery;
						}
					}
					break;
			}
            
            // Only the five upgrade-stone goods map to a name and icon key; any other type leaves
            // both keys at their previous values.
            switch (eType)
			{
				case TM_ShopGoodsType.UpgradeStone_fire:
					strRewardKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.fire_halcon);
					strIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.fire_halcon);
					break;
				case TM_ShopGoodsType.UpgradeStone_ice:
					strRewardKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.ice_halcon);
					strIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.ice_halcon);
					break;
				case TM_ShopGoodsType.UpgradeStone_thunder:
					strRewardKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.thunder_halcon);
					strIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.thunder_halcon);
					break;
				case TM_ShopGoodsType.UpgradeStone_poison:
					strRewardKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.poison_halcon);
					strIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.poison_halcon);
					break;
				case TM_ShopGoodsType.UpgradeStone_dark:
					strRewardKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.dark_halcon);
					strIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.dark_halcon);
					break;
			}

			vCtrl.ResetITEM(strRewardKey, strIconKey, iQuery, TM_ResourceKind.mineral, false, iDecreaseValue);
			break;
		}
	}

	/// <summary>
	/// Adds the extra PvE rewards after a success. Kaya gets one material box per reward type in
	/// the grid, and raid shows the party contribution panel. Failed or paused results add nothing.
	/// </summary>
	public virtual void AddPveRewardITEM()
	{
		if (m_eResult == TM_StageResult.Failed || m_eResult == TM_StageResult.Pause)
			return;

		TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if (vCharacterDB == null)
			return;

		Dictionary<TM_ShopGoodsType, List<int>> vRewards = vCharacterDB.a_vStageAddRewards;
		string strRewardKey = string.Empty;
		string strIconKey = string.Empty;
		switch (m_vStageData.a_eType)
		{
			case TM_StageType.kaya:
				{
					if (vRewards.Count == 0)
						return;

                    foreach (TM_ShopGoodsType eType in vRewards.Keys)
					{
						GameObject vUI = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_material_item_kaya", m_vItemGrid.transform);
						if (vUI == null)
							continue;

						TM_MaterialBoxItemCtrl vCtrl = vUI.GetComponent<TM_MaterialBoxItemCtrl>();
						if (vCtrl == null)
						{
							TM_UIBase.a_vCurrentUI.DestroyUI(vUI);
							continue;
						}

						int iQuery = 0;
						for (int i = 0; i < vRewards[eType].Count; i++)
							iQuery += vRewards[eType][i];

						// Reward types with no resource mapping, or with no resource data, are
						// skipped. The box created for them above stays in the grid.
						TM_ResourceType eResourceType = TM_ResourceData.GetResourceType(eType);
						if (eResourceType == TM_ResourceType.count)
							continue;

						TM_ResourceData vResourceData = TM_ResourceData.GetData(eResourceType);
						if (vResourceData == null)
							continue;

						strRewardKey = TM_ResourceData.GetNameKeyData(eResourceType);
						strIconKey = TM_ResourceData.GetIconKeyData(eResourceType);
						vCtrl.ResetITEM(strRewardKey, strIconKey, iQuery, vResourceData.a_eKind);
					}

					// With one or two reward types the item view is shifted right so the few boxes
					// sit centred; three or more keep the existing position.
					switch (vRewards.Count)
					{
						case 1: m_vGetItemView.transform.localPosition = new Vector3(190.0f, m_vGetItemView.transform.localPosition.y, 0.0f); break;
						case 2: m_vGetItemView.transform.localPosition = new Vector3(130.0f, m_vGetItemView.transform.localPosition.y, 0.0f); break;
					}
				}
				break;
			case TM_StageType.raid: ShowContribution(); break;
		}
    }

    /// <summary>
    /// Fills the raid contribution panel for the player in slot 0 and the two bots in slots 1 and
    /// 2: names, levels derived from experience, contribution percent and sliders, and class face
    /// icons.
    /// </summary>
    private void ShowContribution()
    {
		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (vPlayUI == null) return;

		TM_BOT[] vBOTs = TM_ResMGR.a_inst.a_vBOTs;
		if (vBOTs == null) return;

		m_vRaidContributionObject.SetActive(true);

        m_vRaidCharNickNameLabel[0].text = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName;
        m_vRaidCharNickNameLabel[1].text = vBOTs[0].a_strBotNickName;
        m_vRaidCharNickNameLabel[2].text = vBOTs[1].a_strBotNickName;

		// Levels are derived from the stored experience through the level table rather than read
		// directly.
		long lLevel = TM_LevelData.ExpToLevelData(m_vMainChar.a_lEXP).a_iLevel;
        ResetFormatKEY(m_vRaidCharLevelLabel[0], "text_key_ui_format_level", lLevel);

        lLevel = TM_LevelData.ExpToLevelData(vBOTs[0].a_lBotExp).a_iLevel;
        ResetFormatKEY(m_vRaidCharLevelLabel[1], "text_key_ui_format_level", lLevel);

        lLevel = TM_LevelData.ExpToLevelData(vBOTs[1].a_lBotExp).a_iLevel;
        ResetFormatKEY(m_vRaidCharLevelLabel[2], "text_key_ui_format_level", lLevel);

        float[] fContribution = vPlayUI.a_vGamePanel.a_fRaidContribution;

		for (int i = 0; i < fContribution.Length; i++)
		{
			// Contributions are fractions from 0 to 1; the label rounds the percentage up, so
			// 0.347 shows as 35 while the slider gets 0.347.
			ResetFormatKEY(m_vRaidContributionLabel[i], "text_key_format_contribution", Math.Ceiling(fContribution[i] * 100));
			m_vRaidSlider[i].value = fContribution[i];
		}

		// The player's icon comes from the character slot index (0, 1 or 2), while the bots' icons
		// come from their class type.
		switch (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex)
		{
			case 0: m_vRaidCharClassIcon[0].spriteName = "ui_face_berserker"; break;
			case 1: m_vRaidCharClassIcon[0].spriteName = "ui_face_assassin"; break;
			case 2: m_vRaidCharClassIcon[0].spriteName = "ui_face_wizard"; break;
		}

		for(int i = 0; i < vBOTs.Length; ++i)
		{
			switch (vBOTs[i].a_eBotClassType)
			{
				case TM_ClassType.burster: m_vRaidCharClassIcon[i+1].spriteName = "ui_face_berserker"; break;
				case TM_ClassType.saber: m_vRaidCharClassIcon[i+1].spriteName = "ui_face_assassin"; break;
				case TM_ClassType.blade: m_vRaidCharClassIcon[i+1].spriteName = "ui_face_wizard"; break;
			}
		}
    }

	/// <summary>
	/// Starts the arena result flow. It hides the normal and arena-only groups, stores the
	/// character and outcome, loads the current stage data, and sends the 1-vs-1 result to the
	/// server with win as 1 and loss as 0.
	/// </summary>
	public virtual void ResetArenaResult(TM_CharacterCtrl vMainChar, bool bSuccess)
    {
        if (m_vSuccessGroups == null || m_vDeathGroups == null || m_vFailGroups == null)
            return;

        ResetAllGroups();
		TurnOffUIs(m_vArenaInActiveGroups);

		m_vMainChar = vMainChar;
        m_bSuccess = bSuccess;

        m_vStageData = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_ResMGR.a_inst.a_iCurrentStageID);
        
		ArenaRequestReset((byte)(bSuccess ? 1 : 0));
    }

    private void ArenaRequestReset(byte bWin)
    {
		// The request carries the account serial, the character serial and the arena serial of the
		// match being reported.
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_1VS1ARENA_REULT(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, m_vMainChar.a_vCharacterDB.a_lSerialNO, m_vMainChar.a_vCharacterDB.a_iArenaSerialNo, bWin));
    }

    /// <summary>
    /// Receives the server's arena outcome. If the player won locally but the server did not record
    /// a win, a network error box is shown, and the layout is then built from the server's view.
    /// </summary>
    private void ArenaResult(TM_ArenaLeagueType eLeagueType, int iWinCount, int iGainPoint, int iGainTotalPoint, int iPoint, bool bArenaResultWin)
    {
		if (TM_UIBase.a_vCurrentUI != null && bArenaResultWin == false && m_bSuccess)
		{
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_areana_net_error"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][]);
		}

		ActiveArenaUI(bArenaResultWin, eLeagueType, iWinCount, iGainPoint, iGainTotalPoint, iPoint);
    }

	/// <summary>
	/// Asks the server to keep the win streak, passing 100 as the API's last argument. On first use
	/// it also adds the pending reward points to the character's arena point, which RetryArena will
	/// then not add again.
	/// </summary>
	public void OnSuccessiveWinMaintain()
    {
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_1VS1ARENA_WIN_MAINTAIN(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, m_vMainChar.a_vCharacterDB.a_iArenaSerialNo, 100));

		if (!m_bSaveRewardPointCheck)
		{
			m_bSaveRewardPointCheck = true;
			m_vMainChar.a_vCharacterDB.a_iArenaPoint += m_iSaveRewardPoint;
		}
    }

	/// <summary>
	/// After the streak is kept, the keep button is replaced by its disabled form, the break title
	/// by the restore title with the streak count, and the progress slider animation starts.
	/// </summary>
	private void OnWinMaintainOK()
    {
		GetArenaUI(eArenaGroups.btt_continue_successive_win_enable).SetActive(false);
		GetArenaUI(eArenaGroups.btt_continue_successive_win_disable).SetActive(true);

		GetArenaUI(eArenaGroups.successive_break_title).SetActive(false);
		GetArenaUI(eArenaGroups.successive_restore_title).SetActive(true);
        ResetFormatKEY(GetArenaUI(eArenaGroups.successive_restore_title).GetComponent<UILabel>(), "text_key_ui_successive_restore", m_iArenaSuccessiveWinCount);

		StartCoroutine(ArenaSuccessiveWinMaintain());
    }

    /// <summary>
    /// Animates the streak slider in fifths. With 7 wins, 7 % 5 = 2, so it steps to 0, 0.2 and 0.4,
    /// waiting 1/7 second at each step. A multiple of 5 such as 10 fills all six steps up to 1.0,
    /// and a streak of 0 or 1 does nothing.
    /// </summary>
    private IEnumerator ArenaSuccessiveWinMaintain()
    {
		if (m_iArenaSuccessiveWinCount <= 1)
			yield break;

		UISlider vSlider = GetArenaUI(eArenaGroups.successive_win_progress_set).GetComponent<UISlider>();
        if (null == vSlider)
            yield break;
        
		float[] fStep = { 0.0f, 0.2f, 0.4f, 0.6f, 0.8f, 1.0f };
		float fTime = 1.0f / (float)m_iArenaSuccessiveWinCount;
        
		int iStep = m_iArenaSuccessiveWinCount % 5;
		int iIndex = (m_iArenaSuccessiveWinCount >= 5 && iStep == 0) ? 5 : iStep;

		for(int i = 0; i <= iIndex; ++i)
        {
			vSlider.value = fStep[i];
            ResetFormatKEY(GetArenaUI(eArenaGroups.successive_win_label).GetComponent<UILabel>(), "text_key_ui_format_val_per_val", i, 5);
            yield return new WaitForSeconds(fTime);
        }
    }

	/// <summary>
	/// Sets up the duel layout. Every duel group except the last is hidden. The stage title is
	/// localized when its key exists and otherwise shown as a raw value. A finished duel shows win
	/// or lose text, and a pause shows the resume button instead.
	/// </summary>
	public virtual void ResetDuelResult(bool bWin, bool bPause)
	{
		for (int i = 0; i < m_vDuelPauseGroups.Length-1; i++)
			m_vDuelPauseGroups[i].SetActive(false);

		m_vStageData = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_ResMGR.a_inst.a_iCurrentStageID);
		if (Localization.Exists(m_vStageData.a_strNameKey))
		{
            UILocalize vLocalize = GetLabels(eLabelGroups.Title).gameObject.AddComponent<UILocalize>();
            ResetLocalizeKEY(vLocalize, m_vStageData.a_strNameKey);
		}
		else
			ResetFormatKEY(GetLabels(eLabelGroups.Title), "text_key_ui_format_val", m_vStageData.a_strNameKey);
        ResetPlayTime();

		if (bPause == false)
		{
			GetArenaUI(eArenaGroups.win_text).SetActive(bWin);
			GetArenaUI(eArenaGroups.lose_text).SetActive(!bWin);

			// The last duel group is only hidden when the duel has actually finished; on pause it
			// keeps its current state.
			m_vDuelPauseGroups[m_vDuelPauseGroups.Length-1].SetActive(false);
		}
		else
		{
			GetPauseUI(ePauseGroups.btt_resume).SetActive(true);
		}
	}

	/// <summary>
	/// Main entry for normal stages. It stores the outcome and resets every group. It then sets the
	/// title, removes any auto-update notice on a successful finish, and builds the success, pause,
	/// death or fail layout. Finally it plays the result tween chosen by stage type.
	/// </summary>
	public virtual void ResetStageResult(TM_StageResult eResult, bool bSuccess, TM_CharacterCtrl vMainChar)
	{
		if (m_vSuccessGroups == null || m_vDeathGroups == null || m_vFailGroups == null)
			return;

		m_eResult = eResult;
		m_bSuccess = bSuccess;
		m_vMainChar = vMainChar;
		ResetAllGroups();

		m_vStageData = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_ResMGR.a_inst.a_iCurrentStageID);
		// A localized title gets a UILocalize added at runtime so it follows language changes. A
		// name that is not a localization key is written through the plain value format.
		if (Localization.Exists(m_vStageData.a_strNameKey))
		{
			UILocalize vLocalize = GetLabels(eLabelGroups.Title).gameObject.AddComponent<UILocalize>();
			ResetLocalizeKEY(vLocalize, m_vStageData.a_strNameKey);
		}
		else
			ResetFormatKEY(GetLabels(eLabelGroups.Title), "text_key_ui_format_val", m_vStageData.a_strNameKey);

		GetLabels(eLabelGroups.magnification).text = string.Empty;

		TM_AutoUpdateMsgCtrl vVerMessage = TM_UIBase.a_vCurrentUI.a_vPopupUIs.GetComponentInChildren<TM_AutoUpdateMsgCtrl>();
		// The auto-update notice is removed only for a success result below Pause; pause and
		// failure leave it on screen.
		if (vVerMessage != null && bSuccess && eResult < TM_StageResult.Pause)
			TM_UIBase.a_vCurrentUI.DestroyUI(vVerMessage.gameObject);

		switch (eResult)
		{
			case TM_StageResult.Perfect:
			case TM_StageResult.Good:
			case TM_StageResult.NotBad:
				ActiveSuccessUI(eResult);
				break;
			case TM_StageResult.Pause: ActivePauseUI(); break;
			case TM_StageResult.Failed:
				// Offline plunder skips the revival choice and fails directly; every other failure
				// goes through the death layout first.
				if (m_vStageData.a_eType == TM_StageType.plunder && !TM_UIBase.a_vCurrentUI.a_bUseNET)
				{
					ActiveFailUI();
				}
                else
                    ActiveDeathUI();
				break;
		}

        switch (m_vStageData.a_eType)
		{
            // Raid always plays the fixed tween whatever the grade. Daily, kaya, territory and
            // plunder play none, and other stages play the tween for their own result.
            case TM_StageType.raid: PlayTween(TM_StageResult.Pause); break;
            case TM_StageType.daily:
            case TM_StageType.kaya:
            case TM_StageType.territory:
            case TM_StageType.plunder: break;
            default: PlayTween(eResult); break;
		}
	}

	/// <summary>
	/// Hides the success, death, fail and pause groups. The arena and duel groups are left alone
	/// and are reset by their own entry points.
	/// </summary>
	protected virtual void ResetAllGroups()
	{
		TurnOffUIs(m_vSuccessGroups);
		TurnOffUIs(m_vDeathGroups);
		TurnOffUIs(m_vFailGroups);
		TurnOffUIs(m_vPauseGroups);
	}

	/// <summary>
	/// Null slots are skipped so partly filled inspector arrays do not throw.
	/// </summary>
	private void TurnOffUIs(GameObject[] vUI)
	{
		for (int i = 0; i < vUI.Length; i++)
		{
			if (vUI[i] != null)
				vUI[i].SetActive(false);
		}
	}

	 /// <summary>
	 /// Opens the reward info popup and fills it from the first package-shop entry whose group ID
	 /// is 6001 and whose goods type is subjugate_boost_gold. The method stops as soon as that
	 /// entry is found.
	 /// </summary>
	 public void ShowBuffExplain()
	{
		GameObject vUI = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/popup_reward_info", TM_UIBase.a_vCurrentUI.a_vPopupUIs.transform);
		if (vUI == null)
			return;

		TM_RewardPopupCtrl vCtrl = vUI.GetComponent<TM_RewardPopupCtrl>();
		if (vCtrl == null)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(vUI);
			return;
		}

		List<TM_ShopBase> vRewardList = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.package];
		for (int i = 0; i < vRewardList.Count; i++)
		{
			if (vRewardList[i].a_vShopData.a_iGroupID == 6001)
			{
				switch (vRewardList[i].a_vShopData.a_eGoodsType)
				{
					case TM_ShopGoodsType.subjugate_boost_gold:
						vCtrl.ResetBuffIconReward(TM_BuffType.SubjugateGoldUp, vRewardList[i].a_vShopData);
						return;
					default: break;
				}
			}
		}
	}

	/// <summary>
	/// Shows every pause button and starts the gold/exp tweens. It then hides or reveals the level,
	/// exp, gold, kill-count and buff widgets that do or do not apply to the stage type.
	/// </summary>
	private void ActivePauseUI()
	{
		for (ePauseGroups i = ePauseGroups.btt_exit; i <= ePauseGroups.btt_resume; ++i)
		{
			if (m_vPauseGroups[(int)i] != null)
				m_vPauseGroups[(int)i].SetActive(true);
		}

		for (int i = 0; i < m_vGoldExpTweenScale.Length; i++)
			m_vGoldExpTweenScale[i].enabled = true;

		switch (m_vStageData.a_eType)
		{
			case TM_StageType.territory:
			case TM_StageType.plunder:
				{
					GetLabels(eLabelGroups.level).gameObject.SetActive(false);
					GetLabels(eLabelGroups.currentexp).gameObject.SetActive(false);
					m_vCurrentExp.gameObject.SetActive(false);
				}
				break;
			case TM_StageType.raid:
				{
					GetLabels(eLabelGroups.level).gameObject.SetActive(false);
					GetLabels(eLabelGroups.currentexp).gameObject.SetActive(false);
					m_vCurrentExp.gameObject.SetActive(false);

					m_vRankDecoBack.SetActive(false);

                    ShowContribution();
				}
				break;
			case TM_StageType.battlefield:
				{
					m_vRankDecoBack.SetActive(false);
					m_vBattleFieldCountLabel[0].gameObject.SetActive(true);
					ResetFormatKEY(m_vBattleFieldCountLabel[0], "text_key_ui_format_val", m_vMainChar.a_iKILL);
				}
				break;
			case TM_StageType.subjugate:
				{
                    m_vRankDecoBack.SetActive(false);
                    m_vSubjugateCountLabel[0].gameObject.SetActive(true);
                    ResetFormatKEY(m_vSubjugateCountLabel[0], "text_key_ui_format_val", m_vMainChar.a_iMonsterKILL);

                    float fValue = TM_ShopMGR.a_inst.GetMonthlyPackagePercent();
                    // The buff icon appears only when the monthly package percentage is positive.
                    m_vBuffIcon.SetActive(fValue > 0.0f ? true : false);
                }
				break;
			case TM_StageType.daily:
			case TM_StageType.kaya:
				{
					GetLabels(eLabelGroups.exp).gameObject.SetActive(false);
					GetLabels(eLabelGroups.exp_title).gameObject.SetActive(false);
					GetLabels(eLabelGroups.gold).gameObject.SetActive(false);
					GetLabels(eLabelGroups.gold_title).gameObject.SetActive(false);
					GetLabels(eLabelGroups.level).gameObject.SetActive(false);
					GetLabels(eLabelGroups.currentexp).gameObject.SetActive(false);
					m_vCurrentExp.gameObject.SetActive(false);

					m_vBottomLine.SetActive(false);

					m_vDecoBack.SetActive(false);
				}
				break;
		}
	}

	/// <summary>
	/// Builds the success layout: per-type visibility first, then the result-line colour and reward
	/// rate, then the lobby, retry and next buttons, and finally per-type button overrides.
	/// </summary>
	private void ActiveSuccessUI(TM_StageResult eResult)
	{
		if (m_vStageData == null)
			return;

		switch (m_vStageData.a_eType)
		{
			case TM_StageType.territory:
			case TM_StageType.plunder:
				{
                    m_vSuccessFailTitle[0].SetActive(true);
                    GetLabels(eLabelGroups.level).gameObject.SetActive(false);
                    GetLabels(eLabelGroups.currentexp).gameObject.SetActive(false);
                    m_vCurrentExp.gameObject.SetActive(false);
				}
				break;
			case TM_StageType.raid:
				{
					GetLabels(eLabelGroups.level).gameObject.SetActive(false);
					GetLabels(eLabelGroups.currentexp).gameObject.SetActive(false);
					GetLabels(eLabelGroups.exp).gameObject.SetActive(false);

					GetSuccessUI(eSuccessGroups.btt_retry_raid).SetActive(true);
					m_vCurrentExp.gameObject.SetActive(false);

					m_vBottomLine.SetActive(false);

					m_vDecoBack.SetActive(false);
					m_vRankDecoBack.SetActive(false);
				}
				break;
            case TM_StageType.daily:
            case TM_StageType.kaya:
				{
					GetLabels(eLabelGroups.exp).gameObject.SetActive(false);
					GetLabels(eLabelGroups.exp_title).gameObject.SetActive(false);
					GetLabels(eLabelGroups.gold).gameObject.SetActive(false);
					GetLabels(eLabelGroups.gold_title).gameObject.SetActive(false);
					GetLabels(eLabelGroups.level).gameObject.SetActive(false);
					GetLabels(eLabelGroups.currentexp).gameObject.SetActive(false);

					GetSuccessUI(eSuccessGroups.perfect).SetActive(false);
					GetSuccessUI(eSuccessGroups.magnification).SetActive(false);
					m_vCurrentExp.gameObject.SetActive(false);

                    m_vSuccessFailTitle[0].SetActive(true);
					m_vBottomLine.SetActive(false);

					m_vDecoBack.SetActive(false);

					if (m_vStageData.a_eType == TM_StageType.kaya)
						GetSuccessUI(eSuccessGroups.btt_retry_kaya).SetActive(true);
				}
				break;
			default:
				{
					// Only stage types without their own case show the Perfect, Good or NotBad
					// grade badge.
					switch (eResult)
					{
						case TM_StageResult.Perfect: GetSuccessUI(eSuccessGroups.perfect).SetActive(true); break;
						case TM_StageResult.Good: GetSuccessUI(eSuccessGroups.good).SetActive(true); break;
						case TM_StageResult.NotBad: GetSuccessUI(eSuccessGroups.notbad).SetActive(true); break;
					}
				}
				break;
		}

		ResetResultLineColor(GetResultColor(eResult));
		ResetMagnification(eResult);

		GetSuccessUI(eSuccessGroups.btt_go_lobby).SetActive(true);
		GetSuccessUI(eSuccessGroups.btt_retry_stage).SetActive(true);

		// The next-stage button is enabled only when the stage data links to a following stage.
		if (m_vStageData != null && m_vStageData.a_vNext != null)
			GetSuccessUI(eSuccessGroups.btt_next_stage_enable).SetActive(true);

		switch (m_vStageData.a_eType)
        {
            case TM_StageType.daily: GetSuccessUI(eSuccessGroups.btt_retry_stage).SetActive(false); break;
            case TM_StageType.kaya:
				{
					GetSuccessUI(eSuccessGroups.btt_retry_stage).SetActive(false);
					GetSuccessUI(eSuccessGroups.btt_next_stage).SetActive(m_vStageData.a_vNext != null ? true : false);
				}
				break;
			case TM_StageType.raid:
				{
					ResetFormatKEY(GetLabels(eLabelGroups.magnification), "text_key_ui_format_val", string.Empty);
					GetSuccessUI(eSuccessGroups.btt_retry_stage).SetActive(false);
				}
                break;
			case TM_StageType.territory:
            case TM_StageType.plunder:
				{
					// For territory, the lobby button text in the fail group is switched to the
					// guild lobby key.
					if (GetFailUI(eFailGroups.btt_go_lobby) != null && m_vStageData.a_eType == TM_StageType.territory)
					{
                        UILocalize vLocalize = GetFailUI(eFailGroups.btt_go_lobby).GetComponentInChildren<UILocalize>();
                        if (vLocalize)
                            vLocalize.key = "text_key_ui_guild_lobby";
                    }

                    GetSuccessUI(eSuccessGroups.btt_retry_stage).SetActive(true);
					GetSuccessUI(eSuccessGroups.btt_retry_stage).SetActive(false);
					GetSuccessUI(eSuccessGroups.btt_next_stage).SetActive(false);
					// The retry button's click is replaced with OnFinishGuildTerritory, so for
					// territory and plunder it reports the guild result instead of restarting the
					// stage.
					UIEventTrigger vEventTrigger = GetSuccessUI(eSuccessGroups.btt_retry_stage).GetComponent<UIEventTrigger>();
                    if (vEventTrigger)
					{
                        vEventTrigger.onClick.Clear();
                        vEventTrigger.onClick.Add(CreateEventDelegate(this, "OnFinishGuildTerritory"));
                    }
				}
                break;
		}
	}

	/// <summary>
	/// Builds the death layout and starts the revival countdown. A limited revival count that has
	/// run out goes straight to failure. Otherwise the revival buttons show as enabled or disabled
	/// by the player's odin, and per-type widgets follow.
	/// </summary>
	private void ActiveDeathUI()
	{
        TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

        // Offline, the result line uses the failure colour and reward rate, since no revival will
        // be settled with the server.
        if (!TM_UIBase.a_bCanUseNET)
		{
			TM_StageResult eResult = TM_StageResult.Failed;
			ResetResultLineColor(GetResultColor(eResult));
			ResetMagnification(eResult);
		}

		// A limit of 255 skips the check, and OnResurrection likewise leaves the remaining count
		// untouched for it. Any other limit fails the stage once TM_PlayUI's count reaches 0.
		switch (m_vStageData.a_btRevivalLimitCount)
		{
			case 255: break;
			default:
			{
					if (vPlayUI.a_iRevivalLimitCount == 0)
					{
						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
							Localization.Get("text_key_ui_revival_limit_warning"),
							new string[] { "text_key_ui_ok" },
							new EventDelegate[1][],
							true);

						DeathToFail();
						return;
					}
				}
				break;
		}

		TM_AccountCtrl vAccount = TM_GlobalChartMGR.a_inst.a_vAccountCtrl;

		// Setting the flag here makes Update start ticking the countdown from the next frame.
		m_bCounterFlag = true;

		int iRevivalCostOdin = m_vStageData.a_iRevivalCost;
		// The paid revival is offered only when the account exists and holds at least the cost;
		// for example, 30 odin against a cost of 30 is enough.
		bool bUserOdin = vAccount == null ? false : vAccount.a_lOdin < iRevivalCostOdin ? false : true;

		if (bUserOdin)
			ResetFormatKEY(GetLabels(eLabelGroups.revival_cost_enable), "text_key_ui_format_val", iRevivalCostOdin);
		else
			ResetFormatKEY(GetLabels(eLabelGroups.revival_cost_disable), "text_key_ui_format_val", iRevivalCostOdin);

		m_iRevivalCostOdin = iRevivalCostOdin;

		for (int i = 0; i < m_vGoldExpTweenScale.Length; i++)
			m_vGoldExpTweenScale[i].enabled = true;

		GetDeathUI(eDeathGroups.btt_revival_enable).SetActive(bUserOdin);
		GetDeathUI(eDeathGroups.btt_give_up).SetActive(true);
		GetDeathUI(eDeathGroups.btt_revival_disable).SetActive(!bUserOdin);

		switch(m_vStageData.a_eType)
		{
            case TM_StageType.raid:
                {
					UILocalize vLocalize = GetDeathUI(eDeathGroups.death_msg_label).GetComponent<UILocalize>();
					if(vLocalize != null)
					{
						ResetLocalizeKEY(vLocalize, "text_key_ui_auto_cancel_msg");
                    }
					GetLabels(eLabelGroups.level).gameObject.SetActive(false);
					GetLabels(eLabelGroups.currentexp).gameObject.SetActive(false);

                    GetLabels(eLabelGroups.exp).gameObject.SetActive(false);
                    GetLabels(eLabelGroups.death_pve).gameObject.SetActive(true);

                    GetDeathUI(eDeathGroups.death_msg_label).SetActive(true);
                    m_vCurrentExp.gameObject.SetActive(false);

					m_vRankDecoBack.SetActive(false);
                    ShowContribution();
                }
                break;
			case TM_StageType.daily:
			case TM_StageType.kaya:
				{
					GetLabels(eLabelGroups.exp).gameObject.SetActive(false);
					GetLabels(eLabelGroups.exp_title).gameObject.SetActive(false);
					GetLabels(eLabelGroups.gold).gameObject.SetActive(false);
					GetLabels(eLabelGroups.gold_title).gameObject.SetActive(false);
					GetLabels(eLabelGroups.level).gameObject.SetActive(false);
					GetLabels(eLabelGroups.currentexp).gameObject.SetActive(false);
					GetLabels(eLabelGroups.exp).gameObject.SetActive(false);

					GetDeathUI(eDeathGroups.death_label).SetActive(true);
					m_vCurrentExp.gameObject.SetActive(false);
				}
				break;
            case TM_StageType.subjugate:
				{
					GetDeathUI(eDeathGroups.btt_revival_enable).SetActive(false);
                    GetDeathUI(eDeathGroups.btt_revival_disable).SetActive(false);

                    GetDeathUI(eDeathGroups.death_msg_label).SetActive(true);
                    GetLabels(eLabelGroups.death_pve).gameObject.SetActive(true);

					m_vSubjugateCountLabel[0].gameObject.SetActive(true);

					m_vRankDecoBack.SetActive(false);
                }
				break;
			case TM_StageType.battlefield:
				{
					GetDeathUI(eDeathGroups.death_msg_label).SetActive(true);
					GetLabels(eLabelGroups.death_pve).gameObject.SetActive(true);

					m_vBattleFieldCountLabel[0].gameObject.SetActive(true);
                    m_vRankDecoBack.SetActive(false);

					GetDeathUI(eDeathGroups.btt_give_up).SetActive(true);
				}
				break;
            case TM_StageType.territory:
                {
                    GetLabels(eLabelGroups.gold).gameObject.SetActive(false);
                    GetLabels(eLabelGroups.gold_title).gameObject.SetActive(false);
                }
                break;
            case TM_StageType.plunder:
                {
                    GetDeathUI(eDeathGroups.death_label).SetActive(true);
					GetLabels(eLabelGroups.death_caution).gameObject.SetActive(false);

                    GetLabels(eLabelGroups.gold).gameObject.SetActive(false);
                    GetLabels(eLabelGroups.gold_title).gameObject.SetActive(false);
                }
                break;
            default: GetDeathUI(eDeathGroups.death_label).SetActive(true); break;
		}

        // Dying ends consecutive exploration, so the auto-advance timer does not finish the stage
        // during the revival choice.
        TM_GameMGR.a_bConsecutivelyFlag = false;

		// Online, an exit button replaces give-up and the character's own revival timer drives the
		// countdown. Offline, the local countdown starts from the stage's revival seconds.
		if (TM_UIBase.a_bCanUseNET)
		{
			GetDeathUI(eDeathGroups.exit).SetActive(true);
            GetDeathUI(eDeathGroups.btt_give_up).SetActive(false);
        }
		else
			m_fRemain = m_vStageData == null ? 10.0f : m_vStageData.a_fRevivalRemainSec;
	}

	/// <summary>
	/// Builds the fail layout: the lobby and retry buttons, the retry cost, and the skill, shop and
	/// inventory shortcuts. Reward icons are cleared except for territory, and per-type button and
	/// label rules follow.
	/// </summary>
	private void ActiveFailUI()
	{
		if (m_vStageData == null) 
			return;

		GetFailUI(eFailGroups.btt_go_lobby).SetActive(true);
		GetFailUI(eFailGroups.btt_retry_stage).SetActive(true);

        ShowRetryNeedItem(true);

		switch (m_vStageData.a_eType)
		{
            case TM_StageType.raid: foreach (Transform vTr in m_vItemGrid.GetChildList()) { TM_UIBase.a_vCurrentUI.DestroyUI(vTr.gameObject); } break;
            case TM_StageType.territory:
				{
                    GetFailUI(eFailGroups.fail).SetActive(true);
                    
					TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
                    if (vPlayUI)
					{
                        UILocalize vLocalize = GetFailUI(eFailGroups.fail).GetComponent<UILocalize>();
                        if (vLocalize)
						{
							switch(vPlayUI.a_iTerritoryStage)
							{
								case 0: ResetLocalizeKEY(vLocalize, "text_key_ui_explore_fail"); break;
								// Territory shows the explore-fail text at stage 0 and otherwise a
								// key built by appending the stage number, for example stage 2
								// gives "text_key_ui_territory_stage2".
								default: ResetLocalizeKEY(vLocalize, "text_key_ui_territory_stage" + vPlayUI.a_iTerritoryStage); break;
							}
                        }
                    }
                }
				break;
			default: GetFailUI(eFailGroups.fail).SetActive(true); foreach(Transform vTr in m_vItemGrid.GetChildList()) { TM_UIBase.a_vCurrentUI.DestroyUI(vTr.gameObject); } break;
		}

		GetFailUI(eFailGroups.btt_go_skill).SetActive(true);
		GetFailUI(eFailGroups.btt_go_shop).SetActive(true);
		GetFailUI(eFailGroups.btt_go_inven).SetActive(true);
		ResetFormatKEY(GetLabels(eLabelGroups.magnification), "text_key_ui_format_val", string.Empty);

		for (int i = 0; i < m_vGoldExpTweenScale.Length; i++)
			m_vGoldExpTweenScale[i].enabled = true;

		// Scrolls the reward view back to its start after the grid contents changed.
		m_vGetItemView.ResetPosition();

		switch (TM_UIBase.a_vCurrentUI.a_eAutoUpdate)
		{
			// Under the completion-progress auto-update mode, the stage finishes at once through
			// the exit loader instead of waiting for input.
			case TM_AutoUpdateMsgType.After_Completion_Progress: OnFinishStage(m_vExitSceneLoader); break;
		}

		switch (m_vStageData.a_eType)
		{
			case TM_StageType.mission:
				// The previous-stage button is enabled only if a previous stage exists and the
				// account has at least this stage's adventure point cost.
				if (m_vStageData != null && m_vStageData.a_vPrev != null && TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lAdventurePoint >= m_vStageData.a_lUseAdventurePoint)
					GetFailUI(eFailGroups.btt_prev_stage_enable).SetActive(true);
				else
					GetFailUI(eFailGroups.btt_prev_stage_disable).SetActive(true);
				break;
			case TM_StageType.raid:
				{
                    GetFailUI(eFailGroups.btt_retry_stage).SetActive(false);
                    GetFailUI(eFailGroups.btt_retry_raid).SetActive(true);

                    GetLabels(eLabelGroups.current_timer).gameObject.SetActive(false);
				}
                break;
            case TM_StageType.territory:
			case TM_StageType.plunder:
				{
                    if (GetFailUI(eFailGroups.btt_go_lobby) != null)
					{
                        UILocalize vLocalize = GetFailUI(eFailGroups.btt_go_lobby).GetComponentInChildren<UILocalize>();
                        if (vLocalize != null)
                            vLocalize.key = "text_key_ui_guild_lobby";
                    }

                    GetFailUI(eFailGroups.btt_go_lobby).SetActive(true);
					GetFailUI(eFailGroups.btt_retry_stage).SetActive(false);

					GetFailUI(eFailGroups.btt_prev_stage_enable).SetActive(false);
					GetFailUI(eFailGroups.btt_prev_stage_disable).SetActive(false);
				}
				break;
			case TM_StageType.kaya:
				{
					GetFailUI(eFailGroups.btt_retry_stage).SetActive(false);
					GetFailUI(eFailGroups.btt_retry_kaya).SetActive(true);
				}
				break;
            case TM_StageType.daily:
                {
                    GetFailUI(eFailGroups.btt_retry_stage).SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// Builds the arena result layout from the server values: title, win or lose text, fame and
    /// potion rewards, streak buttons, retry price and payment kind, points, play time, streak
    /// titles and league tier. It also records streak mission progress and shows the potion reward
    /// box.
    /// </summary>
    private void ActiveArenaUI(bool bSuccess, TM_ArenaLeagueType eLeagueType, int iWinCount, int iGainPoint, int iGainTotalPoint, int iPoint)
    {
		if (m_vStageData == null || m_vMainChar == null)
			return;

        // Clears the arena's bot opponents before the panel is filled.
        TM_ResMGR.a_inst.ClearBOTs();

		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        TM_GamePanelCtrl vGamePanel = vPlayUI == null ? null : vPlayUI.a_vGamePanel;
		long lTimer = vGamePanel == null ? 0 : (long)vGamePanel.a_fTimer;
		
		GetArenaUI(eArenaGroups.title_set).SetActive(true);
		ResetFormatKEY(GetArenaUI(eArenaGroups.title_label).GetComponent<UILabel>(), "text_key_ui_format_val", Localization.Get(m_vStageData.a_strNameKey));

        m_iArenaSuccessiveWinCount = iWinCount;

        if (bSuccess)
            GetArenaUI(eArenaGroups.successive_win_point_title).SetActive(iWinCount % 5 == 0 ? true : false);
        else
            GetArenaUI(eArenaGroups.successive_win_point_title).SetActive(false);

        GetArenaUI(eArenaGroups.win_text).SetActive(bSuccess);
		GetArenaUI(eArenaGroups.lose_text).SetActive(!bSuccess);

		List<TM_ShopBase> vCashItems = new List<TM_ShopBase>();
		if (TM_ShopMGR.a_inst.a_dicShop.ContainsKey(TM_ShopTabType.Arena))
			vCashItems = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.Arena];

        // Fame and potion rewards come from the Arena shop entries priced in the current premium
        // currency, odin or arena key, and are doubled on a win. For example, a count of 10 shows
        // 20 after a win.
        int fameValue = 0;
        int potionValue = 0;
        for (int i = 0; i < vCashItems.Count; i++)
        {
            switch (vCashItems[i].a_vShopData.a_eGoodsType)
            {
                case TM_ShopGoodsType.FamePoint:
					{
                        if (TM_ResMGR.a_inst.a_eArenaPremiumType == TM_ShopPriceType.odin)
						{
                            if(vCashItems[i].a_vShopData.a_ePriceType == TM_ShopPriceType.odin)
                                fameValue = vCashItems[i].a_vShopData.a_iCount * (bSuccess ? 2 : 1);
                        }
                        else
						{
                            if (vCashItems[i].a_vShopData.a_ePriceType == TM_ShopPriceType.arenakey)
                                fameValue = vCashItems[i].a_vShopData.a_iCount * (bSuccess ? 2 : 1);
                        }
                    }
                    break;
                case TM_ShopGoodsType.potion:
					{
						if (TM_ResMGR.a_inst.a_eArenaPremiumType == TM_ShopPriceType.odin)
						{
							if (vCashItems[i].a_vShopData.a_ePriceType == TM_ShopPriceType.odin)
								potionValue = vCashItems[i].a_vShopData.a_iCount * (bSuccess ? 2 : 1);
						}
						else
						{
							if (vCashItems[i].a_vShopData.a_ePriceType == TM_ShopPriceType.arenakey)
								potionValue = vCashItems[i].a_vShopData.a_iCount * (bSuccess ? 2 : 1);
						}
					}
					break;
            }
        }

        GetArenaUI(eArenaGroups.reward_honor_point_title).SetActive(true);
		// Fame below 1,000,000 is shown in full with the added reward. At or above it the total is
		// divided by 1000 and shown with the unit format, for example 2,500,000 shows as 2500.
		if ((int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.fame) < 1000000)
		{
			ResetFormatKEY(GetArenaUI(eArenaGroups.reward_honor_value).GetComponent<UILabel>(), "text_key_ui_format_wealth", (int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.fame) + fameValue);
		}
		else
		{
			ResetFormatKEY(GetArenaUI(eArenaGroups.reward_honor_value).GetComponent<UILabel>(), "text_key_format_damge_unit", ((int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.fame) + fameValue)/1000);
		}

        // Only a loss after two or more wins enables paying to keep the streak. A win, or a loss
        // with 0 or 1 wins, shows the disabled button.
        if (!bSuccess && 1 >= iWinCount)  // 1승 이하일 경우
            GetArenaUI(eArenaGroups.btt_continue_successive_win_disable).SetActive(true);
        else if (!bSuccess && 0 < iWinCount)  // 실패했을 경우
            GetArenaUI(eArenaGroups.btt_continue_successive_win_enable).SetActive(true);
        else // 이겼을 경우
            GetArenaUI(eArenaGroups.btt_continue_successive_win_disable).SetActive(true);

        GetArenaUI(eArenaGroups.btt_exit).SetActive(true);

        long iTotalArenaKey = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.arena_key);
        // Odin is used for the retry when the account has no arena keys or the premium type is
        // odin. The price comes from the first Arena shop entry priced in that currency.
        bool bUseElixir = (iTotalArenaKey <= 0 || TM_ResMGR.a_inst.a_eArenaPremiumType == TM_ShopPriceType.odin) ? true : false;
        List<TM_ShopBase> vItems = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.Arena];
        if (vItems.Count <= 0)
            return;
        int iPrice = 0;
        foreach (TM_ShopBase vBaseData in vItems)
        {
            if (bUseElixir && vBaseData.a_vShopData.a_ePriceType == TM_ShopPriceType.odin)
            {
                iPrice = vBaseData.a_vShopData.a_iPriceValue;
                break;
            }
            else if (!bUseElixir && vBaseData.a_vShopData.a_ePriceType == TM_ShopPriceType.arenakey)
            {
                iPrice = vBaseData.a_vShopData.a_iPriceValue;
                break;
            }
        }
        // Odin must strictly exceed the price; for example, 50 odin against a price of 50 leaves
        // the retry disabled.
        bool bOdinUsable = bUseElixir ? TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lOdin > iPrice : false;

        if (!bUseElixir)
        {
            GetArenaUI(eArenaGroups.btt_retry_arena_enable).SetActive(true);
            GetArenaUI(eArenaGroups.retry_price_icon_key).SetActive(true);
            ResetFormatKEY(GetArenaUI(eArenaGroups.retry_price_value).GetComponent<UILabel>(), "text_key_ui_format_magnification_val", iPrice);
            m_btArenaRetryPayType = 1;
        }
        else
        {
            if (bUseElixir && bOdinUsable)
            {
                GetArenaUI(eArenaGroups.btt_retry_arena_enable).SetActive(true);
                GetArenaUI(eArenaGroups.retry_price_icon_odin).SetActive(true);
                ResetFormatKEY(GetArenaUI(eArenaGroups.retry_price_value).GetComponent<UILabel>(), "text_key_ui_format_magnification_val", iPrice);
                m_btArenaRetryPayType = 0;
            }
            else if (!bOdinUsable)
                GetArenaUI(eArenaGroups.btt_retry_arena_disable).SetActive(true);
        }

        // Winning adds 5 points per win beyond the first, so 4 wins give 15; a loss gives 0.
        int iSuccessiveWinScore = bSuccess ? 5 * Mathf.Abs(iWinCount - 1) : 0;

        GetArenaUI(eArenaGroups.successive_win_score_title).SetActive(true);

        GetArenaUI(eArenaGroups.total_point_title).SetActive(true);
        ResetFormatKEY(GetArenaUI(eArenaGroups.total_point_value).GetComponent<UILabel>(), "text_key_ui_format_val", iSuccessiveWinScore);

        // Play time is shown as minutes and seconds of the game panel timer, truncated to whole
        // seconds.
        TimeSpan ts = TimeSpan.FromSeconds((double)lTimer);
        GetArenaUI(eArenaGroups.running_time_title).SetActive(true);
        ResetFormatKEY(GetArenaUI(eArenaGroups.runing_time_value).GetComponent<UILabel>(), "text_key_ui_playtime_value", ts.Minutes, ts.Seconds);

        GetArenaUI(eArenaGroups.successive_win_point_title).SetActive(true);
        ResetFormatKEY(GetArenaUI(eArenaGroups.successive_win_point_label).GetComponent<UILabel>(), "text_key_ui_format_val", potionValue);

        // The streak bundle appears only for streaks above 1. A win shows the ongoing count, and a
        // loss shows the broken count as iWinCount + 1.
        if (iWinCount > 1)
		{
			GetArenaUI(eArenaGroups.successive_bundle).SetActive(true);

			if (bSuccess)
			{
				GetArenaUI(eArenaGroups.successive_ing_title).SetActive(true);
				ResetFormatKEY(GetArenaUI(eArenaGroups.successive_ing_title).GetComponent<UILabel>(), "text_key_ui_successive_ing", iWinCount);
            }
			else if (!bSuccess)
			{
				GetArenaUI(eArenaGroups.successive_break_title).SetActive(true);
				ResetFormatKEY(GetArenaUI(eArenaGroups.successive_break_title).GetComponent<UILabel>(), "text_key_ui_successive_break", iWinCount + 1);
			}
		}

		m_vDecoBack.SetActive(true);
		m_vTopDecoBack.SetActive(true);
		m_vRankDecoBack.SetActive(true);

        switch (eLeagueType)
        {
			case TM_ArenaLeagueType.Bronze: GetArenaUI(eArenaGroups.tier_bronze).SetActive(true); break;
			case TM_ArenaLeagueType.Silver: GetArenaUI(eArenaGroups.tier_silver).SetActive(true); break;
			case TM_ArenaLeagueType.Gold: GetArenaUI(eArenaGroups.tier_gold).SetActive(true); break;
			case TM_ArenaLeagueType.Diamond: GetArenaUI(eArenaGroups.tier_diamond).SetActive(true); break;
			case TM_ArenaLeagueType.Platinum: GetArenaUI(eArenaGroups.tier_platinum).SetActive(true); break;
			case TM_ArenaLeagueType.Legend: GetArenaUI(eArenaGroups.tier_legend).SetActive(true); break;
			case TM_ArenaLeagueType.Master: GetArenaUI(eArenaGroups.tier_master).SetActive(true); break;
		}

		// The displayed total includes the pending points, but the character's stored arena point
		// only takes them once OnSuccessiveWinMaintain or RetryArena runs.
		m_iSaveRewardPoint = iSuccessiveWinScore + iGainPoint;
		ResetFormatKEY(GetArenaUI(eArenaGroups.successive_win_score_value).GetComponent<UILabel>(), "text_key_ui_format_val", m_vMainChar.a_vCharacterDB.a_iArenaPoint + iSuccessiveWinScore + iGainPoint);

        TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.arena_winstreak, iWinCount);
        TM_MissionMGR.a_inst.ProgressMission();

		m_vGetItemView.gameObject.SetActive(true);

        GameObject vContentPrefab = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_material_item_small", TM_UIBase.a_vCurrentUI.a_vPopupUIs.transform);
        if (vContentPrefab == null)
            return;

		TM_MaterialBoxItemCtrl vCtrl = vContentPrefab.GetComponent<TM_MaterialBoxItemCtrl>();
		if (vCtrl == null)
			return;

		vCtrl.ResetArenaITEM(potionValue);
    }

	/// <summary>
	/// In auto-update modes it returns to the start scene. Otherwise it invokes RetryArena on the
	/// play UI with the stage controller and the payment kind chosen in ActiveArenaUI, then adds
	/// the pending reward points if they have not been added yet.
	/// </summary>
	public void RetryArena(TM_StageCtrl vStageCtrl)
	{
        TM_PlayUI vUIPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if (null == vUIPlayUI)
            return;

        switch (vUIPlayUI.a_eAutoUpdate)
        {
			case TM_AutoUpdateMsgType.After_Completion_Progress:
			case TM_AutoUpdateMsgType.After_5Sec_ForcedProgress:
                {
					GotoStartUI();
                }
                break;
            default:
                {
					TM_UIBaseMMO vBase = vUIPlayUI;
                    if (null == vBase || null == vStageCtrl)
                        return;

					EventDelegate vDel = CreateEventDelegate(vBase, "RetryArena", vStageCtrl, m_btArenaRetryPayType);
					if (null != vDel)
					{
						vDel.Execute();

						if (!m_bSaveRewardPointCheck)
						{
							m_bSaveRewardPointCheck = true;
							m_vMainChar.a_vCharacterDB.a_iArenaPoint += m_iSaveRewardPoint;
						}
					}
				}
                break;
        }
	}

    /// <summary>
    /// Clears the rate label, then shows the reward multiplier only for Perfect and Good; NotBad
    /// and failure keep it empty.
    /// </summary>
    private void ResetMagnification(TM_StageResult eResult)
	{
		ResetFormatKEY(GetLabels(eLabelGroups.magnification), "text_key_ui_format_val", string.Empty);
        float fRate = TM_FormulaData.GetRewardRATE(eResult);

		switch (eResult)
		{
			case TM_StageResult.Perfect:
			case TM_StageResult.Good: ResetFormatKEY(GetLabels(eLabelGroups.magnification), "text_key_ui_format_magnification_val", fRate); break;
		}
	}

	/// <summary>
	/// Colours the exp, gold and merit title lines, skipping any label slot that is missing.
	/// </summary>
	private void ResetResultLineColor(Color clr)
	{
		if(GetLabels(eLabelGroups.exp) != null)
			GetLabels(eLabelGroups.exp).color = clr;

		if(GetLabels(eLabelGroups.exp_title) != null)
			GetLabels(eLabelGroups.exp_title).color = clr;

		if(GetLabels(eLabelGroups.gold) != null)
			GetLabels(eLabelGroups.gold).color = clr;

		if(GetLabels(eLabelGroups.gold_title) != null)
			GetLabels(eLabelGroups.gold_title).color = clr;

		if(GetLabels(eLabelGroups.merit_title) != null)
			GetLabels(eLabelGroups.merit_title).color = clr;
	}

	/// <summary>
	/// Converts experience to a whole percentage with integer maths. For example, 250 of 1000 gives
	/// 25, so the slider is 0.25 and the label shows 25. A total of 0 or less shows 0.
	/// </summary>
	public virtual void ResetExpRate(long lExp, long lTotal)
	{
		lExp = lTotal > 0 ? lExp * 100 / lTotal : 0;
		if(m_vCurrentExp != null) m_vCurrentExp.value = lExp / 100f;
		if(GetLabels(eLabelGroups.currentexp) != null) ResetFormatKEY(GetLabels(eLabelGroups.currentexp), "text_key_ui_format_val_rate", lExp);
	}

	public virtual void ResetLevel(int iLevel)
	{
		ResetFormatKEY(GetLabels(eLabelGroups.level), "text_key_ui_format_level", iLevel);
	}

	/// <summary>
	/// Writes the plain amount first and replaces it with the amount plus boost when a boost
	/// exists.
	/// </summary>
	public virtual void ResetExp(long lExp, long lBoostExp)
	{
		if(GetLabels(eLabelGroups.exp) != null)
		{
			ResetWealth(GetLabels(eLabelGroups.exp), lExp);

			if (lBoostExp > 0)
				ResetFormatKEY(GetLabels(eLabelGroups.exp), "text_key_ui_format_wealth_added", lExp, lBoostExp);
		}
	}

	public virtual void ResetGold(long lGold, long lBoostGold)
	{
		if (GetLabels(eLabelGroups.gold) != null)
		{
			ResetWealth(GetLabels(eLabelGroups.gold), lGold);

			if (lBoostGold > 0)
				ResetFormatKEY(GetLabels(eLabelGroups.gold), "text_key_ui_format_wealth_added", lGold, lBoostGold);
		}
	}

	/// <summary>
	/// Reuses the exp and gold lines for guild results. The exp line shows the territory point and
	/// the gold line shows merit. Merit is points divided by the wave-clear point for territory,
	/// and the plunder method value on success for plunder.
	/// </summary>
	public virtual void ResetPlayerPoint(bool bSuccess, long lPoint)
	{
        UILocalize vLocalize = GetLabels(eLabelGroups.exp_title).GetComponent<UILocalize>();
        if(vLocalize != null)
		{
            ResetLocalizeKEY(GetLabels(eLabelGroups.exp_title).GetComponent<UILocalize>(), "text_key_guild_territory_point");
            GetLabels(eLabelGroups.exp_title).color = m_vGoldExpLabelFinishColor;
        }

        ResetWealth(GetLabels(eLabelGroups.exp), lPoint);
		ResetLocalizeKEY(GetLabels(eLabelGroups.gold_title).GetComponent<UILocalize>(), "text_key_ui_get_merit");

		if (GetLabels(eLabelGroups.gold_title) != null)
			GetLabels(eLabelGroups.gold_title).color = m_vGoldExpLabelFinishColor;

		if (m_vStageData != null && m_vStageData.a_eType == TM_StageType.territory)
			ResetWealth(GetLabels(eLabelGroups.gold), lPoint / (int)TM_GuildChartDataMgr.m_dicTerritoryBasicDATA[TM_GuildTerritoryBasicType.OneWaveClearPoint]);

		if (m_vStageData != null && m_vStageData.a_eType == TM_StageType.plunder)
			ResetWealth(GetLabels(eLabelGroups.gold), bSuccess ? TM_GuildChartDataMgr.m_dicExpMethodDATA[TM_GuildMethodType.plunder] : 0);
	}

	/// <summary>
	/// Shows total experience and, in the title, experience per minute. The per-second rate is
	/// taken with integer division first, so 1200 exp over 120 seconds gives 10 * 60 = 600, while
	/// 100 exp over 120 seconds gives 0. It also refreshes the level bar and level label.
	/// </summary>
	public virtual void ResetTimeExp(long lExp)
	{
		if(GetLabels(eLabelGroups.exp) != null)
		{
            TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
			if (vPlayUI == null)
				return;

			TM_GamePanelCtrl vGamePanelCtrl = vPlayUI.a_vGamePanel;
			if (vGamePanelCtrl == null)
				return;

			long iExp = 0;

			if (lExp != 0 && (long)vGamePanelCtrl.a_fTimer > 0)
				iExp = (lExp / (long)vGamePanelCtrl.a_fTimer) * 60;

			ResetWealth(GetLabels(eLabelGroups.exp), lExp);
			ResetFormatKEY(GetLabels(eLabelGroups.exp_title), "text_key_ui_format_get_exp", iExp);
		}

		ResetExpRate(m_vMainChar.a_vCharacterDB.a_lLevelEXP, m_vMainChar.a_vCharacterDB.a_lMaxEXP);
        ResetLevel(m_vMainChar.a_vCharacterDB.a_iLevel);
	}

	/// <summary>
	/// Returns before any label change when the timer is under one second, which keeps the
	/// per-minute division below from dividing by zero. For example, 3000 gold over 150 seconds
	/// shows 20 * 60 = 1200.
	/// </summary>
	public virtual void ResetTimeGold(long lGold)
	{
        TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

        if(vPlayUI == null || vPlayUI.a_vGamePanel == null || (long)vPlayUI.a_vGamePanel.a_fTimer < 1L)
            return;

		if(GetLabels(eLabelGroups.gold) != null)
		{
			ResetWealth(GetLabels(eLabelGroups.gold), lGold);
        }

		if(GetLabels(eLabelGroups.gold_title) != null)
		{
			ResetFormatKEY(GetLabels(eLabelGroups.gold_title), "text_key_ui_format_get_gold", lGold / (long)vPlayUI.a_vGamePanel.a_fTimer * 60);
		}
	}

	public virtual void ResetMerit(long lMerit)
	{
		if (GetLabels(eLabelGroups.merit) != null)
		{
			GetLabels(eLabelGroups.merit).text = lMerit.ToString();
		}
	}

	/// <summary>
	/// Shows the game panel timer as hours, minutes and seconds for the listed session-style stage
	/// types, and as minutes and seconds for missions or when no stage data is set yet. Other stage
	/// types leave the label unchanged.
	/// </summary>
	private void ResetPlayTime()
	{
        TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if(vPlayUI == null || vPlayUI.a_vGamePanel == null)
            return;

        long lPlayTime = (long)vPlayUI.a_vGamePanel.a_fTimer;

        if (m_vStageData == null)
        {
            TimeSpan ts = TimeSpan.FromSeconds((double)lPlayTime);
            ResetFormatKEY(GetLabels(eLabelGroups.playtime), "text_key_ui_playtime_value", ts.Minutes, ts.Seconds);
            return;
        }

        switch (m_vStageData.a_eType)
		{
			case TM_StageType.subjugate:
			case TM_StageType.battlefield:
			case TM_StageType.daily:
			case TM_StageType.kaya:
			case TM_StageType.raid:
			case TM_StageType.territory:
			case TM_StageType.plunder:
			case TM_StageType.duel:
			case TM_StageType.realtimeduel:
				{
                    lPlayTime = (int)(lPlayTime + Time.deltaTime);

                    TimeSpan ts = TimeSpan.FromSeconds((double)lPlayTime);
					ResetFormatKEY(GetLabels(eLabelGroups.playtime), "text_key_ui_playtime2_value", ts.Hours, ts.Minutes, ts.Seconds);
				}
				break;
			case TM_StageType.mission:
				{
                    TimeSpan ts = TimeSpan.FromSeconds((double)lPlayTime);
					ResetFormatKEY(GetLabels(eLabelGroups.playtime), "text_key_ui_playtime_value", ts.Minutes, ts.Seconds);
				}
				break;
		}
	}
	/// <summary>
	/// Called every frame from Update; only battlefield and subjugate refresh their live
	/// stage-plus-event gold, exp and kill counts here.
	/// </summary>
	private void ResetGoldExp()
	{
		if (m_vMainChar == null || m_vMainChar.a_vCharacterDB == null)
			return;

		switch (m_vStageData.a_eType)
		{
			case TM_StageType.battlefield:
				{
					ResetTimeExp(m_vMainChar.a_vCharacterDB.a_lStageEXP + m_vMainChar.a_vCharacterDB.a_lEventEXP);
					ResetTimeGold(m_vMainChar.a_vCharacterDB.a_lStageGold + m_vMainChar.a_vCharacterDB.a_lEventGold);
					ResetFormatKEY(m_vBattleFieldCountLabel[0], "text_key_ui_format_val", m_vMainChar.a_iKILL);
				}
				break;
			case TM_StageType.subjugate:
				{
					ResetTimeExp(m_vMainChar.a_vCharacterDB.a_lStageEXP + m_vMainChar.a_vCharacterDB.a_lEventEXP);
					ResetTimeGold(m_vMainChar.a_vCharacterDB.a_lStageGold + m_vMainChar.a_vCharacterDB.a_lEventGold);
					ResetFormatKEY(m_vSubjugateCountLabel[0], "text_key_ui_format_val", m_vMainChar.a_iMonsterKILL);
				}
				break;
		}
	}

	/// <summary>
	/// Online, it shows the whole seconds of the character's revival timer. Offline, it adds 1
	/// before truncating, so 9.3 seconds left shows 10 and the label reaches 1 just before the fail
	/// switch.
	/// </summary>
	private void CalcRevivalCounter()
	{
		int iCounter = TM_UIBase.a_bCanUseNET ? (int)m_vMainChar.a_fRemainRevivalTime : (int)(m_fRemain + 1);
		ResetFormatKEY(GetLabels(eLabelGroups.death_counter), "text_key_ui_format_val", iCounter);
		// The current-timer label mirrors the death counter's text so both show the same number.
		GetLabels(eLabelGroups.current_timer).text = GetLabels(eLabelGroups.death_counter).text;
    }

    /// <summary>
    /// Stops the countdown before firing the inspector triggers, so Update does not call it again
    /// on the following frames.
    /// </summary>
    protected virtual void MMORevival()
    {
        if (m_vMMOModeDeathTrigger == null)
            return;

        m_bCounterFlag = false;
        EventDelegate.Execute(m_vMMOModeDeathTrigger);
    }

    /// <summary>
    /// Ends the countdown, hides the death layout and drops the collected stage items so no reward
    /// is kept, then shows the fail layout.
    /// </summary>
    protected virtual void DeathToFail()
    {
		m_bCounterFlag = false;
		TurnOffUIs(m_vDeathGroups);

		if (m_vMainChar != null && m_vMainChar.a_vCharacterDB != null)
			m_vMainChar.a_vCharacterDB.a_vStageITEMs.Clear();

        ActiveFailUI();
    }

	// 부활
	public void OnFreeRevival()
	{
		OnResurrection(false);
	}

	/// <summary>
	/// Requests a paid revival for the odin cost captured when the death layout was built.
	/// </summary>
	public void OnRevival()
	{
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_CHARACTER_REVIVAL(m_iRevivalCostOdin));
	}

	/// <summary>
	/// Online, give-up only hides the given object. Offline, it zeroes the countdown so the next
	/// Update switches to the fail layout.
	/// </summary>
	public void OnGiveUp(GameObject vObj)
	{
		if (TM_UIBase.a_bCanUseNET == true)
		{
			vObj.SetActive(false);
		}
		else
			m_fRemain = 0;
	}

	/// <summary>
	/// Revives the character through the play UI and stops the countdown. Battlefield uses its
	/// team's bot spawn position and rotation, and other stages use the stage start point. A
	/// limited revival count is then decremented, and the cutscene controller runs if one is
	/// assigned.
	/// </summary>
	public void OnResurrection(bool isPay)
	{
        TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (null == vUI)
			return;

		m_bCounterFlag = false;

		switch(m_vStageData.a_eType)
		{
			case TM_StageType.battlefield:
				{
					vUI.Revival(isPay, m_vStageData.a_vStageBotData[m_vMainChar.a_vTeam].a_vPosition, m_vStageData.a_vStageBotData[m_vMainChar.a_vTeam].a_vRotation);
				}
				break;
			default: vUI.Revival(isPay, m_vStageData.a_vStartPOS, m_vStageData.a_vStartROT); break;
		}


		// The count is decremented before the clamp, so 1 becomes 0 and 0 stays 0.
		if (255 != m_vStageData.a_btRevivalLimitCount)
			vUI.a_iRevivalLimitCount = Mathf.Max(0, --vUI.a_iRevivalLimitCount);

		if (null == m_vCutsceneCtrl)
			return;
		
		m_vCutsceneCtrl.Execute();
	}

	/// <summary>
	/// Reports the stage result as a normal finish; when the server call completes,
	/// OnFinishStageComplete runs with the same loader.
	/// </summary>
	public void OnFinishStage(TM_SceneLoader vSceneLoader)
	{
		OnAPIStageResult(false, "OnFinishStageComplete", vSceneLoader);
	}

	/// <summary>
	/// Callback after the result is saved: it finishes the play state, then either returns to the
	/// start scene in auto-update modes or loads the given scene.
	/// </summary>
	public void OnFinishStageComplete(TM_SceneLoader vSceneLoader)
	{
        TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if (vPlayUI == null)
            return;

        vPlayUI.OnFinishSTATE(m_eResult, m_bSuccess);

		switch (TM_UIBase.a_vCurrentUI.a_eAutoUpdate)
		{
            case TM_AutoUpdateMsgType.After_Completion_Progress:
            case TM_AutoUpdateMsgType.After_5Sec_ForcedProgress:
                {
					TM_GameMGR.a_bConsecutivelyFlag = false;
					GotoStartUI();
                }
                break;
            default:
				{
					if (vSceneLoader)
						vSceneLoader.LoadScene();
				}
                break;
		}
    }

    /// <summary>
    /// Loads either the next stage or the current stage again through the given stage controller;
    /// the next branch needs the stage data to link a following stage.
    /// </summary>
    protected void DoSelectFloor(TM_StageCtrl vStageCtrl, bool bNext)
	{
        int iDest = bNext ? m_vStageData.a_vNext.a_iID : m_vStageData.a_iID;
		vStageCtrl.a_iStageID = iDest;
        vStageCtrl.LoadScene();
	}

    /// <summary>
    /// Needs at least one kaya key. Without one, a message box offers to return to town. With a
    /// key, it starts the next floor on the server and loads it through DoSelectFloor when the call
    /// completes.
    /// </summary>
    protected void DoTryKayaNextFloor(TM_SceneLoader vLoader = null)
	{
        switch (TM_UIBase.a_vCurrentUI.a_eAutoUpdate)
        {
			case TM_AutoUpdateMsgType.After_Completion_Progress:
			case TM_AutoUpdateMsgType.After_5Sec_ForcedProgress:
                {
					GotoStartUI();
                }
                break;
            default:
                {
                    if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.kaya_key) <= 0)
					{
                        TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                           Localization.Get("text_key_ui_need_kaya_key"),
                           new string[] { "text_key_ui_ok" },
                           new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ReturnTown") } });
                        return;
                    }

					TM_StageCtrl vStageCtrl = GetSuccessUI(eSuccessGroups.btt_next_stage).GetComponent<TM_StageCtrl>();
					if (vStageCtrl == null)
						return;

                    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_PVE_STAGE_START(m_vStageData.a_vNext.a_iID, TM_ShopGoodsType.item, 1, false, CreateEventDelegate(this, "DoSelectFloor", vStageCtrl, true)));
				}
                break;
		}
	}

	/// <summary>
	/// Reports the guild war result chosen by the current war state. For plunder, the win flag is
	/// true only when the character's team is above 0 and the result is below Pause. Both paths
	/// continue in OnRetryGuildTerritory.
	/// </summary>
	protected void OnFinishGuildTerritory()
	{
		TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if (vCharacterDB == null)
			return;

        switch (TM_AccountCtrl.a_eWarState)
        {
            case TM_GuildWarState.Territory: StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_TERRITORY_RESULT(m_vStageData.a_iID, vCharacterDB.a_lTerritoryPoint, CreateEventDelegate(this, "OnRetryGuildTerritory"))); break;
            case TM_GuildWarState.Plunder: StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_PLUNDER_RESULT((m_vMainChar.a_vTeam > 0 && m_eResult < TM_StageResult.Pause) ? true : false, vCharacterDB.a_lTerritoryPoint, CreateEventDelegate(this, "OnRetryGuildTerritory"))); break;
        }
    }

	/// <summary>
	/// Same key check as the next-floor path, but it restarts the current kaya floor using the
	/// retry button's stage controller.
	/// </summary>
	protected void DoTryKayaCurrentFloor(TM_SceneLoader vLoader = null)
	{
        switch (TM_UIBase.a_vCurrentUI.a_eAutoUpdate)
        {
			case TM_AutoUpdateMsgType.After_Completion_Progress:
			case TM_AutoUpdateMsgType.After_5Sec_ForcedProgress:
                {
					GotoStartUI();
                }
                break;
            default:
                {
                    if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.kaya_key) <= 0)
					{
                        TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                           Localization.Get("text_key_ui_need_kaya_key"),
                           new string[] { "text_key_ui_ok" },
                           new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ReturnTown") } });
                        return;
                    }

					TM_StageCtrl vStageCtrl = GetSuccessUI(eSuccessGroups.btt_retry_kaya).GetComponent<TM_StageCtrl>();
					if (vStageCtrl != null)
						StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_PVE_STAGE_START(m_vStageData.a_iID, TM_ShopGoodsType.item, 1, false, CreateEventDelegate(this, "DoSelectFloor", vStageCtrl, false)));
				}
                break;
		}
    }

    /// <summary>
    /// Retries the current raid floor and needs a raid key. The server call carries the raid
    /// config's gamble group ID in place of the count of 1 used for kaya.
    /// </summary>
    protected void DoTryRaidCurrentFloor(TM_SceneLoader vLoader = null)
    {
		switch (TM_UIBase.a_vCurrentUI.a_eAutoUpdate)
		{
			case TM_AutoUpdateMsgType.After_Completion_Progress:
			case TM_AutoUpdateMsgType.After_5Sec_ForcedProgress:
				{
					GotoStartUI();
				}
				break;
			default:
				{
					if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.raid_key) <= 0)
					{
						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
						   Localization.Get("text_key_ui_need_kaya_key"),
						   new string[] { "text_key_ui_ok" },
						   new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ReturnTown") } });
						return;
					}

					TM_StageCtrl vStageCtrl = GetSuccessUI(eSuccessGroups.btt_retry_raid).GetComponent<TM_StageCtrl>();
					if (vStageCtrl != null)
						StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_PVE_STAGE_START(m_vStageData.a_iID, TM_ShopGoodsType.item, TM_AccountMGR.a_inst.a_vRaidConfig.a_iGambleGroupID, false, CreateEventDelegate(this, "DoSelectFloor", vStageCtrl, false)));
				}
				break;
		}
	}

	/// <summary>
	/// After a guild result is saved, it returns to the start scene in auto-update modes and
	/// otherwise reopens the guild territory screen for the stage type.
	/// </summary>
	protected void OnRetryGuildTerritory()
	{
        TM_PlayUI vUIPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (null == vUIPlayUI)
			return;

        switch (TM_UIBase.a_vCurrentUI.a_eAutoUpdate)
        {
			case TM_AutoUpdateMsgType.After_Completion_Progress:
			case TM_AutoUpdateMsgType.After_5Sec_ForcedProgress:
                {
					GotoStartUI();
                }
                break;
            default:
                {
					if (TM_UIBase.a_vCurrentUI != null)
						TM_UIBase.a_vCurrentUI.OpenGuildTerritory(m_vStageData.a_eType);
				}
                break;
        }
    }

	protected void OnTerritoryToScene(TM_SceneLoader vSceneLoader)
	{
		if (vSceneLoader != null)
			vSceneLoader.LoadScene();
	}

    /// <summary>
    /// Auto-update modes go back to the start scene; all other modes step back through the exit
    /// scene loader if one is assigned.
    /// </summary>
    public void ReturnTown()
    {
        switch (TM_UIBase.a_vCurrentUI.a_eAutoUpdate)
        {
			case TM_AutoUpdateMsgType.After_Completion_Progress:
			case TM_AutoUpdateMsgType.After_5Sec_ForcedProgress:
                {
					GotoStartUI();
                }
                break;
            case TM_AutoUpdateMsgType.General: 
            case TM_AutoUpdateMsgType.None: 
            default:
                {
                    if(m_vExitSceneLoader)
                        m_vExitSceneLoader.GoBACK();
                }
                break;
        }
	}

	public void OnTryKayaNextFloor()
	{
		OnAPIStageResult(false, "DoTryKayaNextFloor", null);
	}

    public void OnReTryKayaCurrentFloor()
    {
        OnAPIStageResult(false, "DoTryKayaCurrentFloor", null);
    }

	public void OnReTryRaidCurrentFloor()
	{
		OnAPIStageResult(false, "DoTryRaidCurrentFloor", null);
	}

	/// <summary>
	/// Saves the result with the normal completion callback, then points the current stage ID at
	/// the next stage.
	/// </summary>
	public void DoNext(TM_SceneLoader vSceneLoader)
	{
		OnAPIStageResult(false, "OnFinishStageComplete", vSceneLoader);
		TM_ResMGR.a_inst.a_iCurrentStageID = m_vStageData.a_vNext.a_iID;
	}

	/// <summary>
	/// Like DoNext, but points the current stage ID at the previous stage.
	/// </summary>
	public void DoPrev(TM_SceneLoader vSceneLoader)
	{
		OnAPIStageResult(false, "OnFinishStageComplete", vSceneLoader);
		TM_ResMGR.a_inst.a_iCurrentStageID = m_vStageData.a_vPrev.a_iID;
	}

	public void ClosePopupMSG()
	{
		m_vPopupMSG = null;
	}
    
	/// <summary>
	/// Stops the countdown and routes exit by stage type. Missions ask for confirmation first, with
	/// an empty handler on the cancel button. Duel returns to town, subjugate and battlefield save
	/// their resources, and guild stages and others report an exit.
	/// </summary>
	public void OnExit()
	{
		m_bCounterFlag = false;

		switch (m_vStageData.a_eType)
		{
			case TM_StageType.mission: m_vPopupMSG = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_pause_exit"), new string[] { "text_key_ui_cancel", "text_key_ui_quit" }, new EventDelegate[][] { new EventDelegate[1], new EventDelegate[] { CreateEventDelegate(this, "MissionStageExit") } }, true); break;
			case TM_StageType.duel: ReturnTown(); break;
            case TM_StageType.subjugate:
            case TM_StageType.battlefield: SaveCheckResource(); break;
            case TM_StageType.territory:
            case TM_StageType.plunder: TerritoryOrPlunderExit(); break;
            default: NotMissionStageExit(); break;
        }
	}

	/// <summary>
	/// Saves unsaved exp and gold with a play time rounded up by one second, for example 59.4
	/// seconds sends 60. OnMissionStageExitComplete clears the save flag afterwards.
	/// </summary>
	public void SaveCheckResource(TM_SceneLoader vSceneLoader = null)
	{
		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if (vPlayUI == null || vPlayUI.a_vGamePanel == null)
            return;

		m_bDoSaveRES = true;
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_RESULT_MISSION(m_vStageData.a_iID, (int)(vPlayUI.a_vGamePanel.a_fTimer + 1), vPlayUI.a_vGamePanel.GetNotSavedExp(), vPlayUI.a_vGamePanel.GetNotSavedGold(), CreateEventDelegate(this, "OnMissionStageExitComplete", vSceneLoader)));
	}

	/// <summary>
	/// The three exit paths report with bExit set, so the server is told the stage was not cleared.
	/// </summary>
	protected virtual void TerritoryOrPlunderExit()
    {
        OnAPIStageResult(true, "OnTerritoryOrPlunderExit", null);
	}

    protected virtual void NotMissionStageExit()
    {
        OnAPIStageResult(true, "OnMissionStageExitComplete", null);
    }

    protected virtual void MissionStageExit()
	{
		OnAPIStageResult(true, "OnMissionStageExitComplete", null);
	}

	/// <summary>
	/// Callback after a guild stage exit: finishes the play state, clears the current stage ID and
	/// consecutive mode, then returns to the start scene or reopens the guild territory screen.
	/// </summary>
	public void OnTerritoryOrPlunderExit(TM_SceneLoader vSceneLoader)
	{
		TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (vUI == null)
			return;
		vUI.OnFinishSTATE(m_eResult, m_bSuccess);

		TM_ResMGR.a_inst.a_iCurrentStageID = 0;
		TM_GameMGR.a_bConsecutivelyFlag = false;

		switch (TM_UIBase.a_vCurrentUI.a_eAutoUpdate)
		{
			case TM_AutoUpdateMsgType.After_Completion_Progress:
			case TM_AutoUpdateMsgType.After_5Sec_ForcedProgress:
                {
					GotoStartUI();
                }
                break;
            case TM_AutoUpdateMsgType.General: 
            case TM_AutoUpdateMsgType.None: 
            default:
                {
					OnRetryGuildTerritory();
				}
                break;
        }
	}

	/// <summary>
	/// Callback after an exit save. It runs only when an exit loader is assigned and the play UI
	/// exists. Then it finishes the play state, sets and saves the one-time feedback flag after a
	/// success on stage 30700, clears stage and consecutive state, and navigates.
	/// </summary>
	public void OnMissionStageExitComplete(TM_SceneLoader vSceneLoader)
	{
		TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

		if (m_vExitSceneLoader != null && vUI != null)
		{
			vUI.OnFinishSTATE(m_eResult, m_bSuccess);

			if(TM_ResMGR.a_inst.a_iCurrentStageID == 30700 && TM_ResMGR.a_inst.a_iFeedbackStageClear3_7 != 1 && m_bSuccess)
			{
				TM_ResMGR.a_inst.a_iFeedbackStageClear3_7 = 1;
				TM_ResMGR.a_inst.SaveFeedbackRelation();
			}

			TM_ResMGR.a_inst.a_iCurrentStageID = 0;
			TM_GameMGR.a_bConsecutivelyFlag = false;

			switch (TM_UIBase.a_vCurrentUI.a_eAutoUpdate)
			{
				case TM_AutoUpdateMsgType.After_Completion_Progress:
				case TM_AutoUpdateMsgType.After_5Sec_ForcedProgress:
					{
						GotoStartUI();
					}
					break;
				default:
					{
						// Without a given loader it steps back through the exit loader; with one
						// it loads that loader's scene.
						if (null == vSceneLoader)
							m_vExitSceneLoader.GoBACK();
						else
							vSceneLoader.LoadScene();
					}
					break;
			}
		}
		// Cleared whether or not the navigation above ran.
		m_bDoSaveRES = false;
	}

    /// <summary>
    /// Closes every network session, clears the chat log and stops the widget before loading the
    /// start scene through the loading scene.
    /// </summary>
    private void GotoStartUI()
    {
        TM_ResMGR.a_inst.a_vNetworkCtrl.CloseAllSession();
		TM_ChattingMGR.a_inst.a_vChatLog.Clear();

		GLink.sharedInstance().stopWidget();
        TM_ResMGR.a_inst.LoadScene("ui_scene_start", "ui_scene_load");
    }

    /// <summary>
    /// Maps a few stage IDs to tutorial clear-history slots and returns whether that slot is set;
    /// any other stage ID reads slot 0.
    /// </summary>
    private bool CheckStageClearHistory()
    {
		int iReturnKey = 0;

		switch(m_vStageData.a_iID)
		{
			case 10500: iReturnKey = 0; break;
			case 10700: iReturnKey = 1; break;
			case 11200: iReturnKey = 2; break;
			case 20300: iReturnKey = 3; break;
			case 51200: iReturnKey = 4; break;
			case 31200: iReturnKey = 5; break;
			case 30500: iReturnKey = 6; break;
			case 21200: iReturnKey = 8; break;
		}

		if (TM_TutorialMGR.a_inst.a_vClearHistorys[iReturnKey])
			return true;

        return false;
    }

    /// <summary>
    /// Saves the stage result with the API that fits the stage type and names strFunc as the
    /// callback, passing vSceneLoader to it. Arena and duel types load the town directly without a
    /// callback.
    /// </summary>
    public void OnAPIStageResult(bool bExit, string strFunc, TM_SceneLoader vSceneLoader)
	{
        TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (vPlayUI == null)
			return;

		TM_GamePanelCtrl vGamePanelCtrl = vPlayUI.a_vGamePanel;
		if (vGamePanelCtrl == null)
			return;

		TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if (vCharacterDB == null)
			return;

		switch (m_vStageData.a_eType)
		{
			case TM_StageType.daily:
			case TM_StageType.kaya:
			case TM_StageType.raid:
				{
					// A daily, kaya or raid loader aimed at the stage scene is redirected to town.
					// For daily a retry flag is set as well, and the save reports success only for
					// a non-exit result below Pause.
					if (vSceneLoader != null && "ui_scene_stage" == vSceneLoader.a_strTargetScene)
					{
						vSceneLoader.a_strTargetScene = "ui_castle_town01";

						switch (m_vStageData.a_eType)
						{
							case TM_StageType.daily: TM_GameMGR.a_bRetryDayliDungeonFlag = true; break;
						}
					}

					StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_PVE_STAGE_RESULT(m_vStageData.a_iID, !bExit && m_eResult < TM_StageResult.Pause, CreateEventDelegate(this, strFunc, vSceneLoader)));
				}
				break;
			case TM_StageType.arena:
			case TM_StageType.duel:
			case TM_StageType.realtimeduel:
				{
					TM_ResMGR.a_inst.LoadScene("ui_castle_town01");
				}
				break;
			case TM_StageType.subjugate:
			case TM_StageType.battlefield:
				{
					StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_RESULT_MISSION(TM_ResMGR.a_inst.a_iCurrentStageID, (int)(vPlayUI.a_vGamePanel.a_fTimer + 1), vPlayUI.a_vGamePanel.GetNotSavedExp(), vPlayUI.a_vGamePanel.GetNotSavedGold(), CreateEventDelegate(this, strFunc, vSceneLoader)));
				}
				break;
            case TM_StageType.territory:
                {
					EventDelegate vOnCom = CreateEventDelegate(this, "OnRetryGuildTerritory");
					// Territory normally continues to the guild screen; only a loader aimed at the
					// shop scene is loaded directly after saving.
					if (vSceneLoader != null && vSceneLoader.a_strTargetScene == "ui_scene_shop")
						vOnCom = CreateEventDelegate(this, "OnTerritoryToScene", vSceneLoader);

					StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_TERRITORY_RESULT(m_vStageData.a_iID, vCharacterDB.a_lTerritoryPoint, vOnCom));
				}
                break;
            case TM_StageType.plunder:
                {
					EventDelegate vOnCom = CreateEventDelegate(this, "OnRetryGuildTerritory");
					// Plunder loads the shop or town scene directly. Going to town or passing no
					// loader marks the plunder as ended before the save.
					if (vSceneLoader != null && (vSceneLoader.a_strTargetScene == "ui_scene_shop" || vSceneLoader.a_strTargetScene == "ui_castle_town01"))
					{
						vOnCom = CreateEventDelegate(this, "OnTerritoryToScene", vSceneLoader);
						if (vSceneLoader.a_strTargetScene == "ui_castle_town01")
							ResetPlunderEnd();
                    }

					if (vSceneLoader == null) ResetPlunderEnd();

                    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_PLUNDER_RESULT((m_vMainChar.a_vTeam > 0 && m_eResult < TM_StageResult.Pause) ? true : false, vCharacterDB.a_lTerritoryPoint, vOnCom));
				}
                break;
			default: 
				{
					bool bFirstClear = false; //대표적으로 첫번째 스테이지 스테이지 클리어 타이틀 이미지 보여줘야 하므로, 판단 갑시다.
					if(m_vStageData.a_iID == 10500 && TM_TutorialData.a_dicTutorial.ContainsKey(TM_TutorialTYPE.StageClear1_5))
						bFirstClear = TM_TutorialMGR.a_inst.a_vFirstClear1_5;

					CheckStageClearHistory();

					// Normal stages send the subjugate flag and the clear flag, which is true for
					// any non-exit result below Count. They also send the stage ID, a count of 1
					// and the play time plus one second, then gold and exp totals summed from the
					// stage, reward, boost and event parts, and the first-clear flag.
					StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_RESULT(
						m_vStageData.a_eType == TM_StageType.subjugate ? true : false,
						!bExit && m_eResult < TM_StageResult.Count,
						m_vStageData.a_iID,
						1,
						(int)(vGamePanelCtrl.a_fTimer + 1),
						vCharacterDB.a_lStageGold + vCharacterDB.a_lRewardGold + vCharacterDB.a_lBoostGold + vCharacterDB.a_lEventGold,
						vCharacterDB.a_lStageEXP + vCharacterDB.a_lRewardEXP + vCharacterDB.a_lBoostEXP + vCharacterDB.a_lEventEXP,
						bFirstClear,
						CreateEventDelegate(this, strFunc, vSceneLoader)));
				}
				break;
		}
	}

	/// <summary>
	/// Copies the stage's scene path, chart path and start position and rotation into the loader so
	/// it reloads this stage.
	/// </summary>
	public void ResetSceneLoader(TM_SceneLoader vSceneLoader)
	{
		vSceneLoader.a_strTargetScene = m_vStageData.a_strScenePath;
		vSceneLoader.a_strChartData = m_vStageData.a_strChartPath;
		vSceneLoader.a_vStartPOS = m_vStageData.a_vStartPOS;
		vSceneLoader.a_vStartDIR = m_vStageData.a_vStartROT;
	}

	public void PopupDeviceSetup()
	{
		if (TM_UIBase.a_vCurrentUI != null)
		{
			TM_UIBase.a_vCurrentUI.OptionSettingOpen(TM_UseOption.GeneralSettinge, TM_UseOption.AllUse);
		}
	}

	/// <summary>
	/// Unlocks the main character's cutscene lock, then runs the assigned cutscene controller if
	/// there is one.
	/// </summary>
	public void Resume()
	{
        TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if (vUI != null)
            vUI.UnlockMainCharCutscene();

		if (null == m_vCutsceneCtrl)
			return;
		
		m_vCutsceneCtrl.Execute();
	}

	public void CloseReslutWindow()
	{
		TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (vUI == null)
			return;

		vUI.RemoveResultWindow();
	}

	public void DisableResourceLabel(bool bActive)
	{
		GetLabels(eLabelGroups.gold).gameObject.SetActive(bActive);
		GetLabels(eLabelGroups.gold_title).gameObject.SetActive(bActive);
		GetLabels(eLabelGroups.exp).gameObject.SetActive(bActive);
		GetLabels(eLabelGroups.exp_title).gameObject.SetActive(bActive);
	}

	/// <summary>
	/// Writes the given gold and exp, appending the character's boost amounts when they are
	/// positive. It also shows the merit line with the guild mission method value.
	/// </summary>
	public void UpdateGoldExpEffect(long lGold, long lExp)
	{
		if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB() == null)
			return;

		if (GetLabels(eLabelGroups.gold) != null)
		{
			if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_lBoostGold > 0)
				ResetFormatKEY(GetLabels(eLabelGroups.gold), "text_key_ui_format_wealth_added", lGold, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_lBoostGold);
			else
				ResetWealth(GetLabels(eLabelGroups.gold), lGold);
		}

		if (GetLabels(eLabelGroups.exp) != null)
		{
			if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_lBoostEXP > 0)
				ResetFormatKEY(GetLabels(eLabelGroups.exp), "text_key_ui_format_wealth_added", lExp, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_lBoostEXP);
			else
				ResetWealth(GetLabels(eLabelGroups.exp), lExp);
		}
        
		if (GetLabels(eLabelGroups.merit_title) != null && GetLabels(eLabelGroups.merit) != null)
        {
            GetLabels(eLabelGroups.merit_title).gameObject.SetActive(true);
            ResetFormatKEY(GetLabels(eLabelGroups.merit), "text_key_ui_format_wealth", TM_GuildChartDataMgr.m_dicExpMethodDATA[TM_GuildMethodType.mission]);
        }
	}

	/// <summary>
	/// Counts down the consecutive-exploration wait and shows whole seconds left. The widget is
	/// hidden for results past Pause. When the count drops below zero, the timer is reset, the
	/// label is disabled and the stage finishes through the exit loader.
	/// </summary>
	public void ConsecutivelyExplore()
	{
        if (m_eResult > TM_StageResult.Pause)
        {
            m_vConsecutivelyTimeLabel.gameObject.SetActive(false);
            m_vConsecutivelyObject.SetActive(false);
            return;
        }

        m_fConsecutivelyTime -= Time.deltaTime;
        ResetFormatKEY(m_vConsecutivelyTimeLabel, "text_key_seconds", (int)m_fConsecutivelyTime);

        if (!m_vConsecutivelyTimeLabel.gameObject.activeSelf)
			m_vConsecutivelyTimeLabel.gameObject.SetActive(true);

        if (!m_vConsecutivelyObject.activeSelf)
            m_vConsecutivelyObject.SetActive(true);

        if (m_fConsecutivelyTime < 0)
        {
            m_fConsecutivelyTime = TM_FormulaData.GetConsecutivelyExplorationWaittingTime();
            m_vConsecutivelyTimeLabel.enabled = false;

            if (m_vExitSceneLoader != null)
                OnFinishStage(m_vExitSceneLoader);
        }
	}

	/// <summary>
	/// Restores the full wait time and turns consecutive mode off, so Update hides the countdown
	/// widget from the next frame.
	/// </summary>
	public void CancelConsecutivelyExplore()
	{
		m_fConsecutivelyTime = TM_FormulaData.GetConsecutivelyExplorationWaittingTime();
		TM_GameMGR.a_bConsecutivelyFlag = false;
	}

    /// <summary>
    /// The OK button runs CancelConsecutivelyExplore; the cancel slot holds a single null delegate.
    /// </summary>
    public void AskCancelConsecutivelyExplore()
	{
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, 
            Localization.Get("text_key_ui_ask_cancel_consecutively"), 
			new string[] { "text_key_ui_ok", "text_key_ui_cancel" },
			new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "CancelConsecutivelyExplore") }, new EventDelegate[1] },
            true);
	}

	/// <summary>
	/// The accessors below return null when the array is unassigned or the enum value is past its
	/// end, instead of throwing.
	/// </summary>
	protected virtual GameObject GetSuccessUI(eSuccessGroups eUI)
	{
		return m_vSuccessGroups != null && (int)eUI < m_vSuccessGroups.Length ? m_vSuccessGroups[(int)eUI] : null;
	}

	protected virtual GameObject GetDeathUI(eDeathGroups eUI)
	{
		return m_vDeathGroups != null && (int)eUI < m_vDeathGroups.Length ? m_vDeathGroups[(int)eUI] : null;
	}

	protected virtual GameObject GetFailUI(eFailGroups eUI)
	{
		return m_vFailGroups != null && (int)eUI < m_vFailGroups.Length ? m_vFailGroups[(int)eUI] : null;
	}

	protected virtual GameObject GetPauseUI(ePauseGroups eUI)
	{
		return m_vPauseGroups != null && (int)eUI < m_vPauseGroups.Length ? m_vPauseGroups[(int)eUI] : null;
	}

	protected virtual UILabel GetLabels(eLabelGroups eLabel)
	{
		return m_vLabels != null && (int)eLabel < m_vLabels.Length ? m_vLabels[(int)eLabel] : null;
	}

	protected virtual GameObject GetArenaUI(eArenaGroups eUI)
    {
		return m_vArenaGroups != null && (int)eUI < m_vArenaGroups.Length ? m_vArenaGroups[(int)eUI] : null;
	}

    protected virtual GameObject GetArenaInActiveUI(eArenaInActiveGroup eUI)
    {
		return m_vArenaInActiveGroups != null && (int)eUI < m_vArenaInActiveGroups.Length ? m_vArenaInActiveGroups[(int)eUI] : null;
    }

	/// <summary>
	/// The three success grades use their inspector colours; any other result, including Pause and
	/// Failed, uses a fixed orange-yellow colour.
	/// </summary>
	protected virtual Color GetResultColor(TM_StageResult eResult)
	{
		switch (eResult)
		{
			case TM_StageResult.Perfect: return m_vResultPerfectColors;
			case TM_StageResult.Good: return m_vResultGoodColors;
			case TM_StageResult.NotBad: return m_vResultNotbadColors;
			default: return new Color32(255, 204, 102, 255);
		}
	}

	/// <summary>
	/// Success grades play the rank tween whose array index equals the result's integer value, so
	/// Perfect, Good and NotBad must convert to 0, 1 and 2. Failed and Pause play the shared fixed
	/// tween.
	/// </summary>
	private void PlayTween(TM_StageResult eRealResult)
	{
		if (m_vRankPerTweenPlayer == null || m_vRankPerTweenPlayer.Length != 3)
			return;

		switch (eRealResult)
		{
			case TM_StageResult.Perfect:
			case TM_StageResult.Good:
			case TM_StageResult.NotBad: m_vRankPerTweenPlayer[(int)eRealResult].Play(true); break;
			case TM_StageResult.Failed:
			case TM_StageResult.Pause: m_vFixedTweenPlayer.Play(true); break;
		}
	}

	/// <summary>
	/// The index controller's value selects which label gets the finish colour: 0 gold, 1 exp, 2
	/// merit.
	/// </summary>
	public void UpdateExpGoldLabelColor(TM_IndexCtrl vCtrl)
	{
		if (vCtrl == null)
			return;

		switch(vCtrl.a_iIndex)
		{
            case 0: GetLabels(eLabelGroups.gold).color = m_vGoldExpLabelFinishColor; break;
            case 1: GetLabels(eLabelGroups.exp).color = m_vGoldExpLabelFinishColor; break;
            case 2: GetLabels(eLabelGroups.merit).color = m_vGoldExpLabelFinishColor; break;
		}
	}

	public void ShowWaiting()
	{
		m_vArenaMatchWait.SetActive(true);
	}

	public void DestroyWaitUI()
    {
		m_vArenaMatchWait.SetActive(false);
    }

    /// <summary>
    /// Strips the success layout down for play without a connection. It hides retry, grade badges,
    /// the magnification line and free revival, then applies the Pause colour and fixed tween.
    /// </summary>
    public void UnconnectState()
	{
		if (GetSuccessUI(eSuccessGroups.btt_retry_stage) != null)
			GetSuccessUI(eSuccessGroups.btt_retry_stage).SetActive(false);

		if (GetSuccessUI(eSuccessGroups.perfect) != null)
			GetSuccessUI(eSuccessGroups.perfect).SetActive(false);

		if (GetSuccessUI(eSuccessGroups.good) != null)
			GetSuccessUI(eSuccessGroups.good).SetActive(false);

		if (GetSuccessUI(eSuccessGroups.notbad) != null)
			GetSuccessUI(eSuccessGroups.notbad).SetActive(false);
		
		if (GetSuccessUI(eSuccessGroups.magnification) != null)
			GetSuccessUI(eSuccessGroups.magnification).SetActive(false);

		if (GetDeathUI(eDeathGroups.btt_free_rivival) != null)
			GetDeathUI(eDeathGroups.btt_free_rivival).SetActive(false);

		ResetResultLineColor(GetResultColor(TM_StageResult.Pause));
		PlayTween(TM_StageResult.Pause);
	}

    public void ResetEvent(TM_StageType eType)
    {
        if (m_vHottimeCtrl)
            m_vHottimeCtrl.ResetEvent(eType, false);
    }

	public void CancelArenaMatch()
	{
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_1VS1ARENA_CANCEL());
	}

	public void ShowGuideCtrl(bool bPause)
    {
		if (m_vResultGuideCtrl == null || m_vStageData == null)
            return;

		m_vResultGuideCtrl.gameObject.SetActive(true);
		m_vResultGuideCtrl.ResetITEM(this, m_vStageData, bPause);
	}

	/// <summary>
	/// Pause hides the menu. Subjugate, battlefield and both duel types also hide it, and other
	/// stage types fill it for their type.
	/// </summary>
	public void ShowResultMenuCtrl(bool bPause)
	{
		if (m_vResultMenuCtrl == null || m_vStageData == null)
			return;

		if (bPause)
		{
			m_vResultMenuCtrl.gameObject.SetActive(false);
			return;
		}

		switch (m_vStageData.a_eType)
		{
			case TM_StageType.subjugate:
			case TM_StageType.battlefield:
			case TM_StageType.duel:
			case TM_StageType.realtimeduel: m_vResultMenuCtrl.gameObject.SetActive(false); break;
			default: m_vResultMenuCtrl.ResetITEM(m_vStageData.a_eType); break;
		}
	}

	/// <summary>
	/// Shows the cost of retrying: missions show their adventure point cost and daily shows one
	/// daily key, each with its resource icon. Other stage types, or a false argument, leave the
	/// widgets unchanged.
	/// </summary>
	public void ShowRetryNeedItem(bool bClear)
    {
		if (bClear == false || m_vRetryItemSprite == null || GetLabels(eLabelGroups.retry_item) == null)
            return;

        TM_ResourceType eType = TM_ResourceType.count;

        switch (m_vStageData.a_eType)
        {
            case TM_StageType.mission:
                eType = TM_ResourceType.adv_point;
                ResetFormatKEY(GetLabels(eLabelGroups.retry_item), "text_key_ui_format_val", m_vStageData.a_lUseAdventurePoint);
                break;
            case TM_StageType.daily:
                eType = TM_ResourceType.daily_key;
                ResetFormatKEY(GetLabels(eLabelGroups.retry_item), "text_key_ui_format_val", 1);
                break;
        }

        if (eType == TM_ResourceType.count)
            return;

        TM_ResourceData vData = TM_ResourceData.GetData(eType);
        if (vData != null)
            m_vRetryItemSprite.spriteName = vData.a_strIconKey;
    }

    /// <summary>
    /// Creates the territory config on first use so the plunder-end flag can always be set.
    /// </summary>
    protected void ResetPlunderEnd()
    {
        if (TM_AccountMGR.a_inst.a_vTerritoryConfig == null)
            TM_AccountMGR.a_inst.a_vTerritoryConfig = new TM_TerritoryConfig();

        TM_AccountMGR.a_inst.a_vTerritoryConfig.a_bPlunderEndCheck = true;
    }

    public GameObject a_vPopupMSG
    {
        set { m_vPopupMSG = value; }
        get { return m_vPopupMSG; }
    }

    public bool a_bDieUI
    {
        get { return m_bDieUI; }
        set { m_bDieUI = value; }
    }

    public bool a_bDoSaveRES
    {
        get { return m_bDoSaveRES; }
        set { m_bDoSaveRES = value; }
    }

    /// <summary>
    /// Write-only, so other code can start or stop the death countdown in Update.
    /// </summary>
    public bool a_bCounterFlag
    {
        set { m_bCounterFlag = value; }
    }
}
