namespace SqlFunctions
{
	/// <summary>The order of column references in a plan (ColumnReference.CompareTo).</summary>
	internal interface ExecutionCache : System.Collections.Generic.IComparer<ColumnReference>
	{
	}
}
