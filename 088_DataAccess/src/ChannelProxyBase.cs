namespace DataAccess
{
	/// <summary>
	/// ChannelProxy's base, called from MultiplexedChannel.cs: the zip entry stream M it writes through, as 087's
	/// ZipOutputWrapper writes through its ZipOutputStream (Attach puts the next entry, Write writes its data, Notify sets
	/// the comment, SetPosition the archive's offset), and the mark hlr to which Attach cuts back the archive file s and its
	/// copy Y (FileWriter2.f sets a file's length) before the next entry, as 087's MarkRestore. No part holds a zip entry
	/// writer for M, and no part makes a ChannelProxy: the component that makes one sets these.
	/// </summary>
	internal abstract class ChannelProxyBase
	{
		// the zip entry stream the proxy writes through (087's ZipOutputWrapper.output)
		protected internal IZipEntryStream M;
		// the archive file and its copy, cut back to the mark (087's ZipDataSink.MarkPosition)
		protected internal FileWriter2 s;
		protected internal FileWriter2 Y;
		// the mark: the archive's length after the last whole entry, 0 for none
		protected internal long hlr;

		// ChannelProxy flushes M after the base; the base holds nothing else to flush
		public virtual void Flush() { }
	}

	/// <summary>
	/// The zip entry stream ChannelProxy forwards to, with the signatures of its calls (087's ZipOutputStream holds the
	/// same role); no 088 class writes zip entries, so nothing implements it.
	/// </summary>
	internal partial interface IZipEntryStream
	{
		void SetInputEnabled(bool enabled);
		void SetOutputEnabled(bool enabled);
		void Flush();
		void SetPosition(long position);
		void b();
		void Attach(ChannelHandle handle);
		void Write(byte[] buffer, int offset, int count);
		void Skip(int count);
		void Consume(int count);
		void Reset();
		void Release();
		void Notify(string message);
	}

	/// <summary>
	/// A zip entry's header as JarOutputStream builds one (JarOS.cs: the name, the extra field, the method, the time and
	/// the external attributes) and ChannelProxy.Attach hands to the entry stream (087's ZipOutputStream.PutNextEntry's entry).
	/// </summary>
	internal sealed class ChannelHandle
	{
		internal string Name;
		internal byte[] ExtraField = new byte[0];
		internal int Method;
		internal System.DateTime Time;
		internal int ExternalAttributes;

		public ChannelHandle(string name) { Name = name; }
		public void SetExtraField(byte[] extra) { ExtraField = extra; }
		public void SetMethod(int method) { Method = method; }
		public void SetCurrentTime() { Time = System.DateTime.Now; }
		public void SetExternalAttributes(int attributes) { ExternalAttributes = attributes; }
	}
}
