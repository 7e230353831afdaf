using System.Collections;
using System.Text;
using System.Xml;

namespace DataAccess
{
	// 090's FileServiceClient (the Azure Files REST client): the members FileShareFileSystem calls, sent over ComponentBase's
	// eX to https://<account>.file.core.windows.net/<share>/<path>, with the SAS token appended, or signed with the
	// account key (Shared Key) when one is set, as the twin's signer does
	internal class FileClientBase : ComponentBase
	{
		// 090's FileServiceClient settings: account, its key or a SAS token, the host suffix, the share at work
		public string AccountName = "", AccessKey = "", SasToken = "", HostName = ".core.windows.net";
		private string shareName = "", nextMarker = "", nextSharesMarker = "";
		private readonly ArrayList fileEntries = new ArrayList(), shares = new ArrayList();

		// whether an upload replaces a file of the same name (FileShareFileSystem deletes it first, else stops with 608)
		public bool Overwrite;

		public FileClientBase(object owner, object config) : base(owner, config) { }

		// 090's FileServiceClient.SetShareNameValue: the share, its slashes removed
		public void w(string share) { shareName = (share ?? "").Replace("/", "").Trim(); }

		// 090's FileServiceClient.NextSharesMarker / NextMarker: empty after the last page
		public string h() { return nextSharesMarker; }

		public string T() { return nextMarker; }

		// 090's FileServiceClient.GetFileEntries: the names listed by Lf, and the shares listed by w()
		public ArrayList GetFileEntries() { return fileEntries; }

		public ArrayList GetShares() { return shares; }

		// 090's FileServiceClient.ListShares: one page of the account's shares
		public void w()
		{
			XmlDocument doc = Send("GET", Url("", "", "comp=list" + Marker(nextSharesMarker)), null, null);
			if (nextSharesMarker.Length == 0) shares.Clear();
			foreach (XmlNode name in doc.SelectNodes("/EnumerationResults/Shares/Share/Name")) shares.Add(name.InnerText);
			nextSharesMarker = doc.SelectSingleNode("/EnumerationResults/NextMarker")?.InnerText ?? "";
		}

		// 090's FileServiceClient.ListDirectory: one page of the directory's entries
		public void Lf(string path)
		{
			XmlDocument doc = Send("GET", Url(shareName, Normalize(path), "restype=directory&comp=list" + Marker(nextMarker)), null, null);
			if (nextMarker.Length == 0) fileEntries.Clear();
			foreach (XmlNode name in doc.SelectNodes("/EnumerationResults/Entries/*/Name")) fileEntries.Add(name.InnerText);
			nextMarker = doc.SelectSingleNode("/EnumerationResults/NextMarker")?.InnerText ?? "";
		}

		// 090's FileServiceClient.DownloadFileContent: the file's properties (HEAD); a missing file ends in an error
		public void i(string path) { Send("HEAD", Url(shareName, Required(path, "FilePath"), ""), null, null); }

		// 090's FileServiceClient.DownloadFile: the file's content into the response stream (vd)
		public void a(string path) { Send("GET", Url(shareName, Required(path, "FilePath"), ""), null, null); }

		// 090's FileServiceClient.DeleteFile / DeleteDirectory / DeleteShare
		public void M(string path) { Send("DELETE", Url(shareName, Required(path, "FilePath"), ""), null, null); }

		public new void S(string path) { Send("DELETE", Url(shareName, Required(path, "FilePath"), "restype=directory"), null, null); }

		public new void E() { Send("DELETE", Url(shareName, "", "restype=share"), null, null); }

		// 090's FileServiceClient.CreateDirectory / CreateShare
		public string D(string path)
		{
			string normalized = Normalize(Required(path, "NewFolderPath"));
			Send("PUT", Url(shareName, normalized, "restype=directory"), null, null);
			return normalized;
		}

		public new void J() { Send("PUT", Url(shareName, "", "restype=share"), null, null); }

		// 090's FileServiceClient.WriteFile: creates the file at the length of the request stream (vP), then writes its bytes
		// as one range (x-ms-write: update)
		public string LL(string path)
		{
			string normalized = Normalize(Required(path, "NewFilePath"));
			byte[] data = RequestStreamBytes();
			Send("PUT", Url(shareName, normalized, ""), "x-ms-type: file\r\nx-ms-content-length: " + data.Length + "\r\n", null);
			if (data.Length > 0)
				Send("PUT", Url(shareName, normalized, "comp=range"), "x-ms-write: update\r\nx-ms-range: bytes=0-" + (data.Length - 1) + "\r\n", data);
			return normalized;
		}

		// 090's FileServiceClient.CopyFile: copies the file of the current share to the path in the destination share (the
		// current one when empty), the source named by its URL
		public string Y(string source, string destination, string destinationShare)
		{
			Required(source, "FromFilePath");
			Required(destination, "ToFilePath");
			string target = Url(string.IsNullOrEmpty(destinationShare) ? shareName : destinationShare, Normalize(destination), "");
			Send("PUT", target, "x-ms-copy-source: " + Url(shareName, Normalize(source), "") + "\r\n", null);
			return ResponseHeader("x-ms-copy-status") == "pending" ? ResponseHeader("x-ms-copy-id") : "";
		}

		// TransferClient.SplitPath for FileShareFileSystem's calls, as DavClientBase's (TransferClient.cs is out of the
		// build); drop it once TransferClient.cs builds
		protected internal static class TransferClient
		{
			public static void SplitPath(string path, ByteBuffer2 head, ByteBuffer2 tail, bool fromStart) { DavClientBase.TransferClient.SplitPath(path, head, tail, fromStart); }
		}

		// 090's FileServiceClient.NormalizePath: a leading "/", no trailing one
		private static string Normalize(string path)
		{
			string result = (path ?? "").StartsWith("/") ? path : "/" + path;
			return result.Length > 1 && result.EndsWith("/") ? result.Substring(0, result.Length - 1) : result;
		}

		private static string Marker(string marker) { return marker.Length > 0 ? "&marker=" + System.Uri.EscapeDataString(marker) : ""; }

		// 090's FileServiceClient.BuildUrl + AppendSasToken
		private string Url(string share, string path, string query)
		{
			if (share.Length == 0 && (path.Length > 0 || query.StartsWith("restype"))) throw new EdiException(604, "RemotePath must be specified.");
			var url = new StringBuilder("https://").Append(AccountName).Append(".file").Append(HostName);
			if (share.Length > 0) url.Append('/').Append(System.Uri.EscapeDataString(share));
			foreach (string part in path.Split('/', System.StringSplitOptions.RemoveEmptyEntries)) url.Append('/').Append(System.Uri.EscapeDataString(part));
			if (share.Length == 0) url.Append('/');
			string sas = SasToken.TrimStart('?');
			if (AccessKey.Length == 0 && sas.Length > 0) query = query.Length > 0 ? query + "&" + sas : sas;
			return query.Length > 0 ? url + "?" + query : url.ToString();
		}

		// a header of the last response ("" when missing)
		private string ResponseHeader(string name) { return StringUtil2.FindHeader(GetResponseHeaders(), name); }

		private XmlDocument Send(string method, string requestUrl, string headers, byte[] body)
		{
			return AzureStorageRequest.Send(this, AccountName, AccessKey, method, requestUrl, headers, body);
		}
	}
}
