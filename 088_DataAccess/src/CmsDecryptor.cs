/*
 * Decrypts a CMS enveloped message that arrives in chunks and passes the plaintext to a
 * ContentOutput. ProcessInput strips framing found by MimeHeaderScanner and Base64-decodes when
 * PEM markers or a 512-byte probe call for it. It then feeds a CertBundleBuilder and keeps any
 * bytes that parser leaves unconsumed in remainder. Bytes handed to Write are decrypted; the first
 * Write builds the decryptor by matching a RecipientInfo to a certificate, unwrapping the
 * RSA-encrypted content key and picking the cipher by OID. Finish must come last to flush buffers
 * and emit the final chunk.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;

namespace DataAccess
{
	internal sealed class CmsDecryptor : ContentSink
	{
		private ContentOutput output;

		private CertBundleBuilder parser;

		private ICryptoTransform decryptor;

		/// <summary>
		/// Number of valid bytes in tail, the last ciphertext block or partial block held back from
		/// TransformBlock so that Finish can pass it to TransformFinalBlock.
		/// </summary>
		private int tailLength;

		/// <summary>
		/// Sized to the decryptor's InputBlockSize at the end of InitializeDecryptor.
		/// </summary>
		private byte[] tail;

		private int pendingLength;

		/// <summary>
		/// Ciphertext collected by Write until adding the next chunk would reach 65536 bytes;
		/// pendingLength counts the filled prefix.
		/// </summary>
		private byte[] pending = new byte[65536];

		private Base64Decoder base64Decoder;

		private string contentEncryptionOid;

		private string recipientCertStore;

		private string keyAlgorithmName;

		/// <summary>
		/// Set when key unwrapping failed and a substitute key was used; Finish then suppresses a
		/// final-block failure instead of throwing.
		/// </summary>
		private bool randomKeyUsed;

		private bool requireOaep;

		private int keySize;

		private IProtocolContext context;

		private ILogger2 logger;

		/// <summary>
		/// Maps attribute OIDs to short distinguished-name labels; filled in the constructor.
		/// </summary>
		protected internal Hashtable oidNames = new Hashtable();

		/// <summary>
		/// Chosen on the first Write; in GCM mode every ciphertext byte is kept in gcmBuffer,
		/// because FinishGcm decrypts the whole buffer in one TransformFinalBlock call.
		/// </summary>
		private bool gcmMode;

		private ByteBuilder gcmBuffer;

		/// <summary>
		/// Parser input that the last DecodeFrom call did not consume; it is prepended to the next
		/// chunk.
		/// </summary>
		private byte[] remainder = new byte[0];

		/// <summary>
		/// While true, the first input is collected in probeBuffer until at least 512 bytes are
		/// available for Base64 detection; probeBuffer is set to null once used.
		/// </summary>
		private bool detectEncoding = true;

		private ObjectList3 certificates = new ObjectList3();

		private ByteBuilder probeBuffer = new ByteBuilder();

		private MimeHeaderScanner headerScanner = new MimeHeaderScanner();

		private string recipientCertData = "";

		private bool allowFallback = true;

		/// <summary>
		/// Scratch buffer reused by DecryptBlocks to join tail with new ciphertext.
		/// </summary>
		private ByteBuilder blockBuffer = new ByteBuilder();

		/// <summary>
		/// Stores the decrypting certificate as the first candidate and rejects a certificate that
		/// is null or lacks a private key with 10222. The oid table is filled before that check
		/// runs.
		/// </summary>
		internal CmsDecryptor(IProtocolContext protocolContext, ContentOutput contentOutput, CertificateHandle certificate, string recipientStore, string recipientData)
		{
			context = protocolContext;
			output = contentOutput;
			certificates.Clear();
			certificates.Add(certificate);
			parser = new CertBundleBuilder(this);
			recipientCertStore = recipientStore;
			recipientCertData = recipientData;
			allowFallback = true;
			randomKeyUsed = false;
			DictionaryUtil.h(oidNames, "1.2.840.113549.1.9.1", "E");
			DictionaryUtil.h(oidNames, "2.5.4.3", "CN");
			DictionaryUtil.h(oidNames, "2.5.4.6", "C");
			DictionaryUtil.h(oidNames, "2.5.4.7", "L");
			DictionaryUtil.h(oidNames, "2.5.4.8", "S");
			DictionaryUtil.h(oidNames, "2.5.4.9", "STREET");
			DictionaryUtil.h(oidNames, "2.5.4.10", "O");
			DictionaryUtil.h(oidNames, "2.5.4.11", "OU");
			DictionaryUtil.h(oidNames, "2.5.4.12", "T");
			DictionaryUtil.h(oidNames, "2.5.4.17", "PostalCode");
			if (certificate == null || !certificate.HasPrivateKey())
			{
				throw new EdiException(10222, "No digital id was specified.");
			}
			string certificateId = certificate.GetSignatureAlgorithm();
			// With neither recipientStore nor recipientData given, the certificate's
			// GetSignatureAlgorithm value must be non-empty, since it is what recipient matching
			// compares as a serial; otherwise 10201.
			if (recipientStore == null || recipientStore.Length == 0)
			{
				if (recipientData == null || recipientData.Length == 0)
				{
					if (certificateId == null || certificateId.Length == 0)
					{
						throw new EdiException(10201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
					}
				}
			}
		}

		/// <summary>
		/// Adds another candidate. FindCertificate returns the first match in insertion order,
		/// while a direct serial or key id match uses the last certificate in the list.
		/// </summary>
		public void AddRecipient(CertificateHandle certificate)
		{
			certificates.Add(certificate);
		}

		public string GetContentEncryptionOid()
		{
			return contentEncryptionOid;
		}

		public string GetKeyAlgorithmName()
		{
			return keyAlgorithmName;
		}

		/// <summary>
		/// Controls whether a failed PKCS#1 v1.5 key unwrap is replaced by a substitute key; OAEP
		/// failures are rethrown regardless of this flag.
		/// </summary>
		public void SetAllowFallback(bool allow)
		{
			allowFallback = allow;
			randomKeyUsed = false;
		}

		public bool WasRandomKeyUsed()
		{
			return randomKeyUsed;
		}

		/// <summary>
		/// When true, InitializeDecryptor rejects a RecipientInfo that uses plain RSA key
		/// encryption with 10192.
		/// </summary>
		public void SetRequireOaep(bool require)
		{
			requireOaep = require;
		}

		public void SetLogger(ILogger2 log)
		{
			logger = log;
		}

		/// <summary>
		/// Bits of the unwrapped content key, e.g. 32 bytes give 256; it is not set when the
		/// fallback supplied the key.
		/// </summary>
		public int GetKeySize()
		{
			return keySize;
		}

		/// <summary>
		/// Returns the bytes the parser consumed from remainder plus the decoded chunk, which can
		/// differ from the count supplied. It returns 0 while framing or the 512-byte probe is
		/// still buffering.
		/// </summary>
		public int ProcessInput(byte[] data, int offset, int length)
		{
			if (headerScanner.C(data, offset, length))
			{
				data = headerScanner.f();
				offset = headerScanner.n();
				length = headerScanner.i();
				// The scanner produced nothing usable from this chunk yet.
				if (length == 0)
				{
					return 0;
				}
				if (headerScanner.C())
				{
					Log(logger, 1, "INFO", "Input message PEM encoded");
				}
				// The decoder is created only once; doing so also ends detection, because the
				// scanner has already settled the encoding.
				if (base64Decoder == null && headerScanner.C())
				{
					detectEncoding = false;
					base64Decoder = new Base64Decoder();
				}
			}
			if (detectEncoding)
			{
				// Example: calls with 300 and then 300 bytes return 0 the first time, then process
				// all 600 bytes together.
				if (probeBuffer != null)
				{
					probeBuffer.S(data, offset, offset + length);
					if (probeBuffer.U() < 512)
					{
						return 0;
					}
					data = probeBuffer.g();
					offset = 0;
					length = data.Length;
					probeBuffer = null;
				}
				// CmsStreamFilter.U decides from the probed bytes whether the stream is Base64;
				// the decision is made once per stream.
				if (CmsStreamFilter.U(data, offset, length))
				{
					Log(logger, 1, "INFO", "Input message Base64 encoded");
					base64Decoder = new Base64Decoder();
				}
				detectEncoding = false;
			}
			if (base64Decoder != null)
			{
				data = base64Decoder.Y(data, offset, length);
				offset = 0;
				length = data.Length;
			}
			// Leftover bytes are prepended so that a structure split across chunks is parsed
			// whole; whatever DecodeFrom leaves unread becomes the new remainder.
			byte[] combined = new byte[remainder.Length + length];
			ArrayUtil.C(remainder, 0, combined, 0, remainder.Length);
			ArrayUtil.C(data, offset, combined, remainder.Length, length);
			int consumed = parser.DecodeFrom(combined, 0);
			remainder = new byte[combined.Length - consumed];
			ArrayUtil.C(combined, consumed, remainder, 0, combined.Length - consumed);
			return consumed;
		}

		/// <summary>
		/// The decryptor is built lazily on the first call, so the parser must already have decoded
		/// the envelope header by then.
		/// </summary>
		public void Write(byte[] data, int offset, int length)
		{
			if (decryptor == null)
			{
				InitializeDecryptor();
				// GCM is recognized by the decryptor being an oVW; its ciphertext then skips block
				// processing and is buffered whole.
				gcmMode = (decryptor is oVW);
				if (gcmMode)
				{
					gcmBuffer = new ByteBuilder();
				}
			}
			if (gcmMode)
			{
				BufferGcmInput(data, offset, length);
				return;
			}
			// Example: with 60000 bytes pending, a 6000-byte chunk gives 66000 ≥ 65536, so all
			// 66000 bytes are decrypted at once; smaller chunks are only appended.
			if (pendingLength + length >= pending.Length)
			{
				byte[] combined = new byte[pendingLength + length];
				ArrayUtil.C(pending, 0, combined, 0, pendingLength);
				ArrayUtil.C(data, offset, combined, pendingLength, length);
				DecryptBlocks(combined, 0, combined.Length);
				pendingLength = 0;
			}
			else
			{
				ArrayUtil.C(data, offset, pending, pendingLength, length);
				pendingLength += length;
			}
		}

		private void BufferGcmInput(byte[] data, int offset, int length)
		{
			gcmBuffer.S(data, offset, offset + length);
		}

		/// <summary>
		/// Takes the nonce from the content encryption parameters and the tag from the
		/// AuthenticatedEnvelope and passes them with the additional authenticated data to Xv. It
		/// then decrypts the buffered ciphertext and emits it as the last chunk. The tag length is
		/// given in bits, e.g. a 16-byte tag gives 128.
		/// </summary>
		private void FinishGcm()
		{
			AuthenticatedEnvelope envelope = (AuthenticatedEnvelope)parser.T.A;
			byte[] nonce = ((EncryptionParams)envelope.B.q.f).salt.Y;
			byte[] tag = envelope.n.Y;
			ByteBuilder authData = new ByteBuilder();
			// When authenticated attributes are present, their header bytes plus content form the
			// additional authenticated data.
			if (envelope.h.O != null)
			{
				byte[] header = envelope.h.O;
				authData.C(header);
				authData.C(((Asn1Element)envelope.h).Content);
				// A two-byte header whose second byte is 128 (0x80) is the BER indefinite-length
				// form, so two zero end-of-contents bytes are appended to complete the encoding.
				if (header.Length == 2 && header[1] == 128)
				{
					authData.C(new byte[2]);
				}
				// The attributes carry context tag [1] (161, 0xA1); the first byte is rewritten to
				// 49 (0x31, SET), so the data authenticated is the SET encoding.
				if (authData.z(0) == 161)
				{
					authData.q()[0] = 49;
				}
			}
			try
			{
			    // EmptyBytes.hmp decides which GCM decryptor class is cast to; both receive the
			    // same nonce, data and tag.
			    if (EmptyBytes.hmp) {
                    ((AesGcmCipherV2.Decryptor)decryptor).Xv(nonce, authData.g(), tag, tag.Length * 8);
			    } else {
                    ((AesGcmCipher.Decryptor)decryptor).Xv(nonce, authData.g(), tag, tag.Length * 8);
			    }
			}
			catch (Exception ex)
			{
				throw new EdiException(10284, "Failed to decrypt AES-GCM encrypted data: " + EdiException.J(ex));
			}
			byte[] decrypted = EmptyBytes.hmj;
			try
			{
				decrypted = decryptor.TransformFinalBlock(gcmBuffer.q(), 0, gcmBuffer.U());
			}
			catch (Exception ex2)
			{
				throw new ScpSessionException(10220, "Unknown AES-GCM crypto error: " + EdiException.J(ex2));
			}
			output.tu(decrypted, 0, decrypted.Length, true);
		}

		/// <summary>
		/// Normalizes both issuer names with CertificateHelper.AB and compares them with ordinal,
		/// case-sensitive equality.
		/// </summary>
		private static bool IssuerMatches(string issuer, EncryptedContentSequence recipient)
		{
			string recipientIssuer = CertificateHelper.AB(CertificateHelper.n(recipient.contentType.segments));
			string certificateIssuer = CertificateHelper.AB(issuer);
			return recipientIssuer.Equals(certificateIssuer);
		}

		/// <summary>
		/// Builds the content decryptor from the parsed envelope. It picks the identity to look
		/// for, validates content type, algorithm and IV, matches a RecipientInfo, unwraps the
		/// content key with RSA and creates the symmetric transform. Every failure, including an
		/// EdiException, is rethrown as ScpSessionException 10192 carrying the cause's text and
		/// code.
		/// </summary>
		private void InitializeDecryptor()
		{
			Log(logger, 1, "DECRYPT", "Initializing decryptor");
			string issuer = "";
			byte[] serialNumber = null;
			byte[] subjectKeyId = null;
			try
			{
				// A certificate from recipientCertStore takes precedence over recipientCertData;
				// either one supplies the issuer, serial and subject key id that are searched for
				// directly.
				if (recipientCertStore != null && recipientCertStore.Length > 0)
				{
					CertificateHandle storeCertificate = new CertificateHandle(7, recipientCertStore, "", "*");
					issuer = storeCertificate.GetSubjectName();
					serialNumber = StringUtil2.xj(storeCertificate.GetSignatureAlgorithm());
					subjectKeyId = storeCertificate.GetSubjectKeyId();
				}
				else if (recipientCertData != null && recipientCertData.Length > 0)
				{
					CertificateHandle dataCertificate = new CertificateHandle(6, recipientCertData, "", "*");
					issuer = dataCertificate.GetSubjectName();
					serialNumber = StringUtil2.xj(dataCertificate.GetSignatureAlgorithm());
					subjectKeyId = dataCertificate.GetSubjectKeyId();
				}
				else
				{
					// With no explicit recipient certificate, each flag latches false as soon as
					// one candidate clears it; the error is raised only when both flags remain
					// true after the whole list.
					bool noSerial = true;
					bool noKeyId = true;
					for (int i = 0; i < certificates.Count; i++)
					{
						CertificateHandle candidate = (CertificateHandle)certificates[i];
						if (noSerial)
						{
							noSerial = StringUtil2.TQ(candidate.GetSignatureAlgorithm());
						}
						if (noKeyId)
						{
							noKeyId = (candidate.GetSubjectKeyId() == null || candidate.GetSubjectKeyId().Length == 0);
						}
					}
					if (noSerial && noKeyId)
					{
						throw new EdiException(10201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
					}
				}
				// parser.T.A holds the decoded envelope; it must be an EnvelopedDataStructure
				// whose inner content type is the PKCS #7 data type.
				if (!(parser.T.A is EnvelopedDataStructure))
				{
					throw new EdiException(10193, "Data is not encrypted data!");
				}
				EnvelopedDataStructure envelope = (EnvelopedDataStructure)parser.T.A;
				LogEnvelope(logger, envelope, "DECRYPT");
				if (!envelope.B.o.Y.Equals("1.2.840.113549.1.7.1"))
				{
					throw new EdiException(10193, "Unrecognized encrypted content type.");
				}
				contentEncryptionOid = envelope.B.q.B.Y;
				// The allowed set is exactly the ten OIDs that the cipher selection below maps to
				// 3des, rc2, des, rc4, aes or aes-gcm.
				if (!contentEncryptionOid.Equals("1.2.840.113549.3.7") && !contentEncryptionOid.Equals("1.2.840.113549.3.2") && !contentEncryptionOid.Equals("1.2.840.113549.3.4") && !contentEncryptionOid.Equals("1.3.14.3.2.7") && !contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.2") && !contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.22") && !contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.42") && !contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.6") && !contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.26") && !contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.46"))
				{
					throw new EdiException(10194, "Unrecognized encryption algorithm.");
				}
				Asn1Element parameters = envelope.B.q.f;
				byte[] iv = null;
				// The IV comes from the raw parameter content for 3DES, DES and AES-CBC, from the
				// EncryptionParams salt for AES-GCM and from parsed Rc2Params for RC2; RC4 leaves
				// iv null.
				if (contentEncryptionOid.Equals("1.2.840.113549.3.7") || contentEncryptionOid.Equals("1.3.14.3.2.7") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.2") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.22") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.42"))
				{
					iv = parameters.Content;
				}
				else if (contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.6") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.26") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.46"))
				{
					iv = ((EncryptionParams)parameters).salt.Y;
				}
				else if (contentEncryptionOid.Equals("1.2.840.113549.3.2"))
				{
					byte[] encoded = parameters.GetEncoded();
					Rc2Params rc2Params = new Rc2Params();
					rc2Params.b(encoded);
					iv = rc2Params.iv.Y;
					rc2Params.GetKeySize();
				}
				if (contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.2") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.22") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.42"))
				{
					if (iv.Length != 16)
					{
						throw new EdiException(10192, "Length of initialization vector must be 16.");
					}
				}
				if (contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.6") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.26") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.46"))
				{
					if (iv.Length != 12)
					{
						throw new EdiException(10192, "Length of initialization vector for AES-GCM must be 12.");
					}
				}
				// The 8-byte rule covers 3DES, DES and RC2; RC4 and every AES OID are excluded
				// from it.
				if (!contentEncryptionOid.Equals("1.2.840.113549.3.4") && !contentEncryptionOid.StartsWith("2.16.840.1.101.3.4.1", StringComparison.Ordinal) && iv.Length != 8)
				{
					throw new EdiException(10192, "Length of initialization vector must be 8.");
				}
				if (envelope.r.U() == 0)
				{
					throw new EdiException(10192, "No RecipientInfos specified!");
				}
				// matchedIndex also remembers a RecipientInfo whose serial matched when its issuer
				// did not, and is used after the loop if nothing produced a full match.
				RecipientInfoStructure matched = null;
				int matchedIndex = -1;
				int certificateIndex = -1;
				string recipientList = "";
				// Each RecipientInfo is tried against the configured serial, then the configured
				// subject key id, then the candidate list through FindCertificate. The loop stops
				// at the first full match: serial with issuer, key id, or list.
				for (int j = 0; j < envelope.r.U(); j++)
				{
					RecipientInfoStructure recipient = (RecipientInfoStructure)envelope.r.rr(j);
					byte[] rawSerial = recipient.G.encryptedContent.Y;
					byte[] keyId = recipient.R.Y;
					// The recipient serial goes through BigNumber(1, …).k(), the same form
					// FindCertificate compares against.
					byte[] recipientSerial = new BigNumber(1, rawSerial).k();
					string serialText = StringUtil2.xd(recipientSerial).ToUpper(CultureInfo.InvariantCulture);
					string issuerText = CertificateHelper.n(recipient.G.contentType.segments);
					string[] matchedIssuer = new string[1]
					{
						""
					};
					bool serialMatched = false;
					bool issuerMatched = false;
					bool keyIdMatched = false;
					bool listMatched = false;
					// A direct serial or key id match takes the last certificate in the list as
					// the decrypting certificate.
					if (serialNumber != null && CertificateHelper.jb(recipientSerial, serialNumber))
					{
						serialMatched = true;
						issuerMatched = IssuerMatches(issuer, ((RecipientInfoStructure)envelope.r.rr(j)).G);
						matchedIndex = j;
						certificateIndex = certificates.Count - 1;
						if (issuerMatched)
						{
							matchedIssuer[0] = issuer;
						}
					}
					else if (subjectKeyId != null && subjectKeyId.Length != 0 && BytesEqual(keyId, subjectKeyId))
					{
						keyIdMatched = true;
						matchedIndex = j;
						certificateIndex = certificates.Count - 1;
					}
					else
					{
						int foundIndex = FindCertificate(((RecipientInfoStructure)envelope.r.rr(j)).G, keyId, certificates, matchedIssuer);
						if (foundIndex >= 0)
						{
							certificateIndex = foundIndex;
							listMatched = true;
							matchedIndex = j;
							issuer = ((CertificateHandle)certificates[certificateIndex]).GetSubjectName();
							serialNumber = StringUtil2.xj(((CertificateHandle)certificates[certificateIndex]).GetSignatureAlgorithm());
						}
					}
					// Each examined RecipientInfo is reported to the context, with the matched
					// issuer when known and otherwise the issuer text from the RecipientInfo.
					if (context != null)
					{
						context.NA((matchedIssuer[0].Length > 0) ? matchedIssuer[0] : issuerText, serialText, StringUtil2.xd(keyId).ToUpper(CultureInfo.InvariantCulture), contentEncryptionOid);
					}
					if (!listMatched && !serialMatched && !keyIdMatched)
					{
						int foundIndex = FindCertificate(((RecipientInfoStructure)envelope.r.rr(j)).G, keyId, certificates, matchedIssuer);
						if (foundIndex >= 0)
						{
							certificateIndex = foundIndex;
							listMatched = true;
							matchedIndex = j;
							issuer = ((CertificateHandle)certificates[certificateIndex]).GetSubjectName();
							serialNumber = StringUtil2.xj(((CertificateHandle)certificates[certificateIndex]).GetSignatureAlgorithm());
						}
					}
					// When TQ holds for matchedIssuer[0], the issuer is checked again using the
					// current issuer value, which a list match may have replaced.
					if (StringUtil2.TQ(matchedIssuer[0]))
					{
						issuerMatched = IssuerMatches(issuer, ((RecipientInfoStructure)envelope.r.rr(j)).G);
						if (issuerMatched)
						{
							matchedIssuer[0] = issuer;
						}
					}
					if ((serialMatched && issuerMatched) || keyIdMatched || listMatched)
					{
						matched = (RecipientInfoStructure)envelope.r.rr(j);
						break;
					}
					// Recipients that did not match are collected for the detail message sent to
					// context.yv.
					recipientList = recipientList + "\r\nRecipient SerialNumber: " + serialText + ";  ";
                    recipientList = recipientList + "Recipient Issuer: " + ((matchedIssuer[0].Length > 0) ? matchedIssuer[0] : issuerText);
				}
				if (matched == null && matchedIndex != -1)
				{
					matched = (RecipientInfoStructure)envelope.r.rr(matchedIndex);
				}
				// The full recipient list goes to the context's error event; the thrown exception
				// carries only a short message.
				if (matched == null)
				{
					string details = "This certificate cannot be used to decrypt this message. The message can be decrypted with one of the following certificates:" + recipientList;
					if (context != null)
					{
						context.yv(10201, details);
					}
					throw new EdiException(10201, "This certificate cannot be used to decrypt this message. Check the error event for more detailed information.");
				}
				Log(logger, 1, "DECRYPT", "RecipientInfo " + matchedIndex + " Matched");
				Log(logger, 1, "DECRYPT", "Matched Issuer      : " + CertificateHelper.AB(issuer));
				Log(logger, 1, "DECRYPT", "Matched SerialNumber: " + StringUtil2.xd(serialNumber));
				Log(logger, 1, "DECRYPT", "Encryption algorithm: " + contentEncryptionOid + " (" + CertificateHelper.Aq(contentEncryptionOid) + ")");
				Log(logger, 3, "DECRYPT", "EncryptedKey        : (" + matched.F.Y.Length + " bytes) " + StringUtil2.xd(matched.F.Y));
				byte[] encryptedKey = matched.F.Y;
				CertificateHandle certificate = (CertificateHandle)certificates[certificateIndex];
				byte[] contentKey = null;
				// Key encryption must be rsaEncryption (PKCS#1 v1.5, OID ending .1.1.1) or
				// RSAES-OAEP (ending .1.1.7); any other OID is rejected with 10194.
				keyAlgorithmName = HashOids.GetKeyEncryptionName(matched.w.B.Y);
				bool oaep;
				if (matched.w.B.Y.Equals("1.2.840.113549.1.1.1"))
				{
					oaep = false;
				}
				else
				{
					if (!matched.w.B.Y.Equals("1.2.840.113549.1.1.7"))
					{
						throw new EdiException(10194, "Unrecognized secret key encryption algorithm (OID: " + matched.w.B.Y + "). Please use RSA.");
					}
					oaep = true;
				}
				object keyParameters = null;
				// Key type 3 takes its parameters from CertificateHelper.p; other types try k and
				// fall back to M with true if k throws.
				if (certificate.GetKeyType() == 3)
				{
					keyParameters = CertificateHelper.p(certificate);
				}
				else
				{
					try
					{
						keyParameters = CertificateHelper.k(certificate);
					}
					catch (Exception)
					{
						keyParameters = CertificateHelper.M(certificate, true);
					}
				}
				byte[] label = null;
				string hashName = null;
				string maskHashName = null;
				// OAEP parameters are optional; a missing hash, mask hash or label stays null and
				// is passed on as null.
				if (oaep)
				{
					PrivateKeyAlgorithm oaepParameters = (PrivateKeyAlgorithm)matched.w.f;
					if (oaepParameters != null)
					{
						if (oaepParameters.keyAlgorithm != null)
						{
							hashName = HashOids.GetHashName(oaepParameters.keyAlgorithm.B.Y);
						}
						if (oaepParameters.parameters != null)
						{
							maskHashName = HashOids.GetHashName(oaepParameters.parameters.Y.B.Y);
						}
						if (oaepParameters.publicKeyAlgorithm != null && oaepParameters.publicKeyAlgorithm.f != null && oaepParameters.publicKeyAlgorithm.f.Y != null)
						{
							label = oaepParameters.publicKeyAlgorithm.f.Y;
						}
					}
				}
				else if (requireOaep)
				{
					throw new EdiException(10192, "S/MIME message was not encrypted with RSAES-OAEP.");
				}
				try
				{
					// An RSA key (type 1) whose private exponent D is empty is used through its
					// store handle by CryptoService, but only when EmptyBytes.x() holds and a
					// handle exists; otherwise 10192.
					if (certificate.GetKeyType() == 1 && (((RSAParameters)keyParameters).D == null || ((RSAParameters)keyParameters).D.Length == 0))
					{
						if (EmptyBytes.x() && certificate.GetStoreHandle() != IntPtr.Zero)
						{
							IntPtr handle = certificate.GetStoreHandle();
							CryptoService crypto = new CryptoService();
							crypto.InitializeRsaFromHandle(handle);
							contentKey = crypto.RsaDecryptOaep(encryptedKey, oaep, label, hashName, maskHashName);
						}
						else
						{
							throw new EdiException(10192, "Unable to decrypt data (No private keys)");
						}
					}
					else
					{
						contentKey = CryptoFactory.i(keyParameters, encryptedKey, oaep, label, hashName, maskHashName);
					}
					// Example: a 24-byte unwrapped key gives a keySize of 192.
					keySize = contentKey.Length * 8;
					Log(logger, 3, "DECRYPT", "Decrypted secret key: (" + contentKey.Length + " bytes)");
				}
				catch (Exception ex)
				{
					// Decryption continues only after a failed PKCS#1 v1.5 unwrap, with fallback
					// allowed and a known cipher key size. It uses a substitute key of that size,
					// e.g. 256 bits give 32 bytes, and randomKeyUsed tells callers and Finish that
					// the output did not come from the unwrapped key.
					if (oaep || !allowFallback)
					{
						throw ex;
					}
					int cipherKeySize = HashOids.GetCipherKeySize(contentEncryptionOid);
					if (cipherKeySize < 0)
					{
						throw ex;
					}
					contentKey = new byte[cipherKeySize / 8];
					CryptoFactory.Le(contentKey);
					randomKeyUsed = true;
				}
				SymmetricAlgorithm symmetricAlgorithm = null;
				bool isGcm = false;
				if (contentEncryptionOid.Equals("1.2.840.113549.3.7"))
				{
					symmetricAlgorithm = CryptoFactory.a("3des");
				}
				else if (contentEncryptionOid.Equals("1.2.840.113549.3.2"))
				{
					symmetricAlgorithm = CryptoFactory.a("rc2");
				}
				else if (contentEncryptionOid.Equals("1.3.14.3.2.7"))
				{
					symmetricAlgorithm = CryptoFactory.a("des");
				}
				else if (contentEncryptionOid.Equals("1.2.840.113549.3.4"))
				{
					symmetricAlgorithm = CryptoFactory.a("rc4");
				}
				else if (contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.2") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.22") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.42"))
				{
					symmetricAlgorithm = CryptoFactory.a("aes");
				}
				else if (contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.6") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.26") || contentEncryptionOid.Equals("2.16.840.1.101.3.4.1.46"))
				{
					symmetricAlgorithm = CryptoFactory.a("aes-gcm");
					isGcm = true;
				}
				
				// Non-GCM ciphers are set to PKCS7 padding, which TransformFinalBlock removes in
				// Finish; GCM uses no padding and gets its transform from AesGcmTransformer.Xr.
				if (!isGcm)
				{
					CryptoFactory.g(symmetricAlgorithm, PaddingMode.PKCS7);
					decryptor = symmetricAlgorithm.CreateDecryptor(contentKey, iv);
				}
				else
				{
					CryptoFactory.g(symmetricAlgorithm, PaddingMode.None);
					decryptor = ((AesGcmTransformer)symmetricAlgorithm).Xr(contentKey, iv, null, null);
				}
				tail = new byte[decryptor.InputBlockSize];
			}
			catch (Exception ex2)
			{
				string message = "Unable to decrypt message: " + EdiException.J(ex2);
				if (ex2 is EdiException)
				{
					message = message + " (Code " + ((EdiException)ex2).n() + ")";
				}
				throw new ScpSessionException(ex2, 10192, message);
			}
		}

		/// <summary>
		/// Returns the index of the first candidate whose serial and issuer both match the
		/// recipient, or whose non-empty subject key id equals keyId. It returns -1 for a null or
		/// empty list or when nothing matches. Only the serial route writes the candidate's subject
		/// into matchedIssuer[0].
		/// </summary>
		private int FindCertificate(EncryptedContentSequence recipient, byte[] keyId, ObjectList3 candidates, string[] matchedIssuer)
		{
			int result = -1;
			if (candidates == null || candidates.Count == 0)
			{
				return -1;
			}
			byte[] recipientSerial = new BigNumber(1, recipient.encryptedContent.Y).k();
			for (int index = 0; index < candidates.Count; index++)
			{
				CertificateHandle candidate = (CertificateHandle)candidates[index];
				string serialText = candidate.GetSignatureAlgorithm();
				// Odd-length serial text gets a leading zero, e.g. ABC becomes 0ABC, before xj
				// converts it.
				serialText = ((serialText.Length % 2 == 1) ? ("0" + serialText) : serialText);
				if (!StringUtil2.TQ(serialText))
				{
					byte[] candidateSerial = StringUtil2.xj(serialText);
					if (CertificateHelper.jb(recipientSerial, candidateSerial) && IssuerMatches(candidate.GetSubjectName(), recipient))
					{
						result = index;
						matchedIssuer[0] = candidate.GetSubjectName();
						break;
					}
				}
				byte[] candidateKeyId = candidate.GetSubjectKeyId();
				if (candidateKeyId != null && candidateKeyId.Length != 0 && BytesEqual(keyId, candidateKeyId))
				{
					result = index;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Logs one block per RecipientInfo only when the logger level is at least 2 and GI() is
		/// true. A non-empty subject key id is logged instead of issuer and serial, and encrypted
		/// keys appear only at level 3.
		/// </summary>
		public static void LogEnvelope(ILogger2 log, EnvelopedDataStructure envelope, string category)
		{
			if (log == null || log.Gm() < 2 || !log.GI())
			{
				return;
			}
			Log(log, 2, category, "RecipientInfo count: " + envelope.r.U());
			for (int index = 0; index < envelope.r.U(); index++)
			{
				RecipientInfoStructure recipient = (RecipientInfoStructure)envelope.r.rr(index);
				Log(log, 2, category, "-----BEGIN RecipientInfo " + index + "-----");
				Log(log, 2, category, "CMSVersion      : " + recipient.E.f);
				if (recipient.R.Y.Length != 0)
				{
					Log(log, 2, category, "SubjectKeyIdentifier   : " + StringUtil2.xd(recipient.R.Y));
				}
				else
				{
					Log(log, 2, category, "Issuer          : " + CertificateHelper.n(recipient.G.contentType.segments));
					Log(log, 2, category, "SerialNumber    : " + StringUtil2.xd(recipient.G.encryptedContent.Y));
				}
				Log(log, 2, category, "KeyEncryptionAlg: " + recipient.w.B.Y + " (" + CertificateHelper.Aq(recipient.w.B.Y) + ")");
				Log(log, 3, category, "EncryptedKey    : (" + recipient.F.Y.Length + " bytes) " + StringUtil2.xd(recipient.F.Y));
				Log(log, 2, category, "-----END RecipientInfo " + index + "-----");
			}
			Log(log, 2, category, "ContentEncryptionAlg: " + envelope.B.q.B.Y + " (" + CertificateHelper.Aq(envelope.B.q.B.Y) + ") ");
		}

		/// <summary>
		/// Must follow the last ProcessInput and Write. Drains bytes still held by the header
		/// scanner and the encoding probe, then completes GCM or block decryption; it throws 447 if
		/// the parser has not seen the whole structure.
		/// </summary>
		public void Finish()
		{
			byte[] trailing = headerScanner.a();
			if (trailing != null)
			{
				ProcessInput(trailing, 0, trailing.Length);
			}
			if (detectEncoding && probeBuffer != null && probeBuffer.U() > 0)
			{
				// probeBuffer is cleared before the call so that ProcessInput decodes these bytes
				// directly instead of buffering them again below 512.
				byte[] probed = probeBuffer.g();
				probeBuffer = null;
				ProcessInput(probed, 0, probed.Length);
			}
			if (gcmMode)
			{
				if (!parser.Complete)
				{
					throw new ScpSessionException(447, "No more data.");
				}
				FinishGcm();
			}
			else
			{
				// Pending ciphertext goes through DecryptBlocks first, so the held-back tail is
				// the real last block.
				if (pendingLength > 0)
				{
					DecryptBlocks(pending, 0, pendingLength);
				}
				if (!parser.Complete)
				{
					throw new ScpSessionException(447, "No more data.");
				}
				byte[] decrypted = EmptyBytes.hmj;
				try
				{
					decrypted = decryptor.TransformFinalBlock(tail, 0, tailLength);
				}
				catch (Exception)
				{
					if (!randomKeyUsed)
					{
						throw new ScpSessionException(10192, "Could not decode message.");
					}
				}
				output.tu(decrypted, 0, decrypted.Length, true);
			}
		}

		/// <summary>
		/// Joins the held-back tail with new ciphertext, decrypts every full block but the last and
		/// keeps the rest in tail. A whole block is held back even for block-aligned data, so
		/// TransformFinalBlock always sees the final block and its padding. Example with 8-byte
		/// blocks: 20 bytes keeps 4 and decrypts 16, while 24 bytes keeps 8 and decrypts 16.
		/// </summary>
		private void DecryptBlocks(byte[] data, int offset, int length)
		{
			blockBuffer.x();
			blockBuffer.S(tail, 0, tailLength);
			blockBuffer.S(data, offset, offset + length);
			tailLength = blockBuffer.U() % decryptor.InputBlockSize;
			tailLength = ((tailLength > 0) ? tailLength : decryptor.InputBlockSize);
			int blockLength = blockBuffer.U() - tailLength;
			ArrayUtil.C(blockBuffer.g(), blockLength, tail, 0, tailLength);
			if (blockLength > 0)
			{
				byte[] decrypted = new byte[blockLength];
				int written = 0;
				try
				{
					// Plaintext is emitted with last set to false; only Finish marks the final
					// chunk.
					written = decryptor.TransformBlock(blockBuffer.g(), 0, blockLength, decrypted, 0);
				}
				catch (Exception ex)
				{
					throw new ScpSessionException(10220, "Unknown crypto error: " + EdiException.J(ex));
				}
				output.tu(decrypted, 0, written, false);
			}
		}

		/// <summary>
		/// Two nulls count as equal; a single null, different lengths or any differing byte make
		/// the arrays unequal.
		/// </summary>
		public static bool BytesEqual(byte[] first, byte[] second)
		{
			if (first == null && second == null)
			{
				return true;
			}
			if (first == null || second == null)
			{
				return false;
			}
			if (first.Length != second.Length)
			{
				return false;
			}
			for (int j = 0; j < first.Length; j++)
			{
				if (first[j] != second[j])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Writes only when a logger is set, its level reaches the message level and GI() is true.
		/// </summary>
		private static void Log(ILogger2 log, int level, string category, string message)
		{
			if (log != null && log.Gm() >= level && log.GI())
			{
				log.Bt(level, message, category);
			}
		}
	}
}
