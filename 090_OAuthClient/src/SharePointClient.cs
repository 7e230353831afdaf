/*
 * Drives document work against a SharePoint document library over two channels. List, version and
 * check-in/check-out SOAP calls go through the base client. Upload, check-in, check-out, undo
 * check-out, delete, move, copy, folder creation and metadata reads go out as form-encoded RPC
 * requests through SendRpcRequest, and CheckRpcResponse checks their replies. Most public
 * operations first run ValidateLibrary, which resolves the configured library title into the path
 * used in URLs and caches it in libraryName. Settings arrive as named options through
 * ProcessOption, which also reads query results back by index; listed items and versions are
 * pushed to the IBinarySink when one was given.
 */
using System;
using System.Security;

namespace OAuthClient
{
    internal class SharePointClient : SharePointOnlineClient
    {
        /// <summary>
        /// Receives list-item and version callbacks; stays null when the constructor's object does
        /// not implement IBinarySink, and then NotifyListItem and NotifyVersion do nothing.
        /// </summary>
        private IBinarySink sink;
        private bool checkOutToLocal;
        private bool useSoap;
        private bool includeOrderById;
        private bool includeFieldsWithViewId;
        private bool allowTransferEventOnly;
        /// <summary>
        /// Sent as the CheckinType SOAP parameter only when it is not -1, the value the constructor
        /// sets, so CheckInFile omits the parameter unless the CheckInType option was given.
        /// </summary>
        private int checkInType;
        private int documentIndex;
        /// <summary>
        /// Set only by PutDocument and read and cleared by the next SendRpcRequest, so upload
        /// content rides on exactly one RPC request.
        /// </summary>
        private bool sendingContent;
        private bool resolveLibraryNames;
        private bool rawFieldNames;
        private bool storeDocumentList;
        /// <summary>
        /// Number parsed from the status line of the last checked RPC reply, or 0 when that reply
        /// had none.
        /// </summary>
        private int rpcStatus;
        /// <summary>
        /// Byte offset for DownloadDocument; any value above 0 adds an open-ended Range header, and
        /// InitializeServices sets it back to 0.
        /// </summary>
        private long rangeStart;
        /// <summary>
        /// Set to true while ValidateLibrary runs and back to false when it finishes normally; an
        /// exception thrown inside it leaves this true.
        /// </summary>
        public bool Busy;

        /// <summary>
        /// Library title as given by the caller; LibraryPath and ValidateLibrary turn it into the
        /// URL path kept in libraryName.
        /// </summary>
        private TextBuilder library = new TextBuilder();
        private TextBuilder rawEntry = new TextBuilder();
        private TextBuilder subfolder = new TextBuilder();
        private TextBuilder pagingId = new TextBuilder();
        private TextBuilder scope = new TextBuilder();
        private TextBuilder docMetaInfo = new TextBuilder();
        private TextBuilder docComment = new TextBuilder();
        private TextBuilder rowLimit = new TextBuilder();
        /// <summary>
        /// Cached URL path of the library, filled on first use and reused until ChangeLibrary
        /// clears it for a new title; MoveDocument may replace it with a resolved target library.
        /// </summary>
        private TextBuilder libraryName = new TextBuilder();
        private TextBuilder viewId = new TextBuilder();
        private TextBuilder lastModified = new TextBuilder();
        private TextBuilder query = new TextBuilder();
        /// <summary>
        /// Paging token from the last list query, shaped like Paged=TRUE&amp;p_ID=42;
        /// BuildQueryOptions sends it back so the next GetParamCount call continues after that
        /// item.
        /// </summary>
        private TextBuilder pagingPosition = new TextBuilder();
        /// <summary>
        /// Version records from GetVersions, read back through the index-based getters below.
        /// </summary>
        private ItemList2 versions = new ItemList2();
        /// <summary>
        /// One FieldValueList per listed row, filled only when storeDocumentList is set; its
        /// positions match those of the doc* lists.
        /// </summary>
        private ItemList2 documentFields = new ItemList2();
        private TextBuilder rpcResponse = new TextBuilder();
        private TextBuilder rpcRequest = new TextBuilder();
        private TextBuilder requestText = new TextBuilder();
        /// <summary>
        /// Local file path for upload and download; when empty, the in-memory request or response
        /// state is used instead.
        /// </summary>
        private TextBuilder localFile = new TextBuilder();
        /// <summary>
        /// When set, DownloadDocument fetches this URL instead of building one from the library and
        /// file name, then clears it after a successful transfer.
        /// </summary>
        private TextBuilder versionUrl = new TextBuilder();
        private TextBuilder userName = new TextBuilder();
        /// <summary>
        /// Parallel per-row lists filled by GetParamCount when storeDocumentList is set; the same
        /// index in each list refers to the same listed item.
        /// </summary>
        private ParameterList docFileNames = new ParameterList();
        private ParameterList docFileRefs = new ParameterList();
        private ParameterList docCreated = new ParameterList();
        private ParameterList docModified = new ParameterList();
        private ParameterList docAuthors = new ParameterList();
        private ParameterList docCheckedOutBy = new ParameterList();
        private ParameterList docVersions = new ParameterList();
        private ParameterList docIsFolder = new ParameterList();
        /// <summary>
        /// Fields of the most recently processed row, used by the DocumentField* options while
        /// documentIndex is negative.
        /// </summary>
        private FieldValueList currentFields = new FieldValueList();

        public SharePointClient(object sink) : this(sink, null)
        {
        }

        /// <summary>
        /// An object that is not an IBinarySink is accepted but leaves sink null.
        /// InitializeServices resets per-call state first; the settings assigned after it are not
        /// touched by that method, so they keep their values across later resets.
        /// </summary>
        public SharePointClient(object sink, object owner) : base(owner)
        {
            if (sink is IBinarySink binarySink)
            {
                this.sink = binarySink;
            }
            InitializeServices();
            resolveLibraryNames = true;
            checkOutToLocal = false;
            useSoap = false;
            checkInType = -1;
            storeDocumentList = false;
        }

        public void SetSink(IBinarySink sink)
        {
            this.sink = sink;
        }

        /// <summary>
        /// Returns the number of version records collected by the last GetVersions call, zero
        /// before any call or after a reset.
        /// </summary>
        public int GetAuthMode()
        {
            return versions.Size();
        }

        /// <summary>
        /// Returns the record's name text, which GetVersions fills from the comments attribute.
        /// </summary>
        public string GetVersionLabel(int index)
        {
            return ((ResultRecord)versions.ItemAt(index)).GetNameText();
        }

        /// <summary>
        /// Returns the record's value text, which GetVersions fills from the createdBy attribute.
        /// </summary>
        public string GetVersionUrl(int index)
        {
            return ((ResultRecord)versions.ItemAt(index)).GetValueText();
        }

        /// <summary>
        /// Returns the record's type text, which GetVersions fills from the createdRaw attribute.
        /// </summary>
        public string GetVersionCreator(int index)
        {
            return ((ResultRecord)versions.ItemAt(index)).GetTypeText();
        }

        /// <summary>
        /// Returns the record's integer, which GetVersions fills from the parsed size attribute.
        /// </summary>
        public int GetSchemeName(int index)
        {
            return ((ResultRecord)versions.ItemAt(index)).GetIndex();
        }

        /// <summary>
        /// Returns the record's extra text, which GetVersions fills from the url attribute.
        /// </summary>
        public string GetVersionComments(int index)
        {
            return ((ResultRecord)versions.ItemAt(index)).GetExtraText();
        }

        /// <summary>
        /// Returns the record's fallback text, which GetVersions fills from the version attribute.
        /// </summary>
        public string GetVersionCreatedRaw(int index)
        {
            return ((ResultRecord)versions.ItemAt(index)).GetFallbackText();
        }

        /// <summary>
        /// This and GetSiteUrl both return the localFile buffer that SetServerUrl2 sets;
        /// PutDocument and DownloadDocument read it as the local file path.
        /// </summary>
        public string GetServerUrl()
        {
            return localFile.GetText();
        }

        public string GetSiteUrl()
        {
            return localFile.GetText();
        }

        /// <summary>
        /// Library title as configured, sent as listName in the SOAP list calls rather than the
        /// resolved path.
        /// </summary>
        private string LibraryTitle()
        {
            return library.GetText();
        }

        /// <summary>
        /// Resolves the title on first use and caches it; when resolution yields nothing the raw
        /// title is stored, so a non-empty title never gives an empty path here.
        /// </summary>
        private string LibraryPath()
        {
            if (libraryName.GetLength() == 0)
            {
                ResolveLibraryName(library.GetText(), libraryName);
                if (libraryName.GetLength() == 0)
                {
                    libraryName.SetText(library.GetText());
                }
            }
            return libraryName.GetText();
        }

        public void SetServerUrl2(string value)
        {
            localFile.SetText(value);
        }

        public void SetUserName(string value)
        {
            userName.SetText(value);
        }

        /// <summary>
        /// Sets the paging item ID and rewrites the p_ID value inside the stored paging token. An
        /// empty value clears the whole token, so the next list query starts from the first page.
        /// </summary>
        public void GetResponseAttribute(string value)
        {
            pagingId.SetText(value);
            if (pagingId.GetLength() == 0)
            {
                pagingPosition.Clear();
                return;
            }
            // Example: token Paged=TRUE&p_ID=10&View=x and value 20 give start 16, keep
            // Paged=TRUE&p_ID=, append 20, then copy &View=x from the old text, giving
            // Paged=TRUE&p_ID=20&View=x. With no & after the old ID, nothing is copied back.
            if (pagingPosition.GetLength() > 0)
            {
                TextBuilder previous = new TextBuilder();
                int start = pagingPosition.IndexOfText("p_ID=") + 5;
                previous.SetText(pagingPosition.GetText());
                pagingPosition.SubstringRange(0, start);
                pagingPosition.Append(value);
                int end = previous.IndexOfFrom("&", start);
                if (end > 0)
                {
                    previous.SubstringFrom(end);
                    pagingPosition.Append(previous.GetText());
                    return;
                }
            }
            else
            {
                // With no token yet, a new one is built from the ID alone, for example
                // Paged=TRUE&p_ID=20.
                pagingPosition.Append("Paged=TRUE&p_ID=");
                pagingPosition.Append(value);
            }
        }

        /// <summary>
        /// Clears per-call state: buffers, result lists, paging, flags and the library title.
        /// libraryName, rowLimit, docMetaInfo, docComment, lastModified, versionUrl, userName and
        /// the flags set in the constructor are not touched, so ChangeLibrary is what drops a
        /// cached library path.
        /// </summary>
        public override void InitializeServices()
        {
            base.InitializeServices();
            localFile.Clear();
            library.SetText("");
            rawEntry.SetText("");
            subfolder.SetText("");
            pagingId.SetText("");
            scope.SetText("");
            versions.Clear();
            documentFields.Clear();
            currentFields.Clear();
            rpcResponse.SetText("");
            rpcRequest.SetText("");
            requestText.SetText("");
            viewId.SetText("");
            query.SetText("");
            pagingPosition.Clear();
            docFileNames.Clear();
            docFileRefs.Clear();
            docCreated.Clear();
            docModified.Clear();
            docAuthors.Clear();
            docCheckedOutBy.Clear();
            docVersions.Clear();
            docIsFolder.Clear();
            sendingContent = false;
            includeOrderById = true;
            rawFieldNames = false;
            includeFieldsWithViewId = false;
            allowTransferEventOnly = false;
            Busy = false;
            rpcStatus = 0;
            rangeStart = 0L;
            documentIndex = -1;
            // Default comma-separated field list that GetParamCount reads for each listed row.
            IncludedFields.SetText("LinkFilename,Created Date,Last Modified,Editor,CheckoutUser,owshiddenversion,FSObjType");
        }

        /// <summary>
        /// Turns an RPC reply into an exception when it reports an error. An empty reply fails with
        /// code 909. Otherwise the decoded text is scanned for a status line, stored in rpcStatus,
        /// and for a msg= entry, whose text up to the next newline becomes the message of a 909
        /// exception.
        /// </summary>
        private void CheckRpcResponse(string response)
        {
            if (GetStringLength(response) == 0)
            {
                throw new SoapException(909, "Request error, empty http response.");
            }
            string decoded = StringUtil2.Decode(response);
            TextBuilder message = new TextBuilder();
            message.SetText(decoded);
            TextBuilder status = new TextBuilder();
            status.SetText(decoded);
            // Markers found at position 0 count as missing because both checks use greater than 0.
            int statusPos = status.IndexOfText("<li>status=");
            if (statusPos > 0)
            {
                // Example: a reply containing <li>status=5 and a newline sets rpcStatus to 5; the
                // status is stored before the msg= check, so it is kept even when an exception
                // follows.
                status.SubstringRange(statusPos + 11, status.IndexOfChar('\n', statusPos));
                rpcStatus = status.ParseInt();
            }
            else
            {
                rpcStatus = 0;
            }
            int messagePos = message.IndexOfText("msg=");
            if (messagePos > 0)
            {
                message.SubstringRange(messagePos + 4, message.IndexOfChar('\n', messagePos));
                throw new SoapException(909, message.GetText());
            }
        }

        /// <summary>
        /// Sends one RPC request and stores the reply text in response without checking it; callers
        /// run CheckRpcResponse themselves. Setup calls run first, then any upload content, the
        /// request body, the target URL and SetHttpMethod, in that order, and the reply is read
        /// last.
        /// </summary>
        private void SendRpcRequest(TextBuilder request, TextBuilder response)
        {
            RunRequest();
            SetRetryCount(1);
            SetDataLimitText(GetCallback());
            SendRequest(GetPassword());
            SetContentType("application/x-vermeer-urlencoded");
            SetHeader("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
            SetTimeout(0);
            GetContentType();
            AddSecurityCookies();
            // Only a put document call attaches upload content. A local file takes precedence over
            // an in-memory request stream. The flag is cleared once read here, so content is
            // never attached to a later request.
            if (sendingContent)
            {
                if (localFile.GetLength() > 0)
                {
                    SetAccept(GetServerUrl());
                    SetKeepAlive(false);
                }
                else if (GetRequestState() != null)
                {
                    SetRequestBody(GetRequestState());
                    SetKeepAlive(false);
                }
            }
            sendingContent = false;
            SendBytes(request.GetBytes());
            // A non-empty SiteUrlOverride replaces the default endpoint; otherwise the author.dll
            // path is appended directly to ServerUrl with no separator added here.
            if (SiteUrlOverride.GetLength() > 0)
            {
                base.BeginSoapCall(SiteUrlOverride.GetText());
                SetHttpMethod(2);
            }
            else
            {
                TextBuilder url = new TextBuilder();
                url.SetText(base.ServerUrl.GetText());
                url.Append("_vti_bin/_vti_aut/author.dll");
                base.BeginSoapCall(url.GetText());
                SetHttpMethod(2);
            }
            response.SetText(GetResultText());
        }

        /// <summary>
        /// Appends value to target with a backslash before each [ or ] that is not already preceded
        /// by one, since the RPC requests built here use brackets as delimiters. Example: a[1]b
        /// becomes a\[1\]b, while a\[1] becomes a\[1\].
        /// </summary>
        private void EscapeBrackets(string value, TextBuilder target)
        {
            for (int length = GetStringLength(value), index = 0; index < length; index++)
            {
                char current = value[index];
                if (current == '[' || current == ']')
                {
                    int previous;
                    if (index <= 0)
                    {
                        previous = 0;
                    }
                    else
                    {
                        previous = value[index - 1];
                    }
                    if (previous != '\\')
                    {
                        target.AppendChar('\\');
                    }
                }
                target.AppendChar(current);
            }
        }

        /// <summary>
        /// Uploads the local file or in-memory request stream to the library path plus remoteName,
        /// overwriting any existing document, with DocMetaInfo as meta_info and DocComment as the
        /// comment; a reply with an error message throws.
        /// </summary>
        public void PutDocument(string remoteName)
        {
            SetEnabled(false);
            TextBuilder fileName = new TextBuilder();
            fileName.SetText(remoteName);
            // ValidateFileNames rejects an empty remote name, and an empty local path when no
            // request stream is set.
            ValidateLibrary();
            ValidateFileNames(GetSiteUrl(), remoteName);
            TextBuilder escaped;
            if (fileName.GetLength() == 0)
            {
                fileName.SetText(GetSiteUrl());
                int backslash = fileName.LastIndexOfChar('\\');
                int slash = fileName.LastIndexOfChar('/');
                if (backslash != -1 && backslash > slash)
                {
                    fileName.TruncateAt(backslash + 1);
                }
                else if (slash != -1)
                {
                    fileName.TruncateAt(slash + 1);
                }
            }
            // Tells SendRpcRequest to attach the content to this request only.
            sendingContent = true;
            escaped = new TextBuilder();
            EscapeBrackets(fileName.GetText(), escaped);
            // The target is named inside a bracketed document entry, which is why the file name is
            // bracket-escaped first.
            requestText.SetText("method=put+document%3a5%2e0%2e2%2e6738&service_name=&document=[document_name=");
            requestText.AppendValueB(LibraryPath());
            requestText.AppendValueB("/");
            requestText.AppendValueB(escaped.GetText());
            requestText.Append(";meta_info=[");
            requestText.AppendValueA(docMetaInfo.GetText());
            requestText.Append("]]&put_option=overwrite&comment=");
            requestText.AppendValueA(docComment.GetText());
            requestText.Append("&keep_checked_out=false\n");
            rpcRequest.SetText(requestText.GetText());
            SendRpcRequest(rpcRequest, rpcResponse);
            CheckRpcResponse(rpcResponse.GetText());
        }

        /// <summary>
        /// Creates folderName under the library through the create url-directories RPC, marking it
        /// browsable and scriptable. An empty name throws 903 before any request is sent.
        /// </summary>
        public void CreateFolder(string folderName)
        {
            ValidateLibrary();
            if (GetStringLength(folderName) <= 0)
            {
                throw new SoapException(903, "The folder name you provided was invalid.");
            }
            TextBuilder escaped = new TextBuilder();
            EscapeBrackets(folderName, escaped);
            requestText.Clear();
            requestText.Append("method=create+url-directories%3a5%2e0%2e2%2e6738&urldirs=[[url=");
            requestText.AppendValueA(LibraryPath());
            requestText.Append("/");
            requestText.AppendValueA(escaped.GetText());
            requestText.Append(";meta_info=[vti_isbrowsable;BR|true;");
            requestText.Append("vti_isscriptable;BR|true]]]");
            rpcRequest.SetText(requestText.GetText());
            SendRpcRequest(rpcRequest, rpcResponse);
        }

        /// <summary>
        /// Checks in fileName with comment. When a local file is set it is uploaded first through
        /// PutDocument, so the check-in applies to the new content. UseSOAP switches the check-in
        /// itself to the CheckInFile SOAP call; otherwise the checkin document RPC is sent and its
        /// reply checked.
        /// </summary>
        public void CompareIgnoreCase(string fileName, string comment)
        {
            ValidateLibrary();
            // Null and empty names both throw 908 before any upload.
            if (fileName == null || fileName.Length == 0)
            {
                throw new SoapException(908, "The remote filename you provided is invalid.");
            }
            if (localFile.GetLength() != 0)
            {
                PutDocument(fileName);
            }
            if (useSoap)
            {
                CheckInViaSoap(fileName, comment, checkInType);
                return;
            }
            TextBuilder escaped = new TextBuilder();
            EscapeBrackets(fileName, escaped);
            requestText.SetText("method=checkin+document%3a5%2e0%2e2%2e6738&document_name=");
            requestText.AppendValueA(LibraryPath());
            requestText.Append("/");
            requestText.AppendValueA(escaped.GetText());
            requestText.Append("&comment=");
            requestText.AppendValueA(comment);
            requestText.Append("&keep_checked_out=false\n");
            parseResponse = false;
            SendRpcRequest(requestText, rpcResponse);
            CheckRpcResponse(rpcResponse.GetText());
        }

        /// <summary>
        /// Builds the page URL from ServerUrl, the library path and the unescaped file name, then
        /// calls CheckInFile on the lists service.
        /// </summary>
        private void CheckInViaSoap(string fileName, string comment, int type)
        {
            TextBuilder envelope = new TextBuilder();
            TextBuilder pageUrl = new TextBuilder();
            TextBuilder typeText = new TextBuilder();
            typeText.AppendInt(type);
            pageUrl.SetText(base.ServerUrl.GetText());
            pageUrl.AppendValueA(LibraryPath());
            pageUrl.Append("/");
            pageUrl.AppendValueA(fileName);
            RefreshCredentials();
            BuildSoapEnvelopeSimple("CheckInFile", envelope);
            SetParameterEncoded("pageUrl", pageUrl.GetText());
            SetParameterEncoded("comment", comment);
            if (type != -1)
            {
                SetParameterEncoded("CheckinType", typeText.GetText());
            }
            ExecuteForSites(ListsService.GetText(), envelope.GetText());
        }

        /// <summary>
        /// Checks out fileName. Because this has the same signature as the base method, calls in
        /// this class that mean the base request use base.BeginSoapCall explicitly. UseSOAP selects
        /// CheckOutFile with CheckOutToLocal and LastModified; otherwise the checkout document RPC
        /// is sent and its reply checked.
        /// </summary>
        public void BeginSoapCall(string fileName)
        {
            ValidateLibrary();
            if (useSoap)
            {
                CheckOutViaSoap(fileName, checkOutToLocal, lastModified.GetText());
                return;
            }
            TextBuilder escaped = new TextBuilder();
            EscapeBrackets(fileName, escaped);
            requestText.SetText("method=checkout+document%3a5%2e0%2e2%2e6738&document_name=");
            requestText.AppendValueA(LibraryPath());
            requestText.Append("/");
            requestText.AppendValueA(escaped.GetText());
            parseResponse = false;
            SendRpcRequest(requestText, rpcResponse);
            CheckRpcResponse(rpcResponse.GetText());
        }

        /// <summary>
        /// Builds the page URL the same way as CheckInViaSoap and passes the LastModified option
        /// value as stored.
        /// </summary>
        private void CheckOutViaSoap(string fileName, bool toLocal, string modified)
        {
            TextBuilder envelope = new TextBuilder();
            TextBuilder pageUrl = new TextBuilder();
            pageUrl.SetText(base.ServerUrl.GetText());
            pageUrl.AppendValueA(LibraryPath());
            pageUrl.Append("/");
            pageUrl.AppendValueA(fileName);
            RefreshCredentials();
            BuildSoapEnvelopeSimple("CheckOutFile", envelope);
            SetParameterEncoded("pageUrl", pageUrl.GetText());
            SetParameterEncoded("checkoutToLocal", toLocal ? "true" : "false");
            SetParameterEncoded("lastmodified", modified);
            ExecuteForSites(ListsService.GetText(), envelope.GetText());
        }

        /// <summary>
        /// Undoes a check-out of fileName through the uncheckout document RPC; an empty name throws
        /// 908.
        /// </summary>
        public void SetSoapAction(string fileName)
        {
            ValidateLibrary();
            if (fileName.Length == 0)
            {
                throw new SoapException(908, "The remote filename you provided is invalid.");
            }
            TextBuilder escaped = new TextBuilder();
            EscapeBrackets(fileName, escaped);
            requestText.SetText("method=uncheckout+document%3a5%2e0%2e2%2e6738&rlsshortterm=false&document_name=");
            requestText.AppendValueA(LibraryPath());
            requestText.Append("/");
            requestText.AppendValueA(escaped.GetText());
            parseResponse = false;
            SendRpcRequest(requestText, rpcResponse);
            CheckRpcResponse(rpcResponse.GetText());
        }

        /// <summary>
        /// Deletes fileName from the library through the remove documents RPC, with the single path
        /// in url_list; an empty name throws 908.
        /// </summary>
        public void SetServerUrl(string fileName)
        {
            ValidateLibrary();
            if (fileName.Length == 0)
            {
                throw new SoapException(908, "The remote filename you provided is invalid.");
            }
            TextBuilder escaped = new TextBuilder();
            EscapeBrackets(fileName, escaped);
            requestText.SetText("method=remove+documents%3a5%2e0%2e2%2e6738&url_list=[");
            requestText.AppendValueA(LibraryPath());
            requestText.Append("/");
            requestText.AppendValueA(escaped.GetText());
            requestText.Append("]");
            parseResponse = false;
            SendRpcRequest(requestText, rpcResponse);
            CheckRpcResponse(rpcResponse.GetText());
        }

        /// <summary>
        /// Downloads fileName, or the URL in versionUrl, into the response stream or the local
        /// file, passing the sink to the base client as callback before the transfer runs.
        /// </summary>
        public void DownloadDocument(string fileName)
        {
            ValidateLibrary();
            // A missing destination is allowed only when userName is DownloadDocument,
            // AllowTransferEventOnly is set, a local file is set, or a response stream exists;
            // otherwise 908 is thrown.
            if (!userName.EqualsText("DownloadDocument") && !allowTransferEventOnly && localFile.GetLength() == 0 && GetResponseState() == null)
            {
                throw new SoapException(908, "The local filename you provided is invalid.");
            }
            if (fileName.Length == 0)
            {
                throw new SoapException(908, "The remote filename you provided is invalid.");
            }
            RunRequest();
            SetRetryCount(1);
            SetDataLimitText(GetCallback());
            SendRequest(GetPassword());
            GetContentType();
            AddSecurityCookies();
            bool ranged = false;
            // Example: rangeStart 1024 sends Range: bytes=1024, asking for everything from that
            // byte on.
            if (rangeStart > 0L)
            {
                SetHeader("Range", "bytes=" + rangeStart);
                ranged = true;
            }
            // A response stream takes precedence over the local file path.
            if (GetResponseState() != null)
            {
                SetSecurityToken(GetResponseState());
            }
            else
            {
                SetLocalFile(GetServerUrl());
            }
            if (versionUrl.GetLength() == 0)
            {
                requestText.SetText(base.ServerUrl.GetText());
                // base.GetAuthMode is the base client's value; this class's own GetAuthMode
                // returns the version count. Mode 7 downloads through download.aspx with the
                // library path and name as SourceUrl; other modes request the file path directly.
                if (base.GetAuthMode() == 7)
                {
                    requestText.Append("_layouts/download.aspx?SourceUrl=");
                    requestText.AppendValueA(LibraryPath() + "/" + fileName);
                }
                else
                {
                    requestText.AppendValueB(LibraryPath());
                    requestText.Append("/");
                    requestText.AppendValueB(fileName);
                }
            }
            else
            {
                // A version URL is used as given, without the library path.
                requestText.CopyFrom(versionUrl);
            }
            parseResponse = false;
            base.BeginSoapCall(requestText.GetText());
            SetCallback(sink);
            // The Range header is removed in finally so an offset never carries over to later
            // requests, even when the transfer throws.
            try
            {
                SetHttpMethod(1);
            }
            finally
            {
                if (ranged)
                {
                    base.SetHeader("Range", null);
                }
            }
            // Reached only after a successful transfer; versionUrl is cleared so the next download
            // builds its URL from the library again, and the base client's local file is reset.
            if (versionUrl.GetLength() > 0)
            {
                versionUrl.Clear();
            }
            SetLocalFile(null);
        }

        /// <summary>
        /// Lists the library's items through GetListItems and reports each row to the sink. The
        /// query orders by ID unless IncludeOrderById is off, and a Query option replaces it. The
        /// reply's next-page token becomes the paging state for the following call, and with
        /// StoreDocumentList on, every row is also kept for reading back through the Document*
        /// options.
        /// </summary>
        public void GetParamCount()
        {
            TextBuilder envelope = new TextBuilder();
            TextBuilder queryOptions = new TextBuilder();
            ValidateLibrary();
            RefreshCredentials();
            BuildSoapEnvelopeSimple("GetListItems", envelope);
            // listName is the library title, not the resolved path.
            SetParameterEncoded("listName", LibraryTitle());
            SetParameterEncoded("viewName", viewId.GetText());
            if (query.GetLength() > 0)
            {
                SetHeaderValue("query", query.GetText());
            }
            else
            {
                SetHeaderValue("query", includeOrderById ? "<Query><OrderBy><FieldRef Name=\"ID\" /></OrderBy></Query>" : "");
            }
            TextBuilder viewFields = new TextBuilder();
            BuildViewFields(viewFields, rawFieldNames);
            // viewFields is always sent when IncludeFieldsWithViewId is set; otherwise it is sent
            // empty whenever a ViewId is set.
            SetHeaderValue("viewFields", includeFieldsWithViewId ? viewFields.GetText() : viewId.GetLength() > 0 ? "" : viewFields.GetText());
            SetParameterEncoded("rowLimit", rowLimit.GetText());
            BuildQueryOptions(queryOptions);
            SetHeaderValue("queryOptions", queryOptions.GetText());
            SetParameterEncoded("webID", "");
            SetVectorOutput(true);
            ExecuteForSites(ListsService.GetText(), envelope.GetText() + "/listitems/rs:data/*/");
            TextBuilder position = new TextBuilder();
            pagingId.Clear();
            // The reply's next-page token replaces pagingPosition, so BuildQueryOptions sends it
            // with the next call; an empty token leaves no paging for that call.
            pagingPosition.SetText(base.GetResponseAttribute("ListItemCollectionPositionNext"));
            position.SetText(pagingPosition.GetText());
            StringTokenizer tokenizer;
            ParameterList fieldNames, fieldKeys;
            // Example: Paged=TRUE&p_ID=42 gives start 16 and no later &, so pagingId becomes 42;
            // with &View=x after the ID, only the part before that & is taken.
            if (position.IndexOfText("Paged=TRUE") > -1)
            {
                int start = position.IndexOfText("p_ID=") + 5;
                int end = position.IndexOfFrom("&", start);
                position.SubstringRange(start, end > 0 ? end : position.GetLength());
                pagingId.SetText(position.GetText());
            }
            // Stored lists are cleared only when storing is on, so turning it off keeps the rows
            // of the last stored listing.
            if (storeDocumentList)
            {
                docFileNames.Clear();
                docFileRefs.Clear();
                docCreated.Clear();
                docModified.Clear();
                docAuthors.Clear();
                docCheckedOutBy.Clear();
                docVersions.Clear();
                docIsFolder.Clear();
                documentFields.Clear();
            }
            // A negative documentIndex points the DocumentField* options at currentFields.
            documentIndex = -1;
            // fieldKeys keeps each name as written in IncludedFields for reporting, while
            // fieldNames holds the form looked up in the reply, escaped by EscapeFieldNames unless
            // rawFieldNames is set.
            tokenizer = new StringTokenizer(IncludedFields.GetText(), ",");
            fieldNames = new ParameterList();
            fieldKeys = new ParameterList();
            while (tokenizer.HasMoreTokens())
            {
                string field = tokenizer.NextToken();
                TextBuilder escapedField = new TextBuilder();
                fieldKeys.AddString(field);
                if (!rawFieldNames)
                {
                    TextBuilder fieldText = new TextBuilder();
                    fieldText.SetText(field);
                    EscapeFieldNames(fieldText, escapedField);
                    fieldNames.AddString(escapedField.GetText());
                }
                else
                {
                    fieldNames.AddString(field);
                }
            }
            // item is set to each row before that row's attributes are read by GetFieldValue.
            for (int row = 0; row < items.GetCount(); row++)
            {
                item = items.GetItem(row);
                FieldValueList docFields = new FieldValueList();
                // currentFields is cleared per row, so after the loop it holds only the last row's
                // fields.
                currentFields.Clear();
                TextBuilder fileName, fileRef, created, modified, editor, checkoutUser, version, objectType;
                for (int column = 0; column < fieldNames.Count(); column++)
                {
                    TextBuilder value = new TextBuilder();
                    TextBuilder attribute = new TextBuilder();
                    attribute.SetText("ows_");
                    attribute.Append(fieldNames.GetString(column));
                    // Each field is looked up with the ows_ prefix first and then without it; only
                    // non-empty values are recorded, so a row can hold fewer fields than the list
                    // names.
                    GetFieldValue(attribute.GetText(), value);
                    if (value.GetLength() == 0)
                    {
                        GetFieldValue(fieldNames.GetString(column), value);
                    }
                    if (value.GetLength() > 0)
                    {
                        currentFields.Add(fieldKeys.GetString(column), value.GetText());
                        if (storeDocumentList)
                        {
                            docFields.Add(fieldKeys.GetString(column), value.GetText());
                        }
                    }
                }
                fileName = new TextBuilder();
                fileRef = new TextBuilder();
                created = new TextBuilder();
                modified = new TextBuilder();
                editor = new TextBuilder();
                checkoutUser = new TextBuilder();
                version = new TextBuilder();
                objectType = new TextBuilder();
                // The fixed columns are read here independently of IncludedFields, for the sink
                // callback and the stored lists; the file name falls back to NameOrTitle when
                // LinkFilename is empty.
                GetFieldValue("ows_LinkFilename", fileName);
                if (fileName.GetLength() == 0)
                {
                    GetFieldValue("ows_NameOrTitle", fileName);
                }
                GetFieldValue("ows_FileRef", fileRef);
                GetFieldValue("ows_Created_x0020_Date", created);
                GetFieldValue("ows_Last_x0020_Modified", modified);
                GetFieldValue("ows_Editor", editor);
                GetFieldValue("ows_CheckoutUser", checkoutUser);
                GetFieldValue("ows_owshiddenversion", version);
                GetFieldValue("ows_FSObjType", objectType);
                // base.CompareIgnoreCase is the base string comparison, not this class's check-in
                // method of the same signature; an FSObjType of 1 marks a folder.
                NotifyListItem(fileName.GetText(), fileRef.GetText(), created.GetText(), modified.GetText(), editor.GetText(), checkoutUser.GetText(), version.GetText(), base.CompareIgnoreCase(objectType.GetText(), "1") == 0);
                rawEntry.Clear();
                if (storeDocumentList)
                {
                    docFileNames.AddString(fileName.GetText());
                    docFileRefs.AddString(fileRef.GetText());
                    docCreated.AddString(created.GetText());
                    docModified.AddString(modified.GetText());
                    docAuthors.AddString(editor.GetText());
                    docCheckedOutBy.AddString(checkoutUser.GetText());
                    docVersions.AddString(version.GetText());
                    // The folder flag is stored as the text True or False for the DocumentIsFolder
                    // option.
                    docIsFolder.AddString(base.CompareIgnoreCase(objectType.GetText(), "1") == 0 ? "True" : "False");
                    documentFields.Add(docFields);
                }
            }
        }

        /// <summary>
        /// Reads attribute name of the current row into value and drops everything up to and
        /// including the first ;# separator. Example: 12;#report.docx becomes report.docx, 7;#
        /// becomes empty, and a value without the separator stays as it is.
        /// </summary>
        private void GetFieldValue(string name, TextBuilder value)
        {
            TextBuilder separator = new TextBuilder();
            value.SetText(base.GetResponseAttribute(name));
            separator.SetText(";#");
            int position = value.IndexOfText(separator.GetText());
            if (position >= 0)
            {
                if (position + separator.GetLength() == value.GetLength())
                {
                    value.Clear();
                    return;
                }
                value.SubstringFrom(position + separator.GetLength());
            }
        }

        /// <summary>
        /// An empty local name is allowed only when an in-memory request stream is set; an empty
        /// remote name always throws 908.
        /// </summary>
        private void ValidateFileNames(string localName, string remoteName)
        {
            if (localName.Length == 0 && GetRequestState() == null)
            {
                throw new SoapException(908, "The local filename you provided is invalid.");
            }
            if (remoteName.Length == 0)
            {
                throw new SoapException(908, "The remote filename you provided is invalid.");
            }
        }

        /// <summary>
        /// Runs ValidateUrl, requires a library title (904 when empty), and resolves the library
        /// path once when none is cached, falling back to the raw title. Operations call this
        /// before building URLs, so a missing library fails before any request is sent.
        /// </summary>
        private void ValidateLibrary()
        {
            Busy = true;
            ValidateUrl();
            if (library.GetLength() == 0)
            {
                throw new SoapException(904, "No Library has been specified.");
            }
            if (libraryName.GetLength() == 0)
            {
                ResolveLibraryName(library.GetText(), libraryName);
                if (libraryName.GetLength() == 0)
                {
                    libraryName.SetText(library.GetText());
                }
            }
            Busy = false;
        }

        /// <summary>
        /// Drops the cached path only when the new title differs by ordinal comparison, so setting
        /// the same title again keeps the cached value and avoids a new lookup.
        /// </summary>
        public void ChangeLibrary(string name)
        {
            if (CompareOrdinal(name, library.GetText()) != 0)
            {
                libraryName.Clear();
                library.SetText(name);
            }
        }

        /// <summary>
        /// Unlike ChangeLibrary, this keeps libraryName, so a path resolved for an earlier title
        /// keeps being used.
        /// </summary>
        public void SetLibrary(string name)
        {
            library.SetText(name);
        }

        /// <summary>
        /// Copies fileName to newName in targetLibrary, or in the current library when
        /// targetLibrary is empty, leaving the source in place.
        /// </summary>
        public void CopyDocument(string fileName, string targetLibrary, string newName)
        {
            MoveDocument(fileName, targetLibrary, newName, true);
        }

        /// <summary>
        /// Finds an item by file name and returns its ID, file reference and document ID values as
        /// a dictionary, which is empty when no item matches. Only the first returned item is used.
        /// </summary>
        public VariableDictionary<string, string> GetDocumentInfo(string fileName)
        {
            TextBuilder envelope = new TextBuilder();
            TextBuilder itemQuery = new TextBuilder();
            TextBuilder metaInfo = new TextBuilder();
            TextBuilder metaLine = new TextBuilder();
            TextBuilder queryOptions = new TextBuilder();
            VariableDictionary<string, string> info = new VariableDictionary<string, string>();
            RefreshCredentials();
            // The folder part of fileName is everything before the last '/'. When set, it
            // replaces the Subfolder buffer and limits the query to that folder.
            string folder = StringHelper.Substring(fileName, 0, fileName.LastIndexOf("/") < 0 ? 0 : fileName.LastIndexOf("/"));
            // Example: Reports/Q1/a.docx gives folder Reports/Q1, so the subfolder becomes
            // ServerUrl, the library path and /Reports/Q1; a name without / keeps the subfolder
            // set before, and a new value stays set for later list calls.
            if (!StringUtil2.IsEmpty(folder))
            {
                subfolder.SetText(base.ServerUrl.GetText());
                subfolder.Append(LibraryPath());
                subfolder.Append("/");
                subfolder.Append(folder);
            }
            BuildQueryOptions(queryOptions);
            itemQuery.SetText("<Query><Where><Eq><FieldRef Name='LinkFilename'/><Value Type='Text'>");
            // The leaf name is XML-escaped with SecurityElement.Escape because it goes inside the
            // query text; for a name without / the substring starts at 0 and takes the whole name.
            itemQuery.Append(SecurityElement.Escape(StringHelper.Substring(fileName, fileName.LastIndexOf("/") + 1)));
            itemQuery.Append("</Value></Eq></Where></Query>");
            BuildSoapEnvelopeSimple("GetListItems", envelope);
            SetParameterEncoded("listName", LibraryTitle());
            SetHeaderValue("queryOptions", queryOptions.GetText());
            SetHeaderValue("query", itemQuery.GetText());
            SetVectorOutput(true);
            ExecuteForSites(ListsService.GetText(), "/soap:Envelope/soap:Body/GetListItemsResponse/GetListItemsResult/listitems/rs:data/*/");
            if (items.GetCount() == 0)
            {
                return info;
            }
            MelmeTro.MIRORELItem listItem = items.GetItem(0);
            info.Set("Id", listItem.GetAttr("ows_ID"));
            string fileRef = listItem.GetAttr("ows_FileRef");
            // Example: a FileRef of 5;#Docs/a.docx is stored as Docs/a.docx.
            if (StringUtil2.Contains(fileRef, ";#", false))
            {
                fileRef = StringHelper.Substring(fileRef, fileRef.IndexOf(";#") + 2);
            }
            info.Set("FileRef", fileRef);
            metaInfo.SetText(listItem.GetAttr("ows_MetaInfo"));
            // Meta info is split into lines; the offsets 14 and 17 skip each prefix plus three
            // more characters. Example: _dlc_DocId:SW|ABC-1 gives ABC-1, and _dlc_DocIdUrl:SW|u, d
            // gives u, cut at the comma.
            if (metaInfo.GetLength() > 0)
            {
                StringTokenizer lines = new StringTokenizer(metaInfo.GetText(), "\r\n");
                while (lines.HasMoreTokens())
                {
                    metaLine.SetText(lines.NextToken());
                    if (metaLine.StartsWith("_dlc_DocId:"))
                    {
                        metaLine.SubstringFrom(14);
                        info.Set("DocumentId", metaLine.GetText());
                    }
                    else if (metaLine.StartsWith("_dlc_DocIdUrl:"))
                    {
                        metaLine.SubstringRange(17, metaLine.IndexOfText(", "));
                        info.Set("DocumentIdUrl", metaLine.GetText());
                    }
                }
            }
            else
            {
                // Without meta info, the document ID URL field holds both values separated by a
                // comma and space; for example u, ABC-1 gives DocumentIdUrl u and DocumentId
                // ABC-1.
                string docIdUrl = listItem.GetAttr("ows__dlc_DocIdUrl");
                if (!StringUtil2.IsEmpty(docIdUrl) && StringUtil2.Contains(docIdUrl, ", ", false))
                {
                    string[] parts = StringUtil2.Split(docIdUrl, ", ");
                    info.Set("DocumentIdUrl", parts[0]);
                    info.Set("DocumentId", parts[1]);
                }
            }
            return info;
        }

        /// <summary>
        /// Fetches the version history of fileName through the versions service, replacing the
        /// stored records and reporting each version to the sink.
        /// </summary>
        public void GetVersions(string fileName)
        {
            TextBuilder envelope = new TextBuilder();
            TextBuilder path = new TextBuilder();
            ValidateLibrary();
            versions.Clear();
            RefreshCredentials();
            BuildSoapEnvelopeSimple("GetVersions", envelope);
            path.SetText(LibraryPath());
            // The separator is added only when missing, so a library path ending in / does not
            // produce //.
            if (!path.EndsWith("/"))
            {
                path.Append("/");
            }
            path.AppendValueA(fileName);
            SetParameterEncoded("fileName", path.GetText());
            SetVectorOutput(true);
            ExecuteForSites(base.VersionsService.GetText(), envelope.GetText() + "/results;" + envelope.GetText() + "/results/result");
            for (int index = 0; index < items.GetCount(); index++)
            {
                ResultRecord record = new ResultRecord();
                item = items.GetItem(index);
                record.SetFallbackText(base.GetResponseAttribute("version"));
                record.SetExtraText(base.GetResponseAttribute("url"));
                record.SetValueText(base.GetResponseAttribute("createdBy"));
                record.SetNameText(base.GetResponseAttribute("comments"));
                record.SetTypeText(base.GetResponseAttribute("createdRaw"));
                // The size attribute goes through ParseIntText into the record's integer slot,
                // read back by GetSchemeName.
                record.SetIndex(ParseIntText(base.GetResponseAttribute("size")));
                versions.Add(record);
                NotifyVersion(record.GetNameText(), record.GetValueText(), record.GetTypeText(), record.GetIndex(), record.GetExtraText(), record.GetFallbackText());
            }
        }

        /// <summary>
        /// Requests metadata for fileName through the getDocsMetaInfo RPC; the name is
        /// bracket-escaped but sent without the library path or any URL encoding. The reply stays
        /// in rpcResponse after CheckRpcResponse.
        /// </summary>
        public void GetDocsMetaInfo(string fileName)
        {
            ValidateLibrary();
            TextBuilder escaped = new TextBuilder();
            if (GetStringLength(fileName) == 0)
            {
                throw new SoapException(908, "The document name you provided is invalid.");
            }
            EscapeBrackets(fileName, escaped);
            requestText.SetText("method=getDocsMetaInfo:");
            requestText.Append("&url_list=[");
            requestText.Append(escaped.GetText());
            requestText.Append("]");
            requestText.Append("&listHiddenDocs=true&listLinkInfo=true");
            requestText.Append("\n");
            rpcRequest.SetText(requestText.GetText());
            parseResponse = false;
            SendRpcRequest(rpcRequest, rpcResponse);
            CheckRpcResponse(rpcResponse.GetText());
        }

        /// <summary>
        /// Requests fileName from the library through the get document RPC; the raw reply is left
        /// in rpcResponse.
        /// </summary>
        public void GetDocument(string fileName)
        {
            ValidateLibrary();
            TextBuilder escaped = new TextBuilder();
            if (GetStringLength(fileName) == 0)
            {
                throw new SoapException(908, "The document name you provided is invalid.");
            }
            EscapeBrackets(fileName, escaped);
            requestText.SetText("method=get document:");
            requestText.Append("&service_name=/");
            requestText.Append("&document_name=");
            requestText.AppendValueA(LibraryPath());
            requestText.Append("/");
            requestText.AppendValueA(escaped.GetText());
            requestText.Append("&get_option=none");
            requestText.Append("\n");
            rpcRequest.SetText(requestText.GetText());
            SendRpcRequest(rpcRequest, rpcResponse);
        }

        /// <summary>
        /// Moves or copies a document by sending old and new URLs to the move document RPC. Both
        /// names must be non-empty and are bracket-escaped. The destination library is the current
        /// one when targetLibrary is empty, the text as given when name resolution is off, or the
        /// resolved path otherwise.
        /// </summary>
        private void MoveDocument(string fileName, string targetLibrary, string newName, bool copy)
        {
            ValidateLibrary();
            TextBuilder oldUrl = new TextBuilder();
            TextBuilder newUrl = new TextBuilder();
            TextBuilder escapedOld = new TextBuilder();
            TextBuilder escapedNew = new TextBuilder();
            if (GetStringLength(fileName) == 0)
            {
                throw new SoapException(908, "The document name you provided is invalid.");
            }
            if (GetStringLength(newName) == 0)
            {
                throw new SoapException(908, "The new document name you provided is invalid.");
            }
            EscapeBrackets(fileName, escapedOld);
            oldUrl.SetText(LibraryPath());
            oldUrl.Append("/");
            oldUrl.Append(escapedOld.GetText());
            if (targetLibrary == null || targetLibrary.Length == 0)
            {
                newUrl.SetText(LibraryPath());
            }
            else if (!resolveLibraryNames)
            {
                newUrl.SetText(targetLibrary);
            }
            else
            {
                TextBuilder resolved = new TextBuilder();
                ResolveLibraryName(targetLibrary, resolved);
                newUrl.SetText(resolved.GetText());
                // The resolved target path replaces the cached libraryName, so later calls through
                // LibraryPath use the target library until ChangeLibrary clears it.
                libraryName = resolved;
            }
            EscapeBrackets(newName, escapedNew);
            newUrl.Append("/");
            newUrl.Append(escapedNew.GetText());
            requestText.SetText("method=move+document%3a5%2e0%2e2%2e6738");
            requestText.Append("&service_name=/");
            requestText.Append("&oldUrl=");
            requestText.AppendValueB(oldUrl.GetText());
            requestText.Append("&newUrl=");
            requestText.AppendValueB(newUrl.GetText());
            requestText.Append("&url_list=[]");
            requestText.Append("&rename_option=findbacklinks");
            requestText.Append("&docopy=");
            requestText.Append(copy ? "true" : "false");
            rpcRequest.SetText(requestText.GetText());
            parseResponse = false;
            SendRpcRequest(rpcRequest, rpcResponse);
            CheckRpcResponse(rpcResponse.GetText());
        }

        /// <summary>
        /// Writes the URL path for a library name into result. With resolution on, it fetches the
        /// site's lists, matches the part before the first / against each list's title or
        /// default-view folder, then appends the rest of the name. With resolution off, it copies
        /// the name minus every character outside codes 1 to 128.
        /// </summary>
        private void ResolveLibraryName(string name, TextBuilder result)
        {
            TextBuilder envelope, title, viewUrl, listName, remainder;
            int slash, index;
            if (resolveLibraryNames)
            {
                envelope = new TextBuilder();
                title = new TextBuilder();
                viewUrl = new TextBuilder();
                listName = new TextBuilder();
                remainder = new TextBuilder();
                listName.SetText(name);
                // Example: Shared Documents/Sub gives listName Shared Documents and remainder
                // /Sub.
                slash = listName.IndexOfText("/");
                if (slash != -1)
                {
                    remainder.SetText(name);
                    listName.SubstringRange(0, slash);
                    remainder.SubstringFrom(slash);
                }
                RefreshCredentials();
                BuildSoapEnvelopeSimple("GetListCollection", envelope);
                SetVectorOutput(true);
                ExecuteForSites(ListsService.GetText(), envelope.GetText() + "/Lists/*/");
                for (index = 0; index < items.GetCount(); index++)
                {
                    item = items.GetItem(index);
                    viewUrl.SetText(base.GetResponseAttribute("DefaultViewUrl"));
                    title.SetText(base.GetResponseAttribute("Title"));
                    // Example: a default view URL /sites/a/Docs/Forms/AllItems.aspx is cut before
                    // /Forms/ and then after the last /, leaving Docs. Lists whose view URL lacks
                    // /Forms/ are skipped.
                    if (viewUrl.IndexOfText("/Forms/") > 0)
                    {
                        viewUrl.SubstringRange(0, viewUrl.LastIndexOfText("/Forms/"));
                        viewUrl.SubstringFrom(viewUrl.LastIndexOfText("/") + 1);
                    }
                    else
                    {
                        viewUrl.Clear();
                    }
                    if (viewUrl.GetLength() > 0)
                    {
                        // A substring match on either value is enough and the first list in reply
                        // order wins, so a short name can match a longer title.
                        if (title.ContainsText(listName.GetText()) || viewUrl.ContainsText(listName.GetText()))
                        {
                            result.SetText(viewUrl.GetText());
                            break;
                        }
                    }
                }
                // The remainder is appended whether or not a list matched.
                if (remainder.GetLength() > 0)
                {
                    result.Append(remainder.GetText());
                }
                SetTimeout((int)base.GetDataLimit());
                return;
            }
            TextBuilder source = new TextBuilder();
            result.Clear();
            source.SetText(name);
            // Example: a name containing è (code 232) comes back without that character; code 0 is
            // dropped as well.
            for (int position = 0; position < source.GetLength(); position++)
            {
                char current = source.CharAt(position);
                if (current > '\0' && current <= 128)
                {
                    result.AppendChar(current);
                }
            }
        }

        /// <summary>
        /// Builds the QueryOptions XML from the Subfolder, paging token and Scope settings, in that
        /// order; unset settings are left out, so with none set the result is an empty QueryOptions
        /// element.
        /// </summary>
        private void BuildQueryOptions(TextBuilder options)
        {
            options.SetText("<QueryOptions>");
            if (subfolder.GetLength() > 0)
            {
                TextBuilder folder = new TextBuilder();
                // Example: library title Team Docs resolved to TeamDocs turns the subfolder Team
                // Docs/Archive into TeamDocs/Archive, so a folder given by title is sent with the
                // URL path.
                if (subfolder.StartsWith(LibraryTitle()) && resolveLibraryNames)
                {
                    TextBuilder rest = new TextBuilder();
                    rest.Append(subfolder.GetText());
                    rest.SubstringFrom(LibraryTitle().Length);
                    folder.Append(LibraryPath());
                    folder.Append(rest.GetText());
                }
                else
                {
                    folder.SetText(subfolder.GetText());
                }
                options.Append("<Folder>");
                UrlEncodeValue(folder);
                options.Append(folder.GetText());
                options.Append("</Folder>");
            }
            if (pagingPosition.GetLength() > 0)
            {
                options.Append("<Paging ListItemCollectionPositionNext=\"");
                options.AppendValueC(pagingPosition.GetText());
                options.Append("\" />");
            }
            if (scope.GetLength() > 0)
            {
                options.Append("<ViewAttributes Scope=\"");
                options.Append(scope.GetText());
                options.Append("\" />");
            }
            options.Append("</QueryOptions>");
        }

        /// <summary>
        /// Reads or writes one named setting. A name given without a value returns the current
        /// text; a value stores it and returns an empty string. Names not handled here go to the
        /// base client, and read-only names such as DocumentCount ignore a value and return empty.
        /// </summary>
        protected internal override string ProcessOption(HeaderParameter option)
        {
            if (option.NameEquals("RowLimit"))
            {
                if (option.IsNameOnly())
                {
                    return rowLimit.GetText();
                }
                rowLimit.SetText(option.GetValueString());
            }
            else if (option.NameEquals("RawEntry"))
            {
                if (option.IsNameOnly())
                {
                    return rawEntry.GetText();
                }
                rawEntry.SetText(option.GetValueString());
            }
            else if (option.NameEquals("Subfolder"))
            {
                if (option.IsNameOnly())
                {
                    return subfolder.GetText();
                }
                subfolder.SetText(option.GetValueString());
            }
            else if (option.NameEquals("DocMetaInfo"))
            {
                if (option.IsNameOnly())
                {
                    return docMetaInfo.GetText();
                }
                docMetaInfo.SetText(option.GetValueString());
            }
            else if (option.NameEquals("DocComment"))
            {
                if (option.IsNameOnly())
                {
                    return docComment.GetText();
                }
                docComment.SetText(option.GetValueString());
            }
            else if (option.NameEquals("PagingId"))
            {
                if (option.IsNameOnly())
                {
                    return pagingId.GetText();
                }
                // A PagingId value goes through GetResponseAttribute, which also rewrites the
                // paging token.
                GetResponseAttribute(option.GetValueString());
            }
            else if (option.NameEquals("Scope"))
            {
                if (option.IsNameOnly())
                {
                    return scope.GetText();
                }
                scope.SetText(option.GetValueString());
            }
            else if (option.NameEquals("VersionURL"))
            {
                if (option.IsNameOnly())
                {
                    return versionUrl.GetText();
                }
                versionUrl.SetText(option.GetValue());
            }
            else if (option.NameEquals("ResolveLibraryNames"))
            {
                if (option.IsNameOnly())
                {
                    return resolveLibraryNames.ToString();
                }
                resolveLibraryNames = option.ValueAsBool();
            }
            else if (option.NameEquals("LibraryName"))
            {
                if (option.IsNameOnly())
                {
                    // Reading LibraryName runs ValidateLibrary first, so it can trigger a list
                    // lookup on the server and throws 904 when no library is set.
                    ValidateLibrary();
                    return libraryName.GetText();
                }
                // A LibraryName value overrides the resolved path directly; ValidateLibrary then
                // finds it non-empty and does not resolve.
                libraryName.SetText(option.GetValue());
            }
            else if (option.NameEquals("ViewId"))
            {
                if (option.IsNameOnly())
                {
                    return viewId.GetText();
                }
                viewId.SetText(option.GetValueString());
            }
            else if (option.NameEquals("UseSOAP"))
            {
                if (option.IsNameOnly())
                {
                    return useSoap.ToString();
                }
                useSoap = option.ValueAsBool();
            }
            else if (option.NameEquals("CheckInType"))
            {
                if (option.IsNameOnly())
                {
                    return checkInType.ToString();
                }
                checkInType = option.ValueAsInt();
            }
            else if (option.NameEquals("CheckOutToLocal"))
            {
                if (option.IsNameOnly())
                {
                    return checkOutToLocal.ToString();
                }
                checkOutToLocal = option.ValueAsBool();
            }
            else if (option.NameEquals("LastModified"))
            {
                if (option.IsNameOnly())
                {
                    return lastModified.GetText() ?? "";
                }
                lastModified.SetText(option.GetValue());
            }
            else if (option.NameEquals("StoreDocumentList"))
            {
                if (option.IsNameOnly())
                {
                    return storeDocumentList.ToString();
                }
                storeDocumentList = option.ValueAsBool();
            }
            else if (option.NameEquals("DocumentCount"))
            {
                if (option.IsNameOnly())
                {
                    // Counts stored rows, so it is 0 unless StoreDocumentList was on during the
                    // last listing.
                    return docFileNames.Count().ToString();
                }
            }
            else if (option.NameEquals("DocumentIndex"))
            {
                if (option.IsNameOnly())
                {
                    return documentIndex.ToString();
                }
                // Selects which stored row the DocumentField* options read; a negative value
                // switches them back to the last listed row in currentFields.
                int value = option.ValueAsInt();
                documentIndex = value;
            }
            else if (option.NameEquals("DocumentFileName"))
            {
                if (option.IsNameOnly())
                {
                    // Each per-row Document* getter returns an empty string for an index outside
                    // the stored rows.
                    int index = option.GetIndex();
                    if (index < 0 || index >= docFileNames.Count())
                    {
                        return "";
                    }
                    return docFileNames.GetString(index);
                }
            }
            else if (option.NameEquals("DocumentFileReference"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= docFileRefs.Count())
                    {
                        return "";
                    }
                    return docFileRefs.GetString(index);
                }
            }
            else if (option.NameEquals("DocumentCreated"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= docCreated.Count())
                    {
                        return "";
                    }
                    return docCreated.GetString(index);
                }
            }
            else if (option.NameEquals("DocumentModified"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= docModified.Count())
                    {
                        return "";
                    }
                    return docModified.GetString(index);
                }
            }
            else if (option.NameEquals("DocumentAuthor"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= docAuthors.Count())
                    {
                        return "";
                    }
                    return docAuthors.GetString(index);
                }
            }
            else if (option.NameEquals("DocumentCheckedOutBy"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= docCheckedOutBy.Count())
                    {
                        return "";
                    }
                    return docCheckedOutBy.GetString(index);
                }
            }
            else if (option.NameEquals("DocumentSourceControlVersion"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= docVersions.Count())
                    {
                        return "";
                    }
                    return docVersions.GetString(index);
                }
            }
            else if (option.NameEquals("DocumentIsFolder"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= docIsFolder.Count())
                    {
                        return "";
                    }
                    return docIsFolder.GetString(index);
                }
            }
            else if (option.NameEquals("IncludeOrderById"))
            {
                if (option.IsNameOnly())
                {
                    return includeOrderById.ToString();
                }
                includeOrderById = option.ValueAsBool();
            }
            else if (option.NameEquals("DocumentFieldCount"))
            {
                if (option.IsNameOnly())
                {
                    // An index past the stored rows yields 0 rather than an error.
                    if (documentIndex < 0)
                    {
                        return currentFields.Count().ToString();
                    }
                    if (documentFields.Size() > documentIndex)
                    {
                        return ((FieldValueList)documentFields.GetAt(documentIndex)).Count().ToString();
                    }
                    return "0";
                }
            }
            else if (option.NameEquals("DocumentFieldName"))
            {
                if (option.IsNameOnly())
                {
                    if (documentIndex < 0)
                    {
                        return currentFields.GetName(option.GetIndex());
                    }
                    if (documentFields.Size() > documentIndex)
                    {
                        return ((FieldValueList)documentFields.GetAt(documentIndex)).GetName(option.GetIndex());
                    }
                    return "";
                }
            }
            else
            {
                // Unlike the other getters, DocumentFieldValue answers whether or not a value is
                // given.
                if (option.NameEquals("DocumentFieldValue"))
                {
                    if (documentIndex < 0)
                    {
                        return currentFields.GetValue(option.GetIndex());
                    }
                    if (documentFields.Size() > documentIndex)
                    {
                        return ((FieldValueList)documentFields.GetAt(documentIndex)).GetValue(option.GetIndex());
                    }
                    return "";
                }
                if (option.NameEquals("Query"))
                {
                    if (option.IsNameOnly())
                    {
                        return query.GetText();
                    }
                    query.SetText(option.GetValue());
                }
                else if (option.NameEquals("GetDocsMetaInfo"))
                {
                    // GetDocsMetaInfo and GetDocument as options run the RPC call with the value
                    // as file name and return empty; without a value they do nothing.
                    if (!option.IsNameOnly())
                    {
                        GetDocsMetaInfo(option.GetValue());
                    }
                }
                else if (option.NameEquals("GetDocument"))
                {
                    if (!option.IsNameOnly())
                    {
                        GetDocument(option.GetValue());
                    }
                }
                else if (option.NameEquals("IncludeFieldsWithViewId"))
                {
                    if (option.IsNameOnly())
                    {
                        return includeFieldsWithViewId.ToString();
                    }
                    includeFieldsWithViewId = option.ValueAsBool();
                }
                else if (option.NameEquals("AllowTransferEventOnly"))
                {
                    if (option.IsNameOnly())
                    {
                        return allowTransferEventOnly.ToString();
                    }
                    allowTransferEventOnly = option.ValueAsBool();
                }
                else
                {
                    return base.ProcessOption(option);
                }
            }
            return "";
        }

        /// <summary>
        /// Forwards one listed row to the sink; nothing happens when no sink is set.
        /// </summary>
        public void NotifyListItem(string fileName, string fileRef, string created, string modified, string author, string checkedOutBy, string version, bool isFolder)
        {
            if (sink != null)
            {
                sink.OnListItem(fileName, fileRef, created, modified, author, checkedOutBy, version, isFolder);
            }
        }

        /// <summary>
        /// Forwards one version to the sink with its size as the long argument; nothing happens
        /// when no sink is set.
        /// </summary>
        public void NotifyVersion(string comments, string createdBy, string created, long size, string url, string version)
        {
            if (sink != null)
            {
                sink.OnVersion(comments, createdBy, created, size, url, version);
            }
        }
    }
}
