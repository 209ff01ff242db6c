// Stand-in for the Unity engine: MonoBehaviour, coroutines and yield instructions (not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	/// <summary>A running routine: a stack of enumerators (a yielded IEnumerator runs inside its parent).</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;          // what the routine is waiting on
		internal float m_resumeAt;       // for WaitForSeconds (game time)
		internal int m_yieldFrame;       // frame of the last yield
		internal bool m_done;

		internal Coroutine() { }

		/// <summary>Runs the routine until its next yield (or its end).</summary>
		internal void Advance()
		{
			while (!m_done)
			{
				if (m_stack.Count == 0) { m_done = true; break; }
				IEnumerator top = m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); m_done = true; break; }
				if (!more) { m_stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator inner && !(cur is CustomYieldInstruction)) { m_stack.Push(inner); continue; }
				m_wait = cur;
				m_yieldFrame = Time.frameCount;
				if (cur is WaitForSeconds w) m_resumeAt = Time.time + w.m_Seconds;
				return;
			}
			EngineCore.s_coroutines.Remove(this);
		}

		internal bool Ready(bool endOfFrame)
		{
			object w = m_wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (w)
			{
				case null: return m_yieldFrame < Time.frameCount;
				case WaitForSeconds _: return Time.time >= m_resumeAt && m_yieldFrame < Time.frameCount;
				case Coroutine c: return c.m_done;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				case AsyncOperation op: return op.isDone;
				default: return m_yieldFrame < Time.frameCount;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started;

		/// <summary>Runs the routine at once up to its first yield, then once a frame as its yields allow.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (m_gameObject == null || !m_gameObject.activeInHierarchy || m_destroyed)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = this };
			co.m_stack.Push(routine);
			EngineCore.s_coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_owner == (object)this) EngineCore.StopRoutine(routine);
		}
	}
}
