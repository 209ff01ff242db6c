/*
 * Makes this object follow up to three cutscene track-group actors: one supplies X and Z position,
 * one supplies Y, and one supplies rotation. It runs on enable and then every frame, and any group
 * or actor left unset leaves that part of the transform unchanged.
 */
using UnityEngine;

namespace CinemaDirector
{
    public class ActorPursuer : MonoBehaviour
    {
        #region Actor track.
        [SerializeField]
        private ActorTrackGroup m_ActorPosXZ;
        [SerializeField]
        private ActorTrackGroup m_ActorPosY;
        [SerializeField]
        private ActorTrackGroup m_ActorROT;
        #endregion Actor track.

        void OnEnable()
        {
            Pursue();
        }

        void Update()
        {
            Pursue();
        }

        void Pursue()
        {
            // Starting from the current position lets axes with no source keep their value; the
            // position is assigned once after all sources are read.
            Vector3 vPOS = transform.position;

            if (m_ActorPosXZ != null && m_ActorPosXZ.Actor != null)
            {
                vPOS.x = m_ActorPosXZ.Actor.position.x;
                vPOS.z = m_ActorPosXZ.Actor.position.z;
            }

            if (m_ActorPosY != null && m_ActorPosY.Actor != null)
            {
                vPOS.y = m_ActorPosY.Actor.position.y;
            }

            if (m_ActorROT != null && m_ActorROT.Actor != null)
            {
                transform.rotation = m_ActorROT.Actor.rotation;
            }

            transform.position = vPOS;
        }
    }
}
