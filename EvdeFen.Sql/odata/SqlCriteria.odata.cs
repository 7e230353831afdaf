namespace EvdeFen.Sql
{
	public partial class SqlCriteria
	{
		/// <summary>A comparison as the rewriters copy one: its operator and, for a CUSTOM one, the operator word.</summary>
		public SqlCriteria(SqlExpression left, ComparisonType op, string customOp, SqlExpression right) : this(left, op, right)
		{
			this.customOp = customOp;
		}
	}
}
