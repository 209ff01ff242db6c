/*
 * Fills the stage entrance banner. It runs only when the current UI is a play screen with stage
 * data and a game-room host session exists. Label 0 gets the local number, and label 1 gets a
 * stage-type message. The destroy timer then restarts, and an early return skips that restart.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Entrance Ctrl")]
public class TM_EntranceCtrl : TM_SimpleComp
{
	/// <summary>
	/// Names the two label slots that ResetLabel addresses with the literal indexes 0 and 1.
	/// </summary>
	protected enum TM_EntranceLabel
	{
		ChangeLocalDP,
		EntranceMessage
	}

	[SerializeField]
	protected UILabel[] m_vLabel;
	[SerializeField]
	protected TM_TimerCtrl m_vDestroyTimer;

	public void ResetCTRL()
	{
		TM_PlayUI tM_PlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (null == tM_PlayUI || tM_PlayUI.a_vStageDB == null || tM_PlayUI.a_vStageDB.a_vStageData == null)
		{
			return;
		}
		TM_Session host = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
		if (host == null)
		{
			return;
		}
		string strStageName = tM_PlayUI.a_vStageDB.a_vStageData.a_strNameKey;
		// The local number is the group ID modulo 100000, so a group ID of 1200042 shows 42.
		this.ResetLabel(tM_PlayUI.a_vStageDB.a_vStageData.a_eType, strStageName, host.a_iGroupID % 100000);
		this.m_vDestroyTimer.ResetTimer();
	}

	private void ResetLabel(TM_StageType eType, string strStageName, int iLocalNo)
	{
		base.ResetFormatKEY(this.m_vLabel[0], "text_key_ui_world_local_format", new object[]
		{
			iLocalNo
		});
		// Only subjugate and battlefield stages set label 1; any other stage type leaves its
		// previous text.
		if (eType != TM_StageType.subjugate)
		{
			if (eType == TM_StageType.battlefield)
			{
				base.ResetFormatKEY(this.m_vLabel[1], "text_key_ui_entrance_msg", new object[]
				{
					Localization.Get(strStageName),
					iLocalNo
				});
			}
		}
		else
		{
			// Finds the first territory map whose name key equals the stage name. A missing
			// occupant or a guild number of 0 or below uses msg3, and an occupied map uses msg2
			// with the guild name. With no match, label 1 is left unchanged.
			for (int i = 0; i < TM_GuildChartDataMgr.m_vGuildTerritoryMapDATA.Count; i++)
			{
				TM_GuildTerritoryMapData tM_GuildTerritoryMapData = TM_GuildChartDataMgr.m_vGuildTerritoryMapDATA[i];
				if (!(tM_GuildTerritoryMapData.a_strMapNameKEY != strStageName))
				{
					TM_GuildTerritoryOccupyDATA a_vOccupyDATA = tM_GuildTerritoryMapData.a_vOccupyDATA;
					if (a_vOccupyDATA == null || 0 >= a_vOccupyDATA.a_iGuildNo)
					{
						base.ResetFormatKEY(this.m_vLabel[1], "text_key_ui_entrance_msg3", new object[]
						{
							Localization.Get(strStageName),
							iLocalNo
						});
					}
					else if (a_vOccupyDATA != null && 0 < a_vOccupyDATA.a_iGuildNo)
					{
						base.ResetFormatKEY(this.m_vLabel[1], "text_key_ui_entrance_msg2", new object[]
						{
							Localization.Get(strStageName),
							a_vOccupyDATA.a_strGuildName,
							iLocalNo
						});
					}
					break;
				}
			}
		}
	}
}
