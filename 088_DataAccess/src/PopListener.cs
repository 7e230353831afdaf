namespace DataAccess
{
	// The events of Pop3Client (its owner implements them), in the order and with the arguments Pop3Client raises them
	// (090's Pop3Client raises the same set on its IPop3Events, which no part declares; the callers settle the types).
	internal interface PopListener
	{
		// a header line: name, the header's index, the (decoded) value
		void tK(string name, int code, string value);
		// a transfer starts (direction)
		void cj(int direction);
		// message data: the part (0 body, 1 headers), the position, the percent done, the bytes, whether the line is complete
		void Xu(int index, long position, int percent, byte[] data, bool lineComplete);
		// a transfer ends (direction)
		void cG(int direction);
		// a status or error message: code and text
		void Kr(int code, string message);
		// a message listed: its number, its UID ("" when listing sizes) and its size (0 when listing UIDs)
		void tQ(int index, string uid, int size);
		// a line sent (0) or received (1)
		void KH(int direction, string message);
		// a header of the current message: name and value
		void KQ(string name, string value);
	}

	internal partial class ChannelBase
	{
		// Pop3Client and ImapClient set it when the auth mechanism is 6 (Kerberos, GSSAPI), as 090's Pop3Client sets base.T
		// and MailSession its own flag; nothing in the repo reads it
		protected internal bool ckf;
	}

	internal partial class ByteBuilder
	{
		// Pop3Client's message text: appends the bytes and returns the builder (as C)
		public ByteBuilder q(byte[] data) { return C(data); }
	}

	internal static partial class HeaderParser2
	{
		// Pop3Client's header name of a line "Name: value": "" for a folded continuation (it starts with a blank) or a line
		// without a colon (the caller then adds the value to the last header)
		public static string w(string line)
		{
			int colon = line.IndexOf(':');
			if (line.Length == 0 || line[0] == ' ' || line[0] == '\t' || colon <= 0)
			{
				return "";
			}
			return line.Substring(0, colon).Trim();
		}

		// Pop3Client's header value of a line: after the colon, or the whole continuation line, trimmed
		public static string D(string line)
		{
			return w(line).Length == 0 ? line.Trim() : line.Substring(line.IndexOf(':') + 1).Trim();
		}
	}

	internal sealed partial class TcpSocket
	{
		// Pop3Client's check before a lone "." ends a message when AllowTerminationOctetInBody is set: whether unread data
		// is still in the input buffer (then the "." is body data)
		public bool sF() { return HasData(); }
	}
}
