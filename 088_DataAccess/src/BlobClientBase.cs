using System.Collections;
using System.Text;
using System.Xml;

namespace DataAccess
{
	// 090's BlobServiceClient (the Azure Blob REST client): the members BlobFileSystem calls, sent over ComponentBase's eX to
	// https://<account>.blob.core.windows.net/<container>/<blob>, with the SAS token appended or signed with the account key
	// (AzureStorageRequest)
	internal class BlobClientBase : ComponentBase
	{
		// 090's BlobServiceClient settings: account, its key or a SAS token, the endpoint suffix
		public string AccountName = "", AccessKey = "", SasToken = "", EndpointSuffix = "core.windows.net";
		private string container = "", delimiter = "", prefix = "", marker = "", containerMarker = "";
		private bool storePrefixList;
		private readonly ArrayList blobs = new ArrayList(), prefixes = new ArrayList(), containers = new ArrayList();

		// 090's BlobServiceClient dbv: whether a create or copy may replace a blob of the same name (else it is sent with
		// If-None-Match "*", and BlobFileSystem stops with 608 when one exists)
		public bool Overwrite;

		public BlobClientBase(object owner, object config) : base(owner, config) { }

		// 090's BlobServiceClient.SetContainerName / SetDelimiter / SetPrefix / SetStorePrefixList
		public void D(string value) { container = (value ?? "").Trim(); }

		public void C(string value) { delimiter = value ?? ""; }

		public void i(string value) { prefix = value ?? ""; }

		public void E(bool value) { storePrefixList = value; }

		// 090's BlobServiceClient.GetMarker (blobs) and its container marker: empty after the last page
		public new string k() { return marker; }

		public string U() { return containerMarker; }

		// 090's BlobServiceClient.GetBlobEntries: the blobs of the listing (and of FetchBlobProperties)
		public ArrayList l() { return blobs; }

		// 090's BlobServiceClient.ListContainers: one page of the account's containers
		public void XM()
		{
			XmlDocument doc = Send("GET", Url("", "", "comp=list" + Query("marker", containerMarker) + Query("prefix", prefix)), null, null);
			if (containerMarker.Length == 0) containers.Clear();
			foreach (XmlNode name in doc.SelectNodes("/EnumerationResults/Containers/Container/Name")) containers.Add(name.InnerText);
			containerMarker = doc.SelectSingleNode("/EnumerationResults/NextMarker")?.InnerText ?? "";
		}

		// 090's BlobServiceClient.ListBlobs: one page of the container's blobs (the prefixes under the delimiter kept apart)
		public void Xf()
		{
			string query = "restype=container&comp=list" + Query("marker", marker) + Query("prefix", prefix) + Query("delimiter", delimiter);
			XmlDocument doc = Send("GET", Url(Container(), "", query), null, null);
			if (marker.Length == 0) blobs.Clear();
			if (!storePrefixList || marker.Length == 0) prefixes.Clear();
			foreach (XmlNode name in doc.SelectNodes("/EnumerationResults/Blobs/Blob/Name")) blobs.Add(new ResourceItem(name.InnerText));
			foreach (XmlNode name in doc.SelectNodes("/EnumerationResults/Blobs/BlobPrefix/Name")) prefixes.Add(name.InnerText);
			marker = doc.SelectSingleNode("/EnumerationResults/NextMarker")?.InnerText ?? "";
		}

		// 090's BlobServiceClient.FetchBlobProperties: the blob's properties (HEAD) as the one entry of l(); a missing blob
		// ends in an error
		public void p(string blob)
		{
			Send("HEAD", Url(Container(), Required(blob, "Blob"), ""), null, null);
			blobs.Clear();
			blobs.Add(new ResourceItem(blob));
		}

		// 090's BlobServiceClient.DownloadBlob: the blob's content into the response stream (vd)
		public void U(string blob) { Send("GET", Url(Container(), Required(blob, "Blob"), ""), null, null); }

		// 090's BlobServiceClient.DeleteBlob: 0 the blob alone, 1 its snapshots only, 2 both
		public void R(string blob, int deleteAction)
		{
			if (deleteAction < 0 || deleteAction > 2) throw new EdiException(202, "DeleteAction must be 0, 1, or 2.");
			string headers = deleteAction == 0 ? null : "x-ms-delete-snapshots: " + (deleteAction == 1 ? "only" : "include") + "\r\n";
			Send("DELETE", Url(Container(), Required(blob, "Blob"), ""), headers, null);
		}

		// 090's BlobServiceClient.CreateContainer / DeleteContainer
		public void C() { Send("PUT", Url(Container(), "", "restype=container"), null, null); }

		public new void J() { Send("DELETE", Url(Container(), "", "restype=container"), null, null); }

		// 090's BlobServiceClient.CreateBlob: type 0 a block blob of the request stream's (vP) bytes in one request, 1 an
		// empty page blob of the given size (a multiple of 512), 2 an empty append blob
		public void V(string blob, int blobType, long pageBlobSize)
		{
			Required(blob, "Blob");
			if (blobType < 0 || blobType > 2) throw new EdiException(202, "BlobType must be 0, 1, or 2.");
			if (blobType == 1 && (pageBlobSize < 0 || pageBlobSize % 512 > 0))
				throw new EdiException(202, "When creating a page blob, PageBlobSize must be greater than or equal to 0, and a multiple of 512.");
			byte[] body = blobType == 0 ? RequestStreamBytes() : null;
			string headers = "x-ms-blob-type: " + (blobType == 0 ? "BlockBlob" : blobType == 1 ? "PageBlob" : "AppendBlob") + "\r\n"
				+ (blobType == 1 ? "x-ms-blob-content-length: " + pageBlobSize + "\r\n" : "") + (Overwrite ? "" : "If-None-Match: *\r\n");
			Send("PUT", Url(Container(), blob, ""), headers, body);
		}

		// 090's BlobServiceClient.CopyBlob: copies the blob of the current container to the destination container (the current
		// one when empty), the source named by its URL; the copy id while the copy is pending, else ""
		public string f(string sourceBlob, string destinationBlob, string destinationContainer)
		{
			string source = Url(Container(), Required(sourceBlob, "SrcBlob"), "");
			string target = Url(string.IsNullOrEmpty(destinationContainer) ? container : destinationContainer, Required(destinationBlob, "DestBlob"), "");
			Send("PUT", target, "x-ms-copy-source: " + source + "\r\n" + (Overwrite ? "" : "If-None-Match: *\r\n"), null);
			return StringUtil2.FindHeader(GetResponseHeaders(), "x-ms-copy-status") == "pending" ? StringUtil2.FindHeader(GetResponseHeaders(), "x-ms-copy-id") : "";
		}

		// TransferClient.SplitPath for BlobFileSystem's calls, as DavClientBase's (TransferClient.cs is out of the build);
		// drop it once TransferClient.cs builds
		protected internal static class TransferClient
		{
			public static void SplitPath(string path, ByteBuffer2 head, ByteBuffer2 tail, bool fromStart) { DavClientBase.TransferClient.SplitPath(path, head, tail, fromStart); }
		}

		// 090's BlobServiceClient.CheckContainer (its error 604 and text)
		private string Container()
		{
			if (container.Length == 0) throw new EdiException(604, "The Container property must be set before calling this method.");
			return container;
		}

		private static string Query(string name, string value) { return value.Length > 0 ? "&" + name + "=" + System.Uri.EscapeDataString(value) : ""; }

		// 090's BlobServiceClient.BuildUrl: the blob name's slashes kept, its other characters escaped; the SAS token appended
		private string Url(string containerName, string blob, string query)
		{
			var url = new StringBuilder("https://").Append(AccountName).Append(".blob.").Append(EndpointSuffix).Append('/');
			if (containerName.Length > 0) url.Append(System.Uri.EscapeDataString(containerName));
			if (blob.Length > 0) url.Append('/').Append(string.Join("/", System.Array.ConvertAll(blob.Split('/'), System.Uri.EscapeDataString)));
			string sas = SasToken.TrimStart('?');
			if (AccessKey.Length == 0 && sas.Length > 0) query = query.Length > 0 ? query + "&" + sas : sas;
			return query.Length > 0 ? url + "?" + query : url.ToString();
		}

		private XmlDocument Send(string method, string requestUrl, string headers, byte[] body)
		{
			return AzureStorageRequest.Send(this, AccountName, AccessKey, method, requestUrl, headers, body);
		}
	}

	// 090's BlobServiceClient blob entry: the blob's name (TK)
	internal sealed class ResourceItem
	{
		private readonly string name;

		public ResourceItem(string name) { this.name = name ?? ""; }

		public string TK() { return name; }
	}
}
