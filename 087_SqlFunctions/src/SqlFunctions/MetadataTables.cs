/*
 * Serves a set of virtual metadata tables, selected by name, to SELECT queries.
 * MetadataDataAccess.ExecuteQuery parses the statement and gets a MetadataTable from a static
 * cache. MetadataTableFactory creates a missing table, and FetchRows on that table supplies the
 * rows, which are wrapped in a QueryResultSet. Cached tables are shared by every
 * MetadataDataAccess instance and are matched on table name and a copy of two option flags. A
 * table must have SetOptions and then Initialize called before use, so that its column infos and
 * name index exist. FetchRows reads filter values from the WHERE criteria through base-class
 * helpers and asks the connection for catalogs, schemas, tables, procedures or columns.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Holds three public static long values as mutable fields rather than constants, so any code
    /// in the assembly can read or reassign them.
    /// </summary>
    internal sealed class NumericConstants
    {
        // Fields
        public static long Zero = (long)0x0;
        /// <summary>
        /// 0xffffffff is 4294967295, the largest unsigned 32-bit value, which a long holds without
        /// any change of sign.
        /// </summary>
        public static long MaxUInt32 = (long)0xffffffff;
        public static long One = (long)0x1;
    }

    /// <summary>
    /// A ProviderException subtype that passes its code and message unchanged to the base
    /// constructor and adds no state of its own.
    /// </summary>
    internal sealed class MetadataException : ProviderException
    {
        // Methods
        public MetadataException(string code, string message)
           : base(code, message)
        {

        }
    }

    /// <summary>
    /// Eight independent bool fields, each false until something sets it; the type has no methods.
    /// </summary>
    internal class MetadataFlags
    {
        // Fields
        public bool ReportsCatalog;
        public bool ReportsSchema;
        public bool ReportsTable;
        public bool ReportsColumn;
        public bool ReportsProcedure;
        public bool ReportsKey;
        public bool ReportsIndex;
        public bool ReportsParameter;
    }
    internal class MetadataPlaceholder
    {
    }
    /// <summary>
    /// Data-access object for the metadata tables. Each instance keeps its own connection and
    /// options, while the table cache and factory are static and shared by every instance. The
    /// instance passes itself to FetchRows, and tables use GetConnection to reach the connection.
    /// </summary>
    internal class MetadataDataAccess : ProxyIDataAccess, IQueryEvaluation
    {
        // Methods
        public MetadataDataAccess(IDataConnection connection) : base(connection, (ProxyIDataAccess)null)
        {
            // The connection is stored and read for options only when it is also an IDataContext.
            // Otherwise the field stays null and both options keep their default of false. An
            // IDataContext that is not a ProviderConnection2 fails the cast with
            // InvalidCastException.
            if (connection is IDataContext)
            {
                this.connection = (ProviderConnection2)connection;
                this.ApplyOptions((IDataContext)connection);
            }
        }
        /// <summary>
        /// Replaces the stored connection only when the new one is a ProviderConnection2. Options
        /// are then reloaded from whatever connection is stored, so passing any other type keeps
        /// the old connection and just re-reads its options. With no stored connection, both
        /// options are reset to false.
        /// </summary>
        public void SetConnection(IDataConnection connection)
        {
            if (connection is ProviderConnection2)
            {
                this.connection = (ProviderConnection2)connection;
            }
            this.ApplyOptions(this.connection);
        }
        /// <summary>
        /// Does not use this instance's connection. The column list comes from the shared cached
        /// table for this name and these option values, fixed when that table was first built. An
        /// unknown name throws from the factory.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            return MetadataDataAccess.FindOrCreateTable(catalog, schema, table, this.options).GetColumnInfos();
        }
        /// <summary>
        /// Wraps the query in a new QueryEvaluationResult without inspecting it.
        /// </summary>
        public IQueryEvaluationResult CanExecute(SQLQuery query)
        {
            return new QueryEvaluationResult(query);
        }
        /// <summary>
        /// Returns a result carrying ResultInfo.None for any query, whatever it contains.
        /// </summary>
        public IQueryEvaluationResult CanExecuteCUD(SQLQuery query)
        {
            return new QueryEvaluationResult2(ResultInfo.None);
        }
        /// <summary>
        /// Both flags are read by their option names and default to false when the context does not
        /// set them.
        /// </summary>
        private void ApplyOptions(IDataContext context)
        {
            if (context != null)
            {
                this.options.ReportMetadataExceptions = context.GetBoolOption("ReportMetadataExceptions", false);
                this.options.UpperCaseIdentifiers = context.GetBoolOption("UpperCaseIdentifiers", false);
                return;
            }
            // Reached only for a null context, for example when SetConnection runs while no
            // connection is stored.
            this.options.ReportMetadataExceptions = false;
            this.options.UpperCaseIdentifiers = false;
        }

        /// <summary>
        /// Flow: check that the statement is a SELECT, resolve the table's column infos for the
        /// result, then return either an empty result or the rows from the cached table. The same
        /// table is looked up twice, once through GetColumns and once directly, and both lookups
        /// return the same cached instance.
        /// </summary>
        public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int flags)
        {
            SqlParser parser = statement.GetQuery().GetQuery();
            // A statement with no SELECT part is rejected with a 400 error before any table lookup
            // or connection call.
            if (parser.GetSelect() == null)
            {
                throw DialectErrors.a(400, ErrorFactory2.b("Only SELECT queries can be executed on metadata tables.", new object[0]));
            }
            SqlQueryStatement select = parser.GetSelect();
            SqlTable table = select.GetTable();

            // Maps the lower-cased table name, as written in the SELECT, to that table's column
            // infos. It stays empty when the statement has no table, when StringUtil2.ge is true
            // for the table name, or when StringUtil2.ge is true for the select's table name.
            TypedHashtable<string, ColumnInfoCollection> columnSets = new TypedHashtable<string, ColumnInfoCollection>();
            if (table != null && !StringUtil2.ge(table.GetName()))
            {
                // This call creates and caches the metadata table if needed, so a name the factory
                // does not know throws its ProviderException here, before any rows are fetched.
                ColumnInfo[] infos = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                if (!StringUtil2.ge(select.GetTableName()))
                {
                    // ToLower uses the current culture, so the key can differ from an invariant
                    // lower-casing for some names.
                    columnSets.Put(select.GetTableName().ToLower(), new ColumnInfoCollection(infos));
                }
            }

            // When FlagHelpers.HasOption2 is true for the flags, the result keeps the column set
            // but no rows, and FetchRows and all connection calls are skipped.
            if (FlagHelpers.HasOption2(flags))
            {
                QueryResultSet emptyResult = new QueryResultSet(this.connection, select, new ItemList<DataRow2>());
                emptyResult.Initialize(columnSets);
                return emptyResult;
            }
            else
            {
                // FetchRows receives this instance as its IDataAccess. The table casts it back to
                // MetadataDataAccess to reach the connection and to call HandleException.
                ItemList<DataRow2> rows = MetadataDataAccess.FindOrCreateTable(table.GetCatalog(), table.GetSchema(), table.GetName(), this.options).FetchRows(this, select, parameters);
                QueryResultSet result = new QueryResultSet(this.connection, select, rows);
                result.Initialize(columnSets);
                return result;
            }
        }
        /// <summary>
        /// The next access object in the chain gets the first chance to build the statement. A
        /// CachingStatement on this connection is used only when there is no next object or it
        /// returns null.
        /// </summary>
        public override IDataStatement CreateStatement(SQLQuery query)
        {
            IDataStatement statement = (IDataStatement)null;
            if (_next != null)
            {
                statement = _next.CreateStatement(query);
            }
            if (statement == null)
            {
                statement = new CachingStatement(this.connection, query);
            }
            return statement;
        }
        public IDataConnection GetConnection()
        {
            return this.connection;
        }
        /// <summary>
        /// Lazy, shared creation of the factory. Once the field is set, it is returned without
        /// locking. Otherwise it is created under syncRoot, and the second null check inside the
        /// lock makes two racing threads end up with one instance.
        /// </summary>
        private static MetadataTableFactory GetFactory()
        {
            if (factory != null)
            {
                return factory;
            }
            lock (MetadataDataAccess.syncRoot)
            {
                if (factory == null)
                {
                    factory = new MetadataTableFactory();
                }
            }
            return factory;
        }
        /// <summary>
        /// The first scan runs without the lock as a fast path, but its result is thrown away
        /// because the locked scan repeats the search. So only the locked scan decides, and at most
        /// one table per name and option values is ever added. Entries are shared by every
        /// connection with the same option values, and the lookup is by name and option values.
        /// </summary>
        private static MetadataTable FindOrCreateTable(string catalog, string schema, string table, MetadataOptions options)
        {
            MetadataTable found = null;
            for (int i = 0; i < MetadataDataAccess.tables.CM(); i++)
            {
                MetadataTable candidate = MetadataDataAccess.tables.hx(i);
                // Catalog and schema take no part in the match, so a table first created for one
                // catalog and schema is returned for any other request with the same name and
                // flags.
                if (candidate != null && StringUtil2.ch(candidate.TableName, table) && candidate.options.UpperCaseIdentifiers == options.UpperCaseIdentifiers && candidate.options.ReportMetadataExceptions == options.ReportMetadataExceptions)
                {
                    found = candidate;
                    break;
                }
            }
            // Locks the shared list itself, which is a different lock object from the syncRoot
            // used by GetFactory.
            lock (MetadataDataAccess.tables)
            {
                for (int i = 0; i < MetadataDataAccess.tables.CM(); i++)
                {
                    MetadataTable candidate = MetadataDataAccess.tables.hx(i);
                    if (candidate != null && StringUtil2.ch(candidate.TableName, table) && candidate.options.UpperCaseIdentifiers == options.UpperCaseIdentifiers && candidate.options.ReportMetadataExceptions == options.ReportMetadataExceptions)
                    {
                        found = candidate;
                        break;
                    }
                }
                if (found == null)
                {
                    // Cached tables keep a copy of the option values of the connection that
                    // created them, so later option changes on a connection do not alter them.
                    found = MetadataDataAccess.GetFactory().CreateTable(catalog, schema, table, new MetadataOptions { ReportMetadataExceptions = options.ReportMetadataExceptions, UpperCaseIdentifiers = options.UpperCaseIdentifiers });
                    // The table is added while the lock is still held, so another thread's locked
                    // scan sees it before that thread decides to create its own.
                    MetadataDataAccess.tables.Add(found);
                }
            }
            return found;
        }
        // Fields
        private ProviderConnection2 connection = (ProviderConnection2)null;
        /// <summary>
        /// Created on first use by GetFactory and then kept for the life of the process.
        /// </summary>
        private static MetadataTableFactory factory = null;
        /// <summary>
        /// Guards only the creation of the factory; the table list is locked on itself.
        /// </summary>
        private static object syncRoot = new object();
        /// <summary>
        /// Process-wide cache of created tables. Nothing in this class removes entries, so it grows
        /// by at most one table for each distinct name and flag pair requested.
        /// </summary>
        private static ItemList<MetadataTable> tables = new ItemList<MetadataTable>();
        /// <summary>
        /// Per-instance option values, filled by ApplyOptions. FindOrCreateTable compares them with
        /// cached tables and copies them into any new table.
        /// </summary>
        private MetadataOptions options = new MetadataOptions();
    }
    /// <summary>
    /// Maps a metadata table name to a new table instance, then sets options and initializes it.
    /// The name is tested against each literal in turn with StringUtil2.ch, and the first match
    /// wins.
    /// </summary>
    internal sealed class MetadataTableFactory
    {
        // Methods
        public MetadataTable CreateTable(string catalog, string schema, string table, MetadataOptions options)
        {
            MetadataTable result;
            if (StringUtil2.ch("sys_catalogs", table))
            {
                result = new CatalogsTable();
            }
            else if (StringUtil2.ch("sys_schemas", table))
            {
                result = new SchemasTable();
            }
            else if (StringUtil2.ch("sys_tables", table))
            {
                result = new TablesTable();
            }
            else if (StringUtil2.ch("sys_procedures", table))
            {
                result = new ProceduresTable();
            }
            else if (StringUtil2.ch("sys_tablecolumns", table))
            {
                result = new TableColumnsTable();
            }
            else if (StringUtil2.ch("sys_keycolumns", table))
            {
                result = new KeyColumnsTable();
            }
            else if (StringUtil2.ch("sys_primarykeys", table))
            {
                result = new PrimaryKeysTable();
            }
            else if (StringUtil2.ch("sys_foreignkeys", table))
            {
                result = new ForeignKeysTable();
            }
            else if (StringUtil2.ch("sys_procedureparameters", table))
            {
                result = new ProcedureParametersTable();
            }
            else if (StringUtil2.ch("sys_indexes", table))
            {
                result = new IndexesTable();
            }
            else if (StringUtil2.ch("sys_connection_properties", table) || StringUtil2.ch("sys_connection_props", table))
            {
                result = new ConnectionPropertiesTable();
            }
            else if (StringUtil2.ch("sys_tableTypes", table))
            {
                result = new TableTypesTable();
            }
            else if (StringUtil2.ch("sys_sqlinfo", table))
            {
                result = new SqlInfoTable();
            }
            else if (StringUtil2.ch("sys_querystats", table))
            {
                result = new QueryStatsTable();
            }
            else if (StringUtil2.ch("sys_syncstatus", table))
            {
                result = new SyncStatusTable();
            }
            else if (StringUtil2.ch("sys_identity", table))
            {
                result = new IdentityTable();
            }
            else if (StringUtil2.ch("sys_options", table))
            {
                result = new OptionsTable();
            }
            else if (StringUtil2.ch("sys_information", table))
            {
                result = new InformationTable();
            }
            else if (StringUtil2.ch("sys_schema_files", table))
            {
                result = new SchemaFilesTable();
            }
            else if (StringUtil2.ch("sys_connection_hierarchy", table))
            {
                result = new ConnectionHierarchyTable();
            }
            else
            {
                // An unmatched name throws with an empty code and the name in the message. Nothing
                // is cached for it, because FindOrCreateTable adds a table only after CreateTable
                // returns.
                throw new ProviderException("", ErrorFactory2.b("The table [{0}] does not exist.", new object[] { table }));
            }
            // Options must be in place before Initialize. Initialize builds column infos whose
            // names depend on UpperCaseIdentifiers, and LoadCustomColumns hands the options to
            // each custom descriptor.
            result.SetOptions(options);
            result.Initialize();
            return result;
        }
    }
    internal sealed partial class MetadataOptions
    {
        // Fields
        public bool ReportMetadataExceptions;
        /// <summary>
        /// When true, every column builder in MetadataTable passes the fixed catalog and schema
        /// strings, the table name and the column name through StringUtil2.gs before building the
        /// MetaInfo.
        /// </summary>
        public bool UpperCaseIdentifiers;
    }
    internal abstract partial class MetadataTable
    {
        /// <summary>
        /// Starts with default options, both false; the factory later replaces them through
        /// SetOptions with its own copy.
        /// </summary>
        protected internal MetadataTable(string tableName)
        {
            this.TableName = tableName;
            this.options = new MetadataOptions();
        }

        /// <summary>
        /// Returns the array field itself, so callers share it with the table and with every later
        /// query on that cached table.
        /// </summary>
        public virtual ColumnInfo[] GetColumnInfos()
        {
            return this.columns;
        }
        /// <summary>
        /// Each subclass reads filter values from the statement's criteria, calls the connection
        /// reached by casting dataAccess to MetadataDataAccess, and builds one row per returned
        /// item. Each row is sized to the full columns array.
        /// </summary>
        public abstract ItemList<DataRow2> FetchRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters);
        /// <summary>
        /// Keeps the given reference rather than copying it; FindOrCreateTable already passes a
        /// fresh MetadataOptions for each new table.
        /// </summary>
        public void SetOptions(MetadataOptions options)
        {
            this.options = options;
        }
        /// <summary>
        /// Second half of a two-step setup. A subclass first sets columnOffset and customColumns,
        /// allocates columns with columnOffset + customColumns.Length slots, fills the fixed slots,
        /// and then calls this method. For example, sys_tables with two custom entries has offset
        /// 6, so the custom infos land at ordinals 6 and 7. customColumns must be non-null here.
        /// </summary>
        public virtual void Initialize()
        {
            int offset = this.columnOffset;
            for (int i = 0; i < this.customColumns.Length; i++)
            {
                this.columns[offset + i] = this.customColumns[i].CreateMetaInfo(offset + i, this.TableName);
            }
            // The index is built last, so it also covers the custom columns added by the loop
            // above.
            this.columnIndex = this.BuildColumnIndex(this.columns);
        }
        /// <summary>
        /// Writes the custom-column values into the slots after the fixed columns. Each value comes
        /// from extraInfo.GetExtraInfo, keyed by the descriptor's DisplayName; when extraInfo is
        /// null, the DisplayName itself is used. The row must already be resized to columns.Length.
        /// </summary>
        protected internal void FillExtraInfo(ObjectList row, IExtraInfo extraInfo)
        {
            // A table that never set customColumns writes nothing here, instead of failing.
            if (this.customColumns != null)
            {
                int offset = this.columnOffset;
                for (int i = 0; i < this.customColumns.Length; i++)
                {
                    ColumnDescriptor descriptor = this.customColumns[i];
                    if (extraInfo != null)
                    {
                        row.ReplaceAt(offset + i, extraInfo.GetExtraInfo(descriptor.DisplayName));
                    }
                    else
                    {
                        row.ReplaceAt(offset + i, descriptor.DisplayName);
                    }
                }
            }
        }
        /// <summary>
        /// Reads the configuration array for the given option. Each entry must contain '='. The
        /// index of the first '=' is passed to StringHelper.e and StringHelper.Y, and their trimmed
        /// results become the name and the source of a ColumnDescriptor. A missing array yields
        /// zero custom columns.
        /// </summary>
        protected internal ColumnDescriptor[] LoadCustomColumns(DbOptions option)
        {
            string[] values = ConfigHost.ConfigSource.GetConfigAsStringArray(option);
            if (values == null)
            {
                return new ColumnDescriptor[0];
            }
            ColumnDescriptor[] descriptors = new ColumnDescriptor[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                string value = values[i];
                int separator = value.IndexOf('=');
                if (separator > -1)
                {
                    string name = StringHelper.e(value, 0, separator).Trim();
                    string source = StringHelper.Y(value, separator + 1).Trim();
                    descriptors[i] = new ColumnDescriptor(name, source);
                    // Each descriptor gets this table's options, which is why LoadCustomColumns
                    // has to run after SetOptions.
                    descriptors[i].SetScopeSettings(this.options);
                    continue;
                }
                // A single entry without '=' fails the whole load, so Initialize and the table's
                // creation fail and nothing is cached for that name.
                throw new ProviderException("ParseReference", ErrorFactory2.b("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
            }
            return descriptors;
        }
        /// <summary>
        /// Builds a column info whose extra info is the pair "IsPseudoColumn" and "true". The rest
        /// of the arguments are the same as in NumericColumn, with size passed in both size slots.
        /// </summary>
        protected internal EvdeFen.Sql.ColumnInfo PseudoColumn(int ordinal, string name, int size)
        {
            ItemList<string> extraInfo = new ItemList<string>(2);
            extraInfo.Add("IsPseudoColumn");
            extraInfo.Add("true");
            // The fixed catalog and schema strings, the table name (passed twice) and the column
            // name (passed twice) each go through StringUtil2.gs only when UpperCaseIdentifiers is
            // set.
            EvdeFen.Sql.MetaInfo info = new EvdeFen.Sql.MetaInfo(ordinal, this.options.UpperCaseIdentifiers ? StringUtil2.gs("EvdeFen") : "EvdeFen", this.options.UpperCaseIdentifiers ? StringUtil2.gs("Connect") : "Connect", this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, 0x10, 0, size, size, 0, false, false, false, true, true, false, false, null, null, extraInfo);
            return info;
        }
        /// <summary>
        /// Used for every name and text column in this file. It has the same argument pattern as
        /// PseudoColumn, but its extra info is null, and the given size fills both size arguments.
        /// </summary>
        protected internal EvdeFen.Sql.ColumnInfo NumericColumn(int ordinal, string name, int size)
        {
            EvdeFen.Sql.MetaInfo info = new EvdeFen.Sql.MetaInfo(ordinal, this.options.UpperCaseIdentifiers ? StringUtil2.gs("EvdeFen") : "EvdeFen", this.options.UpperCaseIdentifiers ? StringUtil2.gs("Connect") : "Connect", this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, 0x10, 0, size, size, 0, false, false, false, true, true, false, false, null, null, null);
            return info;
        }
        /// <summary>
        /// Like NumericColumn, but with a different type code and the fixed size arguments 4 and 10
        /// in place of the caller's size.
        /// </summary>
        protected internal ColumnInfo IntegerColumn(int ordinal, string name)
        {
            EvdeFen.Sql.MetaInfo info = new EvdeFen.Sql.MetaInfo(ordinal, this.options.UpperCaseIdentifiers ? StringUtil2.gs("EvdeFen") : "EvdeFen", this.options.UpperCaseIdentifiers ? StringUtil2.gs("Connect") : "Connect", this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, 11, 0, 4, 10, 0, false, false, false, true, true, false, false, null, null, null);
            return info;
        }
        /// <summary>
        /// Same pattern with its own type code and the fixed size arguments 2 and 5.
        /// </summary>
        protected internal ColumnInfo SmallIntColumn(int ordinal, string name)
        {
            EvdeFen.Sql.MetaInfo info = new EvdeFen.Sql.MetaInfo(ordinal, this.options.UpperCaseIdentifiers ? StringUtil2.gs("EvdeFen") : "EvdeFen", this.options.UpperCaseIdentifiers ? StringUtil2.gs("Connect") : "Connect", this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, 10, 0, 2, 5, 0, false, false, false, true, true, false, false, null, null, null);
            return info;
        }
        /// <summary>
        /// Same pattern with its own type code and the fixed size arguments 8 and 0x13, which is
        /// 19.
        /// </summary>
        protected internal ColumnInfo BigIntColumn(int ordinal, string name)
        {
            EvdeFen.Sql.MetaInfo info = new EvdeFen.Sql.MetaInfo(ordinal, this.options.UpperCaseIdentifiers ? StringUtil2.gs("EvdeFen") : "EvdeFen", this.options.UpperCaseIdentifiers ? StringUtil2.gs("Connect") : "Connect", this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, 0xC, 0, 8, 0x13, 0, false, false, false, true, true, false, false, null, null, null);
            return info;
        }
        /// <summary>
        /// A BitColumn without the pseudo-column marker, so its extra info stays null.
        /// </summary>
        protected internal ColumnInfo BoolColumn(int ordinal, string name)
        {
            return this.BitColumn(ordinal, name, (bool)false);
        }
        /// <summary>
        /// With isPseudoColumn set, the extra info carries the same "IsPseudoColumn" and "true"
        /// pair that PseudoColumn adds; otherwise it is null. The two size arguments are both 1.
        /// </summary>
        protected internal ColumnInfo BitColumn(int ordinal, string name, bool isPseudoColumn)
        {
            ItemList<string> extraInfo = null;
            if (isPseudoColumn)
            {
                extraInfo = new ItemList<string>();
                extraInfo.Add("IsPseudoColumn");
                extraInfo.Add("true");
            }
            EvdeFen.Sql.MetaInfo info = new EvdeFen.Sql.MetaInfo(ordinal, this.options.UpperCaseIdentifiers ? StringUtil2.gs("EvdeFen") : "EvdeFen", this.options.UpperCaseIdentifiers ? StringUtil2.gs("Connect") : "Connect", this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, 3, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, extraInfo);
            return info;
        }
        /// <summary>
        /// Same pattern with its own type code and 8 as the first size argument. It is the only
        /// builder here that passes 7 in the argument after the second size, where every other
        /// builder passes 0.
        /// </summary>
        protected internal ColumnInfo FloatColumn(int ordinal, string name)
        {
            EvdeFen.Sql.MetaInfo info = new EvdeFen.Sql.MetaInfo(ordinal, this.options.UpperCaseIdentifiers ? StringUtil2.gs("EvdeFen") : "EvdeFen", this.options.UpperCaseIdentifiers ? StringUtil2.gs("Connect") : "Connect", this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(this.TableName) : this.TableName, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, this.options.UpperCaseIdentifiers ? StringUtil2.gs(name) : name, 6, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);
            return info;
        }
        /// <summary>
        /// Maps each column's lower-cased name to its ordinal. Keys are lower-cased whatever
        /// UpperCaseIdentifiers is, so lookups by lower-case name behave the same under both option
        /// values.
        /// </summary>
        protected internal SynchronizedHashtable BuildColumnIndex(ColumnInfo[] infos)
        {
            SynchronizedHashtable index = new SynchronizedHashtable();
            for (int i = 0; i < infos.Length; i++)
            {
                index.Put(infos[i].GetColumnName().ToLower(), (object)i);
            }
            return index;
        }
        /// <summary>
        /// Tries the pattern form of the column's criteria first. With no pattern, exactValue is
        /// the plain filter value. With a pattern, the pattern is passed with wildcardChars and
        /// '\\' to StringUtil2.or, and StringUtil2.Qk fills builder. exactValue is then null when
        /// Qk returns true and the builder's text otherwise.
        /// </summary>
        protected internal MetadataTable.FilterResult BuildFilter(SqlQueryStatement statement, string column, QueryParameterCollection parameters)
        {
            MetadataTable.FilterResult result = new MetadataTable.FilterResult();
            result.pattern = this.ResolveFilterValue(statement, column, parameters, true);
            TextBuilder builder = new TextBuilder();
            if (result.pattern == null)
            {
                result.exactValue = this.GetFilterValue(statement, column, parameters);
            }
            else
            {
                result.exactValue = StringUtil2.Qk(StringUtil2.@or(result.pattern, MetadataTable.wildcardChars, '\\'), builder) ? null : builder.ToString();
            }
            return result;
        }
        /// <summary>
        /// Plain-value form of ResolveFilterValue. It returns null when the criteria give nothing
        /// for the column or the value evaluates to SQL NULL.
        /// </summary>
        protected internal string GetFilterValue(SqlQueryStatement statement, string column, QueryParameterCollection parameters)
        {
            return this.ResolveFilterValue(statement, column, parameters, false);
        }
        /// <summary>
        /// Returns null, not an empty array, when QueryRewriter.k yields no expressions for the
        /// column. Otherwise there is one string per expression, in order: a parameter reference
        /// (as decided by AliasHelper.j) is resolved by name from the collection, and any other
        /// expression is evaluated and converted with GetValueAsString.
        /// </summary>
        protected internal string[] GetInValues(SqlQueryStatement statement, string column, QueryParameterCollection parameters)
        {
            SqlExpression[] expressions = QueryRewriter.k(statement.GetCriteria(), column);
            if (expressions == null || expressions.Length == 0)
            {
                return null;
            }
            string[] values = new string[expressions.Length];
            for (int i = 0; i < expressions.Length; i++)
            {
                if (AliasHelper.j(expressions[i]))
                {
                    QueryParameter parameter = QueryRewriter.Q(parameters, ((SqlValueExpression)expressions[i]).GetParameterName());
                    if (parameter == null)
                    {
                        // A parameter named in the query but absent from the collection fails the
                        // whole query with a 400 error, rather than giving a null entry.
                        throw DialectErrors.a(400, ErrorFactory2.b("Parameter {0} was not found in the parameter collection.", new object[] { ((SqlValueExpression)expressions[i]).GetParameterName() }));
                    }
                    values[i] = parameter.GetValueAsString();
                    continue;
                }
                SqlValue value = expressions[i].Evaluate();
                if (value.GetValueType() == SqlValueType.NULL)
                {
                    values[i] = null;
                }
                values[i] = value.GetValueAsString((string)null);
            }
            return values;
        }
        /// <summary>
        /// Returns true when the caller should rethrow: always for a CacheException, and otherwise
        /// when the connection's own ReportMetadataExceptions option is true. Any other exception
        /// is logged and the method returns false. The caller then keeps its null result and
        /// returns an empty row list. dataAccess must be a MetadataDataAccess.
        /// </summary>
        protected internal bool HandleException(IDataAccess dataAccess, System.Exception exception)
        {
            if (exception is CacheException)
            {
                return true;
            }
            ProviderConnection2 connection = (ProviderConnection2)((MetadataDataAccess)dataAccess).GetConnection();
            // This reads the live connection option, not this table's cached options copy, so a
            // change on the connection takes effect here at once.
            if (connection.GetBoolOption("ReportMetadataExceptions", false))
            {
                return true;
            }
            connection.LogMessage(ProviderException2.GetExceptionMessage(exception), 1, "SQL ", "Transc");
            return false;
        }
        /// <summary>
        /// Returns null when QueryRewriter.m finds no expression for the column. A parameter
        /// reference is resolved from the collection, and a missing parameter is a 400 error. Any
        /// other expression is evaluated, and a SQL NULL result maps to null.
        /// </summary>
        private string EvaluateCriteria(SqlQueryStatement statement, string column, QueryParameterCollection parameters, bool allowPattern)
        {
            SqlExpression expression = QueryRewriter.m(statement.GetCriteria(), column, allowPattern);
            if (expression == null)
            {
                return null;
            }
            if (AliasHelper.j(expression))
            {
                QueryParameter parameter = QueryRewriter.Q(parameters, ((SqlValueExpression)expression).GetParameterName());
                if (parameter == null)
                {
                    throw DialectErrors.a(400, ErrorFactory2.b("Parameter {0} was not found in the parameter collection.", new object[] { ((SqlValueExpression)expression).GetParameterName() }));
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
        /// Lets a WHERE filter written against either a selected column's real name or its alias
        /// find the criteria. Suppose StringHelper.n matches "TableName" with a selected "TableName
        /// AS T": columnName becomes "TableName" and alias becomes "T". The criteria are searched
        /// for "TableName" first and for "T" only if that gives null. With no matching selected
        /// column, only the given name is tried.
        /// </summary>
        protected internal string ResolveFilterValue(SqlQueryStatement statement, string column, QueryParameterCollection parameters, bool allowPattern)
        {
            string columnName = column;
            string alias = column;
            foreach (SqlColumn selected in statement.GetColumns())
            {
                if (StringHelper.n(column, selected.GetAlias()) || StringHelper.n(column, selected.GetColumnName()))
                {
                    columnName = selected.GetColumnName();
                    alias = selected.GetAlias();
                    break;
                }

            }
            string value = this.EvaluateCriteria(statement, columnName, parameters, allowPattern);
            // The second lookup is skipped when the first found a value or when StringHelper.n is
            // true for the name and the alias, so the same name is never searched twice.
            if (value == null && !StringHelper.n(columnName, alias))
            {
                return this.EvaluateCriteria(statement, alias, parameters, allowPattern);
            }
            return value;
        }
        /// <summary>
        /// Translates this provider's type code into the code set used when IsOdbcTypeCode is
        /// requested. -99 and every code without a case, such as 4 or 14, return 12. For example,
        /// 11 returns 4, 12 returns -5, and 13 and 16 both return 12.
        /// </summary>
        protected internal int ToOdbcType(int dataType)
        {
            if (dataType != -99)
            {
                switch (dataType)
                {
                    case 1:
                        {
                            return -3;
                        }
                    case 2:
                        {
                            return -6;
                        }
                    case 3:
                        {
                            return -7;
                        }
                    case 5:
                        {
                            return 91;
                        }
                    case 6:
                        {
                            return 93;
                        }
                    case 7:
                        {
                            return 3;
                        }
                    case 8:
                        {
                            return 8;
                        }
                    case 9:
                        {
                            return -11;
                        }
                    case 10:
                        {
                            return 5;
                        }
                    case 11:
                        {
                            return 4;
                        }
                    case 12:
                        {
                            return -5;
                        }
                    case 13:
                        {
                            return 12;
                        }
                    case 15:
                        {
                            return 7;
                        }
                    case 16:
                        {
                            return 12;
                        }
                    case 17:
                        {
                            return 92;
                        }
                    case 21:
                        {
                            return 2;
                        }
                }
            }
            return 12;

        }
        // Fields
        public readonly string TableName;
        /// <summary>
        /// Passed to StringUtil2.or in BuildFilter together with '\\' when a pattern filter is
        /// turned into exactValue.
        /// </summary>
        private static char[] wildcardChars = new char[] { '%', '_', '^', '[', ']', '\\' };
        /// <summary>
        /// Fixed columns occupy slots 0 up to columnOffset - 1, and custom columns from
        /// configuration follow them.
        /// </summary>
        protected internal ColumnInfo[] columns;
        /// <summary>
        /// Number of fixed columns, and therefore the first slot FillExtraInfo writes.
        /// </summary>
        protected internal int columnOffset;
        protected internal ColumnDescriptor[] customColumns;
        /// <summary>
        /// Lower-cased name to ordinal map built by Initialize. The same instance is handed to
        /// every row item the table creates.
        /// </summary>
        protected internal SynchronizedHashtable columnIndex;
        /// <summary>
        /// This table's own options object, replaced by SetOptions. Column names built in
        /// Initialize depend on its UpperCaseIdentifiers value.
        /// </summary>
        protected internal MetadataOptions options;

        internal sealed partial class FilterResult
        {
            // Methods
            public FilterResult()
            {
            }
            // Fields
            public string pattern;
            /// <summary>
            /// Set by BuildFilter. When there is no pattern, it holds the plain value; when there
            /// is one, it is derived from the pattern or left null. TableColumnsTable compares
            /// column names against it only when pattern is null.
            /// </summary>
            public string exactValue;
        }

    }

    /// <summary>
    /// One row per catalog reported by the connection. It has a single fixed column plus any custom
    /// columns configured under CustomizedSysCatalogs.
    /// </summary>
    internal sealed class CatalogsTable : MetadataTable
    {
        // Methods
        public CatalogsTable()
            : base("sys_catalogs")
        {
        }
        public override void Initialize()
        {
            // One fixed column at index 0, so custom columns start at slot 1.
            this.columnOffset = 1;
            this.customColumns = this.LoadCustomColumns(DbOptions.CustomizedSysCatalogs);
            base.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];
            base.columns[CatalogsTable.CatalogNameIndex] = this.NumericColumn(CatalogsTable.CatalogNameIndex, "CatalogName", 0xff);
            base.Initialize();
        }
        public override ItemList<DataRow2> FetchRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            CatalogInfo[] catalogs = null;
            try
            {
                // Exceptions go through HandleException. When it returns false, catalogs stays
                // null and the table returns an empty list instead of failing.
                catalogs = ((ProviderConnection2)((MetadataDataAccess)dataAccess).GetConnection()).GetCatalogs();
            }
            catch (System.Exception exception)
            {
                if (this.HandleException(dataAccess, exception))
                {
                    throw;
                }
            }
            ItemList<DataRow2> rows = new ItemList<DataRow2>();
            if (catalogs != null)
            {
                for (int i = 0; i < catalogs.Length; i++)
                {
                    CatalogInfo catalog = catalogs[i];
                    // Capacity alone is not enough; Resize gives the row a slot for every column,
                    // fixed and custom, so the ReplaceAt calls below have a slot to write to.
                    ObjectList row = new ObjectList(this.columns.Length);
                    row.Resize(this.columns.Length);
                    row.ReplaceAt(CatalogsTable.CatalogNameIndex, catalog.GetCatalogName());
                    // The catalog object is also the source of the custom-column values, looked up
                    // by each descriptor's DisplayName.
                    this.FillExtraInfo(row, (IExtraInfo)catalog);
                    // Every row item shares this table's columnIndex, so name lookups on rows use
                    // the lower-cased keys built in Initialize.
                    DataRow2 item = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2((bool)false, this.columnIndex, row, (ObjectList)null)), (bool)true);
                    rows.Add(item);
                }
            }
            return rows;
        }

        // Fields
        public static readonly int CatalogNameIndex = 0;

    }
    /// <summary>
    /// One row per schema. The optional CatalogName filter from the WHERE criteria is passed to the
    /// connection, and no custom columns are configured for this table.
    /// </summary>
    internal sealed class SchemasTable : MetadataTable
    {
        // Methods
        public SchemasTable()
            : base("sys_schemas")
        {

        }
        public override void Initialize()
        {
            // Two fixed columns, CatalogName at 0 and SchemaName at 1.
            this.columnOffset = 2;
            // Always empty, so FillExtraInfo writes nothing for schema rows, and configuration has
            // no effect on this table.
            this.customColumns = new ColumnDescriptor[0];
            base.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];
            base.columns[SchemasTable.CatalogNameIndex] = this.NumericColumn(SchemasTable.CatalogNameIndex, "CatalogName", 0xff);
            base.columns[SchemasTable.SchemaNameIndex] = this.NumericColumn(SchemasTable.SchemaNameIndex, "SchemaName", 0xff);
            base.Initialize();
        }
        public override ItemList<DataRow2> FetchRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            SchemaInfo[] schemas = null;
            try
            {
                // Null when the WHERE criteria give no CatalogName value; the null is passed
                // through to GetSchemas as it is.
                string catalog = this.GetFilterValue(statement, "CatalogName", parameters);
                schemas = ((ProviderConnection2)((MetadataDataAccess)dataAccess).GetConnection()).GetSchemas(catalog);
            }
            catch (System.Exception exception)
            {
                if (this.HandleException(dataAccess, exception))
                {
                    throw;
                }
            }
            ItemList<DataRow2> rows = new ItemList<DataRow2>();
            if (schemas != null)
            {
                for (int i = 0; i < schemas.Length; i++)
                {
                    SchemaInfo schema = schemas[i];
                    ObjectList row = new ObjectList(this.columns.Length);
                    row.Resize(this.columns.Length);
                    row.ReplaceAt(SchemasTable.CatalogNameIndex, schema.GetCatalogName());
                    row.ReplaceAt(SchemasTable.SchemaNameIndex, schema.GetSchemaName());
                    this.FillExtraInfo(row, (IExtraInfo)schema);
                    DataRow2 item = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2((bool)false, this.columnIndex, row, (ObjectList)null)), (bool)true);
                    rows.Add(item);
                }
            }
            return rows;
        }

        // Fields
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
    }
    /// <summary>
    /// One row per table. Catalog, schema and table name filters and an IN list of table types are
    /// taken from the criteria and passed to the connection, and each row's IsUpdateable value is
    /// computed from the table's type and extra info.
    /// </summary>
    internal sealed class TablesTable : MetadataTable
    {
        // Methods
        public TablesTable()
            : base("sys_tables")
        {
        }
        public override void Initialize()
        {
            // Six fixed columns at indices 0 to 5; custom columns from CustomizedSysTables follow
            // at slot 6.
            this.columnOffset = 6;
            base.customColumns = this.LoadCustomColumns(DbOptions.CustomizedSysTables);
            base.columns = new ColumnInfo[this.columnOffset + base.customColumns.Length];
            base.columns[TablesTable.CatalogNameIndex] = this.NumericColumn(TablesTable.CatalogNameIndex, "CatalogName", 0xff);
            base.columns[TablesTable.SchemaNameIndex] = this.NumericColumn(TablesTable.SchemaNameIndex, "SchemaName", 0xff);
            base.columns[TablesTable.TableNameIndex] = this.NumericColumn(TablesTable.TableNameIndex, "TableName", 0x200);
            base.columns[TablesTable.TableTypeIndex] = this.NumericColumn(TablesTable.TableTypeIndex, "TableType", 0x200);
            base.columns[TablesTable.DescriptionIndex] = this.NumericColumn(TablesTable.DescriptionIndex, "Description", 0x200);
            base.columns[TablesTable.IsUpdateableIndex] = this.BoolColumn(TablesTable.IsUpdateableIndex, "IsUpdateable");
            base.Initialize();
        }
        public override ItemList<DataRow2> FetchRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            ProviderConnection2 connection = (ProviderConnection2)((MetadataDataAccess)dataAccess).GetConnection();
            string catalog = this.GetFilterValue(statement, "CatalogName", parameters);
            string schema = this.GetFilterValue(statement, "SchemaName", parameters);
            string table = this.GetFilterValue(statement, "TableName", parameters);
            // The table type filter is read as an IN list, so several types can be requested at
            // once. It is null when the criteria give none.
            string[] tableTypes = this.GetInValues(statement, "TableType", parameters);
            ExecutionFlags flags = new ExecutionFlags();
            // Only this flag and the IsNew flag depend on settings: this one on the connection
            // option ExpandCatalogSchemas and IsNew on the SortTables configuration value, both
            // defaulting to true. The other two flags are fixed.
            flags.IsEnabled = connection.GetBoolOptionFor(DbOptions.ExpandCatalogSchemas, (bool)true);
            flags.IsVisible = (bool)false;
            flags.IsDeleted = (bool)true;
            flags.IsDirty = (bool)true;
            flags.IsNew = ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SortTables, (bool)true);
            TableInfo[] tables = null;
            try
            {
                tables = connection.QueryTableInfos(catalog, schema, table, tableTypes, flags);
            }
            catch (System.Exception exception)
            {
                if (this.HandleException(dataAccess, exception))
                {
                    throw;
                }
            }
            // A swallowed exception or a null reply from the connection gives an empty result
            // rather than an error.
            if (tables == null)
            {
                return new ItemList<DataRow2>();
            }
            ItemList<DataRow2> rows = new ItemList<DataRow2>();
            for (int i = 0; i < tables.Length; i++)
            {
                TableInfo info = tables[i];
                ObjectList row = new ObjectList(this.columns.Length);
                row.Resize(this.columns.Length);
                row.ReplaceAt(TablesTable.CatalogNameIndex, info.GetCatalogName());
                row.ReplaceAt(TablesTable.SchemaNameIndex, info.GetSchemaName());
                row.ReplaceAt(TablesTable.TableNameIndex, info.GetTableName());
                row.ReplaceAt(TablesTable.TableTypeIndex, info.GetTableType());
                row.ReplaceAt(TablesTable.DescriptionIndex, info.GetRemark());
                // The value is stored as the string "true" or "false", like the other boolean
                // columns.
                row.ReplaceAt(TablesTable.IsUpdateableIndex, TablesTable.GetIsUpdateable(info, info.GetTableType()));
                this.FillExtraInfo(row, (IExtraInfo)info);
                DataRow2 item = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2((bool)false, this.columnIndex, row, (ObjectList)null)), (bool)true);
                rows.Add(item);
            }
            return rows;
        }
        /// <summary>
        /// The default is false when StringUtil2.ch matches "VIEW" against the type and true for
        /// any other type. The table's IsUpdateable extra info, read through StringUtil2.cS with
        /// that default, then decides which of the two strings is returned.
        /// </summary>
        private static string GetIsUpdateable(TableInfo info, string tableType)
        {
            // When the given type is empty per StringUtil2.ge, the type is read again from the
            // table info.
            if (StringUtil2.ge(tableType))
            {
                tableType = info.GetTableType();
            }
            bool defaultValue;
            if (StringUtil2.ch("VIEW", tableType))
            {
                defaultValue = false;
            }
            else
            {
                defaultValue = true;
            }
            if (!StringUtil2.cS(info.GetExtraInfo("IsUpdateable"), defaultValue))
            {
                return "false";
            }
            return "true";
        }

        // Fields
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
        public static readonly int TableNameIndex = 2;
        public static readonly int TableTypeIndex = 3;
        public static readonly int DescriptionIndex = 4;
        /// <summary>
        /// The last fixed slot; columnOffset 6 in Initialize places the first custom column right
        /// after it.
        /// </summary>
        public static readonly int IsUpdateableIndex = 5;
    }
    /// <summary>
    /// One row per stored procedure. Catalog, schema and name filters go to the connection, while
    /// the ProcedureType filter is applied here, row by row.
    /// </summary>
    internal sealed class ProceduresTable : MetadataTable
    {
        // Methods
        public ProceduresTable()
            : base("sys_procedures")
        {
        }
        public override void Initialize()
        {
            // Five fixed columns at indices 0 to 4; custom columns from CustomizedProcedures start
            // at slot 5.
            this.columnOffset = 5;
            this.customColumns = this.LoadCustomColumns(DbOptions.CustomizedProcedures);
            base.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];
            base.columns[ProceduresTable.CatalogNameIndex] = this.NumericColumn(ProceduresTable.CatalogNameIndex, "CatalogName", 0xff);
            base.columns[ProceduresTable.SchemaNameIndex] = this.NumericColumn(ProceduresTable.SchemaNameIndex, "SchemaName", 0xff);
            base.columns[ProceduresTable.ProcedureNameIndex] = this.NumericColumn(ProceduresTable.ProcedureNameIndex, "ProcedureName", 0xff);
            base.columns[ProceduresTable.DescriptionIndex] = this.NumericColumn(ProceduresTable.DescriptionIndex, "Description", 0x200);
            base.columns[ProceduresTable.ProcedureTypeIndex] = this.NumericColumn(ProceduresTable.ProcedureTypeIndex, "ProcedureType", 0x200);
            base.Initialize();
        }
        public override ItemList<DataRow2> FetchRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            ProviderConnection2 connection = (ProviderConnection2)((MetadataDataAccess)dataAccess).GetConnection();
            string catalog = this.GetFilterValue(statement, "CatalogName", parameters);
            string schema = this.GetFilterValue(statement, "SchemaName", parameters);
            string procedure = this.GetFilterValue(statement, "ProcedureName", parameters);
            // This filter is not sent to ReadProcedureInfos; it is checked against each returned
            // procedure's type in the loop below.
            string procedureType = this.GetFilterValue(statement, "ProcedureType", parameters);
            CacheFlags flags = new CacheFlags();
            flags.UseCache = (bool)false;
            flags.UseIndex = (bool)false;
            flags.IsShared = (bool)true;
            // Only IsFrozen depends on settings, via the SortProcedures configuration value with a
            // default of true; the other three flags are fixed.
            flags.IsFrozen = ConfigHost.ConfigSource.GetConfigAsBoolean(DbOptions.SortProcedures, (bool)true);
            SpInfo[] procedures = null;
            try
            {
                procedures = connection.ReadProcedureInfos(catalog, schema, procedure, flags);
            }
            catch (System.Exception exception)
            {
                if (this.HandleException(dataAccess, exception))
                {
                    throw;
                }
            }
            if (procedures == null)
            {
                return new ItemList<DataRow2>();
            }
            ItemList<DataRow2> rows = new ItemList<DataRow2>();
            for (int i = 0; i < procedures.Length; i++)
            {
                SpInfo info = procedures[i];
                ObjectList row = new ObjectList(this.columns.Length);
                row.Resize(this.columns.Length);
                // With no ProcedureType filter every procedure is kept. Otherwise only those for
                // which StringUtil2.ch matches the filter with the procedure's type are added, and
                // a row built for a rejected procedure is dropped.
                if (procedureType == null || StringUtil2.ch(procedureType, info.GetProcedureType()))
                {
                    row.ReplaceAt(ProceduresTable.CatalogNameIndex, info.GetCatalogName());
                    row.ReplaceAt(ProceduresTable.SchemaNameIndex, info.GetSchemaName());
                    row.ReplaceAt(ProceduresTable.ProcedureNameIndex, info.GetProcedureName());
                    row.ReplaceAt(ProceduresTable.DescriptionIndex, info.GetDescription());
                    row.ReplaceAt(ProceduresTable.ProcedureTypeIndex, info.GetProcedureType());
                    this.FillExtraInfo(row, (IExtraInfo)info);
                    DataRow2 item = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2((bool)false, this.columnIndex, row, (ObjectList)null)), (bool)true);
                    rows.Add(item);
                }
            }
            return rows;
        }

        // Fields
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
        public static readonly int ProcedureNameIndex = 2;
        public static readonly int DescriptionIndex = 3;
        /// <summary>
        /// The last fixed slot, one below columnOffset 5.
        /// </summary>
        public static readonly int ProcedureTypeIndex = 4;
    }
    /// <summary>
    /// One row per column returned by the connection for the filtered catalog, schema and table.
    /// Rows are narrowed further here by column name (exact or pattern), key status and
    /// pseudo-column status, and several fields are derived per row.
    /// </summary>
    internal sealed class TableColumnsTable : MetadataTable
    {
        // Methods
        public TableColumnsTable()
            : base("sys_tablecolumns")
        {
        }
        public override void Initialize()
        {
            // 0x15 is 21 fixed columns at indices 0 to 20; custom columns from
            // CustomizedSysTableColumns start at slot 21.
            this.columnOffset = 0x15;
            this.customColumns = this.LoadCustomColumns(DbOptions.CustomizedSysTableColumns);
            base.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];
            base.columns[TableColumnsTable.CatalogNameIndex] = this.NumericColumn(TableColumnsTable.CatalogNameIndex, "CatalogName", 0xff);
            base.columns[TableColumnsTable.SchemaNameIndex] = this.NumericColumn(TableColumnsTable.SchemaNameIndex, "SchemaName", 0xff);
            base.columns[TableColumnsTable.TableNameIndex] = this.NumericColumn(TableColumnsTable.TableNameIndex, "TableName", 0x200);
            base.columns[TableColumnsTable.ColumnNameIndex] = this.NumericColumn(TableColumnsTable.ColumnNameIndex, "ColumnName", 0x200);
            base.columns[TableColumnsTable.DataTypeIndex] = this.IntegerColumn(TableColumnsTable.DataTypeIndex, "DataType");
            base.columns[TableColumnsTable.DataTypeNameIndex] = this.NumericColumn(TableColumnsTable.DataTypeNameIndex, "DataTypeName", 0x20);
            base.columns[TableColumnsTable.LengthIndex] = this.IntegerColumn(TableColumnsTable.LengthIndex, "Length");
            base.columns[TableColumnsTable.DisplaySizeIndex] = this.IntegerColumn(TableColumnsTable.DisplaySizeIndex, "DisplaySize");
            base.columns[TableColumnsTable.NumericScaleIndex] = this.IntegerColumn(TableColumnsTable.NumericScaleIndex, "NumericScale");
            base.columns[TableColumnsTable.IsNullableIndex] = this.BoolColumn(TableColumnsTable.IsNullableIndex, "IsNullable");
            base.columns[TableColumnsTable.DescriptionIndex] = this.NumericColumn(TableColumnsTable.DescriptionIndex, "Description", 0x400);
            base.columns[TableColumnsTable.OrdinalIndex] = this.IntegerColumn(TableColumnsTable.OrdinalIndex, "Ordinal");
            base.columns[TableColumnsTable.IsAutoIncrementIndex] = this.BoolColumn(TableColumnsTable.IsAutoIncrementIndex, "IsAutoIncrement");
            base.columns[TableColumnsTable.IsGeneratedIndex] = this.BoolColumn(TableColumnsTable.IsGeneratedIndex, "IsGeneratedColumn");
            base.columns[TableColumnsTable.IsReadOnlyIndex] = this.BoolColumn(TableColumnsTable.IsReadOnlyIndex, "IsReadOnly");
            base.columns[TableColumnsTable.IsKeyIndex] = this.BoolColumn(TableColumnsTable.IsKeyIndex, "IsKey");
            base.columns[TableColumnsTable.NumericPrecisionIndex] = this.IntegerColumn(TableColumnsTable.NumericPrecisionIndex, "NumericPrecision");
            base.columns[TableColumnsTable.IsHiddenIndex] = this.BoolColumn(TableColumnsTable.IsHiddenIndex, "IsHidden");
            base.columns[TableColumnsTable.IsArrayIndex] = this.BoolColumn(TableColumnsTable.IsArrayIndex, "IsArray");
            // Both of these bit columns carry the pseudo-column marker in their own column info,
            // unlike the other boolean columns.
            base.columns[TableColumnsTable.IsPseudoColumnIndex] = this.BitColumn(TableColumnsTable.IsPseudoColumnIndex, "IsPseudoColumn", (bool)true);
            base.columns[TableColumnsTable.IsOdbcTypeCodeIndex] = this.BitColumn(TableColumnsTable.IsOdbcTypeCodeIndex, "IsOdbcTypeCode", (bool)true);
            base.Initialize();
        }
        public override ItemList<DataRow2> FetchRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters)
        {
            ProviderConnection2 connection = (ProviderConnection2)((MetadataDataAccess)dataAccess).GetConnection();
            string catalog = this.GetFilterValue(statement, "CatalogName", parameters);
            string schema = this.GetFilterValue(statement, "SchemaName", parameters);
            string table = this.GetFilterValue(statement, "TableName", parameters);
            // Only the column name accepts a pattern filter; the other filters are read as plain
            // values.
            MetadataTable.FilterResult columnFilter = this.BuildFilter(statement, "ColumnName", parameters);
            // Each switch is read from the WHERE criteria through StringUtil2.cS with a default of
            // false, so a filter that is absent leaves the switch off.
            bool pseudoOnly = StringUtil2.cS(this.GetFilterValue(statement, "IsPseudoColumn", parameters), (bool)false);
            bool keysOnly = StringUtil2.cS(this.GetFilterValue(statement, "IsKey", parameters), (bool)false);
            bool useOdbcTypes = StringUtil2.cS(this.GetFilterValue(statement, "IsOdbcTypeCode", parameters), (bool)false);
            TransactionFlags flags = new TransactionFlags();
            flags.IsValid = (bool)true;
            flags.IsReady = (bool)false;
            flags.IsActive = (bool)true;
            flags.IsPending = (bool)true;
            // The ShowAPICallColumn connection option only ever turns IsLocked on; it is otherwise
            // left at its default.
            if (connection.GetBoolOption("ShowAPICallColumn", false))
            {
                flags.IsLocked = (bool)true;
            }
            // When this is false, ordinals are renumbered below per table instead of taken from
            // each column info.
            bool naturalOrdinal = connection.GetBoolOption("NaturalColumnOrdinal", (bool)true);
            ColumnInfo[] infos = null;
            try
            {
                infos = connection.QueryColumns(catalog, schema, table, flags);
            }
            catch (System.Exception exception)
            {
                if (this.HandleException(dataAccess, exception))
                {
                    throw;
                }
            }
            if (infos == null)
            {
                return new ItemList<DataRow2>();
            }
            // The pseudo-column list configured on the connection, narrowed to the table filter,
            // is used to decide which pseudo columns are shown when pseudo-only mode is off.
            ItemList<PseudoColumn> pseudoColumns = SqlMetadataHelpers.PseudoColumnsFor(connection.GetConnectionProperty("PseudoColumns"), table);
            TypedHashtable<string, int> ordinals = null;
            if (!naturalOrdinal)
            {
                ordinals = new TypedHashtable<string, int>();
            }
            ItemList<DataRow2> rows = new ItemList<DataRow2>();
            DataTypeDescriptor descriptor = connection.GetMetadataAdapter();
            for (int i = 0; i < infos.Length; i++)
            {
                ColumnInfo info = infos[i];
                bool isPseudo = StringUtil2.cS(info.GetExtraInfo("IsPseudoColumn"), (bool)false);
                // With pseudoOnly set, only pseudo columns pass. Otherwise every non-pseudo column
                // passes, and a pseudo column passes only when MatchesPseudoColumn finds it in the
                // configured list.
                if (!pseudoOnly || isPseudo)
                {
                    if (pseudoOnly || !isPseudo || SqlMetadataHelpers.MatchesPseudoColumn(pseudoColumns, info.GetColumnName()))
                    {
                        // For the keysOnly filter and for the display size, a column counts as a
                        // key when GetIsKey is true or StringUtil2.ge is false for its reference.
                        // The IsKey output column below uses GetIsKey alone.
                        bool isKey = info.GetIsKey() || !StringUtil2.ge(info.GetReference());
                        if (!keysOnly || isKey)
                        {
                            // With a pattern, only the StringUtil2.Qu test against the pattern
                            // decides. Without one, a null exactValue keeps every column, and a
                            // value such as "Id" keeps only columns for which StringUtil2.ch
                            // matches it with the column name.
                            if (columnFilter.pattern == null || StringUtil2.Qu(columnFilter.pattern, info.GetColumnName()))
                            {
                                if (columnFilter.pattern != null || columnFilter.exactValue == null || StringUtil2.ch(columnFilter.exactValue, info.GetColumnName()))
                                {
                                    int dataType = info.GetDataType();
                                    string dataTypeName = DataTypeSizing.j(info, connection.GetDataTypeExtension());
                                    int columnSize = info.GetColumnSize();
                                    int scale = info.GetScale();
                                    bool isArray = StringUtil2.cS(info.GetExtraInfo("IsArray"), (bool)false);
                                    ObjectList row = new ObjectList(this.columns.Length);
                                    row.Resize(this.columns.Length);
                                    row.ReplaceAt(TableColumnsTable.CatalogNameIndex, info.GetCatalogName());
                                    row.ReplaceAt(TableColumnsTable.SchemaNameIndex, info.GetSchemaName());
                                    row.ReplaceAt(TableColumnsTable.TableNameIndex, info.GetTableName());
                                    row.ReplaceAt(TableColumnsTable.ColumnNameIndex, info.GetColumnName());
                                    // With useOdbcTypes the type code goes through ToOdbcType, so
                                    // 11 is written as "4". Either way the value is stored as a
                                    // string.
                                    row.ReplaceAt(TableColumnsTable.DataTypeIndex, "" + (useOdbcTypes ? this.ToOdbcType(dataType) : dataType));
                                    row.ReplaceAt(TableColumnsTable.DataTypeNameIndex, dataTypeName);
                                    // A negative size leaves both Length and DisplaySize as Resize
                                    // left them.
                                    if (columnSize > -1)
                                    {
                                        row.ReplaceAt(TableColumnsTable.LengthIndex, "" + columnSize);
                                        // The display size is computed from the unconverted type
                                        // code, the size and the broad isKey value, not from the
                                        // ODBC code written above.
                                        row.ReplaceAt(TableColumnsTable.DisplaySizeIndex, "" + descriptor.ComputeSize(dataType, columnSize, isKey));
                                    }
                                    // A negative scale leaves NumericScale unset, the same way a
                                    // negative size does.
                                    if (scale > -1)
                                    {
                                        row.ReplaceAt(TableColumnsTable.NumericScaleIndex, "" + scale);
                                    }
                                    row.ReplaceAt(TableColumnsTable.IsNullableIndex, info.GetIsNullable().ToString());
                                    row.ReplaceAt(TableColumnsTable.DescriptionIndex, info.GetDescription());
                                    int ordinal = 0;
                                    if (naturalOrdinal)
                                    {
                                        ordinal = info.GetOrdinal();
                                    }
                                    else
                                    {
                                        // Ordinals are counted per catalog, schema and table key,
                                        // starting at 0. For example, three columns of one table
                                        // get 0, 1 and 2, and the first column of another table
                                        // starts again at 0, even when the two tables' rows are
                                        // interleaved.
                                        string key = SchemaMetadataCache.BuildCacheKey(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName());
                                        if (ordinals.ContainsKey(key))
                                        {
                                            ordinal = ordinals.Get(key) + 1;
                                        }
                                        else
                                        {
                                            ordinal = 0;
                                        }
                                        ordinals.Put(key, ordinal);
                                    }
                                    row.ReplaceAt(TableColumnsTable.OrdinalIndex, "" + ordinal);
                                    row.ReplaceAt(TableColumnsTable.IsAutoIncrementIndex, info.GetIsAutoIncrement().ToString());
                                    row.ReplaceAt(TableColumnsTable.IsGeneratedIndex, info.GetIsDbGenerated().ToString());
                                    row.ReplaceAt(TableColumnsTable.IsReadOnlyIndex, info.GetIsReadonly().ToString());
                                    // This column reports GetIsKey only, so a column kept by the
                                    // keysOnly filter for a non-empty reference can still show its
                                    // plain key flag here.
                                    row.ReplaceAt(TableColumnsTable.IsKeyIndex, info.GetIsKey().ToString());
                                    // Precision is written only when it is zero or more; a
                                    // negative value leaves the slot unset.
                                    if (info.GetPrecision() > -1)
                                    {
                                        row.ReplaceAt(TableColumnsTable.NumericPrecisionIndex, "" + info.GetPrecision());
                                    }
                                    row.ReplaceAt(TableColumnsTable.IsHiddenIndex, info.GetIsHidden().ToString());
                                    row.ReplaceAt(TableColumnsTable.IsArrayIndex, isArray ? "true" : "false");
                                    row.ReplaceAt(TableColumnsTable.IsPseudoColumnIndex, isPseudo ? "true" : "false");
                                    this.FillExtraInfo(row, (IExtraInfo)info);
                                    DataRow2 item = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2((bool)false, this.columnIndex, row, (ObjectList)null)), (bool)true);
                                    rows.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            return rows;
        }

        // Fields
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
        public static readonly int TableNameIndex = 2;
        public static readonly int ColumnNameIndex = 3;
        public static readonly int DataTypeIndex = 4;
        public static readonly int DataTypeNameIndex = 5;
        public static readonly int LengthIndex = 6;
        public static readonly int DisplaySizeIndex = 7;
        public static readonly int NumericScaleIndex = 8;
        public static readonly int IsNullableIndex = 9;
        public static readonly int DescriptionIndex = 10;
        public static readonly int OrdinalIndex = 11;
        public static readonly int IsAutoIncrementIndex = 12;
        public static readonly int IsGeneratedIndex = 13;
        public static readonly int IsReadOnlyIndex = 14;
        public static readonly int IsKeyIndex = 15;
        public static readonly int NumericPrecisionIndex = 16;
        public static readonly int IsHiddenIndex = 17;
        public static readonly int IsArrayIndex = 18;
        public static readonly int IsPseudoColumnIndex = 19;
        /// <summary>
        /// The last fixed index, 20, one below columnOffset 0x15 (21). The index constants must
        /// keep matching the slots filled in Initialize, or rows and column infos will disagree.
        /// </summary>
        public static readonly int IsOdbcTypeCodeIndex = 20;
    }
}
