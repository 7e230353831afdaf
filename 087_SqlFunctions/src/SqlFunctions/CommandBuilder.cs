using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// The connection's parser factory (ProviderConnection2.GetParserFactory): the executor of a statement, by the kind
    /// of statement that the engine's parser made of the text: REPLICATE, KILL, RESET, USE and a statement on a cache table
    /// (Orders#Cache) before CACHE and the DDL statements, as 088 (DataAccess.AggregatesAndModifiers.cs), each to its own executor (no
    /// updategram: no parser makes a SqlXmlStatement, and 087 has no "allowupdategrams" setting, 088's condition for it); UPSERT, INSERT, UPDATE and DELETE to the keyed commands; a SELECT, and any other statement, to the cached query
    /// that sends it to the data access. The kind of a text is System.Data.CommandType: only Text (1), which every caller
    /// passes, is read.
    /// </summary>
    internal sealed class CommandBuilder : IParserFactory
    {
        public SqlStatementExecutor CreateExpression(ProviderConnection2 connection, int kind, string text)
        {
            if (kind != (int)System.Data.CommandType.Text)
            {
                throw new NotSupportedException("Command type " + (System.Data.CommandType)kind + " is not supported.");
            }
            return CreateFromParser(connection, SqlParser.Parse(text));
        }

        public SqlStatementExecutor CreateFromParser(ProviderConnection2 connection, SqlParser parser)
        {
            SqlStatement statement = parser.GetStatement();
            SqlStatementExecutor executor;
            if (statement == null)
            {
                executor = new EmptyStatement();
            }
            else if (statement is SqlReplicateStatement)
            {
                executor = new ReplicateCommand();
            }
            else if (statement is SqlKillStatement)
            {
                executor = new KillStatement();
            }
            else if (statement is SqlResetStatement)
            {
                executor = new ResetStatement();
            }
            else if (statement is SqlUseStatement)
            {
                executor = new UseStatement();
            }
            else if (SqlUtilities.IsCacheTable(statement.GetTableName()))
            {
                executor = new CacheTableStatement();
            }
            else if (statement is SqlCacheStatement)
            {
                executor = new CacheStatementExecutor();
            }
            else if (statement is SqlCreateTableStatement)
            {
                executor = new CreateTableHandler();
            }
            else if (statement is SqlDropStatement)
            {
                executor = new DropTableHandler();
            }
            else if (statement is SqlAlterTableStatement)
            {
                executor = new AlterTableHandler();
            }
            else if (statement is SqlUpsertStatement)
            {
                executor = new UpsertStatementHandler();
            }
            else if (statement is SqlInsertStatement)
            {
                executor = new InsertCommand();
            }
            else if (statement is SqlUpdateStatement)
            {
                executor = new KeyedUpdateCommand();
            }
            else if (statement is SqlDeleteStatement)
            {
                executor = new DeleteStatementHandler();
            }
            else
            {
                executor = new CachedSelectQuery();
            }
            executor.Initialize(connection);
            executor.SetParser(parser);
            executor.SetCommandTimeout((int)System.Data.CommandType.Text);
            return executor;
        }

        // The names that the cache, batch and update code call the two by.
        public SqlStatementExecutor Cp(ProviderConnection2 connection, int kind, string text) { return CreateExpression(connection, kind, text); }
        public SqlStatementExecutor Create(ProviderConnection2 connection, int kind, string text) { return CreateExpression(connection, kind, text); }
        public SqlStatementExecutor MJ(ProviderConnection2 connection, SqlParser parser) { return CreateFromParser(connection, parser); }
    }
}
