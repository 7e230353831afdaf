using System;

namespace DataAccess
{
	/// <summary>
	/// The error of the JSON tokenizer, the runtime settings (timeout, interruption) and the column list: a code and
	/// a message, like the components' EdiException, whose message readers (J, GetMessage) callers also reach
	/// through this name.
	/// </summary>
	internal partial class ExceptionMessages : EdiException
	{
		public ExceptionMessages(int code, string message) : base(code, message) { }

		public ExceptionMessages(Exception inner) : base(inner) { }
	}
}
