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
}
