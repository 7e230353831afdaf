namespace EvdeFen.Sql
{
	/// <summary>SqlValue's constructor that the Connect driver (087) calls.</summary>
	public partial class SqlValue
	{
		/// <summary>The same without the source's formats (a value of a row compared or passed on by the query engine).</summary>
		public SqlValue(int dataType, object value) : this(dataType, value, null) { }
	}

	/// <summary>SqlColumnMeta's setter that the Connect driver (087) calls.</summary>
	public partial class SqlColumnMeta
	{
		/// <summary>Replaces the column's metadata (a column marked as a pseudo column gets a rebuilt info).</summary>
		public void SetInfo(ColumnInfo info)
		{
			this.info = info;
		}
	}

	/// <summary>SqlUtilities' member that the Connect driver (087) calls.</summary>
	public static partial class SqlUtilities
	{
		/// <summary>The parameters of a statement into any list (CollectParameters into a List, then added in their order).</summary>
		public static void CollectParameters(SqlStatement statement, System.Collections.Generic.IList<QueryParameter> parameters)
		{
			System.Collections.Generic.List<QueryParameter> found = new System.Collections.Generic.List<QueryParameter>();
			CollectParameters(statement, found);
			foreach (QueryParameter parameter in found)
			{
				parameters.Add(parameter);
			}
		}
	}
}
