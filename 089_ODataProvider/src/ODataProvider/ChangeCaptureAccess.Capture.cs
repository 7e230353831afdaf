// ChangeCaptureAccess's change capture, like 087's RealDbDataAccessBase.CreateCacheStatement: OM, the change-capture source
// of the access (QueryNormalization asks it with the options' three flags), which the subclasses name GetDataAccessor
// (DataAccessBase), CreateCaptureStrategy (OracleConnector) and GetReplicationStrategy (SqlServerDataAccess), each name
// leading to the next; the last hands the call to the access this one delegates to, else none (087's GetParent). MG, the
// access's own transform events added to a cache statement's: none here, as 088's RealDbDataAccess.GetTransformEvents at
// the same place (StatementFactory). ValidateReplication, the check that a table's changes can be captured (OracleConnector
// picks LogMiner or Flashback in it; 087's ClearTableCache at the same place of OracleDatabase): nothing to check here.
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        public virtual CdcProviderBase OM(bool first, bool second, bool third) { return GetDataAccessor(first, second, third); }

        public virtual CdcProviderBase GetDataAccessor(bool first, bool second, bool third) { return CreateCaptureStrategy(first, second, third); }

        public virtual CdcProviderBase CreateCaptureStrategy(bool first, bool second, bool third) { return GetReplicationStrategy(first, second, third); }

        public virtual CdcProviderBase GetReplicationStrategy(bool first, bool second, bool third) {
            ChangeCaptureAccess parent = GetDelegateAccess();
            return parent != null ? parent.OM(first, second, third) : null;
        }

        public virtual ITransformEvents MG() { return null; }

        public virtual void ValidateReplication(SqlTable table) {
        }
    }
}
