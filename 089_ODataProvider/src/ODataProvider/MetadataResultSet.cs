/*
 * Wraps an inner result set and stores the supplied ColumnInfo array in the inherited field K.
 */
using EvdeFen.Sql;

namespace ODataProvider {
  internal sealed class MetadataResultSet : BatchResultSetBase {

    public MetadataResultSet(IDataConnection2 connection, IResultSet inner, ColumnInfo[] metadata) : base(connection, inner) {
      K = metadata;
    }

  }

}
