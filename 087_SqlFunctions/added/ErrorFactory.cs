using System;
using System.Data.CData.Connect;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;

namespace SqlFunctions
{
	/// <summary>The provider's errors with a numeric code (ConnectException) and their messages.</summary>
	internal static class ErrorFactory
	{
		public static ConnectException X(int code, string message) { return new ConnectException(code, message); }
		public static ConnectException X(int code, string message, Exception inner) { return new ConnectException(code, message, inner); }
		public static ConnectException CreateError(int code, string message) { return X(code, message); }
		public static ConnectException CreateException(int code, string message, Exception inner) { return X(code, message, inner); }
		public static ConnectException Create(int code, string message, Exception inner) { return X(code, message, inner); }
		public static ConnectException FromCode(int code) { return X(code, null); }

		/// <summary>The message text (kept as it is given).</summary>
		public static string X(string message) { return message; }
		public static string GetMessage(string message, params object[] args) { return ErrorFactory2.b(message, args); }

		/// <summary>An engine error with its code name and formatted message.</summary>
		public static ProviderException a(string code, string message, params object[] args) { return new ProviderException(code, ErrorFactory2.b(message, args)); }

		/// <summary>The exception as the provider throws it: a DbException stays as it is, anything else is wrapped as error 500.</summary>
		public static Exception s(Exception e)
		{
			if (e is DbException)
			{
				return e;
			}
			return new ConnectException(500, e.Message, e);
		}
		public static Exception ConvertException(Exception e) { return s(e); }
		public static Exception Wrap(Exception e) { return s(e); }
	}

	/// <summary>The engine's errors named by a code text (ProviderException) and their messages.</summary>
	internal static class ErrorFactory2
	{
		/// <summary>The message with {0}, {1}, ... replaced by the arguments.</summary>
		public static string b(string message, params object[] args)
		{
			if (message == null || args == null || args.Length == 0)
			{
				return message;
			}
			return string.Format(CultureInfo.InvariantCulture, message, args);
		}
		public static string b(string message, string arg) { return b(message, new object[] { arg }); }
		public static string FormatMessage(string message, params object[] args) { return b(message, args); }
		public static string FormatMessage(string message, string arg) { return b(message, arg); }
		public static string Format(string message, params object[] args) { return b(message, args); }

		public static ProviderException d(string code, string message, params object[] args) { return new ProviderException(code, b(message, args)); }
		public static ProviderException d(string code, string message, string arg) { return d(code, message, new object[] { arg }); }
		public static ProviderException Create(string code, string message, params object[] args) { return d(code, message, args); }
		public static ProviderException CreateException(string code, string message, params object[] args) { return d(code, message, args); }
		public static ProviderException CreateException(string code, string message, string arg) { return d(code, message, arg); }
		public static ProviderException CreateGenericSQLException(string code, string message, params object[] args) { return d(code, message, args); }
		public static ProviderException CreateGenericSQLException(string code, string message, string arg) { return d(code, message, arg); }

		/// <summary>An error that keeps the exception that caused it.</summary>
		public static ProviderException c(string code, string message, Exception inner, params object[] args) { return new ProviderException(code, b(message, args), inner); }
		public static ProviderException CreateWithCause(string code, string message, Exception inner, params object[] args) { return c(code, message, inner, args); }
		public static ProviderException Wrap(string code, string message, ProviderException inner) { return c(code, message, inner); }
		public static ArgumentException CreateIllegalArgumentException(string code, string message, Exception inner) { return new ArgumentException(message, inner); }

		/// <summary>Writes a warning of the engine to the trace listeners.</summary>
		public static void Warn(string code, string message) { Trace.TraceWarning(code + ": " + message); }
	}
}
