namespace OAuthClient
{
	/// <summary>An exception that carries the native error of the service (RestErrorMessages.WrapException reads it
	/// from the first such exception of the inner-exception chain).</summary>
	internal interface IRestErrorInfo
	{
		/// <summary>The native error code.</summary>
		int x();

		/// <summary>The native error state.</summary>
		string B();
	}
}
