/*
 * Routes each query. When the QueryPassthrough property is true under StringUtil2.cS, the wrapped
 * data access runs it unchanged. A table-valued function named ExecSp goes to ExecSpQueryExecutor,
 * and one named NativeQuery goes to the wrapped access. Every other query runs through
 * PassThroughHandler.
 */
namespace SqlFunctions {
	using EvdeFen.Sql;
	
	internal class QueryRouterDataAccess : ProxyIDataAccess {
		public QueryRouterDataAccess(IDataConnection c, IDataAccess a):base(c, a) {		
		}

		public override IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection _params, int fetchs) {

			if (StringUtil2.cS(_connObj.GetConnectionProperty("QueryPassthrough"), false)) {
				return base.ExecuteQuery(stmt, _params, fetchs);
			}

			SQLQuery query = stmt.GetQuery();
            // table stays null when the statement has no SELECT, which sends it to
            // PassThroughHandler.
            SqlTable table = null;
            if (query.GetQuery().GetSelect() != null)
            {
                table = query.GetQuery().GetSelect().GetTable();
            }
            if (table != null && table.IsFunctionValueTable()) {
				string tableName = table.GetName();
				if (StringUtil2.ch(tableName, "ExecSp")) {
					ExecSpQueryExecutor helper = new ExecSpQueryExecutor((ProviderConnection2)_connObj);
					helper.SetQuery(query);
					helper.SetParameters(_params);
					return helper.Execute(fetchs);
				} else if (StringUtil2.ch(tableName, "NativeQuery")) {
					return base.ExecuteQuery(stmt, _params, fetchs);
				}
			}

			PassThroughHandler impl = new PassThroughHandler();
            impl.Initialize((ProviderConnection2)_connObj);
            impl.SetParser(query.GetQuery());
			impl.SetCommandTimeout(1);
			impl.RefreshTable();
			return impl.ExecuteCore();
		}
	}
}
