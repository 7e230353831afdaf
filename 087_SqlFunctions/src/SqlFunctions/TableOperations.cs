/*
 * Static helpers build and run table-level SQL through a data access object: create, drop, rename,
 * delete all rows, copy rows and merge. Further helpers look up columns, promote integer type
 * codes and cast values to text. Each SQL helper builds a statement object or text, parses it with
 * SqlParser, wraps it in an SQLQuery and executes it with an empty parameter collection. It closes
 * the result set and statement in a finally block; every helper except RenameTable ignores errors
 * from those closes. ValueCastFactory picks a cast class from the source and target type codes,
 * and each cast turns a non-null value into text using fields of ParseOptions.
 */
using System;
using EvdeFen.Sql;
using static SqlFunctions.StringUtil2;

namespace SqlFunctions
{
    // provide a few utility function
    internal sealed class TableOperations
    {
        public TableOperations() { }

        // compare two names, case sensitive or not.
        public static bool NamesMatch(string first, string second, bool caseSensitive) { if (caseSensitive) { if (first != null) return first.Equals(second); return second == null; } return EqualsIgnoreCase(first, second); }

        /// <summary>
        /// Returns the position of the first column whose alias matches, or whose name matches when
        /// the alias is null, so an aliased column is never found by its name. Returns -1 when
        /// nothing matches, including for an empty array. Example: columns id and name aliased as n
        /// give 1 for "n" and -1 for "name".
        /// </summary>
        public static int FindColumnIndex(ColumnInfo[] columns, string name, bool caseSensitive)
        {
            int index = 0;
            foreach (ColumnInfo column in columns)
            {
                if (column.GetColumnAlias() != null)
                { if (NamesMatch(name, column.GetColumnAlias(), caseSensitive)) { return index; } }
                else
                {
                    if (NamesMatch(name, column.GetColumnName(), caseSensitive)) { return index; }
                }
                index++;
            }
            return -1;
        }

        // create table
        public static void CreateTable(CacheConnection connection, SqlTable table, ColumnInfo[] columns, string tableType, string commitType, ParseOptions options)
        {
            // Every definition is made nullable whatever the source column said; key flags are
            // kept unless options.size is 1, which clears them all.
            SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
            for (int index = 0; index < columns.Length; index++)
            {
                ColumnInfo column = columns[index];
                SqlColumnDefinition definition = TableOperations2.ToColumnDefinition(column);
                definition.IsNullable = true;
                // ConfigureSettings is called once per column. When its UseTransactions flag is
                // set, a column whose extra info "isUnsigned" reads as true gets the UNSIGNED form
                // of its type name; a missing value counts as false.
                if (connection.ConfigureSettings().UseTransactions)
                {
                    if (ToBoolean(column.GetExtraInfo("isUnsigned"), false)) definition.DataType = ToUnsignedTypeName(definition.DataType);
                }
                if (options.size == 1) definition.IsKey = false;
                definitions.Add(definition);
            }
            SqlCreateTableStatement statement = new SqlCreateTableStatement(null);
            statement.SetTable(table);
            statement.SetTableType(tableType);
            statement.SetCommitType(commitType);
            statement.SetColumnDefinition(definitions);
            // The text is always rendered with the builder created for "Sqlite", whatever the
            // connection, and is then parsed back for execution.
            SqlParser parser = SqlParser.Parse(SqlBuilder.CreateBuilder("Sqlite").Build(statement));
            SQLQuery query = new SQLQuery(parser, 1);
            IDataStatement dataStatement = null;
            IResultSet resultSet = null;
            try
            {
                dataStatement = connection.CreateStatement(query);
                // The DDL runs through ExecuteQuery. In the finally block, errors from either
                // close are dropped. In C#, an exception thrown there would replace the one from
                // execution.
                resultSet = connection.ExecuteQuery(dataStatement, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (resultSet != null)
                {
                    try { resultSet.Close(); }
                    catch (Exception) { }
                }
                if (dataStatement != null)
                {
                    try { dataStatement.Close(); }
                    catch (Exception) { }
                }
            }
        }

        // check table exists or not.
        public static bool TableExists(IDataAccess access, SqlTable table)
        {
            // Any exception while reading columns is taken to mean the table does not exist, and
            // so is a null or empty column array.
            ColumnInfo[] columns;
            try
            { columns = access.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName()); }
            catch (Exception) { return false; }
            return columns != null && columns.Length > 0;
        }

        // drop table.
        public static void DropTable(IDataAccess access, SqlTable table)
        {
            // The DROP is rendered by the default builder, unlike CreateTable, which uses the
            // Sqlite builder.
            SqlDropStatement statement = new SqlDropStatement(null);
            statement.SetTable(table);
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            SqlParser parser = SqlParser.Parse(builder.Build());
            SQLQuery query = new SQLQuery(parser, 1);
            IDataStatement dataStatement = null;
            IResultSet resultSet = null;
            try
            {
                dataStatement = access.CreateStatement(query);
                resultSet = access.ExecuteQuery(dataStatement, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (resultSet != null)
                {
                    try { resultSet.Close(); }
                    catch (Exception) { }
                }
                if (dataStatement != null)
                {
                    try { dataStatement.Close(); }
                    catch (Exception) { }
                }
            }
        }

        // alter table.
        public static void RenameTable(RealDbDataAccessBase access, SqlTable table, SqlTable newTable)
        {
            SqlTable renamed = null;
            string defaultSchema = access.GetDefaultSchema();
            // The new name keeps its schema only when the default schema and the new table's
            // schema are both known and differ, ignoring case; otherwise only the bare table name
            // is used. Example: with default "dbo", "dbo.t2" becomes "t2", while "sales.t2" stays
            // "sales.t2".
            if (defaultSchema != null && newTable.GetSchema() != null && !EqualsIgnoreCase(defaultSchema, newTable.GetSchema()))
            { renamed = newTable; }
            else
            { renamed = new SqlTable(newTable.GetName()); }
            SqlAlterTableStatement statement = new SqlAlterTableStatement(null);
            ReNameTableAction action = new ReNameTableAction(renamed);
            statement.SetAlterTableAction(action);
            statement.SetTable(table);
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            SqlParser parser = SqlParser.Parse(builder.Build());
            SQLQuery query = new SQLQuery(parser, 1);
            IDataStatement dataStatement = null;
            IResultSet resultSet = null;
            try
            {
                dataStatement = access.CreateStatement(query);
                resultSet = access.ExecuteQuery(dataStatement, new QueryParameterCollection(), 0);
            }
            finally
            {
                // Here the closes are not wrapped in try/catch, so an error while closing
                // propagates, and an error closing the result set skips the statement close.
                if (resultSet != null) { resultSet.Close(); }
                if (dataStatement != null) { dataStatement.Close(); }
            }
        }

        // delete all rows.
        public static void DeleteAllRows(RealDbDataAccessBase access, SqlTable table)
        {
            // The DELETE statement is given a table and no condition, so every row of the table is
            // removed.
            SqlDeleteStatement statement = new SqlDeleteStatement(null);
            statement.SetTable(table);
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            SqlParser parser = SqlParser.Parse(builder.Build());
            SQLQuery query = new SQLQuery(parser, 1);
            IDataStatement dataStatement = null;
            IResultSet resultSet = null;
            try
            {
                dataStatement = access.CreateStatement(query);
                resultSet = access.ExecuteQuery(dataStatement, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (resultSet != null)
                {
                    try { resultSet.Close(); }
                    catch (Exception) { }
                }
                if (dataStatement != null)
                {
                    try { dataStatement.Close(); }
                    catch (Exception) { }
                }
            }
        }

        // copy tables by select/insert statements.
        public static void CopyTableData(RealDbDataAccessBase access, SqlTable source, SqlTable target)
        {
            // Column names come from the source table and are used in both the SELECT list and the
            // INSERT list. Each must exist in the target too. The copy runs as one INSERT ...
            // SELECT statement.
            ColumnInfo[] columns = access.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
            SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
            for (int index = 0; index < columns.Length; index++)
            {
                SqlGeneralColumn column = new SqlGeneralColumn(columns[index].GetColumnName());
                sqlColumns.Add((SqlColumn)column);
            }
            SqlSelectStatement select = new SqlSelectStatement(null);
            select.SetColumns(sqlColumns);
            select.SetTable(source);
            SqlInsertStatement insert = new SqlInsertStatement(null);
            insert.SetTable(target);
            insert.SetColumns(sqlColumns);
            insert.SetSelect(select);
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(insert);
            SqlParser parser = SqlParser.Parse(builder.Build());
            SQLQuery query = new SQLQuery(parser, 1);
            IDataStatement dataStatement = null;
            IResultSet resultSet = null;
            try
            {
                dataStatement = access.CreateStatement(query);
                resultSet = access.ExecuteQuery(dataStatement, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (resultSet != null)
                {
                    try { resultSet.Close(); }
                    catch (Exception) { }
                }
                if (dataStatement != null)
                {
                    try { dataStatement.Close(); }
                    catch (Exception) { }
                }
            }
        }

        // create merged sql statement.
        public static void MergeTable(RealDbDataAccessBase access, SqlTable source, ColumnInfo[] columns, SqlTable target, ParseOptions options)
        {
            // The MERGE text is assembled by hand, with alias D for the target and S for the
            // source, and then parsed and run like the other helpers.
            string sourceName = access.BuildTableName(source);
            string sourceAlias = "S";
            string targetName = access.BuildTableName(target);
            string targetAlias = "D";
            TextBuilder keyCondition = new TextBuilder();
            TextBuilder nonKeyCondition = new TextBuilder();
            TextBuilder updateSet = new TextBuilder();
            TextBuilder insertColumns = new TextBuilder();
            TextBuilder insertValues = new TextBuilder();
            bool isKey = false;
            for (int index = 0; index < columns.Length; index++)
            {
                ColumnInfo column = columns[index];
                string sourceColumn = access.QuoteIdentifier(column.GetColumnName());
                string targetColumn = sourceColumn;
                isKey = false;
                // Key columns go into the ON condition. Every other column goes both into a
                // fallback condition and into the UPDATE SET list. All columns go into the INSERT
                // column and value lists.
                if (IsKeyColumn(column, options))
                {
                    if (keyCondition.GetLength() > 0) { keyCondition.Append(" AND "); }
                    keyCondition.Append(targetAlias).Append(".").Append(targetColumn);
                    keyCondition.Append("=");
                    keyCondition.Append(sourceAlias).Append(".").Append(sourceColumn);
                    isKey = true;
                }
                else
                {
                    if (nonKeyCondition.GetLength() > 0) { nonKeyCondition.Append(" AND "); }
                    nonKeyCondition.Append(targetAlias).Append(".").Append(targetColumn);
                    nonKeyCondition.Append("=");
                    nonKeyCondition.Append(sourceAlias).Append(".").Append(sourceColumn);
                }
                if (!isKey)
                {
                    if (updateSet.GetLength() > 0) { updateSet.Append(", "); }
                    updateSet.Append(targetAlias).Append(".").Append(targetColumn);
                    updateSet.Append("=");
                    updateSet.Append(sourceAlias).Append(".").Append(sourceColumn);
                }
                if (insertColumns.GetLength() > 0) { insertColumns.Append(", "); }
                insertColumns.Append(targetColumn);
                if (insertValues.GetLength() > 0) { insertValues.Append(", "); }
                insertValues.Append(sourceAlias).Append(".").Append(sourceColumn);
            }
            // When logging is enabled on the access object's Capabilities and dialect settings are
            // given, the key condition is rebuilt from those settings, using only the entries
            // marked as keys. DatabricksDataAccess enables that flag when it opens a connection.
            // The SET and INSERT lists still come from the columns array.
            if (access.Capabilities.EnableLogging && options.dialectSettings != null)
            {
                keyCondition = new TextBuilder();
                ColumnInfoCollection keyColumns = options.dialectSettings;
                for (int count = keyColumns.GetCount(), position = 0; position < count; position++)
                {
                    string sourceColumn = access.QuoteIdentifier(keyColumns.GetColumnName2(position));
                    string targetColumn = sourceColumn;
                    if (keyColumns.IsKeyAt(position))
                    {
                        if (keyCondition.GetLength() > 0) { keyCondition.Append(" AND "); }
                        keyCondition.Append(targetAlias).Append(".").Append(targetColumn);
                        keyCondition.Append("=");
                        keyCondition.Append(sourceAlias).Append(".").Append(sourceColumn);
                    }
                }
            }
            TextBuilder mergeSql = new TextBuilder();
            // The ON clause uses the key condition, or the condition over all non-key columns when
            // no key was found. Example: columns id (key) and v give ON (D.id=S.id) WHEN MATCHED
            // THEN UPDATE SET D.v=S.v WHEN NOT MATCHED THEN INSERT (id, v) VALUES (S.id, S.v);
            mergeSql.Append("MERGE INTO ").Append(targetName).Append(" AS ").Append(targetAlias).Append(" USING ").Append(" ").Append(sourceName).Append(" AS ").Append(sourceAlias).Append(" ON (").Append(keyCondition.GetLength() > 0 ? keyCondition : nonKeyCondition).Append(")");
            // When every column is a key, the SET list is empty and the WHEN MATCHED branch is
            // left out.
            if (updateSet.GetLength() > 0) { mergeSql.Append(" WHEN MATCHED THEN").Append(" UPDATE SET ").Append(updateSet); }
            mergeSql.Append(" WHEN NOT MATCHED THEN").Append(" INSERT (").Append(insertColumns).Append(")").Append(" VALUES (").Append(insertValues).Append(");");
            SqlParser parser = SqlParser.Parse(mergeSql.ToString());
            SQLQuery query = new SQLQuery(parser, 1);
            IDataStatement dataStatement = null;
            IResultSet resultSet = null;
            try
            {
                dataStatement = access.CreateStatement(query);
                resultSet = access.ExecuteQuery(dataStatement, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (resultSet != null)
                {
                    try { resultSet.Close(); }
                    catch (Exception) { }
                }
                if (dataStatement != null)
                {
                    try { dataStatement.Close(); }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Keeps the columns at the given positions, in the order of indexes, skipping -1 entries
        /// such as FindColumnIndex returns for a name it cannot find. Example: indexes [2, -1, 0]
        /// give columns[2], then columns[0].
        /// </summary>
        public static ColumnInfo[] FilterColumns(ColumnInfo[] columns, int[] indexes)
        {
            ItemList<ColumnInfo> result = new ItemList<ColumnInfo>();
            for (int index = 0; index < indexes.Length; index++) { if (indexes[index] != -1) { result.Add(columns[indexes[index]]); } }
            return result.ToArray();
        }

        /// <summary>
        /// Maps a code one step wider along 2 → 10 → 11 → 12. These are the four codes
        /// ToUnsignedTypeName labels TINYINT, SMALLINT, INTEGER and BIGINT. Any other code, and 12
        /// itself, is returned unchanged.
        /// </summary>
        public static int PromoteUnsignedType(int dataType)
        {
            switch (dataType)
            {
                case 2: return 10;
                case 10: return 11;
                case 11: return 12;
                default: return dataType;
            }
        }

        /// <summary>
        /// The name is reduced to a type code, and the result is a fixed spelling for the four
        /// integer codes, not the caller's spelling. Any name whose code is not one of them is
        /// returned exactly as given.
        /// </summary>
        public static string ToUnsignedTypeName(string typeName)
        {
            switch (SqlUtilities.GetTypeCode(typeName))
            {
                case 2: return "UNSIGNED TINYINT";
                case 10: return "UNSIGNED SMALLINT";
                case 11: return "UNSIGNED INTEGER";
                case 12: return "UNSIGNED BIGINT";
                default: return typeName;
            }
        }

        // check key column or not.
        public static bool IsKeyColumn(ColumnInfo column, ParseOptions options)
        {
            // When options.offset is 1, a column is a key only if its name appears in
            // options.columnNames, ignoring case; its own key flag is ignored, and a null list
            // makes no column a key. Otherwise the column's own flag decides.
            if (options.offset == 1)
            {
                string name = column.GetColumnName();
                if (options.columnNames != null)
                {
                    foreach (string keyName in options.columnNames)
                    {
                        if (EqualsIgnoreCase(name, keyName)) { return true; }
                    }
                }
                return false;
            }
            return column.GetIsKey();
        }
    }

    internal sealed class ValueCastFactory
    {
        /// <summary>
        /// A cast is returned only when the target code is 16. Any other target, or a source code
        /// not listed, gives null. Source codes are grouped into timestamp, time, date, number and
        /// uuid casts.
        /// </summary>
        public static ValueConverter2 SelectValueCast(ColumnInfo source, ColumnInfo target)
        {
            int sourceType = source.GetDataType(); int targetType = target.GetDataType();
            switch (sourceType)
            {
                case 6: if (targetType == 16) { return new TimeStampValueCast(); }
                    return null;
                case 17: if (targetType == 16) { return new TimeValueCast(); }
                    return null;
                case 5: if (targetType == 16) { return new DateValueCast(); }
                    return null;
                case 2: case 7: case 8: case 10: case 11: case 12: case 15: case 21:
                    if (targetType == 16) { return new NumberValueCast(); }
                    return null;
                case 9: if (targetType == 16) { return new UuidToVarcharCast(); }
                    return null;
            }
            return null;
        }
    }

    // timestamp
    internal sealed class TimeStampValueCast : ValueCast
    {
        public override object ConvertValue(object value, ParseOptions options)
        {
            // A null value becomes DBNull.Value rather than text. A non-empty options.path
            // replaces the default format with milliseconds and offset, and options.recursive is
            // passed through to FormatInvariant unchanged.
            if (value == null) { return DBNull.Value; }
            string format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
            if (!(IsNullOrEmpty(options.path))) { format = options.path; }
            // A System.DateTime is rebuilt as a DateValue from its ticks. Any type other than
            // DateTime or DateValue throws a ProviderException naming the runtime type.
            if (value is System.DateTime)
            {
                DateValue date = new DateValue(((System.DateTime)value).Ticks);
                return date.FormatInvariant(format, options.recursive);
            }
            else if (value is DateValue)
            { return ((DateValue)value).FormatInvariant(format, options.recursive); }
            throw new ProviderException("TimeStampValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
        }
    }

    // time
    internal sealed class TimeValueCast : ValueCast
    {
        public override object ConvertValue(object value, ParseOptions options)
        {
            // Null becomes DBNull.Value. A TimeSpan's ticks build a DateValue that is formatted
            // with HH:mm:ss.fff or options.path. A TimeBase value is returned through ToString and
            // ignores both the format and options.recursive.
            if (value == null) { return DBNull.Value; }
            string format = "HH:mm:ss.fff";
            if (!(IsNullOrEmpty(options.path))) { format = options.path; }
            if (value is System.TimeSpan)
            {
                DateValue date = new DateValue(((TimeSpan)value).Ticks);
                return date.FormatInvariant(format, options.recursive);
            }
            else if (value is DateValue)
            { return ((DateValue)value).FormatInvariant(format, options.recursive); }
            else if (value is TimeBase)
            { return value.ToString(); }
            throw new ProviderException("TimeValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
        }
    }

    // date
    internal sealed class DateValueCast : ValueCast
    {
        public override object ConvertValue(object value, ParseOptions options)
        {
            // Same pattern as the timestamp cast, with yyyy-MM-dd as the default. Unless
            // options.path asks for it, the time part of a DateTime is not written.
            if (value == null) { return DBNull.Value; }
            string format = "yyyy-MM-dd";
            if (!(IsNullOrEmpty(options.path))) { format = options.path; }
            if (value is System.DateTime)
            {
                DateValue date = new DateValue(((System.DateTime)value).Ticks);
                return date.FormatInvariant(format, options.recursive);
            }
            else if (value is DateValue)
            { return ((DateValue)value).FormatInvariant(format, options.recursive); }
            throw new ProviderException("DateValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
        }
    }

    // number
    internal sealed class NumberValueCast : ValueCast
    {
        public override object ConvertValue(object value, ParseOptions options)
        {
            // Null becomes DBNull.Value; any other value from the number type codes the factory
            // lists is formatted by the shared converter.
            if (value == null) { return DBNull.Value; }
            try
            {
                // options.root is used as a culture name, and an unknown name throws here. The
                // exception is re-raised as a ProviderException carrying only its message. The
                // culture is set on the shared default converter, so it stays in effect for later
                // callers; the lock keeps another cast from changing it before this value is
                // formatted.
                lock (ConnectionTypeConverter.Default)
                {
                    ConnectionTypeConverter.Default.SetCulture(new System.Globalization.CultureInfo(options.root));
                    return ConnectionTypeConverter.Default.FormatObject(value);
                }
            }
            catch (Exception ex)
            { throw new ProviderException("NumberValueCast", ex.Message); }
        }
    }

    // uuid to varchar
    internal sealed class UuidToVarcharCast : ValueCast
    {
        public override object ConvertValue(object value, ParseOptions options)
        {
            // Null becomes DBNull.Value. Culture and locking work as in NumberValueCast, and the
            // formatted text is upper-cased, so hex letters come out as capitals. Failures are
            // re-raised under the name UUID2VarcharCast.
            if (value == null) { return DBNull.Value; }
            try
            {
                lock (ConnectionTypeConverter.Default)
                {
                    ConnectionTypeConverter.Default.SetCulture(new System.Globalization.CultureInfo(options.root));
                    return ConnectionTypeConverter.Default.FormatObject(value).ToUpper();
                }
            }
            catch (Exception ex)
            { throw new ProviderException("UUID2VarcharCast", ex.Message); }
        }
    }
}
