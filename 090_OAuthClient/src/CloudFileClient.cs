/*
 * Talks to a cloud storage REST API over OAuth. Public methods check ids prefixed "f:" (file) or
 * "d:" (folder), write JSON bodies with the inherited Writer and call ExecuteRequest, which ends
 * in the overridden SendRequest and BuildRequestUrl. Responses are read by JSON path into
 * CloudResource objects held in the resources list, which RefreshResource, DeleteResource and the
 * Resource* settings later read by id or index. Uploads go either as one multipart form or through
 * an upload session that is created, given its fragments, listed and committed. Per-request flags
 * are set before a call and cleared by ResetRequestState, except while fetchingResource holds
 * them.
 */
using System;
using System.Linq;
using System.Text;

namespace OAuthClient
{
	/// <summary>
	/// Event calls are forwarded only when the owner given to the constructor itself implements
	/// IStorageEventHandler.
	/// </summary>
	internal class CloudFileClient : XmlElementBase, IStorageEventHandler, ICallbackSink, IEventSink
	{
		/// <summary>
		/// Shared-link access level, kept in 0..2, the same scale ParseSharedLinkAccess produces
		/// from a response.
		/// </summary>
		private int createLinkAccess;

		private bool createLinkAllowDownloads;

		/// <summary>
		/// 0 makes Download fetch file content; any other value makes it fetch a thumbnail.
		/// </summary>
		private int downloadMode;

		private bool hashSimpleUploads;

		/// <summary>
		/// -1 means no limit parameter is sent; ListResources adds "limit" only when the value is
		/// above zero.
		/// </summary>
		private int maxResults;

		private int maxSearchResults;

		private int thumbnailFormat;

		private int thumbnailSize;

		/// <summary>
		/// Null unless the owner implements IStorageEventHandler; every Notify method checks it
		/// before forwarding.
		/// </summary>
		private IStorageEventHandler eventHandler;

		/// <summary>
		/// Builds the multipart/form-data body for simple uploads and is reset before each one.
		/// </summary>
		private SessionBase multipart;

		private AccountInfo accountInfo = new AccountInfo();

		private DirEntryList accountEntries = new DirEntryList();

		private DirEntryList extraParameters = new DirEntryList();

		/// <summary>
		/// Resources parsed from the last listing; a new listing clears it unless AppendResults
		/// continues the same list type.
		/// </summary>
		private DirEntryList resources = new DirEntryList();

		/// <summary>
		/// Holds only a user agent set through SetUserAgent; SendRequest treats it being empty as
		/// the cue to set the base user agent from the OAuth settings.
		/// </summary>
		private ByteBuffer userAgent = new ByteBuffer();

		private ByteBuffer createLinkExpiration = new ByteBuffer();

		private ByteBuffer createLinkPassword = new ByteBuffer();

		private ByteBuffer defaultAccountFields = new ByteBuffer();

		private ByteBuffer defaultResourceFields = new ByteBuffer();

		private ByteBuffer metadataUpdateOrder = new ByteBuffer();

		/// <summary>
		/// In-memory upload content; its length decides whether UploadFile has anything to send.
		/// </summary>
		private ByteQueue uploadData = new ByteQueue();

		/// <summary>
		/// Continuation value for folder and trash listings: a marker for folders, a numeric offset
		/// for trash.
		/// </summary>
		private ByteBuffer paginationMarker = new ByteBuffer();

		/// <summary>
		/// Status endpoint of the current upload session; chunks are sent to it, and "/parts" and
		/// "/commit" are appended to it.
		/// </summary>
		private ByteBuffer uploadSessionUrl = new ByteBuffer();

		private ByteBuffer retryAfter = new ByteBuffer();

		private ByteBuffer searchOffset = new ByteBuffer();

		private ByteBuffer clientCreatedTime = new ByteBuffer();

		private ByteBuffer clientModifiedTime = new ByteBuffer();

		private ByteBuffer uploadExpDate = new ByteBuffer();

		private ByteBuffer versionId = new ByteBuffer();

		private ByteBuffer versionsOffset = new ByteBuffer();

		private ByteBuffer uploadTempFile = new ByteBuffer();

		private OAuthSettings2 oauth;

		/// <summary>
		/// When true, SendRequest blanks the content type for one request and restores it
		/// afterwards.
		/// </summary>
		private bool clearContentType;

		/// <summary>
		/// When true, BuildRequestUrl leaves out extraParameters, as the upload session, commit and
		/// metadata update requests need.
		/// </summary>
		private bool skipExtraParameters;

		/// <summary>
		/// List type of the previous ListResources call (0 folder, 1 search, 2 trash, 3 versions);
		/// it decides whether folder and trash paging may continue.
		/// </summary>
		private int lastListType;

		/// <summary>
		/// While true, ResetRequestState does nothing, so the query parameters of a failed fetch
		/// stay in place for its retry against the trash URL.
		/// </summary>
		private bool fetchingResource;

		/// <summary>
		/// The OAuth settings receive this instance and the authorize and token endpoints;
		/// ResetState then applies all defaults and configures the same endpoints again, so
		/// Reinitialize restores them too.
		/// </summary>
		public CloudFileClient(object owner, object config)
			: base(owner, config)
		{
			eventHandler = null;
			if (owner is IStorageEventHandler)
			{
				eventHandler = (IStorageEventHandler)owner;
			}
			multipart = new SessionBase(owner, config);
			oauth = new OAuthSettings2(null, config, this);
			oauth.ConfigureRequest("https://app.box.com/api/oauth2/authorize", "https://api.box.com/oauth2/token", "");
			ResetState();
		}

		/// <summary>
		/// Restores every option and buffer to its default: JSON content type, no result limits, no
		/// pagination state, an unknown fragment size (-1) and the default field lists.
		/// </summary>
		private void ResetState()
		{
			clearContentType = false;
			skipExtraParameters = false;
			createLinkAccess = 0;
			createLinkAllowDownloads = true;
			downloadMode = 0;
			FragmentSize = -1;
			hashSimpleUploads = false;
			// -1 matches no real list type, so the next ListResources call never counts as a
			// continuation.
			lastListType = -1;
			maxResults = -1;
			maxSearchResults = -1;
			thumbnailFormat = 0;
			thumbnailSize = 0;
			fetchingResource = false;
			SetContentType("application/json");
			SetRequestMode(1);
			accountInfo.Reset();
			createLinkExpiration.Clear();
			createLinkPassword.Clear();
			defaultAccountFields.Assign("address,created_at,enterprise,id,login,max_upload_size,modified_at,my_tags,name,phone,role,space_amount,space_used,status,type");
			// Sent as the "fields" query parameter on fetches, metadata updates and every listing
			// except versions.
			defaultResourceFields.Assign("content_created_at,content_modified_at,created_at,created_by,description,etag,expires_at,file_version,id,item_status,modified_at,modified_by,name,owned_by,parent,purged_at,sha1,shared_link,size,sync_state,tags,trashed_at,type");
			accountEntries.Clear();
			metadataUpdateOrder.Clear();
			multipart.Reset();
			extraParameters.Clear();
			resources.Clear();
			uploadData.Clear();
			paginationMarker.Clear();
			uploadSessionUrl.Clear();
			retryAfter.Clear();
			searchOffset.Clear();
			uploadTempFile.Clear();
			clientCreatedTime.Clear();
			clientModifiedTime.Clear();
			uploadExpDate.Clear();
			versionId.Clear();
			versionsOffset.Clear();
			userAgent.Clear();
			oauth.ConfigureRequest("https://app.box.com/api/oauth2/authorize", "https://api.box.com/oauth2/token", "");
		}

		/// <summary>
		/// Keeps a local copy so GetUserAgent and SendRequest can tell whether a user agent was set
		/// explicitly.
		/// </summary>
		public override void SetUserAgent(string value)
		{
			userAgent.Assign(value);
			base.SetUserAgent(value);
		}

		/// <summary>
		/// Returns only the explicitly set value, not what SendRequest passed to the base.
		/// </summary>
		public override string GetUserAgent()
		{
			return userAgent.GetText();
		}

		/// <summary>
		/// Returns createLinkAccess; AccessProperty uses it for the CreateLinkAccess getter.
		/// </summary>
		public int ResetReader()
		{
			return createLinkAccess;
		}

		public void SetCreateLinkAccess(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new CryptoException(202, "CreateLinkAccess must be set to 0, 1, or 2.");
			}
			createLinkAccess = value;
		}

		/// <summary>
		/// Returns maxResults and serves the MaxResults getter.
		/// </summary>
		public int IsNull()
		{
			return maxResults;
		}

		/// <summary>
		/// Accepts -1 or 1..1000; for example 0 fails the first test because it is neither -1 nor
		/// at least 1, and 1001 fails the second.
		/// </summary>
		public void SetMaxResults(int value)
		{
			if (((value != -1) & (value < 1)) || value > 1000)
			{
				throw new CryptoException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
			}
			maxResults = value;
		}

		public int GetMaxSearchResults()
		{
			return maxSearchResults;
		}

		/// <summary>
		/// Same pattern as SetMaxResults, but with an upper bound of 200.
		/// </summary>
		public void SetMaxSearchResults(int value)
		{
			if (((value != -1) & (value < 1)) || value > 200)
			{
				throw new CryptoException(202, "Valid values for MaxSearchResults are -1 or 1-200 (inclusive).");
			}
			maxSearchResults = value;
		}

		public string GetPaginationMarker()
		{
			return paginationMarker.GetText();
		}

		/// <summary>
		/// Stores the pagination marker; ListResources calls it after a folder listing with the
		/// next marker or an empty string.
		/// </summary>
		public void KeyExists(string value)
		{
			paginationMarker.Assign(value);
		}

		/// <summary>
		/// Returns the live list, so callers see later listings replace its contents.
		/// </summary>
		public DirEntryList GetResources()
		{
			return resources;
		}

		/// <summary>
		/// Returns thumbnailFormat for the ThumbnailFormat getter.
		/// </summary>
		public int SubTreeValue()
		{
			return thumbnailFormat;
		}

		public void SetThumbnailFormat(int value)
		{
			if (value < 0 || value > 1)
			{
				throw new CryptoException(202, "ThumbnailFormat must be set to 0 or 1");
			}
			thumbnailFormat = value;
		}

		public int GetThumbnailSize()
		{
			return thumbnailSize;
		}

		/// <summary>
		/// Index 0..6 into the dimensions that FormatThumbnailDimension maps to pixel strings.
		/// </summary>
		public void SetThumbnailSize(int value)
		{
			if (value < 0 || value > 6)
			{
				throw new CryptoException(202, "ThumbnailSize must be set to a value in the range 0-6 (inclusive).");
			}
			thumbnailSize = value;
		}

		/// <summary>
		/// Base state is reset first, then this class's defaults are reapplied.
		/// </summary>
		public override void Reinitialize()
		{
			base.Reinitialize();
			ResetState();
		}

		/// <summary>
		/// Dispatches named settings. On a get, each branch returns the current value as text; on a
		/// set, it stores the value and falls through to return an empty string. Numeric setters go
		/// through the validating Set methods, so range errors surface here. Names not handled here
		/// go to the OAuth settings and then to the base class.
		/// </summary>
		protected internal override string AccessProperty(SettingReader setting)
		{
			string result = "";
			if (setting.Is("AccountMaxFileSize") && setting.IsGet())
			{
				// The size comes from accountInfo, so it reflects only what was last loaded into
				// it.
				return accountInfo.GetMaxUploadSize() + "";
			}
			if (setting.Is("ClientCreatedTime"))
			{
				if (setting.IsGet())
				{
					return clientCreatedTime.GetText();
				}
				clientCreatedTime.Assign(setting.GetValue());
			}
			else if (setting.Is("ClientModifiedTime"))
			{
				if (setting.IsGet())
				{
					return clientModifiedTime.GetText();
				}
				clientModifiedTime.Assign(setting.GetValue());
			}
			else if (setting.Is("CreateLinkAccess"))
			{
				if (setting.IsGet())
				{
					return "" + ResetReader();
				}
				SetCreateLinkAccess(setting.GetInt());
			}
			else if (setting.Is("CreateLinkAllowDownloads"))
			{
				if (setting.IsGet())
				{
					return createLinkAllowDownloads ? "True" : "False";
				}
				createLinkAllowDownloads = setting.GetBool();
			}
			else if (setting.Is("CreateLinkExpiration"))
			{
				if (setting.IsGet())
				{
					return createLinkExpiration.GetText();
				}
				createLinkExpiration.Assign(setting.GetValue());
			}
			else if (setting.Is("CreateLinkPassword"))
			{
				if (setting.IsGet())
				{
					return createLinkPassword.GetText();
				}
				createLinkPassword.Assign(setting.GetValue());
			}
			else if (setting.Is("DefaultAccountFields"))
			{
				if (setting.IsGet())
				{
					return defaultAccountFields.GetText();
				}
				defaultAccountFields.Assign(setting.GetValue());
			}
			else if (setting.Is("DefaultResourceFields"))
			{
				if (setting.IsGet())
				{
					return defaultResourceFields.GetText();
				}
				defaultResourceFields.Assign(setting.GetValue());
			}
			else if (setting.Is("HashSimpleUploads"))
			{
				if (setting.IsGet())
				{
					return hashSimpleUploads ? "True" : "False";
				}
				hashSimpleUploads = setting.GetBool();
			}
			else if (setting.Is("MaxResults"))
			{
				if (setting.IsGet())
				{
					return "" + IsNull();
				}
				SetMaxResults(setting.GetInt());
			}
			else if (setting.Is("MaxSearchResults"))
			{
				if (setting.IsGet())
				{
					return "" + GetMaxSearchResults();
				}
				SetMaxSearchResults(setting.GetInt());
			}
			else if (setting.Is("MetadataUpdateOrder"))
			{
				if (setting.IsGet())
				{
					return metadataUpdateOrder.GetText();
				}
				metadataUpdateOrder.Assign(setting.GetValue());
			}
			else
			{
				// The Resource* getters read the indexed entry of the last listing and reject an
				// index outside 0..Count-1 with code 605.
				if (setting.Is("ResourceClientCreatedTime") && setting.IsGet())
				{
					int index = setting.GetIndex();
					if (index < 0 || index >= resources.Count)
					{
						throw new CryptoException(605, "Invalid index.");
					}
					return ((CloudResource)resources[index]).GetClientCreatedTime();
				}
				if (setting.Is("ResourceClientModifiedTime") && setting.IsGet())
				{
					int index2 = setting.GetIndex();
					if (index2 < 0 || index2 >= resources.Count)
					{
						throw new CryptoException(605, "Invalid index.");
					}
					return ((CloudResource)resources[index2]).GetClientModifiedTime();
				}
				if (setting.Is("ResourceExpirationTime") && setting.IsGet())
				{
					int index3 = setting.GetIndex();
					if (index3 < 0 || index3 >= resources.Count)
					{
						throw new CryptoException(605, "Invalid index.");
					}
					return ((CloudResource)resources[index3]).GetExpirationTime();
				}
				if (setting.Is("ResourcePurgeTime") && setting.IsGet())
				{
					int index4 = setting.GetIndex();
					if (index4 < 0 || index4 >= resources.Count)
					{
						throw new CryptoException(605, "Invalid index.");
					}
					return ((CloudResource)resources[index4]).GetPurgeTime();
				}
				if (setting.Is("ResourceSharedLinkCanDownload") && setting.IsGet())
				{
					int index5 = setting.GetIndex();
					if (index5 < 0 || index5 >= resources.Count)
					{
						throw new CryptoException(605, "Invalid index.");
					}
					// Booleans are rendered as "True" or "False" to match the other boolean
					// settings.
					return ((CloudResource)resources[index5]).GetSharedLinkCanDownload() ? "True" : "False";
				}
				if (setting.Is("ResourceSharedLinkDownloadURL") && setting.IsGet())
				{
					int index6 = setting.GetIndex();
					if (index6 < 0 || index6 >= resources.Count)
					{
						throw new CryptoException(605, "Invalid index.");
					}
					return ((CloudResource)resources[index6]).GetSharedLinkDownloadUrl();
				}
				if (setting.Is("ResourceSharedLinkExpiration") && setting.IsGet())
				{
					int index7 = setting.GetIndex();
					if (index7 < 0 || index7 >= resources.Count)
					{
						throw new CryptoException(605, "Invalid index.");
					}
					return ((CloudResource)resources[index7]).GetSharedLinkExpiration();
				}
				if (setting.Is("RetryAfter"))
				{
					if (setting.IsGet())
					{
						return retryAfter.GetText();
					}
					retryAfter.Assign(setting.GetValue());
				}
				else if (setting.Is("ThumbnailFormat"))
				{
					if (setting.IsGet())
					{
						return "" + SubTreeValue();
					}
					SetThumbnailFormat(setting.GetInt());
				}
				else if (setting.Is("ThumbnailSize"))
				{
					if (setting.IsGet())
					{
						return "" + GetThumbnailSize();
					}
					SetThumbnailSize(setting.GetInt());
				}
				else
				{
					if (setting.Is("UploadExpDate") && setting.IsGet())
					{
						return uploadExpDate.GetText();
					}
					// Both names read the inherited FragmentSize, which ParseUploadSession fills
					// from the server's part size.
					if (setting.Is("UploadFragmentSize") || setting.Is("FragmentSize"))
					{
						if (setting.IsGet())
						{
							return "" + FragmentSize;
						}
					}
					else if (setting.Is("UploadTempFile"))
					{
						if (setting.IsGet())
						{
							return uploadTempFile.GetText();
						}
						uploadTempFile.Assign(setting.GetValue());
					}
					else if (setting.Is("VersionId"))
					{
						if (setting.IsGet())
						{
							return versionId.GetText();
						}
						versionId.Assign(setting.GetValue());
					}
					else
					{
						// OAuth parameters are checked before LogLevel so the OAuth settings
						// answer for their own names.
						if (oauth != null && oauth.IsOAuthParameter(setting))
						{
							return oauth.ReadOAuthParameter(setting);
						}
						// A LogLevel set is passed to the OAuth settings as well as to the base.
						if (setting.Is("LogLevel"))
						{
							if (setting.IsGet())
							{
								return base.AccessProperty(setting);
							}
							oauth.ReadOAuthParameter(setting);
							return base.AccessProperty(setting);
						}
						result = base.AccessProperty(setting);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Copies a file or folder under a new parent, defaulting to the root "d:0" when parentId
		/// is empty, and returns the new id with the prefix of the source type. The version field
		/// carries VersionId only for files; folders send an empty value.
		/// </summary>
		public string CopyFile(string resourceId, string parentId, string newName)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			ValidateResourceId("ParentId", parentId, false, true, true);
			ByteBuffer url = new ByteBuffer();
			bool isFile = IsFileId(resourceId);
			BuildResourceUrl("/copy", resourceId, url);
			ResetWriter();
			Writer.StartObject();
			WriteValue("name", newName, 2);
			Writer.WriteName("parent");
			Writer.StartObject();
			WriteStringValue("id", StripIdPrefix((SafeLength(parentId) <= 0) ? "d:0" : parentId));
			Writer.EndObject();
			WriteValue("version", isFile ? versionId.GetText() : "", 2);
			Writer.EndObject();
			ExecuteRequest(url.GetText(), 2, Writer.GetOutput());
			return ParseResourceId(isFile);
		}

		/// <summary>
		/// Posts the name and parent id (the root "d:0" when empty) and returns the new folder id
		/// prefixed with "d:".
		/// </summary>
		public string CreateFolder(string folderName, string parentId)
		{
			RequireValue(folderName, "FolderName must be specified when calling this method.");
			ValidateResourceId("ParentId", parentId, false, true, true);
			ResetWriter();
			Writer.StartObject();
			WriteStringValue("name", folderName);
			Writer.WriteName("parent");
			Writer.StartObject();
			WriteStringValue("id", StripIdPrefix((SafeLength(parentId) <= 0) ? "d:0" : parentId));
			Writer.EndObject();
			Writer.EndObject();
			ExecuteRequest("https://api.box.com/2.0/folders", 2, Writer.GetOutput());
			return ParseResourceId(isFile: false);
		}

		/// <summary>
		/// Looks the item up, cached list first and otherwise by fetching it, so the request can
		/// target the trash URL for deleted items and send the ETag as If-Match. Folder deletes add
		/// recursive=true. The caller's custom headers are restored in finally whatever the
		/// outcome.
		/// </summary>
		public void DeleteResource(string resourceId)
		{
			ValidateResourceId("ResourceId", resourceId, true, true, false);
			CloudResource resource = new CloudResource();
			ByteBuffer url = new ByteBuffer();
			ByteBuffer headers = new ByteBuffer();
			ByteBuffer savedHeaders = new ByteBuffer();
			GetResourceInfo(resourceId, resource);
			BuildResourceUrl("", resourceId, url);
			savedHeaders.Assign(GetOtherHeaders());
			try
			{
				if (resource.IsDeleted())
				{
					url.Append("/trash");
				}
				if (SafeLength(resource.GetETag()) > 0)
				{
					headers.Format("If-Match: %s\r\n", resource.GetETag());
				}
				if (IsFolderId(resourceId))
				{
					AddQueryParameter("recursive", "true");
				}
				SetOtherHeaders(headers.GetText());
				ExecuteRequest(url.GetText(), 6, "");
			}
			finally
			{
				SetOtherHeaders(savedHeaders.GetText());
				ResetRequestState();
			}
		}

		/// <summary>
		/// In mode 0 the file content is fetched, at VersionId when set, after a separate size
		/// lookup. Any other mode fetches a thumbnail whose extension and minimum dimensions come
		/// from ThumbnailFormat and ThumbnailSize; for ThumbnailSize 3, both min_height and
		/// min_width are "128".
		/// </summary>
		public void Download(string fileId)
		{
			if (SafeLength(fileId) == 0)
			{
				throw new CryptoException(604, "FileId must be specified when calling this method.");
			}
			if (!IsFileId(fileId))
			{
				throw new CryptoException(607, "The specified resource is a folder and cannot be downloaded.");
			}
			ByteBuffer path = new ByteBuffer();
			bool isContent;
			long fileSize = -1L;
			ByteBuffer url;
			if (downloadMode == 0)
			{
				fileSize = GetRemoteFileSize(fileId, versionId.GetText());
				path.Assign("/content");
				AddQueryParameterIfSet("version", versionId.GetText());
				isContent = true;
			}
			else
			{
				ByteBuffer value = new ByteBuffer();
				FormatThumbnailExtension(thumbnailFormat, value);
				path.Format("/thumbnail.%s", value.GetText());
				FormatThumbnailDimension(thumbnailSize, value);
				AddQueryParameter("min_height", value.GetText());
				AddQueryParameter("min_width", value.GetText());
				retryAfter.Clear();
				isContent = false;
			}
			url = new ByteBuffer();
			BuildResourceUrl(path.GetText(), fileId, url);
			DownloadContent(url.GetText(), isContent, fileSize);
			// A Retry-After header on a thumbnail response means no image was produced yet; the
			// value stays readable through the RetryAfter setting, and code 700 is thrown.
			if (downloadMode == 1)
			{
				retryAfter.Assign(GetResponseHeader("Retry-After"));
				if (retryAfter.Length() > 0)
				{
					throw new CryptoException(700, "The thumbnail is not ready yet; retry the request later.");
				}
			}
		}

		/// <summary>
		/// "trash" in any letter case lists the trash with offset paging; otherwise an empty id
		/// lists the root "d:0" with marker paging.
		/// </summary>
		public void ListItems(string folderId)
		{
			if (CompareIgnoreCase("trash", folderId) == 0)
			{
				ListResources(2, "d:trash");
				return;
			}
			ValidateResourceId("ResourceId", folderId, false, true, true);
			ListResources(0, (SafeLength(folderId) > 0) ? folderId : "d:0");
		}

		/// <summary>
		/// Pushes the cached metadata of a listed item to the server; the item must already be in
		/// the resources list. For files, the response is parsed into a fresh resource and passed
		/// to UploadFile as an update, which sends content only when upload data or a stream is
		/// present.
		/// </summary>
		public void RefreshResource(string resourceId)
		{
			CloudResource resource = null;
			ValidateResourceId("ResourceId", resourceId, true, true, true);
			resource = FindResource((SafeLength(resourceId) > 0) ? resourceId : "d:0");
			if (resource == null)
			{
				ByteBuffer message = new ByteBuffer();
				message.Assign("Could not find an item in the Resource");
				message.Append("s collection property");
				message.Append(" with the specified resource Id.");
				throw new CryptoException(604, message.GetText());
			}
			UpdateMetadata(resource, false);
			if (resource.GetResourceType() != 0)
			{
				return;
			}
			CloudResource updated = new CloudResource();
			ParseResource("/json", updated);
			UploadFile(updated, true);
		}

		/// <summary>
		/// Uploads the current data as a new file named fileName under parentId (the root when
		/// empty) and returns the id from the response prefixed with "f:".
		/// </summary>
		public string CreateFile(string fileName, string parentId)
		{
			RequireValue(fileName, "FileName must be specified when calling this method.");
			ValidateResourceId("ParentId", parentId, false, true, true);
			CloudResource resource = new CloudResource();
			resource.SetName(fileName);
			resource.SetParentId((SafeLength(parentId) > 0) ? parentId : "d:0");
			UploadFile(resource, false);
			return ParseResourceId(isFile: true);
		}

		/// <summary>
		/// Picks the files or folders endpoint from the id prefix, then appends the bare id and the
		/// suffix; "f:123" with "/copy" ends the path in "files/123/copy". An id with neither
		/// prefix throws 604.
		/// </summary>
		private void BuildResourceUrl(string suffix, string resourceId, ByteBuffer url)
		{
			if (IsFileId(resourceId))
			{
				url.Assign("https://api.box.com/2.0/files");
			}
			else
			{
				if (!IsFolderId(resourceId))
				{
					throw new CryptoException(604, "Invalid resource Id; missing resource type prefix (\"f:\" or \"d:\").");
				}
				url.Assign("https://api.box.com/2.0/folders");
			}
			url.AppendChar('/');
			url.Append(StripIdPrefix(resourceId));
			url.Append(suffix);
		}

		/// <summary>
		/// Adds limit to offset from the last response and keeps the sum only while it is still
		/// below total_count; otherwise the buffer stays empty, which ends paging. With offset 0,
		/// limit 100 and total 250 the result is "100"; with offset 200 the sum is 300, so the
		/// buffer stays cleared.
		/// </summary>
		private void ReadNextOffset(ByteBuffer offset)
		{
			offset.Clear();
			if (HasPath("/json/total_count") && HasPath("/json/limit") && base.KeyExists("/json/offset"))
			{
				int next = ReadInt();
				SetPath("/json/limit");
				next += ReadInt();
				SetPath("/json/total_count");
				if (next > 0 && next < ReadInt())
				{
					offset.AssignInt(next);
				}
			}
		}

		/// <summary>
		/// Returns as soon as one allowed form matches: empty (when allowed), a file id or a folder
		/// id. Anything else, including a bare "f:" or "d:", throws 604 naming the parameter.
		/// </summary>
		private void ValidateResourceId(string parameterName, string value, bool allowFile, bool allowFolder, bool allowEmpty)
		{
			if (allowEmpty && SafeLength(value) == 0)
			{
				return;
			}
			if (allowFile && IsFileId(value))
			{
				return;
			}
			if (allowFolder && IsFolderId(value))
			{
				return;
			}
			ByteBuffer message = new ByteBuffer();
			message.Format("Invalid value \"%s\" provided for the '%s' parameter.", value, parameterName);
			throw new CryptoException(604, message.GetText());
		}

		/// <summary>
		/// When TransferredBytes is above zero, a Range header is appended to the existing custom
		/// headers; with 5000 bytes done it reads "Range: bytes=5000-". A missing CRLF on the
		/// existing headers is added first so the new header starts on its own line. Headers are
		/// restored and EndDownload runs in finally, while CompleteDownload runs only if the
		/// request did not throw.
		/// </summary>
		private void DownloadContent(string url, bool isContent, long fileSize)
		{
			ByteBuffer headers = new ByteBuffer();
			ByteBuffer savedHeaders = new ByteBuffer();
			savedHeaders.Assign(GetOtherHeaders());
			try
			{
				SetStreamingDownload(isContent);
				if (TransferredBytes > 0)
				{
					headers.Assign(GetOtherHeaders());
					if (headers.Length() > 0 && !headers.EndsWith("\r\n"))
					{
						headers.Append("\r\n");
					}
					headers.Append("Range: bytes=");
					headers.AppendLong(TransferredBytes);
					headers.Append("-\r\n");
					SetOtherHeaders(headers.GetText());
				}
				clearContentType = true;
				BeginDownload(isContent, fileSize);
				ExecuteDownloadRequest(url, 1, "", false);
			}
			finally
			{
				SetOtherHeaders(savedHeaders.GetText());
				EndDownload();
			}
			CompleteDownload(uploadData, isContent);
		}

		/// <summary>
		/// Linear search of the last listing for an exact id match, returning the first; an empty
		/// id returns null without searching.
		/// </summary>
		private CloudResource FindResource(string resourceId)
		{
			if (SafeLength(resourceId) == 0)
			{
				return null;
			}
			for (int i = 0; i < resources.Count; i++)
			{
				CloudResource resource = (CloudResource)resources[i];
				if (Compare(resourceId, resource.GetId()) == 0)
				{
					return resource;
				}
			}
			return null;
		}

		/// <summary>
		/// Prefers a copy of the cached entry, which needs no request; only an unlisted id triggers
		/// FetchResource.
		/// </summary>
		private void GetResourceInfo(string resourceId, CloudResource target)
		{
			CloudResource resource = FindResource(resourceId);
			if (resource != null)
			{
				target.CopyFrom(resource);
				return;
			}
			FetchResource(resourceId, target);
		}

		/// <summary>
		/// Unknown or missing access text becomes 0.
		/// </summary>
		private int ParseSharedLinkAccess(string value)
		{
			if (Compare(value, "collaborators") == 0)
			{
				return 2;
			}
			if (Compare(value, "company") == 0)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Adds the default field list unless the caller already set "fields", then requests the
		/// item. A 702 error, which ThrowResponseError raises for trashed items, triggers one retry
		/// against the same URL plus "/trash"; fetchingResource keeps the query parameters alive
		/// between the two attempts.
		/// </summary>
		protected internal void FetchResource(string resourceId, CloudResource resource)
		{
			ByteBuffer url = new ByteBuffer();
			BuildResourceUrl("", resourceId, url);
			if (!HasParameter(QueryParameters, "fields"))
			{
				AddQueryParameter("fields", defaultResourceFields.GetText());
			}
			try
			{
				fetchingResource = true;
				ExecuteRequest(url.GetText(), 1, "");
			}
			catch (CryptoException ex)
			{
				if (ex.Code() == 702)
				{
					url.Append("/trash");
					ExecuteRequest(url.GetText(), 1, "");
				}
				else
				{
					throw;
				}
			}
			finally
			{
				// Cleared first so the ResetRequestState call that follows actually resets.
				fetchingResource = false;
				ResetRequestState();
			}
			ParseResource("/json", resource);
		}

		/// <summary>
		/// Unknown or missing text maps to 0.
		/// </summary>
		private int ParseSyncState(string value)
		{
			if (Compare(value, "partially_synced") == 0)
			{
				return 3;
			}
			if (Compare(value, "not_synced") == 0)
			{
				return 2;
			}
			if (Compare(value, "synced") == 0)
			{
				return 1;
			}
			return 0;
		}

		private void FormatSyncState(int state, ByteBuffer result)
		{
			switch (state)
			{
			case 1:
				result.Assign("synced");
				break;
			case 2:
				result.Assign("not_synced");
				break;
			default:
				result.Clear();
				break;
			}
		}

		/// <summary>
		/// Format 1 gives "png"; any other value gives "jpg".
		/// </summary>
		private void FormatThumbnailExtension(int format, ByteBuffer result)
		{
			if (format == 1)
			{
				result.Assign("png");
			}
			else
			{
				result.Assign("jpg");
			}
		}

		/// <summary>
		/// Size 0, and any value not listed, gives the smallest dimension, "32".
		/// </summary>
		private void FormatThumbnailDimension(int size, ByteBuffer result)
		{
			switch (size)
			{
			case 1:
				result.Assign("64");
				break;
			case 2:
				result.Assign("94");
				break;
			case 3:
				result.Assign("128");
				break;
			case 4:
				result.Assign("160");
				break;
			case 5:
				result.Assign("256");
				break;
			case 6:
				result.Assign("320");
				break;
			default:
				result.Assign("32");
				break;
			}
		}

		/// <summary>
		/// Hashes a chunk, a file or the upload data with SHA-1 through the inherited
		/// ComputeDigest, optionally Base64-encoded.
		/// </summary>
		private void ComputeSha1(ByteQueue data, string fileName, bool useCachedHash, bool encodeBase64, ByteBuffer result)
		{
			ComputeDigest("sha1", fileName, data, uploadData, useCachedHash, encodeBase64, result);
		}

		/// <summary>
		/// Requires more than two characters, so "d:" alone is not a folder id while "d:0" is.
		/// </summary>
		private bool IsFolderId(string id)
		{
			if (SafeLength(id) > 2)
			{
				return ComparePrefix("d:", id, 2) == 0;
			}
			return false;
		}

		private bool IsFileId(string id)
		{
			if (SafeLength(id) > 2)
			{
				return ComparePrefix("f:", id, 2) == 0;
			}
			return false;
		}

		/// <summary>
		/// Builds the URL for a folder (0), search (1), trash (2) or versions (3) listing with its
		/// limit and continuation value, sends it, parses the entries, then stores the next
		/// continuation for that type. A continuation is used only when its buffer is non-empty;
		/// for folders and trash, the previous call must also have had the same type.
		/// </summary>
		private void ListResources(int listType, string id)
		{
			ByteBuffer url = new ByteBuffer();
			bool continuing = false;
			switch (listType)
			{
			case 0:
			case 2:
				BuildResourceUrl("/items", id, url);
				if (maxResults > 0)
				{
					((ProviderHelper)this).AddQueryParameter("limit", maxResults);
				}
				if (listType == 0)
				{
					AddQueryParameter("usemarker", "true");
				}
				continuing = lastListType == listType && paginationMarker.Length() > 0;
				if (continuing)
				{
					AddQueryParameter((listType == 0) ? "marker" : "offset", paginationMarker.GetText());
				}
				break;
			case 1:
				url.Assign("https://api.box.com/2.0/search");
				AddQueryParameter("query", id);
				if (maxSearchResults > 0)
				{
					((ProviderHelper)this).AddQueryParameter("limit", maxSearchResults);
				}
				continuing = searchOffset.Length() > 0;
				if (continuing)
				{
					AddQueryParameter("offset", searchOffset.GetText());
				}
				// A search filter given in extraParameters has every "d:" removed from its value
				// in place, so the stored parameter stays stripped for later requests.
				int index = FindParameter(extraParameters, "ancestor_folder_ids");
				if (index > -1)
				{
					HeaderPair parameter = (HeaderPair)extraParameters[index];
					ByteBuffer value = new ByteBuffer();
					value.Assign(parameter.GetValue());
					value.Replace("d:", "");
					parameter.SetValue(value.GetText());
				}
				break;
			case 3:
				BuildResourceUrl("/versions", id, url);
				if (maxResults > 0)
				{
					((ProviderHelper)this).AddQueryParameter("limit", maxResults);
				}
				continuing = versionsOffset.Length() > 0;
				if (continuing)
				{
					AddQueryParameter("offset", versionsOffset.GetText());
				}
				break;
			}
			if (listType != 3)
			{
				AddQueryParameter("fields", defaultResourceFields.GetText());
			}
			clearContentType = true;
			ExecuteRequest(url.GetText(), 1, "");
			// Results accumulate only when AppendResults is set and this call continues the same
			// kind of listing; any other case starts a fresh list.
			if (!AppendResults || lastListType != listType || !continuing)
			{
				resources.Clear();
			}
			// For versions the file id is passed, so each version entry keeps the file's id;
			// ParseResource stores a version's own id as VersionId.
			ParseEntries((listType == 3) ? id : "");
			switch (listType)
			{
			case 0:
				// A null or missing next_marker clears the marker, which ends folder paging.
				KeyExists((base.KeyExists("/json/next_marker") && !base.IsNull()) ? TextValue() : "");
				break;
			case 1:
				ReadNextOffset(searchOffset);
				break;
			case 2:
				ReadNextOffset(paginationMarker);
				break;
			case 3:
				ReadNextOffset(versionsOffset);
				break;
			}
			lastListType = listType;
		}

		/// <summary>
		/// Drops the two-character prefix when the second character is ':', so "f:123" becomes
		/// "123" and "123" comes back unchanged. Works in the shared Scratch buffer, as AddIdPrefix
		/// does.
		/// </summary>
		private string StripIdPrefix(string id)
		{
			Scratch.Assign(id);
			if (Scratch.CharAt(1) == ':')
			{
				Scratch.RemoveStart(2);
			}
			return Scratch.GetText();
		}

		/// <summary>
		/// Walks the entries array with 1-based indexes, skips "web_link" entries, appends each
		/// parsed resource and raises NotifyResourceChanged for it.
		/// </summary>
		private void ParseEntries(string fileId)
		{
			ByteBuffer path = new ByteBuffer();
			SetPath("/json/entries");
			int count = ChildCount();
			for (int i = 1; i <= count; i++)
			{
				path.Format("/json/entries/[%d]", i);
				AppendPath(path.GetText(), "/type");
				if (Compare("web_link", TextValue()) != 0)
				{
					CloudResource resource = new CloudResource();
					resource.SetId(fileId);
					ParseResource(path.GetText(), resource);
					resources.Add(resource);
					NotifyResourceChanged(resource.GetId(), resource.GetName(), resource.GetDescription(), resource.GetResourceType(), resource.GetCreatedTime(), resource.GetModifiedTime(), resource.GetSize(), resource.GetHash(), resource.GetETag(), resource.GetOwner(), resource.IsDeleted(), resource.GetVersionId());
				}
			}
		}

		/// <summary>
		/// The "type" field decides the resource type: file and file_version become 0, folder
		/// becomes 1, anything else throws 600. Each present field is then copied; fields that may
		/// be JSON null are checked, so a null leaves the earlier value. The type buffer is reused
		/// later to hold the joined tags.
		/// </summary>
		private void ParseResource(string path, CloudResource resource)
		{
			ByteBuffer type = new ByteBuffer();
			AppendPath(path, "/type");
			type.Assign(TextValue());
			bool isVersion = type.IsEqual("file_version");
			if (isVersion || type.Matches("file"))
			{
				resource.SetType(0);
			}
			else
			{
				if (!type.IsEqual("folder"))
				{
					throw new CryptoException(600, "Couldn't parse resource; unsupported type.");
				}
				resource.SetType(1);
			}
			if (KeyPathExists(path, "/content_created_at") && !base.IsNull())
			{
				resource.SetClientCreatedTime(TextValue());
			}
			if (KeyPathExists(path, "/content_modified_at") && !base.IsNull())
			{
				resource.SetClientModifiedTime(TextValue());
			}
			if (KeyPathExists(path, "/created_by/login"))
			{
				resource.SetCreatedBy(TextValue());
			}
			if (KeyPathExists(path, "/created_at") && !base.IsNull())
			{
				resource.SetCreatedTime(TextValue());
			}
			if (KeyPathExists(path, "/description"))
			{
				resource.SetDescription(TextValue());
			}
			if (KeyPathExists(path, "/etag") && !base.IsNull())
			{
				resource.SetETag(TextValue());
			}
			if (KeyPathExists(path, "/expires_at") && !base.IsNull())
			{
				resource.SetExpirationTime(TextValue());
			}
			if (KeyPathExists(path, "/sha1"))
			{
				resource.SetHash(TextValue());
			}
			if (KeyPathExists(path, "/id"))
			{
				if (isVersion)
				{
					resource.SetVersionId(TextValue());
				}
				else
				{
					resource.SetId(AddIdPrefix(TextValue(), resource.GetResourceType() == 0));
				}
			}
			if (KeyPathExists(path, "/modified_by/login"))
			{
				resource.SetModifiedBy(TextValue());
			}
			if (KeyPathExists(path, "/modified_at"))
			{
				resource.SetModifiedTime(TextValue());
			}
			if (KeyPathExists(path, "/name"))
			{
				resource.SetName(TextValue());
			}
			if (KeyPathExists(path, "/owned_by/login"))
			{
				resource.SetOwner(TextValue());
			}
			if (KeyPathExists(path, "/parent/id"))
			{
				resource.SetParentId(AddIdPrefix(TextValue(), false));
			}
			if (KeyPathExists(path, "/purged_at") && !base.IsNull())
			{
				resource.SetPurgeTime(TextValue());
			}
			if (KeyPathExists(path, "/shared_link") && !base.IsNull())
			{
				if (KeyPathExists(path, "/shared_link/url"))
				{
					resource.SetSharedLinkUrl(TextValue());
				}
				if (KeyPathExists(path, "/shared_link/effective_access"))
				{
					resource.SetSharedLinkAccess(ParseSharedLinkAccess(TextValue()));
				}
				if (KeyPathExists(path, "/shared_link/permissions/can_download"))
				{
					resource.SetSharedLinkCanDownload(IsTrue());
				}
				if (KeyPathExists(path, "/shared_link/download_url") && !base.IsNull())
				{
					resource.SetSharedLinkDownloadUrl(TextValue());
				}
				if (KeyPathExists(path, "/shared_link/unshared_at") && !base.IsNull())
				{
					resource.SetSharedLinkExpiration(TextValue());
				}
				if (KeyPathExists(path, "/shared_link/is_password_enabled"))
				{
					resource.SetSharedLinkPasswordEnabled(IsTrue());
				}
			}
			if (KeyPathExists(path, "/size"))
			{
				resource.SetSize(ReadLong());
			}
			if (KeyPathExists(path, "/sync_state"))
			{
				resource.SetSyncState(ParseSyncState(TextValue()));
			}
			if (KeyPathExists(path, "/tags"))
			{
				PathSegments tags = new PathSegments();
				ReadArrayInto(tags);
				JoinInto(tags, ",", type);
				resource.SetTags(type.GetText());
			}
			// Any status other than "active" marks the resource deleted, which DeleteResource uses
			// to choose the trash URL.
			if (KeyPathExists(path, "/item_status"))
			{
				resource.SetDeleted(Compare("active", TextValue()) != 0);
			}
			if (KeyPathExists(path, "/trashed_at") && !base.IsNull())
			{
				resource.SetTrashedTime(TextValue());
			}
			if (KeyPathExists(path, "/file_version/id"))
			{
				resource.SetVersionId(TextValue());
			}
		}

		/// <summary>
		/// Takes the top-level id, or the first entry's id for list-shaped responses, and adds the
		/// prefix; otherwise throws 600.
		/// </summary>
		private string ParseResourceId(bool isFile)
		{
			if (base.KeyExists("/json/id"))
			{
				return AddIdPrefix(TextValue(), isFile);
			}
			if (KeyPathExists("/json/entries", "/[1]/id"))
			{
				return AddIdPrefix(TextValue(), isFile);
			}
			throw new CryptoException(600, "Cannot parse resource Id from response.");
		}

		/// <summary>
		/// Reads the session status URL, its expiry and the part size, then derives bytes already
		/// sent from the processed part count: a part size of 1000 with 3 parts processed sets
		/// TransferredBytes to 3000.
		/// </summary>
		private void ParseUploadSession()
		{
			SetPath("/json/session_endpoints/status");
			uploadSessionUrl.Assign(TextValue());
			SetPath("/json/session_expires_at");
			uploadExpDate.Assign(TextValue());
			SetPath("/json/part_size");
			FragmentSize = ReadInt();
			SetPath("/json/num_parts_processed");
			TransferredBytes = FragmentSize * ReadLong();
		}

		/// <summary>
		/// "123" with isFile true yields "f:123", otherwise "d:123".
		/// </summary>
		private string AddIdPrefix(string id, bool isFile)
		{
			Scratch.Assign(isFile ? "f:" : "d:");
			Scratch.Append(id);
			return Scratch.GetText();
		}

		/// <summary>
		/// Session creation skips extraParameters and sends JSON, then loads the session details
		/// from the response.
		/// </summary>
		private void CreateUploadSession(string url, string body)
		{
			skipExtraParameters = true;
			SetContentType("application/json");
			ExecuteRequest(url, 2, body);
			ParseUploadSession();
		}

		/// <summary>
		/// Gathers the uploaded part records from every page into one comma-separated list for the
		/// commit body. Each page's raw entries array has its brackets stripped, so "[{a},{b}]"
		/// then "[{c}]" give "{a},{b},{c}". The same buffer then takes the next offset, and the
		/// loop stops when ReadNextOffset leaves it empty.
		/// </summary>
		private void GetUploadedParts(ByteBuffer parts)
		{
			ByteBuffer url = new ByteBuffer();
			RequireValue(uploadSessionUrl.GetText(), "ResumeURL must be set before attempting to retrieve list of already uploaded fragments.");
			url.Assign(uploadSessionUrl.GetText());
			url.Append("/parts");
			SetContentType("");
			parts.Clear();
			ByteBuffer buffer = new ByteBuffer();
			do
			{
				skipExtraParameters = true;
				if (buffer.Length() > 0)
				{
					AddQueryParameter("offset", buffer.GetText());
				}
				ExecuteRequest(url.GetText(), 1, "");
				Reader.SetRawMode(true);
				if (!TryRead("/json/entries", buffer))
				{
					throw new CryptoException(600, "Failed to commit resumable upload.");
				}
				buffer.Slice(buffer.IndexOf('[') + 1, buffer.LastIndexOf(']'));
				buffer.Trim();
				if (parts.Length() > 0)
				{
					parts.AppendChar(',');
				}
				parts.Append(buffer.GetText());
				ReadNextOffset(buffer);
			}
			while (buffer.Length() > 0);
		}

		/// <summary>
		/// Sends file content either as one multipart request or, when resuming or when
		/// ResumeEnabled is set and there is data, through an upload session. The session path
		/// creates the session unless resuming, hands the data to InitFragmentedUpload, lists the
		/// uploaded parts and commits them with a whole-file SHA-1 digest header. Content type,
		/// custom headers, the upload flag and the hash setting are restored in finally, and any
		/// temp file is deleted.
		/// </summary>
		private void UploadFile(CloudResource resource, bool isUpdate)
		{
			// A resume needs the session URL from an earlier attempt and is rejected with 609
			// without it.
			bool resuming = ResumeEnabled && TransferredBytes > 0;
			if (resuming && uploadSessionUrl.Length() == 0)
			{
				throw new CryptoException(609, "UploadSessionId must be set before attempting to resume an upload.");
			}
			PrepareUpload();
			ByteBuffer tempFile = new ByteBuffer();
			bool usedTempFile = false;
			long size = GetDataLength(uploadData);
			// Folders, and updates with no data, return before any request is made.
			if (resource.GetResourceType() != 0 || ((size == 0) & isUpdate))
			{
				return;
			}
			if (size > 0 || InputStream != null)
			{
				// UseTempFile decides whether data or stream content is copied to a temp file
				// first; the size is then taken from that file.
				if (UseTempFile())
				{
					GetTempFileName(tempFile);
					WriteTempFile(tempFile.GetText(), true, uploadData, InputStream);
					usedTempFile = true;
					size = GetLocalFileSize(tempFile.GetText());
				}
			}
			bool chunked = resuming || (ResumeEnabled && size > 0);
			long startPosition = -1L;
			// For a stream read directly, its current position is recorded and passed to
			// SetStartOffset, and hashing is turned off for the fragment upload.
			if (chunked && !usedTempFile && InputStream != null)
			{
				startPosition = GetStreamPosition();
			}
			bool hashEnabled = GetHashEnabled();
			ByteBuffer savedContentType = new ByteBuffer();
			ByteBuffer savedHeaders = new ByteBuffer();
			try
			{
				savedContentType.Assign(GetContentType());
				savedHeaders.Assign(GetOtherHeaders());
				ClearRequestHeaders();
				InUpload = true;
				ByteBuffer attributes = new ByteBuffer();
				if (!resuming)
				{
					ResetWriter();
					Writer.StartObject();
					if (!isUpdate)
					{
						WriteStringValue(chunked ? "file_name" : "name", resource.GetName());
					}
					if (chunked)
					{
						WriteLong("file_size", size);
						if (!isUpdate)
						{
							WriteStringValue("folder_id", StripIdPrefix(resource.GetParentId()));
						}
					}
					else
					{
						WriteValue("content_modified_at", clientModifiedTime.GetText(), 2);
						if (!isUpdate)
						{
							WriteValue("content_created_at", clientCreatedTime.GetText(), 2);
							Writer.WriteName("parent");
							Writer.StartObject();
							WriteStringValue("id", StripIdPrefix(resource.GetParentId()));
							Writer.EndObject();
						}
					}
					Writer.EndObject();
					attributes.Assign(Writer.GetOutput());
					// An update with no attributes produces "{}", which is cleared so no
					// attributes part is sent.
					if (attributes.IsEqual("{}"))
					{
						attributes.Clear();
					}
				}
				ByteBuffer url = new ByteBuffer();
				url.Assign("https://upload.box.com/api/2.0/files");
				// A resumed upload uses only the stored session URL, so the file id is not added.
				if (isUpdate && !resuming)
				{
					url.AppendFormat("/%s", StripIdPrefix(resource.GetId()));
				}
				if (chunked)
				{
					if (!resuming)
					{
						url.Append("/upload_sessions");
						CreateUploadSession(url.GetText(), attributes.GetText());
					}
					if (startPosition > -1)
					{
						SetHashEnabled(false);
					}
					InitFragmentedUpload(size, uploadData, tempFile.GetText());
					ByteBuffer headers = new ByteBuffer();
					ByteBuffer digest = new ByteBuffer();
					base.SetStartOffset(startPosition);
					ComputeSha1(null, tempFile.GetText(), hashEnabled, true, digest);
					headers.Format("Digest: sha=%s\r\n", digest.GetText());
					if (isUpdate && SafeLength(resource.GetETag()) > 0)
					{
						headers.AppendFormat("If-Match: %s\r\n", resource.GetETag());
					}
					SetOtherHeaders(headers.GetText());
					SetContentType("application/json");
					// digest is reused: once the header is formatted, it receives the uploaded
					// parts list that becomes the commit body's "parts" array.
					GetUploadedParts(digest);
					SetContentType("application/json");
					ResetWriter();
					Writer.StartObject();
					if (clientModifiedTime.Length() > 0)
					{
						Writer.WriteName("attributes");
						Writer.StartObject();
						WriteStringValue("content_modified_at", clientModifiedTime.GetText());
						Writer.EndObject();
					}
					Writer.WriteName("parts");
					Writer.StartArray();
					Writer.WriteRaw(digest.GetText());
					Writer.EndArray();
					Writer.EndObject();
					url.Assign(uploadSessionUrl.GetText());
					url.Append("/commit");
					skipExtraParameters = true;
					ExecuteRequest(url.GetText(), 2, Writer.GetOutput());
					return;
				}
				url.Append("/content");
				UploadMultipart(url.GetText(), resource.GetName(), isUpdate ? resource.GetETag() : "", attributes, tempFile.GetText());
			}
			finally
			{
				if (usedTempFile)
				{
					DeleteLocalFile(tempFile.GetText());
				}
				SetContentType(savedContentType.GetText());
				SetOtherHeaders(savedHeaders.GetText());
				InUpload = false;
				ResetRequestState();
				SetHashEnabled(hashEnabled);
			}
		}

		/// <summary>
		/// Returns -1 for a non-file id, on any CryptoException, or when the response has no size,
		/// so a failed lookup does not stop the download.
		/// </summary>
		private long GetRemoteFileSize(string fileId, string version)
		{
			long size = -1L;
			if (!IsFileId(fileId))
			{
				return size;
			}
			ByteBuffer url = new ByteBuffer();
			BuildResourceUrl("", fileId, url);
			AddQueryParameterIfSet("version", version);
			AddQueryParameter("fields", "size");
			try
			{
				ExecuteRequest(url.GetText(), 1, "");
				if (base.KeyExists("/json/size"))
				{
					return ReadLong();
				}
			}
			catch (CryptoException)
			{
			}
			return size;
		}

		/// <summary>
		/// Writes the parent when set, then either only the name or the name, description,
		/// comma-split tags and, for folders, the sync state. The request goes out with the ETag as
		/// If-Match and the default field list, skips extraParameters and restores the caller's
		/// headers.
		/// </summary>
		private void UpdateMetadata(CloudResource resource, bool nameOnly)
		{
			ByteBuffer value = new ByteBuffer();
			ResetWriter();
			Writer.StartObject();
			value.Assign(StripIdPrefix(resource.GetParentId()));
			if (value.Length() > 0)
			{
				Writer.WriteName("parent");
				Writer.StartObject();
				WriteStringValue("id", value.GetText());
				Writer.EndObject();
			}
			if (nameOnly)
			{
				WriteValue("name", resource.GetName(), 2);
			}
			else
			{
				PathSegments tags = new PathSegments();
				WriteStringValue("name", resource.GetName());
				WriteStringValue("description", resource.GetDescription());
				SplitInto(resource.GetTags(), ",", tags);
				WriteArray("tags", tags, 2);
				if (resource.GetResourceType() == 1)
				{
					FormatSyncState(resource.GetSyncState(), value);
					WriteValue("sync_state", value.GetText(), 2);
				}
			}
			Writer.EndObject();
			ByteBuffer url = new ByteBuffer();
			ByteBuffer headers = new ByteBuffer();
			ByteBuffer savedHeaders = new ByteBuffer();
			BuildResourceUrl("", resource.GetId(), url);
			savedHeaders.Assign(GetOtherHeaders());
			if (SafeLength(resource.GetETag()) > 0)
			{
				headers.Format("If-Match: %s\r\n", resource.GetETag());
			}
			try
			{
				skipExtraParameters = true;
				SetOtherHeaders(headers.GetText());
				AddQueryParameter("fields", defaultResourceFields.GetText());
				ExecuteRequest(url.GetText(), 5, Writer.GetOutput());
			}
			finally
			{
				SetOtherHeaders(savedHeaders.GetText());
				ResetRequestState();
			}
		}

		/// <summary>
		/// Builds a form body with an optional "attributes" JSON part followed by the "file" part.
		/// The file part takes its data from the first available of the temp file, InputStream, the
		/// LocalFile setting or the in-memory upload data. With UploadTempFile set, the body is
		/// written to that file, sent from it and deleted afterwards; otherwise it is built and
		/// sent from memory.
		/// </summary>
		private void UploadMultipart(string url, string fileName, string etag, ByteBuffer attributes, string tempFile)
		{
			ByteBuffer headers = new ByteBuffer();
			// With hashSimpleUploads, a SHA-1 digest of the temp file, without Base64 encoding, is
			// sent in a header.
			if (hashSimpleUploads)
			{
				ByteBuffer digest = new ByteBuffer();
				ComputeSha1(null, tempFile, false, false, digest);
				headers.Format("Content-MD5: %s\r\n", digest.GetText());
			}
			if (SafeLength(etag) > 0)
			{
				headers.AppendFormat("If-Match: %s\r\n", etag);
			}
			multipart.Reset();
			if (attributes.Length() > 0)
			{
				IAttachmentContent attributesPart = new IAttachmentContent();
				attributesPart.SetEncoding(4);
				attributesPart.SetHeaders("Content-Disposition: form-data; name=\"attributes\"\r\nContent-Type: application/json\r\n");
				attributesPart.SetData(attributes.GetBytes());
				multipart.Parts().Add(attributesPart);
			}
			IAttachmentContent filePart = new IAttachmentContent();
			if (SafeLength(tempFile) > 0)
			{
				filePart.SetFileName(tempFile);
			}
			else if (InputStream != null)
			{
				filePart.SetStream(InputStream);
			}
			else if (base.LocalFile.Size() > 0)
			{
				filePart.SetFileName(((ProviderHelper)this).GetLocalFile());
			}
			else if (uploadData.Length() > 0)
			{
				filePart.Data = uploadData.ToArray();
			}
			ByteBuffer partHeaders = new ByteBuffer();
			partHeaders.Format("Content-Disposition: form-data; name=\"file\"; filename=\"%s\"\r\nContent-Type: application/octet-stream\r\n", fileName);
			filePart.SetEncoding(4);
			filePart.SetHeaders(partHeaders.GetText());
			multipart.Parts().Add(filePart);
			bool useBodyFile = false;
			try
			{
				if (uploadTempFile.Length() > 0)
				{
					useBodyFile = true;
					multipart.SetTempFile(uploadTempFile.GetText());
					multipart.WriteToFile();
					((FtpConnectionBase)this).SetUploadFile(uploadTempFile.GetText());
				}
				else
				{
					multipart.Build();
				}
				ByteBuffer contentType = new ByteBuffer();
				contentType.Format("multipart/form-data; boundary=\"%s\"", multipart.GetBoundary());
				SetContentType(contentType.GetText());
				SetOtherHeaders(headers.GetText());
				skipExtraParameters = true;
				if (useBodyFile)
				{
					SetContentLength(GetLocalFileSize(uploadTempFile.GetText()));
					ExecuteRequest(url, 2, "");
					return;
				}
				byte[] body = multipart.ToArray();
				SetContentLength(body.Length);
				SendRequest(url, 2, body, body.Length, true);
			}
			finally
			{
				if (useBodyFile)
				{
					DeleteLocalFile(uploadTempFile.GetText());
				}
			}
		}

		/// <summary>
		/// Sends one fragment to the session URL with its byte range and Base64 SHA-1 digest, then
		/// advances TransferredBytes. With 3000 bytes done, a 1000-byte chunk and a 5000-byte file,
		/// the range reads "bytes 3000-3999/5000".
		/// </summary>
		protected internal override void UploadChunk(ByteQueue chunk, long totalSize)
		{
			skipExtraParameters = true;
			ByteBuffer digest = new ByteBuffer();
			ByteBuffer headers = new ByteBuffer();
			ComputeSha1(chunk, "", false, true, digest);
			headers.Format("Content-Range: bytes %lld-%lld/%lld\r\nDigest: sha=%s\r\n", TransferredBytes, TransferredBytes + chunk.Length() - 1, totalSize, digest.GetText());
			SetOtherHeaders(headers.GetText());
			SetContentType("application/octet-stream");
			SendRequest(uploadSessionUrl.GetText(), 5, chunk.ToArray(), chunk.Length(), true);
			TransferredBytes += chunk.Length();
		}

		/// <summary>
		/// Normalizes the URL and adds extraParameters unless they are skipped. Any query already
		/// in the URL is moved into the query parameter list, and the query is rebuilt from that
		/// list with URL-encoded names and values. A pair "a=b" becomes name a with value b; a pair
		/// with no '=' is kept with an empty value; a pair starting with '=' is dropped.
		/// </summary>
		private void BuildRequestUrl(string url, ByteBuffer result)
		{
			result.Assign(url);
			result.Normalize();
			if (!skipExtraParameters)
			{
				for (int i = 0; i < extraParameters.Count; i++)
				{
					HeaderPair parameter = (HeaderPair)extraParameters[i];
					AddQueryParameter(parameter.GetName(), parameter.GetValue());
				}
			}
			int queryStart = result.IndexOf('?');
			if (queryStart > -1)
			{
				PathSegments pairs = new PathSegments();
				SplitInto(result.SubstringFrom(queryStart + 1), "&", pairs);
				result.Slice(0, queryStart);
				ByteBuffer name = new ByteBuffer();
				ByteBuffer value = new ByteBuffer();
				for (int j = 0; j < pairs.Count(); j++)
				{
					name.Assign(pairs.Get(j));
					int separator = name.IndexOf('=');
					if (separator < 0 || separator >= name.Length() - 1)
					{
						value.Clear();
					}
					else
					{
						if (separator <= 0)
						{
							continue;
						}
						value.Assign(name.SubstringFrom(separator + 1));
						name.Slice(0, separator);
					}
					AddQueryParameter(name.GetText(), value.GetText());
				}
			}
			for (int k = 0; k < QueryParameters.Count; k++)
			{
				HeaderPair parameter = (HeaderPair)QueryParameters[k];
				result.AppendChar((k > 0) ? '&' : '?');
				result.AppendUrlEncoded(parameter.GetName());
				result.AppendChar('=');
				result.AppendUrlEncoded(parameter.GetValue());
			}
		}

		/// <summary>
		/// A negative length means the whole body. When an authorization token exists and no user
		/// agent was set explicitly, the access token is refreshed if GetResponseParams returns
		/// true, and the base user agent is set from GetAuthorizationCode.
		/// </summary>
		protected internal override void SendRequest(string url, int method, byte[] body, int length, bool readResponse)
		{
			if (length < 0)
			{
				length = body.Length;
			}
			if (oauth.HasAuthorizationToken() && userAgent.Length() == 0)
			{
				if (oauth.GetResponseParams())
				{
					oauth.RefreshAccessToken(false);
				}
				base.SetUserAgent(oauth.GetAuthorizationCode());
			}
			ByteBuffer fullUrl = new ByteBuffer();
			ByteBuffer savedContentType = new ByteBuffer();
			try
			{
				// The saved type is restored in finally only when it was non-empty.
				if (clearContentType)
				{
					savedContentType.Assign(GetContentType());
					SetContentType("");
				}
				BuildRequestUrl(url, fullUrl);
				SetRequestUrl(fullUrl.GetText());
				SetRequestBody(body, 0, length);
				Transmit(method, readResponse);
			}
			finally
			{
				if (savedContentType.Length() > 0)
				{
					SetContentType(savedContentType.GetText());
				}
				// Headers survive while InUpload is set, so every request of an upload keeps the
				// digest and If-Match headers.
				if (!InUpload)
				{
					ClearRequestHeaders();
				}
				FinishRequest();
				ResetRequestState();
			}
		}

		/// <summary>
		/// Skipped while fetchingResource, so FetchResource can retry with the same query
		/// parameters; otherwise this class's per-request flags and the base state are cleared.
		/// </summary>
		protected internal override void ResetRequestState()
		{
			if (!fetchingResource)
			{
				clearContentType = false;
				skipExtraParameters = false;
				base.ResetRequestState();
			}
		}

		/// <summary>
		/// Parses the error body into "Server Error [code]: message", or a fixed text if parsing
		/// fails, and maps it to an exception code. Authorization and permission errors give 603,
		/// "[trashed]" gives 702 (which FetchResource retries), and anything else gives 600.
		/// </summary>
		protected internal override void ThrowResponseError(ByteBuffer response)
		{
			ByteBuffer message = new ByteBuffer();
			base.ResetReader();
			try
			{
				Reader.Load(response.GetText());
				Reader.Parse();
				Reader.Select("/json/code");
				message.Format("Server Error [%s]", TextValue());
				if (base.KeyExists("/json/message"))
				{
					message.AppendFormat(": %s", TextValue());
				}
			}
			catch (System.Exception)
			{
				message.Assign("Unable to parse the response error from the received data.");
			}
			if (message.Contains("unauthorized") || message.Contains("invalid_grant") || message.Contains("access_denied_insufficient_permissions"))
			{
				throw new CryptoException(603, message.GetText());
			}
			if (message.Contains("[trashed]"))
			{
				throw new CryptoException(702, message.GetText());
			}
			throw new CryptoException(600, message.GetText());
		}

		/// <summary>
		/// Progress is forwarded only when an event handler exists; otherwise it is dropped.
		/// </summary>
		public override void NotifyProgress(int direction, int percent, bool[] cancel)
		{
			if (eventHandler != null)
			{
				eventHandler.NotifyProgress(direction, percent, cancel);
			}
		}

		public void NotifyResourceEvent(string id, string name, int type, string arg1, string arg2, string arg3)
		{
			if (eventHandler != null)
			{
				eventHandler.NotifyResourceEvent(id, name, type, arg1, arg2, arg3);
			}
		}

		public void NotifyResourceChanged(string id, string name, string description, int type, string createdTime, string modifiedTime, long size, string hash, string etag, string owner, bool deleted, string versionId)
		{
			if (eventHandler != null)
			{
				eventHandler.NotifyResourceChanged(id, name, description, type, createdTime, modifiedTime, size, hash, etag, owner, deleted, versionId);
			}
		}
	}
}
