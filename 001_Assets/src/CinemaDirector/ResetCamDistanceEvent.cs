/*
 * Eases the a_fDistance value of every TM_CameraCtrl on an actor or its descendants toward
 * m_Distance over the action's duration. Trigger collects the controllers into m_vCameraCtrls. If
 * a curve exists and the duration is positive, it remembers a start distance; otherwise it sets
 * the target distance at once. UpdateTime writes one curve-driven distance to all cached
 * controllers, and End sets them all to m_Distance. CacheState records each controller's current
 * distance so the director can restore it when reverting.
 */
using UnityEngine;
using System.Collections.Generic;
using CinemaDirector.Helpers;

namespace CinemaDirector
{
    /// <summary>
    /// Sets the distance of the actor's camera controllers.
    /// </summary>
    [CutsceneItem("Camera", "Reset Camera Distance", CutsceneItemGenre.ActorItem | CutsceneItemGenre.TransformItem)]
    public class ResetCamDistanceEvent : CinemaActorAction, IRevertable
    {
        public AnimationCurve m_Curve;
        public float m_Distance;

        #region Serialized Fields
        [SerializeField]
        private RevertMode editorRevertMode;
        [SerializeField]
        private RevertMode runtimeRevertMode;
        #endregion Serialized Fields

        /// <summary>
        /// Stays null until Trigger runs, and while it is null UpdateTime and End do nothing.
        /// </summary>
        private TM_CameraCtrl[] m_vCameraCtrls;
        /// <summary>
        /// A single start value shared by all cached controllers.
        /// </summary>
        private float m_fStartDistance;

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
                    // Searches the actor itself and its descendants, so controllers nested
                    // anywhere under the actor are captured.
                    TM_CameraCtrl[] temp = actor.GetComponentsInChildren<TM_CameraCtrl>();
                    if (temp != null)
                    {
                        for (int j = 0; j < temp.Length; j++)
                        {
                            if(temp[j] != null)
                            {
                                info.Add(new RevertInfo(this, temp[j], "a_fDistance", temp[j].a_fDistance));
                            }
                        }
                    }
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
            if (actor == null)
            {
                return;
            }

            m_vCameraCtrls = actor.GetComponentsInChildren<TM_CameraCtrl>();
            if (m_vCameraCtrls == null)
            {
                return;
            }

            // With several controllers the loop overwrites m_fStartDistance on each pass, so the
            // last controller's distance becomes the start value used for all of them.
            for (int i = 0; i < m_vCameraCtrls.Length; i++)
            {
                if (duration > 0 && m_Curve != null)
                {
                    m_fStartDistance = m_vCameraCtrls[i].a_fDistance;
                }
                else
                {
                   // Instant case: the target distance is applied here and UpdateTime later skips
                   // its work.
                   m_vCameraCtrls[i].a_fDistance = m_Distance;
                }
            }
        }

        public override void UpdateTime(GameObject Actor, float time, float deltaTime)
        {
            // Also skips the instant case, where Trigger has already written the final distance.
            if (m_vCameraCtrls == null || duration <= 0 || m_Curve == null)
            {
                return;
            }

            // With start 10, target 4, duration 2 and a linear 0-to-1 curve, time 0.5 gives a
            // factor of 0.25, so the distance is 10 + (4 - 10) * 0.25 = 8.5; Mathf.Lerp clamps the
            // factor to 0 to 1.
            float fDistance = Mathf.Lerp(m_fStartDistance, m_Distance, m_Curve.Evaluate(time / duration));
            for (int i = 0; i < m_vCameraCtrls.Length; i++)
            {
                m_vCameraCtrls[i].a_fDistance = fDistance;
            }
        }

        public override void End(GameObject Actor)
        {
            if (m_vCameraCtrls == null)
            {
                return;
            }

            // Writes the exact target so the final distance does not depend on the last sampled
            // time.
            for (int i = 0; i < m_vCameraCtrls.Length; i++)
            {
                m_vCameraCtrls[i].a_fDistance = m_Distance;
            }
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
