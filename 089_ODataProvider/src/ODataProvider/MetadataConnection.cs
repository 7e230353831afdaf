/*
 * Serves SELECT queries against the metadata tables by acting as a proxy over a data connection.
 * The constructor or SetConnection keeps the ODataConnection2 and reads its
 * ReportMetadataExceptions and UpperCaseIdentifiers properties into per-instance options.
 * ExecuteQuery parses the statement and resolves the target table's columns through GetColumns. It
 * then asks the same SystemTable for rows, unless only column metadata is wanted. SystemTable
 * instances live in a static cache shared by every MetadataConnection, and a lazily built factory
 * creates each one once per name, so they outlive any single connection.
 */
namespace ODataProvider
{
    using System;

    using EvdeFen.Sql;

    internal class MetadataConnection : ProxyIDataAccess, IQueryEvaluation
    {
        /// <summary>
        /// Guards the one-time creation of tableFactory in GetFactory.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Shared by all instances; holds every SystemTable built so far, matched by TableName, and
        /// nothing in this class removes entries.
        /// </summary>
        private static ItemList2<SystemTable> tableCache = new ItemList2<SystemTable>();

        private static SystemTableFactory tableFactory;

        /// <summary>
        /// Stays null when the constructor receives a connection that is not an IDataConnection2.
        /// </summary>
        private ODataConnection2 connection = null;
        /// <summary>
        /// Filled by LoadOptions and passed to the factory only when a table is first created, so a
        /// cached table keeps the options of the connection that created it.
        /// </summary>
        private MetadataOptions options = new MetadataOptions();

        public MetadataConnection(IDataConnection connection) :
            base(connection, null)
        {
            // Only IDataConnection2 connections are stored and read for options; any other type
            // leaves both options at false.
            if (connection is IDataConnection2)
            {
                this.connection = connection as ODataConnection2;
                LoadOptions((IDataConnection2)connection);
            }
        }

        public void SetConnection(IDataConnection connection)
        {
            if (connection is ODataConnection2)
            {
                this.connection = (ODataConnection2)connection;
            }
            // Runs even when the argument was not an ODataConnection2, so options are reloaded
            // from whatever connection was kept; a null one resets both to false.
            LoadOptions(this.connection);
        }

        public IQueryEvaluationResult CanExecute(SQLQuery query)
        {
            return new CanExecuteResult(query);
        }

        public IQueryEvaluationResult CanExecuteCUD(SQLQuery query)
        {
            // Answers every CUD evaluation with ResultInfo.None, whatever the query.
            return new QueryEvaluationResult(ResultInfo.None);
        }

        public IDataConnection GetConnection()
        {
            return connection;
        }

        public override ColumnInfo[] GetColumns(string catalogPattern, string schemaPattern, string tablePattern, string columnPattern)
        {
            // The cached table is matched by table name alone, and ResolveColumns returns the
            // Columns array built in its Initialize.
            return GetSystemTable(catalogPattern, schemaPattern, tablePattern, options).ResolveColumns(this);
        }

        public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int resultType)
        {
            SqlParser query = statement.GetQuery().GetQuery();
            // Anything without a SELECT part is refused with a 400 error before parameters are
            // processed.
            if (query.GetSelect() == null)
            {
                throw ErrorCodes.j(400, ErrorFactory.m("Only SELECT queries can be executed on metadata tables."));
            }
            HashUtil.g(query, parameters, connection.GetDateTimeFormats());
            SqlQueryStatement select = query.GetSelect();
            SqlTable table = select.GetTable();
            // Aliases references map, contains all real tables referenced by aliases
            KeyValueMap<string, ColumnSet> refMap = new KeyValueMap<string, ColumnSet>();
            // Keys in refMap are lower-cased, e.g. alias "T" is stored as "t"; no entry is added
            // when the query uses no alias.
            if (table != null && !StringUtil.Nm(table.GetName()))
            {
                ColumnInfo[] cis = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
                // Check if there's an alias being used on this table name
                if (!StringUtil.Nm(select.GetTableName()))
                {
                    refMap.N(select.GetTableName().ToLower(), new ColumnSet(cis));
                }
            }
            // When RowHelper.OOr accepts resultType the result set gets an empty row list, so the
            // caller sees the columns without QueryRows being run.
            if (RowHelper.OOr(resultType))
            {
                ListResultSet resultSet = new ListResultSet(connection, select, new ItemList2<DataRow2>());
                resultSet.Initialize(refMap);
                return resultSet;
            }
            else
            {
                // The same cached table that supplied the columns now produces rows filtered by
                // the SELECT criteria and parameters.
                ItemList2<DataRow2> rows = GetSystemTable(table.GetCatalog(), table.GetSchema(), table.GetName(), options).QueryRows(this, select, parameters);
                ListResultSet resultSet = new ListResultSet(connection, select, rows);
                resultSet.Initialize(refMap);
                return resultSet;
            }
        }

        public override IDataStatement CreateStatement(SQLQuery query)
        {
            IDataStatement ret = null;
            // Create a statement object
            if (_next != null) ret = _next.CreateStatement(query);
            // A statement from the next proxy in the chain wins; TempTableLoader is the fallback
            // when there is none or it returns null.
            if (ret == null) ret = new TempTableLoader(connection, query);

            return ret;
        }

        private void LoadOptions(IDataConnection2 dataConnection)
        {
            if (dataConnection != null)
            {
                // Both properties default to false when the connection does not set them.
                options.ReportMetadataExceptions = dataConnection.GetBoolProperty("ReportMetadataExceptions", false);
                options.UpperCaseIdentifiers = dataConnection.GetBoolProperty("UpperCaseIdentifiers", false);
            }
            else
            {
                options.ReportMetadataExceptions = false;
                options.UpperCaseIdentifiers = false;
            }
        }

        private static SystemTableFactory GetFactory()
        {
            // Double-checked creation: the unlocked read skips the lock once the factory exists,
            // and the second check inside the lock keeps two threads from each building one.
            if (tableFactory != null)
            {
                return tableFactory;
            }
            lock (syncRoot)
            {
                if (tableFactory == null)
                {
                    tableFactory = new SystemTableFactory();
                }
            }
            return tableFactory;
        }

        private static SystemTable GetSystemTable(string catalog, string schema, string table, MetadataOptions config)
        {
            SystemTable ret = null;
            // First pass scans without the lock; the locked pass below repeats the scan so a
            // missing table is created and added only once.
            for (int i = 0; i < tableCache.Ux(); i++)
            {
                SystemTable cached = tableCache.VI(i);
                if ((cached != null) && StringUtil.TL(cached.TableName, table))
                {
                    ret = cached;
                    break;
                }
            }
            lock (tableCache)
            {
                for (int i = 0; i < tableCache.Ux(); i++)
                {
                    SystemTable cached = tableCache.VI(i);
                    if ((cached != null) && StringUtil.TL(cached.TableName, table))
                    {
                        ret = cached;
                        break;
                    }
                }
                if (ret == null)
                {
                    // The factory throws for unknown names, so nothing is cached for them.
                    ret = GetFactory().CreateTable(catalog, schema, table, config);
                    tableCache.Add(ret);
                }
            }
            return ret;
        }
    }
}
