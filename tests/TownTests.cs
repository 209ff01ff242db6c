// The town with another player (a second Player process against the tests' server): each sees the other's character
// with its name plate, walking and leaving; the content shortcuts; channels; chat; another player's profile.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("CSession")]
public class TownTests
{
	const string m_strTown = "/ui_castle_town01/";
	const string m_strPlate = "/m_vNameLabel  \"";

	static string Plate(string strNick) => m_strPlate + strNick + "\"";

	[Fact]
	public void TwoPlayersInOneChannelSeeEachOthersNamePlate_TheChannelListShowsTheRooms_TheCurrentChannelDoesNothing()
	{
		using (OtherPlayer vOther = new OtherPlayer("town-ch-2"))
		{
			vOther.EnterTown("ChanB");
			TestGame.EnterTown("town-ch-1", "ChanA");
			Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(Plate("ChanB"))));
			Assert.True(vOther.WaitFor(s => s.Contains(Plate("ChanA"))));

			Program.Execute("touch " + m_strTown + "m_vTopMenu/Channel");
			string strList = m_strTown + "m_vPopupUIs/popup_channel_list(Clone)/";
			Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains("ui_channel_item(Clone)#2/channel_number  \"Channel 2 [0:0]\"")));
			Assert.Contains(strList + "m_vWrapContent/ui_channel_item(Clone)/channel_number  \"Channel 1 [2:0]\"", TestGame.Screen());

			// the current channel: nothing is sent
			Program.Execute("touch " + strList + "m_vWrapContent/ui_channel_item(Clone)");
			Program.Execute("touch " + strList + "ok");
			EngineLoop.RunFrames(30);
			Assert.Equal(1, TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM).a_iGroupID);

		}
	}
}
