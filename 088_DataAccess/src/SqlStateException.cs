/*
 * Base exception that carries a numeric error code and a SQL state string alongside the message
 * and details passed to ProviderException. GetObjectData writes both values into the serialization
 * data, under the keys GetExceptionType and GetSqlState, before the base values.
 */
using System;

namespace DataAccess
{
[Serializable]
internal abstract class SqlStateException : ProviderException
	{
		protected internal int errorCode;

		public int GetErrorCode2() {
			return errorCode;
		}

		protected internal String sqlState;

		public String GetSqlState() {
			return sqlState;
		}

		public SqlStateException(int errorCode, String sqlState, String message, String details, Exception inner)
			: base(message, details, inner) {
			this.errorCode = errorCode;
			this.sqlState = sqlState;
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			// A null info throws before anything is written.
			if (info == null) {
				throw new ArgumentNullException("info");
			}
			info.AddValue("GetExceptionType", GetErrorCode2());
			info.AddValue("GetSqlState", (Object)GetSqlState());
			base.GetObjectData(info, context);
		}
	}
}
