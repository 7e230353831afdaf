/*
 * An exception that keeps a context name beside its message and builds a combined text of the form
 * context, " -- ", message.
 */
using System;

namespace DataAccess
{
	internal class ContextualException : Exception
	{
		private string context;

		private string fullMessage;

		public ContextualException(string contextName, string message) : base(message)
		{
			context = contextName;
			// A null context gives an empty prefix, so the message "x" becomes " -- x".
			fullMessage = ((contextName == null) ? "" : contextName) + " -- " + message;
		}

		public ContextualException(string contextName, string message, Exception innerException) : base(message, innerException)
		{
			context = contextName;
			fullMessage = ((contextName == null) ? "" : contextName) + " -- " + message;
		}
	}
}
