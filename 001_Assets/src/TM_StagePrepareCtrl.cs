/*
 * Drives the stage preparation window. Enable stores the selected character and stage data and
 * switches the top menu style, then either shows the window and rebuilds it or releases the
 * consumable and boost selections and hides it. The rebuild in ResetPrepareWindow runs a fixed
 * sequence of resets: labels, rank marks, reward preview, suppression, boost and explore buttons,
 * mission, image, hot-time event and the start lock, most of them reading the shared m_vCHAR and
 * m_vStageDB fields. Child controllers are reached through bounds-checked accessors indexed by the
 * nested enums. Prev/next navigation writes the new stage ID to the resource manager and hands
 * control back to the stage UI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 스테이지 준비 Ctrl
/// </summary>
[AddComponentMenu("TMComponent/StagePrepare Ctrl")]
public class TM_StagePrepareCtrl : TM_Component
{
	/// <summary>
	/// 랭크별 평가 마크
	/// </summary>
	protected enum E_RankLevel
	{
		/// <summary>
		/// Values double as indices into m_vClearRankingMark and are cast to TM_StageResult in
		/// ResetRanking, so their numeric order matters.
		/// </summary>
		Perfect,
		Good,
		NotBad,

		/// <summary>
		/// Sentinel used as the loop bound when iterating marks; not a real rank.
		/// </summary>
		count
	}

	protected enum E_StageCtrlButton
	{
		/// <summary>
		/// Index 0 and 1 into m_vStageCtrlButton.
		/// </summary>
		StagePrev_Button,
		StageNext_Button,

		count
	}

	protected enum E_PrepareWIndowFormatLabels
	{
		/// <summary>
		/// Each value is the index of its label in m_vPrepareWindowLabels; reordering the enum
		/// without reordering the inspector array shifts every label.
		/// </summary>
		ClearCondition,
		Maximum_Gold,
		Maximum_Exp,
		Recommend_AP,
		Recommend_DP,
		Recommend_HP,
		Revival_limit,
		PerfectClearCondition,
		GoodClearCondition,
		Mission_contents,
		Mission_reward_gold,
		Continuing,
		Explore,
		Suppression_count,
		ConsumMessage,
		Recommend_Rating,
		Recommend_Rating_Title,
		My_Rating,

		/// <summary>
		/// Sentinel; labels beyond the assigned array length come back null from
		/// GetPrepareWindowFormatLabel.
		/// </summary>
		count
	}

	public enum E_ConsumItems
	{
		/// <summary>
		/// Public because GetConsumItem is public; values index m_vConsumItems.
		/// </summary>
		HP,
		AP,
		DP,

		count
	}

	public enum E_BoostItem
	{
		/// <summary>
		/// Order must match m_vBoostItems, since SetBoostItem addresses the array directly as 0
		/// Gold, 1 Exp, 2 Item.
		/// </summary>
		Gold,
		Exp,
		Item,

		count
	}

	protected enum E_SuppresionButtons
	{
		/// <summary>
		/// Values index m_vSuppressionButtons.
		/// </summary>
		UseTicket_One,
		UseTicket_Many,

		count
	}

	/// <summary>
	/// 평가 비교시의 색상 인덱스
	/// </summary>
	protected enum E_RatingCompareColor
	{
		/// <summary>
		/// Indexes m_vRatingCompareColors, so that array needs at least as many colors as the
		/// highest value used (Hard = 1).
		/// </summary>
		Fit,
		Hard,
		easy
	}

	/// <summary>
	/// 추천 항목
	/// </summary>
	protected enum E_RecommendedTYPE
	{
		/// <summary>
		/// Indexes m_vWarningTweens through WarningTweenPLAY, so that array needs at least four
		/// tweens (HP = 3).
		/// </summary>
		Rating,
		AP,
		DP,
		HP
	}

	/// <summary>
	/// Set by Enable and read by nearly every reset; Enable must run before any of them.
	/// </summary>
	protected TM_CharacterDB	m_vCHAR;
	protected TM_StageDB		m_vStageDB;

	[SerializeField]
	protected GameObject						m_vPopupUI					= null;	/// <summary>팝업UI</summary>
	[SerializeField]
	protected TM_TopMenuCtrl					m_vTopMenuCtrl				= null;	/// <summary>상단 메뉴</summary>
	[SerializeField]
	protected UILocalize						m_vStageName				= null;	/// <summary>스테이지 이름 라벨</summary>
	[SerializeField]
	protected GameObject[]						m_vStageCtrlButton			= null;	/// <summary>스테이지 이동 버튼</summary>
	[SerializeField]
	protected TM_SuppressResultCtrl				m_vSuppressResult			= null;	/// <summary>토벌 결과 표시 컨트롤러</summary>
	[SerializeField]
	protected UILabel[]							m_vPrepareWindowLabels		= null;	/// <summary>준비 창 라벨</summary>
	[SerializeField]
	protected GameObject[]						m_vClearRankingMark			= null;	/// <summary>랭크별 평가마크</summary>
	[SerializeField]
	protected TM_ConsumItemCtrl[]				m_vConsumItems				= null;	/// <summary>소비 아이템 컨트롤러</summary>
	[SerializeField]
	protected UIScrollView						m_vObtainScrollView			= null;	/// <summary>아이템 스크롤 뷰</summary>
	[SerializeField]
	protected UIGrid							m_vObtainListGrid			= null;	/// <summary>드랍 아이템 List Grid</summary>
	[SerializeField]
	protected TM_BoostCtrl[]					m_vBoostItems				= null;	/// <summary>부스터 컨트롤</summary>
	[SerializeField]
	protected TweenScale						m_vStageChangeEffect		= null;	/// <summary>스테이지 변경 연출</summary>
	[SerializeField]
	protected TM_SuppressionCtrl[]				m_vSuppressionButtons		= null;	/// <summary>토벌 버튼들</summary>
	[SerializeField]
	protected TM_ExploreButtonCtrl[]			m_vExploreButtons			= null;	/// <summary>탐색시작 버튼들</summary>
	[SerializeField]
	protected TM_MissionCtrl					m_vExploreMission			= null;	/// <summary>탐색 미션</summary>
	[SerializeField]
	protected UISprite							m_vStageImage				= null;	/// <summary>스테이지 이미지</summary>
	[SerializeField]
	protected Color[]							m_vRatingCompareColors		= null;	/// <summary>평가 비교시의 색상</summary>
	[SerializeField]
	protected TweenAlpha[]						m_vWarningTweens			= null;	/// <summary>필요 자원 부족시 표시되는 경고 트윈</summary>
	[SerializeField]
	protected TM_HottimeCtrl					m_vHottimeCtrl				= null;	/// <summary>핫타임 ctrl</summary>
	/// <summary>
	/// All shown together when the stage is locked by CheckNextStage, all hidden otherwise.
	/// </summary>
	[SerializeField]
	protected GameObject[]						m_vStageStartLock			= null;	/// <summary>시작 잠금</summary>

	[SerializeField]
	protected UISprite							m_vRewardSprite				= null;
	[SerializeField]
	protected UILabel							m_vRewardGrade				= null;

	[SerializeField]
	protected UILocalize						m_vExplainLabel				= null;	/// <summary>NPC Text 라벨</summary>
	[SerializeField]
	protected GameObject[]						m_vNPCSprite				= null;
	/// <summary>
	/// Names compared with the stage's NPC sprite name; the matching index decides which
	/// m_vNPCSprite object is shown.
	/// </summary>
	protected string[]                          m_strNPCSprite = new string[11]
	{
		"npc_001", "npc_002", "npc_003", "npc_004", "npc_005", "npc_portrait_01", "npc_portrait_02", 
		"npc_portrait_03", "npc_portrait_04", "npc_portrait_05", "npc_portrait_06"
	};

	[SerializeField]
	protected GameObject						m_vLinkPopup				= null;
	/// <summary>
	/// Shown when any of the character's AP, DP or HP is at or below the stage's recommended value.
	/// </summary>
	[SerializeField]
	protected GameObject						m_vLinkbutton				= null;
	[SerializeField]
	protected UILocalize						m_vLinkExplain				= null;

	/// <summary>
	/// Objects removed through the current UI's DestroyUI on each obtain-list reset.
	/// </summary>
	protected List<GameObject>		m_vObtainList = new List<GameObject>();

	//=========================================================================
	// 함수
	//=========================================================================

	/// <summary>
	/// 활성화 / 비활성화
	/// </summary>
	/// <param name="vCHAR">캐릭터</param>
	/// <param name="vStageDB">선택된 스테이지 DB</param>
	public void Enable(bool bEnable, TM_CharacterDB vCHAR, TM_StageDB vStageDB)
	{
		// Returns before the stage data is stored, so nothing changes when this check passes.
		if (this.gameObject == null)
		{
			return;
		}

		// Stored before branching so that both ReleasePrepareSetting and the reset path see the
		// new character and stage.
		m_vStageDB	= vStageDB;
		m_vCHAR		= vCHAR;

		if (bEnable == true)
		{
			m_vTopMenuCtrl.a_eMenuType = TM_MenuStyle.StagePrepare;
			m_vTopMenuCtrl.ResetMenuStyle();

			// Activation must come before ResetPrepareWindow, because DoStageChangeEffectPlay
			// returns early while the object is inactive.
			this.gameObject.SetActive(true);
			ResetPrepareWindow();
		}
		else
		{
			// Selections are released before the window hides, while the child controllers are
			// still reachable.
			ReleasePrepareSetting();

			m_vTopMenuCtrl.a_eMenuType = TM_MenuStyle.StageSelect;
			m_vTopMenuCtrl.ResetMenuStyle();

			this.gameObject.SetActive(false);
		}
	}

	public void ReleasePrepareSetting()
	{
		// Walks HP, AP, DP and calls Release on each assigned controller; unassigned or
		// out-of-range slots come back null and are skipped.
		for (TM_StagePrepareCtrl.E_ConsumItems eTYPE = TM_StagePrepareCtrl.E_ConsumItems.HP;
			eTYPE < TM_StagePrepareCtrl.E_ConsumItems.count; ++eTYPE)
		{
			TM_ConsumItemCtrl vItemCtrl = GetConsumItem(eTYPE);
			if (vItemCtrl == null)
			{
				continue;
			}

			vItemCtrl.Release();
		}

		// Same release for the Gold, Exp and Item boost controllers.
		for (TM_StagePrepareCtrl.E_BoostItem eTYPE = TM_StagePrepareCtrl.E_BoostItem.Gold;
			eTYPE < TM_StagePrepareCtrl.E_BoostItem.count; ++eTYPE)
		{
			TM_BoostCtrl vItemCtrl = GetBoostItem(eTYPE);
			if (vItemCtrl == null)
			{
				continue;
			}

			vItemCtrl.Release();
		}
	}

	/// <summary>
	/// 준비창 리셋
	/// </summary>
	private void ResetPrepareWindow()
	{
		// ResetLabels also runs ResetMaximumInfo, which refreshes the boost buttons, so
		// ResetBoostItem below runs a second time during a full reset.
		ResetLabels();
		ResetRanking();
		ResetConsumItems();
		ResetObtainList();
		ResetSuppressionCondition();
		ResetBoostItem();
		ResetExploreButton();
		DoStageChangeEffectPlay();
		ResetExploreMission();
		ResetStageImage();
		ResetEvent();
		// Last step, so the start lock reflects the stage result already stored in m_vStageDB.
		CheckNextStage();
	}

	/// <summary>
	/// 라벨들 리셋
	/// </summary>
	public void ResetLabels()
	{
		// Fills the maximum gold/exp labels first, using the current boost selections.
		ResetMaximumInfo();

		ResetLocalizeKEY(m_vStageName, m_vStageDB.a_vStageData.a_strNameKey);

		TimeSpan vTimeLimit;
		// Index 0 is the Perfect time limit and index 1 the Good limit, both in seconds; 150
		// seconds becomes 2 minutes 30 seconds for the format.
		vTimeLimit = TimeSpan.FromSeconds(m_vStageDB.a_vStageData.a_vTimeLimit[0]);
		ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.PerfectClearCondition), "text_key_ui_format_clear_condition",
					vTimeLimit.Minutes, vTimeLimit.Seconds);

		vTimeLimit = TimeSpan.FromSeconds(m_vStageDB.a_vStageData.a_vTimeLimit[1]);
		ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.GoodClearCondition), "text_key_ui_format_clear_condition",
					vTimeLimit.Minutes, vTimeLimit.Seconds);

		// 추천 패키지/랭크 표기 부분
		WarningTweensSTOP();

		// The character's average rating name and its grade color, formatted together with the
		// rating level.
		string sMyRating	= Localization.Get(m_vCHAR.a_vAverageRating.a_strRatingKEY);
		string sRatingColor = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)m_vCHAR.a_vAverageRating.a_iRatingCode);

		ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.My_Rating),
			"text_key_format_rating_level_incolor", sRatingColor, sMyRating, m_vCHAR.a_vAverageRating.a_iRatingLevel);
		
		// Recommendations come from the core-level chart entry for this stage; if it is missing,
		// the recommended labels, their colors and warnings are left as they were.
		TM_CoreLevelData vCoreLevelData = TM_CoreLevelData.GetCoreLevelData(m_vStageDB.a_vStageData.a_iCoreLevel);
		if (vCoreLevelData != null)
		{
			string sRecommendPackage	= Localization.Get(vCoreLevelData.a_strRatingKEY);
			string sRecommendColor		= TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)vCoreLevelData.a_iRatingCode);

			ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Recommend_Rating),
				"text_key_format_rating_level_incolor", sRecommendColor, sRecommendPackage, vCoreLevelData.a_iRatingLevel);

			ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Recommend_AP),
							"text_key_ui_format_wealth", vCoreLevelData.a_lSearchAP);
			ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Recommend_DP),
							"text_key_ui_format_wealth", vCoreLevelData.a_lSearchDP);
			ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Recommend_HP),
							"text_key_ui_format_wealth", vCoreLevelData.a_lSearchHP);

			// Rating warning when the character's grade code is lower than recommended, or the
			// codes are equal and the level is lower. Example: code 2 vs 3 warns; code 3 vs 3 with
			// level 1 vs 2 warns; code 4 vs 3 does not.
			if (m_vCHAR.a_vAverageRating.a_iRatingCode < vCoreLevelData.a_iRatingCode)
			{
				WarningTweenPLAY(E_RecommendedTYPE.Rating);
			}
			else if ((m_vCHAR.a_vAverageRating.a_iRatingCode <= vCoreLevelData.a_iRatingCode) &&
					  (m_vCHAR.a_vAverageRating.a_iRatingLevel < vCoreLevelData.a_iRatingLevel))
			{
				WarningTweenPLAY(E_RecommendedTYPE.Rating);
			}

			// Each stat strictly below its recommended value turns the label Hard-colored and
			// starts its blinking warning; equal or higher is Fit.
			if (m_vCHAR.GetSTAT(TM_StatType.AP) < vCoreLevelData.a_lSearchAP)
			{
				GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Recommend_AP).color = m_vRatingCompareColors[(int)E_RatingCompareColor.Hard];
				WarningTweenPLAY(E_RecommendedTYPE.AP);
			}
			else
			{
				GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Recommend_AP).color = m_vRatingCompareColors[(int)E_RatingCompareColor.Fit];
			}

			if (m_vCHAR.GetSTAT(TM_StatType.DP) < vCoreLevelData.a_lSearchDP)
			{
				GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Recommend_DP).color = m_vRatingCompareColors[(int)E_RatingCompareColor.Hard];
				WarningTweenPLAY(E_RecommendedTYPE.DP);
			}
			else
			{
				GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Recommend_DP).color = m_vRatingCompareColors[(int)E_RatingCompareColor.Fit];
			}

			if (m_vCHAR.GetSTAT(TM_StatType.HP) < vCoreLevelData.a_lSearchHP)
			{
				GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Recommend_HP).color = m_vRatingCompareColors[(int)E_RatingCompareColor.Hard];
				WarningTweenPLAY(E_RecommendedTYPE.HP);
			}
			else
			{
				GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Recommend_HP).color = m_vRatingCompareColors[(int)E_RatingCompareColor.Fit];
			}
		}

		// Mission text gets the character's chapter ID and a fixed 0; the reward gold label is
		// always formatted with 0.
		ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Mission_contents),
			"text_key_ui_explore_mission_content", m_vCHAR.a_iChapterID, 0);

		ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Mission_reward_gold),
					"text_key_ui_format_val_gold", 0);

		ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Continuing),
					"text_key_ui_continue_stage");

		ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Explore),
					"text_key_ui_start_stage");

		// 계정에 있는 토벌 소탕권 수를 계속 확인하도록.
		if (GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Suppression_count) != null)
		{
			// Re-read from the account on every label reset, so the count shown reflects tickets
			// spent since the last refresh.
			GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Suppression_count).text =
				"x " + TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iBoostSUPPRESSIONPoint.ToString();
		}
	}

	private void WarningTweensSTOP()
	{
		// Switches each warning to a single run and plays it backwards, fading out any warning
		// left blinking from the previous stage.
		for (int i = 0; i < m_vWarningTweens.Length; i++)
		{
			m_vWarningTweens[i].style = UITweener.Style.Once;
			m_vWarningTweens[i].PlayReverse();
		}
	}

	private void WarningTweenPLAY(E_RecommendedTYPE eTYPE)
	{
		// Enabled explicitly because a tween that finished its reverse run may be disabled.
		m_vWarningTweens[(int)eTYPE].enabled = true;

		// PingPong keeps the warning blinking until WarningTweensSTOP runs.
		m_vWarningTweens[(int)eTYPE].style = UITweener.Style.PingPong;
		m_vWarningTweens[(int)eTYPE].PlayForward();
	}

	/// <summary>
	/// 예상 최대 보상 갱신
	/// </summary>
	public void ResetMaximumInfo()
	{
		float fGoldBoost = 0.0f;
		float fExpBoost = 0.0f;

		// GetBoostItem is dereferenced directly here, so the boost array must hold the Gold and
		// Exp controllers.
		if (GetBoostItem(E_BoostItem.Gold).a_isUse == true)
		{
			TM_BoostData vData = TM_GlobalChartMGR.a_inst.GetData<TM_BoostData>(TM_ChartType.Boost, 1);
			if (vData != null)
			{
				// Bonus is the chart rate times half the stage's gold value. Example: rate 0.5 and
				// gold 1000 give 0.5 * 500 = 250, so 1250 is shown.
				fGoldBoost = vData.a_fRate * (m_vStageDB.a_vStageData.a_lGoldinfo / 2);
			}
		}

		if (GetBoostItem(E_BoostItem.Exp).a_isUse == true)
		{
			TM_BoostData vData = TM_GlobalChartMGR.a_inst.GetData<TM_BoostData>(TM_ChartType.Boost, 2);
			if (vData != null)
			{
				// Same calculation for experience using boost chart entry 2.
				fExpBoost = vData.a_fRate * (m_vStageDB.a_vStageData.a_lEXPinfo /2);
			}
		}

		ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Maximum_Gold),
						"text_key_ui_format_wealth", m_vStageDB.a_vStageData.a_lGoldinfo + fGoldBoost);
		ResetFormatKEY(GetPrepareWindowFormatLabel(E_PrepareWIndowFormatLabels.Maximum_Exp),
						"text_key_ui_format_wealth", m_vStageDB.a_vStageData.a_lEXPinfo + fExpBoost);

		// Lets the boost buttons redraw after the totals change; boost controllers can call this
		// method again when toggled.
		ResetBoostItem();
	}

	/// <summary>
	/// 랭킹 마크 갱신
	/// </summary>
	private void ResetRanking()
	{
		for (TM_StagePrepareCtrl.E_RankLevel eTYPE = TM_StagePrepareCtrl.E_RankLevel.Perfect;
			eTYPE < TM_StagePrepareCtrl.E_RankLevel.count; ++eTYPE)
		{
			GameObject vTemp = GetRankingMark(eTYPE);
			if (vTemp != null)
			{
				// Every mark is hidden first so marks from the previously shown stage do not
				// linger.
				vTemp.SetActive(false);
			}

			// The mark at index i is shown when the stored result's numeric value is at most i,
			// with the index cast to TM_StageResult for the comparison.
			if ((vTemp != null) && (m_vStageDB.a_eResult <= (TM_StageResult)(eTYPE)))
			{
				vTemp.SetActive(true);
			}
		}
	}

	/// <summary>
	/// 소비 아이템 갱신
	/// </summary>
	private void ResetConsumItems()
	{
		for (TM_StagePrepareCtrl.E_ConsumItems eTYPE = TM_StagePrepareCtrl.E_ConsumItems.HP; 
			eTYPE < TM_StagePrepareCtrl.E_ConsumItems.count; ++eTYPE)
		{
			TM_ConsumItemCtrl vItemCtrl = GetConsumItem(eTYPE);
			if (vItemCtrl != null)
			{
				// Each consumable controller receives this window so it can work with the prepare
				// controller.
				vItemCtrl.ResetConsum(this);
			}
		}
	}

	/// <summary>
	/// 획득 가능 아이템 슬롯 갱신
	/// </summary>
	private void ResetObtainList()
	{
		// Without a current UI there is nothing to destroy the old slots through, so the whole
		// refresh is skipped.
		if ((m_vObtainListGrid == null) || 
			(m_vCHAR == null) || 
			(m_vStageDB == null) || 
			(TM_UIBase.a_vCurrentUI == null))
		{
			return;
		}

		// Previous slots are destroyed before the scroll view is reset to its start position.
		foreach (var iter in m_vObtainList)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(iter);
		}

		m_vObtainScrollView.ResetPosition();
		m_vObtainScrollView.enabled = true;

		// When the stage has no drop data, the reward icon, grade range, NPC and link button are
		// left from the last stage.
		if ((m_vStageDB == null) ||
			(m_vStageDB.a_vStageData == null) ||
			(m_vStageDB.a_vStageData.a_vDropGroup == null) ||
			(m_vStageDB.a_vStageData.a_vDropGroup.a_vItemExtData == null))
			return;

		m_vObtainList.Clear();

		// Only the first entry of the drop group decides the reward icon.
		TM_ItemBase vItem = TM_ItemBase.CreateItem<TM_ItemBase>(m_vStageDB.a_vStageData.a_vDropGroup.a_vItemExtData[0].a_vItemData);
		if (vItem == null)
			return;

		// Parts not listed here leave the sprite name unchanged from its previous value.
		switch (vItem.a_vItemData.a_eEquipPartID)
		{
		case TM_EquipPart.weapon:
				m_vRewardSprite.spriteName = "achieve_weapon";
			break;
		case TM_EquipPart.armor:
		case TM_EquipPart.helmet:
		case TM_EquipPart.cape:
		case TM_EquipPart.shoes:
				m_vRewardSprite.spriteName = "achieve_armor";
			break;
		case TM_EquipPart.shoulder:
		case TM_EquipPart.gauntlet:
				m_vRewardSprite.spriteName = "achieve_sub_armor";
			break;
		case TM_EquipPart.amulet:
		case TM_EquipPart.earring:
		case TM_EquipPart.ring:
				m_vRewardSprite.spriteName = "achieve_accessory";
			break;
		}
		// Resizes the sprite to the newly chosen icon's native size.
		m_vRewardSprite.MakePixelPerfect();		

		
		// Builds NGUI color-tagged text: the grade's hex color in brackets, the rarity name, then
		// [-] to close the color. The rarity key is the grade plus one, so grade 0 reads
		// text_key_rarity1.
		string strMinHex = "[" + TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)m_vStageDB.a_vStageData.a_iDropGradeMIN) + "]";
		string strMinGrade = strMinHex + Localization.Get("text_key_rarity" + (m_vStageDB.a_vStageData.a_iDropGradeMIN + 1)) + "[-]";

		string strMaxHex = "[" + TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)m_vStageDB.a_vStageData.a_iDropGradeMAX) + "]";
		string strMaxGrade = strMaxHex + Localization.Get("text_key_rarity" + (m_vStageDB.a_vStageData.a_iDropGradeMAX + 1)) + "[-]";


		// Shown as "min ~ max"; when both grades are equal the same name appears twice.
		string strResultGrade = strMinGrade + " ~ " + strMaxGrade;

		m_vRewardGrade.text = strResultGrade;

		ResetLocalizeKEY(m_vExplainLabel, m_vStageDB.a_vStageData.a_strNPCTalkKey);

		// Exactly one NPC object is shown when the stage's sprite name matches an entry, none when
		// no entry matches.
		for (int _i = 0; _i < m_strNPCSprite.Length; _i++)
		{
			if (m_strNPCSprite[_i] == m_vStageDB.a_vStageData.a_strNPCSprite)
			{
				m_vNPCSprite[_i].SetActive(true);
			}
			else
			{
				m_vNPCSprite[_i].SetActive(false);
			}
		}


		TM_CoreLevelData vCoreLevelData = TM_CoreLevelData.GetCoreLevelData(m_vStageDB.a_vStageData.a_iCoreLevel);
		if (vCoreLevelData == null)
			return;

		// The three checks together show the link button when any stat is at or below its
		// recommendation. Example: AP above, DP equal, HP above: the first step hides it, the DP
		// step finds DP not above and shows it, and the HP step keeps it shown because it is
		// already active.
		if (m_vCHAR.GetSTAT(TM_StatType.AP) > vCoreLevelData.a_lSearchAP)
		{
			m_vLinkbutton.SetActive(false);
		}
		else
		{
			m_vLinkbutton.SetActive(true);
		}

		// Hiding here needs the button already hidden by the AP step and DP above its
		// recommendation; otherwise it is shown.
		if ((m_vCHAR.GetSTAT(TM_StatType.DP) > vCoreLevelData.a_lSearchDP) && (m_vLinkbutton.activeSelf == false))
		{
			m_vLinkbutton.SetActive(false);
		}
		else
		{
			m_vLinkbutton.SetActive(true);
		}

		if ((m_vCHAR.GetSTAT(TM_StatType.HP) > vCoreLevelData.a_lSearchHP) && (m_vLinkbutton.activeSelf == false))
		{
			m_vLinkbutton.SetActive(false);
		}
		else
		{
			m_vLinkbutton.SetActive(true);
		}
	}


	public void OnClickLinkButton(TM_IndexCtrl vCtrl)
	{
		if (vCtrl == null)
			return;

		// Indices 0 to 2 pick an explanation key; any other index leaves the current text.
		switch (vCtrl.a_iIndex)
		{
			case 0:
				ResetLocalizeKEY(m_vLinkExplain, "text_key_ui_link_explain0");
				break;
			case 1:
				ResetLocalizeKEY(m_vLinkExplain, "text_key_ui_link_explain1");
				break;
			case 2:
				ResetLocalizeKEY(m_vLinkExplain, "text_key_ui_link_explain2");
				break;
		}
	}

	

	public void OnClickShopPackage()
	{
		// Only records which shop tab to open; opening the shop is left to whatever else the click
		// triggers.
		TM_ShopMGR.a_inst.a_eShopCallTabType = TM_ShopTabType.package;
	}

	/// <summary>
	/// 토벌조건 버튼 리셋
	/// </summary>
	private void ResetSuppressionCondition()
	{
		for (TM_StagePrepareCtrl.E_SuppresionButtons eTYPE = TM_StagePrepareCtrl.E_SuppresionButtons.UseTicket_One;
			 eTYPE < TM_StagePrepareCtrl.E_SuppresionButtons.count; ++eTYPE)
		{
			TM_SuppressionCtrl vCtrl = GetSuppresionButton(eTYPE);
			if (vCtrl == null)
			{
				continue;
			}

			// Each suppression button gets this window, the result controller and the popup root
			// to work with.
			vCtrl.ResetSuppression(this, m_vSuppressResult, m_vPopupUI);
		}
	}

	/// <summary>
	/// 부스터 버튼 리셋
	/// </summary>
	private void ResetBoostItem()
	{
		for (TM_StagePrepareCtrl.E_BoostItem eTYPE = TM_StagePrepareCtrl.E_BoostItem.Gold;
			eTYPE < TM_StagePrepareCtrl.E_BoostItem.count; ++eTYPE)
		{
			TM_BoostCtrl vCtrl = GetBoostItem(eTYPE);
			if (vCtrl != null)
			{
				// Boost controllers get this window, and can drive ResetMaximumInfo when their
				// selection changes.
				vCtrl.ResetBoost(this);
			}
		}
	}

	/// <summary>
	/// 탐색 버튼 리셋
	/// </summary>
	private void ResetExploreButton()
	{
		// E_ExploreButtonType is declared outside this class; its values index m_vExploreButtons.
		for (E_ExploreButtonType eTYPE = E_ExploreButtonType.Explore_Basic;
			 eTYPE < E_ExploreButtonType.count; ++eTYPE)
		{
			TM_ExploreButtonCtrl vCtrl = GetExploreButton(eTYPE);
			if (vCtrl != null)
			{
				vCtrl.ResetExploreButton(this);
			}
		}
	}

	/// <summary>
	/// 탐색 미션
	/// </summary>
	public void ResetExploreMission()
	{
		if (m_vStageDB == null)
			return;

		if (m_vExploreMission)
		{
			// Missions are keyed by the account's slot index and this stage's ID.
			int iSlotIndex = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex;
			int iStageID = m_vStageDB.a_vStageData.a_iID;

			TM_MissionBase vMission = TM_MissionMGR.a_inst.GetMission(TM_MissionType.advloop, iSlotIndex, iStageID);
			if (vMission == null)
			{
				// Creates the stage's loop mission on first visit and then looks it up again; if
				// it still is not found, the mission controller keeps its previous mission.
				TM_MissionMGR.a_inst.AddStageLoopMission(iSlotIndex, iStageID);
				vMission = TM_MissionMGR.a_inst.GetMission(TM_MissionType.advloop, iSlotIndex, iStageID);
			}

			if (vMission != null)
			{
				m_vExploreMission.a_vMission = vMission;
			}
		}
	}

	/// <summary>
	/// 스테이지 이미지 리셋
	/// </summary>
	protected void ResetStageImage()
	{
		if (m_vStageDB == null)
			return;

		if (m_vStageImage)
		{
			m_vStageImage.spriteName = m_vStageDB.a_vStageData.a_strStageImageNameKey;
		}
	}

	/// <summary>
	/// 상단 UI들 정보 갱신
	/// </summary>
	public void UpdateResource()
	{
		// Refreshes the top menu values, for example after resources are spent in this window.
		m_vTopMenuCtrl.ResetTopValue();
	}

	/// <summary>
	/// 이전 스테이지로
	/// </summary>
	protected void DoPrevStage()
	{
		GameObject vBtn = GetStageCtrlButton(E_StageCtrlButton.StagePrev_Button);
		TM_StageUI vStage = TM_UIBase.a_vCurrentUI as TM_StageUI;
		if ((vBtn == null) || (vStage == null))
			return;
		if ((m_vStageDB.a_vStageData == null) || (m_vStageDB.a_vStageData.a_vPrev == null))
			return;

		// The current stage ID is written before the branch, so it changes even when neither
		// branch runs.
		TM_ResMGR.a_inst.a_iCurrentStageID = m_vStageDB.a_vStageData.a_vPrev.a_iID;
		// A previous stage in an earlier chapter closes this window and lets the stage UI step
		// back a chapter; in the same chapter the stage UI opens the previous stage directly.
		// Example: chapter 3 whose previous stage is in chapter 2 takes the first branch.
		if (m_vStageDB.a_vStageData.a_iChapter > m_vStageDB.a_vStageData.a_vPrev.a_iChapter)
		{
			this.gameObject.SetActive(false);
			vStage.OnPREV();
		}
		else if (m_vStageDB.a_vStageData.a_iChapter == m_vStageDB.a_vStageData.a_vPrev.a_iChapter)
		{
			vStage.OnSTAGE(m_vStageDB.a_vStageData.a_vPrev.a_iID, true);
		}
	}

	/// <summary>
	/// 다음 스테이지로
	/// </summary>
	protected void DoNextStage()
	{
		GameObject vBtn = GetStageCtrlButton(E_StageCtrlButton.StagePrev_Button);
		TM_StageUI vStage = TM_UIBase.a_vCurrentUI as TM_StageUI;
		if ((vBtn == null) || (vStage == null))
			return;
		if ((m_vStageDB.a_vStageData == null) || (m_vStageDB.a_vStageData.a_vNext == null))
			return;

		// Mirrors DoPrevStage: a later chapter hides this window and advances the chapter, the
		// same chapter opens the next stage in place.
		TM_ResMGR.a_inst.a_iCurrentStageID = m_vStageDB.a_vStageData.a_vNext.a_iID;
		if (m_vStageDB.a_vStageData.a_iChapter < m_vStageDB.a_vStageData.a_vNext.a_iChapter)
		{
			this.gameObject.SetActive(false);
			vStage.OnNEXT();
		}
		else if (m_vStageDB.a_vStageData.a_iChapter == m_vStageDB.a_vStageData.a_vNext.a_iChapter)
		{
			vStage.OnSTAGE(m_vStageDB.a_vStageData.a_vNext.a_iID, true);
		}
	}

	/// <summary>
	/// 스테이지 변경 연출 Play
	/// </summary>
	protected void DoStageChangeEffectPlay()
	{
		if ((m_vStageChangeEffect == null) || (gameObject.activeSelf == false))
		{
			return;
		}

		m_vStageChangeEffect.gameObject.SetActive(true);
		m_vStageChangeEffect.enabled = true;

		// Rewinding before playing makes the scale effect restart from the beginning on every
		// stage change.
		m_vStageChangeEffect.ResetToBeginning();
		m_vStageChangeEffect.Play(true);
	}

	/// <summary>
	/// 스테이지 변경 연출 End
	/// </summary>
	protected void DoStageChangeEffectEnd()
	{
		// The effect is turned off only while this window is active; while hidden, the call does
		// nothing.
		if ((m_vStageChangeEffect == null) || (gameObject.activeSelf == false))
		{
			return;
		}

		m_vStageChangeEffect.gameObject.SetActive(false);
		m_vStageChangeEffect.enabled = false;
	}

	/// <summary>
	/// 부스터 알림
	/// </summary>
	public void SetBoostItem(bool bActive)
	{
		// Acts only when called with false; true returns immediately.
		if (bActive == true)
			return;

		// A boost is reserved only if its saved use flag equals 1 and the account still holds at
		// least one of that boost; the indices 0, 1 and 2 follow E_BoostItem.
		if ((TM_ResMGR.a_inst.a_iUseGoldBoost == 1) && 
			(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.gold_boost) > 0))
		{
			m_vBoostItems[0].Reserve();
		}

		if ((TM_ResMGR.a_inst.a_iUseExpBoost == 1) && 
			(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.exp_boost) > 0))
		{
			m_vBoostItems[1].Reserve();
		}

		if ((TM_ResMGR.a_inst.a_iUseItemBoost == 1) && 
			(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.item_boost) > 0))
		{
			m_vBoostItems[2].Reserve();
		}
	}

	public void SetStageMsgBox()
	{
		// No message box when there is no message text, when the NPC sprite code equals 255, or
		// while the consecutive-play flag is set.
		if ((m_vStageDB.a_vStageData == null) || (m_vStageDB.a_vStageData.a_strMsgText == null) ||
			(m_vStageDB.a_vStageData.a_iMsgNPCSprite == 255) || (TM_GameMGR.a_bConsecutivelyFlag == true))
		{
			return;
		}

		GameObject vMessgeBox = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, 
								Localization.Get(m_vStageDB.a_vStageData.a_strMsgText), new string[] { "text_key_ui_ok" }, null, false);
		if (vMessgeBox == null)
		{
			return;
		}

		TM_MessageBoxCtrl vCtrl = vMessgeBox.GetComponent<TM_MessageBoxCtrl>();
		if (vCtrl == null)
		{
			return;
		}

		// The NPC portrait is applied after the box exists, taken from the stage's NPC sprite
		// code.
		vCtrl.SetNPC(m_vStageDB.a_vStageData.a_iMsgNPCSprite);
	}

	/// <summary>
	/// 이벤트 재설정
	/// </summary>
	protected void ResetEvent()
	{
		if (m_vHottimeCtrl)
		{
			m_vHottimeCtrl.ResetEvent(TM_StageType.mission, false);
		}
	}

	/// <summary>
	/// 앞 스테이지 체크 후 로드시 적용
	/// </summary>
	protected void CheckNextStage()
	{
		if (m_vStageDB.a_vStageData == null)
		{
			return;
		}

		bool bTemp = false;

		// A stage with any passing result is never locked.
		switch (m_vStageDB.a_eResult)
		{
			// 3성
			case TM_StageResult.Perfect:
			// 2성
			case TM_StageResult.Good:
			// 1성(이상) - 합격
			case TM_StageResult.NotBad:
				bTemp = false;
				break;

			default:
				// An unpassed stage is locked only if it has a previous stage that is not passed.
				// Example: a new stage whose previous stage is Good stays open; if the previous
				// stage is unplayed, it is locked.
				if (m_vStageDB.a_vStageData.a_vPrev == null)
				{
					bTemp = false;
				}
				else
				{
					if (CheckPrevStage() == true)
					{
						bTemp = false;
					}
					else
					{
						bTemp = true;
					}
				}
				break;
		}

		// Every lock object takes the same state.
		for (int i = 0; i < m_vStageStartLock.Length; ++i)
		{
			m_vStageStartLock[i].SetActive(bTemp);
		}
	}

	private bool CheckPrevStage()
	{
		if (m_vStageDB.a_vStageData == null || m_vStageDB.a_vStageData.a_vPrev == null)
		{
			return false;
		}

		// Reads the previous stage's record through the account's character DB, not the stored
		// m_vCHAR; a missing record counts as not passed.
		TM_StageDB vStageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(m_vStageDB.a_vStageData.a_vPrev.a_iID);
		if (vStageDB == null)
		{
			return false;
		}

		switch(vStageDB.a_eResult)
		{
			// 3성
			case TM_StageResult.Perfect:
			// 2성
			case TM_StageResult.Good:
			// 1성(이상) - 합격
			case TM_StageResult.NotBad:
				return true;

			default:
				return false;
		}
	}

	public bool SetLinkPopupActiveState()
	{
		// Returns true only when the popup was open and this call closed it, so a caller can tell
		// whether the close happened here.
		if (m_vLinkPopup.activeSelf)
		{
			m_vLinkPopup.SetActive(false);
			return true;
		}
		return false;
	}

	//=========================================================================
	// 접근자
	//=========================================================================

	protected GameObject GetRankingMark(TM_StagePrepareCtrl.E_RankLevel eTYPE)
	{
		// Accessors check that the array is assigned and the enum index is below its length,
		// returning null otherwise; a null slot inside the array also comes back as null.
		return ((m_vClearRankingMark != null) && ((int)eTYPE < m_vClearRankingMark.Length)) ?
				 m_vClearRankingMark[(int)eTYPE] : null;
	}

	protected GameObject GetStageCtrlButton(TM_StagePrepareCtrl.E_StageCtrlButton eTYPE)
	{
		return ((m_vStageCtrlButton != null) && ((int)eTYPE < m_vStageCtrlButton.Length)) ?
				 m_vStageCtrlButton[(int)eTYPE] : null;
	}

	protected UILabel GetPrepareWindowFormatLabel(TM_StagePrepareCtrl.E_PrepareWIndowFormatLabels eTYPE)
	{
		return ((m_vPrepareWindowLabels != null) && ((int)eTYPE < m_vPrepareWindowLabels.Length)) ?
				 m_vPrepareWindowLabels[(int)eTYPE] : null;
	}

	public TM_ConsumItemCtrl GetConsumItem(TM_StagePrepareCtrl.E_ConsumItems eTYPE)
	{
		return ((m_vConsumItems != null) && ((int)eTYPE < m_vConsumItems.Length)) ?
				 m_vConsumItems[(int)eTYPE] : null;
	}

	public TM_BoostCtrl GetBoostItem(TM_StagePrepareCtrl.E_BoostItem eTYPE)
	{
		return ((m_vBoostItems != null) && ((int)eTYPE < m_vBoostItems.Length)) ?
				 m_vBoostItems[(int)eTYPE] : null;
	}

	protected TM_SuppressionCtrl GetSuppresionButton(TM_StagePrepareCtrl.E_SuppresionButtons eTYPE)
	{
		return ((m_vSuppressionButtons != null) && ((int)eTYPE < m_vSuppressionButtons.Length)) ?
				 m_vSuppressionButtons[(int)eTYPE] : null;
	}

	protected TM_ExploreButtonCtrl GetExploreButton(E_ExploreButtonType eTYPE)
	{
		return ((m_vExploreButtons != null) && ((int)eTYPE < m_vExploreButtons.Length)) ?
				 m_vExploreButtons[(int)eTYPE] : null;
	}

	/// <summary>
	/// Read-only access to the suppression result controller that is also passed to each
	/// suppression button.
	/// </summary>
	public TM_SuppressResultCtrl a_vSuppressResult
	{
		get
		{
			return m_vSuppressResult;
		}
	}
}
