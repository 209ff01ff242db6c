/*
 * Exercises a session host against a loopback listener that plays the remote end. Open connects
 * the host, waits for its CONNECT event and returns the accepted stream, and ReadPacket
 * reassembles what the host sent on that stream. Session events reach a static callback, which
 * each test replaces with one that queues only this host's events. Dispose puts the game's
 * callback back. Next takes the queued events in order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using M4NetLib;
using Xunit;

[Collection("CSession")] // the event callback is static: tests that set it run one at a time
public class M4NetLibTests : IDisposable
{
    public class Inner { public int nLevel; public string strName; }
    public class Body
    {
        public int nID;
        public string strNick;
        public List<int> lstValue = new List<int>();
        public Inner vInner = new Inner();
    }
    public class Carrier { public List<CPacket> lstPacket = new List<CPacket>(); }

    /// <summary>
    /// Port 0 lets the system pick a free port, which Open reads back from LocalEndpoint.
    /// </summary>
    readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
    readonly BlockingCollection<CPacket> m_events = new BlockingCollection<CPacket>();
    readonly CSessionHost m_host = new CSessionHost();
    // the game's callback (its network control keeps running between tests) is given back after each test
    readonly Action<CPacket> m_vGameCallback = (Action<CPacket>)typeof(CSession).GetField("OnSessionEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

    public void Dispose() => CSession.SetEventCallback(m_vGameCallback);

    //Connects m_host to the test's listener and returns the listener's end
    NetworkStream Open()
    {
        m_listener.Start();
        // The filter keeps events of other sessions, such as the game's, out of the queue.
        CSession.SetEventCallback(p => { if (p.SHost == m_host) m_events.Add(p); });
        m_host.Connect("127.0.0.1", ((IPEndPoint)m_listener.LocalEndpoint).Port);
        NetworkStream peer = m_listener.AcceptTcpClient().GetStream();
        // The CONNECT event is taken here, so a test's first call to Next gets that test's own
        // events.
        Assert.Equal((short)CSession.RO_EVENT.CONNECT, Next().GetID());
        return peer;
    }

    CPacket Next()
    {
        // TryTake waits up to 5000 ms, so a missing event fails the test instead of hanging it.
        Assert.True(m_events.TryTake(out CPacket p, 5000));
        return p;
    }

    static CPacket ReadPacket(NetworkStream peer)
    {
        CPacket recv = new CPacket();
        // The buffer is grown to the client maximum so a whole message fits.
        recv.ExpandIoBuffer(ByteHeader.BUFSIZE_CLIENT_MAX);
        recv.Rewind(0);
        // Reads go on while CheckMessage returns 1, each appended after the bytes already held; a
        // read of zero bytes means the peer closed and fails the test.
        while (recv.CheckMessage() == 1) {
            int n = peer.Read(recv.GetBuffer(), recv.GetReadBytes(), recv.GetBufferSize() - recv.GetReadBytes());
            Assert.True(n > 0);
            recv.SetReadBytes(n);
        }
        // CheckMessage must then return 0. Retrieve copies the message into a fresh packet whose
        // ID and body the tests read.
        Assert.Equal(0, recv.CheckMessage());
        CPacket p = new CPacket();
        p.Retrieve(recv);
        return p;
    }

    [Fact]
    public void SentBodyIsReadBackByTheListener()
    {
        NetworkStream peer = Open();
        m_host.Send(7, new Body { nID = 42, strNick = "knight", lstValue = { 1, 2, 3 }, vInner = new Inner { nLevel = 9, strName = "guild" } });

        CPacket p = ReadPacket(peer);
        Body b = p.Read(new Body());
        Assert.Equal(7, p.GetID());
        Assert.Equal(42, b.nID);
        Assert.Equal("knight", b.strNick);
        Assert.Equal(new[] { 1, 2, 3 }, b.lstValue);
        Assert.Equal(9, b.vInner.nLevel);
        Assert.Equal("guild", b.vInner.strName);
    }

    // a packet carried in another (as the game's object action list carries its actions), larger than a new packet's buffer
    [Fact]
    public void APacketCarriedInAnotherIsReadBackWhateverItsSize()
    {
        NetworkStream peer = Open();
        CPacket inner = new CPacket(9);
        Body big = new Body();
        for (int i = 0; i < 200; i++) big.lstValue.Add(i);
        inner.Write(big);
        inner.SetSize();
        m_host.Send(8, new Carrier { lstPacket = { inner } });

        Carrier c = ReadPacket(peer).Read(new Carrier());
        Assert.Equal(200, c.lstPacket[0].Read(new Body()).lstValue.Count);
    }

    [Fact]
    public void ConnectAndCloseReachTheCallback()
    {
        NetworkStream peer = Open();
        // Closing the listener's end must surface as a CLOSE event for this host, with RECV_ZERO
        // as its error.
        peer.Close();

        CPacket p = Next();
        Assert.Equal((short)CSession.RO_EVENT.CLOSE, p.GetID());
        Assert.Same(m_host, p.SHost);
        Assert.Equal(SOCK_ERROR.RECV_ZERO, m_host.GetSockError());
    }

    [Theory]
    [InlineData(4)]
    [InlineData(60000)]
    public void BadLengthIsRefused(int nLen)
    {
        NetworkStream peer = Open();
        // The 16 bytes are all zero except the length field. A length of 4 is below the 16 bytes
        // written, and 60000 is far above them.
        byte[] header = new byte[16];
        BitConverter.GetBytes((ushort)nLen).CopyTo(header, ByteHeader.OFFSET_LEN);

        CPacket check = new CPacket();
        header.CopyTo(check.GetBuffer(), 0);
        check.Rewind(0);
        check.SetReadBytes(header.Length);
        // The local check must refuse the header with 2 before the same bytes go to the host,
        // which then closes with INVALIDPACKET.
        Assert.Equal(2, check.CheckMessage());

        peer.Write(header, 0, header.Length);
        Assert.Equal((short)CSession.RO_EVENT.CLOSE, Next().GetID());
        Assert.Equal(SOCK_ERROR.INVALIDPACKET, m_host.GetSockError());
    }

    [Fact]
    public void CheckAliveSendsHeartbeats()
    {
        NetworkStream peer = Open();
        // With a short keep-alive value set, the first packet the listener reads must be the Alive
        // heartbeat.
        m_host.KeepAlive = 50;
        m_host.StartCheckAlive();

        Assert.Equal((short)PacketID.Alive, ReadPacket(peer).GetID());
        m_host.StopCheckAlive();
    }
}
