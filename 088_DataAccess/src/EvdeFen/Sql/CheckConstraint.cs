/*
 * A CHECK table constraint that stores the search condition expression it was built with and
 * returns it unchanged.
 */
namespace EvdeFen.Sql
{
	public class CheckConstraint : TableConstraint
	{
		private SqlExpression _search_condition;

		public CheckConstraint(SqlExpression search_condition)
			: base(TableConstraintType.CHECK, null)
		{
			_search_condition = search_condition;
		}

		public SqlExpression GetSearchCondition()
		{
			return _search_condition;
		}
	}
}
