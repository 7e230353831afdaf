global using oVW = DataAccess.GcmDecryptTransform;

using System;
using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>
	/// A CMS AuthEnvelopedData (RFC 5083, id-ct-authEnvelopedData 1.2.840.113549.1.9.16.1.23), the AES-GCM form of
	/// EnvelopedData that CmsDecryptor decrypts: after the encrypted content info come the optional [1] authenticated
	/// attributes h (their header as read, O, and content: CmsDecryptor authenticates them, with the SET tag, as the GCM
	/// associated data), the MAC n (the GCM tag) and the optional [2] unauthenticated attributes.
	/// </summary>
	internal sealed class AuthenticatedEnvelope : EnvelopedDataStructure
	{
		internal AuthAttributes h = new AuthAttributes();
		internal Asn1OctetString n = new Asn1OctetString();
		internal Asn1Element unauthAttrs = new Asn1Element();

		public AuthenticatedEnvelope(ContentSink sink) : base(sink)
		{
			this.h.ExpectedTag = 161;
			this.unauthAttrs.ExpectedTag = 162;
		}

		protected override int DecodeAfterContent(byte[] octets, int position)
		{
			if (!this.n.HeaderParsed && !this.h.Complete)
			{
				if (!this.h.HeaderParsed && position >= octets.Length)
				{
					return position;
				}
				if (this.h.HeaderParsed || octets[position] == 161)
				{
					position = this.h.DecodeFrom(octets, position);
					if (!this.h.Complete)
					{
						return position;
					}
				}
			}
			position = this.n.DecodeFrom(octets, position);
			if (!this.n.Complete)
			{
				return position;
			}
			if (!this.unauthAttrs.Complete && (this.unauthAttrs.HeaderParsed || (position < octets.Length && octets[position] == 162)))
			{
				position = this.unauthAttrs.DecodeFrom(octets, position);
				if (!this.unauthAttrs.Complete)
				{
					return position;
				}
			}
			return DecodeEndOfContents(octets, position);
		}
	}

	/// <summary>The [1] authenticated attributes of an AuthEnvelopedData, kept with the header bytes they were read with (O).</summary>
	internal sealed class AuthAttributes : Asn1Element
	{
		internal byte[] O;

		public override int DecodeFrom(byte[] data, int offset)
		{
			bool before = !this.HeaderParsed;
			int start = offset;
			offset = base.DecodeFrom(data, offset);
			if (before && this.HeaderParsed && this.O == null)
			{
				this.O = StringUtil2.a(data, start, this.Indefinite ? 2 : this.HeaderLength);
			}
			return offset;
		}
	}

	/// <summary>
	/// The AES-GCM decryption of a CMS content (CmsDecryptor: decryptor is oVW): made by AesGcmTransformer.Xr with the key,
	/// given the nonce, the associated data and the tag once the MAC is read (Xv), and TransformFinalBlock decrypts the whole
	/// buffered content and checks the tag (AesGcmTransformer's AeadTransform does the work).
	/// </summary>
	internal class GcmDecryptTransform : ICryptoTransform
	{
		private readonly AesGcmTransformer cipher;

		public GcmDecryptTransform(AesGcmTransformer cipher)
		{
			this.cipher = cipher;
		}

		// the nonce (the GCM parameters' salt), the associated data (the authenticated attributes), the tag (the MAC) and its size in bits
		public void Xv(byte[] nonce, byte[] associatedData, byte[] tag, int tagBits)
		{
			cipher.SetNonce(nonce);
			cipher.SetAssociatedData(associatedData);
			cipher.SetTag(tag);
			cipher.SetTagSize(tagBits);
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			return cipher.CreateDecryptor().TransformFinalBlock(inputBuffer, inputOffset, inputCount);
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			throw new CryptographicException("AES-GCM content is decrypted whole, by TransformFinalBlock.");
		}

		public bool CanReuseTransform => false;
		public bool CanTransformMultipleBlocks => false;
		public int InputBlockSize => 1;
		public int OutputBlockSize => 1;
		public void Dispose() { }
	}

	// CmsDecryptor casts its GCM decryptor to one of these, by the process-wide FIPS switch (EmptyBytes.hmp): the same
	// decryption (the caller settles no difference)
	internal static class AesGcmCipher
	{
		internal sealed class Decryptor : GcmDecryptTransform
		{
			public Decryptor(AesGcmTransformer cipher) : base(cipher) { }
		}
	}

	internal static class AesGcmCipherV2
	{
		internal sealed class Decryptor : GcmDecryptTransform
		{
			public Decryptor(AesGcmTransformer cipher) : base(cipher) { }
		}
	}

	internal partial class AesGcmTransformer
	{
		// A decryption with the key and nonce (and, when given, the associated data and tag): CmsDecryptor passes the key and
		// nonce and gives the rest with Xv once read; ProtectedKeyImporter passes all four and decrypts at once
		public GcmDecryptTransform Xr(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag)
		{
			SetKey(key);
			SetNonce(nonce);
			if (associatedData != null)
			{
				SetAssociatedData(associatedData);
			}
			if (tag != null)
			{
				SetTag(tag);
				SetTagSize(tag.Length * 8);
			}
			return EmptyBytes.hmp ? new AesGcmCipherV2.Decryptor(this) : new AesGcmCipher.Decryptor(this);
		}
	}

	internal static partial class CryptoFactory
	{
		// CmsDecryptor's key transport: the content key decrypted with the recipient's RSA private key (RSAParameters), PKCS #1
		// v1.5 or RSAES-OAEP with its hash (SHA-1 when none is named), MGF1 hash (the hash when none) and label
		public static byte[] i(object keyParameters, byte[] encryptedKey, bool oaep, byte[] label, string hashName, string maskHashName)
		{
			if (!(keyParameters is RSAParameters rsa))
			{
				throw new CryptographicException("The recipient key is not an RSA key.");
			}
			Org.BouncyCastle.Crypto.AsymmetricKeyParameter key = Org.BouncyCastle.Security.DotNetUtilities.GetRsaKeyPair(rsa).Private;
			Org.BouncyCastle.Crypto.IAsymmetricBlockCipher engine;
			if (oaep)
			{
				string hash = string.IsNullOrEmpty(hashName) ? "SHA-1" : hashName;
				string mask = string.IsNullOrEmpty(maskHashName) ? hash : maskHashName;
				engine = new Org.BouncyCastle.Crypto.Encodings.OaepEncoding(new Org.BouncyCastle.Crypto.Engines.RsaBlindedEngine(), Org.BouncyCastle.Security.DigestUtilities.GetDigest(hash), Org.BouncyCastle.Security.DigestUtilities.GetDigest(mask), label);
			}
			else
			{
				engine = new Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.RsaBlindedEngine());
			}
			engine.Init(false, key);
			return engine.ProcessBlock(encryptedKey, 0, encryptedKey.Length);
		}

		// CmsDecryptor's random content key, used in place of one that does not decrypt (so a wrong key shows only as bad content)
		public static void Le(byte[] data)
		{
			RandomNumberGenerator.Fill(data);
		}
	}

	internal static class CmsElementNames
	{
		// CmsDecryptor: RC2 parameters decoded from their DER bytes
		public static void b(this Rc2Params parameters, byte[] encoded) { parameters.Decode(encoded); }

		extension(Asn1Element element)
		{
			// the content bytes of an element whose type the decoder chose (CmsDecryptor reads the OAEP label, pSpecified's OCTET
			// STRING, so), as Asn1Content.Names gives Y for the integers and octet strings
			internal byte[] Y => element.Content;
		}
	}
}
