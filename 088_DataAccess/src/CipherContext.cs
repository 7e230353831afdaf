namespace DataAccess
{
	// One direction of a TLS connection's record protection (HandshakeContext's PrimaryCipher and SecondaryCipher), written
	// from TlsHandshake's and HandshakeContext's calls (087's CipherContext, the twin, is out on the same members): its
	// suite state (dnq, its own copy: keys differ per direction), the record sequence number (RFC 5246 6.1), the implicit
	// IV / TLS 1.3 write IV, and the compression method.
	internal sealed class CipherContext
	{
		public CipherState dnq;
		private long sequence;
		private byte[] iv = EmptyBytes.hmj;
		private int compression;
		private bool active;
		private bool strictPadding = true;

		// the suite TlsHandshake selected (a fresh state of the same suite for this direction)
		public void q(CipherState suite) { dnq = CipherState.ForId(suite.Hz()); active = false; }

		// the suite by id (ServerHello, the PSK binder)
		public void a(int suiteId)
		{
			dnq = CipherState.ForId(suiteId);
			if (dnq == null)
			{
				throw new EdiException(278, "Unsupported cipher suite: " + suiteId);
			}
			active = false;
		}

		// the compression method (ServerHello's byte) and its setter
		public int n() { return compression; }

		public void p(int value) { compression = value; }

		// TlsHandshake's strictPadding setting
		public void Y(bool value) { strictPadding = value; }

		// the bulk key and IV (HandshakeContext.SetReadKeys/SetWriteKeys)
		public void w(byte[] key, byte[] ivBytes) { dnq.h(key, ivBytes); }

		// whether records in this direction are protected: from the switch to the new keys on (o())
		public bool l() { return active; }

		// the MAC key (TLS 1.0-1.2) or the Finished key (TLS 1.3): SetFixedIvs
		public void b(byte[] key) { dnq.SetMacKey(key); }

		// the implicit IV (TLS 1.2 GCM's 4 bytes, TLS 1.3's write IV): SetKeySecrets
		public void o(byte[] value)
		{
			iv = value;
			dnq.SetImplicitIv(value);
		}

		public byte[] S() { return iv; }

		// the switch to the keys set (ChangeCipherSpec, TLS 1.3's key changes): records are protected, their sequence
		// number starts at 0
		public void o()
		{
			sequence = 0;
			active = dnq != null;
		}

		// the next record's sequence number
		public long g() { return sequence++; }
	}
}
