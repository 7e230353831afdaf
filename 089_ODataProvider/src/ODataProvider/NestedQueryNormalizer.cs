/*
 * Flattens a SELECT whose FROM table, or whose joined tables, are nested queries by merging each
 * inner query's columns, filters, grouping, ordering and paging into the outer statement.
 * NormalizeStatement recurses through unions and normalizes subqueries first via
 * SubQueryTraverser. It then captures the outer clauses in a SelectParts, vets each candidate with
 * CheckNormalizationSupport, merges it with MergeNestedQuery and rewrites join conditions with
 * NestedQueryResolver. Last, it writes the parts back. An unsupported FROM subquery throws out of
 * NormalizeStatement. An unsupported joined subquery is recorded in jiw and skipped.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ODataProvider {
	internal sealed class NestedQueryNormalizer : SqlRewriterBase {
		public NestedQueryNormalizer(SqlRewriterBase parent, IList<Exception> errors) : base(parent, errors) {
		}

		public override void Rewrite(EvdeFen.Sql.SqlStatement s, EvdeFen.Sql.IDataMetadata m) { NormalizeStatement(s, m); }
public override void NormalizeStatement(SqlStatement sql, EvdeFen.Sql.IDataMetadata metadata) {
			if (sql is SqlQueryStatement) {
				if (sql is SqlSelectUnionStatement) {
					NormalizeStatement(
						((SqlSelectUnionStatement)sql).GetLeft(), metadata);
					NormalizeStatement(((SqlSelectUnionStatement)sql).GetRight(), metadata);
				} else {
					SqlQueryStatement sqlSelectStatement = (SqlQueryStatement)sql;
					// Inner subqueries are normalized before this one, so a nested query merged
					// below is already flattened. Their failures go into jiw.
					sqlSelectStatement.Accept(new SubQueryTraverser(this, jiw, metadata));
					SqlTable table = sqlSelectStatement.GetTable();
					if (table != null) {
						// Pivot tables are never merged.
						if (table.GetPivot() == null) {
							// MergeNestedQuery edits these parts in place, and they are written
							// back to the statement at the end.
							SelectParts selectParts = SelectParts.CaptureParts((SqlSelectStatement) sqlSelectStatement);

							if (table.IsNestedQueryTable()) {
								// This check runs before the placeholder table is set, because a
								// missing inner table is one of the conditions it tests.
								CheckNormalizationSupport(sqlSelectStatement, table.GetQuery());

								// MergeNestedQuery reads the inner table's catalog, schema and
								// name, so an inner query with no FROM gets a placeholder table.
								if (table.GetQuery().GetTable() == null) {
									table.GetQuery().SetTable(SqlTable.CreateBuilder("NO_TABLE_QUERY_TABLE").Build());
								}

								SqlTable  sqlTableC = MergeNestedQuery(selectParts, table.GetQuery(), table.GetAlias());

								// When the nested query is itself joined to further tables, the
								// merged table is put at the head of that join chain. Each join
								// condition is then rewritten so references to the nested query's
								// aliases become the inner expressions.
								if (table.HasJoin()) {
									// The resolver is built from the unmerged inner query and its
									// alias, so ON clauses resolve against the original select
									// list.
									NestedQueryResolver nestedResolver = new NestedQueryResolver(
										SqlTable.CreateNestedQueryBuilder(table.GetQuery())
											.SetAlias(table.GetAlias())
											.Build());
									table = ExpressionRewriter.H(
										sqlTableC, table.GetJoin().GetTable(), table.GetJoin().GetJoinType(), 
										table.GetJoin().HasOuter(), table.GetJoin().IsEach(),
										table.GetJoin().GetCondition());
									SqlTable sqlTableR = table;

									while (sqlTableR.HasJoin()) {
										SqlJoin sqlJoinW = sqlTableR.GetJoin();
										SqlConditionNode sqlConditionNodeT = 
											(SqlConditionNode)ExpressionRewriter.H(sqlJoinW.GetCondition(), null, nestedResolver);
										SqlJoin sqlJoinReplace = new SqlJoin(
											sqlJoinW.GetJoinType(), sqlJoinW.GetTable(),
											sqlConditionNodeT, sqlJoinW.IsEach(), sqlJoinW.HasOuter());
										// The join is replaced within the chain headed by table,
										// and the walk then moves on to the joined table.
										table = ExpressionRewriter.S(table, sqlJoinW, sqlJoinReplace);
										sqlTableR = sqlJoinW.GetTable();
									}
								} else {
									table = sqlTableC;
								}
							}

							// This walk visits every joined table, but only a nested query that
							// has no joins and no WHERE is merged into its join slot.
							SqlTable sqlTable = table;

							// 자식
							while (sqlTable.HasJoin()) {
								SqlJoin sqlJoinW = sqlTable.GetJoin();
								sqlTable = sqlJoinW.GetTable();

								if ((sqlTable.IsNestedQueryTable() && 
									!sqlJoinW.GetTable().GetQuery().IsJoinQuery()) && sqlJoinW.GetTable().GetQuery().GetCriteria() == null) {
									try {
										CheckNormalizationSupport(sqlSelectStatement, sqlJoinW.GetTable().GetQuery());
									} catch (Exception ex) {
										jiw.Add(ex);
										// sqlTable already points at this joined table, so
										// continuing moves on down the chain.
										continue;
									}

									SqlTable sqlTableC = MergeNestedQuery(
										selectParts,
										sqlTable.GetQuery(),
										sqlJoinW.GetTable().GetAlias());

									// The merged table takes over the joined table's own onward
									// join, so the chain stays connected.
									if (sqlTable.HasJoin()) {
										sqlTableC = ExpressionRewriter.H(sqlTableC,
											sqlTable.GetJoin().GetTable(),
											sqlTable.GetJoin().GetJoinType(),
											sqlTable.GetJoin().HasOuter(),
											sqlTable.GetJoin().IsEach(),
											sqlTable.GetJoin().GetCondition());
									}

									// The join's ON clause is resolved against this joined
									// subquery's select list and alias.
									NestedQueryResolver nestedResolver = new NestedQueryResolver(
										SqlTable.CreateNestedQueryBuilder(sqlTable.GetQuery())
										.SetAlias(sqlTable.GetAlias())
										.Build());
									SqlConditionNode sqlConditionNodeT =
										(SqlConditionNode)ExpressionRewriter.H(sqlJoinW.GetCondition(), null, nestedResolver);
									SqlJoin sqlJoinReplace = new SqlJoin(sqlJoinW.GetJoinType(), sqlTableC,
										sqlConditionNodeT, sqlJoinW.IsEach(), sqlJoinW.HasOuter());

									table = ExpressionRewriter.S(table, sqlJoinW, sqlJoinReplace);
								}
							}

							// Each captured part replaces the corresponding outer clause with its
							// merged form.
							sqlSelectStatement.SetTable(table);
							sqlSelectStatement.SetColumns(selectParts.Columns);
							((SqlSelectStatement)sqlSelectStatement).SetHavingClause(selectParts.HavingClause);
							sqlSelectStatement.SetCriteria(selectParts.Criteria);
							sqlSelectStatement.SetOrderBy(selectParts.OrderBy);
							((SqlSelectStatement)sqlSelectStatement).SetGroupByClause(selectParts.GroupBy, sqlSelectStatement.GetEachGroupBy());
							sqlSelectStatement.SetLimitExpr(selectParts.LimitExpr);
							sqlSelectStatement.SetOffsetExpr(selectParts.OffsetExpr);
						}
					}
				}
			}
		}

		/// <summary>
		/// Folds the inner query into parts and returns the table that takes the nested table's
		/// place. Outer items are translated through NestedQueryResolver, and inner items are
		/// rebased on the alias through BaseTableResolver. Criteria and HAVING are combined with
		/// ExpressionRewriter.B. The inner ORDER BY and GROUP BY are appended after the outer ones.
		/// Inner LIMIT and OFFSET replace the outer ones when present.
		/// </summary>
		private SqlTable MergeNestedQuery(SelectParts parts, SqlQueryStatement sqlSelectStatement, string alias) {
			// When CollectionUtils.j holds for the inner select list, the outer WHERE is moved
			// into HAVING and cleared. Only the inner WHERE then ends up in the merged criteria.
			if (CollectionUtils.j(sqlSelectStatement.GetColumns())) {
				parts.HavingClause = (SqlConditionNode)ExpressionRewriter.B(parts.HavingClause, parts.Criteria);
				parts.Criteria = null;
			}

			int iSize = parts.Columns.Size();
			NestedQueryResolver nestedResolver = new NestedQueryResolver(SqlTable.CreateNestedQueryBuilder(sqlSelectStatement).SetAlias(alias).Build());

			for (int i = 0; i < iSize; i++) {
				SqlColumn value = parts.Columns.Get(i);

				// Only columns that are unqualified or qualified by this alias can refer to the
				// inner select list. Set keeps each column at its position.
				if (!(value is SqlWildcardColumn) && (value.GetTable() == null || 
					StringUtil.TL(value.GetTable().GetAlias(), alias))) {
					SqlColumn value2 = (SqlColumn)ExpressionRewriter.H(value, null, nestedResolver);
					parts.Columns.Set(i, value2);
				}
			}

			BaseTableResolver baseResolver = new BaseTableResolver(SqlTable.CreateNestedQueryBuilder(sqlSelectStatement).SetAlias(alias).Build());
			// The outer filter is translated first and then combined with the inner filter rebased
			// on the alias.
			parts.Criteria = (SqlConditionNode)ExpressionRewriter.H(parts.Criteria, null, nestedResolver);
			parts.Criteria = (SqlConditionNode)ExpressionRewriter.B(parts.Criteria, ExpressionRewriter.H(sqlSelectStatement.GetCriteria(), null, baseResolver));
			parts.HavingClause = (SqlConditionNode)ExpressionRewriter.H(parts.HavingClause, null, nestedResolver);
			// The inner HAVING is rebased onto the alias and then combined.
			parts.HavingClause = (SqlConditionNode)ExpressionRewriter.B(parts.HavingClause, ExpressionRewriter.H(((SqlSelectStatement)sqlSelectStatement).GetHavingClause(), null, baseResolver));

			int j;

			for (j = 0; j < parts.OrderBy.Size(); j++) {
				SqlOrderSpec sqlOrderSpec = parts.OrderBy.Get(j);
				SqlExpression expr = sqlOrderSpec.GetExpr();

				if (expr is SqlGeneralColumn) {
					SqlColumn sqlColumn = (SqlColumn)ExpressionRewriter.H(expr, null, nestedResolver);

					// Reference inequality means the resolver replaced the item; unchanged sort
					// items stay as they were.
					if ((object)sqlColumn != (object)expr) {
						// A rewritten column that carries an alias is rebuilt through
						// ColumnRefBuilder.K with that alias and false before it is used as a sort
						// key.
						if (sqlColumn.HasAlias()) {
							sqlColumn = (SqlColumn)new ColumnRefBuilder().l(sqlColumn).K(sqlColumn.GetAlias(), false).P();
						}

						sqlOrderSpec = new SqlOrderSpec(
							sqlColumn, sqlOrderSpec.GetOrder(), 
							sqlOrderSpec.IsNullsFirst(), sqlOrderSpec.HasNulls());
						parts.OrderBy.Set(j, sqlOrderSpec);
					}
				}
			}

			// Inner sort keys come after outer ones. The support check lets at most one of the two
			// queries have ORDER BY, so only one side contributes.
			for (j = 0; j < sqlSelectStatement.GetOrderBy().Size(); j++) {
				SqlOrderSpec sqlOrderSpec = sqlSelectStatement.GetOrderBy().Get(j);
				SqlExpression sqlExpression3 = ExpressionRewriter.H(sqlOrderSpec.GetExpr(), null, baseResolver);

				if ((object)sqlExpression3 != (object)sqlOrderSpec.GetExpr()) {
					sqlOrderSpec = new SqlOrderSpec(sqlExpression3, 
						sqlOrderSpec.GetOrder(), sqlOrderSpec.IsNullsFirst(),
						sqlOrderSpec.HasNulls());
				}

				parts.OrderBy.Add(sqlOrderSpec);
			}

			for (j = 0; j < parts.GroupBy.Size(); j++) {
				SqlExpression sqlExpression4 = parts.GroupBy.Get(j);
				SqlExpression sqlExpression5 = ExpressionRewriter.H(sqlExpression4, null, nestedResolver);

				if ((object)sqlExpression5 != (object)sqlExpression4) {
					if (sqlExpression5 is SqlColumn && ((SqlColumn)sqlExpression5).HasAlias()) {	
						parts.GroupBy.Set(j, new ColumnRefBuilder().l(sqlExpression5).K(((SqlColumn)sqlExpression5).GetAlias(), false).P());
					} else {
						parts.GroupBy.Set(j, sqlExpression5);
					}
				}
			}

			foreach (SqlExpression groupBy in sqlSelectStatement.GetGroupBy()) {
				parts.GroupBy.Add(ExpressionRewriter.H( groupBy, null, baseResolver));
			}

			// Inner paging replaces outer paging. The support check rejects cases where both sides
			// page.
			if (sqlSelectStatement.GetLimitExpr() != null) {
				parts.LimitExpr = sqlSelectStatement.GetLimitExpr();
			}

			if (sqlSelectStatement.GetOffsetExpr() != null) {
				parts.OffsetExpr = sqlSelectStatement.GetOffsetExpr();
			}

			// With inner joins, the inner table is returned with its join chain as is. Otherwise a
			// copy of the inner table takes the outer alias with its join cleared.
			if (sqlSelectStatement.GetJoins().Size() > 0) {
				return sqlSelectStatement.GetTable();
			}

			return SqlTable.CreateBuilder(sqlSelectStatement.GetTable().GetCatalog(), sqlSelectStatement.GetTable().GetSchema(), sqlSelectStatement.GetTable().GetName()).
				SetAlias(alias).SetJoin(null).SetNestedJoin(sqlSelectStatement.GetTable().GetNestedJoin()).SetQuery(sqlSelectStatement.GetTable().GetQuery()).
				SetTableValueFunction(sqlSelectStatement.GetTable().GetTableValueFunction()).SetCrossApply(sqlSelectStatement.GetTable().GetCrossApply()).
				SetPivot(sqlSelectStatement.GetTable().GetPivot()).Build();
		}

		/// <summary>
		/// Merge rules for a plain SELECT. The inner select list must have no subquery column and
		/// must not refer to its own aliases when the parent groups. The inner query may page only
		/// when the parent is not a join query and parentIsPlain holds. When the parent has joins,
		/// the inner query may have no WHERE or HAVING.
		/// </summary>
		private static bool CanMergeSelect(SqlQueryStatement parentQuery, SqlQueryStatement query, bool parentIsPlain) {
			SqlSelectStatement sqlSelectStatement = (SqlSelectStatement) query;
			bool hasSubQueryColumn = false;

			foreach (SqlColumn sqlColumn in sqlSelectStatement.GetColumns()) {
				if (sqlColumn is SqlSubQueryColumn) {
					hasSubQueryColumn = true;
					break;
				}
			}

			bool groupsOnAlias = ReferencesColumnAlias(sqlSelectStatement.GetColumns()) && parentQuery.GetGroupBy().Size() > 0;
			bool hasPagingConflict = (sqlSelectStatement.GetLimitExpr() != null || 
				sqlSelectStatement.GetOffsetExpr() != null) && (parentQuery.IsJoinQuery() || !parentIsPlain);
			return (parentQuery.GetJoins().Size() == 0 || 
				(sqlSelectStatement.GetCriteria() == null && sqlSelectStatement.GetHavingClause() == null)) &&
				!hasPagingConflict && !hasSubQueryColumn && !groupsOnAlias;
		}

		/// <summary>
		/// Returns true when any formula column has an OVER clause; such inner queries are not
		/// merged.
		/// </summary>
		private static bool HasWindowFunction(SqlCollection<SqlColumn> columns) {
			foreach (SqlColumn column in columns) {
				if (column is SqlFormulaColumn && ((SqlFormulaColumn)column).GetOverClause() != null) {
					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// 서브쿼리 병합 처리 전 사전 지원 인지 점검
		/// </summary>
		private static void CheckNormalizationSupport(SqlQueryStatement parentQuery, SqlQueryStatement query) {			
			bool isSelect = query is SqlSelectStatement;
			bool parentCriteriaSupported = parentQuery.GetCriteria() == null || parentQuery.GetCriteria() is SqlConditionExists;
			bool noQueryJoins = query.GetJoins().Size() == 0;
			bool noParentJoins = !parentQuery.GetTable().HasJoin();
			bool joinsSupported = noQueryJoins || noParentJoins;
			// A side counts as plain when CollectionUtils.j is false for its columns and it has no
			// GROUP BY.
			bool parentIsPlain = !CollectionUtils.j(parentQuery.GetColumns()) && parentQuery.GetGroupBy().Size() == 0;
			bool queryIsPlain = !CollectionUtils.j(query.GetColumns()) && query.GetGroupBy().Size() == 0;
			bool noWindowFunctions = !HasWindowFunction(query.GetColumns());
			// An inner star is accepted only as the single column of a non-join query.
			bool asteriskSupported = !query.IsAsteriskQuery() || 
				(query.IsAsteriskQuery() && !query.IsJoinQuery() && query.GetColumns().Size() == 1);
			bool groupingSupported = false;
			bool singleTable = true;
			bool bothPaged = (parentQuery.GetOffsetExpr() != null || parentQuery.GetLimitExpr() != null) &&
				(query.GetOffsetExpr() != null || query.GetLimitExpr() != null);
			bool isDistinct = query.IsDistinct();
			// An inner query without a FROM can be merged only into an unjoined, plain parent
			// whose WHERE is empty or an EXISTS.
			bool hasSourceTable = query.GetTable() != null || noParentJoins & parentIsPlain & parentCriteriaSupported;

			if (query is SqlSelectStatement) {
				singleTable = ((SqlSelectStatement)query).GetTables().Size() <= 1;
			}

			// Grouping may sit on one side only. Both plain passes, and a grouped parent over a
			// plain inner query passes. A grouped inner query needs an unjoined parent whose WHERE
			// is empty or an EXISTS. Both grouped fails.
			if (parentIsPlain & queryIsPlain) {
				groupingSupported = true;
			} else if (parentIsPlain) {
				if (noParentJoins & parentCriteriaSupported) {
					groupingSupported = true;
				}
			} else if (queryIsPlain) {
				groupingSupported = true;
			}

			// At most one of the two queries may have ORDER BY.
			bool orderBySupported = parentQuery.GetOrderBy() == null || 
				parentQuery.GetOrderBy().Size() == 0 || query.GetOrderBy() == null || query.GetOrderBy().Size() == 0;

			// Every condition must hold. A union or any failed condition raises the normalization
			// error, which quotes the parent statement.
			if (!((!(query is SqlSelectUnionStatement) && CanMergeSelect(
				parentQuery, query, parentIsPlain) && isSelect && joinsSupported && 
				groupingSupported && !bothPaged && singleTable && !isDistinct && asteriskSupported && hasSourceTable && noWindowFunctions && orderBySupported))) {
				throw ErrorFactory3.A("Normalization No Support Exception", 
					"Normalization is not supported for the SQL statement '{0}'.", new
					object[] {
					parentQuery.ToString() });
			}
		}

		/// <summary>
		/// Collects the aliases in the select list and reports whether any column's expression
		/// refers to one of them.
		/// </summary>
		private static bool ReferencesColumnAlias(SqlCollection<SqlColumn> columns) {
			ItemList2<string> aliases = new ItemList2<string>();

			foreach (SqlColumn sqlColumn in columns) {
				if (sqlColumn.HasAlias()) {
					aliases.Add(sqlColumn.GetAlias());
				}
			}

			foreach (SqlColumn sqlColumn2 in columns) {
				if (ReferencesAlias(aliases, sqlColumn2)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Recurses through formula parameters and both sides of conditions and criteria; only
		/// general columns can produce a match.
		/// </summary>
		private static bool ReferencesAlias(ItemList2<string> aliases, SqlExpression sqlExpression) {
			if (sqlExpression is SqlFormulaColumn) {
				foreach (SqlExpression parameter in ((SqlFormulaColumn) sqlExpression).GetParameters()) {
					if (ReferencesAlias(aliases, parameter)) {
						return true;
					}
				}
			} else {
				if (sqlExpression is SqlCondition) {
					if (ReferencesAlias(aliases, ((SqlCondition) sqlExpression).GetLeft())) {
						return true;
					}

					if (ReferencesAlias(aliases, ((SqlCondition) sqlExpression).GetRight())) {
						return true;
					}
				} else {
					if (sqlExpression is SqlCriteria) {
						if (ReferencesAlias(aliases, ((SqlCriteria) sqlExpression).GetLeft())) {
							return true;
						}

						if (ReferencesAlias(aliases, ((SqlCriteria) sqlExpression).GetRight())) {
							return true;
						}
					} else {
						if (sqlExpression is SqlGeneralColumn) {
							SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn) sqlExpression;
							if (sqlGeneralColumn.HasAlias()) {
								return false;
							}

							using (ItemEnumerator<string> enumerator = aliases.A()) {
								while (enumerator.MoveNext()) {
									if (StringUtil.TL(enumerator.Current, sqlGeneralColumn.GetAlias())) {
										return true;
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Holds the outer statement's clauses while MergeNestedQuery edits them, so
		/// NormalizeStatement can write them all back together.
		/// </summary>
		private sealed class SelectParts
		{
			public static NestedQueryNormalizer.SelectParts CaptureParts(SqlSelectStatement statement)
			{
				return new NestedQueryNormalizer.SelectParts
				{
					Columns = statement.GetColumns(),
					GroupBy = statement.GetGroupBy(),
					OrderBy = statement.GetOrderBy(),
					Criteria = statement.GetCriteria(),
					HavingClause = statement.GetHavingClause(),
					LimitExpr = statement.GetLimitExpr(),
					OffsetExpr = statement.GetOffsetExpr()
				};
			}

			public SqlCollection<SqlColumn> Columns;

			public SqlConditionNode Criteria;

			public SqlCollection<SqlExpression> GroupBy;

			public SqlCollection<SqlOrderSpec> OrderBy;

			public SqlExpression LimitExpr;

			public SqlExpression OffsetExpr;

			public SqlConditionNode HavingClause;
		}
	}
}
