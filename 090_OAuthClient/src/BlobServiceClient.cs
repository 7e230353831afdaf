/*
 * Implements a blob storage client on top of StorageRequestBase. Public methods check their
 * arguments, build a blob URL with BuildUrl, add query parameters and x-ms-* headers, and issue
 * the request through inherited helpers. SendRequest, which this class overrides, then assembles
 * the final query string, headers and Authorization value. Response data is read back into shared
 * fields: copy headers go into the copy buffers, and listings go into the blobs, containers and
 * prefixes lists, with each entry also forwarded to the owner when it implements
 * IStorageEventSink. Large block blob uploads are staged through UploadInBlocks, UploadChunk and
 * PutBlock, which collect block ids in blockList for CommitBlockList to send.
 */
using System;

namespace OAuthClient
{
	internal class BlobServiceClient : StorageRequestBase, IStorageEventSink, ICallbackSink, IEventSink
	{
		/// <summary>The number of committed blocks reported for the last blob fetched.</summary>
		private long appendedBlockCount;
		/// <summary>A value indicating whether staged blocks are added to the block list automatically.</summary>
		private bool autoAddBlocks;
		/// <summary>
		/// When true, PutBlock sends an encoded form of the block id and CommitBlockList writes the
		/// encoded form taken from each MarkerState; when false, the ids go out exactly as given.
		/// </summary>
		private bool encodeBlockIds;
		/// <summary>Specifies to include the snapshots in the output.</summary>
		private bool includeSnapshots;
		/// <summary>Specifies to include the SoftDeleted blobs in the output.</summary>
		private bool includeSoftDeleted;
		/// <summary>Specifies to include the UncommittedBlobs in the output.</summary>
		private bool includeUncommittedBlobs;
		/// <summary>
		/// Set only by ManageLease: the x-ms-lease-time value after a break (action 4), and -1
		/// after any other action; ResetState also sets -1.
		/// </summary>
		private int leaseBreakPeriod;
		/// <summary>Specifies to include the blob metadata in the output for list operations.</summary>
		private bool listWithMetadata;
		/// <summary>Specifies the maximum number of results to return.</summary>
		private int maxResults;
		/// <summary>Specifies to send metadata on a put operation.</summary>
		private bool sendMetadata;
		/// <summary>Specifies to send metadata on a copy operation.</summary>
		private bool sendMetadataOnCopy;
		/// <summary>Specifies to send metadata on a put block list operation.</summary>
		private bool sendMetadataOnPutBlockList;
		/// <summary>Specifies to send metadata on a snapshot operation.</summary>
		private bool sendMetadataOnSnapshot;
		/// <summary>Set this property to the maximum blob size for performing a direct upload.</summary>
		private long simpleUploadLimit;
		/// <summary>Specifies if the Prefix values should be cached.</summary>
		private bool storePrefixList;
		/// <summary>If false, uses http:// instead of https://.</summary>
		private bool useHttps;
		/// <summary>
		/// Null unless the owner passed to the constructor implements IStorageEventSink; every
		/// On/Notify method below checks it and does nothing when it is null.
		/// </summary>
		private IStorageEventSink eventSink;
		/// <summary>
		/// Produces the Shared Key signature in SetAuthorization; its o() result is what the
		/// LastStringToSign property returns.
		/// </summary>
		private SharedKeySigner signer;
		/// <summary>
		/// Consulted by SetAuthorization and SendRequest for OAuth tokens, and given a chance at
		/// names that GetPropertyValue does not handle itself.
		/// </summary>
		private OAuthSettings2 oauth;
		private DirEntryList blockEntries = new DirEntryList();
		/// <summary>
		/// Entries from the last ListBlobs or FetchBlobProperties; the indexed Blob* properties in
		/// GetPropertyValue read them by position.
		/// </summary>
		private DirEntryList blobs = new DirEntryList();
		/// <summary>
		/// MarkerState items, each an id plus a block list type of 0, 1 or 2, that CommitBlockList
		/// writes out; filled by AddBlockListItem, called directly, from ParseBlockList or from
		/// PutBlock.
		/// </summary>
		private DirEntryList blockList = new DirEntryList();
		/// <summary>
		/// ResponseState entries from ListContainers; earlier pages are kept only on a continuation
		/// call (see ListContainers).
		/// </summary>
		private DirEntryList containers = new DirEntryList();
		/// <summary>Metadata name/value pairs associated with the current operation.</summary>
		private DirEntryList metadata = new DirEntryList();
		/// <summary>
		/// ChunkProgress entries read by index for the PageRangeCleared property.
		/// </summary>
		private DirEntryList pageRanges = new DirEntryList();
		/// <summary>
		/// HeaderPair name/value pairs that ApplyQueryParameters copies into the query of each
		/// request.
		/// </summary>
		private DirEntryList queryParameters = new DirEntryList();
		/// <summary>
		/// Used together with accountName by SetAuthorization for Shared Key signing; a non-empty
		/// key also stops SendRequest from refreshing an OAuth token.
		/// </summary>
		private ByteBuffer accountKey = new ByteBuffer();
		/// <summary>This is the storage account name.</summary>
		private ByteBuffer accountName = new ByteBuffer();
		/// <summary>
		/// Sent as the x-ms-version header on every request by BuildHeaders.
		/// </summary>
		private ByteBuffer apiVersion = new ByteBuffer();
		/// <summary>
		/// Request body for CreateBlob, StageBlock and block uploads, and the destination of
		/// DownloadBlob.
		/// </summary>
		private ByteQueue content = new ByteQueue();
		/// <summary>
		/// Sent as the delimiter query parameter by ListBlobs; names grouped under it come back as
		/// BlobPrefix elements.
		/// </summary>
		private ByteBuffer delimiter = new ByteBuffer();
		/// <summary>
		/// Continuation marker for ListBlobs: it is sent with each request and then replaced by the
		/// response's NextMarker, or emptied when there is none.
		/// </summary>
		private ByteBuffer marker = new ByteBuffer();
		/// <summary>The string used to separate the list of block IDs when uploading a Block Blob.</summary>
		private ByteBuffer blockListSeparator = new ByteBuffer();
		/// <summary>
		/// Current container name; CheckContainer requires it for every blob operation.
		/// </summary>
		private ByteBuffer container = new ByteBuffer();
		/// <summary>
		/// Continuation marker for ListContainers, handled the same way as marker.
		/// </summary>
		private ByteBuffer containerMarker = new ByteBuffer();
		/// <summary>The copy id for this blob.</summary>
		private ByteBuffer copyId = new ByteBuffer();
		/// <summary>
		/// This buffer and the copy status buffers around it are filled from the x-ms-copy-*
		/// response headers by ReadCopyHeaders, after CopyBlob and FetchBlobProperties.
		/// </summary>
		private ByteBuffer copyProgress = new ByteBuffer();
		/// <summary>
		/// When non-empty, CopyBlob sends it as the copy source instead of building one from
		/// Container and SrcBlob.
		/// </summary>
		private ByteBuffer copySourceUrl = new ByteBuffer();
		private ByteBuffer copyStatus = new ByteBuffer();
		private ByteBuffer copyStatusDescription = new ByteBuffer();
		/// <summary>
		/// Host suffix that BuildUrl places after "&lt;account&gt;.blob".
		/// </summary>
		private ByteBuffer endpointSuffix = new ByteBuffer();
		/// <summary>
		/// Sent as the If-Match header by most operations.
		/// </summary>
		private ByteBuffer ifMatch = new ByteBuffer();
		/// <summary>
		/// Sent as x-ms-lease-id; ManageLease updates it from the lease response, so later calls
		/// carry the current lease.
		/// </summary>
		private ByteBuffer leaseId = new ByteBuffer();
		/// <summary>
		/// Optional output format for Last-Modified values; when empty, the server text is kept
		/// (see FormatDate).
		/// </summary>
		private ByteBuffer dateFormat = new ByteBuffer();
		/// <summary>The prefix filter to apply to the list operation.</summary>
		private ByteBuffer prefix = new ByteBuffer();
		///<summary>Blob name prefixes.</summary>
		private PathSegments prefixes = new PathSegments();
		/// <summary>The previous snapshot timestamp to determine a diff.</summary>
		private ByteBuffer previousSnapshot = new ByteBuffer();
		/// <summary>The shared access signature to use to authenticate the REST operations.</summary>
		private ByteBuffer sharedAccessSignature = new ByteBuffer();
		/// <summary>
		/// Snapshot timestamp; when set, it directs download, delete and property fetch to that
		/// snapshot and is added to the copy source.
		/// </summary>
		private ByteBuffer snapshot = new ByteBuffer();
		/// <summary>
		/// Explicit Authorization value; when set, it takes precedence over OAuth and Shared Key in
		/// SetAuthorization.
		/// </summary>
		private ByteBuffer authorization = new ByteBuffer();
		/// <summary>
		/// Extra request headers as CRLF-separated "Name: value" lines, which BuildHeaders turns
		/// into request headers.
		/// </summary>
		private ByteBuffer otherHeaders = new ByteBuffer();
		/// <summary>
		/// Blob name that UploadChunk stages blocks for; it is set only while UploadInBlocks runs
		/// and emptied in its finally block.
		/// </summary>
		private ByteBuffer uploadBlobName = new ByteBuffer();

		/// <summary>
		/// signer and oauth must exist before ResetState runs, because ResetState calls
		/// oauth.ConfigureRequest. The owner serves as event sink only when it implements
		/// IStorageEventSink.
		/// </summary>
		public BlobServiceClient(object owner, object config) : base(owner, config)
		{
			if (owner is IStorageEventSink)
			{
				eventSink = (IStorageEventSink)owner;
			}
			signer = new SharedKeySigner(config);
			oauth = new OAuthSettings2(null, config, this);
			this.oauth.ConfigureRequest("", "", "");
			ResetState();
		}

		/// <summary>
		/// Restores every setting and result buffer to its default; it runs from the constructor
		/// and from Reset. Defaults of note: MaxResults -1 (parameter not sent), SimpleUploadLimit
		/// 268435456 bytes (256 MiB), block list separator ",", endpoint suffix
		/// ".core.windows.net", HTTPS on, and AutoAddBlocks and EncodeBlockIds both on.
		/// </summary>
		private void ResetState()
		{
			appendedBlockCount = -1L;
			autoAddBlocks = true;
			encodeBlockIds = true;
			// 104857600 is 100 MiB.
			dbu = 104857600;
			includeSnapshots = false;
			includeSoftDeleted = false;
			includeUncommittedBlobs = false;
			leaseBreakPeriod = -1;
			listWithMetadata = false;
			maxResults = -1;
			prefixes.E();
			dcg = true;
			sendMetadata = false;
			sendMetadataOnCopy = false;
			sendMetadataOnPutBlockList = false;
			sendMetadataOnSnapshot = false;
			simpleUploadLimit = 268435456L;
			storePrefixList = false;
			useHttps = true;
			accountKey.o();
			blockEntries.Clear();
			accountName.o();
			apiVersion.B("2019-12-12");
			blobs.Clear();
			content.i();
			delimiter.o();
			marker.o();
			blockList.Clear();
			blockListSeparator.B(",");
			container.o();
			containers.Clear();
			this.containerMarker.o();
			copyId.o();
			copyProgress.o();
			copySourceUrl.o();
			copyStatus.o();
			copyStatusDescription.o();
			this.dateFormat.o();
			endpointSuffix.B(".core.windows.net");
			ifMatch.o();
			leaseId.o();
			metadata.Clear();
			uploadBlobName.o();
			prefix.o();
			previousSnapshot.o();
			pageRanges.Clear();
			queryParameters.Clear();
			sharedAccessSignature.o();
			snapshot.o();
			this.authorization.o();
			otherHeaders.o();
			oauth.ConfigureRequest("", "", "");
		}

		public void SetAccountKey(string value)
		{
			accountKey.B(value);
		}

		public void SetAccountName(string value)
		{
			accountName.B(value);
		}

		public string GetApiVersion()
		{
			return apiVersion.P();
		}

		public void SetApiVersion(string value)
		{
			apiVersion.B(value);
		}

		public void SetAuthorizationHeader(string value)
		{
			authorization.B(value);
		}

		/// <summary>
		/// Returns the field itself, so the next ListBlobs or FetchBlobProperties changes what the
		/// caller holds.
		/// </summary>
		public DirEntryList GetBlobEntries()
		{
			return blobs;
		}

		public void SetContentBytes(byte[] value)
		{
			content.N(value);
		}

		public void SetDelimiter(string value)
		{
			delimiter.B(value);
		}

		public string GetMarker()
		{
			return marker.P();
		}

		public void SetContainerName(string value)
		{
			container.B(value);
			container.F("/", "");
			container.B();
		}

		public string GetContainerName()
		{
			return container.P();
		}

		public string GetEndpointSuffix()
		{
			return endpointSuffix.P();
		}
		
		/// <summary>
		/// If the stored value has length 0 after endpointSuffix.V(), the default suffix is
		/// restored. Otherwise one trailing "/" is dropped: ".example.net/" becomes ".example.net",
		/// while ".example.net//" keeps one slash.
		/// </summary>
		public void SetEndpointSuffix(string value)
		{
			endpointSuffix.B(value);
			endpointSuffix.V();
			if (endpointSuffix.N() == 0)
			{
				endpointSuffix.B(".core.windows.net");
			}
			else
			{
				// Remove the trailing "/", if any.
				if (endpointSuffix.SX("/"))
				{
					endpointSuffix.a(0, endpointSuffix.N() - 1);
				}
			}
		}

		
		private int GetMaxResults()
		{
			return maxResults;
		}

		/// <summary>
		/// Accepts -1 (omit the parameter) or 1 to 5000, so 0 and 5001 throw. ListBlobs and
		/// ListContainers send maxresults only when the value is above 0.
		/// </summary>
		private void SetMaxResults(int value)
		{
			if ((value != -1) && (value < 1 || value > 5000)) {
				throw new CryptoException(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
			}
			maxResults = value;
		}

		public string GetPrefix()
		{
			return prefix.P();
		}

		public void SetPrefix(string value)
		{
			prefix.B(value);
		}

		
		public void SetBaseQueryString(string value)
		{
			base.Q.B(value);
		}

		public string GetSharedAccessSignature()
		{
			return sharedAccessSignature.P();
		}

		
		public long GetSimpleUploadLimit()
		{
			return simpleUploadLimit;
		}

		/// <summary>
		/// The range is -1 to 5368709120 bytes (5 GiB). In CreateBlob, -1 sends every block blob in
		/// one request, and any size up to the limit also goes in one request. A limit of 0
		/// therefore routes all non-empty content through UploadInBlocks.
		/// </summary>
		public void SetSimpleUploadLimit(long value)
		{
			if ((value < -1) || (value > 5368709120L)) {
				throw new CryptoException(202, "Invalid SimpleUploadLimit value.");
			}
			simpleUploadLimit = value;
		}

		
		public bool GetStorePrefixList()
		{
			return storePrefixList;
		}

		public void SetStorePrefixList(bool value)
		{
			storePrefixList = value;
		}
	
		/// <summary>
		/// The base state is reset first and this class's defaults second, so ResetState's
		/// oauth.ConfigureRequest call runs last.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			ResetState();
		}

		/// <summary>
		/// Reads or writes a setting by name: z.a(name) picks the branch. When z.P() is true, the
		/// current value is returned as text; otherwise the value taken from z is stored and
		/// control falls through to return an empty string. Booleans read back as "True" or "False"
		/// and numbers through string.Concat. Names not matched here go to the OAuth settings and
		/// then to the base class.
		/// </summary>
		protected internal override string GetPropertyValue(SettingReader z)
		{
			if (z.a("APIVersion"))
			{
				if (z.P())
				{
					return GetApiVersion();
				}
				else
				{
					SetApiVersion(z.x());
				}
			}
			else if (z.a("AppendedBlockCount") && z.P())
			{
				return string.Concat(appendedBlockCount);
			}
			else if (z.a("AutoAddBlocks"))
			{
				if (z.P())
				{
					return (autoAddBlocks) ? "True" : "False";
				}
				autoAddBlocks = z.l();
			}
			else if (z.a("BlobAccessTier") && z.P())
			{
				// z.r() gives a position in blobs, which throws 605 outside 0 to Count - 1; after
				// a listing of three blobs, index 3 throws.
				int index = z.r();
				if (index < 0 || index >= blobs.Count)
				{
					throw new CryptoException(605, "Invalid index.");
				}
				// The RequestContext3 slots keep that class's names: the access tier is stored
				// through SetTargetPath and the tier change time through SetShareName.
				// ReadBlobProperties and ParseBlobList use the same slot assignments.
				return ((RequestContext3)blobs[index]).TargetPath();
			}
			else if (z.a("BlobAccessTierChanged") && z.P())
			{
				int index = z.r();
				if (index < 0 || index >= blobs.Count)
				{
					throw new CryptoException(605, "Invalid index.");
				}
				return ((RequestContext3)blobs[index]).ShareName();
			}
			else if (z.a("BlobAccessTierInferred") && z.P())
			{
				int index = z.r();
				if (index < 0 || index >= blobs.Count)
				{
					throw new CryptoException(605, "Invalid index.");
				}
				return (((RequestContext3)blobs[index]).IsActive()) ? "True" : "False";
			}
			else if (z.a("BlobArchiveStatus") && z.P())
			{
				int index = z.r();
				if (index < 0 || index >= blobs.Count)
				{
					throw new CryptoException(605, "Invalid index.");
				}
				return ((RequestContext3)blobs[index]).FileName();
			}
			else if (z.a("BlobCacheControl"))
			{
				int index = z.r();
				if (index < 0 || index >= blobs.Count)
				{
					throw new CryptoException(605, "Invalid index.");
				}
				RequestContext3 entry = (RequestContext3)blobs[index];
				if (z.P())
				{
					// Cache control is kept in the DirectoryName slot and content language in the
					// LeaseId slot. A write updates only the entry held in blobs.
					return entry.DirectoryName();
				}
				entry.SetDirectoryName(z.x());
			}
			else if (z.a("BlobContentLanguage"))
			{
				int index = z.r();
				if (index < 0 || index >= blobs.Count)
				{
					throw new CryptoException(605, "Invalid index.");
				}
				RequestContext3 entry = (RequestContext3)blobs[index];
				if (z.P())
				{
					return entry.LeaseId();
				}
				entry.SetLeaseId(z.x());
			}
			else if (z.a("BlobRetentionDaysLeft") && z.P())
			{
				int index = z.r();
				if (index < 0 || index >= blobs.Count)
				{
					throw new CryptoException(605, "Invalid index.");
				}
				return string.Concat(((RequestContext3)blobs[index]).LastIndex());
			}
			else if (z.a("BlobSoftDeleteTime") && z.P())
			{
				int index = z.r();
				if (index < 0 || index >= blobs.Count)
				{
					throw new CryptoException(605, "Invalid index.");
				}
				return ((RequestContext3)blobs[index]).HeaderText();
			}
			else if (z.a("BlockListStringSeparator"))
			{
				if (z.P())
				{
					return blockListSeparator.P();
				}
				blockListSeparator.B(z.x());
			}
			else if (z.a("CopyId") && z.P())
			{
				return copyId.P();
			}
			else if (z.a("CopyProgress") && z.P())
			{
				return copyProgress.P();
			}
			else if (z.a("CopyStatus") && z.P())
			{
				return copyStatus.P();
			}
			else if (z.a("CopySourceURL"))
			{
				if (z.P())
				{
					return copySourceUrl.P();
				}
				copySourceUrl.B(z.x());
			}
			else if (z.a("CopyStatusDesc") && z.P())
			{
				return copyStatusDescription.P();
			}
			else if (z.a("EncodeBlockIds"))
			{
				if (z.P())
				{
					return (encodeBlockIds) ? "True" : "False";
				}
				encodeBlockIds = z.l();
			}
			else if (z.a("Endpoint"))
			{
				if (z.P())
				{
					return this.GetEndpointSuffix();
				}
				this.SetEndpointSuffix(z.x());
			}
			else if (z.a("IfMatch"))
			{
				if (z.P())
				{
					return ifMatch.P();
				}
				ifMatch.B(z.x());
			}
			else if (z.a("IncludeSnapshots"))
			{
				if (z.P())
				{
					return (includeSnapshots) ? "True" : "False";
				}
				includeSnapshots = z.l();
			}
			else if (z.a("IncludeSoftDeleted"))
			{
				if (z.P())
				{
					return (includeSoftDeleted) ? "True" : "False";
				}
				includeSoftDeleted = z.l();
			}
			else if (z.a("IncludeUncommittedBlobs"))
			{
				if (z.P())
				{
					return (includeUncommittedBlobs) ? "True" : "False";
				}
				includeUncommittedBlobs = z.l();
			}
			else if (z.a("LastStringToSign") && z.P())
			{
				return signer.o();
			}
			else if (z.a("LeaseBreakPeriod") && z.P())
			{
				return string.Concat(leaseBreakPeriod);
			}
			else if (z.a("ListWithMetadata"))
			{
				if (z.P())
				{
					return (listWithMetadata) ? "True" : "False";
				}
				listWithMetadata = z.l();
			}
			else if (z.a("MaxResults"))
			{
				if (z.P())
				{
					return string.Concat(GetMaxResults());
				}
				SetMaxResults(z.E());
			}
			else if (z.a("PageRangeCleared") && z.P())
			{
				int index = z.r();
				if (index < 0 || index >= pageRanges.Count)
				{
					throw new CryptoException(605, "Invalid index.");
				}
				return (((ChunkProgress)pageRanges[index]).IsComplete()) ? "True" : "False";
			}
			else if (z.a("Prefix") && z.P())
			{
				int index = z.r();
				if (index < 0 || index >= prefixes.c())
				{
					throw new CryptoException(605, "Invalid index.");
				}
				// prefixes holds BlobPrefix names only when StorePrefixList was on during
				// ListBlobs.
				return prefixes.Y(index);
			}
			else if (z.a("PrefixCount") && z.P())
			{
				return string.Concat(prefixes.c());
			}
			else if (z.a("PreviousSnapshot"))
			{
				if (z.P())
				{
					return previousSnapshot.P();
				}
				previousSnapshot.B(z.x());
			}
			else if (z.a("SendMetadata"))
			{
				if (z.P())
				{
					return (sendMetadata) ? "True" : "False";
				}
				sendMetadata = z.l();
			}
			else if (z.a("SendMetadataOnCopy"))
			{
				if (z.P())
				{
					return (sendMetadataOnCopy) ? "True" : "False";
				}
				sendMetadataOnCopy = z.l();
			}
			else if (z.a("SendMetadataOnPutBlockList"))
			{
				if (z.P())
				{
					return (sendMetadataOnPutBlockList) ? "True" : "False";
				}
				sendMetadataOnPutBlockList = z.l();
			}
			else if (z.a("SendMetadataOnSnapshot"))
			{
				if (z.P())
				{
					return (sendMetadataOnSnapshot) ? "True" : "False";
				}
				sendMetadataOnSnapshot = z.l();
			}
			else if (z.a("SharedAccessSignature"))
			{
				if (z.P())
				{
					return sharedAccessSignature.P();
				}
				sharedAccessSignature.B(z.x());
			}
			else if (z.a("SimpleUploadLimit"))
			{
				if (z.P())
				{
					return string.Concat(GetSimpleUploadLimit());
				}
				SetSimpleUploadLimit(z.g());
			}
			else if (z.a("StorePrefixList"))
			{
				if (z.P())
				{
					return (GetStorePrefixList()) ? "True" : "False";
				}
				SetStorePrefixList(z.l());
			}
			else if (z.a("DateFormat"))
			{
				if (z.P())
				{
					return dateFormat.P();
				}
				dateFormat.B(z.x());
			}
			else if (oauth != null && oauth.IsOAuthParameter(z))
			{
				return oauth.ReadOAuthParameter(z);
			}
			else if (z.a("LogLevel"))
			{
				if (z.P())
				{
					return base.GetPropertyValue(z);
				}
				oauth.ReadOAuthParameter(z);
				return base.GetPropertyValue(z);
			}
			else
			{
				return base.GetPropertyValue(z);
			}
			// Reached only by the write branches.
			return "";
		}

		/// <summary>
		/// Appends one entry to blockList. Types 0, 1 and 2 are written as Committed, Uncommitted
		/// and Latest by BlockListTypeName. The same id may be added more than once, and entries
		/// keep their call order.
		/// </summary>
		public void AddBlockListItem(string id, int blockListType)
		{
			kL(id, "Id must be specified when calling this method.");
			if (blockListType < 0 || blockListType > 2)
			{
				throw new CryptoException(202, "BlockListType must be 0, 1, or 2.");
			}
			MarkerState item = new MarkerState();
			item.SetMarker(id);
			item.SetPageCount(blockListType);
			blockList.Add(item);
		}

		/// <summary>
		/// Copies srcBlob, or the CopySourceURL, to destBlob. Without CopySourceURL the source URL
		/// is built from Container, so Container must be set; with it, the destination container
		/// must come from Container or destContainer. The copy id is returned only when
		/// copyStatus.i("pending") holds, otherwise an empty string.
		/// </summary>
		public string CopyBlob(string srcBlob, string destBlob, string destContainer)
		{
			if (copySourceUrl.N() == 0)
			{
				CheckContainer();
				j(srcBlob, "SrcBlob must be specified when calling this method.", true);
			}
			else if (container.N() == 0 && ((ConfigBase)this).q(destContainer) == 0)
			{
				throw new CryptoException(202, "The destination container must be specified using the Container property or DestContainer when CopySourceURL is set.");
			}
			j(destBlob, "DestBlob must be specified when calling this method.", true);
			ByteBuffer url = new ByteBuffer();
			if (copySourceUrl.N() > 0)
			{
				V("x-ms-copy-source", copySourceUrl.P());
			}
			else
			{
				// The source URL is built with HTTPS even when UseHttps is off; the finally block
				// restores the setting even if BuildUrl throws.
				bool flag = useHttps;
				useHttps = true;
				try
				{
					BuildUrl(container.P(), srcBlob, url);
				}
				finally
				{
					useHttps = flag;
				}
				if (snapshot.N() > 0)
				{
					// The snapshot joins with "&" when the URL already has a query, such as an
					// appended SAS, and with "?" otherwise; ".../c/b?sv=.." becomes
					// ".../c/b?sv=..&snapshot=..".
					url.S((url.SA('?') == -1) ? "?snapshot=" : "&snapshot=");
					url.SO(snapshot.P());
				}
				V("x-ms-copy-source", url.P());
			}
			// this.h is a shared scratch buffer; here it takes the destination container, which is
			// destContainer when given and Container otherwise.
			this.h.B((((ConfigBase)this).q(destContainer) > 0) ? destContainer : container.P());
			this.h.B();
			// url is reused for the destination, since the source text has already been placed in
			// the x-ms-copy-source header.
			BuildUrl(this.h.P(), destBlob, url);
			N("x-ms-lease-id", leaseId.P());
			if (sendMetadataOnCopy)
			{
				AddMetadataHeaders(metadata);
			}
			// When dbv is false, the request carries If-None-Match: *, which by HTTP rules asks
			// for the write only when the destination does not exist yet; otherwise the IfMatch
			// value is sent.
			if (!dbv)
			{
				V("If-None-Match", "*");
			}
			else
			{
				N("If-Match", ifMatch.P());
			}
			M(url.P(), 5, "");
			ReadCopyHeaders();
			return (!copyStatus.i("pending")) ? "" : copyId.P();
		}

		/// <summary>
		/// blobType 0, 1 and 2 are block, page and append blobs, as named by BlobTypeName. A page
		/// blob size must be a non-negative multiple of 512: 1024 passes, while 1000 fails because
		/// 1000 % 512 is 488. pageBlobSize is ignored for the other types.
		/// </summary>
		public void CreateBlob(string blob, int blobType, long pageBlobSize)
		{
			CheckContainer();
			j(blob, "Blob must be specified when calling this method.", true);
			if (blobType < 0 || blobType > 2)
			{
				throw new CryptoException(202, "BlobType must be 0, 1, or 2.");
			}
			if (blobType == 1 && (pageBlobSize < 0 || pageBlobSize % 512 > 0))
			{
				throw new CryptoException(202, "When creating a page blob, PageBlobSize must be greater than or equal to 0, and a multiple of 512.");
			}
			long size = 0;
			if (blobType == 0)
			{
				// When dbx is already positive, blocks were staged by an earlier UploadChunk pass,
				// so the upload resumes in UploadInBlocks without a new create request.
				yi();
				size = YC(content);
				// With SimpleUploadLimit -1, every block blob goes in one request, so sizes over
				// 5368709120 bytes are refused up front.
				if (simpleUploadLimit == -1 && size > 5368709120L)
				{
					ByteBuffer message = new ByteBuffer();
					message.B("When performing a direct upload,  upload data size cannot be greater than ");
					message.g(5L);
					message.S(" GB.");
					throw new CryptoException(202, message.P());
				}
				if (dbx > 0)
				{
					UploadInBlocks(blob, size);
					return;
				}
			}
			ByteBuffer url = new ByteBuffer();
			BuildUrl(container.P(), blob, url);
			BlobTypeName(blobType, this.h);
			V("x-ms-blob-type", this.h.P());
			N("x-ms-lease-id", leaseId.P());
			if (blobType == 1)
			{
				i("x-ms-blob-content-length", pageBlobSize);
			}
			if (sendMetadata)
			{
				AddMetadataHeaders(metadata);
			}
			if (!dbv)
			{
				V("If-None-Match", "*");
			}
			else
			{
				N("If-Match", ifMatch.P());
			}
			// With the default 256 MiB limit, 10 MiB of content goes out in one PutContent call.
			// 300 MiB first issues the request at this url with an empty string argument, and then
			// UploadInBlocks stages and commits the data.
			if (blobType == 0)
			{
				if (size <= simpleUploadLimit || simpleUploadLimit == -1)
				{
					PutContent(url.P(), true);
				}
				else
				{
					M(url.P(), 5, "");
					UploadInBlocks(blob, size);
				}
			}
			else
			{
				M(url.P(), 5, "");
			}
		}

		/// <summary>
		/// restype=container makes the request address the container itself; metadata headers are
		/// added only when SendMetadata is on.
		/// </summary>
		public void CreateContainer()
		{
			CheckContainer();
			ByteBuffer url = new ByteBuffer();
			BuildUrl(container.P(), "", url);
			((ProviderHelper)this).o("restype", "container");
			if (sendMetadata)
			{
				AddMetadataHeaders(metadata);
			}
			M(url.P(), 5, "");
		}

		/// <summary>
		/// deleteAction is checked only when no snapshot is set. With Snapshot, the snapshot query
		/// parameter selects that one snapshot and deleteAction is ignored. Otherwise 1 sends
		/// x-ms-delete-snapshots: only, 2 sends include, and 0 sends neither.
		/// </summary>
		public void DeleteBlob(string blob, int deleteAction)
		{
			CheckContainer();
			j(blob, "Blob must be specified when calling this method.", true);
			if (snapshot.N() == 0 && (deleteAction < 0 || deleteAction > 2))
			{
				throw new CryptoException(202, "DeleteAction must be 0, 1, or 2.");
			}
			ByteBuffer url = new ByteBuffer();
			BuildUrl(container.P(), blob, url);
			N("x-ms-lease-id", leaseId.P());
			N("If-Match", ifMatch.P());
			if (snapshot.N() > 0)
			{
				((ProviderHelper)this).o("snapshot", snapshot.P());
			}
			else if (deleteAction >= 1)
			{
				V("x-ms-delete-snapshots", (deleteAction == 1) ? "only" : "include");
			}
			M(url.P(), 6, "");
		}

		/// <summary>
		/// Uses the same container URL and restype as CreateContainer, and adds the lease id and
		/// IfMatch values.
		/// </summary>
		public void DeleteContainer()
		{
			CheckContainer();
			ByteBuffer url = new ByteBuffer();
			BuildUrl(container.P(), "", url);
			((ProviderHelper)this).o("restype", "container");
			N("x-ms-lease-id", leaseId.P());
			N("If-Match", ifMatch.P());
			M(url.P(), 6, "");
		}

		/// <summary>
		/// ya() runs in the finally block, so it follows Ys(true) and YX(true) even when the
		/// request throws; S(content, true) is reached only after the request returns normally.
		/// </summary>
		public void DownloadBlob(string blob)
		{
			CheckContainer();
			j(blob, "Blob must be specified when calling this method.", true);
			ByteBuffer url = new ByteBuffer();
			ByteBuffer range = new ByteBuffer();
			BuildUrl(container.P(), blob, url);
			x("snapshot", snapshot.P());
			N("x-ms-lease-id", leaseId.P());
			N("If-Match", ifMatch.P());
			YK(range);
			N("x-ms-range", range.P());
			try
			{
				Ys(true);
				YX(true);
				E(url.P(), 1, "", false);
			}
			finally
			{
				ya();
			}
			S(content, true);
		}

		/// <summary>
		/// Replaces blobs with one entry and metadata with the response's x-ms-meta-* pairs. It
		/// then raises OnBlobEntry once and NotifyMetadataEntry once per pair. The lease id is sent
		/// only for the base blob, not for a snapshot.
		/// </summary>
		public void FetchBlobProperties(string blob)
		{
			CheckContainer();
			j(blob, "Blob must be specified when calling this method.", true);
			N("If-Match", ifMatch.P());
			if (snapshot.N() == 0)
			{
				N("x-ms-lease-id", leaseId.P());
			}
			RequestContext3 entry = new RequestContext3();
			RequestBlobProperties(blob, snapshot.P(), entry);
			ReadCopyHeaders();
			appendedBlockCount = ((ConfigBase)this).M(Yg("x-ms-blob-committed-block-count"));
			blobs.Clear();
			blobs.Add(entry);
			metadata.Clear();
			this.ReadMetadataHeaders(metadata);
			// The arguments come from the slots as ReadBlobProperties filled them: LastModified
			// holds the blob name, Endpoint the container, ErrorCount the blob type, CopyId the
			// snapshot, and Md5 the Last-Modified text.
			OnBlobEntry(entry.LastModified(), entry.Endpoint(), entry.ErrorCount(), entry.CopyId(), entry.ByteCount(), entry.ErrorMessage(), entry.ContentType(), entry.Md5(), entry.ETag(), entry.IsLocked(), entry.HasBody(), entry.RetryCount());
			MetadataPair pair = null;
			for (int i = 0; i < metadata.Count; i++)
			{
				pair = (MetadataPair)metadata[i];
				NotifyMetadataEntry(container.P(), entry.LastModified(), entry.CopyId(), pair.MetadataName(), pair.MetadataValue());
			}
		}

		/// <summary>
		/// leaseAction 0 to 4 are acquire, renew, change, release and break, as named by
		/// LeaseActionName. Renew, change and release need LeaseId, and change also needs
		/// newLeaseId. Acquire takes a duration of -1 or 15 to 60 seconds, so 10 throws and 30
		/// passes; break takes -1 or 0 to 60. An empty blob name leases the container instead,
		/// adding restype=container and leaving out If-Match.
		/// </summary>
		public void ManageLease(string blob, int leaseAction, string newLeaseId, int duration)
		{
			if (leaseAction < 0 || leaseAction > 4)
			{
				throw new CryptoException(202, "LeaseAction must be 0, 1, 2, 3, or 4.");
			}
			if (leaseAction >= 1 && leaseAction <= 3 && leaseId.N() == 0)
			{
				throw new CryptoException(202, "The LeaseId property must be set before calling this method with a LeaseAction of 1, 2, or 3.");
			}
			if (leaseAction == 2 && ((ConfigBase)this).q(newLeaseId) == 0)
			{
				throw new CryptoException(202, "When LeaseAction is 2, NewLeaseId must be specified.");
			}
			if (leaseAction == 0 && duration != -1)
			{
				if (duration < 15 || duration > 60)
				{
					throw new CryptoException(202, "When LeaseAction is 0, Duration must be -1 (infinite), or a number of seconds in the range 15 to 60.");
				}
			}
			if (leaseAction == 4 && duration != -1)
			{
				if (duration < 0 || duration > 60)
				{
					throw new CryptoException(202, "When LeaseAction is 4, Duration must be -1 (unspecified), or a number of seconds in the range 0 to 60.");
				}
			}
			ByteBuffer url = new ByteBuffer();
			BuildUrl(container.P(), blob, url);
			((ProviderHelper)this).o("comp", "lease");
			LeaseActionName(leaseAction, this.h);
			V("x-ms-lease-action", this.h.P());
			if (((ConfigBase)this).q(blob) == 0)
			{
				((ProviderHelper)this).o("restype", "container");
			}
			else
			{
				N("If-Match", ifMatch.P());
			}
			if (leaseAction >= 1 && leaseAction <= 3)
			{
				V("x-ms-lease-id", leaseId.P());
			}
			if (leaseAction == 0 || leaseAction == 2)
			{
				N("x-ms-proposed-lease-id", newLeaseId);
			}
			if (leaseAction == 0)
			{
				t("x-ms-lease-duration", duration);
			}
			if (leaseAction == 4 && duration != -1)
			{
				t("x-ms-lease-break-period", duration);
			}
			M(url.P(), 5, "");
			// LeaseId then follows the lease: acquire and renew take the x-ms-lease-id response
			// header, change takes newLeaseId, release empties it, and break leaves it unchanged.
			if (leaseAction <= 1)
			{
				leaseId.B(Yg("x-ms-lease-id"));
			}
			else if (leaseAction == 2)
			{
				leaseId.B(newLeaseId);
			}
			else if (leaseAction == 3)
			{
				leaseId.o();
			}
			// LeaseBreakPeriod gets x-ms-lease-time only for a break and -1 for every other
			// action.
			leaseBreakPeriod = ((leaseAction == 4) ? ((ConfigBase)this).E(Yg("x-ms-lease-time")) : (-1));
		}

		/// <summary>
		/// Lists one page of blobs in Container, filtered by Prefix, Delimiter, MaxResults and the
		/// Include* flags. Call it again while GetMarker() is non-empty to fetch the following
		/// pages.
		/// </summary>
		public void ListBlobs()
		{
			CheckContainer();
			ByteBuffer url = new ByteBuffer();
			BuildUrl(container.P(), "", url);
			((ProviderHelper)this).o("restype", "container");
			((ProviderHelper)this).o("comp", "list");
			x("marker", marker.P());
			x("prefix", prefix.P());
			x("delimiter", delimiter.P());
			P((maxResults > 0), "maxresults", maxResults);
			// Include flags are joined with commas in a fixed order; ListWithMetadata together
			// with IncludeSnapshots gives include=metadata,snapshots.
			PathSegments include = new PathSegments();
			if (includeSoftDeleted)
			{
				include.B("deleted");
			}
			if (listWithMetadata)
			{
				include.B("metadata");
			}
			if (includeSnapshots)
			{
				include.B("snapshots");
			}
			if (includeUncommittedBlobs)
			{
				include.B("uncommittedblobs");
			}
			x(include, ",", this.h);
			x("include", this.h.P());
			M(url.P(), 1, "");
			// Blobs from earlier pages are kept only when dbq is true and a marker was sent, so a
			// first page (empty marker) starts a fresh list. Prefixes follow the same rule, with
			// StorePrefixList in place of dbq.
			if (!dbq || marker.N() == 0)
			{
				blobs.Clear();
			}
			if (!storePrefixList || marker.N() == 0)
			{
				prefixes.E();
			}
			
			ParseBlobList();
			// An empty marker after this point means the listing is complete.
			if (!j("/EnumerationResults/NextMarker", marker))
			{
				marker.o();
			}
		}

		/// <summary>
		/// Lists one page of containers for the account, with no container part in the URL. Paging
		/// uses containerMarker, following the same rules as ListBlobs with marker.
		/// </summary>
		public void ListContainers()
		{
			ByteBuffer url = new ByteBuffer();
			BuildUrl("", "", url);
			((ProviderHelper)this).o("comp", "list");
			x("marker", containerMarker.P());
			x("prefix", prefix.P());
			P((maxResults > 0), "maxresults", maxResults);
			H(listWithMetadata, "include", "metadata");
			M(url.P(), 1, "");
			if (!dbq || containerMarker.N() == 0)
			{
				containers.Clear();
			}
			ParseContainerList();
			if (!j("/EnumerationResults/NextMarker", containerMarker))
			{
				containerMarker.o();
			}
		}

		/// <summary>
		/// Uploads Content as one block and returns the id as it was sent, encoded when
		/// EncodeBlockIds is on. With AutoAddBlocks on, the raw id is also queued in blockList as
		/// uncommitted for the next commit.
		/// </summary>
		public string StageBlock(string blob, string blockId)
		{
			CheckContainer();
			j(blob, "BlockBlob must be specified when calling this method.", true);
			kL(blockId, "BlockId must be specified when calling this method.");
			PutBlock(blob, blockId, this.h, null);
			return this.h.P();
		}

		/// <summary>
		/// Commits blockList, or the list parsed from blockListString, for a block blob. It first
		/// fetches the blob's current properties and metadata. The commit then keeps the existing
		/// content headers and metadata and is made conditional on the fetched ETag.
		/// </summary>
		public void CommitBlockList(string blob, string blockListString)
		{
			CheckContainer();
			j(blob, "BlockBlob must be specified when calling this method.", true);
			try
			{
				// base.R is already true when UploadInBlocks calls this method, and then yP() is
				// not called a second time. The finally block clears R in either case.
				if (!base.R)
				{
					base.R = true;
					yP();
				}
				ByteBuffer savedHeaders = new ByteBuffer();
				RequestContext3 properties = new RequestContext3();
				DirEntryList existingMetadata = new DirEntryList();
				N("If-Match", ifMatch.P());
				// Caller-supplied headers are held back during the properties request and restored
				// for the commit.
				savedHeaders.SL(otherHeaders);
				otherHeaders.o();
				// A failed properties fetch is ignored, for example when the blob does not exist
				// yet; properties then stays as newly constructed.
				try
				{
					RequestBlobProperties(blob, "", properties);
					this.ReadMetadataHeaders(existingMetadata);
				}
				catch (System.Exception)
				{
				}
				otherHeaders.SL(savedHeaders);
				// ErrorCount holds the parsed blob type, so an existing blob (non-empty name slot)
				// of type 1 or 2 is refused with 604.
				if (((ConfigBase)this).q(properties.LastModified()) > 0 && properties.ErrorCount() != 0)
				{
					throw new CryptoException(604, "The specified blob is not a block blob.");
				}
				// An empty blockListString leaves blockList as AddBlockListItem or PutBlock built
				// it.
				ParseBlockList(blockListString);
				ByteBuffer url = new ByteBuffer();
				BuildUrl(container.P(), blob, url);
				((ProviderHelper)this).o("comp", "blocklist");
				// The fetched ETag, when present, replaces IfMatch, so the commit depends on the
				// blob not having changed since the fetch.
				N("If-Match", (((ConfigBase)this).q(properties.ETag()) > 0) ? properties.ETag() : ifMatch.P());
				// New metadata replaces the old only with SendMetadataOnPutBlockList; otherwise
				// the blob's existing metadata is sent again.
				AddMetadataHeaders(sendMetadataOnPutBlockList ? metadata : existingMetadata);
				// HasBody records whether x-ms-lease-status was "locked", so the lease id is added
				// only for a leased blob.
				if (properties.HasBody())
				{
					N("x-ms-lease-id", leaseId.P());
				}
				// Unless otherHeaders.SP("x-ms-blob-") holds, the fetched values are sent back
				// from these slots: DirectoryName (cache control), SourcePath (disposition),
				// SasToken (encoding), LeaseId (language), ErrorCode (MD5) and ErrorMessage
				// (content type).
				if (!otherHeaders.SP("x-ms-blob-"))
				{
					N("x-ms-blob-cache-control", properties.DirectoryName());
					N("x-ms-blob-content-disposition", properties.SourcePath());
					N("x-ms-blob-content-encoding", properties.SasToken());
					N("x-ms-blob-content-language", properties.LeaseId());
					N("x-ms-blob-content-md5", properties.ErrorCode());
					N("x-ms-blob-content-type", properties.ErrorMessage());
				}
				// The XML body is a BlockList element with one child per blockList entry, named
				// Committed, Uncommitted or Latest.
				u();
				e.r("BlockList", "");
				ByteBuffer typeName = new ByteBuffer();
				for (int i = 0; i < blockList.Count; i++)
				{
					MarkerState block = (MarkerState)blockList[i];
					BlockListTypeName(block.PageCount(), false, typeName);
					// With encoding on, the id written is taken through block.CopyTo into this.h
					// instead of the raw Marker.
					if (encodeBlockIds)
					{
						block.CopyTo(this.h);
						D(typeName.P(), this.h.P());
					}
					else
					{
						D(typeName.P(), block.Marker());
					}
				}
				e.g();
				e.q();
				M(url.P(), 5, e.x());
			}
			finally
			{
				base.R = false;
				ClearRequestState();
			}
		}

	
		/// <summary>
		/// Sends each pair as a header and adds the x-ms-meta- prefix when headerName.SS does not
		/// report it, so "color" is sent as "x-ms-meta-color".
		/// </summary>
		private void AddMetadataHeaders(DirEntryList pairs)
		{
			ByteBuffer headerName = new ByteBuffer();
			for (int i = 0; i < pairs.Count; i++)
			{
				MetadataPair pair = (MetadataPair)pairs[i];
				headerName.B(pair.MetadataName());
				if (!headerName.SS("x-ms-meta-"))
				{
					headerName.B("x-ms-meta-");
					headerName.S(pair.MetadataName());
				}
				V(headerName.P(), pair.MetadataValue());
			}
		}

		private void BuildUrl(string containerName, string blob, ByteBuffer url)
		{
			if (accountName.N() == 0)
			{
				throw new CryptoException(603, "Account must be set.");
			}
			url.B(useHttps ? "https://" : "http://");
			url.S(accountName.P());
			url.S(".blob");
			url.S(endpointSuffix.P());
			url.u('/');
			if (((ConfigBase)this).q(containerName) > 0)
			{
				url.S(containerName);
				if (((ConfigBase)this).q(blob) > 0)
				{
					url.u('/');
					SharedKeySigner.x(blob, url);
				}
			}
			AppendSharedAccessSignature(url);
		}

		/// <summary>
		/// Splits value on BlockListStringSeparator into items of the form "C:id", "U:id" or
		/// "L:id", which become types 0, 1 and 2. With the default "," separator, "C:AAA,U:BBB"
		/// yields AAA as committed and BBB as uncommitted. blockList is cleared only once the split
		/// has produced items, and a malformed item throws 202 partway, leaving the earlier items
		/// in blockList.
		/// </summary>
		private void ParseBlockList(string value)
		{
			if (((ConfigBase)this).q(value) == 0)
			{
				return;
			}
			PathSegments items = new PathSegments();
			H(value, blockListSeparator.P(), items, false, false, true);
			if (items.c() == 0)
			{
				throw new CryptoException(202, "Malformed block list string.");
			}
			blockList.Clear();
			for (int i = 0; i < items.c(); i++)
			{
				string item = items.Y(i);
				int blockListType;
				if (B("C:", item, 2) == 0)
				{
					blockListType = 0;
				}
				else if (B("U:", item, 2) == 0)
				{
					blockListType = 1;
				}
				else
				{
					if (B("L:", item, 2) != 0)
					{
						throw new CryptoException(202, "Malformed block list string; each item must begin with \"C:\", \"U:\", or \"L:\".");
					}
					blockListType = 2;
				}
				// An item that is only a prefix, such as "C:", has length 2 and is rejected.
				if (((ConfigBase)this).q(item) <= 2)
				{
					throw new CryptoException(202, "Malformed block string; each item must include a block Id.");
				}
				AddBlockListItem(StringUtil.hi(item, 2), blockListType);
			}
		}

		/// <summary>
		/// Returns value unchanged when no DateFormat is set or the value is empty. Otherwise it
		/// reads the value with format, which is the HTTP date pattern at every call site, and
		/// writes it in DateFormat.
		/// </summary>
		private string FormatDate(string value, string format, ByteBuffer outputFormat)
		{
			if (outputFormat.N() == 0 || value.Length == 0)
			{
				return value;
			}
			DateFormatter formatter = new DateFormatter(value, format);
			return formatter.P(outputFormat.P());
		}
		
		/// <summary>
		/// Requests the properties of blob, or of its snapshot, and fills entry from the response
		/// headers through ReadBlobProperties; it does not touch blobs or metadata.
		/// </summary>
		protected internal void RequestBlobProperties(string blob, string snapshotValue, RequestContext3 entry)
		{
			ByteBuffer url = new ByteBuffer();
			BuildUrl(container.P(), blob, url);
			x("snapshot", snapshotValue);
			M(url.P(), 3, "");
			ReadBlobProperties(blob, snapshotValue, entry);
		}

		/// <summary>
		/// Maps "AppendBlob" to 2, "PageBlob" to 1 and anything else, including an empty header, to
		/// 0, matching BlobTypeName.
		/// </summary>
		private int ParseBlobType(string value)
		{
			if (((ConfigBase)this).E(value, "AppendBlob") == 0)
			{
				return 2;
			}
			if (((ConfigBase)this).E(value, "PageBlob") == 0)
			{
				return 1;
			}
			return 0;
		}

		private void BlobTypeName(int blobType, ByteBuffer result)
		{
			switch (blobType)
			{
			case 1:
				result.B("PageBlob");
				break;
			case 2:
				result.B("AppendBlob");
				break;
			default:
				result.B("BlockBlob");
				break;
			}
		}

		/// <summary>
		/// lowerCase is false at the only call, in CommitBlockList, which gives the element names
		/// of the commit body.
		/// </summary>
		private void BlockListTypeName(int blockListType, bool lowerCase, ByteBuffer result)
		{
			switch (blockListType)
			{
			case 2:
				result.B(lowerCase ? "all" : "Latest");
				break;
			case 1:
				result.B(lowerCase ? "uncommitted" : "Uncommitted");
				break;
			default:
				result.B(lowerCase ? "committed" : "Committed");
				break;
			}
		}

		private void LeaseActionName(int leaseAction, ByteBuffer result)
		{
			switch (leaseAction)
			{
			case 4:
				result.B("break");
				break;
			case 3:
				result.B("release");
				break;
			case 2:
				result.B("change");
				break;
			case 1:
				result.B("renew");
				break;
			default:
				result.B("acquire");
				break;
			}
		}

		/// <summary>
		/// Maps leased to 1, expired to 2, breaking to 3 and broken to 4; anything else, including
		/// empty, gives 0.
		/// </summary>
		private int ParseLeaseState(string value)
		{
			if (((ConfigBase)this).E(value, "broken") == 0)
			{
				return 4;
			}
			if (((ConfigBase)this).E(value, "breaking") == 0)
			{
				return 3;
			}
			if (((ConfigBase)this).E(value, "expired") == 0)
			{
				return 2;
			}
			if (((ConfigBase)this).E(value, "leased") == 0)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// "container" gives 2, "blob" 1, and anything else 0.
		/// </summary>
		private int ParsePublicAccess(string value)
		{
			if (((ConfigBase)this).E(value, "container") == 0)
			{
				return 2;
			}
			if (((ConfigBase)this).E(value, "blob") == 0)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Fills entry from the response headers after entry.Reset(). Header to slot: Cache-Control
		/// to DirectoryName, Content-Language to LeaseId, Content-Type to ErrorMessage,
		/// x-ms-creation-time to ContentType, Last-Modified to Md5, blob name to LastModified,
		/// snapshot to CopyId, and blob type to ErrorCount. GetPropertyValue, ParseBlobList and
		/// CommitBlockList read the same slots, so a change here must be matched there.
		/// </summary>
		private void ReadBlobProperties(string blob, string snapshotValue, RequestContext3 entry)
		{
			entry.Reset();
			entry.SetTargetPath(Yg("x-ms-access-tier"));
			entry.SetShareName(Yg("x-ms-access-tier-change-time"));
			entry.SetActive(c("true", Yg("x-ms-access-tier-inferred")) == 0);
			entry.SetFileName(Yg("x-ms-archive-status"));
			entry.SetDirectoryName(Yg("Cache-Control"));
			entry.SetEndpoint(container.P());
			entry.SetSourcePath(Yg("Content-Disposition"));
			entry.SetSasToken(Yg("Content-Encoding"));
			entry.SetLeaseId(Yg("Content-Language"));
			entry.SetByteCount(((ConfigBase)this).M(Yg("Content-Length")));
			entry.SetErrorCode(Yg("Content-MD5"));
			entry.SetErrorMessage(Yg("Content-Type"));
			entry.SetContentType(Yg("x-ms-creation-time"));
			entry.SetETag(Yg("ETag"));
			entry.SetHasBody(c("locked", Yg("x-ms-lease-status")) == 0);
			entry.SetIsCompleted(c("infinite", Yg("x-ms-lease-duration")) == 0);
			entry.SetRetryCount(ParseLeaseState(Yg("x-ms-lease-state")));
			entry.SetMd5(FormatDate(Yg("Last-Modified"), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
			entry.SetLastModified(blob);
			entry.SetCopyId(snapshotValue);
			entry.SetErrorCount(ParseBlobType(Yg("x-ms-blob-type")));
			// The sequence number is read only for page blobs (type 1).
			if (entry.ErrorCount() == 1)
			{
				entry.SetRangeStart(((ConfigBase)this).M(Yg("x-ms-blob-sequence-number")));
			}
		}

		/// <summary>
		/// Walks the Blobs children with 1-based indexes. Each Blob element becomes a
		/// RequestContext3 that is appended to blobs and reported through OnBlobEntry. Each
		/// BlobPrefix name is reported through NotifyBlobPrefix and stored only with
		/// StorePrefixList. The container name comes from the ContainerName attribute of
		/// EnumerationResults, or from Container when that attribute is absent.
		/// </summary>
		private void ParseBlobList()
		{
			ByteBuffer containerName = new ByteBuffer();
			if (!g("/EnumerationResults", "ContainerName", containerName))
			{
				containerName.SL(container);
			}
			c("/EnumerationResults/Blobs");
			int count = S();
			ByteBuffer path = new ByteBuffer();
			for (int i = 1; i <= count; i++)
			{
				u("/EnumerationResults/Blobs", i);
				if (((ConfigBase)this).E("Blob", base.i()) == 0)
				{
					path.B(base.a());
					RequestContext3 entry = new RequestContext3();
					entry.SetEndpoint(containerName.P());
					if (o(path.P(), "/Properties/AccessTier"))
					{
						entry.SetTargetPath(base.t());
					}
					if (o(path.P(), "/Properties/AccessTierChangeTime"))
					{
						entry.SetShareName(base.t());
					}
					if (o(path.P(), "/Properties/AccessTierInferred"))
					{
						entry.SetActive(Z());
					}
					if (o(path.P(), "/Properties/ArchiveStatus"))
					{
						entry.SetFileName(base.t());
					}
					if (o(path.P(), "/Properties/Cache-Control"))
					{
						entry.SetDirectoryName(base.t());
					}
					if (o(path.P(), "/Properties/Content-Disposition"))
					{
						entry.SetSourcePath(base.t());
					}
					if (o(path.P(), "/Properties/Content-Encoding"))
					{
						entry.SetSasToken(base.t());
					}
					if (o(path.P(), "/Properties/Content-Language"))
					{
						entry.SetLeaseId(base.t());
					}
					if (o(path.P(), "/Properties/Content-Length"))
					{
						entry.SetByteCount(yg());
					}
					if (o(path.P(), "/Properties/Content-MD5"))
					{
						entry.SetErrorCode(base.t());
					}
					if (o(path.P(), "/Properties/Content-Type"))
					{
						entry.SetErrorMessage(base.t());
					}
					if (o(path.P(), "/Properties/Creation-Time"))
					{
						entry.SetContentType(base.t());
					}
					if (o(path.P(), "/Properties/Etag"))
					{
						entry.SetETag(base.t());
					}
					if (o(path.P(), "/Properties/LeaseStatus"))
					{
						entry.SetHasBody(((ConfigBase)this).E("locked", base.t()) == 0);
					}
					if (o(path.P(), "/Properties/LeaseDuration"))
					{
						entry.SetIsCompleted(((ConfigBase)this).E("infinite", base.t()) == 0);
					}
					if (o(path.P(), "/Properties/LeaseState"))
					{
						entry.SetRetryCount(ParseLeaseState(base.t()));
					}
					if (o(path.P(), "/Properties/RemainingRetentionDays"))
					{
						entry.SetLastIndex(yH());
					}
					if (o(path.P(), "/Properties/Last-Modified"))
					{
						entry.SetMd5(FormatDate(base.t(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
					}
					if (o(path.P(), "/Name"))
					{
						entry.SetLastModified(base.t());
					}
					if (o(path.P(), "/Properties/x-ms-blob-sequence-number"))
					{
						entry.SetRangeStart(yg());
					}
					if (o(path.P(), "/Snapshot"))
					{
						entry.SetCopyId(base.t());
					}
					if (o(path.P(), "/Deleted"))
					{
						entry.SetLocked(Z());
					}
					if (o(path.P(), "/Properties/DeletedTime"))
					{
						entry.SetHeaderText(base.t());
					}
					if (o(path.P(), "/Properties/BlobType"))
					{
						entry.SetErrorCount(ParseBlobType(base.t()));
					}
					blobs.Add(entry);
					OnBlobEntry(entry.LastModified(), entry.Endpoint(), entry.ErrorCount(), entry.CopyId(), entry.ByteCount(), entry.ErrorMessage(), entry.ContentType(), entry.Md5(), entry.ETag(), entry.IsLocked(), entry.HasBody(), entry.RetryCount());
					// Metadata children are reported only with ListWithMetadata, skipping entries
					// named x-ms-invalid-name; they are not stored in metadata.
					if (listWithMetadata && o(path.P(), "/Metadata") && S() > 0)
					{
						// path is reused for the Metadata element, since all property reads for
						// this blob are already done at this point.
						path.B(base.a());
						int metadataCount = S();
						for (int j = 1; j <= metadataCount; j++)
						{
							u(path.P(), j);
							if (((ConfigBase)this).E("x-ms-invalid-name", base.i()) != 0)
							{
								NotifyMetadataEntry(entry.Endpoint(), entry.LastModified(), entry.CopyId(), base.i(), base.t());
							}
						}
					}
				}
				else if (((ConfigBase)this).E("BlobPrefix", base.i()) == 0)
				{
					H("/EnumerationResults/Blobs", i, "/Name");
					if (storePrefixList)
					{
						prefixes.B(base.t());
					}
					NotifyBlobPrefix(base.t());
				}
			}
		}

		/// <summary>
		/// Follows the same walk as ParseBlobList over Containers. Each child becomes a
		/// ResponseState appended to containers and reported through NotifyContainerEntry, and
		/// metadata is reported only under ListWithMetadata.
		/// </summary>
		private void ParseContainerList()
		{
			c("/EnumerationResults/Containers");
			int count = S();
			ByteBuffer path = new ByteBuffer();
			for (int i = 1; i <= count; i++)
			{
				u("/EnumerationResults/Containers", i);
				path.B(base.a());
				ResponseState entry = new ResponseState();
				if (o(path.P(), "/Properties/Etag"))
				{
					entry.SetHeaderName(base.t());
				}
				if (o(path.P(), "/Properties/HasImmutabilityPolicy"))
				{
					entry.SetOpen(Z());
				}
				if (o(path.P(), "/Properties/HasLegalHold"))
				{
					entry.SetClosed(Z());
				}
				if (o(path.P(), "/Properties/LeaseStatus"))
				{
					entry.SetDone(((ConfigBase)this).E("locked", base.t()) == 0);
				}
				if (o(path.P(), "/Properties/LeaseDuration"))
				{
					entry.SetFailed(((ConfigBase)this).E("infinite", base.t()) == 0);
				}
				if (o(path.P(), "/Properties/LeaseState"))
				{
					entry.SetStatusCode(ParseLeaseState(base.t()));
				}
				if (o(path.P(), "/Properties/Last-Modified"))
				{
					entry.SetHeaderValue(FormatDate(base.t(), "ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", this.dateFormat));
				}
				if (o(path.P(), "/Name"))
				{
					entry.SetHeaderSuffix(base.t());
				}
				if (o(path.P(), "/Properties/PublicAccess"))
				{
					entry.SetAttempt(ParsePublicAccess(base.t()));
				}
				containers.Add(entry);
				this.NotifyContainerEntry(entry.HeaderSuffix(), entry.HeaderValue(), entry.HeaderName(), entry.IsDone(), entry.StatusCode());
				if (listWithMetadata && o(path.P(), "/Metadata") && S() > 0)
				{
					path.B(base.a());
					int metadataCount = S();
					for (int j = 1; j <= metadataCount; j++)
					{
						u(path.P(), j);
						if (((ConfigBase)this).E("x-ms-invalid-name", base.i()) != 0)
						{
							NotifyMetadataEntry(entry.HeaderSuffix(), "", "", base.i(), base.t());
						}
					}
				}
			}
		}

		/// <summary>
		/// Each of the four buffers is overwritten from the latest response's headers.
		/// </summary>
		private void ReadCopyHeaders()
		{
			copyId.B(Yg("x-ms-copy-id"));
			copyProgress.B(Yg("x-ms-copy-progress"));
			copyStatus.B(Yg("x-ms-copy-status"));
			copyStatusDescription.B(Yg("x-ms-copy-status-description"));
		}

		/// <summary>
		/// Adds one MetadataPair to target for each response header that passes the x-ms-meta-
		/// test, using the name left after name.V(10), the prefix length. target is not cleared
		/// here, so callers clear it first when they need a fresh list.
		/// </summary>
		private void ReadMetadataHeaders(DirEntryList target)
		{
			ByteBuffer name = new ByteBuffer();
			DirEntryList headers = gK();
			for (int i = 0; i < headers.Count; i++)
			{
				MailHeader header = (MailHeader)headers[i];
				name.B(header.t());
				if (name.SS("x-ms-meta-"))
				{
					name.V("x-ms-meta-".Length);
					MetadataPair pair = new MetadataPair();
					pair.SetMetadataName(name.P());
					pair.SetMetadataValue(header.M());
					target.Add(pair);
				}
			}
		}
		
		/// <summary>
		/// Stages one block. The id goes in the blockid query parameter, encoded with rr when
		/// EncodeBlockIds is on, and the form that was sent is left in encodedId for the caller. A
		/// null data sends Content through PutContent (StageBlock); a chunk sends its own bytes
		/// (UploadChunk). With AutoAddBlocks on, the raw blockId is queued as type 1, Uncommitted.
		/// </summary>
		private void PutBlock(string blob, string blockId, ByteBuffer encodedId, ByteQueue data)
		{
			ByteBuffer url = new ByteBuffer();
			BuildUrl(container.P(), blob, url);
			((ProviderHelper)this).o("comp", "block");
			encodedId.o();
			if (encodeBlockIds)
			{
				encodedId.rr(blockId, ((ConfigBase)this).q(blockId));
			}
			else
			{
				encodedId.B(blockId);
			}
			((ProviderHelper)this).o("blockid", encodedId.P());
			N("x-ms-lease-id", leaseId.P());
			if (data != null)
			{
				SendRequest(url.P(), 5, data.g(), data.q(), false);
			}
			else
			{
				PutContent(url.P(), false);
			}
			if (autoAddBlocks)
			{
				AddBlockListItem(blockId, 1);
			}
		}

		/// <summary>
		/// Sends Content as the request body. With allowTempFile, the content may first be written
		/// to a temp file, and that file's size then replaces the computed one. YF decides whether
		/// the bytes go into the request or signer.F(size) is used instead. The temp file is
		/// deleted in the finally block even when the request fails.
		/// </summary>
		private void PutContent(string url, bool allowTempFile)
		{
			yi();
			ByteBuffer tempFile = new ByteBuffer();
			bool usedTempFile = false;
			long size = YC(content);
			if (allowTempFile && (size > 0 || dcb != null) && ((ProviderHelper)this).yH())
			{
				YJ(tempFile);
				c(tempFile.P(), true, content, dcb);
				usedTempFile = true;
				size = YB(tempFile.P());
			}
			bool sendBytes = YF(tempFile.P());
			try
			{
				YW(size);
				if (sendBytes)
				{
					SendRequest(url, 5, content.g(), content.q(), false);
				}
				else
				{
					signer.F(size);
					M(url, 5, "");
				}
			}
			finally
			{
				yt();
				if (usedTempFile)
				{
					YE(tempFile.P());
				}
			}
		}

		/// <summary>
		/// Uploads the part of Content not yet staged and then commits. dbx counts bytes already
		/// staged by UploadChunk: 0 means a fresh upload, so blockList is cleared first, while a
		/// value equal to size means everything is staged and only the commit runs. g(size,
		/// content, tempFile) drives the staging, with uploadBlobName set for UploadChunk.
		/// </summary>
		private void UploadInBlocks(string blob, long size)
		{
			ByteBuffer tempFile = new ByteBuffer();
			bool usedTempFile = false;
			bool savedSendMetadata = sendMetadataOnPutBlockList;
			try
			{
				base.R = true;
				yP();
				if (dbx < size)
				{
					if (dbx == 0)
					{
						blockList.Clear();
					}
					if ((size > 0 || dcb != null) && ((ProviderHelper)this).yH())
					{
						YJ(tempFile);
						c(tempFile.P(), true, content, dcb);
						usedTempFile = true;
						size = YB(tempFile.P());
					}
					uploadBlobName.B(blob);
					g(size, content, tempFile.P());
				}
				// The commit uses this upload's SendMetadata, and the finally block restores
				// SendMetadataOnPutBlockList. The empty list string makes CommitBlockList commit
				// the ids that UploadChunk queued.
				sendMetadataOnPutBlockList = sendMetadata;
				CommitBlockList(blob, "");
				// dbx is reset only after a successful commit. After a failure it keeps the staged
				// count, so a later CreateBlob resumes through this method.
				dbx = 0L;
			}
			finally
			{
				sendMetadataOnPutBlockList = savedSendMetadata;
				base.R = false;
				uploadBlobName.o();
				if (usedTempFile)
				{
					YE(tempFile.P());
				}
				ClearRequestState();
			}
		}

		private void CheckContainer()
		{
			if (container.N() == 0)
			{
				throw new CryptoException(604, "The Container property must be set before calling this method.");
			}
		}

		/// <summary>
		/// Stages one chunk for uploadBlobName with AutoAddBlocks and EncodeBlockIds forced on, so
		/// the id from Yl is encoded and queued; both settings are restored afterwards. dbx grows
		/// by the chunk length only when the block upload returns normally.
		/// </summary>
		protected internal override void UploadChunk(ByteQueue chunk, long offset)
		{
			bool savedAutoAdd = autoAddBlocks;
			bool savedEncode = encodeBlockIds;
			autoAddBlocks = (encodeBlockIds = true);
			try
			{
				ByteBuffer blockId = new ByteBuffer();
				Yl(blockId);
				ByteBuffer encodedId = new ByteBuffer();
				PutBlock(uploadBlobName.P(), blockId.P(), encodedId, chunk);
				// The commit runs with the caller's EncodeBlockIds, so without it the list keeps
				// the id in the form it was staged.
				if (!savedEncode)
				{
					((MarkerState)blockList[blockList.Count - 1]).SetMarker(encodedId.P());
				}
				dbx += chunk.q();
			}
			finally
			{
				autoAddBlocks = savedAutoAdd;
				encodeBlockIds = savedEncode;
			}
		}

		/// <summary>
		/// Copies queryParameters into the request query; with onlyMissing, names that kh finds
		/// already in dcc are skipped. SendRequest passes false.
		/// </summary>
		private void ApplyQueryParameters(bool onlyMissing)
		{
			for (int i = 0; i < queryParameters.Count; i++)
			{
				HeaderPair pair = (HeaderPair)queryParameters[i];
				if (!onlyMissing || !this.kh(dcc, pair.H()))
				{
					((ProviderHelper)this).o(pair.H(), pair.B());
				}
			}
		}

		/// <summary>
		/// Adds SharedAccessSignature to url. Text up to and including a "?" in the signature is
		/// left out, and the rest is joined with "?" or "&amp;" depending on whether url already
		/// holds a "?".
		/// </summary>
		private void AppendSharedAccessSignature(ByteBuffer url)
		{
			if (((ConfigBase)this).q(GetSharedAccessSignature()) > 0)
			{
				ByteBuffer signature = new ByteBuffer();
				signature.B(GetSharedAccessSignature());
				int num = signature.SA('?');
				if (num > -1)
				{
					signature.V(num + 1);
				}
				num = url.SA('?');
				if (num == -1)
				{
					url.S("?");
				}
				else
				{
					url.S("&");
				}
				url.S(signature.P());
			}
		}

		/// <summary>
		/// Splits any query off requestUrl into parameters, then writes every pair in dcc after the
		/// bare URL, the first with "?" and the rest with "&amp;". Pairs whose name is empty, such
		/// as "=x", are skipped.
		/// </summary>
		private void BuildRequestUrl(string requestUrl, ByteBuffer url)
		{
			url.B(requestUrl);
			url.M();
			int num = url.SA('?');
			if (num > -1)
			{
				PathSegments parts = new PathSegments();
				B(url.Sd(num + 1), "&", parts);
				url.a(0, num);
				ByteBuffer name = new ByteBuffer();
				ByteBuffer value = new ByteBuffer();
				for (int i = 0; i < parts.c(); i++)
				{
					name.B(parts.Y(i));
					int num2 = name.SA('=');
					if (num2 < 0 || num2 >= name.N() - 1)
					{
						value.o();
					}
					else
					{
						if (num2 <= 0)
						{
							continue;
						}
						value.B(name.Sd(num2 + 1));
						value.eP();
						name.a(0, num2);
					}
					((ProviderHelper)this).o(name.P(), value.P());
				}
			}
			for (int i = 0; i < dcc.Count; i++)
			{
				HeaderPair pair = (HeaderPair)dcc[i];
				url.u((i > 0) ? '&' : '?');
				url.SO(pair.H());
				url.u('=');
				url.SO(pair.B());
			}
		}

		/// <summary>
		/// Adds x-ms-version, then one header for each "Name: value" line of OtherHeaders, split on
		/// CRLF. A line without ":" continues the previous header, joined with a space; such a line
		/// before any header is dropped.
		/// </summary>
		private void BuildHeaders()
		{
			ByteBuffer line = new ByteBuffer();
			V("x-ms-version", apiVersion.P());
			QueryStringSplitter splitter = new QueryStringSplitter();
			ResponseHeader header = null;
			splitter.x(otherHeaders.P(), "\r\n");
			splitter.c(true);
			while (splitter.t())
			{
				line.B(splitter.E());
				int num = line.SA(':');
				if (num >= 0)
				{
					header = new ResponseHeader();
					header.H(line.P(), num);
					line.SM(num + 1);
					line.V();
					header.l(line.P());
					base.T.Add(header);
				}
				else if (header != null)
				{
					line.V();
					header.r(" ");
					header.r(line.P());
				}
			}
		}

		/// <summary>
		/// Chooses the Authorization value: an explicit AuthorizationHeader first, then an OAuth
		/// authorization code, and otherwise a Shared Key signature over the method, the final url,
		/// the query pairs in dcc and the headers in base.T.
		/// </summary>
		private void SetAuthorization(int method, string url)
		{
			if (this.authorization.N() == 0)
			{
				if (((ConfigBase)this).q(this.oauth.GetAuthorizationCode()) > 0)
				{
					LC(this.oauth.GetAuthorizationCode());
				}
				else
				{
					ByteBuffer methodName = new ByteBuffer();
					ByteBuffer signature = new ByteBuffer();
					base.k(method, methodName);
					this.signer.r(accountName.P(), accountKey.P());
					this.signer.r(methodName.P(), url, dcc, base.T, signature);
					LC(signature.P());
				}
			}
			else
			{
				LC(this.authorization.P());
			}
		}

		/// <summary>
		/// Serializes base.T as "Name: value" lines ending in CRLF and hands the text to TL.
		/// </summary>
		private void WriteHeaderText()
		{
			ByteBuffer text = new ByteBuffer();
			for (int i = 0; i < base.T.Count; i++)
			{
				HeaderPair pair = (HeaderPair)base.T[i];
				text.S(pair.H());
				text.S(": ");
				text.S(pair.B());
				text.S("\r\n");
			}
			TL(text.P());
		}
		
		/// <summary>
		/// A negative length means the whole buffer. The access token is refreshed first when an
		/// OAuth token is present, GetResponseParams holds, and neither an explicit Authorization
		/// value nor an account key is set.
		/// </summary>
		protected internal override void SendRequest(string requestUrl, int method, byte[] buffer, int length, bool flag)
		{
			if (length < 0)
			{
				length = buffer.Length;
			}
			if (this.oauth.HasAuthorizationToken() && this.oauth.GetResponseParams() && this.authorization.N() == 0 && accountKey.N() == 0)
			{
				this.oauth.RefreshAccessToken(false);
				LC(this.oauth.GetAuthorizationCode());
			}
			// The order matters: query parameters and the URL are built before the headers and the
			// signing, because SetAuthorization reads the final dcc and base.T.
			try
			{
				ByteBuffer url = new ByteBuffer();
				ApplyQueryParameters(false);
				BuildRequestUrl(requestUrl, url);
				BuildHeaders();
				if (length > 0)
				{
					signer.F(length);
				}
				SetAuthorization(method, url.P());
				WriteHeaderText();
				lg(url.P());
				j(buffer, 0, length);
				q(method, flag);
			}
			finally
			{
				// yP() is skipped while base.R is set, as during a block upload or commit.
				// ClearRequestState always runs, so per-request headers and authorization do not
				// carry over into the next request.
				if (!base.R)
				{
					yP();
				}
				yu();
				ClearRequestState();
			}
		}

		/// <summary>
		/// Besides the base state, it blanks the values set through LC, TJ, TL and Lh.
		/// </summary>
		protected internal override void ClearRequestState()
		{
			base.ClearRequestState();
			LC("");
			TJ("");
			TL("");
			Lh("");
		}

		/// <summary>
		/// Does nothing unless the response has an x-ms-error-code header. The message starts
		/// "Server Error [code]: " and continues with lx(gb()); a failure while building it is
		/// ignored, and whatever text was built is still thrown. "AuthenticationFailed" in the
		/// message selects code 603, anything else 600.
		/// </summary>
		protected internal override void ThrowOnServerError()
		{
			string errorCode = Yg("x-ms-error-code");
			if (((ConfigBase)this).q(errorCode) <= 0)
			{
				return;
			}
			ByteBuffer message = new ByteBuffer();
			try
			{
				message.V("Server Error [%s]: ", errorCode);
				message.S(lx(gb()));
			}
			catch (System.Exception)
			{
			}
			if (message.N() > 0)
			{
				if (message.SP("AuthenticationFailed"))
				{
					throw new CryptoException(603, message.P());
				}
				throw new CryptoException(600, message.P());
			}
		}

		/// <summary>
		/// Builds "Server Error [Code]: Message (Reason: ...) (HeaderName: ...)
		/// (QueryParameterName: ...)" from the XML error body, adding each optional part only when
		/// its element exists. For Code "BlobNotFound" with a message, the text is "Server Error
		/// [BlobNotFound]: " followed by that message. If parsing throws, the method returns
		/// without raising its own exception.
		/// </summary>
		protected internal override void ParseErrorResponse(ByteBuffer response)
		{
			ByteBuffer message = new ByteBuffer();
			base.P();
			try
			{
				base.L.j(response.P());
				base.L.H();
				c("/Error/Code");
				message.V("Server Error [%s]", base.t());
				if (base.D("/Error/Message"))
				{
					message.S(": ");
					message.S(base.t());
				}
				if (base.D("/Error/Reason"))
				{
					message.S(" (Reason: ");
					message.S(base.t());
					message.u(')');
				}
				if (base.D("/Error/HeaderName"))
				{
					message.S(" (HeaderName: ");
					message.S(base.t());
					message.u(')');
				}
				if (base.D("/Error/QueryParameterName"))
				{
					message.S(" (QueryParameterName: ");
					message.S(base.t());
					message.u(')');
				}
			}
			catch (System.Exception)
			{
				return;
			}
			if (message.SP("AuthenticationFailed"))
			{
				throw new CryptoException(603, message.P());
			}
			throw new CryptoException(600, message.P());
		}
		
		/// <summary>
		/// Forwards to the event sink, and with no sink the event is dropped. The Notify methods
		/// below follow the same rule.
		/// </summary>
		public void OnBlobEntry(string name, string containerName, int blobType, string snapshotValue, long length, string contentType, string creationTime, string lastModified, string etag, bool isLocked, bool hasBody, int leaseState)
		{
			if (this.eventSink != null)
			{
				this.eventSink.OnBlobEntry(name, containerName, blobType, snapshotValue, length, contentType, creationTime, lastModified, etag, isLocked, hasBody, leaseState);
			}
		}

		public void NotifyBlockCount(string name, int index, int count)
		{
			if (this.eventSink != null)
			{
				this.eventSink.NotifyBlockCount(name, index, count);
			}
		}

		public void NotifyContainerEntry(string name, string lastModified, string etag, bool locked, int leaseState)
		{
			if (this.eventSink != null)
			{
				this.eventSink.NotifyContainerEntry(name, lastModified, etag, locked, leaseState);
			}
		}

		public override void NotifyWriteProgress(int index, int count, bool[] cancel)
		{
			if (this.eventSink != null)
			{
				this.eventSink.NotifyWriteProgress(index, count, cancel);
			}
		}

		public void NotifyMetadataEntry(string containerName, string blobName, string snapshotValue, string name, string value)
		{
			if (this.eventSink != null)
			{
				this.eventSink.NotifyMetadataEntry(containerName, blobName, snapshotValue, name, value);
			}
		}

		public void NotifyBlobPrefix(string blobPrefix)
		{
			if (this.eventSink != null)
			{
				this.eventSink.NotifyBlobPrefix(blobPrefix);
			}
		}
	}
}
