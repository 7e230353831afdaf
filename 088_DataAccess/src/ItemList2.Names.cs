namespace DataAccess
{
	public partial class ItemList2<T>
	{
		// SelectRewriter2: an expansion inserted where the "*" stood (087's QueryPlanner.ResolveColumns: nodes.f(index, node)).
		public void l(int index, T item) => Insert(index, item);

		// ProviderConnection's index rows sorted by IndexEntry2.Compare before they are turned into an array (Sort's one shape).
		public void n(System.Comparison<T> comparison) => Sort(comparison);

		// WildcardExpander: the explicit column matched by a wildcard's column is removed at its index (the loop runs backwards).
		public void i(int index) => RemoveAt(index);
	}
}
