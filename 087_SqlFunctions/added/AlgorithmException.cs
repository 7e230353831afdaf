using System;

namespace SqlFunctions
{
	/// <summary>A failure of an algorithm of the crypto layer (not supported, invalid parameters, no private key); the
	/// callers turn it into a CngException.</summary>
	internal class AlgorithmException : Exception
	{
		public AlgorithmException(string message) : base(message)
		{
		}

		public AlgorithmException(string message, Exception cause) : base(message, cause)
		{
		}
	}
}
