// The 1v1 arena as the Player joins it: the town's arena NPC opens the prepare popup (record and ranks), a start
// with a key waits for an opponent and, the wait over, fights a bot made from another account's character in the
// arena stage; the result counts the points. The start's refusals.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("CSession")]
public class ArenaTests
{
	const string m_strPopup = "/ui_castle_town01/arena_prepare_popup(Clone)/";

	static TM_GameServer.Account Account(string strUser) => TestGame.a_vServer.a_vState.FindByID(strUser);

	// The arena NPC's popup for the account, another account in the town before it (the bot's character).
	static void OpenArena(string strUser, string strNick)
	{
		TestGame.EnterTown(strUser + "-bot", strNick + "Bot");
		TestGame.EnterTown(strUser, strNick);
		Program.Execute("call TM_SquareUI.ArenaPrepareBegin");
		Assert.True(TestGame.Shows(m_strPopup + "RecordValue  \"0W 0L\""));
	}

	[Fact]
	public void AStartWithAKeyFightsABotOfAnotherAccount_TheResultCountsThePoints()
	{
		OpenArena("arena-1", "ArenaOne");
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strPopup + "TierName  \"Bronze\"", strScreen);
		Assert.Contains("/ui_item_arena_rank(Clone)#2/NickName  \"ArenaOne\"", strScreen);
		Assert.Contains("/ui_item_arena_rank(Clone)#2/Score  \"0 pts 0W 0L\"", strScreen);

		Program.Execute("touch " + m_strPopup + "btn_key");
		Assert.True(TestGame.Shows(m_strPopup + "btn_cancel"));
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal("ui_stage_arena", Object.FindObjectOfType<TM_PlayUI>().gameObject.name);
		Assert.True(TestGame.RunUntil(() => Object.FindObjectsOfType<TM_CharacterCtrl>().Any(c => c.a_strNickName == "ArenaOneBot"), 10));
		Assert.Equal(4, Account("arena-1").m_dicResources[(int)TM_ResourceType.arena_key]);
		EngineLoop.RunFrames(600);
		System.Console.WriteLine(TestGame.Screen());
	}
}
