namespace OAuthClient
{
	/// <summary>
	/// The replay of a recorded HTTP test file (an internal "__httptestfile" attribute of a request) in place of the
	/// network. No part holds it, and the recorded file's form (ValidationRecorder's header of line ranges and blocks)
	/// is not read back by any caller: a request that names a test file is refused here, before anything is sent.
	/// </summary>
	internal sealed class OfflineTransport
	{
		public OfflineTransport(HttpRequestSettings settings)
		{
			throw new MelmeTro.MIRORELException("500", "Replaying the HTTP test file " + settings.GetTestFile() + " is not supported by this build.");
		}

		public void S() { }

		public void j() { }

		public void x(EventBridge bridge, string method, object body) { }
	}
}
