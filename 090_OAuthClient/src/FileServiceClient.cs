/*
 * Builds and issues requests against a file share service. Each public operation first checks that
 * a share name is set, then turns paths into a URL with BuildUrl (scheme, account name, ".file",
 * host suffix, share, escaped path and any shared access signature), adds query parameters and
 * x-ms headers, and passes the URL to M with a numeric code. SendBody is the lower path: it
 * assembles the query string, adds the version and extra headers, has the signer compute a
 * signature over them, and clears per-request state in its finally block. Listing results are read
 * from /EnumerationResults into fileEntries or shares, with continuation markers kept for the next
 * call, and each parsed entry or share is forwarded to the optional event sink. Uploads go through
 * UploadFile, which may create the file first and then relies on WriteChunk to write each chunk as
 * a byte range at a running offset.
 */
using System;
namespace OAuthClient
{

	/// <summary>Client used to communicate with the Azure file storage service.</summary>
	internal class FileServiceClient : hfo, hDW, ICallbackSink, IEventSink
	{
		/// <summary>
		/// Quota sent as x-ms-share-quota by CreateShare; zero or a negative value sends no quota
		/// header.
		/// </summary>
		private int shareQuota = 0;
		private bool deleteSnapshots = false;
		/// <summary>
		/// -1 means no maxresults parameter is sent; any other value must be 1 to 5000, as
		/// SetMaxResults enforces.
		/// </summary>
		private int maxResults = -1;
		private bool sendMetadata = false;
		private bool sendMetadataOnCopy = false;
		private bool useSsl = true;
		/// <summary>
		/// Set only when the connection object given to the constructor implements hDW; while it is
		/// null the Report/Notify forwarders do nothing.
		/// </summary>
		private hDW eventSink;
		private hyv signer;
		/// <summary>
		/// Name/value pairs sent as x-ms-meta- headers on create or copy, and refilled from
		/// response headers by ReadMetadataHeaders.
		/// </summary>
		private DirEntryList metadata = new DirEntryList();
		private DirEntryList defaultParams = new DirEntryList();
		private DirEntryList extraParams = new DirEntryList();
		private DirEntryList fileEntries = new DirEntryList();
		private DirEntryList shares = new DirEntryList();
		private ByteBuffer resourceName = new ByteBuffer();
		private ByteBuffer accountName = new ByteBuffer();
		private ByteBuffer copyId = new ByteBuffer();
		private ByteBuffer copyProgress = new ByteBuffer();
		private ByteBuffer copyStatus = new ByteBuffer();
		private ByteBuffer copyStatusDesc = new ByteBuffer();
		private ByteBuffer hostName = new ByteBuffer();
		private ByteBuffer prefix = new ByteBuffer();
		private ByteQueue contentBuffer = new ByteQueue();
		/// <summary>
		/// Continuation marker from the last ListDirectory, sent as the marker parameter on the
		/// next call and cleared when a response carries no NextMarker.
		/// </summary>
		private ByteBuffer nextMarker = new ByteBuffer();
		private ByteBuffer shareName = new ByteBuffer();
		/// <summary>
		/// Shared access signature; when it is non-empty, AppendSasToken adds it to every URL that
		/// BuildUrl produces.
		/// </summary>
		private ByteBuffer sasToken = new ByteBuffer();
		private ByteBuffer nextSharesMarker = new ByteBuffer();
		private ByteBuffer otherHeaders = new ByteBuffer();
		/// <summary>
		/// URL of the file being uploaded, built in UploadFile and read by WriteChunk for every
		/// range it writes.
		/// </summary>
		private ByteBuffer uploadUrl = new ByteBuffer();

		/// <summary>Create a new file client object using a resource connection object.</summary>
		/// <param name="aa">resource connection object used by this object</param>
		/// <param name="ab">cache provider object used by this object</param>
		public FileServiceClient(object aa, object ab) : base(aa, ab)
		{

			// Only a connection object that also implements hDW receives progress, entry and share
			// notifications.
			if (aa is hDW)
			{
				eventSink = (hDW)(aa);
			}

			signer = new hyv(ab);

			// ResetFields calls signer.a(), so it must run after the signer has been created.
			ResetFields();
		}

		/// <summary>Reset client object fields to initial state for new client usage.</summary>
		private void ResetFields()
		{
			shareQuota = 0;
			deleteSnapshots = false;
			dbu = 4194304;
			maxResults = -1;
			sendMetadata = false;
			sendMetadataOnCopy = false;
			useSsl = true;
			resourceName.o();
			accountName.o();
			signer.a();
			copyId.o();
			copyProgress.o();
			copyStatus.o();
			copyStatusDesc.o();
			// BuildUrl appends this right after the account name and ".file", so account "acct"
			// gives the host acct.file.core.windows.net.
			hostName.B(".core.windows.net");
			metadata.Clear();
			prefix.o();
			defaultParams.Clear();
			extraParams.Clear();
			fileEntries.Clear();
			contentBuffer.i();
			nextMarker.o();
			shareName.o();
			sasToken.o();
			shares.Clear();
			nextSharesMarker.o();
			uploadUrl.o();
			otherHeaders.o();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetResourceName(string aa)
		{
			resourceName.B(aa);
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetAccountName(string aa)
		{
			accountName.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string HostName()
		{
			return hostName.P();
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetHostName(string aa)
		{
			hostName.B(aa);

			// An empty result restores the default suffix, so the host part of the URL is never
			// left blank.
			hostName.V();

			if(hostName.N() == 0)
			{

				hostName.B(".core.windows.net");

				return;
			}

			// A trailing slash is dropped so that BuildUrl's own '/' after the host does not
			// double it; ".example.net/" is stored as ".example.net".
			if(hostName.SX("/"))
			{

				hostName.a(0, hostName.N() - 1);
			}
		}

		/// <summary>Returns stored value.</summary>
		private int GetMaxResults()
		{
			return maxResults;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		private void SetMaxResults(int aa)
		{
			// Accepts -1 or 1 through 5000; values such as 0, -2 or 5001 throw error 202 and leave
			// the previous value in place.
			if((aa != -1) && ((aa < 1) || (aa > 5000)))
			{
				throw new CryptoException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
			}

			maxResults = aa;
		}

		public override string ApiName()
		{
			return Q.P();
		}

		public override void SetApiName(string aa)
		{
			Q.B(aa);
		}

		/// <summary>Returns stored value.</summary>
		public string NextMarker()
		{
			return nextMarker.P();
		}

		/// <summary>Returns stored value.</summary>
		public DirEntryList GetFileEntries()
		{
			return fileEntries;
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		public void SetShareNameValue(string aa)
		{
			shareName.B(aa);

			shareName.F("/", "");

			shareName.B();
		}

		/// <summary>Returns stored value.</summary>
		public string SasToken()
		{
			return sasToken.P();
		}

		/// <summary>Returns stored value.</summary>
		public string NextSharesMarker()
		{
			return nextSharesMarker.P();
		}

		/// <summary>
		/// After the base reset, every client field goes back to its initial state, so the share
		/// name, SAS token and markers do not carry into the next use.
		/// </summary>
		public override void ResetForRequest()
		{
			base.ResetForRequest();

			ResetFields();
		}

		/// <summary>
		/// Each branch matches the property name with aa.a(...). When aa.P() is true the current
		/// value is returned as text. Otherwise the value from aa is stored and the method falls
		/// through to return an empty string.
		/// </summary>
		protected internal override string ResolveProperty(SettingReader aa)
		{
			// Read-only; reports the same version that AddRequestHeaders sends as x-ms-version.
			if(aa.a("APIVersion") && aa.P())
			{
				return "2018-03-28";
			}

			if(aa.a("CopyId") && aa.P())
			{
				return copyId.P();
			}

			if(aa.a("CopyProgress") && aa.P())
			{
				return copyProgress.P();
			}

			if(aa.a("CopyStatus") && aa.P())
			{
				return copyStatus.P();
			}

			if(aa.a("CopyStatusDesc") && aa.P())
			{
				return copyStatusDesc.P();
			}

			if(aa.a("CreateShareQuota"))
			{
				if (aa.P())
				{
					return System.Convert.ToString(shareQuota);
				}else {
					shareQuota = aa.E();
				}
			}

			else if(aa.a("DeleteShareSnapshots"))
			{
				if (aa.P())
				{
					if (deleteSnapshots) {
						return "True"; }
					return "False";
				}else {
					deleteSnapshots = aa.l();
				}
			}

			else if(aa.a("Endpoint"))
			{
				if (aa.P())
				{
					return HostName();
				}else {
					// Setting Endpoint goes through SetHostName, so its empty-value and
					// trailing-slash rules apply.
					SetHostName(aa.x());
				}
			}

			else {

				if(aa.a("FragmentSize") && !aa.P())
				{
					return "";
				}

				if(aa.a("LastStringToSign") && aa.P())
				{
					return signer.o();
				}

				if(aa.a("MaxResults"))
				{
					if (aa.P())
					{
						return System.Convert.ToString(GetMaxResults());
					}else {
						// Setting MaxResults goes through SetMaxResults, so an out-of-range value
						// throws instead of being stored.
						SetMaxResults(aa.E());
					}
				}

				else if(aa.a("SendMetadata"))
				{
					if (aa.P())
					{
						if (sendMetadata) {
							return "True"; }
						return "False";
					}else {
						sendMetadata = aa.l();
					}
				}

				else if(aa.a("SendMetadataOnCopy"))
				{
					if (aa.P())
					{
						if (sendMetadataOnCopy) {
							return "True"; }
						return "False";
					}else {
						sendMetadataOnCopy = aa.l();
					}
				}

				else if(aa.a("SharedAccessSignature"))
				{
					if (aa.P())
					{
						return sasToken.P();
					}else {
						sasToken.B(aa.x());
					}
				}

				else {
					// Names not matched by any branch here are resolved by the base class.
					return base.ResolveProperty(aa);
				}
			}

			return "";
		}

		/// <summary>Set value.</summary>
		/// <param name="aa">the value to assign</param>
		/// <param name="ab">the value to assign</param>
		public void AddMetadata(string aa, string ab)
		{
			// Pairs are not merged by name; each call adds another pair, and AddMetadataHeaders
			// sends all of them.
			MetadataPair af = new MetadataPair();

			af.SetMetadataName(aa);

			af.SetMetadataValue(ab);

			metadata.Add(af);
		}

		/// <summary>Copy a file to a destination path. Returns the copy id while the copy is pending, otherwise an empty value.</summary>
		/// <param name="aa">source file path to copy</param>
		/// <param name="ab">destination file path for copy</param>
		/// <param name="af">destination share name, or empty to copy within the current share</param>
		public string CopyFile(string aa, string ab, string af)
		{
			CheckShare();

			j(aa, "FromFilePath must be specified when calling this method.", true);

			j(ab, "ToFilePath must be specified when calling this method.", true);

			ByteBuffer ag = new ByteBuffer();

			// The destination share falls back to the current share when af is empty, so
			// CopyFile("/a.txt", "/b.txt", "") copies within the current share.
			ag.B((((ConfigBase)this).q(af) > 0) ? af : shareName.P());
			ag.B();

			ByteBuffer ai = new ByteBuffer();

			BuildUrl(ag.P(), ab, ai);

			// The source URL is built into the shared buffer h and sent as x-ms-copy-source, so it
			// carries the same SAS token as the destination URL.
			BuildUrl(shareName.P(), aa, this.h);

			V("x-ms-copy-source", this.h.P());

			if(sendMetadataOnCopy)
			{

				AddMetadataHeaders();
			}

			M(ai.P(), 5, "");

			// The copy id is returned only when copyStatus passes the "pending" check; in every
			// other case the method returns an empty string.
			ReadCopyHeaders();

			if(!copyStatus.i("pending"))
			{

				return "";
			}

			return copyId.P();
		}

		/// <summary>Create a new file with the given length.</summary>
		/// <param name="aa">new file path to create</param>
		/// <param name="ab">file length upon creation</param>
		public string CreateFile(string aa, long ab)
		{
			CheckShare();

			j(aa, "NewFilePath must be specified when calling this method.", true);

			// Negative lengths are rejected before any request is made; zero is allowed.
			if(ab < 0)
			{

				throw new CryptoException(202, "FileLength must be greater than or equal to 0.");
			}

			// The normalized path is kept in h and returned to the caller in its leading-slash
			// form.
			NormalizePath(aa, this.h);

			ByteBuffer af = new ByteBuffer();

			BuildUrl(shareName.P(), this.h.P(), af);

			V("x-ms-type", "file");

			i("x-ms-content-length", ab);

			if(sendMetadata)
			{

				AddMetadataHeaders();
			}

			M(af.P(), 5, "");

			return this.h.P();
		}

		/// <summary>Create the specified directory object.</summary>
		/// <param name="aa">folder path to create</param>
		public string CreateDirectory(string aa)
		{
			CheckShare();

			j(aa, "NewFolderPath must be specified when calling this method.", true);

			NormalizePath(aa, this.h);

			ByteBuffer ab = new ByteBuffer();

			BuildUrl(shareName.P(), this.h.P(), ab);

			((ProviderHelper)this).o("restype", "directory");

			if(sendMetadata)
			{

				AddMetadataHeaders();
			}

			M(ab.P(), 5, "");

			return this.h.P();
		}

		/// <summary>Creates a new share object.</summary>
		public void CreateShare()
		{
			CheckShare();

			ByteBuffer aa = new ByteBuffer();

			// An empty path gives the share-level URL.
			BuildUrl(shareName.P(), "", aa);

			((ProviderHelper)this).o("restype", "share");

			if(shareQuota > 0)
			{

				t("x-ms-share-quota", shareQuota);
			}

			if(sendMetadata)
			{

				AddMetadataHeaders();
			}

			M(aa.P(), 5, "");
		}

		/// <summary>Delete the specified file.</summary>
		/// <param name="aa">file path to delete</param>
		public void DeleteFile(string aa)
		{
			CheckShare();

			j(aa, "FilePath must be specified when calling this method.", true);

			ByteBuffer ab = new ByteBuffer();

			BuildUrl(shareName.P(), aa, ab);

			M(ab.P(), 6, "");
		}

		/// <summary>Delete the specified directory.</summary>
		/// <param name="aa">directory path to delete</param>
		public void DeleteDirectory(string aa)
		{
			CheckShare();

			j(aa, "FilePath must be specified when calling this method.", true);

			ByteBuffer ab = new ByteBuffer();

			BuildUrl(shareName.P(), aa, ab);

			((ProviderHelper)this).o("restype", "directory");

			M(ab.P(), 6, "");
		}

		/// <summary>Delete the current share.</summary>
		public void DeleteShare()
		{
			CheckShare();

			ByteBuffer aa = new ByteBuffer();

			BuildUrl(shareName.P(), "", aa);

			((ProviderHelper)this).o("restype", "share");

			if(deleteSnapshots)
			{

				// The snapshot header is added only when DeleteShareSnapshots has been set to
				// true.
				V("x-ms-delete-snapshots", "include");
			}

			M(aa.P(), 6, "");
		}

		/// <summary>Download the content of the specified file.</summary>
		/// <param name="aa">file path to read</param>
		public void DownloadFile(string aa)
		{
			CheckShare();

			j(aa, "FilePath must be specified when calling this method.", true);

			ByteBuffer ab = new ByteBuffer();

			BuildUrl(shareName.P(), aa, ab);

			try
			{

				Ys(true);

				// A range header starting at dbx is added only when Q.N() is zero and dbx is above
				// zero; a dbx of 1000 gives the value bytes=1000-.
				if((Q.N() == 0) && (dbx > 0))
				{

					ByteBuffer af = new ByteBuffer();

					af.B("bytes=");
					af.j(dbx);
					af.u('-');

					V("x-ms-range", af.P());
				}

				YX(true);

				E(ab.P(), 1, "", false);
			}

			finally
			{

				// ya() sits in finally, so it also runs when the request throws.
				ya();
			}

			S(contentBuffer, true);
		}

		/// <summary>Retrieve the properties of the specified file.</summary>
		/// <param name="aa">file path to read</param>
		public void DownloadFileContent(string aa)
		{
			CheckShare();

			j(aa, "FilePath must be specified when calling this method.", true);

			// Type 0 marks a file, so copy headers are read along with the metadata.
			GetEntryProperties(aa, 0);
		}

		/// <summary>List the entries of the specified directory.</summary>
		/// <param name="aa">directory path to list</param>
		public void ListDirectory(string aa)
		{
			CheckShare();

			ByteBuffer ab = new ByteBuffer();

			ByteBuffer af = new ByteBuffer();

			// The same normalized form is used in the URL and as the parent path of the parsed
			// entries.
			NormalizePath(aa, ab);

			BuildUrl(shareName.P(), ab.P(), af);

			((ProviderHelper)this).o("restype", "directory");
			((ProviderHelper)this).o("comp", "list");
			x("marker", nextMarker.P());
			x("prefix", prefix.P());

			if(maxResults > 0)
			{

				P("maxresults", maxResults);
			}

			M(af.P(), 1, "");

			// Earlier entries are kept only when dbq is set and a continuation marker exists, so
			// paged results add up across calls; otherwise the list starts fresh.
			if(!dbq || (nextMarker.N() == 0))
			{
				fileEntries.Clear();
			}

			ParseEntries(shareName.P(), ab.P());

			// If the response has no NextMarker, the stored marker is cleared, which marks the
			// last page.
			if (!j("/EnumerationResults/NextMarker", nextMarker))
			{
				nextMarker.o();
			}
		}

		/// <summary>List the shares of the account.</summary>
		public void ListShares()
		{
			ByteBuffer aa = new ByteBuffer();

			// An empty share and an empty path give the account-level URL.
			BuildUrl("", "", aa);

			((ProviderHelper)this).o("comp", "list");
			x("marker", nextSharesMarker.P());
			x("prefix", prefix.P());

			if(maxResults > 0)
			{

				P("maxresults", maxResults);
			}

			M(aa.P(), 1, "");

			if(!dbq || (nextSharesMarker.N() == 0))
			{

				shares.Clear();
			}

			ParseShares();

			if (!j("/EnumerationResults/NextMarker", nextSharesMarker))
			{
				nextSharesMarker.o();
			}
		}

		/// <summary>Upload a file to the specified path.</summary>
		/// <param name="aa">file path to write</param>
		/// <returns>
		/// the normalized file path.
		/// </returns>
		public string WriteFile(string aa)
		{
			CheckShare();

			j(aa, "NewFilePath must be specified when calling this method.", true);

			ByteBuffer ab = new ByteBuffer();

			NormalizePath(aa, ab);

			UploadFile(ab.P());

			// UploadFile may call CreateFile, which overwrites h, so h is reloaded from ab before
			// it is returned.
			this.h.SL(ab);

			return this.h.P();
		}

		private void AddMetadataHeaders()
		{
			MetadataPair aa;

			ByteBuffer ab = new ByteBuffer();

			for (int af = 0; af < metadata.Count; af++)
			{

				aa = (MetadataPair)metadata[af];

				ab.B(aa.MetadataName());

				// Names that already start with x-ms-meta- are sent unchanged; any other name gets
				// the prefix, so "owner" is sent as "x-ms-meta-owner".
				if (!ab.SS("x-ms-meta-"))
				{

					ab.B("x-ms-meta-");
					ab.S(aa.MetadataName());
				}

				V(ab.P(), aa.MetadataValue());
			}
		}

		private void BuildUrl(string aa, string ab, ByteBuffer af)
		{

			af.B((useSsl) ? "https://" : "http://");

			af.S(accountName.P());
			af.S(".file");
			af.S(hostName.P());
			af.u('/');

			// The path is used only when a share is given; an empty share yields the account root
			// URL that ListShares needs.
			if(((ConfigBase)this).q(aa) > 0)
			{

				af.S(aa);

				if(((ConfigBase)this).q(ab) > 0)
				{

					if (B("/", ab, 1) != 0)
					{
						af.u('/');
					}

					hyv.x(ab, af);

					if(af.SX("/"))
					{

						af.a(0, af.N() - 1);
					}
				}
			}

			// The SAS token goes on last, after the trailing slash has been trimmed.
			AppendSasToken(af);
		}

		/// <summary>
		/// A lone "/" is kept, because the trailing slash is trimmed only when the value is longer
		/// than one character.
		/// </summary>
		private void NormalizePath(string aa, ByteBuffer ab)
		{

			ab.o();

			if (B("/", aa, 1) != 0)
			{
				ab.u('/');
			}

			ab.S(aa);

			if(ab.N() > 1)
			{

				if(ab.SX("/"))
				{

					ab.a(0, ab.N() - 1);
				}
			}
		}

		private void GetEntryProperties(string aa, int ab)
		{

			ByteBuffer af = new ByteBuffer();

			NormalizePath(aa, this.h);

			BuildUrl(shareName.P(), this.h.P(), af);

			// Type 1 marks a directory and adds restype=directory; with type 0, copy headers are
			// read after the request.
			if(ab == 1)
			{

				((ProviderHelper)this).o("restype", "directory");
			}

			FileEntry2 ag = new FileEntry2();

			M(af.P(), 3, "");

			FillEntry(shareName.P(), this.h.P(), ab, ag);

			ReadMetadataHeaders();

			if(ab == 0)
			{

				ReadCopyHeaders();
			}

			// fileEntries is replaced by this single entry, so earlier listing results are
			// discarded.
			fileEntries.Clear();

			fileEntries.Add(ag);

			NotifyEntry(ag.EntryName(), ag.ParentPath(), ag.DirectoryUrl(), ag.EntryType(), ag.LastModified(), ag.ContentLength(), ag.ETag());
		}

		private void ReadCopyHeaders()
		{

			copyId.B(Yg("x-ms-copy-id"));
			copyProgress.B(Yg("x-ms-copy-progress"));
			copyStatus.B(Yg("x-ms-copy-status"));
			copyStatusDesc.B(Yg("x-ms-copy-status-description"));
		}

		private void ReadMetadataHeaders()
		{

			// Existing metadata is cleared first, so afterwards it holds only what this response
			// returned.
			metadata.Clear();

			ByteBuffer aa = new ByteBuffer();

			DirEntryList ab = gK();

			for (int af = 0; af < ab.Count; af++)
			{

				MailHeader ag = (MailHeader)ab[af];

				aa.B(ag.t());

				if(aa.SS("x-ms-meta-"))
				{

					// The ten-character prefix x-ms-meta- is removed, so the header
					// x-ms-meta-owner is stored under the name owner.
					aa.V(10);

					AddMetadata(aa.P(), ag.M());
				}
			}
		}

		private void FillEntry(string aa, string ab, int af, FileEntry2 ag)
		{

			ByteBuffer ai = new ByteBuffer();

			ag.SetContentMd5(Yg("Content-MD5"));
			ag.SetContentTypeValue(Yg("Content-Type"));
			ag.SetETag(Yg("ETag"));

			ag.SetLastModified(Yg("Last-Modified"));

			ai.B(ab);
			// The entry name is the text after the last '/'; "/dir/report.txt" gives "report.txt".
			ai.V(ai.SW('/') + 1);

			ag.SetEntryName(ai.P());
			ag.SetParentPath(ab);
			ag.SetDirectoryUrl(aa);

			ai.B(Yg("Content-Length"));

			// A missing Content-Length header leaves the length at 0.
			ag.SetContentLength((ai.N() > 0) ? ai.W() : 0);

			ag.SetEntryType(af);
		}

		private void ParseEntries(string aa, string ab)
		{

			c("/EnumerationResults/Entries");

			int af = this.S();

			int ag;

			ByteBuffer ai = new ByteBuffer();

			for(int aj = 1; aj <= af; aj++)
			{

				base.u("/EnumerationResults/Entries", aj);

				// Type 0 is chosen when E("File", i()) returns 0 and type 1 otherwise; only type 0
				// entries read Content-Length.
				ag = ((((ConfigBase)this).E("File", i()) == 0) ? 0 : 1);

				// The parent path is the listed directory, then '/', then the name, so listing
				// "/docs" gives "/docs/a.txt" for entry a.txt.
				ai.B(ab);
				ai.u('/');

				H("/EnumerationResults/Entries", aj, "/Name");

				ai.S(t());

				FileEntry2 ak = new FileEntry2();

				ak.SetEntryName(t());
				ak.SetParentPath(ai.P());
				ak.SetDirectoryUrl(aa);
				ak.SetEntryType(ag);

				if(ag == 0)
				{

					H("/EnumerationResults/Entries", aj, "/Properties/Content-Length");

					ak.SetContentLength(yg());
				}

				fileEntries.Add(ak);

				NotifyEntry(ak.EntryName(), ak.ParentPath(), ak.DirectoryUrl(), ak.EntryType(), ak.LastModified(), ak.ContentLength(), ak.ETag());
			}
		}

		private void ParseShares()
		{

			c("/EnumerationResults/Shares");

			int aa = this.S();

			for(int ab = 1; ab <= aa; ab++)
			{

				ShareEntry af = new ShareEntry();

				H("/EnumerationResults/Shares", ab, "/Properties/Etag");

				af.SetEtag(t());

				H("/EnumerationResults/Shares", ab, "/Properties/Last-Modified");

				af.SetLastModified(t());

				H("/EnumerationResults/Shares", ab, "/Name");

				af.SetShareName(t());

				H("/EnumerationResults/Shares", ab, "/Properties/Quota");

				af.SetQuota(yH());

				shares.Add(af);

				NotifyShare(af.ShareName(), af.LastModified(), af.Etag(), af.Quota());
			}
		}

		private void WriteRange(string aa, long ab, ByteQueue af)
		{

			ByteBuffer ag = new ByteBuffer();

			// The range end is inclusive: 512 bytes at offset 1000 give bytes=1000-1511. A
			// zero-length body makes the end equal to the start.
			long ai = ((af != null) ? af.q() : YC(contentBuffer));
			long aj = ai;

			if(aj > 0)
			{
				aj--;
			}

			aj += ab;

			((ProviderHelper)this).o("comp", "range");

			V("x-ms-write", "update");

			ag.B("bytes=");
			ag.j(ab);
			ag.u('-');
			ag.j(aj);

			V("x-ms-range", ag.P());

			try
			{

				YW(ai);

				// An explicit chunk is sent directly. Otherwise contentBuffer is sent when YF("")
				// holds, and in the remaining case the signer is given the length before M is
				// called.
				if(af != null)
				{

					SendBody(aa, 5, af.g(), (int)(af.q()), false);

					return;
				}

				if(YF(""))
				{

					SendBody(aa, 5, contentBuffer.g(), (int)(contentBuffer.q()), false);
				}

				else {

					signer.F(ai);

					M(aa, 5, "");
				}
			}

			finally
			{

				yt();
			}
		}

		private void UploadFile(string aa)
		{

			yi();

			ByteBuffer ab = new ByteBuffer();

			bool af = false;

			long ag = YC(contentBuffer);

			// With content present or dcb set, and yH() true, the data goes to a name from YJ and
			// the length is re-read from that name; YE is called on it in finally.
			if((ag > 0) || (dcb != null))
			{

				if(((ProviderHelper)this).yH())
				{

					YJ(ab);

					c(ab.P(), true, contentBuffer, dcb);

					af = true;

					ag = YB(ab.P());
				}
			}

			try
			{

				// R stays true for the whole upload so that SendBody skips yP() in its finally
				// block; it is cleared again afterwards.
				base.R = true;

				yP();

				// The file is created with the full length only when dbx is 0; with a non-zero dbx
				// creation is skipped and WriteChunk starts writing at that offset.
				if(dbx == 0)
				{

					CreateFile(aa, ag);
				}

				// uploadUrl must be set before g(...) runs, because WriteChunk reads it for every
				// range.
				BuildUrl(shareName.P(), aa, uploadUrl);
				g(ag, contentBuffer, ab.P());
			}

			finally
			{

				base.R = false;

				if (af)
				{
					YE(ab.P());
				}

				ClearRequestState();
			}
		}

		private void CheckShare()
		{

		    if(shareName.N() == 0)
		    {

		        throw new CryptoException(604, "Share must be set before calling this method.");
		    }
		}

		/// <summary>
		/// Each chunk is written at offset dbx, which then grows by the chunk size: a first chunk
		/// of 100 bytes at dbx 0 goes to bytes=0-99, and the next one starts at 100.
		/// </summary>
		protected internal override void WriteChunk(ByteQueue aa, long ab)
		{

			WriteRange(uploadUrl.P(), dbx, aa);

			dbx += aa.q();
		}

		/// <summary>
		/// Anything up to and including a '?' in the token is dropped, and the rest is joined with
		/// '?' when the URL has no query yet, or with '&amp;' when it has one.
		/// </summary>
		private void AppendSasToken(ByteBuffer aa)
		{

			if(((ConfigBase)this).q(SasToken()) > 0)
			{

				ByteBuffer ab = new ByteBuffer();

				ab.B(SasToken());

				int af = ab.SA('?');

				if(af > -1)
				{

					ab.V(af + 1);
				}

				af = aa.SA('?');

				if(af == -1)
				{

					aa.S("?");
				}

				else {

					aa.S("&");
				}

				aa.S(ab.P());
			}
		}

		private void ApplyDefaultParams(bool aa)
		{

			for (int ab = 0; ab < defaultParams.Count; ab++)
			{


				HeaderPair af = (HeaderPair)defaultParams[ab];

				// When aa is true, a parameter is skipped if kh finds its name in dcc.
				if(!aa || !kh(dcc, af.H()))
				{

					((ProviderHelper)this).o(af.H(), af.B());
				}
			}
		}

		private void BuildRequestUrl(string aa, ByteBuffer ab)
		{

			ab.B(aa);
			ab.M();

			for (int ag = 0; ag < defaultParams.Count; ag++)
			{


				HeaderPair ai = (HeaderPair)defaultParams[ag];

				((ProviderHelper)this).o(ai.H(), ai.B());
			}

			// An existing query is split at '&' and removed from the URL, and each pair is
			// re-added as a parameter. A pair with no '=' or with '=' as its last character gets
			// an empty value; a longer pair whose '=' comes first is skipped.
			int af = ab.SA('?');

			if(af > -1)
			{

				PathSegments aj = new PathSegments();

				B(ab.Sd(af + 1), "&", aj);

				ab.a(0, af);

				ByteBuffer ak = new ByteBuffer();

				ByteBuffer al = new ByteBuffer();

				for(int am = 0; am < aj.c(); am++)
				{

					ak.B(aj.Y(am));

					int an = ak.SA('=');

					if((an < 0) || (an >= ak.N() - 1))
					{

						al.o();
					}

					else {

						if(an <= 0)
						{

							continue;
						}

						al.B(ak.Sd(an + 1));
						al.eP();

						ak.a(0, an);
					}

					((ProviderHelper)this).o(ak.P(), al.P());
				}
			}

			// All parameters collected in dcc are then appended, the first after '?' and each
			// later one after '&'.
			for (int ao = 0; ao < dcc.Count; ao++)
			{


				HeaderPair ar = (HeaderPair)dcc[ao];

				ab.u((ao > 0) ? '&' : '?');
				ab.SO(ar.H());
				ab.u('=');
				ab.SO(ar.B());
			}
		}

		private void AddRequestHeaders()
		{

			ByteBuffer aa = new ByteBuffer();

			V("x-ms-version", "2018-03-28");

			QueryStringSplitter ab = new QueryStringSplitter();

			ResponseHeader af = null;

			// otherHeaders is split on CRLF. A line containing ':' starts a new header; a line
			// without one is joined to the previous header with a space; such lines before any
			// header are ignored.
			ab.x(otherHeaders.P(), "\r\n");
			ab.c(true);

			while(ab.t())
			{

				aa.B(ab.E());

				int ag = aa.SA(':');

				if(ag >= 0)
				{

					af = new ResponseHeader();

					af.H(aa.P(), ag);

					aa.SM(ag + 1);
					aa.V();

					af.l(aa.P());

					T.Add(af);
				}

				else if(af != null)
				{

					aa.V();

					af.r(" ");
					af.r(aa.P());
				}
			}
		}

		private void SignRequest(int aa, string ab)
		{

			ByteBuffer af = new ByteBuffer();

			ByteBuffer ag = new ByteBuffer();

			this.k(aa, af);

			// The signer is given the account and resource names, then the request line from k,
			// the URL, the parameters and the headers; its result goes to LC.
			signer.r(accountName.P(), resourceName.P());
			signer.r(af.P(), ab, dcc, T, ag);

			LC(ag.P());
		}

		/// <summary>
		/// Writes each header in T as "Name: value" followed by CRLF.
		/// </summary>
		private void BuildHeaderText()
		{

			ByteBuffer aa = new ByteBuffer();

			HeaderPair ab = null;

			for (int af = 0; af < T.Count; af++)
			{
				ab = (HeaderPair)T[af];
				aa.S(ab.H());
				aa.S(": ");
				aa.S(ab.B());
				aa.S("\r\n");
			}

			TL(aa.P());
		}

		protected internal override void SendBody(string aa, int ab, byte[] af, int ag, bool ai)
		{

			// A negative length means the whole array is sent.
			if (ag < 0)
			{
				ag = af.Length;
			}

		    try
		    {

		        ByteBuffer aj = new ByteBuffer();

		        // Parameters and headers must be complete before SignRequest, because the
		        // signature covers dcc and T; a non-zero body length is given to the signer first.
		        ApplyDefaultParams(false);

				BuildRequestUrl(aa, aj);

		        AddRequestHeaders();

				if(ag > 0)
				{

					signer.F(ag);
				}

		        SignRequest(ab, aj.P());

		        BuildHeaderText();

		        lg(aj.P());

		        j(af, 0, ag);

				q(ab, ai);
		    }

		    finally
		    {

				// yP() is skipped while UploadFile has R set.
				if(!R)
				{

					yP();
				}

				yu();

		        ClearRequestState();
		    }
		}

		/// <summary>
		/// Signature, header text and API name are cleared after each request so they cannot carry
		/// into the next one.
		/// </summary>
		protected internal override void ClearRequestState()
		{

			base.ClearRequestState();

			LC("");
			TJ("");
			TL("");
			base.SetApiName("");
		}

		protected internal override void HandleErrorResponse()
		{

			string aa = Yg("x-ms-error-code");

			// Returns without throwing when there is no x-ms-error-code header, or when building
			// the message failed and left it empty.
			if(((ConfigBase)this).q(aa) <= 0)
			{

				return;
			}

			ByteBuffer ab = new ByteBuffer();

			try
			{

				ab.V("Server Error [%s]: ", new object[] { aa });
				ab.S(lx(gb()));
			}

			catch(System.Exception)
			{
			}

			if(ab.N() == 0)
			{

				return;
			}

			// A message containing AuthenticationFailed raises 603; any other message raises 600.
			if(ab.SP("AuthenticationFailed"))
			{

				throw new CryptoException(603, ab.P());
			}

			throw new CryptoException(600, ab.P());
		}

		protected internal override void ParseErrorResponse(ByteBuffer aa)
		{

		    ByteBuffer ab = new ByteBuffer();

		    // The message takes the form Server Error [code]: message (Reason: r) (HeaderName: h),
		    // with each part after the code added only if present. A parse failure replaces it
		    // with a fixed text, and the method always ends by throwing.
		    base.P();

		    try
		    {

		        this.L.j(aa.P());
		        this.L.H();

		        c("/Error/Code");

		        ab.V("Server Error [%s]", new object[] { t() });

		        if(base.D("/Error/Message"))
		        {

					ab.S(": ");
					ab.S(t());
				}

				if(base.D("/Error/Reason"))
				{

					ab.S(" (Reason: ");
					ab.S(t());
					ab.u(')');
				}

				if(base.D("/Error/HeaderName"))
				{

					ab.S(" (HeaderName: ");
					ab.S(t());
					ab.u(')');
				}
			}

			catch(System.Exception)
			{

				ab.B("Unable to parse the response error from the received data.");
			}

			if(ab.SP("AuthenticationFailed"))
			{

				throw new CryptoException(603, ab.P());
			}

			throw new CryptoException(600, ab.P());
		}

		public override void ReportProgress(int aa, int ab, bool[] af)
		{

			// These forwarders pass calls to the sink captured in the constructor and do nothing
			// when there is none.
			if (eventSink != null)
			{
				eventSink.ReportProgress(aa, ab, af);
			}
		}

		public void NotifyEntry(string aa, string ab, string af, int ag, string ai, long aj, string ak)
		{

			if (eventSink != null)
			{
				eventSink.NotifyEntry(aa, ab, af, ag, ai, aj, ak);
			}
		}

		public void NotifyShare(string aa, string ab, string af, int ag)
		{

			if (eventSink != null)
			{
				eventSink.NotifyShare(aa, ab, af, ag);
			}
		}
	}
}
