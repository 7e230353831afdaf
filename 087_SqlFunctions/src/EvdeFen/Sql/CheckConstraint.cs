/*
 * CHECK table constraint that keeps its search-condition expression; the base receives null as its
 * second argument.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
	public class CheckConstraint : TableConstraint
	{
		private SqlExpression _search_condition;
		
		public CheckConstraint(SqlExpression search_condition) : base(TableConstraintType.CHECK, null)
		{
			_search_condition = search_condition;
		}
		
		public SqlExpression GetSearchCondition()
		{
			return _search_condition;
		}
	}
}
