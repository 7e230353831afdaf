/*
 * Holds the options and per-run state for checking a JWS. The header sits in an EncryptionState,
 * alongside the payload, signature, key data and the list of signatures. Options are read or
 * written by name in GetSetOption. Status, certificate and verification events go to a
 * VerificationListener if the constructor received one. ClearState resets per-run data and the
 * algorithm. Option defaults set after it in the constructor, such as SSL flags 16 and
 * certificate-chain validation on, survive ResetState.
 */
namespace DataAccess
{
	internal partial class JwsVerifier : EmptyBytes
	{
		private bool verified;
		private int algorithm;
		private CertificateHandle certificate;
		private bool inProgress;
		private bool finished;
		protected internal VerificationListener listener;
		private bool closeInputAfterProcess;
		private bool closeOutputAfterProcess;
		private int keyEncoding;
		private int serializationType;
		private bool strictValidation;
		private bool validateCertChain;
		private int sslFlags;
		private EncryptionState state = new EncryptionState();
		private ByteBuffer2 signature = new ByteBuffer2();
		private ByteBuffer2 keyData = new ByteBuffer2();
		private ByteBuffer2 payloadOutput = new ByteBuffer2();
		private ByteBuffer2 encodedInput = new ByteBuffer2();
		/// <summary>
		/// Text of the AllowedSigningAlgorithms option, stored as given. The constructor starts it
		/// with a call to l().
		/// </summary>
		private ByteBuffer2 allowedAlgorithms = new ByteBuffer2();
		private DigestState payload = new DigestState();
		private ObjectList3 signatures = new ObjectList3();

		public JwsVerifier(object listenerObject, object owner) : base(owner)
		{
			if (listenerObject is VerificationListener) {
				listener = (VerificationListener)listenerObject;
			}
			ClearState();
			serializationType = 0;
			keyEncoding = 0;
			sslFlags = 16;
			closeInputAfterProcess = true;
			closeOutputAfterProcess = true;
			strictValidation = false;
			validateCertChain = true;
			allowedAlgorithms.l();
		}

		public void SetKeyId(string keyId)
		{
			((JoseHeaderBase)state.header).SetKeyId(keyId);
		}

		public void SetAlgorithm(int value)
		{
			// The value is stored here and in the header.
			algorithm = value;
			state.header.n(value);
		}

		public void SetPolicy(int value)
		{
			state.header.h(value);
		}

		public int GetCompressionCode()
		{
			return state.header.h();
		}

		public void SetIssuerCert(string text)
		{
			state.header.f(text);
		}

		public string GetIssuer()
		{
			return state.header.b();
		}

		public void AppendPayload(byte[] data)
		{
			payload.PQ(data);
		}

		public int GetSslFlags()
		{
			return sslFlags;
		}

		public bool IsValidating()
		{
			return validateCertChain;
		}

		public void SetValidateCertChain(bool value)
		{
			validateCertChain = value;
		}

		public void AddRootCertificate(string text)
		{
			state.header.AddNamedPart(text);
		}

		public void ResetState()
		{
			ClearState();
		}

		protected internal virtual string GetSetOption(SettingRequest request)
		{
			// For each known name, a true request.S() returns the current value as text. Otherwise
			// the request value is stored and "" is returned.
			if (request.a("SerializationType")) {
				if (request.S()) {
					return string.Concat(serializationType);
				}
				serializationType = request.J();
			} else if (request.a("StrictValidation")) {
				if (request.S()) {
					return strictValidation.ToString();
				}
				strictValidation = request.b();
			} else if (request.a("AllowedSigningAlgorithms")) {
				if (request.S()) {
					return allowedAlgorithms.f();
				}
				allowedAlgorithms.M(request.T());
			} else if (request.a("ValidateCertChain")) {
				if (request.S()) {
					return IsValidating().ToString();
				}
				SetValidateCertChain(request.b());
			} else {
				// RawHeader is read-only and returns the header's string form.
				if (request.a("RawHeader") && request.S()) {
					return state.header.ToString();
				}
				if (request.a("CloseInputStreamAfterProcess")) {
					if (request.S()) {
						return closeInputAfterProcess.ToString();
					}
					closeInputAfterProcess = request.b();
				} else if (request.a("CloseOutputStreamAfterProcess")) {
					if (request.S()) {
						return closeOutputAfterProcess.ToString();
					}
					closeOutputAfterProcess = request.b();
				} else if (request.a("KeyEncoding")) {
					if (request.S()) {
						return string.Concat(keyEncoding);
					}
					keyEncoding = request.J();
				} else if (request.a("SSLSecurityFlags")) {
					if (request.S()) {
						return string.Concat(GetSslFlags());
					}
					sslFlags = request.J();
				} else if (!request.S() && request.a("AddRootCertificate")) {
					AddRootCertificate(request.T());
				} else if (request.a("IssuerCerts")) {
					if (request.S()) {
						return GetIssuer();
					}
					SetIssuerCert(request.T());
				} else if (request.a("IncludeCertificateFormat")) {
					// IncludeCertificateFormat reads through GetCompressionCode and writes through
					// SetPolicy, which both reach header.h.
					if (request.S()) {
						return string.Concat(GetCompressionCode());
					}
					SetPolicy(request.J());
				} else {
					return base.Qj(request);
				}
			}
			return "";
		}

		/// <summary>
		/// Resets per-run data only. Serialization type, key encoding, SSL flags, strict and chain
		/// validation, close flags and allowed algorithms keep their values.
		/// </summary>
		private void ClearState()
		{
			signature.l();
			keyData.l();
			payloadOutput.l();
			encodedInput.l();
			state.Reset();
			payload.o();
			signatures.Clear();
			algorithm = 0;
			verified = false;
			inProgress = false;
			finished = false;
			certificate = null;
		}

		public virtual void ReportStatus(int code, string message)
		{
			// Listener callbacks are skipped when the constructor received no
			// VerificationListener.
			if (listener != null) {
				listener.q(code, message);
			}
		}

		public virtual void OnCertificateEvent(string first, string second)
		{
			if (listener != null) {
				listener.c(first, second);
			}
		}

		public virtual void OnVerificationEvent(string first, string second, int value)
		{
			if (listener != null) {
				listener.V(first, second, value);
			}
		}
	}
}
