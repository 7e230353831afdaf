using System;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>The error of a network protocol exchange, with its numeric code.</summary>
	internal class ProtocolException : Exception
	{
		private readonly int code;

		public ProtocolException(int code, string message) : base(message)
		{
			this.code = code;
		}

		public int GetCode() { return this.code; }

		/// <summary>The message of any exception.</summary>
		public static string H(Exception e) { return StringUtil2.wZ(e); }
	}

	/// <summary>The error of the adapter that carried a request, keeping the exception that caused it.</summary>
	internal partial class AdapterException : Exception
	{
		public AdapterException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	/// <summary>A metadata cache entry (catalogs, schemas, tables) that has expired: the code and the level.</summary>
	internal class CacheExpiredException : MIRORELException
	{
		public CacheExpiredException(string code, string level) : base(code, level + " cache has expired.")
		{
		}
	}
}
