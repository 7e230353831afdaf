/*
 * Builds and sends list-view SOAP requests, runs a two-step federated sign-in that yields a cookie
 * string, assembles the layered data-access object with its static operation registry, and
 * evaluates a small XPath subset over a cursor-style source. ListViewRequest keeps its settings in
 * text builders that InitializeServices clears. Each public view method sets an operation code,
 * validates its own inputs and lets RunOperation fill the envelope. FederatedAuth posts a WS-Trust
 * token request, then posts the returned token to the site and reads back the expiry and cookies.
 * XPathHelper parses a path into XPathNode steps and moves the source by setting its current path,
 * restoring that path where a method promises to.
 */
namespace OAuthClient
{
    using System;

    /// <summary>
    /// Holds the settings of one list-view call. Callers set values, call AddView, DeleteView,
    /// GetView, GetViewCollection or UpdateView, and read results and options through
    /// ProcessOption. State persists between calls until InitializeServices clears it.
    /// </summary>
    class ListViewRequest : SharePointOnlineClient
    {
        /// <summary>
        /// Sent as "true"/"false" by AddView and as DefaultView='TRUE'/'FALSE' by UpdateView.
        /// InitializeServices resets it to false.
        /// </summary>
        private bool makeViewDefault;
        /// <summary>
        /// Code chosen by the public view methods and read by RunOperation: 1 AddView, 2
        /// DeleteView, 3 GetView, 4 GetViewCollection, 5 UpdateView. After InitializeServices it is
        /// 0, which matches no case.
        /// </summary>
        private int operation;
        /// <summary>
        /// Page size written into the RowLimit element. InitializeServices sets it to 100, and the
        /// RowLimit option changes it by reading the option value as an int.
        /// </summary>
        private int rowLimit;
        /// <summary>
        /// When true, GetViewCollection empties the five view lists before building its request. It
        /// is set and read through the StoreViews option, and InitializeServices does not reset it.
        /// </summary>
        private bool storeViews;
        /// <summary>
        /// Set only when the constructor's context argument is a ServiceContext; otherwise it stays
        /// null.
        /// </summary>
        private ServiceContext serviceContext;
        private TextBuilder listName = new TextBuilder();
        private TextBuilder viewName = new TextBuilder();
        private TextBuilder viewId = new TextBuilder();
        private TextBuilder viewUrl = new TextBuilder();
        private TextBuilder viewType = new TextBuilder();
        private TextBuilder viewFields = new TextBuilder();
        /// <summary>
        /// Raw query markup, passed unchanged as the query header value by AddView and UpdateView.
        /// </summary>
        private TextBuilder query = new TextBuilder();
        /// <summary>
        /// Passed to BuildSoapEnvelopeSimple. Its text then prefixes the result paths used by
        /// GetView and GetViewCollection.
        /// </summary>
        private TextBuilder responsePath = new TextBuilder();
        private TextBuilder calendarViewData = new TextBuilder();
        private TextBuilder calendarViewStyles = new TextBuilder();
        private TextBuilder rawEntry = new TextBuilder();
        /// <summary>
        /// Parallel lists read by index through the ViewId, ViewName, ViewType, ViewURL and
        /// ViewIsDefault options. ViewCount reports the size of viewIds alone.
        /// </summary>
        private ParameterList viewIds = new ParameterList();
        private ParameterList viewNames = new ParameterList();
        private ParameterList viewTypes = new ParameterList();
        private ParameterList viewUrls = new ParameterList();
        private ParameterList viewDefaults = new ParameterList();

        /// <summary>
        /// Both shorter constructors chain to the three-argument one, passing null for the missing
        /// arguments.
        /// </summary>
        public ListViewRequest() : this(null, null)
        {
        }

        public ListViewRequest(object context) : this(context, null)
        {
        }

        /// <summary>
        /// Any context that is not a ServiceContext, null included, is ignored. InitializeServices
        /// then resets the per-request fields, so a new instance starts with rowLimit 100 and empty
        /// text.
        /// </summary>
        public ListViewRequest(object context, object owner) : base(owner)
        {
            if (context is ServiceContext)
            {
                this.serviceContext = (ServiceContext)context;
            }

            this.InitializeServices();
        }

        /// <summary>
        /// Each getter pairs with a setter below: GetAuthScheme returns the query, GetEnvelope the
        /// view name, RefreshCredentials the view id, GetParamCount the view type and
        /// GetContentType the view fields.
        /// </summary>
        public string GetListName()
        {
            return this.listName.GetText();
        }

        public string GetAuthScheme()
        {
            return this.query.GetText();
        }

        public string GetEnvelope()
        {
            return this.viewName.GetText();
        }

        public string RefreshCredentials()
        {
            return this.viewId.GetText();
        }

        public string GetParamCount()
        {
            return this.viewType.GetText();
        }

        public string GetContentType()
        {
            return this.viewFields.GetText();
        }

        /// <summary>
        /// SetDataLimitText stores the view name, GetStringLength the view id and SetMethodName the
        /// view type. No value is validated until an operation runs.
        /// </summary>
        public void SetListName(string value)
        {
            this.listName.SetText(value);
        }

        public void SetQuery(string value)
        {
            this.query.SetText(value);
        }

        public void SetDataLimitText(string value)
        {
            this.viewName.SetText(value);
        }

        public void GetStringLength(string value)
        {
            this.viewId.SetText(value);
        }

        public void SetMethodName(string value)
        {
            this.viewType.SetText(value);
        }

        public void SetViewFields(string value)
        {
            this.viewFields.SetText(value);
        }

        /// <summary>
        /// Returns the makeViewDefault flag stored by SetMakeViewDefault.
        /// </summary>
        public bool GetPassword()
        {
            return this.makeViewDefault;
        }

        public void SetMakeViewDefault(bool value)
        {
            this.makeViewDefault = value;
        }

        /// <summary>
        /// Each validator throws SoapException with a fixed code when its builder is empty: 903 for
        /// the list, 901 for the view name, 902 for the view id and 904 for the view fields.
        /// </summary>
        private void CheckListName()
        {
            if (this.listName.GetLength() == 0)
            {
                throw new SoapException(903, "List not specified.");
            }
        }

        private void CheckViewName()
        {
            if (this.viewName.GetLength() == 0)
            {
                throw new SoapException(901, "ViewName not specified.");
            }
        }

        private void CheckViewId()
        {
            if (this.viewId.GetLength() == 0)
            {
                throw new SoapException(902, "ViewId not specified.");
            }
        }

        private void CheckViewFields()
        {
            if (this.viewFields.GetLength() == 0)
            {
                throw new SoapException(904, "ViewFields not specified.");
            }
        }

        /// <summary>
        /// Only the texts Calendar, Grid or Html pass. An empty type fails with code 906, so
        /// AddView and UpdateView always need a type set.
        /// </summary>
        private void CheckViewType()
        {
            if (!this.viewType.EqualsText("Calendar") && !this.viewType.EqualsText("Grid") && !this.viewType.EqualsText("Html"))
            {
                throw new SoapException(906, "Invalid ViewType. ViewType must be one of the values \"Calendar\", \"Grid\" or \"Html\".");
            }
        }

        /// <summary>
        /// Splits the comma-separated field list into FieldRef elements and replaces whatever the
        /// builder held. For "Title,Created" the result is &lt;ViewFields&gt;&lt;FieldRef
        /// Name="Title" /&gt;&lt;FieldRef Name="Created" /&gt;&lt;/ViewFields&gt;.
        /// </summary>
        private void WriteViewFields(TextBuilder builder)
        {
            StringTokenizer tokens = new StringTokenizer(this.viewFields.GetText(), ",");
            builder.SetText("<ViewFields>");
            while (tokens.HasMoreTokens())
            {
                builder.Append("<FieldRef Name=\"");
                builder.Append(tokens.NextToken());
                builder.Append("\" />");
            }

            builder.Append("</ViewFields>");
        }

        /// <summary>
        /// Also overwrites the builder; with the default limit it yields &lt;RowLimit
        /// Paged='TRUE'&gt;100&lt;/RowLimit&gt;.
        /// </summary>
        private void WriteRowLimit(TextBuilder builder)
        {
            builder.SetText("<RowLimit Paged='TRUE'>");
            builder.AppendInt(this.rowLimit);
            builder.Append("</RowLimit>");
        }

        /// <summary>
        /// Appends name='value' with a leading space. Nothing is appended when base.GetStringLength
        /// reports the value as empty, so unset properties drop out of the attribute list.
        /// </summary>
        private void AppendAttribute(string name, string value, TextBuilder target)
        {
            if (base.GetStringLength(value) > 0)
            {
                target.Append(" ");
                target.Append(name);
                target.Append("='");
                target.Append(value);
                target.Append("'");
            }
        }

        /// <summary>
        /// Builds the attribute text for the View parameter of UpdateView. DefaultView is always
        /// present because both of its values are non-empty. For example, id X, type Grid and no
        /// name or URL give " Name='X' DefaultView='FALSE' Type='Grid'".
        /// </summary>
        private void WriteViewProperties()
        {
            TextBuilder builder = new TextBuilder();
            this.AppendAttribute("Name", this.viewId.GetText(), builder);
            this.AppendAttribute("DefaultView", this.makeViewDefault ? "TRUE" : "FALSE", builder);
            this.AppendAttribute("Type", this.viewType.GetText(), builder);
            this.AppendAttribute("DisplayName", this.viewName.GetText(), builder);
            this.AppendAttribute("Url", this.viewUrl.GetText(), builder);
            this.AddNamedParam("View", builder.GetText(), "");
        }

        /// <summary>
        /// Shared request builder for all five operations. The caller sets operation and runs its
        /// own checks first; this method adds the list-name check before anything is built.
        /// </summary>
        private void RunOperation()
        {
            // One builder is reused for the view fields and the row limit. Each header value is
            // read with GetText before the next Write call overwrites the builder, so that order
            // must be kept.
            TextBuilder builder = new TextBuilder();
            // Calls the base class version, not this class's RefreshCredentials, which only
            // returns the view id.
            base.RefreshCredentials();
            this.CheckListName();
            // An operation of 0 or any other unlisted value matches no case, so nothing is
            // prepared after the checks.
            switch (this.operation)
            {
                // AddView sends the display name in the viewName parameter, while DeleteView,
                // GetView and UpdateView send the view id there.
                case 1:
                    this.BuildSoapEnvelopeSimple("AddView", this.responsePath);
                    this.SetParameterEncoded("listName", this.listName.GetText());
                    this.SetParameterEncoded("viewName", this.viewName.GetText());
                    this.WriteViewFields(builder);
                    this.SetHeaderValue("viewFields", builder.GetText());
                    this.SetHeaderValue("query", this.query.GetText());
                    this.WriteRowLimit(builder);
                    this.SetHeaderValue("rowLimit", builder.GetText());
                    this.SetParameterEncoded("type", this.viewType.GetText());
                    this.SetParameterEncoded("makeViewDefault", this.makeViewDefault ? "true" : "false");
                    this.SetCredential(this.ViewsService.GetText());
                    break;
                case 2:
                    this.BuildSoapEnvelopeSimple("DeleteView", this.responsePath);
                    this.SetParameterEncoded("listName", this.listName.GetText());
                    this.SetParameterEncoded("viewName", this.viewId.GetText());
                    this.SetCredential(this.ViewsService.GetText());
                    break;
                case 3:
                    this.BuildSoapEnvelopeSimple("GetView", this.responsePath);
                    this.SetParameterEncoded("listName", this.listName.GetText());
                    this.SetParameterEncoded("viewName", this.viewId.GetText());
                    // Maps the Query and ViewFields children of the returned View to the names
                    // query and viewfields. The request then runs with the View element as its
                    // result path.
                    this.SetHeaderPair(this.responsePath.GetText() + "/View/Query/", "query");
                    this.SetHeaderPair(this.responsePath.GetText() + "/View/ViewFields/", "viewfields");
                    this.ExecuteForSites(this.ViewsService.GetText(), this.responsePath.GetText() + "/View/");
                    break;
                case 4:
                    // The stored lists are cleared only when StoreViews is on; otherwise earlier
                    // entries stay readable through the view options.
                    if (this.storeViews)
                    {
                        this.viewIds.Clear();
                        this.viewNames.Clear();
                        this.viewTypes.Clear();
                        this.viewUrls.Clear();
                        this.viewDefaults.Clear();
                    }

                    this.BuildSoapEnvelopeSimple("GetViewCollection", this.responsePath);
                    this.SetParameterEncoded("listName", this.listName.GetText());
                    // Unlike GetView, the result path addresses every child under Views through
                    // the * step.
                    this.ExecuteForSites(this.ViewsService.GetText(), this.responsePath.GetText() + "/Views/*/");
                    break;
                // UpdateView sends the View attributes, then the query, view fields and row limit
                // in that order, reusing the builder as described above.
                case 5:
                    this.BuildSoapEnvelopeSimple("UpdateView", this.responsePath);
                    this.SetParameterEncoded("listName", this.listName.GetText());
                    this.SetParameterEncoded("viewName", this.viewId.GetText());
                    this.WriteViewProperties();
                    this.SetHeaderValue("query", this.query.GetText());
                    this.WriteViewFields(builder);
                    this.SetHeaderValue("viewFields", builder.GetText());
                    this.WriteRowLimit(builder);
                    this.SetHeaderValue("rowLimit", builder.GetText());
                    this.SetCredential(this.ViewsService.GetText());
                    break;
            }
        }

        /// <summary>
        /// Runs the base reset first, recreates any builder that is null and clears every text
        /// field, makeViewDefault and operation, then sets rowLimit to 100. storeViews,
        /// serviceContext and the five view lists keep their values.
        /// </summary>
        public override void InitializeServices()
        {
            base.InitializeServices();
            if (this.listName == null)
            {
                this.listName = new TextBuilder();
            }

            if (this.viewName == null)
            {
                this.viewName = new TextBuilder();
            }

            if (this.viewId == null)
            {
                this.viewId = new TextBuilder();
            }

            if (this.viewUrl == null)
            {
                this.viewUrl = new TextBuilder();
            }

            if (this.viewType == null)
            {
                this.viewType = new TextBuilder();
            }

            if (this.rawEntry == null)
            {
                this.rawEntry = new TextBuilder();
            }

            if (this.viewFields == null)
            {
                this.viewFields = new TextBuilder();
            }

            if (this.query == null)
            {
                this.query = new TextBuilder();
            }

            if (this.responsePath == null)
            {
                this.responsePath = new TextBuilder();
            }

            if (this.calendarViewData == null)
            {
                this.calendarViewData = new TextBuilder();
            }

            if (this.calendarViewStyles == null)
            {
                this.calendarViewStyles = new TextBuilder();
            }

            this.listName.Clear();
            this.viewName.Clear();
            this.viewId.Clear();
            this.viewUrl.Clear();
            this.viewType.Clear();
            this.viewFields.Clear();
            this.query.Clear();
            this.rawEntry.Clear();
            this.responsePath.Clear();
            this.calendarViewData.Clear();
            this.calendarViewStyles.Clear();
            this.makeViewDefault = false;
            this.operation = 0;
            this.rowLimit = 100;
        }

        /// <summary>
        /// Each public operation sets its code before validating, so a failed check still leaves
        /// operation changed. Validation failures throw before any request is built.
        /// </summary>
        public void AddView()
        {
            this.operation = 1;
            this.CheckViewName();
            this.CheckViewFields();
            this.CheckViewType();
            this.RunOperation();
        }

        public void DeleteView()
        {
            this.operation = 2;
            this.CheckViewId();
            this.RunOperation();
        }

        public void GetView()
        {
            this.operation = 3;
            this.CheckViewId();
            this.RunOperation();
        }

        /// <summary>
        /// Needs only the list name, which RunOperation checks.
        /// </summary>
        public void GetViewCollection()
        {
            this.operation = 4;
            this.RunOperation();
        }

        /// <summary>
        /// Requires a valid view type as well as the id. The name, fields and query may be empty.
        /// </summary>
        public void UpdateView()
        {
            this.operation = 5;
            this.CheckViewId();
            this.CheckViewType();
            this.RunOperation();
        }

        /// <summary>
        /// A name-only option reads a value; an option with a value sets one. RowLimit and
        /// StoreViews can be read and set, and the rest are read-only. Any unhandled option, or a
        /// read-only one given a value, goes to the base class.
        /// </summary>
        protected internal override string ProcessOption(HeaderParameter option)
        {
            if (option.NameEquals("RowLimit"))
            {
                if (option.IsNameOnly())
                {
                    return this.rowLimit.ToString();
                }

                // Setting RowLimit falls through to the final return, which gives an empty string.
                this.rowLimit = option.ValueAsInt();
            }
            else
            {
                if (option.NameEquals("CalendarViewData") && option.IsNameOnly())
                {
                    return this.calendarViewData.GetText();
                }

                if (option.NameEquals("CalendarViewStyles") && option.IsNameOnly())
                {
                    return this.calendarViewStyles.GetText();
                }

                if (option.NameEquals("StoreViews"))
                {
                    if (option.IsNameOnly())
                    {
                        return this.storeViews.ToString();
                    }

                    this.storeViews = option.ValueAsBool();
                    return "";
                }

                if (option.NameEquals("ViewCount") && option.IsNameOnly())
                {
                    return this.viewIds.Count().ToString();
                }

                if (option.NameEquals("ViewId") && option.IsNameOnly())
                {
                    // An index above the list's Count returns an empty string; any other index is
                    // handed to GetString as given.
                    int idIndex = option.GetIndex();
                    if (idIndex > this.viewIds.Count())
                    {
                        return "";
                    }

                    return this.viewIds.GetString(idIndex);
                }

                if (option.NameEquals("ViewName") && option.IsNameOnly())
                {
                    int nameIndex = option.GetIndex();
                    if (nameIndex > this.viewNames.Count())
                    {
                        return "";
                    }

                    return this.viewNames.GetString(nameIndex);
                }

                if (option.NameEquals("ViewType") && option.IsNameOnly())
                {
                    int typeIndex = option.GetIndex();
                    if (typeIndex > this.viewTypes.Count())
                    {
                        return "";
                    }

                    return this.viewTypes.GetString(typeIndex);
                }

                if (option.NameEquals("ViewURL") && option.IsNameOnly())
                {
                    int urlIndex = option.GetIndex();
                    if (urlIndex > this.viewUrls.Count())
                    {
                        return "";
                    }

                    return this.viewUrls.GetString(urlIndex);
                }

                if (option.NameEquals("ViewIsDefault") && option.IsNameOnly())
                {
                    int defaultIndex = option.GetIndex();
                    if (defaultIndex > this.viewDefaults.Count())
                    {
                        return "";
                    }

                    return this.viewDefaults.GetString(defaultIndex);
                }

                if (option.NameEquals("RawEntry") && option.IsNameOnly())
                {
                    return this.rawEntry.GetText();
                }

                return base.ProcessOption(option);
            }

            return "";
        }
    }

    /// <summary>
    /// Static helpers for the two-request federated sign-in. One HttpRequestSettings object is
    /// shared by both steps, and its URL and content type are changed between them.
    /// </summary>
    class FederatedAuth
    {
        /// <summary>
        /// Reduces siteUrl to the https scheme plus its host only, so any path under the site is
        /// dropped. It then gets a token from stsUrl and returns a new two-element array holding
        /// the cookie string and the token expiry text.
        /// </summary>
        public static string[] RequestSamlToken(string userName, string password, string siteUrl, MelmeTro.MIRORELItem item, string stsUrl, string appliesTo, EvdeFen.Sql.ILogger logger)
        {
            HttpRequestSettings settings = new HttpRequestSettings(item, logger);
            string host = StringUtil2.GetHostPart(siteUrl);
            siteUrl = "https://" + host;
            settings.SetUrl(siteUrl);
            string response = RequestSecurityToken(settings, stsUrl, appliesTo, userName, password);
            string[] result = SignIn(settings, siteUrl, response);
            return new string[]{result[0], result[1]};
        }

        private static string RequestSecurityToken(HttpRequestSettings settings, string stsUrl, string appliesTo, string userName, string password)
        {
            // Builds a SOAP 1.2 WS-Trust Issue request that carries a username token. Created and
            // Expires are formatted with a numeric UTC offset from the zzz pattern.
            settings.SetContentType("application/soap+xml");
            // Created is the formatted value of a new DateParser. AddMinutes then moves that value
            // forward, so Expires is five minutes later.
            DateParser date = new DateParser();
            string format = "yyyy-MM-dd'T'HH:mm:sszzz";
            string created = date.Format(format);
            date.AddMinutes(5);
            string expires = date.Format(format);
            TextBuilder2 envelope = new TextBuilder2();
            envelope.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            envelope.Append("\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
            envelope.Append("\r\n  <s:Header>");
            envelope.Append("\r\n    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>");
            envelope.Append("\r\n    <a:ReplyTo>");
            envelope.Append("\r\n      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>");
            envelope.Append("\r\n    </a:ReplyTo>");
            envelope.Append("\r\n    <a:To s:mustUnderstand=\"1\">");
            envelope.Append(stsUrl);
            envelope.Append("</a:To>");
            envelope.Append("\r\n    <o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">");
            envelope.Append("\r\n      <u:Timestamp Id=\"Timestamp\">");
            envelope.Append("\r\n        <u:Created>");
            envelope.Append(created);
            envelope.Append("</u:Created>");
            envelope.Append("\r\n        <u:Expires>");
            envelope.Append(expires);
            envelope.Append("</u:Expires>");
            envelope.Append("\r\n      </u:Timestamp>");
            envelope.Append("\r\n      <o:UsernameToken>");
            envelope.Append("\r\n        <o:Username>");
            // The user name and password are escaped before they are inserted into the XML.
            envelope.Append(System.Security.SecurityElement.Escape(userName));
            envelope.Append("</o:Username>");
            envelope.Append("\r\n        <o:Password>");
            envelope.Append(System.Security.SecurityElement.Escape(password));
            envelope.Append("</o:Password>");
            envelope.Append("\r\n      </o:UsernameToken>");
            envelope.Append("\r\n    </o:Security>");
            envelope.Append("\r\n  </s:Header>");
            envelope.Append("\r\n  <s:Body>");
            envelope.Append("\r\n    <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
            envelope.Append("\r\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">");
            envelope.Append("\r\n        <a:EndpointReference>");
            envelope.Append("\r\n          <a:Address>");
            // appliesTo names the endpoint the issued token is requested for.
            envelope.Append(appliesTo);
            envelope.Append("</a:Address>");
            envelope.Append("\r\n        </a:EndpointReference>");
            envelope.Append("\r\n      </wsp:AppliesTo>");
            envelope.Append("\r\n      <t:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</t:KeyType>");
            envelope.Append("\r\n      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>");
            envelope.Append("\r\n    </t:RequestSecurityToken>");
            envelope.Append("\r\n  </s:Body>");
            envelope.Append("\r\n</s:Envelope>");
            // The envelope is sent by POST to stsUrl with the SOAP content type. The text returned
            // by ReceiverAdapter.Execute is what SignIn parses.
            HttpRequestProcessor request = new HttpRequestProcessor(settings);
            request.SetBody(envelope.ToString());
            settings.SetUrl(stsUrl);
            settings.SetEncodeSensitivePostData(true);
            ReceiverAdapter adapter = new ReceiverAdapter();
            return adapter.Execute(request, "POST");
        }

        /// <summary>
        /// Validates the token response, then posts it to the site's /_trust/ endpoint as a
        /// WS-Federation sign-in form. The cookies set by that response are joined into one string.
        /// </summary>
        private static string[] SignIn(HttpRequestSettings settings, string siteUrl, string response)
        {
            StreamClient reader = new StreamClient();
            reader.Append(response);
            // Both the assertion and the lifetime expiry must be present. When either is missing,
            // the fault detail text becomes the exception message if there is one; otherwise a
            // generic message is used. Code 500 is used in every case.
            if (!reader.Contains("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/Assertion"))
            {
                if (reader.Contains("/Envelope/Body/Fault/Detail/Text"))
                {
                    reader.SetTitle("/Envelope/Body/Fault/Detail/Text");
                    throw new MelmeTro.MIRORELException("500", reader.GetHint());
                }
                else
                {
                    throw new MelmeTro.MIRORELException("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
                }
            }

            if (!reader.Contains("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires"))
            {
                if (reader.Contains("/Envelope/Body/Fault/Detail/Text"))
                {
                    reader.SetTitle("/Envelope/Body/Fault/Detail/Text");
                    throw new MelmeTro.MIRORELException("500", reader.GetHint());
                }
                else
                {
                    throw new MelmeTro.MIRORELException("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
                }
            }

            // The expiry is read before the reader moves to the response element, whose GetNote
            // text is posted as wresult.
            reader.SetTitle("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires");
            string expires = reader.GetHint();
            reader.SetTitle("/Envelope/Body/RequestSecurityTokenResponse");
            // The shared settings switch to form encoding and the site's /_trust/ URL. wctx
            // carries the site root and wa the sign-in action name.
            settings.SetContentType("application/x-www-form-urlencoded");
            settings.SetUrl(siteUrl + "/_trust/");
            HttpRequestProcessor request = new HttpRequestProcessor(settings);
            request.AddFormField("wresult", reader.GetNote());
            request.AddFormField("wctx", siteUrl);
            request.AddFormField("wa", "wsignin1.0");
            // Any exception from Send is caught and ignored, and Close always runs. Cookies are
            // then read from the request whatever Send did.
            try
            {
                request.Send();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                request.Close();
            }

            // Joins decoded cookie names and values with ';' and no spaces, so two cookies A=1 and
            // B=2 give A=1;B=2. Each value is looked up with the decoded name.
            TextBuilder2 cookies = new TextBuilder2();
            HeaderCollection headers = request.GetResponseCookies();
            AttributeEnumerator keys = headers.GetKeys();
            int count = 0;
            while (keys.HasMore())
            {
                if (count > 0)
                {
                    cookies.Append(";");
                }

                string name = StringUtil2.DecodeValue(keys.Next());
                string value = StringUtil2.DecodeValue(headers.Get(name));
                cookies = cookies.Append(name).Append("=").Append(value);
                count++;
            }

            return new string[]{cookies.ToString(), expires};
        }
    }

    class ReservedRequest
    {
    }

    /// <summary>
    /// Default is created once, when the type is first used, with ValueOne a, ValueTwo b and
    /// ValueThree c. As a public static field it is shared by all callers, who can also change it.
    /// </summary>
    class AuthSettings
    {
        public static AuthSettings Default;
        public string ValueOne;
        public string ValueTwo;
        public string ValueThree;

        public AuthSettings()
        {
        }

        static AuthSettings()
        {
            AuthSettings.Default = new AuthSettings();
            AuthSettings.Default.ValueOne = "a";
            AuthSettings.Default.ValueTwo = "b";
            AuthSettings.Default.ValueThree = "c";
        }
    }

    class ReservedResponse
    {
    }

    partial class DataAccessFactory
    {
        /// <summary>
        /// Operation registry filled by the static constructor. Keys are upper-case dotted
        /// operation names and values are the types that implement them. OverrideTypes starts as
        /// null.
        /// </summary>
        public static VariableDictionary<string, System.Type> OperationTypes;
        public static VariableDictionary<string, System.Type> OverrideTypes;
        /// <summary>
        /// Option set configured once in the static constructor.
        /// </summary>
        public static EvdeFen.Sql.DbOptionBuilder OptionBuilder;

        /// <summary>
        /// Builds the access object as a chain of wrappers, each given the connection and the layer
        /// before it. RsdConnection is innermost, then ScriptDataAccess and LoggingDataAccess.
        /// EnhancedQueryAccess is added only for the EnhancedQuery option, and CachingDataAccess is
        /// outermost and returned.
        /// </summary>
        public static EvdeFen.Sql.IDataAccess CreateDataAccess(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.DataAccessOptions options)
        {
            EvdeFen.Sql.IDataAccess access = new RsdConnection(connection, null);
            access = new ScriptDataAccess(connection, access);
            access = new LoggingDataAccess(connection, access);
            // When the AuthScheme property is OAuthPKCE, compared without case, the current layer
            // is cast to OAuthHandler and given initiate mode 4. This happens before the optional
            // and caching layers are added.
            if (StringUtil2.EqualsIgnoreCase(connection.GetConnectionProperty("AuthScheme"), "OAuthPKCE"))
            {
                ((OAuthHandler)access).SetInitiateMode(4);
            }

            if (options == EvdeFen.Sql.DataAccessOptions.EnhancedQuery)
            {
                access = new EnhancedQueryAccess(connection, access);
            }

            access = new CachingDataAccess(connection, access);
            return access;
        }

        /// <summary>
        /// Runs once before any static member is first used. The flags, options and operation map
        /// therefore exist before CreateDataAccess runs or any lookup is made.
        /// </summary>
        static DataAccessFactory()
        {
            DataAccessFactory.OperationTypes = new VariableDictionary<string, System.Type>();
            DataAccessFactory.OverrideTypes = null;
            DataAccessFactory.OptionBuilder = new EvdeFen.Sql.DbOptionBuilder();
            FeatureFlags.SetFlag(2, true);
            FeatureFlags.SetFlag(10, true);
            DataAccessFactory.OptionBuilder.Config(EvdeFen.Sql.DbOptions.UseOAuth, "*");
            DataAccessFactory.OptionBuilder.Config(EvdeFen.Sql.DbOptions.XAuthProperties, "Token");
            DataAccessFactory.OptionBuilder.Config(EvdeFen.Sql.DbOptions.RequiresInputArgs, (object)true);
            DataAccessFactory.OptionBuilder.Config(EvdeFen.Sql.DbOptions.NormalizationOptions, EvdeFen.Sql.NormalizationOption.AddToDefaultNormalizations(System.String.Empty));
            DataAccessFactory.OptionBuilder.Config(EvdeFen.Sql.DbOptions.CreateSchemaProcedures, new string[]{"CreateSchema.MIROREL"});
            DataAccessFactory.OptionBuilder.Config(EvdeFen.Sql.DbOptions.AllowMultipleSchemas, (object)true);
            DataAccessFactory.OptionBuilder.Config(EvdeFen.Sql.DbOptions.FlexibleSchema, (object)true);
            // Location is configured as the key property, and SliceColumnCriteria as the query
            // evaluation type.
            DataAccessFactory.OptionBuilder.Config(EvdeFen.Sql.DbOptions.KeyProperties, new string[]{"Location"});
            DataAccessFactory.OptionBuilder.Config(EvdeFen.Sql.DbOptions.QueryEvaluation, typeof(SliceColumnCriteria));
            DataAccessFactory.OptionBuilder.Config(EvdeFen.Sql.DbOptions.CustomizedSysTableColumns, new string[]{"XPath=other:xpath"});
            DataAccessFactory.OptionBuilder.Config(EvdeFen.Sql.DbOptions.CustomizedSysTables, new string[]{"XPath=tablepath"});
            // Several names share one type: the CSV add, merge and delete names all map to
            // CsvProvider, and both CSV read names map to CsvReadOperation.
            DataAccessFactory.OperationTypes.Put("MELMETRO.RESTADOOPS.TESTCONNECTION", typeof(TestConnectionOperation2));
            DataAccessFactory.OperationTypes.Put("MELMETRO.RESTADOOPS.DISCONNECT", typeof(DisconnectOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.RESTADOOPS.GETRESOURCE", typeof(HttpRequestOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.RESTADOOPS.SYSTABLES", typeof(SysTablesOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.RESTADOOPS.SYSTABLECOLUMNS", typeof(SysTableColumnsOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.RESTADOOPS.CREATESCHEMA", typeof(CreateSchemaOperation2));
            DataAccessFactory.OperationTypes.Put("MELMETRO.RESTADOOPS.GET", typeof(GetOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.XMLPROVIDEROPS.GET", typeof(XmlGetOperation2));
            DataAccessFactory.OperationTypes.Put("MELMETRO.JSONPROVIDEROPS.GET", typeof(JsonGetOperation3));
            DataAccessFactory.OperationTypes.Put("MELMETRO.CSVPROVIDEROPS.GET", typeof(SelectOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.CSVPROVIDEROPS.ADD", typeof(CsvProvider));
            DataAccessFactory.OperationTypes.Put("MELMETRO.CSVPROVIDEROPS.MERGE", typeof(CsvProvider));
            DataAccessFactory.OperationTypes.Put("MELMETRO.CSVPROVIDEROPS.DELETE", typeof(CsvProvider));
            DataAccessFactory.OperationTypes.Put("MELMETRO.CSVV3OPS.CSVCLOUDREAD", typeof(CsvReadOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.CSVV3OPS.CSVREAD", typeof(CsvReadOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.CSVV3OPS.LISTCOLUMNS", typeof(ListColumnsOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.CSVV3OPS.LISTTABLES", typeof(ListFilesOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.OAUTHOPS.GETACCESSTOKEN", typeof(GetAccessTokenOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.OAUTHOPS.GETUSERAUTHORIZATIONURL", typeof(GetAuthorizationUrlOperation3));
            DataAccessFactory.OperationTypes.Put("MELMETRO.FILEOPS.DELETE", typeof(FileDeleteOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.FILEOPS.READ", typeof(FileReadOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.FILEOPS.WRITE", typeof(FileWriteOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.HTTPOPS.GET", typeof(HttpGetOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.HTTPOPS.POST", typeof(HttpPostOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.HTTPOPS.UPLOAD", typeof(HttpPostOperation2));
            DataAccessFactory.OperationTypes.Put("MELMETRO.UTILADOOPS.PUSHPAGETOKEN", typeof(PushPageTokenOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.UTILADOOPS.SLEEP", typeof(SleepOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.UTILADOOPS.REFRESHOAUTH", typeof(ReleaseConnectionOperation));
            DataAccessFactory.OperationTypes.Put("MELMETRO.UTILADOOPS.CLOUDOAUTH", typeof(ConnectionOperation));
        }
    }

    sealed class XPathHelper
    {
        public static string SelectValue(IXPathSource source, string xpath)
        {
            if (source == null)
            {
                throw new MelmeTro.MIRORELException("XPathHelper", "XPath handler must be set");
            }

            if (StringUtil2.IsNullOrEmpty(xpath))
            {
                return null;
            }

            ItemQueue<XPathNode> nodes = ParsePath(xpath);
            if (nodes == null)
            {
                return null;
            }

            if (NavigateTo(source, nodes))
            {
                // The last parsed step decides the result. An attribute step reads that attribute
                // from the element NavigateTo reached.
                XPathNode last = nodes.Get(nodes.Count() - 1);
                if (last.NodeKind == 1)
                {
                    return source.GetAttribute(last.Name);
                }

                return source.GetHint();
            }

            return null;
        }

        /// <summary>
        /// Uses the same navigation as SelectValue without reading a value. A true result also
        /// leaves the source at the match.
        /// </summary>
        public static bool HasNode(IXPathSource source, string xpath)
        {
            if (source == null)
            {
                throw new MelmeTro.MIRORELException("XPathHelper", "XPath handler must be set");
            }

            if (StringUtil2.IsNullOrEmpty(xpath))
            {
                return false;
            }

            return NavigateTo(source, ParsePath(xpath));
        }

        /// <summary>
        /// Returns the concrete paths of all matching elements; with expandAll each result ends in
        /// '/'. The source's current path from GetSender, defaulting to /, is the context for
        /// relative paths and is restored in the finally block.
        /// </summary>
        public static ItemQueue<string> SelectNodes(IXPathSource source, string xpath, bool expandAll)
        {
            if (source == null)
            {
                throw new MelmeTro.MIRORELException("XPathHelper", "XPath handler must be set");
            }

            ItemQueue<string> result = new ItemQueue<string>();
            if (StringUtil2.IsNullOrEmpty(xpath))
            {
                return result;
            }

            string path = xpath;
            if (path.Length > 1 && path.EndsWith("/*"))
            {
                path = StringHelper.Substring(path, 0, path.Length - 1);
            }

            // The bare root path yields the single document-element path /[1]/ without moving the
            // source.
            if ("/".Equals(xpath))
            {
                result.Add("/[1]/");
                return result;
            }

            string currentPath = StringUtil2.DefaultIfEmpty(source.GetSender(), "/");
            bool absolute = path.StartsWith("/");
            ItemQueue<XPathNode> contextNodes = null;
            ItemQueue<XPathNode> nodes = null;
            // A relative path under a non-root context is appended to the parsed context steps.
            // expandAll works on a copy so contextNodes stays intact for the prefix comparison
            // below; the other mode appends to contextNodes directly.
            if (!absolute && !currentPath.Equals("/"))
            {
                contextNodes = ParsePath(currentPath);
                if (expandAll)
                {
                    nodes = new ItemQueue<XPathNode>();
                    foreach (XPathNode contextNode in contextNodes)
                    {
                        nodes.Add(contextNode);
                    }

                    nodes = ParsePath(path, nodes);
                }
                else
                {
                    nodes = ParsePath(path, contextNodes);
                }
            }
            else
            {
                // At the root, a relative path gets an empty root step so it parses like an
                // absolute one, and from then on it is treated as absolute.
                if (!absolute)
                {
                    absolute = true;
                    nodes = new ItemQueue<XPathNode>();
                    XPathNode root = new XPathNode();
                    root.Name = System.String.Empty;
                    nodes.Add(root);
                }

                nodes = ParsePath(path, nodes);
            }

            // A path that parses to no steps gives an empty result.
            if (nodes == null || nodes.Count() <= 0)
            {
                return result;
            }

            try
            {
                if (expandAll)
                {
                    int index = 0;
                    string basePath = currentPath;
                    if (absolute)
                    {
                        // Absolute expansion starts at the document element, addressed
                        // positionally as /[1]/. nodes[1] is its step, and unless that step is a
                        // plain [1] it must match the element there or there are no results.
                        // Expansion then continues from step 2.
                        source.SetTitle(basePath = "/[1]/");
                        XPathNode first = nodes.GetAt(1);
                        if (first.NodeKind != 0 || !"[1]".Equals(first.Name) || first.Predicates != null && first.Predicates.Count() > 0)
                        {
                            if (!MatchesNode(source, basePath, first))
                            {
                                return result;
                            }
                        }

                        index = 2;
                    }
                    else
                    {
                        // For relative paths, counts the leading steps shared with the context;
                        // fewer than two shared steps gives an empty result. When '..' made the
                        // path shorter than the context, the base is rebuilt from the shared
                        // context names and the source is moved there.
                        while (index < contextNodes.Count() && index < nodes.Count() && contextNodes.GetAt(index).Equals(nodes.GetAt(index)))
                        {
                            index++;
                        }

                        if (index < 2)
                        {
                            return result;
                        }

                        if (index < contextNodes.Count())
                        {
                            HeaderWriter prefix = new HeaderWriter();
                            for (int level = 0; level < index; level++)
                            {
                                prefix.Append(contextNodes.GetAt(level).Name).Append("/");
                            }

                            source.SetTitle(basePath = prefix.GetText());
                        }
                        else if (!basePath.EndsWith("/"))
                        {
                            basePath += "/";
                        }
                    }

                    // A path ending in '/' gets one more step with an empty name, which the loop
                    // below processes like any other step.
                    if (path.EndsWith("/"))
                    {
                        XPathNode empty = new XPathNode();
                        empty.Name = System.String.Empty;
                        nodes.Add(empty);
                    }

                    ItemQueue<string> previous = new ItemQueue<string>();
                    result.Add(basePath);
                    // Expands one step per pass, treating each path from the previous pass as a
                    // parent, and stops early once no path survives. If steps remain when the loop
                    // ends, the result is cleared, so a partial match yields nothing.
                    for (; index < nodes.Count() && result.Count() > 0; index++)
                    {
                        previous.Clear();
                        previous = result;
                        result = new ItemQueue<string>();
                        XPathNode node = nodes.GetAt(index);
                        // A step is positional when it has no predicates and its name ends in a
                        // bracketed number, such as item[3]. Such a step is tested directly with
                        // Contains instead of scanning the children.
                        bool positional = node.NodeKind == 0 && node.Name != null && (node.Predicates == null || node.Predicates.Count() <= 0) && node.Name.Contains("[") && node.Name.EndsWith("]") && StringUtil2.IsDigits(StringHelper.Substring(node.Name, node.Name.IndexOf('[') + 1, node.Name.Length - 1));
                        for (int item = 0; item < previous.Count(); item++)
                        {
                            string parent = previous.GetAt(item);
                            source.SetTitle(parent);
                            if (positional)
                            {
                                if (source.Contains(node.Name))
                                {
                                    result.Add(parent + node.Name + "/");
                                }
                            }
                            else
                            {
                                // Other steps scan the parent's children as [1], [2], ... until
                                // Contains fails. Each child is entered, tested with MatchesNode
                                // and left with '..'. For example, parent /[1]/ with a match at
                                // its second child adds /[1]/[2]/.
                                int position = 1;
                                path = "[1]";
                                while (source.Contains(path))
                                {
                                    source.SetTitle(path);
                                    basePath = parent + path + "/";
                                    if (MatchesNode(source, basePath, node))
                                    {
                                        result.Add(basePath);
                                    }

                                    source.SetTitle("..");
                                    path = "[" + (position = position + 1) + "]";
                                }
                            }
                        }
                    }

                    previous.Clear();
                    if (index < nodes.Count())
                    {
                        result.Clear();
                    }
                }
                else if (NavigateTo(source, nodes))
                {
                    // Without expandAll, the path is navigated once, and the found path's trailing
                    // slash is made to agree with the query's last character.
                    string found = source.GetSender();
                    char pathEnd = path[path.Length - 1];
                    char foundEnd = found[found.Length - 1];
                    if (pathEnd != foundEnd)
                    {
                        if (foundEnd == '/')
                        {
                            found = StringHelper.Substring(found, 0, found.Length - 1);
                        }
                        else if (pathEnd == '/')
                        {
                            found += "/";
                        }
                    }

                    // A path ending in a bracket names one element and gives one result. Otherwise
                    // siblings are listed by position. For found text F not ending in '/', the
                    // results are F[1], added unchecked, then F[2], F[3], ... while Contains finds
                    // them. A path ending in '/' checks from [1].
                    if (path.EndsWith("]"))
                    {
                        result.Add(found);
                    }
                    else
                    {
                        int position = 1;
                        if (pathEnd != '/')
                        {
                            result.Add(found + "[1]");
                            position = 2;
                        }

                        while (true)
                        {
                            string candidate = found + "[" + position++ + "]";
                            if (!source.Contains(candidate))
                            {
                                break;
                            }

                            result.Add(candidate);
                        }
                    }
                }
            }
            finally
            {
                // Puts the source back on the caller's path on every exit, including early returns
                // and exceptions.
                source.SetTitle(currentPath);
            }

            return result;
        }

        /// <summary>
        /// Joins the step names into one path ending in '/'; steps "", a and b[2] give /a/b[2]/. A
        /// predicate step is replaced by the positional step FindMatchingStep returns. A trailing
        /// attribute step is skipped, and an attribute anywhere else throws.
        /// </summary>
        private static bool NavigateTo(IXPathSource source, ItemQueue<XPathNode> nodes)
        {
            if (source == null)
            {
                throw new MelmeTro.MIRORELException("XPathHelper", "XPath handler must be set");
            }

            if (nodes == null || nodes.Count() == 0)
            {
                return false;
            }

            HeaderWriter path = new HeaderWriter();
            for (int index = 0; index < nodes.Count(); index++)
            {
                XPathNode node = nodes.Get(index);
                if (node.NodeKind == 1)
                {
                    if (index == nodes.Count() - 1)
                    {
                        break;
                    }

                    throw new MelmeTro.MIRORELException("XPathHelper", "@Attribute should at end of xpath");
                }

                string step = node.Name;
                if (node.Predicates != null && node.Predicates.Count() > 0)
                {
                    step = FindMatchingStep(source, path.GetText(), node);
                    if (StringUtil2.IsNullOrEmpty(step))
                    {
                        return false;
                    }
                }

                path.Append(step).Append("/");
            }

            // The source moves only when the whole joined path exists, so a failed navigation
            // leaves it where it was.
            if (!source.Contains(path.GetText()))
            {
                return false;
            }

            source.SetTitle(path.GetText());
            return true;
        }

        /// <summary>
        /// Resolves a predicate step to the first child of parentPath whose name equals node.Name
        /// and whose predicates hold, returned as [n]. Returns null when that name is absent under
        /// the parent or no child matches. The source is put back on parentPath afterwards.
        /// </summary>
        private static string FindMatchingStep(IXPathSource source, string parentPath, XPathNode node)
        {
            if (source == null)
            {
                throw new MelmeTro.MIRORELException("XPathHelper", "XPath handler must be set");
            }

            if (node == null || node.NodeKind != 0)
            {
                throw new MelmeTro.MIRORELException("XPathHelper", "Node must be element type");
            }

            if (node.Predicates == null || node.Predicates.Count() <= 0)
            {
                return node.Name;
            }

            // Quick exit when no child of that name exists at all.
            if (!source.Contains(parentPath + node.Name))
            {
                return null;
            }

            try
            {
                int position = 1;
                while (true)
                {
                    string step = "[" + position + "]";
                    string candidate = parentPath + step;
                    if (!source.Contains(candidate))
                    {
                        break;
                    }

                    source.SetTitle(candidate);
                    if (node.Name.Equals(source.GetTitle()) && MatchesPredicates(source, candidate, node.Predicates))
                    {
                        return step;
                    }

                    position++;
                }
            }
            finally
            {
                source.SetTitle(parentPath);
            }

            return null;
        }

        /// <summary>
        /// True for an element step with a null name, or one whose name equals the current GetTitle
        /// and whose predicates all hold at path. An attribute step throws; anything else is false.
        /// </summary>
        private static bool MatchesNode(IXPathSource source, string path, XPathNode node)
        {
            if (node.NodeKind == 0 && node.Name == null)
            {
                return true;
            }

            if (node.NodeKind == 0 && node.Name.Equals(source.GetTitle()))
            {
                if (node.Predicates == null || node.Predicates.Count() <= 0)
                {
                    return true;
                }

                return MatchesPredicates(source, path, node.Predicates);
            }

            if (node.NodeKind == 1)
            {
                throw new MelmeTro.MIRORELException("XPathHelper", "@Attribute doesn't support for SelectNodes.");
            }

            return false;
        }

        /// <summary>
        /// Every predicate must hold at path. Evaluating one can move the source, so it returns to
        /// path before each later predicate and at the end. A predicate whose two sides are the
        /// same text is skipped.
        /// </summary>
        private static bool MatchesPredicates(IXPathSource source, string path, ItemQueue<string> predicates)
        {
            int index = 0;
            for (; index < predicates.Count(); index++)
            {
                string[] parts = SplitPredicate(predicates.Get(index));
                string left = parts[0];
                string right = parts[1];
                if (!left.Equals(right))
                {
                    if (index > 0)
                    {
                        source.SetTitle(path);
                    }

                    if (!EvaluatePredicate(source, path, left, right))
                    {
                        break;
                    }
                }
            }

            source.SetTitle(path);
            if (index >= predicates.Count())
            {
                return true;
            }

            return false;
        }

        private static string[] SplitPredicate(string predicate)
        {
            bool quoted = predicate.StartsWith("\"") || predicate.StartsWith("'");
            char quote = predicate[0];
            int index;
            for (index = quoted ? 1 : 0; index < predicate.Length; index++)
            {
                char current = predicate[index];
                if (quoted && current == quote)
                {
                    quoted = false;
                }
                else if (!quoted && current == '=')
                {
                    break;
                }
            }

            string left = StringHelper.Substring(predicate, 0, index);
            string right = null;
            if (index < predicate.Length)
            {
                right = StringHelper.Substring(predicate, index + 1);
            }

            return new string[]{left, right};
        }

        private static bool EvaluatePredicate(IXPathSource source, string path, string left, string right)
        {
            string leftValue = null;
            if (left.StartsWith("'") || left.StartsWith("\""))
            {
                leftValue = StringHelper.Substring(left, 1, left.Length - 1);
            }
            else if (left.StartsWith("@"))
            {
                leftValue = source.GetAttribute(StringHelper.Substring(left, 1));
            }
            else if (left.Equals("."))
            {
                leftValue = source.GetHint();
            }
            else
            {
                leftValue = SelectValue(source, path.EndsWith("/") ? path + left : path + "/" + left);
            }

            if (right == null)
            {
                if (!StringUtil2.IsNullOrEmpty(leftValue))
                {
                    return true;
                }
            }
            else
            {
                // Resolving the left side through SelectValue may have moved the source, so it
                // returns to path before the right side is read.
                source.SetTitle(path);
                string rightValue = null;
                if (right.StartsWith("'") || right.StartsWith("\""))
                {
                    rightValue = StringHelper.Substring(right, 1, right.Length - 1);
                }
                else if (right.StartsWith("@"))
                {
                    rightValue = source.GetAttribute(StringHelper.Substring(right, 1));
                }
                else if (right.Equals("."))
                {
                    rightValue = source.GetHint();
                }
                else
                {
                    rightValue = SelectValue(source, path.EndsWith("/") ? path + right : path + "/" + right);
                }

                if (!StringUtil2.IsNullOrEmpty(leftValue) && leftValue.Equals(rightValue))
                {
                    return true;
                }
            }

            return false;
        }

        private static ItemQueue<XPathNode> ParsePath(string xpath)
        {
            return ParsePath(xpath, null);
        }

        private static ItemQueue<XPathNode> ParsePath(string xpath, ItemQueue<XPathNode> target)
        {
            if (StringUtil2.IsNullOrEmpty(xpath))
            {
                return null;
            }

            ItemQueue<XPathNode> nodes = target == null ? new ItemQueue<XPathNode>() : target;
            HeaderWriter name = new HeaderWriter();
            XPathNode node = new XPathNode();
            for (int index = 0; index < xpath.Length; index++)
            {
                char ch = xpath[index];
                switch (ch)
                {
                    case '/':
                        node.Name = name.GetText();
                        AddNode(nodes, node);
                        node = new XPathNode();
                        name.SetLength(0);
                        continue;
                    // Bracket text is read up to the first ']' outside single or double quotes, so
                    // a quoted value may contain ']'.
                    case '[':
                        HeaderWriter predicate = new HeaderWriter();
                        bool quoted = false;
                        char quote = '"';
                        index++;
                        for (; index < xpath.Length; index++)
                        {
                            char current = xpath[index];
                            if (quoted)
                            {
                                if (current == quote)
                                {
                                    quoted = false;
                                }
                            }
                            else
                            {
                                if (current == ']')
                                {
                                    break;
                                }

                                if (current == '\'' || current == '"')
                                {
                                    quoted = true;
                                    quote = current;
                                }
                            }

                            predicate.Append(current);
                        }

                        // Numeric bracket text is folded into the name, making b[2] a positional
                        // step; any other text is kept as a predicate for evaluation.
                        if (StringUtil2.IsNumeric(predicate.GetText()))
                        {
                            name.Append('[').Append(predicate.GetText()).Append(']');
                        }
                        else
                        {
                            if (node.Predicates == null)
                            {
                                node.Predicates = new ItemQueue<string>();
                            }

                            node.Predicates.Add(predicate.GetText());
                        }

                        continue;
                    // '@' only sets the attribute kind; the characters after it form the name.
                    case '@':
                        node.NodeKind = 1;
                        continue;
                }

                name.Append(ch);
            }

            // The last step has no closing '/', so it is added here. A path ending in '/' adds
            // nothing more.
            if (name.GetLength() > 0)
            {
                node.Name = name.GetText();
                AddNode(nodes, node);
            }

            return nodes;
        }

        /// <summary>
        /// Applies '.' and '..' while adding: '.' adds nothing, and '..' removes the previous step.
        /// '..' throws on an empty list or when only the root step remains. No step may follow an
        /// attribute step.
        /// </summary>
        private static void AddNode(ItemQueue<XPathNode> nodes, XPathNode node)
        {
            XPathNode last = nodes.Count() > 0 ? nodes.GetAt(nodes.Count() - 1) : null;
            if (last != null && last.NodeKind == 1)
            {
                throw new MelmeTro.MIRORELException("XPathHelper", "@Attribute should at end of xpath.");
            }

            if (node.NodeKind == 1)
            {
                nodes.Add(node);
                return;
            }

            if (!".".Equals(node.Name))
            {
                if ("..".Equals(node.Name))
                {
                    if (nodes.Count() < 1 || nodes.Count() == 1 && last.NodeKind == 0 && System.String.Empty.Equals(last.Name))
                    {
                        throw new MelmeTro.MIRORELException("XPathHelper", "Invalid XPath.");
                    }

                    nodes.RemoveAt(nodes.Count() - 1);
                    return;
                }

                nodes.Add(node);
            }
        }
    }

    /// <summary>
    /// One parsed path step. NodeKind 0 is an element and 1 an attribute, set by '@'. Name may
    /// carry a numeric position such as b[2]. Predicates holds the non-numeric bracket texts in
    /// order, or null when there are none.
    /// </summary>
    sealed class XPathNode
    {
        public int NodeKind;
        public string Name;
        public ItemQueue<string> Predicates;

        /// <summary>
        /// Two steps are equal when kind, name and predicate texts match in order; a null name or
        /// predicate list never equals a non-null one. Against any other object, an element step is
        /// equal when its name equals that object, such as the same string.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is XPathNode)
            {
                XPathNode other = (XPathNode)obj;
                if (other.NodeKind != this.NodeKind)
                {
                    return false;
                }

                if ((other.Name == null) != (this.Name == null) || other.Name != null && !other.Name.Equals(this.Name))
                {
                    return false;
                }

                if ((other.Predicates == null) != (this.Predicates == null) || other.Predicates != null && other.Predicates.Count() != this.Predicates.Count())
                {
                    return false;
                }

                if (other.Predicates != null && other.Predicates.Count() > 0)
                {
                    for (int index = 0; index < other.Predicates.Count(); index++)
                    {
                        if (!other.Predicates.GetAt(index).Equals(this.Predicates.GetAt(index)))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            return this.NodeKind == 0 && this.Name != null && this.Name.Equals(obj);
        }
    }
}
