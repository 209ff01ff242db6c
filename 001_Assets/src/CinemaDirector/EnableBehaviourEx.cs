using System;
using System.Collections.Generic;
using CinemaDirector.Helpers;
using UnityEngine;


namespace CinemaDirector
{
    /// <summary>
    /// Stops or starts a behaviour.
    /// </summary>
    [CutsceneItem("Game Object", "Enable Behaviour Ex", CutsceneItemGenre.ActorItem)]
    public class EnableBehaviourEx : CinemaActorEvent, IRevertable
    {
        [SerializeField]
        private bool m_bEnable = true;					//The enabled state set on "trigger".
        private Behaviour m_vComp;
        public string m_strType;

        #region Serialized Fields
        [SerializeField]
        private RevertMode editorRevertMode;
        [SerializeField]
        private RevertMode runtimeRevertMode;
        #endregion Serialized Fields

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
                    // m_strType is a type name resolved by GetComponent(string); a name that
                    // matches nothing or a non-Behaviour component adds no entry.
                    Behaviour comp = actor.GetComponent(m_strType) as Behaviour;
                    if (comp != null)
                    {
                        // Caches each actor's enabled state as it was before Trigger, independent
                        // of m_bEnable.
                        info.Add(new RevertInfo(this, comp, "enabled", comp.enabled));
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
            // Only the last triggered actor's component is kept, and Reverse acts on that
            // component whatever actor it is passed.
            m_vComp = actor.GetComponent(m_strType) as Behaviour;
            if(m_vComp != null)
            {
                m_vComp.enabled = m_bEnable;
            }
        }

		/// <summary>
		/// Called when the cutscene goes backwards past the event..
		/// Only called once unless the event goes forwards past the trigger point.
		/// </summary>
		public override void Reverse(GameObject actor)
		{
            // Null when Trigger has not run or found no matching component.
            if (m_vComp != null)
            {
                // Writes the opposite of m_bEnable; the state cached in CacheState is restored
                // only through revert.
                m_vComp.enabled = !m_bEnable;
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
