// The connection's statement factory (ODataConnection2.GetSession, AdoConnection.CreateCommandContext),
// whose readable twin is 087's CommandBuilder (087_SqlFunctions/src/SqlFunctions/CommandBuilder.cs):
// the executor of a statement by the kind of statement that the engine's parser makes of the text.
// The cache and replication statements, CREATE/DROP/ALTER TABLE, CREATE SCHEMA, RESET and a stored
// procedure call go to 089's executors of those statements; UPSERT, INSERT, UPDATE and DELETE to the
// keyed commands; a SELECT, and any other statement, to the query that sends it to the data access
// (DataQueryBase). The executor is set up as the driver's own callers set up a query: the connection,
// the parsed text, the command type, and the source table resolved. The command type is
// System.Data.CommandType: Text (1), which every caller passes, is the only one read.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed partial class QueryRunner : IParserFactory {
        public StatementBase CreateParser(ODataConnection2 connection, int options, string sql) {
            if (options != (int)System.Data.CommandType.Text) {
                throw new NotSupportedException("Command type " + (System.Data.CommandType)options + " is not supported.");
            }
            return Create(connection, options, SqlParser.Parse(sql));
        }

        /// <summary>CreateParser under the name the batch manager, the cache statement and the updategram call it by.</summary>
        public StatementBase JV(ODataConnection2 connection, int options, string sql) { return CreateParser(connection, options, sql); }

        public StatementBase CreateParserWith(ODataConnection2 connection, SqlParser parser) {
            return Create(connection, (int)System.Data.CommandType.Text, parser);
        }

        private static StatementBase Create(ODataConnection2 connection, int options, SqlParser parser) {
            SqlStatement statement = parser.GetStatement();
            StatementBase executor;
            if (statement is SqlCacheStatement) executor = new CacheStatementExecutor();
            else if (statement is SqlReplicateStatement) executor = new ReplicateStatementExecutor();
            else if (statement is SqlCreateTableStatement) executor = new CreateTableStatement();
            else if (statement is SqlDropStatement) executor = new DropTableStatement();
            else if (statement is SqlAlterTableStatement) executor = new AlterTableStatement();
            else if (statement is SqlCreateSchemaStatement) executor = new CreateSchemaStatement();
            else if (statement is SqlResetStatement) executor = new ResetStatement();
            else if (statement is SqlCallSPStatement) executor = new ProcedureStatement();
            else if (statement is SqlUpsertStatement) executor = new UpsertStatementHandler();
            else if (statement is SqlInsertStatement) executor = new InsertCommand();
            else if (statement is SqlUpdateStatement) executor = new UpdateCommand();
            else if (statement is SqlDeleteStatement) executor = new DeleteStatementHandler();
            else executor = new DataQueryBase();
            executor.SetConnection(connection);
            executor.SetParser(parser);
            executor.SetOptions(options);
            executor.ResolveTable();
            return executor;
        }
    }

    /// <summary>
    /// A statement that the data access answers with pages of rows (the SELECT and the schema-only
    /// query), like the readable twin, 088's QueryExecutionBase: S sets its cache mode (1: rows from the
    /// source as they come, the mode the cache and replication statements set), ExecuteDirectQuery sends
    /// the parsed query to the data access, as 089's SchemaOnlyQueryHandler and 088's QueryExecutor3 do:
    /// a prepared statement of the same text is reused, else a statement is made with the query's
    /// metadata (DataMetadata) and run with the parameters and the command behavior. The twin's
    /// AutoCache path (the source tables copied into the cache first) is not written: no caller sets its
    /// mode, 2.
    /// </summary>
    internal abstract class PagedStatement : StatementBase {
        protected internal int CacheMode;

        public void S(int mode) { CacheMode = mode; }

        protected internal override IResultSet ExecuteStatement() { return ExecuteDirectQuery(); }

        protected internal virtual IResultSet ExecuteDirectQuery() {
            IDataAccess dataAccess = GetDataAccess();
            if (Statement != null && PreparedQuery != null && Statement.GetQuery() != null
                && string.Equals(Statement.GetQuery().GetQuery().GetOriginal(), Parser.GetOriginal(), StringComparison.OrdinalIgnoreCase)) {
                return dataAccess.ExecuteQuery(Statement, Parameters, GetAttemptCount());
            }
            SQLQuery query = new SQLQuery(Parser, GetOptions2());
            SqlFunctions.TypedHashtable<string, object> settings = new SqlFunctions.TypedHashtable<string, object>();
            settings.Put(SQLQuery.SETTINGS_DATA_METADATA, GetMetadata());
            query.SetSettings(settings);
            Statement = CreateDataStatement(dataAccess, query);
            return dataAccess.ExecuteQuery(Statement, Parameters, GetAttemptCount());
        }
    }

    /// <summary>The SELECT statement (088's QueryExecutor3, of which LastResultQueryHandler and PassThroughQueryHandler derive here as there).</summary>
    internal class DataQueryBase : PagedStatement {
    }
}
