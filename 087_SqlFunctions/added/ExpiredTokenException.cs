using System;

namespace SqlFunctions
{
	/// <summary>An error after which the request may be run again at once (the retrying commands look for one among an
	/// error's causes). No code in the build throws one; its callers test only its type.</summary>
	internal class TransientError : Exception
	{
		public TransientError(string message) : base(message)
		{
		}
	}

	/// <summary>The transient error of a request whose OAuth access token has expired: SqlWriteCommand, finding it among
	/// the causes, refreshes the token before it runs the request again (RetryingDataAccess2 likewise).</summary>
	internal sealed class ExpiredTokenException : TransientError
	{
		public ExpiredTokenException(string message) : base(message)
		{
		}
	}
}
