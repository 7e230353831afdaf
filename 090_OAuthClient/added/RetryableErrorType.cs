using System;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>A script error after which the caller may try again (an expired login, a refused token).</summary>
	internal class RetryableErrorType : MIRORELException
	{
		public RetryableErrorType(string code, string message) : base(code, message)
		{
		}

		public RetryableErrorType(string message, Exception inner) : base("", message, inner)
		{
		}
	}
}
