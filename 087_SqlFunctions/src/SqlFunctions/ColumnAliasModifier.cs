/*
 * Rewrites column references in a parsed statement as the visitor walks it. At construction the
 * select list is split into plain and constant columns, which serve as the reference set for
 * Normalizer, and formula columns, which serve as alias sources. In the select list, plain columns
 * are normalized only when the select modifier is off. In HAVING, a name matching a formula's
 * alias is replaced by that formula; otherwise the column is normalized and loses its alias. ORDER
 * BY specs and collections are rebuilt only when a visited column comes back as a different
 * object.
 */
using System.Data.Common;

using EvdeFen.Sql;
using Line = EvdeFen.Sql.CLAUSE_LINE;

namespace SqlFunctions {
  internal class ColumnAliasModifier : SqlModifier {

    //
    // Whether the select modifier is used instead of elimination.
    private readonly bool m_useSelectModifier = false;
    //
    // Plain and constant columns of the statement.
    private SqlCollection<SqlColumn> m_webSafeColumns;
    private SqlCollection<SqlFormulaColumn> m_formulaColumns;
    private SqlParser m_parser;

    #region C'tor
    /// <summary>
    /// Initialize reads the parser's statement, so the parser must already hold a statement when
    /// the modifier is built.
    /// </summary>
    public ColumnAliasModifier(SqlParser parser, bool useSelectModifier) {
      m_useSelectModifier = useSelectModifier;
      m_parser = parser;

      Initialize();
    }
    #endregion

    #region Private Methods

    private void Initialize() {
      m_webSafeColumns = new SqlCollection<SqlColumn>();
      m_formulaColumns = new SqlCollection<SqlFormulaColumn>();

      //
      // Splits the statement's columns into plain/constant columns and formula columns.
      foreach (SqlColumn iColumn in m_parser.GetStatement().GetColumns()) {
        // Columns of any other kind go into neither set, so they are never normalization targets
        // or alias sources.
        if (iColumn is SqlGeneralColumn) {
          m_webSafeColumns.Add(iColumn);
        } else if (iColumn is SqlFormulaColumn) {
          m_formulaColumns.Add((SqlFormulaColumn) iColumn);
        } else if (iColumn is SqlConstantColumn) {
          m_webSafeColumns.Add(iColumn);
        }
      }
    }

    //
    // True when elimination is used rather than the select modifier.
    private bool WasSelectLike() {
      return (!m_useSelectModifier);
    }

    #endregion

    #region SqlModifier Methods

    protected override SqlColumn Visit(SqlColumn column) {

      // Rewriting happens only when BreakIfNull returns true or the current status has clause line
      // NONE; otherwise the column passes through unchanged.
      if (!_statuses.BreakIfNull() && _statuses.Current().Clause != Line.NONE) {
        return column;
      }

      if (column is SqlGeneralColumn) {
        if (_clause == CLAUSE_TYPE.COLUMNS) {
          if (WasSelectLike()) {
            column = Normalizer.NormalizeColumn(column, m_webSafeColumns);
          }
        } else if (_clause == CLAUSE_TYPE.HAVING) {

          // Example: for SELECT SUM(x) AS total ... HAVING total > 5, the reference total matches
          // the formula's alias and becomes SUM(x); the first formula with a matching alias wins.
          bool wasAlias = false;
          SqlFormulaColumn wasFormula = null;
          if (column is SqlGeneralColumn) {
            foreach (SqlFormulaColumn iColumn in m_formulaColumns) {
              if (iColumn.HasAlias() && StringUtil2.AreEqual(iColumn.GetAlias(), column.GetColumnName())) {
                wasAlias = true;
                wasFormula = iColumn;
                break;
              }
            }
          }

          if (wasAlias) {
            // The new formula copies the name, parameters and OVER clause but not the alias, so
            // HAVING gets the expression rather than an alias reference.
            column = new SqlFormulaColumn(wasFormula.GetColumnName(), wasFormula.GetParameters(), wasFormula.GetOverClause());
          } else {
            if (WasSelectLike()) {
              column = Normalizer.NormalizeColumn(column, m_webSafeColumns);
              //
              // Remove the alias if the resolved column has one.
              if (column.HasAlias()) {
                column = DupleThree(column);
              }
            }
          }
        }
      }

      return column;
    }

    protected override SqlOrderSpec Visit(SqlOrderSpec order) {

      if (_clause == CLAUSE_TYPE.ORDERBY && order.GetExpr() is SqlColumn) {
        SqlColumn column1 = (SqlColumn) order.GetExpr();
        SqlColumn column2 = Visit((SqlColumn) order.GetExpr());
        // The spec is rebuilt, keeping direction and null placement, only when Visit returned a
        // different column object.
        if (column1 != column2) {
          order = new SqlOrderSpec(column2, order.GetOrder(), order.IsNullsFirst(), order.HasNulls());
        }
      }

      return order;
    }

    protected override SqlCollection<T> Visit<T>(SqlCollection<T> elementCollection) {

      // When nothing changed, the original collection instance is returned, so a change shows up
      // as a new reference.
      SqlCollection<T> newElements = new SqlCollection<T>();
      bool wasChanged = false;

      foreach (T element in elementCollection) {

        if (element is SqlColumn) {
          SqlColumn column = Visit((SqlColumn) (object) element);

          if ((object) column != (object) element) {
            wasChanged = true;
          }

          newElements.Add((T) (object) column);

        } else if (element is SqlOrderSpec) {
          SqlOrderSpec spec = Visit((SqlOrderSpec) (object) element);

          if ((object) spec != (object) element) {
            // A null spec drops the entry from the rebuilt list.
            if (spec != null) {
              newElements.Add((T) (object) spec);
            }
            wasChanged = true;
          } else {
            newElements.Add(element);
          }

        } else {
          newElements.Add(element);
        }
      }

      if (wasChanged) {
        return newElements;
      }
      return elementCollection;
    }


    /// <summary>
    /// Returns an alias-free copy of a general or constant column; a column without an alias, or of
    /// another kind, comes back as the same object.
    /// </summary>
    private static SqlColumn DupleThree(SqlColumn column) {
      SqlColumn sqlColumn = column;
      if (column.HasAlias()) {
        if (column is SqlGeneralColumn) {
          SqlGeneralColumn generalColumn = (SqlGeneralColumn) column;
          sqlColumn = new SqlGeneralColumn(generalColumn.GetTable(), generalColumn.GetColumnName(), null, generalColumn.GetValueExpr());
        } else if (column is SqlConstantColumn) {
          sqlColumn = new SqlConstantColumn((SqlValueExpression) ((SqlConstantColumn) column).GetExpr());
        }
      }
      return sqlColumn;
    }

    #endregion

  }

}
