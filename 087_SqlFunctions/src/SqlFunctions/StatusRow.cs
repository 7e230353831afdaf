/*
 * Holds one status-table record as parallel column and value arrays, filled by a version handler's
 * FindRow, which also attaches the statement and itself; GetValue hands field lookup to that
 * handler.
 */
namespace SqlFunctions {
  using System;

  using EvdeFen.Sql;

  internal sealed class StatusRow {

    protected internal ColumnInfo[] Columns;

    protected internal Object[] Values;

    private SqlReplicateStatement Query;

    private StatusTableVersion Handle;

    public StatusRow(ColumnInfo[] c, Object[] b) {
      this.Columns = c;
      this.Values = b;
    }

    public void SetReplicateStatement(SqlReplicateStatement s) {
      this.Query = s;
    }

    public SqlReplicateStatement GetReplicateStatement() {
      return this.Query;
    }

    public void SetVersion(StatusTableVersion h) {
      Handle = h;
    }

    public object GetValue(String key) {
      return Handle.GetField(key, this);
    }
  }
}
