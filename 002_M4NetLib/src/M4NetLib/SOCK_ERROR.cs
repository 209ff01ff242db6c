namespace M4NetLib {

    /// <summary>
    /// Each member has an explicit int value, so any code that casts these to int or compares the
    /// numbers depends on them. Add new codes at the end instead of renumbering.
    /// </summary>
    public enum SOCK_ERROR : int {
        //There were no errors
        NONE = 0,

        //Failure to connect to server
        CONNECT = 1,
        //Invalid state to call WaitForMessage
        WAITFORMESSAGE = 2,

        //Receive Error
        RECEIVE = 3,

        //The Socket closed unexpectedly
        HOST_CLOSED = 4,

        //Send Error
        SEND = 5,

        //Send_Complete Error
        SENDCOMPLETE = 6,

        //Attempt to connect to self or server address using wrong port number
        SELF = 7,

        //Attempt to connect timed out
        TIMEOUT = 8,

        //Decryption error encountered
        DECRYPT = 9,

        //Did not receive a SESS_REQUEST or SESS_RESPONSE as the first packet
        INVALIDPACKET = 10,

        //The other side closed the connection (receive returned 0)
        RECV_ZERO = 11,
        //Closed while the application paused
        CLOSE_APP_PAUSE = 12,
        //Closed on purpose: no retry
        ERR_DISABLE_RETRY = 13,

        //Close reasons the client tells apart
        CSERROR_SERVER_DOWN = 14,
        CSERROR_AUTH_TIME_OUT = 15,
        CSERROR_FAIL_TO_SEND_PACKET = 16,
        /// <summary>
        /// This is the highest value, so the next new code would take 18.
        /// </summary>
        CSERROR_DISCONNECTED_BY_OWN = 17
    }
}
