namespace SqlFunctions
{
	/// <summary>Short names of the engine's collections, for the callers that use them (CollectionCalls holds the rest).</summary>
	internal static class CollectionShortNameCalls
	{
		// ObjectStack holds two readers of an entry by index from the bottom, GetAt and ElementAt: T is the first, G the second.
		public static object G(this ObjectStack s, int index) { return s.ElementAt(index); }

		// The entry at an index from the bottom replaced (SetAt, its only member of these parameters): RequestContext's
		// InsertCallback puts its receiver in the place of the bottom callback, which the context's items are written to.
		public static void X(this ObjectStack s, object item, int index) { s.SetAt(item, index); }
	}
}
