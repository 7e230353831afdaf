/*
 * Adapts a plain ArgumentList of connection properties to the IDataConnection interfaces, so a
 * data-access object can be built without a live session. ConnectionPool.CreateConnection builds
 * one around the properties it has just rewritten and around the pool's own connection. Property
 * reads go through GetConnectionProperty, which lowercases the name, and the typed helpers
 * GetBoolProperty and GetIntProperty sit on top of it. The two converter getters each configure a
 * ConverterEngine from those properties on first call and cache it: one for formatting values and
 * one for parsing them. Logging is delegated to the inner connection; nearly every other member
 * throws, returns null or returns a default.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider
{
    // Used to cache connection properties when a connection string is specified.
    internal partial class ConnectionWrapper : IDataConnection2, IDataConnection, IStreamSink
    {
        /// <summary>
        /// The connection passed in by the caller; only GetLogger reads it, and it may be null.
        /// </summary>
        private IDataConnection innerConnection;
        /// <summary>
        /// Built lazily by GetPrimaryAccess and then reused, so property changes made after the
        /// first call never reach it.
        /// </summary>
        private ConverterEngine primaryConverter;
        /// <summary>
        /// Same lazy caching as primaryConverter, filled by GetSecondaryAccess.
        /// </summary>
        private ConverterEngine secondaryConverter;
        /// <summary>
        /// The empty initial list is always overwritten by the constructor with the caller's own
        /// list reference, not a copy, so edits made by either side afterwards are visible to the
        /// other.
        /// </summary>
        private ArgumentList properties = new ArgumentList();

        public ConnectionWrapper(ArgumentList connectionProperties, IDataConnection connection)
        {
            properties = connectionProperties;
            innerConnection = connection;
        }

        public string GetCatalogName()
        {
            return null;
        }

        public string GetSchemaName()
        {
            return null;
        }

        /// <summary>
        /// Builds a new list on each call by walking the key enumerator, so callers can change the
        /// returned list without touching the stored properties.
        /// </summary>
        public ItemList2<string> ListConnectionPropertyNames()
        {
            ItemList2<string> names = new ItemList2<string>();
            KeyEnumerator keys = properties.GetKeys();
            while (keys.MoveNext())
            {
                names.Add((string)keys.GetCurrent());
            }
            return names;
        }

        /// <summary>
        /// Throws on every call; the wrapper serves only properties, converters and the logger, and
        /// the other session-style members here behave the same way.
        /// </summary>
        public IDataAccess GetDataAccess()
        {
            throw new Exception("Not implemented");
        }

        public IDataAccess GetReadAccess()
        {
            throw new Exception("Not implemented");
        }

        public CacheSettings GetMetadata()
        {
            throw new Exception("Not implemented");
        }

        public CacheConnection GetTransaction(bool create)
        {
            throw new Exception("Not implemented");
        }

        public IParserFactory GetSession()
        {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Lowercases the name before lookup, so stored keys must be lowercase to be found;
        /// ConnectionPool sets keys such as connectionstring and storesuppercaseidentifiers that
        /// way. A null name throws from ToLower.
        /// </summary>
        public string GetConnectionProperty(string name)
        {
            return (string)properties.Get(name.ToLower());
        }

        /// <summary>
        /// Adds the property only when it is absent, so the first value set for a name wins and
        /// existing caller settings are never overwritten; the key is stored lowercased to match
        /// GetConnectionProperty.
        /// </summary>
        public void SetConnectionProperty(string name, string value)
        {
            if (!properties.ContainsKey((object)name.ToLower()))
            {
                properties.Set(name.ToLower(), value);
            }
        }

        public CatalogInfo[] GetCatalogs()
        {
            throw new Exception("Not implemented");
        }

        public SchemaInfo[] GetSchemas(string catalog)
        {
            throw new Exception("Not implemented");
        }

        public TableInfo[] GetTables(string catalog, string schema, string table)
        {
            throw new Exception("Not implemented");
        }

        public TableInfo[] GetViews(string catalog, string schema, string view)
        {
            throw new Exception("Not implemented");
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            throw new Exception("Not implemented");
        }

        public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            throw new Exception("Not implemented");
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Answers null for every option; GetBoolOption likewise just echoes the caller's default.
        /// </summary>
        public object GetDbOption(DbOptions option)
        {
            return null;
        }

        public void RegisterFunction(IFunction function)
        {
        }

        public EvdeFen.Sql.IFunctionResolver GetFunctionResolver(EvdeFen.Sql.SqlStatement statement)
        {
            return null;
        }

        public IQueryEvaluation GetQueryEvaluation()
        {
            throw new Exception("Not implemented");
        }

        public QueryState GetSchemaProvider()
        {
            throw new Exception("Not implemented");
        }

        public FormulaEvaluationContext GetFormulaContext()
        {
            throw new Exception("Not implemented");
        }

        public NormalizationOption GetNormalizationOption()
        {
            throw new Exception("Not implemented");
        }

        public IFormulaBuilder GetFormulaBuilder()
        {
            throw new Exception("Not implemented");
        }

        public object GetTypeValue(Type type)
        {
            throw new Exception("Not implemented");
        }

        [Obsolete]
        public void ObsoleteExecute(string message, int level, string source, string detail)
        {
            throw new Exception("Not implemented");
        }

        public void ExecuteWithArgs(int level, LogModules module, string message, params object[] args)
        {
            throw new Exception("Not implemented");
        }

        public void BeginTransaction()
        {
            throw new Exception("Not implemented");
        }

        public void SetContext(string catalog, string schema, string name)
        {
            throw new Exception("Not implemented");
        }

        public KeyValueMap<string, ColumnSet> PrepareStatement(EvdeFen.Sql.SqlStatement statement)
        {
            throw new Exception("Not implemented");
        }

        public FeatureSet GetCommandState()
        {
            throw new Exception("Not implemented");
        }

        public uint GetTimeout()
        {
            throw new Exception("Not implemented");
        }

        public ODataConnection2 GetSourceFactory()
        {
            throw new Exception("Not implemented");
        }

        public void CloseSession()
        {
            throw new Exception("Not implemented");
        }

        public BulkRowsManager GetConnectionSettings()
        {
            throw new Exception("Not implemented");
        }

        public ItemList2<string> GetNameList(string name)
        {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Returns null when there is no inner connection; ConnectionPool.CreateDataAccess checks
        /// for null before each log call.
        /// </summary>
        public ILogger GetLogger()
        {
            if (innerConnection == null)
            {
                return null;
            }
            return innerConnection.GetLogger();
        }

        public ConverterEngine GetPrimaryAccess()
        {
            // Runs only once; the settings are applied to the object returned by
            // CultureFormatter.Clone, not to CultureFormatter itself.
            if (primaryConverter == null)
            {
                primaryConverter = ConverterEngine.CultureFormatter.Clone();
                primaryConverter.SetUseGmtForDates(this.GetBoolProperty("UseGMTForDates", false));
                // Both the reported-GMT flag and the convert-to-GMT flag read convertdatetimetogmt
                // with a false default, so here they are always equal; GetSecondaryAccess reads
                // ReportsGMTTime under its own key.
                primaryConverter.SetReportsGmtTime(this.GetBoolProperty("convertdatetimetogmt", false));
                primaryConverter.SetConvertToGmt(this.GetBoolProperty("convertdatetimetogmt", false));
                // A failed lookup of the current time zone is swallowed, which leaves whatever
                // zone the cloned converter already had.
                try
                {
                    primaryConverter.SetTimeZone(ConverterEngine.FindTimeZone("Current"));
                }
                catch (Exception)
                {
                }
                string format = GetConnectionProperty("DateTimeStringFormat");
                // Each of the three formats falls back to a fixed pattern when its property is
                // missing or empty: date-time with milliseconds and offset, plain date, and time
                // with milliseconds.
                if (StringUtil.IsNullOrEmpty(format))
                {
                    format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
                }
                primaryConverter.SetDateTimeFormat(format);
                format = GetConnectionProperty("DateStringFormat");
                if (StringUtil.IsNullOrEmpty(format))
                {
                    format = "yyyy-MM-dd";
                }
                primaryConverter.SetDateFormat(format);
                format = GetConnectionProperty("TimeStringFormat");
                if (StringUtil.IsNullOrEmpty(format))
                {
                    format = "HH:mm:ss.fff";
                }
                primaryConverter.SetTimeFormat(format);
                // Contrast with GetSecondaryAccess, which supplies a one-entry preferred-format
                // list and DateHandling.Parse.
                primaryConverter.SetPreferredDateFormats(new string[0]);
                primaryConverter.SetDateHandling(ConverterEngine.DateHandling.Format);
                primaryConverter.SetBooleanAsBit(this.GetBoolProperty("BooleanAsBit", false));
            }
            return primaryConverter;
        }

        public ConverterEngine GetSecondaryAccess()
        {
            if (secondaryConverter == null)
            {
                // Configured once like the primary converter, but set up for parsing, with its own
                // property keys and defaults.
                secondaryConverter = ConverterEngine.CultureFormatter.Clone();
                secondaryConverter.SetUseGmtForDates(this.GetBoolProperty("UseGMTForDates", false));
                secondaryConverter.SetConvertToGmt(this.GetBoolProperty("convertdatetimetogmt", false));
                // Defaults to true, whereas the primary converter derives the same setting from
                // convertdatetimetogmt with a false default.
                secondaryConverter.SetReportsGmtTime(this.GetBoolProperty("ReportsGMTTime", true));
                // The array always holds exactly one entry: the raw PreferredDateFormats property.
                secondaryConverter.SetPreferredDateFormats(new string[] { GetConnectionProperty("PreferredDateFormats") });
                // Without SourceDatetimeStringFormat the date-time format becomes an empty string
                // rather than a default pattern; the date format below is fixed at yyyy-MM-dd
                // whatever the properties say.
                if (!StringUtil.IsNullOrEmpty(GetConnectionProperty("SourceDatetimeStringFormat")))
                {
                    secondaryConverter.SetDateTimeFormat(GetConnectionProperty("SourceDatetimeStringFormat"));
                }
                else
                {
                    secondaryConverter.SetDateTimeFormat("");
                }
                secondaryConverter.SetDateFormat("yyyy-MM-dd");
                secondaryConverter.SetReplaceInvalidDatesWithNull(this.GetBoolProperty("replaceinvaliddateswithnull", false));
                // True when either ReplaceInvalidValuesWithNull or ReplaceInvalidTypesWithNull
                // reads as true.
                secondaryConverter.SetReplaceInvalidValuesWithNull(this.GetBoolProperty("ReplaceInvalidValuesWithNull", false) || this.GetBoolProperty("ReplaceInvalidTypesWithNull", false));
                secondaryConverter.SetDateHandling(ConverterEngine.DateHandling.Parse);
                // Uses scale 3 when defaulttimestampscale is missing or can't be read.
                secondaryConverter.SetDefaultTimestampScale(this.GetIntProperty("defaulttimestampscale", 3));
                secondaryConverter.SetEmptyDateValue(StringUtil.DefaultIfEmpty(GetConnectionProperty("EmptyDateValue"), (string)null));
            }
            return secondaryConverter;
        }

        /// <summary>
        /// Any exception from the lookup or from ParseBool yields defaultValue, so a null name,
        /// which throws in ToLower, returns the default instead of failing.
        /// </summary>
        public bool GetBoolProperty(string name, bool defaultValue)
        {
            try
            {
                return StringUtil.ParseBool(GetConnectionProperty(name), defaultValue);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Uses the same fallback rule as GetBoolProperty; GetSecondaryAccess relies on it for
        /// defaulttimestampscale with a default of 3.
        /// </summary>
        public int GetIntProperty(string name, int defaultValue)
        {
            try
            {
                return StringUtil.ParseInt(GetConnectionProperty(name), defaultValue);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public object GetOption(DbOptions option)
        {
            throw new Exception("Not implemented");
        }

        public string GetStringOption(DbOptions option, string defaultValue)
        {
            throw new Exception("Not implemented");
        }

        public string[] GetStringOptions(DbOptions option, string[] defaultValue)
        {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Ignores the option and returns the default, so callers see every boolean option at its
        /// default value.
        /// </summary>
        public bool GetBoolOption(DbOptions option, bool defaultValue)
        {
            return defaultValue;
        }

        public int GetIntOption(DbOptions option, int defaultValue)
        {
            throw new Exception("Not implemented");
        }

        public bool HasFeature(string feature)
        {
            throw new Exception("Not implemented");
        }

        public string GetServerName()
        {
            throw new Exception("Not implemented");
        }

        public SourceDataTimeFormats GetDateTimeFormats()
        {
            throw new Exception("Not implemented");
        }

        public void WriteNamedCount(string name, int count)
        {
            throw new Exception("Not implemented");
        }

        public void WriteErrorCode(Exception error, int code)
        {
            throw new Exception("Not implemented");
        }
    }
}
