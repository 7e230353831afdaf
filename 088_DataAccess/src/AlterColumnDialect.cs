/*
 * Two SQL dialects and a cache-consistency checker. AlterColumnDialect renders ALTER COLUMN
 * actions and column definitions, and parses column definitions. SqliteDialect accepts only ADD
 * for table alterations and rejects ALTER and DROP, both when building and when parsing SQL.
 * CacheChecker reads key values, plus an optional timestamp, from a cache table and from its
 * source, and sorts the differences into missing, outdated and deleted records. When the statement
 * asks for repair, it re-caches or deletes those rows one key at a time.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {

    /// <summary>
    /// Dialect that renders ALTER COLUMN as "ALTER COLUMN name SET DATA TYPE type" and handles
    /// NEGATE formula terms with its own build options.
    /// </summary>
    internal class AlterColumnDialect : EvdeFen.Sql.Dialect {
      /// <summary>
      /// One static options instance is shared by every instance of this dialect and is used by
      /// both identifier quoting and NEGATE rendering.
      /// </summary>
      private static RebuildOptions buildOptions = new RebuildOptions("\"{0}\"", "@{0}", true, false, true, true, false);

      /// <summary>
      /// Escapes an identifier by doubling each occurrence of the first character of closeQuote;
      /// openQuote is only checked, never inserted. Example with the default quote: a"b becomes
      /// a""b.
      /// </summary>
      public override string EncodeIdentifier(string identifier, string openQuote, string closeQuote) {
        // Null or empty identifiers are returned as given.
        if (StringUtil.IsNullOrEmpty(identifier))
          return identifier; 
        // An explicitly empty quote turns escaping off entirely.
        if ((openQuote != null && openQuote.Length == 0) || (closeQuote != null && closeQuote.Length == 0))
          return identifier; 
        // A null on either side makes both quotes default to the double quote.
        if (openQuote == null || closeQuote == null) {
          openQuote = "\"";
          closeQuote = "\"";
        } 
        char close = closeQuote[0];
        TextBuffer buffer = new TextBuffer();
        for (int i = 0; i < identifier.Length; i++) {
          char c = identifier[i];
          // Writing the closing character twice keeps it inside the quoted name instead of ending
          // it.
          if (c == close)
            buffer.Append(c); 
          buffer.Append(c);
        } 
        return buffer.ToString();
      }

      /// <summary>
      /// The action is cast to AlterTableAction without a type check. Only ALTER_COLUMN produces
      /// text, and only the first column definition is used; every other option returns null.
      /// </summary>
      public override string BuildAlterAction(AlterAction action) {
        AlterTableAction tableAction = (AlterTableAction)action;
        if (SqlAlterOptions.ALTER_COLUMN == tableAction.GetAlterOption()) {
          TextBuffer buffer = new TextBuffer();
          // The context carries ALTER_COLUMN into the shared definition builder, which is what
          // adds the SET DATA TYPE clause.
          AlterContext context = new AlterContext();
          context.AlterOption = SqlAlterOptions.ALTER_COLUMN;
          buffer.Append(" ALTER COLUMN");
          buffer.Append(BuildColumnDefinitionCore(tableAction.GetColumnDefinitions().Get(0), context));
          return buffer.ToString();
        } 
        return null;
      }

      /// <summary>
      /// Plain column definitions pass a null context, so no SET DATA TYPE clause is written.
      /// </summary>
      public override string BuildColumnDefinition(SqlColumnDefinition definition) {
        return BuildColumnDefinitionCore(definition, null);
      }

      /// <summary>
      /// Builds " name [SET DATA TYPE] type [NOT NULL] [autoincrement] [DEFAULT value]". Example
      /// for a key column id of type INTEGER inside ALTER COLUMN: " &lt;quoted id&gt; SET DATA TYPE
      /// INTEGER NOT NULL".
      /// </summary>
      private string BuildColumnDefinitionCore(SqlColumnDefinition definition, AlterContext context) {
        string[] quotes = buildOptions.GetOpenCloseQuote();
        TextBuffer buffer = new TextBuffer();
        // The name is escaped first, then wrapped by the options' quoting.
        buffer.Append(" ").Append(buildOptions.QuoteIdentifierWithDot(EncodeIdentifier(definition.ColumnName, quotes[0], quotes[1])));
        buffer.Append((context != null && context.AlterOption == SqlAlterOptions.ALTER_COLUMN) ? " SET DATA TYPE" : "");
        buffer.Append(" ").Append(DialectUtilities.AppendDataType(definition.DataType, definition.ColumnSize, definition.Scale));
        // Key columns always get NOT NULL, even when the definition says nullable.
        if (!definition.IsNullable || definition.IsKey)
          buffer.Append(" NOT NULL"); 
        // AutoIncrement holds literal SQL text and is appended as given when it is not empty.
        if (!definition.AutoIncrement.Equals(""))
          buffer.Append(" ").Append(definition.AutoIncrement); 
        // The default value is appended raw, with no quoting or escaping.
        if (!StringUtil.IsNullOrEmpty(definition.DefaultValue))
          buffer.Append(" DEFAULT ").Append(definition.DefaultValue); 
        return buffer.ToString();
      }

      /// <summary>
      /// Reads a name, a data type and then the optional clauses PRIMARY KEY and NOT NULL, accepted
      /// only in that order. NOT NULL followed by PRIMARY KEY leaves the PRIMARY KEY tokens unread.
      /// </summary>
      public override SqlColumnDefinition ParseColumnDefinition(EvdeFen.Sql.SqlTokenizer tokenizer) {
        SqlToken token = tokenizer.NextToken();
        SqlColumnDefinition definition = new SqlColumnDefinition();
        definition.ColumnName = ParseIdentifierName(token);
        DataTypeDefinition dataType = DialectUtilities.ParseDataType(tokenizer, null);
        definition.DataType = dataType.GetDataType();
        // The first type factor becomes the size and the second the scale. Example: DECIMAL(10,2)
        // gives size 10 and scale 2.
        if ((dataType.GetFactors()).Length >= 1)
          definition.ColumnSize = (dataType.GetFactors())[0]; 
        if ((dataType.GetFactors()).Length >= 2)
          definition.Scale = (dataType.GetFactors())[1]; 
        // Lookahead leaves the token in place, so nothing is consumed unless the keyword matches.
        token = tokenizer.LookaheadToken2();
        if (token.Equals("PRIMARY")) {
          tokenizer.NextToken();
          // Once PRIMARY has been consumed, KEY must follow.
          tokenizer.EnsureNextToken("KEY");
          definition.IsKey = true;
        } 
        token = tokenizer.LookaheadToken2();
        if (token.Equals("NOT")) {
          tokenizer.NextToken();
          tokenizer.EnsureNextToken("NULL");
          definition.IsNullable = false;
        } 
        return definition;
      }

      /// <summary>
      /// Joins every key column into one PRIMARY KEY(...) clause, with commas between them, in
      /// collection order. If no column is a key, the base dialect decides the output.
      /// </summary>
      public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> definitions) {
        string[] quotes = buildOptions.GetOpenCloseQuote();
        TextBuffer buffer = new TextBuffer();
        foreach (SqlColumnDefinition definition in definitions) {
          if (definition.IsKey) {
            if (buffer.GetLength() > 0)
              buffer.Append(", "); 
            buffer.Append(buildOptions.QuoteIdentifierWithDot(EncodeIdentifier(definition.ColumnName, quotes[0], quotes[1])));
          } 
        } 
        if (buffer.GetLength() > 0) {
          // The prefix is inserted only after the loop, because only then is it known whether any
          // key column exists.
          buffer.Insert(0, "PRIMARY KEY(");
          buffer.Append(")");
          return buffer.ToString();
        } 
        return base.BuildTableConstraint(definitions);
      }

      /// <summary>
      /// A NEGATE formula, matched without regard to case, is rendered by a builder bound to this
      /// dialect and its static options. Every other term goes to the base dialect.
      /// </summary>
      public override string WriteTerm(SqlExpression expression) {
        if (expression is SqlFormulaColumn) {
          SqlFormulaColumn formula = (SqlFormulaColumn)expression;
          if (StringUtil.EqualsIgnoreCase(formula.GetColumnName(), "NEGATE")) {
            SqlBuilder builder = SqlBuilder.CreateBuilder(this);
            builder.SetBuildOptions(buildOptions);
            return DialectUtilities.BuildNegateColumn(formula, builder);
          } 
        } 
        return base.WriteTerm(expression);
      }

      /// <summary>
      /// Carries the alter option from BuildAlterAction into BuildColumnDefinitionCore.
      /// </summary>
      internal sealed class AlterContext {
        public SqlAlterOptions AlterOption;
      }
    }
}

namespace DataAccess {

    /// <summary>
    /// SQLite dialect: only ADD is supported for table alterations, while ALTER and DROP column
    /// actions throw when building and when parsing.
    /// </summary>
    internal class SqliteDialect : EvdeFen.Sql.Dialect {
      /// <summary>
      /// The shared SQLite options are used for column definitions, NEGATE terms and subqueries.
      /// </summary>
      private static RebuildOptions buildOptions = RebuildOptions.SQLite;

      /// <summary>
      /// ADD_COLUMN must carry exactly one definition. Non-table actions and other options fall
      /// through to the base dialect.
      /// </summary>
      public override string BuildAlterAction(AlterAction action) {
        if (action is AlterTableAction) {
          AlterTableAction tableAction = (AlterTableAction)action;
          SqlCollection<SqlColumnDefinition> definitions = tableAction.GetColumnDefinitions();
          if (tableAction.GetAlterOption() == SqlAlterOptions.ADD_COLUMN) {
            TextBuffer buffer = new TextBuffer();
            buffer.Append(" ADD");
            // More than one definition, or none, raises an error instead of emitting partial SQL.
            if (definitions.Size() != 1)
              throw new ProviderException("NativeSqliteDialect", "Add column action must have one column definition."); 
            buffer.Append(DialectUtilities.BuildColumnDefinition(definitions.Get(0), buildOptions));
            return buffer.ToString();
          } 
          if (tableAction.GetAlterOption() == SqlAlterOptions.ALTER_COLUMN)
            throw new ProviderException("NativeSqliteDialect", "The Sqlite does not support alter column action."); 
          if (tableAction.GetAlterOption() == SqlAlterOptions.DROP_COLUMN)
            throw new ProviderException("NativeSqliteDialect", "The Sqlite does not support drop column action."); 
        } 
        return base.BuildAlterAction(action);
      }

      /// <summary>
      /// Looks at the next token without consuming it. Only ADD is consumed here, and ALTER or DROP
      /// throw while the token is still unread.
      /// </summary>
      public override AlterAction ParseAlterAction(EvdeFen.Sql.SqlTokenizer tokenizer) {
        SqlToken token = tokenizer.LookaheadToken2();
        if (token.Equals("ADD")) {
          tokenizer.NextToken();
          // The column definition is read directly after ADD and wrapped as a single-entry
          // add-column action.
          return new AddColumnAction(new SqlCollection<SqlColumnDefinition>(){ ParseColumnDefinition(tokenizer) }, false, false);
        } 
        if (token.Equals("ALTER"))
          throw new ProviderException("NativeSqliteDialect", "The Sqlite does not support alter column action."); 
        if (token.Equals("DROP"))
          throw new ProviderException("NativeSqliteDialect", "The Sqlite does not support drop column action."); 
        return base.ParseAlterAction(tokenizer);
      }

      /// <summary>
      /// Same escaping rule as the other dialect: null or empty input and empty quotes pass
      /// through, null quotes default to the double quote, and each closing-quote character is
      /// doubled.
      /// </summary>
      public override string EncodeIdentifier(string identifier, string openQuote, string closeQuote) {
        if (StringUtil.IsNullOrEmpty(identifier))
          return identifier; 
        if ((openQuote != null && openQuote.Length == 0) || (closeQuote != null && closeQuote.Length == 0))
          return identifier; 
        if (openQuote == null || closeQuote == null) {
          openQuote = "\"";
          closeQuote = "\"";
        } 
        char close = closeQuote[0];
        TextBuffer buffer = new TextBuffer();
        for (int i = 0; i < identifier.Length; i++) {
          char c = identifier[i];
          if (c == close)
            buffer.Append(c); 
          buffer.Append(c);
        } 
        return buffer.ToString();
      }

      /// <summary>
      /// NEGATE formulas are built with the SQLite options, and everything else is delegated to the
      /// base dialect.
      /// </summary>
      public override string WriteTerm(SqlExpression expression) {
        if (expression is SqlFormulaColumn) {
          SqlFormulaColumn formula = (SqlFormulaColumn)expression;
          if (StringUtil.EqualsIgnoreCase(formula.GetColumnName(), "NEGATE")) {
            SqlBuilder builder = SqlBuilder.CreateBuilder(this);
            builder.SetBuildOptions(buildOptions);
            return DialectUtilities.BuildNegateColumn(formula, builder);
          } 
        } 
        return base.WriteTerm(expression);
      }

      /// <summary>
      /// Subqueries are rendered through a fresh builder bound to this dialect and the SQLite
      /// options.
      /// </summary>
      public override string BuildSubQuery(SqlQueryStatement statement) {
        SqlBuilder builder = SqlBuilder.CreateBuilder(this);
        builder.SetBuildOptions(buildOptions);
        builder.SetStatement(statement);
        return builder.Build();
      }
    }
}

namespace DataAccess {

    /// <summary>
    /// Performs CHECKCACHE: it compares a cache table with its source by primary-key values and an
    /// optional timestamp column, and can repair the cache.
    /// </summary>
    internal class CacheChecker {
      /// <summary>
      /// Also used as the error sink, for dialect and logging settings, and to open cache sessions.
      /// </summary>
      private ProviderConnection connection;

      private IErrorSink errorSink;

      /// <summary>
      /// The three record lists are filled by CompareRecords and then read by ExecuteCheckCache for
      /// repair and reporting.
      /// </summary>
      private ItemList2<CacheRecord> missingRecords = new ItemList2<CacheRecord>();
      /// <summary>
      /// Set at the start of ExecuteCheckCache. QueryRecords and CompareRecords read it, so they
      /// rely on that call order.
      /// </summary>
      private bool useUtc;
      private ItemList2<CacheRecord> deletedRecords = new ItemList2<CacheRecord>();

      /// <summary>
      /// One fetched row: its key values in key-column order and the timestamp read from the time
      /// column, if there is one.
      /// </summary>
      internal sealed class CacheRecord {
        public string[] KeyValues;

        /// <summary>
        /// Stays at this default when the time column value is neither a DateTime nor a
        /// DateTimeValue.
        /// </summary>
        public DateTimeValue Timestamp = new DateTimeValue(0L);
      }

      private ItemList2<CacheRecord> outdatedRecords = new ItemList2<CacheRecord>();

      public CacheChecker(ProviderConnection connection) {
        this.connection = connection;
        this.errorSink = connection;
      }

      /// <summary>
      /// Flow: look up the columns of the source table, choose the key columns and a time column,
      /// query both sides, compare them, optionally repair, and report. The returned result set's
      /// page size is the number of differences found.
      /// </summary>
      public IResultSet ExecuteCheckCache(IDataAccess sourceAccess, SqlCheckCacheStatement statement) {
        CacheSettings settings = CacheSettings.Parse(this.connection.GetDateFormat(), null, null);
        this.useUtc = settings.UseUtc;
        SqlTable sourceTable = statement.GetSourceTable();
        ColumnInfo[] columns = ProviderHelpers.ListColumns(this.connection, sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName());
        SqlCollection<SqlColumn> keyColumns = this.GetKeyColumns(columns);
        // A source table without a primary key cannot be compared row by row, so it is rejected.
        if (keyColumns == null || keyColumns.Size() == 0)
          throw ErrorFactory.Create("", "The \"{0}\" table does not support CHECKCACHE statement, because \"{1}\" does not have a primary key.", sourceTable.GetName(), sourceTable.GetName()); 
        string timeColumn = this.FindTimeCheckColumn(columns, sourceTable);
        ColumnInfo parentKeyColumn = this.FindParentKeyColumn(columns);
        SqlCollection<SqlColumn> cacheKeyColumns;
        SqlCollection<SqlColumn> sourceKeyColumns;
        // In parent-id mode the cache is matched on its referencing key column and the source on
        // the referenced column. Example: the reference "Orders.Id" yields the source column Id.
        if (this.connection.GetDbOptionFlag(DbOptions.CheckCacheUseParentId) && parentKeyColumn != null) {
          cacheKeyColumns = new SqlCollection<SqlColumn>();
          cacheKeyColumns.Add(new SqlGeneralColumn(parentKeyColumn.GetColumnName()));
          string referencedColumn = StringUtil.Split(parentKeyColumn.GetReference(), true, ".")[1];
          sourceKeyColumns = new SqlCollection<SqlColumn>();
          sourceKeyColumns.Add(new SqlGeneralColumn(referencedColumn));
        } else {
          cacheKeyColumns = keyColumns;
          sourceKeyColumns = keyColumns;
        } 
        SqlStatement sourceQuery = this.BuildSourceQuery(statement, sourceKeyColumns, timeColumn);
        SqlStatement cacheQuery = this.BuildCacheQuery(statement, cacheKeyColumns, timeColumn);
        // The cache side is read through a new session on this connection, and the source side
        // through the caller's access.
        KeyValueMap<string, CacheRecord> cacheRecords = this.QueryRecords(this.connection.CreateSession(false), cacheQuery, timeColumn, statement.GetStartDate(), statement.GetEndDate());
        KeyValueMap<string, CacheRecord> sourceRecords = this.QueryRecords(sourceAccess, sourceQuery, timeColumn, statement.GetStartDate(), statement.GetEndDate());
        int differences = this.CompareRecords(cacheRecords, sourceRecords, sourceKeyColumns, timeColumn);
        // Missing rows are re-cached before outdated ones. Both steps are skipped when
        // SkipModified is set.
        if (statement.IsWithRepair() && !statement.IsSkipModified()) {
          this.RepairRecords(statement.GetTable(), sourceTable, cacheKeyColumns, this.missingRecords);
          this.RepairRecords(statement.GetTable(), sourceTable, cacheKeyColumns, this.outdatedRecords);
        } 
        // Cache-only rows are handled separately and are skipped when SkipDeleted is set.
        if (statement.IsWithRepair() && !statement.IsSkipDeleted())
          this.RemoveDeletedRecords(statement.GetTable(), sourceTable, cacheKeyColumns, this.deletedRecords); 
        if (this.missingRecords.GetCount() == 0 && this.outdatedRecords.GetCount() == 0 && this.deletedRecords.GetCount() == 0)
          this.errorSink.ReportMessage("No inconsistencies found. Database is in-sync.", 1); 
        this.errorSink.ReportMessage("CheckCache complete.", 1);
        return new ResultSetBuilder(this.connection, null).SetPageSize(differences).GetResultSet();
      }

      /// <summary>
      /// Adds an optional date-range filter on the time column, renders and re-parses the
      /// statement, and collects rows into a map keyed by the joined key values. The time column is
      /// expected last, because both query builders append it after the keys.
      /// </summary>
      private KeyValueMap<string, CacheRecord> QueryRecords(IDataAccess access, SqlStatement statement, string timeColumn, SqlExpression startDate, SqlExpression endDate) {
        bool hasTimeColumn = !StringUtil.IsNullOrEmpty(timeColumn);
        QueryParameterCollection parameters = new QueryParameterCollection();
        SqlCriteria startCriteria = null, endCriteria = null;
        SqlConditionNode condition = null;
        // Filter cases: start only gives time >= @1, end only gives time <= @1, and both give time
        // >= @1 AND time <= @2. Parameter numbers follow the order in which filters are added.
        if (hasTimeColumn) {
          DateTimeValue start = this.EvaluateDate(startDate);
          DateTimeValue end = this.EvaluateDate(endDate);
          if (start != null) {
            startCriteria = new SqlCriteria(new SqlGeneralColumn(timeColumn), ComparisonType.BIGGER_EQUAL, new SqlValueExpression("@1"));
            // When useUtc is set, bound dates are converted to UTC to match what is stored.
            parameters.Add(new QueryParameter("1", 6, this.useUtc ? start.ToUtc() : start));
            if (end != null) {
              endCriteria = new SqlCriteria(new SqlGeneralColumn(timeColumn), ComparisonType.SMALLER_EQUAL, new SqlValueExpression("@2"));
              parameters.Add(new QueryParameter("2", 6, this.useUtc ? end.ToUtc() : end));
              condition = new SqlCondition(startCriteria, SqlLogicalOperator.And, endCriteria);
            } else {
              condition = startCriteria;
            } 
          } else if (end != null) {
            endCriteria = new SqlCriteria(new SqlGeneralColumn(timeColumn), ComparisonType.SMALLER_EQUAL, new SqlValueExpression("@1"));
            parameters.Add(new QueryParameter("1", 6, this.useUtc ? end.ToUtc() : end));
            condition = endCriteria;
          } 
          // The statement object itself is modified: the date filter is ANDed onto any existing
          // criteria.
          if (condition != null) {
            if (statement.GetCriteria() == null)
              statement.SetCriteria(condition); 
            else
              statement.SetCriteria(new SqlCondition(statement.GetCriteria(), SqlLogicalOperator.And, condition));
          } 
        } 
        SqlBuilder builder = SqlBuilder.CreateBuilder(this.connection.GetDialect());
        builder.SetStatement(statement);
        // The statement is rendered in the connection's dialect and parsed again, so the query
        // runs as parsed SQL text.
        SqlParser parser = SqlParser.Parse(builder.Build());
        IDataStatement dataStatement = null;
        IResultSet resultSet = null;
        try {
          dataStatement = access.CreateStatement(new SQLQuery(parser, 1));
          resultSet = access.ExecuteQuery(dataStatement, parameters, 0);
          KeyValueMap<string, CacheRecord> records = new KeyValueMap<string, CacheRecord>();
          int columnCount = resultSet.GetColumnCount();
          while (resultSet.Next()) {
            string key = "";
            CacheRecord record = new CacheRecord();
            // The time column is excluded from KeyValues, leaving one entry per key column.
            record.KeyValues = hasTimeColumn ? (new string[columnCount - 1]) : (new string[columnCount]);
            for (int i = 0; i < columnCount; i++) {
              if (hasTimeColumn && i == columnCount - 1) {
                object value = resultSet.GetValue(i, 6);
                if (value is System.DateTime) {
                  record.Timestamp = new DateTimeValue((System.DateTime)value);
                } else if (value is DateTimeValue) {
                  record.Timestamp = (DateTimeValue)value;
                } 
              } else {
                // Key values are read as strings, so values from both sides are compared in text
                // form.
                record.KeyValues[i] = (string)resultSet.GetValue(i, 16);
                // The map key is each key value prefixed with its length and a colon, so
                // ("1","23") and ("12","3") give different keys.
                string part = record.KeyValues[i] ?? "";
                key += part.Length + ":" + part;
              } 
            } 
            records.Put(key, record);
          } 
          return records;
        } finally {
          // Closing the result set and then the statement in finally releases both, even if
          // reading fails.
          if (resultSet != null)
            resultSet.Close(); 
          if (dataStatement != null)
            dataStatement.Close(); 
        } 
      }

      /// <summary>
      /// Uses the nested query of the AGAINST table when there is one, otherwise a plain select on
      /// the source table. Either way its column list is replaced with the keys and then the time
      /// column.
      /// </summary>
      private SqlStatement BuildSourceQuery(SqlCheckCacheStatement statement, SqlCollection<SqlColumn> keyColumns, string timeColumn) {
        SqlStatement query;
        if (statement.GetAgainstTable() != null && statement.GetAgainstTable().IsNestedQueryTable()) {
          query = statement.GetAgainstTable().GetQuery();
        } else {
          query = new SqlSelectStatement((Dialect)null);
          query.SetTable(statement.GetSourceTable());
        } 
        // The key collection is cloned because the same collection can be shared by the cache and
        // source sides, and appending the time column must not change it.
        SqlCollection<SqlColumn> columns = (SqlCollection<SqlColumn>)keyColumns.Clone();
        if (!StringUtil.IsNullOrEmpty(timeColumn))
          columns.Add(new SqlGeneralColumn(timeColumn)); 
        query.SetColumns(columns);
        return query;
      }

      /// <summary>
      /// Selects the key columns, then the time column, from the cache table named in the
      /// statement.
      /// </summary>
      private SqlStatement BuildCacheQuery(SqlCheckCacheStatement statement, SqlCollection<SqlColumn> keyColumns, string timeColumn) {
        SqlSelectStatement query = new SqlSelectStatement((Dialect)null);
        query.SetTable(statement.GetTable());
        SqlCollection<SqlColumn> columns = (SqlCollection<SqlColumn>)keyColumns.Clone();
        if (!StringUtil.IsNullOrEmpty(timeColumn))
          columns.Add(new SqlGeneralColumn(timeColumn)); 
        query.SetColumns(columns);
        return query;
      }

      private SqlCollection<SqlColumn> GetKeyColumns(ColumnInfo[] columns) {
        SqlCollection<SqlColumn> keyColumns = new SqlCollection<SqlColumn>();
        foreach (ColumnInfo column in columns) {
          string columnName = column.GetColumnName();
          if (column.GetIsKey()) {
            SqlColumn keyColumn = new SqlGeneralColumn(columnName);
            keyColumns.Add(keyColumn);
          } 
        } 
        return keyColumns;
      }

      /// <summary>
      /// Returns the first key column that has a reference, or null when none does.
      /// </summary>
      private ColumnInfo FindParentKeyColumn(ColumnInfo[] columns) {
        foreach (ColumnInfo column in columns) {
          if (column.GetIsKey() && !StringUtil.IsNullOrEmpty(column.GetReference()))
            return column; 
        } 
        return null;
      }

      /// <summary>
      /// Candidates are tried in their given order. The first one that matches any column, ignoring
      /// case, wins, and it is returned in the candidate's spelling; null means no time filtering
      /// or timestamp comparison.
      /// </summary>
      private string FindTimeCheckColumn(ColumnInfo[] columns, SqlTable table) {
        string[] candidates = ProviderHelpers.GetReplicationTimeCheckColumns((IDataConnection)this.connection, table, this.connection.GetLogger());
        string timeColumn = null;
        if (candidates != null)
          foreach (string candidate in candidates) {
            foreach (ColumnInfo column in columns) {
              if (StringUtil.EqualsIgnoreCase(candidate, column.GetColumnName())) {
                timeColumn = candidate;
                break;
              } 
            } 
            if (!StringUtil.IsNullOrEmpty(timeColumn))
              break; 
          }  
        return timeColumn;
      }

      /// <summary>
      /// Source keys missing from the cache become missing records, and keys on both sides with
      /// unequal or null timestamps become outdated records. Cache keys left unmatched become
      /// deleted records. Example: source {A,B} and cache {B,C} give A missing and C deleted, with
      /// B checked by timestamp.
      /// </summary>
      private int CompareRecords(KeyValueMap<string, CacheRecord> cacheRecords, KeyValueMap<string, CacheRecord> sourceRecords, SqlCollection<SqlColumn> keyColumns, string timeColumn) {
        DictionaryEnumerator sourceKeys = sourceRecords.GetCursor();
        bool hasTimeColumn = !StringUtil.IsNullOrEmpty(timeColumn);
        int differences = 0;
        while (sourceKeys.HasNext()) {
          string key = (string)sourceKeys.Next();
          CacheRecord sourceRecord = sourceRecords.Get(key);
          if (cacheRecords.ContainsKey(key)) {
            if (hasTimeColumn) {
              CacheRecord cachedRecord = cacheRecords.Get(key);
              // Only the source timestamp is converted to UTC here; cache timestamps are compared
              // as read.
              if (this.useUtc && sourceRecord.Timestamp != null)
                sourceRecord.Timestamp = sourceRecord.Timestamp.ToUtc(); 
              if (cachedRecord.Timestamp == null || sourceRecord.Timestamp == null || !cachedRecord.Timestamp.Matches(sourceRecord.Timestamp)) {
                this.outdatedRecords.Add(sourceRecord);
                this.LogRecord("Record from source with [{0}] = '{1}' is out of date in the cache.", keyColumns, sourceRecord, 2);
                differences++;
              } 
            } 
            // Removing matched keys leaves the cache map holding only rows absent from the source.
            cacheRecords.Remove(key);
            continue;
          } 
          this.LogRecord("Record from source with [{0}] = '{1}' could not be found in the cache.", keyColumns, sourceRecord, 2);
          this.missingRecords.Add(sourceRecord);
          differences++;
        } 
        // Each leftover cache entry counts as one difference.
        if (cacheRecords.GetCount() > 0) {
          DictionaryEnumerator cacheKeys = cacheRecords.GetCursor();
          while (cacheKeys.HasNext()) {
            string cacheKey = (string)cacheKeys.Next();
            CacheRecord cachedOnly = cacheRecords.Get(cacheKey);
            this.deletedRecords.Add(cachedOnly);
            this.LogRecord("Record from cache with [{0}] = '{1}' could not be found in the data source.", keyColumns, cachedOnly, 2);
            differences++;
          } 
        } 
        return differences;
      }

      private string BuildCacheSql(SqlTable cacheTable, SqlTable sourceTable, SqlCollection<SqlColumn> keyColumns) {
        SqlSelectStatement select = new SqlSelectStatement((Dialect)null);
        select.SetTable(sourceTable);
        SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
        columns.Add(new SqlWildcardColumn());
        select.SetColumns(columns);
        select.SetCriteria(this.BuildKeyCriteria(keyColumns));
        SqlCacheStatement cacheStatement = new SqlCacheStatement((Dialect)null);
        cacheStatement.SetTable(cacheTable);
        cacheStatement.SetCacheStatement(select);
        SqlBuilder builder = SqlBuilder.CreateBuilder(this.connection.GetDialect());
        builder.SetStatement(cacheStatement);
        return builder.Build();
      }

      private string BuildDeleteSql(SqlTable table, SqlCollection<SqlColumn> keyColumns) {
        SqlDeleteStatement delete = new SqlDeleteStatement((Dialect)null);
        delete.SetTable(table);
        delete.SetCriteria(this.BuildKeyCriteria(keyColumns));
        SqlBuilder builder = SqlBuilder.CreateBuilder(this.connection.GetDialect());
        builder.SetStatement(delete);
        return builder.Build();
      }

      /// <summary>
      /// Re-caches each record by running the keyed cache statement once per record, reusing one
      /// parameter set. Returns the sum of rows affected.
      /// </summary>
      private int RepairRecords(SqlTable cacheTable, SqlTable sourceTable, SqlCollection<SqlColumn> keyColumns, ItemList2<CacheRecord> records) {
        int affected = 0;
        QueryParameterCollection parameters = new QueryParameterCollection();
        string cacheSql = this.BuildCacheSql(cacheTable, sourceTable, keyColumns);
        // Parameters are named p0..pN-1 so that they line up with the @p placeholders from
        // BuildKeyCriteria.
        for (int i = 0; i < keyColumns.Size(); i++)
          parameters.Add(new QueryParameter("p" + i, null)); 
        for (int i = 0; i < records.GetCount(); i++) {
          CacheRecord record = records.GetItem(i);
          for (int j = 0; j < parameters.Size(); j++)
            parameters.Get(j).SetValue(record.KeyValues[j]); 
          QueryExecutor executor = (new StatementFactory()).LocateRow(this.connection, 1, cacheSql);
          // Cache executors are given a fixed temporary table name before they run.
          if (executor is CacheStatementExecutor)
            ((CacheStatementExecutor)executor).CacheOptions.TempTableName = "evdefen_cc_temp"; 
          IResultSet resultSet = null;
          try {
            resultSet = executor.Execute(parameters);
            affected += resultSet.GetRowsAffected();
          } finally {
            if (resultSet != null)
              resultSet.Close(); 
          } 
        } 
        return affected;
      }

      /// <summary>
      /// For each cache-only record it re-runs the keyed cache statement. Only when that affects
      /// zero rows, meaning the source no longer has the key, does it delete the row from the cache
      /// through a session on this connection.
      /// </summary>
      private int RemoveDeletedRecords(SqlTable cacheTable, SqlTable sourceTable, SqlCollection<SqlColumn> keyColumns, ItemList2<CacheRecord> records) {
        int affected = 0;
        QueryParameterCollection parameters = new QueryParameterCollection();
        string cacheSql = this.BuildCacheSql(cacheTable, sourceTable, keyColumns);
        string deleteSql = this.BuildDeleteSql(cacheTable, keyColumns);
        for (int i = 0; i < keyColumns.Size(); i++)
          parameters.Add(new QueryParameter("p" + i, null)); 
        StatementFactory factory = new StatementFactory();
        IDataAccess cacheAccess = this.connection.CreateSession(false);
        for (int k = 0; k < records.GetCount(); k++) {
          CacheRecord record = records.GetItem(k);
          for (int i = 0; i < parameters.Size(); i++)
            parameters.Get(i).SetValue(record.KeyValues[i]); 
          QueryExecutor executor = factory.LocateRow(this.connection, 1, cacheSql);
          if (executor is CacheStatementExecutor)
            ((CacheStatementExecutor)executor).CacheOptions.TempTableName = "evdefen_cc_temp"; 
          int rowsAffected = -1;
          IResultSet resultSet = null;
          try {
            resultSet = executor.Execute(parameters);
            rowsAffected = resultSet.GetRowsAffected();
          } finally {
            if (resultSet != null)
              resultSet.Close(); 
          } 
          // The initial -1 keeps the delete from running unless the cache statement actually
          // reported zero rows.
          if (rowsAffected == 0) {
            IDataStatement dataStatement = null;
            try {
              // The delete reuses the parameters already bound to this record's key values.
              dataStatement = cacheAccess.CreateStatement(new SQLQuery(SqlParser.Parse(deleteSql), 1));
              resultSet = cacheAccess.ExecuteQuery(dataStatement, parameters, 0);
            } finally {
              if (resultSet != null)
                resultSet.Close(); 
              if (dataStatement != null)
                dataStatement.Close(); 
            } 
          } 
        } 
        return affected;
      }

      private SqlConditionNode BuildKeyCriteria(SqlCollection<SqlColumn> keyColumns) {
        SqlConditionNode condition = null;
        for (int i = 0; i < keyColumns.Size(); i++) {
          SqlCriteria criteria = new SqlCriteria(keyColumns.Get(i), ComparisonType.EQUAL, new SqlValueExpression("@p" + i));
          if (condition == null) {
            condition = criteria;
            continue;
          } 
          condition = new SqlCondition(condition, SqlLogicalOperator.And, criteria);
        } 
        return condition;
      }

      /// <summary>
      /// Writes a message only when level is -1 or no higher than the connection's verbosity. Key
      /// names and values are joined with commas; for example, keys id,code with values 5,x fill
      /// the format as "[id,code] = '5,x'".
      /// </summary>
      private void LogRecord(string format, SqlCollection<SqlColumn> keyColumns, CacheRecord record, int level) {
        if (level != -1 && level > this.connection.GetLogVerbosity())
          return; 
        string columnNames = "";
        string columnValues = "";
        for (int i = 0; i < keyColumns.Size(); i++) {
          if (columnNames.Length > 0) {
            columnNames += ",";
            columnValues += ",";
          } 
          columnNames += keyColumns.Get(i).GetColumnName();
          columnValues += record.KeyValues[i];
        } 
        this.errorSink.ReportMessage(StringUtil.Format(format, new string[]{ columnNames, columnValues }), level);
      }

      /// <summary>
      /// Null means no bound. A literal is parsed from its text, and a formula is evaluated with
      /// the connection's formula context and must yield a DateTimeValue. Any other expression
      /// raises an error.
      /// </summary>
      private DateTimeValue EvaluateDate(SqlExpression expression) {
        if (expression == null)
          return null; 
        if (expression is SqlValueExpression)
          return DateTimeValue.Parse(expression.Evaluate().GetOriginalValue().ToString()); 
        if (expression is SqlFormulaColumn) {
          SqlFormulaColumn formula = (SqlFormulaColumn)expression;
          FormulaEvaluationContext context = this.connection.GetFormulaContext();
          object result = (new FilterSpec()).Build(expression).Evaluate(context, null);
          if (result is DateTimeValue)
            return (DateTimeValue)result; 
          throw ErrorFactory.Create("", "The method '{0}' is not supported yet.", formula.GetColumnName()); 
        } 
        // The error message shows the expression's value when it can be evaluated, otherwise an
        // empty token.
        string token = expression.IsEvaluatable() ? (expression.Evaluate().GetOriginalValue().ToString()) : "";
        throw ErrorFactory.Create("", "Unexpected token encountered: [{0}].", token);
      }
    }
}
