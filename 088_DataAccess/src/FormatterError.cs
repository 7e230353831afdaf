namespace DataAccess
{
	/// <summary>
	/// The error of a script element or formatter: a code ("mirorel:format", the code a throw element renders), a message
	/// and the element or parse position it arose at; l() sets its details (as the driver's ProviderException keeps them).
	/// </summary>
	internal class FormatterError : ProviderException
	{
		private readonly object source;

		public FormatterError(string code, string message, object source) : base(code, message)
		{
			this.source = source;
		}

		public void l(string details) { SetDetails(details); }
	}
}
