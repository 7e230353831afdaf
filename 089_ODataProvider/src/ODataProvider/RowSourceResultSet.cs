/*
 * Reads raw values from an IRowLookup, passing the base class's Cursor and the column index to
 * GetKeyValue.
 */
using EvdeFen.Sql;

namespace ODataProvider {
  internal sealed class RowSourceResultSet : ResultSetBase2 {

    /// <summary>
    /// This is the base result set that was given to us to wrap.
    /// </summary>
    private IRowLookup source;

    public RowSourceResultSet(IDataConnection2 connection, SqlStatement statement, IRowLookup source) : base(connection, statement) {
      this.source = source;
    }

    public override void Initialize(KeyValueMap<string, ColumnSet> columnSets) {
      base.Initialize(columnSets);
    }

    public override int GetRowCount() {
      if (source != null) {
        // The row count is taken from the lookup's GetColumnCount.
        return source.GetColumnCount();
      }
      return 0;
    }

    protected internal override string ReadRawValue(int column) {
      if (source != null) {
        return source.GetKeyValue(Cursor, column);
      }
      return null;
    }

    internal override void SetSource(object newSource) {
      // The old source is reset unless KeepSource is set, which PagingResultSet's page cache
      // needs. The cursor then returns to -1.
      if (source != null && !KeepSource) {
        source.Reset();
      }
      source = (IRowLookup)newSource;
      Absolute(-1);
    }

  }

}
