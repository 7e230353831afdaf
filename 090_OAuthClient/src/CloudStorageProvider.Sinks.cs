namespace OAuthClient
{
	/// <summary>
	/// CloudStorageProvider (src/Xor.cs) as the S3 client's listener, its own events under the names of IHttpCallbacks and
	/// IDriverLogSink (089's CloudStorageStore as IStorageCallbacks): the log line goes to OnWarning, the others to the
	/// provider's events of the same shape, which do nothing.
	/// </summary>
	internal partial class CloudStorageProvider
	{
		// 089's CloudStorageStore.LogDebug (the client's log line)
		void IHttpCallbacks.Ub(int level, string message, string details) { this.OnWarning(level, message, details); }

		void IDriverLogSink.SetBucketOutput(string bucket, string created, string ownerId, string ownerName) { this.OnBeginStatement(bucket, created, ownerId, ownerName); }

		void IDriverLogSink.OnHeaders(int index, int count, bool[] values) { this.OnProgress(index, count, values); }

		void IDriverLogSink.OnMessage(int level, string message, string title) { this.OnWarning(level, message, title); }

		void IDriverLogSink.OnDebug(string name, string value) { this.OnDebugInfo(name, value); }

		void IDriverLogSink.SetObjectOutput(string bucket, string key, string lastModified, long size, string eTag, string ownerId, string ownerName, string uploadId, string versionId, bool latest, bool deleted) { this.OnFileDetails(bucket, key, lastModified, size, eTag, ownerId, ownerName, uploadId, versionId, latest, deleted); }

		void IDriverLogSink.OnObjectInfo(int index, string name, string value, long size, string tag, string id, string owner) { this.OnFileEntry(index, name, value, size, tag, id, owner); }

		void IDriverLogSink.OnPrefix(string bucket, string prefix) { this.OnAttribute(bucket, prefix); }

		void IDriverLogSink.OnProgressBytes(int direction, long bytesTransferred, long totalBytes, int percent) { this.OnTransferStats(direction, bytesTransferred, totalBytes, percent); }

		void IDriverLogSink.OnDataChunk(int direction, long offset, int length, byte[] data) { this.OnChunk(direction, offset, length, data); }
	}

	/// <summary>UserDefinedViewReader (src/Xor.cs) as the JSON reader's handler: its events under IJsonHandler2's names (089's ViewReader).</summary>
	internal sealed partial class UserDefinedViewReader
	{
		void IJsonHandler2.StartDocument() { this.OnStartDocument(null); }

		void IJsonHandler2.EndDocument() { this.OnEndDocument(null); }

		void IJsonHandler2.StartElement(string name) { this.OnStartElement(name); }

		void IJsonHandler2.EndElement(string name) { this.OnEndElement(name); }

		void IJsonHandler2.Characters(string text) { this.OnValue(text); }

		void IJsonHandler2.Error(int position, string message) { this.OnError(position, message); }
	}
}
