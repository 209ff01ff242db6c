/*
 * A single shortcut entry for one stage type, set up by ResetContentsItem and acted on by
 * OnClickMoveContents. Setup shows the reward icon at the type's index and sets the resource
 * sprite, count label and title keys; for battlefield and subjugate it hides the resource area
 * instead. A click looks up a scene unit by a fixed index per type in the current square UI. If
 * the main character is already close, the click opens that content's prepare step; otherwise it
 * moves the character toward that unit. After any click that passes the guard, the parent list
 * object is destroyed.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Contents Move Item Ctrl")]
public class TM_ContentsMoveItemCtrl : TM_SimpleComp
{
	protected GameObject m_vParents = null;
	[SerializeField] protected GameObject[] m_vRewardIcon;
	[SerializeField] protected UILabel m_vResourceCountLabel;
	[SerializeField] protected UILabel m_vResourceMaxLabel;
	[SerializeField] protected UISprite m_vStageResourceSprite;
	[SerializeField] protected UILocalize m_vStageTitleLabel;
	[SerializeField] protected GameObject m_vStageResourceBack;
	/// <summary>
	/// The value count marks an entry that is not set up yet; clicks are ignored until
	/// ResetContentsItem stores a real type.
	/// </summary>
	protected TM_StageType m_eStageType = TM_StageType.count;

	/// <summary>
	/// Passed to GetDistance, which compares it directly with the squared distance between two
	/// positions.
	/// </summary>
	protected const float m_fDistance = 5.0f;
	
	public void ResetContentsItem(TM_StageType eType, GameObject vObj)
	{
		// A type of count or a missing parent leaves the entry unset and inert.
		if(eType == TM_StageType.count || vObj == null)
		{
			return;
		}

		m_eStageType = eType;
		m_vParents = vObj;
		// Called after m_eStageType is assigned, because GetUseAdvPoint switches on that field.
		int iUseAdv = GetUseAdvPoint();
		
		switch(eType)
		{
		case TM_StageType.mission :
			// The cases use m_vRewardIcon indices 0 to 7 in case order, so the array needs at
			// least eight entries for every type to work.
			m_vRewardIcon[0].SetActive(true);
			m_vStageResourceSprite.spriteName = "icon_Progress";
			// The max label appears once the resource reaches the case's threshold: 100 for
			// adv_point here, 1 for daily_key and 5 for each other key.
			m_vResourceMaxLabel.gameObject.SetActive(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.adv_point) >= 100 ? true : false);
			// The count label gets the current resource amount and the cap from GetUseAdvPoint,
			// filled into the format key.
			ResetFormatKEY(m_vResourceCountLabel, "text_key_ui_format_val_per_val", TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.adv_point), iUseAdv);
			ResetLocalizeKEY(m_vStageTitleLabel, "text_key_ui_stage");
			break;
		
		case TM_StageType.daily :
			m_vRewardIcon[1].SetActive(true);
			m_vStageResourceSprite.spriteName = "icon_key_4";
			m_vResourceMaxLabel.gameObject.SetActive(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.daily_key) >= 1 ? true : false);
			ResetFormatKEY(m_vResourceCountLabel, "text_key_ui_format_val_per_val", TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.daily_key), iUseAdv);
			ResetLocalizeKEY(m_vStageTitleLabel, "text_key_ui_day_dungeon");
			break;
		
		case TM_StageType.territory :
			m_vRewardIcon[2].SetActive(true);
			m_vStageResourceSprite.spriteName = "icon_key_5";
			m_vResourceMaxLabel.gameObject.SetActive(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.Territory_key) >= 5 ? true : false);
			ResetFormatKEY(m_vResourceCountLabel, "text_key_ui_format_val_per_val", TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.Territory_key), iUseAdv);
			ResetLocalizeKEY(m_vStageTitleLabel, "text_key_ui_guild_territory");
			break;

		case TM_StageType.arena :
			m_vRewardIcon[3].SetActive(true);
			m_vStageResourceSprite.spriteName = "icon_key_3";
			m_vResourceMaxLabel.gameObject.SetActive(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.arena_key) >= 5 ? true : false);
			ResetFormatKEY(m_vResourceCountLabel, "text_key_ui_format_val_per_val", TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.arena_key), iUseAdv);
			ResetLocalizeKEY(m_vStageTitleLabel, "text_key_ui_arena");
			break;

		case TM_StageType.raid :
			m_vRewardIcon[4].SetActive(true);
			m_vStageResourceSprite.spriteName = "icon_key";
			m_vResourceMaxLabel.gameObject.SetActive(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.raid_key) >= 5 ? true : false);
			ResetFormatKEY(m_vResourceCountLabel, "text_key_ui_format_val_per_val", TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.raid_key), iUseAdv);
			ResetLocalizeKEY(m_vStageTitleLabel, "text_key_ui_raid_title");
			break;

		case TM_StageType.kaya :
			m_vRewardIcon[5].SetActive(true);
			m_vStageResourceSprite.spriteName = "icon_key_2";
			m_vResourceMaxLabel.gameObject.SetActive(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.kaya_key) >= 5 ? true : false);
			ResetFormatKEY(m_vResourceCountLabel, "text_key_ui_format_val_per_val", TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.kaya_key), iUseAdv);
			ResetLocalizeKEY(m_vStageTitleLabel, "text_key_ui_kaya");
			break;

		case TM_StageType.battlefield :
			m_vRewardIcon[6].SetActive(true);
			// These two types have no resource, so the resource background and max label are
			// hidden and the count label is left unchanged.
			m_vStageResourceBack.SetActive(false);
			m_vResourceMaxLabel.gameObject.SetActive(false);
			ResetLocalizeKEY(m_vStageTitleLabel, "text_key_ui_playlist_battlefield");
			break;

		case TM_StageType.subjugate :
			m_vRewardIcon[7].SetActive(true);
			m_vStageResourceBack.SetActive(false);
			m_vResourceMaxLabel.gameObject.SetActive(false);
			ResetLocalizeKEY(m_vStageTitleLabel, "text_key_ui_playlist_trialofvalor");
			break;
		}
	}
	
	public void OnClickMoveContents()
	{
		TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
		// A click only works in the square UI, with a main character present, on an entry that has
		// been set up.
		if(null == vSquareUI || null == vSquareUI.a_vMainChar || m_eStageType == TM_StageType.count || null == m_vParents)
		{
			return;
		}
		
		switch(m_eStageType)
		{
		case TM_StageType.mission :
			// Mission and territory always move the character here and have no prepare step in
			// this method.
			vSquareUI.MoveMAIN((TM_AnimatableUnit)vSquareUI.a_vSceneUNITs[1]);
			break;
		
		case TM_StageType.daily :
			// Index 0 is the daily unit; being close opens its prepare step instead of moving the
			// character.
			if(GetDistance(vSquareUI.a_vSceneUNITs[0].transform.position, vSquareUI.a_vMainChar.transform.position, m_fDistance))
			{
				vSquareUI.DayDungeonPrepareBegin();
			}
			else
			{
				vSquareUI.MoveMAIN((TM_AnimatableUnit)vSquareUI.a_vSceneUNITs[0]);
			}
			break;
		
		case TM_StageType.territory :
			vSquareUI.MoveMAIN((TM_AnimatableUnit)vSquareUI.a_vSceneUNITs[2]);
			break;

		case TM_StageType.arena :
			if(GetDistance(vSquareUI.a_vSceneUNITs[4].transform.position, vSquareUI.a_vMainChar.transform.position, m_fDistance))
			{
				vSquareUI.ArenaPrepareBegin();
			}
			else
			{
				vSquareUI.MoveMAIN((TM_AnimatableUnit)vSquareUI.a_vSceneUNITs[4]);
			}
			break;

		case TM_StageType.raid :
			if(GetDistance(vSquareUI.a_vSceneUNITs[6].transform.position, vSquareUI.a_vMainChar.transform.position, m_fDistance))
			{
				vSquareUI.RaidPrepareBegin();
			}
			else
			{
				vSquareUI.MoveMAIN((TM_AnimatableUnit)vSquareUI.a_vSceneUNITs[6]);
			}
			break;

		case TM_StageType.kaya :
			if(GetDistance(vSquareUI.a_vSceneUNITs[3].transform.position, vSquareUI.a_vMainChar.transform.position, m_fDistance))
			{
				vSquareUI.KayaPrepareBegin();
			}
			else
			{
				vSquareUI.MoveMAIN((TM_AnimatableUnit)vSquareUI.a_vSceneUNITs[3]);
			}
			break;

		case TM_StageType.battlefield :
			if(GetDistance(vSquareUI.a_vSceneUNITs[5].transform.position, vSquareUI.a_vMainChar.transform.position, m_fDistance))
			{
				vSquareUI.BattlefieldPrepareBegin();
			}
			else
			{
				vSquareUI.MoveMAIN((TM_AnimatableUnit)vSquareUI.a_vSceneUNITs[5]);
			}
			break;

		case TM_StageType.subjugate :
			if(GetDistance(vSquareUI.a_vSceneUNITs[7].transform.position, vSquareUI.a_vMainChar.transform.position, m_fDistance))
			{
				vSquareUI.SubjugatePrepareBegin();
			}
			else
			{
				vSquareUI.MoveMAIN((TM_AnimatableUnit)vSquareUI.a_vSceneUNITs[7]);
			}
			break;
		}
		
		// Destroys the list panel passed in at setup, even when the switch matched no case.
		TM_UIBase.a_vCurrentUI.DestroyUI(m_vParents);
	}
	
	private bool GetDistance(Vector3 vTargetPos, Vector3 vMainCharPos, float fRadius)
	{
		// For example, positions 2 units apart give 4, which is under 5, so the result is true;
		// positions 3 units apart give 9, so it is false.
		if((vTargetPos - vMainCharPos).sqrMagnitude < fRadius)
		{
			return true;
		}
		
		return false;		
	}
	
	private int GetUseAdvPoint()
	{
		int iUseAdv = 0;
		TM_ResourceType eRType = TM_ResourceType.count;

		// Battlefield, subjugate and any other type keep count, so the lookup below uses count.
		switch(m_eStageType)
		{
		case TM_StageType.mission:
			eRType = TM_ResourceType.adv_point;
			break;

		case TM_StageType.daily:
			eRType = TM_ResourceType.daily_key;
			break;

		case TM_StageType.kaya:
			eRType = TM_ResourceType.kaya_key;
			break;

		case TM_StageType.raid:
			eRType = TM_ResourceType.raid_key;
			break;

		case TM_StageType.arena:
			eRType = TM_ResourceType.arena_key;
			break;

		case TM_StageType.territory:
			eRType = TM_ResourceType.Territory_key;
			break;
		}

		TM_ResourceData vResData = TM_ResourceData.GetData(eRType); 

		if(vResData == null)
		{
			// A missing resource entry yields 0 for the count label.
			return iUseAdv;
		}

		// The cap comes from the resource table's maximum, not from the account's current amount.
		iUseAdv = vResData.a_iCountMAX;

		return iUseAdv;
	}
}
