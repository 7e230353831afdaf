using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient {

    /// <summary>
    ///  * Wrapper class implementation using a native provider directly.<br />
    ///  * This class is intended for the CSV provider.<br />
    ///  
    /// </summary>
    internal class CsvDataAccess : DataAccessBase {
	    /* native provider's DataAccessor */
	    private XDe accessor;

	    /// <summary>
	    ///  * Checks if the native provider's connection string indicates a CSV provider.<br />
	    ///  *<br />
	    ///  * @param connectionString connection string<br />
	    ///  * @return true if specified connection string uses CSV provider<br />
	    ///  
	    /// </summary>
	    public static bool IsCsvConnection(string connectionString) {
		    // The name returned by GetDataAccessName is what this check looks for, so the two must
		    // stay the same.
		    return (!StringUtil2.Tk(connectionString) && StringUtil2.ky(connectionString, "CSVRealDbDataAccess"));
	    }

	    /// <summary>
	    ///  * Initializes a new instance<br />
	    ///  *<br />
	    ///  * @param connection connection object<br />
	    ///  * @param properties connection properties<br />
	    ///  
	    /// </summary>
	    public CsvDataAccess(IDataConnection connection, HeaderCollection properties) : base(connection) {
		    XDe ca = new XDe(null);
		    // The accessor is configured from the connection properties before the file path is
		    // set. The path is set only when the "csv_filePath" key is present.
		    ca.q(new CG(properties, null));

		    if (properties.ContainsKey("csv_filePath")) {
			    ca.B((String) properties.k("csv_filePath"));
		    }

		    accessor = ca;
	    }

	    public override ConnectionSettings7 GetDefaultSettings() {
		    ConnectionSettings7 ret = new ConnectionSettings7();
		    // A fresh settings object is made on each call. It lists the statement kinds this
		    // backend reports.
		    ret.n = new String[] {"CREATE", "DROP", "ALTER", "INSERT", "BULKINSERT"};
		    return ret;
	    }

	    public override string GetDataAccessName() {
		    return "CSVRealDbDataAccess";
	    }

	    /// <summary>
	    ///  * Returns catalog infos that this data provider has<br />
	    ///  *<br />
	    ///  * @return catalog infos that this provider has<br />
	    ///  
	    /// </summary>
	    public override CatalogInfo[] GetCatalogs() {
		    return accessor.GetCatalogs();
	    }

	    /// <summary>
	    ///  * Returns schema infos of the specified catalog<br />
	    ///  *<br />
	    ///  * @param catalog search condition of catalog object<br />
	    ///  * @return schema infos of the specified catalog<br />
	    ///  
	    /// </summary>
	    public override SchemaInfo[] GetSchemas(string catalog) {
		    return accessor.GetSchemas(catalog);
	    }

	    /// <summary>
	    ///  * Returns table infos of specified catalog. <br />
	    ///  *<br />
	    ///  * @param catalog search condition of catalog object<br />
	    ///  * @param schema search condition of schema object<br />
	    ///  * @param table search condition of table object<br />
	    ///  * @param tableTypes search condition of table types<br />
	    ///  * @return table infos of specified catalog<br />
	    ///  
	    /// </summary>
	    public override TableInfo[] GetTables(String catalog, String schema, String table, String[] tableTypes) {
		    return accessor.GetTables(catalog, schema, table, tableTypes);
	    }

	    /// <summary>
	    ///  * Returns column infos.<br />
	    ///  *<br />
	    ///  * @param catalog search condition of catalog object<br />
	    ///  * @param schema search condition of schema object<br />
	    ///  * @param table search condition of table object<br />
	    ///  * @param column search condition of column object<br />
	    ///  * @return column infos of object that meet parameter condition<br />
	    ///  
	    /// </summary>
	    public override ColumnInfo[] GetColumns(String catalog, String schema, String table, String column) {
		    // The column filter is passed on with the other arguments, as the driver's next access
		    // may narrow the columns by it.
		    return accessor.GetColumns(catalog, schema, table, column);
	    }

	    /// <summary>
	    ///  * Returns foreign key infos of the specified table.<br />
	    ///  *<br />
	    ///  * @param catalog search condition of catalog object<br />
	    ///  * @param schema search condition of schema object<br />
	    ///  * @param table search condition of table object<br />
	    ///  * @param keySeq passed through to the native provider<br />
	    ///  * @return foreign key info array<br />
	    ///  
	    /// </summary>
	    public override ForeignKeyInfo[] GetForeignKeys(String catalog, String schema, String table, int keySeq) {
		    return accessor.GetForeignKeys(catalog, schema, table, keySeq);
	    }

	    /// <summary>
	    ///  * Returns primary key infos of the specified table.<br />
	    ///  *<br />
	    ///  * @param catalog search condition of catalog object<br />
	    ///  * @param schema search condition of schema object<br />
	    ///  * @param table search condition of table object<br />
	    ///  * @return primary key info array<br />
	    ///  
	    /// </summary>
	    public override PrimaryKeyInfo[] GetPrimaryKeys(String catalog, String schema, String table) {
		    return accessor.GetPrimaryKeys(catalog, schema, table);
	    }

	    /// <summary>
	    ///  * Returns index infos of the specified catalog.<br />
	    ///  *<br />
	    ///  * @param catalog search condition of catalog object<br />
	    ///  * @param schema search condition of schema object<br />
	    ///  * @param table search condition of table object<br />
	    ///  * @return index infos<br />
	    ///  
	    /// </summary>
	    public override IndexInfo[] GetIndexes(String catalog, String schema, String table) {
		    return accessor.GetIndexes(catalog, schema, table);
	    }

	    /// <summary>
	    ///  * Returns procedure infos of the specified catalogs.<br />
	    ///  *<br />
	    ///  * @param catalog search condition of catalog object<br />
	    ///  * @param schema search condition of schema object<br />
	    ///  * @param procedure search condition of procedure object<br />
	    ///  * @return procedure infos<br />
	    ///  
	    /// </summary>
	    public override SpInfo[] GetProcedures(String catalog, String schema, String procedure) {
		    return accessor.GetProcedures(catalog, schema, procedure);
	    }

	    /// <summary>
	    ///  * Returns procedure parameter infos of the specified catalog.<br />
	    ///  *<br />
	    ///  * @param catalog search condition of catalog object<br />
	    ///  * @param schema search condition of schema object<br />
	    ///  * @param procedure search condition of procedure object<br />
	    ///  * @return procedure parameter infos of specified catalog<br />
	    ///  
	    /// </summary>
	    public override SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procedure) {
		    return accessor.GetProcedureParameters(catalog, schema, procedure);
	    }

	    /// <summary>
	    ///  * Returns function infos of the specified catalog.<br />
	    ///  *<br />
	    ///  * @param catalog search condition of catalog object<br />
	    ///  * @param schema search condition of schema object<br />
	    ///  * @param function search condition of function object<br />
	    ///  * @return function infos<br />
	    ///  
	    /// </summary>
	    public override SpInfo[] GetFunctions(String catalog, String schema, String function) {
		    return accessor.GetFunctions(catalog, schema, function);
	    }

	    /// <summary>
	    ///  * Returns function parameter infos of the specified catalog.<br />
	    ///  *<br />
	    ///  * @param catalog search condition of catalog object<br />
	    ///  * @param schema search condition of schema object<br />
	    ///  * @param function search condition of function object<br />
	    ///  * @return function parameter infos of specified catalog<br />
	    ///  
	    /// </summary>
	    public override SpParameterInfo[] GetFunctionParameters(String catalog, String schema, String function) {
		    return accessor.GetFunctionParameters(catalog, schema, function);
	    }

	    /// <summary>
	    ///  * Create a wrapper for a prepared query.<br />
	    ///  * Execution of this query is delegated to the native provider.<br />
	    ///  *<br />
	    ///  * @param statement statement to prepare<br />
	    ///  * @return PreparedResult wrapper for the native provider's prepared query<br />
	    ///  
	    /// </summary>
	    public override PreparedResult PrepareQuery(IDataStatement statement) {
		    return accessor.PrepareQuery(statement);
	    }

	    /// <summary>
	    ///  * Execute a query using the native provider's query execution method.<br />
	    ///  * Execution of this query is delegated to the native provider.<br />
	    ///  *<br />
	    ///  * @param statement statement to execute<br />
	    ///  * @param parameters query parameters<br />
	    ///  * @param options execution options<br />
	    ///  * @return IResultSet wrapper for the native provider's IResultSet<br />
	    ///  
	    /// </summary>
	    public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int options) {
		    return accessor.ExecuteQuery(statement, parameters, options);
	    }

	    /// <summary>
	    ///  * Returns the provider name<br />
	    ///  *<br />
	    ///  * @return the provider name<br />
	    ///  
	    /// </summary>
	    public override String GetProviderName() {
		    return "CSV";
	    }

	    /// <summary>
	    ///  * Unused. This method does nothing.<br />
	    ///  *<br />
	    ///  
	    /// </summary>
	    protected internal override string BuildConnectionString(VariableDictionary<string, string> properties) {
		    return null;
	    }

	    /// <summary>
	    ///  * Unused. This method does nothing.<br />
	    ///  *<br />
	    ///  
	    /// </summary>
	    protected internal override ConnectionTarget CreateConnection(string providerName, string connectionString, VariableDictionary<string, string> properties) {
		    return null;
	    }

	    /// <summary>
	    ///  * Unused. This method does nothing.<br />
	    ///  *<br />
	    ///  
	    /// </summary>
	    protected internal override QueryVisitor CreateRewriter() {
		    return null;
	    }

	    /// <summary>
	    ///  * Unused. This method does nothing.<br />
	    ///  *<br />
	    ///  
	    /// </summary>
	    public override object ConvertValue(object value, int type, int scale) {
		    // This always returns null, whatever value comes in, so a value passed through here is
		    // lost. Conversion is meant to happen inside the accessor.
		    return null;
	    }

	    /// <summary>
	    ///  * Establish a connection via the native provider.<br />
	    ///  
	    /// </summary>
	    public override void Connect() {
		    accessor.Connect();
	    }

	    /// <summary>
	    ///  * Closes a connection via the native provider.<br />
	    ///  
	    /// </summary>
	    public override void Disconnect() {
		    accessor.Disconnect();
	    }

	    /// <summary>
	    ///  * Delegates result set processing to a lazily created helper.<br />
	    ///  *<br />
	    ///  
	    /// </summary>
	    public override ReplicationResult PrepareResultSet(EvdeFen.Sql.IResultSet results, EvdeFen.Sql.SqlTable table, CastContext context) {
		    // The helper is created on first use and reused afterwards. Nothing here locks, so
		    // concurrent first calls could create more than one.
		    if (replicator == null) {
			    replicator = new ky(this);
		    }

		    return replicator.Replicate(results, table, context);
	    }

	    private ReplicationBase replicator;
    }

}
