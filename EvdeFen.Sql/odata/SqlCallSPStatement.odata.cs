namespace EvdeFen.Sql
{
	/// <summary>
	/// The CALL that 089's ProcedureStatement builds from an EXEC: the procedure's name on its table, and its arguments
	/// given as values, in the procedure's order; those that are parameters make the statement's parameter list, as the
	/// parser makes them.
	/// </summary>
	public partial class SqlCallSPStatement
	{
		public void SetTableName(string name)
		{
			if (GetTable() == null)
			{
				SetTable(new SqlTable(name));
			}
			else
			{
				GetTable().SetName(name);
			}
		}

		public void SetParameterList(SqlCollection<SqlValueExpression> values)
		{
			arguments = new SqlCollection<SqlExpression>();
			GetParameterList().Clear();
			foreach (SqlValueExpression value in values)
			{
				arguments.Add(value);
				if (value.IsParameter())
				{
					GetParameterList().Add(value);
				}
			}
		}
	}
}
