/*
 * Holds the parts of an OFFSET ... FETCH clause: the offset expression and its ROWS flag come from
 * the constructor, and the fetch expression with its FIRST and ROWS flags is added later through
 * SetFetchExpr.
 */
namespace EvdeFen.Sql {
 public sealed class SqlOffsetFetch {
  private SqlExpression offsetExpr;
  private bool offset_rows;
  private SqlExpression fetchExpr;
  private bool fetch_first;
  private bool fetch_rows;
  public SqlOffsetFetch(SqlExpression offset, bool offset_rows) {
   this.offsetExpr = offset;
   this.offset_rows = offset_rows;
  }
  /// <summary>
  /// Until this is called, the fetch expression stays null and both fetch flags stay false.
  /// </summary>
  public void SetFetchExpr(SqlExpression fetchExpr, bool fetch_first, bool fetch_rows) {
   this.fetchExpr = fetchExpr;
   this.fetch_first = fetch_first;
   this.fetch_rows = fetch_rows;
  }
  public bool GetOffsetRows() {
   return offset_rows;
  }
  public bool GetFetchRows() {
   return fetch_rows;
  }
  public SqlExpression GetFetchExpr() {
   return fetchExpr;
  }
  public SqlExpression GetOffsetExpr() {
   return offsetExpr;
  }
  public bool GetFetchFirst() {
   return fetch_first;
  }
 }
}
