using System;

namespace OAuthClient
{
	/// <summary>
	/// A writer of bytes into memory (ByteStreamWriter, its only implementer, over a ByteSink): the bytes written, their
	/// count and their copy, Reset empties it. A failure of the sink goes to HandleError, which raises it as the provider's
	/// 500 error with the cause kept (the caller of Write sees an error, never a silently short buffer).
	/// </summary>
	internal abstract class WriterBase
	{
		public abstract void Write(byte[] data, int offset, int count);

		public abstract int Size();

		public abstract byte[] ToArray();

		public abstract void Reset();

		protected internal virtual void HandleError(Exception error)
		{
			throw new MelmeTro.MIRORELException("500", StringUtil2.wZ(error), error);
		}
	}
}
