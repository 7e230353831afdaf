namespace SqlFunctions
{
	/// <summary>RsaSigner's listener (from its calls): the error and the progress it reports.</summary>
	internal interface SignerEvents
	{
		// RsaSigner.OnProgressMessage: an error code and message
		void OnError(int code, string message);

		// RsaSigner.NotifyProgress: the bytes processed and the percent done (-1 if the total is unknown)
		void OnProgress(long bytesProcessed, int percent);
	}
}
