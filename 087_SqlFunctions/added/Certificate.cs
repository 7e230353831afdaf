namespace SqlFunctions
{
	/// <summary>
	/// An X.509 certificate of the driver's TLS and CMS layers (the signer's certificate of a verified message, the peer's
	/// of a TLS handshake). No member is written yet: VerificationResult, the only caller in the build, holds one; its
	/// constructors and readers wait for the TLS and CMS files (TlsHandshake, SignedMessageVerifier, JUA).
	/// </summary>
	internal sealed partial class Certificate
	{
	}
}
