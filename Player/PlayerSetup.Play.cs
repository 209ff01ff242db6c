// The models a stage puts on the field: each is its unit component on a blank body with the parts the code reaches
// through the prefab (the collider host that names the unit, a body collider that takes hits, a weapon collider that
// the attack clips switch on) and the placeholder animator controller: the code's state tags and timings, no art.
using System;
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterPlay()
	{
		foreach (string strModel in new[] { "char_berserker", "char_assassin", "char_warlock" })
		{
			// the name plate comes from the field's gauge prefab, not from a pre-made object
			Resources.RegisterPrefab(strModel, vOBJ => { TM_CharacterCtrl vChar = vOBJ.AddComponent<TM_CharacterCtrl>(); Set(vChar, "m_vDynamicGaugeObject", null); Unit(vChar); });
		}
		Resources.RegisterPrefab("mon_goblin", vOBJ => Unit(vOBJ.AddComponent<TM_MonsterCtrl>()));
		// The cutscene the skill clip hands to its unit's cutscene controller (a second long), played when the unit lets clip events run it.
		Resources.RegisterPrefab("cutscene_skill", vOBJ => Set(vOBJ.AddComponent<CinemaDirector.Cutscene>(), "duration", 1f));
		m_vSkillCutscene.objectReferenceParameter = Resources.Load<GameObject>("cutscene_skill");
	}

	// The placeholder controller of every model: the layer-0 states tagged with TM_AnimatableUnit's state codes,
	// entered from any state when m_iAnimState holds the code (walk and dash from idle by m_iMoveState); the timed ones go back to idle at their end, die goes
	// to dead; the attack and skill clips switch the weapon on and off, the skill clip also runs the unit's cutscene.
	static readonly AnimationEvent m_vSkillCutscene = Event("ExecCutscene", 0.1f);
	static readonly RuntimeAnimatorController m_vUnitController = new RuntimeAnimatorController
	{
		states = new[]
		{
			State(TM_AnimatableUnit.m_iAnimIdle, 0f, null),
			Move(TM_MoveableUnit.m_iAnimMove),
			Move(TM_MoveableUnit.m_iAnimDash),
			State(TM_MoveableUnit.m_iAnimDodge, 0.5f, "0"),
			State(TM_AnimatableUnit.m_iAnimSpawn, 0.5f, "0"),
			State(TM_AnimatableUnit.m_iAnimAttack, 0.8f, "0", Event("EnableWeapon", 0.3f, 0), Event("DisableWeapon", 0.5f)),
			State(TM_AnimatableUnit.m_iAnimGrab, 1f, "0"),
			State(TM_AnimatableUnit.m_iAnimSkill, 1.2f, "0", m_vSkillCutscene, Event("EnableWeapon", 0.4f, 0), Event("DisableWeapon", 0.8f)),
			State(TM_AnimatableUnit.m_iAnimHit, 0.4f, "0"),
			State(TM_AnimatableUnit.m_iAnimDoHit, 0.4f, "0"),
			State(TM_AnimatableUnit.m_iAnimPowerHit, 0.6f, "0"),
			State(TM_AnimatableUnit.m_iAnimDoPowerHit, 0.6f, "0"),
			State(TM_AnimatableUnit.m_iAnimGrabHit, 1f, "0"),
			State(TM_AnimatableUnit.m_iAnimDie, 1f, "410"),
			State(TM_MoveableUnit.m_iAnimFall, 1f, "0"),
			State(TM_AnimatableUnit.m_iAnimDead, 0f, null),
			State(TM_AnimatableUnit.m_iAnimCancel, 0.3f, "0"),
		}
	};

	static AnimatorState State(int iCode, float fLength, string strExit, params AnimationEvent[] vEvents) => new AnimatorState
	{
		name = iCode.ToString(), tag = iCode.ToString(), length = fLength, exitState = strExit,
		anyStateParameter = iCode == TM_AnimatableUnit.m_iAnimDead ? null : "m_iAnimState", anyStateValue = iCode, events = vEvents
	};

	// Idle to walk or dash while m_iMoveState holds its code, back to idle when it is 0.
	static AnimatorState Move(int iCode) => new AnimatorState
	{
		name = iCode.ToString(), tag = iCode.ToString(), anyStateParameter = "m_iMoveState", anyStateValue = iCode, fromState = "0",
		exitState = "0", exitParameter = "m_iMoveState", exitValue = 0
	};

	static AnimationEvent Event(string strName, float fTime, int? iParam = null)
		=> new AnimationEvent { functionName = strName, time = fTime, intParameter = iParam ?? 0, hasIntParameter = iParam.HasValue };

	// A unit model: the controller, its immortal effect off, the collider host naming the unit, a body collider (1 x 2 x 1) and a weapon
	// collider reaching 2.5 ahead, switched off until a clip switches it on.
	static void Unit(TM_UnitBase vUnit)
	{
		vUnit.GetComponent<Animator>().runtimeAnimatorController = m_vUnitController;
		((GameObject)Get(vUnit, "m_vImmotalFX")).SetActive(false);
		TM_ColliderHostCtrl vHost = (TM_ColliderHostCtrl)Get(vUnit, "m_vColliderHost");
		Wire(vHost, "m_vHostUnit", vUnit);
		HitBox(vUnit.gameObject, "body", vHost, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f));
		TM_ColliderCtrl vWeapon = HitBox(vUnit.gameObject, "weapon", vHost, new Vector3(0f, 1f, 1.25f), new Vector3(2f, 2f, 2.5f));
		vWeapon.a_bIsWeapon = true;
		Set(vWeapon, "m_iHitAnimState", TM_AnimatableUnit.m_iAnimHit);
		vWeapon.EnableCollider(false);
		Set(vUnit, "m_vWeapons", new[] { vWeapon });
	}

	static TM_ColliderCtrl HitBox(GameObject vParent, string strName, TM_ColliderHostCtrl vHost, Vector3 vCenter, Vector3 vSize)
	{
		GameObject vOBJ = Child(vParent, strName);
		BoxCollider vBox = vOBJ.AddComponent<BoxCollider>();
		vBox.isTrigger = true;
		vBox.center = vCenter;
		vBox.size = vSize;
		TM_ColliderCtrl vCtrl = vOBJ.AddComponent<TM_ColliderCtrl>();
		Wire(vCtrl, "m_vColliderHost", vHost);
		Wire(vCtrl, "m_vMissileCtrl", null);
		return vCtrl;
	}

	// Sets a reference field in place of the blank child the engine filled it with.
	static void Wire(Component vCTRL, string strField, Component vValue)
	{
		if (Get(vCTRL, strField) is Component vFilled && vFilled.gameObject.name == strField) UnityEngine.Object.DestroyImmediate(vFilled.gameObject);
		Set(vCTRL, strField, vValue);
	}
}
