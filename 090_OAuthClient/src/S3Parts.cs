namespace OAuthClient
{
	/// <summary>
	/// The listener of the S3 client (ConnectionBase.N), as S3OperationBase and the S3 operations implement it: the
	/// buckets and objects a listing finds, the log, the headers, the progress and data of a transfer.
	/// </summary>
	internal interface IDriverLogSink
	{
		void SetBucketOutput(string bucket, string created, string ownerId, string ownerName);

		void OnHeaders(int index, int count, bool[] values);

		void OnMessage(int level, string message, string title);

		void OnDebug(string name, string value);

		void SetObjectOutput(string bucket, string key, string lastModified, long size, string eTag, string ownerId, string ownerName, string uploadId, string versionId, bool latest, bool deleted);

		void OnObjectInfo(int index, string name, string value, long size, string tag, string id, string owner);

		void OnPrefix(string bucket, string prefix);

		void OnProgressBytes(int direction, long bytesTransferred, long totalBytes, int percent);

		void OnDataChunk(int direction, long offset, int length, byte[] data);
	}
}
