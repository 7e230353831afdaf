namespace SqlFunctions
{
	/// <summary>HashComputer's listener (from its calls, as RsaSigner's SignerEvents): the error and the progress it reports.</summary>
	internal interface HashEvents
	{
		// HashComputer's error: a code and message
		void OnError(int code, string message);

		// HashComputer.NotifyProgress: the bytes processed and the percent done (-1 if the total is unknown)
		void OnProgress(long bytesProcessed, int percent);
	}
}
