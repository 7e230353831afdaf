namespace DataAccess {
    using EvdeFen.Sql;
    using System.Text;
    using System.IO;
    
    /// <summary>
    /// CSV database driver.
    /// </summary>
    partial class CsvDataAccess2 : IDataAccess {
        /// <summary>
        /// Lock object for thread safety
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Connection host.
        /// </summary>
        private IConnectionHost host;
        
        /// <summary>
        /// Next data access in the chain. When set, every metadata call and query preparation is
        /// forwarded to it, and the CSV file is used only when it is null.
        /// </summary>
        private EvdeFen.Sql.IDataAccess next;
        /// <summary>
        /// Output stream.
        /// </summary>
        private System.IO.TextWriter writer;
        
        /// <summary>
        /// Statement stored by PrepareQuery.
        /// </summary>
        private EvdeFen.Sql.IDataStatement preparedStatement;
        
        /// <summary>
        /// Separator character for the csv file.
        /// </summary>
        private string separator;
        
        /// <summary>
        /// Path of the CSV file. It is resolved once in Connect, from "filename" and then from
        /// "_connection", and it is never reset afterwards.
        /// </summary>
        private string filePath;
        /// <summary>
        /// Whether new files are written with a UTF-8 byte order mark. This is read from the
        /// "OutputBom" setting and defaults to true.
        /// </summary>
        private bool outputBom;

        /// <summary>
        /// With no next data access there are no transactions, so every write behaves as if
        /// auto-commit were on.
        /// </summary>
        public bool GetAutoCommit() {
            return next == null || next.GetAutoCommit();
        }

        public void SetAutoCommit(bool autoCommit) {
            if (next != null)
                next.SetAutoCommit(autoCommit);
        }

        public void BeginTransaction() {
            if (next != null)
                next.BeginTransaction();
        }

        public void CommitTransaction() {
            if (next != null)
                next.CommitTransaction();
        }

        public void RollbackTransaction() {
            if (next != null)
                next.RollbackTransaction();
        }

        /// <summary>
        /// Zero is returned when there is no next data access, because the CSV file has no
        /// isolation levels of its own.
        /// </summary>
        public int GetIsolationLevel() {
            if (next != null)
                return next.GetIsolationLevel();
            return 0;
        }

        public void SetIsolationLevel(int isolationLevel) {
            if (next != null)
                next.SetIsolationLevel(isolationLevel);
        }

        public void Reset() {
        }

        /// <summary>
        /// Get catalog info.
        /// </summary>
        public CatalogInfo[] GetCatalogs() {
            if (next != null)
                return next.GetCatalogs();
            return new CatalogInfo[0];
        }

        /// <summary>
        /// Get schema info.
        /// </summary>
        /// <param name="catalog">Catalog name.</param>
        /// <returns>List of SchemaInfo.</returns>
        public SchemaInfo[] GetSchemas(string catalog) {
            if (next != null)
                return next.GetSchemas(catalog);
            return new SchemaInfo[0];
        }

        /// <summary>
        /// Get table info.
        /// </summary>
        /// <param name="catalog">Catalog name.</param>
        /// <param name="schema">Schema name.</param>
        /// <param name="tableName">Table name.</param>
        /// <param name="types">Types of tables.</param>
        public TableInfo[] GetTables(string catalog, string schema, string tableName, string[] types) {
            if (next != null)
                return next.GetTables(catalog, schema, tableName, types);
            return new TableInfo[0];
        }

        /// <summary>
        /// Get column info.
        /// </summary>
        /// <param name="catalog">Catalog name.</param>
        /// <param name="schema">Schema name.</param>
        /// <param name="tableName">Table name.</param>
        /// <param name="columnName">Column name.</param>
        /// <returns>Array of ColumnInfo.</returns>
        public ColumnInfo[] GetColumns(string catalog, string schema, string tableName, string columnName) {
            if (next != null)
                return next.GetColumns(catalog, schema, tableName, columnName);
            // Only the header line is read. Each header field becomes a column with the same name
            // and alias, so a file with the header "a,b" yields two columns at ordinals 0 and 1.
            // The filter arguments are ignored and every column is returned.
            TextReader reader = new StreamReader(FileWriter.g(FileUtilitiesOptions.w, filePath, DataMode.INPUT));
            try {
                string[] cols = StringUtil.Yd(reader.ReadLine(), separator);
                ColumnInfo[] mcis = new ColumnInfo[cols.Length];
                for (int i = 0; i < cols.Length; i++) {
                    mcis[i] = new ColumnInfo(i, null, null, null, null, cols[i], cols[i], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, null, null, null);
                }
                return mcis;
            } finally {
                try {
                    if (reader != null)
                        reader.Close();
                }
                catch (System.Exception) {
                }
            }
        }

        /// <summary>
        /// Get primary key info.
        /// </summary>
        /// <param name="catalog">Catalog name.</param>
        /// <param name="schema">Schema name.</param>
        /// <param name="tableName">Table name.</param>
        /// <returns>List of PrimaryKeyInfo.</returns>
        public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string tableName) {
            if (next != null)
                return next.GetPrimaryKeys(catalog, schema, tableName);
            return new PrimaryKeyInfo[0];
        }

        /// <summary>
        /// Get foreign key info.
        /// </summary>
        /// <param name="catalog">Catalog name.</param>
        /// <param name="schema">Schema name.</param>
        /// <param name="tableName">Table name.</param>
        /// <param name="type">1 for primary to foreign, 2 for foreign to primary.</param>
        /// <returns>List of ForeignKeyInfo.</returns>
        public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int type) {
            if (next != null)
                return next.GetForeignKeys(catalog, schema, tableName, type);
            return new ForeignKeyInfo[0];
        }

        /// <summary>
        /// Get index info.
        /// </summary>
        /// <param name="catalog">Catalog name.</param>
        /// <param name="schema">Schema name.</param>
        /// <param name="tableName">Table name.</param>
        /// <returns>List of IndexInfo.</returns>
        public IndexInfo[] GetIndexes(string catalog, string schema, string tableName) {
            if (next != null)
                return next.GetIndexes(catalog, schema, tableName);
            return new IndexInfo[0];
        }

        /// <summary>
        /// Get procedure info.
        /// </summary>
        /// <param name="catalog">Catalog name.</param>
        /// <param name="schema">Schema name.</param>
        /// <param name="procName">Procedure name.</param>
        public SpInfo[] GetProcedures(string catalog, string schema, string procName) {
            if (next != null)
                return next.GetProcedures(catalog, schema, procName);
            return new SpInfo[0];
        }

        /// <summary>
        /// Get procedure parameter info.
        /// </summary>
        /// <param name="catalog">Catalog name.</param>
        /// <param name="schema">Schema name.</param>
        /// <param name="procName">Procedure name.</param>
        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procName) {
            if (next != null)
                return next.GetProcedureParameters(catalog, schema, procName);
            return new SpParameterInfo[0];
        }

        /// <summary>
        /// Create statement instance for this connection.
        /// </summary>
        /// <param name="query">Command info internal format.</param>
        /// <return> The statement.</return>
        public IDataStatement CreateStatement(SQLQuery query) {
            // The next data access gets the first chance to build the statement. A default
            // DataStatement is created only when it returns null or when there is no next data
            // access.
            EvdeFen.Sql.IDataStatement statement = null;
            if(next != null)
                statement = next.CreateStatement(query);
            if(statement == null)
                statement = new DataStatement(host, query);
            return statement;
        }

        /// <summary>
        /// Evaluate the query.
        /// We just store the statement and return null.
        /// Actual processing will start from ExecuteQuery().
        /// </summary>
        /// <param name="stmt">Evaluation object.</param>
        /// <return> Result of the next data access, otherwise null.</return>
        public EvdeFen.Sql.PreparedResult PrepareQuery(IDataStatement stmt) {
            if (next != null)
                return next.PrepareQuery(stmt);
            // The statement is kept so that ExecuteQuery knows a statement was prepared. The query
            // itself is always taken from the statement that is passed to ExecuteQuery.
            preparedStatement = stmt;
            return null;
        }

        /// <summary>
        /// Executes the prepared statement, or the given one, against the CSV file.
        /// </summary>
        /// <param name="stmt">Evaluation object.</param>
        /// <param name="parameters">Parameter values.</param>
        /// <param name="queryMode">Query mode.</param>
        /// <return>The results.</return>
        public IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parameters, int queryMode) {
            SQLQuery query = stmt.GetQuery();
            // The query is always taken from the given statement.
            EvdeFen.Sql.SqlParser q = query.GetQuery();
            if (q.GetCreateTable() != null) {
                CreateTable(q.GetCreateTable());
            }
            else if (q.GetInsert() != null) {
                // An INSERT writes only when it was prepared, because the values come from the
                // bound parameters. An unprepared INSERT writes nothing and returns the empty
                // result.
                if (preparedStatement != null) // from Prepare
                    _write(parameters);
            }
            else {
                // A SELECT on "sys_sqlinfo" does not read the file and falls through to the empty
                // result. Any other SELECT returns the whole file, whatever table name it uses.
                if (q.GetSelect() != null && !StringUtil.Iq(q.GetSelect().GetTableName(), "sys_sqlinfo")) {
                    return _read();
                }
                if (q.GetDrop() != null) {
                    // DROP deletes the configured file no matter which table it names.
                    _close();
                    Delete(filePath);
                }
            }
            // Statements that return no rows get an empty result set.
            return new ResultSetBuilder(host, null).SetPageSize(1).GetResultSet();
        }

        /// <summary>
        /// Verify connection.
        /// </summary>
        public void TestConnection() {
        }

        /// <summary>
        /// Connect to CSV path.
        /// </summary>
        public void Connect() {
            // The "filename" property takes priority over "_connection". A path that is already
            // set is kept when Connect is called again.
            if (StringUtil.IsNullOrEmpty(filePath)) {
                filePath = host.GetConnectionProperty("filename");
            }
            if (StringUtil.IsNullOrEmpty(filePath)) {
                filePath = host.GetConnectionProperty("_connection");
            }
            outputBom = host.GetBoolSetting("OutputBom", true);
            string delimiter = host.GetConnectionProperty("delimiter");
            if (StringUtil.IsNullOrEmpty(delimiter))
                delimiter = ",";
            // The names "tab", "semicolon" and "comma" map to their characters. Any other value is
            // used as the separator exactly as written, and an empty value becomes ",".
            if (StringSlicer.o(delimiter, "tab"))
                delimiter = "\t";
            else if (StringSlicer.o(delimiter, "semicolon"))
                delimiter = ";";
            else if (StringSlicer.o(delimiter, "comma"))
                delimiter = ",";
            separator = delimiter;
        }

        /// <summary>
        /// Disconnect from csv path.
        /// </summary>
        public void Disconnect() {
            // Closing the writer flushes any output still buffered, such as a header line written
            // without a flush.
            _close();
        }

        /// <summary>
        /// Get the next data access.
        /// </summary>
        public IDataAccess GetNext() {
            return next;
        }

        /// <summary>
        /// Cancel query progress.
        /// </summary>
        /// <param name="stmt">Evaluation object.</param>
        public void CancelQuery(IDataStatement stmt) {
        }

        /// <summary>
        /// Create a table.
        /// </summary>
        /// <param name="createTableStmt">createTableStmt.</param>
        private void CreateTable(SqlCreateTableStatement createTableStmt) {
            // When the file already exists, nothing is written. Only the plain form raises the
            // "already exists" error; the IF NOT EXISTS form returns without doing anything.
            if (StringUtil.C(filePath)) {
                if(!createTableStmt.GetCreateIfNotExists()) {
                    // Table already exists.
                    throw new ProviderException("csv", "Table already exists");
                }
                return;
            }
            EvdeFen.Sql.SqlCollection<SqlColumnDefinition> columns = createTableStmt.GetColumnDefinitions();

            ObjectList values = new ObjectList();
            for(int i = 0; i < columns.Size(); i++) {
                EvdeFen.Sql.SqlColumnDefinition column = columns.Get(i);
                values.Add(column.ColumnName);
            }
            // Only the column names are written, as a single delimited header line. Column types
            // are not stored.
            string str = StringUtil.QC(new ObjectList() { values }, separator, false);
            _write(str, false);
        }

        /// <summary>
        /// Insert into the file.
        /// </summary>
        /// <param name="parameters">Query parameters.</param>
        /// <return>Number of registered rows.</return>
        private int _write(QueryParameterCollection parameters) {
            // A null parameter collection writes an empty row. The return value is always 1,
            // whatever the number of values.
            int size = parameters == null ? 0 : parameters.Size();
            ObjectList values = new ObjectList();
            for (int i = 0; i < size; i++) {
                values.Add(parameters.Get(i).GetOriginalValue());
            }
            // The values are written in parameter order. Nothing checks that they match the header
            // columns.
            string str = StringUtil.QC(new ObjectList() { values }, separator, false);
            _write(str, true);
            return 1;
        }

        /// <summary>
        /// Return input as ResultSet.
        /// </summary>
        /// <return>The search results.</return>
        private IResultSet _read() {
            // The header line is consumed first. The rest of the stream is parsed as data, so the
            // header never appears as a row.
            TextReader reader = new StreamReader(FileWriter.g(FileUtilitiesOptions.w, filePath, DataMode.INPUT));
            try {
                string[] cols = StringUtil.Yd(reader.ReadLine(), separator);
                EvdeFen.Sql.MetaInfo[] metaInfos = new EvdeFen.Sql.MetaInfo[cols.Length];
                for (int i = 0; i < cols.Length; i++) {
                    metaInfos[i] = new EvdeFen.Sql.MetaInfo(i, null, null, null, null, cols[i], cols[i], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, null, null, null);
                }
                CsvRowCollector splitter = new CsvRowCollector();
                ValueParser parser = new ValueParser(splitter, separator, false);
                // The data is fed to the parser in blocks of 4096 characters. Rows split across
                // two blocks are handled by the parser, not here.
                char[] cbuf = new char[4096];
                int len;
                while ((len = reader.Read(cbuf, 0, 4096)) > 0)
                    parser.HF(cbuf, 0, len);
                // GetRows is taken after parser.du() is called, so a last row without a newline is
                // kept. GetRows returns null when the file has no data rows, and ApplyColumnFilter
                // receives that null.
                parser.du(); ItemList<ObjectList> result = splitter.GetRows();
                return new ResultSetBuilder(host, null).ApplyColumnFilter(metaInfos, result).GetResultSet();
            } finally {
                try {
                    if (reader != null)
                        reader.Close();
                }
                catch (System.Exception) {
                }
            }
        }

        /// <summary>
        /// Remove the file.
        /// </summary>
        /// <param name="path">File path to be removed.</param>
        private void Delete(string path) {
            // The delete uses the same lock as the writer, so it cannot run in the middle of a
            // write on this class.
            lock (syncRoot) {
                if (StringUtil.C(path)) {
                    StringUtil.Hn(path);
                }
            }
        }

        /// <summary>
        /// Open stream.
        /// </summary>
        private void _open(string path, bool bom) {
            lock (syncRoot) {
                if (writer == null) {
                    StringUtil.C(path);
                    // The file is opened in OVERWRITE mode once per connection. The first write
                    // after Connect or after _close replaces what the file held, and later writes
                    // reuse the same open writer.
                    Stream fos = FileWriter.C(FileUtilitiesOptions.w, path, DataMode.OVERWRITE, true);
                    Encoding encoding;
                    // Encoding.UTF8 emits a byte order mark. UTF8Encoding(false) does not.
                    if(bom)
                        encoding = Encoding.UTF8;
                    else
                        encoding = new UTF8Encoding(false);
                    writer = new StreamWriter(fos, encoding);
                }
            }
        }

        /// <summary>
        /// Write to the file.
        /// </summary>
        private void _write(string text, bool flush) {
            lock (syncRoot) {
                // The writer is opened lazily on the first write. The lock taken again inside
                // _open is the same lock, which is re-entrant.
                if (writer == null) _open(filePath, outputBom);
                if (text != null) {
                    writer.Write(text);
                    if (flush) writer.Flush();
                }
            }
        }

        /// <summary>
        /// Close stream.
        /// </summary>
        private void _close() {
            lock (syncRoot) {
                // The writer is cleared even though Close is called first, so the next write opens
                // the file again.
                if (writer != null) writer.Close();
                writer = null;
            }
        }
    }
}
