using System;
using System.Data.CData.Connect;

namespace SqlFunctions
{
	/// <summary>The errors that the dialects and statements throw by code, under the short names their callers use
	/// (the builders of ErrorFactory): a code alone (its message is not in the code), a code with its message,
	/// and an exception as the provider throws it.</summary>
	internal static class DialectErrors
	{
		public static ConnectException f(int code) { return ErrorFactory.FromCode(code); }

		public static ConnectException a(int code, string message) { return ErrorFactory.X(code, message); }

		public static Exception L(Exception e) { return ErrorFactory.s(e); }
	}
}
