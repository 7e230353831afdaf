using System;

namespace SqlFunctions
{
	/// <summary>
	/// Builds the driver's errors: a ProviderException that carries the part that raised it (code)
	/// and the message, formatted with its arguments.
	/// </summary>
	internal static class ErrorFactory2
	{
		public static string FormatMessage(string message, params object[] args)
		{
			return args == null || args.Length == 0 ? message : string.Format(System.Globalization.CultureInfo.InvariantCulture, message, args);
		}

		public static string Format(string message, params object[] args)
		{
			return FormatMessage(message, args);
		}

		public static ProviderException Create(string code, string message, params object[] args)
		{
			return new ProviderException(code, FormatMessage(message, args));
		}

		public static ProviderException CreateException(string code, string message, params object[] args)
		{
			return Create(code, message, args);
		}

		public static ProviderException d(string code, string message, params object[] args)
		{
			return Create(code, message, args);
		}

		/// <summary>An error without a code (the feature is not supported, ...).</summary>
		public static ProviderException b(string message, params object[] args)
		{
			return Create("", message, args);
		}

		public static ProviderException c(string code, string message, Exception cause, params object[] args)
		{
			return new ProviderException(code, FormatMessage(message, args), cause);
		}

		public static ProviderException CreateWithCause(string code, string message, Exception cause, params object[] args)
		{
			return c(code, message, cause, args);
		}
	}
}
