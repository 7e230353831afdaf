namespace DataAccess {
    internal partial class ByteBuilder {
        // GisbSender's bb(0, index), a receipt body line before its CRLF (089's GisbSender: ByteBuffer.S(0, separator)): the text of the bytes from start to end
        public string bb(int start, int end) { return System.Text.Encoding.GetEncoding(charset).GetString(data, start, end - start); }
    }

    internal partial class EmptyBytes {
        // GisbSender.NotifyMessage's .log line end (089's Buffers.hdp at the same place), CR LF as its other .log lines end
        public static readonly string hmm = "\r\n";
    }

    internal partial class ComponentBase {
        // GisbSender.LoadPayloadFromSource's base.N (089's cfn; OftpSession2's base.N is ChannelBase's auto-close, whose
        // ComponentBase counterpart cL() is closeRequestStream): a stream the caller gave is closed once read
        protected internal bool N { get { return closeRequestStream; } }
    }
}
