/*
 * Exception for execution failures, with error code 8 and a SQL state chosen by the caller.
 */
using System;

namespace DataAccess
{
	[Serializable]
internal class ExecutionException : SqlStateException
	{
		public ExecutionException(String sqlState, String message, String details) : base(8, sqlState, message, details, null) {
		}
	}
}
