// The skill scene as its scene file holds it: the active skills' tab with its slot group, the group's two skill
// slots (each with its stat), the learning panel with its buttons, the stat-up set with its gold and odin buttons, and the equip button;
// the top menu's skill button loads it.
using System;
using System.Reflection;
using UnityEngine;

public static partial class PlayerSetup
{
	const string m_strSkillScene = "ui_scene_skill";

	static void RegisterSkill()
	{
		Scene(m_strSkillScene, "TM_SkillUI", vUI =>
		{
			TopMenu(vUI, TM_MenuStyle.Skill);
			TM_SkillTabCtrl vTab = ((TM_SkillTabCtrl[])Fill(vUI, "m_vTabCtrls", vUI.gameObject, new[] { "tab_active" }))[0];
			Set(vUI, "m_vInitalizeTab", vTab);
			// the tab's page: the active skills (the page shows and hides itself)
			UnityEngine.Object.DestroyImmediate(((Component)Get(vTab, "m_vTabComponent")).gameObject);
			GameObject vPage = Child(vTab.gameObject, "active");
			TM_GameObjCtrl vShow = vPage.AddComponent<TM_GameObjCtrl>();
			TM_SkillComponent_Active vActive = vPage.AddComponent<TM_SkillComponent_Active>();
			Set(vActive, "m_vGameObjectCtrl", vShow);
			Set(vTab, "m_vTabComponent", vActive);
			Fill(vActive, "m_vLearningComponents", vPage, new[] { "before", "after" });
			SkillTouch((GameObject)Get(vActive, "m_vEquipCompoent"), vActive, "OnEQUIP");
			// the stat-up set: its gold and odin buttons, each with the touch area that the set turns off while it waits
			TM_StrengthenSTAT vSTAT = (TM_StrengthenSTAT)Get(vActive, "m_vStrengthenSTAT");
			foreach (string strCost in new[] { "GOLD", "ODIN" })
			{
				GameObject vButton = Child(vPage, "m_ACTIVE" + strCost);
				Set(vSTAT, "m_ACTIVE" + strCost, vButton);
				SkillTouch(vButton, vActive, strCost == "GOLD" ? "OnStrengthenSTATUseGold" : "OnStrengthenSTATUseOdin");
				Set(vSTAT, strCost == "GOLD" ? "m_GoldCollider" : "m_OdinCollider", vButton.GetComponent<BoxCollider2D>());
			}
			Parts(vSTAT, vPage);
			((GameObject)Get(vSTAT, "m_INACTIVEGOLD")).AddComponent<UISprite>();
			((GameObject)Get(vSTAT, "m_INACTIVEODIN")).AddComponent<UISprite>();
			// the take-down group and its two skills, each slot touched to show it
			TM_SkillGroupCtrl vGroup = ((TM_SkillGroupCtrl[])Fill((Component)Get(vActive, "m_vSlotItemCtrl"), "m_vSKILLGROUP", ((Component)Get(vActive, "m_vSlotItemCtrl")).gameObject, new[] { "takedown" }))[0];
			FieldInfo vSlotType = Field(vGroup, "m_vSkillSlotType");
			vSlotType.SetValue(vGroup, Enum.Parse(vSlotType.FieldType, "Active_TakeDown"));
			// the page's learning panel, shown while the touched skill is not learned: its learning level, costs and buttons
			TM_SKillLearningBefore vLearn = Parts(new TM_SKillLearningBefore(), (GameObject)Get(vActive, "m_vBeforeButton"));
			SkillTouch((GameObject)Get(vLearn, "m_GOLDLEARN"), vActive, "OnGoldLearning");
			SkillTouch((GameObject)Get(vLearn, "m_ODINLEARN"), vActive, "OnOdinLearning");
			TM_SkillContent[] vContents = new TM_SkillContent[2];
			for (int i = 0; i < vContents.Length; i++)
			{
				GameObject vSlot = Child(vGroup.gameObject, "slot" + i);
				Touch(vSlot, vActive, "OnSelectItemSlot" + (i + 1)).parameters[0].obj = vGroup;
				vContents[i] = Parts(new TM_SkillContent(), vSlot);
				((UISprite)Get(vContents[i], "m_SlotSelect")).enabled = false;
				GameObject vStatOBJ = Child(vSlot, "stat0");
				TM_SkillStatComponent vStat = Parts(new TM_SkillStatComponent(), vStatOBJ);
				Set(vStat, "m_PERFORMANCE", new[] { Child(vStatOBJ, "current").AddComponent<UILabel>(), Child(vStatOBJ, "next").AddComponent<UILabel>() });
				Set(vContents[i], "m_STAT", new[] { vStat });
				Set(vContents[i], "m_LearningBefore", vLearn);
			}
			Set(vGroup, "m_vSkillContent", vContents);
			Labels(vUI.gameObject);
		});
	}

	// The top menu's skill button: a scene loader for the skill scene.
	static void SkillButton(GameObject vButton)
	{
		TM_SceneLoader vLoader = vButton.AddComponent<TM_SceneLoader>();
		vLoader.a_strTargetScene = m_strSkillScene;
		Touch(vButton, vLoader, "LoadScene");
	}

	// A button of the page: its sprite and its touch.
	static EventDelegate SkillTouch(GameObject vButton, MonoBehaviour vTarget, string strMethod)
	{
		vButton.AddComponent<UISprite>();
		return Touch(vButton, vTarget, strMethod);
	}

	// The parts of a serializable class of the scene: each reference it holds, a child object with its component.
	static T Parts<T>(T vPart, GameObject vParent)
	{
		foreach (FieldInfo f in typeof(T).GetFields(m_eFlags))
		{
			Type t = f.FieldType;
			if (f.GetValue(vPart) != null || !(t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))) continue;
			GameObject vOBJ = Child(vParent, f.Name);
			f.SetValue(vPart, t == typeof(GameObject) ? vOBJ : vOBJ.AddComponent(t == typeof(Collider2D) ? typeof(BoxCollider2D) : t));
		}
		return vPart;
	}
}
