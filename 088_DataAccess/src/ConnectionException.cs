/*
 * Exception for connection failures, fixed to error code 1 and SQL state 08001.
 */
using System;

namespace DataAccess
{
	[Serializable]
	internal class ConnectionException : SqlStateException
	{
		public ConnectionException(String message, String details) : base(1, "08001", message, details, null) {
		}
	}
}
