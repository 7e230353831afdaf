// ServerFunctionDataAccess, the data access that PushedJoinResultSet hands a table-valued function of the source to
// (ExecSp, NativeQuery), whose twins are 088's PassthroughDataAccess (IsFunctionTable is Supports here) and 087's
// QueryRouterDataAccess: with QueryPassthrough set, or for NativeQuery, the query goes to the access under it unchanged;
// ExecSp('procedure', arguments...) runs as a CALL of that procedure (088's ExecSpTableFunction; for a schema-only request
// its columns are the procedure's result-column parameters, type 6, unless none is described and
// EnableExecSpSchemaOnlyQuery allows a real call); any other query goes to the source as it stands through 089's
// PassThroughQueryHandler, with 1 as its command behavior (088's SetMaxRows(1), which 089's PagedStatement passes as
// GetAttemptCount).
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal class ServerFunctionDataAccess : ProxyIDataAccess {
        public static string[] SpecialFunctionNames = new string[] { "ExecSp", "NativeQuery" };

        public ServerFunctionDataAccess(IDataConnection2 connection, IDataAccess inner) : base(connection, inner) {
        }

        public static bool Supports(SqlTable table) {
            return table != null && table.IsFunctionValueTable()
                && (NameComparer.K(table.GetName(), SpecialFunctionNames[0]) || NameComparer.K(table.GetName(), SpecialFunctionNames[1]));
        }

        public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior) {
            ODataConnection2 connection = (ODataConnection2)_connObj;
            if (connection.IsQueryPassthroughEnabled()) {
                return base.ExecuteQuery(statement, parameters, behavior);
            }
            SQLQuery query = statement.GetQuery();
            SqlTable table = query.GetQuery().GetSelect() != null ? query.GetQuery().GetSelect().GetTable() : null;
            if (table != null && table.IsFunctionValueTable()) {
                if (NameComparer.K(table.GetName(), "ExecSp")) {
                    return ExecuteProcedure(connection, query, behavior);
                }
                if (NameComparer.K(table.GetName(), "NativeQuery")) {
                    return base.ExecuteQuery(statement, parameters, behavior);
                }
            }
            PassThroughQueryHandler handler = new PassThroughQueryHandler();
            handler.SetConnection(connection);
            handler.SetParser(query.GetQuery());
            handler.SetAttemptCount(1);
            handler.ResolveTable();
            return handler.ExecuteQuery2(parameters);
        }

        /// <summary>ExecSp('P', 5, 'x') runs "CALL P (?, ?)" with the arguments as the parameters "1" and "2".</summary>
        private static IResultSet ExecuteProcedure(ODataConnection2 connection, SQLQuery query, int behavior) {
            SqlCollection<SqlExpression> values = query.GetQuery().GetSelect().GetTable().GetTableValueFunction().GetValues();
            if (values.Size() < 1) {
                throw ErrorFactory.N("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.");
            }
            string name = values.Get(0).Evaluate().GetValueAsString(null);
            if (string.IsNullOrEmpty(name)) {
                throw ErrorFactory.N("ExecSP", "The first parameter of TableValueFunction ExecSP should be the procedure name.");
            }
            SqlTable parsed = SqlFunctions.AliasHelper.ParseTableName(new EvdeFen.Sql.SqlTokenizer(name), null);
            SqlTable procedure = new SqlTable(parsed.GetCatalog(), parsed.GetSchema(), parsed.GetName());
            SpParameterInfo[] declared;
            try {
                declared = connection.GetProcedureParameters(procedure.GetCatalog(), procedure.GetSchema(), procedure.GetName());
            } catch (Exception e) {
                throw new ConnectorException("ExecSP", e.Message, e);
            }
            if (behavior == 2) {
                ColumnInfo[] columns = DescribeColumns(query.GetQuery().GetSelect().GetColumns(), declared);
                if (columns.Length > 0) {
                    return new InMemoryResultSet(columns);
                }
                if (!connection.GetBoolProperty("enableexecspschemaonlyquery", false)) {
                    throw ErrorFactory.N("Core", "The procedure '{0}' is dynamic and must be executed multiple times to determine its outputs. Enable the '{1}' connection property if you want to allow this.", procedure.GetName(), "EnableExecSpSchemaOnlyQuery");
                }
            }
            if (values.Size() - 1 > declared.Length) {
                throw ErrorFactory.N("TableValueFunction", "Invalid parameters. The table value function {'0'} should have no more than {1} parameters.", procedure.GetName(), declared.Length + 1);
            }
            SqlStringBuilder call = new SqlStringBuilder("CALL ");
            call.Append(procedure.GetFullName()).Append(" (");
            QueryParameterCollection arguments = new QueryParameterCollection();
            for (int i = 1; i < values.Size(); i++) {
                call.Append(i == 1 ? "?" : ", ?");
                SqlValue value = values.Get(i).Evaluate();
                arguments.Add(new QueryParameter(i.ToString(), value.GetValueType() == SqlValueType.NULL ? null : value.GetOriginalValue()));
            }
            call.Append(")");
            string text = call.ToString();
            ProcedureStatement statement = new ProcedureStatement();
            statement.SetConnection(connection);
            statement.SetParser(new SqlParser(text, new SqlCallSPStatement(new EvdeFen.Sql.SqlTokenizer(text), connection.GetDialect()), StatementType.CALL));
            statement.SetOptions(query.GetCommandType());
            statement.ResolveTable();
            return statement.ExecuteQuery2(arguments);
        }

        /// <summary>The requested columns among the procedure's result columns (parameter type 6): all of them for *, else
        /// each by name, at its place in the parameter list.</summary>
        private static ColumnInfo[] DescribeColumns(SqlCollection<SqlColumn> requested, SpParameterInfo[] declared) {
            System.Collections.Generic.List<ColumnInfo> columns = new System.Collections.Generic.List<ColumnInfo>();
            foreach (SqlColumn column in requested) {
                bool wildcard = column is SqlWildcardColumn;
                int ordinal = 0;
                bool found = false;
                for (int i = 0; i < declared.Length; i++) {
                    SpParameterInfo p = declared[i];
                    if (p.GetParamType() != 6 || !(wildcard || NameComparer.K(p.GetParameterName(), column.GetAlias()))) {
                        continue;
                    }
                    string name = wildcard ? p.GetParameterName() : column.GetAlias();
                    columns.Add(new MetaInfo(wildcard ? ordinal++ : i, p.GetCatalogName(), p.GetSchemaName(), p.GetProcedureName(), p.GetProcedureName(), name, name, p.GetDataType(), 0, p.GetColumnSize(), p.GetPrecision(), p.GetScale(), false, false, false, true, true, false, false, null, null, null));
                    found = true;
                    if (!wildcard) {
                        break;
                    }
                }
                if (!wildcard && !found) {
                    throw ErrorFactory.N(string.Empty, "The column [{0}] does not exist.", column.GetAlias());
                }
            }
            return columns.ToArray();
        }
    }
}
