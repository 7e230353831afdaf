using System;
using System.Globalization;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>Formats the provider's messages and builds its script errors.</summary>
	internal static partial class ErrorFactory
	{
		/// <summary>The message with {0}, {1}, ... replaced by the arguments.</summary>
		public static string c(string message, params object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return message;
			}
			return string.Format(CultureInfo.InvariantCulture, message, args);
		}
		public static string FormatMessage(string message, params object[] args) { return c(message, args); }

		public static Exception Y(string code, string message, params object[] args) { return new MIRORELException(code, c(message, args)); }
		public static Exception Y(string code, string message, string details) { return new MIRORELException(code, message, details); }
		public static Exception CreateException(string code, string message, params object[] args) { return Y(code, message, args); }
		public static Exception Create(string code, string message, params object[] args) { return Y(code, message, args); }

		/// <summary>An error that keeps the exception that caused it.</summary>
		public static Exception q(string code, string message, Exception cause, params object[] args) { return new MIRORELException(code, c(message, args), cause); }
		public static Exception q(string code, string message, Exception cause, string arg) { return q(code, message, cause, new object[] { arg }); }
		public static Exception CreateWithCause(string code, string message, Exception cause, params object[] args) { return q(code, message, cause, args); }
		public static Exception Wrap(string code, string message, Exception cause, params object[] args) { return q(code, message, cause, args); }
	}
}
