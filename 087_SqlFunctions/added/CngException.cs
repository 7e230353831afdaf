using System;

namespace SqlFunctions
{
	/// <summary>
	/// An error of the driver's crypto, socket and transfer layers: a numeric code (f, GetCode) and
	/// a message (Q). An error built from another exception takes its code and message.
	/// </summary>
	internal partial class CngException : Exception
	{
		private readonly int code;

		internal CngException(int code, string message) : base(message)
		{
			this.code = code;
		}

		internal CngException(string message) : this(0, message)
		{
		}

		internal CngException(Exception cause) : base(v(cause), cause)
		{
			this.code = k(cause);
		}

		internal CngException(Exception cause, int code, string message) : base(message, cause)
		{
			this.code = code;
		}

		internal int f()
		{
			return this.code;
		}

		internal int GetCode()
		{
			return this.code;
		}

		internal string Q()
		{
			return this.Message;
		}

		/// <summary>The message of an exception.</summary>
		internal static string v(Exception e)
		{
			return e == null ? "" : e.Message;
		}

		internal static string GetMessage(Exception e)
		{
			return v(e);
		}

		/// <summary>The code of an exception: the socket error, the Win32 error, the driver's code, or 0.</summary>
		internal static int k(Exception e)
		{
			if (e is System.Net.Sockets.SocketException)
			{
				return ((System.Net.Sockets.SocketException)e).ErrorCode;
			}
			if (e is System.ComponentModel.Win32Exception)
			{
				return ((System.ComponentModel.Win32Exception)e).NativeErrorCode;
			}
			if (e is CngException)
			{
				return ((CngException)e).code;
			}
			return 0;
		}
	}
}
