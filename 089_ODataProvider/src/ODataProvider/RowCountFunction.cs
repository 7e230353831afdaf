/*
 * Evaluates the @@ROWCOUNT system variable when StringUtil2.f accepts the first argument against
 * that name, returning the index held in the connection's query state. It returns null when
 * arguments are missing, or there is no context, connection or state.
 */
using System.Data.Common;
using System.Xml.Serialization;

using EvdeFen.Sql;
using System.Net.Http;
using System.Security.Authentication;

using ODataProvider;

namespace ODataProvider {
  internal sealed class RowCountFunction : SystemFunctionBase {
    public RowCountFunction() : base("SYSTEM_VARIABLE", 11, 1, 1) {
    }

    public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
      if (args != null && args.Length != 0) {
        IDataConnection2 connection;
        QueryState state = null;
        if (context != null) {
          connection = (IDataConnection2)context.GetConnection();
          if (connection != null) {
            state = connection.GetSchemaProvider();
          }
        }
        if (StringUtil2.f((string)args[0], "@@ROWCOUNT")) {
          // A value of -1 marks "no count", and is also used when there is no state, so both cases
          // yield null.
          int rowCount = state != null ? state.GetIndex() : -1;
          if (rowCount <= -1) {
            return null;
          }
          return rowCount;
        }
      }
      return null;
    }
  }
}
