/*
 * A ColumnFormula over a subquery column, so its value is read from the result set column that
 * matches the column's alias.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class SubQueryFormula : ColumnFormula
	{
		public SubQueryFormula(SqlSubQueryColumn sqlSubQueryColumn)
			: base(sqlSubQueryColumn)
		{
		}
	}

}
