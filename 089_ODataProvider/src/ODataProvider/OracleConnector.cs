/*
 * Adapts the shared driver data-access base to Oracle. It caps identifier length by server
 * version, maps logical column types to Oracle types, rewrites limit/offset queries into nested
 * ROWNUM filters, wraps procedure calls in call-escape braces, and reads column and procedure
 * metadata. Bulk loads go through session temp tables made by CreateTempTable and folded into the
 * target by MergeTempTable, which brackets one MERGE with PreWrite and PostWrite so the target's
 * indexes and primary key go offline and come back around the write. ValidateReplication checks
 * archive-log mode, supplemental logging and flashback archiving and records which route
 * CreateCaptureStrategy builds on its first call, so it must run first. The version, log-mode info
 * and the chosen strategy are cached on the instance and reused by later calls.
 */
namespace ODataProvider {
using System;
using System.Text;

using EvdeFen.Sql;

internal class OracleConnector : DriverDataAccess
{
    /// <summary>
    /// Filled lazily by the first ValidateReplication call from ReadLogModeInfo and reused after
    /// that, even if that read stopped partway.
    /// </summary>
    protected internal LogModeInfo LogInfo;
    /// <summary>
    /// Identifier length cap set in Initialize: 30 before version 12, 128 from version 12 on, or a
    /// lower configured value. It is used when shortening table names for temp tables, merges,
    /// truncates and the SQL dialect.
    /// </summary>
    private int maxNameLength;
    /// <summary>
    /// Names of temp tables this instance created. It stays null until the first CreateTempTable,
    /// so every reader checks for null before calling Contains.
    /// </summary>
    private ItemList2<string> tempTables;
    /// <summary>
    /// Only the first strategy built is kept; see CreateCaptureStrategy.
    /// </summary>
    private CdcProviderBase captureStrategy;
    /// <summary>
    /// Indexes and constraints that PreWrite took offline. Each entry stores the table name in
    /// ServerName, the index name in UserName, the constraint name in Password and the constraint
    /// type in DatabaseName. PostWrite walks this list to bring them back.
    /// </summary>
    private ItemList<ConnectionSettings3> disabledIndexes = new ItemList<ConnectionSettings3>();
    /// <summary>
    /// Starts true and only ValidateReplication changes it, so a strategy built before that check
    /// takes the first branch in CreateCaptureStrategy.
    /// </summary>
    private bool useLogMiner = true;
    /// <summary>
    /// While true, PreWrite and PostWrite leave registered temp tables alone. It starts true, and
    /// CreateTempTable sets it to true again after each table.
    /// </summary>
    private bool skipTempTableWrites = true;

    public OracleConnector(IDataConnection connection) : base(connection)
    {
    }

    /// <summary>
    /// Runs the base set-up first. Only when settings are applied does it derive maxNameLength,
    /// which may query the server version on the first call.
    /// </summary>
    protected internal override void Initialize(bool applySettings)
    {
        base.Initialize(applySettings);
        aoe = ChangeCaptureAccess.anq;
        if (applySettings)
        {
            // Example: a server reporting major version 19 gets a limit of 128 and version 11 gets
            // 30. If the version query fails, the 12.0 fallback gives 128.
            int limit = GetVersion().a >= 12 ? 128 : 30;
            maxNameLength = StringUtil.Tk(OK("tablenamemaxsize"), limit);
            // A configured value above the limit, or -1, falls back to the limit. For example, 200
            // on version 19 becomes 128, while 64 stays 64.
            if (maxNameLength > limit || maxNameLength == -1)
            {
                maxNameLength = limit;
            }
        }
    }

    public override string GetDataAccessName()
    {
        return "CDataOracleDataAccess";
    }

    /// <summary>
    /// Queries the server once and keeps the result in aon; later calls return that same object.
    /// </summary>
    public OracleVersion GetVersion()
    {
        if (aon == null)
        {
            aon = QueryVersion();
        }
        return aon;
    }

    /// <summary>
    /// Reads the product version text from PRODUCT_COMPONENT_VERSION and builds an OracleVersion
    /// from the first two parts of the '.' split. The first part is what callers compare against
    /// 12.
    /// </summary>
    private OracleVersion QueryVersion()
    {
        IDataStatement statement = null;
        IResultSet resultSet = null;
        try
        {
            string sql = "SELECT VERSION FROM PRODUCT_COMPONENT_VERSION WHERE PRODUCT LIKE 'Oracle%'";
            statement = CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
            resultSet = ExecuteQuery(statement, null, 0);
            if (resultSet.Next())
            {
                string version = (string)resultSet.GetValue(0);
                this.y(ChangeCaptureAccess.ano, "Current database version: {0}", new object[] { version });
                string[] parts = StringUtil.Nf(version, '.');
                // If the version text has fewer than two parts, the indexing throws and lands in
                // the catch below, and the method returns the 12.0 fallback.
                return new OracleVersion(StringUtil.NG(parts[0]), StringUtil.NG(parts[1]));
            }
        } catch (System.Exception ex)
        {
            this.y(ChangeCaptureAccess.ann, "Getting Oracle version is failed. error: {0}", new object[] { StringUtil.CJ(ex) });
        } finally
        {
            // Each close has its own try, so a failing result-set close cannot stop the statement
            // from being closed.
            if (resultSet != null)
            {
                try
                {
                    resultSet.Close();
                } catch (System.Exception)
                {
                }
            }
            if (statement != null)
            {
                try
                {
                    statement.Close();
                } catch (System.Exception)
                {
                }
            }
        }
        // Reached when no row comes back or anything above failed; callers then treat the server
        // as version 12.
        return new OracleVersion(12, 0);
    }

    /// <summary>
    /// Logs the request and delegates the lookup. The column argument takes part in neither step,
    /// so all columns of the table come back.
    /// </summary>
    public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
    {
        MY();
        v(StringUtil.rd("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), ChangeCaptureAccess.ann);
        return this.j(catalog, schema, table);
    }

    /// <summary>
    /// Returns the same provider result whatever catalog, schema or properties are passed.
    /// </summary>
    protected internal override ProviderResult ParseObjectName(string catalog, string schema, KeyValueMap<string, string> properties)
    {
        return ProviderResult.o("System.Data.CData.OracleOci");
    }

    /// <summary>
    /// Each call builds a new rewriter with the current maxNameLength, so it reflects the value set
    /// by Initialize.
    /// </summary>
    protected internal override SqlNameNormalizer CreateSqlDialect()
    {
        return new InstrFunctionRewriter(this, maxNameLength, false, true);
    }

    /// <summary>
    /// Builds a fresh list on each call, with entries added in a fixed order. Several entries share
    /// one Oracle type name (VARCHAR2, NUMBER, BLOB, TIMESTAMP) and differ in the values set in H
    /// and V.
    /// </summary>
    protected internal override ObjectList CreateDataTypeMap()
    {
        ObjectList map = new ObjectList();
        TypeMapping varcharType = new TypeMapping();
        varcharType.D = "VARCHAR2";
        varcharType.V = 16;
        varcharType.U = 4000;
        varcharType.W = "VARCHAR2({0})";
        varcharType.J = "length";
        varcharType.H = "VARCHAR";
        varcharType.A = false;
        varcharType.Q = true;
        varcharType.C = null;
        varcharType.l = null;
        map.Add(varcharType);
        TypeMapping clobType = new TypeMapping();
        clobType.D = "CLOB";
        clobType.V = 16;
        clobType.U = int.MaxValue;
        clobType.W = "CLOB";
        clobType.J = null;
        clobType.H = "VARCHAR";
        clobType.A = true;
        clobType.Q = true;
        clobType.C = null;
        clobType.l = null;
        map.Add(clobType);
        TypeMapping charType = new TypeMapping();
        charType.D = "CHAR";
        charType.V = 23;
        charType.U = 255;
        charType.W = "CHAR({0})";
        charType.J = "length";
        charType.H = "CHAR";
        charType.A = false;
        charType.Q = true;
        charType.C = null;
        charType.l = null;
        map.Add(charType);
        // This second VARCHAR2 entry shares V 23 and H CHAR with the CHAR entry but allows
        // int.MaxValue in U. It is one of two entries that also set i.
        TypeMapping longCharType = new TypeMapping();
        longCharType.D = "VARCHAR2";
        longCharType.i = 16;
        longCharType.V = 23;
        longCharType.U = int.MaxValue;
        longCharType.W = "VARCHAR2({0})";
        longCharType.J = "length";
        longCharType.H = "CHAR";
        longCharType.A = false;
        longCharType.Q = true;
        longCharType.C = null;
        longCharType.l = null;
        map.Add(longCharType);
        // The entry named BIT uses code 3, the code for which ConvertValue turns booleans into 1
        // or 0.
        TypeMapping bitType = new TypeMapping();
        bitType.D = "NUMBER";
        bitType.i = 7;
        bitType.V = 3;
        bitType.U = 38;
        bitType.W = "NUMBER";
        bitType.J = null;
        bitType.H = "BIT";
        bitType.A = true;
        bitType.Q = true;
        bitType.C = null;
        bitType.l = null;
        map.Add(bitType);
        TypeMapping binaryType = new TypeMapping();
        binaryType.D = "BLOB";
        binaryType.V = 1;
        binaryType.U = int.MaxValue;
        binaryType.W = "BLOB";
        binaryType.J = null;
        binaryType.H = "BINARY";
        binaryType.A = true;
        binaryType.Q = true;
        binaryType.C = null;
        binaryType.l = null;
        map.Add(binaryType);
        TypeMapping varbinaryType = new TypeMapping();
        varbinaryType.D = "BLOB";
        varbinaryType.V = 1;
        varbinaryType.U = int.MaxValue;
        varbinaryType.W = "BLOB";
        varbinaryType.J = null;
        varbinaryType.H = "VARBINARY";
        varbinaryType.A = true;
        varbinaryType.Q = true;
        varbinaryType.C = null;
        varbinaryType.l = null;
        map.Add(varbinaryType);
        TypeMapping bigintType = new TypeMapping();
        bigintType.D = "NUMBER";
        bigintType.V = 12;
        bigintType.U = 38;
        bigintType.W = "NUMBER";
        bigintType.J = null;
        bigintType.H = "BIGINT";
        bigintType.A = true;
        bigintType.Q = true;
        bigintType.C = null;
        bigintType.l = null;
        map.Add(bigintType);
        TypeMapping integerType = new TypeMapping();
        integerType.D = "NUMBER";
        integerType.V = 11;
        integerType.U = 38;
        integerType.W = "NUMBER";
        integerType.J = null;
        integerType.H = "INTEGER";
        integerType.A = true;
        integerType.Q = true;
        integerType.C = null;
        integerType.l = null;
        map.Add(integerType);
        TypeMapping smallintType = new TypeMapping();
        smallintType.D = "NUMBER";
        smallintType.V = 10;
        smallintType.U = 38;
        smallintType.W = "NUMBER";
        smallintType.J = null;
        smallintType.H = "SMALLINT";
        smallintType.A = true;
        smallintType.Q = true;
        smallintType.C = null;
        smallintType.l = null;
        map.Add(smallintType);
        TypeMapping floatType = new TypeMapping();
        floatType.D = "NUMBER";
        floatType.V = 15;
        floatType.U = 38;
        floatType.W = "NUMBER";
        floatType.J = null;
        floatType.H = "FLOAT";
        floatType.A = true;
        floatType.Q = true;
        floatType.C = null;
        floatType.l = null;
        map.Add(floatType);
        TypeMapping doubleType = new TypeMapping();
        doubleType.D = "NUMBER";
        doubleType.V = 8;
        doubleType.U = 38;
        doubleType.W = "NUMBER";
        doubleType.J = null;
        doubleType.H = "DOUBLE";
        doubleType.A = true;
        doubleType.Q = true;
        doubleType.C = null;
        doubleType.l = null;
        map.Add(doubleType);
        TypeMapping decimalType = new TypeMapping();
        decimalType.D = "NUMBER";
        decimalType.V = 7;
        decimalType.U = 38;
        decimalType.W = "NUMBER";
        decimalType.J = null;
        decimalType.H = "DECIMAL";
        decimalType.A = true;
        decimalType.Q = true;
        decimalType.C = null;
        decimalType.l = null;
        map.Add(decimalType);
        TypeMapping dateType = new TypeMapping();
        dateType.D = "DATE";
        dateType.V = 5;
        dateType.U = 7;
        dateType.W = "DATE";
        dateType.J = null;
        dateType.H = "DATE";
        dateType.A = true;
        dateType.Q = true;
        dateType.C = null;
        dateType.l = null;
        map.Add(dateType);
        TypeMapping timeType = new TypeMapping();
        timeType.D = "TIMESTAMP";
        timeType.V = 17;
        timeType.U = 11;
        timeType.W = "TIMESTAMP";
        timeType.J = null;
        timeType.H = "TIME";
        timeType.A = true;
        timeType.Q = true;
        timeType.C = null;
        timeType.l = null;
        map.Add(timeType);
        TypeMapping timestampType = new TypeMapping();
        timestampType.D = "TIMESTAMP";
        timestampType.V = 6;
        timestampType.U = 11;
        timestampType.W = "TIMESTAMP";
        timestampType.J = null;
        timestampType.H = "TIMESTAMP";
        timestampType.A = true;
        timestampType.Q = true;
        timestampType.C = null;
        timestampType.l = null;
        map.Add(timestampType);
        // The UUID entry uses code 9, matching the special cases in ReadColumnMetadata and
        // ConvertValue. It is the only entry with Q set to false.
        TypeMapping uuidType = new TypeMapping();
        uuidType.D = "VARCHAR2(36)";
        uuidType.V = 9;
        uuidType.U = 36;
        uuidType.W = "VARCHAR2(36)";
        uuidType.J = null;
        uuidType.H = "UUID";
        uuidType.A = false;
        uuidType.Q = false;
        uuidType.C = null;
        uuidType.l = null;
        map.Add(uuidType);
        return map;
    }

    /// <summary>
    /// Builds one column description from a metadata row, taking catalog, schema and table from the
    /// row when present and from the arguments otherwise.
    /// </summary>
    protected internal override ColumnInfo CreateColumnInfo(RowReader reader, string catalog, string schema, string table, ItemList2<string> keyColumns, ItemList2<string> extraColumns)
    {
        string catalogName = reader.GetStringOrDefault("CatalogName", catalog);
        string schemaName = reader.GetStringOrDefault("SchemaName", schema);
        string tableName = reader.GetStringOrDefault("TableName", table);
        string columnName = reader.GetString("ColumnName");
        // A missing DataType becomes -99 and a missing Length becomes 2000.
        int dataType = reader.GetIntOrDefault("DataType", -99);
        int length = reader.GetIntOrDefault("Length", 2000);
        string searchable = this.VO(reader.GetIntOrDefault("DataType", -99), "");
        // The extra list is a flat sequence of name/value pairs: SystemDataType with the type
        // name, then each requested extra column with its row value, then isSearchable and
        // IsPseudoColumn.
        ItemList2<string> extra = new ItemList2<string>();
        extra.Add("SystemDataType");
        string dataTypeName = reader.GetString("DataTypeName");
        extra.Add(dataTypeName);
        if (extraColumns != null && extraColumns.Ux() > 0)
        {
            for (int index = 0; index < extraColumns.Ux(); index++)
            {
                extra.Add(extraColumns.VI(index));
                extra.Add(reader.GetString(extraColumns.VI(index)));
            }
        }
        extra.Add("isSearchable");
        extra.Add(searchable);
        extra.Add("IsPseudoColumn");
        extra.Add(reader.GetString("IsPseudoColumn"));
        // A column counts as a key when the row says so or its name is in keyColumns. The
        // IsNullable text goes through Tx with true as the default.
        return new ColumnInfo(reader.GetInt("Ordinal"), catalogName, schemaName, tableName, columnName, dataType, 0, length, reader.GetInt("NumericPrecision"), reader.GetInt("NumericScale"), reader.GetBool("IsGeneratedColumn"), true, reader.GetBool("IsHidden"), StringUtil.Tx(reader.GetString("IsNullable"), true), reader.GetBool("IsReadOnly"), reader.GetBool("IsKey") || keyColumns != null && keyColumns.Contains(columnName), reader.GetBool("IsAutoIncrement"), reader.GetString("Description"), (string)null, extra);
    }

    /// <summary>
    /// Before a DROP TABLE runs, the named table is truncated if this instance created it as a temp
    /// table, the same truncate-then-drop order DropTempTable uses. Truncate errors are logged, not
    /// thrown, so the drop still runs.
    /// </summary>
    public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int maxRows)
    {
        if (statement.GetQuery().GetQuery().GetStatementType() == StatementType.DROP)
        {
            SqlDropStatement drop = statement.GetQuery().GetQuery().GetDrop();
            if (drop != null && StringUtil.Tm("TABLE", drop.DropTargetType()))
            {
                SqlTable table = drop.GetTable();
                TruncateTempTable(table);
            }
        }
        return base.ExecuteQuery(statement, parameters, maxRows);
    }

    /// <summary>
    /// Turns a data reader's schema table into one MetaInfo per result field, in field order, using
    /// defaults wherever an optional schema column is absent.
    /// </summary>
    protected internal override ItemList2<MetaInfo> ReadColumnMetadata(System.Data.IDataReader reader, SqlStatement statement)
    {
        System.Data.DataTable schemaTable;
        int fieldCount;
        ItemList2<MetaInfo> result;
        schemaTable = reader.GetSchemaTable();
        fieldCount = reader.FieldCount;
        result = new ItemList2<MetaInfo>();
        for (int index = 0; index < fieldCount; index++)
        {
            int ordinal = index;
            System.Data.DataRow row = schemaTable.Rows[ordinal];
            string catalogName = null;
            // DataRow throws when the named column does not exist, so this lookup is guarded and
            // leaves catalogName null in that case.
            try
            {
                catalogName = row["BaseCatalogName"] as string;
            } catch (System.Exception)
            {
            }
            string schemaName = row["BaseSchemaName"] as string;
            string tableName = null;
            string tableAlias = null;
            // The parsed statement's own tables are used only when its column count equals the
            // reader's field count, because the mapping is done by position.
            if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount)
            {
                SqlTable table = ChangeCaptureAccess.vR(statement, index);
                if (table != null)
                {
                    tableName = table.GetName();
                    tableAlias = table.GetAlias();
                }
            }
            // Fallback order is BaseTableName, then TableName, with the alias set to the same
            // name.
            if (tableName == null)
            {
                try
                {
                    tableName = row["BaseTableName"] as string;
                } catch
                {
                    try
                    {
                        tableName = row["TableName"] as string;
                    } catch
                    {
                    }
                }
                tableAlias = tableName;
            }
            string columnName = row["ColumnName"] as string;
            bool isKey = false;
            // IsKey and the other optional flags are read only if the schema table has that
            // column; otherwise they default to false.
            isKey = schemaTable.Columns.IndexOf("IsKey") > -1 ? ChangeCaptureAccess.vm(row["IsKey"], false) : false;
            int dataType = 16;
            // A non-null DataType cell leads to CompactDataType with 16 as the fallback. A null
            // DataType uses DataTypeName through bI, or 16 when that is null too.
            if (System.DBNull.Value.Equals(row["DataType"]))
            {
                if (System.DBNull.Value.Equals(row["DataTypeName"]))
                {
                    dataType = 16;
                } else
                {
                    dataType = bI((string)row["DataTypeName"]);
                }
            } else
            {
                dataType = StringUtil.Tk((string)row["CompactDataType"], 16);
            }
            string typeName = EdmTypeMapper.N(dataType);
            if (dataType == 9)
            {
                typeName = "UUID";
            }
            ItemList2<string> extra = new ItemList2<string>();
            extra.Add("SystemDataType");
            extra.Add(typeName);
            // When those schema columns are missing, nullable defaults to the opposite of isKey
            // and the ordinal defaults to the loop index.
            result.Add(new MetaInfo(schemaTable.Columns.IndexOf("Ordinal") > -1 ? ChangeCaptureAccess.W(row["Ordinal"], ordinal) : ordinal, catalogName, schemaName, tableName, tableAlias, columnName, columnName, dataType, 0, schemaTable.Columns.IndexOf("ColumnSize") > -1 ? ChangeCaptureAccess.W(row["ColumnSize"], 0) : 0, schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? ChangeCaptureAccess.W(row["NumericPrecision"], 0) : 0, schemaTable.Columns.IndexOf("NumericScale") > -1 ? ChangeCaptureAccess.W(row["NumericScale"], 0) : 0, false, false, false, schemaTable.Columns.IndexOf("IsNullable") > -1 ? ChangeCaptureAccess.vm(row["IsNullable"], !isKey) : !isKey, schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? ChangeCaptureAccess.vm(row["IsReadOnly"], false) : false, isKey, schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? ChangeCaptureAccess.vm(row["IsAutoIncrement"], false) : false, null, null, extra));
        }
        return result;
    }

    /// <summary>
    /// Order matters: PreWrite runs before the MERGE, and PostWrite runs in finally even when the
    /// MERGE fails. The source temp table is truncated only after a successful merge.
    /// </summary>
    public override void MergeTempTable(SqlTable source, SqlTable target, CacheOptions options)
    {
        // When i() returns false, the merge is refused with NotSupportedFailure before any SQL is
        // sent.
        if (!this.i())
        {
            throw new NotSupportedFailure(ErrorMessages2.GetMessage("The merge operation is not supported in {0} data base.", new object[] { GetProviderName() }));
        }
        ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
        ItemList2<string> columnNames = new ItemList2<string>();
        ItemList2<int> keyIndexList = new ItemList2<int>();
        // Records each target column name and the positions of the columns SqlTableHelper2 marks
        // as keys for the given options. These positions drive the ON clause in BuildMergeSql.
        for (int index = 0, count = columns.Length; index < count; index++)
        {
            ColumnInfo column = columns[index];
            columnNames.Add(column.GetColumnName());
            if (SqlTableHelper2.IsKeyColumn(column, options))
            {
                keyIndexList.Add(index);
            }
        }
        int[] keyIndexes = new int[keyIndexList.Ux()];
        for (int position = 0; position < keyIndexes.Length; position++)
        {
            keyIndexes[position] = keyIndexList.VI(position);
        }
        // Both names are shortened to maxNameLength the same way temp tables were named, so the
        // merge refers to the tables that were created.
        string targetName = bD(ChangeCaptureAccess.vd(target, maxNameLength));
        string sourceName = bD(ChangeCaptureAccess.vd(source, maxNameLength));
        string mergeSql = BuildMergeSql(targetName, sourceName, columnNames, keyIndexes);
        try
        {
            PreWrite(target, options);
            m(new SQLQuery(new SqlParser(mergeSql, (SqlStatement)null, StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
        } finally
        {
            PostWrite(target, options);
        }
        TruncateTempTable(source);
    }

    /// <summary>
    /// Undoes PreWrite for one table. Plain indexes recorded for it come back with ALTER INDEX ...
    /// REBUILD first, then primary keys with ENABLE CONSTRAINT. Temp tables are skipped while
    /// skipTempTableWrites is true.
    /// </summary>
    public override void PostWrite(SqlTable table, CacheOptions options)
    {
        SqlTable target = ChangeCaptureAccess.vd(table, maxNameLength);
        if (tempTables != null && tempTables.Contains(target.GetName()) && this.skipTempTableWrites)
        {
            this.y(ChangeCaptureAccess.ano, "Ignore PostWrite when the '{0}' table is the temp table. ", new object[] { target.GetName() });
            return;
        }
        try
        {
            // Both loops run from the last position down to zero, and each handled entry is passed
            // to H at its position.
            for (int index = disabledIndexes.y() - 1; index >= 0; index--)
            {
                ConnectionSettings3 entry = disabledIndexes.C(index);
                if (StringUtil.TL(entry.ServerName, target.GetName()) && !StringUtil.TL("P", entry.DatabaseName))
                {
                    this.y(ChangeCaptureAccess.ano, "Enable the '{0}' index.", new object[] { entry.UserName });
                    m(new SQLQuery(new SqlParser("ALTER INDEX " + entry.UserName + " REBUILD", (SqlStatement)null, StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
                    disabledIndexes.H(index);
                }
            }
            for (int index = disabledIndexes.y() - 1; index >= 0; index--)
            {
                ConnectionSettings3 entry = disabledIndexes.C(index);
                if (StringUtil.TL(entry.ServerName, target.GetName()) && StringUtil.TL("P", entry.DatabaseName))
                {
                    this.y(ChangeCaptureAccess.ano, "Enable the '{0}' primary key. ", new object[] { entry.Password });
                    m(new SQLQuery(new SqlParser("ALTER TABLE " + bD(target) + " ENABLE CONSTRAINT " + entry.Password, (SqlStatement)null, StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
                    disabledIndexes.H(index);
                }
            }
        } catch (System.Exception ex)
        {
            // Any failure is logged and swallowed, so PostWrite never raises to the caller,
            // including from MergeTempTable's finally.
            this.y(ChangeCaptureAccess.anm, "Invoking postWrite is failed, ERROR: {0}", new object[] { StringUtil.CJ(ex) });
        }
    }

    /// <summary>
    /// Finds every index on the table (by owner when a schema is given, and by name) and the
    /// constraint that uses it, and records them in disabledIndexes. It then takes each offline: a
    /// constraint of type P is disabled, and any other index is marked UNUSABLE.
    /// </summary>
    public override void PreWrite(SqlTable table, CacheOptions options)
    {
        SqlTable target = ChangeCaptureAccess.vd(table, maxNameLength);
        if (tempTables != null && tempTables.Contains(target.GetName()) && this.skipTempTableWrites)
        {
            this.y(ChangeCaptureAccess.ano, "Ignore PreWrite when the '{0}' table is the temp table. ", new object[] { target.GetName() });
            return;
        }
        SqlStringBuilder sql = new SqlStringBuilder();
        // The WHERE text is built first and the SELECT head is inserted at position 0 afterwards.
        // Single quotes in schema and table names are doubled so they stay inside the literals.
        if (!StringUtil.Nm(target.GetSchema()))
        {
            sql.OGI(" i.TABLE_OWNER='").OGI(target.GetSchema().Replace("'", "''")).OGI("'");
        }
        // AND joins the name filter only when an owner filter was already written.
        if (!StringUtil.Nm(target.GetName()) && sql.W() > 0)
        {
            sql.OGI(" AND ");
            sql.OGI(" i.TABLE_NAME='").OGI(target.GetName().Replace("'", "''")).OGI("'");
        } else if (!StringUtil.Nm(target.GetName()) && sql.W() == 0)
        {
            sql.OGI(" i.TABLE_NAME='").OGI(target.GetName().Replace("'", "''")).OGI("'");
        }
        sql.nz(0, "SELECT i.INDEX_NAME, c.CONSTRAINT_TYPE, c.CONSTRAINT_NAME " + "FROM ALL_INDEXES i LEFT JOIN USER_CONSTRAINTS c ON i.INDEX_NAME=c.INDEX_NAME AND i.TABLE_OWNER=c.OWNER " + "WHERE ");
        RowReader reader = null;
        try
        {
            try
            {
                reader = this.u(sql.ToString(), new QueryParameterCollection());
                while (reader.Read())
                {
                    ConnectionSettings3 entry = new ConnectionSettings3();
                    entry.ServerName = target.GetName();
                    entry.UserName = reader.GetStringOrDefault("INDEX_NAME", "");
                    entry.Password = reader.GetStringOrDefault("CONSTRAINT_NAME", "");
                    // Rows without a joined constraint still get an entry, with their constraint
                    // fields taken from the given default.
                    entry.DatabaseName = reader.GetStringOrDefault("CONSTRAINT_TYPE", "");
                    disabledIndexes.Add(entry);
                }
            } finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            // The loop checks every recorded entry and acts only on those whose table name matches
            // this target.
            for (int index = 0; index < disabledIndexes.y(); index++)
            {
                ConnectionSettings3 entry = disabledIndexes.C(index);
                if (StringUtil.TL(entry.ServerName, target.GetName()))
                {
                    if (StringUtil.TL("P", entry.DatabaseName))
                    {
                        this.y(ChangeCaptureAccess.ano, "Disable the '{0}' primary key. ", new object[] { entry.Password });
                        m(new SQLQuery(new SqlParser("ALTER TABLE " + bD(target) + " DISABLE CONSTRAINT " + entry.Password, (SqlStatement)null, StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
                    } else
                    {
                        this.y(ChangeCaptureAccess.ano, "Disable the '{0}' index.", new object[] { entry.UserName });
                        m(new SQLQuery(new SqlParser("ALTER INDEX " + entry.UserName + " UNUSABLE", (SqlStatement)null, StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
                    }
                }
            }
        } catch (System.Exception ex)
        {
            // As in PostWrite, failures are logged and not rethrown, so the caller's write goes
            // ahead even if some indexes stayed active.
            this.y(ChangeCaptureAccess.anm, "Invoking preWrite is failed. ERROR: {0}", new object[] { StringUtil.CJ(ex) });
        }
    }

    /// <summary>
    /// Creates a session temp table shaped like the source table and named from temp. It registers
    /// the name so later truncates and PreWrite/PostWrite recognize the table.
    /// </summary>
    public override SqlTable CreateTempTable(SqlTable source, SqlTable temp, bool dropExisting, CacheOptions options)
    {
        // The source name, schema and temp name are escaped with BracketEscaper.j. The names are
        // shortened by vI to maxNameLength, and each goes through Nx when aow reports upper-case
        // identifiers.
        string sourceName = BracketEscaper.j(source.GetName(), aow);
        sourceName = ChangeCaptureAccess.vI(sourceName, maxNameLength);
        sourceName = aow.GetStoresUpperCaseIdentifiers() ? StringUtil.Nx(sourceName) : sourceName;
        string schema = BracketEscaper.j(source.GetSchema(), aow);
        schema = aow.GetStoresUpperCaseIdentifiers() ? StringUtil.Nx(schema) : schema;
        string tempName = BracketEscaper.j(temp.GetName(), aow);
        tempName = ChangeCaptureAccess.vI(tempName, maxNameLength);
        tempName = aow.GetStoresUpperCaseIdentifiers() ? StringUtil.Nx(tempName) : tempName;
        // The catalog is left out of the temp table's name.
        SqlTable tempTable = SqlTable.CreateBuilder((string)null, schema, tempName).Build();
        // Dropping first runs DropTempTable, which tolerates a table that does not exist yet.
        if (dropExisting)
        {
            DropTempTable(tempTable);
        }
        try
        {
            ColumnInfo[] columns = GetColumns(source.GetCatalog(), source.GetSchema(), sourceName, null);
            // A source without columns aborts. This and any creation error are rethrown as one
            // provider error that names the temp table.
            if (columns == null || columns.Length < 1)
            {
                throw new System.Exception("Lack of the column information.");
            }
            SqlTableHelper2.CreateTableFromColumns(this, tempTable, columns, "GLOBAL TEMPORARY", "PRESERVE", options);
            this.skipTempTableWrites = true;
        } catch (System.Exception ex)
        {
            throw ErrorMessages2.CreateError(GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] { tempTable == null ? "" : tempTable.GetFullName(), StringUtil.CJ(ex) });
        }
        // Registration happens only after the create succeeded, so a failed create leaves no name
        // in tempTables.
        if (tempTables == null)
        {
            tempTables = new ItemList2<string>();
        }
        tempTables.Add(tempTable.GetName());
        return tempTable;
    }

    /// <summary>
    /// Applies the name rewriter from CreateSqlDialect to the parsed statement, then renders it
    /// with the Oracle dialect and the options from aow. ROWNUM paging is added when the statement
    /// is a SELECT with a limit or offset.
    /// </summary>
    public override string BuildSql(SqlStatement statement)
    {
        SqlParser parser = new SqlParser(statement);
        SqlNameNormalizer normalizer = CreateSqlDialect();
        if (normalizer != null)
        {
            normalizer.Modify(parser);
        }
        OracleDialect dialect = new OracleDialect();
        dialect.SetRebuildOptions(aow);
        return BuildPagedSql(parser, aow, dialect);
    }

    /// <summary>
    /// The first call fixes the strategy: its flag and the current useLogMiner choose one of four
    /// classes. Later calls return that same object whatever they pass.
    /// </summary>
    public override CdcProviderBase CreateCaptureStrategy(bool fullCapture, bool firstOption, bool secondOption)
    {
        if (captureStrategy == null)
        {
            if (useLogMiner)
            {
                if (fullCapture)
                {
                    captureStrategy = new ActiveFlagQueryBuilder(this, firstOption, secondOption);
                } else
                {
                    captureStrategy = new DeletedFlagQueryBuilder(this);
                }
            } else if (fullCapture)
            {
                captureStrategy = new FlashbackCaptureFull(this, firstOption, secondOption);
            } else
            {
                captureStrategy = new FlashbackCaptureBasic(this);
            }
        }
        return captureStrategy;
    }

    /// <summary>
    /// Picks the change-capture route for a table and stores it in useLogMiner. The first route
    /// needs ARCHIVELOG mode plus either all-column supplemental logging database-wide, or minimal
    /// supplemental logging with an ALL COLUMN LOGGING group on the table. Failing that, flashback
    /// archive is used if the table is enabled there; otherwise the method throws.
    /// </summary>
    public override void ValidateReplication(SqlTable table)
    {
        if (LogInfo == null)
        {
            LogInfo = this.ReadLogModeInfo();
        }
        if (LogInfo.p)
        {
            // && binds tighter than ||, so the table-level check runs only when the all-column
            // flag is off and the minimal flag is on.
            if (LogInfo.h || LogInfo.u && this.HasAllColumnLogging(table))
            {
                useLogMiner = true;
                return;
            }
        }
        if (IsFlashbackArchiveEnabled(table.GetName()))
        {
            useLogMiner = false;
            return;
        }
        throw new ConnectorException("Replicate", "Please enable the Oracle LogMiner or Oracle Flashback Query when ReplicationType is set to ChangeDataCapture");
    }

    /// <summary>
    /// Produces a call escape in braces. Text already starting with ? or call is kept as is.
    /// Otherwise CALL is added with one ? per parameter, and "? = " goes in front when any
    /// parameter has direction 3.
    /// </summary>
    protected internal override string WrapCallStatement(string procedure, QueryParameterCollection parameters)
    {
        string call = null;
        string normalized = StringUtil.NU(procedure.Trim());
        if (!normalized.StartsWith("?") && !normalized.StartsWith("call"))
        {
            string returnPart = "";
            string argumentPart = "";
            // With no parameter collection at all, argumentPart stays empty and the result is
            // {CALL proc} with no parentheses.
            if (parameters != null)
            {
                for (int index = 0; index < parameters.Size(); index++)
                {
                    if (parameters.Get(index).GetDirection() == 3)
                    {
                        returnPart = "? = ";
                    } else
                    {
                        argumentPart += "?,";
                    }
                }
                if (!StringUtil.Nm(argumentPart))
                {
                    // The accumulated "?," text is cut by StringUtil2.d at its length minus one
                    // and then wrapped in parentheses.
                    argumentPart = "(" + StringUtil2.d(argumentPart, 0, argumentPart.Length - 1) + ")";
                } else
                {
                    argumentPart = "()";
                }
            }
            call = returnPart + "CALL " + procedure + argumentPart;
        } else
        {
            call = procedure;
        }
        return "{" + call + "}";
    }

    /// <summary>
    /// Reads procedure rows, taking each row's catalog from bx and building the entry with OY. Rows
    /// for which OY gives null are skipped, and the reader is closed even if reading throws.
    /// </summary>
    protected internal override SpInfo[] ReadProcedures(RowReader reader, string catalog, string schema, string procedure)
    {
        ItemList2<SpInfo> procedures = new ItemList2<SpInfo>();
        if (reader != null)
        {
            try
            {
                while (reader.Read())
                {
                    catalog = bx(reader);
                    SpInfo info = OY(reader, catalog, schema);
                    if (info != null)
                    {
                        // Because && binds tighter than ||, the procedure-name test applies only
                        // inside the schema branch. When the Nm test on schema passes, the entry
                        // is kept whatever its procedure name is.
                        if (StringUtil.Nm(schema) || StringUtil.TL(info.GetSchemaName(), schema) && (StringUtil.Nm(procedure) || StringUtil.TL(info.GetProcedureName(), procedure)))
                        {
                            v(StringUtil.rd("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", new string[] { info.GetCatalogName(), info.GetSchemaName(), info.GetProcedureName() }), ChangeCaptureAccess.ano);
                            procedures.Add(info);
                        }
                    }
                }
            } finally
            {
                try
                {
                    reader.Close();
                } catch (System.Exception)
                {
                }
            }
        }
        v("Success getProcedures. Count:" + procedures.Ux(), ChangeCaptureAccess.ano);
        return procedures.K(typeof(SpInfo));
    }

    /// <summary>
    /// Code 3 (BIT in the type map) turns a bool into 1 or 0; other values with that code go to the
    /// base. Code 9 (UUID) becomes its string form, and null stays null.
    /// </summary>
    public override object ConvertValue(object value, int dataType, int size)
    {
        if (dataType == 3)
        {
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
        } else if (dataType == 9)
        {
            return value == null ? null : value.ToString();
        }
        return base.ConvertValue(value, dataType, size);
    }

    /// <summary>
    /// Keeps the order GetPrimaryKeys returns; a table with no keys gives an empty list.
    /// </summary>
    internal override ItemList2<string> GetPrimaryKeyColumns(string catalog, string schema, string table)
    {
        PrimaryKeyInfo[] keys = GetPrimaryKeys(catalog, schema, table);
        ItemList2<string> columns = new ItemList2<string>();
        foreach (PrimaryKeyInfo key in keys)
        {
            columns.Add(key.GetColumnName());
        }
        return columns;
    }

    /// <summary>
    /// Runs one PL/SQL block that truncates and then drops the table. Only SQLCODE -942, Oracle's
    /// table-does-not-exist error, is swallowed, so dropping a missing table succeeds while other
    /// errors are raised again.
    /// </summary>
    private void DropTempTable(SqlTable table)
    {
        SQLQuery query = new SQLQuery(new SqlParser(StringUtil.rd("BEGIN\n  EXECUTE IMMEDIATE 'TRUNCATE TABLE {0}';" + "  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n" + "  EXCEPTION\n  WHEN OTHERS THEN\n" + "  IF SQLCODE != -942 THEN\n    RAISE;\n" + "  END IF;\nEND;", new string[] { bD(table) }), (SqlStatement)null, StatementType.UNKNOWN), 1);
        m(query, new QueryParameterCollection(), 0);
    }

    /// <summary>
    /// Only tables whose given name is in tempTables are truncated; failures are logged and not
    /// thrown.
    /// </summary>
    private void TruncateTempTable(SqlTable table)
    {
        string tableName = bD(ChangeCaptureAccess.vd(table, maxNameLength));
        if (tempTables != null && tempTables.Contains(table.GetName()))
        {
            try
            {
                m(new SQLQuery(new SqlParser("TRUNCATE TABLE " + tableName, (SqlStatement)null, StatementType.UNKNOWN), 1), (QueryParameterCollection)null, 0);
            } catch (System.Exception ex)
            {
                this.y(ChangeCaptureAccess.anm, "Truncating table is failed, ERROR: {0}", new object[] { StringUtil.CJ(ex) });
            }
        }
    }

    /// <summary>
    /// Oracle ROWNUM paging: the built query is wrapped in a subquery that numbers its rows, and
    /// the outer filter picks the requested window.
    /// </summary>
    private string BuildPagedSql(SqlParser parser, RebuildOptions options, Dialect dialect)
    {
        SqlQueryStatement select = parser.GetSelect();
        SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
        builder.SetBuildOptions(options);
        if (select != null)
        {
            string sql = "SELECT {0} FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" FROM ({1}) \"SQL\" ) WHERE \"ROW_NUMBER\" {2}";
            // Example: limit 10 and offset 20 give WHERE "ROW_NUMBER" > 20 and "ROW_NUMBER" <= 30,
            // that is, rows 21 to 30.
            if (select.GetLimit() > 0 && select.GetOffset() > 0)
            {
                string range = "> " + select.GetOffset() + " and \"ROW_NUMBER\" <= " + (select.GetLimit() + select.GetOffset());
                sql = StringUtil.rd(sql, new string[] { BuildOuterColumns(select.GetColumns(), builder), builder.Build(parser.GetStatement()), range });
                return sql;
            }
            if (select.GetLimit() > 0 || select.GetOffset() > 0)
            {
                if (select.GetOffset() > 0)
                {
                    // Offset alone, for example 20, gives > 20 with no upper bound.
                    string range = "> " + select.GetOffset();
                    sql = StringUtil.rd(sql, new string[] { BuildOuterColumns(select.GetColumns(), builder), builder.Build(parser.GetStatement()), range });
                    return sql;
                } else if (select.GetLimit() > 0)
                {
                    // Limit alone skips the numbering column and filters ROWNUM directly. For
                    // example, limit 5 gives WHERE ROWNUM <= 5 with SELECT * outside.
                    sql = "SELECT * FROM ( SELECT \"SQL\".* FROM ({0}) \"SQL\" ) WHERE ROWNUM {1}";
                    string range = "<= " + select.GetLimit();
                    sql = StringUtil.rd(sql, new string[] { builder.Build(parser.GetStatement()), range });
                }
                return sql;
            }
        }
        // Without a SELECT, or when neither limit nor offset is positive, the statement is built
        // unchanged.
        return builder.Build(parser.GetStatement());
    }

    /// <summary>
    /// Builds one MERGE from the two names. Key columns form the ON clause, non-key columns form
    /// the UPDATE SET list, and every column goes into INSERT and VALUES in the given order.
    /// </summary>
    private string BuildMergeSql(string targetName, string sourceName, ItemList2<string> columnNames, int[] keyIndexes)
    {
        SqlStringBuilder onClause = new SqlStringBuilder();
        SqlStringBuilder updateClause = new SqlStringBuilder();
        SqlStringBuilder insertColumns = new SqlStringBuilder();
        SqlStringBuilder insertValues = new SqlStringBuilder();
        // Example: columns ID, NAME, AGE with key position 0 give ON (A.ID=B.ID), UPDATE SET
        // A.NAME=B.NAME,A.AGE=B.AGE and INSERT (ID,NAME,AGE) VALUES (B.ID,B.NAME,B.AGE), with each
        // name passed through Ou.
        for (int index = 0; index < columnNames.Ux(); index++)
        {
            string columnName = columnNames.VI(index);
            if (insertColumns.W() > 0)
            {
                insertColumns.OGI(",");
            }
            insertColumns.OGI(Ou(columnName));
            bool isKey = false;
            for (int keyIndex = 0; keyIndex < keyIndexes.Length; keyIndex++)
            {
                if (keyIndexes[keyIndex] == index)
                {
                    isKey = true;
                    if (onClause.W() > 0)
                    {
                        onClause.OGI(" AND ");
                    }
                    onClause.OGI("A.").OGI(Ou(columnName)).OGI("=B.").OGI(Ou(columnName));
                    break;
                }
            }
            if (!isKey)
            {
                if (updateClause.W() > 0)
                {
                    updateClause.OGI(",");
                }
                updateClause.OGI("A.").OGI(Ou(columnName)).OGI("=B.").OGI(Ou(columnName));
            }
            if (insertValues.W() > 0)
            {
                insertValues.OGI(",");
            }
            insertValues.OGI("B.").OGI(Ou(columnName));
        }
        // When every column is a key, the WHEN MATCHED part is left out because there is nothing
        // left to update.
        return "MERGE /*+ APPEND */ INTO " + targetName + " A USING " + sourceName + " B ON (" + onClause.ToString() + ")" + (updateClause.W() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateClause.ToString() : "") + " WHEN NOT MATCHED THEN INSERT " + "(" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
    }

    /// <summary>
    /// Collects what ValidateReplication and capture need from the server: archive-log and
    /// supplemental-logging flags, the version, container details from version 12 on, and the
    /// session date and timestamp formats. Any failure is logged, and the fields filled so far are
    /// returned.
    /// </summary>
    private LogModeInfo ReadLogModeInfo()
    {
        IDataStatement statement = null;
        IResultSet resultSet = null;
        LogModeInfo info = new LogModeInfo();
        try
        {
            string sql = "SELECT LOG_MODE, SUPPLEMENTAL_LOG_DATA_ALL, SUPPLEMENTAL_LOG_DATA_MIN FROM V$DATABASE";
            statement = CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
            resultSet = ExecuteQuery(statement, null, 0);
            // p is set only in ARCHIVELOG mode, and h and u come from the all-column and minimal
            // supplemental-logging columns only in that case.
            if (resultSet.Next() && StringUtil.TL((string)resultSet.GetValue(0, 16), "ARCHIVELOG"))
            {
                info.p = true;
                if (StringUtil.TL((string)resultSet.GetValue(1, 16), "YES"))
                {
                    info.h = true;
                }
                if (StringUtil.TL((string)resultSet.GetValue(2, 16), "YES"))
                {
                    info.u = true;
                }
            }
            info.ajy = GetVersion();
            if (info.ajy.a >= 12)
            {
                sql = "SELECT SYS_CONTEXT('USERENV', 'CON_ID') AS container_id, " + " SYS_CONTEXT('USERENV', 'CON_NAME') AS container_name " + "FROM DUAL;";
                statement = CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                resultSet = ExecuteQuery(statement, null, 0);
                if (resultSet.Next())
                {
                    int containerId = StringUtil.NG((string)resultSet.GetValue(0));
                    // Container id 0 leaves r false. Any other id sets r and stores the container
                    // name, with S true only for id 1 and false for 2 and higher.
                    if (containerId == 0)
                    {
                        info.r = false;
                    } else
                    {
                        info.r = true;
                        info.ajx = (string)resultSet.GetValue(1);
                        if (containerId == 1)
                        {
                            info.S = true;
                        } else if (containerId == 2)
                        {
                            info.S = false;
                        } else if (containerId > 2)
                        {
                            info.S = false;
                        }
                        this.y(ChangeCaptureAccess.ano, "Currently using multi-tenant Oracle.", new object[] { });
                    }
                }
            }
            sql = "SELECT VALUE, PARAMETER FROM NLS_SESSION_PARAMETERS WHERE PARAMETER IN " + "('NLS_TIMESTAMP_FORMAT', 'NLS_TIMESTAMP_TZ_FORMAT', 'NLS_DATE_FORMAT')";
            statement = CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
            resultSet = ExecuteQuery(statement, null, 0);
            // Only the three listed parameters are stored; other rows are ignored.
            while (resultSet.Next())
            {
                string parameter = StringUtil.NC(resultSet.GetValue(1));
                string value = StringUtil.NC(resultSet.GetValue(0));
                switch (parameter) {
                    case "NLS_TIMESTAMP_FORMAT":
                        info.ajz = value;
                        break;
                    case "NLS_TIMESTAMP_TZ_FORMAT":
                        info.aka = value;
                        break;
                    case "NLS_DATE_FORMAT":
                        info.akb = value;
                        break;
                }
            }
        } catch (System.Exception ex)
        {
            v("Failed to check the database log mode : " + StringUtil.CJ(ex), 2);
        } finally
        {
            if (resultSet != null)
            {
                try
                {
                    resultSet.Close();
                } catch (System.Exception)
                {
                }
            }
            if (statement != null)
            {
                try
                {
                    statement.Close();
                } catch (System.Exception)
                {
                }
            }
        }
        return info;
    }

    /// <summary>
    /// True when the table has a log group of type ALL COLUMN LOGGING; errors and no match both
    /// give false.
    /// </summary>
    private bool HasAllColumnLogging(SqlTable table)
    {
        IDataStatement statement = null;
        IResultSet resultSet = null;
        try
        {
            string schema = table.GetSchema();
            string tableName = table.GetName();
            // If exactly one table matches, its stored schema and name replace the given ones, so
            // the query uses the database's own spelling. Otherwise the given values are used.
            TableInfo[] tables = GetTables(table.GetCatalog(), schema, tableName, new string[] { "table" });
            if (tables != null && tables.Length == 1)
            {
                schema = tables[0].GetSchemaName();
                tableName = tables[0].GetTableName();
            }
            // The two values are bound as parameters in owner-then-table order.
            string sql = "SELECT LOG_GROUP_TYPE FROM DBA_LOG_GROUPS WHERE OWNER = ? AND " + "TABLE_NAME = ?";
            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add(new QueryParameter("@1", schema));
            parameters.Add(new QueryParameter("@2", tableName));
            statement = CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
            resultSet = ExecuteQuery(statement, parameters, 0);
            while (resultSet.Next())
            {
                if (StringUtil.TL((string)resultSet.GetValue(0), "ALL COLUMN LOGGING"))
                {
                    return true;
                }
            }
        } catch (System.Exception ex)
        {
            v(StringUtil.CJ(ex), 2);
        } finally
        {
            if (resultSet != null)
            {
                try
                {
                    resultSet.Close();
                } catch (System.Exception)
                {
                }
            }
            if (statement != null)
            {
                try
                {
                    statement.Close();
                } catch (System.Exception)
                {
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Asks the flashback archive view for a row with this table name and status ENABLED, then
    /// compares the first returned name with the requested name through TL. Errors are logged, not
    /// thrown.
    /// </summary>
    private bool IsFlashbackArchiveEnabled(string tableName)
    {
        IResultSet resultSet = null;
        IDataStatement statement = null;
        string foundName = "";
        try
        {
            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add(new QueryParameter("@p1", 16, tableName));
            parameters.Add(new QueryParameter("@p2", 16, "ENABLED"));
            // The query is assembled as a statement object and rendered by SqlBuilder, with the
            // table name and status bound as @p1 and @p2.
            SqlCriteria nameCriteria = new SqlCriteria((SqlExpression)new SqlGeneralColumn("TABLE_NAME"), ComparisonType.EQUAL, (SqlExpression)new SqlValueExpression("@p1"));
            SqlCriteria statusCriteria = new SqlCriteria((SqlExpression)new SqlGeneralColumn("STATUS"), ComparisonType.EQUAL, (SqlExpression)new SqlValueExpression("@p2"));
            SqlCondition condition = new SqlCondition(nameCriteria, SqlLogicalOperator.And, statusCriteria);
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            columns.Add((SqlColumn)new SqlGeneralColumn("TABLE_NAME", "TABLE_NAME", (SqlExpression)null));
            SqlSelectStatement select = new SqlSelectStatement((Dialect)null);
            select.SetTable(SqlTable.CreateBuilder("", "", "DBA_FLASHBACK_ARCHIVE_TABLES").Build());
            select.SetColumns(columns);
            select.AddCondition(condition);
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(select);
            statement = CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 1));
            resultSet = ExecuteQuery(statement, parameters, 0);
            if (resultSet.Next())
            {
                foundName = (string)resultSet.GetValue(0, 16);
            }
        } catch (System.Exception ex)
        {
            v(StringUtil.CJ(ex), 2);
        } finally
        {
            if (resultSet != null)
            {
                try
                {
                    resultSet.Close();
                } catch (System.Exception)
                {
                }
            }
            if (statement != null)
            {
                try
                {
                    statement.Close();
                } catch (System.Exception)
                {
                }
            }
        }
        return StringUtil.TL(foundName, tableName);
    }

    /// <summary>
    /// Checks a provider name against the fixed name that ParseObjectName returns, via Tw. A name
    /// that passes the Nm test gives false without that check.
    /// </summary>
    public static bool IsOracleOciProvider(string providerName)
    {
        return !StringUtil.Nm(providerName) && StringUtil.Tw(providerName, "System.Data.CData.OracleOci");
    }

    /// <summary>
    /// Builds the column list of the paging wrapper, which can only refer to columns by the names
    /// the inner query exposes.
    /// </summary>
    private string BuildOuterColumns(SqlCollection<SqlColumn> columns, SqlBuilder builder)
    {
        SqlCollection<SqlColumn> outer = new SqlCollection<SqlColumn>(columns.Size());
        foreach (SqlColumn column in columns)
        {
            // A wildcard anywhere replaces the whole list with a single * and stops the loop.
            if (column is SqlWildcardColumn)
            {
                outer.Clear();
                outer.Add(new SqlWildcardColumn());
                break;
            }
            if (column is SqlConstantColumn)
            {
                outer.Add(column);
            } else if (column is SqlFormulaColumn || column is SqlSubQueryColumn || column is SqlOperationColumn)
            {
                // Computed columns have no name of their own outside the subquery, so without an
                // alias they cannot be selected and the query is rejected.
                if (column.HasAlias())
                {
                    outer.Add(new SqlGeneralColumn(column.GetAlias()));
                } else
                {
                    throw new ConnectorException("RealDb", "The function column or sub-query column or expression column " + "requires an alias when the query contains a limit or offset clause");
                }
            } else if (column.HasAlias())
            {
                outer.Add(new SqlGeneralColumn(column.GetAlias()));
            } else
            {
                // Plain columns without an alias are referenced by their column name.
                outer.Add(new SqlGeneralColumn(column.GetColumnName()));
            }
        }
        return builder.BuildColumns(outer);
    }
}
}
