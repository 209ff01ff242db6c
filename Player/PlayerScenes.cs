// The start's scenes: the scene files are not here, so each scene the game loads is built from its root
// component (and, on the same object, the UIRoot and UIPanel that NGUI screens hang from), with the few
// event wirings that the scene holds and the code leaves to it.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PlayerScenes
{
	public static void Register()
	{
		Scene("ui_scene_start", "TM_StartUI");
		Scene("ui_scene_patch", "TM_PatchUI", vUI =>
		{
			// Start runs m_vOnStartUI: the permission check; the finish object, when shown, fades and goes on to the log-in.
			Set(vUI, "m_vOnStartUI", new[] { new EventDelegate((MonoBehaviour)vUI, "CheckRuntimePermission") });
			GameObject vFinish = (GameObject)Get(vUI, "m_vFinishCtrl");
			vFinish.SetActive(false);
			TM_SceneLoader vLoader = vFinish.AddComponent<TM_SceneLoader>();
			vLoader.a_strTargetScene = "ui_scene_login";
			vFinish.AddComponent<TweenAlpha>().onFinished.Add(new EventDelegate(vLoader, "LoadScene"));
		});
		Scene("ui_scene_login", "TM_LoginUI");
		Scene("ui_scene_character", "TM_CharacterUI");
		Scene("ui_castle_town01", "TM_SquareUI");
		Scene("ui_scene_stage", "TM_StageUI");
		Scene("ui_scene_inventory", "TM_InventoryUI");
		Scene("ui_scene_shop", "TM_ShopUI");
		Scene("ui_scene_guild", "TM_GuildUI");
		Scene("ui_scene_load", "TM_LoadUI");
		foreach (string strStage in new[] { "ui_stage_1001", "ui_stage_1002", "ui_stage_1003" })
		{
			Scene(strStage, "TM_PlayUI");
		}
	}

	// The scene's root object: built inactive so that the wirings are in place before Awake, as a loaded scene's are.
	static void Scene(string strName, string strType, Action<Component> wire = null)
	{
		Type vType = typeof(TM_UIBase).Assembly.GetType(strType, true);
		SceneManager.RegisterScene(strName, vScene =>
		{
			GameObject vRoot = new GameObject(strName);
			vRoot.SetActive(false);
			vRoot.AddComponent<UIRoot>();
			vRoot.AddComponent<UIPanel>();
			Component vUI = vRoot.AddComponent(vType);
			wire?.Invoke(vUI);
			vRoot.SetActive(true);
		});
	}

	const BindingFlags m_eFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	static FieldInfo Field(object vOBJ, string strField)
	{
		for (Type t = vOBJ.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(strField, m_eFlags | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		throw new MissingFieldException(vOBJ.GetType().Name, strField);
	}
	static object Get(object vOBJ, string strField) => Field(vOBJ, strField).GetValue(vOBJ);
	static void Set(object vOBJ, string strField, object vValue) => Field(vOBJ, strField).SetValue(vOBJ, vValue);
}
