/*
 * Carries out a parsed RESET: it tells the connection's change tracker which schema cache to drop
 * and, for the CREDENTIALS option, clears tokens on each OAuthManager in the data access chain.
 * This class keeps the base RecordExecutionStart and WrapResultSet, so telemetry still applies.
 */
using EvdeFen.Sql;
using System;

namespace ODataProvider
{
  internal sealed class ResetStatement : StatementBase
  {
    protected internal override IResultSet ExecuteStatement()
    {
      SqlResetStatement reset = this.Parser.GetReset();
      ITableVisitor changeTracker = (ITableVisitor) ((ODataConnection2) this.Session).GetChangeTracker();
      if (changeTracker != null)
      {
        // A schema-cache reset calls VisitStart and a connection-schema-cache reset calls
        // VisitEnd. With no tracker, only the credentials step can run.
        if (reset.GetResetSchemaCache())
          changeTracker.VisitStart();
        else if (reset.GetResetConnSchemaCache())
          changeTracker.VisitEnd();
      }
      if (StringUtil.TL(reset.GetResetOption(), "CREDENTIALS"))
      {
        // The walk follows GetNext until null, so every OAuthManager in the chain is cleared, not
        // just the first one.
        for (IDataAccess dataAccess = this.GetDataAccess(); dataAccess != null; dataAccess = dataAccess.GetNext())
        {
          if (dataAccess is OAuthManager)
          {
            try
            {
              ((OAuthManager) dataAccess).ClearTokens();
              if (changeTracker != null && changeTracker is MetadataCache)
                changeTracker.VisitEnd();
            }
            catch (Exception ex)
            {
              // A failure is logged, not rethrown, so the remaining accessors are still visited
              // and the reset still returns a result.
              this.ParentConnection.ExecuteWithArgs(2, LogModules.K, LogMessages.Format("Parameter: {0}", (object) ("ResetOAuth failed. Error:" + StringUtil.CJ(ex))));
            }
          }
        }
      }
      return new ResultFactory(this.ParentConnection, (IAsyncExecutionHandler) null).H(0).W();
    }
  }
}
