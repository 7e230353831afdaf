namespace SqlFunctions
{
	internal partial interface IProgressListener
	{
		// SymmetricCipher.ReportError's call: an error code and its message
		void OnError(int code, string message);
		// SymmetricCipher.RaiseProgress's call: bytes done and percent
		void OnProgress(long length, int percent);
	}
}
