using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;
using BcSignerInfo = Org.BouncyCastle.Asn1.Cms.SignerInfo;
using BcAlgorithmIdentifier = Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier;
using BcAttribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using CmsTime = Org.BouncyCastle.Asn1.Cms.Time;

namespace DataAccess
{
	// SmimeMessageBuilder's S/MIME layers and SignedDataStream's CMS SignedData, over BouncyCastle's ASN.1
	// and CMS (as CmsMessage.Sign.cs): SignedDataStream streams the signed content between a header and a trailer, so the
	// SignedData is encoded with indefinite lengths (BER) and split where the content goes (SignedCms' ContentOffset).

	// A value of an ASN.1 field the callers set by .Value (a content type's OID, a version)
	internal sealed class FieldValue<T>
	{
		public T Value;
	}

	// An optional ASN.1 field: its value and whether it is written (SetEnabled)
	internal class OptionalField
	{
		public object Value;
		public bool Enabled = true;

		public void SetEnabled(bool value) { Enabled = value; }
	}

	// A digest algorithm: Algorithm.Oid
	internal sealed class HashSpec
	{
		public sealed class AlgorithmName { public string Oid = ""; }

		public AlgorithmName Algorithm = new AlgorithmName();

		public BcAlgorithmIdentifier ToAsn1() { return new BcAlgorithmIdentifier(new DerObjectIdentifier(Algorithm.Oid), DerNull.Instance); }
	}

	// The certificates of a SignedData (DER), written when enabled
	internal sealed class CertificateSet
	{
		public readonly List<byte[]> Certificates = new List<byte[]>();
		public bool Enabled = true;

		public void SetEnabled(bool value) { Enabled = value; }
	}

	// A signer's certificate and private key
	internal sealed class SignerParams
	{
		public BcCertificate Certificate;
		public AsymmetricKeyParameter Key;
	}

	// A CMS SignedData (RFC 5652 5.1) under the names SignedDataStream sets
	internal sealed class SignedDocument
	{
		public sealed class EncapsulatedContent
		{
			public FieldValue<string> ContentType = new FieldValue<string>();
			public OptionalField Content = new OptionalField();
		}

		public FieldValue<int> Version = new FieldValue<int>();
		public List<HashSpec> DigestAlgorithms = new List<HashSpec>();
		public EncapsulatedContent EncapContentInfo = new EncapsulatedContent();
		public CertificateSet Certificates = new CertificateSet();
		public List<BcSignerInfo> SignerInfos = new List<BcSignerInfo>();
	}

	internal sealed partial class CertBundleBuilder
	{
		// SignedDataStream's ContentInfo: the content type and the content (a SignedDocument)
		private FieldValue<string> contentType;
		private OptionalField content;

		public FieldValue<string> ContentType { get { return contentType ?? (contentType = new FieldValue<string>()); } }

		public OptionalField Content { get { return content ?? (content = new OptionalField()); } }

		// The ContentInfo with its SignedDocument in BER, with the offset where the (streamed) content's octets go: a NullContent is
		// left out there, an Asn1OctetString is written there whole
		public SignedCms ToEncodedNode()
		{
			SignedDocument document = (SignedDocument)Content.Value;
			MemoryStream output = new MemoryStream();
			WriteRaw(output, 0x30, 0x80);
			WriteRaw(output, new DerObjectIdentifier(ContentType.Value).GetEncoded());
			WriteRaw(output, 0xA0, 0x80);
			WriteRaw(output, 0x30, 0x80);
			WriteRaw(output, new DerInteger(document.Version.Value).GetEncoded());
			Asn1EncodableVector digests = new Asn1EncodableVector();
			foreach (HashSpec spec in document.DigestAlgorithms)
			{
				digests.Add(spec.ToAsn1());
			}
			WriteRaw(output, new DerSet(digests).GetEncoded());
			WriteRaw(output, 0x30, 0x80);
			WriteRaw(output, new DerObjectIdentifier(document.EncapContentInfo.ContentType.Value).GetEncoded());
			int contentOffset;
			OptionalField eContent = document.EncapContentInfo.Content;
			if (eContent.Enabled)
			{
				WriteRaw(output, 0xA0, 0x80);
				if (eContent.Value is Asn1OctetString octets && !(octets is NullContent))
				{
					WriteRaw(output, new DerOctetString(octets.Content ?? new byte[0]).GetEncoded());
					contentOffset = (int)output.Length;
				}
				else
				{
					// the streamed content: a constructed OCTET STRING whose chunks are written between header and trailer
					WriteRaw(output, 0x24, 0x80);
					contentOffset = (int)output.Length;
					WriteRaw(output, 0, 0);
				}
				WriteRaw(output, 0, 0);
			}
			else
			{
				contentOffset = (int)output.Length;
			}
			WriteRaw(output, 0, 0);
			if (document.Certificates.Enabled && document.Certificates.Certificates.Count > 0)
			{
				Asn1EncodableVector certificates = new Asn1EncodableVector();
				foreach (byte[] certificate in document.Certificates.Certificates)
				{
					certificates.Add(Asn1Object.FromByteArray(certificate));
				}
				WriteRaw(output, new DerTaggedObject(false, 0, new DerSet(certificates)).GetEncoded());
			}
			Asn1EncodableVector signers = new Asn1EncodableVector();
			foreach (BcSignerInfo signer in document.SignerInfos)
			{
				signers.Add(signer);
			}
			WriteRaw(output, new DerSet(signers).GetEncoded());
			WriteRaw(output, 0, 0, 0, 0, 0, 0);
			return new SignedCms(output.ToArray(), contentOffset);
		}

		private static void WriteRaw(MemoryStream output, params byte[] data) { output.Write(data, 0, data.Length); }
	}

	// the read side SignatureHelper and EnvelopedDataStream share: the whole output built (Build) at the first read, then
	// handed out from there
	internal abstract class BuiltDataStream : DataStream
	{
		private byte[] output;
		private int position;

		protected abstract byte[] Build();

		public override int ReadByte()
		{
			byte[] one = new byte[1];
			return Read(one, 0, 1) <= 0 ? -1 : one[0];
		}

		public override int Read(byte[] data, int offset, int count)
		{
			if (output == null)
			{
				output = Build();
			}
			int n = System.Math.Min(count, output.Length - position);
			if (n <= 0)
			{
				return count == 0 ? 0 : -1;
			}
			System.Array.Copy(output, position, data, offset, n);
			position += n;
			return n;
		}
	}

	// SignedDataStream's signing steps, and SmimeMessageBuilder's detached signature (multipart/signed): the content (the MIC
	// stream's headers and body) as the first part, its CMS signature (no content inside) base64 as the second
	internal sealed class SignatureHelper : BuiltDataStream
	{
		private readonly MicCalculatingStream source;
		private readonly string boundary;
		private readonly bool includeCertificates;
		private readonly bool includeSigningTime;
		private readonly bool includeChain;
		private readonly int hashAlgorithm;
		private readonly ObjectList3 certificates;
		private readonly bool omitAttributes;
		private string contentType = "1.2.840.113549.1.7.1";
		private string fileName = "";
		private bool flag;

		// SmimeMessageBuilder: the MIC stream, the boundary, a flag of its own, then what it hands SignedDataStream in the same
		// order (signing time, certificates, chain, hash code, signing certificates, a signer flag, attributes omitted, signer
		// mode), read as SignedDataStream reads them
		public SignatureHelper(MicCalculatingStream source, string boundary, bool firstFlag, bool includeSigningTime, bool includeCertificates, bool includeChain, int hashAlgorithm, ObjectList3 certificates, bool signerFlag, bool omitAttributes, int signerMode)
		{
			this.source = source;
			this.boundary = boundary;
			this.includeSigningTime = includeSigningTime;
			this.includeCertificates = includeCertificates;
			this.includeChain = includeChain;
			this.hashAlgorithm = hashAlgorithm;
			this.certificates = certificates;
			this.omitAttributes = omitAttributes;
		}

		// SmimeMessageBuilder: the signed content's type (the content-type attribute)
		public void i(string value) { contentType = value; }

		// SmimeMessageBuilder: signatureFlags != 0; kept, nothing tells what it changes
		public void Y(bool value) { flag = value; }

		// SmimeMessageBuilder: the content's file name; kept, the signature part is smime.p7s
		public void U(string value) { fileName = value ?? ""; }

		public override void Close() { source.Close(); }

		protected override byte[] Build()
		{
			MemoryStream content = new MemoryStream();
			source.CopyToEnd(content);
			HashSpec spec = GetHashSpec(hashAlgorithm);
			SignedDocument document = new SignedDocument();
			document.Version.Value = 1;
			document.DigestAlgorithms.Add(spec);
			document.EncapContentInfo.ContentType.Value = contentType;
			document.EncapContentInfo.Content.SetEnabled(false);
			CertificateSet set = new CertificateSet();
			for (int k = 0; k < certificates.Count; k++)
			{
				CertificateHandle certificate = (CertificateHandle)certificates[k];
				SignerParams signer = GetSignerParams(certificate);
				AddCertificates(set, certificate, signer, includeChain);
				document.SignerInfos.Add(CreateSignerInfo(source.GetHash(), spec, includeSigningTime, signer, certificate, false, omitAttributes, 0, contentType));
			}
			set.SetEnabled(includeCertificates);
			document.Certificates = set;
			CertBundleBuilder info = new CertBundleBuilder();
			info.ContentType.Value = "1.2.840.113549.1.7.2";
			info.Content.Value = document;
			string signature = System.Convert.ToBase64String(info.ToEncodedNode().Encoded, System.Base64FormattingOptions.InsertLineBreaks);
			MemoryStream result = new MemoryStream();
			Write(result, "--" + boundary + "\r\n");
			content.WriteTo(result);
			Write(result, "\r\n--" + boundary + "\r\nContent-Type: application/pkcs7-signature; name=\"smime.p7s\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=\"smime.p7s\"\r\n\r\n");
			Write(result, signature + "\r\n--" + boundary + "--\r\n");
			return result.ToArray();
		}

		private static void Write(MemoryStream output, string text)
		{
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);
			output.Write(bytes, 0, bytes.Length);
		}

		// the digest algorithm of SignedDataStream's hash code (1 SHA-1, 2 MD5, 3 SHA-224, 4 SHA-256, 5 SHA-384, 6 SHA-512, the
		// codes of SmimeMessageBuilder's ParseHashAlgorithm)
		public static HashSpec GetHashSpec(int code)
		{
			HashSpec spec = new HashSpec();
			switch (code)
			{
				case 1: spec.Algorithm.Oid = "1.3.14.3.2.26"; break;
				case 2: spec.Algorithm.Oid = "1.2.840.113549.2.5"; break;
				case 3: spec.Algorithm.Oid = "2.16.840.1.101.3.4.2.4"; break;
				case 4: spec.Algorithm.Oid = "2.16.840.1.101.3.4.2.1"; break;
				case 5: spec.Algorithm.Oid = "2.16.840.1.101.3.4.2.2"; break;
				case 6: spec.Algorithm.Oid = "2.16.840.1.101.3.4.2.3"; break;
				default: throw new EdiException(10194, "Unrecognized hash algorithm.");
			}
			return spec;
		}

		// the signer's certificate and private key
		public static SignerParams GetSignerParams(CertificateHandle certificate)
		{
			SignerParams signer = new SignerParams();
			signer.Certificate = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(certificate.GetRawCertificate());
			signer.Key = CmsMessage.PemPrivateKey(certificate);
			if (signer.Key == null)
			{
				throw new EdiException(301, "The signing certificate has no private key.");
			}
			return signer;
		}

		// the signer's certificate, and its store chain when asked
		public static void AddCertificates(CertificateSet set, CertificateHandle certificate, SignerParams signer, bool includeChain)
		{
			set.Certificates.Add(signer.Certificate.GetEncoded());
			if (includeChain)
			{
				foreach (CertificateHandle issuer in certificate.GetStoreChain())
				{
					byte[] raw = issuer.GetRawCertificate();
					if (raw.Length > 0 && !StringUtil2.z(raw, set.Certificates[0]))
					{
						set.Certificates.Add(raw);
					}
				}
			}
		}

		// a SignerInfo over the content's hash: the signed attributes (content type, id-data when none is given, as
		// SignedDataStream gives none; signing time when asked; message digest) signed with the key (RSA PKCS #1 v1.5), or the
		// hash signed alone when the attributes are omitted; the signer flag and mode, which no caller settles, are not read
		public static BcSignerInfo CreateSignerInfo(byte[] hash, HashSpec spec, bool includeSigningTime, SignerParams signer, CertificateHandle certificate, bool unusedFlag, bool omitAttributes, int signerMode, string contentType)
		{
			hash = hash ?? new byte[0];
			string digestName = DigestUtilities.GetAlgorithmName(new DerObjectIdentifier(spec.Algorithm.Oid));
			IssuerAndSerialNumber id = new IssuerAndSerialNumber(signer.Certificate.IssuerDN, signer.Certificate.SerialNumber);
			Asn1Set attributes = null;
			byte[] signature;
			if (omitAttributes)
			{
				ISigner rsa = SignerUtilities.GetSigner("NONEwithRSA");
				rsa.Init(true, signer.Key);
				byte[] digestInfo = new DigestInfo(spec.ToAsn1(), hash).GetDerEncoded();
				rsa.BlockUpdate(digestInfo, 0, digestInfo.Length);
				signature = rsa.GenerateSignature();
			}
			else
			{
				Asn1EncodableVector values = new Asn1EncodableVector();
				values.Add(new BcAttribute(CmsAttributes.ContentType, new DerSet(new DerObjectIdentifier(string.IsNullOrEmpty(contentType) ? "1.2.840.113549.1.7.1" : contentType))));
				if (includeSigningTime)
				{
					values.Add(new BcAttribute(CmsAttributes.SigningTime, new DerSet(new CmsTime(System.DateTime.UtcNow))));
				}
				values.Add(new BcAttribute(CmsAttributes.MessageDigest, new DerSet(new DerOctetString(hash))));
				attributes = new DerSet(values);
				ISigner rsa = SignerUtilities.GetSigner(digestName + "withRSA");
				rsa.Init(true, signer.Key);
				byte[] encoded = attributes.GetEncoded(Asn1Encodable.Der);
				rsa.BlockUpdate(encoded, 0, encoded.Length);
				signature = rsa.GenerateSignature();
			}
			return new BcSignerInfo(new SignerIdentifier(id), spec.ToAsn1(), attributes, new BcAlgorithmIdentifier(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.RsaEncryption, DerNull.Instance), new DerOctetString(signature), null);
		}
	}

	// SignedDataStream's log lines of the signers and certificates of a SignedData
	internal static class SignatureEvents
	{
		public static void ReportSigners(ILogger2 logger, string category, SignedDocument document)
		{
			if (logger != null && logger.GetLogLevel() >= 2 && logger.IsEnabled())
			{
				logger.Log(2, "Signer infos: " + document.SignerInfos.Count, category);
			}
		}

		public static void ReportCertificates(ILogger2 logger, string category, SignedDocument document)
		{
			if (logger != null && logger.GetLogLevel() >= 2 && logger.IsEnabled())
			{
				logger.Log(2, "Certificates: " + (document.Certificates.Enabled ? document.Certificates.Certificates.Count : 0), category);
			}
		}
	}

	internal static partial class CertificateHelper
	{
		// a subject name for a log line, as it is
		public static string FormatName(string name) { return name ?? ""; }
	}

	// SmimeMessageBuilder's encryption layer: the headers of the layer below and its content as CMS EnvelopedData for the
	// recipients (RSA key transport, PKCS #1 v1.5, or RSAES-OAEP with the digest algorithm), read once whole; the recipients
	// are named by issuer and serial number (the key identifier, label and mode, which no caller settles, are not read)
	internal sealed class EnvelopedDataStream : BuiltDataStream
	{
		private readonly DataStream source;
		private readonly string headers;
		private readonly ObjectList3 recipients;
		private readonly int recipientCount;
		private readonly string algorithm;
		private readonly int keyLength;
		private readonly bool oaep;
		private readonly string digestAlgorithm;
		private readonly ILogger2 logger;

		public EnvelopedDataStream(DataStream source, string headers, ObjectList3 recipients, int recipientCount, string algorithm, int keyLength, bool oaep, string digestAlgorithm, string keyIdentifier, string keyLabel, int mode, ILogger2 logger)
		{
			this.source = source;
			this.headers = headers ?? "";
			this.recipients = recipients;
			this.recipientCount = recipientCount;
			this.algorithm = algorithm;
			this.keyLength = keyLength;
			this.oaep = oaep;
			this.digestAlgorithm = digestAlgorithm;
			this.logger = logger;
		}

		public override void Close() { source.Close(); }

		protected override byte[] Build()
		{
			MemoryStream content = new MemoryStream();
			if (headers.Length > 0)
			{
				string text = headers.EndsWith("\r\n\r\n", System.StringComparison.Ordinal) ? headers : headers.EndsWith("\r\n", System.StringComparison.Ordinal) ? headers + "\r\n" : headers + "\r\n\r\n";
				byte[] bytes = StringUtil2.xu(text);
				content.Write(bytes, 0, bytes.Length);
			}
			source.CopyToEnd(content);
			CmsEnvelopedDataGenerator generator = new CmsEnvelopedDataGenerator();
			for (int k = 0; k < recipientCount && k < recipients.Count; k++)
			{
				BcCertificate certificate = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(((CertificateHandle)recipients[k]).GetRawCertificate());
				if (oaep)
				{
					string hash = (digestAlgorithm ?? "sha256").ToUpperInvariant().Replace("-", "");
					generator.AddRecipientInfoGenerator(new Org.BouncyCastle.Operators.CmsKeyTransRecipientInfoGenerator(certificate, new Org.BouncyCastle.Crypto.Operators.Asn1KeyWrapper("RSA/NONE/OAEPWITH" + hash + "ANDMGF1PADDING", certificate)));
				}
				else
				{
					generator.AddKeyTransRecipient(certificate);
				}
			}
			if (logger != null && logger.GetLogLevel() >= 1 && logger.IsEnabled())
			{
				logger.Log(1, "Encrypting for " + recipientCount + " recipient(s) with " + algorithm, "ENCRYPT");
			}
			CmsProcessableByteArray data = new CmsProcessableByteArray(content.ToArray());
			return (keyLength > 0 ? generator.Generate(data, algorithm, keyLength) : generator.Generate(data, algorithm)).GetEncoded();
		}
	}
}
