using System.Globalization;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>Builds the script errors that functions and formatters throw.</summary>
	internal static class SqlErrors
	{
		/// <summary>The message with {0}, {1}, ... replaced by the arguments.</summary>
		public static string c(string message, object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return message;
			}
			return string.Format(CultureInfo.InvariantCulture, message, args);
		}

		public static MIRORELException Y(string code, string message, params object[] args)
		{
			return new MIRORELException(code, c(message, args));
		}

		public static MIRORELException Create(string code, string message, params object[] args)
		{
			return Y(code, message, args);
		}

		public static MIRORELException CreateException(string code, string message)
		{
			return new MIRORELException(code, message);
		}
	}
}
