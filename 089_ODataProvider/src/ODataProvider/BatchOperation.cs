/*
 * Records the outcome of one queued batch call: the row count it expects, fixed when it is
 * created, and the affected-row count and error that the batch run assigns to it later.
 */
using System;

namespace ODataProvider
{
    internal class BatchOperation
  {
    private EvdeFen.Sql.SqlParser sql;
    private int affectedRows;
    private Exception error;
    private int expectedRows;

    public BatchOperation(EvdeFen.Sql.SqlParser sql, int parameterCount)
    {
      this.sql = sql;
      expectedRows = parameterCount;

      affectedRows = 0;
    }

    public void SetAffectedRows(int i)
    {
      affectedRows = i;
    }

    public void SetError(Exception t)
    {
      error = t;
    }

    public int GetAffectedRows()
    {
      return affectedRows;
    }

    public Exception GetError()
    {
      return error;
    }

    public int GetExpectedRows()
    {
      return expectedRows;
    }
  }
}
