using System;

namespace SqlFunctions
{
	/// <summary> An error sink for an execution context.
	/// </summary>
	internal sealed class ErrorReporter: IErrorSink
	{
		private RequestContext context;

		/// <summary> Create a new context for a specific execution. 
		/// 
		/// </summary>
		public ErrorReporter(RequestContext a):base()
		{
			this.context=a;
		}

		/// <summary> Report an execution error </summary>
		public void ReportError(System.Exception error)
		{
			this.LogMessage("error", error.Message);
		}

		/// <summary> Report an execution error </summary>
		public void ReportError(String message)
		{
			this.LogMessage("error", message);
		}

		/// <summary> Report an execution status message </summary>
		public void LogMessage(String level, String message)
		{
			// Messages are logged under the option value N, or an empty name when it is null.
			context.contextCache.T(context.options.N== null?"":context.options.N, level, message);
		}
	}
}
