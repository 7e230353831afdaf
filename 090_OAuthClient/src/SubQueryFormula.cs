using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's SubQueryFormula
	/// <summary>
	/// A subquery result is read like any other column from the row.
	/// </summary>
	internal sealed class SubQueryFormula : ColumnFormula
	{
		public SubQueryFormula(SqlSubQueryColumn sqlSubQueryColumn)
			: base(sqlSubQueryColumn)
		{
		}
	}

}
