/*
 * Serves as the base for an ADO.NET connection: it borrows a NativeConnectionSession from
 * ConnectionPoolManager on Open and hands it back on Close. GetSchema2 answers schema requests. It
 * checks the collection name and restriction count against a static collection list, then sends
 * the request to one per-collection method. Most of these methods query a system table such as
 * sys_tables or sys_tablecolumns through CatalogQuerySource and wrap the raw rows so they carry
 * the collection's column names. Fixed collections are built in memory by BuildResultSet. The
 * collection list and the data-type rows are static, so every instance shares them, and most
 * schema methods need Open to have set ProviderConnection first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;
using EvdeFen.Sql;

namespace ODataProvider
{

    /// <summary>
    /// Subclasses supply ConnString and DataConnection, and DbConnection members not shown here,
    /// such as State, come from those subclasses. The interfaces let the session send log messages
    /// and transform events back through the handlers held on this object.
    /// </summary>
    public abstract class AdoConnection : DbConnection, IStringWriter, ITransformEvents
    {
        /// <summary>
        /// Static cache of data-type rows, filled by the first GetDataTypes call on any instance
        /// and returned unchanged to every later caller.
        /// </summary>
        private static ObjectList dataTypeRows;
        /// <summary>
        /// Static list of SchemaCollection entries that ValidateCollection,
        /// GetMetadataCollectionRows and GetRestrictionRows read after GetSchemaCollections has
        /// filled it.
        /// </summary>
        private static ObjectList schemaCollections;
        /// <summary>
        /// True once the shared collection list was built while a provider connection existed;
        /// while false, GetSchemaCollections rebuilds the list on each call.
        /// </summary>
        private static bool schemaCollectionsFromConnection;
        private static string[] standardCollections = new string[] { SchemaCollections.w, SchemaCollections.h, SchemaCollections.X, SchemaCollections.s };

        /// <summary>
        /// When set, Open stores it in Properties under "_logsinkevent", and
        /// IStringWriter.WriteNamedInt calls it for each message the session writes.
        /// </summary>
        internal InfoMessageHandler InfoHandler;
        /// <summary>
        /// When set, Open passes it to the pooled session in Properties under "CustomizedLog".
        /// </summary>
        internal object CustomLog;
        /// <summary>
        /// Called through DynamicInvoke with (this, TransformEventArgs), so its parameter list must
        /// accept those two arguments; a mismatch only fails when an event fires. A non-null value
        /// at Open also registers this object for transform events.
        /// </summary>
        internal Delegate TransformHandler;
        /// <summary>
        /// Created lazily by GetMetadataSource from DataConnection.GetSession() and then kept for
        /// the life of this instance, across Close and reopen.
        /// </summary>
        private IParserFactory parserFactory;
        /// <summary>
        /// Fallback session that BuildResultSet uses when no provider connection exists; it is
        /// built from ConnectionKey and cleared by Close.
        /// </summary>
        private NativeConnectionSession alternativeConnection;
        /// <summary>
        /// Null until Open and again after Close; nearly every schema query and Log depend on it
        /// being set.
        /// </summary>
        internal NativeConnectionSession ProviderConnection;
        /// <summary>
        /// Passed to the pool on Open to pick the session, and read by GetAlternativeConnection to
        /// seed the fallback session's properties.
        /// </summary>
        internal string ConnectionKey;
        /// <summary>
        /// Bag of properties handed to the pool on Open; it keeps its entries across reopen, so
        /// values set earlier stay in it.
        /// </summary>
        internal ArgumentList Properties;
        internal ArgumentList ConnectionOptions;

        internal abstract DbConnectionStringBuilder ConnString { get; }
        internal abstract ODataConnection2 DataConnection { get; }

        /// <summary>
        /// Holds every property that ConnectionProperty does not handle itself, keyed by
        /// StringUtil.Nq of the parsed name.
        /// </summary>
        Hashtable propertyValues = new Hashtable();

        public AdoConnection()
        {
            Properties = new ArgumentList();
        }

        /// <summary>
        /// Any exception is swallowed, because one escaping a finalizer would end the process.
        /// </summary>
        ~AdoConnection()
        {

            try
            {
                Dispose(true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sealed, so every path to disposal closes the connection first. Errors from Close are
        /// ignored so that base disposal and SuppressFinalize still run. A second call finds
        /// ProviderConnection null, so Close does nothing more.
        /// </summary>
        protected sealed override void Dispose(bool disposing)
        {

            try
            {
                Close();
            }
            catch
            {
            }
            base.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Builds a flat name-to-value table from the last row the session's schema provider
        /// returns. It returns an empty table if there is no session, no provider or no rows.
        /// </summary>
        internal Hashtable GetSchemaValues()
        {
            Hashtable result;

            result = new Hashtable();

            QueryState queryState = ProviderConnection == null ? null : ProviderConnection.GetSchemaProvider();
            ItemList2<DataRow2> results = queryState == null ? null : queryState.GetResults();
            if (results == null || results.Count == 0)
            {
                return result;
            }
            // Only the final row is read; earlier rows are ignored.
            DataRow2 lastRow = results[results.Count - 1];
            // The row must be an ODataEntryReader or the cast throws InvalidCastException; the
            // list taken from it holds the prefixes accepted for short names.
            ObjectList prefixes = ((ODataEntryReader)lastRow).K().v();
            // The row's own key list is kept so a short name is added only when no key already has
            // that exact name.
            List<string> keys = new List<string>(lastRow.ps());
            foreach (string key in lastRow.ps())
            {
                // The split is at the first colon: "a:b:c" gives prefix "a" and local name "b:c".
                // A prefix missing from the accepted list means no short-name entry is added.
                int separatorIndex = key.IndexOf(":");
                string localName = null;
                string prefix = null;
                if (separatorIndex > -1)
                {
                    prefix = key.Substring(0, separatorIndex);
                    localName = key.Substring(separatorIndex + 1);
                    if (!prefixes.Contains(prefix))
                    {
                        localName = null;
                    }
                }
                // The loop runs lastRow.Dc(key) times. When that count is 1 the plain key is used;
                // otherwise each value gets "#n" starting at 1. Example: key "ns:Title" with two
                // values and "ns" accepted gives "Title#1", "Title#2", "ns:Title#1" and
                // "ns:Title#2". Hashtable.Add throws ArgumentException if two keys produce the
                // same name.
                for (int index = 0; index < lastRow.Dc(key); index++)
                {
                    if (lastRow.Dc(key) == 1)
                    {
                        if (localName != null && !keys.Contains(localName))
                        {
                            result.Add(localName, lastRow.Lq(key, index));
                        }
                        result.Add(key, lastRow.Lq(key, index));
                    }
                    else
                    {
                        if (localName != null && !keys.Contains(localName))
                        {
                            result.Add(localName + "#" + (index + 1), lastRow.Lq(key, index));
                        }
                        result.Add(key + "#" + (index + 1), lastRow.Lq(key, index));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Entry point for schema requests. Collection w returns a ready DataTable; every other
        /// collection goes through an IResultSet that TypeNameResolver.y turns into a DataTable.
        /// Every exception, including validation errors, passes through ExceptionMapper.l before it
        /// is rethrown.
        /// </summary>
        internal DataTable GetSchema2(string collectionName, string[] restrictions)
        {
            // Validation runs before the null substitution below, so the restriction count checked
            // is the caller's own.
            ValidateCollection(collectionName, restrictions);

            IResultSet resultSet = null;

            if (restrictions == null || restrictions.Length == 0)
            {
                // A one-element array holding null lets every per-collection method read
                // restrictions[0] and Length without a null check; that single null means no
                // filter.
                restrictions = new string[1];
            }

            try
            {
                if (StringUtil.TL(collectionName, SchemaCollections.q))
                {
                    resultSet = GetColumns(restrictions);
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.O))
                {
                    resultSet = GetCatalogs(restrictions);
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.Y))
                {
                    resultSet = GetUsers(restrictions);
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.h))
                {
                    resultSet = GetConnectionProperties(restrictions);
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.w))
                {
                    return GetDataSourceInformation();
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.K))
                {
                    resultSet = GetDataTypes();
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.f))
                {
                    resultSet = GetForeignKeys(restrictions);
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.J))
                {
                    resultSet = GetIndexColumns(restrictions);
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.R))
                {
                    resultSet = GetIndexes(restrictions);
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.s))
                {
                    resultSet = GetMetadataCollections();
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.T))
                {
                    resultSet = GetProcedureParameters(restrictions);
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.u))
                {
                    resultSet = GetProcedures(restrictions);
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.L))
                {
                    resultSet = GetReservedWords();
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.p))
                {
                    resultSet = GetTables(restrictions);
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.A))
                {
                    resultSet = GetViewColumns(restrictions);
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.G))
                {
                    resultSet = GetViews(restrictions);
                }
                else if (StringUtil.TL(collectionName, SchemaCollections.X))
                {
                    resultSet = GetRestrictions();
                }
                // A name that passed validation but matched no branch gives an empty DataTable,
                // not an error.
                if (resultSet == null)
                {
                    return new DataTable();
                }
                return TypeNameResolver.y(resultSet, collectionName);
            }
            catch (Exception ex)
            {
                throw ExceptionMapper.l(ex);
            }
        }

        /// <summary>
        /// Must be called before schema queries, because it sets ProviderConnection from the pool.
        /// The handlers go into Properties before the pool request so the session receives them.
        /// Transform registration happens afterwards because it needs the returned session.
        /// </summary>
        public override void Open()
        {
            if (ProviderConnection != null)
            {

                // Runs only when a session is still held, for example when Open is called again
                // without Close. Its properties are copied into Properties so the new pool request
                // carries them.
                KeyEnumerator enumerator = ProviderConnection.connectionProperties.v();
                while (enumerator.OUI())
                {
                    string key = (string)enumerator.OUL();
                    Properties.S(key, ProviderConnection.connectionProperties.N(key));
                }
            }

            if (InfoHandler != null)
            {
                Properties.S("_logsinkevent", InfoHandler);
            }
            if (CustomLog != null)
            {
                Properties.S("CustomizedLog", CustomLog);
            }

            ProviderConnection = (NativeConnectionSession)ConnectionPoolManager.t().R(ProviderInfo.kfi, ConnectionKey, Properties, ConnectionOptions);

            if (TransformHandler != null)
            {
                ProviderConnection.SetTransformEvents(this);
            }
            // When the session's f() result is not null, the subclass's ConnString is handed to it
            // through C.
            if (ProviderConnection.f() != null)
            {
                ProviderConnection.f().C(ConnString);
            }
        }

        /// <summary>
        /// Drops the fallback session and returns the pooled one; ProviderConnection becomes null,
        /// so Log, GetDataTypes and similar calls then see a closed connection. Calling it twice
        /// does nothing the second time.
        /// </summary>
        public override void Close()
        {

            if (alternativeConnection != null)
            {
                alternativeConnection = null;
            }
            if (ProviderConnection != null)
            {
                ConnectionPoolManager.t().ReleaseConn(ProviderConnection);
                ProviderConnection = null;
            }
        }

        /// <summary>
        /// Requires State to be Open, otherwise code 201 is raised; it then commits the session's
        /// transaction. The 201 error is also passed through ExceptionMapper.l by the catch below.
        /// </summary>
        public virtual void ExecuteCommand()
        {
            try
            {
                if (State != ConnectionState.Open)
                {
                    throw ExceptionMapper.H(201, ExceptionMapper.y("Cannot execute a command on a closed connection.", new object[0]), new object[0]);
                }
                ProviderConnection.CommitTransaction();
            }
            catch (Exception ex)
            {
                throw ExceptionMapper.l(ex);
            }
        }

        /// <summary>
        /// Same guard as ExecuteCommand, but the session's transaction is rolled back instead.
        /// </summary>
        public virtual void Cancel()
        {
            try
            {
                if (State != ConnectionState.Open)
                {
                    throw ExceptionMapper.H(201, ExceptionMapper.y("Cannot execute a command on a closed connection.", new object[0]), new object[0]);
                }
                ProviderConnection.RollbackTransaction();
            }
            catch (Exception ex)
            {
                throw ExceptionMapper.l(ex);
            }
        }

        /// <summary>
        /// Lets setters refuse changes once the session reports itself open; they fail with code
        /// 200.
        /// </summary>
        internal void ThrowIfOpen()
        {
            if (ProviderConnection != null && ProviderConnection.IsOpen())
            {
                throw ExceptionMapper.H(200, ErrorFactory.m("The connection string cannot be modified after the connection has been opened.", new object[0]), null);
            }
        }

        /// <summary>
        /// Needs an open session, otherwise code 201 is raised; the test itself is left to the
        /// session.
        /// </summary>
        internal void TestConnection2()
        {
            if (ProviderConnection == null || !ProviderConnection.IsOpen())
            {
                throw ExceptionMapper.H(201, ExceptionMapper.y("A connection must be opened before it can be tested.", new object[0]), new object[0]);
            }
            ProviderConnection.TestConnection();
        }

        /// <summary>
        /// Reads or writes one connection property named in the parser. When parser.y() is true the
        /// current value comes back as a string; otherwise the value is written and "" is returned.
        /// "Timeout" and "FlatProcedureResults" go to DataConnection; every other name lives only
        /// in propertyValues.
        /// </summary>
        internal string ConnectionProperty(ConfigStringParser parser)
        {
            if (parser.l("Timeout"))
            {
                if (parser.y())
                {
                    return StringUtil.NO(DataConnection.GetTimeout2());
                }
                else
                {
                    DataConnection.SetConnectionProperty("Timeout", parser.P());
                }
            }
            else if (parser.l("FlatProcedureResults"))
            {
                if (parser.y())
                {
                    if (DataConnection.GetOptionFlag())
                    {
                        return "True";
                    }
                    else
                    {
                        return "False";
                    }
                }
                else
                {
                    DataConnection.SetOptionFlag(parser.Q());
                }
            }
            else
            {
                // A name not yet stored returns "" when read; writing it adds it. A later write
                // replaces the stored value, so duplicates never reach Hashtable.Add.
                string text = StringUtil.Nq(parser.A());
                if (propertyValues.ContainsKey(text))
                {
                    if (parser.y())
                    {
                        return (string)propertyValues[text];
                    }
                    else
                    {
                        propertyValues[text] = parser.m();
                    }
                }
                else if (!parser.y())
                {
                    propertyValues.Add(text, parser.m());
                }
            }
            return "";
        }

        /// <summary>
        /// Parsers come from the factory that GetMetadataSource caches, so each command shares one
        /// session object from DataConnection.
        /// </summary>
        internal StatementBase CreateCommandContext(int type, string sql)
        {
            return GetMetadataSource().CreateParser(DataConnection, type, sql);
        }

        internal IParserFactory GetMetadataSource()
        {
            if (parserFactory == null)
            {
                parserFactory = DataConnection.GetSession();
            }
            return parserFactory;
        }

        internal ODataConnection2 GetDataConnection()
        {
            return DataConnection;
        }

        /// <summary>
        /// Empty hook; subclasses may override it.
        /// </summary>
        internal virtual void Initialize()
        {
        }

        /// <summary>
        /// One or two restrictions mean the first is the table pattern, and a second is ignored.
        /// Three or four mean catalog, schema, table and an optional column. Example: {"c", null,
        /// "ORD%"} filters on catalog LIKE 'c' and table LIKE 'ORD%'. More than four never arrive,
        /// because the collection declares four restrictions.
        /// </summary>
        IResultSet GetColumns(string[] restrictions)
        {
            Log("ADOConnectionImpl.GetColumns(" + FormatRestrictions(restrictions) + ")", 5);
            string table = null;
            string catalog = null;
            string schema = null;
            string column = null;
            if (restrictions.Length < 3)
            {
                table = restrictions[0];
            }
            else if (restrictions.Length == 3 || restrictions.Length == 4)
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                table = restrictions[2];
            }
            if (restrictions.Length == 4)
            {
                column = restrictions[3];
            }
            string[] columnNames = new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName" };
            string[] values = new[] { catalog, schema, table, column };
            return QuerySystemTable("sys_tablecolumns", columnNames, values, TypeNameResolver.ikm);
        }

        /// <summary>
        /// Needs an open session, since the table-type extension is taken from ProviderConnection.
        /// </summary>
        IResultSet GetTables(string[] restrictions)
        {
            Log("ADOConnectionImpl.GetTables(" + FormatRestrictions(restrictions) + ")", 5);
            ITableTypeExtension tableTypes = ProviderConnection.GetTableTypeExtension();

            return QueryTables(restrictions, TypeNameResolver.ikj, tableTypes);
        }

        /// <summary>
        /// Builds a condition tree instead of SQL text. The fourth restriction picks table types:
        /// "TABLE" (case-sensitive) or "BASE TABLE" (any case) uses the extension's table types,
        /// and "VIEW" uses its view types. Any other value adds no type filter. Example: {null,
        /// "dbo", "A%", "VIEW"} with view types {"VIEW", "SYSTEM VIEW"} gives SchemaName LIKE 'dbo'
        /// AND TableName LIKE 'A%' AND TableType IN (both).
        /// </summary>
        IResultSet QueryTables(string[] restrictions, SchemaCollectionColumn[] columns, ITableTypeExtension tableTypeExtension)
        {
            ItemList2<SqlConditionNode> conditions = new ItemList2<SqlConditionNode>();
            if (restrictions != null && restrictions.Length != 0)
            {
                // The padded copy is read only at index 0, for the short form.
                string[] array = new string[4];
                restrictions.CopyTo(array, 0);
                if (restrictions.Length < 3)
                {
                    if (array[0] != null)
                    {
                        conditions.Add(SqlUtilities.CreateColumnCondition("TableName", ComparisonType.LIKE, array[0]));
                    }
                }
                else
                {
                    if (restrictions[0] != null)
                    {
                        conditions.Add(SqlUtilities.CreateColumnCondition("CatalogName", ComparisonType.LIKE, restrictions[0]));
                    }
                    if (restrictions[1] != null)
                    {
                        conditions.Add(SqlUtilities.CreateColumnCondition("SchemaName", ComparisonType.LIKE, restrictions[1]));
                    }
                    if (restrictions[2] != null)
                    {
                        conditions.Add(SqlUtilities.CreateColumnCondition("TableName", ComparisonType.LIKE, restrictions[2]));
                    }
                }
            }
            string[] tableTypes = new string[0];
            // restrictions is never null here, because GetSchema2 replaces a null array first.
            if (restrictions.Length > 3 && restrictions[3] != null)
            {
                if (string.Compare("TABLE", restrictions[3]) == 0 || string.Compare("BASE TABLE", restrictions[3], true) == 0)
                {
                    tableTypes = tableTypeExtension.GetTableTypes();
                }
                else if (string.Compare("VIEW", restrictions[3]) == 0)
                {
                    tableTypes = tableTypeExtension.GetViewTypes();
                }
            }
            if (tableTypes != null && tableTypes.Length != 0)
            {
                // A single type uses an equality test; two or more become one IN list.
                if (tableTypes.Length == 1)
                {
                    conditions.Add(SqlUtilities.CreateColumnCondition("TableType", ComparisonType.EQUAL, tableTypes[0]));
                }
                else
                {
                    conditions.Add(SqlUtilities.CreateInCondition("TableType", tableTypes));
                }
            }
            // The joined criteria may be null; the QuerySystemTable overload sets criteria only
            // when it is not null.
            SqlConditionNode criteria = SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And);

            return QuerySystemTable("sys_tables", columns, criteria);
        }

        /// <summary>
        /// Defaults to the extension's view types. In the three- or four-part form, a fourth
        /// restriction other than exactly "VIEW" replaces them with that one value. Example:
        /// {"cat", null, "V%", "MAT"} gives CatalogName LIKE 'cat' AND TableName LIKE 'V%' AND
        /// (TableType = 'MAT').
        /// </summary>
        IResultSet QueryViews(string[] restrictions, ITableTypeExtension tableTypeExtension)
        {

            ItemList2<SqlConditionNode> conditions = new ItemList2<SqlConditionNode>();
            string[] viewTypes = tableTypeExtension.GetViewTypes();
            if (restrictions.Length < 3)
            {
                if (restrictions[0] != null)
                {
                    conditions.Add(SqlUtilities.CreateColumnCondition("TableName", ComparisonType.LIKE, restrictions[0]));
                }
            }
            else if (restrictions.Length >= 3)
            {
                if (restrictions[0] != null)
                {
                    conditions.Add(SqlUtilities.CreateColumnCondition("CatalogName", ComparisonType.LIKE, restrictions[0]));
                }
                if (restrictions[1] != null)
                {
                    conditions.Add(SqlUtilities.CreateColumnCondition("SchemaName", ComparisonType.LIKE, restrictions[1]));
                }
                if (restrictions[2] != null)
                {
                    conditions.Add(SqlUtilities.CreateColumnCondition("TableName", ComparisonType.LIKE, restrictions[2]));
                }
                if (restrictions.Length > 3 && restrictions[3] != null && string.Compare("VIEW", restrictions[3]) != 0)
                {
                    viewTypes = new[] { restrictions[3] };
                }
            }
            // Each type becomes an equality test, and they are OR-joined so a row of any listed
            // type matches. The group is added only when typeConditions.Ux() is not 0.
            ItemList2<SqlConditionNode> typeConditions = new ItemList2<SqlConditionNode>();
            for (int i = 0; i < viewTypes.Length; i++)
            {
                typeConditions.Add(SqlUtilities.CreateColumnCondition("TableType", ComparisonType.EQUAL, viewTypes[i]));
            }
            if (typeConditions.Ux() != 0)
            {
                conditions.Add(SqlUtilities.JoinConditions(typeConditions, SqlLogicalOperator.Or));
            }
            SqlConditionNode criteria = SqlUtilities.JoinConditions(conditions, SqlLogicalOperator.And);

            return QuerySystemTable("sys_tables", TypeNameResolver.ikk, criteria);
        }

        IResultSet GetViews(string[] restrictions)
        {
            Log("ADOConnectionImpl.GetViews(" + FormatRestrictions(restrictions) + ")", 5);
            ITableTypeExtension tableTypes = ProviderConnection.GetTableTypeExtension();

            return QueryViews(restrictions, tableTypes);
        }

        /// <summary>
        /// One or two restrictions mean the first is the procedure pattern. Three mean catalog,
        /// schema and name, and four add the routine type.
        /// </summary>
        IResultSet GetProcedures(string[] restrictions)
        {
            Log("ADOConnectionImpl.GetProcedures(" + FormatRestrictions(restrictions) + ")", 5);
            string procedure = null;
            string catalog = null;
            string schema = null;
            string procedureType = null;
            if (restrictions.Length < 3)
            {
                procedure = restrictions[0];
            }
            else if (restrictions.Length == 3)
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                procedure = restrictions[2];
            }
            else if (restrictions.Length == 4)
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                procedure = restrictions[2];
                procedureType = restrictions[3];
            }
            string[] columnNames = new[] { "CatalogName", "SchemaName", "ProcedureName", "ProcedureType" };
            string[] values = new[] { catalog, schema, procedure, procedureType };
            return QuerySystemTable("sys_procedures", columnNames, values, TypeNameResolver.ikn);
        }

        /// <summary>
        /// Only one, three or four restrictions set filters; with two, every value stays null and
        /// no filter is applied. After the query, rows are merged so that each catalog, schema,
        /// procedure and parameter appears once.
        /// </summary>
        IResultSet GetProcedureParameters(string[] restrictions)
        {
            Log("ADOConnectionImpl.GetProcedureParameters(" + FormatRestrictions(restrictions) + ")", 5);
            string procedure = null;
            string catalog = null;
            string schema = null;
            string parameter = null;
            if (restrictions.Length == 1)
            {
                procedure = restrictions[0];
            }
            else if (restrictions.Length == 3)
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                procedure = restrictions[2];
            }
            else if (restrictions.Length == 4)
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                procedure = restrictions[2];
                parameter = restrictions[3];
            }
            string[] columnNames = new[] { "CatalogName", "SchemaName", "ProcedureName", "ColumnName" };
            string[] values = new[] { catalog, schema, procedure, parameter };
            IResultSet resultSet = QuerySystemTable("sys_procedureparameters", columnNames, values, TypeNameResolver.G);
            if (resultSet == null)
            {
                return resultSet;
            }
            ColumnInfo[] metadata = resultSet.GetMetadata();
            if (metadata == null)
            {
                return resultSet;
            }
            ItemList<ObjectList> rows = new ItemList<ObjectList>();
            if (resultSet != null)
            {
                ColumnInfo[] metadata2 = resultSet.GetMetadata();
                int catalogOrdinal = FindColumn(metadata2, "SPECIFIC_CATALOG");
                int schemaOrdinal = FindColumn(metadata2, "SPECIFIC_SCHEMA");
                int nameOrdinal = FindColumn(metadata2, "PARAMETER_NAME");
                int procedureOrdinal = FindColumn(metadata2, "SPECIFIC_NAME");
                int modeOrdinal = FindColumn(metadata2, "PARAMETER_MODE");
                // The parameter name, procedure name and mode columns must all exist, or code 500
                // is raised; the catalog and schema ordinals are not checked.
                if (nameOrdinal == -1 || procedureOrdinal == -1 || modeOrdinal == -1)
                {
                    throw ExceptionMapper.H(500, null, new object[0]);
                }
                Hashtable hashtable = new Hashtable();
                while (resultSet.Next())
                {
                    string catalogName = (string)resultSet.GetValue(catalogOrdinal, 16);
                    string schemaName = (string)resultSet.GetValue(schemaOrdinal, 16);
                    // Procedure and parameter names are upper-cased only for the merge key; the
                    // stored row keeps the values exactly as read.
                    string parameterName = ((string)resultSet.GetValue(nameOrdinal, 16)).ToUpperInvariant();
                    string procedureName = ((string)resultSet.GetValue(procedureOrdinal, 16)).ToUpperInvariant();
                    // Rows whose mode is "RETURN" are dropped entirely.
                    if (!StringUtil.TL((string)resultSet.GetValue(modeOrdinal, 16), "RETURN"))
                    {
                        string rowKey = catalogName + "," + schemaName + "," + procedureName + "," + parameterName;
                        if (hashtable.ContainsKey(rowKey))
                        {
                            string mode = (string)resultSet.GetValue(modeOrdinal, 16);
                            ObjectList existingRow = (ObjectList)hashtable[rowKey];
                            string existingMode = (string)existingRow.W(modeOrdinal);
                            // An IN row and an OUT row for the same key merge into one row with
                            // mode "INOUT". Example: (c,s,P,@X,IN) then (c,s,P,@X,OUT) leaves one
                            // row with mode INOUT. Other repeats leave the first row as it is.
                            if ((StringUtil.TL(mode, "IN") && StringUtil.TL(existingMode, "OUT")) || (StringUtil.TL(mode, "OUT") && StringUtil.TL(existingMode, "IN")))
                            {
                                existingRow.K(modeOrdinal, "INOUT");
                            }
                        }
                        else
                        {
                            // The first row seen for a key is copied in full and kept in the
                            // hashtable, so later duplicates change that same ObjectList.
                            ObjectList row = new ObjectList();
                            for (int i = 0; i < metadata.Length; i++)
                            {
                                row.Add(resultSet.GetValue(i));
                            }
                            hashtable.Add(rowKey, row);
                            rows.Add(row);
                        }
                    }
                }
            }
            // The merged rows, in first-seen order, are rebuilt into a result set over the
            // original metadata through ResultFactory.
            return new ResultFactory(ProviderConnection, null).H(resultSet.GetMetadata(), rows).W();
        }

        IResultSet QuerySystemTable(string tableName, string[] columnNames, string[] restrictions, SchemaCollectionColumn[] columns)
        {
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            string text = "SELECT * FROM " + tableName + " ";
            string text2 = string.Concat(new string[]
            {
                "SELECT ",
                BuildSelectList(columns),
                " FROM ",
                tableName,
                " "
            });
            if (columnNames != null && restrictions != null)
            {
                // The value and column-name arrays must have the same length, or code 500 is
                // raised.
                if (restrictions.Length != columnNames.Length)
                {
                    throw ExceptionMapper.H(500, ExceptionMapper.y("Invalid parameters.", new object[0]), new object[0]);
                }
                bool flag = true;
                int[] array = MapColumns(columns, columnNames);
                for (int i = 0; i < columnNames.Length; i++)
                {
                    // Null and empty values both mean no filter for that position.
                    if (!string.IsNullOrEmpty(restrictions[i]))
                    {
                        string text3 = columnNames[i];
                        if (array[i] != -1)
                        {
                            // When MapColumns finds a collection column with that name, the filter
                            // uses its Source; otherwise the name is used as given.
                            text3 = columns[array[i]].Source;
                        }
                        if (flag)
                        {
                            text = text + " WHERE " + text3 + " LIKE @p" + i;
                            flag = false;
                        }
                        else
                        {
                            text = text + " AND " + text3 + " LIKE @p" + i;
                        }
                        queryParameterCollection.Add(new QueryParameter("p" + i, restrictions[i]));
                    }
                }
            }
            CatalogQuerySource querySource = new CatalogQuerySource(false);
            querySource.SetConnection(DataConnection);
            querySource.SetParser(SqlParser.Parse(text));
            querySource.SetOptions(1);
            querySource.ResolveTable();
            querySource.SetParameters(queryParameterCollection);
            int num = querySource.GetFetchCount();
            // When the closed-connection check finds DataConnection closed and GetFetchCount has
            // bit value 2 set, code 201 is raised before any query runs.
            if (!DataConnection.IsOpen() && (num & 2) > 0)
            {
                throw ExceptionMapper.H(201, null, new object[0]);
            }
            IResultSet resultSet = querySource.ExecuteQuery2(querySource.GetParameters2());
            SqlStatement statement = SqlParser.Parse(text2).GetStatement();
            POP rowState = new POP(ProviderConnection, statement, resultSet.GetMetadata());
            rowState.SetOption(DbOptions.SourceResolvesFunctions, "Disable");
            // The wrapper combines the raw system-table rows with the statement parsed from text2.
            // It uses a formula factory and column resolver built from the same column set, so its
            // output follows the collection's names.
            WrapperResultSet wrapper = new WrapperResultSet(ProviderConnection, statement, resultSet);
            wrapper.SetFormulaFactory(CreateFormulaFactory(columns));
            wrapper.SetColumnResolver(new ParameterBinder(columns));
            wrapper.SetRowState(rowState);
            wrapper.SetUseAliases(false);
            wrapper.Prepare();
            return wrapper;
        }

        /// <summary>
        /// Same wrapping as the text overload, but the SELECT * statement is built as an object
        /// from the criteria tree, so no query parameters are bound.
        /// </summary>
        IResultSet QuerySystemTable(string tableName, SchemaCollectionColumn[] columns, SqlConditionNode criteria)
        {

            string text2 = string.Concat(new string[]
            {
                "SELECT ",
                BuildSelectList(columns),
                " FROM ",
                tableName,
                " "
            });
            SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(null);
            sqlSelectStatement.SetTable(SqlTable.CreateBuilder(tableName).Build());
            SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
            sqlCollection.Add(new SqlWildcardColumn());
            sqlSelectStatement.SetColumns(sqlCollection);
            if (criteria != null)
            {
                sqlSelectStatement.SetCriteria(criteria);
            }
            CatalogQuerySource querySource = new CatalogQuerySource(false);
            querySource.SetConnection(DataConnection);
            querySource.SetParser(new SqlParser((string)null, sqlSelectStatement, EvdeFen.Sql.StatementType.SELECT));
            querySource.SetOptions(1);
            querySource.ResolveTable();
            int num = querySource.GetFetchCount();
            if (!DataConnection.IsOpen() && (num & 2) > 0)
            {
                throw ExceptionMapper.H(201, null, new object[0]);
            }
            IResultSet resultSet = querySource.ExecuteQuery2(querySource.GetParameters2());
            SqlStatement statement = SqlParser.Parse(text2).GetStatement();
            POP rowState = new POP(ProviderConnection, statement, resultSet.GetMetadata());
            rowState.SetOption(DbOptions.SourceResolvesFunctions, "Disable");
            WrapperResultSet wrapper = new WrapperResultSet(ProviderConnection, statement, resultSet);
            wrapper.SetFormulaFactory(CreateFormulaFactory(columns));
            wrapper.SetColumnResolver(new ParameterBinder(columns));
            wrapper.SetRowState(rowState);
            wrapper.SetUseAliases(false);
            wrapper.Prepare();
            return wrapper;
        }

        /// <summary>
        /// Returns the first column of the first row as a string; no rows or a null value both give
        /// "".
        /// </summary>
        string QueryScalar(string sql)
        {
            StatementBase statement = CreateCommandContext(1, sql);
            IResultSet iResultSet = statement.ExecuteQuery2(statement.GetParameters2());
            if (iResultSet.Next())
            {
                object value = iResultSet.GetValue(0);
                if (value == null)
                {
                    return "";
                }
                return value.ToString();
            }
            return "";
        }

        /// <summary>
        /// Throws code 500 when the name matches no collection in the current list, or when more
        /// restrictions are given than that collection declares. Example: five restrictions for the
        /// Tables collection, which declares four, fail. Catalogs and Users exist only when the
        /// list was built with relational data access.
        /// </summary>
        void ValidateCollection(string collectionName, string[] restrictions)
        {
            GetSchemaCollections();
            bool flag = false;
            int num = -1;
            foreach (SchemaCollection pVP in schemaCollections)
            {
                if (StringUtil.TL(pVP.Name, collectionName))
                {
                    flag = true;
                    num = pVP.Columns.Length;
                    break;
                }
            }
            if (!flag)
            {
                throw ExceptionMapper.H(500, string.Format("The requested collection ({0}) is not defined.", collectionName), new object[0]);
            }
            if (restrictions != null && restrictions.Length > num)
            {
                throw ExceptionMapper.H(500, string.Format("More restrictions were provided than the requested schema ('{0}') supports.", collectionName), new object[0]);
            }
        }

        /// <summary>
        /// Same restriction mapping as GetColumns against sys_tablecolumns, but it returns the
        /// view-column set TypeNameResolver.ikt.
        /// </summary>
        IResultSet GetViewColumns(string[] restrictions)
        {
            Log("ADOConnectionImpl.GetViewColumns(" + FormatRestrictions(restrictions) + ")", 5);
            string table = null;
            string catalog = null;
            string schema = null;
            string column = null;
            if (restrictions.Length < 3)
            {
                table = restrictions[0];
            }
            else if (restrictions.Length == 3 || restrictions.Length == 4)
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                table = restrictions[2];
            }
            if (restrictions.Length == 4)
            {
                column = restrictions[3];
            }
            string[] columnNames = new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName" };
            string[] values = new[] { catalog, schema, table, column };
            return QuerySystemTable("sys_tablecolumns", columnNames, values, TypeNameResolver.ikt);
        }

        /// <summary>
        /// Available only when the data access is an IRelationalDataAccess; otherwise an
        /// ArgumentException is thrown. The first restriction, possibly null, is the name pattern.
        /// </summary>
        IResultSet GetCatalogs(string[] restrictions)
        {
            IRelationalDataAccess iRelationalDataAccess = DataConnection.GetDataAccess() as IRelationalDataAccess;
            if (iRelationalDataAccess == null)
            {
                throw new ArgumentException("Invalid collection");
            }
            string namePattern = ((restrictions.Length != 0) ? restrictions[0] : null) ?? null;
            return iRelationalDataAccess.GetRelationalCatalogs(namePattern);
        }

        /// <summary>
        /// Same rules as GetCatalogs, asking for users instead.
        /// </summary>
        IResultSet GetUsers(string[] restrictions)
        {
            IRelationalDataAccess iRelationalDataAccess = DataConnection.GetDataAccess() as IRelationalDataAccess;
            if (iRelationalDataAccess == null)
            {
                throw new ArgumentException("Invalid collection");
            }
            string namePattern = ((restrictions.Length != 0) ? restrictions[0] : null) ?? null;
            return iRelationalDataAccess.GetRelationalUsers(namePattern);
        }

        /// <summary>
        /// Builds a one-row DataTable directly, without TypeNameResolver.y. The quote characters
        /// come from sys_sqlinfo through QueryScalar, so this needs a working DataConnection. The
        /// parameter marker format and maximum parameter name length come from AppConfig, with
        /// defaults "@{0}" and 128.
        /// </summary>
        DataTable GetDataSourceInformation()
        {
            Log("ADOConnectionImpl.GetDataSourceInformation()", 5);
            DataTable dataTable = new DataTable(SchemaCollections.w)
            {
                Columns = 
				{
					{
						SchemaColumnNames.I,
						typeof(string)
					},
					{
						SchemaColumnNames.p,
						typeof(string)
					},
					{
						SchemaColumnNames.o,
						typeof(bool)
					},
					{
						SchemaColumnNames.f,
						typeof(string)
					},
					{
						SchemaColumnNames.L,
						typeof(string)
					},
					{
						SchemaColumnNames.c,
						typeof(string)
					},
					{
						SchemaColumnNames.X,
						typeof(string)
					},
					{
						SchemaColumnNames.q,
						typeof(GroupByBehavior)
					},
					{
						SchemaColumnNames.a,
						typeof(string)
					},
					{
						SchemaColumnNames.E,
						typeof(IdentifierCase)
					},
					{
						SchemaColumnNames.r,
						typeof(bool)
					},
					{
						SchemaColumnNames.b,
						typeof(string)
					},
					{
						SchemaColumnNames.W,
						typeof(string)
					},
					{
						SchemaColumnNames.t,
						typeof(int)
					},
					{
						SchemaColumnNames.m,
						typeof(string)
					},
					{
						SchemaColumnNames.Y,
						typeof(string)
					},
					{
						SchemaColumnNames.g,
						typeof(IdentifierCase)
					},
					{
						SchemaColumnNames.h,
						typeof(string)
					},
					{
						SchemaColumnNames.v,
						typeof(string)
					},
					{
						SchemaColumnNames.n,
						typeof(SupportedJoinOperators)
					},
					{
						SchemaColumnNames.d,
						typeof(bool)
					},
					{
						SchemaColumnNames.s,
						typeof(string)
					},
					{
						SchemaColumnNames.J,
						typeof(bool)
					},
					{
						SchemaColumnNames.U,
						typeof(bool)
					},
					{
						SchemaColumnNames.k,
						typeof(bool)
					},
					{
						SchemaColumnNames.z,
						typeof(bool)
					},
					{
						SchemaColumnNames.pI,
						typeof(bool)
					},
					{
						SchemaColumnNames.pp,
						typeof(bool)
					},
					{
						SchemaColumnNames.pc,
						typeof(bool)
					},
					{
						SchemaColumnNames.pX,
						typeof(string)
					},
					{
						SchemaColumnNames.pq,
						typeof(bool)
					},
					{
						SchemaColumnNames.pa,
						typeof(bool)
					},
					{
						SchemaColumnNames.pE,
						typeof(bool)
					},
					{
						SchemaColumnNames.pr,
						typeof(bool)
					},
					{
						SchemaColumnNames.pb,
						typeof(string)
					},
					{
						SchemaColumnNames.pW,
						typeof(string)
					}
				}
            };
            // Some typed columns are given strings such as "true", "2" and "1"; DataRow converts
            // them to the column type when they are set.
            DataRow dataRow = dataTable.NewRow();
            dataRow[SchemaColumnNames.I] = "\\.";
            dataRow[SchemaColumnNames.p] = DataSource;
            dataRow[SchemaColumnNames.o] = "true";
            dataRow[SchemaColumnNames.f] = GetQuoteOpenChar();
            dataRow[SchemaColumnNames.L] = GetQuoteCloseChar();
            dataRow[SchemaColumnNames.c] = ServerVersion;
            dataRow[SchemaColumnNames.X] = ServerVersion;
            dataRow[SchemaColumnNames.q] = "2";
            dataRow[SchemaColumnNames.a] = "(^\\[\\p{Lo}\\p{Lu}\\p{Ll}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Nd}@$#_]*$)|(^\\[[^\\]\\0]|\\]\\]+\\]$)|(^\\\"[^\\\"\\0]|\\\"\\\"+\\\"$)";
            dataRow[SchemaColumnNames.E] = "1";
            dataRow[SchemaColumnNames.r] = "false";
            dataRow[SchemaColumnNames.b] = AppConfig.i.GetConfigAsString(EvdeFen.Sql.DbOptions.ParameterMarkerFormat,"@{0}");
            dataRow[SchemaColumnNames.W] = "@[\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}\\uff3f_@#\\$]*(?=\\s+|$)";
            dataRow[SchemaColumnNames.t] = AppConfig.i.GetConfigAsInteger(EvdeFen.Sql.DbOptions.ParameterNameMaxLength, 128);
            dataRow[SchemaColumnNames.m] = "^[\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}\\uff3f_@#\\$]*(?=\\s+|$)";
            dataRow[SchemaColumnNames.Y] = "(([^\\[]|\\]\\])*)";
            dataRow[SchemaColumnNames.g] = "1";
            dataRow[SchemaColumnNames.h] = ";";
            dataRow[SchemaColumnNames.v] = "'(([^']|'')*)'";
            dataRow[SchemaColumnNames.n] = SupportedJoinOperators.Inner | SupportedJoinOperators.LeftOuter | SupportedJoinOperators.RightOuter | SupportedJoinOperators.FullOuter;
            dataRow[SchemaColumnNames.d] = true;
            dataRow[SchemaColumnNames.s] = "@";
            dataRow[SchemaColumnNames.J] = true;
            dataRow[SchemaColumnNames.U] = false;
            dataRow[SchemaColumnNames.k] = true;
            dataRow[SchemaColumnNames.z] = true;
            dataRow[SchemaColumnNames.pI] = false;
            dataRow[SchemaColumnNames.pp] = true;
            dataRow[SchemaColumnNames.pc] = true;
            dataRow[SchemaColumnNames.pX] = "M";
            dataRow[SchemaColumnNames.pq] = true;
            dataRow[SchemaColumnNames.pa] = false;
            dataRow[SchemaColumnNames.pE] = true;
            dataRow[SchemaColumnNames.pr] = true;
            dataRow[SchemaColumnNames.pb] = DataSource;
            dataRow[SchemaColumnNames.pW] = ServerVersion;
            dataTable.Rows.Add(dataRow);
            return dataTable;
        }

        /// <summary>
        /// One row per collection currently in the shared list, so its contents depend on when that
        /// list was built.
        /// </summary>
        IResultSet GetMetadataCollections()
        {
            Log("ADOConnectionImpl.GetMetadataCollection()", 5);
            return BuildResultSet(TypeNameResolver.J, GetMetadataCollectionRows());
        }

        /// <summary>
        /// One row per declared restriction of every collection in the shared list.
        /// </summary>
        IResultSet GetRestrictions()
        {
            Log("ADOConnectionImpl.GetRestrictions()", 5);
            return BuildResultSet(TypeNameResolver.ikq, GetRestrictionRows());
        }

        /// <summary>
        /// One or two restrictions mean the first is the table; three or more mean catalog, schema
        /// and table. Those three positions are the only filters sent to sys_indexes.
        /// </summary>
        IResultSet GetIndexes(string[] restrictions)
        {
            Log("ADOConnectionImpl.GetIndexes(" + FormatRestrictions(restrictions) + ")", 5);
            string table = null;
            string catalog = null;
            string schema = null;
            if (restrictions != null && restrictions.Length != 0)
            {
                string[] array = new string[restrictions.Length];
                restrictions.CopyTo(array, 0);
                if (restrictions.Length < 3)
                {
                    table = array[0];
                }
                else
                {
                    catalog = restrictions[0];
                    schema = restrictions[1];
                    table = restrictions[2];
                }
            }

            string[] columnNames = new[] { "INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME" };
            string[] values = new[] { catalog, schema, table };
            return QuerySystemTable("sys_indexes", columnNames, values, TypeNameResolver.b);
        }
        /// <summary>
        /// Uses the same sys_indexes table and mapping as GetIndexes, but returns the column set
        /// TypeNameResolver.iko.
        /// </summary>
        IResultSet GetIndexColumns(string[] restrictions)
        {
            Log("ADOConnectionImpl.GetIndexColumns(" + FormatRestrictions(restrictions) + ")", 5);
            string table = null;
            string catalog = null;
            string schema = null;
            if (restrictions != null && restrictions.Length != 0)
            {
                string[] array = new string[restrictions.Length];
                restrictions.CopyTo(array, 0);
                if (restrictions.Length < 3)
                {
                    table = array[0];
                }
                else
                {
                    catalog = restrictions[0];
                    schema = restrictions[1];
                    table = restrictions[2];
                }
            }

            string[] columnNames = new[] { "INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME" };
            string[] values = new[] { catalog, schema, table };
            return QuerySystemTable("sys_indexes", columnNames, values, TypeNameResolver.iko);
        }

        /// <summary>
        /// In the short form the first restriction is the constraint name, not the table. Three
        /// restrictions give catalog, schema and table, and four add the constraint. The fifth
        /// filter value is always "FOREIGNKEY_TYPE_IMPORT", so every query carries ForeignKeyType
        /// LIKE that constant.
        /// </summary>
        IResultSet GetForeignKeys(string[] restrictions)
        {
            Log("ADOConnectionImpl.GetForeignKeys(" + FormatRestrictions(restrictions) + ")", 5);
            string table = null;
            string catalog = null;
            string schema = null;
            string constraint = null;
            if (restrictions.Length < 3)
            {
                constraint = restrictions[0];
            }
            else if (restrictions.Length == 3)
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                table = restrictions[2];
            }
            else if (restrictions.Length == 4)
            {
                catalog = restrictions[0];
                schema = restrictions[1];
                table = restrictions[2];
                constraint = restrictions[3];
            }
            string[] columnNames = new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "CONSTRAINT_NAME", "ForeignKeyType" };
            string[] values = new[] { catalog, schema, table, constraint, "FOREIGNKEY_TYPE_IMPORT" };
            return QuerySystemTable("sys_foreignkeys", columnNames, values, TypeNameResolver.ikp);
        }

        /// <summary>
        /// The first call needs ProviderConnection set, because the extension is read from it. The
        /// result is cached statically, so later connections get the same rows even if their
        /// extension differs.
        /// </summary>
        IResultSet GetDataTypes()
        {
            Log("ADOConnectionImpl.GetDataTypes()", 5);
            if (dataTypeRows == null)
            {
                ObjectList rows = new ObjectList();
                IDataTypeExtension iDataTypeExtension = ProviderConnection.GetDataTypeExtension();
                int[] array;
                if (iDataTypeExtension != null)
                {
                    DataTypeInfo[] supportedDataTypes = iDataTypeExtension.GetSupportedDataTypes();
                    array = new int[supportedDataTypes.Length];
                    for (int i = 0; i < supportedDataTypes.Length; i++)
                    {
                        array[i] = supportedDataTypes[i].DataType;
                    }
                }
                else
                {
                    // Without a data-type extension, the codes come from TypeNameResolver.A().
                    array = TypeNameResolver.A();
                }
                int[] array2 = array;
                foreach (int dataType in array2)
                {
                    rows.Add(CreateDataTypeRow(dataType));
                }
                dataTypeRows = rows;
            }
            return BuildResultSet(TypeNameResolver.iks, dataTypeRows);
        }

        /// <summary>
        /// Before Open this returns an empty result. Otherwise the session's comma-separated
        /// keyword string becomes one single-column row per word, with empty entries dropped.
        /// </summary>
        IResultSet GetReservedWords()
        {
            Log("ADOConnectionImpl.GetReservedWords()", 5);
            if (ProviderConnection == null)
            {
                return BuildResultSet(TypeNameResolver.ikr, new ObjectList());
            }
            string[] array = ProviderConnection.GetSqlKeywords().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            ObjectList rows = new ObjectList();
            foreach (string item in array)
            {
                ObjectList row = new ObjectList();
                row.Add(item);
                rows.Add(row);
            }
            return BuildResultSet(TypeNameResolver.ikr, rows);
        }

        /// <summary>
        /// The first restriction picks the platform and defaults to "ado". When
        /// StringUtil.Tx(restrictions[1], false) is true, rows whose visible column is false are
        /// returned too. The result is the raw query result, without the wrapper the other
        /// system-table queries use.
        /// </summary>
        IResultSet GetConnectionProperties(string[] restrictions)
        {
            Log("ADOConnectionImpl.GetConnectionProperties(" + FormatRestrictions(restrictions) + ")", 5);
            string platform = restrictions.Length >= 1 ? restrictions[0] : null;
            if (platform == null)
            {
                platform = "ado";
            }
            QueryParameterCollection parameters = new QueryParameterCollection();
            // Only the platform is bound as a parameter; the visible filter is literal SQL text.
            parameters.Add(new QueryParameter("platform", platform));
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("SELECT * FROM ").Append("sys_connection_props");
            stringBuilder.Append(" WHERE platform = @platform ");
            if (restrictions.Length >= 2 && StringUtil.Tx(restrictions[1], false))
            {
                stringBuilder.Append(" AND visible in (true, false) ");
            }
            else
            {
                stringBuilder.Append(" AND visible in (true) ");
            }
            CatalogQuerySource querySource = new CatalogQuerySource(false);
            querySource.SetConnection(DataConnection);
            querySource.SetParser(SqlParser.Parse(stringBuilder.ToString(), null));
            querySource.SetOptions(1);
            querySource.ResolveTable();
            querySource.SetParameters(parameters);
            return querySource.ExecuteQuery2(parameters);
        }

        string GetQuoteOpenChar()
        {
            return QueryScalar("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_OPEN_CHAR'");
        }

        string GetQuoteCloseChar()
        {
            return QueryScalar("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_CLOSE_CHAR'");
        }

        /// <summary>
        /// Builds an in-memory result set. There is one MetaInfo per column, carrying its name and
        /// DataType, with the other arguments fixed. A SELECT over TABLE_EMPTY supplies a statement
        /// naming the columns. Each element of rows must be an ObjectList, or the cast throws.
        /// </summary>
        IResultSet BuildResultSet(SchemaCollectionColumn[] columns, ObjectList rows)
        {
            try
            {
                MetaInfo[] array = new MetaInfo[columns.Length];
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("SELECT ");
                for (int i = 0; i < columns.Length; i++)
                {
                    if (i > 0)
                    {
                        stringBuilder.Append(", ");
                    }
                    stringBuilder.Append(columns[i].Name);
                    array[i] = new MetaInfo(-1, "", "", "", "", columns[i].Name, columns[i].Name, columns[i].DataType, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
                }
                stringBuilder.Append(" FROM TABLE_EMPTY");
                SqlParser sqlParser = SqlParser.Parse(stringBuilder.ToString());
                ItemList<ObjectList> resultRows = new ItemList<ObjectList>();
                foreach (object obj in rows)
                {
                    resultRows.Add((ObjectList)obj);
                }
                // Without a provider connection, the fallback session from
                // GetAlternativeConnection is used instead, so fixed collections can be built
                // before Open.
                NativeConnectionSession connection = ProviderConnection;
                if (connection == null)
                {
                    connection = GetAlternativeConnection();
                }
                ResultFactory resultFactory = new ResultFactory(connection, null);
                return resultFactory.H(array, resultRows).H(CreateFormulaFactory(columns), new ParameterBinder(columns), sqlParser.GetStatement(), true).W();
            }
            catch (Exception ex)
            {
                throw ExceptionMapper.l(ex);
            }
        }

        ObjectList ToList(string[] values)
        {
            ObjectList list = new ObjectList();
            for (int i = 0; i < values.Length; i++)
            {
                list.Add(values[i]);
            }
            return list;
        }

        /// <summary>
        /// Formula columns are written as "Label() as Name" and the rest as "Source as Name",
        /// joined by commas. Example: TABLE_NAME→TableName plus formula F→X gives "TABLE_NAME as
        /// TableName,F() as X".
        /// </summary>
        string BuildSelectList(SchemaCollectionColumn[] columns)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (SchemaCollectionColumn column in columns)
            {
                if (stringBuilder.Length != 0)
                {
                    stringBuilder.Append(",");
                }
                if (column.Formula != null)
                {
                    stringBuilder.Append(column.Label + "() as " + column.Name);
                }
                else
                {
                    stringBuilder.Append(column.Source + " as " + column.Name);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// For each requested name, gives the index of the collection column with that name, or -1.
        /// If two columns share a name the later index wins, because the inner loop does not stop.
        /// </summary>
        int[] MapColumns(SchemaCollectionColumn[] columns, string[] columnNames)
        {
            int[] array = new int[columnNames.Length];
            for (int i = 0; i < columnNames.Length; i++)
            {
                array[i] = -1;
                for (int j = 0; j < columns.Length; j++)
                {
                    if (StringUtil.TL(columnNames[i], columns[j].Name))
                    {
                        array[i] = j;
                    }
                }
            }
            return array;
        }

        /// <summary>
        /// Log text only. Example: {"a", null} gives "'a',null", and an empty array gives "".
        /// </summary>
        string FormatRestrictions(string[] restrictions)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (string text in restrictions)
            {
                if (stringBuilder.Length != 0)
                {
                    stringBuilder.Append(",");
                }
                stringBuilder.Append((text == null) ? "null" : ("'" + text + "'"));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds one positional row whose order must match the column set TypeNameResolver.iks.
        /// The flags come from bool.ToString, so they read "True" or "False". Example: a code that
        /// resolves to System.Int32 gives "System.Int32", not-string "True", primitive "True",
        /// unsigned "False" and null quote prefix and suffix.
        /// </summary>
        ObjectList CreateDataTypeRow(int dataType)
        {
            Type type = TypeNameResolver.R(dataType);
            ObjectList row = new ObjectList();
            row.Add(TypeNameResolver.H(dataType));
            row.Add(dataType);
            row.Add(null);
            row.Add(null);
            row.Add(null);
            row.Add(type.ToString());
            row.Add(null);
            row.Add("TRUE");
            row.Add(null);
            row.Add(null);
            row.Add((type != typeof(string)).ToString() ?? "");
            row.Add(null);
            row.Add((type.GetTypeInfo().IsPrimitive || type == typeof(string)).ToString() ?? "");
            row.Add(null);
            row.Add("TRUE");
            row.Add((type != typeof(object)).ToString() ?? "");
            row.Add(null);
            row.Add((type == typeof(byte) || type == typeof(ushort) || type == typeof(uint) || type == typeof(ulong)).ToString() ?? "");
            // Only string, DateTime, TimeSpan and Guid types get a single-quote literal prefix and
            // suffix.
            if (type == typeof(string) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
            {
                row.Add("'");
                row.Add("'");
            }
            else
            {
                row.Add(null);
                row.Add(null);
            }
            row.Add(null);
            row.Add(null);
            return row;
        }

        ObjectList GetSchemaCollections()
        {
            // Built once and then shared by every instance. The catalog and user collections are
            // added only when the first caller with an open provider connection has relational
            // data access. Whatever that caller has decides the list for all later
            // connections.
            if (schemaCollections == null || !schemaCollectionsFromConnection)
            {
                ObjectList collections = new ObjectList();
                collections.Add(new SchemaCollection(SchemaCollections.w, new SchemaRestriction[0]));
                collections.Add(new SchemaCollection(SchemaCollections.p, new SchemaRestriction[]
				{
					new SchemaRestriction("Catalog", 0),
					new SchemaRestriction("Schema", 1),
					new SchemaRestriction("Table", 2),
					new SchemaRestriction("TableType", 3)
				}, 3));
                collections.Add(new SchemaCollection(SchemaCollections.K, new SchemaRestriction[0]));
                collections.Add(new SchemaCollection(SchemaCollections.L, new SchemaRestriction[0]));
                collections.Add(new SchemaCollection(SchemaCollections.h, new SchemaRestriction[]
				{
					new SchemaRestriction("Target", 0),
					new SchemaRestriction("IncludeInVisible", 1)
				}));
                collections.Add(new SchemaCollection(SchemaCollections.q, new SchemaRestriction[]
				{
					new SchemaRestriction("Catalog", 0),
					new SchemaRestriction("Schema", 1),
					new SchemaRestriction("Table", 2),
					new SchemaRestriction("Column", 3)
				}));
                collections.Add(new SchemaCollection(SchemaCollections.G, new SchemaRestriction[]
				{
					new SchemaRestriction("Catalog", 0),
					new SchemaRestriction("Schema", 1),
					new SchemaRestriction("Table", 2),
					new SchemaRestriction("TableType", 3)
				}));
                collections.Add(new SchemaCollection(SchemaCollections.A, new SchemaRestriction[]
				{
					new SchemaRestriction("Catalog", 0),
					new SchemaRestriction("Schema", 1),
					new SchemaRestriction("Table", 2),
					new SchemaRestriction("Column", 3)
				}));
                collections.Add(new SchemaCollection(SchemaCollections.u, new SchemaRestriction[]
				{
					new SchemaRestriction("Catalog", 0),
					new SchemaRestriction("Schema", 1),
					new SchemaRestriction("Name", 2),
					new SchemaRestriction("RoutineType", 3)
				}));
                collections.Add(new SchemaCollection(SchemaCollections.T, new SchemaRestriction[]
				{
					new SchemaRestriction("Catalog", 0),
					new SchemaRestriction("Schema", 1),
					new SchemaRestriction("Name", 2),
					new SchemaRestriction("ParameterName", 3)
				}));
                collections.Add(new SchemaCollection(SchemaCollections.R, new SchemaRestriction[]
				{
					new SchemaRestriction("Catalog", 0),
					new SchemaRestriction("Schema", 1),
					new SchemaRestriction("Table", 2),
					new SchemaRestriction("Name", 3)
				}));
                // This collection and the next declare five restrictions, so ValidateCollection
                // lets up to five through for them.
                collections.Add(new SchemaCollection(SchemaCollections.J, new SchemaRestriction[]
				{
					new SchemaRestriction("Catalog", 0),
					new SchemaRestriction("Schema", 1),
					new SchemaRestriction("Table", 2),
					new SchemaRestriction("TableUniqueKey", 3),
					new SchemaRestriction("Name", 4)
				}));
                collections.Add(new SchemaCollection(SchemaCollections.f, new SchemaRestriction[]
				{
					new SchemaRestriction("Catalog", 0),
					new SchemaRestriction("Schema", 1),
					new SchemaRestriction("Table", 2),
					new SchemaRestriction("TableForeignKey", 3),
					new SchemaRestriction("ColumnName", 4)
				}));
                collections.Add(new SchemaCollection(SchemaCollections.s, new SchemaRestriction[0]));
                collections.Add(new SchemaCollection(SchemaCollections.X, new SchemaRestriction[0]));
                // This needs ProviderConnection. A list built before Open is rebuilt on later
                // calls until one is made with a provider connection.
                if (ProviderConnection != null && ProviderConnection.GetDataAccess() is IRelationalDataAccess)
                {
                    collections.Add(new SchemaCollection(SchemaCollections.O, new SchemaRestriction[]
					{
						new SchemaRestriction("Name", 0)
					}));
                    collections.Add(new SchemaCollection(SchemaCollections.Y, new SchemaRestriction[]
					{
						new SchemaRestriction("Name", 0)
					}));
                }
                schemaCollections = collections;
                schemaCollectionsFromConnection = ProviderConnection != null;
            }
            return schemaCollections;
        }

        /// <summary>
        /// One row per collection: its name, then ColumnCount written twice as text.
        /// </summary>
        ObjectList GetMetadataCollectionRows()
        {
            GetSchemaCollections();
            ObjectList rows = new ObjectList();
            foreach (SchemaCollection pVP in schemaCollections)
            {
                rows.Add(ToList(new string[]
				{
					pVP.Name,
					pVP.ColumnCount.ToString(),
					pVP.ColumnCount.ToString()
				}));
            }
            return rows;
        }

        /// <summary>
        /// One row per restriction holding the collection name, restriction name, alias and width;
        /// collections with no restrictions give no rows.
        /// </summary>
        ObjectList GetRestrictionRows()
        {
            GetSchemaCollections();
            ObjectList rows = new ObjectList();
            foreach (SchemaCollection pVP in schemaCollections)
            {
                SchemaRestriction[] array = pVP.Columns;
                foreach (SchemaRestriction pVQ in array)
                {
                    rows.Add(ToList(new string[]
					{
						pVP.Name,
						pVQ.Name,
						pVQ.Alias,
						pVQ.Width.ToString()
					}));
                }
            }
            return rows;
        }

        /// <summary>
        /// Returns a new EmptyTransform as soon as any column has a Formula; when none has one, it
        /// returns null.
        /// </summary>
        FormulaFactory CreateFormulaFactory(SchemaCollectionColumn[] columns)
        {
            EmptyTransform transform = null;
            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i].Formula != null && transform == null)
                {
                    return new EmptyTransform();
                }
            }
            return transform;
        }

        /// <summary>
        /// A column matches on its alias, or on its column name when StringUtil.Nm(alias) is true.
        /// Returns the first matching index, or -1 for a null array or no match.
        /// </summary>
        int FindColumn(ColumnInfo[] columns, string name)
        {
            if (columns == null)
            {
                return -1;
            }
            for (int i = 0; i < columns.Length; i++)
            {
                ColumnInfo columnInfo = columns[i];
                if (StringUtil.Nm(columnInfo.GetColumnAlias()))
                {
                    if (StringUtil.TL(columnInfo.GetColumnName(), name))
                    {
                        return i;
                    }
                }
                else if (StringUtil.TL(columnInfo.GetColumnAlias(), name))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Forwards a session message to InfoHandler with its level; it is dropped when no handler
        /// is set.
        /// </summary>
        void IStringWriter.WriteNamedInt(string message, int level)
        {
            if (InfoHandler != null)
            {
                InfoHandler(this, new InfoMessageEventArgs(level, message));
            }
        }

        void ITransformEvents.FireTransformSchema(TransformEventArgs args)
        {
            if (TransformHandler != null)
            {
                TransformHandler.DynamicInvoke(this, args);
            }
        }

        /// <summary>
        /// Created once per instance and reused until Close clears it. Unless
        /// StringUtil.Nm(ConnectionKey) is true, each entry of the list HashUtil.S returns for the
        /// key is copied onto the new session.
        /// </summary>
        NativeConnectionSession GetAlternativeConnection()
        {
            if (alternativeConnection == null)
            {
                alternativeConnection = new NativeConnectionSession("ADO Alternative");
                if (!StringUtil.Nm(ConnectionKey))
                {
                    ArgumentList arguments = HashUtil.S(ConnectionKey);
                    KeyEnumerator enumerator = arguments.m();
                    while (enumerator.OUI())
                    {
                        string text = (string)enumerator.OUL();
                        object obj = arguments.B(text);
                        alternativeConnection.SetConnectionPropertyValue(text, obj);
                    }
                }
            }
            return alternativeConnection;
        }

        /// <summary>
        /// Messages are dropped before Open and after Close, because they go only through the
        /// provider session.
        /// </summary>
        void Log(string message, int level)
        {
            if (ProviderConnection != null)
            {
                ProviderConnection.WriteNamedCount(message, level);
            }
        }

        /// <summary>
        /// Signature of InfoHandler; WriteNamedInt passes this connection and an
        /// InfoMessageEventArgs built from the level and message.
        /// </summary>
        public delegate void InfoMessageHandler(object p0, InfoMessageEventArgs p1);
    }

}
