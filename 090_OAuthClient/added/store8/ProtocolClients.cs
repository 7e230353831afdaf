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
	}

	internal partial class OptionsAdapter : FileSessionBase
	{
		public virtual void OnOptionValueReceived(int code, string message) { }
		public virtual void OnOptionBlockReceived(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }
	}

	internal partial class DAC : FileSessionBase
	{
		public virtual void Log2(int level, string message, string details) { }
		public virtual void MarkComplete(byte[] data, string errorMessage, string property, string filePath, string remotePath, string localPath, bool[] flags) { }
	}

	internal partial class DLu : ProtocolClientBase
	{
		public virtual void nO(int level, string message, string details) { }
		public virtual void Le(int status) { }
		public virtual void K(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }
	}

	internal partial class ApiClientBase : ProtocolClientBase
	{
		public virtual void OnLog(int level, string message, string section) { }
		public virtual void VerifyCertificate(byte[] certificate, string host, string subject, string issuer, bool[] accepted) { }
	}

	internal partial class ConnectionBase : ProtocolClientBase
	{
		public virtual void Log3(int level, string message, string details) { }
		public virtual void WriteData(byte[] data, string errorCode, string errorMessage, string property, bool[] flags) { }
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
		public void Reset() { entries.Clear(); remoteFile = ""; }
		public virtual void Abort() { }
		public virtual void Dispose() { }
		public virtual void Finish() { }
		public virtual void BeginListing() { }
	}
}
