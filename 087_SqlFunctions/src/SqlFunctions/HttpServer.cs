using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace SqlFunctions
{
	/// <summary>
	/// The local callback server of OAuthCallbackListener, held by no part; 088's HttpServer
	/// (088_DataAccess/src/HttpServer.cs) is the same server of its twin OAuthRedirectHandler, driven in the same steps, and tells the
	/// names: e the TLS start mode (3 none, 1 implicit, set before the certificate of an https callback is loaded), O the most
	/// bytes one delivery holds and L line mode, n listening on or off, b stop listening, v() one wait cycle (OAuthHelper pumps
	/// it while it waits for the browser), m(port)/G() the local port and j/i the local host (the callback URL is
	/// http://127.0.0.1:port/), m() whether it listens, v(type, store, password, subject) the TLS certificate, c a setting
	/// ("Name" reads, "Name=value" sets) and T the text sent to a connection. Written over TcpListener: events are raised in
	/// the wait cycle, on the caller's thread, to the owner's ICallbackHandler.
	/// </summary>
	internal sealed class HttpServer
	{
		private sealed class Connection
		{
			public TcpClient Client;
			public Stream Stream;
			public MemoryStream Pending = new MemoryStream();
		}

		private readonly ICallbackHandler owner;
		private readonly Dictionary<string, Connection> connections = new Dictionary<string, Connection>();
		private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private TcpListener listener;
		private string host = "";
		private int port;
		private int tlsMode = 3;
		private int maxLength = 65536;
		private bool lineMode;
		private int nextId;
		private X509Certificate2 certificate;

		public HttpServer(object owner)
		{
			this.owner = owner as ICallbackHandler;
		}

		// 088's HttpServer.Y: the TLS start mode (3 none, 1 implicit)
		public void e(int mode) { tlsMode = mode; }

		// 088's HttpServer.l: the most bytes one delivery holds
		public void O(int length) { maxLength = length; }

		// 088's HttpServer.C: line mode
		public void L(bool value) { lineMode = value; }

		// 088's HttpServer.D: listening on or off
		public void n(bool active)
		{
			if (!active)
			{
				b();
				return;
			}
			if (listener != null)
			{
				return;
			}
			IPAddress address = IPAddress.Loopback;
			if (!string.IsNullOrEmpty(host) && !IPAddress.TryParse(host, out address))
			{
				address = Dns.GetHostAddresses(host)[0];
			}
			listener = new TcpListener(address, port);
			listener.Start();
		}

		// 088's HttpServer.h: stops listening and closes the connections
		public void b()
		{
			if (listener != null)
			{
				listener.Stop();
				listener = null;
			}
			foreach (Connection connection in connections.Values)
			{
				connection.Client.Close();
			}
			connections.Clear();
		}

		// 088's HttpServer.b: one wait cycle, accepting the waiting clients and delivering what they sent
		public void v()
		{
			while (listener != null && listener.Pending())
			{
				TcpClient client = listener.AcceptTcpClient();
				Stream stream = client.GetStream();
				if (tlsMode == 1 && certificate != null)
				{
					SslStream secure = new SslStream(stream);
					secure.AuthenticateAsServer(certificate);
					stream = secure;
				}
				connections[(++nextId).ToString()] = new Connection { Client = client, Stream = stream };
			}
			bool idle = true;
			foreach (KeyValuePair<string, Connection> entry in new List<KeyValuePair<string, Connection>>(connections))
			{
				if (entry.Value.Client.Available > 0)
				{
					idle = false;
					Receive(entry.Key, entry.Value);
				}
			}
			if (idle)
			{
				Thread.Sleep(50);
			}
		}

		private void Receive(string id, Connection connection)
		{
			byte[] buffer = new byte[Math.Max(1, maxLength)];
			int count = connection.Stream.Read(buffer, 0, buffer.Length);
			if (owner == null || count <= 0)
			{
				return;
			}
			if (!lineMode)
			{
				owner.HandleRequest(id, buffer.AsSpan(0, count).ToArray(), true);
				return;
			}
			for (int i = 0; i < count; i++)
			{
				if (buffer[i] == (byte)'\n')
				{
					byte[] line = connection.Pending.ToArray();
					int length = line.Length > 0 && line[line.Length - 1] == (byte)'\r' ? line.Length - 1 : line.Length;
					connection.Pending.SetLength(0);
					owner.HandleRequest(id, line.AsSpan(0, length).ToArray(), true);
				}
				else
				{
					connection.Pending.WriteByte(buffer[i]);
					if (connection.Pending.Length >= maxLength)
					{
						byte[] part = connection.Pending.ToArray();
						connection.Pending.SetLength(0);
						owner.HandleRequest(id, part, false);
					}
				}
			}
		}

		// 088's HttpServer.x(port): the local port
		public void m(int port) { this.port = port; }

		// 088's HttpServer.a(): the local port, the one given a listening server
		public int G()
		{
			return listener != null ? ((IPEndPoint)listener.LocalEndpoint).Port : port;
		}

		// 088's HttpServer.T: the local host
		public void j(string host) { this.host = host ?? ""; }

		// 088's HttpServer.M: the local host, the address listened on
		public string i()
		{
			return listener != null ? ((IPEndPoint)listener.LocalEndpoint).Address.ToString() : host;
		}

		// 088's HttpServer.x(): whether it listens
		public bool m() { return listener != null; }

		// 088's HttpServer.R: a setting, "Name" reads it, "Name=value" sets it
		public string c(string setting)
		{
			int separator = setting.IndexOf('=');
			if (separator < 0)
			{
				return settings.TryGetValue(setting, out string value) ? value : "";
			}
			settings[setting.Substring(0, separator)] = setting.Substring(separator + 1);
			return "";
		}

		// 088's HttpServer.f: the text sent to a connection
		public void T(string connectionId, string text)
		{
			if (connections.TryGetValue(connectionId, out Connection connection))
			{
				byte[] data = Encoding.UTF8.GetBytes(text);
				connection.Stream.Write(data, 0, data.Length);
				connection.Stream.Flush();
			}
		}

		// 088's HttpServer.x(type, store, password, subject): the TLS certificate, read from the store's bytes (7 a PEM blob,
		// as lfs220C.cs gives a service account's private key, else a PFX blob)
		public void v(int type, byte[] store, string password, string subject)
		{
			string pem = Encoding.UTF8.GetString(store);
			certificate = type != 7 ? X509CertificateLoader.LoadPkcs12(store, password)
				: pem.Contains("ENCRYPTED") ? X509Certificate2.CreateFromEncryptedPem(pem, pem, password) : X509Certificate2.CreateFromPem(pem, pem);
		}
	}
}
