/*
 * Holds one function argument's column description and value exactly as passed to the constructor,
 * and returns each unchanged through its getter.
 */
using System.Data.Common;

using EvdeFen.Sql;
using Line = EvdeFen.Sql.CLAUSE_LINE;

namespace SqlFunctions {
  internal class FunctionArgument : IFunctionArg {

    private ColumnInfo binding_dynamic;
    private SqlValue binding_static;

    public FunctionArgument(ColumnInfo column, SqlValue value) {
      binding_dynamic = column;
      binding_static = value;
    }

    public ColumnInfo GetDynamicBinding() {
      return binding_dynamic;
    }

    public SqlValue GetStaticBinding() {
      return this.binding_static;
    }
  }
}
