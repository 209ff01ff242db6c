/*
 * Shared constants for network host roles, local session and timer events, packet header positions
 * and packet buffer sizes.
 */
namespace M4NetLib
{
    public enum HOST_TYPE
    {
        HOST_NULL = 0000,
        HOST_CLIENT = 0001,
        HOST_SERVER = 0002,
        C2S = 0003,
        SOCKET = C2S,           // the client sets C2S and reconnects on SOCKET: one host type
    }

    public enum LOCAL_EVENT
    {
        SESSION_ACCEPT = 1,
        SESSION_CONNECT,
        SESSION_CLOSE,
        SESSION_RECV,
        SESSION_CHECK,
        SESSION_ALIVE_REQ,
        SESSION_ALIVE_ACK,
        TIMER_NOTICE,
        /// <summary>
        /// These are aliases, so CONNECT equals SESSION_CONNECT (2) and CLOSE equals SESSION_CLOSE
        /// (3), since SESSION_ACCEPT starts at 1.
        /// </summary>
        CONNECT = SESSION_CONNECT,
        CLOSE = SESSION_CLOSE,
    }

    public enum PACKET_INDEX
    {
        SIZE = 0,
        VALID = 2,
        SUB = 10,
        PRE = 12,
        ID = 14,
        DATA = 16,
    }

    public enum PACKET_SIZE
    {
        DEFAULTSIZE = 512,
        /// <summary>
        /// Evaluates to 20480, forty times DEFAULTSIZE.
        /// </summary>
        MAXSIZE = 1024 * 20,
    }
}
