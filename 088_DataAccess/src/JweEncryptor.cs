/*
 * Holds the options and per-run state for producing a JWE. Header parameters such as key id,
 * algorithm code, policy, compression and party info live in buffers.headerState. Options are read
 * or written by name through GetSetOption. Status, recipient and part events go to an
 * EncryptionListener when the constructor received one. ClearState empties per-run data, and the
 * constructor then sets option defaults that Restart leaves alone.
 */
namespace DataAccess
{
	internal partial class JweEncryptor : EmptyBytes
	{
		private bool started;
		private CertificateHandle certificate;
		private int policy;
		private int algorithmCode;
		private bool inProgress;
		private bool finished;
		protected internal EncryptionListener listener;
		private bool closeInputAfterProcess;
		private bool closeOutputAfterProcess;
		private int keyEncoding;
		private int serializationMethod;
		/// <summary>
		/// The defaults are 16 bytes of PBES2 salt and 1000 iterations. Only the constructor and
		/// GetSetOption assign them.
		/// </summary>
		private int saltLength;
		private int iterationCount;
		private bool strictValidation;
		private bool optionFlag;
		/// <summary>
		/// Header, payload, IV, tag and AAD buffers, all reset together by ResetAll.
		/// </summary>
		private ProtectedBuffers buffers = new ProtectedBuffers();
		private ByteBuffer2 encodedOutput = new ByteBuffer2();
		private ByteBuffer2 keyData = new ByteBuffer2();
		private ByteBuffer2 contentKey = new ByteBuffer2();
		private ByteBuffer2 encryptedKey = new ByteBuffer2();
		private DigestState payload = new DigestState();
		private ByteBuffer2 aad = new ByteBuffer2();
		private ObjectList3 recipients = new ObjectList3();

		public JweEncryptor(object listenerObject, object owner) : base(owner)
		{
			if (listenerObject is EncryptionListener) {
				listener = (EncryptionListener)listenerObject;
			}
			// ClearState runs first. The values below are options that survive Restart.
			ClearState();
			closeInputAfterProcess = true;
			closeOutputAfterProcess = true;
			serializationMethod = 0;
			keyEncoding = 0;
			saltLength = 16;
			iterationCount = 1000;
			strictValidation = false;
			optionFlag = false;
		}

		public void SetKeyIdentifier(string keyId)
		{
			buffers.headerState.SetKeyId(keyId);
		}

		public int GetCompressionAlgorithm()
		{
			string name = buffers.headerState.i();
			return CompressionCode(name);
		}

		public void SetCompressionAlgorithm(int code)
		{
			string name = CompressionName(code);
			buffers.headerState.l(name);
		}

		public void SetAlgorithmCode(int code)
		{
			// The setter updates both this field and the header.
			this.algorithmCode = code;
			buffers.headerState.h(code);
		}

		public void SetPolicy(int value)
		{
			policy = value;
			buffers.headerState.x(value);
		}

		public void SetAad(string text)
		{
			aad.M(text);
		}

		public void AppendPayload(byte[] data)
		{
			payload.PQ(data);
		}

		public void Restart()
		{
			// Clears payload, keys, recipients, algorithm code and policy. Serialization, PBES2,
			// key encoding, close and strict options keep their values.
			ClearState();
		}

		protected internal virtual string GetSetOption(SettingRequest request)
		{
			// For each known name, a true request.S() returns the current value as text. Otherwise
			// the request value is stored and "" is returned.
			if (request.a("SerializationMethod")) {
				if (request.S()) {
					return string.Concat(serializationMethod);
				}
				serializationMethod = request.J();
			} else if (request.a("PBES2Count")) {
				if (request.S()) {
					return string.Concat(iterationCount);
				}
				iterationCount = request.J();
			} else if (request.a("PBES2SaltLength")) {
				if (request.S()) {
					return string.Concat(saltLength);
				}
				saltLength = request.J();
			} else if (request.a("CloseInputStreamAfterProcess")) {
				if (request.S()) {
					return closeInputAfterProcess.ToString();
				}
				closeInputAfterProcess = request.b();
			} else if (request.a("CloseOutputStreamAfterProcess")) {
				if (request.S()) {
					return closeOutputAfterProcess.ToString();
				}
				closeOutputAfterProcess = request.b();
			} else if (request.a("CompressionAlgorithm")) {
				if (request.S()) {
					return string.Concat(GetCompressionAlgorithm());
				}
				// Writes go through CompressionName, so any code other than 0 or 1 throws error
				// 102.
				SetCompressionAlgorithm(request.J());
			} else if (request.a("PartyUInfo")) {
				if (request.S()) {
					return buffers.headerState.U();
				}
				buffers.headerState.i(request.p());
			} else if (request.a("PartyVInfo")) {
				if (request.S()) {
					return buffers.headerState.q();
				}
				buffers.headerState.T(request.p());
			} else if (request.a("StrictValidation")) {
				if (request.S()) {
					return strictValidation.ToString();
				}
				strictValidation = request.b();
			} else if (request.a("KeyEncoding")) {
				if (request.S()) {
					return string.Concat(keyEncoding);
				}
				keyEncoding = request.J();
			} else {
				// RawHeader can only be read and returns the header's string form. Every other
				// unknown name goes to the base handler.
				if (request.a("RawHeader") && request.S()) {
					return buffers.headerState.ToString();
				}
				return base.Qj(request);
			}
			return "";
		}

		private void ClearState()
		{
			buffers.ResetAll();
			encodedOutput.l();
			keyData.l();
			contentKey.l();
			encryptedKey.l();
			payload.o();
			aad.l();
			recipients.Clear();
			started = false;
			inProgress = false;
			finished = false;
			certificate = null;
			algorithmCode = 0;
			policy = 0;
		}

		private string CompressionName(int code)
		{
			// 0 maps to an empty name and 1 maps to "DEF". Any other code throws error 102.
			if (code == 0) {
				return "";
			}
			if (code == 1) {
				return "DEF";
			}
			throw new EdiException(102, "Unsupported compression algorithm.");
		}

		private int CompressionCode(string name)
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.M(name);
			// An empty name maps back to 0.
			if (buffer.k() <= 0) {
				return 0;
			}
			if (buffer.k("DEF")) {
				return 1;
			}
			throw new EdiException(102, "Unsupported compression algorithm.");
		}

		public virtual void ReportStatus(int code, string message)
		{
			// Listener callbacks are skipped when the constructor received no EncryptionListener.
			if (listener != null) {
				listener.G(code, message);
			}
		}

		public virtual void OnRecipientAdded(string first, string second)
		{
			if (listener != null) {
				listener.J(first, second);
			}
		}

		public virtual void OnEncryptedPart(string first, string second, int value)
		{
			if (listener != null) {
				listener.o(first, second, value);
			}
		}
	}
}
