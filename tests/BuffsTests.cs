// Buffs in the town's top menu: a running buff kept on the server shows its icon, and goes when its time is over.
using System;
using UnityEngine;
using Xunit;

[Collection("CSession")]
public class BuffsTests
{
	[Fact]
	public void ARunningBuffShowsItsIcon_UntilItsTimeIsOver()
	{
		TestGame.EnterTown("buf-1", "buf1");
		TestGame.a_vServer.a_vState.FindByID("buf-1").m_dicBuffs[(int)TM_BuffType.DamageUp] = DateTime.Now.AddSeconds(4);
		TestGame.EnterTown("buf-1", "buf1");
		string strIcon = "/ui_castle_town01/m_vTopMenu/BuffUI/ui_buff_mgr(Clone)/m_vBuffMgrGrid/ui_item_buff(Clone)/m_vBuffIcon  [passiv_A_05]";
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strIcon), 10f));
		Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains(strIcon), 15f));
		Assert.Empty(TestGame.a_vServer.a_vState.FindByID("buf-1").m_dicBuffs);
	}

	// Hot time: an event that starts is shown at once on the town's hot-time line with its contents, a town entered
	// while it runs is told at log-in, and the line goes when its time is over.
	[Fact]
	public void AHotTimeIsShownInTheTown_UntilItsTimeIsOver()
	{
		TestGame.EnterTown("hot-1", "hot1");
		string strLine = "/ui_castle_town01/m_vHottimeCtrl/m_vHottimeLabel  \"" + Localization.Get("text_key_ui_stage") + "\"";
		Assert.DoesNotContain("m_vHottimeCtrl", TestGame.Screen());
		TestGame.a_vServer.a_vState.StartHotTime(new TM_GameServer.HotTime { m_iID = 1, m_btType = (byte)TM_EventType.hottime_goldboost, m_btTarget = 1, m_iValue = 50, m_dtEnd = DateTime.Now.AddSeconds(20) });
		Assert.True(TestGame.Shows(strLine));
		TestGame.EnterTown("hot-1", "hot1");
		Assert.True(TestGame.Shows(strLine));
		Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains("m_vHottimeCtrl"), 30f));
	}
}
