/*
 * Removes constant columns from the select list and, when nothing is left, puts one placeholder
 * column in their place. Constants stay when the modifier is shielded or the statement has no real
 * table. With no connection, the placeholder is a constant named COLUMN0. Otherwise it is a key
 * column, or else the first column, of a source table read through the connection, or the first
 * column of a subquery.
 */
using System.Data.Common;

using EvdeFen.Sql;
using Line = EvdeFen.Sql.CLAUSE_LINE;


namespace SqlFunctions {
  internal sealed class EmptyColumnModifier : SqlModifier {

    private IDataConnection m_connection;
    //
    // Keeps constant columns in the select list.
    private bool m_shielded;
    private SqlParser m_parser;
    //
    // Set when the statement has no real table.
    private bool m_labeled;

    public EmptyColumnModifier(SqlParser parser, bool shielded, IDataConnection connection) {
      m_parser = parser; m_shielded = shielded; this.m_connection = connection;
      if (parser.GetStatement() != null) {
        // A missing table, or a table name that IsNoTable accepts, sets m_labeled; a null
        // statement leaves it false.
        if ((parser.GetStatement().GetTable() == null) || ((SqlUtilities.IsNoTable(parser.GetStatement().GetTable().GetName())))) {
          m_labeled = true;
        }
      }

    }

    protected override SqlCollection<T> Visit<T>(SqlCollection<T> list) {
      if (_clause != CLAUSE_TYPE.COLUMNS) {
        return list;
      }
      if (!this._statuses.BreakIfNull() && this._statuses.Current().Clause != Line.NONE) {
        return list;
      }

      SqlCollection<T> became = new SqlCollection<T>();
      bool wasChanged = false;

      // Drop constant columns
      foreach (T obj in list) {
        if ((obj is SqlConstantColumn) && (!this.m_shielded && !this.m_labeled)) {
          wasChanged = true;
          continue;
        }

        became.Add(obj);
      }

      // Nothing removed
      if (wasChanged == false && list.Size() != 0) {
        return list;
      }

      // Columns remain
      if (became.Size() > 0) {
        // Example: unshielded SELECT 1, 'a' FROM t drops both constants, so became is empty and
        // control goes on to the placeholder.
        return became;
      }

      // Supply a placeholder column
      {
        SqlTable example = m_parser.GetStatement().GetTable();

        if (this.m_connection == null) {
          became.Add((T) (object) new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1")));
          return became;
        }
        // With a connection but no table, the result stays empty.
        if (example == null) {
          return became;
        }

        // Source Tables: prefer a key column, else the first column
        if (example.IsSourceTable()) {
          ColumnInfo[] keycols = this.m_connection.GetColumns(example.GetCatalog(), example.GetSchema(), example.GetName());
          SqlColumn scol = null;

          foreach (ColumnInfo colinfo in keycols) {
            // The first key column in the connection's order is used; without a key the first
            // column is used, and a table with no columns falls back to the COLUMN0 constant.
            if (colinfo.GetIsKey()) {
              scol = new SqlGeneralColumn(example, colinfo.GetColumnName(), colinfo.GetColumnName());
              break;
            }
          }

          if (scol == null) {
            if (keycols.Length != 0) {
              scol = new SqlGeneralColumn(example, keycols[0].GetColumnName(), keycols[0].GetColumnName());
            } else {
              scol = new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1"));
            }
          }
          became.Add((T) (object) scol);
        } else {
          // Sub Queries: use the first column of the inner query
          SqlCollection<SqlColumn> colNew = example.GetQuery().GetColumns();
          if (colNew != null && colNew.Size() > 0) {
            SqlColumn colOld = colNew.Get(0);
            // The reference is qualified by the subquery table and named by the inner column's
            // alias; an inner query with no columns leaves the list empty.
            SqlGeneralColumn relay = new SqlGeneralColumn(example, colOld.GetAlias());
            became.Add((T) (object) relay);
          }
        }
      }
      return became;
    }
  }
}
