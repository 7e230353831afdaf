// The value sets that EntityProvider hands a request's run
// (ProviderBase2.RegisterEntries with a ConnectionOperation and a ParameterOperation), like the readable twins at the
// same place: 090's BusContextBase.RegisterOperations with ConnectionPropertyProvider and 088's EngineContext with
// SqlQueryItem (087 names them NullMarker.a, ConnectionContextValue and QueryContextValue). Each set is an item of the
// run under its name ("_connection", "_query"), which an operation reads as a row through the run's language service
// (OAuthConnectionSettings.ApplyConnectionDefaults reads "_connection"); the run makes the row from the set's values when
// it is asked for (RequestContext.FindItem).
using System;
using System.Collections;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>A named set of values that a run sees as an item, with 088's IAttributeStore's names: the item's name, the
    /// values of a name, a value set (the value kept, or null when refused), the names.</summary>
    internal interface RequestOperation {
        string GetItemKeyPrefix();

        ArrayList GetItemValue(string name);

        string GetItemAttribute(string name, string value);

        string[] GetItemNames();
    }

    internal partial class ProviderBase2 {
        /// <summary>Each value set becomes an item of the run under its name.</summary>
        public static void RegisterEntries(RequestContext context, RequestOperation[] operations) {
            foreach (RequestOperation operation in operations) {
                context.AddSource(operation);
            }
        }
    }

    /// <summary>The connection's properties as the "_connection" item: "_hashcode" the connection's hash code, any other
    /// name its property; only a name starting with '_' (not "_hashcode") is set.</summary>
    internal sealed class ConnectionOperation : RequestOperation {
        private readonly ODataConnection2 connection;

        public ConnectionOperation(ODataConnection2 connection) { this.connection = connection; }

        public string GetItemKeyPrefix() { return "_connection"; }

        public ArrayList GetItemValue(string name) {
            string text = name.Equals("_hashcode") ? connection.GetHashCode().ToString(System.Globalization.CultureInfo.InvariantCulture) : connection.GetConnectionProperty(name);
            return text == null ? null : new ArrayList { text };
        }

        public string GetItemAttribute(string name, string value) {
            if (!name.StartsWith("_") || name.Equals("_hashcode")) {
                return null;
            }
            connection.SetConnectionProperty(name, value);
            return value;
        }

        public string[] GetItemNames() { return connection.ListConnectionPropertyNames().ToArray(); }
    }

    /// <summary>The parts of the parsed query as the "_query" item, as 088's SqlQueryItem holds them: Query the text as given,
    /// the others built back from the statement (ResolvedCriteria with the parameters' values in place); a key that does
    /// not fit the statement, or no statement, gives ""; values are not set.</summary>
    internal sealed class ParameterOperation : RequestOperation {
        private static readonly string[] Keys = { "Query", "SelectColumns", "Table", "Isjoin", "Jointable", "Criteria", "Orderby", "Groupby", "Limit", "Offset", "Insertselect", "Updateselect", "Upsertselect", "Deleteselect", "Bulkoperationcolumns", "Temptablecolumns", "Nullupdates", "Isschemaonly" };

        private readonly SqlParser parser;
        private readonly int behavior;

        public ParameterOperation(SqlParser parser, QueryParameterCollection parameters, int behavior) {
            this.parser = parser;
            this.behavior = behavior;
        }

        public string GetItemKeyPrefix() { return "_query"; }

        public string[] GetItemNames() { return Keys; }

        public string GetItemAttribute(string name, string value) { return ""; }

        public ArrayList GetItemValue(string name) {
            try {
                string text = Build(name);
                return text == null ? null : new ArrayList { text };
            } catch (Exception e) {
                throw new ConnectorException("ADOQueryItem", StringUtil.CJ(e), e);
            }
        }

        private string Build(string key) {
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            SqlStatement statement = parser == null ? null : parser.GetStatement();
            if (statement == null) {
                return "";
            }
            SqlStatement select = statement is SqlInsertStatement ? ((SqlInsertStatement)statement).GetSelect() : statement is SqlUpdateStatement ? ((SqlUpdateStatement)statement).GetSelect() : statement is SqlUpsertStatement ? ((SqlUpsertStatement)statement).GetSelect() : statement is SqlDeleteStatement ? ((SqlDeleteStatement)statement).GetSelect() : null;
            switch (key.ToLowerInvariant()) {
                case "query": return parser.GetOriginal();
                case "selectcolumns": return builder.BuildColumns(statement.GetColumns());
                case "table": return builder.BuildTable(statement.GetTable());
                case "isjoin": return statement.GetTable().HasJoin() ? "True" : "False";
                case "jointable": return statement.GetTable().HasJoin() && statement.GetTable().GetJoin() != null ? builder.BuildTable(statement.GetTable().GetJoin().GetTable()) : "";
                case "criteria": return builder.BuildCriteria(statement.GetCriteria());
                case "resolvedcriteria":
                    SqlBuilder resolving = builder.Clone();
                    RebuildOptions options = resolving.GetBuildOptions();
                    options.SetResolveParameterValues(true);
                    resolving.SetBuildOptions(options);
                    return resolving.BuildCriteria(statement.GetCriteria());
                case "orderby": return statement is SqlSelectStatement ? OrderBy(builder, ((SqlSelectStatement)statement).GetOrderBy()) : "";
                case "groupby": return statement is SqlSelectStatement ? GroupBy(builder, ((SqlSelectStatement)statement).GetGroupBy()) : "";
                case "limit": return statement is SqlQueryStatement ? builder.BuildExpr(((SqlQueryStatement)statement).GetLimitExpr()) : "";
                case "offset": return statement is SqlQueryStatement ? builder.BuildExpr(((SqlQueryStatement)statement).GetOffsetExpr()) : "";
                case "insertselect": return statement is SqlInsertStatement && select != null ? builder.Build(statement) : "";
                case "updateselect": return statement is SqlUpdateStatement && select != null ? builder.Build(statement) : "";
                case "upsertselect": return statement is SqlUpsertStatement && select != null ? builder.Build(statement) : "";
                case "deleteselect": return statement is SqlDeleteStatement && select != null ? builder.Build(statement) : "";
                case "bulkoperationcolumns": return select == null ? "" : builder.BuildColumns(statement is SqlDeleteStatement ? select.GetColumns() : statement.GetColumns());
                case "temptablecolumns": return select == null ? "" : builder.BuildColumns(select.GetColumns());
                case "nullupdates": return NullUpdates(statement);
                case "isschemaonly": return behavior == 2 ? "True" : "False";
            }
            return "";
        }

        /// <summary>The ORDER BY list as SqlBuilder writes it in a SELECT (each expression, DESC when descending).</summary>
        private static string OrderBy(SqlBuilder builder, SqlCollection<SqlOrderSpec> specs) {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int i = 0; specs != null && i < specs.Count; i++) {
                text.Append(i > 0 ? ", " : "").Append(builder.BuildExpr(specs[i].GetExpr())).Append(specs[i].IsAscending() ? "" : " DESC");
            }
            return text.ToString();
        }

        /// <summary>The GROUP BY list as SqlBuilder writes it in a SELECT.</summary>
        private static string GroupBy(SqlBuilder builder, SqlCollection<SqlExpression> expressions) {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int i = 0; expressions != null && i < expressions.Count; i++) {
                text.Append(i > 0 ? ", " : "").Append(builder.BuildExpr(expressions[i]));
            }
            return text.ToString();
        }

        /// <summary>The update's columns set to NULL or to a parameter without a value, comma separated (088's NullUpdateColumnLister).</summary>
        private static string NullUpdates(SqlStatement statement) {
            System.Text.StringBuilder names = new System.Text.StringBuilder();
            if (statement is SqlUpdateStatement) {
                foreach (SqlColumn column in statement.GetColumns()) {
                    bool isNull = !column.IsValueParameter() && column.GetValueExpr() is SqlValueExpression && column.EvaluateValue().GetValueType() == SqlValueType.NULL;
                    if (column.IsValueParameter()) {
                        SqlValueExpression value = (SqlValueExpression)column.GetValueExpr();
                        isNull = value == null || value.GetParameterValue() == null;
                    }
                    if (isNull) {
                        names.Append(names.Length > 0 ? "," : "").Append(column.GetColumnName());
                    }
                }
            }
            return names.ToString();
        }
    }
}
