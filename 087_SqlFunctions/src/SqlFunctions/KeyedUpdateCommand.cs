/*
 * Runs an UPDATE statement using one of several strategies, chosen by the inherited insertMode
 * during preparation. Mode 0 hands the statement to GetQuery3 as parsed. Modes 1 and 2 first
 * select the key values of the affected rows, plus the current values of any SET expression that
 * refers to columns. Mode 1 stages those rows in a bulk table and issues one UPDATE ... (SELECT
 * ... FROM temp table); mode 2 issues one UPDATE per row, with a parameterized WHERE on the key
 * columns. PrepareQuery sets insertMode and usesColumnExpressions through DetermineInsertMode, and
 * ExecuteCore reads both, so preparation must run before execution.
 */
using System;
using EvdeFen.Sql;

// ReSharper disable once CheckNamespace
namespace SqlFunctions
{
	/// <summary>
	/// Specializes InsertCommand for UPDATE. It reuses the base's insertMode and nullValueCode
	/// fields and its ExecuteAndSumRows for the staged insert-select path.
	/// </summary>
	internal class KeyedUpdateCommand : InsertCommand
	{
		/// <summary>
		/// Extra-info key read from each column's metadata in DetermineInsertMode. A non-key column
		/// flagged true may appear in the WHERE next to the key columns without ruling out the
		/// key-only path.
		/// </summary>
		public static string ValidInWhereKey = "IsValidInWhere";

		/// <summary>
		/// Set by DetermineInsertMode when any SET value is a column or formula expression rather
		/// than a literal. The row selection must then also fetch those expression values, and the
		/// write paths must bind them per row.
		/// </summary>
		private bool usesColumnExpressions;

		/// <summary>
		/// Only a mode of exactly 1 takes the bulk staging path; any other nonzero mode takes the
		/// per-row path. The finally closes the selected rows even after a write path has returned,
		/// and those paths may read the rows to their end.
		/// </summary>
		protected internal override IResultSet ExecuteCore()
		{
			if (insertMode == 0)
				return GetQuery3();

			IResultSet rows = null;
			try
			{
				if (usesColumnExpressions)
				{
					// These rows hold the evaluated SET expressions first and the key columns
					// after them. Both column-value writers depend on that order.
					rows = SelectKeyAndValueRows();
					if (insertMode == 1)
					{
						return UpdateWithColumnValues(rows);
					}
					return UpdateRowsWithColumnValues(rows, null);
				}
				rows = SelectKeyRows();
				if (insertMode == 1)
				{
					return UpdateWithValues(rows);
				}
				return UpdateRowsByKey(rows, null);
			}
			finally
			{
				if (rows != null)
					rows.Close();
			}
		}

		/// <summary>
		/// The permission check runs only once the command is initialized, and only rejects
		/// statements that actually parsed as an UPDATE.
		/// </summary>
		protected internal override void BeforePrepare()
		{
			base.BeforePrepare();

			if (IsInitialized && !Connection.HasPermission(CacheOperations.UpdateFlag))
			{
				if (Parser.GetUpdate() != null)
					throw ErrorFactory2.d("UpdateStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"UPDATE"});
			}
		}

		/// <summary>
		/// When the AllowNonKeyColumnInWhereClause option is false, the method returns after the
		/// WHERE filter without calling DetermineInsertMode. In that case insertMode keeps whatever
		/// value it already held.
		/// </summary>
		protected internal override void PrepareQuery()
		{
			if (Connection.IsPassthroughEnabled())
				return;

			BindUserVariables();

			if (ApplyRewrites())
				Table = ResolveStatementTable();

			// The prepared table metadata is cached on the command, so later steps and
			// DetermineInsertMode reuse one Connection.Prepare result.
			if (TableCache == null)
				TableCache = Connection.Prepare(Parser.GetStatement());

			CheckReadOnlyColumns(Connection, Parser.GetUpdate(), TableCache);

			if (IsLocked)
				GetQueryTimeout();

			if (!Connection.GetBoolOption("AllowNonKeyColumnInWhereClause", true))
			{
				if (TableCache == null)
					TableCache = Connection.Prepare(Parser.GetStatement());
				var filter = new WhereClauseColumnFilter(TableCache, ResolveStatementTable(), true);
				if (filter.Modify(Parser))
				{
					ReplaceParser(Parser);
				}

				return;
			}

			// Reached only when non-key WHERE columns are allowed. This is the only place the
			// strategy and usesColumnExpressions get decided.
			insertMode = DetermineInsertMode(GetMetadata(), Parser.GetStatement());
		}

		public override bool ApplyRewrites() => base.ApplyRewrites();

		public override void NormalizeStatement(SqlParser parser)
		{
			base.NormalizeStatement(parser);
		}

		/// <summary>
		/// An UPDATE with a SELECT source always runs as parsed; DetermineInsertMode returns 0 for
		/// it.
		/// </summary>
		protected internal override bool HasInsertSelect()
		{
			return Parser != null && Parser.GetUpdate() != null && Parser.GetUpdate().GetSelect() != null;
		}

		protected internal override SqlTable GetSelectTable()
		{
			if (Parser != null && Parser.GetUpdate() != null && Parser.GetUpdate().GetSelect() != null)
			{
				return Parser.GetUpdate().GetSelect().GetTable();
			}
			return null;
		}

		/// <summary>
		/// True when either check succeeds: the BatchOperationMode option checked against
		/// "General", or the statement's bulk keywords checked against "BULK_UPDATE".
		/// </summary>
		protected internal override bool IsBulkInsertMode()
		{
			return StringUtil2.ch("General", Connection.GetOptionString(DbOptions.BatchOperationMode)) || StringUtil2.cY(Connection.GetBulkOperationKeywords(Parser.GetStatement()), "BULK_UPDATE");
		}

		/// <summary>
		/// Builds one statement that copies staged rows into the target: the SET column list with
		/// each key column appended in brackets is used both as the target list and as the SELECT
		/// list over the temp table built from Table. Because the same text serves both lists, the
		/// staging table's column names must match it. For example, SET a with key id gives UPDATE
		/// T (a, [id]) (SELECT a, [id] FROM temp).
		/// </summary>
		protected internal override string BuildInsertSelectSql(SqlCollection<SqlColumn> columns, ColumnInfo[] keyColumns)
		{
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			string strTmp = sqlBuilder.BuildColumns(columns);
			TextBuilder builder = new TextBuilder(strTmp);
			foreach (var columnInfo in keyColumns)
			{
				builder.oS(", [").oS(columnInfo.GetColumnName()).oS("]");
			}
			strTmp = builder.ToString();
			builder.n(0);
			string text = sqlBuilder.BuildTable(Table);
			builder.oS("UPDATE ").oS(text).oS(" (").oS(strTmp).oS(") (SELECT ").oS(strTmp).oS(" FROM ").oS(sqlBuilder.BuildTable(SqlUtilities.BuildTempTable(Table))).oS(")");
			return builder.ToString();
		}

		/// <summary>
		/// Returns 0 (run as parsed), 1 (bulk staging) or 2 (one UPDATE per key). Because the
		/// "General" batch check comes before IsBulkInsertMode, and that method repeats the same
		/// check, mode 1 only arises from the BULK_UPDATE keyword.
		/// </summary>
		protected internal override int DetermineInsertMode(IDataMetadata metadata, SqlStatement statement)
		{
			if (Table == null || StringUtil2.ge(Table.GetName()))
				return 0;

			if (HasInsertSelect())
				return 0;

			// When updates without a key are allowed, the keyed path is kept only for a WHERE that
			// contains an IN (SELECT ...). That happens only when subqueries are not already
			// allowed through.
			if (Connection.GetBoolOptionFor(DbOptions.AllowUpdatesWithoutKey, false))
			{
				if (Connection.GetBoolOptionFor(DbOptions.AllowUpdateWithSubQuery, true))
				{
					return 0;
				}

				if (Parser.GetStatement() == null || Parser.GetStatement().GetCriteria() == null)
				{
					return 0;
				}

				if (!ContainsSubSelect(Parser.GetStatement().GetCriteria()))
				{
					return 0;
				}
			}

			IQueryEvaluationResult canExecuteCUD = Connection.GetQueryEvaluation().CanExecuteCUD(new SQLQuery(Parser, ParseMode, null, null));
			// A statement the evaluator runs whole as a create, update or delete is left to run as
			// parsed.
			if (canExecuteCUD.GetResultInfo() == ResultInfo.Complete)
				return 0;

			SqlUpdateStatement update = Parser.GetUpdate();
			if (update != null)
			{
				var columns = update.GetColumns();
				if (columns != null)
				{
					for (int i = 0; i < columns.Size(); i++)
					{
						SqlExpression expr = columns.Get(i).GetValueExpr();
						if (expr is SqlGeneralColumn || expr is SqlFormulaColumn)
						{
							usesColumnExpressions = true;
							break;
						}
					}
				}
			}

			// The first list collects the key columns; the second collects the non-key columns
			// flagged by ValidInWhereKey. IsKeyOnlyCriteria compares the WHERE columns against
			// both lists.
			SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
			SqlCollection<SqlColumn> sqlColumns2 = new SqlCollection<SqlColumn>();
			ColumnInfo[] array = LoadColumnMetadata(metadata);
			foreach (ColumnInfo columnInfo in array)
			{
				string columnName = columnInfo.GetColumnName();
				bool isValid = StringUtil2.cS(columnInfo.GetExtraInfo(ValidInWhereKey), false);
				if (columnInfo.GetIsKey())
				{
					sqlColumns.Add(new SqlGeneralColumn(columnName, columnName));
				}
				else if (isValid)
				{
					sqlColumns2.Add(new SqlGeneralColumn(columnName, columnName));
				}
			}

			SqlConditionNode criteria = statement.GetCriteria();
			// A WHERE made only of ANDed equalities on the full key runs as parsed, but only after
			// EnsureKeyedCriteria has validated it against the cached table metadata. SET
			// expressions that use columns always force a keyed path.
			if (!usesColumnExpressions && IsKeyOnlyCriteria(criteria, sqlColumns, sqlColumns2))
			{
				if (TableCache == null)
				{
					TableCache = Connection.Prepare(Parser.GetStatement());
				}

				EnsureKeyedCriteria(Parser.GetUpdate(), TableCache);
				return 0;
			}

			// Example: with BatchOperationMode "General" the result is 2; with BULK_UPDATE only,
			// it is 1; with neither, it is 2.
			if (StringUtil2.ch("General", Connection.GetOptionString(DbOptions.BatchOperationMode)))
				return 2;
			if (IsBulkInsertMode())
				return 1;
			return 2;
		}

		/// <summary>
		/// Walks SqlCondition nodes into both operands, right side first. A SqlCriteria leaf counts
		/// only if it is a SqlConditionInSelect, and null or any other node yields false.
		/// </summary>
		private bool ContainsSubSelect(SqlExpression expression)
		{
			if (expression is SqlCriteria)
			{
				if (expression is SqlConditionInSelect)
					return true;
			}
			else if (expression is SqlCondition)
			{
				SqlCondition sqlCondition = (SqlCondition)expression;
				if (ContainsSubSelect(sqlCondition.GetRight()))
				{
					return true;
				}

				if (ContainsSubSelect(sqlCondition.GetLeft()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The batch flag code is computed lazily and cached. A computed value of 0 looks
		/// uncomputed, so it is fetched again on each call.
		/// </summary>
		protected internal override int GetNullValueCode()
		{
			if (nullValueCode == 0)
				nullValueCode = BatchValidator.GetBatchFlags(Connection, 2);
			return nullValueCode;
		}

		/// <summary>
		/// Builds the UPDATE from the parsed statement with the given SET columns and its criteria
		/// cleared. Callers append their own " WHERE " with per-row key predicates.
		/// </summary>
		protected internal virtual string BuildUpdateSql(SqlCollection<SqlColumn> columns)
		{
			SqlUpdateStatement update = GetParser().GetUpdate();
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			sqlBuilder.SetUpdateStatement(update);
			sqlBuilder.SetUpdateColumns(columns);
			sqlBuilder.SetCriteria(null);
			return sqlBuilder.Build();
		}

		/// <summary>
		/// Builds SELECT columns FROM (the UPDATE's FROM clause when it has entries, else Table)
		/// WHERE the original criteria. With no criteria it selects every row. An empty column list
		/// throws, because the keyed paths cannot work without a key.
		/// </summary>
		protected internal virtual string BuildKeySelectSql(SqlCollection<SqlColumn> columns)
		{
			if (columns.Size() == 0)
				throw new Exception("This update, delete or upsert operation requires a primary key.");

			SqlConditionNode criteria = GetParser().GetStatement().GetCriteria();
			var sqlSelectStatement = new SqlSelectStatement(null);
			sqlSelectStatement.SetColumns(columns);

			var sqlUpdateStatement = Parser.GetUpdate();
			if (sqlUpdateStatement != null && sqlUpdateStatement.GetFromClause() != null && sqlUpdateStatement.GetFromClause().Size() > 0)
			{
				sqlSelectStatement.SetTables(sqlUpdateStatement.GetFromClause());
			}
			else
			{
				sqlSelectStatement.SetTable(Table);
			}

			if (criteria != null)
			{
				sqlSelectStatement.SetCriteria(criteria);
			}

			var sqlBuilder = SqlBuilder.CreateBuilder();
			sqlBuilder.SetStatement(sqlSelectStatement);

			return sqlBuilder.Build();
		}

		/// <summary>
		/// A WHERE of the form key IN (literal list) is answered in memory. Anything else runs the
		/// key SELECT with the statement's own parameters.
		/// </summary>
		private IResultSet SelectKeyRows()
		{
			IResultSet iResultSet = CreateInListResultSet(Parser.GetStatement());
			if (iResultSet != null)
			{
				return iResultSet;
			}
			return ExecuteParsedQuery(BuildKeySelectParser(), Parameters);
		}

		/// <summary>
		/// Result columns come in two groups. First come the column or formula SET values, in SET
		/// order, with literal SET values skipped. Then come the key columns, each qualified by the
		/// table that FindTableForColumn locates. A key whose table is not found throws.
		/// </summary>
		private IResultSet SelectKeyAndValueRows()
		{
			SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
			SqlCollection<SqlColumn> columns = Parser.GetStatement().GetColumns();
			for (int i = 0; i < columns.Size(); i++)
			{
				SqlExpression valueExpr = columns.Get(i).GetValueExpr();
				if (valueExpr is SqlGeneralColumn)
				{
					sqlColumns.Add((SqlGeneralColumn)valueExpr);
				}
				else if (valueExpr is SqlFormulaColumn)
				{
					sqlColumns.Add((SqlFormulaColumn)valueExpr);
				}
			}

			foreach (var columnInfo in LoadColumnMetadata(GetMetadata()))
			{
				var columnName = columnInfo.GetColumnName();
				if (columnInfo.GetIsKey())
				{
					var sqlTable = FindTableForColumn(columnInfo);
					if (sqlTable == null)
					{
						throw ErrorFactory2.d("Update", "The table [{0}] does not exist.", new object[]{columnInfo.GetTableName()});
					}

					sqlColumns.Add(new SqlGeneralColumn(sqlTable, columnName, columnName));
				}
			}

			var sql = BuildKeySelectSql(sqlColumns);
			return ExecuteParsedQuery(SqlParser.Parse(sql), Parameters);
		}

		/// <summary>
		/// Searches each FROM-clause entry and its joins when a FROM clause exists, otherwise only
		/// Table. It returns null when nothing matches.
		/// </summary>
		private SqlTable FindTableForColumn(ColumnInfo column)
		{
			SqlCollection<SqlTable> fromClause = Parser.GetUpdate().GetFromClause();
			if (fromClause != null && fromClause.Size() > 0)
			{
				for (int i = 0; i < fromClause.Size(); i++)
				{
					SqlTable sqlTable = FindTableInJoin(fromClause.Get(i), column);
					if (sqlTable != null)
					{
						return sqlTable;
					}
				}
			}
			else
			{
				return FindTableInJoin(Table, column);
			}
			return null;
		}

		/// <summary>
		/// Depth-first search: the table itself by name, then its join target, then its nested
		/// join. The first match wins.
		/// </summary>
		private SqlTable FindTableInJoin(SqlTable table, ColumnInfo column)
		{
			if (table == null)
				return null;
			if (StringUtil2.ch(table.GetName(), column.GetTableName()))
			{
				return table;
			}

			var join = table.GetJoin();
			SqlTable sqlTable;
			if (join != null && join.GetTable() != null)
			{
				sqlTable = FindTableInJoin(join.GetTable(), column);
				if (sqlTable != null)
				{
					return sqlTable;
				}
			}

			if (table.GetNestedJoin() != null)
			{
				sqlTable = FindTableInJoin(table.GetNestedJoin(), column);
				if (sqlTable != null)
				{
					return sqlTable;
				}
			}

			return null;
		}

		/// <summary>
		/// Handles only a single-key table whose WHERE is one IN comparison on that key with an
		/// expression list. Each list element becomes one row holding its value as a string, and
		/// each element must be a SqlValueExpression or the foreach cast throws. Otherwise null is
		/// returned and SelectKeyRows runs a real SELECT.
		/// </summary>
		private IResultSet CreateInListResultSet(SqlStatement statement)
		{
			ColumnInfoCollection keyColumns = new ColumnInfoCollection();
			var array = LoadColumnMetadata(GetMetadata());
			foreach (var columnInfo in array)
			{
				if (columnInfo.GetIsKey())
				{
					keyColumns.Q(columnInfo);
				}
			}

			QueryResultSet resultSet = null;
			var rows = new ItemList<DataRow2>();
			var criteria = statement.GetCriteria();
			if (criteria != null && criteria is SqlCriteria && ((SqlCriteria)criteria).GetLeft() is SqlGeneralColumn && ((SqlCriteria)criteria).GetOperator() == ComparisonType.IN)
			{
				var sqlCriteria = (SqlCriteria)criteria;
				SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)sqlCriteria.GetLeft();
				if (keyColumns.a() == 1 && sqlGeneralColumn.GetColumnName().Equals(keyColumns.Y(0).GetColumnName()))
				{
					SqlExpression right = sqlCriteria.GetRight();
					if (right is SqlExpressionList)
					{
						foreach (SqlValueExpression sqlValueExpression in ((SqlExpressionList)right).GetExprList())
						{
							var row = SessionFactory.CreateSession();
							row.pU(sqlGeneralColumn.GetColumnName(), sqlValueExpression.GetParameterValueAsString());
							rows.Add(row);
						}
					}
				}
			}

			if (rows.CM() > 0)
			{
				// The rows get a synthetic SELECT of the key column over a table named "dummy",
				// with every table column registered under that name as metadata.
				var columnsByTable = new TypedHashtable<string, ColumnInfoCollection>();
				columnsByTable.Put("dummy", new ColumnInfoCollection(array));
				var columnInfo2 = keyColumns.GetColumn(0);
				SqlStatement sqlStatement = new SqlSelectStatement(null);
				SqlTable table = new SqlTable("dummy");
				sqlStatement.SetTable(table);
				SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
				var sqlColumn = new SqlGeneralColumn(table, columnInfo2.GetColumnName());
				sqlColumns.Add(sqlColumn);
				sqlStatement.SetColumns(sqlColumns);
				resultSet = new QueryResultSet(Connection, sqlStatement, rows);
				resultSet.Initialize(columnsByTable);
			}
			return resultSet;
		}

		/// <summary>
		/// Key columns are unqualified here, unlike SelectKeyAndValueRows, and only key values are
		/// selected.
		/// </summary>
		private SqlParser BuildKeySelectParser()
		{
			SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
			foreach (var columnInfo in LoadColumnMetadata(GetMetadata()))
			{
				var columnName = columnInfo.GetColumnName();
				if (columnInfo.GetIsKey())
				{
					sqlColumns.Add(new SqlGeneralColumn(columnName, columnName));
				}
			}

			return SqlParser.Parse(BuildKeySelectSql(sqlColumns));
		}

		/// <summary>
		/// Skips statements with a SELECT source and any statement other than UPDATE or DELETE.
		/// Otherwise it throws DialectErrors.f(405) when there is no WHERE, when the cached table
		/// has no key column, or when any key column fails the per-column check on the cached
		/// collection. The lookup uses the lower-cased table name.
		/// </summary>
		private static void EnsureKeyedCriteria(SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> tableColumns)
		{
			if (statement == null || tableColumns == null)
				return;

			var flag = statement is SqlUpdateStatement && ((SqlUpdateStatement)statement).GetSelect() != null;
			var flag2 = statement is SqlDeleteStatement && ((SqlDeleteStatement)statement).GetSelect() != null;

			if (flag || flag2)
				return;

			if (statement is SqlUpdateStatement || statement is SqlDeleteStatement)
			{
				var columns = tableColumns.Get(statement.GetTableName().ToLower());

				if (statement.GetCriteria() != null)
				{
					var num = 0;
					var flag3 = true;
					for (var i = 0; i < columns.a(); i++)
					{
						if (columns.IsKeyAt(i))
						{
							num++;
							var str3 = columns.GetColumnName2(i);
							if (!columns.m(str3))
							{
								flag3 = false;
								break;
							}
						}
					}

					if (num == 0 || !flag3)
					{
						throw DialectErrors.f(405);
					}
				}
				else
				{
					throw DialectErrors.f(405);
				}
			}
		}

		/// <summary>
		/// Checks each SET column against the cached metadata of the lower-cased target table.
		/// UPDATE ... SELECT statements and tables absent from the cache are not checked.
		/// </summary>
		private static void CheckReadOnlyColumns(ProviderConnection2 connection, SqlUpdateStatement update, TypedHashtable<string, ColumnInfoCollection> tableColumns)
		{
			if (update == null || tableColumns == null)
				return;

			if (update.GetSelect() != null)
				return;

			var columns = tableColumns.Get(update.GetTableName().ToLower());
			if (columns != null)
			{
				foreach (var sqlColumn in update.GetColumns())
				{
					SqlStatementExecutor.CheckReadOnlyColumn(connection, sqlColumn, columns);
				}
			}
		}

		/// <summary>
		/// Every SqlCondition node in the tree must use op; leaves always pass. For example, a=1
		/// AND (b=2 OR c=3) fails for And.
		/// </summary>
		private static bool UsesOnlyLogicalOperator(SqlExpression expression, SqlLogicalOperator op)
		{
			if (expression is SqlCondition)
			{
				var sqlCondition = (SqlCondition)expression;
				if (sqlCondition.GetLogicOp() != op)
				{
					return false;
				}

				if (!UsesOnlyLogicalOperator(sqlCondition.GetLeft(), op) || !UsesOnlyLogicalOperator(sqlCondition.GetRight(), op))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Every SqlCriteria leaf must use the given comparison, and combining nodes only recurse.
		/// For example, a=1 AND b&gt;2 fails for EQUAL.
		/// </summary>
		private static bool UsesOnlyComparison(SqlExpression expression, ComparisonType comparison)
		{
			if (expression is SqlCondition)
			{
				var sqlCondition = (SqlCondition)expression;
				if (!UsesOnlyComparison(sqlCondition.GetLeft(), comparison) || !UsesOnlyComparison(sqlCondition.GetRight(), comparison))
				{
					return false;
				}
			}
			else if (expression is SqlCriteria && ((SqlCriteria)expression).GetOperator() != comparison)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// True when the WHERE is ANDed equalities whose distinct column names, compared
		/// case-insensitively, are exactly all key columns plus any ValidInWhere columns. With no
		/// key columns it is true once the operator checks pass. Example with key id and flagged
		/// status: id=1 AND status='x' gives 2 names = 1+1, true; id=1 AND name='y' gives 2 ≠ 1+0,
		/// false.
		/// </summary>
		private bool IsKeyOnlyCriteria(SqlConditionNode criteria, SqlCollection<SqlColumn> keyColumns, SqlCollection<SqlColumn> whereColumns)
		{
			if (!UsesOnlyLogicalOperator(criteria, SqlLogicalOperator.And))
				return false;

			if (!UsesOnlyComparison(criteria, EvdeFen.Sql.ComparisonType.EQUAL))
				return false;

			if (keyColumns.Size() == 0)
				return true;

			var conditionColumns = ConditionColumnCollector.CollectConditionColumns(criteria);
			if (conditionColumns == null || conditionColumns.CM() == 0)
			{
				return false;
			}
			var columnsByName = new TypedHashtable<string, SqlColumn>();
			using (var enumerator = conditionColumns.i())
			{
				while (enumerator.MoveNext())
				{
					SqlColumn current = enumerator.Current;
					var columnName  = current.GetColumnName();
					// Names are lower-cased into a map, so repeated predicates on one column, such
					// as id=1 AND id=2, count once.
					columnsByName.Put(columnName.ToLower(), current);
				}
			}
			foreach (var sqlColumn in keyColumns)
			{
				if (!columnsByName.ContainsKey(sqlColumn.GetColumnName().ToLower()))
				{
					return false;
				}
			}

			int num = 0;
			foreach (var sqlColumn in whereColumns)
			{
				if (columnsByName.ContainsKey(sqlColumn.GetColumnName().ToLower()))
				{
					num++;
				}
			}

			return keyColumns.Size() + num == columnsByName.GetCount();
		}

		/// <summary>
		/// Collects the non-key table columns named in SET, in table-column order, and separately
		/// the key columns. The two are combined into the array used to create the staging table.
		/// </summary>
		private ColumnInfo[] GetUpdateTableColumns(SqlCollection<SqlColumn> columns, ColumnInfo[] tableColumns)
		{
			var updateColumns = new ItemList<ColumnInfo>();
			var keyColumns = new ItemList<ColumnInfo>();
			foreach (var columnInfo in tableColumns)
			{
				if (columnInfo.GetIsKey())
				{
					keyColumns.Add(columnInfo);
				}
				else if (columns != null)
				{
					foreach (var sqlColumn in columns)
					{
						if (StringHelper.n(sqlColumn.GetColumnName(), columnInfo.GetColumnName()))
						{
							updateColumns.Add(columnInfo);
							break;
						}
					}
				}
			}

			updateColumns.H(keyColumns);
			return updateColumns.f(typeof(ColumnInfo));
		}

		/// <summary>
		/// Builds the per-row value prefix for staging. Each SET column adds a formatted literal,
		/// its null-policy value when the value is SQL NULL, or the text "NULL" when nothing
		/// evaluates. Each is indexed by its lower-cased name. Key names follow unlowered at the
		/// next indexes; their values are appended per row. Example: SET a=5, b=NULL, key id gives
		/// [fmt(5), policy(null)] with a→0, b→1, id→2.
		/// </summary>
		private void FillRowTemplate(SqlCollection<SqlColumn> columns, ColumnInfo[] keyColumns, SynchronizedHashtable columnIndexes, ObjectList values)
		{
			int num = 0;
			if (columns != null)
			{
				var converter = Connection.GetNamingRules();

				foreach (var sqlColumn in columns)
				{
					var sqlValue = sqlColumn.EvaluateValue();
					if (sqlValue != null)
					{
						if (SqlValueType.NULL == sqlValue.GetValueType())
						{
							values.Add(BatchValidator.ApplyNullPolicy(null, GetNullValueCode()));
						}
						else
						{
							values.Add(converter.FormatObject(sqlValue.GetOriginalValue()));
						}
					}
					else
					{
						values.Add("NULL");
					}
					columnIndexes.Put(sqlColumn.GetColumnName().ToLower(), num++);
				}
			}

			if (keyColumns != null)
			{
				foreach (var columnInfo in keyColumns)
				{
					columnIndexes.Put(columnInfo.GetColumnName(), num++);
				}
			}
		}

		/// <summary>
		/// Like FillRowTemplate, but it writes literals into pre-sized slots at their SET position
		/// and leaves the slots of column or formula values empty for each row to fill. Example:
		/// SET a=b+1, c=7, key id gives slots [empty, fmt(7), empty] with a→0, c→1, id→2.
		/// </summary>
		private void FillRowTemplateSlots(SqlCollection<SqlColumn> columns, ColumnInfo[] keyColumns, SynchronizedHashtable columnIndexes, ObjectList values)
		{
			int num = 0;
			if (columns != null)
			{
				var converter = Connection.GetNamingRules();
				for (int i = 0; i < columns.Size(); i++)
				{
					var sqlColumn = columns.Get(i);
					columnIndexes.Put(sqlColumn.GetColumnName().ToLower(), num++);
					if (!(sqlColumn.GetValueExpr() is SqlGeneralColumn) && !(sqlColumn.GetValueExpr() is SqlFormulaColumn))
					{
						var sqlValue = sqlColumn.EvaluateValue();
						if (sqlValue != null)
						{
							if (SqlValueType.NULL == sqlValue.GetValueType())
							{
								values.ReplaceAt(i, BatchValidator.ApplyNullPolicy(null, GetNullValueCode()));
							}
							else
							{
								values.ReplaceAt(i, converter.FormatObject(sqlValue.GetOriginalValue()));
							}
						}
						else
						{
							values.ReplaceAt(i, "NULL");
						}
					}
				}
			}

			if (keyColumns != null)
			{
				foreach (var columnInfo in keyColumns)
				{
					columnIndexes.Put(columnInfo.GetColumnName(), num++);
				}
			}
		}

		/// <summary>
		/// Drops SET columns whose name matches a key column. It returns null when the input is
		/// null or nothing remains, so a SET touching only keys yields null.
		/// </summary>
		private SqlCollection<SqlColumn> ExcludeKeyColumns(SqlCollection<SqlColumn> columns, ColumnInfo[] tableColumns)
		{
			if (columns == null)
			{
				return null;
			}

			SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
			foreach (var sqlColumn in columns)
			{
				var columnName = sqlColumn.GetColumnName();
				bool flag = false;
				foreach (var columnInfo in tableColumns)
				{
					flag = (columnInfo.GetIsKey() && StringHelper.n(columnName, columnInfo.GetColumnName()));
					if (flag)
						break;
				}
				if (!flag)
				{
					sqlColumns.Add(sqlColumn);
				}
			}

			if (sqlColumns.Size() != 0)
			{
				return sqlColumns;
			}
			return null;
		}

		/// <summary>
		/// Stages each key row as a clone of the literal template followed by the formatted key
		/// values. Zero rows return an empty result, one row is updated directly, and more rows go
		/// through one insert-select. The finally drops and resets the staging table on every exit,
		/// including the early returns.
		/// </summary>
		private IResultSet UpdateWithValues(IResultSet keyRows)
		{
			var updateTable = Connection.GetSettings();
			try
			{
				var columns  = keyRows.GetMetadata();

				SqlCollection<SqlColumn> sqlColumns;
				if (Connection.GetBoolOptionFor(DbOptions.AllowUpdateKeys, false))
				{
					sqlColumns = GetParser().GetStatement().GetColumns();
				}
				else
				{
					sqlColumns = ExcludeKeyColumns(GetParser().GetStatement().GetColumns(), columns);
				}

				var array = GetUpdateTableColumns(sqlColumns, Connection.GetColumns(Table.GetCatalog(), Table.GetSchema(), Table.GetName()));

				SqlBuilder.CreateBuilder();

				updateTable.CreateBulkTable(Table, array);

				var converter = Connection.GetNamingRules();
				var columnIndexes = new SynchronizedHashtable();
				var template = new ObjectList();

				FillRowTemplate(sqlColumns, columns, columnIndexes, template);

				ItemList<object> rowValues = new ItemList<object>();
				var num = 0;
				while (keyRows.Next())
				{
					rowValues.Clear();
					DataRow2 row = SessionFactory.CreateSession();
					row.SetDirty(true);

					var values = (ObjectList)template.Clone();
					for (var i = 0; i < keyRows.GetColumnCount(); i++)
					{
						var value = keyRows.GetValue(i);
						rowValues.Add(value);

						var value2 = converter.FormatObject(value);
						values.Add(value2);
					}

					row.SetAttributes(columnIndexes);
					row.SetValues(values);

					updateTable.InsertRows(Table, row);
					num++;
				}

				if (num == 0)
				{
					return new ResultSetBuilder(Connection, null).ApplyLimit(0).GetResultSet();
				}

				if (num == 1)
				{
					updateTable.DropTable(Table);
					// keyRows is already past its only row, so that row reaches the per-row update
					// only through rowValues.
					return UpdateRowsByKey(keyRows, rowValues);
				}
				return base.ExecuteAndSumRows(SqlParser.Parse(BuildInsertSelectSql(sqlColumns, columns)), null);
			}
			finally
			{
				updateTable.DropTable(Table);
				updateTable.Reset();
			}
		}

		/// <summary>
		/// Same flow as UpdateWithValues, except each result value goes into the next empty
		/// template slot. Because expression values precede keys in the rows, they fill the
		/// expression slots in SET order, then the key slots. Example: slots [empty, fmt(7), empty]
		/// with row (11, 4) become [11, fmt(7), 4] after formatting and the null policy.
		/// </summary>
		private IResultSet UpdateWithColumnValues(IResultSet rows)
		{
			BulkRowsTable updateTable = Connection.GetSettings();
			try
			{
				var columns = Connection.GetColumns(Table.GetCatalog(), Table.GetSchema(), Table.GetName());
				var keyColumns = GetKeyColumns(columns);

				SqlCollection<SqlColumn> sqlColumns;
				if (Connection.GetBoolOptionFor(DbOptions.AllowUpdateKeys, false))
				{
					sqlColumns = GetParser().GetStatement().GetColumns();
				}
				else
				{
					sqlColumns = ExcludeKeyColumns(GetParser().GetStatement().GetColumns(), keyColumns);
				}

				var array = GetUpdateTableColumns(sqlColumns, columns);

				updateTable.CreateBulkTable(Table, array);

				var converter = Connection.GetNamingRules();
				var columnIndexes = new SynchronizedHashtable();
				var template = new ObjectList();
				template.Resize(sqlColumns.Size() + keyColumns.Length);

				FillRowTemplateSlots(sqlColumns, keyColumns, columnIndexes, template);

				var rowValues = new ItemList<object>();
				var num = 0;
				while (rows.Next())
				{
					rowValues.Clear();
					var row = SessionFactory.CreateSession();
					row.SetDirty(true);
					var values = (ObjectList)template.Clone();
					var slot = 0;
					for (var i = 0; i < rows.GetColumnCount(); i++)
					{
						var value = rows.GetValue(i);
						rowValues.Add(value);

						var value2 = converter.FormatObject(value);
						var value3 = values.Fetch(slot);
						while (value3 != null)
						{
							slot++;
							value3 = values.Fetch(slot);
						}
						values.ReplaceAt(slot, BatchValidator.ApplyNullPolicy(value2, GetNullValueCode()));
						slot++;
					}
					row.SetAttributes(columnIndexes);
					row.SetValues(values);

					updateTable.InsertRows(Table, row);
					num++;
				}

				if (num == 0)
				{
					return new ResultSetBuilder(Connection, null).ApplyLimit(0).GetResultSet();
				}

				if (num == 1)
				{
					updateTable.DropTable(Table);
					return UpdateRowsWithColumnValues(rows, rowValues);
				}
				return base.ExecuteAndSumRows(SqlParser.Parse(BuildInsertSelectSql(sqlColumns, keyColumns)), null);
			}
			finally
			{
				updateTable.DropTable(Table);
				updateTable.Reset();
			}
		}

		/// <summary>
		/// Returns the key columns in table-metadata order; the staging and per-row paths use this
		/// order for key slots and predicates.
		/// </summary>
		private ColumnInfo[] GetKeyColumns(ColumnInfo[] columns)
		{
			ColumnInfoCollection keyColumns = new ColumnInfoCollection();
			for (var i = 0; i < columns.Length; i++)
			{
				var columnInfo = columns[i];
				if (columnInfo.GetIsKey())
				{
					keyColumns.Q(columnInfo);
				}
			}

			return keyColumns.ToArray();
		}

		private IResultSet UpdateRowsByKey(IResultSet keyRows, ItemList<object> firstRow)
		{
			var columns = keyRows.GetMetadata();
			SqlCollection<SqlColumn> sqlColumns;
			if (Connection.GetBoolOptionFor(DbOptions.AllowUpdateKeys, false))
			{
				sqlColumns = Parser.GetStatement().GetColumns();
			}
			else
			{
				sqlColumns = ExcludeKeyColumns(GetParser().GetStatement().GetColumns(), columns);
			}

			var sql = BuildUpdateSql(sqlColumns);
			var num = 0;
			var queryParameters = Parameters;
			var rows = new ItemList<object[]>();
			if (firstRow != null && firstRow.CM() > 0)
			{
				rows.Add(firstRow.n());
			}

			while (keyRows.Next())
			{
				var array = new object[columns.Length];
				for (var i = 0; i < columns.Length; i++)
				{
					array[i] = keyRows.GetValue(i);
				}

				rows.Add(array);
			}

			for (var i = 0; i < rows.CM(); i++)
			{
				var where = new TextBuilder(sql).oS(" WHERE ");
				var queryParameterCollection = new QueryParameterCollection();
				foreach (var queryParameter in queryParameters)
				{
					queryParameterCollection.Add(queryParameter);
				}

				// Numbering restarts for every row because each row gets a fresh parameter
				// collection holding copies of the statement's own parameters.
				var paramIndex = queryParameters.Size() + 1;
				var array2 = rows.hx(i);
				for (var j = 0; j < keyRows.GetColumnCount(); j++)
				{
					var obj = array2[j];
					if (j > 0)
					{
						where.oS(" AND ");
					}

					if (!StringUtil2.ge(columns[j].GetTableName()))
					{
						where.oS("[").oS(QuoteHelper.d(columns[j].GetTableName(), "[", "]")).oS("].");
					}

					where.oS("[").oS(QuoteHelper.d(columns[j].GetColumnName(), "[", "]")).oS("]");
					if (obj == null)
					{
						where.oS(" IS NULL");
					}
					else
					{
						var num3 = paramIndex++;
						var value = num3.ToString();
						var item = new QueryParameter(value, columns[j].GetDataType(), obj);
						queryParameterCollection.Add(item);
						where.oS("=").oS("@" + value);
					}
				}

				var text = where.ToString();
				IResultSet resultSet = null;
				try
				{
					resultSet = ExecuteParsedQuery(SqlParser.Parse(text), queryParameterCollection);
					num += resultSet.GetRowsAffected();
				}
				finally
				{
					if (resultSet != null)
						resultSet.Close();
				}
			}

			return new ResultSetBuilder(Connection, null).ApplyLimit(num).GetResultSet();
		}

		private IResultSet UpdateRowsWithColumnValues(IResultSet keyRows, ItemList<object> firstRow)
		{
			var columns = Connection.GetColumns(Table.GetCatalog(), Table.GetSchema(), Table.GetName());
			var keyColumns = GetKeyColumns(columns);

			SqlCollection<SqlColumn> sqlColumns;
			if (Connection.GetBoolOptionFor(DbOptions.AllowUpdateKeys, false))
			{
				sqlColumns = Parser.GetStatement().GetColumns();
			}
			else
			{
				sqlColumns = ExcludeKeyColumns(GetParser().GetStatement().GetColumns(), keyColumns);
			}

			var tableColumns = new ColumnInfoCollection(columns);
			var columnInfos = new ColumnInfoCollection();
			var queryParameters = Parameters;
			var paramCounter = queryParameters.Size() + 1;
			var sqlColumns2 = new SqlCollection<SqlColumn>();

			for (var j = 0; j < sqlColumns.Size(); j++)
			{
				var sqlColumn = sqlColumns.Get(j);
				if (sqlColumn.GetValueExpr() is SqlGeneralColumn || sqlColumn.GetValueExpr() is SqlFormulaColumn)
				{
					var sqlColumn2 = new SqlValueExpression("@" + paramCounter, null);
					paramCounter++;
					var sqlColumn3 = new SqlGeneralColumn(sqlColumn.GetTable(), sqlColumn.GetColumnName(), sqlColumn.GetAlias(), sqlColumn2, sqlColumn.HasAlias());
					sqlColumns2.Add(sqlColumn3);
					// Each rewritten target must exist in the table metadata, since its data type
					// types the parameter bound per row.
					var num2 = tableColumns.IndexOfColumn(sqlColumn.GetColumnName(), sqlColumn.GetColumnName());
					if (num2 == -1)
					{
						throw ErrorFactory2.d("The column [{0}] does not exist.", sqlColumn.GetColumnName(), new object[0]);
					}
					columnInfos.Q(tableColumns.Y(num2));
				}
				else
				{
					sqlColumns2.Add(sqlColumn);
				}
			}

			var sqlBuilder = SqlBuilder.CreateBuilder();
			var sqlUpdateStatement = new SqlUpdateStatement(null);
			sqlUpdateStatement.SetTable(Table);
			sqlUpdateStatement.SetColumns(sqlColumns2);
			var sql = sqlBuilder.Build(sqlUpdateStatement);

			// columnInfos now lists the rewritten targets and then the keys, matching the column
			// order of each selected row.
			for (var j = 0; j < keyColumns.Length; j++)
			{
				columnInfos.Q(keyColumns[j]);
			}

			var num3 = 0;
			var rows = new ItemList<object[]>();
			if (firstRow != null && firstRow.CM() > 0)
			{
				rows.Add(firstRow.n());
			}

			while (keyRows.Next())
			{
				var array = new object[keyRows.GetMetadata().Length];
				for (var j = 0; j < keyRows.GetMetadata().Length; j++)
				{
					array[j] = keyRows.GetValue(j);
				}

				rows.Add(array);
			}

			for (var j = 0; j < rows.CM(); j++)
			{
				var where = new TextBuilder(sql).oS(" WHERE ");
				var queryParameterCollection = new QueryParameterCollection();
				foreach (var queryParameter in queryParameters)
				{
					queryParameterCollection.Add(queryParameter);
				}

				var paramIndex = queryParameters.Size() + 1;
				// The count of rewritten expression parameters, equal to the number of leading row
				// values bound before the key predicates start.
				var num2 = paramCounter - queryParameters.Size() - 1;
				var array2 = rows.hx(j);

				int i2;
				for (i2 = 0; i2 < num2; i2++)
				{
					var paramValue = array2[i2];
					var num4 = paramIndex++;
					var queryParameter = new QueryParameter(num4.ToString(), columnInfos.Y(i2).GetDataType(), paramValue);
					queryParameterCollection.Add(queryParameter);
				}

				for (; i2 < keyRows.GetColumnCount(); i2++)
				{
					var obj = array2[i2];
					// The first key predicate sits at index num2 and gets no leading AND.
					if (i2 > num2)
					{
						where.oS(" AND ");
					}

					if (!StringUtil2.ge(columnInfos.Y(i2).GetTableName()))
					{
						where.oS("[").oS(QuoteHelper.d(columnInfos.Y(i2).GetTableName(), "[", "]")).oS("].");
					}

					where.oS("[").oS(QuoteHelper.d(columnInfos.Y(i2).GetColumnName(), "[", "]")).oS("]");
					if (obj == null)
					{
						where.oS(" IS NULL");
					}
					else
					{
						var num4 = paramIndex++;
						var value = num4.ToString();
						var item = new QueryParameter(value, columnInfos.Y(i2).GetDataType(), obj);
						queryParameterCollection.Add(item);
						where.oS("=").oS("@" + value);
					}
				}

				var text = where.ToString();
				IResultSet resultSet = null;
				try
				{
					resultSet = ExecuteParsedQuery(SqlParser.Parse(text), queryParameterCollection);
					num3 += resultSet.GetRowsAffected();
				}
				finally
				{
					if (resultSet != null)
						resultSet.Close();
				}
			}
			return new ResultSetBuilder(Connection, null).ApplyLimit(num3).GetResultSet();
		}
	}
}
