namespace DataAccess
{
	internal partial class ExceptionMessages
	{
		// EdiException's message-only form (ProviderConnection's column list: "The column name [{0}] already exists.")
		public ExceptionMessages(string message) : base(message) { }
	}
}
