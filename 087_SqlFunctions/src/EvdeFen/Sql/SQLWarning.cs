/*
 * Holds a warning's message, SQL state, vendor code and optional cause; constructors that omit
 * them leave the state and cause null and the vendor code 0.
 */
using System;

namespace EvdeFen.Sql {
	public class SQLWarning
	{
		private string _sqlState;
		private int _vendorCode;
		private string _message;
		private Exception _cause;


		public SQLWarning(string reason, string sqlState, int vendorCode)
		{
			_message = reason;
			_sqlState = sqlState;
			_vendorCode = vendorCode;
		}


		public SQLWarning(string reason, string sqlState) : this(reason, sqlState, 0)
		{
		}


		public SQLWarning(string reason) : this(reason, null, 0)
		{
		}


		public SQLWarning() : this(null, null, 0, null)
		{
		}


		/// <summary>
		/// The chained constructor sets the message to null first; this body then replaces it with
		/// the cause's text, or null when no cause is given.
		/// </summary>
		public SQLWarning(Exception cause) : this(null, null, 0, cause)
		{
			_message = (cause == null? null : cause.ToString());
		}

		public SQLWarning(string reason, Exception cause) : this(reason, null, 0, cause)
		{
		}

		public SQLWarning(string reason, string sqlState, Exception cause) : this(reason, sqlState, 0, cause)
		{
		}

		public SQLWarning(string reason, string sqlState, int vendorCode, Exception cause)
		{
			_message = reason;
			_sqlState = sqlState;
			_vendorCode = vendorCode;
			_cause = cause;
		}


		public string GetMessage()
		{
			return _message;
		}

		public Exception GetCause()
		{
			return _cause;
		}
		
		public string GetSQLState()
		{
			return _sqlState;
		}
		
		public int GetErrorCode()
		{
			return _vendorCode;
		}
	}
}
