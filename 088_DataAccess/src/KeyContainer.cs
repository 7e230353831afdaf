using System;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace DataAccess
{
	/// <summary>
	/// An elliptic-curve key for XML-Enc 1.1's ECDH-ES key agreement (089's EcKeyContainer.CopyFrom): LoadFrom takes the
	/// curve, the point and, with withSecret, the scalar of an SshKeyBlob.
	/// </summary>
	internal sealed class KeyContainer
	{
		internal X9ECParameters Curve;
		internal Org.BouncyCastle.Math.EC.ECPoint Point;
		internal BigInteger Secret;

		public void LoadFrom(SshKeyBlob key, bool withSecret)
		{
			Curve = ECNamedCurveTable.GetByOid(new Org.BouncyCastle.Asn1.DerObjectIdentifier(key.w()));
			Point = Curve.Curve.CreatePoint(new BigInteger(1, key.f), new BigInteger(1, key.L));
			Secret = withSecret ? new BigInteger(1, key.m) : null;
		}
	}

	/// <summary>
	/// DeriveKey's key agreement (089's EcKeyProvider): operation 13 is ECDH with NIST SP 800-56A's concatenation KDF
	/// (ConcatKDF: hash(counter || Z || AlgorithmID || PartyUInfo || PartyVInfo || SuppPubInfo || SuppPrivInfo) until
	/// the key length, which SuppPubInfo gives in bits); Decrypt agrees the secret Z of the own key and the recipient's
	/// public key, GetOutput gives the derived key.
	/// </summary>
	internal sealed class KeyedCryptoTransform
	{
		private int operation;
		private string hashName = "SHA256";
		private byte[] algorithmId = new byte[0];
		private byte[] partyU = new byte[0];
		private byte[] partyV = new byte[0];
		private byte[] suppPub = new byte[0];
		private byte[] suppPriv = new byte[0];
		private KeyContainer ownKey;
		private KeyContainer recipientKey;
		private byte[] output = new byte[0];

		public KeyedCryptoTransform(object owner, object context)
		{
		}

		public void SetOperation(int value) { operation = value; }

		public void SetConcatHashName(string value) { hashName = value; }

		public void SetConcatAlgorithmData(byte[] value) { algorithmId = value ?? new byte[0]; }

		public void SetConcatPartyUData(byte[] value) { partyU = value ?? new byte[0]; }

		public void SetConcatPartyVData(byte[] value) { partyV = value ?? new byte[0]; }

		public void SetConcatSuppPubData(byte[] value) { suppPub = value ?? new byte[0]; }

		public void SetConcatSuppPrivData(byte[] value) { suppPriv = value ?? new byte[0]; }

		public void SetEncryptionKey(KeyContainer key) { ownKey = key; }

		public void SetRecipientKey(KeyContainer key) { recipientKey = key; }

		public byte[] GetOutput() { return output; }

		public void Decrypt()
		{
			if (operation != 13)
			{
				throw new EdiException(1249, "Unsupported key agreement operation: " + operation);
			}
			byte[] z = recipientKey.Point.Multiply(ownKey.Secret).Normalize().AffineXCoord.GetEncoded();
			int length = (suppPub[0] << 24 | suppPub[1] << 16 | suppPub[2] << 8 | suppPub[3]) / 8;
			IDigest digest = DigestUtilities.GetDigest(hashName);
			output = new byte[length];
			byte[] block = new byte[digest.GetDigestSize()];
			for (int counter = 1, done = 0; done < length; counter++, done += block.Length)
			{
				digest.BlockUpdate(new[] { (byte)(counter >> 24), (byte)(counter >> 16), (byte)(counter >> 8), (byte)counter }, 0, 4);
				foreach (byte[] part in new[] { z, algorithmId, partyU, partyV, suppPub, suppPriv })
				{
					digest.BlockUpdate(part, 0, part.Length);
				}
				digest.DoFinal(block, 0);
				Array.Copy(block, 0, output, done, Math.Min(block.Length, length - done));
			}
		}
	}

	internal static class PublicKeyInfo2Blob
	{
		extension(PublicKeyInfo2 key)
		{
		// The public key as an SshKeyBlob (curve, point), as CertificateHelper's KeyBlob makes a certificate's
		public SshKeyBlob bwv
		{
			get
			{
				var ec = (ECPublicKeyParameters)key.PublicKey;
				var blob = new SshKeyBlob();
				blob.l(ec.PublicKeyParamSet.Id);
				Org.BouncyCastle.Math.EC.ECPoint q = ec.Q.Normalize();
				blob.f = SshKeyBlob.yj(q.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), blob.x());
				blob.L = SshKeyBlob.yj(q.AffineYCoord.ToBigInteger().ToByteArrayUnsigned(), blob.x());
				return blob;
			}
		}
		}
	}

	internal static partial class CertificateHelper
	{
		// A PEM-armored DER SubjectPublicKeyInfo read into the key (DecryptKeyAgreement's originator key)
		public static void be(PublicKeyInfo2 key, string pem)
		{
			System.Security.Cryptography.PemFields fields = System.Security.Cryptography.PemEncoding.Find(pem);
			key.PublicKey = PublicKeyFactory.CreateKey(Convert.FromBase64String(pem.Substring(fields.Base64Data.Start.Value, fields.Base64Data.End.Value - fields.Base64Data.Start.Value)));
		}
	}

	internal partial class DigestNameResolver
	{
		// MapDigestName: a hash name as its XML-DSig URI (SetEncryptionDigestAlgorithm)
		public void n(string name, ByteBuffer2 result) { MapDigestName(name, result); }

		// MapSignatureMethod: RSA-SHA256 and the like as the SignatureMethod URI (SetSignatureAlgorithm)
		public void b(string name, ByteBuffer2 result) { MapSignatureMethod(name, result); }

		// MapDigestMethod: a DigestMethod URI as its hash name (DeriveKey's KDF digest)
		public void T(string uri, ByteBuffer2 result) { MapDigestMethod(uri, result); }
	}

	internal sealed partial class ByteBuffer2
	{
		// The byte at index set to c (DeriveKey's one-byte zero buffer)
		public void S(int index, char c)
		{
			string text = f();
			M(text.Substring(0, index) + c + text.Substring(index + 1));
		}
	}
}
