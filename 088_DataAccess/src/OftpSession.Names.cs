namespace DataAccess
{
	// OftpSession's names for what OftpSession2, its twin, calls at the same places under other names
	internal partial class ChannelBase
	{
		// the server's setting that a transfer closes its stream when done (OftpSession2 reads base.N there)
		public bool GetCloseStreamAfterTransfer() { return N; }
		public bool CloseStreamOnFinish { get { return N; } }

		// the server's setting that logged commands hide their secrets (OftpSession2: cc(), which masks the SSID password)
		public bool GetHideSecrets() { return cc(); }

		// the TLS layer's end before the socket closes (OftpSession2: LZ()) and the close (OftpSession2: cK())
		public void EndSecureLayer() { LZ(); }
		public void CloseSocket() { cK(); }

		// closes, waiting or not (OftpSession2: U(false, true) at the same place)
		public void Disconnect(bool open, bool wait) { U(open, wait); }

		// the context OftpSession hands its CMS filter (OftpSession2: um()): the session; the filter keeps it, nothing reads it
		public object GetEngineContext() { return this; }
		public object um() { return GetEngineContext(); }
	}

	internal sealed partial class OftpSession2
	{
		// OftpSession's names of the packet log's masking (the SSID password) and printable form
		public static byte[] HidePassword(byte[] data) { return MaskPassword(data); }
		public static byte[] ToDisplayForm(byte[] data) { return ToPrintable(data); }
	}

	internal static partial class StringUtil2
	{
		// OftpSession: the packet length from the header bytes (OftpSession2: k)
		public static int ReadNumber(byte[] data, int offset, int count) { return k(data, offset, count); }

		// OftpSession: the packet's text for the log (OftpSession2: xR)
		public static string ToHexDump(byte[] data) { return xR(data); }
	}

	internal static partial class CryptoFactory
	{
		// OftpSession: random bytes for the authentication challenge (OftpSession2: Le)
		public static void FillRandom(byte[] data) { Le(data); }
	}

	internal partial class EmptyBytes
	{
		// OftpSession: the carriage return that ends an OFTP command (089's OftpSession: Buffers.hdn)
		public static byte[] LineEnd { get { return Terminator; } }
	}

	internal partial class TempFile
	{
		// OftpSession: the folder of the file (OftpSession2: h())
		public string GetParent() { return h(); }
	}

	internal static partial class DictionaryUtil
	{
		// OftpSession: renames a file, false when it cannot (OftpSession2: R), as a(TempFile, TempFile)
		public static bool MoveFile(string from, string to) { return a(new TempFile(from), new TempFile(to)); }
		public static bool R(string from, string to) { return MoveFile(from, to); }
	}

	internal partial class DataStream
	{
		// OftpSession: the next block (OftpSession2: rG)
		public int ReadChunk(byte[] buffer) { return rG(buffer); }
	}

	// The upload stream OftpSession and OftpSession2 wrap their file in to know, while sending a block, whether another
	// follows (the end of a record of a stream without fixed records): it reads one byte ahead
	internal sealed class BufferedInputStream : DataStream
	{
		private readonly DataStream source;
		private int ahead = -2;

		public BufferedInputStream(DataStream source) { this.source = source; }

		// whether a byte is left (OftpSession2: a())
		public bool HasMore()
		{
			if (ahead == -2)
			{
				ahead = source.ReadByte();
			}
			return ahead >= 0;
		}
		public bool a() { return HasMore(); }

		public override int ReadByte()
		{
			if (ahead != -2)
			{
				int value = ahead;
				ahead = -2;
				return value;
			}
			return source.ReadByte();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (count == 0)
			{
				return 0;
			}
			if (ahead == -2)
			{
				return source.Read(buffer, offset, count);
			}
			if (ahead < 0)
			{
				return -1;
			}
			buffer[offset] = (byte)ahead;
			ahead = -2;
			int more = count > 1 ? source.Read(buffer, offset + 1, count - 1) : 0;
			return 1 + (more > 0 ? more : 0);
		}

		public override void Close() { source.Close(); }
	}
}
