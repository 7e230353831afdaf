using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;

namespace OAuthClient
{
	/// <summary>
	/// 088's TokenStoreProvider as far as Pkcs12Container, its one subclass here, uses it: U the password, x the store's bytes
	/// (a file name for type 2), N the store type, j the certificate entries (CertificateEntry), and a certificate's subject (yg), PEM (t),
	/// DER (g), issuer (a), signature algorithm (Z) and public key (yq).
	/// </summary>
	internal abstract class TokenStoreProvider
	{
		protected internal string U = "";
		protected internal byte[] x = new byte[0];
		protected internal int N;
		protected internal DirEntryList j = new DirEntryList();

		// 088's PfxCertificateStore.ScratchBuffer, passed on to the key reader
		internal static byte[] e;

		public abstract void Open(int storeType, byte[] store, string password);
		public abstract string FindCertificateName(string subject, byte[] match);
		public abstract void RemoveEntry(string localKeyId);
		public abstract string GetPrivateKeyPem(string localKeyId);
		public abstract bool HasPrivateKey(string localKeyId);
		public abstract string GetFriendlyName(string localKeyId);
		public abstract int GetKeyAlgorithm();
		public abstract PrivateKeyObject GetAsymmetricKey(string localKeyId);
		public abstract void AddCertificatesTo(ValidationContext context);
		public abstract PublicKeyObject FindCertificate(string subject, byte[] match);
		public abstract void SaveEncrypted(string subject, int keyType, int encryptionAlgorithm, int iterationCount, IProgressHandler certificate, hZh privateKey, DirEntryList chain, string friendlyName, int options, string macAlgorithm, string cipherName);

		// 088's TokenStoreProvider.o
		public static string yg(sDy certificate) { return certificate.Certificate.Subject; }

		// 088's TokenStoreProvider.J
		public static string t(sDy certificate) { return StringUtil.bY(StringUtil.hh(certificate.Encoded, "CERTIFICATE")); }

		// 088's TokenStoreProvider.V
		public byte[] g(sDy certificate) { return certificate.Encoded; }

		// 088's TokenStoreProvider.x
		public string a(sDy certificate) { return certificate.Certificate.Issuer; }

		// 088's TokenStoreProvider.a
		public string Z(sDy certificate) { return certificate.Certificate.SignatureAlgorithm.FriendlyName ?? certificate.Certificate.SignatureAlgorithm.Value; }

		// 088's TokenStoreProvider.E
		protected internal PublicKeyObject yq(sDy certificate) { return new PublicKeyObject(new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(certificate.Encoded).GetPublicKey()); }
	}

	// 088's oER: a store's certificate entry, n its local key id, A its friendly name, W the certificate
	internal sealed class CertificateEntry
	{
		public string n = "";
		public string A = "";
		public sDy W;
	}

	// 088's lll: a certificate's DER read over the platform's certificate
	internal sealed class sDy
	{
		internal byte[] Encoded = new byte[0];
		internal X509Certificate2 Certificate;

		public void j(byte[] data)
		{
			Encoded = StringUtil.o(data);
			Certificate = X509CertificateLoader.LoadCertificate(Encoded);
		}
	}

	// 088's CertificateManager: the listing a store's AddCertificatesTo writes
	internal partial class ValidationContext
	{
		internal readonly System.Text.StringBuilder Listing = new System.Text.StringBuilder();

		// 088's CertificateManager.WriteCertificateBoolLine
		internal void r(byte[] certificate, string subject, string issuer, string algorithm, bool hasPrivateKey)
		{
			Listing.AppendLine(subject + "\t" + issuer + "\t" + algorithm + "\t" + hasPrivateKey);
		}
	}

	// 088's CertificateHandle (its members come with the files that use them)
	internal partial class IProgressHandler { }

	// 088's ClientInfo (its members come with the files that use them)
	internal partial class hZh { }

	// 088's PublicKeyInfo: a private key object
	internal class PrivateKeyObject
	{
		internal readonly AsymmetricKeyParameter Key;

		public PrivateKeyObject(AsymmetricKeyParameter key) { Key = key; }
	}

	// 088's AsymmetricKey: a public key object
	internal class PublicKeyObject
	{
		internal readonly AsymmetricKeyParameter Key;

		public PublicKeyObject(AsymmetricKeyParameter key) { Key = key; }
	}

	// 088's KeySequence: a private key's specification
	internal abstract class KeySequence
	{
		internal abstract AsymmetricKeyParameter Key();

		internal static BigInteger Big(BigNumber2 value) { return new BigInteger(value.Value.ToString()); }
	}

	// 088's RsaKeySequence: modulus, public and private exponent, primes, CRT exponents, coefficient
	internal sealed class RsaKeySequence : KeySequence
	{
		private readonly BigNumber2[] values;

		public RsaKeySequence(BigNumber2 n, BigNumber2 e, BigNumber2 d, BigNumber2 p, BigNumber2 q, BigNumber2 dp, BigNumber2 dq, BigNumber2 qInv) { values = new[] { n, e, d, p, q, dp, dq, qInv }; }

		internal override AsymmetricKeyParameter Key() { return new RsaPrivateCrtKeyParameters(Big(values[0]), Big(values[1]), Big(values[2]), Big(values[3]), Big(values[4]), Big(values[5]), Big(values[6]), Big(values[7])); }
	}

	// 088's DsaKeySequence: the private value and p, q, g
	internal sealed class DsaKeySequence : KeySequence
	{
		private readonly BigNumber2 x, p, q, g;

		public DsaKeySequence(BigNumber2 x, BigNumber2 p, BigNumber2 q, BigNumber2 g) { this.x = x; this.p = p; this.q = q; this.g = g; }

		internal override AsymmetricKeyParameter Key() { return new DsaPrivateKeyParameters(Big(x), new DsaParameters(Big(p), Big(q), Big(g))); }
	}

	// 088's KeySpecFactory: Tb the private key of a specification of its algorithm
	internal sealed class KeySpecFactory
	{
		private readonly string algorithm;

		public KeySpecFactory(string algorithm) { this.algorithm = algorithm; }

		public PrivateKeyObject Tb(KeySequence spec)
		{
			if ((algorithm == "RSA" && spec is RsaKeySequence) || (algorithm == "DSA" && spec is DsaKeySequence)) return new PrivateKeyObject(spec.Key());
			throw new CryptographicException("Inappropriate key specification for " + algorithm + ".");
		}
	}

	// 088's PublicKeyInfo2 with StoreKeyReader: a key read from PKCS#8 (JwtSigner.Z); r its private key object
	internal sealed class Pkcs8Key
	{
		internal AsymmetricKeyParameter PrivateKey;

		public PrivateKeyObject r() { return new PrivateKeyObject(PrivateKey); }
	}

	/// <summary>088's Asn1Reader: reads the elements of DER content in turn, or writes elements (q) and gives them (gO).</summary>
	internal sealed class AsnWriter
	{
		private readonly List<KeyValuePair<int, byte[]>> items = new List<KeyValuePair<int, byte[]>>();
		private readonly List<byte> output = new List<byte>();
		private int cursor;

		public AsnWriter() { }

		public AsnWriter(byte[] content)
		{
			for (int offset = 0; offset < content.Length; )
			{
				EncryptionParameters item = new EncryptionParameters();
				offset = item.Read(content, offset);
				items.Add(new KeyValuePair<int, byte[]>(item.bqm, item.n));
			}
		}

		// 088's Asn1Reader.a: the index-th element's content
		public AsnWriter S(int index) { return new AsnWriter(items[index].Value); }

		// 088's Asn1Reader.pN: the next element's bytes
		public byte[] yq() { return items[cursor++].Value; }

		// 088's Asn1Reader.pp: the next INTEGER
		public int yg() { return (int)new System.Numerics.BigInteger(yq(), false, true); }

		// 088's Asn1Reader.pY: the next element's tag, -1 at the end
		public int yZ() { return cursor < items.Count ? items[cursor].Key : -1; }

		// 088's Asn1Reader.ps: the next element's content
		public AsnWriter yH() { return new AsnWriter(yq()); }

		// 088's Asn1Reader.pb: the next OBJECT IDENTIFIER
		public string yD()
		{
			AsnOid oid = new AsnOid();
			oid.j(EncryptionParameters.Tlv(6, yq()));
			return oid.y;
		}

		// 088's Asn1Reader.i: an element written
		public void q(byte[] value, int tag) { output.AddRange(EncryptionParameters.Tlv(tag, value)); }

		// 088's Asn1Reader.pr
		public byte[] gO() { return output.ToArray(); }

		// 088's Asn1Reader.GL: whether the bytes are one whole DER element, its constructed contents whole elements too
		public static bool yZ(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			try
			{
				EncryptionParameters element = new EncryptionParameters();
				return element.Read(data, 0) == data.Length && ((element.bqm & 32) == 0 || element.n.Length == 0 || Whole(element.n));
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static bool Whole(byte[] content)
		{
			for (int offset = 0; offset < content.Length; )
			{
				EncryptionParameters element = new EncryptionParameters();
				offset = element.Read(content, offset);
				if ((element.bqm & 32) != 0 && !Whole(element.n)) return false;
			}
			return true;
		}
	}

	// 088's PbeKeyDeriver: the PKCS#12 key derivation (RFC 7292, appendix B); S the salt, H the hash, g the password,
	// H(iterations, bytes) the key (ID 1), g(iterations, bytes) the IV (ID 2)
	internal sealed class PbeKeyDeriver
	{
		private byte[] salt = new byte[0];
		private string hashName = "SHA1";
		private string password = "";

		public void S(byte[] value) { salt = value; }

		public void H(string value) { hashName = value; }

		public void g(string value) { password = value ?? ""; }

		public byte[] H(int iterations, int count) { return ((KeyParameter)Generator(iterations).GenerateDerivedParameters("RC4", count * 8)).GetKey(); }

		public byte[] g(int iterations, int count) { return ((ParametersWithIV)Generator(iterations).GenerateDerivedParameters("RC4", 64, count * 8)).GetIV(); }

		// "" and "\0" are the empty password's two forms: no bytes, and the BMPString's terminator alone
		private Pkcs12ParametersGenerator Generator(int iterations)
		{
			Pkcs12ParametersGenerator generator = new Pkcs12ParametersGenerator(Org.BouncyCastle.Security.DigestUtilities.GetDigest(hashName));
			string text = password.TrimEnd('\0');
			generator.Init(PbeParametersGenerator.Pkcs12PasswordToBytes(text.ToCharArray(), text.Length != password.Length), salt, iterations);
			return generator;
		}
	}

	// 088's Rc4Cipher
	internal static class Rc4Cipher
	{
		public static byte[] r(byte[] data, byte[] key)
		{
			RC4Engine engine = new RC4Engine();
			engine.Init(false, new KeyParameter(key));
			byte[] output = new byte[data.Length];
			engine.ProcessBytes(data, 0, data.Length, output, 0);
			return output;
		}
	}

	/// <summary>088's CertificateHelper, the parts Pkcs12Container calls.</summary>
	internal static partial class JwtSigner
	{
		// 088's CertificateHelper.jA: a file's bytes
		public static byte[] pC(string path) { return System.IO.File.ReadAllBytes(path); }

		// 088's CertificateHelper.AB: a distinguished name made comparable (no blanks around separators, upper case)
		public static string UD(string name)
		{
			if (name == null) return "";
			return System.Text.RegularExpressions.Regex.Replace(name.Trim(), @"\s*([,=+;])\s*", "$1").ToUpperInvariant();
		}

		// 088's CertificateHelper.G: PBES2 (RFC 8018), PBKDF2 then the CBC cipher; the store decrypts (false)
		public static byte[] y(byte[] data, string password, string cipher, byte[] salt, bool encrypt, string hmac, int iterations, byte[] iv)
		{
			HashAlgorithmName hash = hmac == "hmacsha256" ? HashAlgorithmName.SHA256 : throw new CryptographicException("Unsupported PBKDF2 hash " + hmac + ".");
			int keySize = cipher switch { "AES-256-CBC" => 32, "AES-128-CBC" => 16, "DES-EDE3-CBC" => 24, _ => throw new CryptographicException("Unsupported cipher " + cipher + ".") };
			using SymmetricAlgorithm algorithm = keySize == 24 ? TripleDES.Create() : Aes.Create();
			algorithm.Key = Rfc2898DeriveBytes.Pbkdf2(System.Text.Encoding.UTF8.GetBytes(password), salt, iterations, hash, keySize);
			return encrypt ? algorithm.EncryptCbc(data, iv) : algorithm.DecryptCbc(data, iv);
		}

		// 088's CertificateHelper.Av: the key factory of "RSA" or "DSA"
		public static KeySpecFactory pL(string algorithm) { return new KeySpecFactory(algorithm); }

		// 088's CertificateHelper.U: a PKCS#8 private key read into the key (3 EC, 4 EdDSA)
		public static void Z(Pkcs8Key key, int type, byte[] pkcs8) { key.PrivateKey = Org.BouncyCastle.Security.PrivateKeyFactory.CreateKey(pkcs8); }

		// 088's CertificateHelper.bo: the key's reader, the key itself (the scratch buffer is not used)
		public static Pkcs8Key rG(Pkcs8Key key, byte[] scratch) { return key; }

		// 088's CertificateHelper.jT: the entries in chain order, each after its issuer, so that the end-entity certificate comes last
		public static void FF(DirEntryList entries)
		{
			List<CertificateEntry> pending = new List<CertificateEntry>();
			foreach (CertificateEntry entry in entries) pending.Add(entry);
			entries.Clear();
			while (pending.Count > 0)
			{
				int next = 0;
				for (int i = 0; i < pending.Count; i++)
				{
					if (!pending.Exists(other => other != pending[i] && other.W.Certificate.Subject == pending[i].W.Certificate.Issuer))
					{
						next = i;
						break;
					}
				}
				entries.Add(pending[next]);
				pending.RemoveAt(next);
			}
		}

		// 088's CertificateHelper.l: a new RSA key of rsaKeySize bits and a self-signed certificate for the subject, valid for
		// validityDays days from now, as a PKCS#12 store under the password; the other arguments are not applied, a GOST key is refused
		public static byte[] y(string subject, int rsaKeySize, string password, int validityDays, int flags, IProgressHandler usages, hZh altNames, DirEntryList extensions, int signatureScheme, string gostParamSet, string gostKeyAlgorithm)
		{
			if (!string.IsNullOrEmpty(gostKeyAlgorithm)) throw new CryptoException(702, "GOST keys are not supported.");
			using RSA rsa = RSA.Create(rsaKeySize > 0 ? rsaKeySize : 2048);
			CertificateRequest request = new CertificateRequest(subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			DateTimeOffset now = DateTimeOffset.UtcNow;
			using X509Certificate2 certificate = request.CreateSelfSigned(now, now.AddDays(validityDays));
			return certificate.Export(X509ContentType.Pkcs12, password);
		}
	}

	internal partial class EcKeyParameters
	{
		// 088's SshKeyBlob.l: the curve of a PKCS#8 key's OID (the EdDSA ones)
		public void W(string oid) { bii = oid == "1.3.101.112" ? 3 : oid == "1.3.101.113" ? 4 : throw new CryptographicException("Unsupported curve: " + oid); }

		// 088's SshKeyBlob.J: the public key from the secret
		public void o() { d = bii == 3 ? new Ed25519PrivateKeyParameters(T).GeneratePublicKey().GetEncoded() : new Ed448PrivateKeyParameters(T).GeneratePublicKey().GetEncoded(); }
	}

	internal static partial class StringUtil
	{
		// 088's StringUtil2.xE: bytes as UTF-8 text (a store's file name)
		public static string bu(byte[] value) { return System.Text.Encoding.UTF8.GetString(value); }

		// 088's StringUtil2.xO: whether the bytes are one whole DER element
		public static bool bD(byte[] data) { return AsnWriter.yZ(data); }

		// a local key id's bytes as hex text (088 reads them as a big-endian int, which a 20-byte id overflows)
		public static string k(byte[] data, int offset, int count) { return Convert.ToHexString(data, offset, count); }

		// 088's StringUtil2.S: bytes as a PEM block's ASCII
		public static byte[] hh(byte[] data, string label) { return System.Text.Encoding.ASCII.GetBytes(new string(PemEncoding.Write(label, data)) + "\n"); }

		// 088's StringUtil2.z: the same bytes
		public static bool hG(byte[] a, byte[] b) { return a == null ? b == null : b != null && a.AsSpan().SequenceEqual(b); }
	}
}

namespace OAuthClient
{
	internal static partial class CryptoUtil
	{
		// 088's CryptoFactory.g: a cipher's padding
		public static void c(SymmetricAlgorithm algorithm, PaddingMode padding) { algorithm.Padding = padding; }

		// 088's CryptoFactory.Y: a cipher's mode
		public static void P(SymmetricAlgorithm algorithm, CipherMode mode) { algorithm.Mode = mode; }

		// 088's CryptoFactory.M: a cipher's key size in bits
		public static void l(SymmetricAlgorithm algorithm, int bits) { algorithm.KeySize = bits; }
	}

	// 088's AesOcbTransformer is a SymmetricAlgorithm (CryptoUtil.i gives it); its key, nonce and tag go through nU
	internal sealed partial class AeadAlgorithm : SymmetricAlgorithm
	{
		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) { throw new CryptographicException("AES-OCB decrypts through nU only."); }

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) { throw new CryptographicException("AES-OCB takes its associated data and tag through nU."); }

		public override void GenerateKey() { KeyValue = RandomNumberGenerator.GetBytes(32); }

		public override void GenerateIV() { IVValue = RandomNumberGenerator.GetBytes(15); }
	}

	internal partial class CryptoException
	{
		// the error of another exception under a new message, keeping its code
		public CryptoException(Exception inner, string message) : base(message, inner) { this.code = g(inner); }
	}
}
