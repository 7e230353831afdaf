namespace EvdeFen.Sql
{
	/// <summary>
	/// TRUE as a value expression: the argument 089's GroupedFormulaColumn gives a window function called without one
	/// (088's AggregatedColumn at the same place), over the shared SqlValue.GetTrueValueInstance.
	/// </summary>
	public partial class SqlValueExpression
	{
		public static SqlValueExpression GetTrueValueInstance()
		{
			return new SqlValueExpression(SqlValue.GetTrueValueInstance());
		}
	}
}
