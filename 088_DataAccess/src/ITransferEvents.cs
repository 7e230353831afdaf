namespace DataAccess
{
	/// <summary>
	/// The events of CredentialRetriever, the S3 client, that S3ObjectDownloader implements: a request's status line
	/// (OnInfo) and a failed request's status, line and message (OnWarning), the two events 087's HttpClientSession tells its
	/// owner (IHttpCallbacks' OnInfo and OnError) at the same steps.
	/// </summary>
	internal interface ITransferEvents
	{
		void OnInfo(int code, string message);
		void OnWarning(int code, string message, string detail);
	}

	/// <summary>
	/// The download of an S3 object, as S3ObjectDownloader gives it: its caller OAuthFlow holds the class itself,
	/// so nothing is called through the interface and it declares no member.
	/// </summary>
	internal interface IS3ObjectDownloader
	{
	}
}
