/*
 * Builds a ProviderException with an empty source from a message or a cause's message.
 */
using System;

namespace SqlFunctions
{
	internal class LocalizedException : ProviderException
	{
		public LocalizedException(String message) : base("", message)
		{
		}

		public LocalizedException(System.Exception cause) : base("", cause.Message, cause)
		{
		}
	}
}
