namespace DataAccess
{
	internal partial class EdiException
	{
		/// <summary>The error's text (TerminalChannel logs PendingError.GetMessage(); GetText's value).</summary>
		public string GetMessage() { return Message; }
	}
}
