/*
 * Keeps a pausable game clock and sets Time.timeScale. Each LateUpdate starts a coroutine that, at
 * the end of the frame, adds that frame's delta to the total. The first run only marks the clock
 * as started. Every scene load resets the scale to 1 and calls Destroy on the singleton holder.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("")]
public class TM_TimeMGR : TM_Manager
{
	private static TM_SingletonOBJ<TM_TimeMGR> m_vInstance = new TM_SingletonOBJ<TM_TimeMGR>();

	protected bool m_bStarted = false;
	protected bool m_bPause = false;
	protected float m_fTime = 0f;
	
	public TM_TimeMGR()
	{
	}

	public static TM_TimeMGR	a_inst										{ get{ return m_vInstance.a_inst;			} }

	protected override void Awake()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
		base.Awake();
	}

	protected override void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
		base.OnDestroy();
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		ResetTimeScale(1.0f);
		if( m_vInstance != null )
		{
			m_vInstance.Destroy();
		}
	}

	public virtual void Initialize()
	{
		m_bStarted = false;
		m_bPause = false;
		m_fTime = 0f;
	}

	public virtual void ResetTimeScale(float fScale)
	{
		// While a_bCanUseNET is true, any requested scale is replaced with 1.
		if( TM_UIBase.a_bCanUseNET == true )
		{
			fScale = 1.0f;
		}
		Time.timeScale = fScale;
	}

	public virtual void Continue()
	{
		m_bPause = false;
	}
	
	public virtual void Pause()
	{
		m_bPause = true;
	}

	protected virtual IEnumerator UpdateTime()
	{
		yield return new WaitForEndOfFrame();
		if( m_bStarted == true )
		{
			// The delta is 0 while paused, so the total freezes.
			m_fTime += a_fDelta;
		}
		else
		{
			m_bStarted = true;
		}
	}
	
	protected override void LateUpdate()
	{
		base.LateUpdate();
		StartCoroutine(UpdateTime());
	}

	public float			a_fDelta					{ get{ return ( m_bStarted == true && m_bPause == false ) ? Time.deltaTime : 0f;	} }
	/// <summary>
	/// Adds the current frame before the end-of-frame update does: with m_fTime 0.04 and a delta of
	/// 0.02, this reads 0.06 until the coroutine adds it.
	/// </summary>
	public float			a_fTime						{ get{ return m_fTime + a_fDelta;			} }
	public bool				a_bPause					{ get{ return m_bPause;						} }
}
