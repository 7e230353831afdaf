using System;
using MelmeTro;

namespace OAuthClient
{

	/// <summary>
	/// Exception class for SOAP connections.
	/// </summary>
	internal class SoapException : Exception
	{
		private int errorCode;

		/// <summary>
		/// Get standard Net Exception Message
		/// </summary>
		public static String MessageOf(Exception ex)
		{
			return ex.Message;
        }

		// This constructor stores an inner exception, an error code and an error message in the exception.
        public SoapException(Exception inner, int code, String message) : base(message, inner)
		{
			errorCode = code;
        }

		// This constructor stores an error code and an error message in the exception.
		// Use this one when an error code is available but no inner exception is available.
        public SoapException(int code, String message) : this(null, code, message)
		{
        }

		// This constructor stores an error message in the exception.
		// Use this one when an error message is available but no inner exception or error code is available.
        public SoapException(String message) : this(0, message)
		{
        }

		/// <summary>
		/// Gets the numeric error code associated with this exception.
		/// </summary>
		/// <returns> The numeric error code associated with this exception. </returns>
		public virtual int GetErrorCode()
		{
			return errorCode;
		}

		/// <summary>
		/// Get the error message of the exception.
		/// </summary>
		/// <returns> The error message of this exception. </returns>
		public virtual String DescribeError()
		{
			return Message;
		}
	}
}
