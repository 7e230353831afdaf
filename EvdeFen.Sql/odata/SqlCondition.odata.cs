namespace EvdeFen.Sql
{
	/// <summary>
	/// AND/OR over two operands that the OData driver's rewriters hold as expressions (a condition node
	/// is an expression, see connect/SqlConditionNode.connect.cs); each operand must be a condition.
	/// </summary>
	public partial class SqlCondition
	{
		public SqlCondition(SqlExpression left, SqlLogicalOperator op, SqlExpression right)
			: this((SqlConditionNode)left, op, (SqlConditionNode)right)
		{
		}
	}
}
