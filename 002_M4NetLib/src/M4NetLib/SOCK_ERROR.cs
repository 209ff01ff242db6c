namespace M4NetLib {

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
        INVALIDPACKET = 10
    }
}
