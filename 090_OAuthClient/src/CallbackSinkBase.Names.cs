namespace OAuthClient
{
	/// <summary>
	/// CallbackSinkBase as the storage clients' listener: a download's events (ITransferSink, its own OnIndexText,
	/// OnBinaryBlockRecord and OnCodedPair) and the S3 client's events (IDriverLogSink): the log line to OnCodeTriple (the
	/// request log, as Ub), a chunk of data to OnBinaryBlockRecord (the data the response handler writes); the listing's
	/// buckets, objects, prefixes, headers and progress are the S3 operations' and tell the response handler nothing.
	/// </summary>
	internal abstract partial class CallbackSinkBase : ITransferSink
	{
		void IDriverLogSink.SetBucketOutput(string bucket, string created, string ownerId, string ownerName) { }

		void IDriverLogSink.OnHeaders(int index, int count, bool[] values) { }

		void IDriverLogSink.OnMessage(int level, string message, string title) { this.OnCodeTriple(level, message, title); }

		void IDriverLogSink.OnDebug(string name, string value) { }

		void IDriverLogSink.SetObjectOutput(string bucket, string key, string lastModified, long size, string eTag, string ownerId, string ownerName, string uploadId, string versionId, bool latest, bool deleted) { }

		void IDriverLogSink.OnObjectInfo(int index, string name, string value, long size, string tag, string id, string owner) { }

		void IDriverLogSink.OnPrefix(string bucket, string prefix) { }

		void IDriverLogSink.OnProgressBytes(int direction, long bytesTransferred, long totalBytes, int percent) { }

		void IDriverLogSink.OnDataChunk(int direction, long offset, int length, byte[] data) { this.OnBinaryBlockRecord(direction, null, null, offset, length, data, new bool[1]); }
	}
}
