// The script query that RdsConnection.ExecuteQuery hands its base (sys_data.rsd for a
// table, sys_call.rsd for a procedure), like its readable twin, 087's DataAccessBase.ExecuteStatement and
// CreateResultSet (SqlFunctions.DataAccessBase.cs:441-700) in their plainest form: the statement's kind is the script's method (0 GET
// for a SELECT or a procedure, 1 POST an INSERT or UPSERT, 2 MERGE an UPDATE or MERGE, 3 DELETE, 4 GETDELETED), the script
// runs to its end (ExecuteScript), a first row holding "@affectedrows" is the count and no row; a SELECT's rows are read
// under its columns (the tables' columns PrepareStatement gives, "*" expanded), another statement gives its count. 087's
// query slicer, paged readers and GETDELETED's key columns are not held here: no caller of 089 sets a slicer or paging here.
using EvdeFen.Sql;

namespace ODataProvider
{
    internal abstract partial class DataConnectionBase
    {
        protected virtual IResultSet ExecuteScriptQuery(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int maxRows, string script, ArgumentList arguments)
        {
            SqlParser parser = query.GetQuery();
            StatementType type = parser.GetStatementType();
            int operation = 0;
            if (query.GetCommandType() != 4 && !parser.IsStoredProcedure())
            {
                operation = type == StatementType.UPDATE || type == StatementType.MERGE ? 2
                    : type == StatementType.INSERT || type == StatementType.UPSERT ? 1
                    : type == StatementType.DELETE ? 3 : type == StatementType.GETDELETED ? 4 : 0;
            }
            ItemList2<DataRow2> rows = ExecuteScript(statement, query, parameters, maxRows, script, arguments, operation, ConnectionStage.Query);
            int affected = -1;
            if (rows.Ux() > 0 && !string.IsNullOrEmpty(rows.VI(0).Dq("@affectedrows")))
            {
                if (!int.TryParse(rows.VI(0).Dq("@affectedrows"), out affected)) affected = -1;
                rows.RemoveAt(0);
            }
            if (parser.GetSelect() == null)
            {
                return new ResultFactory(Connection, null).H(affected).W();
            }
            KeyValueMap<string, ColumnSet> tables = connection.PrepareStatement(parser.GetStatement());
            SqlSelectStatement select = parser.GetSelect().IsAsteriskQuery() ? AsteriskExpander.W(parser, tables, null).GetSelect() : parser.GetSelect();
            ListResultSet result = new ListResultSet(Connection, select, rows);
            result.SetRowsAffected(affected);
            result.Initialize(tables);
            return result;
        }
    }
}
