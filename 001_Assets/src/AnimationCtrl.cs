/*
 * Plays one named clip on an Animation each time the component is enabled, then disables itself
 * and the Animation once playback stops. Play only enables the component, so OnEnable restarts the
 * clip from its beginning.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Animation Ctrl")]
public class TM_AnimationCtrl : TM_Component
{
	[SerializeField] protected Animation	m_vAnimation;
	[SerializeField] protected string		m_strClipName;
	[SerializeField] protected float		m_fSpeed						= 1.0f;
	
	protected override void Update()
	{
		base.Update();

		if(m_vAnimation == null)
		{
			enabled = false;
			return;
		}
		
		if(m_vAnimation.isPlaying == false)
		{
			m_vAnimation.enabled = false;
			enabled = false;
		}
	}
	
	protected virtual void OnEnable()
	{
		// With no usable clip or a non-positive speed, nothing plays, and Update turns the
		// component off on its next frame.
		if(m_vAnimation == null 
			|| m_fSpeed <= 0f
			|| string.IsNullOrEmpty(m_strClipName) 
			|| m_vAnimation[m_strClipName] == null)
		{
			return;
		}
		
		m_vAnimation[m_strClipName].speed				= m_fSpeed;
		m_vAnimation.enabled							= true;
		m_vAnimation.Rewind();
		m_vAnimation.Play(m_strClipName, PlayMode.StopAll);
	}
	
	public virtual void Play()
	{
		enabled												= true;
	}
}
