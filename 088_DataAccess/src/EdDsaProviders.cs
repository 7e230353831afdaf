using System;
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;

namespace DataAccess
{
	/// <summary>
	/// The elliptic-curve providers of CryptoService (id 22: ECDSA, EdDSA and ECDH keys), which no part holds, under the
	/// names CryptoService calls them by: rX imports a key, eW gives it, eu is done with it (FinishOperation), ry sets the
	/// signature format, rt and yj sign and verify a hash, Nt and Xs sign and verify a message with EdDSA (prehash,
	/// context), K derives OpenPGP's ECDH key with a peer key, P (EdDsaSignWithKey's) derives a key from the ECDH secret with a
	/// peer key through a KDF code (087's CngEccKey.DeriveKey: 0-6 a hash, 7-11 its HMAC, 12 the TLS PRF, 99 the raw secret;
	/// the managed side is EdDsaEngine.D).
	/// </summary>
	internal abstract class EdDsaProvider
	{
		public abstract void rX(EccKey key);
		public abstract EccKey eW();
		public abstract void eu();
		public abstract void ry(int context);
		public abstract byte[] rt(byte[] data);
		public abstract bool yj(byte[] data, byte[] signature);
		public abstract byte[] Nt(byte[] data, bool prehash, byte[] context);
		public abstract bool Xs(byte[] data, byte[] signature, bool prehash, byte[] context);
		public abstract byte[] K(EccKey key, string hashAlgorithm, byte[] input1, byte[] input2, byte[] input3, byte[] input4, byte[] input5);
		public abstract byte[] P(EccKey peer, int kdf, byte[] prepend, byte[] append, byte[] hmacKey);
	}

	/// <summary>ManagedEdDsaProvider's own members under CryptoService's names (ManagedEdDsaProvider.cs, in its order).</summary>
	internal sealed partial class ManagedEdDsaProvider
	{
		public override void rX(EccKey key) { ImportKey(key); }
		public override void eu() { FinishKey(); }
		public override EccKey eW() { return ExportKey(); }
		public override void ry(int context) { SetContext(context); }
		public override byte[] rt(byte[] data) { return SignMessage(data); }
		public override bool yj(byte[] data, byte[] signature) { return VerifyMessage(data, signature); }
		public override byte[] Nt(byte[] data, bool prehash, byte[] context) { return SignWithOptions(data, prehash, context); }
		public override bool Xs(byte[] data, byte[] signature, bool prehash, byte[] context) { return VerifyWithOptions(data, signature, prehash, context); }
		public override byte[] K(EccKey key, string hashAlgorithm, byte[] input1, byte[] input2, byte[] input3, byte[] input4, byte[] input5) { return SignWithHashAlgorithm(key, hashAlgorithm, input1, input2, input3, input4, input5); }
		public override byte[] P(EccKey peer, int kdf, byte[] prepend, byte[] append, byte[] hmacKey) { return SignWithKey(peer, kdf, prepend, append, hmacKey); }
	}

	/// <summary>
	/// The CNG elliptic-curve provider (FIPS mode, provider type 1, a native key handle): the platform's ECDSA and ECDH (CNG
	/// on Windows) for the NIST and other Weierstrass curves; Y opens a CNG key by its handle (or by its name when the handle
	/// is zero), rN makes a key on a curve. CNG has no EdDSA (CryptoService refuses curves 3 and 4 for it before it gets
	/// here), so Nt and Xs refuse with CryptoService's own message.
	/// </summary>
	internal sealed class CngEdDsaProvider : EdDsaProvider
	{
		private ECDsa key;
		private int format;

		public void Y(IntPtr handle, string name)
		{
			eu();
			CngKey cngKey = handle != IntPtr.Zero ? CngKey.Open(new SafeNCryptKeyHandle(handle, new SafeFileHandle(handle, false)), CngKeyHandleOpenOptions.None) : CngKey.Open(name);
			key = new ECDsaCng(cngKey);
		}

		public EccKey rN(int curve)
		{
			using (ECDsa made = ECDsa.Create(ECCurve.CreateFromValue(new SshKeyBlob { bmw = curve }.w())))
			{
				return FromParameters(made.ExportParameters(true), curve);
			}
		}

		public override void rX(EccKey value)
		{
			eu();
			key = ECDsa.Create(Parameters(value, true));
		}

		public override EccKey eW()
		{
			ECParameters parameters;
			try
			{
				parameters = key.ExportParameters(true);
			}
			catch (CryptographicException)
			{
				parameters = key.ExportParameters(false);
			}
			SshKeyBlob result = new SshKeyBlob();
			result.l(parameters.Curve.Oid.Value);
			return FromParameters(parameters, result.bmw);
		}

		public override void eu()
		{
			key?.Dispose();
			key = null;
		}

		public override void ry(int context) { format = context; }

		public override byte[] rt(byte[] data)
		{
			return key.SignHash(data, Format());
		}

		public override bool yj(byte[] data, byte[] signature)
		{
			return key.VerifyHash(data, signature, Format());
		}

		public override byte[] Nt(byte[] data, bool prehash, byte[] context)
		{
			throw new CryptographicException("EdDSA is unsupported in CNG.");
		}

		public override bool Xs(byte[] data, byte[] signature, bool prehash, byte[] context)
		{
			throw new CryptographicException("EdDSA is unsupported in CNG.");
		}

		public override byte[] K(EccKey peer, string hashAlgorithm, byte[] input1, byte[] input2, byte[] input3, byte[] input4, byte[] input5)
		{
			ECParameters own = key.ExportParameters(true);
			using (ECDiffieHellman agreement = ECDiffieHellman.Create(own))
			using (ECDiffieHellman other = ECDiffieHellman.Create(Parameters(peer, false)))
			{
				byte[] shared = agreement.DeriveRawSecretAgreement(other.PublicKey);
				return EdDsaEngine.Kdf(shared, hashAlgorithm, input1, input2, input3, input4, input5);
			}
		}

		// 087's CngEccKey.DeriveKey on the CNG path (KDF HASH, HMAC, TLS_PRF or TRUNCATE by the code), over .NET's ECDiffieHellman
		public override byte[] P(EccKey peer, int kdf, byte[] prepend, byte[] append, byte[] hmacKey)
		{
			if (kdf == 4 || kdf == 5)
			{
				throw new CryptographicException("MD2 and MD4 are not supported.");
			}
			using (ECDiffieHellman agreement = ECDiffieHellman.Create(key.ExportParameters(true)))
			using (ECDiffieHellman other = ECDiffieHellman.Create(Parameters(peer, false)))
			{
				if (kdf == 99)
				{
					return agreement.DeriveRawSecretAgreement(other.PublicKey);
				}
				if (kdf == 12)
				{
					return agreement.DeriveKeyTls(other.PublicKey, prepend, append);
				}
				HashAlgorithmName hash;
				switch (kdf)
				{
					case 1: case 8: hash = HashAlgorithmName.SHA256; break;
					case 2: case 9: hash = HashAlgorithmName.SHA384; break;
					case 3: case 10: hash = HashAlgorithmName.SHA512; break;
					case 6: case 11: hash = HashAlgorithmName.MD5; break;
					default: hash = HashAlgorithmName.SHA1; break;
				}
				return kdf >= 7 && kdf <= 11 ? agreement.DeriveKeyFromHmac(other.PublicKey, hash, hmacKey, prepend, append) : agreement.DeriveKeyFromHash(other.PublicKey, hash, prepend, append);
			}
		}

		private DSASignatureFormat Format()
		{
			return format == 1 ? DSASignatureFormat.Rfc3279DerSequence : DSASignatureFormat.IeeeP1363FixedFieldConcatenation;
		}

		private static ECParameters Parameters(SshKeyBlob value, bool includePrivate)
		{
			ECParameters parameters = new ECParameters();
			parameters.Curve = ECCurve.CreateFromValue(value.w());
			parameters.Q = new ECPoint { X = SshKeyBlob.yj(value.f, value.x()), Y = SshKeyBlob.yj(value.L, value.x()) };
			if (includePrivate && value.m != null && value.m.Length > 0)
			{
				parameters.D = value.m;
			}
			return parameters;
		}

		private static EccKey FromParameters(ECParameters parameters, int curve)
		{
			SshKeyBlob result = new SshKeyBlob { bmw = curve };
			result.f = parameters.Q.X;
			result.L = parameters.Q.Y;
			result.m = parameters.D;
			return result;
		}
	}
}
