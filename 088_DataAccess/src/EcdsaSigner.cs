using System.Security.Cryptography;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The ECDSA signer of a JWT assertion (JwtAssertionBuilder's ES256, ES384 and ES512), RsaJwsSigner's twin: the key
	/// is the certificate EcKeyBuilder loaded (SetKey), the input text is signed with its private key over SHA-256, SHA-384 or
	/// SHA-512 (hash algorithm 2, 3 or 4, as JwtAssertionBuilder names them; SHA-256 when none is set), and the signature is
	/// R and S side by side (IEEE P1363), the form a JWS's ES signatures take (RFC 7518, 3.4).
	/// </summary>
	internal sealed class EcdsaSigner
	{
		private int hashAlgorithm = 2;

		private CertificateHandle key;

		private string inputText = "";

		private byte[] signature = new byte[0];

		public void SetHashAlgorithm(int algorithm) { this.hashAlgorithm = algorithm; }

		public void SetKey(CertificateHandle value) { this.key = value; }

		public void SetInputText(string text) { this.inputText = text ?? ""; }

		public byte[] GetSignature() { return this.signature; }

		public void Sign()
		{
			if (this.key == null || !this.key.HasPrivateKey())
			{
				throw new CryptographicException("The certificate has no private key to sign with.");
			}
			using (ECDsa ecdsa = ECDsa.Create())
			{
				ecdsa.ImportFromPem(this.key.GetPrivateKeyText());
				HashAlgorithmName hash = this.hashAlgorithm == 3 ? HashAlgorithmName.SHA384 : this.hashAlgorithm == 4 ? HashAlgorithmName.SHA512 : HashAlgorithmName.SHA256;
				this.signature = ecdsa.SignData(Encoding.UTF8.GetBytes(this.inputText), hash, DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
			}
		}
	}
}
