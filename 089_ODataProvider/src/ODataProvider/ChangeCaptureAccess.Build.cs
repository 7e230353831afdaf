// ChangeCaptureAccess's statement text hook, like 087's RealDbDataAccessBase.BuildStatementText, which the subclasses name
// BuildStatement (Redshift, Vertica, SingleStore), RewriteStatement (SQL Server, Databricks, Snowflake), BuildSqlText
// (OracleDatabaseMetadata) or BuildSql (OracleConnector), each leading to the next: the statement parsed, rewritten by the query modifier b when there is one, and built for the cache database
// with its dialect and rebuild options, LIMIT and OFFSET on (on a copy of the options, as 087 does).
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        public virtual string BuildStatement(SqlStatement statement) { return RewriteStatement(statement); }

        public virtual string RewriteStatement(SqlStatement statement) { return BuildSqlText(statement); }

        public virtual string BuildSqlText(SqlStatement statement) { return BuildSql(statement); }

        public virtual string BuildSql(SqlStatement statement) {
            SqlParser parser = new SqlParser(statement);
            if (b != null) {
                b.Modify(parser);
            }
            Dialect dialect = aox == null ? null : aox.GetDialect();
            SqlBuilder builder = dialect == null ? SqlBuilder.CreateBuilder() : SqlBuilder.CreateBuilder(dialect);
            RebuildOptions options = rebuildOptions.Clone();
            options.SetUseLimit(true);
            options.SetUseOffset(true);
            builder.SetBuildOptions(options);
            return builder.Build(parser.GetStatement());
        }
    }
}
