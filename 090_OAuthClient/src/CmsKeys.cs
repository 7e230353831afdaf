using System;
using System.Collections.Generic;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient
{
  // 088's HashOids and AlgorithmOidMap: the names of the CMS algorithms' OIDs (the OID itself when unknown)
  internal static class OidMap
  {
    private static readonly Dictionary<string, string> names = new Dictionary<string, string>
    {
      { "1.2.840.113549.1.1.1", "RSA" }, { "1.2.840.113549.1.1.7", "RSAES-OAEP" }, { "1.2.840.113549.1.1.8", "MGF1" },
      { "1.2.840.113549.3.7", "3DES" }, { "1.2.840.113549.3.2", "RC2" }, { "1.3.14.3.2.7", "DES" }, { "1.2.840.113549.3.4", "RC4" },
      { "2.16.840.1.101.3.4.1.2", "AES128" }, { "2.16.840.1.101.3.4.1.22", "AES192" }, { "2.16.840.1.101.3.4.1.42", "AES256" },
      { "2.16.840.1.101.3.4.1.6", "AES128GCM" }, { "2.16.840.1.101.3.4.1.26", "AES192GCM" }, { "2.16.840.1.101.3.4.1.46", "AES256GCM" },
      { "1.2.840.113549.2.5", "MD5" }, { "1.3.14.3.2.26", "SHA-1" }, { "2.16.840.1.101.3.4.2.4", "SHA-224" },
      { "2.16.840.1.101.3.4.2.1", "SHA-256" }, { "2.16.840.1.101.3.4.2.2", "SHA-384" }, { "2.16.840.1.101.3.4.2.3", "SHA-512" },
    };

    private static readonly Dictionary<string, int> keySizes = new Dictionary<string, int>
    {
      { "1.2.840.113549.3.7", 192 }, { "1.2.840.113549.3.2", 128 }, { "1.3.14.3.2.7", 64 }, { "1.2.840.113549.3.4", 128 },
      { "2.16.840.1.101.3.4.1.2", 128 }, { "2.16.840.1.101.3.4.1.22", 192 }, { "2.16.840.1.101.3.4.1.42", 256 },
      { "2.16.840.1.101.3.4.1.6", 128 }, { "2.16.840.1.101.3.4.1.26", 192 }, { "2.16.840.1.101.3.4.1.46", 256 },
    };

    internal static string Name(string oid) { return oid != null && names.TryGetValue(oid, out string name) ? name : oid; }

    // 088's key encryption algorithm name (CmsDecryptor's GetKeyAlgorithm)
    public static string c(string oid) { return Name(oid); }

    // 088's HashOids.GetHashName: a hash's name (as CryptoUtil.s and HashAlgorithmWrapper take it)
    public static string g(string oid) { return Name(oid); }

    // 088's HashOids.GetCipherKeySize: a content cipher's key size in bits, -1 when unknown
    public static int H(string oid) { return oid != null && keySizes.TryGetValue(oid, out int bits) ? bits : -1; }
  }

  internal static partial class JwtSigner
  {
    // 088's CertificateHelper.p: an EC certificate's key parameters (the private ones when it has them)
    public static object V(IProgressHandler certificate)
    {
      X509Certificate2 cert = certificate.Certificate();
      using ECDsa key = (cert.HasPrivateKey ? cert.GetECDsaPrivateKey() : null) ?? cert.GetECDsaPublicKey() ?? throw new CryptographicException("The certificate has no EC key.");
      return key.ExportParameters(cert.HasPrivateKey);
    }

    // 088's CertificateHelper.M: the RSA key as RSAParameters, the public one when publicOnly (CmsDecryptor then decrypts through the store's handle)
    public static object x(IProgressHandler certificate, bool publicOnly)
    {
      if (!publicOnly) return W(certificate).ExportParameters(true);
      using RSA key = certificate.Certificate().GetRSAPublicKey() ?? throw new CryptographicException("The certificate has no RSA key.");
      return key.ExportParameters(false);
    }

    // 088's CertificateHelper name text: an encoded Name as text, as IProgressHandler.ge gives an issuer
    public static string r(byte[] name) { return new X500DistinguishedName(name).Name; }

    // 088's AlgorithmOidMap.ToName
    public static string UM(string oid) { return OidMap.Name(oid); }

    // 088's serial number comparison: two unsigned big-endian numbers equal
    public static bool rF(byte[] left, byte[] right) { return new BigInteger(left ?? new byte[0], true, true) == new BigInteger(right ?? new byte[0], true, true); }
  }

  internal partial class IProgressHandler
  {
    // 088's CertificateHandle.GetSerialNumber: the serial number in hex
    public string gw() { return Certificate().SerialNumber; }

    // 088's CertificateHandle.GetIssuer
    public string ge() { return Certificate().Issuer; }

    // 088's CertificateHandle.GetSubjectKeyIdentifier: the subject key identifier's bytes, null when it has none
    public byte[] ya()
    {
      X509Extension extension = Certificate().Extensions["2.5.29.14"];
      return extension == null ? null : Convert.FromHexString(new X509SubjectKeyIdentifierExtension(extension, extension.Critical).SubjectKeyIdentifier);
    }

    // 088's CertificateHandle.GetKeyType: 1 RSA, 2 DSA, 3 EC, 4 EdDSA, 0 another
    public int gC()
    {
      switch (Certificate().PublicKey.Oid.Value)
      {
        case "1.2.840.113549.1.1.1": return 1;
        case "1.2.840.10040.4.1": return 2;
        case "1.2.840.10045.2.1": return 3;
        case "1.3.101.112": case "1.3.101.113": return 4;
        default: return 0;
      }
    }

    // 088's CertificateHandle.GetStoreHandle: the certificate's handle
    public IntPtr gX() { return Certificate().Handle; }

    // 088's CertificateHandle: whether a certificate is named (its store)
    public bool gi() { return store.Length > 0; }
  }

  internal static partial class CryptoUtil
  {
    // 088's CryptoFactory.i: a content key decrypted with the recipient's RSA private key (RSAParameters, or a store's RSA),
    // PKCS #1 v1.5 or RSAES-OAEP with its hash (SHA-1 when none is named), MGF1 hash (the hash when none) and label
    public static byte[] s(object key, byte[] encryptedKey, bool oaep, byte[] label, string hashName, string maskHashName)
    {
      string hash = string.IsNullOrEmpty(hashName) ? "SHA-1" : hashName;
      string mask = string.IsNullOrEmpty(maskHashName) ? hash : maskHashName;
      if (key is RSA store)
      {
        if (oaep && (label != null && label.Length > 0 || mask != hash)) throw new CryptographicException("The store's key decrypts RSAES-OAEP without a label and with MGF1 of its hash only.");
        return store.Decrypt(encryptedKey, oaep ? RSAEncryptionPadding.CreateOaep(new HashAlgorithmName(hash.Replace("-", ""))) : RSAEncryptionPadding.Pkcs1);
      }
      if (!(key is RSAParameters parameters)) throw new CryptographicException("The recipient key is not an RSA key.");
      Org.BouncyCastle.Crypto.AsymmetricKeyParameter privateKey = Org.BouncyCastle.Security.DotNetUtilities.GetRsaKeyPair(parameters).Private;
      Org.BouncyCastle.Crypto.IAsymmetricBlockCipher engine = oaep
        ? new Org.BouncyCastle.Crypto.Encodings.OaepEncoding(new Org.BouncyCastle.Crypto.Engines.RsaBlindedEngine(), Org.BouncyCastle.Security.DigestUtilities.GetDigest(hash), Org.BouncyCastle.Security.DigestUtilities.GetDigest(mask), label)
        : new Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.RsaBlindedEngine());
      engine.Init(false, privateKey);
      return engine.ProcessBlock(encryptedKey, 0, encryptedKey.Length);
    }

    // 088's CryptoFactory.Le: random bytes (CmsDecryptor's content key in place of one that does not decrypt)
    public static void ks(byte[] data) { RandomNumberGenerator.Fill(data); }
  }

  internal partial class CryptoAlgorithm
  {
    private RSA storeKey;

    // 088's CryptoService.InitializeRsaFromHandle: the RSA private key of a store certificate's handle
    public void g(IntPtr handle) { storeKey = new X509Certificate2(handle).GetRSAPrivateKey() ?? throw new CryptographicException("The certificate has no RSA private key."); }

    // 088's CryptoService.RsaDecryptOaep: a content key decrypted with it
    public byte[] g(byte[] data, bool oaep, byte[] label, string hashName, string maskHashName) { return CryptoUtil.s(storeKey, data, oaep, label, hashName, maskHashName); }
  }

  internal sealed partial class BigNumber2
  {
    // 088's BigNumber.k: the unsigned big-endian bytes
    public byte[] E() { return Value.ToByteArray(true, true); }
  }

  internal sealed partial class AeadAlgorithm
  {
    // CryptoUtil.i("aes-gcm"): nU then makes the AES-GCM decryption of a CMS content (088's AesGcmTransformer.Xr)
    internal bool gcm;

    private ICryptoTransform GcmDecryptor(byte[] key, byte[] nonce)
    {
      return ConfigBase.gwl ? new hAC.AesGcmCipher(key, nonce) : new hQu.AesGcmCipherAlt(key, nonce);
    }
  }

  // 088's GcmDecryptTransform: AES-GCM over a CMS content, decrypted whole by TransformFinalBlock once nT has given the
  // nonce, the associated data (the authenticated attributes) and the tag (the MAC) with its size in bits
  internal abstract class PassThroughCipher : ICryptoTransform
  {
    private readonly byte[] key;
    private byte[] nonce, associatedData, tag;

    protected PassThroughCipher(byte[] key, byte[] nonce) { this.key = key; this.nonce = nonce; }

    public void nT(byte[] nonce, byte[] associatedData, byte[] tag, int tagBits)
    {
      this.nonce = nonce;
      this.associatedData = associatedData;
      this.tag = tag;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
      byte[] plain = new byte[inputCount];
      using (AesGcm gcm = new AesGcm(key, tag.Length)) gcm.Decrypt(nonce, inputBuffer.AsSpan(inputOffset, inputCount), tag, plain, associatedData);
      return plain;
    }

    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
      throw new CryptographicException("AES-GCM content is decrypted whole, by TransformFinalBlock.");
    }

    public bool CanReuseTransform { get { return false; } }
    public bool CanTransformMultipleBlocks { get { return false; } }
    public int InputBlockSize { get { return 1; } }
    public int OutputBlockSize { get { return 1; } }
    public void Dispose() { }
  }

  // CmsDecryptor casts its GCM decryptor to one of these by the FIPS switch (ConfigBase.gwl), as 088's AesGcmCipher.rX and
  // AesGcmCipherV2.dp: the same decryption
  internal static class hAC
  {
    internal sealed class AesGcmCipher : PassThroughCipher { public AesGcmCipher(byte[] key, byte[] nonce) : base(key, nonce) { } }
  }

  internal static class hQu
  {
    internal sealed class AesGcmCipherAlt : PassThroughCipher { public AesGcmCipherAlt(byte[] key, byte[] nonce) : base(key, nonce) { } }
  }
}
