/*
 * Operations and request handlers for two HTTP APIs: a file-sharing API on api.dropboxapi.com and
 * content.dropboxapi.com, and a cloud object-storage API with an IAM token endpoint. Each
 * operation gathers inputs from a MelmeTro.MIRORELContext and builds a JSON body with
 * JsonPathWriter. It then sends the body through DropboxRequestHandler or
 * CloudStorageRequestHandler, which set headers and authorization, pick a transport for the reply
 * and turn failures into exceptions. Replies come back through IItemReceiver.SinkContext or
 * MIRORELCallback.FireItem, which copy reply attributes into outputs and call PushItem. Several
 * operations keep per-call state in instance fields that Exec sets before the request is sent.
 */
namespace OAuthClient {

    /// <summary>
    /// Request handler shared by the file-sharing operations. It adds impersonation and team
    /// headers, chooses between a streaming and a JSON transport, and maps reply error text to
    /// exceptions.
    /// </summary>
    internal class DropboxRequestHandler : RequestBase {

        public DropboxRequestHandler() : base() {
        }

        public DropboxRequestHandler(MelmeTro.MIRORELContext b) : base(b) {
        }

        /// <summary>
        /// Headers are chosen from inputs in three independent steps: impersonation, content type,
        /// then team path root. In "admin" mode the admin header is used only when
        /// supportsAdminMode also holds; otherwise the same user id goes in the select-user header.
        /// A mode other than "admin" or "user" adds no impersonation header.
        /// </summary>
        public override void ApplyContentType() {
            if (StringUtil2.kd(A.GetInput("canImpersonate"), false)) {
                if (StringUtil2.kC(A.GetInputItem().GetAttr("ImpersonateUserMode"), "admin")) {
                    if (StringUtil2.kd(A.GetInput("supportsAdminMode"), false)) {
                        Q.SetHeader("Dropbox-API-Select-Admin", A.GetInputItem().GetAttr("ImpersonateUserId"));
                    }
                    else {
                        Q.SetHeader("Dropbox-API-Select-User", A.GetInputItem().GetAttr("ImpersonateUserId"));
                    }
                }
                else if (StringUtil2.kC(A.GetInputItem().GetAttr("ImpersonateUserMode"), "user")) {
                    Q.SetHeader("Dropbox-API-Select-User", A.GetInputItem().GetAttr("ImpersonateUserId"));
                }
            }
            // Team namespace calls get an empty content type, and every other call gets
            // application/json.
            if (StringUtil2.kd(A.GetInput("isTeamNamespaceCall"), false)) {
                Q.SetContentType("");
            }
            else {
                Q.SetContentType("application/json");
            }
            // The path-root header needs all three conditions. With TeamNamespaceID 123 the value
            // is {".tag": "namespace_id", "namespace_id": "123"}, built by plain concatenation.
            if (StringUtil2.kd(A.GetInput("supportsTeams"), false) && StringUtil2.kd(A.GetInput("IncludeTeamResources"), false) && !StringUtil2.Tk(A.GetInput("TeamNamespaceID"))) {
                Q.SetHeader("Dropbox-API-Path-Root", "{\".tag\": \"namespace_id\", \"namespace_id\": \"" + A.GetInput("TeamNamespaceID") + "\"}");
            }
        }

        /// <summary>
        /// A streaming transport is used for link deletion and for downloadfile or
        /// deletepermanently outside team namespace calls. Every other call gets an HttpTransport
        /// that reads JSON paging fields. Because &amp;&amp; binds tighter than ||, the condition
        /// is (isDeleteLinks and _op is dropboxadoDelete) or (operationname given, not a team
        /// namespace call, and the name is one of the two).
        /// </summary>
        public override CsvOperationBase2 CreateTransport() {
            string b = A.GetInput("operationname");
            if (StringUtil2.kd(A.GetInput("isDeleteLinks"), false) && StringUtil2.kC(A.GetInput("_op"), "dropboxadoDelete") || !StringUtil2.Tk(b) && !StringUtil2.kd(A.GetInput("isTeamNamespaceCall"), false) && (StringUtil2.kC(b, "downloadfile") || StringUtil2.kC(b, "deletepermanently"))) {
                return new StreamTransportBase(A);
            }
            HttpTransport q = new HttpTransport(A, false);
            // The reply's cursor is mapped to rows@next and has_more to hasMore, which carry the
            // paging state into the next page request.
            q.y.t("/json/cursor", "rows@next");
            q.y.t("/json/has_more", "hasMore");
            q.A.SetExpectedRoot("application/json");
            // The value map is set before WriteRow, so the link-permission arrays are named when
            // the transport starts.
            q.A.SetValueMap(this.BuildValueMap());
            q.WriteRow();
            return q;
        }

        /// <summary>
        /// Maps the two nested link-permission array paths to flat column names joined by
        /// underscores.
        /// </summary>
        private HeaderCollection BuildValueMap() {
            HeaderCollection b = new HeaderCollection();
            b.t("/json/links/link_permissions/visibility_policies", "links_link_permissions_visibility_policies");
            b.t("/json/links/link_permissions/audience_options", "links_link_permissions_audience_options");
            return b;
        }

        /// <summary>
        /// The reply text from E() is checked only when an exception occurred, and the tests run in
        /// order: text matches first, then v.ka() against 400. With operationname downloadfile and
        /// a reply containing not_found, the message is "The resource you tried to downloadfile was
        /// not found". An exception that matches none of these, and any call with a null exception,
        /// goes on to base.ThrowOnError.
        /// </summary>
        public override void ThrowOnError(System.Exception b) {
            if (b != null) {
                string d = E();
                if (d.Contains("not_found") || d.Contains("invalid_file")) {
                    throw new InternalException("The resource you tried to " + A.GetInput("operationname") + " was not found");
                }
                else if (d.Contains("did not match pattern")) {
                    throw new InternalException(d);
                }
                else if (d.Contains("Dropbox Business")) {
                    // The Dropbox Business text and the 400 case both pass v.ka() as a string
                    // code, with the reply text as the message.
                    throw DropboxErrorMessages.CreateException(string.Concat(this.v.ka()), d);
                }
                else if (this.v.ka() == 400) {
                    throw DropboxErrorMessages.CreateException(string.Concat(this.v.ka()), d);
                }
            }
            base.ThrowOnError(b);
        }
    }

    /// <summary>
    /// Base for sharing operations whose reply may be an async job. The fields status and
    /// asyncJobId are filled by SinkContext while replies are parsed, and SubmitRequest reads them
    /// to decide whether to poll.
    /// </summary>
    internal class SharingJobOperation : IItemReceiver {

        /// <summary>
        /// Posts body c to URL b and parses the reply under /json, which calls SinkContext. If the
        /// reply's _tag is async_job_id and a job id was seen, it polls check_job_status up to 20
        /// times with a body holding only that id. It stops early once a reply's _tag is complete.
        /// Polls run back to back, with no wait between them. Exactly one item is pushed at the
        /// end, with the last status seen as Status.
        /// </summary>
        internal void SubmitRequest(MelmeTro.MIRORELContext a, string b, JsonPathWriter c) {
            DropboxRequestHandler e = new DropboxRequestHandler(a);
            e.H(c.ToString(), b);
            e.hiv.WriteValue(this);
            string g = e.k("post");
            JsonItemParser j = new JsonItemParser(a);
            j.SetItemSink(this);
            j.ParseAtPath(g, "/json");
            if (StringUtil2.kC(status, "async_job_id") && !StringUtil2.Tk(asyncJobId)) {
                for (int i = 0; i < 20; i++) {
                    c = new JsonPathWriter();
                    c.AddPathWithType("/json/async_job_id", asyncJobId, JsonNodeKind<EmptyMarker>.F);
                    // The same handler e is reused for polls: the new body goes to e.v.P and the
                    // URL on Q is replaced, so headers set on the first request stay in place.
                    e.v.P(c.ToString());
                    e.Q.SetUrl("https://api.dropboxapi.com/2/sharing/check_job_status");
                    g = e.k("post");
                    JsonItemParser l = new JsonItemParser(a);
                    l.SetItemSink(this);
                    l.ParseAtPath(g, "/json");
                    if (StringUtil2.kC(status, "complete")) {
                        break;
                    }
                }
            }

            if (status != null) {
                a.GetOutputItem().SetAttr("Status", status);
            }
            a.PushItem();
        }

        /// <summary>
        /// status is overwritten on every parsed reply, so after polling it holds the latest _tag.
        /// asyncJobId is taken only while Tk holds for it, so the first job id seen is kept for all
        /// polls.
        /// </summary>
        public void SinkContext(MelmeTro.MIRORELContext a) {
            status = a.GetOutputItem().GetAttr("_tag");
            if (StringUtil2.Tk(asyncJobId)) {
                asyncJobId = a.GetOutputItem().GetAttr("async_job_id");
            }
        }

        public void SinkItems(ItemList<MelmeTro.MIRORELItem> a) {
        }

        /// <summary>
        /// Starts as an empty string rather than null, and SinkContext replaces it with whatever
        /// GetAttr returns for _tag.
        /// </summary>
        private string status = "";

        private string asyncJobId = "";
    }

    /// <summary>
    /// Token request for the code grant. When AuthMode is APP it adds token_access_type=offline to
    /// the token parameters, and it always asks for a JSON reply through an HttpRequestSettings
    /// built from the input item.
    /// </summary>
    internal class DropboxTokenRequest : OAuthGetTokensOperation {

        public override void PrepareState(MelmeTro.MIRORELContext a, OAuthSettings b) {
            if (StringUtil2.kC(a.GetInput("AuthMode"), "APP")) {
                b.TokenParams().t("token_access_type", "offline");
            }
            HttpRequestSettings c = new HttpRequestSettings(a.GetInputItem(), ProviderUtilities.GetLogger(a));
            c.SetAccept("application/json");
            b.Transport(c);
        }
    }

    /// <summary>
    /// Adds token_access_type=offline to every authorization URL this operation builds, whatever
    /// the auth mode.
    /// </summary>
    internal class OfflineTokenHandler : OAuthGetAuthorizationUrlOperation {

        public override void PrepareState(MelmeTro.MIRORELContext a, OAuthSettings b) {
            b.TokenParams().t("token_access_type", "offline");
        }
    }

    internal class GetSpaceUsageOperation : MelmeTro.MIRORELOperation, IItemReceiver {

        /// <summary>
        /// Posts the literal body null to get_space_usage. The reply is parsed into SinkContext
        /// through the receiver passed to hiv.WriteValue.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext a) {
            DropboxRequestHandler b = new DropboxRequestHandler(a);
            b.H("null", "https://api.dropboxapi.com/2/users/get_space_usage");
            b.hiv.WriteValue(this);
            b.j("post");
        }

        public string Info() {
            return null;
        }

        /// <summary>
        /// Copies used to the Used output. Allocated is set only when allocation_.tag is
        /// individual, so other allocation kinds leave it unset. One item is pushed for each reply
        /// item parsed.
        /// </summary>
        public void SinkContext(MelmeTro.MIRORELContext a) {
            string b = a.GetOutputItem().GetAttr("used");
            a.SetOutput("Used", b);
            if (StringHelper.i(a.GetOutputItem().GetAttr("allocation_.tag"), "individual")) {
                string c = a.GetOutputItem().GetAttr("allocation_allocated");
                a.SetOutput("Allocated", c);
            }
            a.PushItem();
        }

        public void SinkItems(ItemList<MelmeTro.MIRORELItem> a) {
        }
    }

    internal class MoveFileOperation : MelmeTro.MIRORELOperation, IItemReceiver {

        public string Info() {
            return null;
        }

        /// <summary>
        /// Moves one file with move_v2, or several with move_batch_v2 when ObjectPathsAggregate is
        /// given. The batch entries come either from a table named by a value ending in #TEMP or
        /// from the aggregate text inserted as-is under /json/entries. allow_ownership_transfer and
        /// autorename are always written, as the lower-cased text from Tc, so unset inputs send
        /// false.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext a) {
            fromPath = a.GetInput("from_path");
            toPath = a.GetInput("to_path");
            autoRename = StringUtil2.kd(a.GetInput("autorename"), false);
            allowOwnershipTransfer = StringUtil2.kd(a.GetInput("allow_ownership_transfer"), false);
            objectPathsAggregate = a.GetInput("ObjectPathsAggregate");
            // The connection object must be present in the context for the #TEMP path, because the
            // table is read through it.
            connection = (IConnection)a.GetObject("connection");
            body.AddPath("/json/allow_ownership_transfer", StringUtil2.Tc(allowOwnershipTransfer).ToLower());
            body.AddPath("/json/autorename", StringUtil2.Tc(autoRename).ToLower());
            if (!StringUtil2.Tk(objectPathsAggregate)) {
                if (objectPathsAggregate.EndsWith("#TEMP")) {
                    RowSource b;
                    try {
                        // Any failure while opening the table is wrapped in TimeParseException, so
                        // the caller sees that type rather than the original exception.
                        b = connection.Tb().S(EvdeFen.Sql.SqlTable.CreateBuilder(objectPathsAggregate).Build());
                    }
                    catch (System.Exception n) {
                        throw new TimeParseException(n);
                    }
                    // A table with no fields writes no entries, and the batch request is still
                    // sent. Each row becomes the next index: two rows produce entries[0] and
                    // entries[1], each with from_path and to_path.
                    if (b.GetFieldCount() > 0) {
                        int e = b.GetOrdinal("from_path");
                        int g = b.GetOrdinal("to_path");
                        int i = 0;
                        while (b.MoveNext()) {
                            string j = b.GetString(e);
                            string l = b.GetString(g);
                            body.AddPath("/json/entries[" + i + "]/from_path", StringUtil2.Ew(j));
                            body.AddPath("/json/entries[" + i + "]/to_path", StringUtil2.Ew(l));
                            i++;
                        }

                    }

                }
                else {
                    body.AddPath("/json/entries", objectPathsAggregate);
                }
                // After the batch request the method returns, so from_path and to_path inputs are
                // ignored when an aggregate is given.
                SendMove(body.ToString(), a, "https://api.dropboxapi.com/2/files/move_batch_v2");
                return;
            }
            body.AddPath("/json/from_path", StringUtil2.Ew(fromPath));
            body.AddPath("/json/to_path", StringUtil2.Ew(toPath));
            SendMove(body.ToString(), a, "https://api.dropboxapi.com/2/files/move_v2");
        }

        /// <summary>
        /// Sends body a to URL e. Success is reported only when v.ka() is 200, and then a single
        /// item with success=true is pushed; any other value pushes nothing.
        /// </summary>
        private void SendMove(string a, MelmeTro.MIRORELContext b, string e) {
            DropboxRequestHandler g = new DropboxRequestHandler(b);
            g.H(a, e);
            g.hiv.WriteValue(this);
            g.j("post");
            if (g.v.ka() == 200) {
                b.SetOutput("success", "true");
                b.PushItem();
            }
        }

        public void SinkContext(MelmeTro.MIRORELContext a) {
        }

        public void SinkItems(ItemList<MelmeTro.MIRORELItem> a) {
        }

        /// <summary>
        /// Created once per instance and never cleared, so each Exec adds to the same writer.
        /// </summary>
        private JsonPathWriter body = new JsonPathWriter();

        private bool allowOwnershipTransfer;

        private bool autoRename;

        private string fromPath;

        private string toPath;

        private string objectPathsAggregate;

        private IConnection connection;
    }

    /// <summary>
    /// Refresh-token request that only adds a JSON Accept header through an HttpRequestSettings
    /// built from the input item.
    /// </summary>
    internal class JsonRequestHandler : OAuthRefreshTokenOperation {

        public override void PrepareState(MelmeTro.MIRORELContext a, OAuthSettings b) {
            HttpRequestSettings c = new HttpRequestSettings(a.GetInputItem(), ProviderUtilities.GetLogger(a));
            c.SetAccept("application/json");
            b.Transport(c);
        }
    }

    internal class RenameResourceOperation : MelmeTro.MIRORELOperation {

        public string Info() {
            return null;
        }

        /// <summary>
        /// Renames by moving the resource to a sibling path. The input item is copied, from_path
        /// and to_path are set on the copy, and MoveFileOperation runs through GetFeed. Success is
        /// read from the first item it returns. Output attributes are cleared before Success is
        /// set, so only Success is left from this step.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext a) {
            context = a;
            item = context.CreateItem();
            StringUtil2.Ji(context.GetInputItem(), item, false);
            path = item.GetAttr("path");
            newName = item.GetAttr("newName");
            // Both path and newName are required, and a missing one stops the call before any
            // request is made.
            if (StringUtil2.Tk(path) || StringUtil2.Tk(newName)) {
                throw new MelmeTro.MIRORELException("500", "The input newName and path need to be specified in order to use the RenameResource stored procedure");
            }
            item.SetAttr("from_path", path);
            item.SetAttr("to_path", BuildTargetPath());
            string b = context.GetFeed(new MoveFileOperation(), item)[0].GetAttr("success");
            a.GetOutputItem().ClearAttrs("*");
            a.SetOutput("Success", StringUtil2.nY(b));
            a.PushItem();
        }

        /// <summary>
        /// Keeps the parent folder of path and appends newName. For /docs/a.txt the last slash is
        /// at index 5, so 0 and 6 go to StringHelper.S and b.txt is appended to its result. A path
        /// with no slash is rejected.
        /// </summary>
        private string BuildTargetPath() {
            int a = path.LastIndexOf("/");
            if (a == -1) {
                throw new MelmeTro.MIRORELException("500", "Please enter a valid path!");
            }
            return StringHelper.S(path, 0, a + 1) + newName;
        }

        private MelmeTro.MIRORELItem item;

        private MelmeTro.MIRORELContext context;

        internal string path;

        internal string newName;
    }

    internal class ShareFolderOperation : SharingJobOperation, MelmeTro.MIRORELOperation {

        /// <summary>
        /// Builds the share_folder body. The four policy inputs are optional and lower-cased when
        /// present, path is always sent, and force_async is written with kind m instead of F. The
        /// async-job handling in SubmitRequest covers the case where the service returns a job id.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext a) {
            string b = a.GetInput("Path");
            string c = a.GetInput("AclUpdatePolicy");
            string e = a.GetInput("MemberPolicy");
            string g = a.GetInput("SharedLinkPolicy");
            string i = a.GetInput("ViewerInfoPolicy");
            bool j = StringUtil2.kd(a.GetInput("ForceAsync"), false);
            JsonPathWriter l = new JsonPathWriter();
            l.AddPathWithType("/json/path", b, JsonNodeKind<EmptyMarker>.F);
            if (c != null) {
                l.AddPathWithType("/json/acl_update_policy", c.ToLower(), JsonNodeKind<EmptyMarker>.F);
            }
            if (e != null) {
                l.AddPathWithType("/json/member_policy", e.ToLower(), JsonNodeKind<EmptyMarker>.F);
            }
            if (g != null) {
                l.AddPathWithType("/json/shared_link_policy", g.ToLower(), JsonNodeKind<EmptyMarker>.F);
            }
            if (i != null) {
                l.AddPathWithType("/json/viewer_info_policy", i.ToLower(), JsonNodeKind<EmptyMarker>.F);
            }
            l.AddPathWithType("/json/force_async", StringUtil2.Tc(j).ToLower(), JsonNodeKind<EmptyMarker>.m);
            this.SubmitRequest(a, "https://api.dropboxapi.com/2/sharing/share_folder", l);
        }

        public string Info() {
            return null;
        }
    }

    internal class UnshareFolderOperation : SharingJobOperation, MelmeTro.MIRORELOperation {

        /// <summary>
        /// Builds the unshare_folder body with the folder id and leave_a_copy, which defaults to
        /// false, then reuses the async-job polling in SubmitRequest.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext a) {
            string b = a.GetInput("FolderId");
            bool c = StringUtil2.kd(a.GetInput("LeaveCopy"), false);
            JsonPathWriter e = new JsonPathWriter();
            e.AddPathWithType("/json/shared_folder_id", b, JsonNodeKind<EmptyMarker>.F);
            e.AddPathWithType("/json/leave_a_copy", StringUtil2.Tc(c).ToLower(), JsonNodeKind<EmptyMarker>.m);
            this.SubmitRequest(a, "https://api.dropboxapi.com/2/sharing/unshare_folder", e);
        }

        public string Info() {
            return null;
        }
    }

    internal class UpdateResourceOperation : MelmeTro.MIRORELOperation, IItemReceiver {

        public string Info() {
            return null;
        }

        /// <summary>
        /// Updates one property group on path. AddorUpdateFields and template_id are required, and
        /// the checks run after the path has been written to the body. Fields come from a #TEMP
        /// table with name and value columns, one array index per row, or from the input text
        /// inserted as-is. Only one remove_fields entry can be sent, at index 0.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext a) {
            addOrUpdateFields = a.GetInput("AddorUpdateFields");
            path = a.GetInput("path");
            removeFields = a.GetInput("remove_fields");
            templateId = a.GetInput("template_id");
            connection = (IConnection)a.GetObject("connection");
            body = new JsonPathWriter();
            body.AddPath("/json/path", StringUtil2.Ew(path));
            if (StringUtil2.Tk(addOrUpdateFields)) {
                throw DropboxErrorMessages.CreateException("UpdateResource", "The input {0} is required for the {1}", new object[]{"AddorUpdateFields", "UpdateResource stored procedure"});
            }

            if (StringUtil2.Tk(templateId)) {
                throw DropboxErrorMessages.CreateException("UpdateResource", "The input {0} is required for the {1}", new object[]{"template_id", "UpdateResource stored procedure"});
            }

            if (addOrUpdateFields.EndsWith("#TEMP")) {
                RowSource b;
                try {
                    // As in MoveFileOperation, table access errors are wrapped in
                    // TimeParseException.
                    b = connection.Tb().S(EvdeFen.Sql.SqlTable.CreateBuilder(addOrUpdateFields).Build());
                }
                catch (System.Exception p) {
                    throw new TimeParseException(p);
                }
                if (b.GetFieldCount() > 0) {
                    int e = b.GetOrdinal("name");
                    int g = b.GetOrdinal("value");
                    int i = 0;
                    while (b.MoveNext()) {
                        string j = b.GetString(e);
                        string l = b.GetString(g);
                        body.AddPath("/json/update_property_groups[0]/add_or_update_fields[" + i + "]/name", StringUtil2.Ew(j));
                        body.AddPath("/json/update_property_groups[0]/add_or_update_fields[" + i + "]/value", StringUtil2.Ew(l));
                        i++;
                    }

                }

            }
            else {
                body.AddPath("/json/update_property_groups[0]/add_or_update_fields", addOrUpdateFields);
            }

            if (!StringUtil2.Tk(removeFields)) {
                body.AddPath("/json/update_property_groups[0]/remove_fields[0]", StringUtil2.Ew(removeFields));
            }
            body.AddPath("/json/update_property_groups[0]/template_id", StringUtil2.Ew(templateId));
            SendUpdate(body.ToString(), a);
        }

        /// <summary>
        /// Posts the update. An exception from the call is kept quiet only when v.ka() is 200 and
        /// the exception text from wZ contains (Unknown Source) or the null-reference message;
        /// every other exception is rethrown. Success is pushed only when v.ka() is 200.
        /// </summary>
        private void SendUpdate(string a, MelmeTro.MIRORELContext b) {
            DropboxRequestHandler e = new DropboxRequestHandler(b);
            e.H(a, "https://api.dropboxapi.com/2/file_properties/properties/update");
            e.hiv.WriteValue(this);
            try {
                e.j("post");
            }
            catch (MelmeTro.MIRORELException g) {
                if (!StringUtil2.wZ(g).Contains("(Unknown Source)") && !StringUtil2.wZ(g).Contains("Object reference not set to an instance of an object.") || e.v.ka() != 200) {
                    throw;
                }
            }
            if (e.v.ka() == 200) {
                b.SetOutput("success", "true");
                b.PushItem();
            }
        }

        public void SinkContext(MelmeTro.MIRORELContext a) {
        }

        public void SinkItems(ItemList<MelmeTro.MIRORELItem> a) {
        }

        private string addOrUpdateFields;

        private string path;

        private string removeFields;

        private string templateId;

        private IConnection connection;

        private JsonPathWriter body;
    }

    internal class UploadFileOperation : MelmeTro.MIRORELOperation, IItemReceiver {

        /// <summary>
        /// Uploads file bytes to files/upload. The bytes come from LocalFilePath when given, and
        /// otherwise from the stream:content object, whose FileName must then be supplied. Path is
        /// always required. By precedence the check fails when Path is missing, or when
        /// LocalFilePath is missing and either the content or FileName is too. With a local path
        /// and no FileName, the name is taken from the path through PathSeparatorHolder.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext a) {
            IConnection b = (IConnection)a.GetObject("connection");
            if (!StringUtil2.Tk(a.GetInput("LocalFilePath"))) {
                // A local path makes the operation report a disk I/O use to the connection before
                // any input is checked.
                b.D(OperationKinds.DiskIoKeyword, "UploadFile");
            }
            string c = a.GetInput("Path");
            string d = a.GetInput("LocalFilePath");
            BinaryValue e = (BinaryValue)a.GetObject("stream:content");
            string i = a.GetInput("FileName");
            if (StringUtil2.Tk(c) || StringUtil2.Tk(d) && (e == null || StringUtil2.Tk(i))) {
                throw new MelmeTro.MIRORELException("Execute Request", "Path and LocalFilePath (or Content and FileName), are required inputs to upload a file.");
            }
            if (StringUtil2.Tk(i) && !StringUtil2.Tk(d)) {
                i = new PathSeparatorHolder(d).j();
            }
            byte[] j = StringUtil2.Tk(d) ? StringUtil2.k(e) : FileLoader.k(a, d, 2);
            DropboxRequestHandler p = new DropboxRequestHandler(a);
            p.H(null, "https://content.dropboxapi.com/2/files/upload");
            p.hiv.WriteValue(this);
            // The bytes go to v.q, and the upload arguments travel in the Dropbox-API-Arg header,
            // because the body carries only raw octet-stream data.
            p.v.q(j);
            p.Q.SetUseKeepAlive(true);
            p.Q.SetContentType("application/octet-stream");
            p.Q.SetHeader("Dropbox-API-Arg", BuildApiArg(a, c, i));
            string l = p.k("post");
            ParseResponse(a, b, l);
        }

        /// <summary>
        /// Builds a name map from the UploadFile procedure's parameters. Each parameter with an
        /// other:internalname is mapped from /json/&lt;internalname&gt; to its own name, and
        /// parameters without one are skipped. The reply is then parsed with empty values left out,
        /// so SinkContext sees the mapped names.
        /// </summary>
        private void ParseResponse(MelmeTro.MIRORELContext a, IConnection b, string c) {
            ProcedureParameterList d = b.q("", "", "UploadFile");
            HeaderCollection e = new HeaderCollection();
            for (int i = 0; i < d.D(); i++) {
                string j = d.GetExtraInfoByIndex(i, "other:internalname");
                if (!StringUtil2.Tk(j)) {
                    string l = d.GetParameterNameAt(i);
                    e.t("/json/" + j, l);
                }

            }

            JsonItemParser n = new JsonItemParser(a);
            n.SetNameMap(e);
            n.SetRepeatOrder(false);
            n.SetIncludeEmpty(false);
            n.SetItemSink(this);
            n.ParseAtPath(c, "/json");
        }

        /// <summary>
        /// Builds the JSON for the Dropbox-API-Arg header. mode defaults to add, and autorename and
        /// mute are always written. strict_conflict is added only when true, and client_modified,
        /// content_hash and property_groups only when given. SetKeepEmpty(false) is called before
        /// any value is added.
        /// </summary>
        private string BuildApiArg(MelmeTro.MIRORELContext a, string b, string c) {
            string d = StringUtil2.kq(a.GetInput("Mode"), "add");
            bool e = StringUtil2.kd(a.GetInput("AutoRename"), false);
            bool i = StringUtil2.kd(a.GetInput("Mute"), false);
            bool q = StringUtil2.kd(a.GetInput("StrictConflict"), false);
            string j = a.GetInput("ClientModified");
            string l = a.GetInput("ContentHash");
            string n = a.GetInput("PropertyGroups");
            JsonPathWriter p = new JsonPathWriter();
            p.SetKeepEmpty(false);
            // Joins folder and file name. When EA rejects /docs, the path becomes /docs/ and then
            // /docs/a.txt, which is JSON-escaped and wrapped in quotes here because it is added
            // with kind iah. PropertyGroups is added with the same kind and is not quoted.
            b = StringUtil2.EA(b, "/", true) ? b : b + "/";
            b = "\"" + JsonStringEscaper.EscapeJson(b + c) + "\"";
            p.AddPathWithType("/json/path", b, JsonNodeKind<EmptyMarker>.iah);
            p.AddPathWithType("/json/mode", StringUtil2.nY(d), JsonNodeKind<EmptyMarker>.F);
            p.AddPathWithType("/json/autorename", StringUtil2.Tc(e).ToLower(), JsonNodeKind<EmptyMarker>.m);
            p.AddPathWithType("/json/mute", StringUtil2.Tc(i).ToLower(), JsonNodeKind<EmptyMarker>.m);
            if (q) {
                p.AddPathWithType("/json/strict_conflict", "true", JsonNodeKind<EmptyMarker>.m);
            }
            if (!StringUtil2.Tk(j)) {
                p.AddPathWithType("/json/client_modified", j, JsonNodeKind<EmptyMarker>.F);
            }
            if (!StringUtil2.Tk(l)) {
                p.AddPathWithType("/json/content_hash", l, JsonNodeKind<EmptyMarker>.F);
            }
            if (!StringUtil2.Tk(n)) {
                p.AddPathWithType("/json/property_groups", n, JsonNodeKind<EmptyMarker>.iah);
            }
            return p.ToString();
        }

        public string Info() {
            return null;
        }

        /// <summary>
        /// Success is the text from Tc of whether the reply item has an id, and one item is pushed
        /// for each parsed reply item.
        /// </summary>
        public void SinkContext(MelmeTro.MIRORELContext a) {
            string b = a.GetOutputItem().GetAttr("id");
            a.SetOutput("Success", StringUtil2.Tc(!StringUtil2.Tk(b)));
            a.PushItem();
        }

        public void SinkItems(ItemList<MelmeTro.MIRORELItem> a) {
        }
    }

    /// <summary>
    /// Request handler for the object-storage and resource-controller calls. It picks an XML or
    /// JSON transport from the reply content type, sets bearer or signed authorization, and maps a
    /// 404 to a not-found error.
    /// </summary>
    internal class CloudStorageRequestHandler : RequestBase {

        public CloudStorageRequestHandler() : base() {
        }

        /// <summary>
        /// Starts true and is set to false once CreateTransportFor finds no page provider. Nothing
        /// sets it back, so later transports from this instance use rows@next paging.
        /// </summary>
        private bool usePageProvider = true;

        public override CsvOperationBase2 CreateTransport() {
            // Only when both defaultcontenttype and __httptestfile are given is the transport
            // picked from defaultcontenttype up front; otherwise the base transport is used until
            // a content-type header arrives.
            if (!StringUtil2.Tk(A.GetInput("defaultcontenttype")) && !StringUtil2.Tk(A.GetInput("__httptestfile"))) {
                return CreateTransportFor(A.GetInput("defaultcontenttype"));
            }
            return base.CreateTransport();
        }

        /// <summary>
        /// A content-type header replaces hiv with a transport matching that type. An exception
        /// from building it is stored in hiw instead of being thrown, and base.OnHeader runs in
        /// both cases.
        /// </summary>
        public override void OnHeader(string b, string d) {
            try {
                if (StringUtil2.kC(b, "content-type")) {
                    hiv = CreateTransportFor(d);
                }
            }
            catch (MelmeTro.MIRORELException e) {
                hiw = e;
            }
            base.OnHeader(b, d);
        }

        /// <summary>
        /// Any content type that En matches with xml gets a BufferedOperation paged by
        /// NextContinuationToken, and every other type gets a JSON handler paged by next_url. The
        /// page-provider check runs first so SetNextPagePath sees the final usePageProvider.
        /// </summary>
        private CsvOperationBase2 CreateTransportFor(string b) {
            if (A == null || A.GetObject("PAGEPROVIDER") == null || StringUtil2.kd(A.GetInput("disablePageProvider"), false)) {
                usePageProvider = false;
            }

            if (StringUtil2.En(b, "xml", true)) {
                BufferedOperation e = new BufferedOperation(A);
                SetNextPagePath(e, "/ListBucketResult/NextContinuationToken");
                e.writer.E('_');
                e.WriteRow();
                e.WriteValue(this);
                return e;
            }
            JsonStreamHandler jsonTransport;
            jsonTransport = new JsonStreamHandler(A);
            SetNextPagePath(jsonTransport, "/json/next_url");
            jsonTransport.WriteRow();
            return jsonTransport;
        }

        /// <summary>
        /// With a page provider the next-page path goes to the transport's own writer (rK or H.D,
        /// depending on the transport type). Without one it is mapped to rows@next like the other
        /// paging fields.
        /// </summary>
        private void SetNextPagePath(CsvOperationBase2 b, string d) {
            if (usePageProvider) {
                if (b is BufferedOperation) {
                    ((BufferedOperation)b).writer.rK(d);
                }
                else if (b is JsonStreamHandler) {
                    ((JsonStreamHandler)b).H.D(d);
                }

            }
            else {
                b.y.t(d, "rows@next");
            }
        }

        /// <summary>
        /// A token input wins and is sent as a Bearer header. Without one, AccessKey, SecretKey and
        /// Region are all needed to sign the request against the URL already on Q, and with neither
        /// set the call fails. The service-instance header is added in both cases when given.
        /// </summary>
        public override void ApplyAuthorization() {
            if (!StringUtil2.Tk(A.GetInput("token"))) {
                Q.SetAuthorization("Bearer " + A.GetInput("token"));
            }
            else if (!StringUtil2.Tk(A.GetInput("AccessKey")) && !StringUtil2.Tk(A.GetInput("SecretKey")) && !StringUtil2.Tk(A.GetInput("Region"))) {
                StorageEndpoints.SignRequest(Q, Q.GetUrl(), A.GetInput("AccessKey"), A.GetInput("SecretKey"), A.GetInput("Region"));
            }
            else {
                throw ErrorMessageProvider.Create("500", "Access Token is null.");
            }
            if (!StringUtil2.Tk(A.GetInput("ibm-service-instance-id"))) {
                Q.SetHeader("ibm-service-instance-id", A.GetInput("ibm-service-instance-id"));
            }
        }

        /// <summary>
        /// Only job calls send JSON, and all other calls send application/xml.
        /// </summary>
        public override void ApplyContentType() {
            if (StringUtil2.kd(A.GetInput("isJobs"), false)) {
                Q.SetContentType("application/json");
            }
            else {
                Q.SetContentType("application/xml");
            }
        }

        /// <summary>
        /// v.ka() is checked for 404 before the exception, so a 404 always gives the not-found
        /// message. Exceptions whose text contains Interrupted are dropped. With a null exception
        /// and any other v.ka(), the method returns without error.
        /// </summary>
        public override void ThrowOnError(System.Exception b) {
            if (this.v.ka() == 404) {
                throw new InternalException("The resource you tried to select was not found");
            }
            else if (b != null && !StringUtil2.wZ(b).Contains("Interrupted")) {
                base.ThrowOnError(b);
            }
        }
    }

    internal class IbmCloudTokenOperation : MelmeTro.MIRORELOperation {

        /// <summary>
        /// Gets tokens from the IAM token endpoint with a form post. The grant is refresh_token
        /// when isRefreshToken holds, and the API-key grant otherwise. Token values are marked
        /// sensitive in the request and reply. The reply is parsed under /json, and only the first
        /// item's access_token, refresh_token and expires_in become outputs. No item is pushed when
        /// the reply yields no items.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext a) {
            HttpRequestSettings j = new HttpRequestSettings(a.GetInputItem(), ProviderUtilities.GetLogger(a));
            j.SetUrl("https://iam.bluemix.net/identity/token");
            j.SetAuthorization("Basic " + StringUtil2.Ef(""));
            j.SetContentType("application/x-www-form-urlencoded");
            j.SetEncodeSensitivePostData(true);
            j.GetSensitiveUrlParams().Add("refresh_token");
            j.SetEncodeSensitiveAttributes(true);
            j.GetSensitiveResponseAttributes().Add("access_token");
            j.GetSensitiveResponseAttributes().Add("refresh_token");
            // These paths tell the request settings where the service puts its error text and code
            // in an error reply.
            j.GetErrorMessagePaths().Add("/json/errorMessage");
            j.GetErrorCodePaths().Add("/json/errorCode");
            HttpRequestProcessor b = new HttpRequestProcessor(j);
            if (StringUtil2.kd(a.GetInput("isRefreshToken"), false)) {
                b.P("refresh_token=" + a.GetInput("oauthrefreshtoken") + "&grant_type=refresh_token");
            }
            else {
                b.P("apikey=" + a.GetInput("apikey") + "&grant_type=urn:ibm:params:oauth:grant-type:apikey");
            }

            string c = new EventAdapter().Y(b);
            JsonItemParser l = new JsonItemParser(a);
            l.ApplySchemaPath((HeaderCollection)null, "/json", true);
            l.ParseText(c);
            ItemList<MelmeTro.MIRORELItem> d = l.GetItems();
            if (d.yC() > 0) {
                string e = d.bf(0).GetAttr("access_token");
                string g = d.bf(0).GetAttr("refresh_token");
                string i = d.bf(0).GetAttr("expires_in");
                a.SetOutput("OAuthAccessToken", e);
                a.SetOutput("OAuthRefreshToken", g);
                a.SetOutput("ExpiresIn", i);
                a.PushItem();
            }
        }

        public string Info() {
            return null;
        }
    }

    /// <summary>
    /// Singleton text source for exceptions from Messages.CreateException. MatchText returns the
    /// key unchanged unless the culture is Messages.AlternateCulture and the dictionary holds a
    /// value for it that Tk does not reject.
    /// </summary>
    internal class ErrorMessageProvider : ITextMatcher {

        private ErrorMessageProvider() : base() {
            messages = new VariableDictionary<string, string>();
            messages.S("Column {0} is required", "");
            messages.S("Operator {0} not supported", "");
        }

        public static MelmeTro.MIRORELException Create(string a, string b, params object[] d) {
            return Messages.CreateException(Instance, a, b, d);
        }

        public string MatchText(string a, string b) {
            string d = b;
            if (a.Equals(Messages.AlternateCulture)) {
                string e = messages.N(b);
                if (!StringUtil2.Tk(e)) {
                    d = e;
                }
            }

            return d;
        }

        private VariableDictionary<string, string> messages;

        /// <summary>
        /// Created once when the class is first used and shared by every Create call.
        /// </summary>
        public static ErrorMessageProvider Instance = new ErrorMessageProvider();
    }

    internal class ListBucketsOperation : MelmeTro.MIRORELOperation, MelmeTro.MIRORELCallback {

        public string Info() {
            return null;
        }

        /// <summary>
        /// Lists buckets through CloudStorageRequestHandler as an XML GET. Region defaults to
        /// us-south, each Bucket element becomes an item, and the owner id and display name are
        /// added as extra columns. Each elementname# is set right before its elementpath#, so the
        /// pairs stay in that order. The context is kept in a field because FireItem has no other
        /// access to it.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext a) {
            context = a;
            MelmeTro.MIRORELItem b = a.CreateItem();
            StringUtil2.Ji(a.GetInputItem(), b, false);
            string c = StringUtil2.kq(b.GetAttr("Region"), "us-south");
            b.SetAttr("requesttype", "get");
            b.SetAttr("url", StorageEndpoints.BuildUrl(c, "", "", "?extended"));
            b.SetAttr("defaultcontenttype", "xml");
            b.SetAttr("repeatelementxpath", "/ListAllMyBucketsResult/Buckets/Bucket");
            b.SetAttr("elementname#", "ownerid");
            b.SetAttr("elementpath#", "/ListAllMyBucketsResult/Owner/ID");
            b.SetAttr("elementname#", "ownerdisplayname");
            b.SetAttr("elementpath#", "/ListAllMyBucketsResult/Owner/DisplayName");
            a.Call(new CloudStorageRequestHandler(), b, this);
        }

        /// <summary>
        /// Called once per bucket. A LocationConstraint present on the item is replaced in the
        /// output by the host from StorageEndpoints.ResolveHost, and every bucket is pushed whether
        /// or not it has one.
        /// </summary>
        public void FireItem(MelmeTro.MIRORELItem a) {
            string b = a.GetAttr("LocationConstraint");
            if (b != null) {
                context.SetOutput("LocationConstraint", StorageEndpoints.ResolveHost(b));
            }
            context.PushItem();
        }

        private MelmeTro.MIRORELContext context;
    }

    internal class ListResourceInstancesOperation : MelmeTro.MIRORELOperation {

        public string Info() {
            return null;
        }

        /// <summary>
        /// Lists resource instances as a JSON GET. The first page uses /v2/resource_instances, and
        /// later pages append the rows@next path from the previous reply to the same host. Presence
        /// is tested on the context input, but the value is read from the copied item.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext a) {
            MelmeTro.MIRORELItem b = a.CreateItem();
            StringUtil2.Ji(a.GetInputItem(), b, false);
            string c = "https://resource-controller.cloud.ibm.com" + (a.GetInput("rows@next") != null ? b.GetAttr("rows@next") : "/v2/resource_instances");
            b.SetAttr("url", c);
            b.SetAttr("defaultcontenttype", "json");
            b.SetAttr("requesttype", "get");
            a.Call(new CloudStorageRequestHandler(), b);
        }
    }

    internal class ListObjectsOperation : MelmeTro.MIRORELOperation {

        public string Info() {
            return null;
        }

        /// <summary>
        /// Lists objects as an XML GET with each Contents element as an item. The URL and other
        /// request settings come from the copied input item, so the caller has to supply them.
        /// </summary>
        public void Exec(MelmeTro.MIRORELContext a) {
            MelmeTro.MIRORELItem b = a.CreateItem();
            StringUtil2.Ji(a.GetInputItem(), b, false);
            b.SetAttr("repeatelementxpath", "/ListBucketResult/Contents");
            b.SetAttr("requesttype", "get");
            b.SetAttr("defaultcontenttype", "xml");
            a.Call(new CloudStorageRequestHandler(), b);
        }
    }

    internal class EmptyDefaults {
    }
}
