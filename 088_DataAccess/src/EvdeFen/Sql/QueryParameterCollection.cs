/*
 * A SqlCollection of QueryParameter that can be padded or trimmed to a given size and copied
 * parameter by parameter.
 */
namespace EvdeFen.Sql
{
    /// <summary>
    /// Collection of QueryParameter objects.
    /// </summary>
    public sealed class QueryParameterCollection : SqlCollection<QueryParameter> {
        /// <summary>
        /// A single shared instance, so anything added to it is seen by every user of Empty.
        /// </summary>
        public static QueryParameterCollection Empty = new QueryParameterCollection();

        public QueryParameterCollection()
        {
        }

        public QueryParameterCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Grows by appending null entries and shrinks by removing from the end. Count 3 to size 5
        /// adds nulls at 3 and 4, and count 5 to size 2 removes 4, 3 and 2.
        /// </summary>
        public void SetSize(int size)
        {
            int count = Size();
            if (count == size) {
                return;
            } else if (count < size) {
                for (int i = count; i < size; ++i) {
                    Add((QueryParameter) null);
                }
            } else {
                for (int i = count; i > size; --i) {
                    RemoveAt(i - 1);
                }
            }
        }

        /// <summary>
        /// Clones each parameter into a new collection; a null entry, such as one added by SetSize,
        /// throws when Clone is called on it.
        /// </summary>
        public override object Clone()
        {
            QueryParameterCollection parameters = new QueryParameterCollection(Size());
            foreach (QueryParameter param in this) {
                parameters.Add((QueryParameter)param.Clone());
            }
            return parameters;
        }
    }
}
