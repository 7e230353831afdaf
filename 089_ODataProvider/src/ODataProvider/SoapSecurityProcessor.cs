/*
 * Parses one incoming WS-Security SOAP message, either bare XML or multipart MIME, then checks its
 * UsernameToken, decrypts its encrypted parts and verifies its signatures. The expected call order
 * is optional setters and SetContentType, then SetInputStream, ReadMessage and Process; Reset
 * clears the per-message state so the instance can be reused. ReadMessage puts the envelope text
 * into rootSoap, and LoadRootSoap parses it into the shared reader, finding the Security header
 * path, the UsernameToken path, the header payload and the body. Each decryption writes plaintext
 * back into rootSoap and reparses it, so later lookups use fresh paths. Errors go through Fail,
 * which logs the message and then throws ProtocolException.
 */
using System;
using System.Globalization;
namespace ODataProvider
{
/// <summary>
/// Processes incoming SOAP messages secured with WS-Security.
/// </summary>
internal sealed partial class SoapSecurityProcessor : Buffers
{
	/// <summary>
	/// Initializes a new instance.
	/// </summary>
	/// <param name="req">The owner</param>
	/// <param name="other">The context</param>
	public SoapSecurityProcessor(object req, object other): base(other)
	{
		// When the owner is a SecurityEventHandler it receives key-info, username-token and log
		// callbacks; otherwise eventHandler stays null and each notification is skipped.
		if (req is SecurityEventHandler)
		{
			eventHandler = (SecurityEventHandler) req;
		}
		// The reader and the text engine are built from the same owner and context pair that this
		// instance gets.
		this.xml = new XmlDocumentReader(req, other);
		textEngine = new TextEngine(req, other);
		textEngine.d("");
		textEngine.C("");
	}
	/// <summary>
	/// The part whose content id matches startId. It is kept apart from parts so that FindPart
	/// checks it first.
	/// </summary>
	private MimePart bodyPart;
	private ByteSink inputStream;
	/// <summary>
	/// Created by ReadMessage and reused by FindPart and FindNextPart, so parts after the body are
	/// pulled from the stream only when they are looked up.
	/// </summary>
	private MimeStream mimeStream;
	private ByteSink outputStream;
	private int logLevel = 1;
	/// <summary>
	/// Bytes already taken from the input ahead of a part's headers: the content type from
	/// SetContentType, the first line read by ReadMessage, or the line after a boundary from
	/// FindNextPart.
	/// </summary>
	private byte[] leadingBytes = Buffers.Empty2;
	/// <summary>
	/// Envelope text. DecryptChildren and DecryptAll rewrite it as EncryptedData elements are
	/// replaced, and every digest is computed over its current text.
	/// </summary>
	private ByteBuffer rootSoap = new ByteBuffer();
	/// <summary>
	/// Encoding used to turn rootSoap, the header payload, the body and inline plaintext between
	/// bytes and text.
	/// </summary>
	private string encoding = "UTF-8";
	private bool prepared;
	/// <summary>
	/// Non-body MIME parts read so far, in stream order.
	/// </summary>
	private ObjectList2 parts = new ObjectList2();
	private ByteBuffer2 contentType = new ByteBuffer2();
	/// <summary>
	/// Value of the content type's start parameter, compared against part content ids to find the
	/// body part.
	/// </summary>
	private ByteBuffer2 startId = new ByteBuffer2();
	/// <summary>
	/// Boundary parameter of the content type; when it has no content, ReadMessage reads the input
	/// as a single part.
	/// </summary>
	private ByteBuffer2 boundary = new ByteBuffer2();
	private ByteBuffer headerContent = new ByteBuffer();
	private ByteBuffer2 headerIds = new ByteBuffer2();
	private bool signSoapHeaderPayload = true;
	private ByteBuffer bodyContent = new ByteBuffer();
	private string signingBodyChildId =  "";
	private bool encryptSoapBodyPayload = true;
	/// <summary>
	/// Path of the chosen Security header; Process skips decryption and signature checks when it
	/// has no content.
	/// </summary>
	private ByteBuffer2 securityPath = new ByteBuffer2();
	private ByteBuffer2 usernameTokenPath = new ByteBuffer2();
	/// <summary>
	/// encryptedKeyIds, encryptedKeyPaths and decryptedKeys are parallel lists: index i of each
	/// describes the same EncryptedKey, and decryptedKeys holds null until that key is first
	/// decrypted.
	/// </summary>
	private ObjectList2 encryptedKeyIds = new ObjectList2();
	private ObjectList2 encryptedKeyPaths = new ObjectList2();
	private ObjectList2 decryptedKeys = new ObjectList2();
	/// <summary>
	/// Parallel lists filled by the DebugSymmetricKey property; they are used only when no
	/// certificate is set and logLevel is at least 2.
	/// </summary>
	private ObjectList2 debugKeyIds = new ObjectList2();
	private ObjectList2 debugKeys = new ObjectList2();
	/// <summary>
	/// Parallel lists of BinarySecurityToken ids, value types and values, filled by Process and
	/// searched by FindReferencedCertificate.
	/// </summary>
	private ObjectList2 tokenIds = new ObjectList2();
	private ObjectList2 tokenValueTypes = new ObjectList2();
	private ObjectList2 tokenValues = new ObjectList2();
	private XmlDocumentReader xml;
	private TextEngine textEngine;
	/// <summary>
	/// Actor or role of the Security header to use. LoadRootSoap gives it a value from the message
	/// when the header it scans carries that attribute.
	/// </summary>
	private ByteBuffer2 securityActor = new ByteBuffer2();
	/// <summary>
	/// 1 when the envelope prefix maps to the SOAP 1.1 namespace, 2 otherwise; this chooses between
	/// the actor and role attribute names.
	/// </summary>
	private int soapVersion = 2;
	private string soapPrefix =  "soapenv";
	private string wssePrefix =  "wsse";
	private string wsuPrefix =  "wsu";
	private string encryptionAlgorithm =  "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
	private string keyEncryptionAlgorithm =  "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
	private string keyAgreementAlgorithm =  "";
	private string keyDerivationMethod =  "http://www.w3.org/2009/xmlenc11#ConcatKDF";
	private string reservedText1 =  "";
	private string reservedText2 =  "";
	private string reservedText3 =  "";
	private string concatKdfDigestMethod =  "http://www.w3.org/2001/04/xmlenc#sha256";
	private string hashAlgorithm =  "SHA256";
	private string fallbackHashAlgorithm =  "SHA1";
	private string reservedText4 =  "";
	private string digestMethod =  "http://www.w3.org/2001/04/xmlenc#sha256";
	private string signatureMethod =  "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
	private ByteBuffer2 partOptions = new ByteBuffer2();
	private bool decrypted;
	private bool signatureFound;
	private string auxValue1 =  "";
	private string auxValue2 =  "";
	private string usernameTokenActor =  "";
	private bool auxFlag;
	private bool usePasswordNonce = true;
	private ByteBuffer2 auxBuffer = new ByteBuffer2();
	private string auxText =  "";
	private int auxNumber;
	private bool buildInclusiveNamespaces = true;
	private int signingTokenFormat;
	private int encryptionTokenFormat;
	private bool normalizeIssuerSubject;
	/// <summary>
	/// Raw XML of Security header children that are not signatures, tokens, encrypted keys or
	/// encrypted data, collected by Process.
	/// </summary>
	private ObjectList2 remainingHeaders = new ObjectList2();
	private int auxCount = 4;
	private bool requireTrustedChain;
	private ObjectList2 signerCaCerts = new ObjectList2();
	private int auxIndex;
	private bool signTtl;
	private string requiredElement =  "";
	private bool excludeBodyIdForUnsignedMsg;
	private bool enableSendingSoap;
	private bool skipHeadingEmptyLines;
	private bool attachmentOption = true;
	private bool auxEnabled = true;
	/// <summary>
	/// Certificate used to check signature values. If it is null when a signature is checked,
	/// NotifySignerKeyInfo may take it from a referenced token in the message.
	/// </summary>
	private Envelope signerCertificate;
	private ObjectList2 auxList = new ObjectList2();
	/// <summary>
	/// Certificate used to decrypt EncryptedKey elements.
	/// </summary>
	private Envelope certificate;
	private EdiLogWriter logWriter;
	private SecurityEventHandler eventHandler;
	private int auxState;
	/// <summary>
	/// Case-insensitive substring filter that ShouldLog checks; any filter containing "all" enables
	/// every category.
	/// </summary>
	private string logFilter =  "all";
	private bool transformSoapHeaderPayload;
	private bool transformSoapBodyPayload;
	/// <summary>
	/// Sets the attachment option.
	/// </summary>
	/// <param name="b">if <c>true</c> [b].</param>
	public void SetAttachmentOption(bool b)
	{
		attachmentOption = b;
	}
	/// <summary>
	/// Sets the required element.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetRequiredElement(string b)
	{
		requiredElement = b;
	}
	/// <summary>
	/// Sets whether the signer certificate chain must be trusted.
	/// </summary>
	/// <param name="b">if <c>true</c> [b].</param>
	public void SetRequireTrustedChain(bool b)
	{
		requireTrustedChain = b;
	}
	/// <summary>
	/// Sets the signer CA certificates.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetSignerCaCerts(ObjectList2 b)
	{
		signerCaCerts.Clear();
		signerCaCerts.AddRange(b);
	}
	/// <summary>
	/// Obtains the number of remaining security header nodes.
	/// </summary>
	/// <returns></returns>
	public int GetRemainingHeaderCount()
	{
		return (remainingHeaders.Count);
	}
	/// <summary>
	/// Obtains a remaining security header node.
	/// </summary>
	/// <param name="b">The b.</param>
	/// <returns></returns>
	public string GetRemainingHeader(int b)
	{
		if (b >= 0 && b < remainingHeaders.Count)
		{
			return (string) remainingHeaders[b];
		}
		return "";
	}
	/// <summary>
	/// Gets a value indicating whether the issuer subject is normalized.
	/// </summary>
	/// <returns></returns>
	public bool GetNormalizeIssuerSubject()
	{
		return normalizeIssuerSubject;
	}
	/// <summary>
	/// Sets whether the issuer subject is normalized.
	/// </summary>
	/// <param name="b">if <c>true</c> [b].</param>
	public void SetNormalizeIssuerSubject(bool b)
	{
		normalizeIssuerSubject = (b);
	}
	/// <summary>
	/// Obtains the signing security token format.
	/// </summary>
	/// <returns></returns>
	public int GetSigningTokenFormat()
	{
		return signingTokenFormat;
	}
	/// <summary>
	/// Sets the signing security token format.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetSigningTokenFormat(int b)
	{
		signingTokenFormat = b;
	}
	/// <summary>
	/// Obtains the encryption security token format.
	/// </summary>
	/// <returns></returns>
	public int GetEncryptionTokenFormat()
	{
		return encryptionTokenFormat;
	}
	/// <summary>
	/// Sets the encryption security token format.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetEncryptionTokenFormat(int b)
	{
		encryptionTokenFormat = b;
	}
	/// <summary>
	/// Obtains the decryption certificate.
	/// </summary>
	/// <returns></returns>
	public Envelope GetCertificate()
	{
		return certificate;
	}
	/// <summary>
	/// Sets the decryption certificate.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetCertificate(Envelope b)
	{
		certificate = b;
	}
	/// <summary>
	/// Obtains the signer certificate.
	/// </summary>
	/// <returns></returns>
	public Envelope GetSignerCertificate()
	{
		return signerCertificate;
	}
	/// <summary>
	/// Sets the signer certificate.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetSignerCertificate(Envelope b)
	{
		signerCertificate = b;
	}
	/// <summary>
	/// Sets the encryption algorithm.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetEncryptionAlgorithm(string b)
	{
		if (b.StartsWith("http://", StringComparison.Ordinal))
		{
			encryptionAlgorithm = (b);
			return;
		}
		// Other values are upper-cased with the invariant culture and passed through
		// StringHelper.i, then matched by name or OID; for example an upper-cased AESGCM128
		// selects the xmlenc11 aes128-gcm URI.
		var name = b.ToUpper(CultureInfo.InvariantCulture);
		name = StringHelper.i(name);
		if (name.Equals("AESCBC128") || name.Equals("AES") || name.Equals("2.16.840.1.101.3.4.1.2"))
		{
			name = ("http://www.w3.org/2001/04/xmlenc#aes128-cbc");
		}
		else if (name.Equals("AESCBC192") || name.Equals("2.16.840.1.101.3.4.1.22"))
		{
			name = ("http://www.w3.org/2001/04/xmlenc#aes192-cbc");
		}
		else if (name.Equals("AESCBC256") || name.Equals("2.16.840.1.101.3.4.1.42"))
		{
			name = ("http://www.w3.org/2001/04/xmlenc#aes256-cbc");
		}
		else if (name.Equals("3DES"))
		{
			name = ("http://www.w3.org/2001/04/xmlenc#tripledes-cbc");
		}
		else if (name.Equals("DES"))
		{
			name = ("http://www.w3.org/2001/04/xmlenc#des-cbc");
		}
		else if (name.Equals("AESGCM128") || name.Equals("AES128GCM") || name.Equals("2.16.840.1.101.3.4.1.6"))
		{
			name = ("http://www.w3.org/2009/xmlenc11#aes128-gcm");
		}
		else if (name.Equals("AESGCM192") || name.Equals("AES192GCM") || name.Equals("2.16.840.1.101.3.4.1.26"))
		{
			name = ("http://www.w3.org/2009/xmlenc11#aes192-gcm");
		}
		else if (name.Equals("AESGCM256") || name.Equals("AES256GCM") || name.Equals("2.16.840.1.101.3.4.1.46"))
		{
			name = ("http://www.w3.org/2009/xmlenc11#aes256-gcm");
		}
		else
		{
			// Any name not listed falls back to Triple DES CBC, the field's default, without
			// raising an error.
			name = ("http://www.w3.org/2001/04/xmlenc#tripledes-cbc");
		}
		encryptionAlgorithm = name;
	}
	/// <summary>
	/// Obtains the key agreement algorithm.
	/// </summary>
	/// <returns></returns>
	public string GetKeyAgreementAlgorithm()
	{
		return keyAgreementAlgorithm;
	}
	/// <summary>
	/// Sets the key agreement algorithm.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetKeyAgreementAlgorithm(string b)
	{
		if (!StringHelper.ia(b) && !StringHelper.SQ(b, "") && !StringHelper.SQ(b, "") && !StringHelper.SQ(b, ""))
		{
			// Fail always throws, so the assignment below runs only when the check passes.
			this.Fail(1248, ("Invalid KeyAgreementAlgorithm: " + b));
		}
		keyAgreementAlgorithm = b;
	}
	/// <summary>
	/// Sets the key derivation method.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetKeyDerivationMethod(string b)
	{
		if (!StringHelper.ia(b) && !StringHelper.SQ(b, "") && !StringHelper.SQ(b, ""))
		{
			// As above, an invalid method throws code 1235 and leaves the field unchanged.
			this.Fail(1235, ("Invalid KeyDerivationMethod: " + b));
		}
		keyDerivationMethod = b;
	}
	/// <summary>
	/// Sets the digest method of the key derivation.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetConcatKdfDigestMethod(string b)
	{
		if (!StringHelper.ia(b) && !StringHelper.SQ(b, "") && !StringHelper.SQ(b, "") && !StringHelper.SQ(b, "") && !StringHelper.SQ(b, ""))
		{
			this.Fail(1235, ("Invalid KeyDerivationMethod: " + b));
		}
		concatKdfDigestMethod = b;
	}
	/// <summary>
	/// Sets the input stream.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetInputStream(ByteSink b)
	{
		inputStream = b;
	}
	/// <summary>
	/// Each branch matches one property name. When b.pM() holds, the current value is returned as
	/// text and nothing changes; otherwise the value read from b is stored and an empty string is
	/// returned. Names that no branch matches go to the base class.
	/// </summary>
	protected internal override string GetSetProperty(ArgumentReader b)
	{
		if (b.pa("SOAPPrefix"))
		{
			if (b.pM())
			{
				return GetSoapPrefix() ?? "";
			}
			this.SetSoapPrefix(b.pc());
		}
		else if (b.pa("SignerCACert"))
		{
			if (b.pM())
			{
				return "";
			}
			var value = b.pq();
			// A leading "+" appends the rest of the value to the CA list, while any other value
			// replaces the whole list; "ca1" followed by "+ca2" leaves both entries.
			if (value.StartsWith("+", StringComparison.Ordinal))
			{
				signerCaCerts.Add(StringHelper.Sy(value, 1));
			}
			else
			{
				signerCaCerts.Clear();
				signerCaCerts.Add(value);
			}
		}
		else if (b.pa("DebugSymmetricKey"))
		{
			if (b.pM())
			{
				return "";
			}
			// The entry is split at the first "|" into key id and key text, so "k1|ABCD" stores id
			// k1 with key ABCD. Entries add up and are cleared only by Reset.
			var entry = b.pq();
			var separator = entry.IndexOf("|", StringComparison.Ordinal);
			string keyId = StringHelper.Mc(entry, 0, separator);
			var keyValue = StringHelper.Sy(entry, separator + 1);
			debugKeyIds.Add(keyId);
			debugKeys.Add(keyValue);
		}
		else if (b.pa("TransformSoapHeaderPayload"))
		{
			if (b.pM())
			{
				// Booleans are returned as text through string concatenation, giving "True" or
				// "False".
				return (transformSoapHeaderPayload) + "";
			}
			transformSoapHeaderPayload = b.pe();
		}
		else if (b.pa("TransformSoapBodyPayload"))
		{
			if (b.pM())
			{
				return (this.transformSoapBodyPayload) + "";
			}
			this.transformSoapBodyPayload = b.pe();
		}
		else if (b.pa("SignSoapHeaderPayload"))
		{
			if (b.pM())
			{
				return (signSoapHeaderPayload) + "";
			}
			signSoapHeaderPayload = b.pe();
		}
		else if (b.pa("EncryptSoapBodyPayload"))
		{
			if (b.pM())
			{
				return (encryptSoapBodyPayload) + "";
			}
			encryptSoapBodyPayload = b.pe();
		}
		else if (b.pa("NormalizeIssuerSubject"))
		{
			if (b.pM())
			{
				return (GetNormalizeIssuerSubject()) + "";
			}
			SetNormalizeIssuerSubject(b.pe());
		}
		else if (b.pa("RootSoapContent"))
		{
			// RootSoapContent and rootSoapEncoding can only be read; a set request falls through
			// and returns an empty string.
			if (b.pM())
			{
				return GetRootSoap() ?? "";
			}
		}
		else if (b.pa("rootSoapEncoding"))
		{
			if (b.pM())
			{
				return encoding ?? "";
			}
		}
		else if (b.pa("requiredElement"))
		{
			if (b.pM())
			{
				return requiredElement ?? "";
			}
			requiredElement = b.pc();
		}
		else if (b.pa("SigningSecurityTokenFormat"))
		{
			if (b.pM())
			{
				return ((GetSigningTokenFormat()) + "");
			}
			SetSigningTokenFormat(b.ph());
		}
		else if (b.pa("EncryptionSecurityTokenFormat"))
		{
			if (b.pM())
			{
				return ((GetEncryptionTokenFormat()) + "");
			}
			SetEncryptionTokenFormat(b.ph());
		}
		else if (b.pa("SoapVer"))
		{
			if (b.pM())
			{
				return ((GetSoapVersion()) + "");
			}
			this.SetSoapVersion(b.ph());
		}
		else if (b.pa("UsePasswordNonce"))
		{
			if (b.pM())
			{
				return (GetUsePasswordNonce()) + "";
			}
			SetUsePasswordNonce(b.pe());
		}
		else if (b.pa("SigningSoapBodyPayloadChildId"))
		{
			if (b.pM())
			{
				return signingBodyChildId ?? "";
			}
			signingBodyChildId = b.pc();
		}
		else if (b.pa("signTTL"))
		{
			if (b.pM())
			{
				return (signTtl) + "";
			}
			signTtl = b.pe();
		}
		else if (b.pa("buildInclusiveNamespaces"))
		{
			if (b.pM())
			{
				return (buildInclusiveNamespaces) + "";
			}
			buildInclusiveNamespaces = b.pe();
		}
		else if (b.pa("ExcludeBodyIdForUnsignedMsg"))
		{
			if (b.pM())
			{
				return (excludeBodyIdForUnsignedMsg) + "";
			}
			excludeBodyIdForUnsignedMsg = b.pe();
		}
		else if (b.pa("EnableSendingSoap"))
		{
			if (b.pM())
			{
				return (enableSendingSoap) + "";
			}
			enableSendingSoap = b.pe();
		}
		else if (b.pa("SkipHeadingEmptyLines"))
		{
			if (b.pM())
			{
				return (skipHeadingEmptyLines) + "";
			}
			skipHeadingEmptyLines = b.pe();
		}
		else
		{
			return (base.GetSetProperty(b));
		}
		return "";
	}
	/// <summary>
	/// Sets the log filter.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetLogFilter(string b)
	{
		logFilter = b;
	}
	/// <summary>
	/// Resets this instance.
	/// </summary>
	public void Reset()
	{
		// Returns per-message state to its defaults. Certificates, the signer CA list,
		// requiredElement, securityActor, partOptions and soapVersion keep their values across
		// messages.
		auxState = 0;
		for (var index = 0; index < parts.Count; index++)
		{
			((MimePart) parts[index]).i();
		}
		parts.Clear();
		if (bodyPart != null)
		{
			bodyPart.i();
			bodyPart = null;
		}
		leadingBytes = Buffers.Empty2;
		// The stored envelope, header and body from the previous message are dropped so that
		// leftovers cannot mix into the next parse.
		rootSoap.i();
		encoding = "UTF-8";
		inputStream = null;
		mimeStream = null;
		outputStream = null;
		contentType.d();
		startId.d();
		boundary.d();
		headerContent.i();
		headerIds.d();
		prepared = false;
		signSoapHeaderPayload = true;
		bodyContent.i();
		encryptSoapBodyPayload = true;
		securityPath.d();
		usernameTokenPath.d();
		encryptedKeyIds.Clear();
		encryptedKeyPaths.Clear();
		decryptedKeys.Clear();
		tokenIds.Clear();
		tokenValueTypes.Clear();
		tokenValues.Clear();
		xml.Yq();
		logLevel = 1;
		logFilter = "all";
		decrypted = false;
		signatureFound = false;
		auxValue1 = "";
		usernameTokenActor = "";
		auxText = "";
		auxFlag = false;
		usePasswordNonce = true;
		wssePrefix = "wsse";
		wsuPrefix = "wsu";
		auxBuffer.d();
		signingTokenFormat = 0;
		encryptionTokenFormat = 0;
		SetSoapPrefix("soapenv");
		buildInclusiveNamespaces = true;
		debugKeyIds.Clear();
		debugKeys.Clear();
		transformSoapHeaderPayload = false;
		transformSoapBodyPayload = false;
		excludeBodyIdForUnsignedMsg = false;
		auxIndex = 0;
		signTtl = false;
	}
	/// <summary>
	/// Obtains the root SOAP content.
	/// </summary>
	/// <returns></returns>
	public string GetRootSoap()
	{
		return rootSoap.X();
	}
	/// <summary>
	/// Sets the log writer.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetLogWriter(EdiLogWriter b)
	{
		logWriter = b;
	}
	private bool ReadPartHeaders(MimePart part)
	{
		// FindPart treats a false result as the end of the parts it can read.
		return XmlSignatureHelper.X(part, leadingBytes, hdv);
	}
	/// <summary>
	/// Sets up the content type with the given value.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetContentType(string b)
	{
		// The content type is kept, and its bytes become leadingBytes so that a temporary MimePart
		// parses them as a header block and its parameters can be read.
		contentType.H(b);
		leadingBytes = contentType.C();
		MimePart part = null;
		try
		{
			ByteBuffer2 headers;
			ObjectList2 parameters;
			try
			{
				part = new MimePart();
				part.S(partOptions.N());
			}
			catch (System.IO.IOException ex)
			{
				// FailWith throws, so part is never null when header parsing starts.
				FailWith(1224, ex);
			}
			ReadPartHeaders(part);
			headers = new ByteBuffer2();
			part.Sr(headers);
			parameters = HeaderParameter.N(headers.N());
			for (var index = 0; index < parameters.Count; index++)
			{
				var parameter = (HeaderParameter) parameters[index];
				if (parameter.A("start"))
				{
					// Start values written as <id> are trimmed to the inner id so they compare
					// with part content ids, for example <root.part> becomes root.part.
					startId.H(HttpHeaders.H(parameter.m()));
					if (startId.TA("<") && startId.TP(">"))
					{
						startId.TC(1);
						startId.Nx(startId.f() - 1);
					}
				}
				else if (parameter.A("boundary"))
				{
					boundary.H(parameter.m());
				}
			}
		}
		finally
		{
			// The temporary part is released in the finally block, even when parsing throws.
			if (part != null)
			{
				part.i();
			}
		}
	}
	/// <summary>
	/// Reads the incoming message.
	/// </summary>
	public void ReadMessage()
	{
		ByteSink input = inputStream;
		if (ShouldLog("Incoming"))
		{
			// When the Incoming category is enabled, the input is wrapped so that the raw bytes
			// are also written to the log under ".in".
			input = new LoggingStream(input, logWriter, ".in", contentType.N());
		}
		mimeStream = new MimeStream(input, Buffers.hdo);
		MimeStream stream = mimeStream;
		// With no content type given, the first line of the stream is read into leadingBytes. When
		// skipHeadingEmptyLines is set, leading two-byte Buffers.h sequences are stripped from it
		// first.
		if (leadingBytes.Length == 0)
		{
			var line = new ByteBuffer();
			line.E(stream.d());
			if (skipHeadingEmptyLines)
			{
				while (line.Z(Buffers.h))
				{
					line.K(0, 2);
				}
			}
			line.H(Buffers.h);
			leadingBytes = line.K();
		}
		rootSoap.t(encoding);
		// A first byte of 60 ('<') means the buffered bytes begin the XML envelope itself, and
		// they are taken as the root SOAP text.
		if (leadingBytes[0] == 60)
		{
			rootSoap.E(leadingBytes);
		}
		else if (boundary.f() == 0)
		{
			stream.t(false);
			stream.l(Buffers.Empty2);
			var buffer = new byte[1024];
			while (true)
			{
				try
				{
					var read = stream.JI(buffer);
					if (read <= 0)
					{
						break;
					}
					rootSoap.Ma(buffer, 0, read);
				}
				catch (System.IO.IOException ex)
				{
					FailWith(1224, ex);
				}
			}

			LogInfo("Read Only one part:");
			LogInfo(rootSoap.X());
		}
		else
		{
			// Multipart input: the stream is set to stop at "--" plus the boundary, and the body
			// part is found by its start id, reading and storing the parts that come before it.
			stream.t(true);
			stream.l(StringHelper.WM("--" + boundary.N()));
			stream.y(hdv);
			bodyPart = FindPart(startId.N());
			if (bodyPart == null)
			{
				// A multipart message whose start id matches no part cannot be processed, so this
				// fails with code 1225.
				Fail(1225, "Cannot find body part.");
			}
			if (!bodyPart.K())
			{
				try
				{
					ReadPartContent(bodyPart, mimeStream, boundary);
				}
				catch (System.IO.IOException ex)
				{
					FailWith(1224, ex);
				}
			}
			try
			{
				// The body part's content is copied into rootSoap, which then becomes the text
				// that LoadRootSoap parses.
				bodyPart.Sh(rootSoap);
			}
			catch (System.IO.IOException ex)
			{
				FailWith(1224, ex);
			}
		}
		LoadRootSoap();
		if (ShouldLog("IncomingMessage"))
		{
			logWriter.H(".ieb", rootSoap.K());
		}
	}
	private void LoadRootSoap()
	{
		// The reader is cleared and the current rootSoap text is parsed again. Every decryption
		// calls this method, so all paths and the header and body fields reflect the latest text.
		xml.Yq();
		xml.mm(true);
		try
		{
			if (logLevel >= 2)
			{
				LogDebug("Loading root soap:" + rootSoap.X());
			}
			xml.hY(rootSoap.X());
		}
		catch (System.Exception ex)
		{
			FailWith(1226, ex);
		}
		xml.mY("/Envelope");
		// The prefix of the Envelope element is looked up among the namespace declarations; the
		// SOAP 1.1 envelope namespace gives version 1, and any other namespace gives version 2.
		SetSoapPrefix(xml.Tb());
		if (!StringHelper.ia(soapPrefix))
		{
			for (var index = 0; index < xml.TL().Count; index++)
			{
				var declaration = (XmlElement) xml.TL()[index];
				if (declaration.B().Equals(soapPrefix))
				{
					if (declaration.j().Equals("http://schemas.xmlsoap.org/soap/envelope/"))
					{
						soapVersion = 1;
						break;
					}
					soapVersion = 2;
					break;
				}
			}
		}
		if (xml.mn("/Envelope/Header"))
		{
			xml.mY("/Envelope/Header");
			// SOAP 1.1 headers name their target with actor and SOAP 1.2 headers with role. With
			// version 1 and usernameTokenActor urn:a, the path becomes
			// /Envelope/Header/Security[@actor="urn:a"]/UsernameToken.
			var roleAttribute = soapVersion == 1 ? "actor" : "role";
			securityPath.d();
			usernameTokenPath.d();
			bool hasSecurity;
			if (usernameTokenActor.Length > 0)
			{
				string actorPath = "/Envelope/Header/Security[@" + roleAttribute + "=\"" + usernameTokenActor + "\"]";
				if (xml.mn(actorPath + "/UsernameToken"))
				{
					usernameTokenPath.H(actorPath);
				}
			}
			// If no UsernameToken was found for the configured actor, the first Security header's
			// UsernameToken is used, with the path taken from the node returned for the token.
			if (usernameTokenPath.f() <= 0)
			{
				var tokenPath = "/Envelope/Header/Security/UsernameToken";
				if (xml.mn(tokenPath))
				{
					XmlNode securityNode = xml.mH(tokenPath).B();
					usernameTokenPath.H(securityNode.f());
				}
			}
			hasSecurity = false;
			// When securityActor has a value, only the Security header with that actor or role is
			// chosen, and the header children are not scanned, so no header payload or header ids
			// are gathered in this branch.
			if (securityActor.f() > 0)
			{
				var actorSecurityPath = "/Envelope/Header/Security[@" + roleAttribute + "=\"" + securityActor.N() + "\"]";
				if (xml.mn(actorSecurityPath))
				{
					securityPath.H(actorSecurityPath);
				}
			}
			else
			{
				var path = "/Envelope/Header";
				xml.mY(path);
				var children = xml.TC();
				int securityCount = 0;
				var foundSecurity = false;
				// Header children are scanned in order, and Security headers are counted so that
				// the nth one can be selected by position as Security[n].
				for (int index = 0; index < children.Count; index++)
				{
					var child = (XmlNode) children[index];
					if (child.hD("Security"))
					{
						hasSecurity = true;
						securityCount++;
						// Only the first Security header without a UsernameToken can become the
						// signing and encryption header. Depending on its actor value, it is
						// selected either by position or, when no UsernameToken path exists yet,
						// by that actor.
						if (!foundSecurity && child.Lb("UsernameToken") == null)
						{
							string actor = null;
							for (var attributeIndex = 0; attributeIndex < child.dki.Count; attributeIndex++)
							{
								var attribute = (XmlAttributeInfo) child.dki[attributeIndex];
								if (attribute.C(roleAttribute))
								{
									actor = attribute.u();
									securityActor.H(actor);
									break;
								}
							}
							if (StringHelper.ia(actor))
							{
								foundSecurity = true;
								path = path + "/Security[" + securityCount + "]";
								securityPath.H(path);
							}
							else if (usernameTokenPath.f() <= 0)
							{
								path = "/Envelope/Header/Security[@" + roleAttribute + "=\"" + securityActor.N() + "\"]";
								if (xml.mn(path))
								{
									securityPath.H(path);
								}
							}
						}
					}
					else
					{
						// A header child that is not a Security header becomes the header payload,
						// canonicalized with exclusive C14N when transformSoapHeaderPayload is
						// set, and its wsu:Id is added to headerIds.
						if (transformSoapHeaderPayload)
						{
							var canonical = XmlSignatureHelper.W(rootSoap.X(), xml.TV(), "http://www.w3.org/2001/10/xml-exc-c14n#", "", true);
							var headerReader = new XmlDocumentReader(null, new object());
							headerReader.mm(true);
							headerReader.hY(canonical);
							headerReader.mY("/Header/");
							SetHeader(headerReader.Tj());
						}
						else
						{
							SetHeader(xml.GJ(child.S(), child.u()));
						}
						headerIds.H(XmlSignatureHelper.A(child, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
					}
					// The scan stops once a Security header is chosen and header payload exists,
					// so header children after that point are not gathered.
					if (foundSecurity && headerContent.E() > 0)
					{
						break;
					}
				}
			}
			// The message has Security headers but none that can be used, so it is rejected with
			// code 1201.
			if (hasSecurity && usernameTokenPath.f() <= 0 && securityPath.f() <= 0)
			{
				Fail(1201, "Cannot find valid Securty node or UsernameToken.");
			}
		}
		if (xml.mn("/Envelope/Body"))
		{
			xml.mY("/Envelope/Body");
			// With transformSoapBodyPayload set, the body is canonicalized with exclusive C14N and
			// parsed again before its content is stored, and the early return skips the plain body
			// read.
			if (transformSoapBodyPayload)
			{
				string canonical = XmlSignatureHelper.W(rootSoap.X(), xml.TV(), "http://www.w3.org/2001/10/xml-exc-c14n#", "", true);
				var bodyReader = new XmlDocumentReader(null, new object());
				bodyReader.mm(true);
				bodyReader.hY(canonical);
				bodyReader.mY("/Body/");
				SetBody(bodyReader.Tj());
				return;
			}
			SetBody(xml.Tj());
		}
	}
	/// <summary>
	/// Reads the content of a MIME part up to the next boundary.
	/// </summary>
	/// <param name="part">The part.</param>
	/// <param name="stream">The stream.</param>
	/// <param name="partBoundary">The boundary.</param>
	public static bool ReadPartContent(MimePart part, MimeStream stream, ByteBuffer2 partBoundary)
	{
		// The stream is first moved past the part's headers, then set to stop at "--" plus the
		// boundary, so this loop reads exactly one part's content.
		stream.t(false);
		stream.l(Buffers.hdo);
		stream.t(true);
		stream.l(StringHelper.WM("--" + partBoundary.N()));
		var buffer = new byte[4096];
		byte[] pending = null;
		while (true)
		{
			var read = stream.JI(buffer);
			if (read <= 0)
			{
				break;
			}
			if (pending != null)
			{
				part.S(pending, 0, pending.Length);
				pending = null;
			}
			// A CRLF at the end of a chunk is held back and written only when more data follows,
			// so the CRLF just before the boundary delimiter is not counted as content. For
			// example, a final chunk "data\r\n" writes "data", and the next read returns 0.
			if (read > 1 && buffer[read - 2] == 13 && buffer[read - 1] == 10)
			{
				pending = Buffers.h;
				read -= 2;
			}
			else if (read == buffer.Length && buffer[read - 1] == 13)
			{
				var next = new byte[1];
				if (stream.rJ(next, 0, next.Length) > 0)
				{
					var value = next[0] & 0xFF;
					if (value == 10)
					{
						pending = Buffers.h;
						read--;
					}
					else
					{
						var extended = new byte[read + 1];
						Clock2.A(buffer, 0, extended, 0, read);
						extended[read] = (byte) (value & 0xFF);
						part.S(extended, 0, read + 1);
						continue;
					}
				}
			}
			part.S(buffer, 0, read);
		}
		// The part is finished after its last byte, so FindPart and ReadMessage see its content as
		// read in full.
		part.C(true);
		part.W();
		return true;
	}
	/// <summary>
	/// Tries to skip heading empty lines.
	/// </summary>
	/// <returns></returns>
	private bool TrySkipHeadingEmptyLines()
	{
		return false;
	}
	/// <summary>
	/// Finds the start of the next part.
	/// </summary>
	/// <returns></returns>
	private bool FindNextPart()
	{
		MimeStream stream = mimeStream;
		// Reads the rest of the delimiter line after a boundary to decide whether another part
		// follows.
		stream.t(false);
		stream.l(Buffers.hdo);
		var line = stream.d();
		if (line.Length == 0 && TrySkipHeadingEmptyLines())
		{
			line = stream.d();
			if (line.Length != 0)
			{
				if (!ByteBuffer.C(line, StringHelper.WM("--")))
				{
					if (!ByteBuffer.C(line, Buffers.h))
					{
						var prefixed = new ByteBuffer(Buffers.h);
						prefixed.H(line);
						line = prefixed.K();
					}
				}
			}
		}
		// A line starting with "--" is the closing delimiter, so there are no more parts.
		if (ByteBuffer.C(line, StringHelper.WM("--")))
		{
			return false;
		}
		else
		{
			// Otherwise the line after its first two bytes, followed by Buffers.h, becomes
			// leadingBytes for the next part's header parsing. Any other line leaves leadingBytes
			// empty, and the result is false.
			if (ByteBuffer.C(line, Buffers.h))
			{
				var rest = new ByteBuffer();
				rest.FD(line, 2, line.Length - 2);
				rest.H(Buffers.h);
				leadingBytes = rest.K();
			}
			else
			{
				leadingBytes = Buffers.Empty2;
			}
		}
		return leadingBytes.Length != 0;
	}
	/// <summary>
	/// Checks one ds:Signature in two stages: the SignatureValue over the canonical SignedInfo,
	/// then each Reference digest, computed over the current, already decrypted text of the
	/// envelope or over a MIME attachment.
	/// </summary>
	private void VerifySignature(XmlNode signature, string signaturePath)
	{
		XmlNode canonicalization = XmlSignatureHelper.E(signature, "CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
		var canonicalizationAlgorithm = XmlSignatureHelper.l(canonicalization, "Algorithm");
		var signMethod = XmlSignatureHelper.R(signature, "SignatureMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
		var signatureValue = XmlSignatureHelper.C(signature, "SignatureValue", "http://www.w3.org/2000/09/xmldsig#");
		var prefixList = XmlSignatureHelper.R(canonicalization, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
		XmlNode keyInfo = XmlSignatureHelper.E(signature, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
		// This is captured before NotifySignerKeyInfo can fill in the signer certificate, so chain
		// validation runs only for a certificate taken from the message and not for one the caller
		// set.
		var noSignerCertificate = GetSignerCertificate() == null;
		NotifySignerKeyInfo(keyInfo);
		string signedInfo = this.TransformSignature(canonicalizationAlgorithm, prefixList, signaturePath, "", null);
		XmlNode envelope;
		ObjectList2 references;
		try
		{
			XmlSignatureHelper.Q(signedInfo, GetSignerCertificate(), signMethod, signatureValue);
			if (noSignerCertificate && GetSignerCertificate() != null)
			{
				this.ValidateSignerChain();
			}
		}
		catch (System.Exception ex)
		{
			FailWith(1227, ex);
		}
		envelope = xml.mH("/Envelope");
		references = XmlSignatureHelper.K(signature, "Reference", "http://www.w3.org/2000/09/xmldsig#");
		for (var index = 0; index < references.Count; index++)
		{
			var reference = (XmlNode) references[index];
			var uri = XmlSignatureHelper.l(reference, "URI");
			LogDebug("Verify ref uri=" + uri);
			var referenceDigestMethod = XmlSignatureHelper.R(reference, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
			var expectedDigest = XmlSignatureHelper.C(reference, "DigestValue", "http://www.w3.org/2000/09/xmldsig#");
			var transform = XmlSignatureHelper.R(reference, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
			var referencePrefixList = XmlSignatureHelper.R(reference, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
			MimePart part = null;
			var actualDigest = "";
			var rawDigest = new ByteBuffer2();
			bool matched;
			// "#id" references are digested over the element in rootSoap whose Id or id attribute
			// matches, with the reference's transform and prefix list.
			if (uri.StartsWith("#", StringComparison.Ordinal))
			{
				string referenceId = StringHelper.Sy(uri, 1);
				actualDigest = this.ComputeReferenceDigest(rootSoap.X(), referenceId, transform, referencePrefixList, referenceDigestMethod, envelope.W(), envelope.g());
			}
			else if (uri.StartsWith("cid:", StringComparison.Ordinal))
			{
				var contentId = StringHelper.Sy(uri, 4);
				part = FindPart(contentId);
				if (part == null)
				{
					Fail(1225, "Cannot find part with id: " + contentId + " to verify.");
				}
				else
				{
					// The hash name is the text after '#' in the DigestMethod URI; for example
					// ...xmlenc#sha256 gives sha256.
					string hashName = StringHelper.Sy(referenceDigestMethod, referenceDigestMethod.IndexOf('#') + 1);
					part.B(hashName);
					part.m(transform);
					var digest = new ByteBuffer2();
					try
					{
						// The attachment is digested with the reference's transform. A raw digest
						// may also be produced, which allows the retry without canonicalization
						// below.
						part.u(digest, false, rawDigest, !attachmentOption);
					}
					catch (System.IO.IOException ex)
					{
						FailWith(1224, ex);
					}
					actualDigest = StringHelper.j(digest.C());
				}
			}
			else
			{
				Fail(1228, "Unknown reference: " + uri);
			}
			// Line breaks are removed from both digest strings before they are compared, since
			// base64 text in XML may be wrapped.
			expectedDigest = expectedDigest.Replace("\n", "");
			expectedDigest = expectedDigest.Replace("\r", "");
			actualDigest = actualDigest.Replace("\n", "");
			actualDigest = actualDigest.Replace("\r", "");
			LogDebug("Verify ref DigestValue=" + expectedDigest);
			LogDebug("Verify ref ActualDigest=" + actualDigest);
			matched = expectedDigest.Equals(actualDigest);
			// When the canonical digest does not match but a raw digest was produced, the raw
			// digest is tried before the reference is rejected.
			if (!matched && rawDigest.f() > 0)
			{
				LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
				matched = expectedDigest.Equals(StringHelper.j(rawDigest.C()));
			}
			if (!matched)
			{
				// For a failed attachment reference, its transform, transformed headers and
				// content are logged to help diagnosis before failing with code 1229.
				if (part != null)
				{
					LogError("Attachment Uri:" + uri);
					LogError("Attachment transform:" + part.v());
					var transformedHeaders = new ByteBuffer2();
					part.o(transformedHeaders);
					LogError("Attachment transformed headers:" + transformedHeaders.N());
					LogError("Attachment transformed content:");
					try
					{
						var content = new ByteBuffer();
						var options = new MimePartData(partOptions.N(), "");
						LogErrorStream(part.S(false, options, content, false));
					}
					catch (System.IO.IOException ex)
					{
						LogError("Not able to read transformed content." + ProtocolException.K(ex));
					}
				}
				Fail(1229, "Digest verification failed for: " + uri + ", Expected: " + expectedDigest + ", but was: " + actualDigest);
			}
		}
	}
	private void ValidateSignerChain()
	{
		var trusted = new ObjectList2();
		for (int index = 0; index < signerCaCerts.Count; index++)
		{
			var path = (string) signerCaCerts[index];
			// Each configured CA path is loaded as a certificate for the trust store used below.
			var caCertificate = new Envelope(7, path, "", "*");
			trusted.Add(caCertificate);
		}
		// The chain is checked only when trust is required or CA certificates are configured; a
		// nonzero result from the store is thrown as its own code and wrapped by VerifySignature.
		if (requireTrustedChain || trusted.Count > 0)
		{
			var validator = new CertificateStore();
			validator.K(trusted);
			int code = validator.t(GetSignerCertificate());
			if (code != 0)
			{
				throw new ProtocolException(code, "The signature value is ok, but the signer cert chain is not trusted. Code: " + code);
			}
		}
	}
	/// <summary>
	/// Decrypts one xenc:EncryptedData. It first finds the symmetric key named by its KeyInfo,
	/// decrypting and caching the matching EncryptedKey on first use. It then decrypts either the
	/// inline CipherValue, returning the plaintext, or a cid-referenced attachment in place,
	/// returning an empty string so the caller's replacement removes the element.
	/// </summary>
	private string DecryptData(XmlNode data)
	{
		string dataId = XmlSignatureHelper.l(data, "Id");
		var mimeType = XmlSignatureHelper.l(data, "MimeType");
		var dataType = XmlSignatureHelper.l(data, "Type");
		var algorithm = XmlSignatureHelper.R(data, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#", "Algorithm");
		var keyId = "";
		XmlNode keyInfo = XmlSignatureHelper.E(data, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
		if (keyInfo != null)
		{
			// The key is named by a wsse:Reference URI, looked up first under the WSS 1.0 secext
			// namespace and then under the 1.1 namespace; it must be a local "#id" reference, and
			// the '#' is stripped.
			keyId = XmlSignatureHelper.R(keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "URI");
			if (StringHelper.ia(keyId))
			{
				keyId = XmlSignatureHelper.R(keyInfo, "Reference", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd", "URI");
			}
			if (StringHelper.ia(keyId))
			{
				Fail(1230, "Could not find key id for: " + dataId);
			}
			if (!keyId.StartsWith("#", StringComparison.Ordinal))
			{
				Fail(1230, "Invalid key reference id: " + keyId);
			}
			keyId = StringHelper.Sy(keyId, 1);
		}
		ByteBuffer key = new ByteBuffer();
		int keyIndex = -1;
		// Encrypted keys are visited in document order. An entry whose Id equals keyId is
		// decrypted if needed and ends the search.
		for (int index = 0; index < encryptedKeyIds.Count; index++)
		{
			if (StringHelper.ia(keyId) || encryptedKeyIds[index].Equals(keyId))
			{
				if (encryptedKeyIds[index].Equals(keyId))
				{
					keyIndex = index;
				}
				// decryptedKeys acts as a cache: each EncryptedKey is decrypted at most once per
				// Process call, and later EncryptedData that refer to it reuse the stored key.
				key = (ByteBuffer) decryptedKeys[index];
				if (key == null)
				{
					LogDebug("Decrypting Key: " + keyId);
					EncryptedKeyData encryptedKey = ReadEncryptedKey(xml, ((string) encryptedKeyPaths[index]));
					NotifyRecipientKeyInfo(index, algorithm);
					// A missing certificate is allowed only while debugging, with logLevel at
					// least 2 and debug keys set; otherwise this fails with code 1238.
					if (GetCertificate() == null)
					{
						if (logLevel >= 2 && debugKeys.Count > 0)
						{
							LogDebug("It seems that we are debugging, Certificate is null, but we have debug symmetric key, let's continue.");
						}
						else
						{
							Fail(1238, "Cannot decrypt key. No certificate is specified.");
						}
					}
					key = new ByteBuffer();
					try
					{
						LogDebug("doDecryptKey now");
						if (GetCertificate() == null && logLevel >= 2 && debugKeys.Count > 0)
						{
							LogDebug("It seems that we are debugging, Certificate is null, try use debug symmetric key");
							// A single debug key is used whatever its id; with several keys, the
							// one whose id matches keyId is chosen.
							if (debugKeys.Count == 1)
							{
								LogDebug((string) ("There is only one debug symmetric key, just use it: " + debugKeys[0]));
								if (debugKeyIds.Count == 1)
								{
									LogDebug((string) ("There is only one debug symmetric key, its key id is: " + debugKeyIds[0]));
								}
								key.W(StringHelper.Wl((string) debugKeys[0]));
							}
							else
							{
								LogDebug("Try to find debug symmetric key, by key id: " + keyId);
								for (var debugIndex = 0; debugIndex < debugKeyIds.Count; debugIndex++)
								{
									if (StringHelper.SQ(((string) debugKeyIds[debugIndex]), keyId))
									{
										var debugKey = (string) debugKeys[debugIndex];
										LogDebug("OK, found debug symmetric key: " + debugKey);
										key.W(StringHelper.Wl(debugKey));
										break;
									}
								}
							}
						}
						if (key.S() == 0)
						{
							// The certificate decrypts the key only when no debug key filled the
							// buffer.
							this.DecryptKey(encryptedKey, GetCertificate(), algorithm, key);
						}
						// At debug level the key is logged in the same "id|value" form that the
						// DebugSymmetricKey property parses.
						if (logLevel >= 2)
						{
							LogDebug("decrypted symmetric key:" + StringHelper.WF(key.N()));
							LogDebug("DebugSymmetricKey=" + keyId + "|" + StringHelper.WF(key.N()));
						}
						decryptedKeys.u(key, index);
					}
					catch (ProtocolException ex)
					{
						// To help diagnosis, the issuer and serial number that the EncryptedKey
						// asks for are compared with those of the configured certificate, and any
						// differences are added to the failure message.
						XmlNode keyNode = xml.mH((string) encryptedKeyPaths[index]);
						var requiredIssuer = XmlSignatureHelper.C(keyNode, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
						var requiredSerial = XmlSignatureHelper.C(keyNode, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
						var message = "Cannot decrypt key. This may indicate the incorrect certificate is specified.";
						if (!StringHelper.ia(requiredIssuer))
						{
							Envelope current = GetCertificate();
							if (!requiredIssuer.Equals(current.IU()))
							{
								message = message + " The required certificate's issuer is: '" + requiredIssuer + "' but the specified certificate's issuer is '" + current.IU() + "'.";
							}
							if (!requiredSerial.Equals(current.xD()))
							{
								var serialHex = current.xD();
								var serial = Urh.Q(serialHex);
								message = message + " The required certificate's serial number is: '" + requiredSerial + "' but the specified certificate's serial number is '" + serial + "' (Hex:'" + serialHex + "').";
							}
						}
						message = message + " Inner Exception: " + ex.l();
						Fail(1238, message);
					}
				}
				if (keyIndex >= 0)
				{
					break;
				}
			}
		}
		if (keyIndex < 0)
		{
			// If no entry matched, the first decrypted key is used, provided the earlier lookup
			// was allowed to take keys without a matching id; otherwise this fails with code 1230.
			if (StringHelper.ia(keyId) && decryptedKeys.Count > 0)
			{
				keyIndex = 0;
				key = (ByteBuffer) decryptedKeys[0];
			}
			else
			{
				Fail(1230, "Cannot find key for id: " + keyId);
			}
		}
		XmlNode cipherData = XmlSignatureHelper.E(data, "CipherData", "http://www.w3.org/2001/04/xmlenc#");
		XmlNode cipherReference = XmlSignatureHelper.E(cipherData, "CipherReference", "http://www.w3.org/2001/04/xmlenc#");
		var cipherValue = XmlSignatureHelper.C(cipherData, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
		if (cipherReference == null && StringHelper.ia(cipherValue))
		{
			Fail(1231, "No CipherReference or CipherValue node found in: " + dataId);
		}
		// Only cid: references to MIME attachments are supported. The referenced part is decrypted
		// in place with the key, the algorithm and the boundary, and it takes the EncryptedData's
		// MimeType when one is given.
		if (cipherReference != null)
		{
			var uri = XmlSignatureHelper.l(cipherReference, "URI");
			if (!uri.StartsWith("cid:", StringComparison.Ordinal))
			{
				Fail(1232, "Only cid references are supported.");
			}
			string contentId = StringHelper.Sy(uri, 4);
			if (StringHelper.ia(contentId))
			{
				Fail(1226, "Bad format, the cid is empty.");
			}
			XmlSignatureHelper.R(cipherReference, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
			var part = FindPart(contentId);
			if (part == null)
			{
				Fail(1225, "Cannot find part with id: " + contentId);
			}
			try
			{
				part.Sp(true);
				part.l(dataType);
				part.u(key, algorithm, boundary);
			}
			catch (System.IO.IOException ex)
			{
				FailWith(1236, ex);
			}
			if (!StringHelper.ia(mimeType))
			{
				part.f(mimeType);
			}
		}
		else
		{
			// Inline ciphertext is decrypted, and the plaintext, as text in the message encoding,
			// replaces the EncryptedData element in the caller.
			return (StringHelper.Sd(XmlSignatureHelper.t(cipherValue, algorithm, key), encoding));
		}
		return "";
	}
	private void DecryptKey(EncryptedKeyData encryptedKey, Envelope cert, string algorithm, ByteBuffer key)
	{
		// Key-wrap algorithms are accepted only with ECDH-ES key agreement; any other agreement
		// method fails with code 1248. All other algorithms go to RSA key transport, using the
		// ciphertext, the digest, the MGF and the OAEP parameters.
		if (!StringHelper.ia(encryptedKey.A) && IsKeyWrapAlgorithm(encryptedKey.A))
		{
			if (StringHelper.SQ(encryptedKey.Q, "http://www.w3.org/2009/xmlenc11#ECDH-ES"))
			{
				DecryptKeyAgreement(encryptedKey, cert, algorithm, key);
				return;
			}
			Fail(1248, "Not supported for KeyAgreementMethod: " + encryptedKey.Q);
			return;
		}
		XmlSignatureHelper.H(encryptedKey.y, encryptedKey.U, cert, encryptedKey.m, encryptedKey.P, key);
	}
	private void DecryptKeyAgreement(EncryptedKeyData encryptedKey, Envelope cert, string algorithm, ByteBuffer key)
	{
		// The bytes decoded from encryptedKey.c are loaded as the originator's EC public key.
		byte[] publicKeyData = StringHelper.l(encryptedKey.c);
		PrivateKey originatorKey = new PrivateKey();
		CertificateHelper.yc(originatorKey, StringHelper.WN(StringHelper.X(publicKeyData, "EC PUBLIC KEY")));
		CurveKey originatorPoint = originatorKey.btf;
		// The curve id from the message is lower-cased and any "urn:oid:" prefix is removed before
		// it is compared with the curve of the originator's key; "urn:oid:X" becomes "X", and a
		// mismatch fails with code 1238.
		string curveOid = encryptedKey.i.ToLower(CultureInfo.InvariantCulture);
		if (curveOid.StartsWith("urn:oid:", StringComparison.Ordinal))
		{
			curveOid = StringHelper.Sy(curveOid, 8);
		}
		if (!StringHelper.SQ(curveOid, originatorPoint.E()))
		{
			Fail(1238, "curve oid not matching");
		}
		var publicContainer = new EcKeyContainer();
		publicContainer.CopyFrom(originatorPoint, false);
		var privateContainer = new EcKeyContainer();
		CurveKey recipientKey = (CurveKey) CertificateHelper.R(cert);
		privateContainer.CopyFrom(recipientKey, true);
		// The shared secret from the recipient's private key and the originator's public key goes
		// through the KDF, producing a key whose length depends on the wrap or content algorithm.
		var derived = DeriveSharedKey(privateContainer, publicContainer, encryptedKey.A, algorithm, encryptedKey.r, encryptedKey.T);
		var keyBytes = new ByteBuffer2();
		// With a key-wrap algorithm, the derived key unwraps the content key taken from the
		// ciphertext, and a failed unwrap gives code 712; otherwise the derived key is the content
		// key itself.
		if (IsKeyWrapAlgorithm(encryptedKey.A))
		{
			var unwrapper = new AesKeyWrap();
			byte[] wrapped = StringHelper.l(encryptedKey.y);
			try
			{
				keyBytes.E(unwrapper.u(derived, wrapped, 0, wrapped.Length));
			}
			catch (System.Exception )
			{
				Fail(712, "Error decrypting: Failed to unwrap AES key.");
			}
		}
		else
		{
			keyBytes.E(derived);
		}
		key.B(keyBytes);
	}
	private EncryptedKeyData ReadEncryptedKey(XmlDocumentReader reader, string path)
	{
		// The shared reader is moved to the EncryptedKey, so callers must position it again before
		// they rely on its current node.
		reader.mY(path);
		XmlNode keyNode = reader.TZ();
		XmlNode method = XmlSignatureHelper.E(keyNode, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#");
		var algorithm = XmlSignatureHelper.l(method, "Algorithm");
		LogDebug("Algorithm: " + algorithm);
		var encryptedKey = new EncryptedKeyData();
		// For key-wrap algorithms, the whole EncryptedKey XML is parsed by a UcV reader, and its b
		// field supplies the key data.
		if (IsKeyWrapAlgorithm(algorithm))
		{
			var keyXml = reader.TO();
			var keyReader = new UcV(null, new object());
			keyReader.mm(true);
			keyReader.hY(keyXml);
			encryptedKey = keyReader.b;
		}
		else
		{
			// RSA transport reads the OAEPparams, the MGF and the digest method. A missing MGF on
			// the two RSA-OAEP URIs defaults to MGF1 with SHA-1.
			string oaepParams = XmlSignatureHelper.C(method, "OAEPparams", "http://www.w3.org/2001/04/xmlenc#");
			var paramsBuffer = new ByteBuffer2();
			if (!StringHelper.ia(oaepParams))
			{
				LogDebug("OAEPparaams: " + oaepParams);
				paramsBuffer.H(oaepParams);
				paramsBuffer.Z();
				paramsBuffer.TC();
			}
			encryptedKey.P = paramsBuffer.N();
			string mgf = XmlSignatureHelper.R(method, "MGF", "http://www.w3.org/2009/xmlenc11#", "Algorithm");
			if (algorithm.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") || algorithm.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep"))
			{
				if (StringHelper.ia(mgf))
				{
					mgf = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
				}
				LogDebug("MGF:" + mgf);
			}
			encryptedKey.m = mgf;
			var keyDigestMethod = XmlSignatureHelper.R(method, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
			LogDebug("DigestMethod: " + keyDigestMethod);
			encryptedKey.U = keyDigestMethod;
		}
		// The CipherValue text becomes the ciphertext for every algorithm.
		string cipherValue = XmlSignatureHelper.C(XmlSignatureHelper.E(keyNode, "CipherValue", "http://www.w3.org/2001/04/xmlenc#"), "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
		LogDebug("CipherValue: " + cipherValue);
		encryptedKey.y = cipherValue;
		return encryptedKey;
	}
	private void VerifyUsernameToken()
	{
		if (usernameTokenPath.f() <= 0)
		{
			return;
		}
		var ns = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		// The UsernameToken is looked up first under the WSS 1.0 secext namespace and then under
		// 1.1, and that namespace is also used for its Username, Password and Nonce children.
		var token = XmlSignatureHelper.E(xml.mH(usernameTokenPath.N()), "UsernameToken", ns);
		if (token == null)
		{
			ns = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
			token = XmlSignatureHelper.E(xml.mH(usernameTokenPath.N()), "UsernameToken", ns);
		}
		if (token == null)
		{
			Fail(1201, "UsernameToken not found.");
		}
		string userName = XmlSignatureHelper.C(token, "Username", ns);
		XmlNode passwordNode = XmlSignatureHelper.E(token, "Password", ns);
		if (passwordNode == null)
		{
			Fail(1201, "Password node not found.");
		}
		XmlNode nonceNode = XmlSignatureHelper.E(token, "Nonce", ns);
		byte[] nonce = Buffers.Empty2;
		if (nonceNode != null)
		{
			var nonceText = XmlSignatureHelper.C(token, "Nonce", ns);
			if (!StringHelper.ia(nonceText))
			{
				var encodingType = XmlSignatureHelper.l(nonceNode, "EncodingType");
				// A Nonce with an unsupported EncodingType fails with code 1201; otherwise its
				// text is decoded into bytes for the digest.
				if (StringHelper.SQ(encodingType, ""))
				{
					nonce = StringHelper.l(nonceText);
				}
				else
				{
					Fail(1201, "Not supported nonce encoding type:" + encodingType);
				}
			}
		}
		string passwordType = XmlSignatureHelper.l(passwordNode, "Type");
		string password = XmlSignatureHelper.C(token, "Password", ns);
		string[] passwords = {
			password
		};
		bool[] accepted = new bool[1];
		// The handler gets a one-element array, so it can put the expected password into
		// passwords[0] and set accepted[0]. With no handler, accepted[0] stays false and the token
		// is rejected.
		NotifyUsernameToken(userName, passwords, passwordType, accepted);
		string message = "UsernameToken not accepted.";
		if (StringHelper.SQ(passwordType, ""))
		{
			string created = XmlSignatureHelper.C(token, "Created", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
			var digest = new ByteBuffer2();
			try
			{
				// In the digest branch, the digest is recomputed from the nonce, Created and
				// passwords[0], which is the value the handler supplied, and comparing it with the
				// password text in the message replaces any acceptance the handler set.
				ComputePasswordDigest(nonce, created, passwords[0], digest);
			}
			catch (System.Security.Cryptography.CryptographicException )
			{
				Fail(1237, "Cannot calculate password digest.");
			}
			accepted[0] = digest.ToString().Equals(password);
			message = "Password digest does not match, probably the password is incorrect.";
		}
		if (!accepted[0])
		{
			Fail(1242, message);
		}
	}
	/// <summary>
	/// Walks the children of path, decrypting nested EncryptedData in place. It returns the
	/// element's new XML when something changed and an empty string otherwise.
	/// </summary>
	private string DecryptChildren(string path)
	{
		if (!xml.mn(path))
		{
			return "";
		}
		bool changed = false;
		bool retry = false;
		do
		{
			retry = (false);
			xml.mY(path);
			for (var index = 0; index < xml.TK(); index++)
			{
				XmlNode child = (XmlNode) xml.TC()[index];
				if (child.hD("EncryptedData"))
				{
					if (logLevel >= 2)
					{
						LogDebug("Found:" + child.f());
					}
					var start = child.S();
					var end = child.u();
					if (logLevel >= 2)
					{
						LogDebug("Before decrypt:" + child.f() + ":" + xml.GJ(start, end));
					}
					var plain = this.DecryptData(child);
					if (logLevel >= 2)
					{
						LogDebug("After decrypt:" + child.f() + ":" + plain);
					}
					var soap = rootSoap.X();
					// The element text is replaced in rootSoap and the text is parsed again.
					// Replace swaps every occurrence of that exact text.
					soap = soap.Replace(xml.GJ(start, end), plain);
					rootSoap.C(soap);
					decrypted = true;
					LoadRootSoap();
					// After a reparse the child list and offsets are stale, so the scan starts
					// over from the first child.
					retry = (true);
					changed = (true);
					break;
				}
				else
				{
					if (!StringHelper.ia(DecryptChildren(child.f())))
					{
						decrypted = true;
						retry = (true);
						changed = (true);
						break;
					}
					// The recursive call moved the reader, so it is moved back to path before the
					// next child is read.
					xml.mY(path);
				}
			}
		}
		while (retry);
		if (changed)
		{
			xml.mY(path);
			return (xml.TO());
		}
		return "";
	}
	private void DecryptAll(string path)
	{
		// Decrypts the first EncryptedData at path, reparses, and repeats until that path no
		// longer matches anything.
		while (true)
		{
			if (!xml.mn(path))
			{
				break;
			}
			XmlNode data = xml.mH(path);
			LogDebug("Decrypt " + data.f());
			string plain = (DecryptData(data));
			string soap = (rootSoap.X());
			soap = soap.Replace(xml.GJ(data.S(), data.u()), plain);
			rootSoap.C(soap);
			decrypted = true;
			LoadRootSoap();
		}
	}
	/// <summary>
	/// Verifies and decrypts the security header of the loaded message.
	/// </summary>
	public void Process()
	{
		// Steps run in this order: UsernameToken, token and key collection, decryption, then
		// signature checks, so signatures are verified over the decrypted text.
		if (usernameTokenPath.f() > 0)
		{
			VerifyUsernameToken();
		}
		if (securityPath.f() <= 0)
		{
			return;
		}
		tokenIds.Clear();
		tokenValueTypes.Clear();
		tokenValues.Clear();
		// Tokens are collected before any decryption or signature check, because
		// FindReferencedCertificate looks up KeyInfo references in these lists.
		ObjectList2 tokens = XmlSignatureHelper.K(xml.mH(securityPath.N()), "BinarySecurityToken", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
		for (var index = 0; index < tokens.Count; index++)
		{
			XmlNode token = (XmlNode) tokens[index];
			tokenIds.Add(XmlSignatureHelper.A(token, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
			tokenValueTypes.Add(XmlSignatureHelper.l(token, "ValueType"));
			tokenValues.Add(token.Sr());
		}
		encryptedKeyIds.Clear();
		decryptedKeys.Clear();
		encryptedKeyPaths.Clear();
		ObjectList2 encryptedKeys = XmlSignatureHelper.K(xml.mH(securityPath.N()), "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
		for (var index = 0; index < encryptedKeys.Count; index++)
		{
			XmlNode encryptedKey = (XmlNode) encryptedKeys[index];
			// Key paths count from 1, so the second EncryptedKey gets securityPath +
			// "/EncryptedKey[2]".
			string keyPath = securityPath.N() + "/EncryptedKey[" + (index + 1) + "]";
			encryptedKeyPaths.Add(keyPath);
			encryptedKeyIds.Add(XmlSignatureHelper.l(encryptedKey, "Id"));
			// A null placeholder keeps decryptedKeys the same length as the other key lists until
			// the key is first decrypted.
			decryptedKeys.Add(null);
		}
		if (!StringHelper.ia(requiredElement))
		{
			if (!xml.mn(requiredElement))
			{
				LogDebug("The " + requiredElement + "is not found, let's try decrypt it");
				// If the required element is missing, trailing slashes are removed and the
				// EncryptedData under its parent is decrypted. For example,
				// "/Envelope/Header/Foo/" leads to decrypting "/Envelope/Header/EncryptedData",
				// and if Foo is still missing, the call fails with code 1201.
				string elementPath = requiredElement;
				var slash = elementPath.LastIndexOf("/", StringComparison.Ordinal);
				while (slash == elementPath.Length - 1)
				{
					elementPath = StringHelper.Mc(elementPath, 0, slash);
					slash = elementPath.LastIndexOf("/", StringComparison.Ordinal);
				}
				string parentPath = "";
				if (slash >= 0)
				{
					parentPath = StringHelper.Mc(elementPath, 0, slash);
				}
				if (!StringHelper.ia(parentPath))
				{
					DecryptAll(parentPath + "/EncryptedData");
					if (!xml.mn(requiredElement))
					{
						LogDebug("Cannot decrypt for " + requiredElement + " node");
						throw new ProtocolException(1201, "There is no " + requiredElement + " element.");
					}
				}
			}
			// EncryptedData nested inside the required element is decrypted as well.
			string decryptedHeader = DecryptChildren(requiredElement);
			if (logLevel >= 2)
			{
				LogDebug("decryptedHeader:" + decryptedHeader);
			}
		}
		// Encrypted data directly in the envelope, in the body and in the security header is
		// decrypted, in that order.
		DecryptAll("/Envelope/EncryptedData");
		DecryptAll("/Envelope/Body/EncryptedData");
		DecryptAll(securityPath.N() + "/EncryptedData");
		if (logLevel >= 2)
		{
			logWriter.H(".decrypted", rootSoap.K());
		}
		xml.mY(securityPath.N());
		remainingHeaders.Clear();
		var signatureCount = 0;
		// Signatures are numbered by how often they occur among the Security header's children,
		// giving the Signature[n] path that TransformSignature uses to canonicalize its
		// SignedInfo.
		for (var index = 0; index < xml.TK(); index++)
		{
			XmlNode child = (XmlNode) xml.TC()[index];
			if (child.hD("Signature"))
			{
				signatureCount++;
				string signaturePath = securityPath.N() + "/Signature[" + signatureCount + "]";
				VerifySignature(child, signaturePath);
				signatureFound = true;
			}
			else
			{
				if (!child.hD("BinarySecurityToken") && !child.hD("EncryptedKey") && !child.hD("EncryptedData"))
				{
					// Other children, such as a Timestamp, are kept as raw XML for callers to
					// inspect.
					remainingHeaders.Add(xml.GJ(child.S(), child.u()));
				}
			}
		}
	}
	/// <summary>
	/// Finds the MIME part with the given content id.
	/// </summary>
	/// <param name="b">The b.</param>
	/// <returns></returns>
	public MimePart FindPart(string b)
	{
		// Looks in the body part and the stored parts first. Stored parts for which K() is false
		// are read to their end, so the stream is past them before new parts are pulled.
		if (bodyPart != null && bodyPart.t(b))
		{
			return bodyPart;
		}
		for (var index = 0; index < parts.Count; index++)
		{
			MimePart existing = (MimePart) parts[index];
			if (existing.t(b))
			{
				return existing;
			}
			if (!existing.K())
			{
				try
				{
					ReadPartContent(existing, mimeStream, boundary);
				}
				catch (System.IO.IOException ex)
				{
					FailWith(1224, ex);
				}
			}
		}
		MimePart part;
		// New parts are pulled from the stream and read in full until one matches b. The method
		// returns null when no further part can be found or its headers cannot be read.
		do
		{
			part = null;
			try
			{
				part = new MimePart();
				part.S(partOptions.N());
			}
			catch (System.IO.IOException ex)
			{
				FailWith(1224, ex);
			}
			if (!FindNextPart() || !ReadPartHeaders(part))
			{
				return null;
			}
			try
			{
				ReadPartContent(part, mimeStream, boundary);
			}
			catch (System.IO.IOException ex)
			{
				FailWith(1224, ex);
			}
			// The body part found before bodyPart is set is not stored in parts, because the
			// caller keeps it as bodyPart.
			if (bodyPart != null || !part.t(startId.N()))
			{
				parts.Add(part);
			}
		}
		while (!part.t(b));
		return part;
	}
	/// <summary>
	/// Obtains the header content.
	/// </summary>
	/// <returns></returns>
	public string GetHeader()
	{
		return (headerContent.X());
	}
	/// <summary>
	/// Sets up the header with the given content.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetHeader(string b)
	{
		// The header payload is stored, and the Id, ID or id attribute of its root, tried in that
		// order, is added to the header ids.
		headerContent.t(encoding);
		headerContent.C(b);
		if (!StringHelper.ia(b))
		{
			var reader = new XmlDocumentReader(null, new object());
			reader.mm(true);
			reader.hY(b);
			string id = XmlSignatureHelper.l(reader.mH("/"), "Id");
			if (StringHelper.ia(id))
			{
				id = XmlSignatureHelper.l(reader.mH("/"), "ID");
			}
			if (StringHelper.ia(id))
			{
				id = XmlSignatureHelper.l(reader.mH("/"), "id");
			}
			AddHeaderId(id);
		}
	}
	/// <summary>
	/// Obtains the body content.
	/// </summary>
	/// <returns></returns>
	public byte[] GetBody()
	{
		return (bodyContent.K());
	}
	/// <summary>
	/// Sets up the body with the given content.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetBody(string b)
	{
		bodyContent.t(encoding);
		bodyContent.C(b);
	}
	/// <summary>
	/// Copies the security node path into the given buffer.
	/// </summary>
	/// <param name="b">The b.</param>
	public void CopySecurityPath(ByteBuffer2 b)
	{
		b.NT(securityPath);
	}
	/// <summary>
	/// Sets the part options.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetPartOptions(string b)
	{
		partOptions.H(b);
	}
	/// <summary>
	/// Adds a header id.
	/// </summary>
	/// <param name="b">The b.</param>
	public void AddHeaderId(string b)
	{
		headerIds.H(b);
	}
	/// <summary>
	/// Obtains the SOAP prefix.
	/// </summary>
	/// <returns></returns>
	public string GetSoapPrefix()
	{
		return (soapPrefix);
	}
	/// <summary>
	/// Sets the SOAP prefix.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetSoapPrefix(string b)
	{
		soapPrefix = (b);
	}
	/// <summary>
	/// Obtains the SOAP version.
	/// </summary>
	/// <returns></returns>
	public int GetSoapVersion()
	{
		return (soapVersion);
	}
	/// <summary>
	/// Sets the SOAP version.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetSoapVersion(int b)
	{
		soapVersion = (b);
	}
	/// <summary>
	/// Sets up the digest method with the given value.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetDigestMethod(string b)
	{
		// URIs are kept as given; other names go to XmlProcessorBase.i, and the text it writes
		// into the buffer becomes the digest method.
		if (b.StartsWith("http://", StringComparison.Ordinal))
		{
			digestMethod = (b);
			return;
		}
		var uri = new ByteBuffer2();
		var processor = new XmlProcessorBase((object) null, new object());
		processor.i(b, uri);
		digestMethod = uri.N();
	}
	/// <summary>
	/// Obtains the signature method.
	/// </summary>
	/// <returns></returns>
	public string GetSignatureMethod()
	{
		return signatureMethod;
	}
	/// <summary>
	/// Sets the signature method.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetSignatureMethod(string b)
	{
		string name = b;
		if (name.StartsWith("http://", StringComparison.Ordinal))
		{
			signatureMethod = name;
			return;
		}
		// Names are lower-cased, and hash names or OIDs become RSA names, for example "SHA-256"
		// becomes "RSA-SHA256"; unknown names are passed on as they are. A failed conversion
		// throws code 601 and leaves the field unchanged.
		name = name.ToLower(CultureInfo.InvariantCulture);
		if (name.Equals(""))
		{
			name = "";
		}
		else if (name.Equals("sha1") || name.Equals("sha-1") || name.Equals("1.3.14.3.2.26"))
		{
			name = "RSA-SHA1";
		}
		else if (name.Equals("md5") || name.Equals("1.2.840.113549.2.5"))
		{
			name = "RSA-MD5";
		}
		else if (name.Equals("sha-256") || name.Equals("sha256") || name.Equals("2.16.840.1.101.3.4.2.1"))
		{
			name = "RSA-SHA256";
		}
		else if (name.Equals("sha-384") || name.Equals("sha384") || name.Equals("2.16.840.1.101.3.4.2.2"))
		{
			name = "RSA-SHA384";
		}
		else if (name.Equals("sha-512") || name.Equals("sha512") || name.Equals("2.16.840.1.101.3.4.2.3"))
		{
			name = "RSA-SHA512";
		}
		else if (name.Equals("sha-224") || name.Equals("sha224") || name.Equals("2.16.840.1.101.3.4.2.4"))
		{
			name = "RSA-SHA224";
		}
		var uri = new ByteBuffer2();
		var processor = new XmlProcessorBase((object) null, new object());
		processor.f(name, uri);
		if (uri.f() == 0)
		{
			throw new ProtocolException(601, "Unsupported signature algorithm.");
		}
		signatureMethod = uri.N();
	}
	private string ComputeReferenceDigest(string soap, string referenceId, string transform, string prefixList, string referenceDigestMethod, string envelopeStart, string envelopeEnd)
	{
		LogDebug("RefDigest, rid=" + referenceId);
		LogDebug("RefDigest, transform=" + transform);
		LogDebug("RefDigest, pref=" + prefixList);
		// The element is selected by its Id attribute, and by the lowercase id attribute when that
		// gives nothing, then transformed with the given algorithm and inclusive prefix list.
		string transformed = XmlSignatureHelper.H(soap, "@Id=" + referenceId, transform, prefixList);
		if (StringHelper.ia(transformed))
		{
			transformed = XmlSignatureHelper.H(soap, "@id=" + referenceId, transform, prefixList);
		}
		LogDebug("RefDigest, transformedref=" + transformed);
		string hash = null;
		try
		{
			// The transformed text is encoded with the message encoding and hashed with the
			// algorithm named after '#' in the digest method URI; for example, #sha256 gives
			// sha256.
			hash = XmlSignatureHelper.H(StringHelper.Sj(transformed, encoding), StringHelper.Sy(referenceDigestMethod, referenceDigestMethod.IndexOf('#') + 1));
		}
		catch (System.Security.Cryptography.CryptographicException ex)
		{
			FailWith(1237, ex);
		}
		LogDebug("RefDigest, hash=" + hash);
		return hash;
	}
	private string TransformSignature(string transform, string prefixList, string signaturePath, string signMethod, Envelope cert)
	{
		LogDebug("TransformSignature, transform=" + transform);
		LogDebug("TransformSignature, pref=" + prefixList);
		string transformed = null;
		LogDebug("TransformSignature, path2Signature=" + signaturePath);
		LogDebug("TransformSignature, signMethod=" + signMethod);
		// The SignedInfo under the signature path is canonicalized from the current rootSoap text.
		// With a sign method and certificate, the canonical text is also signed, and failures give
		// code 1233.
		transformed = XmlSignatureHelper.H(rootSoap.X(), signaturePath + "/SignedInfo", transform, prefixList);
		LogDebug("TransformSignature, tranformedSig=" + transformed);
		if (StringHelper.ia(signMethod))
		{
			return transformed;
		}
		try
		{
			return XmlSignatureHelper.i(transformed, cert, signMethod);
		}
		catch (System.Exception ex)
		{
			FailWith(1233, ex);
			return "";
		}
	}
	private static void ComputePasswordDigest(byte[] nonce, string created, string password, ByteBuffer2 result)
	{
		// Builds the UsernameToken Profile PasswordDigest input as nonce bytes, then UTF-8
		// Created, then UTF-8 password, and hashes it with SHA-1.
		var data = new ByteBuffer2();
		data.C(nonce);
		data.C(StringHelper.EncodeUtf8(created));
		data.C(StringHelper.EncodeUtf8(password));
		result.H(XmlSignatureHelper.H(data.C(), "SHA1"));
	}
	private static int GetKeyWrapSize(string b)
	{
		if (StringHelper.SQ(b, ""))
		{
			// Sizes are in bytes, because DeriveSharedKey multiplies the key length by 8 to get
			// bits.
			return 16;
		}
		if (StringHelper.SQ(b, ""))
		{
			return 32;
		}
		if (StringHelper.SQ(b, ""))
		{
			return 24;
		}
		return 0;
	}
	private static int GetKeyLength(string agreementMethod, string algorithm)
	{
		// Key-wrap methods take their size from the wrap algorithm; otherwise the length of the
		// content algorithm's key is used.
		if (IsKeyWrapAlgorithm(agreementMethod))
		{
			return GetKeyWrapSize(agreementMethod);
		}
		return XmlSignatureHelper.v(algorithm);
	}
	private byte[] DeriveSharedKey(EcKeyContainer privateKey, EcKeyContainer publicKey, string agreementMethod, string algorithm, string derivationMethod, string kdfDigest)
	{
		var provider = new EcKeyProvider(null, new object());
		if (StringHelper.SQ(derivationMethod, ""))
		{
			provider.SetAlgorithmId(13);
			if (!StringHelper.ia(kdfDigest))
			{
				var processor = new XmlProcessorBase();
				var hashName = new ByteBuffer2();
				processor.l(kdfDigest, hashName);
				provider.SetConcatHashAlgorithm(hashName.ToString());
			}
		}
		else
		{
			// Only the one key derivation method accepted above is supported; any other fails with
			// code 1249.
			Fail(1249, "Not supported KeyDerivationMethod: " + derivationMethod);
		}
		// AlgorithmID, PartyUInfo and PartyVInfo are each given a one-byte buffer holding '\0'.
		var zero = new ByteBuffer2();
		zero.Nx(1);
		zero.W(0, '\0');
		provider.SetConcatAlgorithmBytes(zero.C());
		provider.SetConcatPartyUBytes(zero.C());
		provider.SetConcatPartyVBytes(zero.C());
		var keyLength = GetKeyLength(agreementMethod, algorithm);
		byte[] keyBits = new byte[4];
		// SuppPubInfo is the key length in bits as a 4-byte big-endian value; for example, a
		// 16-byte key gives 128, which is 00 00 00 80.
		int bits = keyLength * 8;
		keyBits[0] = (byte) (bits >> 24 & 0xFF);
		keyBits[1] = (byte) (bits >> 16 & 0xFF);
		keyBits[2] = (byte) (bits >> 8 & 0xFF);
		keyBits[3] = (byte) (bits & 0xFF);
		provider.SetConcatSuppPubBytes(keyBits);
		provider.SetConcatSuppPrivBytes(null);
		provider.SetKeyContainer(privateKey);
		provider.SetRecipientKeyContainer(publicKey);
		provider.DeriveKey();
		return (provider.GetOutput());
	}
	private static bool IsKeyWrapAlgorithm(string b)
	{
		return (StringHelper.SQ(b, "") || StringHelper.SQ(b, "") || StringHelper.SQ(b, ""));
	}
	/// <summary>
	/// Returns whether logging of the given category is enabled.
	/// </summary>
	/// <param name="b">The b.</param>
	/// <returns></returns>
	public bool ShouldLog(string b)
	{
		string category = b;
		// Without a log writer, no category is enabled.
		if (logWriter == null)
		{
			return (false);
		}
		category = category.ToLower(CultureInfo.InvariantCulture);
		string filter = logFilter.ToLower(CultureInfo.InvariantCulture);
		string all = "all".ToLower(CultureInfo.InvariantCulture);
		// The match is by substring with no case, so a filter of "incomingmessage" also enables
		// the "Incoming" category.
		return filter.IndexOf(all, StringComparison.Ordinal) != -1 || filter.IndexOf(category, StringComparison.Ordinal) != -1;
	}
	/// <summary>
	/// Sets up the log level with the given value.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetLogLevel(int b)
	{
		logLevel = (b);
	}
	/// <summary>
	/// Returns if there is signature found.
	/// </summary>
	/// <returns></returns>
	public bool HasSignature()
	{
		return (signatureFound);
	}
	/// <summary>
	/// Returns whether encrypted content was decrypted.
	/// </summary>
	/// <returns></returns>
	public bool IsDecrypted()
	{
		return (decrypted);
	}
	/// <summary>
	/// Returns the body mime part.
	/// </summary>
	/// <returns></returns>
	public MimePart GetBodyPart()
	{
		return bodyPart;
	}
	/// <summary>
	/// Sets up the first auxiliary value.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetAuxValue1(string b)
	{
		this.auxValue1 = b;
	}
	/// <summary>
	/// Sets up the second auxiliary value.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetAuxValue2(string b)
	{
		auxValue2 = b;
	}
	/// <summary>
	/// Sets the actor of the security header holding the username token.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetUsernameTokenActor(string b)
	{
		usernameTokenActor = b;
	}
	/// <summary>
	/// Sets the auxiliary number.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetAuxNumber(int b)
	{
		auxNumber = b;
	}
	/// <summary>
	/// Returns whether has nonce in password digest.
	/// </summary>
	/// <returns></returns>
	public bool GetUsePasswordNonce()
	{
		return usePasswordNonce;
	}
	/// <summary>
	/// Sets whether the nonce is used in the password digest.
	/// </summary>
	/// <param name="b">The b.</param>
	public void SetUsePasswordNonce(bool b)
	{
		usePasswordNonce = b;
	}
	private void LogDebug(string message)
	{
		// Debug messages need logLevel 2 or more, info messages 1 or more, and error messages 0 or
		// more. The file gets them only when the "log" category is enabled, while the event
		// handler gets every message that passes the level check.
		if (logLevel < 2)
		{
			return;
		}
		if (ShouldLog("log"))
		{

			logWriter.S(".log", "[DEBUG]" + message + "\r\n");
		}
		FireLog("DEBUG", message);
	}
	private void LogInfo(string message)
	{
		if (logLevel < 1)
		{
			return;
		}
		if (ShouldLog("log"))
		{

			logWriter.S(".log", "[INFO]" + message + "\r\n");
		}
		FireLog("INFO", message);
	}
	private void LogError(string message)
	{
		if (logLevel < 0)
		{
			return;
		}
		if (ShouldLog("log"))
		{

			logWriter.S(".log", "[ERROR]" + message + "\r\n");
		}
		FireLog("ERROR", message);
	}
	private void LogErrorStream(ByteSink stream)
	{
		if (logLevel < 0)
		{
			return;
		}
		string text = "";
		if (stream != null)
		{
			// The stream is read in 3 KiB chunks into one text, which goes to the log file and the
			// event handler.
			var buffer = new byte[3072];
			do
			{
				if (stream.JI(buffer) <= 0)
				{
					break;
				}
				text += StringHelper.j(buffer);
			}
			while (stream.hO() > 0);
		}
		if (ShouldLog("log"))
		{

			logWriter.S(".log", "[ERROR]\r\n" + text + "\r\n");
		}
		FireLog("ERROR", text);
	}
	/// <summary>
	/// Every caller relies on this never returning normally, since the message is logged and then
	/// thrown.
	/// </summary>
	private void Fail(int code, string message)
	{
		LogError(message);
		throw new ProtocolException(code, message);
	}
	private void FailWith(int code, System.Exception ex)
	{
		// Only the exception message is kept; the new ProtocolException carries the given code.
		Fail(code, ex.Message);
	}
	/// <summary>
	/// Set the error message and code
	/// </summary>
	/// <param name="b">The code</param>
	/// <param name="e">The message</param>
	public void ReportError(int b, string e)
	{
		// Formats "Error[code]: message" at info level before handing the error to OnError.
		var text = new ByteBuffer2();
		text.H("Error[");
		text.d(b);
		text.N("]: ");
		text.N(e);
		LogInfo(text.N());
		OnError(b, e);
	}
	private string GetKeyIdentifier(XmlNode keyInfo)
	{
		string result = "";
		if (keyInfo == null)
		{
			return (result);
		}
		// The KeyIdentifier is looked up first under the WSS 1.1 secext namespace and then under
		// 1.0.
		XmlNode identifier = XmlSignatureHelper.E(keyInfo, "KeyId" + "entifier", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd");
		if (identifier == null)
		{
			identifier = XmlSignatureHelper.E(keyInfo, "KeyId" + "entifier", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
		}
		if (identifier != null)
		{
			string value = identifier.Sr();
			var encodingType = XmlSignatureHelper.l(identifier, "Encoding" + "Type");
			// Only the Base64Binary encoding type is accepted, and any other fails with code 1244.
			// The decoded bytes are converted by ConversionHelper.N into the returned text.
			if (!encodingType.Equals("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#" + "Base64Binary"))
			{
				Fail(1244, ("Key" + "Identifier encoding type not supported:") + encodingType);
			}
            var hex = new ByteBuffer2();
			byte[] raw = StringHelper.l(value);
			ConversionHelper.N(raw, raw.Length, hex);
			return (hex.N());
		}
		return (result);
	}
	/// <summary>
	/// Resolves the certificate from a wsse:Reference to a BinarySecurityToken of the security header.
	/// </summary>
	/// <param name="keyInfo">The key info.</param>
	/// <returns></returns>
	private Envelope FindReferencedCertificate(XmlNode keyInfo)
	{
		// Without a wsse:Reference this returns null, so callers fall back to the X509Data values
		// in KeyInfo.
		XmlNode reference = XmlSignatureHelper.E(keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
		if (reference == null)
		{
			return null;
		}
		string uri = XmlSignatureHelper.l(reference, "URI");
		string valueType = XmlSignatureHelper.l(reference, "ValueType");
		// Only local "#id" references with no value type, an X509v3 type or an X509PKIPathv1 type
		// are accepted; anything else fails with code 1238.
		if (!uri.StartsWith("#", StringComparison.Ordinal))
		{
			Fail(1238, "The key reference URI is not supported: " + uri);
		}
		if (!StringHelper.ia(valueType) && !"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(valueType) && !"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(valueType))
		{
			Fail(1238, "The key reference type is not supported: " + valueType);
		}
		string tokenValue = null;
		string tokenType = "";
		string tokenId = StringHelper.Sy(uri, 1);
		// The id is looked up in the BinarySecurityToken lists that Process filled, so this
		// depends on Process having collected them first.
		for (var index = 0; index < tokenIds.Count; index++)
		{
			if (((string) tokenIds[index]).Equals(tokenId))
			{
				tokenValue = ((string) tokenValues[index]);
				tokenType = ((string) tokenValueTypes[index]);
				break;
			}
		}
		if (StringHelper.ia(tokenValue))
		{
			Fail(1238, "Cannot find the binary token for id: " + tokenId);
		}
		if (!StringHelper.ia(tokenType) && !"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(tokenType) && !"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(tokenType))
		{
			Fail(1238, "The key reference type is not supported: " + tokenType);
		}
		// The value types of the reference and of the token must agree when both are given, and at
		// least one must be given.
		if (!StringHelper.ia(valueType) && !valueType.Equals(tokenType))
		{
			Fail(1238, "The binary token value type is not correct, expected:" + valueType + ", but was: " + tokenType);
		}
		if (StringHelper.ia(valueType) && StringHelper.ia(tokenType))
		{
			Fail(1238, "The key reference type is not specified.");
		}
		byte[] tokenBytes = StringHelper.l(tokenValue);
		// A PKIPath token is converted before the certificate is built; any other token is used as
		// a single certificate.
		if ("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(valueType))
		{
			return new Envelope(7, CertificateHelper.qS(tokenBytes), "", "*");
		}
		return new Envelope(tokenBytes);
	}
	private void NotifyRecipientKeyInfo(int index, string algorithm)
	{
		XmlNode keyInfo = XmlSignatureHelper.E(xml.mH(((string) encryptedKeyPaths[index])), "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
		LogDebug("Recipient Key info:");
		LogDebug(xml.GJ(keyInfo.S(), keyInfo.u()));
		// The referenced certificate is resolved even without a handler, so a bad reference fails
		// decryption in either case.
		Envelope referenced = FindReferencedCertificate(keyInfo);
		if (eventHandler != null)
		{
			string issuer = XmlSignatureHelper.C(keyInfo, "X509" + "IssuerName", "http://www.w3.org/2000/09/xmldsig#");
			string serial = XmlSignatureHelper.C(keyInfo, "X509" + "SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
			// A certificate from a referenced token takes the place of the X509Data issuer and
			// serial number sent to the handler.
			if (referenced != null)
			{
				issuer = referenced.IU();
				serial = referenced.xD();
			}
			eventHandler.rD(issuer, serial, GetKeyIdentifier(keyInfo), algorithm);
		}
	}
	private void NotifySignerKeyInfo(XmlNode keyInfo)
	{
		LogDebug("Signer Key info:");
		LogDebug(xml.GJ(keyInfo.S(), keyInfo.u()));
		Envelope referenced = FindReferencedCertificate(keyInfo);
		if (eventHandler != null)
		{
			string issuer = XmlSignatureHelper.C(keyInfo, "X509" + "IssuerName", "http://www.w3.org/2000/09/xmldsig#");
			string serial = XmlSignatureHelper.C(keyInfo, "X509" + "SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
			byte[] encoded = Buffers.Empty2;
			if (referenced != null)
			{
				issuer = referenced.IU();
				serial = referenced.xD();
				encoded = referenced.Ix();
			}
			eventHandler.rz(issuer, serial, GetKeyIdentifier(keyInfo), encoded);
			// When the caller set no signer certificate, the referenced one is used; this happens
			// only when a handler is attached.
			if (GetSignerCertificate() == null)
			{
				SetSignerCertificate(referenced);
			}
		}
	}
	private void NotifyUsernameToken(string userName, string[] passwords, string passwordType, bool[] accepted)
	{
		if (eventHandler != null)
		{
			// The handler can change passwords[0] and accepted[0], and VerifyUsernameToken then
			// reads both.
			eventHandler.Va(userName, passwords, passwordType, accepted);
		}
	}
	private void FireLog(string level, string message)
	{
		if (eventHandler != null)
		{
			eventHandler.Mr(level, message);
		}
	}
}
}
