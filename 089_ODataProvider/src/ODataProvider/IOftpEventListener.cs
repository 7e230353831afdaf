namespace ODataProvider {
    // 088's IOftpEventSink (src/IOftpEventSink.cs) under 089's names: the events OftpSession2 raises on its owner
    internal interface IOftpEventListener {
        // an end-to-end response (NotifyFileReceiving), 088's v
        void q(string fileName, string timestamp, string destination, string originator, string creator, int reasonCode, string reasonText, string[] payload, string secondaryPayload, int direction);
        // an error (NotifyError), 088's rI
        void Jp(int code, string message);
        // a transfer ended (NotifyFileCompleted), 088's t
        void U(int direction, string fileName, string virtualFile, string timestamp, string destination, string originator, int reasonCode, string reasonText, long byteCount, string content, bool[] accept);
        // a transfer starts (NotifyFileOffer), 088's Xy
        void OU(int direction, string[] fileNames, string virtualFile, string timestamp, string destination, string originator);
        // transfer progress (NotifyDataChunk), 088's t
        void U(int direction, string fileName, string virtualFile, string timestamp, string destination, string originator, long byteCount, byte[] chunk);
        // a file's code (NotifyFileAttributes), 088's rm
        void JD(string fileName, int code);
        // a file offered (NotifyFileNegotiation), 088's t
        void U(string virtualFile, string timestamp, string destination, string originator, bool[] accept, string[] fileNames, bool[] overwrite, int[] reasonCode, string[] reasonText);
        // a packet sent or received (NotifyRawPacket), 088's tt
        void UV(int direction, byte[] data, int packetType, string packetName);
        // a log line (NotifyLog), 088's KO
        void br(int level, string message, string source);
    }
}
