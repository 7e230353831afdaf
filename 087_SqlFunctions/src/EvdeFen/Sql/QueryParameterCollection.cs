/*
 * A parameter list that can be resized in place, padding with null slots or trimming from the end,
 * and cloned with each non-null parameter copied.
 */
namespace EvdeFen.Sql {
	public sealed class QueryParameterCollection : SqlCollection<QueryParameter>
	{
		public static QueryParameterCollection Empty = new QueryParameterCollection();


		public QueryParameterCollection() : base()
		{
		}


		public QueryParameterCollection(int capacity) : base(capacity)
		{
		}


		public void SetSize(int size)
		{
			int orig = Size();
			if (orig == size) return;
			if (orig < size) {
				for (int i = orig; i < size; i++) {
					Add(null);
				}
			} else {
				// Removes from the tail: shrinking 5 to 3 removes index 4, then index 3.
				for (int i = orig; i > size; i--) {
					RemoveAt(i - 1);
				}
			}
		}


		public override object Clone()
		{
			QueryParameterCollection clone = new QueryParameterCollection(Size());
			foreach (QueryParameter param in this) {
				clone.Add(param == null ? null : (QueryParameter) param.Clone());
			}
			return clone;
		}
	}
}
