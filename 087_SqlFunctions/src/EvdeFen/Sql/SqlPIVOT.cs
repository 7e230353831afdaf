/*
 * Stores a PIVOT clause's type, value and pivot columns, column expressions and alias as passed to
 * the constructor, and exposes them only through getters.
 */
namespace EvdeFen.Sql {
 public class SqlPIVOT {
  private readonly PIVOTType pType;
  private readonly SqlColumn value_column;
  private readonly SqlColumn pivot_column;
  private readonly SqlExpression[] column_list;
  private readonly string alias;

        public SqlPIVOT(PIVOTType type, SqlColumn value, SqlColumn pColumn, SqlExpression[] column_list, string alias) {
   this.pType = type;
   this.value_column = value;
   this.pivot_column = pColumn;
   this.column_list = column_list;
   this.alias = alias;
  }
  public string GetAlias() {
   return alias;
  }
  /// <summary>
  /// Returns the stored pivot type, and for callers holding this class type it hides
  /// object.GetType.
  /// </summary>
  public PIVOTType GetType() {
   return pType;
  }
  public SqlColumn GetValueColumn() {
   return value_column;
  }
  public SqlColumn GetPivotColumn() {
   return pivot_column;
  }
  public SqlExpression[] GetColumnList() {
   return column_list;
  }
 }
}
