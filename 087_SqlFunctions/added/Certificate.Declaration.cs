namespace SqlFunctions
{
	/// <summary>
	/// An X.509 certificate of the driver's TLS and CMS layers (the signer's certificate of a verified message, the peer's
	/// of a TLS handshake). It declares no members: VerificationResult, the only caller in the build, holds one; its
	/// constructors and readers are used by the TLS and CMS files (TlsHandshake, SignedMessageVerifier, JUA), out of the build.
	/// </summary>
	internal sealed partial class Certificate
	{
	}
}
