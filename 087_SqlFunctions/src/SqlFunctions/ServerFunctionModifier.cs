/*
 * Shrinks the select list to what the server can evaluate. Non-function columns, known aggregates
 * and functions the resolver accepts as server-side for the statement's table are kept. Any other
 * function is replaced by the columns its arguments read; SelectFunction finds them and normalizes
 * them against the statement's plain and constant columns. With lookup on, one shared
 * ColumnMatcher is retargeted before each add so that a matching column already in the new list is
 * not added again. When a replaced function had an alias, GROUP BY and ORDER BY are run through
 * ClauseAliasResolver on a scratch statement and written back.
 */
using System;
using System.Data.Common;

using EvdeFen.Sql;
using Line = EvdeFen.Sql.CLAUSE_LINE;

namespace SqlFunctions {
  internal sealed class ServerFunctionModifier : SqlModifier {

    private readonly IFunctionResolver _resolver;
    private readonly SqlTable TABLE;
    private readonly SqlParser PARSER;
    /// <summary>
    /// Plain and constant columns of the statement, filled once in the constructor; SelectFunction
    /// normalizes extracted columns against them.
    /// </summary>
    private SqlCollection<SqlColumn> COLUMNS;
    private readonly bool m_lookup;
    /// <summary>
    /// A single matcher is reused for every lookup, so its target must be set right before each
    /// FetchElement call.
    /// </summary>
    private readonly ColumnMatcher<SqlColumn> m_matcher = new ColumnMatcher<SqlColumn>();

    #region C'tor

    /// <summary>
    /// Lookup, and with it de-duplication, is on by default.
    /// </summary>
    public ServerFunctionModifier(IFunctionResolver resolver, SqlParser statement)
      : this(resolver, statement, true) {
    }

    public ServerFunctionModifier(IFunctionResolver resolver, SqlParser parser, bool lookup) {
      _resolver = resolver;
      this.PARSER = parser;
      // TABLE is read before columnss runs, and it is the table passed to the resolver for every
      // function check.
      this.TABLE = this.PARSER.GetStatement().GetTable();
      m_lookup = lookup;

      columnss();
    }
    #endregion

    #region Private Methods

    /*
     * Collects the plain and constant columns of the statement.
     */
    private void columnss() {
      COLUMNS = new SqlCollection<SqlColumn>();
      foreach (SqlColumn iColumn in PARSER.GetStatement().GetColumns()) {
        if (iColumn is SqlGeneralColumn) {
          COLUMNS.Add(iColumn);
        } else if (iColumn is SqlConstantColumn) {
          COLUMNS.Add(iColumn);
        }
      }
    }

    /*
     * Checks whether the expression can be evaluated by the server.
     */
    private bool YesOrNo(SqlExpression p1, IFunctionResolver p2) {

      // Column
      if (p1 is SqlGeneralColumn) {
        // Plain columns, constants and values count as evaluable; operations, conditions and
        // criteria count only when both sides do, checked recursively.
        return true;
      }

      // Constant
      if (p1 is SqlConstantColumn) {
        return true;
      }

      // Value
      if (p1 is SqlValueExpression) {
        return true;
      }

      // Operation
      if (p1 is SqlOperationColumn) {
        SqlOperationExpression oexp = (SqlOperationExpression) ((SqlOperationColumn) p1).GetExpr();
        return YesOrNo(oexp.GetLeft(), p2) && YesOrNo(oexp.GetRight(), p2);
      }

      // Condition
      if (p1 is SqlCondition) {
        SqlCondition con = (SqlCondition) p1;
        return YesOrNo(con.GetLeft(), p2) && YesOrNo(con.GetRight(), p2);
      }

      // Condition Not
      if (p1 is SqlConditionNot) {
        SqlConditionNot condnot = (SqlConditionNot) p1;
        return YesOrNo(condnot.GetCondition(), p2);
      }

      // Criteria (combinations of conditions)
      if (p1 is SqlCriteria) {
        return YesOrNo(((SqlCriteria) p1).GetLeft(), p2) && YesOrNo(((SqlCriteria) p1).GetRight(), p2);
      }

      // Function
      if (p1 is SqlFormulaColumn) {
        SqlFormulaColumn scol = (SqlFormulaColumn) p1;

        // A function is judged only by IsServerSideFunction for TABLE; its parameters are not
        // inspected here.
        if (!p2.IsServerSideFunction(this.TABLE, scol)) {
          return false;
        }
        return true;
      }
      // Expression kinds not listed above count as evaluable.
      return true;  // default
    }


    #endregion
    #region Clauser


    protected override SqlCollection<T> Visit<T>(SqlCollection<T> list) {

      // Only the select list is rewritten, and only when BreakIfNull returns true or the current
      // status clause line is NONE.
      if (_clause != CLAUSE_TYPE.COLUMNS) {
        return list;
      }

      if (!this._statuses.BreakIfNull() && this._statuses.Current().Clause != Line.NONE) {
        return list;
      }

      SqlCollection<T> newElements = new SqlCollection<T>();
      bool wasChanged = false;

      // ser_lst is scratch space cleared before each lookup; FetchElement fills it with entries of
      // newElements that the matcher accepts, so an empty result means the column is new.
      SqlCollection<SqlColumn> ser_lst = new SqlCollection<SqlColumn>();
      foreach (T element in list) {
        bool keepElement = false;

        // Anything that is not a function stays as it is.
        if (!(element is SqlFormulaColumn)) {
          keepElement = true;
        }

        // Known aggregates stay as well.
        if (!keepElement) {
          // Known aggregates are kept by name without asking the resolver.
          if (element is SqlFormulaColumn && SqlUtilities.IsKnownAggragation(((SqlColumn) (object) element).GetColumnName())) {
            keepElement = true;
          }
        }

        // So do functions the server can evaluate.
        if (!keepElement && YesOrNo((SqlExpression) (object) element, this._resolver)) {
          keepElement = true;
        }

        if (keepElement) {
          if (m_lookup) {
            this.m_matcher.SetTarget((SqlColumn) (object) element);
            ser_lst.Clear();
            // The matcher matches only general columns, so repeated constants and functions are
            // added each time.
            SqlUtilities.FetchElement<SqlColumn>((SqlCollection<SqlColumn>) (object) newElements, ser_lst, this.m_matcher);

            if (ser_lst.Size() == 0) {
              newElements.Add(element);
            }
          } else {
            newElements.Add(element);
          }

        } else {
          // Replace the function by the columns it reads.
          foreach (SqlColumn column in SelectFunction((SqlExpression) (object) element, COLUMNS, _resolver)) {

            if (m_lookup) {
              this.m_matcher.SetTarget(column);
              ser_lst.Clear();
              SqlUtilities.FetchElement<SqlColumn>((SqlCollection<SqlColumn>) (object) newElements, ser_lst, this.m_matcher);

              if (ser_lst.Size() == 0) {
                newElements.Add((T) (object) column);
              }
            } else {
              newElements.Add((T) (object) column);
            }

          }

          // The alias disappears with the function, so clauses that referred to it are resolved on
          // a scratch statement whose table has an empty name and whose select list holds only
          // this element.
          if ((element is SqlColumn) && (((SqlColumn) (object) element).HasAlias())) {
            SqlQueryStatement qquery = (SqlQueryStatement) this._statement;
            //
            // Resolve the alias in the GROUP BY clause.
            if (qquery.GetGroupBy().Size() > 0) {
              ClauseAliasResolver hDls = new ClauseAliasResolver(null, null, CLAUSE_TYPE.GROUPBY);
              SqlSelectStatement push = new SqlSelectStatement((Dialect) null);
              push.SetTable(new SqlTable(String.Empty));
              SqlCollection<SqlColumn> became1 = new SqlCollection<SqlColumn>();
              became1.Add((SqlColumn) (object) element);
              push.SetColumns(became1);
              // The statement's own each-group-by setting is carried into the scratch statement
              // and back out again.
              push.SetGroupByClause(qquery.GetGroupBy(), qquery.GetEachGroupBy());
              hDls.Run(push, null);
              ((SqlSelectStatement) qquery).SetGroupByClause(push.GetGroupBy(), qquery.GetEachGroupBy());
            }

            //
            // Resolve the alias in the ORDER BY clause.
            if (qquery.GetOrderBy().Size() > 0) {
              ClauseAliasResolver hNew = new ClauseAliasResolver(null, null, CLAUSE_TYPE.GROUPBY);
              SqlSelectStatement push = new SqlSelectStatement((Dialect) null);
              push.SetTable(new SqlTable(String.Empty));
              SqlCollection<SqlColumn> became = new SqlCollection<SqlColumn>();
              became.Add((SqlColumn) (object) element);
              push.SetColumns(became);
              push.SetOrderBy(qquery.GetOrderBy());
              hNew.Run(push, null);
              qquery.SetOrderBy(push.GetOrderBy());
            }
          }

          // Any replaced function marks the list changed, even when every extracted column was a
          // duplicate and nothing was added.
          wasChanged = true;
        }
      }

      if (wasChanged) {
        return newElements;
      }
      return list;
    }
    #endregion
    #region Col

    /// <summary>
    /// Returns the columns an expression needs. A column the server can evaluate is returned whole,
    /// and a function yields the columns of its parameters. Operations, conditions, criteria and
    /// negations yield their operands' columns, normalized against collection; other expressions
    /// yield nothing.
    /// </summary>
    private SqlCollection<SqlColumn> SelectFunction(SqlExpression column, SqlCollection<SqlColumn> collection, IFunctionResolver resolver) {
      SqlCollection<SqlColumn> list = new SqlCollection<SqlColumn>();
      if (column is SqlColumn && YesOrNo(column, resolver)) {
        list.Add((SqlColumn) column);
        return list;
      }

      // Function
      if (column is SqlFormulaColumn) {
        foreach (SqlExpression exp in ((SqlFormulaColumn) column).GetParameters()) {
          foreach (SqlColumn colm in SelectFunction(exp, collection, resolver)) {
            list.Add(colm);
          }
        }
        return list;
      }

      // Operation
      if (column is SqlOperationColumn) {
        // An operation column that cannot be evaluated as a whole is unwrapped, so its expression
        // is split into operands below.
        column = ((SqlOperationColumn) column).GetExpr();
      }

      if (column is SqlOperationExpression) {
        SqlOperationExpression opexp = (SqlOperationExpression) column;
        {
          SqlExpression left = opexp.GetLeft();
          foreach (SqlColumn col in SelectFunction(left, collection, resolver)) {
            list.Add(Normalizer.NormalizeColumn(col, collection));
          }
        }
        {
          SqlExpression right = opexp.GetRight();
          foreach (SqlColumn col in SelectFunction(right, collection, resolver)) {
            // Columns from both operands are normalized against the statement's columns.
            list.Add(Normalizer.NormalizeColumn(col, collection));
          }
        }
        return list;
      }

      // Column
      if (column is SqlGeneralColumn) {
        list.Add(Normalizer.NormalizeColumn((SqlGeneralColumn) column, collection));
        return list;
      }

      // Criteria
      if (column is SqlCriteria) {
        {
          SqlExpression left = ((SqlCriteria) column).GetLeft();
          foreach (SqlColumn col in SelectFunction(left, collection, resolver)) {
            list.Add(Normalizer.NormalizeColumn(col, collection));
          }
        }
        {
          SqlExpression right = ((SqlCriteria) column).GetRight();
          foreach (SqlColumn col in SelectFunction(right, collection, resolver)) {
            list.Add(Normalizer.NormalizeColumn(col, collection));
          }
        }
        return list;
      }

      // Condition
      if (column is SqlCondition) {
        {
          SqlExpression left = ((SqlCondition) column).GetLeft();
          foreach (SqlColumn col in SelectFunction(left, collection, resolver)) {
            list.Add(Normalizer.NormalizeColumn(col, collection));
          }
        }
        {
          SqlExpression right = ((SqlCondition) column).GetRight();
          foreach (SqlColumn col in SelectFunction(right, collection, resolver)) {
            list.Add(Normalizer.NormalizeColumn(col, collection));
          }
        }
        return list;
      }

      // Condition Not
      if (column is SqlConditionNot) {
        {
          SqlExpression condNot = ((SqlConditionNot) column).GetCondition();
          foreach (SqlColumn col in SelectFunction(condNot, collection, resolver)) {
            list.Add(Normalizer.NormalizeColumn(col, collection));
          }
        }
        return list;
      }

      return list;
    }

    /// <summary>
    /// CompareTo returns 0 only when the candidate is a general column with the target's alias and
    /// name, and either both tables are null or both have equal alias and name; every other case,
    /// including a null target or candidate, returns -1.
    /// </summary>
    private sealed class ColumnMatcher<TColumn> : ISqlElementComparable<TColumn> where TColumn : SqlColumn {

      private SqlColumn m_target;

      public void SetTarget(SqlColumn column) {
        this.m_target = column;
      }

      public int CompareTo(TColumn column) {

        if ((object) column == null || this.m_target == null) {
          return (-1);
        }

        // Column
        if (!(column is SqlGeneralColumn)) {
          return (-1);
        }
        if (!StringUtil2.AreEqual(this.m_target.GetAlias(), column.GetAlias())) {
          return (-1);
        }
        if (!StringUtil2.AreEqual(this.m_target.GetColumnName(), column.GetColumnName())) {
          return (-1);
        }
        if (this.m_target.GetTable() == null && column.GetTable() == null) {
          return 0;
        }
        if (this.m_target.GetTable() != null && column.GetTable() != null &&
          StringUtil2.AreEqual(this.m_target.GetTable().GetAlias(), column.GetTable().GetAlias()) &&
          StringUtil2.AreEqual(this.m_target.GetTable().GetName(), column.GetTable().GetName())) {
          return 0;
        }

        return (-1);
      }
    }

    #endregion

  }

}
