// Stand-in for the Unity engine: MonoBehaviour, coroutines, yield instructions, Invoke (not Unity's code).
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
		internal IEnumerator m_root;
		internal string m_methodName;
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
		internal readonly List<InvokeEntry> m_invokes = new List<InvokeEntry>();

		internal sealed class InvokeEntry { public string name; public float at; public float repeat; }

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineCore.FindMethod(GetType(), methodName, value != null ? 1 : 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
			IEnumerator routine;
			try { routine = (IEnumerator)m.Invoke(this, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			return Begin(routine, methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (m_gameObject == null || !m_gameObject.activeInHierarchy || m_destroyed)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = this, m_root = routine, m_methodName = methodName };
			co.m_stack.Push(routine);
			EngineCore.s_coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in EngineCore.s_coroutines.ToArray())
				if (c.m_owner == (object)this && c.m_root == routine) EngineCore.StopRoutine(c);
		}
		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_owner == (object)this) EngineCore.StopRoutine(routine);
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineCore.s_coroutines.ToArray())
				if (c.m_owner == (object)this && c.m_methodName == methodName) EngineCore.StopRoutine(c);
		}
		public void StopAllCoroutines() => EngineCore.StopRoutines(this);

		// ---- invokes ----
		public void Invoke(string methodName, float time) => m_invokes.Add(new InvokeEntry { name = methodName, at = Time.time + time, repeat = -1f });
		public void InvokeRepeating(string methodName, float time, float repeatRate)
			=> m_invokes.Add(new InvokeEntry { name = methodName, at = Time.time + time, repeat = Mathf.Max(repeatRate, 0.0001f) });
		public void CancelInvoke() => m_invokes.Clear();
		public void CancelInvoke(string methodName) => m_invokes.RemoveAll(e => e.name == methodName);
		public bool IsInvoking() => m_invokes.Count > 0;
		public bool IsInvoking(string methodName) => m_invokes.Exists(e => e.name == methodName);
	}
}
