// The campaign as the Player joins it: from the town's stage button to the stage select, a stage's prepare
// window and its start into the stage; the prepare window's refusals.
using UnityEngine;
using Xunit;

[Collection("CSession")]
public class StageTests
{
	const string m_strStage = "/ui_scene_stage/";
	const string m_strPrepare = m_strStage + "m_vPrepareWindow/";
	const string m_strMessage = m_strStage + "m_vPopupUIs/popup_msgbox(Clone)/m_vMessageLabel  \"";

	// The town's stage button, then the chapter's stage button: the prepare window of that stage.
	static void OpenPrepare(string strUser, string strNick, int iStage)
	{
		TestGame.EnterTown(strUser, strNick);
		Program.Execute("touch /ui_castle_town01/btn_stage");
		string strButton = m_strStage + "m_vChapterParent/stageset_chapter1(Clone)/stage_" + iStage;
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strButton), 60));
		Program.Execute("touch " + strButton);
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strPrepare + "Explore_Basic"), 10));
	}

	static TM_GameServer.Account Account(string strUser) => TestGame.a_vServer.a_vState.FindByID(strUser);

	[Fact]
	public void TheStageButtonOpensAStagesPrepareWindow_ItsStartTakesAnAdventurePointAndLoadsTheStage()
	{
		OpenPrepare("stage-1", "StageOne", 1001);
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strStage + "m_vRootUI/m_vTopMenu/m_vAPText  \"30\"", strScreen);
		Assert.Contains(m_strPrepare + "Maximum_Gold  \"100\"", strScreen);
		Assert.Contains(m_strPrepare + "Maximum_Exp  \"50\"", strScreen);
		Assert.Contains(m_strPrepare + "Recommend_HP  \"240\"", strScreen);

		Program.Execute("touch " + m_strPrepare + "Explore_Basic");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal("ui_stage_1001", Object.FindObjectOfType<TM_PlayUI>().gameObject.name);
		Assert.Equal(29, Account("stage-1").m_dicResources[(int)TM_ResourceType.adv_point]);
		Assert.Equal(29L, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.adv_point));
	}

	[Fact]
	public void AStageStartIsRefused_BeforeThePreviousStageIsCleared_AndWithoutAdventurePoints()
	{
		// 1002 before 1001 is cleared: the prepare window refuses it
		OpenPrepare("stage-2", "StageTwo", 1002);
		Program.Execute("touch " + m_strPrepare + "Explore_Basic");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strMessage + Localization.Get("text_key_previous_stage_noclear") + "\""), 10));

		// 1001 with no adventure point left on the server: the server refuses it and the game says so
		OpenPrepare("stage-3", "StageThree", 1001);
		Account("stage-3").m_dicResources[(int)TM_ResourceType.adv_point] = 0;
		Program.Execute("touch " + m_strPrepare + "Explore_Basic");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strMessage + Localization.Get("text_key_error_advpoint_shortage") + "\""), 10));
		Assert.Null(Object.FindObjectOfType<TM_PlayUI>());
	}
}
