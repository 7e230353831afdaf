namespace DataAccess
{
	/// <summary>
	/// A node of the query binder's chain that a mapper visits (DelegatingWrapper and its subclass StatementNode implement it;
	/// IMapper.Map2222 receives it): Apply runs the mapper over the node, GetInner gives the node it wraps. Declared with the
	/// members its implementer holds and its callers call (StatementNode applies the mapper to each child, CursorResultSet to
	/// the root, and walks the inner links for its depth).
	/// </summary>
	internal interface IBindingResult<T>
	{
		void Apply<TKey>(IMapper<TKey, T> provider);

		IBindingResult<T> GetInner();
	}
}
