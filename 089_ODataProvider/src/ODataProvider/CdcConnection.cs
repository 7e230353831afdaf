// CdcConnection, the PostgreSQL cache data access that AlloyDBDataAccess derives from (PostgresCdcBase.cs's logical-decoding readers
// take it too), like 087's PostgreSqlMetadataProvider, only what its callers name: the constructor, and ProviderName and
// DataAccessName, AlloyDB's names of ChangeCaptureAccess's GetProviderName/GetDataAccessName, each leading to the next;
// the name is 087's ("OfficialPostgreSQL"). 087's other PostgreSQL overrides have no caller here.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class CdcConnection : ChangeCaptureAccess {
        public CdcConnection(IDataConnection connection) : base(connection) { }

        public virtual string ProviderName() { return "OfficialPostgreSQL"; }

        public virtual string DataAccessName() { return base.GetDataAccessName(); }

        public override string GetProviderName() { return ProviderName(); }

        public override string GetDataAccessName() { return DataAccessName(); }
    }
}
