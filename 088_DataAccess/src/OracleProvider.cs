using System;
using EvdeFen.Sql;

namespace DataAccess
{
    internal class OracleProvider : DriverDataAccess
    {
        protected internal FlashbackOptions LogMode = null;

        private int tableNameMaxSize;
        private ItemList<TextSlots> disabledIndexes = new ItemList<TextSlots>();
        private ItemList2<string> tempTables = null;
        private IDbCommandRunner changeReader = null;
        private bool useLogMiner = true;
        private bool ignoreTempTableWrites = true;

        public OracleProvider(IDataConnection connection) : base(connection)
        {
        }

        protected internal override void OpenConnection(bool initialize)
        {
            base.OpenConnection(initialize);
            connectionNumber = RealDbDataAccess.lockFlag;
            if (initialize)
            {
                int maxSize = GetStoreDateTimeFormat().Offset >= 12 ? 128 : 30;
                tableNameMaxSize = StringUtil.ToIntOrDefault(GetConnectionProperty("tablenamemaxsize"), maxSize);
                if (tableNameMaxSize > maxSize || tableNameMaxSize == -1)
                {
                    tableNameMaxSize = maxSize;
                }
            }
        }

        public override string GetServerName() {
            return "CDataOracleDataAccess";
        }

		public PageWindow GetStoreDateTimeFormat()
        {
            if (serverVersion == null)
            {
                serverVersion = ReadServerVersion();
            }
            return serverVersion;
        }

        private PageWindow ReadServerVersion()
        {
            IDataStatement dataStatement = null;
            IResultSet resultSet = null;
            try
            {
                string sql = "SELECT VERSION FROM PRODUCT_COMPONENT_VERSION WHERE PRODUCT LIKE 'Oracle%'";
                dataStatement = CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                resultSet = ExecuteQuery(dataStatement, null, 0);
                if (resultSet.Next())
                {
                    string version = (string)resultSet.GetValue(0);
                    Log(RealDbDataAccess.infoLogLevel, "Current database version: ", new object[]{version});
                    string[] parts = StringUtil.Split(version, '.');
                    return new PageWindow(StringUtil.ParseInt(parts[0]), StringUtil.ParseInt(parts[1]));
                }
            }
            catch (Exception e)
            {
                Log(RealDbDataAccess.columnLogLevel, "Getting Oracle version is failed. error: ", new object[]{StringUtil.ExceptionToString(e)});
            }
            finally
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }
                if (dataStatement != null)
                {                    
                    try
                    {
                        dataStatement.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }             
            }
            return new PageWindow(12, 0);
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            EnsureConnected();
            WriteLog(StringUtil.FormatText("Invoking getColumns({0}, {1}, {2})", new string[]{catalog, schema, table}), RealDbDataAccess.columnLogLevel);
            return ReadEvdeFenColumns(catalog, schema, table);
        }

        protected internal override AssemblyLoader CreateDialect(string name, string path, KeyValueMap<string, string> options) {
            return AssemblyLoader.Load("System.Data.CData.OracleOci");
        }

        protected internal override NameAndTypeNormalizer CreateSqlModifier() {
            return new IndexOfRewriter(this, tableNameMaxSize, false, true);
        }

        protected internal override ObjectList CreateTypeMap() {
			ObjectList typeMap = new ObjectList();
			DataTypeInfo2 typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "VARCHAR2";
			typeInfo.DataType = 16;
			typeInfo.ColumnSize = 4000;
			typeInfo.CreateFormat = "VARCHAR2({0})";
			typeInfo.CreateParameters = "length";
			typeInfo.SqlTypeName = "VARCHAR";
			typeInfo.IgnoresLength = false;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "CLOB";
			typeInfo.DataType = 16;
			typeInfo.ColumnSize = int.MaxValue;
			typeInfo.CreateFormat = "CLOB";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "VARCHAR";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "CHAR";
			typeInfo.DataType = 23;
			typeInfo.ColumnSize = 255;
			typeInfo.CreateFormat = "CHAR({0})";
			typeInfo.CreateParameters = "length";
			typeInfo.SqlTypeName = "CHAR";
			typeInfo.IgnoresLength = false;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "VARCHAR2";
			typeInfo.SubType = 16;
			typeInfo.DataType = 23;
			typeInfo.ColumnSize = int.MaxValue;
			typeInfo.CreateFormat = "VARCHAR2({0})";
			typeInfo.CreateParameters = "length";
			typeInfo.SqlTypeName = "CHAR";
			typeInfo.IgnoresLength = false;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "NUMBER";
			typeInfo.SubType = 7;
			typeInfo.DataType = 3;
			typeInfo.ColumnSize = 38;
			typeInfo.CreateFormat = "NUMBER";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "BIT";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "BLOB";
			typeInfo.DataType = 1;
			typeInfo.ColumnSize = int.MaxValue;
			typeInfo.CreateFormat = "BLOB";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "BINARY";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "BLOB";
			typeInfo.DataType = 1;
			typeInfo.ColumnSize = int.MaxValue;
			typeInfo.CreateFormat = "BLOB";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "VARBINARY";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "NUMBER";
			typeInfo.DataType = 12;
			typeInfo.ColumnSize = 38;
			typeInfo.CreateFormat = "NUMBER";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "BIGINT";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "NUMBER";
			typeInfo.DataType = 11;
			typeInfo.ColumnSize = 38;
			typeInfo.CreateFormat = "NUMBER";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "INTEGER";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "NUMBER";
			typeInfo.DataType = 10;
			typeInfo.ColumnSize = 38;
			typeInfo.CreateFormat = "NUMBER";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "SMALLINT";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "NUMBER";
			typeInfo.DataType = 15;
			typeInfo.ColumnSize = 38;
			typeInfo.CreateFormat = "NUMBER";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "FLOAT";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "NUMBER";
			typeInfo.DataType = 8;
			typeInfo.ColumnSize = 38;
			typeInfo.CreateFormat = "NUMBER";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "DOUBLE";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "NUMBER";
			typeInfo.DataType = 7;
			typeInfo.ColumnSize = 38;
			typeInfo.CreateFormat = "NUMBER";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "DECIMAL";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "DATE";
			typeInfo.DataType = 5;
			typeInfo.ColumnSize = 7;
			typeInfo.CreateFormat = "DATE";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "DATE";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "TIMESTAMP";
			typeInfo.DataType = 17;
			typeInfo.ColumnSize = 11;
			typeInfo.CreateFormat = "TIMESTAMP";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "TIME";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "TIMESTAMP";
			typeInfo.DataType = 6;
			typeInfo.ColumnSize = 11;
			typeInfo.CreateFormat = "TIMESTAMP";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "TIMESTAMP";
			typeInfo.IgnoresLength = true;
			typeInfo.IsBestMatch = true;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			typeInfo = new DataTypeInfo2();
			typeInfo.TypeName = "VARCHAR2(36)";
			typeInfo.DataType = 9;
			typeInfo.ColumnSize = 36;
			typeInfo.CreateFormat = "VARCHAR2(36)";
			typeInfo.CreateParameters = null;
			typeInfo.SqlTypeName = "UUID";
			typeInfo.IgnoresLength = false;
			typeInfo.IsBestMatch = false;
			typeInfo.LiteralPrefix = null;
			typeInfo.LiteralSuffix = null;
			typeMap.Add(typeInfo);
			return typeMap;
		}

        protected internal override ColumnInfo CreateColumnInfoFromSys(TableReader reader, string catalog, string schema, string table, ItemList2<string> keyColumns, ItemList2<string> extraColumns)
        {
            string catalogName = reader.GetString("CatalogName", catalog);
            string schemaName = reader.GetString("SchemaName", schema);
            string tableName = reader.GetString("TableName", table);
            string columnName = reader.GetString("ColumnName");
            int type = reader.GetInt("DataType", -99);
            int length = reader.GetInt("Length", 2000);
            string searchable = GetIsSearchable(reader.GetInt("DataType", -99), "");
            ItemList2<string> properties = new ItemList2<string>();
            properties.Add("SystemDataType");
            string typeName = reader.GetString("DataTypeName");
            properties.Add(typeName);
            if (extraColumns != null && extraColumns.Size() > 0)
            {
                for (int i = 0; i < extraColumns.Size(); i++)
                {
                    properties.Add(extraColumns.Get(i));
                    properties.Add(reader.GetString(extraColumns.Get(i)));
                }
            }
            properties.Add("isSearchable");
            properties.Add(searchable);
            properties.Add("IsPseudoColumn");
            properties.Add(reader.GetString("IsPseudoColumn"));
            return new ColumnInfo(reader.GetInt("Ordinal"), catalogName, schemaName, tableName, columnName, type, 0, length, reader.GetInt("NumericPrecision"), reader.GetInt("NumericScale"), reader.GetBool("IsGeneratedColumn"), true, reader.GetBool("IsHidden"), StringUtil.ParseBool(reader.GetString("IsNullable"), true), reader.GetBool("IsReadOnly"), reader.GetBool("IsKey") || (keyColumns != null && keyColumns.Contains(columnName)), reader.GetBool("IsAutoIncrement"), reader.GetString("Description"), null, properties);
        }

        public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection qpc, int options)
        {
            if (statement.GetQuery().GetQuery().GetStatementType() == StatementType.DROP)
            {
				SqlDropStatement drop = statement.GetQuery().GetQuery().GetDrop();
				if (drop != null && StringUtil.AreEqual("TABLE", drop.DropTargetType()))
                {
					SqlTable table = drop.GetTable();
                    TruncateTempTable(table);
                }
            }
            return base.ExecuteQuery(statement, qpc, options);
        }

        protected internal override ItemList2<MetaInfo> ReadMetaInfos(System.Data.IDataReader reader, SqlStatement ss)
        {
            System.Data.DataTable schemaTable = reader.GetSchemaTable();
            int fieldCount = reader.FieldCount;
            ItemList2<MetaInfo> metaInfos = new ItemList2<MetaInfo>();
            for (int i = 0; i < fieldCount; i++)
            {
                int rowIndex = i;
                System.Data.DataRow dataRow = schemaTable.Rows[rowIndex];
                string catalogName = null;
                try
                {
                    catalogName = (dataRow["BaseCatalogName"] as string);
                }
                catch (Exception e)
                {
                }
                string schemaName = dataRow["BaseSchemaName"] as string;
                string tableName = null;
                string tableAlias = null;
                if (ss != null && ss.GetColumns() != null && ss.GetColumns().Size() == fieldCount)
                {
                    SqlTable sqlTable = RealDbDataAccess.GetResolvedColumnTable(ss, i);
                    if (sqlTable != null)
                    {
                        tableName = sqlTable.GetName();
                        tableAlias = sqlTable.GetAlias();
                    }
                }
                if (tableName == null)
                {
                    try
                    {
                        tableName = (dataRow["BaseTableName"] as string);
                    }
                    catch
                    {
                        try
                        {
                            tableName = (dataRow["TableName"] as string);
                        }
                        catch
                        {
                        }
                    }
                    tableAlias = tableName;
                }
                string columnName = dataRow["ColumnName"] as string;
                bool isKey = false;
                isKey = ((schemaTable.Columns.IndexOf("IsKey") > -1) ? RealDbDataAccess.ToBooleanOrDefault(dataRow["IsKey"], false) : false);
				int dataType = 16;
				if (DBNull.Value.Equals(dataRow["DataType"]))
				{
					if (DBNull.Value.Equals(dataRow["DataTypeName"]))
					{
						dataType = 16;
					}
					else
					{
						dataType = MapTypeNameToCode((string)dataRow["DataTypeName"]);
					}
				}
				else
				{
					dataType = StringUtil.ToIntOrDefault((string)dataRow["CompactDataType"], 16);
				}
				string typeName = TypeNames.GetName(dataType);
				if (dataType == 9)
				{
					typeName = "UUID";
				}
                ItemList2<string> properties = new ItemList2<string>();
                properties.Add("SystemDataType");
                properties.Add(typeName);
                metaInfos.Add(new MetaInfo((schemaTable.Columns.IndexOf("Ordinal") > -1) ? RealDbDataAccess.ToInt32OrDefault(dataRow["Ordinal"], i) : i, catalogName, schemaName, tableName, tableAlias, columnName, columnName, dataType, 0, (schemaTable.Columns.IndexOf("ColumnSize") > -1) ? RealDbDataAccess.ToInt32OrDefault(dataRow["ColumnSize"], 0) : 0, (schemaTable.Columns.IndexOf("NumericPrecision") > -1) ? RealDbDataAccess.ToInt32OrDefault(dataRow["NumericPrecision"], 0) : 0, (schemaTable.Columns.IndexOf("NumericScale") > -1) ? RealDbDataAccess.ToInt32OrDefault(dataRow["NumericScale"], 0) : 0, false, false, false, (schemaTable.Columns.IndexOf("IsNullable") > -1) ? RealDbDataAccess.ToBooleanOrDefault(dataRow["IsNullable"], !isKey) : (!isKey), (schemaTable.Columns.IndexOf("IsReadOnly") > -1) ? RealDbDataAccess.ToBooleanOrDefault(dataRow["IsReadOnly"], false) : false, isKey, (schemaTable.Columns.IndexOf("IsAutoIncrement") > -1) ? RealDbDataAccess.ToBooleanOrDefault(dataRow["IsAutoIncrement"], false) : false, null, null, properties));
            }
            return metaInfos;
        }

        public override ColumnDataResult MapRow(IResultSet resultSet, SqlTable table, ConnectionSettings settings)
        {
            ConnectionSettings copy = settings.Copy();
            if (copy.HasMode(1) && copy.HasFlag(32))
            {
                copy.Flags &= -33;
                LogWithModule(RealDbDataAccess.columnLogLevel, (ILogModule) LogEntry2.SqlCache.WithChannel(GetUserName()), "The column data type alteration is disabled.", Array.Empty<object>());
            }
            return base.MapRow(resultSet, table, copy);
        }

        public override void MergeTables(SqlTable source, SqlTable target, ConnectionSettings settings)
        {
            if (!IsServerCompatible())
            {
                throw new ProviderError(LocalizedMessages.Format("The merge operation is not supported in {0} data base.", new object[]{ProviderName()}));
            }
            ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
            ItemList2<string> columnNames = new ItemList2<string>();
            ItemList2<int> keyIndexes = new ItemList2<int>();
            int i = 0;
            int count = columns.Length;
            while (i < count)
            {
                ColumnInfo columnInfo = columns[i];
                columnNames.Add(columnInfo.GetColumnName());
                if (TableHelper.IsMatchColumn(columnInfo, settings))
                {
                    keyIndexes.Add(i);
                }
                i++;
            }
            int[] keys = new int[keyIndexes.Size()];
            for (int j = 0; j < keys.Length; j++)
            {
                keys[j] = keyIndexes.Get(j);
            }
            string targetName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(target, tableNameMaxSize));
            string sourceName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(source, tableNameMaxSize));
            string sql = BuildMergeSql(targetName, sourceName, columnNames, keys);
            ReleaseTableAccess(target);
            ExecuteSql(new SQLQuery(new SqlParser(sql), 1), null, 0);
            PrepareTableAccess(target);
            TruncateTempTable(source);
        }

        public override void PrepareTableAccess(SqlTable table)
        {
            SqlTable sqlTable = RealDbDataAccess.ShortenTableNameStatic(table, tableNameMaxSize);
            if (tempTables != null && tempTables.Contains(sqlTable.GetName()) && ignoreTempTableWrites)
            {
                Log(RealDbDataAccess.infoLogLevel, "Ignore PostWrite when the '{0}' table is the temp table. ", new object[]{sqlTable.GetName()});
                return;
            }
            try
            {
                for (int i = disabledIndexes.Size() - 1; i >= 0; i--)
                {
                    TextSlots index = disabledIndexes.Get(i);
                    if (StringUtil.EqualsIgnoreCase(index.first, sqlTable.GetName()) && !StringUtil.EqualsIgnoreCase("P", index.fourth))
                    {
                        Log(RealDbDataAccess.infoLogLevel, "Enable the '{0}' index.", new object[]{index.second});
                        ExecuteSql(new SQLQuery(new SqlParser("ALTER INDEX " + index.second + " REBUILD"), 1), null, 0);
                        disabledIndexes.RemoveAt(i);
                    }
                }
                for (int j = disabledIndexes.Size() - 1; j >= 0; j--)
                {
                    TextSlots constraint = disabledIndexes.Get(j);
                    if (StringUtil.EqualsIgnoreCase(constraint.first, sqlTable.GetName()) && StringUtil.EqualsIgnoreCase("P", constraint.fourth))
                    {
                        Log(RealDbDataAccess.infoLogLevel, "Enable the '{0}' primary key. ", new object[]{constraint.third});
                        ExecuteSql(new SQLQuery(new SqlParser("ALTER TABLE " + GetQuotedTableName(sqlTable) + " ENABLE CONSTRAINT " + constraint.third), 1), null, 0);
                        disabledIndexes.RemoveAt(j);
                    }
                }
            }
            catch (Exception e)
            {
                Log(RealDbDataAccess.errorLogLevel, "Invoking postWrite is failed, ERROR: {0}", new object[]{StringUtil.ExceptionToString(e)});
            }
        }

        public override void ReleaseTableAccess(SqlTable table)
        {
            SqlTable sqlTable = RealDbDataAccess.ShortenTableNameStatic(table, tableNameMaxSize);
            if (tempTables != null && tempTables.Contains(sqlTable.GetName()) && ignoreTempTableWrites)
            {
                Log(RealDbDataAccess.infoLogLevel, "Ignore PreWrite when the '{0}' table is the temp table. ", new object[]{sqlTable.GetName()});
                return;
            }
            TextBuffer condition = new TextBuffer();
            if (!StringUtil.IsNullOrEmpty(sqlTable.GetSchema()))
            {
                condition.Append(" i.TABLE_OWNER='").Append(sqlTable.GetSchema().Replace("'", "''")).Append("'");
            }
            if (!StringUtil.IsNullOrEmpty(sqlTable.GetName()) && condition.GetLength() > 0)
            {
                condition.Append(" AND ");
                condition.Append(" i.TABLE_NAME='").Append(sqlTable.GetName().Replace("'", "''")).Append("'");
            }
            else if (!StringUtil.IsNullOrEmpty(sqlTable.GetName()) && condition.GetLength() == 0)
            {
                condition.Append(" i.TABLE_NAME='").Append(sqlTable.GetName().Replace("'", "''")).Append("'");
            }
            condition.Insert(0, "SELECT i.INDEX_NAME, c.CONSTRAINT_TYPE, c.CONSTRAINT_NAME FROM ALL_INDEXES i LEFT JOIN USER_CONSTRAINTS c ON i.INDEX_NAME=c.INDEX_NAME AND i.TABLE_OWNER=c.OWNER WHERE ");
            TableReader reader = null;
            try
            {
                try
                {
                    reader = ExecuteSimpleQuery(condition.ToString(), new QueryParameterCollection());

                    while (reader.Advance())
                    {
                        TextSlots value = new TextSlots
                        {
                            first = sqlTable.GetName(),
                            second = reader.GetString("INDEX_NAME", ""),
                            third = reader.GetString("CONSTRAINT_NAME", ""),
                            fourth = reader.GetString("CONSTRAINT_TYPE", "")
                        };
                        disabledIndexes.Add(value);
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
               
                for (int i = 0; i < disabledIndexes.Size(); i++)
                {
                    TextSlots index = disabledIndexes.Get(i);
                    if (StringUtil.EqualsIgnoreCase(index.first, sqlTable.GetName()))
                    {
                        if (StringUtil.EqualsIgnoreCase("P", index.fourth))
                        {
                            Log(RealDbDataAccess.infoLogLevel, "Disable the '{0}' primary key. ", new object[]{index.third});
                            ExecuteSql(new SQLQuery(new SqlParser("ALTER TABLE " + GetQuotedTableName(sqlTable) + " DISABLE CONSTRAINT " + index.third), 1), null, 0);
                        }
                        else
                        {
                            Log(RealDbDataAccess.infoLogLevel, "Disable the '{0}' index.", new object[]{index.second});
                            ExecuteSql(new SQLQuery(new SqlParser("ALTER INDEX " + index.second + " UNUSABLE"), 1), null, 0);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log(RealDbDataAccess.errorLogLevel, "Invoking preWrite is failed. ERROR: {0}", new object[]{StringUtil.ExceptionToString(e)});
            }
        }

        public override SqlTable CreateTempTableFrom(SqlTable table, SqlTable tempTable, bool dropExisting, ConnectionSettings settings)
        {
            string name = table.GetName();
            string tableName = IdentifierQuoter.Unquote(name, rebuildOptions);
            tableName = RealDbDataAccess.TruncateName(tableName, tableNameMaxSize);
            tableName = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(tableName) : tableName);
            string schema = table.GetSchema();
            string schemaName = IdentifierQuoter.Unquote(schema, rebuildOptions);
            schemaName = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(schemaName) : schemaName);
            string tempName = IdentifierQuoter.Unquote(tempTable.GetName(), rebuildOptions);
            tempName = RealDbDataAccess.TruncateName(tempName, tableNameMaxSize);
            tempName = (rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(tempName) : tempName);
            SqlTable sqlTable = new SqlTable(null, schemaName, tempName, tempName);
            if (dropExisting)
            {
                DropTableIfExists(sqlTable);
            }
            try
            {
                ColumnInfo[] columns = GetColumns(table.GetCatalog(), table.GetSchema(), tableName, null);
                if (columns == null || columns.Length < 1)
                {
                    throw new Exception("Lack of the column information.");
                }
                TableHelper.CreateTableFromColumns(this, sqlTable, columns, "GLOBAL TEMPORARY", "PRESERVE", settings);
                ignoreTempTableWrites = true;
            }
            catch (Exception ex)
            {
                throw LocalizedMessages.CreateException(ProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]
                {
                    (sqlTable == null) ? "" : sqlTable.GetFullName(),
                    StringUtil.ExceptionToString(ex)
                });
            }
            if (tempTables == null)
            {
                tempTables = new ItemList2<string>();
            }
            tempTables.Add(sqlTable.GetName());
            return sqlTable;
        }

        public override string BuildSqlText(SqlStatement statement)
        {
            SqlParser sqlParser = new SqlParser(statement);
            NameAndTypeNormalizer modifier = CreateSqlModifier();
            if (modifier != null)
            {
                modifier.Modify(sqlParser);
            }
            OracleDialect dialect = new OracleDialect();
            dialect.SetRebuildOptions(rebuildOptions);
            return BuildPagedSql(sqlParser, rebuildOptions, dialect);
        }

        public override IDbCommandRunner GetWriteBackInfo(bool sync, bool trackDeletes, bool trackUpdates)
        {
            if (changeReader == null)
            {
                if (useLogMiner)
                {
                    if (sync)
                    {
                        changeReader = new LogMinerSyncReader(this, trackDeletes, trackUpdates);
                    }
                    else
                    {
                        changeReader = new LogMinerReader(this);
                    }
                }
                else if (sync)
                {
                    changeReader = new ActiveRowsFlashback(this, trackDeletes, trackUpdates);
                }
                else
                {
                    changeReader = new DeletedRowsFlashback(this);
                }
            }
            return changeReader;
        }

        public override void ResetTableCache(SqlTable table)
        {
            if (LogMode == null)
            {
                LogMode = ReadLogMode();
            }
            if (LogMode.IncludeDeleted && (LogMode.IncludeOperation || (LogMode.IncludeVersion && HasAllColumnLogging(table))))
            {
                useLogMiner = true;
            }
            else
            {
                if (!IsFlashbackArchiveEnabled(table.GetName()))
                {
                    throw new ProviderException("Replicate", "Please enable the Oracle LogMiner or Oracle Flashback Query when ReplicationType is set to ChangeDataCapture");
                }
                useLogMiner = false;
            }
        }

        public override void Disconnect()
        {
            if (changeReader != null)
            {
                changeReader.ResetState();
            }
            base.Disconnect();
        }

        protected internal override string ProcessProcedureText(string procedure, QueryParameterCollection qpc)
        {
            string text = null;
            string lowered = StringUtil.ToLower(procedure.Trim());
            if (!lowered.StartsWith("?") && !lowered.StartsWith("call"))
            {
                string returnPart = "";
                string argumentPart = "";
                if (qpc != null)
                {
                    for (int i = 0; i < qpc.Size(); i++)
                    {
                        if (qpc.Get(i).GetDirection() == 3)
                        {
                            returnPart = "? = ";
                        }
                        else
                        {
                            argumentPart += "?,";
                        }
                    }
                    if (!StringUtil.IsNullOrEmpty(argumentPart))
                    {
                        argumentPart = "(" + StringSlicer.Slice(argumentPart, 0, argumentPart.Length - 1) + ")";
                    }
                    else
                    {
                        argumentPart = "()";
                    }
                }
                text = returnPart + "CALL " + procedure + argumentPart;
            }
            else
            {
                text = procedure;
            }
            return "{" + text + "}";
        }

        protected internal override SpInfo[] ReadProcedures(TableReader reader, string catalog, string schema, string procedure)
        {
            ItemList2<SpInfo> procedures = new ItemList2<SpInfo>();
            if (reader != null)
            {
                try
                {
                    while (reader.Advance())
                    {
                        catalog = GetProcedureCatalog(reader);
                        SpInfo spInfo = CreateProcedureInfo(reader, catalog, schema);
                        if (spInfo != null && (StringUtil.IsNullOrEmpty(schema) || (StringUtil.EqualsIgnoreCase(spInfo.GetSchemaName(), schema) && (StringUtil.IsNullOrEmpty(procedure) || StringUtil.EqualsIgnoreCase(spInfo.GetProcedureName(), procedure)))))
                        {
                            WriteLog(StringUtil.FormatText("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", new string[]{spInfo.GetCatalogName(), spInfo.GetSchemaName(), spInfo.GetProcedureName()}), RealDbDataAccess.infoLogLevel);
                            procedures.Add(spInfo);
                        }
                    }
                }
                finally
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            WriteLog("Success getProcedures. Count:" + procedures.Size(), RealDbDataAccess.infoLogLevel);
            return procedures.ToArray(typeof(SpInfo));
        }

        public override object ConvertValue(object value, int dataType, int size) {
            if (dataType == 3) {
                if (value is bool) {
                    return (bool)value ? 1 : 0;
                }
            } else if (dataType == 9) {
                return value == null ? null : value.ToString();
            }

            return base.ConvertValue(value, dataType, size);
        }

        internal override ItemList2<string> GetPrimaryKeyNames(string catalog, string schema, string table)
        {
            PrimaryKeyInfo[] primaryKeys = GetPrimaryKeys(catalog, schema, table);
            ItemList2<string> names = new ItemList2<string>();
            PrimaryKeyInfo[] array = primaryKeys;
            foreach (PrimaryKeyInfo primaryKeyInfo in array)
            {
                names.Add(primaryKeyInfo.GetColumnName());
            }
            return names;
        }

        private void DropTableIfExists(SqlTable table)
        {
            string qualifiedName = GetQuotedTableName(table);
            SQLQuery sql = new SQLQuery(new SqlParser("BEGIN\n  EXECUTE IMMEDIATE 'TRUNCATE TABLE " + qualifiedName + "';  EXECUTE IMMEDIATE 'DROP TABLE " + qualifiedName + "';\n  EXCEPTION\n  WHEN OTHERS THEN\n  IF SQLCODE != -942 THEN\n    RAISE;\n  END IF;\nEND;"), 1);
            ExecuteSql(sql, new QueryParameterCollection(), 0);
        }

        private void TruncateTempTable(SqlTable table)
        {
            string qualifiedName = GetQuotedTableName(RealDbDataAccess.ShortenTableNameStatic(table, tableNameMaxSize));
            if ((tempTables != null) && (tempTables.Contains(table.GetName())))
            {
                try
                {
                    SQLQuery sql = new SQLQuery(new SqlParser("TRUNCATE TABLE " + qualifiedName), 1);
                    ExecuteSql(sql, null, 0);
                }
                catch (Exception e)
                {
                    Log(RealDbDataAccess.errorLogLevel, "Truncating table is failed, ERROR: {0}", new object[]{StringUtil.ExceptionToString(e)});
                }
            }
        }

        private string BuildPagedSql(SqlParser parser, RebuildOptions options, Dialect dialect)
        {
            SqlQueryStatement ss = parser.GetSelect();
            SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
            builder.SetBuildOptions(options);
            if (ss != null)
            {
                string text = "SELECT {0} FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" FROM ({1}) \"SQL\" ) WHERE \"ROW_NUMBER\" {2}";
                if (ss.GetLimit() > 0 && ss.GetOffset() > 0)
                {
                    string range = "> " + ss.GetOffset() + " and \"ROW_NUMBER\" <= " + (ss.GetLimit() + ss.GetOffset());
                    text = StringUtil.FormatText(text, new string[]{BuildOuterColumns(ss.GetColumns(), builder), builder.Build(parser.GetStatement()), range});
                    return text;
                }
                if (ss.GetLimit() > 0 || ss.GetOffset() > 0)
                {
                    if (ss.GetOffset() > 0)
                    {
                        string lowerBound = "> " + ss.GetOffset();
                        text = StringUtil.FormatText(text, new string[]{BuildOuterColumns(ss.GetColumns(), builder), builder.Build(parser.GetStatement()), lowerBound});
                        return text;
                    }
                    if (ss.GetLimit() > 0)
                    {
                        text = "SELECT * FROM ( SELECT \"SQL\".* FROM ({0}) \"SQL\" ) WHERE ROWNUM {1}";
                        string upperBound = "<= " + ss.GetLimit();
                        text = StringUtil.FormatText(text, new string[]{builder.Build(parser.GetStatement()), upperBound});
                    }
                    return text;
                }
            }
            return builder.Build(parser.GetStatement());  
        }

        private string BuildMergeSql(string target, string source, ItemList2<string> columns, int[] keyIndexes)
        {
            TextBuffer onClause = new TextBuffer();
            TextBuffer updateClause = new TextBuffer();
            TextBuffer insertColumns = new TextBuffer();
            TextBuffer insertValues = new TextBuffer();
            for (int i = 0; i < columns.Size(); i++)
            {
                string column = columns.Get(i);
                if (insertColumns.GetLength() > 0)
                {
                    insertColumns.Append(",");
                }
                insertColumns.Append(QuoteIdentifier(column));
                bool isKey = false;
                int j = 0;
                int count = keyIndexes.Length;
                while (j < count)
                {
                    if (keyIndexes[j] == i)
                    {
                        isKey = true;
                        if (onClause.GetLength() > 0)
                        {
                            onClause.Append(" AND ");
                        }
                        onClause.Append("A.").Append(QuoteIdentifier(column)).Append("=B.").Append(QuoteIdentifier(column));
                        break;
                    }
                    j++;
                }
                if (!isKey)
                {
                    if (updateClause.GetLength() > 0)
                    {
                        updateClause.Append(",");
                    }
                    updateClause.Append("A.").Append(QuoteIdentifier(column)).Append("=B.").Append(QuoteIdentifier(column));
                }
                if (insertValues.GetLength() > 0)
                {
                    insertValues.Append(",");
                }
                insertValues.Append("B.").Append(QuoteIdentifier(column));
            }
            return "MERGE /*+ APPEND */ INTO " + target + " A USING " + source + " B ON (" + onClause.ToString() + ")" + ((updateClause.GetLength() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + updateClause.ToString()) : "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
        }

        private FlashbackOptions ReadLogMode()
        {
            IDataStatement dataStatement = null;
            IResultSet resultSet = null;
            FlashbackOptions options = new FlashbackOptions();
            try
            {
                options.SyncSettings = GetStoreDateTimeFormat();
                string sql = "SELECT LOG_MODE, SUPPLEMENTAL_LOG_DATA_ALL, SUPPLEMENTAL_LOG_DATA_MIN FROM V$DATABASE";
                dataStatement = CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                resultSet = ExecuteQuery(dataStatement, null, 0);
                if (resultSet.Next() && StringUtil.EqualsIgnoreCase((string)resultSet.GetValue(0, 16), "ARCHIVELOG"))
                {
                    options.IncludeDeleted = true;
                    if (StringUtil.EqualsIgnoreCase((string)resultSet.GetValue(1, 16), "YES"))
                    {
                        options.IncludeOperation = true;
                    }
                    if (StringUtil.EqualsIgnoreCase((string)resultSet.GetValue(2, 16), "YES"))
                    {
                        options.IncludeVersion = true;
                    }
                }
                if (options.SyncSettings.Offset >= 12)
                {
                    sql = "SELECT CDB FROM V$DATABASE";
                    dataStatement = CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                    resultSet = ExecuteQuery(dataStatement, null, 0);
                    if (resultSet.Next())
                    {
                        options.IsEnabled = StringUtil.EqualsIgnoreCase((string)resultSet.GetValue(0, 16), "YES");
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog("Failed to check the database log mode : " + StringUtil.ExceptionToString(e), 2);
            }
            finally
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }
                if (dataStatement != null)
                {                
                    try
                    {
                        dataStatement.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }                
            }
            return options;
        }

        private bool HasAllColumnLogging(SqlTable table)
        {
            IDataStatement dataStatement = null;
            IResultSet resultSet = null;
            try
            {
                string schema = table.GetSchema();
                string tableName = table.GetName();
                TableInfo[] tables = GetTables(table.GetCatalog(), schema, tableName, new string[]{"table"});
                if (tables != null && tables.Length == 1)
                {
                    schema = tables[0].GetSchemaName();
                    tableName = tables[0].GetTableName();
                }
                string sql2 = "SELECT LOG_GROUP_TYPE FROM DBA_LOG_GROUPS WHERE OWNER = ? AND TABLE_NAME = ?";
                QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
                queryParameterCollection.Add(new QueryParameter("@1", schema));
                queryParameterCollection.Add(new QueryParameter("@2", tableName));
                dataStatement = CreateStatement(new SQLQuery(SqlParser.Parse(sql2), 1));
                resultSet = ExecuteQuery(dataStatement, queryParameterCollection, 0);
                while (resultSet.Next())
                {
                    if (StringUtil.EqualsIgnoreCase((string)resultSet.GetValue(0), "ALL COLUMN LOGGING"))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                WriteLog(StringUtil.ExceptionToString(e), 2);
                return false;
            }
            finally
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }
                if (dataStatement != null)
                {                
                    try
                    {
                        dataStatement.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }                
            }
        }

        private bool IsFlashbackArchiveEnabled(string tableName)
        {
            IResultSet resultSet = null;
            IDataStatement dataStatement = null;
            var text = "";
            try
            {
                QueryParameterCollection qpc = new QueryParameterCollection();
                qpc.Add(new QueryParameter("@p1", 16, (object) tableName));
                qpc.Add(new QueryParameter("@p2", 16, (object) "ENABLED"));
                SqlCriteria left = new SqlCriteria(new SqlGeneralColumn("TABLE_NAME"), ComparisonType.EQUAL,
                    new SqlValueExpression("@p1"));
                SqlCriteria right = new SqlCriteria(new SqlGeneralColumn("STATUS"),
                    ComparisonType.EQUAL, new SqlValueExpression("@p2"));
                SqlCondition condition = new SqlCondition(left, SqlLogicalOperator.And, right);
                SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
                columns.Add(new SqlGeneralColumn("TABLE_NAME", "TABLE_NAME"));
                SqlSelectStatement ss = new SqlSelectStatement();
                ss.SetTable(new SqlTable("", "", "DBA_FLASHBACK_ARCHIVE_TABLES"));
                ss.SetColumns(columns);
                ss.AddCondition(condition);
                SqlBuilder instance = SqlBuilder.CreateBuilder();
                instance.SetStatement(ss);
                dataStatement = CreateStatement(new SQLQuery(SqlParser.Parse(instance.Build()), 1));
                resultSet = ExecuteQuery(dataStatement, qpc, 0);
                if (resultSet.Next())
                {
                    text = (string) resultSet.GetValue(0, 16);
                }
            }
            catch (Exception e)
            {
                WriteLog(StringUtil.ExceptionToString(e), 2);
            }
            finally
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }
                if (dataStatement != null)
                {
                    try
                    {
                        dataStatement.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            return StringUtil.EqualsIgnoreCase(text, tableName);
        }

        public static bool IsOciDriver(string driverName)
        {
            return !StringUtil.IsNullOrEmpty(driverName) && StringUtil.ContainsIgnoreCase(driverName, "System.Data.CData.OracleOci");
        }

        private string BuildOuterColumns(SqlCollection<SqlColumn> columns, SqlBuilder builder)
        {
            SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>(columns.Size());
            foreach (SqlColumn item in columns) {
                if (item is SqlWildcardColumn) {
                    sqlCollection.Clear();
                    sqlCollection.Add(new SqlWildcardColumn());
                    break;
                }

                if (item is SqlConstantColumn) {
                    sqlCollection.Add(item);
                    continue;
                }

                if (item is SqlFormulaColumn || item is SqlSubQueryColumn || item is SqlOperationColumn) {
                    if (item.HasAlias()) {
                        sqlCollection.Add(new SqlGeneralColumn(item.GetAlias()));
                    } else {
                        throw new ProviderException("RealDb", "The function column or sub-query column or expression column requires an alias when the query contains a limit or offset clause");
                    }

                    continue;
                }

                if (item.HasAlias()) {
                    sqlCollection.Add(new SqlGeneralColumn(item.GetAlias()));
                } else {
                    sqlCollection.Add(new SqlGeneralColumn(item.GetColumnName()));
                }
            }

            return builder.BuildColumns(sqlCollection);
        }
    }
}
