using System;

namespace OAuthClient
{
	/// <summary>
	/// HttpResponseHandler under the storages' names: E the body bytes received (GetHeaders: RetryingStorage's progress),
	/// W the local file stream (setLocalDisk), SetStorage the storage to cancel (setParent), kkg the first error
	/// (PendingException), kkf the cancelled flag (no retry once cancelled).
	/// </summary>
	internal partial class HttpResponseHandler
	{
		public long E() { return this.GetHeaders(); }

		public void W(IDataStream stream) { this.setLocalDisk(stream); }

		public void SetStorage(StorageBase storage) { this.setParent(storage); }

		public Exception kkg { get { return this.PendingException; } set { this.PendingException = value; } }

		public bool kkf { get { return this.m_is_cancelled; } }
	}
}

namespace OAuthClient
{
	/// <summary>More of HttpResponseHandler's names: SetOutput the local file stream (setLocalDisk), N whether a completed transfer closes the response (setCloseOnComplete: a ranged download keeps it open), SetGzipEncoded the gzip flag of the body FileReader reads.</summary>
	internal partial class HttpResponseHandler
	{
		private bool gzipEncoded;

		public void SetOutput(IDataStream stream) { this.setLocalDisk(stream); }

		public void N(bool closeOnComplete) { this.setCloseOnComplete(closeOnComplete); }

		/// <summary>Whether the body read is a gzip file (FileReader: a .gz path); kept, no event of the handler reads it.</summary>
		public void SetGzipEncoded(bool value) { gzipEncoded = value; }
	}
}
