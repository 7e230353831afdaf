/*
 * Base for query rewriters that split one SELECT into several. RewriteQuery first runs a
 * CriteriaRewriter over a clone to gather column conditions into criteriaMap. The subclass then
 * fills columnValues and maxValueCount in ApplyFilters, and the query is expanded once per value
 * found for a listed column. Passthrough and non-SELECT queries return null, and the shared
 * collections are cleared in a finally block after each SELECT.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {

internal abstract class SqlQueryFilterBase : IQueryRewriter {
	protected internal IDataConnection connection;
	protected internal string tableName;

	public abstract void ApplyFilters();

	public SQLQuery[] RewriteQuery(ProviderConnection providerConnection, SQLQuery query) {
		if (providerConnection.IsQueryPassthrough()) {
			return null;
		}

		connection = providerConnection;
		SqlParser parser = query.GetQuery();
		SQLQuery[] result = null;

		if (parser.GetStatementType() == StatementType.SELECT) {
			tableName = parser.GetStatement().GetTableName().ToLower();
			try {
			// A clone is walked so that the collecting pass leaves alone the query expanded below.
			CollectCriteria((SqlParser) parser.Clone());
			ApplyFilters();

			ExpandQueries(query);

			if (rewrittenQueries.tG() > 0) {
				result = rewrittenQueries.T(typeof(SQLQuery));
			}

			} finally {
				rewrittenQueries.Clear();
				columnValues.Clear();
				criteriaMap.Clear();
			}
		}

		return result;
	}

	private void ExpandQueries(SQLQuery query) {
		SqlParser parser = query.GetQuery();

		// Only the first listed column that yields any IN values is expanded; the loop breaks
		// after it. With maxValueCount above zero, each collected item is placed inside an IN
		// list; otherwise each becomes an equality, as CriteriaRewriter does.
		if (HasColumnValues(tableName)) {
			SqlConditionNode criteria = parser.GetSelect().GetCriteria();
			if (criteria != null) {
				string[] columns = columnValues.J(tableName);
				foreach (string column in columns) {
					ItemList2<string> values = new ItemList2<string>();

					if (maxValueCount > 0) {
						ProviderHelpers.CollectBatchedInValues((SqlExpression) criteria, values, column, maxValueCount);
					} else {
						ProviderHelpers.CollectInValues((SqlExpression) criteria, values, column);
					}

					if (values.tG() > 0) {
						using (ItemEnumerator<string> enumerator = values.i()) {
							while (enumerator.MoveNext()) {
								string value = enumerator.Current;

								try {
									CriteriaRewriter rewriter = new CriteriaRewriter(column, value, maxValueCount);
									SqlParser rewritten = parser.CloneInternal();
									rewriter.Modify(rewritten);
									rewrittenQueries.Add(new SQLQuery(rewritten, 1));
								} catch (System.Exception ex) {
									throw new ProviderException("", StringUtil.sw(ex));
								}
							}
						}

						break;
					}
				}
			}
		}
	}

	private bool HasColumnValues(string table) {
		return columnValues.ContainsKey((object) table);
	}

	private void CollectCriteria(SqlParser parser) {
		CriteriaRewriter rewriter = new CriteriaRewriter(criteriaMap);
		try {
			rewriter.Modify(parser);
		} catch (System.Exception ex) {
			throw new ProviderException("", StringUtil.sw(ex));
		}
	}

	protected internal KeyValueMap<string, string[]> columnValues = new KeyValueMap<string, string[]>();
	protected internal KeyValueMap<string, ColumnFilter> criteriaMap = new KeyValueMap<string, ColumnFilter>();
	protected internal int maxValueCount = -1;
	private ItemList2<SQLQuery> rewrittenQueries = new ItemList2<SQLQuery>();
}
}
