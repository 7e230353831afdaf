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
	internal partial class ExecutionError : ProviderException
	{
		private string path = "";
		private string value = "";
		private int maxRetries = -1;
		private int waitMillis = -1;
		private string matchMode = "EQUALS";

		public ExecutionError(string code, string message) : base(code, message)
		{
		}

		/// <summary>A retry rule of the connection settings (ErrorRetryPath, ErrorRetryValue, ...): the error it matches
		/// and how the request is retried.</summary>
		public ExecutionError(string code) : this(code, "")
		{
		}

		/// <summary>The path of the error field in the answer (T sets, H reads) and the value that it must hold (e sets,
		/// n reads: ResponseParser compares the field's value with it).</summary>
		public void T(string errorPath) { this.path = errorPath; }

		public string H() { return this.path; }

		public void e(string errorValue) { this.value = errorValue; }

		public string n() { return this.value; }

		/// <summary>The retries allowed for this error, -1 when not set.</summary>
		public void O(int retries) { this.maxRetries = retries; }

		/// <summary>The wait before a retry in milliseconds (v sets, a reads): -1 when not set, then the retrying command
		/// doubles its own wait.</summary>
		public void v(int millis) { this.waitMillis = millis; }

		public int a() { return this.waitMillis; }

		/// <summary>The same wait as SqlWriteCommand reads it: a positive one replaces its delay, a negative one doubles it.</summary>
		public int GetRetryAfter() { return this.a(); }

		/// <summary>How the value is matched: EQUALS or CONTAINS (n sets, X reads).</summary>
		public void n(string mode) { this.matchMode = mode; }

		public string X() { return this.matchMode; }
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
