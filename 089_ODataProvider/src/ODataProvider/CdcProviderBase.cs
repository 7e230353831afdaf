// CdcProviderBase, a change-capture source of a cache data access (the LogMiner readers of OracleConnector, the logical
// decoding readers of PostgreSQL in PostgresCdcBase.cs), like 087's IReplicator, which 087's LogMinerSourceBase, CdcReaderBase and their
// kin implement: rw, the rows of changes that a statement asks for (087's yK; QueryNormalization runs a change-capture
// statement through it). Its implementers name it otherwise: ReadChanges (LogMinerSourceBase) and CreateResultSet (PostgresCdcBase.cs's
// PostgresCdcBase, the logical decoding readers), each mapped here in one line; the two classes got the word partial.
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract class CdcProviderBase {
        public abstract IResultSet rw(IDataStatement statement, QueryParameterCollection parameters);
    }

    internal abstract partial class LogMinerSourceBase {
        public override IResultSet rw(IDataStatement statement, QueryParameterCollection parameters) { return ReadChanges(statement, parameters); }
    }

    internal abstract partial class PostgresCdcBase {
        public override IResultSet rw(IDataStatement statement, QueryParameterCollection parameters) { return CreateResultSet(statement, parameters); }
    }
}
