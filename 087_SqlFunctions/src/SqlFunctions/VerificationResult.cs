/*
 * Holds one signer's verification outcome; strings default to empty, Digest to ChannelBase.N,
 * certificate null.
 */
namespace SqlFunctions
{
	internal sealed class VerificationResult
	{
		public byte[] Digest = ChannelBase.N;

		public string DigestAlgorithm = "";

		public string Capabilities = "";

		public string SignatureAlgorithm = "";

		public string SigningTime = "";

		public Certificate SignerCertificate = null;
	}
}
