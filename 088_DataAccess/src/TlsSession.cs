namespace DataAccess
{
	/// <summary>
	/// A TLS session to resume, held by no part, read off its one user TlsHandshake: made with a session id and its
	/// secret (the client keeps the session it finished, the server stores it in its ServerOptions), given a session
	/// ticket as the server's NewSessionTicket carries it (a: TLS 1.3, with the secret of the resumption, the ticket's
	/// lifetime in seconds, age add and nonce, the server name and the cipher suite; f: TLS 1.2, RFC 5077), and read when a
	/// handshake resumes it: J the id, g the secret, i the ticket, D whether the ticket is a TLS 1.3 one (a pre-shared key,
	/// else the session ticket extension), f() the nonce, C the age add, k the cipher suite, f(id) whether a server's
	/// session id is this one, n() whether it can be resumed (a secret, a ticket not past its lifetime), n(name) and l the
	/// server name it belongs to.
	/// </summary>
	internal sealed class TlsSession
	{
		private byte[] sessionId;
		private byte[] secret;
		private byte[] ticket = EmptyBytes.hmj;
		private byte[] nonce = EmptyBytes.hmj;
		private long ageAdd;
		private long expires;
		private bool tls13;
		private int cipherSuite;
		private string serverName = "";

		public TlsSession(byte[] sessionId, byte[] secret)
		{
			this.sessionId = sessionId ?? EmptyBytes.hmj;
			this.secret = secret ?? EmptyBytes.hmj;
		}

		public void a(byte[] sessionId, byte[] secret, byte[] ticket, long lifetime, long ageAdd, byte[] nonce, string serverName, int cipherSuite)
		{
			this.f(sessionId, secret, ticket, lifetime, serverName);
			this.ageAdd = ageAdd;
			this.nonce = nonce ?? EmptyBytes.hmj;
			this.cipherSuite = cipherSuite;
			this.tls13 = true;
		}

		public void f(byte[] sessionId, byte[] secret, byte[] ticket, long lifetime, string serverName)
		{
			this.sessionId = sessionId ?? EmptyBytes.hmj;
			this.secret = secret ?? EmptyBytes.hmj;
			this.ticket = ticket ?? EmptyBytes.hmj;
			this.expires = lifetime > 0 ? System.Environment.TickCount64 + lifetime * 1000L : 0L;
			this.serverName = serverName ?? "";
			this.tls13 = false;
		}

		public byte[] J() { return sessionId; }

		public byte[] g() { return secret; }

		public byte[] i() { return ticket; }

		public bool D() { return tls13; }

		public byte[] f() { return nonce; }

		public long C() { return ageAdd; }

		public int k() { return cipherSuite; }

		public bool f(byte[] id) { return id != null && id.Length != 0 && System.Linq.Enumerable.SequenceEqual(sessionId, id); }

		public bool n() { return secret.Length != 0 && (expires == 0L || System.Environment.TickCount64 < expires); }

		public bool n(string name) { return string.Equals(serverName, name ?? "", System.StringComparison.OrdinalIgnoreCase); }

		public void l(string name) { serverName = name ?? ""; }
	}
}
