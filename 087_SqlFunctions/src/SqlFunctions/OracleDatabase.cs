/*
 * Adapts the shared replication data-access layer to Oracle. Connect fixes a table-name length
 * limit, and temp-table creation, merges and index maintenance then cut table names to that limit.
 * MergeRows copies a source table into a target with a generated MERGE statement, wrapped by
 * PreWrite and PostWrite, which disable the target's indexes and primary-key constraints and later
 * re-enable them through the shared disabledIndexes list. CreateTempTable creates global temporary
 * tables and records their names so those hooks skip them. ClearTableCache probes LogMiner or
 * Flashback support and sets the flag CreateCacheStatement reads when it builds its single change
 * reader.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;


namespace SqlFunctions
{
    class OracleDatabase : ReplicationDataAccess
    {
        //Temporal table name max size.
        private int	tableNameMaxSize;
        /// <summary>
        /// Names of temp tables made by CreateTempTable, as returned by the new table's GetName;
        /// stays null until the first temp table is created, so every reader checks for null first.
        /// </summary>
        private ItemList<string> tempTableNames;   
        /// <summary>
        /// Change reader built once by CreateCacheStatement and reused until the object is dropped;
        /// Disconnect calls Mx on it if it exists.
        /// </summary>
        private IReplicator replicator;
        /// <summary>
        /// Indexes and constraints switched off by PreWrite and waiting for PostWrite: Name holds
        /// the truncated table name, Kind the index or constraint name, and Value the constraint
        /// type read from the catalog, with "P" marking a primary key.
        /// </summary>
        private TypedList<ParameterSet> disabledIndexes = new TypedList<ParameterSet>();
        /// <summary>
        /// Chooses the LogMiner readers over the Flashback readers in CreateCacheStatement;
        /// ClearTableCache sets it from what the database supports.
        /// </summary>
        private bool useLogMiner = true;
        /// <summary>
        /// When true, PreWrite and PostWrite do nothing for tables listed in tempTableNames.
        /// </summary>
        private bool ignoreTempTableWrites = true;
        

        /// <summary>
        /// All setup happens in Connect; until then tableNameMaxSize keeps its default of 0.
        /// </summary>
        public OracleDatabase(IDataConnection connection) : base(connection)
        {
        }

        public override void Connect() 
        {
            // The base connection must be open before GetConnectionProperty is read below.
            base.Connect();

            ConnectionIdNumber = RealDbDataAccessBase.PrimaryKeyFetchFlag;
            // StringUtil2.z receives the raw "tablenamemaxsize" property and 30, and its result
            // becomes the limit used by every TruncateTable and TruncateName call in this class.
            tableNameMaxSize = StringUtil2.z(GetConnectionProperty("tablenamemaxsize"), 30);

            // A limit above 30, or exactly -1, is forced to 30; for example 128 becomes 30, while
            // 25 stays 25.
            if(tableNameMaxSize > 30 || tableNameMaxSize == -1)
            {
                tableNameMaxSize = 30;
            }
        }

        public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) 
        {
            // The connection is checked before logging so the column read below never runs on a
            // closed connection.
            EnsureConnected();
            LogQuery(StringUtil2.QG("Invoking getColumns({0}, {1}, {2})", new string[] {catalog, schema, table}), RealDbDataAccessBase.DebugLogLevel);
            // The catalog, schema and table arguments go through unchanged; MergeRows and
            // CreateTempTable use this method to learn column order and key columns.
            return ReadEvdeFenColumns(catalog, schema, table);
        }

        /// <summary>
        /// The name, connection string and properties are ignored; the provider requested is always
        /// the same one that IsOracleProvider checks for.
        /// </summary>
        protected internal override DataProvider CreateDialect(string name, string connectionString, TypedHashtable<string, string> properties) 
        {
            return DataProvider.GetProvider("System.Data.CData.OracleOci");
        }

        protected internal override CatalogSchemaModifier CreateQueryModifier() 
        {
            // A new rewriter is built on each call with the current tableNameMaxSize, so it picks
            // up the value Connect set; BuildStatementText applies it before the statement is
            // rendered.
            return new IndexOfRewriter(this, tableNameMaxSize, false, true);
        }

        protected internal override ObjectList CreateTypeMappings() 
        {
            // Each entry pairs an Oracle column type (TypeName, CreateFormat) with a generic
            // DataType; BIT, BIGINT, INTEGER, SMALLINT, FLOAT, DOUBLE and DECIMAL all map to
            // NUMBER with size 38 and differ only in ProviderDbType.
            ObjectList mappings = new ObjectList();            
            ColumnTypeInfo varchar2Type = new ColumnTypeInfo();
            varchar2Type.TypeName = "VARCHAR2";
            varchar2Type.ProviderDbType = 16;
            // VARCHAR2 is the only entry created with a length argument: CreateFormat holds a {0}
            // slot and CreateParameters names it "length", with 4000 as the column size.
            varchar2Type.ColumnSize = 4000;
            varchar2Type.CreateFormat = "VARCHAR2({0})";
            varchar2Type.CreateParameters = "length";
            varchar2Type.DataType = "VARCHAR";
            varchar2Type.IsFixedLength = false;
            varchar2Type.IsFixedPrecisionScale = true;
            varchar2Type.Prefix = null;
            varchar2Type.all = null;
            mappings.Add(varchar2Type);
            // CLOB also reports DataType VARCHAR but has no length argument and a column size of
            // 2147483647 (int.MaxValue), the same size BLOB uses below.
            ColumnTypeInfo clobType = new ColumnTypeInfo();
            clobType.TypeName = "CLOB";
            clobType.ProviderDbType = 16;
            clobType.ColumnSize = 2147483647;
            clobType.CreateFormat = "CLOB";
            clobType.CreateParameters = null;
            clobType.DataType = "VARCHAR";
            clobType.IsFixedLength = true;
            clobType.IsFixedPrecisionScale = true;
            clobType.Prefix = null;
            clobType.all = null;
            mappings.Add(clobType);
            ColumnTypeInfo bitType = new ColumnTypeInfo();
            bitType.TypeName = "NUMBER";
            bitType.ProviderDbType = 3;
            bitType.ColumnSize = 38;
            bitType.CreateFormat = "NUMBER";
            bitType.CreateParameters = null;
            bitType.DataType = "BIT";
            bitType.IsFixedLength = true;
            bitType.IsFixedPrecisionScale = true;
            bitType.Prefix = null;
            bitType.all = null;
            mappings.Add(bitType);
            ColumnTypeInfo blobType = new ColumnTypeInfo();
            blobType.TypeName = "BLOB";
            blobType.ProviderDbType = 1;
            blobType.ColumnSize = 2147483647;
            blobType.CreateFormat = "BLOB";
            blobType.CreateParameters = null;
            blobType.DataType = "BINARY";
            blobType.IsFixedLength = true;
            blobType.IsFixedPrecisionScale = true;
            blobType.Prefix = null;
            blobType.all = null;
            mappings.Add(blobType);
            ColumnTypeInfo bigintType = new ColumnTypeInfo();
            bigintType.TypeName = "NUMBER";
            bigintType.ProviderDbType = 12;
            bigintType.ColumnSize = 38;
            bigintType.CreateFormat = "NUMBER";
            bigintType.CreateParameters = null;
            bigintType.DataType = "BIGINT";
            bigintType.IsFixedLength = true;
            bigintType.IsFixedPrecisionScale = true;
            bigintType.Prefix = null;
            bigintType.all = null;
            mappings.Add(bigintType);
            ColumnTypeInfo integerType = new ColumnTypeInfo();
            integerType.TypeName = "NUMBER";
            integerType.ProviderDbType = 11;
            integerType.ColumnSize = 38;
            integerType.CreateFormat = "NUMBER";
            integerType.CreateParameters = null;
            integerType.DataType = "INTEGER";
            integerType.IsFixedLength = true;
            integerType.IsFixedPrecisionScale = true;
            integerType.Prefix = null;
            integerType.all = null;
            mappings.Add(integerType);
            ColumnTypeInfo smallintType = new ColumnTypeInfo();
            smallintType.TypeName = "NUMBER";
            smallintType.ProviderDbType = 10;
            smallintType.ColumnSize = 38;
            smallintType.CreateFormat = "NUMBER";
            smallintType.CreateParameters = null;
            smallintType.DataType = "SMALLINT";
            smallintType.IsFixedLength = true;
            smallintType.IsFixedPrecisionScale = true;
            smallintType.Prefix = null;
            smallintType.all = null;
            mappings.Add(smallintType);
            ColumnTypeInfo floatType = new ColumnTypeInfo();
            floatType.TypeName = "NUMBER";
            floatType.ProviderDbType = 15;
            floatType.ColumnSize = 38;
            floatType.CreateFormat = "NUMBER";
            floatType.CreateParameters = null;
            floatType.DataType = "FLOAT";
            floatType.IsFixedLength = true;
            floatType.IsFixedPrecisionScale = true;
            floatType.Prefix = null;
            floatType.all = null;
            mappings.Add(floatType);
            ColumnTypeInfo doubleType = new ColumnTypeInfo();
            doubleType.TypeName = "NUMBER";
            doubleType.ProviderDbType = 8;
            doubleType.ColumnSize = 38;
            doubleType.CreateFormat = "NUMBER";
            doubleType.CreateParameters = null;
            doubleType.DataType = "DOUBLE";
            doubleType.IsFixedLength = true;
            doubleType.IsFixedPrecisionScale = true;
            doubleType.Prefix = null;
            doubleType.all = null;
            mappings.Add(doubleType);
            ColumnTypeInfo decimalType = new ColumnTypeInfo();
            decimalType.TypeName = "NUMBER";
            decimalType.ProviderDbType = 7;
            decimalType.ColumnSize = 38;
            decimalType.CreateFormat = "NUMBER";
            decimalType.CreateParameters = null;
            decimalType.DataType = "DECIMAL";
            decimalType.IsFixedLength = true;
            decimalType.IsFixedPrecisionScale = true;
            decimalType.Prefix = null;
            decimalType.all = null;
            mappings.Add(decimalType);
            ColumnTypeInfo dateType = new ColumnTypeInfo();
            dateType.TypeName = "DATE";
            dateType.ProviderDbType = 5;
            dateType.ColumnSize = 7;
            dateType.CreateFormat = "DATE";
            dateType.CreateParameters = null;
            dateType.DataType = "DATE";
            dateType.IsFixedLength = true;
            dateType.IsFixedPrecisionScale = true;
            dateType.Prefix = null;
            dateType.all = null;
            mappings.Add(dateType);
            // TIME has no Oracle type of its own here, so both TIME and TIMESTAMP are created as
            // TIMESTAMP with size 11 and are told apart only by ProviderDbType.
            ColumnTypeInfo timeType = new ColumnTypeInfo();
            timeType.TypeName = "TIMESTAMP";
            timeType.ProviderDbType = 17;
            timeType.ColumnSize = 11;
            timeType.CreateFormat = "TIMESTAMP";
            timeType.CreateParameters = null;
            timeType.DataType = "TIME";
            timeType.IsFixedLength = true;
            timeType.IsFixedPrecisionScale = true;
            timeType.Prefix = null;
            timeType.all = null;
            mappings.Add(timeType);
            ColumnTypeInfo timestampType = new ColumnTypeInfo();
            timestampType.TypeName = "TIMESTAMP";
            timestampType.ProviderDbType = 6;
            timestampType.ColumnSize = 11;
            timestampType.CreateFormat = "TIMESTAMP";
            timestampType.CreateParameters = null;
            timestampType.DataType = "TIMESTAMP";
            timestampType.IsFixedLength = true;
            timestampType.IsFixedPrecisionScale = true;
            timestampType.Prefix = null;
            timestampType.all = null;
            mappings.Add(timestampType);
            // UUIDs are stored as fixed 36-character VARCHAR2 text, so TypeName and CreateFormat
            // both carry the length and CreateParameters is null.
            ColumnTypeInfo uuidType = new ColumnTypeInfo();
            uuidType.TypeName = "VARCHAR2(36)";
            uuidType.ProviderDbType = 9;
            uuidType.ColumnSize = 36;
            uuidType.CreateFormat = "VARCHAR2(36)";
            uuidType.CreateParameters = null;
            uuidType.DataType = "UUID";
            uuidType.IsFixedLength = false;
            uuidType.IsFixedPrecisionScale = false;
            uuidType.Prefix = null;
            uuidType.all = null;
            mappings.Add(uuidType);
            return mappings;
        }

        public override ValidationResult ApplyColumnTypeChanges(IResultSet resultSet, SqlTable table, ParseOptions options) 
        {
            // The flag is cleared on a clone, and only the clone is passed to the base method.
            ParseOptions localOptions = options.Clone();

            // When parse flag 1 and validation flag 32 are both set, bit 32 is cleared and an info
            // line is logged before the base method runs.
            if(localOptions.HasParseFlag(1) && localOptions.HasValidationFlag(32))
            {
                // -33 has every bit set except the 32 bit, so the AND clears only that bit; for
                // example 47 (32+15) becomes 15.
                localOptions.validationFlags &= -33;
                WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + Mt() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
            }

            return base.ApplyColumnTypeChanges(resultSet, table, localOptions);
        }

        public override void MergeRows(SqlTable source, SqlTable target, ParseOptions options) 
        {
            // Servers that fail the version check get an exception before any catalog query or SQL
            // runs.
            if(!IsServerVersionCompatible())
            {
                throw new KeyFormatException(ProviderMessages.GetMessage("The merge operation is not supported in {0} data base.", new object[] {GetProviderName()}));
            }
            
            // Columns come from the target table, so the MERGE lists the target's columns in
            // catalog order and assumes the source has the same names.
            ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName());
            ItemList<string> columnNames = new ItemList<string>();
            ItemList<int> keyIndexList = new ItemList<int>();

		    // Column names and the positions of key columns are gathered in one pass; for columns
		    // ID, NAME, AGE with only ID as a key, keyIndexes becomes [0].
		    for(int index=0, count=columns.Length; index<count; index++)
            {
			    ColumnInfo column = columns[index];
                columnNames.Add(column.GetColumnName());

                if(TableOperations.IsKeyColumn(column, options))
                {
                    keyIndexList.Add(index);
                }
            }
            
            int[] keyIndexes = new int[keyIndexList.CM()];
            for(int position=0; position<keyIndexes.Length; position++)
            {
                keyIndexes[position] = keyIndexList.hx(position);
            }
            
            // Both names go through TruncateTable with the same limit used by PreWrite and
            // CreateTempTable, so they match the tables those methods handle.
            string targetName = BuildTableName(RealDbDataAccessBase.TruncateTable(target, tableNameMaxSize));
            string sourceName = BuildTableName(RealDbDataAccessBase.TruncateTable(source, tableNameMaxSize));
            string mergeSql = BuildMergeStatement(targetName, sourceName, columnNames, keyIndexes);
           
            // Indexes and primary keys are disabled before the merge and enabled again after it,
            // even if ExecuteNonQuery throws.
            PreWrite(target);
            try
            {
                ExecuteNonQuery(new SQLQuery(new SqlParser(mergeSql, null, StatementType.UNKNOWN), 1), null, 0);
            }
            finally
            {
                PostWrite(target);
            }
            
            // Only a source created by CreateTempTable is emptied after the merge; a failed
            // TRUNCATE is logged at error level and not rethrown, since the merge itself has
            // already run.
            if(tempTableNames != null && tempTableNames.Contains(source.GetName()))
            {
                try
                {
                    ExecuteNonQuery(new SQLQuery(new SqlParser("TRUNCATE TABLE " + sourceName, null, StatementType.UNKNOWN), 1), null, 0);
                }
                catch(System.Exception ex)
                {
                    LogMessage(RealDbDataAccessBase.ErrorLogLevel, "Truncating table is failed, ERROR: {0}", new string[] {StringUtil2.QA(ex)});
                }              
            }
        }

        public override void PostWrite(SqlTable table) 
        {
            // The name is truncated the same way PreWrite truncated it, so entries recorded there
            // can be matched here.
            SqlTable truncatedTable = RealDbDataAccessBase.TruncateTable(table, tableNameMaxSize);
            
            // Temp tables are skipped while ignoreTempTableWrites is set, matching PreWrite, which
            // also recorded nothing for them.
            if((tempTableNames != null && tempTableNames.Contains(truncatedTable.GetName()) && ignoreTempTableWrites) == true)
            {
                LogMessage(RealDbDataAccessBase.DebugLogLevel, "Ignore PostWrite when the '{0}' table is the temp table. ", new string[] {truncatedTable.GetName()});
                return;
            }
            
            try
            {
                // The list is walked from the end because TakeAt removes the current entry; going
                // backwards keeps the entries still to be visited at their positions.
                for(int index=disabledIndexes.GetCount()-1; index>=0; index--)
                {
                    ParameterSet indexInfo = disabledIndexes.ItemAt(index);
                    if(StringUtil2.ch(indexInfo.Name, truncatedTable.GetName()))
                    {
                        // Entries whose constraint type is "P" are re-enabled as constraints on
                        // the table; all others are index names and are brought back with REBUILD.
                        if(StringUtil2.ch("P", indexInfo.Value))
                        {
                            LogMessage(RealDbDataAccessBase.DebugLogLevel, "Enable the '{0}' primary key. ", new string[] {indexInfo.Kind});
                            ExecuteNonQuery(new SQLQuery(new SqlParser("ALTER TABLE " + BuildTableName(truncatedTable) + " ENABLE CONSTRAINT " + indexInfo.Kind, null, StatementType.UNKNOWN), 1), null, 0);
                        }
                        else
                        {
                            LogMessage(RealDbDataAccessBase.DebugLogLevel, "Enable the '{0}' index.", new string[] {indexInfo.Kind});
                            ExecuteNonQuery(new SQLQuery(new SqlParser("ALTER INDEX " + indexInfo.Kind + " REBUILD", null, StatementType.UNKNOWN), 1), null, 0); 
                        }

                        // An entry is removed only after its ALTER statement ran, so if an ALTER
                        // throws, that entry and the ones not yet visited stay in disabledIndexes.
                        disabledIndexes.TakeAt(index);
                    }
                }
            }
            catch(System.Exception ex)
            {
                // Failures are logged and swallowed, so a write is never reported as failed
                // because an index could not be restored.
                LogMessage(RealDbDataAccessBase.ErrorLogLevel, "Invoking postWrite is failed, ERROR: {0}", new string[] {StringUtil2.QA((System.Exception)ex)});
            }
        }

        public override void PreWrite(SqlTable table) 
        {
            SqlTable truncatedTable = RealDbDataAccessBase.TruncateTable(table, tableNameMaxSize);
            
            // For temp tables nothing is queried or disabled, and disabledIndexes gets no entries.
            if((tempTableNames != null && tempTableNames.Contains(truncatedTable.GetName()) && ignoreTempTableWrites) == true)
            {
                LogMessage(RealDbDataAccessBase.DebugLogLevel, "Ignore PreWrite when the '{0}' table is the temp table. ", new string[] {truncatedTable.GetName()});
                return;
            }
            
            TextBuilder sql = new TextBuilder();
		    // The WHERE text is built from the schema and name that are present, with each single
		    // quote doubled so the value stays inside its SQL string literal.
		    if(!StringUtil2.ge(truncatedTable.GetSchema()))
            {
			    sql.oS(" i.TABLE_OWNER='").oS(truncatedTable.GetSchema().Replace("'", "''")).oS("'");
		    }

		    // " AND " is placed only when an owner condition was already written, checked through
		    // the builder's length from P.
		    if(!StringUtil2.ge(truncatedTable.GetName()) && sql.P() > 0)
            {
			    sql.oS(" AND ");
			    sql.oS(" i.TABLE_NAME='").oS(truncatedTable.GetName().Replace("'", "''")).oS("'");
		    }
            else if(!StringUtil2.ge(truncatedTable.GetName()) && sql.P() == 0)
            {
			    sql.oS(" i.TABLE_NAME='").oS(truncatedTable.GetName().Replace("'", "''")).oS("'");
		    }

        	// The SELECT prefix is joined to the built conditions through Ko at position 0; the
        	// LEFT JOIN keeps indexes that have no constraint, which then read CONSTRAINT_TYPE as
        	// "".
        	sql.Ko(0, "SELECT i.INDEX_NAME, c.CONSTRAINT_TYPE FROM ALL_INDEXES i LEFT JOIN USER_CONSTRAINTS c ON i.INDEX_NAME=c.CONSTRAINT_NAME AND i.TABLE_OWNER=c.OWNER WHERE ");
            
            DataRowCursor cursor = null;
            try
            {
                try
                {
                    // Each row becomes one disabledIndexes entry tagged with the truncated table
                    // name so PostWrite can find it again.
                    cursor = ExecuteSimpleQuery(sql.ToString(), new QueryParameterCollection());
                    while(cursor.ReadNext())
                    {
                        ParameterSet indexInfo = new ParameterSet();
                        indexInfo.Name = truncatedTable.GetName();
                        indexInfo.Kind = cursor.GetStringOrDefault("INDEX_NAME", "");
                        indexInfo.Value = cursor.GetStringOrDefault("CONSTRAINT_TYPE", ""); 
                        disabledIndexes.Add(indexInfo);
                    }
                }
                finally
                {
                    // The cursor is reset even if reading fails, before any ALTER statement runs.
                    if(cursor != null)
                    cursor.ResetCursor();
                }

                // Every entry for this table is disabled, including any still left from an earlier
                // PreWrite that PostWrite did not clear.
                for(int index=0; index<disabledIndexes.GetCount(); index++)
                {
                    ParameterSet indexInfo = disabledIndexes.ItemAt(index);
                    if(StringUtil2.ch(indexInfo.Name, truncatedTable.GetName()))
                    {
                        if(StringUtil2.ch("P", indexInfo.Value))
                        {
                            LogMessage(RealDbDataAccessBase.DebugLogLevel, "Disable the '{0}' primary key. ", new string[] {indexInfo.Kind});
                            // A primary key is disabled as a table constraint, while any other
                            // index is marked UNUSABLE; PostWrite undoes each form in matching
                            // style.
                            ExecuteNonQuery(new SQLQuery(new SqlParser("ALTER TABLE " + BuildTableName(truncatedTable) + " DISABLE CONSTRAINT " + indexInfo.Kind, null, StatementType.UNKNOWN), 1), null, 0);
                        }
                        else
                        {
                            LogMessage(RealDbDataAccessBase.DebugLogLevel, "Disable the '{0}' index.", new string[] {indexInfo.Kind});
                            ExecuteNonQuery(new SQLQuery(new SqlParser("ALTER INDEX " + indexInfo.Kind + " UNUSABLE", null, StatementType.UNKNOWN), 1), null, 0); 
                        }   
                    }
                }
            }
            catch(System.Exception ex)
            {
                // Errors are logged and swallowed, so the write continues with whatever was
                // disabled before the failure.
                LogMessage(RealDbDataAccessBase.ErrorLogLevel, "Invoking preWrite is failed. ERROR: {0}", new string[] {StringUtil2.QA((System.Exception)ex)});
            }
        }

        public override SqlTable CreateTempTable(SqlTable source, SqlTable target, bool dropExisting, ParseOptions options) 
        {
            // Source and temp names go through QuoteHelper.j, TruncateName and, when the options
            // report upper-case identifiers, StringUtil2.gs; the schema name is not truncated.
            string sourceName = QuoteHelper.j(source.GetName(), RebuildOptions);
            sourceName = RealDbDataAccessBase.TruncateName(sourceName, tableNameMaxSize);
            sourceName = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(sourceName) : sourceName;

            string schemaName = QuoteHelper.j(source.GetSchema(), RebuildOptions);
            schemaName = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(schemaName) : schemaName;

            string tempName = QuoteHelper.j(target.GetName(), RebuildOptions);
            tempName = RealDbDataAccessBase.TruncateName(tempName, tableNameMaxSize);
            tempName = RebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil2.gs(tempName) : tempName;

            // The temp table has no catalog and uses the adjusted temp name as both its name and
            // its alias argument.
            SqlTable tempTable = new SqlTable(null, schemaName, tempName, tempName);  
        
            if(dropExisting)
            {
                // With dropExisting, DropTableIfExists runs before the create, and a missing table
                // does not raise an error there.
                DropTableIfExists(tempTable);
            }           
            
            try
            {
                // Columns are looked up with the adjusted source name but the original catalog and
                // schema, and an empty result stops creation with an error.
                ColumnInfo[] columns = GetColumns(source.GetCatalog(), source.GetSchema(), sourceName);
                if(columns == null || columns.Length < 1)
                {
                    throw new System.Exception("Lack of the column information.");
                }

                // The table is created as GLOBAL TEMPORARY with the PRESERVE option, using the
                // source's column list.
                TableOperations.CreateTable(this, tempTable, columns, "GLOBAL TEMPORARY", "PRESERVE", options);
                ignoreTempTableWrites = true;
            }
            catch(System.Exception ex)
            {  
                // Any failure, including the missing-column case, is rethrown as a provider error
                // that carries the temp table's full name and the original message.
                throw ProviderMessages.CreateError(GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] {tempTable == null ? "" : tempTable.GetFullName(), StringUtil2.QA(ex)});
            }
            
            if(tempTableNames == null)
            {
                tempTableNames = new ItemList<string>();
            }
            
            // The name is recorded only after creation succeeded, so PreWrite, PostWrite and
            // MergeRows treat only tables that exist as temp tables.
            tempTableNames.Add(tempTable.GetName());
            return tempTable;
        }

        public override string BuildStatementText(SqlStatement statement) 
        {
            // The query modifier from CreateQueryModifier runs on the parsed statement before the
            // Oracle dialect renders it and BuildLimitedQuery adds paging.
            SqlParser parser = new SqlParser(statement);
            CatalogSchemaModifier modifier = CreateQueryModifier();
            if(modifier != null)
            {
                modifier.Modify(parser);
            }

            OracleDialect dialect = new OracleDialect();
            dialect.SetRebuildOptions(RebuildOptions);
            return BuildLimitedQuery(parser, RebuildOptions, dialect);
        }

        public override IReplicator CreateCacheStatement(bool synchronous) 
        {
            // Only the first call builds a reader; later calls return the same object whatever
            // synchronous value they pass, so ClearTableCache must set useLogMiner before that
            // first call.
            if(replicator == null)
            {
                if(useLogMiner)
                {
                    if(synchronous)
                    {
                        replicator = new SyncLogMinerSource(this);
                    }
                    else
                    {
                        replicator = new PlainLogMinerSource(this);
                    }
                }
                else 
                {
                    if(synchronous)
                    {
                        replicator = new ActiveFlagFlashbackReader(this);
                    }
                    else
                    {
                        replicator = new DeleteFlagFlashbackReader(this);
                    }
                }
            }
            
            return replicator;
        }

        public override void ClearTableCache(SqlTable table) 
        {
            // LogMiner is checked first and wins when both are available; Flashback is used only
            // when LogMiner is not set up for the table.
            if(IsLogMinerEnabled(table))
            {
                useLogMiner = true;
                return;
            }
            else if(IsFlashbackEnabled(table.GetName()))
            {
                useLogMiner = false;
                return;
            }

            // Reaching here means neither check passed, and useLogMiner keeps its previous value.
            throw new ProviderException("Replicate","Please enable the Oracle Logminor or Oracle Flashback When ReplicationType is set to ChangeDataCapture"); 
        }

        public override void Disconnect() 
        {
            // The reader is given its Mx call before the base connection closes; the field is not
            // cleared.
            if(replicator != null)
                replicator.Mx();

            base.Disconnect();
        }
        

        // Procedure.

        protected internal override string RewriteStoredProcedureText(string procedureText, QueryParameterCollection parameters) 
        {
            string callText = null;
            
            // Text already beginning with "?" or "call", after trimming and StringUtil2.gI, is
            // kept as is and only wrapped in braces.
            string normalizedText = StringUtil2.gI(procedureText.Trim());
            if(!normalizedText.StartsWith("?") && !normalizedText.StartsWith("call"))
            {
                string returnPart = "";
                string argumentPart = "";
                if(parameters != null)
                {
                    // A parameter with direction 1 or 3 whose name passes the "RETURN_VALUE" check
                    // through StringUtil2.ch turns into the "? = " prefix; every other parameter
                    // adds one "?," to the argument list.
                    for(int index = 0; index < parameters.Size(); index++)
                    {
                        if((parameters.Get(index).GetDirection() == 1 || parameters.Get(index).GetDirection() == 3) && 
                        StringUtil2.ch(parameters.Get(index).GetName(), "RETURN_VALUE"))
                        {
                            returnPart = "? = ";
                        }
                        else
                        {
                            argumentPart = argumentPart + "?,";
                        }
                    }

                    if(!StringUtil2.ge(argumentPart))
                    {
                        // The trailing comma handling goes through StringHelper.e with 0 and
                        // length-1 before the text is put in parentheses; if no argument
                        // placeholders were added, "()" is used instead.
                        argumentPart = "(" + StringHelper.e(argumentPart, 0, argumentPart.Length - 1) + ")";
                    }
                    else
                    {
                        argumentPart = "()";
                    }
                }
                
                // If parameters is null, argumentPart stays "" and the call has no parentheses, as
                // in "CALL MYPROC".
                callText = returnPart + "CALL " + procedureText + argumentPart;
            }
            else
            {
                callText = procedureText;
            }

            // The result is always wrapped in braces, whether the call text was built here or
            // passed through.
            return "{" + callText + "}";
        }

        protected internal override SpInfo [] ReadProcedures(DataRowCursor cursor, string catalog, string schema, string procedureName) 
        {
            ItemList<SpInfo> procedures = new ItemList<SpInfo>();     

            if(cursor != null)
            {
                try
                {
                    while(cursor.ReadNext())
                    {
                        // The catalog is read again from each row, so the catalog argument only
                        // acts as a starting value.
                        catalog = GetProcedureCatalog(cursor);
                        SpInfo procedure = ReadProcedureInfo(cursor, catalog, schema);
                        if(procedure != null)
                        {
                            // With no schema filter every procedure is kept; otherwise the schema
                            // must match, and the procedure name must also match when one is
                            // given.
                            if(StringUtil2.ge((string)schema) || (StringUtil2.ch(procedure.GetSchemaName(), schema) && (StringUtil2.ge((string)procedureName) || StringUtil2.ch(procedure.GetProcedureName(), procedureName))))
                            {
                                LogQuery(StringUtil2.QG("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", new string[] {procedure.GetCatalogName(), procedure.GetSchemaName(), procedure.GetProcedureName()}), RealDbDataAccessBase.DebugLogLevel);
                                procedures.Add(procedure);
                            }
                        }
                    }
                }
                finally
                {
                    // Errors from resetting the cursor are ignored so they cannot hide an
                    // exception from the read loop.
                    try
                    {
                        cursor.ResetCursor();                        
                    }
                    catch(System.Exception)
                    {

                    }
                }
            }

            // A null cursor skips the loop, so the count logged is 0 and an empty array is
            // returned.
            LogQuery("Success getProcedures. Count:" + procedures.CM(), RealDbDataAccessBase.DebugLogLevel);           
            return ((SpInfo[])procedures.f(typeof(SpInfo)));
        }

        internal override ItemList<string> GetPrimaryKeyNames(string catalog, string schema, string table) 
        {
            // Names are returned in the order GetPrimaryKeys gives them, one per key column.
            PrimaryKeyInfo[] primaryKeys = GetPrimaryKeys(catalog, schema, table);
            
            ItemList<string> names = new ItemList<string>(); 
            foreach(PrimaryKeyInfo primaryKey in primaryKeys)
            {
                names.Add(primaryKey.GetColumnName());
            }
            
            return names;
        }

        private void DropTableIfExists(SqlTable table) 
        {
            // The PL/SQL block deletes the rows and then drops the table; an error with SQLCODE
            // -942 is swallowed and any other error is raised again. If the DELETE fails, the DROP
            // does not run.
            SQLQuery query = new SQLQuery(new SqlParser(StringUtil2.QG("BEGIN\n  EXECUTE IMMEDIATE 'DELETE FROM {0}';  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n  EXCEPTION\n  WHEN OTHERS THEN\n  IF SQLCODE != -942 THEN\n    RAISE;\n  END IF;\nEND;", new string[] {BuildTableName(table)}), null,
            StatementType.UNKNOWN), 1);
            ExecuteNonQuery(query, new QueryParameterCollection(), 0);
        }
        
        private string BuildLimitedQuery(SqlParser parser, RebuildOptions options, Dialect dialect)
        {
            // Only SELECT statements get paging; any other statement, or a SELECT with neither
            // limit nor offset, is built without a wrapper.
            SqlQueryStatement select = parser.GetSelect();
            SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
            builder.SetBuildOptions(options);
            if(select != null)
            {
                // The limit-only form filters on ROWNUM in an outer query; the offset form adds
                // ROWNUM as a "ROW_NUMBER" column so it can be compared after the rows are
                // numbered.
                String query = "SELECT * FROM ( SELECT \"SQL\".* FROM ({0}) \"SQL\" ) WHERE ROWNUM {1}";
                String offsetQuery = "SELECT * FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" FROM ({0}) \"SQL\" ) WHERE \"ROW_NUMBER\" {1}";
                if(select.GetLimit() > 0 && select.GetOffset() > 0)
                {
                    // With both values the range starts after the offset and ends at limit plus
                    // offset: limit 10 and offset 20 give "> 20 and "ROW_NUMBER" <= 30", rows 21
                    // to 30.
                    string range = "> " + select.GetOffset() + " and \"ROW_NUMBER\" <= " + (select.GetLimit()+select.GetOffset());
                    query = StringUtil2.QG(offsetQuery, new string[] {builder.Build(parser.GetStatement()), range});
                    return query;
                }
                
                if(select.GetLimit() > 0 || select.GetOffset() > 0)
                {
                    if(select.GetOffset() > 0)
                    {
                        // Offset only: offset 20 gives "> 20", which keeps every row after the
                        // twentieth.
                        string offsetCondition = "> " + select.GetOffset();
                        query = StringUtil2.QG(offsetQuery, new string[] {builder.Build(parser.GetStatement()), offsetCondition});
                        return query;
                    }

                    if(select.GetLimit() > 0)
                    {
                        // Limit only: limit 10 gives ROWNUM "<= 10", the first ten rows.
                        string limitCondition = "<= " + select.GetLimit();
                        query = StringUtil2.QG(query, new string[] {builder.Build(parser.GetStatement()), limitCondition});
                    }
                    
                    return query;
                }
            }
            
            return builder.Build(parser.GetStatement());
        }

        private string BuildMergeStatement(string targetTable, string sourceTable, ItemList<string> columns, int[] keyIndexes) 
        {
            TextBuilder onClause = new TextBuilder();
            TextBuilder updateClause = new TextBuilder();
            TextBuilder insertColumns = new TextBuilder();
            TextBuilder insertValues = new TextBuilder();

            // Every column goes into the INSERT column and VALUES lists; key columns go into the
            // ON clause and the rest into the UPDATE SET list, all quoted through QuoteIdentifier.
            for(int index=0; index<columns.CM(); index++)
            {
                string column = columns.hx(index);
                if(insertColumns.P() > 0)
                {
                    insertColumns.oS(",");
                }
                
                insertColumns.oS(QuoteIdentifier(column));
                bool isKey = false;
                for(int keyPosition=0; keyPosition<keyIndexes.Length; keyPosition++)
                {
                    if(keyIndexes[keyPosition] == index)
                    {
                        isKey = true;
                        if(onClause.P() > 0)
                        {
                            onClause.oS(" AND ");
                        }
                        // Key conditions join target alias A and source alias B and are chained
                        // with AND, for example A.ID=B.ID AND A.CODE=B.CODE with the quoted names.
                        onClause.oS("A.").oS(QuoteIdentifier(column)).oS("=B.").oS(QuoteIdentifier(column));
                        break;
                    }
                }

                if(!isKey)
                {
                    if(updateClause.P() > 0)
                    {
                        updateClause.oS(",");
                    }
                    updateClause.oS("A.").oS(QuoteIdentifier(column)).oS("=B.").oS(QuoteIdentifier(column));
                }
                
                if(insertValues.P() > 0)
                {
                    insertValues.oS(",");
                }
                insertValues.oS("B.").oS(QuoteIdentifier(column));
            }

            // When every column is a key the update list is empty and the WHEN MATCHED branch is
            // left out, so matching rows are left unchanged and only new rows are inserted.
            return "MERGE /*+ APPEND */ INTO " + targetTable + " A USING " + sourceTable + " B ON (" + onClause.ToString() + ")" + (updateClause.P() > 0 ? 
            " WHEN MATCHED THEN UPDATE SET " + updateClause.ToString() : "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
        }

        private bool IsLogMinerEnabled(SqlTable table) 
        {
            IDataStatement statement = null;
            IResultSet resultSet = null;
            
            try
            {
                bool archiveLogEnabled = false;
                // LogMiner counts as usable only if LOG_MODE passes the "ARCHIVELOG" check and
                // SUPPLEMENTAL_LOG_DATA_MIN passes the "YES" check, both through StringUtil2.ch.
                string sql = "SELECT LOG_MODE, SUPPLEMENTAL_LOG_DATA_MIN FROM V$DATABASE";
                statement = CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));               
                resultSet = ExecuteQuery(statement, null, 0);

                if(resultSet.Next())
                {
                    if(StringUtil2.ch((string)resultSet.GetValue(0, (int)DbType.String), "ARCHIVELOG") && StringUtil2.ch((string)resultSet.GetValue(1, (int)DbType.String), "YES"))
                    {
                        archiveLogEnabled = true;
                    }
                }

                if(archiveLogEnabled)
                {
                    string schemaName = table.GetSchema();
                    string tableName = table.GetName();

                    // If exactly one table matches, its schema and table names from the catalog
                    // replace the given ones for the log-group lookup; zero or several matches
                    // keep the original names.
                    TableInfo [] tables = GetTables(table.GetCatalog(), schemaName, tableName, new string[] { "table" });
                    if(tables != null && tables.Length == 1)
                    {
                        schemaName = tables[0].GetSchemaName();
                        tableName = tables[0].GetTableName();
                    }

                    sql = "SELECT LOG_GROUP_TYPE FROM DBA_LOG_GROUPS WHERE OWNER = ? AND TABLE_NAME = ?";
                    QueryParameterCollection parameters = new QueryParameterCollection();
                    parameters.Add(new QueryParameter("@1", schemaName));
                    parameters.Add(new QueryParameter("@2", tableName));

                    statement = CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                    resultSet = ExecuteQuery(statement, parameters, 0);

                    // Only the first log-group row is checked, and it must pass the "ALL COLUMN
                    // LOGGING" check for the method to return true.
                    if(resultSet.Next() && StringUtil2.ch((string)resultSet.GetValue(0, (int)DbType.String), "ALL COLUMN LOGGING"))
                    {
                        return true;
                    }  
                }

            }
            catch(System.Exception ex)
            {
                // Any error, such as missing rights to the DBA or V$ views, is logged and the
                // method returns false.
                LogQuery("Failed to check the database log mode : " + StringUtil2.QA((System.Exception)ex), 2);
            }
            finally
            {
                if(resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch(System.Exception)
                    {
                    }
                }
                
                if(statement != null)
                {
                    try
                    {
                        statement.Close();
                    }
                    catch(System.Exception)
                    {
                    }
                }
            }
            
            return false;
        }

        private bool IsFlashbackEnabled(string tableName) 
        {
            IResultSet resultSet = null;
            IDataStatement statement = null;  
            string foundName = "";
            
            try
            {
                QueryParameterCollection parameters = new QueryParameterCollection();
                // The table name and the "ENABLED" status are passed as @p1 and @p2 rather than
                // written into the SQL text.
                parameters.Add(new QueryParameter("@p1", (int)DbType.String, tableName));
                parameters.Add(new QueryParameter("@p2", (int)DbType.String, "ENABLED"));
                
                SqlCriteria nameCriteria = new SqlCriteria(new SqlGeneralColumn("TABLE_NAME"), ComparisonType.EQUAL, new SqlValueExpression("@p1"));
                SqlCriteria statusCriteria = new SqlCriteria(new SqlGeneralColumn("STATUS"), ComparisonType.EQUAL, new SqlValueExpression("@p2"));
                SqlCondition condition = new SqlCondition(nameCriteria, SqlLogicalOperator.And, statusCriteria);
                
                SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
                columns.Add(new SqlGeneralColumn("TABLE_NAME", "TABLE_NAME", null));
                
                // The SELECT is built as a statement tree on DBA_FLASHBACK_ARCHIVE_TABLES with an
                // empty catalog and schema, then rendered by SqlBuilder and parsed back.
                SqlSelectStatement select = new SqlSelectStatement(null);
                select.SetTable(new SqlTable("", "", "DBA_FLASHBACK_ARCHIVE_TABLES"));
                select.SetColumns(columns);
                select.AddCondition(condition);
                
                SqlBuilder builder = SqlBuilder.CreateBuilder();
                builder.SetStatement(select);
                
                statement = CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 1));
                resultSet = ExecuteQuery(statement, parameters, 0);

                if(resultSet.Next())
                {
                    // Only the first matching row is read; with no row or an error, foundName
                    // stays "".
                    foundName = (string)resultSet.GetValue(0, (int)DbType.String);
                }
            }
            catch(System.Exception ex)
            {
                LogQuery(StringUtil2.QA((System.Exception)ex), 2);
            }
            finally
            {
                if(resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch(System.Exception)
                    {
                    }
                }
                
                if(statement != null)
                {
                    try
                    {
                        statement.Close();
                    }
                    catch(System.Exception)
                    {
                    }
                }
            }
            
            // The returned name is compared with the requested one through StringUtil2.ch, so a
            // missing row or a failed query reaches this check with "".
            return StringUtil2.ch(foundName, tableName);
        }

        public static bool IsOracleProvider(string providerName) 
        {                  
            // The name must pass the StringUtil2.ge check and is compared through StringUtil2.cF
            // with the same provider string CreateDialect requests.
            return !StringUtil2.ge(providerName) && StringUtil2.cF(providerName, "System.Data.CData.OracleOci");
        }
    }
}
