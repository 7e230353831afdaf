/*
 * Evaluates SCOPE_IDENTITY by finding the key columns of the table recorded in the connection's
 * evaluator and returning that key's value from the first row of the last results. Only a
 * ProviderConnection2 whose evaluator has a non-empty table name is consulted. In any other case,
 * or when the lookup throws any exception, the result is null.
 */
namespace SqlFunctions {

#nullable disable

    using System;

    using EvdeFen.Sql;


    internal sealed class ScopeIdentityFunction : SqlFunctionBase {

        public ScopeIdentityFunction() : base("SCOPE_IDENTITY", 16, 0, 0) {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args){
            IDataConnection connection = context.GetConnection();
            if (connection is ProviderConnection2){
                ResultContext results = ((ProviderConnection2)connection).GetEvaluator();
                if (results != null && !StringUtil2.IsNullOrEmpty(results.GetTableName())){
                    try {
                        ColumnInfo[] columns = connection.GetColumns(results.GetCatalog(), results.GetSchema(), results.GetTableName());
                        for (int index = 0; columns != null && index < columns.Length; index++) {
                            if (columns[index].GetIsKey()){
                                string keyName = columns[index].GetColumnName();
                                ItemList<DataRow2> rows = results.GetLastResults();
                                if (rows != null && rows.Count() > 0 && keyName != null){
                                    // The first key column found while result rows exist decides
                                    // the value, which is read under the column's lower-cased
                                    // name.
                                    return rows.GetAt(0).GetValue(keyName.ToLower());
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
