using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace DataAccess
{
	// The CMS filter as AS2 (RFC 4130) runs it. AS2Receiver: a request's MIME entity (its HTTP headers and body) undone layer by
	// layer, application/pkcs7-mime enveloped-data decrypted (ScpSessionException on failure), compressed-data decompressed
	// (ScpChannelException), multipart/signed verified with its detached application/pkcs7-signature (ScpFileException; code
	// 10201 when no certificate authenticates the signer), until the plain entity, which goes to a MimePayloadWriter (the
	// temp directory) and the output stream; the MIC (section 7.3.1) is the digest of the signed part's headers and content,
	// or of the innermost entity's when unsigned, Base64 in ASCII. As2Sender: a received MDN's multipart/signed verified
	// (Verify). What was found (encryption, padding, compression, signature scheme, signer) is read back after a failure too.
	internal partial class CmsStreamFilter
	{
		private bool requireEncrypt;
		private bool requireSign;
		private object runtimeContext;
		private bool processAll;
		private int micAlgorithm;
		private CertificateHandle certificateChain;
		private bool decodeQuotedPrintable = true;
		private string tempDirectory = "";
		private bool normalizeMic;
		private int filenameSource;
		private ILogger2 logger;
		private bool acceptAnyHashAlgorithm;
		private string requiredSignatureAlgorithms = "";
		private bool processChunked;
		private object provider;
		private DataStream input;
		private MimePayloadWriter payload;
		private string innerHeaders = "";
		private string encryptionType = "";
		private string encryptionAlgorithm = "";
		private string encryptionPaddingScheme = "";
		private string compressionType = "";
		private string signedContentType = "";
		private string signatureAlgorithm = "";
		private string signatureScheme = "";
		private CertificateHandle signerCertificate;
		private byte[] mic = EmptyBytes.hmj;

		// AS2Receiver: whether the partner profile requires encryption and a signature (a missing layer fails)
		public CmsStreamFilter(IProtocolContext context, object syncRoot, DataStream output, bool flag, bool requireEncrypt, bool requireSign) : this(context, syncRoot, output, flag)
		{
			this.requireEncrypt = requireEncrypt;
			this.requireSign = requireSign;
		}

		// the settings AS2Receiver and As2Sender hand over from their own (kept where nothing in the repo reads them: the
		// runtime context, the provider, the file name source, processAll)
		public void SetRuntimeContext(object value) { runtimeContext = value; }
		public void SetProvider(object value) { provider = value; }
		public void SetProcessAll(bool value) { processAll = value; }
		// the MIC algorithm by AS2Receiver.GetMicAlgorithmCode (1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6 sha-512; 0: sha1)
		public void SetMicAlgorithm(int value) { micAlgorithm = value; }
		public void SetCertificateChain(CertificateHandle value) { certificateChain = value; }
		// the certificates a signature may be checked with (AS2Receiver's signer certificates, As2Sender's receipt signers)
		public void SetSignerCertificates(ObjectList3 certificates)
		{
			signerCertificates.Clear();
			for (int k = 0; certificates != null && k < certificates.Count; k++)
			{
				AddSignerCertificate((CertificateHandle)certificates[k]);
			}
		}
		public void SetCertificates(ObjectList3 certificates) { SetSignerCertificates(certificates); }
		public void SetDecodeQuotedPrintable(bool value) { decodeQuotedPrintable = value; }
		public void SetTempDirectory(string value) { tempDirectory = value ?? ""; }
		// bare LF line ends made CRLF before the MIC is computed
		public void SetNormalizeMic(bool value) { normalizeMic = value; }
		public void SetFilenameSource(int value) { filenameSource = value; }
		// the payload log (the decoded entity's bytes under ".dat")
		public void SetLogger(ILogger2 value) { logger = value; }
		// any digest accepted, else only those of the comma-separated list when it is not empty
		public void SetAcceptAnyHashAlgorithm(bool value) { acceptAnyHashAlgorithm = value; }
		public void SetAcceptAnyHash(bool value) { SetAcceptAnyHashAlgorithm(value); }
		public void SetRequiredSignatureAlgorithms(string value) { requiredSignatureAlgorithms = value ?? ""; }
		public void SetRequiredAlgorithms(string value) { SetRequiredSignatureAlgorithms(value); }
		// a body in HTTP chunked transfer coding is de-chunked first
		public void SetProcessChunked(bool value) { processChunked = value; }

		public string GetHeaders() { return innerHeaders; }
		public string GetOutputFile() { return payload == null ? "" : payload.GetOutputFile(); }
		public byte[] GetData() { return payload == null ? EmptyBytes.hmj : payload.GetData(); }
		public string GetContentType() { return payload == null ? "" : payload.GetContentType(); }
		public string GetFileName() { return payload == null ? "" : payload.GetFileName(); }
		public string GetEncryptionType() { return encryptionType; }
		public string GetEncryptionAlgorithm() { return encryptionAlgorithm; }
		public string GetEncryptionPaddingScheme() { return encryptionPaddingScheme; }
		public string GetCompressionType() { return compressionType; }
		// the signed entity's header block (AS2Receiver finds "multipart/signed" after "Content-Type: " in it)
		public string GetSignedContentType() { return signedContentType; }
		public string GetSignatureAlgorithm() { return signatureAlgorithm; }
		public string GetSignatureScheme() { return signatureScheme; }
		public CertificateHandle GetSignerCertificate() { return signerCertificate; }
		public byte[] GetMic() { return mic; }

		public void CloseInput()
		{
			if (input != null)
			{
				input.Close();
			}
		}

		// AS2Receiver: the request entity processed (see above)
		public void Process(string headers, DataStream body)
		{
			input = body;
			byte[] data = ReadAll(body);
			if (processChunked && (StringUtil2.FindHeader(headers, "Transfer-Encoding").IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0))
			{
				data = Dechunk(data);
			}
			bool micDone = false;
			while (true)
			{
				string type = StringUtil2.FindHeader(headers, "Content-Type").ToLowerInvariant();
				if (type.Contains("pkcs7-mime") && type.Contains("compressed-data"))
				{
					compressionType = StringUtil2.FindHeader(headers, "Content-Type");
					try
					{
						data = new CmsCompressedData(DecodeBody(headers, data)).GetContent();
					}
					catch (Exception ex) when (!(ex is EdiException))
					{
						throw new ScpChannelException(302, "Unable to decompress data: " + ex.Message);
					}
				}
				else if (type.Contains("pkcs7-mime") && type.Contains("signed-data"))
				{
					// opaque signing (RFC 5751 3.5.2): the SignedData holds the entity it signs
					signedContentType = headers;
					byte[] signedPart;
					try
					{
						CmsSignedData signed = new CmsSignedData(DecodeBody(headers, data));
						MemoryStream signedContent = new MemoryStream();
						signed.SignedContent.Write(signedContent);
						signedPart = signedContent.ToArray();
						VerifySigners(signed, true);
					}
					catch (Exception ex) when (!(ex is EdiException))
					{
						throw new ScpFileException(302, ex.Message);
					}
					mic = Mic(signedPart);
					micDone = true;
					headers = SplitHeaders(ref signedPart);
					data = signedPart;
					continue;
				}
				else if (type.Contains("pkcs7-mime"))
				{
					encryptionType = StringUtil2.FindHeader(headers, "Content-Type");
					data = DecryptEnveloped(DecodeBody(headers, data));
				}
				else if (type.Contains("multipart/signed"))
				{
					signedContentType = headers;
					byte[] signedPart = VerifySigned(headers, data, true);
					mic = Mic(signedPart);
					micDone = true;
					headers = SplitHeaders(ref signedPart);
					data = signedPart;
					continue;
				}
				else
				{
					break;
				}
				headers = SplitHeaders(ref data);
			}
			if (requireEncrypt && encryptionType.Length == 0)
			{
				throw new ScpSessionException(303, "Encryption was expected, and an unencrypted message was received.");
			}
			if (requireSign && signedContentType.Length == 0)
			{
				throw new ScpFileException(303, "A signature was expected and not provided.");
			}
			if (!micDone)
			{
				mic = Mic(StringUtil2.GS(Encoding.ASCII.GetBytes(headers + "\r\n"), data));
			}
			innerHeaders = headers;
			payload = new MimePayloadWriter(tempDirectory, headers, false, null, null, context as AS2Receiver);
			payload.SetDecodeQuotedPrintable(decodeQuotedPrintable);
			payload.Write(data, 0, data.Length);
			payload.Close();
			if (logger != null)
			{
				logger.yN(".dat", data, 0, data.Length);
			}
			byte[] content = payload.GetData();
			if (output != null)
			{
				output.Write(content, 0, content.Length);
			}
		}

		// As2Sender: a received MDN (its headers and body) checked when it is multipart/signed; the signer is then read with
		// GetSignerCertificate
		public void Verify(string headers, DataStream body)
		{
			input = body;
			byte[] data = ReadAll(body);
			if (StringUtil2.FindHeader(headers, "Content-Type").IndexOf("multipart/signed", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				signedContentType = headers;
				byte[] signedPart = VerifySigned(headers, data, false);
				mic = Mic(signedPart);
				innerHeaders = SplitHeaders(ref signedPart);
			}
		}

		private byte[] DecryptEnveloped(byte[] data)
		{
			CertificateHandle keyHolder = secondaryCertificate ?? certificate;
			if (keyHolder == null)
			{
				throw new ScpSessionException(301, "No decryption certificate specified.");
			}
			try
			{
				CmsEnvelopedData enveloped = new CmsEnvelopedData(data);
				encryptionAlgorithm = Y(enveloped.EncryptionAlgOid, 0);
				RecipientInformation recipient = null;
				if (certificate != null)
				{
					X509Certificate own = new X509CertificateParser().ReadCertificate(certificate.GetRawCertificate());
					RecipientID id = new RecipientID();
					id.Issuer = own.IssuerDN;
					id.SerialNumber = own.SerialNumber;
					recipient = enveloped.GetRecipientInfos().GetFirstRecipient(id);
				}
				foreach (RecipientInformation candidate in enveloped.GetRecipientInfos().GetRecipients())
				{
					recipient = recipient ?? candidate;
				}
				if (recipient == null)
				{
					throw new ScpSessionException(301, "The message has no recipient.");
				}
				encryptionPaddingScheme = recipient.KeyEncryptionAlgOid == "1.2.840.113549.1.1.7" ? "RSAES-OAEP" : "RSAES-PKCS1-v1_5";
				return recipient.GetContent(PrivateKey(keyHolder));
			}
			catch (Exception ex) when (!(ex is EdiException))
			{
				throw new ScpSessionException(301, "Unable to decrypt data: " + ex.Message);
			}
		}

		// the first part of a multipart/signed body (its headers and content), once its signature, the second part, is checked
		private byte[] VerifySigned(string headers, byte[] data, bool strict)
		{
			string boundary = Parameter(StringUtil2.FindHeader(headers, "Content-Type"), "boundary");
			byte[][] parts = SplitMultipart(data, boundary);
			if (parts.Length < 2)
			{
				throw new ScpFileException(302, "The signed message has no signature part.");
			}
			byte[] signaturePart = parts[1];
			string signatureHeaders = SplitHeaders(ref signaturePart);
			try
			{
				VerifySigners(new CmsSignedData(new CmsProcessableByteArray(Canonical(parts[0])), DecodeBody(signatureHeaders, signaturePart)), strict);
			}
			catch (Exception ex) when (!(ex is EdiException))
			{
				throw new ScpFileException(302, ex.Message);
			}
			return parts[0];
		}

		// each signer checked with a given certificate or the message's own; the digest and scheme read from it
		private void VerifySigners(CmsSignedData signed, bool strict)
		{
			X509Certificate used = null;
			foreach (SignerInformation signer in signed.GetSignerInfos().GetSigners())
			{
				signatureAlgorithm = DigestUtilities.GetAlgorithmName(new Org.BouncyCastle.Asn1.DerObjectIdentifier(signer.DigestAlgOid));
				signatureScheme = signer.EncryptionAlgOid == "1.2.840.113549.1.1.10" ? "RSASSA-PSS" : "RSASSA-PKCS1-v1_5";
				if (!acceptAnyHashAlgorithm && requiredSignatureAlgorithms.Length > 0 && !Listed(requiredSignatureAlgorithms, signatureAlgorithm))
				{
					throw new ScpFileException(303, "The signature algorithm " + signatureAlgorithm + " is not accepted.");
				}
				X509Certificate found = null;
				for (int k = 0; found == null && k < signerCertificates.Count; k++)
				{
					X509Certificate candidate = new X509CertificateParser().ReadCertificate(((CertificateHandle)signerCertificates[k]).GetRawCertificate());
					if (signer.SignerID.Match(candidate))
					{
						found = candidate;
					}
				}
				bool configured = found != null;
				if (strict && !configured && signerCertificates.Count > 0)
				{
					throw new ScpFileException(10201, "The signer is none of the signer certificates.");
				}
				foreach (X509Certificate candidate in signed.GetCertificates().EnumerateMatches(signer.SignerID))
				{
					found = found ?? candidate;
				}
				if (found == null)
				{
					throw new ScpFileException(10201, "No certificate to verify the signature with.");
				}
				if (!signer.Verify(found))
				{
					throw new ScpFileException(302, "The signature does not match the content.");
				}
				// the signer is told only when a given certificate authenticated it or none was given (the callers then
				// decide whether to trust the message's own certificate); AS2Receiver's request (strict) fails when certificates
				// were given and none authenticates it, As2Sender's MDN is verified with its own certificate then and tells no signer
				if (configured || signerCertificates.Count == 0)
				{
					used = found;
				}
			}
			signerCertificate = used == null ? null : new CertificateHandle(used.GetEncoded());
		}

		private byte[] Mic(byte[] data)
		{
			string[] names = { "SHA-1", "SHA-1", "MD5", "SHA-224", "SHA-256", "SHA-384", "SHA-512" };
			string name = micAlgorithm >= 0 && micAlgorithm < names.Length ? names[micAlgorithm] : "SHA-1";
			return Encoding.ASCII.GetBytes(Convert.ToBase64String(DigestUtilities.CalculateDigest(name, Canonical(data))));
		}

		private byte[] Canonical(byte[] data)
		{
			if (!normalizeMic)
			{
				return data;
			}
			MemoryStream result = new MemoryStream(data.Length);
			for (int k = 0; k < data.Length; k++)
			{
				if (data[k] == '\n' && (k == 0 || data[k - 1] != '\r'))
				{
					result.WriteByte((byte)'\r');
				}
				result.WriteByte(data[k]);
			}
			return result.ToArray();
		}

		private static bool Listed(string list, string name)
		{
			string plain = name.Replace("-", "").ToUpperInvariant();
			foreach (string item in list.Split(','))
			{
				if (item.Trim().Replace("-", "").ToUpperInvariant() == plain)
				{
					return true;
				}
			}
			return false;
		}

		private static AsymmetricKeyParameter PrivateKey(CertificateHandle handle)
		{
			AsymmetricKeyParameter key = CmsMessage.PemPrivateKey(handle);
			if (key == null)
			{
				throw new ScpSessionException(301, "The certificate has no private key.");
			}
			return key;
		}

		// a body in Base64 when its Content-Transfer-Encoding says so or it reads as Base64 text (U)
		private static byte[] DecodeBody(string headers, byte[] data)
		{
			if (StringUtil2.FindHeader(headers, "Content-Transfer-Encoding").Trim().Equals("base64", StringComparison.OrdinalIgnoreCase) || U(data, 0, data.Length))
			{
				return Convert.FromBase64String(Encoding.ASCII.GetString(data));
			}
			return data;
		}

		private static string Parameter(string value, string name)
		{
			string found = OptionPair.FindValue(OptionPair.ParseParameters(value), name) ?? "";
			return HeaderParser2.Unquote(found.Trim());
		}

		// the entity's headers taken off the front of data (up to the empty line); "" when it has none
		private static string SplitHeaders(ref byte[] data)
		{
			int end = HeaderEnd(data);
			if (end < 0)
			{
				return "";
			}
			string headers = Encoding.ASCII.GetString(data, 0, end);
			data = Tail(data, end + 4);
			return headers;
		}

		// where the first CRLFCRLF starts (0 when the entity starts with it: no headers), -1 when there is none
		internal static int HeaderEnd(byte[] data)
		{
			if (data.Length >= 2 && data[0] == '\r' && data[1] == '\n')
			{
				return data.Length >= 4 && data[2] == '\r' && data[3] == '\n' ? 0 : -1;
			}
			for (int k = 0; k + 3 < data.Length; k++)
			{
				if (data[k] == '\r' && data[k + 1] == '\n' && data[k + 2] == '\r' && data[k + 3] == '\n')
				{
					return k;
				}
			}
			return -1;
		}

		internal static byte[] Tail(byte[] data, int start)
		{
			byte[] rest = new byte[Math.Max(0, data.Length - start)];
			Array.Copy(data, Math.Min(start, data.Length), rest, 0, rest.Length);
			return rest;
		}

		// the body parts between the "--boundary" lines (RFC 2046 5.1.1: the CRLF before a delimiter belongs to it)
		private static byte[][] SplitMultipart(byte[] data, string boundary)
		{
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			System.Collections.Generic.List<int> starts = new System.Collections.Generic.List<int>();
			for (int k = 0; k + delimiter.Length <= data.Length; k++)
			{
				if ((k == 0 || (k >= 2 && data[k - 2] == '\r' && data[k - 1] == '\n')) && Matches(data, k, delimiter))
				{
					starts.Add(k);
					k += delimiter.Length - 1;
				}
			}
			System.Collections.Generic.List<byte[]> parts = new System.Collections.Generic.List<byte[]>();
			for (int n = 0; n + 1 < starts.Count; n++)
			{
				int begin = starts[n] + delimiter.Length;
				while (begin < data.Length && data[begin] != '\n')
				{
					begin++;
				}
				begin++;
				int end = starts[n + 1] - 2;
				byte[] part = new byte[Math.Max(0, end - begin)];
				Array.Copy(data, Math.Min(begin, data.Length), part, 0, part.Length);
				parts.Add(part);
			}
			return parts.ToArray();
		}

		private static bool Matches(byte[] data, int offset, byte[] pattern)
		{
			for (int k = 0; k < pattern.Length; k++)
			{
				if (data[offset + k] != pattern[k])
				{
					return false;
				}
			}
			return true;
		}

		// RFC 9112 7.1: hexadecimal chunk sizes, each line ended by CRLF, a zero size last
		private static byte[] Dechunk(byte[] data)
		{
			MemoryStream result = new MemoryStream(data.Length);
			int position = 0;
			while (position < data.Length)
			{
				int lineEnd = position;
				while (lineEnd + 1 < data.Length && !(data[lineEnd] == '\r' && data[lineEnd + 1] == '\n'))
				{
					lineEnd++;
				}
				string size = Encoding.ASCII.GetString(data, position, lineEnd - position).Split(';')[0].Trim();
				int count = size.Length == 0 ? 0 : Convert.ToInt32(size, 16);
				if (count == 0)
				{
					break;
				}
				result.Write(data, lineEnd + 2, Math.Min(count, data.Length - lineEnd - 2));
				position = lineEnd + 2 + count + 2;
			}
			return result.ToArray();
		}

		private static byte[] ReadAll(DataStream stream)
		{
			return stream == null ? Array.Empty<byte>() : stream.ReadToEndBytes();
		}
	}
}
