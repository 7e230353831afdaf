namespace DataAccess
{
	/// <summary>
	/// The file of a mail message as SMTP sends it: StreamConnection wraps the file in it for encoding 1, which the mail
	/// session asks for between DATA with the headers and the "." line, where it sends the body through its transform: SMTP's
	/// transparency (RFC 5321 4.5.2), a '.' at the start of a line sent twice.
	/// </summary>
	internal sealed class DecodingStream : DataStream
	{
		private readonly DataStream source;
		private bool lineStart = true;
		private bool pendingDot;

		public DecodingStream(DataStream source)
		{
			this.source = source;
		}

		public override int ReadByte()
		{
			if (pendingDot)
			{
				pendingDot = false;
				return '.';
			}
			int b = source.ReadByte();
			pendingDot = b == '.' && lineStart;
			lineStart = b == '\n';
			return b;
		}

		public override void Close()
		{
			source.Close();
		}
	}
}
