/*
 * Fills the territory reward popup's labels from chart data held by TM_GuildChartDataMgr.
 * ResetLabel writes the selected area's gold range into the first label and the fame rewards for
 * ranks one to three into the next three. It writes the unranked cutline and reward into the info
 * label.
 */
using UnityEngine;

//
// 길드 영토_보상_UI에 대한 컨트롤러
//
public class TM_GuildTerritoryRewardMgrCtrl : TM_SimpleComp {
	/////////////////////////////////////////////////////////////////////////
	//
	// type
	//
	#region [ENUM TYPE]
	protected enum TM_RewardLabel
	{
		/// <summary>
		/// Each value is an index into m_vLabels, so the serialized array must follow this order.
		/// </summary>
		rank1_value,
		rank2_value,
		rank3_value,
		rank4_value,
		info,

		Count,
	};
	#endregion [ENUM TYPE]


	/////////////////////////////////////////////////////////////////////////
	//
	// Variable
	//
	// { 멤버
	//Reward Label
	[SerializeField] protected UILabel[]			m_vLabels;


	// }


	/////////////////////////////////////////////////////////////////////////
	//
	// Custom method
	//
	// { 초기화

	public void ResetCTRL()
	{
		ResetLabel();
	}

	private void ResetLabel()
	{
		// The gold range is written only when the current UI is a guild UI whose inner frame is a
		// territory frame with a selected area. Otherwise the label keeps its old text.
		if( m_vLabels[(int)TM_RewardLabel.rank1_value] )
		{
			TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
			if(vGuildUI != null)
			{
				//길드 영토 UI
				TM_GuildTerritoryInnerFrame vGuildTerritoryUI = vGuildUI.a_vCurrView.a_vCurrInnerFrame as TM_GuildTerritoryInnerFrame;
				if(vGuildTerritoryUI != null)
				{
					// 보상 재화 (Min ~ Max)
					if(m_vLabels[(int)TM_RewardLabel.rank1_value] && vGuildTerritoryUI.a_vCurrSelectedArea != null)
						m_vLabels[(int)TM_RewardLabel.rank1_value].text = InsertComma(vGuildTerritoryUI.a_vCurrSelectedArea.a_vDATA.a_iGoldMin.ToString()) + " ~ " + InsertComma(vGuildTerritoryUI.a_vCurrSelectedArea.a_vDATA.a_iGoldMax.ToString());
				}
			}
		}

		// 보상 명성
		ResetFormatKEY( m_vLabels[(int)TM_RewardLabel.rank2_value], "text_key_ui_format_wealth", TM_GuildChartDataMgr.m_vGuildRewardDATA[1].a_fRewardFame );		// Rank1
		// Rank labels two to four read reward entries 1, 2 and 3, which hold the data for ranks
		// one to three.
		ResetFormatKEY( m_vLabels[(int)TM_RewardLabel.rank3_value], "text_key_ui_format_wealth", TM_GuildChartDataMgr.m_vGuildRewardDATA[2].a_fRewardFame );		// Rank2
		ResetFormatKEY( m_vLabels[(int)TM_RewardLabel.rank4_value], "text_key_ui_format_wealth", TM_GuildChartDataMgr.m_vGuildRewardDATA[3].a_fRewardFame );		// Rank3

		// 순위밖 컷라인, 보상
		int cutLine								= (int)TM_GuildChartDataMgr.m_dicTerritoryBasicDATA[TM_GuildTerritoryBasicType.UnRankingCutline];
		// Both basic values are cast to int, then passed to the info format with the cutline first
		// and the reward second.
		int reward								= (int)TM_GuildChartDataMgr.m_dicTerritoryBasicDATA[TM_GuildTerritoryBasicType.UnRankingReward];
		ResetFormatKEY( m_vLabels[(int)TM_RewardLabel.info], "text_key_guild_territory_reward_rank_remainder", new object[]{cutLine, reward} );
	}


	 // }
}
