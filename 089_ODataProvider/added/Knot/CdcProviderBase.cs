// CdcProviderBase, a change-capture source of a cache data access (the LogMiner readers of OracleConnector, the logical
// decoding readers of PostgreSQL in lG.cs), after 087's IReplicator, which 087's LogMinerSourceBase, CdcReaderBase and their
// kin implement: rw, the rows of changes that a statement asks for (087's yK; QueryNormalization runs a change-capture
// statement through it). Its implementers name it otherwise: ReadChanges (LogMinerSourceBase, mapped here in one line; the
// class got the word partial) and CreateResultSet (lG.cs's PostgresCdcBase, out and outside the connection knot: nothing
// makes its readers while the PostgreSQL access CdcConnection is held by no part; its map goes here when it comes in). Knot only.
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract class CdcProviderBase {
        public abstract IResultSet rw(IDataStatement statement, QueryParameterCollection parameters);
    }

    internal abstract partial class LogMinerSourceBase {
        public override IResultSet rw(IDataStatement statement, QueryParameterCollection parameters) { return ReadChanges(statement, parameters); }
    }
}
