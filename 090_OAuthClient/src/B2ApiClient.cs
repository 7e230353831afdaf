/*
 * Acts as a client for the Backblaze B2 v2 API. ReadInt calls b2_authorize_account and
 * ParseAuthorizeResponse keeps the API URL, download URL, token and part sizes. Each later call
 * runs EnsureAuthorized, builds its endpoint with BuildApiUrl, posts parameters or a JSON body,
 * and reads the reply through JSON paths such as "/json/fileId". Some state lasts between calls:
 * the listing cursors let repeated list calls page forward, and the large-upload fields
 * (largeFileId, partNumber, upload URL and token) can be exported and restored through
 * ResumableUploadState. tokenKind records which token the current request carries, so
 * ThrowServerError can drop a stale token and choose an error code, and UploadPart can retry a
 * part once. Parsed buckets, files, parts and metadata entries are also passed to the owner when
 * it implements IB2ApiListener.
 */
using System;


namespace OAuthClient {
	internal class B2ApiClient : XmlElementBase, IB2ApiListener, ICallbackSink, IEventSink {
		#region Private Instance Fields
		private AccountInfo account = new AccountInfo();
		private DirEntryList reservedList = new DirEntryList();
		private DirEntryList buckets = new DirEntryList();
		private bool listWithMetadata;
		private int maxAppKeyResults;
		private int maxPartResults;
		private int maxResults;
		private bool sendMetadataOnCopy;
		/// <summary>
		/// A value of -1 turns off the size check in UploadFile; any other value sends larger
		/// payloads down the large-file path. ParseAuthorizeResponse sets it to twice the
		/// recommended part size.
		/// </summary>
		protected internal long SimpleUploadLimit;
		/// <summary>
		/// Number the next part is sent as. Zero means no large upload is in progress, and
		/// GetResumableUploadState then returns an empty string.
		/// </summary>
		private int partNumber;
		/// <summary>
		/// Stays null unless the owner passed to the constructor implements IB2ApiListener; every
		/// Notify method checks it first.
		/// </summary>
		private IB2ApiListener listener;
		private DirEntryList files = new DirEntryList();
		/// <summary>
		/// Which token the current request uses: -1 authorize, 0 account token (attached by
		/// SendRequest), 1 download token, 2 simple upload, 3 part upload. ResetRequestState sets
		/// it back to 0, and ThrowServerError reads it.
		/// </summary>
		private int tokenKind;
		/// <summary>
		/// Raised when a key or key id is replaced after one was already held, so the next
		/// authorize recomputes dbu and SimpleUploadLimit from the new account's recommended part
		/// size.
		/// </summary>
		private bool credentialsChanged;
		/// <summary>
		/// True only while UploadPart resends a part, which makes ResetRequestState clear just
		/// headers and extra parameters.
		/// </summary>
		private bool retryingPart;
		/// <summary>
		/// Kind of the previous ListFiles call, or -1. A cursor is reused only when the next call
		/// has the same kind.
		/// </summary>
		private int lastListKind;
		private DirEntryList metadata = new DirEntryList();
		private DirEntryList reservedEntries = new DirEntryList();
		private DirEntryList extraParams = new DirEntryList();

		private ByteBuffer apiUrl = new ByteBuffer();
		private ByteBuffer reservedText = new ByteBuffer();
		private ByteBuffer applicationKey = new ByteBuffer();
		private ByteBuffer applicationKeyId = new ByteBuffer();
		private ByteBuffer clientModifiedTime = new ByteBuffer();
		private ByteBuffer contentType = new ByteBuffer();
		private ByteBuffer delimiter = new ByteBuffer();
		private ByteBuffer downloadAuthToken = new ByteBuffer();
		private ByteBuffer downloadUrl = new ByteBuffer();
		private ByteQueue uploadData = new ByteQueue();
		private ByteBuffer startFileName = new ByteBuffer();
		private ByteBuffer ifRevision = new ByteBuffer();
		private ByteBuffer reservedValue = new ByteBuffer();
		private ByteBuffer namePrefix = new ByteBuffer();
		private ByteBuffer rawHeaders = new ByteBuffer();
		/// <summary>
		/// Cursor for file-version listings, stored as the next file name, optionally followed by
		/// "&lt;#[|]#&gt;" and the next file id.
		/// </summary>
		private ByteBuffer nextVersionMarker = new ByteBuffer();
		private ByteBuffer uploadAuthToken = new ByteBuffer();

		/// <summary>
		/// Id of the large file being uploaded. UploadLargeFile starts a new one only when this has
		/// a zero N().
		/// </summary>
		private ByteBuffer largeFileId = new ByteBuffer();
		private ByteBuffer uploadUrl = new ByteBuffer();

		/// <summary>
		/// Account token from authorization. EnsureAuthorized authorizes again when its N() is
		/// zero, and ThrowServerError clears it when the server rejects it as bad or expired.
		/// </summary>
		private ByteBuffer authToken = new ByteBuffer();
		#endregion		// Private Instance Fields

		#region Constructors
		/// <summary>
		/// The owner becomes the listener only if it implements IB2ApiListener; otherwise events
		/// are dropped.
		/// </summary>
		public B2ApiClient(object owner, object context) : base(owner, context) {
			if(owner is IB2ApiListener) {
				listener = (IB2ApiListener)owner;
			}
			ResetState();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Restores every setting to its default. -1 marks the limits, dbu and lastListKind as
		/// unset, and all buffers, lists and upload state are emptied. Reinitialize and the
		/// constructor both use it.
		/// </summary>
		void ResetState() {
			credentialsChanged = false;
			tokenKind = 0;
			dbu = -1;
			lastListKind = -1;
			listWithMetadata = false;
			maxAppKeyResults = -1;
			maxPartResults = -1;
			maxResults = -1;
			partNumber = 0;
			dcg = true;
			sendMetadataOnCopy = false;
			this.SimpleUploadLimit = -1;
			retryingPart = false;
			account.H();
			apiUrl.o();
			reservedText.o();
			reservedList.Clear();
			applicationKey.o();
			applicationKeyId.o();
			authToken.o();
			uploadAuthToken.o();
			this.largeFileId.o();
			uploadUrl.o();
			buckets.Clear();
			clientModifiedTime.o();
			contentType.o();
			delimiter.o();
			downloadAuthToken.o();
			downloadUrl.o();
			uploadData.i();
			startFileName.o();
			files.Clear();
			ifRevision.o();
			this.metadata.Clear();
			reservedValue.o();
			reservedEntries.Clear();
			this.namePrefix.o();
			extraParams.Clear();
			rawHeaders.o();
			nextVersionMarker.o();
		}
		#endregion		// Private Methods

		/// <summary>
		/// Returns the buckets field itself, which ParentPath clears and refills on each call.
		/// </summary>
		public DirEntryList SubTreeValue() {
			return buckets;
		}
		/// <summary>
		/// Returns the files field, which ListFiles refills or appends to.
		/// </summary>
		public DirEntryList ResetWriter() {
			return files;
		}

		#region Public Properties
		/// <summary>
		/// The flag is raised only when a key was already held and applicationKey.i(value) is
		/// false, so the first assignment never counts as a change.
		/// </summary>
		public void SetApplicationKey(string value) {
			if(applicationKey.N() > 0 && !applicationKey.i(value)) {
				credentialsChanged = true;
			}
			applicationKey.B(value);
		}
		public void SetApplicationKeyId(string value) {
			if(applicationKeyId.N() > 0 && !applicationKeyId.i(value)) {
				credentialsChanged = true;
			}
			applicationKeyId.B(value);
		}
		public void SetDelimiter(string value) {
			delimiter.B(value);
		}
		public string ResetReader() {
			return startFileName.P();
		}
		public void SetStartFileName(string value) {
			startFileName.B(value);
		}
		/// <summary>
		/// dbu holds the fragment size. It stays -1 until it is set here or taken from the
		/// recommended part size during authorization.
		/// </summary>
		public override int GetFragmentSize() {
			return dbu;
		}
		public override void SetFragmentSize(int value) {
			// The lower bound is 5242880, so for example 5000000 throws with code 202.
			if(value < 5242880 || value > int.MaxValue) {
				throw new CryptoException(202, "Valid values for FragmentSize are 5242880 to 2147483647, inclusive.");
			}
			dbu = value;
		}
		private int GetMaxAppKeyResults() {
			return maxAppKeyResults;
		}
		private void SetMaxAppKeyResults(int value) {
			// Because && binds before ||, this accepts -1 and 1 to 10000: 0 throws, -1 passes,
			// 10001 throws. The two setters below follow the same pattern.
			if(value != -1 && value < 1 || value > 10000) {
				throw new CryptoException(202, "Valid values for MaxAppKeyResults are -1 or 1-10000 (inclusive).");
			}
			maxAppKeyResults = value;
		}
		private int GetMaxPartResults() {
			return maxPartResults;
		}
		private void SetMaxPartResults(int value) {
			if(value != -1 && value < 1 || value > 1000) {
				throw new CryptoException(202, "Valid values for MaxPartResults are -1 or 1-1000 (inclusive).");
			}
			maxPartResults = value;
		}
		private int GetMaxResults() {
			return maxResults;
		}
		private void SetMaxResults(int value) {
			if(value != -1 && value < 1 || value > 10000) {
				throw new CryptoException(202, "Valid values for MaxResults are -1 or 1-10000 (inclusive).");
			}
			maxResults = value;
		}
		public string GetChildren() {
			return this.namePrefix.P();
		}
		public void SetNamePrefix(string value) {
			this.namePrefix.B(value);
		}
		/// <summary>
		/// The state has the form "id&lt;#[|]#&gt;part", with
		/// "&lt;#[|]#&gt;uploadUrl&lt;#[|]#&gt;token" appended when both upload fields are set. For
		/// example, id abc at part 3 gives "abc&lt;#[|]#&gt;3".
		/// </summary>
		public string GetResumableUploadState() {
			if(partNumber <= 0 || this.largeFileId.N() == 0) {
				return "";
			}
			base.h.SL(this.largeFileId);
			base.h.S("<#[|]#>");
			base.h.Y(partNumber);
			if(uploadUrl.N() > 0 && uploadAuthToken.N() > 0) {
				base.h.S("<#[|]#>");
				base.h.S(uploadUrl.P());
				base.h.S("<#[|]#>");
				base.h.S(uploadAuthToken.P());
			}
			return base.h.P();
		}
		/// <summary>
		/// Reverses GetResumableUploadState. Only 2 or 4 segments are accepted, with a positive
		/// part number; the URL and token are restored only in the 4-segment form.
		/// </summary>
		public void SetResumableUploadState(string value) {
			PathSegments parts = new PathSegments();
			B(value, "<#[|]#>", parts);
			if(parts.c() != 2 && parts.c() != 4) {
				throw new CryptoException(202, "Invalid ResumableUploadState value.");
			}
			this.largeFileId.B(parts.Y(0));
			partNumber = parts.u(1);
			if(partNumber <= 0) {
				throw new CryptoException(202, "Invalid ResumableUploadState value.");
			}
			if(parts.c() == 4) {
				uploadUrl.B(parts.Y(2));
				uploadAuthToken.B(parts.Y(3));
			}
		}
		public long IsNull() {
			return this.SimpleUploadLimit;
		}
		/// <summary>
		/// -1 turns the size check off, and values below -1 throw. Zero sends every non-empty
		/// upload through the large-file path.
		/// </summary>
		public void SetSimpleUploadLimit(long value) {
			if(value < -1) {
				throw new CryptoException(202, "Invalid SimpleUploadLimit value.");
			}
			this.SimpleUploadLimit = value;
		}
		public string CurrentName() {
			return nextVersionMarker.P();
		}
		#endregion

		public override void Reinitialize() {
			base.Reinitialize();
			ResetState();
		}

		/// <summary>
		/// Named configuration settings. When setting.P() is true, the current value is returned as
		/// text; otherwise the setting's value is stored and an empty string is returned. Unknown
		/// names go to the base class.
		/// </summary>
		protected internal override string AccessProperty(SettingReader setting) {
			if(setting.a("APIURL") || setting.a("URL")) {
				if(setting.P()) {
					return apiUrl.P();
				}
				apiUrl.B(setting.x());
			} else {
				// APIVersion can only be read and always reads "v2". A write to it falls through
				// the chain below to the base class.
				if(setting.a("APIVersion") && setting.P()) {
					return "v2";
				}
				if(setting.a("ClientModifiedTime")) {
					if(setting.P()) {
						return clientModifiedTime.P();
					}
					clientModifiedTime.B(setting.x());
				} else if(setting.a("DownloadAuthToken")) {
					if(setting.P()) {
						return downloadAuthToken.P();
					}
					downloadAuthToken.B(setting.x());
				} else if(setting.a("DownloadURL")) {
					if(setting.P()) {
						return downloadUrl.P();
					}
					downloadUrl.B(setting.x());
				} else if(setting.a("FragmentSize")) {
					if(setting.P()) {
						return GetFragmentSize().ToString();
					}
					// The write goes through SetFragmentSize, so the 5242880 lower bound is
					// enforced here as well.
					this.SetFragmentSize(setting.E());
				} else if(setting.a("IfRevision")) {
					if(setting.P()) {
						return ifRevision.P();
					}
					ifRevision.B(setting.x());
				} else if(setting.a("ListWithMetadata")) {
					if(setting.P()) {
						return listWithMetadata ? "True" : "False";
					}
					listWithMetadata = setting.l();
				} else if(setting.a("MaxAppKeyResults")) {
					if(setting.P()) {
						return GetMaxAppKeyResults().ToString();
					}
					SetMaxAppKeyResults(setting.E());
				} else if(setting.a("MaxPartResults")) {
					if(setting.P()) {
						return GetMaxPartResults().ToString();
					}
					SetMaxPartResults(setting.E());
				} else if(setting.a("MaxResults")) {
					if(setting.P()) {
						return GetMaxResults().ToString();
					}
					SetMaxResults(setting.E());
				} else if(setting.a("ResumableUploadState")) {
					if(setting.P()) {
						return GetResumableUploadState();
					}
					SetResumableUploadState(setting.x());
				} else if(setting.a("SendMetadataOnCopy")) {
					if(setting.P()) {
						return sendMetadataOnCopy ? "True" : "False";
					}
					sendMetadataOnCopy = setting.l();
				} else if(setting.a("SimpleUploadLimit")) {
					if(setting.P()) {
						return IsNull().ToString();
					}
					SetSimpleUploadLimit(setting.g());
				} else {
					return base.AccessProperty(setting);
				}
			}
			return "";
		}

		#region APIMethods
		/// <summary>
		/// Sends only the fileId to b2_cancel_large_file. The local largeFileId and partNumber are
		/// left as they are.
		/// </summary>
		public void CancelLargeFile(string fileId) {
			this.EnsureAuthorized();
			j(fileId, "MultipartFileId must be specified when calling this method.", true);
			ByteBuffer url = new ByteBuffer();
			this.BuildApiUrl("b2_cancel_large_file", url);
			base.o("fileId", fileId);
			M(url.P(), 1, "");
		}

		/// <summary>
		/// Authorizes with the application key id and key, both of which must be set. The response
		/// replaces the API URL, download URL and account token.
		/// </summary>
		public void ReadInt() {
			this.kL(applicationKeyId.P(), "The ApplicationKeyId property must be set before calling this method.");
			this.kL(applicationKey.P(), "The ApplicationKey property must be set before calling this method.");
			lo(0);
			base.Kz(applicationKeyId.P());
			base.RQ(applicationKey.P());
			// With -1, SendRequest does not attach the account token, and an auth failure in
			// ThrowServerError keeps code 700 without clearing anything.
			tokenKind = -1;
			M("https://api.backblazeb2.com/b2api/v2/b2_authorize_account", 1, "");
			ParseAuthorizeResponse();
		}

		/// <summary>
		/// Collects every uploaded part's SHA-1 and posts them in part order to
		/// b2_finish_large_file.
		/// </summary>
		public void FinishLargeFile(string fileId) {
			this.EnsureAuthorized();
			j(fileId, "MultipartFileId must be specified when calling this method.", true);

			try {
				// base.R stays true across the several requests, so SendRequest skips yP after
				// each one; the finally block clears it.
				base.R = true;
				yP();
				DirEntryList parts = new DirEntryList();
				base.h.o();
				// Pages through b2_list_parts 1000 at a time. ListParts stores the next part
				// number in base.h, and the loop stops when the server returns none.
				do {
					ListParts(fileId, 1000, false, parts, base.h);
				} while(base.h.N() > 0);
				ByteBuffer url = new ByteBuffer();
				this.BuildApiUrl("b2_finish_large_file", url);
				base.ResetWriter();
				Writer.Sg();
				WriteStringValue("fileId", fileId);
				Writer.EU("partSha1Array");
				Writer.ST();
				PartInfo part = null;
				// Parts appear in the order ListParts added them, each written as part.H().
				for(int i = 0; i < parts.Count; i++) {
					part = (PartInfo)parts[i];
					Writer.V(part.H(), 2);
				}
				Writer.Sc();
				Writer.SM();
				M(url.P(), 2, Writer.g());
			} finally {
				base.R = false;
				ResetRequestState();
			}
		}

		/// <summary>
		/// Copies a file server-side and returns the new file id. The range comes from base.Q.
		/// </summary>
		public string CopyFile(string sourceFileId, string destinationBucketId, string destinationFileName) {
			this.EnsureAuthorized();
			j(sourceFileId, "SrcFileId must be specified when calling this method.", true);
			j(destinationFileName, "DestFileName must be specified when calling this method.", true);
			ByteBuffer url = new ByteBuffer();
			this.BuildApiUrl("b2_copy_file", url);
			base.ResetWriter();
			Writer.Sg();
			WriteStringValue("sourceFileId", sourceFileId);
			this.WriteValue("destinationBucketId", destinationBucketId, 2);
			WriteStringValue("fileName", destinationFileName);
			this.WriteValue("range", base.Q.P(), 2);
			// REPLACE is sent only when SendMetadataOnCopy is on and a content type, modified time
			// or metadata entry exists; otherwise the source's metadata is kept with COPY.
			if(sendMetadataOnCopy && (contentType.N() > 0 || clientModifiedTime.N() > 0 || this.metadata.Count > 0)) {
				WriteStringValue("metadataDirective", "REPLACE");
				WriteStringValue("contentType", contentType.N() > 0 ? contentType.P() : "b2/x-auto");
				WriteFileInfo("fileInfo", false);
			} else {
				WriteStringValue("metadataDirective", "COPY");
			}
			Writer.SM();
			M(url.P(), 2, Writer.g());
			SetPath("/json/fileId");
			return base.TextValue();
		}

		/// <summary>
		/// An empty bucketType, judged by q(bucketType) being zero, becomes "allPrivate". Returns
		/// the bucketId from the response.
		/// </summary>
		public string CreateBucket(string bucketName, string bucketType) {
			this.EnsureAuthorized();
			j(bucketName, "BucketName must be specified when calling this method.", true);
			if(((ConfigBase)this).q(bucketType) == 0) {
				bucketType = "allPrivate";
			}
			ByteBuffer url = new ByteBuffer();
			this.BuildApiUrl("b2_create_bucket", url);
			base.ResetWriter();
			Writer.Sg();
			WriteStringValue("accountId", account.g());
			WriteStringValue("bucketName", bucketName);
			WriteStringValue("bucketType", bucketType);
			WriteFileInfo("bucketInfo", false);
			Writer.SM();
			M(url.P(), 2, Writer.g());
			SetPath("/json/bucketId");
			return base.TextValue();
		}

		/// <summary>
		/// Requires the account id, so this works only after authorization has filled account.
		/// </summary>
		public void DeleteBucket(string bucketId) {
			this.EnsureAuthorized();
			j(bucketId, "BucketId must be specified when calling this method.", true);
			ByteBuffer url = new ByteBuffer();
			this.BuildApiUrl("b2_delete_bucket", url);
			base.o("accountId", account.g());
			base.o("bucketId", bucketId);
			M(url.P(), 1, "");
		}

		/// <summary>
		/// Deletes every version of one exact file name. The versions are listed first, then one
		/// b2_delete_file_version request is sent per id.
		/// </summary>
		public void DeleteFileVersions(string bucketId, string fileName) {
			this.EnsureAuthorized();
			j(bucketId, "BucketId must be specified when calling this method.", true);
			j(fileName, "FileName must be specified when calling this method.", true);

			try {
				base.R = true;
				yP();
				PathSegments fileIds = new PathSegments();
				ByteBuffer url = new ByteBuffer();
				CollectFileVersionIds(bucketId, fileName, fileIds);
				this.BuildApiUrl("b2_delete_file_version", url);
				// Ids are deleted in the reverse of the order CollectFileVersionIds gathered them.
				for(int i = fileIds.c() - 1; i >= 0; i--) {
					base.o("fileName", fileName);
					base.o("fileId", fileIds.Y(i));
					M(url.P(), 1, "");
				}
			} finally {
				base.R = false;
				ResetRequestState();
			}
		}

		/// <summary>
		/// The delete call needs both the name and the id, so the name is first read through
		/// b2_get_file_info.
		/// </summary>
		public void DeleteFileVersion(string fileId) {
			this.EnsureAuthorized();
			j(fileId, "FileId must be specified when calling this method.", true);

			try {
				base.R = true;
				yP();
				B2FileInfo fileInfo = new B2FileInfo();
				ByteBuffer url = new ByteBuffer();
				this.GetFileInfo(fileId, fileInfo);
				this.BuildApiUrl("b2_delete_file_version", url);
				base.o("fileName", fileInfo.x());
				base.o("fileId", fileId);
				M(url.P(), 1, "");
			} finally {
				base.R = false;
				ResetRequestState();
			}
		}

		/// <summary>
		/// Chooses credentials before downloading. Without an account token: a download token
		/// without a download URL throws, a download URL without a token needs a key or key id and
		/// authorizes, and neither set also authorizes. With an account token, a download URL must
		/// already be present.
		/// </summary>
		public void DownloadFileByName(string bucketName, string fileName) {
			if(authToken.N() == 0) {
				if(downloadAuthToken.N() > 0 && downloadUrl.N() == 0) {
					throw new CryptoException(202, "The DownloadURL config must be set if the DownloadAuthToken config is set.");
				} else if(downloadAuthToken.N() == 0 && downloadUrl.N() > 0) {
					if(applicationKeyId.N() == 0 && applicationKey.N() == 0) {
						throw new CryptoException(202, "The DownloadAuthToken config must be set if the DownloadURL config is set.");
					}
					ReadInt();
				}
				if(downloadAuthToken.N() == 0 && downloadUrl.N() == 0) {
					ReadInt();
				}
			} else if(downloadUrl.N() == 0) {
				throw new CryptoException(202, "The DownloadURL config cannot be empty; call Authorize() or set it manually.");
			}
			j(bucketName, "BucketName must be specified when calling this method.", true);
			j(fileName, "FileName must be specified when calling this method.", true);
			ByteBuffer url = new ByteBuffer();
			url.B(downloadUrl.P());
			url.S("/file/");
			url.SO(bucketName);
			url.u('/');
			url.SO(fileName);
			// tokenKind 1 lets ThrowServerError report a rejected download token as 701 without
			// clearing the account token.
			if(downloadAuthToken.N() > 0) {
				tokenKind = 1;
			}
			DownloadTo(url.P(), downloadAuthToken.N() > 0 ? downloadAuthToken.P() : authToken.P());
		}
		/// <summary>
		/// Lists buckets. When the key is limited to one bucket, account.S() supplies its id as a
		/// filter.
		/// </summary>
		public void ParentPath() {
			this.EnsureAuthorized();
			ByteBuffer url = new ByteBuffer();
			this.BuildApiUrl("b2_list_buckets", url);
			base.o("accountId", account.g());
			x("bucketId", account.S());
			M(url.P(), 1, "");
			// The list is cleared only after M returns, so a request that throws leaves the
			// earlier results in place.
			buckets.Clear();
			ParseBuckets(listWithMetadata, false);
		}
		/// <summary>
		/// ListFiles kind 0 lists file names; repeated calls continue from startFileName.
		/// </summary>
		public void ListFileNames(string bucketId) {
			this.EnsureAuthorized();
			j(bucketId, "BucketId must be specified when calling this method.", true);
			this.ListFiles(0, bucketId);
		}
		/// <summary>
		/// ListFiles kind 2 lists file versions and pages with nextVersionMarker.
		/// </summary>
		public void ListFileVersions(string bucketId) {
			this.EnsureAuthorized();
			j(bucketId, "BucketId must be specified when calling this method.", true);
			this.ListFiles(2, bucketId);
		}

		/// <summary>
		/// Returns the new large file's id. The content type defaults to "b2/x-auto" and is
		/// followed by fileInfo metadata.
		/// </summary>
		public string StartLargeFile(string bucketId, string fileName) {
			this.EnsureAuthorized();
			j(bucketId, "BucketId must be specified when calling this method.", true);
			j(fileName, "FileName must be specified when calling this method.", true);
			ByteBuffer url = new ByteBuffer();
			this.BuildApiUrl("b2_start_large_file", url);
			base.ResetWriter();
			Writer.Sg();
			WriteStringValue("bucketId", bucketId);
			WriteStringValue("fileName", fileName);
			WriteStringValue("contentType", contentType.N() > 0 ? contentType.P() : "b2/x-auto");
			WriteFileInfo("fileInfo", false);
			Writer.SM();
			M(url.P(), 2, Writer.g());
			SetPath("/json/fileId");
			return base.TextValue();
		}

		/// <summary>
		/// Uploads in one request, unless SimpleUploadLimit is set and the measured size is larger;
		/// in that case the multi-part UploadLargeFile path is used. Returns the new fileId.
		/// </summary>
		public string UploadFile(string bucketId, string fileName) {
			this.EnsureAuthorized();
			j(bucketId, "BucketId must be specified when calling this method.", true);
			j(fileName, "FileName must be specified when calling this method.", true);

			// For example, with a limit of 200000000 and a payload of 300000000 bytes, the upload
			// goes to UploadLargeFile.
			if(this.SimpleUploadLimit != -1) {
				yi();
				long size = YC(uploadData);
				if(size > this.SimpleUploadLimit) {
					return UploadLargeFile(bucketId, fileName, size);
				}
			}

			try {
				base.R = true;
				yP();

				ByteBuffer url = new ByteBuffer();
				ByteBuffer token = new ByteBuffer();
				ByteBuffer encoded = new ByteBuffer();
				GetUploadUrl(bucketId, false, url, token);

				// The file name and each metadata value are passed through SO before being placed
				// in headers. Metadata names become "X-Bz-Info-" plus the entry name.
				encoded.SO(fileName);
				V("X-Bz-File-Name", encoded.P());
				base.TJ(contentType.N() > 0 ? contentType.P() : "b2/x-auto");
				N("X-Bz-Info-src_last_modified_millis", clientModifiedTime.P());
				FileMetadataEntry entry = null;
				for(int i = 0; i < this.metadata.Count; i++) {
					entry = (FileMetadataEntry)this.metadata[i];
					base.h.B("X-Bz-Info-");
					base.h.S(entry.r());
					encoded.o();
					encoded.SO(entry.j());
					V(base.h.P(), encoded.P());
				}
				// tokenKind 2 makes a rejected upload token come back as code 702.
				tokenKind = 2;
				SendUpload(url.P(), token.P(), true);
			} finally {
				base.R = false;
				ResetRequestState();
			}
			SetPath("/json/fileId");
			return base.TextValue();
		}

		/// <summary>
		/// Writes a JSON object named name holding src_last_modified_millis and the metadata
		/// entries. The object is skipped entirely when always is false and there is nothing to
		/// write. The modified time is included only when E("fileInfo", name) returns zero.
		/// </summary>
		private void WriteFileInfo(string name, bool always) {
			bool writeModifiedTime = ((ConfigBase)this).E("fileInfo", name) == 0 && clientModifiedTime.N() > 0;
			if(!always && this.metadata.Count == 0 && !writeModifiedTime) {
				return;
			}
			Writer.EU(name);
			Writer.Sg();
			if(writeModifiedTime) {
				WriteStringValue("src_last_modified_millis", clientModifiedTime.P());
			}
			FileMetadataEntry entry = null;
			for(int i = 0; i < this.metadata.Count; i++) {
				entry = (FileMetadataEntry)this.metadata[i];
				WriteStringValue(entry.r(), entry.j());
			}
			Writer.SM();
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Authorizes lazily, only when no account token is held; every API method calls this
		/// first.
		/// </summary>
		void EnsureAuthorized() {
			if(authToken.N() == 0) {
				ReadInt();
			}
		}

		/// <summary>
		/// For example, an apiUrl A with operation b2_list_buckets gives
		/// A/b2api/v2/b2_list_buckets.
		/// </summary>
		void BuildApiUrl(string operation, ByteBuffer url) {
			url.B(apiUrl.P());
			url.S("/b2api/");
			url.S("v2");
			url.u('/');
			url.S(operation);
		}

		/// <summary>
		/// Passes the Range header from YK to E with the given token, runs ya even when E throws,
		/// and afterwards calls S with uploadData.
		/// </summary>
		void DownloadTo(string url, string token) {
			YK(base.h);
			N("Range", base.h.P());
			try {
				Ys(true);
				YX(true);
				base.LC(token);
				E(url, 1, "", false);
			} finally {
				ya();
			}
			S(uploadData, true);
		}

		/// <summary>
		/// Probes a file's download URL with method 3. Any CryptoException counts as absent and
		/// returns false.
		/// </summary>
		protected internal bool TryProbeFile(string bucketName, string fileName) {
			ByteBuffer url = new ByteBuffer();
			url.B(downloadUrl.P());
			url.S("/file/");
			url.SO(bucketName);
			url.u('/');
			url.SO(fileName);
			try {
				M(url.P(), 3, "");
				return true;
			} catch(CryptoException) {
			}
			return false;
		}
		/// <summary>
		/// Computes the SHA-1 through d, using either the named file or the given queue together
		/// with uploadData.
		/// </summary>
		private void ComputeSha1(string fileName, ByteQueue data, ByteBuffer result) {
			d("sha1", fileName, data, uploadData, false, false, result);
		}
		/// <summary>
		/// Fills fileInfo from the "/json" root of the b2_get_file_info reply.
		/// </summary>
		private void GetFileInfo(string fileId, B2FileInfo fileInfo) {
			ByteBuffer url = new ByteBuffer();
			this.BuildApiUrl("b2_get_file_info", url);
			base.o("fileId", fileId);
			M(url.P(), 1, "");
			this.ParseFileInfo("/json", fileInfo);
		}

		/// <summary>
		/// Shared by the listing calls: kind 0 lists names, 1 lists unfinished large files, 2 lists
		/// versions. It builds parameters for the endpoint, sends, parses the files and updates the
		/// kind's cursor.
		/// </summary>
		private void ListFiles(int kind, string bucketId) {
			ByteBuffer url = new ByteBuffer();
			// && binds before ||, so a call resumes when the kind matches and either a version
			// marker exists (kind 2) or startFileName is set.
			bool resume = lastListKind == kind && (kind == 2 && nextVersionMarker.N() > 0 || startFileName.N() > 0);
			// A key restricted to a name prefix forces that prefix, unless the caller already set
			// NamePrefix.
			if(((ConfigBase)this).q(account.i()) > 0 && this.namePrefix.N() == 0) {
				this.namePrefix.B(account.i());
			}
			base.o("bucketId", bucketId);
			// The unfinished-large-files endpoint calls this parameter namePrefix, while the other
			// two call it prefix.
			x(kind == 1 ? "namePrefix" : "prefix", this.namePrefix.P());
			switch(kind) {
				case 0:
					this.BuildApiUrl("b2_list_file_names", url);
					x("delimiter", delimiter.P());
					P(!(maxResults == -1), "maxFileCount", maxResults);
					if(resume) {
						base.o("startFileName", startFileName.P());
					}
					break;

				case 1:
					this.BuildApiUrl("b2_list_unfinished_large_files", url);
					if(resume) {
						base.o("startFileId", startFileName.P());
					}
					break;

				case 2:
					this.BuildApiUrl("b2_list_file_versions", url);
					x("delimiter", delimiter.P());
					P(!(maxResults == -1), "maxFileCount", maxResults);
					if(resume) {
						PathSegments marker = new PathSegments();
						// The marker splits into the file name and, when present, the file id. For
						// example "a.txt<#[|]#>4_z" gives startFileName a.txt and startFileId 4_z.
						B(nextVersionMarker.P(), "<#[|]#>", marker);
						base.o("startFileName", marker.Y(0));
						H(marker.c() == 2, "startFileId", marker.Y(1));
					}
					break;
			}
			M(url.P(), 1, "");
			// Results are appended to earlier pages only when dbq is set and the call resumes the
			// same kind; otherwise the list starts fresh.
			if(!dbq || lastListKind != kind || !resume) {
				files.Clear();
			}
			ParseFiles();
			switch(kind) {
				case 0:
					// A missing next-name value clears the cursor, so the next call starts from
					// the beginning.
					if(!TryReadPath("/json/nextFileName", true, startFileName)) {
						startFileName.o();
					}
					break;

				case 1:
					if(!TryReadPath("/json/nextFileId", true, startFileName)) {
						startFileName.o();
					}
					break;

				case 2:
					// The version marker is the name alone, or the name plus "<#[|]#>" and the id
					// when a non-null nextFileId is returned.
					if(TryReadPath("/json/nextFileName", true, nextVersionMarker)) {
						if(KeyExists("/json/nextFileId") && !base.IsNull()) {
							nextVersionMarker.S("<#[|]#>");
							nextVersionMarker.S(base.TextValue());
						}
					} else {
						nextVersionMarker.o();
					}
					break;
			}
			lastListKind = kind;
		}

		/// <summary>
		/// Pages b2_list_file_versions by prefix, up to 10000 per page, and keeps only the ids
		/// whose fileName makes E return zero against the requested name. The prefix search also
		/// returns longer names that start with the same text.
		/// </summary>
		private void CollectFileVersionIds(string bucketId, string fileName, PathSegments fileIds) {
			ByteBuffer url = new ByteBuffer();
			ByteBuffer nextName = new ByteBuffer();
			ByteBuffer nextId = new ByteBuffer();
			this.BuildApiUrl("b2_list_file_versions", url);
			do {
				base.o("bucketId", bucketId);
				((ProviderHelper)this).P("maxFileCount", 10000);
				base.o("prefix", fileName);
				x("startFileName", nextName.P());
				x("startFileId", nextId.P());
				M(url.P(), 1, "");
				SetPath("/json/files");
				for(int count = base.ChildCount(), i = 1; i <= count; i++) {
					AppendIndexed("/json/files", i, "/fileName");
					if(((ConfigBase)this).E(fileName, base.TextValue()) == 0) {
						AppendIndexed("/json/files", i, "/fileId");
						fileIds.B(base.TextValue());
					}
				}
				if(!TryReadPath("/json/nextFileName", true, nextName)) {
					nextName.o();
				}
				if(!TryReadPath("/json/nextFileId", true, nextId)) {
					nextId.o();
				}
			} while(nextName.N() > 0 || nextId.N() > 0);
		}

		/// <summary>
		/// Fetches one page of parts. It starts at nextPart when that has a value, and afterwards
		/// holds the following part number in nextPart or clears it on the last page.
		/// </summary>
		private void ListParts(string fileId, int maxCount, bool notify, DirEntryList parts, ByteBuffer nextPart) {
			ByteBuffer url = new ByteBuffer();
			this.BuildApiUrl("b2_list_parts", url);

			base.o("fileId", fileId);
			P((nextPart.N() > 0), "startPartNumber", nextPart.x());
			P(!(maxCount == -1), "maxPartCount", maxCount);

			M(url.P(), 1, "");
			// The list is cleared on a first page, when nextPart has a zero N(), so later pages
			// add to it.
			if(notify && !dbq || nextPart.N() == 0) {
				parts.Clear();
			}
			this.ParseParts(notify, parts);
			if(!TryReadPath("/json/nextPartNumber", true, nextPart)) {
				nextPart.o();
			}
		}

		/// <summary>
		/// apiUrl and downloadUrl are required and cause error 600 when missing. The other fields
		/// are taken when present and non-null.
		/// </summary>
		private void ParseAuthorizeResponse() {
			if(!base.TryRead("/json/apiUrl", apiUrl) || !base.TryRead("/json/downloadUrl", downloadUrl)) {

				throw new CryptoException(600, "The server's response did not include the required information.");
			}
			if(KeyExists("/json/accountId")) {
				account.V(base.TextValue());
			}
			if(KeyExists("/json/allowed/bucketId") && !base.IsNull()) {
				account.j(base.TextValue());
			}
			if(KeyExists("/json/allowed/bucketName") && !base.IsNull()) {
				account.k(base.TextValue());
			}
			if(KeyExists("/json/allowed/namePrefix") && !base.IsNull()) {
				account.g(base.TextValue());
			}
			if(KeyExists("/json/authorizationToken")) {
				account.M(base.TextValue());
				authToken.B(base.TextValue());
			}
			if(KeyExists("/json/allowed/capabilities")) {
				PathSegments capabilities = new PathSegments();
				ReadArrayInto(capabilities);
				x(capabilities, ",", base.h);
				account.B(base.h.P());
			}
			if(KeyExists("/json/absoluteMinimumPartSize")) {
				account.t(ReadLong());
			}
			if(KeyExists("/json/recommendedPartSize")) {
				long partSize = ReadLong();
				account.H(partSize);
				// For example, a recommendedPartSize of 100000000 sets dbu to 100000000 and
				// SimpleUploadLimit to 200000000. This happens only on the first authorization or
				// after the credentials changed, so values set by the user survive
				// re-authorization.
				if(dbu == -1 || credentialsChanged) {
					dbu = partSize > 2147483647 ? 2147483647 : (int)partSize;
					this.SimpleUploadLimit = 2 * partSize;
					credentialsChanged = false;
				}
			}
		}
		/// <summary>
		/// Walks the "/json/buckets" array with 1-based indexes, adds a BucketInfo for each entry
		/// and notifies the listener. When withMetadata is set, bucketInfo is also parsed, and it
		/// is stored in this.metadata only when collectMetadata is set.
		/// </summary>
		private void ParseBuckets(bool withMetadata, bool collectMetadata) {
			SetPath("/json/buckets");
			ByteBuffer path = new ByteBuffer();
			for(int count = base.ChildCount(), i = 1; i <= count; i++) {
				AppendIndex("/json/buckets", i);
				path.B(this.PathValue());
				BucketInfo bucket = new BucketInfo();
				if(KeyPathExists(path.P(), "/bucketId")) {
					bucket.t(base.TextValue());
				}
				if(KeyPathExists(path.P(), "/bucketType")) {
					bucket.M(base.TextValue());
				}
				if(KeyPathExists(path.P(), "/bucketName")) {
					bucket.r(base.TextValue());
				}
				if(KeyPathExists(path.P(), "/revision")) {
					bucket.S(ReadLong());
				}
				buckets.Add(bucket);
				NotifyBucketEvent(bucket.g(), bucket.N(), bucket.j(), bucket.t());
				if(withMetadata && KeyPathExists(path.P(), "/bucketInfo") && base.ChildCount() > 0) {
					path.B(this.PathValue());
					ParseMetadata(path.P(), bucket.g(), "", collectMetadata ? this.metadata : null);
				}
			}
		}

		/// <summary>
		/// Adds a B2FileInfo for each "/json/files" entry and notifies the listener. Each entry's
		/// fileInfo metadata is reported only when ListWithMetadata is on.
		/// </summary>
		private void ParseFiles() {
			SetPath("/json/files");
			ByteBuffer path = new ByteBuffer();
			for(int count = base.ChildCount(), i = 1; i <= count; i++) {
				AppendIndex("/json/files", i);
				path.B(this.PathValue());
				B2FileInfo file = new B2FileInfo();
				this.ParseFileInfo(path.P(), file);
				files.Add(file);
				NotifyFileInfo(file.P(), file.x(), file.r(), file.c(), file.H(), file.o(), file.i(), file.V(), file.a());
				if(listWithMetadata && KeyPathExists(path.P(), "/fileInfo") && base.ChildCount() > 0) {
					path.B(this.PathValue());
					ParseMetadata(path.P(), file.r(), file.P(), null);
				}
			}
		}
		/// <summary>
		/// Null values are skipped for optional fields. The SHA-1 is stored only when c("none",
		/// value) is non-zero.
		/// </summary>
		private void ParseFileInfo(string path, B2FileInfo file) {
			if(KeyPathExists(path, "/bucketId")) {
				file.t(base.TextValue());
			}
			if(KeyPathExists(path, "/contentType") && !base.IsNull()) {
				file.D(base.TextValue());
			}
			if(KeyPathExists(path, "/uploadTimestamp")) {
				file.x(ReadLong());
			}
			if(KeyPathExists(path, "/fileId") && !base.IsNull()) {
				file.c(base.TextValue());
			}
			if(KeyPathExists(path, "/action")) {
				file.r(base.TextValue());
			}
			if(KeyPathExists(path, "/contentMd5") && !base.IsNull()) {
				file.l(base.TextValue());
			}
			if(KeyPathExists(path, "/fileInfo/src_last_modified_millis") && !base.IsNull()) {
				file.i(ReadLong());
			}
			if(KeyPathExists(path, "/fileName")) {
				file.N(base.TextValue());
			}
			if(KeyPathExists(path, "/contentSha1") && !base.IsNull() && ((ConfigBase)this).c("none", base.TextValue()) != 0) {
				file.W(base.TextValue());
			}
			if(KeyPathExists(path, "/contentLength")) {
				file.u(ReadLong());
			}
		}

		/// <summary>
		/// Each child's name and value are added to entries when that list is given, and reported
		/// to the listener only when q(ownerId) is above zero.
		/// </summary>
		private void ParseMetadata(string path, string ownerId, string fileId, DirEntryList entries) {
			bool notify = ((ConfigBase)this).q(ownerId) > 0;
			SetPath(path);
			for(int count = base.ChildCount(), i = 1; i <= count; i++) {
				AppendIndex(path, i);
				if(entries != null) {
					FileMetadataEntry entry = new FileMetadataEntry();
					entry.r(base.CurrentName());
					entry.t(base.TextValue());
					entries.Add(entry);
				}
				if(notify) {
					NotifyMetadataEntry(ownerId, fileId, base.CurrentName(), base.TextValue());
				}
			}
		}

		/// <summary>
		/// Walks "/json/parts" with 1-based indexes, adds a PartInfo for each entry and notifies
		/// the listener only when notify is set.
		/// </summary>
		private void ParseParts(bool notify, DirEntryList parts) {
			SetPath("/json/parts");
			ByteBuffer path = new ByteBuffer();
			for(int count = base.ChildCount(), i = 1; i <= count; i++) {
				AppendIndex("/json/parts", i);
				path.B(this.PathValue());
				PartInfo part = new PartInfo();
				if(KeyPathExists(path.P(), "/uploadTimestamp")) {
					part.l(ReadLong());
				}
				if(KeyPathExists(path.P(), "/contentMd5") && !base.IsNull()) {
					part.S(base.TextValue());
				}
				if(KeyPathExists(path.P(), "/partNumber")) {
					part.r(base.ReadInt());
				}
				if(KeyPathExists(path.P(), "/contentSha1")) {
					part.D(base.TextValue());
				}
				if(KeyPathExists(path.P(), "/contentLength")) {
					part.l(ReadLong());
				}
				parts.Add(part);
				if(notify) {
					NotifyPartEvent(part.W(), part.M(), part.E(), part.P(), part.H());
				}
			}
		}

		/// <summary>
		/// forPart chooses between the part-upload endpoint keyed by fileId and the simple-upload
		/// endpoint keyed by bucketId. url is overwritten with the returned upload URL.
		/// </summary>
		private void GetUploadUrl(string id, bool forPart, ByteBuffer url, ByteBuffer token) {
			this.BuildApiUrl(forPart ? "b2_get_upload_part_url" : "b2_get_upload_url", url);
			base.o(forPart ? "fileId" : "bucketId", id);

			M(url.P(), 1, "");
			SetPath("/json/uploadUrl");
			url.B(base.TextValue());
			SetPath("/json/authorizationToken");
			token.B(base.TextValue());
		}
		#endregion		// Helper Methods

		#region Upload

		/// <summary>
		/// Starts a large file or continues a restored one. Parts are sent through g while dbx is
		/// below size, then the file is finished. After a successful finish, the resumable state is
		/// cleared and the file id is returned.
		/// </summary>
		private string UploadLargeFile(string bucketId, string fileName, long size) {
			ByteBuffer tempFile = new ByteBuffer();
			bool tempCreated = false;
			try {
				base.R = true;
				yP();
				// A largeFileId restored through ResumableUploadState is reused, so a resumed
				// upload keeps its part numbering.
				if(!(this.largeFileId.N() > 0)) {
					this.largeFileId.B(StartLargeFile(bucketId, fileName));
					partNumber = 1;
				}
				if(dbx < size) {
					// When yH() holds, the data is first written to a temporary file and size is
					// remeasured from it. The finally block deletes that file.
					if(size > 0 || dcb != null) {
						if(yH()) {
							YJ(tempFile);
							c(tempFile.P(), true, uploadData, dcb);
							tempCreated = true;
							size = YB(tempFile.P());
						}
					}
					if(uploadUrl.N() == 0 || uploadAuthToken.N() == 0) {
						GetUploadUrl(this.largeFileId.P(), true, uploadUrl, uploadAuthToken);
					}
					g(size, uploadData, tempFile.P());
				}
				FinishLargeFile(this.largeFileId.P());
				// The id is copied into base.h before largeFileId is cleared, because it is still
				// needed as the return value.
				base.h.B(this.largeFileId.P());
				dbx = 0;
				partNumber = 0;
				uploadUrl.o();
				uploadAuthToken.o();
				this.largeFileId.o();
				return base.h.P();
			} finally {
				base.R = false;
				if(tempCreated) {
					YE(tempFile.P());
				}
				ResetRequestState();
			}
		}

		/// <summary>
		/// Sends a single-request upload with an X-Bz-Content-Sha1 header. The body comes from
		/// uploadData when YF holds for the temporary file; otherwise M is called with an empty
		/// body string.
		/// </summary>
		private void SendUpload(string url, string token, bool useTempFile) {
			yi();
			ByteBuffer tempFile = new ByteBuffer();
			bool tempCreated = false;
			long size = YC(uploadData);
			if(useTempFile) {
				if(size > 0 || dcb != null) {
					if(yH()) {
						YJ(tempFile);
						c(tempFile.P(), true, uploadData, dcb);
						tempCreated = true;
						size = YB(tempFile.P());
					}
				}
			}
			try {
				YW(size);
				ComputeSha1(tempFile.P(), null, base.h);
				V("X-Bz-Content-Sha1", base.h.P());
				base.LC(token);
				if(YF(tempFile.P())) {
					SendRequest(url, 2, uploadData.g(), uploadData.q(), true);
				} else {
					M(url, 2, "");
				}
			} finally {
				yt();
				if(tempCreated) {
					YE(tempFile.P());
				}
			}
		}
		#endregion

		#region Request Handling
		/// <summary>
		/// Sends one part. On code 702 (a rejected upload token or a busy server), it fetches a
		/// fresh part URL and token and resends once with the same SHA-1. Any other error is
		/// rethrown.
		/// </summary>
		protected internal override void UploadPart(ByteQueue data, long offset) {
			ByteBuffer sha1 = new ByteBuffer();
			try {
				ComputeSha1("", data, sha1);
				this.SendPart(data, sha1.P());
				return;
			} catch(CryptoException ex) {
				if(ex.H() == 702) {
					retryingPart = true;
					ResetRequestState();
					GetUploadUrl(this.largeFileId.P(), true, uploadUrl, uploadAuthToken);
					this.SendPart(data, sha1.P());
				} else {
					throw;
				}
				return;
			} finally {
				retryingPart = false;
				ResetRequestState();
			}
		}
		/// <summary>
		/// tokenKind 3 lets ThrowServerError clear the part URL and token on an auth failure.
		/// </summary>
		private void SendPart(ByteQueue data, string sha1) {
			tokenKind = 3;
			base.LC(uploadAuthToken.P());
			((ProviderHelper)this).t("X-Bz-Part-Number", partNumber);
			V("X-Bz-Content-Sha1", sha1);
			SendRequest(uploadUrl.P(), 2, data.g(), data.q(), true);
			// dbx and partNumber advance only after SendRequest returns, so a failed part is
			// resent under the same number.
			dbx += data.q();
			partNumber++;
		}

		/// <summary>
		/// Moves each extraParams entry and each query pair already in url into base.o, removes the
		/// query from the URL, then appends every dcc entry: the first after '?' and the rest after
		/// '&amp;'.
		/// </summary>
		private void BuildRequestUrl(string url, ByteBuffer result) {
			result.B(url);
			result.M();
			int queryStart;
			for(int i = 0; i < extraParams.Count; i++) {
				HeaderPair param = (HeaderPair)extraParams[i];
				base.o(param.H(), param.B());
			}
			queryStart = result.SA('?');
			if(queryStart > -1) {
				PathSegments pairs = new PathSegments();
				B(result.Sd(queryStart + 1), "&", pairs);
				result.a(0, queryStart);
				ByteBuffer name = new ByteBuffer();
				ByteBuffer value = new ByteBuffer();
				for(int pairIndex = 0; pairIndex < pairs.c(); pairIndex++) {
					name.B(pairs.Y(pairIndex));
					int equalsIndex = name.SA('=');
					// A pair with no '=' or with '=' as its last character gets an empty value. A
					// pair that begins with '=' is skipped.
					if(equalsIndex < 0 || equalsIndex >= name.N() - 1) {
						value.o();
					} else {
						if(equalsIndex <= 0) {
							continue;
						}
						value.B(name.Sd(equalsIndex + 1));
						name.a(0, equalsIndex);
					}
					base.o(name.P(), value.P());
				}
			}
			// For example, dcc entries a=1 and b=2 produce "url?a=1&b=2", each name and value
			// passed through SO.
			for(int paramIndex = 0; paramIndex < dcc.Count; paramIndex++) {
				HeaderPair param = (HeaderPair)dcc[paramIndex];
				result.u(paramIndex > 0 ? '&' : '?');
				result.SO(param.H());
				result.u('=');
				result.SO(param.B());
			}
		}

		/// <summary>
		/// Splits rawHeaders on CRLF and adds an entry to base.T for each line with a colon. A line
		/// without a colon is appended, after a space, to the previous header's value; lines before
		/// any header are dropped.
		/// </summary>
		protected internal void ReadResponseHeaders() {
			ByteBuffer line = new ByteBuffer();
			QueryStringSplitter lines = new QueryStringSplitter();
			ResponseHeader header = null;
			lines.x(rawHeaders.P(), "\r\n");
			lines.c(true);
			while(lines.t()) {
				line.B(lines.E());
				int colon = line.SA(':');
				if(colon >= 0) {
					header = new ResponseHeader();
					header.H(line.P(), colon);
					line.SM(colon + 1);
					line.V();
					header.l(line.P());
					base.T.Add(header);
				} else if(header != null) {
					line.V();
					header.r(" ");
					header.r(line.P());
				}
			}
		}
		/// <summary>
		/// Serializes every base.T entry as "Name: Value" followed by CRLF and passes the text to
		/// TL.
		/// </summary>
		private void BuildHeaderText() {
			ByteBuffer text = new ByteBuffer();
			HeaderPair header = null;
			for(int i = 0; i < base.T.Count; i++) {
				header = (HeaderPair)base.T[i];
				text.S(header.H());
				text.S(": ");
				text.S(header.B());
				text.S("\r\n");
			}
			base.TL(text.P());
		}

		/// <summary>
		/// Sends one request. The account token is attached only when tokenKind is 0, and the URL
		/// and header text are built before the body is passed on. The finally block always resets
		/// the request state.
		/// </summary>
		protected internal override void SendRequest(string url, int method, byte[] data, int length, bool readResponse) {
			// A negative length means the whole array is sent.
			if(length < 0) {
				length = data.Length;
			}
			ByteBuffer fullUrl = new ByteBuffer();
			try {
				if(tokenKind == 0) {
					this.LC(authToken.P());
				}
				this.BuildRequestUrl(url, fullUrl);
				ReadResponseHeaders();
				BuildHeaderText();
				lg(fullUrl.P());
				j(data, 0, length);
				q(method, readResponse);
			} finally {
				// yP runs after each request unless a multi-request operation has set base.R and
				// handles it itself.
				if(!base.R) {
					yP();
				}
				yu();
				ResetRequestState();
			}
		}

		/// <summary>
		/// While a part is being retried, only headers and extra parameters are cleared instead of
		/// the full base reset. In both cases the credential, token, content type and header text
		/// values are reset.
		/// </summary>
		protected internal override void ResetRequestState() {
			tokenKind = 0;
			if(retryingPart) {
				base.T.Clear();
				extraParams.Clear();
			} else {
				base.ResetRequestState();
			}
			base.Kz("");
			base.RQ("");
			base.LC("");
			base.TJ("");
			base.TL("");
			base.Lh("");
		}
		#endregion		// Request Handling

		#region Implemented

		/// <summary>
		/// Builds "Server Error [code]: message" from the JSON body, with a fixed message if the
		/// body cannot be parsed, and maps it to an exception code. Auth errors give 700 to 702
		/// depending on tokenKind, a busy service gives 702, unauthorized or unsupported gives 603,
		/// and everything else gives 600.
		/// </summary>
		protected internal override void ThrowServerError(ByteBuffer response) {
			ByteBuffer message = new ByteBuffer();
			base.ResetReader();
			try {
				base.Reader.E(response.P());
				base.Reader.SO();
				base.Reader.Z("/json/code");
				message.V("Server Error [%s]", new object[] {
					base.TextValue()
				});
				if(KeyExists("/json/message") && !base.IsNull()) {
					message.H(": %s", new object[] {
						base.TextValue()
					});
				}
			} catch(Exception) {
				message.B("Unable to parse the response error from the received data.");
			}
			// Only the account token (kind 0) and the part-upload URL and token (kind 3) are
			// cleared, so the next EnsureAuthorized or UploadPart fetches new ones.
			if(message.SP("bad_auth_token") || message.SP("expired_auth_token")) {
				int code = 700;
				switch(tokenKind) {
					case 0:
						authToken.o();
						break;

					case 1:
						code = 701;
						break;

					case 2:
						code = 702;
						break;

					case 3:
						uploadAuthToken.o();
						uploadUrl.o();
						code = 702;
						break;
				}
				throw new CryptoException(code, message.P());
			}
			if(message.SP("service_unavailable") && message.SP("busy")) {
				throw new CryptoException(702, message.P());
			}
			if(message.SP("unauthorized") || message.SP("unsupported")) {
				throw new CryptoException(603, message.P());
			}
			throw new CryptoException(600, message.P());
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Each Notify method below forwards its arguments unchanged to the listener and does
		/// nothing when there is none.
		/// </summary>
		public void NotifyFileEvent(string first, string second, string third, string fourth, string fifth, long value) {
			if(listener != null) {
				listener.NotifyFileEvent(first, second, third, fourth, fifth, value);
			}
		}
		public void NotifyBucketEvent(string bucketId, string bucketType, string bucketName, long revision) {
			if(listener != null) {
				listener.NotifyBucketEvent(bucketId, bucketType, bucketName, revision);
			}
		}

		public void NotifyFileInfo(string first, string second, string third, long fourth, string fifth, long sixth, long seventh, string eighth, string ninth) {
			if(listener != null) {
				listener.NotifyFileInfo(first, second, third, fourth, fifth, sixth, seventh, eighth, ninth);
			}
		}

		public override void NotifyProgress(int direction, int percent, bool[] cancel) {
			if(listener != null) {
				listener.NotifyProgress(direction, percent, cancel);
			}
		}

		public void NotifyMetadataEntry(string ownerId, string fileId, string name, string value) {
			if(listener != null) {
				listener.NotifyMetadataEntry(ownerId, fileId, name, value);
			}
		}

		public void NotifyPartEvent(int partNumber, string first, long second, long third, string fourth) {
			if(listener != null) {
				listener.NotifyPartEvent(partNumber, first, second, third, fourth);
			}
		}
		#endregion
	}
}
