namespace OAuthClient
{
	/// <summary>Receives the messages that DiagnosticLog writes.</summary>
	internal interface kD
	{
		void c(string message, object[] args);
	}
}
