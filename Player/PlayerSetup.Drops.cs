// The better-gear popup as its prefab file holds it: the equipped and the gained item, the option rows (the second
// shows the gained item's best option) and its buttons: equip the gained item, or go on to the next part.
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterDrops()
	{
		Resources.RegisterPrefab("popup_shiftitem", vOBJ =>
		{
			MonoBehaviour vShift = (MonoBehaviour)vOBJ.AddComponent(Game("TM_ShiftItemCtrl"));
			((GameObject[])Fill(vShift, "m_vOption", vOBJ, new[] { "option_up", "option_best" }))[1].AddComponent<UILabel>();
			Button(Child(vOBJ, "btn_equip"), out _).onClick.Add(new EventDelegate(vShift, "OnShiftITEM"));
			Button(Child(vOBJ, "btn_next"), out _).onClick.Add(new EventDelegate(vShift, "DoNextStep"));
			Labels(vOBJ);
		});
	}
}
