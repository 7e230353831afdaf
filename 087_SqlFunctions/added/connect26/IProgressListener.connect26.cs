namespace SqlFunctions
{
	internal partial interface IProgressListener
	{
		// SymmetricCipher.ReportError's call: an error code and its message
		void CA(int code, string message);
		// SymmetricCipher.RaiseProgress's call: bytes done and percent
		void CZ(long length, int percent);
	}
}
