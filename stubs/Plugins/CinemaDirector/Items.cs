// Stand-in for the Cinema Director cutscene plug-in (not its code): the item, track group and revert types
// that the game's cutscene items build on.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace CinemaDirector
{
	[Flags]
	public enum CutsceneItemGenre { ActorItem = 1, MecanimItem = 2, TransformItem = 4 }

	public enum RevertMode { Revert, Finalize }

	[AttributeUsage(AttributeTargets.Class)]
	public class CutsceneItemAttribute : Attribute
	{
		public CutsceneItemAttribute(string category, string label, params CutsceneItemGenre[] genres) { }
	}

	// The actor a track group plays its items on.
	public class ActorTrackGroup : MonoBehaviour
	{
		[SerializeField] private Transform actor;
		public Transform Actor { get { return actor; } set { actor = value; } }
	}

	public class MultiActorTrackGroup : MonoBehaviour
	{
		[SerializeField] private List<Transform> actors = new List<Transform>();
		public List<Transform> Actors { get { return actors; } set { actors = value; } }
	}

	// An item placed at a time on a cutscene's timeline; its actors come from the nearest track group above it.
	public abstract class CutsceneItem : MonoBehaviour
	{
		[SerializeField] protected float firetime;

		internal float a_fFireTime { get { return firetime; } }
		internal virtual float a_fEndTime { get { return firetime; } }

		public List<Transform> GetActors()
		{
			for (Transform vNode = transform; vNode != null; vNode = vNode.parent)
			{
				ActorTrackGroup vGroup = vNode.GetComponent<ActorTrackGroup>();
				if (vGroup != null)
				{
					return new List<Transform> { vGroup.Actor };
				}
				MultiActorTrackGroup vMulti = vNode.GetComponent<MultiActorTrackGroup>();
				if (vMulti != null)
				{
					return new List<Transform>(vMulti.Actors ?? new List<Transform>());
				}
			}
			return new List<Transform>();
		}
	}

	// Fires once when the cutscene's time passes its fire time.
	public abstract class CinemaActorEvent : CutsceneItem
	{
		public abstract void Trigger(GameObject actor);
		public virtual void Reverse(GameObject actor) { }
	}

	// Runs from its fire time for its duration: Trigger, UpdateTime each frame, End.
	public abstract class CinemaActorAction : CutsceneItem
	{
		[SerializeField] protected float duration;

		internal override float a_fEndTime { get { return firetime + duration; } }
		internal float a_fDuration { get { return duration; } }

		public abstract void Trigger(GameObject actor);
		public virtual void UpdateTime(GameObject actor, float time, float deltaTime) { }
		public virtual void End(GameObject actor) { }
	}

	public class CutsceneEventArgs : EventArgs { }
}

namespace CinemaDirector.Helpers
{
	// An item that can give back the state it changes: the cutscene caches it on Play and restores it on Stop.
	public interface IRevertable
	{
		RevertInfo[] CacheState();
		RevertMode EditorRevertMode { get; set; }
		RevertMode RuntimeRevertMode { get; set; }
	}

	// A member of an object and the value to put back into it.
	public class RevertInfo
	{
		readonly object m_vInstance;
		readonly string m_strMember;
		readonly object m_vValue;

		public RevertInfo(MonoBehaviour mb, object obj, string memberName, object value)
		{
			m_vInstance = obj;
			m_strMember = memberName;
			m_vValue = value;
		}

		public void Revert()
		{
			if (m_vInstance == null || (m_vInstance is UnityEngine.Object vOBJ && vOBJ == null))
			{
				return;
			}
			const BindingFlags eFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			Type vType = m_vInstance.GetType();
			PropertyInfo vProp = vType.GetProperty(m_strMember, eFlags);
			if (vProp != null && vProp.CanWrite)
			{
				vProp.SetValue(m_vInstance, m_vValue);
				return;
			}
			FieldInfo vField = vType.GetField(m_strMember, eFlags);
			if (vField != null)
			{
				vField.SetValue(m_vInstance, m_vValue);
			}
		}
	}
}
