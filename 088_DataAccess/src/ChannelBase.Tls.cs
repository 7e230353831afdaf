namespace DataAccess
{
	/// <summary>
	/// IDataSink (held by no part): the filter a socket hands its traffic to once it is attached
	/// (BufferedSocketConnection.AttachDataSink), from its callers there and in TcpSocket: WK on attaching, XZ the data to
	/// send, yN the bytes received, Ld the state kept when it is released, LZ its close, sO whether it reads from the socket
	/// into the ring itself, yX that read. The TLS layer TlsHandshake declares it, under other member names.
	/// IConnection2 and IConnection, which the socket classes implement, are declared without members: their callers
	/// (TlsHandshake and its adapters) are not written.
	/// </summary>
	internal interface IDataSink
	{
		void WK(IConnection2 connection);

		void XZ(byte[] data, int offset, int count, int mode);

		void yN(byte[] data, int offset, int count);

		System.Collections.Hashtable Ld();

		void LZ();

		bool sO();

		int yX(byte[] buffer, int offset, int count);
	}

	// The transport under TlsHandshake (from its calls): Nd hands decrypted data up (returns the bytes taken), XO
	// sends records (mode, a tag value), uW reports application data sent, uc an error or warning, Lu the handshake's end,
	// uL the layer's close (detach), LW one wait cycle while the handshake runs. The three implementers hold them in this
	// order: BufferedSocketConnection's EnqueueData, SendTagged, SendStored, OnFailure, OnIdle, DetachDataSink, PumpReceive;
	// TlsOptionsHandler's WriteBytes ... NotifyClosed; TlsHandshake2's PeekAvailable ... OnHandshakeDone.
	internal interface IConnection2
	{
		int Nd(byte[] data, int offset, int count);

		void XO(byte[] data, int offset, int count, int mode, int tag);

		void uW(byte[] data);

		void uc(EdiException error);

		void Lu();

		void uL(bool close);

		void LW();
	}

	internal interface IConnection
	{
	}

	/// <summary>
	/// ChannelBase's TLS start: Kf, and Li and StartSsl, its names in XmppClient and MailSession at the places where
	/// Pop3Client calls Kf (after STLS/STARTTLS, or at once for implicit TLS), put a TLS layer over System.Net.Security's
	/// SslStream on the connected socket as its data sink and wait for the handshake. The server's certificate is told to
	/// OnResponse(certificate, subject, issuer, status, accept) with accept[0] set when the system finds it valid; the
	/// overrides (the DNS transports) may change it. Only the client side is written: the server side needs its
	/// certificate's key, which CertificateHandle (out) holds.
	/// </summary>
	internal partial class ChannelBase
	{
		public void Kf()
		{
			if (connection == null || !connected)
			{
				throw new EdiException(1117, "Action impossible while not connected.");
			}
			if (!getSSLClientMode())
			{
				throw new EdiException(1117, "A TLS server connection is not supported here.");
			}
			SslStreamSink sink = new SslStreamSink(this);
			connection.AttachDataSink(sink);
			sink.Start(GetRemoteHost());
			while (!sink.Finished)
			{
				uA();
			}
			if (sink.Error != null)
			{
				throw sink.Error;
			}
		}

		public void Li() { Kf(); }

		public void StartSsl() { Kf(); }

		public virtual void OnResponse(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }

		/// <summary>The TLS layer: SslStream over a stream whose reads take the bytes the socket hands in (yN) and whose
		/// writes go straight to the socket; a reader thread puts the decrypted data back into the socket's input buffer.</summary>
		private sealed class SslStreamSink : IDataSink
		{
			private readonly ChannelBase host;
			private readonly RecordStream records;
			private System.Net.Security.SslStream ssl;
			private BufferedSocketConnection socket;
			private volatile bool finished;

			public EdiException Error;

			public SslStreamSink(ChannelBase host)
			{
				this.host = host;
				records = new RecordStream(this);
			}

			public bool Finished { get { return finished; } }

			public void Start(string targetHost)
			{
				ssl = new System.Net.Security.SslStream(records, false, Validate);
				System.Threading.Thread handshake = new System.Threading.Thread(() =>
				{
					try
					{
						records.Mode = 1;
						ssl.AuthenticateAsClient(targetHost);
						new System.Threading.Thread(ReadLoop) { IsBackground = true }.Start();
					}
					catch (System.Exception ex)
					{
						Error = ex as EdiException ?? new EdiException(ex);
					}
					finally
					{
						finished = true;
					}
				});
				handshake.IsBackground = true;
				handshake.Start();
			}

			private bool Validate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
				System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
			{
				bool[] accept = new bool[] { errors == System.Net.Security.SslPolicyErrors.None };
				host.OnResponse(certificate == null ? EmptyBytes.hmj : certificate.GetRawCertData(), certificate == null ? "" : certificate.Subject,
					certificate == null ? "" : certificate.Issuer, errors == System.Net.Security.SslPolicyErrors.None ? "OK" : errors.ToString(), accept);
				return accept[0];
			}

			private void ReadLoop()
			{
				byte[] buffer = new byte[16384];
				try
				{
					int n;
					while ((n = ssl.Read(buffer, 0, buffer.Length)) > 0)
					{
						int done = 0;
						while (done < n && socket != null)
						{
							int loaded = socket.EnqueueData(buffer, done, n - done);
							if (loaded == 0)
							{
								System.Threading.Thread.Sleep(1);
							}
							done += loaded;
						}
					}
				}
				catch (System.Exception)
				{
					// The socket closed or the layer was closed (LZ).
				}
			}

			public void WK(IConnection2 connection) { socket = connection as BufferedSocketConnection; }

			public void XZ(byte[] data, int offset, int count, int mode)
			{
				lock (records)
				{
					records.Mode = mode;
					ssl.Write(data, offset, count);
				}
			}

			public void yN(byte[] data, int offset, int count) { records.Put(data, offset, count); }

			/// <summary>No session state is kept for a later connection.</summary>
			public System.Collections.Hashtable Ld() { return null; }

			/// <summary>Closed with the connection (its ResetState drops the sink after asking Ld).</summary>
			public void LZ()
			{
				socket = null;
				records.Close();
			}

			/// <summary>The socket's received bytes come through yN, so it never asks the sink to read.</summary>
			public bool sO() { return false; }

			public int yX(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }

			public void SendRaw(byte[] data, int offset, int count, int mode)
			{
				BufferedSocketConnection target = socket;
				if (target == null)
				{
					throw new System.IO.IOException("The connection is closed.");
				}
				target.WriteBytes(data, offset, count, mode, true);
			}
		}

		/// <summary>The stream under SslStream: reads block until the socket hands bytes in, writes go to the socket in the
		/// mode of the data being sent (1 for the handshake's own records).</summary>
		private sealed class RecordStream : System.IO.Stream
		{
			private readonly SslStreamSink sink;
			private readonly System.Collections.Generic.Queue<byte[]> received = new System.Collections.Generic.Queue<byte[]>();
			private byte[] current = EmptyBytes.hmj;
			private int position;
			private bool closed;

			public int Mode;

			public RecordStream(SslStreamSink sink) { this.sink = sink; }

			public void Put(byte[] data, int offset, int count)
			{
				byte[] copy = new byte[count];
				System.Array.Copy(data, offset, copy, 0, count);
				lock (received)
				{
					received.Enqueue(copy);
					System.Threading.Monitor.PulseAll(received);
				}
			}

			public override void Close()
			{
				lock (received)
				{
					closed = true;
					System.Threading.Monitor.PulseAll(received);
				}
				base.Close();
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				lock (received)
				{
					while (position >= current.Length)
					{
						if (received.Count > 0)
						{
							current = received.Dequeue();
							position = 0;
						}
						else if (closed)
						{
							return 0;
						}
						else
						{
							System.Threading.Monitor.Wait(received);
						}
					}
					int n = System.Math.Min(count, current.Length - position);
					System.Array.Copy(current, position, buffer, offset, n);
					position += n;
					return n;
				}
			}

			public override void Write(byte[] buffer, int offset, int count) { sink.SendRaw(buffer, offset, count, Mode); }

			public override void Flush() { }

			public override bool CanRead { get { return true; } }

			public override bool CanWrite { get { return true; } }

			public override bool CanSeek { get { return false; } }

			public override long Length { get { throw new System.NotSupportedException(); } }

			public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }

			public override long Seek(long offset, System.IO.SeekOrigin origin) { throw new System.NotSupportedException(); }

			public override void SetLength(long value) { throw new System.NotSupportedException(); }
		}
	}
}
