using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient
{
	/// <summary>
	/// What the storages' protocol clients (FtpClient, SftpConnection, AzureBlobClient, AzureFileClient, S3Connection) take
	/// from their bases, held by no part: the settings of ConnectionSettings2's option interfaces (a "Name=value" option,
	/// the firewall, the proxy, the SSL certificates), kept for the client's requests.
	/// </summary>
	/// <summary>The events of a download the response handler hears (CallbackSinkBase: its start, each chunk, its end).</summary>
	internal interface ITransferSink
	{
		void OnIndexText(int code, string first, string second);

		void OnBinaryBlockRecord(int code, string first, string second, long position, int length, byte[] data, bool[] flags);

		void OnCodedPair(int code, string first, string second);
	}

	/// <summary>The configuration settings every component keeps (SslConfigurator reads or sets them under each component's name).</summary>
	internal abstract class ComponentSettings
	{
		protected readonly Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>A setting "Name=value" kept (a name alone is read back: its value, empty when not set).</summary>
		public string AddOption(string option)
		{
			string text = option ?? "";
			int eq = text.IndexOf('=');
			if (eq < 0)
			{
				string value;
				return options.TryGetValue(text.Trim(), out value) ? value : "";
			}
			options[text.Substring(0, eq).Trim()] = text.Substring(eq + 1);
			return "";
		}
	}

	internal abstract partial class ProtocolClientBase : ComponentSettings
	{
		protected string firewallHost = "", firewallUser = "", firewallPassword = "";
		protected int firewallPort, firewallType;
		protected string proxyServer = "", proxyAuthScheme = "", proxyUser = "", proxyPassword = "";
		protected int proxyPort;
		protected bool proxyAutoDetect;
		protected string localHost = "";
		protected bool followRedirects = true;
		private int clientCertType;
		private string clientCertStore = "", clientCertPassword = "", clientCertSubject = "";
		private byte[] serverCertificate;

		protected string Option(string name, string defaultValue)
		{
			string value;
			return options.TryGetValue(name, out value) ? value : defaultValue;
		}

		public void ClearFirewall() { firewallHost = firewallUser = firewallPassword = ""; firewallPort = firewallType = 0; }
		public void SetFirewallHost(string host) { firewallHost = host ?? ""; }
		public void SetFirewallPort(int port) { firewallPort = port; }
		public void SetFirewallUser(string user) { firewallUser = user ?? ""; }
		public void SetFirewallPassword(string password) { firewallPassword = password ?? ""; }
		/// <summary>0 none, 1 tunnel, 2 SOCKS4, 3 SOCKS5 (ConnectionSettings2.ConfigureFirewall).</summary>
		public void SetFirewallType(int type) { firewallType = type; }

		public void SetProxy(string server, int port) { proxyServer = server ?? ""; proxyPort = port; }
		/// <summary>The proxy's scheme: NONE sends no credentials; the others send the user and password, which .NET's proxy answers Basic, Digest, NTLM and Negotiate with.</summary>
		public void SetProxyAuthScheme(string scheme) { proxyAuthScheme = scheme ?? ""; }
		public void SetProxyUser(string user) { proxyUser = user ?? ""; }
		public void SetProxyPassword(string password) { proxyPassword = password ?? ""; }
		/// <summary>The SSL type of the proxy (auto, always, never, tunnel): .NET's proxy tunnels https requests itself, so it changes nothing.</summary>
		public void SetProxyType(int type) { }
		public void SetProxyAutoDetect(bool autoDetect) { proxyAutoDetect = autoDetect; }

		/// <summary>The client certificate of the TLS connections, from a store, a file or a blob (HttpExchange's store types).</summary>
		public void SetClientCertificate(int type, string store, string password, string subject) { clientCertType = type; clientCertStore = store ?? ""; clientCertPassword = password ?? ""; clientCertSubject = subject ?? ""; }
		/// <summary>A server certificate accepted besides the system's trust.</summary>
		public void LoadCertificateBytes(byte[] certificate) { serverCertificate = X509CertificateLoader.LoadCertificate(certificate).RawData; }
		public void LoadCertificateFile(string path) { serverCertificate = X509CertificateLoader.LoadCertificateFromFile(path).RawData; }
		public void SetServerCertificate(int type, string store, string password, string subject) { serverCertificate = HttpExchange.LoadCertificate(type, store, password, subject).RawData; }
		/// <summary>The TLS mode of the HTTP clients: https is the service URL's, so it changes nothing (the FTP client has its own).</summary>
		public void SetSslMode(int mode) { }

		/// <summary>The listener of the transfers (the storage's response handler).</summary>
		protected object transferListener;

		/// <summary>Set by the client's stop call: the download under way ends at its next chunk.</summary>
		protected volatile bool interrupted;

		protected int timeoutSeconds = 60;

		/// <summary>
		/// Tells the listener of a download: its start (OnIndexText), each chunk (OnBinaryBlockRecord, which the response
		/// handler writes to its local file or converters) and its end (OnCodedPair, direction 1), as HttpResponseHandler
		/// reads these events; the transfer stops when the listener cancels or the client is stopped.
		/// </summary>
		protected void TransferDown(System.IO.Stream body, string container, string name, long length)
		{
			ITransferSink sink = transferListener as ITransferSink;
			if (sink != null)
			{
				sink.OnIndexText(1, container, name);
			}
			byte[] buffer = new byte[16384];
			long total = 0;
			int read;
			bool[] cancel = new bool[1];
			while (!interrupted && (read = body.Read(buffer, 0, buffer.Length)) > 0)
			{
				byte[] chunk = new byte[read];
				Array.Copy(buffer, chunk, read);
				total += read;
				if (sink != null)
				{
					sink.OnBinaryBlockRecord(1, container, name, total, length > 0 ? (int)(total * 100 / length) : 0, chunk, cancel);
					if (cancel[0])
					{
						break;
					}
				}
			}
			if (sink != null)
			{
				sink.OnCodedPair(1, container, name);
			}
		}

		/// <summary>The proxy of the requests (the firewall, when one is set, takes its place: HttpExchange.SetHandler): the proxy server, else the system's when asked, else none.</summary>
		protected System.Net.IWebProxy Proxy()
		{
			if (StringUtil2.Tk(proxyServer))
			{
				return proxyAutoDetect ? System.Net.WebRequest.DefaultWebProxy : null;
			}
			System.Net.WebProxy proxy = new System.Net.WebProxy(proxyServer, proxyPort == 0 ? 80 : proxyPort);
			if (!StringUtil2.Tk(proxyUser) && !string.Equals(proxyAuthScheme, "NONE", StringComparison.OrdinalIgnoreCase))
			{
				proxy.Credentials = new System.Net.NetworkCredential(proxyUser, proxyPassword);
			}
			return proxy;
		}

		/// <summary>The client certificate set, null when none.</summary>
		protected X509Certificate2 ClientCertificate()
		{
			return StringUtil2.Tk(clientCertStore) ? null : HttpExchange.LoadCertificate(clientCertType, clientCertStore, clientCertPassword, clientCertSubject);
		}

		/// <summary>
		/// Whether a server certificate is accepted: the system's verdict, the AcceptAnyServerCert setting or the certificate
		/// set, then the client's own certificate event (its CertificateChecker, which reads SSLServerCert) judges.
		/// </summary>
		protected bool AcceptServer(X509Certificate certificate, SslPolicyErrors errors)
		{
			if (certificate == null)
			{
				return false;
			}
			byte[] raw = certificate.GetRawCertData();
			bool[] accept = new bool[] { errors == SslPolicyErrors.None || StringUtil2.kd(Option("AcceptAnyServerCert", "false"), false) || (serverCertificate != null && raw.AsSpan().SequenceEqual(serverCertificate)) };
			OnServerCertificate(raw, certificate.Subject, certificate.Issuer, errors.ToString(), accept);
			return accept[0];
		}

		/// <summary>An Azure client's options and service URL.</summary>
		protected T AzureOptions<T>(T options, string account, string service, out Uri url) where T : Azure.Core.ClientOptions
		{
			url = new Uri("https://" + account + "." + service + Option("Endpoint", ".core.windows.net"));
			options.Retry.NetworkTimeout = TimeSpan.FromSeconds(timeoutSeconds <= 0 ? 60 : timeoutSeconds);
			options.Transport = new Azure.Core.Pipeline.HttpClientTransport(new System.Net.Http.HttpClient(CreateHandler()));
			return options;
		}

		/// <summary>An Azure failure as the driver's error.</summary>
		protected static MelmeTro.MIRORELException AzureError(Azure.RequestFailedException ex) { return new MelmeTro.MIRORELException(ex.Status.ToString(), "HTTP protocol error. " + ex.Status + " " + ex.Message, ex); }

		/// <summary>The client's certificate event (each base calls its own override under the client's name).</summary>
		protected virtual void OnServerCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }

		/// <summary>The HTTP handler of the cloud clients: the proxy or firewall, the client certificate, the server certificate's check, the local address and the redirects.</summary>
		protected System.Net.Http.SocketsHttpHandler CreateHandler()
		{
			System.Net.Http.SocketsHttpHandler handler = new System.Net.Http.SocketsHttpHandler();
			handler.AllowAutoRedirect = followRedirects;
			HttpExchange.SetHandler(handler, firewallType, firewallHost, firewallPort, firewallUser, firewallPassword, Proxy(), ClientCertificate(), (sender, certificate, chain, errors) => AcceptServer(certificate, errors), localHost);
			return handler;
		}
	}
}

namespace OAuthClient
{
	/// <summary>The file session of the FTP and SFTP clients (ConnectionSettings2.IFileListingSession): a folder, a file in it, the folder's entries once listed.</summary>
	internal abstract partial class FileSessionBase : ProtocolClientBase
	{
		protected string remoteFolder = "/";
		protected string remoteFile = "";
		protected readonly List<RemoteEntry> entries = new List<RemoteEntry>();

		protected sealed class RemoteEntry
		{
			public string Name;
			public bool Folder;
			public DateTime? Modified;
		}

		public void ChangeDirectory(string path) { remoteFolder = StringUtil2.Tk(path) ? "/" : path; }
		public void SetFileName(string fileName) { remoteFile = fileName ?? ""; }
		public int GetEntryCount() { return entries.Count; }
		public string GetEntryName(int index) { return entries[index].Name; }
		public bool IsDirectory(int index) { return entries[index].Folder; }
		/// <summary>The download of the current file into the download sink or the listener's transfer events (ConnectionSettings2.UploadFile's last step).</summary>
		public abstract void Finish();
		/// <summary>The upload of the upload sink to the current file (FtpStorage.Upload's last step).</summary>
		public abstract void Reset();
		public abstract void Abort();
		public abstract void Dispose();

		protected System.IO.Stream downloadSink;
		protected System.IO.Stream uploadSource;

		/// <summary>The remote path of the current folder and file.</summary>
		protected string RemotePath()
		{
			return (remoteFolder.EndsWith("/") ? remoteFolder : remoteFolder + "/") + remoteFile;
		}

		/// <summary>Writes a downloaded file to the download sink when one is set, else tells it to the listener.</summary>
		protected void Deliver(System.IO.Stream body, long length)
		{
			if (downloadSink != null)
			{
				body.CopyTo(downloadSink);
				return;
			}
			TransferDown(body, remoteFolder, remoteFile, length);
		}
	}
}
