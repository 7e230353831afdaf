namespace OAuthClient
{
	/// <summary>
	/// The listener interfaces that CallbackSinkBase (src/REST_mpJ4.cs) implements and no part holds:
	/// each protocol client calls its listener by the event's short name (Ub a log line: level, message, type;
	/// dK the start of a body), as IOutputStream does for the HTTP engine. A member no caller names is not declared.
	/// </summary>
	internal interface IDetailSink
	{
		void Ub(int level, string message, string details);

		void dK(int direction);
	}

	/// <summary>The log listener of the Azure file client (AzureFileClient.OnLog).</summary>
	internal interface INoticeSink
	{
		void Ub(int level, string message, string section);
	}

	/// <summary>The log listener of the S3 client (S3Connection.Log3).</summary>
	internal interface IHttpCallbacks
	{
		void Ub(int level, string message, string details);
	}

	/// <summary>No caller names a member of it.</summary>
	internal interface IStreamSink
	{
	}

	/// <summary>No caller names a member of it.</summary>
	internal interface IFileSink
	{
	}

	/// <summary>The listener of the data encoder (DataEncoder2, held by no part): no member is called through it.</summary>
	internal interface IEncoderListener
	{
	}
}
