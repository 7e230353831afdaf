// ChangeCaptureAccess's metadata query, as 087's RealDbDataAccessBase.ExecuteSimpleQuery: a text run in the open
// transaction, with the command's BindByName set where the provider has it (Oracle's), the connection's time-out and the
// parameters by name as ExecuteQuery binds them (the time-out through the hook SetCommandTimeout, as 087 sets it), its rows read through RowReader; under the names the cache data accesses
// call it by, u and ExecuteMetadataQuery.
using System.Data.Common;
using System.Reflection;
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        protected internal RowReader u(string sql, QueryParameterCollection parameters) {
            DbCommand command = Connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            PropertyInfo property = command.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
            if (property != null) {
                property.SetValue(command, true, new object[0]);
            }
            SetCommandTimeout(command, commandTimeout);
            if (parameters != null) {
                foreach (QueryParameter parameter in parameters) {
                    DbParameter dbParameter = command.CreateParameter();
                    dbParameter.ParameterName = parameter.GetName();
                    dbParameter.Value = parameter.GetOriginalValue() ?? System.DBNull.Value;
                    command.Parameters.Add(dbParameter);
                }
            }
            LogQuery("Invoking executeSimpleQuery. SQL: " + sql, ano);
            return new RowReader(command.ExecuteReader());
        }

        protected internal RowReader ExecuteMetadataQuery(string sql, QueryParameterCollection parameters) { return u(sql, parameters); }
    }
}
