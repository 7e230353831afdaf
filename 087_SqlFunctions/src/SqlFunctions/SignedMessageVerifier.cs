/*
 * Verifies CMS/PKCS#7 signed messages by checking a signer's signature against message digests and
 * locating the signer's certificate among caller-supplied or embedded certificates. The
 * constructor reads micalg and boundary from the Content-Type header and creates either the one
 * HashAlgorithm that micalg names or every one it can. ProcessContent then stages streamed
 * content, feeds it to those digests and forwards it to the DataSink. VerifyDetached instead
 * hashes a whole content array with all six algorithms and hands the parsed signature to
 * VerifySignature, which checks the SignedData structure and tries SignerInfo entries through
 * VerifySigner. VerifySigner matches a certificate, gathers and optionally validates the chain,
 * checks the signed attributes and the public-key signature, and fills a VerificationResult;
 * embeddedCertificates is rebuilt per VerifySignature call and read by the lookup helpers.
 */
namespace SqlFunctions
{
	using System;
	using System.Globalization;
	using System.Security.Cryptography;
	using SqlFunctions;
	internal sealed class SignedMessageVerifier : CmsContentHandler
	{
		/// <summary>
		/// Receives content after ProcessContent has hashed it, written in blocks of at least 65536
		/// bytes.
		/// </summary>
		private DataSink dataSink;

		private ContentInfoParser contentParser;

		/// <summary>
		/// Caller-supplied certificates; VerifySigner searches them first and is the only caller
		/// that lets FindCertificate fall back to a store lookup on them.
		/// </summary>
		private PathSegmentList signerCertificates;

		/// <summary>
		/// Certificates carried inside the signature, rebuilt by ExtractCertificates on each
		/// VerifySignature call and null before the first one.
		/// </summary>
		private PathSegmentList embeddedCertificates;

		/// <summary>
		/// A null digest field means that algorithm is not being computed; the constructor sets one
		/// of them, or all it can create when micalg is absent or unrecognised.
		/// </summary>
		private HashAlgorithm md5Digest = null;

		private HashAlgorithm sha1Digest = null;

		private HashAlgorithm sha256Digest = null;

		private HashAlgorithm sha384Digest = null;

		private HashAlgorithm sha512Digest = null;

		private HashAlgorithm sha224Digest = null;

		private byte[] headerBytes = new byte[0];

		private byte[] bodyBytes = new byte[0];

		private byte[] signatureBytes = new byte[0];

		/// <summary>
		/// Set from "--" plus the boundary parameter through ByteUtility.vf; stays empty when the
		/// headers carry no boundary.
		/// </summary>
		private byte[] boundaryBytes = new byte[0];

		private ParameterSet2 parameters = new ParameterSet2();

		/// <summary>
		/// Embedded certificates that follow the signer's own certificate in the signature's list,
		/// appended by VerifySigner and returned by GetChainCertificates.
		/// </summary>
		private PathSegmentList chainCertificates = new PathSegmentList();

		/// <summary>
		/// Number of bytes sitting in buffer that have not yet been hashed or written to dataSink.
		/// </summary>
		private int bufferedLength = 0;

		/// <summary>
		/// When set through SetRequireRsaPss, VerifySigner rejects every signer whose signature
		/// algorithm is not PSS.
		/// </summary>
		private bool requireRsaPss = false;

		private bool notifyOnly;

		private bool validateChain = false;

		private bool firstPart = true;

		private CmsMarkers markers = new CmsMarkers();

		/// <summary>
		/// Staging area for ProcessContent; bytes collect here until the running total would reach
		/// 65536.
		/// </summary>
		private byte[] buffer = new byte[65536];

		private string contentTypeText = "";

		private string headerText = "";

		private string partText = "";

		private string lineText = "";

		private IVerificationListener listener;

		private IVerificationLogger logger;

		internal SignedMessageVerifier(IVerificationListener listener, DataSink sink, PathSegmentList signerCerts, string headers) : this(listener, sink, signerCerts, headers, false)
		{
		}

		/// <summary>
		/// ignoreMicAlgorithm discards the micalg parameter, so every digest is computed whatever
		/// the header announces.
		/// </summary>
		internal SignedMessageVerifier(IVerificationListener listener, DataSink sink, PathSegmentList signerCerts, string headers, bool ignoreMicAlgorithm)
		{
			this.listener = listener;
			this.dataSink = sink;
			this.signerCertificates = signerCerts;
			// The parser gets this instance as its CmsContentHandler.
			this.contentParser = new ContentInfoParser(this);
			try
			{
				// One-element arrays serve as out parameters that ParseContentType fills.
				string[] micalgParam = new string[1] { "" };
				string[] boundaryParam = new string[1] { "" };
				this.ParseContentType(headers, micalgParam, boundaryParam);
				bool hasBoundary = boundaryParam[0] != null && boundaryParam[0].Length > 0;
				if (hasBoundary)
				{
					this.boundaryBytes = ByteUtility.vf("--" + boundaryParam[0]);
					Log(this.logger, 1, "VERIFY", "Input message boundary: " + boundaryParam[0]);
				}
				bool useAllDigests = ignoreMicAlgorithm;
				if (useAllDigests)
				{
					// An empty micalg falls through every test below to the last branch, which
					// creates all digests.
					micalgParam[0] = "";
				}
				// micalg is tested with ByteUtility.QK against the spellings of each name, and the
				// first match creates exactly one digest; for example micalg=sha-256 leaves every
				// field except sha256Digest null.
				bool isSha1 = ByteUtility.QK(micalgParam[0], "sha1") || ByteUtility.QK(micalgParam[0], "sha-1");
				if (isSha1)
				{
					this.sha1Digest = AlgorithmFactory.Rj("sha1");
				}
				else
				{
					bool isMd5 = ByteUtility.QK(micalgParam[0], "md5");
					if (isMd5)
					{
						this.md5Digest = AlgorithmFactory.Rj("md5");
					}
					else
					{
						bool isSha256 = ByteUtility.QK(micalgParam[0], "sha-256") || ByteUtility.QK(micalgParam[0], "sha256");
						if (isSha256)
						{
							this.sha256Digest = AlgorithmFactory.Rj("sha-256");
						}
						else
						{
							bool isSha384 = ByteUtility.QK(micalgParam[0], "sha-384") || ByteUtility.QK(micalgParam[0], "sha384");
							if (isSha384)
							{
								this.sha384Digest = AlgorithmFactory.Rj("sha-384");
							}
							else
							{
								bool isSha512 = ByteUtility.QK(micalgParam[0], "sha-512") || ByteUtility.QK(micalgParam[0], "sha512");
								if (isSha512)
								{
									this.sha512Digest = AlgorithmFactory.Rj("sha-512");
								}
								else
								{
									bool isSha224 = ByteUtility.QK(micalgParam[0], "sha-224") || ByteUtility.QK(micalgParam[0], "sha224");
									if (isSha224)
									{
										this.sha224Digest = AlgorithmFactory.Rj("sha-224");
									}
									else
									{
										// No recognised micalg: all six digests are created so
										// VerifySigner can use whichever algorithm the signature
										// names. Failures creating MD5 or SHA-224 are swallowed
										// and leave those fields null, while a failure for any of
										// the other four aborts construction.
										this.sha1Digest = AlgorithmFactory.Rj("sha1");
										try
										{
											this.md5Digest = AlgorithmFactory.Rj("md5");
										}
										catch (Exception)
										{
										}
										this.sha256Digest = AlgorithmFactory.Rj("sha-256");
										this.sha384Digest = AlgorithmFactory.Rj("sha-384");
										this.sha512Digest = AlgorithmFactory.Rj("sha-512");
										try
										{
											this.sha224Digest = AlgorithmFactory.Rj("sha-224");
										}
										catch (Exception)
										{
										}
									}
								}
							}
						}
					}
				}
			}
			catch (AlgorithmException algorithmException)
			{
				// Algorithm creation failures surface as CngException with ErrorKeyGeneration and
				// the original message.
				throw new CngException(ErrorCodes.ErrorKeyGeneration, algorithmException.Message);
			}
		}

		/// <summary>
		/// Returns the field itself rather than a copy, so later VerifySigner calls keep adding to
		/// what the caller holds.
		/// </summary>
		public PathSegmentList GetChainCertificates()
		{
			return this.chainCertificates;
		}

		public void SetRequireRsaPss(bool required)
		{
			this.requireRsaPss = required;
		}

		/// <summary>
		/// Verifies a signature over content supplied whole. The parser gets no content handler,
		/// and all six digests of content are computed up front because the digest algorithm is
		/// known only after parsing. The null listener argument skips the per-signer JB callback in
		/// VerifySigner. A CngException is rewrapped with its own f() and Q() values; any other
		/// exception becomes ErrorStreamRead.
		/// </summary>
		public VerificationResult VerifyDetached(byte[] content, byte[] signature)
		{
			try
			{
				ContentInfoParser parser = new ContentInfoParser((CmsContentHandler)null);
				parser.r(signature);
				return this.VerifySignature(parser, null, HashHelper.ComputeHash("md5", content), HashHelper.ComputeHash("sha1", content), HashHelper.ComputeHash("sha-256", content), HashHelper.ComputeHash("sha-384", content), HashHelper.ComputeHash("sha-512", content), HashHelper.ComputeHash("sha-224", content));
			}
			catch (Exception ex)
			{
				bool isCngException = ex is CngException;
				if (isCngException)
				{
					CngException cngException = (CngException)ex;
					throw new CryptoProcessingException(cngException, cngException.f(), cngException.Q());
				}
				throw new CryptoProcessingException(ex, ErrorCodes.ErrorStreamRead, CngException.v(ex));
			}
		}

		/// <summary>
		/// Checks the parsed ContentInfo before any signer: parser.K must be true, the content must
		/// be SignedDataContent, zero SignerInfo entries are rejected and exactly one digest
		/// algorithm is required. The embedded certificate list is rebuilt here, so lookups for
		/// this call see only this signature's certificates.
		/// </summary>
		private VerificationResult VerifySignature(ContentInfoParser parser, IVerificationListener listener, byte[] md5Hash, byte[] sha1Hash, byte[] sha256Hash, byte[] sha384Hash, byte[] sha512Hash, byte[] sha224Hash)
		{
			bool noMoreData = !parser.K;
			if (noMoreData)
			{
				throw new CryptoProcessingException(447, "No more data.");
			}
			bool notSignedData = !(parser.W.g is SignedDataContent);
			if (notSignedData)
			{
				throw new CryptoProcessingException(ErrorCodes.ErrorStreamRead, "Signature is not a correct PKCS7 signature.");
			}
			SignedDataContent signedData = (SignedDataContent)(object)parser.W.g;
			this.embeddedCertificates = this.ExtractCertificates(signedData);
			bool noSigners = signedData.O.f() <= 0;
			if (noSigners)
			{
				throw new CryptoProcessingException(ErrorCodes.ErrorStreamRead, "Message was signed by multiple signers, or none.");
			}
			bool digestCountInvalid = signedData.i.f() != 1;
			if (digestCountInvalid)
			{
				throw new CryptoProcessingException(ErrorCodes.ErrorStreamRead, "Signed message contained multiple message digests, or else none.");
			}
			// In notify mode with a listener, signers are only reported and an empty
			// VerificationResult is returned without checking any signature.
			bool onlyNotify = this.notifyOnly && listener != null;
			VerificationResult result;
			if (onlyNotify)
			{
				this.NotifySigners(signedData);
				result = new VerificationResult();
			}
			else
			{
				// Logging is best effort: an exception while dumping certificates or signer infos
				// is discarded so it cannot stop verification.
				try
				{
					SignedMessageVerifier.LogCertificates(this.logger, "VERIFY", signedData);
					SignedMessageVerifier.LogSignerInfos(this.logger, "VERIFY", signedData);
				}
				catch (Exception)
				{
				}
				bool singleSigner = signedData.O.f() == 1;
				if (singleSigner)
				{
					result = this.VerifySigner(parser, 0, listener, md5Hash, sha1Hash, sha256Hash, sha384Hash, sha512Hash, sha224Hash);
				}
				else
				{
					// With several signers each is tried in index order and the first that
					// verifies is returned; if all fail, the error from signer 0 is thrown. For
					// example, signers [bad, good] return the result for index 1.
					CryptoProcessingException firstError = null;
					for (int index = 0; index < signedData.O.f(); index++)
					{
						try
						{
							return this.VerifySigner(parser, index, listener, md5Hash, sha1Hash, sha256Hash, sha384Hash, sha512Hash, sha224Hash);
						}
						catch (CryptoProcessingException error)
						{
							bool isFirst = index == 0;
							if (isFirst)
							{
								firstError = error;
							}
						}
					}
					throw firstError;
				}
			}
			return result;
		}

		/// <summary>
		/// Reports each SignerInfo's issuer, serial number and key identifier to this.listener,
		/// along with the encoded bytes from w() of the matching embedded certificate. Lookup is
		/// limited to embedded certificates with no store lookup, and a recorded lookup error ends
		/// the loop by throwing. certificateBytes starts as ChannelBase.N and is only replaced when
		/// a certificate is found.
		/// </summary>
		private void NotifySigners(SignedDataContent signedData)
		{
			byte[] certificateBytes = ChannelBase.N;
			for (int index = 0; index < signedData.O.f(); index++)
			{
				SignerInfoRecord signerInfo = (SignerInfoRecord)(object)signedData.O.Q(index);
				string issuer = CertificateFactory.Q(signerInfo.n.R.D);
				string serialNumber = ByteUtility.vv(signerInfo.n.P.m);
				byte[] keyIdentifier = signerInfo.t.m;
				CngException[] errors = new CngException[]
				{
					null
				};
				Certificate certificate = this.FindCertificate(issuer, serialNumber, keyIdentifier, this.embeddedCertificates, false, this.logger, errors);
				bool hasError = errors[0] != null;
				if (hasError)
				{
					throw errors[0];
				}
				bool found = certificate != null;
				if (found)
				{
					certificateBytes = certificate.w();
				}
				bool hasListener = this.listener != null;
				if (hasListener)
				{
					this.listener.JB(issuer, serialNumber, ByteUtility.vv(keyIdentifier), certificateBytes);
				}
			}
		}

		/// <summary>
		/// Dumps each certificate choice at level 2; a choice that is neither a plain nor an
		/// extended certificate gets only its BEGIN and END markers. The guard matches the one in
		/// Log, so no text is built when detail logging is off.
		/// </summary>
		public static void LogCertificates(IVerificationLogger log, string category, SignedDataContent signedData)
		{
			bool disabled = log == null || log.W() < 2 || !log.O();
			if (!disabled)
			{
				Log(log, 2, category, "Certificate count: " + signedData.r.f());
				for (int index = 0; index < signedData.r.f(); index++)
				{
					CertificateChoice choice = (CertificateChoice)(object)signedData.r.Q(index);
					Log(log, 2, category, "-----BEGIN Certificate " + index + "-----");
					bool isCertificate = choice.a != null;
					if (isCertificate)
					{
						Log(log, 2, category, "CertInfoType Certificate");
						SignedMessageVerifier.LogCertificate(log, category, choice.a);
					}
					else
					{
						bool isExtended = choice.V != null;
						if (isExtended)
						{
							Log(log, 2, category, "CertInfoType ExtendedCertificate");
							ExtendedCertificateRecord extended = choice.V;
							Log(log, 2, category, "CMSVersion      : " + extended.W.H.H);
							SignedMessageVerifier.LogCertificate(log, category, extended.W.W);
							Log(log, 2, category, "UnauthAttributes: " + ByteUtility.vv(extended.W.C.m));
							Log(log, 2, category, "SignatureAlg    : " + extended.B.R.O + " (" + CertificateFactory.KS(extended.B.R.O) + ")");
							Log(log, 2, category, string.Concat(new object[]
							{
								"SignatureVal    : (",
								extended.C.m.Length,
								" bytes) ",
								ByteUtility.vv(extended.C.m)
							}));
						}
					}
					Log(log, 2, category, "-----END Certificate " + index + "-----");
				}
			}
		}

		/// <summary>
		/// Writes the to-be-signed fields of one certificate; the unique IDs and extensions are
		/// printed only when their f() reports them present.
		/// </summary>
		private static void LogCertificate(IVerificationLogger log, string category, CertificateRecord certificate)
		{
			bool disabled = log == null || log.W() < 2 || !log.O();
			if (!disabled)
			{
				CertificateTbs tbs = certificate.W;
				Log(log, 2, category, "Version          : " + ((VersionNumber)(object)tbs.D.g).H);
				Log(log, 2, category, "Issuer           : " + CertificateFactory.Ky(CertificateFactory.Q(tbs.O.D)));
				Log(log, 2, category, "SerialNumber     : " + ByteUtility.vv(tbs.N.m));
				Log(log, 2, category, "Subject          : " + CertificateFactory.Q(tbs.W.D));
				Log(log, 2, category, "ValidityFrom     : " + tbs.e.g.f());
				Log(log, 2, category, "ValidityTo       : " + tbs.e.I.f());
				Log(log, 2, category, "PublicKeyAlg     : " + tbs.buw.a.R.O + CertificateFactory.KX(tbs.buw.a.R.O));
				bool hasIssuerUniqueId = tbs.M.f();
				if (hasIssuerUniqueId)
				{
					Log(log, 2, category, "IssuerUniqueID   : " + ByteUtility.vv(tbs.M.m));
				}
				bool hasSubjectUniqueId = tbs.a.f();
				if (hasSubjectUniqueId)
				{
					Log(log, 2, category, "SubjectUniqueID  : " + ByteUtility.vv(tbs.a.m));
				}
				bool hasExtensions = tbs.i.f();
				if (hasExtensions)
				{
					Log(log, 2, category, "Extensions       : " + ByteUtility.vv(tbs.i.m));
				}
				Log(log, 2, category, "SignatureAlg     : " + certificate.H.R.O + " (" + CertificateFactory.KS(certificate.H.R.O) + ")");
				Log(log, 2, category, string.Concat(new object[]
				{
					"SignatureVal     : (",
					certificate.j.m.Length,
					" bytes) ",
					ByteUtility.vv(certificate.j.m)
				}));
			}
		}

		/// <summary>
		/// Dumps each SignerInfo at level 2. The signer is shown by subject key identifier when one
		/// is present and by issuer and serial number otherwise, the same two ways FindCertificate
		/// can match.
		/// </summary>
		public static void LogSignerInfos(IVerificationLogger log, string category, SignedDataContent signedData)
		{
			bool disabled = log == null || log.W() < 2 || !log.O();
			if (!disabled)
			{
				Log(log, 2, category, "SignerInfo count : " + signedData.O.f());
				for (int index = 0; index < signedData.O.f(); index++)
				{
					SignerInfoRecord signerInfo = (SignerInfoRecord)(object)signedData.O.Q(index);
					Log(log, 2, category, "-----BEGIN SignerInfo " + index + "-----");
					Log(log, 2, category, "CMSVersion   : " + signerInfo.C.H);
					bool hasKeyIdentifier = signerInfo.t.m.Length != 0;
					if (hasKeyIdentifier)
					{
						Log(log, 2, category, "SubjectKeyIdentifier : " + ByteUtility.vv(signerInfo.t.m));
					}
					else
					{
						Log(log, 2, category, "Issuer       : " + CertificateFactory.Q(signerInfo.n.R.D));
						Log(log, 2, category, "SerialNumber : " + ByteUtility.vv(signerInfo.n.P.m));
					}
					Log(log, 2, category, "DigestAlg    : " + signerInfo.D.R.O + " (" + HashOidMapper.GetHashName(signerInfo.D.R.O) + ")");
					bool hasSignedAttributes = ((Asn1Value)(object)signerInfo.F).f();
					if (hasSignedAttributes)
					{
						for (int attributeIndex = 0; attributeIndex < signerInfo.F.f(); attributeIndex++)
						{
							Attribute2 attribute = (Attribute2)(object)signerInfo.F.Q(attributeIndex);
							// Only the first value of each signed attribute is printed; a
							// messageDigest value is decoded through DigestAttribute first.
							Asn1Value value = attribute.AttributeValues.Q(0);
							bool isMessageDigest = attribute.AttributeTypeId.O.Equals("1.2.840.113549.1.9.4");
							if (isMessageDigest)
							{
								DigestAttribute digest = new DigestAttribute();
								digest.r(value.Q());
								Log(log, 2, category, "Signed digest: " + ByteUtility.vv(digest.m));
							}
							else
							{
								Log(log, 2, category, string.Concat(new object[]
								{
									"SignedAttr ",
									attributeIndex,
									" : (",
									attribute.AttributeTypeId.O,
									") ",
									ByteUtility.vv(value.Q())
								}));
							}
						}
					}
					Log(log, 2, category, "SignatureAlg : " + signerInfo.buy.R.O + " (" + CertificateFactory.KS(signerInfo.buy.R.O) + ") ");
					bool isPss = signerInfo.buy.R.O.Equals("1.2.840.113549.1.1.10");
					// PSS signers also carry their hash, mask generation and salt-length
					// parameters, which are printed from PssParameters.
					if (isPss)
					{
						PssParameters pss = (PssParameters)(object)signerInfo.buy.D;
						Log(log, 2, category, "PSS sigAlgorithm:     " + pss.f.R.O);
						Log(log, 2, category, "PSS maskGenAlgorithm: " + pss.M.D.R.O);
						Log(log, 2, category, "PSS saltLength:       " + pss.i.H);
					}
					Log(log, 2, category, string.Concat(new object[]
					{
						"SignatureVal : (",
						signerInfo.l.m.Length,
						" bytes) ",
						ByteUtility.vv(signerInfo.l.m)
					}));
					bool hasUnsignedAttributes = signerInfo.buz.f();
					if (hasUnsignedAttributes)
					{
						Log(log, 2, category, string.Concat(new object[]
						{
							"UnsignedAttrs:  (",
							signerInfo.buz.m.Length,
							" bytes) ",
							ByteUtility.vv(signerInfo.buz.m)
						}));
					}
					Log(log, 2, category, "-----END SignerInfo " + index + "-----");
				}
			}
		}

		/// <summary>
		/// Verifies one SignerInfo in a fixed order: algorithm checks, issuer-name rebuild,
		/// certificate lookup, chain collection with optional validation, digest selection,
		/// signed-attribute checks and finally the public-key signature check. Each failure throws,
		/// and the outer catch turns every exception into CryptoProcessingException.
		/// </summary>
		private VerificationResult VerifySigner(ContentInfoParser parser, int signerIndex, IVerificationListener listener, byte[] md5Hash, byte[] sha1Hash, byte[] sha256Hash, byte[] sha384Hash, byte[] sha512Hash, byte[] sha224Hash)
		{
			try
			{
				VerificationResult verification = new VerificationResult();
				SignedDataContent signedData = (SignedDataContent)(object)parser.W.g;
				DigestAlgorithmList digestAlgorithm = (DigestAlgorithmList)(object)signedData.i.Q(0);
				SignerInfoRecord signerInfo = (SignerInfoRecord)(object)signedData.O.Q(signerIndex);
				// The signer's digest algorithm must equal the single algorithm listed in
				// SignedData, because that one picks the precomputed hash further down.
				bool digestMismatch = !signerInfo.D.R.O.Equals(digestAlgorithm.R.O);
				if (digestMismatch)
				{
					throw new CryptoProcessingException(ErrorCodes.ErrorKeyGeneration, "Mismatch in message digest algorithm information.");
				}
				verification.SignatureAlgorithm = HashOidMapper.GetSignatureAlgorithmName(signerInfo.buy.R.O);
				bool isPss = signerInfo.buy.R.O.Equals("1.2.840.113549.1.1.10");
				// -1 is passed on as the salt length when the algorithm is not PSS.
				int saltLength = -1;
				if (isPss)
				{
					saltLength = ((PssParameters)(object)signerInfo.buy.D).i.H;
				}
				else
				{
					bool pssRequired = this.requireRsaPss;
					if (pssRequired)
					{
						throw new CngException(ErrorCodes.ErrorDecryptFailed, "S/MIME message was not signed with RSASSA-PSS.");
					}
				}
				// Only the thirteen listed signature algorithm identifiers plus PSS are accepted;
				// anything else is rejected before a certificate is looked up.
				bool unknownAlgorithm = !signerInfo.buy.R.O.Equals("1.2.840.113549.1.1.1") && !signerInfo.buy.R.O.Equals("1.2.840.113549.1.1.4") && !signerInfo.buy.R.O.Equals("1.2.840.113549.1.1.5") && !signerInfo.buy.R.O.Equals("1.2.840.113549.1.1.11") && !signerInfo.buy.R.O.Equals("1.2.840.113549.1.1.12") && !signerInfo.buy.R.O.Equals("1.2.840.113549.1.1.13") && !signerInfo.buy.R.O.Equals("1.2.840.113549.1.1.14") && !signerInfo.buy.R.O.Equals("1.2.840.10045.2.1") && !signerInfo.buy.R.O.Equals("1.2.840.10045.4.1") && !signerInfo.buy.R.O.Equals("1.2.840.10045.4.3.1") && !signerInfo.buy.R.O.Equals("1.2.840.10045.4.3.2") && !signerInfo.buy.R.O.Equals("1.2.840.10045.4.3.3") && !signerInfo.buy.R.O.Equals("1.2.840.10045.4.3.4") && !isPss;
				if (unknownAlgorithm)
				{
					throw new CryptoProcessingException(ErrorCodes.ErrorKeyGeneration, "Message digest was encrypted with unknown algorithm: " + signerInfo.buy.R.O);
				}
				// Upper-cased with the invariant culture so the text does not depend on the
				// current culture.
				string serialNumber = ByteUtility.vv(signerInfo.n.P.m).ToUpper(CultureInfo.InvariantCulture);
				byte[] signature = signerInfo.l.m;
				// Rebuilds the issuer name as text from its RDNs in encoded order: tag 30 values
				// are decoded as UTF-16BE, tag 12 through ByteUtility.vn and others through
				// ByteUtility.vK. Values containing a comma are double-quoted and types with a
				// short name from CertificateFactory.b are replaced. For example, attributes with
				// short names CN and OU and values Test and Sales, North give CN=Test, OU="Sales,
				// North".
				PathSegmentList issuerNames = signerInfo.n.R.D.W;
				string issuer = "";
				int nameIndex = 0;
				while (nameIndex < issuerNames.Y())
				{
					PathSegmentList attributes = ((RelativeDistinguishedName)issuerNames.s(nameIndex)).W;
					int attributeIndex = 0;
					while (attributeIndex < attributes.Y())
					{
						AttributeTypeAndValue attribute = (AttributeTypeAndValue)attributes.s(attributeIndex);
						string attributeType = attribute.AttributeType.O;
						string attributeValue = "";
						bool isBmpString = attribute.AttributeValue.p == 30;
						if (isBmpString)
						{
							attributeValue = ByteUtility.Qo(attribute.AttributeValue.m, "UTF-16BE");
						}
						else
						{
							bool isUtf8String = attribute.AttributeValue.p == 12;
							if (isUtf8String)
							{
								attributeValue = ByteUtility.vn(attribute.AttributeValue.m);
							}
							else
							{
								attributeValue = ByteUtility.vK(attribute.AttributeValue.m);
							}
						}
						bool containsComma = attributeValue.IndexOf(",", StringComparison.Ordinal) >= 0;
						if (containsComma)
						{
							attributeValue = "\"" + attributeValue + "\"";
						}
						bool hasShortName = CertificateFactory.b(attributeType) != null;
						if (hasShortName)
						{
							attributeType = CertificateFactory.b(attributeType);
						}
						issuer = issuer + ((issuer.Length > 0) ? ", " : "") + attributeType + "=" + attributeValue;
						attributeIndex++;
					}
					nameIndex++;
				}
				byte[] keyIdentifier = signerInfo.t.m;
				CngException[] errors = new CngException[]
				{
					null
				};
				// Lookup order: caller certificates with store lookup allowed; embedded
				// certificates only when the caller supplied none; then the caller list once more.
				Log(this.logger, 1, "VERIFY", "Attempting to find a matching certificate in SignerCerts. SignerCerts count: " + this.signerCertificates.Y());
				Certificate signerCertificate = this.FindCertificate(issuer, serialNumber, keyIdentifier, this.signerCertificates, true, this.logger, errors);
				bool searchEmbedded = signerCertificate == null && this.signerCertificates.Y() == 0;
				if (searchEmbedded)
				{
					Log(this.logger, 1, "VERIFY", "Attempting to find a matching certificate in signature (" + CertificateFactory.Ky(issuer) + ")");
					signerCertificate = this.FindCertificate(issuer, serialNumber, keyIdentifier, this.embeddedCertificates, false, this.logger, errors);
				}
				// The listener learns the signer identity even when no certificate was found,
				// receiving ByteUtility.a of ChannelBase.N in that case.
				bool hasListener = listener != null;
				if (hasListener)
				{
					byte[] certificateBytes = ByteUtility.a(signerCertificate == null ? ChannelBase.N : signerCertificate.c());
					listener.JB(issuer, serialNumber, ByteUtility.vv(keyIdentifier).ToUpper(CultureInfo.InvariantCulture), certificateBytes);
				}
				bool notFound = signerCertificate == null;
				if (notFound)
				{
					Log(this.logger, 1, "VERIFY", "Could not find certificate in signature, check SignerCerts again");
					signerCertificate = this.FindCertificate(issuer, serialNumber, keyIdentifier, this.signerCertificates, true, this.logger, errors);
				}
				bool stillNotFound = signerCertificate == null;
				// Error precedence: a store-lookup error recorded by FindCertificate, then a
				// mismatch when caller certificates exist, then ErrorPssFailed when no embedded
				// certificates exist either, otherwise a generic not-found error; each names the
				// expected serial number.
				if (stillNotFound)
				{
					bool hasError = errors[0] != null;
					if (hasError)
					{
						throw errors[0];
					}
					bool hasSignerCertificates = this.signerCertificates != null && this.signerCertificates.Y() > 0;
					if (hasSignerCertificates)
					{
						throw new CryptoProcessingException(ErrorCodes.ErrorTimestampFailed, "The certificate specified does not match the signature. The expected certificate's serial number is: " + serialNumber + ".");
					}
					bool noEmbeddedCertificates = this.embeddedCertificates == null || this.embeddedCertificates.Y() == 0;
					if (noEmbeddedCertificates)
					{
						throw new CryptoProcessingException(ErrorCodes.ErrorPssFailed, "A certificate was not provided, and was not included in the signed message. The expected certificate's serial number is: " + serialNumber + ".");
					}
					throw new CryptoProcessingException(ErrorCodes.ErrorTimestampFailed, "Could not find a certificate matching the signature. The expected certificate's serial number is: " + serialNumber + ".");
				}
				else
				{
					Log(this.logger, 1, "VERIFY", "Matched Issuer      : " + CertificateFactory.Ky(issuer));
					Log(this.logger, 1, "VERIFY", "Matched SerialNumber: " + ByteUtility.vv(signerInfo.n.P.m));
					// Embedded certificates positioned after the signer's own entry, matched by
					// Hi(), are appended to chainCertificates and those before it are skipped. For
					// example, embedded [A, S, B, C] with S as signer adds B and C; if the signer
					// is not embedded, nothing is added.
					bool afterSigner = false;
					for (int certificateIndex = 0; certificateIndex < this.embeddedCertificates.Y(); certificateIndex++)
					{
						Certificate embedded = (Certificate)this.embeddedCertificates.s(certificateIndex);
						bool addToChain = afterSigner;
						if (addToChain)
						{
							this.chainCertificates.Add(embedded);
						}
						bool isSigner = embedded.Hi().Equals(signerCertificate.Hi());
						if (isSigner)
						{
							afterSigner = true;
						}
					}
					// Chain validation passes the collected certificates, each converted through
					// Y() and ByteUtility.vT, to CertificateFactory.L. A warning goes to the
					// listener under code 280, and any status other than TlsUtilities.NoErrorCode
					// throws with the first error text.
					bool checkChain = this.validateChain;
					if (checkChain)
					{
						string[] warnings = new string[1];
						string[] chainErrors = new string[1];
						PathSegmentList chain = new PathSegmentList();
						for (int chainIndex = 0; chainIndex < this.chainCertificates.Y(); chainIndex++)
						{
							chain.Add(ByteUtility.vT(((Certificate)this.chainCertificates.s(chainIndex)).Y()));
						}
						uint chainStatus = CertificateFactory.L(signerCertificate, chain, "", "", 0, (string)null, (string)null, warnings, chainErrors);
						bool hasWarning = listener != null && !ByteUtility.vp(warnings[0]);
						if (hasWarning)
						{
							listener.Sy(280, warnings[0]);
						}
						bool chainFailed = chainStatus != TlsUtilities.NoErrorCode;
						if (chainFailed)
						{
							throw new CngException(280, chainErrors[0]);
						}
					}
					// The signer certificate is parsed again from its encoded bytes to reach the
					// subject public key and its algorithm.
					CertificateRecord certificateRecord = new CertificateRecord();
					certificateRecord.r(signerCertificate.c());
					Asn1Value publicKey = certificateRecord.W.buw.o;
					// Chooses the precomputed digest for the signer's algorithm; names are
					// compared without hyphens, while the result records hyphenated forms such as
					// sha-256. Any name other than the six handled here throws Unsupported hash
					// algorithm.
					string hashName = HashOidMapper.TryGetHashName(digestAlgorithm.R.O);
					bool isMd5 = hashName.Equals("md5");
					if (isMd5)
					{
						verification.DigestAlgorithm = "md5";
						verification.Digest = md5Hash;
					}
					else
					{
						bool isSha1 = hashName.Equals("sha1");
						if (isSha1)
						{
							verification.DigestAlgorithm = "sha1";
							verification.Digest = sha1Hash;
						}
						else
						{
							bool isSha256 = hashName.Equals("sha256");
							if (isSha256)
							{
								verification.DigestAlgorithm = "sha-256";
								verification.Digest = sha256Hash;
							}
							else
							{
								bool isSha384 = hashName.Equals("sha384");
								if (isSha384)
								{
									verification.DigestAlgorithm = "sha-384";
									verification.Digest = sha384Hash;
								}
								else
								{
									bool isSha512 = hashName.Equals("sha512");
									if (isSha512)
									{
										verification.DigestAlgorithm = "sha-512";
										verification.Digest = sha512Hash;
									}
									else
									{
										bool unsupported = !hashName.Equals("sha224");
										if (unsupported)
										{
											throw new CryptoProcessingException(ErrorCodes.ErrorStreamRead, "Unsupported hash algorithm: " + digestAlgorithm.R.O);
										}
										verification.DigestAlgorithm = "sha-224";
										verification.Digest = sha224Hash;
									}
								}
							}
						}
					}
					// computedHash is what the messageDigest attribute must equal, and what is
					// signed directly when there are no signed attributes.
					byte[] computedHash = ByteUtility.T(verification.Digest);
					Log(this.logger, 2, "VERIFY", "Computed hash: " + ByteUtility.vv(computedHash));
					byte[] signedBytes = null;
					// Without signed attributes the signature covers the content digest itself;
					// with them it covers the digest of the attributes' encoding.
					bool noSignedAttributes = !signerInfo.F.v;
					if (noSignedAttributes)
					{
						signedBytes = computedHash;
					}
					else
					{
						byte[] attributeBytes = signerInfo.F.Q();
						// The leading tag byte is overwritten with 49 (0x31, the DER SET tag)
						// because CMS computes the signature over the signed attributes encoded as
						// a SET OF, not with the implicit tag they carry inside SignerInfo.
						attributeBytes[0] = 49;
						signedBytes = SignedMessageVerifier.ComputeAttributeDigest(attributeBytes, digestAlgorithm.R.O);
						bool digestFound = false;
						// Each signed attribute is handled by type: messageDigest must hold
						// exactly one value equal to computedHash, capabilities and signing time
						// fill the result, and other types are ignored.
						for (int attributeIndex = 0; attributeIndex < signerInfo.F.f(); attributeIndex++)
						{
							bool isMessageDigest = ((Attribute2)(object)signerInfo.F.Q(attributeIndex)).AttributeTypeId.O.Equals("1.2.840.113549.1.9.4");
							if (isMessageDigest)
							{
								AttributeValueSet digestValues = ((Attribute2)(object)signerInfo.F.Q(attributeIndex)).AttributeValues;
								bool digestCountInvalid = digestValues.f() != 1;
								if (digestCountInvalid)
								{
									throw new CryptoProcessingException(ErrorCodes.ErrorStreamRead, "Could not find Message Digest in authenticatedAttributes.");
								}
								Asn1Value digestValue = digestValues.Q(0);
								DigestAttribute digest = new DigestAttribute();
								digest.r(digestValue.Q());
								bool digestDiffers = !SignedMessageVerifier.ArraysEqual(digest.m, computedHash);
								if (digestDiffers)
								{
									throw new CryptoProcessingException(ErrorCodes.ErrorStreamRead, "Message digest mismatch in signature.");
								}
								digestFound = true;
							}
							else
							{
								bool isCapabilities = ((Attribute2)(object)signerInfo.F.Q(attributeIndex)).AttributeTypeId.O.Equals("1.2.840.113549.1.9.15");
								if (isCapabilities)
								{
									AttributeValueSet capabilityValues = ((Attribute2)(object)signerInfo.F.Q(attributeIndex)).AttributeValues;
									bool hasCapabilities = capabilityValues.f() >= 1;
									if (hasCapabilities)
									{
										Asn1Value capabilityValue = capabilityValues.Q(0);
										verification.Capabilities = SignedMessageVerifier.ParseCapabilities(capabilityValue.m);
									}
								}
								else
								{
									bool isSigningTime = ((Attribute2)(object)signerInfo.F.Q(attributeIndex)).AttributeTypeId.O.Equals("1.2.840.113549.1.9.5");
									if (isSigningTime)
									{
										AttributeValueSet timeValues = ((Attribute2)(object)signerInfo.F.Q(attributeIndex)).AttributeValues;
										bool hasTime = timeValues.f() >= 1;
										if (hasTime)
										{
											Asn1Value timeValue = timeValues.Q(0);
											SigningTimeReader timeReader = new SigningTimeReader();
											timeReader.r(timeValue.Q());
											// An unreadable signing time is reported to the
											// listener and the log but does not fail verification;
											// SigningTime then keeps its empty default.
											try
											{
												verification.SigningTime = timeReader.f();
											}
											catch (CngException timeException)
											{
												bool notifyListener = listener != null;
												if (notifyListener)
												{
													listener.Sy(ErrorCodes.ErrorDecryptFailed, timeException.Q());
												}
												Log(this.logger, 1, "VERIFY", timeException.Q());
											}
										}
									}
								}
							}
						}
						// Signed attributes without a messageDigest are rejected, since nothing
						// else in them ties the signature to the content.
						bool digestMissing = !digestFound;
						if (digestMissing)
						{
							throw new CryptoProcessingException(ErrorCodes.ErrorStreamRead, "Unable to find message digest in signature.");
						}
					}
					object keyData = null;
					// The key type follows the certificate's public key algorithm: the EC public
					// key identifier builds EccKeyData from the curve parameters and key bytes,
					// and any other algorithm is read as an RSA key with modulus and exponent.
					bool isEcdsa = certificateRecord.W.buw.a.R.O.Equals(CngEccKey.EcPublicKeyOid);
					if (isEcdsa)
					{
						EccKeyData eccKey = new EccKeyData();
						eccKey.i(((EcPublicKeyParams)(object)certificateRecord.W.buw.a.D).O);
						eccKey.w(publicKey.m);
						keyData = eccKey;
					}
					else
					{
						keyData = new System.Security.Cryptography.RSAParameters
						{
							Exponent = ((RsaPublicKeyRecord)(object)publicKey).I.m,
							Modulus = ((RsaPublicKeyRecord)(object)publicKey).g.m
						};
					}
					// The check runs with the final flag true and, if that fails, once more with
					// it false; success in either run is accepted.
					bool valid = AlgorithmFactory.c(keyData, signature, signedBytes, hashName, isPss, hashName, saltLength, true);
					bool retry = !valid;
					if (retry)
					{
						valid = AlgorithmFactory.c(keyData, signature, signedBytes, hashName, isPss, hashName, saltLength, false);
					}
					bool invalid = !valid;
					if (invalid)
					{
						throw new CryptoProcessingException(ErrorCodes.ErrorStreamRead, "Signature is not valid!");
					}
					verification.SignerCertificate = signerCertificate;
					Log(this.logger, 2, "VERIFY", "Matched SignerInfo index: " + signerIndex);
					return verification;
				}
			}
			catch (Exception ex)
			{
				// Same wrapping as VerifyDetached: a CngException keeps its f() and Q() values,
				// anything else is reported as ErrorStreamRead.
				bool isCngException = ex is CngException;
				if (isCngException)
				{
					CngException cngException = (CngException)ex;
					throw new CryptoProcessingException(cngException, cngException.f(), cngException.Q());
				}
				throw new CryptoProcessingException(ex, ErrorCodes.ErrorStreamRead, CngException.v(ex));
			}
		}

		/// <summary>
		/// Collects the encoded certificates carried in SignedData: a plain certificate is used as
		/// is, an extended certificate contributes its inner certificate, and an empty choice is
		/// reported to the listener and skipped.
		/// </summary>
		private PathSegmentList ExtractCertificates(SignedDataContent signedData)
		{
			PathSegmentList certificates = new PathSegmentList();
			for (int index = 0; index < signedData.r.f(); index++)
			{
				CertificateChoice choice = (CertificateChoice)(object)signedData.r.Q(index);
				bool isCertificate = choice.a != null;
				if (isCertificate)
				{
					certificates.Add(new Certificate(choice.a.Q()));
				}
				else
				{
					bool isExtended = choice.V != null;
					if (isExtended)
					{
						certificates.Add(new Certificate(choice.V.W.W.Q()));
					}
					else
					{
						bool hasListener = this.listener != null;
						if (hasListener)
						{
							this.listener.Sy(ErrorCodes.ErrorStreamRead, "Signed content contained an empty certificate.");
						}
					}
				}
			}
			return certificates;
		}

		/// <summary>
		/// Returns the first certificate in the list that matches the signer, or null for a null or
		/// empty list. A candidate matches by normalised issuer plus serial number, or by a
		/// non-empty key identifier equal to candidate.T(). With allowStoreLookup and no match, the
		/// first certificate whose HL() is "*" is queried via m(issuer, serialNumber); a failure
		/// there sets errors[0] and returns null, the only place this method records an error.
		/// </summary>
		private Certificate FindCertificate(string issuer, string serialNumber, byte[] keyIdentifier, PathSegmentList certificates, bool allowStoreLookup, IVerificationLogger log, CngException[] errors)
		{
			bool noCertificates = certificates == null || certificates.Y() == 0;
			Certificate result;
			if (noCertificates)
			{
				result = null;
			}
			else
			{
				Certificate match = null;
				// Issuer goes through CertificateFactory.Ky once here, the same call applied to
				// each candidate's Ha(), so both sides are compared in one form.
				issuer = CertificateFactory.Ky(issuer);
				for (int index = 0; index < certificates.Y(); index++)
				{
					Certificate candidate = (Certificate)certificates.s(index);
					bool logEnabled = log != null && log.W() >= 2 && log.O();
					if (logEnabled)
					{
						ByteBuffer message = new ByteBuffer();
						message.k("SignerCert issuer: %s, serialNumber: %s\r\n", new object[]
						{
							CertificateFactory.Ky(candidate.Ha()),
							candidate.Hi()
						});
						message.i("SignerInfo issuer: %s, serialNumber: %s", new object[]
						{
							CertificateFactory.Ky(issuer),
							serialNumber
						});
						Log(log, 2, "VERIFY", message.s());
					}
					string candidateSerial = candidate.Hi();
					// Odd-length serial text gets a leading zero so its length is even before
					// ByteUtility.ve converts it; for example ABC becomes 0ABC.
					candidateSerial = ((candidateSerial.Length % 2 == 1) ? ("0" + candidateSerial) : candidateSerial);
					bool hasCandidate = candidate != null;
					if (hasCandidate)
					{
						bool issuerAndSerialMatch = CertificateFactory.Ky(candidate.Ha()).Equals(issuer) && CertificateFactory.Og(ByteUtility.ve(serialNumber), ByteUtility.ve(candidateSerial));
						bool hasKeyIdentifier = keyIdentifier != null && keyIdentifier.Length != 0;
						bool keyIdentifierMatch = hasKeyIdentifier && SignedMessageVerifier.ArraysEqual(candidate.T(), keyIdentifier);
						bool isMatch = issuerAndSerialMatch || keyIdentifierMatch;
						if (isMatch)
						{
							match = candidate;
							break;
						}
					}
				}
				bool lookupInStore = allowStoreLookup && match == null;
				if (lookupInStore)
				{
					for (int storeIndex = 0; storeIndex < certificates.Y(); storeIndex++)
					{
						Certificate storeCertificate = (Certificate)certificates.s(storeIndex);
						bool isWildcard = storeCertificate != null && storeCertificate.HL().Equals("*");
						if (isWildcard)
						{
							try
							{
								storeCertificate.m(issuer, serialNumber);
							}
							catch (Exception)
							{
								errors[0] = new CryptoProcessingException(ErrorCodes.ErrorTimestampFailed, "The certificate was not found in the specified store. The expected certificate's serial number is: " + serialNumber + ".");
								result = null;
								return result;
							}
							match = storeCertificate;
							break;
						}
					}
				}
				result = match;
			}
			return result;
		}

		/// <summary>
		/// Turns the capabilities attribute value into a comma-separated list of names without
		/// spaces. It peels one encoded element at a time off the front of data, sized by Ju() plus
		/// v(), and stops at an element whose G() lacks bit 16 or whose size runs past the
		/// remaining bytes. Each element's identifier is named through CertificateFactory.KX, and
		/// repeats keep their first position; for example names X, Y, X give "X,Y".
		/// </summary>
		private static string ParseCapabilities(byte[] data)
		{
			PathSegmentList names = new PathSegmentList();
			while (data.Length != 0)
			{
				AsnEncoder encoder = new AsnEncoder(data);
				encoder.Jn();
				bool stop = (encoder.G() & 16) != 16 || encoder.Ju() + encoder.v() > data.Length;
				if (stop)
				{
					break;
				}
				byte[] element = new byte[encoder.Ju() + encoder.v()];
				byte[] remaining = new byte[data.Length - element.Length];
				ArrayHelper.b(data, 0, element, 0, element.Length);
				ArrayHelper.b(data, element.Length, remaining, 0, remaining.Length);
				data = remaining;
				encoder = new AsnEncoder(element);
				encoder.u();
				string name = CertificateFactory.KX(encoder.JG());
				bool alreadyListed = false;
				for (int index = 0; index < names.Y(); index++)
				{
					bool sameName = names.s(index).Equals(name);
					if (sameName)
					{
						alreadyListed = true;
						break;
					}
				}
				bool isNew = !alreadyListed;
				if (isNew)
				{
					names.Add(name);
				}
			}
			string result = "";
			for (int nameIndex = 0; nameIndex < names.Y(); nameIndex++)
			{
				bool isFirst = nameIndex == 0;
				if (isFirst)
				{
					result += (string)names.s(nameIndex);
				}
				else
				{
					result = result + "," + names.s(nameIndex);
				}
			}
			return result;
		}

		/// <summary>
		/// Streams encapsulated content into the digests and dataSink. Chunks are staged in buffer
		/// until the total would reach 65536; then buffered and new bytes are joined, hashed,
		/// written and the count reset. For example, 60000 buffered plus 6000 incoming flushes
		/// 66000 bytes. Because the copy branch runs only when the total stays below the buffer
		/// size, a large chunk goes straight through the flush path and never overruns buffer.
		/// </summary>
		public void ProcessContent(byte[] data, int offset, int count)
		{
			bool bufferFull = this.bufferedLength + count >= this.buffer.Length;
			if (bufferFull)
			{
				byte[] content = new byte[this.bufferedLength + count];
				ArrayHelper.b(this.buffer, 0, content, 0, this.bufferedLength);
				ArrayHelper.b(data, offset, content, this.bufferedLength, count);
				this.UpdateDigests(content, 0, content.Length);
				bool traceEnabled = this.logger != null && this.logger.W() >= 3;
				if (traceEnabled)
				{
					Log(this.logger, 3, "VERIFY", "Encapsulated content : " + ByteUtility.vv(content));
				}
				this.dataSink.v(content, 0, content.Length, false);
				this.bufferedLength = 0;
			}
			else
			{
				ArrayHelper.b(data, offset, this.buffer, this.bufferedLength, count);
				this.bufferedLength += count;
			}
		}

		/// <summary>
		/// Fills micalg and boundary from the Content-Type headers that HeaderLineParser.m finds in
		/// headers. Only text after the first ';' is read, and only when that ';' is not the first
		/// character. Each value is taken from the first header that supplies it, and scanning
		/// stops once both are non-empty, so a later Content-Type header never overrides an earlier
		/// one.
		/// </summary>
		private void ParseContentType(string headers, string[] micalg, string[] boundary)
		{
			micalg[0] = (boundary[0] = "");
			PathSegmentList entries = new PathSegmentList();
			HeaderLineParser.m(entries, headers);
			for (int index = 0; index < entries.Y(); index++)
			{
				HeaderEntry entry = (HeaderEntry)entries.k(index);
				bool isContentType = entry.n("Content-Type");
				if (isContentType)
				{
					bool missingValue = micalg[0].Length <= 0 || boundary[0].Length <= 0;
					if (missingValue)
					{
						string value = entry.s();
						int separator = value.IndexOf(';');
						bool hasParameters = separator > 0;
						if (hasParameters)
						{
							PathSegmentList parameterList = MimeHeaderParser.n(ByteUtility.Qs(value, separator + 1).Trim());
							bool needMicalg = micalg[0].Length <= 0;
							if (needMicalg)
							{
								micalg[0] = MimeHeaderParser.T(parameterList, "micalg");
							}
							bool needBoundary = boundary[0].Length <= 0;
							if (needBoundary)
							{
								boundary[0] = MimeHeaderParser.T(parameterList, "boundary");
							}
						}
					}
					bool complete = micalg[0].Length > 0 && boundary[0].Length > 0;
					if (complete)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Null-aware byte comparison: two nulls are equal, one null is not, otherwise the lengths
		/// and then each byte must match, returning at the first difference. For example {1,2}
		/// against {1,3} returns false at index 1.
		/// </summary>
		public static bool ArraysEqual(byte[] first, byte[] second)
		{
			bool bothNull = first == null && second == null;
			bool result;
			if (bothNull)
			{
				result = true;
			}
			else
			{
				bool oneNull = first == null || second == null;
				if (oneNull)
				{
					result = false;
				}
				else
				{
					bool lengthDiffers = first.Length != second.Length;
					if (lengthDiffers)
					{
						result = false;
					}
					else
					{
						for (int index = 0; index < first.Length; index++)
						{
							bool byteDiffers = first[index] != second[index];
							if (byteDiffers)
							{
								return false;
							}
						}
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Hashes data with the algorithm that HashOidMapper names for the OID, turning
		/// AlgorithmException into CngException so VerifySigner's catch rewraps it.
		/// </summary>
		private static byte[] ComputeAttributeDigest(byte[] data, string algorithmOid)
		{
			byte[] result;
			try
			{
				result = HashHelper.ComputeHash(HashOidMapper.GetHashName(algorithmOid), data);
			}
			catch (AlgorithmException algorithmException)
			{
				throw new CngException(algorithmException);
			}
			return result;
		}

		/// <summary>
		/// Feeds the same block to every non-null digest through TransformBlock, so each keeps a
		/// running hash across ProcessContent calls; any failure becomes a CngException with
		/// ErrorKeyGeneration.
		/// </summary>
		private void UpdateDigests(byte[] data, int offset, int count)
		{
			try
			{
				if (this.md5Digest != null)
				{
					this.md5Digest.TransformBlock(data, offset, count, data, 0);
				}
				if (this.sha1Digest != null)
				{
					this.sha1Digest.TransformBlock(data, offset, count, data, 0);
				}
				if (this.sha256Digest != null)
				{
					this.sha256Digest.TransformBlock(data, offset, count, data, 0);
				}
				if (this.sha384Digest != null)
				{
					this.sha384Digest.TransformBlock(data, offset, count, data, 0);
				}
				if (this.sha512Digest != null)
				{
					this.sha512Digest.TransformBlock(data, offset, count, data, 0);
				}
				if (this.sha224Digest != null)
				{
					this.sha224Digest.TransformBlock(data, offset, count, data, 0);
				}
			}
			catch (Exception)
			{
				throw new CngException(ErrorCodes.ErrorKeyGeneration, "Unable to calculate message digest.");
			}
		}

		private static void Log(IVerificationLogger log, int level, string category, string message)
		{
			// Messages are written only when log is non-null, log.W() is at least level and
			// log.O() is true.
			bool disabled = log == null || log.W() < level || !log.O();
			if (!disabled)
			{
				log.a(level, message, category);
			}
		}
	}
}
