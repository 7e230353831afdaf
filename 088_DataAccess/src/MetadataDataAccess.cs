/*
 * Serves read-only SELECT queries against a fixed set of virtual system tables, whose names begin
 * with sys_, by building their rows from calls on the provider connection. MetadataDataAccess
 * parses the statement and resolves the named table through a process-wide cache, which
 * MetadataTableFactory fills on first use. It then wraps the rows from that table's QueryRows in a
 * ListResultSet along with the table's column info. MetadataTable holds the shared machinery:
 * fixed columns followed by configurable extra columns, filter values taken from the WHERE clause,
 * expansion of filters into catalog/schema/table keys, and the choice to rethrow or log failures.
 * Each subclass must set ColumnOffset, ExtraColumns and Columns before calling the base
 * InitializeColumns, and the factory must apply options before that call.
 */
using System;
using EvdeFen.Sql;
namespace DataAccess
{
    /// <summary>
    /// Holds a range from 0 to 4294967295 (2^32 − 1) with a unit step of 1. The fields are static
    /// and not readonly, so any code can reassign them for the whole process.
    /// </summary>
    internal sealed class IntegerLimits
    {
        public static long MinimumValue = 0L;
        public static long MaximumValue = 4294967295L;
        public static long UnitValue = 1L;
    }
    /// <summary>
    /// Provider error type for metadata failures; the code and message go unchanged to the
    /// ProviderException constructor.
    /// </summary>
    internal sealed class MetadataException : ProviderException
    {
        public MetadataException(string code, string message) : base(code, message)
        {
        }
    }
    /// <summary>
    /// Bag of independent boolean switches with no behaviour of its own; each starts as false.
    /// </summary>
    internal class TableOptionFlags
    {
        public bool UseCache;
        public bool IsSorted;
        public bool IsFiltered;
        public bool IsEnabled;
        public bool IsReadOnly;
        public bool IsStrict;
        public bool IsVerbose;
        public bool IsRecursive;
    }
    internal class MetadataPlaceholder
    {
    }
    /// <summary>
    /// Data access layer for the metadata tables. It answers SELECTs itself, answers CanExecuteCUD
    /// with ResultInfo.None, and keeps the connection plus the two options that shape column names
    /// and error reporting.
    /// </summary>
    internal class MetadataDataAccess : ProxyIDataAccess, IQueryEvaluation
    {
        /// <summary>
        /// The base receives a null second argument. A connection is stored and read for options
        /// only when it is an IConnectionHost, and such a connection must also be a
        /// ProviderConnection or the cast throws. Any other connection leaves the field null and
        /// both options at their false defaults.
        /// </summary>
        public MetadataDataAccess(IDataConnection dataConnection) : base(dataConnection, null)
        {
            if ((object)dataConnection is IConnectionHost)
            {
                this.connection = (ProviderConnection)dataConnection;
                this.LoadOptions((IConnectionHost)dataConnection);
            }
        }
        /// <summary>
        /// Replaces the stored connection only when the argument is a ProviderConnection, but
        /// reloads options on every call from whatever connection is then stored. A non-provider
        /// argument therefore re-reads the previous connection's settings, or resets both options
        /// to false if no connection is stored.
        /// </summary>
        public void SetConnection(IDataConnection dataConnection)
        {
            if ((object)dataConnection is ProviderConnection)
            {
                this.connection = (ProviderConnection)dataConnection;
            }
            this.LoadOptions(this.connection);
        }
        /// <summary>
        /// The capability answer comes entirely from QueryCapabilityResult built over the given
        /// query.
        /// </summary>
        public IQueryEvaluationResult CanExecute(SQLQuery query)
        {
            return new QueryCapabilityResult(query);
        }
        /// <summary>
        /// Returns a result built from ResultInfo.None for every query, whatever the query
        /// contains.
        /// </summary>
        public IQueryEvaluationResult CanExecuteCUD(SQLQuery query)
        {
            return new QueryEvaluationResult(ResultInfo.None);
        }
        /// <summary>
        /// Can return null when the constructor received a connection that was not an
        /// IConnectionHost and SetConnection has not supplied one. The tables' QueryRows and
        /// ShouldRethrow cast this value and call it.
        /// </summary>
        public IDataConnection GetConnection()
        {
            return this.connection;
        }
        /// <summary>
        /// Only tableName selects the result. columnName is ignored, so all columns of the table
        /// come back. Catalog and schema matter only when this call is the one that creates and
        /// caches the table. An unknown name throws from the factory.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string tableName, string columnName)
        {
            return MetadataDataAccess.GetTable(catalog, schema, tableName, this.options).GetColumnInfos(this);
        }
        /// <summary>
        /// Works in three steps: reject anything but a SELECT, collect the target table's columns
        /// for the result set, then return either an empty schema-only result or rows from the
        /// table's QueryRows. The column map is keyed by the lowercased table name taken from the
        /// select.
        /// </summary>
        public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior)
        {
            SqlParser parser = statement.GetQuery().GetQuery();
            // A statement whose parse has no select clause is rejected with a 400-status error
            // before any table is looked up.
            if (parser.GetSelect() == null)
            {
                throw ErrorResponseFactory.Y(400, ErrorFactory.a("Only SELECT queries can be executed on metadata tables.", new object[0]));
            }
            SqlQueryStatement select = parser.GetSelect();
            SqlTable table = select.GetTable();
            KeyValueMap<string, ColumnInfoCollection> tableColumns = new KeyValueMap<string, ColumnInfoCollection>();
            // Columns are looked up only for a non-empty table name. The map entry is added only
            // when the select also reports a table name; otherwise the result set is initialized
            // with an empty map.
            if (table != null && !StringUtil.IsNullOrEmpty(table.GetName()))
            {
                ColumnInfo[] columns = this.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
                if (!StringUtil.IsNullOrEmpty(select.GetTableName()))
                {
                    tableColumns.x(select.GetTableName().ToLower(), new ColumnInfoCollection(columns));
                }
            }
            // When FlagTests.HasFlag2 holds for behavior, the result carries column info over an
            // empty row list, so no metadata call reaches the connection.
            if (FlagTests.HasFlag2(behavior))
            {
                // This result set is built on the stored connection, which may be null when the
                // constructor was given a connection that is not an IConnectionHost.
                ListResultSet schemaOnly = new ListResultSet(this.connection, select, new ItemList2<ConnectionProperties2>());
                schemaOnly.Initialize(tableColumns);
                return schemaOnly;
            }
            // The same cached table instance serves every connection. Its QueryRows reads filter
            // values from the select and the bound parameters.
            ItemList2<ConnectionProperties2> rows = MetadataDataAccess.GetTable(table.GetCatalog(), table.GetSchema(), table.GetName(), this.options).QueryRows(this, select, parameters);
            ListResultSet result = new ListResultSet(this.connection, select, rows);
            result.Initialize(tableColumns);
            return result;
        }
        /// <summary>
        /// A chained data access in _next gets the first chance to build the statement. A
        /// DataStatement on this connection is the fallback when there is no chain or the chain
        /// returns null.
        /// </summary>
        public override IDataStatement CreateStatement(SQLQuery query)
        {
            IDataStatement dataStatement = null;
            if (this._next != null)
            {
                dataStatement = this._next.CreateStatement(query);
            }
            if (dataStatement == null)
            {
                dataStatement = new DataStatement(this.connection, query);
            }
            return dataStatement;
        }
        /// <summary>
        /// Reads only these two settings, each defaulting to false when the host has no value, and
        /// a null host forces both to false. This options object is the same instance handed to a
        /// table when this access creates it, so later reloads change that table's Options too.
        /// </summary>
        private void LoadOptions(IConnectionHost host)
        {
            if (host != null)
            {
                this.options.ReportMetadataExceptions = host.GetBoolSetting("ReportMetadataExceptions", false);
                this.options.UpperCaseIdentifiers = host.GetBoolSetting("UpperCaseIdentifiers", false);
                return;
            }
            this.options.ReportMetadataExceptions = false;
            this.options.UpperCaseIdentifiers = false;
        }
        /// <summary>
        /// Creates the single shared factory on first use. The unlocked check returns quickly once
        /// the factory is set, and the second check inside the lock stops two racing threads from
        /// each creating a factory.
        /// </summary>
        private static MetadataTableFactory GetFactory()
        {
            if (MetadataDataAccess.factory != null)
            {
                return MetadataDataAccess.factory;
            }
            lock (MetadataDataAccess.SyncRoot)
            {
                if (MetadataDataAccess.factory == null)
                {
                    MetadataDataAccess.factory = new MetadataTableFactory();
                }
            }
            return MetadataDataAccess.factory;
        }
        /// <summary>
        /// Tables are cached for the whole process by name alone, compared with StringUtil.Iq.
        /// Catalog, schema and options are used only when a table is first created, so later
        /// callers get a table that holds its first creator's options object.
        /// </summary>
        private static MetadataTable GetTable(string catalog, string schema, string tableName, MetadataOptions tableOptions)
        {
            MetadataTable found = null;
            // This first scan runs without the lock, over the list as it stands at that moment.
            for (int i = 0; i < MetadataDataAccess.TableCache.tG(); i++)
            {
                MetadataTable cached = MetadataDataAccess.TableCache.yG(i);
                if (cached != null && StringUtil.Iq(cached.TableName, tableName))
                {
                    found = cached;
                    break;
                }
            }
            // The search is repeated under the lock because another thread may have added the same
            // table since the first scan. Creation and Add happen only inside this lock, so each
            // name is added at most once.
            lock (MetadataDataAccess.TableCache)
            {
                for (int j = 0; j < MetadataDataAccess.TableCache.tG(); j++)
                {
                    MetadataTable cached = MetadataDataAccess.TableCache.yG(j);
                    if (cached != null && StringUtil.Iq(cached.TableName, tableName))
                    {
                        found = cached;
                        break;
                    }
                }
                if (found == null)
                {
                    // If the factory throws for an unknown name, the exception leaves the lock and
                    // nothing is added to the cache.
                    found = MetadataDataAccess.GetFactory().CreateTable(catalog, schema, tableName, tableOptions);
                    MetadataDataAccess.TableCache.Add(found);
                }
            }
            return found;
        }
        private static object SyncRoot = new object();
        private static ItemList2<MetadataTable> TableCache = new ItemList2<MetadataTable>();
        private static MetadataTableFactory factory;
        private ProviderConnection connection;
        private MetadataOptions options = new MetadataOptions();
    }
    /// <summary>
    /// Maps a system table name to its MetadataTable subclass, then prepares the new instance for
    /// use.
    /// </summary>
    internal class MetadataTableFactory
    {
        /// <summary>
        /// Names are tested in order with StringUtil.Iq, and two different names both lead to SEI.
        /// A name matching none throws a ProviderException with an empty code and a message naming
        /// the table. For example, 'sys_tables' yields a TablesTable that, after the two trailing
        /// calls, has its six fixed columns plus any configured extras.
        /// </summary>
        public virtual MetadataTable CreateTable(string catalog, string schema, string tableName, MetadataOptions options)
        {
            MetadataTable table;
            if (StringUtil.Iq("sys_catalogs", tableName))
            {
                table = new CatalogsTable();
            }
            else
            {
                if (StringUtil.Iq("sys_schemas", tableName))
                {
                    table = new SchemasTable();
                }
                else
                {
                    if (StringUtil.Iq("sys_tables", tableName))
                    {
                        table = new TablesTable();
                    }
                    else
                    {
                        if (StringUtil.Iq("sys_procedures", tableName))
                        {
                            table = new ProcedureTable();
                        }
                        else
                        {
                            if (StringUtil.Iq("sys_tablecolumns", tableName))
                            {
                                table = new ColumnTable();
                            }
                            else
                            {
                                if (StringUtil.Iq("sys_keycolumns", tableName))
                                {
                                    table = new KeyColumnTable();
                                }
                                else
                                {
                                    if (StringUtil.Iq("sys_primarykeys", tableName))
                                    {
                                        table = new PrimaryKeyTable();
                                    }
                                    else
                                    {
                                        if (StringUtil.Iq("sys_foreignkeys", tableName))
                                        {
                                            table = new ForeignKeyTable();
                                        }
                                        else
                                        {
                                            if (StringUtil.Iq("sys_procedureparameters", tableName))
                                            {
                                                table = new ProcedureParameterTable();
                                            }
                                            else
                                            {
                                                if (StringUtil.Iq("sys_indexes", tableName))
                                                {
                                                    table = new IndexTable();
                                                }
                                                else
                                                {
                                                    if (StringUtil.Iq("sys_connection_properties", tableName) || StringUtil.Iq("sys_connection_props", tableName))
                                                    {
                                                        table = new SEI();
                                                    }
                                                    else
                                                    {
                                                        if (StringUtil.Iq("sys_tableTypes", tableName))
                                                        {
                                                            table = new SEW();
                                                        }
                                                        else
                                                        {
                                                            if (StringUtil.Iq("sys_sqlinfo", tableName))
                                                            {
                                                                table = new SEq();
                                                            }
                                                            else
                                                            {
                                                                if (StringUtil.Iq("sys_querystats", tableName))
                                                                {
                                                                    table = new SEP();
                                                                }
                                                                else
                                                                {
                                                                    if (StringUtil.Iq("sys_syncstatus", tableName))
                                                                    {
                                                                        table = new SEX();
                                                                    }
                                                                    else
                                                                    {
                                                                        if (StringUtil.Iq("sys_identity", tableName))
                                                                        {
                                                                            table = new SEH();
                                                                        }
                                                                        else
                                                                        {
                                                                            if (StringUtil.Iq("sys_options", tableName))
                                                                            {
                                                                                table = new OptionsTable();
                                                                            }
                                                                            else
                                                                            {
                                                                                if (StringUtil.Iq("sys_information", tableName))
                                                                                {
                                                                                    table = new InformationTable();
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (StringUtil.Iq("sys_schema_files", tableName))
                                                                                    {
                                                                                        table = new SchemaFilesTable();
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (StringUtil.Iq("sys_connection_hierarchy", tableName))
                                                                                        {
                                                                                            table = new ConnectionHierarchyTable();
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (StringUtil.Iq("sys_lastresultinfo", tableName))
                                                                                            {
                                                                                                table = new LastResultInfoTable();
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // Unknown names end here, before options are
                                                                                                // applied, so no half-built table is returned or
                                                                                                // cached.
                                                                                                throw new ProviderException("", ErrorFactory.a("The table [{0}] does not exist.", new object[]
                                                                                                                                           {
                                                                                                                                               tableName
                                                                                                                                           }));
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Options must be set before InitializeColumns. Column creation reads
            // UpperCaseIdentifiers, and custom column definitions receive this options object
            // through SetContext.
            table.SetOptions(options);
            table.InitializeColumns();
            return table;
        }
    }
    /// <summary>
    /// Base of every virtual system table. A row has ColumnOffset fixed columns at ordinals 0 to
    /// ColumnOffset − 1, followed by one column per ExtraColumns entry. Subclasses build that
    /// layout and implement QueryRows, while the protected helpers turn WHERE clauses into lookup
    /// values and decide which errors escape.
    /// </summary>
    internal abstract class MetadataTable
    {
        /// <summary>
        /// The name that the shared cache compares against and the factory dispatches on; each
        /// subclass constructor fixes it.
        /// </summary>
        public readonly string TableName;
        /// <summary>
        /// Sized ColumnOffset + ExtraColumns.Length by the subclass InitializeColumns. QueryRows
        /// gives each row's value list this same length.
        /// </summary>
        protected internal ColumnInfo[] Columns;
        /// <summary>
        /// Number of fixed columns, which is also the ordinal of the first extra column.
        /// </summary>
        protected internal int ColumnOffset;
        /// <summary>
        /// Configured extra columns, placed after the fixed ones; an empty array when none are
        /// configured.
        /// </summary>
        protected internal ColumnDefinition[] ExtraColumns;
        /// <summary>
        /// Maps each lowercased column name to its ordinal; built once the Columns array is
        /// complete.
        /// </summary>
        protected internal ColumnIndex ColumnIndex;
        /// <summary>
        /// Starts as a fresh default object and is replaced by SetOptions with the creating
        /// connection's options object.
        /// </summary>
        protected internal MetadataOptions Options;
        /// <summary>
        /// Builds the row list for a select. Subclasses pass caught connection errors to
        /// ShouldRethrow, so a swallowed error yields fewer rows or none instead of an exception.
        /// </summary>
        public abstract ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters);
        protected internal MetadataTable(string tableName)
        {
            this.TableName = tableName;
            this.Options = new MetadataOptions();
        }
        public virtual ColumnInfo[] GetColumnInfos(IDataAccess dataAccess)
        {
            return this.Columns;
        }
        public void SetOptions(MetadataOptions options)
        {
            this.Options = options;
        }
        /// <summary>
        /// Subclasses must set ColumnOffset, ExtraColumns and Columns before calling this. It
        /// creates each extra column's info at ordinal offset + i, then indexes all columns. For
        /// example, offset 6 with two extras fills ordinals 6 and 7 of an eight-slot array.
        /// </summary>
        public virtual void InitializeColumns()
        {
            int offset = this.ColumnOffset;
            for (int i = 0; i < this.ExtraColumns.Length; i++)
            {
                this.Columns[offset + i] = this.ExtraColumns[i].CreateColumnInfo(offset + i, this.TableName);
            }
            // The index is built only after every slot is filled, because BuildColumnIndex reads
            // every column's name.
            this.ColumnIndex = this.BuildColumnIndex(this.Columns);
        }
        /// <summary>
        /// Reads the configured string array for the given option through AppConfig.l. No
        /// configuration gives an empty array, so a table without customization has no extra
        /// columns.
        /// </summary>
        protected internal ColumnDefinition[] LoadCustomColumns(DbOptions option)
        {
            string[] entries = AppConfig.l.GetConfigAsStringArray(option);
            if (entries == null)
            {
                return new ColumnDefinition[0];
            }
            // One definition per configured entry, kept in configuration order; that order fixes
            // the extra columns' ordinals.
            ColumnDefinition[] definitions = new ColumnDefinition[entries.Length];
            for (int i = 0; i < entries.Length; i++)
            {
                string entry = entries[i];
                // Each entry must contain '='. The text before the first '=' becomes the column
                // name and the text after it the alias, both trimmed. One malformed entry fails
                // the whole load with a ParseReference error, and with it the creation of the
                // table.
                int separator = entry.IndexOf('=');
                if (separator > -1)
                {
                    string name = StringSlicer.T(entry, 0, separator).Trim();
                    string alias = StringSlicer.T(entry, separator + 1).Trim();
                    definitions[i] = new ColumnDefinition(name, alias);
                    // Each definition receives this table's options object, which is why the
                    // factory must call SetOptions first.
                    definitions[i].SetContext(this.Options);
                }
                else
                {
                    throw new ProviderException("ParseReference", ErrorFactory.a("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
                }
            }
            return definitions;
        }
        /// <summary>
        /// For each extra column at ordinal offset + i, the value handed to row.S is the item's
        /// extra info looked up by the column alias. When there is no extra-info source, the alias
        /// text itself is used. Does nothing when ExtraColumns was never set.
        /// </summary>
        protected internal void FillExtraInfo(ObjectList row, IExtraInfo extraInfo)
        {
            if (this.ExtraColumns != null)
            {
                int offset = this.ColumnOffset;
                for (int i = 0; i < this.ExtraColumns.Length; i++)
                {
                    ColumnDefinition definition = this.ExtraColumns[i];
                    if (extraInfo != null)
                    {
                        row.S(offset + i, extraInfo.GetExtraInfo(definition.ColumnAlias));
                    }
                    else
                    {
                        row.S(offset + i, definition.ColumnAlias);
                    }
                }
            }
        }
        /// <summary>
        /// Text column like CreateStringColumn, but it carries the extra-info pair IsPseudoColumn =
        /// true. Every name argument goes through StringUtil.ax when UpperCaseIdentifiers is set;
        /// the table name and column name are each passed twice.
        /// </summary>
        protected internal ColumnInfo CreatePseudoColumn(int ordinal, string columnName, int length)
        {
            ItemList2<string> extraInfo = new ItemList2<string>(2);
            extraInfo.Add("IsPseudoColumn");
            extraInfo.Add("true");
            return new MetaInfo(ordinal, this.Options.UpperCaseIdentifiers ? StringUtil.ax("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.ax("GoogleAnalytics") : "GoogleAnalytics", this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, 16, 0, length, length, 0, false, false, false, true, true, false, false, null, null, extraInfo);
        }
        /// <summary>
        /// Text column of the given length; the length is passed twice, and all name arguments
        /// follow the UpperCaseIdentifiers rule.
        /// </summary>
        protected internal ColumnInfo CreateStringColumn(int ordinal, string columnName, int length)
        {
            return new MetaInfo(ordinal, this.Options.UpperCaseIdentifiers ? StringUtil.ax("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.ax("GoogleAnalytics") : "GoogleAnalytics", this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, 16, 0, length, length, 0, false, false, false, true, true, false, false, null, null, null);
        }
        /// <summary>
        /// Integer column; unlike the text helpers it takes no length and always passes the size
        /// arguments 4 and 10.
        /// </summary>
        protected internal ColumnInfo CreateIntegerColumn(int ordinal, string columnName)
        {
            return new MetaInfo(ordinal, this.Options.UpperCaseIdentifiers ? StringUtil.ax("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.ax("GoogleAnalytics") : "GoogleAnalytics", this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, 11, 0, 4, 10, 0, false, false, false, true, true, false, false, null, null, null);
        }
        /// <summary>
        /// Boolean column with fixed size arguments 2 and 5, following the same naming rule as the
        /// other helpers.
        /// </summary>
        protected internal ColumnInfo CreateBooleanColumn(int ordinal, string columnName)
        {
            return new MetaInfo(ordinal, this.Options.UpperCaseIdentifiers ? StringUtil.ax("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.ax("GoogleAnalytics") : "GoogleAnalytics", this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, 10, 0, 2, 5, 0, false, false, false, true, true, false, false, null, null, null);
        }
        /// <summary>
        /// Date-time column with fixed size arguments 8 and 19.
        /// </summary>
        protected internal ColumnInfo CreateDateTimeColumn(int ordinal, string columnName)
        {
            return new MetaInfo(ordinal, this.Options.UpperCaseIdentifiers ? StringUtil.ax("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.ax("GoogleAnalytics") : "GoogleAnalytics", this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, 12, 0, 8, 19, 0, false, false, false, true, true, false, false, null, null, null);
        }
        /// <summary>
        /// Same as CreateColumn with isPseudo false, so the column carries no extra info.
        /// TablesTable uses it for IsUpdateable.
        /// </summary>
        protected internal ColumnInfo CreateDefaultColumn(int ordinal, string columnName)
        {
            return this.CreateColumn(ordinal, columnName, false);
        }
        /// <summary>
        /// Pseudo columns get the IsPseudoColumn = true extra-info pair; otherwise extra info is
        /// null. The type arguments are fixed and do not depend on isPseudo.
        /// </summary>
        protected internal ColumnInfo CreateColumn(int ordinal, string columnName, bool isPseudo)
        {
            ItemList2<string> extraInfo = null;
            if (isPseudo)
            {
                extraInfo = new ItemList2<string>();
                extraInfo.Add("IsPseudoColumn");
                extraInfo.Add("true");
            }
            return new MetaInfo(ordinal, this.Options.UpperCaseIdentifiers ? StringUtil.ax("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.ax("GoogleAnalytics") : "GoogleAnalytics", this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, 3, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, extraInfo);
        }
        /// <summary>
        /// Float column; its size arguments differ from those of the integer and text helpers.
        /// </summary>
        protected internal ColumnInfo CreateFloatColumn(int ordinal, string columnName)
        {
            return new MetaInfo(ordinal, this.Options.UpperCaseIdentifiers ? StringUtil.ax("EvdeFen") : "EvdeFen", this.Options.UpperCaseIdentifiers ? StringUtil.ax("GoogleAnalytics") : "GoogleAnalytics", this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(this.TableName) : this.TableName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, this.Options.UpperCaseIdentifiers ? StringUtil.ax(columnName) : columnName, 6, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);
        }
        /// <summary>
        /// Keys are column names lowercased with ToLower, and values are array positions boxed as
        /// object. Lookups through this index must therefore use lowercased names.
        /// </summary>
        protected internal ColumnIndex BuildColumnIndex(ColumnInfo[] columns)
        {
            ColumnIndex index = new ColumnIndex();
            for (int i = 0; i < columns.Length; i++)
            {
                index.Y(columns[i].GetColumnName().ToLower(), (object)i);
            }
            return index;
        }
        /// <summary>
        /// Looks first for a LIKE-only value. When there is none, EscapedValue is the plain
        /// LIKE-or-EQUAL value and FilterValue stays null. When there is one, FilterValue keeps it
        /// raw and EscapedValue comes from StringUtil.Cn applied with LikeWildcards and a
        /// backslash.
        /// </summary>
        protected internal MetadataTable.FilterResult ResolveFilter(SqlQueryStatement statement, string columnName, QueryParameterCollection parameters)
        {
            MetadataTable.FilterResult result = new MetadataTable.FilterResult();
            result.FilterValue = this.GetFilterValueCore(statement, columnName, parameters, true);
            TextBuffer buffer = new TextBuffer();
            if (result.FilterValue == null)
            {
                result.EscapedValue = this.GetFilterValue(statement, columnName, parameters);
            }
            else
            {
                // EscapedValue is null when StringUtil.am returns true; otherwise it is the text
                // that am left in the buffer.
                result.EscapedValue = StringUtil.am(StringUtil.Cn(result.FilterValue, MetadataTable.LikeWildcards, '\\'), buffer) ? null : buffer.ToString();
            }
            return result;
        }
        /// <summary>
        /// Single value for columnName from a LIKE or EQUAL comparison. Returns null when there is
        /// no such comparison or the WHERE clause is not all AND.
        /// </summary>
        protected internal string GetFilterValue(SqlQueryStatement statement, string columnName, QueryParameterCollection parameters)
        {
            return this.GetFilterValueCore(statement, columnName, parameters, false);
        }
        /// <summary>
        /// Returns null at once unless every logical operator in the criteria is AND, because only
        /// then does one comparison constrain the whole result. The requested name is swapped for
        /// the select-list item that StringSlicer.o accepts by alias or column name.
        /// </summary>
        protected internal string GetFilterValueCore(SqlQueryStatement statement, string columnName, QueryParameterCollection parameters, bool likeOnly)
        {
            if (!this.UsesOnlyOperator(statement.GetCriteria(), SqlLogicalOperator.And))
            {
                return null;
            }
            string name = columnName;
            string alias = columnName;
            SqlCollection<SqlColumn> columns = statement.GetColumns();
            foreach (SqlColumn column in columns)
            {
                if (StringSlicer.o(columnName, column.GetAlias()) || StringSlicer.o(columnName, column.GetColumnName()))
                {
                    name = column.GetColumnName();
                    alias = column.GetAlias();
                    break;
                }
            }

            // The criteria are searched first by the item's column name. Only if that finds
            // nothing and StringSlicer.o rejects the name against the alias is the alias searched
            // as well.
            string value = this.GetCriteriaValue(statement, name, parameters, likeOnly);
            if (value == null && !StringSlicer.o(name, alias))
            {
                return this.GetCriteriaValue(statement, alias, parameters, likeOnly);
            }
            return value;
        }
        /// <summary>
        /// Turns every expression that ProviderHelpers.FindColumnExpressions finds for the column
        /// into a string; no AND/OR check is made here. Parameter references are resolved from
        /// parameters and other expressions are evaluated. Returns null when the column is absent,
        /// and a parameter missing from the collection raises a 400-status error.
        /// </summary>
        protected internal string[] GetFilterValues(SqlQueryStatement statement, string columnName, QueryParameterCollection parameters)
        {
            SqlExpression[] expressions = ProviderHelpers.FindColumnExpressions(statement.GetCriteria(), columnName);
            if (expressions == null || expressions.Length == 0)
            {
                return null;
            }
            string[] values = new string[expressions.Length];
            for (int i = 0; i < expressions.Length; i++)
            {
                // TableNameParser.i picks out the parameter references; those are cast to
                // SqlValueExpression to read the parameter name.
                if (TableNameParser.i(expressions[i]))
                {
                    QueryParameter parameter = ProviderHelpers.FindParameterByName(parameters, ((SqlValueExpression)expressions[i]).GetParameterName());
                    if (parameter == null)
                    {
                        throw ErrorResponseFactory.Y(400, ErrorFactory.a("Parameter {0} was not found in the parameter collection.", new object[]
                                                                                                           {
                                                                                                               ((SqlValueExpression)expressions[i]).GetParameterName()
                                                                                                           }));
                    }
                    values[i] = parameter.GetValueAsString();
                }
                else
                {
                    SqlValue value = expressions[i].Evaluate();
                    if (value.GetValueType() == SqlValueType.NULL)
                    {
                        values[i] = null;
                    }
                    values[i] = value.GetValueAsString((string)null);
                }
            }
            return values;
        }
        /// <summary>
        /// Multi-value form. An all-AND clause yields the first comparison on the column, with all
        /// items for IN. An all-OR clause yields every value, but only if each leaf compares this
        /// column by IN, EQUAL or LIKE. Any mix of AND and OR gives null. For example, SchemaName =
        /// 's' OR SchemaName = 't' gives ['s','t'], while SchemaName = 's' OR TableName = 't' gives
        /// null.
        /// </summary>
        protected internal string[] GetFilterValueArray(SqlQueryStatement statement, string columnName, QueryParameterCollection parameters)
        {
            ItemList2<SqlExpression> expressions = null;
            // A clause with no logical operator passes this test, so a lone comparison takes the
            // AND path.
            if (this.UsesOnlyOperator(statement.GetCriteria(), SqlLogicalOperator.And))
            {
                expressions = this.CollectAndValues(statement.GetCriteria(), columnName);
            }
            else
            {
                if (this.UsesOnlyOperator(statement.GetCriteria(), SqlLogicalOperator.Or))
                {
                    expressions = this.CollectOrValues(statement.GetCriteria(), columnName);
                }
            }
            // Null or an empty list means no filter; CombineKeys then uses a single null in this
            // position.
            if (expressions == null || expressions.tG() == 0)
            {
                return null;
            }
            string[] values = new string[expressions.tG()];
            for (int i = 0; i < expressions.tG(); i++)
            {
                if (TableNameParser.i(expressions.yG(i)))
                {
                    QueryParameter parameter = ProviderHelpers.FindParameterByName(parameters, ((SqlValueExpression)expressions.yG(i)).GetParameterName());
                    if (parameter == null)
                    {
                        throw ErrorResponseFactory.Y(400, ErrorFactory.a("Parameter {0} was not found in the parameter collection.", new object[]
                                                                                                           {
                                                                                                               ((SqlValueExpression)expressions.yG(i)).GetParameterName()
                                                                                                           }));
                    }
                    values[i] = parameter.GetValueAsString();
                }
                else
                {
                    SqlValue value = expressions.yG(i).Evaluate();
                    if (value.GetValueType() == SqlValueType.NULL)
                    {
                        values[i] = null;
                    }
                    values[i] = value.GetValueAsString((string)null);
                }
            }
            return values;
        }
        /// <summary>
        /// Cartesian product of the three lists in catalog, schema, table order, with catalog
        /// varying slowest. A null or empty list becomes one null entry, so it neither drops
        /// combinations nor filters. For example, catalogs ['c1','c2'], null schemas and tables
        /// ['t1','t2','t3'] give six keys, from [c1, null, t1] to [c2, null, t3].
        /// </summary>
        protected internal ItemList2<string[]> CombineKeys(string[] catalogs, string[] schemas, string[] tables)
        {
            if (catalogs == null || catalogs.Length == 0)
            {
                catalogs = new string[1];
            }
            if (schemas == null || schemas.Length == 0)
            {
                schemas = new string[1];
            }
            if (tables == null || tables.Length == 0)
            {
                tables = new string[1];
            }
            ItemList2<string[]> keys = new ItemList2<string[]>();
            for (int i = 0; i < catalogs.Length; i++)
            {
                for (int j = 0; j < schemas.Length; j++)
                {
                    for (int k = 0; k < tables.Length; k++)
                    {
                        keys.Add(new string[]
                              {
                                  catalogs[i],
                                  schemas[j],
                                  tables[k]
                              });
                    }
                }
            }
            return keys;
        }
        /// <summary>
        /// Decides whether a caught error escapes QueryRows. EngineException always escapes.
        /// Otherwise the connection's ReportMetadataExceptions setting is read afresh; when it is
        /// false, the error is logged through LogEvent and the caller carries on with partial or
        /// empty rows. dataAccess must be a MetadataDataAccess holding a ProviderConnection, or the
        /// casts throw.
        /// </summary>
        protected internal bool ShouldRethrow(IDataAccess dataAccess, Exception exception)
        {
            if ((object)exception is EngineException)
            {
                return true;
            }
            ProviderConnection connection = (ProviderConnection)((MetadataDataAccess)dataAccess).GetConnection();
            if (connection.GetBoolSetting("ReportMetadataExceptions", false))
            {
                return true;
            }
            connection.LogEvent(1, LogEntry2.SqlTransaction, ExceptionMessages.J(exception), new object[0]);
            return false;
        }
        /// <summary>
        /// Maps an internal type code to another code. -99 and any code not listed map to 12. For
        /// example, 11 gives 4, 3 gives -7, and both 16 and 13 give 12.
        /// </summary>
        protected internal int ToSqlType(int dataType)
        {
            if (dataType != -99)
            {
                switch (dataType)
                {
                case 16:
                    return 12;
                case 3:
                    return -7;
                case 2:
                    return -6;
                case 10:
                    return 5;
                case 11:
                    return 4;
                case 12:
                    return -5;
                case 15:
                    return 7;
                case 8:
                    return 8;
                case 21:
                    return 2;
                case 7:
                    return 3;
                case 1:
                    return -3;
                case 17:
                    return 92;
                case 5:
                    return 91;
                case 6:
                    return 93;
                case 9:
                    return -11;
                case 13:
                    return 12;
                }
            }
            return 12;
        }
        /// <summary>
        /// With likeOnly, only a LIKE comparison counts; otherwise LIKE or EQUAL. A parameter
        /// reference becomes the bound value as a string, or a 400-status error if the parameter is
        /// missing. A literal is evaluated, and an SQL NULL literal yields null, the same as having
        /// no comparison.
        /// </summary>
        private string GetCriteriaValue(SqlQueryStatement statement, string columnName, QueryParameterCollection parameters, bool likeOnly)
        {
            SqlExpression expression = ProviderHelpers.FindCriteriaValue(statement.GetCriteria(), columnName, likeOnly ? new ComparisonType[]
                                                           {
                                                               ComparisonType.LIKE
                                                           } : new ComparisonType[]
                                                               {
                                                                   ComparisonType.LIKE,
                                                                   ComparisonType.EQUAL
                                                               });
            if (expression == null)
            {
                return null;
            }
            if (TableNameParser.i(expression))
            {
                QueryParameter parameter = ProviderHelpers.FindParameterByName(parameters, ((SqlValueExpression)expression).GetParameterName());
                if (parameter == null)
                {
                    throw ErrorResponseFactory.Y(400, ErrorFactory.a("Parameter {0} was not found in the parameter collection.", new object[]
                                                                                                       {
                                                                                                           ((SqlValueExpression)expression).GetParameterName()
                                                                                                       }));
                }
                return parameter.GetValueAsString();
            }
            SqlValue value = expression.Evaluate();
            if (value.GetValueType() == SqlValueType.NULL)
            {
                return null;
            }
            return value.GetValueAsString((string)null);
        }
        /// <summary>
        /// Works through the tree from a pending list, queuing both children of every SqlCondition.
        /// The first SqlCriteria whose left side is a general column named columnName and whose
        /// operator is IN, EQUAL or LIKE ends the search. Comparisons on other columns or with
        /// other operators are passed over; null means no match.
        /// </summary>
        private ItemList2<SqlExpression> CollectAndValues(SqlConditionNode node, string columnName)
        {
            ItemList<SqlExpression> pending = new ItemList<SqlExpression>();
            pending.Add((object)node);
            ItemList2<SqlExpression> values = new ItemList2<SqlExpression>();
            while (pending.Y() > 0)
            {
                SqlExpression current = pending.a(0);
                if ((object)current is SqlCriteria)
                {
                    SqlCriteria criteria = (SqlCriteria)current;
                    if ((object)criteria.GetLeft() is SqlGeneralColumn && StringUtil.Iq(columnName, ((SqlGeneralColumn)criteria.GetLeft()).GetColumnName()))
                    {
                        if (criteria.GetOperator() == ComparisonType.IN)
                        {
                            // The right side of an IN must be an SqlExpressionList; any other
                            // shape fails this cast. Every list item becomes one value.
                            SqlExpression[] list = ((SqlExpressionList)criteria.GetRight()).GetExprList();
                            for (int i = 0; i < list.Length; i++)
                            {
                                values.Add(list[i]);
                            }
                            return values;
                        }
                        if (criteria.GetOperator() == ComparisonType.EQUAL || criteria.GetOperator() == ComparisonType.LIKE)
                        {
                            values.Add(criteria.GetRight());
                            return values;
                        }
                    }
                }
                else
                {
                    if ((object)current is SqlCondition)
                    {
                        SqlCondition condition = (SqlCondition)current;
                        pending.Add((object)condition.GetLeft());
                        pending.Add((object)condition.GetRight());
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Succeeds only if every leaf constrains columnName with IN, EQUAL or LIKE, and then
        /// returns all their values in visiting order. A leaf on another column, another operator,
        /// or a node that is neither SqlCriteria nor SqlCondition makes the whole result null,
        /// because such a branch would admit rows these values do not cover.
        /// </summary>
        private ItemList2<SqlExpression> CollectOrValues(SqlConditionNode node, string columnName)
        {
            ItemList<SqlExpression> pending = new ItemList<SqlExpression>();
            pending.Add((object)node);
            ItemList2<SqlExpression> values = new ItemList2<SqlExpression>();
            while (pending.Y() > 0)
            {
                SqlExpression current = pending.a(0);
                if ((object)current is SqlCriteria)
                {
                    SqlCriteria criteria = (SqlCriteria)current;
                    if ((object)criteria.GetLeft() is SqlGeneralColumn && StringUtil.Iq(columnName, ((SqlGeneralColumn)criteria.GetLeft()).GetColumnName()))
                    {
                        if (criteria.GetOperator() == ComparisonType.IN)
                        {
                            SqlExpression[] list = ((SqlExpressionList)criteria.GetRight()).GetExprList();
                            for (int i = 0; i < list.Length; i++)
                            {
                                values.Add(list[i]);
                            }
                        }
                        else
                        {
                            if (criteria.GetOperator() == ComparisonType.EQUAL || criteria.GetOperator() == ComparisonType.LIKE)
                            {
                                values.Add(criteria.GetRight());
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if ((object)current is SqlCondition)
                    {
                        SqlCondition condition = (SqlCondition)current;
                        pending.Add((object)condition.GetLeft());
                        pending.Add((object)condition.GetRight());
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return values;
        }
        /// <summary>
        /// True when every SqlCondition in the tree uses logicalOperator. Comparison leaves are not
        /// checked, so a clause with no SqlCondition at all counts as true for both AND and OR.
        /// </summary>
        private bool UsesOnlyOperator(SqlConditionNode node, SqlLogicalOperator logicalOperator)
        {
            ItemList<SqlExpression> pending = new ItemList<SqlExpression>();
            pending.Add((object)node);
            while (pending.Y() > 0)
            {
                SqlExpression current = pending.a(0);
                if ((object)current is SqlCondition)
                {
                    SqlCondition condition = (SqlCondition)current;
                    if (condition.GetLogicOp() != logicalOperator)
                    {
                        return false;
                    }
                    pending.Add((object)condition.GetLeft());
                    pending.Add((object)condition.GetRight());
                }
            }
            return true;
        }
        /// <summary>
        /// Pair produced by ResolveFilter: FilterValue is the raw LIKE value or null, and
        /// EscapedValue is the value to pass on.
        /// </summary>
        public sealed class FilterResult
        {
            public string FilterValue;
            public string EscapedValue;
        }
        /// <summary>
        /// Characters treated as LIKE pattern syntax, including the backslash that ResolveFilter
        /// uses as its escape character.
        /// </summary>
        private static char[] LikeWildcards = new char[]
                                  {
                                      '%',
                                      '_',
                                      '^',
                                      '[',
                                      ']',
                                      '\\'
                                  };
    }
    /// <summary>
    /// One row per catalog the connection returns, with no filtering on the WHERE clause.
    /// </summary>
    internal sealed class CatalogsTable : MetadataTable
    {
        /// <summary>
        /// Never assigned, so it keeps the default 0, the position of the only fixed column.
        /// </summary>
        public static readonly int CatalogNameIndex;
        static CatalogsTable()
        {
        }
        public CatalogsTable() : base("sys_catalogs")
        {
        }
        public override void InitializeColumns()
        {
            // One fixed column, so any extra columns start at ordinal 1.
            this.ColumnOffset = 1;
            this.ExtraColumns = this.LoadCustomColumns(DbOptions.CustomizedSysCatalogs);
            this.Columns = new ColumnInfo[this.ColumnOffset + this.ExtraColumns.Length];
            this.Columns[CatalogsTable.CatalogNameIndex] = this.CreateStringColumn(CatalogsTable.CatalogNameIndex, "CatalogName", 255);
            base.InitializeColumns();
        }
        /// <summary>
        /// Fetches all catalogs. A swallowed error leaves catalogs null and the result empty. Each
        /// row's value list has one slot per column; the catalog name goes in slot 0, and the extra
        /// columns read from the CatalogInfo itself.
        /// </summary>
        public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            CatalogInfo[] catalogs = null;
            try
            {
                catalogs = ((ProviderConnection)((MetadataDataAccess)dataAccess).GetConnection()).GetCatalogs();
            }
            catch (Exception ex)
            {
                if (this.ShouldRethrow(dataAccess, ex))
                {
                    throw;
                }
            }
            ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
            if (catalogs != null)
            {
                foreach (CatalogInfo catalog in catalogs)
                {
                    ObjectList values = new ObjectList(this.Columns.Length);
                    values.D(this.Columns.Length);
                    values.S(CatalogsTable.CatalogNameIndex, catalog.GetCatalogName());
                    this.FillExtraInfo(values, catalog);
                    // Each row is wrapped with this table's shared ColumnIndex; the empty string
                    // and false arguments are the same for every table here.
                    ConnectionProperties2 row = new MirorelItemView(new DataItem("", new MirorelItem(false, this.ColumnIndex, values, (ObjectList)null)), true);
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
    /// <summary>
    /// One row per schema, optionally narrowed to one catalog value.
    /// </summary>
    internal sealed class SchemasTable : MetadataTable
    {
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
        public SchemasTable() : base("sys_schemas")
        {
        }
        public override void InitializeColumns()
        {
            // Two fixed columns at ordinals 0 and 1, so any extra columns start at 2.
            this.ColumnOffset = 2;
            this.ExtraColumns = this.LoadCustomColumns(DbOptions.CustomizedSysSchemas);
            this.Columns = new ColumnInfo[this.ColumnOffset + this.ExtraColumns.Length];
            this.Columns[SchemasTable.CatalogNameIndex] = this.CreateStringColumn(SchemasTable.CatalogNameIndex, "CatalogName", 255);
            this.Columns[SchemasTable.SchemaNameIndex] = this.CreateStringColumn(SchemasTable.SchemaNameIndex, "SchemaName", 255);
            base.InitializeColumns();
        }
        public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            SchemaInfo[] schemas = null;
            try
            {
                // The catalog filter comes from a LIKE or EQUAL on CatalogName in an all-AND
                // clause; otherwise null is passed to GetSchemas.
                string catalog = this.GetFilterValue(statement, "CatalogName", parameters);
                schemas = ((ProviderConnection)((MetadataDataAccess)dataAccess).GetConnection()).GetSchemas(catalog);
            }
            catch (Exception ex)
            {
                if (this.ShouldRethrow(dataAccess, ex))
                {
                    throw;
                }
            }
            ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
            if (schemas != null)
            {
                foreach (SchemaInfo schema in schemas)
                {
                    ObjectList values = new ObjectList(this.Columns.Length);
                    values.D(this.Columns.Length);
                    values.S(SchemasTable.CatalogNameIndex, schema.GetCatalogName());
                    values.S(SchemasTable.SchemaNameIndex, schema.GetSchemaName());
                    // Extra columns read their values from the SchemaInfo by alias.
                    this.FillExtraInfo(values, schema);
                    ConnectionProperties2 row = new MirorelItemView(new DataItem("", new MirorelItem(false, this.ColumnIndex, values, (ObjectList)null)), true);
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
    /// <summary>
    /// One row per table or view, filtered by catalog, schema, name and type taken from the WHERE
    /// clause.
    /// </summary>
    internal sealed class TablesTable : MetadataTable
    {
        public static readonly int CatalogNameIndex;
        public static readonly int SchemaNameIndex;
        public static readonly int TableNameIndex;
        public static readonly int TableTypeIndex;
        public static readonly int DescriptionIndex;
        public static readonly int IsUpdateableIndex;
        /// <summary>
        /// Fixes the six fixed-column ordinals 0 to 5 that InitializeColumns and QueryRows both
        /// rely on.
        /// </summary>
        static TablesTable()
        {
            TablesTable.CatalogNameIndex = 0;
            TablesTable.SchemaNameIndex = 1;
            TablesTable.TableNameIndex = 2;
            TablesTable.TableTypeIndex = 3;
            TablesTable.DescriptionIndex = 4;
            TablesTable.IsUpdateableIndex = 5;
        }
        public TablesTable() : base("sys_tables")
        {
        }
        public override void InitializeColumns()
        {
            // Six fixed columns, so any extra columns start at ordinal 6.
            this.ColumnOffset = 6;
            this.ExtraColumns = this.LoadCustomColumns(DbOptions.CustomizedSysTables);
            this.Columns = new ColumnInfo[this.ColumnOffset + this.ExtraColumns.Length];
            this.Columns[TablesTable.CatalogNameIndex] = this.CreateStringColumn(TablesTable.CatalogNameIndex, "CatalogName", 255);
            this.Columns[TablesTable.SchemaNameIndex] = this.CreateStringColumn(TablesTable.SchemaNameIndex, "SchemaName", 255);
            this.Columns[TablesTable.TableNameIndex] = this.CreateStringColumn(TablesTable.TableNameIndex, "TableName", 512);
            this.Columns[TablesTable.TableTypeIndex] = this.CreateStringColumn(TablesTable.TableTypeIndex, "TableType", 512);
            this.Columns[TablesTable.DescriptionIndex] = this.CreateStringColumn(TablesTable.DescriptionIndex, "Description", 512);
            // IsUpdateable uses the default column helper rather than the boolean one, and is
            // filled with the strings 'true' or 'false'.
            this.Columns[TablesTable.IsUpdateableIndex] = this.CreateDefaultColumn(TablesTable.IsUpdateableIndex, "IsUpdateable");
            base.InitializeColumns();
        }
        /// <summary>
        /// Gathers filter values, expands them into catalog/schema/name keys, queries the
        /// connection once per key and turns each TableInfo into a row. A failure on one key is
        /// logged and skipped unless ShouldRethrow says otherwise, so the remaining keys still
        /// contribute rows.
        /// </summary>
        public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            ProviderConnection connection = (ProviderConnection)((MetadataDataAccess)dataAccess).GetConnection();
            // When QueryFullMetadataContains reports 'Tables' for this connection, each of the
            // three filters is reduced to one value, possibly null, from an all-AND clause.
            // Otherwise the IN and OR forms can give several values each.
            bool singleValues = ProviderHelpers.QueryFullMetadataContains(connection, "Tables");
            string[] catalogs = singleValues ? new string[]
                                  {
                                      this.GetFilterValue(statement, "CatalogName", parameters)
                                  } : this.GetFilterValueArray(statement, "CatalogName", parameters);
            string[] schemas = singleValues ? new string[]
                                  {
                                      this.GetFilterValue(statement, "SchemaName", parameters)
                                  } : this.GetFilterValueArray(statement, "SchemaName", parameters);
            string[] tableNames = singleValues ? new string[]
                                  {
                                      this.GetFilterValue(statement, "TableName", parameters)
                                  } : this.GetFilterValueArray(statement, "TableName", parameters);
            // Table types use GetFilterValues, so every comparison on TableType counts and no
            // AND/OR check applies; null means no type filter.
            string[] tableTypes = this.GetFilterValues(statement, "TableType", parameters);
            ReadFlags flags = new ReadFlags();
            // AllowNull follows the connection's ExpandCatalogSchemas option, default true.
            // Suppressed follows the SortTables configuration, default true. The other flags are
            // the same for every query.
            flags.AllowNull = connection.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
            flags.Cacheable = false;
            flags.Required = true;
            flags.Enabled = true;
            flags.Suppressed = AppConfig.l.GetConfigAsBoolean(DbOptions.SortTables, true);
            TableInfoCollection tables = new TableInfoCollection();
            // For example, two catalog values and no schema or name filter give two keys, [c1,
            // null, null] and [c2, null, null], and so two QueryTables calls.
            ItemList2<string[]> keys = this.CombineKeys(catalogs, schemas, tableNames);
            for (int i = 0; i < keys.tG(); i++)
            {
                string[] key = keys.yG(i);
                try
                {
                    // Each key's result is passed to tables.S, so rows for all keys end up in one
                    // collection in key order.
                    tables.S(connection.QueryTables(key[0], key[1], key[2], tableTypes, flags));
                }
                catch (Exception ex)
                {
                    if (this.ShouldRethrow(dataAccess, ex))
                    {
                        throw;
                    }
                }
            }
            // If no tables remain after all keys, including when every key failed and was
            // swallowed, an empty row list is returned.
            if (tables.Y() == 0)
            {
                return new ItemList2<ConnectionProperties2>();
            }
            ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
            for (int j = 0; j < tables.Y(); j++)
            {
                TableInfo info = tables.GetAt(j);
                ObjectList values = new ObjectList(this.Columns.Length);
                values.D(this.Columns.Length);
                values.S(TablesTable.CatalogNameIndex, info.GetCatalogName());
                values.S(TablesTable.SchemaNameIndex, info.GetSchemaName());
                values.S(TablesTable.TableNameIndex, info.GetTableName());
                values.S(TablesTable.TableTypeIndex, info.GetTableType());
                values.S(TablesTable.DescriptionIndex, info.GetRemark());
                // IsUpdateable is derived rather than read directly; see GetIsUpdateable.
                values.S(TablesTable.IsUpdateableIndex, TablesTable.GetIsUpdateable(info, info.GetTableType()));
                this.FillExtraInfo(values, info);
                ConnectionProperties2 row = new MirorelItemView(new DataItem("", new MirorelItem(false, this.ColumnIndex, values, (ObjectList)null)), true);
                rows.Add(row);
            }
            return rows;
        }
        /// <summary>
        /// The default is false when the type passes StringUtil.Iq against 'VIEW', and true
        /// otherwise. The table's 'IsUpdateable' extra info, read through StringUtil.Id with that
        /// default, decides the final string. An empty tableType falls back to the table's own
        /// type, which is also what the caller here passes.
        /// </summary>
        private static string GetIsUpdateable(TableInfo table, string tableType)
        {
            if (StringUtil.IsNullOrEmpty(tableType))
            {
                tableType = table.GetTableType();
            }
            bool defaultValue;
            if (StringUtil.Iq("VIEW", tableType))
            {
                defaultValue = false;
            }
            else
            {
                defaultValue = true;
            }
            if (!StringUtil.Id(table.GetExtraInfo("IsUpdateable"), defaultValue))
            {
                return "false";
            }
            return "true";
        }
    }
}
