/*
 * Exception that wraps an EdiException and carries an integer code, which stays -1 unless the
 * inner exception is an EdiException, in which case the code is read from it.
 */
using System;

namespace DataAccess
{
	internal partial class ConnectionRefusedException : Exception
	{
		private int errorCode;

		public ConnectionRefusedException()
		{
			this.errorCode = -1;
		}

		internal ConnectionRefusedException(EdiException error) : this(error.q(), error)
		{
		}

		public ConnectionRefusedException(string message, Exception inner) : base(message, inner)
		{
			this.errorCode = -1;
			if (inner != null && inner is EdiException)
			{
				this.errorCode = ((EdiException)inner).n();
			}
		}

		public int GetErrorCode()
		{
			return this.errorCode;
		}
	}
}
