// Settings from the town: the top menu's option button opens the settings with the current options; a change is
// shown, kept in the local config and read back when the settings open again.
using System;
using UnityEngine;
using Xunit;

[Collection("CSession")]
public class SettingsTests
{
	const string m_strSetting = "/ui_castle_town01/m_vPopupUIs/popup_setting(Clone)/";

	static bool Shows(string strText) => TestGame.RunUntil(() => TestGame.Screen().Contains(strText), 30f);

	[Fact]
	public void TheOptionButtonOpensTheSettings_AChangedPotionUseIsSavedAndReadBack()
	{
		TestGame.EnterTown("set-1", "set1");
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Option");
		Assert.True(Shows(m_strSetting + "page_game/m_BattleFieldAutoUsePotionLevel  \"30%\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strSetting + "page_game/m_QualityLevel  \"High\"", strScreen);
		Assert.Contains(m_strSetting + "page_game/m_GameSoundVolume  \"100%\"", strScreen);

		// a step up of the battlefield's potion use: shown at once; saved, closed, and read back after a new start
		Program.Execute("touch " + m_strSetting + "BattleFieldAutoUsePotionIncrease");
		Assert.True(Shows(m_strSetting + "page_game/m_BattleFieldAutoUsePotionLevel  \"35%\""));
		Program.Execute("touch " + m_strSetting + "Save");
		Program.Execute("touch " + m_strSetting + "OnCloseSetting");
		EngineLoop.RunFrames(2);
		Assert.DoesNotContain(m_strSetting, TestGame.Screen());

		TestGame.EnterTown("set-1", "set1");
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Option");
		Assert.True(Shows(m_strSetting + "page_game/m_BattleFieldAutoUsePotionLevel  \"35%\""));
		Assert.Contains(m_strSetting + "page_game/m_SuppressionAutoUsePotionLevel  \"30%\"", TestGame.Screen());
	}
}
