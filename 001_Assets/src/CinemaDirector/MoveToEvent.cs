/*
 * Moves a cutscene actor toward a target transform over the action's duration. When a curve exists
 * and the duration is positive, Trigger records the start position; otherwise it snaps the actor
 * straight onto the target. UpdateTime then lerps from that start toward the target's current
 * position, read fresh each call so a moving target is followed, and End places the actor exactly
 * on the target. CacheState records scale, rotation and position of every non-null actor so the
 * director can restore them.
 */
using UnityEngine;
using System.Collections.Generic;
using CinemaDirector.Helpers;

namespace CinemaDirector
{
    /// <summary>
    /// Moves the actor to the target position.
    /// </summary>
    [CutsceneItem("Transform", "Move To", CutsceneItemGenre.ActorItem | CutsceneItemGenre.TransformItem)]
    public class MoveToEvent : CinemaActorAction, IRevertable
    {
        /// <summary>
        /// Maps progress through the action, time divided by duration, to the interpolation factor;
        /// when it is null the move is instant.
        /// </summary>
        public AnimationCurve m_Curve;
        public Transform m_Target;
        /// <summary>
        /// Only used when there is no curve or no positive duration: it keeps the actor pinned to
        /// the target on every update.
        /// </summary>
        public bool m_Pursue;
        #region Serialized Fields
        [SerializeField]
        private RevertMode editorRevertMode;
        [SerializeField]
        private RevertMode runtimeRevertMode;
        #endregion Serialized Fields

        /// <summary>
        /// Written by Trigger and read by UpdateTime, so the eased move relies on Trigger having
        /// run first.
        /// </summary>
        private Vector3 m_StartPOS;

        #region IRevertable Functions

        /// <summary>
        /// Cache the current state of the event.
        /// </summary>
        public RevertInfo[] CacheState()
        {
            List<Transform> actors = new List<Transform>(GetActors());
            List<RevertInfo> info = new List<RevertInfo>();
            for (int i = 0; i < actors.Count; i++)
            {
                Transform actor = actors[i];
                if (actor != null)
                {
                    info.Add(new RevertInfo(this, actor, "localScale", actor.localScale));
                    info.Add(new RevertInfo(this, actor, "rotation", actor.rotation));
                    info.Add(new RevertInfo(this, actor, "position", actor.position));
                }
            }
            return info.ToArray();
        }

        #endregion IRevertable Functions

        /// <summary>
        /// Called when the cutscene goes forwards past the event.
        /// Only called once unless the event goes backwards past the trigger point.
        /// </summary>
        public override void Trigger(GameObject actor)
        {
            if (actor == null || m_Target == null)
            {
                return;
            }

            if (duration > 0 && m_Curve != null)
            {
                m_StartPOS = actor.transform.position;
            }
            else
            {
                actor.transform.position = m_Target.position;
            }
        }

        public override void UpdateTime(GameObject Actor, float time, float deltaTime)
        {
            if (Actor == null || m_Target == null)
            {
                return;
            }

            if (duration > 0 && m_Curve != null)
            {
                // For example, time 1 of duration 2 evaluates the curve at 0.5, and a linear
                // 0-to-1 curve puts the actor halfway between the start and the target;
                // Vector3.Lerp clamps curve values outside 0 to 1.
                Actor.transform.position = Vector3.Lerp(m_StartPOS, m_Target.position, m_Curve.Evaluate(time / duration));
            }
            else if (m_Pursue)
            {
                Actor.transform.position = m_Target.position;
            }
        }

        public override void End(GameObject Actor)
        {
            if (Actor == null || m_Target == null)
            {
                return;
            }

            // Ignores the curve so the action always finishes exactly on the target, even if the
            // last update stopped short of the end.
            Actor.transform.position = m_Target.position;
        }

        #region IRevertable Parameters
        /// <summary>
        /// The Revert Mode Of the Event in the CutsceneEditor.
        /// </summary>
        public RevertMode EditorRevertMode
        {
            get
            {
                return editorRevertMode;
            }
            set
            {
                editorRevertMode = value;
            }
        }

        /// <summary>
        /// The Revert Mode of the Event at runtime.
        /// </summary>
        public RevertMode RuntimeRevertMode
        {
            get
            {
                return runtimeRevertMode;
            }
            set
            {
                runtimeRevertMode = value;
            }
        }
        #endregion IRevertable Parameters
    }
}
