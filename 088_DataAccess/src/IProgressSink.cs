namespace DataAccess
{
	/// <summary>
	/// The progress of RsaProcessor (RsaProcessor.cs): its status line (vc) and the bytes done with
	/// their percent (vL), as 090's IProgressSink (OAuthClient.Interfaces.cs: ReportStep(code, description), ReportBytes(bytes,
	/// percent)) holds them.
	/// </summary>
	internal interface IProgressSink
	{
		void vc(int code, string message);
		void vL(long bytes, int percent);
	}
}
