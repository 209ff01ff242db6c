/*
 * On Awake, replaces each actor Transform in the CinemaDirector track groups with an instance
 * spawned by the TM_ActorDescCtrl on that Transform. It then has its own descriptor spawn its
 * actor.
 */
using UnityEngine;
using CinemaDirector;


[AddComponentMenu("TMComponent/Actor Loader Ctrl")]
public class TM_ActorLoaderCtrl : TM_SimpleComp
{
    [SerializeField]
    protected CinemaDirector.MultiActorTrackGroup   m_vMultiActorGroup;
    [SerializeField]
    protected CinemaDirector.ActorTrackGroup        m_vActorGroup;
    [SerializeField]
    protected TM_ActorDescCtrl                      m_vActorDESC;

    protected override void Awake()
    {
        base.Awake();

        if ( m_vMultiActorGroup != null && m_vMultiActorGroup.Actors != null )
        {
            for ( int i = 0; i < m_vMultiActorGroup.Actors.Count; ++i )
            {
                // Entries without a TM_ActorDescCtrl become null, since Load returns null for
                // them.
                m_vMultiActorGroup.Actors[i] = Load(m_vMultiActorGroup.Actors[i]);
            }
        }

        if ( m_vActorGroup != null )
        {
            m_vActorGroup.Actor = Load(m_vActorGroup.Actor);
        }

        if ( m_vActorDESC != null )
        {
            // The returned transform is not kept; the instance stays parented under m_vActorDESC.
            m_vActorDESC.Load();
        }

    }

    protected Transform Load( Transform vActor )
    {
        if ( vActor == null )
            return null;

        TM_ActorDescCtrl vDesc = vActor.GetComponent<TM_ActorDescCtrl>();
        return ( vDesc == null ? null : vDesc.Load() );
    }
}
