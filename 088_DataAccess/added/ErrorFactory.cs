using System;
using System.Diagnostics;
using System.Globalization;

namespace DataAccess
{
	/// <summary>
	/// The driver's error builders: Y/Create/U make the ProviderException of a part (code) with a message whose {0},
	/// {1}, ... are replaced by the arguments; a/Format/FormatMessage and the one-argument Y give the message alone;
	/// Report writes a warning of a part to the trace listeners.
	/// </summary>
	internal static partial class ErrorFactory
	{
		public static string a(string message, params object[] args)
		{
			if (message == null || args == null || args.Length == 0)
			{
				return message;
			}
			return string.Format(CultureInfo.InvariantCulture, message, args);
		}

		public static string Format(string message, params object[] args) { return a(message, args); }
		public static string FormatMessage(string message, params object[] args) { return a(message, args); }
		public static string Y(string message) { return message; }

		public static ProviderException Y(string code, string message, params object[] args) { return new ProviderException(code, a(message, args)); }
		public static ProviderException Y(string code, string message, Exception inner, params object[] args) { return new ProviderException(code, a(message, args), inner); }
		public static ProviderException Create(string code, string message, params object[] args) { return Y(code, message, args); }
		public static ProviderException U(string code, string message, params object[] args) { return Y(code, message, args); }

		public static void Report(string code, string message) { Trace.TraceWarning(code + ": " + message); }
	}
}
