/*
 * Holds a connection end's current CSession and passes sends, shutdowns and error queries to it,
 * doing nothing while there is none. Connect stores a new session before detaching and closing the
 * old one, so the old session's Host is null by the time its CLOSE event arrives. Disconnected
 * lets go of the session in the same way. StartCheckAlive's timer sends an Alive packet to the
 * current session every KeepAlive ms, on thread-pool threads.
 */
using System;
using System.Threading;

namespace M4NetLib
{
    //A connection end that can connect again: holds the current CSession
    public class CSessionHost
    {
        public HOST_TYPE m_bHostType = HOST_TYPE.HOST_NULL;

        //Heartbeat period (ms) while StartCheckAlive is on
        public int KeepAlive { get; set; }

        CSession m_session;
        Timer m_tmAlive;

        public CSessionHost()
        {
        }

        public CSessionHost(CSession s)
        {
            m_session = s;
        }

        public void Connect(string strIP, int nPort)
        {
            CSession old = m_session;
            m_session = new CSession(this);
            if (old != null) {
                old.Detach();
                old.Close(SOCK_ERROR.NONE);
            }
            m_session.Connect(strIP, nPort);
        }

        public void Send(Int16 wID, object msg)
        {
            Send(new CPacket(wID), msg);
        }

        public void Send(CPacket packet, object msg)
        {
            // Write adds the body before SetSize, so the size that SetSize sets can cover msg.
            packet.Write(msg);
            packet.SetSize();

            // The field is read once into a local so that another thread's Disconnected cannot
            // null it between the check and the call.
            CSession s = m_session;
            if (s != null)
                s.Send(packet);
        }

        public void ShutDown(bool bForce)
        {
            CSession s = m_session;
            if (s != null)
                s.ShutDown(bForce);
        }

        //After a close: let go of the connection
        public void Disconnected()
        {
            CSession s = m_session;
            m_session = null;
            if (s != null) {
                s.Detach();     //its own close, still to come, is not this host's any more
                s.Close(SOCK_ERROR.NONE);
            }
        }

        public SOCK_ERROR GetSockError()
        {
            CSession s = m_session;
            return s != null ? s.GetSockError() : SOCK_ERROR.NONE;
        }

        //Close on our own so that the client connects again
        public void SetErrorSelf()
        {
            CSession s = m_session;
            if (s != null)
                s.Close(SOCK_ERROR.CSERROR_DISCONNECTED_BY_OWN);
        }

        public void StartCheckAlive()
        {
            // The running timer is disposed first so that a second call leaves one heartbeat, not
            // two; a KeepAlive of 0 or less starts none.
            StopCheckAlive();
            if (KeepAlive > 0)
                m_tmAlive = new Timer(OnCheckAlive, null, KeepAlive, KeepAlive);
        }

        public void StopCheckAlive()
        {
            Timer t = m_tmAlive;
            m_tmAlive = null;
            if (t != null)
                t.Dispose();
        }

        void OnCheckAlive(object state)
        {
            CSession s = m_session;
            if (s != null)
                s.Send(new CPacket((Int16)PacketID.Alive));
        }
    }
}
