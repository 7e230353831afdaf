namespace DataAccess
{
	/// <summary>ByteBuffer2's hex dump of a logged SSH or SFTP packet.</summary>
	internal sealed partial class ByteBuffer2
	{
		/// <summary>Appends the bytes as hex, 16 to a line (SshTransport's packet log after its "\r\n", in the layout of its own HexDump).</summary>
		public void Qd(byte[] bytes, int start, int count)
		{
			int index = start;
			int end = System.Math.Min(bytes.Length, start + count);
			while (index < end) {
				for (int column = 0; column < 16 && index < end; column++, index++) {
					x(StringUtil2.h((long)bytes[index], 1, true));
					x(" ");
				}
				x("\r\n");
			}
		}

		/// <summary>The whole array as Qd dumps it (SftpFileSystem's packet log).</summary>
		public void qC(byte[] bytes) { Qd(bytes, 0, bytes.Length); }
	}
}
