/*
 * Receives and sends packets over one UDP socket. ListenFrom binds a port, prepares a receive
 * packet at the maximum buffer size with its cursor at 0, and starts an asynchronous receive. Each
 * completion appends the datagram's bytes, passes at most one complete message to the static
 * callback with the sender's endpoint in m_pObject, and starts the next receive. Socket errors
 * other than ConnectionReset, and send failures, reach the same callback as a CloseSession packet,
 * so SetEventCallback must be called before any traffic.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace M4NetLib
{
    public class CUdpSession
    {
        Socket m_sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        CPacket m_recv;
        EndPoint m_ep;
        IPEndPoint m_rep;
        /// <summary>
        /// Shared by every instance; set through SetEventCallback and invoked without a null check.
        /// </summary>
        static Action<CPacket> OnSessionEvent;
        public CUdpSession()
        {
            m_ep = new IPEndPoint(IPAddress.Any, 0);
        }
        public void Close()
        {
            m_sock.Close();
        }
        public void SetRemoteEndPoint(string strIP, int nPort)
        {
            IPAddress ip = IPAddress.Parse(strIP);
            m_rep = new IPEndPoint(ip, nPort);
        }

        /// <summary>
        /// Raises the length field to the cursor before sending, so exactly the written bytes go
        /// out; the endpoint defaults to the one from SetRemoteEndPoint.
        /// </summary>
        public void SendTo(CPacket packet, IPEndPoint ep = null)
        {
            try { 
                packet.SetSize();
                m_sock.SendTo(packet.GetBuffer(), 0, packet.GetSize(), SocketFlags.None, ep==null? m_rep:ep);
            }
            catch {
                OnSessionEvent(new CPacket((Int16)PacketID.CloseSession));
            }
        }

        public static void SetEventCallback(Action<CPacket> e)
        {
            OnSessionEvent = e;
        }

        /// <summary>
        /// Returns null if binding or starting the first receive throws.
        /// </summary>
        public static CUdpSession ListenFrom(int port)
        {
            CUdpSession so = new CUdpSession();
            try
            {
                so.m_sock.Bind(new IPEndPoint(IPAddress.Any, port));

                EndPoint ep = so.m_ep;
                so.m_recv = new CPacket();
                so.m_recv.ExpandIoBuffer(ByteHeader.BUFSIZE_CLIENT_MAX);
                so.m_recv.Rewind(0);
                so.WaitForMessageFrom(ref ep);
            }
            catch(Exception e)
            {
                string t =  e.ToString();
                return null;
            }
            return so;
        }

        void WaitForMessageFrom(ref EndPoint ep)
        {
            // When every byte has been consumed, Flush lets the next datagram land at the start of
            // the buffer; otherwise the datagram is appended after what remains.
            m_recv.Flush();
            m_sock.BeginReceiveFrom(m_recv.GetBuffer(),
                m_recv.GetReadBytes(), m_recv.GetBufferSize() - m_recv.GetReadBytes(),
                SocketFlags.None, ref ep, new AsyncCallback(_OnReceiveFrom), this);
        }

        static void _OnReceiveFrom( IAsyncResult ar)
        {
            CUdpSession so = (CUdpSession)ar.AsyncState;
            try
            {
                EndPoint ep = so.m_ep;
                int nReadBytes = 0;
                try
                {
                    nReadBytes = so.m_sock.EndReceiveFrom(ar, ref ep);
                }
                catch (SocketException se)
                {
                    // ConnectionReset is passed over and receiving continues; nReadBytes stays 0,
                    // so nothing is dispatched.
                    if (se.SocketErrorCode != SocketError.ConnectionReset)
                        throw;
                }
                if (nReadBytes > 0)
                {
                    so.m_recv.SetReadBytes(nReadBytes);
                    if (so.m_recv.CheckMessage() == 0) // success
                    {
                        CPacket p = new CPacket();
                        p.Retrieve(so.m_recv);
                        p.m_pObject = ep;
                        OnSessionEvent(p);
                    }
                }

                so.WaitForMessageFrom(ref ep);
            }
            catch
            {
                OnSessionEvent(new CPacket((Int16)PacketID.CloseSession));
            }
        }
     
        static void _OnSend(IAsyncResult ar)
        {
            CUdpSession so = (CUdpSession)ar.AsyncState;
            try
            {
                so.m_sock.EndSendTo(ar);
            }
            catch
            {
                OnSessionEvent(new CPacket((Int16)PacketID.CloseSession));
            }
        }
    }
}
