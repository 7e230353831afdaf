/*
 * Replaces HAVING references to select-list aliases with the aliased column. The constructor keeps
 * the aliased columns of the given list. When there are none, the set stays null and every column
 * passes through unchanged.
 */
using EvdeFen.Sql;
using Line = EvdeFen.Sql.CLAUSE_LINE;

namespace SqlFunctions {
  internal sealed class HavingAliasModifier : SqlModifier {

    private SqlCollection<SqlColumn> _aliasColumns;
    private readonly SqlCollection<SqlColumn> _origColumns;

    public HavingAliasModifier(SqlCollection<SqlColumn> columns) {
      _origColumns = columns;
      foreach (SqlColumn iColumn in _origColumns) {
        if (iColumn.HasAlias()) {
          if (_aliasColumns == null) {
            _aliasColumns = new SqlCollection<SqlColumn>();
          }
          _aliasColumns.Add(iColumn);
        }
      }
    }

    protected override SqlColumn Visit(SqlColumn column) {
      if (_aliasColumns == null) {
        return column;
      }

      if (!this._statuses.BreakIfNull() && this._statuses.Current().Clause != Line.NONE) {
        return column;
      }

      if (_clause != CLAUSE_TYPE.HAVING) {
        return column;
      }

      if (column is SqlGeneralColumn) {
        // A table-qualified name is never matched against aliases.
        if (column.GetTable() != null) {
          return column;
        }

        SqlColumn aliasMatch = null;
        foreach (SqlColumn aliasColumn in _aliasColumns) {
          if (StringUtil2.AreEqual(aliasColumn.GetAlias(), column.GetColumnName())) {
            aliasMatch = aliasColumn;
            break;
          }
        }

        if (aliasMatch != null) {
          // Example: with SELECT price * qty AS total, HAVING total > 10 gets a column that
          // ColumnBuilder builds around price * qty; the first matching alias wins.
          SqlColumn column1 = (SqlColumn)(new ColumnBuilder().WithExpression(aliasMatch).Build());
          column = column1;
        }

        return column;
      }
      // Columns that are not general columns go to the base visitor.
      return base.Visit(column);
    }
  }

}
