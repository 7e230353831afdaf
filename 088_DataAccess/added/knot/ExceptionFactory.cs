using System;
using System.Data.CData.GoogleAnalytics;
using System.Data.Common;

namespace DataAccess
{
	/// <summary>
	/// The provider's errors with a numeric code (GoogleAnalyticsException: "[code] message"), after 087's readable twin
	/// ErrorFactory (ConnectException): an error of a code and message, with its cause when one is given; a code alone
	/// (FromCode) has no message; the message of b is formatted with its values as ErrorFactory.a formats them. Wrap and
	/// Convert give the exception as the provider throws it: a DbException stays as it is, anything else becomes error 500
	/// with its message and itself as the cause.
	/// </summary>
	internal static class ExceptionFactory
	{
		public static GoogleAnalyticsException Create(int code, string message) { return new GoogleAnalyticsException(code, message); }

		public static GoogleAnalyticsException Wrap(int code, string message, Exception inner) { return new GoogleAnalyticsException(code, message, inner); }

		public static GoogleAnalyticsException ConvertException(int code, string message, Exception inner) { return Wrap(code, message, inner); }

		public static GoogleAnalyticsException C(int code, string message, Exception inner) { return Wrap(code, message, inner); }

		public static GoogleAnalyticsException FromCode(int code) { return Create(code, null); }

		public static GoogleAnalyticsException b(int code, string message, object[] args) { return Create(code, ErrorFactory.a(message, args)); }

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
