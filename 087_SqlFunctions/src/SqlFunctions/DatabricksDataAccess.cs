/*
 * Adapts the shared replication data access to Databricks: it marks the settings strict, turns
 * logging on when a connection opens, rewrites some CREATE and ALTER TABLE statements before the
 * base rendering, lists the column types, and builds the SQL that syncs changes. ConfigureSettings
 * stores its result in Capabilities, the same object OpenConnection flags for logging.
 * MergeRowsByKey drives syncing: it normalizes both table names, chooses between two SQL builders
 * from the options, and runs a MERGE that closes matching active rows. Unless parse flag 4 is set,
 * an INSERT of the source rows follows.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    // data access for Databricks
    internal class DatabricksDataAccess : ReplicationDataAccess
    {
        public DatabricksDataAccess(IDataConnection connection) : base(connection) { }

        /// <summary>
        /// The base class opens or reopens the connection first; then logging is enabled on
        /// whatever object Capabilities holds at that point. MergeTable in TableOperations reads
        /// this flag to decide whether key columns come from the options' dialect settings.
        /// </summary>
        protected internal override void OpenConnection(bool reconnect)
        {
            base.OpenConnection(reconnect);
            Capabilities.EnableLogging = true;
        }

        public override ProviderOptions ConfigureSettings()
        {
            // Capabilities is replaced by the object the base returns, marked strict, and that
            // same object is returned, so the caller and this class share one settings instance.
            Capabilities = base.ConfigureSettings();
            Capabilities.IsStrict = true;
            return Capabilities;
        }

        public override string BuildStatementText(SqlStatement statement)
        {
            // A table type of TEMP or TEMPORARY, matched in any case, is cleared to an empty
            // string, so the base rendering gets no temporary table type; any other type is left
            // as it is.
            if (statement is SqlCreateTableStatement)
            {
                SqlCreateTableStatement createTable = (SqlCreateTableStatement)statement;
                string tableType = createTable.GetTableType();
                if (StringUtil2.EqualsIgnoreCase(tableType, "TEMP") || StringUtil2.EqualsIgnoreCase(tableType, "TEMPORARY"))
                { createTable.SetTableType(""); }
            }
            else if (statement is SqlAlterTableStatement)
            {
                SqlAlterTableStatement alterTable = (SqlAlterTableStatement)statement;
                // The text is rewritten only for alter option 0; other options, and statements of
                // any other type, fall through to the base rendering unchanged.
                if (((AlterTableAction)alterTable.GetAlterTableAction()).GetAlterOption() == 0)
                {
                    string text = alterTable.ToString();
                    string upperText = text.ToUpper();
                    // The upper-cased copy is used only to find " ADD "; the cut is made in the
                    // original text, so identifiers keep their case. Because the test is > 0, a
                    // match at index 0 is not rewritten. The split falls after the 5 characters of
                    // " ADD ". Example: "ALTER TABLE t ADD c INT" has " ADD " at 13, giving "ALTER
                    // TABLE t ADD " + "COLUMN (" + "c INT" + ")".
                    if (upperText.IndexOf(" ADD ") > 0)
                    {
                        int position = upperText.IndexOf(" ADD ");
                        return StringHelper.Substring(text, 0, position + 5) + "COLUMN (" + StringHelper.Substring(text, position + 5) + ")";
                    }
                }
            }
            return base.BuildStatementText(statement);
        }

        public override SqlTable GetDeletedRowTable(SqlTable table, string query, ItemList<string> keyColumns)
        {
            // The name is a fixed prefix plus a suffix computed from the table's catalog, schema
            // and name, so calls for the same table produce the same name. Any earlier table of
            // that name is therefore dropped before it is recreated from the query. It sits in the
            // source table's catalog and schema.
            string tempName = "t_temp_delete_" + GetHashSuffix(table.GetCatalog(), table.GetSchema(), table.GetName());
            SqlTable tempTable = new SqlTable(table.GetCatalog(), table.GetSchema(), tempName);
            DropTable(tempTable, true);
            CreateTempTableAs(tempTable, query, null, false);
            return tempTable;
        }

        public override string BuildUpdateJoin(SqlTable table, string flagColumn, string sourceName, ItemList<string> keyColumns)
        {
            // A single pass over the key columns builds both the subquery's select list and its
            // join condition, putting a separator before every column but the first. Example: keys
            // a, b give "a, b" and "D.a = S.a AND D.b = S.b".
            TextBuilder columnList = new TextBuilder();
            TextBuilder condition = new TextBuilder();
            for (int index = 0; index < keyColumns.GetCount(); index++)
            {
                string column = keyColumns.GetAt(index);
                if (index > 0)
                {
                    columnList.Append(", "); condition.Append(" AND ");
                }
                columnList.Append(column);
                condition.Append("D.").Append(column).Append(" = S.").Append(column);
            }
            // The result sets the flag column to the provider's rendering of true on every target
            // row (alias D) that has a row with equal key values in sourceName (alias S). The
            // statement is only returned here, not executed.
            return new TextBuilder().Append("UPDATE ").Append(table.GetFullName()).Append(" AS D SET ").Append(flagColumn).Append(" = ").Append(ConvertValue(true, 3, 0)).Append(" WHERE EXISTS (SELECT ").Append(columnList.ToString()).Append(" FROM ").Append(sourceName).Append(" AS S WHERE ").Append(condition).Append(")").ToString();
        }

        public static bool IsDatabricksProvider(string provider)
        {
            // Returns false for a null or empty name. Otherwise, any provider name containing
            // "databricks" in any case matches, such as "Databricks" or "my.DATABRICKS.driver".
            return !StringUtil2.IsNullOrEmpty(provider) && (StringUtil2.ContainsIgnoreCase(provider, "databricks") || StringUtil2.ContainsIgnoreCase(provider, "System.Data.CData.Databricks"));
        }

        // sync changes
        public override void MergeRowsByKey(SqlTable sourceTable, SqlTable targetTable, ParseOptions options)
        {
            // New SqlTable objects hold the normalized catalog, schema and name; this method does
            // not change the caller's tables.
            SqlTable target = new SqlTable(NormalizeIdentifier(targetTable.GetCatalog()), NormalizeIdentifier(targetTable.GetSchema()), NormalizeIdentifier(targetTable.GetName()));
            SqlTable source = new SqlTable(NormalizeIdentifier(sourceTable.GetCatalog()), NormalizeIdentifier(sourceTable.GetSchema()), NormalizeIdentifier(sourceTable.GetName()));
            // The key column name comes from options.alias and is quoted by the SQL builders.
            string keyColumn = options.alias;
            string sql = "";
            // There are three paths. With compact and quoted both set, the column-list builder
            // runs a merge and then an insert. With parse flag 4, only the merge runs. Otherwise a
            // merge is followed by a SELECT * insert. The merge runs first because it ends the
            // active target rows whose key is in the source. Run after the insert, it would also
            // match freshly inserted rows whose active flag is true.
            if (options.compact && options.quoted)
            {
                sql = BuildColumnCopySql(target, source, keyColumn, false);
                // Each statement is parsed with StatementType.UNKNOWN and run as a non-query. If
                // the merge throws, the insert is never built.
                SQLQuery query = new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1);
                ExecuteNonQuery(query, null, 0);
                sql = BuildColumnCopySql(target, source, keyColumn, true);
                query = new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1);
                ExecuteNonQuery(query, null, 0);
            }
            else
            {
                if (options.HasParseFlag(4))
                {
                    sql = BuildMergeSql(target, source, keyColumn, false);
                    SQLQuery query = new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1);
                    ExecuteNonQuery(query, null, 0);
                }
                else
                {
                    sql = BuildMergeSql(target, source, keyColumn, false);
                    SQLQuery query = new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1);
                    ExecuteNonQuery(query, null, 0);
                    sql = BuildMergeSql(target, source, keyColumn, true);
                    query = new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1);
                    ExecuteNonQuery(query, null, 0);
                }
            }
        }

        /// <summary>
        /// A new list is built on each call. Each entry pairs a type name with a provider type
        /// code, a size, a CREATE format and the parameter names the format takes, plus
        /// fixed-length and precision flags.
        /// </summary>
        protected internal override ObjectList CreateTypeMappings()
        {
            ObjectList mappings = new ObjectList();

            // string
            ColumnTypeInfo stringType = new ColumnTypeInfo();
            stringType.TypeName = "VARCHAR";
            stringType.ProviderDbType = 16;
            // 2147483647 is int.MaxValue, the largest size a 32-bit int can hold.
            stringType.ColumnSize = 2147483647;
            // Unlike BINARY, this format has no {0} placeholder, so the length named in
            // CreateParameters has no place in the written type.
            stringType.CreateFormat = "VARCHAR";
            stringType.CreateParameters = "length";
            stringType.DataType = "VARCHAR";
            stringType.IsFixedLength = false;
            stringType.IsFixedPrecisionScale = true;
            stringType.Prefix = null;
            stringType.Suffix = null;
            mappings.Add(stringType);

            // boolean
            ColumnTypeInfo booleanType = new ColumnTypeInfo();
            booleanType.TypeName = "BIT";
            booleanType.ProviderDbType = 3;
            booleanType.ColumnSize = 1;
            booleanType.CreateFormat = "BIT";
            booleanType.CreateParameters = null;
            booleanType.DataType = "BIT";
            booleanType.IsFixedLength = true;
            booleanType.IsFixedPrecisionScale = true;
            booleanType.Prefix = null;
            booleanType.Suffix = null;
            mappings.Add(booleanType);

            // binary
            ColumnTypeInfo binaryType = new ColumnTypeInfo();
            binaryType.TypeName = "BINARY";
            binaryType.ProviderDbType = 1;
            binaryType.ColumnSize = 2147483647;
            // BINARY takes its length as the single format argument {0}.
            binaryType.CreateFormat = "BINARY({0})";
            binaryType.CreateParameters = "length";
            binaryType.DataType = "BINARY";
            binaryType.IsFixedLength = false;
            binaryType.IsFixedPrecisionScale = true;
            binaryType.Prefix = null;
            binaryType.Suffix = null;
            mappings.Add(binaryType);

            // bigint
            ColumnTypeInfo bigintType = new ColumnTypeInfo();
            bigintType.TypeName = "BIGINT";
            bigintType.ProviderDbType = 12;
            bigintType.ColumnSize = 19;
            bigintType.CreateFormat = "BIGINT";
            bigintType.CreateParameters = null;
            bigintType.DataType = "BIGINT";
            bigintType.IsFixedLength = true;
            bigintType.IsFixedPrecisionScale = true;
            bigintType.Prefix = null;
            bigintType.Suffix = null;
            mappings.Add(bigintType);

            // integer
            ColumnTypeInfo integerType = new ColumnTypeInfo();
            integerType.TypeName = "INTEGER";
            integerType.ProviderDbType = 11;
            integerType.ColumnSize = 10;
            integerType.CreateFormat = "INTEGER";
            integerType.CreateParameters = null;
            integerType.DataType = "INTEGER";
            integerType.IsFixedLength = true;
            integerType.IsFixedPrecisionScale = true;
            integerType.Prefix = null;
            integerType.Suffix = null;
            mappings.Add(integerType);

            // smallint
            ColumnTypeInfo smallintType = new ColumnTypeInfo();
            smallintType.TypeName = "SMALLINT";
            smallintType.ProviderDbType = 10;
            smallintType.ColumnSize = 5;
            smallintType.CreateFormat = "SMALLINT";
            smallintType.CreateParameters = null;
            smallintType.DataType = "SMALLINT";
            smallintType.IsFixedLength = true;
            smallintType.IsFixedPrecisionScale = true;
            smallintType.Prefix = null;
            smallintType.Suffix = null;
            mappings.Add(smallintType);

            // float
            ColumnTypeInfo floatType = new ColumnTypeInfo();
            floatType.TypeName = "FLOAT";
            floatType.ProviderDbType = 15;
            floatType.ColumnSize = 24;
            floatType.CreateFormat = "FLOAT";
            floatType.CreateParameters = null;
            floatType.DataType = "FLOAT";
            floatType.IsFixedLength = true;
            floatType.IsFixedPrecisionScale = true;
            floatType.Prefix = null;
            floatType.Suffix = null;
            mappings.Add(floatType);

            // double
            ColumnTypeInfo doubleType = new ColumnTypeInfo();
            doubleType.TypeName = "DOUBLE";
            doubleType.ProviderDbType = 8;
            doubleType.ColumnSize = 53;
            doubleType.CreateFormat = "DOUBLE";
            doubleType.CreateParameters = null;
            doubleType.DataType = "DOUBLE";
            doubleType.IsFixedLength = true;
            doubleType.IsFixedPrecisionScale = true;
            doubleType.Prefix = null;
            doubleType.Suffix = null;
            mappings.Add(doubleType);

            // decimal
            ColumnTypeInfo decimalType = new ColumnTypeInfo();
            decimalType.TypeName = "DECIMAL";
            decimalType.ProviderDbType = 7;
            decimalType.ColumnSize = 38;
            // Precision and scale fill {0} and {1}. This is the only entry whose
            // IsFixedPrecisionScale is false, and the only one with Prefix and Suffix set, to "38"
            // and "0"; every other entry leaves them null.
            decimalType.CreateFormat = "DECIMAL({0},{1})";
            decimalType.CreateParameters = "precision, scale";
            decimalType.DataType = "DECIMAL";
            decimalType.IsFixedLength = true;
            decimalType.IsFixedPrecisionScale = false;
            decimalType.Prefix = "38";
            decimalType.Suffix = "0";
            mappings.Add(decimalType);

            // date
            ColumnTypeInfo dateType = new ColumnTypeInfo();
            dateType.TypeName = "DATE";
            dateType.ProviderDbType = 5;
            dateType.ColumnSize = 3;
            dateType.CreateFormat = "DATE";
            dateType.CreateParameters = null;
            dateType.DataType = "DATE";
            dateType.IsFixedLength = true;
            dateType.IsFixedPrecisionScale = true;
            dateType.Prefix = null;
            dateType.Suffix = null;
            mappings.Add(dateType);

            // time
            ColumnTypeInfo timeType = new ColumnTypeInfo();
            timeType.TypeName = "TIME";
            timeType.ProviderDbType = 17;
            timeType.ColumnSize = 5;
            timeType.CreateFormat = "TIME";
            timeType.CreateParameters = null;
            timeType.DataType = "TIME";
            timeType.IsFixedLength = true;
            timeType.IsFixedPrecisionScale = true;
            timeType.Prefix = null;
            timeType.Suffix = null;
            mappings.Add(timeType);

            // timestamp
            ColumnTypeInfo timestampType = new ColumnTypeInfo();
            timestampType.TypeName = "TIMESTAMP";
            timestampType.ProviderDbType = 6;
            timestampType.ColumnSize = 8;
            timestampType.CreateFormat = "TIMESTAMP";
            timestampType.CreateParameters = null;
            timestampType.DataType = "TIMESTAMP";
            timestampType.IsFixedLength = true;
            timestampType.IsFixedPrecisionScale = true;
            timestampType.Prefix = null;
            timestampType.Suffix = null;
            mappings.Add(timestampType);

            return mappings;
        }

        /// <summary>
        /// The options are cloned, so the caller's flags stay as they were. When parse flag 1 is
        /// set, validation flags 32 and 16 are cleared, each with an info log line. The base method
        /// then runs with data-type and size alteration turned off, matching the log text.
        /// </summary>
        public override ValidationResult ApplyColumnTypeChanges(EvdeFen.Sql.IResultSet resultSet, SqlTable table, ParseOptions options)
        {
            ParseOptions copy = options.Clone();
            if (copy.HasParseFlag(1))
            {
                if (copy.HasValidationFlag(32))
                {
                    // &= ~32 clears only that bit, leaving every other validation flag as it was.
                    copy.validationFlags &= ~32;
                    WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + GetLogId() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
                }
                if (copy.HasValidationFlag(16))
                {
                    copy.validationFlags &= ~16;
                    WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + GetLogId() + "|Q-Id]\t[SQL |Cache ] ", "The column size alteration is disabled.", null);
                }
            }
            return base.ApplyColumnTypeChanges(resultSet, table, copy);
        }

        // to sync
        protected internal string BuildMergeSql(SqlTable target, SqlTable source, string keyColumn, bool insert)
        {
            // Both tables are cut to MaxIdentifierLength by TruncateTable before BuildTableName
            // renders them.
            string targetName = BuildTableName(RealDbDataAccessBase.TruncateTable(target, MaxIdentifierLength));
            string sourceName = BuildTableName(RealDbDataAccessBase.TruncateTable(source, MaxIdentifierLength));
            if (insert)
            {
                // SELECT * copies every source column by position, so the source must have the
                // same number of columns, in the same order, as the target.
                return "INSERT INTO " + targetName + " SELECT * FROM " + sourceName;
            }
            // The merge matches on the key column, and only on target rows whose active flag is
            // true. Each match is marked inactive, and its end column takes the source row's start
            // value. With no WHEN NOT MATCHED clause, new keys arrive only through the later
            // insert. Example: active target key 7 and source key 7 with start S leave the target
            // row inactive with end S.
            return "MERGE INTO " + targetName + " AS A USING " + sourceName + " AS B ON (A." + QuoteIdentifier(keyColumn) + " = B." + QuoteIdentifier(keyColumn) + " AND A." + QuoteIdentifier("_cdatasync_active") + " = true) WHEN MATCHED THEN UPDATE SET A." + QuoteIdentifier("_cdatasync_active") + " = False, A." + QuoteIdentifier("_cdatasync_end") + " = B." + QuoteIdentifier("_cdatasync_start") + ";";
        }

        protected internal string BuildColumnCopySql(SqlTable target, SqlTable source, string keyColumn, bool insert)
        {
            // Column names are read from the target table, so the insert names only target
            // columns; each must also exist in the source.
            ColumnInfo[] columns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName());

            string targetName = BuildTableName(RealDbDataAccessBase.TruncateTable(target, MaxIdentifierLength));
            string sourceName = BuildTableName(RealDbDataAccessBase.TruncateTable(source, MaxIdentifierLength));

            TextBuilder sql = new TextBuilder();
            if (insert)
            {
                sql.Append("INSERT INTO " + targetName + " (");
                // A separator follows every name but the last, and the last closes the list.
                // Example: columns a, b, c give "(a, b, c)".
                for (int index = 0; index < columns.Length; index++)
                {
                    sql.Append(QuoteIdentifier(columns[index].GetColumnName()));
                    if (index != columns.Length - 1)
                    {
                        sql.Append(", ");
                    }
                    else
                    {
                        sql.Append(")");
                    }
                }
                sql.Append(" SELECT ");
                // The select list uses the same names in the same order as the insert list, so
                // values line up by position.
                for (int index = 0; index < columns.Length; index++)
                {
                    sql.Append(QuoteIdentifier(columns[index].GetColumnName()));
                    if (index != columns.Length - 1)
                    {
                        sql.Append(", ");
                    }
                }
                // Only source rows whose active flag is true are copied. The qualifier is the
                // full source name, not an alias.
                sql.Append(" FROM " + sourceName + " WHERE " + sourceName + "." + QuoteIdentifier("_cdatasync_active") + " = true;");
                return sql.ToString();
            }

            // This merge text is the same as the one BuildMergeSql produces; only the insert
            // branch differs between the two builders.
            sql.Append("MERGE INTO " + targetName + " AS A USING " + sourceName + " AS B ON (A." + QuoteIdentifier(keyColumn) + " = B." + QuoteIdentifier(keyColumn) + " AND A." + QuoteIdentifier("_cdatasync_active") + " = true) WHEN MATCHED THEN UPDATE SET A." + QuoteIdentifier("_cdatasync_active") + " = False, A." + QuoteIdentifier("_cdatasync_end") + " = B." + QuoteIdentifier("_cdatasync_start") + ";");
            return sql.ToString();
        }
    }
}
