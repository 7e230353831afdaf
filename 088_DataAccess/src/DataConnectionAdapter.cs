/*
 * Gives a provider access object an IDataConnection view of one secondary connection. Property
 * lookups and the two type converters come from the property collection handed in, while GetLogger
 * forwards to the parent connection. Property names are lowercased on every get and set, so
 * settings must be stored under lowercase keys to be found. Both converters are built on their
 * first request from the properties present at that moment and reused afterwards. Catalog, schema,
 * db-option and function-resolver queries return null, and GetBoolOption returns the caller's
 * default.
 */
namespace DataAccess {
    /// <summary>Implements interface IDataConnection, enabling data access contexts to retrieve the parent data connection.</summary>
    internal partial class DataConnectionAdapter : IConnectionHost, EvdeFen.Sql.IDataConnection, IErrorSink {
        /// <summary>
        /// May be null. In that case GetLogger returns null instead of throwing.
        /// </summary>
        private EvdeFen.Sql.IDataConnection parentConnection;

        /// <summary>
        /// Null until the first GetLogSink call, then holds the converter built there for the
        /// adapter's lifetime.
        /// </summary>
        private CoreTypeConverter logConverter;

        /// <summary>
        /// Null until the first GetTraceSink call, then reused in the same way as logConverter.
        /// </summary>
        private CoreTypeConverter traceConverter;

        /// <summary>
        /// The constructor replaces this empty collection with the caller's own, so changes made by
        /// the caller or by SetConnectionProperty are seen by both sides.
        /// </summary>
        private ColumnIndex connectionProperties = new ColumnIndex();

        /// <summary>Initializes a new instance of the class.</summary>
        /// <param name="connProps">The connection properties to use.</param>
        /// <param name="parentConnection">The parent data connection we are attached to.</param>
        public DataConnectionAdapter(ColumnIndex connProps, EvdeFen.Sql.IDataConnection parentConnection) {
            this.connectionProperties = connProps;
            this.parentConnection = parentConnection;
        }

        /// <summary>Returns null, as no catalog name is in use.</summary>
        public string GetCatalogName() {
            return null;
        }

        /// <summary>Returns null, as no schema name is in use.</summary>
        public string GetSchemaName() {
            return null;
        }

        /// <summary>Returns a list of connection properties names.</summary>
        /// <returns>An array containing the connection properties names.</returns>
        public ItemList2<string> ListConnectionPropertyNames() {
            // Returns a new list on each call, filled in the collection's enumeration order, so
            // callers may change it without affecting the properties.
            ItemList2<string> names = new ItemList2<string>();
            DictionaryEnumerator keys = this.connectionProperties.C();
            while (keys.XtN()) {
                names.Add((string)keys.XtX());
            }
            return names;
        }

        public EvdeFen.Sql.IDataAccess GetPrimaryAccess() {
            throw new System.Exception("Not implemented");
        }

        public EvdeFen.Sql.IDataAccess GetSecondaryAccess() {
            throw new System.Exception("Not implemented");
        }

        public CacheSettings2 GetSessionState() {
            throw new System.Exception("Not implemented");
        }

        public ISessionAccess CreateSession(bool value) {
            throw new System.Exception("Not implemented");
        }

        public IRowLocator GetStatementCache() {
            throw new System.Exception("Not implemented");
        }

        /// <summary>Gets a named connection property.</summary>
        /// <param name="name">A name of the property to get.</param>
        /// <returns>The value of the property having the name specified.</returns>
        public string GetConnectionProperty(string name) {
            // The name is lowercased before lookup, so "DateTimeStringFormat" reads the entry
            // "datetimestringformat". A null name throws from ToLower.
            return (string)this.connectionProperties.T(name.ToLower());
        }

        /// <summary>Sets a named connection property unless it is already present.</summary>
        /// <param name="name">A name of the property to set.</param>
        /// <param name="value">The value of the property which has the name specified.</param>
        public void SetConnectionProperty(string name, string value) {
            // An existing value always wins. Setting "Foo" when "foo" is already present changes
            // nothing, and the stored key is always the lowercase form.
            if (!this.connectionProperties.ContainsKey(name.ToLower())) {
                this.connectionProperties.Y(name.ToLower(), value);
            }
        }

        public EvdeFen.Sql.CatalogInfo[] GetCatalogs() {
            throw new System.Exception("Not implemented");
        }

        public EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalogName) {
            throw new System.Exception("Not implemented");
        }

        public EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string type) {
            throw new System.Exception("Not implemented");
        }

        public EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string table) {
            throw new System.Exception("Not implemented");
        }

        public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            throw new System.Exception("Not implemented");
        }

        public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedureName) {
            throw new System.Exception("Not implemented");
        }

        public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedureName) {
            throw new System.Exception("Not implemented");
        }

        /// <summary>Gets db option.</summary>
        /// <param name="option">The option.</param>
        /// <returns>Always null.</returns>
        public object GetDbOption(EvdeFen.Sql.DbOptions option) {
            return null;
        }

        /// <summary>Ignores the given function.</summary>
        /// <param name="function">The function.</param>
        public void RegisterFunction(EvdeFen.Sql.IFunction function) {
        }

        public EvdeFen.Sql.IFunctionResolver GetFunctionResolver(EvdeFen.Sql.SqlStatement statement) {
            return null;
        }

        public EvdeFen.Sql.IQueryEvaluation GetQueryEvaluation() {
            throw new System.Exception("Not implemented");
        }

        public ResultSetState GetEventHub() {
            throw new System.Exception("Not implemented");
        }

        public EvdeFen.Sql.FormulaEvaluationContext GetFormulaContext() {
            throw new System.Exception("Not implemented");
        }

        public EvdeFen.Sql.NormalizationOption GetNormalization() {
            throw new System.Exception("Not implemented");
        }

        public EvdeFen.Sql.IFormulaBuilder GetFormulaBuilder() {
            throw new System.Exception("Not implemented");
        }

        public object CreateInstance(System.Type type) {
            throw new System.Exception("Not implemented");
        }

        [System.Obsolete]
        public void LogLegacy(string name, int minArgs, string methodName, string returnType) {
            throw new System.Exception("Not implemented");
        }

        public void LogEvent(int severity, LogEntry2 category, string message, params object[] parameters) {
            throw new System.Exception("Not implemented");
        }

        public void Reconnect() {
            throw new System.Exception("Not implemented");
        }

        public void SetCredentials(string first, string second, string third) {
            throw new System.Exception("Not implemented");
        }

        public KeyValueMap<string, ColumnInfoCollection> PrepareStatement(EvdeFen.Sql.SqlStatement statement) {
            throw new System.Exception("Not implemented");
        }

        public ConnectionSettings4 GetTransactionState() {
            throw new System.Exception("Not implemented");
        }

        public uint GetConnectionId() {
            throw new System.Exception("Not implemented");
        }

        public ProviderConnection GetPool() {
            throw new System.Exception("Not implemented");
        }

        public void Disconnect2() {
            throw new System.Exception("Not implemented");
        }

        public BulkRowsTable GetDiagnostics() {
            throw new System.Exception("Not implemented");
        }

        public ItemList2<string> GetWarnings(string name) {
            throw new System.Exception("Not implemented");
        }

        /// <summary>returns the logger provided in the parent connection object</summary>
        public EvdeFen.Sql.ILogger GetLogger() {
            // Callers must handle a null logger. ConnectionFactory checks GetLogger for null
            // before each log call.
            if (parentConnection == null) {
                return null;
            }
            return parentConnection.GetLogger();
        }

        /// <summary>Builds once the type converter configured from the connection properties.</summary>
        public CoreTypeConverter GetLogSink() {
            // Settings are read only on the first call, so a property changed after that first
            // call does not reach the returned converter.
            if (logConverter == null) {
                // Starts from a clone of CoreTypeConverter.Default, so the setters below are
                // applied to the clone rather than to Default itself.
                logConverter = CoreTypeConverter.Default.Clone();
                logConverter.SetUtcDates(GetBoolSetting("UseGMTForDates", false));
                // Both the to-GMT and the from-GMT direction follow the single
                // convertdatetimetogmt setting, which defaults to false.
                logConverter.SetConvertToGmt(GetBoolSetting("convertdatetimetogmt", false));
                logConverter.SetConvertFromGmt(GetBoolSetting("convertdatetimetogmt", false));
                // If the "Current" culture cannot be resolved or set, the exception is ignored and
                // the converter keeps the culture it was cloned with.
                try {
                    logConverter.SetCulture(CoreTypeConverter.GetCultureOrCurrent("Current"));
                } catch (System.Exception) {
                }
                // A missing or empty DateTimeStringFormat falls back to a pattern with a
                // four-digit year, a literal T, milliseconds and a zone offset. The date and time
                // formats below follow the same fallback rule with their own defaults.
                string format = GetConnectionProperty("DateTimeStringFormat");
                if (StringUtil.IsNullOrEmpty(format)) {
                    format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
                }
                logConverter.SetDateTimeFormat(format);
                format = GetConnectionProperty("DateStringFormat");
                if (StringUtil.IsNullOrEmpty(format)) {
                    format = "yyyy-MM-dd";
                }
                logConverter.SetDateFormat(format);
                format = GetConnectionProperty("TimeStringFormat");
                if (StringUtil.IsNullOrEmpty(format)) {
                    format = "HH:mm:ss.fff";
                }
                logConverter.SetTimeFormat(format);
                // The list of extra date formats is set to empty here, while the trace converter
                // fills it from PreferredDateFormats.
                logConverter.SetDateFormats(new string[0]);
                logConverter.SetDateMode(CoreTypeConverter.DateMode.Default);
                logConverter.SetBoolAsBit(GetBoolSetting("BooleanAsBit", false));
            }
            return logConverter;
        }

        /// <summary>Builds once the type converter for source values configured from the connection properties.</summary>
        public CoreTypeConverter GetTraceSink() {
            if (this.traceConverter == null) {
                // Unlike the log converter, this one uses DateMode.Source, takes its to-GMT
                // direction from ReportsGMTTime (default true), and keeps a fixed "yyyy-MM-dd"
                // date format.
                this.traceConverter = CoreTypeConverter.Default.Clone();
                this.traceConverter.SetUtcDates(GetBoolSetting("UseGMTForDates", false));
                this.traceConverter.SetConvertFromGmt(GetBoolSetting("convertdatetimetogmt", false));
                this.traceConverter.SetConvertToGmt(GetBoolSetting("ReportsGMTTime", true));
                // The PreferredDateFormats value is passed as the only element of the array,
                // without being split or checked.
                this.traceConverter.SetDateFormats(new string[]{GetConnectionProperty("PreferredDateFormats")});
                // A non-empty SourceDatetimeStringFormat overrides the default pattern. Otherwise
                // the same default as the log converter is used.
                if (!StringUtil.IsNullOrEmpty(GetConnectionProperty("SourceDatetimeStringFormat"))) {
                    this.traceConverter.SetDateTimeFormat(GetConnectionProperty("SourceDatetimeStringFormat"));
                } else {
                    this.traceConverter.SetDateTimeFormat("yyyy-MM-dd'T'HH:mm:ss.fffzzz");
                }
                this.traceConverter.SetDateFormat("yyyy-MM-dd");
                this.traceConverter.SetNullForUnmapped(GetBoolSetting("replaceinvaliddateswithnull", false));
                this.traceConverter.SetEmptyStringAsNull(GetBoolSetting("ReplaceInvalidTypesWithNull", false));
                this.traceConverter.SetDateMode(CoreTypeConverter.DateMode.Source);
                // The timestamp scale defaults to 3 when defaulttimestampscale cannot be read,
                // because GetIntSetting returns the default on any exception.
                this.traceConverter.SetTimestampScale(GetIntSetting("defaulttimestampscale", 3));
                this.traceConverter.SetEmptyDateValue(StringUtil.II(GetConnectionProperty("EmptyDateValue"), null));
            }
            return this.traceConverter;
        }

        /// <summary>
        /// Any exception during the lookup or parse returns defaultValue. That includes a null
        /// name, which throws from ToLower inside GetConnectionProperty.
        /// </summary>
        public bool GetBoolSetting(string name, bool defaultValue) {
            try {
                return StringUtil.Id(GetConnectionProperty(name), defaultValue);
            } catch (System.Exception) {
                return defaultValue;
            }
        }

        /// <summary>
        /// Follows the same rule as GetBoolSetting: any exception from the lookup or from
        /// StringUtil.Kh yields defaultValue.
        /// </summary>
        public int GetIntSetting(string name, int defaultValue) {
            try {
                return StringUtil.Kh(GetConnectionProperty(name), defaultValue);
            } catch (System.Exception) {
                return defaultValue;
            }
        }

        public object GetOption(EvdeFen.Sql.DbOptions option) {
            throw new System.Exception("Not implemented");
        }

        public string GetStringOption(EvdeFen.Sql.DbOptions option, string defaultValue) {
            throw new System.Exception("Not implemented");
        }

        public string[] GetListOption(EvdeFen.Sql.DbOptions option, string[] defaultValue) {
            throw new System.Exception("Not implemented");
        }

        /// <summary>Returns the given default value.</summary>
        /// <returns>The default value.</returns>
        public bool GetBoolOption(EvdeFen.Sql.DbOptions option, bool defaultValue) {
            return defaultValue;
        }

        public int GetIntOption(EvdeFen.Sql.DbOptions option, int defaultValue) {
            throw new System.Exception("Not implemented");
        }

        public bool IsFeatureEnabled(string name) {
            throw new System.Exception("Not implemented");
        }

        public string GetDateFormat() {
            throw new System.Exception("Not implemented");
        }

        public EvdeFen.Sql.SourceDataTimeFormats GetTimeFormats() {
            throw new System.Exception("Not implemented");
        }

        public void ReportMessage(string message, int level) {
            throw new System.Exception("Not implemented");
        }

        public void LogException(System.Exception exception, int level) {
            throw new System.Exception("Not implemented");
        }
    }
}
