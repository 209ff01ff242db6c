// The inventory, as the Player reaches it from the town: the inventory button opens the item list (a new character
// owns its two start items and five spare ones),
// the equip slots and the character's stats.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("CSession")]
public class InventoryTests
{
	const string m_strScene = "/ui_scene_inventory/";

	static bool IsOpen() => Object.FindObjectsOfType<MonoBehaviour>().Any(m => m.GetType().Name == "TM_InventoryUI" && m.enabled);

	// From the town into the inventory, as the top menu's button does.
	static string OpenInventory(string strUser, string strNick)
	{
		TestGame.EnterTown(strUser, strNick);
		Program.Execute("call TM_SquareUI.OpenInventory");
		Assert.True(TestGame.RunUntil(() => IsOpen() && System.Text.RegularExpressions.Regex.IsMatch(TestGame.Screen(), "m_vItemCount  \"[0-9]"), 30));
		return TestGame.Screen();
	}

	[Fact]
	public void TheInventoryShowsTheItemCountTheEquippedItemsAndTheCharacter()
	{
		string strScreen = OpenInventory("inv-open", "InvOpen");
		Assert.Contains(m_strScene + "m_vItemCount  \"7/50\"", strScreen);
		Assert.Contains(m_strScene + "characterinfo/m_vName  \"InvOpen\"", strScreen);
		Assert.Contains(m_strScene + "characterinfo/m_vLevel  \"Lv. 1\"", strScreen);
		Assert.Contains(m_strScene + "equip_weapon/m_vItemName  \"" + Localization.Get("text_key_item_1001") + "\"", strScreen);
	}
}
