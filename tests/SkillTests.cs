// The skills, as the Player reaches them from the town: the top menu's skill button opens the active skills of the
// character's class (the group's first one learned with the character); a skill touched shows its learning cost,
// and is learned, equipped and raised for the gold or odin its charts name.
using System.Linq;
using Xunit;

[Collection("CSession")]
public class SkillTests
{
	const string m_strScene = "/ui_scene_skill/";
	const string m_strPage = m_strScene + "tab_active/active/";
	const string m_strSlot = m_strPage + "m_vSlotItemCtrl/takedown/slot";
	const string m_strLearn = m_strPage + "m_vBeforeButton/";

	// From the town into the skill scene by the top menu's button; the group's second skill touched, learned for its gold when asked.
	static void OpenSkills(string strUser, string strNick, bool bLearn)
	{
		TestGame.EnterTown(strUser, strNick);
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Skill");
		// Slot 0 is learned with the character, at stat level 1 of 3.
		Assert.True(TestGame.Shows(m_strSlot + "0/stat0/m_LEVEL  \"1/3\""));
		if (!bLearn) return;
		Program.Execute("touch " + m_strSlot + "1");
		// Learning slot 1 costs 300 gold, so 1,000 gold become 700.
		Program.Execute("touch " + m_strLearn + "m_GOLDLEARN");
		Assert.True(TestGame.Shows(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"700\""));
	}

	[Fact]
	public void ASkillIsLearnedForItsGold()
	{
		OpenSkills("skill-learn", "SkillLearn", false);
		Program.Execute("touch " + m_strSlot + "1");
		Assert.True(TestGame.Shows(m_strLearn + "m_LEARNNEEDLEVEL  \"Can be learned from level 1.\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strLearn + "m_GOLDCOST  \"300\"", strScreen);
		Assert.Contains(m_strPage + "m_vButtonLocalize  \"Learn\"", strScreen);
		Assert.Contains(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"1,000\"", strScreen);
		Program.Execute("touch " + m_strLearn + "m_GOLDLEARN");
		Assert.True(TestGame.Shows(m_strPage + "m_vButtonLocalize  \"Level up\""));
		strScreen = TestGame.Screen();
		Assert.Contains(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"700\"", strScreen);
		Assert.Contains(m_strSlot + "1/stat0/m_LEVEL  \"1/3\"", strScreen);
		Assert.DoesNotContain(m_strSlot + "1/m_SlotLock", strScreen);
	}

	// The top menu's Life opens the shop; its Back returns to the skills, and theirs to the town.
	[Fact]
	public void TheShopsBackReturnsToTheSkills_TheirBackToTheTown()
	{
		OpenSkills("skill-back", "SkillBack", false);
		Program.Execute("touch " + m_strScene + "m_vTopMenu/Life");
		Assert.True(TestGame.Shows("/ui_scene_shop/m_vTopMenu/Back"));
		Program.Execute("touch /ui_scene_shop/m_vTopMenu/Back");
		Assert.True(TestGame.Shows(m_strSlot + "0/stat0/m_LEVEL  \"1/3\""));
		Program.Execute("touch " + m_strScene + "m_vTopMenu/Back");
		Assert.True(TestGame.RunUntil(TestGame.InTown, 30));
	}

	// The gold is spent elsewhere meanwhile (the screen still shows it): the server refuses the learning.
	[Fact]
	public void ALearningBeyondTheGoldIsRefused()
	{
		OpenSkills("skill-gold", "SkillGold", false);
		Program.Execute("touch " + m_strSlot + "1");
		Assert.True(TestGame.Shows(m_strLearn + "m_GOLDCOST  \"300\""));
		// The change is made under a lock on the state, while the screen still shows 1,000 gold.
		// 100 is below the 300 price.
		lock (TestGame.a_vServer.a_vState) TestGame.a_vServer.a_vState.FindByID("skill-gold").m_dicResources[(int)TM_ResourceType.gold] = 100;
		Program.Execute("touch " + m_strLearn + "m_GOLDLEARN");
		Assert.True(TestGame.Shows("popup_msgbox(Clone)/m_vMessageLabel  \"" + Localization.Get("text_key_ui_gold_shortage") + "\""));
		Assert.Contains(m_strPage + "m_vButtonLocalize  \"Learn\"", TestGame.Screen());
		// No learned row of skill 10102, the one in slot 1, is on the server.
		Assert.DoesNotContain(TestGame.a_vServer.a_vState.FindByID("skill-gold").m_vSKILLs, r => r["Skill ID"] == "10102" && r["Learning"] == "1");
	}

	// One skill of a group is equipped: the new one takes the first one's place.
	[Fact]
	public void ALearnedSkillIsEquippedInPlaceOfTheOtherOfItsGroup()
	{
		OpenSkills("skill-equip", "SkillEquip", true);
		Program.Execute("touch " + m_strPage + "m_vEquipCompoent");
		Assert.True(TestGame.Shows(m_strSlot + "1/m_SlotEquipState"));
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strPage + "m_vEquipState", strScreen);
		Assert.DoesNotContain(m_strSlot + "0/m_SlotEquipState", strScreen);
		// Group 101's skills are sorted by ID: the first is unequipped and the second is equipped.
		Assert.Equal(new[] { "0", "1" }, TestGame.a_vServer.a_vState.FindByID("skill-equip").m_vSKILLs.Where(r => r["Skill ID"].StartsWith("101")).OrderBy(r => r["Skill ID"]).Select(r => r["IsEquip"]));
	}

	[Fact]
	public void ASkillStatRisesForItsGold()
	{
		OpenSkills("skill-up", "SkillUp", true);
		Assert.Contains(m_strPage + "m_GOLD  \"200\"", TestGame.Screen());
		Program.Execute("touch " + m_strPage + "m_ACTIVEGOLD");
		// The raise costs 200 gold, so 700 gold become 500 and the level goes from 1/3 to 2/3.
		Assert.True(TestGame.Shows(m_strSlot + "1/stat0/m_LEVEL  \"2/3\""));
		Assert.Contains(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"500\"", TestGame.Screen());
		// The stat reaches its last level elsewhere meanwhile: the server refuses a level beyond it.
		lock (TestGame.a_vServer.a_vState) TestGame.a_vServer.a_vState.FindByID("skill-up").m_vSKILLs.Single(r => r["Skill ID"] == "10102")["StatLevel0"] = "3";
		Program.Execute("touch " + m_strPage + "m_ACTIVEODIN");
		Program.Execute("touch " + m_strScene + "m_vPopupUIs/popup_msgbox(Clone)/TwoButton/btn0");
		Assert.True(TestGame.Shows("popup_msgbox(Clone)/m_vMessageLabel  \"" + Localization.Get("text_key_ui_max_level_info") + "\""));
		// The refused raise takes no odin; 10 stay.
		Assert.Contains(m_strScene + "m_vTopMenu/m_vOdinText  \"10\"", TestGame.Screen());
	}

	// The first skill's next level needs a higher character level: no gold button, only the odin one, which asks first.
	[Fact]
	public void AStatAboveTheCharactersLevelIsRaisedOnlyWithOdin()
	{
		OpenSkills("skill-level", "SkillLevel", false);
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strPage + "m_LIMIT  \"Requires level 2\"", strScreen);
		Assert.Contains(m_strPage + "m_INACTIVEGOLD", strScreen);
		Assert.DoesNotContain(m_strPage + "m_ACTIVEGOLD", strScreen);
		Assert.Contains(m_strPage + "m_ODIN  \"2\"", strScreen);
		Program.Execute("touch " + m_strPage + "m_ACTIVEODIN");
		Assert.True(TestGame.Shows("popup_msgbox(Clone)/m_vMessageLabel  \"Raise the skill for 2 odin?\""));
		Program.Execute("touch " + m_strScene + "m_vPopupUIs/popup_msgbox(Clone)/TwoButton/btn0");
		Assert.True(TestGame.Shows(m_strSlot + "0/stat0/m_LEVEL  \"2/3\""));
		// The raise costs 2 odin, so 10 odin become 8.
		Assert.Contains(m_strScene + "m_vTopMenu/m_vOdinText  \"8\"", TestGame.Screen());
		// The odin is spent elsewhere meanwhile: the server refuses the next level's 3, and the screen offers the shop.
		lock (TestGame.a_vServer.a_vState) TestGame.a_vServer.a_vState.FindByID("skill-level").m_dicResources[(int)TM_ResourceType.odin] = 2;
		Program.Execute("touch " + m_strPage + "m_ACTIVEODIN");
		Program.Execute("touch " + m_strScene + "m_vPopupUIs/popup_msgbox(Clone)/TwoButton/btn0");
		Assert.True(TestGame.Shows("popup_msgbox(Clone)/m_vMessageLabel  \"" + Localization.Get("text_key_ui_odin_shortage") + "\""));
		Assert.Contains(m_strSlot + "0/stat0/m_LEVEL  \"2/3\"", TestGame.Screen());
	}
}
