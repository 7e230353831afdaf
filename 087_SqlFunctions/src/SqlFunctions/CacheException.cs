/*
 * Exception type that passes its message, pSomething and cause straight to ProviderException.
 */
using System;

namespace SqlFunctions
{
	internal class CacheException : ProviderException
	{
		public CacheException(string message, string pSomething, Exception cause) : base(message, pSomething, cause)
		{
		}
	}
}
