namespace DataAccess
{
	// The listeners of the JOSE and digest components, which no part declares and no class implements: each component
	// takes its listener object when it is one ("listenerObject is IX") and tells it its events, so each interface
	// holds the events its component raises, under the names and with the arguments it calls them by.

	/// <summary>The events of JwsVerifier (JwsVerifier.cs: ReportStatus, OnCertificateEvent, OnVerificationEvent).</summary>
	internal interface VerificationListener
	{
		void q(int code, string message);
		void c(string first, string second);
		void V(string first, string second, int value);
	}

	/// <summary>The events of JweEncryptor (JweEncryptor.cs: ReportStatus, OnRecipientAdded, OnEncryptedPart).</summary>
	internal interface EncryptionListener
	{
		void G(int code, string message);
		void J(string first, string second);
		void o(string first, string second, int value);
	}

	/// <summary>The events of DigestProcessor (DigestProcessor.cs: ReportStatus, NotifyProgress).</summary>
	internal interface ProgressListener
	{
		void ve(int code, string message);
		void vu(long processed, int percent);
	}

	/// <summary>The events of SecurityConfiguration (SecurityConfiguration.cs: OnStatusChanged, NotifyProgress).</summary>
	internal interface ProgressListener2
	{
		void vK(int code, string message);
		void vQ(long total, int percent);
	}
}
