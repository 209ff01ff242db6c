// Stand-in for the Unity engine: Animator, Animation, AnimationCurve (they hold parameters and the played state; the Animator's controller run is in AnimatorController.cs) (not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int m_tagHash;
		public int tagHash => m_tagHash;
	}

	public partial class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name ?? "") h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void SetInteger(int id, int value) => m_params[id] = value;
		public void SetInteger(string name, int value) => m_params[StringToHash(name)] = value;
		public void SetFloat(int id, float value) => m_params[id] = value;
		public float GetFloat(int id) => m_params.TryGetValue(id, out object v) && v is float f ? f : 0f;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => StateInfo(m_state);
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => StateInfo(null);
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public sealed class AnimationState
	{
		public float speed { get; set; } = 1f;
	}

	/// <summary>Plays named clips of one second at their speed (there are no clips here: any name is one).</summary>
	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		string m_playing;
		float m_playStart;

		public AnimationState this[string name] => m_states.TryGetValue(name, out AnimationState s) ? s : (m_states[name] = new AnimationState());
		public bool isPlaying => m_playing != null && (Time.time - m_playStart) * this[m_playing].speed < 1f;
		public bool Play(string name, PlayMode mode) { m_playing = name; m_playStart = Time.time; return true; }
		/// <summary>
		/// Rewind here restarts the timing of the last clip played, even one that has finished, so
		/// isPlaying can turn true again; Unity's Rewind only resets the time of the animation
		/// states and does not start a stopped clip.
		/// </summary>
		public void Rewind() => m_playStart = Time.time;
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	/// <summary>A curve through keys, evaluated as a cubic Hermite spline with the keys' tangents.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time)); }
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					float dt = b.time - a.time;
					if (dt <= 0f) return b.value;
					float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
					return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
						+ (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
				}
			return keys[keys.Length - 1].value;
		}
	}
}
