namespace EvdeFen.Sql
{
	public partial class SqlValueExpression
	{
		/// <summary>A named parameter (@1, @p1) bound to a value already (088's LiteralParameterizer puts one in place of a literal).</summary>
		public SqlValueExpression(string parameterName, SqlValue value) : this(value)
		{
			this.parameterName = parameterName;
		}
	}
}
