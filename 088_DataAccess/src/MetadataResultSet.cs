/*
 * Wraps another result set and exposes a caller-supplied column metadata array.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    internal sealed class MetadataResultSet : PagedResultSetBase {
        public MetadataResultSet(IConnectionHost a, IResultSet b, ColumnInfo[] d)
            : base(a, b) {
            this.columns = d;
        }
    }
}
