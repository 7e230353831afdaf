using System;

namespace SqlFunctions
{
	/// <summary>A result-set value that cannot be read as the asked type.</summary>
	internal class ValueUnavailableException : Exception
	{
		public ValueUnavailableException(string message) : base(message)
		{
		}
	}

	/// <summary>A column kept by ResultCache under its index.</summary>
	internal sealed class CachedColumn
	{
	}

	internal static class PathUtils
	{
		public static string GetAbsolutePath(string path)
		{
			return System.IO.Path.GetFullPath(path);
		}
	}

	internal static class ErrorFactory3
	{
		public static ProviderException L(string code, string message)
		{
			return new ProviderException(code, message);
		}
	}
}

namespace SqlFunctions
{
	/// <summary>A failure of a statement on the server, with its code (retried by SqlWriteCommand, recorded by the executor).</summary>
	internal class ExecutionError : ProviderException
	{
		public ExecutionError(string code, string message) : base(code, message)
		{
		}
	}

	/// <summary>An HTTP or socket failure with its status code (i()): 301, 504, the WinSock codes of a broken connection.</summary>
	internal class HttpStatusException : ProviderException
	{
		private readonly int status;

		public HttpStatusException(int status, string message) : base(status.ToString(System.Globalization.CultureInfo.InvariantCulture), message)
		{
			this.status = status;
		}

		public int i()
		{
			return status;
		}
	}
}
