using System;
using System.IO;

namespace OAuthClient
{
	/// <summary>An in-memory byte sink (HttpRequestProcessor joins a request body in it): the bytes written, P all of them.</summary>
	internal class ByteSink : MemoryStream
	{
		public byte[] P() { return this.ToArray(); }

		/// <summary>ByteStreamWriter's names: the count of the bytes written, and the emptying of the sink.</summary>
		public new long Length() { return base.Length; }
		public void Clear() { this.SetLength(0); }
	}

	/// <summary>A file opened for reading as the provider's byte stream (BinaryValue): a file attached to a request.</summary>
	internal class FileStreamWrapper : FileStream
	{
		public FileStreamWrapper(string path) : base(path, FileMode.Open, FileAccess.Read, FileShare.Read)
		{
		}
	}

	/// <summary>An HTTP 401 answer (HttpRequestProcessor.ThrowError): the code and the message.</summary>
	internal class UnauthorizedException : MelmeTro.MIRORELException
	{
		public UnauthorizedException(string code, string message) : base(code, message)
		{
		}
	}

	/// <summary>A log that tells its verbosity, B (HttpRequestProcessor passes the engine a log level made from it).</summary>
	internal interface LogLevelSource
	{
		int B();
	}

	/// <summary>The HTTP errors of HttpRequestProcessor: t the host of a URL, V the message of a failed request, H the retryable ones.</summary>
	internal static partial class ErrorFormatter
	{
		public static string t(string url)
		{
			Uri uri;
			return Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host : "";
		}

		/// <summary>The message of the response's error handler, else the failure's own message, else the status text with its code.</summary>
		public static string V(Exception error, string handlerMessage, string statusText, int statusCode)
		{
			if (!StringUtil2.Tk(handlerMessage))
			{
				return handlerMessage;
			}
			string message = error == null ? null : StringUtil2.wZ(error);
			if (!StringUtil2.Tk(message))
			{
				return message;
			}
			return statusCode > 0 ? statusCode + " " + statusText : statusText;
		}

		/// <summary>
		/// A failure worth a retry is thrown as RetryableErrorType (with its status as the code): with retryOnCommonError
		/// the statuses 429, 502, 503, 504 and 524 (too many requests, bad gateway, unavailable, gateway time-out, a
		/// time-out, as 087's ResponseParser lists them) and a reset or timed-out connection; and any failure whose
		/// message holds one of the platform errors given. Else nothing happens.
		/// </summary>
		public static void H(Exception error, string message, string url, int statusCode, string statusText, bool retryOnCommonError, string[] platformErrors)
		{
			string text = message ?? "";
			if (retryOnCommonError)
			{
				if (statusCode == 429 || statusCode == 502 || statusCode == 503 || statusCode == 504 || statusCode == 524)
				{
					throw new RetryableErrorType(statusCode + "", text);
				}
				if (statusCode == 0 && (StringUtil2.En(text, "Connection reset", true) || StringUtil2.En(text, "Timeout", true)))
				{
					throw new RetryableErrorType(text, error);
				}
			}
			if (platformErrors != null)
			{
				foreach (string platformError in platformErrors)
				{
					if (!StringUtil2.Tk(platformError) && text.IndexOf(platformError, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						throw new RetryableErrorType(text, error);
					}
				}
			}
		}
	}
}
