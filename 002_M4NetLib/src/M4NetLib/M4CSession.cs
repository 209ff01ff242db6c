using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace M4NetLib
{
    //One TCP connection of a CSessionHost
    public class CSession
    {
        //Local events, posted to the callback like packets; outside the protocol ids
        public enum RO_EVENT
        {
            CONNECT = 30001,
            CLOSE = 30002,
        }

        static Action<CPacket> OnSessionEvent;

        Socket m_sock = new Socket(SocketType.Stream, ProtocolType.Tcp);
        CSessionHost m_host;
        SOCK_ERROR m_eError = SOCK_ERROR.NONE;
        readonly object m_lock = new object();

        internal CSession(CSessionHost host)
        {
            m_host = host;
        }

        public CSessionHost Host
        {
            get { return m_host; }
        }

        public static void SetEventCallback(Action<CPacket> e)
        {
            OnSessionEvent = e;
        }

        internal SOCK_ERROR GetSockError()
        {
            return m_eError;
        }

        //The host has let go of this session: its events reach a bare CSessionHost
        internal void Detach()
        {
            m_host = null;
        }

        void SetError(SOCK_ERROR e)
        {
            lock (m_lock) {
                if (m_eError == SOCK_ERROR.NONE)
                    m_eError = e;
            }
        }

        void Post(RO_EVENT e)
        {
            OnSessionEvent?.Invoke(new CPacket((Int16)e, this));
        }

        internal void Connect(string strIP, int nPort)
        {
            _ = Task.Run(() => Run(strIP, nPort));
        }

        //Connects, then receives until the connection ends; runs on network threads
        async Task Run(string strIP, int nPort)
        {
            try {
                await m_sock.ConnectAsync(strIP, nPort).ConfigureAwait(false);
            }
            catch {
                SetError(SOCK_ERROR.CONNECT);
                Closed();
                return;
            }
            Post(RO_EVENT.CONNECT);

            try {
                SetError(await ReceivePackets(m_sock, () => new CPacket(this), p => OnSessionEvent?.Invoke(p)).ConfigureAwait(false));
            }
            catch {
                SetError(SOCK_ERROR.RECEIVE);
            }
            Closed();
        }

        //Cuts what the socket receives into packets until the connection ends: RECV_ZERO when the other side
        //closes, INVALIDPACKET on a bad length (the stream can't be read further); a failed receive throws
        public static async Task<SOCK_ERROR> ReceivePackets(Socket sock, Func<CPacket> newPacket, Action<CPacket> onPacket)
        {
            CPacket recv = new CPacket();
            recv.ExpandIoBuffer(ByteHeader.BUFSIZE_CLIENT_MAX);
            recv.Rewind(0);
            while (true) {
                recv.Flush();
                int nReadBytes = await sock.ReceiveAsync(new ArraySegment<byte>(recv.GetBuffer(),
                    recv.GetReadBytes(), recv.GetBufferSize() - recv.GetReadBytes()), SocketFlags.None).ConfigureAwait(false);
                if (nReadBytes <= 0)
                    return SOCK_ERROR.RECV_ZERO;
                recv.SetReadBytes(nReadBytes);

                int nCheck;
                while ((nCheck = recv.CheckMessage()) == 0) {
                    CPacket p = newPacket();
                    p.Retrieve(recv);
                    onPacket(p);
                }
                if (nCheck == 2)
                    return SOCK_ERROR.INVALIDPACKET;
            }
        }

        void Closed()
        {
            m_sock.Close();
            Post(RO_EVENT.CLOSE);
        }

        internal void Send(CPacket packet)
        {
            if (!m_sock.Connected)
                return;
            try {
                lock (m_sock) {
                    m_sock.Send(packet.GetBuffer(), 0, packet.GetSize(), SocketFlags.None);
                }
            }
            catch {
                Close(SOCK_ERROR.CSERROR_FAIL_TO_SEND_PACKET);
            }
        }

        //bForce: close now; otherwise end sending and let the other side close
        internal void ShutDown(bool bForce)
        {
            if (bForce) {
                Close(SOCK_ERROR.ERR_DISABLE_RETRY);
                return;
            }
            try {
                m_sock.Shutdown(SocketShutdown.Send);
            }
            catch {
                Close(SOCK_ERROR.NONE);
            }
        }

        //The receive loop ends on the closed socket and posts CLOSE
        internal void Close(SOCK_ERROR e)
        {
            SetError(e);
            m_sock.Close();
        }
    }
}
