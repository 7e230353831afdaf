namespace EvdeFen.Sql
{
	/// <summary>
	/// The prepared result contains the columns and parameters returned by the query.
	/// </summary>
	public class PreparedResult
	{
		private readonly MetaInfo[] Columns;
		private readonly PreparedParameterInfo[] Parameters;
	
		/// <summary>
		/// The arrays are stored by reference and returned as they are, so callers can change the
		/// contents.
		/// </summary>
		public PreparedResult(MetaInfo[] columns, 
                            PreparedParameterInfo[] parameters)
		{
			Columns = columns;
			Parameters = parameters;
		}

		public virtual MetaInfo[] GetColumns()
		{
			return Columns;
		}

		public virtual PreparedParameterInfo[] GetParameters()
		{
			return Parameters;
		}
	}
}
