/*
 * Lazy singleton that merges registered progress sources into one loading fraction: the slowest of
 * the manual values, downloads and async operations, mapped into the window from MIN to MIN+RANGE.
 * Init clears all sources and sets both windows.
 */
using UnityEngine;
using System.Collections.Generic;

public class TM_Progress
{
	static private TM_Progress	m_inst = null;
	private List<TM_ProgressValue>	m_vVALUEs = new List<TM_ProgressValue>();
	private List<TM_WWW>			m_vWWWs = new List<TM_WWW>();
	private List<AsyncOperation>	m_vOPs = new List<AsyncOperation>();
	private float					m_fWWW_RANGE	= 1;
	private float					m_fWWW_MIN;
	private float					m_fRANGE		= 1;
	private float					m_fMIN;

	static public TM_Progress a_inst
	{
		get{
			if(m_inst == null)
				m_inst = new TM_Progress();
			return m_inst;
		}
	}

	public void Init(float fMIN,float fRANGE,float fWWW_MIN,float fWWW_RANGE)
	{
		Clear();

		// The range is trimmed to 1-MIN before MIN itself is clamped to 0..1; for example MIN 0.4
		// with RANGE 0.8 gives a range of 0.6.
		m_fWWW_RANGE = (fWWW_MIN+fWWW_RANGE > 1) ? 1-fWWW_MIN : fWWW_RANGE;
		m_fWWW_MIN = fWWW_MIN < 0 ? 0 : fWWW_MIN > 1 ? 1 : fWWW_MIN;

		m_fRANGE = (fMIN+fRANGE > 1) ? 1-fMIN : fRANGE;
		m_fMIN = fMIN < 0 ? 0 : fMIN > 1 ? 1 : fMIN;
	}

	public void Clear()
	{
		m_vVALUEs.Clear();
		m_vWWWs.Clear();
		m_vOPs.Clear();
	}

	public void Add(TM_ProgressValue vValue)
	{
		if(vValue != null)
			m_vVALUEs.Add(vValue);
	}

	public void Add(TM_WWW vWWW)
	{
		if(vWWW != null && !string.IsNullOrEmpty(vWWW.a_strURL))
			m_vWWWs.Add(vWWW);
	}

	public void Add(AsyncOperation vOP)
	{
		if(vOP != null && !vOP.isDone)
			m_vOPs.Add(vOP);
	}

	protected float GetValue()
	{
		// The result is the minimum across all sources starting from 1, so with none registered it
		// is MIN+RANGE.
		float fVALUE = 1;
		float fMIN = 1;

		for(int i=0;i<m_vVALUEs.Count;i++)
		{
			if(m_vVALUEs[i] != null && fMIN > m_vVALUEs[i].a_fValue)
				fMIN = m_vVALUEs[i].a_fValue;
		}

		for(int i=0;i<m_vWWWs.Count;i++)
		{
			if(m_vWWWs[i] != null)
			{
				// Finished or URL-less entries are nulled rather than removed, so the list keeps
				// its size and they stop counting.
				if(string.IsNullOrEmpty(m_vWWWs[i].a_strURL))
				{
					m_vWWWs[i] = null;
					continue;
				}

				// Downloads map into their own window first; WWW_MIN 0.2, WWW_RANGE 0.5 and
				// progress 0.4 give 0.4.
				fVALUE = m_fWWW_MIN + m_fWWW_RANGE*m_vWWWs[i].a_fProgress;
				if(fMIN > fVALUE)
					fMIN = fVALUE;
			}
		}

		for(int i=0;i<m_vOPs.Count;i++)
		{
			if(m_vOPs[i] != null)
			{
				if(m_vOPs[i].isDone)
				{
					m_vOPs[i] = null;
					continue;
				}

				if(fMIN > m_vOPs[i].progress)
					fMIN = m_vOPs[i].progress;
			}
		}

		// Example: MIN 0.1, RANGE 0.8 and slowest source 0.5 give 0.5.
		return m_fMIN+m_fRANGE*fMIN;
	}

	public float a_fValue
	{
		get{return GetValue();}
	}
}

public class TM_ProgressValue
{
	private float	m_fValue;

	public float a_fValue
	{
		get{return m_fValue;}
		set{m_fValue = value;}
	}
}
