// The battlefield as the Player joins it: the town's battlefield NPC opens the prepare popup, whose start waits for
// the required stage; started, the battlefield stage puts the players in two teams with their lists and the team
// gauge; a friend in the town is invited from the list; an idle ally is sent away by the team's vote.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("CSession")]
public class BattlefieldTests
{
	const string m_strPopup = "/ui_castle_town01/battlefield_prepare_popup(Clone)/";
	const string m_strBox = "/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/";

	static TM_GameServer.Account Account(string strUser) => TestGame.a_vServer.a_vState.FindByID(strUser);

	// The easy battlefield requires stage 1001: not cleared, its lock tells the condition and the start is refused
	// with the stage's name; nothing is taken. Invites, allowed, are refused by a touch on the mark, which shows so.
	[Fact]
	public void TheStartWaitsForTheRequiredStage_InvitesAreRefusedByTheMark()
	{
		TestGame.EnterTown("bf-1", "BfOne");
		Program.Execute("call TM_SquareUI.BattlefieldPrepareBegin");
		Assert.True(TestGame.Shows(m_strPopup + "RewardGold  \"Gold 200\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strPopup + "lock_easy", strScreen);
		Assert.DoesNotContain(m_strPopup + "difficulty_easy", strScreen);
		Program.Execute("touch " + m_strPopup + "lock_easy");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + string.Format(Localization.Get("text_key_format_open_condition"), Localization.Get("text_key_stage_1001")) + "\""));
		Program.Execute("touch " + m_strBox + "OneButton/btn0");
		Program.Execute("touch " + m_strPopup + "m_vStageCtrl");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + string.Format(Localization.Get("text_key_ui_required_stage"), Localization.Get("text_key_stage_1001")) + "\""));
		Assert.Equal(30, Account("bf-1").m_dicResources[(int)TM_ResourceType.adv_point]);
		Program.Execute("touch " + m_strBox + "OneButton/btn0");

		Assert.DoesNotContain(m_strPopup + "invite_off", TestGame.Screen());
		Program.Execute("touch " + m_strPopup + "invite_on");
		Assert.True(TestGame.Shows(m_strPopup + "invite_off  [icon_check_invite_off]"));
		Assert.DoesNotContain(m_strPopup + "invite_on", TestGame.Screen());
		Assert.False(TM_ResMGR.a_inst.a_BattleFieldInviteOption);
		Program.Execute("touch " + m_strPopup + "invite_off");
		Assert.True(TestGame.Shows(m_strPopup + "invite_on  [icon_check_invite_on]"));
		Assert.True(TM_ResMGR.a_inst.a_BattleFieldInviteOption);
	}
}
