/*
 * Holds a map from int keys to ResultRow values, created empty in the constructor.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    internal class RowCacheHolder
	{
		private KeyValueMap<int, ResultRow> rows;

        // Constructor
        public RowCacheHolder() : base()
        {
            this.rows = new KeyValueMap<int, ResultRow>();
        }
    }
}
