/*
 * Handles SCOPE_IDENTITY. BindAndResolve asks the function that ParentConnection.Mp() returns for
 * SCOPE_IDENTITY whether it is server side. ExecuteStatement then either forwards the query to a
 * new DataQueryBase or returns a prepared wrapper over an empty, column-less result.
 */
using EvdeFen.Sql;

namespace ODataProvider {
internal sealed class ScopeIdentityHandler : StatementBase {

  /// <summary>
  /// Set in BindAndResolve, so binding must come before execution. False selects the local empty
  /// result.
  /// </summary>
  private bool isServerSide;

  protected internal override void BindAndResolve() {
    IFunction function = ParentConnection.Mp().GetFunction(new SqlFormulaColumn("SCOPE_IDENTITY", new SqlCollection<SqlExpression>()));
    this.isServerSide = function.IsServerSideFunction();
  }

  protected internal override IResultSet ExecuteStatement() {
    if (this.isServerSide) {
      DataQueryBase query = new DataQueryBase();
      query.SetConnection(ParentConnection);
      query.SetParser(Parser);
      query.SetOptions(1);
      query.ResolveTable();
      return query.ExecuteStatement();
    }
    EvdeFen.Sql.IResultSet empty = new ResultFactory(ParentConnection, null).f(new ColumnInfo[] { }, new ObjectList()).W();
    POP rowState = new POP(ParentConnection, null, new ColumnInfo[] { });
    rowState.SetOption(DbOptions.SourceResolvesFunctions, "Disable");
    WrapperResultSet result = new WrapperResultSet(ParentConnection, Parser.GetStatement(), empty);
    result.SetColumnResolver(new ColumnInfoBuilder(empty.GetMetadata()));
    result.SetRowState(rowState);
    result.SetUseAliases(false);
    result.Prepare();
    return result;
  }
}
}
