/*
 * Instantiates the m_vActor prefab under this transform, keeping its local pose, and returns the
 * new transform, or null if unset.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Actor Desc Ctrl")]
public class TM_ActorDescCtrl : TM_SimpleComp
{
    [SerializeField]
    protected GameObject m_vActor;

    public Transform Load()
    {
        if ( m_vActor == null )
            return null;

        GameObject vActor = Instantiate(m_vActor, transform, false);
        return ( vActor == null ? null : vActor.transform );
    }
}
