using System;

namespace DataAccess
{
	internal sealed partial class SoapSecurityProcessor
	{
		// 089's Buffers.hdv (ConnectionBase.TextEncoder): the codec a multipart message's texts and part headers are read with
		private readonly TextCodec hms = new TextCodec();
	}

	/// <summary>
	/// The owner of a SoapSecurityProcessor (EbmsEdiComponent): NZ asks for the key that decrypts (the recipient's issuer,
	/// serial, key identifier and the data algorithm), yO tells the signer's key (issuer, serial, key identifier, its
	/// certificate), yX authenticates a UsernameToken (user, passwords, password type, results), Qd logs (level, text).
	/// </summary>
	internal interface IEbmsEngine
	{
		void NZ(string issuer, string serial, string keyId, string algorithm);

		void yO(string issuer, string serial, string keyId, byte[] certificate);

		void yX(string user, string[] passwords, string passwordType, bool[] results);

		void Qd(string level, string text);
	}

	/// <summary>
	/// EncryptedKey's parameters as ReadEncryptedKey gathers them: O the CipherValue, N the DigestMethod, y the MGF,
	/// t the OAEPparams; for key agreement X the key-wrap algorithm, B the AgreementMethod, r the originator's public key (a SubjectPublicKeyInfo),
	/// H its named curve, K the KeyDerivationMethod and Q its digest.
	/// </summary>
	internal sealed class EncryptedKeyData
	{
		public string O = "";
		public string N = "";
		public string y = "";
		public string t = "";
		public string X = "";
		public string B = "";
		public string r = "";
		public string H = "";
		public string K = "";
		public string Q = "";
	}

	/// <summary>
	/// ReadEncryptedKey's reader of a key-agreement EncryptedKey: the XML parsed into the DOM, a its parameters (the
	/// EncryptionMethod, AgreementMethod with its KeyDerivationMethod, the originator's ECKeyValue and the CipherValue).
	/// </summary>
	internal sealed class XmlDocumentLoader : XmlTextParser
	{
		// ECKeyValue's curve (urn:oid:...) and point (base64) as a DER SubjectPublicKeyInfo in base64, which
		// DecryptKeyAgreement reads back through CertificateHelper.be
		private static string PublicKeyInfo(string curve, string point)
		{
			string oid = curve.StartsWith("urn:oid:", StringComparison.Ordinal) ? curve.Substring(8) : curve;
			var algorithm = new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.IdECPublicKey, new Org.BouncyCastle.Asn1.DerObjectIdentifier(oid));
			return Convert.ToBase64String(new Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo(algorithm, StringUtil2.C(point)).GetDerEncoded());
		}

		private const string Enc = "http://www.w3.org/2001/04/xmlenc#";
		private const string Enc11 = "http://www.w3.org/2009/xmlenc11#";
		private const string Dsig11 = "http://www.w3.org/2009/xmldsig11#";

		public XmlDocumentLoader(object owner, object context) : base(owner, context)
		{
		}

		public EncryptedKeyData a
		{
			get
			{
				EdiDocumentNode key = FindNode("/");
				EdiDocumentNode agreement = EbmsHelper.w(key, "AgreementMethod", Enc);
				EdiDocumentNode derivation = EbmsHelper.w(agreement, "KeyDerivationMethod", Enc11);
				EdiDocumentNode originator = EbmsHelper.w(agreement, "OriginatorKeyInfo", Enc);
				return new EncryptedKeyData
				{
					X = EbmsHelper.h(key, "EncryptionMethod", Enc, "Algorithm"),
					B = EbmsHelper.q(agreement, "Algorithm"),
					K = EbmsHelper.q(derivation, "Algorithm"),
					Q = EbmsHelper.h(derivation, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm"),
					H = EbmsHelper.h(originator, "NamedCurve", Dsig11, "URI"),
					r = PublicKeyInfo(EbmsHelper.h(originator, "NamedCurve", Dsig11, "URI"), EbmsHelper.n(originator, "PublicKey", Dsig11)),
					O = EbmsHelper.n(key, "CipherValue", Enc),
				};
			}
		}
	}

	internal sealed partial class EdiDocumentNode
	{
		// 089's DomNode name test (IsNamed: the name or its local name)
		public bool o(string elementName) { return IsNamed(elementName); }

		// A child by name (FindChild)
		public EdiDocumentNode U(string elementName) { return FindChild(elementName); }

		// The element's range in the parser's input, for GetBufferRange: its start tag's start and its end
		public int n() { return dqi; }

		public int q() { return i; }
	}

	internal static class HtmlAttributeNames
	{
		// The attribute's name test: the name or its local name
		public static bool R(this HtmlAttribute attribute, string attributeName)
		{
			string name = attribute.C();
			int colon = name.IndexOf(':');
			return name == attributeName || (colon >= 0 && name.Substring(colon + 1) == attributeName);
		}
	}

	internal partial class ByteBuilder
	{
		// Whether the bytes begin with prefix (the static o's test on this builder)
		public bool Y(byte[] prefix) { return o(g(), prefix); }
	}

	internal partial class ByteBuffer
	{
		// The content replaced by the bytes of that buffer (the agreed key)
		public void PW(ByteBuffer2 bytes)
		{
			Reset();
			AppendBytes(bytes.M());
		}
	}

	internal sealed partial class ByteBuffer2
	{
		// The content as hex text (after o's base64 decode: the OAEPparams in a printable form, read back by EbmsHelper)
		public void J() { M(Convert.ToHexString(M())); }
	}
}
