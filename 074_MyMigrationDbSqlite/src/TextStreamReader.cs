/// <summary>
/// Reads text from a SessionBase stream through an encoding's decoder, UTF-8 unless the private
/// constructor is handed another encoding. Construction throws ArgumentNullException for a null
/// stream or encoding, and ArgumentException when the stream's check returns false. maxCharsSize is
/// the most chars 128 bytes can decode to; the byte buffer holds the largest byte count of one char
/// but never fewer than 16 bytes, so UTF-8, reporting 6, gets 16. Char buffers start null, and two
/// flags record whether the encoding is UnicodeEncoding and the stream a MemoryBufferStream.
/// </summary>
internal sealed class TextStreamReader : System.IDisposable {
    private SessionBase stream;
    private byte[] byteBuffer;
    private System.Text.Decoder decoder;
    private byte[] charBytes;
    private char[] singleChar;
    private char[] charBuffer;
    private int maxCharsSize;
    private bool isUnicode;
    private bool isMemoryStream;
    private byte[] readBuffer;
    private System.IO.MemoryStream memoryStream;
    private System.IO.BinaryReader binaryReader;

    public TextStreamReader(SessionBase stream)
      : this(stream, (System.Text.Encoding) new System.Text.UTF8Encoding()) {
    }

    private TextStreamReader(SessionBase stream, System.Text.Encoding encoding) {
        if (stream == null) {
          throw new System.ArgumentNullException();
        }
        if (encoding == null) {
          throw new System.ArgumentNullException();
        }
        if (!stream.__nd5322dfb5a929001c32d3953()) {
          throw new System.ArgumentException();
        }
        this.stream = stream;
        this.decoder = encoding.GetDecoder();
        this.maxCharsSize = encoding.GetMaxCharCount(128);
        int minBufferSize = encoding.GetMaxByteCount(1);
        if (minBufferSize < 16) {
          minBufferSize = 16;
        }
        this.byteBuffer = new byte[minBufferSize];
        this.charBuffer = (char[]) null;
        this.charBytes = (byte[]) null;
        this.isUnicode = (object) encoding is System.Text.UnicodeEncoding;
        this.isMemoryStream = (object) this.stream is MemoryBufferStream;
    }
}
