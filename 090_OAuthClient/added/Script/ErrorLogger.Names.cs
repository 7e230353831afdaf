namespace OAuthClient
{
	// The names under which the keywords and streams call the log of a run (src/ErrorLogger.cs).
	internal sealed partial class ErrorLogger
	{
		public void S(string message, System.Exception error) { this.LogException(message, error); }

		public void E(string script, string type, string message) { this.WriteLog(script, type, message); }
	}
}
