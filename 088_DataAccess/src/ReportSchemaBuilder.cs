/*
 * Generates an API script schema for a Google Analytics report table from the requested dimensions
 * and metrics. Execute stores the request context, initializes the base with it and then runs
 * BuildSchema. BuildSchema checks permissions, picks one of two templates and builds a column
 * index from the dimension and metric lists. It refines column data types from the v3 or GA4
 * metadata endpoints, renders one attr line per column and sends the result to a file, a stream or
 * a filedata output. The metadata loaders read and update the same columns index, using
 * MapDataType for types.
 */
namespace DataAccess {
    using System;
    using System.IO;
    using System.Net;
    using System.Xml.XPath;
    using EvdeFen.Drivers.Core;
    using EvdeFen.Sql;
    
    
    internal class ReportSchemaBuilder : ProfileResolverBase, CacheHandlerBase, IRowEmitter {
        
        /// <summary>
        /// Replaced on each metadata load; this object is set as its sink.
        /// </summary>
        private JsonPathReader jsonReader;
        
        /// <summary>
        /// Entries from the comma-separated dimensions input; each may take the form name=alias, as
        /// does each entry in the metrics list below.
        /// </summary>
        private string[] dimensionNames;
        
        private string[] metricNames;
        
        public string GetDisplayName() {
            return "";
        }
        
        public void Execute(CacheContext context) {
            // RequestContext must be set before Initialize and BuildSchema run, since both work
            // from it.
            this.RequestContext = context;
            this.Initialize(this.RequestContext);
            this.BuildSchema();
        }
        
        public void BuildSchema() {
            ProviderConnection connection = ((ProviderConnection)(this.RequestContext.dH("connection")));
            // The schema permission is checked before any setting is read; the disk permission is
            // checked only when writing to a file.
            connection.CheckPermissions(OperationNames.CreateSchemaKeyword, "CreateCustomSchema");
            StreamWrapper outputStream = ((StreamWrapper)(this.RequestContext.dH("stream:FileStream")));
            string schema = this.ConnectionSettings.dL("schema");
            bool writeToFile = StringUtil.Id(this.RequestContext.dN("WriteToFile"), true);
            string location = connection.GetConnectionProperty("Location");
            string tableName = this.RequestContext.dN("tablename");
            string profile = this.RequestContext.dN("profile");
            string propertyId = StringUtil.II(this.RequestContext.dN("propertyId"), "");
            // A missing description becomes empty, so it formats as an empty desc attribute.
            string description = this.RequestContext.dN("description") == null ? "" : this.RequestContext.dN("description");
            // The same schema test decides the token substitutions below. The GA4 template always
            // has its defaultOperationValue token replaced and the other template its
            // defaultProfileValue token; each token appears only in its own template.
            string template = StringUtil.Iq(schema, AnalyticsRequestHandler.GoogleAnalytics4Schema) ? this.PropertySchemaTemplate : this.ReportingSchemaTemplate;
            // A file target requires Location. The disk permission check and the joining with the
            // schema value happen only here, so stream and filedata targets skip both.
            if (writeToFile) {
                if (StringUtil.IsNullOrEmpty(location)) {
                    throw LocalizedErrorMessages.CreateException("Connection", "The connection property \'{0}\' must be specified.", new object[] {
                                "Location"});
                }
                connection.CheckPermissions(OperationNames.DiskIoKeyword, "CreateCustomSchema");
                location = StringUtil.o(location, schema);
            }
            if (StringUtil.IsNullOrEmpty(tableName)) {
                throw LocalizedErrorMessages.CreateException("CreateSchemaException", "The table name is null or empty.", new object[0]);
            }
            if (StringUtil.Iq(this.ConnectionSettings.dL("schema"), AnalyticsRequestHandler.GoogleAnalytics4Schema)) {
                if (StringUtil.Iq(this.ConnectionSettings.dL("reportytype"), "realtime")) {
                    // Realtime reports get the realtime list operation in the GA4 template's
                    // operation attribute; every other report type gets the standard reporting
                    // list.
                    template = StringUtil.CH(template, "defaultOperationValue", "googleanalyticsRealTimeReportingList");
                } 
                else {
                    template = StringUtil.CH(template, "defaultOperationValue", "googleanalyticsReportingList");
                }
            } 
            else if (StringUtil.IsNullOrEmpty(profile)) {
                template = StringUtil.CH(template, "defaultProfileValue", "");
            } 
            else {
                // A profile of 123 builds default="123" for the Profile input tag in place of the
                // token. An empty profile leaves the tag with no default.
                template = StringUtil.CH(template, "defaultProfileValue", ("default=\"" 
                                + (profile + "\"")));
            }
            int dimensionCount = 0;
            int metricCount = 0;
            // Built even when not writing to a file, so SchemaFile is still reported, based on the
            // raw Location value.
            string schemaFile = StringUtil.o(location, (tableName + ".rsd"));
            this.dimensionNames = StringUtil.Cr(this.RequestContext.dN("dimensions"), true, ",");
            this.metricNames = StringUtil.Cr(this.RequestContext.dN("metrics"), true, ",");
            if ((this.dimensionNames != null)) {
                string[] dimensions = this.dimensionNames;
                for (int dimensionIndex = 0; (dimensionIndex < dimensions.Length); dimensionIndex = (dimensionIndex + 1)) {
                    string dimension = dimensions[dimensionIndex];
                    // Keys are lowercased. GetNamePart gives part 0 as Name and part 1 as Alias.
                    // The null data type becomes String in the four-argument constructor until
                    // metadata refines it.
                    this.columns.Y(dimension.ToLower(), new ReportSchemaBuilder.ColumnInfo2(this.GetNamePart(dimension, 0), AnalyticsRequestBuilder.ColumnKind.Dimension, null, this.GetNamePart(dimension, 1)));
                }
            }
            if ((this.metricNames != null)) {
                string[] metrics = this.metricNames;
                for (int metricIndex = 0; (metricIndex < metrics.Length); metricIndex = (metricIndex + 1)) {
                    string metric = metrics[metricIndex];
                    // Metrics take the same path but are marked Measure, which sends them to the
                    // metric XML below.
                    this.columns.Y(metric.ToLower(), new ReportSchemaBuilder.ColumnInfo2(this.GetNamePart(metric, 0), AnalyticsRequestBuilder.ColumnKind.Measure, null, this.GetNamePart(metric, 1)));
                }
            }
            // Only non-GA4 schemas with apiversion v3 load v3 metadata. A non-GA4 schema with any
            // other version keeps the String types set above.
            if ((!StringUtil.Iq(this.ConnectionSettings.dL("schema"), AnalyticsRequestHandler.GoogleAnalytics4Schema) 
                        && StringUtil.Iq(this.ConnectionSettings.dL("apiversion"), "v3"))) {
                this.LoadV3Metadata("https://www.googleapis.com/analytics/v3/metadata/ga/columns");
            } 
            else if (StringUtil.Iq(this.ConnectionSettings.dL("schema"), AnalyticsRequestHandler.GoogleAnalytics4Schema)) {
                // Without a propertyId, GA4 metadata is requested for property 0. The flag from
                // the zero test on columns makes the loader add every column it finds, rather than
                // only updating types.
                this.LoadGA4Metadata("https://analyticsdata.googleapis.com/v1beta/", (StringUtil.IsNullOrEmpty(propertyId) ? "0" : propertyId), (this.columns.b() == 0));
            }
            TextBuffer dimensionXml = new TextBuffer();
            TextBuffer metricXml = new TextBuffer();
            if ((this.columns.b() > 0)) {
                foreach (string key in StringUtil.Hx(this.columns)) {
                    if ((((ReportSchemaBuilder.ColumnInfo2)(this.columns.T(key))).Kind == AnalyticsRequestBuilder.ColumnKind.Dimension)) {
                        // The third argument closes the dimension attribute and opens another,
                        // giving other:dimension="true" other:dimensionfilter="true". With 9
                        // dimensions, the first 7 get defaultdimension and the last 2 do not.
                        dimensionXml.Append(string.Format(this.ColumnTemplate, new object[] {
                                            ((ReportSchemaBuilder.ColumnInfo2)(this.columns.T(key))).Name, 
                                            ((ReportSchemaBuilder.ColumnInfo2)(this.columns.T(key))).DataType, 
                                            "true\" other:dimensionfilter=\"true", 
                                            ((dimensionCount >= 7) ? "" : "other:defaultdimension=\"true\""), 
                                            "DimensionAttribute", 
                                            ((ReportSchemaBuilder.ColumnInfo2)(this.columns.T(key))).Alias}));
                        dimensionCount = (dimensionCount + 1);
                    } 
                    else {
                        // Metrics set other:dimension to false, and only the first 10 get
                        // defaultmetric. In both branches Alias fills internalname while Name
                        // fills the attr name.
                        metricXml.Append(string.Format(this.ColumnTemplate, new object[] {
                                            ((ReportSchemaBuilder.ColumnInfo2)(this.columns.T(key))).Name, 
                                            ((ReportSchemaBuilder.ColumnInfo2)(this.columns.T(key))).DataType, 
                                            "false", 
                                            ((metricCount >= 10) ? "" : "other:defaultmetric=\"true\""), 
                                            "Measure", 
                                            ((ReportSchemaBuilder.ColumnInfo2)(this.columns.T(key))).Alias}));
                        metricCount = (metricCount + 1);
                    }
                }
            }
            try {
                this.RequestContext.Pr().dG("*");
                if ((writeToFile == true)) {
                    // {0} and {1} get the escaped table name and description, {2} and {3} the
                    // column XML and {4} the property id. The reporting template has no {4}, so
                    // string.Format ignores that extra argument there.
                    FileWriter.f(this.RequestContext, string.Format(template, new object[] {
                                        this.EscapeValue(tableName, true), 
                                        this.EscapeValue(description, true), 
                                        dimensionXml.ToString(), 
                                        metricXml.ToString(), 
                                        propertyId}), schemaFile, 2, false);
                } 
                else {
                    if ((outputStream != null)) {
                        try {
                            try {
                                outputStream.Write(StringUtil.sM(string.Format(template, new object[] {
                                                    this.EscapeValue(tableName, true), 
                                                    this.EscapeValue(description, true), 
                                                    dimensionXml.ToString(), 
                                                    metricXml.ToString(), 
                                                    propertyId})));
                            }
                            catch (System.IO.IOException ioException) {
                                // I/O failures while writing the stream are rethrown as
                                // TimeParseException wrapping the original exception.
                                throw new TimeParseException(((System.Exception)(ioException)));
                            }
                        }
                        finally {
                            // The stream is closed even when writing fails, and IOException from
                            // closing is swallowed so it does not replace the write outcome.
                            try {
                                outputStream.CloseStream();
                            }
                            catch (System.IO.IOException ) {
                            }
                        }
                    } 
                    else {
                        // With neither a file nor a stream target, the rendered schema is returned
                        // in the filedata output.
                        this.RequestContext.WA("filedata", StringUtil.Mw(string.Format(template, new object[] {
                                                this.EscapeValue(tableName, true), 
                                                this.EscapeValue(description, true), 
                                                dimensionXml.ToString(), 
                                                metricXml.ToString(), 
                                                propertyId})));
                    }
                }
                this.RequestContext.WA("SchemaFile", schemaFile);
                this.RequestContext.WA("Success", "True");
                this.RequestContext.Pu();
            }
            catch (ProviderException error) {
                // Only ProviderException is caught here. It sets Success to False and is rethrown
                // as a schema creation error carrying the original message.
                this.RequestContext.WA("Success", "False");
                this.RequestContext.Pu();
                throw LocalizedErrorMessages.CreateException("CreateSchemaException", "An error occurred when writing to the file: {0}", new object[] {
                                error.Message});
            }
        }
        
        /// <summary>
        /// Requests GA4 metadata for one property and reads its metrics and dimensions arrays. With
        /// addAllColumns true, each record becomes a column: records with no type are dimensions
        /// typed String, and the rest are measures typed through MapDataType. With it false, only
        /// columns already in the index get their data type updated. Throws before any request is
        /// made when no OAuth access token is set.
        /// </summary>
        private void LoadGA4Metadata(string baseUrl, string propertyId, bool addAllColumns) {
            string accessToken = this.ConnectionSettings.dL("oauthaccesstoken");
            if (StringUtil.IsNullOrEmpty(accessToken)) {
                throw LocalizedErrorMessages.CreateException("AnalyticsCoreException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", new object[0]);
            }
            string authorization = ("Bearer " + accessToken);
            HttpRequestConfig config = new HttpRequestConfig(this.ConnectionSettings, this.Connection.GetLogger());
            config.SetContentType("application/json; charset=utf-8");
            // With the base URL passed by BuildSchema and property 0, this targets
            // .../v1beta/properties/0/metadata.
            config.SetUrl((baseUrl + ("properties/" + (propertyId + "/metadata"))));
            config.AddHeader("Authorization", authorization);
            HttpRequest request = new HttpRequest(config);
            ResponseSink responseSink = new ResponseSink();
            ItemList2<string> paths = new ItemList2<string>();
            paths.Add("/json/metrics/");
            paths.Add("/json/dimensions/");
            this.jsonReader = new JsonPathReader(this.RequestContext);
            this.jsonReader.SetSink(this);
            this.jsonReader.InitializeReader(new ColumnIndex(), paths, true);
            this.jsonReader.ReadJsonText(responseSink.Y(request), "/json/metrics/");
            using (ItemEnumerator<ConnectionProperties2> items = this.jsonReader.GetRecords().i()) {
                for (; items.MoveNext(); ) {
                    ConnectionProperties2 item = items.Current;
                    string apiName = item.dL("apiName");
                    if ((addAllColumns == true)) {
                        AnalyticsRequestBuilder.ColumnKind kind;
                        string dataType = "String";
                        if (StringUtil.IsNullOrEmpty(item.dL("type"))) {
                            kind = AnalyticsRequestBuilder.ColumnKind.Dimension;
                        } 
                        else {
                            kind = AnalyticsRequestBuilder.ColumnKind.Measure;
                            dataType = MapDataType(item.dL("type"));
                        }
                        // Keyed by lowercased apiName, matching the keys BuildSchema uses, so
                        // requested columns are found regardless of case.
                        this.columns.Y(apiName.ToLower(), new ReportSchemaBuilder.ColumnInfo2(apiName, kind, dataType));
                    } 
                    else if ((!StringUtil.IsNullOrEmpty(apiName) 
                                && this.columns.ContainsKey(apiName.ToLower()))) {
                        ((ReportSchemaBuilder.ColumnInfo2)(this.columns.T(apiName.ToLower()))).DataType = MapDataType(item.dL("type"));
                    }
                }
            }
        }
        
        /// <summary>
        /// Reads v3 column metadata and only updates the data types of columns already in the
        /// index; it never adds columns.
        /// </summary>
        private void LoadV3Metadata(string url) {
            string accessToken = this.ConnectionSettings.dL("oauthaccesstoken");
            if (StringUtil.IsNullOrEmpty(accessToken)) {
                throw LocalizedErrorMessages.CreateException("AnalyticsCoreException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", new object[0]);
            }
            string authorization = ("Bearer " + accessToken);
            HttpRequestConfig config = new HttpRequestConfig(this.ConnectionSettings, this.Connection.GetLogger());
            config.SetContentType("application/json; charset=utf-8");
            config.SetUrl(url);
            config.AddHeader("Authorization", authorization);
            HttpRequest request = new HttpRequest(config);
            ResponseSink responseSink = new ResponseSink();
            this.jsonReader = new JsonPathReader(this.RequestContext);
            this.jsonReader.SetSink(this);
            this.jsonReader.ReadJsonText(responseSink.Y(request), "json/items");
            using (ItemEnumerator<ConnectionProperties2> items = this.jsonReader.GetRecords().i()) {
                for (; items.MoveNext(); ) {
                    ConnectionProperties2 item = items.Current;
                    if ((!StringUtil.IsNullOrEmpty(item.dL("id")) 
                                && StringUtil.CS(item.dL("id"), "ga:", true))) {
                        // Substring(3) drops the three characters of the ga: prefix, so
                        // ga:sessions is looked up as sessions.
                        string columnName = item.dL("id").Substring(3);
                        // Deprecated entries are skipped, so the column keeps its existing type.
                        if ((this.columns.ContainsKey(columnName.ToLower()) 
                                    && !StringUtil.Iq(item.dL("attributes_status"), "deprecated"))) {
                            ((ReportSchemaBuilder.ColumnInfo2)(this.columns.T(columnName.ToLower()))).DataType = MapDataType(item.dL("attributes_dataType"));
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Null or empty input comes back unchanged. Backslashes are doubled before brackets are
        /// escaped, so the backslashes added for brackets are not doubled again: a\b[1] becomes
        /// a\\b\[1\].
        /// </summary>
        private string EscapeValue(string value, bool escapeBrackets) {
            if (StringUtil.IsNullOrEmpty(value)) {
                return value;
            }
            value = StringUtil.aL(StringUtil.aL(value));
            if ((escapeBrackets == true)) {
                value = value.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
            }
            return value;
        }
        
        private string GetNamePart(string value, int index) {
            if (StringUtil.CQ(value, "=", true)) {
                return StringUtil.Yd(value, "=")[index];
            }
            return value;
        }
        
        /// <summary>
        /// Currency, percent and float types become decimal, TYPE_INTEGER becomes integer, and
        /// time, seconds and milliseconds become string; empty input becomes String. Any other name
        /// passes through unchanged to the final call; for example, INTEGER stays INTEGER.
        /// </summary>
        public static string MapDataType(string apiType) {
            string dataType = apiType;
            if (StringUtil.IsNullOrEmpty(apiType)) {
                dataType = "String";
            }
            else if (StringUtil.Iq(apiType, "CURRENCY")) {
                dataType = "decimal";
            }
            else if (StringUtil.Iq(apiType, "PERCENT")) {
                dataType = "decimal";
            }
            else if (StringUtil.Iq(apiType, "TIME")) {
                dataType = "string";
            }
            else if (StringUtil.Iq(apiType, "TYPE_CURRENCY")) {
                dataType = "decimal";
            }
            else if (StringUtil.Iq(apiType, "TYPE_FLOAT")) {
                dataType = "decimal";
            }
            else if (StringUtil.Iq(apiType, "TYPE_INTEGER")) {
                dataType = "integer";
            }
            else if (StringUtil.Iq(apiType, "TYPE_SECONDS")) {
                dataType = "string";
            }
            else if (StringUtil.Iq(apiType, "TYPE_MILLISECONDS")) {
                dataType = "string";
            }
            return StringUtil.av(dataType);
        }
        
        public void EmitRow(CacheContext context) {
            ConnectionProperties2 outputRow = context.Pr();
            ConnectionProperties2 inputRow = context.Pe();
            StringUtil.QM(outputRow, inputRow, false);
        }
        
        public void EmitRows(ItemList2<ConnectionProperties2> rows) {
        }
        
        /// <summary>
        /// Used for non-GA4 schemas. {0} to {3} take the title, description and column XML, and the
        /// defaultProfileValue token in the Profile input is replaced by BuildSchema.
        /// </summary>
        protected internal string ReportingSchemaTemplate = @"<api:script xmlns:api=""http://apiscript.com/ns?v1"">
  <api:info title=""{0}""    desc=""{1}"" other:version=""20"">

    <!-- Column definitions -->
{2}{3}
    <attr  name=""StartDate""   xs:type=""string""     readonly=""true""    required=""false""  desc=""Start date for fetching Analytics data. Either a date string or a relative date (for example, today, yesterday, or #daysAgo)."" other:internalcolumn=""true"" other:internalname=""StartDate"" />
    <attr  name=""EndDate""     xs:type=""string""     readonly=""true""    required=""false""  desc=""End date for fetching Analytics data. Either a date string or a relative date (for example, today, yesterday, or #daysAgo)."" other:internalcolumn=""true"" other:internalname=""EndDate"" />
    <attr  name=""Dimensions""  xs:type=""string""     readonly=""true""    required=""false""  desc=""A comma-separated list of dimensions to retrieve in addition to the columns defined in the schema. Set to empty string to retrieve no dimensions."" other:internalcolumn=""true"" other:internalname=""Dimensions"" />
    <attr  name=""Metrics""     xs:type=""string""     readonly=""true""    required=""false""  desc=""A comma-separated list of metrics to retrieve in addition to the columns defined in the schema."" other:internalcolumn=""true"" other:internalname=""Metrics"" />
    <attr  name=""CohortTypes"" xs:type=""string""     readonly=""true""    required=""false""  desc=""Available only when using the V4 API. A comma-separated list of cohort types. The default value is FIRST_VISIT_DATE"" other:internalcolumn=""true"" other:internalname=""CohortTypes"" />
    <attr  name=""SamplesReadCounts"" xs:type=""string""     readonly=""true""    required=""false""  desc=""Comma separated list of samples read counts when the response data is sampled."" other:internalcolumn=""true"" other:internalname=""SamplesReadCounts"" />
    <attr  name=""SamplingSpaceSizes"" xs:type=""string""     readonly=""true""    required=""false""  desc=""Comma separated list of samples space sizes counts when the response data is sampled."" other:internalcolumn=""true"" other:internalname=""SamplingSpaceSizes"" />

    <!-- Psuedo-Column definitions -->
    <input name=""Segments""                               desc=""Segments the data returned for your request.  Either a SegmentID or a custom segment."" />
    <input name=""Profile""    defaultProfileValue         desc=""The Profile ID or website URL to retrieve data from."" />
  </api:info>

  <!-- Important table information -->
  <api:set attr=""service"" value=""Reporting"" />

  <api:script method=""GET"">
    <api:set attr=""operation"" value=""googleanalyticsReportingList"" />
    <api:call op=""googleanalyticsadoGetAnalyticsData"" output=""out"" >
      <api:push item=""out""/>
    </api:call>
  </api:script>

</api:script>";
        
        /// <summary>
        /// Used for GA4 schemas. It adds a Property setting filled from {4} and a
        /// defaultOperationValue token that BuildSchema replaces with a reporting list operation.
        /// </summary>
        protected internal string PropertySchemaTemplate = @"<api:script xmlns:api=""http://apiscript.com/ns?v1"">
  <api:info title=""{0}""    desc=""{1}"" other:version=""20"">

    <!-- Column definitions -->
{2}{3}
    <attr  name=""StartDate""   xs:type=""string""     readonly=""true""    required=""false""  desc=""Start date for fetching Analytics data. Either a date string or a relative date (for example, today, yesterday, or #daysAgo)."" other:internalcolumn=""true"" other:internalname=""StartDate"" />
    <attr  name=""EndDate""     xs:type=""string""     readonly=""true""    required=""false""  desc=""End date for fetching Analytics data. Either a date string or a relative date (for example, today, yesterday, or #daysAgo)."" other:internalcolumn=""true"" other:internalname=""EndDate"" />
    <attr  name=""Dimensions""  xs:type=""string""     readonly=""true""    required=""false""  desc=""A comma-separated list of dimensions to retrieve in addition to the columns defined in the schema. Set to empty string to retrieve no dimensions."" other:internalcolumn=""true"" other:internalname=""Dimensions"" />
    <attr  name=""Metrics""     xs:type=""string""     readonly=""true""    required=""false""  desc=""A comma-separated list of metrics to retrieve in addition to the columns defined in the schema."" other:internalcolumn=""true"" other:internalname=""Metrics"" />
    <attr  name=""CohortTypes"" xs:type=""string""     readonly=""true""    required=""false""  desc=""Available only when using the V4 API. A comma-separated list of cohort types. The default value is FIRST_VISIT_DATE"" other:internalcolumn=""true"" other:internalname=""CohortTypes"" />

    <!-- Psuedo-Column definitions -->
  </api:info>

  <!-- Important table information -->
  <api:set attr=""service"" value=""Reporting"" />
  <api:set attr=""Property"" value=""{4}"" />

  <api:script method=""GET"">
    <api:set attr=""operation"" value=""defaultOperationValue"" />
    <api:call op=""googleanalyticsadoGetAnalyticsData"" output=""out"" >
      <api:push item=""out""/>
    </api:call>
  </api:script>

</api:script>";
        
        /// <summary>
        /// One attr line per column: {0} name, {1} data type, {2} dimension flag, {3} optional
        /// default marker, {4} OLAP type, {5} internal name.
        /// </summary>
        protected internal string ColumnTemplate = "    <attr  name=\"{0}\"  xs:type=\"{1}\"  readonly=\"true\"  required=\"false\" other:dimension=\"{2}\" {3} other:OLAPType=\"{4}\" other:internalname=\"{5}\"  />\r\n";
        
        /// <summary>
        /// Requested and discovered columns keyed by lowercased API name; the ColumnInfo2 values
        /// are read when rendering the XML.
        /// </summary>
        private ColumnIndex columns = new ColumnIndex();
        
        /// <summary>
        /// Name is the schema column name and Alias its internal name; Kind decides whether the
        /// column goes to the dimension or the metric output.
        /// </summary>
        internal sealed class ColumnInfo2 {
            
            public string Name;
            
            public AnalyticsRequestBuilder.ColumnKind Kind;
            
            public string DataType;
            
            public string Alias;

            /// <summary>
            /// The three-argument form reuses the name as the alias and stores the data type as
            /// given.
            /// </summary>
            public ColumnInfo2(string name, AnalyticsRequestBuilder.ColumnKind kind, string dataType) {
                this.Name = name;
                this.Kind = kind;
                this.DataType = dataType;
                this.Alias = name;
            }

            public ColumnInfo2(string name, AnalyticsRequestBuilder.ColumnKind kind, string dataType, string alias) {
                this.Name = name;
                this.Kind = kind;
                // Null or empty types default to String, which is how dimensions and metrics from
                // BuildSchema start.
                if (StringUtil.IsNullOrEmpty(dataType)) {
                    this.DataType = "String";
                }
                else {
                    this.DataType = dataType;
                }
                this.Alias = alias;
            }
        }
    }
}
