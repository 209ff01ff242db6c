// The battlefield: the town NPC's prepare popup (the NPC's talk, a button per difficulty, touched to choose it, in the
// chosen and the other colour, and its lock, the labels, the invite marks, the start with the stage it loads, the
// exit), the battlefield stage scene.
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterBattlefield()
	{
		Resources.RegisterPrefab("battlefield_prepare_popup", vOBJ =>
		{
			vOBJ.SetActive(false);
			TM_SimpleComp vCtrl = (TM_SimpleComp)vOBJ.AddComponent(Game("TM_BattlefieldPrepareCtrl"));
			Set(vCtrl, "m_vNpcTalks", new[] { "text_key_battlefield_npc_talk_0" });
			string[] vLevels = Names(typeof(TM_Difficulty));
			foreach (GameObject vOpen in (GameObject[])Fill(vCtrl, "m_vDifficultyOPENs", vOBJ, Prefix("difficulty_", vLevels)))
			{
				vOpen.AddComponent<UISprite>();
				Touch(vOpen, vCtrl, "OnSelectDifficulty").parameters[0].obj = vOpen;
			}
			foreach (GameObject vLock in (GameObject[])Fill(vCtrl, "m_vDifficultyLOCKs", vOBJ, Prefix("lock_", vLevels)))
			{
				vLock.AddComponent<UISprite>().spriteName = "icon_lock";
				Touch(vLock, vCtrl, "OnDifficultyLockNotice").parameters[0].obj = vLock;
			}
			Set(vCtrl, "m_vColor", new Color32[] { new Color32(255, 255, 255, 255), new Color32(128, 128, 128, 255) });
			Fill(vCtrl, "m_vLabels", vOBJ, Names(vCtrl.GetType().GetNestedType("TM_BattlefieldPrepareLabel", m_eFlags)));
			// the mark shown (invites allowed or not), touched, sets the other and shows it
			GameObject[] vAllows = (GameObject[])Fill(vCtrl, "m_vInviteAllow", vOBJ, new[] { "invite_on", "invite_off" });
			for (int i = 0; i < 2; i++)
			{
				vAllows[i].AddComponent<UISprite>().spriteName = "icon_check_" + vAllows[i].name;
				EventDelegate vSet = Touch(vAllows[i], vCtrl, "SetAllowInvite");
				vSet.parameters[0].obj = vAllows[i];
				vAllows[i].GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(vAllows[i].AddComponent<TM_GameObjCtrl>(), "Disable"));
			}
			for (int i = 0; i < 2; i++)
				vAllows[i].GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(vAllows[1 - i].GetComponent<TM_GameObjCtrl>(), "Enable"));
			Touch(((TM_StageCtrl)Get(vCtrl, "m_vStageCtrl")).gameObject, vCtrl, "OnStartBattlefield");
			Touch(Child(vOBJ, "exit"), vCtrl, "CloseBattlefieldPrepare");
			vOBJ.SetActive(true);
		});
		Scene("ui_stage_battlefield", "TM_PlayUI", NoMenu);
	}
}
