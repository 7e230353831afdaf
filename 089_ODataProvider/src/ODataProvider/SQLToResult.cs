/*
 * Rewrites a query whose table carries a chain of cross applies into a plain query, and supplies
 * the shared item iteration for sources that read structured text. CrossApplyRewriter reads the
 * arguments of each cross apply's table-valued function and, in SimplifyQuery, removes the cross
 * applies, drops select columns and conditions that name cross-apply columns, then appends one
 * column per cross apply holding its first argument. ColumnReaderBase2 loads a column value from
 * the current inner row, steps through the items under a root path, and steps through the
 * instances of declared columns repeated within an item before moving on.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider
{
  /// <summary>
  /// Simplifies a query that has CrossApply and converts it to a SQLQuery.
  /// </summary>
  internal sealed class CrossApplyRewriter
  {
    /// <summary>
    /// Gets the first argument of the given CROSSAPPLY node.
    /// </summary>
    public static SqlExpression GetFirstArgument(
      SqlCrossApply crossApply)
    {
      return GetArgumentAt(crossApply, 0);
    }

    /// <summary>
    /// Returns the root path.
    /// </summary>
    public static string GetPathArgument(
      SqlCrossApply crossApply)
    {
      SqlExpression argument = GetArgumentAt(crossApply, 1);
      if (argument != null)
      {
        // The argument is evaluated here without any row, so it must be constant; otherwise a
        // SqlException naming RootPath is thrown.
        if (argument.IsEvaluatable() == false)
        {
          throw ErrorFactory3.A(
            "SqlException",
            "Argument '{0}' to table-valued function '{1}' must be a constant expression.",
            "RootPath", GetFunctionName(crossApply));
        }
        return argument.Evaluate().GetValueAsString("");
      }
      return null;
    }

    /// <summary>
    /// Returns the flags for specifying other modifications.
    /// </summary>
    public static int GetFlagsArgument(SqlCrossApply crossApply)
    {
      SqlExpression argument = GetArgumentAt(crossApply, 2);
      if (argument != null)
      {
        if (argument.IsEvaluatable() == false)
        {
          throw ErrorFactory3.A(
            "SqlException",
            "Argument '{0}' to table-valued function '{1}' must be a constant expression.",
            "Flags", GetFunctionName(crossApply));
        }
        return argument.Evaluate().GetValueAsInt(0);
      }
      // A missing flags argument counts as 0.
      return 0;
    }

    /// <summary>
    /// Gets the specified argument number of the given CROSSAPPLY node.
    /// For example, to get the first argument, pass a value of 0 for index.
    /// </summary>
    public static SqlExpression GetArgumentAt(
      SqlCrossApply crossApply,
      int index)
    {
      SqlFormulaColumn function = crossApply.GetTableValuedFunction();
      // Null when the function has index or fewer parameters, so trailing arguments can be left
      // out.
      if (function.GetParameters().Size() > index)
      {
        return function.GetParameters().Get(index);
      }
      return null;
    }

    /// <summary>
    /// Gets the name of the function used in the cross apply.
    /// </summary>
    public static string GetFunctionName(
      SqlCrossApply crossApply)
    {
      return crossApply.GetTableValuedFunction().GetFullName();
    }

    /// <summary>
    /// Returns a simplified query given a SQLQuery query and its ParseCrossApplyQuery results.
    /// </summary>
    public static SQLQuery SimplifyQuery(
      SQLQuery query,
      int[] columnCount)
    {
      // The CrossApplyStripper works on the result of Clone, while the cross applies are later
      // read from query.GetQuery(), which the stripper is not given.
      SqlParser parser = (SqlParser)query.GetQuery().Clone();
      new CrossApplyRewriter.CrossApplyStripper().Modify(parser);
      // The count is taken before the extra columns are appended: with three kept columns and two
      // cross applies, columnCount[0] is 3 and the appended columns sit at positions 3 and 4,
      // aliased __ca__1 and __ca__2.
      columnCount[0] = parser.GetSelect().GetColumns().Size();
      parser = AppendCrossApplyColumns(query.GetQuery(), parser);
      SQLQuery result =
        new SQLQuery(parser,
          query.GetCommandType(), null, query.GetBatchId());
      result.SetSettings(query.GetSettings());
      return result;
    }

    private static SqlParser AppendCrossApplyColumns(
      SqlParser original,
      SqlParser stripped)
    {
      SqlQueryStatement select = stripped.GetSelect();
      // The chain starts at the original statement's table and continues through each cross
      // apply's own GetCrossApply, numbered from 1.
      SqlCrossApply crossApply = original.GetSelect().GetTable().GetCrossApply();
      SqlCollection<SqlColumn> columns = select.GetColumns();
      int i;
      i = 0;
      while (crossApply != null)
      {
        i++;
        SqlExpression argument = GetFirstArgument(crossApply);
        // Every cross apply needs a first argument, the value its source reads for each row.
        if (argument == null)
        {
          throw ErrorFactory3.A(
            "SqlException",
            "Table-valued function '{0}' requires a column reference as the first argument.",
            Array.Empty<object>());
        }
        SqlColumn column =
          CreateAliasedColumn(argument,
            "__ca__" + i);
        columns.Add(column);
        crossApply = crossApply.GetCrossApply();
      }
      select.SetColumns(columns);
      return new SqlParser((SqlStatement)select);
    }

    /// <summary>
    /// Rebuilds the expression as a select column with the given alias, choosing the column type by
    /// the expression's kind; any other kind throws.
    /// </summary>
    private static SqlColumn CreateAliasedColumn(
      SqlExpression expression,
      string alias)
    {
      if (expression is SqlGeneralColumn)
      {
        SqlGeneralColumn generalColumn = (SqlGeneralColumn)expression;
        return new SqlGeneralColumn(generalColumn.GetTable(), generalColumn.GetColumnName(), alias);
      }
      if (expression is SqlConstantColumn)
      {
        SqlConstantColumn constantColumn = (SqlConstantColumn)expression;
        return new SqlConstantColumn(alias, (SqlValueExpression)constantColumn.GetExpr());
      }
      if (expression is SqlFormulaColumn)
      {
        SqlFormulaColumn formulaColumn = (SqlFormulaColumn)expression;
        return new SqlFormulaColumn(formulaColumn.GetColumnName(), alias, formulaColumn.GetParameters(), formulaColumn.GetOverClause());
      }
      if (expression is SqlOperationColumn)
      {
        SqlOperationColumn operationColumn = (SqlOperationColumn)expression;
        return new SqlOperationColumn(alias, (SqlOperationExpression)operationColumn.GetExpr());
      }
      if (expression is SqlOperationExpression)
      {
        return new SqlOperationColumn(alias, (SqlOperationExpression)expression);
      }
      if (expression is SqlValueExpression)
      {
        return new SqlConstantColumn(alias, (SqlValueExpression)expression);
      }
      if (expression is SqlSubQueryExpression)
      {
        return new SqlSubQueryColumn(alias, (SqlSubQueryExpression)expression);
      }
      throw ErrorFactory.N("simplifyCrossApplyQuery", "Invalid expression type", Array.Empty<object>());
    }

    private sealed class CrossApplyStripper : SqlModifier
    {
      /// <summary>
      /// The cross apply of the last table stripped, used when the statement's own table reports
      /// none.
      /// </summary>
      private SqlCrossApply crossApply;

      protected override SqlTable Visit(SqlTable table)
      {
        if (table.HasCrossApply() == true)
        {
          crossApply = table.GetCrossApply();
          // The table is rebuilt with its name, alias, joins, subquery and table-valued function,
          // but with no cross apply and no pivot.
          return SqlTable.CreateBuilder(
              table.GetCatalog(),
              table.GetSchema(),
              table.GetName())
            .SetAlias(table.GetAlias())
            .SetJoin(table.GetJoin())
            .SetNestedJoin(table.GetNestedJoin())
            .SetQuery(table.GetQuery())
            .SetTableValueFunction(table.GetTableValueFunction())
            .SetCrossApply((SqlCrossApply)null)
            .SetPivot((SqlPivot)null)
            .Build();
        }
        return table;
      }

      protected override SqlConditionNode Visit(SqlConditionNode node)
      {
        if (node is SqlCondition)
        {
          SqlCondition condition = (SqlCondition)node;
          return VisitCondition(condition);
        }
        if (node is SqlConditionInSelect)
        {
          SqlConditionInSelect inSelect = (SqlConditionInSelect)node;
          // A null from Visit means the left operand was removed as a cross-apply column; the
          // whole IN-select condition is then removed.
          SqlExpression left = Visit(inSelect.GetLeft());
          if (left == null)
          {
            return null;
          }
          if ((object)left !=
               (object)inSelect.GetLeft())
          {
            return
              new SqlConditionInSelect(
                left, inSelect.GetRightQuery(),
                inSelect.IsAll(),
                inSelect.GetOperator());
          }
        }
        else if (node is SqlCriteria)
        {
          SqlCriteria criteria = (SqlCriteria)node;
          SqlExpression left = Visit(criteria.GetLeft());
          // For a criteria with no right side only the left operand is checked; otherwise a
          // removed left or right removes the criteria, while the escape is kept in whatever form
          // Visit returns.
          if (criteria.GetRight() == null)
          {
            if (left == null)
            {
              return null;
            }
            if ((object)left !=
                (object)criteria.GetLeft())
            {
              return
                new SqlCriteria(
                  left, criteria.GetOperator(),
                  criteria.GetCustomOp(),
                  (SqlExpression)null,
                  criteria.GetEscape());
            }
          }
          else
          {
            SqlExpression right = Visit(criteria.GetRight());
            SqlExpression escape = Visit(criteria.GetEscape());
            if (left == null || right == null)
            {
              return null;
            }
            // A new node is built only when an operand changed, compared by reference; unchanged
            // nodes go on to base.Visit.
            if ((object)left !=
                 (object)criteria.GetLeft() ||
                (object)right !=
                 (object)criteria.GetRight() ||
                (object)escape !=
                 (object)criteria.GetEscape())
            {
              return
                   new SqlCriteria(
                     left,
                     criteria.GetOperator(),
                     criteria.GetCustomOp(),
                     right,
                     escape);
            }
          }
        }
        return base.Visit(node);
      }

      private SqlConditionNode VisitCondition(SqlCondition condition)
      {
        SqlExpression left = Visit(condition.GetLeft());
        SqlExpression right = Visit(condition.GetRight());
        // An AND that lost one side keeps the other side if that side is a condition node; any
        // other logical operator with a lost side is removed whole.
        if (left == null || right == null)
        {
          if (condition.GetLogicOp() !=
              SqlLogicalOperator.And)
          {
            return null;
          }
        }
        if (left == null)
        {
          if (right is SqlConditionNode)
          {
            return (SqlConditionNode)right;
          }
          return null;
        }
        if (right == null)
        {
          if (left is SqlConditionNode)
          {
            return (SqlConditionNode)left;
          }
          return null;
        }
        if ((object)left !=
             (object)condition.GetLeft() ||
            (object)right !=
             (object)condition.GetRight())
        {
          return
               new SqlCondition(
                 left, condition.GetLogicOp(), right);
        }
        return condition;
      }

      protected override SqlColumn Visit(SqlColumn column)
      {
        // General columns declared by the active cross apply are removed by returning null.
        if (IsCrossApplyColumn(column))
        {
          return null;
        }
        return column;
      }

      private bool IsCrossApplyColumn(
        SqlColumn column)
      {
        if (column is SqlGeneralColumn)
        {
          SqlCrossApply activeCrossApply = GetActiveCrossApply();
          if (activeCrossApply != null)
          {
            return activeCrossApply.DeclaresColumn(column, true);
          }
        }
        return false;
      }

      private SqlCrossApply GetActiveCrossApply()
      {
        // The statement's own table is checked first; the cross apply remembered from
        // Visit(SqlTable) covers a table that no longer carries one.
        SqlCrossApply statementCrossApply = _statement.GetTable().GetCrossApply();
        if (statementCrossApply == null)
        {
          return crossApply;
        }
        return statementCrossApply;
      }
    }
  }

  /// <summary>
  /// Base for JSON and XML cross-apply sources: subclasses provide the parser through the abstract
  /// methods, while this class decides when to load the column value, which item is current and
  /// which instance of a repeated column is read.
  /// </summary>
  internal abstract class ColumnReaderBase2 : ISqlColumnBuilder
  {
    private IResultSet resultSet;
    private SqlCrossApply crossApply;
    /// <summary>
    /// Number of the current item, counted from 1 once the first item is reached; 0 right after
    /// loading or a reset.
    /// </summary>
    private int itemIndex;
    private string rootPath;
    private int columnIndex;
    private bool initialized;
    private bool exhausted;
    /// <summary>
    /// Set by the subclass at load; when false, the source ends after its first item and that
    /// item's repeated-column instances.
    /// </summary>
    private bool hasMultipleItems;
    /// <summary>
    /// When true and no item exists, one row without an item is still returned, once.
    /// </summary>
    private bool emitEmptyRow;
    private SqlCollection<SqlColumnDefinition> columnDefinitions;
    /// <summary>
    /// One counter pair per declared column name found in the current item: current instance from
    /// 1, and number of occurrences.
    /// </summary>
    private object[] instanceCounters;

    protected internal abstract string GetDefaultPath(string path);

    protected internal abstract bool[] InitializeReader(
      string value, string path);

    protected internal abstract void ResetReader(bool clear);

    protected internal abstract string MapColumnName(string name);

    protected internal abstract bool HasValueAt(string path, int index);

    protected internal abstract int GetColumnCount();
    protected internal abstract string ReadColumnName(int index);

    private KeyValueMap<string, int[]> duplicateCounts = new KeyValueMap<string, int[]>();

    protected internal ColumnReaderBase2(IResultSet resultSet, int columnIndex, SqlCrossApply crossApply)
    {
      this.resultSet = resultSet;
      this.columnIndex = columnIndex;
      // GetDefaultPath runs from this constructor, before any subclass constructor body, so
      // overrides must rely only on their argument.
      rootPath = GetDefaultPath(CrossApplyRewriter.GetPathArgument(crossApply));
      this.crossApply = crossApply;
      initialized = false;
      columnDefinitions = crossApply.GetColumnDefinitions();
    }

    /// <summary>
    /// Steps the repeated-column counters like an odometer from the given counter; returns false
    /// when a counter moved within the current item, true when all wrapped and the next item should
    /// be checked. Example: declared column tag occurs twice, pair [1, 2]: the first call moves it
    /// to [2, 2] and stays on the item; the next wraps it to [1, 2], carries past the last counter,
    /// clears the counters and, if hasMultipleItems, moves itemIndex from 1 to 2.
    /// </summary>
    private bool AdvanceInstance(int index)
    {
      if (instanceCounters == null)
      {
        itemIndex++;
        return true;
      }
      if (index >= instanceCounters.Length)
      {
        instanceCounters = null;
        if (!hasMultipleItems)
        {
          // With a single item nothing follows its last instance, so the source is marked
          // exhausted.
          this.exhausted = true;
          return false;
        }
        itemIndex++;
        return true;
      }
      int[] counter = (int[])instanceCounters[index];
      int total = counter[1];
      int next = counter[0] + 1;
      if (next <= total)
      {
        counter[0] = next;
        return false;
      }
      counter[0] = 1;
      return AdvanceInstance(index + 1);
    }

    private bool LoadValue()
    {
      // A negative column index leaves nothing to read, so the source yields nothing.
      if (this.columnIndex < 0)
      {
        return false;
      }
      itemIndex = 0;
      initialized = true;
      string value = (string)resultSet.GetValue(this.columnIndex);
      if (StringUtil.Nm(value))
      {
        // Empty text gets no parser, so HasCurrentItem is false and emitEmptyRow lets the source
        // yield one row with no current item.
        emitEmptyRow = true;
        return true;
      }
      bool[] state = InitializeReader(value, rootPath);
      hasMultipleItems = state[0];
      emitEmptyRow = state[1];
      return true;
    }

    private void CountDuplicateColumns()
    {
      this.duplicateCounts.Clear();
      int count = GetItemColumnCount();
      int i;
      i = 0;
      for (; i < count; i++)
      {
        // Only item columns whose lowercased name matches a declared column definition under
        // StringUtil.TL are counted; a pair starts at [1, 0] and its total grows by one per
        // occurrence.
        string text = GetItemColumnName(i).ToLower();
        if (text != null)
        {
          text = text.ToLower();
        }
        bool declared = false;
        foreach (SqlColumnDefinition definition in columnDefinitions)
        {
          if (StringUtil.TL(definition.ColumnName, text))
          {
            declared = true;
            break;
          }
        }
        if (declared)
        {
          int[] counter =
            this.duplicateCounts.ContainsKey((object)text) ? this.duplicateCounts.N(text) : new int[]
            {
              1,
              0,
            };
          counter[1] = counter[1] + 1;
          this.duplicateCounts.N(text, counter);
        }
      }
      // The pairs are placed in instanceCounters in the order the map returns its keys, so
      // AdvanceInstance can step them by position.
      instanceCounters = new object[this.duplicateCounts.B()];
      int i2;
      i2 = 0;
      foreach (string key in this.duplicateCounts.A())
      {
        int[] counter = this.duplicateCounts.N(key);
        instanceCounters[i2] = counter;
        i2++;
      }
    }

    /// <summary>
    /// Builds name[instance] when indexed is true; for example tag and 2 give tag[2].
    /// </summary>
    protected internal string FormatColumnName(
      string name, int instance, bool indexed)
    {
      if (!indexed)
      {
        return name;
      }
      return name + "[" + instance + "]";
    }

    private bool MoveToNextItem()
    {
      // Still on the same item with another column instance, unless the source has just become
      // exhausted.
      if (!AdvanceInstance(0))
      {
        return !this.exhausted;
      }
      try
      {
        if (!HasCurrentItem())
        {
          if (!emitEmptyRow)
          {
            return false;
          }
          emitEmptyRow = false;
          return true;
        }
        CountDuplicateColumns();
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
    private int GetItemColumnCount()
    {
      return GetColumnCount();
    }
    private string GetItemColumnName(int index)
    {
      return ReadColumnName(index);
    }
    private string MapItemColumn(string name)
    {
      return MapColumnName(name);
    }
    private bool HasCurrentItem()
    {
      return HasValueAt(rootPath, itemIndex);
    }

    protected internal virtual string ResolveDuplicateName(string name)
    {
      try
      {
        // The name is looked up as given unless its lowercased form occurs more than once, in
        // which case name[current instance] is used, for example tag[2].
        string text = name;
        if (name != null)
        {
          name = name.ToLower();
        }
        if (this.duplicateCounts.ContainsKey((object)name))
        {
          int[] counter = this.duplicateCounts.N(name);
          if (counter[1] > 1)
          {
            int instance = counter[0];
            text = FormatColumnName(name, instance, true);
          }
        }
        return MapItemColumn(text);
      }
      catch (Exception)
      {
        return null;
      }
      finally
      {
        // HasCurrentItem runs again after every lookup, even a failed one; its result is unused.
        HasCurrentItem();
      }
    }

    /// <summary>
    /// Restarts at the first item; when the argument is true, the source value is read again.
    /// </summary>
    public void SetNullable(bool reload)
    {
      if (reload)
      {
        initialized = false;
        this.duplicateCounts.Clear();
        instanceCounters = null;
      }
      // Both reload modes restart at item 0 and clear the exhausted mark, so IsPrimaryKey can
      // produce items again.
      this.exhausted = false;
      itemIndex = 0;
      ResetReader(reload);
    }

    /// <summary>
    /// Moves to the next item and returns whether there is one.
    /// </summary>
    public bool IsPrimaryKey()
    {
      if (this.exhausted)
      {
        return false;
      }
      // The value is loaded lazily on the first IsPrimaryKey after a reload.
      if (!initialized && !LoadValue())
      {
        return false;
      }
      return MoveToNextItem();
    }

    /// <summary>
    /// Moving back is not supported; always returns false.
    /// </summary>
    public bool IsIdentity()
    {
      return false;
    }

    /// <summary>
    /// Gets the current value of the named column.
    /// </summary>
    public string ResolveColumnName(string name)
    {
      return ResolveDuplicateName(name);
    }

    /// <summary>
    /// Gets the corresponding column metadata for the specified column.
    /// </summary>
    public SqlColumnDefinition BuildColumnDefinition(
      SqlColumn column)
    {
      return crossApply.GetColumnDef(column);
    }

    /// <summary>
    /// Gets whether the owner of this related source matches the specified cross apply.
    /// </summary>
    public bool IsCrossApplyDefinition(SqlCrossApply other)
    {
      return (object)crossApply == (object)other;
    }
  }
}
