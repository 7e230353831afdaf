namespace DataAccess
{
	/// <summary>
	/// The order of column references in a plan: ColumnReference.CompareTo runs its Compare, PredicateMap sorts by it
	/// as an IComparer&lt;ColumnReference&gt;, and ColumnReference.ColumnReferenceComparer, its one implementer, is that
	/// comparer. 087's twin is ExecutionCache (087's added/ExecutionCache.cs), the same interface under its name.
	/// </summary>
	internal interface CacheFactory : System.Collections.Generic.IComparer<ColumnReference>
	{
	}
}
