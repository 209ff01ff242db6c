using UnityEngine;
using System.Collections.Generic;
using CinemaDirector.Helpers;

namespace CinemaDirector
{
	/// <summary>
	/// Used to backup the current transform of an actor for reverting, next time the cutscene is reversed
	/// past this event.
	/// </summary>
	[CutsceneItem("Transform", "Backup Transform", CutsceneItemGenre.ActorItem | CutsceneItemGenre.TransformItem)]
	public class BackupTransform : CinemaActorEvent, IRevertable
	{
        public Transform m_Transform;

        #region IRevertable Functions

		/// <summary>
		/// Cache the current state of the event.
		/// </summary>
		public RevertInfo[] CacheState()
		{
			List<Transform> actors = new List<Transform>(GetActors());
			List<RevertInfo> info = new List<RevertInfo>();
			for(int i = 0; i < actors.Count; i++)
			{
				Transform actor = actors[i];
				if(actor != null)
				{
                    // When m_Transform is set, its values are cached but applied to each actor, so
                    // every actor reverts to that one transform's scale, rotation and position.
                    Transform vTransform = m_Transform == null ? actor : m_Transform;
                    if (vTransform != null)
                    {
                        info.Add(new RevertInfo(this, actor, "localScale", vTransform.localScale));
                        info.Add(new RevertInfo(this, actor, "rotation", vTransform.rotation));
                        info.Add(new RevertInfo(this, actor, "position", vTransform.position));
                    }
				}
			}
			// Setting RestoreDIR on revert runs Restore, which resets each unit's netstick.
			info.Add(new RevertInfo(this, this, "RestoreDIR", true));
			return info.ToArray();
		}

		#endregion IRevertable Functions

		/// <summary>
		/// Called when the cutscene goes forwards past the event.
		/// Only called once unless the event goes backwards past the trigger point.
		/// </summary>
		public override void Trigger(GameObject actor)
		{

		}

		/// <summary>
		/// Reverts from the triggered state.
		/// </summary>
		protected virtual void Restore()
		{
			List<Transform> actors = new List<Transform>(GetActors());
			for(int i = 0; i < actors.Count; i++)
			{
				Transform actor = actors[i];
				if(actor != null)
				{
                    TM_AnimatableUnit unit = actor.GetComponent<TM_AnimatableUnit>();
                    // Only units whose netstick reports CanUSE are reset, using the actor's
                    // current rotation and position.
                    if (unit != null && unit.a_vNetstick != null && unit.a_vNetstick.CanUSE())
                    {
                        unit.a_vNetstick.ResetDIR(actor.rotation, actor.position);
                    }
				}
			}
		}

        #region IRevertable Functions
        public RevertMode EditorRevertMode
		{
			get
			{
				// Fixed to Revert; the setters ignore assignments, so this event reverts in the
				// editor and at runtime.
				return RevertMode.Revert;
			}
			set
			{

			}
		}

		/// <summary>
		/// The Revert Mode of the Event at runtime.
		/// </summary>
		public RevertMode RuntimeRevertMode
		{
			get
			{
				return RevertMode.Revert;
			}
			set
			{

			}
		}
		#endregion IRevertable Functions

		#region Reverting Parameters
		/// <summary>
		/// A hack to make the Directors State caching call Restore for Reverting purposes.
		/// </summary>
		public bool RestoreDIR
		{
			get
			{
				return false;
			}
			set
			{
				Restore();
			}
		}
		#endregion Reverting Parameters
	}

}
