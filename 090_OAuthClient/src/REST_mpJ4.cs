/*
 * Implements storage back ends behind one IStorage contract: Google Drive through its v3 REST API,
 * plain HTTP and HTTPS requests, Amazon S3 listing and downloads, and local folders, plus two
 * wrappers that add recursive listing or turn a move into copy then delete. Each provider is built
 * from a ConnectionContext that supplies settings, the token and the logger, and an
 * HttpResponseHandler that receives downloaded content. OpenRead pushes data into that handler,
 * and ListItems returns a FilteredNodeList of StorageItem entries. Close and Finish act on the
 * handler and on any request or stream held in a field, and find one only after an earlier call
 * has stored it. CallbackSinkBase supplies empty virtual callbacks so a subclass overrides only
 * the notifications it needs.
 */
namespace OAuthClient
{
	using System;
	using EvdeFen.Sql;
	using MelmeTro;

	internal partial class GoogleDriveProvider : StorageBase, IStorage
	{
		/// <summary>
		/// Connection settings used by every request: the settings item holding "token", the
		/// attributes read in ListItems, and the logger.
		/// </summary>
		private readonly ConnectionContext conn;
		/// <summary>
		/// Receives file content in OpenRead; Close and Finish skip it when it is null.
		/// </summary>
		private readonly HttpResponseHandler itData;
		/// <summary>
		/// Helper built on the same connection; it resolves items to their "GoogleDriveInternalId",
		/// lists folders and downloads files.
		/// </summary>
		private readonly GoogleDriveSource gDriveClient;

		public GoogleDriveProvider(ConnectionContext conn, HttpResponseHandler itData)
		{
			this.conn = conn;
			this.itData = itData;
			this.gDriveClient = new GoogleDriveSource(conn);
		}

		/// <summary>
		/// Only the GoogleDrive connection type is served by this provider.
		/// </summary>
		public static ConnectionType[] SupportedKinds()
		{
			return new ConnectionType[] { ConnectionType.GoogleDrive };
		}

		/// <summary>
		/// The item is enriched first, so the "GoogleDriveInternalId" attribute passed to
		/// DownloadFile exists before the download starts.
		/// </summary>
		public void OpenRead(StorageItem item)
		{
			item = gDriveClient.EnrichNodeInfo(item, false);
			gDriveClient.DownloadFile(item.l(), item.c("GoogleDriveInternalId"), itData, conn.GetConnection());
		}

		public FilteredNodeList ListItems(StorageItem folder)
		{
			// Depth is 0 unless IncludeSubdirectories is true; then DirectoryRetrievalDepth is
			// used, with -1 when it is not set. For example, IncludeSubdirectories=false with
			// DirectoryRetrievalDepth=3 still gives 0.
			int depth = conn.GetBoolAttribute("IncludeSubdirectories", false) ? conn.GetIntAttribute("DirectoryRetrievalDepth", -1) : 0;
			return gDriveClient.ListFolder(folder.l(), depth);
		}

		/// <summary>
		/// Never throws: when Tk is true for the resolved id no request is sent, and any exception
		/// is logged and turned into false.
		/// </summary>
		public bool Delete(StorageItem item)
		{
			try {
				string fileId = gDriveClient.EnrichNodeInfo(item, false).c("GoogleDriveInternalId");
				if (StringUtil2.Tk(fileId)) {
					return false;
				}

				// supportsAllDrives=true lets the request reach items on shared drives as well as
				// in My Drive.
				HttpRequestProcessor deleteRequest = new HttpRequestProcessor(CreateRequest(conn.GetConnection(), "/files/" + fileId + "?supportsAllDrives=true", conn.GetItem()));
				deleteRequest.E();
				return UriParser.IsSuccessStatus(deleteRequest.ka());
			} catch (Exception e) {
				UriParser.LogError(conn.GetLogger(), e);
			}
			return false;
		}

		/// <summary>
		/// Re-parents the file rather than copying it, so the item keeps its Drive id. The
		/// destination check throws with a message that demands a folder. The source is enriched
		/// with the flag set to true because its "Parents" attribute is read afterwards; the
		/// destination is enriched with false and only its id is used.
		/// </summary>
		public void Move(StorageItem source, StorageItem destination)
		{
			if (destination.N()) {
				throw new TimeParseException("[GDrive Storage][MOVE] The destination path, " + destination.l() + " must point to a folder.");
			}

			source = gDriveClient.EnrichNodeInfo(source, true);
			string newParentId = gDriveClient.EnrichNodeInfo(destination, false).c("GoogleDriveInternalId");

			string movePath = "/files/" + source.c("GoogleDriveInternalId");
			ItemList<NameValuePair> queryParams = new ItemList<NameValuePair>();
			queryParams.Add(new NameValuePair("supportsAllDrives", "true"));
			queryParams.Add(new NameValuePair("addParents", newParentId));
			// removeParents takes the source's current parents so the file leaves its old folder
			// instead of showing up in both.
			queryParams.Add(new NameValuePair("removeParents", source.c("Parents")));
			movePath += ProviderUtilities.BuildQueryString(queryParams);

			HttpRequestProcessor moveRequest = new HttpRequestProcessor(CreateRequest(conn.GetConnection(), movePath, conn.GetItem()));
			moveRequest.o();
		}

		/// <summary>
		/// Upload always throws for this storage.
		/// </summary>
		public void Upload(StorageItem item, BinaryValue content)
		{
			throw new TimeParseException("The 'UPLOAD' operation is not supported for this storage.");
		}

		/// <summary>
		/// When g() is true for the source, the folder branch runs: it creates a folder of the same
		/// name under the destination, lists the source's direct children (depth 0), copies every
		/// entry for which N() is true in one batch request, and then recurses into each remaining
		/// child with the new folder as destination. In every other case a single CopyFile call
		/// handles the item.
		/// </summary>
		public void Copy(StorageItem sourceFolder, StorageItem destinationFolder)
		{
			if (sourceFolder.g()) {
				if (destinationFolder.N()) {
					throw new TimeParseException("[GDrive Storage][COPY] The destination path, " + destinationFolder.l() + " must point to a folder.");
				}

				sourceFolder = gDriveClient.EnrichNodeInfo(sourceFolder, false);
				string destinationParentFolderId = gDriveClient.EnrichNodeInfo(destinationFolder, false).c("GoogleDriveInternalId");
				// The new folder is created before any child is copied because its id is the
				// parent named in every copy request below.
				StorageItem newFolder = CreateFolder(sourceFolder.V(), destinationParentFolderId);

				try {
					FilteredNodeList childFilesAndFolders = gDriveClient.ListFolder(sourceFolder.l(), 0);

					ItemList<StorageItem> files = new ItemList<StorageItem>();
					ItemList<StorageItem> folders = new ItemList<StorageItem>();

					// Splits the direct children into two lists by N(), so files go out in one
					// batch and folders are handled by recursion.
					using (ItemEnumerator<StorageItem> listener1 = childFilesAndFolders.a()) {
						while (listener1.MoveNext()) {
							StorageItem current = listener1.Current;
							if (current.N()) {
								files.Add(current);
							} else {
								folders.Add(current);
							}
						}
					}

					// Files at this level are copied before recursion, so a batch error stops the
					// copy before any subfolder is created.
					BatchCopyFiles(newFolder, files);

					using (ItemEnumerator<StorageItem> listener2 = folders.a()) {
						while (listener2.MoveNext()) {
							StorageItem current = listener2.Current;
							// The destination passed down is the StorageItem built in
							// CreateFolder, which carries only the new folder's
							// "GoogleDriveInternalId".
							this.Copy(current, newFolder);
						}
					}
				} catch (MelmeTro.MIRORELException e) {
					// Removes the partly filled copy; Delete returns false instead of throwing, so
					// a cleanup failure does not replace the copy error raised next. Only
					// MIRORELException reaches this cleanup; any other exception type leaves
					// newFolder in place and propagates.
					Delete(newFolder);
					throw new TimeParseException("[GDrive Storage][COPY] Failed to copy from \"" + sourceFolder.l() + "\" to \"" + destinationFolder.l() + "\".\r\n" + StringUtil2.wZ(e));
				}
			} else {
				CopyFile(sourceFolder, destinationFolder);
			}
		}

		/// <summary>
		/// Creates a folder under one parent and returns a StorageItem whose only attribute set
		/// here is the new folder's Drive id, read from /json/id in the JSON response.
		/// </summary>
		private StorageItem CreateFolder(string newFolderName, string destinationParentFolderId)
		{
			HttpRequestProcessor createMessage = new HttpRequestProcessor(CreateRequest(conn.GetConnection(), "/files?supportsAllDrives=true", conn.GetItem()));

			JsonPathWriter payloadWriter = new JsonPathWriter();
			payloadWriter.AddPathWithType("json/name", newFolderName, JsonNodeKind<EmptyMarker>.F);
			// This MIME type is the value Drive uses to mark an item as a folder rather than a
			// file.
			payloadWriter.AddPathWithType("json/mimeType", "application/vnd.google-apps.folder", JsonNodeKind<EmptyMarker>.F);
			payloadWriter.AddPathWithType("json/parents[0]", destinationParentFolderId, JsonNodeKind<EmptyMarker>.F);
			createMessage.P(payloadWriter.ToString());

			string response = new EventAdapter().Y(createMessage);

			// The "/json/..." paths address fields of the JSON response under a "json" root,
			// matching the "json/..." paths used when building the payload.
			FormattedFileParser xmlWriter = new FormattedFileParser();
			xmlWriter.u(true);

			xmlWriter.E(response);
			xmlWriter.x();

			xmlWriter.OU("/json/id");
			string createdFolderId = StringUtil2.LV(xmlWriter.dp(), true);

			StorageItem newFolder = new StorageItem(ConnectionType.GoogleDrive, null, newFolderName, false);
			newFolder.x("GoogleDriveInternalId", createdFolderId);

			return newFolder;
		}

		/// <summary>
		/// Copies one file with files/{id}/copy, giving the destination's Drive id as the only
		/// parent in the JSON body.
		/// </summary>
		private void CopyFile(StorageItem sourceFile, StorageItem destinationFolder)
		{
			string fileId = gDriveClient.EnrichNodeInfo(sourceFile, false).c("GoogleDriveInternalId");
			string parentFolderId = gDriveClient.EnrichNodeInfo(destinationFolder, false).c("GoogleDriveInternalId");

			string copyPath = "/files/" + fileId + "/copy?supportsAllDrives=true";
			HttpRequestProcessor copyFileRequest = new HttpRequestProcessor(CreateRequest(conn.GetConnection(), copyPath, conn.GetItem()));
			copyFileRequest.P("{\"parents\":[\"" + parentFolderId + "\"]}");
			copyFileRequest.a();
		}

		/// <summary>
		/// Builds one multipart/mixed body for Drive's batch endpoint, with one part per file; each
		/// part is a complete embedded POST to files/{id}/copy carrying its own Authorization
		/// header and JSON body. After sending, every response part is parsed and the first one
		/// holding both an error code and a message throws. An empty list sends a body containing
		/// only the closing delimiter.
		/// </summary>
		private void BatchCopyFiles(StorageItem destFolder, ItemList<StorageItem> fileList)
		{
			// Whether or not to use (or generate) test files instead of making actual HTTP requests
			bool useTestFile = !StringUtil2.Tk(StringUtil2.kq(conn.GetConnectionProperty("HTTPTestFile"), conn.GetConnectionProperty("GenerateHTTPTestFile")));

			MelmeTro.MIRORELItem connProps = conn.GetItem();

			HttpRequestSettings batchCopyFileConnection = CreateRequest(conn.GetConnection(), "", conn.GetItem());
			batchCopyFileConnection.SetUrl("https://www.googleapis.com/batch/drive/v3");
			// In test mode the boundary is the fixed text "guid", so the generated request body is
			// the same on every run; otherwise it comes from q().
			string boundary = useTestFile ? "guid" : StringUtil2.q();
			// The header's boundary must equal the delimiters written into the body: each part
			// opens with "--batch_" plus the boundary, and the body ends with that delimiter
			// followed by "--".
			batchCopyFileConnection.SetContentType("multipart/mixed; boundary=batch_" + boundary);

			string destFolderId = destFolder.c("GoogleDriveInternalId");

			// Parts are numbered from 1 in list order; three files get content-id 1, 2 and 3.
			int contentIdCounter = 1;
			// Each embedded request is a separate HTTP request inside the batch, so the bearer
			// token is written into every part.
			string token = connProps.GetAttr("token");

			TextBuilder2 sb = new TextBuilder2();
			using (ItemEnumerator<StorageItem> iterator = fileList.a()) {
				while (iterator.MoveNext()) {
					StorageItem current = iterator.Current;

					// Every part uses the same parent metadata; its Content-Length is computed
					// from this string, so it follows the length of destFolderId.
					string newParentMetadata = "{\"parents\":[\"" + destFolderId + "\"]}";

					sb.nwd("--batch_").nwd(boundary).nwd("\r\n")
				  .nwd("Content-Type: application/http\r\n" + "Content-Transfer-Encoding: binary\r\n" + "content-id: ").nwd(contentIdCounter++).nwd("\r\n\r\n")
				  .nwd("POST https://www.googleapis.com/drive/v3/files/").nwd(current.c("GoogleDriveInternalId")).nwd("/copy?supportsAllDrives=true\r\n")
				  .nwd("Authorization: Bearer ").nwd(token).nwd("\r\n")
				  .nwd("Content-Length: ").nwd(StringUtil2.wk(newParentMetadata).Length).nwd("\r\n")
				  .nwd("Content-Type: application/json; charset=UTF-8\r\n\r\n")
				  .nwd(newParentMetadata).nwd("\r\n");
				}
			}
			// The delimiter ending with "--" marks the last part and closes the batch.
			sb.nwd("--batch_").nwd(boundary).nwd("--\r\n");

			HttpRequestProcessor batchCopyFileRequest = new HttpRequestProcessor(batchCopyFileConnection);
			batchCopyFileRequest.P(sb.ToString());
			string response = new EventAdapter().Y(batchCopyFileRequest);
			MultipartReader resSet = new MultipartReader();
			resSet.o("Content-Type: " + batchCopyFileRequest.kj());
			resSet.a(response);
			resSet.E();

			// Each response part begins with HTTP headers, so the JSON is taken from the first "{"
			// onward; if a part has no "{", IndexOf yields -1 and that value is what S receives.
			for (int i = 0; i < resSet.c(); i++) {
				string content = resSet.V(i);
				string json = StringHelper.S(content, content.IndexOf("{"));

				FormattedFileParser xmlWriter = new FormattedFileParser();
				xmlWriter.u(true);
				xmlWriter.E(json);
				xmlWriter.x();

				// A part counts as failed only when both error fields are present. The first
				// failed part throws, later parts are not inspected, and copies made by earlier
				// parts remain in the destination.
				if (xmlWriter.OT("/json/error/code") && xmlWriter.OT("/json/error/message")) {
					xmlWriter.OU("/json/error/code");
					string errorCode = StringUtil2.LV(xmlWriter.dp(), true);

					xmlWriter.OU("/json/error/message");
					string errorMessage = StringUtil2.LV(xmlWriter.dp(), true);

					throw new MelmeTro.MIRORELException(errorCode, errorMessage);
				}
			}
		}

		/// <summary>
		/// Close calls j() on the handler when one is set, then CloseDownloader; Finish below calls
		/// GetCapturedHeaders and StopDownloader instead.
		/// </summary>
		public void Close()
		{
			if (itData != null) {
				itData.j();
			}

			gDriveClient.CloseDownloader();
		}

		public void Finish()
		{
			if (itData != null) {
				itData.GetCapturedHeaders();
			}

			gDriveClient.StopDownloader();
		}

		/// <summary>
		/// Shared request setup for Drive calls: the v3 base URL plus resourcePath appended
		/// unchanged (for example "/files/abc?supportsAllDrives=true"), a bearer token from the
		/// settings' "token" attribute, a JSON content type, and error paths so failed responses
		/// report Drive's own error message and code. BatchCopyFiles replaces the URL and content
		/// type after calling this.
		/// </summary>
		protected internal static HttpRequestSettings CreateRequest(IDataConnection conn, string resourcePath, MelmeTro.MIRORELItem settings)
		{
			HttpRequestSettings createMessage = new HttpRequestSettings(settings, conn.GetLogger());

			createMessage.SetUrl("https://www.googleapis.com/drive/v3" + resourcePath);
			createMessage.SetAuthorization("Bearer " + settings.GetAttr("token"));
			createMessage.SetContentType("application/json");

			createMessage.AddErrorMessagePath("/json/error/message");
			createMessage.AddErrorCodePath("/json/error/code");

			return createMessage;
		}
	}

	/// <summary>
	/// Lists one directory by running a ListStatus operation through the context with this object
	/// as the callback; FireItem then adds one StorageItem per returned row. basePath and fileList
	/// are fields filled by ListDirectory, so one instance serves one listing at a time.
	/// </summary>
	internal class GoogleDriveFileLister : MelmeTro.MIRORELCallback
	{
		private FilteredNodeList fileList;
		private string basePath;

		public FilteredNodeList ListDirectory(ConnectionContext conn, string path, string baseURL)
		{
			basePath = path;

			fileList = UriParser.BuildFileFilter(conn);

			MelmeTro.MIRORELItem props = conn.GetItem();
			props.SetAttr("baseurl", baseURL);
			// An empty path is requested as "/", while basePath itself stays empty, so child names
			// are added without a prefix.
			props.SetAttr("Path", basePath.Length == 0 ? "/" : basePath);
			// Each /json/FileStatuses/FileStatus element of the response becomes one call to
			// FireItem.
			props.SetAttr("repeatelementxpath", "/json/FileStatuses/FileStatus");

			// The slash is added after the Path attribute is set, so the request path is unchanged
			// while child paths get a separator: "data" with child "x" gives "data/x".
			if (!StringUtil2.Tk(basePath) && !basePath.EndsWith("/")) {
				basePath += '/';
			}

			conn.GetContext().Call(new GetOperation2(OperationNames.OperationKind.ListStatus), props, this);

			return fileList;
		}

		public void FireItem(MelmeTro.MIRORELItem item)
		{
			string name = item.GetAttr("pathSuffix");
			bool isFile = StringUtil2.kC(item.GetAttr("type"), "FILE");

			// A row is skipped only when its type is "FILE" and Tk is true for its name; any other
			// row is added. -1L is the fallback passed to kS for the modification time.
			if (!isFile || !StringUtil2.Tk(name)) {
				fileList.Add(new StorageItem(ConnectionType.WebHdfs, basePath + name, name, isFile, StringUtil2.kS(item.GetAttr("modificationtime"), -1L)));
			}
		}
	}

	internal partial class HttpProvider : StorageBase, IStorage
	{
		/// <summary>
		/// The request most recently sent by SendRequest; Delete reads from it, and Close and
		/// Finish skip it while it is still null.
		/// </summary>
		private HttpRequestProcessor request;
		private readonly ConnectionContext conn;
		private readonly HttpResponseHandler responseHandler;

		public HttpProvider(ConnectionContext conn, HttpResponseHandler itData)
		{
			this.conn = conn;
			responseHandler = itData;
		}

		/// <summary>
		/// The "method" attribute, GET by default, is upper-cased so "post" becomes "POST" and
		/// matches the upper-case comparisons in the helpers below.
		/// </summary>
		public void OpenRead(StorageItem item)
		{
			SendRequest(conn.GetAttributeOrDefault("method", "GET").ToUpper(), item.l());
		}
		/// <summary>
		/// Makes no network call: the list always holds one entry named "streamedtable" whose path
		/// is the item's l() value with StripRootPrefix applied.
		/// </summary>
		public FilteredNodeList ListItems(StorageItem item)
		{
			FilteredNodeList list = UriParser.BuildFileFilter(conn);
			list.Add(new StorageItem(conn.GetConnectionType(), PathResolver.StripRootPrefix(item.l()), "streamedtable", true));
			return list;
		}
		/// <summary>
		/// Depends on SendRequest storing this.request before its ka() value is read; any exception
		/// is logged and gives false.
		/// </summary>
		public bool Delete(StorageItem item)
		{
			try
			{
				SendRequest("DELETE", item.l());
				return UriParser.IsSuccessStatus(this.request.ka());
			}
			catch (Exception e)
			{
				UriParser.LogError(conn.GetLogger(), e);
			}
			return false;
		}
		public void Close()
		{
			if (this.responseHandler != null)
			{
				this.responseHandler.j();
			}
			if (this.request != null)
			{
				this.request.j();
			}
		}
		/// <summary>
		/// Copy, Move and Upload always throw for this storage.
		/// </summary>
		public void Copy(StorageItem source, StorageItem destination)
		{
			throw new TimeParseException("The 'COPY' operation is not supported for this storage.");
		}
		public void Move(StorageItem source, StorageItem destination)
		{
			throw new TimeParseException("The 'MOVE' operation is not supported for this storage.");
		}
		public void Upload(StorageItem item, BinaryValue content)
		{
			throw new TimeParseException("The 'UPLOAD' operation is not supported for this storage.");
		}
		public void Finish()
		{
			if (this.responseHandler != null)
			{
				this.responseHandler.GetCapturedHeaders();
			}
			if (this.request != null)
			{
				this.request.Y();
			}
		}

		public static ConnectionType[] SupportedKinds()
		{
			return new ConnectionType[] { ConnectionType.Http, ConnectionType.Https };
		}

		/// <summary>
		/// Returns true when any setting refers to local content: the "data" attribute, a Kerberos
		/// keytab or ticket cache, an SSL server or client certificate for which cT is also true,
		/// or a local file. Every check returns true at once, so their order does not change the
		/// result.
		/// </summary>
		private bool UsesLocalResources(HttpRequestSettings settings)
		{
			if (!StringUtil2.Tk(conn.GetAttribute("data"))) {
				return true;
			}

			if (!StringUtil2.Tk(settings.GetKerberosKeytabFile())) {
				return true;
			}

			if (!StringUtil2.Tk(settings.GetKerberosTicketCache())) {
				return true;
			}

			if (!StringUtil2.Tk(settings.GetSslCertificate()) && StringUtil2.cT(settings.GetSslCertificate())) {
				return true;
			}

			if (!StringUtil2.Tk(settings.GetSslClientCertificate()) && StringUtil2.cT(settings.GetSslClientCertificate())) {
				return true;
			}

			if (!StringUtil2.Tk(settings.GetLocalFile())) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// The steps depend on each other: the content type is resolved first because EncodeBody
		/// uses it to decide on form encoding, the encoded parameters feed both the payload choice
		/// and BuildRequest, and the handler is attached before V(method) runs. version defaults to
		/// "Disabled", so BuildRequest skips the OAuth branch unless it is set to "1.0" or "2.0".
		/// </summary>
		private void SendRequest(string method, string resourcePath)
		{
			string version = conn.GetAttributeOrDefault("version", "Disabled");

			string token = conn.GetAttribute("token");
			string data = conn.GetAttribute("data");

			string contentType = ResolveContentType(method, conn.GetAttribute("contenttype"));

			string parameterString = EncodeBody(method, version, data, contentType);
			// With these arguments, GET returns the raw data when it is set, POST, PUT and PATCH
			// return the encoded parameterString, and DELETE or any other method returns null.
			string body = this.SelectPayload(method, data, parameterString);

			HttpRequestSettings settings = this.BuildRequest(method, resourcePath, contentType, version, token, parameterString, body);

			this.request = new HttpRequestProcessor(settings);

			this.request.B(this.responseHandler);

			// Form variables are used only when there is no body, the accept encoding is
			// "multipartformdata" and at least one formvarname exists; two names with one value
			// throws.
			if (!StringUtil2.Tk(body))
			{
				this.request.P(body);
			}
			else if (settings.GetAcceptEncoding() != null && settings.GetAcceptEncoding().Equals("multipartformdata") && conn.GetAttributeCount("formvarname") > 0)
			{
				int varNameCount = conn.GetAttributeCount("formvarname");
				int varValCount = conn.GetAttributeCount("formvarvalue");

				if (varNameCount != varValCount) {
					throw new TimeParseException("Mismatch between formvarname and formvarvalue parameters.");
				}

				for (int i = 0; i < varNameCount; i++)
				{
					string varname = conn.GetAttributeAt("formvarname", i);
					string varvalue = conn.GetAttributeAt("formvarvalue", i);

					this.request.D(varname, varvalue);
				}
			}

			this.request.V(method);
		}

		/// <summary>
		/// Applies a 10,000,000-byte transfer limit and the first "errormsgxpath" entry. For GET
		/// and DELETE the encoded parameters are joined to the URL with '&amp;' when a '?' appears
		/// after index 0 and with '?' otherwise; "a/b?x=1" plus "y=2" becomes "a/b?x=1&amp;y=2". It
		/// then signs with OAuth or, failing that, with AWS keys, and records disk I/O when local
		/// resources are involved.
		/// </summary>
		public HttpRequestSettings BuildRequest(string requestMethod, string resourcePath, string contentType, string version, string auth_token, string parameterString, string data)
		{
			HttpRequestSettings createMessage = new HttpRequestSettings(conn.GetItem(), conn.GetLogger());
			createMessage.SetTransferDataLimitBytes(10000000);

			createMessage.SetUrl(resourcePath);
			createMessage.SetAccept(conn.GetAttributeOrDefault("accept", ""));
			createMessage.AddErrorMessagePath(conn.GetAttributeAt("errormsgxpath", 0));

			if (requestMethod.Equals("GET") || requestMethod.Equals("DELETE"))
			{
				if (parameterString.Length > 0)
				{
					if (resourcePath.IndexOf('?') > 0)
					{
						resourcePath = resourcePath + '&' + parameterString;
					}
					else
					{
						resourcePath = resourcePath + '?' + parameterString;
					}
				}
				createMessage.SetUrl(resourcePath);
			}

			createMessage.SetContentType(contentType);

			// oauthApplied keeps OAuth and AWS signing mutually exclusive, with OAuth tried first.
			bool oauthApplied = false;

			// Apply OAuth if specified.
			if (!StringUtil2.Tk(version))
			{
				// OAuth is applied only for version "1.0" or "2.0" with a token present and an
				// auth scheme other than "None"; the signature covers resourcePath after the query
				// was appended, so for GET and DELETE it matches the URL actually sent.
				if (version.Equals("1.0") || version.Equals("2.0"))
				{
					if (!StringUtil2.Tk(auth_token) && !StringUtil2.kC(conn.GetAttribute(StateFieldnames.AUTH_SCHEME), "None"))
					{
						OAuthSettings oauth = OAuthSettings.CreateFromContext(conn.GetContext());
						oauth.SessionKey(contentType);

						// kq falls back to "HMAC-SHA1" when "sign_method" gives no value.
						oauth.SignatureMethod(StringUtil2.kq(conn.GetAttribute("sign_method"), "HMAC-SHA1"));
						oauth.SessionKey(contentType);

						oauth.PendingValue(conn.GetAttribute("custom_token_type"));
						// The body is handed to OAuth only when the encoded parameter string is
						// non-empty.
						if (parameterString.Length > 0)
						{
							oauth.PostData(data);
						}

						createMessage.SetAuthorization(OAuthSignatureBuilder.W(oauth, requestMethod, resourcePath));
						oauthApplied = true;
					}
				}
			}

			// AWS signing needs both AccessKey and SecretKey, and a null body is signed as an
			// empty string.
			if (!oauthApplied && !StringUtil2.Tk(conn.GetAttribute("AccessKey")) && !StringUtil2.Tk(conn.GetAttribute("SecretKey")))
			{
				if (data != null)
				{
					AwsSigner.ApplySignature(createMessage, conn.GetAttribute("AccessKey"), conn.GetAttribute("SecretKey"), resourcePath, requestMethod, data);
				}
				else
				{
					AwsSigner.ApplySignature(createMessage, conn.GetAttribute("AccessKey"), conn.GetAttribute("SecretKey"), resourcePath, requestMethod, "");
				}
			}

			if (!StringUtil2.Tk(data) && data.StartsWith("file://") || this.UsesLocalResources(createMessage))
			{
				conn.GetConnection().D(OperationKinds.DiskIoKeyword, "ReadFromLocalFile");
			}

			return createMessage;
		}

		/// <summary>
		/// When Tk is true for postData, a parameter string is built for any method:
		/// customurlparams first, then '&amp;' and the output of BuildQueryStringCore for the
		/// paramname and paramvalue pairs. Otherwise, for POST, PUT and PATCH, form-urlencoded data
		/// is encoded (TZ for OAuth 1.0, Tq for the rest) unless encodepostdata is false, and any
		/// other content type is copied as is. Other methods that carry data return an empty
		/// string.
		/// </summary>
		public string EncodeBody(string requestMethod, string version, string postData, string contentType)
		{
			// kd is given true as the fallback, so encodepostdata is on unless set otherwise.
			bool encode = StringUtil2.kd(conn.GetAttribute("encodepostdata"), true);

			TextBuilder2 sb = new TextBuilder2();

			if (StringUtil2.Tk(postData))
			{
				if (!StringUtil2.Tk(conn.GetAttribute("customurlparams")))
				{
					sb.nwd(conn.GetAttribute("customurlparams"));
				}

				if (conn.GetAttributeCount("paramname") > 0)
				{
					int nameCount = conn.GetAttributeCount("paramname");
					int valueCount = conn.GetAttributeCount("paramvalue");

					// Names and values are paired by index, so the counts must match; three names
					// with two values throws.
					if (nameCount != valueCount) {
						throw new TimeParseException("Mismatch between paramname and paramvalue parameters.");
					}

					ItemList<NameValuePair> paramKeyVals = new ItemList<NameValuePair>();

					bool oauth1 = !StringUtil2.Tk(version) && version.Equals("1.0");
					for (int i = 0; i < nameCount; i++)
					{
						string pname = conn.GetAttributeAt("paramname", i);
						string pvalue = conn.GetAttributeAt("paramvalue", i);

						NameValuePair nameVal = new NameValuePair(pname, pvalue);
						paramKeyVals.Add(nameVal);
					}

					string handledParams = ProviderUtilities.BuildQueryStringCore(paramKeyVals, true, false, oauth1);

					if (!StringUtil2.Tk(handledParams))
					{
						// '&' is written only when customurlparams already added text, so the
						// result never begins with a separator.
						if (sb.t() > 0)
						{
							sb.nwd("&");
						}

						sb.nwd(handledParams);
					}
				}
			}
			else if (requestMethod.Equals("POST") || requestMethod.Equals("PUT") || requestMethod.Equals("PATCH"))
			{
				if (encode && contentType != null && contentType.Equals("application/x-www-form-urlencoded"))
				{
					if (!StringUtil2.Tk(version) && version.Equals("1.0"))
					{
						sb.nwd(StringUtil2.TZ(postData));
					}
					else
					{
						sb.nwd(StringUtil2.Tq(postData));
					}
				}
				else
				{
					sb.nwd(postData);
				}
			}

			return sb.ToString();
		}

		private string SelectPayload(string requestMethod, string version, string data)
		{
			if (requestMethod.Equals("GET") && !StringUtil2.Tk(version))
			{
				return version;
			}
			else if (requestMethod.Equals("POST") || requestMethod.Equals("PUT") || requestMethod.Equals("PATCH"))
			{
				return data;
			}
			return null;
		}

		/// <summary>
		/// POST, PUT and PATCH with no content type get form-urlencoded, which in turn makes
		/// EncodeBody encode the data; other methods keep whatever was given, including null.
		/// </summary>
		public string ResolveContentType(string method, string contentType)
		{
			if (method.Equals("POST") || method.Equals("PUT") || method.Equals("PATCH"))
			{
				if (StringUtil2.Tk(contentType)) {
					return "application/x-www-form-urlencoded";
				}
			}

			return contentType;
		}
	}

	internal sealed partial class S3Provider : StorageBase, IStorage
	{
		private readonly ConnectionContext conn;
		private readonly HttpResponseHandler responseHandler;

		private readonly string region;
		private readonly string accessKey;
		private readonly string secretKey;

		private readonly MelmeTro.MIRORELContext context;

		private readonly string bucketName;

		/// <summary>
		/// Set by SendGetRequest; Close and Finish skip it while it is null.
		/// </summary>
		private HttpRequestProcessor request;

		private readonly AuthScheme authScheme;

		/// <summary>
		/// The credential fields are read before ResolveAuthScheme runs, because it checks region,
		/// accessKey and secretKey; missing settings therefore make the constructor throw.
		/// </summary>
		internal S3Provider(ConnectionContext conn, HttpResponseHandler itData)
		{
			this.responseHandler = itData;
			this.conn = conn;
			context = conn.GetContext();
			accessKey = this.conn.GetConnectionProperty("AccessKey");
			secretKey = this.conn.GetConnectionProperty("SecretKey");
			region = this.conn.GetConnectionProperty("Region");
			bucketName = this.conn.GetUriSetting("BucketName");
			authScheme = ResolveAuthScheme();
		}

		public static ConnectionType[] SupportedKinds()
		{
			return new ConnectionType[] { ConnectionType.AmazonS3 };
		}

		/// <summary>
		/// The object URL is built from region, bucket and the item's l() value with an empty query
		/// string.
		/// </summary>
		public void OpenRead(StorageItem item)
		{
			string url = StorageEndpoints.BuildUrl(region, bucketName, item.l(), "");
			SendGetRequest(authScheme, url, this.responseHandler);
		}
		/// <summary>
		/// Pages through a list-type=2 object listing, passing each continuation token back until
		/// the callback reports none; the same callback is used for every page, so items build up
		/// across pages. The connection's settings item is copied into tableProps so each call
		/// carries the connection's own settings.
		/// </summary>
		public FilteredNodeList ListItems(StorageItem folder)
		{
			MelmeTro.MIRORELItem tableProps = context.CreateItem();
			StringUtil2.Ji(conn.GetItem(), tableProps, false);

			ListCallback s3FileSetListener = new ListCallback(UriParser.BuildFileFilter(conn));

			string prefix = folder.l();
			bool hasPrefix = !StringUtil2.Tk(prefix);
			// The trailing slash limits matches to keys inside that folder: "logs" becomes
			// "logs/", so "logs2/a" is not listed.
			if (hasPrefix && !prefix.EndsWith("/"))
			{
				prefix += "/";
			}

			string ct = null;
			do
			{
				ItemList<NameValuePair> paramKeyVals2 = new ItemList<NameValuePair>();

				paramKeyVals2.Add(new NameValuePair("list-type", "2"));

				if (hasPrefix)
				{
					paramKeyVals2.Add(new NameValuePair("prefix", prefix));
				}

				if (!StringUtil2.Tk(ct))
				{
					paramKeyVals2.Add(new NameValuePair("continuation-token", ct));
				}

				string url = StorageEndpoints.BuildUrl(region, bucketName, "", ProviderUtilities.BuildEncodedQueryString(paramKeyVals2, true));

				tableProps.SetAttr("url", url);

				tableProps.SetAttr("disablePageProvider", "true");

				// Keys and region are added to the call's properties only for HMAC.
				if (authScheme.Equals(AuthScheme.HMAC))
				{
					tableProps.SetAttr("AccessKey", accessKey);
					tableProps.SetAttr("SecretKey", secretKey);
					tableProps.SetAttr("Region", region);
				}

				context.Call(new ListObjectsOperation(), tableProps, s3FileSetListener);

				// An empty or missing token ends the loop; with the OAuth scheme no bearer token
				// is added to tableProps here.
				ct = s3FileSetListener.GetContinuationToken();
			} while (!StringUtil2.Tk(ct));

			return s3FileSetListener.GetItems();
		}

		public void Close()
		{
			if (this.responseHandler != null)
			{
				this.responseHandler.j();
			}

			if (this.request != null)
			{
				this.request.j();
			}
		}
		public bool Delete(StorageItem item)
		{
			throw new TimeParseException("The 'DELETE' operation is not supported for this storage.");
		}
		public void Copy(StorageItem source, StorageItem destination)
		{
			throw new TimeParseException("The 'COPY' operation is not supported for this storage.");
		}
		public void Move(StorageItem source, StorageItem destination)
		{
			throw new TimeParseException("The 'MOVE' operation is not supported for this storage.");
		}
		public void Upload(StorageItem item, BinaryValue content)
		{
			throw new TimeParseException("The 'UPLOAD' operation is not supported for this storage.");
		}
		public void Finish()
		{
			if (this.responseHandler != null)
			{
				this.responseHandler.GetCapturedHeaders();
			}

			if (this.request != null)
			{
				this.request.Y();
			}
		}

		/// <summary>
		/// Accepts JSON, reads error message and code from /json/message and /json/code, then signs
		/// with the keys for HMAC or adds a bearer token for OAuth. The request is kept in the
		/// field so Close and Finish can reach it, and Y() runs in finally even when k() throws.
		/// </summary>
		private void SendGetRequest(AuthScheme scheme, string baseUrl, HttpResponseHandler handler)
		{
			HttpRequestSettings createMessage = new HttpRequestSettings(conn.GetItem(), conn.GetLogger());

			createMessage.SetAccept("application/json");

			VariableDictionary<string, string[]> props = new VariableDictionary<string, string[]>();
			props.S("errormessagepath", new string[] { "/json/message" });
			props.S("errorcodepath", new string[] { "/json/code" });
			createMessage.ConfigureRetryFromMap(props);

			createMessage.SetUrl(baseUrl);

			if (scheme.Equals(AuthScheme.HMAC))
			{
				StorageEndpoints.SignRequest(createMessage, baseUrl, accessKey, secretKey, region);
			}
			else if (scheme.Equals(AuthScheme.OAUTH))
			{
				createMessage.SetAuthorization("Bearer " + conn.GetAttribute("token"));
			}

			request = new HttpRequestProcessor(createMessage);

			try
			{
				if (handler != null)
				{
					request.B(handler);
				}

				request.k();

			}
			finally
			{
				request.Y();
			}
		}

		/// <summary>
		/// Checks run in this order: region first, then the auth scheme property; OAUTH needs a
		/// token, HMAC needs both keys, and any other value throws. Every error carries code "500".
		/// </summary>
		private AuthScheme ResolveAuthScheme()
		{
			if (StringUtil2.Tk(region)) {
				throw new MelmeTro.MIRORELException("500", "A region could not be resolved for this bucket.");
			}

			if (StringUtil2.kC(conn.GetConnectionProperty(StateFieldnames.AUTH_SCHEME), "OAUTH")) {
				if (StringUtil2.Tk(conn.GetAttribute("token"))) {
					throw new MelmeTro.MIRORELException("500", "Access Token is null.");
				}
				return AuthScheme.OAUTH;
			} else if (StringUtil2.kC(conn.GetConnectionProperty(StateFieldnames.AUTH_SCHEME), "HMAC"))
			{
				if (StringUtil2.Tk(accessKey)) {
					throw LocalizedMessages.CreateException("500", "An Access Key must be specified.");
				}
				if (StringUtil2.Tk(secretKey)) {
					throw LocalizedMessages.CreateException("500", "A Secret Key must be specified.");
				}
				return AuthScheme.HMAC;
			} else
			{
				throw new MelmeTro.MIRORELException("500", "Please select an auth scheme in order to authenticate. Check documentation for more info.");
			}
		}

		/// <summary>
		/// Turns each listed row into a StorageItem. The name is the part of the key after the last
		/// "/", so "a/b/c.csv" gives "c.csv" and a key without a slash is used whole. lastModified
		/// stays -1 when reading the date throws. continuationToken is overwritten on every row, so
		/// the value from the last row of a page is the one ListItems sees.
		/// </summary>
		private sealed class ListCallback : MelmeTro.MIRORELCallback
		{
			private readonly FilteredNodeList files;
			private string continuationToken;

			public ListCallback(FilteredNodeList files)
			{
				this.files = files;
			}

			public void FireItem(MelmeTro.MIRORELItem item)
			{
				long lastModified = -1L;

				try
				{
					lastModified = DateParser.F(item.GetAttr("lastmodified")).Ey();
				}
				catch (Exception)
				{
				}

				string key = item.GetAttr("key");
				string name = key.LastIndexOf("/") != -1 ? StringHelper.S(key, key.LastIndexOf("/") + 1) : key;

				StorageItem file = new StorageItem(ConnectionType.AmazonS3, key, name, true, lastModified);

				continuationToken = file.c("rows@next");

				files.Add(file);
			}

			public FilteredNodeList GetItems()
			{
				return files;
			}

			public string GetContinuationToken()
			{
				return continuationToken;
			}
		}
		
		enum AuthScheme
		{
			OAUTH,
			HMAC
		}
	}

	internal sealed partial class RecursiveListingProvider : StorageBase, IStorage
	{
		/// <summary>
		/// The wrapped provider that performs every operation; this class only widens ListItems.
		/// </summary>
		private readonly StorageBase inner;
		private readonly ConnectionContext conn;

		/// <summary>
		/// results, includeSubdirectories and maxDepth are reset by each ListItems call and shared
		/// with the SearchDirectory recursion.
		/// </summary>
		private FilteredNodeList results;
		private bool includeSubdirectories;
		private int maxDepth;

		public RecursiveListingProvider(StorageBase inner, ConnectionContext conn)
		{
			this.inner = inner;
			this.conn = conn;
		}

		public void OpenRead(StorageItem item)
		{
			this.inner.OpenRead(item);
		}
		public FilteredNodeList ListItems(StorageItem folder)
		{
			results = UriParser.EmptyFileFilter();

			includeSubdirectories = StringUtil2.kd(this.conn.GetAttribute("IncludeSubdirectories"), false);
			// kW is given -1 as the fallback, which SearchDirectory treats as no depth limit.
			maxDepth = StringUtil2.kW(this.conn.GetAttribute("DirectoryRetrievalDepth"), -1);

			SearchDirectory(this.inner.ListItems(folder), 0);

			return results;
		}
		public void Close()
		{
			this.inner.Close();
		}
		public bool Delete(StorageItem item)
		{
			return this.inner.Delete(item);
		}
		public void Copy(StorageItem source, StorageItem destination)
		{
			this.inner.Copy(source, destination);
		}
		public void Move(StorageItem source, StorageItem destination)
		{
			this.inner.Move(source, destination);
		}
		public void Upload(StorageItem item, BinaryValue content)
		{
			this.inner.Upload(item, content);
		}
		public void Finish()
		{
			this.inner.Finish();
		}

		/// <summary>
		/// Depth-first: each entry is added before its children are listed. Only entries for which
		/// N() is false are expanded. With maxDepth 1, folders at depth 0 are expanded, and their
		/// subfolders are added at depth 1 but not expanded; with maxDepth 0 only the top level is
		/// returned.
		/// </summary>
		private void SearchDirectory(ItemList<StorageItem> directory, int currentDepth)
		{
			using (ItemEnumerator<StorageItem> e = directory.a()) {
				while (e.MoveNext()) {
					StorageItem record = e.Current;
					results.Add(record);

					if (!record.N() && includeSubdirectories) {
						if (maxDepth == -1 || currentDepth < maxDepth) {
							// Unlimited depth, or current depth is within the retrieval depth
							SearchDirectory(this.inner.ListItems(record), currentDepth + 1);
						}
					}
				}
			}
		}
	}

	internal abstract partial class CallbackSinkBase : IRecordSink, IStreamSink, IFileSink, IScheduler, IResponseCallback, IOutputStream, IBinarySink, IHttpCallbacks, IDriverLogSink, IDetailSink, INoticeSink, IEncoderListener
	{
		/// <summary>
		/// Every callback here is an empty virtual method, so a subclass overrides only the
		/// notifications it handles; the non-virtual members forward to one of these with null or
		/// false filling the missing arguments.
		/// </summary>
		public virtual void OnFullRecord(string first, string second, int code, string third, long size, string fourth, string fifth, string sixth, string seventh, bool flag, bool option, int count)
		{
		}
		public virtual void OnIntegerPair(string text, int first, int second)
		{
		}
		public virtual void OnStringQuad(string first, string second, string third, string fourth)
		{
		}
		public virtual void OnBinaryBlock(byte[] data)
		{
		}
		public virtual void OnCodedText(int code, string text)
		{
		}
		public virtual void ScheduleAt(string first, int code, string second)
		{
		}
		public virtual void OnFlaggedText(string first, string second, string third, bool flag, int code)
		{
		}
		public virtual void OnBinaryPayload(byte[] data)
		{
		}
		/// <summary>
		/// AddEntry and ScheduleRepeat both end in WriteEntry with flag false; AddEntry passes null
		/// as the original key.
		/// </summary>
		public void AddEntry(string docKey, bool deleted, long recordVersion, String docType)
		{
			WriteEntry(null, docKey, deleted, recordVersion, docType, false);
		}
		public void ScheduleRepeat(string originalDocKey, string docKey, bool deleted, long recordVersion, string docType)
		{
			WriteEntry(originalDocKey, docKey, deleted, recordVersion, docType, false);
		}
		public virtual void WriteEntry(string originalDocKey, string docKey, bool deleted, long recordVersion, string docType, bool flag)
		{
		}
		public virtual void OnCodedMessage(int code, string text)
		{
		}
		public virtual void OnDetailedRecord(string first, string second, string third, string fourth, string fifth, string sixth, string seventh, bool flag)
		{
		}
		/// <summary>
		/// ScheduleCancel, ScheduleStatus and ScheduleRetry each pass the code on with null for
		/// every text argument.
		/// </summary>
		public void ScheduleCancel(int code)
		{
			OnCodedPair(code, null, null);
		}
		public virtual void OnCodedPair(int code, string first, string second)
		{
		}
		public void ScheduleStatus(int code, string text)
		{
			OnCodeRecord(code, text, null, null);
		}
		public virtual void OnCodeRecord(int code, string first, string second, string third)
		{
		}
		public virtual void OnFlagArray(int first, int second, bool[] flags)
		{
		}
		public virtual void OnPair(string first, string second)
		{
		}
		public virtual void OnCodeTriple(int code, string first, string second)
		{
		}
		public virtual void OnTextPair(string first, string second)
		{
		}
		public virtual void OnTextRecord(string first, string second, string third, string fourth, string fifth)
		{
		}
		public virtual void OnFullDetail(string first, string second, string third, long size, string fourth, string fifth, string sixth, string seventh, String eighth, bool flag, bool option)
		{
		}
		public virtual void ScheduleNote(int code, string text)
		{
		}
		public virtual void OnNumberedRecord(int code, string first, string second, long size, string third, string fourth, string fifth)
		{
		}
		public virtual void OnText(string text)
		{
		}
		public virtual void OnNamedText(string name, string text)
		{
		}
		public virtual void OnSizedProgress(int code, long current, long total, int count)
		{
		}
		public virtual void OnFlagSet(string text, bool[] flags)
		{
		}
		public virtual void OnSizedRecord(string first, string second, string third, int code, string fourth, long size, string fifth)
		{
		}
		public virtual void OnTextList(string[] values)
		{
		}
		public virtual void OnListRecord(string first, string second, string third, string[] values, bool flag)
		{
		}
		public virtual void OnBinaryRecord(byte[] data, string first, string second, string third, string fourth, string fifth, bool[] flags)
		{
		}
		public virtual void OnSingleText(string text)
		{
		}
		public virtual void ScheduleBlock(byte[] data, string first, string second, string third, bool[] flags)
		{
		}
		public virtual void ScheduleRemove(string text)
		{
		}
		public virtual void OnTextFlagRecord(string first, string second, string third, string fourth, string fifth, bool flag)
		{
		}
		public virtual void OnTextIndex(string first, string second, string third, int index)
		{
		}
		public void ScheduleRetry(int code)
		{
			OnIndexText(code, null, null);
		}
		public virtual void OnIndexText(int code, string first, string second)
		{
		}
		public virtual void OnTextIndexText(string first, int index, string second)
		{
		}
		/// <summary>
		/// position, length and data pass through unchanged; the two texts and the flag array are
		/// null.
		/// </summary>
		public void ScheduleChunk(int code, long position, int length, byte[] data)
		{
			OnBinaryBlockRecord(code, null, null, position, length, data, null);
		}
		public virtual void OnBinaryBlockRecord(int code, string first, string second, long position, int length, byte[] data, bool[] flags)
		{
		}
		public virtual void OnRecordSummary(string first, string second, string third, long size, string fourth, string fifth)
		{
		}
	}

	internal partial class LocalFileProvider : StorageBase, IStorage
	{
		/// <summary>
		/// Either the connection's stream cache or a stream opened in OpenRead; Finish calls On()
		/// only on a stream this class opened itself, never on the cached one.
		/// </summary>
		private IDataStream stream;
		private readonly HttpResponseHandler responseHandler;
		private readonly ConnectionContext conn;

		/// <summary>
		/// Set by Close and checked before each read in StreamToHandler, so streaming stops at the
		/// next chunk boundary.
		/// </summary>
		private bool cancelled;

		public LocalFileProvider(ConnectionContext conn, HttpResponseHandler itData)
		{
			this.conn = conn;
			this.responseHandler = itData;
		}

		/// <summary>
		/// Records the disk-I/O marker, makes sure the folder path ends with a separator, then
		/// makes one entry per name. Each entry's path is folder path plus name, with another
		/// separator added when Z() is true. A null name array gives an empty list, and other
		/// failures are rethrown through ErrorHelpers.l.
		/// </summary>
		public FilteredNodeList ListItems(StorageItem folder)
		{
			conn.GetConnection().D(OperationKinds.DiskIoKeyword, "ListFilesFromLocalFolder");

			try
			{
				string path = folder.l();

				if (!path.EndsWith(PathSeparatorHolder.q()))
				{
					path += PathSeparatorHolder.q();
				}

				FilteredNodeList fileTable = UriParser.BuildFileFilter(conn);

				string[] files = GetSystemDisplayNames(conn.GetConnection(), path);
				if (files == null) {
					return fileTable;
				}

				string parentPath = StringUtil2.j(path);

				foreach (string fileName in files)
				{
					PathSeparatorHolder f = new PathSeparatorHolder(parentPath, fileName);

					string p = path + fileName;
					if (f.Z()) {
						p += PathSeparatorHolder.q();
					}

					fileTable.Add(new StorageItem(conn.GetConnectionType(), p, fileName, f.VU(), f.t()));
				}

				return fileTable;
			}
			catch (Exception e)
			{
				throw ErrorHelpers.l(e);
			}
		}

		/// <summary>
		/// Never throws: a thrown exception and a null result both become a MIRORELException logged
		/// through bT at level 1. ret, possibly null, goes through wE before it is returned.
		/// </summary>
		private static string[] GetSystemDisplayNames(IConnection logger, string path)
		{
			string[] ret = null;
			string parent = StringUtil2.j(path);
			MelmeTro.MIRORELException caught = null;

			try
			{
				ret = new PathSeparatorHolder(parent).VA();
			} catch (Exception e) {
				caught = new MelmeTro.MIRORELException("", StringUtil2.wZ(e), e);
			}

			if (ret == null && caught == null) {
				caught = new MelmeTro.MIRORELException("", StringUtil2.ui("An error occurred while attempting to list the files and folders in the specified directory '{0}'.", path));
			}

			if (caught != null) {
				logger.bT(caught, 1);
			}

			ret = StringUtil2.wE(ret);

			return ret;
		}

		/// <summary>
		/// Uses the connection's stream cache when there is one; otherwise it records disk I/O,
		/// validates the path and opens the file. The stream is rewound to 0 when nyG() is true, so
		/// a cached stream is read from the start again.
		/// </summary>
		public void OpenRead(StorageItem item)
		{
			try
			{
				if (conn.GetStreamCache() != null)
				{
					this.stream = conn.GetStreamCache();
				}
				else
				{
					conn.GetConnection().D(OperationKinds.DiskIoKeyword, "ReadFromLocalFile");
					// Verify user has access to read file at desired file path
					UriParser.ValidateLocalPath(item.l());

					// The buffer is RowScanDepth times 2048 bytes; the default of 1000 rows gives
					// 2,048,000 bytes.
					int maxRows = StringUtil2.kW(conn.GetAttribute("RowScanDepth"), 1000);

					this.stream = StreamSourceFactory.OpenSourceWithBuffer(item.l(), false, maxRows * 2048);
				}
				if (this.stream.nyG())
				{
					this.stream.hG(0L, SeekMode.Begin);
				}

				// Now we can actually read the file, as we've verified we have access
				StreamToHandler();

			}
			catch (Exception e)
			{
				throw ErrorHelpers.l(e);
			}

		}
		public void Close()
		{
			cancelled = true;
			if (this.responseHandler != null)
			{
				this.responseHandler.j();
			}
		}
		/// <summary>
		/// The disk-I/O marker is recorded before the path is touched; cA decides whether cY or ch
		/// runs.
		/// </summary>
		public bool Delete(StorageItem item)
		{
			this.conn.GetConnection().D(OperationKinds.DiskIoKeyword, "DeleteLocalFile");
			if (StringUtil2.cA(item.l()))
			{
				return StringUtil2.cY(item.l());
			}
			return StringUtil2.ch(item.l());
		}
		public void Copy(StorageItem source, StorageItem destination)
		{
			StringUtil2.o(source.l(), destination.l(), true);
		}
		/// <summary>
		/// Move and Upload always throw for this storage.
		/// </summary>
		public void Move(StorageItem source, StorageItem destination)
		{
			throw new TimeParseException("The 'MOVE' operation is not supported for this storage.");
		}
		public void Upload(StorageItem item, BinaryValue content)
		{
			throw new TimeParseException("The 'UPLOAD' operation is not supported for this storage.");
		}
		public void Finish()
		{
			if (this.responseHandler != null)
			{
				this.responseHandler.GetCapturedHeaders();
			}
			if (conn.GetStreamCache() == null && this.stream != null)
			{
				try
				{
					this.stream.On();
				}
				catch (Exception)
				{
				}
			}
		}

		public static ConnectionType[] SupportedKinds()
		{
			return new ConnectionType[] { ConnectionType.Folder, ConnectionType.Local };
		}

		/// <summary>
		/// Sends the stream in 10,240-byte chunks together with a running total; a 25,000-byte file
		/// gives totals 10,240, 20,480 and 25,000. The same array is reused for each chunk, so only
		/// the first bytesRead bytes are valid in any call. ScheduleCancel(1) runs after the loop,
		/// both at end of data and after a Close.
		/// </summary>
		private void StreamToHandler()
		{
			int chunkSize = 10240;
			byte[] data = new byte[chunkSize];
			long totalStreamed = 0;

			int bytesRead;
			while (!cancelled && (bytesRead = this.stream.Kn(data, 0, chunkSize)) > 0)
			{
				totalStreamed += bytesRead;
				this.responseHandler.V(1, totalStreamed, 0, data, 0, bytesRead);
			}

			this.responseHandler.ScheduleCancel(1);
		}
	}
	
	internal partial class ProviderDecorator : StorageBase, IStorage
	{
		/// <summary>
		/// Every call goes to this provider except Move, which is built from this class's own Copy
		/// and Delete.
		/// </summary>
		private readonly StorageBase inner;

		public ProviderDecorator(StorageBase inner)
		{
			this.inner = inner;
		}

		public void OpenRead(StorageItem item)
		{
			inner.OpenRead(item);
		}

		public FilteredNodeList ListItems(StorageItem folder)
		{
			return inner.ListItems(folder);
		}

		public void Close()
		{
			inner.Close();
		}

		public bool Delete(StorageItem item)
		{
			return inner.Delete(item);
		}

		public void Copy(StorageItem source, StorageItem destination)
		{
			inner.Copy(source, destination);
		}

		/// <summary>
		/// If Copy throws, Delete is not reached and the source is left where it was; Delete's
		/// result is not returned to the caller.
		/// </summary>
		public void Move(StorageItem source, StorageItem destination)
		{
			this.Copy(source, destination);
			Delete(source);
		}

		public void Upload(StorageItem item, BinaryValue content)
		{
			inner.Upload(item, content);
		}

		public void Finish()
		{
			inner.Finish();
		}
	}
}
