using System;
using System.IO;
using FluentFTP;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using FluentClient = FluentFTP.FtpClient;

namespace OAuthClient
{
	/// <summary>
	/// The FTP/FTPS client base of FtpClient (held by no part), over FluentFTP, under the names FtpClient and FtpStorage
	/// call: SetAddress the host, SetPort, SetCharset the user and SetHost the password (the names FtpClient gives them),
	/// SetTimeout, SetRetries, SetEnabled, SetMode (3 plain FTP, 0 TLS when the server offers it) or SetModeByName
	/// (Automatic, Explicit, Implicit, None), SetListener, the firewall and client certificate of the base, the server
	/// certificate judged by OnOptionBlockReceived; Stop lists the current folder (FtpClient's BeginListing),
	/// Finish downloads the current file, Reset uploads the upload source to it (AttachStream/AttachStreamAsync set the
	/// download sink and the upload source), Apply deletes a file, AttachFile a folder, Authenticate makes a folder,
	/// GetAddress/GetHost the current folder and file, Abort/Dispose disconnect.
	/// </summary>
	internal partial class OptionsAdapter : FileSessionBase
	{
		private string host = "", user = "", password = "";
		private int port = 21, retries;
		private bool enabled;
		private FtpEncryptionMode mode = FtpEncryptionMode.Auto;
		private FluentClient client;

		public virtual void OnOptionValueReceived(int code, string message) { }
		public virtual void OnOptionBlockReceived(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }

		public void SetEnabled(bool value) { enabled = value; }
		public void SetRetries(int value) { retries = value; }
		public void SetAddress(string value) { host = value ?? ""; }
		public void SetPort(int value) { port = value; }
		public void SetCharset(string value) { user = value ?? ""; }
		public void SetHost(string value) { password = value ?? ""; }
		public void SetTimeout(int seconds) { timeoutSeconds = seconds; }
		public void SetMode(int value) { mode = value == 3 ? FtpEncryptionMode.None : value == 1 ? FtpEncryptionMode.Implicit : value == 2 ? FtpEncryptionMode.Explicit : FtpEncryptionMode.Auto; }
		public void SetModeByName(string name)
		{
			string value = (name ?? "").ToUpperInvariant();
			mode = value == "IMPLICIT" ? FtpEncryptionMode.Implicit : value == "EXPLICIT" ? FtpEncryptionMode.Explicit : value == "NONE" ? FtpEncryptionMode.None : FtpEncryptionMode.Auto;
		}
		public void SetListener(object listener) { transferListener = listener; }
		public void AttachStream(Stream sink) { downloadSink = sink; }
		public void AttachStreamAsync(Stream source) { uploadSource = source; }
		public string GetAddress() { return remoteFolder; }
		public string GetHost() { return remoteFile; }

		private FluentClient Client()
		{
			if (client != null && client.IsConnected)
			{
				return client;
			}
			if (!enabled)
			{
				throw new MelmeTro.MIRORELException("FTP", "The FTP client is not enabled.");
			}
			client = NewClient();
			client.Config.EncryptionMode = mode;
			client.Config.RetryAttempts = Math.Max(1, retries);
			client.Config.ConnectTimeout = client.Config.ReadTimeout = client.Config.DataConnectionReadTimeout = (timeoutSeconds <= 0 ? 60 : timeoutSeconds) * 1000;
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = ClientCertificate();
			if (certificate != null)
			{
				client.Config.ClientCertificates.Add(certificate);
			}
			client.ValidateCertificate += (control, e) => { e.Accept = AcceptServer(e.Certificate, e.PolicyErrors); };
			client.Connect();
			return client;
		}

		/// <summary>The FTP client, through the firewall when one is set (a tunnel as an HTTP proxy, SOCKS4 or SOCKS5).</summary>
		private FluentClient NewClient()
		{
			if (StringUtil2.Tk(firewallHost) || firewallType == 0)
			{
				return new FluentClient(host, user, password, port);
			}
			FtpProxyProfile profile = new FtpProxyProfile
			{
				ProxyHost = firewallHost,
				ProxyPort = firewallPort > 0 ? firewallPort : firewallType == 1 ? 80 : 1080,
				ProxyCredentials = StringUtil2.Tk(firewallUser) ? null : new System.Net.NetworkCredential(firewallUser, firewallPassword),
				FtpHost = host,
				FtpPort = port,
				FtpCredentials = new System.Net.NetworkCredential(user, password)
			};
			return firewallType == 2 ? new FluentFTP.Proxy.SyncProxy.FtpClientSocks4Proxy(profile) : firewallType == 3 ? new FluentFTP.Proxy.SyncProxy.FtpClientSocks5Proxy(profile) : new FluentFTP.Proxy.SyncProxy.FtpClientHttp11Proxy(profile);
		}

		protected override void OnServerCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept) { OnOptionBlockReceived(certificate, subject, issuer, status, accept); }

		/// <summary>Lists the current folder (FtpClient.BeginListing).</summary>
		public void Stop()
		{
			entries.Clear();
			foreach (FtpListItem item in Client().GetListing(remoteFolder))
			{
				if (item.Name == "." || item.Name == "..")
				{
					continue;
				}
				entries.Add(new RemoteEntry { Name = item.Name, Folder = item.Type == FtpObjectType.Directory });
			}
		}

		public override void Finish()
		{
			if (StringUtil2.Tk(remoteFile))
			{
				throw new MelmeTro.MIRORELException("", "Please specify a remote file.");
			}
			using (MemoryStream body = new MemoryStream())
			{
				if (!Client().DownloadStream(body, RemotePath()))
				{
					throw new MelmeTro.MIRORELException("", "The remote file " + RemotePath() + " could not be read.");
				}
				body.Position = 0;
				Deliver(body, body.Length);
			}
		}

		public override void Reset() { Client().UploadStream(uploadSource, RemotePath(), FtpRemoteExists.Overwrite); }

		public void Apply(string path) { Client().DeleteFile(path); }

		public void AttachFile(string path) { Client().DeleteDirectory(path); }

		public void Authenticate(string directory) { Client().CreateDirectory(directory); }

		public override void Abort() { Dispose(); }

		public override void Dispose()
		{
			if (client != null)
			{
				client.Dispose();
				client = null;
			}
		}
	}

	/// <summary>
	/// The SFTP client base of SftpConnection (held by no part), over SSH.NET, under the names SftpConnection and
	/// SftpStorage call: c the host, H the port, x the user, P the password, E a client key (its file or text, with its
	/// password), B the time-out, S the listener, l the download sink, W the upload source, M (set true: no call tells what
	/// it switches); the server's host key judged by MarkComplete (SftpConnection accepts every key); the
	/// listing of the current folder (BeginListing; g the entries' change times), the download of the current file
	/// (Finish), j a file's deletion, On the remote file and df its upload, ds the disconnection.
	/// </summary>
	internal partial class DAC : FileSessionBase
	{
		private string host = "", user = "", password = "", keyText = "", keyPassword = "";
		private int port = 22;
		private SftpClient client;

		public virtual void Log2(int level, string message, string details) { }
		public virtual void MarkComplete(byte[] data, string errorMessage, string property, string filePath, string remotePath, string localPath, bool[] flags) { }

		public string dd(string setting) { return AddOption(setting); }
		/// <summary>Set true by SftpConnection before anything else; no call tells what it switches, so it changes nothing.</summary>
		public void M(bool value) { }
		public void c(string value) { host = value ?? ""; }
		public void H(int value) { port = value; }
		public void x(string value) { user = value ?? ""; }
		public void P(string value) { password = value ?? ""; }
		public void E(int type, string key, string keyPasswordValue, string subject) { keyText = key ?? ""; keyPassword = keyPasswordValue ?? ""; }
		public void B(int seconds) { timeoutSeconds = seconds; }
		public void S(IRecordSink listener) { transferListener = listener; }
		public void l(Stream sink) { downloadSink = sink; }
		public void W(Stream source) { uploadSource = source; }
		public void On(string path) { int cut = (path ?? "").LastIndexOf('/'); remoteFolder = cut <= 0 ? "/" : path.Substring(0, cut); remoteFile = cut < 0 ? path : path.Substring(cut + 1); }

		private SftpClient Client()
		{
			if (client != null && client.IsConnected)
			{
				return client;
			}
			System.Collections.Generic.List<AuthenticationMethod> methods = new System.Collections.Generic.List<AuthenticationMethod>();
			if (!StringUtil2.Tk(keyText))
			{
				PrivateKeyFile key = File.Exists(keyText) ? new PrivateKeyFile(keyText, keyPassword) : new PrivateKeyFile(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(keyText)), keyPassword);
				methods.Add(new PrivateKeyAuthenticationMethod(user, key));
			}
			methods.Add(new PasswordAuthenticationMethod(user, password));
			ConnectionInfo info = StringUtil2.Tk(firewallHost) || firewallType == 0
				? new ConnectionInfo(host, port, user, methods.ToArray())
				: new ConnectionInfo(host, port, user, firewallType == 2 ? ProxyTypes.Socks4 : firewallType == 3 ? ProxyTypes.Socks5 : ProxyTypes.Http, firewallHost, firewallPort > 0 ? firewallPort : firewallType == 1 ? 80 : 1080, firewallUser, firewallPassword, methods.ToArray());
			info.Timeout = TimeSpan.FromSeconds(timeoutSeconds <= 0 ? 60 : timeoutSeconds);
			client = new SftpClient(info);
			client.HostKeyReceived += (sender, e) =>
			{
				bool[] accept = new bool[] { false };
				MarkComplete(e.HostKey, "", "", e.HostKeyName, host, "", accept);
				e.CanTrust = accept[0];
			};
			client.Connect();
			return client;
		}

		public void BeginListing()
		{
			entries.Clear();
			foreach (ISftpFile file in Client().ListDirectory(remoteFolder))
			{
				if (file.Name == "." || file.Name == "..")
				{
					continue;
				}
				entries.Add(new RemoteEntry { Name = file.Name, Folder = file.IsDirectory, Modified = file.LastWriteTimeUtc });
			}
		}

		/// <summary>An entry's change time (UTC, ISO 8601).</summary>
		public string g(int index) { return entries[index].Modified.HasValue ? entries[index].Modified.Value.ToString("o") : null; }

		public override void Finish()
		{
			using (MemoryStream body = new MemoryStream())
			{
				Client().DownloadFile(RemotePath(), body);
				body.Position = 0;
				Deliver(body, body.Length);
			}
		}

		/// <summary>Deletes the file at a path (SftpStorage's fourth call, the storages' removal of an item, as S3's rx and FTP's Apply are).</summary>
		public void j(string path) { Client().DeleteFile(path); }

		public void df() { Client().UploadFile(uploadSource, RemotePath(), true); }

		public override void Reset() { df(); }

		public void ds() { Dispose(); }

		public override void Abort() { Dispose(); }

		public override void Dispose()
		{
			if (client != null)
			{
				client.Dispose();
				client = null;
			}
		}
	}
}
