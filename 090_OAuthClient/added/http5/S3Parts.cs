namespace OAuthClient
{
	/// <summary>What the S3 client is given as its log listener (ConnectionBase.N), which S3OperationBase implements: no member is called through it.</summary>
	internal interface IDriverLogSink
	{
	}
}
