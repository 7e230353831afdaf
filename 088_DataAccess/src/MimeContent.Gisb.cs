namespace DataAccess {
    // GisbSender's Payload (DefaultX12Settings: content id "", content type "X12", file name "edi.dat") under the names it calls,
    // each the MimeContent member that AS2Sender uses for its OutgoingDocument at the same step
    internal partial class MimeContent {
        // GisbSender: the data (AS2Sender's GetData)
        public byte[] f() { return GetData(); }
        // GisbSender.LoadPayloadFromSource: the data read in (SetData)
        public void T(byte[] value) { SetData(value); }
        // GisbSender: the input stream, else null (AS2Sender's GetDecodedContent)
        public DataStream g() { return GetDecodedContent(); }
        // GisbSender: the file read when no stream is set (AS2Sender's GetContentId, opened as a FileReadStream2)
        public string n() { return GetContentId(); }
        // GisbSender: the format, "X12" by default (the content type; its form field "input-format")
        public string U() { return GetContentType(); }
        public void E(string value) { SetContentType(value); }
        // GisbSender: the file name of the form part (GetFileName)
        public string k() { return GetFileName(); }
    }
}
