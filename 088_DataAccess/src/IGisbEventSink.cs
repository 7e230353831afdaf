namespace DataAccess {
    // GisbSender's owner that its HTTP events are handed on to, from its eight calls (GisbSender.OnRequestLine ... OnNamedPartReceived)
    internal interface IGisbEventSink {
        // GisbSender.OnRequestLine
        void rH(int connectionId, string message);
        // GisbSender.OnResponseStatus
        void rr(int connectionId, string message);
        // GisbSender.OnResponseHeader
        void rv(int connectionId, string text);
        // GisbSender.OnHeaderPair
        void re(string requestLine, string responseLine);
        // GisbSender.OnStatusMessage
        void Qd(string newCookie);
        // GisbSender.OnBodyPart
        void v(byte[] requestBytes, string headers, string output, string lastUrl, bool[] filenameEncoded);
        // GisbSender.OnDataTransfer
        void tN(int direction, long transferred, int percentDone, byte[] data);
        // GisbSender.OnNamedPartReceived
        void ru(string name, byte[] data);
    }
}
