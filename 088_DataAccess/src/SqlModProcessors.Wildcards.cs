/*
 * Expands SELECT-list wildcards into explicit column lists by three routes. ExpandSelect and
 * ExpandStatement rebuild the statement from table metadata held in a name-keyed cache. They walk
 * FROM tables, joins, derived queries, cross applies, unions and top-level EXISTS or IN
 * subqueries; ExpandTable fills an alias-to-columns map and an order list, which ExpandQuery then
 * splices in place of each wildcard. RemoveWildcards instead matches wildcards against the
 * metadata of an already fetched result set. ApplyMetaFilter runs ScopedWildcardModifier, which
 * asks a StatementAnalyzer to bind each wildcard and uses a sub-query analyzer while visiting
 * nested queries.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	sealed class WildcardExpander
	{
		/// <summary>
		/// Table filter handed to SqlUtilities.GetTables when an unqualified wildcard is split per
		/// table. Pivot parts are refused and no part is unwound. Each accepted part is rebuilt
		/// from only the name, alias, nested join or query that its part type needs.
		/// </summary>
		private sealed class TableMatcher : ITableMatch
		{
			public SqlTable Create(SqlTable table, TablePartType partType)
			{
				if (TablePartType.SimpleTable == partType) {
					return new SqlTable(table.GetName(), table.GetAlias());
				}
				if (TablePartType.NestedJoin == partType) {
					return new SqlTable(table.GetAlias(), table.GetNestedJoin());
				}
				if (TablePartType.NestedQuery == partType) {
					return new SqlTable(table.GetQuery(), table.GetAlias());
				}
				// Any part type not tested above falls back to the name-and-alias form used for a
				// simple table.
				return new SqlTable(table.GetName(), table.GetAlias());
			}
			
			public bool Accept(SqlTable table, TablePartType partType)
			{
				return partType != TablePartType.Pivot;
			}
			
			public bool Unwind(SqlTable table, TablePartType partType)
			{
				return false;
			}
			
		}
		/// <summary>
		/// Visitor that replaces each wildcard in a visited collection with the columns the
		/// analyzer binds for it. The analyzer field is swapped while a sub-query is visited, so
		/// columns bind against the statement that encloses them.
		/// </summary>
		private sealed class ScopedWildcardModifier : SqlModifier
		{
			private StatementAnalyzer analyzer;
			/// <summary>
			/// One collector is reused for every wildcard, so it is emptied after each use;
			/// otherwise columns from one wildcard would carry into the next.
			/// </summary>
			private WildcardExpander.ColumnCollector collector;
			public ScopedWildcardModifier(StatementAnalyzer analyzer)
			{
				this.analyzer = analyzer;
				this.collector = new WildcardExpander.ColumnCollector();
			}
			/// <summary>
			/// Rebuilds the collection only when something changed: if no item was replaced and
			/// none was a wildcard, the original instance is returned. Items whose visit yields
			/// null are dropped. For a wildcard the visited result is discarded and the analyzer
			/// runs on the original item, so [id, t.*] with t holding a and b becomes [id, t.a,
			/// t.b].
			/// </summary>
			protected override SqlCollection<V> Visit<V>(SqlCollection<V> items)
			{
				SqlCollection<V> sqlCollection = new SqlCollection<V>();
				bool flag = false;
				foreach (V current in items) {
					V v = this._visit<V>(current);
					if ((object)current != (object)v) {
						flag = true;
					}
					if (current is SqlWildcardColumn) {
						flag = true;
						this.analyzer.AnalyzeColumn((SqlColumn)((object)current), this.collector);
						foreach (SqlColumn current2 in this.collector.GetColumns()) {
							sqlCollection.Add((V)((object)current2));
						}
						this.collector.ClearColumns();
					} else if (v != null) {
						sqlCollection.Add(v);
					}
				}
				if (!flag) {
					return items;
				}
				return sqlCollection;
			}
			protected override SqlColumn Visit(SqlColumn column)
			{
				// A scalar sub-query gets its own cloned analyzer pointed at the inner query. The
				// outer analyzer is restored afterwards so later columns of the outer select
				// resolve against the outer statement again.
				if (column is SqlSubQueryColumn) {
					SqlSubQueryExpression expr = (SqlSubQueryExpression)((SqlSubQueryColumn)column).GetExpr();
					StatementAnalyzer previous = this.analyzer;
					this.analyzer = this.analyzer.CloneForSubQuery();
					this.analyzer.SetStatement(expr.GetQuery());
					SqlColumn result = base.Visit(column);
					this.analyzer = previous;
					return result;
				}
				return base.Visit(column);
			}
			protected override SqlTable Visit(SqlTable table)
			{
				// Derived tables use the same swap-and-restore as scalar sub-queries, so wildcards
				// inside them bind to the inner FROM list.
				if (table.IsNestedQueryTable()) {
					StatementAnalyzer previous = this.analyzer;
					this.analyzer = this.analyzer.CloneForSubQuery();
					this.analyzer.SetStatement(table.GetQuery());
					SqlTable result = base.Visit(table);
					this.analyzer = previous;
					return result;
				}
				return base.Visit(table);
			}
			protected override bool Modify(SqlStatement statement)
			{
				// The analyzer is given the top statement before traversal starts, because every
				// binding made during base.Modify resolves against it.
				this.analyzer.SetStatement(statement);
				return base.Modify(statement);
			}
		}
		/// <summary>
		/// Binder that only gathers the columns produced for one wildcard; ScopedWildcardModifier
		/// reads them and then clears them.
		/// </summary>
		private sealed class ColumnCollector : IColumnBinder
		{
			private SqlCollection<SqlColumn> columns;
			public ColumnCollector()
			{
				this.columns = new SqlCollection<SqlColumn>();
			}
			public void ClearColumns()
			{
				this.columns.Clear();
			}
			public SqlCollection<SqlColumn> GetColumns()
			{
				return this.columns;
			}
			public void BindColumn(ColumnMetaInfoProvider provider, SqlTable table, SqlColumn column, ColumnInfo info)
			{
				// Columns flagged IsPseudoColumn or marked hidden never appear in the expanded
				// list.
				if (StringUtil.Iq(info.GetExtraInfo("IsPseudoColumn"), "true") || info.GetIsHidden()) {
					return;
				}
				this.columns.Add(new SqlGeneralColumn(table, info.GetColumnName()));
			}
			/// <summary>
			/// Value bindings are ignored; only BindColumn contributes columns.
			/// </summary>
			public void BindValue(ColumnMetaInfoProvider provider, SqlTable table, SqlColumn column, ProviderException error, bool[] handled)
			{
			}
		}
		/// <summary>
		/// Returns the parser unchanged when there is no executor. Otherwise the modifier runs on a
		/// clone rather than on the passed parser. NormalizeNames is set only when the connection's
		/// SupportMetaQueryFilter option is on, and that option defaults to false.
		/// </summary>
		public static SqlParser ApplyMetaFilter(SqlParser parser, QueryExecutor executor)
		{
			if (executor == null) {
				return parser;
			}
			StatementAnalyzer analyzer = new StatementAnalyzer(executor.Connection, null);
			if (executor.Connection.GetBoolOption(DbOptions.SupportMetaQueryFilter, false)) {
				analyzer.SetFlags(StatementAnalyzer.AnalysisFlags.NormalizeNames);
			}
			WildcardExpander.ScopedWildcardModifier modifier = new WildcardExpander.ScopedWildcardModifier(analyzer);
			SqlParser sqlParser = (SqlParser)parser.Clone();
			modifier.Modify(sqlParser);
			return sqlParser;
		}
		/// <summary>
		/// A new SELECT-typed parser is built only when expansion returned a different statement
		/// object; otherwise the same parser instance comes back.
		/// </summary>
		public static SqlParser RemoveWildcards(SqlParser parser, IResultSet resultSet)
		{
			SqlQueryStatement sqlQueryStatement = WildcardExpander.ExpandFromResultSet(parser.GetSelect(), resultSet);
			if (sqlQueryStatement != parser.GetSelect()) {
				return new SqlParser(parser.GetOriginal(), sqlQueryStatement, StatementType.SELECT);
			}
			return parser;
		}
		/// <summary>
		/// Walks a copy of the select list with an index that advances only past settled entries.
		/// An unqualified * is replaced in place by one qualified wildcard per table without
		/// advancing, so [*, x] over tables a and b becomes [a.*, b.*, x] and processing resumes at
		/// a.*. A qualified wildcard is replaced by the result-set columns whose table alias, or
		/// table name when there is no alias, passes StringUtil.Iq against the wildcard table's
		/// alias.
		/// </summary>
		private static SqlQueryStatement ExpandFromResultSet(SqlQueryStatement statement, IResultSet resultSet)
		{
			if (statement == null || !WildcardExpander.HasWildcards(statement)) {
				return statement;
			}
			// A union is resolved by expanding its left branch alone, and that expanded select
			// replaces the whole union in the result.
			if (statement is SqlSelectUnionStatement) {
				return WildcardExpander.ExpandFromResultSet(((SqlSelectUnionStatement)statement).GetLeft(), resultSet);
			}
			SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement;
			SqlCollection<SqlColumn> columns = sqlSelectStatement.GetColumns();
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			foreach (SqlColumn current in columns) {
				sqlCollection.Add(current);
			}
			int count = sqlCollection.Size();
			// Explicit columns seen so far. A metadata column whose alias-or-name matches one of
			// these is treated as already listed and is not added again.
			ItemList2<SqlColumn> explicitColumns = new ItemList2<SqlColumn>();
			int i = 0;
			while (i < count) {
				SqlColumn sqlColumn = sqlCollection.Get(i);
				if (!(sqlColumn is SqlWildcardColumn)) {
					explicitColumns.Add(sqlColumn);
					i++;
				} else {
					if (sqlColumn.GetTable() == null) {
						SqlCollection<SqlTable> tables = SqlUtilities.GetTables(sqlSelectStatement, new WildcardExpander.TableMatcher());
						sqlCollection.RemoveAt(i);
						count--;
						for (int j = 0; j < tables.Size(); j++) {
							sqlCollection.Add(i + j, new SqlWildcardColumn(tables.Get(j)));
							count++;
						}
					} else {
						SqlTable table = sqlColumn.GetTable();
						ItemList2<ColumnInfo> matchedColumns = new ItemList2<ColumnInfo>();
						foreach (ColumnInfo current2 in resultSet.GetMetadata()) {
							string text = table.GetAlias();
							string text2 = (current2.GetTableAlias() != null) ? current2.GetTableAlias() : current2.GetTableName();
							if (StringUtil.Iq(text, text2)) {
								bool flag = false;
								// Searched from the newest explicit column backwards. On the first
								// match, that explicit column is passed to explicitColumns.i and
								// the metadata column is skipped.
								for (int k = explicitColumns.tG() - 1; k >= 0; k--) {
									SqlColumn sqlColumn2 = explicitColumns.yG(k);
									string text3 = (sqlColumn2.GetAlias() != null) ? sqlColumn2.GetAlias() : sqlColumn2.GetColumnName();
									string text4 = (current2.GetColumnAlias() != null) ? current2.GetColumnAlias() : current2.GetColumnName();
									if (StringUtil.Iq(text3, text4)) {
										explicitColumns.i(k);
										flag = true;
										break;
									}
								}
								// Also skips a metadata column whose alias-or-name repeats one
								// already matched for this wildcard, so repeated names in the
								// metadata produce one column.
								if (!flag) {
									using (ItemEnumerator<ColumnInfo> enumerator = matchedColumns.i()) {
										while (enumerator.MoveNext()) {
											ColumnInfo columnInfo = enumerator.Current;
											string text6 = (columnInfo.GetColumnAlias() != null) ? columnInfo.GetColumnAlias() : columnInfo.GetColumnName();
											string text7 = (current2.GetColumnAlias() != null) ? current2.GetColumnAlias() : current2.GetColumnName();
											if (StringUtil.Iq(text6, text7)) {
												flag = true;
												break;
											}
										}
									}
								}
								if (!flag) {
									matchedColumns.Add(current2);
								}
							}
						}
						// With no matching metadata the wildcard stays and the index moves on.
						// Otherwise the wildcard is replaced by one column per match, named by
						// column alias when present, and the index jumps past all of them so they
						// are not processed again.
						if (matchedColumns.tG() == 0) {
							i++;
						} else {
							sqlCollection.RemoveAt(i);
							count--;
							for (int l = 0; l < matchedColumns.tG(); l++) {
								ColumnInfo columnInfo2 = matchedColumns.yG(l);
								sqlCollection.Add(i + l, new SqlGeneralColumn(table, (columnInfo2.GetColumnAlias() != null) ? columnInfo2.GetColumnAlias() : columnInfo2.GetColumnName()));
								count++;
							}
							i += matchedColumns.tG();
						}
					}
				}
			}
			// The rebuilt select reuses every other clause and the option of the source; only the
			// column list differs.
			SqlSelectStatement sqlSelectStatement2 = new SqlSelectStatement(sqlCollection, sqlSelectStatement.GetHavingClause(), sqlSelectStatement.GetCriteria(), sqlSelectStatement.GetOrderBy(), sqlSelectStatement.GetGroupBy(), sqlSelectStatement.GetEachGroupBy(), sqlSelectStatement.GetTables(), sqlSelectStatement.GetParameterList(), sqlSelectStatement.GetFromLast(), sqlSelectStatement.GetLimitExpr(), sqlSelectStatement.GetOffsetExpr(), sqlSelectStatement.IsDistinct(), sqlSelectStatement.GetDialectProcessor());
			sqlSelectStatement2.SetOption(sqlSelectStatement.GetOption());
			return sqlSelectStatement2;
		}
		public static SqlParser ExpandStatement(SqlParser parser, KeyValueMap<string, ColumnInfoCollection> tableCache, QueryExecutor executor)
		{
			return WildcardExpander.ExpandSelect(parser, tableCache, executor, true);
		}
		/// <summary>
		/// Keeps the parser's own statement type. The given parser is returned when there is no
		/// select or nothing to expand.
		/// </summary>
		public static SqlParser ExpandSelect(SqlParser parser, KeyValueMap<string, ColumnInfoCollection> tableCache, QueryExecutor executor, bool excludePseudoColumns)
		{
			if (parser.GetSelect() != null && WildcardExpander.HasWildcards(parser.GetSelect())) {
				SqlQueryStatement sqlQueryStatement = WildcardExpander.ExpandQuery(parser.GetSelect(), tableCache, executor, excludePseudoColumns);
				return new SqlParser(parser.GetOriginal(), sqlQueryStatement, parser.GetStatementType());
			}
			return parser;
		}
		/// <summary>
		/// Reports wildcards anywhere expansion can reach. That covers an asterisk select, a
		/// derived table in the FROM join chain, a WHERE or HAVING that is itself an EXISTS or
		/// IN-select, and either branch of a union.
		/// </summary>
		private static bool HasWildcards(SqlQueryStatement statement)
		{
			return (statement is SqlSelectStatement && WildcardExpander.SelectHasWildcards((SqlSelectStatement)statement)) || (statement is SqlSelectUnionStatement && (WildcardExpander.HasWildcards(((SqlSelectUnionStatement)statement).GetLeft()) || WildcardExpander.HasWildcards(((SqlSelectUnionStatement)statement).GetRight())));
		}
		private static bool SelectHasWildcards(SqlSelectStatement statement)
		{
			return statement.IsAsteriskQuery() || WildcardExpander.TableHasWildcards(statement.GetTable()) || WildcardExpander.ConditionHasWildcards(statement.GetCriteria()) || WildcardExpander.ConditionHasWildcards(statement.GetHavingClause());
		}
		/// <summary>
		/// Checks the first table's derived query, then each table along its join chain; each
		/// joined table is checked recursively.
		/// </summary>
		private static bool TableHasWildcards(SqlTable table)
		{
			bool result = false;
			if (table != null) {
				if (table.IsNestedQueryTable()) {
					result = WildcardExpander.HasWildcards(table.GetQuery());
				}
				if (!result) {
					while (table.HasJoin()) {
						SqlTable joinedTable = table.GetJoin().GetTable();
						result = WildcardExpander.TableHasWildcards(joinedTable);
						if (result) {
							break;
						}
						table = joinedTable;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Only a condition that is itself EXISTS or IN-select is looked into; any other condition
		/// reports no wildcards.
		/// </summary>
		private static bool ConditionHasWildcards(SqlConditionNode condition)
		{
			bool result = false;
			if (condition is SqlConditionExists) {
				result = WildcardExpander.HasWildcards(((SqlConditionExists)condition).GetSubQuery());
			} else if (condition is SqlConditionInSelect) {
				result = WildcardExpander.HasWildcards(((SqlConditionInSelect)condition).GetRightQuery());
			}
			return result;
		}
		/// <summary>
		/// Records the columns each table contributes into tableColumns, keyed by the StringUtil.av
		/// form of its alias, and appends that key to tableOrder so unqualified wildcards can list
		/// tables in FROM order. Returns the table rebuilt with its expanded derived query and
		/// join. Tables absent from the cache add nothing, so wildcards on them stay unexpanded.
		/// </summary>
		private static SqlTable ExpandTable(SqlTable source, KeyValueMap<string, ColumnInfoCollection> tableCache, QueryExecutor executor, KeyValueMap<string, SqlCollection<SqlColumn>> tableColumns, ItemList2<string> tableOrder, bool excludePseudoColumns)
		{
			SqlTable sqlTable = source;
			if (source.IsNestedQueryTable()) {
				SqlQueryStatement sqlQueryStatement = source.GetQuery();
				// The derived query is expanded first so its column list is explicit. Each of its
				// output columns then becomes the outer alias qualified by the column's alias.
				sqlQueryStatement = WildcardExpander.ExpandQuery(sqlQueryStatement, tableCache, executor, excludePseudoColumns);
				string text = StringUtil.av(source.GetAlias());
				SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
				foreach (SqlColumn current in sqlQueryStatement.GetColumns()) {
					SqlTable table = new SqlTable(sqlTable.GetAlias());
					sqlCollection.Add(new SqlGeneralColumn(table, current.GetAlias()));
				}
				tableOrder.Add(text);
				tableColumns.x(text, sqlCollection);
				sqlTable = new SqlTable((string)null, (string)null, source.GetName(), source.GetAlias(), source.GetJoin(), source.GetNestedJoin(), sqlQueryStatement, source.GetTableValueFunction(), source.GetCrossApply(), source.GetPivot());
			} else if (source.IsNestedJoinTable()) {
				// A nested join only adds its tables' columns to the maps; the returned table is
				// not used, so the nested join stays as written.
				WildcardExpander.ExpandTable(source.GetNestedJoin(), tableCache, executor, tableColumns, tableOrder, excludePseudoColumns);
			} else {
				string text2 = StringUtil.av(source.GetName());
				if (tableCache == null && executor != null) {
					tableCache = executor.GetTableCache();
				}
				if (tableCache != null && tableCache.ContainsKey(text2)) {
					ColumnInfoCollection sqm = tableCache.J(text2);
					SqlCollection<SqlColumn> sqlCollection2 = new SqlCollection<SqlColumn>();
					for (int i = 0; i < sqm.GetCount().Length; i++) {
						// The qualifier starts as the cached InternalTableName or, when that is
						// empty, GetItem(i). If that fails StringUtil.Iq against the table name,
						// the source name is used instead, and an alias overrides both.
						string text3 = sqm.GetExtraInfo3(i, "InternalTableName");
						if (!excludePseudoColumns || !StringUtil.Iq(sqm.GetExtraInfo3(i, "IsPseudoColumn"), "true")) {
							if (StringUtil.IsNullOrEmpty(text3)) {
								text3 = sqm.GetItem(i);
							}
							if (!StringUtil.Iq(text3, text2)) {
								text3 = source.GetName();
							}
							if (source.HasAlias()) {
								text3 = source.GetAlias();
							}
							SqlGeneralColumn sqlGeneralColumn = new SqlGeneralColumn(new SqlTable(text3), sqm.E(i));
							sqlCollection2.Add(sqlGeneralColumn);
						}
					}
					tableOrder.Add(StringUtil.av(source.GetAlias()));
					tableColumns.x(StringUtil.av(source.GetAlias()), sqlCollection2);
					// Cross-apply pseudo-tables are registered after their base table, so they
					// follow it in tableOrder.
					WildcardExpander.AddCrossApplyColumns(source, tableColumns, tableOrder);
				}
			}
			if (source.HasJoin()) {
				SqlJoin sqlJoin = source.GetJoin();
				SqlTable joinedTable = sqlJoin.GetTable();
				// The join side is collected into separate maps and merged afterwards. A key
				// already present keeps its first columns, so a repeated alias is not listed
				// twice.
				KeyValueMap<string, SqlCollection<SqlColumn>> joinColumns = new KeyValueMap<string, SqlCollection<SqlColumn>>();
				ItemList2<string> joinOrder = new ItemList2<string>();
				SqlTable expandedJoin = WildcardExpander.ExpandTable(joinedTable, tableCache, executor, joinColumns, joinOrder, excludePseudoColumns);
				sqlJoin = new SqlJoin(sqlJoin.GetJoinType(), expandedJoin, sqlJoin.GetCondition(), sqlJoin.IsEach(), sqlJoin.HasOuter());
				// Rebuilt around the expanded join from sqlTable, which may already be the rebuilt
				// derived-table form.
				sqlTable = new SqlTable(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), sqlTable.GetAlias(), sqlJoin, sqlTable.GetNestedJoin(), sqlTable.GetQuery(), sqlTable.GetTableValueFunction(), sqlTable.GetCrossApply(), sqlTable.GetPivot());
				if (joinColumns.f() > 0) {
					using (ItemEnumerator<string> enumerator = joinOrder.i()) {
						while (enumerator.MoveNext()) {
							string current = enumerator.Current;
							SqlCollection<SqlColumn> sqlCollection3 = joinColumns.J(current);
							if (!tableColumns.ContainsKey(current)) {
								tableColumns.x(current, sqlCollection3);
								tableOrder.Add(current);
							}
						}
					}
				}
			}
			return sqlTable;
		}
		/// <summary>
		/// Follows the chain of cross applies and registers each one's defined columns under its
		/// alias.
		/// </summary>
		private static void AddCrossApplyColumns(SqlTable table, KeyValueMap<string, SqlCollection<SqlColumn>> tableColumns, ItemList2<string> tableOrder)
		{
			for (SqlCrossApply sqlCrossApply = table.GetCrossApply(); sqlCrossApply != null; sqlCrossApply = sqlCrossApply.GetCrossApply()) {
				WildcardExpander.AddCrossApplyColumn(sqlCrossApply, tableColumns, tableOrder);
			}
		}
		private static void AddCrossApplyColumn(SqlCrossApply crossApply, KeyValueMap<string, SqlCollection<SqlColumn>> tableColumns, ItemList2<string> tableOrder)
		{
			SqlTable pseudoTable = crossApply.GetPseudoTable();
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			foreach (SqlColumnDefinition current in crossApply.GetColumnDefinitions()) {
				SqlColumn sqlColumn = new SqlGeneralColumn(pseudoTable, current.ColumnName);
				sqlCollection.Add(sqlColumn);
			}
			tableOrder.Add(StringUtil.av(crossApply.GetAlias()));
			tableColumns.x(StringUtil.av(crossApply.GetAlias()), sqlCollection);
		}
		/// <summary>
		/// For a select, every FROM table is expanded into tableColumns and tableOrder, then the
		/// select list is rebuilt. A qualified wildcard takes the columns stored under its alias or
		/// under the alias GetResolvedTable gives. An unqualified wildcard takes all tables'
		/// columns in tableOrder order, so SELECT * FROM a JOIN b lists a's columns, then b's. A
		/// wildcard with no stored columns is kept. Unions expand both branches and keep their
		/// union type.
		/// </summary>
		private static SqlQueryStatement ExpandQuery(SqlQueryStatement statement, KeyValueMap<string, ColumnInfoCollection> tableCache, QueryExecutor executor, bool excludePseudoColumns)
		{
			if (statement is SqlSelectStatement && WildcardExpander.HasWildcards(statement)) {
				SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement;
				SqlCollection<SqlColumn> columns = sqlSelectStatement.GetColumns();
				SqlConditionNode havingClause = sqlSelectStatement.GetHavingClause();
				SqlConditionNode criteria = sqlSelectStatement.GetCriteria();
				SqlCollection<SqlOrderSpec> orderBy = sqlSelectStatement.GetOrderBy();
				SqlCollection<SqlExpression> groupBy = sqlSelectStatement.GetGroupBy();
				SqlCollection<SqlTable> tables = sqlSelectStatement.GetTables();
				SqlCollection<SqlValueExpression> parameterList = sqlSelectStatement.GetParameterList();
				bool fromLast = sqlSelectStatement.GetFromLast();
				SqlExpression limitExpr = sqlSelectStatement.GetLimitExpr();
				SqlExpression offsetExpr = sqlSelectStatement.GetOffsetExpr();
				SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
				SqlCollection<SqlTable> sqlCollection2 = new SqlCollection<SqlTable>();
				KeyValueMap<string, SqlCollection<SqlColumn>> tableColumns = new KeyValueMap<string, SqlCollection<SqlColumn>>();
				ItemList2<string> tableOrder = new ItemList2<string>();
				if (tableCache == null && executor != null) {
					tableCache = executor.GetTableCache();
				}
				// When no cache is found, or tableCache.f() is not positive, the select comes back
				// unchanged even if it has wildcards.
				if (tableCache == null || tableCache.f() <= 0) {
					return statement;
				}
				foreach (SqlTable current in tables) {
					SqlTable sqlTable = WildcardExpander.ExpandTable(current, tableCache, executor, tableColumns, tableOrder, excludePseudoColumns);
					sqlCollection2.Add(sqlTable);
				}
				for (int i = 0; i < columns.Size(); i++) {
					SqlColumn sqlColumn = columns.Get(i);
					if (sqlColumn is SqlWildcardColumn) {
						SqlTable table = sqlColumn.GetTable();
						if (table != null) {
							string text = StringUtil.av(table.GetAlias());
							if (!tableColumns.ContainsKey(text)) {
								text = StringUtil.av(statement.GetResolvedTable(text).GetAlias());
							}
							if (tableColumns.ContainsKey(text)) {
								foreach (SqlColumn current2 in tableColumns.J(text)) {
									sqlCollection.Add(current2);
								}
							} else {
								sqlCollection.Add(sqlColumn);
							}
						} else if (tableColumns.f() > 0) {
							using (ItemEnumerator<string> enumerator = tableOrder.i()) {
								while (enumerator.MoveNext()) {
									string current3 = enumerator.Current;
									foreach (SqlColumn current4 in tableColumns.J(current3)) {
										sqlCollection.Add(current4);
									}
								}
							}
						} else {
							sqlCollection.Add(sqlColumn);
						}
					} else {
						sqlCollection.Add(sqlColumn);
					}
				}
				// Only a WHERE or HAVING that is directly an EXISTS or IN-select has its sub-query
				// expanded; any other condition is reused as is.
				if (criteria is SqlConditionExists) {
					criteria = new SqlConditionExists(WildcardExpander.ExpandQuery(((SqlConditionExists)criteria).GetSubQuery(), tableCache, executor, excludePseudoColumns));
				} else if (criteria is SqlConditionInSelect) {
					SqlConditionInSelect sqlConditionInSelect = (SqlConditionInSelect)criteria;
					criteria = new SqlConditionInSelect(sqlConditionInSelect.GetLeft(), WildcardExpander.ExpandQuery(sqlConditionInSelect.GetRightQuery(), tableCache, executor, excludePseudoColumns), sqlConditionInSelect.IsAll(), sqlConditionInSelect.GetOperator());
				}
				if (havingClause is SqlConditionExists) {
					havingClause = new SqlConditionExists(WildcardExpander.ExpandQuery(((SqlConditionExists)havingClause).GetSubQuery(), tableCache, executor, excludePseudoColumns));
				} else if (havingClause is SqlConditionInSelect) {
					SqlConditionInSelect sqlConditionInSelect = (SqlConditionInSelect)havingClause;
					havingClause = new SqlConditionInSelect(sqlConditionInSelect.GetLeft(), WildcardExpander.ExpandQuery(sqlConditionInSelect.GetRightQuery(), tableCache, executor, excludePseudoColumns), sqlConditionInSelect.IsAll(), sqlConditionInSelect.GetOperator());
				}
				SqlSelectStatement sqlSelectStatement2 = new SqlSelectStatement(sqlCollection, havingClause, criteria, orderBy, groupBy, sqlSelectStatement.GetEachGroupBy(), sqlCollection2, parameterList, fromLast, limitExpr, offsetExpr, statement.IsDistinct(), statement.GetDialectProcessor());
				sqlSelectStatement2.SetOption(sqlSelectStatement.GetOption());
				return sqlSelectStatement2;
			}
			if (statement is SqlSelectUnionStatement && WildcardExpander.HasWildcards(statement)) {
				SqlSelectUnionStatement sqlSelectUnionStatement = (SqlSelectUnionStatement)statement;
				SqlQueryStatement left = WildcardExpander.ExpandQuery(sqlSelectUnionStatement.GetLeft(), tableCache, executor, excludePseudoColumns);
				SqlQueryStatement right = WildcardExpander.ExpandQuery(sqlSelectUnionStatement.GetRight(), tableCache, executor, excludePseudoColumns);
				SqlSelectUnionStatement sqlSelectUnionStatement2 = new SqlSelectUnionStatement(left, sqlSelectUnionStatement.GetDialectProcessor());
				sqlSelectUnionStatement2.SetUnionType(sqlSelectUnionStatement.GetUnionType());
				sqlSelectUnionStatement2.SetRight(right);
				return sqlSelectUnionStatement2;
			}
			return statement;
		}
	}
	
	class NullUpdateColumnLister
	{
		public NullUpdateColumnLister()
		{
		}
		
		/// <summary>
		/// A column is listed when its value is a NULL literal, or a parameter whose expression is
		/// missing or has no bound value. For example, SET a = NULL, b = 1, c = ? with c unbound
		/// gives "a,c". Any statement other than an UPDATE yields an empty string.
		/// </summary>
		public string BuildNullColumnList(SqlStatement statement)
		{
			TextBuffer buffer = new TextBuffer(200);
			if (statement is SqlUpdateStatement) {
				foreach (SqlColumn current in ((SqlUpdateStatement)statement).GetColumns()) {
					bool flag = false;
					if (current.IsValueNull()) {
						flag = true;
					} else if (current.IsValueParameter()) {
						SqlValueExpression sqlValueExpression = (SqlValueExpression)current.GetValueExpr();
						if (sqlValueExpression == null || sqlValueExpression.GetParameterValue() == null) {
							flag = true;
						}
					}
					if (flag) {
						if (buffer.GetLength() > 0) {
							buffer.Append(",");
						}
						buffer.Append(current.GetColumnName());
					}
				}
			}
			return buffer.ToString();
		}
	}
}
