using System;
using System.Collections.Generic;
using System.IO;
using Azure;
using Azure.Core;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;

namespace OAuthClient
{
	/// <summary>
	/// The Azure Blob client base of AzureBlobClient (held by no part), over Azure.Storage.Blobs, under the names
	/// AzureBlobClient, AzureBlobStorageProvider, BlobChunkUploader and BlobUploadPartJob call: the account (r), its shared
	/// key (S), a shared access signature (the "SharedAccessSignature" setting) or a bearer token (D "Bearer ..."), the
	/// endpoint suffix ("Endpoint" setting), the time-out (lK), the listener (l), the container (u); a blob's properties
	/// (ly, its size H(0)) and its download by range into the listener's transfer events (lS, lr); a listing by prefix and
	/// delimiter page by page (ll, a, i; g/o/P/E the blobs, their names, creation and change times; "PrefixCount" and
	/// "Prefix[n]" the folders, read through dd; H the next marker); S() stops; an upload (lD the content, g(name, 0, size)
	/// puts the blob; lw the overwrite flag), the blocks of a chunked upload (c the data, S(name, id) puts a block, H(id, n)
	/// lists it, i(name, "") commits the list) and a copy (S(source, target, container)). "StatusLine" is the last answer's.
	/// </summary>
	internal partial class DLu : ProtocolClientBase
	{
		private string account = "", accessKey = "", authorization = "", container = "", range = "", prefix = "", delimiter = "", marker = "", statusLine = "";
		private bool overwrite, storePrefixes;
		private Stream uploadSource;
		private byte[] blockData;
		private readonly List<BlobItem> blobs = new List<BlobItem>();
		private readonly List<string> folders = new List<string>();
		private readonly List<string> blockIds = new List<string>();
		private long blobSize;

		public virtual void nO(int level, string message, string details) { }
		public virtual void Le(int status) { }
		public virtual void K(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }

		protected override void OnServerCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept) { K(certificate, subject, issuer, status, accept); }

		/// <summary>A setting, or the listing's PrefixCount and Prefix[n], or the last answer's StatusLine.</summary>
		public string dd(string setting)
		{
			string name = (setting ?? "").Trim();
			if (name.Equals("PrefixCount", StringComparison.OrdinalIgnoreCase)) { return folders.Count.ToString(); }
			if (name.StartsWith("Prefix[", StringComparison.OrdinalIgnoreCase) && name.EndsWith("]")) { return folders[int.Parse(name.Substring(7, name.Length - 8))]; }
			if (name.Equals("StatusLine", StringComparison.OrdinalIgnoreCase)) { return statusLine; }
			if (name.StartsWith("StorePrefixList=", StringComparison.OrdinalIgnoreCase)) { storePrefixes = StringUtil2.kd(name.Substring(16), false); }
			return AddOption(setting);
		}

		public void dI(string file) { LoadCertificateFile(file); }
		public void wA(int type, string store, string password, string subject) { SetServerCertificate(type, store, password, subject); }
		public void de(int mode) { SetSslMode(mode); }
		public void lK(int seconds) { timeoutSeconds = seconds; }
		public void l(IDetailSink listener) { transferListener = listener; }
		public void r(string value) { account = value ?? ""; }
		public void S(string key) { accessKey = key ?? ""; }
		public void D(string value) { authorization = value ?? ""; }
		public void u(string value) { container = value ?? ""; }
		public void lS(string value) { range = value ?? ""; }
		public void ll(string value) { prefix = value ?? ""; blobs.Clear(); folders.Clear(); marker = ""; }
		public void a(string value) { delimiter = value ?? ""; }
		public void lw(bool value) { overwrite = value; }
		public void lD(Stream content) { uploadSource = content; }
		public void c(byte[] data) { blockData = data; }
		public void S() { interrupted = true; }

		/// <summary>A bearer token as Azure.Core's credential.</summary>
		private sealed class BearerToken : TokenCredential
		{
			private readonly string token;
			public BearerToken(string token) { this.token = token; }
			public override AccessToken GetToken(TokenRequestContext requestContext, System.Threading.CancellationToken cancellationToken) { return new AccessToken(token, DateTimeOffset.MaxValue); }
			public override System.Threading.Tasks.ValueTask<AccessToken> GetTokenAsync(TokenRequestContext requestContext, System.Threading.CancellationToken cancellationToken) { return new System.Threading.Tasks.ValueTask<AccessToken>(GetToken(requestContext, cancellationToken)); }
		}

		private BlobContainerClient Container()
		{
			BlobClientOptions options = AzureOptions(new BlobClientOptions(), account, "blob", out Uri service);
			BlobServiceClient client;
			string signature = Option("SharedAccessSignature", "");
			if (!StringUtil2.Tk(accessKey))
			{
				client = new BlobServiceClient(service, new StorageSharedKeyCredential(account, accessKey), options);
			}
			else if (!StringUtil2.Tk(signature))
			{
				client = new BlobServiceClient(service, new AzureSasCredential(signature), options);
			}
			else if (authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
			{
				client = new BlobServiceClient(service, new BearerToken(authorization.Substring(7)), options);
			}
			else
			{
				client = new BlobServiceClient(service, options);
			}
			return client.GetBlobContainerClient(container);
		}

		private T Run<T>(Func<Response<T>> call)
		{
			try
			{
				Response<T> response = call();
				statusLine = "HTTP/1.1 " + response.GetRawResponse().Status + " " + response.GetRawResponse().ReasonPhrase;
				return response.Value;
			}
			catch (RequestFailedException ex)
			{
				statusLine = "HTTP/1.1 " + ex.Status + " " + ex.ErrorCode;
				throw AzureError(ex);
			}
		}

		/// <summary>Reads a blob's properties: H(0) is its size.</summary>
		public void ly(string blob) { blobSize = Run(() => Container().GetBlobClient(blob).GetProperties()).ContentLength; }

		/// <summary>The size of the blob whose properties were read (index 0).</summary>
		public long H(int index) { return blobSize; }

		/// <summary>Downloads a blob (the range lS when set) into the listener's transfer events.</summary>
		public void lr(string blob)
		{
			BlobDownloadOptions options = new BlobDownloadOptions();
			if (!StringUtil2.Tk(range))
			{
				string[] bounds = range.Split('-');
				long start = long.Parse(bounds[0]);
				options.Range = bounds.Length > 1 && bounds[1].Length > 0 ? new HttpRange(start, long.Parse(bounds[1]) - start + 1) : new HttpRange(start);
			}
			interrupted = false;
			BlobDownloadStreamingResult result = Run(() => Container().GetBlobClient(blob).DownloadStreaming(options));
			using (Stream body = result.Content)
			{
				TransferDown(body, container, blob, result.Details.ContentLength);
			}
		}

		/// <summary>Lists the next page of blobs (and, with a delimiter, folders) under the prefix.</summary>
		public void i()
		{
			IEnumerator<Page<BlobHierarchyItem>> pages = Container().GetBlobsByHierarchy(BlobTraits.None, BlobStates.None, StringUtil2.Tk(delimiter) ? null : delimiter, StringUtil2.Tk(prefix) ? null : prefix).AsPages(StringUtil2.Tk(marker) ? null : marker).GetEnumerator();
			blobs.Clear();
			folders.Clear();
			marker = "";
			if (pages.MoveNext())
			{
				foreach (BlobHierarchyItem item in pages.Current.Values)
				{
					if (item.IsPrefix)
					{
						if (storePrefixes)
						{
							folders.Add(item.Prefix);
						}
					}
					else
					{
						blobs.Add(item.Blob);
					}
				}
				marker = pages.Current.ContinuationToken ?? "";
			}
		}

		public int g() { return blobs.Count; }
		public string o(int index) { return blobs[index].Name; }
		public string P(int index) { return blobs[index].Properties.CreatedOn.HasValue ? blobs[index].Properties.CreatedOn.Value.UtcDateTime.ToString("o") : ""; }
		public string E(int index) { return blobs[index].Properties.LastModified.HasValue ? blobs[index].Properties.LastModified.Value.UtcDateTime.ToString("o") : ""; }

		/// <summary>The next page's marker, empty after the last page.</summary>
		public string H() { return marker; }

		/// <summary>Puts a block blob: the content given by lD, else an empty one (a chunked upload then commits its blocks).</summary>
		public void g(string blob, int type, long size)
		{
			BlobClient client = Container().GetBlobClient(blob);
			Run(() => client.Upload(uploadSource ?? new MemoryStream(new byte[0]), overwrite));
		}

		/// <summary>Puts a block of a chunked upload (the data given by c).</summary>
		public void S(string blob, string blockId)
		{
			BlockBlobClient client = Container().GetBlockBlobClient(blob);
			using (MemoryStream data = new MemoryStream(blockData ?? new byte[0]))
			{
				Run(() => client.StageBlock(blockId, data));
			}
		}

		/// <summary>Lists a block id for the commit, in the order given.</summary>
		public void H(string blockId, int kind) { blockIds.Add(blockId); }

		/// <summary>Commits the blocks listed.</summary>
		public void i(string blob, string leaseId) { Run(() => Container().GetBlockBlobClient(blob).CommitBlockList(blockIds)); }

		/// <summary>Copies a blob of the container to a blob of another container (of the same account).</summary>
		public void S(string source, string target, string targetContainer)
		{
			BlobContainerClient from = Container();
			Uri sourceUri = from.GetBlobClient(source).Uri;
			string current = container;
			container = targetContainer;
			try
			{
				BlobClient to = Container().GetBlobClient(target);
				Run(() => to.StartCopyFromUri(sourceUri).WaitForCompletion());
			}
			finally
			{
				container = current;
			}
		}

		private string leaseId;

		/// <summary>
		/// A lease on a blob before its deletion (Relocate: action 0, no proposed id, 15 seconds, the shortest lease): the
		/// values fit Azure's lease call, so action 0 acquires one for the duration and keeps its id for the delete; no
		/// caller asks another action.
		/// </summary>
		public void S(string blob, int action, string proposedId, int seconds)
		{
			if (action != 0)
			{
				throw new MelmeTro.MIRORELException("", "The lease action " + action + " is not supported.");
			}
			BlobLeaseClient lease = Container().GetBlobClient(blob).GetBlobLeaseClient(StringUtil2.Tk(proposedId) ? null : proposedId);
			leaseId = Run(() => lease.Acquire(TimeSpan.FromSeconds(seconds))).LeaseId;
		}

		/// <summary>Deletes a blob (its snapshots too unless the option is 1: the blob alone), under the lease acquired when there is one (088's twin BlobFileSystem.DeleteFile makes the same two-argument call).</summary>
		public void g(string blob, int option)
		{
			BlobRequestConditions conditions = StringUtil2.Tk(leaseId) ? null : new BlobRequestConditions { LeaseId = leaseId };
			try
			{
				Response response = Container().GetBlobClient(blob).Delete(option == 1 ? DeleteSnapshotsOption.None : DeleteSnapshotsOption.IncludeSnapshots, conditions);
				statusLine = "HTTP/1.1 " + response.Status + " " + response.ReasonPhrase;
			}
			catch (RequestFailedException ex)
			{
				throw AzureError(ex);
			}
			finally
			{
				leaseId = null;
			}
		}

		public void Dispose() { }
	}
}
