using System.IO;

namespace DataAccess
{
	internal partial class EmptyBytes
	{
		// the component's lock (syncRoot): SftpChannel takes its transport's and channel's, as SessionChannelBase.Open takes the session's syncRoot
		public object hmx { get { return syncRoot; } }
	}

	/// <summary>A cached remote file handle of SftpChannel: c the handle, R the time (ArrayUtil.o, ms) after which it expires.</summary>
	internal sealed class CacheEntry
	{
		public byte[] c;
		public long R;

		public CacheEntry(byte[] handle) { c = handle; }
	}
}
