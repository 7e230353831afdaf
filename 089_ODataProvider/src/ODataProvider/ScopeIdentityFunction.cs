/*
 * Evaluates SCOPE_IDENTITY for ODataConnection2 connections. It reads the key columns of the table
 * named in the connection's query state, then returns the value of a key column from the state's
 * last results. Otherwise it returns null.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;

using EvdeFen.Sql;
using System.Net.Http;
using System.Security.Authentication;

using ODataProvider;

namespace ODataProvider {
  internal sealed class ScopeIdentityFunction : SqlFunctionBase {
    public ScopeIdentityFunction() : base("SCOPE_IDENTITY", 16, 0, 0) {
    }

    public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
      EvdeFen.Sql.IDataConnection connection = context.GetConnection();
      if (connection is ODataConnection2) {
        QueryState state = ((ODataConnection2)connection).GetSchemaProvider();
        if (state != null && !StringUtil.Nm(state.GetTableName())) {
          try {
            EvdeFen.Sql.ColumnInfo[] columns = connection.GetColumns(state.GetCatalogName(), state.GetSchemaName(), state.GetTableName());
            // The loop returns on the first key column with a non-null name once the results pass
            // the Ux check, so a composite key gives back only one value.
            for (int i = 0; columns != null && i < columns.Length; i++) {
              if (columns[i].GetIsKey()) {
                string keyName = columns[i].GetColumnName();
                ItemList2<DataRow2> results = state.GetLastResults();
                if (results != null && results.Ux() > 0 && keyName != null) {
                  // Result values are looked up by the lowercased key column name.
                  return results.VI(0).Dq(keyName.ToLower());
                }
              }
            }
          } catch (Exception) {
          }
        }
      }
      return null;
    }
  }
}
