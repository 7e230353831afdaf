using System;
using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>
	/// What the storages' protocol clients (FtpClient, SftpConnection, AzureBlobClient, AzureFileClient, S3Connection) take
	/// from their bases, held by no part: the settings of ConnectionSettings2's option interfaces (a "Name=value" option,
	/// the firewall, the proxy, the SSL certificates), kept for the client's requests.
	/// </summary>
	internal abstract partial class ProtocolClientBase
	{
		protected readonly Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		protected string firewallHost = "", firewallUser = "", firewallPassword = "";
		protected int firewallPort, firewallType;
		protected string proxyServer = "", proxyAuthScheme = "", proxyUser = "", proxyPassword = "";
		protected int proxyPort, proxyType;
		protected bool proxyAutoDetect;
		protected int clientCertType, serverCertType, sslMode;
		protected string clientCertStore = "", clientCertPassword = "", clientCertSubject = "";
		protected string serverCertStore = "", serverCertPassword = "", serverCertSubject = "";
		protected byte[] serverCertificate;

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
		public void SetFirewallType(int type) { firewallType = type; }

		public void SetProxy(string server, int port) { proxyServer = server ?? ""; proxyPort = port; }
		public void SetProxyAuthScheme(string scheme) { proxyAuthScheme = scheme ?? ""; }
		public void SetProxyUser(string user) { proxyUser = user ?? ""; }
		public void SetProxyPassword(string password) { proxyPassword = password ?? ""; }
		public void SetProxyType(int type) { proxyType = type; }
		public void SetProxyAutoDetect(bool autoDetect) { proxyAutoDetect = autoDetect; }

		public void SetClientCertificate(int type, string store, string password, string subject) { clientCertType = type; clientCertStore = store ?? ""; clientCertPassword = password ?? ""; clientCertSubject = subject ?? ""; }
		public void LoadCertificateBytes(byte[] certificate) { serverCertificate = certificate; }
		public void LoadCertificateFile(string path) { serverCertificate = System.IO.File.ReadAllBytes(path); }
		public void SetServerCertificate(int type, string store, string password, string subject) { serverCertType = type; serverCertStore = store ?? ""; serverCertPassword = password ?? ""; serverCertSubject = subject ?? ""; }
		public void SetSslMode(int mode) { sslMode = mode; }

		/// <summary>The listener of the transfers (the storage's response handler).</summary>
		protected object transferListener;

		protected int timeoutSeconds = 60;

		/// <summary>
		/// Tells the listener of a download: its start (OnIndexText), each chunk (OnBinaryBlockRecord, which the response
		/// handler writes to its local file or converters) and its end (OnCodedPair, direction 1), as HttpResponseHandler
		/// reads these events; the transfer stops at the TransferredDataLimit setting when AllowTransferEventOnly is not
		/// set, and when the listener cancels.
		/// </summary>
		protected void TransferDown(System.IO.Stream body, string container, string name, long length)
		{
			CallbackSinkBase sink = transferListener as CallbackSinkBase;
			if (sink != null)
			{
				sink.OnIndexText(1, container, name);
			}
			byte[] buffer = new byte[16384];
			long total = 0;
			int read;
			bool[] cancel = new bool[1];
			while ((read = body.Read(buffer, 0, buffer.Length)) > 0)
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

		/// <summary>The proxy of the requests, null when none is set.</summary>
		protected System.Net.IWebProxy Proxy()
		{
			if (StringUtil2.Tk(proxyServer))
			{
				return proxyAutoDetect ? System.Net.WebRequest.DefaultWebProxy : null;
			}
			System.Net.WebProxy proxy = new System.Net.WebProxy(proxyServer, proxyPort == 0 ? 80 : proxyPort);
			if (!StringUtil2.Tk(proxyUser))
			{
				proxy.Credentials = new System.Net.NetworkCredential(proxyUser, proxyPassword);
			}
			return proxy;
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
			public DateTime? Created;
			public long Size;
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
