// ChangeCaptureAccess's small hooks, like 087's RealDbDataAccessBase, which the cache data accesses override: the parameter
// type a value is bound with (MapDbType, as given), the command time-out (SetCommandTimeout), the keyword of a temporary table
// (087's GetTempTableKeyword, TEMPORARY; the subclasses name it GetTempTableKeyword, GetTemporaryKeyword or GetBatchPrefix:
// OracleDatabaseMetadata's stands where 087's stands, between the temporary table's drop and the update join), the table locks
// (LockTables/UnlockTables: refused), and the steps around a bulk write (087's PreWrite/PostWrite, nothing here; the
// subclasses name them PreWrite/PostWrite or RunPreWrite/RunPostWrite and give them the write's options).
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        protected internal virtual DbType MapDbType(DbType type) { return type; }

        public virtual void SetCommandTimeout(DbCommand command, int timeout) { command.CommandTimeout = timeout; }

        public virtual string GetTempTableKeyword(bool temporary) { return GetTemporaryKeyword(temporary); }

        public virtual string GetTemporaryKeyword(bool temporary) { return GetBatchPrefix(temporary); }

        public virtual string GetBatchPrefix(bool temporary) { return "TEMPORARY"; }

        public virtual void LockTables(ItemList2<SqlTable> tables, int lockMode) { throw new NotSupportedFailure("Locking tables is not supported."); }

        public virtual void UnlockTables() { throw new NotSupportedFailure("Unlocking tables is not supported."); }

        public virtual void PreWrite(SqlTable table, CacheOptions options) { RunPreWrite(table, options); }

        public virtual void RunPreWrite(SqlTable table, CacheOptions options) { }

        public virtual void PostWrite(SqlTable table, CacheOptions options) { RunPostWrite(table, options); }

        public virtual void RunPostWrite(SqlTable table, CacheOptions options) { }
    }
}
