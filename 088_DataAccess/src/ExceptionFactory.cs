using System;
using System.Data.CData.GoogleAnalytics;
using System.Data.Common;

namespace DataAccess
{
	/// <summary>
	/// The provider's errors with a numeric code (GoogleAnalyticsException: "[code] message"), like 087's readable twin
	/// ErrorFactory (ConnectException): an error of a code and message, with its cause when one is given; a code alone
	/// (FromCode, or b without a message) takes the code's text, as 090's RestErrorMessages maps them (Text: the codes 088
	/// throws so); the message of b is formatted with its values as ErrorFactory.a formats them. Wrap and
	/// Convert give the exception as the provider throws it: a DbException stays as it is, anything else becomes error 500
	/// with its message and itself as the cause.
	/// </summary>
	internal static class ExceptionFactory
	{
		public static GoogleAnalyticsException Create(int code, string message) { return new GoogleAnalyticsException(code, message); }

		public static GoogleAnalyticsException Wrap(int code, string message, Exception inner) { return new GoogleAnalyticsException(code, message, inner); }

		public static GoogleAnalyticsException ConvertException(int code, string message, Exception inner) { return Wrap(code, message, inner); }

		public static GoogleAnalyticsException C(int code, string message, Exception inner) { return Wrap(code, message, inner); }

		public static GoogleAnalyticsException FromCode(int code) { return Create(code, Text(code)); }

		public static GoogleAnalyticsException b(int code, string message, object[] args)
		{
			// ResultSetReader2.GetSchemaTable gives the cause as the one value (087's twin: ErrorFactory.X(400, message, cause)):
			// it is kept as the inner exception and the message is not formatted.
			if (args != null && args.Length == 1 && args[0] is Exception cause)
			{
				return Wrap(code, message ?? Text(code), cause);
			}
			return Create(code, ErrorFactory.a(message ?? Text(code), args));
		}

		private static string Text(int code)
		{
			switch (code)
			{
				case 201: return "Cannot execute a command on a closed connection.";
				case 240: return "You must specify a connection object before executing the command.";
				case 300: return "Cannot read a closed data reader.";
				case 302: return "Cannot read past the last record in the result set.";
				case 401: return "This method or property cannot be called on Null values.";
			}
			return "";
		}

		public static Exception Wrap(Exception e)
		{
			if (e is DbException)
			{
				return e;
			}
			return new GoogleAnalyticsException(500, e.Message, e);
		}

		public static Exception Convert(Exception e) { return Wrap(e); }
	}
}
