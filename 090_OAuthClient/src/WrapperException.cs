using System;

namespace OAuthClient
{
	/// <summary>Runtime exception in the EvdeFen.Sql driver layer.</summary>
	internal class WrapperException : RetryableErrorType
	{
		/// <summary>
		/// Creates a new instance of the exception.
		/// </summary>
		/// <param name="message">Description of the exception.</param>
		/// <param name="inner">Inner exception if this exception was raised in a try block.</param>
		public WrapperException(string message, System.Exception inner) : base(message, inner) { }
	}
}
