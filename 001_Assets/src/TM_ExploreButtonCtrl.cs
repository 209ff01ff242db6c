/*
 * Handles the stage-prepare button that starts a stage. ResetExploreButton must run first, because
 * it caches the parent prepare controller, the character, and the current stage's record, and sets
 * the captions. StarExplore checks progression and then starts the stage-start API coroutine with
 * the parent's boost and consumable choices. When that API completes, OnAPIComplete saves the
 * local config and loads the stage scene. ConsecutivelyExplore checks progression and adventure
 * points, then sets the global repeat-run flag.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/ExploreButton Ctrl")]
public class TM_ExploreButtonCtrl : TM_Component
{
	protected TM_StagePrepareCtrl m_vParent;

	protected TM_CharacterDB m_vCHAR;

	protected TM_StageDB m_vStageDB;

	[SerializeField]
	protected UISprite m_vSprite;

	[SerializeField]
	protected BoxCollider2D m_vCollider;

	[SerializeField]
	protected UILabel m_vTEXT;

	[SerializeField]
	protected UILabel m_vPoint;

	[SerializeField]
	protected TM_SceneLoader m_vSceneLoader;

	/// <summary>
	/// Explore_Basic shows the continue caption; any other type shows the start caption plus the
	/// stage's adventure point cost.
	/// </summary>
	[SerializeField]
	protected E_ExploreButtonType m_eButtonType = E_ExploreButtonType.Explore_Basic;

	protected TM_AccountCtrl a_vAccountCtrl
	{
		get
		{
			return TM_GlobalChartMGR.a_inst.a_vAccountCtrl;
		}
	}

	public void ResetExploreButton(TM_StagePrepareCtrl vParent)
	{
		this.m_vParent = vParent;
		this.m_vCHAR = this.a_vAccountCtrl.GetCharacterDB();
		this.m_vStageDB = this.m_vCHAR.GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);
		if (this.m_eButtonType == E_ExploreButtonType.Explore_Basic)
		{
			base.ResetFormatKEY(this.m_vTEXT, "text_key_ui_continue_stage", new object[0]);
		}
		else
		{
			if (this.m_vTEXT)
			{
				this.m_vTEXT.text = Localization.Get("text_key_ui_start_stage");
			}
			base.ResetFormatKEY(this.m_vPoint, "text_key_ui_format_magnification_val", new object[]
			{
				this.m_vStageDB.a_vStageData.a_lUseAdventurePoint
			});
		}
	}

	public void StarExplore()
	{
		if (!this.CheckNextStage())
		{
			return;
		}
		// Gold, exp and item boosts are passed in that order. Each consumable (HP, AP, DP) passes
		// its Pay amount only when isUse is set, otherwise 0. OnAPIComplete is bound by name, so
		// renaming it breaks the callback.
		base.StartCoroutine(this.a_vAccountCtrl.DoAPI_STAGE_START(TM_ResMGR.a_inst.a_iCurrentStageID, this.m_vParent.GetBoostItem(TM_StagePrepareCtrl.E_BoostItem.Gold).a_isUse, this.m_vParent.GetBoostItem(TM_StagePrepareCtrl.E_BoostItem.Exp).a_isUse, this.m_vParent.GetBoostItem(TM_StagePrepareCtrl.E_BoostItem.Item).a_isUse, 0, this.m_vParent.GetConsumItem(TM_StagePrepareCtrl.E_ConsumItems.HP).isUse ? this.m_vParent.GetConsumItem(TM_StagePrepareCtrl.E_ConsumItems.HP).Pay : 0, this.m_vParent.GetConsumItem(TM_StagePrepareCtrl.E_ConsumItems.AP).isUse ? this.m_vParent.GetConsumItem(TM_StagePrepareCtrl.E_ConsumItems.AP).Pay : 0, this.m_vParent.GetConsumItem(TM_StagePrepareCtrl.E_ConsumItems.DP).isUse ? this.m_vParent.GetConsumItem(TM_StagePrepareCtrl.E_ConsumItems.DP).Pay : 0, false, base.CreateEventDelegate(this, "OnAPIComplete", new object[0])));
	}

	public void ConsecutivelyExplore()
	{
		if (!this.CheckNextStage())
		{
			return;
		}
		// With 4 adventure points and a stage cost of 5, the shortage box appears; with 5 or more,
		// the repeat flag is set. The box gets one button whose delegate slot is left empty.
		if ((long)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.adv_point) < (long)((ulong)this.m_vStageDB.a_vStageData.a_lUseAdventurePoint))
		{
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_error_advpoint_shortage"), new string[]
			{
				"text_key_ui_ok"
			}, new EventDelegate[][]
			{
				new EventDelegate[1]
			}, false);
		}
		else
		{
			TM_GameMGR.a_bConsecutivelyFlag = true;
		}
	}

	/// <summary>
	/// Passes when this stage is already cleared (Perfect, Good or NotBad), has no previous stage,
	/// or its previous stage is cleared. Otherwise it shows a message and blocks the start. Missing
	/// stage data blocks silently.
	/// </summary>
	private bool CheckNextStage()
	{
		if (this.m_vStageDB.a_vStageData == null)
		{
			return false;
		}
		TM_StageResult a_eResult = this.m_vStageDB.a_eResult;
		if (a_eResult != TM_StageResult.Perfect && a_eResult != TM_StageResult.Good && a_eResult != TM_StageResult.NotBad && this.m_vStageDB.a_vStageData.a_vPrev != null && !this.CheckPrevStage())
		{
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_previous_stage_noclear"), new string[]
			{
				"text_key_ui_ok"
			}, null, true);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Looks up the previous stage's record by its ID; missing data or a missing record counts as
	/// not cleared.
	/// </summary>
	private bool CheckPrevStage()
	{
		if (this.m_vStageDB.a_vStageData == null || this.m_vStageDB.a_vStageData.a_vPrev == null)
		{
			return false;
		}
		TM_StageDB stageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(this.m_vStageDB.a_vStageData.a_vPrev.a_iID);
		if (stageDB == null)
		{
			return false;
		}
		TM_StageResult a_eResult = stageDB.a_eResult;
		return a_eResult == TM_StageResult.Perfect || a_eResult == TM_StageResult.Good || a_eResult == TM_StageResult.NotBad;
	}

	public void OnAPIComplete()
	{
		// Saves the config before the scene changes, then copies scene path, chart path, start
		// position and rotation into the loader.
		TM_ResMGR.a_inst.SaveLocalConfig(TM_ResMGR.a_iBundleVersion);
		this.m_vSceneLoader.a_strTargetScene = this.m_vStageDB.a_vStageData.a_strScenePath;
		this.m_vSceneLoader.a_strChartData = this.m_vStageDB.a_vStageData.a_strChartPath;
		this.m_vSceneLoader.a_vStartPOS = this.m_vStageDB.a_vStageData.a_vStartPOS;
		this.m_vSceneLoader.a_vStartDIR = this.m_vStageDB.a_vStageData.a_vStartROT;
		this.m_vSceneLoader.LoadScene();
	}
}
