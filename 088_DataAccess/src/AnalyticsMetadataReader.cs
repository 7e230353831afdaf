/*
 * Builds the column list for one analytics table and writes one metadata row per column. Execute
 * stores the table name, then LoadTables adds the fixed columns from the table's resource file.
 * LoadPropertyMetadata then calls the Google Analytics Data API metadata endpoint and streams the
 * flattened JSON back through RemoveRow, which adds custom dimension and metric columns through
 * AddCustomColumns. All stages share columnList, so WriteColumnMetadata has to run last because it
 * only writes what is already collected. Fixed columns therefore come before custom ones in the
 * output.
 */
using System;

namespace DataAccess {
    /* 
     * Describes the columns of a table.
     * Columns come from the table's resource file and from the
     * custom dimensions and metrics of the property.
     */
    class AnalyticsMetadataReader : ProfileResolverBase, CacheHandlerBase, IRowRemover
    {

        /// <summary>
        /// Set by Execute before any loading. LoadTables lower-cases it for the resource lookup,
        /// and AddCustomColumns compares it with globalaccessobject, ignoring case, to choose how
        /// custom columns are named.
        /// </summary>
        private string tableName;

        /* columns collected while processing */
        private ItemList2<ColumnMetadata> columnList = new ItemList2<ColumnMetadata>();
        /// <summary>
        /// Custom column names recorded by AddCustomColumns, each stored once.
        /// </summary>
        private ItemList2<string> addedNames = new ItemList2<string>();

        public string GetDescription()
        {
            return null;
        }

        /* describe the table */
        public void Execute(CacheContext context)
        {
            Initialize(context);
            // The table name must be stored before LoadTables, which reads it for the resource
            // lookup.
            this.tableName = context.GetInputValue("tableName");
            this.LoadTables();
            LoadPropertyMetadata();
            // Rows are written only after both sources have filled columnList; moving this call
            // earlier would drop the custom columns.
            WriteColumnMetadata();
        }

        /* request the metadata of the property */
        private void LoadPropertyMetadata()
        {
            string accessToken = ConnectionSettings.GetValue("oauthaccesstoken");
            string propertyId = ConnectionSettings.GetValue("propertyid");
            // A missing property id is looked up through the inherited resolver, using the request
            // context and connection settings; this happens before the token check below.
            if (StringUtil.IsNullOrEmpty(propertyId))
            {
                propertyId = ResolvePropertyId(RequestContext, ConnectionSettings);
            }

            // The token is required even when the property id was resolved above; without it no
            // request is sent.
            if (StringUtil.IsNullOrEmpty(accessToken))
            {
                throw LocalizedErrorMessages.CreateException("AnalyticsCoreException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", Array.Empty<object>());
            }

            string authorization = "Bearer " + accessToken;
            HttpRequestConfig config = new HttpRequestConfig(ConnectionSettings, Connection.GetLogger());
            config.SetContentType("application/json; charset=utf-8");
            // The request is a GET to the property's metadata endpoint, with the access token sent
            // as a bearer credential; the whole response body comes back as one string.
            config.SetUrl(StringUtil.Format("https://analyticsdata.googleapis.com/v1beta/properties/{0}/metadata", propertyId));
            config.AddHeader("Authorization", authorization);
            HttpRequest request = new HttpRequest(config);
            RequestSubscriber subscriber = new RequestSubscriber();
            string response = subscriber.Execute(request, "GET");

            /* each flattened row is handed to RemoveRow */
            JsonStreamFlatten stream = new JsonStreamFlatten(RequestContext);
            // The stream calls RemoveRow for each flattened row, so custom columns are added to
            // columnList while BeginStream runs. AddCustomColumns reads keys of the form
            // kind_index_field, which relies on the '_' separator set next.
            stream.SetItemHandler((IRowRemover)this);
            stream.AppendChar('_');
            stream.BeginStream(response, "/json/");
        }

        /* read the columns from the table's resource file */
        public void LoadTables()
        {
            // The lookup key is the lower-cased table name. A table missing from the map adds no
            // fixed columns, so only the property's custom columns are written for it.
            string resourceFile = (string)GetResourceFileMap().Get(this.tableName.ToLower());
            if (!StringUtil.IsNullOrEmpty(resourceFile))
            {
                try
                {
                    EngineContext engine = new EngineContext(Connection, null);
                    using (ItemEnumerator<ConnectionProperties2> items = engine.GetObjectInfo(engine.ResolveObject(resourceFile)).GetItemEnumerator())
                    {
                        while (items.MoveNext())
                        {
                            ConnectionProperties2 item = items.Current;
                            string type = item.GetValue("info:type");
                            // Only items whose info:type is data or input (ignoring case) become
                            // columns; items with no type are skipped. Columns are added in
                            // resource order, which is also the order they are written.
                            if (type != null)
                            {
                                if (StringUtil.EqualsIgnoreCase(type, "data") || StringUtil.EqualsIgnoreCase(type, "input"))
                                {
                                    ColumnMetadata column = new ColumnMetadata(item.GetValue("info:name"), this.tableName, Connection.GetSchemaName(), Connection.GetCatalogName());
                                    this.PopulateColumnInfo(item, column);
                                    columnList.Add(column);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Copies resource attributes into the column's fields, which act here as slots that do not
        /// match their names: iskey goes to isRequired, isreadonly to isKey, required to
        /// isSearchable, an input type to isSortable, and columnsize to sortOrder.
        /// WriteColumnMetadata reads the same slots back out as IsKey, IsReadOnly, IsRequired,
        /// IsPseudoColumn and ColumnSize, so the two methods must change together. Missing values
        /// fall back to false, string, empty text, true for filterable, and -1 for the size.
        /// </summary>
        public ColumnMetadata PopulateColumnInfo(ConnectionProperties2 item, ColumnMetadata column)
        {
            column.isRequired = StringUtil.ToBoolean(item.GetValue("info:iskey"), false);
            column.dataType = StringUtil.DefaultIfEmpty(item.GetValue("info:datatype"), "string");
            column.hint = StringUtil.DefaultIfEmpty(item.GetValue("info:description"), "");
            column.isNullable = StringUtil.ToBoolean(item.GetValue("info:filterable"), true);
            column.format = StringUtil.DefaultIfEmpty(item.GetValue("other:internalname"), "");
            column.sortOrder = StringUtil.ToInt(item.GetValue("info:columnsize"), -1);
            column.isKey = StringUtil.ToBoolean(item.GetValue("info:isreadonly"), false);
            column.isSearchable = StringUtil.ToBoolean(item.GetValue("info:required"), false);
            column.isSortable = StringUtil.EqualsIgnoreCase(item.GetValue("info:type"), "input");
            column.precision = StringUtil.DefaultIfEmpty(item.GetValue("info:precision"), "");
            column.scale = StringUtil.DefaultIfEmpty(item.GetValue("info:scale"), "");
            // Every other: attribute is also carried over as is and later written as an extra
            // output field.
            foreach (string key in item.GetKeys("other:*"))
            {
                column.AddAttribute(key, item.GetValue(key));
            }
            return column;
        }

        /// <summary>
        /// A new map is built on each call. Keys are lower-case so they match the ToLower lookup in
        /// LoadTables, and they are the lower-cased names ReportingTableRegistrar lists.
        /// </summary>
        public ColumnIndex GetResourceFileMap()
        {
            ColumnIndex map = new ColumnIndex();
            map.Put("globalaccessobject", "GlobalAccessObjectInternal.rsd");
            map.Put("acquisitions", "AcquisitionsInternal.rsd");
            map.Put("acquisitionsfirstusersourcereport", "AcquisitionsFirstUserSourceReportInternal.rsd");
            map.Put("acquisitionsfirstusersourceplatformreport", "AcquisitionsFirstUserSourcePlatformReportInternal.rsd");
            map.Put("acquisitionsfirstusersourcemediumreport", "AcquisitionsFirstUserSourceMediumReportInternal.rsd");
            map.Put("acquisitionsfirstusermediumreport", "AcquisitionsFirstUserMediumReportInternal.rsd");
            map.Put("acquisitionsfirstusercampaignreport", "AcquisitionsFirstUserCampaignReportInternal.rsd");
            map.Put("acquisitionssessioncampaignreport", "AcquisitionsSessionCampaignReportInternal.rsd");
            map.Put("acquisitionssessiondefaultchannelgroupingreport", "AcquisitionsSessionDefaultChannelGroupingReportInternal.rsd");
            map.Put("acquisitionssessionmediumreport", "AcquisitionsSessionMediumReportInternal.rsd");
            map.Put("acquisitionssessionsourcemediumreport", "AcquisitionsSessionSourceMediumReportInternal.rsd");
            map.Put("acquisitionssessionsourceplatformreport", "AcquisitionsSessionSourcePlatformReportInternal.rsd");
            map.Put("acquisitionssessionsourcereport", "AcquisitionsSessionSourceReportInternal.rsd");
            return map;
        }

        /* write one row per collected column */
        public void WriteColumnMetadata()
        {
            using (ItemEnumerator<ColumnMetadata> columns = columnList.GetItemEnumerator())
            {
                while (columns.MoveNext())
                {
                    ColumnMetadata column = columns.Current;
                    // Each column reuses the request's current item, filling it and then pushing
                    // it as one output row.
                    ConnectionProperties2 row = RequestContext.GetCurrentItem();
                    // An item that still holds values gets an empty value set, so the row starts
                    // clean instead of carrying over earlier fields.
                    if (columnList.GetCount() > 0 && row.HasValues())
                    {
                        row.SetValues(new ColumnIndex());
                    }
                    row.SetValue("TableName", this.tableName);
                    row.SetValue("BaseSchemaName", Connection.GetSchemaName());
                    row.SetValue("BaseCatalogName", Connection.GetCatalogName());
                    row.SetValue("IsKey", column.IsRequired().ToString());
                    row.SetValue("IsReadOnly", column.IsKey().ToString());
                    row.SetValue("IsRequired", column.IsSearchable().ToString());
                    row.SetValue("ColumnName", column.GetName());
                    row.SetValue("DataTypeName", column.GetDataType());
                    row.SetValue("IsPseudoColumn", column.IsSortable().ToString());
                    row.SetValue(ProfileResolverBase.InternalNameKey, column.GetFormat());
                    row.SetValue("Description", column.GetHint());
                    // A negative size means none was given (PopulateColumnInfo defaults to -1), so
                    // ColumnSize is left out; a columnsize of 255 is written as "255".
                    if (column.GetSortOrder() > -1)
                    {
                        row.SetValue("ColumnSize", column.GetSortOrder().ToString());
                    }

                    // Attributes such as other:OLAPType and the other: items taken from the
                    // resource are written after the standard fields.
                    DictionaryEnumerator keys = column.GetAttributes().GetKeys();
                    while (keys.HasMoreElements())
                    {
                        string key = (string)keys.NextElement();
                        row.SetValue(key, (string)column.GetAttributes().Get(key));
                    }
                    RequestContext.PushItem();
                }
            }
        }

        /// <summary>
        /// Only the metric type type_standard (ignoring case) is renamed to string; every other
        /// type, including null, passes through unchanged.
        /// </summary>
        private string mapType(string type)
        {
            if (StringUtil.EqualsIgnoreCase(type, "type_standard"))
            {
                return "string";
            }
            return type;
        }

        /// <summary>
        /// Builds the category map on each call. The scope checks run before the map lookup, so any
        /// category containing Event-Scoped, User-Scoped or Item-Scoped (ignoring case) maps to
        /// Event, User or Item. Unknown categories give an empty string.
        /// </summary>
        private string mapCategoryToHierarchyUniqueName(string category, string column)
        {
            KeyValueMap<string, string> hierarchyCategoryMap = new KeyValueMap<string, string>();
            hierarchyCategoryMap.Put("Publisher", "Content");
            hierarchyCategoryMap.Put("Platform / Device", "Platform");
            hierarchyCategoryMap.Put("Demographics", "User");
            hierarchyCategoryMap.Put("User", "Platform");
            hierarchyCategoryMap.Put("Geography", "Geography");
            hierarchyCategoryMap.Put("Event", "Event");
            hierarchyCategoryMap.Put("Time", "DateTime");
            hierarchyCategoryMap.Put("Ecommerce", "Item");
            hierarchyCategoryMap.Put("Other", "Event");
            hierarchyCategoryMap.Put("Cohort", "Cohort");
            // The Traffic Source entry is added only for that category. It is Session when the
            // column name starts with session (ignoring case) and Traffic otherwise, so
            // sessionSource maps to Session and firstUserSource maps to Traffic.
            if (StringUtil.EqualsIgnoreCase(category, "Traffic Source"))
            {
                if (StringUtil.StartsWith(column, "session", true))
                {
                    hierarchyCategoryMap.Put("Traffic Source", "Session");
                }
                else
                {
                    hierarchyCategoryMap.Put("Traffic Source", "Traffic");
                }
            }

            /* for new custom dimension and metrics*/     
            if (StringUtil.Contains(category, "Event-Scoped", true))
            {
                return "Event";
            }
            if (StringUtil.Contains(category, "User-Scoped", true))
            {
                return "User";
            }
            if (StringUtil.Contains(category, "Item-Scoped", true))
            {
                return "Item";
            }

            if (hierarchyCategoryMap.ContainsKey(category))
            {
                return hierarchyCategoryMap.Get(category);
            }
            return "";
        }

        /// <summary>
        /// Most categories map to User; Time gives DateTime and Ecommerce gives Item. There is no
        /// scope check here, so a scoped custom category that is not a key gives an empty string.
        /// </summary>
        private string mapCategoryToDimensionUniqueName(string category)
        {
            KeyValueMap<string, string> dimensionCategoryMap = new KeyValueMap<string, string>();
            dimensionCategoryMap.Put("Publisher", "User");
            dimensionCategoryMap.Put("Platform / Device", "User");
            dimensionCategoryMap.Put("Demographics", "User");
            dimensionCategoryMap.Put("User", "User");
            dimensionCategoryMap.Put("Geography", "User");
            dimensionCategoryMap.Put("Event", "User");
            dimensionCategoryMap.Put("Time", "DateTime");
            dimensionCategoryMap.Put("Ecommerce", "Item");
            dimensionCategoryMap.Put("Other", "User");
            dimensionCategoryMap.Put("Cohort", "User");
            dimensionCategoryMap.Put("Traffic Source", "User");
            if (dimensionCategoryMap.ContainsKey(category))
            {
                return dimensionCategoryMap.Get(category);
            }
            return "";
        }

        /* add the custom dimensions or metrics of a metadata row */
        private void AddCustomColumns(ConnectionProperties2 row, string kind)
        {
            // index walks kind_0_, kind_1_ and so on. The loop stops at the first index whose
            // apiName is missing or empty, so a gap ends the scan.
            int index = 0;
            bool isDimension = StringUtil.EqualsIgnoreCase(kind, "dimensions");
            string dimension = StringUtil.BoolToString(isDimension);
            // Dimensions are always typed string and tagged DimensionAttribute; metrics keep their
            // mapped API type and are tagged Measure.
            string olapType = isDimension ? "DimensionAttribute" : "Measure";
            for (; !StringUtil.IsNullOrEmpty(row.GetValue(kind + "_" + index + "_apiName")); index++)
            {
                string internalName = null;
                string columnName = null;
                string apiName = row.GetValue(kind + "_" + index + "_apiName");
                // Without a description, text is built from the apiName: an apiName x gives "x of
                // CustomDimensionAndMetrics".
                string description = StringUtil.DefaultIfEmpty(row.GetValue(kind + "_" + index + "_description"), apiName + " of CustomDimensionAndMetrics");
                string category = row.GetValue(kind + "_" + index + "_category");
                string type = isDimension ? "string" : this.mapType(row.GetValue(kind + "_" + index + "_type"));

                // Outside globalaccessobject, only CustomChannelGroup fields become columns, and
                // only when the apiName also contains firstUser or session. The column name is the
                // UI name with spaces removed ("Ab Cd" becomes AbCd), and the apiName is kept as
                // the internal name. For globalaccessobject, every field becomes a column named by
                // its apiName, with no internal name. Any other field is skipped because
                // columnName stays null.
                if (StringUtil.Contains(apiName, "CustomChannelGroup", true) && !StringUtil.EqualsIgnoreCase(this.tableName, "globalaccessobject"))
                {
                    if (StringUtil.Contains(apiName, "firstUser", true))
                    {
                        columnName = StringUtil.Replace(row.GetValue(kind + "_" + index + "_uiName"), " ", "");
                    }
                    else if (StringUtil.Contains(apiName, "session", true))
                    {
                        columnName = StringUtil.Replace(row.GetValue(kind + "_" + index + "_uiName"), " ", "");
                    }
                    internalName = apiName;
                }
                else if (StringUtil.EqualsIgnoreCase(this.tableName, "globalaccessobject"))
                {
                    columnName = apiName;
                }

                if (!StringUtil.IsNullOrEmpty(columnName))
                {
                    if (!StringUtil.ListContains(addedNames, columnName, true))
                    {
                        addedNames.Add(columnName);
                    }

                    // The internal name is passed as empty text when none was set. Dimension
                    // columns also get unique names taken from the category; for example, Time
                    // gives DateTime for both the dimension and the hierarchy.
                    ColumnMetadata column = new ColumnMetadata(false, columnName, type, StringUtil.IsNullOrEmpty(internalName) ? "" : internalName, false, columnName, description);
                    column.AddAttribute("other:dimension", dimension);
                    column.AddAttribute("other:OLAPType", olapType);
                    if (isDimension)
                    {
                        column.AddAttribute("other:DIMENSION_UNIQUE_NAME", mapCategoryToDimensionUniqueName(category));
                        column.AddAttribute("other:HIERARCHY_UNIQUE_NAME", mapCategoryToHierarchyUniqueName(category, columnName));
                    }
                    columnList.Add(column);
                }
            }
        }

        /* called for each flattened row of the metadata response */
        public void RemoveRow(CacheContext context)
        {
            // Called by the JSON stream once per flattened row. The row's keys show whether it
            // holds dimension or metric entries, and each kind present is scanned separately,
            // dimensions first.
            ConnectionProperties2 row = context.GetCurrentItem();
            string[] dimensions = row.GetKeys("dimensions_*");
            string[] metrics = row.GetKeys("metrics_*");
            if (dimensions.Length != 0)
            {
                AddCustomColumns(row, "dimensions");
            }
            if (metrics.Length != 0)
            {
                AddCustomColumns(row, "metrics");
            }
        }

    }
}
