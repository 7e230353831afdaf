namespace EvdeFen.Sql
{
	public partial class SqlColumn
	{
		/// <summary>Whether the column is set to NULL (a NULL literal, or a value expression holding none): 088's UPDATE null-column
		/// list asks it of each SET column beside IsValueParameter, as 089's request builder asks it of the same columns.</summary>
		public bool IsValueNull()
		{
			return GetValueExpr() is SqlValueExpression value && (value.GetValue() == null || value.GetValue().IsNull());
		}
	}
}
