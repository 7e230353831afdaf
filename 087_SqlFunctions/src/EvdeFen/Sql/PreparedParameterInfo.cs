namespace EvdeFen.Sql
{
	/// <summary>
	/// PreparedParameterInfo has details of the parameters of the prepared statement after the preparation have been performed.
	/// </summary>
	public sealed partial class PreparedParameterInfo
	{
		public readonly string Name;
		public readonly int DataType;
	
	    /// <summary>
	    /// Both fields are public and read-only, so the object cannot change after construction.
	    /// </summary>
	    public PreparedParameterInfo(string name, int dataType)
		{
			Name = name;
			DataType = dataType;
		}
	
	}
}
