namespace DataAccess
{
	// The header block of a MIME part as a list by index (ImapClient's BODY[part.MIME] fetch reads each header's name and value;
	// 090's ImapClient: HeaderFormatter, made with the block, x() count, x(i) name, i(i) value), over HeaderParser2.ParseHeaders
	internal sealed class MimeHeaderBlock
	{
		private readonly ObjectList2 headers = new ObjectList2();

		public MimeHeaderBlock(string text) { HeaderParser2.ParseHeaders(headers, text); }

		// the number of headers
		public int E() { return headers.Count; }

		// the name of header i
		public string Y(int i) { return ((CommandLine2)headers[i]).GetCommand(); }

		// the value of header i
		public string g(int i) { return ((CommandLine2)headers[i]).GetText(); }
	}

	internal static partial class HeaderParser2
	{
		// a header value without its outer double quotes (ImapClient's decoded header values, SoapSecurityProcessor's start
		// parameter before it strips the angle brackets), as Unquote
		public static string S(string value) { return Unquote(value); }
	}

	internal partial class ByteBuilder
	{
		// the first position from start where the pattern begins in the data, or -1 (ImapClient finds a literal's braces), as x
		public static int T(byte[] data, byte[] pattern, int start) { return x(data, pattern, start, data.Length); }
	}

	internal partial class TextBuffer2
	{
		// a buffer that starts with the text (ImapClient's address list)
		public TextBuffer2(string value) { text.Append(value); }

		// appends a value's text (ImapClient's literal length)
		public TextBuffer2 Py(object value) { text.Append(value); return this; }
	}

	internal partial class HexCodec
	{
		// ImapClient's reset: strict back on, as the codec starts (its decoding turns it off with V(false) before each use)
		public void LX(bool value) { V(value); }
	}

	internal sealed partial class TcpSocket
	{
		// the most bytes the socket delivers at once (ImapClient reads a literal's bytes so, and counts them down), as GetMaxReadLength
		public int js() { return GetMaxReadLength(); }

		// sets it (0: no limit), as SetMaxReadLength
		public void sr(int length) { SetMaxReadLength(length); }
	}
}
