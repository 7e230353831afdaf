namespace DataAccess
{
	// StatusClient's short names on its AsyncSessionConnector (an As2Sender): MessageClient sets the same defaults on its
	// As2Sender in the same order with the same values (0, "3DES", the MDN options text, "", "", "sha-256", ""), so M is
	// SetCompressionFormat, J SetEncryptionAlgorithm, WM SetDispositionOptionsFromHash, WJ SetDispositionNotificationTo,
	// Wq SetOriginalMic, pp SetSignatureAlgorithm and pO SetSubject
	internal partial class As2Sender
	{
		public void M(int value) { SetCompressionFormat(value); }
		public void J(string value) { SetEncryptionAlgorithm(value); }
		public void WM(string value) { SetDispositionOptionsFromHash(value); }
		public void WJ(string value) { SetDispositionNotificationTo(value); }
		public void Wq(string value) { SetOriginalMic(value); }
		public void pp(string value) { SetSignatureAlgorithm(value); }
		public void pO(string value) { SetSubject(value); }
	}

	internal partial class ComponentBase
	{
		// the component back to its initial state (As2Sender's Reset; AsyncSessionConnector resets so, then puts its AS2
		// version and FTP client back), as ChannelBase's ResetConnection for the socket components
		public virtual void ResetConnection() { Reset(); }

		// the remote host (AsyncSessionConnector hands it to its FTP client's SetUrl): the HTTP components' URL (ad)
		public virtual void SetRoot(string value) { ad(value); }

		// whether the percent done of a transfer is calculated (AsyncSessionConnector hands it to its FTP client's
		// SetCalculatePercentDone); kept: the HTTP request reports no percent
		private bool calculateFlag = true;
		public virtual void SetCalculateFlag(bool value) { calculateFlag = value; }
	}

	internal partial class ConnectionBase
	{
		// the timeout the connectors put back at a reset: 60 seconds (StatusClient's and DocumentClient's default, "timeout 60")
		public int DefaultTimeout { get { return 60; } }
	}

	internal partial class AS2Receiver
	{
		// SessionConnector's names for the log file name (GetLogFileName/SetLogFileName)
		public string GetLogFilename() { return GetLogFileName(); }
		public void SetLogFilename(string name) { SetLogFileName(name); }
	}

	internal sealed partial class SessionConnector
	{
		// the target name SetTargetName keeps (nothing reads it)
		private string targetName;
	}
}
