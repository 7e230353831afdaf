using System;
using System.Collections.Generic;
using System.IO;
using Azure;
using Azure.Storage;
using Azure.Storage.Files.Shares;
using Azure.Storage.Files.Shares.Models;

namespace OAuthClient
{
	/// <summary>
	/// The Azure Files client base of AzureFileClient (held by no part), over Azure.Storage.Files.Shares, under the names
	/// AzureFileProvider and AzureFileClient call: the account (t), its shared key (P) or a shared access signature (the
	/// "SharedAccessSignature" setting), the endpoint suffix ("Endpoint"), the time-out (S), the listener (W), the share
	/// (Y); a file's download into the listener's transfer events (E), a folder's listing page by page (u; Y() the entries,
	/// a/i/V their names, change times and kinds, 0 a file and 1 a folder; V() the next marker), l() stops, Dispose.
	/// dd/dI/wA are SslConfigurator's setting, certificate file and server certificate.
	/// </summary>
	internal partial class ApiClientBase : ProtocolClientBase
	{
		private string account = "", accessKey = "", share = "", marker = "";
		private readonly List<ShareFileItem> entries = new List<ShareFileItem>();

		public virtual void OnLog(int level, string message, string section) { }
		public virtual void VerifyCertificate(byte[] certificate, string host, string subject, string issuer, bool[] accepted) { }

		protected override void OnServerCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept) { VerifyCertificate(certificate, subject, issuer, status, accept); }

		public string dd(string setting) { return AddOption(setting); }
		public void dI(string file) { LoadCertificateFile(file); }
		public void wA(int type, string store, string password, string subject) { SetServerCertificate(type, store, password, subject); }
		public void S(int seconds) { timeoutSeconds = seconds; }
		public void t(string value) { account = value ?? ""; }
		public void P(string key) { accessKey = key ?? ""; }
		public void W(INoticeSink listener) { transferListener = listener; }
		public void Y(string value) { share = value ?? ""; entries.Clear(); marker = ""; }
		public void l() { interrupted = true; }

		private ShareClient Share()
		{
			ShareClientOptions options = AzureOptions(new ShareClientOptions(), account, "file", out Uri service);
			ShareServiceClient client = !StringUtil2.Tk(accessKey)
				? new ShareServiceClient(service, new StorageSharedKeyCredential(account, accessKey), options)
				: new ShareServiceClient(service, new AzureSasCredential(Option("SharedAccessSignature", "")), options);
			return client.GetShareClient(share);
		}

		private static T Run<T>(Func<Response<T>> call)
		{
			try
			{
				return call().Value;
			}
			catch (RequestFailedException ex)
			{
				throw AzureError(ex);
			}
		}

		/// <summary>Downloads a file of the share into the listener's transfer events.</summary>
		public void E(string path)
		{
			string folder = Path.GetDirectoryName(path.Replace('/', Path.DirectorySeparatorChar)) ?? "";
			ShareFileClient file = Share().GetDirectoryClient(folder.Replace(Path.DirectorySeparatorChar, '/')).GetFileClient(Path.GetFileName(path));
			interrupted = false;
			ShareFileDownloadInfo info = Run(() => file.Download());
			using (Stream body = info.Content)
			{
				TransferDown(body, share, path, info.ContentLength);
			}
		}

		/// <summary>Lists the next page of a folder's files and folders.</summary>
		public void u(string path)
		{
			ShareDirectoryClient folder = StringUtil2.Tk(path) ? Share().GetRootDirectoryClient() : Share().GetDirectoryClient(path);
			IEnumerator<Page<ShareFileItem>> pages = folder.GetFilesAndDirectories(new ShareDirectoryGetFilesAndDirectoriesOptions { Traits = ShareFileTraits.Timestamps }).AsPages(StringUtil2.Tk(marker) ? null : marker).GetEnumerator();
			entries.Clear();
			marker = "";
			if (pages.MoveNext())
			{
				entries.AddRange(pages.Current.Values);
				marker = pages.Current.ContinuationToken ?? "";
			}
		}

		public int Y() { return entries.Count; }
		public string a(int index) { return entries[index].Name; }
		public string i(int index) { return entries[index].Properties != null && entries[index].Properties.LastModified.HasValue ? entries[index].Properties.LastModified.Value.UtcDateTime.ToString("o") : ""; }
		public int V(int index) { return entries[index].IsDirectory ? 1 : 0; }
		public string V() { return marker; }

		public void Dispose() { }
	}
}
