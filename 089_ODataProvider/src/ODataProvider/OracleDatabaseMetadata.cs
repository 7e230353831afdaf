/*
 * Serves as the Oracle back end of a change-capture data layer. It answers catalog, schema, table,
 * column, key and procedure lookups from provider schema collections and from queries on the
 * Oracle dictionary views. It also builds Oracle SQL for merges, history syncs, flag updates,
 * paging and temporary tables, and converts values between .NET and Oracle types. Lookups first
 * uppercase names (by default) and shorten table names to maxIdentifierLength, which
 * InitializeSession sets once connected. Merge calls wrap their statement in RunPreWrite and
 * RunPostWrite, which share the disabledIndexes list. CreateTempTable records names that later
 * make write hooks skip a table and make drops truncate it first.
 */
using System;
namespace ODataProvider
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using EvdeFen.Sql;
    using StatementType = EvdeFen.Sql.StatementType;
    /// <summary>
    /// Overrides the ChangeCaptureAccess hooks with Oracle behaviour. One instance keeps mutable
    /// per-connection state in its fields, so its methods are not independent of one another:
    /// GetColumns, CreateTempTable and RunPreWrite each leave state that later calls read.
    /// </summary>
    internal class OracleDatabaseMetadata : ChangeCaptureAccess
    {
        /// <summary>
        /// Name of the first primary-key column of the table that GetColumns last looked up, or
        /// null. CreateColumnInfo compares each column name against it, ignoring case, to set the
        /// identity flag, so it is only meaningful during a GetColumns call.
        /// </summary>
        private string identityColumnName;
        /// <summary>
        /// Kept from the constructor and handed back by GetConnectionInfo, whatever catalog, schema
        /// or settings that method receives.
        /// </summary>
        private string providerName;
        /// <summary>
        /// Stays null until the first CreateTempTable call. It holds temp table names after
        /// unescaping, truncation and uppercasing. RunPreWrite, RunPostWrite and TruncateTempTable
        /// check table names against it.
        /// </summary>
        private ItemList2<string> tempTableNames;
        /// <summary>
        /// Set to true once CreateTempTable succeeds, and nothing here sets it back to false.
        /// RunPreWrite and RunPostWrite skip a table only when this is true and the name is also in
        /// tempTableNames.
        /// </summary>
        private bool tempTableCreated;
        /// <summary>
        /// Each entry reuses the fields of ConnectionSettings3 as RunPreWrite fills them:
        /// ServerName holds the table name, UserName the index name, Password the constraint name
        /// and DatabaseName the constraint type. RunPostWrite removes an entry once it has
        /// re-enabled it.
        /// </summary>
        private ItemList<ConnectionSettings3> disabledIndexes = new ItemList<ConnectionSettings3>();
        
        public OracleDatabaseMetadata(IDataConnection connection, string providerName) : base(connection)
        {
            this.providerName = providerName;
        }
        
        /// <summary>
        /// Stores the result in the inherited providerOptions field as well as returning it, so
        /// later reads of that field see these settings. Synonym support is served by GetSynonyms
        /// and GetSynonymColumns further down.
        /// </summary>
        public override ConnectionOptions GetProviderOptions()
        {
            providerOptions = base.GetProviderOptions();
            providerOptions.RequiredProperties = new string[] {"host", "service_name"};
            providerOptions.SupportsSchemas = true;
            providerOptions.SupportsSynonyms = true;
            return providerOptions;
        }
        
        public override string GetProviderName()
        {
            return "OracleDataAccess";
        }
        
        public override CatalogInfo[] GetCatalogs()
        {
            // Reports a single fixed catalog. Every schema, table, key and procedure in this class
            // is labelled with the same name, which GetDefaultCatalog also returns.
            EnsureOpen();
            Log("Invoking getCatalogs()", ChangeCaptureAccess.VerboseLevel);
            Log("Single Catalog:EvdeFen", ChangeCaptureAccess.VerboseLevel);
            return new CatalogInfo[] {new CatalogInfo("EvdeFen", null)};
        }
        
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            EnsureOpen();
            // Upper-case folding is on unless the storesuppercaseidentifiers property turns it off
            // (see GetRebuildOptions). Oracle keeps unquoted names in upper case in its
            // dictionary, so lookups use the same case. The same pattern recurs in every metadata
            // method below.
            catalog = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(catalog) : catalog;
            Log(StringUtil.Format("Invoking getSchemas({0})", new string[] {catalog}), ChangeCaptureAccess.VerboseLevel);
            // A null catalog means "any". A catalog other than the fixed one yields an empty array
            // rather than an error. The comparison ignores case, so uppercasing the name first
            // does no harm.
            if ((catalog != null) && (!StringUtil.EqualsIgnoreCase(catalog, "EvdeFen")))
            {
                return new SchemaInfo[0];
            }
            // Each row of the provider's Users collection becomes one schema. The "as string" cast
            // turns a DBNull name into null instead of throwing.
            DataTable users = SchemaProvider.GetSchema("Users");
            SchemaInfo[] schemas = new SchemaInfo[users.Rows.Count];
            for (int index=0; index < users.Rows.Count;index++)
            {
                DataRow row = users.Rows[index];
                schemas[index] = new SchemaInfo("EvdeFen", row["Name"] as string, null);
            }
            return schemas;
        }
        
        public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            catalog = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(catalog) : catalog;
            schema = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(schema) : schema;
            // Table names longer than maxIdentifierLength were shortened when they were created,
            // so lookups must apply the same TruncateIdentifier step before uppercasing, or a long
            // name would find nothing.
            table = ChangeCaptureAccess.TruncateIdentifier(table, maxIdentifierLength);
            table = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(table) : table;
            // When a delegate exists, the normalized names are forwarded to it and this object
            // runs no query of its own. EnsureOpen is only reached on the local path.
            ChangeCaptureAccess delegateAccess = GetDelegateAccess();
            if (delegateAccess != null)
            {
                return delegateAccess.GetIndexes(catalog, schema, table);
            }
            EnsureOpen();
            Log(StringUtil.Format("Invoking getIndexes({0}, {1}, {2})", new string[] {catalog, schema, table}), ChangeCaptureAccess.VerboseLevel);
            // The INDEXES restriction array puts schema in the third slot and table in the fourth.
            // The two leading nulls leave those restrictions open.
            RowReader reader = new RowReader(SchemaProvider.GetSchema("INDEXES", new string[] {null, null, schema, table}));
            if (reader == null)
            {
                Log("Success getIndexes. Count: <Empty>.", ChangeCaptureAccess.VerboseLevel);
                return null;
            }
            return ReadIndexes(reader, catalog, schema);
        }
        
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            EnsureOpen();
            catalog = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(catalog) : catalog;
            schema = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(schema) : schema;
            table = ChangeCaptureAccess.TruncateIdentifier(table, maxIdentifierLength);
            table = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(table) : table;
            // Must run before ReadColumns so that CreateColumnInfo sees this table's key column.
            // It uses the truncated, uppercased name, and its query errors surface as
            // ConnectorException.
            identityColumnName = GetIdentityColumn(table);
            if ((maxIdentifierLength > 0) && (table != null) && (table.Length > maxIdentifierLength))
            {
                table = StringUtil2.Substring(table, 0, maxIdentifierLength);
            }
            Log(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", new string[] {catalog, schema, table}), ChangeCaptureAccess.DebugLevel);
            // Primary-key column names are collected first so that each ColumnInfo built from the
            // Columns collection can be flagged as a key by membership in this list.
            ItemList2<string> keys = GetPrimaryKeysInternal2(catalog, schema, table);
            RowReader reader = new RowReader(SchemaProvider.GetSchema("Columns", new string[] {schema, table}));
            ColumnInfo[] columns = ReadColumns(reader, keys, catalog, schema, table);
            // When the name gives no columns, it is tried as a synonym. GetSynonymColumns resolves
            // the synonym's target and relabels the columns with the synonym's own schema and
            // table.
            if ((columns == null) || (columns.Length == 0))
            {
                return GetSynonymColumns(catalog, schema, table);
            }
            return columns;
        }
        
        public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            catalog = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(catalog) : catalog;
            schema = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(schema) : schema;
            table = ChangeCaptureAccess.TruncateIdentifier(table, maxIdentifierLength);
            table = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(table) : table;
            // Aliases such as table_schem and key_seq are unquoted, so Oracle returns them in
            // upper case, which is what CreatePrimaryKeyInfo reads. The owner test uses LIKE with
            // '/' as the escape character, so a null schema becomes '%' and matches every owner.
            // Rows are ordered by column name, not by key position.
            string query = "SELECT NULL AS table_cat,\n       c.owner AS table_schem,\n       c.table_name,\n       c.column_name,\n       c.position AS key_seq,\n       c.constraint_name AS pk_name\nFROM all_cons_columns c, all_constraints k\nWHERE k.constraint_type = \'P\'\n  AND k.table_name = :1\n  AND k.owner like :2 escape \'/\'\n  AND k.constraint_name = c.constraint_name \n  AND k.table_name = c.table_name \n  AND k.owner = c.owner \nORDER BY column_name\n";
            QueryParameterCollection parameters = new QueryParameterCollection();
            // Parameters are added in the order their placeholders appear. SupportsNamedParameters
            // returns false, so this order is what pairs values with :1 and :2.
            parameters.Add(new QueryParameter("1", table));
            parameters.Add(new QueryParameter("2", (schema == null) ? "%" : schema));
            RowReader reader = ExecuteMetadataQuery(query, parameters);
            return ReadPrimaryKeys(reader, catalog, schema);
        }
        
        public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction)
        {
            catalog = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(catalog) : catalog;
            schema = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(schema) : schema;
            table = ChangeCaptureAccess.TruncateIdentifier(table, maxIdentifierLength);
            table = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(table) : table;
            string primarySchema = null;
            string primaryTable = null;
            string foreignSchema = null;
            string foreignTable = null;
            // Direction 2 treats the given table as the referenced (primary) side and returns
            // foreign keys that point at it. Any other value treats it as the referencing side and
            // returns the keys it declares.
            if (direction == 2)
            {
                primarySchema = schema;
                primaryTable = table;
            }
            else
            {
                foreignSchema = schema;
                foreignTable = table;
            }
            // Each filter is appended only when its value is non-null. For example, direction 2
            // with schema HR and table DEPT adds "p.table_name = :1" and "p.owner = :3", then
            // orders by the referencing schema and table. decode maps delete_rule CASCADE to 0,
            // SET NULL to 2 and anything else to 1, and maps the deferrable text to 5, 7 or 6.
            string query = "SELECT NULL AS pktable_cat,       p.owner as pktable_schem,       p.table_name as pktable_name,       pc.column_name as pkcolumn_name,       NULL as fktable_cat,       f.owner as fktable_schem,       f.table_name as fktable_name,       fc.column_name as fkcolumn_name,       fc.position as key_seq,       NULL as update_rule,       decode (f.delete_rule, \'CASCADE\', 0, \'SET NULL\', 2, 1) as delete_rule,       f.constraint_name as fk_name,       p.constraint_name as pk_name,       decode(f.deferrable,       \'DEFERRABLE\',5      ,\'NOT DEFERRABLE\',7      , \'DEFERRED\', 6      ) deferrability       FROM all_cons_columns pc, all_constraints p,      all_cons_columns fc, all_constraints f WHERE 1 = 1" + ((primaryTable != null) ? ("  AND p.table_name = :1") : ("")) + ((foreignTable != null) ? ("  AND f.table_name = :2") : ("")) + ((primarySchema != null) ? ("  AND p.owner = :3") : ("")) + ((foreignSchema != null) ? ("  AND f.owner = :4") : ("")) + "  AND f.constraint_type = \'R\'  AND p.owner = f.r_owner  AND p.constraint_name = f.r_constraint_name  AND p.constraint_type = \'P\'  AND pc.owner = p.owner  AND pc.constraint_name = p.constraint_name  AND pc.table_name = p.table_name  AND fc.owner = f.owner  AND fc.constraint_name = f.constraint_name  AND fc.table_name = f.table_name  AND fc.position = pc.position" + ((foreignTable == null) ? (" ORDER BY fktable_schem, fktable_name, key_seq") : (" ORDER BY pktable_schem, pktable_name, key_seq"));
            QueryParameterCollection parameters = new QueryParameterCollection();
            // Values are added in the same order the optional placeholders were appended, so the
            // positions still match when some filters are left out.
            if (primaryTable != null)
            {
                parameters.Add(new QueryParameter("1", primaryTable));
            }
            if (foreignTable != null)
            {
                parameters.Add(new QueryParameter("2", foreignTable));
            }
            if (primarySchema != null)
            {
                parameters.Add(new QueryParameter("3", primarySchema));
            }
            if (foreignSchema != null)
            {
                parameters.Add(new QueryParameter("4", foreignSchema));
            }
            RowReader reader = ExecuteMetadataQuery(query, parameters);
            return ReadForeignKeys(reader, catalog, schema);
        }
        
        public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            EnsureOpen();
            catalog = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(catalog) : catalog;
            schema = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(schema) : schema;
            Log(StringUtil.Format("Invoking getProcedures({0}, {1})", new string[] {catalog, schema}), ChangeCaptureAccess.VerboseLevel);
            // Only catalog and schema were uppercased. The procedure name goes to the Procedures
            // restriction exactly as the caller passed it.
            DataTable procedures = SchemaProvider.GetSchema("Procedures", new string[] {schema, procedure});
            SpInfo[] result = new SpInfo[procedures.Rows.Count];
            for (int index=0; index < procedures.Rows.Count;index++)
            {
                DataRow row = procedures.Rows[index];
                // OWNER and OBJECT_NAME are hard-cast to string, so a DBNull in either column
                // makes this line throw InvalidCastException.
                result[index] = new SpInfo("EvdeFen", (string)row["OWNER"], (string)row["OBJECT_NAME"], (string)null, (string)null, (IList<string>)null);
                Log(StringUtil.Format("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", new string[] {result[index].GetCatalogName(), result[index].GetSchemaName(), result[index].GetProcedureName()}), ChangeCaptureAccess.VerboseLevel);
            }
            Log("Success getProcedures. Count:" + (result.Length), ChangeCaptureAccess.VerboseLevel);
            return result;
        }
        
        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            EnsureOpen();
            catalog = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(catalog) : catalog;
            schema = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(schema) : schema;
            procedure = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(procedure) : procedure;
            Log(StringUtil.Format("Invoking getProcedureParameters({0}, {1}, {2})", new string[] {catalog, schema, procedure}), ChangeCaptureAccess.VerboseLevel);
            DataTable parameters = SchemaProvider.GetSchema("ProcedureParameters", new string[] {schema, procedure});
            SpParameterInfo[] result = new SpParameterInfo[parameters.Rows.Count];
            for (int index=0; index < parameters.Rows.Count;index++)
            {
                DataRow row = parameters.Rows[index];
                string catalogName = "EvdeFen";
                string owner = (string)row["OWNER"];
                string objectName = (string)row["OBJECT_NAME"];
                string argumentName = row["ARGUMENT_NAME"] as string;
                // A missing DATA_TYPE becomes "", which MapDataType passes on to the base mapping
                // because it matches neither the TIMESTAMP pattern, DATE nor BLOB.
                int dataType = MapDataType((row["DATA_TYPE"] as string) ?? "");
                // A null DATA_LENGTH defaults to 2000, the same fallback CreateColumnInfo uses for
                // columns. A null RADIX becomes 0.
                int length = (row["DATA_LENGTH"] == (object)System.DBNull.Value) ? 2000 : System.Convert.ToInt32(row["DATA_LENGTH"]);
                int parameterDirection = MapParameterDirection((string)row["IN_OUT"]);
                int radix = (row["RADIX"] == (object)System.DBNull.Value) ? 0 : System.Convert.ToInt32(row["RADIX"]);
                // The qualified name looks like [EvdeFen].[OWNER].[PROC].[@ARG].
                result[index] = new SpParameterInfo(System.Convert.ToInt32(row["POSITION"]), StringUtil.Format("[{0}].[{1}].[{2}].[@{3}]", new string[] {catalogName, owner, objectName, argumentName}), catalogName, owner, objectName, argumentName, parameterDirection, dataType, length, TypeNameResolver.GetPrecision(dataType, length), radix, false, false, ChangeCaptureAccess.GetSystemTypeName(dataType), (string)null, (IList<string>)null);
                Log(StringUtil.Format("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", new string[] {result[index].GetProcedureName(), result[index].GetParameterName(), result[index].GetDataTypeName(), "" + (result[index].GetDataType())}), ChangeCaptureAccess.VerboseLevel);
            }
            Log("Success getProcedureParameters. Count:" + (result.Length), ChangeCaptureAccess.VerboseLevel);
            return result;
        }
        
        /// <summary>
        /// Functions are not listed separately here. Both function lookups return empty arrays,
        /// never null.
        /// </summary>
        public override SpInfo[] GetFunctions(string catalog, string schema, string function)
        {
            return new SpInfo[0];
        }
        
        public override SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function)
        {
            return new SpParameterInfo[0];
        }
        
        public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int maxRows)
        {
            // Before a DROP TABLE runs, TruncateTempTable empties the table if this object created
            // it as a temp table. Tables not in tempTableNames pass through untouched.
            if (statement.GetQuery().GetQuery().GetStatementType() == StatementType.DROP)
            {
                SqlDropStatement drop = statement.GetQuery().GetQuery().GetDrop();
                if ((drop != null) && StringUtil.MatchesIgnoreCase("TABLE", drop.DropTargetType()))
                {
                    SqlTable table = drop.GetTable();
                    this.TruncateTempTable(table);
                }
            }
            return base.ExecuteQuery(statement, parameters, maxRows);
        }
        
        internal override ItemList2<string> GetPrimaryKeysInternal2(string catalog, string schema, string table)
        {
            Log(StringUtil.Format("Invoking GetPrimaryKeysInternal({0}, {1}, {2})", new string[] {catalog, schema, table}), ChangeCaptureAccess.VerboseLevel);
            // A null or empty table name returns an empty list without opening the connection or
            // querying anything.
            ItemList2<string> empty = new ItemList2<string>();
            if (StringUtil.IsNullOrEmpty(table))
            {
                return empty;
            }
            EnsureOpen();
            // The PrimaryKeys collection only supplies the constraint name. The column names come
            // from the ALL_CONS_COLUMNS query further down.
            RowReader reader = new RowReader(SchemaProvider.GetSchema("PrimaryKeys", new string[] {schema, table}));
            QueryParameterCollection parameters = new QueryParameterCollection();
            // Each placeholder in the query appears twice, so each needs its own parameter.
            // Binding is positional (SupportsNamedParameters is false), so these six must stay in
            // placeholder order. A null schema makes ":OWNER2 is null" true, so that test then
            // matches every owner.
            parameters.Add(new QueryParameter("OWNER1", schema));
            parameters.Add(new QueryParameter("OWNER2", schema));
            parameters.Add(new QueryParameter("TABLE_NAME1", table));
            parameters.Add(new QueryParameter("TABLE_NAME2", table));
            parameters.Add(new QueryParameter("CONSTRAINT_NAME1", null));
            parameters.Add(new QueryParameter("CONSTRAINT_NAME2", null));
            // Only the first row with a non-empty CONSTRAINT_NAME is used, and the method returns
            // from inside the loop. If no row has a name, the result is an empty list.
            while (reader.Read())
            {
                string constraintName = reader.GetString("CONSTRAINT_NAME");
                if (!StringUtil.IsNullOrEmpty(constraintName))
                {
                    // Slots 4 and 5 are the two CONSTRAINT_NAME parameters added above as null.
                    // They are filled in place so the other four parameters keep their positions.
                    parameters[4].SetValue(constraintName);
                    parameters[5].SetValue(constraintName);
                    return ReadPrimaryKeyColumns(ExecuteMetadataQuery("select * from ALL_CONS_COLUMNS where (OWNER=:OWNER1 or :OWNER2 is null) and (TABLE_NAME=:TABLE_NAME1 or :TABLE_NAME2 is null) and (CONSTRAINT_NAME=:CONSTRAINT_NAME1 or :CONSTRAINT_NAME2 is null)", parameters), catalog, schema, table);
                }
            }
            return new ItemList2<string>();
        }
        
        public override void MergeTable(SqlTable source, SqlTable target, CacheOptions options)
        {
            // Fails fast with NotSupportedFailure before touching the database when the dialect
            // reports no MERGE support.
            if (!SupportsMerge())
            {
                throw new NotSupportedFailure(ErrorMessages2.GetMessage("The merge operation is not supported in {0} data base.", new object[] {GetDialectName()}));
            }
            // The target's own column list decides both which columns appear in the MERGE and
            // which ones join it. The source is assumed to carry columns with the same names.
            ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
            ItemList2<string> columnNames = new ItemList2<string>();
            ItemList2<int> keyIndexes = new ItemList2<int>();
            for (int index=0, count=columns.Length; index<count; ++index)
            {
                ColumnInfo column = columns[index];
                columnNames.Add(column.GetColumnName());
                // Key positions are indexes into the columns array, and BuildMergeStatement later
                // matches them against the positions in columnNames. Both lists are filled in the
                // same loop so the indexes line up.
                if (SqlTableHelper2.IsKeyColumn(column, options))
                {
                    keyIndexes.Add(index);
                }
            }
            int[] keys = new int[keyIndexes.Count()];
            for (int index=0; index < keys.Length;index++)
            {
                keys[index] = keyIndexes.Get(index);
            }
            // Both names go through TruncateTableName so they match the shortened names the tables
            // were created under when longer than maxIdentifierLength.
            string targetName = BuildTableName(ChangeCaptureAccess.TruncateTableName(target, maxIdentifierLength));
            string sourceName = BuildTableName(ChangeCaptureAccess.TruncateTableName(source, maxIdentifierLength));
            string mergeSql = BuildMergeStatement(targetName, sourceName, columnNames, keys);
            try
            {
                // RunPreWrite may disable the target's indexes and primary key. Putting
                // RunPostWrite in the finally block re-enables them even when the MERGE throws.
                RunPreWrite(target, options);
                ExecuteNonQuery(new SQLQuery(new SqlParser(mergeSql, null, StatementType.UNKNOWN), 1), null, 0);
            }
            finally
            {
                RunPostWrite(target, options);
            }
            // Empties the source only if this object created it as a temp table. This runs after a
            // successful merge; if the MERGE throws, the source is not truncated.
            TruncateTempTable(source);
        }
        
        public override void MergeByColumns(SqlTable source, SqlTable target, ColumnInfo[] columns, ColumnInfo[] keyColumns, CacheOptions options)
        {
            // Works like MergeTable, but the caller supplies both the column list and the key
            // columns instead of reading them from the target.
            string sourceName = BuildTableName(ChangeCaptureAccess.TruncateTableName(source, maxIdentifierLength));
            string targetName = BuildTableName(ChangeCaptureAccess.TruncateTableName(target, maxIdentifierLength));
            SqlStringBuilder joinCondition = new SqlStringBuilder();
            SqlStringBuilder updateSet = new SqlStringBuilder();
            SqlStringBuilder insertColumns = new SqlStringBuilder();
            SqlStringBuilder insertValues = new SqlStringBuilder();
            foreach (ColumnInfo column in columns)
            {
                string name = column.GetColumnName();
                if (insertColumns.Length() > 0)
                {
                    insertColumns.Append(",");
                }
                insertColumns.Append(QuoteIdentifier(name));
                // A column counts as a key when FindColumnIndex finds its name among keyColumns.
                // Keys go into the ON condition and every other column into the UPDATE SET list.
                // All columns, keys included, appear in the INSERT lists.
                if (SqlTableHelper2.FindColumnIndex(keyColumns, name, true) != -1)
                {
                    if (joinCondition.Length() > 0)
                    {
                        joinCondition.Append(" AND ");
                    }
                    joinCondition.Append("A.").Append(QuoteIdentifier(name)).Append("=B.").Append(QuoteIdentifier(name));
                }
                else
                {
                    if (updateSet.Length() > 0)
                    {
                        updateSet.Append(",");
                    }
                    updateSet.Append("A.").Append(QuoteIdentifier(name)).Append("=B.").Append(QuoteIdentifier(name));
                }
                if (insertValues.Length() > 0)
                {
                    insertValues.Append(",");
                }
                insertValues.Append("B.").Append(QuoteIdentifier(name));
            }
            // The WHEN MATCHED clause is left out when every column is a key, because an empty SET
            // list would not parse. For example, columns ID and NAME with key ID produce ON
            // (A.ID=B.ID), UPDATE SET A.NAME=B.NAME and INSERT of both columns, each name passed
            // through QuoteIdentifier.
            string mergeSql = "MERGE /*+ APPEND */ INTO " + (targetName + ((" A USING " + (sourceName + (" B ON (" + (joinCondition.ToString() + ")")))) + ((updateSet.Length() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + updateSet.ToString()) : ("")))) + (" WHEN NOT MATCHED THEN INSERT (" + (insertColumns.ToString() + (") VALUES (" + (insertValues.ToString() + ")"))));
            try
            {
                RunPreWrite(target, options);
                ExecuteNonQuery(new SQLQuery(new SqlParser(mergeSql, null, StatementType.UNKNOWN), 1), null, 0);
            }
            finally
            {
                RunPostWrite(target, options);
            }
            TruncateTempTable(source);
        }
        
        public override void SyncTables(SqlTable source, SqlTable target, CacheOptions options)
        {
            // Names are normalized and rebuilt into new SqlTable objects before truncation, so the
            // SQL refers to the stored form of each name.
            string targetName = NormalizeName(target.GetName());
            SqlTable targetTable = SqlTable.CreateBuilder(NormalizeName(target.GetCatalog()), NormalizeName(target.GetSchema()), targetName).Build();
            string sourceName = NormalizeName(source.GetName());
            SqlTable sourceTable = SqlTable.CreateBuilder(NormalizeName(source.GetCatalog()), NormalizeName(source.GetSchema()), sourceName).Build();
            string[] keyColumns = options.KeyColumns;
            string targetFullName = BuildTableName(ChangeCaptureAccess.TruncateTableName(targetTable, maxIdentifierLength));
            string sourceFullName = BuildTableName(ChangeCaptureAccess.TruncateTableName(sourceTable, maxIdentifierLength));
            string sql = "";
            if ((options.TrackHistory == true) && (options.KeepLatest == true))
            {
                // The update runs before the insert on purpose. It closes target rows that are
                // active and have a key present in the source. If the insert ran first, the newly
                // inserted active rows would match that update and be closed straight away.
                sql = BuildSyncStatement(targetTable, sourceTable, keyColumns, false);
                ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
                sql = BuildSyncStatement(targetTable, sourceTable, keyColumns, true);
                ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
            }
            else if (options.HasFlag(4))
            {
                sql = BuildSyncUpdate(targetFullName, sourceFullName, keyColumns, false);
                ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
            }
            else
            {
                sql = BuildSyncUpdate(targetFullName, sourceFullName, keyColumns, false);
                ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
                sql = BuildSyncUpdate(targetFullName, sourceFullName, keyColumns, true);
                ExecuteNonQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), null, 0);
            }
        }
        
        /// <summary>
        /// The insert branch copies with SELECT * and no column list, so it depends on source and
        /// target having the same columns in the same order.
        /// </summary>
        protected internal string BuildSyncUpdate(string target, string source, string[] keyColumns, bool insert)
        {
            if (insert)
            {
                return "INSERT INTO " + (target + (" SELECT * FROM " + source));
            }
            else
            {
                // Sets _cdatasync_active to 0 and _cdatasync_end to the source row's
                // _cdatasync_start, but only on active target rows whose key values all appear in
                // the source. Unlike BuildSyncStatement, the start value is read without max, and
                // names are taken as passed rather than quoted.
                StringBuilder builder = new StringBuilder();
                // Key column names here are not quoted, so the server's case folding applies to them.
                builder.Append("UPDATE ").Append(target).Append(" SET ").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 0, ").Append(QuoteIdentifier("_cdatasync_end")).Append(" = ( SELECT ").Append(QuoteIdentifier("_cdatasync_start")).Append(" FROM ").Append(source).Append(" WHERE ");
                for (int index=0; index < keyColumns.Length;index++)
                {
                    if (index != 0)
                    {
                        builder.Append(" AND ");
                    }
                    builder.Append(source).Append(".").Append(keyColumns[index]).Append(" = ").Append(target).Append(".").Append(keyColumns[index]);
                }
                // The outer WHERE repeats the key match one key column at a time, through a
                // subquery per key, so an active target row is touched only if every key value is
                // present in the source.
                builder.Append(") WHERE ").Append(target).Append(".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1 AND ");
                for (int index=0; index < keyColumns.Length;index++)
                {
                    if (index != 0)
                    {
                        builder.Append(" AND ");
                    }
                    builder.Append(target).Append(".").Append(keyColumns[index]).Append(" = ( SELECT ").Append(keyColumns[index]).Append(" FROM ").Append(source).Append(" WHERE ").Append(source).Append(".").Append(keyColumns[index]).Append(" = ").Append(target).Append(".").Append(keyColumns[index]).Append(")");
                }
                return builder.ToString();
            }
        }
        
        protected internal string BuildSyncStatement(SqlTable target, SqlTable source, string[] keyColumns, bool insert)
        {
            // The column list comes from the target through GetColumns. The same names are then
            // selected from the source, so the source must carry every target column.
            ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
            string targetName = BuildTableName(ChangeCaptureAccess.TruncateTableName(target, maxIdentifierLength));
            string sourceName = BuildTableName(ChangeCaptureAccess.TruncateTableName(source, maxIdentifierLength));
            SqlStringBuilder builder = new SqlStringBuilder();
            if (insert)
            {
                builder.Append("INSERT INTO ").Append(targetName).Append(" (");
                for (int index=0; index < columns.Length;index++)
                {
                    builder.Append(QuoteIdentifier(columns[index].GetColumnName()));
                    if (index != columns.Length - 1)
                    {
                        builder.Append(", ");
                    }
                    else
                    {
                        builder.Append(")");
                    }
                }
                // The insert copies only the newest source row per key. The derived table "B"
                // holds each key with the largest _cdatasync_start, and the join keeps source rows
                // whose start equals that maximum and that are active. For example, source rows
                // for key 7 starting at 10 and 20 leave only the row starting at 20.
                builder.Append(" SELECT ");
                for (int index=0; index < columns.Length;index++)
                {
                    builder.Append("\"A\".");
                    builder.Append(QuoteIdentifier(columns[index].GetColumnName()));
                    if (index != columns.Length - 1)
                    {
                        builder.Append(", ");
                    }
                }
                builder.Append(" FROM ").Append(sourceName).Append(" \"A\" ");
                builder.Append("INNER JOIN (SELECT ");
                for (int index=0; index < keyColumns.Length;index++)
                {
                    if (index != 0)
                    {
                        builder.Append(", ");
                    }
                    builder.Append(QuoteIdentifier(keyColumns[index]));
                }
                // The key columns are quoted here, unlike in BuildSyncUpdate, so case folding does
                // not apply to them.
                builder.Append(", max(").Append(QuoteIdentifier("_cdatasync_start")).Append(") AS \"T\" FROM ").Append(sourceName).Append(" GROUP BY ");
                for (int index=0; index < keyColumns.Length;index++)
                {
                    if (index != 0)
                    {
                        builder.Append(", ");
                    }
                    builder.Append(QuoteIdentifier(keyColumns[index]));
                }
                builder.Append(") \"B\" ");
                builder.Append("ON ");
                for (int index=0; index < keyColumns.Length;index++)
                {
                    if (index != 0)
                    {
                        builder.Append(" AND ");
                    }
                    builder.Append("\"A\".").Append(QuoteIdentifier(keyColumns[index])).Append(" = \"B\".").Append(QuoteIdentifier(keyColumns[index]));
                }
                builder.Append(" WHERE \"A\".").Append(QuoteIdentifier("_cdatasync_start")).Append(" = \"B\".\"T\" AND \"A\".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1");
                return builder.ToString();
            }
            else
            {
                // The closing end time is the largest _cdatasync_start the source holds for the
                // key. That matches the row the insert branch later adds, so the closed row's end
                // equals the new row's start.
                builder.Append("UPDATE ").Append(targetName).Append(" SET ").Append(targetName).Append(".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 0, ").Append(targetName).Append(".").Append(QuoteIdentifier("_cdatasync_end")).Append(" = ( SELECT max(").Append(QuoteIdentifier("_cdatasync_start")).Append(") FROM ").Append(sourceName).Append(" WHERE ");
                for (int index=0; index < keyColumns.Length;index++)
                {
                    if (index != 0)
                    {
                        builder.Append(" AND ");
                    }
                    builder.Append(sourceName).Append(".").Append(QuoteIdentifier(keyColumns[index])).Append(" = ").Append(targetName).Append(".").Append(QuoteIdentifier(keyColumns[index]));
                }
                builder.Append(") WHERE ").Append(targetName).Append(".").Append(QuoteIdentifier("_cdatasync_active")).Append(" = 1 AND ");
                for (int index=0; index < keyColumns.Length;index++)
                {
                    if (index != 0)
                    {
                        builder.Append(" AND ");
                    }
                    // Each key is checked through its own SELECT DISTINCT subquery. DISTINCT
                    // reduces a key that repeats across several source rows to the single value
                    // the comparison needs.
                    builder.Append(targetName).Append(".").Append(QuoteIdentifier(keyColumns[index])).Append(" = ( SELECT DISTINCT ").Append(QuoteIdentifier(keyColumns[index])).Append(" FROM ").Append(sourceName).Append(" WHERE ").Append(sourceName).Append(".").Append(QuoteIdentifier(keyColumns[index])).Append(" = ").Append(targetName).Append(".").Append(QuoteIdentifier(keyColumns[index])).Append(")");
                }
                return builder.ToString();
            }
        }
        
        /// <summary>
        /// Drops through the same PL/SQL block as DropTableIfExists, which already ignores a
        /// missing table. The ignoreErrors argument changes nothing here.
        /// </summary>
        public override void DropTempTable(SqlTable table, bool ignoreErrors)
        {
            DropTableIfExists(table);
        }
        
        /// <summary>
        /// Oracle statements get no batch prefix, whether or not the batch is transactional.
        /// </summary>
        public override string GetBatchPrefix(bool transactional)
        {
            return "";
        }
        
        /// <summary>
        /// Builds an update through an inline join view. For example, table T, flag DEL, deleted
        /// table D and keys ID and REGION give "UPDATE (SELECT T.DEL FROM T, D DR WHERE T.ID =
        /// DR.ID AND T.REGION = DR.REGION) SET DEL = 1". Oracle only allows such an update when T
        /// is key-preserved, which a unique index on DR's key columns provides;
        /// CreateTempTableWithIndex builds such an index.
        /// </summary>
        public override string BuildUpdateFlagSql(SqlTable table, string flagColumn, string deletedTable, ItemList2<string> keyColumns)
        {
            string tableName = BuildTableName(table);
            SqlStringBuilder builder = new SqlStringBuilder();
            builder.Append("UPDATE (SELECT ").Append(tableName).Append(".").Append(flagColumn).Append(" FROM ").Append(tableName).Append(", ").Append(deletedTable).Append(" DR WHERE ");
            for (int index=0; index < keyColumns.Count();index++)
            {
                string key = keyColumns.Get(index);
                if (index > 0)
                {
                    builder.Append(" AND ");
                }
                builder.Append(tableName).Append(".").Append(key).Append(" = DR.").Append(key);
            }
            builder.Append(") SET ").Append(flagColumn).Append(" = 1");
            return builder.ToString();
        }
        
        public override SqlTable CreateTempTableWithIndex(SqlTable table, string selectSql, ItemList2<string> keyColumns)
        {
            // The temp name is derived from the source table's identifier, so repeated calls for
            // the same table reuse one name. That is why it is dropped first.
            string tempName = "t_temp_delete_" + (base.GetTableIdentifier(table.GetCatalog(), table.GetSchema(), table.GetName()));
            SqlTable tempTable = SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), tempName).Build();
            DropTempTable(tempTable, true);
            CreateTable(tempTable, selectSql, null, true);
            // The unique index is always named temp_index. Key names are appended unquoted and
            // separated by commas.
            SqlStringBuilder builder = new SqlStringBuilder("CREATE UNIQUE INDEX temp_index ON ").Append(BuildTableName(tempTable)).Append("(");
            for (int index=0; index < keyColumns.Count();index++)
            {
                string key = keyColumns.Get(index);
                if (index > 0)
                {
                    builder.Append(",");
                }
                builder.Append(key);
            }
            builder.Append(")");
            ExecuteNonQuery(new SQLQuery(new SqlParser(builder.ToString(), null, StatementType.UNKNOWN), 1), null, 0);
            return tempTable;
        }
        
        public override void RunPostWrite(SqlTable table, CacheOptions options)
        {
            // Compares the truncated name, since that is the form in which temp tables were
            // recorded.
            SqlTable target = ChangeCaptureAccess.TruncateTableName(table, maxIdentifierLength);
            // Writes into a temp table created here skip re-enabling, mirroring the matching skip
            // in RunPreWrite, so nothing recorded for other tables is touched.
            if ((tempTableNames != null) && (tempTableNames.Contains(target.GetName())) && tempTableCreated)
            {
                LogFormat(ChangeCaptureAccess.VerboseLevel, "Ignore PostWrite when the \'{0}\' table is the temp table. ", new object[] {target.GetName()});
                return;
            }
            try
            {
                // Iterates backwards so that RemoveAt does not shift entries still to be visited.
                // Plain indexes (type not "P") are rebuilt in this first pass; primary-key
                // constraints are re-enabled in the second pass.
                for (int index = disabledIndexes.Count() - 1; index >= 0; index--)
                {
                    ConnectionSettings3 entry = disabledIndexes.Get(index);
                    if (StringUtil.EqualsIgnoreCase(entry.ServerName, target.GetName()) && (!StringUtil.EqualsIgnoreCase("P", entry.DatabaseName)))
                    {
                        LogFormat(ChangeCaptureAccess.VerboseLevel, "Enable the \'{0}\' index.", new object[] {entry.UserName});
                        ExecuteNonQuery(new SQLQuery(new SqlParser(("ALTER INDEX " + entry.UserName) + " REBUILD", null, StatementType.UNKNOWN), 1), null, 0);
                        disabledIndexes.RemoveAt(index);
                    }
                }
                for (int index = disabledIndexes.Count() - 1; index >= 0; index--)
                {
                    ConnectionSettings3 entry = disabledIndexes.Get(index);
                    // Entries of type "P" re-enable their constraint by name from the Password
                    // field; the first pass skipped them.
                    if (StringUtil.EqualsIgnoreCase(entry.ServerName, target.GetName()) && StringUtil.EqualsIgnoreCase("P", entry.DatabaseName))
                    {
                        LogFormat(ChangeCaptureAccess.VerboseLevel, "Enable the \'{0}\' primary key. ", new object[] {entry.Password});
                        ExecuteNonQuery(new SQLQuery(new SqlParser((("ALTER TABLE " + (BuildTableName(target) + " ENABLE CONSTRAINT ")) + entry.Password), null, StatementType.UNKNOWN), 1), null, 0);
                        disabledIndexes.RemoveAt(index);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failed statement ends both passes. The entries not yet processed stay in
                // disabledIndexes, and the error is logged rather than thrown, so the merge caller
                // still completes.
                LogFormat(ChangeCaptureAccess.ErrorLevel, "Invoking postWrite is failed, ERROR: {0}", new object[] {StringUtil.GetErrorMessage(ex)});
            }
        }
        
        public override void RunPreWrite(SqlTable table, CacheOptions options)
        {
            // Uses the same truncated name as RunPostWrite, so both hooks select the same entries
            // from disabledIndexes.
            SqlTable target = ChangeCaptureAccess.TruncateTableName(table, maxIdentifierLength);
            if ((tempTableNames != null) && (tempTableNames.Contains(target.GetName())) && tempTableCreated)
            {
                LogFormat(ChangeCaptureAccess.VerboseLevel, "Ignore PreWrite when the \'{0}\' table is the temp table. ", new object[] {target.GetName()});
                return;
            }
            // Indexes are disabled only when option 1 is set. Without it this method does nothing
            // and RunPostWrite finds nothing to restore.
            if (options.HasOption(1))
            {
                SqlStringBuilder query = new SqlStringBuilder();
                QueryParameterCollection queryParameters = new QueryParameterCollection();
                // Builds the WHERE clause from whichever of schema and table name are present.
                // Schema HR and table T give " i.TABLE_OWNER=:TABLE_OWNER AND
                // i.TABLE_NAME=:TABLE_NAME"; a table name alone gives only the TABLE_NAME test.
                if (!StringUtil.IsNullOrEmpty(target.GetSchema()))
                {
                    query.Append(" i.TABLE_OWNER=:TABLE_OWNER");
                    queryParameters.Add(new QueryParameter("TABLE_OWNER", target.GetSchema()));
                }
                if ((!StringUtil.IsNullOrEmpty(target.GetName())) && (query.Length() > 0))
                {
                    query.Append(" AND ");
                    query.Append(" i.TABLE_NAME=:TABLE_NAME");
                    queryParameters.Add(new QueryParameter("TABLE_NAME", target.GetName()));
                }
                else if ((!StringUtil.IsNullOrEmpty(target.GetName())) && (query.Length() == 0))
                {
                    query.Append(" i.TABLE_NAME=:TABLE_NAME");
                    queryParameters.Add(new QueryParameter("TABLE_NAME", target.GetName()));
                }
                // The LEFT JOIN keeps indexes with no constraint; their CONSTRAINT_TYPE and
                // CONSTRAINT_NAME come back empty through GetStringOrDefault. Only constraints in
                // USER_CONSTRAINTS, the current user's own, are joined.
                query.Insert(0, "SELECT i.INDEX_NAME, c.CONSTRAINT_TYPE, c.CONSTRAINT_NAME FROM ALL_INDEXES i LEFT JOIN USER_CONSTRAINTS c ON i.INDEX_NAME=c.INDEX_NAME AND i.TABLE_OWNER=c.OWNER WHERE ");
                RowReader reader = null;
                try
                {
                    try
                    {
                        // Every row is recorded before anything is disabled. The reader is closed
                        // in the inner finally before any ALTER runs.
                        reader = ExecuteMetadataQuery(query.ToString(), queryParameters);
                        while (reader.Read())
                        {
                            ConnectionSettings3 entry = new ConnectionSettings3();
                            entry.ServerName = target.GetName();
                            entry.UserName = reader.GetStringOrDefault("INDEX_NAME", "");
                            entry.Password = reader.GetStringOrDefault("CONSTRAINT_NAME", "");
                            entry.DatabaseName = reader.GetStringOrDefault("CONSTRAINT_TYPE", "");
                            disabledIndexes.Add(entry);
                        }
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Close();
                        }
                    }
                    // Walks every entry recorded for this table, including any left from an
                    // earlier call that RunPostWrite did not clear.
                    for (int index = 0; index < disabledIndexes.Count(); index++)
                    {
                        ConnectionSettings3 entry = disabledIndexes.Get(index);
                        if (StringUtil.EqualsIgnoreCase(entry.ServerName, target.GetName()))
                        {
                            // A primary key is disabled through its constraint. Any other index is
                            // marked UNUSABLE, and RunPostWrite later rebuilds it.
                            if (StringUtil.EqualsIgnoreCase("P", entry.DatabaseName))
                            {
                                LogFormat(ChangeCaptureAccess.VerboseLevel, "Disable the \'{0}\' primary key. ", new object[] {entry.Password});
                                ExecuteNonQuery(new SQLQuery(new SqlParser((("ALTER TABLE " + (BuildTableName(target) + " DISABLE CONSTRAINT ")) + entry.Password), null, StatementType.UNKNOWN), 1), null, 0);
                            }
                            else
                            {
                                LogFormat(ChangeCaptureAccess.VerboseLevel, "Disable the \'{0}\' index.", new object[] {entry.UserName});
                                ExecuteNonQuery(new SQLQuery(new SqlParser(("ALTER INDEX " + entry.UserName) + " UNUSABLE", null, StatementType.UNKNOWN), 1), null, 0);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Failures are logged and swallowed. Entries recorded before the failure stay
                    // in disabledIndexes, so RunPostWrite still attempts to restore them.
                    LogFormat(ChangeCaptureAccess.ErrorLevel, "Invoking preWrite is failed. ERROR: {0}", new object[] {StringUtil.GetErrorMessage(ex)});
                }
            }
        }
        
        public override SqlTable CreateTempTable(SqlTable source, SqlTable temp, bool dropExisting, CacheOptions options)
        {
            // Each part is unescaped, truncated and uppercased in the same order the metadata
            // lookups use, so the temp table is later found under the name recorded here.
            string sourceName = BracketEscaper.Unescape(source.GetName(), rebuildOptions);
            sourceName = ChangeCaptureAccess.TruncateIdentifier(sourceName, maxIdentifierLength);
            sourceName = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(sourceName) : sourceName;
            string schemaName = BracketEscaper.Unescape(source.GetSchema(), rebuildOptions);
            schemaName = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(schemaName) : schemaName;
            string tempName = BracketEscaper.Unescape(temp.GetName(), rebuildOptions);
            tempName = ChangeCaptureAccess.TruncateIdentifier(tempName, maxIdentifierLength);
            tempName = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(tempName) : tempName;
            // The catalog is left null, so BuildTableName qualifies the temp table by schema and
            // name only.
            SqlTable tempTable = SqlTable.CreateBuilder(null, schemaName, tempName).Build();
            if (dropExisting)
            {
                // With dropExisting false, an existing table of the same name makes the CREATE
                // fail, and that failure is reported through the catch below.
                DropTableIfExists(tempTable);
            }
            try
            {
                ColumnInfo[] columns = GetColumns(source.GetCatalog(), source.GetSchema(), sourceName, null);
                if ((columns == null) || (columns.Length < 1))
                {
                    throw new System.Exception("Lack of the column information.");
                }
                // The table is created as GLOBAL TEMPORARY with PRESERVE, so rows stay until the
                // session ends or the table is truncated. Truncation is what lets
                // DropTableIfExists remove it while the session still holds rows.
                SqlTableHelper2.CreateTableFromColumns(this, tempTable, columns, "GLOBAL TEMPORARY", "PRESERVE", options);
                tempTableCreated = true;
            }
            catch (System.Exception ex)
            {
                // Any failure, including the missing-columns case above, is rethrown as a dialect
                // error naming the temp table. In that case the name is not added to
                // tempTableNames.
                throw ErrorMessages2.CreateError(GetDialectName(), "Failed to create the temp table \'{0}\'. Error message: [{1}].", new object[] {(tempTable == null) ? "" : tempTable.GetFullName(), StringUtil.GetErrorMessage(ex)});
            }
            if (tempTableNames == null)
            {
                tempTableNames = new ItemList2<string>();
            }
            // The name is added even if already present, since the list is never checked for
            // duplicates.
            tempTableNames.Add(tempTable.GetName());
            return tempTable;
        }
        
        /// <summary>
        /// Parses the statement, lets InstrFunctionRewriter rewrite the parsed tree, and then
        /// renders it with OracleDialect, wrapping it in ROWNUM paging when the select has a limit
        /// or offset.
        /// </summary>
        public override string BuildSqlText(SqlStatement statement)
        {
            SqlParser parser = new SqlParser(statement);
            SqlNameNormalizer rewriter = CreateQueryRewriter();
            if (rewriter != null)
            {
                rewriter.Modify(parser);
            }
            OracleDialect dialect = new OracleDialect();
            dialect.SetRebuildOptions(rebuildOptions);
            return BuildPagedQuery(parser, rebuildOptions, dialect);
        }
        
        protected internal override TableInfo[] GetTablesInternal(string catalog, string schema, bool includeTables)
        {
            catalog = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(catalog) : catalog;
            schema = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(schema) : schema;
            TableInfo[] tables = null;
            EnsureOpen();
            Log(StringUtil.Format("Invoking getTables({0}, {1})", new string[] {catalog, schema}), ChangeCaptureAccess.VerboseLevel);
            // The same reader path serves tables and views. CreateTableInfo chooses the name
            // column from includeTables.
            System.Data.DataTable schemaTable = SchemaProvider.GetSchema(includeTables ? "Tables" : "Views", new string[] {schema});
            RowReader reader = new RowReader(schemaTable);
            tables = ReadTables(reader, catalog, schema, includeTables);
            // Synonyms are fetched and appended for views as well as tables. When the Tables or
            // Views collection is empty, the synonyms alone are returned, which may be an empty
            // array.
            TableInfo[] synonyms = GetSynonyms(catalog, schema, null);
            if ((tables != null) && (tables.Length != 0))
            {
                if ((synonyms != null) && (synonyms.Length != 0))
                {
                    ItemList2<TableInfo> combined = new ItemList2<TableInfo>();
                    foreach (TableInfo table in tables)
                    {
                        combined.Add(table);
                    }
                    foreach (TableInfo synonym in synonyms)
                    {
                        combined.Add(synonym);
                    }
                    return combined.ToArray(typeof(TableInfo));
                }
                else
                {
                    return tables;
                }
            }
            else
            {
                return synonyms;
            }
        }
        
        protected internal override void InitializeSession(bool connected)
        {
            base.InitializeSession(connected);
            if (connected)
            {
                // Major version 12 or later allows 128-character identifiers, older servers 30.
                // The tablenamemaxsize property can only lower this. For example, on version 19
                // the value "200" becomes 128, "20" stays 20, and "-1" or a missing value becomes
                // 128.
                int limit = GetServerVersion().Major >= 12 ? 128 : 30;
                maxIdentifierLength = StringUtil.ToInt(GetConnectionProperty("tablenamemaxsize"), limit);
                if (maxIdentifierLength > limit || maxIdentifierLength == -1)
                    maxIdentifierLength = limit;

                // Makes VARCHAR2(n) and CHAR(n) columns created in this session count n in
                // characters rather than bytes, which matches the LENGTHINCHARS lengths
                // CreateColumnInfo reads back.
                ExecuteNonQuery(new SQLQuery(new SqlParser("ALTER SESSION SET NLS_LENGTH_SEMANTICS = \'CHAR\'", null, StatementType.ALTERTABLE), 1), new QueryParameterCollection(), 0);
            }
        }
        
        public override string GetDialectName()
        {
            return "Oracle";
        }
        
        protected internal override ProviderResult GetConnectionInfo(string catalog, string schema, KeyValueMap<string, string> settings)
        {
            return ProviderResult.FromProvider(providerName);
        }
        
        protected internal override SqlNameNormalizer CreateQueryRewriter()
        {
            // Every query built through BuildSqlText passes through this rewriter, which receives
            // the same identifier limit used for truncation here.
            return new InstrFunctionRewriter(this, maxIdentifierLength, false, true);
        }
        
        protected internal override string GetDefaultCatalog(RowReader reader)
        {
            return "EvdeFen";
        }
        
        protected internal override string GetSchemaFromRow(RowReader reader)
        {
            // Schema is read from the OWNER column, which the Oracle dictionary and schema
            // collections use for it.
            return reader.GetString("OWNER");
        }
        
        protected internal override string BuildConnectionString(KeyValueMap<string, string> settings)
        {
            SqlStringBuilder builder = new SqlStringBuilder();
            // "userid" is tried only when "user" is missing or empty. Without either key, no User
            // Id part is written.
            string user = settings.Get("user");
            if ((user == null) || (user.Length <= 0))
            {
                user = settings.Get("userid");
            }
            if ((user != null) && (user.Length > 0))
            {
                builder.Append("User Id=").Append(user).Append(";");
            }
            string password = settings.Get("password");
            if ((password != null) && (password.Length > 0))
            {
                builder.Append("Password=").Append(password).Append(";");
            }
            string dataSource = settings.Get("datasource");
            string integratedSecurity;
            // An explicit datasource wins. Only without it are server, protocol and port required,
            // and each one missing throws ConnectorException before anything is built.
            if ((dataSource != null) && (dataSource.Length > 0))
            {
                builder.Append("Data Source=").Append(dataSource).Append(";");
            }
            else
            {
                string server = settings.Get("server");
                if ((server == null) || (server.Length <= 0))
                {
                    throw new ConnectorException("Oracle", "To connect please provide a value for host.");
                }
                string protocol = settings.Get("protocol");
                if ((protocol == null) || (protocol.Length <= 0))
                {
                    throw new ConnectorException("Oracle", "To connect please provide a value for protocol.");
                }
                string port = settings.Get("port");
                if ((port == null) || (port.Length <= 0))
                {
                    throw new ConnectorException("Oracle", "To connect please provide a value for port.");
                }
                string serviceName = settings.Get("servicename");
                string sid = settings.Get("sid");
                // At least one of servicename and sid must be given. When both are present, the
                // service name is used and the SID is ignored.
                if ((serviceName == null) || (serviceName.Length <= 0))
                {
                    if ((sid == null) || (sid.Length <= 0))
                    {
                        throw new ConnectorException("Oracle", "To connect please provide a value for ServiceName or SID.");
                    }
                }
                // Builds an inline connect descriptor. For example, protocol TCP, server h, port p
                // and service name S give "Data
                // Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=h)(PORT=p))(CONNECT_DATA=(SERVICE_NAME=S)))".
                // No semicolon follows it, which is why the integrated-security part starts with
                // one.
                string descriptorFormat = "(DESCRIPTION=(ADDRESS=(PROTOCOL={0})(HOST={1})(PORT={2}))(CONNECT_DATA=({3})))";
                string connectData = "";
                if ((serviceName != null) && (serviceName.Length > 0))
                {
                    connectData = "SERVICE_NAME=" + serviceName;
                }
                else
                {
                    connectData = "SID=" + sid;
                }
                builder.Append("Data Source=");
                builder.Append(StringUtil.Format(descriptorFormat, new string[] {protocol, server, port, connectData}));
            }
            integratedSecurity = settings.Get("integratedsecurity");
            // Integrated security is added only when the value parses as true. Any other text, or
            // a missing key, leaves it out.
            if ((integratedSecurity != null) && (integratedSecurity.Length >= 0) && (StringUtil.ToBool(integratedSecurity, false)))
            {
                builder.Append(";Integrated Security=yes;");
            }
            return builder.ToString();
        }
        
        protected internal override ColumnInfo CreateColumnInfo(RowReader reader, ItemList2<string> keyColumns, string catalog, string schema, string table)
        {
            string catalogName = catalog;
            // OWNER and TABLE_NAME fall back to the requested schema and table when the row lacks
            // them. CATALOG is always the caller's value.
            string owner = reader.GetStringOrDefault("OWNER", schema);
            string tableName = reader.GetStringOrDefault("TABLE_NAME", table);
            string columnName = reader.GetString("COLUMN_NAME");
            string typeName = reader.GetString("DATATYPE");
            int dataType = MapDataType(typeName);
            int length;
            // For character types, the length comes from LENGTHINCHARS, so it counts characters.
            // Other types use LENGTH. Either one defaults to 2000 when missing.
            if ((StringUtil.EqualsIgnoreCase("CHAR", typeName)) || (StringUtil.EqualsIgnoreCase("VARCHAR2", typeName)) || (StringUtil.EqualsIgnoreCase("NCHAR", typeName)) || (StringUtil.EqualsIgnoreCase("NVARCHAR", typeName)))
            {
                length = reader.GetIntOrDefault("LENGTHINCHARS", 2000);
            }
            else
            {
                length = reader.GetIntOrDefault("LENGTH", 2000);
            }
            // CLOB gets int.MaxValue as its length, the same maximum its type mapping declares,
            // whatever the schema row reports.
            if (StringUtil.EqualsIgnoreCase("CLOB", typeName))
            {
                length = int.MaxValue;
            }
            // The extra info is a flat list of name and value pairs: the system type name for the
            // mapped type code, then the searchability text.
            string searchable = GetSearchability(-99, typeName);
            bool isIdentity = StringUtil.EqualsIgnoreCase(columnName, identityColumnName);
            ItemList2<string> extraInfo = new ItemList2<string>();
            extraInfo.Add("SystemDataType");
            extraInfo.Add(ChangeCaptureAccess.GetSystemTypeName(dataType));
            extraInfo.Add("isSearchable");
            extraInfo.Add(searchable);
            // Precision is derived from the row's PRECISION and the length just worked out.
            // Nullability parses the NULLABLE text as a boolean, defaulting to false. The key flag
            // comes from membership in the list GetColumns built.
            return new ColumnInfo(reader.GetInt("ID"), catalogName, owner, tableName, columnName, dataType, 0, length, TypeNameResolver.GetPrecision(reader.GetInt("PRECISION"), length), reader.GetInt("SCALE"), false, true, false, StringUtil.ToBool(reader.GetString("NULLABLE"), false), false, keyColumns.Contains(columnName), isIdentity, null, null, (System.Collections.Generic.IList<string>)extraInfo);
        }
        
        private string GetIdentityColumn(string tableName)
        {
            // Returns the lowest-position column of a primary-key constraint on a table of this
            // name. The query filters by table name only, not by owner, and an empty result yields
            // null.
            string query = "SELECT cols.column_name, cols.position\nFROM all_constraints cons, all_cons_columns cols\nWHERE cols.table_name = :TABLE_NAME\nAND cons.constraint_type = \'P\'\nAND cons.constraint_name = cols.constraint_name\nAND cons.owner = cols.owner\nORDER BY cols.table_name, cols.position";
            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add(new QueryParameter("TABLE_NAME", tableName));
            RowReader reader = null;
            try
            {
                reader = ExecuteMetadataQuery(query, parameters);
                if (reader.Read())
                {
                    return reader.GetString("column_name");
                }
            }
            catch (System.Exception ex)
            {
                // Errors are rethrown as ConnectorException with the formatted original as message
                // and inner exception. The finally block still closes the reader.
                throw new ConnectorException("GetIdentityColumn", ExceptionFormatter.Format(ex), ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return null;
        }
        
        protected internal override int MapDataType(string typeName)
        {
            // TIMESTAMP with a digit precision, such as "TIMESTAMP(6)", and DATE both map to type
            // 6. Plain "TIMESTAMP" without parentheses does not match the pattern and falls to the
            // base mapping. typeName must be non-null, since ToUpper runs on it.
            if ((Regex.IsMatch(typeName.ToUpper(), "TIMESTAMP\\([0-9]+\\)")) || (StringUtil.EqualsIgnoreCase("DATE", typeName)))
            {
                return 6;
            }
            if (StringUtil.EqualsIgnoreCase("BLOB", typeName))
            {
                return 1;
            }
            return base.MapDataType(typeName);
        }
        
        protected internal override DbType MapDbType(DbType type)
        {
            // Booleans are bound as Int32, consistent with ConvertValue turning bool into 1 or 0
            // and with type 3 being stored as NUMBER in the type mappings.
            if (type == System.Data.DbType.Boolean)
            {
                return System.Data.DbType.Int32;
            }
            return type;
        }
        
        public override object ConvertValue(object value, int dataType, int size)
        {
            if (dataType == 6)
            {
                // A string for type 6 is parsed through DateTimeParts. Values that are already
                // dates go to the base conversion.
                if (value is string)
                {
                    return DateTimeParts.Parse((string)value).ToDateTime();
                }
            }
            else if (dataType == 3)
            {
                if (value is bool)
                {
                    return (bool)value ? (1) : (0);
                }
            }
            else if (dataType == 9)
            {
                // Type 9 (declared as VARCHAR2(36) in the type mappings) is always sent as its
                // string form. A null value stays null.
                return value == null ? null : value.ToString();
            }
            else if (dataType == 17)
            {
                // Type 17 is stored as a TIMESTAMP (see the mappings) by counting forward from
                // UnixEpoch. An IntervalValue's total is divided by 1000 before being added as
                // ticks, and a TimeSpan's ticks are added as they are. ReadValue reverses this by
                // subtracting UnixEpoch.
                if (value is IntervalValue)
                {
                    return new System.DateTime((((IntervalValue)value).GetTotal() / 1000) + UnixEpoch.Ticks);
                }
                else if (value is DateTimeParts)
                {
                    return ((DateTimeParts)value).ToDateTime();
                }
                else if (value is System.TimeSpan)
                {
                    return new System.DateTime(((System.TimeSpan)value).Ticks + UnixEpoch.Ticks);
                }
            }
            return base.ConvertValue(value, dataType, size);
        }
        
        protected internal override object ReadValue(System.Data.IDataReader reader, int ordinal, int dataType)
        {
            if (dataType == 6)
            {
                // Type 6 values go through ReadDateTime with the inherited dateTimeSetting. Type
                // 1002 always reads the raw Oracle decimal rather than the provider's decimal.
                return ReadDateTime(reader, ordinal, dateTimeSetting);
            }
            if (dataType == 1002)
            {
                return ReadOracleDecimal(reader, ordinal);
            }
            
            if (dataType == 17)
            {
                return IntervalValue.FromTimeSpan(new System.TimeSpan(reader.GetDateTime(ordinal).Ticks - UnixEpoch.Ticks));
            }
            // The base reader may throw when a NUMBER value does not fit System.Decimal. Only
            // then, and only for a decimal column with precision of at least 38, is the value read
            // again as an Oracle decimal. Every other failure is rethrown unchanged.
            try
            {
                return base.ReadValue(reader, ordinal, dataType);
            }
            catch (System.Exception)
            {
                if (this.IsLargeDecimal(reader, ordinal))
                {
                    ScaledNumber number = ReadOracleDecimal(reader, ordinal);
                    if (number == null)
                    {
                        return null;
                    }
                    // Converts to decimal with ToDecimal(27) and logs the original next to the
                    // result at debug level, when a logger is present.
                    System.Decimal rounded = number.ToDecimal(27);
                    if ((this.dataConnection != null) && (this.dataConnection.GetLogger() != null))
                    {
                        this.LogFormat(ChangeCaptureAccess.DebugLevel, (ILogModule)LogModules.Conversion, "The big decimal [{0}] is rounded down as decimal [{1}].", new object[] {number.ToString(), rounded.ToString()});
                    }
                    return rounded;
                }
                else
                {
                    throw;
                }
            }
        }
        
        public override EvdeFen.Sql.RebuildOptions GetRebuildOptions()
        {
            EvdeFen.Sql.RebuildOptions options = base.GetRebuildOptions();
            // Lowercase storage defaults to false and uppercase to true. This is what makes the
            // uppercase branches throughout this class active unless the connection turns them
            // off.
            options.SetStoresLowercaseIdentifiers(StringUtil.ToBool(GetConnectionProperty("storeslowercaseidentifiers"), false));
            options.SetStoresUpperCaseIdentifiers(StringUtil.ToBool(GetConnectionProperty("storesuppercaseidentifiers"), true));
            return options;
        }
        
        protected internal override IResultMapper CreateMergeStrategy()
        {
            OracleDatabaseMetadata.OracleMergeStrategy strategy = new OracleDatabaseMetadata.OracleMergeStrategy(this, dataConnection.GetLogger());
            // Batch mode is turned off for Oracle merges. The per-column merge mode comes from
            // OracleMergeStrategy.
            strategy.SetBatchMode(false);
            return strategy;
        }
        
        protected internal override string BuildMaxQuery(string column, string catalog, string schema, string table)
        {
            // The whole built table name is uppercased, quoting included, when uppercase storage
            // is on. For example, column id gives SELECT MAX("ID") AS "ID" from the uppercased
            // table.
            string tableName = BuildTableName(SqlTable.CreateBuilder(catalog, schema, table).Build());
            tableName = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(tableName) : tableName;
            column = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(column) : column;
            return StringUtil.Format("SELECT MAX(\"{0}\") AS \"{1}\" FROM {2}", new string[] {column, column, tableName});
        }
        
        /// <summary>
        /// Several types share a native name. Type 16 has VARCHAR2 up to 4000 and CLOB beyond that,
        /// and type 23 has CHAR up to 255 and VARCHAR2 up to int.MaxValue. Many numeric codes all
        /// map to plain NUMBER, and both binary SQL names map to BLOB.
        /// </summary>
        protected internal override ObjectList GetTypeMappings()
        {
            ObjectList mappings = new ObjectList();
            TypeMapping varcharMapping = new TypeMapping();
            varcharMapping.NativeName = "VARCHAR2";
            varcharMapping.DataType = 16;
            varcharMapping.MaxLength = 4000;
            varcharMapping.Definition = "VARCHAR2({0})";
            varcharMapping.LengthParameter = "length";
            varcharMapping.SqlTypeName = "VARCHAR";
            varcharMapping.IgnoreLength = false;
            varcharMapping.IsNative = true;
            varcharMapping.LiteralPrefix = null;
            varcharMapping.LiteralSuffix = null;
            mappings.Add(varcharMapping);
            TypeMapping clobMapping = new TypeMapping();
            clobMapping.NativeName = "CLOB";
            clobMapping.DataType = 16;
            clobMapping.MaxLength = int.MaxValue;
            clobMapping.Definition = "CLOB";
            clobMapping.LengthParameter = null;
            clobMapping.SqlTypeName = "VARCHAR";
            clobMapping.IgnoreLength = true;
            clobMapping.IsNative = true;
            clobMapping.LiteralPrefix = null;
            clobMapping.LiteralSuffix = null;
            mappings.Add(clobMapping);
            TypeMapping charMapping = new TypeMapping();
            charMapping.NativeName = "CHAR";
            charMapping.DataType = 23;
            charMapping.MaxLength = 255;
            charMapping.Definition = "CHAR({0})";
            charMapping.LengthParameter = "length";
            charMapping.SqlTypeName = "CHAR";
            charMapping.IgnoreLength = false;
            charMapping.IsNative = true;
            charMapping.LiteralPrefix = null;
            charMapping.LiteralSuffix = null;
            mappings.Add(charMapping);
            TypeMapping longCharMapping = new TypeMapping();
            longCharMapping.NativeName = "VARCHAR2";
            longCharMapping.AlternateType = 16;
            longCharMapping.DataType = 23;
            longCharMapping.MaxLength = int.MaxValue;
            longCharMapping.Definition = "VARCHAR2({0})";
            longCharMapping.LengthParameter = "length";
            longCharMapping.SqlTypeName = "CHAR";
            longCharMapping.IgnoreLength = false;
            longCharMapping.IsNative = true;
            longCharMapping.LiteralPrefix = null;
            longCharMapping.LiteralSuffix = null;
            mappings.Add(longCharMapping);
            // BIT is stored as NUMBER, which is why ConvertValue writes booleans as 1 or 0 and
            // MapDbType binds them as Int32.
            TypeMapping bitMapping = new TypeMapping();
            bitMapping.NativeName = "NUMBER";
            bitMapping.AlternateType = 7;
            bitMapping.DataType = 3;
            bitMapping.MaxLength = 38;
            bitMapping.Definition = "NUMBER";
            bitMapping.LengthParameter = null;
            bitMapping.SqlTypeName = "BIT";
            bitMapping.IgnoreLength = true;
            bitMapping.IsNative = true;
            bitMapping.LiteralPrefix = null;
            bitMapping.LiteralSuffix = null;
            mappings.Add(bitMapping);
            TypeMapping binaryMapping = new TypeMapping();
            binaryMapping.NativeName = "BLOB";
            binaryMapping.DataType = 1;
            binaryMapping.MaxLength = int.MaxValue;
            binaryMapping.Definition = "BLOB";
            binaryMapping.LengthParameter = null;
            binaryMapping.SqlTypeName = "BINARY";
            binaryMapping.IgnoreLength = true;
            binaryMapping.IsNative = true;
            binaryMapping.LiteralPrefix = null;
            binaryMapping.LiteralSuffix = null;
            mappings.Add(binaryMapping);
            TypeMapping varbinaryMapping = new TypeMapping();
            varbinaryMapping.NativeName = "BLOB";
            varbinaryMapping.DataType = 1;
            varbinaryMapping.MaxLength = int.MaxValue;
            varbinaryMapping.Definition = "BLOB";
            varbinaryMapping.LengthParameter = null;
            varbinaryMapping.SqlTypeName = "VARBINARY";
            varbinaryMapping.IgnoreLength = true;
            varbinaryMapping.IsNative = true;
            varbinaryMapping.LiteralPrefix = null;
            varbinaryMapping.LiteralSuffix = null;
            mappings.Add(varbinaryMapping);
            TypeMapping bigintMapping = new TypeMapping();
            bigintMapping.NativeName = "NUMBER";
            bigintMapping.DataType = 12;
            bigintMapping.MaxLength = 38;
            bigintMapping.Definition = "NUMBER";
            bigintMapping.LengthParameter = null;
            bigintMapping.SqlTypeName = "BIGINT";
            bigintMapping.IgnoreLength = true;
            bigintMapping.IsNative = true;
            bigintMapping.LiteralPrefix = null;
            bigintMapping.LiteralSuffix = null;
            mappings.Add(bigintMapping);
            TypeMapping integerMapping = new TypeMapping();
            integerMapping.NativeName = "NUMBER";
            integerMapping.DataType = 11;
            integerMapping.MaxLength = 38;
            integerMapping.Definition = "NUMBER";
            integerMapping.LengthParameter = null;
            integerMapping.SqlTypeName = "INTEGER";
            integerMapping.IgnoreLength = true;
            integerMapping.IsNative = true;
            integerMapping.LiteralPrefix = null;
            integerMapping.LiteralSuffix = null;
            mappings.Add(integerMapping);
            TypeMapping smallintMapping = new TypeMapping();
            smallintMapping.NativeName = "NUMBER";
            smallintMapping.DataType = 10;
            smallintMapping.MaxLength = 38;
            smallintMapping.Definition = "NUMBER";
            smallintMapping.LengthParameter = null;
            smallintMapping.SqlTypeName = "SMALLINT";
            smallintMapping.IgnoreLength = true;
            smallintMapping.IsNative = true;
            smallintMapping.LiteralPrefix = null;
            smallintMapping.LiteralSuffix = null;
            mappings.Add(smallintMapping);
            TypeMapping floatMapping = new TypeMapping();
            floatMapping.NativeName = "NUMBER";
            floatMapping.DataType = 15;
            floatMapping.MaxLength = 38;
            floatMapping.Definition = "NUMBER";
            floatMapping.LengthParameter = null;
            floatMapping.SqlTypeName = "FLOAT";
            floatMapping.IgnoreLength = true;
            floatMapping.IsNative = true;
            floatMapping.LiteralPrefix = null;
            floatMapping.LiteralSuffix = null;
            mappings.Add(floatMapping);
            TypeMapping doubleMapping = new TypeMapping();
            doubleMapping.NativeName = "NUMBER";
            doubleMapping.DataType = 8;
            doubleMapping.MaxLength = 38;
            doubleMapping.Definition = "NUMBER";
            doubleMapping.LengthParameter = null;
            doubleMapping.SqlTypeName = "DOUBLE";
            doubleMapping.IgnoreLength = true;
            doubleMapping.IsNative = true;
            doubleMapping.LiteralPrefix = null;
            doubleMapping.LiteralSuffix = null;
            mappings.Add(doubleMapping);
            TypeMapping decimalMapping = new TypeMapping();
            decimalMapping.NativeName = "NUMBER";
            decimalMapping.DataType = 7;
            decimalMapping.MaxLength = 38;
            decimalMapping.Definition = "NUMBER";
            decimalMapping.LengthParameter = null;
            decimalMapping.SqlTypeName = "DECIMAL";
            decimalMapping.IgnoreLength = true;
            decimalMapping.IsNative = true;
            decimalMapping.LiteralPrefix = null;
            decimalMapping.LiteralSuffix = null;
            mappings.Add(decimalMapping);
            TypeMapping dateMapping = new TypeMapping();
            dateMapping.NativeName = "DATE";
            dateMapping.DataType = 5;
            dateMapping.MaxLength = 7;
            dateMapping.Definition = "DATE";
            dateMapping.LengthParameter = null;
            dateMapping.SqlTypeName = "DATE";
            dateMapping.IgnoreLength = true;
            dateMapping.IsNative = true;
            dateMapping.LiteralPrefix = null;
            dateMapping.LiteralSuffix = null;
            mappings.Add(dateMapping);
            // TIME (type 17) is stored as a TIMESTAMP, using the UnixEpoch offset scheme in
            // ConvertValue and ReadValue.
            TypeMapping timeMapping = new TypeMapping();
            timeMapping.NativeName = "TIMESTAMP";
            timeMapping.DataType = 17;
            timeMapping.MaxLength = 11;
            timeMapping.Definition = "TIMESTAMP";
            timeMapping.LengthParameter = null;
            timeMapping.SqlTypeName = "TIME";
            timeMapping.IgnoreLength = true;
            timeMapping.IsNative = true;
            timeMapping.LiteralPrefix = null;
            timeMapping.LiteralSuffix = null;
            mappings.Add(timeMapping);
            TypeMapping timestampMapping = new TypeMapping();
            timestampMapping.NativeName = "TIMESTAMP";
            timestampMapping.DataType = 6;
            timestampMapping.MaxLength = 11;
            timestampMapping.Definition = "TIMESTAMP";
            timestampMapping.LengthParameter = null;
            timestampMapping.SqlTypeName = "TIMESTAMP";
            timestampMapping.IgnoreLength = true;
            timestampMapping.IsNative = true;
            timestampMapping.LiteralPrefix = null;
            timestampMapping.LiteralSuffix = null;
            mappings.Add(timestampMapping);
            // UUID is the one mapping marked non-native. Its values reach the database as strings
            // through the type 9 branch of ConvertValue.
            TypeMapping uuidMapping = new TypeMapping();
            uuidMapping.NativeName = "VARCHAR2(36)";
            uuidMapping.DataType = 9;
            uuidMapping.MaxLength = 36;
            uuidMapping.Definition = "VARCHAR2(36)";
            uuidMapping.LengthParameter = null;
            uuidMapping.SqlTypeName = "UUID";
            uuidMapping.IgnoreLength = false;
            uuidMapping.IsNative = false;
            uuidMapping.LiteralPrefix = null;
            uuidMapping.LiteralSuffix = null;
            mappings.Add(uuidMapping);
            return mappings;
        }
        
        public override int[] GetMergeColumnOrder(ColumnInfo[] sourceColumns, ColumnInfo[] targetColumns, CacheOptions options)
        {
            // Servers of major version 12 and later use the base ordering. Older ones get the
            // reordering below.
            if (GetServerVersion().Major > 11)
            {
                return base.GetMergeColumnOrder(sourceColumns, targetColumns, options);
            }
            // The result has one slot per target column and holds target indexes in write order,
            // with -1 padding the unused slots at the end.
            int[] order = new int[targetColumns.Length];
            ItemList<int> largeColumns = new ItemList<int>();
            ItemList<int> regularColumns = new ItemList<int>();
            bool skipExcluded = options.HasFlag(4);
            for (int index = 0; index < targetColumns.Length; index++)
            {
                ColumnInfo targetColumn = targetColumns[index];
                int sourceIndex = SqlTableHelper2.FindColumnIndex(sourceColumns, targetColumn.GetColumnName(), options.IgnoreCase);
                if (sourceIndex != -1)
                {
                    ColumnInfo sourceColumn = sourceColumns[sourceIndex];
                    bool include = true;
                    // With flag 4 set, the column named by ExcludedColumn goes into neither list,
                    // so it only shows up as -1 padding.
                    if (skipExcluded && (options.ExcludedColumn != null) && StringUtil.EqualsIgnoreCase(options.ExcludedColumn, targetColumn.GetColumnName()))
                    {
                        include = false;
                    }
                    if (include)
                    {
                        // A source column counts as large when it is binary (type 1), or a type 16
                        // or 23 string longer than 4000. Large columns are moved after all regular
                        // ones.
                        if ((((sourceColumn.GetDataType() == 16) || (sourceColumn.GetDataType() == 23)) && (sourceColumn.GetColumnSize() > 4000)) || (sourceColumn.GetDataType() == 1))
                        {
                            largeColumns.Add(index);
                        }
                        else
                        {
                            regularColumns.Add(index);
                        }
                    }
                }
            }
            // For example, target columns ID (number), NOTES (source string of 8000) and NAME
            // (string of 50), all found in the source, give [0, 2, 1]. With flag 4 the large
            // columns are dropped, giving [0, 2, -1]. Target columns missing from the source are
            // also left out.
            int position = 0;
            for (int index = 0; index < regularColumns.Count(); index++)
            {
                order[position] = regularColumns.Get(index);
                position++;
            }
            if (!options.HasFlag(4))
            {
                for (int index = 0; index < largeColumns.Count(); index++)
                {
                    order[position] = largeColumns.Get(index);
                    position++;
                }
            }
            while (position < order.Length)
            {
                order[position] = -1;
                position++;
            }
            return order;
        }
        
        protected internal override ArgumentList ParseConnectionSettings(string connectionString)
        {
            ArgumentList settings = HashUtil.ParseConnectionString(connectionString);
            // Only a "data source" value is parsed further. Its descriptor values are added next
            // to the keys already present.
            if (settings.ContainsKey("data source"))
            {
                OracleParametersParser parser = new OracleParametersParser();
                string dataSource = (string)settings.Get("data source");
                // One outer pair of parentheses is removed, so "(DESCRIPTION=...)" reaches the
                // parser as "DESCRIPTION=...".
                if (dataSource.StartsWith("(") && dataSource.EndsWith(")"))
                {
                    dataSource = dataSource.Substring(1, dataSource.Length - 2);
                }
                try
                {
                    parser.Parse(dataSource);
                    AddDescriptorValues(settings, parser.Get("DESCRIPTION"));
                }
                catch (System.Exception )
                {
                }
            }
            return settings;
        }
        
        protected internal override PrimaryKeyInfo CreatePrimaryKeyInfo(RowReader reader, string catalog, string schema)
        {
            // The upper-case column names match the unquoted aliases in the GetPrimaryKeys query,
            // which Oracle returns in upper case. The catalog is always the fixed default, not the
            // caller's.
            return new PrimaryKeyInfo(reader.GetShort("KEY_SEQ"), reader.GetString("PK_NAME"), GetDefaultCatalog(reader), reader.GetString("TABLE_SCHEM"), reader.GetString("TABLE_NAME"), reader.GetString("COLUMN_NAME"), null);
        }
        
        protected internal override ForeignKeyInfo CreateForeignKeyInfo(RowReader reader, string catalog, string schema)
        {
            // Reads the aliases of the GetForeignKeys query. DEFERRABILITY holds the code produced
            // by that query's decode. UPDATE_RULE and DELETE_RULE are not read.
            return new ForeignKeyInfo(reader.GetShort("KEY_SEQ"), GetDefaultCatalog(reader), reader.GetString("PKTABLE_SCHEM"), reader.GetString("PKTABLE_NAME"), reader.GetString("PKCOLUMN_NAME"), GetDefaultCatalog(reader), reader.GetString("FKTABLE_SCHEM"), reader.GetString("FKTABLE_NAME"), reader.GetString("FKCOLUMN_NAME"), reader.GetString("PK_NAME"), reader.GetString("FK_NAME"), reader.GetInt("DEFERRABILITY"), null);
        }
        
        protected internal override void ConfigureParameter(DbCommand command, int index, string name, int dataType, object value, int direction)
        {
            // Relies on the base call having just appended the parameter, since the last entry of
            // the collection is taken as that parameter.
            base.ConfigureParameter(command, index, name, dataType, value, direction);
            if ((direction == 1) || (direction == 2))
            {
                System.Data.Common.DbParameter parameter = command.Parameters[command.Parameters.Count - 1];
                // Direction 1 also has its value reset to DBNull. Both directions get a fixed size
                // of 8000.
                if (direction == 1)
                {
                    parameter.Value = System.DBNull.Value;
                }
                parameter.Size = 8000;
            }
        }
        
        protected internal override TableInfo CreateTableInfo(RowReader reader, string catalog, string schema, bool isTable)
        {
            string tableName = null;
            string tableType = null;
            // Tables and views come from different collections with different name columns. The
            // OWNER column wins over the requested schema unless it is empty.
            if (isTable)
            {
                tableName = reader.GetString("table_name");
                tableType = "TABLE";
            }
            else
            {
                tableName = reader.GetString("view_name");
                tableType = "VIEW";
            }
            return new TableInfo(catalog, StringUtil.IfEmpty(reader.GetString("OWNER"), schema), tableName, tableType, null, null, false, null);
        }
        
        protected internal override string GetColumnNameFromRow(RowReader reader, string catalog, string schema, string table)
        {
            return reader.GetString("COLUMN_NAME");
        }
        
        /// <summary>
        /// Walks the parsed descriptor tree depth first and adds each leaf under its lowercased
        /// name. For example, a HOST=h leaf inside ADDRESS adds the key "host" with the value h.
        /// </summary>
        private void AddDescriptorValues(Hashtable settings, Parameter3 node)
        {
            if (node == null)
            {
                return;
            }
            if (node.IsText())
            {
                settings.Add(StringUtil.ToLower(node.GetName()), node.GetText());
                return;
            }
            for (int count = node.Count(), index = 0; index < count; ++index)
            {
                AddDescriptorValues(settings, node.GetChild(index));
            }
        }
        
        private void DropTableIfExists(SqlTable table)
        {
            // Runs as one PL/SQL block. The table is truncated, then dropped. Only SQLCODE -942,
            // Oracle's "table or view does not exist", is ignored; any other error is re-raised.
            // Truncating first lets a PRESERVE-rows temporary table be dropped while this session
            // still holds rows in it.
            SQLQuery query = new SQLQuery(new SqlParser(StringUtil.Format("BEGIN\n  EXECUTE IMMEDIATE \'TRUNCATE TABLE {0}\';  EXECUTE IMMEDIATE \'DROP TABLE {0}\';\n  EXCEPTION\n  WHEN OTHERS THEN\n  IF SQLCODE != -942 THEN\n    RAISE;\n  END IF;\nEND;", new string[] {BuildTableName(table)}), null, StatementType.UNKNOWN), 1);
            ExecuteNonQuery(query, new QueryParameterCollection(), 0);
        }
        
        private void TruncateTempTable(SqlTable table)
        {
            string tableName = BuildTableName(ChangeCaptureAccess.TruncateTableName(table, maxIdentifierLength));
            // Membership is checked with the name exactly as passed, while the TRUNCATE uses the
            // truncated full name. A truncation failure is logged and never thrown.
            if ((tempTableNames != null) && (tempTableNames.Contains(table.GetName())))
            {
                try
                {
                    ExecuteNonQuery(new SQLQuery(new SqlParser("TRUNCATE TABLE " + tableName, null, StatementType.UNKNOWN), 1), null, 0);
                }
                catch (System.Exception ex)
                {
                    LogFormat(ChangeCaptureAccess.ErrorLevel, "Truncating table is failed, ERROR: {0}", new object[] {StringUtil.GetErrorMessage(ex)});
                }
            }
        }
        
        private string BuildMergeStatement(string target, string source, ItemList2<string> columnNames, int[] keyIndexes)
        {
            SqlStringBuilder joinCondition = new SqlStringBuilder();
            SqlStringBuilder updateSet = new SqlStringBuilder();
            SqlStringBuilder insertColumns = new SqlStringBuilder();
            SqlStringBuilder insertValues = new SqlStringBuilder();
            for (int index = 0; index < columnNames.Count(); index++)
            {
                string name = columnNames.Get(index);
                if (insertColumns.Length() > 0)
                {
                    insertColumns.Append(",");
                }
                insertColumns.Append(QuoteIdentifier(name));
                bool isKey = false;
                // A column is a key when its position appears in keyIndexes. The inner loop stops
                // at the first match, so a position listed twice adds its join term only once.
                for (int keyIndex = 0; keyIndex < keyIndexes.Length; keyIndex++)
                {
                    if (keyIndexes[keyIndex] == index)
                    {
                        isKey = true;
                        if (joinCondition.Length() > 0)
                        {
                            joinCondition.Append(" AND ");
                        }
                        joinCondition.Append("A.").Append(QuoteIdentifier(name)).Append("=B.").Append(QuoteIdentifier(name));
                        break;
                    }
                }
                if (!isKey)
                {
                    if (updateSet.Length() > 0)
                    {
                        updateSet.Append(",");
                    }
                    updateSet.Append("A.").Append(QuoteIdentifier(name)).Append("=B.").Append(QuoteIdentifier(name));
                }
                if (insertValues.Length() > 0)
                {
                    insertValues.Append(",");
                }
                insertValues.Append("B.").Append(QuoteIdentifier(name));
            }
            return "MERGE /*+ APPEND */ INTO " + target + " A USING " + source + " B ON (" + joinCondition.ToString() + ")" + ((updateSet.Length() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + updateSet.ToString()) : ("")) + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
        }

        private string BuildPagedQuery(SqlParser parser, EvdeFen.Sql.RebuildOptions options, EvdeFen.Sql.Dialect dialect)
        {
            EvdeFen.Sql.SqlQueryStatement select = parser.GetSelect();
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(dialect);
            builder.SetBuildOptions(options);
            if (select != null)
            {
                // ROWNUM is assigned in the middle query, after the inner query has produced its
                // rows in its own order. Filtering on the alias in the outer query is needed
                // because a ROWNUM > n test at the same level never matches.
                string pagedQuery = "SELECT * FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" FROM ({0}) \"SQL\" ) WHERE \"ROW_NUMBER\" {1}";
                if ((select.GetLimit() > 0) && (select.GetOffset() > 0))
                {
                    // When both are set, the range is "> offset and <= offset + limit". For
                    // example, limit 10 and offset 20 keep rows 21 to 30.
                    string range = "> " + select.GetOffset() + " and \"ROW_NUMBER\" <= " + (select.GetLimit() + select.GetOffset());
                    pagedQuery = StringUtil.Format(pagedQuery, new string[] {builder.Build(parser.GetStatement()), range});
                    return pagedQuery;
                }
                else if ((select.GetLimit() > 0) || (select.GetOffset() > 0))
                {
                    if (select.GetOffset() > 0)
                    {
                        // Offset alone keeps rows after the offset. Limit alone, say 10, uses "<=
                        // 10". Both return the filled template.
                        string range = "> " + select.GetOffset();
                        pagedQuery = StringUtil.Format(pagedQuery, new string[] {builder.Build(parser.GetStatement()), range});
                        return pagedQuery;
                    }
                    else if (select.GetLimit() > 0)
                    {
                        string range = "<= " + select.GetLimit();
                        pagedQuery = StringUtil.Format(pagedQuery, new string[] {builder.Build(parser.GetStatement()), range});
                    }
                    return pagedQuery;
                }
            }
            // Without a select, or with neither a limit nor an offset, the statement is built
            // unchanged.
            return builder.Build(parser.GetStatement());
        }

        private TableInfo[] GetSynonyms(string catalog, string schema, string synonymName)
        {
            EnsureOpen();
            schema = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(schema) : schema;
            // Only a non-empty synonym name is truncated and uppercased. The catalog is logged but
            // never used to filter.
            if (!StringUtil.IsNullOrEmpty(synonymName))
            {
                synonymName = ChangeCaptureAccess.TruncateIdentifier(synonymName, maxIdentifierLength);
                synonymName = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(synonymName) : synonymName;
            }
            Log(StringUtil.Format("Invoking getSynonyms({0}, {1})", new string[] {catalog, schema}), ChangeCaptureAccess.VerboseLevel);
            QueryParameterCollection parameters = new QueryParameterCollection();
            SqlStringBuilder query = new SqlStringBuilder();
            query.Append("SELECT * FROM ALL_SYNONYMS");
            // With both owner and name given, both filter; otherwise whichever is given filters
            // alone. With neither, every row of ALL_SYNONYMS is read.
            if ((!StringUtil.IsNullOrEmpty(synonymName)) && (!StringUtil.IsNullOrEmpty(schema)))
            {
                query.Append(" WHERE OWNER = :OWNER AND SYNONYM_NAME = :SYNONYM_NAME");
                parameters.Add(new QueryParameter("OWNER", schema));
                parameters.Add(new QueryParameter("SYNONYM_NAME", synonymName));
            }
            else if (!StringUtil.IsNullOrEmpty(schema))
            {
                query.Append(" WHERE OWNER = :OWNER");
                parameters.Add(new QueryParameter("OWNER", schema));
            }
            else if (!StringUtil.IsNullOrEmpty(synonymName))
            {
                query.Append(" WHERE SYNONYM_NAME = :SYNONYM_NAME");
                parameters.Add(new QueryParameter("SYNONYM_NAME", synonymName));
            }
            RowReader reader = ExecuteMetadataQuery(query.ToString(), parameters);
            ItemList2<TableInfo> synonyms = new ItemList2<TableInfo>();
            while (reader.Read())
            {
                string name = reader.GetString("SYNONYM_NAME");
                string owner = reader.GetString("OWNER");
                string tableName = reader.GetString("TABLE_NAME");
                string tableOwner = reader.GetString("TABLE_OWNER");
                // Rows without TABLE_OWNER are skipped. The target table and schema are kept as
                // extra info pairs, which GetSynonymColumns reads back by these keys.
                if (tableOwner != null)
                {
                    ItemList2<string> extraInfo = new ItemList2<string>(4);
                    extraInfo.Add("SynonymTableName");
                    extraInfo.Add(tableName);
                    extraInfo.Add("SynonymTableSchema");
                    extraInfo.Add(tableOwner);
                    TableInfo synonym = new TableInfo(GetDefaultCatalog(reader), owner, name, "TABLE", null, null, false, extraInfo);
                    synonyms.Add(synonym);
                }
            }
            return synonyms.ToArray(typeof(TableInfo));
        }
        
        private ColumnInfo[] GetSynonymColumns(string catalog, string schema, string table)
        {
            EnsureOpen();
            catalog = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(catalog) : catalog;
            schema = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(schema) : schema;
            table = ChangeCaptureAccess.TruncateIdentifier(table, maxIdentifierLength);
            table = (rebuildOptions.GetStoresUpperCaseIdentifiers() == true) ? StringUtil.ToUpper(table) : table;
            ColumnInfo[] targetColumns = null;
            TableInfo synonym = null;
            ItemList2<ColumnInfo> result;
            // An empty table name skips the lookup and yields an empty array. When several
            // synonyms match, only the first is used.
            if (StringUtil.IsNullOrEmpty(table) == false)
            {
                TableInfo[] synonyms = GetSynonyms(catalog, schema, table);
                if ((synonyms != null) && (synonyms.Length != 0))
                {
                    synonym = synonyms[0];
                }
            }
            if (synonym != null)
            {
                string targetTable = synonym.GetExtraInfo("SynonymTableName");
                string targetSchema = synonym.GetExtraInfo("SynonymTableSchema");
                // Calls GetColumns on the target, which falls back here again when the target is
                // itself a synonym. The catalog is passed as null.
                targetColumns = GetColumns(null, targetSchema, targetTable, null);
            }
            result = new ItemList2<ColumnInfo>();
            if ((targetColumns != null) && (targetColumns.Length != 0))
            {
                for (int index = 0; index < targetColumns.Length; index++)
                {
                    ColumnInfo column = targetColumns[index];
                    // Each column is copied with everything unchanged except schema and table,
                    // which become the synonym's own, so callers see the columns under the name
                    // they asked for.
                    ColumnInfo copy = ColumnInfo.CreateFrom(column, column.GetOrdinal(), column.GetCatalogName(), schema, table, column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), 0, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference());
                    result.Add(copy);
                }
            }
            return result.ToArray(typeof(ColumnInfo));
        }
        
        /// <summary>
        /// Reference point for the type 17 conversions in ConvertValue and ReadValue. Declared with
        /// DateTimeKind.Utc.
        /// </summary>
        private static System.DateTime UnixEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        
        public static bool IsOracleProvider(string name)
        {
            // Matches provider names by substring, ignoring case, except the managed client name,
            // which must match in full.
            return (!StringUtil.IsNullOrEmpty(name)) && ((StringUtil.ContainsIgnoreCase(name, "oracle database")) || (StringUtil.ContainsIgnoreCase(name, "Oracle.DataAccess.Client")) || (StringUtil.ContainsIgnoreCase(name, "System.Data.OracleClient")) || (StringUtil.ContainsIgnoreCase(name, "Oracle.DataAccess.Client")) || (StringUtil.EqualsIgnoreCase(name, "Oracle.ManagedDataAccess.Client")));
        }
        
        /// <summary>
        /// Turns the bytes of one decimal into a three-element array: a sign flag, a scale, and a
        /// digit string. ReadOracleDecimal turns that array into a ScaledNumber. The three special
        /// patterns below return early with scale 0.
        /// </summary>
        public static object[] DecodeOracleDecimal(byte[] data, int offset, int length)
        {
            int[] infinityBytes = new int[] {255, 101};
            int negativeInfinityByte = 0;
            int zeroByte = 128;
            int signMask = 128;
            int negativeTerminator = 102;
            int positiveExponentBase = 193;
            int negativeExponentBase = 62;
            int positiveDigitOffset = 1;
            int negativeDigitOffset = 101;
            string infinityDigits = "99999999999999999999999999999999999999";
            int signIndex = 0;
            int scaleIndex = 1;
            int digitsIndex = 2;
            object[] result = new object[3];
            // Throws for null data, data shorter than length, or a length outside 1 to 21.
            if ((data == null) || (data.Length < length) || ((0 >= length) || (length >= 22)))
            {
                throw new System.Exception("Invalid Oracle Decimal internal format was found.");
            }
            // The high bit of the first byte decides the sign. For example, 194 has it set, so the
            // value is positive; 62 does not, so it is negative.
            bool isPositive = ((data[offset] & 255) & signMask) > 0;
            if ((length == 1) && ((data[offset] & 255) == zeroByte))
            {
                result[signIndex] = isPositive;
                result[scaleIndex] = 0;
                result[digitsIndex] = "0";
                return result;
            }
            else if ((length == 1) && ((data[offset] & 255) == negativeInfinityByte))
            {
                result[signIndex] = isPositive;
                result[scaleIndex] = 0;
                result[digitsIndex] = infinityDigits;
                return result;
            }
            else if ((length == 2) && ((data[offset] & 255) == infinityBytes[0]) && ((data[offset + 1] & 255) == infinityBytes[1]))
            {
                result[signIndex] = isPositive;
                result[scaleIndex] = 0;
                result[digitsIndex] = infinityDigits;
                return result;
            }
            // A positive value's exponent is the first byte minus 193; a negative value's is 62
            // minus the first byte. For example, 194 gives 1 and 62 gives 0.
            int exponent = isPositive ? ((data[offset] & 255) - positiveExponentBase) : (negativeExponentBase - (data[offset] & 255));
            
            int end = offset + length;
            // For negative values, a final byte of 102 is not a digit and is excluded from the
            // digit loop.
            if ((!isPositive) && (((data[end - 1] & 255) == negativeTerminator)))
            {
                end--;
            }
            SqlStringBuilder digits = new SqlStringBuilder();
            // Each following byte becomes two digits, written with "D2" formatting. Positive bytes
            // give byte - 1 and negative bytes give 101 - byte. For example, the positive bytes 2
            // and 24 give "01" and "23".
            for (int position = offset + 1; position < end; position++)
            {
                int value;
                if (isPositive)
                {
                    value = (data[position] & 255) - positiveDigitOffset;
                }
                else
                {
                    value = negativeDigitOffset - (data[position] & 255);
                }
                string text = value.ToString("D2");
                // Only the first pair loses a leading zero, so "01" followed by "23" becomes
                // "123". Later pairs keep both digits.
                if ((position == (offset + 1)) && (text.IndexOf('0') == 0))
                {
                    text = text.Substring(1);
                }
                digits.Append(text);
            }
            // Compares the number of digit bytes with exponent + 1. Positive bytes [194, 2, 24]
            // give two digits against 2, so scale 0 and "123". [193, 2, 51] gives two against 1,
            // so scale -2 and "150". [192, 51] has exponent -1, so scale -((1 + 0) * 2) = -2 and
            // "50".
            int digitCount = end - offset - 1;
            int scale;
            if (exponent < 0)
            {
                scale = -(((digitCount + -(exponent + 1))) * 2);
            }
            else if ((digitCount - (exponent + 1)) > 0)
            {
                scale = -((digitCount - (exponent + 1))) * 2;
            }
            else if ((digitCount - (exponent + 1)) < 0)
            {
                scale = (-(digitCount - (exponent + 1))) * 2;
            }
            else
            {
                scale = 0;
            }
            result[signIndex] = isPositive;
            result[scaleIndex] = scale;
            result[digitsIndex] = digits.ToString();
            return result;
        }
        
        private static ScaledNumber ReadOracleDecimal(System.Data.IDataReader reader, int ordinal)
        {
            // The Oracle decimal is reached by reflection, so this works with any reader type
            // exposing GetOracleDecimal, IsNull and BinData. A reader without them makes this
            // throw rather than fall back.
            System.Reflection.MethodInfo getter = reader.GetType().GetMethod("GetOracleDecimal");
            if (getter == (System.Reflection.MethodInfo)null)
            {
                throw new System.Exception("Unable to get Oracle Decimal.");
            }
            object oracleDecimal = getter.Invoke(reader, new object[] {ordinal});
            if (oracleDecimal == null)
            {
                return null;
            }
            System.Reflection.PropertyInfo isNullProperty = oracleDecimal.GetType().GetProperty("IsNull");
            if (isNullProperty == (System.Reflection.PropertyInfo)null)
            {
                throw new System.Exception("Unable to get IsNull property from OracleDecimal type.");
            }
            if ((bool)isNullProperty.GetValue(oracleDecimal, null))
            {
                return null;
            }
            System.Reflection.PropertyInfo binDataProperty = oracleDecimal.GetType().GetProperty("BinData");
            if (binDataProperty == (System.Reflection.PropertyInfo)null)
            {
                throw new System.Exception("Unable to get binData property from OracleDecimal type.");
            }
            byte[] data = (byte[])binDataProperty.GetValue(oracleDecimal, null);
            // The first byte of BinData is taken as the number of bytes that follow, and decoding
            // starts at offset 1.
            object[] parts = DecodeOracleDecimal(data, 1, data[0]);
            return new ScaledNumber((string)parts[2], (int)parts[1], (bool)parts[0]);
        }
        
        private bool IsLargeDecimal(System.Data.IDataReader reader, int ordinal)
        {
            if (reader != null)
            {
                System.Data.DataTable schemaTable = reader.GetSchemaTable();
                if ((schemaTable != null) && (ordinal < schemaTable.Rows.Count))
                {
                    // True only for a column whose schema row reports System.Decimal with a
                    // NumericPrecision of at least 38. An ordinal beyond the schema rows gives
                    // false.
                    return ((System.Type)schemaTable.Rows[ordinal]["DataType"] == typeof(decimal)) && (((short)schemaTable.Rows[ordinal]["NumericPrecision"] >= 38));
                }
            }
            return false;
        }
        
        protected internal override bool SupportsNamedParameters(string name)
        {
            // Parameters are bound by position. This is why the dictionary queries above add their
            // values in placeholder order and give repeated placeholders separate entries.
            return false;
        }
        
        /// <summary>
        /// Merge strategy used by CreateMergeStrategy. It changes only the mode chosen for longer
        /// string target columns.
        /// </summary>
        private sealed class OracleMergeStrategy : MergeStrategyBase
        {
            public OracleMergeStrategy(ChangeCaptureAccess access, ILogger logger) : base(access, logger, 1)
            {
            }
            
            protected internal override int GetMergeMode(ColumnInfo source, ColumnInfo target, int index, TypeMapping mapping)
            {
                // Type 16 and 23 targets longer than 255, the largest CHAR in the type mappings,
                // get mode 0. All other columns use the base rule.
                if ((target.GetDataType() == 16) || (target.GetDataType() == 23))
                {
                    if (target.GetColumnSize() > 255)
                    {
                        return 0;
                    }
                }
                return base.GetMergeMode(source, target, index, mapping);
            }
        }
    }
}
