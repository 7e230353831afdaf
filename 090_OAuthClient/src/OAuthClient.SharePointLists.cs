/*
 * Builds and sends SOAP requests to the SharePoint Lists, Webs and Permissions services, and
 * defines the plain records those requests use. ListItemsClient queues BatchCall entries, each a
 * set of parallel name, value and kind lists, and turns them into one UpdateListItems batch; it
 * also adds, deletes and lists item attachments and runs GetListItems with generated or
 * caller-supplied query options. ListManagementClient creates, deletes, reads and updates lists,
 * turning its FieldDefinition entries into New, Update and Delete field sections. Settings on
 * these clients travel through ProcessOption as named options, read when given without a value and
 * written otherwise, and most item calls need a list name set first.
 */
using System;
using System.Data;
using System.Text;
using MelmeTro;
namespace OAuthClient
{
    /// <summary>
    /// One item in a list-item batch. Three parallel lists hold each field's name, value and kind,
    /// and a cursor (currentIndex) picks the position that the single-value getters and setters act
    /// on. The field count is taken from the names list alone, so SubmitBatch reads value and kind
    /// at the same positions and relies on all three lists staying the same length.
    /// </summary>
    internal class BatchCall : ICloneable
    {
        /// <summary>
        /// Cursor into the three lists. It starts at 0 and moves only through SetCurrentIndex,
        /// which SubmitBatch also calls, so after a batch is built it is left on the last field
        /// written.
        /// </summary>
        private int currentIndex;
        private ParameterList names = new ParameterList();
        private ParameterList values = new ParameterList();
        /// <summary>
        /// An empty kind at a position means the entry is written as a Field element from its name
        /// and value; any other kind text is copied into the batch verbatim in its place.
        /// </summary>
        private ParameterList kinds = new ParameterList();
        public BatchCall()
        {
            currentIndex = 0;
        }
        /// <summary>
        /// Counts names only; SubmitBatch uses this as the loop bound for every field of the item.
        /// </summary>
        public int GetValueCount()
        {
            return names.Count();
        }
        public string GetName()
        {
            return names.GetString(currentIndex);
        }
        public string GetValue()
        {
            return values.GetString(currentIndex);
        }
        public string GetKind()
        {
            return kinds.GetString(currentIndex);
        }
        /// <summary>
        /// Passes the same count to all three lists so they change together and keep matching
        /// positions; the cursor is not touched.
        /// </summary>
        public void RemoveItemAt(int count)
        {
            names.AddInt(count);
            values.AddInt(count);
            kinds.AddInt(count);
        }
        public void SetCurrentIndex(int index)
        {
            currentIndex = index;
        }
        /// <summary>
        /// Writes at the cursor position through SetAt, so call SetCurrentIndex first; the value
        /// and kind at that position are left as they are.
        /// </summary>
        public void SetName(string name)
        {
            names.SetAt(currentIndex, name);
        }
        public void SetValue(string value)
        {
            values.SetAt(currentIndex, value);
        }
        /// <summary>
        /// MemberwiseClone is shallow: the clone gets its own currentIndex but shares the same
        /// three lists, so edits made through either object show up in both.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
    /// <summary>
    /// Client for the items of one named list. Options set through ProcessOption and SetListName
    /// stay in fields across calls until InitializeServices resets them. Each request method
    /// refreshes credentials, checks the list name where it needs one, fills a SOAP envelope and
    /// its parameters, then hands off to the base class to run the request.
    /// </summary>
    internal class ListItemsClient : SharePointOnlineClient
    {
        /// <summary>
        /// Set only when the constructor receives a ClientContext; any other object leaves it null.
        /// </summary>
        private ClientContext clientContext;
        private bool returnItems;
        /// <summary>
        /// When true, every Method in a batch uses the Moderate command in place of the one
        /// requested.
        /// </summary>
        private bool moderate;
        /// <summary>
        /// Adds ExpandRecurrence TRUE to the generated query options of GetCallback.
        /// </summary>
        private bool expandRecurrence;
        private bool includeUnspecifiedFields;
        /// <summary>
        /// Decides whether viewFields is still sent when a view id is set; see GetCallback.
        /// </summary>
        private bool includeFieldsWithViewId;
        /// <summary>
        /// Chooses the Batch OnError attribute: Continue when true, which is the default, Return
        /// when false.
        /// </summary>
        private bool continueOnError;
        /// <summary>
        /// When true, batch field values go through AppendValueC instead of being appended as
        /// given.
        /// </summary>
        private bool escapeXml;
        /// <summary>
        /// Passed to BuildViewFields when GetCallback builds the viewFields parameter.
        /// </summary>
        private bool useRawTagNames;
        /// <summary>
        /// Lets AddAttachment read content from localFileName in place of its fileName argument;
        /// off by default.
        /// </summary>
        private bool allowLocalFile;
        /// <summary>
        /// Adds DateInUtc both to the Batch element of SubmitBatch and to the GetListItems query
        /// options.
        /// </summary>
        private bool dateInUtc;
        /// <summary>
        /// When set, AddAttachment takes the attachment bytes from this stream ahead of any file
        /// source.
        /// </summary>
        private BinaryValue customStream;
        /// <summary>
        /// Chains to the two-argument form with a null owner.
        /// </summary>
        public ListItemsClient(object context) : this(context, null)
        {
        }
        /// <summary>
        /// BatchCall entries added by AddItem and written by SubmitBatch in insertion order;
        /// GetCallback clears them when it starts without a paging position.
        /// </summary>
        private ItemList2 items = new ItemList2();
        /// <summary>
        /// Needed by every item call except GetVersions; EnsureListName throws 903 while it is
        /// empty.
        /// </summary>
        private TextBuilder listName = new TextBuilder();
        private TextBuilder query = new TextBuilder();
        /// <summary>
        /// Paging token placed in the Paging element of the next generated GetListItems options,
        /// then cleared once used.
        /// </summary>
        private TextBuilder pagingPosition = new TextBuilder();
        /// <summary>
        /// Written as the Scope attribute of ViewAttributes in the generated query options, without
        /// escaping.
        /// </summary>
        private TextBuilder scope = new TextBuilder();
        private TextBuilder rawEntry = new TextBuilder();
        private TextBuilder rowLimit = new TextBuilder();
        /// <summary>
        /// Feeds both the Folder query option and the RootFolder attribute of a batch.
        /// </summary>
        private TextBuilder subfolder = new TextBuilder();
        /// <summary>
        /// Raw QueryOptions body; when non-empty it replaces all the child elements GetCallback
        /// would otherwise generate.
        /// </summary>
        private TextBuilder queryOptions = new TextBuilder();
        /// <summary>
        /// Serves both as the path AddAttachment may read from and as the value GetResponse hands
        /// to Execute.
        /// </summary>
        private TextBuilder localFileName = new TextBuilder();
        /// <summary>
        /// Sent as viewName and also decides, with includeFieldsWithViewId, whether viewFields is
        /// sent.
        /// </summary>
        private TextBuilder viewId = new TextBuilder();
        /// <summary>
        /// C# runs the field initializers before the base constructor, so every builder above
        /// exists when InitializeServices resets it here.
        /// </summary>
        public ListItemsClient(object context, object owner) : base(owner)
        {
            if (context is ClientContext)
                clientContext = (ClientContext)context;
            InitializeServices();
        }
        /// <summary>
        /// Returns localFileName, which Execute passes to SetLocalFile when there is no response
        /// state.
        /// </summary>
        public string GetResponse()
        {
            return localFileName.GetText();
        }
        public void SetLocalFileName(string fileName)
        {
            localFileName.SetText(fileName);
        }
        /// <summary>
        /// Passing null puts AddAttachment back on its file-based sources.
        /// </summary>
        public void SetCustomHandler(BinaryValue stream)
        {
            customStream = stream;
        }
        /// <summary>
        /// Calls the base reset first, then restores every option to its default: empty strings, no
        /// queued items, returnItems, includeUnspecifiedFields, continueOnError and useRawTagNames
        /// true, the other flags false, and no custom stream.
        /// </summary>
        public override void InitializeServices()
        {
            base.InitializeServices();
            localFileName.SetText("");
            listName.SetText("");
            query.SetText("");
            pagingPosition.SetText("");
            scope.SetText("");
            rawEntry.SetText("");
            this.rowLimit.SetText("");
            subfolder.SetText("");
            queryOptions.SetText("");
            items.Clear();
            viewId.SetText("");
            returnItems = true;
            moderate = false;
            expandRecurrence = false;
            includeUnspecifiedFields = true;
            includeFieldsWithViewId = false;
            continueOnError = true;
            escapeXml = false;
            useRawTagNames = true;
            this.allowLocalFile = false;
            dateInUtc = false;
            customStream = null;
        }
        /// <summary>
        /// Same as AddAttachment.
        /// </summary>
        public void SetHeader(string itemId, string fileName)
        {
            AddAttachment(itemId, fileName);
        }
        /// <summary>
        /// Uploads one attachment to the item given by itemId. Credentials are refreshed and the
        /// list name checked before any content is read, so a missing list name throws 903 without
        /// touching the file or the stream.
        /// </summary>
        public void AddAttachment(string itemId, string fileName)
        {
            TextBuilder envelope = new TextBuilder();
            TextBuilder shortName = new TextBuilder();
            PayloadBuilder payload = new PayloadBuilder();
            base.RefreshCredentials();
            EnsureListName();
            // Source order: the custom stream first, then localFileName if AllowLocalFile is on
            // and the name is not empty, otherwise the fileName argument.
            if (customStream != null)
                CopyStreamTo(customStream, payload);
            else if (this.allowLocalFile && localFileName.GetLength() > 0)
                CopyFileTo(localFileName.GetText(), payload);
            else
                CopyFileTo(fileName, payload);
            // The attachment name always comes from fileName, even when the bytes came from the
            // stream or localFileName. Only the part after the last '/' is kept, so
            // "docs/sub/report.pdf" becomes "report.pdf", and a name with no '/' is used whole.
            shortName.SetText(fileName);
            if (shortName.LastIndexOfChar('/') >= 0)
                shortName.SubstringFrom(shortName.LastIndexOfChar('/') + 1);
            BuildSoapEnvelopeSimple("AddAttachment", envelope);
            this.SetParameterEncoded("listName", listName.GetText());
            this.SetParameterEncoded("listItemID", itemId);
            this.SetParameterEncoded("fileName", shortName.GetText());
            // Bytes and size come from the payload filled above, and the reference is dropped
            // before the request runs.
            SendBinaryContent("attachment", payload.GetBytes(), payload.GetSize());
            payload = null;
            ExecuteRequest(base.ListsService.GetText(), true);
        }
        /// <summary>
        /// Appends an empty BatchCall. Its position in items is the index the SetItem methods take,
        /// and it becomes the Method with that index in the next batch.
        /// </summary>
        public void AddItem()
        {
            items.Add(new BatchCall());
        }
        /// <summary>
        /// Forwards count to RemoveItemAt of the item at index.
        /// </summary>
        public void ReorderItem(int index, int count)
        {
            ((BatchCall)items.GetItem(index)).RemoveItemAt(count);
        }
        /// <summary>
        /// Moves that item's cursor; SetItemName and SetItemValue then write at this field
        /// position.
        /// </summary>
        public void SetItemCurrentIndex(int index, int fieldIndex)
        {
            ((BatchCall)items.GetItem(index)).SetCurrentIndex(fieldIndex);
        }
        public void SetItemName(int index, string name)
        {
            ((BatchCall)items.GetItem(index)).SetName(name);
        }
        public void SetItemValue(int index, string value)
        {
            ((BatchCall)items.GetItem(index)).SetValue(value);
        }
        /// <summary>
        /// Number of fields in the item, counted from its names list.
        /// </summary>
        public int GetItemKindCount(int index)
        {
            return ((BatchCall)items.GetItem(index)).GetValueCount();
        }
        /// <summary>
        /// Name at the item's current cursor position.
        /// </summary>
        public string GetItemName(int index)
        {
            return ((BatchCall)items.GetItem(index)).GetName();
        }
        /// <summary>
        /// Returns the value at the item's current cursor position.
        /// </summary>
        public string SetAuthMode(int index)
        {
            return ((BatchCall)items.GetItem(index)).GetValue();
        }
        /// <summary>
        /// Number of BatchCall entries queued.
        /// </summary>
        public int GetResultText()
        {
            return items.Size();
        }
        /// <summary>
        /// Same as GetSecret.
        /// </summary>
        public void GetHttpStatus()
        {
            GetSecret();
        }
        /// <summary>
        /// Sends all queued items as one UpdateListItems batch with the New command, or Moderate
        /// when that option is on; throws 903 if no list name is set. The queued items stay in
        /// place afterwards.
        /// </summary>
        public void GetSecret()
        {
            base.RefreshCredentials();
            EnsureListName();
            this.SubmitBatch("New");
        }
        /// <summary>
        /// Same as DeleteAttachment.
        /// </summary>
        public void RemoveAttachment(string itemId, string url)
        {
            DeleteAttachment(itemId, url);
        }
        /// <summary>
        /// Removes the attachment at url from item itemId. The request ends with SetCredential on
        /// the Lists service text rather than ExecuteForSites, as AddList, DeleteList and
        /// UpdateList also do.
        /// </summary>
        public void DeleteAttachment(string itemId, string url)
        {
            TextBuilder envelope = new TextBuilder();
            base.RefreshCredentials();
            EnsureListName();
            BuildSoapEnvelopeSimple("DeleteAttachment", envelope);
            this.SetParameterEncoded("listName", listName.GetText());
            this.SetParameterEncoded("listItemID", itemId);
            this.SetParameterEncoded("url", url);
            SetCredential(base.ListsService.GetText());
        }
        /// <summary>
        /// Calls the base RefreshCredentials, then sends the queued items as a Delete batch. The
        /// other request methods call base.RefreshCredentials explicitly, so they never send this
        /// batch by accident.
        /// </summary>
        public void RefreshCredentials()
        {
            base.RefreshCredentials();
            EnsureListName();
            this.SubmitBatch("Delete");
        }
        /// <summary>
        /// Requests the item's attachment collection; result entries are read from the Attachments
        /// children under the envelope path.
        /// </summary>
        public void SetContentType(string itemId)
        {
            TextBuilder envelope = new TextBuilder();
            TextBuilder path = new TextBuilder();
            base.RefreshCredentials();
            EnsureListName();
            BuildSoapEnvelopeSimple("GetAttachmentCollection", envelope);
            this.SetParameterEncoded("listName", listName.GetText());
            this.SetParameterEncoded("listItemID", itemId);
            path.SetText(envelope.GetText());
            path.Append("/Attachments");
            ExecuteForSites(base.ListsService.GetText(), envelope.GetText() + "/Attachments/*/");
        }
        /// <summary>
        /// Asks for the version history of one field of one item. It takes a list id in place of
        /// the stored list name, so EnsureListName is not called and the call works with no
        /// ListName set; SetVectorOutput(true) is switched on before the request.
        /// </summary>
        public void GetVersions(string listId, string itemId, string fieldName)
        {
            TextBuilder envelope = new TextBuilder();
            new TextBuilder();
            new TextBuilder();
            base.RefreshCredentials();
            BuildSoapEnvelopeSimple("GetVersionCollection", envelope);
            this.SetParameterEncoded("strlistID", listId);
            this.SetParameterEncoded("strlistItemID", itemId);
            this.SetParameterEncoded("strFieldName", fieldName);
            SetVectorOutput(true);
            ExecuteForSites(base.ListsService.GetText(), envelope.GetText() + "/Versions/*/");
        }
        /// <summary>
        /// Runs GetListItems with the stored list name, view, query and row limit, and reads result
        /// rows from listitems/rs:data under the envelope path.
        /// </summary>
        public void GetCallback()
        {
            TextBuilder envelope = new TextBuilder();
            new TextBuilder();
            TextBuilder viewFields = new TextBuilder();
            base.RefreshCredentials();
            EnsureListName();
            BuildSoapEnvelopeSimple("GetListItems", envelope);
            this.SetParameterEncoded("listName", listName.GetText());
            this.SetParameterEncoded("viewName", viewId.GetText());
            this.SetHeaderValue("query", query.GetText());
            // A call without a paging token starts a new query, so queued BatchCall entries are
            // dropped; a paged call keeps them.
            if (pagingPosition.GetLength() == 0)
                items.Clear();
            BuildViewFields(viewFields, useRawTagNames);
            // viewFields is sent when IncludeFieldsWithViewId is true; otherwise it is sent only
            // if no view id is set. For example, ViewId set with IncludeFieldsWithViewId false
            // sends an empty viewFields, while an empty ViewId sends the built list in either
            // case.
            this.SetHeaderValue("viewFields", includeFieldsWithViewId ? viewFields.GetText() : viewId.GetLength() > 0 ? "" : viewFields.GetText());
            this.SetParameterEncoded("rowLimit", this.rowLimit.GetText());
            TextBuilder options = new TextBuilder();
            options.SetText("<QueryOptions>");
            // A caller-supplied QueryOptions body wins outright: Folder, ExpandRecurrence, Paging,
            // Scope and DateInUtc are all skipped, and any stored paging token is then not
            // cleared.
            if (queryOptions.GetLength() > 0)
                options.Append(queryOptions.GetText());
            else
            {
                if (subfolder.GetLength() > 0)
                {
                    options.Append("<Folder>");
                    options.Append(subfolder.GetText());
                    options.Append("</Folder>");
                }
                if (expandRecurrence)
                    options.Append("<ExpandRecurrence>TRUE</ExpandRecurrence>");
                if (pagingPosition.GetLength() > 0)
                {
                    // The token goes through AppendValueC, while the Scope value below is appended
                    // as given.
                    options.Append("<Paging ListItemCollectionPositionNext=\"");
                    options.AppendValueC(pagingPosition.GetText());
                    options.Append("\" />");
                    // Clearing here makes the token apply to one request only; set it again with
                    // SetPagingPosition for the next page.
                    pagingPosition.Clear();
                }
                if (scope.GetLength() > 0)
                {
                    options.Append("<ViewAttributes Scope=\"");
                    options.Append(scope.GetText());
                    options.Append("\" />");
                }

                // DateInUtc is always written in the generated branch, as FALSE when the option is
                // off.
                options.Append("<DateInUtc>");
                options.Append(dateInUtc ? "TRUE" : "FALSE");
                options.Append("</DateInUtc>");
            }
            options.Append("</QueryOptions>");
            this.SetHeaderValue("queryOptions", options.GetText());
            this.SetParameterEncoded("webID", "");
            ExecuteForSites(base.ListsService.GetText(), envelope.GetText() + "/listitems/rs:data/*/");
        }
        /// <summary>
        /// Sends the queued items as an Update batch, or Moderate when that option is on.
        /// </summary>
        public void GetAuthMode()
        {
            base.RefreshCredentials();
            EnsureListName();
            this.SubmitBatch("Update");
        }
        /// <summary>
        /// Sends the queued items as a Move batch, or Moderate when that option is on.
        /// </summary>
        public void GetSoapActionText()
        {
            base.RefreshCredentials();
            EnsureListName();
            this.SubmitBatch("Move");
        }
        /// <summary>
        /// Throws 908 for an empty remoteFile; a null one fails on the Length read before that
        /// check. The remaining steps run in a fixed order and end with BeginSoapCall on remoteFile
        /// and SetHttpMethod(1).
        /// </summary>
        public void Execute(string remoteFile)
        {
            if (remoteFile.Length == 0)
                throw new SoapException(908, "The remote filename you provided is invalid.");
            this.RunRequest();
            this.SetRetryCount(1);
            base.SetDataLimitText(base.GetCallback());
            SendRequest(GetPassword());
            GetContentType();
            AddSecurityCookies();
            // A non-null response state goes to SetSecurityToken; only without one is
            // localFileName, through GetResponse, passed to SetLocalFile.
            if (this.GetResponseState() != null)
                this.SetSecurityToken(this.GetResponseState());
            else
                SetLocalFile(GetResponse());
            BeginSoapCall(remoteFile);
            SetHttpMethod(1);
        }
        /// <summary>
        /// Guard shared by the calls that use the stored list name; it throws 903 before any
        /// envelope is built.
        /// </summary>
        private void EnsureListName()
        {
            if (listName.GetLength() == 0)
                throw new SoapException(903, "No ListName has been specified.");
        }
        /// <summary>
        /// Turns every queued BatchCall into a Method inside one Batch element and sends it as the
        /// updates parameter of UpdateListItems. Each Method's ID text is the zero-based item index
        /// followed directly by the command text, and each field position becomes either a Field
        /// element or, when its kind is not empty, the kind text itself.
        /// </summary>
        private void SubmitBatch(string command)
        {
            TextBuilder batch = new TextBuilder();
            TextBuilder fieldName = new TextBuilder();
            TextBuilder escapedName = new TextBuilder();
            TextBuilder envelope = new TextBuilder();
            new TextBuilder();
            // Example: ContinueOnError true, Subfolder "Shared/A" and DateInUtc true give <Batch
            // OnError="Continue" RootFolder="Shared/A" DateInUtc="True">; the folder text is not
            // escaped.
            if (continueOnError)
                batch.SetText("<Batch OnError=\"Continue\"");
            else
                batch.SetText("<Batch OnError=\"Return\"");
            if (subfolder.GetLength() > 0)
            {
                batch.Append(" RootFolder=\"");
                batch.Append(subfolder.GetText());
                batch.Append("\"");
            }
            if (dateInUtc)
                batch.Append(" DateInUtc=\"True\"");
            batch.Append(">");
            for (int i = 0; i < items.Size(); i++)
            {
                batch.Append("<Method ID=\"");
                batch.AppendInt(i);
                batch.Append("");
                // Moderate replaces the command for every Method in the batch.
                if (moderate)
                    batch.Append("Moderate");
                else
                    batch.Append(command);
                batch.Append("\">");
                BatchCall call = (BatchCall)items.ItemAt(i);
                for (int k = 0; k < call.GetValueCount(); k++)
                {
                    // Moves the item's own cursor, so after the loop it is left on the last field
                    // position.
                    call.SetCurrentIndex(k);
                    if (GetStringLength(call.GetKind()) == 0)
                    {
                        fieldName.SetText(call.GetName());
                        // Field names pass through EscapeFieldNames into escapedName before they
                        // go into the Name attribute.
                        EscapeFieldNames(fieldName, escapedName);
                        batch.Append("<Field Name=\"");
                        batch.Append(escapedName.GetText());
                        batch.Append("\">");
                        if (escapeXml)
                            batch.AppendValueC(call.GetValue());
                        else
                            batch.Append(call.GetValue());
                        batch.Append("</Field>");
                    }
                    else
                        batch.Append(call.GetKind());
                }
                batch.Append("</Method>");
            }
            batch.Append("</Batch>");
            BuildSoapEnvelopeSimple("UpdateListItems", envelope);
            this.SetParameterEncoded("listName", listName.GetText());
            this.SetHeaderValue("updates", batch.GetText());
            // Two result paths separated by ';': the first is built on the envelope text, the
            // second is written out in full from /soap:Envelope.
            ExecuteForSites(base.ListsService.GetText(), envelope.GetText() + "/Results/*/z:row/;/soap:Envelope/soap:Body/UpdateListItems/Response/UpdateListItems/Result/Results/");
        }
        /// <summary>
        /// Needed by every call that goes through EnsureListName.
        /// </summary>
        public void SetListName(string name)
        {
            listName.SetText(name);
        }
        /// <summary>
        /// Token used by the next GetCallback.
        /// </summary>
        public void SetPagingPosition(string position)
        {
            pagingPosition.SetText(position);
        }
        public void SetQuery(string text)
        {
            query.SetText(text);
        }
        /// <summary>
        /// Reads an option by name: a HeaderParameter made from the bare string goes through
        /// ProcessOption, which returns the current value when no value is given.
        /// </summary>
        public string GetSetting(string setting)
        {
            return ProcessOption(new HeaderParameter(setting));
        }
        /// <summary>
        /// Each known option follows one pattern: a name-only parameter returns the current value,
        /// and one with a value stores it and returns an empty string. Booleans come back as "True"
        /// or "False" through string concatenation, and unknown names go to the base class.
        /// </summary>
        protected internal override string ProcessOption(HeaderParameter option)
        {
            if (option.NameEquals("RowLimit"))
            {
                if (option.IsNameOnly())
                {
                    return rowLimit.GetText();
                }
                else
                {
                    // Stored as text and sent unchanged as the rowLimit parameter of GetListItems.
                    rowLimit.SetText(option.GetValueString());
                }
            }
            else if (option.NameEquals("RawEntry"))
            {
                if (option.IsNameOnly())
                {
                    return rawEntry.GetText();
                }
                else
                {
                    rawEntry.SetText(option.GetValueString());
                }
            }
            else if (option.NameEquals("Subfolder"))
            {
                if (option.IsNameOnly())
                {
                    return subfolder.GetText();
                }
                else
                {
                    // One value drives both the Folder query option and the batch RootFolder
                    // attribute.
                    subfolder.SetText(option.GetValueString());
                }
            }
            else if (option.NameEquals("ExpandRecurrence"))
            {
                if (option.IsNameOnly())
                {
                    return "" + expandRecurrence;
                }
                else
                {
                    expandRecurrence = option.ValueAsBool();
                }
            }
            else if (option.NameEquals("IncludeUnspecifiedFields"))
            {
                if (option.IsNameOnly())
                {
                    return "" + includeUnspecifiedFields;
                }
                else
                {
                    includeUnspecifiedFields = option.ValueAsBool();
                }
            }
            else if (option.NameEquals("Scope"))
            {
                if (option.IsNameOnly())
                {
                    return scope.GetText();
                }
                else
                {
                    scope.SetText(option.GetValueString());
                }
            }
            else if (option.NameEquals("QueryOptions"))
            {
                if (option.IsNameOnly())
                {
                    return queryOptions.GetText();
                }
                else
                {
                    // Setting this overrides every generated query option in GetCallback,
                    // including paging.
                    queryOptions.SetText(option.GetValueString());
                }
            }
            else if (option.NameEquals("ViewId"))
            {
                if (option.IsNameOnly())
                {
                    return viewId.GetText();
                }
                else
                {
                    viewId.SetText(option.GetValueString());
                }
            }
            else if (option.NameEquals("ReturnItems"))
            {
                if (option.IsNameOnly())
                {
                    return "" + returnItems;
                }
                else
                {
                    returnItems = option.ValueAsBool();
                }
            }
            else if (option.NameEquals("Moderate"))
            {
                if (option.IsNameOnly())
                {
                    return "" + moderate;
                }
                else
                {
                    // Affects every batch method: SubmitBatch then writes Moderate in place of
                    // New, Delete, Update or Move.
                    moderate = option.ValueAsBool();
                }
            }
            else if (option.NameEquals("IncludeFieldsWithViewId"))
            {
                if (option.IsNameOnly())
                {
                    return "" + includeFieldsWithViewId;
                }
                else
                {
                    includeFieldsWithViewId = option.ValueAsBool();
                }
            }
            else if (option.NameEquals("ContinueOnError"))
            {
                if (option.IsNameOnly())
                {
                    return "" + continueOnError;
                }
                else
                {
                    continueOnError = option.ValueAsBool();
                }
            }
            else if (option.NameEquals("EscapeXML"))
            {
                if (option.IsNameOnly())
                {
                    return "" + escapeXml;
                }
                else
                {
                    escapeXml = option.ValueAsBool();
                }
            }
            else if (option.NameEquals("UseRawTagNames"))
            {
                if (option.IsNameOnly())
                {
                    return "" + useRawTagNames;
                }
                else
                {
                    useRawTagNames = option.ValueAsBool();
                }
            }
            else if (option.NameEquals("AllowLocalFile"))
            {
                if (option.IsNameOnly())
                {
                    return "" + this.allowLocalFile;
                }
                else
                {
                    this.allowLocalFile = option.ValueAsBool();
                }
            }
            else if (option.NameEquals("DateInUtc"))
            {
                if (option.IsNameOnly())
                {
                    return "" + dateInUtc;
                }
                else
                {
                    dateInUtc = option.ValueAsBool();
                }
            }
            else
                return base.ProcessOption(option);
            // Reached after any setter branch, so setting a known option returns an empty string.
            return "";
        }
    }
    /// <summary>
    /// Client for the Permissions service; it adds no options of its own and sends one
    /// GetPermissionCollection request per call.
    /// </summary>
    internal class PermissionsClient : SharePointOnlineClient
    {
        /// <summary>
        /// Set only when the constructor receives a ServiceContext.
        /// </summary>
        private ServiceContext serviceContext;
        public PermissionsClient(object context) : this(context, null)
        {
        }
        public PermissionsClient(object context, object owner) : base(owner)
        {
            if (context is ServiceContext)
                serviceContext = (ServiceContext)context;
            // Calls the base reset directly, as this class does not override InitializeServices.
            base.InitializeServices();
        }
        /// <summary>
        /// Requests the permissions of objectName of type objectType from the Permissions service.
        /// The envelope is built with the "directory/" argument, results come from
        /// GetPermissionCollection/Permissions under its path, and no list name is needed.
        /// </summary>
        public void GetPermissions(string objectName, string objectType)
        {
            TextBuilder envelope = new TextBuilder();
            new TextBuilder();
            new TextBuilder();
            new TextBuilder();
            RefreshCredentials();
            this.BuildSoapEnvelope("GetPermissionCollection", "directory/", envelope);
            this.SetParameterEncoded("objectName", objectName);
            this.SetParameterEncoded("objectType", objectType);
            ExecuteForSites(PermissionsService.GetText(), envelope.GetText() + "/GetPermissionCollection/Permissions/*/");
        }
        /// <summary>
        /// Passes every option straight to the base class.
        /// </summary>
        protected internal override string ProcessOption(HeaderParameter option)
        {
            return base.ProcessOption(option);
        }
    }
    /// <summary>
    /// Plain holder for a file's name, path, description and size; the marked flag and the auxText
    /// and extraText builders have no accessors in this class.
    /// </summary>
    internal class FileDescriptor
    {
        private long size;
        private bool marked;
        private TextBuilder name = new TextBuilder();
        private TextBuilder auxText = new TextBuilder();
        private TextBuilder path = new TextBuilder();
        private TextBuilder description = new TextBuilder();
        private TextBuilder extraText = new TextBuilder();
        public FileDescriptor()
        {
            size = 0L;
            marked = false;
        }
        public string GetName()
        {
            return name.GetText();
        }
        public string GetPath()
        {
            return path.GetText();
        }
        public string GetDescription()
        {
            return description.GetText();
        }
        public long GetSize()
        {
            return size;
        }
        public void SetName(string value)
        {
            name.SetText(value);
        }
        public void SetPath(string value)
        {
            path.SetText(value);
        }
        public void SetDescription(string value)
        {
            description.SetText(value);
        }
        public void SetSize(long value)
        {
            size = value;
        }
    }
    /// <summary>
    /// Client for list-level work: creating, deleting, reading and updating lists, and fetching
    /// list, web and template collections. The fields collection holds FieldDefinition entries that
    /// UpdateList turns into field sections; ListItemCount and the Regional values are public,
    /// zeroed before each GetList, and read back through options.
    /// </summary>
    internal class ListManagementClient : SharePointOnlineClient
    {
        private bool includeHidden;
        /// <summary>
        /// Public, and read-only through options; zeroed by InitializeServices and by SetServerUrl.
        /// </summary>
        public int ListItemCount;
        public int RegionalLanguage;
        public int RegionalLocale;
        public int RegionalCalendarType;
        public int RegionalTimeZone;
        public int RegionalSortOrder;
        /// <summary>
        /// Flags set through the StoreListsList and StoreLibraryList options; InitializeServices
        /// turns both off.
        /// </summary>
        private bool storeListsList;
        private bool storeLibraryList;
        private ListContext listContext;
        public ListManagementClient(object context) : this(context, null)
        {
        }
        private TextBuilder rawEntry = new TextBuilder();
        /// <summary>
        /// Changed only through the LibraryName option; InitializeServices does not reset it.
        /// </summary>
        private TextBuilder libraryName = new TextBuilder();
        /// <summary>
        /// FieldDefinition entries added by GetEnvelope; their position is the index the SetField
        /// methods and the ColumnHidden and ListFields options take.
        /// </summary>
        private ItemList2 fields = new ItemList2();
        /// <summary>
        /// Parallel collections with one entry per list, read by index through the Lists options;
        /// type, base type and item count are stored as ints.
        /// </summary>
        private ParameterList listsIds = new ParameterList();
        private ParameterList listsTypes = new ParameterList();
        private ParameterList listsBaseTypes = new ParameterList();
        private ParameterList listsTitles = new ParameterList();
        private ParameterList listsDescriptions = new ParameterList();
        private ParameterList listsCreated = new ParameterList();
        private ParameterList listsModified = new ParameterList();
        private ParameterList listsItemCounts = new ParameterList();
        private ParameterList listsViewUrls = new ParameterList();
        /// <summary>
        /// Parallel collections with one entry per library, read by index through the Library
        /// options.
        /// </summary>
        private ParameterList libraryTitles = new ParameterList();
        private ParameterList libraryDescriptions = new ParameterList();
        private ParameterList libraryCreated = new ParameterList();
        private ParameterList libraryModified = new ParameterList();
        private ParameterList libraryItemCounts = new ParameterList();
        /// <summary>
        /// The context is kept only when it is a ListContext.
        /// </summary>
        public ListManagementClient(object context, object owner) : base(owner)
        {
            if (context is ListContext)
                listContext = (ListContext)context;
            InitializeServices();
        }
        /// <summary>
        /// Resets the base state, zeroes the counters and Regional values, empties fields and every
        /// list and library collection, and turns both store flags off.
        /// </summary>
        public override void InitializeServices()
        {
            base.InitializeServices();
            includeHidden = false;
            ListItemCount = 0;
            RegionalLanguage = 0;
            RegionalLocale = 0;
            this.RegionalCalendarType = 0;
            RegionalTimeZone = 0;
            RegionalSortOrder = 0;
            rawEntry.SetText("");
            fields.Clear();
            storeListsList = false;
            listsIds.Clear();
            listsTypes.Clear();
            listsBaseTypes.Clear();
            listsTitles.Clear();
            this.listsDescriptions.Clear();
            listsCreated.Clear();
            listsModified.Clear();
            listsItemCounts.Clear();
            this.listsViewUrls.Clear();
            storeLibraryList = false;
            libraryTitles.Clear();
            libraryDescriptions.Clear();
            libraryCreated.Clear();
            libraryModified.Clear();
            libraryItemCounts.Clear();
        }
        /// <summary>
        /// Same as AddList.
        /// </summary>
        public void AddListWrapper(string name, string description, int templateId)
        {
            AddList(name, description, templateId);
        }
        /// <summary>
        /// Creates a list from a template; templateId is turned into decimal text with AppendInt,
        /// so 100 is sent as "100".
        /// </summary>
        public void AddList(string name, string description, int templateId)
        {
            TextBuilder envelope = new TextBuilder();
            TextBuilder templateText = new TextBuilder();
            RefreshCredentials();
            templateText.AppendInt(templateId);
            BuildSoapEnvelopeSimple("AddList", envelope);
            this.SetParameterEncoded("listName", name);
            this.SetParameterEncoded("description", description);
            this.SetParameterEncoded("templateID", templateText.GetText());
            SetCredential(base.ListsService.GetText());
        }
        /// <summary>
        /// Forwards to DeleteList with the same name.
        /// </summary>
        public void SetDataLimitText(string name)
        {
            DeleteList(name);
        }
        /// <summary>
        /// Deletes the named list; the name is sent as given, and no empty-name check runs here.
        /// </summary>
        public void DeleteList(string name)
        {
            TextBuilder envelope = new TextBuilder();
            RefreshCredentials();
            BuildSoapEnvelopeSimple("DeleteList", envelope);
            this.SetParameterEncoded("listName", name);
            SetCredential(base.ListsService.GetText());
        }
        /// <summary>
        /// Sends GetList for the named list. The counters and Regional values are zeroed first so
        /// numbers from an earlier list do not linger; each RegionalSettings path is paired with a
        /// short key through SetHeaderPair, and the field definitions and their customization
        /// property arrays are the result paths.
        /// </summary>
        public void SetServerUrl(string name)
        {
            TextBuilder envelope = new TextBuilder();
            new TextBuilder();
            ListItemCount = 0;
            RegionalLanguage = 0;
            RegionalLocale = 0;
            this.RegionalCalendarType = 0;
            RegionalTimeZone = 0;
            RegionalSortOrder = 0;
            RefreshCredentials();
            BuildSoapEnvelopeSimple("GetList", envelope);
            this.SetParameterEncoded("listName", name);
            SetHeaderPair(envelope.GetText() + "/List/RegionalSettings/Language", "language");
            SetHeaderPair(envelope.GetText() + "/List/RegionalSettings/Locale", "locale");
            SetHeaderPair(envelope.GetText() + "/List/RegionalSettings/CalendarType", "calendertype");
            SetHeaderPair(envelope.GetText() + "/List/RegionalSettings/TimeZone", "timezone");
            SetHeaderPair(envelope.GetText() + "/List/RegionalSettings/SortOrder", "sortorder");
            ExecuteForSites(base.ListsService.GetText(), envelope.GetText() + "/List/Fields/Field/;" + envelope.GetText() + "/List/Fields/Field/Customization/ArrayofProperty/;");
        }
        /// <summary>
        /// Requests every list of the site from the Lists service.
        /// </summary>
        public void GetListCollection()
        {
            TextBuilder envelope = new TextBuilder();
            RefreshCredentials();
            BuildSoapEnvelopeSimple("GetListCollection", envelope);
            ExecuteForSites(base.ListsService.GetText(), envelope.GetText() + "/Lists/*/");
        }
        /// <summary>
        /// Requests the sub-sites from the Webs service rather than the Lists service.
        /// </summary>
        public void GetWebCollection()
        {
            TextBuilder envelope = new TextBuilder();
            new TextBuilder();
            RefreshCredentials();
            BuildSoapEnvelopeSimple("GetWebCollection", envelope);
            ExecuteForSites(WebsService.GetText(), envelope.GetText() + "/webs/*/");
        }
        /// <summary>
        /// Requests the available list templates from the Webs service.
        /// </summary>
        public void GetResponseText()
        {
            TextBuilder envelope = new TextBuilder();
            new TextBuilder();
            RefreshCredentials();
            BuildSoapEnvelopeSimple("GetListTemplates", envelope);
            ExecuteForSites(WebsService.GetText(), envelope.GetText() + "/ListTemplates/*/");
        }
        /// <summary>
        /// Appends one empty FieldDefinition to fields.
        /// </summary>
        public void GetEnvelope()
        {
            fields.Add(new FieldDefinition());
        }
        /// <summary>
        /// Number of FieldDefinition entries.
        /// </summary>
        public int GetHttpStatus()
        {
            return fields.Size();
        }
        /// <summary>
        /// The index picks an entry added by GetEnvelope, counting from 0.
        /// </summary>
        public void SetFieldName(int index, string value)
        {
            ((FieldDefinition)fields.GetItem(index)).SetName(value);
        }
        public void SetFieldDisplayName(int index, string value)
        {
            ((FieldDefinition)fields.GetItem(index)).SetDisplayName(value);
        }
        public void SetFieldDefault(int index, string value)
        {
            ((FieldDefinition)fields.GetItem(index)).SetDefault(value);
        }
        public void SetFieldDescription(int index, string value)
        {
            ((FieldDefinition)fields.GetItem(index)).SetDescription(value);
        }
        public void SetFieldOrder(int index, int value)
        {
            ((FieldDefinition)fields.GetItem(index)).SetOrder(value);
        }
        public void SetFieldRequired(int index, bool value)
        {
            ((FieldDefinition)fields.GetItem(index)).SetRequired(value);
        }
        public void SetFieldHidden(int index, bool value)
        {
            ((FieldDefinition)fields.GetItem(index)).SetHidden(value);
        }
        public void SetFieldReadOnly(int index, bool value)
        {
            ((FieldDefinition)fields.GetItem(index)).SetReadOnly(value);
        }
        public void SetFieldChoice(int index, int value)
        {
            ((FieldDefinition)fields.GetItem(index)).SetChoice(value);
        }
        /// <summary>
        /// Sends UpdateList with three field sections built from the same fields collection: New
        /// for entries whose action is 0, Update for 2 and Delete for 1. listProperties and
        /// listVersion go empty. A Lookup field throws 909 while the sections are built, before
        /// SetCredential is reached.
        /// </summary>
        public void UpdateList(string name)
        {
            TextBuilder envelope = new TextBuilder();
            TextBuilder fieldsXml = new TextBuilder();
            RefreshCredentials();
            BuildSoapEnvelopeSimple("UpdateList", envelope);
            this.SetParameterEncoded("listName", name);
            this.SetParameterEncoded("listProperties", "");
            BuildFieldsXml("New", fieldsXml);
            this.SetHeaderValue("newFields", fieldsXml.GetText());
            fieldsXml.Clear();
            BuildFieldsXml("Update", fieldsXml);
            this.SetHeaderValue("updateFields", fieldsXml.GetText());
            fieldsXml.Clear();
            BuildFieldsXml("Delete", fieldsXml);
            this.SetHeaderValue("deleteFields", fieldsXml.GetText());
            this.SetParameterEncoded("listVersion", "");
            SetCredential(base.ListsService.GetText());
        }
        /// <summary>
        /// Changes one list property by building &lt;List property="value" /&gt;, with the value
        /// passed through AppendValueC and the property name used as given; the field sections and
        /// listVersion go empty. Example: property Title with value Sales gives &lt;List
        /// Title="Sales" /&gt;.
        /// </summary>
        public void UpdateListProperty(string name, string property, string value)
        {
            TextBuilder envelope = new TextBuilder();
            TextBuilder properties = new TextBuilder();
            RefreshCredentials();
            BuildSoapEnvelopeSimple("UpdateList", envelope);
            this.SetParameterEncoded("listName", name);
            properties.Append("<List ");
            properties.Append(property);
            properties.Append("=\"");
            properties.AppendValueC(value);
            properties.Append("\" />");
            this.SetHeaderValue("listProperties", properties.GetText());
            this.SetParameterEncoded("newFields", "");
            this.SetParameterEncoded("updateFields", "");
            this.SetParameterEncoded("deleteFields", "");
            this.SetParameterEncoded("listVersion", "");
            SetCredential(base.ListsService.GetText());
        }
        /// <summary>
        /// Writes a Fields element for one command with one Method per matching entry; with no
        /// matches it still writes the empty pair.
        /// </summary>
        private void BuildFieldsXml(string command, TextBuilder output)
        {
            output.SetText("<Fields>");
            for (int i = 0; i < fields.Size(); i++)
            {
                FieldDefinition field = (FieldDefinition)fields.ItemAt(i);
                // The three nested tests filter by action: "new" keeps action 0, "update" keeps 2
                // and "delete" keeps 1, compared without case. A command other than these three
                // passes every test and writes all entries.
                if (CompareIgnoreCase(command, "new") != 0 || field.GetAction() == 0)
                {
                    if (CompareIgnoreCase(command, "update") != 0 || field.GetAction() == 2)
                    {
                        if (CompareIgnoreCase(command, "delete") != 0 || field.GetAction() == 1)
                        {
                            output.Append("<Method ID=\"");
                            // The ID text is the one-based position followed directly by the
                            // command, so the entry at index 1 in an Update section starts with 2.
                            output.AppendInt(i + 1);
                            output.Append("");
                            output.Append(command);
                            output.Append("\">");
                            // Entries that do not use attributes contribute their raw XML
                            // unchanged; the rest are built as a Field element.
                            if (!field.UsesAttributes())
                                output.Append(field.GetRawXml());
                            else
                            {
                                output.Append("<Field ");
                                output.Append("Name=\"");
                                output.Append(field.GetName());
                                output.Append("\" ");
                                output.Append(field.IsReadOnly() ? "ReadOnly=\"TRUE\" " : "");
                                // An empty type becomes Text. Lookup, compared without case,
                                // throws 909 because it needs List and ShowField values this
                                // builder does not write.
                                if (GetStringLength(field.GetFieldType()) > 0)
                                {
                                    output.Append("Type=\"");
                                    output.Append(field.GetFieldType());
                                    output.Append("\" ");
                                    if (CompareIgnoreCase(field.GetFieldType(), "Lookup") == 0)
                                    {
                                        string message = "Lookup types must contain \"List\" and \"ShowField\" params.  Please use the RawXML property to specify this type.";
                                        throw new SoapException(909, message);
                                    }
                                }
                                else
                                    output.Append("Type=\"Text\" ");
                                // PrimaryKey, DisplayName and FromBaseType appear only when set;
                                // the display name is appended without escaping.
                                if (field.IsPrimaryKey())
                                    output.Append("PrimaryKey=\"TRUE\" ");
                                if (GetStringLength(field.GetDisplayName()) > 0)
                                {
                                    output.Append("DisplayName=\"");
                                    output.Append(field.GetDisplayName());
                                    output.Append("\" ");
                                }
                                if (field.IsFromBaseType())
                                    output.Append("FromBaseType=\"TRUE\" ");
                                // Hidden is written TRUE when the column is hidden, FALSE only
                                // when the hidden setting was given explicitly, and left out
                                // otherwise.
                                if (field.IsColumnHidden())
                                    output.Append("Hidden=\"TRUE\" ");
                                else
                                    output.Append(field.IsHiddenSet() ? "Hidden=\"FALSE\" " : "");
                                output.Append("/>");
                            }
                            output.Append("</Method>");
                        }
                    }
                }
            }
            output.Append("</Fields>");
        }
        /// <summary>
        /// Looks up one named entry in the field's Customization/ArrayOfProperty XML and copies its
        /// Value into result. With no property array the result is cleared; when the name is not
        /// found the result is left as it was, which the callers' fresh builders make empty.
        /// </summary>
        private void GetFieldProperty(FieldDefinition field, string propertyName, TextBuilder result)
        {
            StreamClient parser = new StreamClient(null, this);
            TextBuilder path = new TextBuilder();
            path.SetText("/Field/Customization/ArrayOfProperty");
            parser.SetBlocking(true);
            parser.Append(field.GetRawXml());
            if (!parser.Contains(path.GetText()))
            {
                result.Clear();
                return;
            }
            parser.SetTitle(path.GetText());
            // The attribute count bounds the search, and positions run from 1 up to count - 1, so
            // with a count of 3 Property[1] and Property[2] are checked.
            int count = parser.GetAttributeCount();
            path.Append("/Property");
            int baseLength = path.GetLength();
            int position = 1;
            for (; position < count; position++)
            {
                path.SetLength(baseLength);
                path.Append("[");
                path.AppendInt(position);
                path.Append("]");
                path.Append("/Name");
                parser.SetTitle(path.GetText());
                // Names are compared ordinally, so case must match exactly.
                if (CompareOrdinal(parser.Resolve("XContents"), propertyName) == 0)
                    break;
            }
            // position equals count only when the loop ran out without a match.
            if (position < count)
            {
                path.SetLength(baseLength);
                path.Append("[");
                path.AppendInt(position);
                path.Append("]");
                path.Append("/Value");
                parser.SetTitle(path.GetText());
                result.SetText(parser.Resolve("XContents"));
            }
        }
        /// <summary>
        /// Same get-or-set pattern as ListItemsClient. Options that only report results ignore a
        /// given value and return an empty string, and indexed options return an empty string for
        /// an index outside their collection.
        /// </summary>
        protected internal override string ProcessOption(HeaderParameter option)
        {
            if (option.NameEquals("LibraryName"))
            {
                if (option.IsNameOnly())
                {
                    return libraryName.GetText();
                }
                else
                {
                    libraryName.SetText(option.GetValueString());
                }
            }
            else if (option.NameEquals("RawEntry"))
            {
                if (option.IsNameOnly())
                {
                    return rawEntry.GetText();
                }
                else
                {
                    rawEntry.SetText(option.GetValueString());
                }
            }
            else if (option.NameEquals("IncludeHidden"))
            {
                if (option.IsNameOnly())
                {
                    return "" + includeHidden;
                }
                else
                {
                    includeHidden = option.ValueAsBool();
                }
            }
            else if (option.NameEquals("ColumnHidden"))
            {
                // An out-of-range index is tolerated on read, giving an empty string, but throws
                // 912 on write.
                int index = option.GetIndex();
                if (index < 0 || index >= fields.Size())
                {
                    if (option.IsNameOnly())
                    {
                        return "";
                    }
                    else
                    {
                        throw new SoapException(912, "Index out of bounds.");
                    }
                }
                FieldDefinition field = (FieldDefinition)fields.ItemAt(index);
                if (option.IsNameOnly())
                {
                    return "" + field.IsColumnHidden();
                }
                else
                {
                    field.SetColumnHidden(option.ValueAsBool());
                    return "";
                }
            }
            else if (option.NameEquals("ListFields.SspId"))
            {
                // Read only; giving a value falls through and returns an empty string.
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= fields.Size())
                        return "";
                    FieldDefinition field = (FieldDefinition)fields.ItemAt(index);
                    TextBuilder value = new TextBuilder();
                    GetFieldProperty(field, "SspId", value);
                    return value.GetText();
                }
            }
            else if (option.NameEquals("ListFields.TermSetId"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= fields.Size())
                        return "";
                    FieldDefinition field = (FieldDefinition)fields.ItemAt(index);
                    TextBuilder value = new TextBuilder();
                    GetFieldProperty(field, "TermSetId", value);
                    return value.GetText();
                }
            }
            else if (option.NameEquals("ListFields.AnchorId"))
            {
                // There is no name-only check here, so a value given with AnchorId is ignored and
                // the property is returned anyway.
                int index = option.GetIndex();
                if (index < 0 || index >= fields.Size())
                    return "";
                FieldDefinition field = (FieldDefinition)fields.ItemAt(index);
                TextBuilder value = new TextBuilder();
                GetFieldProperty(field, "AnchorId", value);
                return value.GetText();
            }
            else if (option.NameEquals("ListItemCount"))
            {
                // ListItemCount and the Regional values below can only be read from here.
                if (option.IsNameOnly())
                {
                    return "" + ListItemCount;
                }
            }
            else if (option.NameEquals("ListRegionalLanguage"))
            {
                if (option.IsNameOnly())
                {
                    return "" + RegionalLanguage;
                }
            }
            else if (option.NameEquals("ListRegionalLocale"))
            {
                if (option.IsNameOnly())
                {
                    return "" + RegionalLocale;
                }
            }
            else if (option.NameEquals("ListRegionalCalendarType"))
            {
                if (option.IsNameOnly())
                {
                    return "" + RegionalCalendarType;
                }
            }
            else if (option.NameEquals("ListRegionalTimeZone"))
            {
                if (option.IsNameOnly())
                {
                    return "" + RegionalTimeZone;
                }
            }
            else if (option.NameEquals("ListRegionalSortOrder"))
            {
                if (option.IsNameOnly())
                {
                    return "" + RegionalSortOrder;
                }
            }
            else if (option.NameEquals("StoreListsList"))
            {
                if (option.IsNameOnly())
                {
                    return "" + storeListsList;
                }
                else
                {
                    storeListsList = option.ValueAsBool();
                }
            }
            else if (option.NameEquals("ListsCount"))
            {
                if (option.IsNameOnly())
                {
                    // The count comes from the ids collection, whose indexes the other Lists
                    // options share.
                    return "" + listsIds.Count();
                }
            }
            else if (option.NameEquals("ListsId"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= listsIds.Count())
                        return "";
                    return listsIds.GetString(index);
                }
            }
            else if (option.NameEquals("ListsListType"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= listsTypes.Count())
                        return "";
                    // Stored as ints and returned as decimal text.
                    return "" + listsTypes.GetInt(index);
                }
            }
            else if (option.NameEquals("ListsListBaseType"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= listsBaseTypes.Count())
                        return "";
                    return "" + listsBaseTypes.GetInt(index);
                }
            }
            else if (option.NameEquals("ListsTitle"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= listsTitles.Count())
                        return "";
                    return listsTitles.GetString(index);
                }
            }
            else if (option.NameEquals("ListsDescription"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= this.listsDescriptions.Count())
                        return "";
                    return this.listsDescriptions.GetString(index);
                }
            }
            else if (option.NameEquals("ListsCreated"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= listsCreated.Count())
                        return "";
                    return listsCreated.GetString(index);
                }
            }
            else if (option.NameEquals("ListsModified"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= listsModified.Count())
                        return "";
                    return listsModified.GetString(index);
                }
            }
            else if (option.NameEquals("ListsItemCount"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= listsItemCounts.Count())
                        return "";
                    return "" + listsItemCounts.GetInt(index);
                }
            }
            else if (option.NameEquals("ListsViewURL"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= this.listsViewUrls.Count())
                        return "";
                    return this.listsViewUrls.GetString(index);
                }
            }
            else if (option.NameEquals("StoreLibraryList"))
            {
                if (option.IsNameOnly())
                {
                    return "" + storeLibraryList;
                }
                else
                {
                    storeLibraryList = option.ValueAsBool();
                }
            }
            else if (option.NameEquals("LibraryCount"))
            {
                if (option.IsNameOnly())
                {
                    // The library count comes from the titles collection.
                    return "" + libraryTitles.Count();
                }
            }
            else if (option.NameEquals("LibraryTitle"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= libraryTitles.Count())
                        return "";
                    return libraryTitles.GetString(index);
                }
            }
            else if (option.NameEquals("LibraryDescription"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= libraryDescriptions.Count())
                        return "";
                    return libraryDescriptions.GetString(index);
                }
            }
            else if (option.NameEquals("LibraryCreated"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= libraryCreated.Count())
                        return "";
                    return libraryCreated.GetString(index);
                }
            }
            else if (option.NameEquals("LibraryModified"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= libraryModified.Count())
                        return "";
                    return libraryModified.GetString(index);
                }
            }
            else if (option.NameEquals("LibraryItemCount"))
            {
                if (option.IsNameOnly())
                {
                    int index = option.GetIndex();
                    if (index < 0 || index >= libraryItemCounts.Count())
                        return "";
                    return "" + libraryItemCounts.GetInt(index);
                }
            }
            else
                return base.ProcessOption(option);
            return "";
        }
    }
    /// <summary>
    /// Holds a count and six text values; it exposes nothing beyond its constructor.
    /// </summary>
    internal class StateHolder
    {
        private int count;
        private TextBuilder first = new TextBuilder();
        private TextBuilder second = new TextBuilder();
        private TextBuilder third = new TextBuilder();
        private TextBuilder fourth = new TextBuilder();
        private TextBuilder fifth = new TextBuilder();
        private TextBuilder sixth = new TextBuilder();
        public StateHolder()
        {
            count = 0;
        }
    }
    /// <summary>
    /// Plain holder for a source URL, display name, description and notes; the two flags and the
    /// auxText and extraText builders have no accessors here.
    /// </summary>
    internal class Descriptor
    {
        private bool firstFlag;
        private bool secondFlag;
        private TextBuilder sourceUrl = new TextBuilder();
        private TextBuilder auxText = new TextBuilder();
        private TextBuilder displayName = new TextBuilder();
        private TextBuilder description = new TextBuilder();
        private TextBuilder notes = new TextBuilder();
        private TextBuilder extraText = new TextBuilder();
        public Descriptor()
        {
            firstFlag = false;
            secondFlag = false;
        }
        public string GetSourceUrl()
        {
            return sourceUrl.GetText();
        }
        public string GetDisplayName()
        {
            return displayName.GetText();
        }
        public string GetDescription()
        {
            return description.GetText();
        }
        public string GetNotes()
        {
            return this.notes.GetText();
        }
        public void SetSourceUrl(string value)
        {
            sourceUrl.SetText(value);
        }
        public void SetDisplayName(string value)
        {
            displayName.SetText(value);
        }
        public void SetDescription(string value)
        {
            description.SetText(value);
        }
        public void SetNotes(string value)
        {
            this.notes.SetText(value);
        }
    }
    /// <summary>
    /// Plain record of name, value, type, extra and fallback text plus an integer index, each with
    /// a matching getter and setter; every text starts empty and the index starts at 0.
    /// </summary>
    internal class ResultRecord
    {
        private int index;
        private TextBuilder nameText = new TextBuilder();
        private TextBuilder valueText = new TextBuilder();
        private TextBuilder typeText = new TextBuilder();
        private TextBuilder extraText = new TextBuilder();
        private TextBuilder fallbackText = new TextBuilder();
        public ResultRecord()
        {
            index = 0;
        }
        public string GetNameText()
        {
            return nameText.GetText();
        }
        public string GetValueText()
        {
            return valueText.GetText();
        }
        public string GetTypeText()
        {
            return typeText.GetText();
        }
        public string GetExtraText()
        {
            return extraText.GetText();
        }
        public string GetFallbackText()
        {
            return fallbackText.GetText();
        }
        public int GetIndex()
        {
            return index;
        }
        public void SetNameText(string value)
        {
            nameText.SetText(value);
        }
        public void SetValueText(string value)
        {
            valueText.SetText(value);
        }
        public void SetTypeText(string value)
        {
            typeText.SetText(value);
        }
        public void SetExtraText(string value)
        {
            extraText.SetText(value);
        }
        public void SetFallbackText(string value)
        {
            fallbackText.SetText(value);
        }
        public void SetIndex(int value)
        {
            index = value;
        }
    }
}
