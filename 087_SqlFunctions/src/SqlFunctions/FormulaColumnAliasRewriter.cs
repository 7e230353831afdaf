/*
 * Gives formula columns that have no alias the generated aliases c1, c2 and so on. Apply skips
 * non-queries, recurses into union sides and runs a NestedQueryVisitor. It then rebuilds the
 * select's column list, keeping the original order.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/*
	 * Formats functions with default aliases.
	 *
	 */
	sealed class FormulaColumnAliasRewriter : ChainedNormalizer
	{
		public FormulaColumnAliasRewriter (ChainedNormalizer next, IList<Exception> errors) : base (next, errors)
		{
		}

		public override void Apply (SqlStatement statement, IDataMetadata metadata)
		{
			if (!(statement is SqlQueryStatement))
				return;
			if (statement is SqlSelectUnionStatement)
			{
				Apply(((SqlSelectUnionStatement) statement).GetLeft(), metadata);
				Apply(((SqlSelectUnionStatement) statement).GetRight(), metadata);
				return;
			}

			NestedQueryVisitor visitor = new NestedQueryVisitor(this, Errors, metadata);
			statement.Accept(visitor);

			SqlSelectStatement select = (SqlSelectStatement) statement;

			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			// Only unaliased formula columns are counted, so SELECT a, f(x), g(y) AS z, h(w) gives
			// f(x) the alias c1 and h(w) the alias c2.
			int aliasCount = 0;

			foreach (SqlColumn column in select.GetColumns())
			{
				if (column.HasAlias())
				{
					columns.Add(column);
				}
				else if (column is SqlFormulaColumn)
				{
					aliasCount++;
					columns.Add(new SqlFormulaColumn(column.GetColumnName(), "c" + aliasCount, ((SqlFormulaColumn) column).GetParameters(), ((SqlFormulaColumn) column).GetOverClause()));
				}
				else
				{
					columns.Add(column);
				}
			}

			// The column list is replaced only when at least one alias was generated.
			if (aliasCount > 0)
			{
				select.SetColumns(columns);
			}

		}
	}
}
