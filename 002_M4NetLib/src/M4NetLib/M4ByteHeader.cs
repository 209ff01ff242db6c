namespace M4NetLib
{
    //Packet header layout: |LEN 2|CHECKSUM 8|SUBID 2|PRE 2|ID 2|DATA ...|
    public static class ByteHeader
    {
        public const int OFFSET_LEN = (int)PACKET_INDEX.SIZE;
        public const int OFFSET_CHECKSUM = (int)PACKET_INDEX.VALID;
        public const int OFFSET_SUBID = (int)PACKET_INDEX.SUB;
        public const int OFFSET_PRE = (int)PACKET_INDEX.PRE;
        public const int OFFSET_ID = (int)PACKET_INDEX.ID;
        public const int OFFSET_DATA = (int)PACKET_INDEX.DATA;

        public const int BUFSIZE_CLIENT_MAX = (int)PACKET_SIZE.MAXSIZE;
    }

    public static class RecvPacketLen
    {
        //Room kept free in a receive buffer, and the step it grows by
        public const int MaxMessage = (int)PACKET_SIZE.DEFAULTSIZE;
    }

    //Packet ids the library itself uses, outside the protocol ids
    public enum PacketID
    {
        CloseSession = 30000,   //posted to the callback when a session fails
        Alive = 30003,          //heartbeat sent every KeepAlive ms
    }
}
