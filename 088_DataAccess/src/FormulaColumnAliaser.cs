/*
 * Gives every unaliased formula column in each SELECT a generated alias of "c" plus a running
 * count, recursing into union branches. The table alias visitor runs on the statement first. The
 * column list is replaced only when at least one formula column was renamed.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class FormulaColumnAliaser : NormalizationStage
	{
		public FormulaColumnAliaser(NormalizationStage nextStage, IList<Exception> errors) : base(nextStage, errors)
        {
        }

        public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
        {
            if (!(statement is SqlQueryStatement))
				return;

			if (statement is SqlSelectUnionStatement)
			{
				this.ExecuteStatement((statement as SqlSelectUnionStatement).GetLeft(), metadata);
				this.ExecuteStatement((statement as SqlSelectUnionStatement).GetRight(), metadata);
			}
			else
			{
				TableAliasVisitor aliasVisitor = new TableAliasVisitor(this, this.Errors, metadata);
				statement.Accept(aliasVisitor);
				
				SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
				int formulaCount = 0;
				foreach (SqlColumn sqlColumn in ((SqlSelectStatement)statement).GetColumns())
				{
					if (sqlColumn.HasAlias())
					{
						sqlCollection.Add(sqlColumn);
					}
					else if (sqlColumn is SqlFormulaColumn)
					{
						formulaCount++;
						// The counter advances only for unaliased formula columns. For example,
						// [f(x), a AS y, g(z)] yields aliases "c1" and "c2".
						sqlCollection.Add(new SqlFormulaColumn(sqlColumn.GetColumnName(), "c" + formulaCount, ((SqlFormulaColumn)sqlColumn).GetParameters(), ((SqlFormulaColumn)sqlColumn).GetOverClause()));
					}
					else
					{
						sqlCollection.Add(sqlColumn);
					}
				}
				// When no formula column needed an alias, the original collection stays in place.
				if (formulaCount > 0)
				{
					((SqlSelectStatement)statement).SetColumns(sqlCollection);
				}
			}
        }
    }
}
