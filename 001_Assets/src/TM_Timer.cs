/*
 * Counts down a configurable time and runs the attached EventDelegates when it reaches zero,
 * either once or repeatedly when auto reset is on. ResetTimer arms the countdown. UpdateTimer,
 * called every frame, subtracts either the game time manager's delta or Unity's frame delta.
 */
using UnityEngine;
using System;

[Serializable]
public class TM_Timer
{
	[SerializeField]			protected EventDelegate[] m_vDelegates;
	[SerializeField]			protected bool m_bUseGameTime;
	[SerializeField]			protected bool m_bAutoReset;

	[SerializeField]			protected float m_fTime = 1.0f;

	/// <summary>
	/// Starts at 0, so a timer without auto reset does nothing until ResetTimer is called.
	/// </summary>
	protected float m_fRemain;

	public EventDelegate[] a_vDelegates		{	get { return m_vDelegates; }	set {m_vDelegates = value; }	}
	public bool a_bUseGameTime				{	get { return m_bUseGameTime; }	set {m_bUseGameTime = value; }	}
	public bool a_bAutoReset				{	get { return m_bAutoReset; }	set {m_bAutoReset = value; }	}
	public float a_fTime					{	get { return m_fTime; }			set {m_fTime = value; }	}

	protected virtual void ExecDelegates()
	{
		if (m_vDelegates == null)	return;
		for (int i = 0; i < m_vDelegates.Length; ++i)
		{
			if (m_vDelegates[i] != null)	m_vDelegates[i].Execute();
		}
	}

	public virtual void UpdateTimer()
	{
		if (m_bAutoReset == false &&
			m_fRemain <= 0.0f)		return;

		m_fRemain -= m_bUseGameTime ?
					 TM_TimeMGR.a_inst.a_fDelta :
					 Time.deltaTime;

		if (m_fRemain <= 0.0f) {
			ExecDelegates();
			// Adding rather than assigning keeps the overshoot. For example, with a time of 1.0,
			// 0.1 left and a delta of 0.3, the timer fires and restarts at 0.8.
			if (m_bAutoReset)	m_fRemain += m_fTime;
		}
	}

	public virtual void ResetTimer()
	{
		// A zero or negative time fires the delegates at once on reset.
		if (m_fTime <= 0.0f)	ExecDelegates();
		m_fRemain = m_fTime;
	}
}
