/*
 * Holds the settings of a MIME signing and encryption processor, maps algorithm names to OIDs,
 * defines numeric error codes, and decrypts a password-protected AES stream. MimeSecurityProcessor
 * is configured through HandleProperty or its setters. SetEncryptionAlgorithm and
 * SetDigestAlgorithm turn names into OIDs through AlgorithmOidMap. VerifySignature either records
 * its result in the processor's fields or throws CryptoProcessingException with a status from
 * ErrorCodes. AesDecryptStream reads a salt and a two-byte verifier, has AesKeyDerivation produce
 * keys for the chosen AesStrength, checks an HMAC over the ciphertext and decrypts it with the
 * counter keystream of AesCtrKeystream. ErrorCodes is static, so switching its numbering affects
 * every later throw in the process.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace SqlFunctions {
	/// <summary>
	/// Keeps per-message signing, encryption and verification settings and the results of the last
	/// verification. The constructor calls Reset, so its defaults apply before any property is set:
	/// 3DES, SHA256, and RequireValidation and Persist set to true.
	/// </summary>
	internal sealed class MimeSecurityProcessor: ChannelBase {
		protected internal int     State;
		/// <summary>
		/// Key length in bits, derived by SetEncryptionAlgorithm from the algorithm name. It is 0
		/// when the name gives no length and the OID is neither the RC2 nor the AES-128 one.
		/// </summary>
		protected internal int     KeyBits;
		/// <summary>
		/// ApplyBase64Encoding and NoBase64Encoding are kept as opposites only by the
		/// ApplyB64Encoding property; assigning either field directly does not update the other.
		/// </summary>
		protected internal bool    ApplyBase64Encoding = true;
		protected internal bool    NoBase64Encoding;
		protected internal bool    GenerateSignatureTimestamp = true;
		protected internal bool    Persist;
		protected internal bool    RequireValidation;
		protected internal bool    EnableDigest;
		protected internal bool    IncludeInternalHeaders = true;
		protected internal bool    IncludeHeaders;
		protected internal bool    ParseInternalHeaders = true;
		protected internal bool    UseOaep;
		protected internal bool    UsePss;
		protected internal bool    RequireOaep;
		protected internal bool    RequirePss;
		protected internal bool    UseRandomFilling = true;
		private bool    useAlgorithmOids;
		protected internal bool WrapDigestInfo = true;
		private bool    allowNonStandardEncoding = true;
		private bool    verifyCertChain;
		private string  oaepHashAlgorithm = "sha256";
		private string  mgf1HashAlgorithm = "";
		private string  oaepParams = "";
		private bool    normalizeMic;
		protected internal MimeParser SignerEngine;

		/// <summary>
		/// Collects the headers given to AddContentHeader. IsSignedContent and IsEncryptedContent
		/// search its serialized text, and Reset empties it.
		/// </summary>
		protected internal PathSegmentList  ContentHeaders = new PathSegmentList();
		protected internal PathSegmentList  InternalHeaders = new PathSegmentList();
		protected internal string InputContentType = "";
		protected internal string InputContentTransferEncoding = "";
		private bool    processTransferEncoding = true;

		protected internal PathSegmentList  CertificateList = new PathSegmentList();
		/// <summary>
		/// Receives the chain certificates reported by each VerifySignature call; Reset does not
		/// clear it.
		/// </summary>
		protected internal PathSegmentList  VerificationLog = new PathSegmentList();
		private int  signerInfoType;
		protected internal Certificate VerifiedSignature;

		protected internal string Description = "";
		protected internal string Subject = "";
		protected internal string ContentType = "";
		protected internal string EncryptionOid = "";
		protected internal string DigestOid = "";
		protected internal string DefaultContentHeader = "";
		protected internal string CspName = "";
		protected internal string RecipientCert = "";
		protected internal string RecipientCertFile = "";
		protected internal string SmimeCapabilities = "";
		protected internal string SignatureScheme = "";
		protected internal string EncryptionPaddingScheme = "";
		/// <summary>
		/// After a successful VerifySignature this holds the digest value reported by the
		/// verification result.
		/// </summary>
		protected internal byte[]   RawSignature   = ChannelBase.N;
		private byte[]   computedDigest   = ChannelBase.N;
		private string  contentId;
		private byte[]   receivedDigest;
		private string  contentLocation;

		/// <summary>
		/// Offered to the verifier ahead of any previously verified signer certificate; see
		/// GetCertificates.
		/// </summary>
		protected internal PathSegmentList ExtraCertificates = new PathSegmentList();
		private bool    closeOutputStream;
		private bool    closeInputStream;
		private int    recipientInfoType;

		//Distinguished name encode tables 
		protected internal Hashtable OidNames = new Hashtable();
		/// <summary>
		/// Set only when the owner passed to the constructor implements IVerificationListener;
		/// otherwise ReportStatus discards every status.
		/// </summary>
		private IVerificationListener listener = null;
		public MimeSecurityProcessor(object owner, object context): base(context) {
			
			if (owner is IVerificationListener) {
                listener = (IVerificationListener) owner;
            }
            // SignerEngine is created before Reset runs, and the OID table is filled after it, so
            // Reset does not touch either.
            SignerEngine = new MimeParser(null,context);
			Reset();
			ArrayUtility.H(OidNames,          "1.2.840.113549.1.9.1", "E");
			ArrayUtility.H(OidNames,          "2.5.4.3",              "CN");
			ArrayUtility.H(OidNames,          "2.5.4.6",              "C");
			ArrayUtility.H(OidNames,          "2.5.4.7",              "L");
			ArrayUtility.H(OidNames,          "2.5.4.8",              "S");
			ArrayUtility.H(OidNames,          "2.5.4.9",              "STREET");
			ArrayUtility.H(OidNames,          "2.5.4.10",             "O");
			ArrayUtility.H(OidNames,          "2.5.4.11",             "OU");
			ArrayUtility.H(OidNames,          "2.5.4.12",             "T");
			ArrayUtility.H(OidNames,          "2.5.4.17",             "PostalCode");
		}

		/// <summary>
		/// Each branch matches one property name with propSet_ni.e. When propSet_ni.f() is true,
		/// the current value is returned as text. Otherwise a new value is stored and an empty
		/// string returned: b() supplies flags, a() or u() supplies text, and z() supplies numbers.
		/// Names not matched here reach base.HandleProperty, and so do branches that only handle
		/// the f() case when f() is false.
		/// </summary>
		protected internal override string HandleProperty(ConfigItem propSet_ni) {
            if (propSet_ni.e("GenerateSignatureTimestamp")){
                // The timestamp flag can be changed only when base.k() is true. The error text
                // ties the false case to the Crypto API, the same state in which the UseCryptoAPI
                // property reads true.
                if (!base.k()) {
                    throw new CngException(ErrorCodes.ErrorUnknownAlgorithm,"Generating timestamps is not configurable when using the Crypto API.");
                } else if (!propSet_ni.f()) {
                    GenerateSignatureTimestamp = propSet_ni.b();
                    return "";
                } else{
                    return GenerateSignatureTimestamp.ToString () ?? "";
                }
            } else if (propSet_ni.e("IncludeHeaders")){
                if (!propSet_ni.f()) {
                    IncludeHeaders = propSet_ni.b();
                    return "";
                } else{
                    return IncludeHeaders.ToString () ?? "";
                }
            } else if (propSet_ni.e("UseRandomFilling")) {
                if(!propSet_ni.f()){
                    UseRandomFilling = propSet_ni.b();
                    return "";
                } else{
                    return UseRandomFilling.ToString () ?? "";
                }
            } else if (propSet_ni.e("RecipientCert")) {
                if (!propSet_ni.f()) {
                    RecipientCert = propSet_ni.a();
                    return "";
                } else{
                    return RecipientCert;
                }
            } else if (propSet_ni.e("RecipientCertFile")) {
                if (!propSet_ni.f()) {
                    RecipientCertFile = propSet_ni.a();
                    return "";
                } else{
                    return RecipientCertFile;
                }
            } else if (propSet_ni.e("ApplyB64Encoding")) {
                if (!propSet_ni.f()) {
                    ApplyBase64Encoding =       propSet_ni.b();
                    // Keeps the negated field in step so code reading either flag sees the same
                    // setting.
                    NoBase64Encoding = !ApplyBase64Encoding;
                    return "";
                } else{
                    return ApplyBase64Encoding.ToString () ?? "";
                }
            } else if (propSet_ni.e("ParseInternalHeaders")) {
                if (!propSet_ni.f()) {
                    ParseInternalHeaders= propSet_ni.b();
                    return "";
                } else{
                    return ParseInternalHeaders.ToString () ?? "";
                }
            } else if (propSet_ni.e("IncludeInternalHeaders")) {
                if (!propSet_ni.f()) {
                    IncludeInternalHeaders = propSet_ni.b();
                    return "";
                } else{
                    return IncludeInternalHeaders.ToString () ?? "";
                }
            } else if (propSet_ni.e("InputMessageSigned")) {
                if (propSet_ni.f()) {
                    return  IsSignedContent().ToString () ?? "";
                }
            } else if (propSet_ni.e("InputMessageEncrypted")) {
                if (propSet_ni.f()) {
                    return  IsEncryptedContent().ToString () ?? "";
                }
            } else if (propSet_ni.e("useOAEP")) {
                if (!propSet_ni.f()) {
                    UseOaep =       propSet_ni.b();
                    return "";
                } else{
                    return UseOaep.ToString () ?? "";
                }
            } else if (propSet_ni.e("OAEPRSAHashAlgorithm")) {
                if (propSet_ni.f()) {
                    return GetOaepHashAlgorithm() ?? "";
                } else {
                    SetOaepHashAlgorithm(propSet_ni.a());
                }
            } else if (propSet_ni.e("OAEPMGF1HashAlgorithm")) {
                if (propSet_ni.f()) {
                    return GetMgf1HashAlgorithm() ?? "";
                } else {
                    SetMgf1HashAlgorithm(propSet_ni.a());
                }
            } else if (propSet_ni.e("OAEPParams")) {
                if (propSet_ni.f()) {
                    return GetOaepParams() ?? "";
                } else {
                    SetOaepParams(propSet_ni.a());
                }
            } else if (propSet_ni.e("NormalizeMIC")) {
                if (propSet_ni.f()) {
                    return normalizeMic.ToString () ?? "";
                } else {
                    normalizeMic = propSet_ni.b();
                    return "";
                }
            } else if (propSet_ni.e("UsePSS")) {
                if (!propSet_ni.f()) {
                    UsePss =     propSet_ni.b();
                    return "";
                } else{
                    return UsePss.ToString () ?? "";
                }
            } else if (propSet_ni.e("RequireOAEP")) {
                if (!propSet_ni.f()) {
                    RequireOaep =     propSet_ni.b();
                    return "";
                } else{
                    return RequireOaep.ToString () ?? "";
                }
            } else if (propSet_ni.e("RequirePSS")) {
                if (!propSet_ni.f()) {
                    RequirePss =     propSet_ni.b();
                    return "";
                } else{
                    return RequirePss.ToString () ?? "";
                }
            } else if (propSet_ni.e("WrapDigestInfo")){
                if (propSet_ni.f()) {
                    return GetWrapDigestInfo().ToString () ?? "";
                } else {
                    SetWrapDigestInfo(propSet_ni.b());
                    return "";
                }
            } else if (propSet_ni.e("CloseInputStreamAfterProcess")) {
                if (propSet_ni.f()) {
                    return closeInputStream.ToString () ?? "";
                } else {
                    closeInputStream = propSet_ni.b();
                    return "";
                }
            } else if (propSet_ni.e("CloseOutputStreamAfterProcess")) {
                if (propSet_ni.f()) {
                    return closeOutputStream.ToString () ?? "";
                } else {
                    closeOutputStream = propSet_ni.b();
                    return "";
                }
            } else if (propSet_ni.e("SMIMECapabilities")) {
                if (propSet_ni.f()) {
                    return SmimeCapabilities;
                } else {
                    SmimeCapabilities = propSet_ni.u();
                    return "";
                }
            } else if (propSet_ni.e("SignatureScheme")) {
                if (propSet_ni.f()) {
                    return SignatureScheme;
                }
            } else if (propSet_ni.e("EncryptionPaddingScheme")) {
                if (propSet_ni.f()) {
                    return EncryptionPaddingScheme;
                }
            } else if (propSet_ni.e("InputContentType")) {
                if (propSet_ni.f()) {
                    return InputContentType;
                } else {
                    InputContentType = propSet_ni.a();
                    return "";
                }
            } else if (propSet_ni.e("InputContentTransferEncoding")) {
                if (propSet_ni.f()) {
                    return InputContentTransferEncoding;
                } else {
                    InputContentTransferEncoding = propSet_ni.a();
                    return "";
                }
            } else if (propSet_ni.e("RecipientInfoType")) {
                if (propSet_ni.f()) {
                    return string.Concat(recipientInfoType);
                } else {
                    recipientInfoType = propSet_ni.z();
                    return "";
                }
            } else if (propSet_ni.e("SignerInfoType")) {
                if (propSet_ni.f()) {
                    return string.Concat(this.signerInfoType);
                } else {
                    this.signerInfoType = propSet_ni.z();
                    return "";
                }
            } else if (propSet_ni.e("UseAlgorithmOIDS")) {
                if (propSet_ni.f()) {
                    return this.useAlgorithmOids.ToString () ?? "";
                } else {
                    this.useAlgorithmOids = propSet_ni.b();
                    return "";
                }
            } else if (propSet_ni.e("VerifyCertChain")) {
                if (propSet_ni.f()) {
                    return verifyCertChain.ToString () ?? "";
                } else {
                    verifyCertChain = propSet_ni.b();
                    return "";
                }
            } else if (propSet_ni.e("VerifyMessageSignature")) {
                if (!propSet_ni.f()) {
                    // The value must split into exactly two comma-separated parts, the signature
                    // first and the signed data second. Each part goes through ByteUtility.f
                    // before VerifySignature, whose exceptions propagate to the caller.
                    string[] inParams = ByteUtility.v(propSet_ni.u(), ",", true);
                    if(inParams.Length != 2){
						throw new CngException(0,"Invalid input parameters.");
					} else{
                    	byte[] inSig  = ByteUtility.f(inParams[0]);
						byte[] inToBeSigned = ByteUtility.f(inParams[1]);
						VerifySignature(inSig,inToBeSigned);
                    	return "";
					}
                }
            } else if (propSet_ni.e("SignerCertsThumbprint")) {
                // Handled only when f() is false: the value is turned into bytes, and the
                // thumbprints of the certificates it carries are returned.
                if (!propSet_ni.f()) {
                    byte[] certs = ByteUtility.f(propSet_ni.u());
                    return GetSignerCertsThumbprint(certs);
                }
            } else if (propSet_ni.e("ProcessTransferEncodingForResult")) {
                if (propSet_ni.f()) {
                    return processTransferEncoding.ToString ();
                } else {
                    processTransferEncoding = propSet_ni.b();
                    return "";
                }
            } else if (propSet_ni.e("UseNewErrorCodes")) {
                if (propSet_ni.f()) {
                    // The flag is static in ErrorCodes, so changing it here renumbers the codes
                    // for every processor in the process.
                    return ErrorCodes.GetNewErrorCodes().ToString ();
                } else {
                    ErrorCodes.SetNewErrorCodes (propSet_ni.b());
                    return "";
                }
            } else if (propSet_ni.e("UseCryptoAPI")) {
                if (!propSet_ni.f()) {
                    // UseCryptoAPI and UseInternalSecurityAPI set the same base state through i
                    // with opposite values, and each reports base.k() accordingly. Setting one
                    // therefore changes what the other returns.
                    this.i(!propSet_ni.b());
                    return "";
                } else{
                    return (!base.k()).ToString () ?? "";
                }
            } else if (propSet_ni.e("CSP")) {
                // Reachable only when base.k() is false, that is when UseCryptoAPI reads true;
                // otherwise both reading and writing throw.
                if(base.k()){
                    throw new CngException(ErrorCodes.ErrorUnknownAlgorithm,"Getting the CSP is not available when not using the Crypto API.");
                } else{
                    if(!propSet_ni.f()){
                        this.SetCsp(propSet_ni.u());
                        return "";
                    }
                    return GetCsp();
                }
            } else if (propSet_ni.e("UseInternalSecurityAPI")) {
                if(!propSet_ni.f()){
                    this.i(propSet_ni.b());
                    return "";
                } else{
                    return base.k().ToString () ?? "";
                }
            } else if (propSet_ni.e("UseFIPSCompliantAPI")) {
                if(!propSet_ni.f()){
                    // Writes are left to the base class; reads return ChannelBase.e directly.
                    return base.HandleProperty(propSet_ni);
                }
                return ChannelBase.e.ToString () ?? "";
            } else{
                return base.HandleProperty(propSet_ni);
            }
            // Reached by the branches above that return nothing. Examples are writing
            // InputMessageSigned or SignatureScheme, and the three OAEP setter branches after
            // their setter runs.
            return base.HandleProperty(propSet_ni);
        }
		public Certificate GetSignature()
		{
			return VerifiedSignature;
		}
		public void SetPersist (bool value) {
			Persist = value;
		}
		public void SetWrapDigestInfo(bool value)  {
			WrapDigestInfo = value;
		}
		public bool GetWrapDigestInfo() {
			return WrapDigestInfo;
		}
		/// <summary>
		/// Sets both the content encryption OID and KeyBits. The name is uppercased and passed
		/// through ByteUtility.v, KeyBits is taken from a fixed name list, and the name is then
		/// mapped to an OID. For a normalized name of AES, KeyBits first becomes 0, the OID becomes
		/// 2.16.840.1.101.3.4.1.2, and the final check raises KeyBits to 128. For 3DES, KeyBits
		/// stays 0. A name not in AlgorithmOidMap is kept as given, so an OID can be passed
		/// directly.
		/// </summary>
		public void SetEncryptionAlgorithm(string value) {
			value=value.ToUpper(CultureInfo.InvariantCulture);
			EncryptionOid = ByteUtility.v(value);
			if (EncryptionOid.Equals("RC2CBC40")) {
                KeyBits = 40;
            } else if (EncryptionOid.Equals("RC2CBC64")) {
                KeyBits = 64;
			} else if (EncryptionOid.Equals("RC2CBC128")) {
                KeyBits = 128;
			} else if (EncryptionOid.Equals("AESCBC128")) {
                KeyBits = 128;
			} else if (EncryptionOid.Equals("AESCBC192")) {
                KeyBits = 192;
			} else if (EncryptionOid.Equals("AESCBC256")) {
                KeyBits = 256;
			} else {
                KeyBits = 0;
			}
			EncryptionOid = AlgorithmOidMap.LookupOid(EncryptionOid);
			// The RC2 and AES-128 OIDs default to 128 bits only when the name carried no length,
			// so RC2CBC40 keeps 40.
			if (EncryptionOid.Equals("1.2.840.113549.3.2")
					|| EncryptionOid.Equals("2.16.840.1.101.3.4.1.2")) {
                if (KeyBits == 0) {
                    KeyBits = 128;
                }
			}
		}
		public void SetRequireValidation (bool value) {
			RequireValidation = value;
		}
		public void SetEnableDigest (bool value) {
			EnableDigest = value;
		}
		public void SetIncludeHeaders (bool value) {
			IncludeHeaders = value;
		}
		public void SetAllowNonStandardEncoding(bool value)  {
			allowNonStandardEncoding = value;
		}
		public void AddContentHeader(string value) {
			HeaderLineParser.m(ContentHeaders, value);
		}
		/// <summary>
		/// Serializes headers one per line, each ending with CRLF. An entry whose m() is X and s()
		/// is Y gives "X: Y" plus CRLF; an empty m() gives only a space and Y. An empty list yields
		/// an empty string.
		/// </summary>
		public string HeadersToString(PathSegmentList headers) {
			string result = "";
            for (int index = 0; index < headers.Y(); index++) {
                if (((HeaderEntry) headers.k(index)).m().Length > 0) {
                    result = result + ((HeaderEntry) headers.k(index)).m() + ":";
                }

                result = result + " " + ((HeaderEntry) headers.k(index)).s() + "\r\n";
            }

            return result;
		}
		/// <summary>
		/// Lowercases the serialized ContentHeaders and looks for the substrings anywhere in them.
		/// A match inside any header value counts, not only one in Content-Type.
		/// </summary>
		public bool IsSignedContent() {
			string ct = HeadersToString(ContentHeaders).ToLower (CultureInfo.InvariantCulture);
			if (ct.IndexOf ("application/pkcs7-signature", StringComparison.Ordinal) != -1) {
				return true;
            }
            if (ct.IndexOf ("application/x-pkcs7-signature", StringComparison.Ordinal) != -1) {
				return true;
            }
            if (ct.IndexOf ("signed-data", StringComparison.Ordinal) != -1) {
				return true;
            }
            return false;
		}
		/// <summary>
		/// Uses the same substring test as IsSignedContent, here for the PKCS#7 MIME types and
		/// enveloped-data.
		/// </summary>
		public bool IsEncryptedContent(){
			string ct = HeadersToString(ContentHeaders).ToLower (CultureInfo.InvariantCulture);
			if (ct.IndexOf ("application/pkcs7-mime", StringComparison.Ordinal) != -1) {
				return true;
            }

            if (ct.IndexOf ("application/x-pkcs7-mime", StringComparison.Ordinal) != -1) {
				return true;
            }

            if (ct.ToLower (CultureInfo.InvariantCulture).IndexOf ("enveloped-data", StringComparison.Ordinal) != -1) {
				return true;
            }

            return false;
		}
		/// <summary>
		/// Stores the OID for a digest name. SHA-256 and SHA256 map to the same OID, and an unknown
		/// name is stored as its normalized text.
		/// </summary>
		public void SetDigestAlgorithm (string value) {
			value = value.ToUpper(CultureInfo.InvariantCulture);
			DigestOid = AlgorithmOidMap.LookupOid(ByteUtility.v(value));
		}
		protected internal string GetCsp(){
			return CspName;
		}
		protected internal void SetCsp(string value) {
			CspName = value;
		}
		public void SetUsePss(bool value) {
			UsePss =      value;
		}
		public void SetUseOaep (bool value) {
			UseOaep =      value;
		}
		public void SetOaepHashAlgorithm (string value) {
			oaepHashAlgorithm = value;
		}
		public string GetOaepHashAlgorithm () {
			return oaepHashAlgorithm;
		}
		public string GetMgf1HashAlgorithm () {
			return mgf1HashAlgorithm;
		}
		public void SetMgf1HashAlgorithm (string value) {
			mgf1HashAlgorithm = value;
		}
		public void SetOaepParams (string value) {
			oaepParams = value;
		}
		public string GetOaepParams(){
			return oaepParams;
		}
		/// <summary>
		/// Restores per-message state and the default algorithms, recomputing KeyBits and
		/// EncryptionOid through SetEncryptionAlgorithm. It clears ContentHeaders, InternalHeaders
		/// and CertificateList but not VerificationLog or ExtraCertificates. It also leaves the
		/// OAEP and PSS settings as they were.
		/// </summary>
		public void Reset() {
			State	   = 0;
			RequireValidation	   = true;
			Persist	   = true;
			receivedDigest= ChannelBase.N;
			computedDigest= ChannelBase.N;
			ContentHeaders.Clear();
			InternalHeaders.Clear();
			CertificateList.Clear();
			i(true);
			SetEncryptionAlgorithm("3DES");
			SetDigestAlgorithm("SHA256");
			DefaultContentHeader  = "Content-Type: text/plain\r\n";
			contentId  = "";
			contentLocation  = "";
			closeInputStream  = false;
			closeOutputStream    = false;
			UseRandomFilling  = true;
			InputContentType  = "";
			InputContentTransferEncoding  = "";
			VerifiedSignature  = null;
			allowNonStandardEncoding    = true;
			IncludeHeaders    = false;
		}
		/// <summary>
		/// Verifies a detached signature against signedData using the certificates from
		/// GetCertificates, honoring RequirePss. On success, the signer certificate, digest
		/// algorithm, digest, capabilities and signature scheme replace the earlier values, and
		/// DigestOid changes through SetDigestAlgorithm. Nothing is stored when VerifyDetached
		/// throws.
		/// </summary>
		public void VerifySignature(byte[] signature, byte[] signedData) {
            try {
				SignedMessageVerifier ph = new SignedMessageVerifier(null,null,GetCertificates(),"");
                ph.SetRequireRsaPss(RequirePss);
				VerificationResult sig   = ph.VerifyDetached(signature,signedData);
                VerificationLog.Y (ph.GetChainCertificates ());
                VerifiedSignature   = sig.SignerCertificate;
                SetDigestAlgorithm  (sig.DigestAlgorithm);
                RawSignature = sig.Digest;
                SmimeCapabilities   = sig.Capabilities;
                SignatureScheme = sig.SignatureAlgorithm;
            } catch (Exception e) {
                // Every failure becomes a CryptoProcessingException. A CngException keeps its
                // status only when that status equals ErrorTimestampFailed; all other statuses and
                // all other exception types are reported as ErrorStreamRead. Both codes are read
                // when the throw happens, so they follow the current UseNewErrorCodes numbering.
                if (e is CngException) {
                    var status = ((CngException) e).f();
                    if (status != ErrorCodes.ErrorTimestampFailed) {
                        status = ErrorCodes.ErrorStreamRead;
                    }

                    throw new CryptoProcessingException(e, status, "Unable to verify signature: " + CngException.v(e));
                }

                throw new CryptoProcessingException(e, ErrorCodes.ErrorStreamRead, "Unable to verify signature: " + CngException.v(e));
            }
        }
		/// <summary>
		/// Parses data as content info and casts its content to SignedDataContent, so input that
		/// does not carry signed data fails with an invalid cast. For each certificate choice, a
		/// Certificate is built from si.a or else from the nested si.V value; choices with neither
		/// are skipped. The Hc() values are joined with CRLF, added only once the builder already
		/// holds text, so two certificates give "first CRLF second" with no trailing break.
		/// </summary>
		public string GetSignerCertsThumbprint (byte[] data) {
			ContentInfoParser parser = new ContentInfoParser();
            parser.r (data);
            SignedDataContent sd = (SignedDataContent) parser.W.g;
            BlobWriter sb = new BlobWriter();
			for (int it = 0; it < sd.r.f(); it++) {
                CertificateChoice si = (CertificateChoice) sd.r.Q(it);
                Certificate  sc    = null;
                if (si.a != null) {
                    sc = new Certificate (si.a.Q());
                } else {
                    if (si.V != null) {
                        sc = new Certificate (si.V.W.W.Q());
                    }
                }

                if (sc != null) {
                    if (sb.b () > 0) {
                        sb.NJ ("\r\n");
                    }
                    sb.NJ (sc.Hc());
                }
            }

            return sb.e();
        }
		/// <summary>
		/// Builds a new list on each call: the ExtraCertificates entries when there are any,
		/// followed by the signer certificate of the last successful verification. A later
		/// verification is therefore offered that certificate too.
		/// </summary>
		private PathSegmentList GetCertificates(){
			PathSegmentList certs = new PathSegmentList();
            if (ExtraCertificates != null && ExtraCertificates.Y() > 0) {
                certs.Y (ExtraCertificates);
            }
            if (VerifiedSignature != null) {
                certs.Add (VerifiedSignature);
            }
			return certs;
		}
		public void SetContentId (string value) {
			contentId = value;
		}
		public void SetReceivedDigest (byte[] value) {
			receivedDigest = value;
		}
		public void SetContentLocation (string value) {
			contentLocation = value;
		}
		/// <summary>
		/// Forwards status reports to the listener when the owner supplied one; otherwise they are
		/// dropped.
		/// </summary>
		public override void ReportStatus(int id, string ph) {
            if (listener != null) {
                listener.Sy(id, ph);
            }
        }
	}

	/// <summary>
	/// Maps algorithm names to OID strings through a fixed table. Several aliases share one OID,
	/// such as RC2 and its CBC variants.
	/// </summary>
	internal sealed class AlgorithmOidMap
	{
		public string  Name  = "";
		public string  Oid  = "";
		public AlgorithmOidMap (string name, string oid) {
			Name = name;
			Oid = oid;
		}

		/// <summary>
		/// Returns the OID of the first entry whose name equals the input exactly, case included,
		/// which is why both setters uppercase first. Null and empty input, and names not in the
		/// table, come back unchanged. For example, SHA-256 gives 2.16.840.1.101.3.4.2.1, while
		/// sha-256 is returned as is.
		/// </summary>
		internal static string LookupOid(string name) {
			if (name == null || name.Length <= 0) {
				return name;
			}

			for (int index = 0; index < Table.Length; index++) {
				if (name.Equals(Table[index].Name)) {
					return Table[index].Oid;
				}
			}

			return name;
		}
        private static AlgorithmOidMap[] Table = new AlgorithmOidMap[] { new AlgorithmOidMap("RC2", "1.2.840.113549.3.2"), new AlgorithmOidMap("RC2CBC40", "1.2.840.113549.3.2"), new AlgorithmOidMap("RC2CBC64", "1.2.840.113549.3.2"), new AlgorithmOidMap("RC2CBC128", "1.2.840.113549.3.2"), new AlgorithmOidMap("SHA1", "1.3.14.3.2.26"), new AlgorithmOidMap("MD2", "1.2.840.113549.2.2"), new AlgorithmOidMap("MD5", "1.2.840.113549.2.5"), new AlgorithmOidMap("MD2RSA", "1.2.840.113549.1.1.2"), new AlgorithmOidMap("MD4RSA", "1.2.840.113549.1.1.3"), new AlgorithmOidMap("MD5RSA", "1.2.840.113549.1.1.4"), new AlgorithmOidMap("SHA1RSA", "1.2.840.113549.1.1.5"), new AlgorithmOidMap("RC2CBC", "1.2.840.113549.3.2"), new AlgorithmOidMap("RC4", "1.2.840.113549.3.4"), new AlgorithmOidMap("DES", "1.3.14.3.2.7"), new AlgorithmOidMap("3DES", "1.2.840.113549.3.7"), new AlgorithmOidMap("DESCBC", "1.3.14.3.2.7"), new AlgorithmOidMap("3DESCBC", "1.2.840.113549.3.7"), new AlgorithmOidMap("DES_EDE3_CBC", "1.2.840.113549.3.7"), new AlgorithmOidMap("AES", "2.16.840.1.101.3.4.1.2"), new AlgorithmOidMap("AESCBC128", "2.16.840.1.101.3.4.1.2"), new AlgorithmOidMap("AESCBC192", "2.16.840.1.101.3.4.1.22"), new AlgorithmOidMap("AESCBC256", "2.16.840.1.101.3.4.1.42"), new AlgorithmOidMap("SHA256", "2.16.840.1.101.3.4.2.1"), new AlgorithmOidMap("SHA-256", "2.16.840.1.101.3.4.2.1"), new AlgorithmOidMap("SHA384", "2.16.840.1.101.3.4.2.2"), new AlgorithmOidMap("SHA-384", "2.16.840.1.101.3.4.2.2"), new AlgorithmOidMap("SHA512", "2.16.840.1.101.3.4.2.3"), new AlgorithmOidMap("SHA-512", "2.16.840.1.101.3.4.2.3"), new AlgorithmOidMap("SHA224", "2.16.840.1.101.3.4.2.4"), new AlgorithmOidMap("SHA-224", "2.16.840.1.101.3.4.2.4") };
	}

	/// <summary>
	/// Thrown by VerifySignature to wrap any failure with a status from ErrorCodes and a message
	/// prefixed by the operation.
	/// </summary>
	internal sealed class CryptoProcessingException: CngException
	{
		internal CryptoProcessingException(int status, string s): base(status, s) { }
		internal CryptoProcessingException(Exception e, int status, string overrideMessage): base(e, status, overrideMessage) { }
	}

	/// <summary>
	/// Holds process-wide status numbers as static mutable fields. Read them at throw time rather
	/// than copying them, because SetNewErrorCodes shifts every one.
	/// </summary>
	internal sealed class ErrorCodes
	{
		public static int ErrorInvalidMessage = 143;
		public static int ErrorMissingKey = 191;
		public static int ErrorDecryptFailed = 192;
		public static int ErrorSignatureFailed = 193;
		public static int ErrorCertificateInvalid = 194;
		public static int ErrorPasswordMismatch = 195;
		public static int ErrorStreamRead = 196;
		public static int ErrorOaepFailed = 197;
		public static int ErrorPssFailed = 198;
		public static int ErrorCspUnavailable = 199;
		public static int ErrorTimestampFailed = 201;
		public static int ErrorCertChainFailed = 202;
		public static int ErrorEncodingFailed = 202;
		public static int ErrorContentType = 203;
		public static int ErrorUnknownAlgorithm = 204;
		public static int ErrorKeyGeneration = 220;
		public static int ErrorMimeParse = 221;
		public static int ErrorVerifyFailed = 222;
		public static int ErrorSignatureFormat = 223;
		public static int ErrorTransferEncoding = 228;
		public static int ErrorCryptoApi = 432;
		public static int ErrorInputParameters = 501;
		public static int ErrorGeneral = 614;
		public static bool NewErrorCodesEnabled = false;
		public static bool GetNewErrorCodes() {
			return NewErrorCodesEnabled;
		}

		/// <summary>
		/// Adds 10000 to every code when switching on and subtracts it when switching off;
		/// ErrorStreamRead, for example, goes from 196 to 10196. The early return on an unchanged
		/// value keeps repeated calls from shifting twice. Codes written as literals elsewhere,
		/// such as 105 and 199 in AesDecryptStream, are not affected.
		/// </summary>
		public static void SetNewErrorCodes(bool c)
		{
			if (c == NewErrorCodesEnabled) {
				return;
			}

			NewErrorCodesEnabled = c;
			if (NewErrorCodesEnabled) {
				ErrorInvalidMessage += 10000;
				ErrorMissingKey += 10000;
				ErrorDecryptFailed += 10000;
				ErrorSignatureFailed += 10000;
				ErrorCertificateInvalid += 10000;
				ErrorPasswordMismatch += 10000;
				ErrorStreamRead += 10000;
				ErrorOaepFailed += 10000;
				ErrorPssFailed += 10000;
				ErrorCspUnavailable += 10000;
				ErrorTimestampFailed += 10000;
				ErrorCertChainFailed += 10000;
				ErrorEncodingFailed += 10000;
				ErrorContentType += 10000;
				ErrorUnknownAlgorithm += 10000;
				ErrorKeyGeneration += 10000;
				ErrorMimeParse += 10000;
				ErrorVerifyFailed += 10000;
				ErrorSignatureFormat += 10000;
				ErrorTransferEncoding += 10000;
				ErrorCryptoApi += 10000;
				ErrorInputParameters += 10000;
				ErrorGeneral += 10000;
			} else {
				ErrorInvalidMessage -= 10000;
				ErrorMissingKey -= 10000;
				ErrorDecryptFailed -= 10000;
				ErrorSignatureFailed -= 10000;
				ErrorCertificateInvalid -= 10000;
				ErrorPasswordMismatch -= 10000;
				ErrorStreamRead -= 10000;
				ErrorOaepFailed -= 10000;
				ErrorPssFailed -= 10000;
				ErrorCspUnavailable -= 10000;
				ErrorTimestampFailed -= 10000;
				ErrorCertChainFailed -= 10000;
				ErrorEncodingFailed -= 10000;
				ErrorContentType -= 10000;
				ErrorUnknownAlgorithm -= 10000;
				ErrorKeyGeneration -= 10000;
				ErrorMimeParse -= 10000;
				ErrorVerifyFailed -= 10000;
				ErrorSignatureFormat -= 10000;
				ErrorTransferEncoding -= 10000;
				ErrorCryptoApi -= 10000;
				ErrorInputParameters -= 10000;
				ErrorGeneral -= 10000;
			}
		}
	}

	/// <summary>This class implments the strength settings for the AES.</summary>
	internal sealed class AesStrength
	{
		/// <summary>
		/// Key length in bytes. halfKeyLength is also the salt length that AesDecryptStream reads
		/// and DeriveKeysWithSalt requests.
		/// </summary>
		private int keyLength;
		private int halfKeyLength;
		public int GetKeyLength()
		{
			return keyLength;
		}

		public int GetHalfKeyLength()
		{
			return halfKeyLength;
		}

		/// <summary>
		/// Levels 1, 2 and 3 give 16, 24 and 32 byte keys, with salts of 8, 12 and 16 bytes. Any
		/// other level throws IOException.
		/// </summary>
		public AesStrength(int level)
		{
			if (level == 3)
			{
				keyLength = 32;
			}
			else if (level == 2)
			{
				keyLength = 24;
			}
			else if (level == 1)
			{
				keyLength = 16;
			}
			else
			{
				throw new IOException("Unknown level of AES encryption strength.");
			}

			halfKeyLength = keyLength / 2;
		}
	}

	/// <summary>This class derives the AES key, the authentication key and the
	/// password verifier from the password provided and a salt.</summary>
	internal sealed class AesKeyDerivation
	{
		/// <summary>
		/// CachedStrength starts at 0, which no AesStrength key length equals, so the first
		/// DeriveKeys call always derives.
		/// </summary>
		internal byte[] CachedSalt = new byte[0];
		internal byte[] CachedPassword = new byte[0];
		/// <summary>
		/// These arrays are replaced, not refilled, on each derivation, so a caller holding an
		/// earlier one keeps the old keys.
		/// </summary>
		internal byte[] DerivedKey;
		internal byte[] MacKey;
		internal byte[] Verifier;
		internal int CachedStrength;
		internal bool CacheEnabled;
		public AesKeyDerivation() { }

		public void SetCacheEnabled(bool enabled)
		{
			CacheEnabled = enabled;
		}

		public byte[] GetDerivedKey()
		{
			return DerivedKey;
		}

		public byte[] GetMacKey()
		{
			return MacKey;
		}

		public byte[] GetVerifier()
		{
			return Verifier;
		}

		public byte[] GetSalt()
		{
			return CachedSalt;
		}

		/// <summary>
		/// Asks JBW, built from the password, salt and 1000, for keyLength*2+2 bytes and splits
		/// them in order. For a 16-byte key, bytes 0-15 are the AES key, 16-31 the MAC key and
		/// 32-33 the verifier. The earlier results are kept if the password and salt pass the
		/// ByteUtility.j checks against the cached ones and the key length is unchanged. The
		/// password and salt are stored by reference, so later changes to those arrays change what
		/// the cache compares against.
		/// </summary>
		public void DeriveKeys(byte[] password, byte[] salt, AesStrength strength)
		{
			if (ByteUtility.j(password, CachedPassword) && ByteUtility.j(salt, CachedSalt) && CachedStrength == strength.GetKeyLength())
			{
				return;
			}
			
			JBW deriver = new JBW(password, salt, 1000);
			int keyLength = strength.GetKeyLength();
			byte[] material = deriver.O(2 + 2 * keyLength);
			DerivedKey = new byte[keyLength];
			MacKey = new byte[keyLength];
			Verifier = new byte[2];
			ArrayHelper.b(material, 0, DerivedKey, 0, keyLength);
			ArrayHelper.b(material, keyLength, MacKey, 0, keyLength);
			ArrayHelper.b(material, keyLength * 2, Verifier, 0, 2);
			CachedPassword = password;
			CachedSalt = salt;
			CachedStrength = strength.GetKeyLength();
		}

		/// <summary>
		/// Reuses the cached salt only when caching is enabled and its length fits this strength.
		/// Switching from level 1 to level 3 therefore takes a 16-byte salt from
		/// AlgorithmFactory.Rl. Either salt is then returned by GetSalt.
		/// </summary>
		public void DeriveKeysWithSalt(byte[] password, AesStrength strength)
		{
			byte[] salt = null;
			if (CacheEnabled && CachedSalt.Length == strength.GetHalfKeyLength())
			{
				salt = CachedSalt;
			}
			else
			{
				salt = AlgorithmFactory.Rl(strength.GetHalfKeyLength());
			}

			DeriveKeys(password, salt, strength);
		}
	}

	/// <summary>This class is similar to a CTR mode for AES.
	/// Under the covers, it uses the AES encryption to form a buffer which
	/// is then xored with the data provided. On the next use, the
	/// counter is incremented.</summary>
	internal sealed class AesCtrKeystream
	{
		/// <summary>
		/// The cipher runs in ECB mode, so each keystream block is the encryption of one counter
		/// value. The all-zero IV given to CreateEncryptor has no effect in that mode.
		/// </summary>
		internal System.Security.Cryptography.SymmetricAlgorithm Cipher;
		internal System.Security.Cryptography.ICryptoTransform Encryptor;
		/// <summary>
		/// The counter is little-endian: byte 0 is least significant and starts at 1, so the first
		/// block encrypts 01 00 ... 00.
		/// </summary>
		internal byte[] Counter = new byte[16];
		internal int BlockSize = 16;
		public AesCtrKeystream(byte[] key)
		{
			Cipher = AlgorithmFactory.d("aes");
			AlgorithmFactory.f(Cipher, System.Security.Cryptography.CipherMode.ECB);
			Encryptor = Cipher.CreateEncryptor(key, new byte[BlockSize]);
			for (int index = 1; index < Counter.Length; index++)
			{
				Counter[index] = 0;
			}

			Counter[0] = 1;
		}

		public int GetBlockSize()
		{
			return BlockSize;
		}

		/// <summary>
		/// Adds one with carry from byte 0 upward, stopping at the first byte that does not wrap.
		/// FF 00 ... becomes 00 01 ..., and an all-FF counter wraps to all zeros.
		/// </summary>
		private void IncrementCounter()
		{
			for (int index = 0; index < Counter.Length; index++)
			{
				Counter[index] = (byte)(Counter[index] + 1 & 255);
				if (Counter[index] != 0)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Encrypts the current counter and only then advances it, so successive calls do not
		/// repeat a counter until it wraps.
		/// </summary>
		public byte[] NextKeystreamBlock()
		{
			byte[] block = new byte[Counter.Length];
			Encryptor.TransformBlock(Counter, 0, 16, block, 0);
			IncrementCounter();
			return block;
		}

		public void ApplyKeystreamToBuffer(byte[] data)
		{
			ApplyKeystream(data, 0, data.Length);
		}

		/// <summary>
		/// XORs the keystream over data in place, which both encrypts and decrypts. The length must
		/// be a multiple of 16: 32 bytes take two keystream blocks, and 20 bytes throw. Any failure
		/// inside the loop surfaces as IOException, including an index past the array end, and
		/// blocks already applied stay applied.
		/// </summary>
		public void ApplyKeystream(byte[] data, int offset, int length)
		{
			if (length % BlockSize != 0)
			{
				throw new IOException("EncryptData: Block size mismatch.");
			}

			try
			{
				while (length > 0)
				{
					byte[] block = NextKeystreamBlock();
					for (int index = 0; index < block.Length; index++)
					{
						data[offset + index] ^= block[index];
					}

					offset += BlockSize;
					length -= BlockSize;
				}
			}
			catch (Exception)
			{
				throw new IOException("EncryptData: Unable to encrypt data.");
			}
		}
	}

	/// <summary>This class will take a stream holding data encoded using AES and decrypt it</summary>
	internal sealed class AesDecryptStream: IDataStream
	{
		internal byte[] Salt;
		internal byte[] AesKey;
		internal byte[] MacKey;
		internal IDataStream Source;
		internal AesCtrKeystream Keystream;
		internal AesStrength Strength;
		/// <summary>
		/// ReadPosition is the next decrypted byte to hand out, and BufferEnd is the end of the
		/// bytes read from Source. The bytes between them are plaintext waiting to be read.
		/// </summary>
		internal int ReadPosition;
		internal int BufferEnd;
		internal bool Finished;
		/// <summary>
		/// TotalLength covers the salt, verifier, encrypted data and the 10-byte footer. Position
		/// counts consumed bytes from the same origin, starting past the salt and verifier.
		/// </summary>
		internal long TotalLength;
		internal long Position;
		/// <summary>
		/// Must equal the first 10 bytes of the HMAC of the ciphertext.
		/// </summary>
		internal byte[] Footer;
		internal System.Security.Cryptography.KeyedHashAlgorithm Hmac;
		internal byte[] VerifierBytes = new byte[2];
		internal byte[] Buffer = new byte[16000];
		/// <summary>
		/// Reads the salt and verifier from the start of source, derives keys, and rejects a wrong
		/// password when the derived verifier differs from the stored one, throwing CngException
		/// 105. Algorithm creation failures become CngException 199. At strength level 1, the
		/// header is 8 salt bytes plus 2 verifier bytes, so Position starts at 10.
		/// </summary>
		public AesDecryptStream(IDataStream source, byte[] password, int strengthLevel, long totalLength, AesKeyDerivation keyDerivation)
		{
			try
			{
				Source = source;
				Footer = new byte[10];
				Strength = new AesStrength(strengthLevel);
				Salt = new byte[Strength.GetHalfKeyLength()];
				source.Read(Salt, 0, Strength.GetHalfKeyLength());
				source.Read(VerifierBytes, 0, 2);
				keyDerivation.DeriveKeys(password, Salt, Strength);
				AesKey = keyDerivation.GetDerivedKey();
				MacKey = keyDerivation.GetMacKey();
				if (!ByteUtility.j(keyDerivation.GetVerifier(), VerifierBytes))
				{
					throw new CngException(105, "The password is missing or incorrect.");
				}
				
				Keystream = new AesCtrKeystream(AesKey);
				Hmac = AlgorithmFactory.Ry("hmacsha1");
				AlgorithmFactory.xx(Hmac, MacKey);
				Hmac.Initialize();
			}
			catch (AlgorithmException)
			{
				throw new CngException(199, "Error creating keys.");
			}

			TotalLength = totalLength;
			Position = Salt.Length + 2;
		}

		/// <summary>
		/// Rounds up to a multiple: RoundUp(100, 16) is 112, and RoundUp(32, 16) stays 32.
		/// </summary>
		private int RoundUp(int value, int multiple)
		{
			return (value + (multiple - 1)) / multiple * multiple;
		}

		/// <summary>
		/// Tries to make requested decrypted bytes available and returns how many are, up to
		/// requested, or -1 once the data is exhausted. New ciphertext is appended after BufferEnd,
		/// fed to the HMAC, and then decrypted in place. The buffer is reset only after every byte
		/// up to its very end has been read out.
		/// </summary>
		private int FillBuffer(int requested)
		{
			if (ReadPosition == Buffer.Length)
			{
				ReadPosition = 0;
				BufferEnd = 0;
			}

			int start = BufferEnd;
			int available = BufferEnd - ReadPosition;
			// Enough plaintext is already buffered, so nothing is read from Source.
			if (available >= requested)
			{
				return requested;
			}

			if (Finished)
			{
				if (available > 0)
				{
					return available;
				}

				return -1;
			}

			int toRead = 0;
			bool lastBlock = false;
			// Reads 1024 bytes by default, or the shortfall rounded up to a whole block when more
			// is asked for, but never past the buffer end. When a full buffer has not yet been
			// drained, toRead stays 0 and only the leftover bytes are returned.
			if (BufferEnd < Buffer.Length)
			{
				toRead = 1024;
				if (requested > toRead + available)
				{
					toRead = RoundUp(requested - available, Keystream.GetBlockSize());
				}

				if (toRead > Buffer.Length - BufferEnd)
				{
					toRead = Buffer.Length - BufferEnd;
				}

				// If this read would reach the footer, it is cut to the bytes left before the
				// footer and marked as the last one. Example: strength 1, Position 10 and
				// TotalLength 120 leave 100 ciphertext bytes, so the first read asks for 100
				// instead of 1024.
				if (Position + available + 10L + toRead >= TotalLength)
				{
					toRead = (int)(TotalLength - available - 10L - Position);
					lastBlock = true;
				}
			}

			// Loops until toRead is satisfied, since Source may return fewer bytes; -1 before then
			// means the stream ended early.
			while (toRead > 0)
			{
				int read = Source.Read(Buffer, BufferEnd, toRead);
				if (read == -1)
				{
					throw new IOException("Unexpected EOF; AES footer not found.");
				}
				toRead -= read;
				BufferEnd += read;
			}

			int length = BufferEnd - start;
			if (lastBlock)
			{
				Finished = true;
				// Rounds the final chunk to a whole block because ApplyKeystream rejects partial
				// blocks. For example, 100 bytes are decrypted as 112; the 12 extra buffer bytes
				// lie beyond BufferEnd and are never returned.
				length = RoundUp(length, Keystream.GetBlockSize());
				// The footer follows the ciphertext directly, so it is read byte by byte right
				// after the last chunk.
				for (int index = 0; index < 10; index++)
				{
					int value = Source.ReadByte();
					if (value == -1)
					{
						throw new IOException("Unexpected end of AES data: could not read footer.");
					}

					Footer[index] = (byte)value;
				}
			}

			try
			{
				// The HMAC covers the ciphertext, so it must run before the keystream overwrites
				// these bytes in place.
				Hmac.TransformBlock(Buffer, start, BufferEnd - start, Buffer, start);
				if (lastBlock)
				{
					// Compares only the first Footer.Length bytes of the final MAC. Any mismatch
					// or HMAC error is rethrown as IOException before the last chunk is decrypted.
					Hmac.TransformFinalBlock(ChannelBase.N, 0, 0);
					byte[] mac = AlgorithmFactory.O(Hmac);
					for (int pos = 0; pos < Footer.Length; pos++)
					{
						if (Footer[pos] != mac[pos])
						{
							throw new IOException("Authentication code mismatch in AES block.");
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new IOException(CngException.v(ex));
			}

			// Because decryption comes after the MAC step, the final chunk is released only after
			// its footer matched.
			Keystream.ApplyKeystream(Buffer, start, length);
			available = BufferEnd - ReadPosition;
			if (available >= requested)
			{
				return requested;
			}

			return available;
		}

		/// <summary>
		/// Returns -1 when FillBuffer has nothing more or when Position plus the footer length has
		/// reached TotalLength. In the example above, that happens after 100 bytes, at Position
		/// 110.
		/// </summary>
		public override int ReadByte()
		{
			if (FillBuffer(1) == -1)
			{
				return -1;
			}

			if (Position + 10L == TotalLength)
			{
				return -1;
			}

			Position += 1L;
			return Buffer[ReadPosition++];
		}

		/// <summary>
		/// Copies up to count decrypted bytes, which may be fewer than asked, and returns -1 rather
		/// than 0 at the end. A count of 0 returns 0 without touching Source.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (count == 0)
			{
				return 0;
			}

			int available = FillBuffer(count);
			if (available == -1)
			{
				return -1;
			}

			ArrayHelper.b(Buffer, ReadPosition, buffer, offset, available);
			ReadPosition += available;
			Position += available;
			return available;
		}
	}

	/// <summary>
	/// Exposes a JgF reader as an IDataStream that yields one reader.k(8) value per ReadByte,
	/// calling source.r() first whenever reader.r() is true.
	/// </summary>
	internal sealed class BitSourceStream: IDataStream
	{
		private JgF reader;
		private JgU source;
		public BitSourceStream(JgF reader, JgU source)
		{
			this.reader = reader;
			this.source = source;
		}

		public override int ReadByte()
		{
			if (reader.r())
			{
				source.r();
			}

			return reader.k(8);
		}
	}
}
