using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Truncates default aliases of formula columns that are longer than the maximum alias length.
	/// </summary>
	internal sealed class AliasLengthLimiter : ChainedNormalizer
	{
		public AliasLengthLimiter(ChainedNormalizer link, IList<Exception> errors) : base(link, errors)
		{
		}

		public override void Apply(SqlStatement stmt, IDataMetadata dmd)
		{
			if (!(stmt is SqlQueryStatement))
			{
				return;
			}

			// Each side of a union is handled on its own, since each has its own select list.
			if (stmt is SqlSelectUnionStatement)
			{
				Apply(((SqlSelectUnionStatement) stmt).GetLeft(), dmd);
				Apply(((SqlSelectUnionStatement) stmt).GetRight(), dmd);
				return;
			}
			NestedQueryVisitor checker = new NestedQueryVisitor(this, this.Errors, dmd);
			stmt.Accept(checker);
			SqlSelectStatement select = (SqlSelectStatement) stmt;

			// 1) Verify if the column alias doesn't exceed the limit.
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			bool modified = false;
			foreach (SqlColumn column in select.GetColumns())
			{
				// A formula column counts as default-aliased only when its alias equals the one a
				// fresh formula built from the same name and parameters would get; explicit
				// aliases are never shortened.
				if (column is SqlFormulaColumn && StringUtil2.EqualsIgnoreCase(column.GetAlias(), new SqlFormulaColumn(column.GetColumnName(), ((SqlFormulaColumn) column).GetParameters()).GetAlias())) //i.e. user didn't specify alias and we use default one
				{
					if (column.GetAlias().Length > 128)
					{
						// Limit the length with specified size
						modified = true;
						// Keeps the first 128 characters, so a 200-character default alias becomes
						// its 128-character prefix.
						string alias = column.GetAlias().Substring(0, 128);
						columns.Add(new SqlFormulaColumn(column.GetColumnName(), alias, ((SqlFormulaColumn) column).GetParameters(), column.HasAlias(), ((SqlFormulaColumn) column).GetOverClause()));
					} else
					{
						columns.Add(column);
					}
				} else
				{
					columns.Add(column);
				}
			}
			// The column list is replaced only when some alias was shortened, so an unchanged
			// statement keeps its original collection.
			if (modified)
			{
				select.SetColumns(columns);
			}
		}
	}
}
