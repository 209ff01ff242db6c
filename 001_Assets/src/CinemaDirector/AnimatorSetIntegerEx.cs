using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CinemaDirector.Helpers;

namespace CinemaDirector
{
	/// <summary>
	/// Event for setting an Animators Integer.
	/// </summary>
	[CutsceneItem("Animator", "Set Integer Ex", CutsceneItemGenre.ActorItem | CutsceneItemGenre.MecanimItem)]
	public class AnimatorSetIntegerEx : CinemaActorEvent, IRevertable
	{
		#region Fields
		public string IntName;								// The name of the parameter.
		public int m_OnTrigger;								// The actual parameter to set.
        public int m_OnTriggerEOF;                          // The actual parameter to set.
        public int m_OnRevert;								// The actual parameter to set.
        public int m_OnRevertEOF;                           // The actual parameter to set.
        /// <summary>
        /// When false, only the first value is written and the second frame is not waited.
        /// </summary>
        public bool m_UseOnTriggerEOF = true;
        public bool m_UseOnRevertEOF = true;
        #endregion Fields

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
			// On revert RestoreINT is set to true, which runs Restore; no Animator value is
			// cached, so the revert values always come from m_OnRevert and m_OnRevertEOF.
			return new RevertInfo[] {
				new RevertInfo(this, this, "RestoreINT", true)
				};
		}

		#endregion IRevertable Functions

		/// <summary>
		/// Called when the cutscene goes forwards past the event.
		/// Only called once unless the event goes backwards past the trigger point.
		/// </summary>
		public override void Trigger(GameObject actor)
		{
			if(actor == null)
			{
				return;
			}

            SetINT(actor.GetComponent<Animator>(), m_OnTrigger, m_OnTriggerEOF, m_UseOnTriggerEOF);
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
					Animator anim = actor.GetComponent<Animator>();
					if(anim != null)
					{
                        SetINT(anim, m_OnRevert, m_OnRevertEOF, m_UseOnRevertEOF);
					}
				}
			}
		}

        protected virtual void SetINT(Animator vAnimator, int iValue, int iEOF, bool bUseEOF)
        {
            // The coroutine is owned by the current UI behaviour, so it stops if that object is
            // disabled or destroyed before its frames pass.
            TM_UIBase.a_vCurrentUI.StartCoroutine(SetInteger(vAnimator, IntName, iValue, iEOF, bUseEOF));
        }

        protected static IEnumerator SetInteger(Animator vAnimator, string strIntName, int iValue, int iEOF, bool bUseEOF)
        {
            if (vAnimator == null)
            {
                yield break;
            }
            // Waiting one frame means the value lands a frame after Trigger or Restore.
            yield return null;
            vAnimator.SetInteger(strIntName, iValue);

            if (!bUseEOF)
            {
                yield break;
            }
            // The EOF value is written one frame after the main value, so the Animator holds
            // iValue for a single frame before it switches; e.g. 3 for one frame, then 0.
            yield return null;
            vAnimator.SetInteger(strIntName, iEOF);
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

		#region Reverting Parameters
		/// <summary>
		/// A hack to make the Directors State caching check Animators for Reverting purposes.
		/// </summary>
		public bool RestoreINT
		{
			get
			{
				// Always false; the property exists only so that its setter runs Restore.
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
