using EvdeFen.Sql;

namespace DataAccess {
 internal sealed class RowResultHandler : DataStatementBase {
  /// <summary>
  /// Processes each statement result by copying its rows into the context output.
  /// </summary>
  protected internal override void ProcessResult(IResultSet result)
  {
   ReadRows(result);
  }
 }
}
