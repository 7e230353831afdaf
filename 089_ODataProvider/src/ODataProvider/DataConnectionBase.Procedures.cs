// DataConnectionBase.BuildProcedureArguments, the arguments of a stored procedure call
// that RdsConnection hands to sys_call.rsd, like its twin 088's DataAccess.BuildProcedureParameters: from a parsed EXEC
// (named arguments by name without '@', others by position) or CALL, else from the bound parameters ("ids#2", an item
// of an array parameter, is looked up as "ids"); the procedure's parameters are read when the caller gives none.
// Plainest form: values are written as text (088 also reformats date texts through its converters).
using System;
using EvdeFen.Sql;

namespace ODataProvider
{
    internal abstract partial class DataConnectionBase
    {
        protected internal ArgumentList BuildProcedureArguments(SQLQuery query, QueryParameterCollection parameters, StoredProcedureParameterCollection procedureParameters)
        {
            SqlParser parser = query.GetQuery();
            ArgumentList result = new ArgumentList();
            SqlStatement statement = parser.GetStatement();
            if (procedureParameters == null && statement != null && statement.GetTable() != null)
            {
                SqlTable table = statement.GetTable();
                procedureParameters = new StoredProcedureParameterCollection(GetProcedureParameters(table.GetCatalog(), table.GetSchema(), table.GetName()));
            }
            if (statement != null && parser.GetStatementType() == StatementType.EXEC)
            {
                var columns = statement.GetColumns();
                for (int i = 0; i < columns.Count; i++)
                {
                    SqlColumn column = columns[i];
                    string name = column.GetColumnName();
                    SpParameterInfo info = name != null ? FindArgument(procedureParameters, name = name.TrimStart('@')) : ArgumentAt(procedureParameters, i);
                    AddArgument(result, name, ((SqlValueExpression)column.GetValueExpr()).GetParameterValue(), info);
                }
            }
            else if (statement != null && parser.GetStatementType() == StatementType.CALL)
            {
                SqlCollection<SqlValueExpression> arguments = ((SqlCallSPStatement)statement).GetParameterList();
                for (int i = 0; i < arguments.Size(); i++)
                {
                    SqlValueExpression argument = arguments.Get(i);
                    object value = argument.GetParameterValue();
                    SpParameterInfo info;
                    if (argument.IsParameter())
                    {
                        info = FindArgument(procedureParameters, argument.GetParameterName() == null ? null : argument.GetParameterName().TrimStart('@'));
                    }
                    else
                    {
                        value = argument.Evaluate().GetValueAsString((string)null);
                        info = ArgumentAt(procedureParameters, i);
                    }
                    if (info == null)
                    {
                        throw new ConnectorException("MIRORELContextBase", StringUtil.Format("The parameter '{0}' does not exist.", new object[] { argument.IsParameter() ? argument.GetParameterName() : (object)i }));
                    }
                    AddArgument(result, null, value, info);
                }
            }
            else if (statement != null)
            {
                throw new ConnectorException("MIRORELContextBase", "Retrieving SP args is failed. Query: " + parser.GetOriginal());
            }
            else if (parameters != null)
            {
                foreach (QueryParameter parameter in parameters)
                {
                    string name = parameter.GetName();
                    int hash = name.IndexOf("#");
                    AddArgument(result, name, parameter.GetOriginalValue(), FindArgument(procedureParameters, hash > 0 ? name.Substring(0, hash) : name));
                }
            }
            return result;
        }

        private static SpParameterInfo FindArgument(StoredProcedureParameterCollection parameters, string name)
        {
            int index = parameters == null || name == null ? -1 : parameters.FindParameterIndex(null, name);
            return index <= -1 ? null : parameters.GetParameterAt(index);
        }

        private static SpParameterInfo ArgumentAt(StoredProcedureParameterCollection parameters, int index)
        {
            return parameters == null || index >= parameters.t() ? null : parameters.GetParameterAt(index);
        }

        private static void AddArgument(ArgumentList result, string name, object value, SpParameterInfo info)
        {
            if (value == null) return;
            string key = name == null && info != null ? info.GetParameterName() : name;
            result.Set(key, value is string || value is System.IO.Stream ? value : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
