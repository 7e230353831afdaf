namespace OAuthClient
{
	/// <summary>
	/// CallbackSinkBase under its callers' names, one line each. The HTTP engine's events (IOutputStream) go to the
	/// members that HttpResponseHandler overrides for them, as its comments name them: a body's data (wv) to ScheduleChunk,
	/// the start of a body (dK) to ScheduleRetry, its end (dL) to ScheduleCancel, the status line (UJ) to OnTextIndexText,
	/// a header (Ab) to OnPair, the server certificate (mp) to ScheduleBlock, a log line (Ub) to OnCodeTriple (the request
	/// log, as AzureFileClient and S3Connection log a line their listener does not take); the others to the IScheduler
	/// members of the same place in IDataCommands (AT ScheduleStatus, Uw ScheduleAt, AK ScheduleNote, dT ScheduleRemove),
	/// the redirect (AR) and the cookie (ne) to the only members of their forms, an error (Am) to OnCodedMessage.
	/// ConfigParser's record events (IRecordSink) do nothing here, as every event of this base does unless a subclass
	/// overrides it; the SharePoint listing and version events go to OnDetailedRecord and OnRecordSummary.
	/// </summary>
	internal abstract partial class CallbackSinkBase
	{
		public void AT(int code, string text) { this.ScheduleStatus(code, text); }

		public void Uw(string name, int code, string text) { this.ScheduleAt(name, code, text); }

		public void AK(int code, string text) { this.ScheduleNote(code, text); }

		public void Am(int code, string text) { this.OnCodedMessage(code, text); }

		public void Ab(string name, string value) { this.OnPair(name, value); }

		public void Ub(int level, string message, string type) { this.OnCodeTriple(level, message, type); }

		public void AR(string location, bool[] accept) { this.OnFlagSet(location, accept); }

		public void ne(string name, string value, string expires, string domain, string path, bool secure) { this.OnTextFlagRecord(name, value, expires, domain, path, secure); }

		public void UJ(string version, int code, string text) { this.OnTextIndexText(version, code, text); }

		public void dK(int direction) { this.ScheduleRetry(direction); }

		public void dL(int direction) { this.ScheduleCancel(direction); }

		public void wv(int direction, long bytesTransferred, int percentDone, byte[] data) { this.ScheduleChunk(direction, bytesTransferred, percentDone, data); }

		public void dT(string message) { this.ScheduleRemove(message); }

		public void mp(byte[] certificate, string subject, string issuer, string status, bool[] accept) { this.ScheduleBlock(certificate, subject, issuer, status, accept); }

		public void OnListItem(string fileName, string fileRef, string created, string modified, string author, string checkedOutBy, string version, bool isFolder) { this.OnDetailedRecord(fileName, fileRef, created, modified, author, checkedOutBy, version, isFolder); }

		public void OnVersion(string comments, string createdBy, string created, long size, string url, string version) { this.OnRecordSummary(comments, createdBy, created, size, url, version); }

		public virtual void SinkRecordName(string name) { }

		public virtual void ClearRecords() { }

		public virtual void SinkRecordText(string text) { }

		public virtual void SinkRecordKey(string key) { }
	}

	/// <summary>
	/// The HTTP authentication of a connection as HttpResponseHandler reads its AuthScheme (None, Basic, Digest, NTLM,
	/// Negotiate, anything else the SharePoint Online sign-in): a 401 answer is retried silently once under Digest and twice
	/// under NTLM or Negotiate.
	/// </summary>
	internal enum AuthMode
	{
		EAI_NONE,
		EAI_HTTP,
		EAI_DIGEST,
		EAI_NTLM,
		EAI_NEGOTIATE,
		EAI_SP_ONLINE
	}

	/// <summary>HttpResponseHandler's names for its own members (the storages' Close): j fireCancel; V, the local file's read, is in src/HttpResponseHandler.Names.cs.</summary>
	internal partial class HttpResponseHandler
	{
		public void j() { this.fireCancel(); }
	}
}
