/*
 * Keeps per-instance audio sources in check when they wake. Every control registers itself in a
 * static table, which ResetPitch walks to apply a global pitch to those that follow time scale. A
 * sound plays only if the active listener is within 17 units, and for each clip just one instance
 * may start within 0.1 seconds, tracked in a second static table keyed by the clip's instance id.
 * OnDestroy releases that clip lock only if this instance holds it, then unregisters.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/Audio Ctrl")]
public class TM_AudioCtrl : TM_SimpleComp
{
protected static Dictionary<int, TM_AudioCtrl> m_dicAudioCtrl	= new Dictionary<int, TM_AudioCtrl>();
protected static Dictionary<int, TM_AudioCtrl> m_dicLOCK         = new Dictionary<int, TM_AudioCtrl>();

[SerializeField]
protected	AudioSource	m_vAudio         = null;
[SerializeField]
protected   bool		m_bUseTimeScale  = true;

protected   float       m_fTimeAwake     = 0.0f;

/// <summary>
/// Stored squared so it can be compared with sqrMagnitude: a listener 10 units away gives 100 and
/// plays, one 20 units away gives 400 and is muted.
/// </summary>
protected const float   m_fMuteDIST      = 17.0f * 17.0f;
protected const float   m_fTimeLOCK      = 0.1f;

/// <summary>
/// Last pitch passed to ResetPitch, shared by all controls.
/// </summary>
protected static float  m_fPitch         = 1.0f;

#region ACCESSOR_PROPERTY

public static float a_fPitch
{
     get{return(m_fPitch);                 }
     set{     ResetPitch(value);           }
} //! a_fPitch

#endregion // ACCESSOR_PROPERTY

#region UNITY_LOOP

protected override void Awake()
{
    m_dicAudioCtrl.Add( GetInstanceID(), this );
    m_fTimeAwake = Time.time;

    if( m_vAudio != null )
    {
        if( m_vAudio.clip != null  )
        {
            if( TM_ListnerCtrl.a_vActiveListner != null )
            {
                if( ( TM_ListnerCtrl.a_vActiveListner.transform.position-transform.position ).sqrMagnitude 
                    < m_fMuteDIST )
                {
                    // The lock is per clip asset, so different controls playing the same clip
                    // share it.
                    int _iInstID = m_vAudio.clip.GetInstanceID();
                    if( m_dicLOCK.ContainsKey( _iInstID ) == true )
                    {
                        TM_AudioCtrl _vAudio = m_dicLOCK[ _iInstID ];
                        // A newcomer takes the lock only if the holder is gone or woke over 0.1 s
                        // earlier; holder at 2.00 s, newcomer at 2.05 s is disabled, at 2.15 s it
                        // takes over.
                        if( _vAudio == null || 
                            m_fTimeAwake > _vAudio.m_fTimeAwake+m_fTimeLOCK )
                                 m_dicLOCK[ _iInstID ] = this;
                        else m_vAudio.enabled      =  false;
                    }
                    else
                    {
                        m_dicLOCK.Add( _iInstID, this );
                    }
                }
                else m_vAudio.enabled = false;
            }
            else m_vAudio.enabled = false;
        }
        else m_vAudio.enabled = false;
    }

    base.Awake();
} //! Awake()

protected override void OnDestroy()
{
    if( m_vAudio != null )
    {
        if( m_vAudio.clip != null )
        {
            int _iInstID = m_vAudio.clip.GetInstanceID();
            // Only the current holder removes the entry, so destroying a blocked duplicate leaves
            // the active lock in place.
            if( m_dicLOCK.ContainsKey( _iInstID ) && 
                m_dicLOCK[ _iInstID ] == this )
            {
                m_dicLOCK.Remove( _iInstID );
            }
        }
    }

    m_dicAudioCtrl.Remove( GetInstanceID() );
    base.OnDestroy();
} //! OnDestroy()

#endregion // UNITY_LOOP

#region FUNCTION_MEMBER

protected static void ResetPitch( float fPitch )
{
    foreach( TM_AudioCtrl _vCtrl in m_dicAudioCtrl.Values )
    {
        // Controls with m_bUseTimeScale off keep their own pitch.
        if( _vCtrl != null && _vCtrl.m_vAudio != null && _vCtrl.m_bUseTimeScale )
        {
            _vCtrl.m_vAudio.pitch = fPitch;
        }
    }

    m_fPitch = fPitch;	
} //! ResetPitch()

#endregion //!FUNCTION_MEMBER
} //! end TMComponent
