/*
 * Processes each statement result by storing its affected-row count in the context.
 */
using EvdeFen.Sql;

namespace DataAccess {
 internal sealed class AffectedRowsLogger : DataStatementBase {
  protected internal override void ProcessResult(IResultSet result)
  {
   ReadRowsAffected(result);
  }
 }
}
