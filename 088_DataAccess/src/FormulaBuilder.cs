namespace DataAccess
{
	/// <summary>ColumnFunction's shared formula builder: 087's FormulaBuilder2.Instance at its twin's place (SqlFunctions.RewritersAndRowBuffers.cs),
	/// whose 088 twin is FilterSpec.</summary>
	internal static class FormulaBuilder
	{
		public static FilterSpec Default { get { return FilterSpec.Instance; } }
	}
}
