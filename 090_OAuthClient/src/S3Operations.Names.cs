namespace OAuthClient
{
	// The S3 operations' log event under the name the S3 client's callbacks give it (IHttpCallbacks.Ub: level, message,
	// details), their own OnMessage, one line each.
	internal partial class ListBucketsOperation2
	{
		void IHttpCallbacks.Ub(int level, string message, string details) { OnMessage(level, message, details); }
	}

	internal partial class ListObjectsOperation2
	{
		void IHttpCallbacks.Ub(int level, string message, string details) { OnMessage(level, message, details); }
	}

	internal partial class S3CreateBucketOperation
	{
		void IHttpCallbacks.Ub(int level, string message, string details) { OnMessage(level, message, details); }
	}

	internal partial class S3DeleteObjectOperation
	{
		void IHttpCallbacks.Ub(int level, string message, string details) { OnMessage(level, message, details); }
	}
}
