/*
 * Wraps another IDataAccess and decides how each query runs. If StringUtil.Id returns true for the
 * QueryPassthrough connection property, the call goes straight to the wrapped implementation.
 * Otherwise, when the SELECT's table is a function-valued table, the name ExecSp sends the query
 * to an ExecSpTableFunction and NativeQuery goes to the base. Every other query goes through a
 * PassThroughQueryHandler.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    // PassthroughDataAccess: a proxy IDataAccess that intercepts ExecuteQuery
    // to handle ExecSp / NativeQuery table-valued function calls.
    internal class PassthroughDataAccess : ProxyIDataAccess
    {
        public PassthroughDataAccess(IDataConnection connection, IDataAccess inner) : base(connection, inner)
        {
        }

        public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int options)
        {
            if (StringUtil.Id(_connObj.GetConnectionProperty("QueryPassthrough"), false))
            {
                return base.ExecuteQuery(statement, parameters, options);
            }
            SQLQuery sQLQuery = statement.GetQuery();
            SqlTable sqlTable = null;
            // A statement without a select leaves sqlTable null, which sends the query to the
            // handler path below.
            if (sQLQuery.GetQuery().GetSelect() != null)
            {
                sqlTable = sQLQuery.GetQuery().GetSelect().GetTable();
            }
            if (sqlTable != null && sqlTable.IsFunctionValueTable())
            {
                string text = sqlTable.GetName();
                if (StringUtil.Iq(text, "ExecSp"))
                {
                    // The connection is cast with as, so a connection that is not a
                    // ProviderConnection arrives here as null.
                    ExecSpTableFunction execSp = new ExecSpTableFunction(_connObj as ProviderConnection);
                    execSp.SetQuery(sQLQuery);
                    execSp.SetParameters(parameters);
                    return execSp.Execute(options);
                }
                if (StringUtil.Iq(text, "NativeQuery"))
                {
                    return base.ExecuteQuery(statement, parameters, options);
                }
            }
            // The handler gets its connection, the parsed query and a row limit of 1 before
            // ResolveTable and ExecuteResult run.
            PassThroughQueryHandler handler = new PassThroughQueryHandler();
            handler.Attach(_connObj as ProviderConnection);
            handler.SetParser(sQLQuery.GetQuery());
            handler.SetMaxRows(1);
            handler.ResolveTable();
            return handler.ExecuteResult();
        }

        /// <summary>
        /// Returns true only for a non-null function-valued table whose name StringUtil.Im finds in
        /// SpecialFunctionNames.
        /// </summary>
        public static bool IsFunctionTable(SqlTable table)
        {
            return table != null && table.IsFunctionValueTable() && StringUtil.Im(SpecialFunctionNames, table.GetName());
        }

        public static string[] SpecialFunctionNames = new string[]
        {
            "ExecSp",
            "NativeQuery"
        };
    }
}
