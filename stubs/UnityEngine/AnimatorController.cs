// Stand-in for the Unity engine: animator controllers and their run (not Unity's code). A controller is a list of
// layer-0 states: each has a tag, a clip length, a transition into it taken when an int parameter equals a value (from
// any state, never into the state it is in, or from one named state), a transition out of it at exit time or when an
// int parameter equals a value, and clip events sent to the object's scripts as their time passes (with their int or object parameter). Transitions take no time, so no next state is ever reported.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName;
		public float time;
		public int intParameter;
		public bool hasIntParameter;
		public Object objectReferenceParameter;
	}

	public sealed class AnimatorState
	{
		public string name;
		public string tag;
		/// <summary>The clip's length in seconds; 0 loops (no exit time).</summary>
		public float length;
		/// <summary>Any State → this state when the int parameter holds this value (no parameter: no such transition).</summary>
		public string anyStateParameter;
		public int anyStateValue;
		/// <summary>The one state the transition into this one starts from (null: Any State).</summary>
		public string fromState;
		/// <summary>The state entered at exit time, or when the exit parameter holds the exit value (null: stays).</summary>
		public string exitState;
		public string exitParameter;
		public int exitValue;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	public class RuntimeAnimatorController : Object
	{
		/// <summary>The first state is the default one.</summary>
		public AnimatorState[] states = new AnimatorState[0];
	}

	public partial class Animator
	{
		static readonly List<Animator> s_all = new List<Animator>();
		RuntimeAnimatorController m_controller;
		AnimatorState m_state;
		float m_stateTime;

		public Animator() { s_all.Add(this); }

		public RuntimeAnimatorController runtimeAnimatorController { get => m_controller; set { m_controller = value; m_state = null; } }
		public float speed { get; set; } = 1f;

		int GetInteger(string name) => m_params.TryGetValue(StringToHash(name), out object v) && v is int i ? i : 0;

		AnimatorStateInfo StateInfo(AnimatorState s) => new AnimatorStateInfo { m_tagHash = s == null ? 0 : StringToHash(s.tag) };

		/// <summary>The animation step of a frame (after Update, before LateUpdate): every active animator with a controller.</summary>
		internal static void UpdateAll(float dt)
		{
			s_all.RemoveAll(a => a.m_destroyed);
			foreach (Animator a in s_all.ToArray())
				if (a.m_controller != null && a.isActiveAndEnabled) a.Step(dt * a.speed);
		}

		void Step(float dt)
		{
			if (m_state == null) Enter(m_controller.states.Length > 0 ? m_controller.states[0] : null);
			if (m_state == null) return;
			float from = m_stateTime;
			m_stateTime += dt;
			AnimatorState state = m_state;
			foreach (AnimationEvent e in state.events)
				if (e.time >= from && e.time < m_stateTime && m_state == state && !m_destroyed)
				{
					if (e.hasIntParameter) EngineCore.Message(gameObject, e.functionName, e.intParameter, SendMessageOptions.DontRequireReceiver);
					else EngineCore.Message(gameObject, e.functionName, e.objectReferenceParameter, SendMessageOptions.DontRequireReceiver);
				}
			foreach (AnimatorState s in m_controller.states)
				if (s != m_state && s.anyStateParameter != null && (s.fromState == null || s.fromState == m_state.name) && GetInteger(s.anyStateParameter) == s.anyStateValue) { Enter(s); return; }
			if (m_state.exitState != null && (m_state.exitParameter != null ? GetInteger(m_state.exitParameter) == m_state.exitValue : m_state.length > 0f && m_stateTime >= m_state.length))
				Enter(System.Array.Find(m_controller.states, s => s.name == m_state.exitState));
		}

		internal void Reset() { m_params.Clear(); m_state = null; }

		void Enter(AnimatorState s)
		{
			m_state = s;
			m_stateTime = 0f;
		}
	}
}
